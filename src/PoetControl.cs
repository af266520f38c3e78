/*
 * Drives an enemy that chants and then puts an armor debuff and a shield effect on nearby units of
 * the Enemy layer. Start blocks the skill for three seconds, and UseSkill then checks every
 * skillFrequency seconds. When FindTargetGhost fills targetList, SkillState starts the chant and
 * SingPoeme waits for OnSkillFinish before applying the debuff. The skillUsed flag is shared by
 * these coroutines and blocks a second cast until the cooldown ends. SetEnemyBlood builds the
 * health bar once and then hands damage updates to SetHealthBlood.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoetControl : EnemyControl
{
    /// <summary>
    /// Filled by FindTargetGhost and emptied by SingPoeme once the buffs are placed.
    /// FindTargetGhost only runs while skillUsed is false, so a cast in progress keeps its list.
    /// </summary>
    private List<Combat> targetList;

    /*-------------------------------技能参数---------------------------------*/
    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;
    [Tooltip("技能效果")]
    public int skillLevel = 1;
    [Tooltip("技能目标上限")]
    public float skillTargetLimit = 3;

    [SerializeField] private bool skillUsed = false;   //正在使用技能
    [SerializeField] private Sprite skillIcon;  //技能图标
    public AudioClip skillClip;//技能音效
    /// <summary>
    /// Set to true by OnSkillFinish. SingPoeme checks it every frame, so the debuff lands only
    /// after OnSkillFinish has run.
    /// </summary>
    private bool skillChantFinish = false;//吟唱结束

    private GameObject chantEffect;  //吟唱特效
    private LayerMask layer;

    private GameObject SkillEffect;//技能特效
    private GameObject buffEffectPrefab;

    public override void Start()
    {
        base.Start();
        targetList = new List<Combat>();
        SkillEffect = transform.Find("SkillEffect").gameObject;

        //技能特效获取
        buffEffectPrefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_poet_Shield");

        //初始化技能所需
        layer = LayerMask.GetMask("Enemy");

        // Holds skillUsed true for three seconds, so UseSkill cannot start a cast in that window.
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
    //--------------------------------使用技能“颂”---------------------------------//
    IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {

            // The wait comes first, so each check happens skillFrequency seconds after the last
            // one. The loop ends once the level stops running.
            yield return Yielders.GetWaitForSeconds(skillFrequency);

            //目标准备就绪
            if (!skillUsed && State != CharacterState.RunAway && State != CharacterState.Dazed
                && State != CharacterState.Dead)
            {
                //寻找周围一定范围内的鬼魂单位
                FindTargetGhost();
                // FindTargetGhost adds this unit's own Combat when no other unit qualifies. So the
                // list is empty here only when the level's enemy list was empty.
                if (targetList.Count != 0)
                {
                    SkillState();
                    StopAgent();
                    // SingPoeme raises skillUsed before its first yield, so the next pass of this
                    // loop already sees the skill as busy.
                    StartCoroutine(SingPoeme());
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

    ///<pare>SingPoeme吟颂</pare>
    IEnumerator SingPoeme()
    {
        //吟唱完成才能放技能
        skillUsed = true;
        // Reset here so that a true left over from an earlier OnSkillFinish call cannot end the
        // wait at once.
        skillChantFinish = false;
        while (skillChantFinish == false)
        {
            yield return null;
        }
        //放技能特效
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform);
        }
        SkillEffect.SetActive(true);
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
            Transform effPar = targetList[i].transform.Find("OtherEffect"); //添加特殊效果
            // A child with the prefab's name marks a unit as already shielded. Such a unit gets
            // neither the debuff nor a second effect.
            if (effPar.Find(buffEffectPrefab.name) == null)
            {
                tc.AddArmorDebuff(new ArmorDebuffInfo(skillLevel, "SingPoeme", gameObject));
                GameObject buff = Instantiate(buffEffectPrefab);
                ScriptHelper.LocalReset(buff.transform, effPar, true);
                // Dropping the (Clone) suffix makes the instance name equal the prefab name, which
                // is what the check above looks for.
                buff.name = buff.name.Replace("(Clone)", string.Empty);
                // Waits one frame after each newly shielded unit, so the instantiations are spread
                // over several frames.
                yield return null;
            }
        }
        targetList.Clear();
        // Cooldown starts only after the buffs are placed. The gap between casts is therefore
        // chant time plus skillCoolDown plus up to one polling interval.
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    void FindTargetGhost()
    {

        List<GameObject> enemys = levelManager.Enemies;

        if(enemys.Count == 0)
        {
            return;
        }
        targetList.Clear();

        // Sweeps a sphere of radius skillDistance upward from this unit's position and collects
        // colliders on the Enemy layer. This unit itself can be among the hits.
        RaycastHit[] targetHits = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);

        // Uses <, so up to skillTargetLimit targets are taken; with the default 3 that is 3.
        for (int i = 0; i < targetHits.Length && targetList.Count < skillTargetLimit; i++)
        {
            GameObject target = targetHits[i].transform.gameObject;
            if (target.activeInHierarchy)
            {
                if (target.GetInstanceID() == gameObject.GetInstanceID())
                {
                    continue;
                }
                Combat tc = target.GetComponent<Combat>();
                // Dead units and units already carrying this skill's armor debuff are skipped, so
                // repeated casts reach fresh targets.
                if (tc.Health == 0 || tc.HaveSomeDebuff("SingPoeme", "ArmorDebuffInfo"))
                {
                    continue;
                }

                targetList.Add(tc);
            }
        }

        if (targetList.Count == 0)
        {
            // When no other unit qualifies, the poet targets itself. SingPoeme's effect-name check
            // still stops it from stacking a second shield.
            targetList.Add(combat);
        }
    }
    //---------------------------------技能“吟”-------------------------------//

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
        // After this swap, later damage only updates the existing bar instead of creating another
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

        // Removing both highlighter components from the body turns off its outline once the unit
        // is dead.
        Destroy(hlb);
        Destroy(hl);
    }
}
