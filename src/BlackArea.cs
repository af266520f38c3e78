/*
 * Runs a damaging ground zone. Once enabled, it waits one second and then checks once per second
 * for a player inside a sphere around it, dealing damage, playing a hit sound and showing a hit
 * effect. Set supplies the damage, duration, radius, caster and clear callback before enabling,
 * and SetPointIndex gives the slot index that is passed back to that callback. The zone ends
 * itself, or ends early on the boss-killed message, by invoking the callback and deactivating,
 * which also drops its message registration.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackArea : MonoBehaviour,IMsgReceiver
{
    private int pointIndex;

    private int areaDamage = 15;

    private int areaDuration = 40;

    private float radius = 3f;

    private GameObject caster;

    private LayerMask mask;

    private ActionGoInt clearAc;

    /// <summary>
    /// Cached from the first single hit and reused on later ticks, so later damage goes to that
    /// same Combat.
    /// </summary>
    private Combat samCom;

    private GameObject hitEffect;

    private Coroutine cor;

    void Start()
    {
        mask = LayerMask.GetMask("Player");
    }

    public void Set(int areaDamage, int areaDuration, float areaRadius, GameObject caster, ActionGoInt clearAc)
    {
        this.areaDamage = areaDamage;
        this.areaDuration = areaDuration;
        radius = areaRadius;
        this.caster = caster;
        this.clearAc = clearAc;
    }

    public void SetPointIndex(int pointIndex)
    {
        this.pointIndex = pointIndex;
    }

    void OnEnable()
    {
        cor = StartCoroutine(Run());
        ReceiveMsg();
    }

    void OnDisable()
    {
        UnReceiveMsg();
    }

    /// <summary>
    /// Ticks once per second after a one-second delay. With areaDuration 40 the loop runs for sec 0
    /// to 38, which is 39 ticks, so the zone lasts about 40 seconds. The delay also means Start has
    /// set the mask before the first cast.
    /// </summary>
    IEnumerator<YieldInstruction> Run()
    {
        yield return Yielders.GetWaitForSeconds(1f);
        int sec = 0;
        while (sec < areaDuration - 1)
        {
            // Sweeps a sphere of the given radius upward by the same distance, limited to the
            // Player layer.
            RaycastHit[] result = Physics.SphereCastAll(transform.position, radius, Vector3.up, radius, mask);
            // An empty result only advances the tick. Damage lands only when exactly one object is
            // hit; two or more hits fall through to the tick advance below with no damage.
            if (result.Length == 0)
            {
                sec++;
                yield return Yielders.GetWaitForSeconds(1f);
                continue;
            }
            else if (result.Length == 1)
            {
                if (samCom == null)
                {
                    samCom = result[0].transform.GetComponent<Combat>();
                }
                // A dead or unattackable player uses up the tick without taking damage.
                if (samCom.IsDead() || !samCom.CanBeAttacked)
                {
                    sec++;
                    yield return Yielders.GetWaitForSeconds(1f);
                    continue;
                }
                samCom.TakeDamage(caster, areaDamage);
                AudioController.Instance.SoundPlay(AudioName.Enemy_King_BlackArea_Hit, samCom.transform, false, true, 1f, false, 1f);
                Hit(samCom.GetModePosition());
            }
            sec++;
            yield return Yielders.GetWaitForSeconds(1f);
        }
        if (clearAc != null)
        {
            clearAc.Invoke(gameObject, pointIndex);
        }
        // Deactivating triggers OnDisable, which unregisters the boss-killed message.
        gameObject.SetActive(false);
        cor = null;
    }

    private void Hit(Vector3 position)
    {
        // The hit effect is created once under this zone, then moved and reactivated on each later
        // hit.
        if (hitEffect == null)
        {
            GameObject hitPrefab = LevelManager.instance.GetPrefabInDict("Effects/Common/effect_king_skill2_hit");
            hitEffect = Instantiate(hitPrefab, transform, false);
            hitEffect.AddComponent<ParticleAutoDestruction>();
        }
        hitEffect.transform.position = position;
        hitEffect.SetActive(true);
    }

    /// <summary>
    /// Stops the running tick loop first so it cannot invoke the clear callback a second time.
    /// </summary>
    private void OnBossBeKill(object[] paramList)
    {
        if (cor != null)
        {
            StopCoroutine(cor);
            cor = null;
        }
        if (clearAc != null)
        {
            clearAc.Invoke(gameObject, pointIndex);
        }
        gameObject.SetActive(false);
    }

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BossBeKill, new QMsgDispatcher.VoidDelegate.WithParams(OnBossBeKill));
    }

    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossBeKill);
    }
}
