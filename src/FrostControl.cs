/*
 * Enemy behaviour that adds a timed frost slow skill to the base enemy. A looping coroutine polls
 * every skillFrequency seconds for a nearby Player-layer Combat, then enters a chant state and
 * waits for the skill-finish callback before it shows the effect and slows the target if it is
 * still in range. The skillUsed flag is shared by the startup delay, the polling loop and the cast
 * coroutine, so only one cast runs at a time and none in the first three seconds. It also builds a
 * health bar with a skill icon and removes highlight components on death.
 */
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.UI;

public class FrostControl : EnemyControl
{
    [Space(10f)]
    [Header("冻结技能")]
    [SerializeField]
    [Tooltip("冻结检测距离")]
    private float FrostAlretDistance = 2f;
    [SerializeField]
    [Tooltip("冻结生效距离")]
    private float FrostDistance = 3.5f;
    [SerializeField]
    [Tooltip("减速百分比")]
    private float SlowlyPercent = 0.3f;
    [SerializeField]
    [Tooltip("减速持续时间")]
    private float SlowlyDuration = 1;
    [SerializeField]
    [Tooltip("特效等待时间")]
    private float FrostEffestDuration = 2f;
    [Tooltip("触发技能频率/间隔时间")]
    public float skillFrequency = 0.5f;
    [SerializeField]
    private bool skillUsed;
    [SerializeField]
    private Sprite skillIcon;
    public AudioClip skillClip;
    /// <summary>
    /// Set only by OnSkillFinish; SingPoeme waits frame by frame until it becomes true.
    /// </summary>
    private bool skillChantFinish;
    private GameObject chantEffect;
    private LayerMask layer;
    private List<Combat> targetList;
    private GameObject SkillEffect;
    private GameObject buffEffectPrefab;
    private Combat currSamCombat;


    public override void Start()
    {
        base.Start();
        targetList = new List<Combat>();
        SkillEffect = transform.Find("SkillEffect").gameObject;
        buffEffectPrefab = levelManager.GetPrefabInDict("Effects/Common/js/effect_poet_Shield");
        
        layer = LayerMask.GetMask("Player");
        
        // YieldForSkillOnStart sets skillUsed before its first yield, so the loop already sees it
        // as true.
        StartCoroutine(YieldForSkillOnStart(3f));//开场3秒不允许使用技能
        StartCoroutine(UseSkill());

        var skillEffect = levelManager.GetPrefabInDict("Effects/Common/effect_Skill_Cirle");
        chantEffect = Instantiate(skillEffect, OtherEffectParent, false);
        chantEffect.SetActive(false);
        // Called once with a null sender and zero damage just to build the bar.
        SetEnemyBlood(null,null,0);
        
    }


    private IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);       
            
            if (skillUsed) continue;

            // skillUsed stays false in these states, so the loop simply retries on the next tick.
            if (State == CharacterState.RunAway || State == CharacterState.Dazed || State == CharacterState.Dead) continue;

            
            FindTargetSam();
            
            // FindTargetSam leaves the field unchanged on a miss, and SingPoeme clears it after
            // each cast, so a null here means nothing was found.
            if (currSamCombat == null) continue;
            
            SkillState();
            StopAgent(true);
            // SingPoeme sets skillUsed before its first yield, so the next tick skips while the
            // cast runs.
            StartCoroutine(SingPoeme());
        }
    }

    protected IEnumerator YieldForSkillOnStart(float time)
    {
        skillUsed = true;
        yield return Yielders.GetWaitForSeconds(time);
        skillUsed = false;
    }
    IEnumerator SingPoeme()
    {
        skillUsed = true;
        skillChantFinish = false;
        while (!skillChantFinish) yield return null;//等待这一次吟唱完成

        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform);
        }
            
        //吟唱完成,释放技能
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetBool("Skill", false);


        SkillEffect.SetActive(true);

        // With the defaults, the slow lands 2 seconds after the chant ends.
        yield return Yielders.GetWaitForSeconds(FrostEffestDuration);

        MovingState();
        
        // The target is checked again because it may have died, become unattackable or moved
        // beyond FrostDistance during the chant and the wait.
        if (currSamCombat != null && !currSamCombat.IsDead() && currSamCombat.CanBeAttacked
            && Vector3.Distance(transform.position, currSamCombat.transform.position) <= FrostDistance)
        {
            var frostTransfrom = currSamCombat.transform.Find("Frost");
            // A child named Frost is reused so that repeated casts do not stack effect objects;
            // GetGuitarSlowlyEffect gives its clone that name.
            if (frostTransfrom == null)
            {
                frostTransfrom = GetGuitarSlowlyEffect(currSamCombat.transform).transform;
            }

            frostTransfrom.gameObject.SetActive(true);
            var info = new SlowlyDebuffInfo(SlowlyDuration, SlowlyPercent,"Frost",gameObject, frostTransfrom.gameObject, true);
            currSamCombat.AddSlowlyDebuff(info);
        }

        currSamCombat = null;

        // skillCoolDown is counted after the slow, so one full cycle is chant time plus
        // FrostEffestDuration plus skillCoolDown.
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

    private void FindTargetSam()
    {
        // The sphere has radius FrostAlretDistance, is swept upward by the same distance and hits
        // only the Player layer; only the first hit is considered.
        var colliders = Physics.SphereCastAll(transform.position,FrostAlretDistance,Vector3.up,FrostAlretDistance,layer);
        
        if (colliders.Length <= 0) return;

        if(colliders[0].transform == null) return;

        var com = colliders[0].transform.GetComponent<Combat>();

        if (com == null || com.IsDead() || !com.CanBeAttacked) return;

        currSamCombat = com;
    }

    private GameObject GetGuitarSlowlyEffect(Transform target)
    {
        var prefab = levelManager.GetPrefabInDict("Effects/Common/effect_xixuegui_jiansu");
        var clone= Instantiate(prefab, target);//减速效果加载责备模型父物体
        clone.name = "Frost";
        return clone;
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
        //吟唱完成
        skillChantFinish = true;
    }

    protected override void SetEnemyBlood(GameObject sender, GameObject attacker, float damage)
    {
        Transform parent = GameObject.Find("Canvas/ChildTransform/BloodParent").transform;
        GameObject blood = null;
        // Bosses and elites get the boss bar prefab, and all other enemies get the normal one.
        if (isBoss || combat.IsElite)
        {
            blood = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/BossSkillBlood"), parent);
        }
        else
        {
            blood = Instantiate(levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemySkillBlood"), parent);
        }

        blood.transform.localScale = Vector3.one;

        var rc = blood.GetComponent<UIInfoPanel>();
        var trans = transform.Find("HpBarPosition");
        rc.SetTarget(trans.transform);
        this.blood = rc;
      
        SetHealthBlood(sender, attacker,damage);

        var skillIconImage = blood.transform.Find("SkillIcon").GetComponent<Image>();
        skillIconImage.sprite = skillIcon;

        // This method is swapped out for SetHealthBlood, so later hits only update this bar
        // instead of creating another.
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }
    protected override void DeadState()
    {
        base.DeadState();
        
        
        // After the base death handling, both highlight components are destroyed on the Body
        // child.
        Transform body = transform.Find("Body");
        HighlighterBase HighlighterBase = body.GetComponent<HighlighterBase>();
        Highlighter highlighter = body.GetComponent<Highlighter>();
        Destroy(HighlighterBase);
        Destroy(highlighter);
    }
}
