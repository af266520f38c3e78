/*
 * Area frost tower: each pulse finds attackable enemies around it, shows AttackEffect, and after
 * DamageDelay damages and slows all of them together. Attack runs only when the level frame
 * matches the one recorded at Start, the cooldown has elapsed and no earlier pulse is still
 * pending. IceEmit then starts the CastDamage coroutine, which reads the same tCbList that Attack
 * filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrostCreaterControl : TowerControl {
    private LayerMask layer;
    private List<Combat> tCbList;
    [SerializeField]
    private float DamageDelay = 0.4f;
    private GameObject AttackEffect;
    /// <summary>
    /// False from IceEmit until CastDamage ends, so only one pulse is pending at a time and tCbList
    /// is not rebuilt under it.
    /// </summary>
    private bool attackFinished = true;

    int FrameX;

    protected override void Start() {
        base.Start();

        this.layer = LayerMask.GetMask("Enemy");
        this.tCbList = new List<Combat>();
        this.AttackEffect = base.transform.Find("AttackEffect").gameObject;
        FrameX = levelManager.GetFrame();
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
        }else if(currLv == 3){
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
        }
    }

    public override void Attack() {
        // Only fires while GetFrame returns the value saved in Start.
        if (FrameX != levelManager.GetFrame()) {
            return;
        }
         if (combat.CurrAttackDeltaTime < combat.attackSpeed) {
            return;
        }
        if (!attackFinished) {
            return;
        }
        tCbList.Clear();
        // Candidates are Enemy-layer colliders hit by a sphere of radius skillDistance swept
        // upward by skillDistance from the tower.
        RaycastHit[] r = Physics.SphereCastAll(this.transform.position, this.skillDistance, Vector3.up,
           this.skillDistance, this.layer);
        if (r.Length != 0) {
            for (int i = 0; i < r.Length; i++) {
                Combat tmp = r[i].transform.GetComponent<Combat>();
                if (tmp.IsDead()||!tmp.CanBeAttacked) {
                    continue;
                }
                    this.tCbList.Add(tmp);
            }

            if (this.tCbList.Count == 0) {
                return;
            }
            IceEmit();
        }
    }
   private void IceEmit() {
        // The cooldown restarts when the pulse is emitted, not when the damage lands.
        combat.CurrAttackDeltaTime = 0f;
        attackFinished = false;
        AttackEffect.SetActive(true);
        base.StartCoroutine(this.CastDamage(this.DamageDelay));

        AudioController.Instance.SoundPlay(AudioName.Build_FrostCreater_Shoot, this.transform);
    }

    private IEnumerator CastDamage(float dealy) {

        yield return Yielders.GetWaitForSeconds(dealy);
        int count = 0;
        for (int i = 0; i < this.tCbList.Count; i++) {
            // Enemies may have died, been destroyed or become unattackable during the delay, so
            // each one is checked again.
            if ((this.tCbList[i] == null) || this.tCbList[i].IsDead() || !this.tCbList[i].CanBeAttacked) {
                continue;
            }
            count++;

            this.tCbList[i].TakeDamage(this.gameObject, this.combat.AttackMax, true, false, true);
            Transform otherEffect = this.tCbList[i].transform.Find("OtherEffect");

            Transform tsInherited = otherEffect.Find("Slowly");
            if (tsInherited == null) {
                tsInherited = this.GetEffect(otherEffect).transform;
            }
            tsInherited.gameObject.SetActive(true);
            // Slow length comes from skillDuration, tagged "FrostCreater".
            SlowlyDebuffInfo sdi = new SlowlyDebuffInfo(this.skillDuration, this.skillPercent, "FrostCreater", this.gameObject, tsInherited.gameObject);
            this.tCbList[i].AddSlowlyDebuff(sdi);
        }

        // The hit sound plays once per pulse, and only if at least one enemy was hit.
        if (count > 0) {
            AudioController.Instance.SoundPlay(AudioName.Build_FrostCreater_Hit, this.transform);
        }

        attackFinished = true;
    }
    private GameObject GetEffect(Transform target) {
        GameObject prefab = levelManager.GetPrefabInDict("Effects/Common/effect_hanshuang_buff");
        GameObject effect = GameObject.Instantiate(prefab, target, false);
        effect.name = "Slowly";
        return effect;
    }
    /// <summary>
    /// Hides the AttackEffect that IceEmit shows, if it is active.
    /// </summary>
    private void CloseEffect() {
        if (AttackEffect.activeInHierarchy) {
            AttackEffect.SetActive(false);
        }
    }
}
