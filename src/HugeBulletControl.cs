/*
 * A BulletControl variant with two bullet and hit effect pairs. Its SetTarget picks one pair by
 * bulletType, and the overridden Update and Over drive only that pair. It keeps no flying flag, no
 * queue and no stay time. A new SetTarget restarts the chosen bullet from firePosition at once,
 * and Over hides it immediately after a hit or loss. onBegin is never run here.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class HugeBulletControl : BulletControl
{
    private GameObject bulletEffect2;

    private GameObject hitEffect2;


    private GameObject currBullet;

    private GameObject currHit;
    
    /// <summary>
    /// Unlike the base Init, every effect is reset by hand and starts hidden, and both hit effects
    /// sit at their parent's origin until a hit moves them. ParticleAutoDestruction is added to the
    /// hit and muzzle effects.
    /// </summary>
    public void Init(GameObject bulletEffect, GameObject bulletEffect2, GameObject hitEffect,
        GameObject hitEffect2, Transform parent, Transform firePosition, float flySpeed, GameObject muzzleEffect = null, float stopDistance = 0)
    {
        this.bulletEffect = bulletEffect;
        this.bulletEffect2 = bulletEffect2;
        this.hitEffect = hitEffect;
        this.hitEffect2 = hitEffect2;
        this.firePosition = firePosition;
        this.flySpeed = flySpeed;
        this.muzzleEffect = muzzleEffect;
        if (stopDistance != 0)
        {
            this.stopDistance = stopDistance;
        }

        if (bulletEffect != null)
        {
            bulletEffect.transform.SetParent(transform.parent);
            bulletEffect.transform.localRotation = Quaternion.identity;
            bulletEffect.transform.localScale = Vector3.one;
            bulletEffect.transform.position = firePosition.position;
            bulletEffect.SetActive(false);
        }

        if (bulletEffect2 != null)
        {
            bulletEffect2.transform.SetParent(transform.parent);
            bulletEffect2.transform.localRotation = Quaternion.identity;
            bulletEffect2.transform.localScale = Vector3.one;
            bulletEffect2.transform.position = firePosition.position;
            bulletEffect2.SetActive(false);
        }

        if (hitEffect != null)
        {
            hitEffect.AddComponent<ParticleAutoDestruction>();
            hitEffect.transform.SetParent(transform.parent);
            hitEffect.transform.localPosition = Vector3.zero;
            hitEffect.transform.localRotation = Quaternion.identity;
            hitEffect.transform.localScale = Vector3.one;
            hitEffect.SetActive(false);
        }

        if (hitEffect2 != null)
        {
            hitEffect2.AddComponent<ParticleAutoDestruction>();
            hitEffect2.transform.SetParent(transform.parent);
            hitEffect2.transform.localPosition = Vector3.zero;
            hitEffect2.transform.localRotation = Quaternion.identity;
            hitEffect2.transform.localScale = Vector3.one;
            hitEffect2.SetActive(false);
        }

        if (muzzleEffect != null)
        {
            muzzleEffect.AddComponent<ParticleAutoDestruction>();
            muzzleEffect.transform.SetParent(parent);
            muzzleEffect.transform.localPosition = Vector3.zero;
            muzzleEffect.transform.localRotation = Quaternion.identity;
            muzzleEffect.transform.localScale = Vector3.one;
            muzzleEffect.SetActive(false);
        }
        ReceiveMsg();
    }
    
    public void SetTarget(Transform target,
        Combat targetCombat, int bulletType, Action onHit)
    {
        // 0 selects the first pair, and any other value selects the second.
        if (bulletType == 0)
        {
            currBullet = bulletEffect;
            currHit = hitEffect;
        }
        else
        {
            currBullet = bulletEffect2;
            currHit = hitEffect2;
        }
        // Target and callback are replaced right away, even mid-flight.
        this.target = target;
        this.targetCombat = targetCombat;
        ec = target.GetComponent<EnemyControl>();
        this.onHit = onHit;
        currBullet.transform.LookAt(target);
        currBullet.transform.position = firePosition.position;
        currBullet.SetActive(true);
        if (muzzleEffect != null)
        {
            muzzleEffect.SetActive(true);
        }
    }
    
    /// <summary>
    /// Arrival is checked before moving, unlike the base Update. The frame that ends the flight
    /// only aims the bullet, and each earlier frame moves it flySpeed * deltaTime toward the aim
    /// point, recording that point in lastPosition.
    /// </summary>
    protected override void Update()
    {
        if (currBullet == null || !currBullet.activeInHierarchy)
        {
            return;
        }

        if (target == null || targetCombat.IsDead()
                           || !targetCombat.CanBeAttacked)
        {
            lost = true;
            Over();
            return;
        }
        
        if (!lost)
        {
            distance = Vector3.Distance(currBullet.transform.position, GetPosition());
            if (distance < stopDistance)
            {
                currBullet.transform.LookAt(GetPosition());
                Over();
            }
            else
            {
                currBullet.transform.position = Vector3.MoveTowards(currBullet.transform.position,
                    GetPosition(), Time.deltaTime * flySpeed);
                lastPosition = GetPosition();
            }
        }
        else
        {
            // While lost, the bullet heads for the last recorded aim point with the same
            // stopDistance test.
            distance = Vector3.Distance(currBullet.transform.position, lastPosition);
            if (distance < stopDistance)
            {
                Over();
            }
            else
            {
                currBullet.transform.position = Vector3.MoveTowards(currBullet.transform.position,
                    lastPosition, Time.deltaTime * flySpeed);
            }
        }
    }

    /// <summary>
    /// Ignores staying and nextTarget: the current bullet is hidden and returned to firePosition on
    /// every call, with onAfter run last.
    /// </summary>
    protected override void Over()
    {
        var temp1 = onHit;
        var temp2 = onLost;
        var temp3 = onAfter;
        onLost = null;
        onHit = null;
        onAfter = null;
        if (!lost)
        {
            if (currHit != null)
            {
                currHit.transform.position = currBullet.transform.position;
                currHit.gameObject.SetActive(true);
            }
            // onHit is invoked without a null check, so SetTarget must have supplied a non-null
            // callback.
            temp1();
        }
        else  
        {
           temp2?.Invoke();
        }

        currBullet.SetActive(false);
        currBullet.transform.position = firePosition.position;
        // Only lost is reset; the next SetTarget chooses which pair flies.
        lost = false;
      
        temp3?.Invoke();
    }

    
}
