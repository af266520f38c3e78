/*
 * Drives a boss enemy that alternates a charging rush with a summoning skill, layered on the
 * shared EnemyControl movement and state machine. Update picks a skill when none is running,
 * trying the rush first, and runs it as a coroutine. Each coroutine advances by polling flags that
 * the animation-event methods set, so the Animator must fire those events or the skill never
 * finishes. isSkilling is set by a skill and cleared by GCD or by a chained rush, and it keeps a
 * second skill from starting. Summons are pooled, and each occupies one slot of
 * SummonPositionList, tracked in indexList (free) and summonIndexDict (used); ResumeIndex, handed
 * to each summon, frees the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BoarControl : EnemyControl
{
    /// <summary>
    /// True means the rush cannot start: it is set during the opening delay, the whole rush and its
    /// cooldown, and the trigger handlers record hits only while it is true.
    /// </summary>
    [SerializeField]
    bool RushUsed = false;
    /// <summary>
    /// These flags are set by animation events and polled by RushSkill; each is cleared just before
    /// the coroutine waits on it, so a true left from an earlier rush cannot skip the wait.
    /// </summary>
    bool RushChantFinifsh;
    bool RushBegin;
    bool RushOver;
    bool CrashStart;
    bool CrashResume;
    [Space(10), SerializeField, Tooltip("公共冷却时间")]
    float gcdTime = 5;
    /// <summary>
    /// Records what ended the current rush: RushSkill sets Rush and keeps moving until a trigger
    /// handler replaces it with Wall, Player or Summom.
    /// </summary>
    enum RushColliderType
    {
        None,
        Rush,
        Summom,
        Wall,
        Player
    }

    [Space(10), Header("冲锋技能")]
    [SerializeField, Tooltip("冲锋冷却时间")]
    int RushCoolDown = 30;
    [SerializeField, Tooltip("冲锋伤害")]
    int RushDamage = 80;
    [SerializeField, Tooltip("挑战冲锋伤害")]
    int ChallengeRushDamage = 80;
    [SerializeField, Tooltip("冲锋速度")]
    float RushSpeed = 5;
    [SerializeField, Tooltip("冲锋结束等待")]
    float RushOverWaitTime = 1;
    [SerializeField, Tooltip("眩晕时间")]
    float CrashTime = 2;
    [SerializeField, Tooltip("挑战眩晕时间")]
    float ChallengeCrashTime = 1;
    [SerializeField, Tooltip("连续冲锋上限")]
    int RushCount = 3;
    [SerializeField, Tooltip("挑战冲锋上限")]
    int ChallengeRushCount = 5;
    /// <summary>
    /// Counts the rushes in the current chain; reaching RushCount, or ChallengeRushCount under
    /// ChallangeBuff, ends the chain with the long cooldown.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Holds the objects recorded by OnTriggerStay in the current rush; it is cleared when the
    /// charge starts, so only the first contact counts.
    /// </summary>
    HashSet<Transform> rushHS;


    [Space(10), Header("召唤技能"), SerializeField, Tooltip("召唤点阵位置")]
    public List<Vector3> SummonPositionList;
    /// <summary>
    /// Added once to every summon position in Start when the level runs in endless mode.
    /// </summary>
    [SerializeField, Tooltip("无尽模式召唤点阵位置偏移")]
    Vector3 OffestInEndless = new Vector3(-0.8f, 0, -1.8f);
    Transform summonParent;
    GameObject summonPrefab;
    /// <summary>
    /// Pool of BoarSummon components, both active and inactive; inactive entries are reused before
    /// new ones are instantiated.
    /// </summary>
    List<BoarSummon> summonList;
    /// <summary>
    /// Maps an occupied slot index to the instance ID of the summon placed there; its keys are
    /// exactly the indexes missing from indexList.
    /// </summary>
    Dictionary<int, int> summonIndexDict;
    /// <summary>
    /// Free slot indexes; SetSummon draws from it and ResumeIndex puts indexes back.
    /// </summary>
    List<int> indexList;
    [SerializeField]
    bool SummonSkillUsed = false;
    [SerializeField, Tooltip("召唤冷却时间")]
    int SummonSkillCoolDown = 45;
    [SerializeField, Tooltip("减速百分比")]
    float SlowlyPercent = 0.3f;
    [SerializeField, Tooltip("减速持续时间")]
    float SlowlyDuration = 1f;
    [SerializeField, Tooltip("一次召唤数")]
    int SummonCount = 2;
    [SerializeField, Tooltip("挑战模式一次召唤数")]
    int ChallengeSummonCount = 3;
    [SerializeField, Tooltip("召唤上限")]
    int SummonLimit = 6;
    [SerializeField, Tooltip("召唤结束硬直")]
    float SummonOverTime = 0.5f;
    /// <summary>
    /// Raised by OnSummonTime and OnSummonChantFinish and polled by SummonSkill.
    /// </summary>
    bool SummonTime;
    bool SummonChantFinish;


    /// <summary>
    /// True while a skill or the shared cooldown runs; Update starts no new skill while it is set.
    /// </summary>
    bool isSkilling;
    Collider rushCollider = null;
    RushColliderType rushType = RushColliderType.None;

    public override void Start()
    {
        base.Start();
        rushHS = new HashSet<Transform>();
        // Shifts the serialized positions in place before any summon is placed.
        if (levelManager.isEndleddMode)
        {
            for (int i = 0; i < SummonPositionList.Count; i++)
            {
                SummonPositionList[i] += OffestInEndless;
            }
        }
        levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_skill2_3");
        summonPrefab = levelManager.GetPrefabInDict("Prefabs/Other/BoarSummon");

        // Summons are instantiated under this scene object rather than under the boar.
        GameObject parent = new GameObject("SummonParent");
        summonParent = parent.transform;
        summonList = new List<BoarSummon>();
        summonIndexDict = new Dictionary<int, int>();
        indexList = new List<int>();
        // Every slot starts free: for 6 positions, indexList holds 0 to 5.
        for (int i = 0; i < SummonPositionList.Count; i++)
        {
            indexList.Add(i);
        }

        // Both skills start locked, the rush for RushCoolDown seconds and the summon for 5
        // seconds, so the boss opens by moving.
        StartCoroutine(FirstRush(RushCoolDown));
        StartCoroutine(FirstSummon(5));
    }

    /// <summary>
    /// Shared cooldown: after time seconds it clears isSkilling so Update may pick the next skill;
    /// each skill's own Used flag is released separately.
    /// </summary>
    IEnumerator GCD(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        isSkilling = false;
    }

    IEnumerator FirstSummon(int v)
    {
        SummonSkillUsed = true;
        yield return Yielders.GetWaitForSeconds(v);
        SummonSkillUsed = false;
    }

    /// <summary>
    /// lessCount is how many more summons fit under SummonLimit. The skill plays Summon, waits for
    /// the SummonTime event, creates up to the per-cast cap, waits for the chant-finish event,
    /// holds for SummonOverTime and then moves again. SummonSkillUsed stays true for a further
    /// SummonSkillCoolDown, so the cooldown counts from the end of the cast.
    /// </summary>
    IEnumerator SummonSkill(int lessCount)
    {
        SummonSkillUsed = true;
        isSkilling = true;
        SkillState();
        ignoreTrap = true;
        Debug.Log("召唤开始音效!");
        SummonTime = false;
        SummonChantFinish = false;
        animator.SetTrigger("Summon");
        while (!SummonTime)
        {
            yield return null;
        }
        // creatCount is the smaller of lessCount and the per-cast cap. With SummonLimit 6 and 5
        // active, lessCount 1 gives 1; with none active, 6 gives SummonCount 2, or
        // ChallengeSummonCount 3 under ChallangeBuff.
        int creatCount = 0;
        if (ChallangeBuff)
        {
            if (lessCount > ChallengeSummonCount)
            {
                creatCount = ChallengeSummonCount;
            }
            else
            {
                creatCount = lessCount;
            }
        }
        else
        {
            if (lessCount > SummonCount)
            {
                creatCount = SummonCount;
            }
            else
            {
                creatCount = lessCount;
            }
        }
        // Creates one summon per frame.
        for (int i = 0; i < creatCount; i++)
        {
            CreateSummon();
            yield return null;
        }
        while (!SummonChantFinish)
        {
            yield return null;
        }
        yield return Yielders.GetWaitForSeconds(SummonOverTime);
        // The cooldown runs in its own coroutine so this one can go on to MovingState.
        StartCoroutine(GCD(gcdTime));
        MovingState();
        ignoreTrap = false;
        yield return Yielders.GetWaitForSeconds(SummonSkillCoolDown);
        SummonSkillUsed = false;
    }

    /// <summary>
    /// Drops entries whose objects were destroyed (Unity compares these as equal to null), then
    /// counts only those active in the hierarchy; inactive ones stay in the pool for reuse.
    /// </summary>
    private int GetActiveSummonCount()
    {
        summonList.RemoveAll(x => x == null);
        List<BoarSummon> activeList = summonList.FindAll(x => x.gameObject.activeInHierarchy);
        return activeList.Count;
    }

    private void CreateSummon()
    {
        Debug.Log("柱子出现音效!");
        // Reuses the first inactive pooled summon; a new one is instantiated only when all are in
        // use.
        BoarSummon summon = summonList.Find(x => !x.gameObject.activeInHierarchy);
        if (summon == null)
        {
            summon = GetNewSummon();
            summonList.Add(summon);
        }
        summon.Appear();
        SetSummon(summon.go, summon);
    }

    /// <summary>
    /// The BoarSummon component sits on the prefab's SlowlyCaster child, so the pool holds child
    /// components, and RushSkill and DeadCb reach the root through Find and parent.
    /// </summary>
    private BoarSummon GetNewSummon()
    {
        GameObject go = Instantiate(summonPrefab, summonParent, false);
        Transform cast = go.transform.Find("SlowlyCaster");
        BoarSummon summon = cast.GetComponent<BoarSummon>();
        return summon;
    }

    /// <summary>
    /// Picks a random free slot, records it as used with the summon's instance ID and moves the
    /// summon there; indexList must hold at least one index. ResumeIndex is passed to the summon so
    /// that the slot can be freed later.
    /// </summary>
    private void SetSummon(GameObject theSummon, BoarSummon scr)
    {
        int index = indexList[UnityEngine.Random.Range(0, indexList.Count)];
        int instanceId = theSummon.GetInstanceID();
        summonIndexDict.Add(index, instanceId);
        indexList.Remove(index);
        Vector3 pos = SummonPositionList[index];
        theSummon.transform.position = pos;
        scr.SetSlowly(SlowlyPercent, SlowlyDuration, index, ChallangeBuff, ResumeIndex);
    }

    /// <summary>
    /// Returns a slot to the free list; the ContainsKey check makes repeated calls for one index
    /// harmless, so no index is listed twice.
    /// </summary>
    private void ResumeIndex(GameObject go, int index)
    {
        if (summonIndexDict.ContainsKey(index))
        {
            summonIndexDict.Remove(index);
            indexList.Add(index);
        }
    }

    /// <summary>
    /// Animation-event receivers that only raise the flag the waiting coroutine polls.
    /// </summary>
    void OnSummonTime()
    {
        SummonTime = true;
    }

    void OnSummonChantFinish()
    {
        SummonChantFinish = true;
    }

    IEnumerator FirstRush(int time)
    {
        RushUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        RushUsed = false;
    }

    /// <summary>
    /// Runs the full rush: the boar stops, winds up facing the target, charges in a straight line
    /// until a trigger ends the charge, then reacts to what it hit. The direction is fixed when
    /// OnRushChantFinish fires, so the charge does not steer.
    /// </summary>
    IEnumerator RushSkill()
    {
        Debug.Log("Rush");
        RushUsed = true;
        isSkilling = true;
        StopAgent(true);
        ignoreTrap = true;
        // One frame passes after the agent stops and before the animation switches.
        yield return null;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetTrigger("Rush");
        transform.LookAt(FightTarget.transform);
        SkillState();
        yield return Yielders.GetWaitForSeconds(0.25f);
        Debug.Log("野猪冲锋预备音效!");
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_Wave_Cast, transform);
        RushChantFinifsh = false;
        // Keeps turning toward the target throughout the wind-up.
        while (!RushChantFinifsh)
        {
            transform.LookAt(FightTarget.transform);
            yield return null;
        }
        // Builds a velocity in units per second on the horizontal plane: zeroing y before
        // normalizing keeps a higher or lower target from tilting or slowing the charge. For
        // example, offset (3,2,4) becomes (3,0,4), normalizes to (0.6,0,0.8), and times RushSpeed
        // 5 gives (3,0,4) per second.
        Vector3 dir = FightTarget.transform.position - transform.position;
        dir.y = 0;
        dir = dir.normalized * (RushSpeed);
        RushBegin = false;
        while (!RushBegin)
        {
            yield return null;
        }
        // Clearing rushHS reopens OnTriggerStay for this rush; setting Rush starts the loop, which
        // ends only when a trigger handler writes another type.
        rushHS.Clear();
        rushType = RushColliderType.Rush;
        while (rushType == RushColliderType.Rush)
        {
            // Moves by transform, because the NavMeshAgent was stopped above.
            transform.Translate(dir * Time.deltaTime, Space.World);
            yield return null;
        }
        switch (rushType)
        {
            case RushColliderType.Player:
                // Damage is dealt once, after the charge stops, to the Combat on the collider's
                // object.
                Combat cb = rushCollider.transform.GetComponent<Combat>();
                if (cb != null)
                {
                    if (!ChallangeBuff)
                    {
                        cb.TakeDamage(gameObject, RushDamage, true);
                    }
                    else
                    {
                        cb.TakeDamage(gameObject, ChallengeRushDamage, true);
                    }
                }
                animator.SetTrigger("RushEnd");
                UncontrolState();
                RushOver = false;
                while (!RushOver)
                {
                    yield return null;
                }
                yield return Yielders.GetWaitForSeconds(RushOverWaitTime);
                break;
            // Summon and wall hits share the crash and stun sequence; only a summon is also made
            // to disappear.
            case RushColliderType.Summom:
            case RushColliderType.Wall:
                if (rushType == RushColliderType.Summom)
                {
                    Transform summonTranform = rushCollider.transform;
                    if (summonTranform != null)
                    {
                        // The summon's BoarSummon is on its SlowlyCaster child, not on the
                        // collider's own object.
                        summonTranform.Find("SlowlyCaster").GetComponent<BoarSummon>().Disappear();
                    }
                }
                animator.SetTrigger("RushCrash");
                UncontrolState();
                CrashStart = false;
                while (!CrashStart)
                {
                    yield return null;
                }
                if (!ChallangeBuff)
                {
                    yield return Yielders.GetWaitForSeconds(CrashTime);
                }
                else
                {
                    yield return Yielders.GetWaitForSeconds(ChallengeCrashTime);
                }
                animator.SetTrigger("RushCrashEnd");
                CrashResume = false;
                while (!CrashResume)
                {
                    yield return null;
                }
                break;
            default:
                break;
        }
        MovingState();
        ignoreTrap = false;
        count++;
        // With RushCount 3, count reaches 3 on the third rush and the chain ends; after the first
        // or second rush, the else branch frees the boss at once.
        bool outOfLimit = ChallangeBuff ? count >= ChallengeRushCount : count >= RushCount;
        // A summon hit also ends the chain early. count resets, GCD frees the other skill after
        // gcdTime, and RushUsed stays true for RushCoolDown more seconds.
        if (outOfLimit || rushType == RushColliderType.Summom)
        {
            count = 0;
            StartCoroutine(GCD(gcdTime));
            yield return Yielders.GetWaitForSeconds(RushCoolDown);
        }
        else
        {
            // Clearing both flags lets Update start the next rush on a following frame.
            isSkilling = false;
            Debug.Log("连续冲锋");
        }
        RushUsed = false;
    }

    /// <summary>
    /// Animation-event receivers for the rush phases; each only raises its polled flag.
    /// </summary>
    void OnRushChantFinish()
    {
        RushChantFinifsh = true;
    }

    void OnRushBegin()
    {
        RushBegin = true;
    }

    void OnRushOver()
    {
        RushOver = true;
    }

    void OnCrashStart()
    {
        CrashStart = true;
    }

    void OnCrashResume()
    {
        CrashResume = true;
    }

    /// <summary>
    /// Wall contact is caught on entry and needs no per-rush bookkeeping.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!RushUsed)
        {
            return;
        }
        if (other.CompareTag("Wall"))
        {
            rushCollider = other;
            rushType = RushColliderType.Wall;
            return;
        }
    }

    /// <summary>
    /// Player and Summom hits use Stay, so an object already overlapping when the charge starts is
    /// still reported, which OnTriggerEnter would not do. Once rushHS holds an entry the method
    /// returns early, so only the first player or summon of each rush is recorded.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (!RushUsed || rushHS.Count != 0)
        {
            return;
        }
        if (other.CompareTag("Player"))
        {
            if (!rushHS.Contains(other.transform))
            {
                rushHS.Add(other.transform);
                rushCollider = other;
                rushType = RushColliderType.Player;
                return;
            }
        }
        else if (other.CompareTag("Summom"))
        {
            if (!rushHS.Contains(other.transform))
            {
                rushHS.Add(other.transform);
                rushCollider = other;
                rushType = RushColliderType.Summom;
            }
        }
    }

    /// <summary>
    /// Skipped when the boar is dead or the agent or target is missing, which leaves the state
    /// unchanged.
    /// </summary>
    private void UncontrolState()
    {
        if (combat.Health <= 0 || agent == null || FightTarget == null)
        {
            return;
        }
        State = CharacterState.Uncontrol;
        StopAgent(true);
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
    }

    private void UncontrolUpdate()
    {

    }

    /// <summary>
    /// Heads straight for the fight target instead of following a path.
    /// </summary>
    protected override void StartMove()
    {
        state = CharacterState.Moving;
        agent.SetDestination(FightTarget.transform.position);
    }

    /// <summary>
    /// Skill choice comes before the state update: the rush is tried first, and the summon only
    /// while fewer than SummonLimit summons are active. On the frame a skill starts, the state
    /// update is skipped. No skill starts while running away, dazed or dead.
    /// </summary>
    public override void Update()
    {
        if (isSkilling == false && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
        {
            if (!RushUsed)
            {
                StartCoroutine(RushSkill());
                return;
            }
            if (!SummonSkillUsed)
            {
                int needActiveCount = SummonLimit - GetActiveSummonCount();
                if (needActiveCount > 0)
                {
                    StartCoroutine(SummonSkill(needActiveCount));
                    return;
                }
            }
        }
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
            case CharacterState.Uncontrol:
                UncontrolUpdate();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// originalSpeed is captured on the first call, while it is still 0, and later levels scale
    /// that base: agent speed 4 at level 0.5 gives 2, and level 1 restores 4. The agent is resumed
    /// only at level 1 and only outside the states in which it must stay stopped.
    /// </summary>
    public override void SetMoveSpeed(float level)
    {
        if (originalSpeed == 0)
        {
            originalSpeed = agent.speed;
        }
        agent.speed = originalSpeed * level;
        if (level == 1 && State != CharacterState.Dazed && State != CharacterState.Dead && State != CharacterState.Attacking && State != CharacterState.Uncontrol && State != CharacterState.Skill)
        {
            ResumeAgent();
        }
    }

    /// <summary>
    /// The skill state is not entered once health reaches exactly 0.
    /// </summary>
    void SkillState()
    {
        if (combat.Health == 0)
        {
            return;
        }
        State = CharacterState.Skill;
        StopAgent(true);
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
    }

    /// <summary>
    /// Does nothing here, because the skill coroutines call MovingState themselves when they end.
    /// </summary>
    protected override void OnSkillFinish()
    {

    }

    public override void MovingState()
    {
        if (combat.Health <= 0 || agent == null || FightTarget == null)
        {
            return;
        }
        State = CharacterState.Moving;
        ResumeAgent();
        agent.SetDestination(FightTarget.transform.position);
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
    }

    /// <summary>
    /// Outside endless mode the boar completes its own death: StopAllCoroutines cancels running
    /// skills and cooldowns, awards are computed and sent with EnemyDead after BossBeKill, and the
    /// boar stops receiving messages. In endless mode it announces BossBeKill, destroys every
    /// pooled summon's root and hands the rest to the base handler.
    /// </summary>
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        if (!levelManager.isEndleddMode)
        {
            MonitorData.Instance.MonitorAction(MonitorDataEventType.KillBoss, name);
            DeadState();
            StopAllCoroutines();
            int energy;
            int gold;
            int exp;
            int score;
            int charge;
            GetAward(out energy, out gold, out exp, out score, out charge);
            if (blood != null)
            {
                blood.DestoryBoold(deadTime);
            }
            PlayDeadSound();
            StartCoroutine(DeleteSelf());
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score, charge);
            UnReceiveMsg();
            return;
        }
        else
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            if (summonList != null)
            {
                for (int i = 0; i < summonList.Count; i++)
                {
                    // Each entry is the SlowlyCaster child, so its parent is the instantiated
                    // summon.
                    Destroy(summonList[i].transform.parent.gameObject);
                }
                summonList = null;
            }
            base.DeadCb(sender, attacker);
        }
    }

    /// <summary>
    /// Goes directly to Path[index]; index must be a valid position in Path.
    /// </summary>
    public override void SetPath(List<Vector3> Path, int index = -1)
    {
        state = CharacterState.Moving;
        agent.SetDestination(Path[index]);
    }

    public override void ResetPath()
    {
        state = CharacterState.Moving;
        agent.SetDestination(FightTarget.transform.position);
    }
}
