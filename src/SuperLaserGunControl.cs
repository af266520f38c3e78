/*
 * Chains a laser from the tower through up to SkillTargetCount enemies. Attack picks the enemy in
 * range nearest the tower, and SeachNextTarget then repeatedly adds the unused enemy nearest the
 * last link within NextTargetDistance. EffectBulletTrack damages each link once after
 * damageDelayTime, with falloff from damageList, and every frame stretches one pooled beam and
 * places one hit effect per link until skillDuration ends. Entry i of targetList, damageList,
 * bulletList and bulletHitList belong together, so the pools and damage list are sized to
 * SkillTargetCount. attackFinished stops a new chain from starting while one is playing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SuperLaserGunControl : TowerControl
{
    /// <summary>
    /// 子弹撞击特效预制件
    /// </summary>
    public GameObject bulletHitPrefab;
    /// <summary>
    /// 伤害列表
    /// </summary>
    List<float> damageList;
    /// <summary>
    /// 子弹列表
    /// </summary>
    List<GameObject> bulletList;
    /// <summary>
    /// 子弹撞击特效列表
    /// </summary>
    List<GameObject> bulletHitList;
    /// <summary>
    /// 可攻击层级
    /// </summary>
    LayerMask layer;
    /// <summary>
    /// 敌人数
    /// </summary>
    List<Combat> tCbList;
    /// <summary>
    /// 最终攻击数
    /// </summary>
    public int SkillTargetCount = 5;
    /// <summary>
    /// 下一个目标搜索半径
    /// </summary>
    public float NextTargetDistance = 3;
    /// <summary>
    /// 伤害延时
    /// </summary>
    public float damageDelayTime = 0.35f;
    /// <summary>
    /// 目标点hash
    /// </summary>
    HashSet<Transform> targetSet;
    /// <summary>
    /// 目标List
    /// </summary>
    List<Combat> targetList;
    /// <summary>
    /// 上一个目标
    /// </summary>
    private Combat EffectTarget;

    bool attackFinished = true;

    protected override void Start()
    {
        base.Start();
        bulletList = new List<GameObject>();
        bulletHitList = new List<GameObject>();
        // The tower's own BulletEffect and BulletHitEffect children become the first pool entries;
        // BulletReady adds the rest.
        bulletPrefab = transform.Find("BulletEffect").gameObject;
        bulletList.Add(bulletPrefab);
        bulletHitPrefab = transform.Find("BulletHitEffect").gameObject;
        bulletHitList.Add(bulletHitPrefab);
        layer = LayerMask.GetMask("Enemy");
        tCbList = new List<Combat>();
        targetSet = new HashSet<Transform>();
        targetList = new List<Combat>();
        StartCoroutine(BulletReady());
    }

    protected override IEnumerator BulletReady()
    {
        yield return Yielders.GetWaitForSeconds(0.1f);
        // Clones SkillTargetCount - 1 more of each, so 5 targets give 4 clones plus the original
        // in each pool.
        for (int i = 1; i < SkillTargetCount; i++)
        {
            var obj = GameObject.Instantiate(bulletPrefab, firePosition.position, Quaternion.identity);
            obj.transform.parent = this.transform;
            obj.transform.position = firePosition.position;
            bulletList.Add(obj);
            obj.SetActive(false);
            var objHit = GameObject.Instantiate(bulletHitPrefab, firePosition.position, Quaternion.identity);
            objHit.transform.parent = this.transform;
            objHit.transform.position = firePosition.position;
            bulletHitList.Add(objHit);
            objHit.SetActive(false);
        }
        bulletList[0].transform.position = firePosition.position;
    }

    public override void SetAtkBuff(int instanceID, float percent)
    {
        base.SetAtkBuff(instanceID, percent);
        // Rebuilt whenever AttackMax can change, so chain damage follows buffs and level-ups.
        SetDamageList(combat.AttackMax, skillPercent);
    }

    protected override void SetBuildValue(int lv)
    {
        base.SetBuildValue(lv);
        SetDamageList(combat.AttackMax, skillPercent);
        // Search radius for the first link is the trigger sphere's radius.
        skillDistance = sphereCollider.radius;
    }

    public override void LevelUp()
    {
        currLv += 1;
        SetBuildValue(currLv);
        obs.enabled = true;
        if (currLv == 2)
        {
            Body1.SetActive(false);
            Body2.SetActive(true);
            currFire = Body2.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
        }
        else if (currLv == 3)
        {
            Body2.SetActive(false);
            Body3.SetActive(true);
            currFire = Body3.transform.Find("Fire");
            firePosition = currFire.Find("FirePosition");
        }
    }

    /// <summary>
    /// 设置伤害List
    /// </summary>
    /// <param name="firstDamage"></param>
    /// <param name="lessLv"></param>
    void SetDamageList(float firstDamage, float lessLv)
    {
        if (damageList == null)
            damageList = new List<float>();
        damageList.Clear();
        damageList.Add(firstDamage);
        for (int i = 1; i < SkillTargetCount; i++)
        {
            // Each later link loses lessLv of the first hit's damage per step, e.g. 100 with 0.15
            // over 5 targets gives 100, 85, 70, 55, 40.
            var a = 1 - i * lessLv;
            var dmg = firstDamage * a;
            damageList.Add(dmg);
        }
    }

    public override void Attack()
    {
        if (combat.CurrAttackDeltaTime < combat.attackSpeed)
        {
            return;
        }
        if (!attackFinished)
        {
            return;
        }
        tCbList.Clear();

        RaycastHit[] infos = Physics.SphereCastAll(transform.position, skillDistance, Vector3.up, skillDistance, layer);

        if (infos.Length != 0)
        {
            for (int i = 0; i < infos.Length; i++)
            {
                Combat combat = infos[i].transform.GetComponent<Combat>();
                if (combat.IsDead() || (!combat.CanBeAttacked))
                {
                    continue;
                }
                tCbList.Add(combat);
            }
        }
        // With nothing in range both targets are cleared, so a later LookAt leaves the turret as
        // it is.
        if (tCbList.Count == 0)
        {
            combat.TargetObject = null;
            EffectTarget = null;
            return;
        }
        //如果攻击目标集合中数量为1，则为目标单位，反之则搜寻最近单位
        if (tCbList.Count == 1)
        {
            combat.TargetObject = tCbList[0].gameObject;
            EffectTarget = combat.TargetCombat;
            targetList.Clear();
            targetList.Add(tCbList[0]);
            targetSet.Clear();
            targetSet.Add(tCbList[0].transform);
            //搜寻下一个目标
            SeachNextTarget(combat.TargetCombat);
            StartCoroutine(EffectBulletTrack(targetList));
            combat.CurrAttackDeltaTime = 0;
        }
        else
        {
            // Picks the enemy closest to the tower; 999 is the starting bound, so only enemies
            // nearer than that can win.
            float distance = 999;
            Combat nearest = null;
            for (int i = 0; i < tCbList.Count; i++)
            {
                var d = Vector3.Distance(transform.position, tCbList[i].transform.position);
                if (d < distance)
                {
                    nearest = tCbList[i];
                    distance = d;
                }
            }
            combat.TargetObject = nearest.gameObject;
            EffectTarget = nearest;
            // targetSet and targetList are reset with the first link before the chain search, so
            // the search never returns to an enemy already in the chain.
            targetSet.Clear();
            targetSet.Add(nearest.transform);
            targetList.Clear();
            targetList.Add(nearest);
            SeachNextTarget(combat.TargetCombat);
            StartCoroutine(EffectBulletTrack(targetList));
            combat.CurrAttackDeltaTime = 0;
        }
        LookAt();
    }

    protected override void LookAt()
    {
        if (EffectTarget == null)
        {
            return;
        }
        // Uses the tower's own height so the fire part turns only around the vertical axis.
        Vector3 EffectTargetPos = new Vector3(EffectTarget.GetModePosition().x, transform.position.y, EffectTarget.GetModePosition().z);
        currFire.LookAt(EffectTargetPos);
    }
    /// <summary>
    /// 搜索目标
    /// </summary>
    /// <param name="theTarget"></param>
    void SeachNextTarget(Combat theTarget)
    {
        // Sweeps around the last link rather than the tower, so the chain can reach beyond tower
        // range.
        RaycastHit[] infos = Physics.SphereCastAll(theTarget.transform.position, NextTargetDistance, Vector3.up, NextTargetDistance, layer);

        if (infos.Length == 0)
        {
            return;
        }
        // tCbList is reused here; Attack no longer needs its contents by this point.
        tCbList.Clear();
        for (int i = 0; i < infos.Length; i++)
        {
            // Enemies already in the chain are skipped so it never bounces back.
            if (targetSet.Contains(infos[i].transform))
            {
                continue;
            }
            Combat combat = infos[i].transform.GetComponent<Combat>();
            if (combat.IsDead() || (!combat.CanBeAttacked))
            { 
                continue;
            }
            tCbList.Add(combat);
        }

        if (tCbList.Count == 0)
        {
            return;
        }

        float distance = 999;
        Combat tempcb = null;
        for (int i = 0; i < tCbList.Count; i++)
        {
            float d = Vector3.Distance(theTarget.transform.position, tCbList[i].transform.position);
            if (d < distance)
            {
                tempcb = tCbList[i];
                distance = d;
            }
        }
        if (tempcb == null)
        {
            return;
        }
        targetSet.Add(tempcb.transform);
        targetList.Add(tempcb);
        // Recursion stops when the chain reaches SkillTargetCount or no new enemy is found, so
        // depth is at most SkillTargetCount - 1.
        if (targetList.Count < SkillTargetCount)
        {
            SeachNextTarget(tempcb);
        }
    }
    /// <summary>
    /// 效果和逻辑分离
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    IEnumerator EffectBulletTrack(List<Combat> list)
    {

        float dealTime = 0;
        bool done = false;
        attackFinished = false;
        AudioController.Instance.SoundPlay(AudioName.Build_SuperLaserGun_Shoot , transform);
        // Runs once per frame for skillDuration seconds, accumulating Time.deltaTime.
        while (dealTime < skillDuration)
        {
            dealTime += Time.deltaTime;
            // done makes the damage pass happen once, on the first frame at or after
            // damageDelayTime.
            if (!done && dealTime >= damageDelayTime)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null){
                        continue;
                    }
                    Combat combat = list[i];
                    // damageList[i] pairs damage with link position, so the first link takes the
                    // full first entry.
                    combat.TakeDamage(this.gameObject, damageList[i]);
                }
                done = true;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // A link is drawn only while both its target and the link before it still exist.
                if (list[i] == null || (i !=0 && list[i-1] == null))
                {
                    continue;
                }
                //改变BulletPosition
                if (i != 0)
                {
                    // Beam i starts at the previous link, or at firePosition for the first link.
                    SetBulletPosition(list[i - 1].transform, bulletList[i].transform);
                }
                else
                {
                    SetBulletPosition(firePosition, bulletList[i].transform);
                }
                //旋转Bullet方向
                if (i != 0)
                {
                    LookAtTarget(list[i].transform, bulletList[i].transform);
                }
                else
                {
                    LookAtTarget(list[0].transform, bulletList[0].transform);
                }
                //设置Bullet
                bulletList[i].SetActive(true);
                //计算bullt长度
                float distan = Vector3.Distance(list[i].transform.position, bulletList[i].transform.position);
                // The beam is stretched along its local Y so its length matches the gap, e.g. a
                // 6-unit gap with bulletLength 2 gives scale 3.
                float scale = distan / bulletLength;
                bulletList[i].transform.localScale = new Vector3(1, scale, 1);
                //改变目标点位置
                if (i == 0)
                {
                    // The hit effect sits on the line from the link's start to its target, stopped
                    // a little short of the target.
                    SetBulletPosition(list[i].transform, bulletHitList[i].transform, firePosition.position);
                }
                else
                {
                    SetBulletPosition(list[i].transform, bulletHitList[i].transform, list[i - 1].transform.position);
                }
                LookAtTarget(list[i].transform, bulletHitList[i].transform);
                //设置Hit
                bulletHitList[i].SetActive(true);
            }
            yield return null;
        }
        // Every pooled beam and hit effect is hidden, not only those used in this chain.
        for (int i = 0; i < bulletList.Count; i++)
        {
            bulletList[i].SetActive(false);
            bulletHitList[i].SetActive(false);
        }
        attackFinished = true;
    }

    void SetBulletPosition(Transform tar, Transform self)
    {
        // Copies the target's X and Z but keeps the fire point's height, so beams stay level.
        var posi = new Vector3(tar.position.x, firePosition.position.y, tar.position.z);
        self.transform.position = posi;
    }

    void SetBulletPosition(Transform tar, Transform self, Vector3 startPosition, float clamp = 0.35f)
    {
        var dis = Vector3.Distance(tar.transform.position, startPosition);
        Vector3 normal = Vector3.Normalize(tar.transform.position - startPosition);
        // Distance from the start is dis - clamp but never under 0.2: 5 units gives 4.65, and 0.4
        // gives Mathf.Clamp(0.05, 0.2, 0.05), which returns 0.2 because the lower bound is checked
        // first.
        normal *= Mathf.Clamp(dis - clamp, 0.2f, dis - clamp);
        var endPosi = normal + startPosition;
        endPosi.y = firePosition.position.y;
        self.transform.position = endPosi;
    }

    void LookAtTarget(Transform tar, Transform self)
    {
        // Flattens the target to the fire point's height before LookAt, so the object turns only
        // around the vertical axis.
        Vector3 tarPosi = new Vector3(tar.position.x, firePosition.position.y, tar.position.z);
        self.LookAt(tarPosi);
    }
}
