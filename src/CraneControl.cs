/*
 * Drives a crane hazard triggered by a click. OnClick starts the Run coroutine when the crane is
 * ready; Run plays the drop animations, enables the damage collider and smoke after readyTime,
 * disables the collider after durationTime and then starts the cooldown. Update counts the
 * cooldown down and shows progress on the mission icon while this crane is its target. Near the
 * end it fires the controller's Reload trigger, and at zero the crane's InReady trigger. Start
 * copies the damage value into the CraneCar hitbox.
 */
using UnityEngine;
using System.Collections;

public class CraneControl : InteractionObj {

    [SerializeField]
    private CraneCar car;
    [SerializeField]
    private BoxCollider damageCollider;
    [SerializeField]
    private Animator controlerAnimator;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject smokeEffect;
    private bool running = false;
    private bool theEffect = false;
    [SerializeField]
    private int damage = 300;
    [SerializeField]
    private float coolDown = 12f;
    [SerializeField]
    [Tooltip("准备时间")]
    private float readyTime = 0.25f;
    [SerializeField]
    [Tooltip("运作时间")]
    private float durationTime = 1f;
    [SerializeField]
    [Tooltip("开始重置")]
    private float reloadTime=0.5f;
    [SerializeField]
    private float delta = -1;


    protected override void Start()
    {
        car.damage = damage;
    }

    protected override void Update()
    {
        if (delta > 0)
        {
            delta -= Time.deltaTime;
            var currValue = 1f - delta / coolDown;
            if (MissionTipsIcon.Instance != null && MissionTipsIcon.Instance.currTarget != null && MissionTipsIcon.Instance.currTarget.GetInstanceID() == GetInstanceID())
            {
                MissionTipsIcon.Instance.SetValueImage(currValue);
            }
            // Example: with coolDown 12, the controller animator's Reload trigger fires once in
            // the last 0.15 s; theEffect keeps it from repeating every frame.
            if (!theEffect && delta <= 0.15f)
            {
                theEffect = true;
                controlerAnimator.SetTrigger("Reload");
            }
            if (delta <= 0)
            {
                delta = -1;
                animator.SetTrigger("InReady");
                if(MissionTipsIcon.Instance!=null&&MissionTipsIcon.Instance.currTarget!=null&&MissionTipsIcon.Instance.currTarget.GetInstanceID()==GetInstanceID())
                {
                    MissionTipsIcon.Instance.SetValueImage(1f);
                }
            }
        }
    }

    private IEnumerator Run()
    {
        running = true;
        // Zero pauses Update's countdown and blocks OnClick for the whole active phase.
        delta = 0;
        controlerAnimator.SetTrigger("Enter");
        animator.SetTrigger("Drop");
        yield return Yielders.GetWaitForSeconds(readyTime);
        damageCollider.enabled = true;
        smokeEffect.SetActive(true);
        yield return Yielders.GetWaitForSeconds(durationTime);
        damageCollider.enabled = false;
        // The cooldown starts as soon as the collider turns off, so the reloadTime wait below
        // overlaps the countdown.
        delta = coolDown;
        yield return Yielders.GetWaitForSeconds(reloadTime);
        animator.SetTrigger("Reload");
        // The assignment runs before the yield, so running is already false during the one-frame
        // wait that comes before theEffect is reset.
        yield return running = false;
        theEffect = false;
    }

    public bool OnClick()
    {
        // A click is refused if delta is not the ready value -1 or if the coroutine is still
        // marked as running.
        if (delta != -1f || running)
        {
            Debug.Log("cd中");
            return false;
        }
        StartCoroutine(Run());
        return true;
    }
}
