/*
 * Skill tables. SkillDataConfig holds one skill's stats at one hero level and converts its stored
 * values into actual powers. SkillDescrConfig holds a skill's text keys, icon and unlock data.
 * SkillDataHolder stores one level-indexed list per skill and caches a per-level dictionary of all
 * eight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region SkillData
[Serializable]
public class SkillDataConfig
{
    public int Skill_Id;//：配置表编号，我手动给的，
    public int Hero_Lv;//：对应战车等级
    public string Skill_Name; //：技能的名称
    public int Skill_Cd;//：冷却时间
    public float Skill_Range; //：作用范围
    /// <summary>
    /// Each Skill_ValueTypeN selects how GetSkillPowerN interprets the matching Skill_ValueN.
    /// </summary>
    public int Skill_ValueType1;
    public float Skill_Value1;
    public int Skill_ValueType2;
    public float Skill_Value2;//技能数值2
    public int Skill_ValueType3;
    public float Skill_Value3;

    #region 获取实际技能数值
    /// <summary>
    /// Type 1 scales the stored value by samDamage, so 1.5 with samDamage 200 gives 300. Types 2
    /// and 3 return the stored value as is, and any other type returns 0.
    /// </summary>
    public float GetSkillPower1(float samDamage)
    {
        float result = 0;
        switch (Skill_ValueType1)
        {
            case 1:
                result = Skill_Value1 * samDamage;//damage
                break;
            case 2:
                result = Skill_Value1;// rate
                break;
            case 3:
                result = Skill_Value1; //100
                break;
            default:
                break;
        }
        return result;
    }
    /// <summary>
    /// Same rules as GetSkillPower1, applied to Skill_ValueType2 and Skill_Value2.
    /// </summary>
    public float GetSkillPower2(float samDamage)
    {
        float result = 0;
        switch (Skill_ValueType2)
        {
            case 1:
                result = Skill_Value2 * samDamage;//damage
                break;
            case 2:
                result = Skill_Value2;// rate
                break;
            case 3:
                result = Skill_Value2; //100
                break;
            default:
                break;
        }
        return result;
    }
    /// <summary>
    /// Same rules, applied to the third value pair.
    /// </summary>
    public float GetSkillPower3(float samDamage)
    {
        float result = 0;
        switch (Skill_ValueType3)
        {
            case 1:
                result = Skill_Value3 * samDamage;//damage
                break;
            case 2:
                result = Skill_Value3;// rate
                break;
            case 3:
                result = Skill_Value3; //100
                break;
            default:
                break;
        }
        return result;
    }
    #endregion
}
#endregion

#region  skillDescr
[Serializable]
public class SkillDescrConfig
{
    public int Skill_Id;
    public string Skill_NameKey;
    public string Skill_DescrKey;
    public string Skill_BattleDescrKey;

    public string Skill_SkillIcon;
    public ItemName Skill_ItemName;
    public int Skill_SkillWeight;
    public int Skill_UnlockLv;
    //0 没解锁 1:被动 2：主动：3：干预
    public int Skill_SkillType;
   
    public SkillPointerType Skill_PointerType;
}
#endregion

[CreateAssetMenu]
public class SkillDataHolder : ScriptableObject
{
    #region SkillLv

    /// <summary>
    /// Cache built by GetSkillDict for the level held in currLv.
    /// </summary>
    Dictionary<ItemName, SkillDataConfig> LvDict;

    #region SKillData
    [SerializeField]
    public List<SkillDataConfig> SkillA;
    [SerializeField]
    public List<SkillDataConfig> SkillB;
    [SerializeField]
    public List<SkillDataConfig> SkillC;
    [SerializeField]
    public List<SkillDataConfig> SkillD;
    [SerializeField]
    public List<SkillDataConfig> SkillE;
    [SerializeField]
    public List<SkillDataConfig> SkillF;
    [SerializeField]
    public List<SkillDataConfig> SkillG;
    [SerializeField]
    public List<SkillDataConfig> SkillH;
    #endregion

    /// <summary>
    /// Returns the level-indexed list for one of the eight skills, or null for any other ItemName.
    /// </summary>
    public List<SkillDataConfig> GetSkillList(ItemName SkillName)
    {
        switch (SkillName)
        {
            case ItemName.SkillA:
                return SkillA;
            case ItemName.SkillB:
                return SkillB;
            case ItemName.SkillC:
                return SkillC;
            case ItemName.SkillD:
                return SkillD;
            case ItemName.SkillE:
                return SkillE;
            case ItemName.SkillF:
                return SkillF;
            case ItemName.SkillG:
                return SkillG;
            case ItemName.SkillH:
                return SkillH;
            default:
                return null;
        }
    }
    /// <summary>
    /// Level of the cached LvDict; -1 means nothing has been built yet.
    /// </summary>
    int currLv = -1;
    /// <summary>
    /// Returns the cached dictionary when lv matches the last call. Otherwise it builds a new one
    /// from entry lv of each of the eight lists, so every list needs more than lv entries. For
    /// example, calling GetSkillDict(2) twice returns the same instance. A later GetSkillDict(3)
    /// creates a new one, and callers still holding the old one keep the level-2 data.
    /// </summary>
    public Dictionary<ItemName,SkillDataConfig > GetSkillDict(int lv)
    {
        //currLv == -1 新的保存；currLv != lv 重新创建
        if ((currLv == -1) || (LvDict == null) || (currLv != lv))
        {
            //创建字典
            LvDict = new Dictionary<ItemName, SkillDataConfig>();
            LvDict.Add(ItemName.SkillA, SkillA[lv]);
            LvDict.Add(ItemName.SkillB, SkillB[lv]);
            LvDict.Add(ItemName.SkillC, SkillC[lv]);
            LvDict.Add(ItemName.SkillD, SkillD[lv]);
            LvDict.Add(ItemName.SkillE, SkillE[lv]);
            LvDict.Add(ItemName.SkillF, SkillF[lv]);
            LvDict.Add(ItemName.SkillG, SkillG[lv]);
            LvDict.Add(ItemName.SkillH, SkillH[lv]);
            // Set only after all eight entries are added, so an index failure leaves currLv
            // unchanged and the next call rebuilds.
            currLv = lv;
        }
        return LvDict;
    }
   
   

    #endregion
}
