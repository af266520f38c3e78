/*
 * Activates a newly placed tower one second after it appears. It takes its rotation from the
 * parent's Direction component, or identity if there is none, then enables TowerControl, Combat,
 * the collider and the NavMeshObstacle. Finally it tweens the obstacle size to one over half a
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;


/// <summary>
/// 激活选中的建造
/// </summary>
public class ReceiveTower : MonoBehaviour
{
    //激活塔
	void Start ()
    {
        StartCoroutine(YieldReceiveThisTower());
    }

    IEnumerator YieldReceiveThisTower()
    {
        yield return Yielders.GetWaitForSeconds(1);

        Transform theBase = transform.parent;
        Direction dirScr = theBase.GetComponent<Direction>();
        Quaternion dir = Quaternion.identity;

        //朝向
        if (dirScr != null)
        {
            dir = Quaternion.Euler(dirScr.direction);

        }
        transform.localRotation = dir;

        TowerControl tc = transform.GetComponent<TowerControl>();
        tc.enabled = true;
        transform.GetComponent<Combat>().enabled = true;
        transform.GetComponent<Collider>().enabled = true;
        NavMeshObstacle ovs = transform.GetComponent<NavMeshObstacle>();
        ovs.enabled = true;
		var tween1 = DOTween.To(()=> ovs.size , x => ovs.size = x, Vector3.one, .5f);
    }

}
