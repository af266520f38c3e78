/*
 * Fires a straight heavy laser. Once the cooldown has elapsed and the tower's enemy list holds an
 * attackable enemy, Attack sweeps a box forward, stores each live attackable hit in tCbList and
 * calls SendBullet. SendBullet shows the beam, resets the cooldown and starts Damage, which after
 * a short delay damages each stored target and plays or creates a hit effect on it. attackFinished
 * is shared by Attack and Damage so the list is not refilled while a damage pass is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HeavyLaserControl : TowerControl {
    Vector3 centent;
    /// <summary>
    /// Half extents of the swept box, wide on every axis, so 0.35 gives a box 0.7 units across; set
    /// once in Start.
    /// </summary>
    Vector3 halfExp;

    [SerializeField]
    private float maxDistance = 15;

    [SerializeField]
    private float wide = 0.35f;

    LayerMask layer;
    List<Combat> tCbList;
    GameObject hitPrefab;
    BoxCollider boxCollider;

    /// <summary>
    /// Frame value captured in Start; Attack proceeds only while levelManager.GetFrame() still
    /// returns it.
    /// </summary>
    int FrameX;

    /// <summary>
    /// False from the start of Damage until its damage loop ends; Attack returns early meanwhile.
    /// </summary>
    bool attackFinished = true;

    protected override void Start() {
        boxCollider = GetComponent<BoxCollider>();

        base.Start();
        layer = LayerMask.GetMask("Enemy");

        tCbList = new List<Combat>();
        var firePosition = this.firePosition.position;
        bullet = transform.Find("BulletEffect");
        FrameX = levelManager.GetFrame();
        halfExp = Vector3.one * wide;

        StartCoroutine(BulletReady());
    }

    protected override IEnumerator BulletReady() {
        // hitPrefab stays null until this 0.1 s wait ends.
        yield return Yielders.GetWaitForSeconds(0.1f);
        hitPrefab = levelManager.GetPrefabInDict("Effects/Common/effect_paotai_jiguang_shouji");
    }

    protected override void SetBuildValue(int lv)
    {
        if (lv == 1)
        {
            combat.AttackOri = currLvConfig.Attack1;
            // Buff and overload each scale the base attack, e.g. AttackOri 100, atkBuffPercent 1.2
            // and overloadCount 0.1 give 120 + 10 = 130.
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate1;
            skillDistance = currLvConfig.range1;
            skillPercent = currLvConfig.effect1;
            // Box depth equals the range and its centre sits at half the range, so range 8 gives
            // centre z 4 and a span from z 0 to 8 in front of the pivot.
            boxCollider.size = new Vector3(1, 1, currLvConfig.range1);
            boxCollider.center = new Vector3(0, 0.5f, currLvConfig.range1 / 2);

        }
        else if (lv == 2)
        {
            combat.AttackOri = (int)currLvConfig.Attack2;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate2;
            skillDistance = currLvConfig.range2;
            skillPercent = currLvConfig.effect2;
            boxCollider.size = new Vector3(1, 1, currLvConfig.range2);
            boxCollider.center = new Vector3(0, 0.5f, currLvConfig.range2 / 2);
        }
        else
        {
            // Any level other than 1 or 2 uses the level-3 values.
            combat.AttackOri = (int)currLvConfig.Attack3;
            combat.AttackMax = combat.AttackOri * atkBuffPercent + combat.AttackOri * overloadCount;
            combat.attackSpeed = currLvConfig.Rate3;
            skillDistance = currLvConfig.range3;
            skillPercent = currLvConfig.effect3;
            boxCollider.size = new Vector3(1, 1, currLvConfig.range3);
            boxCollider.center = new Vector3(0, 0.5f, currLvConfig.range3 / 2);
        }
    }

    public override void Attack()
    {
        if (FrameX != levelManager.GetFrame())
        {
            return;
        }
        if (combat.CurrAttackDeltaTime < combat.attackSpeed)
        {
            return;
        }
        if (!attackFinished)
        {
            return;
        }
        if (enemys.Count == 0)
        {
            return;
        }
        // Pre-check on the enemy list before the physics sweep: if none of them can be attacked,
        // no cast is made.
        bool bfind = false;
        for (int i = 0; i < enemys.Count; i++) {
            Combat tmp_tar_combat = enemys[i].GetComponent<Combat>();
            if (tmp_tar_combat.CanBeAttacked) {
                bfind = true;
                break;
            }
        }

        if (!bfind) {
            return;
        }

        centent = this.transform.position + transform.forward;
        RaycastHit[] infos = Physics.BoxCastAll(centent, halfExp, transform.forward, Quaternion.identity, maxDistance, layer);

        if (infos.Length == 0)
        {
            return;
        }
        // tCbList is the hand-off to Damage, which reads it after its delay.
        tCbList.Clear();
        for (int i = 0; i < infos.Length; i++)
        {
            Combat combat = infos[i].transform.GetComponent<Combat>();
            if (combat.IsDead() || (!combat.CanBeAttacked))
            {
                continue;
            }
            tCbList.Add(combat);
        }

        if(tCbList.Count ==0) {
            return;
        }

        // The argument is unused; targets come from tCbList.
        SendBullet(null);
    }

    public override void SendBullet(Combat tc)
    {
        if (bullet.gameObject != null)
        {
            bullet.gameObject.SetActive(true);
            AudioController.Instance.SoundPlay( AudioName.Build_HeavyLaser_Shoot , transform );
        }

        combat.CurrAttackDeltaTime = 0;
        animator.SetBool("Run", true);
        StartCoroutine(Damage(0.1f));
    }

    IEnumerator Damage(float f)
    {
        attackFinished = false;
        yield return Yielders.GetWaitForSeconds(f);

        for (int i = 0; i < tCbList.Count; i++)
        {
            var combat = tCbList[i];
            // Targets may have died or become unattackable during the wait, so each is checked
            // again.
            if (combat == null || combat.IsDead() || (!combat.CanBeAttacked))
            {
                continue;
            }
            combat.TakeDamage(this.gameObject, this.combat.AttackMax);
            // Hit effects live under the target's OtherEffect child; one named HeavyHit is created
            // once and later replayed or reactivated.
            var otherParent = combat.transform.Find("OtherEffect");
            var attacker = otherParent.Find("HeavyHit");
            if (attacker == null)
            {
                attacker = GetHitEffect(otherParent).transform;
            }
            else
            {
                if (attacker.gameObject.activeInHierarchy)
                {
                    var par = attacker.GetComponent<ParticleSystem>();
                    par.Play(true);
                }
                else
                {
                    attacker.gameObject.SetActive(true);
                }
            }
        }

        // Cleared right after damage, so the cooldown alone gates the next shot while the Run flag
        // and beam wind down over the next two seconds.
        attackFinished = true;
        yield return Yielders.GetWaitForSeconds(1);

        animator.SetBool("Run", false);
        yield return Yielders.GetWaitForSeconds(1);
        bullet.gameObject.SetActive(false);
    }

    protected override void StopLaszer()
    {
    }

    GameObject GetHitEffect(Transform target)
    {
        // Parented to the target with worldPositionStays false, so the prefab's local offsets
        // apply; the HeavyHit name lets Damage find it again.
        var effect = GameObject.Instantiate(hitPrefab, target, false);
        effect.name = "HeavyHit";
        return effect;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (bulletEffect != null)
        {
            Destroy(bulletEffect);
        }
    }
}
