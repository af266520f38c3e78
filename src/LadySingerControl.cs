/*
 * Drives a support enemy that periodically chants and then applies a timed SlowlyDebuffInfo, with
 * a visual effect, to nearby enemies. Start locks the skill for three seconds and starts a loop.
 * Every skillFrequency seconds the loop picks targets with FindTargetGhost and, if any are found,
 * enters the skill state and starts Sing. Sing waits until OnSkillFinish marks the chant done,
 * applies the debuff to the targets, then keeps skillUsed set until skillCoolDown passes, which
 * stops the loop from chanting again. FindTargetGhost fills the shared targetList and Sing clears
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LadySingerControl : EnemyControl
{
    private List<Combat> targetList;

    /// <summary>
    /// True while the skill is locked: during the start delay, the chant and the cooldown.
    /// </summary>
    [SerializeField]
    private bool skillUsed;

    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;

    [Tooltip("技能持续时间")]
    public int skillDuration = 3;

    /// <summary>
    /// Passed to each target as the SlowlyDebuffInfo level.
    /// </summary>
    [Tooltip("技能效果")]
    public float skillLevel = -1;

    /// <summary>
    /// Compared with &lt;= before each add, so a limit of 3 lets up to 4 targets in.
    /// </summary>
    [Tooltip("技能目标上限")]
    public float skillTargetLimit = 3f;

    [SerializeField]
    private Sprite skillIcon;

    public AudioClip skillClip;

    private bool skillChantFinish;

    private GameObject chantEffect;

    private LayerMask layer;

    private GameObject skillEffect;

    private GameObject buffEffect;

    public override void Start()
    {
        base.Start();

        targetList = new List<Combat>();
        skillEffect = transform.Find("SkillEffect").gameObject;

        buffEffect = levelManager.GetPrefabInDict("Effects/Common/js/effect_Ladysinger_accelerate");
        layer = LayerMask.GetMask("Enemy");
        StartCoroutine(YieldForSkillOnStart(3f));
        StartCoroutine(UseSkill());

        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/effect_Skill_Cirle");
        chantEffect = Instantiate(prefab, OtherEffectParent, false);
        chantEffect.SetActive(false);
        SetEnemyBlood(null, null, 0);
    }

    /// <summary>
    /// Ends when the level stops running. Each tick is skipped while the skill is locked or the
    /// singer is running away, dazed or dead.
    /// </summary>
    private IEnumerator<WaitForSeconds> UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);
            if (!skillUsed && State != CharacterState.RunAway && State != CharacterState.Dazed && State != CharacterState.Dead)
            {
                FindTargetGhost();
                if (targetList.Count != 0)
                {
                    SkillState();
                    StartCoroutine(Sing());
                }
            }
        }
    }

    protected IEnumerator<WaitForSeconds> YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }

    private IEnumerator<YieldInstruction> Sing()
    {
        skillUsed = true;
        skillChantFinish = false;
        // Polls once per frame until OnSkillFinish sets skillChantFinish.
        while (!skillChantFinish)
        {
            yield return null;
        }
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform, false, true, 1f, false, 1f);
        }
        skillEffect.gameObject.SetActive(true);
        int i = 0;
        for (; i < targetList.Count; i++)
        {
            if (targetList[i] == null)
            {
                continue;
            }
            Combat tc = targetList[i];
            if (tc == null || tc.IsDead())
            {
                continue;
            }
            Transform effPar = targetList[i].transform.Find("OtherEffect");
            // A target that already carries an effect with the prefab's name is skipped, so the
            // debuff and the effect do not stack.
            if (effPar.Find(buffEffect.name) == null)
            {
                tc.AddSlowlyDebuff(new SlowlyDebuffInfo(skillDuration, skillLevel, "Sing", this.gameObject, null, false));
                GameObject buff = Instantiate(buffEffect);
                ScriptHelper.LocalReset(buff.transform, effPar, true);
                // Stripping "(Clone)" makes the name match buffEffect.name for the check above.
                buff.name = buff.name.Replace("(Clone)", string.Empty);
                var auto = buff.AddComponent<ParticleAutoDestruction>();
                auto.isDestroy = true;
                // Removes the effect after skillDuration seconds, the same length as the debuff.
                auto.TimeLimit(skillDuration);
                // Spreads the work over frames, with one buffed target per frame.
                yield return null;
            }
        }
        targetList.Clear();
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    private void FindTargetGhost()
    {
        // An empty level enemy list returns before clearing, which leaves targetList as Sing last
        // left it: empty.
        List<GameObject> enemies = levelManager.Enemies;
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
            // Skips the singer itself in the cast results.
            if (go.GetInstanceID() == gameObject.GetInstanceID())
            {
                continue;
            }
            Combat tc = go.GetComponent<Combat>();
            // Skips enemies at zero health and enemies already under this skill's debuff.
            if (tc.Health == 0 || tc.HaveSomeDebuff("Sing", "SlowlyDebuffInfo"))
            {
                continue;
            }
            targetList.Add(tc);
        }
        // With no other target the singer buffs itself, so any scan that gets past the empty-list
        // check yields at least one target.
        if (targetList.Count == 0)
        {
            targetList.Add(combat);
        }
    }

    private void SkillState()
    {
        State = CharacterState.Skill;
        StopAgent(true, false);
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
    /// Creates a health bar with the skill icon, using the boss version for bosses and elites. It
    /// then swaps the damage callback to SetHealthBlood, so the bar is built only once.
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
    /// Removes both highlight components from Body on death.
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
