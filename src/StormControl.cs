/*
 * Drives an enemy that, when hit, vanishes and reappears further along its route. Start registers
 * Flash as the hit callback and prepares an inactive disappear effect. Flash checks that the unit
 * is alive, able to move and has a path, and then runs FlashAndCoolDown. That coroutine plays the
 * effect, pauses briefly and moves the unit skillDistance ahead with GetFlashPosition. It keeps
 * skillUsed raised through skillCoolDown, so hits during that time do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class StormControl : EnemyControl
{

    [SerializeField] private bool skillUsed = false;   //正在使用技能

    public LayerMask pathEnemyLayer;
    public GameObject disappear;
    public AudioClip skillClip;//技能音效

    public override void Start()
    {
        base.Start();
        combat.AddBeHittedCallBack(Flash);
        disappear = Instantiate(levelManager.GetPrefabInDict("Effects/Common/js/effect_Storm_disappear"));
        ScriptHelper.LocalReset(disappear.transform, transform, true);
        disappear.AddComponent<ParticleAutoDestruction>();
        disappear.SetActive(false);
    }

    //-----------------------------技能使用相关------------------------------------//
    //-----------------------------受击闪现---------------------------------------//
    void Flash(GameObject sender, GameObject attacker)
    {
        // A path with fewer than two corners gives nowhere to jump. Dazed or fleeing units, and a
        // skill still cooling down, also ignore the hit.
        if (agent.path.corners.Length < 2 || skillUsed || combat.health <= 0 || !agent.isActiveAndEnabled || !agent.hasPath ||
            State == CharacterState.Dazed || State == CharacterState.RunAway)
        {
            return;
        }

        StartCoroutine(FlashAndCoolDown());
    }

    //----------------------------闪现计算----------------------------------//
    Vector3 GetFlashPosition(int pointIndex, Vector3 currVec, float surplusDistance)
    {


        // Past the last point the jump ends on the final point, and currPointIndex is pinned to
        // it.
        if (pointIndex > path.Count - 1)
        {
            currPointIndex = path.Count - 1;
            return path[currPointIndex];
        }
        float dis = Vector3.Distance(currVec, path[pointIndex]);
        //小于物体当前位置与第一个点之间的距离，直接进行移动
        if (surplusDistance >= dis)
        {
            surplusDistance -= dis;

            currVec = path[pointIndex];
            pointIndex++;
            return GetFlashPosition(pointIndex, currVec, surplusDistance);

        }
        else
        {
            Vector3 moveVec = Vector3.Normalize(path[pointIndex] - currVec) * surplusDistance;

            Vector3 nextVec = currVec + moveVec;

            currPointIndex = pointIndex;

            return nextVec;
        }
    }

    IEnumerator FlashAndCoolDown()
    {
        skillUsed = true;
        disappear.SetActive(false);
        // Turning the effect off first restarts it if it is still active from an earlier flash.
        disappear.SetActive(true);
        StopAgent();
        if (skillClip != null)
        {
            AudioController.Instance.SoundPlay(skillClip, transform);
        }
        yield return Yielders.GetWaitForSeconds(0.25f);
        //--------------------------------------
        Vector3[] path = agent.path.corners;
        // Checked again after the pause because the unit may have died or lost its path meanwhile.
        // In that case the agent resumes and the skill is freed without a jump.
        if (path.Length < 2 || combat.health <= 0 || !agent.isActiveAndEnabled || !agent.hasPath)
        {
            ResumeAgent();
            skillUsed = false;
            yield break;
        }

        // Advances skillDistance along the path list from the current waypoint and updates
        // currPointIndex to match.
        Vector3 point = GetFlashPosition(currPointIndex, transform.position, skillDistance);
        transform.position = point;
        // Clearing both targets makes the unit drop whatever it was engaging at its old spot
        // before it moves on.
        currDeputyTarget = null;
        combat.TargetObject = null;
        MovingState();
        //---------------------------------------
        yield return Yielders.GetWaitForSeconds(skillCoolDown);
        skillUsed = false;
    }

}
