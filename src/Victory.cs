/*
 * Drives the victory window. Init fills in the reward text, reads hero data and works out how many
 * levels the gained experience buys; a coroutine then animates the experience bar one level at a
 * time. After that, or when the player taps the mask to skip, ShowAllUnlock presents each unlocked
 * skill and building in turn, advancing on mask releases read in OnPointerUp. SDK replies arrive
 * as global messages, each filtered by this instance's id. Purchase info opens a purchase panel
 * that Update watches so it can restore the window, and a finished video updates the gold shown.
 * Restart and continue leave the scene through LevelManager.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Victory : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver
{
    #region Public Field

    public Transform window;

    public Animator anim;

    public GameObject RibbonGo;

    public Image StarLeft;
    public Image StarBigger;
    public Image StarRight;
    public Text VictoryText;

    public Text LevelText;
    public Image EXPBarImage;
    public Text EXPBarText;

    public Text GoldText;
    public Text EXPText;

    public Button VideoBtn;
    public Button RestartBtn;
    public Button ContinueBtn;

    public Text RestartText;
    public Text ContinueText;

    //解锁区
    public GameObject Mask;
    public UnityEngine.UI.Button MaskButton;

    #endregion

    #region Private Field
    private GameObject UnlockPanel;
    private UnityEngine.UI.Text TitleText;
    private UnityEngine.UI.Text ContentText;
    private SpriteRenderer IconImage;
    private Animator unlockAnimator;

    private GameObject PurchasePanelGo;
    private Dictionary<PurchaseType, string> data;
    private string P;
    private GameObject lvUpEffect;
    private ParticleSystem ps;

    private SceneName sceneName;

    private int getGoldValue;
    private int getExpValue;

    //Current Datas 初次用
    private int currSurplusEXP;
    private int currExpValue;
    private float currPercent;
    private int level;
    private int levelIndex;

    //返回
    private bool toPanel;
    private PurchasePanel scr;

    //视频获取
    private bool hasVideo;
    private bool gotoWatch;
    private bool watched;
    #endregion

    #region Data Signals 数据信号区

    private List<ItemName> unlockItemList;
    private List<SkillDescrConfig> unlockSkillConfigList;
    private HeroDataHolder hodler;

    private GoldAnimControler goldAnim;
    private Coroutine animationCor;
    private Coroutine showUnlockCor;

    /// <summary>
    /// Results of CalculateTargetExpAndLevel: total experience after the reward, levels gained, and
    /// the leftover experience and bar fraction at the final level.
    /// </summary>
    private int targetEXP;
    private int upLvValue;
    private int SurplusEXP;
    private float SurplusPercent;


    //播放期间点击
    private int clickType = -1;
    #endregion

    #region UI-Editor-Hide setting
    /// <summary>
    /// Pause after each level-up before the bar resets. The field is private, so it is not
    /// serialized.
    /// </summary>
    [Tooltip("连续升级的动画间隔时间")]
    private float LevelUpInterval = 0.75f;
    #endregion 

    #region UnityEvent
    void OnEnable()
    {
        RegisterMsg();
    }

    void Update()
    {
        // scr compares equal to null once the purchase panel object is destroyed. This restores
        // the window once, and clearing toPanel stops the check from repeating.
        if(toPanel && scr == null)
        {
            OnBack();
            toPanel = false;
        }
    }

    #endregion

    #region Private Method
    /// <summary>
    /// LevelUP条件:
    /// 1. 当前等级必须低于最大等级，高于最大等级则增加经验
    /// 2. 升级经验溢出部分需要Scale动画，多余部分
    /// </summary>
    public void Init(int beginLevel, int beginExp, int levelGrade, int getGoldValue, int getExpValue, GameDifficulty diff, GameObject sam,List<ItemName> unlockItemList , List<SkillDescrConfig> unlockSkillConfigList , bool isFinalLevel = false, SceneName sc = SceneName.test)
    {
        this.unlockItemList = unlockItemList;
        this.unlockSkillConfigList = unlockSkillConfigList;

        // One animator bool is set per difficulty; any other value sets none.
        switch (diff)
        {
            case GameDifficulty.easy:
                anim.SetBool("Easy",true);
                break;
            case GameDifficulty.normal:
                anim.SetBool("Normal",true);
                break;
            case GameDifficulty.challenge:
                anim.SetBool("Challenge",true);
                break;
        }

        LTLocalization.GetText(VictoryText , "Game_Victory");

        LTLocalization.SetText(GoldText, getGoldValue.ToString());
        LTLocalization.SetText(EXPText, getExpValue.ToString());

        this.getExpValue = getExpValue;
        this.getGoldValue = getGoldValue;

        hodler = JsonOperation.ReadHeroDataHolder();

        currExpValue = beginExp;

        level = beginLevel;
        levelIndex = level - 1;

        // AttributeData is indexed by level minus one, and RequireExp is the total needed to reach
        // that level. The difference is therefore the experience already earned inside the current
        // level.
        currSurplusEXP = currExpValue - hodler.AttributeData[levelIndex].RequireExp;

        SetLevelTextAndEffect(level, false);

        if(level < MonitorData.Instance.HeroMaxLevel)
        {
            // Example: 175 exp at level 2, with RequireExp 100 and ToNextLevelExp 150, gives
            // 75/150 = 0.5. "p0" turns that into 50%, and removing spaces drops any separator the
            // culture puts before %.
            currPercent = (float)currSurplusEXP / hodler.AttributeData[levelIndex].ToNextLevelExp;
            EXPBarImage.fillAmount = currPercent;
            LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
        }
        else
        {
            EXPBarImage.fillAmount = 1;
            LTLocalization.SetText(EXPBarText, "100%");
        }

        if (sc == SceneName.test)
        {
            // The default test value means no scene was passed, so the active scene's name is
            // parsed instead. Enum.Parse throws if that name is not a SceneName member.
            sceneName = (SceneName)System.Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
        }
        else
        {
            sceneName = sc;
        }
        AudioController.Instance.SoundPlay(AudioName.Victory_Open, transform, false);
        AudioController.Instance.BGMStop();
        if (AudioController.Instance.HasSound(AudioName.Footsteps, sam.transform))
        {
            AudioController.Instance.SoundStop(AudioName.Footsteps, sam.transform);
        }

        // On the final level, restart is disabled and continue resumes time under this instance id
        // before loading the ending comic. Otherwise the normal restart and continue handlers are
        // attached.
        if (isFinalLevel)
        {
            RestartBtn.interactable = false;
            ContinueBtn.onClick.AddListener(() =>
            {
                TimeScaler.Instance.ResumeGame(GetInstanceID());
                LevelManager.instance.LeaveSceneLoad(SceneName.ComicOfEnd, sceneName);
            }
            );
            LTLocalization.GetText(RestartText, "Common_Restart");
            LTLocalization.GetText(ContinueText, "Common_Continue");
        }
        else
        {
            RestartBtn.onClick.AddListener(OnRestartClick);
            ContinueBtn.onClick.AddListener(OnContinnueClick);
            LTLocalization.GetText(RestartText, "Common_Restart");
            LTLocalization.GetText(ContinueText, "Common_Continue");
        }

        // When the bar must move, the mask button lets a tap skip the animation. When it need not
        // move, the gift check that ShowAllUnlock would run happens here instead.
        var hasLvup = CalculateTargetExpAndLevel();
        if (hasLvup)
        {
            MaskButton.gameObject.SetActive(true);
            MaskButton.onClick.AddListener(OnStopEvent);
            animationCor = StartCoroutine(ToTargetExpAndLevel());
        }
        else if (PromotionDataInstance.Instance.NeedToDisplayGift(LevelManager.instance.CurrLevel))
        {
            SDKInterface.Instance().GetIapInfo(GetInstanceID(), false);
        }

        //解锁彩虹特效
        StartCoroutine(PlayRainbowAndSound());

        // The double-gold video is only queried when gold was earned. OnHasVideoResult reveals the
        // button if an ad is available.
        if (getGoldValue > 0)
        {
            VideoBtn.onClick.AddListener(OnVideoButtonClick);
            SDKInterface.Instance().HasVideo(GetInstanceID());
        }

    }

    public void InitGuidance(GameObject sam, List<ItemName> unlockItemList)
    {
    }

    void OnDestroy()
    {
        UnRegisterMsg();
    }



    /// <summary>
    /// Skip path: stops the bar coroutine, snaps the bar to its final state, and starts the unlock
    /// display. The showUnlockCor check prevents a second start if ToTargetExpAndLevel already
    /// began it.
    /// </summary>
    private void OnStopEvent()
    {
        MaskButton.gameObject.SetActive(false);
        StopCoroutine(animationCor);
        CompletedAnimation();
        if(showUnlockCor == null)
            showUnlockCor = StartCoroutine(ShowAllUnlock());
    }

    /// <summary>
    /// Counts the levels the reward buys. Example: level 2 with 175 exp and 100 gained, where
    /// RequireExp is 250 for level 3 and 450 for level 4. The target 275 passes 250, so upLvValue
    /// becomes 1, and the loop stops at 450. The leftover is 275 - 250 = 25, divided by level 3's
    /// ToNextLevelExp. Reaching the max level ends the loop and pins the bar full.
    /// </summary>
    private bool CalculateTargetExpAndLevel()
    {
        if (getExpValue == 0)
            return false;

        bool hasToUpLevel = true;
        hasToUpLevel = level < MonitorData.Instance.HeroMaxLevel;

        if (!hasToUpLevel)
            return false;

        targetEXP = currExpValue + getExpValue;

        while (hasToUpLevel && targetEXP >= hodler.AttributeData[levelIndex + 1 + upLvValue].RequireExp)
        {
            upLvValue++;
            hasToUpLevel = (level + upLvValue) < MonitorData.Instance.HeroMaxLevel;
        }

        if (hasToUpLevel)
        {
            SurplusEXP = targetEXP - hodler.AttributeData[levelIndex + upLvValue].RequireExp;
            SurplusPercent = (float)SurplusEXP / hodler.AttributeData[levelIndex + upLvValue].ToNextLevelExp;
        }
        else
        {
            SurplusEXP = 0;
            SurplusPercent = 1;
        }
        // A gain below max leaves a positive leftover, so true can mean the bar must move even
        // without a level-up.
        return upLvValue != 0 || SurplusEXP != 0;
    }

    /// <summary>
    /// For each level, the text counts up by a fixed step per frame: the remaining fraction divided
    /// by targetFrameRate. Meanwhile a fill tween runs for 0.5 s if the bar is at least half full,
    /// or 1 s otherwise. The loop waits for both before showing the new level and its effect.
    /// </summary>
    private IEnumerator ToTargetExpAndLevel()
    {

        for (var i = 1; i <= upLvValue; i++)
        {
            float duration = currPercent >= 0.5f ? 0.5f : 1f;

            float lessPercent = 1 - currPercent;
            float f = lessPercent / Application.targetFrameRate;

            var tween = EXPBarImage.DOFillAmount(1, duration);

            while (currPercent < 1)
            {
                currPercent += f;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }

            currPercent = 1;
            LTLocalization.SetText(EXPBarText, "100%");

            yield return tween.WaitForCompletion();

            SetLevelTextAndEffect(level + i, true);

            yield return Yielders.GetWaitForSeconds(LevelUpInterval);

            //如果不满级
            if (levelIndex + 1 + upLvValue < MonitorData.Instance.HeroMaxLevel)
            {
                currPercent = 0;
                EXPBarImage.fillAmount = 0;
                LTLocalization.SetText(EXPBarText, "0%");
            }
        }

        yield return Yielders.GetWaitForSeconds(0.25f);
        // Fills from the current fraction to the leftover fraction of the final level, using the
        // same per-frame text step and tween timing. It is skipped at max, where the bar stays
        // full.
        if (levelIndex + 1 + upLvValue < MonitorData.Instance.HeroMaxLevel)
        {
            var toNextValue = hodler.AttributeData[levelIndex + upLvValue].ToNextLevelExp;

            float duration = currPercent >= 0.5f ? 0.5f : 1f;

            float lessPercent = SurplusPercent - currPercent;
            float f = lessPercent / Application.targetFrameRate;

            var tween = EXPBarImage.DOFillAmount(SurplusPercent, duration);

            while (currPercent < SurplusPercent)
            {
                currPercent += f;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }

            currPercent = SurplusPercent;
            LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ", string.Empty));

            yield return tween.WaitForCompletion();
        }

        if(showUnlockCor == null)
            showUnlockCor = StartCoroutine(ShowAllUnlock());
    }

    /// <summary>
    /// Jumps to the final level and leftover fraction. Any running fill tween is killed first so it
    /// cannot overwrite the snapped value.
    /// </summary>
    private void CompletedAnimation()
    {
        SetLevelTextAndEffect(level + upLvValue, true);

        //如果在运动中
        if (DOTween.IsTweening(EXPBarImage))
            DOTween.Kill(EXPBarImage);
        EXPBarImage.fillAmount = SurplusPercent;
        LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ", string.Empty));
    }

    /// <summary>
    /// Shows each skill, then each building, one at a time. clickType stays -1 for 0.75 s so early
    /// taps are ignored. It then becomes 0, which lets a release on the mask set it to 1 and move
    /// to the next entry.
    /// </summary>
    private IEnumerator ShowAllUnlock()
    {
        if (MaskButton.isActiveAndEnabled)
        {
            MaskButton.gameObject.SetActive(false);
        }
        // InitUnlockPanel raises the mask to the last sibling so it catches the taps. It is
        // lowered again after the last entry.
        InitUnlockPanel();
        yield return null;

        UnlockPanel.SetActive(true);//激活

        if (unlockSkillConfigList != null && unlockSkillConfigList.Count > 0)
        {
            for (var i = 0; i < unlockSkillConfigList.Count; i++)
            {
                var sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + unlockSkillConfigList[i].Skill_SkillIcon);

                IconImage.sprite = sp;

                unlockAnimator.SetTrigger("Run");
                
                clickType = -1;

                LTLocalization.GetText(TitleText, "Game_UnlockSkill");

                LTLocalization.GetText(ContentText, unlockSkillConfigList[i].Skill_NameKey);

                //sfx
                AudioController.Instance.SoundPlay(AudioName.Victory_ShowUnlock, transform, false);

                yield return Yielders.GetWaitForSeconds(0.75f);
                clickType = 0;
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }

        if (unlockItemList != null && unlockItemList.Count > 0)
        {
            for (var i = 0; i < unlockItemList.Count; i++)
            {
                string theName = unlockItemList[i].ToString();
                // Tower items load the _1 variant of their sprite; traps and all other names load
                // the plain name.
                LabType type = GetBuildTypeWithName(theName);

                Sprite sp;

                if (type == LabType.TowerItem)
                {
                    sp = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", theName));
                }
                else
                {
                    sp = Resources.Load<Sprite>("Sprite/ItemPicture/" + theName);
                }

                IconImage.sprite = sp;

                unlockAnimator.SetTrigger("Run");

                clickType = -1;

                LTLocalization.GetText(TitleText, "Game_UnlockBuilding");

                LTLocalization.GetText(ContentText, "Build_" + theName);

                //sfx
                AudioController.Instance.SoundPlay(AudioName.Victory_ShowUnlock, transform, false);

                yield return Yielders.GetWaitForSeconds(0.75f);
                clickType = 0;
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }

        Mask.transform.SetAsFirstSibling();

        UnlockPanel.SetActive(false);//关闭功能

        yield return null;

        // On the level-up path the gift offer comes after the unlock sequence. Init checks it
        // instead when the bar does not move.
        if (PromotionDataInstance.Instance.NeedToDisplayGift(LevelManager.instance.CurrLevel))
        {
            SDKInterface.Instance().GetIapInfo(GetInstanceID(), false);
        }
    }

    /// <summary>
    /// Instantiates a fresh panel from Resources on each call and caches its title, content, icon
    /// and animator for ShowAllUnlock.
    /// </summary>
    private void InitUnlockPanel()
    {
        Mask.transform.SetAsLastSibling();

        var unlockPanel = Resources.Load<GameObject>("Prefabs/UI/Game/UnlockPanel");
        UnlockPanel = GameObject.Instantiate(unlockPanel, transform, false);

        TitleText = UnlockPanel.transform.Find("AboveCanvas/Tiltle/TitleText").GetComponent<Text>();
        ContentText = UnlockPanel.transform.Find("AboveCanvas/Content/ContentText").GetComponent<Text>();
        IconImage = UnlockPanel.transform.Find("AboveCanvas/Icon").GetComponent<SpriteRenderer>();
        unlockAnimator = UnlockPanel.GetComponent<Animator>();
    }

    private void OnGetIAPinfo(object[] paramList)
    {
        // paramList holds prices at 0, the currency code at 1, P at 2 and the requesting instance
        // id at 3. Replies meant for other instances are ignored.
        var instanceId = (int)paramList[3];
        if (instanceId != GetInstanceID())
        {
            return;
        }

        data = (Dictionary<PurchaseType, string>)paramList[0];
        var currencyCode = (string)paramList[1];
        P = (string)paramList[2];

        // Hides the level-up effect and the window while the purchase panel is open. Update
        // restores the window once the panel is gone.
        if (lvUpEffect != null) lvUpEffect.SetActive(false);

        Mask.transform.SetAsLastSibling();


        scr = PurchasePanel.GetGo();
        PurchasePanelGo = scr.gameObject;
        scr.Init(data, P);

        toPanel = true;
        window.gameObject.SetActive(false);
    }

    void OnBack()
    {
        Mask.transform.SetAsFirstSibling();
        window.gameObject.SetActive(true);
    }

    private void OnGetIapinfoFaild(object[] paramList)
    {
        var instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID())
        {
            return;
        }
    }

    /// <summary>
    /// The level-up effect is created once under window and replayed on later level-ups.
    /// </summary>
    private void SetLevelTextAndEffect(int levelValue, bool UpdateEffest)
    {
        var levelText = levelValue.ToString();

        LTLocalization.SetText(LevelText, levelText);

        if (UpdateEffest)
        {
            if (lvUpEffect == null)
            {
                var effectRes = Resources.Load<GameObject>("Effects/Common/effect_shengji_ui");
                lvUpEffect = GameObject.Instantiate(effectRes, window, false);

                ps = lvUpEffect.GetComponent<ParticleSystem>();
            }
            //设置Level等级文字特效
            ps.Play();
        }
    }

    /// <summary>
    /// Ignored for one second after a video is requested. Otherwise it reloads the same scene and,
    /// if a video was offered, tracks whether it was watched.
    /// </summary>
    public void OnRestartClick()
    {
        if (gotoWatch)
        {
            return;
        }

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        LevelManager.instance.LeaveSceneLoad(sceneName, sceneName);

        if(hasVideo)
        {
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
        }
    }

    public void OnContinnueClick()
    {
        if (gotoWatch)
        {
            return;
        }

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        LevelManager.instance.LeaveSceneLoad(SceneName.WorldMap, sceneName);

        if (hasVideo)
        {
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
        }
    }

    #endregion

    #region IPointerDownHandler

    public void OnPointerDown(PointerEventData eventData)
    {
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        GameObject go = eventData.pointerCurrentRaycast.gameObject;
        // Only releases over the mask count, and only while ShowAllUnlock is waiting with
        // clickType 0.
        if (go != Mask)
        {
            return;
        }

        if(clickType == 0)
        {
            clickType = 1;
        }
    }

    /// <summary>
    /// Any name not listed here is treated as EnergyItem.
    /// </summary>
    public LabType GetBuildTypeWithName(string buildName)
    {
        switch (buildName)
        {
            case "AlphaLaserGun":
            case "FreezeLaser":
            case "GhostRadar":
            case "HeavyLaser":
            case "Highshot":
            case "SuperLaserGun":
            case "SuperMotorfan":
            case "VirusShooter":
            case "ShockNovaMachine":
            case "FrostCreater":
                return LabType.TowerItem;
            case "Caltrops":
            case "CorpseFlower":
            case "FireHot":
            case "Jack":
            case "Perfume":
            case "Portal":
            case "ScarecrowI":
            case "Teddy":
                return LabType.TrapItem;
            default:
                return LabType.EnergyItem;
        }
    }

    #endregion

    #region Rainbow&Sound
    /// <summary>
    /// After 0.5 s, shakes the window with SetUpdate(true) so the shake ignores time scale, then
    /// shows the rainbow. After a further 10.5 s it swaps the opening sound for a looping one.
    /// </summary>
    IEnumerator PlayRainbowAndSound()
    {
        //延迟
        yield return Yielders.GetWaitForSeconds(0.5f);
        window.DOShakePosition(1, 5, 5, 90, false, true).SetUpdate(true);
        Transform rainbow = transform.Find("Rainbow");
        rainbow.gameObject.SetActive(true);

        yield return Yielders.GetWaitForSeconds(10.5f);
        AudioController.Instance.SoundStop(AudioName.Victory_Open, transform);
        AudioController.Instance.SoundPlay(AudioName.Victory_Loop, transform, true);

    }


    #endregion

    #region Gold


    /// <summary>
    /// Finds GoldAnimControler under window on first use and caches it.
    /// </summary>
    private GoldAnimControler GetGoldAnim()
    {
        if(goldAnim == null)
        {
            var goGo = window.Find("GoldAnimControler").gameObject;
            goldAnim = goGo.GetComponent<GoldAnimControler>();
        }
        return goldAnim;
    }
    #endregion

    #region Video
    /// <summary>
    /// While gotoWatch is set, repeat taps and the restart and continue buttons are blocked for one
    /// second after the ad is requested.
    /// </summary>
    void OnVideoButtonClick()
    {
        if (gotoWatch)
        {
            return;
        }

        AudioController.Instance.BGMPause();

        SDKInterface.Instance().ShowVideoAd(GetInstanceID());
        StartCoroutine(GotoWatch());
    }

    IEnumerator GotoWatch()
    {
        gotoWatch = true;
        yield return Yielders.GetWaitForSeconds(1f);
        gotoWatch = false;
    }

    /// <summary>
    /// On success, getGoldValue is saved as gold and written to file. The animation then shows
    /// twice the reward, the button's parent is hidden, and watched is recorded for tracking.
    /// </summary>
    private void OnVideoCompleted(object[] paramList)
    {
        var instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID())
        {
            return;
        }

        AudioController.Instance.BGMPlay();

        var result = (bool)paramList[1];
        if (result)
        {
            //刷新数据           
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, getGoldValue);

            XmlOperation.WriteXmlFile();
            //播放动画,刷新
            GetGoldAnim().Create(()=> {
                LTLocalization.SetText(GoldText, (getGoldValue * 2).ToString());
            });

            VideoBtn.transform.parent.gameObject.SetActive(false);

            watched = true;
        }
    }

    /// <summary>
    /// Shows the video button's parent only when an ad is available. Setting hasVideo makes restart
    /// and continue send the tracking event.
    /// </summary>
    private void OnHasVideoResult(object[] paramList)
    {
        var instanceId = (int)paramList[0];
        if (instanceId != GetInstanceID())
        {
            return;
        }

        var hasvideo = (bool)paramList[1];
        if (hasvideo)
        {
            hasVideo = true;
            VideoBtn.transform.parent.gameObject.SetActive(true);
        }
    }
    #endregion

    #region AnimationSound

    void RibbonSound()
    {
        AudioController.Instance.SoundPlay(AudioName.Victory_Ribbon, transform);
    }
    void StarAppear()
    {
        AudioController.Instance.SoundPlay(AudioName.Victory_StarAppear, transform);
    }

    /// <summary>
    /// Plays only while that star is active in the hierarchy.
    /// </summary>
    void StarLeftSound()
    {
        if (StarLeft.gameObject.activeInHierarchy)
        {
            AudioController.Instance.SoundPlay(AudioName.Victory_StarFall, StarLeft.transform);
        }
    }

    void StarMidSound()
    {
        if (StarBigger.gameObject.activeInHierarchy)
        {
            AudioController.Instance.SoundPlay(AudioName.Victory_StarFall, StarBigger.transform);
        }
    }

    void StarRightSound()
    {
        if (StarRight.gameObject.activeInHierarchy)
        {
            AudioController.Instance.SoundPlay(AudioName.Victory_StarFall, StarRight.transform);
        }
    }


    #endregion

    #region 消息区
    /// <summary>
    /// Called on every enable; the handlers are removed in OnDestroy.
    /// </summary>
    void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoOK, OnGetIAPinfo);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoFailed, OnGetIapinfoFaild);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.HasVideoResult, OnHasVideoResult);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.VideoWatchCompleted, OnVideoCompleted);
    }

    private void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoFailed);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.VideoWatchCompleted);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.HasVideoResult);
    }

    #endregion

    #region Static Field

    static Dictionary<string, int> sh;

    #endregion
}
