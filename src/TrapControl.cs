/*
 * Base behaviour for every trap. Start loads the level config by object name, hooks Combat's death
 * callback, finds the level manager, sets Running, applies the config through the overridable
 * SetBuildValue, registers with BuildManager and subscribes to the pause and attack-buff
 * broadcasts. Update counts down a freeze from an ice storm, clicks shorten it, and RunningState
 * ends it. On death, DeadCb removes the trap from the manager, calls DeadState and then
 * DeleteSelf. OnDestroy removes it again, drops the bar and unsubscribes. Subclasses override
 * these steps and check State to ignore triggers when not Running.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Combat))]
public class TrapControl : MonoBehaviour,IMsgReceiver
{
    [Tooltip("拥有血条")]
    public bool haveBlood;

    [Tooltip("拥有冷却条")]
    public bool haveCooldown;

    [Tooltip("AOE陷阱")]
    public bool isAOE;

    [Tooltip("Y偏移")]
    public int Offest;

    /// <summary>
    /// Set by one-shot traps once they have fired.
    /// </summary>
    [HideInInspector]
    public bool isInvisible;

    protected ItemName itemName;

    protected BuildLvConfig currLvConfig;

    protected LevelManager levelManager;

    protected AudioSource audioSour;

    protected SphereCollider sphereCollider;

    protected Combat combat;

    protected Animator animator;

    protected UIInfoPanel blood;

    protected float atkBuffPercent;
    /// <summary>
    /// Keyed by the sender's instance ID, so a repeated broadcast from the same source replaces its
    /// percent instead of stacking.
    /// </summary>
    protected Dictionary<int, float> atkBuffDict;

    [Tooltip("特殊技能概率")]
    public float skillPercent = 0.3f;
    [Tooltip("特殊技能距离")]
    public float skillDistance = 5f;
    [Tooltip("特殊技能冷却时间")]
    public float skillCoolDown = 10f;
    [Tooltip("特殊技能持续时间")]
    public float skillDuration = 1.5f;
    protected int currLv = 1;

    /// <summary>
    /// Seconds left frozen: set by OnIceStorm and reduced by Update and OnClick.
    /// </summary>
    protected float freezeDuration;
    public BuildState State { get; set; }

    public virtual void Start()
    {
        // The config is looked up by the object's name; when it comes back null, SetBuildValue
        // leaves health unset.
        currLvConfig = JsonOperation.ReadBuildLvData(gameObject.name);
        combat = this.GetComponent("Combat") as Combat;
        combat.AddDeadCallBack(DeadCb);
        audioSour = GetComponent<AudioSource>();
        GameObject go = GameObject.FindWithTag("LevelManager");
        levelManager = go.GetComponent<LevelManager>();
        animator = transform.GetComponentInChildren<Animator>();
        State = BuildState.Running;
        // This runs after combat and currLvConfig are assigned, because overrides read both.
        SetBuildValue();

        BuildManager.Instance.Traps.Add(this.gameObject);

        if (haveBlood)
        {
            // Only traps with haveBlood get a health bar, created on the first hit they take.
            combat.AddAfterTakeDamageCallBack(SetHealthBlood);
        }
        ReceiveMsg();
    }

    protected virtual void SetBuildValue()
    {
        if (currLvConfig != null)
        {
            combat.SetHealth(currLvConfig.Health, currLvConfig.Health);
        }
    }

    public virtual void SetAtkBuff(int instanceId, float percent)
    {
        if (atkBuffDict == null)
        {
            atkBuffDict = new Dictionary<int, float>();
        }
        if (!atkBuffDict.ContainsKey(instanceId))
        {
            atkBuffDict.Add(instanceId, percent);
        }
        else
        {
            atkBuffDict[instanceId] = percent;
        }
        atkBuffPercent = 1;
        foreach (var item in atkBuffDict.Values)
        {
            // Buffs compound here: 0.2 and 0.3 give 1.2 × 1.3 = 1.56 times AttackOri.
            atkBuffPercent *= (1 + item);
        }

        combat.AttackMax = combat.AttackOri * atkBuffPercent;
    }

    public virtual void Update()
    {
        switch (State)
        {
            case BuildState.Freeze:
                // The freeze is shortened by frame time; once it reaches zero the ice child is
                // removed and the trap runs again.
                freezeDuration -= Time.deltaTime;
                if (freezeDuration <= 0)
                {
                    Transform iceStorm = transform.Find("IceStorm");
                    if (iceStorm != null)
                    {
                        Destroy(iceStorm.gameObject);
                    }

                    RunningState();
                }
                break;

        }
    }

    protected virtual void OnDestroy()
    {
        BuildManager.Instance.TrapRemove(this.gameObject);
        DestroyBlood();
        UnReceiveMsg();
    }

    protected virtual void GetBlood()
    {
        Transform bloodParent = GameObject.Find("Canvas/ChildTransform/BuildBooldParent").transform;
        GameObject prefab = null;
        if (haveCooldown)
        {
            prefab = levelManager.GetPrefabInDict("Prefabs/UI/Other/BuildBlood1");
        }
        else
        {
            prefab = levelManager.GetPrefabInDict("Prefabs/UI/Other/BuildBlood0");
        }

        GameObject go = Instantiate<GameObject>(prefab, bloodParent);
        go.transform.localScale = Vector3.one;
        blood = go.GetComponent<UIInfoPanel>();
        blood.offset = Offest;
        Transform bloodPosition = transform.Find("HpBarPosition");

        blood.SetTarget(bloodPosition.transform, false);
    }

    protected virtual void SetHealthBlood(GameObject sender, GameObject attacker, float damage)
    {
        if (blood == null)
        {
            GetBlood();
        }
        // Health 30 of 100 shows 0.3 on the bar.
        blood.SetPercent(combat.Health / combat.OrigiHealth, 0);
    }

    protected virtual void DestroyBlood()
    {
        if (blood != null)
        {
            Destroy(blood.gameObject);
        }
    }

    public virtual void OnClick()
    {
        if (State == BuildState.Freeze)
        {
            // A click takes two seconds off the remaining freeze.
            freezeDuration -= 2f;
            if (freezeDuration <= 0)
            {
                Transform iceStorm = transform.Find("IceStorm");
                if (iceStorm != null)
                {
                    Destroy(iceStorm.gameObject);
                }
                RunningState();
            }
        }
    }

    // 死亡回调
    public virtual void DeadCb(GameObject sender, GameObject attacker)
    {
        BuildManager.Instance.TrapRemove(this.gameObject);
        DeadState();
        // The base version destroys the object at once; subclasses replace it with delayed
        // coroutines.
        DeleteSelf();
        PlayDeadSound();
    }

    protected void RunningState()
    {
        State = BuildState.Running;
    }

    protected virtual void DeadState()
    {
        State = BuildState.Broken;
        // Stops this behaviour's coroutines, so a running timer or recharge ends when the trap
        // dies.
        StopAllCoroutines();

        if (haveBlood)
        {
            DestroyBlood();
        }
    }

    protected virtual void DeleteSelf()
    {
        Destroy(gameObject);
    }

    public void PlayDeadSound()
    {
    }

    #region 寒冰

    public virtual void OnIceStorm(object[] paramList)
    {
        State = BuildState.Freeze;

        // Index 1 holds the freeze seconds and index 2 the ice prefab; index 0 isn't read here.
        freezeDuration = (float)paramList[1];
        GameObject iceStorm = Instantiate<GameObject>((GameObject)paramList[2]);
        ScriptHelper.LocalReset(iceStorm.transform, transform);
        // The fixed name lets Update and OnClick find and destroy the ice with Find("IceStorm").
        iceStorm.name = "IceStorm";
    }
    #endregion

    #region 广播
    protected virtual void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BroadcastBuildAtkBuff, OnBroadcastBuildAtkBuff);
    }

    private void OnBroadcastBuildAtkBuff(object[] paramList)
    {
        // Index 0 is the buff source's instance ID and index 1 is its percent.
        int instanceId = (int)paramList[0];
        float percent = (float)paramList[1];
        SetAtkBuff(instanceId, percent);
    }

    /// <summary>
    /// On the GamePause message: drops the bar, stops coroutines and disables the component, so
    /// Update no longer counts a freeze.
    /// </summary>
    protected virtual void OnGameFailed(object[] paramList)
    {
        if (haveBlood)
        {
            DestroyBlood();
        }

        StopAllCoroutines();
        enabled = false;
    }

    protected virtual void UnReceiveMsg()
    {
        // Mirrors ReceiveMsg, so a destroyed trap gets no further broadcasts.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BroadcastBuildAtkBuff);
    }
    #endregion 广播
}
