/*
 * Boss enemy that breaks up normal EnemyControl movement with two skills: a bullet barrage
 * (Danmaku) and the summoning of black crystals at set points. Start picks the crystal point list
 * for endless or normal mode. It then starts coroutines that lock each skill for its first
 * cooldown, and another that adds one crystal to each summon at a fixed interval. Update starts a
 * skill coroutine only when isSkilling is clear and that skill's Used flag is false. Each skill
 * ends by starting GCD, which clears isSkilling later, and then waits its own cooldown before
 * clearing its flag. Crystals and black areas report through callbacks which point indexes are
 * taken.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingControl : EnemyControl, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// True from the start of a skill until GCD clears it, gcdTime seconds after the skill ends.
    /// Update starts no skill while it is set.
    /// </summary>
    private bool isSkilling;

    [SerializeField]
    [Tooltip("弹幕技能位置")]
    private Vector3 DanmakuPosition;
    [SerializeField]
    [Tooltip("公共能却时间")]
    private float gcdTime = 5f;
    [SerializeField]
    [Tooltip("技能施法时间")]
    private float DanmakuSkillChantTime = 2.5f;
    [SerializeField]
    [Tooltip("技能持续时间")]
    private float DanmakuSkillDuration = 6.5f;
    [SerializeField]
    [Tooltip("弹幕冷却时间")]
    private int DanmakuSkillCoolDown = 30;
    [SerializeField]
    [Tooltip("弹幕层内角度偏移")]
    private int DanmakuAngleInStack = 90;
    [SerializeField]
    [Tooltip("强化弹幕层内角度偏移")]
    private int ChallengeDanmakuAngleInStack = 90;
    [SerializeField]
    [Tooltip("弹幕层级间角度偏移")]
    private int DanmakuBulletAngle = 45;
    [SerializeField]
    [Tooltip("强化弹幕层级间角度偏移")]
    private int ChallengeDanmakuBulletAngle = 45;
    [SerializeField]
    [Tooltip("弹幕层内子弹数")]
    private int DanmakuBulletCount = 4;
    [SerializeField]
    [Tooltip("强化弹幕层内子弹数")]
    private int ChallengeDanmakuBulletCount = 4;
    [SerializeField]
    [Tooltip("弹幕层级数")]
    private int DanmakuStackCount = 4;
    [SerializeField]
    [Tooltip("强化弹幕层级数")]
    private int ChallengeDanmakuStackCount = 4;
    [SerializeField]
    [Tooltip("弹幕层级间隔时间")]
    private float DanmakuStackInteval = 1f;
    [SerializeField]
    [Tooltip("强化弹幕层级间隔时间")]
    private float ChallengeDanmakuStackInteval = 1f;
    [SerializeField]
    [Tooltip("弹幕初始飞行速度")]
    private float DanmakuBulletSpeed = 5f;
    [SerializeField]
    [Tooltip("弹幕单发伤害")]
    private int DanmakuBulletDamage = 15;

    public GameObject mofazhangEffect;
    /// <summary>
    /// True while the barrage is cooling down or running. Update starts DanmakuSkill only when it
    /// is false.
    /// </summary>
    [SerializeField]
    private bool DanmakuSkillUsed;
    /// <summary>
    /// Reset to false by DanmakuSkill and set only by OnDanmakuChantFinish. The skill waits frame
    /// by frame until it is set.
    /// </summary>
    private bool DanmakuChantFinish;
    private GameObject DanmakuGo;
    private Danmaku DanmakuScr;

    [SerializeField]
    [Tooltip("技能施法时间")]
    private float BlackCrystalSkillChantTime = 2.5f;
    [SerializeField]
    [Tooltip("技能施法时间")]
    private float BlackCrystalSummonInterval = 0.5f;
    [SerializeField]
    [Tooltip("黑水晶冷却时间")]
    private int BlackCrystalSkillCoolDown = 30;
    [SerializeField]
    [Tooltip("黑水晶引爆时间")]
    private int BlackCrystalIgniteTime = 5;
    [SerializeField]
    [Tooltip("黑水晶生命值")]
    private int BlackCrystalHealthValue = 100;
    [SerializeField]
    [Tooltip("强化黑水晶生命值")]
    private int ChallengeBlackCrystalHealthValue = 100;
    [SerializeField]
    [Tooltip("黑水晶创造数量")]
    private int BlackCrystalCount = 3;
    [SerializeField]
    [Tooltip("黑水晶数量递增时间")]
    private int BlackCrystalAddTime = 180;
    [SerializeField]
    [Tooltip("黑水单跳伤害")]
    private int AreaDamage = 15;
    [SerializeField]
    [Tooltip("黑水伤害半径")]
    private float BlackCrystalRaidus = 3f;
    [SerializeField]
    [Tooltip("黑水持续时间")]
    private int AreaDuration = 20;
    [SerializeField]
    [Tooltip("黑水晶出现点")]
    private List<Vector3> BlackCrystalPointList;
    [SerializeField]
    [Tooltip("无尽模式黑水晶出现点")]
    private List<Vector3> BlackCrystalPointListEndless;
    private bool BlackCrystalChantFinish;
    /// <summary>
    /// Either BlackCrystalPointListEndless or BlackCrystalPointList, picked once in Start.
    /// BlackCrystalPointArray is sized from it.
    /// </summary>
    private List<Vector3> currUsedPointList;
    private GameObject BlackCryChantEffect;
    /// <summary>
    /// One slot for each spawn point, matched by index. A non-null slot means the point is taken,
    /// by a crystal or by whatever SetBlackAreaPoint stored there.
    /// </summary>
    private GameObject[] BlackCrystalPointArray;
    private List<GameObject> BlackAreaList;
    private HashSet<GameObject> BlackAreaSet;
    private GameObject mofazhang;
    [SerializeField]
    private bool BlackCrystalSkillUsed;

    private bool isFinished;

    public override void Start()
    {
        base.Start();
        if (levelManager.isEndleddMode)
        {
            currUsedPointList = BlackCrystalPointListEndless;
        }
        else
        {
            currUsedPointList = BlackCrystalPointList;
        }

        BlackAreaSet = new HashSet<GameObject>();
        // Sized here, so points added to the list after Start have no slot.
        BlackCrystalPointArray = new GameObject[currUsedPointList.Count];
        // Each skill is locked for its first cooldown, so with the defaults neither can start in
        // the first 30 seconds.
        StartCoroutine(FirstDanmaku(DanmakuSkillCoolDown));
        StartCoroutine(FirstBlackCrystal(BlackCrystalSkillCoolDown));
        StartCoroutine(BlackCrystalAdd(BlackCrystalAddTime));
        // isFinished is true if a stored value of 1 or more already exists. Otherwise 1 is saved,
        // so only the first encounter sends false.
        isFinished = XmlOperation.LoadEasterEggData(EasterEggName.KingTalk) >= 1;
        if (!isFinished)
        {
            XmlOperation.SaveEasterEggDataXML(EasterEggName.KingTalk, 1);
        }
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BossCommingTips, new object[]{gameObject,levelManager.CurrLevel,0, isFinished});
    }

    /// <summary>
    /// Heads straight for FightTarget's position at this moment instead of following a path.
    /// </summary>
    protected override void StartMove()
    {
        state = CharacterState.Moving;
        agent.SetDestination(FightTarget.transform.position);
    }

    public override void Update()
    {
        // When both skills are ready, the barrage is checked first and goes first.
        if (!isSkilling && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
        {
            if (!DanmakuSkillUsed)
            {
                StartCoroutine(DanmakuSkill());
                // Returning here skips base.Update on the frame a skill starts.
                return;
            }
            if (!BlackCrystalSkillUsed)
            {
                StartCoroutine(BlackCrystalSkill());
                return;
            }
        }
        base.Update();
    }

    /// <summary>
    /// Clears isSkilling only after the shared delay. With gcdTime 5, no skill can start until 5
    /// seconds after the last one ended.
    /// </summary>
    IEnumerator GCD(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        isSkilling = false;
    }

    #region 弹幕

    /// <summary>
    /// Holds DanmakuSkillUsed true for the given number of seconds. Update cannot start the barrage
    /// before then.
    /// </summary>
    IEnumerator FirstDanmaku(int time)
    {
        DanmakuSkillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        DanmakuSkillUsed = false;
    }

    /// <summary>
    /// The barrage runs 0.75 s, then the chant trigger and 1 s, then the wait for
    /// OnDanmakuChantFinish, then DanmakuSkillDuration (6.5 s), then 0.5 s. Only after that does it
    /// return to moving and start GCD. The cooldown starts counting after GCD is launched, so with
    /// the defaults the next barrage is possible 30 s after the 0.5 s wait.
    /// </summary>
    IEnumerator DanmakuSkill()
    {
        DanmakuSkillUsed = true;
        isSkilling = true;
        SkillState();
        // Set for the whole cast and cleared again when movement resumes.
        ignoreTrap = true;
        //动画播放
        yield return Yielders.GetWaitForSeconds(0.75f);
        animator.SetTrigger("DanmakuChant");
        AudioController.Instance.SoundPlay(AudioName.Enemy_King_Danmaku_Cast, transform, false, true, 1, false, 1);
        mofazhangEffect.SetActive(true);
        DanmakuChantFinish = false;
        yield return Yielders.GetWaitForSeconds(1);//animationTime
        AudioController.Instance.SoundPlay(AudioName.Enemy_King_Danmaku_Loop, transform, true, true, 1, false, 1);
        while (!DanmakuChantFinish)
        {
            yield return null;
        }
        // Always the same object, created once and placed at the boss's current position each
        // cast.
        GameObject skillGo = GetDanmaku();

        skillGo.transform.position = transform.position;
        skillGo.SetActive(true);
        
        yield return Yielders.GetWaitForSeconds(DanmakuSkillDuration);
        animator.SetTrigger("DanmakuFinish");
        // The looping cast sound started after the chant must be stopped by name before the end
        // sound plays.
        AudioController.Instance.SoundStop(AudioName.Enemy_King_Danmaku_Loop, transform);
        AudioController.Instance.SoundPlay(AudioName.Enemy_King_Danmaku_End, transform, false, true, 1, false, 1);
        yield return Yielders.GetWaitForSeconds(0.5f);
        StartCoroutine(GCD(gcdTime));
        MovingState();
        ignoreTrap = false;
        yield return Yielders.GetWaitForSeconds(DanmakuSkillCoolDown);
        DanmakuSkillUsed = false;
    }

    void OnDanmakuChantFinish()
    {
        DanmakuChantFinish = true;
    }

    /// <summary>
    /// Creates the barrage object once and reuses it afterwards. ChallangeBuff is read only on
    /// creation, so a later change does not alter the barrage settings. Damage and bullet speed are
    /// the same in both modes.
    /// </summary>
    GameObject GetDanmaku()
    {
        if (DanmakuGo == null)
        {
            GameObject danmakuGo = Resources.Load<GameObject>("Prefabs/Other/Danmaku");
            GameObject danmakuBulletGo = Resources.Load<GameObject>("Prefabs/Other/DanmakuBullet");
            GameObject hittedEffect = Resources.Load<GameObject>("Effects/Common/effect_king_skill1_hit");
            DanmakuGo = GameObject.Instantiate(danmakuGo, levelManager.transform, false);
            DanmakuGo.transform.position = transform.position;
            DanmakuScr = DanmakuGo.GetComponent<Danmaku>();
            DanmakuScr.Init(DanmakuBulletDamage, ChallangeBuff ? ChallengeDanmakuAngleInStack : DanmakuAngleInStack, ChallangeBuff ? ChallengeDanmakuBulletAngle : DanmakuBulletAngle,
                ChallangeBuff ? ChallengeDanmakuStackCount : DanmakuStackCount, ChallangeBuff ? ChallengeDanmakuBulletCount : DanmakuBulletCount, ChallangeBuff ? ChallengeDanmakuStackInteval : DanmakuStackInteval,
                DanmakuBulletSpeed, danmakuBulletGo, gameObject, hittedEffect);
        }
        return DanmakuGo;
    }
    #endregion

    #region 黑水晶
    /// <summary>
    /// Same initial lock as FirstDanmaku, but for the crystal skill.
    /// </summary>
    IEnumerator FirstBlackCrystal(int time)
    {
        BlackCrystalSkillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        BlackCrystalSkillUsed = false;
    }

    /// <summary>
    /// The crystal skill chants, waits for OnBlackCrystalChantFinish, then places up to
    /// BlackCrystalCount crystals at random free points, pausing BlackCrystalSummonInterval between
    /// them. After that it follows the same 0.5 s, GCD and cooldown steps as the barrage.
    /// </summary>
    IEnumerator BlackCrystalSkill()
    {
        Debug.Log("Enter");
        BlackCrystalSkillUsed = true;
        isSkilling = true;
        SkillState();
        ignoreTrap = true;
        yield return Yielders.GetWaitForSeconds(0.15f);
        animator.SetTrigger("BlackCrystalChant");
        GameObject go = GetBlackCryChantEffect();
        go.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.Enemy_King_BlackCrystal_Cast, transform, false, true, 1, false, 1);
        BlackCrystalChantFinish = false;
        while (!BlackCrystalChantFinish)
        {
            yield return null;
        }
        int count = 0;
        int r = 0;
        // r counts every pick, successful or not, and the loop stops once r passes 15. If all
        // points are taken, the loop ends after 16 failed picks. If BlackCrystalCount is larger
        // than the free points, the loop ends with fewer crystals.
        int maxRandom = 15;
        while (count < BlackCrystalCount)
        {
            int random = UnityEngine.Random.Range(0, currUsedPointList.Count);
            // A taken point costs one pick and is tried again at once, without waiting.
            if (BlackCrystalPointArray[random] != null)
            {
                r++;
                if (r > maxRandom)
                {
                    break;
                }
                continue;
            }
            GameObject BlackCrystal = GetBlackCrystal();
            BlackCrystalPointArray[random] = BlackCrystal;
            BlackCrystal.transform.position = currUsedPointList[random];
            BlackCrystalControl bc = BlackCrystal.GetComponent<BlackCrystalControl>();
            // The callbacks let the crystal request a black area, mark its point as taken, or free
            // it. random is passed as the point index.
            bc.Init(ChallangeBuff ? ChallengeBlackCrystalHealthValue : BlackCrystalHealthValue, BlackCrystalIgniteTime, random, GetBlackArea, SetBlackAreaPoint, ClearPointIndex);
            count++;
            AudioController.Instance.SoundPlay(AudioName.Enemy_King_BlackCrystal_Appear, BlackCrystal.transform, false, true, 1, false, 1);
            // In endless mode the crystal's health is scaled after Init. For example, 100 health
            // with hpFix 1.5 gives 150, which is passed as both SetHealth arguments.
            if (levelManager.isEndleddMode)
            {
                Combat combat = BlackCrystal.GetComponent<Combat>();
                EndlessLvConfig cfg = levelManager.GetCurrEndlessConfig();
                if (cfg != null)
                {
                    float scale = cfg.hpFix;
                    int health = (int)(combat.Health * scale);
                    combat.SetHealth(health, health);
                }
            }
            r++;
            if (r > maxRandom)
            {
                break;
            }
            yield return Yielders.GetWaitForSeconds(BlackCrystalSummonInterval);
        }
        yield return Yielders.GetWaitForSeconds(0.5f);
        StartCoroutine(GCD(gcdTime));
        MovingState();
        ignoreTrap = false;
        yield return Yielders.GetWaitForSeconds(BlackCrystalSkillCoolDown);
        BlackCrystalSkillUsed = false;
    }

    void OnBlackCrystalChantFinish()
    {
        BlackCrystalChantFinish = true;
    }

    /// <summary>
    /// Raises BlackCrystalCount by one every ime seconds (180 by default) until the coroutine is
    /// stopped. Only later casts see the higher count.
    /// </summary>
    IEnumerator BlackCrystalAdd(int ime)
    {
        while (true)
        {
            yield return Yielders.GetWaitForSeconds(ime);
            BlackCrystalCount++;
        }
    }

    /// <summary>
    /// Makes a new crystal each time. Crystals are not pooled.
    /// </summary>
    GameObject GetBlackCrystal()
    {
        GameObject go = levelManager.GetPrefabInDict("Prefabs/Other/BlackCrystal");
        GameObject BlackCry = GameObject.Instantiate(go, levelManager.transform, false);
        BlackCry.name = BlackCry.name.Replace("(Clone)", string.Empty);
        return BlackCry;
    }

    /// <summary>
    /// Pools black areas by reusing any inactive one. Set runs only when an area is first created,
    /// so a reused area keeps its first damage, duration, radius and callback.
    /// </summary>
    GameObject GetBlackArea()
    {
        if (BlackAreaList == null)
        {
            BlackAreaList = new List<GameObject>();
        }
        GameObject go = BlackAreaList.Find(p => !p.activeInHierarchy);
        if (go == null)
        {
            GameObject BlackAr = levelManager.GetPrefabInDict("Prefabs/Other/BlackArea");
            go = GameObject.Instantiate(BlackAr, levelManager.transform, false);
            go.name = go.name.Replace("(Clone)", string.Empty);
            BlackAreaList.Add(go);
            BlackArea script = go.GetComponent<BlackArea>();
            script.Set(AreaDamage, AreaDuration, BlackCrystalRaidus, gameObject, ClearPointIndex);
        }
        else
        {
            go.SetActive(true);
        }
        return go;
    }

    /// <summary>
    /// Created once as a child of the boss. If ParticleAutoDestruction destroys it, Unity's null
    /// check makes it be created again on the next cast.
    /// </summary>
    GameObject GetBlackCryChantEffect()
    {
        if (BlackCryChantEffect == null)
        {
            GameObject effect = Resources.Load<GameObject>("Effects/Common/effect_king_skill2_conjure");
            BlackCryChantEffect = GameObject.Instantiate(effect, transform, false);
            BlackCryChantEffect.AddComponent<ParticleAutoDestruction>();
        }
        return BlackCryChantEffect;
    }

    void SetBlackAreaPoint(GameObject go, int value)
    {
        // Only the upper bound is checked. A larger index logs and leaves the array unchanged.
        if (value >= BlackCrystalPointArray.Length)
        {
            Debug.Log("越界");
            return;
        }
        BlackCrystalPointArray[value] = go;
    }

    /// <summary>
    /// Frees a point so the next summon can use it again. Crystals and black areas both receive
    /// this callback.
    /// </summary>
    void ClearPointIndex(GameObject go, int value)
    {
        if (value >= BlackCrystalPointArray.Length)
        {
            Debug.Log("越界");
            return;
        }
        BlackCrystalPointArray[value] = null;
    }

    private void OnStoneDead(object[] paramList)
    {
    }
    #endregion

    /// <summary>
    /// Does nothing once health is exactly 0. Otherwise it stops the agent and clears the move and
    /// attack animator flags, so the skill animations play in place.
    /// </summary>
    void SkillState()
    {
        if (combat.Health == 0)
        {
            return;
        }
        State = CharacterState.Skill;
        StopAgent(true, false);
        Debug.Log("StopAgent");
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
    }

    /// <summary>
    /// Left empty. The skill coroutines return to moving through MovingState themselves.
    /// </summary>
    protected override void OnSkillFinish()
    {
    }

    public override void MovingState()
    {
        // Returns without changes when the boss is dead or has no agent or target, so ending a
        // skill cannot restart movement then.
        if (combat.Health <= 0 || agent == null || FightTarget == null)
        {
            return;
        }
        State = CharacterState.Moving;
        ResumeAgent();
        // The destination is set once, at the target's position at this moment.
        agent.SetDestination(FightTarget.transform.position);
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
    }

    /// <summary>
    /// Outside endless mode the boss handles its own death. It stops all coroutines, which ends
    /// running skills, cooldowns and crystal growth. It sends BossBeKill and then EnemyDead with
    /// the award values from GetAward, and then stops receiving messages. In endless mode it sends
    /// BossBeKill and leaves the rest to the base death handling.
    /// </summary>
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        if (!levelManager.isEndleddMode)
        {
            MonitorData.Instance.MonitorAction(MonitorDataEventType.KillBoss, this.name);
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
            StartCoroutine(KingDeleteSelf());
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, new object[] { gameObject });
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, new object[] { gameObject, energy, gold, exp, score, charge});
            UnReceiveMsg();
        }
        else
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, new object[] { gameObject });
            base.DeadCb(sender, attacker);
        }
    }

    /// <summary>
    /// Disabling the component stops Update, so no skill can start after death. CanBeAttacked is
    /// cleared so the body takes no more hits.
    /// </summary>
    protected override void DeadState()
    {
        State = CharacterState.Dead;
        agent.enabled = false;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", false);
        animator.SetTrigger("Idle1");
        AudioController.Instance.SoundPlay(AudioName.Common_GhostDead, transform, false, true, 1, false, 1);
        enabled = false;
        combat.CanBeAttacked = false;
        blood.DestoryBoold(0);
    }

    /// <summary>
    /// Waits one frame and does nothing else.
    /// </summary>
    public IEnumerator KingDeleteSelf()
    {
        yield return null;
    }

    /// <summary>
    /// Ignores the path except for the single point at index, and moves to it directly.
    /// </summary>
    public override void SetPath(List<Vector3> Path, int index = -1)
    {
        state = CharacterState.Moving;
        agent.SetDestination(Path[index]);
    }

    /// <summary>
    /// Sends the boss back toward FightTarget instead of any path.
    /// </summary>
    public override void ResetPath()
    {
        state = CharacterState.Moving;
        agent.SetDestination(FightTarget.transform.position);
    }

    protected override void OnGameFailed(object[] paramList)
    {
        base.OnGameFailed(paramList);
    }

    /// <summary>
    /// ReceiveMsg and UnReceiveMsg only pass on to the base. DeadCb calls UnReceiveMsg after its
    /// last messages have been sent.
    /// </summary>
    protected override void ReceiveMsg()
    {
        base.ReceiveMsg();
    }

    protected override void UnReceiveMsg()
    {
        base.UnReceiveMsg();
    }
}
