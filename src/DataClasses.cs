/*
 * Shared enumerations, two small data structs and callback delegate types for the game; nothing
 * here runs code. Unless a value is set, each enum member is one more than the one before,
 * starting at 0. Inserting a member therefore renumbers every later one and changes what any
 * stored or cast integer means. An unset enum field holds 0, and 0 names a member in every enum
 * here, so default(ControlType) is Drag, not Default. The delegates fix the signatures for tower,
 * trap, build, value, UI pointer and enemy-kill callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// Null is pinned to 0, so an AudioName field never assigned holds Null. Every later member counts
/// up from it: BGM_Main is 1, BGM_Bouns is 9 and CommonButton is 10. Blank lines between groups add
/// no gaps to that numbering.
/// </summary>
public enum AudioName
{
    Null = 0,

    BGM_Main,
    BGM_Comic,
    BGM_Guide,
    BGM_WorldMap,
    BGM_WorldMap2,
    BGM_Boss,
    BGM_NormalLevel,
    BGM_FightLevel,
    BGM_Bouns,

    CommonButton,
    ListButton,
    PurchaseButton,
    ToBattleButton,

    Main_Start,
    Main_Title,

    WorldMap_NewMap,
    Achi_GetAward,

    Shop_OpenBag,
    Shop_Buy,
    Shop_Enter,

    Samlab_Enter,
    Sam_MoveToBuild,
    Sam_Shoot,
    Sam_Shoot3,
    Sam_Hit,
    Sam_Hit3,

    BuildLearnWindow_Display0,
    BuildLearnWindow_Unlock,
    BuildLearnWindow_Select,
    BuildLearnWindow_Remove,

    UI_Common_Select,
    UI_Common_Apply,
    UI_Common_WindowOpen,
    UI_Common_ChildWindowOpen,
    UI_Common_FrameSlipInto,
    UI_Game_BuildIconClick,
    UI_Game_ShopItemClick,
    UI_Game_AchiTips,
    UI_Game_Challenge_Start,
    UI_Game_Challenge_End,
    UI_Game_MissionCompleted,
    UI_Game_ShopItemUse,
    UI_Game_ShopItemCantUse,
    UI_Game_ShopItemWindwButton,
    UI_Game_BossWarnning_Loop,
    UI_Game_BossWarnning_Over,

    TalkWindow_ContentCreating,
    TalkWindow_ContentCreatFinished,
    TalkWindow_Click,

    Victory_Open,
    Victory_ShowUnlock,
    Victory_ShowGift,
    Victory_StarFall,
    Victory_StarAppear,
    Victory_Ribbon,
    Victory_Loop,
    Victory_Lose,
    Defeat_Open,
    Defeat_Loop,

    Level1_OpenDoor,
    Level1_CloseDoor,
    Level1_OperateTreasureBox,
    Level2_Curtain,
    Level2_Medicine,
    Level3_AnimalFootstep,
    Level3_AnimalFlash,
    Level3_TreeDown,
    Level3_TreeShake1,
    Level3_TreeShake2,
    Level3_ValveDown,
    Level3_Stone,
    Level4_charge,
    Level4_HouseSmallBomb,
    Level4_HouseBroken,
    Level4_Car_Shoot,
    Level4_PastCar_Shake,
    Level5_MoveStatue,
    Level5_CoffinOpen,
    Level5_Tombstone,
    Level6_GetPack,
    Level6_MonkeyAttack,
    Level6_CaveDisplay,
    Level6_Owl,
    Level7_Gasoline_Fire,
    Level7_GetEnergy,
    Level7_Trashcan_Shake,
    Level8_Megalith_Hit,
    Level8_Megalith_Push,
    Level8_Megalith_RockA,
    Level8_Megalith_RockB,
    Level8_Rune0,
    Level8_Rune1,
    Level8_Rune2,
    Level8_Rune3,
    Level8_RuneFinish,
    Level8_WindLoop,
    Level9_Car_Arrive,
    Level9_Car_Leave,
    Level9_VendingMachine,

    Sam_finish,
    Sam_build,
    Sam_buildSell,
    SamBeHit,
    Footsteps,
    freeze,
    GetEnegry,
    OpenTreasureBox,
    OpenFakeTreasureBox,
    Level1_QianDisplay,
    Resurgence_QianEffect,
    Resurgence_Second,
    EnemyArrive,
    Common_GhostDead,
    Common_ChickDead,


    lasergun_shoot,
    frozenlasergun_shoot,
    spectredetector_search,
    spectredetector_found,
    highshotlasergun_hit,
    highshotlasergun_shoot,
    Build_SuperLaserGun_Shoot,
    Build_VirusShooter_hit,
    Build_Virusshooter_shoot,
    Build_FrostCreater_Shoot,
    Build_FrostCreater_Hit,
    Build_HeavyLaser_Shoot,
    Build_ShockNova_Shoot,
    Build_ShockNova_Hit,
    caltrops_hit,
    chomper_bite,
    Build_Firehot_Blowing,
    Build_Firehot_Burning,
    Build_Jack_Bomb,
    Build_Jack_Pop,
    Build_Perfume_Boom,
    Build_Perfume_Gas,
    Build_superspring_transfer,
    superboard_being_hit,
    superboard_boom,
    superboard_destroy,
    Build_Teddy_Boom,
    Build_Teddy_TimeCount,
    ShopItem_GreenBean,
    ShopItem_PowerfulBeanBegin,
    ShopItem_PowerfulBeanLoop,
    ShopItem_PowerfulBeanEnd,
    ShopItem_PowerfulBean_Click,
    ShopItem_TheFrostFalls,
    ShopItem_FindItem_Display,
    ShopItem_FindItem_Move,
    ShopItem_FindItem_Arrive,
    Common_Gold,
    Common_Diamond,
    SkillAHit,
    SkillAShoot,
    SkillCShoot,
    SkillCHit,
    SkillDBegin,
    SkillDLoop,
    SkillEShoot,
    SkillEHit,
    SkillGHit,
    SkillGShoot,
    SkillHShoot,
    SkillHHit,
    SkillHBomb,
    Enemy_Werewolf_Shouting,
    Enemy_Werewolf_Shoke,
    Enemy_Dracula_Wave_Cast,
    Enemy_Dracula_Wave_Hit,
    Enemy_Dracula_BloodLine_Transfer,
    Enemy_Dracula_BloodLine_Cast,
    Enemy_Dracula_BloodLine_Loop,
    Enemy_Dracula_BloodLine_End,
    Enemy_King_BlackCrystal_Cast,
    Enemy_King_BlackCrystal_Appear,
    Enemy_King_BlackCrystal_Break,
    Enemy_King_BlackCrystal_Ignite,
    Enemy_King_BlackArea_Hit,
    Enemy_King_Danmaku_Cast,
    Enemy_King_Danmaku_Loop,
    Enemy_King_Danmaku_End,
    Enemy_King_Danmaku_Create,
    Enemy_King_Danmaku_Hit,
}

/// <summary>
/// Default is -1 while Drag gets 0 and Click 1. A field never assigned therefore reads as Drag
/// rather than Default, and code wanting Default has to set it.
/// </summary>
public enum ControlType
{
    Default = -1,
    Drag,
    Click,
}

/// <summary>
/// Fire1 has five members and Fire2 and Fire3 three each, so group starts are not evenly spaced:
/// Fire1Down is 0, Fire2Down 5 and Fire3Down 8. Within each group Down, Up and Press stay 0, 1 and
/// 2 apart.
/// </summary>
public enum InputType
{
    Fire1Down,
    Fire1Up,
    Fire1Press,
    Fire1Holded,
    Fire1HoldUp,
    Fire2Down,
    Fire2Up,
    Fire2Press,
    Fire3Down,
    Fire3Up,
    Fire3Press,
    Mouse,
    HorizontalDown,
    HorizontalUp,
    HorizontalPress,
    VerticalDown,
    VerticalUp,
    VerticalPress,
    SpaceDown,
    SpaceUp,
    SpacePress,
    EscDown,
    EscUp,
    EscPress,
}

/// <summary>
/// As in ControlType, Default is -1 and Auto is pinned to 0, so an unset field reads as Auto; Not
/// follows as 1.
/// </summary>
public enum CameraType
{
    Default = -1,
    Auto = 0,
    Not , 
}

/// <summary>
/// Members start at 0 with GuidanceOver and go up by one each; the blank lines only group them and
/// leave the numbering unbroken.
/// </summary>
public enum  MsgName
{
    GuidanceOver,
    SamResurrection,
    BuildEnergyPay,
    EndlessOperationFinish,
    SkillOver,
    ClearBuildSelect,
    BuildBoken,
    Dismantle,
    BroadcastBuildAtkBuff,
    WeaponSkillButtonClick,
    WeaponSkillCoolDown,
    SellButtonClick,

    UseShopItem,
    CancelBuild,
    UnAllowedClick,
    AllowedClick,
    ResurgenceTips,
    CarClick,
    EnergyChange,
    ChargeChange,
    TowerOverload,
    EnergyMachineOverload,
    EnterShowMode,

    UnlockItme,//解锁物品
    TalkWindowClick,
    RuneTrigger,
    EnemyDead,
    EnemyReached,
    CreatChick,
    MummyDead,
    BuyShopItem,
    DismantleValue,
    OneButtonClick,
    SamLabMoveComplete,
    ShopItemConsumption,
    DisplayPlayerHealth,
    StoneDead,

    BuildIconClick,
    DisplayBuildIconInfo,
    DisplayShopIconInfo,
    CloseSettingPanel,
    BossCommingTips,
    BossBeKill,
    DisplayTips,

    GamePause,
    FirstEnemyTips,
    GetBuildPrefab,
    Skip,
    RoundBegin,
    RoundOver,
    TimerTest,

    UseForPlayerPay,

    GetIapInfoOK,
    GetIapInfoFailed,
    PurchaseFailed,
    PurchaseOK,
    LeaveForPurchase,
    StagePayed,
    StagePayFinish,

    GetInventoryOK,
    GetInventoryFailed,

    HasVideoResult,
    VideoWatchCompleted,

    HasFollowResult,
    FollowCompleted,

    GetOnlineParamOK,
    GetOnlineParamFailed,

    Test,

    SaveDataFileReadOver,

    EnterInteractionObj,
    ExitInteractionObj,

    Guidance1,
    GuidanceRoundOver,

    LeaveFireArea,
    GuidanceBuildFinfish,

    CanNotSellTower,
    UpTower,
    CloseFireArea,

    FirstCharge,

    GetGreenBean,
    FirstSkillTips,
    SpecialEnemyEnter,
    SpecialEnemyLeave,

    DisplayGiftPurchase,
    WerewolfShock,

    ExitGame,
    InfoTipsOpend,

    UploadDataFinish,
    DownloadDataFinish,
    DeleteDataFinish,
}

public enum HeroInfomationType
{
    Level, Gold, EXP, MaxScore, MaxWave,
    Dlog,
}

public enum TipsType
{
    Achievement,
    TreasureBox,
    MissionComplete,
    OnlyString,
}

public enum InteractionTipsType
{
    Talk,
    Trigger, 
    Count, 
    Hold,
    Health,
    Cost,
    Cave,
    CoolDown
}

/// <summary>
/// Ready is 0, so a BuildState that was never assigned reads as Ready.
/// </summary>
public enum BuildState
{
    Ready, Broken, Running, Freeze,Pause
}

/// <summary>
/// Idle is 0, so an unset CharacterState reads as Idle; HardCodeSkill, the last member, is 12.
/// </summary>
public enum CharacterState
{
    Idle,
    Moving,
    Attacking,
    Operating,
    Dazed,
    Dead,
    Reached,
    Uncontrol,
    RunAway,
    Skill,
    Fighting,
    FightMoving,
    HardCodeSkill,
}

/// <summary>
/// The five gun members take 0 to 4, so GreenBean is 5 here but 0 in ShopItemType, and
/// DoubleRevenue (10) has no ShopItemType counterpart.
/// </summary>
public enum SkillType
{
    NormalGun,
    FireGun,
    IceGun,
    ThunderGun,
    WindGun,

    GreenBean,
    TheSandsOfTime,
    PowerfulBean,
    BashTime,
    TheFrostFalls,
    DoubleRevenue,
}

public enum GameModeType
{
    MainMissonMode,
    DeputyMissionMode,
    EndlessMode,
}

public enum GameOverType
{
    EnemyFinfish,
    BossBeKill,
    DeputyMissionOut,
    Cheat,
    SamIsDead
}

/// <summary>
/// Some names here, such as Kaboom and FreezeTheGhost, also appear in AchievementName with
/// different numbers. The two enums are separate types with no link declared between them.
/// </summary>
public enum MonitorDataEventType
{
    UseShopItem ,
    PlayerResurgenceCount, //玩家复活次数  一局清0
    EnemyReachedCount, //怪物通过次数 一局清0
    UseWeaponSkill ,
    GameBegin ,
    RoundStart ,
    KillBoss ,
    MissionZero ,
    MissionFirst,
    MissionSecond, 
    MissionEnergy,
    FindEasterEgg,
    FindShopItem,
    DefeatThief,
    GetTreasureBoxOnMission,
    Kaboom ,

    SuperBomberEvent, //八级成就

    CheckEnergyValue, //回复能源成就检测
    UseMissionBuild ,

    MasterFight,
    GetTreasureBox ,

    UseAchiBuild ,
    KillEnemy,

    HeroAppeared ,

    DefeatDracula ,

    DefeatKing ,

    DefeatWerewolf,

    FindMrWang ,

    LockStockAndTwoSmokingBarrels ,

    TheThreeMage ,

    GoodFriendsOfHumanBeings ,

    TheKingOfJungle ,

    DrunkardWineBox ,

    PathToTheBlockade ,

    WhoIsNaughty ,

    DannyPhantom ,

    SpecterStop ,

    BestPartner ,

    PerfectCustomsClearance ,

    TowerSpecialist ,

    ICanSeeYou ,

    WatchYourStep ,

    TeedyBear ,

    ThePerfumeIsToxic ,

    LookOutJack ,

    WecomeHome ,

    Arsonist ,

    MakeAHeartyMeal ,

    TheStrongScarecrow ,

    PlayTheMud ,

    TableTennis ,

    FantomKiller ,

    KeepAwayFromMe ,

    FreezeTheGhost ,

    Magician ,

    Pandemic ,

    Gale ,

    TheIceStorm ,

    Thunderstorm ,
    Fierce ,
    Meteors ,
    Immortal ,
    Defeat ,
    Victory ,
    
}

public enum BuildDataType
{
    BuildTime ,
    Cost ,
    Damage ,
    Health ,
    Gold ,
    Diamond ,
    Rarity,
    Type,
    SpecialDiamond,
    Description,
    DamageGrade,
    AttackSpeedGrade,
    RangeGrade,
}

/// <summary>
/// Each group runs 1 to 3, so ContentN is N-1, MissionValueN is N+2, MissionTargetN is N+5 and
/// AwardTypeN is N+8; for example MissionTarget2 is 7. AwardType1 to AwardType3 here are
/// MissionDataType members and are unrelated to the AwardType enum.
/// </summary>
public enum MissionDataType
{
    Content1,
    Content2,
    Content3,
    MissionValue1,
    MissionValue2,
    MissionValue3,
    MissionTarget1,
    MissionTarget2,
    MissionTarget3,
    AwardType1,
    AwardType2,
    AwardType3,
}

public enum ShopItemDataType
{
    Describe, 
    Cost,
    Other,
    Tips,
    Duration,
    CoolDown,
    Coin,
    Interval
}

/// <summary>
/// Null here is 3, not 0, so an unset SkillPointerType reads as Arrow, not Null.
/// </summary>
public enum SkillPointerType
{
    Arrow , Halo ,
    Press, Null,
    ArrowInfinity,
    Click,
    Arrow2,
}

/// <summary>
/// Null is 0, Half 1, Normal 2 and Doubke 3. Values climb in declared order, so comparing members
/// with &lt; or &gt; follows that order, for example Half &lt; Doubke.
/// </summary>
public enum SpecialStatusLevel
{
    Null = 0,
    Half,
    Normal,
    Doubke,
}

public enum TrackToken
{
    LevelStart,
    LevelEnd ,
    LevelFail,
}

/// <summary>
/// easy is 0, so a GameDifficulty never assigned reads as easy.
/// </summary>
public enum GameDifficulty
{
    easy,
    normal,
    challenge
}

public enum SaveDataType
{
    SamLab,
    Shop,
    WorldMap,
    HeroInfomation,
    WeaponLevel
}

public enum SkipEvent
{
    Guidance,
    Valve,
    HouseA,
    Tombstone,
    Coffin,
    Cave,
}

/// <summary>
/// Stone2 comes last, after KingTalk, rather than next to Stone, so its value does not follow
/// Stone's.
/// </summary>
public enum EasterEggName
{
    FirstGreenBean,
    Animal, 
    Stone, 
    Valve,
    Tree,
    Key,
    Curtain05, 
    Tombstone,
    SomeBodyA,
    Coffin,
    Fire, 
    Cabinet ,
    Medicine ,
    HouseA ,
    PastMotorcar ,
    Pack1 ,
    MowA ,
    MowB ,
    Peak ,
    FakerTreasureBoxA ,
    FakerTreasureBoxB ,
    Rune ,
    Cave ,
    MegalithA ,
    MegalithB ,
    SomeBodyB ,
    Television ,
    VendingMachine ,
    Trashcan ,
    Gasoline ,
    Car ,
    NitrogenCanister,
    Solomon,
    AchievementTips,
    Monkey,
    Timer,
    HealthGuidance,
    GuideLine,
    HeroGuide,
    SamlabGuide,
    OwlGuide,
    TotemGuide,
    GuidanceResurgence,

    WerewolfTalk,
    DraculaTalk,
    KingTalk,
    Stone2
}

/// <summary>
/// GreenBean to TheFrostFalls share names with SkillType but are 0 to 4 here and 5 to 9 there.
/// Converting through the name, as with Enum.Parse, keeps the match; casting through the number
/// does not.
/// </summary>
public enum ShopItemType
{
    GreenBean,
    TheSandsOfTime,
    PowerfulBean,
    BashTime,
    TheFrostFalls,
    Pnvu
}

/// <summary>
/// Build0 to Build6 are 0 to 6, Skill0 is 7 and Skill1 is 8. The named towers and traps follow from
/// AlphaLaserGun (9), and SkillA to SkillH close the list as 27 to 34.
/// </summary>
public enum ItemName
{
    Build0 ,
    Build1,
    Build2,
    Build3,
    Build4,
    Build5,
    Build6,

    Skill0,
    Skill1,
    AlphaLaserGun,
    FreezeLaser,
    HeavyLaser,
    Highshot,
    SuperLaserGun,
    VirusShooter,
    ShockNovaMachine,
    FrostCreater,
    GhostRadar,
    SuperMotorfan,
    Caltrops,
    CorpseFlower,
    FireHot,
    Jack,
    Perfume,
    Portal,
    ScarecrowI,
    Teddy,
    SkillA,
    SkillB,
    SkillC,
    SkillD,
    SkillE,
    SkillF,
    SkillG,
    SkillH,
}

public enum RandomMoveCoordinates
{
    None,XY,XZ,YZ,XYZ
}


public enum ItemWindowType
{
    True, Unlock, Selection,UnControl
}

public enum SelectionType
{
    Selection,
    CanUse,
    Normal,
}

/// <summary>
/// Being a struct, it is copied on assignment, so changing the counts on a copy leaves the original
/// as it was. In a default value the numbers are 0 and p is null.
/// </summary>
public struct GiftPurchaseData
{
    public float Price;
    public string  p;
    public int count1;
    public int count2;
    public int count3;
}

/// <summary>
/// Star1 to Star12 are consecutive (19 to 30), as are Challenge1 to Challenge12 (31 to 42). So
/// Star1 + (n - 1) is Starn and Challenge1 + (n - 1) is Challengen for n from 1 to 12.
/// </summary>
public enum TrackKey
{
    MaxStage ,
    MaxWave , 
    CurrGold ,
    CurrGB ,
    CurrFF ,
    CurrPB ,
    TotalGold ,
    TotalGB ,
    TotalFF,
    TotalPB ,
    ShopItemType,
    PurchaseType ,
    StageInGame ,
    RoundInGame ,
    IsChallenge , 
    TotalTime,


    TotalPurchase,
    Price ,
    Code,

    Star1,
    Star2,
    Star3,
    Star4,
    Star5,
    Star6,
    Star7,
    Star8,
    Star9,
    Star10,
    Star11,
    Star12,

    Challenge1,
    Challenge2,
    Challenge3,
    Challenge4,
    Challenge5,
    Challenge6,
    Challenge7,
    Challenge8,
    Challenge9,
    Challenge10,
    Challenge11,
    Challenge12,

}

public enum MissionDescibleData
{
    MissionName ,
    MissionDescribe,
    SceneName ,
    SceneImageName,
    AwardName,
    UnlockConsume
}

/// <summary>
/// SelectionBuild and SelectionSkill are 0 and 1, the four item members follow as 2 to 5, and
/// RoleSkill is 6.
/// </summary>
public enum LabType
{
    SelectionBuild ,SelectionSkill ,
    TowerItem ,TrapItem ,EnergyItem ,WeaponItem,
    RoleSkill,
}

/// <summary>
/// Numeric values do not follow level order: Level11 is 19, Level0 is 24 and Level12 is 27, so
/// adding 1 to Level11 gives Level99, not Level12. Null is 25 here, not 0, so an unset SceneName
/// reads as WorldMap.
/// </summary>
public enum SceneName
{
    WorldMap,
    Shop,
    TreasureBoxScene,
    LoadingScene,
    Main,
    Hero,
    Achievement,
    SamLab,
    Specters ,
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8,
    Level9,
    Level10,
    Level11,
    Level99,
    ComicOfBegin,
    ComicOfEnd,
    test,
    Level0,
    Null,
    WorldMap2,
    Level12,
    Level13,
    Level14,
    Level15,
    Level16,
    Level17,
    Level18,
    Level19,
    Level20,
    Level21,
    Level22

}


/// <summary>
/// Gold is pinned to 0, so an unset AwardType reads as Gold; EXP is 1 and ShopItem 2.
/// </summary>
public enum AwardType
{
    Gold = 0,
    EXP,
    ShopItem,
}

public enum AwardTokiType
{
    LevelCompleted = 0,
    MissionCompleted,
    TreasureBox,
    DefeatThief,
}

/// <summary>
/// Null is 0, so an unset StoryType reads as Null; Guidance, the last member, is 4.
/// </summary>
public enum StoryType
{
    Null= 0,
    EnterLevel,
    ClickLevel,
    FinishLevel,
    Guidance
}

/// <summary>
/// The Gold and Diamond groups each list percent, max and min in that order, taking 0 to 2 and 3 to
/// 5. Tag is 6 and the skill pairs follow, so SkillNameN is 7+2N and SkillDetailN is 8+2N for N
/// from 0 to 2; for example SkillDetail2 is 12.
/// </summary>
public enum EnemyDataType
{
    GoldPercent,
    GoldMaxValue,
    GoldMinValue,
    DiamondPercent,
    DiamondMaxValue,
    DiamondMinValue,
    Tag,
    SkillName0,
    SkillDetail0,
    SkillName1,
    SkillDetail1,
    SkillName2,
    SkillDetail2,

    DamageGrade,
    SpeedGrade,
    HealthGrade,
}

public enum PurchaseType
{
    coin99,
    coin399,
    coin1999,
    ReinforceShopItem,
    StagePay,
    Gift,
    ResugrenceForNormal,
    ResugrenceForFight,
}

public enum UMTrackToken
{
    Game_Process1,
    Game_Process2,
    Shop_NoBuy,
    Shop_Buy,
    Shop_Use_New,
    Build_Use_New,
    Purchase_Buy,

    Guide_Sign,

    WorldMap_Video,

    PromotionGift ,
    PromotionDoubleVideo ,
    PromotionShopitemInFight,
    PromotionResurrection,
    PromotionFirstStageTips,

    PromotionStagePayPanel,
    PromotionStagePayFormGold ,

    TowerSelection  ,
    SkillSelection ,
}

public delegate void OnReached();

/// <summary>
/// A multicast instance calls each added method in turn, passing the same TowerControl to all of
/// them.
/// </summary>
public delegate void TowerControllerOperation(TowerControl tc);

public delegate void TrapControllerOperation(TrapControl tr);

public enum BulletType
{
    Laser,  Bullet ,  Special
}

/// <summary>
/// Left is pinned to 0, so the directions are Left 0, Right 1, Up 2 and Down 3, and an unset field
/// reads as Left.
/// </summary>
public enum UIMoveDirection
{
    Left = 0, 
    Right,
    Up ,
    Down 
}

/// <summary>
/// [System.Serializable] lets Unity serialize the struct when it is a field of a serialized object.
/// Being a struct, it is copied on assignment, and its ints start at 0.
/// </summary>
[System.Serializable]
public struct SignInAward
{
    public int day;
    public int type1;
    public int award1;
    public int type2;
    public int award2;
}

/// <summary>
/// Numbered in declared order from Payer (0) to FaceBookFollow (20); the notes beside members do
/// not affect the numbering.
/// </summary>
public enum PromotionData
{
    Payer, //1代表付过钱的玩家  2 代表拨打服务热线
    StageOpenIndex, //是否达到解锁后面关卡条件
    StageOpenCount,//解锁后面关卡剩余次数
    LoseGiftCount, //检测输掉多少次会弹送Gift按钮，一般为3
    TimeToOpenGift, //多长时间可以弹送Gift按钮
    FirstGiftOnLv2, //是否进去游戏看到送Gift
    StageOpenTotal, //解锁后面关卡总次数
    PayForStage,//是否购买过该关卡
    FirstTipsOnLv4,//是否弹了过开局操作tips
    TotalGold,//扣款规则现金总额
    RefuseToPay, //拒绝付款
    Gat, //今日数据分析得到的免费金币和钻石
    FirstEnterGame,//首次进入游戏
    RententionSendValue, //送的资源
    VideoWatchCount,//视频播放次数 每次用2  购买道具弹视频再用1
    VideoSendValue, //送的视频资源
    LoginForCount, //登陆次数 每天登陆1次前面加1
    IsGraded,     //在本次游戏过程中是否弹过难度面板
    SignInIndex,  //最大进度
    SignInGot,    //是否兑换了
    FaceBookFollow, //facebook关注
}

/// <summary>
/// Global is the only member and is 0, so default(QMsgChannel) is Global.
/// </summary>
public enum QMsgChannel
{
    Global,
}

public enum OnlineParam
{
    UnlockWork,
    PurchaseResurgence,
    AutoGradePanel,
    EnemyHealth
}

/// <summary>
/// In, Out and InOut are 0 to 2, and the collision variants follow as 3 to 6.
/// </summary>
public enum FadeInOutStatus
{
    In , 
    Out , 
    InOut ,
    In_OutAfterCollision ,
    InAfterCollision ,
    OutAfterCollision ,
    InOutAfterCollision ,
}

/// <summary>
/// Achievements. Members are matched by name (JsonData/AchievementContent "Name", the attribute
/// names of the saved achievement data and the rows of the achievement list), never by value.
/// </summary>
public enum AchievementName
{
    /// <summary>
    /// Because matching is by name, renaming a member breaks it, while reordering members changes
    /// only their numbers.
    /// </summary>
    StageMaster1,
    StageMaster2,
    StageMaster3,
    StageMaster4,
    StageMaster5,
    StageMaster6,
    StageMaster7,
    StageMaster8,
    StageMaster9,
    StageMaster10,
    StageMaster11,
    StageMaster12,
    StageMaster13,
    StageMaster14,
    ChallengeMaster1,
    ChallengeMaster2,
    ChallengeMaster3,
    ChallengeMaster4,
    ChallengeMaster5,
    ChallengeMaster6,
    ChallengeMaster7,
    ChallengeMaster8,
    ChallengeMaster9,
    ChallengeMaster10,
    ChallengeMaster11,
    ChallengeMaster12,
    ChallengeMaster13,
    ChallengeMaster14,
    CasualMaster1,
    CasualMaster2,
    CasualMaster3,
    CasualMaster4,
    CasualMaster5,
    CasualMaster6,
    CasualMaster7,
    CasualMaster8,
    CasualMaster9,
    CasualMaster10,
    CasualMaster11,
    CasualMaster12,
    CasualMaster13,
    CasualMaster14,
    ChestStage1,
    ChestStage2,
    ChestStage3,
    ChestStage5,
    ChestStage6,
    ChestStage8,
    ChestStage14,
    ChestStage15,
    ThiefStage4,
    ThiefStage7,
    ThiefStage9,
    ThiefStage12,
    ScarecrowStage6,
    ScarecrowStage14,
    SoEasy1,
    SoEasy2,
    SoEasy13,
    AlcoholicsBottles,
    AllDone,
    BeCarefulWithJack,
    BeatDracula,
    BeatTheKingOfGhosts,
    CollectGarbage,
    FreezeTheGhost,
    FullFirepower,
    HumansGoodFriends,
    Kaboom,
    PathBlocking,
    PoisonousPerfume,
    SuperBomber,
    SuperPerfume,
    Surprise,
    SweepTheGrave,
    TakeYouHome,
    Ted,
    TedParty,
    TedPartyAgain,
    TheBestPartner,
    TheHeroAppear,
    TheKingofTreasureHunter,
    TheStrongScarecrow,
    TurretExpert,
    Ubiquity,
    WhoIsTheTroubleMaker,
    Yummi,
}

/// <summary>
/// Armour of a Combat, from none to high: each step takes more off the damage taken, and armour
/// debuffs shift it by whole steps within 0..3 (Combat.AddArmorDebuff).
/// </summary>
public enum ArmorValueType
{
    /// <summary>
    /// None is 0 and Hight is 3, the two ends of that 0 to 3 range.
    /// </summary>
    None,
    Low,
    Medium,
    Hight,
}

/// <summary>
/// The full namespace is written because the file imports only System and UnityEngine, not
/// UnityEngine.EventSystems.
/// </summary>
public delegate void ActionUI(UnityEngine.EventSystems.PointerEventData eventData);
public delegate void ActionBuild(string buildName);
public delegate void ActionValue(int value);
/// <summary>
/// Callers may pass any number of extra trailing arguments, and a call written without extras gives
/// an empty paramsList.
/// </summary>
public delegate void ActionKillEnemy(GameObject killer, GameObject beKiller, params object[] paramsList);
/// <summary>
/// If several methods are combined into one instance, invoking it returns only the GameObject from
/// the last one called.
/// </summary>
public delegate GameObject ActionGo();
public delegate void ActionGoInt(GameObject go, int value);
