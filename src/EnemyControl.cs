/*
 * Drives one enemy as a per-frame state machine built on a NavMeshAgent, an Animator and the
 * Combat component on the same object. Start registers callbacks on Combat and finds the object
 * tagged LevelManager and its fight target. It then starts the enemy moving, either along a
 * waypoint path in level mode or straight at the fight target in fight mode. Update dispatches on
 * State: moving looks for blocking deputy targets and for the fight target, switches to attacking,
 * and the attack and fighting cycle returns to moving when the target dies or leaves range.
 * Reaching the last waypoint, death and game pause are sent or received as QMsgDispatcher global
 * messages, and several scans run only on the frame slot stored in GetFrame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

/// <summary>
/// 敌人的控制脚本
/// </summary>
[RequireComponent (typeof (Combat))]
public class EnemyControl : MonoBehaviour,IMsgSender,IMsgReceiver
{
    /// <summary>
    /// 实例ID
    /// </summary>
    [Tooltip("实例ID")]
    public int EcInstanceId;
    /// <summary>
    /// 人物状态
    /// </summary>
    [Tooltip("人物状态")]
    public CharacterState state;
    #region "对怪来说的表现变量"
    /// <summary>
    /// Used in AttackingState as the upper bound of the random attack animation index, so it should
    /// be at least 1.
    /// </summary>
    [Tooltip("攻击动作数量")]
    public int AttackActionCount = 1;
    /// <summary>
    /// Sent with the EnemyReached message when the enemy walks off the end of its path in level
    /// mode.
    /// </summary>
    [Tooltip("逃脱后玩家损失的生命值")]
    public int escapeValue = 1;
    /// <summary>
    /// Seconds the corpse sinks before being destroyed, and the delay passed to the health bar's
    /// removal; zero or less destroys the object at once.
    /// </summary>
    [Tooltip("死亡等待时间")]
    public float deadTime = 1;
    [Tooltip("死亡下落运动曲线")]
    public AnimationCurve deadCurve;
    protected float effectTime = -1;
    /// <summary>
    /// Sink rate used by DeleteSelf: the corpse drops deadTime * downSpeed units, e.g. 1 second at
    /// 2 gives a 2 unit drop.
    /// </summary>
    protected float downSpeed = 2;

    /// <summary>
    /// 技能冷却时间
    /// </summary>
    [Tooltip("技能冷却时间")]
    public float skillCoolDown = 10f;
    /// <summary>
    /// 技能距离
    /// </summary>
    [Tooltip("技能距离")]
    public float skillDistance = 2f;

    [Tooltip("是否是boss怪")]
    public bool isBoss;
    [Tooltip("无视陷阱")]
    public bool ignoreTrap;
    [Tooltip("不可阻挡")]
    public bool unstoppable;
    /// <summary>
    /// 攻击声音
    /// </summary>
    [Tooltip("攻击声音")]
    public AudioClip AttackClip;
    /// <summary>
    /// 击中声音
    /// </summary>
    [Tooltip("击中声音")]
    public AudioClip HitClip;

    /// <summary>
    /// 探测陷阱的距离
    /// </summary>
    [Tooltip("探测陷阱的距离")]
    public float findTrapDistance = 2f;

    //怪的状态
    public CharacterState State
    {
        get
        {
            return state;
        }
        protected set
        {
            // Every write through this setter keeps the previous value in lastState; code that
            // assigns the state field directly, as StartMove and SetPath do, leaves lastState
            // unchanged.
            lastState = state;
            state = value;
        }
    }

    [HideInInspector]
    public NavMeshAgent agent;//所有怪都有一个代理导航组件
    [HideInInspector]
    public List<Vector3> path;//寻路的路径
    /// <summary>
    /// Holds the first path handed to SetPath so that ResetPath can restore it after a temporary
    /// route.
    /// </summary>
    protected List<Vector3> originalPath;
    protected SkinnedMeshRenderer skinRender;//皮肤

    #endregion

    #region "下方是竞技比赛中需要的变量"

    /// <summary>
    /// Invoked by MovingUpdate each frame the agent is within stopping distance of its destination;
    /// if nothing has subscribed, OnReachedPoint is attached first.
    /// </summary>
    public virtual event OnReached ReachedCb;

    [HideInInspector]
    public int energyGet;
    [HideInInspector]
    public float goldGetChance;//金币获得几率
    [HideInInspector]
    public int goldGetValue;//死亡金币获得
    [HideInInspector]
    public int expGetValue;//死亡经验获得
    [HideInInspector]
    public int scoreGetValue;//积分获得
    [HideInInspector]
    public int chargeGetValue;//死亡充能获得

    protected int currPointIndex = 0;//寻路的目标点索引
    /// <summary>
    /// 当前目标点
    /// </summary>
    public int CurrPointIndex
    {
        get
        {
            return currPointIndex;
        }
        set
        {
            currPointIndex = value;
        }
    }

    /// <summary>
    /// Updated only by the State setter.
    /// </summary>
    protected CharacterState lastState;
    [HideInInspector]
    protected bool isFightLevel;
    /// <summary>
    /// 是否在竞技状态
    /// </summary>
    public bool IsFightLevel
    {
        get
        {
            return isFightLevel;
        }
        set
        {
            // Acts as a latch: once fight mode is on, later assignments, including false, are
            // ignored.
            if (isFightLevel == true) return;
            isFightLevel = value;
        }
    }

    [HideInInspector]
    public bool ChallangeBuff;
    protected Combat combat;
    protected LevelManager levelManager;
    protected Animator animator;
    public UIInfoPanel blood;
    protected GameObject FightTarget;
    protected Combat FightTargetCombat;
    protected GameObject currDeputyTarget;
    protected Combat currDeputyTargetCombat;
    protected LayerMask trapLayer;
    protected Vector3 Destination;
    /// <summary>
    /// Agent speed captured on the first SetMoveSpeed call; zero means it has not been captured
    /// yet, and it is the base that speed levels multiply.
    /// </summary>
    protected float originalSpeed;

    public GameObject attackEffect;
    public GameObject deadEffect;

    protected Transform otherEffectParent;
    public Transform OtherEffectParent
    {
        get
        {
            // The OtherEffect child is looked up on first use and cached; it is null when the
            // enemy has no such child.
            if (otherEffectParent == null)
            {
                otherEffectParent = transform.Find("OtherEffect");
            }
            return otherEffectParent;
        }
    }

    /// <summary>
    /// 更新怪物锁寻路信息的帧索引
    /// </summary>
    protected int GetFrame = -1;//通过gFrameCount/frameCycle计算得出，levelManager

    //预备攻击标记点
    protected Vector3 poA;
    /// <summary>
    /// 移动检测标记点
    /// </summary>
    protected Vector3 poB;
    /// <summary>
    /// 眩晕特效
    /// </summary>
    GameObject dazedEffect;   
    #endregion
    #region "自身方法和函数"
    public virtual void Start()
    {
        // Combat is guaranteed by RequireComponent, and its callbacks must be registered before
        // anything can damage or kill this enemy.
        combat = gameObject.GetComponent<Combat>();
        combat.AddDeadCallBack(DeadCb);
        combat.AddAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddModePositionCallBack(GetModePosition);
        // Requires a child named Body with a SkinnedMeshRenderer; GetModePosition and GetModeRange
        // read its bounds.
        skinRender = transform.Find("Body").GetComponentInChildren<SkinnedMeshRenderer>();
        // Faces the next waypoint so the enemy does not spawn looking the wrong way; this needs at
        // least two points and a next index inside the list.
        if (path.Count >= 2 && currPointIndex < path.Count - 1)
        {
            transform.LookAt(path[currPointIndex + 1]);
        }
        animator = gameObject.GetComponent<Animator>();
        agent = gameObject.GetComponent<NavMeshAgent>();
        GameObject gmobj = GameObject.FindWithTag("LevelManager");
        levelManager = gmobj.GetComponent<LevelManager>();

        // The fight target must be fetched before StartMove, because in fight mode StartMove
        // steers the agent straight at it.
        levelManager.GetFightTarget(out FightTarget, out FightTargetCombat);
        IsFightLevel = levelManager.IsFightLevel;
        // StartMove runs before trapLayer is set and before the speed is scaled, so the first
        // destination is issued at the agent's unscaled speed.
        StartMove();
        trapLayer = LayerMask.GetMask("Trap", "Player");
        // This first call also stores the agent's current speed as originalSpeed.
        SetMoveSpeed(combat.moveSpeed);
        ReceiveMsg();
        // Stores the frame slot that FindDeputyTarget, FindFightTarget and TargetOutOfAttackRange
        // compare with levelManager.GetFrame() before doing their heavier work.
        GetFrame = levelManager.GetFrame();
        // Start can run for an object that was already added, so the list is checked before
        // adding.
        if (!levelManager.Enemies.Contains(this.gameObject))//防止重复添加
        {
            levelManager.Enemies.Add(this.gameObject);
        }
    }
    /// <summary>
    /// 显示怪物攻击特效
    /// </summary>
    protected virtual void DisplayHitEffect(GameObject SenderObj, GameObject TargetObj)
    {
        // Only switches on the effect; this method never switches it off.
        if (attackEffect == null) return;
        attackEffect.SetActive(true);
    }
    /// <summary>
    /// 根据血量比例更新怪物的UI血量显示
    /// </summary>
    /// <param name="value">血量Percent（0~1）</param>
    public void SetHealthBlood(float value = -1)
    {
        if (blood)
        {
            // -1 is the default sentinel meaning the percentage is read from Combat's current and
            // original health instead of the argument.
            if (value == -1)
                blood.SetPercent(combat.Health / combat.OrigiHealth, 0);
            else
                blood.SetPercent(value, 0);
        }
    }
    /// <summary>
    /// 怪物血量改变后回调（可重写）
    /// </summary>
    public virtual void OnHealthChange()
    {

    }

    /// <summary>
    /// 怪物血量改变后回调
    /// </summary>
    protected virtual void SetHealthBlood(GameObject sender, GameObject attacker, float damage)
    {
        // Second stage of the health bar setup: SetEnemyBlood swaps this overload in as the
        // after-damage callback once the bar exists.
        blood.SetPercent(combat.Health / combat.OrigiHealth, 0);
    }
    public virtual void Update()
    {
        // Dazed, FightMoving, Uncontrol and any other state not listed get no per-frame logic
        // here.
        switch (State)
        {
            case CharacterState.Moving:
                MovingUpdate();
                break;
            case CharacterState.RunAway:
                RunAwayUpdate();
                break;
            case CharacterState.Fighting:
                FightingUpdate();
                break;
            case CharacterState.Attacking:
                AttackingUpdate();
                break;
            case CharacterState.Skill:
                SkillUpdate();
                break;
            case CharacterState.Dead:
                DeadUpdate();
                break;
        }

    }

    protected virtual void MovingUpdate()
    {
        // The agent is disabled by OnPortal or StopAgent with enable false, and by DeleteSelf;
        // nothing happens until it is enabled again.
        if (!agent.enabled)
            return;
        #region "可被攻击状态"
        if (combat.CanBeAttacked)
        {
            #region "探查替代目标"
            // A trap or player-layer object blocking the way ahead takes priority over the main
            // target when it is inside alert range.
            FindDeputyTarget();

            if (GivenTargetInAlertRange(currDeputyTarget, currDeputyTargetCombat))//在警报范围内
            {
                combat.TargetObject = this.currDeputyTarget;
                AttackingState();
                return;
            }
            #endregion
            #region "忽视替代目标，进行战斗分析"
            // In fight mode this branch always returns, so the waypoint arrival check below runs
            // only in level mode.
            if (IsFightLevel)
            {
                //竞技状态
                if (FightTargetCombat.IsDead() == false)//目标活着所以巴啦啦的分析
                {
                    // Once in alert range, any deputy target is dropped so that the main target
                    // becomes the sole attack target.
                    if (GivenTargetInAlertRange(FightTarget, FightTargetCombat))
                    {
                        combat.TargetObject = FightTarget;
                        currDeputyTarget = null;
                        currDeputyTargetCombat = null;
                        AttackingState();
                    }
                    else
                    {
                        ResumeAgent();
                        // Re-aims the agent at the fight target, but only on this enemy's frame
                        // slot.
                        FindFightTarget();
                    }
                }
                else//目标已死亡
                {
                    // With the fight target dead, the enemy just stands still.
                    StopAgent();
                }
                return;
            }
            else
            {
                //关卡状态
                if (TargetInAttackRange())
                {
                    combat.TargetObject = FightTarget;
                    currDeputyTarget = null;
                    currDeputyTargetCombat = null;
                    AttackingState();
                    return;
                }
            }
            #endregion
        }
        #endregion
        #region "移动与到达检测"
        // The arrival test ignores height. With destination (10,0,5) and position (10,1.2,4.6),
        // the flattened distance is 0.4, which counts as reached when stoppingDistance is 0.5.
        poA = agent.destination;
        poB = transform.position;
        poB.y = poA.y;
        float distance = Vector3.Distance(poA, poB);
        if (distance <= agent.stoppingDistance)//判断怪物是否到达下一个目标点
        {
            // Subscribing lazily means OnReachedPoint handles arrival unless something else has
            // already subscribed to the event.
            if (ReachedCb == null)
            {
                ReachedCb += OnReachedPoint;
            }
            ReachedCb();
        }
        #endregion
    }

    protected virtual void RunAwayUpdate()
    {
        // The run-away lasts as long as the slow debuff added by RunAwayState; once it expires,
        // normal movement resumes.
        if (!combat.HaveSomeDebuff("Jack", "SlowlyDebuffInfo"))
        {
            MovingState();
        }
    }
    protected virtual void FightingUpdate()
    {
        if (combat.TargetObject != null)
        {
            //始终看着目标
            Vector3 targetPos = combat.TargetObject.transform.position;
            // The target height is flattened so LookAt only rotates around the vertical axis and
            // the enemy never tilts.
            targetPos.y = transform.position.y;
            transform.LookAt(targetPos);
        }
        // Falls back to moving when the target is gone, dead, unattackable or at AttackDistance or
        // farther.
        if (combat.TargetCombat == null || combat.TargetCombat.IsDead() || !GivenTargetInAttackRange(combat.TargetObject, combat.TargetCombat))
        {
            MovingState();
        }
        else if (combat.CurrAttackDeltaTime > combat.attackSpeed)
        {
            AttackingState();//讲状态跳转到attack(button)
        }
    }
    protected virtual void AttackingUpdate()
    {
    }

    protected virtual void SkillUpdate()
    {
    }

    protected virtual void DeadUpdate()
    {

    }

    protected virtual void FindDeputyTarget()
    {
        // A deputy target is kept until it becomes inactive or dies; while one is held, no new
        // scan is made, even on this enemy's frame slot.
        if (currDeputyTarget != null)
        {
            if (currDeputyTarget.activeInHierarchy == false || currDeputyTargetCombat.IsDead())
            {
                currDeputyTarget = null;
                currDeputyTargetCombat = null;
            }
            return;
        }
        // The sphere cast runs only on frames whose index equals the slot stored at Start.
        if (levelManager.GetFrame() != GetFrame) return;
        Vector3 direction = transform.forward.normalized;
        // Sweeps a 0.25 radius sphere 0.5 units forward against the Trap and Player layers.
        RaycastHit[] rch = Physics.SphereCastAll(combat.transform.position, 0.25f, direction, 0.5f, trapLayer);
        if (rch.Length == 0)
        {
            return;
        }
        else if (rch.Length==1 &&  rch[0].transform.gameObject.GetInstanceID() == FightTarget.GetInstanceID())
        {
            return;
        }
        Combat deputyTargetCombat = null;
        if (rch.Length == 1)
        {
             // Each hit is expected to carry a Combat component; it is used only when it can be
             // attacked.
             deputyTargetCombat = rch[0].transform.GetComponent<Combat>();
            if (deputyTargetCombat.CanBeAttacked)
            {
                this.currDeputyTarget = rch[0].transform.gameObject;
                this.currDeputyTargetCombat = deputyTargetCombat;
                agent.SetDestination(currDeputyTarget.transform.position);
            }
        }
        else//一个以上替代目标
        {
            // The nearest attackable hit wins; hits farther than 99 units are never chosen, and on
            // equal distance the later hit replaces the earlier one because of <=.
            float minDistance = 99;
            for (int i = 0; i < rch.Length; i++)
            {
                Combat comtest= rch[i].transform.GetComponent<Combat>();
                if (!comtest.CanBeAttacked)
                    continue;
                float dis = Vector3.Distance(combat.transform.position, rch[i].transform.position);
                if (dis <=minDistance)
                {
                    minDistance = dis;
                    deputyTargetCombat = comtest;
                }
            }
            if (deputyTargetCombat != null )
            {
                this.currDeputyTarget = deputyTargetCombat.gameObject;
                this.currDeputyTargetCombat = deputyTargetCombat;
                agent.SetDestination(currDeputyTarget.transform.position);
            }
        }
    }
    /// <summary>
    /// 重置替代目标
    /// </summary>
    protected virtual void ResetDeputyTarget()
    {
        // Called when the enemy teleports or runs away, so a stale blocker is not chased
        // afterwards.
        this.currDeputyTarget = null;
        this.currDeputyTargetCombat = null;
    }

    /// <summary>
    /// 测试给定目标是否在怪物的警报范围或者警报锥内(短距离攻击）
    /// </summary>
    /// <param name="givenTargetCombat">给定目标</param>
    /// <returns></returns>
    protected virtual bool GivenTargetInAlertRange(GameObject givenTarget, Combat givenTargetCombat)
    {
        // Null, dead or unattackable targets are never in range, so callers can pass an empty
        // deputy pair.
        if (givenTarget == null || givenTargetCombat == null ||givenTargetCombat.IsDead() ||!givenTargetCombat.CanBeAttacked)
        {
            return false;
        }
        float dis = Vector3.Distance(this.transform.position, givenTarget.transform.position);
        // The bound is strict: a target exactly at AlertDistance is outside.
        if (dis < combat.AlertDistance)
        {
            return true;
        }
        return false;
      
    }
    /// <summary>
    /// 测试攻击目标是否在攻击范围
    /// </summary>
    /// <param name="givenTarget"></param>
    /// <param name="givenTargetCombat"></param>
    /// <returns></returns>
    protected virtual bool GivenTargetInAttackRange(GameObject givenTarget, Combat givenTargetCombat)
    {
        if (givenTarget == null ||
         givenTargetCombat == null ||
         givenTargetCombat.IsDead() ||
         !givenTargetCombat.CanBeAttacked)
        {
            return false;
        }
        float dis = Vector3.Distance(this.transform.position, givenTarget.transform.position);
        // The bound is strict: a target exactly at AttackDistance counts as out of range, which
        // makes FightingUpdate return to moving.
        if (dis < combat.AttackDistance)
        {
            return true;
        }
        return false;

    }
    protected virtual bool DeputyTargetInAttackRange()
    {
        if (currDeputyTarget != null)
        {
            float dis = Vector3.Distance(this.transform.position, currDeputyTarget.transform.position);
            // The comparison is against AlertDistance, not AttackDistance.
            if (dis < combat.AlertDistance)
            {
                return true;
            }
        }
        return false;
    }
    protected bool TargetInAttackRange()
    {
        // Needs FightTarget and FightTargetCombat to be set; a dead target is never in range.
        if (!FightTargetCombat.IsDead())
        {
            float distance = Vector3.Distance(transform.position, FightTarget.transform.position);
            if (distance < combat.AlertDistance)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region "怪物状态函数"
    protected virtual void StartMove()
    {
        // Writes the field directly, so lastState is not updated by the first transition.
        state = CharacterState.Moving;
        if (!IsFightLevel)
        {
            // Re-issues the current path, which also records it as originalPath on this first
            // call.
            SetPath(path);
        }
        else
        {
            agent.SetDestination(FightTarget.transform.position);
        }
    }
    protected void NextPoint()
    {
        // Only called while currPointIndex is below the last index, so the increment stays inside
        // the path.
        currPointIndex++;
        agent.SetDestination(path[currPointIndex]);
    }
    protected virtual void OnReachedPoint()
    {
        // Intermediate points advance to the next one; only the final point can end the enemy's
        // run.
        if (currPointIndex != path.Count - 1)
        {
            NextPoint();
        }
        else
        {
            //竞技模式下，先头部怪到达时  比赛结束放置镜像怪占位置时，produce出的怪物是会干扰导致
            //原怪走到bug的问题
            if (levelManager.IsFightLevel == false)
            {
                Vector3 orgpoint = path[path.Count - 1];
                Vector3 nowpos = transform.position;
                orgpoint.y = nowpos.y;
                float dis = Vector3.Distance(orgpoint, nowpos);
                // The enemy must actually stand within stopping distance of the real last point,
                // height ignored, before it counts as escaped; otherwise the index is moved back
                // and the method returns.
                if (dis > agent.stoppingDistance)
                {
                    currPointIndex = Mathf.Clamp(0, path.Count - 2, currPointIndex - 1);
                    return;
                }

                PlayReachedSound();
                // Listeners receive the enemy object and escapeValue, and the health bar and the
                // enemy are destroyed right after.
                QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyReached, gameObject, escapeValue);
                if (blood != null)
                    Destroy(blood.gameObject);
                Destroy(gameObject);
            }


        }
    }

    protected virtual void DeadCb(GameObject sender, GameObject attacker)
    {
        // State becomes Dead first, so Update and the attack callbacks ignore this enemy from now
        // on.
        DeadState();
        int energy, gold, exp, score, charge;
        // The gold roll is made once per death; see GetAward.
        GetAward(out energy, out gold, out exp, out score, out charge);
        if (blood != null)
        {
            blood.DestoryBoold(deadTime);
        }
        // Other coroutines are stopped before DeleteSelf starts, so only the sinking-and-destroy
        // routine keeps running.
        StopAllCoroutines();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
        // The rewards are sent in the fixed order energy, gold, exp, score, charge, which
        // receivers must match.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score, charge);


    }

    protected virtual void AttackingState()
    {
        State = CharacterState.Attacking;

        // The agent is halted before the attack animation so the enemy does not slide while
        // swinging.
        StopAgent();//一边攻击一边移动问题司空见惯，这样不对劲
        if (combat.TargetObject != null)
        {
            Vector3 targetPos = combat.TargetObject.transform.position;
            targetPos.y = transform.position.y;
            transform.LookAt(targetPos);
        }
        animator.SetBool("Move", false);
        animator.SetBool("Attack", true);
        // The int overload of Random.Range excludes the maximum, so with AttackActionCount 3 this
        // picks 1, 2 or 3.
        int attackIndex = Random.Range(1, AttackActionCount + 1);
        animator.SetFloat("AttackIndex", attackIndex);
        if (attackEffect)
        {
            attackEffect.SetActive(true);
        }

        if (AttackClip != null)
        {
            AudioController.Instance.SoundPlay(AttackClip, transform, false, true, 1f, false, 1f);
        }
    }

    public virtual void MovingState()
    {
        // Does nothing for a dead enemy or before Start has found the agent and fight target,
        // which leaves the current state in place.
        if ((combat.Health <= 0.00f) || agent == null || FightTarget == null) return;

        // State must be Moving before ResumeAgent, because ResumeAgent refuses while the state is
        // Dazed; this order is what lets SetDazed(false) restart the agent.
        State = CharacterState.Moving;
        ResumeAgent();
        if (!IsFightLevel)//非竞技状态按照原路寻路
        {
            SetPath(path);
        }
        else//竞技状态追赶目标
        {
            agent.SetDestination(FightTarget.transform.position);
        }
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
    }

    protected void FightingState()
    {
        State = CharacterState.Fighting;
    }

    protected virtual void OnAttackFinish()
    {
        // A finish arriving after the enemy was dazed, killed or sent running is ignored.
        if (State != CharacterState.Attacking)
            return;
        animator.SetBool("Attack", false);
        // Restarts the cooldown that FightingUpdate compares with attackSpeed.
        combat.CurrAttackDeltaTime = 0;
        FightingState();
        if (combat.TargetObject != null)
        {
            bool AttackHit = false;
            Transform enemyTran = combat.TargetObject.transform;
            float distance = Vector3.Distance(transform.position, enemyTran.position);
            // Hit test in tiers: within AttackDistance, a hit needs the short distance and angle
            // pair, the medium pair, or the wide angle alone. For example, at distance 1 with
            // AttackDistanS 1.5 and a 30 degree angle against attackAngleS 45, the short tier
            // hits.
            if (distance <= combat.AttackDistance)
            {
                Vector3 selfDir = transform.forward;
                Vector3 targetDir = enemyTran.position - transform.position;
                float angle = Vector3.Angle(selfDir, targetDir);
                if (distance <= combat.AttackDistanS && angle <= combat.attackAngleS)
                {
                    AttackHit = true;
                }
                else if (distance <= combat.AttackDistanM && angle <= combat.attackAngleM)
                {
                    AttackHit = true;
                }
                else if (angle <= combat.attackAngleL|| distance<=0.1f)
                {
                    AttackHit = true;
                }
                if (AttackHit)
                {
                    if (HitClip != null)
                    {
                        AudioController.Instance.SoundPlay(HitClip, transform, false, true, 1f, false,1f);
                    }

                    // Each hit deals the full AttackMax; the half event below deals half of it.
                    combat.SendDamage(combat.AttackMax);
                }
            }
        }
    }
    protected virtual void OnAttackHalf()
    {
        if (State != CharacterState.Attacking)
            return;
        if (combat.TargetObject != null)
        {
            float distance = Vector3.Distance(transform.position, combat.TargetObject.transform.position);
            if (distance <= combat.AttackDistance)
            {
                
                if (HitClip != null)
                {
                    AudioController.Instance.SoundPlay(HitClip, transform, false, true, 1f, false, 1f);

                }
                // Unlike OnAttackFinish, no angle check is made here; distance alone decides, and
                // the state stays Attacking.
                combat.SendDamage(combat.AttackMax / 2);
            }
        }
    }
    protected virtual void OnSkillFinish()
    {
        if (State != CharacterState.Skill)
            return;
    }
    public virtual void RunAwayState(float duration, float slowlyLevel, string casterName, GameObject caster)
    {
        // An enemy already under that slow debuff is not sent running again, so repeated casts do
        // not stack.
        if (combat.HaveSomeDebuff("Jack", "SlowlyDebuffInfo")) return;

        ResetDeputyTarget();
        if (State == CharacterState.Fighting
        || State == CharacterState.FightMoving
        || State == CharacterState.Attacking)
        {
            // Only combat states lose their attack target, and a later return to moving picks a
            // new one.
            combat.TargetObject = null;
        }
        State = CharacterState.RunAway;
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
        ResumeAgent();
        combat.AddSlowlyDebuff(new SlowlyDebuffInfo(duration, slowlyLevel, casterName, caster, null, false));
        // Heads back to the first waypoint, so path must not be empty; RunAwayUpdate ends the
        // flight once the debuff is gone.
        agent.SetDestination(path[0]);
    }

    /// <summary>
    /// 眩晕
    /// </summary>
    protected void DazedState()
    {
        State = CharacterState.Dazed;
        // ResumeAgent refuses while the state is Dazed, so the agent stays halted until another
        // state is set.
        StopAgent();
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
    }
    protected virtual void DeadState()
    {
        State = CharacterState.Dead;
        StopAgent();
        // Requires the Body, Shadow and DeadObj children; a missing one makes Find return null and
        // the call throw.
        transform.Find("Body").gameObject.SetActive(false);
        transform.Find("Shadow").gameObject.SetActive(false);
        transform.Find("DeadObj").gameObject.SetActive(true);
        animator.SetTrigger("Dead");
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        // Buff effects such as the dazed marker live under this child and are removed with it.
        if (OtherEffectParent != null)
            Destroy(OtherEffectParent.gameObject);

        if (deadEffect)
        {
            deadEffect.SetActive(true);
        }
        else
        {
            // Without an assigned death effect, one is created from the shared prefab under this
            // enemy and left to destroy itself when its particles end.
            GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_specter_die");
            deadEffect = Instantiate(prefab);
            ScriptHelper.LocalReset(deadEffect.transform, transform);
            deadEffect.AddComponent<ParticleAutoDestruction>();
        }
        AudioController.Instance.SoundPlay(AudioName.Common_GhostDead, transform);
    }

    protected bool TargetOutOfAttackRange()
    {
        // Any attack target other than the fight target, or none, counts as out of range at once.
        if ((combat.TargetObject == null) || (combat.TargetObject.GetInstanceID() != FightTarget.GetInstanceID()))
            return true;

        // The distance is checked only on this enemy's frame slot; on other frames the target is
        // assumed still in range.
        if (levelManager.GetFrame() == GetFrame)
        {
            float distance = Vector3.Distance(transform.position, combat.TargetObject.transform.position);
            return distance > combat.AttackDistance;
        }

        return false;
    }

    public virtual void SetDazed(bool Dazed)
    {
        if (Dazed)
        {
            DazedState();
            #region buff特效
            // Without an OtherEffect child, the enemy is dazed but shows no marker.
            if (OtherEffectParent == null)
            {
                return;
            }

            if (dazedEffect == null)
            {
                float offsetY = 0;
                // The marker height follows the model size, clamped to 1 to 2: extents
                // (0.5,0.8,0.5) give about 1.07, while (1,2,1) give about 2.45, clamped to 2.
                offsetY = Mathf.Clamp(GetModeRange(), 1.0f, 2.0f);
                GameObject prefab = levelManager.GetPrefabInDict("Prefabs/Effect/Dazed");
                GameObject effect = Instantiate(prefab);
                ScriptHelper.LocalReset(effect.transform, OtherEffectParent);
                effect.transform.localPosition = new Vector3(0.0f, offsetY, 0.0f);
                // The marker is created once and then only switched on or off on later dazes.
                effect.name = effect.name.Replace("(Clone)", string.Empty);
                dazedEffect = effect;
            }

            dazedEffect.SetActive(true);
            #endregion
        }
        else
        {
            // Leaving the daze goes through MovingState, which also restarts the agent and the
            // path.
            MovingState();
            if (dazedEffect)
            {
                dazedEffect.SetActive(false);
            }
        }
    }


    public virtual void OnPortal(bool enable = true, bool resetPointIndex = false)
    {
        // Like StopAgent, but it also clears the deputy target and sets Moving so the walk
        // animation plays once the agent is moved elsewhere.
        if ((combat.Health <= 0.00f) || agent == null || FightTarget == null) return;
        ResetDeputyTarget();
        State = CharacterState.Moving;
        agent.Stop();
        if (!enable)
        {
            agent.enabled = false;
        }
        if (resetPointIndex)
        {
            CurrPointIndex = 0;
        }
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
    }
    public virtual void StopAgent(bool enable = true, bool resetPointIndex = false)
    {
        // Health must be above zero for the agent to be touched at all.
        if (combat.Health > 0.00f)
        {

            agent.Stop();
            if (!enable)
            {
                agent.enabled = false;
            }
            if (resetPointIndex)
            {
                CurrPointIndex = 0;
            }
        }
    }
    public virtual void ResumeAgent()
    {

        // A dazed enemy stays stopped even when something asks to resume, and a disabled agent is
        // re-enabled first.
        if (combat.Health > 0.00f && state != CharacterState.Dazed)
        {
            if (!agent.enabled)
            {
                agent.enabled = true;
            }
            agent.Resume();
        }
    }
    public virtual Vector3 GetModePosition()
    {
        // Registered with Combat as the position callback, so the enemy is aimed at through the
        // centre of its skinned mesh rather than its pivot.
        Vector3 center = skinRender.bounds.center;
        return center;
    }
    /// <summary>
    /// 获取怪物模型规格
    /// </summary>
    /// <returns>规格的大小</returns>
    public virtual float GetModeRange()
    {
        // Half the diagonal of the mesh bounds, e.g. extents (1,2,2) give 3.
        return skinRender.bounds.extents.magnitude;
    }
    /// <summary>
    /// 追赶Jack
    /// </summary>
    protected void FindFightTarget()
    {
        // Only on this enemy's frame slot, so the chase destination is refreshed periodically
        // rather than every frame.
        if (levelManager.GetFrame() == GetFrame)
        {
            agent.SetDestination(FightTarget.transform.position);
        }
    }
    /// <summary>
    /// 设置移速
    /// </summary>
    /// <param name="level"></param>
    public virtual void SetMoveSpeed(float level)
    {
        if (originalSpeed == 0)
        {
            originalSpeed = agent.speed;
        }
        // The level multiplies the stored base speed, not the current one: a base of 3.5 with
        // level 0.5 gives 1.75, and level 1 brings back 3.5.
        agent.speed = originalSpeed * level;
        // Only a full-speed reset resumes the agent, and never while dazed, dead, attacking or out
        // of control, so a slow expiring mid-attack does not restart movement.
        if (level == 1.0f && State != CharacterState.Dazed && State != CharacterState.Dead && State != CharacterState.Attacking && State != CharacterState.Uncontrol)
        {
            if (State == CharacterState.Skill)
                Debug.Log("恢复移速:可能bug的进入");
            ResumeAgent();
        }
    }
    protected void PlayReachedSound()
    {

    }
    protected void PlayDeadSound()
    {

    }
    /// <summary>
    /// 获取死亡掉落奖励
    /// </summary>
    /// <param name="gold">死亡金币</param>
    /// <param name="exp">死亡经验</param>
    /// <param name="score">积分</param>
    /// <param name="charge">矿工死亡充能</param>
    protected void GetAward(out int energy, out int gold, out int exp, out int score, out int charge)
    {
        gold = 0;
        energy = energyGet;
        exp = expGetValue;
        score = scoreGetValue;
        charge = chargeGetValue;
        // Unity's float Random.Range includes both ends; a goldGetChance of 0.3 pays goldGetValue
        // on roughly three deaths in ten, and the other rewards are paid every time.
        float chance = Random.Range(0f, 1f);
        if (chance <= goldGetChance)
        {
            gold = goldGetValue;
        }
    }
    /// <summary>
    /// 怪物死亡删除gameObject.
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator DeleteSelf()
    {
        if (deadTime > 0)
        {
            // The agent and collider are switched off first so the sinking corpse is neither
            // steered nor hit.
            GetComponent<NavMeshAgent>().enabled = false;
            GetComponent<Collider>().enabled = false;
            float targetY = transform.position.y - deadTime * downSpeed;
            // The DOTween move lowers the body by deadTime * downSpeed over deadTime seconds,
            // eased by deadCurve.
            transform.DOMoveY(targetY, deadTime).SetEase(deadCurve);
            yield return Yielders.GetWaitForSeconds(deadTime);
        }
        Destroy(gameObject);
    }
    #endregion

    void OnDestroy()
    {
        // Unregisters the GamePause handler that Start registered through ReceiveMsg.
        UnReceiveMsg();
    }

    protected virtual void SetEnemyBlood(GameObject sender, GameObject attacker, float damage)
    {
        
        // Runs on the first damage only: it needs the Canvas/ChildTransform/BloodParent object and
        // a HpBarPosition child on the enemy.
        Transform BloodParent = GameObject.Find("Canvas/ChildTransform/BloodParent").transform;
        GameObject BloodObj = null;
        // Bosses and elites get the larger bar prefab.
        if (isBoss || combat.IsElite == true)
        {
            BloodObj = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/BossBlood"),BloodParent);
           
        }
        else
        {
            BloodObj = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemyBlood"),BloodParent);
        }
        BloodObj.transform.localScale = Vector3.one;
        UIInfoPanel bloodnew = BloodObj.GetComponent<UIInfoPanel>();
        Transform hpBarPosition =this.transform.Find("HpBarPosition");
        bloodnew.SetTarget(hpBarPosition.transform,false);
        blood = bloodnew;
        // Sets the bar to the current health so the first hit is already shown.
        SetHealthBlood(sender, attacker, damage);
        // Swapping callbacks makes this setup run once; later damage only updates the percentage.
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }

    /// <summary>
    /// 设置怪物寻路路径，原寻路路径会被覆盖，可通过该函数设置怪物的新路径
    /// </summary>
    /// <param name="Path">新路径</param>
    /// <param name="index">切换到路径上那个点，默认为原路径上那个点</param>
    public virtual void SetPath(List<Vector3> Path, int index = -1)
    {
        if (!IsFightLevel)
        {
            // Only the first path is saved, so nested SetPath calls still restore the route the
            // enemy spawned with.
            if (originalPath == null)
            {
                originalPath = path;
            }

            path = Path;
            // -1 keeps the current waypoint index, which must be valid in the new path; an
            // explicit index is used for the destination but does not change currPointIndex.
            if (index == -1)
            {
                index = this.currPointIndex;
            }
            agent.SetDestination(Path[index]);
        }
        else
        {
            // In fight mode the path is ignored and the enemy chases the fight target; the state
            // field is written directly, bypassing lastState.
            state = CharacterState.Moving;
            agent.SetDestination(FightTarget.transform.position);
        }
    }
    /// <summary>
    /// 怪物寻路设置重置, 按照原路径前进
    /// </summary>
    public virtual void ResetPath()
    {
        if (!IsFightLevel)
        {
            if (originalPath != null)
            {
                path = originalPath;
                // Clearing the agent's path leaves it with no destination until something else
                // sets one, such as MovingState or NextPoint.
                agent.ResetPath();
            }
        }
        else
        {
            state = CharacterState.Moving;
            agent.SetDestination(FightTarget.transform.position);
        }
    }
    protected virtual void ReceiveMsg()
    {
        // A GamePause message is handled by OnGameFailed.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }
    protected virtual void OnGameFailed(object[] paramList)
    {
        // Coroutines are stopped, the enemy is dazed and the component is disabled, so Update no
        // longer runs for it.
        StopAllCoroutines();
        DazedState();
        enabled = false;
    }
    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
}
