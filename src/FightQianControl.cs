/*
 * Drives one scripted character through rounds of a level. Init loads the level's route and
 * rotation data and hooks this object into its Combat component for death, model position and
 * damage callbacks. It then subscribes to round-begin and pause messages. Each round-begin runs a
 * coroutine that plays round-end effects, heals, walks the NavMeshAgent point by point along that
 * round's route, and then switches to the operating pose. The floating health bar is created on
 * first need and refreshed from Combat after each hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class FightQianControl : MonoBehaviour, IMsgReceiver, IMsgSender
{
    protected LevelManager levelManager;
    protected SkinnedMeshRenderer skin;

    protected Animator animator;
    protected NavMeshAgent agent;

    protected Combat combat;
    protected Collider theCollider;

    private UIInfoPanel blood;

    [SerializeField]
    private float StopDistance = 0.25f;
    [SerializeField]
    private GameObject autoHealthEffect;
    [SerializeField]
    private GameObject OperationStart;
    [SerializeField]
    private GameObject OperationCompleted;
    [SerializeField]
    private GameObject OperationLoop;
    [SerializeField]
    private GameObject OperationLoopOut;

    protected FightQianDataHolder holder;

    [Tooltip("人物状态")]
    public CharacterState state;
    [HideInInspector]
    public float deadTime = 0.5f;

    public CharacterState State
    {
        get { return state; }
        // Only this class and subclasses can change the state; it is set through the Idle, Moving,
        // Operation and Dead helpers.
        protected set
        {
            state = value;
        }
    }

    /// <summary>
    /// 初始化控制类函数，必须调用此函数,以保证控制类正常运行
    /// </summary>
    /// <param name="lvM">必须传递</param>
    /// <param name="callBack">回调函数,可以为null</param>
    public void Init(LevelManager lvM, Action callBack)
    {

        levelManager = lvM;
        // Combat is fetched first because the three callbacks are registered on it before anything
        // else runs.
        combat = this.GetComponent<Combat>();
        combat.AddDeadCallBack(DeadCb);
        combat.AddModePositionCallBack(GetModePosition);
        combat.AddAfterTakeDamageCallBack(SetBlood);

        agent = this.GetComponent<NavMeshAgent>();
        animator = this.GetComponent<Animator>();
        theCollider = GetComponent<Collider>();
        // The level folder is one-based, so CurrLevel 0 loads "LevelConfigs/level1/FightQianData".
        holder = Resources.Load<FightQianDataHolder>(string.Format("LevelConfigs/level{0}/FightQianData", levelManager.CurrLevel + 1));

        // Needs holder and agent already assigned, and messages are subscribed only after this, so
        // a round-begin cannot arrive before setup finishes.
        SetOriState();
        ReceiveMsg();
        if(callBack != null)
        {
            callBack();
        }
    }

    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    #region 消息绑定
    private void OnRoundBegin(object[] paramList)
    {
        // The first message parameter must be a boxed int round number; any other type fails this
        // cast.
        int roundIndex = (int)paramList[0];
        StartCoroutine(EnterNextRound(roundIndex));
        Debug.Log(roundIndex);
    }

    /// <summary>
    /// Rounds 0 and 1 skip the loop-out, completion and heal steps, so only later rounds close the
    /// previous operation first. Round r walks the route stored at index r-1 but faces
    /// RotationList[r].
    /// </summary>
    private IEnumerator EnterNextRound(int roundIndex)
    {
        if(roundIndex != 1 && roundIndex != 0)
        {
            OperationLoop.SetActive(false);
            OperationLoopOut.SetActive(true);
            yield return Yielders.GetWaitForSeconds(0.5f);
        }
        IdleState();
        if(roundIndex != 1 && roundIndex != 0)
        {
            Debug.Log("完成特效");
            OperationCompleted.SetActive(true);
        }
        yield return Yielders.GetWaitForSeconds(2f);
        if(roundIndex != 1 && roundIndex != 0)
        {
            AutoHealth();
        }
        yield return Yielders.GetWaitForSeconds(0.5f);

        // A null route throws inside the coroutine, which stops this round's sequence.
        List<Vector3> roadPointList = holder.GetRoadPointWithRound(roundIndex - 1);
        if(roadPointList != null)
        {
            // Index 0 is skipped and each later point is walked in order, with the next one
            // started only after arrival.
            for(int i = 1; i < roadPointList.Count; i++)
            {
                Vector3 point = roadPointList[i];
                MovingState(point);
                yield return StartCoroutine(ToPoint(point));
            }
            OperationState();
            transform.rotation = Quaternion.Euler(holder.RotationList[roundIndex]);
            yield return Yielders.GetWaitForSeconds(0.1f);
            OperationStart.SetActive(true);
            yield return Yielders.GetWaitForSeconds(0.5f);
            OperationLoop.SetActive(true);

        }
        else
        {
            throw new Exception("序号错误,没有路点");
        }
    }

    /// <summary>
    /// Checks the distance once per frame and has no timeout, so the round sequence waits until the
    /// agent comes within StopDistance (0.25 by default).
    /// </summary>
    private IEnumerator ToPoint(Vector3 point)
    {
        while (true)
        {
            float distace = Vector3.Distance(transform.position, point);
            if(distace <= StopDistance)
            {
                Debug.Log("Arrive");
                break;
            }

            yield return null;
        }
    }
    #endregion

    #region 人物状态改变
    private void SetOriState()
    {
        // The character starts on the first point of the first route, facing RotationList[0].
        transform.position = holder.RoadPointList[0].PointArray[0];
        Debug.Log(transform.position);
        transform.rotation = Quaternion.Euler(holder.RotationList[0]);
        // Current and original health are both set to QianHealth, so the bar's percentage starts
        // at 1.
        combat.SetHealth(holder.QianHealth, holder.QianHealth);
        agent.speed = holder.AgentMoveSpeed;
    }

    private void AutoHealth()
    {
        combat.Health += holder.AutoHealthRestored;
        autoHealthEffect.SetActive(true);
        // Passing nulls only refreshes the bar and creates it if no damage has happened yet.
        DisplayHealth(null, null, 0f);
    }

    private void IdleState()
    {
        State = CharacterState.Idle;
        // Each state helper sets both animator bools, so Move and Skill are never left true
        // together by these calls.
        agent.Stop();
        animator.SetBool("Move", false);
        animator.SetBool("Skill", false);
    }

    private void MovingState(Vector3 point)
    {
        State = CharacterState.Moving;
        animator.SetBool("Move", true);
        animator.SetBool("Skill", false);
        agent.SetDestination(point);
        agent.Resume();
    }

    private void OperationState()
    {
        State = CharacterState.Operating;
        agent.Stop();
        animator.SetBool("Skill", true);
        animator.SetBool("Move", false);
    }

    #endregion

    #region 血量
    /// <summary>
    /// First run of the after-damage callback: it builds the bar under the canvas parent, then
    /// swaps itself for DisplayHealth so the bar is created only once.
    /// </summary>
    private void SetBlood(GameObject sender, GameObject attacker, float damage)
    {
        Transform parent = GameObject.Find("Canvas/ChildTransform/BuildBooldParent").transform;
        GameObject bloodBar = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/SamBlood", null), parent);
        bloodBar.transform.localScale = Vector3.one;
        UIInfoPanel infoPanel = bloodBar.GetComponent<UIInfoPanel>();
        infoPanel.SetTarget(this.transform, false);
        blood = infoPanel;

        DisplayHealth(sender, attacker, damage);

        combat.RemoveAfterTakeDamageCallBack(SetBlood);
        combat.AddAfterTakeDamageCallBack(DisplayHealth);
    }

    public void DisplayHealth(GameObject sender, GameObject attacker, float value)
    {
        if(blood == null)
        {
            // At this point SetBlood has assigned blood before it calls back into this method, so
            // the nesting stops after one level.
            SetBlood(null, null, 0f);
        }
        // The bar shows current over original health, e.g. 30 of 120 gives 0.25.
        blood.SetPercent(combat.Health / combat.OrigiHealth, 0);
    }


    /// <summary>
    /// The renderer is looked up once and cached; the bounds centre is reported to Combat as the
    /// model's position.
    /// </summary>
    private Vector3 GetModePosition()
    {
        if (skin == null)
        {
            skin = transform.GetComponentInChildren<SkinnedMeshRenderer>();
        }

        return skin.bounds.center;
    }

    #endregion

    #region dead
    private void DeadCb(GameObject sender, GameObject attacker)
    {
        DeadState();
        // Unscaled time lets the death animation keep playing while Time.timeScale is 0.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        MonitorData.Instance.MonitorAction(MonitorDataEventType.PlayerResurgenceCount);
        PlayDeadSound();
    }
    /// <summary>
    /// 死亡处理
    /// </summary>
    protected void DeadState()
    {
        State = CharacterState.Dead;
        // Stop is called only on an enabled agent; the collider is disabled so the body stops
        // taking hits.
        if (agent.enabled)
        {
            agent.Stop();
        }
        animator.SetTrigger("Dead");
        animator.SetBool("Move", false);
        theCollider.enabled = false;
    }


    public void PlayDeadSound()
    {

    }

    /// <summary>
    /// Registered for the pause message: it removes the bar, ends any running round sequence and
    /// disables this component.
    /// </summary>
    protected void OnGameFailed(object[] paramList)
    {
        if(blood != null)
        {
            blood.DestoryBoold(0);
        }
        StopAllCoroutines();
        enabled = false;
        agent.Stop();
    }

    #endregion

    #region Msg Functions
    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.RoundBegin, OnRoundBegin);
    }

    protected void UnReceiveMsg()
    {
        // Pairs with ReceiveMsg and runs from OnDestroy, so a destroyed character is not left
        // subscribed.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.RoundBegin);
    }
    #endregion

}
