/*
 * Defines an enemy whose model position sits above its pivot and that can spawn two smaller
 * copies. CreateChild registers both copies with the level manager on the same path and waypoint
 * index, then activates them 0.25 seconds and a further 0.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SyringeControl : EnemyControl
{
    public GameObject smallSyrPrefab;

    public override Vector3 GetModePosition()
    {

        Vector3 vector3 = transform.position;
        // Raises only y, so a pivot at (1,0,2) gives (1,0.5,2).
        vector3.Set(vector3.x, vector3.y + 0.5f, vector3.z);
        return vector3;

    }

    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        base.DeadCb(sender, attacker);
    }

    IEnumerator CreateChild()
    {
        //当前对象的坐标及路线
        Vector3 position = transform.position;
        Quaternion qua = transform.rotation;
        int area = agent.areaMask;

        GameObject go = Instantiate(smallSyrPrefab, position, qua);
        go.SetActive(false);
        levelManager.newEnemy(go, path, CurrPointIndex);
        GameObject go2 = Instantiate(smallSyrPrefab, position, qua);
        go2.SetActive(false);
        levelManager.newEnemy(go2, path, CurrPointIndex);
        yield return Yielders.GetWaitForSeconds(0.25f);
        go.SetActive(true);
        yield return Yielders.GetWaitForSeconds(0.5f);
        go2.SetActive(true);

    }
}
