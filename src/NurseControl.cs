/*
 * Drives a healer enemy that periodically chants and then raises the current and maximum health of
 * nearby enemies, marking them with a timed Hormone effect. Start locks the skill for three
 * seconds and starts a loop. Every skillFrequency seconds the loop picks targets with
 * FindOtherGhost and, when any are found, enters the skill state, halts movement and runs
 * HormoneAndCoolDown. That coroutine waits for OnSkillFinish to end the chant, plays hit effects,
 * heals half a second later, then keeps skillUsed set until skillCoolDown passes. FindOtherGhost
 * fills the shared targetList and the coroutine clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NurseControl : EnemyControl
{
    private List<Combat> targetList;

    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;

    [Tooltip("技能持续时间")]
    public int skillDuration = 10;

    [Tooltip("体型效果")]
    public float BodyTypeLevel = 1.5f;

    /// <summary>
    /// Amount added to both current and maximum health for each target.
    /// </summary>
    [Tooltip("治疗效果")]
    public int skillLevel = 50;

    /// <summary>
    /// Checked with &lt;= before each add, so a limit of 3 admits up to 4 targets.
    /// </summary>
    [Tooltip("技能目标上限")]
    public float skillTargetLimit = 3f;

    [SerializeField]
    [Tooltip("技能ICON")]
    private Sprite skillIcon;

    public AudioClip skillClip;

    public GameObject HitEffectPrefab;

    private bool skillChantFinish;

    private GameObject chantEffect, SkillEffect;

    private LayerMask layer;

    /// <summary>
    /// Starts locked. The start delay and each heal-and-cooldown cycle keep it true.
    /// </summary>
    [SerializeField]
    private bool skillUsed=true;

    public override void Start()
    {
        base.Start();
        targetList = new List<Combat>();
        SkillEffect = transform.Find("SkillEffect").gameObject;
        layer = LayerMask.GetMask("Enemy");
        StartCoroutine(YieldForSkillOnStart(3f));
        StartCoroutine(UseSkill());

        var prefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_Nurse_euathenia");
        GameObject prefab2 = levelManager.GetPrefabInDict("Effects/Common/effect_Skill_Cirle");
        chantEffect = Instantiate(prefab2, OtherEffectParent, false);
        chantEffect.SetActive(false);
        SetEnemyBlood(null, null, 0);
    }

    private IEnumerator<WaitForSeconds> UseSkill()
    {
        // Runs while the level is running. Ticks are skipped while the skill is locked or while
        // the nurse is running away, dazed or dead.
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);
            if (!skillUsed && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
            {
                FindOtherGhost();
                if (targetList.Count != 0)
                {
                    SkillState();
                    StopAgent(true, false);
                    StartCoroutine(HormoneAndCoolDown());
                }
            }
        }
    }

    private void FindOtherGhost()
    {
        List<GameObject> enemies = LevelManager.instance.Enemies;
        if (enemies.Count == 0)
        {
            return;
        }
        targetList.Clear();
        RaycastHit[] enemyHits = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);
        for (int i = 0; i < enemyHits.Length && targetList.Count <= skillTargetLimit; i++)
        {
            GameObject go = enemyHits[i].transform.gameObject;
            if (!go.activeInHierarchy)
            {
                continue;
            }
            // The nurse is left out of the scan but is added as a fallback below.
            if (go.GetInstanceID() == gameObject.GetInstanceID())
            {
                continue;
            }
            Combat tc = go.GetComponent<Combat>();
            // Enemies with zero health or an active Hormone debuff are skipped, so a target is not
            // healed again while its marker lasts.
            if (tc.Health == 0 || tc.HaveSomeDebuff("Hormone", "DotDebuffInfo"))
            {
                continue;
            }
            targetList.Add(tc);
        }
        // Falling back to self means any scan past the empty-level check yields a target and
        // starts the skill.
        if (targetList.Count == 0)
        {
            targetList.Add(combat);
        }
    }

    protected IEnumerator<WaitForSeconds> YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }

    private IEnumerator<YieldInstruction> HormoneAndCoolDown()
    {
        skillUsed = true;
        skillChantFinish = false;
        // Waits frame by frame until OnSkillFinish marks the chant finished.
        while (!skillChantFinish)
        {
            yield return null;
        }
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform, false, true, 1f, false, 1f);
        }
        SkillEffect.SetActive(true);

        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i] == null)
            {
                continue;
            }
            Combat tc = targetList[i].GetComponent<Combat>();
            if (tc == null || tc.IsDead())
            {
                continue;
            }
            // Spawns one hit effect on each live target, one per frame, before the heal lands.
            var hitEffect = Instantiate(HitEffectPrefab);
            ScriptHelper.LocalReset(hitEffect.transform, targetList[i].transform, true);
            yield return null;
        }
        // Half-second gap between the hit effects and the heal.
        yield return Yielders.GetWaitForSeconds(0.5f);

        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i] == null)
            {
                continue;
            }
            Combat tc = targetList[i].GetComponent<Combat>();
            if (tc == null || tc.IsDead())
            {
                continue;
            }
            // Raises both values by skillLevel. A target at 80 of 100 with skillLevel 50 ends at
            // 130 of 150.
            tc.SetHealth(tc.Health + skillLevel, tc.OrigiHealth + skillLevel);
            EnemyControl ec = targetList[i].GetComponent<EnemyControl>();
            // Refreshes the target's health bar and notifies its health-change handler.
            ec.SetHealthBlood(-1f);
            ec.OnHealthChange();
            GameObject effectHot = null;
            Transform effPar = targetList[i].transform.Find("OtherEffect");
            if (effPar != null)
            {
                // Reuses a Hormone child left by an earlier heal; otherwise GetEffect creates one
                // with that name.
                Transform effectTransHot = effPar.Find("Hormone");
                if (effectTransHot == null)
                {
                    effectTransHot = GetEffect(effPar).transform;
                }
                effectTransHot.gameObject.SetActive(true);
                effectHot = effectTransHot.gameObject;
            }
            // The DotDebuffInfo carries the effect object when one exists under OtherEffect, and
            // none otherwise.
            if (effectHot == null)
            {
                tc.AddDotDebuff(new DotDebuffInfo(skillDuration, 1, 0, "Hormone", gameObject, false, true, false, false, 0, null));
            }
            else
            {
                tc.AddDotDebuff(new DotDebuffInfo(skillDuration, 1, 0, "Hormone", gameObject, false, true, false, false, 0, effectHot));
            }
            yield return null;
        }

        targetList.Clear();
        // The cooldown runs after the heal, keeping the skill locked until it ends.
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    private GameObject GetEffect(Transform target)
    {
        var effectPrefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_Nurse_euathenia");
        GameObject effectObj = Instantiate(effectPrefab, target, false);
        // Naming the instance Hormone lets the lookup in HormoneAndCoolDown find and reuse it.
        effectObj.name = "Hormone";
        return effectObj;
    }

    private void SkillState()
    {
        State = CharacterState.Skill;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", true);
        chantEffect.SetActive(true);
    }

    protected override void OnSkillFinish()
    {
        skillChantFinish = true;
        animator.SetBool("Skill", false);
        MovingState();
    }

    /// <summary>
    /// Builds the health bar once with the skill icon, then replaces its damage callback with
    /// SetHealthBlood, so later hits only update the bar.
    /// </summary>
    protected override void SetEnemyBlood(GameObject sender, GameObject attacker, float damage)
    {
        Transform parent = GameObject.Find("Canvas/ChildTransform/BloodParent").transform;
        GameObject prefab = null;
        if (isBoss || combat.IsElite)
        {
            prefab = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/BossSkillBlood"), parent);
        }
        else
        {
            prefab = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemySkillBlood"), parent);
        }
        prefab.transform.localScale = Vector3.one;
        var uiInfo = prefab.GetComponent<UIInfoPanel>();
        var hpTrans = transform.Find("HpBarPosition");
        uiInfo.SetTarget(hpTrans.transform, false);
        blood = uiInfo;
        SetHealthBlood(sender, attacker, damage);
        var skill = prefab.transform.Find("SkillIcon").GetComponent<UnityEngine.UI.Image>();
        skill.sprite = skillIcon;
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }

    /// <summary>
    /// On death, both highlight components are removed from Body.
    /// </summary>
    protected override void DeadState()
    {
        base.DeadState();
        Transform bodyTrans = transform.Find("Body");
        HighlighterBase rimlight = bodyTrans.GetComponent<HighlighterBase>();
        HighlightingSystem.Highlighter light = bodyTrans.GetComponent<HighlightingSystem.Highlighter>();
        Destroy(rimlight);
        Destroy(light);
    }
}
