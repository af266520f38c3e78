/*
 * An enemy whose GetModePosition sits 0.5 above its pivot and whose death handling is the base
 * class's. CreateChild splits it into four smallVolPrefab copies, which join the level on the same
 * path at the same point index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoltureControl : EnemyControl
{
    public GameObject smallVolPrefab;
    public override Vector3 GetModePosition()
    {
        Vector3 pos = transform.position;
        pos.Set(pos.x, pos.y + 0.5f, pos.z);
        return pos;
    }

    protected override void DeadCb(GameObject sender, GameObject attacker)
    {
        base.DeadCb(sender, attacker);
    }

    private IEnumerator CreateChild()
    {
        Vector3 birthPos = transform.position;
        Quaternion qua = transform.rotation;
        var AM = agent.areaMask;
        // All four are created and registered at once, using the parent's position and rotation at
        // the start of the coroutine, but are kept inactive.
        GameObject child1 = Instantiate(smallVolPrefab, birthPos, qua);
        levelManager.newEnemy(child1, path, CurrPointIndex);
        child1.SetActive(false);

        GameObject child2 = Instantiate(smallVolPrefab, birthPos, qua);
        levelManager.newEnemy(child2, path, CurrPointIndex);
        child2.SetActive(false);

        GameObject child3 = Instantiate(smallVolPrefab, birthPos, qua);
        levelManager.newEnemy(child3, path, CurrPointIndex);
        child3.SetActive(false);

        GameObject child4 = Instantiate(smallVolPrefab, birthPos, qua);
        levelManager.newEnemy(child4, path, CurrPointIndex);
        child4.SetActive(false);

        // They then appear one every 0.3 s, so the last one appears 1.2 s after the start.
        yield return Yielders.GetWaitForSeconds(0.3f);
        child1.SetActive(true);

        yield return Yielders.GetWaitForSeconds(0.3f);
        child2.SetActive(true);

        yield return Yielders.GetWaitForSeconds(0.3f);
        child3.SetActive(true);

        yield return Yielders.GetWaitForSeconds(0.3f);
        child4.SetActive(true);
    }
}
