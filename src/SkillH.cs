/*
 * A projectile that latches onto the first enemy it hits, follows it, then explodes with the
 * damage that enemy took in the meantime. Cast launches from the owner's right hand and clears the
 * collected total. On contact, SetFollow stops the flight, subscribes ColletionDamage to the
 * enemy's after-damage callback and tracks the enemy until it dies or duration passes, then
 * damages every valid enemy within spurtingRange. Wall hits and flights that reach full range
 * close with a 1.5 s delay.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class SkillH : SkillInstance
{
    private LayerMask layer;
    private float collectDamage;

    private GameObject hitEffect;
    private GameObject bombEffect;

    private Transform rightHand;

    [SerializeField]
    private float spurtingRange = 4f;
    [SerializeField]
    private float duration = 3f;

    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        layer = LayerMask.GetMask("Enemy");

        hitEffect = transform.Find("effect_sam_skill_description8_2").gameObject;
        bombEffect = transform.Find("effect_sam_skill_description8_1").gameObject;

        rightHand = sam.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
    }
    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        Vector3 position = rightHand.position;
        // This height survives only when the target has a nonzero y. base.Cast raises the start to
        // 1 when the target's y is 0.
        position.y = 0.5f;
        base.Cast(dir, targetPosition, position);
        moudle.StartCoolDown(UIIndex);

        AudioController.Instance.SoundPlay(AudioName.SkillHShoot, sam.transform);

        // Reset on every cast so the explosion reflects only damage collected during this flight.
        this.collectDamage = 0f;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy") && running)
        {
            var x = other.GetComponent<Combat>();
            if (x.CanBeAttacked && !x.IsDead())
            {
                StartCoroutine(SetFollow(other, x));
            }
        }
        else if (other.CompareTag("Wall") && running)
        {
            HitWall();
        }
    }

    protected override IEnumerator BeforeHit(Vector3 destination)
    {
        // Unlike the base version, the flight waits readyTime before it starts moving.
        yield return Yielders.GetWaitForSeconds(readyTime);
        lineFly = true;
        running = true;

        tweener = transform.DOMove(destination, config.Skill_Range / flySpeed).SetEase(Ease.Linear).
        OnComplete(() =>
        {
            Close(true);
        });
    }

    private void HitWall()
    {
        lineFly = false;
        running = false;
        tweener.Kill();
        hitEffect.SetActive(true);
        Close(true);
    }

    protected IEnumerator SetFollow(Collider other, Combat cb)
    {
        if (cb.IsDead() || !cb.CanBeAttacked)
            yield break;

        lineFly = false;
        running = false;
        tweener.Kill();
        hitEffect.SetActive(true);

        //Sound
        AudioController.Instance.SoundPlay(AudioName.SkillHHit, transform);

        // From here, every damage event on the followed enemy adds to collectDamage until the
        // callback is removed below.
        cb.AddAfterTakeDamageCallBack(ColletionDamage);

        float dealta = 0f;
        // Follows the enemy every frame. The loop ends early if the enemy dies, otherwise after
        // duration seconds (3 by default).
        while (!cb.IsDead() && dealta < duration)
        {
            dealta += Time.deltaTime;
            transform.position = GetPosition(cb);

            yield return null;
        }

        hitEffect.SetActive(false);
        cb.RemoveAfterTakeDamageCallBack(ColletionDamage);

        RaycastHit[] hits = Physics.SphereCastAll(transform.position, spurtingRange, Vector3.up, spurtingRange, layer);
        bombEffect.SetActive(true);
        //Sound
        AudioController.Instance.SoundPlay(AudioName.SkillHBomb, transform);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].transform.gameObject.activeInHierarchy == false)
                continue;

            Combat c = hits[i].transform.GetComponent<Combat>();
            if (c.IsDead() || !c.CanBeAttacked)
                continue;
            else
            {
                // Explosion damage is the collected damage clamped to 1..power2 and truncated.
                // With power1 0.5, hits of 40 and 30 collect 35. With nothing collected, the
                // damage is 1.
                int damage = (int)Mathf.Clamp(collectDamage, 1, power2);
                // The attacker passed here is the skill object, not the owner.
                c.TakeDamage(gameObject, damage);
            }
        }

        Close();
    }

    private void ColletionDamage(GameObject sender, GameObject attacker, float damage)
    {
        this.collectDamage += (power1 * damage);
    }

    protected override IEnumerator YieldToClose()
    {
        yield return Yielders.GetWaitForSeconds(deadTime);
        bombEffect.SetActive(false);
        hitEffect.SetActive(false);
        gameObject.SetActive(false);
    }

    protected virtual IEnumerator YieldToClose(float dealy)
    {
        yield return Yielders.GetWaitForSeconds(dealy);
        bombEffect.SetActive(false);
        hitEffect.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Matches the base Close, except that now delays hiding by 1.5 s through the float overload
    /// instead of hiding at once.
    /// </summary>
    protected override void Close(bool now = false)
    {
        if (tweener != null && DOTween.IsTweening(tweener))
        {
            tweener.Kill();
        }
        transform.rotation = Quaternion.identity;
        if (now)
        {
            StartCoroutine(YieldToClose(1.5f));
        }
        else
        {
            StartCoroutine(YieldToClose());
        }
    }
}
