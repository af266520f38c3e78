/*
 * Asset holding one description config per skill, with lookups by skill and a helper that fills a
 * description template with computed skill powers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class SkillDescrHolder : ScriptableObject
{
    [SerializeField]
    public List<SkillDescrConfig> SkillDescrList;
    /// <summary>
    /// Returns a single config: SkillA through SkillH map to positions 0 to 7, and any other
    /// ItemName gives null.
    /// </summary>
    public SkillDescrConfig GetSkillList(ItemName SkillName)
    {
        switch (SkillName)
        {
            case ItemName.SkillA:
                return SkillDescrList[0];
            case ItemName.SkillB:
                return SkillDescrList[1];
            case ItemName.SkillC:
                return SkillDescrList[2];
            case ItemName.SkillD:
                return SkillDescrList[3];
            case ItemName.SkillE:
                return SkillDescrList[4];
            case ItemName.SkillF:
                return SkillDescrList[5];
            case ItemName.SkillG:
                return SkillDescrList[6];
            case ItemName.SkillH:
                return SkillDescrList[7];
            default:
                return null;
        }
    }
    #region skillIndex
    /// <summary>
    /// Returns a 1-based index in the order SkillA to SkillH, with 0 for anything else.
    /// </summary>
    public  int GetSkillIndex(ItemName SkillName)
    {
        switch (SkillName)
        {


            case ItemName.SkillA:
                return 1;
            case ItemName.SkillB:
                return 2;
            case ItemName.SkillC:
                return 3;
            case ItemName.SkillD:
                return 4;
            case ItemName.SkillE:
                return 5;
            case ItemName.SkillF:
                return 6;
            case ItemName.SkillG:
                return 7;
            case ItemName.SkillH:
                return 8;

            default:
                return 0;
        }
    }
    #endregion


    #region 替换绝对值
    /// <summary>
    /// Fills the skill's template with power1 and power2, choosing per skill whether each becomes a
    /// whole number or a percentage. Skills outside SkillA to SkillH return descr unchanged.
    /// </summary>
    public static string GetDescrWithValue(ItemName target, string descr, float power1, float power2)
    {
        switch (target)
        {
            case ItemName.SkillA:
                // Casting to int truncates, so 12.9 shows as 12. The "p0" text shows 0.15 as "15%"
                // with any space removed.
                descr = string.Format(descr, (int)power1, power2.ToString("p0").Replace(" ", string.Empty));
                break;
            case ItemName.SkillB:
                descr = string.Format(descr, power1.ToString("p0").Replace(" ", string.Empty));
                break;
            case ItemName.SkillC:
                descr = string.Format(descr, (int)power1, power2.ToString("p0").Replace(" ", string.Empty));
                break;
            case ItemName.SkillD:
                // SkillD uses only power1; power2 is ignored.
                descr = string.Format(descr, (int)power1);
                break;
            case ItemName.SkillE:
                descr = string.Format(descr, (int)power1, (int)power2);
                break;
            case ItemName.SkillF:
                // SkillF shows both powers as percentages.
                descr = string.Format(descr, power1.ToString("p0").Replace(" ", string.Empty), power2.ToString("p0").Replace(" ", string.Empty));
                break;
            case ItemName.SkillG:
                // SkillG and SkillH share one layout: a percentage first, then a truncated whole
                // number.
                descr = string.Format(descr, power1.ToString("p0").Replace(" ", string.Empty), (int)power2);
                break;
            case ItemName.SkillH:
                descr = string.Format(descr, power1.ToString("p0").Replace(" ", string.Empty), (int)power2);
                break;
                default:
                    break;
        }
        return descr;
    }
    #endregion
}
