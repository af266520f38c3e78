/*
 * Drives a pooled projectile. Init or InitWithHero wires the effects and registers for the pause
 * message, SetTarget or SetSamTarget starts a flight, Update steers the bullet each frame, and
 * Over ends the flight. The shared flags flying, lost and staying gate these steps. Over clears
 * onHit, onLost and onAfter before invoking them, and SetTarget clears onBegin, so these must be
 * set again before each flight that needs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Moves one reusable bullet effect to a target and fires the onHit or onLost callbacks. A
/// SetTarget call during flight is queued, and the next Update fires it in place of the current
/// shot.
/// </summary>
public class BulletControl : MonoBehaviour, IMsgReceiver
{
    /// <summary>
    /// The visible projectile, reused across shots: SetTarget shows it, and the end of a flight
    /// hides it and sends it back to firePosition.
    /// </summary>
    protected GameObject bulletEffect;

    /// <summary>
    /// Pre-made hit effect that Over moves to the impact point and shows; when it is null, Over
    /// instantiates hitEffectPrefab instead.
    /// </summary>
    protected GameObject hitEffect;

    protected GameObject muzzleEffect;

    protected Transform firePosition;

    /// <summary>
    /// Set only by InitWithHero; Over makes a fresh copy of it for each hit.
    /// </summary>
    protected GameObject hitEffectPrefab;

    protected Transform target;

    /// <summary>
    /// Supplies the aim point and tells Update whether the target can still be hit.
    /// </summary>
    protected Combat targetCombat;

    protected EnemyControl ec;
    
    protected PlayerControl pc;

    protected Action onHit;

    /// <summary>
    /// Called instead of onHit when a flight ends with lost set.
    /// </summary>
    protected Action onLost;

    protected Action onBegin;

    /// <summary>
    /// Runs last in Over, after onHit or onLost.
    /// </summary>
    protected Action onAfter;

    /// <summary>
    /// Marks a flight ended because the target was gone or could not be attacked; Over then skips
    /// the hit effect and calls onLost.
    /// </summary>
    protected bool lost;
    
    /// <summary>
    /// Aim point recorded each frame of a normal flight and used as the destination while lost is
    /// set.
    /// </summary>
    protected Vector3 lastPosition;

    protected float distance;

    /// <summary>
    /// The bullet counts as arrived once closer than this to its destination.
    /// </summary>
    public float stopDistance = 0.2f;

    /// <summary>
    /// Seconds the bullet stays visible after a hit; 0 or less hides it at once.
    /// </summary>
    public float stayTime = 0.2f;

    /// <summary>
    /// True from the start of a flight until the bullet is put away; while it is true, SetTarget
    /// only queues.
    /// </summary>
    protected bool flying = false;

    /// <summary>
    /// Units per second, scaled by Time.deltaTime in Update.
    /// </summary>
    protected float flySpeed = 5;

    /// <summary>
    /// Update fires a queued shot only when both nextTarget and nextOnHit are set.
    /// </summary>
    protected Transform nextTarget;

    protected Action nextOnHit;
    
    /// <summary>
    /// True while Stay runs; Over returns early then, so a hit already shown is not handled twice.
    /// </summary>
    protected bool staying = false;
        

    /// <summary>
    /// Places bulletEffect under this object's parent at firePosition. With resetHitEffect false,
    /// hitEffect is not reset but parked hidden at the world origin. ParticleAutoDestruction is
    /// added to the hit and muzzle effects on every call.
    /// </summary>
    public virtual void Init(GameObject bulletEffect, GameObject hitEffect,
        Transform parent, Transform firePosition, float flySpeed,
        GameObject muzzleEffect = null, float stopDistance = 0, bool resetHitEffect = true)
    {
        this.bulletEffect = bulletEffect;
        this.hitEffect = hitEffect;
        this.firePosition = firePosition;
        this.flySpeed = flySpeed;
        this.muzzleEffect = muzzleEffect;
        // 0 means keep the current value, so a stop distance of exactly 0 cannot be set here.
        if (stopDistance != 0)
        {
            this.stopDistance = stopDistance;
        }

        if (bulletEffect != null)
        {
            ScriptHelper.LocalReset(bulletEffect.transform, transform.parent, false);
            bulletEffect.transform.position = firePosition.position;
        }

        if (hitEffect != null)
        {
            hitEffect.AddComponent<ParticleAutoDestruction>();
            if (resetHitEffect)
            {
                ScriptHelper.LocalReset(hitEffect.transform, transform.parent, false);
            }
            else
            {
                hitEffect.transform.position = Vector3.zero;
                hitEffect.SetActive(false);
            }
        }

        if (muzzleEffect != null)
        {
            muzzleEffect.AddComponent<ParticleAutoDestruction>();
            ScriptHelper.LocalReset(muzzleEffect.transform, parent, false);
        }
        ReceiveMsg();
    }
    
    
    public virtual void Reset()
    {
        
    }

    /// <summary>
    /// Like Init, but the bullet goes under bulletParent, and hits use a prefab instantiated under
    /// the LevelManager instead of a reused effect.
    /// </summary>
    public virtual void InitWithHero(GameObject bulletEffect,
        GameObject hitPrefab,Transform bulletParent, Transform firePosition, float flySpeed,
        GameObject muzzleEffect = null, float stopDistance = 0)
    {
        this.bulletEffect = bulletEffect;
        this.hitEffectPrefab = hitPrefab;
        this.firePosition = firePosition;
        this.flySpeed = flySpeed;
        this.muzzleEffect = muzzleEffect;
        if (stopDistance != 0)
        {
            this.stopDistance = stopDistance;
        }

        if (bulletEffect != null)
        {
            ScriptHelper.LocalReset(bulletEffect.transform, bulletParent, false);
            bulletEffect.transform.position = firePosition.position;
        }

        ReceiveMsg();
    }

    public virtual void ResetFirePosition(Transform firePosition)
    {
        this.firePosition = firePosition;
    }

    /// <summary>
    /// When idle, records the target, aims the bullet and places it at firePosition, shows it with
    /// the muzzle effect, and runs onBegin. During a flight it stores only the target and onHit,
    /// and the queued shot later reuses the current targetCombat.
    /// </summary>
    public virtual void SetTarget(Transform target,
        Combat targetCombat, Action onHit)
    {
        if (!flying)
        {
            flying = true;
            this.target = target;
            this.targetCombat = targetCombat;
            ec = target.GetComponent<EnemyControl>();
            this.onHit = onHit;
            bulletEffect.transform.LookAt(target);
            bulletEffect.transform.position = firePosition.position;
            bulletEffect.SetActive(true);
            if (muzzleEffect != null)
            {
                muzzleEffect.SetActive(true);
            }

            if (onBegin != null)
            {
                // onBegin is cleared before it runs, so a SetOnBegin call made inside it is kept
                // for the next flight.
                var act = onBegin;
                onBegin = null;
                act();
            }
        }
        else
        {
            nextTarget = target;
            nextOnHit = onHit;
        }
    }

    /// <summary>
    /// Same as SetTarget but looks up PlayerControl instead of EnemyControl. A call during flight
    /// queues the same way, and Update fires the queued shot through SetTarget.
    /// </summary>
    public void SetSamTarget(Transform target,Combat samCombar, Action onHit) {
        if (!flying)
        {
            flying = true;
            this.target = target;
            
            targetCombat = samCombar;
            pc = target.GetComponent<PlayerControl>();
            this.onHit = onHit;
            bulletEffect.transform.LookAt(target);
            bulletEffect.transform.position = firePosition.position;
            bulletEffect.SetActive(true);
            if (muzzleEffect != null)
            {
                muzzleEffect.SetActive(true);
            }

            if (onBegin != null)
            {
                var act = onBegin;
                onBegin = null;
                act();
            }
        }
        else
        {
            nextTarget = target;
            nextOnHit = onHit;
        }
    }

    public void SetLostAction(Action lost)
    {
        onLost = lost;
    }

    public void SetOnBegin(Action begin)
    {
        onBegin = begin;
    }

    public void SetAfterHit(Action after)
    {
        onAfter = after;
    }

    public Combat GetCurrTargetCombat()
    {
        return targetCombat;
    }
    
    
    
    /// <summary>
    /// Moves the bullet flySpeed * deltaTime toward the aim point each frame; for example, 5
    /// units/s at 0.02 s per frame is 0.1 units. Moving happens before the stopDistance check, so
    /// arrival is judged on the new position.
    /// </summary>
    protected virtual void Update()
    {
        if (bulletEffect == null || !bulletEffect.activeInHierarchy || !flying)
        {
            return;
        }
        
        if (nextTarget != null && nextOnHit != null)
        {
            var queuedTarget = nextTarget;
            var queuedOnHit = nextOnHit;
            nextTarget = null;
            nextOnHit = null;
            lost = false;
            // Cleared so the SetTarget call below takes the start branch instead of queueing
            // again.
            flying = false;
            // A hit still on show is cut short, or the end of Stay would hide the new shot.
            StopAllCoroutines();
            staying = false;
            SetTarget(queuedTarget, targetCombat, queuedOnHit);
        }

        // A destroyed target Transform compares equal to null here, so the flight ends as lost.
        if (target == null || targetCombat.IsDead()
            || !targetCombat.CanBeAttacked)
        {
            lost = true;
            Over();
            return;
        }
        
        if(!lost)
        {
            bulletEffect.transform.position = Vector3.MoveTowards(bulletEffect.transform.position,
                GetPosition(), Time.deltaTime * flySpeed);
            distance = Vector3.Distance(bulletEffect.transform.position, GetPosition());
            lastPosition = GetPosition();
        }
        else
        {
            bulletEffect.transform.position = Vector3.MoveTowards(bulletEffect.transform.position,
                lastPosition, Time.deltaTime * flySpeed);
            distance = Vector3.Distance(bulletEffect.transform.position, lastPosition);
        }

        // Any exception thrown while aiming or testing distance ends the flight through Over
        // instead of escaping Update.
        try
        {
            bulletEffect.transform.LookAt(GetPosition());
            if (distance < stopDistance)
            {
                Over();
            }
        }
        catch
        {
            Over();
        }
    }


    /// <summary>
    /// Shows the hit effect and calls onHit, or calls onLost when lost. It then puts the bullet
    /// away now or after Stay, and finally calls onAfter.
    /// </summary>
    protected virtual void Over()
    {
        if (staying)
        {
            return;
        }

        // The callbacks are copied and cleared before any of them runs, so new ones set from
        // inside a callback survive.
        var temp1 = onHit;
        var temp2 = onLost;
        var temp3 = onAfter;
        onLost = null;
        onHit = null;
        onAfter = null;
        
        if(!lost)
        {
            if (hitEffect != null)
            {
                hitEffect.transform.position = bulletEffect.transform.position;
                hitEffect.gameObject.SetActive(true);
            }
            else if (hitEffectPrefab != null)
            {
                GameObject hitEffect = Instantiate(hitEffectPrefab, LevelManager.instance.transform,false);
                hitEffect.transform.position = bulletEffect.transform.position;
            }
            temp1?.Invoke();
        }
        else  
        {
            temp2?.Invoke();
        }

        // With a queued target the bullet stays flying, and the next Update fires it at the
        // queued target.
        if (nextTarget == null)
        {
            // After a hit with stayTime above 0, the bullet stays visible and flying until Stay
            // ends. A lost flight, or stayTime of 0 or less, puts the bullet away at once.
            if (stayTime > 0 && !lost)
            {
                StartCoroutine(Stay());
            }
            else
            {
                bulletEffect.SetActive(false);
                bulletEffect.transform.position = firePosition.position;
                lost = false;
                flying = false;
            }
        }

        temp3?.Invoke();
    }

    /// <summary>
    /// During this wait Update keeps running and may call Over again while the bullet is within
    /// stopDistance; the staying flag makes those calls return at once.
    /// </summary>
    private IEnumerator Stay()
    {
        staying = true;
        yield return Yielders.GetWaitForSeconds(stayTime);
        bulletEffect.SetActive(false);
        bulletEffect.transform.position = firePosition.position;
        lost = false;
        flying = false;
        staying = false;
    }


    /// <summary>
    /// A zero vector from GetModePosition means no mode position, so the target's own position is
    /// used at this object's height. For example, a target at (3, 0, 4) with this object at y 1.5
    /// gives (3, 1.5, 4).
    /// </summary>
    protected Vector3 GetPosition()
    {
        var position = targetCombat.GetModePosition();
        if (position == Vector3.zero)
        {
            position = target.position;
            position.y = transform.position.y;
            return position;
        }
        return position;
    }
    
    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    protected virtual void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    /// <summary>
    /// On GamePause this stops any Stay wait and disables the component, so Update stops moving the
    /// bullet.
    /// </summary>
    protected virtual void OnGameFailed(object[] paramList)
    {
        StopAllCoroutines();
        enabled = false;
    }

    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }

}
