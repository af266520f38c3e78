/*
 * Per-level scene asset combining base stats, mode flags, star and challenge parameters, mission
 * data, waypoint lines and endless rewards. The static helpers turn integer challenge codes into
 * rule names and display strings. GetMissionDescr combines LevelIndex with MaxRound or the mission
 * values to build localized mission text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
	public class SceneDataHolder : ScriptableObject
	{
    #region DataType


    public int LevelIndex;
    public int LevelHealth;
    public int LevelEnergy;
    public int MaxRound;
     //额外回合奖励
    public int BonusRound;
    //击败万圣节boss后奖励
    public int AwradGold;

    public bool IsFightMode=false;

    [Tooltip("无尽模式")]
    public bool EndlessMode=false;
    [Tooltip("守护雅典娜")]
    public bool WacthQianMode;
    [Tooltip("闯关模式")]
    public bool MoveMapMode;

    #region 评分参数

    //0:固定模式，1：分数模式，2：综合模式，引导跳转评分界面后会有差异化解释。
    public int GradeType;

    public float star1;
    public float star2;
    public float star3;

    #region v2.3.0 之后的额外奖励关卡统一参数
    /// <summary>
    /// ChallengeTypeN holds a code that ChallengeTypeToName understands; ChallengeValueTypeN holds
    /// the code ChallengeValueString uses to format ChallengeValueN.
    /// </summary>
    public int ChallengeType1 = 0;
    public int ChallengeType2 = 0;
    public int ChallengeType3 = 0;

    //ChallengeValueType {1:正整数 2：百分比 3：枚举值 }
    public int ChallengeValueType1 = 0;
    public int ChallengeValueType2 = 0;
    public int ChallengeValueType3 = 0;

    public float ChallengeValue1 = 0;
    public float ChallengeValue2 = 0;
    public float ChallengeValue3 = 0;

    //任务2：mission2
    public int MissionValue2 = 0;
    public string MissionTarget2;
    //任务3：mission3
    public int MissionValue3 = 0;
    public string MissionTarget3;
    #endregion

    #endregion
    /// <summary>
    /// Maps a challenge code to a rule name. Code 10, 0 or below, and anything above 15 give
    /// "RuleNull".
    /// </summary>
    public static string ChallengeTypeToName(int type)
    {
        switch (type)
        {
            case 1:
                return "RuleLevelHealthLimit";
            case 2:
                return "RuleSamHealthLimit";
            case 3:
                return "RuleTowerBaseLimit";
            case 4:
                return "RuleEnergyDown";
            case 5:
                return "RuleTrapChargeDown";
            case 6:
                return "RuleTowerLimit";
            case 7:
                return "RuleTrapLimit";
            case 8:
                return "RuleEnemyHealthUp";
            case 9:
                return "RuleChallengeBoss";

            case 11:
                return "RuleAttackUp";
            case 12:
                return "RuleCoolDownUp";
            case 13:
                return "RuleEnergyUp";
            case 14:
                return "RuleTrapChargeUp";
            case 15:
                return "RuleEnemyHealthDown";


            default:
                return "RuleNull";

        }
    }
    //将显示的内容格式化，
    public static string ChallengeValueString(int valueType, float oriValue)
    {
        switch (valueType)
        {
            case 1:
                return oriValue.ToString();
            case 2:
                return oriValue.ToString("p0").Replace(" ", string.Empty);
            default:
                return oriValue.ToString();
        }
    }
    /// <summary>
    /// Builds a mission line from a localized template and one count. Index 0 uses the casual key
    /// with count 0, index 1 uses MaxRound, and indexes 2 and 3 use MissionValue2 and
    /// MissionValue3.
    /// </summary>
    public string GetMissionDescr(int missionIndex)
    {
        int missionCount = 0;
        string missionOriginal = string.Empty;
        switch (missionIndex)
        {
            case 0:
                missionOriginal = "Mission_Casual_Content0";
                break;
            case 1:
                // For LevelIndex 4, this gives the key "Mission_Lv4_Content0".
                missionOriginal = string.Format("Mission_Lv{0}_Content0", LevelIndex);
                missionCount = MaxRound;
                break;
            case 2:
                missionOriginal = string.Format("Mission_Lv{0}_Content1", LevelIndex);
                missionCount = MissionValue2;
                break;
            case 3:
                missionOriginal = string.Format("Mission_Lv{0}_Content2", LevelIndex);
                missionCount = MissionValue3;
                break;
        }
        // The count fills {0} in the localized template; a template without {0} comes back
        // unchanged.
        string result = string.Format(LTLocalization.GetText(missionOriginal), missionCount);
        return result;
    }


    #endregion


    #region Waypoint&Road
    /// <summary>
    /// Lists of point lists are stored through the Vector3List wrapper, since Unity cannot
    /// serialize nested lists directly.
    /// </summary>
    [SerializeField]
    public List<Vector3List> LeadingLine;

    [SerializeField]
    public List<Vector3List> EnemyLine;

    [SerializeField]
    public List<int> TimeLimit;

    #endregion

    #region endlessMode

    [SerializeField]
    public List<ItemName> awrdItemList;
    #endregion
}
