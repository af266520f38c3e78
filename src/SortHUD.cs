/*
 * Each frame reorders the child health bars by world z. After sorting ascending, each is moved to
 * first sibling in turn, so the largest z ends up first and is drawn behind the rest.
 */
using UnityEngine;
using System;
using Boo.Lang;

/// <summary>
/// 按深度调整血条的层级顺序
/// </summary>
public class SortHUD : MonoBehaviour
{
    List<Transform> bloodList = new List<Transform>();


    static Comparison<Transform> depthComparison;
    void Update()
    {
        if (transform.childCount == 0)
            return;

        bloodList.Clear();
        //调整血条层次
        for (int i = 0; i < transform.childCount; ++i)
            bloodList.Add(transform.GetChild(i));
        bloodList.Sort((Transform a, Transform b) => { return a.position.z.CompareTo( b.position.z ); });
        for (int i = 0; i < bloodList.Count; ++i)
            bloodList[i].SetAsFirstSibling();

    }
}
