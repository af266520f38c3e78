/*
 * A decoy trap: its Combat hit callback plays a hit sound and reports each hit's damage, truncated
 * to int, to MonitorData. On death it leaves the build manager, plays its Dead animation, and over
 * deadTime sinks 0.5 units and is then destroyed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ScarecrowControl : TrapControl
{
    public float deadTime = 2f;

    public override void Start()
    {
        base.Start();
        combat.AddAfterTakeDamageCallBack(TheStrongScarecrow);
    }

    void TheStrongScarecrow(GameObject sender, GameObject attacker, float damage)
    {
        AudioController.Instance.SoundPlay(AudioName.superboard_being_hit, transform);
		MonitorData.Instance.MonitorAction(MonitorDataEventType.TheStrongScarecrow, (int)damage);
    }

    public override void DeadCb(GameObject sender, GameObject attacker)
    {
        BuildManager.Instance.TrapRemove(gameObject);
		DeadState();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
    }

    protected override void DeadState()
    {
        base.DeadState();
		animator.SetTrigger("Dead");
    }

    IEnumerator DeleteSelf()
    {
        if (deadTime > 0)
        {
            // Removing the collider and rigidbody first stops the body from blocking or being hit
            // while it sinks.
            Destroy(GetComponent<SphereCollider>());
            Rigidbody rigbody = GetComponent<Rigidbody>();
            if (rigbody != null)
            {
                Destroy(rigbody);
            }
            AudioController.Instance.SoundPlay(AudioName.superboard_destroy, transform);
            yield return Yielders.GetWaitForSeconds(deadTime / 2f);
            // DOTween moves it down during the second half: with deadTime 2, it waits one second
            // and then sinks for one second.
            transform.DOMoveY(transform.position.y - 0.5f, deadTime / 2f);

            yield return Yielders.GetWaitForSeconds(deadTime / 2f);

            Destroy(gameObject);
        }
    }
}
