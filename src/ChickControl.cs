/*
 * Variant enemy that never enters the Attacking state: AttackingState switches it to Fighting with
 * the agent stopped. When moving, it follows the level path, or chases the fight target on fight
 * levels. On death it swaps the body for a DeadObj with a death effect before DeleteSelf removes
 * it.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class ChickControl : EnemyControl {

    public ChickControl() : base()
    {

    }

    /// <summary>
    /// Stops the chick and sets Fighting rather than Attacking; the Attack animator flag is never
    /// set here.
    /// </summary>
    protected override void AttackingState()
    {
        State = CharacterState.Fighting;
        StopAgent(true);
        animator.SetBool("Move", false);
    }

    public override void MovingState()
    {
        if (combat.Health <= 0 || agent == null || FightTarget == null)
        {
            return;
        }
        State = CharacterState.Moving;
        ResumeAgent();
        // On path levels it walks the path; on fight levels it chases the target.
        if (!IsFightLevel)
        {
            SetPath(path);
        }
        else
        {
            agent.SetDestination(FightTarget.transform.position);
        }
        animator.SetBool("Move", true);
    }

    protected override void DeadState()
    {
        State = CharacterState.Dead;
        StopAgent(true);
        transform.Find("Body").gameObject.SetActive(false);
        transform.Find("Shadow").gameObject.SetActive(false);
        transform.Find("DeadObj").gameObject.SetActive(true);
        animator.SetTrigger("Dead");
        animator.SetBool("Move", false);
        animator.SetBool("Attack", false);
        if (OtherEffectParent != null)
        {
            Destroy(OtherEffectParent.gameObject);
        }
        // Reuses the death effect if one is assigned; otherwise it loads one from the level
        // manager's prefab dictionary, places it at the chick with LocalReset and adds
        // ParticleAutoDestruction.
        if (deadEffect)
        {
            deadEffect.SetActive(true);
        }
        else
        {
            deadEffect = Instantiate(levelManager.GetPrefabInDict("Effects/Common/js/effect_specter_die"));
            ScriptHelper.LocalReset(deadEffect.transform, transform);
            deadEffect.AddComponent<ParticleAutoDestruction>();
        }
        AudioController.Instance.SoundPlay(AudioName.Common_ChickDead, transform);
    }

    /// <summary>
    /// With a positive deadTime, the agent and collider are disabled during the wait so the corpse
    /// neither moves nor takes hits; with zero or less the chick is destroyed at once.
    /// </summary>
    public override IEnumerator DeleteSelf()
    {
        if (deadTime > 0)
        {
            GetComponent<NavMeshAgent>().enabled = false;
            GetComponent<Collider>().enabled = false;
            yield return Yielders.GetWaitForSeconds(deadTime);
        }
        Destroy(gameObject);
    }
}
