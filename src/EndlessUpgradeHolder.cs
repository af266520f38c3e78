/*
 * Asset holding endless-mode upgrade tables for Sam and for towers, each split into a cost list
 * and a value list indexed by level. Every getter clamps the level against its own list, so the
 * four lists may differ in length. The two string helpers format the clamped value as a
 * percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class EndlessUpgradeHolder : ScriptableObject
{
    [SerializeField]
    public List<int> SamCostList;
    [SerializeField]
    public List<float> SamValueList;

    [SerializeField]
    public List<int> TowerCostList;
    [SerializeField]
    public List<float> TowerValueList;

    /// <summary>
    /// Level 0 or below reads the first entry, and a level at or past Count reads the last. An
    /// empty list throws.
    /// </summary>
    public int GetSamCost(int lv)
    {
        if (lv<=0)
        {
            return SamCostList[0];
        }
        if (lv >= SamCostList.Count)
        {
            return SamCostList[SamCostList.Count - 1];
        }
        return SamCostList[lv];
    }
    public int GetTowerCost(int lv)
    {
        if (lv <= 0)
        {
            return TowerCostList[0];
        }
        if (lv >= TowerCostList.Count)
        {
            return TowerCostList[TowerCostList.Count - 1];
        }
        return TowerCostList[lv];
    }
    public float GetSamValue(int lv)
    {
        if (lv <= 0)
        {
            return SamValueList[0];
        }
        if (lv >= SamValueList.Count)
        {
            return SamValueList[SamValueList.Count - 1];
        }
        return SamValueList[lv];
    }

    public float GetTowerValue(int lv)
    {
        if (lv <= 0)
        {
            return TowerValueList[0];
        }
        if (lv >= TowerValueList.Count)
        {
            return TowerValueList[TowerValueList.Count - 1];
        }
        return TowerValueList[lv];
    }

    /// <summary>
    /// Formats as a whole percent without spaces, so 0.15 becomes "15%".
    /// </summary>
    public string GetSamValueStr(int lv)
    {
        float value = GetSamValue(lv);
        string result = value.ToString("p0").Replace(" ", string.Empty);

        return result;
    }
    /// <summary>
    /// Applies the same formatting to the tower value list.
    /// </summary>
    public string GetTowerValueStr(int lv)
    {
        float value = GetTowerValue(lv);
        string result = value.ToString("p0").Replace(" ", string.Empty);

        return result;
    }
}
