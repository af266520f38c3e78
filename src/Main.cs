/*
 * Runs the title screen through two coroutines started together in Start, which meet on
 * isRealdyTag. MainInit2 sets up logging and settings, registers for the save-data-read message,
 * and then either starts the XML reader or, if data is already loaded, calls ReadOver, which sets
 * the flag. MainInit1 plays the title animation, fades out the transition image, shakes the scene
 * and waits for the flag. It then refreshes sign-in and unlock data, shows the start button and
 * waits for a press. YieldStart loads either LoadingScene or, for a first game, the opening comic,
 * and activates it only after the transition image is fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class Main : MonoBehaviour, IMsgSender, IMsgReceiver
{
    public Camera SpineCamera;
    public SkeletonAnimation spine;
    public Transform bg;
    public Image PressKeyBottomImage;
    public Text PressKeyText;
    public CanvasGroup cg;
    public Button startBtn;
    public Image changeSceneImage;
    public Button TestModeButton;
    public GameObject effect;
    private GameObject StartEffect;
    [HideInInspector]public bool isOpenFileLog = true; //是否开启文件日志
    [HideInInspector]public bool isOpenConsoleLog = true; //是否开启控制台日志
    /// <summary>
    /// Set at the end of ReadOver; MainInit1 waits on it before reading save data.
    /// </summary>
    private bool isRealdyTag = false;
    /// <summary>
    /// Set by the start button; MainInit1 waits on it before calling YieldStart.
    /// </summary>
    private bool continueLoad = false;
    /// <summary>
    /// Result of TrackEvent.LoginInfo on the first title entry; selects the tutorial path in
    /// YieldStart and forces a sign-in index update.
    /// </summary>
    private bool isFirstGame = false;
    void Awake()
    {
        CheckResolution();
    }
    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;
        //强制转为横屏
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        StartCoroutine(MainInit1());
        StartCoroutine(MainInit2());
    }

    IEnumerator MainInit1()
    {
        SDKInterface.Instance().SetUMTrack();
        SDKInterface.Instance().SetADJust();
        AudioController.Instance.BGMStop(false);
        spine.AnimationState.SetAnimation(0, "animation", false);
        yield return null;
        spine.gameObject.SetActive(false);

        LTLocalization.GetText(PressKeyText, "Main_PressToContinue");
        // Bottom image width follows the localized text: a preferred width of 400 gives 700.
        float width = PressKeyText.preferredWidth+300f;
        Vector2 size = PressKeyBottomImage.rectTransform.sizeDelta;
        size.x = width;
        PressKeyBottomImage.rectTransform.sizeDelta = size;

        if (changeSceneImage.gameObject.activeInHierarchy)
        {
            Color c = changeSceneImage.color;
            // Alpha drops by deltaTime times loadingSpeed each frame; with a loadingSpeed of 2,
            // full alpha clears in about half a second.
            while (c.a > 0)
            {
                c.a -= Time.deltaTime*MonitorData.Instance.loadingSpeed;
                changeSceneImage.color = c;
                yield return Yielders.EndOfFrame;
            }
            changeSceneImage.gameObject.SetActive(false);
            yield return Yielders.EndOfFrame;
        }

        yield return Yielders.GetWaitForSeconds(0.25f);
        if (spine != null)
        {
            spine.gameObject.SetActive(true);
            if (XmlOperation.IsUnVoise()==false)
                AudioController.Instance.SoundPlay(AudioName.Main_Title, transform, false, true, 0f, false, 1f);
        }
        if (spine != null)
        {
            // Queued behind the current track 0 animation and looped.
            spine.AnimationState.AddAnimation(0, "animation2", true, 0f);
        }
        effect.SetActive(true);
        yield return Yielders.GetWaitForSeconds(0.65f);
        bg.transform.DOShakePosition(0.75f, 10f, 20, 180, false, true);
        spine.transform.DOShakePosition(0.75f, 0.1f, 20, 180, false, true);
        // Counted down per frame with deltaTime, so the 2.5 seconds follow the frame clock.
        float delay = 2.5f;
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        AudioController.Instance.BGMPlay(AudioName.BGM_Main, 1, true);
        while (isRealdyTag == false)
        {
            yield return null;
        }
        // Captured before the flag is cleared so UpdateSignInInfo still knows this is the first
        // entry.
        bool firstInMain=MonitorData.Instance.IsFirstMain;
        if (MonitorData.Instance.IsFirstMain== true )//打开游戏后第一次进入主界面
        {
            MonitorData.Instance.IsFirstMain = false;
            isFirstGame = TrackEvent.Instance.LoginInfo();
            SDKInterface.Instance().SetPushEnable(true);
        }
        //跨天更新登录信息
        UpdateSignInInfo(isFirstGame, firstInMain);

        //检测商店，研究所可解锁物品
        CheckAllItem();
        //检测基地技能可解锁物品
        CheckAllSkill();
        startBtn.gameObject.SetActive(true);
        Button btn = startBtn.GetComponent<Button>();
        // Disabling the Button component after the first press stops later presses from being
        // handled.
        btn.onClick.AddListener(() => 
        {
            continueLoad = true;
            btn.enabled = false;
        });
        // Fades the start prompt in; YieldStart fades it back out.
        cg.DOFade(1, 0.5f);
        while (continueLoad == false)
        {
            yield return null;
        }
        StartCoroutine(YieldStart());
    }

    IEnumerator MainInit2()
    {
        //开启日志管理，由于关闭日志陷阱因此放在此处便于打开时的信息调试
        Debuger.DebugEnable = isOpenConsoleLog;
        LogManager.Init(isOpenFileLog, isOpenConsoleLog);   //实例化LogManager
        XmlOperation.FirstLoadSettingData();
        yield return null;
        // Registered before MyXmlReader.Init so the completion message has a receiver.
        RegisterMsg();
        // When data is already loaded, ReadOver runs directly after one more frame instead of
        // waiting for the reader's message.
        if (XmlOperation.isLoaded == false)
            MyXmlReader.instance.Init();
        else
        {
            yield return null;
            ReadOver();
        }
    }

    void OnMyXmlReaderOver(params object[] paramList)
    {
        ReadOver();
    }

    void ReadOver()
    {
        XmlOperation.StartLoad();
        ContinueInit();
        // Set last, so MainInit1 resumes only after StartLoad and ContinueInit have run.
        isRealdyTag = true;
    }

    void ContinueInit()
    {
        // The test button is wired only when it exists and is active in the hierarchy.
        if (TestModeButton != null && TestModeButton.gameObject.activeInHierarchy == true)
        {
            TestModeButton.onClick.AddListener(() =>
            {
                QMsgDispatcher.SendGlobalMsg(this,MsgName.Test);
            });
        }
            TestMode tm = TestMode.Instance;
    }

    void OnDestroy()
    {
        UnRegisterMsg();
    }

      IEnumerator YieldStart()
    {
        cg.DOFade(0, 0.5f);
        AudioController.Instance.SoundPlay(AudioName.Main_Start, transform, false, true, 0f, false, 1f);
        yield return Yielders.GetWaitForSeconds(0.5f);

        if (!isFirstGame)
        {
            //加载场景
            MonitorData.Instance.SetLoadScene(SceneName.WorldMap, SceneName.Main);
            var asyncOp = SceneManager.LoadSceneAsync("LoadingScene");
            // Unity holds loading at progress 0.9 while activation is off, so the loop below waits
            // for both the load and a fully opaque transition image.
            asyncOp.allowSceneActivation = false;

            changeSceneImage.gameObject.SetActive(true);
            Color c = changeSceneImage.color;

            while (asyncOp.progress < 0.9f || c.a < 1)
            {
                c.a += Time.deltaTime*MonitorData.Instance.loadingSpeed;
                changeSceneImage.color = c;
                yield return Yielders.EndOfFrame;
            }
            asyncOp.allowSceneActivation = true;
        }
        else
        {
            // 新手引导
            MonitorData.Instance.SetLoadScene(SceneName.Level0, SceneName.Main);
            var asyncOp = SceneManager.LoadSceneAsync("ComicOfBegin");

            // Marks level 0 as entered and writes the level file before the comic scene activates.
            XmlOperation.SaveFirstEnterLevelValue(0, "True");
            XmlOperation.WriteLevelXmlFile();

            asyncOp.allowSceneActivation = false;

            changeSceneImage.gameObject.SetActive(true);
            Color c = changeSceneImage.color;

            while (asyncOp.progress < 0.9f || c.a < 1)
            {
                c.a += Time.deltaTime * MonitorData.Instance.loadingSpeed;
                changeSceneImage.color = c;
                yield return Yielders.EndOfFrame;
            }
            asyncOp.allowSceneActivation = true;
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while the transition image is showing; otherwise the SDK exit ad
            // runs, or the app quits when NoSDK is set.
            if (changeSceneImage.gameObject.activeInHierarchy == true) return;
            if (SDKInterface.Instance().NoSDK == false)
                SDKInterface.Instance().ExitGameAd();
             else
                    Application.Quit();
        }
    }

    void CheckResolution()
    {
        int width = Screen.width;
        int height = Screen.height;
        float ratio = (float)width / height;
        // Wide screens move the Spine camera to y 1.3; 2340x1080 gives a ratio of about 2.17 and
        // qualifies.
        if (ratio >= 1.8f)
        {
            Vector3 pos = SpineCamera.transform.position;
            pos.y = 1.3f;
            SpineCamera.transform.position = pos;
        }
    }

    void ReActiveEffect()
    {
        if (StartEffect != null) StartEffect.SetActive(true);
    }

    //检测基地技能解锁
    void CheckAllSkill()
    {
        // Collects skills whose unlock level the hero has reached and whose RoleSkill entry is 0,
        // then saves and writes the list; with hero level 5, a skill needing level 3 and stored as
        // 0 is added, and a skill missing from RoleSkill is skipped.
        List<SkillDescrConfig> listSkillInfomation = JsonOperation.ReadSkillDescr();
        int heroLvl = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level];
        Dictionary<ItemName, int> heroskillinfo = XmlOperation.LoadLabInfo()[LabType.RoleSkill];
        List<ItemName> skillUnlock = new List<ItemName>();

        for (int i = 0; i < listSkillInfomation.Count; ++i)
        {
            int reqlv = listSkillInfomation[i].Skill_UnlockLv;
            if (heroLvl >= reqlv)
            {
                if (heroskillinfo.ContainsKey(listSkillInfomation[i].Skill_ItemName) && heroskillinfo[listSkillInfomation[i].Skill_ItemName] == 0)
                {
                    skillUnlock.Add(listSkillInfomation[i].Skill_ItemName);
                }
            }
        }
        XmlOperation.SaveSkillUnlock(skillUnlock);
        XmlOperation.WriteXmlFile();
    }

    //检测商店和研究所，是否满足解锁条件
    void CheckAllItem()
    {
        // Collects shop and lab items ready to unlock; items in neither the tower nor the trap
        // table are skipped.
        List<BuildLvConfig> buildlvConfig = JsonOperation.ReadBuildLvData().BLData;
        Dictionary<ItemName, int> TowerItemInfo = XmlOperation.LoadLabInfo()[LabType.TowerItem];
        Dictionary<ItemName, int> TrapItemInfo = XmlOperation.LoadLabInfo()[LabType.TrapItem];
        List<ItemName> itemUnlock = new List<ItemName>();

        for (int i = 0; i < buildlvConfig.Count; ++i)
        {
            ItemName itemName = buildlvConfig[i].Name;
            if (!TowerItemInfo.ContainsKey(buildlvConfig[i].Name) && !TrapItemInfo.ContainsKey(buildlvConfig[i].Name))
                continue;
            // UnlockStage 3 checks LoadUnlockLevelValue(2); an UnlockStage of 0 or below gives a
            // negative stage, so the item qualifies without a level check.
            int stage = buildlvConfig[i].UnlockStage - 1;
            if (stage < 0 || XmlOperation.LoadUnlockLevelValue(stage) > 0)
            {
                // && binds tighter than ||, so each table's presence check pairs with its own zero
                // check.
                if (TowerItemInfo.ContainsKey(buildlvConfig[i].Name) && TowerItemInfo[buildlvConfig[i].Name] == 0 ||
                    TrapItemInfo.ContainsKey(buildlvConfig[i].Name) && TrapItemInfo[buildlvConfig[i].Name] == 0)
                {
                    itemUnlock.Add(buildlvConfig[i].Name);
                }
            }
        }
        // The collected list is saved with the value 1 and the file written, even when the list is
        // empty.
        XmlOperation.SaveItemUnlockInfo(itemUnlock, 1);
        XmlOperation.WriteXmlFile();
    }

    /// <summary>
    /// 更新因为跨天而产生的登录信息,注意信息量在TackEvent中确定，最好在确定过于长时间内不会食言过久的时候再调
    /// </summary>
    /// <param name="isFirstGame"></param>
    void UpdateSignInInfo(bool isFirstGame,bool FirstInMain)
    {
        //登录的时候再读一次XML
        MonitorData.Instance.SignInGot = XmlOperation.GetSignIn(PromotionData.SignInGot);
        MonitorData.Instance.SignInIndex = XmlOperation.GetSignIn(PromotionData.SignInIndex);
        // The index becomes SignInGot plus one on a new day, an updated login or a first game; if
        // SignInGot is 3, the index is set to 4 and saved.
        bool isNewDay = MonitorData.Instance.IsNewDay;
        bool loginUpdated = false;
        // On the first entry LoginInfo already ran in MainInit1, so UpdateLoginInfo is called only
        // on later entries.
        if (!FirstInMain)
            loginUpdated = TrackEvent.Instance.UpdateLoginInfo();
        if (isNewDay || loginUpdated || isFirstGame)//第一次登陆，可以领第一天的登录礼包
        {
            MonitorData.Instance.SignInIndex = MonitorData.Instance.SignInGot + 1;
            XmlOperation.SavePromotionData(PromotionData.SignInIndex, MonitorData.Instance.SignInIndex);
        }
    }

    void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.SaveDataFileReadOver, OnMyXmlReaderOver);
    }

    void UnRegisterMsg()
    {
        // Paired with RegisterMsg; OnDestroy calls it so the dispatcher does not keep this
        // destroyed receiver.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.SaveDataFileReadOver);
    }
}
