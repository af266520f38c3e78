/*
 * Runs a healer enemy that, every skillFrequency seconds while the level runs, looks for up to
 * skillTargetLimit wounded Combat objects on the Enemy layer and casts a heal-over-time on them.
 * UseSkill picks targets and starts the cast, and Heal applies the effect once OnSkillFinish marks
 * the chant done. The skillUsed flag is shared by the opening delay, the cast and the cooldown, so
 * only one cast runs at a time. SetEnemyBlood builds a health bar with the skill icon once, then
 * hands later damage updates to SetHealthBlood.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HighlightingSystem;

public class DoctorControl : EnemyControl
{
    #region 首领技能变量

    /// <summary>
    /// Filled by FindTargetGhost and read by Heal. FindTargetGhost is not called while skillUsed is
    /// true, so the list is not cleared during a cast.
    /// </summary>
    List<Combat> targetList;

    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = .5f;

    [Tooltip("技能持续时间")]
    public int skillDuration = 3;

    [Tooltip("技能效果")]
    public int skillLevel = -33;

    [Tooltip("Hot间隔时间")]
    public float skillInterval = 1f;

    /// <summary>
    /// Compared against targetList.Count, so the default of 3 allows at most three targets per
    /// cast.
    /// </summary>
    [Tooltip("技能目标上限")]
    public float skillTargetLimit = 3;

    /// <summary>
    /// True during the opening delay, and from the start of Heal until its cooldown ends. UseSkill
    /// skips every tick while it is set.
    /// </summary>
    [SerializeField]
    private bool skillUsed;

    [SerializeField]
    private Sprite skillIcon;

    public AudioClip skillClip;

    #endregion

    bool skillChantFinish;

    GameObject chantEffect;

    LayerMask layer;

    public override void Start()
    {
        base.Start();
        layer = LayerMask.GetMask("Enemy");
        targetList = new List<Combat>();
        // YieldForSkillOnStart sets skillUsed before its first yield, so UseSkill's first check
        // already sees the 3 second block.
        StartCoroutine(YieldForSkillOnStart(3));
        StartCoroutine(UseSkill());
        // The chant circle is created once, hidden, under OtherEffectParent, and SkillState shows
        // it.
        GameObject tempChant = levelManager.GetPrefabInDict("Effects/Common/effect_Skill_Cirle");
        chantEffect = Instantiate(tempChant, OtherEffectParent, false);
        chantEffect.SetActive(false);
        // Builds the health bar at spawn. The null sender and zero damage only give SetHealthBlood
        // a starting call.
        SetEnemyBlood(null, null, 0);
    }

    IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);
           
            // Skipped ticks still wait a full skillFrequency before the next check.
            if (skillUsed || State == CharacterState.RunAway || State == CharacterState.Dazed|| State == CharacterState.Dead )
            {
                continue;
            }

            FindTargetGhost();

            if (targetList.Count == 0)
            {
                continue;
            }

            SkillState();

            StopAgent(true,false);

            StartCoroutine(Heal());
        }
    }

    protected IEnumerator YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }

    IEnumerator Heal()
    {
        skillUsed = true;
        skillChantFinish = false;
        // Polls once per frame until OnSkillFinish sets skillChantFinish.
        while (skillChantFinish == false)
            yield return null;

        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip,transform);
        }

        yield return null;

        for (int i = 0; i < targetList.Count; i++)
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
               
            Transform buffParent = tc.transform.Find("OtherEffect");
            Transform effectHot = null;

            // Reuses a child named "Hot" under the target's OtherEffect. GetEffect names new
            // copies "Hot" so later casts find them.
            if (buffParent != null)
            {
                effectHot = buffParent.Find("Hot");
                if (effectHot == null)
                    effectHot = GetEffect(buffParent).transform;
                effectHot.gameObject.SetActive(true);
            }
            // A target without an OtherEffect child still gets the Heal debuff, just with no
            // effect object attached.
            if (effectHot == null)
            {
                tc.AddDotDebuff(new DotDebuffInfo(skillDuration, skillInterval, skillLevel, "Heal", this.gameObject, true,true));
            }
            else
            {
                 tc.AddDotDebuff(new DotDebuffInfo(skillDuration, skillInterval, skillLevel, "Heal", this.gameObject, true,true, false, false, 0, effectHot.gameObject));
            }

            Transform tr = targetList[i].transform.Find("OtherEffect");

            GameObject effect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1"));

            ScriptHelper.LocalReset(effect.transform, tr);

            ParticleAutoDestruction auto = effect.AddComponent<ParticleAutoDestruction>();
            auto.isDestroy = true;
 
            // One target is handled per frame, which is why a target is checked again for death
            // when its turn comes.
            yield return null;

        }

        targetList.Clear();

        // The cooldown starts only after the last target, so the gap between casts is the chant,
        // plus one frame per target, plus skillCoolDown.
        yield return Yielders.GetWaitForSeconds(skillCoolDown);

        skillUsed = false;
    }

    private GameObject GetEffect(Transform target)
    {
        var tempHot = levelManager.GetPrefabInDict("Effects/Common/js/effect_Doctor_Hot");

        GameObject effect = Instantiate(tempHot, target, false);
        effect.name = "Hot";
        return effect;

    }

    void FindTargetGhost()
    {
        targetList.Clear();

        // Sweeps a sphere of radius skillDistance upward from the enemy. Hits come in the order
        // the physics query returns them, not sorted by distance.
        RaycastHit[] threhit = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);//采用ray

        for (int i = 0; i < threhit.Length && targetList.Count < skillTargetLimit; i++)
        {
            var go = threhit[i].transform.gameObject;

            if (!go.activeInHierarchy)
            {
                continue;
            }

            Combat tc = go.GetComponent<Combat>();

            if (tc == null)
            {
                continue;
            }

            // Example: OrigiHealth 100 and Health 60 is added; Health 100 (full) or 0 is skipped.
            bool canHot = tc.OrigiHealth > tc.Health && tc.Health != 0;

            if (canHot)
            {
                targetList.Add(tc);
            }
        }
    }

    private void SkillState()
    {
        State = CharacterState.Skill;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", true);
        chantEffect.SetActive(true);
    }

    /// <summary>
    /// Releases the wait in Heal and puts the enemy back into its moving state.
    /// </summary>
    protected override void OnSkillFinish()
    {
        skillChantFinish = true;
        animator.SetBool("Skill", false);
        MovingState();
    }

    protected override void SetEnemyBlood(GameObject sender, GameObject attacker, float damage)
    {
        // The bar is parented under a fixed canvas path and follows the HpBarPosition child.
        Transform parent = GameObject.Find("Canvas/ChildTransform/BloodParent").transform;

        GameObject bloodBg = null;

        if (isBoss || combat.IsElite)
        {
            GameObject tempBoss = levelManager.GetPrefabInDict("Prefabs/UI/Other/BossSkillBlood");
            bloodBg = Instantiate(tempBoss, parent);
        }
        else
        {
            GameObject tempBG = levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemySkillBlood");
            bloodBg = Instantiate(tempBG, parent);
        }

        bloodBg.transform.localScale = Vector3.one;

        UIInfoPanel bloodInfo = bloodBg.GetComponent<UIInfoPanel>();

        Transform bloodPos = transform.Find("HpBarPosition");

        bloodInfo.SetTarget(bloodPos.transform);

        blood = bloodInfo;

        SetHealthBlood(sender, attacker, damage);

        UnityEngine.UI.Image skillImage = bloodBg.transform.Find("SkillIcon").GetComponent<UnityEngine.UI.Image>();
        skillImage.sprite = skillIcon;

        // Swaps itself out of the damage callback, so the bar is built only once and later hits
        // only refresh it.
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }

    /// <summary>
    /// After the base death handling, removes both highlighter components from the Body child.
    /// </summary>
    protected override void DeadState()
    {
        base.DeadState();
        Transform body = transform.Find("Body");
        HighlighterBase hlb = body.GetComponent<HighlighterBase>();
        Highlighter hlt = body.GetComponent<Highlighter>();
        Destroy(hlb);
        Destroy(hlt);
    }
}
