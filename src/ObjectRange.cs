/*
 * Shows one of three ground range markers under this object and keeps it on a target until
 * stopped. Each marker is created from its prefab on first use, inactive, and is then reused. A
 * coroutine activates the marker, copies the target's rotation once and its position every frame,
 * and hides it again when stopped or when the target is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物体范围
/// </summary>
public class ObjectRange : MonoBehaviour
{
    Transform TowerRange;     //落地符范围
    Transform InfinityRange;      //锁头范围
    Transform ThrowRange;     //炸弹范围

    Transform currRange;
    Coroutine currCor;
    bool running;

    /// <summary>
    /// Type 1 scales child 0 of the tower marker by TowerRangePercent times ridus on x and y, e.g.
    /// 0.5 and 4 give 2; types 2 and 3 are not scaled, and any other type shows nothing.
    /// </summary>
    public void SetRange(Transform target, byte type, float ridus = 0)
    {
        if (target == null)
        {
            return;
        }
        switch (type)
        {
            case 1:
                if (TowerRange == null)
                {
                    TowerRange = GetRange("Prefabs/Other/TowerRange").transform;
                }
                Transform ran = TowerRange.GetChild(0);
                Vector3 vector3 = ran.localScale;
                float value = (MonitorData.Instance.TowerRangePercent)* ridus;
                vector3.Set(value, value, 1);
                ran.localScale = vector3;
                currCor = StartCoroutine(RangeCor(target, TowerRange));
                break;
            case 2:
                if(InfinityRange == null)
                {
                    InfinityRange = GetRange("Prefabs/Other/InfinityRange").transform;
                }
                currCor = StartCoroutine(RangeCor(target, InfinityRange));
                break;
            case 3:
                if (ThrowRange == null)
                {
                    ThrowRange = GetRange("Prefabs/Other/ThrowRange").transform;
                }
                currCor = StartCoroutine(RangeCor(target, ThrowRange));
                break;
        }
    }

    public void StopRange()
    {
        // Returns early when no marker is showing, so repeated calls are harmless.
        if(currRange == null || !currRange.gameObject.activeInHierarchy)
        {
            return;
        }
        StopCoroutine(currCor);
        running = false;
        currRange.gameObject.SetActive(false);
        currRange = null;
    }

    IEnumerator RangeCor(Transform target, Transform range)
    {
        range.gameObject.SetActive(true);
        running = true;
        currRange = range;
        range.rotation = target.rotation;
        while (running)
        {
            // Ends the loop when the target or marker is destroyed, and the cleanup below then
            // runs.
            if (target == null || range == null)
            {
                break;
            }
            range.position = target.position;
            yield return null;
        }
        range.gameObject.SetActive(false);
        running = false;
        currRange = null;
    }

    GameObject GetRange(string ads)
    {
        GameObject prefab = LevelManager.instance.GetPrefabInDict(ads, null);
        if (prefab == null)
        {
            return null;
        }
        // The marker is parented to this object without keeping world position; "(Clone)" is
        // removed from its name and it starts inactive.
        GameObject range = Instantiate(prefab, transform, false);
        range.name = range.name.Replace("(Clone)", string.Empty);
        range.SetActive(false);
        return range;
    }
}
