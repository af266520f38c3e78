/*
 * Asset holding endless-mode per-round configs, round counts and two stage values, with a clamped
 * config lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu]
public class EndlessLvDataHolder : ScriptableObject
{
    

    public int stage1;
    public int stage2;
    [SerializeField]
    public List<EndlessLvConfig> lvConfigList;
    [SerializeField]
    public List<int> roundCountList;

    /// <summary>
    /// Indexes at or below 0 return the first entry and indexes past the end return the last; for
    /// example, 12 on a 10-entry list gives entry 9. An empty list throws.
    /// </summary>
    public EndlessLvConfig GetConfig(int index)
    {
        if (index<=0)
        {
            return lvConfigList[0];
        }
        if (index>=lvConfigList.Count)
        {
            return lvConfigList[lvConfigList.Count-1];
        }
        return lvConfigList[index];
    }
}
