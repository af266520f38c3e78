/*
 * Runs a boss with two skills, the blood line and the wave, chosen in Update with the blood line
 * first. Each skill has its own used flag. A FirstX coroutine clears the flag after its first
 * cooldown, and the skill coroutine clears it again after each cast plus cooldown. isSkilling is
 * shared by both skills and cleared only by GCD, gcdTime seconds after a skill ends, so the two
 * never overlap. Both skills wait on chant flags set by OnBloodLineChantFinish and
 * OnWaveChantFinish. Effects are created on first use and reactivated afterwards. Movement always
 * heads straight for FightTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DraculaControl : EnemyControl, IMsgReceiver
{

    #region 技能变量

    #region 冲击波变量

    [SerializeField]
    private bool WaveSkillUsed;

    [SerializeField]
    [Tooltip("冲击波冷却时间")]
    private int WaveSkillCoolDown = 30;

    [SerializeField]
    [Tooltip("冲击波有效角度")]
    private int WaveSkillAngle = 45;

    [SerializeField]
    [Tooltip("冲击波伤害")]
    private int WaveSkillDamage = 45;

    [SerializeField]
    [Tooltip("冲击波减速等级")]
    private float WaveSkillSlowlyLv = 0.5f;

    [SerializeField]
    [Tooltip("强化冲击波减速等级")]
    private float ChallengeWaveSkillSlowlyLv = 0.5f;

    [SerializeField]
    [Tooltip("冲击波减速频率")]
    private float WaveSkillSlowlyFrequency = 0.25f;

    /// <summary>
    /// Set by OnWaveChantFinish. It ends the slowing loop in WaveSkill.
    /// </summary>
    bool WaveSkillChantFinifsh;

    GameObject WaveAreaEffect;
    Animator WaveAreaAnimator;
    GameObject WaveShootEffect;
    GameObject WaveHoldEffect;

    #endregion

    #region 血线变量

    private bool bloodLineSkillUsed;

    [Tooltip("公共冷却时间")]
    [SerializeField]
    private float gcdTime = 5f;

    [SerializeField]
    [Tooltip("技能施法位置")]
    private Vector3 BloodLineSkillChantPosition = new Vector3(-0.8f, 0, -1.8f);

    [SerializeField]
    [Tooltip("无尽模式技能施法位置")]
    private Vector3 BloodLineSkillChantPositionEndless = new Vector3(-0.8f, 0, -1.8f);

    [SerializeField]
    [Tooltip("血线冷却时间")]
    private int bloodLineSkillCoolDown = 45;

    [SerializeField]
    [Tooltip("血线对英雄伤害上限")]
    private int bloodLineDamageLimit = 25;

    [SerializeField]
    [Tooltip("强化血线对英雄伤害上限")]
    private int ChallengeBloodLineDamageLimit = 25;

    [SerializeField]
    [Tooltip("血线对英雄伤害百分比")]
    private float bloodLineDamageHeroPercent = 1;

    [SerializeField]
    [Tooltip("血线对幽灵伤害百分比")]
    private float bloodLineDamageEnemyPercent = 1.5f;

    [SerializeField]
    [Tooltip("血线回复量百分比")]
    private float bloodLineHealthPercent = 1f;

    [SerializeField]
    [Tooltip("血线持续时长")]
    private float bloodLineDuration = 10;

    bool BloodLineChantFinish;

    GameObject TransferBeginEffect;

    GameObject TransferEndEffect;

    GameObject BloodLineEffect;

    GameObject BloodLineHoldEffect;

    GameObject BloodLineHandEffect;

    GameObject BloodLineAddEffect;
    Transform hand;

    /// <summary>
    /// The world position the boss teleports to before the blood line. Start picks it by game mode.
    /// </summary>
    Vector3 currUsedChantV3;

    #endregion

    #endregion

    /// <summary>
    /// Set true when either skill starts and cleared only by GCD, which keeps Update from starting
    /// a second skill.
    /// </summary>
    bool isSkilling;

    GameObject waveGo;

    /// <summary>
    /// 血线预制体
    /// </summary>
    GameObject bloodLineGo;

    BloodLine bloodLine;

    public override void Start()
    {
        base.Start();

        if (levelManager.isEndleddMode)
            currUsedChantV3 = BloodLineSkillChantPositionEndless;
        else
            currUsedChantV3 = BloodLineSkillChantPosition;

        levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_skill2_3");

        // With the defaults, the wave first becomes available at 30 seconds and the blood line at
        // 45.
        StartCoroutine(FirstWave(WaveSkillCoolDown));
        StartCoroutine(FirstBloodLine(bloodLineSkillCoolDown));
        // On the first encounter the stored value is below 1, so it is saved as 1 and false is
        // sent; every later encounter sends true.
        bool isTlakShow = !(XmlOperation.LoadEasterEggData(EasterEggName.DraculaTalk) < 1);

        if (!isTlakShow)
        {
            XmlOperation.SaveEasterEggDataXML(EasterEggName.DraculaTalk, 1);
        }   
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BossCommingTips, this.gameObject, levelManager.CurrLevel, 0,isTlakShow);
    }

    IEnumerator GCD(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        isSkilling = false;
    }

    IEnumerator FirstBloodLine(int v)
    {
        bloodLineSkillUsed = true;
        yield return Yielders.GetWaitForSeconds(v);
        bloodLineSkillUsed = false;
    }

    /// <summary>
    /// Sequence: stop, vanish effect, wait 1.2 seconds, teleport to currUsedChantV3, appear effect,
    /// wait 0.25 seconds, chant while facing the target, keep the line active for
    /// bloodLineDuration, wait 0.5 seconds, then GCD and cooldown.
    /// </summary>
    IEnumerator bloodLineSkill()
    {
        bloodLineSkillUsed = true;
        isSkilling = true;
        StopAgent(true, false);
        ignoreTrap = true;

        yield return null;

        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("SkillOnce", true);
        SetTransferBeginEffect();
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_BloodLine_Transfer, transform);
        yield return Yielders.GetWaitForSeconds(1.2f);
        transform.position = currUsedChantV3;
        animator.SetBool("SkillOnce", false);
        SetTransferEndEffect();
        yield return Yielders.GetWaitForSeconds(0.25f);

        animator.SetTrigger("BloodLineChant");
        SkillState();
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_BloodLine_Cast, transform);
        SetBloodHoldEffect();

        SetHandEffect();

        BloodLineChantFinish = false;

        // The boss turns toward FightTarget every frame until the chant-finish flag is set.
        while (!BloodLineChantFinish)
        {
            transform.LookAt(FightTarget.transform);

            yield return null;
        }

        // SetHandEffect has already run by this point, so the hand it found (the finger bone) is
        // the one GetBloodLine binds on the first cast.
        BloodLine bl = GetBloodLine();
        GameObject add = SetBloodLineAddEffect();
        // Example: AttackMax 30 with a hero percent of 1 gives 30, clamped to the limit of 25. The
        // enemy value is 30 × 1.5 = 45 with no clamp; 31 × 1.5 = 46.5 truncates to 46.
        int atk = Mathf.Clamp((int)(combat.AttackMax*bloodLineDamageHeroPercent), 0, ChallangeBuff ? ChallengeBloodLineDamageLimit : bloodLineDamageLimit);
        int toEnmey = (int)(combat.AttackMax*bloodLineDamageEnemyPercent);
        bl.SetValue(atk, toEnmey);
        bl.gameObject.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_BloodLine_Loop, transform, true);

        float dealt = 0;

        // Counts scaled frame time, so the duration stretches if the time scale is lowered.
        while (dealt < bloodLineDuration)
        {
            dealt += Time.deltaTime;
            transform.LookAt(FightTarget.transform);
            yield return null;
        }

        animator.SetTrigger("BloodLineFinish");
        bl.gameObject.SetActive(false);
        add.gameObject.SetActive(false);
        AudioController.Instance.SoundStop(AudioName.Enemy_Dracula_BloodLine_Loop, transform);
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_BloodLine_End, transform);
        yield return Yielders.GetWaitForSeconds(0.5f);
        // GCD clears isSkilling gcdTime seconds from now, while this coroutine keeps
        // bloodLineSkillUsed set for the full bloodLineSkillCoolDown.
        StartCoroutine(GCD(gcdTime));
        MovingState();
        ignoreTrap = false;
        yield return Yielders.GetWaitForSeconds(bloodLineSkillCoolDown);
        bloodLineSkillUsed = false;
    }

    /// <summary>
    /// Like the other Set*Effect methods, this instantiates the effect under the boss on first use
    /// and reactivates the same object on later casts.
    /// </summary>
    GameObject SetTransferBeginEffect()
    {
        if (TransferBeginEffect == null)
        {

            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_chuans_xiaoshi");

            TransferBeginEffect = Instantiate(hold, transform, false);

            TransferBeginEffect.AddComponent<ParticleAutoDestruction>();
        }

        TransferBeginEffect.SetActive(true);

        return TransferBeginEffect;
    }

    GameObject SetTransferEndEffect()
    {
        if (TransferEndEffect == null)
        {
            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_chuans_chuxian");


            TransferEndEffect = Instantiate(hold, transform, false);

            TransferEndEffect.AddComponent<ParticleAutoDestruction>();
        }

        TransferEndEffect.SetActive(true);

        return TransferEndEffect;
    }

    GameObject SetBloodHoldEffect()
    {
        if (BloodLineHoldEffect == null)
        {
            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_yujing");

            BloodLineHoldEffect = Instantiate(hold, transform, false);

            BloodLineHoldEffect.AddComponent<ParticleAutoDestruction>();
        }

        BloodLineHoldEffect.SetActive(true);

        return BloodLineHoldEffect;
    }

    /// <summary>
    /// Releases the facing loop in bloodLineSkill.
    /// </summary>
    void OnBloodLineChantFinish()
    {
        BloodLineChantFinish = true;
    }

    /// <summary>
    /// The blood line is built and initialised only once. The boss, hand, target and duration
    /// passed on the first cast stay bound for every later cast.
    /// </summary>
    BloodLine GetBloodLine()
    {
        if (bloodLineGo == null)
        {

            GameObject obj = Resources.Load<GameObject>("Prefabs/Other/BloodLine");

            // Parented to the level manager rather than the boss, so it does not inherit the
            // boss's transform.
            bloodLineGo = Instantiate(obj, levelManager.transform, false);

            bloodLine = bloodLineGo.GetComponent<BloodLine>();

            if (hand == null)
                hand = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");

            // ResumeAction is handed to the blood line as a callback; BloodLine decides when it
            // runs.
            bloodLine.Init(transform, hand, FightTarget.transform, combat, FightTargetCombat, bloodLineDuration, ResumeAction);
        }

        return bloodLine;
    }

    GameObject SetHandEffect()
    {
        if (BloodLineHandEffect == null)
        {
            // Looks up the finger bone only while hand is still empty, so whichever of this method
            // or GetBloodLine runs first decides which bone hand holds.
            if (hand == null)
                hand = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bip001 R Finger2");

            GameObject BloodLineHandPrefabs = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_xiexue_chixu");
            BloodLineHandEffect = Instantiate(BloodLineHandPrefabs, hand, false);
            BloodLineHandEffect.AddComponent<ParticleAutoDestruction>();
        }
        BloodLineHandEffect.SetActive(true);

        return BloodLineHandEffect;
    }

    GameObject SetBloodLineAddEffect()
    {
        if (BloodLineAddEffect == null)
        {
            GameObject temp = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_jiaxue 1");

            BloodLineAddEffect = Instantiate(temp, transform, false);
        }
        BloodLineAddEffect.SetActive(true);

        return BloodLineAddEffect;
    }

    void ResumeAction()
    {
        // Example: AttackMax 30 with bloodLineHealthPercent 1 adds 30 health per call.
        combat.Health += (int)(combat.AttackMax * bloodLineHealthPercent);
    }

    IEnumerator FirstWave(int time)
    {
        WaveSkillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        WaveSkillUsed = false;
    }

    /// <summary>
    /// Sequence: stop, wait 0.25 seconds, face the target once, then chant. During the chant the
    /// target is slowed each WaveSkillSlowlyFrequency while inside the cone. At the end, damage is
    /// dealt if the target is still inside; then GCD and cooldown.
    /// </summary>
    IEnumerator WaveSkill()
    {
        WaveSkillUsed = true;
        isSkilling = true;
        StopAgent(true, false);
        ignoreTrap = true;
        yield return null;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        yield return Yielders.GetWaitForSeconds(0.25f);

        transform.LookAt(FightTarget.transform);
        animator.SetTrigger("WaveChant");
        SkillState();
        GameObject area = SetWaveAreaEffect();
        GameObject hold = SetWaveHoldEffect();
        AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_Wave_Cast, transform);

        WaveSkillChantFinifsh = false;
        while (WaveSkillChantFinifsh == false)
        {
            // Vector3.Angle ignores left or right. With the default 45, a target 30 degrees off
            // forward is slowed and a target 60 degrees off is not. The boss does not turn during
            // this loop.
            float angle = Vector3.Angle(FightTarget.transform.position - transform.position, transform.forward);

            if (angle <= WaveSkillAngle)
            {
                // A running "Wave" slow is refreshed instead of adding a second one.
                if (FightTargetCombat.HaveSomeDebuff("Wave","SlowlyDebuffInfo"))
                {
                    FightTargetCombat.RefreshSlowlyDebuff("Wave", this.gameObject);
                }
                else
                {
                    // Reuses a child named "WaveSlowly" on the target; GetWaveSlowlyEffect gives
                    // new copies that name.
                    Transform tr = FightTarget.transform.Find("WaveSlowly");

                    if (tr == null)
                    {
                        tr = GetWaveSlowlyEffect(FightTarget.transform).transform;
                    }
                    tr.gameObject.SetActive(true);
                
                    SlowlyDebuffInfo info = new SlowlyDebuffInfo(WaveSkillSlowlyFrequency, ChallangeBuff ? ChallengeWaveSkillSlowlyLv : WaveSkillSlowlyLv, "Wave", gameObject, tr.gameObject, false);

                    FightTargetCombat.AddSlowlyDebuff(info);
                }
             
                
            }

            yield return Yielders.GetWaitForSeconds(WaveSkillSlowlyFrequency);
        }
        // The hit uses the target's position at the moment the chant finishes, tested against the
        // same cone.
        float angle2 = Vector3.Angle(FightTarget.transform.position - transform.position, transform.forward);
        SetWaveShootEffect();

        if (angle2 <= WaveSkillAngle)
        {
            FightTargetCombat.TakeDamage(gameObject, WaveSkillDamage, true);
            AudioController.Instance.SoundPlay(AudioName.Enemy_Dracula_Wave_Hit, FightTarget.transform);
        }

        area.SetActive(false);
        hold.SetActive(false);
        yield return Yielders.GetWaitForSeconds(1);

        // The shoot effect is destroyed here, so SetWaveShootEffect creates a new one on the next
        // cast.
        if (WaveShootEffect != null)
        {
            Destroy(WaveShootEffect);
        }

        StartCoroutine(GCD(gcdTime));
        MovingState();
        ignoreTrap = false;
        yield return Yielders.GetWaitForSeconds(WaveSkillCoolDown);

        WaveSkillUsed = false;
    }

    void OnWaveChantFinish()
    {
        WaveSkillChantFinifsh = true;
    }

    GameObject GetWaveEffect()
    {
        if (waveGo == null)
        {
            GameObject obj = Resources.Load<GameObject>("Prefabs/Other/Wave");

            waveGo = Instantiate(obj, levelManager.transform, false);
        }

        return waveGo;
    }

    GameObject SetWaveHoldEffect()
    {
        if (WaveHoldEffect == null)
        {
            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_skill2_xuli");

            WaveHoldEffect = Instantiate(hold, transform, false);
        }

        WaveHoldEffect.SetActive(true);

        return WaveHoldEffect;
    }

    GameObject SetWaveShootEffect()
    {
        if (WaveShootEffect == null)
        {
            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_skill2_shanxing");

            WaveShootEffect = Instantiate(hold, levelManager.transform, false);
        }
        // Parented to the level manager and given the boss's pose each cast, so it stays where it
        // was fired.
        WaveShootEffect.transform.position = transform.position;
        WaveShootEffect.transform.rotation = transform.rotation;
        WaveShootEffect.SetActive(true);

        return WaveShootEffect;
    }

    GameObject GetWaveSlowlyEffect(Transform target)
    {
        var tempSlowlyEffect = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_jiansu");

        GameObject go = Instantiate(tempSlowlyEffect, target, false);
        go.name = "WaveSlowly";
        return go;
    }
    GameObject SetWaveAreaEffect()
    {
        if (WaveAreaEffect == null)
        {
            GameObject hold = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_skill2_yujing1");

            WaveAreaEffect = Instantiate(hold, transform, false);

            WaveAreaAnimator = WaveAreaEffect.GetComponent<Animator>();
        }

        WaveAreaEffect.SetActive(true);
        // Restarts the area animation every time the effect is shown.
        WaveAreaAnimator.SetTrigger("Run");

        return WaveAreaEffect;
    }

    /// <summary>
    /// Chases the fight target directly instead of following a path.
    /// </summary>
    protected override void StartMove()
    {
        state = CharacterState.Moving;
        agent.SetDestination(FightTarget.transform.position);
    }

    /// <summary>
    /// When no skill is running and the boss can act, an available blood line starts first, then
    /// the wave. Otherwise the base update runs. StartCoroutine runs the skill up to its first
    /// yield, so isSkilling is already set before the next frame.
    /// </summary>
    public override void Update()
    {
        if (isSkilling == false && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
        {
            if (bloodLineSkillUsed == false)
            {
                StartCoroutine(bloodLineSkill());
            }
            else if (WaveSkillUsed == false)
            {
                StartCoroutine(WaveSkill());
            }
            else
                base.Update();
        }
        else
        {
            base.Update();
        }
    }

    private void SkillState()
    {
        // A boss at zero health does not enter the skill state.
        if (combat.Health == 0)
        {
            return;
        }
        State = CharacterState.Skill;
        StopAgent(true, false);
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
    }

    /// <summary>
    /// Left empty; both skills end through their own chant flags and MovingState.
    /// </summary>
    protected override void OnSkillFinish()
    {
    }

    public override void MovingState()
    {
        // Does nothing once the boss has no health, no agent or no target.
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
    /// Outside endless mode, death is handled here, with the boss-kill monitor event, rewards and
    /// messages, and all skill coroutines are stopped. In endless mode it sends BossBeKill, removes
    /// the blood line and then defers to the base handling.
    /// </summary>
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        if (!levelManager.isEndleddMode)
        {
            MonitorData.Instance.MonitorAction(MonitorDataEventType.KillBoss, name);
            DeadState();
            this.StopAllCoroutines();
            int energy, gold, exp, score, charge;
            GetAward(out energy, out gold, out exp, out score, out charge);
            if (blood != null)
                blood.DestoryBoold(deadTime);

            PlayDeadSound();
            StartCoroutine(DeleteSelf());
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score, charge);
            UnReceiveMsg();
        }
        else
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            if (bloodLineGo != null)
                Destroy(bloodLineGo);
            base.DeadCb(sender, attacker);
        }
    }

    /// <summary>
    /// Moves only to the single point Path[index] instead of walking the route.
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

    protected override void OnGameFailed(object[] paramList)
    {
        base.OnGameFailed(paramList);
    }
}
