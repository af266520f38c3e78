/*
 * A straight-flying projectile that bursts on the first enemy or wall it touches. Cast reuses the
 * base flight, starts the cooldown and records the launch point. TheHit stops the flight, shows
 * one reused hit effect and damages every living, attackable enemy within spurtingRange, scaling
 * the damage with distance travelled from power1 up to power2.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class SkillE : SkillInstance
{
    private LayerMask layer;

    [SerializeField]
    private float spurtingRange = 4f;
    [SerializeField]
    private float maxDamageDistance = 15f;
    [SerializeField]
    private float minDamageDistance = 5f;

    private Vector3 origin;

    private GameObject HitEffect;
    public override void Init(SkillDataConfig data, GameObject sam, float samOriDamage, SkillMoudle moudle, int UIIndex)
    {
        base.Init(data, sam, samOriDamage, moudle, UIIndex);
        layer = LayerMask.GetMask("Enemy");
        Transform ss = this.transform.Find("effect_sam_skill_description5/tw (1)/jg01");
        if (ss != null)
        {
            this.entityTransform = ss.gameObject;
        }
        GameObject HitEffect0 = Resources.Load<GameObject>("Prefabs/Sam/HeroSkillEHit");
        // A single instance is created once here and moved to each impact point, rather than
        // spawning a new one per hit.
        HitEffect = GameObject.Instantiate(HitEffect0, LevelManager.instance.transform, true);
    }

    public override void Cast(Vector3 dir, Vector3 targetPosition, Vector3 beforePosition)
    {
        base.Cast(dir, targetPosition, beforePosition);
        moudle.StartCoolDown(UIIndex);

        AudioController.Instance.SoundPlay(AudioName.SkillEShoot, sam.transform);

        // Read after base.Cast has moved the object to its start, so this holds the launch point.
        origin = transform.position;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy") && running)
        {
            var x = other.GetComponent<Combat>();
            if (x.CanBeAttacked && !x.IsDead())
            {
                StartCoroutine(TheHit());
            }
        }
        else if (other.CompareTag("Wall"))
        {
            StartCoroutine(TheHit());
        }
    }

    private void HitWall()
    {
        AfterHit();
    }

    protected IEnumerator TheHit()
    {
        lineFly = false;
        running = false;
        tweener.Kill();

        //Sound
        AudioController.Instance.SoundPlay(AudioName.SkillEHit, transform);

        // Waits one frame after stopping the tween before placing the effect and measuring the
        // distance.
        yield return null;
        HitEffect.transform.position = transform.position;
        HitEffect.SetActive(true);
        RaycastHit[] result = Physics.SphereCastAll(transform.position, spurtingRange, Vector3.up, spurtingRange, layer);
        float distance = Vector3.Distance(origin, transform.position);
        float damage = 0;
        // Damage is power1 up to minDamageDistance, power2 from maxDamageDistance onward, and
        // linear in between. With the defaults 5 and 15, a 10-unit flight gives factor 0.5, so
        // power1 20 and power2 60 yield 40.
        if (distance <= minDamageDistance)
        {
            damage = power1;
        }
        else if (distance >= maxDamageDistance)
        {
            damage = power2;
        }
        else
        {
            float dis = maxDamageDistance - minDamageDistance;
            float factor = (distance - minDamageDistance) / dis;
            damage = factor * (power2 - power1) + power1;
        }
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i].transform.gameObject.activeInHierarchy == false)
                continue;

            var x = result[i].transform.GetComponent<Combat>();
            if (x.IsDead() || !x.CanBeAttacked)
                continue;
            x.TakeDamage(sam, damage);
        }
        Close();
    }
}
