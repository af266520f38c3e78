/*
 * Runs the scripted side of play: per-level scene setup rebuilt from saved easter-egg and
 * achievement flags, click handlers for interactive scene objects, story dialogue and choice
 * windows, speech bubbles, guidance pop-ups, camera moves and the Qian resurrection effect. Init
 * (or InitInWorldMap on the world map) must run first, because it caches the player, camera,
 * canvas and UI windows, creates the talk window, runs the InitLevelN that matches the level index
 * and registers global messages. GetActionForInteraction stores the touched object in currItObj
 * and seeds its progress in itObjActionValueDict, and the handler it returns reads both. Cutscenes
 * put NextTalkWindow and GetYieldWithTalkWindowClick between PauseGame and ResumeGame, and every
 * dialogue path shares the contentList, currLevel, currSection, currType and waitForTalkWindow
 * state. Outcomes are saved through XmlOperation so that a later InitLevelN rebuilds scenes the
 * player has already finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Registers for global messages through QMsgDispatcher in ReceiveMsg and sends them with itself as
/// sender. It is a single scene-level component that other scripts reach through the static
/// instance field.
/// </summary>
public class ShowMode : MonoBehaviour, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// Assigned in Awake, so other scripts reach the most recently awakened ShowMode.
    /// </summary>
    public static ShowMode instance;
    /// <summary>
    /// cam and canera both come from the Camera passed to Init. Tweens move cam's transform, and
    /// camOriRotation is read from it once in Init.
    /// </summary>
    private GameObject cam;                                                             //主摄像机
    private Camera canera;
    /// <summary>
    /// The player object passed to Init. SamLookAt, the cave walk-throughs, the megalith push and
    /// the ending cutscene move or turn it directly, so most handlers need it set.
    /// </summary>
    private GameObject Sam;                                                             //萨姆
    private PlayerControl samCon;                                                       //萨姆控制脚本
    private Combat samCombat;                                                           //萨姆综合脚本
    /// <summary>
    /// Found by name in Init and possibly null. StartResurrection instantiates it from a prefab
    /// when it is missing, and several level paths show or hide it.
    /// </summary>
    private GameObject Qian;                                                            //钱
    private Animator animator;                                                          //萨姆动画
    private Animator qianAnimator;                                                      //钱动画
    private Renderer qianRenderer;                                                      //钱Renderer
    /// <summary>
    /// The child named SkillEffect under Qian. It is cached on the first resurrection and switched
    /// on while the skill animation plays.
    /// </summary>
    private GameObject qianSkillEffect;                                                 //钱Skll
    private Camera uiCam;                                                               //UI相机
    private GameObject canvas;                                                          //Canvas
    private NavMeshAgent agent;                                                         //萨姆导航
    /// <summary>
    /// Camera helper taken from the main camera. PauseGame calls its DelayPause, ResumeGame calls
    /// its Resume, and ReturnCam reads GetPosition to bring the camera back after a cutscene.
    /// </summary>
    private CameraDeltaMove cameraMove;
    /// <summary>
    /// Local Euler rotation of the camera, captured in Init. ReturnCam turns the camera back to it
    /// after guided shots that rotate the camera.
    /// </summary>
    private Vector3 camOriRotation;                                                     //主摄像机相对目标旋转值
    private GameUIBuildWindow GameUIBuildWindow;                                        //可建造窗口
    private GameUITitle GameUITitle;                                                    //标题栏
    private GameUIShopItemWindow GameUIShopItemWindow;                                  //商店物品窗口
    private GameUISkillWindow GameUISkillWindow;                                        //技能窗口
    private FirstEnemyTipsWindow enemyTipsPanel;                                        //第一次刷出敌人提示窗口
    [HideInInspector]
    public LevelTipsPanel LevelTipsPanel;                                               //关卡提示窗口Sprite管理
    /// <summary>
    /// Units per second for the path trail. DrawPathTrail divides the path length by it, so a
    /// 10-unit path takes 2 seconds.
    /// </summary>
    private float trailMoveSpeed = 5f;                                                  //轨迹移动速度
    /// <summary>
    /// Set by GetActionForInteraction before the handler is returned. Handlers and their coroutines
    /// read it, including after yields, so a later interaction replaces the object that a running
    /// coroutine goes on to use.
    /// </summary>
    private InteractionObj currItObj;                                                   //当前触发交互对象
    /// <summary>
    /// True while a hold coroutine is adding progress. StopCurrHold clears it early, the coroutine
    /// clears it on reaching TriggerValue, and IsHolding exposes it to input code.
    /// </summary>
    private bool isHolding;                                                             //是否触发长按交互对象
    /// <summary>
    /// Handle of the most recently started hold coroutine.
    /// </summary>
    private Coroutine currHoldCorou;                                                    //当前长按交互协程
    /// <summary>
    /// Progress for each interactive object, keyed by GameObject name: click counts, held seconds
    /// or a cooldown fraction. Init creates it fresh, so progress lasts for one level session, and
    /// objects that share a name also share one entry.
    /// </summary>
    private Dictionary<string, float> itObjActionValueDict;                            //交互物品类型字典
    private GameObject samGun;                                                          //萨摩枪
    public GameObject currGuidanceObj;
    private Transform fireArea;                                                         //萨姆射击枪口方向物体
    private GameObject Arrows;                                                          //阅读物品提示
    private GameObject DragTips;                                                        //野马拖拽提示
    /// <summary>
    /// Polled by GetYieldWithNeedClickGuidanceObj, which waits until it becomes true and then
    /// resets it to false.
    /// </summary>
    private bool clickGuidanceObj;                                                      //是否需要
    private Transform po;
    private Vector3 ArrowsOffest;
    /// <summary>
    /// Checked first by GetPrefab. When it is null or lacks the key, the lookup falls back to
    /// LevelManager.
    /// </summary>
    private Dictionary<string, GameObject> prefabDict;
    /// <summary>
    /// Door sequence for the level index 0 path doors. OpenPathDoor kills the previous sequence
    /// before building the next, so an opening and a closing never run on the same doors at once.
    /// </summary>
    private Sequence doorTween;
    GameObject DoorLeftRoadLeft;
    GameObject DoorRightRoadLeft;
    GameObject DoorLeftRoadRight;
    GameObject DoorRightRoadRight;
    /// <summary>
    /// smoke0 and houseScale are built on the first warehouse click. houseScale is created paused
    /// with auto-kill off, so Restart can replay it on later clicks.
    /// </summary>
    GameObject smoke0;
    Sequence houseScale;
    /// <summary>
    /// Statues looked up lazily by CheckCoffinCondition and reused by CoffinOpen.
    /// </summary>
    private GameObject Statue0;
    private GameObject Statue1;
    private GameObject Statue2;
    private GameObject Statue3;
    /// <summary>
    /// Set when the player declines SomeBodyA's first choice. The next conversation then opens with
    /// section 6 instead of section 2.
    /// </summary>
    private bool SomeBodyA2;
    private Animator someBodyAAnim;
    /// <summary>
    /// Set once Pack1 has been picked up in this session, and ClickMonkey hands the pack over only
    /// after that. It is not saved to XML.
    /// </summary>
    private bool findPack;
    #region 关卡8参数
    /// <summary>
    /// Rune components resolved on the first full four-rune attempt and reset after a wrong order.
    /// </summary>
    private RuneEffect rune0;
    private RuneEffect rune1;
    private RuneEffect rune2;
    private RuneEffect rune3;
    /// <summary>
    /// Rune names in the order they were triggered. When it holds four entries the order is
    /// checked, and a wrong order clears it.
    /// </summary>
    private List<string> RuneNameList;
    /// <summary>
    /// Teleport points for the cave passage, filled on first use. positionUp0 equal to
    /// default(Vector3) marks them as not yet set.
    /// </summary>
    private Vector3 positionUp0;
    private Vector3 positionUp1;
    private Vector3 positionDown0;
    private Vector3 positionDown1;
    private Vector3 rotationUp;
    private Vector3 rotationDown;
    #endregion

    #region 关卡8参数
    /// <summary>
    /// Animator of SomeBodyB, looked up on the first talk.
    /// </summary>
    private Animator someBodyB;
    /// <summary>
    /// Set after SomeBodyB has paid out energy, so later talks skip the reward. It is kept in
    /// memory only and not written to XML.
    /// </summary>
    private bool getSB;
    #endregion

    #region 关卡9参数
    /// <summary>
    /// The two metro cars take turns. The parity of carIndex picks the car on arrival, and carIndex
    /// goes up on departure, so consecutive rounds use different cars.
    /// </summary>
    private GameObject MetroCar1;
    private GameObject DoorLeft1;
    private GameObject DoorRight1;
    private GameObject MetroCar2;
    private GameObject DoorLeft2;
    private GameObject DoorRight2;
    private Transform CarVoicePoint;
    /// <summary>
    /// Closed local positions of the first car's doors. Departures move the doors of both cars back
    /// to these values.
    /// </summary>
    private Vector3 DoorLeftPosition;
    private Vector3 DoorRightPosition;
    private int carIndex = 0;
    /// <summary>
    /// Spawn, stop and exit points of the metro cars. carV3A equal to default(Vector3) marks them
    /// as not yet set.
    /// </summary>
    private Vector3 carV3A;
    private Vector3 carV3B;
    private Vector3 carV3C;
    #endregion
    #region 鲜血轨迹特效参数
    /// <summary>
    /// Trail effect prefab and its pool. GetTrail loads the prefab on first use and reuses
    /// instances that are inactive.
    /// </summary>
    private GameObject TrailPrefab;
    private List<GameObject> TrailList;
    #endregion
    #region 红色遮罩屏幕特效参数
    /// <summary>
    /// oriValue is Qian's opaque material color and valueB is the same color with alpha 0.
    /// default(Color) in oriValue means neither has been captured yet.
    /// </summary>
    private Color oriValue;
    private Color valueB;
    /// <summary>
    /// Red full-screen hit mask and its reusable fade sequence, both built on the first BeHit.
    /// </summary>
    private Image redMask;
    private Sequence redMaskTweener;
    #endregion
    #region 剧情触发参数
    private TalkWindow talkWindow;                                                      //对话框
    /// <summary>
    /// Lines still to show for the current dialogue. Null means the next NextTalkWindow call loads
    /// a new dialogue; a non-null list is continued whatever arguments are passed.
    /// </summary>
    private List<string> contentList;                                                   //剧情内容储存
    /// <summary>
    /// True while a dialogue line is on screen. GetYieldWithTalkWindowClick waits until
    /// NextTalkWindow runs out of lines and clears it.
    /// </summary>
    private bool waitForTalkWindow;                                                     //是否等待对话框完成
    private int currLevel;                                                              //当前关卡记录
    private int currSection;                                                            //当前段落记录
    private bool currAllowUI;                                                           //当前是否允许UI操作
    /// <summary>
    /// StoryType.Null marks a section-based dialogue, Guidance marks a guide dialogue, and any
    /// other value marks a Plot_Tri story. OnTalkWindowClick uses it to pick which NextTalkWindow
    /// variant to call.
    /// </summary>
    private StoryType currType;
    /// <summary>
    /// Runs once when the current dialogue ends and is then cleared. A later NextTalkWindow call
    /// that passes an action replaces it.
    /// </summary>
    private Action OnTalkFinishCB;                                                      //对话完成回调
    private ChoiceWindow choiceWindow;                                                  //选择窗口
    /// <summary>
    /// -1 means no answer yet. DisplayChoiceWindow resets it to -1, and GetChoice sets it, which
    /// ends GetYieldWithChoiceWindow.
    /// </summary>
    private int choiceIndex = -1;                                                       //选择值
    #endregion
    #region 气泡对话参数
    /// <summary>
    /// bubble follows Sam and is created once. otherBubble holds only the most recent bubble
    /// attached to another target, because a new one is made on each call.
    /// </summary>
    private SpeechBubble bubble;                                                        //气泡
    private SpeechBubble otherBubble;                                                   //气泡
    #endregion

    /// <summary>
    /// Publishes this component as the static instance as soon as it wakes.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 世界地图初始化流程
    /// </summary>
    /// <param name="can"></param>
    public void InitInWorldMap(GameObject can)
    {
        // The world map needs only the canvas and the talk window. Sam, the camera and the game UI
        // windows stay unset, so the level handlers cannot be used there.
        canvas = can;
        InitTalkWindow();
        ReceiveMsg();
    }

    /// <summary>
    /// 关卡中初始化流程
    /// </summary>
    /// <param name="playerGo"></param>
    /// <param name="playC"></param>
    /// <param name="mainCam"></param>
    /// <param name="can"></param>
    /// <param name="cb"></param>
    /// <param name="am"></param>
    /// <param name="levelTipsPanel"></param>
    public void Init(GameObject playerGo, PlayerControl playC, Camera mainCam, GameObject can, Combat cb, Animator am, LevelTipsPanel levelTipsPanel,Action callBack)
    {
        // Fields are cached before InitTalkWindow and SceneOperationInit because both use the
        // canvas and the UI windows, and level setup may already pause the game and hide those
        // windows.
        cam = mainCam.gameObject;
        canera = mainCam;
        Sam = playerGo;
        samCon = playC;
        samCombat = cb;
        canvas = can;
        LevelTipsPanel = levelTipsPanel;
        // GameObject.Find returns only active objects. If QIAN is absent or inactive, Qian and its
        // animator stay null until StartResurrection creates one.
        Qian = GameObject.Find("QIAN");
        if (Qian != null)
        {
            qianAnimator = Qian.GetComponent<Animator>();
            qianRenderer = Qian.GetComponentInChildren<Renderer>();
        }
        // A new dictionary on each Init means interaction progress from a previous level does not
        // carry over.
        itObjActionValueDict = new Dictionary<string, float>();
        animator = am;
        agent = Sam.GetComponent<NavMeshAgent>();
        cameraMove = mainCam.GetComponent<CameraDeltaMove>();
        // Stored as local Euler angles because ReturnCam rotates back with DOLocalRotate.
        camOriRotation = cam.transform.localRotation.eulerAngles;
        GameUIBuildWindow = canvas.GetComponent<GameUIBuildWindow>();
        GameUITitle = canvas.GetComponent<GameUITitle>();
        GameUIShopItemWindow = canvas.GetComponent<GameUIShopItemWindow>();
        GameUISkillWindow = canvas.GetComponent<GameUISkillWindow>();
        InitTalkWindow();
        // Level numbers here are zero-based indexes, so index 0 runs InitLevel1.
        SceneOperationInit(LevelManager.instance.CurrLevel);
        ReceiveMsg();
        // The callback runs last, after level setup and message registration.
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 是否正在交互，在Input中使用
    /// </summary>
    /// <returns></returns>
    public bool IsHolding()
    {
        return isHolding;
    }

    #region 获取交互对象回调 === GetActionForInteraction(InteractionObj itObj, string name)
    /// <summary>
    /// Works in two passes. First it creates the object's progress entry if missing and fills the
    /// mission tip icon; then it chooses a handler by the name argument. Count, Hold and Health
    /// types start at 0 and show value over TriggerValue, so a stone at 2 of 3 clicks shows about
    /// 0.67. CoolDown starts at 1 and shows the value directly. Unknown names return null.
    /// </summary>
    public Action GetActionForInteraction(InteractionObj itObj, string name)
    {
        currItObj = itObj;
        switch (itObj.tipsType)
        {
            case InteractionTipsType.Count:
            case InteractionTipsType.Hold:
            case InteractionTipsType.Health:
                // Entries are keyed by the object's own name, while the handler switch below
                // matches the name argument.
                if (!itObjActionValueDict.ContainsKey(currItObj.name))
                {
                    itObjActionValueDict.Add(currItObj.name, 0);
                }
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / itObj.TriggerValue);
                break;
            case InteractionTipsType.CoolDown:
                if (!itObjActionValueDict.ContainsKey(currItObj.name))
                {
                    itObjActionValueDict.Add(currItObj.name, 1);
                }
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name]);
                break;
        }
        switch (name)
        {
            case ("TreasureBox"):
                return ClickTreasureBox;
            case ("VendingMachine"):
            case ("VendingMachine0"):
            case ("VendingMachine1"):
            case ("VendingMachine2"):
                return ClickVendingMachine;
            case ("Trashcan"):
                return ClickTrashcan;
            case ("GreenBean"):
                return ClickGreenBean;
            case "Lv1TreasureBox":
                return OpenTreasureBoxDoor;
            #region 略显尴尬这里可变名字超县城
            case ("Curtain01"):
            case ("Curtain02"):
            case ("Curtain04"):
            case ("Curtain05"):
                return ClickCurtain;
            case ("Curtain03"):
                return ClickCurtain3;
            #endregion
            case ("Medicine"):
                return ClickMedicine;
            case ("ValveCollider0"):
                return ClickValve;
            // Animal is seeded here whatever its tips type, because ClickAnimal reads the entry
            // without checking that it exists.
            case ("Animal"):
                if (!itObjActionValueDict.ContainsKey(currItObj.name))
                {
                    itObjActionValueDict.Add(currItObj.name, 0);
                }
                return ClickAnimal;
            case ("DrunkardWineBox"):
                return FindDrunkardWineBox;
            case ("Stone"):
                return ClickStone;
            case ("PastMotorcar"):
                return ClickPastMotorcar;
            case ("Warehouse"):
                return ClickHouse;
            case ("Car"):
                return ClickCar;
            case ("GTD_Statue1"):
            case ("GTD_Statue2"):
            case ("GTD_Statue3"):
            case ("GTD_Statue4"):
                return ClickStatue;
            case ("Tombstone"):
                return ClickTombstone;
            case ("SomeBodyA"):
                return ClickSomeBodyA;
            case ("Bonfire"):
                return GetClickFire;
            case ("Solomon"):
                return ClickSolomon;
            case ("Pack1"):
                return ClickPack1;
            case ("Monkey"):
                return ClickMonkey;
            case ("FakerTreasureBoxA"):
            case ("FakerTreasureBoxB"):
                return ClickFakerTreasureBox;
            case ("Owl"):
                return ClickOwl;
            case ("Gasoline"):
                return ClickGasoline;
            case ("CaveUp"):
                return ClickCaveUp;
            case ("DoorCave"):
                return ClickDoorCave;
            case ("SomeBodyB"):
                return ClickSomeBodyB;
            case ("MegalithA"):
            case ("MegalithB"):
                return ClickMegalith;
            case ("TotemA"):
            case ("TotemB"):
                return ClickToTem;
            case ("NitrogenCanister"):
                return ClickNitrogenCanister;
            case ("Stone2"):
                return ClickStone2;
            case ("CraneControl"):
                return ClickCraneControl;
            case ("TowerBaseControler"):
                return ClickTowerBaseControler;
            case ("EnergyCreator"):
                return ClickEnergyCreator;
            case ("ViolentTotem"):
                return ClickToViolentTem;
            default:
                return null;
        }
    }
    #endregion

    /// <summary>
    /// 通过物品名称获取需要值
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public int GetValueWithInteration(string name)
    {
        // Fixed requirement values for named objects; any other name returns -1. For example,
        // "VendingMachine1" gives 30 and "DoorCave" gives 0.
        switch (name)
        {
            case ("Car"):
                return 50;
            case ("VendingMachine"):
            case ("VendingMachine0"):
            case ("VendingMachine1"):
            case ("VendingMachine2"):
                return 30;
            case "CaveUp":
                return 1;
            case ("DoorCave"):
                return 0;
            default:
                break;
        }
        return -1;
    }

    #region 敌人出现回调 === EnemyComing(int Level, int round, bool start, int path = -1)
    /// <summary>
    /// 敌人出现回调
    /// </summary>
    /// <param name="Level">当前关卡</param>
    /// <param name="round">回合数</param>
    /// <param name="start">开始或结束</param>
    /// <param name="path">路径（1~4）</param>
    /// <returns></returns>
    public bool EnemyComing(int Level, int round, bool start, int path = -1)
    {
        // Level is the zero-based level index. Index 0 drives the path doors, 8 and 19 drive the
        // metro cars, and 20 moves the map. The first three return true; index 20 and every
        // unlisted index return false.
        switch (Level)
        {
            case 0:
                OpenPathDoor(path, start);
                return true;
            case 8:
                MetroCarComing(round, start);
                return true;
            case 19:
                MetroCarComingForLv20(round, start);
                return true;
            case 20:
                MoveMap(round);
                return false;
            default:
                break;
        }
        return false;
    }
    #endregion
    /// <summary>
    /// 开启复活
    /// </summary>
    public void Resurrection()
    {
        // Starts the Qian resurrection sequence as a coroutine on this component.
        StartCoroutine(StartResurrection());
    }
    void SceneOperationInit(int currSceneNmae)
    {
        // Maps zero-based level indexes to InitLevelN with N one higher, and index 98 to
        // InitLevel99. Indexes with no case, such as 15 to 17 and 19 to 97, get no scene setup.
        switch (currSceneNmae)
        {
            case 0:
                InitLevel1();
                break;
            case 1:
                InitLevel2();
                break;
            case 2:
                InitLevel3();
                break;
            case 3:
                InitLevel4();
                break;
            case 4:
                InitLevel5();
                break;
            case 5:
                InitLevel6();
                break;
            case 6:
                InitLevel7();
                break;
            case 7:
                InitLevel8();
                break;
            case 8:
                InitLevel9();
                break;
            case 9:
                InitLevel10();
                break;
            case 10:
                InitLevel11();
                break;
            case 11:
                InitLevel12();
                break;
            case 12:
                InitLevel13();
                break;
            case 13:
                InitLevel14();
                break;
            case 14:
                InitLevel15();
                break;
            case 18:
                InitLevel19();
                break;
            case 98:
                InitLevel99();
                break;
        }
    }


    #region 通关存储AB钥匙记录
    public void SetStoryKeyOnSummarizeLevel(int level)
    {
        // Changes the first-finish flag from "False" to "True" and writes the level file. Any
        // other stored value is left alone, so repeated calls write at most once.
        if (XmlOperation.LoadFirstFinishLevel(level) == "False")
        {
            XmlOperation.SaveFirstFinishLevelValue(level, "True");
            XmlOperation.WriteLevelXmlFile();
        }
    }
    #endregion

    #region 世界地图中判断并获取过关剧情
    /// <summary>
    /// 世界地图进关卡前看剧情
    /// </summary>
    /// <param name="i"></param>
    /// <param name="action"></param>
    public void GetStoryOnWorldMapEnter(int i, Action action = null)
    {
        // Plays the FinishLevel story for the level, and the action becomes the dialogue's finish
        // callback.
        StartCoroutine(ShowStory(i, StoryType.FinishLevel, action));
    }
    #endregion

    #region 世界地图点击关卡节点
    /// <summary>
    /// 是否是第一次点击关卡并且没看过帮助文字
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool HasFirstClickOnWorldMap(int level)
    {
        // The stored value moves from "False" or "True" to "Done". "True" becomes "Done" and
        // returns true; "False" becomes "Done" and returns false; "Done" or any other value
        // returns false without writing. So true comes back at most once per level, and a level of
        // -1 returns false.
        if (level == -1)
        {
            return false;
        }
        string result = XmlOperation.LoadFirstClickLevel(level);
        if (result == "False")
        {
            XmlOperation.SaveFirstClickLevelValue(level, "Done");
            XmlOperation.WriteLevelXmlFile();
        }
        else if (result == "True")
        {
            XmlOperation.SaveFirstClickLevelValue(level, "Done");
            XmlOperation.WriteLevelXmlFile();
            return true;
        }
        return false;
    }
    /// <summary>
    /// 是否拥有点击关卡时的帮助文字
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool HasStoryOnFirstClick(int level)
    {
        // Checks only the first line of the ClickLevel story; for level 3 the key is
        // "Plot_Tri_3_ClickLevel_0".
        string key = string.Format("Plot_Tri_{0}_{1}_{2}", level, StoryType.ClickLevel.ToString(), 0);
        return LTLocalization.HaveText(key);
    }


    /// <summary>
    /// 点击关卡时拥有对话剧情时判定获取和三元素显示
    /// </summary>
    /// <param name="level"></param>
    public void GetStoryOnWorldMapClick(int level)
    {
        // Plays the ClickLevel story with no finish callback.
        StartCoroutine(ShowStory(level, StoryType.ClickLevel, null));
    }
    #endregion

    #region 游戏进行中世界地图
    /// <summary>
    /// 是否是第一次进入游戏场景
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool HasFirstEnterOnGame(int level)
    {
        // Returns true only when the stored value is "True". Any value other than "Done" is
        // rewritten to "Done" and saved, so the check passes at most once per level, and -1
        // returns false.
        bool needShowStory = false;
        if (level == -1)
        {
            return false;
        }
        string result = XmlOperation.LoadFirstEnterLevel(level);
        if (result == "Done")
        {
            return needShowStory;
        }
        if (result == "True")
        {
            needShowStory = true;
        }
        XmlOperation.SaveFirstEnterLevelValue(level, "Done");
        XmlOperation.WriteLevelXmlFile();
        return needShowStory;
    }


    /// <summary>
    /// 是否存在进入关卡的对话剧情
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool HasStoryOnGameEnter(int level)
    {
        if (level == -1)
        {
            return false;
        }
        // Like HasStoryOnFirstClick, but for the EnterLevel story, and -1 returns false.
        string key = string.Format("Plot_Tri_{0}_{1}_{2}", level, StoryType.EnterLevel.ToString(), 0);
        return LTLocalization.HaveText(key);
    }


    /// <summary>
    /// 播放进入关卡剧情
    /// </summary>
    /// <param name="level"></param>
    public void GetSroryOnGame(int level, Action action = null)
    {
        // Plays the EnterLevel story in a level. Passing an action keeps the game paused after the
        // last line.
        StartCoroutine(ShowStory(level, StoryType.EnterLevel, action));
    }
    #endregion
    /// <summary>
    /// 显示三元素剧情
    /// </summary>
    /// <param name="level"></param>
    /// <param name="type"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    IEnumerator ShowStory(int level, StoryType type, Action action = null)
    {
        // World-map stories hide the map UI and disable scrolling and the WorldMap script. The
        // in-level EnterLevel story instead hides the four game windows and pauses time under this
        // instance's id. Both are undone after the last line, except that the level pause stays
        // when an action was passed.
        GameObject ui = null;
        ScrollRect scrRect = null;
        WorldMap wMap = null;
        if (type != StoryType.EnterLevel)
        {
            ui = canvas.transform.Find("UI").gameObject;
            ui.SetActive(false);
            scrRect = canvas.transform.Find("ScrollRect").GetComponent<ScrollRect>();
            wMap = canvas.transform.parent.GetComponent<WorldMap>();
            scrRect.enabled = false;
            wMap.enabled = false;
        }
        else
        {
            GameUIBuildWindow.SetActive(false);
            GameUIShopItemWindow.SetActive(false);
            GameUISkillWindow.SetActive(false);
            GameUITitle.SetActive(false);
            TimeScaler.Instance.PauseGame(this.GetInstanceID());
        }
        bool bgmIsChanged = false;
        // These five level and story combinations switch to the second world-map track while the
        // story runs and return to the previous track afterwards.
        if ((level == 7 && type == StoryType.EnterLevel) ||
            (level == 8 && type == StoryType.ClickLevel) ||
            (level == 8 && type == StoryType.FinishLevel) ||
            (level == 10 && type == StoryType.EnterLevel) ||
            (level == 11 && type == StoryType.EnterLevel))
        {
            bgmIsChanged = true;
            AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap2, 1, true);
        }
        // allowUI false lets DisplayWindow hide the game windows. The action becomes the finish
        // callback, run when the last line is dismissed.
        NextTalkWindow(level, type, false, action);
        yield return GetYieldWithTalkWindowClick();
        if (bgmIsChanged)
        {
            AudioController.Instance.PlayLastBGM();
        }
        if (type != StoryType.EnterLevel)
        {
            ui.SetActive(true);
            scrRect.enabled = true;
            wMap.enabled = true;
        }
        else
        {
            // With an action the game stays paused here, and lifting the pause is left to that
            // action or to later code.
            if (action == null)
            {
                TimeScaler.Instance.ResumeGame(this.GetInstanceID());
            }
        }
    }

    /// <summary>
    /// 在WorldMap下使用
    /// </summary>
    /// <param name="lv"></param>
    /// <param name="sec"></param>
    /// <param name="action"></param>
    public void ShowGuidanceOnWorldMap(int lv, int sec, Action action = null)
    {
        // Starts a guide dialogue built from Plot_Guide keys on the world map; the action runs
        // after the last line.
        StartCoroutine(ShowGuidance(lv, sec, action));
    }
    IEnumerator ShowGuidance(int lv, int sec, Action action)
    {
        // The talk window is moved to the last sibling and shown before the first line, so it
        // draws above the map UI.
        talkWindow.transform.SetAsLastSibling();
        talkWindow.gameObject.SetActive(true);
        NextTalkWindowForGuidance(lv, sec, action);
        yield return GetYieldWithTalkWindowClick();
    }


    #region 引导相关
    public void GuidanceInit(Action ac)
    {
    }
    private void RegGuidanceMsg()
    {
    }
    #endregion

    /// <summary>
    /// 根据Key值获取预制物体
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    GameObject GetPrefab(string key)
    {
        // Looks in the local prefabDict first, then in LevelManager's dictionary. If neither gives
        // a prefab, it throws an Exception carrying the key instead of returning null.
        if (prefabDict != null && prefabDict.ContainsKey(key))
        {
            return prefabDict[key];
        }
        else
        {
            GameObject prefab = LevelManager.instance.GetPrefabInDict(key);
            if (prefab != null)
            {
                return prefab;
            }
        }
        throw new System.Exception("NotKey; " + key);
    }

    #region 关卡初始化特殊内容
    /// <summary>
    /// 每关关卡开始时统一操作
    /// </summary>
    void AddGuiActionOnLevelBegin()
    {
        // Hooks a one-time guide onto a monitor event: the timer guide on GameBegin in fight
        // levels, otherwise the health guide on EnemyReachedCount. Each is hooked only while its
        // saved flag is 0.
        if (LevelManager.instance.IsFightLevel)
        {
            if (XmlOperation.LoadEasterEggData()[EasterEggName.Timer] == 0)
            {
                MonitorData.Instance.AddAction(MonitorDataEventType.GameBegin, TimerGuidance);
            }
        }
        else
        {

            if (XmlOperation.LoadEasterEggData(EasterEggName.HealthGuidance) == 0)
            {
                MonitorData.Instance.AddAction(MonitorDataEventType.EnemyReachedCount, GuidanceHealthValue);
            }
        }
    }
    #region 引导生命值
    void GuidanceHealthValue()
    {
        // The flag is saved and the listener removed before the coroutine starts, so the guide
        // shows once per save even if the event fires again.
        XmlOperation.SaveEasterEggDataXML(EasterEggName.HealthGuidance, 1);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.EnemyReachedCount, GuidanceHealthValue);
        // Build placement and skill targeting are cancelled so the paused guide does not leave the
        // player halfway through an action.
        samCon.CancelGetBuildPosition();
        samCon.CancelSkillState();
        StartCoroutine(HealthValue());
    }
    IEnumerator HealthValue()
    {
        // IsGuidance stays true for the whole guide and is cleared at the end, whether or not the
        // title UI was found.
        LevelManager.instance.IsGuidance = true;
        if (GameUITitle == null)
        {
            GameUITitle = canvas.GetComponent<GameUITitle>();
        }
        if (GameUITitle != null)
        {
            // Sam's and Qian's animators pause with time, Sam's path is not reset, and the title
            // bar stays visible so the highlighted health icon can be seen.
            PauseGame(false, false, true, false, true);
            Transform healthIcon = canvas.transform.Find("LeftTop/Health/Icon");
            // The pulse loops forever between scale 1 and 1.25 in unscaled time, so it keeps
            // moving while paused. It is killed after the dialogue and the icon is eased back to
            // scale 1.
            Tweener tw = healthIcon.DOScale(1.25f, 0.5f).SetUpdate(true).SetEase(Ease.Linear).SetAutoKill(false).SetLoops(-1, LoopType.Yoyo);
            yield return GetYieldTimeWithoutTimeScale(0.5f);
            // Shown with allowUI true so the dialogue does not hide the title bar.
            NextTalkWindow(0, 16, true);
            yield return GetYieldWithTalkWindowClick();
            yield return GetYieldTimeWithoutTimeScale(0.25f);
            tw.Kill();
            healthIcon.DOScale(1f, 0.35f);
            ResumeGame();
        }
        LevelManager.instance.IsGuidance = false;
    }
    #endregion
    #region 引导计时器
    public void TimerGuidance()
    {
        // Saves the Timer flag and unsubscribes before starting the guide, so it fires once per
        // save.
        Debug.Log("TimerGuidance");
        XmlOperation.SaveEasterEggDataXML(EasterEggName.Timer, 1);
        MonitorData.Instance.RemoveAction(MonitorDataEventType.GameBegin, TimerGuidance);
        samCon.CancelGetBuildPosition();
        samCon.CancelSkillState();
        StartCoroutine(YieldTimerGuicance());
    }
    IEnumerator YieldTimerGuicance()
    {
        LevelManager.instance.IsGuidance = true;
        PauseGame(false, false, true, false, true);
        Transform arrowParent = canvas.transform.Find("LeftTop");
        // The clock arrow is created under the LeftTop panel at a fixed local position and
        // destroyed after the dialogue.
        GameObject arrow = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Other/ClockArrow"), arrowParent, false);
        arrow.transform.localPosition = new Vector3(201.6f, -216.5f, 0f);
        // One frame passes before the bobbing tween starts from the placed position.
        yield return null;
        // Bobs between the start Y and -197 in unscaled time and loops until killed.
        Tweener tw = arrow.transform.DOLocalMoveY(-197, 0.5f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
        NextTalkWindow(1, 0, true);
        yield return GetYieldWithTalkWindowClick();
        tw.Kill();
        Destroy(arrow);
        ResumeGame();
        LevelManager.instance.IsGuidance = false;
    }
    #endregion
    #region 关卡6引导猫头鹰
    /// <summary>
    /// Waits 2.2 scaled seconds after level setup, then saves the OwlGuide flag before showing
    /// anything, so the guide is not repeated on a later load.
    /// </summary>
    IEnumerator GuidanceOwl()
    {
        yield return Yielders.GetWaitForSeconds(2.2f);
        XmlOperation.SaveEasterEggDataXML(EasterEggName.OwlGuide, 1);
        float animationTime = 1f;
        PauseGame(false, false, true, false, false);
        Transform tr = GameObject.Find("CameraTrack/Point1").transform;
        Vector3 pointPo = tr.position;
        Vector3 pointRo = tr.rotation.eulerAngles;
        // The camera tweens run in unscaled time because PauseGame has stopped scaled time.
        cam.transform.DOLocalMove(pointPo, animationTime).SetUpdate(true);
        cam.transform.DORotate(pointRo, animationTime).SetUpdate(true);
        yield return GetYieldTimeWithoutTimeScale(0.2f);
        NextTalkWindow(6, 4);
        yield return GetYieldWithTalkWindowClick();
        yield return GetYieldTimeWithoutTimeScale(0.2f);
        ResumeGame();
        // The camera returns to its play position and the animators go back to scaled time.
        ReturnCam(true);
        yield return Yielders.GetWaitForSeconds(1.5f);
    }
    #endregion
    #region 关卡8引导图腾
    /// <summary>
    /// Same flow as the owl guide, but with two camera stops: Point1 during the dialogue, then
    /// Point2, held for 1.5 unscaled seconds before play resumes.
    /// </summary>
    IEnumerator GuidanceTotem()
    {
        yield return Yielders.GetWaitForSeconds(2.2f);
        XmlOperation.SaveEasterEggDataXML(EasterEggName.TotemGuide, 1);
        float animationTime = 1f;
        PauseGame(false, false, true, false, false);
        Transform tr = GameObject.Find("CameraTrack/Point1").transform;
        Vector3 pointPo = tr.position;
        Vector3 pointRo = tr.rotation.eulerAngles;
        cam.transform.DOLocalMove(pointPo, animationTime).SetUpdate(true);
        cam.transform.DORotate(pointRo, animationTime).SetUpdate(true);
        yield return GetYieldTimeWithoutTimeScale(0.2f);
        // Integer arguments select the section-based NextTalkWindow overload.
        NextTalkWindow(8, 2);
        yield return GetYieldWithTalkWindowClick();
        yield return GetYieldTimeWithoutTimeScale(0.2f);
        tr = GameObject.Find("CameraTrack/Point2").transform;
        pointPo = tr.position;
        pointRo = tr.rotation.eulerAngles;
        cam.transform.DOLocalMove(pointPo, animationTime).SetUpdate(true);
        cam.transform.DORotate(pointRo, animationTime).SetUpdate(true);
        yield return GetYieldTimeWithoutTimeScale(1.5f);
        ResumeGame();
        ReturnCam(true);
        yield return Yielders.GetWaitForSeconds(1.5f);
    }
    #endregion
    #region 引导复活
    public void StartResurgenceGuidance()
    {
        StartCoroutine(ResurgenceGuidance());
    }
    IEnumerator ResurgenceGuidance()
    {
        // Pauses with Sam's and Qian's animators in unscaled time and shows the resurgence
        // dialogue. After resuming, it sends ResurgenceTips, records PlayerResurgenceCount and
        // starts the resurrection 2 scaled seconds later.
        LevelManager.instance.IsGuidance = true;
        XmlOperation.SaveEasterEggDataXML(EasterEggName.GuidanceResurgence, 1);
        PauseGame(true, true, false, true, false);
        yield return GetYieldTimeWithoutTimeScale(0.5f);
        NextTalkWindow(0, 14);
        yield return GetYieldWithTalkWindowClick();
        ResumeGame();
        QMsgDispatcher.SendGlobalMsg(this, MsgName.ResurgenceTips, 2f);
        yield return Yielders.GetWaitForSeconds(1.5f);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.PlayerResurgenceCount);
        yield return Yielders.GetWaitForSeconds(0.5f);
        // Sets the player's resurgence time to 4 before the Qian sequence starts.
        samCon.ResurgenceTime = 4;
        Resurrection();
        LevelManager.instance.IsGuidance = false;
    }
    #endregion
    /// <summary>
    /// 相机触发摇晃后停止相机摇晃
    /// </summary>
    public void StopCurrHold()
    {
        // Clearing isHolding makes the running hold coroutine leave its loop on its next frame
        // with completed false. The progress already stored in itObjActionValueDict stays, so
        // holding again resumes from it.
        if (!isHolding)
        {
            return;
        }
        isHolding = false;
        samCon.IdleState();
    }
    #endregion
    #region 物品触发事件
    private void ClickTreasureBox()
    {
        // The object is closed before the gold popup, which still uses its transform. Only level
        // indexes 2, 5, 7 and 13 show the treasure-box gold popup here.
        int level = LevelManager.instance.CurrLevel;
        ClickTreasureBox(currItObj.gameObject, level);
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
        if (level == 2 || level == 5 || level == 7 || level == 13)
        {
            FindShopItemAtScene(currItObj.transform);
        }
    }
    /// <summary>
    /// level1
    /// 绿豆
    /// </summary>
    /// <returns></returns>
    Dictionary<GameObject, InteractionObj> GetLevel1(bool isSec)
    {
        // Returns a dictionary holding the GreenBean interaction only when the saved GreenBean
        // count is -1 and isSec is false. Otherwise, or when the object or its InteractionObj is
        // missing, it returns null.
        bool needCreateGreenBean = XmlOperation.LoadShopItemCount()[ShopItemType.GreenBean] == -1 ? true : false;
        if (needCreateGreenBean && !isSec)
        {
            Dictionary<GameObject, InteractionObj> dict = new Dictionary<GameObject, InteractionObj>();
            if (AddInteractionToDict(dict, "SceneObj/GreenBean"))
            {
                return dict;
            }
        }
        return null;
    }
    void InitLevel1()
    {
        // Hides objects already collected in earlier plays: the green bean when FirstGreenBean is
        // set and the level 1 chest when ChestStage1 is set.
        bool haveDoneGreenBean = XmlOperation.LoadEasterEggData()[EasterEggName.FirstGreenBean] > 0;
        if (haveDoneGreenBean)
        {
            GameObject go = GameObject.Find("GreenBean");
            go.SetActive(false);
        }
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage1] > 0;
        if (haveTreasureBox)
        {
            GameObject Lv1TreasureBox = GameObject.Find("Lv1TreasureBox");
            Lv1TreasureBox.SetActive(false);
        }
        AddGuiActionOnLevelBegin();
        // Qian starts hidden in this level.
        Qian.SetActive(false);
    }


    void OpenPathDoor(int path, bool start)
    {
        // The four door objects are looked up once and cached in fields. The path argument does
        // not pick a pair, so both pairs move together.
        if (DoorLeftRoadLeft == null)
        {
            DoorLeftRoadLeft = GameObject.Find("Library/Library___Door/Library_3");
            DoorRightRoadLeft = GameObject.Find("Library/Library___Door/Library_4");
            DoorLeftRoadRight = GameObject.Find("Library/Library___Door/Library_5");
            DoorRightRoadRight = GameObject.Find("Library/Library___Door/Library_6");
        }
        if (doorTween != null)
        {
            doorTween.Kill();
        }
        doorTween = DOTween.Sequence();
        if (start)
        {
            AudioController.Instance.SoundPlay(AudioName.Level1_OpenDoor, DoorLeftRoadLeft.transform, false, true, 1, false, 1);
            AudioController.Instance.SoundPlay(AudioName.Level1_OpenDoor, DoorLeftRoadRight.transform, false, true, 1, false, 1);
            // Opening swings the doors to plus and minus 120 degrees of local Z over 0.5 seconds,
            // in scaled time.
            doorTween.Append(DoorLeftRoadLeft.transform.DOLocalRotate(new Vector3(0, 0, 120), 0.5f))
                .Join(DoorRightRoadLeft.transform.DOLocalRotate(new Vector3(0, 0, -120), 0.5f))
                .Join(DoorLeftRoadRight.transform.DOLocalRotate(new Vector3(0, 0, 120), 0.5f))
                .Join(DoorRightRoadRight.transform.DOLocalRotate(new Vector3(0, 0, -120), 0.5f));
        }
        else
        {
            // Closing waits 3.5 seconds, turns all four doors back to zero over 0.5 seconds and
            // plays the close sound when done, about 4 seconds after the end signal.
            doorTween.AppendInterval(3.5f).Append(DoorLeftRoadLeft.transform.DOLocalRotate(Vector3.zero, 0.5f))
                .Join(DoorRightRoadLeft.transform.DOLocalRotate(Vector3.zero, 0.5f))
                .Join(DoorLeftRoadRight.transform.DOLocalRotate(Vector3.zero, 0.5f))
                .Join(DoorRightRoadRight.transform.DOLocalRotate(Vector3.zero, 0.5f))
                .OnComplete(() =>
                {
                    AudioController.Instance.SoundPlay(AudioName.Level1_CloseDoor, DoorLeftRoadLeft.transform, false, true, 1, false, 1);
                    AudioController.Instance.SoundPlay(AudioName.Level1_CloseDoor, DoorLeftRoadRight.transform, false, true, 1, false, 1);
                });
        }
    }

    IEnumerator GetClickGreenBean(GameObject clickgo)
    {
        // Turns Sam toward the bean and removes it. It then pauses with Sam's and Qian's animators
        // in unscaled time and plays sections 12 and 13 of level 0 before hiding Qian and
        // resuming.
        SamLookAt(clickgo.transform);
        Destroy(clickgo);
        PauseGame(true, true, false, true, false);
        yield return GetYieldTimeWithoutTimeScale(0.25f);
        NextTalkWindow(0, 12);
        yield return GetYieldWithTalkWindowClick();
        yield return GetYieldTimeWithoutTimeScale(0.25f);
        NextTalkWindow(0, 13);
        yield return GetYieldWithTalkWindowClick();
        if (Qian != null && Qian.activeInHierarchy)
        {
            Qian.SetActive(false);
        }
        ResumeGame();
    }

    private void ClickGreenBean()
    {
        // Most handlers start with this guard: if there is no object, or the object is still in
        // the cooldown set by SetInteractionInterval, the click is ignored.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // Grants one GreenBean item, saves the FirstGreenBean flag so InitLevel1 hides the bean
        // next time, and announces the pickup with the GetGreenBean message.
        FindShopItemAtScene(ShopItemType.GreenBean, currItObj.transform);
        XmlOperation.SaveEasterEggDataXML(EasterEggName.FirstGreenBean, 1);
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0.5f);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetGreenBean);
    }

    #region 关卡1宝箱开门
    void OpenTreasureBoxDoor()
    {
        // Opens the left door at once in unscaled time and the right door 0.25 seconds later.
        // After another 0.25 seconds it opens the level 1 chest (index 0, ChestStage1) and shows
        // its gold popup. The sequence itself runs in scaled time.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
        SamLookAt(currItObj.transform);
        GameObject DoorL = GameObject.Find("Library/Library___Door/Library_007");
        GameObject DoorR = GameObject.Find("Library/Library___Door/Library_008");
        Sequence tween1 = DOTween.Sequence();
        tween1.AppendCallback(delegate
             {
                 AudioController.Instance.SoundPlay(AudioName.Level1_OpenDoor, DoorL.transform, false, true, 1, false, 1);
                 DoorL.transform.DOLocalRotate(new Vector3(0, 0, 120), 0.75f).SetUpdate(true);
             }
         ).AppendInterval(0.25f).AppendCallback(delegate
         {
             AudioController.Instance.SoundPlay(AudioName.Level1_OpenDoor, DoorL.transform, false, true, 1, false, 1);
             DoorR.transform.DOLocalRotate(new Vector3(0, 0, -120), 0.75f);
         }).AppendInterval(0.25f).AppendCallback(delegate
         {
             GameObject go = GameObject.Find("Lv1TreasureBox");
             ClickTreasureBox(go, 0);
             FindShopItemAtScene(go.transform);
         });
    }
    #endregion
    #region 关卡2宝箱掉下
    void InitLevel2()
    {
        // Loads the healing effect into LevelManager's dictionary before ClickMedicine needs it.
        LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1");
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage2] > 0;
        // Once ChestStage2 is earned, the chest is removed together with Curtain03, the curtain
        // that reveals it.
        if (haveTreasureBox)
        {
            GameObject TreasureBox = GameObject.Find("TreasureBox");
            Destroy(TreasureBox);
            GameObject CurtainP = GameObject.Find("SceneObj/Curtain03");
            if (CurtainP != null)
            {
                CurtainP.SetActive(false);
            }
        }
        AddGuiActionOnLevelBegin();
    }
    #endregion
    #region 剧情窗帘
    void ClickCurtain()
    {
        // Plays the curtain animation and sound, then CurtainEnemy decides whether an enemy comes
        // out.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        anim.SetTrigger("Play");
        AudioController.Instance.SoundPlay(AudioName.Level2_Curtain, Sam.transform, false, true, 1, false, 1);
        MissionTipsIcon.Instance.Close(0);
        StartCoroutine(CurtainEnemy());
    }
    void ClickCurtain3()
    {
        // Curtain03 hides the chest. Opening it records the chest for level index 1 (ChestStage2)
        // and grants a GreenBean at the chest.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        anim.SetTrigger("Play");
        AudioController.Instance.SoundPlay(AudioName.Level2_Curtain, Sam.transform, false, true, 1, false, 1);
        MissionTipsIcon.Instance.Close(0);
        GameObject go = GameObject.Find("TreasureBox");
        ClickTreasureBox(go, 1);
        currItObj.Close();
        FindShopItemAtScene(ShopItemType.GreenBean, go.transform);
    }
    IEnumerator CurtainEnemy()
    {
        // The position and name are copied before Close and the wait, so the later spawn does not
        // depend on currItObj.
        Vector3 position = currItObj.transform.position;
        string theName = currItObj.name;
        currItObj.Close();
        yield return Yielders.GetWaitForSeconds(0.75f);
        int instanId = 0;
        // Each curtain name maps to a special-enemy config id; an unmatched name leaves 0.
        switch (theName)
        {
            case "Curtain01":
                instanId = 29917001;
                break;
            case "Curtain02":
                instanId = 29917002;
                break;
            case "Curtain04":
                instanId = 29917003;
                break;
            case "Curtain05":
                instanId = 29917004;
                break;
            default:
                break;
        }
        float random = UnityEngine.Random.Range(0f, 1f);
        if (random > 0.5f)
        {
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Curtain05, 0));
        }
        else
        {
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Curtain05, 1));
            yield return Yielders.GetWaitForSeconds(0.25f);
            EnemyConfig config = JsonOperation.ReadSpecialEnemyJson(instanId);
            if (config != null)
            {
                GameObject go = SpecialEnemy(config, position, Quaternion.identity, true);
                NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
                // The agent is disabled while its area mask is set to Sam's and then re-enabled,
                // so the spawned enemy walks the player's areas.
                agent.enabled = false;
                agent.areaMask = Sam.GetComponent<NavMeshAgent>().areaMask;
                agent.enabled = true;
                // The enemy is handed to LevelManager with a two-point path.
                LevelManager.instance.newEnemy(go, new List<Vector3> { new Vector3(13, 0, 7.2f), new Vector3(-17.7f, 0, 3.84f) }, 0);
            }
        }
    }
    #endregion
    #region 医药包
    void ClickMedicine()
    {
        // A second trigger while holding stops the hold; otherwise a hold coroutine starts. The
        // valve, vending machine, gasoline and megalith handlers use the same toggle.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (isHolding)
        {
            StopCurrHold();
        }
        else
        {
            isHolding = true;
            currHoldCorou = StartCoroutine(MedicineHold());
        }
    }
    IEnumerator MedicineHold()
    {
        // Each frame adds scaled delta time to the stored progress until it reaches TriggerValue.
        // With TriggerValue 2 that is about two seconds of holding while the game runs; a pause
        // does not advance it.
        samCon.OperateState();
        string theName = currItObj.name;
        bool completed = false;
        while (isHolding)
        {
            yield return null;
            itObjActionValueDict[theName] += Time.deltaTime;
            if (itObjActionValueDict[theName] >= currItObj.TriggerValue)
            {
                isHolding = false;
                completed = true;
            }
            else
            {
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[theName] / currItObj.TriggerValue);
            }
        }
        if (completed)
        {
            AudioController.Instance.SoundPlay(AudioName.Level2_Medicine, currItObj.transform, false, true, 0, true);
            // Heals half the original health plus one, so OrigiHealth 10 adds 6. Health is set
            // directly and DisplayHealth then refreshes the display.
            float addHealth = samCombat.OrigiHealth / 2 + 1;
            samCombat.Health += addHealth;
            samCon.DisplayHealth(null, null, 0f);
            currItObj.Close();
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Medicine, 2));
            GameObject effect = Instantiate(LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1"));
            // The healing effect is snapped onto Sam's transform by LocalReset.
            ScriptHelper.LocalReset(effect.transform, Sam.transform);
            MissionTipsIcon.Instance.Close(0);
            samCon.IdleState();
        }
    }
    #endregion

    #endregion
    #region 美术类型 level = 3
    void InitLevel3()
    {
        // With the Valve flag set, the drained-water state is rebuilt at once. The water, valve
        // and mask are hidden, the broken valve and the four tower base planes are shown, and
        // SouthPark_Base2 is lowered to local Y 0. The ChestStage3 check happens only inside this
        // branch.
        int theKey = XmlOperation.LoadEasterEggData()[EasterEggName.Valve];
        if (theKey > 0)
        {
            GameObject waterF = GameObject.Find("SouthPark/SouthPark_Water02");
            GameObject valve = GameObject.Find("Valve");
            GameObject valveBroken = valve.transform.parent.Find("ValveBroken").gameObject;
            GameObject waterMask = GameObject.Find("WaterMask");
            GameObject valveCo = GameObject.Find("ValveCollider0");
            Transform towerBase = GameObject.Find("TowerBase").GetComponent<Transform>();
            GameObject baseA = towerBase.Find("PlaneA").gameObject;
            GameObject baseB = towerBase.Find("PlaneB").gameObject;
            GameObject baseC = towerBase.Find("PlaneC").gameObject;
            GameObject baseD = towerBase.Find("PlaneD").gameObject;
            waterF.SetActive(false);
            valve.SetActive(false);
            valveBroken.SetActive(true);
            valveCo.SetActive(false);
            waterMask.SetActive(false);
            baseA.SetActive(true);
            baseB.SetActive(true);
            baseC.SetActive(true);
            baseD.SetActive(true);
            Transform SouthPark_Base2 = GameObject.Find("SouthPark_Base2").transform;
            Vector3 base2Po = SouthPark_Base2.localPosition;
            base2Po.y = 0;
            SouthPark_Base2.localPosition = base2Po;
            bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage3] > 0;
            if (haveTreasureBox)
            {
                GameObject TreasureBox = GameObject.Find("TreasureBox");
                Destroy(TreasureBox);
            }
        }
        int theKey2 = XmlOperation.LoadAchievementData()[AchievementName.AlcoholicsBottles];
        if (theKey2 > 0)
        {
            GameObject dWine = GameObject.Find("DrunkardWineBox");
            dWine.SetActive(false);
        }
        // The Stone flag hides a stone already opened in an earlier play.
        bool hasStone = XmlOperation.LoadEasterEggData(EasterEggName.Stone) > 0;
        if (hasStone)
        {
            GameObject go = GameObject.Find("SceneObj/Stone");
            go.SetActive(false);
        }
        AddGuiActionOnLevelBegin();
    }
    #region 关卡3控制阀门
    /// <summary>
    /// Hold toggle for the valve, handled like ClickMedicine.
    /// </summary>
    void ClickValve()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (isHolding)
        {
            StopCurrHold();
        }
        else
        {
            isHolding = true;
            currHoldCorou = StartCoroutine(ValveHold());
        }
    }
    IEnumerator ValveHold()
    {
        // Same hold loop as MedicineHold. On completion the interaction closes first, then one
        // frame later the scene objects are found and the drain plays.
        samCon.OperateState();
        string theName = currItObj.name;
        bool completed = false;
        while (isHolding)
        {
            yield return null;
            itObjActionValueDict[theName] += Time.deltaTime;
            if (itObjActionValueDict[theName] >= currItObj.TriggerValue)
            {
                isHolding = false;
                completed = true;
            }
            else
            {
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[theName] / currItObj.TriggerValue);
            }
        }
        if (completed)
        {
            currItObj.Close();
            MissionTipsIcon.Instance.Close(0);
            samCon.IdleState();
            yield return null;
            GameObject water = GameObject.Find("SouthPark_Water02");
            GameObject valve = GameObject.Find("Valve");
            GameObject valveBroken = valve.transform.parent.Find("ValveBroken").gameObject;
            GameObject waterMask = GameObject.Find("WaterMask");
            #region 基座变换
            Transform towerBase = GameObject.Find("TowerBase").GetComponent<Transform>();
            GameObject baseA = towerBase.Find("PlaneA").gameObject;
            GameObject baseB = towerBase.Find("PlaneB").gameObject;
            GameObject baseC = towerBase.Find("PlaneC").gameObject;
            GameObject baseD = towerBase.Find("PlaneD").gameObject;
            yield return null;
            // The sequence shakes the camera for 0.4 seconds while the water sinks 0.6 units over
            // 1.5 seconds and is then hidden. The sequence is set to unscaled time.
            Sequence tween = DOTween.Sequence().SetUpdate(true);
            tween.Append(cam.transform.DOShakePosition(0.4f, 0.5f, 10, 90, false, true).SetUpdate(true)).Join(water.transform.DOLocalMoveY(-0.6f, 1.5f).OnComplete(
                 delegate
                 {
                     water.SetActive(false);
                 }));
            #endregion
            Transform SouthPark_Base2 = GameObject.Find("SouthPark_Base2").transform;
            // Lowers the base to local Y 0 over 1.5 unscaled seconds, the same state that
            // InitLevel3 sets instantly.
            SouthPark_Base2.DOLocalMoveY(0, 1.5f).SetUpdate(true);
            AudioController.Instance.SoundPlay(AudioName.Level3_ValveDown, valve.transform, false, true, 0, true);
            // After 0.5 scaled seconds the tower bases appear, the water mask is destroyed and the
            // valve is swapped for its broken model.
            yield return Yielders.GetWaitForSeconds(0.5f);
            #region 基层改树
            baseA.SetActive(true);
            baseB.SetActive(true);
            baseC.SetActive(true);
            baseD.SetActive(true);
            Destroy(waterMask.gameObject);
            #endregion
            valve.SetActive(false);
            valveBroken.SetActive(true);
            MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Valve, 1);
        }
    }
    #endregion

    #region 拿到酒杯
    void FindDrunkardWineBox()
    {
        // Reports the wine box and an easter egg to MonitorData. Unlike most handlers, it has no
        // null or cooldown guard.
        SamLookAt(currItObj.transform);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.DrunkardWineBox);
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
    }
    #endregion
    #region 野马
    void ClickAnimal()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (itObjActionValueDict[currItObj.name] == 0)
        {
            currItObj.Play();
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Animal, 0));
            StartCoroutine(SetInteractionInterval(currItObj, 4.5f));
            MissionTipsIcon.Instance.Close(0);
            itObjActionValueDict[currItObj.name]++;
        }
        else
        {
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Animal, 2));
            GetEnegry();
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Animal, 1);
            MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
            MissionTipsIcon.Instance.Close(0);
            currItObj.Close();
        }
    }
    #endregion
    #region 大石头
    private void ClickStone()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The count goes 1, 2, 3 across clicks. Clicks 1 and 2 shake the stone with a 0.25-second
        // cooldown, and only the first speaks. Click 3 opens it, grants TheFrostFalls and saves
        // the Stone flag. With TriggerValue 3 the icon shows about 0.33, 0.67 and 1.
        itObjActionValueDict[currItObj.name]++;
        int count = (int)itObjActionValueDict[currItObj.name];
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        switch (count)
        {
            case 1:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                }
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Stone, 0));
                StartCoroutine(SetInteractionInterval(currItObj, 0.25f));
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                break;
            case 2:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                }
                StartCoroutine(SetInteractionInterval(currItObj, 0.25f));
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                break;
            case 3:
                if (anim != null)
                {
                    anim.SetTrigger("Open");
                }
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                FindShopItemAtScene(ShopItemType.TheFrostFalls, currItObj.transform);
                XmlOperation.SaveEasterEggDataXML(EasterEggName.Stone, 1);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.FindShopItem, "TheFrostFalls");
                currItObj.Close();
                MissionTipsIcon.Instance.Close(0.5f);
                break;
        }
    }
    #endregion
    #endregion
    #region 地图类型 4
    /// <summary>
    /// Set true when the warehouse collapses on the third click. The getter is public so other code
    /// can read the blocked state.
    /// </summary>
    public bool PathIsBlock
    {
        get;
        set;
    }
    void InitLevel4()
    {
        // With the PastMotorcar flag set, the car's InteractionObj and BoxCollider are destroyed,
        // so the car stays visible but can no longer be used.
        bool hasPastMotocar = XmlOperation.LoadEasterEggData(EasterEggName.PastMotorcar) > 0;
        if (hasPastMotocar)
        {
            GameObject go = GameObject.Find("SceneObj/PastMotorcar");
            BoxCollider bc = go.GetComponent<BoxCollider>();
            InteractionObj io = go.GetComponent<InteractionObj>();
            Destroy(io);
            Destroy(bc);
        }
        AddGuiActionOnLevelBegin();
    }
    void InitLevel4ForNGMode()
    {
        // Removes the PastMotorcar interaction without checking the saved flag.
        GameObject go = GameObject.Find("SceneObj/PastMotorcar");
        BoxCollider bc = go.GetComponent<BoxCollider>();
        InteractionObj io = go.GetComponent<InteractionObj>();
        Destroy(io);
        Destroy(bc);
    }
    #region 仓库
    void ClickHouse()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The squash sequence is built once on the house's first child, scaling through 1.025,
        // 0.95, 1.01 and 0.98 back to 1 over 0.35 seconds in total. smoke0 and houseScale come
        // from the first warehouse clicked.
        if (smoke0 == null)
        {
            Transform tr = currItObj.transform.GetChild(0);
            smoke0 = currItObj.transform.Find("effect_house_smoke").gameObject;
            houseScale = DOTween.Sequence().SetAutoKill(false).Pause();
            houseScale.Append(tr.DOScale(1.025f, 0.1f))
                .Append(tr.DOScale(0.95f, 0.075f))
                .Append(tr.DOScale(1.01f, 0.075f))
                .Append(tr.DOScale(0.98f, 0.05f))
                .Append(tr.DOScale(1, 0.05f));
        }
        itObjActionValueDict[currItObj.name]++;
        // Clicks 1 and 2 puff smoke with a 1.7-second cooldown. Click 3 collapses the house after
        // 0.3 seconds, sets PathIsBlock, reports PathToTheBlockade and closes the interaction.
        switch ((int)itObjActionValueDict[currItObj.name])
        {
            case 1:
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.HouseA, 0));
                houseScale.Restart(true);
                smoke0.SetActive(true);
                AudioController.Instance.SoundPlay(AudioName.Level4_HouseSmallBomb, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                StartCoroutine(SetInteractionInterval(currItObj, 1.7f));
                break;
            case 2:
                houseScale.Restart(true);
                smoke0.SetActive(true);
                AudioController.Instance.SoundPlay(AudioName.Level4_HouseSmallBomb, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                StartCoroutine(SetInteractionInterval(currItObj, 1.7f));
                break;
            case 3:
                houseScale.Restart(true);
                StartCoroutine(WarehouseBreke(0.3f));
                PathIsBlock = true;
                AudioController.Instance.SoundPlay(AudioName.Level4_HouseSmallBomb, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.PathToTheBlockade);
                currItObj.Close();
                MissionTipsIcon.Instance.Close(0.5f);
                break;
        }
    }
    #endregion
    #region 老汽车
    void ClickPastMotorcar()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        itObjActionValueDict[currItObj.name]++;

        // Clicks 1 and 2 shake the car with a 0.5-second cooldown; the sound and progress update
        // happen only when an Animator exists. Click 3 grants TheFrostFalls and saves the
        // PastMotorcar flag.
        switch ((int)itObjActionValueDict[currItObj.name])
        {
            case 1:
                if (anim != null)
                {
                    anim.SetTrigger("Play");
                    AudioController.Instance.SoundPlay(AudioName.Level4_PastCar_Shake, currItObj.transform, false, true, 1, false, 1);
                    MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                }
                StartCoroutine(SetInteractionInterval(currItObj, 0.5f));
                break;
            case 2:
                if (anim != null)
                {
                    anim.SetTrigger("Play");
                    AudioController.Instance.SoundPlay(AudioName.Level4_PastCar_Shake, currItObj.transform, false, true, 1, false, 1);
                    MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                }
                StartCoroutine(SetInteractionInterval(currItObj, 0.5f));
                break;
            case 3:
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.PastMotorcar, 0));
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                FindShopItemAtScene(ShopItemType.TheFrostFalls, currItObj.transform);
                XmlOperation.SaveEasterEggDataXML(EasterEggName.PastMotorcar, 1);
                currItObj.Close();
                MissionTipsIcon.Instance.Close(0.25f);
                break;
        }
    }
    #endregion
    #region 汽车
    void ClickCar()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The object registered as Car must be a Car, or the cast throws. Car.OnCarClick decides
        // whether it is used, and false plays the can't-use sound.
        Car car = (Car)currItObj;
        bool isUse = car.OnCarClick();
        if (isUse)
        {
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #region 仓库破碎
    IEnumerator WarehouseBreke(float yield)
    {
        // Waits the given scaled seconds, then swaps the intact house model for the broken one and
        // enables the collapse effect.
        GameObject warehouse = GameObject.Find("Abandoned");
        yield return Yielders.GetWaitForSeconds(yield);
        AudioController.Instance.SoundPlay(AudioName.Level4_HouseBroken, warehouse.transform, false, true, 1, false, 1);
        warehouse.transform.Find("Warehouse/Abandoned_House02").gameObject.SetActive(false);
        warehouse.transform.Find("Warehouse/Abandoned_House03").gameObject.SetActive(true);
        GameObject go = warehouse.transform.Find("Warehouse/effect_house_falldown").gameObject;
        go.SetActive(true);
    }
    #endregion
    #endregion
    #region 关卡5
    void InitLevel5()
    {
        // With the Coffin flag set, the finished puzzle is rebuilt: statues at rotation zero,
        // coffin at local Y -1, chest removed, and the statues' colliders and interactions
        // destroyed. These locals hide the Statue fields, which stay unset here.
        bool haveOpenCoffin = XmlOperation.LoadEasterEggData(EasterEggName.Coffin) > 0;
        if (haveOpenCoffin)
        {
            GameObject Statue0 = GameObject.Find("Cemetery/Cemetery__Statue/GTD_Statue1");
            GameObject Statue1 = GameObject.Find("Cemetery/Cemetery__Statue/GTD_Statue2");
            GameObject Statue2 = GameObject.Find("Cemetery/Cemetery__Statue/GTD_Statue3");
            GameObject Statue3 = GameObject.Find("Cemetery/Cemetery__Statue/GTD_Statue4");
            GameObject coffin = GameObject.Find("Cemetery__Coffin");
            GameObject Treasure = GameObject.Find("TreasureBox");
            Statue0.transform.localRotation = Quaternion.identity;
            Statue1.transform.localRotation = Quaternion.identity;
            Statue2.transform.localRotation = Quaternion.identity;
            Statue3.transform.localRotation = Quaternion.identity;
            Vector3 coffinPo = coffin.transform.localPosition;
            coffinPo.y = -1;
            coffin.transform.localPosition = coffinPo;
            Destroy(Treasure);
            Destroy(Statue0.GetComponent<Collider>());
            Destroy(Statue1.GetComponent<Collider>());
            Destroy(Statue2.GetComponent<Collider>());
            Destroy(Statue3.GetComponent<Collider>());
            Destroy(Statue0.GetComponent<InteractionObj>());
            Destroy(Statue1.GetComponent<InteractionObj>());
            Destroy(Statue2.GetComponent<InteractionObj>());
            Destroy(Statue3.GetComponent<InteractionObj>());
        }
        bool isSomeBodyA = XmlOperation.LoadEasterEggData()[EasterEggName.SomeBodyA] > 0;
        if (isSomeBodyA)
        {
            GameObject someBody = GameObject.Find("SceneObj/SomeBodyA");
            someBody.SetActive(false);
        }
        // The bonfire and the tombstone are shown only while their flags are still 0.
        bool isOpen = XmlOperation.LoadEasterEggData(EasterEggName.Fire) == 0;
        SetFire(isOpen);
        isOpen = XmlOperation.LoadEasterEggData(EasterEggName.Tombstone) == 0;
        SetTombstone(isOpen);
        AddGuiActionOnLevelBegin();
    }

    void SetFire(bool set)
    {
        // The bonfire and Qian are shown or hidden together.
        Transform parent = GameObject.Find("SceneObj").transform;
        GameObject bonfire = parent.Find("Bonfire").gameObject;
        bonfire.SetActive(set);
        Qian.SetActive(set);
    }
    void SetTombstone(bool set)
    {
        Transform parent = GameObject.Find("SceneObj").transform;
        GameObject bonfire = parent.Find("Tombstone").gameObject;
        bonfire.SetActive(set);
    }

    #region 关卡5雕塑掀开棺材
    void ClickStatue()
    {
        // Turns the statue 90 more degrees around local Y over 0.75 unscaled seconds. The
        // 0.75-second cooldown matches, so a statue cannot be turned again mid-rotation, and the
        // coffin condition is checked after each turn.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        Vector3 LookAtPosition = currItObj.transform.position;
        LookAtPosition.y = Sam.transform.position.y;
        SamLookAt(LookAtPosition);
        Vector3 currV3 = currItObj.transform.localRotation.eulerAngles;
        currV3.y += 90;
        currItObj.transform.DOLocalRotate(currV3, 0.75f).SetUpdate(true).OnComplete(
            delegate
            {
                if (CheckCoffinCondition())
                {
                    CoffinOpen();
                    MissionTipsIcon.Instance.Close(0);
                }
            }
            );
        StartCoroutine(SetInteractionInterval(currItObj, 0.75f));
        AudioController.Instance.SoundPlay(AudioName.Level5_MoveStatue, currItObj.transform, false, true, 1, true);
    }


    bool CheckCoffinCondition()
    {
        // A statue counts as aligned when its local Y angle is within 2 degrees of 0, tested as y
        // <= 2 or y >= 358 because Euler angles come back in the range 0 to 360. A statue at 90
        // needs three turns: 180, 270, then 360, which reads near 0.
        if (Statue0 == null)
        {
            Statue0 = GameObject.Find("GTD_Statue1");
            Statue1 = GameObject.Find("GTD_Statue2");
            Statue2 = GameObject.Find("GTD_Statue3");
            Statue3 = GameObject.Find("GTD_Statue4");
        }
        Vector3 StatueAngle0 = Statue0.transform.localRotation.eulerAngles;
        bool condition1 = StatueAngle0.y <= 2 || StatueAngle0.y >= 358;
        Vector3 StatueAngle1 = Statue1.transform.localRotation.eulerAngles;
        bool condition2 = condition1 && (StatueAngle1.y <= 2 || StatueAngle1.y >= 358);
        Vector3 StatueAngle2 = Statue2.transform.localRotation.eulerAngles;
        bool condition3 = condition2 && (StatueAngle2.y <= 2 || StatueAngle2.y >= 358);
        Vector3 StatueAngle3 = Statue3.transform.localRotation.eulerAngles;
        bool condition4 = condition3 && (StatueAngle3.y <= 2 || StatueAngle3.y >= 358);
        return condition4;
    }
    void CoffinOpen()
    {
        // Lowers the coffin to local Y -1 over 1 unscaled second, then opens the chest for level
        // index 4 (ChestStage5), saves the Coffin flag and grants a GreenBean. The statues lose
        // their colliders and interactions at once, before the tween ends.
        float animationTime = 1f;
        GameObject coffin = GameObject.Find("Cemetery__Coffin");
        AudioController.Instance.SoundPlay(AudioName.Level5_CoffinOpen, transform, false, true, 0, true);
        coffin.transform.DOLocalMoveY(-1, animationTime).SetUpdate(true).OnComplete(delegate
        {
            GameObject go = GameObject.Find("TreasureBox");
            ClickTreasureBox(go, 4);
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Coffin, 1);
            MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
            FindShopItemAtScene(ShopItemType.GreenBean, go.transform);
        });
        Destroy(Statue0.GetComponent<Collider>());
        Destroy(Statue1.GetComponent<Collider>());
        Destroy(Statue2.GetComponent<Collider>());
        Destroy(Statue3.GetComponent<Collider>());
        Destroy(Statue0.GetComponent<InteractionObj>());
        Destroy(Statue1.GetComponent<InteractionObj>());
        Destroy(Statue2.GetComponent<InteractionObj>());
        Destroy(Statue3.GetComponent<InteractionObj>());
    }
    #endregion
    #region 墓碑献血
    void ClickTombstone()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        AudioController.Instance.SoundPlay(AudioName.Level5_Tombstone, Sam.transform, false, true, 1, true);
        // Leaves the player at current health minus half the original health, but at least 1. With
        // OrigiHealth 10 and Health 8 the target is 3, so 5 damage is dealt; with Health 4 the
        // target clamps to 1, so 3 damage is dealt.
        float minHealth = samCombat.OrigiHealth / 2;
        minHealth = Mathf.Clamp(samCombat.Health - minHealth, 1, 2147483647);
        float takeHealth = samCombat.Health - minHealth;
        samCombat.TakeDamage(null, takeHealth);
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
        DisplayBubble("Plot_Sec_3_1_0");
        XmlOperation.SaveEasterEggDataXML(EasterEggName.Tombstone, 1);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
    }
    #endregion
    #region 奇怪的人
    void ClickSomeBodyA()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        StartCoroutine(GetClickSomeBodyA(currItObj.gameObject));
    }
    IEnumerator GetClickSomeBodyA(GameObject clickGo)
    {
        // The animator switches to unscaled time so the character keeps animating while the game
        // is paused, and goes back to Normal at the end.
        if (someBodyAAnim == null)
        {
            someBodyAAnim = clickGo.GetComponentInChildren<Animator>();
        }
        someBodyAAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
        PauseGame(true, false, false, true, false);
        // A player who declined before starts at section 6; otherwise the talk starts at section
        // 2.
        if (SomeBodyA2)
        {
            NextTalkWindow(3, 6);
        }
        else
        {
            NextTalkWindow(3, 2);
        }
        someBodyAAnim.SetTrigger("Talk1");
        yield return GetYieldWithTalkWindowClick();
        DisplayChoiceWindow(2, LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.SomeBodyA, 0)), LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.SomeBodyA, 1)));
        yield return GetYieldWithChoiceWindow();
        // Choice 0 leads to a second, three-way choice. There, choice 0 grants energy, saves the
        // SomeBodyA flag and closes the interaction, and any other answer plays section 4. Any
        // other first answer sets SomeBodyA2.
        if (choiceIndex == 0)
        {
            NextTalkWindow(3, 3);
            someBodyAAnim.SetTrigger("Talk0");
            yield return GetYieldWithTalkWindowClick();
            DisplayChoiceWindow(3, LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.SomeBodyA, 2)), LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.SomeBodyA, 3)), LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.SomeBodyA, 4)));
            yield return GetYieldWithChoiceWindow();
            if (choiceIndex == 0)
            {
                NextTalkWindow(3, 5);
                someBodyAAnim.SetTrigger("Talk1");
                yield return GetYieldWithTalkWindowClick();
                XmlOperation.SaveEasterEggDataXML(EasterEggName.SomeBodyA, 1);
                GetEnegry();
                MissionTipsIcon.Instance.Close(0);
                currItObj.Close();
                MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
            }
            else
            {
                NextTalkWindow(3, 4);
                someBodyAAnim.SetTrigger("Talk0");
                yield return GetYieldWithTalkWindowClick();
            }
        }
        else
        {
            SomeBodyA2 = true;
        }
        someBodyAAnim.updateMode = AnimatorUpdateMode.Normal;
        ResumeGame();
    }
    #endregion
    #region 神秘篝火
    void GetClickFire()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        StartCoroutine(GetClickBonfire(currItObj.gameObject));
    }
    IEnumerator GetClickBonfire(GameObject clickGo)
    {
        // Qian is placed at a fixed point by the fire and fades in from transparent over 1
        // unscaled second while sinking to Y 0.5. After the dialogue it is hidden, and a
        // PowerfulBean is granted at its position.
        PauseGame(true, true, false, true, false);
        Qian.SetActive(true);
        Qian.transform.position = new Vector3(-12, 0.8f, 6.5f);
        Qian.transform.rotation = Quaternion.Euler(0, 61, 0);
        Qian.transform.localScale = Vector3.one;
        // The opaque color is captured once, and later fades reuse oriValue and valueB.
        if (oriValue == default(Color))
        {
            oriValue = qianRenderer.material.color;
            valueB = new Color(oriValue.r, oriValue.g, oriValue.b, 0);
        }
        qianRenderer.material.color = valueB;
        qianRenderer.material.DOColor(oriValue, 1).SetUpdate(true);
        Qian.transform.DOMoveY(0.5f, 1).SetUpdate(true);
        AudioController.Instance.SoundPlay(AudioName.Level1_QianDisplay, Qian.transform, false, true, 1, false, 1);

        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
        yield return null;
        NextTalkWindow(3, 7);
        yield return GetYieldWithTalkWindowClick();
        Qian.SetActive(false);
        FindShopItemAtScene(ShopItemType.PowerfulBean, Qian.transform);
        XmlOperation.SaveEasterEggDataXML(EasterEggName.Fire, 1);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
        ResumeGame();
    }
    #endregion
    #endregion
    #region 关卡6
    void InitLevel6()
    {
        // Restores saved state. The Peak flag removes the peak, Solomon and the mountain door. The
        // Monkey flag shows the pack on the monkey, hides Pack1, closes the monkey interaction and
        // sets it running; without that flag the monkey's pack is hidden.
        Transform parent = GameObject.Find("SceneObj").transform;
        int peak = XmlOperation.LoadEasterEggData()[EasterEggName.Peak];
        if (peak > 0)                              //是否开启过场景中的背景墙面
        {
            GameObject peakObj = parent.Find("Peak").gameObject;
            Destroy(peakObj);
            GameObject solomonOBj = parent.Find("Solomon").gameObject;
            Destroy(solomonOBj);
            GameObject doorOBj = parent.Find("MountainDoor").gameObject;
            Destroy(doorOBj);
        }
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage6] > 0;
        if (haveTreasureBox)
        {
            GameObject TreasureBox = GameObject.Find("TreasureBox");
            Destroy(TreasureBox);
        }
        int monkey = XmlOperation.LoadEasterEggData(EasterEggName.Monkey);
        if (monkey > 0)
        {
            GameObject pack0 = parent.transform.Find("Monkey/Pack0").gameObject;
            GameObject pack1 = parent.Find("Pack1").gameObject;
            Transform Monkey_tr = parent.transform.Find("Monkey");
            InteractionObj iot = Monkey_tr.GetComponent<InteractionObj>();
            Monkey monkey_script = Monkey_tr.GetComponent<Monkey>();
            pack0.gameObject.SetActive(true);
            pack1.gameObject.SetActive(false);
            iot.Close();
            monkey_script.SetRunning(true);

        }
        else
        {
            GameObject pack0 = parent.transform.Find("Monkey/Pack0").gameObject;
            pack0.gameObject.SetActive(false);
        }
        AddGuiActionOnLevelBegin();
        // True when the OwlGuide flag is still 0, which is when the owl guide starts.
        bool hasSawGuide = XmlOperation.LoadEasterEggData(EasterEggName.OwlGuide) == 0;
        if (hasSawGuide)
        {
            StartCoroutine(GuidanceOwl());
        }
    }


    void ClickMonkey()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (!findPack)
        {
            Transform bubble_position = currItObj.transform.Find("Bubble");
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Pack1, 0), bubble_position);
            StartCoroutine(SetInteractionInterval(currItObj, 2));
        }
        else
        {
            GameObject parent = GameObject.Find("SceneObj");
            Transform monkey_pos = parent.transform.Find("Monkey");
            GameObject pack0 = monkey_pos.Find("Pack0").gameObject;             //海马身上的包
            Monkey mon_script = monkey_pos.GetComponent<Monkey>();          //脚本
            Transform bubble_position = currItObj.transform.Find("Bubble"); //气泡坐标
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Pack1, 1), bubble_position);
            pack0.gameObject.SetActive(true);
            mon_script.SetRunning(true);
            currItObj.Close();
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Monkey, 1);
        }
        MissionTipsIcon.Instance.Close(0);
    }
    void ClickPack1()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        AudioController.Instance.SoundPlay(AudioName.Level6_GetPack, Sam.transform, false, true, 1, false, 1);
        DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Pack1, 1));
        // findPack lives only in memory; the Monkey flag saved later is what InitLevel6 restores.
        findPack = true;
        Destroy(currItObj.gameObject);
        MissionTipsIcon.Instance.Close(0);
    }

    #region 所罗门触发
    void ClickSolomon()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        StartCoroutine(GetClickSolomon(currItObj.gameObject));
    }
    IEnumerator GetClickSolomon(GameObject clickGo)
    {
        // The collider is switched off during the talk so the object cannot be triggered again,
        // and a refusal switches it back on.
        PauseGame(true, true, false, true, false);
        BoxCollider box = clickGo.GetComponent<BoxCollider>();
        box.enabled = false;
        NextTalkWindow(5, 1);
        yield return GetYieldWithTalkWindowClick();
        DisplayChoiceWindow(2, LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Solomon, 0)), LTLocalization.GetText(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Solomon, 1)));
        yield return GetYieldWithChoiceWindow();
        // On acceptance the peak fades out over 3.5 unscaled seconds and is destroyed. After 1.5
        // seconds the mountain door sinks to -1.65 over 1 second and is destroyed, the Peak flag
        // is saved, and the cave sound stops 0.75 seconds later.
        if (choiceIndex == 0)
        {
            GameObject peak = GameObject.Find("SceneObj/Peak");
            currItObj.Close();
            MissionTipsIcon.Instance.Close(0);
            if (peak == null)
            {
                // ResumeGame runs before the throw, so a missing scene object does not leave the
                // game paused.
                ResumeGame();
                throw new Exception("山顶不见了");
            }
            MeshRenderer renderr = peak.GetComponent<MeshRenderer>();
            Material m = renderr.material;
            m.DOFade(0, 3.5f).SetUpdate(true).OnComplete(delegate
            {
                Destroy(peak);
            });
            Debug.Log(1);
            AudioController.Instance.SoundPlay(AudioName.Level6_CaveDisplay, transform, false, true, 0, false, 1);
            yield return GetYieldTimeWithoutTimeScale(1.5f);
            GameObject MountainDoor = GameObject.Find("SceneObj/MountainDoor").gameObject;
            if (MountainDoor == null)
            {
                ResumeGame();
                throw new Exception("山门不见了");
            }
            MountainDoor.transform.DOLocalMoveY(-1.65f, 1).SetUpdate(true).OnComplete(delegate
               {
                   Destroy(MountainDoor);
               });
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Peak, 1);
            yield return GetYieldTimeWithoutTimeScale(0.75f);
            AudioController.Instance.SoundStop(AudioName.Level6_CaveDisplay, transform);
        }
        else
        {
            box.enabled = true;
        }
        ResumeGame();
    }
    #endregion
    #region 假的宝箱
    void ClickFakerTreasureBox()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        StartCoroutine(GetClickFakerTreasureBox(currItObj.gameObject));
        currItObj.Close();
        MissionTipsIcon.Instance.Close(0);
    }
    IEnumerator GetClickFakerTreasureBox(GameObject clickGo)
    {
        // The clicked object's name must be a member of EasterEggName, or Enum.Parse throws. The
        // flag is saved only the first time.
        EasterEggName name = (EasterEggName)Enum.Parse(typeof(EasterEggName), clickGo.name);
        Animator anim = clickGo.GetComponentInChildren<Animator>();
        anim.SetTrigger("Open");
        AudioController.Instance.SoundPlay(AudioName.OpenFakeTreasureBox, clickGo.transform, false, true, 1, false, 1);
        if (XmlOperation.LoadEasterEggData()[name] == 0)
        {
            XmlOperation.SaveEasterEggDataXML(name, 1);
        }
        yield return Yielders.GetWaitForSeconds(1.75f);
        // Each area bit is 2 raised to the area index, so areas 3, 4 and 5 would combine to 8 | 16
        // | 32 = 56. An unknown area name gives -1, and 2 to the power -1 casts to 0, which adds
        // no bit.
        int playerArea = (int)Math.Pow(2, NavMesh.GetAreaFromName("Player"));
        int enemyArea = (int)Math.Pow(2, NavMesh.GetAreaFromName("Enemy"));
        int enemyOnlyArea = (int)Math.Pow(2, NavMesh.GetAreaFromName("EnemyOnly"));
        int enemyAreaInFightMode = playerArea | enemyArea | enemyOnlyArea;
        int instanId = 0;
        // Each fake chest maps to its own special-enemy config id; any other name leaves 0.
        switch (name)
        {
            case EasterEggName.FakerTreasureBoxA:
                instanId = 69916001;
                break;
            case EasterEggName.FakerTreasureBoxB:
                instanId = 69916002;
                break;
            default:
                break;
        }
        EnemyConfig config = JsonOperation.ReadSpecialEnemyJson(instanId);
        if (config != null)
        {
            // The enemy faces 270 degrees and gets a 0.25 radius and the combined mask before its
            // agent is re-enabled; LevelManager then takes it with a two-point path.
            GameObject go = SpecialEnemy(config, clickGo.transform.position, Quaternion.Euler(0, 270, 0), true);
            NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
            agent.enabled = false;
            agent.radius = 0.25f;
            agent.areaMask = enemyAreaInFightMode;
            agent.enabled = true;
            LevelManager.instance.newEnemy(go, new List<Vector3> { new Vector3(10.75f, 0, 4.2f), new Vector3(-8.2f, 0, 12) }, 0);
        }
    }
    #endregion
    #region 猫头鹰出现,关卡6
    void ClickOwl()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The object registered as Owl must be an Owl. Its OnClick decides whether it is used, and
        // false plays the can't-use sound.
        Owl owl = (Owl)currItObj;
        bool isUse = owl.OnClick();
        if (isUse)
        {
            MissionTipsIcon.Instance.Close(0);
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #endregion
    #region 关卡7
    void InitLevel7()
    {
        // Loads the healing effect used by the vending machines.
        LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1");
        AddGuiActionOnLevelBegin();
    }
    void InitLevel7ForNGMode()
    {
        LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1");
    }
    #region 自动售卖机
    void ClickVendingMachine()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (isHolding)
        {
            StopCurrHold();
        }
        else
        {
            isHolding = true;
            currHoldCorou = StartCoroutine(VendingMachineHold());
        }
    }
    IEnumerator VendingMachineHold()
    {
        // Same hold loop as MedicineHold. Completion heals half the original health without the
        // extra point, so OrigiHealth 10 adds 5.
        samCon.OperateState();
        string theName = currItObj.name;
        bool completed = false;
        while (isHolding)
        {
            yield return null;
            itObjActionValueDict[theName] += Time.deltaTime;
            if (itObjActionValueDict[theName] >= currItObj.TriggerValue)
            {
                isHolding = false;
                completed = true;
            }
            else
            {
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[theName] / currItObj.TriggerValue);
            }
        }
        if (completed)
        {
            float addHealth = samCombat.OrigiHealth / 2;
            float newHealth = samCombat.Health + addHealth;
            samCombat.Health = newHealth;
            samCon.DisplayHealth(null, null, 0f);
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.VendingMachine, 2));
            GameObject effect = Instantiate(LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1"));
            ScriptHelper.LocalReset(effect.transform, Sam.transform);
            AudioController.Instance.SoundPlay(AudioName.Level2_Medicine, currItObj.transform, false, true, 0, true);
            currItObj.Close();
            MissionTipsIcon.Instance.Close(0);
            samCon.IdleState();
        }
    }
    #endregion
    #region 生命回复机
    void ClickTrashcan()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The count goes 1, 2, 3. The first two clicks shake the can with a 0.5-second cooldown,
        // and only the first speaks. The third opens it, grants energy, saves the Trashcan flag
        // and reports an easter egg. Shake and open sounds play only when an Animator exists.
        itObjActionValueDict[currItObj.name]++;
        int count = (int)itObjActionValueDict[currItObj.name];
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        switch (count)
        {
            case 1:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                    AudioController.Instance.SoundPlay(AudioName.Level7_Trashcan_Shake, currItObj.transform, false, true, 1, false, 1);
                }
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Trashcan, 0));
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                StartCoroutine(SetInteractionInterval(currItObj, 0.5f));
                break;
            case 2:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                    AudioController.Instance.SoundPlay(AudioName.Level7_Trashcan_Shake, currItObj.transform, false, true, 1, false, 1);
                }
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                StartCoroutine(SetInteractionInterval(currItObj, 0.5f));
                break;
            case 3:
                if (anim != null)
                {
                    anim.SetTrigger("Open");
                    AudioController.Instance.SoundPlay(AudioName.Level7_GetEnergy, currItObj.transform, false, true, 1, false, 1);
                }
                currItObj.Close();
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                MissionTipsIcon.Instance.Close(0.5f);
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Trashcan, 1));
                GetEnegry();
                XmlOperation.SaveEasterEggDataXML(EasterEggName.Trashcan, 1);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.FindEasterEgg);
                break;
        }
    }
    #endregion

    #region 汽油桶
    void ClickGasoline()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (isHolding)
        {
            StopCurrHold();
        }
        else
        {
            isHolding = true;
            currHoldCorou = StartCoroutine(GasolineHold());
        }
    }
    IEnumerator GasolineHold()
    {
        // Same hold loop. On completion the obs0 and obs1 children are removed, and bubbles 2, 3
        // and 4 count down one second apart before the blast.
        samCon.OperateState();
        string theName = currItObj.name;
        bool completed = false;
        while (isHolding)
        {
            yield return null;
            itObjActionValueDict[theName] += Time.deltaTime;
            if (itObjActionValueDict[theName] >= currItObj.TriggerValue)
            {
                isHolding = false;
                completed = true;
            }
            else
            {
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[theName] / currItObj.TriggerValue);
            }
        }
        if (completed)
        {
            Transform currgo = currItObj.transform;
            samCon.IdleState();
            MissionTipsIcon.Instance.Close(0);
            currItObj.Close();
            GameObject obs0 = currgo.transform.Find("obs0").gameObject;
            GameObject obs1 = currgo.transform.Find("obs1").gameObject;
            if (obs0 != null)
            {
                Destroy(obs0);
            }
            if (obs1 != null)
            {
                Destroy(obs1);
            }
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Gasoline, 2), currgo.transform);
            yield return Yielders.GetWaitForSeconds(1);
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Gasoline, 3), currgo.transform);
            yield return Yielders.GetWaitForSeconds(1);
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Gasoline, 4), currgo.transform);
            yield return Yielders.GetWaitForSeconds(1);
            AudioController.Instance.SoundPlay(AudioName.Level7_Gasoline_Fire, currgo.transform, false, true, 1, true);
            // Blast settings: 20 damage per pulse and a 3.5-unit sphere cast.
            int damage = 20;
            float bombDistance = 3.5f;
            GameObject bombEffect = currgo.transform.Find("TrapEffect").gameObject;
            GameObject Obj = currgo.transform.Find("Obj").gameObject;
            if (bombEffect != null)
            {
                bombEffect.SetActive(true);
                if (Obj != null)
                {
                    Obj.SetActive(false);
                }
            }
            // Eight pulses 0.5 scaled seconds apart, about 4 seconds in all. Each pulse sweeps
            // once for Enemy-layer hits, skipping dead or unattackable targets, so an enemy in
            // range for every pulse takes 8 x 20 = 160 damage.
            int count = 8;
            LayerMask layer = LayerMask.GetMask("Enemy");
            HashSet<int> targetSet = new HashSet<int>();
            while (count > 0)
            {
                count--;
                RaycastHit[] result = Physics.SphereCastAll(currgo.position, bombDistance, Vector3.up, bombDistance, layer);
                if (result.Length != 0)
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        Combat combat = result[i].transform.GetComponent<Combat>();
                        if (combat.IsDead() || !combat.CanBeAttacked)
                        {
                            continue;
                        }
                        combat.TakeDamage(currgo.gameObject, damage, true);
                        // Kaboom is reported once per distinct enemy, tracked by instance id,
                        // however many pulses hit it.
                        if (!targetSet.Contains(combat.gameObject.GetInstanceID()))
                        {
                            targetSet.Add(combat.gameObject.GetInstanceID());
                            MonitorData.Instance.MonitorAction(MonitorDataEventType.Kaboom);
                        }
                    }
                }
                yield return Yielders.GetWaitForSeconds(0.5f);
            }
        }
    }
    #endregion
    #endregion
    #region 关卡8
    void InitLevel8()
    {
        // With the Cave flag set, the cave entrance is hidden and all four runes are lit with
        // their colliders off, matching the solved puzzle.
        int havePerformCave = XmlOperation.LoadEasterEggData()[EasterEggName.Cave];
        if (havePerformCave > 0)
        {
            Transform parent = GameObject.Find("SceneObj").transform;
            parent.Find("Cave").gameObject.SetActive(false);                      //洞口门关闭
            RuneEffect r0 = parent.Find("Rune/Rune0").gameObject.GetComponent<RuneEffect>();
            RuneEffect r1 = parent.Find("Rune/Rune1").gameObject.GetComponent<RuneEffect>();
            RuneEffect r2 = parent.Find("Rune/Rune2").gameObject.GetComponent<RuneEffect>();
            RuneEffect r3 = parent.Find("Rune/Rune3").gameObject.GetComponent<RuneEffect>();
            r0.EnableState();
            r1.EnableState();
            r2.EnableState();
            r3.EnableState();
            r0.SetCollider(false);
            r1.SetCollider(false);
            r2.SetCollider(false);
            r3.SetCollider(false);
        }
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage8] > 0;
        if (haveTreasureBox)
        {
            GameObject TreasureBox = GameObject.Find("TreasureBox");
            Destroy(TreasureBox);
        }
        AddGuiActionOnLevelBegin();
        // True when the TotemGuide flag is still 0, which starts the totem guide.
        bool hasSawGuide = XmlOperation.LoadEasterEggData(EasterEggName.TotemGuide) == 0;
        if (hasSawGuide)
        {
            StartCoroutine(GuidanceTotem());
        }
    }
    /// <summary>
    /// Handles RuneTrigger, whose payload is the rune name followed by its RuneEffect. The rune
    /// lights up and loses its collider so it counts once per attempt, and the fourth entry
    /// triggers the order check. This handler is registered only when the level index is 7.
    /// </summary>
    void OnTriggerRune(object[] paramList)
    {
        string runeName = (string)paramList[0];
        RuneEffect rune = (RuneEffect)paramList[1];
        if (RuneNameList == null)
        {
            RuneNameList = new List<string>();
        }
        rune.EnableState();
        rune.SetCollider(false);
        RuneNameList.Add(runeName);
        if (RuneNameList.Count == 4)
        {
            // The four RuneEffect fields are looked up on the first full attempt; the bool test on
            // rune0 is Unity's null check.
            if (!rune0)
            {
                rune0 = GameObject.Find("Rune0").GetComponent<RuneEffect>();
                rune1 = GameObject.Find("Rune1").GetComponent<RuneEffect>();
                rune2 = GameObject.Find("Rune2").GetComponent<RuneEffect>();
                rune3 = GameObject.Find("Rune3").GetComponent<RuneEffect>();
            }
            bool open = CheckOpenCaveDoor();
            StartCoroutine(Animation8(open));
        }
    }
    IEnumerator Animation8(bool b)
    {
        // Pauses with Sam's animator unscaled and waits 1.5 unscaled seconds. The right order
        // hides the cave entrance, saves the Cave flag, moves the camera to Point3 and plays
        // section 2; a wrong order plays section 3.
        float animationTime = 1f;
        PauseGame(true, false, false, true, false);
        yield return GetYieldTimeWithoutTimeScale(animationTime * 1.5f);
        if (b)
        {
            AudioController.Instance.SoundPlay(AudioName.Level8_RuneFinish, transform, false, true, 0, false, 1);
            GameObject.Find("SceneObj/Cave").gameObject.SetActive(false);
            XmlOperation.SaveEasterEggDataXML(EasterEggName.Cave, 1);
            Transform tr = GameObject.Find("CameraTrack/Point3").transform;
            Vector3 pointPo = tr.position;
            Vector3 pointRo = tr.rotation.eulerAngles;
            Sequence tween = DOTween.Sequence().SetUpdate(true);
            tween.Append(cam.transform.DOMove(pointPo, animationTime).OnComplete(delegate { AudioController.Instance.SoundStop(AudioName.Level8_RuneFinish, transform); })).Join(cam.transform.DORotate(pointRo, animationTime));            //主摄像机移动
            yield return GetYieldTimeWithoutTimeScale(animationTime * 1.25f);
            NextTalkWindow(7, 2);
        }
        else
        {
            NextTalkWindow(7, 3);
        }
        yield return GetYieldWithTalkWindowClick();
        ResumeGame();
        ReturnCam();
        // After a wrong order the list and rune states are cleared, and the colliders come back
        // 2.5 unscaled seconds later so the runes can be triggered again.
        if (!b)
        {
            RuneNameList.Clear();
            rune0.UnTriggerState();
            rune1.UnTriggerState();
            rune2.UnTriggerState();
            rune3.UnTriggerState();
            yield return GetYieldTimeWithoutTimeScale(2.5f);
            rune0.SetCollider(true);
            rune1.SetCollider(true);
            rune2.SetCollider(true);
            rune3.SetCollider(true);
        }
    }

    bool CheckOpenCaveDoor()
    {
        // Passes only for the exact order Rune0, Rune1, Rune2, Rune3. Triggering Rune1 first fails
        // even if all four are triggered afterwards.
        if (RuneNameList[0] == "Rune0" && RuneNameList[1] == "Rune1" && RuneNameList[2] == "Rune2" && RuneNameList[3] == "Rune3")
        {
            return true;
        }
        return false;
    }
    #region 上洞口小门
    void ClickCaveUp()
    {
        // Walks Sam from the upper opening to the lower one with input and the NavMeshAgent off.
        // Sam walks from positionUp0 to positionUp1 in 1 second, is moved to positionDown1 facing
        // forward, and walks to positionDown0 in 1 second before control returns. The tweens are
        // linear and run in unscaled time.
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        samCon.UnControlState();
        float totalTime = 1;
        if (positionUp0 == default(Vector3))
        {
            positionDown0 = new Vector3(-13.5f, -0.25f, 6);
            positionDown1 = new Vector3(-13.5f, -0.25f, 4.3f);
            rotationDown = new Vector3(0, 180);
            positionUp0 = new Vector3(-13, 2.3f, -0.6f);
            positionUp1 = new Vector3(-15.5f, 2.3f, -0.6f);
            rotationUp = new Vector3(0, 270);
        }
        // The agent is disabled so the direct position changes below are not fought by navigation,
        // and it is re-enabled at the end.
        agent.enabled = false;
        InputManager.Instance.enabled = false;
        animator.SetBool("Move", true);
        AudioController.Instance.SoundPlay(AudioName.Footsteps, transform, false, true, 1, false, 1);
        Sam.transform.position = positionUp0;
        Sam.transform.rotation = Quaternion.Euler(rotationUp);
        Sequence tween = DOTween.Sequence().SetUpdate(true).SetEase(Ease.Linear);
        tween.
           Append(Sam.transform.DOMove(positionUp1, totalTime).OnComplete(delegate
           {
               Sam.transform.position = positionDown1;
               Sam.transform.rotation = Quaternion.Euler(Vector3.zero);
           })).Append(Sam.transform.DOMove(positionDown0, totalTime).OnComplete(
               delegate
               {
                   animator.SetBool("Move", false);
                   if (AudioController.Instance.HasSound(AudioName.Footsteps, transform))
                   {
                       AudioController.Instance.SoundStop(AudioName.Footsteps, transform);
                   }
                   InputManager.Instance.enabled = true;
                   agent.enabled = true;
                   samCon.IdleState();
               }));
        MissionTipsIcon.Instance.Close(0);
    }

    #endregion

    #region 开启上洞口
    void ClickDoorCave()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // Before the cave is opened, the door only shows a bubble. Afterwards it runs the reverse
        // walk from the lower opening to the upper one and enables the CaveUp interaction at the
        // end.
        if (XmlOperation.LoadEasterEggData()[EasterEggName.Cave] == 0)
        {
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Cave, 0));
        }
        else
        {
            samCon.UnControlState();
            float totalTime = 1;
            if (positionUp0 == default(Vector3))
            {
                positionDown0 = new Vector3(-13.5f, -0.25f, 6);
                positionDown1 = new Vector3(-13.5f, -0.25f, 4.3f);
                rotationDown = new Vector3(0, 180);
                positionUp0 = new Vector3(-13, 2.3f, -0.6f);
                positionUp1 = new Vector3(-15.5f, 2.3f, -0.6f);
                rotationUp = new Vector3(0, 270);
            }
            agent.enabled = false;
            InputManager.Instance.enabled = false;
            animator.SetBool("Move", true);
            AudioController.Instance.SoundPlay(AudioName.Footsteps, transform, false, true, 1, false, 1);
            Sam.transform.position = positionDown0;
            Sam.transform.rotation = Quaternion.Euler(rotationDown);
            Sequence tween = DOTween.Sequence().SetUpdate(true).SetEase(Ease.Linear);
            tween.
                Append(Sam.transform.DOMove(positionDown1, totalTime).
                OnComplete(delegate
                {
                    Sam.transform.position = positionUp1;
                    // Euler (0, -270, 0) gives the same facing as a yaw of 90 degrees.
                    Sam.transform.rotation = Quaternion.Euler(-rotationUp);
                })).
                Append(Sam.transform.DOMove(positionUp0, totalTime).
                OnComplete(
                delegate
                {
                    animator.SetBool("Move", false);
                    if (AudioController.Instance.HasSound(AudioName.Footsteps, transform))
                    {
                        AudioController.Instance.SoundStop(AudioName.Footsteps, transform);
                    }
                    GameObject.Find("SceneObj").transform.Find("CaveUp").gameObject.SetActive(true);
                    InputManager.Instance.enabled = true;
                    agent.enabled = true;
                    samCon.IdleState();
                }));
        }
        MissionTipsIcon.Instance.Close(0);
    }
    #endregion

    #region 巨石阵机关
    void ClickMegalith()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        if (itObjActionValueDict[currItObj.name] == -1)
        {
            itObjActionValueDict[currItObj.name]++;
            if (currItObj != null)
            {
                currItObj.Play();
            }
            DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.MegalithA, 0));
            StartCoroutine(SetInteractionInterval(currItObj, 1f));
        }
        else
        {
            if (isHolding)
            {
                StopCurrHold();
            }
            else
            {
                isHolding = true;
                bool AorB = currItObj.name.Equals("MegalithA");
                currHoldCorou = StartCoroutine(PushMegaLith(AorB));
            }
        }
    }
    IEnumerator PushMegaLith(bool AorB)
    {
        // Once the hold completes, the collider is disabled, input is switched off, and Sam is
        // placed at a fixed spot in front of MegalithA or MegalithB facing +X. The push moves Sam
        // along X over 0.65 seconds and then 0.5 seconds, with the megalith playing in between;
        // control returns about 1.75 scaled seconds later.
        samCon.OperateState();
        string theName = currItObj.name;
        bool completed = false;
        while (isHolding)
        {
            yield return null;
            itObjActionValueDict[theName] += Time.deltaTime;
            if (itObjActionValueDict[theName] >= currItObj.TriggerValue)
            {
                isHolding = false;
                completed = true;
            }
            else
            {
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[theName] / currItObj.TriggerValue);
            }
        }
        if (completed)
        {
            MissionTipsIcon.Instance.Close(0);
            currItObj.GetComponent<Collider>().enabled = false;
            InputManager.Instance.enabled = false;
            Vector3 v3 = default(Vector3);
            if (AorB)
            {
                v3 = new Vector3(-4, 2.35f, -1.15f);
            }
            else
            {
                v3 = new Vector3(-4.1f, 2.35f, 1.7f);
            }
            Quaternion qua = Quaternion.Euler(0, 90, 0);
            Sam.transform.position = v3;
            Sam.transform.rotation = qua;
            yield return Yielders.GetWaitForSeconds(0.25f);
            samCon.PushState();
            AudioController.Instance.SoundPlay(AudioName.Level8_Megalith_Push, Sam.transform, false, true, 1, false, 1);
            if (AorB)
            {
                Sam.transform.DOMoveX(-4.3f, 0.65f);
            }
            else
            {
                Sam.transform.DOMoveX(-4, 0.65f);
            }
            yield return Yielders.GetWaitForSeconds(0.85f);
            currItObj.Play();
            if (AorB)
            {
                Sam.transform.DOMoveX(-4.1f, 0.5f);
            }
            else
            {
                Sam.transform.DOMoveX(-3.8f, 0.5f);
            }
            yield return Yielders.GetWaitForSeconds(0.65f);
            samCon.IdleState();
            InputManager.Instance.enabled = true;
        }
    }
    #endregion
    #region 将尸体吃掉
    void ClickSomeBodyB()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        StartCoroutine(GetClickSomeBodyB(currItObj.gameObject));
    }
    IEnumerator GetClickSomeBodyB(GameObject clickGo)
    {
        // Three outcomes. After a reward, section 4 repeats. If SomeBodyA was completed in the
        // save, section 0 plays, energy is granted, getSB is set and section 4 follows. Otherwise
        // section 1 plays.
        if (someBodyB == null)
        {
            someBodyB = clickGo.GetComponentInChildren<Animator>();

        }
        someBodyB.updateMode = AnimatorUpdateMode.UnscaledTime;
        PauseGame(true, false, false, true, false);
        bool isSomeBodyA = XmlOperation.LoadEasterEggData()[EasterEggName.SomeBodyA] > 0;
        if (getSB)
        {
            NextTalkWindow(7, 4);
            someBodyB.SetTrigger("Talk1");
            yield return GetYieldWithTalkWindowClick();
        }
        else if (isSomeBodyA)
        {
            NextTalkWindow(7, 0);
            someBodyB.SetTrigger("Talk0");
            yield return GetYieldWithTalkWindowClick();
            GetEnegry();
            getSB = true;
            yield return GetYieldTimeWithoutTimeScale(1);
            NextTalkWindow(7, 4);
            someBodyB.SetTrigger("Talk0");
            yield return GetYieldWithTalkWindowClick();
        }
        else
        {
            NextTalkWindow(7, 1);
            someBodyB.SetTrigger("Talk1");
            yield return GetYieldWithTalkWindowClick();
        }
        ResumeGame();
        someBodyB.updateMode = AnimatorUpdateMode.Normal;
    }
    #endregion

    #region 图腾触发
    void ClickToTem()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The object registered as a totem must be a Totem, and false from OnClick plays the
        // can't-use sound.
        Totem tem = (Totem)currItObj;
        bool isUse = tem.OnClick();
        if (isUse)
        {
            MissionTipsIcon.Instance.Close(0);
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #endregion
    #region 关卡9
    void InitLevel9()
    {
        LevelManager.instance.GetPrefabInDict("Effects/Common/js/effect_Doctor_skill1");
        AddGuiActionOnLevelBegin();
    }
    #region 宝石港
    /// <summary>
    /// The parity of carIndex picks the car. An arrival places the car at carV3A and slides it to
    /// carV3B over 3 seconds, then opens the doors. A departure waits 3.5 seconds, closes the doors
    /// to their stored positions and drives the car to carV3C. carIndex rises only on departures,
    /// so after car 1 arrives and leaves at index 0, the next arrival uses car 2.
    /// </summary>
    void MetroCarComing(int round, bool isStart)
    {
        float animationTime = 1f;
        if (carV3A == default(Vector3))
        {
            //初始预制体坐标;
            carV3A = new Vector3(10.38f, 0.85f, -35);
            carV3B = new Vector3(10.38f, 0.85f, 4f);
            carV3C = new Vector3(10.38f, 0.85f, 35f);
        }
        // The cars, doors and sound point are found once. The door rest positions come from the
        // first car and are reused for the second.
        if (MetroCar1 == null)//上车音效坐标
        {
            MetroCar1 = GameObject.Find("SceneObj/MetroCar0");
            DoorLeft1 = MetroCar1.transform.Find("doorL").gameObject;
            DoorRight1 = MetroCar1.transform.Find("doorR").gameObject;
            MetroCar2 = GameObject.Find("SceneObj/MetroCar1");
            DoorLeft2 = MetroCar2.transform.Find("doorL").gameObject;
            DoorRight2 = MetroCar2.transform.Find("doorR").gameObject;
            DoorLeftPosition = DoorLeft1.transform.localPosition;
            DoorRightPosition = DoorRight1.transform.localPosition;
            CarVoicePoint = GameObject.Find("SceneObj/CarVoicePoint").transform;
        }

        if (isStart)
        {
            if (carIndex % 2 == 0)
            {
                MetroCar1.transform.position = carV3A;
                AudioController.Instance.SoundPlay(AudioName.Level9_Car_Arrive, CarVoicePoint, false, true, 1, false, 1);
                MetroCar1.transform.DOLocalMove(carV3B, 3).OnComplete(delegate
                  {
                      // The doors slide along X for 0.3 seconds, then lift along Y for 0.5
                      // seconds, all in scaled time.
                      DoorLeft1.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                        {
                            DoorLeft1.transform.DOLocalMoveY(0.05f, animationTime * 0.5f);
                        });
                      DoorRight1.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                      {
                          DoorRight1.transform.DOLocalMoveY(0.42f, animationTime * 0.5f);
                      });
                  });
            }
            else
            {
                MetroCar2.transform.position = carV3A;
                AudioController.Instance.SoundPlay(AudioName.Level9_Car_Arrive, CarVoicePoint, false, true, 1, false, 1);
                MetroCar2.transform.DOLocalMove(carV3B, 3).OnComplete(delegate
                  {
                      DoorLeft2.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                      {
                          DoorLeft2.transform.DOLocalMoveY(0.05f, animationTime * 0.5f);
                      });
                      DoorRight2.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                        {
                            DoorRight2.transform.DOLocalMoveY(0.42f, animationTime * 0.5f);
                        });
                  });
            }
        }

        else
        {
            Sequence tween = DOTween.Sequence();
            // Post-increment: the parity is read before carIndex rises, so the car that leaves is
            // the one that arrived.
            if (carIndex++ % 2 == 0)
            {
                tween.AppendInterval(3.5f).AppendCallback(delegate
                {
                    AudioController.Instance.SoundPlay(AudioName.Level9_Car_Leave, CarVoicePoint, false, true, 1, false, 1);
                }).Append(DoorLeft1.transform.DOLocalMoveY(0.23842f, animationTime * 0.5f).OnComplete(delegate
                   {
                       DoorLeft1.transform.DOLocalMove(DoorLeftPosition, animationTime * 0.3f);
                   })).Join(DoorRight1.transform.DOLocalMoveY(0.2384236f, animationTime * 0.5f).OnComplete(delegate
                     {
                         DoorRight1.transform.DOLocalMove(DoorRightPosition, animationTime * 0.3f);
                     })).AppendInterval(animationTime).Append(MetroCar1.transform.DOLocalMove(carV3C, 3));
            }
            else
            {
                tween.AppendInterval(3.5f).AppendCallback(delegate
                {
                    AudioController.Instance.SoundPlay(AudioName.Level9_Car_Leave, CarVoicePoint, false, true, 1, false, 1);
                }).Append(DoorLeft2.transform.DOLocalMoveY(0.23842f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorLeft2.transform.DOLocalMove(DoorLeftPosition, animationTime * 0.3f);
                })).Join(DoorRight2.transform.DOLocalMoveY(0.2384236f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorRight2.transform.DOLocalMove(DoorRightPosition, animationTime * 0.3f);
                })).AppendInterval(animationTime).Append(MetroCar2.transform.DOLocalMove(carV3C, 3));
            }
        }
    }
    #endregion
    #endregion
    #region 关卡10
    void InitLevel10()
    {
    }
    void InitLevel10ForNGMode()
    {

    }
    #endregion
    #region 关卡11

    void InitLevel11()
    {

    }
    public void StartDeadShow(Action GetVictory)
    {
        // The ending runs only when an active object named King exists; otherwise GetVictory is
        // not called.
        GameObject king = GameObject.Find("King");
        if (king != null)
        {
            StartCoroutine(DeadShow(king, GetVictory));
        }
    }
    IEnumerator DeadShow(GameObject boss, Action GetVictory)
    {
        // Stops the camera helper and makes Sam unattackable. One frame later it hides every enemy
        // in LevelManager's list except the boss, and every child under the two health-bar
        // parents.
        LevelManager lm = LevelManager.instance;
        cameraMove.DelayPause();
        Animator bossAnim = boss.GetComponent<Animator>();
        samCombat.CanBeAttacked = false;
        yield return Yielders.EndOfFrame;
        List<GameObject> eList = lm.Enemies;
        for (int i = 0; i < eList.Count; i++)
        {
            if (eList[i] == boss)
            {
                continue;
            }
            eList[i].gameObject.SetActive(false);
        }
        Transform BuildBooldParent = GameObject.Find("BuildBooldParent").transform;
        for (int i = 0; i < BuildBooldParent.childCount; i++)
        {
            BuildBooldParent.GetChild(i).gameObject.SetActive(false);
        }
        Transform BloodParent = GameObject.Find("BloodParent").transform;
        for (int i = 0; i < BloodParent.childCount; i++)
        {
            BloodParent.GetChild(i).gameObject.SetActive(false);
        }
        yield return Yielders.GetWaitForSeconds(1.5f);
        // The boss animator switches to unscaled time, Sam and the boss move to fixed staging
        // points, and the camera swings to a fixed pose over 1 unscaled second.
        bossAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
        //sam动画
        Sam.transform.position = new Vector3(1, 0.2f, 1f);
        Sam.transform.rotation = Quaternion.Euler(0, 270, 0);
        animator.SetBool("Move", false);
        yield return Yielders.EndOfFrame;
        boss.transform.position = new Vector3(-5, 1.5f, 1.2f);
        boss.transform.localRotation = Quaternion.Euler(0, 90, 0);
        Sequence tween3 = DOTween.Sequence().SetUpdate(true);
        tween3.Append(cam.transform.DOLocalMove(new Vector3(8f, 7.3f, 10), 1)).Join(cam.transform.DOLocalRotate(new Vector3(25, -130, 0), 1));
        yield return GetYieldTimeWithoutTimeScale(1.5f);
        NextTalkWindow(10, 1);
        yield return GetYieldWithTalkWindowClick();
        // After the dialogue and 2 more unscaled seconds the victory callback runs.
        yield return GetYieldTimeWithoutTimeScale(2);
        yield return Yielders.EndOfFrame;
        Transform canvas = GameObject.Find("Canvas").transform;
        yield return Yielders.EndOfFrame;
        if (GetVictory != null)
        {
            GetVictory();
        }
    }
    #endregion
    #region 关卡12
    void InitLevel12()
    {

    }
    #region 氮气罐机关
    void ClickNitrogenCanister()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // The object must be a NitrogenCanister, and false from OnNCClick plays the can't-use
        // sound.
        NitrogenCanister nC = (NitrogenCanister)currItObj;
        bool isUse = nC.OnNCClick();
        if (isUse)
        {
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #endregion
    #region 关卡13

    void InitLevel13()
    {
    }
    #endregion
    #region 关卡14
    void InitLevel14()
    {
        // Saved flags hide an opened Stone2 and a collected chest.
        bool hasOpen = XmlOperation.LoadEasterEggData()[EasterEggName.Stone2] > 0;
        if (hasOpen)
        {
            GameObject go = GameObject.Find("Stone2");
            go.SetActive(false);
        }
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage14] > 0;
        if (haveTreasureBox)
        {
            GameObject TreasureBox = GameObject.Find("TreasureBox");
            TreasureBox.SetActive(false);
        }
        AddGuiActionOnLevelBegin();
    }
    #region 生命胶囊机关
    void ClickStone2()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // Same three-click pattern as ClickStone and reuses its bubble text, but opening saves the
        // Stone2 flag.
        itObjActionValueDict[currItObj.name]++;
        int count = (int)itObjActionValueDict[currItObj.name];
        Animator anim = currItObj.GetComponentInChildren<Animator>();
        switch (count)
        {
            case 1:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                }
                DisplayBubble(string.Format("Plot_Oth_{0}_{1}", EasterEggName.Stone, 0));
                StartCoroutine(SetInteractionInterval(currItObj, 0.25f));
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                break;
            case 2:
                if (anim != null)
                {
                    anim.SetTrigger("Shake");
                }
                StartCoroutine(SetInteractionInterval(currItObj, 0.25f));
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                break;
            case 3:
                if (anim != null)
                {
                    anim.SetTrigger("Open");
                }
                AudioController.Instance.SoundPlay(AudioName.Level3_Stone, currItObj.transform, false, true, 1, false, 1);
                MissionTipsIcon.Instance.SetValueImage((float)itObjActionValueDict[currItObj.name] / currItObj.TriggerValue);
                FindShopItemAtScene(ShopItemType.TheFrostFalls, currItObj.transform);
                XmlOperation.SaveEasterEggDataXML(EasterEggName.Stone2, 1);
                MonitorData.Instance.MonitorAction(MonitorDataEventType.FindShopItem, "TheFrostFalls");
                currItObj.Close();
                MissionTipsIcon.Instance.Close(0.5f);
                break;
        }
    }
    #endregion
    #endregion
    #region 关卡15
    void InitLevel15()
    {
        bool haveTreasureBox = XmlOperation.LoadAchievementData()[AchievementName.ChestStage15] > 0;
        if (haveTreasureBox)
        {
            GameObject TreasureBox = GameObject.Find("TreasureBox");
            Destroy(TreasureBox);
        }
        AddGuiActionOnLevelBegin();
    }
    #region 起重机关
    void ClickCraneControl()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // CraneControl.OnClick decides whether it is used, and false plays the can't-use sound.
        CraneControl crane = (CraneControl)currItObj;
        bool isUse = crane.OnClick();
        if (isUse)
        {
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #endregion
    #region 关卡19

    void InitLevel19()
    {
        AddGuiActionOnLevelBegin();
    }
    #region 暴虐图腾触发
    void ClickToViolentTem()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        // ViolentTotem.OnClick decides: success closes the mission tip and failure plays the
        // can't-use sound.
        ViolentTotem tem = (ViolentTotem)currItObj;
        bool isUse = tem.OnClick();
        if (isUse)
        {
            MissionTipsIcon.Instance.Close(0);
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
        }
    }
    #endregion
    #region lv20宝石港
    /// <summary>
    /// Variant of MetroCarComing: a round 1 departure is ignored, and departures start at once
    /// without the 3.5-second wait. Because the ignored departure does not raise carIndex, the
    /// round 2 arrival reuses the first car and moves it back to carV3A.
    /// </summary>
    void MetroCarComingForLv20(int round, bool enter)
    {
        if (round == 1 && !enter)
        {
            return;
        }
        float animationTime = 1f;
        if (carV3A == default(Vector3))
        {
            //初始预制体坐标;
            carV3A = new Vector3(10.38f, 0.85f, -35);
            carV3B = new Vector3(10.38f, 0.85f, 4f);
            carV3C = new Vector3(10.38f, 0.85f, 35f);
        }
        if (MetroCar1 == null)//上车音效坐标
        {
            MetroCar1 = GameObject.Find("SceneObj/MetroCar0");
            DoorLeft1 = MetroCar1.transform.Find("doorL").gameObject;
            DoorRight1 = MetroCar1.transform.Find("doorR").gameObject;
            MetroCar2 = GameObject.Find("SceneObj/MetroCar1");
            DoorLeft2 = MetroCar2.transform.Find("doorL").gameObject;
            DoorRight2 = MetroCar2.transform.Find("doorR").gameObject;
            DoorLeftPosition = DoorLeft1.transform.localPosition;
            DoorRightPosition = DoorRight1.transform.localPosition;
            CarVoicePoint = GameObject.Find("SceneObj/CarVoicePoint").transform;
        }

        if (enter)
        {
            if (carIndex % 2 == 0)
            {
                MetroCar1.transform.position = carV3A;
                AudioController.Instance.SoundPlay(AudioName.Level9_Car_Arrive, CarVoicePoint, false, true, 1, false, 1);
                MetroCar1.transform.DOLocalMove(carV3B, 3).OnComplete(delegate
                {
                    DoorLeft1.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                    {
                        DoorLeft1.transform.DOLocalMoveY(0.05f, animationTime * 0.5f);
                    });
                    DoorRight1.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                    {
                        DoorRight1.transform.DOLocalMoveY(0.42f, animationTime * 0.5f);
                    });
                });
            }
            else
            {
                MetroCar2.transform.position = carV3A;
                AudioController.Instance.SoundPlay(AudioName.Level9_Car_Arrive, CarVoicePoint, false, true, 1, false, 1);
                MetroCar2.transform.DOLocalMove(carV3B, 3).OnComplete(delegate
                {
                    DoorLeft2.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                    {
                        DoorLeft2.transform.DOLocalMoveY(0.05f, animationTime * 0.5f);
                    });
                    DoorRight2.transform.DOLocalMoveX(-0.05f, animationTime * 0.3f).OnComplete(delegate
                    {
                        DoorRight2.transform.DOLocalMoveY(0.42f, animationTime * 0.5f);
                    });
                });
            }
        }

        else
        {
            Sequence tween = DOTween.Sequence();
            if (carIndex++ % 2 == 0)
            {
                tween.AppendCallback(delegate
                {
                    AudioController.Instance.SoundPlay(AudioName.Level9_Car_Leave, CarVoicePoint, false, true, 1, false, 1);
                }).Append(DoorLeft1.transform.DOLocalMoveY(0.23842f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorLeft1.transform.DOLocalMove(DoorLeftPosition, animationTime * 0.3f);
                })).Join(DoorRight1.transform.DOLocalMoveY(0.2384236f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorRight1.transform.DOLocalMove(DoorRightPosition, animationTime * 0.3f);
                })).AppendInterval(animationTime).Append(MetroCar1.transform.DOLocalMove(carV3C, 3));
            }
            else
            {
                tween.AppendCallback(delegate
                {
                    AudioController.Instance.SoundPlay(AudioName.Level9_Car_Leave, CarVoicePoint, false, true, 1, false, 1);
                }).Append(DoorLeft2.transform.DOLocalMoveY(0.23842f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorLeft2.transform.DOLocalMove(DoorLeftPosition, animationTime * 0.3f);
                })).Join(DoorRight2.transform.DOLocalMoveY(0.2384236f, animationTime * 0.5f).OnComplete(delegate
                {
                    DoorRight2.transform.DOLocalMove(DoorRightPosition, animationTime * 0.3f);
                })).AppendInterval(animationTime).Append(MetroCar2.transform.DOLocalMove(carV3C, 3));
            }
        }
    }
    #endregion
    #region lv20虚拟走轨
    void MoveMap(int round)
    {
        // Round 1 and every round from RoundMaxCount on do nothing. Other rounds shift the map
        // center by (0, 0, -12) and hide the object named PathPlayerRound followed by the round
        // number, for example PathPlayerRound3.
        if (round == 1 || round >= LevelManager.instance.RoundMaxCount)
        {
            return;
        }
        cameraMove.MoveMapCenter(new Vector3(0, 0, -12));
        string pathname = "PathPlayerRound" + round;
        GameObject pathObj = GameObject.Find(pathname);
        pathObj.SetActive(false);
    }
    #endregion
    #region lv20能源石塔
    #region 塔基控制
    void ClickTowerBaseControler()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        TowerBaseControler tBC = (TowerBaseControler)currItObj;
        // TowerBaseControler handles the click itself; there is no can't-use sound.
        tBC.OnTBCClick();
    }
    #endregion
    #region 能源容器
    void ClickEnergyCreator()
    {
        if (currItObj == null || currItObj.interval)
        {
            return;
        }
        SamLookAt(currItObj.transform);
        EnergyCreator eC = (EnergyCreator)currItObj;
        // EnergyCreator handles the click itself.
        eC.OnECClick();
    }
    #endregion
    #endregion
    #endregion
    #region 说明关卡
    void InitLevel99()
    {
    }
    #endregion
    /// <summary>
    /// 关卡提示框Sprite字典初始化
    /// </summary>
    public void LevelTipsInit()
    {
        // Passes the call to LevelTipsPanel, which must have been set in Init.
        LevelTipsPanel.BeginResgistMsg();
    }

    #region 关于鲜血轨迹特效
    /// <summary>
    /// 画轨迹特效
    /// </summary>
    /// <param name="list"></param>
    /// <param name="callback"></param>
    public void DrawPathTrail(List<Vector3> list, Action callback = null)
    {
        // The list needs at least one point. The duration is total length divided by
        // trailMoveSpeed: (0,0,0) to (3,0,0) to (3,0,4) is 7 units, so 1.4 seconds at speed 5. The
        // trail then stays for 5 seconds before it is deactivated, which returns it to the pool,
        // and the callback runs.
        GameObject go = GetTrail();
        go.transform.position = list[0];                                                    //位置设置为起点
        float currPathLength = 0f;
        float duration = 0f;
        for (int i = 0; i < list.Count - 1; i++)
        {
            currPathLength += Vector3.Distance(list[i], list[i + 1]);                       //每一段添加距离
        }
        duration = currPathLength / trailMoveSpeed;                                         //总时间
        Sequence seq = DOTween.Sequence();                                                  //动画序列
        seq.Append(go.transform.DOPath(list.ToArray(), duration, PathType.Linear, PathMode.Full3D, 10).SetEase(Ease.Linear));     //动画路径
        seq.AppendInterval(5).AppendCallback(delegate
        {
            go.SetActive(false);
            if (callback != null)
            {
                callback();//动画完成回调
            }
        });
    }
    GameObject GetTrail()
    {
        // On first use the prefab is loaded and one inactive instance is created under
        // LevelManager. The first inactive instance is reused and activated; if none is free a new
        // one is created, so the pool only grows.
        if(TrailPrefab==null)
        {
            TrailPrefab = LevelManager.instance.GetPrefabInDict("Effects/Common/ta/effect_Route");
            TrailList = new List<GameObject>();
            GameObject prefab = Instantiate(TrailPrefab, LevelManager.instance.transform);
            prefab.SetActive(false);
            TrailList.Add(prefab);
        }
        GameObject trail = null;
        for (int i = 0, max = TrailList.Count; i < max; i++)
        {
            if (!TrailList[i].activeInHierarchy)
            {
                trail = TrailList[i];
                trail.SetActive(true);
                break;
            }
        }
        if (trail == null)
        {
            GameObject prefab = Instantiate(TrailPrefab, LevelManager.instance.transform);
            TrailList.Add(prefab);
            trail = prefab;
        }

        return trail;
    }
    #endregion
    #region 关于Qian复活、守卫特效
    IEnumerator StartResurrection()
    {
        // Qian is created from its prefab if missing and then shown. It appears at GetQianPosition
        // and looks at Sam, fades in while moving to a point one unit from Sam on the spawn side,
        // and casts its skill. It then fades out while moving back, and is hidden.
        float animationTime = 1f;
        if (Qian == null)
        {
            Qian = Instantiate(GetPrefab("Prefabs/Enemy/QIAN"));
            qianAnimator = Qian.GetComponent<Animator>();
            qianRenderer = Qian.GetComponentInChildren<Renderer>();
        }
        if (qianSkillEffect == null)
        {
            qianSkillEffect = Qian.transform.Find("SkillEffect").gameObject;
        }
        if (!Qian.activeInHierarchy)
        {
            Qian.SetActive(true);
        }
        Vector3 position = GetQianPosition();   //出现坐标
        // One unit from Sam toward the spawn point: with Sam at (0,0,0) and the spawn at (0,0,3),
        // this is (0,0,1).
        Vector3 position0 = Sam.transform.position - Vector3.Normalize(Sam.transform.position - position);//防御位置
        if (oriValue == default(Color))
        {
            oriValue = qianRenderer.material.color;
            valueB = new Color(oriValue.r, oriValue.g, oriValue.b, 0);
        }
        Qian.transform.position = position;
        Qian.transform.LookAt(Sam.transform);
        qianRenderer.material.color = valueB;
        qianRenderer.material.DOColor(oriValue, animationTime * 1.5f);
        // The duration argument also sets animationTime to 1.5. The fade-in used 1.5 seconds, but
        // the waits and fades after this line last 1.5 x 1.5 = 2.25 seconds.
        Qian.transform.DOMove(position0, animationTime = 1.5f);
        yield return Yielders.GetWaitForSeconds(animationTime * 1.5f);                                          //移动并改变透明度
        // Sam's shield child is hidden when the skill starts.
        GameObject go = Sam.transform.Find("shield").gameObject;
        go.SetActive(false);
        qianAnimator.SetBool("Skill", true);
        qianSkillEffect.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.Resurgence_QianEffect, Qian.transform, false, true, 0, true);        //使用技能动画
        yield return Yielders.GetWaitForSeconds(animationTime * 1.5f);
        qianAnimator.SetBool("Skill", false);
        qianRenderer.material.DOColor(valueB, animationTime * 1.5f);
        Qian.transform.DOMove(position, animationTime * 1.5f).OnComplete(
            delegate
            {
                Qian.SetActive(false);
            });
        // SamResurrection is sent as the fade-out starts, not when Qian is hidden.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.SamResurrection);                                            //回复萨姆技能                  
    }

    /// <summary>
    /// Looks for the Path layer at 3, then 2, then 1 unit from Sam, trying +Z, -Z, +X and -X at
    /// each distance with a downward ray 1 unit long from Sam's height. The first hit wins; with no
    /// hit, Qian appears 2 units along +X.
    /// </summary>
    public Vector3 GetQianPosition()
    {
        LayerMask layerMask = LayerMask.GetMask(new string[] { "Path" });   //钱出现位置Layer
        int i = 3;
        RaycastHit hit;
        Vector3 v3;
        Ray r = new Ray();
        r.direction = -Vector3.up;
        for (; i > 0; i--)
        {
            v3 = new Vector3(Sam.transform.position.x, Sam.transform.position.y, Sam.transform.position.z + i);
            r.origin = v3;
            if (Physics.Raycast(r, out hit, 1, layerMask))
            {
                return hit.point;
            }
            v3 = new Vector3(Sam.transform.position.x, Sam.transform.position.y, Sam.transform.position.z - i);
            r.origin = v3;
            if (Physics.Raycast(r, out hit, 1, layerMask))
            {
                return hit.point;
            }
            v3 = new Vector3(Sam.transform.position.x + i, Sam.transform.position.y, Sam.transform.position.z);
            r.origin = v3;
            if (Physics.Raycast(r, out hit, 1, layerMask))
            {
                return hit.point;
            }
            v3 = new Vector3(Sam.transform.position.x - i, Sam.transform.position.y, Sam.transform.position.z);
            r.origin = v3;
            if (Physics.Raycast(r, out hit, 1, layerMask))
            {
                return hit.point;
            }
        }
        return new Vector3(Sam.transform.position.x + 2, Sam.transform.position.y, Sam.transform.position.z);
    }
    #endregion
    #region 关于红色遮罩屏幕特效
    /// <summary>
    /// 受击
    /// </summary>
    public void BeHit()
    {
        // Built once: a fade to full over 0.75 seconds with an overshoot ease, then back to clear
        // over 0.5 seconds, 1.25 seconds in scaled time. Hits while it plays are ignored instead
        // of restarting it.
        if (redMask == null)
        {
            redMask = canvas.transform.Find("RedMask").GetComponent<Image>();
            redMaskTweener = DOTween.Sequence().SetAutoKill(false).Pause();
            redMaskTweener.Append(redMask.DOFade(1, 0.75f).SetEase(Ease.OutBack)).Append(redMask.DOFade(0, 0.5f).SetEase(Ease.Linear));
        }
        if (redMaskTweener.IsPlaying())
        {
            return;
        }
        redMaskTweener.Restart();
    }
    #endregion

    #region 地图中剧情调用
    /// <summary>
    /// 对话框继续剧情播放
    /// </summary>
    /// <param name="level"></param>
    /// <param name="section"></param>
    /// <param name="allowUI"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public bool NextTalkWindow(int level = -1, int section = -1, bool allowUI = false, Action action = null)
    {
        // Shows one Plot_Sec line per call, and -1 in level or section resumes the saved dialogue.
        // Lines load only when contentList is null, so a new dialogue starts only after the
        // previous one runs out. Returns true while a line is shown; once lines run out it clears
        // the list, hides the window and runs the finish callback once.
        if (level == -1 || section == -1)
        {
            level = currLevel;
            section = currSection;
            allowUI = currAllowUI;
        }
        if (action != null)
        {
            OnTalkFinishCB = action;
        }
        if (contentList == null)
        {
            GetTalkContet(level, section);
        }
        if (contentList.Count > 0)
        {
            string tmp = contentList[0];
            // "Speaker:Text" splits into two parts, shown as name and text; a line with no colon
            // is shown under the name "Not".
            string[] array = tmp.Split(':');
            DisplayWindow(array, allowUI);
            contentList.RemoveAt(0);
            currLevel = level;
            currSection = section;
            currAllowUI = allowUI;
            // Null marks section mode, so a click continues through this overload.
            currType = StoryType.Null;
            waitForTalkWindow = true;
            return true;
        }
        contentList = null;
        waitForTalkWindow = false;
        UnDisplayWindow();
        if (OnTalkFinishCB != null)
        {
            OnTalkFinishCB();
            OnTalkFinishCB = null;
        }
        return false;
    }

    /// <summary>
    /// 获取对话
    /// </summary>
    /// <param name="level"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    public bool NextTalkWindow(int level = -1, StoryType type = StoryType.Null,bool allowUI = false, Action action = null)
    {
        // Story variant keyed by StoryType; level -1 or StoryType.Null resumes the saved story.
        // Integer arguments select the other overload, so callers must pass a StoryType value to
        // reach this one.
        if (level == -1 || type==StoryType.Null)
        {
            level = currLevel;
            type=currType;
            allowUI = currAllowUI;
        }
        if (action != null)
        {
            OnTalkFinishCB = action;
        }
        if (contentList == null)
        {
            GetTalkContet(level, type);
        }
        if (contentList.Count > 0)
        {
            string tmp = contentList[0];
            string[] array = tmp.Split(':');
            DisplayWindow(array, allowUI);
            contentList.RemoveAt(0);
            currLevel = level;
            // Section is reset to 0 because story lines are keyed by type, not by section.
            currSection = 0;
            currType = type;
            currAllowUI = allowUI;
            waitForTalkWindow = true;
            return true;
        }
        contentList = null;
        waitForTalkWindow = false;
        UnDisplayWindow();
        if (OnTalkFinishCB != null)
        {
            OnTalkFinishCB();
            OnTalkFinishCB = null;
        }
        return false;
    }

    /// <summary>
    /// Guide variant using Plot_Guide keys. It always allows the game UI and marks the type as
    /// Guidance, and unlike the other two it has no -1 fallback to the saved level.
    /// </summary>
    public bool NextTalkWindowForGuidance(int level = -1, int section = -1, Action action = null)
    {
        if (action != null)
        {
            OnTalkFinishCB = action;
        }
        if (contentList == null)
        {
            GetTalkContetForGuidance(level, section);
        }
        if (contentList.Count > 0)
        {
            string tmp = contentList[0];
            string[] array = tmp.Split(':');
            DisplayWindow(array, true);
            contentList.RemoveAt(0);
            currLevel = level;
            currSection = 0;
            currType = StoryType.Guidance;
            currAllowUI = true;
            waitForTalkWindow = true;
            return true;
        }
        contentList = null;
        waitForTalkWindow = false;
        UnDisplayWindow();
        if (OnTalkFinishCB != null)
        {
            OnTalkFinishCB();
            OnTalkFinishCB = null;
        }
        return false;
    }

    /// <summary>
    /// 展示选择框
    /// </summary>
    /// <param name="strList"></param>
    public void DisplayChoiceWindow(int count, params string[] strList)
    {
        // Hides the game windows and the enemy tips and creates the choice window on first use.
        // choiceIndex is reset to -1 before the window is filled, so GetYieldWithChoiceWindow
        // waits until GetChoice receives an answer.
        if (GameUIBuildWindow != null)
        {
            GameUIBuildWindow.SetActive(false);
        }
        if(GameUITitle!=null)
        {
            GameUITitle.SetActive(false);
        }
        if (GameUISkillWindow != null)
        {
            GameUISkillWindow.SetActive(false);
        }
        if (GameUIShopItemWindow != null)
        {
            GameUIShopItemWindow.SetActive(false);
        }
        if (enemyTipsPanel != null)
        {
            enemyTipsPanel.SetActive(false);
        }
        if (choiceWindow == null)
        {
            InitChoiceWindow();
        }
        choiceIndex = -1;
        choiceWindow.SetContent(count, this, strList);
    }
    /// <summary>
    /// 点击后的回调
    /// </summary>
    /// <param name="index"></param>
    public void GetChoice(int index)
    {
        // Any value other than -1 ends GetYieldWithChoiceWindow.
        choiceIndex = index;
    }

    #endregion

    #region Tools
    /// <summary>
    /// 获取对话内容
    /// </summary>
    /// <param name="level"></param>
    /// <param name="section"></param>
    void GetTalkContet(int level, int section)
    {
        int i = 0;
        contentList = new List<string>();
        string key = string.Format("Plot_Sec_{0}_{1}_{2}", level, section, i);
        while (LTLocalization.HaveText(key))
        {
            contentList.Add(LTLocalization.GetText(key, true));
            key = string.Format("Plot_Sec_{0}_{1}_{2}", level, section, ++i);
        }

    }
    /// <summary>
    /// Same loop over Plot_Tri keys built from the level and the StoryType name.
    /// </summary>
    void GetTalkContet(int level, StoryType type)
    {
        int i = 0;
        contentList = new List<string>();
        string key = string.Format("Plot_Tri_{0}_{1}_{2}", level, type.ToString(), i);
        while (LTLocalization.HaveText(key))
        {
            contentList.Add(LTLocalization.GetText(key, true));
            key = string.Format("Plot_Tri_{0}_{1}_{2}", level, type.ToString(), ++i);
        }
    }
    /// <summary>
    /// Same loop over Plot_Guide keys.
    /// </summary>
    void GetTalkContetForGuidance(int level, int section)
    {
        int i = 0;
        contentList = new List<string>();
        string key = string.Format("Plot_Guide_{0}_{1}_{2}", level, section, i);
        while (LTLocalization.HaveText(key))
        {
            contentList.Add(LTLocalization.GetText(key, true));
            key = string.Format("Plot_Guide_{0}_{1}_{2}", level, section, ++i);
        }
    }
    /// <summary>
    /// 展示
    /// </summary>
    /// <param name="array"></param>
    /// <param name="allowUI"></param>
    void DisplayWindow(string[] array, bool allowUI = false)
    {
        // In the WorldMap scene no game windows are touched. Elsewhere, unless allowUI is set, the
        // four game windows and the enemy info window are hidden; the enemy info window is looked
        // up under the canvas when first needed. The talk window gets CompleteNow as its click
        // handler.
        if (SceneManager.GetActiveScene().name == "WorldMap")
        { }
        else
        {
            if (!allowUI)
            {
                if (GameUIBuildWindow != null)
                {
                    GameUIBuildWindow.SetActive(false);
                }
                if (GameUITitle != null)
                {
                    GameUITitle.SetActive(false);
                }
                if (GameUIShopItemWindow != null)
                {
                    GameUIShopItemWindow.SetActive(false);
                }
                if (GameUISkillWindow != null)
                {
                    GameUISkillWindow.SetActive(false);
                }
                if (enemyTipsPanel == null)
                {
                    Transform canvasChildTr = canvas.transform.Find("EnemyInfoWindow");
                    if (canvasChildTr != null)
                    {
                        enemyTipsPanel = canvasChildTr.GetComponent<FirstEnemyTipsWindow>();
                    }
                }
                if (enemyTipsPanel != null)
                {
                    enemyTipsPanel.SetActive(false);
                }
            }
        }
        talkWindow.gameObject.SetActive(true);
        talkWindow.transform.SetAsLastSibling();
        if (array.Length == 2)
        {
            talkWindow.SetContent(array[0], array[1], CompleteNow);
        }
        else
        {
            talkWindow.SetContent("Not", array[0], CompleteNow);
        }
    }
    /// <summary>
    /// 取消展示
    /// </summary>
    void UnDisplayWindow()
    {
        // Outside the world map the four game windows are shown again even if allowUI kept them
        // visible; the enemy info window is not restored here.
        if (SceneManager.GetActiveScene().name == "WorldMap")
        { }
        else
        {
            GameUIBuildWindow.SetActive(true);
            GameUITitle.SetActive(true);
            GameUISkillWindow.SetActive(true);
            GameUIShopItemWindow.SetActive(true);
        }
        talkWindow.gameObject.SetActive(false);
    }
    /// <summary>
    /// 初始化对话框
    /// </summary>
    void InitTalkWindow()
    {
        // The talk window is loaded from Resources, parented to the canvas's parent instead of the
        // canvas itself, and kept hidden until a line is shown.
        talkWindow = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Game/TalkWindow"), canvas.transform.parent, false).GetComponent<TalkWindow>();
        talkWindow.gameObject.SetActive(false);
    }
    /// <summary>
    /// 初始化选择窗口
    /// </summary>
    void InitChoiceWindow()
    {
        // Screens with an aspect ratio of 1.8 or more get a 0.95 scale. 2340 by 1080 is about 2.17
        // and is scaled; 1920 by 1080 is about 1.78 and is not.
        int sW = Screen.width;
        int sH = Screen.height;
        choiceWindow = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Game/ChoiceWindow").GetComponent<ChoiceWindow>(), Vector3.zero, Quaternion.identity, canvas.transform);
        if ((float)sW / sH >= 1.8f)
        {
            choiceWindow.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }
        else
        {
            choiceWindow.transform.localScale = Vector3.one;
        }
        choiceWindow.transform.localPosition = Vector3.zero;
        choiceWindow.name = choiceWindow.name.Replace("(Clone)", string.Empty);
    }
    #endregion


    /// <summary>
    /// 对话框完成回调
    /// </summary>
    /// <param name="eventData"></param>
    void OnTalkWindowClick(PointerEventData eventData)
    {
        // Runs on the click after a line has finished. It plays the click sound, re-arms
        // CompleteNow for the next line and advances with the NextTalkWindow variant that matches
        // currType.
        AudioController.Instance.SoundPlay(AudioName.TalkWindow_Click, transform, false, true);
        InputManager.Instance.AddUINormalAction(InputType.Fire1Down, talkWindow.gameObject, CompleteNow);
        if (currType == StoryType.Null)
        {
            NextTalkWindow(currLevel, currSection, currAllowUI);
        }
        else if (currType == StoryType.Guidance)
        {
            NextTalkWindowForGuidance(currLevel, currSection, null);
        }
        else
        {
            NextTalkWindow(currLevel, currType,currAllowUI);
        }
    }
    /// <summary>
    /// First stage of a two-click step: this click finishes the current line, then the handler is
    /// swapped for OnTalkWindowClick so the next click advances.
    /// </summary>
    void CompleteNow(PointerEventData eventData)
    {
        talkWindow.DoComplete();
        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Down, talkWindow.gameObject);
        InputManager.Instance.AddUINormalAction(InputType.Fire1Down, talkWindow.gameObject, OnTalkWindowClick);
    }

    #region 气泡对话
    void InitBubble()
    {
        // Sam's bubble comes from Resources, sits under the canvas's BloodParent and follows Sam.
        bubble = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Other/SpeechBubble")).GetComponent<SpeechBubble>();
        bubble.transform.SetParent(canvas.transform.Find("BloodParent"));
        bubble.transform.localScale = Vector3.one;
        bubble.SetTarget(Sam.transform, false);
    }
    /// <summary>
    /// A bubble for another target comes from LevelManager's dictionary and is created anew on each
    /// call; otherBubble keeps only the latest.
    /// </summary>
    void InitBubble(Transform target)
    {
        otherBubble = Instantiate(LevelManager.instance.GetPrefabInDict("Prefabs/UI/Other/SpeechBubble")).GetComponent<SpeechBubble>();
        otherBubble.transform.SetParent(canvas.transform.Find("BloodParent"));
        otherBubble.transform.localScale = Vector3.one;
        otherBubble.SetTarget(target, true);

    }
    /// <summary>
    /// 添加特定气泡
    /// </summary>
    /// <param name="key"></param>
    /// <param name="target"></param>
    public void DisplayBubble(string key, Transform target = null, int offectX = 1, int offectY = 1)
    {
        // Without a target, the shared Sam bubble is reused with no offset. With a target, a new
        // bubble is made and given the offsets, 1 and 1 by default.
        if (target == null)
        {
            if (bubble == null)
            {
                InitBubble();
            }
            bubble.Display(key, 0, 0);
        }
        else
        {
            InitBubble(target);
            otherBubble.Display(key, offectX, offectY);
        }
    }
    #endregion
    void SamLookAt(Transform tr)
    {
        // Y is flattened to Sam's height so Sam only turns around the vertical axis.
        Vector3 p = tr.position;
        p.y = Sam.transform.position.y;
        Sam.transform.LookAt(p);
    }
    void SamLookAt(Vector3 point)
    {
        point.y = Sam.transform.position.y;
        Sam.transform.LookAt(point);
    }

    /// <summary>
    /// 生成敌人预制并设置
    /// </summary>
    /// <param name="config"></param>
    /// <param name="position"></param>
    /// <param name="dir"></param>
    /// <param name="isFight"></param>
    /// <returns></returns>
    GameObject SpecialEnemy(EnemyConfig config, Vector3 position, Quaternion dir, bool isFight)
    {
        // Builds an enemy from a config. The prefab path comes from the enemy id, LevelManager's
        // dictionary is tried before Resources, and the prefab's scale is multiplied by
        // config.Scale. Stats are copied into EnemyControl and Combat, and a scale of 1.4 or more
        // marks an elite, so 1.5 is elite and 1.2 is not.
        int instanceId = config.instanceId;
        int enemyId = config.Id;
        int maxHealth = config.hp;
        int atk = config.attack;
        float moveSpeed = config.moveSpeed;
        int energyGet = config.energyGet;
        float goldRate = config.goldGetChance;
        int goldValue = config.goldGetValue;
        int expValue = config.expGet;
        int scoreGet = config.scoreGet;
        int chargeValue = config.chargeGet;
        float scale = (float)config.Scale;
        int escape = (int)config.Escape;

        string prefabPath = string.Empty;
        prefabPath = "Prefabs/Enemy/" + LevelManager.GetNameWithId(enemyId, prefabPath);
        #region 敌人参数
        GameObject enemyPrefab = LevelManager.instance.GetPrefabInDict(prefabPath, null);
        if (enemyPrefab == null)
        {
            enemyPrefab = Resources.Load<GameObject>(prefabPath);
        }
        // Spawned with identity rotation and then given the requested local rotation.
        GameObject go = Instantiate(enemyPrefab, position, Quaternion.identity);
        go.name = go.name.Replace("(Clone)", string.Empty);
        go.transform.localRotation = dir;
        go.transform.localScale *= scale;
        EnemyControl ec = go.GetComponent<EnemyControl>();
        ec.path = new List<Vector3> { Vector3.zero, Vector3.one };
        ec.escapeValue = escape;
        ec.energyGet = energyGet;
        ec.goldGetChance = goldRate;
        ec.goldGetValue = goldValue;
        ec.expGetValue = expValue;
        ec.scoreGetValue = scoreGet;
        ec.chargeGetValue = chargeValue;
        ec.EcInstanceId = instanceId;
        ec.IsFightLevel = isFight;
        Combat combat = go.GetComponent<Combat>();
        combat.SetHealth(maxHealth, maxHealth);
        combat.SetDistance(scale);
        combat.moveSpeed = moveSpeed;
        combat.AttackMax = atk;
        if (scale >= 1.4f)
        {
            combat.IsElite = true;
        }
        #endregion

        return go;
    }
    bool AddInteractionToDict(Dictionary<GameObject, InteractionObj> dict, string path)
    {
        // Returns false when the object is not found or has no InteractionObj; an object already
        // in the dictionary makes Add throw.
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            return false;
        }
        InteractionObj it = go.GetComponent<InteractionObj>();
        if (it == null)
        {
            return false;
        }
        dict.Add(go, it);
        return true;
    }
    /// <summary>
    /// Same as AddInteractionToDict, but searches by path under the given parent.
    /// </summary>
    bool AddInteractionInDict(Dictionary<GameObject, InteractionObj> dict, string path, Transform parent)
    {
        GameObject go = parent.Find(path).gameObject;
        if (go == null)
        {
            return false;
        }
        InteractionObj it = go.GetComponent<InteractionObj>();
        if (it == null)
        {
            return false;
        }
        dict.Add(go, it);
        return true;
    }
    int GetTargetNameType(string targetName)
    {
        // Sorts build or item names into categories 0 to 4; for example, "IceGun" gives 3 and
        // "Portal" gives 1. Unknown names give 0, the same as the first group.
        int result = 0;
        switch (targetName)
        {
            case ("AlphaLaserGun"):
            case ("BetaLaserGun"):
            case ("Concrete"):
            case ("FreezeLaser"):
            case ("GhostRadar"):
            case ("HeavyLaser"):
            case ("Highshot"):
            case ("HugeLaser"):
            case ("MagicLaserGun"):
            case ("PingpongShooter"):
            case ("ProLaserGun"):
            case ("SuperLaserGun"):
            case ("SuperMotorfan"):
            case ("VirusShooter"):
                {
                    result = 0;
                    break;
                }
            case ("ScarecrowII"):
            case ("Caltrops"):
            case ("CorpseFlower"):
            case ("FireHot"):
            case ("Jack"):
            case ("Perfume"):
            case ("Portal"):
            case ("ScarecrowI"):
            case ("Teddy"):
                {
                    result = 1;
                    break;
                }
            case ("EnergyMachineI"):
            case ("EnergyMachineII"):
                {
                    result = 2;
                    break;
                }
            case ("FireGun"):
            case ("IceGun"):
            case ("NormalGun"):
            case ("WindGun"):
            case ("ThunderGun"):
                {
                    result = 3;
                    break;
                }
            case ("GreenBean"):
            case ("TheSandsOfTime"):
            case ("PowerfulBean"):
            case ("BashTime"):
            case ("TheFrostFalls"):
            case ("DoubleRevenue"):
                {
                    result = 4;
                    break;
                }
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// 场景中捡到的东西
    /// </summary>
    /// <param name="type"></param>
    /// <param name="targetTr"></param>
    void FindShopItemAtScene(ShopItemType type, Transform targetTr)
    {
        // Needs the shop window instance and an entry for the type in its scrDict. It adds one to
        // the in-game count and to the saved count, writes the file, then shows a pickup popup
        // that follows the target.
        global::GameUIShopItemWindow.instance.scrDict[type].AddCountFormFindAtScene(type, 1);
        XmlOperation.SaveChangeShopItemValue(type, 1);
        XmlOperation.WriteXmlFile();
        GameObject pre = Resources.Load<GameObject>("Prefabs/UI/Other/ShopItemShow");
        GameObject go = Instantiate(pre, canvas.transform, false);
        FindShopItemShow script = go.GetComponent<FindShopItemShow>();
        script.SetTarget(targetTr, false);
        script.DisplauShopitem(type);
    }
    void FindShopItemAtScene(Transform targetTr)
    {
        // Adds MonitorData's treasure-box gold to the saved hero gold, writes the file and shows
        // the popup with no item type.
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.TreasureBoxGold);
        XmlOperation.WriteXmlFile();
        GameObject pre = Resources.Load<GameObject>("Prefabs/UI/Other/ShopItemShow");
        GameObject go = Instantiate(pre, canvas.transform, false);
        FindShopItemShow script = go.GetComponent<FindShopItemShow>();
        script.SetTarget(targetTr, false);
        script.DisplauShopitem();
    }
    /// <summary>
    /// 炸毁建筑
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    IEnumerator BombBuild(Transform target, int type, GameObject smoke)
    {
        // The smoke is parented to the target, so destroying the target after 2.5 scaled seconds
        // removes both.
        GameObject bomb = Instantiate(smoke, target.transform);
        ScriptHelper.LocalReset(bomb.transform, null, true);
        yield return Yielders.GetWaitForSeconds(2.5f);
        Destroy(target.gameObject);
    }
    /// <summary>
    /// 移动到指定位置
    /// </summary>
    /// <param name="tr"></param>
    /// <param name="anim"></param>
    /// <param name="po"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    IEnumerator YieldMoveToPosition(Transform tr, Animator anim, Vector3 po, float speed = 3.5f, bool haveNext = false)
    {
        // The duration is distance divided by speed: 7 units at the default 3.5 takes 2 seconds,
        // linear and in unscaled time. haveNext keeps the Move animation on for a chained move.
        anim.SetBool("Move", true);
        float distance = Vector3.Distance(tr.transform.position, po);
        float time = distance / speed;
        Tweener tween = tr.transform.DOMove(po, time).SetUpdate(true).SetEase(Ease.Linear);
        yield return tween.WaitForCompletion();
        if (!haveNext)
        {
            anim.SetBool("Move", false);
        }
    }
    IEnumerator Wait(float time, Action acntion)
    {
        // Waits in scaled seconds, so a pause delays the action; the action must not be null.
        yield return Yielders.GetWaitForSeconds(time);
        acntion();
    }
    /// <summary>
    /// Pauses time under this instance's id and stops the camera helper and all sounds. It can also
    /// reset Sam's path and move animation. It hides the build, shop, enemy tips and skill windows,
    /// plus the title unless titleAllow is set. samDontPause and qianDontPause switch those
    /// animators to unscaled time so they keep playing.
    /// </summary>
    void PauseGame(bool samDontPause, bool qianDontPause, bool controlButton = false, bool agentReset = true, bool titleAllow = false)
    {
        if (agentReset)
        {
            agent.ResetPath();
            animator.SetBool("Move", false);
        }
        TimeScaler.Instance.PauseGame(this.GetInstanceID());
        cameraMove.DelayPause();
        AudioController.Instance.SoundAllPause();
        if (samDontPause)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        if (qianDontPause && qianAnimator != null)
        {
            qianAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        if (GameUIBuildWindow != null)
        {
            GameUIBuildWindow.SetActive(false);
        }
        if (GameUIShopItemWindow != null)
        {
            GameUIShopItemWindow.SetActive(false);
        }
        if (!titleAllow)
        {
            if (GameUITitle != null)
            {
                GameUITitle.SetActive(false);
            }
        }
        if (enemyTipsPanel != null)
        {
            enemyTipsPanel.SetActive(false);
        }
        if (GameUISkillWindow != null)
        {
            GameUISkillWindow.SetActive(false);
        }
    }
    /// <summary>
    /// Undoes PauseGame under the same id. It returns both animators to scaled time and shows each
    /// of the five windows that exists, whatever PauseGame hid.
    /// </summary>
    void ResumeGame()
    {
        TimeScaler.Instance.ResumeGame(this.GetInstanceID());
        cameraMove.Resume();
        AudioController.Instance.SoundAllResume();
        animator.updateMode = AnimatorUpdateMode.Normal;
        if (qianAnimator != null)
        {
            qianAnimator.updateMode = AnimatorUpdateMode.Normal;
        }
        if (GameUIBuildWindow != null)
        {
            GameUIBuildWindow.SetActive(true);
        }
        if (GameUIShopItemWindow != null)
        {
            GameUIShopItemWindow.SetActive(true);
        }
        if (GameUITitle != null)
        {
            GameUITitle.SetActive(true);
        }
        if (enemyTipsPanel != null)
        {
            enemyTipsPanel.SetActive(true);
        }
        if (GameUISkillWindow != null)
        {
            GameUISkillWindow.SetActive(true);
        }
    }
    /// <summary>
    /// 设置交互物体间隔时间
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="coolDown"></param>
    /// <param name="unScale"></param>
    /// <returns></returns>
    IEnumerator SetInteractionInterval(InteractionObj obj, float coolDown, bool unScale = false)
    {
        // Marks the object busy for coolDown seconds so the handler guards skip clicks. It uses
        // scaled time by default, so the cooldown freezes while paused; unScale switches to real
        // time.
        if (obj != null)
        {
            obj.interval = true;
            if (!unScale)
            {
                yield return Yielders.GetWaitForSeconds(coolDown);
            }
            else
            {
                yield return GetYieldTimeWithoutTimeScale(coolDown);
            }
            obj.interval = false;
        }
    }

    /// <summary>
    /// 获取当前能量
    /// </summary>
    void GetEnegry()
    {
        // Grants MonitorData's scene energy amount: it plays the sound, shows the number and adds
        // the energy through LevelManager.
        AudioController.Instance.SoundPlay(AudioName.GetEnegry, Sam.transform, false, true, 1, false, 1);
        int sceneGet = MonitorData.Instance.SceneGetEnergy;
        samCon.DisplayEnergy(sceneGet);
        LevelManager.instance.AddEnergy(sceneGet);
    }


    /// <summary>
    /// 设置萨姆射击效果
    /// </summary>
    /// <param name="targetPosition"></param>
    void SetWeaponEffect(Vector3 targetPosition)
    {
        // Stretches the fire effect along Z by distance divided by 5 and shifts its two children
        // by 1 minus that factor. At distance 5 the scale is 1 and the offset 0; at 10 the scale
        // is 2 and the children sit at local Z 1.
        Transform tr = GameObject.Find("SAM/NormalFirePosition").transform;
        GameObject go = tr.GetChild(0).gameObject;
        Transform AttackEffect = go.transform.Find("AttackEffect");
        Transform HitEffect = go.transform.Find("HitEffect");
        go.SetActive(true);
        float distance = Vector3.Distance(tr.transform.position, targetPosition);
        float distanceScale = distance / 5;
        go.transform.localScale = new Vector3(1, 1, distanceScale);
        float playA = 1 - distanceScale;
        Vector3 v3 = new Vector3(0, 0, -playA);
        AttackEffect.transform.localPosition = v3;
        HitEffect.transform.localPosition = v3;
    }
    #region 宝箱机关
    public void ClickTreasureBox(GameObject box, int level)
    {
        #region 点击一次成就数据
        // level is the zero-based index, so level 4 records ChestStage5; a key that is not an
        // AchievementName member makes Enum.Parse throw.
        string key = "ChestStage" + (level + 1);
        AchievementName achiName = (AchievementName)Enum.Parse(typeof(AchievementName), key);
        XmlOperation.SaveAchievementDataXML(achiName, 1);
        #endregion
        Collider col = box.GetComponent<Collider>();
        // The collider is destroyed so the chest cannot be clicked again.
        Destroy(col);
        TreasureBox tb = box.GetComponent<TreasureBox>();
        tb.Play();
        MonitorData.Instance.MonitorAction(MonitorDataEventType.GetTreasureBox);
        MonitorData.Instance.MonitorAction(MonitorDataEventType.GetTreasureBoxOnMission);
    }
    #endregion
    #region 摄像机回调
    /// <summary>
    /// 捡起物件镜头和动画返回
    /// </summary>
    public void ReturnCam(bool resetAnimator = true)
    {
        // Moves the camera back to the helper's position and the saved rotation over 1 second in
        // unscaled time. With resetAnimator set, the animators return to scaled time.
        Sequence tween = DOTween.Sequence().SetUpdate(true);
        Vector3 v3 = cameraMove.GetPosition();
        tween.Append(cam.transform.DOLocalMove(v3, 1)).Join(cam.transform.DOLocalRotate(camOriRotation, 1));
        if (resetAnimator)
        {
            animator.updateMode = AnimatorUpdateMode.Normal;
            if (qianAnimator != null)
            {
                qianAnimator.updateMode = AnimatorUpdateMode.Normal;
            }
        }
    }
    #endregion

    #region 自定义Yield返回
    /// <summary>
    /// 不受TimeScale影响的WaitForSeconds
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator GetYieldTimeWithoutTimeScale(float time)
    {
        // Adds unscaled frame time until the requested span has passed, so it keeps counting while
        // time is paused; 0.5 seconds at 60 frames per second takes about 30 frames.
        float startTime = Time.realtimeSinceStartup;
        float targetTime = startTime + time;
        while (startTime < targetTime)
        {
            startTime += Time.unscaledDeltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// 等待对话框完成
    /// </summary>
    /// <returns></returns>
    IEnumerator GetYieldWithTalkWindowClick()
    {
        // Must follow a NextTalkWindow call, because it waits only while waitForTalkWindow is
        // true. CompleteNow is registered for presses on the talk window and removed once the
        // dialogue runs out.
        InputManager.Instance.AddUINormalAction(InputType.Fire1Down, talkWindow.gameObject, CompleteNow);
        while (waitForTalkWindow)
        {
            yield return null;
        }
        InputManager.Instance.RemoveUINormalAction(InputType.Fire1Down, talkWindow.gameObject);
        InputManager.Instance.AddPriorityAction(InputType.Fire1Up, delegate
        {
        });//防止回调It
    }
    /// <summary>
    /// 等待选择窗口返回
    /// </summary>
    /// <returns></returns>
    IEnumerator GetYieldWithChoiceWindow()
    {
        // Checks once per frame until GetChoice sets an answer.
        while (choiceIndex == -1)
        {
            yield return null;
        }
    }
    /// <summary>
    /// 等待点击引导标志
    /// </summary>
    /// <returns></returns>
    IEnumerator GetYieldWithNeedClickGuidanceObj()
    {
        // Waits until clickGuidanceObj becomes true, then consumes it by resetting it to false.
        while (true)
        {
            if (!clickGuidanceObj)
            {
                yield return null;
            }
            else
            {
                clickGuidanceObj = false;
                break;
            }
        }
    }
    #endregion

    #region 各种回调,UI点击回调等
    /// <summary>
    /// 对话窗口点击回调
    /// </summary>
    /// <param name="paramList"></param>
    void OnTalkWindowClick(object[] paramList)
    {
        // Advance driven by the TalkWindowClick message, with no click sound or handler swap.
        // StoryType.Null continues by section; any other type, Guidance included, continues
        // through the StoryType overload.
        if (currType == StoryType.Null)
        {
            NextTalkWindow(currLevel, currSection);
        }
        else
        {
            NextTalkWindow(currLevel, currType);
        }
    }
    void ReceiveMsg()
    {
        // Registers the dialogue-advance and boss-warning messages, plus RuneTrigger when the
        // current level index is 7, the rune level.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.TalkWindowClick, OnTalkWindowClick);//剧情对话框下一条
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BossCommingTips, OnBossComming);//Boss来袭
        if (LevelManager.instance != null && LevelManager.instance.CurrLevel == 7)
        {
            QMsgDispatcher.RegisterGlobalMsg(this, MsgName.RuneTrigger, OnTriggerRune);
        }
    }
    void UnReceiveMsg()
    {
        // Mirrors ReceiveMsg, with the same level index 7 check for RuneTrigger.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.TalkWindowClick);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossCommingTips);
        if (LevelManager.instance != null && LevelManager.instance.CurrLevel == 7)
        {
            QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.RuneTrigger);
        }
        if (LevelManager.instance != null && LevelManager.instance.CurrLevel == 11)
        {
            QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossBeKill);
        }
    }

    #region Boss来袭特殊接口


    /// <summary>
    /// Boss来袭
    /// </summary>
    /// <param name="paramList"></param>
    void OnBossComming(object[] paramList)
    {
        // The payload is the boss object, the level index and section of its dialogue, and a
        // finished flag. Endless mode counts as finished, so a 2-second wait replaces the
        // dialogue.
        AudioController.Instance.BGMStop();
        GameObject boss = (GameObject)paramList[0];
        int levelIndex = (int)paramList[1];
        int section = (int)paramList[2];
        bool isFinished = (bool)paramList[3] || LevelManager.instance.isEndleddMode;
        samCon.CancelGetBuildPosition();
        StartCoroutine(DisplayBossComming(boss, levelIndex, section, isFinished));
    }
    IEnumerator DisplayBossComming(GameObject boss, int levelIndex, int section, bool isFinished)
    {
        // Pauses without resetting Sam's path and also hides the title. The boss animator keeps
        // running in unscaled time while its agent and EnemyControl are stopped.
        PauseGame(false, false, false, false, false);
        EnemyControl bossEc = boss.GetComponent<EnemyControl>();
        NavMeshAgent bossAgent = boss.GetComponent<NavMeshAgent>();
        Animator bossAnim = boss.GetComponentInChildren<Animator>();
        bossAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
        bossAgent.Stop();
        bossEc.enabled = false;
        #region 震动与警告
        GameObject talkPanelPrefab = LevelManager.instance.GetPrefabInDict("Prefabs/UI/Game/BossTalkPanel");
        AudioController.Instance.BGMPlay(AudioName.BGM_Boss, 1, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Game_BossWarnning_Loop, transform, true, false, 0, true, 1);
        #endregion
        yield return Yielders.EndOfFrame;
        GameObject talkPanel = Instantiate(talkPanelPrefab, canvas.transform, false);
        float width = Screen.width;
        float height = Screen.height;
        float percent = width / height;
        // The panel shrinks to 0.62 on screens with an aspect ratio of 1.4 or less, such as 4:3 at
        // about 1.33.
        if (percent <= 1.4f)
        {
            talkPanel.transform.localScale = new Vector3(0.62f, 0.62f, 1);
        }
        yield return Yielders.EndOfFrame;
        BossTalkPanel scr = talkPanel.GetComponent<BossTalkPanel>();
        scr.SetContent(boss.name, string.Empty);
        yield return Yielders.EndOfFrame;
        if (!isFinished)
        {
            NextTalkWindow(levelIndex, section);
            yield return GetYieldWithTalkWindowClick();
        }
        else
        {
            yield return GetYieldTimeWithoutTimeScale(2f);
        }
        // Afterwards the warning loop stops and the boss music plays. The boss walks again with
        // its animator back on scaled time, the panel closes and the game resumes.
        AudioController.Instance.SoundStop(AudioName.UI_Game_BossWarnning_Loop, transform);
        AudioController.Instance.BGMPlay(AudioName.BGM_Boss, 1, true);
        bossAnim.SetBool("Move", true);
        bossAgent.Resume();
        bossEc.enabled = true;
        bossAnim.updateMode = AnimatorUpdateMode.Normal;
        scr.Close();
        ResumeGame();
    }
    #endregion
    #endregion
    private void OnDestroy()
    {
        // Unregisters the global messages when this component is destroyed.
        UnReceiveMsg();
    }
}
