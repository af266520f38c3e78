/*
 * Ranged enemy that fires its attackEffect object as a projectile through a BulletControl added at
 * runtime. Start performs the enemy setup itself instead of calling base.Start, then calls
 * InitBullet, so the references the bullet needs are in place first. The OnAttackStart animation
 * event launches the shot when the target is in range, and the hit callback deals AttackMax damage
 * to the target captured at launch.
 */
using UnityEngine;
using UnityEngine.AI;

public class ClownControl : EnemyControl
{

    public Transform firePosition;
    public GameObject hitEffect;
    BulletControl bulletCon;
    public float bulletFlySpeed = 25f;

    public ClownControl() : base()
    {

    }

    public override void Start()
    {
        combat = GetComponent<Combat>();
        combat.AddDeadCallBack(DeadCb);
        combat.AddAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddModePositionCallBack(GetModePosition);
        skinRender = transform.Find("Body").GetComponentInChildren<SkinnedMeshRenderer>();
        if (path.Count >= 2 && currPointIndex < path.Count - 1)
        {
            transform.LookAt(path[currPointIndex + 1]);
        }
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        GameObject go = GameObject.FindWithTag("LevelManager");
        levelManager = go.GetComponent<LevelManager>();
        levelManager.GetFightTarget(out FightTarget, out FightTargetCombat);
        IsFightLevel = levelManager.IsFightLevel;
        StartMove();
        trapLayer = LayerMask.GetMask("Trap", "Player");
        SetMoveSpeed(combat.moveSpeed);
        ReceiveMsg();
        InitBullet();
    }

    /// <summary>
    /// The attack effect serves as the bullet and starts parked and active under firePosition's
    /// parent.
    /// </summary>
    private void InitBullet()
    {
        bulletCon = gameObject.AddComponent<BulletControl>();
        bulletCon.Init(attackEffect, hitEffect, firePosition, firePosition, bulletFlySpeed);
        bulletCon.stayTime = 0;
        ScriptHelper.LocalReset(attackEffect.transform, firePosition.parent);
        attackEffect.SetActive(true);
    }

    /// <summary>
    /// Animation event, ignored unless the clown is still Attacking. When the target is out of
    /// range the attack is dropped: the Attack flag is cleared, the attack timer reset and the
    /// state returned to Fighting.
    /// </summary>
    protected void OnAttackStart()
    {
        if (State != CharacterState.Attacking)
            return;
        if (combat.TargetObject != null)
        {
            float dis = Vector3.Distance(transform.position, combat.TargetObject.transform.position);
            if (dis <= combat.AttackDistance)
            {
                Combat cb = combat.TargetCombat;
                Transform tartrans = combat.TargetObject.transform;
                // The effect is detached to the clown's parent during flight, so it stops
                // following the clown.
                bulletCon.SetOnBegin(() =>
                {
                    attackEffect.transform.SetParent(transform.parent);
                });
                // The target Combat and transform are captured at launch; the hit callback sets
                // TargetObject back to that target before SendDamage, so the damage reaches it
                // even if the target changed in flight.
                bulletCon.SetSamTarget(tartrans, cb, () =>
                {
                    hitEffect.SetActive(true);
                    combat.TargetObject = cb.gameObject;
                    combat.SendDamage(combat.AttackMax);
                    if (HitClip != null)
                    {
                        AudioController.Instance.SoundPlay(HitClip, transform);
                    }
                });
                // Reattached and reset under firePosition's parent for the next shot.
                bulletCon.SetAfterHit(() =>
                {
                    attackEffect.transform.SetParent(firePosition.parent);
                    attackEffect.transform.localPosition = Vector3.zero;
                    attackEffect.SetActive(true);
                });

            }
            else
            {
                animator.SetBool("Attack", false);
                combat.CurrAttackDeltaTime = 0;
                FightingState();
            }
        }
    }

    protected override void AttackingState()
    {
        State = CharacterState.Attacking;
        StopAgent(true);
        if (combat.TargetObject != null)
        {
            // Looks at the target at the clown's own height, so it turns only about the vertical
            // axis.
            Vector3 tarLook = combat.TargetObject.transform.position;
            tarLook.y = transform.position.y;
            transform.LookAt(tarLook);
        }
        animator.SetBool("Move", false);
        animator.SetBool("Attack", true);
        if (AttackClip != null)
        {
            AudioController.Instance.SoundPlay(AttackClip, transform);
        }
    }

    protected override void OnAttackFinish()
    {
        if (State != CharacterState.Attacking)
            return;
        animator.SetBool("Attack", false);
        combat.CurrAttackDeltaTime = 0;
        FightingState();
    }
}
