/*
 * Moves a single boss bullet outward while it swells, damages the player once on contact, and
 * deactivates itself for reuse. Init resets its spawn time, and Update then drives motion and
 * scale from the elapsed time. A hit starts a 0.5 second countdown to Close, and a coroutine
 * started on enable closes the bullet after deadTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DanmakuBullet:MonoBehaviour {
    public int deadTime = 20;
    private int damage;
    private float speed;
    private float runningSp;
    private GameObject caster;
    private Combat samCom;
    private bool isTrigger;
    private float dealt;
    private float spawnTime;
    private GameObject hitGo;
    private GameObject prefab;

    public void Init(int damage,float speed,GameObject caster,GameObject prefab) {
        this.damage = damage;
        this.speed = speed;
        this.caster = caster;
        this.spawnTime = Time.time;
        this.prefab = prefab;
    }

    void Update() {
        // The rate is log2(elapsed + 1.25) divided by speed, so a larger speed value moves slower;
        // at elapsed 2.75 it is 2/speed units per second.
        runningSp = Mathf.Log(Time.time - spawnTime+1.25f,2) / speed;
        transform.Translate(0, 0, runningSp * Time.deltaTime, Space.Self);
        // The log base is elapsed + 1.2, always above 1, so the divisor stays negative and the
        // scale grows: x is about 0.46 at spawn and about 1.77 after 1.8 seconds.
        transform.localScale = new Vector3(-1.5f/Mathf.Log(0.35f,Time.time-spawnTime+1.2f)+0.2f, 2, (-0.11f/Mathf.Log(0.35f,Time.time - spawnTime+1.2f)));
        if (isTrigger) {
            dealt += Time.deltaTime;
            if (dealt >= 0.5f) {
                Close();
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        // isTrigger blocks any further hit until Close resets it.
        if (isTrigger)
            return;
        if (other.CompareTag("Player")) {
            if (samCom == null) {
                samCom = other.GetComponent<Combat>();
            }
            if (samCom.IsDead() || !samCom.CanBeAttacked)
                return;
            samCom.TakeDamage(caster, damage, true, false, false, false);
            Hit(samCom.GetModePosition());
            AudioController.Instance.SoundPlay(AudioName.Enemy_King_Danmaku_Hit,transform,false);
            isTrigger = true;
        }
    }

    private void Hit(Vector3 v3) {
        if (hitGo == null) {
            hitGo = Instantiate(prefab, transform, false);
        }
        hitGo.transform.position = v3;
        hitGo.SetActive(true);
    }

    private void OnEnable() {
        StartCoroutine(BeginClose());
    }

    /// <summary>
    /// Started from OnEnable; closes the bullet after deadTime seconds.
    /// </summary>
    private IEnumerator BeginClose() {
        yield return Yielders.GetWaitForSeconds(deadTime);
        Close();
    }

    private void Close() {
        isTrigger = false;
        dealt = 0;
        runningSp = speed;
        gameObject.SetActive(false);
        if (hitGo != null)
            hitGo.SetActive(false);
    }
}
