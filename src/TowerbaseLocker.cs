/*
 * On start, takes the parent's BoxCollider and disables it, so the parent no longer takes part in
 * collisions or raycasts; the parent must have a BoxCollider.
 */
using UnityEngine;
//比目鱼塔基顶层脚本
public class TowerbaseLocker : MonoBehaviour {


    public Transform parentBase;

    public BoxCollider parentCollider;

	// Use this for initialization
	void Start () {
        parentBase = transform.parent;

        parentCollider = parentBase.GetComponent<BoxCollider>();

        parentCollider.enabled = false;
	}
	
}
