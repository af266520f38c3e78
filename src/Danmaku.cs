/*
 * Fires a boss's rotating bullet pattern in timed stacks and pools the bullets as children. Init
 * stores the pattern values and creates the pool. Enabling starts Shoot and registers for the
 * global BossBeKill message, which stops Shoot and deactivates the object; OnDisable unregisters.
 * For each bullet, Shoot reuses an inactive pooled bullet or instantiates one, sets its yaw,
 * initializes its DanmakuBullet and plays a sound. After the last stack it waits 10 seconds and
 * hides itself and all children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Danmaku:MonoBehaviour,IMsgReceiver {
    private int DanmakuBulletDamage;
    private int DanmakuAngleInStack;
    private int DanmakuBulletAngle;
    private int DanmakuStackCount;
    private int DanmakuBulletCount;
    private float DanmakuStackInteval;
    private float BulletSpeed;
    private GameObject prefab;
    private GameObject hitPrefab;
    private GameObject caster;
    private HashSet<GameObject> set;
    private List<GameObject> bulletList;
    private Coroutine cor;

    public void Init(int damage,int angle1, int angle2, int layerCount, int bulletCount, float bulletInterval,float speed,GameObject bulletPrefab,GameObject caster, GameObject hitEffPrefab) {
        DanmakuBulletDamage = damage;
        DanmakuAngleInStack = angle1;
        DanmakuBulletAngle = angle2;
        DanmakuStackCount = layerCount;
        DanmakuBulletCount = bulletCount;
        DanmakuStackInteval = bulletInterval;
        BulletSpeed = speed;
        this.prefab = bulletPrefab;
        this.caster = caster;
        this.hitPrefab = hitEffPrefab;
        bulletList = new List<GameObject>();
        set = new HashSet<GameObject>();
    }

    private void OnEnable() {
        cor = StartCoroutine(Shoot());
        ReceiveMsg();
    }

    private void OnDisable() {
        UnReceiveMsg();
    }

    private IEnumerator Shoot() {
        transform.GetChild(0).gameObject.SetActive(true);
        // stackIndex starts at 1 and the loop runs while it is below DanmakuStackCount, so a
        // layerCount of 4 fires three stacks.
        int stackIndex = 1;
        int angle = 0;
        // set holds the bullets already fired in this run. A bullet that hits and deactivates
        // mid-run is therefore not picked again; a new one is instantiated instead.
        set.Clear();
        while (stackIndex < DanmakuStackCount) {
            int currIndex = 1;
            while (currIndex <= DanmakuBulletCount) {
                GameObject bullet = bulletList.Find(p => !p.activeInHierarchy && !set.Contains(p));
                if (bullet != null) {
                    // A reused bullet returns to the center in x and z, keeps its local y, and
                    // starts at zero scale.
                    Vector3 newV3 = bullet.transform.localPosition;
                    newV3.x = 0;
                    newV3.z = 0;
                    bullet.transform.localPosition = newV3;
                    bullet.transform.localScale = Vector3.zero;
                } else {
                    bullet = Instantiate(prefab, transform, false);
                    bullet.name = bullet.name.Replace("(Clone)", string.Empty);
                    bulletList.Add(bullet);
                    bullet.transform.localScale = Vector3.zero;
                }
                set.Add(bullet);
                bullet.SetActive(true);
                bullet.transform.rotation = Quaternion.Euler(0, angle, 0);
                // Yaw advances by DanmakuAngleInStack per bullet and by DanmakuBulletAngle more
                // between stacks. With 30, 3 bullets and 10, the stacks aim at 0, 30, 60, then
                // 100, 130, 160.
                angle += DanmakuAngleInStack;
                currIndex++;
                var dmBullt = bullet.GetComponent<DanmakuBullet>();
                dmBullt.Init(DanmakuBulletDamage,BulletSpeed,caster,hitPrefab);
                dmBullt.enabled = true;
                AudioController.Instance.SoundPlay(AudioName.Enemy_King_Danmaku_Create, transform, false);
            }
            yield return Yielders.GetWaitForSeconds(DanmakuStackInteval);
            angle += DanmakuBulletAngle;
            stackIndex++;
        }

        yield return Yielders.GetWaitForSeconds(10);
        gameObject.SetActive(false);
        for (int i = 0;i<transform.childCount;i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }


    protected void ReceiveMsg() {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BossBeKill, OnBossBeKill);
    }

    private void OnBossBeKill(params object[] paramList) {
        if (cor != null)
            StopCoroutine(cor);
        gameObject.SetActive(false);
    }

    protected void UnReceiveMsg() {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossBeKill);
    }
}
