/*
 * Runs a clickable ability that, for duration seconds, repeatedly stops the skill of each living
 * enemy named "Ninja" within reach, and then enters a cooldown. The delta field holds the shared
 * state: -1 means ready, 0 means active, and a positive value is the cooldown seconds left.
 * OnClick starts Run only when the ability is ready. Run switches running on for the Radar loop,
 * then hands the cooldown to Update, which counts it down and reports progress to MissionTipsIcon.
 */
using UnityEngine;
using System.Collections;

public class Owl : InteractionObj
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
    
    /// <summary>
    /// Set in Start to the "Enemy" layer mask, so the sphere cast returns only enemy colliders.
    /// </summary>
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
        // Only a positive delta counts down; the ready (-1) and active (0) states are left
        // untouched.
        if (delta>0)
        {
            delta  -= Time.deltaTime;

            // Progress rises from 0 to 1 over the cooldown; with coolDown 12 and delta 3, t is
            // 0.75.
            float t = 1 - delta / coolDown;
            if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
            {
                MissionTipsIcon.Instance.SetValueImage(t);
            }
            if (delta <= 0)
            {
                // Restores the exact ready value that OnClick checks for, and shows the idle
                // effect again after Run hid it.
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
                // Sweeps a sphere of radius maxDistance upward by maxDistance from the owl,
                // limited to the Enemy layer.
                RaycastHit[] hits = Physics.SphereCastAll(transform.position, maxDistance, Vector3.up, maxDistance, layer);
                for (int i = 0; i < hits.Length; i++)
                {
                    if(hits[i].transform.name.Equals("Ninja"))
                    {
                        Combat ct = hits[i].transform.GetComponent<Combat>();
                        if (ct.IsDead())
                        {
                            continue;
                        }

                        NinjaControl ninja = hits[i].transform.GetComponent<NinjaControl>();
                        ninja.StopSkill();
                    }
                }
            }
            // Polls every intval seconds whether or not the ability is active.
            yield return Yielders.GetWaitForSeconds(intval);
        }
    }

    public bool OnClick()
    {
        if (delta != -1)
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
        AudioController.Instance.SoundPlay(AudioName.Level6_Owl, transform,true,true);
        yield return Yielders.GetWaitForSeconds(duration);

        boxCollider.enabled = true;
        running = false;
        delta = coolDown;
        RaderEffect.SetActive(false);
        IdleEffect.SetActive(false);
        AudioController.Instance.SoundStop(AudioName.Level6_Owl, transform);
    }
}
