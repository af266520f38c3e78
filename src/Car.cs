/*
 * Turret-like interactable that fires at the nearest enemy when it is clicked while fully charged.
 * Start resets the charge, selects the Enemy layer and passes the effects, fire point and bullet
 * speed to BulletControl, registering LostTarget for a lost bullet. OnCarClick picks a target with
 * a sphere cast, and Attack launches the bullet and applies damage in its arrival callback. Both
 * the arrival and the lost-target paths restart the cooldown, which Update counts down while
 * switching the charge effects and updating the mission icon fill.
 */
using UnityEngine;

public class Car : InteractionObj
{
    [SerializeField]
    private GameObject firePosition;
    [SerializeField]
    private GameObject BulletEffect;
    [SerializeField]
    private GameObject HitEffect;
    [SerializeField]
    private BulletControl bulletControl;
    [SerializeField]
    private GameObject ChargeIngEffect;
    [SerializeField]
    private GameObject ChargeCompletedEffect;
    [SerializeField]
    private GameObject FullChargeEffect;
    /// <summary>
    /// Makes ChargeCompletedEffect switch on only once per charge cycle; RestarCharge and
    /// LostTarget reset it.
    /// </summary>
    private bool theEffect = false;
    private LayerMask layer;
    [SerializeField]
    private float damage = 500;
    [SerializeField]
    protected float maxDistance = 12f;
    [SerializeField]
    protected float coolDown = 10f;
    [SerializeField]
    protected float bulletFlySpeed = 15f;
    /// <summary>
    /// -1 means fully charged and ready to fire, 0 means a shot is in flight, and a positive value
    /// is the cooldown time left, counted down in Update.
    /// </summary>
    private float delta = -1f;
    private Combat currEc;

    protected override void Start()
    {
        RestarCharge();
        layer = LayerMask.GetMask("Enemy");
        bulletControl.Init(BulletEffect, HitEffect, transform, firePosition.transform, bulletFlySpeed);
        bulletControl.SetLostAction(LostTarget);
    }

    protected override void Update()
    {
        if (delta > 0)
        {
            delta -= Time.deltaTime;
            // Example: with coolDown 10 and 7.5 s left, currValue = 1 - 0.75 = 0.25. The mission
            // icon shows this fill only while this car is its current target.
            var currValue = 1f - delta / coolDown;
            if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
            {
                MissionTipsIcon.Instance.SetValueImage(currValue);
            }
            // The completed-charge effect switches on in the last 0.35 s of the countdown, before
            // the car is actually ready.
            if (!theEffect && delta <= 0.35f)
            {
                theEffect = true;
                ChargeCompletedEffect.SetActive(true);
            }
            if (delta <= 0)
            {
                // The countdown snaps back to -1, the ready state that OnCarClick checks for,
                // instead of staying at a small negative value.
                delta = -1;
                FullChargeEffect.SetActive(true);
                ChargeIngEffect.SetActive(false);
                if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
                {
                    MissionTipsIcon.Instance.SetValueImage(1f);
                }
            }
        }
    }

    private void Attack()
    {
        // Setting delta to zero freezes the countdown in Update and makes OnCarClick refuse clicks
        // until the arrival callback or LostTarget restarts the charge.
        delta = 0;
        if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
        {
            MissionTipsIcon.Instance.SetValueImage(0f);
        }
        AudioController.Instance.SoundPlay(AudioName.Level4_Car_Shoot, transform);
        // This callback runs when the bullet arrives. The cooldown restarts first, and damage is
        // applied only if the target still exists, is alive and can be attacked at that moment. A
        // kill is then reported to MonitorData.
        bulletControl.SetTarget(currEc.transform, currEc, () =>
         {
             RestarCharge();
             if (currEc != null&&!currEc.IsDead()&&currEc.CanBeAttacked)
             {
                 currEc.TakeDamage(gameObject, damage);
                 if (currEc.IsDead())
                 {
                     MonitorData.Instance.MonitorAction(MonitorDataEventType.BestPartner);
                 }
             }
         });
    }

    private Combat GetTarget()
    {
        // Collects Enemy-layer hits of a sphere with radius maxDistance, cast upward over
        // maxDistance from the car's position.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, maxDistance, Vector3.up, maxDistance, layer);
        float minDistance = 99;
        Combat candidate = null;
        for (int i = 0; i < hits.Length; i++)
        {
            var hit = hits[i];
            GameObject g = hit.transform.gameObject;
            if (!g.activeInHierarchy)
            {
                continue;
            }

            Combat combat = g.GetComponent<Combat>();

            if (!combat.CanBeAttacked||combat.IsDead())
            {
                continue;
            }

            float currdistance = Vector3.Distance(transform.position, g.transform.position);
            // Uses <=, so among targets at equal distance the later hit wins. The starting value
            // of 99 also leaves out anything farther than 99 units.
            if (currdistance <= minDistance)
            {
                candidate = combat;
                minDistance = currdistance;
            }
        }
        return candidate;
    }

    private void RestarCharge()
    {
        FullChargeEffect.SetActive(false);
        ChargeIngEffect.SetActive(true);
        theEffect = false;
        delta = coolDown;
    }

    private void LostTarget()
    {
        FullChargeEffect.SetActive(false);
        ChargeIngEffect.SetActive(true);
        theEffect = false;
        delta = coolDown;
        Debug.Log(System.DateTime.Now);
    }

    public bool OnCarClick()
    {
        // Only the ready state -1 accepts a click. A car that is charging or has a shot in flight
        // returns false without searching for a target.
        if (delta != -1f) return false;
        currEc = GetTarget();
        if (currEc == null)
        {
            // When no valid target is found, a speech bubble keyed from the Car easter-egg name
            // and index 1 is shown instead of firing.
            ShowMode.instance.DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Car, 1));
            return false;
        }

        Attack();
        return true;
    }
}
