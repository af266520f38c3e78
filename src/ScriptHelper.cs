/*
 * Extension helpers for Transform and Vector3: world or local resets to zero position, identity
 * rotation and unit scale, each also setting the active state, plus a squared distance.
 */
using UnityEngine;

public static class ScriptHelper
{
    /// <summary>
    /// 位置坐标归零
    /// </summary>
    /// <param name="tr">Tr.</param>
    public static void Reset(this Transform tr, bool active = true)
    {
        tr.position = Vector3.zero;
        tr.rotation = Quaternion.identity;
        // Scale is set through localScale because Unity's world scale, lossyScale, is read-only.
        tr.localScale = Vector3.one;
        tr.gameObject.SetActive(active);
    }

    /// <summary>
    /// 本地位置坐标归零
    /// </summary>
    /// <param name="tr">Tr.</param>
    /// <param name="parent">Parent.</param>
    public static void LocalReset(this Transform tr, Transform parent = null, bool active = true)
    {
        if (parent != null)
        {
            // Reparenting comes first, so the zeroed local values are relative to the new parent.
            tr.SetParent(parent);
        }

        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;
        tr.gameObject.SetActive(active);
    }

    /// <summary>
    /// 基于平方和的距离计算
    /// </summary>
    /// <param name="ori"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    public static float DistanceSqr(this Vector3 ori, Vector3 point)
    {
        float disX = ori.x - point.x;
        float disY = ori.y - point.y;
        float disZ = ori.z - point.z;

        float x = disX * disX;
        float y = disY * disY;
        float z = disZ * disZ;

        // Skips the square root, so compare the result against squared thresholds; for example,
        // (0,0,0) and (3,4,0) give 25, not 5.
        return x + y + z;
    }
}
