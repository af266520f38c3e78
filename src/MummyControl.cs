/*
 * Gives an enemy one fake death: the first lethal hit turns it into an unattackable corpse, and
 * after the resurgence animation it returns at full health. The death-skill callback enters the
 * skill state and sends MummyDead. OnFirstDead waits resurgenceDutation seconds and then triggers
 * the rise. OnSkillFinish restores health, the collider and attackability.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class MummyControl : EnemyControl
{
    public float resurgenceDutation = 1.5f;

    public AudioClip skillClip;

    private Collider theCollider;

    private bool skillUsed;
    public override void Start()
    {
        base.Start();
        theCollider = transform.GetComponent<Collider>();
        // skillUsed makes this callback act only once, so a later death takes the normal path.
        combat.AddDeadSkillCallBack(delegate (GameObject sender, GameObject attacker)
        {
            if (skillUsed)
            {
                return;
            }
            if (skillClip != null)
            {
                AudioController.Instance.SoundPlay(skillClip, transform, false, true, 1f, false, 1f);
            }
            SkillState();
            agent.Stop();
            SetHealthBlood(0f);
            combat.CanBeAttacked = false;
            theCollider.enabled = false;
            skillUsed = true;

            QMsgDispatcher.SendGlobalMsg(this, MsgName.MummyDead, gameObject);
        });
    }

    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        // Death is ignored while the mummy is in the skill state, so the fake death does not end
        // the enemy.
        if (State != CharacterState.Skill)
        {
            base.DeadCb(sender, attacker);
        }
    }

    private void SkillState()
    {
        State = CharacterState.Skill;
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        animator.SetTrigger("FirstDead");
    }

    protected override void OnSkillFinish()
    {
        combat.CanBeAttacked = true;
        theCollider.enabled = true;
        // Resets health to its original value, shown as a full bar.
        combat.Health = combat.OrigiHealth;
        SetHealthBlood(1f);
        MovingState();
    }

    protected void OnFirstDead()
    {
        StartCoroutine(Resurgence());
    }

    private IEnumerator<WaitForSeconds> Resurgence()
    {
        yield return Yielders.GetWaitForSeconds(resurgenceDutation);
        animator.SetTrigger("Resurgence");
    }
}
