/*
 * Runs a timed ability with a cooldown. For duration seconds after a click, it periodically strips
 * the "Smoke" invincibility debuff from each living enemy in range and hides that enemy's "Smoke"
 * child. delta holds the state shared by OnClick, Run and Update: -1 means ready, 0 means active,
 * and a positive value is the remaining cooldown. Radar starts in Start, keeps looping, and acts
 * only while Run has running set.
 */
using UnityEngine;
using System.Collections;

public class Totem : InteractionObj 
{
    [SerializeField]
    private float maxDistance = 12f;
    [SerializeField]
    private float intval=0.5f;
    [SerializeField]
    private float duration=12f;
    [SerializeField]
    private float coolDown=12f;
    [SerializeField]
    private float delta=-1f;
    [SerializeField]
    private GameObject RaderEffect;
    [SerializeField]
    private GameObject IdleEffect;
    [SerializeField]
    private GameObject StartEffect;
    
    private LayerMask layer;
    private bool running;
    private BoxCollider boxCollider;


    protected override void Start()
    {
        layer = LayerMask.GetMask("Enemy");
        boxCollider = transform.GetComponent<BoxCollider>();
        StartCoroutine(Radar());
    }

    protected override void Update()
    {
        if (delta>0)
        {
            delta  -= Time.deltaTime;
            // Cooldown progress for the tips icon rises from 0 just after Run ends to 1 when the
            // ability is ready; with coolDown 12 and 6 seconds left, t is 0.5.
            float t = 1 - delta / coolDown;
            if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
            {
                MissionTipsIcon.Instance.SetValueImage(t);
            }

            if (delta <= 0)
            {
                delta = -1;
                StartEffect.SetActive(true);
                IdleEffect.SetActive(true);

                if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
                {
                    MissionTipsIcon.Instance.SetValueImage(1);
                }
            }
        }
    }

    IEnumerator Radar()
    {
        while (true)
        {
            if (running)
            {
                // Radius and cast length both come from maxDistance, and the sphere is swept
                // upward from the totem; only Enemy-layer colliders are returned.
                RaycastHit[] hits = Physics.SphereCastAll(transform.position, maxDistance, Vector3.up, maxDistance, layer);
                for (int i = 0; i < hits.Length; i++)
                {
                    Combat ct = hits[i].transform.GetComponent<Combat>();
                    if (ct.IsDead())
                    {
                        continue;
                    }
                    // Only enemies that carry this Smoke debuff lose it; the debuff is removed
                    // through Combat and its visual child is disabled if present.
                    if (ct.HaveSomeDebuff("Smoke", "InvincibleDebuffInfo"))
                    {
                        ct.RemoveInvincibleDebuff("Smoke");
                        Transform ts = hits[i].transform.Find("Smoke");
                        if (ts != null)
                        {
                            ts.gameObject.SetActive(false);
                        }
                    }
                }
            }
            yield return Yielders.GetWaitForSeconds(intval);
        }
    }

    public bool OnClick()
    {
        // Rejects clicks while the ability is active (0) or cooling down (positive).
        if (delta!=-1)
        {
            return false;
        }
        StartCoroutine(Run());
        return true;
    }


    IEnumerator Run()
    {
        RaderEffect.SetActive(true);
        running = true;
        delta = 0;
        boxCollider.enabled = false;
        AudioController.Instance.SoundPlay(AudioName.Level8_WindLoop, transform, true, true);
        yield return Yielders.GetWaitForSeconds(duration);

        boxCollider.enabled = true;
        running = false;
        // Starting the cooldown here lets Update count it down and later restore the -1 that
        // OnClick accepts.
        delta = coolDown;
        RaderEffect.SetActive(false);
        IdleEffect.SetActive(false);
        AudioController.Instance.SoundStop(AudioName.Level8_WindLoop, transform);
    }
}
