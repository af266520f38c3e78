/*
 * An enemy that walks its path with a NavMeshAgent and escapes at the last point: there it sends
 * EnemyReached with escapeValue and destroys itself. Update drives only the Moving and RunAway
 * states. Arrival at each point runs OnReachedPoint through ReachedCb, and death reports a thief
 * kill and broadcasts EnemyDead with the rewards.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThiefControl : EnemyControl
{
    public override event OnReached ReachedCb;

    protected override void StartMove()
    {
        state = CharacterState.Moving;
        SetPath(path);
    }

    public override void MovingState()
    {
        // Does nothing when the thief is dead, has no agent, or has no FightTarget.
        if (combat.Health <= 0 || agent == null || FightTarget == null)
        {
            return;
        }

        State = CharacterState.Moving;
        ResumeAgent();
        animator.SetBool("Move", true);
        animator.SetBool("Attack", false);
    }

    public override void SetPath(List<Vector3> Path, int index = -1)
    {
        // originalPath keeps only the first path; later calls replace path but leave originalPath
        // unchanged.
        if (originalPath == null)
        {
            originalPath = path;
        }
        path = Path;
        // -1 means keep heading to the current point index.
        if (index==-1)
        {
            index = currPointIndex;
        }
        agent.SetDestination(Path[index]);
    }

    public override void Update()
    {
        switch (State)
        {
            case CharacterState.Moving:
                MovingUpdate();
                break;
            case CharacterState.RunAway:
                RunAwayUpdate();
                break;
        }
    }

    protected override void MovingUpdate()
    {
        if (!agent.enabled)
        {
            return;
        }
        if (agent.remainingDistance <= agent.stoppingDistance)
        {
            // OnReachedPoint is subscribed only while ReachedCb has no handlers, so it is added
            // once and then invoked on every Moving frame in which the agent is within stopping
            // distance.
            if (ReachedCb==null)
            {
                ReachedCb += OnReachedPoint;
            }
            ReachedCb();
        }
    }

    protected override void RunAwayUpdate()
    {
        if (!combat.HaveSomeDebuff("Jack", "SlowlyDebuffInfo"))
        {
            MovingState();
            agent.SetDestination(path[currPointIndex]);
        }
    }

    protected override void OnReachedPoint()
    {
        if (currPointIndex != path.Count-1)
        {
            NextPoint();
        }
        else
        {
            {
                // Height is ignored, so only the horizontal distance to the final point decides
                // whether the thief escapes.
                Vector3 nestdone = path[currPointIndex];
                Vector3 mypos = transform.position;

                nestdone.y = mypos.y;
                float nestdistance = Vector3.Distance(nestdone, mypos);
                if (nestdistance > agent.stoppingDistance)
                {
                    {//临时方案
                        // Clamp's value here is 0, so the result is the lower bound unless that
                        // passes the upper bound: at the last of 5 points, index 4 becomes 3.
                        currPointIndex = Mathf.Clamp(0, path.Count - 2, currPointIndex - 1);
                    }
                    return;
                }
            }
            PlayReachedSound();
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyReached, gameObject, escapeValue);
            if (blood != null)
            {
                Destroy(blood.gameObject);
            }
            Destroy(gameObject);
            Debug.Log("小偷逃跑");
        }
    }

    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        MonitorData.Instance.MonitorAction(MonitorDataEventType.DefeatThief);
        GetAward(out int energy, out int gold, out int exp, out int score, out int charge);
        if (blood != null)
        {
            blood.DestoryBoold(deadTime);
        }
        DeadState();
        StartCoroutine(DeleteSelf());
        PlayDeadSound();
        QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, gameObject, energy, gold, exp, score,charge);
    }
}
