/*
 * Frost laser tower with a single-bullet BulletControl that prefers enemies it has not already
 * slowed. Start registers AfterHitCb as the combat after-hit callback. After 0.1 s, BulletReady
 * runs InitBullet, which creates scene copies of the bullet, hit and muzzle effects; OnDestroy
 * later destroys them. Attack filters the tracked enemies, picks a target and fires with
 * SendDamage as the hit callback. AfterHitCb then puts a "FreezeLaser" slow debuff and its
 * "Slowly" effect on the enemy that was hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreezeLaserControl : TowerControl {
    /// <summary>
    /// Seconds each slow lasts; skillPercent gives its strength.
    /// </summary>
    [Tooltip("减速时间")] public float slowlyDuration = 3f;

    private Transform bulletHit = null;

    /// <summary>
    /// Idle effect shown for the current level; set at level 2 and swapped at level 3.
    /// </summary>
    private GameObject currIdleEffect = null;
    private LayerMask layer;
    private List<Combat> tCbList;

    protected override void Start() {
        base.Start();
        combat.AddAfterHitCallBack(this.AfterHitCb);
        this.animator.SetBool("Run", true);

        this.layer = LayerMask.GetMask("Enemy");
        this.tCbList = new List<Combat>();

        base.StartCoroutine(this.BulletReady());
    }

    protected override IEnumerator BulletReady() {
        yield return Yielders.GetWaitForSeconds(0.1f);
        this.InitBullet();
    }

    private void InitBullet() {
        this.bulletCon = base.gameObject.AddComponent<BulletControl>();
        this.bulletEffect = GameObject.Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_attack01"));
        this.hitEffect = GameObject.Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_hit"));
        this.muzzleEffect = GameObject.Instantiate(levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_Muzzle"));
        this.bulletCon.Init(this.bulletEffect, this.hitEffect, base.transform, this.firePosition, this.bulletFlySpeed, this.muzzleEffect, 0f, true);
    }

    public override void LevelUp() {
        this.currLv++;
        this.SetBuildValue(currLv);
        this.obs.enabled = true;
        if (currLv == 2) {
            Body1.SetActive(false);
            Body2.SetActive(true);
            currFire = Body2.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            bulletCon.ResetFirePosition(firePosition);

            currIdleEffect = base.transform.Find("Dummy001/Dummy002/bingdongleishepao2_1 (1)").gameObject;
            currIdleEffect.SetActive(true);
        } else if (currLv == 3) {
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            bulletCon.ResetFirePosition(firePosition);

            // Level 3 hides the effect found at level 2, so it relies on levels being raised one
            // at a time.
            currIdleEffect.SetActive(false);
            currIdleEffect = base.transform.Find("Dummy001/Dummy002/bingdongleishepao3_1 (1)").gameObject;
            currIdleEffect.SetActive(true);
        }
    }

    public override void Attack() {
        // Cooldown gate: CurrAttackDeltaTime must reach attackSpeed before any scan or shot.
        if (combat.CurrAttackDeltaTime < combat.attackSpeed) {
            return;
        }

        if (enemys.Count != 0) {
            // tCbList is rebuilt on each call from enemys, skipping destroyed, dead and
            // unattackable entries.
            this.tCbList.Clear();
            for (int i = 0; i < enemys.Count; i++) {
                if (enemys[i] == null) {
                    continue;
                }
                Combat tmp = enemys[i].transform.GetComponent<Combat>();
                if (tmp.IsDead()||!tmp.CanBeAttacked) {
                    continue;
                }
                this.tCbList.Add(tmp);
            }
        } else {
            return;
        }

        // When no candidate survives, the tower clears its target; with an empty enemys list it
        // returned earlier and keeps the old one.
        if (this.tCbList.Count == 0) {
            combat.TargetObject = null;
            return;
        }

        // A lone candidate is shot even if it is already slowed.
        if (this.tCbList.Count == 1) {
            combat.SetTargetObject(tCbList[0].gameObject, tCbList[0]);
            combat.CurrAttackDeltaTime = 0f;
            this.bulletCon.SetTarget(tCbList[0].transform, tCbList[0], () => {
                this.SendDamage();
            });
            AudioController.Instance.SoundPlay(AudioName.frozenlasergun_shoot, this.transform);
        }else{
            Combat tmpT = null;
            for (int i = 0; i < tCbList.Count; i++) {
                // With several candidates, the first in enemys order without a "FreezeLaser" slow
                // is chosen, e.g. [slowed A, B, C] picks B.
                if (tCbList[i].HaveSomeDebuff("FreezeLaser","SlowlyDebuffInfo")) {
                    continue;
                } else {
                    tmpT = tCbList[i];
                    break;
                }
            }
            // All candidates are already slowed: no shot, and the timer stays unreset so the next
            // call tries again at once.
            if (tmpT == null) {
                return;
            }
            combat.SetTargetObject(tmpT.gameObject, tmpT);
            combat.CurrAttackDeltaTime = 0f;
            this.bulletCon.SetTarget(tmpT.transform, tmpT, () => {
                this.SendDamage();
            });
            AudioController.Instance.SoundPlay(AudioName.frozenlasergun_shoot, this.transform);
        }
    }

    private void AfterHitCb(GameObject SenderObj, GameObject TargetObj) {
        if (TargetObj == null) {
            return;
        }

        // This checks the health of the tower's current target rather than TargetObj, so nothing
        // is applied while that target is at 0 health.
        if (this.combat.TargetCombat.Health <= 0) {
            return;
        }
        Combat tmpT = TargetObj.GetComponent<Combat>();
        // Expects the hit object to have a Combat and an "OtherEffect" child; the "Slowly" effect
        // under it is created once and reused.
        Transform otherEffect = tmpT.transform.Find("OtherEffect");
        Transform tsInherited = otherEffect.Find("Slowly");
        if (tsInherited == null) {
            tsInherited = this.GetEffect(otherEffect).transform;
        }

        tsInherited.gameObject.SetActive(true);
        SlowlyDebuffInfo sdi = new SlowlyDebuffInfo(this.slowlyDuration, this.skillPercent, "FreezeLaser",
            this.gameObject, tsInherited.gameObject);
        tmpT.AddSlowlyDebuff(sdi);

        MonitorData.Instance.MonitorAction(MonitorDataEventType.FreezeTheGhost);
    }

    private GameObject GetEffect(Transform target) {
        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/effect_hanshuang_buff");
        GameObject effect = GameObject.Instantiate(prefab, target, false);
        effect.name = "Slowly";
        return effect;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // These are the copies InitBullet instantiated, owned by this tower.
        if (this.bulletEffect != null) {
            GameObject.Destroy(this.bulletEffect);
        }
        if (this.hitEffect != null) {
            GameObject.Destroy(this.hitEffect);
        }
        if (this.muzzleEffect != null) {
            GameObject.Destroy(this.muzzleEffect);
        }
    }
}
