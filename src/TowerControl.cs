/*
 * Forms the base for towers with three upgrade levels whose stats come from a configuration read
 * by the GameObject's name. Enemies entering the tower's sphere trigger are kept in a list. Each
 * frame in the Running state the tower targets the first attackable enemy and fires, scaling a
 * beam-like bullet to the target's distance. State moves from Ready to Running after a delay, and
 * Broken or Freeze count down in Update before returning to Running. AttackMax is rebuilt from the
 * base attack, the product of buff percents and any active overloads. Global messages keep the
 * enemy list current, apply buffs and halt the tower on GamePause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Combat), typeof(Collider))]
public class TowerControl : MonoBehaviour, IMsgReceiver
{
    [SerializeField]
    [Tooltip("建筑状态")]
    public BuildState State;
    [Tooltip("子弹类型")]
    public BulletType bulletType;
    [Tooltip("子弹预制件")]
    public GameObject bulletPrefab;
    [Tooltip("开火位置")]
    public Transform firePosition;
    [Tooltip("特殊技能概率百分比")]
    public float skillPercent = 0.3f;
    [Tooltip("特殊技能距离")]
    public float skillDistance = 5f;
    [Tooltip("特殊技能冷却时间")]
    public float skillCoolDown = 10f;
    [Tooltip("特殊技能持续时间")]
    public float skillDuration = 1.5f;
    [Tooltip("子弹飞行速度")]
    public float bulletFlySpeed = 40f;
    [HideInInspector]
    [SerializeField]
    protected float bokenTime;
    [HideInInspector]
    public bool isBoken;
    [HideInInspector]
    public ItemName itemName;

    [SerializeField]
    protected int currLv = 1;
    protected BuildLvConfig currLvConfig;
    protected LevelManager levelManager;
    protected AudioSource audioSour;
    protected SphereCollider sphereCollider;
    protected Combat combat;
    protected Animator animator;
    protected NavMeshObstacle obs;

    protected Transform canvas;
    protected Transform seletionUI;
    protected List<GameObject> enemys;
    protected Transform bullet;
    /// <summary>
    /// Product of (1 + percent) over all buffs in atkBuffDict; 1 means unbuffed.
    /// </summary>
    protected float atkBuffPercent = 1f;     //攻击增益
    /// <summary>
    /// Set to the trigger radius, so bullet scale is measured against attack range.
    /// </summary>
    protected float bulletLength;
    protected BulletControl bulletCon;
    protected GameObject bulletEffect;
    protected GameObject hitEffect;
    protected GameObject muzzleEffect;
    protected GameObject Body1;
    protected GameObject Body2;
    protected GameObject Body3;
    protected Transform currFire;
    protected Dictionary<int, float> atkBuffDict;       //多个攻击增益，instanceId为key
    /// <summary>
    /// Seconds left frozen, reduced each frame by Update and by 2 per click.
    /// </summary>
    protected float freezeDuration;
    protected GameObject Rune;
    /// <summary>
    /// Number of OverloadTower coroutines in progress; each one adds one AttackOri to AttackMax.
    /// </summary>
    protected int overloadCount;

    protected virtual void Awake()
    {
        // Components are cached in Awake so that Start, here or in a subclass, can use them.
        combat = GetComponent<Combat>();
        audioSour = GetComponent<AudioSource>();
        animator = transform.GetComponent<Animator>();
        obs = transform.GetComponent<NavMeshObstacle>();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        // The configuration and the ItemName are both found from the GameObject name. Enum.Parse
        // throws if the name is not an ItemName member.
        currLvConfig = JsonOperation.ReadBuildLvData(this.gameObject.name);
        combat.AddDeadCallBack(DeadCb);

        GameObject levelManagerGo = GameObject.FindWithTag("LevelManager");
        levelManager = levelManagerGo.GetComponent<LevelManager>();
        sphereCollider = GetComponent<SphereCollider>();
        canvas = GameObject.Find("Canvas/ChildTransform").transform;
        enemys = new List<GameObject>();
        itemName = (ItemName)Enum.Parse(typeof(ItemName), this.gameObject.name);
        GetBody();
        // Must come after currLvConfig and sphereCollider are set, because SetBuildValue reads
        // both.
        SetBuildValue(1);
        BuildManager.Instance.Towers.Add(this.gameObject);
        ReceiveMsg();
        StartCoroutine(TowerReady());
    }

    protected IEnumerator TowerReady()
    {
        State = BuildState.Ready;
        // Update does nothing in the Ready state, so the tower cannot fire during this wait.
        yield return Yielders.GetWaitForSeconds(MonitorData.Instance.TowerReadyTime);
        State = BuildState.Running;
    }

    /// <summary>
    /// Start here does not run this; subclasses start it. After 0.1 s it creates the bullet once,
    /// as a hidden child at the fire position, with "(Clone)" removed from its name.
    /// </summary>
    protected virtual IEnumerator BulletReady()
    {
        yield return Yielders.GetWaitForSeconds(0.1f);
        if (bullet == null)
        {
            bullet = Instantiate(bulletPrefab, firePosition.position, Quaternion.identity).transform;
            bullet.transform.SetParent(transform);
            bullet.name = bullet.name.Replace("(Clone)", string.Empty);
            bullet.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Level 1 and 2 use their own columns, and any other value uses level 3. For example, Attack
    /// 10, atkBuffPercent 1.2 and one overload give 10 × 1.2 + 10 × 1 = 22.
    /// </summary>
    protected virtual void SetBuildValue(int lv)
    {
        if (lv == 1)
        {
            combat.AttackOri = currLvConfig.Attack1;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate1;
            sphereCollider.radius = currLvConfig.range1;
            skillPercent = currLvConfig.effect1;
        }
        else if (lv == 2)
        {
            combat.AttackOri = currLvConfig.Attack2;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate2;
            sphereCollider.radius = currLvConfig.range2;
            skillPercent = currLvConfig.effect2;
        }
        else
        {
            combat.AttackOri = currLvConfig.Attack3;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate3;
            sphereCollider.radius = currLvConfig.range3;
            skillPercent = currLvConfig.effect3;
        }
        bulletLength = sphereCollider.radius;
    }

    public virtual void GetBody()
    {
        // Transform.Find returns null for a missing child, so each BodyN child must exist. Aiming
        // starts from Body1's Fire child.
        Body1 = transform.Find("Body1").gameObject;
        Body2 = transform.Find("Body2").gameObject;
        Body3 = transform.Find("Body3").gameObject;

        currFire = Body1.transform.Find("Fire");
    }

    /// <summary>
    /// currLv is not capped here. At levels 2 and 3 the visible body is swapped, and currFire and
    /// firePosition are re-found so aiming and shots come from the new model; the BulletControl, if
    /// any, gets the new position.
    /// </summary>
    public virtual void LevelUp()
    {
        currLv++;
        SetBuildValue(currLv);
        obs.enabled = true;
        if (currLv == 2)
        {
            Body1.SetActive(false);
            Body2.SetActive(true);
            currFire = Body2.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            if (bulletCon != null)
            {
                bulletCon.ResetFirePosition(firePosition);
            }
        }
        else if (currLv == 3)
        {
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            if (bulletCon != null)
            {
                bulletCon.ResetFirePosition(firePosition);
            }
        }
    }

    /// <summary>
    /// Buffs are keyed by source id, so a repeat from the same source replaces its percent instead
    /// of adding another. Percents multiply: 0.2 and 0.5 give 1.2 × 1.5 = 1.8, and a percent of 0
    /// leaves the product unchanged.
    /// </summary>
    public virtual void SetAtkBuff(int instanceId, float percent)
    {
        if (this.atkBuffDict == null)
        {
            this.atkBuffDict = new Dictionary<int, float>();
        }
        if (!atkBuffDict.ContainsKey(instanceId))
        {
            atkBuffDict.Add(instanceId, percent);
        }
        else
        {
            atkBuffDict[instanceId] = percent;
        }
        atkBuffPercent = 1f;
        foreach (float i in atkBuffDict.Values)
        {
            atkBuffPercent *= (1 + i);
        }
        // This overwrites AttackMax, keeping one base attack for each active overload.
        combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
    }


    #region 攻击逻辑

    /// <summary>
    /// Broken and Freeze count down and then return to Running. Only Running attacks, once every
    /// frame, and every other state does nothing.
    /// </summary>
    protected virtual void Update()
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
                    Transform t = transform.Find("IceStorm");
                    if (t != null)
                    {
                        Destroy(t.gameObject);
                    }
                    RunningState();
                }
                break;
            case BuildState.Running:
                Attack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unregistering stops the dispatcher from calling back into a destroyed tower.
    /// </summary>
    protected virtual void OnDestroy()
    {
        BuildManager.Instance.TowerRemove(this.gameObject);
        if (AudioController.Instance.HasSound(AudioName.lasergun_shoot, transform))
        {
            AudioController.Instance.SoundStop(AudioName.lasergun_shoot, transform);
        }
        UnReceiveMsg();
    }

    public virtual void OnClick()
    {
        if (State == BuildState.Freeze)
        {
            freezeDuration -= 2f;
            if (freezeDuration <= 0)
            {
                Transform t = transform.Find("IceStorm");
                if (t != null)
                {
                    Destroy(t.gameObject);
                }
                RunningState();
            }
        }
    }

    /// <summary>
    /// 出售金额
    /// </summary>
    /// <returns></returns>
    public int GetSellValue()
    {
        if (currLv == 1)
        {
            return currLvConfig.Sold1;
        }
        else if (currLv == 2)
        {
            return currLvConfig.Sold2;
        }
        else
        {
            return currLvConfig.Sold3;
        }
    }

    public BuildLvConfig GetLvConfig()
    {
        return currLvConfig;
    }

    public int GetCurrLv()
    {
        return currLv;
    }

    public float GetAtk()
    {
        return combat.AttackMax;
    }

    /// <summary>
    /// Price of the next level; -1 at level 3 or above means no upgrade is available.
    /// </summary>
    public int GetUpLvCost()
    {
        if (currLv == 1)
        {
            return currLvConfig.Cost2;
        }
        else if (currLv == 2)
        {
            return currLvConfig.Cost3;
        }
        else
        {
            return -1;
        }
    }

    protected virtual void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Enemy") && col.gameObject != null)
        {
            // Enemies are added in entry order, and Attack prefers the earliest.
            enemys.Add(col.gameObject);
        }
    }

    /// <summary>
    /// The laser is stopped when there is no target, or when the leaving enemy is the target while
    /// a laser bullet is showing. The enemy is then removed from the list.
    /// </summary>
    protected virtual void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Enemy"))
        {
            if (combat.TargetObject == null)
            {
                StopLaszer();
            }
            else if (combat.TargetObject.GetInstanceID() == col.gameObject.GetInstanceID())
            {
                if (bulletType == BulletType.Laser)
                {
                    if (bullet != null)
                    {
                        if (bullet.gameObject.activeInHierarchy)
                        {
                            StopLaszer();
                        }
                    }
                }
            }
            enemys.Remove(col.gameObject);
        }
    }

    /// <summary>
    /// With no enemies, the run animation is turned off and nothing happens. Otherwise the first
    /// non-null enemy with canBeAttack becomes the target and null entries are removed. When no
    /// enemy qualifies, TargetObject stays null and no shot is fired.
    /// </summary>
    public virtual void Attack()
    {
        if (enemys == null || enemys.Count == 0)
        {
            animator.SetBool("Run", false);
            return;
        }

        Combat tc = null;
        for (int i = 0; i < enemys.Count; i++)
        {
            if (enemys[i] != null)
            {
                tc = enemys[i].GetComponent<Combat>();
                if (tc.canBeAttack == true)
                {
                    combat.TargetObject = enemys[i];
                    break;
                }
                combat.TargetObject = null;
            }
            else
            {
                enemys.RemoveAt(i);
            }
        }
        if (combat.TargetObject == null)
        {
            return;
        }
        SendBullet(tc);

    }

    /// <summary>
    /// Reports only whether the list has any entries; tc is always null.
    /// </summary>
    public virtual bool HaveTarget(out Combat tc)
    {
        tc = null;
        if (enemys == null || enemys.Count == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public virtual void SendBullet(Combat tc)
    {
        // The bullet is stretched along z to 0.8 of distance over range: a target 4 units away
        // with range 5 gives 0.64. combat.CheckCanAttack then decides whether this frame deals
        // damage, and the looping shot sound is started only if it is not already playing.
        LookAt();

        float dis = Vector3.Distance(transform.position, combat.TargetObject.transform.position);
        float theScacle = dis / bulletLength * 0.8f;
        bullet.transform.localScale = new Vector3(1, 1, theScacle);
        if (combat.CheckCanAttack(tc))
        {
            animator.SetBool("Run", true);
            bullet.gameObject.SetActive(true);
            SendDamage();
            if (!AudioController.Instance.HasSound(AudioName.lasergun_shoot, transform))
            {
                AudioController.Instance.SoundPlay(AudioName.lasergun_shoot, transform, true);
            }
        }

    }

    /// <summary>
    /// Puts the tower in Broken for time seconds; Update brings it back to Running.
    /// </summary>
    public virtual void ShortCircuitBuild(float time)
    {
        bokenTime = time;
        BokenState();
        MonitorData.Instance.MonitorAction(MonitorDataEventType.WhoIsNaughty);
    }

    /// <summary>
    /// The attack timer resets at once, and AttackMax is applied 0.15 s later through a DOTween
    /// sequence. The target is checked again inside the callback because it may have died or become
    /// unattackable in the meantime.
    /// </summary>
    public virtual void SendDamage()
    {
        if (combat.TargetObject != null && !combat.TargetCombat.IsDead() && combat.TargetCombat.CanBeAttacked)
        {
            combat.CurrAttackDeltaTime = 0;
            DG.Tweening.Sequence s = DOTween.Sequence();
            s.AppendInterval(0.15f).AppendCallback(delegate
            {
                if (combat.TargetObject != null && !combat.TargetCombat.IsDead() && combat.TargetCombat.CanBeAttacked)
                {
                    combat.SendDamage(combat.AttackMax);
                }
            });
        }
    }

    public virtual void OnShootFinish()
    {
        if (bulletType != BulletType.Laser)
        {
            animator.SetBool("Run", false);
        }
    }

    #endregion

    #region 建筑被摧毁逻辑

    /// <summary>
    /// Registered as the Combat death callback in Start.
    /// </summary>
    public void DeadCb(GameObject sender, GameObject attacker)
    {
        DeadState();
        DeleteSelf();
        PlayDeadSound();
    }

    /// <summary>
    /// The rune effect is loaded once and reused. Each call adds one AttackOri to AttackMax for
    /// time seconds and removes it afterwards, so calls that overlap stack.
    /// </summary>
    protected virtual IEnumerator OverloadTower(float time)
    {
        if (Rune == null)
        {
            Rune = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Effect/BashTime"), transform, false);
        }
        Rune.SetActive(true);
        overloadCount++;
        combat.AttackMax += combat.AttackOri;
        yield return Yielders.GetWaitForSeconds(time);
        overloadCount--;
        combat.AttackMax -= combat.AttackOri;
        Rune.SetActive(false);
    }

    #endregion

    #region 功能函数


    protected virtual void LookAt()
    {
        if (combat.TargetObject == null)
        {
            return;
        }

        // The target's y is replaced by the tower's, so the Fire transform turns only
        // horizontally.
        Vector3 target = new Vector3(combat.TargetCombat.GetModePosition().x, transform.position.y, combat.TargetCombat.GetModePosition().z);
        currFire.LookAt(target);
    }


    /// <summary>
    /// 开始运行
    /// </summary>
    protected virtual void RunningState()
    {
        State = BuildState.Running;
        isBoken = false;
    }

    /// <summary>
    /// 建筑损坏
    /// </summary>
    protected void BokenState()
    {
        State = BuildState.Broken;
        isBoken = true;
        // A broken laser tower hides its beam and stops its sound.
        if (bulletType == BulletType.Laser && bullet != null)
        {
            StopLaszer();
        }
    }

    /// <summary>
    /// 建筑死亡
    /// </summary>
    protected void DeadState()
    {

    }

    protected virtual void StopLaszer()
    {
        if (bullet != null)
        {
            bullet.gameObject.SetActive(false);
        }
        AudioController.Instance.SoundStop(AudioName.lasergun_shoot, transform);
    }


    /// <summary>
    /// 删除自身
    /// </summary>
    protected virtual void DeleteSelf()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 建筑销毁时音效
    /// </summary>
    public void PlayDeadSound()
    {

    }

    #endregion

    #region 消息系统

    /// <summary>
    /// Handles EnemyDead, MummyDead and EnemyReached, with the enemy as the first parameter. The
    /// enemy leaves the list, and if it was the target while a bullet exists, the target is cleared
    /// and the run animation stopped.
    /// </summary>
    protected virtual void OnEnemyDead(params object[] paramList)
    {
        GameObject enemy = (GameObject)paramList[0];
        if (enemy == null)
        {
            return;
        }
        if (enemys.Contains(enemy))
        {
            enemys.Remove(enemy);
        }
        if (combat.TargetObject == enemy && bullet != null)
        {
            if (bulletType == BulletType.Laser)
            {
                StopLaszer();
            }
            combat.TargetObject = null;
            animator.SetBool("Run", false);
        }
    }

    public void OnOverload(float time)
    {
        StartCoroutine(OverloadTower(time));
    }

    protected virtual void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnemyDead, OnEnemyDead);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.MummyDead, OnEnemyDead);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnemyReached, OnEnemyDead);
        // GamePause is handled by OnGameFailed.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BroadcastBuildAtkBuff, OnBroadcastBuildAtkBuff);
    }

    private void OnBroadcastBuildAtkBuff(object[] paramList)
    {
        // The payload must be an int source id followed by a float percent; other types throw
        // InvalidCastException.
        int instanceId = (int)paramList[0];
        float percent = (float)paramList[1];
        SetAtkBuff(instanceId, percent);
    }

    protected virtual void OnGameFailed(params object[] paramList)
    {
        // Stopping all coroutines also ends TowerReady and any OverloadTower. Disabling the
        // component stops Update, so the tower stops attacking.
        StopAllCoroutines();
        StopLaszer();
        this.enabled = false;
        NavMeshObstacle nav = GetComponent<NavMeshObstacle>();
        if (nav != null)
        {
            nav.enabled = false;
        }
    }

    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnemyDead);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.MummyDead);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnemyReached);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BroadcastBuildAtkBuff);
    }

    #endregion
}
