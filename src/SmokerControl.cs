/*
 * Drives an enemy that chants and then covers nearby units of the Enemy layer in front of it with
 * smoke that carries an invincibility debuff. Start attaches an inactive release effect to the
 * head bone and blocks casting for three seconds. UseSkill then checks every skillFrequency
 * seconds, and when FindTargetGhost returns targets it starts the chant through SkillState and
 * runs Smoking. Smoking waits for OnSkillFinish, applies the debuff and smoke to each target,
 * clears the list and keeps skillUsed raised through the cooldown. The health bar is built once by
 * SetEnemyBlood, which then hands updates to SetHealthBlood.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmokerControl : EnemyControl
{
    /// <summary>
    /// Filled by FindTargetGhost and emptied by Smoking. FindTargetGhost only runs while skillUsed
    /// is false, so a cast in progress keeps its list.
    /// </summary>
    private List<Combat> targetList;

    /*-------------------------------技能参数---------------------------------*/
    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;
    /// <summary>
    /// Compared with Vector3.Angle, which never exceeds 180. The default 120 accepts targets up to
    /// 120 degrees off the forward direction on either side, a 240-degree cone.
    /// </summary>
    [SerializeField] private float skillAngle = 120f;//技能攻击角度
    [Tooltip("技能目标上限")]
    public float skillTargetLimit = 3;

    [SerializeField] private bool skillUsed = false;   //正在使用技能
    /// <summary>
    /// Extra switch checked by UseSkill alongside skillUsed. While it is true no new cast starts,
    /// but a cast already running still finishes.
    /// </summary>
    [SerializeField] public bool stopSkill = false;
    [SerializeField] private Sprite skillIcon;  //技能图标
    public AudioClip skillClip;//技能音效
    /// <summary>
    /// Set by OnSkillFinish and checked every frame by Smoking, so the smoke is released only after
    /// the chant ends.
    /// </summary>
    private bool skillChantFinish = false;//吟唱结束

    private GameObject chantEffect;  //吟唱特效
    private LayerMask layer;

    private GameObject skillEffect;  //技能特效
    private GameObject skillHitPrefab;//命中特效

    public override void Start()
    {
        base.Start();
        targetList = new List<Combat>();

        // Parenting the effect to the head bone makes it follow the animated head. The full bone
        // path must match the model's hierarchy.
        Transform t = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head/Bip001 HeadNub");
        GameObject effect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/js/effect_smoker_attack01"), t);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.identity;
        effect.AddComponent<ParticleAutoDestruction>();
        // Kept inactive until Smoking enables it when the smoke is released.
        effect.SetActive(false);
        skillEffect = effect;

        skillHitPrefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_Smoker_hit");



        //初始化技能所需
        layer = LayerMask.GetMask("Enemy");
        // Keeps skillUsed true for three seconds, so the first cast cannot start before then.
        StartCoroutine(YieldForSkillOnStart(3f));
        StartCoroutine(UseSkill());
        //吟唱特效初始化
        GameObject sourceObj = levelManager.GetPrefabInDict("Effects/Common/effect_Skill_Cirle");
        chantEffect = Instantiate(sourceObj, OtherEffectParent, false);
        chantEffect.SetActive(false);
        //处理血条
        SetEnemyBlood(null, null, 0);
    }

    //--------------------------------技能使用相关---------------------------------//
    //--------------------------------使用技能烟雾---------------------------------//
    IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            // The wait comes first, so each check happens skillFrequency seconds after the last
            // one. The loop stops once the level is no longer running.
            yield return Yielders.GetWaitForSeconds(skillFrequency);
            //目标准备就绪
            if (!skillUsed && !stopSkill && State != CharacterState.RunAway && State != CharacterState.Dazed
                && State != CharacterState.Dead)
            {

                //寻找周围一定范围内的鬼魂单位
                FindTargetGhost();
                // Empty only when the level's enemy list was empty, because FindTargetGhost
                // otherwise adds this unit as a fallback target.
                if (targetList.Count != 0)
                {

                    SkillState();
                    StopAgent();
                    // Smoking raises skillUsed before its first yield, so the next pass of this
                    // loop already treats the skill as busy.
                    StartCoroutine(Smoking());
                }
            }
        }
    }
    //刚开始时给一段时间做其他赋值操作
    protected IEnumerator YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }

    ///<pare>Smoking烟雾</pare>
    IEnumerator Smoking()
    {
        //吟唱完成才能放技能
        skillUsed = true;
        // Cleared first so that a value left over from an earlier OnSkillFinish cannot end this
        // wait immediately.
        skillChantFinish = false;
        while (skillChantFinish == false)
        {
            yield return null;
        }
        //放技能特效
        skillEffect.SetActive(true);
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform);
        }

        for (int i = 0; i < targetList.Count; i++)
        {
            if (targetList[i] == null)
            {
                continue;
            }
            var tc = targetList[i];
            if (tc == null || tc.IsDead())
            {
                continue;
            }

            // The debuff is added to every living target, whether or not its smoke effect already
            // exists.
            tc.AddInvincibleDebuff(new InvincibleDebuffInfo("Smoke", gameObject));

            Transform somke = targetList[i].transform.Find("Smoke");
            // A child named Smoke is created once per unit and later reactivated, so repeated
            // casts do not pile up effect objects.
            if (somke == null)
            {

                GameObject effect = Instantiate(skillHitPrefab, targetList[i].transform);
                // Set in world space after parenting, so the smoke sits at the target's
                // GetModePosition rather than at its pivot.
                effect.transform.position = targetList[i].GetModePosition();
                effect.transform.localRotation = Quaternion.identity;
                effect.transform.localScale = Vector3.one;
                effect.name = "Smoke";
                // Waits one frame after each newly created effect, so the instantiations are
                // spread over several frames.
                yield return null;
            }
            else
            {
                somke.gameObject.SetActive(true);
            }
        }
        targetList.Clear();
        // skillUsed stays true through skillCoolDown, so the next cast needs this wait, another
        // chant and up to one polling interval.
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    void FindTargetGhost()
    {
        List<GameObject> enemys = levelManager.Enemies;

        if (enemys.Count == 0)
        {
            return;
        }
        targetList.Clear();

        // Sweeps a sphere of radius skillDistance upward from this unit on the Enemy layer. This
        // unit can appear among the hits.
        RaycastHit[] targetHits = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);

        for (int i = 0; i < targetHits.Length && targetList.Count <= skillTargetLimit; i++)
        {
            GameObject target = targetHits[i].transform.gameObject;
            if (target.activeInHierarchy)
            {
                if (target.GetInstanceID() == gameObject.GetInstanceID())
                {
                    continue;
                }
                Combat tc = target.GetComponent<Combat>();
                // Dead units and units already carrying this skill's invincibility debuff are
                // passed over.
                if (tc.Health == 0 || tc.HaveSomeDebuff("Smoke", "InvincibleDebuffInfo"))
                {
                    continue;
                }
                // Measured from this unit's forward axis to the direction of the target. A unit
                // directly behind gives 180 and is dropped under the default angle.
                float ag = Vector3.Angle(transform.forward, target.transform.position - transform.position);

                if (ag > skillAngle)
                {
                    continue;
                }
                targetList.Add(tc);
            }
        }

        if (targetList.Count == 0)
        {
            // If no other unit qualifies, the smoker smokes itself, which also keeps the list
            // non-empty for UseSkill.
            targetList.Add(combat);
        }
    }
    //---------------------------------技能“烟雾”-------------------------------//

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

    protected override void SetEnemyBlood(GameObject sender, GameObject attacker, float damage)
    {
        // Looks up the bar parent by its scene path. This runs once from Start, because the method
        // unregisters itself at the end.
        Transform parent = GameObject.Find("Canvas/ChildTransform/BloodParent").transform;
        GameObject go = null;
        if (isBoss || combat.IsElite)
        {
            go = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/BossSkillBlood"), parent);
        }
        else
        {
            go = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemySkillBlood"), parent);
        }
        go.transform.localScale = Vector3.one;


        UIInfoPanel pn = go.GetComponent<UIInfoPanel>();

        Transform ft = transform.Find("HpBarPosition");

        pn.SetTarget(ft.transform);
        blood = pn;
        SetHealthBlood(sender, attacker, damage);

        Transform skt = go.transform.Find("SkillIcon");
        UnityEngine.UI.Image img = skt.GetComponent<UnityEngine.UI.Image>();

        img.sprite = skillIcon;


        //处理事件监听
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        // After this swap, later damage only updates the existing bar instead of building a new
        // one.
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }

    protected override void DeadState()
    {
        base.DeadState();
        //隐藏轮廓光
        Transform gmc = transform.Find("Body");

        HighlighterBase hlb = gmc.GetComponent<HighlighterBase>();
        HighlightingSystem.Highlighter hl = gmc.GetComponent<HighlightingSystem.Highlighter>();

        // Removing both highlighter components from the body turns off its outline after death.
        Destroy(hlb);
        Destroy(hl);
    }
}
