/*
 * Draws a damaging line from a caster's hand to a target and switches it to any enemy that steps
 * in between. Init stores the caster, hand, SAM target and their Combat components and places the
 * line's ends; enabling the component starts two coroutines. CheckResist raycasts from the caster
 * toward SAM to choose tempTarget. Update redraws the line and effect at that target or at SAM,
 * and SendDamage hits whichever one is current each second, then calls the resume callback. Both
 * coroutines idle frame by frame while isRunning is false, and OnDisable clears the redirect.
 */
using System;
using System.Collections;
using UnityEngine;

public class BloodLine:MonoBehaviour {
    public LineRenderer line;
    public float checkInterval = 0.25f;
    public bool isRunning = true;
    private Transform ori;
    private Transform hand;
    private Transform samTarget;
    private Transform tempTarget;
    private Ray ray;
    private RaycastHit hit;
    private LayerMask layer;
    private Combat oriCom;
    private Combat samCom;
    private Combat tempCom;
    private int damage;
    private int toEnemyDamage;
    private float duration;
    private Action resumeAc;
    private GameObject bloodLineTargetEffect;

    /// <summary>
    /// Must run before the first Update, which reads hand, samCom and the line straight away.
    /// </summary>
    public void Init(Transform ori, Transform hand, Transform target, Combat oriCom, Combat samCom, float duration, Action ac) {
        this.ori = ori;
        this.hand = hand;
        this.samTarget = target;
        this.duration = duration;
        ray = new Ray();
        layer = LayerMask.GetMask(new string[] { "Enemy", "Player" });
        this.samCom = samCom;
        this.oriCom = oriCom;
        this.resumeAc = ac;
        line.SetPosition(0, hand.position);
        line.SetPosition(1, oriCom.GetModePosition());
    }

    private void OnEnable() {
        Begin();
    }

    public void SetValue(int damage, int toEnemyDamage) {
        this.damage = damage;
        this.toEnemyDamage = toEnemyDamage;
    }

    private void Begin() {
        StartCoroutine(CheckResist());
        StartCoroutine(SendDamage());
    }

    /// <summary>
    /// The near end follows the hand each frame. The far end and the target effect sit on tempCom
    /// when a redirect is set, and on samCom otherwise.
    /// </summary>
    void Update() {
        line.SetPosition(0, hand.position);
        if (tempTarget != null) {
            line.SetPosition(1, tempCom.GetModePosition());
            GameObject go = SetTargetEffect();
            go.transform.position = tempCom.GetModePosition();
        } else {
            line.SetPosition(1, samCom.GetModePosition());
            GameObject go = SetTargetEffect();
            go.transform.position = samCom.GetModePosition();
        } 
    }

    private GameObject SetTargetEffect() {
        // The effect is created once as a child with ParticleAutoDestruction attached, then reused
        // and reactivated every frame.
        if (bloodLineTargetEffect == null) {
            var obj = LevelManager.instance.GetPrefabInDict("Effects/Common/effect_xixuegui_xiexue_chixu_wanjia", null);
            bloodLineTargetEffect = Instantiate(obj, transform, false);
            bloodLineTargetEffect.AddComponent<ParticleAutoDestruction>();
        }
        bloodLineTargetEffect.SetActive(true);
        return bloodLineTargetEffect;
    }

    /// <summary>
    /// The outer loop waits a frame while isRunning is false, so the check pauses without blocking
    /// the frame.
    /// </summary>
    private IEnumerator CheckResist() {
        while (true) {
            while (isRunning) {
                yield return Yielders.GetWaitForSeconds(checkInterval);
                Vector3 oriV3 = ori.position;
                // Both ends are flattened to y 0.5, so the ray runs level from the caster toward
                // SAM and is capped at 30 units.
                oriV3.y = 0.5f;
                Vector3 samV3 = samTarget.position;
                samV3.y = 0.5f;
                ray.origin = oriV3;
                ray.direction = samV3 - oriV3;
                Physics.Raycast(ray, out hit, 30f, layer);
                // A live, attackable enemy other than the caster becomes the redirect, and a dead
                // or unattackable one clears it. A player hit restores SAM, and hitting nothing
                // leaves the current choice unchanged.
                if (hit.transform != null) {
                    if (hit.transform.CompareTag("Enemy") && (hit.transform.GetInstanceID() != ori.transform.GetInstanceID())) {
                        Combat com = hit.transform.GetComponent<Combat>();
                        if (com.IsDead() || !com.CanBeAttacked) {
                            tempTarget = null;
                            tempCom = null;
                            continue;
                        }
                        line.gameObject.SetActive(true);
                        tempTarget = hit.transform;
                        tempCom = com;
                        continue;
                    }
                    if (hit.transform.CompareTag("Player")) {
                        line.gameObject.SetActive(true);
                        tempTarget = null;
                        tempCom = null;
                    }
                }
            }
            yield return null;
        }
    }

    private IEnumerator SendDamage() {
        while (true) {
            while (isRunning) {
                yield return Yielders.GetWaitForSeconds(1);
                // tempCom takes toEnemyDamage and SAM takes damage, once per second; resumeAc runs
                // after either.
                if (tempCom != null) {
                    tempCom.TakeDamage(this.gameObject, toEnemyDamage, true, false, false, false);
                    if (resumeAc != null)
                        resumeAc(); ;
                } else {
                    samCom.TakeDamage(this.gameObject, damage, true, false, false, false);
                    if (resumeAc != null)
                        resumeAc(); ;
                }
            }
            yield return null;
        }
    }

    void OnDisable() {
        tempCom = null;
        tempTarget = null;
    }
}
