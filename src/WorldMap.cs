/*
 * Runs the world map screen: on start it reads saved progress, unlock and star tables through
 * XmlOperation and JsonOperation, marks each stage's stars, shows either a star-progress bar or
 * the open state for the current target stage, scrolls the map to that stage and wires the corner
 * buttons. Update raycasts presses against the "Area" layer, and a short press-and-release becomes
 * ClickStage or ClickWorldMap, which show a tip, open a star-payment panel, play an unlock
 * animation or open the battle window. SDK requests for video ads, follow tasks, inventory and
 * online parameters are answered later through QMsgDispatcher messages, and each SDK reply handler
 * drops replies whose instance id is not this object's. The shared pressed flag blocks input while
 * a transition runs, and toOtherScene stops Escape from leaving the map while another panel or
 * scene prefab is in front.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public partial class WorldMap : MonoBehaviour, IMsgReceiver, IMsgSender
{
    #region Field

    /// <summary>
    /// WolrdMap单例
    /// </summary>
    public static WorldMap instance;

    /// <summary>
    /// 左下UI按钮
    /// </summary>
    public RectTransform LB;
    /// <summary>
    /// 右下UI按钮
    /// </summary>
    public RectTransform RB;
    /// <summary>
    /// 左上UI按钮
    /// </summary>
    public RectTransform LU;
    /// <summary>
    /// 右上UI按钮
    /// </summary>
    public RectTransform RU;

    /// <summary>
    /// 镜头移动1像素所对应的世界距离
    /// </summary>
    public float cameraMoveDealt = 0.05f;
    /// <summary>
    /// 设备MRS
    /// </summary>
    public float DecelerationRate = 0.05f;

    /// <summary>
    /// 相机
    /// </summary>
    public Camera cam;
    /// <summary>
    /// 画布
    /// </summary>
    public Transform canvas;

    /// <summary>
    /// 战斗界面预制件
    /// </summary>
    public GameObject battlePrefab;
    /// <summary>
    /// 设置界面预制件
    /// </summary>
    public GameObject settingPrefab;

    /// <summary>
    /// 提示语句节点
    /// </summary>
    public CanvasGroup tipsCG;
    /// <summary>
    /// 提示语句节点
    /// </summary>
    public GameObject TipsGo;
    /// <summary>
    /// 提示语句节点文本
    /// </summary>
    public Text TipsText;

    /// <summary>
    /// 设置按钮
    /// </summary>
    public Button settingPanelButton;
    /// <summary>
    /// 设置面板所在节点
    /// </summary>
    [HideInInspector]
    public WorldMapSettingPanel settingPanel;


    /// <summary>
    /// Coins window; Init hands it GetGoldCount as its refresh action, and Update checks its window
    /// and TipsParent to refuse map clicks while either is visible.
    /// </summary>
    public CoinsWindow PurachaseScr;

    /// <summary>
    /// Bound to CoinBtnClick in Init.
    /// </summary>
    public Button PurachseButton;
    /// <summary>
    /// 可拖动区域
    /// </summary>
    public RectTransform TrRect;
    /// <summary>
    /// 可拖动区域的滑动裁剪区域
    /// </summary>
    public RectTransform SRRect;
    /// <summary>
    /// Scroll view of the map; its onValueChanged drives the cloud parallax in MoveCloudWithSR and
    /// keeps the star bar, gate and to-be-continued flags placed over their nodes.
    /// </summary>
    public ScrollRect SR;

    /// <summary>
    /// 角色按钮
    /// </summary>
    public Button heroButton;
    /// <summary>
    /// 商店按钮
    /// </summary>
    public Button shopButton;
    /// <summary>
    /// 实验室按钮
    /// </summary>
    public Button samLabButton;
    /// <summary>
    /// EDC按钮
    /// </summary>
    public Button endlessButton;
    /// <summary>
    /// EDC按钮的颜色组件
    /// </summary>
    public CanvasGroup endlessCG;
    /// <summary>
    /// 成就按钮
    /// </summary>
    public Button achievementButton;
    /// <summary>
    /// 幽灵按钮
    /// </summary>
    public Button SpectersButton;

    /// <summary>
    /// 标签的父节点
    /// </summary>
    [SerializeField]
    private CloudParent cp1;
    /// <summary>
    /// 标签的父节点
    /// </summary>
    [SerializeField]
    private CloudParent cp2;
    /// <summary>
    /// 标签的父节点
    /// </summary>
    [SerializeField]
    private CloudParent cp3;
    /// <summary>
    /// 云朵所在节点2
    /// </summary>
    [SerializeField]
    private RectTransform cloudRect2;
    /// <summary>
    /// 云朵所在节点3
    /// </summary>
    [SerializeField]
    private RectTransform cloudRect3;
    /// <summary>
    /// 云朵所在节点4
    /// </summary>
    [SerializeField]
    private RectTransform cloudRect4;

    /// <summary>
    /// Activated by SetSighInBtn during Init and hidden again through the public CloseSignInBtn.
    /// </summary>
    public GameObject SignInBtnGo;

    /// <summary>
    /// Bound to OnSignInBtnClick.
    /// </summary>
    public Button SignInButton;

    /// <summary>
    /// Shown when the video reward is ready, either right away in SetVideoBtn or when VideoTimer
    /// finishes, and hidden after a completed video.
    /// </summary>
    public GameObject VideoBtnGo;

    /// <summary>
    /// Bound to OnVideoBtnClick once the SDK reports a video is available.
    /// </summary>
    public Button VideoButton;


    /// <summary>
    /// Shown only after the SDK reports a follow task in OnHasFollowResult, and hidden once the
    /// follow reward is granted.
    /// </summary>
    public GameObject FaceBookBtnGo;

    /// <summary>
    /// Bound to OnFaceBookBtnClick in SetFaceBookBtn.
    /// </summary>
    public Button FaceBookButton;

    public ButtonScale VideoBtnScale;

    /// <summary>
    /// Hidden while a scene prefab or the Pnvu panel covers the map; its earlier state is kept in
    /// videoEffOri and put back when the cover closes.
    /// </summary>
    public GameObject videoEffect;

    /// <summary>
    /// Bound to BtnBack in Init, the same path Escape takes in Update.
    /// </summary>
    public Button ButtonBack;

    /// <summary>
    /// Shows "+" followed by the video reward amount from MonitorData.
    /// </summary>
    public Text VideoAwardText;

    public Text VideoTimerText;

    /// <summary>
    /// Shows the map-1 star total read by GetStarCount.
    /// </summary>
    public Text StarCountText;

    /// <summary>
    /// Refreshed by GetGoldCount after every gold change made here.
    /// </summary>
    public Text GoldCountText;

    /// <summary>
    /// Hero level set by SetHeroInfomation.
    /// </summary>
    public Text HeroLvText;

    /// <summary>
    /// Experience of the current level as a whole percent such as "25%".
    /// </summary>
    public Text ExpPercentText;

    /// <summary>
    /// Fill amount is the fraction of the current level's experience, or 1 at max level.
    /// </summary>
    public Image ExpPercentImage;

    public Image changeEffectImageParent;

    /// <summary>
    /// Transition cover: YieldLoadSceneS moves it to the pressed button and grows it to 5000 x 4000
    /// in 0.25 s, and BackToWorldMap shrinks it to 1 x 1 before hiding it.
    /// </summary>
    public RectTransform changeEffectTransformParent;

    /// <summary>
    /// Reparented under the growing cover during a transition and moved back to the cover's parent
    /// afterwards.
    /// </summary>
    public Image changeEffectImage;

    public Sprite sceneBackground;

    public AnimationCurve SamIconCurve;

    /// <summary>
    /// Full-screen mask: BackGetMask fades it out when the map opens and GetMask fades it in before
    /// a pending scene load may activate.
    /// </summary>
    public Image changeSceneMask;

    #endregion

    #region InnerField

    /// <summary>
    /// WorldMap节点.
    /// </summary>
    private RectTransform trans;

    /// <summary>
    /// 碰撞层
    /// </summary>
    private LayerMask layerMask;
    /// <summary>
    /// 战斗界面实例
    /// </summary>
    private GameObject battleWindow;
    /// <summary>
    /// 战斗界面实例
    /// </summary>
    private Battle battle;

    /// <summary>
    /// 地图UI
    /// </summary>
    public GameObject UI;
    public Image VideoImage;

    public Sprite VideoActiveSp;

    public Sprite VideoUnActiveSp;

    /// <summary>
    /// Flag over the target stage showing "current / needed" stars; hidden once that stage is open
    /// or outside the current map's range.
    /// </summary>
    public WorldMapUIFlag starBar;

    /// <summary>
    /// Star progress fill; its width is oriStarBarWidth times the star ratio.
    /// </summary>
    public RectTransform starValueRect;

    /// <summary>
    /// Star bar animator; "Loop" is set once enough stars are held and "Unlock" is triggered by
    /// StarBarUnlockAnimator.
    /// </summary>
    public Animator starAnim;

    /// <summary>
    /// Full width of starValueRect, captured on the first SetStarBarFlag call; zero means not
    /// captured yet.
    /// </summary>
    private float oriStarBarWidth;

    /// <summary>
    /// One saved unlock value per level index below Map2LevelMax; ClickStage opens level i only
    /// when entry i - 1 is above zero, and level 0 needs no entry.
    /// </summary>
    private List<int> unlockData;

    /// <summary>
    /// Story component found on this object in Init; it decides whether a first click or first
    /// finish plays a story.
    /// </summary>
    private ShowMode showMode;

    /// <summary>
    /// Red-tip lists per scene, loaded on the first ResetRedTips call and reused after that; a
    /// list's count becomes the button's badge number.
    /// </summary>
    private Dictionary<SceneName, List<string>> RedTipsData;

    //最大详情滚动距离
    private int MaxX = 0; 

    //是否按下
    private bool pressed = false;

    /// <summary>
    /// While true, Update returns before handling any key or touch.
    /// </summary>
    private bool isGuidanceing = false;

    /// <summary>
    /// 到其他场景了.
    /// </summary>
    private bool toOtherScene = false;

    /// <summary>
    /// When true, every unlocked stage goes straight to battle with no star check; set from saved
    /// promotion data, a positive inventory reply or either stage-pay message.
    /// </summary>
    private bool stagePayed;

    /// <summary>
    /// Only read in Update, where an active panel refuses map clicks.
    /// </summary>
    private GameObject StagePayPanelGo;

    private StagePayPanel StagePayPanel;

    /// <summary>
    /// Grade panel created by GetGradePanel; Update refuses map clicks while it is active.
    /// </summary>
    private GameObject gradeGo;

    private GradePanel gradePanel;

    /// <summary>
    /// Created on the first star shortage and reused for later ones.
    /// </summary>
    private GameObject payStarGo;

    private PayStarPanel payStarPanel;

    /// <summary>
    /// StageStarList is indexed by level index and gives the star total needed to open that level.
    /// </summary>
    private StageStarDataHolder stageStarDataHolder;

    /// <summary>
    /// Follow panel created on the first follow-button click.
    /// </summary>
    private GameObject followGo;

    private FollowPanel followPanel;

    /// <summary>
    /// Sign-in panel created on the first sign-in click.
    /// </summary>
    private GameObject SignInAwardGo;

    private SignInAwardPanel SignInPanel;

    /// <summary>
    /// A new instance is made from PnvuPrefab on each UsePnvu call.
    /// </summary>
    private GameObject pnvuGo;

    private PnvuPanel pnvuPanel;

    public GameObject PnvuPrefab;

    /// <summary>
    /// 金币动画控制器
    /// </summary>
    private GoldAnimControler goldAnim;

    /// <summary>
    /// Whether videoEffect was active before a cover hid it.
    /// </summary>
    private bool videoEffOri;

    /// <summary>
    /// Star total from LoadTotalLevelGrade(0), compared against StageStarList for unlock checks.
    /// </summary>
    private int currTotalLvGrade = 0;

    /// <summary>
    /// Gold to deduct in OnStarUnlock, computed in OpenPayStarPanel as missing stars times
    /// StarPrice.
    /// </summary>
    private int totalCost = 0;

    /// <summary>
    /// Star requirement of the level the pay panel was opened for.
    /// </summary>
    private int targetStar = 0;

    /// <summary>
    /// Missing stars, targetStar minus currTotalLvGrade.
    /// </summary>
    private int currLess = 0;

    /// <summary>
    /// Index of a level finished for the first time since the last visit, or -1; set by
    /// LastFinishedLevel and read by the story and grade-panel checks.
    /// </summary>
    private int firstFinishLv;

    /// <summary>
    /// Parsed from the active scene name in Awake; selects the map-1 or map-2 stage layout and
    /// focus table.
    /// </summary>
    private SceneName currWorldMap;

    /// <summary>
    /// 1 while OnlineParamOperation waits for an SDK reply, 0 otherwise; the reply handlers reset
    /// it.
    /// </summary>
    private int onlineOperType;

    /// <summary>
    /// Which online parameter the pending request was for, so OnGetOnlineParamOK knows how to read
    /// the reply.
    /// </summary>
    private OnlineParam currOnlineOperationKey;

    #endregion

    #region OnStart/Destroy

    /// <summary>
    /// Runs before Start: publishes the instance, finds which map scene this is, and sizes the
    /// scroll area so Init's focus step can then move it.
    /// </summary>
    private void Awake()
    {
        instance = this;
        string name = SceneManager.GetActiveScene().name;
        // Enum.Parse throws when the scene name is not a SceneName member, so each scene using
        // this component must have a matching enum name.
        currWorldMap = (SceneName)Enum.Parse(typeof(SceneName), name);
        // Sets the scroll rect sizes, MaxX and the starting map position; SetFocusPosition in Init
        // later replaces that position for most target stages.
        CheckResolution();
    }

    /// <summary>
    /// 开始
    /// </summary>
    private void Start()
    {
        // The settings data is loaded at most once; isLoaded is static and so stays set across
        // scene loads.
        if (!XmlOperation.isLoaded)
        {
            XmlOperation.FirstLoadSettingData();
        }
        // Init does all scene setup in a fixed order; see the comments inside it.
        Init();
    }
    /// <summary>
    /// 当该节点销毁时.
    /// </summary>
    private void OnDestroy()
    {
        // Unregisters every message registered in ReceiveMsg so the dispatcher no longer calls
        // this destroyed object.
        UnReceiveMsg();
    }
    /// <summary>
    /// 初始化方法
    /// </summary>
    private void Init()
    {
        // Only colliders on the "Area" layer are hit by the raycast in GetCurrPressArea.
        layerMask = LayerMask.GetMask("Area");
        // trans is kept as this object's RectTransform.
        trans = GetComponent<RectTransform>();
        ButtonBack.onClick.AddListener(BtnBack);
        //读取星级需求表.
        stageStarDataHolder = JsonOperation.ReadStageStarDataHolder();
        //得到关卡解锁表.
        unlockData = new List<int>();

        // Fills unlockData for every level index below Map2LevelMax, covering both maps.
        for (int i = 0; i < MonitorData.Instance.Map2LevelMax; i++)
        {
            int lvStatue = XmlOperation.LoadUnlockLevelValue(i);
            unlockData.Add(lvStatue);
        }
        //判断是否有新解锁的关卡.
        int foucasLv;
        // LastFinishedLevel rewrites the found "True" flag to "Done" on disk, so each first-finish
        // story and grade check runs for one visit only.
        bool hasFirstFinfish = LastFinishedLevel(out foucasLv, out firstFinishLv);
        //注册Msg
        ReceiveMsg();

        // Inventory is queried at most once per session through OnceTryGet, and only when the
        // stage pass is not already saved; the reply arrives in OnGetInventoryOK.
        stagePayed = PromotionDataInstance.Instance.IsStagePayer();
        if(!stagePayed && !MonitorData.Instance.OnceTryGet)
        {
            MonitorData.Instance.OnceTryGet = true;
            TryGetInventory();
        }
        //设置场景的按键
        GetScenceButton();
        //检查红点.
        ResetRedTips();
        // Must run before SetEnableArea, because the star checks and star bar read
        // currTotalLvGrade.
        GetStarCount();
        //设置不同状态的关卡.
        SetEnableArea(hasFirstFinfish);

        // Invoking the listener once with the current position places the clouds straight away
        // instead of waiting for the first scroll.
        SR.onValueChanged.AddListener(MoveCloudWithSR);
        SR.onValueChanged.Invoke(SR.normalizedPosition);

        GetGoldCount();

        SetHeroInfomation();

        // One random noise value is shared by all three cloud parents.
        float noise = UnityEngine.Random.Range(-1.0f,1.0f);
        cp1.BeginRun(noise);
        cp2.BeginRun(noise);
        cp3.BeginRun(noise);

        //播放背景音.
        AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap, 1f, true);
        showMode = GetComponent<ShowMode>();
        //初始化对话系统.
        showMode.InitInWorldMap(canvas.gameObject);
        //进入地图时的对话系统触发.
        GetEventOnFirstFinish(hasFirstFinfish);

        settingPanelButton.onClick.AddListener(OnSettingButtonClick);
        PurachseButton.onClick.AddListener(CoinBtnClick);
        // The coins window calls GetGoldCount after a purchase so the gold text stays current.
        PurachaseScr.SetAction(GetGoldCount);

        //动画!
        StartCoroutine(BackGetMask());

        // Asks the SDK for online parameters one at a time; see OnlineParamOperation.
        StartCoroutine(OnlineParamOperation());

        // The battle window is created and initialised hidden now, so GetBattleWindow only has to
        // show it.
        InitBattleWindow();
    }

    /// <summary>
    /// Acts only when a level was finished for the first time: if a localized finish story exists
    /// it plays, and for KingLevel the story's callback EndlessAppear fades the endless button in;
    /// a first finish of level 0 is also sent as PointShunt1(1).
    /// </summary>
    private void GetEventOnFirstFinish(bool hasFirstFinfish)
    {
        if (hasFirstFinfish)
        {
            if (HaveStory(firstFinishLv))
            {
                if (firstFinishLv == MonitorData.Instance.KingLevel)
                {
                    showMode.GetStoryOnWorldMapEnter(firstFinishLv, EndlessAppear);
                }
                else
                {
                    showMode.GetStoryOnWorldMapEnter(firstFinishLv);
                }
            }


            if (firstFinishLv == 0)
            {
                TrackEvent.Instance.PointShunt1(1);
            }
        }
    }

    /// <summary>
    /// Works through a queue of online parameters in order, AutoGradePanel then EnemyHealth. Each
    /// getter sends its request and returns true, which sets onlineOperType to 1; the coroutine
    /// then waits frame by frame until OnGetOnlineParamOK or OnGetOnlineParamFailed sets it back to
    /// 0, so currOnlineOperationKey still names the pending request when its reply is read. A
    /// getter returning false sends nothing, and the queue moves on after a frame.
    /// </summary>
    private IEnumerator OnlineParamOperation()
    {
        onlineOperType = 0;
        List<OnlineParam> opList = new List<OnlineParam>();
        opList.Add(OnlineParam.AutoGradePanel);
        opList.Add(OnlineParam.EnemyHealth);
        while (opList.Count > 0)
        {
            OnlineParam type = opList[0];
            currOnlineOperationKey = type;
            switch (type)
            {
                case OnlineParam.AutoGradePanel:
                    onlineOperType = GetAutoGradePanel() ? 1 : 0;
                    break;
                case OnlineParam.EnemyHealth:
                    onlineOperType = GetEnmeyParam() ? 1 : 0;
                    break;
                default:
                    break;
            }
            // One frame passes before the wait loop starts.
            yield return null;

            // Stays here until a reply handler with this instance id resets the flag.
            while (onlineOperType == 1)
            {
                yield return null;
            }

            // The finished request leaves the queue only after its reply, so requests never
            // overlap.
            opList.RemoveAt(0);
            yield return null;
        }
    }

    /// <summary>
    /// Requests the auto grade panel switch only when the level just finished for the first time
    /// has index 2 or 5 and the player has not graded yet; otherwise returns false and sends
    /// nothing.
    /// </summary>
    private bool GetAutoGradePanel()
    {
        if (firstFinishLv == 2 && XmlOperation.GetPromotionData(PromotionData.IsGraded) == 0)
        {
            SDKInterface.Instance().GetOnlineParam(GetInstanceID(), OnlineParam.AutoGradePanel);
            return true;
        }
        if (firstFinishLv == 5 && XmlOperation.GetPromotionData(PromotionData.IsGraded) == 0)
        {
            SDKInterface.Instance().GetOnlineParam(GetInstanceID(), OnlineParam.AutoGradePanel);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Always sends the enemy health request and returns true, so the queue waits for its reply.
    /// </summary>
    private bool GetEnmeyParam()
    {
        SDKInterface.Instance().GetOnlineParam(GetInstanceID(), OnlineParam.EnemyHealth);
        return true;
    }

    /// <summary>
    /// A failed reply for this instance only releases the queue; no values change.
    /// </summary>
    private void OnGetOnlineParamFailed(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        onlineOperType = 0;
    }

    /// <summary>
    /// Reads the reply for the pending key. For AutoGradePanel, only the text "1" opens the grade
    /// panel; any other or unparsable text does not. For EnemyHealth, the text is
    /// "easy|normal|challenge" in invariant culture, for example "1.2|1.0|0.8" stores 1.2, 1.0 and
    /// 0.8 in MonitorData; with fewer than three fields the stored values stay as they were.
    /// </summary>
    private void OnGetOnlineParamOK(object[] paramList)
    {
       int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        string result = (string)paramList[1];
        if (currOnlineOperationKey == OnlineParam.AutoGradePanel)
        {
            int value = 0;
            if (int.TryParse(result, out value) && value == 1)
            {
                GetGradePanel();
            }
            Debug.Log("AutoGradePanel: "+value);
        }
        else if (currOnlineOperationKey == OnlineParam.EnemyHealth)
        {
            string[] param = result.Split('|');
            if(param.Length >= 3)
            {
                float easy = float.Parse(param[0], CultureInfo.InvariantCulture);
                MonitorData.Instance.easyHealthOnlineParam = easy;
                float normal = float.Parse(param[1], CultureInfo.InvariantCulture);
                MonitorData.Instance.normalHealthOnlineParam = normal;
                float challenge = float.Parse(param[2], CultureInfo.InvariantCulture);
                MonitorData.Instance.challengeHealthOnlineParam = challenge;

                Debug.Log(string.Format("easy: {0} normal: {1} challenge: {2}", easy, normal, challenge));
            }

        }
        // Releases OnlineParamOperation to move to the next request.
        onlineOperType = 0;
    }

    /// <summary>
    /// Queries the stage-pass purchase only on iPhone and Android players.
    /// </summary>
    private void TryGetInventory()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            SDKInterface.Instance().TryGetInventory(PurchaseType.StagePay, GetInstanceID());
        }
    }

    /// <summary>
    /// A true result saves the stage-pay flag through PromotionDataInstance and sets stagePayed;
    /// false changes nothing. The stage display is not rebuilt here.
    /// </summary>
    private void OnGetInventoryOK(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;

        bool result = (bool) paramList[1];
        if (result)
        {
            PromotionDataInstance.Instance.SaveToStagePayFlag();

            stagePayed = true;
        }

    }

    /// <summary>
    /// When the coins shop is marked coming soon, a sound and tip are shown instead; otherwise
    /// toOtherScene is set so Escape does not leave the map while the coins window is open.
    /// </summary>
    private void CoinBtnClick()
    {
        //如果是未开放界面，返回
        if (MonitorData.Instance.Commingsoon)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true, 0, false, 1f);
            DisplayTips(LTLocalization.GetText("Common_ComingSoon"));
            return;
        }
        toOtherScene = true;
        CoinsWindow.instance.OnCoinsButtonClick(null);
    }

    /// <summary>
    /// Each cloud layer's x is -normalizedX * 6114 * speed - 1216. At normalized 0 all three sit at
    /// -1216; at 1, cloudRect4 (0.4) reaches -3661.6, cloudRect3 (0.2) -2438.8 and cloudRect2 (0.1)
    /// -1827.4, so the layers drift at different rates. y is forced to 0 and z to a fixed depth per
    /// layer.
    /// </summary>
    private void MoveCloudWithSR(Vector2 arg0)
    {
        float posX = -1*arg0.x * 6114*cloudMoveSpeed - 1216;
        float posX2 = -1 * arg0.x * 6114 * cloudMoveSpeed2 - 1216;
        float posX3 = -1 * arg0.x * 6114 * cloudMoveSpeed3 - 1216;

        Vector3 pos = cloudRect2.localPosition;
        pos.Set(posX3, 0, 2300);
        cloudRect2.localPosition = pos;

        pos = cloudRect3.localPosition;
        pos.Set(posX2, 0, 2200);
        cloudRect3.localPosition = pos;

        pos = cloudRect4.localPosition;
        pos.Set(posX, 0, 2100);
        cloudRect4.localPosition = pos;
    }

    /// <summary>
    /// Parallax factors applied to cloudRect4, cloudRect3 and cloudRect2 in that order.
    /// </summary>
    private float cloudMoveSpeed = 0.4f;
    private float cloudMoveSpeed2 = 0.2f;
    private float cloudMoveSpeed3 = 0.1f;

    /// <summary>
    /// Shows hero level and progress in the current level. The level is 1-based, so
    /// AttributeData[lv - 1] holds that level's data: percent = (EXP - RequireExp) /
    /// ToNextLevelExp. Example: RequireExp 100, ToNextLevelExp 200 and EXP 150 give 0.25, shown as
    /// "25%". At HeroMaxLevel or above the bar is full and shows "100%".
    /// </summary>
    void SetHeroInfomation()
    {
        Dictionary<HeroInfomationType, int> heroInfomationData = XmlOperation.LoadHeroInfoData();
        int lv = heroInfomationData[HeroInfomationType.Level];
        LTLocalization.SetText(HeroLvText, lv.ToString());
        if (lv < MonitorData.Instance.HeroMaxLevel)
        {
            HeroDataHolder holder = JsonOperation.ReadHeroDataHolder();
            int currentExp = heroInfomationData[HeroInfomationType.EXP];
            int currentLevelExp = currentExp - (holder.AttributeData[lv - 1].RequireExp);
            float percent = (float)currentLevelExp / (float)holder.AttributeData[lv - 1].ToNextLevelExp;
            ExpPercentImage.fillAmount = percent;
            // "p0" formats a whole percent in the current culture; spaces that a culture puts
            // before the percent sign are removed.
            string percentStr = percent.ToString("p0").Replace(" ",string.Empty);
            LTLocalization.SetText(ExpPercentText, percentStr);
        }
        else
        {
            ExpPercentImage.fillAmount = 1;
            LTLocalization.SetText(ExpPercentText,"100%");
        }
    }

    /// <summary>
    /// The total comes from map index 0, the same value the unlock checks compare with.
    /// </summary>
    void GetStarCount()
    {
        currTotalLvGrade = XmlOperation.LoadTotalLevelGrade(0);
        string grade = currTotalLvGrade.ToString();
        LTLocalization.SetText(StarCountText, grade);
    }

    /// <summary>
    /// Public so the coins window and the gold animation can call it back after gold changes.
    /// </summary>
    public void GetGoldCount()
    {
        Dictionary<HeroInfomationType, int> heroInfomationData = XmlOperation.LoadHeroInfoData();
        int gold = heroInfomationData[HeroInfomationType.Gold];
        LTLocalization.SetText(GoldCountText, gold.ToString());
    }

    /// <summary>
    /// 设置按钮的回调
    /// </summary>
    void OnSettingButtonClick()
    {
        // The settings panel is created under UI on the first click and reused after that.
        if (settingPanel == null)
        {
            settingPanel = Instantiate(settingPrefab, UI.transform,false).GetComponent<WorldMapSettingPanel>();
        }
        // Keeps Escape from leaving the map while the settings panel is open.
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        settingPanel.OpenWindow();
    }

    /// <summary>
    /// 本关卡是否有剧情
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private bool HaveStory(int level)
    {
        string key = string.Format("Plot_Tri_{0}_{1}_{2}", level, StoryType.FinishLevel, 0);
        return LTLocalization.HaveText(key);
    }

    /// <summary>
    /// 最后通关关卡以及所有通关关卡
    /// </summary>
    /// <param name="focusLv"></param>
    /// <param name="firstFinishLv"></param>
    /// <returns></returns>
    private bool LastFinishedLevel(out int focusLv,out int firstFinishLv)
    {
        focusLv = -1;
        firstFinishLv = -1;
        Dictionary<string, string> lvFinIsFir = XmlOperation.LoadAllFirstFinishLevel();
        for (int i = 0; i < MonitorData.Instance.MaxLevelIndex; i++)
        {
            string lvName = XmlOperation.GetLvNameWithIndex(i);
            if (lvFinIsFir.ContainsKey(lvName))
            {
                if (lvFinIsFir[lvName] == "True")
                {
                    XmlOperation.SaveFirstFinishLevelValue(i,"Done");
                    XmlOperation.WriteLevelXmlFile();
                    focusLv = i;
                    firstFinishLv = i;

                    return true;
                }
                else if (lvFinIsFir[lvName] == "Done")
                {
                    focusLv = i;
                }
                
            }

        }

        return false;
    }
    #region 按钮爱攻击
    /// <summary>
    /// 设置场景跳转的按钮
    /// </summary>
    void GetScenceButton()
    {
        samLabButton.onClick.AddListener(BtnSamLab);
        Text labText = samLabButton.transform.Find("Text").GetComponent<Text>();
        LTLocalization.GetText(labText, "WorldMap_SamLab");

        achievementButton.onClick.AddListener(BtnAchievement);

        heroButton.onClick.AddListener(BtnHero);

        SpectersButton.onClick.AddListener(BtnSpecters);

        Text shopText = shopButton.transform.Find("Text").GetComponent<Text>();
        LTLocalization.GetText(shopText, "WorldMap_Shop");
        shopButton.onClick.AddListener(BtnShop);
        
        // "WaveText" and "Text" are child names the endless button must have, or Find returns
        // null.
        Text endlessWaveText = endlessButton.transform.Find("WaveText").GetComponent<Text>();
        int maxWave = XmlOperation.LoadHeroInfoData()[HeroInfomationType.MaxWave];
        endlessWaveText.text = maxWave.ToString();
        Text endlessText = endlessButton.transform.Find("Text").GetComponent<Text>();
        LTLocalization.GetText(endlessText, "WorldMap_Endless");
        endlessButton.onClick.AddListener(OnEndlessModeClick);

        // Video availability is only asked when the promotion data allows the video button.
        if (PromotionDataInstance.Instance.CheckVideoButton())
        {
            SDKInterface.Instance().HasVideo(GetInstanceID(), string.Empty);
        }

        if (NeedDisplayFollowBtn())
        {
            SDKInterface.Instance().HasFollowTask(GetInstanceID());
        }

        SetSighInBtn();
    }

    /// <summary>
    /// The sign-in button is shown on every visit; the panel decides what can be claimed.
    /// </summary>
    private void SetSighInBtn()
    {
        SignInBtnGo.SetActive(true);
        SignInButton.onClick.AddListener(OnSignInBtnClick);
    }

    /// <summary>
    /// Public so the sign-in panel can hide the button.
    /// </summary>
    public void CloseSignInBtn()
    {
        SignInBtnGo.SetActive(false);
    }

    /// <summary>
    /// Loaded from Resources and placed under UI.
    /// </summary>
    private void GetSighInPanel()
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/UI/WorldMap/SignInAwardPanel");
        SignInAwardGo = Instantiate(go, UI.transform, false);
        SignInPanel = SignInAwardGo.GetComponent<SignInAwardPanel>();
    }

    /// <summary>
    /// The panel is created on the first click and reused; it receives this map when opened.
    /// </summary>
    void OnSignInBtnClick()
    {
        if (SignInAwardGo == null)
        {
            GetSighInPanel();
        }

        SignInPanel.Open(this);
    }

    /// <summary>
    /// A FaceBookFollow value of 0 means the follow reward has not been granted; OnFollowCompleted
    /// sets it to 1.
    /// </summary>
    private bool NeedDisplayFollowBtn()
    {
        return XmlOperation.GetPromotionData(PromotionData.FaceBookFollow) == 0;
    }

    /// <summary>
    /// The follow panel is created on the first click; its confirm action calls GotoFollowFaceBook.
    /// </summary>
    void OnFaceBookBtnClick()
    {
        if (followGo == null)
        {
            GetFollowPanel();
        }

        followPanel.Open(GotoFollowFaceBook);
    }

    /// <summary>
    /// Music pauses while the follow page is open; OnFollowCompleted resumes it.
    /// </summary>
    void GotoFollowFaceBook()
    {
        AudioController.Instance.BGMPause();
        SDKInterface.Instance().GotoFollow(GetInstanceID(), MonitorData.Instance.FaceBookFollowAwarad);
    }

    void SetFaceBookBtn()
    {
        FaceBookBtnGo.SetActive(true);

        FaceBookButton.onClick.AddListener(OnFaceBookBtnClick);
    }

    /// <summary>
    /// A true result for this instance shows and binds the follow button.
    /// </summary>
    private void OnHasFollowResult(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;

        bool result = (bool)paramList[1];
        if (result)
        {
            SetFaceBookBtn();
        }
    }

    /// <summary>
    /// Music resumes for any reply to this instance. Only an award above zero marks the follow as
    /// done, adds that much gold, saves, closes the panel, hides the button and plays the gold
    /// animation, which refreshes the gold text when it ends.
    /// </summary>
    private void OnFollowCompleted(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        AudioController.Instance.BGMPlay();

        int awrad = (int)paramList[1];
        if (awrad > 0)
        {
            XmlOperation.SavePromotionData(PromotionData.FaceBookFollow, 1, true);

            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, awrad);
            XmlOperation.WriteXmlFile();
            AudioController.Instance.SoundPlay(AudioName.Shop_Buy, transform, false, true, 0, false, 1f);
            followPanel.OnCloseClick();
            followGo.SetActive(false);
            FaceBookBtnGo.SetActive(false);
            GetGoldAnim().Create(GetGoldCount);
        }
    }

    /// <summary>
    /// Public; the follow panel is parented to this object rather than UI.
    /// </summary>
    public void GetFollowPanel()
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/UI/WorldMap/FaceBookFollowPanel");
        followGo = Instantiate(go, transform, false);
        followPanel = followGo.GetComponent<FollowPanel>();
    }

    /// <summary>
    /// Called once the SDK reports a video. If the cool-down has passed the button shows now;
    /// otherwise VideoTimer shows it at the time PromotionDataInstance returns.
    /// </summary>
    void SetVideoBtn()
    {
        VideoButton.onClick.AddListener(OnVideoBtnClick);
        VideoAwardText.text = "+" + MonitorData.Instance.PromotionVideoAwarad.ToString();
        videoEffect.gameObject.SetActive(true);
        DateTime targetTime;
        bool isCan = PromotionDataInstance.Instance.TimeToGetVideo(out targetTime);
        if (isCan)
        {
            VideoBtnGo.SetActive(true);
        }
        else
        {
            StartCoroutine(VideoTimer(targetTime));
        }
    }

    /// <summary>
    /// Music pauses while the ad plays; OnVideoCompleted resumes it.
    /// </summary>
    private void OnVideoBtnClick()
    {
        AudioController.Instance.BGMPause();
        SDKInterface.Instance().ShowVideoAd(GetInstanceID(), string.Empty);
    }

    /// <summary>
    /// A true result for this instance sets up the video button.
    /// </summary>
    private void OnHasVideoResult(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;

        bool result = (bool)paramList[1];
        if (result)
        {
            SetVideoBtn();
        }
    }

    /// <summary>
    /// Music resumes for any reply to this instance. On success the video reward is added to gold
    /// and saved, the watch time is recorded, the button hides, and VideoTimer shows it again after
    /// PromotionVideoIntervalMIn minutes.
    /// </summary>
    private void OnVideoCompleted(object[] paramList)
    {
        int instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID()) return;
        AudioController.Instance.BGMPlay();

        bool result = (bool)paramList[1];
        if (result)
        {
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionVideoAwarad);
            XmlOperation.WriteXmlFile();
            GetGoldAnim().Create(GetGoldCount);
            PromotionDataInstance.Instance.SetVideoDate();
            VideoBtnGo.SetActive(false);
            StartCoroutine(VideoTimer(DateTime.Now.AddMinutes(MonitorData.Instance.PromotionVideoIntervalMIn)));

            TrackEvent.Instance.TrackCount(UMTrackToken.WorldMap_Video);
        }
    }

    /// <summary>
    /// Waits the remaining whole seconds, truncated: 90.7 s left gives a 90 s wait; then shows the
    /// video button.
    /// </summary>
    IEnumerator VideoTimer(DateTime targetTime)
    {
        TimeSpan ts = targetTime - DateTime.Now;
        int totalSec = (int)ts.TotalSeconds;
        yield return Yielders.GetWaitForSeconds(totalSec);
        VideoBtnGo.SetActive(true);
    }

    /// <summary>
    /// The gold animation controller is found by the object name "GoldAnimControler" on first use
    /// and cached.
    /// </summary>
    public GoldAnimControler GetGoldAnim()
    {
        if (goldAnim == null)
        {
            GameObject go = GameObject.Find("GoldAnimControler");
            goldAnim = go.GetComponent<GoldAnimControler>();
        }
        return goldAnim;
        
    }
    #endregion

    #region GradeFunction
    /// <summary>
    /// Public; each call instantiates a new grade panel from Resources and initialises it.
    /// </summary>
    public void GetGradePanel()
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/UI/WorldMap/GradePanel");
        gradeGo = Instantiate(go, transform,false);
        gradePanel = gradeGo.GetComponent<GradePanel>();
        gradePanel.Init();
    }
    #endregion
    #region StarUnlock

    /// <summary>
    /// Public; the pay-star panel is parented to this object.
    /// </summary>
    public void GetPayStarPanel()
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/UI/WorldMap/PayStarPanel");
        payStarGo = Instantiate(go, transform,false);
        payStarPanel = payStarGo.GetComponent<PayStarPanel>();
    }

    /// <summary>
    /// An index outside StageStarList has no requirement and returns false. Example: a requirement
    /// of 12 with 9 stars held returns true.
    /// </summary>
    private bool IsNotEnoughStarForLv(int levelIndex)
    {
        if (levelIndex < 0 || levelIndex >= stageStarDataHolder.StageStarList.Count)
            return false;

        int needStage = stageStarDataHolder.StageStarList[levelIndex];
        return currTotalLvGrade < needStage;
    }

    /// <summary>
    /// Computes the missing stars and their price before opening the panel. Example: requirement
    /// 12, 9 stars held and StarPrice 50 give currLess 3 and totalCost 150. Buying calls
    /// OnStarUnlock; lacking gold calls NeedMoreGold.
    /// </summary>
    private void OpenPayStarPanel(int levelIndex)
    {
        targetStar = stageStarDataHolder.StageStarList[levelIndex];

        int price = MonitorData.Instance.StarPrice;
        currLess = targetStar - currTotalLvGrade;
        totalCost = currLess * price;

        payStarPanel.Open(currTotalLvGrade, targetStar, currLess, levelIndex, price, totalCost,OnStarUnlock,NeedMoreGold);
    }

    /// <summary>
    /// Deducts totalCost, saves, marks the clicked level as paid and refreshes gold; then after 1 s
    /// the target stage's star bar turns into stars and after 0.5 s more the battle opens. The pay
    /// record uses targetClickIndex and the star swap uses targetStageIndex.
    /// </summary>
    private void OnStarUnlock()
    {
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, -totalCost);
        XmlOperation.WriteXmlFile();
        XmlOperation.SaveChangeStagePayData(targetClickIndex,true);
        GetGoldCount();
        StartCoroutine(YieldUnlockStage(1,0.5f,()=> { ChangeStarBarToStarGrade(targetStageIndex); },ToBattle));
    }

    /// <summary>
    /// Opens the coins window and has it reopen the pay panel with its current values when it
    /// closes.
    /// </summary>
    private void NeedMoreGold()
    {
        CoinsWindow.instance.OnCoinsButtonClick(CoinsPanelBackToStarPanel);
    }

    private void CoinsPanelBackToStarPanel()
    {
        payStarPanel.OpenWithoutSet();
    }

    /// <summary>
    /// Stage 0 and the endless index have no star bar, so nothing changes for them. Other stages
    /// hide the bar and switch their "Level{index + 1}" node's star from the static sprite to its
    /// animator.
    /// </summary>
    private void ChangeStarBarToStarGrade(int stageIndex,bool now = false)
    {
        if (stageIndex == 0 || stageIndex == MonitorData.Instance.endlessLevelIndex) return;
        starBar.gameObject.SetActive(false);
        Transform parent = GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level"+(stageIndex+1)).transform;
        Transform star = parent.Find("Star");
        star.gameObject.SetActive(true);
        SpriteRenderer starSR = star.GetComponent<SpriteRenderer>();
        starSR.enabled = false;
        Animator anim = star.GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = true;
        }
    }

    /// <summary>
    /// Captures the full bar width once, fills the bar and adds the flag's repositioning to the
    /// scroll listener; each call adds another listener.
    /// </summary>
    private void SetStarBarFlag(Transform lvTarget,int currValue, int targetValue)
    {
        if (oriStarBarWidth == 0)
        {
            oriStarBarWidth = starValueRect.sizeDelta.x;
        }

        Transform badge = lvTarget.Find("Badge");
        SetStarBarImage(badge,currValue, targetValue);
        
        SR.onValueChanged.AddListener(starBar.SetWithValueChange);
    }

    /// <summary>
    /// Text reads "current / target". The fill ratio is current / target, capped at 1: 9 of 12
    /// gives 0.75 of the full width and 15 of 12 gives the full width. At a ratio of 1 or more the
    /// "Loop" animation starts.
    /// </summary>
    private void SetStarBarImage(Transform badge,int currValue,int targetValue)
    {
        string grade = string.Format("{0} / {1}", currValue, targetValue);
        if (badge == null)
        {
            starBar.SetText(grade,true);
        }
        else
        {
            starBar.SetText(badge,grade,true);
        }
       
        float scale = currValue > targetValue ? 1 : (float)currValue / targetValue;
        float value = oriStarBarWidth * scale;
        Vector2 size = starValueRect.sizeDelta;
        size.x = value;

        starValueRect.sizeDelta = size;

        if (scale >= 1)
        {
            starAnim.SetBool("Loop",true);
        }
    }

    /// <summary>
    /// Plays the purchase sound and the bar's "Unlock" trigger.
    /// </summary>
    private void StarBarUnlockAnimator()
    {
        AudioController.Instance.SoundPlay(AudioName.PurchaseButton, transform, false, true, 0, false, 1f);
        starAnim.SetTrigger("Unlock");
    }

    /// <summary>
    /// pressed stays true for the whole sequence, so no clicks or transitions start during it:
    /// unlock animation, wait, first action, second wait, second action, then pressed is cleared.
    /// Either action may be null.
    /// </summary>
    private IEnumerator YieldUnlockStage(float wait,float wait2,Action ac,Action ac2)
    {
        pressed = true;
        StarBarUnlockAnimator();
        yield return Yielders.GetWaitForSeconds(wait);
        if(ac != null)
        {
            ac();
        }
        yield return Yielders.GetWaitForSeconds(wait2);
        if (ac2 != null)
        {
            ac2();
        }
        pressed = false;
    }

    /// <summary>
    /// Public. Deducts cost gold, sets the hero to HeroMaxLevel, unlocks every skill still locked,
    /// saves and refreshes the texts. The shop effect and videoEffect are hidden while the panel
    /// shows; the panel's close callback restores them and runs ac.
    /// </summary>
    public void UsePnvu(int cost,Action ac)
    {
        if(Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);
        }
        pnvuGo = Instantiate(PnvuPrefab, transform, false);
        pnvuPanel = pnvuGo.GetComponent<PnvuPanel>();
        pnvuPanel.Init(()=> {
        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(true);
        }
            if (ac != null)
            {
                ac();
            }

            videoEffect.SetActive(videoEffOri);
        });
        // Read when the panel closes, so it must hold the state from before videoEffect is hidden
        // on the next line.
        videoEffOri = videoEffect.activeInHierarchy;
        videoEffect.SetActive(false);
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, -cost);
        XmlOperation.SetHeroLevel(MonitorData.Instance.HeroMaxLevel);
        UnlockAllSkill();
        GetGoldCount();
        XmlOperation.WriteXmlFile();
        SetHeroInfomation();
    }

    /// <summary>
    /// Collects skills A to H whose saved value is 0, saves them as unlocked and adds them to the
    /// Hero red tips so the hero button badge counts them. Nothing is written when all are already
    /// unlocked.
    /// </summary>
    private void UnlockAllSkill()
    {
        List<ItemName> skilList = new List<ItemName>();

        Dictionary<ItemName, int> txtList = XmlOperation.LoadLabInfo()[LabType.RoleSkill];
        if (txtList[ItemName.SkillA] == 0)
        {
            skilList.Add(ItemName.SkillA);
        }
        if (txtList[ItemName.SkillB] == 0)
        {
            skilList.Add(ItemName.SkillB);
        }
        if (txtList[ItemName.SkillC] == 0)
        {
            skilList.Add(ItemName.SkillC);
        }
        if (txtList[ItemName.SkillD] == 0)
        {
            skilList.Add(ItemName.SkillD);
        }
        if (txtList[ItemName.SkillE] == 0)
        {
            skilList.Add(ItemName.SkillE);
        }
        if (txtList[ItemName.SkillF] == 0)
        {
            skilList.Add(ItemName.SkillF);
        }
        if (txtList[ItemName.SkillG] == 0)
        {
            skilList.Add(ItemName.SkillG);
        }
        if (txtList[ItemName.SkillH] == 0)
        {
            skilList.Add(ItemName.SkillH);
        }
        if (skilList.Count > 0)
        {
            XmlOperation.SaveSkillUnlock(skilList);
            XmlOperation.AddRedTipsDataXML(SceneName.Hero, skilList);
        }
    }

    #endregion

    #region BackToWorldMap

    /// <summary>
    /// Public; refreshes hero info and lets Escape leave the map again.
    /// </summary>
    public void BackToWorldMap()
    {
        SetHeroInfomation();
        toOtherScene = false;
    }


    /// <summary>
    /// Public; closes a scene prefab. The cover shrinks to 1 x 1 in 0.25 s, and only then is the
    /// effect image returned to its parent, videoEffect restored and pressed and toOtherScene
    /// cleared, so input stays blocked until the shrink ends. Red tips are refreshed from the
    /// cached RedTipsData.
    /// </summary>
    public void BackToWorldMap(GameObject currGo)
    {
        SetHeroInfomation();
        if (MonitorData.Instance.needDisplayBattle)
        {
            battle.ResetScene();
        }
        currGo.SetActive(false);
        changeEffectTransformParent.DOSizeDelta(Vector2.one, 0.25f).OnComplete(()=> {
            changeEffectTransformParent.gameObject.SetActive(false);
            changeEffectImage.transform.SetParent(changeEffectTransformParent.parent);
            changeEffectImage.transform.position = Vector2.zero;
            changeEffectImage.gameObject.SetActive(false);
            videoEffect.SetActive(videoEffOri);
            pressed = false;
            toOtherScene = false;
        });
        ResetRedTips();
        GetGoldCount();

        if(Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(true);
        }
    }

    #endregion
    #region 场景跳转

    /// <summary>
    /// pressed is set here so neither a second click nor Escape can start another load.
    /// </summary>
    public void BtnBack()
    {
        if (pressed)
        {
            return;
        }
        pressed = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        StartCoroutine(YieldLoadMain());
    }

    /// <summary>
    /// The Main scene loads in the background, but activation is held until the mask has faded in.
    /// </summary>
    IEnumerator YieldLoadMain()
    {
        //载入到Main界面.
        MonitorData.Instance.SetLoadScene(SceneName.Main, SceneName.WorldMap);
        AsyncOperation oc = SceneManager.LoadSceneAsync("Main");
        oc.allowSceneActivation = false;
        yield return StartCoroutine(GetMask());
        oc.allowSceneActivation = true;
    }

    /// <summary>
    /// Same pattern as the other scene buttons: ignored while pressed, otherwise toOtherScene
    /// blocks Escape and LoadSceneS sets pressed.
    /// </summary>
    public void BtnAchievement()
    {
        if (pressed)
        {
            return;
        }
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        LoadSceneS("Achievement");
    }

    /// <summary>
    /// Opens the shop scene prefab the same way as the other scene buttons.
    /// </summary>
    public void BtnShop()
    {
        if (pressed)
        {
            return;
        }
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        LoadSceneS("Shop");
    }

    /// <summary>
    /// Public; the battle window also calls it as a callback.
    /// </summary>
    public void BtnSamLab()
    {
        if (pressed)
        {
            return;
        }
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        LoadSceneS("SamLab");
    }

    /// <summary>
    /// Public; the battle window also calls it as a callback.
    /// </summary>
    public void BtnHero()
    {
        if (pressed)
        {
            return;
        }
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        LoadSceneS("Hero");
    }

    /// <summary>
    /// Opens the specters scene prefab the same way as the other scene buttons.
    /// </summary>
    public void BtnSpecters()
    {
        if (pressed)
        {
            return;
        }
        toOtherScene = true;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
        LoadSceneS("Specters");
    }

    /// <summary>
    /// Marks pressed so only one transition runs, and remembers whether videoEffect was active
    /// before hiding it.
    /// </summary>
    void LoadSceneS(string sceneName)
    {
        if (pressed)
        {
            return;
        }
        pressed = true;
        videoEffOri = videoEffect.activeInHierarchy;
        videoEffect.SetActive(false);
        StartCoroutine(YieldLoadSceneS(sceneName));
    }

    /// <summary>
    /// The cover starts at the UI object the EventSystem has selected, normally the pressed button.
    /// One frame passes after activation before the cover grows to 5000 x 4000 in 0.25 s, and the
    /// scene prefab opens once it finishes.
    /// </summary>
    IEnumerator YieldLoadSceneS(string sceneName)
    {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        Vector3 pos = go.transform.position;
        changeEffectTransformParent.position = pos;
        changeEffectImage.gameObject.SetActive(true);
        changeEffectImage.transform.SetParent(changeEffectTransformParent);
        changeEffectTransformParent.gameObject.SetActive(true);
        yield return null;
        Tweener co = changeEffectTransformParent.DOSizeDelta(new Vector2(5000, 4000), 0.25f);
        yield return co.WaitForCompletion();

        LoadScenePrefab(sceneName);
    }

    /// <summary>
    /// Reuses a child named "Scene" plus the name, for example "SceneShop", or loads that prefab
    /// from Resources; "(Clone)" is stripped so the next Find hits the instance.
    /// </summary>
    void LoadScenePrefab(string sceneName)
    {
        Transform scene = transform.Find("Scene"+sceneName);
        if (scene == null)
        {
            GameObject prefab = null;
            prefab = Resources.Load<GameObject>("Prefabs/UI/WorldMap/Scene" + sceneName);
            scene = Instantiate(prefab, transform, false).transform;
            scene.name = scene.name.Replace("(Clone)", string.Empty);
        }
        scene.gameObject.SetActive(true);
    }

    #endregion
    #region DisplayTips

    /// <summary>
    /// The current tip fade, kept so a new tip can stop it.
    /// </summary>
    Sequence seq;

    /// <summary>
    /// A running fade is killed so a new tip restarts from the beginning. The box width is the
    /// text's preferred width plus 450, then the tip fades in over UIChangeDuration, stays 1 s and
    /// fades out.
    /// </summary>
    public void DisplayTips(string content)
    {
        if (seq == null)
        {
            seq = DOTween.Sequence();
        }
        if (seq.IsPlaying())
        {
            seq.Kill();
        }
        LTLocalization.SetText(TipsText, content);
        float baseWidth = TipsText.preferredWidth;
        RectTransform rt = TipsGo.GetComponent<RectTransform>();
        float resultWidth = baseWidth + 450;
        Vector2 size = rt.sizeDelta;
        size.x = resultWidth;
        rt.sizeDelta = size;
        seq = DOTween.Sequence();
        seq.Append(tipsCG.DOFade(1, MonitorData.Instance.UIChangeDuration)).AppendInterval(1).Append(tipsCG.DOFade(0, MonitorData.Instance.UIChangeDuration));
    }
    #endregion


    /// <summary>
    /// For level indexes 0 to 10, reports whether each of three fixed achievements is above zero;
    /// any other level leaves all three true.
    /// </summary>
    private void GetFinishAchiWithLv(int lv,out bool c0, out bool c1, out bool c2)
    {
        c0 = true; c1 = true; c2 = true;
        switch (lv)
        {
            case 0:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster1] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage1] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.FullFirepower] > 0;
                break;
            case 1:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster2] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage2] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.Ubiquity] > 0;
                break;
            case 2:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster3] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage3] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.CollectGarbage] > 0;
                break;
            case 3:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster4] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ThiefStage4] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.TheBestPartner] > 0;
                break;
            case 4:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster5] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage5] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.AllDone] > 0;
                break;
            case 5:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster6] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage6] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.ScarecrowStage6] > 0;
                break;
            case 6:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster7] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ThiefStage7] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.Kaboom] > 0;
                break;
            case 7:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster8] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ChestStage8] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.TedParty] > 0;
                break;
            case 8:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster9] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.ThiefStage9] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.Surprise] > 0;
                break;
            case 9:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster10] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.SoEasy1] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.TedPartyAgain] > 0;
                break;
            case 10:
                c0 = XmlOperation.LoadAchievementData()[AchievementName.StageMaster11] > 0;
                c1 = XmlOperation.LoadAchievementData()[AchievementName.SoEasy2] > 0;
                c2 = XmlOperation.LoadAchievementData()[AchievementName.Yummi] > 0;
                break;
        }
    }

    #region ComeBack

    /// <summary>
    /// Aspect = width / height, split into bands at 1.5, 1.78 and 2. Each band copies the sizes
    /// from GetWorldMapPositionSetting to both scroll rects, MaxX and the map start position. The
    /// first three bands also scale the four corner groups by GetResolutionScale; above 2 their
    /// scale is left unchanged. Example: 1920 x 1080 is 1.78 to two places, so it falls in the
    /// second band with scale 0.82.
    /// </summary>
    private void CheckResolution()
    {
        float width = Screen.width;
        float hight = Screen.height;
        float persent = width / hight;

        Vector3 scale;

        float sn = GetResolutionScale(persent, width);
        scale = new Vector3(sn, sn, 1);

        Vector3 srSize, wmSize;
        int maxX;
        GetWorldMapPositionSetting(persent, width, out srSize, out wmSize, out maxX);

        if (persent <= 1.5f)
        {
            if (width <= 1920 / 2 + 1)
            {
                SRRect.sizeDelta = srSize;

                TrRect.sizeDelta = srSize;

                MaxX = maxX;

                TrRect.GetChild(0).localPosition = wmSize;
            }
            else
            {
                SRRect.sizeDelta = srSize;

                TrRect.sizeDelta = srSize;

                MaxX = maxX;

                TrRect.GetChild(0).localPosition = wmSize;
            }

            LB.localScale = scale;
            RB.localScale = scale;
            LU.localScale = scale;
            RU.localScale = scale;
        }
        else if (persent <= 1.78f)
        {
            SRRect.sizeDelta = srSize;

            TrRect.sizeDelta = srSize;

            MaxX = maxX;

            TrRect.GetChild(0).localPosition = wmSize;

            LB.localScale = scale;
            RB.localScale = scale;
            LU.localScale = scale;
            RU.localScale = scale;
        }
        else if (persent <= 2f)
        {
            SRRect.sizeDelta = srSize;

            TrRect.sizeDelta = srSize;

            MaxX = maxX;

            TrRect.GetChild(0).localPosition = wmSize;

            LB.localScale = scale;
            RB.localScale = scale;
            LU.localScale = scale;
            RU.localScale = scale;
        }
        else
        {
            SRRect.sizeDelta = srSize;

            TrRect.sizeDelta = srSize;

            MaxX = maxX;

            TrRect.GetChild(0).localPosition = wmSize;
        }

    }

    /// <summary>
    /// Example: 960 x 640 is exactly 1.5 with width at most 961, giving 0.82; 1024 x 768 is 1.33
    /// but wider than 961, giving 0.62; 2160 x 1080 is exactly 2, giving 0.93; anything above 2
    /// gives 1.
    /// </summary>
    float GetResolutionScale(float percent, float width)
    {
        if (percent <= 1.5f)
        {
            if (width <= 1920 / 2f + 1)
            {
                return 0.82f;
            }
            else
            {
                return 0.62f;
            }
        }
        else if (percent <= 1.78f)
        {
            return 0.82f;
        }
        else if (percent <= 2f)
        {
            return 0.93f;
        }
        else
        {
            return 1f;
        }
    }

    #endregion
    #region Gate

    /// <summary>
    /// Reads the current target stage, marks the stages of this map, sets the flags over the
    /// map-switch nodes and scrolls to the target. Map 1 puts a to-be-continued flag over the
    /// WorldMap2 node and hides its fog; map 2 puts a gate flag over WorldMapPre, showing map-1
    /// stars against TotalLevelGrade, and a to-be-continued flag over the WorldMap node.
    /// OnStagePayed calls this again with no story.
    /// </summary>
    private void SetEnableArea(bool hasStory)
    {
        targetStageIndex = XmlOperation.GetCurrTargetStageIndex();
        Transform parent = transform.Find("ChildTransform/ScrollRect/WroldMap/Parent");

        string worldMapTag = string.Empty;
        string nextWorldMapStr = string.Empty;
        if (currWorldMap == SceneName.WorldMap)
        {
            SetWorldMap1(hasStory, parent);

            nextWorldMapStr = "WorldMap_NextWorld";
            worldMapTag = "WorldMap2";

            string path = "Canvas/ChildTransform/ScrollRect/WroldMap/Parent/"+worldMapTag;
            Transform tr = GameObject.Find(path).transform;
            SetToBecontinnue(tr);
            GameObject fogGo = tr.Find("Fog").gameObject;
            fogGo.SetActive(false);
        }
        else if (currWorldMap == SceneName.WorldMap2)
        {
            SetWorldMap2(hasStory, parent);

            nextWorldMapStr = "WorldMap_PreviewWorld";
            worldMapTag = "WorldMapPre";

            string path = "Canvas/ChildTransform/ScrollRect/WroldMap/Parent/" + worldMapTag;
            Transform tr = GameObject.Find(path).transform;
            string next = string.Format("{0} / {1}", XmlOperation.LoadTotalLevelGrade(1),MonitorData.Instance.TotalLevelGrade);
            SetGate(tr, nextWorldMapStr, next);

            string path2 = "Canvas/ChildTransform/ScrollRect/WroldMap/Parent/" + "WorldMap";
            Transform tr2 = GameObject.Find(path2).transform;
            SetToBecontinnue(tr2);
        }


        SetFocusPosition(targetStageIndex, parent);
    }

    /// <summary>
    /// 设置WorldMap1的关卡
    /// </summary>
    /// <param name="hasStory">是否有剧情</param>
    private void SetWorldMap1(bool hasStory, Transform tr)
    {
        //所有之前已通关的关卡有星级了.
        for (int i = 0; i < targetStageIndex && i < MonitorData.Instance.Map1LevelMax; i++)
        {
            // Every stage before the target in map 1 shows its star frame, and lights one star
            // child per earned grade: grade 2 lights children 1 and 0, and grade 3 also shows the
            // badge's "AllDone".
            int lvGrade = XmlOperation.LoadLevelGradeValue(i);
            Transform go = tr.GetChild(i);
            Transform star = go.Find("Star");
            star.gameObject.SetActive(true);
            if (lvGrade > 0)
            {
                Transform badge = go.Find("Badge");
                if (lvGrade == 3)
                {
                    badge.Find("AllDone").gameObject.SetActive(true);
                }

                star.gameObject.SetActive(true);

                for (int j = lvGrade - 1; j >= 0; j--)
                {
                    star.GetChild(j).gameObject.SetActive(true);
                }
            }
        }

        //目标关卡最高星级
        int targetStarValue = XmlOperation.LoadLevelGradeValue(targetStageIndex);
        bool hasStagePayedAndNot3Star = XmlOperation.GetStagePayData(targetStageIndex);
        bool isNotEnoughStarForLv = IsNotEnoughStarForLv(targetStageIndex);
        string firstS = XmlOperation.LoadFirstClickLevel(targetStageIndex);
        //当前解锁新星级.
        if (targetStageIndex < MonitorData.Instance.Map1LevelMax)
        {
            // The target stage shows as open when the game pass is bought, this stage is paid, it
            // already has stars, it is the first stage, or it was clicked before ("Done") and the
            // stars suffice; otherwise the star bar shows progress toward its requirement.
            if (stagePayed || hasStagePayedAndNot3Star || targetStarValue > 0||targetStageIndex == 0 || (firstS.Equals("Done") && !isNotEnoughStarForLv))
            {
                Transform star = tr.GetChild(targetStageIndex).Find("Star");
                star.gameObject.SetActive(true);
                for (int i = targetStarValue - 1; i >= 0; i--)
                {
                    star.GetChild(i).gameObject.SetActive(true);
                }
                starBar.gameObject.SetActive(false);
                SpriteRenderer starSR = star.GetComponent<SpriteRenderer>();
                starSR.enabled = false;
                Animator anim = star.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.enabled = true;
                }
            }
            else
            {
                // The requirement is read from the star table again, for the target stage's index.
                int stage = JsonOperation.ReadStageStarDataHolder().StageStarList[targetStageIndex];

                Transform parent = GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level" + (targetStageIndex + 1)).transform;

                SetStarBarFlag(parent,currTotalLvGrade, stage);
            }
        }
        // Past map 1's last stage there is no bar here; the endless button may appear instead.
        if(targetStageIndex >= MonitorData.Instance.Map1LevelMax)
        {
            starBar.gameObject.SetActive(false);

            SetEndlessModeBtn(hasStory);

            
        }
    }

    /// <summary>
    /// 设置WorldMap2的关卡
    /// </summary>
    /// <param name="hasStory">是否有剧情</param>
    private void SetWorldMap2(bool hasStory, Transform tr)
    {
        //所有之前已通关的关卡有星级了.
        for (int i = MonitorData.Instance.Map1LevelMax; i < targetStageIndex && i < MonitorData.Instance.Map2LevelMax; i++)
        {
            // Map 2 children start at Map1LevelMax; with Map1LevelMax 14, level index 16 is child
            // 2.
            int index = i - MonitorData.Instance.Map1LevelMax;
            int lvGrade = XmlOperation.LoadLevelGradeValue(i);
            Transform go = tr.GetChild(index);
            Transform star = go.Find("Star");
            star.gameObject.SetActive(true);
            if (lvGrade > 0)
            {
                Transform badge = go.Find("Badge");
                if (lvGrade == 3)
                {
                    badge.Find("AllDone").gameObject.SetActive(true);
                }

                star.gameObject.SetActive(true);

                for (int j = lvGrade - 1; j >= 0; j--)
                {
                    star.GetChild(j).gameObject.SetActive(true);
                }
            }
        }

        //目标关卡最高星级
        int targetStarValue = XmlOperation.LoadLevelGradeValue(targetStageIndex);
        bool hasStagePayedAndNot3Star = XmlOperation.GetStagePayData(targetStageIndex);
        bool isNotEnoughStarForLv = IsNotEnoughStarForLv(targetStageIndex);
        string firstS = XmlOperation.LoadFirstClickLevel(targetStageIndex);
        //当前解锁新星级.
        if (targetStageIndex >= MonitorData.Instance.Map1LevelMax && targetStageIndex != MonitorData.Instance.Map2LevelMax)
        {
            int index = targetStageIndex - MonitorData.Instance.Map1LevelMax;
            if (stagePayed || hasStagePayedAndNot3Star || targetStarValue > 0 || targetStageIndex == 0 || (firstS.Equals("Done") && !isNotEnoughStarForLv))
            {
                Transform star = tr.GetChild(index).Find("Star");
                star.gameObject.SetActive(true);
                for (int i = targetStarValue - 1; i >= 0; i--)
                {
                    star.GetChild(i).gameObject.SetActive(true);
                }
                starBar.gameObject.SetActive(false);

                SpriteRenderer starSR = star.GetComponent<SpriteRenderer>();
                starSR.enabled = false;
                Animator anim = star.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.enabled = true;
                }
            }
            else
            {
                int stage = JsonOperation.ReadStageStarDataHolder().StageStarList[targetStageIndex];

                Transform parent = GameObject.Find("Canvas/ChildTransform/ScrollRect/WroldMap/Parent/Level" + (targetStageIndex + 1)).transform;

                SetStarBarFlag(parent,currTotalLvGrade, stage);
            }
        }
        // A target outside map 2's range hides the bar.
        if (targetStageIndex < MonitorData.Instance.Map1LevelMax || targetStageIndex >= MonitorData.Instance.Map2LevelMax)
        {
            starBar.gameObject.SetActive(false);
        }

        // On map 2 the endless button is checked whatever the target stage.
        SetEndlessModeBtn(hasStory);


    }

    /// <summary>
    /// 设置WorldMap的切换箭头
    /// </summary>
    /// <param name="sceneName"></param>
    private void SetWorldMapBtn(string sceneName)
    {
    }

    /// <summary>
    /// Scrolls the map content to a fixed x for each target index. Map 1: indexes 0 and 1 keep
    /// CheckResolution's position, 2 to 9 have set offsets, higher ones use MaxX. Map 2: 14 to 21
    /// have set offsets, below 14 uses -1218 and above 21 uses MaxX.
    /// </summary>
    private void SetFocusPosition(int level, Transform parent)
    {
        if (currWorldMap == SceneName.WorldMap)
        {
            switch (level)
            {
                case 0:
                case 1:
                    break;
                case 2:
                    TrRect.GetChild(0).localPosition = new Vector3(-1218, 0, 0);
                    break;
                case 3:
                    TrRect.GetChild(0).localPosition = new Vector3(-1970, 0, 0);
                    break;
                case 4:
                    TrRect.GetChild(0).localPosition = new Vector3(-2210, 0, 0);
                    break;
                case 5:
                    TrRect.GetChild(0).localPosition = new Vector3(-2720, 0, 0);
                    break;
                case 6:
                    TrRect.GetChild(0).localPosition = new Vector3(-3150, 0, 0);
                    break;
                case 7:
                    TrRect.GetChild(0).localPosition = new Vector3(-3620, 0, 0);
                    break;
                case 8:
                    TrRect.GetChild(0).localPosition = new Vector3(-4156, 0, 0);
                    break;
                case 9:
                    TrRect.GetChild(0).localPosition = new Vector3(-4760, 0, 0);
                    break;
                default:
                    TrRect.GetChild(0).localPosition = new Vector3(MaxX, 0, 0);
                    break;
            }
        }
        else if (currWorldMap == SceneName.WorldMap2)
        {
            switch (level)
            {
                case 14:
                    TrRect.GetChild(0).localPosition = new Vector3(-1682, 0, 0);
                    break;
                case 15:
                    TrRect.GetChild(0).localPosition = new Vector3(-2403, 0, 0);
                    break;
                case 16:
                    TrRect.GetChild(0).localPosition = new Vector3(-2700, 0, 0);
                    break;
                case 17:
                    TrRect.GetChild(0).localPosition = new Vector3(-3184, 0, 0);
                    break;
                case 18:
                    TrRect.GetChild(0).localPosition = new Vector3(-3700, 0, 0);
                    break;
                case 19:
                    TrRect.GetChild(0).localPosition = new Vector3(-4083, 0, 0);
                    break;
                case 20:
                    TrRect.GetChild(0).localPosition = new Vector3(-4570, 0, 0);
                    break;
                case 21:
                    TrRect.GetChild(0).localPosition = new Vector3(-5182, 0, 0);
                    break;
                default:
                    if (level <= 14)
                    {
                        TrRect.GetChild(0).localPosition = new Vector3(-1218, 0, 0);
                    }
                    else
                    {
                        TrRect.GetChild(0).localPosition = new Vector3(MaxX, 0, 0);
                    }
                    break;
            }
        }
        // Resets the clouds to their x = -1216 start; Init then recomputes them from the real
        // scroll position.
        MoveCloudWithSR(new Vector2(0,0));
    }

    /// <summary>
    /// Used as the story callback on the KingLevel first finish.
    /// </summary>
    void EndlessAppear()
    {
        endlessCG.DOFade(1,MonitorData.Instance.UIChangeDuration);
        Debug.Log("1");
    }

    /// <summary>
    /// The button becomes visible when KingLevel has stars or any endless wave is recorded, but not
    /// when a story is about to play, since EndlessAppear then fades it in; otherwise its alpha
    /// stays as set.
    /// </summary>
    private void SetEndlessModeBtn(bool hasStory)
    {
        bool shouldAppear = (XmlOperation.LoadLevelGradeValue(MonitorData.Instance.KingLevel) > 0 || XmlOperation.LoadHeroInfoData()[HeroInfomationType.MaxWave] > 0);
        if (shouldAppear && !hasStory)
        {
            endlessCG.alpha = 1;
        }
    }

    /// <summary>
    /// Alpha below 1, including mid-fade, counts as not available. A click targets the endless
    /// level index with scene Level99 and goes to battle.
    /// </summary>
    private void OnEndlessModeClick()
    {
        if (endlessCG.alpha < 1)
        {
            return;
        }
        targetClickIndex = MonitorData.Instance.endlessLevelIndex;
        targetLoadSceneName = SceneName.Level99;
        toOtherScene = true;
        ToBattle();
    }

    /// <summary>
    /// The "GateFlag" flag under the canvas is placed on the node's "Star" child and follows
    /// scrolling through the added listener.
    /// </summary>
    private void SetGate(Transform Tr, string str,string str2)
    {
        Transform parent = Tr.Find("Star");
        WorldMapUIFlag flag = canvas.Find("GateFlag").GetComponent<WorldMapUIFlag>();
        flag.SetText(parent, LTLocalization.GetText(str),true,str2);
        SR.onValueChanged.AddListener(flag.SetWithValueChange);
    }

    /// <summary>
    /// Same as SetGate with the "ToBeContinnueFlag" flag and the localized to-be-continued text.
    /// </summary>
    private void SetToBecontinnue(Transform Tr)
    {
        Transform parent = Tr.Find("Star");
        WorldMapUIFlag flag = canvas.Find("ToBeContinnueFlag").GetComponent<WorldMapUIFlag>();
        flag.SetText(parent, LTLocalization.GetText("WorldMap_ToBeContinued"), true);
        SR.onValueChanged.AddListener(flag.SetWithValueChange);
    }
    #endregion


    #region 红点系统

    /// <summary>
    /// For the hero, lab and shop buttons, the first child is a badge shown with the list count
    /// when that scene has entries and hidden otherwise; achievements are counted in
    /// SetRightAchievementRedTips.
    /// </summary>
    private void ResetRedTips()
    {
        if (RedTipsData == null)
        {
            RedTipsData = XmlOperation.LoadRedTipsData();
        }
        if (RedTipsData.ContainsKey(SceneName.Hero) && RedTipsData[SceneName.Hero].Count > 0)
        {
            Transform redTips = heroButton.transform.GetChild(0);
            redTips.gameObject.SetActive(true);
            Text tipsText = redTips.GetChild(0).GetComponent<Text>();
            LTLocalization.SetText(tipsText, RedTipsData[SceneName.Hero].Count.ToString());
        }
        else
        {
            Transform redTips = heroButton.transform.GetChild(0);
            redTips.gameObject.SetActive(false);
        }
        if (RedTipsData.ContainsKey(SceneName.SamLab) && RedTipsData[SceneName.SamLab].Count > 0)
        {
            Transform redTips = samLabButton.transform.GetChild(0);
            redTips.gameObject.SetActive(true);
            Text tipsText = redTips.GetChild(0).GetComponent<Text>();
            LTLocalization.SetText(tipsText, RedTipsData[SceneName.SamLab].Count.ToString());
        }
        else
        {
            Transform redTips = samLabButton.transform.GetChild(0);
            redTips.gameObject.SetActive(false);
        }
        if (RedTipsData.ContainsKey(SceneName.Shop) && RedTipsData[SceneName.Shop].Count > 0)
        {
            Transform redTips = shopButton.transform.GetChild(0);
            redTips.gameObject.SetActive(true);
            Text tipsText = redTips.GetChild(0).GetComponent<Text>();
            LTLocalization.SetText(tipsText, RedTipsData[SceneName.Shop].Count.ToString());
        }
        else
        {
            Transform redTips = shopButton.transform.GetChild(0);
            redTips.gameObject.SetActive(false);
        }
        if (RedTipsData.ContainsKey(SceneName.Achievement) && RedTipsData[SceneName.Achievement].Count > 0)
        {
            SetRightAchievementRedTips();
        }
        else
        {
            Transform redTips = achievementButton.transform.GetChild(0);
            redTips.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks the achievement red-tip list backwards. Entries whose achievement value is 0 or
    /// ushort.MaxValue are removed from the saved red tips; the rest are counted. Example: values
    /// 1, 0 and 65535 give a badge of 1 and remove two entries. An entry that is not an
    /// AchievementName name makes Enum.Parse throw.
    /// </summary>
    private void SetRightAchievementRedTips()
    {
        Transform redTips = achievementButton.transform.GetChild(0);
        Text tipsText = redTips.GetChild(0).GetComponent<Text>();
        int count = 0;
        var list = RedTipsData[SceneName.Achievement];
        Dictionary<AchievementName, int> dic = XmlOperation.LoadAchievementData();
        for (int i = list.Count - 1; i >= 0;i--)
        {
            AchievementName name = (AchievementName)Enum.Parse(typeof(AchievementName), list[i]);
            if(dic[name] == 0 || dic[name] == ushort.MaxValue)
            {
                XmlOperation.RemoveRedTipsDataXML(SceneName.Achievement, list[i]);
            }
            else
            {
                count++;
            }
        }
        bool shouldDisplay = count > 0;
        if (shouldDisplay)
        {
            LTLocalization.SetText(tipsText, count.ToString());
            redTips.gameObject.SetActive(true);
        }
        else
        {
            redTips.gameObject.SetActive(false);
        }
    }
    #endregion


    /// <summary>
    /// Returns nothing while pressed. Otherwise a ray from the mouse through cam hits only "Area"
    /// colliders, and the "Light" sibling under the hit's parent is returned; Update later reads
    /// that parent's name to decide what was clicked.
    /// </summary>
    private GameObject GetCurrPressArea()
    {
        if (pressed)
        {
            return null;
        }
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            GameObject light = hit.transform.parent.Find("Light").gameObject;

            return light;
        }
        return null;
    }

    /// <summary>
    /// Input is ignored during guidance and while pressed. Escape leaves for Main only when nothing
    /// else is in front; the mouse branches are an else chain, so a frame with Escape handles no
    /// touch.
    /// </summary>
    void Update ()
    {
        if (isGuidanceing == true)
        {
            return;
        }

        if (pressed)
        {
            return;
        }
        #region Back
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!toOtherScene)
            {
                BtnBack();
            }
        }
        #endregion
        #region mouse
        else if (Input.GetMouseButtonDown(0))
        {
            // With any panel in front, the press is recorded as the zero vector so the release is
            // ignored.
            if ((battleWindow != null && battle.window.gameObject.activeInHierarchy) || 
                (PurachaseScr != null && PurachaseScr.window.gameObject.activeInHierarchy) ||
                (PurachaseScr != null && PurachaseScr.TipsParent.gameObject.activeInHierarchy)
                || (StagePayPanelGo != null && StagePayPanelGo.gameObject.activeInHierarchy) || 
                (settingPanel != null && settingPanel.gameObject.activeInHierarchy)
                || (gradeGo != null && gradeGo.activeInHierarchy) || 
                (payStarGo != null && payStarGo.activeInHierarchy) || 
                (followGo != null && followGo.activeInHierarchy) || 
                (SignInAwardGo != null && SignInAwardGo.activeInHierarchy))
            {
                downPoint = new Vector3();
                pressAreaLight = null;
                return;
            }
            // The press point is kept and the pressed area lights up.
            downPoint = Input.mousePosition;

            pressAreaLight = GetCurrPressArea();
            if(pressAreaLight != null)
            {
                pressAreaLight.SetActive(true);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // A zero downPoint means no valid press, which also covers a press made exactly at
            // screen origin.
            if(downPoint == new Vector3())
            {
                return;
            }

            Vector3 upPoint = Input.mousePosition;

            // Screen-pixel distance between press and release; only 20 px or less counts as a
            // click, larger moves are drags.
            float dealt = Vector3.Distance(upPoint, downPoint);

            if (dealt >= 60)
            {
            }
            else if (dealt <= 20 && pressAreaLight != null)
            {
                // A parent name with "Level", such as "Level3", is a stage; one with "WorldMap"
                // switches maps.
                string goName = pressAreaLight.transform.parent.name;
                if (goName.Contains("Level"))
                {
                    ClickStage(goName);
                }
                else if (goName.Contains("WorldMap"))
                {
                    ClickWorldMap(goName);
                }
            }
            // The highlight turns off on every handled release.
            if(pressAreaLight != null)
            {
                pressAreaLight.SetActive(false);
            }
        }
        #endregion
    }


    /// <summary>
    /// "WorldMapPre" and "WorldMap2" set the scene pair in MonitorData and start loading through
    /// LoadingScene; other names do nothing.
    /// </summary>
    private void ClickWorldMap(string goName)
    {
        if (goName == "WorldMapPre")
        {
            Debug.Log("WorldMapPre");
            MonitorData.Instance.SetLoadScene(SceneName.WorldMap, SceneName.WorldMap2);
            StartLoadLevelScen();
        }
        else if (goName == "WorldMap2")
        {
            Debug.Log("WorldMap2");
            MonitorData.Instance.SetLoadScene(SceneName.WorldMap2, SceneName.WorldMap);
            StartLoadLevelScen();
        }
    }

    /// <summary>
    /// 0-based index of the clicked level, or the endless index.
    /// </summary>
    private int targetClickIndex;
    /// <summary>
    /// Saved current target stage index, set in SetEnableArea.
    /// </summary>
    private int targetStageIndex;
    /// <summary>
    /// Scene enum of the clicked level, passed to the battle window.
    /// </summary>
    private SceneName targetLoadSceneName;

    /// <summary>
    /// Zero vector means there is no valid press.
    /// </summary>
    private Vector3 downPoint;

    /// <summary>
    /// Highlight of the pressed area, or null.
    /// </summary>
    private GameObject pressAreaLight;

    /// <summary>
    /// "Level7" gives index 6 and scene Level7. Checks run in order: the coming-soon cutoff shows a
    /// tip; a locked level shows a tip formatted with the index, which is the previous level's
    /// 1-based number; a paid level or the endless index goes to battle; too few stars opens the
    /// pay panel; a first click on the current target (except index 0) plays the unlock animation
    /// before battle; anything else goes to battle.
    /// </summary>
    private void ClickStage(string goName)
    {
        targetClickIndex = int.Parse(goName.Replace("Level", string.Empty)) - 1;
        targetLoadSceneName = (SceneName)Enum.Parse(typeof(SceneName), goName);
        bool lvHasUnlock = targetClickIndex == 0 || unlockData[targetClickIndex - 1] > 0;
        bool stageHasPay = XmlOperation.GetStagePayData(targetClickIndex);
        bool isNotEnoughStarForLv = IsNotEnoughStarForLv(targetClickIndex);
        string first = XmlOperation.LoadFirstClickLevel(targetClickIndex);
        if (MonitorData.Instance.Commingsoon2 && targetClickIndex >= MonitorData.Instance.CommingsoonIndex)
        {
            string str = LTLocalization.GetText("WorldMap_ToBeContinued");
            DisplayTips(str);
        }
        else if (!lvHasUnlock)
        {
            string str = string.Format(LTLocalization.GetText("WolrdMap_StageLockTips"), targetClickIndex);
            DisplayTips(str);
        }
        else if ((stagePayed || stageHasPay || targetClickIndex == MonitorData.Instance.endlessLevelIndex))
        {
            ToBattle();
        }
        else if (isNotEnoughStarForLv)
        {
            toOtherScene = true;
            if (payStarGo == null)
            {
                GetPayStarPanel();
            }
            OpenPayStarPanel(targetClickIndex);
        }
        else if (first.Equals("True")  && targetClickIndex == targetStageIndex && targetClickIndex != 0)
        {
            StartCoroutine(YieldUnlockStage(1, 0.5f, () => { ChangeStarBarToStarGrade(targetStageIndex); }, ToBattle));
        }
        else
        {
            ToBattle();
        }
    }


    /// <summary>
    /// Public; the unlock sequence and the pay flow call it as a callback.
    /// </summary>
    public void ToBattle()
    {
        StartCoroutine(YieldToBattle());
    }

    /// <summary>
    /// Waits one frame. On a first click of this level a story plays instead of the battle window
    /// when showMode has one; otherwise the battle window opens. The first click of index 1 is
    /// tracked as PointShunt1(2).
    /// </summary>
    IEnumerator YieldToBattle()
    {
        yield return null;
        if (showMode.HasFirstClickOnWorldMap(targetClickIndex))
        {
            if (targetClickIndex == 1)
            {
                TrackEvent.Instance.PointShunt1(2);
            }
            if (showMode.HasStoryOnFirstClick(targetClickIndex))
            {
                showMode.GetStoryOnWorldMapClick(targetClickIndex);
            }
            else
            {
                toOtherScene = true;
                GetBattleWindow(targetLoadSceneName, targetClickIndex);
            }
        }
        else
        {
            toOtherScene = true;
            GetBattleWindow(targetLoadSceneName, targetClickIndex);
        }
    }

    #region BattleWindow
    /// <summary>
    /// 获得战斗界面.
    /// </summary>
    /// <param name="targetLoadSceneName">目标地图.</param>
    /// <param name="targetLoadLevel">目标关卡.</param>
    private void GetBattleWindow(SceneName targetLoadSceneName,int targetLoadLevel)
    {
        // Created here only if InitBattleWindow has not already made it.
        if (battleWindow == null)
        {
            battleWindow = Instantiate(battlePrefab, canvas, false);
            battle = battleWindow.GetComponent<Battle>();
        }
        battleWindow.SetActive(true);
        // The map UI is hidden while the battle window shows; DisplayWorldMap shows it again.
        UI.SetActive(false);
        // The battle window gets StartLoadLevelScen to begin the level, and BtnSamLab and BtnHero
        // to jump to those screens.
        battle.SetScene(targetLoadSceneName,targetLoadLevel,StartLoadLevelScen,BtnSamLab,BtnHero,currWorldMap);
    }

    /// <summary>
    /// Creates the battle window and calls battle.Init before hiding it, so it is ready for the
    /// first click.
    /// </summary>
    private void InitBattleWindow()
    {
        if (battleWindow == null)
        {
            battleWindow = Instantiate(battlePrefab, canvas, false);
            battle = battleWindow.GetComponent<Battle>();
        }
        battle.Init();
        battleWindow.SetActive(false);
        
    }

    #endregion

    /// <summary>
    /// 显示WorldMap
    /// </summary>
    public void DisplayWorldMap()
    {
        // Returns without change when UI is not assigned.
        if(UI == null)
        {
            return;
        }
        UI.SetActive(true);
    }

    #region LoadSceneS
    /// <summary>
    /// 不要按太快！
    /// </summary>
    private void StartLoadLevelScen()
    {
        // A second call while pressed is ignored, so only one scene load starts.
        if (pressed)
        {
            return;
        }
        pressed = true;
        StartCoroutine(BattleLoadScen());
    }

    /// <summary>
    /// LoadingScene loads in the background and activates only after the mask has fully faded in.
    /// </summary>
    IEnumerator BattleLoadScen()
    {
        AsyncOperation oc = SceneManager.LoadSceneAsync("LoadingScene");
        oc.allowSceneActivation = false;
        yield return StartCoroutine(GetMask());
        oc.allowSceneActivation = true;
    }

    /// <summary>
    /// Raises the mask above its siblings and adds Time.deltaTime * loadingSpeed to alpha each
    /// frame until it reaches 1; with loadingSpeed 2 that is about half a second. If the mask is
    /// already active, for example while BackGetMask still runs, no fade happens and the caller
    /// continues at once.
    /// </summary>
    IEnumerator GetMask()
    {
        if (!changeSceneMask.gameObject.activeInHierarchy)
        {
            changeSceneMask.transform.SetAsLastSibling();
            changeSceneMask.gameObject.SetActive(true);
            Color co = changeSceneMask.color;
            while (co.a < 1)
            {
                co.a += (Time.deltaTime * MonitorData.Instance.loadingSpeed);
                changeSceneMask.color = co;
                yield return Yielders.EndOfFrame;
            }
        }
    }

    /// <summary>
    /// Raises the mask, fades alpha down from its current value at loadingSpeed per second, then
    /// deactivates the mask so GetMask's active check can fade it in later.
    /// </summary>
    IEnumerator BackGetMask()
    {
        changeSceneMask.transform.SetAsLastSibling();
        changeSceneMask.gameObject.SetActive(true);
        Color co = changeSceneMask.color;
        while (co.a > 0)
        {
            co.a -= (Time.deltaTime * MonitorData.Instance.loadingSpeed);
            changeSceneMask.color = co;
            yield return Yielders.EndOfFrame;
        }
        changeSceneMask.gameObject.SetActive(false);
    }

    #endregion

    #region IMsgSystem

    /// <summary>
    /// Only records the purchase; the stage display is left as it is.
    /// </summary>
    private void OnStagePayFinish(object[] paramList)
    {
        stagePayed = true;
    }

    /// <summary>
    /// Records the purchase and rebuilds the stage display with no story, so every stage shows as
    /// open.
    /// </summary>
    private void OnStagePayed(object[] paramList)
    {
        stagePayed = true;
        SetEnableArea(false);
    }

    /// <summary>
    /// Called in Init before any SDK request; each handler here is removed again in UnReceiveMsg.
    /// </summary>
    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.StagePayed, OnStagePayed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.StagePayFinish, OnStagePayFinish);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.VideoWatchCompleted, OnVideoCompleted);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.HasVideoResult, OnHasVideoResult);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetInventoryOK, OnGetInventoryOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.HasFollowResult, OnHasFollowResult);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.FollowCompleted, OnFollowCompleted);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetOnlineParamOK, OnGetOnlineParamOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetOnlineParamFailed, OnGetOnlineParamFailed);
    }

    /// <summary>
    /// Virtual so a subclass can remove extra registrations; it is called from OnDestroy.
    /// </summary>
    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.StagePayed);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.StagePayFinish);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.VideoWatchCompleted);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.HasVideoResult);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetInventoryOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.HasFollowResult);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.FollowCompleted);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetOnlineParamOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetOnlineParamFailed);
    }

    #endregion


    #endregion
}
