/*
 * Runs one level scene from load to result. Awake turns the scene name into a zero-based level
 * index, and Start loads settings and launches LMInit, which wires up the player, build, skill,
 * mission and UI parts, applies challenge modifiers and starts one of three round coroutines:
 * normal, move-map or endless. Each round coroutine reads one round of enemy configs, spawns each
 * enemy on its path when its time arrives, and starts the next round once the shared Enemies list
 * is empty again. Global messages for enemy death, enemy arrival, building and dismantling change
 * energy, charge, health and rewards. Running out of health, a boss kill or running out of round
 * data leads to SummarizeAction, which saves progress and shows a result panel; LeaveSceneLoad
 * fades the screen in before the next scene is activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;

/// <summary>
/// 关卡管理器
/// </summary>
public class LevelManager : MonoBehaviour, IMsgReceiver, IMsgSender {

    #region filed and propery
    /// <summary>
    /// 单例实体
    /// </summary>
    public static LevelManager instance;

    #region setting

    /// <summary>
    /// 守卫模式
    /// </summary>
    public bool IsFightLevel;
    /// <summary>
    /// While this is true, EndlessGameBegin and YieldPurchaseResurgence wait, OnRoundBegin sends no
    /// RoundBegin message, and MainModeSummarizeAction takes the guidance ending when the level
    /// index is -1.
    /// </summary>
    [HideInInspector]
    public bool IsGuidance;
    /// <summary>
    /// LMInit overwrites this with the scene data's EndlessMode value, so the Inspector value never
    /// reaches play.
    /// </summary>
    [Tooltip("无尽模式")]
    public bool isEndleddMode;

    /// <summary>
    /// 挑战模式
    /// </summary>
    [HideInInspector]
    public bool IsChallengeMode;

    /// <summary>
    /// 是否有Boss的挑战模式，即即使特定关卡，如果没有挑战模式，其的BOSSBUFF标志设置为false
    /// </summary>
    [HideInInspector]
    public bool BossBuff;
    /// <summary>
    /// Both are read from the endless data in EndlessGameBegin. Rounds up to stage2 use their own
    /// config, and later rounds cycle through a band of configs computed from stage1, so
    /// EndlessRoundManager needs stage1 to be above 1.
    /// </summary>
    protected int stage1;
    protected int stage2;

    #endregion setting

    #region each round calc and generate

    /// <summary>
    /// 进入关卡的开始时刻
    /// </summary>
    protected float beginTime;
    /// <summary>
    /// 当前场景数据
    /// </summary>
    protected SceneDataHolder currSceneDataHolder;

    /// <summary>
    /// Loaded lazily in EndlessGameBegin. EndlessRoundManager, GetCurrEndlessConfig and
    /// newEnemyForEndless all read it, so it must be loaded before any of them runs.
    /// </summary>
    protected EndlessLvDataHolder endlessLvDataHolder;
    /// <summary>
    /// 实际行进路径
    /// </summary>
    protected List<List<Vector3>> pathList;
    /// <summary>
    /// 引导路径
    /// </summary>
    protected List<List<Vector3>> drawPathList;
    /// <summary>
    /// 怪物出生点列表
    /// </summary>
    protected List<Vector3> pointList;

    /// <summary>
    /// 敌人实体列表
    /// </summary>
    protected List<GameObject> enemies;

    /// <summary>
    /// 敌人创建数据
    /// </summary>
    protected List<EnemyConfig> configs;

    /// <summary>
    /// 回合个数
    /// </summary>
    [SerializeField]
    public int normalRoundsNumber;
    /// <summary>
    /// 能量值
    /// </summary>
    [SerializeField]
    protected int energyValue;
    /// <summary>
    /// 血量值
    /// </summary>
    [SerializeField]
    protected int healthValue;
    /// <summary>
    /// 最大血量值
    /// </summary>
    protected int oriHealthValue;
    /// <summary>
    /// 预计值(记录各种卡片的数值(炸弹,雷达,回血))
    /// </summary>
    [SerializeField]
    public Dictionary<ItemName, int> ChargeDict;
    /// <summary>
    /// Dict中的Key,用于设置Dict中某个特定Key
    /// </summary>
    protected List<ItemName> chargeKeyList;
    #endregion each round calc and generate

    #region Obj and component

    /// <summary>
    /// 画布Canvas
    /// </summary>
    public Transform canvas;
    /// <summary>
    /// 敌人父物体
    /// </summary>
    protected Transform enemiesParent;
    /// <summary>
    /// 怪物血条
    /// </summary>
    protected Transform bloodParent;
    /// <summary>
    /// 敌方血条
    /// </summary>
    protected GameObject bloodPrefab;
    /// <summary>
    /// 角色脚本
    /// </summary>
    protected PlayerControl SamScr;
    /// <summary>
    /// 守护者脚本
    /// </summary>
    protected GameObject SamGo;
    /// <summary>
    /// 角色战斗脚本
    /// </summary>
    protected Combat samCom;
    /// <summary>
    /// 护卫前进Obj
    /// </summary>
    protected GameObject FightQianGo;
    /// <summary>
    /// 护卫前进战斗脚本
    /// </summary>
    protected Combat FightQianCom;

    /// <summary>
    /// 展示模块
    /// </summary>
    protected ShowMode showModeComponent;
    /// <summary>
    /// 任务模块
    /// </summary>
    protected Mission missionComponent;
    /// <summary>
    /// 主相机
    /// </summary>
    protected Camera mainCam;

    #endregion Obj and component

    #region gameplay data

    /// <summary>
    /// 当前关卡
    /// </summary>
    protected int currLevel;
    /// <summary>
    /// 当前回合数
    /// </summary>
    protected int currRoundNumber;

    /// <summary>
    /// 回合数
    /// </summary>
    public int CurrRoundNumber
    {
        // Clamps the reported round to the configured maximum, so the UI and challenge code never
        // see a round above normalRoundsNumber, even after the backing counter has been
        // incremented past it.
        get
        {
            if (currRoundNumber > normalRoundsNumber)
            {
                return normalRoundsNumber;
            }
            return currRoundNumber;
        }
        // Zero and negative values are ignored, so the counter can only be set to a real round.
        // The round coroutines increment currRoundNumber directly and bypass this check.
        set
        {
            if (value > 0)
            {
                currRoundNumber = value;
            }
        }
    }
    /// <summary>
    /// 回合总时间
    /// </summary>
    protected float totalTime;
    /// <summary>
    /// 计数器计时
    /// </summary>
    protected float currTimeLimit;
    /// <summary>
    /// 伴随时间奖励损失过的时间
    /// </summary>
    protected int lessTimeWhenGrade;
    /// <summary>
    /// 本关解锁的道具
    /// </summary>
    protected List<ItemName> unlockItemList;
    /// <summary>
    /// 本关解锁的技能
    /// </summary>
    protected List<SkillDescrConfig> unlockSkillConfigList;
    protected int getDiamond;
    /// <summary>
    /// Experience earned this level. OnEnemyDead adds to it, a Cheat ending overwrites it with 200,
    /// and the summary coroutines save and display it.
    /// </summary>
    public int getEXP;
    /// <summary>
    /// Gold earned this level. OnEnemyDead adds to it, it is halved in one difficulty, a win adds
    /// the scene's award gold to it, and it is saved on summary.
    /// </summary>
    protected int getGold;
    /// <summary>
    /// Score earned this level. OnEnemyDead adds to it, and in endless mode each finished round
    /// adds its roundScore. SummarizeLevelWithEndless saves it as MaxScore.
    /// </summary>
    protected int getScore;
    /// <summary>
    /// Set by challenge type 12 and passed to the skill module at init and to
    /// SetHeroInfoOnRoundOver on each round change.
    /// </summary>
    protected bool ChallengeCoolDown;
    /// <summary>
    /// A cache of the saved enemy-meet table, loaded on first use by CheckIsFirstMeetEnemy.
    /// </summary>
    protected Dictionary<string, string> enemyMeetData;
    /// <summary>
    /// A cache of prefabs by Resources path. GetPrefabOnStart replaces it with a new dictionary,
    /// and GetEnemyPrefab may store null entries for paths that failed to load.
    /// </summary>
    protected Dictionary<string, GameObject> prefabDict;
    protected ApplicationOutPanel appOutPanel;
    /// <summary>
    /// Created on first use in YieldPurchaseResurgence and reused on later deaths.
    /// </summary>
    protected PurchaseResugrencePanel ResugrencePanel;
    /// <summary>
    /// Holds the game-over type while the resurrection panel is open, so NoPayToResurgence can
    /// finish with the same type.
    /// </summary>
    protected int currOverType;
    [HideInInspector]
    protected bool leaveForPurchase;
    /// <summary>
    /// Copied from MonitorData in LMInit. MainModeSummarizeAction throws unless it is
    /// MainMissonMode.
    /// </summary>
    protected GameModeType gameMode;
    /// <summary>
    /// The single game-over entry point. LMInit sets it to MainModeSummarizeAction, and the health,
    /// boss and round-end paths all call it with a GameOverType cast to int.
    /// </summary>
    public Action<int> SummarizeAction;
    /// <summary>
    /// The running TimeToFaile coroutine, or null. Each round manager starts at most one, and it is
    /// stopped when a new round starts or a resurrection is paid for.
    /// </summary>
    protected Coroutine FailedCor;
    /// <summary>
    /// Stays true until UseShopItem runs. MainModeSummarizeAction passes it to SummarizeLevel as
    /// isFightMaster.
    /// </summary>
    protected bool NoUseShopitem = true;
    protected bool NoUsePurchaseForRuse = true;
    /// <summary>
    /// Negative values clamp to 0, so after enough damage health reads 0 rather than below it, and
    /// the "&lt;= 0" checks catch it.
    /// </summary>
    public int HealthValue
    {
        get
        {
            return healthValue;
        }
        set
        {
            if (value < 0)
            {
                healthValue = 0;
            }
            else
            {
                healthValue = value;
            }
        }
    }
    /// <summary>
    /// An EnergyChange message goes out only when the value really changes. Adding 0 sends nothing.
    /// </summary>
    public int EnergyValue
    {
        get
        {
            return energyValue;
        }
        set
        {
            if (energyValue != value)
            {
                energyValue = value;
                this.SendGlobalMsg(MsgName.EnergyChange, value);
            }
        }
    }
    /// <summary>
    /// Sets energy without the EnergyChange message; LMInit uses it for the starting value before
    /// any listener is initialised.
    /// </summary>
    protected void SetEnergyValue(int value)
    {
        energyValue = value;
    }
    public int RoundMaxCount
    {
        get
        {
            return normalRoundsNumber;
        }
    }
    public int CurrLevel
    {
        get
        {
            return currLevel;
        }
    }
    /// <summary>
    /// Only stored and returned through TowerBaseIsActive; nothing else here reads it.
    /// </summary>
    protected bool TBIsActive = true;
    /// <summary>
    /// 本地图是否使用基座
    /// </summary>
    public bool TowerBaseIsActive
    {
        get
        {
            return TBIsActive;
        }
        set
        {
            TBIsActive = value;
        }
    }
    public SceneDataHolder CurrSceneData
    {
        get
        {
            return currSceneDataHolder;
        }
    }
    /// <summary>
    /// X counts frames in a cycle bounded by interval. Update advances it every frame, and other
    /// code can read the phase through GetFrame.
    /// </summary>
    protected int interval = 5;
    protected int X;
    /// <summary>
    /// Counts 0,1,2,3,4,5 and then wraps: at X == 5 the test 5 % 5 == 0 is true and X != 0, so X
    /// resets to 0. At X == 0 the second condition stops a reset, so the cycle spans interval + 1 =
    /// 6 frames.
    /// </summary>
    protected void UpdateIntervalX()
    {
        bool reset = (X % interval == 0) && (X != 0);
        X = reset ? 0 : X + 1;
    }
    /// <summary>
    /// Returns the current phase, 0 to interval, of the frame counter.
    /// </summary>
    public int GetFrame()
    {
        return X;
    }
    /// <summary>
    /// 获得攻击目标Go与战斗脚本
    /// </summary>
    /// <param name="fightTarget"></param>
    /// <param name="fightTargetCombat"></param>
    public void GetFightTarget(out GameObject fightTarget, out Combat fightTargetCombat)
    {
        // In fight mode with the guard-target flag set in scene data, enemies target the object
        // named "FightQIAN", found on first request. Otherwise they target SAM and its Combat.
        if (currSceneDataHolder.IsFightMode && currSceneDataHolder.WacthQianMode)
        {
            if (FightQianGo == null)
            {
                GetFightQian();
            }
            fightTarget = FightQianGo;
            fightTargetCombat = FightQianCom;
        }
        else
        {
            fightTarget = SamGo;
            fightTargetCombat = samCom;
        }
    }
    /// <summary>
    /// Finds the target by scene name and caches it with its Combat. FightQianGo stays null until
    /// GetFightTarget first needs it.
    /// </summary>
    private void GetFightQian()
    {
        FightQianGo = GameObject.Find("FightQIAN");
        FightQianCom = FightQianGo.GetComponent<Combat>();
    }
    /// <summary>
    /// Multipliers start at 1 and challenge types adjust them in ChallengeBefore and
    /// ChallengeRoundOver. The energy and charge factors scale rewards in GetEnergyValue and
    /// GetChargeValue; the enemy health factor scales spawned health.
    /// </summary>
    protected float EnergyGetEfficiency = 1f;
    protected float ChargeGetEfficiency = 1f;
    protected float samAtkEfficiency = 1f;
    protected float samCoolDownEfficiency = 1f;
    protected float enemyHealthEfficiency = 1f;
    /// <summary>
    /// A NavMesh area bit mask built by GetEnemyArea, given to every enemy's NavMeshAgent in fight
    /// levels.
    /// </summary>
    protected int enemyAreaInFightMode;
    #endregion gameplay data

    #region macro

    /// <summary>
    /// Indices into drawPathList for this round's leading lines. GetDrawPathIndex fills it, and
    /// GetGate and OnRoundBegin read it to place gates and draw trails.
    /// </summary>
    protected List<int> currPathIndex = new List<int>();

    #endregion macro

    #endregion filed and propery

    #region mono func

    /// <summary>
    /// Sets the singleton before any Start runs, then derives the zero-based level from the scene
    /// name: "Level5" becomes "5" and currLevel 4. For "LevelAR5", TryParse fails on "AR5", "AR" is
    /// stripped and the result is also 4. Any other non-numeric remainder makes int.Parse throw.
    /// </summary>
    protected virtual void Awake()
    {
        instance = this;

        string nameString = SceneManager.GetActiveScene().name;
        string levelNumberString = nameString.Replace("Level", string.Empty);
        int levelNumber;
        if (!int.TryParse(levelNumberString, out levelNumber))
        {
            //AR module
            levelNumberString = levelNumberString.Replace("AR", string.Empty);
            currLevel = int.Parse(levelNumberString) - 1;
        }
        else
        {
            currLevel = levelNumber - 1;
        }
    }
    /// <summary>
    /// Records the start time for GetTimeSpaceFormGameStart and makes sure settings data is loaded
    /// before LMInit reads any of it.
    /// </summary>
    void Start()
    {
        beginTime = Time.time;
        //确定持久化数据是否读取完成
        if (!XmlOperation.isLoaded)
        {
            XmlOperation.FirstLoadSettingData();
        }
        StartCoroutine(LMInit());
    }
    /// <summary>
    /// Advances the frame counter once per rendered frame.
    /// </summary>
    void Update()
    {
        UpdateIntervalX();
    }
    /// <summary>
    /// Releases any pause this instance holds, clears MonitorData actions and unregisters the six
    /// message handlers, so a destroyed level leaves no paused time or dangling callbacks.
    /// </summary>
    protected virtual void OnDestroy()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID(), true);
        MonitorData.Instance.RemoveAllAction();
        UnReceiveMsg();
    }
    #endregion mono func

    #region LevelManager init
    /// <summary>
    /// Initialisation is spread over several frames with yield return null. Scene objects and the
    /// challenge modifiers come first, then the show, build, player and skill parts, then missions
    /// and UI, then the screen fade and story check. The round coroutine matching the level's mode
    /// starts last.
    /// </summary>
    protected virtual IEnumerator LMInit()
    {
        // Registers the handlers first so that messages raised during the rest of initialisation
        // are already handled.
        ReceiveMsg();
        canvas = GameObject.Find("Canvas/ChildTransform").transform;
        bloodParent = canvas.Find("BloodParent");
        enemiesParent = GameObject.Find("Enemies").transform;
        LevelTipsPanel levelTipsPanel = canvas.Find("LevelTipsPanel").GetComponent<LevelTipsPanel>();
        //缓存管理
        StartCoroutine(GetPrefabOnStart());
        // GetPrefabOnStart runs synchronously up to its first yield and creates prefabDict, so
        // this lookup goes into the new dictionary and its later check skips EnemyBlood.
        bloodPrefab = GetPrefabInDict("Prefabs/UI/Other/EnemyBlood");

        //加载角色
        SamGo = GameObject.Find("SAM");
        SamScr = SamGo.GetComponent<PlayerControl>();
        mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        samCom = SamGo.GetComponent<Combat>();
        Animator am = SamScr.GetComponent<Animator>();
        SkillMoudle skillManager = null;

        // Uses the Inspector value of IsFightLevel, because nothing in this method changes it.
        if (IsFightLevel)
        {
            GetEnemyArea();
        }
        // Challenge mode is decided by the chosen difficulty before the scene data is read, so
        // SetChallengeBeforeInit below sees the right flag.
        IsChallengeMode = MonitorData.Instance.difficulty == GameDifficulty.challenge;
        // Scene data files use one-based numbers, so level index 4 reads scene data 5.
        currSceneDataHolder = JsonOperation.ReadSceneDataHolder(CurrLevel + 1);
        isEndleddMode = currSceneDataHolder.EndlessMode;
        CollectPath();
        // Round count, health and energy come from scene data. oriHealthValue keeps the starting
        // health so a paid resurrection can restore it.
        normalRoundsNumber = currSceneDataHolder.MaxRound;
        ChargeDict = new Dictionary<ItemName, int>();
        chargeKeyList = new List<ItemName>();
        HealthValue = currSceneDataHolder.LevelHealth;
        oriHealthValue = HealthValue;
        SetEnergyValue(currSceneDataHolder.LevelEnergy);

        // Runs before the player and UI are initialised, so the changed efficiencies and health go
        // into SamScr.Init, InitSkillMoudle and GameUITitle.Init.
        if (IsChallengeMode)
        {
            SetChallengeBeforeInit();
        }

        #region show init
        //展示模块
        showModeComponent = GetComponent<ShowMode>();
        // The show module receives the same player, camera and canvas references as the build
        // module and UI below.
        showModeComponent.Init(SamGo, SamScr, mainCam, canvas.gameObject, samCom, am, levelTipsPanel, null);
        #endregion show init

        #region build init
        //建造模块
        BuildManager.Instance.Init(this, SamGo, SamScr, canvas, mainCam, null);
        #endregion build init

        #region Sam init
        //SAM
        SamScr.Init(this, canvas, mainCam, samCom, samAtkEfficiency, am, null);
        //前进
        GameObject fightQian = GameObject.Find("FightQIAN");
        // The guard target exists only in some scenes, so its controller is initialised only when
        // the object is found.
        if (fightQian != null)
        {
            FightQianControl FightQiancontrol = fightQian.GetComponent<FightQianControl>();
            FightQiancontrol.Init(this, null);
        }

        //技能
        int heroLv = SamScr.currLv;
        // Skill data is indexed from zero by hero level, so hero level 3 reads level index 2.
        int lvIndex = heroLv - 1;
        Dictionary<ItemName, string> SeletonDict = XmlOperation.LoadSeletionSkillInfo();
        Dictionary<ItemName, SkillDataConfig> skillLvData = JsonOperation.ReadSkillDataWithLv(lvIndex);
        SkillDataConfig skill1data = null;
        SkillDescrConfig Skill1Descr = null;
        SkillDataConfig skill2data = null;
        SkillDescrConfig Skil21Descr = null;
        // Each of the two skill slots holds a saved ItemName string, and "Null" means an empty
        // slot. An empty slot passes null data and description into the skill module and skill
        // window.
        if (SeletonDict[ItemName.Skill0] != "Null")
        {
            ItemName index = (ItemName)Enum.Parse(typeof(ItemName), SeletonDict[ItemName.Skill0]);
            skill1data = skillLvData[index];
            Skill1Descr = JsonOperation.ReadSkillDescr(index);
        }
        if (SeletonDict[ItemName.Skill1] != "Null")
        {
            ItemName index = (ItemName)Enum.Parse(typeof(ItemName), SeletonDict[ItemName.Skill1]);
            skill2data = skillLvData[index];
            Skil21Descr = JsonOperation.ReadSkillDescr(index);
        }
        // Challenge cooldown settings from ChallengeBefore are handed to the skill module here, so
        // they must be set before this line.
        skillManager = SamScr.InitSkillMoudle(Skill1Descr, skill1data, Skil21Descr, skill2data, samCoolDownEfficiency, ChallengeCoolDown);
        #endregion Sam init

        // Gives the components initialised above one frame before missions and UI are set up.
        yield return null;

        #region mission

        // The mission component is added at runtime and always starts in main-mission mode for
        // this level index.
        missionComponent = gameObject.AddComponent<Mission>();
        missionComponent.Init(GameModeType.MainMissonMode, CurrLevel, null);
        if (IsFightLevel)
        {
            missionComponent.SetInFightMode();
        }

        #endregion mission

        #region achievement

        AchievementEvent acEvent = GetComponent<AchievementEvent>();
        acEvent.Init(null);

        #endregion achievement

        #region UI

        // The title UI receives the health and energy values left after any challenge changes.
        GameUITitle.instance.Init(this, CurrLevel, HealthValue, EnergyValue, normalRoundsNumber, IsFightLevel, null);
        GameUIShopItemWindow.instance.Init(samCom, null);
        GameUIBuildWindow.instance.Init(ChargeDict, chargeKeyList, samCom, SamScr, BuildManager.Instance, null);
        GameUISkillWindow.instance.Init(samCom, SamScr, skillManager, Skill1Descr, skill1data, Skil21Descr, skill2data, null);
        if (EasySkiller.instan != null)
        {
            EasySkiller.instan.SetGo(SamScr, Skill1Descr, skill1data, Skil21Descr, skill2data);
        }
        // After-init challenge types need samCom to be initialised, which has happened by now.
        if (IsChallengeMode)
        {
            SetChallengeAfterInit();
        }
        // The endless manager exists only in endless scenes, so it is touched only when the scene
        // data turns endless mode on.
        if (isEndleddMode)
        {
            EndlessManager.instance.Init(SamScr);
        }
        #endregion UI

        yield return null;

        //准备开始
        changeSceneMask = canvas.parent.Find("ChangeSceneMask").GetComponent<Image>();
        // Fades the change-scene mask out over about one second, because ClearMask lowers alpha by
        // deltaTime each frame.
        StartCoroutine(ClearMask());

        // The first-entry tracking point is sent only for level index 1.
        bool hasFirstEnter = showModeComponent.HasFirstEnterOnGame(CurrLevel);
        if (hasFirstEnter && CurrLevel == 1)
        {
            TrackEvent.Instance.PointShunt1(3);
        }
        #region 剧情对话检查
        bool hasTalk = showModeComponent.HasStoryOnGameEnter(CurrLevel);
        if (hasTalk)
        {
            showModeComponent.GetSroryOnGame(CurrLevel, null);
            // While a story dialog is shown the game is paused for this instance, and resumed
            // once the level is ready below; the story's own pause holds it until the dialog ends.
            TimeScaler.Instance.PauseGame(GetInstanceID(), false);
        }
        #endregion

        #region	游戏开始引导
        //记录本地图模式
        gameMode = MonitorData.Instance.modeType;
        // Every game-over path calls through this delegate, so replacing it would change the whole
        // result flow.
        SummarizeAction = MainModeSummarizeAction;
        #endregion

        // The show, player and build components are enabled a frame after their Init calls, so
        // their per-frame logic starts with complete references.
        yield return null;
        showModeComponent.enabled = true;
        SamScr.enabled = true;
        BuildManager.Instance.enabled = true;

        GameUISkillWindow.instance.DisplayPassEffect();

        // Input opens one frame later still, and a story pause taken above is released at the same
        // time.
        yield return null;
        InputManager.Instance.isRunning = true;
        if (hasTalk)
        {
            TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        }
        yield return null;
        PromotionDataInstance.Instance.OnOpenStage(CurrLevel);
        // The three start coroutines differ in music, tips and which round manager they start:
        // endless, move-map or normal.
        if (isEndleddMode)
        {
            StartCoroutine(EndlessGameBegin());
        }
        else if (currSceneDataHolder.MoveMapMode)
        {
            StartCoroutine(MoveMapGameBegin());
        }
        else
        {
            StartCoroutine(NormalGameBegin());
        }
        yield return null;

        // Tracking uses one-based level numbers. The last argument 0 marks a level start, where
        // SummarizeLevel passes 1 and 2.
        TrackEvent.Instance.TrackLevelInfo(currLevel + 1, MonitorData.Instance.difficulty, 0);
        TrackEvent.Instance.PointLvStart(currLevel + 1);

    }
    #region challenge

    /// <summary>
    /// Each scene defines up to three challenge type/value pairs. All three are applied in order,
    /// and a type with no case in the switch has no effect.
    /// </summary>
    protected void SetChallengeBeforeInit()
    {
        ChallengeBefore(currSceneDataHolder.ChallengeType1, currSceneDataHolder.ChallengeValue1);
        ChallengeBefore(currSceneDataHolder.ChallengeType2, currSceneDataHolder.ChallengeValue2);
        ChallengeBefore(currSceneDataHolder.ChallengeType3, currSceneDataHolder.ChallengeValue3);
    }

    /// <summary>
    /// Same three pairs, applied after initialisation for the types that need Sam's Combat.
    /// </summary>
    protected void SetChallengeAfterInit()
    {
        ChallengeAfter(currSceneDataHolder.ChallengeType1, currSceneDataHolder.ChallengeValue1);
        ChallengeAfter(currSceneDataHolder.ChallengeType2, currSceneDataHolder.ChallengeValue2);
        ChallengeAfter(currSceneDataHolder.ChallengeType3, currSceneDataHolder.ChallengeValue3);
    }

    /// <summary>
    /// Called at the start of every round after the first. It adds per-round challenge growth and
    /// then pushes the current attack efficiency, round and cooldown flag to the player.
    /// </summary>
    protected void SetChallengeOnRoundOver()
    {
        ChallengeRoundOver(currSceneDataHolder.ChallengeType1, currSceneDataHolder.ChallengeValue1);
        ChallengeRoundOver(currSceneDataHolder.ChallengeType2, currSceneDataHolder.ChallengeValue2);
        ChallengeRoundOver(currSceneDataHolder.ChallengeType3, currSceneDataHolder.ChallengeValue3);
        SamScr.SetHeroInfoOnRoundOver(samAtkEfficiency, CurrRoundNumber, ChallengeCoolDown);
    }

    /// <summary>
    /// Runs before initialisation. Types 4 and 5 lower energy and charge gain and 13 and 14 raise
    /// them; 8 raises enemy health and 15 lowers it. For example type 4 with value 0.2 leaves
    /// EnergyGetEfficiency at 0.8, so a 15-energy kill gives RoundToInt(12) = 12.
    /// </summary>
    protected void ChallengeBefore(int type, float value)
    {
        switch (type)
        {
            // Both current and maximum level health become 1, so one escaped enemy can end the
            // level and a resurrection restores only 1.
            case 1:
                HealthValue = 1;
                oriHealthValue = 1;
                break;
            // The last two children of the TowerBase object are replaced: each keeps its pose, its
            // collider is turned off and its first child is destroyed, and an UnlockTowerBase
            // prefab is placed at the same position and rotation. TowerBase needs at least two
            // children, each with a BoxCollider and a child.
            case 3:
                GameObject resourcePrefa = Resources.Load<GameObject>("Prefabs/Build/UnlockTowerBase");
                Transform towerbaseT = GameObject.Find("TowerBase").transform;
                Transform baseT = towerbaseT.GetChild(towerbaseT.childCount - 1);
                baseT.GetComponent<BoxCollider>().enabled = false;
                GameObject instanGo = Instantiate<GameObject>(resourcePrefa);
                instanGo.transform.position = baseT.position;
                instanGo.transform.rotation = baseT.rotation;
                Destroy(baseT.GetChild(0).gameObject);

                baseT = towerbaseT.GetChild(towerbaseT.childCount - 2);
                baseT.GetComponent<BoxCollider>().enabled = false;
                instanGo = Instantiate<GameObject>(resourcePrefa);
                instanGo.transform.position = baseT.position;
                instanGo.transform.rotation = baseT.rotation;
                Destroy(baseT.GetChild(0).gameObject);
                break;
            case 4:
                EnergyGetEfficiency -= value;
                break;
            case 5:
                ChargeGetEfficiency -= value;
                break;
            // Types 6 and 7 change nothing in this method.
            case 6:
                break;
            case 7:
                break;
            case 8:
                enemyHealthEfficiency += value;
                break;
            // Only sets the flag; this class never reads it.
            case 9:
                BossBuff = true;
                break;
            // Raises Sam's attack efficiency once here. Type 11 also grows it every round in
            // ChallengeRoundOver.
            case 11:
                samAtkEfficiency += value;
                break;
            // Unlike the other types this sets the cooldown efficiency rather than adding to it.
            case 12:
                ChallengeCoolDown = true;
                samCoolDownEfficiency = value;
                break;
            case 13:
                EnergyGetEfficiency += value;
                break;
            case 14:
                ChargeGetEfficiency += value;
                break;
            case 15:
                enemyHealthEfficiency -= value;
                break;
        }
    }

    /// <summary>
    /// Only type 2 acts after initialisation, because it needs Sam's original health.
    /// </summary>
    protected void ChallengeAfter(int type, float value)
    {
        switch (type)
        {
            case 2:
                // Sam's current and maximum health both drop by the given fraction. With
                // OrigiHealth 500 and value 0.3 both become 350.
                float setHealth = samCom.OrigiHealth * (1 - value);
                samCom.SetHealth(setHealth, setHealth);
                break;
        }
    }

    /// <summary>
    /// Type 11 adds its value again on each new round. With value 0.1 the attack efficiency is 1.1
    /// after ChallengeBefore, 1.2 from round 2 and 1.3 from round 3.
    /// </summary>
    protected void ChallengeRoundOver(int type, float value)
    {
        switch (type)
        {
            case 11:
                samAtkEfficiency += value;
                break;
        }
    }

    #endregion

    /// <summary>
    /// Fades out only if the mask is showing. Alpha falls by deltaTime each frame, so alpha 1 takes
    /// about one second, and the mask is then deactivated so GetMask can show it again.
    /// </summary>
    protected IEnumerator ClearMask()
    {
        if (changeSceneMask.gameObject.activeInHierarchy)
        {
            Color colorA = changeSceneMask.color;
            while (colorA.a > 0)
            {
                colorA.a -= Time.deltaTime;
                changeSceneMask.color = colorA;
                yield return Yielders.EndOfFrame;
            }
            changeSceneMask.gameObject.SetActive(false);
        }
    }


    #region 跳转部分
    /// <summary>
    /// The reverse of ClearMask: it activates the mask and raises alpha by deltaTime until it
    /// reaches 1. If the mask is already active it returns at once.
    /// </summary>
    protected IEnumerator GetMask()
    {
        if (!changeSceneMask.gameObject.activeInHierarchy)
        {
            changeSceneMask.gameObject.SetActive(true);
            Color colorA = changeSceneMask.color;
            while (colorA.a < 1)
            {
                colorA.a += Time.deltaTime;
                changeSceneMask.color = colorA;
                yield return Yielders.EndOfFrame;
            }
        }
    }
    protected Image changeSceneMask;
    /// <summary>
    /// The isLeaveing flag makes only the first call start loading. Sam also stops taking damage so
    /// nothing can end the game while the scene changes.
    /// </summary>
    public void LeaveSceneLoad(SceneName targetScene, SceneName form)
    {
        if (isLeaveing)
        {
            return;
        }
        isLeaveing = true;
        samCom.CanBeAttacked = false;
        StartCoroutine(YieldSceneLoad(targetScene, form));
    }
    /// <summary>
    /// Set once by LeaveSceneLoad and never cleared. Once set, BranchToSummarizeAction and
    /// MainModeSummarizeAction return without doing anything.
    /// </summary>
    private bool isLeaveing;
    /// <summary>
    /// MonitorData records the destination and where it came from, and the scene actually loaded is
    /// whatever GetLoadingScene returns from that record.
    /// </summary>
    protected IEnumerator YieldSceneLoad(SceneName targetScene, SceneName form)
    {
        if (targetScene == SceneName.WorldMap || targetScene == SceneName.WorldMap2)
        {
            MonitorData.Instance.SetBackToWorldMap(form);
        }
        else
        {
            MonitorData.Instance.SetLoadScene(targetScene, form);
        }
        SceneName target = MonitorData.Instance.GetLoadingScene();
        AsyncOperation oc = SceneManager.LoadSceneAsync(target.ToString());
        // Unity keeps a load with activation held waiting near completion, so the new scene cannot
        // appear before the fade-in below has finished.
        oc.allowSceneActivation = false;

        yield return StartCoroutine(GetMask());

        // Activation is released only after GetMask has covered the screen.
        oc.allowSceneActivation = true;
    }
    #endregion

    #endregion LevelManager init

    #region movemap
    /// <summary>
    /// Plays the BGM for fight or normal levels, waits a quarter second, shows the start tips and
    /// sets IsRunning. After the tips animation time it reports GameBegin and starts RoundManager.
    /// The round loop only advances while IsRunning is true.
    /// </summary>
    public IEnumerator NormalGameBegin()
    {
        showModeComponent.LevelTipsInit();
        float tipsTime = showModeComponent.LevelTipsPanel.animTime;
        AudioController.Instance.ResetBGM();
        if (IsFightLevel)
        {
            AudioController.Instance.BGMPlay(AudioName.BGM_FightLevel, 1f);
        }
        else
        {
            AudioController.Instance.BGMPlay(AudioName.BGM_NormalLevel, 1f);
        }
        yield return Yielders.GetWaitForSeconds(.25f);
        GameUITitle.instance.TipsOnGameStart();
        IsRunning = true;
        yield return Yielders.GetWaitForSeconds(tipsTime);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.GameBegin);
        StartCoroutine(RoundManager());
    }
    /// <summary>
    /// Loads the endless data if needed and takes the stage limits before any round is read. It
    /// waits while guidance is active, then plays the fight BGM and starts EndlessRoundManager
    /// without the GameBegin report or the title start tips.
    /// </summary>
    public IEnumerator EndlessGameBegin()
    {
        if (endlessLvDataHolder == null)
        {
            endlessLvDataHolder = JsonOperation.ReadEndlessLv();
        }
        stage1 = endlessLvDataHolder.stage1;
        stage2 = endlessLvDataHolder.stage2;
        yield return null;
        showModeComponent.LevelTipsInit();
        float tipsTime = showModeComponent.LevelTipsPanel.animTime;
        while (IsGuidance)
        {
            yield return null;
        }
        AudioController.Instance.ResetBGM();
        AudioController.Instance.BGMPlay(AudioName.BGM_FightLevel, 1f);
        yield return Yielders.GetWaitForSeconds(.25f);
        IsRunning = true;
        yield return Yielders.GetWaitForSeconds(tipsTime);
        StartCoroutine(EndlessRoundManager());
    }
    /// <summary>
    /// Same sequence as NormalGameBegin, but it starts MoveMapRoundManager.
    /// </summary>
    public IEnumerator MoveMapGameBegin()
    {
        showModeComponent.LevelTipsInit();
        float tipsTime = showModeComponent.LevelTipsPanel.animTime;
        AudioController.Instance.ResetBGM();
        if (IsFightLevel)
        {
            AudioController.Instance.BGMPlay(AudioName.BGM_FightLevel, 1f);
        }
        else
        {
            AudioController.Instance.BGMPlay(AudioName.BGM_NormalLevel, 1f);
        }
        yield return Yielders.GetWaitForSeconds(.25f);
        GameUITitle.instance.TipsOnGameStart();
        IsRunning = true;
        yield return Yielders.GetWaitForSeconds(tipsTime);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.GameBegin);
        StartCoroutine(MoveMapRoundManager());
    }
    #endregion movemap

    #region enmey

    /// <summary>
    /// 游戏是否开始
    /// </summary>
    public bool IsRunning { get; set; }

    /// <summary>
    /// 敌人实体列表
    /// </summary>
    public List<GameObject> Enemies
    {
        // Shared with the spawn methods and the death and arrival handlers. A new round starts
        // only when this list is empty and all of the current round's configs have been spawned.
        get
        {
            return enemies;
        }
    }
    /// <summary>
    /// 敌人创建信息实体列表
    /// </summary>
    public List<EnemyConfig> Configs
    {
        get
        {
            return configs;
        }
    }

    /// <summary>
    /// 回合管理
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator RoundManager()
    {
        // Each loop pass runs once per frame while IsRunning. When the previous round is fully
        // spawned and cleared it loads the next round, and otherwise it spawns the current round's
        // enemies by time. It stops when no config exists for the next round number.
        enemies = new List<GameObject>();
        configs = new List<EnemyConfig>();
        int mode = 0;
        int configIndex = 0;
        bool goContinue = true;
        bool allEnmeyCreated = true;
        while (goContinue)
        {
            if (IsRunning)
            {
                if (CurrRoundNumber > RoundMaxCount)
                {
                    continue;
                }
                // allEnmeyCreated starts true, so the first pass loads round 1 straight away.
                if (allEnmeyCreated && Enemies.Count == 0)
                {
                    if (FailedCor != null)
                    {
                        StopCoroutine(FailedCor);
                        GameUITitle.instance.StopTimerWarring();
                        FailedCor = null;
                    }
                    totalTime = 0;
                    //获得新回合配置信息
                    currRoundNumber++;
                    // Reads the config for the one-based level and round. mode stays 0 in this
                    // coroutine.
                    List<EnemyConfig> nextConfig = JsonOperation.ReadEnemyJson(CurrLevel + 1, currRoundNumber, mode);
                    yield return null;
                    // No data for this round means the level's rounds are used up. The loop ends
                    // and SummarizeAction(0) runs after it.
                    if (nextConfig == null)
                    {
                        goContinue = false;
                        break;
                    }
                    if (IsFightLevel)
                    {
                        GameUITitle.instance.TimerTurnBack(2f);
                    }

                    // Round 1 is skipped because ChallengeBefore already applied the starting
                    // values.
                    if (IsChallengeMode)
                    {
                        if (currRoundNumber != 1)
                        {
                            SetChallengeOnRoundOver();
                        }
                    }

                    OnRoundReady();

                    // OnRoundReady runs and then the round waits 2 seconds before the configs
                    // become active and the round timer starts.
                    yield return Yielders.GetWaitForSeconds(2f);
                    configs = nextConfig;
                    // Round numbers are one-based, so round 3 uses TimeLimit[2]. It is a bonus
                    // round when it matches the scene's BonusRound, and the round right after the
                    // bonus round restores the previous BGM.
                    bool isBouns = currSceneDataHolder.BonusRound == CurrRoundNumber;
                    currTimeLimit = currSceneDataHolder.TimeLimit[currRoundNumber - 1];
                    OnRoundBegin(nextConfig, currRoundNumber, (int)currTimeLimit, isBouns);
                    if (isBouns)
                    {
                        AudioController.Instance.BGMPlay(AudioName.BGM_Bouns, 1f);
                    }
                    else if (currSceneDataHolder.BonusRound == CurrRoundNumber - 1)
                    {
                        AudioController.Instance.PlayLastBGM();
                    }
                    //缓存
                    StartCoroutine(GetEnemyPrefab(configs));
                    GameUITitle.instance.SetRoundText(currRoundNumber);
                    // The prefab preload started just above runs alongside spawning. Spawning
                    // checks the cache and falls back to Resources.Load for any entry not yet
                    // loaded.
                    configIndex = 0;
                    allEnmeyCreated = false;
                    continue;
                }

                // totalTime is time since this round's configs became active, and spawn times in
                // the configs are compared against it.
                float addTime = Time.deltaTime;
                totalTime = totalTime + addTime;
                if (IsFightLevel)
                {
                    // Fight levels also count down the round limit. When it runs out, one
                    // TimeToFaile coroutine starts and keeps draining health until the round ends
                    // or IsRunning drops.
                    currTimeLimit -= addTime;
                    if (currTimeLimit <= 0 && FailedCor == null)
                    {
                        FailedCor = StartCoroutine(TimeToFaile());
                    }
                }
                if (configs != null && !allEnmeyCreated)
                {
                    // At most one enemy spawns per frame. With config times 0, 0 and 3, the first
                    // spawns on the first frame, the second on the next frame, and the third once
                    // 3 seconds have passed.
                    EnemyConfig ec = configs[configIndex];
                    if (totalTime >= ec.Time)
                    {
                        newEnemy(ec);
                        configIndex++;
                    }
                    if (configIndex >= configs.Count)
                    {
                        // After the last spawn, OnRoundOver may show an incoming-enemy notice. If
                        // it does, the loop waits 3 seconds before checking for cleared enemies.
                        bool hasRoundOver = OnRoundOver();
                        allEnmeyCreated = true;
                        if (hasRoundOver)
                        {
                            yield return Yielders.GetWaitForSeconds(3f);
                        }
                    }
                }
            }
            yield return null;
        }
        yield return null;
        // allEnmeyCreated is true whenever the loop ended on missing round data, so the summary
        // runs with type 0.
        if (allEnmeyCreated && SummarizeAction != null)
        {
            SummarizeAction(0);
        }
    }

    /// <summary>
    /// 回合管理
    /// </summary>
    /// <returns></returns>
    protected IEnumerator EndlessRoundManager()
    {
        // Endless rounds repeat without a fixed count. Each round maps its number to a config
        // round and picks a random variant of that round. After a round's configs load and before
        // its enemies spawn, the score of the round just finished is added and the new wave is
        // saved. It stops when no config exists or the configured maximum round is passed.
        enemies = new List<GameObject>();
        configs = new List<EnemyConfig>();
        int configIndex = 0;
        bool goContinue = true;
        bool allEnmeyCreated = true;
        int configRoundNumber = 0;
        while (goContinue)
        {
            if (IsRunning)
            {
                if (allEnmeyCreated&&Enemies.Count == 0)
                {
                    if (FailedCor != null)
                    {
                        StopCoroutine(FailedCor);
                        GameUITitle.instance.StopTimerWarring();
                        FailedCor = null;
                    }
                    totalTime = 0;
                    //获得新回合配置信息
                    currRoundNumber++;
                    // Rounds up to stage2 use their own config. After that the config cycles: with
                    // stage1 = 4 and stage2 = 10, round 11 gives (1 % 3) = 1 and config 4, round
                    // 13 gives 0 → 3 and config 6, and round 14 goes back to config 4.
                    if (currRoundNumber <= stage2)
                    {
                        configRoundNumber = currRoundNumber;
                    }
                    else
                    {
                        int tempRoundNumber = (currRoundNumber - stage2) % (stage1 - 1);
                        if (tempRoundNumber == 0)
                        {
                            tempRoundNumber = stage1 - 1;
                        }
                        configRoundNumber = tempRoundNumber + (stage1 - 1);
                    }

                    // roundCountList holds how many variants each config round has. Random.Range
                    // with int arguments excludes its upper bound, so mode runs from 0 to maxRound
                    // - 1.
                    int maxRound = endlessLvDataHolder.roundCountList[configRoundNumber - 1];
                    int mode = UnityEngine.Random.Range(0, maxRound);
                    
                    List<EnemyConfig> nextConfig = JsonOperation.ReadEnemyJson(configRoundNumber, mode);
                    // The time limit is indexed by config round, not by the displayed round
                    // number.
                    currTimeLimit = currSceneDataHolder.TimeLimit[configRoundNumber - 1];
                    configIndex = 0;
                    allEnmeyCreated = false;
                    // The round that just finished (round n-1) is credited using the endless
                    // config at index n-2. This happens before the end check, so the last finished
                    // round still counts.
                    if (currRoundNumber != 1)
                    {
                        getScore += endlessLvDataHolder.GetConfig(currRoundNumber - 2).roundScore;
                    }
                    // Ending here calls SummarizeAction directly because the code after the loop
                    // does not run a summary in endless mode.
                    if (nextConfig == null || currRoundNumber > MonitorData.Instance.EndlessMaxRound)
                    {
                        if (SummarizeAction != null)
                            SummarizeAction(0);
                        goContinue = false;
                        break;
                    }
                    // Endless rounds always run the timer countdown effect, whether or not the
                    // level is a fight level.
                    GameUITitle.instance.TimerTurnBack(2f);
                    
                    OnRoundReady();

                    yield return Yielders.GetWaitForSeconds(2f);

                    AudioController.Instance.BGMPlay(AudioName.BGM_FightLevel, 1f);

                    configs = nextConfig;

                    OnRoundBegin(nextConfig, currRoundNumber, (int)currTimeLimit);
                    
                    //缓存
                    StartCoroutine(GetEnemyPrefab(configs));
                    GameUITitle.instance.SetRoundText(currRoundNumber, true);
                    // The wave reached is saved and written to disk at the start of every round,
                    // so progress survives even if the level is left without a summary.
                    XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.MaxWave, currRoundNumber);
                    XmlOperation.WriteXmlFile();
                    continue;
                }

                float addTime = Time.deltaTime;
                totalTime = totalTime + addTime;
                if (IsFightLevel)
                {
                    currTimeLimit -= addTime;
                    if (currTimeLimit <= 0 && FailedCor == null)
                    {
                        FailedCor = StartCoroutine(TimeToFaile());
                    }
                }
                if (configs != null && !allEnmeyCreated)
                {
                    // Same timed spawning as RoundManager, but spawning goes through
                    // newEnemyForEndless, which applies the endless health, attack and score
                    // factors.
                    EnemyConfig ec = configs[configIndex];
                    if (totalTime >= ec.Time)
                    {
                        newEnemyForEndless(ec);
                        configIndex++;
                    }
                    if (configIndex >= configs.Count)
                    {
                        bool hasRoundOver = OnRoundOver();
                        allEnmeyCreated = true;
                        if (hasRoundOver)
                        {
                            yield return Yielders.GetWaitForSeconds(3f);
                        }
                    }
                }
            }
            yield return null;
        }
    }


    /// <summary>
    /// 回合管理
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator MoveMapRoundManager()
    {
        // A copy of RoundManager started for move-map scenes. It is a separate virtual method, so
        // derived levels can replace its round flow without changing the normal one.
        enemies = new List<GameObject>();
        configs = new List<EnemyConfig>();
        int mode = 0;
        int configIndex = 0;
        bool goContinue = true;
        bool allEnmeyCreated = true;
        while (goContinue)
        {
            if (IsRunning)
            {
                if (CurrRoundNumber > RoundMaxCount)
                {
                    continue;
                }
                if (allEnmeyCreated && Enemies.Count == 0)
                {
                    if (FailedCor != null)
                    {
                        StopCoroutine(FailedCor);
                        GameUITitle.instance.StopTimerWarring();
                        FailedCor = null;
                    }
                    totalTime = 0;
                    //获得新回合配置信息
                    currRoundNumber++;
                    List<EnemyConfig> nextConfig = JsonOperation.ReadEnemyJson(CurrLevel + 1, currRoundNumber, mode);
                    yield return null;
                    if (nextConfig == null)
                    {
                        goContinue = false;
                        break;
                    }
                    if (IsFightLevel)
                    {
                        GameUITitle.instance.TimerTurnBack(2f);
                    }

                    if (IsChallengeMode)
                    {
                        if (currRoundNumber != 1)
                        {
                            SetChallengeOnRoundOver();
                        }
                    }

                    OnRoundReady();

                    yield return Yielders.GetWaitForSeconds(2f);
                    configs = nextConfig;
                    bool isBouns = currSceneDataHolder.BonusRound == CurrRoundNumber;
                    currTimeLimit = currSceneDataHolder.TimeLimit[currRoundNumber - 1];
                    OnRoundBegin(nextConfig, currRoundNumber, (int)currTimeLimit, isBouns);
                    if (isBouns)
                    {
                        AudioController.Instance.BGMPlay(AudioName.BGM_Bouns, 1f);
                    }
                    else if (currSceneDataHolder.BonusRound == CurrRoundNumber - 1)
                    {
                        AudioController.Instance.PlayLastBGM();
                    }
                    //缓存
                    StartCoroutine(GetEnemyPrefab(configs));
                    GameUITitle.instance.SetRoundText(currRoundNumber);
                    configIndex = 0;
                    allEnmeyCreated = false;
                    continue;
                }

                float addTime = Time.deltaTime;
                totalTime = totalTime + addTime;
                if (IsFightLevel)
                {
                    currTimeLimit -= addTime;
                    if (currTimeLimit <= 0 && FailedCor == null)
                    {
                        FailedCor = StartCoroutine(TimeToFaile());
                    }
                }
                if (configs != null && !allEnmeyCreated)
                {
                    EnemyConfig ec = configs[configIndex];
                    if (totalTime >= ec.Time)
                    {
                        newEnemy(ec);
                        configIndex++;
                    }
                    if (configIndex >= configs.Count)
                    {
                        bool hasRoundOver = OnRoundOver();
                        allEnmeyCreated = true;
                        if (hasRoundOver)
                        {
                            yield return Yielders.GetWaitForSeconds(3f);
                        }
                    }
                }
            }
            yield return null;
        }
        yield return null;
        if (allEnmeyCreated && SummarizeAction != null)
        {
            SummarizeAction(0);
        }
    }

    /// <summary>
    /// 无尽模式回合结束获得能量
    /// </summary>
    /// <param name="round"></param>
    protected void GetRoundEndEnergyForEndless(int round)
    {
        // Adds a flat 100 energy for any round except 0 and updates the title UI. The EnergyValue
        // setter also broadcasts the change.
        if (round == 0)
        {
            return;
        }
        int addEnergy = 100;
        EnergyValue += addEnergy;
        GameUITitle.instance.SetEnergyValue(EnergyValue);
    }

    /// <summary>
    /// 回合准备
    /// </summary>
    protected virtual void OnRoundReady()
    {
        // Only level indices 19 and 20 show an incoming-enemy notice at round preparation; the
        // bool differs between them.
        switch (CurrLevel)
        {
            case 19:
                ShowMode.instance.EnemyComing(CurrLevel, CurrRoundNumber, false);
                break;
            case 20:
                ShowMode.instance.EnemyComing(CurrLevel, CurrRoundNumber, true);
                break;
        }
    }

    /// <summary>
    /// 回合开始
    /// </summary>
    /// <param name="config"></param>
    /// <param name="displayRoundNumber"></param>
    /// <param name="timeLimit"></param>
    /// <param name="bonusRound"></param>
    protected virtual void OnRoundBegin(List<EnemyConfig> config, int displayRoundNumber, int timeLimit, bool bonusRound = false)
    {
        // The title timer runs only in fight levels, counting down the whole-second part of the
        // round limit.
        if (IsFightLevel)
        {
            GameUITitle.instance.SetTimer(timeLimit, null);
        }
        if (!IsGuidance)
        {
            this.SendGlobalMsg(MsgName.RoundBegin, displayRoundNumber, normalRoundsNumber, bonusRound);
        }
        // Level indices 19 and 8 only show the notice, and index 20 does nothing. Index 98 places
        // gates without recomputing path indices, so it reuses the previous currPathIndex. All
        // other levels compute the round's leading lines, place gates and, outside fight levels,
        // show the notice and draw each leading line's trail.
        switch (CurrLevel)
        {
            case 19:
            case 8:
                ShowMode.instance.EnemyComing(CurrLevel, CurrRoundNumber, true);
                break;
            case 20:
                break;
            case 98:
                GetGate();
                break;
            default:
                GetDrawPathIndex(config);
                GetGate();
                if (IsFightLevel)
                {
                    // Fight levels stop after the gates, with no notice and no trail.
                    return;
                }
                ShowMode.instance.EnemyComing(CurrLevel, CurrRoundNumber, true);
                for (int i = 0; i < currPathIndex.Count; i++)
                {
                    DrawPathTrail(currPathIndex[i]);
                }
                break;
        }
    }

    /// <summary>
    /// Does nothing on the king level. Otherwise every gate is hidden, then one gate is shown per
    /// leading line in use, each created on first use with a hidden spawn effect. Gates are keyed
    /// by the unmodified first point of the leading line.
    /// </summary>
    protected void GetGate()
    {
        if (CurrLevel == MonitorData.Instance.KingLevel)
        {
            return;
        }
        Vector3 begin;
        Vector3 setBegin;
        Vector3 end;
        // Both dictionaries are created together, so gateEffectDict exists whenever gateDict does.
        if (gateDict == null)
        {
            gateDict = new Dictionary<Vector3, GameObject>();
            gateEffectDict = new Dictionary<Vector3, GameObject>();
        }
        else
        {
            foreach (GameObject go in gateDict.Values)
            {
                go.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < currPathIndex.Count; i++)
        {
            // Each leading line needs at least two points: the gate sits at the first and faces
            // the second.
            List<Vector3> getPath = drawPathList[currPathIndex[i]];
            begin = getPath[0];
            setBegin = begin;
            // Gates are placed and aimed at ground height, while the key keeps the original height
            // so that newEnemy and CloseGate can match it against the enemy path start.
            begin.y = 0;
            end = getPath[1];
            end.y = 0;
            if (!gateDict.ContainsKey(setBegin))
            {
                GameObject resource = GetPrefabInDict("Effects/Common/js/effect_WarpGate");
                GameObject enemyEffectRes = GetPrefabInDict("Effects/Common/js/effect_WarpGate_Delivery");
                GameObject gate = Instantiate<GameObject>(resource, transform);
                gateDict.Add(setBegin, gate);
                gate.transform.localScale = Vector3.one;
                gate.transform.position = begin;
                gate.transform.LookAt(end);
                GameObject enemyEffect = Instantiate<GameObject>(enemyEffectRes, transform);
                gateEffectDict.Add(setBegin, enemyEffect);
                enemyEffect.transform.localScale = Vector3.one;
                enemyEffect.transform.position = begin;
                enemyEffect.transform.LookAt(end);
                // The delivery effect starts hidden and newEnemy shows it on each spawn at this
                // point.
                enemyEffect.AddComponent<ParticleAutoDestruction>();
                enemyEffect.SetActive(false);
            }
            else
            {
                gateDict[setBegin].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 收集所有路径点
    /// </summary>
    protected void CollectPath()
    {
        // Copies the point lists of the enemy lines and leading lines from scene data. Config path
        // numbers index pathList and currPathIndex indexes drawPathList.
        pathList = new List<List<Vector3>>();
        for (int i = 0; i < currSceneDataHolder.EnemyLine.Count; i++)
        {
            pathList.Add(currSceneDataHolder.EnemyLine[i].PointArray);
        }
        drawPathList = new List<List<Vector3>>();
        for (int i = 0; i < currSceneDataHolder.LeadingLine.Count; i++)
        {
            drawPathList.Add(currSceneDataHolder.LeadingLine[i].PointArray);
        }
        pointList = new List<Vector3>();
    }

    /// <summary>
    /// 获得对应引导线下标
    /// </summary>
    /// <param name="config"></param>
    protected void GetDrawPathIndex(List<EnemyConfig> config)
    {
        // Gathers the distinct start points of the enemy lines this round uses, then finds each
        // leading line starting at one of them. Vector3 == tolerates tiny differences, so points
        // need only nearly match. Each leading line is added once.
        currPathIndex.Clear();
        pointList.Clear();
        for (int i = 0; i < config.Count; i++)
        {
            // This uses the raw config path index, while spawning goes through GetEnemyPath, which
            // can remap paths on level index 3.
            if (!pointList.Contains(pathList[config[i].Path][0]))
            {
                pointList.Add(pathList[config[i].Path][0]);
            }
        }
        for (int i = 0; i < pointList.Count; i++)
        {
            List<Vector3> a = drawPathList.Find(x => x[0] == pointList[i]);
            if (a != null)
            {
                int index = drawPathList.IndexOf(a);
                if (!currPathIndex.Contains(index))
                {
                    currPathIndex.Add(index);
                }
            }
        }
        if (CurrLevel == 3 && showModeComponent.PathIsBlock)
        {
            for (int i = 0; i < currPathIndex.Count; i++)
            {
                if (currPathIndex[i] == 1)
                {
                    currPathIndex[i] = 3;
                }
                else if (currPathIndex[i] == 0)
                {
                    currPathIndex[i] = 2;
                }
            }
        }
    }
    /// <summary>
    /// Returns whether a notice was shown, which makes the round manager wait 3 seconds. Level
    /// index 20 never shows one.
    /// </summary>
    protected bool OnRoundOver()
    {
        int currLevel = CurrLevel;
        switch (currLevel)
        {
            case 20:
                return false;
        }
        return ShowMode.instance.EnemyComing(CurrLevel, CurrRoundNumber, false);
    }
    /// <summary>
    /// Draws the trail along one leading line; pathIndex must be a valid index into drawPathList.
    /// </summary>
    protected void DrawPathTrail(int pathIndex, Action callback = null)
    {
        List<Vector3> getPath = drawPathList[pathIndex];
        ShowMode.instance.DrawPathTrail(getPath, callback);
    }

    /// <summary>
    /// Hides the gate at the start of the given enemy path. The gate is found only when the path's
    /// first point exactly equals a leading line start, because dictionary keys compare exactly. It
    /// must run after GetGate has created gateDict.
    /// </summary>
    public void CloseGate(int pathIndex)
    {
        if (pathList != null && pathList.Count > pathIndex)
        {
            if (pathList[pathIndex] != null && pathList[pathIndex].Count > 0)
            {
                Vector3 begin = pathList[pathIndex][0];
                if (gateDict.ContainsKey(begin))
                {
                    GameObject go = gateDict[begin];
                    if (go != null)
                    {
                        go.SetActive(false);
                        return;
                    }
                    Debug.Log("路径对应传送门为null");
                }
                Debug.Log("路径没对应传送门");
            }
            else
            {
                Debug.Log("对应路径没有路点");
            }
        }
        else
        {
            Debug.Log("没有对应的路径");
        }
    }

    /// <summary>
    /// Shows the timer warning and applies a penalty once per second while IsRunning. Fight levels
    /// pass 0.25 to Sam's DeductHealth. Other levels lose one level health each tick and summarise
    /// with EnemyFinfish at 0.
    /// </summary>
    protected IEnumerator TimeToFaile()
    {
        GameUITitle.instance.TimerWarring();
        while (IsRunning)
        {
            if (IsFightLevel)
            {
                SamScr.DeductHealth(0.25f);
            }
            else
            {
                HealthValue--;
                SamScr.DeductHealth(0);
                GameUITitle.instance.SetHealthText(HealthValue);
                if (HealthValue <= 0)
                {
                    SummarizeAction((int)GameOverType.EnemyFinfish);
                }
            }
            yield return Yielders.GetWaitForSeconds(1);
        }
    }

    /// <summary>
    /// 如果为fightmode就改变一下路点类型
    /// </summary>
    protected void GetEnemyArea()
    {
        // GetAreaFromName returns an area index and the mask needs bit 1 << index. If the three
        // areas were 3, 4 and 5, the mask would be 8 | 16 | 32 = 56.
        int playerAreaIndex = (int)Math.Pow(2, NavMesh.GetAreaFromName("Player"));
        int enemyAreaIndex = (int)Math.Pow(2, NavMesh.GetAreaFromName("Enemy"));
        int enemyOnlyAreaIndex = (int)Math.Pow(2, NavMesh.GetAreaFromName("EnemyOnly"));
        enemyAreaInFightMode = playerAreaIndex | enemyAreaIndex | enemyOnlyAreaIndex;
    }
    /// <summary>
    /// 创建敌人
    /// </summary>
    /// <param name="config"></param>
    protected void newEnemy(EnemyConfig config)
    {
        //敌人个人信息
        int instanceId = config.instanceId;
        int id = config.Id;
        // The config health is first scaled by the challenge factor and rounded up, then scaled
        // again for difficulty. With hp 100 and factor 1.2 this gives 120, and with an easy
        // percent of 0.8 and an online factor of 1 it becomes 96.
        int health = Mathf.CeilToInt(config.hp * enemyHealthEfficiency);
        // Compares against the difficulty whose underlying value is zero.
        if (MonitorData.Instance.difficulty == 0)
        {
            health = Mathf.CeilToInt(MonitorData.Instance.easyModeEnmeyHealthPercent * health * MonitorData.Instance.easyHealthOnlineParam);
        }
        else if (MonitorData.Instance.difficulty == GameDifficulty.normal)
        {
            health = Mathf.CeilToInt(MonitorData.Instance.normalModeEnmeyHealthPercent * health * MonitorData.Instance.normalHealthOnlineParam);
        }
        else
        {
            health = Mathf.CeilToInt(health * MonitorData.Instance.challengeHealthOnlineParam);
        }
        int attack = config.attack;
        float moveSpeed = config.moveSpeed;
        int energyGet = config.energyGet;
        float goldGetChance = config.goldGetChance;
        int goldGetValue = config.goldGetValue;
        int expGet = config.expGet;
        int scoreGet = config.scoreGet;
        int chargeGet = config.chargeGet;
        int path = config.Path;
        float scale = (float)config.Scale;
        int escape = (int)config.Escape;
        // Spawning is skipped when the enemy path has no points, because the enemy is created at
        // the first point.
        List<Vector3> enemyPath = GetEnemyPath(path);
        if (enemyPath.Count == 0)
        {
            return;
        }
        string resourceAdress = string.Empty;
        resourceAdress = "Prefabs/Enemy/" + GetNameWithId(id, resourceAdress);
        
        // The cache can hold null for a prefab that failed or has not finished preloading, so a
        // direct load is tried again.
        GameObject resource = GetPrefabInDict(resourceAdress);
        if (resource == null)
        {
            resource = Resources.Load<GameObject>(resourceAdress);
        }
        GameObject go = Instantiate<GameObject>(resource, enemyPath[0], Quaternion.identity);
        // The "(Clone)" suffix is removed so the name matches the meet table used by
        // CheckIsFirstMeetEnemy and the messages below.
        go.name = go.name.Replace("(Clone)", string.Empty);
        go.transform.parent = enemiesParent;
        // Config scale multiplies the prefab's own scale and also sets attack distance. Any scale
        // of 1.4 or more marks the enemy as elite.
        go.transform.localScale *= scale;
        //出生点特效
        if (gateEffectDict != null && gateEffectDict.ContainsKey(enemyPath[0]))
        {
            // Shows the spawn effect of the gate whose key equals this path's first point.
            GameObject effect = gateEffectDict[enemyPath[0]];
            if (effect != null)
            {
                effect.SetActive(true);
            }
        }
        if (go != null)
        {

            EnemyControl ec = go.GetComponent<EnemyControl>();
            ec.path = enemyPath;

            ec.escapeValue = escape;
            ec.energyGet = energyGet;
            ec.goldGetChance = goldGetChance;
            ec.goldGetValue = goldGetValue;
            ec.expGetValue = expGet;
            ec.scoreGetValue = scoreGet;
            ec.chargeGetValue = chargeGet;
            ec.EcInstanceId = instanceId;

            // Adding to Enemies keeps the round from advancing until a death or arrival message
            // removes the enemy.
            Enemies.Add(go);

            //设置路点类型Enemy,EnemyOnly
            if (IsFightLevel)
            {
                // In fight levels, enemies may walk the Player, Enemy and EnemyOnly areas and use
                // a smaller agent radius.
                NavMeshAgent naAg = go.GetComponent<NavMeshAgent>();
                naAg.radius = 0.25f;
                naAg.areaMask = enemyAreaInFightMode;
            }

            Combat combat = go.GetComponent<Combat>();
            combat.SetHealth(health, health);
            combat.SetDistance(scale);
            combat.moveSpeed = moveSpeed;
            combat.AttackMax = attack;
            //为特定数据赋值
            if (scale >= 1.4f)
            {
                combat.IsElite = true;
            }
            //图鉴记录敌人信息
            if (CheckIsFirstMeetEnemy(go.name))
            {
                // An enemy met for the first time is saved, flagged in the Specters screen and
                // announced with FirstEnemyTips.
                XmlOperation.SaveEnemyMeetDataXML(go.name);
                XmlOperation.AddRedTipsDataXML(SceneName.Specters, go.name);
                this.SendGlobalMsg(MsgName.FirstEnemyTips, go.name);
            }
        }

    }

    /// <summary>
    /// 创建敌人
    /// </summary>
    /// <param name="config"></param>
    protected void newEnemyForEndless(EnemyConfig config)
    {
        // Scales health and attack by the endless config of the current displayed round, rounding
        // up, and score by the score factor, truncating. Otherwise it matches newEnemy, except
        // that it sends no FirstEnemyTips message and ignores difficulty.
        EndlessLvConfig endlessConfig = GetCurrEndlessConfig();
        float hpFix = endlessConfig.hpFix;
        float attackFix = endlessConfig.attackFix;
        float scoreFix = endlessConfig.scoreFix;
        //敌人个人信息
        int instanceId = config.instanceId;
        int id = config.Id;
        int health = Mathf.CeilToInt(config.hp * hpFix);
        int attack = Mathf.CeilToInt(config.attack * attackFix);
        float moveSpeed = config.moveSpeed;
        int energyGet = config.energyGet;
        float goldGetChance = config.goldGetChance;
        int goldGetValue = config.goldGetValue;
        int expGet = config.expGet;
        // The cast truncates: scoreGet 15 with scoreFix 1.5 gives 22.
        int scoreGet = (int)(config.scoreGet*scoreFix);
        int chargeGet = config.chargeGet;
        int path = config.Path;
        float scale = (float)config.Scale;
        int escape = (int)config.Escape;
        List<Vector3> enemyPath = GetEnemyPath(path);
        if (enemyPath.Count == 0)
        {
            return;
        }
        string resourceAdress = string.Empty;
        resourceAdress = "Prefabs/Enemy/" + GetNameWithId(id, resourceAdress);

        GameObject resource = GetPrefabInDict(resourceAdress);
        if (resource == null)
        {
            resource = Resources.Load<GameObject>(resourceAdress);
        }
        GameObject go = Instantiate<GameObject>(resource, enemyPath[0], Quaternion.identity);
        go.name = go.name.Replace("(Clone)", string.Empty);
        go.transform.parent = enemiesParent;
        go.transform.localScale *= scale;
        //出生点特效
        if (gateEffectDict != null && gateEffectDict.ContainsKey(enemyPath[0]))
        {
            GameObject effect = gateEffectDict[enemyPath[0]];
            if (effect != null)
            {
                effect.SetActive(true);
            }
        }
        if (go != null)
        {
            EnemyControl ec = go.GetComponent<EnemyControl>();
            ec.path = enemyPath;

            ec.escapeValue = escape;
            ec.energyGet = energyGet;
            ec.goldGetChance = goldGetChance;
            ec.goldGetValue = goldGetValue;
            ec.expGetValue = expGet;
            ec.scoreGetValue = scoreGet;
            ec.chargeGetValue = chargeGet;
            ec.EcInstanceId = instanceId;

            Enemies.Add(go);

            //设置路点类型Enemy,EnemyOnly
            if (IsFightLevel)
            {
                NavMeshAgent naAg = go.GetComponent<NavMeshAgent>();
                naAg.radius = 0.25f;
                naAg.areaMask = enemyAreaInFightMode;
            }

            Combat combat = go.GetComponent<Combat>();
            combat.SetHealth(health, health);
            combat.SetDistance(scale);
            combat.moveSpeed = moveSpeed;
            combat.AttackMax = attack;
            //为特定数据赋值
            if (scale >= 1.4f)
            {
                combat.IsElite = true;
            }
            //图鉴记录敌人信息
            if (CheckIsFirstMeetEnemy(go.name))
            {
                XmlOperation.SaveEnemyMeetDataXML(go.name);
                XmlOperation.AddRedTipsDataXML(SceneName.Specters, go.name);
            }
        }

    }

    /// <summary>
    /// For Guide
    /// </summary>
    /// <param name="enemy"></param>
    /// <param name="path"></param>
    public void newEnemy(GameObject enemy, List<Vector3> path, int pathPoindIndex = 0)
    {
        // Used by guide scripts to register an enemy that already exists. It adopts the given path
        // starting at pathPoindIndex and rescales the enemy's current health by difficulty, so
        // calling it twice for one enemy would scale its health twice.
        if (enemy == null || path == null || path.Count == 0)
        {
            return;
        }
        EnemyControl ec = enemy.GetComponent<EnemyControl>();
        ec.path = path;
        // Lets the enemy start partway along the path instead of at point 0.
        ec.CurrPointIndex = pathPoindIndex;

        Enemies.Add(enemy);

        enemy.transform.parent = enemiesParent;

        if (MonitorData.Instance.difficulty == 0)
        {
            Combat combat = enemy.GetComponent<Combat>();
            int setHealth = Mathf.CeilToInt(combat.health * MonitorData.Instance.easyModeEnmeyHealthPercent * MonitorData.Instance.easyHealthOnlineParam);
            combat.SetHealth(setHealth, setHealth);
        }
        else if (MonitorData.Instance.difficulty == GameDifficulty.normal)
        {
            Combat combat = enemy.GetComponent<Combat>();
            int setHealth = Mathf.CeilToInt(combat.health * MonitorData.Instance.normalModeEnmeyHealthPercent * MonitorData.Instance.normalHealthOnlineParam);
            combat.SetHealth(setHealth, setHealth);
        }
        else
        {
            Combat combat = enemy.GetComponent<Combat>();
            // This branch multiplies by the normal-mode percentage and the challenge online
            // factor.
            int setHealth = Mathf.CeilToInt(combat.health * MonitorData.Instance.normalModeEnmeyHealthPercent * MonitorData.Instance.challengeHealthOnlineParam);
            combat.SetHealth(setHealth, setHealth);
        }
        //设置路点类型Enemy,EnemyOnly
        if (IsFightLevel)
        {
            NavMeshAgent naAg = enemy.GetComponent<NavMeshAgent>();
            // Guide enemies get a larger agent radius than spawned ones.
            naAg.radius = 0.35f;
            naAg.areaMask = enemyAreaInFightMode;
        }
    }

    /// <summary>
    /// 获得敌人的行进路线
    /// </summary>
    /// <param name="index"></param>
    protected List<Vector3> GetEnemyPath(int index)
    {
        int levelIndex = CurrLevel;
        switch (levelIndex)
        {
            case 3:
                bool pathIsBlock = showModeComponent.PathIsBlock;
                if (index == 0 && !pathIsBlock)
                {
                    return pathList[7];
                }
                else if (index == 1 && !pathIsBlock)
                {
                    return pathList[8];
                }
                else if (index == 3 && !pathIsBlock)
                {
                    return pathList[9];
                }
                else if (index == 4 && !pathIsBlock)
                {
                    return pathList[10];
                }
                else if (index == 5 && !pathIsBlock)
                {
                    return pathList[11];
                }
                else if (index == 6 && !pathIsBlock)
                {
                    return pathList[12];
                }
                return pathList[index];
            default:
                return pathList[index];
        }
    }

    protected void SetEnemyBlood(GameObject enemy, EnemyControl ec)
    {
        // Creates a health bar under the blood parent, points it at the enemy and stores it on the
        // enemy's control.
        GameObject enemyBloodInstacne = Instantiate<GameObject>(bloodPrefab, bloodParent);
        enemyBloodInstacne.transform.localScale = Vector3.one;
        UIInfoPanel infoPanel = enemyBloodInstacne.GetComponent<UIInfoPanel>();
        infoPanel.SetTarget(enemy.transform, false);
        ec.blood = infoPanel;
    }

    #endregion enemy

    #region toolfunc

    /// <summary>
    /// Id转Name
    /// </summary>
    /// <param name="Id"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string GetNameWithId(int Id, string name)
    {
        // Maps enemy ids 1 to 34 to prefab names under Prefabs/Enemy. Any other id returns the
        // name passed in unchanged, which callers here give as an empty string.
        switch (Id)
        {
            case 1:
                name = "Clown";
                break;
            case 2:
                name = "Dictionary";
                break;
            case 3:
                name = "Doctor";
                break;
            case 4:
                name = "Doggy";
                break;
            case 5:
                name = "Doorman";
                break;
            case 6:
                name = "General";
                break;
            case 7:
                name = "Gentle";
                break;
            case 8:
                name = "Headlibrarian";
                break;
            case 9:
                name = "Humanlike";
                break;
            case 10:
                name = "King";
                break;
            case 11:
                name = "LadySinger";
                break;
            case 12:
                name = "Mummy";
                break;
            case 13:
                name = "Ninja";
                break;
            case 14:
                name = "Nurse";
                break;
            case 15:
                name = "Poet";
                break;
            case 16:
                name = "Sanbad";
                break;
            case 17:
                name = "Purple";
                break;
            case 18:
                name = "Red";
                break;
            case 19:
                name = "Smoker";
                break;
            case 20:
                name = "Gargoyle";
                break;
            case 21:
                name = "Storm";
                break;
            case 22:
                name = "Syringe";
                break;
            case 23:
                name = "Tech";
                break;
            case 24:
                name = "Thief";
                break;
            case 25:
                name = "Dracula";
                break;
            case 26:
                name = "Volture";
                break;
            case 27:
                name = "WeaponMaster";
                break;
            case 28:
                name = "Werewolf";
                break;
            case 29:
                name = "Boar";
                break;
            case 30:
                name = "Chick";
                break;
            case 31:
                name = "Frost";
                break;
            case 32:
                name = "Bomber";
                break;
            case 33:
                name = "Shooter";
                break;
            case 34:
                name = "Typhoon";
                break;
        }
        return name;
    }
    protected void OnEnemyDead(params object[] paramList)
    {
        // paramList[0] is the enemy. An optional reward block follows with energy, gold,
        // experience, score and charge at indices 1 to 5, all ints.
        GameObject go = (GameObject)paramList[0];
        if (Enemies.Contains(go))
            Enemies.Remove(go);
        // Without the reward block the enemy is only removed, so the round can still advance.
        if (paramList.Length > 1)
        {
            int energyValue = (int)paramList[1];
            int goldValue = (int)paramList[2];
            int expValue = (int)paramList[3];
            int scoreValue = (int)paramList[4];
            int chargeValue = (int)paramList[5];
            // Experience, gold and score are added as they are, while energy and charge go through
            // the challenge efficiency factors.
            getEXP += expValue;
            getGold += goldValue;
            GetEnergyValue(energyValue);
            GetChargeValue(chargeValue);
            getScore += scoreValue;
        }
    }
    protected void OnEnemyReached(params object[] paramList)
    {
        // paramList[0] is the enemy and paramList[1] the health it costs. A known enemy is removed
        // and damages level health; an unknown one is only destroyed.
        GameObject go = (GameObject)paramList[0];
        if (Enemies.Contains(go))
        {
            Enemies.Remove(go);
            int reachValue = (int)paramList[1];
            // The HealthValue setter clamps at 0, so the check below catches a hit larger than the
            // remaining health.
            HealthValue -= reachValue;
            EnemyControl targetEC = go.GetComponent<EnemyControl>();

            //统计跳出次数
            MonitorData.Instance.MonitorAction(MonitorDataEventType.EnemyReachedCount);
            //手机震动
            SDKInterface.Instance().Vibrate(0.5f);
            GameUITitle.instance.SetHealthText(HealthValue);
            // Requiring IsRunning keeps an arrival after the game has stopped from starting a
            // second summary.
            if (HealthValue <= 0 && IsRunning)
            {
                SummarizeAction((int)GameOverType.EnemyFinfish);
            }
        }
        else
        {
            Debug.Log("不存在的" + go.name);
            Destroy(go);
        }
    }

    protected bool CheckIsFirstMeetEnemy(string enemyName)
    {
        // Loads the meet table once per level and returns true only when the enemy has an entry
        // whose value is "0". An enemy without an entry counts as already met.
        if (enemyMeetData == null)
        {
            enemyMeetData = XmlOperation.LoadEnemyMeetData();
        }
        if (enemyMeetData.ContainsKey(enemyName))
        {
            string getValue = enemyMeetData[enemyName];
            if (getValue == "0")
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region gameplay func

    /// <summary>
    /// 增加能量值(提供给功能按钮的添加量)
    /// </summary>
    /// <param name="value"></param>
    public void AddEnergy(int value)
    {
        // Adds energy with no efficiency factor, unlike GetEnergyValue, and updates the title.
        EnergyValue += value;
        GameUITitle.instance.SetEnergyValue(EnergyValue);
    }
    /// <summary>
    /// 获得能量
    /// </summary>
    protected void GetEnergyValue(int value)
    {
        // Mathf.RoundToInt rounds halves to the even number: 5 energy at 0.5 efficiency gives 2.5,
        // which becomes 2, while 7 at 0.5 gives 3.5, which becomes 4.
        int setValue = Mathf.RoundToInt(value * EnergyGetEfficiency);
        EnergyValue += setValue;
        GameUITitle.instance.SetEnergyValue(EnergyValue);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.CheckEnergyValue, EnergyValue);
    }
    /// <summary>
    /// 获得道具充能
    /// </summary>
    protected void GetChargeValue(int value)
    {
        // Every key listed in chargeKeyList gets the same scaled amount and a ChargeChange
        // message. Each listed key must exist in ChargeDict.
        int setValue = Mathf.RoundToInt(value * ChargeGetEfficiency);
        for (int i = 0; i < chargeKeyList.Count; i++)
        {
            ChargeDict[chargeKeyList[i]] += setValue;
            this.SendGlobalMsg(MsgName.ChargeChange, chargeKeyList[i], ChargeDict[chargeKeyList[i]]);
        }
    }
    /// <summary>
    /// 直接为充能值赋值
    /// </summary>
    /// <param name="value"></param>
    public void ChargeValue(ItemName target, int value)
    {
        // Only keys already in the dictionary are set, and the message goes out only when the
        // value changes.
        if (ChargeDict.ContainsKey(target)&&ChargeDict[target]!=value)
        {
            ChargeDict[target] = value;
            this.SendGlobalMsg(MsgName.ChargeChange, target, value);
        }
    }

    /// <summary>
    /// 判断是否能够建造
    /// </summary>
    /// <param name="cost"></param>
    /// <returns></returns>
    public bool CheckCanBuild(int cost, ItemName itemName, LabType type)
    {
        // Towers are paid from energy and traps from that item's charge, so a trap item must
        // already be a key in ChargeDict. Any other LabType cannot be built.
        switch (type)
        {
            case LabType.TowerItem:
                return energyValue >= cost;
            case LabType.TrapItem:
                // Reads the charge of the specific trap item, not a shared pool.
                return ChargeDict[itemName] >= cost;
        }
        return false;
    }

    /// <summary>
    /// 完成建造
    /// </summary>
    /// <param name="paramList"></param>
    protected void OnFinishBuilding(params object[] paramList)
    {
        // paramList holds the cost, the LabType and the ItemName in that order. Towers take energy
        // and traps take the item's own charge, matching CheckCanBuild.
        int cost = (int)paramList[0];
        LabType type = (LabType)paramList[1];
        ItemName buildName = (ItemName)paramList[2];
        switch (type)
        {
            case LabType.TowerItem:
                EnergyValue -= cost;
                GameUITitle.instance.SetEnergyValue(EnergyValue);
                break;
            case LabType.TrapItem:
                ChargeDict[buildName] -= cost;
                this.SendGlobalMsg(MsgName.ChargeChange, buildName, ChargeDict[buildName]);
                break;
        }
    }

    /// <summary>
    /// 无尽模式操作扣除能量
    /// </summary>
    /// <param name="paramList"></param>
    protected void OnEndlessOperationEnd(params object[] paramList)
    {
        // paramList[0] is the energy cost of the endless operation, with no efficiency factor.
        int cost = (int)paramList[0];
        EnergyValue -= cost;
        GameUITitle.instance.SetEnergyValue(EnergyValue);
    }

    /// <summary>
    /// 拆卸建筑
    /// </summary>
    /// <param name="paramList"></param>
    protected void OnDismantleValue(params object[] paramList)
    {
        // The whole cost passed in is returned as energy and shown on the player.
        int cost = (int)paramList[0];
        int returnEnergy = cost;
        EnergyValue += returnEnergy;
        GameUITitle.instance.SetEnergyValue(EnergyValue);
        SamScr.DisplayEnergy(returnEnergy);
    }
    /// <summary>
    /// 缓存获取词典
    /// </summary>
    /// <param name="address"></param>
    /// <returns></returns>
    public GameObject GetPrefabInDict(string address, GameObject prefab = null)
    {
        // Lazy cache keyed by path. If the path is not cached, the given prefab, or a
        // Resources.Load result when none is given, is stored and returned. A load that fails
        // returns null and is not cached. If the path is already cached, the prefab argument is
        // ignored.
        if (prefabDict == null)
        {
            prefabDict = new Dictionary<string, GameObject>();
        }
        if (!prefabDict.ContainsKey(address))
        {
            GameObject resource;
            if (prefab == null)
            {
                resource = Resources.Load<GameObject>(address);
            }
            else
            {
                resource = prefab;
            }
            if (resource != null)
            {
                prefabDict.Add(address, resource);
                return resource;
            }
            return null;
        }
        // Can return a null entry that GetEnemyPrefab stored, which is why the spawn methods retry
        // with Resources.Load.
        return prefabDict[address];
    }
    /// <summary>
    /// 缓存下一波怪物
    /// </summary>
    /// <param name="currConfig"></param>
    /// <returns></returns>

    protected IEnumerator GetEnemyPrefab(List<EnemyConfig> currConfig)
    {
        // Loads the death effect and each of the round's enemy prefabs not yet cached, spreading
        // the loads across frames by yielding after each new one. Failed loads are stored as null.
        if (prefabDict == null)
        {
            prefabDict = new Dictionary<string, GameObject>();
        }
        if (!prefabDict.ContainsKey("Effects/Common/js/effect_specter_die"))
        {
            GameObject resource = Resources.Load<GameObject>("Effects/Common/js/effect_specter_die");
            prefabDict.Add("Effects/Common/js/effect_specter_die", resource);
            yield return null;
        }
        for (int i = 0; i < currConfig.Count; i++)
        {
            string currName = string.Empty;
            currName = "Prefabs/Enemy/" + GetNameWithId(currConfig[i].Id, currName);
            if (!prefabDict.ContainsKey(currName))
            {
                GameObject resource = Resources.Load<GameObject>(currName);
                prefabDict.Add(currName, resource);
                yield return null;
            }
        }
    }
    /// <summary>
    /// Gate objects and spawn effects keyed by leading-line start points. Both are created in
    /// GetGate and read by newEnemy and CloseGate.
    /// </summary>
    protected Dictionary<Vector3, GameObject> gateDict;
    protected Dictionary<Vector3, GameObject> gateEffectDict;
    /// <summary>
    /// 缓存场景内预制体
    /// </summary>
    /// <returns></returns>
    protected IEnumerator GetPrefabOnStart()
    {
        // Replaces the cache with a new dictionary, so this must run before anything else is
        // cached. LMInit starts it before its first GetPrefabInDict call.
        prefabDict = new Dictionary<string, GameObject>();
        if (!prefabDict.ContainsKey("Prefabs/UI/Game/LevelTipsPanel"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Game/LevelTipsPanel");
            prefabDict.Add("Prefabs/UI/Game/LevelTipsPanel", resource);
        }
        // One prefab per frame keeps the loads from stalling a single frame. The ContainsKey
        // checks skip entries that GetPrefabInDict cached in between.
        yield return null;
        if (!prefabDict.ContainsKey("Effects/Common/js/effect_specter_die"))
        {
            GameObject resource = Resources.Load<GameObject>("Effects/Common/js/effect_specter_die");
            prefabDict.Add("Effects/Common/js/effect_specter_die", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Game/Victory"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Game/Victory");
            prefabDict.Add("Prefabs/UI/Game/Victory", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Game/Defeat"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Game/Defeat");
            prefabDict.Add("Prefabs/UI/Game/Defeat", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Effects/Common/js/effect_WarpGate"))
        {
            GameObject resource = Resources.Load<GameObject>("Effects/Common/js/effect_WarpGate");
            prefabDict.Add("Effects/Common/js/effect_WarpGate", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Effects/Common/js/effect_WarpGate_Delivery"))
        {
            GameObject resource = Resources.Load<GameObject>("Effects/Common/js/effect_WarpGate_Delivery");
            prefabDict.Add("Effects/Common/js/effect_WarpGate_Delivery", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Other/BuildBlood0"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Other/BuildBlood0");
            prefabDict.Add("Prefabs/UI/Other/BuildBlood0", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Other/BuildBlood1"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Other/BuildBlood1");
            prefabDict.Add("Prefabs/UI/Other/BuildBlood1", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Other/EnemyBlood"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Other/EnemyBlood");
            prefabDict.Add("Prefabs/UI/Other/EnemyBlood", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Game/TowerSeletion"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Game/TowerSeletion");
            prefabDict.Add("Prefabs/UI/Game/TowerSeletion", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/Effect/Dazed"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/Effect/Dazed");
            prefabDict.Add("Prefabs/Effect/Dazed", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Other/Gold"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Other/Gold");
            prefabDict.Add("Prefabs/UI/Other/Gold", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/UI/Other/SamBlood"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/UI/Other/SamBlood");
            prefabDict.Add("Prefabs/UI/Other/SamBlood", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Effects/Common/js/effect_Qian_Shield"))
        {
            GameObject resource = Resources.Load<GameObject>("Effects/Common/js/effect_Qian_Shield");
            prefabDict.Add("Effects/Common/js/effect_Qian_Shield", resource);
        }
        yield return null;
        if (!prefabDict.ContainsKey("Prefabs/Sam/ClickPoint"))
        {
            GameObject resource = Resources.Load<GameObject>("Prefabs/Sam/ClickPoint");
            prefabDict.Add("Prefabs/Sam/ClickPoint", resource);
        }
    }

    /// <summary>
    /// 获得对应的音源
    /// </summary>
    protected void GetAudioSourceOnStart()
    {
        // Preloads BGM by level index. Index 0 and any unlisted level load the normal BGM, and
        // indices 4, 9, 10 and 98 also load the boss BGM.
        switch (CurrLevel)
        {
            case 0:
            default:
                AudioController.Instance.LoadSoungResource(AudioName.BGM_NormalLevel);
                break;
            case 1:
            case 6:
            case 8:
            case 13:
                AudioController.Instance.LoadSoungResource(AudioName.BGM_FightLevel);
                break;
            case 4:
            case 9:
            case 10:
                AudioController.Instance.LoadSoungResource(AudioName.BGM_FightLevel);
                AudioController.Instance.LoadSoungResource(AudioName.BGM_Boss);
                break;
            case 98:    //王者战
                AudioController.Instance.LoadSoungResource(AudioName.BGM_FightLevel);
                AudioController.Instance.LoadSoungResource(AudioName.BGM_Boss);
                break;
        }
    }

    /// <summary>
    /// Routes a game-over type: a Sam death opens the resurrection offer and the other listed types
    /// go straight to the summary. It is ignored once a scene change has begun.
    /// </summary>
    protected void BranchToSummarizeAction(int overType)
    {
        if (isLeaveing)
        {
            return;
        }
        switch ((GameOverType)overType)
        {
            case GameOverType.EnemyFinfish:
            case GameOverType.BossBeKill:
            case GameOverType.Cheat:
                MainModeSummarizeAction(overType);
                break;
            case GameOverType.SamIsDead:
                PurchaseResurgence(overType);
                break;
        }
    }

    protected void PurchaseResurgence(int overType)
    {
        // Keeps the type so a refused resurrection can still end the game with it.
        currOverType = overType;
        StartCoroutine(YieldPurchaseResurgence());
    }

    private IEnumerator YieldPurchaseResurgence()
    {
        // Stops the round loops and the timeout penalty, which both check IsRunning, before the
        // offer appears.
        IsRunning = false;
        while (IsGuidance)
        {
            yield return null;
        }
        // Time is paused, so the 2 second delay below counts unscaled time.
        TimeScaler.Instance.PauseGame(GetInstanceID(), false);
        yield return GetYieldTimeWithoutTimeScale(2f);
        if (ResugrencePanel == null)
        {
            GameObject panelPrefab = Resources.Load<GameObject>("Prefabs/UI/Game/PurchaseResurgencePanel");
            GameObject panel = Instantiate<GameObject>(panelPrefab, canvas, false);
            panel.name = panel.name.Replace("(Clone)", string.Empty);
            ResugrencePanel = panel.GetComponent<PurchaseResugrencePanel>();
        }
        ResugrencePanel.gameObject.SetActive(true);
        // The panel is given two callbacks: paying restores play and refusing ends the game with
        // the stored type.
        ResugrencePanel.OpenPanel(IsFightLevel, PayToResurgence, NoPayToResurgence);
    }

    private void PayToResurgence()
    {
        // Releases this instance's pause and sets level health back to its starting value. In
        // fight levels the timer gains the promotion time and the running penalty coroutine is
        // stopped.
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        HealthValue = oriHealthValue;
        GameUITitle.instance.SetHealthText(HealthValue, false);
        if (IsFightLevel)
        {
            int addTime = MonitorData.Instance.PromotionStageTimeLimit;
            currTimeLimit += addTime;
            GameUITitle.instance.AddTime(addTime);
            // The added seconds are also totalled in lessTimeWhenGrade.
            lessTimeWhenGrade += addTime;
            if (FailedCor != null)
            {
                StopCoroutine(FailedCor);
                GameUITitle.instance.StopTimerWarring();
                FailedCor = null;
            }
        }
        // Play resumes, SamResurrection is broadcast, and the mission component is told a
        // resurrection happened.
        IsRunning = true;
        this.SendGlobalMsg(MsgName.SamResurrection);
        missionComponent.ResetNotResurgence();
    }

    private void NoPayToResurgence()
    {
        // Resumes time and sets IsRunning again before the summary, because GameAndUIOpertation
        // shows a panel only while IsRunning is true.
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        IsRunning = true;
        MainModeSummarizeAction(currOverType);
    }

    protected void MainModeSummarizeAction(int overType)
    {
        if (isLeaveing)
        {
            return;
        }
        //结算
        TimeScaler.Instance.ResumeGame(GetInstanceID(), true);
        // The ResumeGame call just above releases any pause held by this instance, so the 2 second
        // waits in the result coroutines use normal time.
        GameOverType gameOverType = (GameOverType)overType;
        // Reaching this method from another mode or with DeputyMissionOut is treated as an error
        // and throws.
        if (gameMode != GameModeType.MainMissonMode || gameOverType == GameOverType.DeputyMissionOut)
        {
            throw new Exception(string.Format("错误进入MainModeSummarizeAction,当前模式: {0},进入类型: {1}", gameMode, gameOverType));
        }
        // Level index -1 comes from a scene named "Level0". With guidance active it takes the
        // fixed tutorial rewards and the guidance victory panel.
        if (IsGuidance && CurrLevel == -1)
        {
            StartCoroutine(SummarizeLevelWithGuidance());
            StartCoroutine(GameAndUIOpertationWithGuidance());
            return;
        }

        // Hero level and experience are read before anything is saved, so the result panels can
        // animate from the old values.
        Dictionary<HeroInfomationType, int> originalInfo = XmlOperation.LoadHeroInfoData();
        int beginExp = originalInfo[HeroInfomationType.EXP];
        int beginLevel = originalInfo[HeroInfomationType.Level];
        // Holds whether the saved unlock value for this level is above zero. Its negation is
        // passed on as unlock, so only a level whose saved value is 0 or below gets first-clear
        // rewards.
        bool firstUnlock = XmlOperation.LoadUnlockLevelValue(CurrLevel) > 0;
        // Grade 1 for the zero-value difficulty, 3 in challenge mode and 2 otherwise.
        int grade = GetLevelGrade();
        bool isFightMaster = NoUseShopitem;
        if (gameOverType == GameOverType.Cheat)
        {
            getEXP = 200;
        }
        // Easy difficulty halves the gold earned so far, truncating: 45 becomes 22. The scene's
        // award gold added later in SummarizeLevel is not halved.
        if (MonitorData.Instance.difficulty == GameDifficulty.easy)
        {
            getGold = (int)(getGold * 0.5f);
        }

        #region 无尽结算
        // Endless mode has its own summary and panel, whatever the game-over type.
        if (isEndleddMode)
        {

            StartCoroutine(SummarizeLevelWithEndless());
            StartCoroutine(GameAndUIOpertationWithEndless(beginLevel, beginExp, grade));
            return;
        }
        #endregion
        switch (gameOverType)
        {
            case GameOverType.BossBeKill:
            case GameOverType.Cheat:
                // A boss kill on the king level with no saved unlock value plays the final dead
                // show before the victory panel; a replay uses the normal panel.
                if (CurrLevel == MonitorData.Instance.KingLevel)
                {
                    StartCoroutine(SummarizeLevel(!firstUnlock, true, grade, isFightMaster));
                    if (!firstUnlock)
                    {
                        StartCoroutine(GameAndUIOpertationWithFinal(beginLevel, beginExp, grade));
                    }
                    else
                    {
                        StartCoroutine(GameAndUIOpertation(!firstUnlock, true, beginLevel, beginExp, grade));
                    }
                }
                else
                {
                    StartCoroutine(SummarizeLevel(!firstUnlock, true, grade, isFightMaster));
                    StartCoroutine(GameAndUIOpertation(!firstUnlock, true, beginLevel, beginExp, grade));
                }
                break;
            case GameOverType.EnemyFinfish:
                // On a health-out ending the result counts as a win only when no enemies remain
                // and health is left.
                bool win = Enemies.Count == 0 && HealthValue > 0;
                StartCoroutine(SummarizeLevel(!firstUnlock, win, win ? grade : 0, isFightMaster));
                StartCoroutine(GameAndUIOpertation(!firstUnlock, win, beginLevel, beginExp, grade));
                break;
            // A Sam death is always a loss with grade 0 and no unlock.
            case GameOverType.SamIsDead:
                StartCoroutine(SummarizeLevel(false, false, 0, isFightMaster));
                StartCoroutine(GameAndUIOpertation(false, false, beginLevel, beginExp, grade));
                break;
        }
    }

    #region 奖章系统
    protected int GetLevelGrade()
    {
        // Medal grade: 1 for the difficulty whose value is zero, otherwise 3 in challenge mode and
        // 2 in any other case.
        if (MonitorData.Instance.difficulty == 0)
        {
            return 1;
        }
        if (IsChallengeMode)
        {
            return 3;
        }
        return 2;
    }
    #endregion
    /// <summary>
    /// 获得游戏开始至今时间跨度
    /// </summary>
    /// <returns></returns>
    public float GetTimeSpaceFormGameStart()
    {
        // Uses scaled Time.time, so paused periods are not counted.
        float score = Time.time - beginTime;
        return score;
    }

    protected void OnBossBeKill(params object[] paramList)
    {
        // Boss kills do not end endless runs.
        if (isEndleddMode)
        {
            return;
        }
        SummarizeAction((int)GameOverType.BossBeKill);
    }
    #endregion result

    #region resolve
    protected virtual IEnumerator GameAndUIOpertation(bool unlock, bool win, int beginLevel, int beginEXP, int grade)
    {
        // The IsRunning check lets only the first caller show a panel; later calls do nothing.
        if (IsRunning)
        {
            IsRunning = false;
            if (GameUITitle.instance.TimerIsRunning())
            {
                GameUITitle.instance.StopTimer();
            }
            this.SendGlobalMsg(MsgName.GamePause);
            this.SendGlobalMsg(MsgName.ExitGame);
            // Pause and exit are broadcast first, and the panel appears 2 scaled seconds later.
            yield return Yielders.GetWaitForSeconds(2f);
            // Victory requires health above 0 and either a win or first-clear status; every other
            // case shows the defeat panel.
            if ((unlock || win) && HealthValue > 0)
            {
                GameObject VictoryPrefab = GetPrefabInDict("Prefabs/UI/Game/Victory");
                GameObject go = Instantiate<GameObject>(VictoryPrefab, canvas, false);
                Victory victory = go.GetComponent<Victory>();
                victory.Init(beginLevel, beginEXP, grade, getGold, getEXP, MonitorData.Instance.difficulty, SamGo, unlockItemList, unlockSkillConfigList, false, SceneName.test);
            }
            else
            {
                GameObject DefeatPrefab = GetPrefabInDict("Prefabs/UI/Game/Defeat");
                GameObject go = Instantiate<GameObject>(DefeatPrefab, canvas, false);
                Defeat defeat = go.GetComponent<Defeat>();
                defeat.Init(beginLevel, beginEXP, getGold, getEXP, SamGo, unlockSkillConfigList, SceneName.test);
            }
        }
    }
    protected IEnumerator GameAndUIOpertationWithEndless(int beginLevel, int beginEXP, int grade)
    {
        if (IsRunning)
        {
            IsRunning = false;
            if (GameUITitle.instance.TimerIsRunning())
            {
                GameUITitle.instance.StopTimer();
            }
            this.SendGlobalMsg(MsgName.GamePause);
            this.SendGlobalMsg(MsgName.ExitGame);
            yield return Yielders.GetWaitForSeconds(2f);

            GameObject VictoryPrefab = GetPrefabInDict("Prefabs/UI/Game/EndlessVictory");
            GameObject go = Instantiate<GameObject>(VictoryPrefab, canvas, false);
            EndlessVictory victory = go.GetComponent<EndlessVictory>();
            // currRoundNumber has already moved on to the round that was not finished, so one less
            // is shown as the rounds survived.
            victory.Init(beginLevel, beginEXP, currRoundNumber - 1, getGold, getEXP, SamGo, unlockSkillConfigList);
        }
    }

    protected IEnumerator GameAndUIOpertationWithFinal(int beginLevel, int beginEXP, int grade)
    {
        if (IsRunning)
        {
            IsRunning = false;
            if (GameUITitle.instance.TimerIsRunning())
            {
                GameUITitle.instance.StopTimer();
            }
            this.SendGlobalMsg(MsgName.GamePause);
            this.SendGlobalMsg(MsgName.ExitGame);
            yield return Yielders.GetWaitForSeconds(2f);
            // The victory panel is created in the dead show's callback, so it appears only after
            // that show ends. The true argument marks this as the final victory.
            showModeComponent.StartDeadShow(() =>
            {
                GameObject VictoryPrefab = GetPrefabInDict("Prefabs/UI/Game/Victory");
                GameObject go = Instantiate<GameObject>(VictoryPrefab, canvas, false);
                Victory victory = go.GetComponent<Victory>();
                victory.Init(beginLevel, beginEXP, grade, getGold, getEXP, MonitorData.Instance.difficulty, SamGo, unlockItemList, unlockSkillConfigList, true, SceneName.test);
            });
        }
    }
    protected virtual IEnumerator SummarizeLevel(bool unlock, bool win, int levelGrade, bool isFightMaster)
    {
        // On a win the missions are completed, a tracking event is sent and the scene's award gold
        // is added. Difficulty is tracked as "2" for easy, "0" for normal and "1" for challenge.
        if (win)
        {
            missionComponent.CompletedMissionOnVictory(isFightMaster);
        }
        bool hasChange = false;
        if (win)
        {
            string difStr = string.Empty;
            switch (MonitorData.Instance.difficulty)
            {
                case GameDifficulty.easy:
                    difStr = "2";
                    break;
                case GameDifficulty.normal:
                    difStr = "0";
                    break;
                case GameDifficulty.challenge:
                    difStr = "1";
                    break;
            }
            TrackEvent.Instance.TrackProcess(UMTrackToken.Game_Process2, (CurrLevel + 1).ToString(), levelGrade.ToString(), difStr);
            // Scene data is read again by one-based level number to get the award gold.
            SceneDataHolder TempHolder = JsonOperation.ReadSceneDataHolder(currLevel + 1);
            int getSceneGold = TempHolder.AwradGold;
            getGold += getSceneGold;
            hasChange = true;
        }

        // First clear with health left: items the lab already owns are dropped from the reward
        // list, and the rest are unlocked, equipped and flagged. The level's unlock value is set
        // to 1. A challenge-mode win that is not a first clear stores 2.
        if (win && unlock && HealthValue > 0)
        {
            unlockItemList = JsonOperation.ReadSceneDataHolder(currLevel + 1).awrdItemList;
            Dictionary<LabType, Dictionary<ItemName, int>> LabInfoDict = XmlOperation.LoadLabInfo();
            // Iterates backwards so RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = unlockItemList.Count - 1; i >= 0; i--)
            {
                if (LabInfoDict[LabType.TowerItem].ContainsKey(unlockItemList[i]) && LabInfoDict[LabType.TowerItem][unlockItemList[i]] > 0)
                {
                    unlockItemList.RemoveAt(i);
                }
                else if (LabInfoDict[LabType.TrapItem].ContainsKey(unlockItemList[i]) && LabInfoDict[LabType.TrapItem][unlockItemList[i]] > 0)
                {
                    unlockItemList.RemoveAt(i);
                }
            }
            if (unlockItemList != null && unlockItemList.Count != 0)
            {
                XmlOperation.SaveItemUnlockInfo(unlockItemList, 1);
                XmlOperation.AutoEquiItem(unlockItemList);
                XmlOperation.AddRedTipsDataXML(SceneName.SamLab, unlockItemList);

                // The number of new towers is reported for the tower specialist tracking event.
                int count = 0;
                for (int i = 0; i < unlockItemList.Count; i++)
                {
                    if (IsTower(unlockItemList[i]))
                    {
                        count++;
                    }
                }
                MonitorData.Instance.MonitorAction(MonitorDataEventType.TowerSpecialist, count);
            }
            XmlOperation.SaveUnlockLevelValue(CurrLevel, 1);
            showModeComponent.SetStoryKeyOnSummarizeLevel(CurrLevel);
            hasChange = true;
        }
        else if (win && IsChallengeMode && HealthValue > 0)
        {
            XmlOperation.SaveUnlockLevelValue(CurrLevel, 2);
            hasChange = true;
        }

        // Experience and gold are saved before the level-up check. Any skill whose unlock level is
        // now reached and whose lab value is still 0 is unlocked, flagged and added to the list
        // the panels show.
        if (getEXP != 0 || getGold != 0)
        {
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.EXP, getEXP);
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, getGold);
            bool levelUp = XmlOperation.SetHeroLevel();
            if (levelUp)
            {
                int newLevel = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level];
                List<SkillDescrConfig> sdcList = JsonOperation.ReadSkillDescr();
                Dictionary<ItemName, int> labDict = XmlOperation.LoadLabInfo()[LabType.RoleSkill];
                List<ItemName> unlockSkillList = new List<ItemName>();
                for (int i = 0; i < sdcList.Count; i++)
                {
                    if (newLevel >= sdcList[i].Skill_UnlockLv && labDict[sdcList[i].Skill_ItemName] == 0)
                    {
                        ItemName itemName = IdToSkillName(sdcList[i].Skill_Id);
                        unlockSkillList.Add(itemName);
                        if (unlockSkillConfigList == null)
                        {
                            unlockSkillConfigList = new List<SkillDescrConfig>();
                        }
                        unlockSkillConfigList.Add(sdcList[i]);
                    }
                }
                XmlOperation.SaveSkillUnlock(unlockSkillList);
                XmlOperation.AddRedTipsDataXML(SceneName.Hero, unlockSkillList);
            }
            hasChange = true;
        }
        // The stored grade only ever rises: a grade-2 result does not overwrite a saved 3.
        if (levelGrade > XmlOperation.LoadLevelGradeValue(CurrLevel))
        {
            XmlOperation.SaveLevelGradeValue(CurrLevel, levelGrade);
            hasChange = true;
        }
        // Both save files are written in one step, one frame later, and only when something
        // changed.
        if (hasChange)
        {
            yield return null;
            XmlOperation.WriteXmlFile();
            XmlOperation.WriteLevelXmlFile();
        }
        // Outcome code 1 marks a pass and 2 a failure in TrackLevelInfo.
        if (win)
        {
            yield return null;
            TrackEvent.Instance.TrackLevelInfo(CurrLevel + 1, MonitorData.Instance.difficulty, 1);
            TrackEvent.Instance.TrackTowerSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.TrackSkillSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.PointLvPass(currLevel + 1);
            TrackEvent.Instance.PointLvCompleted(currLevel + 1);
        }
        else
        {
            yield return null;
            TrackEvent.Instance.TrackLevelInfo(CurrLevel + 1, MonitorData.Instance.difficulty, 2);
            TrackEvent.Instance.TrackTowerSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.TrackSkillSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.PointLvFail(currLevel + 1);
        }
    }
    #region 无尽模式的结算方法
    protected IEnumerator SummarizeLevelWithEndless()
    {
        bool hasChange = false;

        // Saves experience and gold, and stores the run's score as MaxScore. Skills whose unlock
        // level is reached are saved one at a time.
        if (getEXP != 0 || getGold != 0 || getScore != 0)
        {
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.EXP, getEXP);
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, getGold);
            // Uses SaveHeroInfomationValue rather than the SaveChangeHeroInfomationValue used for
            // experience and gold.
            XmlOperation.SaveHeroInfomationValue(HeroInfomationType.MaxScore, getScore);
            bool levelUp = XmlOperation.SetHeroLevel();
            if (levelUp)
            {
                int newLevel = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level];
                List<SkillDescrConfig> sdcList = JsonOperation.ReadSkillDescr();
                Dictionary<ItemName, int> labDict = XmlOperation.LoadLabInfo()[LabType.RoleSkill];

                for (int i = 0; i < sdcList.Count; i++)
                {
                    if (newLevel >= sdcList[i].Skill_UnlockLv && labDict[sdcList[i].Skill_ItemName] == 0)
                    {
                        ItemName itemName = IdToSkillName(sdcList[i].Skill_Id);
                        XmlOperation.SaveSkillUnlock(itemName);
                        XmlOperation.AddRedTipsDataXML(SceneName.Hero, new List<ItemName> { itemName });
                        if (unlockSkillConfigList == null)
                        {
                            unlockSkillConfigList = new List<SkillDescrConfig>();
                        }
                        unlockSkillConfigList.Add(sdcList[i]);

                    }
                }
            }
            hasChange = true;
        }
        if (hasChange)
        {
            yield return null;
            XmlOperation.WriteXmlFile();
            XmlOperation.WriteLevelXmlFile();
        }

        yield return null;
        TrackEvent.Instance.TrackLevelInfo(CurrLevel + 1, MonitorData.Instance.difficulty, 1);
        TrackEvent.Instance.TrackTowerSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
        TrackEvent.Instance.TrackSkillSelection(CurrLevel + 1, MonitorData.Instance.difficulty);
        TrackEvent.Instance.PointLvPass(currLevel + 1);
        TrackEvent.Instance.PointLvCompleted(currLevel + 1);
    }
    #endregion
    protected IEnumerator SummarizeLevelWithGuidance()
    {
        // The guidance level always grants the same two items and SkillC, whatever happened during
        // play, and writes the save at once.
        unlockItemList = new List<ItemName> { ItemName.Highshot, ItemName.SuperLaserGun };
        XmlOperation.AutoEquiItem(unlockItemList);
        XmlOperation.AddRedTipsDataXML(SceneName.SamLab, unlockItemList);
        int count = 0;
        for (int i = 0; i < unlockItemList.Count; i++)
        {
            if (IsTower(unlockItemList[i]))
            {
                count++;
            }
        }
        MonitorData.Instance.MonitorAction(MonitorDataEventType.TowerSpecialist, count);

        unlockSkillConfigList = new List<SkillDescrConfig>();
        unlockSkillConfigList.Add(JsonOperation.ReadSkillDescr(ItemName.SkillC));

        List<ItemName> unlockSkillList = new List<ItemName>() { ItemName.SkillC };
        XmlOperation.AutoEquiSkill(unlockSkillList);
        XmlOperation.AddRedTipsDataXML(SceneName.Hero, unlockSkillList);
        XmlOperation.WriteXmlFile();
        yield return null;
    }

    protected virtual IEnumerator GameAndUIOpertationWithGuidance()
    {
        // Like GameAndUIOpertation but always shows the guidance victory panel, and it does not
        // stop the title timer.
        if (IsRunning)
        {
            IsRunning = false;
            this.SendGlobalMsg(MsgName.GamePause);
            this.SendGlobalMsg(MsgName.ExitGame);
            yield return Yielders.GetWaitForSeconds(2f);

            GameObject VictoryPrefab = GetPrefabInDict("Prefabs/UI/Game/GuidanceVictory");
            GameObject go = Instantiate<GameObject>(VictoryPrefab, canvas, false);
            go.name = go.name.Replace("(Clone)", string.Empty);
            GuidanceVictory victory = go.GetComponent<GuidanceVictory>();
            victory.Init(SamGo, unlockItemList, unlockSkillConfigList);
        }
    }
    #endregion resolve
    #region purchase gameplay

    /// <summary>
    /// Only stores the flag; nothing else in this class reads it.
    /// </summary>
    public void OnLeaveForPurchase(bool set)
    {
        leaveForPurchase = set;
    }

    public void PurchaseForResugrence()
    {
        NoUsePurchaseForRuse = false;
    }
    /// <summary>
    /// Marks the run as having used a shop item, which loses the isFightMaster result, and deducts
    /// one of that item from the save right away.
    /// </summary>
    public void UseShopItem(ShopItemType item)
    {
        NoUseShopitem = false;
        XmlOperation.SaveChangeShopItemValue(item, -1);
        XmlOperation.WriteXmlFile();
    }
    #endregion purchase gameplay

    #region endless
    /// <summary>
    /// Creates the list on first use. The three overloads append without removing duplicates.
    /// SummarizeLevel replaces the list on a first clear, so items added here before that are
    /// dropped.
    /// </summary>
    public void UnlockItemName(ItemName item)
    {
        if (unlockItemList == null)
        {
            unlockItemList = new List<ItemName>();
        }
        unlockItemList.Add(item);
    }

    public void UnlockItemName(List<ItemName> item)
    {
        if (unlockItemList == null)
        {
            unlockItemList = new List<ItemName>();
        }
        unlockItemList.AddRange(item);
    }
    public void UnlockItemName(params ItemName[] item)
    {
        if (unlockItemList == null)
        {
            unlockItemList = new List<ItemName>();
        }
        unlockItemList.AddRange(item);
    }

    public EndlessLvConfig GetCurrEndlessConfig()
    {
        // Indexed by the displayed round minus one, not by the cycled config round used for enemy
        // data.
        return endlessLvDataHolder.GetConfig(currRoundNumber - 1);
    }
    #endregion endless
    #region tools

    protected IEnumerator GetYieldTimeWithoutTimeScale(float time)
    {
        // Waits by adding unscaledDeltaTime each frame, so it also works while timeScale is 0. A 2
        // second wait at 60 frames per second takes about 120 frames.
        float startTime = Time.realtimeSinceStartup;
        float targetTime = startTime + time;
        while (startTime < targetTime)
        {
            startTime += Time.unscaledDeltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// int转技能ItemName,无对应时返回Skill0
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    protected ItemName IdToSkillName(int id)
    {
        // Skill ids 1 to 8 map to SkillA to SkillH; any other id gives Skill0.
        switch (id)
        {
            case 1:
                return ItemName.SkillA;
            case 2:
                return ItemName.SkillB;
            case 3:
                return ItemName.SkillC;
            case 4:
                return ItemName.SkillD;
            case 5:
                return ItemName.SkillE;
            case 6:
                return ItemName.SkillF;
            case 7:
                return ItemName.SkillG;
            case 8:
                return ItemName.SkillH;
            default:
                return ItemName.Skill0;
        }
    }

    /// <summary>
    /// The six handlers registered here match the six removed in UnReceiveMsg.
    /// </summary>
    protected void ReceiveMsg()
    {
        this.RegisterGlobalMsg(MsgName.EnemyDead, OnEnemyDead);
        this.RegisterGlobalMsg(MsgName.EnemyReached, OnEnemyReached);
        this.RegisterGlobalMsg(MsgName.BuildEnergyPay, OnFinishBuilding);
        this.RegisterGlobalMsg(MsgName.EndlessOperationFinish, OnEndlessOperationEnd);
        this.RegisterGlobalMsg(MsgName.DismantleValue, OnDismantleValue);
        this.RegisterGlobalMsg(MsgName.BossBeKill, OnBossBeKill);
    }

    /// <summary>
    /// Virtual so derived levels can remove extra handlers. OnDestroy calls it.
    /// </summary>
    protected virtual void UnReceiveMsg()
    {
        this.UnRegisterGlobalMsg(MsgName.EnemyDead);
        this.UnRegisterGlobalMsg(MsgName.EnemyReached);
        this.UnRegisterGlobalMsg(MsgName.BuildEnergyPay);
        this.UnRegisterGlobalMsg(MsgName.DismantleValue);
        this.UnRegisterGlobalMsg(MsgName.BossBeKill);
        this.UnRegisterGlobalMsg(MsgName.EndlessOperationFinish);
    }
    protected bool IsTower(ItemName buildName)
    {
        // Only these six item names count as towers for the tower specialist count.
        switch (buildName)
        {
            case ItemName.AlphaLaserGun:
            case ItemName.HeavyLaser:
            case ItemName.Highshot:
            case ItemName.SuperLaserGun:
            case ItemName.ShockNovaMachine:
            case ItemName.FrostCreater:
                return true;
        }
        return false;
    }
    #endregion tools
}
