#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID 

public enum UMTrackToken
{
    /// <summary>
    /// 新手引导;
    /// </summary>
    Guide_Sign,

    /// <summary>
    /// 剩余的人口和ABC说话的代数
    /// </summary>
    Game_Process1,

    /// <summary>
    /// 剩余的1金钱，剩余的BOSS 剩余的人口
    /// </summary>
    Game_Process2,


    /// <summary>
    /// 购买点数
    /// </summary>
    Purchase_Buy,


    /// <summary>
    /// 商店购买了哪些物品
    /// </summary>
    Shop_Buy,

    /// <summary>
    /// 商店没有购买
    /// </summary>
    Shop_NoBuy,

    /// <summary>
    /// 商店某项物品使用情况
    /// </summary>
    Shop_Use,

    Shop_Use_New,

    Build_Use,

    /// <summary>
    /// 关键建造
    /// </summary>
    Build_Use_New,

    /// <summary>
    /// 塔的选择信息
    /// </summary>
    TowerSelection,
    /// <summary>
    /// 技能的选择信息
    /// </summary>
    SkillSelection,


    Promotions_Enter,
    Pomotions_Unlock,
    Pomotions_Skip,
}
#endif
