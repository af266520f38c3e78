/*
 * An enemy that slows a nearby player target. It periodically sphere-casts for a live, attackable
 * Combat on the "Player" layer, then applies a slow debuff for as long as that target stays near.
 * While the halo runs, UseSkill and CastTheSlowlyHalo share the skillUsed flag and currSamCombat:
 * FindTargetSam fills currSamCombat, and the cast coroutine reads it and clears it when done. The
 * health bar is built once at Start with the skill icon, and later damage only refreshes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TyphoonControl : EnemyControl
{
    [Space(10)]
    [Header("减速光环")]
    [SerializeField]
    GameObject SlowlyEffect;

    [SerializeField]
    GameObject SlowlyOverEffect;

    [SerializeField]
    [Tooltip("技能图标")]
    Sprite skillIcon;

    [SerializeField]
    bool skillUsed = false;

    [SerializeField]
    [Tooltip("减速等级")]
    float slowlyPercent = 0.3f;

    [SerializeField]
    [Tooltip("技能持续时间")]
    float skillDuration = 1;

    [SerializeField]
    [Tooltip("技能距离")]
    float slowlyDistance = 2.5f;

    [SerializeField]
    [Tooltip("触发技能频率/间隔时间")]
    float skillFrequency = 0.25f;

    LayerMask layer;
    /// <summary>
    /// Set only by FindTargetSam and cleared at the end of each cast, so it is null whenever no
    /// halo is running.
    /// </summary>
    Combat currSamCombat;

    public override void Start()
    {
        base.Start();
        layer = LayerMask.GetMask("Player");
        // The polling loop ends once LevelManager.instance.IsRunning is false, but that is checked
        // only after each wait.
        StartCoroutine(UseSkill());
        // Passes null senders and zero damage to build the bar once before any hit.
        SetEnemyBlood(null, null, 0);
    }

    //释放技能
    IEnumerator UseSkill()
    {
        while (LevelManager.instance.IsRunning)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);

            // skillUsed keeps it to one halo at a time. Polling continues but skips casting until
            // CastTheSlowlyHalo resets the flag.
            if (skillUsed || State == CharacterState.Dead)
            {
                continue;
            }

            FindTargetSam();

            if (currSamCombat != null)
            {
                StartCoroutine(CastTheSlowlyHalo());
            }
        }
    }

    IEnumerator CastTheSlowlyHalo()
    {
        skillUsed = true;

        Transform targetTr = currSamCombat.transform;
        // Reuses the "Slowly" child that GetEffect created on an earlier cast, so repeated casts
        // do not stack effect objects.
        Transform effest = targetTr.Find("Slowly");
        
        if (effest == null)
        {
            effest = GetEffect(targetTr);
        }

        effest.gameObject.SetActive(true);

        SlowlyDebuffInfo slowlu = new SlowlyDebuffInfo(
            99,
            slowlyPercent,
            "Typhoon",
            gameObject,
            effest.gameObject,
            true);

        currSamCombat.AddSlowlyDebuff(slowlu);

        bool inRange = true;
        // If the loop ends because the target left range, active stays true. The two flags
        // together decide whether the exit debuff is applied.
        bool active = true;

        while (inRange)
        {
            yield return Yielders.GetWaitForSeconds(skillFrequency);

            active = targetTr != null && 
                currSamCombat != null && 
                !currSamCombat.IsDead() && 
                currSamCombat.CanBeAttacked;

            if (!active)
            {
                break;
            }

            inRange = Vector3.Distance(transform.position, targetTr.position) <= skillDistance;

            if (!inRange)
            {
                break;
            }
        }

        // A debuff lasting skillDuration is added only when the target left range while still
        // alive and attackable. Death or becoming unattackable skips it.
        if (active && !inRange)
        {
            slowlu = new SlowlyDebuffInfo(
                skillDuration,
                slowlyPercent,
                "Typhoon",
                gameObject,
                effest.gameObject,
                true);
            currSamCombat.AddSlowlyDebuff(slowlu);
        }

        currSamCombat = null;
        skillUsed = false;
    }

    void FindTargetSam()
    {
        RaycastHit[] hits = Physics.SphereCastAll(
            transform.position,
            slowlyDistance,
            Vector3.up,
            slowlyDistance,
            layer);

        // Only the first hit is checked. If it is dead or unattackable, this tick finds no target
        // even when other hits exist.
        if ( hits.Length > 0 && hits[0].transform != null)
        {
            Combat combat = hits[0].transform.GetComponent<Combat>();

            if (combat == null || combat.IsDead() || !combat.CanBeAttacked)
            {
                return;
            }

            currSamCombat = combat;
        }
    }

    Transform GetEffect(Transform target)
    {
        GameObject go = levelManager.GetPrefabInDict("Effects/Common/effect_hanshuang_buff");

        var hitIceEffect = Instantiate(go, target, false);
        // This name is what the Find("Slowly") lookup in CastTheSlowlyHalo relies on.
        hitIceEffect.name = "Slowly";

        return hitIceEffect.transform;
    }

    protected override void SetEnemyBlood(
        GameObject sender,
        GameObject attacker,
        float damage)
    {
        var tanPosition = transform.Find("HpBarPosition");
        var bloodParent = GameObject
            .Find("Canvas/ChildTransform/BloodParent").transform;

        GameObject blood = null;

        if (isBoss || combat.IsElite)
        {
            blood = Instantiate(
                levelManager.GetPrefabInDict("Prefabs/UI/Other/BossSkillBlood"),
                bloodParent);
        }
        else
        {
            blood = Instantiate(
                levelManager.GetPrefabInDict("Prefabs/UI/Other/EnemySkillBlood"),
                bloodParent);
        }

        blood.transform.localScale = Vector3.one;

        UIInfoPanel uBlood = blood.GetComponent<UIInfoPanel>();
        uBlood.SetTarget(tanPosition.transform, false);
        this.blood = uBlood;

        SetHealthBlood(sender, attacker, damage);

        Image icon = blood.transform.Find("SkillIcon").GetComponent<Image>();
        icon.sprite = skillIcon;

        // Swaps this method out of the after-damage callbacks for SetHealthBlood, so later hits
        // refresh this bar instead of instantiating another.
        combat.RemoveAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddAfterTakeDamageCallBack(SetHealthBlood);
    }

    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        base.DeadCb(sender, attacker);

        // On death, the halo effect is hidden and the ending effect is shown.
        SlowlyEffect.SetActive(false);
        SlowlyOverEffect.SetActive(true);
    }
}
