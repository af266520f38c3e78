/*
 * Asset listing tower-base costs by level, read through a lookup that clamps the level into the
 * list's range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu]
public class EndlessTowerBaseHolder : ScriptableObject
{
    [SerializeField]
    public List<int> CostList;

    /// <summary>
    /// With 5 costs, level 7 returns CostList[4] and level -1 returns CostList[0].
    /// </summary>
    public int GetCost(int lv)
    {
        if (lv<=0)
        {
            return CostList[0];
        }
        if (lv >= CostList.Count)
        {
            return CostList[CostList.Count - 1];
        }
        return CostList[lv];
    }
}
