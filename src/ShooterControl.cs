/*
 * Runs a ranged enemy that walks its path, aims at its combat target and fires pooled bullets.
 * Start registers combat callbacks, resolves the level manager and fight target, then fills the
 * bullet pool. FindDeputyTarget sphere-casts ahead to send the agent toward the nearest attackable
 * blocker. The collimation flag ties the attack steps together: AttackingState sets it so
 * AttackingUpdate keeps turning toward the target, and OnShootFinish clears it when it launches a
 * bullet from the pool via GetBulletGo.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class ShooterControl : EnemyControl
{
    public float bulletFlySpeed = 25;
    /// <summary>
    /// 对象池长度
    /// </summary>
    public int bulletPoolCount = 2;
    public Transform muzzlePosition;
    public GameObject bulletPrefab;

    private List<Transform> soundParentList;

    /// <summary>
    /// 子弹脚本列表
    /// </summary>
    protected List<ShooterRPG> bulletEffectList;

    /// <summary>
    /// 子弹碰撞层
    /// </summary>
    protected LayerMask mask;

    /// <summary>
    /// 射击时是否要瞄准
    /// </summary>
    private bool collimation = true;
    public override void Start()
	{
        combat = GetComponent<Combat>();
        combat.AddDeadCallBack(DeadCb);
        combat.AddAfterTakeDamageCallBack(SetEnemyBlood);
        combat.AddModePositionCallBack(GetModePosition);      

        skinRender = transform.Find("Body").GetComponentInChildren<SkinnedMeshRenderer>();
        // Faces the next waypoint only when one exists; with three points and currPointIndex 1 it
        // looks at path[2], with index 2 it keeps its rotation.
        if (path.Count >= 2 && currPointIndex < path.Count - 1)
		{
			transform.LookAt(path[currPointIndex + 1]);
		}

		animator = GetComponent<Animator>();
		agent = GetComponent<NavMeshAgent>();

        GameObject levelManagerGo = GameObject.FindWithTag("LevelManager");
        levelManager = levelManagerGo.GetComponent<LevelManager>();
        levelManager.GetFightTarget(out FightTarget, out FightTargetCombat);

        IsFightLevel = levelManager.IsFightLevel;
        StartMove();
		trapLayer = LayerMask.GetMask("Trap", "Player");
        SetMoveSpeed(combat.moveSpeed);
        ReceiveMsg();
        // Must run after levelManager is resolved, because pooled bullets are parented to its
        // transform.
        InitBullet();
        // Bullets receive this mask only when Init is called at shot time, so setting it after the
        // pool is built is enough.
        mask = LayerMask.GetMask("Player", "Trap");
    }

    protected override void FindDeputyTarget()
    {
        // A deputy target is kept until it is deactivated or dies; clearing it returns without
        // scanning, so the next search happens on a later call.
        if (currDeputyTarget != null)
        {
            if (!currDeputyTarget.activeInHierarchy || currDeputyTargetCombat.IsDead())
            {
                currDeputyTarget = null;
                currDeputyTargetCombat = null;
            }
            return;
        }

        // The scan only runs on the frame the level manager reports as matching this enemy's
        // GetFrame value.
        if(levelManager.GetFrame()!= GetFrame)
        {
            return;
        }

        Vector3 dir = transform.forward.normalized;
        // A 0.25 radius sphere is swept straight ahead up to the alert distance, hitting only Trap
        // and Player layers.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, 0.25f, dir, combat.AlertDistance, trapLayer);
        if (hits.Length == 0)
        {
            return;
        }

        //只有1个障碍物且为目标不进行寻路
        if (hits.Length == 1 && hits[0].transform.gameObject.GetInstanceID() == FightTarget.GetInstanceID())
        {
            return;
        }

        Combat hitCom = null;
        if (hits.Length == 1)
        {
            hitCom = hits[0].transform.GetComponent<Combat>();
            if (hitCom.CanBeAttacked)
            {
                currDeputyTarget = hits[0].transform.gameObject;
                currDeputyTargetCombat = hitCom;
                agent.SetDestination(currDeputyTarget.transform.position);
            }  
        }

        else
        {
            // Hits farther than 99 units are never picked, and because the test is <=, a later hit
            // at an equal distance wins; distances 3, 5, 3 select the third hit.
            float minHitDistance = 99.0f;
            for (int i = 0; i < hits.Length; i++)
            {
                Combat hitRpg = hits[i].transform.GetComponent<Combat>();
                if (!hitRpg.CanBeAttacked) continue;

                float targetDistance = Vector3.Distance(transform.position, hits[i].transform.position);
                if (targetDistance <= minHitDistance)
                {
                    minHitDistance = targetDistance;
                    hitCom = hitRpg;
                }
            }

            if (hitCom != null)
            {
                currDeputyTarget = hitCom.gameObject;
                currDeputyTargetCombat = hitCom;
                agent.SetDestination(currDeputyTarget.transform.position);
            }
        }
    }

    /// <summary>
    /// Keeps turning toward the target each update until a shot clears collimation.
    /// </summary>
    protected override void AttackingUpdate()
    {
        //攻击目标瞄准
        if (collimation && combat.TargetObject != null)
        {
            Vector3 v = combat.TargetObject.transform.position;
            // Flattening y makes LookAt rotate only around the vertical axis.
            v.y = transform.position.y;
            transform.LookAt(v);
        }
    }

    protected override void AttackingState()
    {
        State = CharacterState.Attacking;
        StopAgent(true, false);

        //攻击目标瞄准
        if (combat.TargetObject != null)
        {
            Vector3 v = combat.TargetObject.transform.position;
            v.y = transform.position.y;
            transform.LookAt(v);
        }


        animator.SetBool("Move", false);
        animator.SetBool("Attack", true);
        // The int overload of Random.Range excludes its maximum, so the index runs from 1 to
        // AttackActionCount.
        int randomAttackIndex = UnityEngine.Random.Range(1, AttackActionCount + 1);
        animator.SetFloat("AttackIndex", randomAttackIndex);

        if (attackEffect)
        {
            attackEffect.SetActive(true);
        }

        // Re-enables aiming for the new attack after the previous shot turned it off.
        collimation = true;
    }
    #region 子弹对象池

    /// <summary>
    /// 初始化子弹对象池
    /// </summary>
    private void InitBullet()
    {
        bulletEffectList = new List<ShooterRPG>();

        for (int i = 0; i < bulletPoolCount; i++)
        {
            // Parenting to the level manager keeps fired bullets independent of the shooter's
            // movement.
            GameObject newBulletGo = Instantiate(bulletPrefab, levelManager.transform, false);
            newBulletGo.transform.position = muzzlePosition.position;
            newBulletGo.gameObject.SetActive(false);
            bulletEffectList.Add(newBulletGo.GetComponent<ShooterRPG>());
        }
    }

    protected void OnShootFinish()
    {
        if (AttackClip != null)
        {
            AudioController.Instance.SoundPlay(AttackClip, transform, false, true, 1f, false, 1f);
        }

        // Freezes facing once the shot leaves so the rest of the animation does not track the
        // target.
        collimation = false;
        muzzlePosition.gameObject.SetActive(true);

        // The sound and muzzle activation still happen when there is no target; only the bullet is
        // skipped.
        if (combat.TargetObject == null) return;
        ShooterRPG bulletGo = GetBulletGo();

        bulletGo.gameObject.SetActive(true);
        bulletGo.Init(muzzlePosition, combat.TargetObject.transform, combat.AttackMax, bulletFlySpeed, 99, mask);
    }
    #endregion

    protected override void OnAttackFinish()
    {
        // Ignores the finish when the state has already left Attacking.
        if (State != CharacterState.Attacking) return;

        animator.SetBool("Attack", false);
        // Resetting the attack timer starts the cooldown before the next attack.
        combat.CurrAttackDeltaTime = 0.0f;
        FightingState();
    }

    /// <summary>
    /// 获取一个子弹
    /// </summary>
    /// <returns></returns>
    private ShooterRPG GetBulletGo()
    {
        if (bulletEffectList == null || bulletEffectList.Count == 0) return null;
        // Destroyed bullets compare equal to null in Unity, so they are dropped before searching.
        bulletEffectList.RemoveAll(p => p == null);
        var goRpg = bulletEffectList.Find(p => !p.gameObject.activeInHierarchy);

        // When every pooled bullet is active the pool grows by one, so bulletPoolCount is a
        // starting size, not a limit.
        if (goRpg == null)
        {
            GameObject newBulletGo = Instantiate(bulletPrefab, levelManager.transform, false);
            newBulletGo.transform.position = muzzlePosition.position;
            newBulletGo.gameObject.SetActive(true);
            goRpg = newBulletGo.GetComponent<ShooterRPG>();
            bulletEffectList.Add(goRpg);
            
        }
        return goRpg;
    }
}
