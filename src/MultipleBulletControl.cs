/*
 * Pooled projectile driver: Init creates bulletCount bullet and hit effect objects beside its host
 * plus one muzzle effect copy, and registers for the global GamePause message. Each SetTarget call
 * starts its own SetTargetYiled coroutine. That coroutine takes a free bullet, steers it toward
 * the target every frame and hands off to Over once it is within stopDistance. Over shows a hit
 * effect and calls onHit, or calls onLost when the target vanished, then recycles the bullet after
 * stayTime. The pools grow on demand when every object is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultipleBulletControl : MonoBehaviour, IMsgReceiver, IMsgSender {
    protected List<GameObject> bulletEffectList = null;

    protected List<GameObject> hitEffectList = null;

    protected GameObject muzzleEffect = null;

    protected Transform firePosition = null;

    protected GameObject hitEffectPrefab = null;

    protected GameObject bulletPrefab = null;

    /// <summary>
    /// Arrival threshold in world units; Init keeps 0.2 when given 0.
    /// </summary>
    public float stopDistance = 0.2f;

    /// <summary>
    /// Seconds a bullet stays visible at its end point before it is hidden and returned to the fire
    /// point.
    /// </summary>
    public float stayTime = 0.2f;

    /// <summary>
    /// Pool size that Init prefills. With 0 the pools stay empty and GetBulletGo returns null, so
    /// SetTarget fires nothing.
    /// </summary>
    public int bulletCount = 3;

    protected float flySpeed = 5f;

    public virtual void Init(GameObject bulletEffectPrefab, GameObject hitEffect, Transform parent, Transform firePosition, float flySpeed, GameObject muzzleEffect = null, float stopDistance = 0f, bool resetHitEffect = true) {
        this.bulletPrefab = bulletEffectPrefab;
        this.hitEffectPrefab = hitEffect;
        this.firePosition = firePosition;
        this.flySpeed = flySpeed;
        this.muzzleEffect = muzzleEffect;
        if (stopDistance != 0f) {
            this.stopDistance = stopDistance;
        }
        this.bulletEffectList = new List<GameObject>();
        for (int i = 0; i < this.bulletCount; i++) {
            // Pooled objects are parented to the host's parent, not to the host, so they move
            // independently of the tower.
            GameObject effect = GameObject.Instantiate(this.bulletPrefab, this.transform.parent, false);
            effect.transform.position = firePosition.position;
            effect.gameObject.SetActive(false);
            this.bulletEffectList.Add(effect);
        }
        this.hitEffectList = new List<GameObject>();
        for (int j = 0; j < this.bulletCount; j++) {
            GameObject effectHit = GameObject.Instantiate(this.hitEffectPrefab, this.transform.parent, false);
            effectHit.AddComponent<ParticleAutoDestruction>();
            // When resetHitEffect is false, the effect is parked hidden at the world origin.
            if (resetHitEffect) {
                ScriptHelper.LocalReset(effectHit.transform, this.transform.parent, false);
            } else {
                effectHit.transform.position = Vector3.zero;
                effectHit.gameObject.SetActive(false);
            }
            this.hitEffectList.Add(effectHit);
        }


        if (muzzleEffect != null) {
            // The spawned copy is stored in the muzzleEffect field; that field is what
            // SetTargetYiled activates and ClearEffect destroys.
            GameObject obj = GameObject.Instantiate(muzzleEffect);
            obj.AddComponent<ParticleAutoDestruction>();
            ScriptHelper.LocalReset(obj.transform, parent, false);
            this.muzzleEffect = obj;
        }
    
        // Pause handling depends on Init being called; OnDestroy unregisters either way.
        this.ReceiveMsg();
    }

    public virtual void Reset() {
    }

    public virtual void ResetFirePosition(Transform firePosition) {
        this.firePosition = firePosition;
    }

    public virtual void SetTarget(Transform target, Combat targetCombat, Action onHit, System.Action onBegin = null, System.Action onLost = null, Action onAfter = null) {
        // Null, missing or dead targets start nothing, and the caller's onHit is then never
        // called.
        if ((target == null) || (targetCombat == null) || targetCombat.IsDead()) {
            return;
        }
        base.StartCoroutine(this.SetTargetYiled(target, targetCombat, onHit, onBegin, onLost, onAfter));
    }

    protected virtual IEnumerator SetTargetYiled(Transform target, Combat targetCombat, Action onHit, System.Action onBegin = null, System.Action onLost = null, System.Action onAfter = null) {
        EnemyControl targetEc = target.GetComponent<EnemyControl>();
        GameObject currBullet = this.GetBulletGo();
        if (currBullet != null) {
            currBullet.transform.LookAt(target);
            currBullet.transform.position = this.firePosition.position;
            currBullet.SetActive(true);

            if (muzzleEffect != null) {
                muzzleEffect.SetActive(true);
            }

            if (onBegin != null) {
                onBegin();
            }

            // Tracking state: once isLost is set it stays set, and the bullet keeps flying to
            // lastPosition, the last point seen while tracking, which starts as Vector3.zero.
            bool isLost = false;
            float distance = 0f;
            Vector3 lastPosition = Vector3.zero;
            while (true) {
                // A bullet hidden or destroyed from outside ends the flight, and only onAfter is
                // called.
                if ((currBullet == null) || !currBullet.activeInHierarchy) {
                    if (onAfter != null) {
                        onAfter();
                    }
                    break;
                }

                if (!isLost) {
                    if ((target == null) || targetCombat.IsDead() || !targetCombat.CanBeAttacked) {
                        isLost = true;
                    }
                }


               if (!isLost) {
                // MoveTowards caps each step at flySpeed times frame time, e.g. 5 units/s at 0.02
                // s per frame moves 0.1 units.
                currBullet.transform.position = Vector3.MoveTowards(currBullet.transform.position, GetPosition(targetCombat, target), Time.deltaTime * this.flySpeed);
                distance = Vector3.Distance(currBullet.transform.position, GetPosition(targetCombat, target));
                lastPosition = GetPosition(targetCombat, target);
                currBullet.transform.LookAt(GetPosition(targetCombat, target));
               } else {
                    currBullet.transform.position = Vector3.MoveTowards(currBullet.transform.position, lastPosition, Time.deltaTime * this.flySpeed);
                    distance = Vector3.Distance(currBullet.transform.position, lastPosition);
                    currBullet.transform.LookAt(lastPosition);
               }

                // Coming within stopDistance of the live target or of lastPosition ends the
                // flight.
                if (distance < this.stopDistance) {
                    this.Over(currBullet, isLost, onHit, onLost, onAfter);
                    break;
                }
                yield return null;
            }
        }
    }

    private void Over(GameObject currBullet, bool isLost, Action onHit, System.Action onLost, System.Action onAfter) {

        if (!isLost) {
            // The hit effect appears at the bullet's final position before onHit runs.
            GameObject currHit = this.GetHitGo();
            if (currHit != null) {
                currHit.transform.position = currBullet.transform.position;
                currHit.SetActive(true);
            }

            if (onHit != null) {
	            onHit();
	        }
        } else {
             if (onLost != null) {
                onLost();
             }
        }

        // The bullet stays active during Stay, so the pool will not hand it out again until then;
        // onAfter below runs right away, not after the stay.
        if (this.stayTime > 0f) {
            base.StartCoroutine(this.Stay(currBullet));
        } else {
            currBullet.SetActive(false);
            currBullet.transform.position = this.firePosition.position;
        }

        if (onAfter != null) {
            onAfter();
        }
    }

    private GameObject GetBulletGo() {
        // Null before Init or when bulletCount is 0.
        if ((this.bulletEffectList == null) || (this.bulletEffectList.Count == 0)) {
            return null;
        }
        // Drops objects destroyed elsewhere, then reuses the first inactive one; if all are busy,
        // a new active one is added and kept.
        this.bulletEffectList.RemoveAll(p => p == null);
        GameObject go = this.bulletEffectList.Find(p => !p.activeInHierarchy);
        if (go == null) {
            go = GameObject.Instantiate(this.bulletPrefab, this.transform.parent, false);
            go.transform.position = this.firePosition.position;
            go.gameObject.SetActive(true);
            this.bulletEffectList.Add(go);
        }
        return go;
    }

    private GameObject GetHitGo() {
        if ((this.hitEffectList == null) || (this.hitEffectList.Count == 0)) {
            return null;
        }
        // Same scheme as GetBulletGo; new hit objects also get ParticleAutoDestruction like the
        // prefilled ones.
        this.hitEffectList.RemoveAll(p => p == null);
        GameObject go = this.hitEffectList.Find(p => !p.activeInHierarchy);
        if (go == null) {
            go = GameObject.Instantiate(this.hitEffectPrefab, this.transform.parent, false);
            go.transform.position = this.firePosition.position;
            go.gameObject.SetActive(true);
            go.AddComponent<ParticleAutoDestruction>();
            this.hitEffectList.Add(go);
        }
        return go;
    }

    private IEnumerator Stay(GameObject currBullet) {
        yield return Yielders.GetWaitForSeconds(this.stayTime);
        currBullet.SetActive(false);
        currBullet.transform.position = this.firePosition.position;
    }

    protected Vector3 GetPosition(Combat targetCombat, Transform target) {
        // A Vector3.zero from GetModePosition means no model point; the target's position is then
        // used at this object's height, e.g. a target at (3,0,5) with host y 1 gives (3,1,5).
        Vector3 p = targetCombat.GetModePosition();
        if (p == Vector3.zero) {
            p = target.position;
            p.y = base.transform.position.y;
            return p;
        } else {
            return p;
        }
    }

    /// <summary>
    /// Destroys every pooled object and the muzzle copy; the lists are not cleared, so destroyed
    /// entries remain until the pool getters prune them.
    /// </summary>
    protected void ClearEffect() {
        for (int i = 0; i < this.bulletEffectList.Count; i++) {
            if (this.bulletEffectList[i] != null) {
                GameObject.Destroy(this.bulletEffectList[i]);
            }
        }

        for (int j = 0; j < this.hitEffectList.Count; j++) {
            if (this.hitEffectList[j] != null) {
                GameObject.Destroy(this.hitEffectList[j]);
            }
        }

        if (muzzleEffect != null) {
            GameObject.Destroy(this.muzzleEffect);
        }
    }

    private void OnDestroy() {
        UnReceiveMsg();
    }


    #region IMsgReceiver 接口

    protected virtual void ReceiveMsg() {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, this.OnGameFailed);
    }

    /// <summary>
    /// On GamePause all flights and stay timers stop where they are and the component is disabled;
    /// nothing here re-enables it.
    /// </summary>
    protected virtual void OnGameFailed(object[] paramList) {
        StopAllCoroutines();
        this.enabled = false;
    }

    protected virtual void UnReceiveMsg() {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
    #endregion
}
