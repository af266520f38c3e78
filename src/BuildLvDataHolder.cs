/*
 * Asset that stores one BuildLvConfig per building and turns building identifiers into records,
 * localized descriptions and display indexes. GetData maps an ItemName, or its string name, onto a
 * fixed position in BLData. GetDescr calls GetData, picks one level's effect and attack, and
 * inserts them into the localized description template. GetItemIndex does not use the list and has
 * its own numbering.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class BuildLvDataHolder : ScriptableObject
{
    /// <summary>
    /// Order matters: GetData expects AlphaLaserGun at position 0 through FireHot at position 15.
    /// Reordering or removing entries in the asset shifts every lookup.
    /// </summary>
    public List<BuildLvConfig> BLData;

    static  Dictionary<string, int> ri = null;
    
    /// <summary>
    /// Returns a fixed slot for each building and null for any other ItemName. BLData must hold at
    /// least 16 entries, or the higher cases throw when indexing.
    /// </summary>
    public BuildLvConfig GetData(ItemName target)
    {
        switch (target)
        {
            case ItemName.AlphaLaserGun:
                return BLData[0];
            case ItemName.FreezeLaser:
                return BLData[1];
            case ItemName.VirusShooter:
                return BLData[2];
            case ItemName.HeavyLaser:
                return BLData[3];
            case ItemName.SuperLaserGun:
                return BLData[4];
            case ItemName.Highshot:
                return BLData[5];
            case ItemName.ShockNovaMachine:
                return BLData[6];
            case ItemName.FrostCreater:
                return BLData[7];
            case ItemName.ScarecrowI:
                return BLData[8];
            case ItemName.CorpseFlower:
                return BLData[9];
            case ItemName.Caltrops:
                return BLData[10];
            case ItemName.Teddy:
                return BLData[11];
            case ItemName.Perfume:
                return BLData[12];
            case ItemName.Jack:
                return BLData[13];
            case ItemName.Portal:
                return BLData[14];
            case ItemName.FireHot:
                return BLData[15];
            default:
                return null;
        }
    }
    /// <summary>
    /// Uses the same mapping, keyed by the exact case-sensitive building name. A string such as
    /// "freezelaser" falls to the default and yields null.
    /// </summary>
    public BuildLvConfig GetData(string target)
    {
        switch (target)
        {
            case "AlphaLaserGun":
                return BLData[0];
            case "FreezeLaser":
                return BLData[1];
            case "VirusShooter":
                return BLData[2];
            case "HeavyLaser":
                return BLData[3];
            case "SuperLaserGun":
                return BLData[4];
            case "Highshot":
                return BLData[5];
            case "ShockNovaMachine":
                return BLData[6];
            case "FrostCreater":
                return BLData[7];
            case "ScarecrowI":
                return BLData[8];
            case "CorpseFlower":
                return BLData[9];
            case "Caltrops":
                return BLData[10];
            case "Teddy":
                return BLData[11];
            case "Perfume":
                return BLData[12];
            case "Jack":
                return BLData[13];
            case "Portal":
                return BLData[14];
            case "FireHot":
                return BLData[15];
            default:
                return null;
        }
    }
    /// <summary>
    /// Builds the player-facing text for a building at a level. The level picks which stats fill
    /// the template, and target must be one of the sixteen buildings GetData knows.
    /// </summary>
    public string GetDescr(ItemName target,int  lv=1)
    {
        var itemData = GetData(target);
        float effect = 0;
        float attackValue = 0;
        // Only 1 and 2 are matched exactly; every other value, including 0, negatives or 5, reads
        // the level-3 stats.
        if (lv == 1)
        {
            effect = itemData.effect1;
            attackValue = itemData.Attack1;
        }
        else if (lv == 2)
        {
            effect =itemData.effect2;
            attackValue = itemData.Attack2;
        }
        else
        {
            effect = itemData.effect3;
            attackValue = itemData.Attack3;
        }
        // The localization key is built from the enum name; for example, FreezeLaser gives
        // "Build_FreezeLaser_Description".
        string origenDescr = LTLocalization.GetText("Build_"+target.ToString()+"_Description");
        string fixDescr = string.Empty;

        // Each building's template expects different placeholders. Some take {0} as a percentage
        // and some take raw numbers. Caltrops and FireHot take attack, then effect. HeavyLaser,
        // Highshot, ShockNovaMachine, ScarecrowI and CorpseFlower are returned without formatting.
        switch (target)
        {
            case ItemName.AlphaLaserGun:
                // The "p0" format multiplies by 100 and rounds to a whole percent, so effect 0.25
                // becomes "25%". Removing spaces drops the gap some cultures put before the sign.
                fixDescr = string.Format(origenDescr, effect.ToString("p0").Replace(" ", string.Empty));
                return fixDescr;
            case ItemName.FreezeLaser:
                fixDescr = string.Format(origenDescr, effect.ToString("p0").Replace(" ", string.Empty));
                return fixDescr;
            case ItemName.VirusShooter:
                fixDescr = string.Format(origenDescr, effect);
                return fixDescr;
			case ItemName.HeavyLaser:
                return origenDescr;
			case ItemName.SuperLaserGun:;
                fixDescr = string.Format(origenDescr, effect.ToString("p0").Replace(" ", string.Empty));
                return fixDescr;
            case ItemName.Highshot:
                return origenDescr;
            case ItemName.ShockNovaMachine:
                return origenDescr;
			case ItemName.FrostCreater:
                fixDescr = string.Format(origenDescr, effect.ToString("p0").Replace(" ", string.Empty));
                return fixDescr;
            case ItemName.ScarecrowI:
                return origenDescr;
            case ItemName.CorpseFlower:
                return origenDescr;
			case ItemName.Caltrops:
                // Attack fills {0} and effect fills {1}, both as plain numbers.
                fixDescr = string.Format(origenDescr, attackValue, effect);
                return fixDescr;
			case ItemName.Teddy:
                fixDescr = string.Format(origenDescr, attackValue);
                return fixDescr;
			case ItemName.Perfume:
                fixDescr = string.Format(origenDescr, effect);
                return fixDescr;
			case ItemName.Jack:
                fixDescr = string.Format(origenDescr, effect );
                return fixDescr;
            case ItemName.Portal:
                return string.Format(origenDescr, effect);


			case ItemName.FireHot:
                fixDescr = string.Format(origenDescr, attackValue, effect);
                return fixDescr;
			default:
                return null;
        }
    }

    /// <summary>
    /// Returns a 1-based display index in its own order, unrelated to BLData positions. Values 7 to
    /// 10 are never returned, and any building not listed, such as FreezeLaser or Caltrops, gives
    /// 0.
    /// </summary>
    public int GetItemIndex(ItemName target)
    {
        switch (target)
        {
            case ItemName.AlphaLaserGun:
                return 1;
            case ItemName.Highshot:
                return 2;
            case ItemName.SuperLaserGun:
                return 3;
            case ItemName.HeavyLaser:
                return 4;
            case ItemName.ShockNovaMachine:
                return 5;
          
            case ItemName.FrostCreater:
                return 6;
          
            

            case ItemName.ScarecrowI:
                return 11;
             
            case ItemName.Perfume:
                return 12;

            case ItemName.FireHot:
                return 13;

            case ItemName.Teddy:
                return 14;

            case ItemName.Jack:
                return 15;
            case ItemName.Portal:
                return 16;
            default:
                return 0;
        }
    }
}
