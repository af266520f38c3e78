/*
 * Runs an energy building that adds productionValue energy to the level every productionCoolDown
 * seconds while State is Running. Start sets it running and registers it with BuildManager and the
 * message dispatcher. Update counts down the Broken and Freeze states and returns to Running
 * through RunningState, which restarts the production coroutine. OnIceStorm, ShortCircuitBuild and
 * Pause move it out of Running, and the overload message doubles the output for a while.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyMachineControl : MonoBehaviour, IMsgReceiver
{

    [SerializeField]
    [Tooltip("建筑状态")]
    public BuildState State;
    [SerializeField]
    [Tooltip("损坏剩余时间")]
    private float bokenTime = 0;
    [Tooltip("损坏")]
    public bool isBoken = false;


    [Tooltip("死亡等待时间")]
    public float deadTime = 0.5f;
    [Tooltip("能量生产冷却时间")]
    public float productionCoolDown = 5;
    [Tooltip("能量生产数值")]
    public int productionValue = 10;

    protected LevelManager levelManager;
    protected AudioSource audioSour;
    protected Animator animator;
    protected Transform canvas;
    protected Transform seletionUI;
    protected Quaternion InitQuaternion;
    protected UIInfoPanel uiInfo;
    /// <summary>
    /// Seconds left in Freeze, set by OnIceStorm and counted down by Update and OnClick.
    /// </summary>
    protected float freezeDuration;
    /// <summary>
    /// Overload effect created on the first overload, then reused and hidden between overloads.
    /// </summary>
    protected GameObject DoubleRevenue;

    public virtual void Start()
    {
        audioSour = GetComponent<AudioSource>();
        animator = transform.GetComponentInChildren<Animator>();
        levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
        canvas = GameObject.Find("Canvas").transform;
        InitQuaternion = transform.rotation;
        State = BuildState.Running;
        // The building stays in this list until OnDestroy calls EnergyRemove.
        BuildManager.Instance.Enegries.Add(gameObject);
        ReceiveMsg();
        RunningState();
    }

    public virtual void Update()
    {
        switch (State)
        {
            case BuildState.Broken:
                bokenTime -= Time.deltaTime;
                if (bokenTime <= 0)
                {
                    RunningState();
                }
                break;

            case BuildState.Freeze:
                freezeDuration -= Time.deltaTime;
                if (freezeDuration <= 0)
                {
                    var ice = transform.Find("IceStorm");
                    if (ice != null)
                    {
                        Destroy(ice.gameObject);
                    }
                    RunningState();
                }
                break;
            case BuildState.Running:
                break;
        }
    }

    protected virtual void OnDestroy()
    {
        BuildManager.Instance.EnergyRemove(gameObject);
        UnReceiveMsg();
    }

    /// <summary>
    /// Each click while frozen takes 2 seconds off the freeze. For example, 5 seconds left needs
    /// three clicks (5 to 3 to 1 to -1), less whatever Update has counted down.
    /// </summary>
    public void OnClick()
    {
        if (State == BuildState.Freeze)
        {
            freezeDuration -= 2;
            if (freezeDuration <= 0)
            {
                var ice = transform.Find("IceStorm");
                if (ice != null)
                {
                    Destroy(ice.gameObject);
                }
                RunningState();
            }
        }
    }

    /// <summary>
    /// On its first run it waits one frame, then builds the info panel under the canvas and ties it
    /// to this transform; later runs reuse that panel. Energy is added at once and again after each
    /// cooldown.
    /// </summary>
    private IEnumerator BeginProduction()
    {
        if (uiInfo == null)
        {
            yield return null;
            Transform bloodParent = GameObject.Find("Canvas/ChildTransform/BuildBooldParent").transform;
            GameObject newBlood = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/BuildBlood2", null), bloodParent);
            newBlood.transform.localScale = Vector3.one;
            UIInfoPanel infoPanel = newBlood.GetComponent<UIInfoPanel>();
            infoPanel.SetTarget(transform, false);
            uiInfo = infoPanel;
        }

        // This loop ends by itself once State leaves Running, but only after the current wait
        // finishes. Each RunningState call stops any earlier copy before starting a new one.
        while (State == BuildState.Running)
        {
            levelManager.AddEnergy(productionValue);
            uiInfo.DisplayEnergy(productionValue, false);
            yield return Yielders.GetWaitForSeconds(productionCoolDown);
        }
    }

    public void ShortCircuitBuild(float time) {
        bokenTime = time;
        BokenState();
    }

    /// <summary>
    /// Only State changes. Update has no Pause case, so production stays stopped until Resume.
    /// </summary>
    public void Pause() {
        State = BuildState.Pause;
    }

    /// <summary>
    /// Resume also ends Broken or Freeze at once, because any state other than Running goes to
    /// RunningState.
    /// </summary>
    public void Resume() {
        if (State == BuildState.Running)
        {
            return;
        }
        RunningState();
    }

    public void DeadCb(GameObject sender, GameObject attacker)
    {
        uiInfo.DestoryBoold();
        DeadState();
        DeleteSelf();
        PlayDeadSound();
    }

    private IEnumerator OverloadEnergyMachine(float time)
    {
        if (DoubleRevenue == null)
        {
            DoubleRevenue = Instantiate(Resources.Load<GameObject>("Prefabs/Effect/DoubleRevenue"), transform);
            DoubleRevenue.transform.localPosition = Vector3.zero;
            DoubleRevenue.transform.localRotation = Quaternion.identity;
            DoubleRevenue.transform.localScale = Vector3.one;
        }
        DoubleRevenue.SetActive(true);
        // Output is doubled for time seconds and halved afterwards, so overlapping overloads
        // stack: 10 becomes 20, then 40, and returns to 10 only after both end.
        productionValue *= 2;
        yield return Yielders.GetWaitForSeconds(time);
        productionValue /= 2;
        DoubleRevenue.SetActive(false);
    }

    private void OnOverload(object[] paramList)
    {
        // The duration must arrive as a boxed float; unboxing any other type throws
        // InvalidCastException.
        float time = (float)paramList[0];
        StartCoroutine(OverloadEnergyMachine(time));
    }

    /// <summary>
    /// paramList[1] holds the freeze time and paramList[2] the ice prefab. The copy is named
    /// IceStorm so Update and OnClick can find and remove it.
    /// </summary>
    public virtual void OnIceStorm(object[] paramList)
    {
        State = BuildState.Freeze;
        freezeDuration = (float)paramList[1];
        StopCoroutine("BeginProduction");
        GameObject ice = Instantiate((GameObject)paramList[2]);
        ScriptHelper.LocalReset(ice.transform, transform, true);
        ice.name = "IceStorm";
    }

    protected void RunningState()
    {
        State = BuildState.Running;
        isBoken = false;
        // Stopping by name works only because the coroutine is started by the same string name.
        // Stopping it first keeps a single production loop running.
        StopCoroutine("BeginProduction");
        StartCoroutine("BeginProduction");
    }

    protected void BokenState()
    {
        State = BuildState.Broken;
        isBoken = true;
    }

    protected void DeadState()
    {
    }

    public virtual void DeleteSelf()
    {
        Destroy(gameObject);
    }

    public void PlayDeadSound()
    {
    }

    protected virtual void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnergyMachineOverload, OnOverload);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    /// <summary>
    /// On GamePause this stops production and any overload timer, disables Update, and turns off
    /// the NavMeshObstacle so the building no longer acts as a navigation obstacle.
    /// </summary>
    protected virtual void OnGameFailed(object[] paramList)
    {
        StopAllCoroutines();
        enabled = false;
        var obstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
        if (obstacle != null)
        {
            obstacle.enabled = false;
        }
    }

    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnergyMachineOverload);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
}
