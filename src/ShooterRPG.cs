/*
 * Flies a rocket in a straight horizontal line from a fire point toward a target, then explodes it
 * on what it hits. Init sets up a linear DOTween move that destroys the rocket if it reaches
 * maxDistance. Players and "WatchQian" take damage at once, traps after 0.5 s, and walls only
 * trigger the explosion. Each hit path calls BombEffect, which kills the move tween and disables
 * the collider, then destroys the object after deadTime.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
public class ShooterRPG : MonoBehaviour
{
    /// <summary>
    /// Y is flattened to the rocket's own height, so flight stays level; for example maxDistance 20
    /// at flySpeed 10 gives a 2 s linear move.
    /// </summary>
    public void Init(Transform firePosition, Transform target, float damage, float flySpeed, float maxDistance, LayerMask mask)
    {
        // Kills any tween still running on this transform before a new flight starts.
        DOTween.Kill(transform, false);

        transform.position = firePosition.position;
        this.damage = damage;
        Vector3 destination = target.position;
        destination.y = transform.position.y;
        transform.LookAt(destination);
        var direction = destination - transform.position;
        var dir = direction.normalized;
        this.destination = transform.position + dir * maxDistance;
        var flyTime = maxDistance / flySpeed;
        transform.DOMove(this.destination, flyTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            GameObject.Destroy(gameObject);
        });

        bulletEffect.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Player") || other.transform.CompareTag("WatchQian"))
        {
            SendDamage(other.transform);
            SetHitEffect(other.transform);
            BombEffect();
            StartCoroutine(YieldToClose(deadTime));
        }
        else if (other.transform.CompareTag("Trap"))
        {
            StartCoroutine(YieldSendDamageToTrap(0.5f, other));
        }
        else if (other.transform.CompareTag("Wall"))
        {
            BombEffect();
            StartCoroutine(YieldToClose(deadTime));
        }
    }

    /// <summary>
    /// The collider is disabled at once so the trap cannot trigger twice, while the rocket keeps
    /// moving until BombEffect kills the tween.
    /// </summary>
    private IEnumerator YieldSendDamageToTrap(float wait, Collider other)
    {
        theCollider.enabled = false;
        yield return Yielders.GetWaitForSeconds(wait);
        SendDamage(other.transform);
        SetHitEffect(other.transform);
        BombEffect();
        StartCoroutine(YieldToClose(deadTime));
    }

    /// <summary>
    /// Skips targets without Combat, dead targets, and those that cannot be attacked.
    /// </summary>
    private void SendDamage(Transform target)
    {
        Combat combat = target.GetComponent<Combat>();
        if (combat == null)
        {
            return;
        }
        if (combat.IsDead() || !combat.CanBeAttacked)
        {
            return;
        }
        combat.TakeDamage(gameObject, damage);
    }

    private void SetHitEffect(Transform target)
    {
        Transform effect = target.Find("RPGHit");
        if (effect == null)
        {
            GameObject hitEffect = GameObject.Instantiate(hitEffectPrefab, target, false);
            effect = hitEffect.transform;
            effect.gameObject.name = "RPGHit";
        }
        effect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Kills the move tween without completing it, so its OnComplete Destroy does not run before
    /// YieldToClose.
    /// </summary>
    private void BombEffect()
    {
        DOTween.Kill(transform, false);
        theCollider.enabled = false;
        bulletEffect.SetActive(false);
        GameObject fire = GameObject.Instantiate(bombEffectPrefab, transform, false);
        ScriptHelper.LocalReset(fire.transform);
    }

    private IEnumerator YieldToClose(float wait)
    {
        yield return Yielders.GetWaitForSeconds(wait);
        GameObject.Destroy(gameObject);

    }

    [SerializeField]
    private GameObject bulletEffect;
    [SerializeField]
    private GameObject bombEffectPrefab;

    [SerializeField]
    private GameObject hitEffectPrefab;

    [SerializeField]
    private Collider theCollider;

    private float damage;
    private Vector3 destination;
    [SerializeField]
    private float deadTime=1.5f;
}
