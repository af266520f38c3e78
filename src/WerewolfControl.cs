/*
 * A boss enemy with two timed skills: Howl summons five dogs, and the shock skill slows
 * FightTarget and applies a negative-level slow debuff to the werewolf itself. Start marks both
 * skills as used and schedules the first howl at 0.5 s and the first shock at 15 s. Each skill
 * sets isSkilling and holds the skill state. GCD then clears isSkilling after gcdTime, and after
 * the skill's own cooldown its used flag is cleared so Update can start it again. Death in normal
 * mode stops every coroutine and reports a boss kill, while endless mode adds only the BossBeKill
 * message to the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 技能 嚎叫，召唤狗狗
/// </summary>
public class WerewolfControl : EnemyControl, IMsgSender
{
    /// <summary>
    /// The number of seconds isSkilling stays set after a skill ends, which blocks Update from
    /// starting the other skill.
    /// </summary>
    [Tooltip("公共冷却时间")]
    [SerializeField]
    private float gcdTime = 5;

    /// <summary>
    /// Counted from the end of a howl, not from its start.
    /// </summary>
    [Tooltip("嚎叫冷却时间")]
    [SerializeField]
    private float firstSkillCoolDown = 60;

    [Tooltip("已经嚎叫")]
    [SerializeField]
    private bool howled = false;

    [Tooltip("震荡冷却时间")]
    [SerializeField]
    private float shockSkillCoolDown = 30;
    /// <summary>
    /// Set by both skills and cleared only by GCD.
    /// </summary>
    private bool isSkilling = false;


    [Tooltip("震荡持续时间")]
    [SerializeField]
    private float shockSkillDuraton = 2;

    [Tooltip("震荡减速等级")]
    [SerializeField]
    private float shockLevel = 0.9f;

    /// <summary>
    /// A negative level, applied to this werewolf through the same slow debuff that the shock puts
    /// on its target.
    /// </summary>
    [Tooltip("加速等级")]
    [SerializeField]
    private float SuperHighLevel = -0.5f;

    [Tooltip("加速时间")]
    [SerializeField]
    private float SuperHighDuraton = 4;

    [Tooltip("已经震荡")]
    [SerializeField]
    private bool shocked = false;

    public GameObject DoggyPrefab;
    private GameObject frozenEffectPrefab;
    private GameObject ShockEffect;
    private List<GameObject> enemies;
    public override void Start()
    {
        base.Start();
        enemies = levelManager.Enemies;

        {
            // Both flags start set so Update cannot cast on its own; the first casts come from
            // FirstHowled and FirstShock.
            howled = true;
            shocked = true;
        }


        // A saved value of 1 or more means the talk was already seen; the first time, 1 is saved
        // and the tips message carries false.
        bool isTalked = XmlOperation.LoadEasterEggData(EasterEggName.WerewolfTalk) >= 1;
        if (!isTalked)
        {
            XmlOperation.SaveEasterEggDataXML(EasterEggName.WerewolfTalk, 1);
        }
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BossCommingTips, gameObject, levelManager.CurrLevel, 2, isTalked);

        StartCoroutine(FirstHowled());
        StartCoroutine(FirstShock());

        frozenEffectPrefab = Resources.Load<GameObject>("Prefabs/Effect/Effect_Frozen");
    }

    IEnumerator FirstShock()
    {
        // By 15 s the first howl has ended: it starts at 0.5 s, lasts 3.75 s and frees isSkilling
        // 5 s later, at about 9.25 s.
        yield return Yielders.GetWaitForSeconds(15);
        StartCoroutine(ShokeSkill());
    }

    public override void Update()
    {
        // Howl wins when both skills are due, and returning skips base.Update for the frame in
        // which the skill starts.
        if (!isSkilling && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
        {
            if (!howled)
            {
                StartCoroutine(Howl());
                return;
            }
            if (!shocked)
            {
                StartCoroutine(ShokeSkill());
                return;
            }
        }
        base.Update();
    }

    IEnumerator GCD(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        isSkilling = false;
    }
    /// <summary>
    /// 召唤狗狗
    /// </summary>
    IEnumerator Howl()
    {
        howled = true;
        ignoreTrap = true;
        isSkilling = true;
        SkillState();
        AudioController.Instance.SoundPlay(AudioName.Enemy_Werewolf_Shouting, transform);

        List<Vector3> childPath = new List<Vector3>();
        // Dogs get a two-point path, starting at index 0: the werewolf's last path point, then
        // FightTarget's position.
        childPath.Add(path[(path.Count - 1)]);
        childPath.Add(FightTarget.transform.position);
        // The spawn anchor is 2 units ahead; the dogs go there, one unit to world left and to
        // world right, there again, and one unit back toward the werewolf.
        Vector3 intervalMove = new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * 2;
        #region 一号狗狗
        {
            GameObject dog4 = Instantiate(DoggyPrefab, intervalMove, transform.rotation);
            // Removing the (Clone) suffix leaves each dog with the prefab's name.
            dog4.name = dog4.name.Replace("(Clone)", string.Empty);
            levelManager.newEnemy(dog4, childPath, 0);
            dog4.GetComponent<DoggyControl>().isCall = true;
            // Five 0.75 s waits keep the werewolf in the skill state for 3.75 s.
            yield return Yielders.GetWaitForSeconds(0.75f);
        }
        #endregion
        #region 二号狗狗
        {
            GameObject dog0 = Instantiate(DoggyPrefab, intervalMove + Vector3.left, transform.rotation);
            dog0.name = dog0.name.Replace("(Clone)", string.Empty);
            levelManager.newEnemy(dog0, childPath, 0);
            dog0.GetComponent<DoggyControl>().isCall = true;
            yield return Yielders.GetWaitForSeconds(0.75f);
        }
        #endregion
        #region 三号狗狗
        {
            GameObject dog1 = Instantiate(DoggyPrefab, intervalMove + Vector3.right, transform.rotation);
            dog1.name = dog1.name.Replace("(Clone)", string.Empty);
            levelManager.newEnemy(dog1, childPath, 0);
            dog1.GetComponent<DoggyControl>().isCall = true;
            yield return Yielders.GetWaitForSeconds(0.75f);
        }
        #endregion
        #region 四号狗狗
        {
            GameObject dog2 = Instantiate(DoggyPrefab, intervalMove, transform.rotation);
            dog2.name = dog2.name.Replace("(Clone)", string.Empty);
            levelManager.newEnemy(dog2, childPath, 0);
            dog2.GetComponent<DoggyControl>().isCall = true;
            yield return Yielders.GetWaitForSeconds(0.75f);
        }
        #endregion
        #region 五号狗狗
        {
            GameObject dog3 = Instantiate(DoggyPrefab, intervalMove + -transform.forward, transform.rotation);
            dog3.name = dog3.name.Replace("(Clone)", string.Empty);
            levelManager.newEnemy(dog3, childPath, 0);
            dog3.GetComponent<DoggyControl>().isCall = true;
            yield return Yielders.GetWaitForSeconds(0.75f);
        }
        #endregion
        MovingState();
        ignoreTrap = false;
        StartCoroutine(GCD(gcdTime));
        // With the default 60 s cooldown, howled clears 63.75 s after the howl began, and Update
        // then casts it again.
        yield return Yielders.GetWaitForSeconds(firstSkillCoolDown);
        howled = false;
    }

    #region First嚎叫技能
    public IEnumerator FirstHowled()
    {
        yield return Yielders.GetWaitForSeconds(0.5f);
        StartCoroutine(Howl());
    }

    /// <summary>
    /// Stops the agent and switches the animator from moving and attacking to Skill; OnSkillFinish
    /// clears Skill.
    /// </summary>
    private void SkillState()
    {
        State = CharacterState.Skill;
        StopAgent();
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", true);
    }
    #endregion
    #region 震荡技能
    IEnumerator ShokeSkill()
    {
        shocked = true;
        isSkilling = true;
        ignoreTrap = true;
        SkillState();
        yield return Yielders.GetWaitForSeconds(0.5f);

        AudioController.Instance.SoundPlay(AudioName.Enemy_Werewolf_Shoke, transform);

        #region 减速效果BUFF
        DisplayShokeEffect();
        // The effect is reused from a child named WaveSlowly; GetWaveSlowlyEffect gives each new
        // one that name, so Find hits on later shocks.
        Transform waveSlowly = FightTarget.transform.Find("WaveSlowly");
        if (waveSlowly == null)
        {
            waveSlowly = GetWaveSlowlyEffect(FightTarget.transform).transform;

        }
        waveSlowly.gameObject.SetActive(true);
        SlowlyDebuffInfo slowly = new SlowlyDebuffInfo(shockSkillDuraton, shockLevel, "Shock", gameObject, waveSlowly.gameObject, false);
        FightTargetCombat.AddSlowlyDebuff(slowly);
        #endregion

        #region 狼人加速
        // The same reuse applies to SuperHigh under OtherEffect, which GetWaveSlowly2Effect names.
        Transform SuperHigh = transform.Find("OtherEffect/SuperHigh");
        if (SuperHigh == null)
        {
            Transform target = transform.Find("OtherEffect");
            SuperHigh = GetWaveSlowly2Effect(target).transform;
        }
        SuperHigh.gameObject.SetActive(true);
        SlowlyDebuffInfo slowly2 = new SlowlyDebuffInfo(SuperHighDuraton, SuperHighLevel, "SuperHigh", gameObject, SuperHigh.gameObject, false);
        combat.AddSlowlyDebuff(slowly2);
        #endregion

        // The skill state lasts 0.5 + 1.5 = 2 s, so with the default cooldowns the next shock can
        // start 32 s after this one began.
        yield return Yielders.GetWaitForSeconds(1.5f);
        ignoreTrap = false;
        MovingState();
        StartCoroutine(GCD(gcdTime));
        yield return Yielders.GetWaitForSeconds(shockSkillCoolDown);
        shocked = false;
    }

    private GameObject GetWaveSlowlyEffect(Transform target)
    {
        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_jiansu");
        GameObject waveSlowly = Instantiate(prefab, target, false);
        waveSlowly.name = "WaveSlowly";
        return waveSlowly;
    }

    private GameObject GetWaveSlowly2Effect(Transform target)
    {
        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_Werewolf_speed");
        GameObject waveSlowly = Instantiate(prefab, target, false);
        waveSlowly.name = "SuperHigh";
        return waveSlowly;
    }
    /// <summary>
    /// 显示震荡特效
    /// </summary>
    private void DisplayShokeEffect()
    {
        // Created once under OtherEffect with ParticleAutoDestruction; if it has since been
        // destroyed, Unity's null check makes it load again.
        if (ShockEffect == null)
        {
            GameObject lightningEffect = Resources.Load<GameObject>("Effects/Common/effect_langren");
            ShockEffect = Instantiate(lightningEffect, transform.Find("OtherEffect"), false);
            ShockEffect.AddComponent<ParticleAutoDestruction>();
        }

        ShockEffect.SetActive(true);
    }
    #endregion End
    protected override void OnSkillFinish()
    {
        base.OnSkillFinish();
        animator.SetBool("Skill", false);
    }
    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        // StopAllCoroutines ends any running skills and cooldown timers, and DeleteSelf starts
        // after it so it is not stopped.
        if (!levelManager.isEndleddMode)
        {
            MonitorData.Instance.MonitorAction(MonitorDataEventType.KillBoss, name);
            DeadState();
            StopAllCoroutines();
            GetAward(out int energy, out int gold, out int exp, out int score, out int charge);

            if (blood != null)
            {
                blood.DestoryBoold(deadTime);
            }
            PlayDeadSound();
            StartCoroutine(DeleteSelf());
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score, charge);
            UnReceiveMsg();
        }
        else
        {
            // Endless mode only adds BossBeKill to the base death handling.
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BossBeKill, gameObject);
            base.DeadCb(sender, attacker);
        }
    }
}
