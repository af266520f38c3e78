/*
 * Controls an enemy that starts invisible and invincible and ignores traps, until StopSkill makes
 * it visible and vulnerable again. The UseSkill setter keeps the material, the Sneak invincibility
 * debuff and the trap flag in step.
 */
using UnityEngine;
using UnityEngine.AI;

public class NinjaControl : EnemyControl
{
    public Material transparencyMat;

    private Material oriMat;

    private SkinnedMeshRenderer thisRenderer;

    private bool isSkill;

    public override event OnReached ReachedCb;

    private bool canUseSkill = true;

    private bool UseSkill
    {
        get
        {
            return canUseSkill;
        }
        set
        {
            canUseSkill = value;
            ignoreTrap = value;
            // Setting true applies the transparent material and invincibility. Setting false
            // reverts them only if they were applied, which isSkill tracks.
            if (canUseSkill)
            {
                combat.AddInvincibleDebuff(new InvincibleDebuffInfo("Sneak", gameObject));
                thisRenderer.material = transparencyMat;
                isSkill = true;
            }
            else if (isSkill)
            {
                combat.RemoveInvincibleDebuff("Sneak");
                thisRenderer.material = oriMat;
                isSkill = false;
            }
        }
    }

    public override void Start()
    {
        base.Start();
        thisRenderer = transform.Find("Body").GetComponent<SkinnedMeshRenderer>();
        // Saves the body's material before switching it, so StopSkill can restore it.
        oriMat = thisRenderer.material;
        thisRenderer.material = transparencyMat;
        UseSkill = true;
    }

    public override Vector3 GetModePosition()
    {
        return thisRenderer.bounds.center;
    }

    protected override void MovingUpdate()
    {
        if (!agent.enabled)
        {
            return;
        }
        // Targets are sought only while the ninja can be attacked.
        if (combat.CanBeAttacked)
        {
            FindDeputyTarget();
            if (DeputyTargetInAttackRange())
            {
                combat.TargetObject = currDeputyTarget;
                AttackingState();
                return;
            }
            if (TargetInAttackRange())
            {
                AttackingState();
                return;
            }
        }
        poA = agent.destination;
        poB = transform.position;
        // Matching the heights makes the distance check use only the horizontal plane.
        poB.y = poA.y;
        float d = Vector3.Distance(poA, poB);
        if (d <= agent.stoppingDistance)
        {
            // Subscribes the default handler when nothing else has subscribed, so invoking
            // ReachedCb never hits a null event.
            if (ReachedCb == null)
            {
                ReachedCb += OnReachedPoint;
            }
            ReachedCb();
        }
    }

    public void StopSkill()
    {
        UseSkill = false;
    }
}
