/*
 * Base behaviour for skill projectiles. Init caches the config, owner, cooldown module and UI
 * slot, and derives power1 and power2 from the owner's damage. Cast places and aims the object,
 * and BeforeHit tweens it linearly along dir for Skill_Range. An enemy or wall trigger goes
 * through AfterHit, which stops the tween and calls Close, and Close hides the object at once or
 * after deadTime. Subclasses replace single steps of this chain.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class SkillInstance : MonoBehaviour
{
    protected GameObject entityTransform;
    protected SkillMoudle moudle;
    protected LayerMask mask;
    protected BoxCollider theCollider;
    protected SkillDataConfig config;
    protected float samDamage;
    protected GameObject sam;
    protected Vector3 dir;
    protected Vector3 targetPosition;
    protected float power1;
    protected float power2;
    protected Tweener tweener;
    protected int UIIndex;

    [SerializeField]
    protected float flySpeed = 8.0f;
    [SerializeField]
    protected float readyTime = 0.25f;
    [SerializeField]
    protected float deadTime = 1.5f;
    protected bool lineFly = true;
    /// <summary>
    /// Gates enemy hits in OnTriggerEnter. It is cleared on impact, so later enemy contacts in the
    /// same flight are ignored, and set again when a flight starts.
    /// </summary>
    protected bool running = true;

    public virtual void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        mask = LayerMask.GetMask("Enemy", "wall", "Floor");
        theCollider = GetComponent<BoxCollider>();
        this.config = data;
        this.samDamage = samOriDamage;
        this.sam = sam;
        this.moudle = moudle;
        this.UIIndex = UIIndex;
        // Powers are fixed at Init from samOriDamage. SetSkillValue has to be called again to
        // reflect a different damage value.
        SetSkillValue(samDamage);

        Transform effectTransform = transform.Find("Sphere");
        if (effectTransform != null)
        {
            this.entityTransform = effectTransform.gameObject;
        }
    }

    public virtual void SetSkillValue(float damage)
    {
        power1 = config.GetSkillPower1(damage);
        power2 = config.GetSkillPower2(damage);
    }

    public virtual bool CheckCanUse()
    {
        return true;
    }

    public virtual void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        if (entityTransform != null)
        {
            entityTransform.SetActive(true);
        }
        // Ground-level targets (y == 0) put both ends at height 1. Otherwise the target takes the
        // start's height, so the flight stays level.
        if (targetPosition.y == 0)
        {
            beforePosition.y = 1.0f;
            targetPosition.y = 1.0f;
        }
        else
        {
            targetPosition.y = beforePosition.y;
        }
        dir.y = 0;

        this.dir = dir;
        this.targetPosition = targetPosition;

        transform.position = beforePosition;
        this.transform.LookAt(targetPosition);
        // The destination lies along dir from the start, not at the target point. dir has its y
        // removed, so the path is horizontal, and dir's length scales the distance.
        Vector3 destination = transform.position + config.Skill_Range * dir;

        gameObject.SetActive(true);
        StartCoroutine(BeforeHit(destination));
    }

    protected virtual void Close(bool now = false)
    {
        if (tweener != null && DOTween.IsTweening(tweener))
        {
            tweener.Kill();
        }
        transform.rotation = Quaternion.identity;
        if (now)
        {
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(YieldToClose());
        }
    }

    protected virtual IEnumerator YieldToClose()
    {
        if (entityTransform != null)
        {
            entityTransform.SetActive(false);
        }
        yield return Yielders.GetWaitForSeconds(deadTime);

        gameObject.SetActive(false);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy") && running)
        {
            var x = other.GetComponent<Combat>();
            if (x.CanBeAttacked && !x.IsDead())
            {
                x.TakeDamage(sam, power1);
                AfterHit();
            }
        }
        else if (other.CompareTag("Wall"))
        {
            // Wall contacts end the flight even after running has been cleared.
            AfterHit();
        }
    }

    protected virtual void OnTriggerStay(Collider other)
    { }

    protected virtual void OnTriggerExit(Collider other)
    { }

    protected virtual IEnumerator BeforeHit(Vector3 destination)
    {
        yield return null;
        lineFly = true;
        running = true;
        // Duration Skill_Range / flySpeed makes the object move at flySpeed: range 12 at 8 units/s
        // takes 1.5 s. Reaching the end closes with the deadTime delay.
        tweener = transform.DOMove(destination, config.Skill_Range / flySpeed).SetEase(Ease.Linear).
        OnComplete(() =>
        {
            Close();
        });
    }

    protected virtual void AfterHit()
    {
        lineFly = false;
        running = false;
        tweener.Kill();
        Close();
    }

    protected virtual Vector3 GetPosition(Combat targetCombat)
    {
        var mp = targetCombat.GetModePosition();
        // A zero model position counts as unset, so the method falls back to the enemy's transform
        // at the skill's own height.
        if (mp == Vector3.zero)
        {
            mp = targetCombat.transform.position;
            mp.y = transform.position.y;
            return mp;
        }
        else
        {
            return mp;
        }
    }
}
