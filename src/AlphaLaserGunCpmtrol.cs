/*
 * Frost laser tower that fires through a MultipleBulletControl pool, so several shots can be in
 * flight at once. Start waits 0.1 s through BulletReady before InitBullet adds and configures that
 * pool. LevelUp swaps the body model and moves the pool's fire point. SendBullet aims at the
 * current target, and the hit callback OnBulletHit deals AttackMax damage, plays a hit sound under
 * the target and applies a "FreezeLaser" slow debuff with its visual effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaLaserGunCpmtrol : TowerControl {
    /// <summary>
    /// Lazily created pool of sound holder objects under the tower; see GetSoundParent.
    /// </summary>
    private List<Transform> soundParentList = null;
    
    private MultipleBulletControl MuBulletCon = null;

    /// <summary>
    /// Seconds the slow debuff lasts on each hit; the slow strength comes from skillPercent.
    /// </summary>
    [SerializeField] private float slowlyDuration = 2f;

    protected override void Start() {
        base.Start();
        base.StartCoroutine(this.BulletReady());
    }

    protected override IEnumerator BulletReady() {
        yield return Yielders.GetWaitForSeconds(0.1f);
        this.InitBullet();
    }
    private void InitBullet() {
        MuBulletCon = gameObject.AddComponent<MultipleBulletControl>();
        this.bulletEffect = levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_attack01");
        this.hitEffect = levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_hit");
        this.muzzleEffect = levelManager.GetPrefabInDict("Effects/Common/ta/effect_FrozenLaserGun_Muzzle");
        MuBulletCon.Init(bulletEffect, hitEffect, this.transform, this.firePosition, this.bulletFlySpeed, muzzleEffect, 0f, true);
    }

    public override void LevelUp() {
        this.currLv++;
        this.SetBuildValue(currLv);
        if (currLv == 2) {
            Body1.SetActive(false);
            Body2.SetActive(true);
            currFire = Body2.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            // MuBulletCon only exists 0.1 s after Start, so a level-up before then skips moving
            // the fire point.
            if (MuBulletCon != null) {
                MuBulletCon.ResetFirePosition(firePosition);
            }
          
        } else if (currLv == 3) {
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
            if (MuBulletCon != null) {
                MuBulletCon.ResetFirePosition(firePosition);
            }
        }
    }

    public override void SendBullet(Combat tc) {
        LookAt();
        animator.SetBool("Run", true);
        if (combat.CheckCanAttack(tc)) {
            // Zeroing the timer restarts the cooldown for the next shot.
            combat.CurrAttackDeltaTime = 0;
            // The target and its Combat are captured now, so the hit lands on the aimed enemy even
            // if the tower retargets while the shot flies.
            Transform currTarget = this.combat.TargetObject.transform;
            Combat currTargetCombat = this.combat.TargetCombat;
            MuBulletCon.SetTarget(currTarget, currTargetCombat, () => {
                OnBulletHit(currTarget, currTargetCombat);
            });
            Transform sp = GetSoundParent();
            AudioController.Instance.SoundPlay(AudioName.Sam_Shoot, sp);
        }
    }

    private void OnBulletHit(Transform target, Combat targetCombat) {
        // The enemy may have died or been destroyed during the flight; then the hit has no effect
        // at all, not even a sound.
        if ((target == null) || (targetCombat == null) || targetCombat.IsDead()) {
            return;
        }
        targetCombat.TakeDamage(this.gameObject, this.combat.AttackMax, true);

        Transform otherEffect = target.transform.Find("OtherEffect");

        if (otherEffect == null) return;

        Transform sp = null;
        for (int i = 0; i < otherEffect.childCount; i++) {
            Transform t = otherEffect.GetChild(i);
            // A holder with no children counts as free; the first free "SoundParent" under
            // OtherEffect is reused, otherwise a new one is created there.
            if (t.name.Equals("SoundParent") && (t.childCount == 0)) {
                sp = t;
                break;
            }
        }

        if (sp == null) {
            sp = new GameObject("SoundParent").transform;
            ScriptHelper.LocalReset(sp, otherEffect, true);
        }

        AudioController.Instance.SoundPlay(AudioName.Sam_Hit, sp);

        // The "Slowly" effect is made once per target and found again by name on later hits.
        Transform tsInherited = otherEffect.Find("Slowly");

        if (tsInherited == null) {
            tsInherited = this.GetEffect(otherEffect).transform;
        }

        tsInherited.gameObject.SetActive(true);
        SlowlyDebuffInfo sdi = new SlowlyDebuffInfo(this.slowlyDuration, this.skillPercent, "FreezeLaser",
            this.gameObject, tsInherited.gameObject);
        targetCombat.AddSlowlyDebuff(sdi);

        MonitorData.Instance.MonitorAction(MonitorDataEventType.FreezeTheGhost);
    }

    private Transform GetSoundParent() {
        if (soundParentList == null) {
            soundParentList = new List<Transform>();
        }
        soundParentList.RemoveAll(p => p == null);
        // Destroyed holders are dropped first, and a holder with no children is treated as free.
        // If none is free, a new one is named from the list size, e.g. two busy holders give
        // "SoundParent3".
        Transform sp = soundParentList.Find(p => (p.transform.childCount == 0));
        if (sp == null) {
            sp = new GameObject("SoundParent" + (soundParentList.Count + 1)).transform;
            ScriptHelper.LocalReset(sp, this.transform, true);
            soundParentList.Add(sp);
        }
        return sp;
    }

    private GameObject GetEffect(Transform target) {
        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/effect_hanshuang_buff");
        GameObject effect = GameObject.Instantiate(prefab, target, false);
        effect.name = "Slowly";
        return effect;
    }
}
