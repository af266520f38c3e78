using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a tower that fires projectiles through a BulletControl it adds at runtime. Each projectile
/// that reaches a live target deals direct damage and adds a stacking poison debuff over
/// skillDuration. Level stats come from the same configuration as the base tower, with the effect
/// column used as poison damage per tick. The poison effect object on the enemy is created once and
/// reused on later hits. The projectile, muzzle and hit effects are created in InitBullet and
/// destroyed with the tower.
/// </summary>
public class VirusShooterControl : TowerControl
{
    [SerializeField]
    [Tooltip("中毒层数")]
    private int DotStack = 3;
    private string DebuffName;
    private float dotDamage;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(BulletReady());

        // Adding the instance id gives each tower its own debuff name.
        DebuffName = "Toxic" + gameObject.GetInstanceID();
    }

    /// <summary>
    /// Replaces the base bullet creation with the BulletControl setup, still after a 0.1 s delay.
    /// </summary>
    protected override IEnumerator BulletReady()
    {
        yield return Yielders.GetWaitForSeconds(0.1f);
        InitBullet();
    }

    protected override void SetBuildValue(int lv)
    {
        if (lv == 1)
        {
            combat.AttackOri = currLvConfig.Attack1;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate1;
            sphereCollider.radius = currLvConfig.range1;
            // effect1 to effect3 supply poison damage per tick here instead of skillPercent.
            dotDamage = currLvConfig.effect1;
        }
        else if (lv == 2)
        {
            combat.AttackOri = currLvConfig.Attack2;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate2;
            sphereCollider.radius = currLvConfig.range2;
            dotDamage = currLvConfig.effect2;
        }
        else
        {
            combat.AttackOri = currLvConfig.Attack3;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate3;
            sphereCollider.radius = currLvConfig.range3;
            dotDamage = currLvConfig.effect3;
        }
        bulletLength = sphereCollider.radius;
    }

    private void InitBullet()
    {
        // The effects are created without a parent, so OnDestroy must destroy them itself.
        bulletCon = this.gameObject.AddComponent<BulletControl>();
        bulletEffect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_VirusShooter_attack01"));
        muzzleEffect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_VirusShooter_Muzzle"));
        hitEffect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_VirusShooter_hit"));
        bulletCon.Init(bulletEffect, hitEffect, firePosition, firePosition,
            bulletFlySpeed, muzzleEffect, 0, true);
    }

    public override void SendBullet(Combat tc)
    {
        LookAt();
        // The run animation starts even on frames where combat.CheckCanAttack refuses the shot.
        animator.SetBool("Run", true);
        if (combat.CheckCanAttack(tc))
        {
            combat.CurrAttackDeltaTime = 0f;
            // Target, attack and poison values are captured when the shot is fired, so the hit
            // uses those values even if the tower retargets or its buffs change in flight.
            // Overload is part of theAtk but not theDot; with dotDamage 10 and atkBuffPercent 1.5,
            // each tick deals 15.
            Combat currTarget = combat.TargetCombat;
            float theAtk = combat.AttackMax;
            // Poison scales by the same buff multiplier as direct damage.
            float theDot = dotDamage * atkBuffPercent;
            bulletCon.SetTarget(combat.TargetObject.transform, combat.TargetCombat, () =>
            {

                if (currTarget != null && !currTarget.IsDead() && currTarget.CanBeAttacked)
                {
                    currTarget.TakeDamage(this.gameObject, theAtk);

                    Transform otherEffect = currTarget.transform.Find("OtherEffect");
                    // The poison effect is looked up by name under the target's OtherEffect child
                    // and created only if missing.
                    Transform dotEffect = otherEffect.Find("Du1");
                    if (dotEffect == null)
                    {
                        dotEffect = GetDotEffect(otherEffect).transform;
                    }
                    dotEffect.gameObject.SetActive(true);
                    // Ticks every 1 s for skillDuration seconds without an immediate first tick,
                    // and can kill.
                    DotDebuffInfo debuffInfo = new DotDebuffInfo(
                        time: skillDuration, interval: 1f, damage: theDot, Name: DebuffName, Caster: this.gameObject, FirstDamage: false, CanKill: true, AOE: false, isStack: true, count: DotStack
                    ,
                        e: dotEffect.gameObject);
                    currTarget.AddDotDebuff(debuffInfo);
                    MonitorData.Instance.MonitorAction(MonitorDataEventType.Pandemic);
                }
                // Played at the hit effect whether or not the target was still valid.
                AudioController.Instance.SoundPlay(AudioName.Build_VirusShooter_hit, this.hitEffect.transform);
            });

            AudioController.Instance.SoundPlay(AudioName.Build_Virusshooter_shoot, transform);
        }
    }

    private GameObject GetDotEffect(Transform target)
    {
        GameObject effect = levelManager.GetPrefabInDict("Effects/Common/effect_buff_du1");
        GameObject go = Instantiate(effect, target, false);
        // Naming it Du1 lets the lookup in SendBullet find and reuse it on later hits.
        go.name = "Du1";
        return go;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (bulletEffect != null)
        {
            Destroy(bulletEffect);
        }
        if (hitEffect != null)
        {
            Destroy(hitEffect);
        }
        if (muzzleEffect != null)
        {
            Destroy(muzzleEffect);
        }
    }
}
