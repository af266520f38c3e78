/*
 * Shows the results of an endless run: the wave reached, the gold and experience earned, and the
 * hero's experience bar animating through any level-ups, followed by each newly unlocked skill.
 * Init is the entry point. It reads the hero level table, works out the final level and leftover
 * experience in CalculateTargetExpAndLevel, then either runs ToTargetExpAndLevel (which chains
 * into ShowAllUnlock) or requests purchase info directly. SDK replies arrive as global messages
 * registered in OnEnable, and each handler ignores replies whose instance ID is not this panel's.
 * A mask button lets the player skip the bar animation, and Update restores the window once the
 * purchase panel opened from a reply is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using LitJson;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

/// <summary>无尽胜利面板</summary>
public class EndlessVictory : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IMsgReceiver
{
    public Transform window;
    public Animator animator;
    public Text WaveText, LevelText;
    public Image EXPBarImage;
    public Text EXPBarText;
    public Text GoldText, EXPText;
    public Button VideoBtn,RestartBtn,ContinueBtn;
    public Text RestartText, ContinueText;

    /// <summary>内购面板</summary>
    private GameObject PurchasePanelGo;
    /// <summary>
    /// Purchase info from a GetIapInfoOK reply, passed to the purchase panel's Init.
    /// </summary>
    private Dictionary<PurchaseType, string> data;
    private string P;

    /// <summary>等级升级特效</summary>
    private GameObject lvUpEffect;
    private ParticleSystem ps;

    private SceneName sceneName;
    private int getGoldValue;
    
    /// <summary>玩家当前经验值</summary>
    private int getExpValue, currSurplusEXP, currExpValue;
    /// <summary>
    /// Bar fraction from 0 to 1 that drives the percentage text; it is stepped by hand each frame,
    /// separately from the tweened fillAmount.
    /// </summary>
    private float currPercent;
    [Tooltip("连续升级的动画间隔时间")]
    private float LevelUpInterval = 0.75f;
    private int level;
    /// <summary>
    /// Index of the current level in hodler.AttributeData, always level - 1.
    /// </summary>
    private int levelIndex;
    /// <summary>
    /// True while a purchase panel opened by OnGetIAPinfo is showing; Update watches scr to detect
    /// when it closes.
    /// </summary>
    private bool toPanel;
    private PurchasePanel scr;

    private bool hasVideo;
    /// <summary>
    /// Set for one second after the video button is pressed; while set, video, restart and continue
    /// clicks are ignored.
    /// </summary>
    private bool gotoWatch;
    /// <summary>
    /// Set once a rewarded video completes; reported with the promotion tracking event on leaving.
    /// </summary>
    private bool watched;

    public GameObject Mask;
    public Button MaskButton;
    private GameObject UnlockPanel;
    private Text TitleText, ContentText;
    private SpriteRenderer IconImage;
    /// <summary>
    /// -1 ignores clicks while an unlock is being revealed, 0 waits for a click, and OnPointerUp
    /// sets 1 to advance to the next skill.
    /// </summary>
    private int clickType = -1;
    private Animator unlockAnimator;
    private List<SkillDescrConfig> unlockSkillConfigList;
    private HeroDataHolder hodler;
    private GoldAnimControler goldAnim;
    private Coroutine animationCor, showUnlockCor;

    /// <summary>
    /// targetEXP is total experience after the reward; upLvValue is the number of levels gained.
    /// </summary>
    private int targetEXP, upLvValue;
    private int SurplusEXP;
    /// <summary>
    /// Leftover experience in the final level and its bar fraction; the fraction is 1 when the
    /// final level is the max level.
    /// </summary>
    private float SurplusPercent;

    private void Awake()
    {
        int w = Screen.width;
        int h = Screen.height;
        Transform node = transform.Find("Window");
        float ratio = (float)w / (float)h;
        // Narrow screens shrink the window; 1024x768 gives 1.33 and is scaled to 0.8, while
        // 1920x1080 gives 1.78 and keeps full size.
        if (ratio <= 1.4f)
        {
            node.localScale = new Vector3(0.8f, 0.8f);
        }
    }

    private void OnEnable()
    {
        RegisterMsg();
    }

    private void Update()
    {
        // scr compares equal to null once the purchase panel object is destroyed; clearing toPanel
        // makes OnBack run only once per opening.
        if(toPanel && scr == null)
        {
            OnBack();
            toPanel = false;
        }
    }

    /// <summary>面板初始化</summary>
    public void Init(int beginLevel, int beginExp, int wave, int getGoldValue,int getExpValue,GameObject sam, List<SkillDescrConfig> unlockSkillConfigList)
    {
        this.unlockSkillConfigList = unlockSkillConfigList;
        LTLocalization.SetText(WaveText, string.Format(LTLocalization.GetText("Battle_FinishRoundDescr"), wave));
        animator.SetBool("Normal", true);
        LTLocalization.SetText(GoldText, getGoldValue.ToString());
        LTLocalization.SetText(EXPText, getExpValue.ToString());

        this.getExpValue = getExpValue;
        this.getGoldValue = getGoldValue;

        // Level table indexed by level - 1; each entry gives RequireExp (total needed for that
        // level) and ToNextLevelExp.
        hodler = JsonOperation.ReadHeroDataHolder();
        currExpValue = beginExp;
        level = beginLevel;
        levelIndex = level - 1;
        // For example, at level 3 with RequireExp 200 and beginExp 260, the surplus is 60; with
        // ToNextLevelExp 120 the bar starts at 0.5 and shows "50%".
        currSurplusEXP = currExpValue - hodler.AttributeData[levelIndex].RequireExp;
        SetLevelTextAndEffect(level, false);
        if (level < MonitorData.Instance.HeroMaxLevel)
        {
            currPercent = (float)currSurplusEXP / (float)hodler.AttributeData[levelIndex].ToNextLevelExp;
            EXPBarImage.fillAmount = currPercent;
            // The "p0" format gives a whole percent; removing spaces strips the gap some cultures
            // put before the % sign.
            LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ",string.Empty));
        }
        else
        {
            EXPBarImage.fillAmount = 1;
            LTLocalization.SetText(EXPBarText, "100%");
        }
        // The active scene name must match a SceneName member or Enum.Parse throws; the result is
        // used to reload this scene on restart.
        sceneName = (SceneName)System.Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
        AudioController.Instance.SoundPlay(AudioName.Victory_Open, transform);
        AudioController.Instance.BGMStop();
        if (AudioController.Instance.HasSound(AudioName.Footsteps, sam.transform))
        {
            AudioController.Instance.SoundStop(AudioName.Footsteps, sam.transform);
        }
        RestartBtn.onClick.AddListener(OnRestartClick);
        ContinueBtn.onClick.AddListener(OnContinnueClick);
        LTLocalization.GetText(RestartText,"Common_Restart");
        LTLocalization.GetText(ContinueText,"Common_Continue");
        // With no experience or no room to level, the skip mask and unlock panel are never shown,
        // so the promotion check is made here instead of at the end of ShowAllUnlock.
        bool hasAddition = CalculateTargetExpAndLevel();
        if (hasAddition)
        {
            MaskButton.gameObject.SetActive(true);
            MaskButton.onClick.AddListener(OnStopEvent);
            animationCor = StartCoroutine(ToTargetExpAndLevel());
        }
        else
        {
            //如果当前显示促销礼包，则需拉取
            if (PromotionDataInstance.Instance.NeedToDisplayGift(LevelManager.instance.CurrLevel))
            {
                SDKInterface.Instance().GetIapInfo(GetInstanceID());
            }
        }
        StartCoroutine(PlayRainbow());
        // The video offer doubles gold, so it is only checked for when gold was earned;
        // availability arrives later as a HasVideoResult message.
        if (getGoldValue > 0)
        {
            VideoBtn.onClick.AddListener(OnVideoButtonClick);
            SDKInterface.Instance().HasVideo(GetInstanceID());
        }
    }

    private void OnDestroy()
    {
        
        // Releases any pause held under this object's instance ID.
        TimeScaler.Instance.ResumeGame(GetInstanceID());
        UnRegisterMsg();
    }

    #region --经验条动画效果 --

    /// <summary>点击停止触发事件</summary>
    private void OnStopEvent()
    {
        MaskButton.gameObject.SetActive(false);
        // Only reachable when Init started the animation, because the mask button listener is
        // added in the same branch.
        StopCoroutine(animationCor);
        CompletedAnimation();
        //当解锁面板没显示，显示解锁面板
        if (showUnlockCor == null)
        {
            // The guard keeps the unlock sequence from starting twice if the animation already
            // reached its end.
            showUnlockCor = StartCoroutine(ShowAllUnlock());
        }
    }

    /// <summary>计算目标经验值、等级</summary>
    private bool CalculateTargetExpAndLevel()
    {
        // With no experience gained, Init skips the bar animation.
        if (getExpValue == 0)
            return false;
        bool hasNextLevel = level < MonitorData.Instance.HeroMaxLevel;       
        //当本级已到满级
        if (!hasNextLevel)
            return false;
        targetEXP = currExpValue + getExpValue;
        // Each passed threshold of the next level's RequireExp adds a level, stopping at the max
        // level. Example: level 3, 260 exp, gain 300 gives 560; with level 4 at 320, level 5 at
        // 480 and level 6 at 700, upLvValue ends at 2 (level 5).
        while (hasNextLevel && targetEXP >= hodler.AttributeData[levelIndex + 1 + upLvValue].RequireExp)
        {
            upLvValue++;
            hasNextLevel = (level + upLvValue) < MonitorData.Instance.HeroMaxLevel;
        }
        if (hasNextLevel)
        {
            // Continuing the example, 560 - 480 = 80 leftover, divided by level 5's ToNextLevelExp
            // for the bar fraction.
            SurplusEXP = targetEXP - hodler.AttributeData[levelIndex + upLvValue].RequireExp;
            SurplusPercent = (float)SurplusEXP / (float)hodler.AttributeData[levelIndex + upLvValue].ToNextLevelExp;
        }else
        {
            SurplusEXP = 0;
            SurplusPercent= 1;
        }       
        // Returns false only when no level was gained and nothing is left over.
        return !(upLvValue == 0 && SurplusEXP == 0);
    }

    /// <summary>执行升级动画</summary>
    private IEnumerator ToTargetExpAndLevel()
    {
        // One pass per level gained; each fills the bar to full, bumps the level text and effect,
        // then empties the bar.
        for (int i = 1; i <= upLvValue; i++)
        {
            //当前经验更接近上一等级时
            float duration = currPercent >= 0.5f ? 0.5f : 1;
            float lessPercent =  1- currPercent;
            // The text step is sized so it reaches full in about targetFrameRate frames; at 0.4
            // and 60 fps it steps 0.01 per frame, while the image follows its own tween.
            float frameValue = lessPercent / Application.targetFrameRate;
            Tweener tween = EXPBarImage.DOFillAmount(1, duration);
            while (currPercent < 1)
            {
                currPercent += frameValue;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }
            currPercent = 1;
            LTLocalization.SetText(EXPBarText,"100%");
            // Waiting for the tween keeps the level text from changing before the image is full.
            yield return tween.WaitForCompletion();
            // 等级加1
            SetLevelTextAndEffect(level + i, true);
            yield return Yielders.GetWaitForSeconds(LevelUpInterval);
            //多一级才需要重置
            if ((levelIndex + 1 + upLvValue) < MonitorData.Instance.HeroMaxLevel)
            {
                currPercent = 0;
                EXPBarImage.fillAmount = 0;
                LTLocalization.SetText(EXPBarText, "0%");
            }
        }
        yield return Yielders.GetWaitForSeconds(0.25f);
        //当升到满级后，将不执行该动画
        if ((levelIndex + 1 + upLvValue) < MonitorData.Instance.HeroMaxLevel)
        {
            float duration = currPercent >= 0.5f ? 0.5f : 1;
            // The step is again a share of the remaining distance per target frame, so the text
            // ends near SurplusPercent before being set to it exactly.
            float lessPercent = SurplusPercent - currPercent;
            float frameValue = lessPercent / Application.targetFrameRate;
            Tweener tween = EXPBarImage.DOFillAmount(SurplusPercent, duration);
            while (currPercent < SurplusPercent)
            {
                currPercent += frameValue;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }
            currPercent = SurplusPercent;
            LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ", string.Empty));
            yield return tween.WaitForCompletion();           
        }
        
        //当解锁面板没显示，显示解锁面板
        if (showUnlockCor == null)
        {
            // Reached on both the natural end and, through OnStopEvent, on a skip; the guard
            // starts the sequence once.
            showUnlockCor = StartCoroutine(ShowAllUnlock());
        }
    }

    /// <summary>显示所有解锁被动</summary>
    private IEnumerator ShowAllUnlock()
    {
        //只有表演升级的时候要显示
        // 显示解锁被动对应名称以及图片 循环动画以及播放音效 直至点击动画画面才结束
        if (MaskButton.isActiveAndEnabled)
        {
            // Hiding the skip button stops OnStopEvent from firing during the reveal.
            MaskButton.gameObject.SetActive(false);
        }      
        // This raises the Mask to the top so its clicks reach OnPointerUp while the panel shows.
        InitUnlockPanel();
        yield return null;
        UnlockPanel.SetActive(true);
        if (unlockSkillConfigList != null && unlockSkillConfigList.Count > 0)
        {
            for (int i = 0; i < unlockSkillConfigList.Count; i++)
            {
                // Icons are loaded by name from the skill config under this resource folder.
                Sprite sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + unlockSkillConfigList[i].Skill_SkillIcon);
                IconImage.sprite = sp;
                unlockAnimator.SetTrigger("Run");
                clickType = -1;
                LTLocalization.GetText(TitleText, "Game_UnlockSkill");
                LTLocalization.GetText(ContentText, unlockSkillConfigList[i].Skill_NameKey);
                AudioController.Instance.SoundPlay(AudioName.Victory_ShowUnlock, transform);
                // Clicks during this 0.75 s reveal are ignored because clickType is still -1.
                yield return Yielders.GetWaitForSeconds(0.75f);               
                clickType = 0;
                // Blocks until a release on the Mask sets clickType to 1.
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }
        // Returns the Mask to the bottom so it no longer catches clicks.
        Mask.transform.SetAsFirstSibling();
        UnlockPanel.SetActive(false);
        yield return null;
        if (PromotionDataInstance.Instance.NeedToDisplayGift(LevelManager.instance.CurrLevel))
        {
            SDKInterface.Instance().GetIapInfo(GetInstanceID());
        }
    }

    /// <summary>显示动画完毕后的数据</summary>
    private void CompletedAnimation()
    {
        // Jumps straight to the final level and leftover fraction; the tween is killed so it
        // cannot overwrite the fill afterwards.
        SetLevelTextAndEffect(level+upLvValue, true);
        if (DOTween.IsTweening(EXPBarImage))
        {
            DOTween.Kill(EXPBarImage);
        }
        EXPBarImage.fillAmount = SurplusPercent;
        LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ",string.Empty));
    }

    /// <summary>解锁被动显示面板的初始化</summary>
    private void InitUnlockPanel()
    {
        // The Mask goes above the rest of the panel before the unlock panel is created under this
        // object.
        Mask.transform.SetAsLastSibling();
        GameObject obj = Resources.Load<GameObject>("Prefabs/UI/Game/UnlockPanel");
        // A new panel instance is created on each call and parented to this object.
        UnlockPanel = Instantiate(obj, transform, false);
        TitleText = UnlockPanel.transform.Find("AboveCanvas/Tiltle/TitleText").GetComponent<Text>();
        ContentText = UnlockPanel.transform.Find("AboveCanvas/Content/ContentText").GetComponent<Text>();
        IconImage = UnlockPanel.transform.Find("AboveCanvas/Icon").GetComponent<SpriteRenderer>();
        unlockAnimator = UnlockPanel.GetComponent<Animator>();
    }
    #endregion--- end ---

    #region --获取内购信息相关--

    private void OnGetIAPinfo(params object[] paramList)
    {
        // Reply layout used here: [0] purchase dictionary, [2] a string passed on, [3] requesting
        // instance ID.
        int gid = (int)paramList[3];
        if (gid != GetInstanceID())
            return;
        data = (Dictionary<PurchaseType, string>)paramList[0];
        P = (string)paramList[2];
        // The level-up effect is hidden so it does not show over the purchase panel.
        if (lvUpEffect != null)
        {
            lvUpEffect.SetActive(false);
        }
        Mask.transform.SetAsLastSibling();
        scr= PurchasePanel.GetGo();
        PurchasePanelGo = scr.gameObject;
        scr.Init(data, P);
        // toPanel makes Update call OnBack once the panel is destroyed; the results window stays
        // hidden until then.
        toPanel = true;
        window.gameObject.SetActive(false);
    }

    private void OnBack()
    {
        // Undoes OnGetIAPinfo: lowers the Mask and shows the results window again.
        Mask.transform.SetAsFirstSibling();
        window.gameObject.SetActive(true);
    }

    private void OnGetIapinfoFaild(params object[] paramList)
    {
        // Failure replies carry the instance ID at [0]; this panel takes no further action on
        // them.
        int gid = (int)paramList[0];
        if (gid != this.GetInstanceID())
            return;
    }

    #endregion-- end --

    /// <summary>等级文字及特效</summary>
    private void SetLevelTextAndEffect(int levelValue, bool UpdateEffest)
    {
        string levelText = levelValue.ToString();
        LTLocalization.SetText(LevelText, levelText);
        if (UpdateEffest)
        {
            Debug.Log("更新等级特效");
            // The effect is created once under the window and replayed through its ParticleSystem
            // on each later level-up.
            if (lvUpEffect == null)
            {
                GameObject obj = Resources.Load<GameObject>(string.Format("Effects/{0}/{1}", "Common", "effect_shengji_ui"));
                lvUpEffect = Instantiate(obj, window, false);
                ps = lvUpEffect.GetComponent<ParticleSystem>();
            }
            ps.Play();
        }
    }

    #region --回调事件--

    public void OnRestartClick()
    {
        // Ignored for one second after a video is started.
        if (gotoWatch)
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        // Passing the current scene as the target reloads the same stage.
        LevelManager.instance.LeaveSceneLoad(sceneName, sceneName);
        if (hasVideo)
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
    }

    public void OnContinnueClick()
    {
        if (gotoWatch)
            return;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        LevelManager.instance.LeaveSceneLoad(SceneName.WorldMap, sceneName);
        // Tracking is sent only when a video was offered, with whether it was watched.
        if (hasVideo)
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
    }
    #endregion --回调事件--

    #region --虹彩效果--
    /// <summary>执行虹彩特效</summary>
    private IEnumerator PlayRainbow()
    {
        yield return Yielders.GetWaitForSeconds(0.5f);
        // SetUpdate(true) runs the shake on unscaled time, so it plays even when Time.timeScale is
        // zero.
        window.DOShakePosition(1, 5, 5).SetUpdate(true);
        Transform rainbow = transform.Find("Rainbow");
        rainbow.gameObject.SetActive(true);
        // After the opening sound has played, it is swapped for a looping victory sound.
        yield return Yielders.GetWaitForSeconds(10.5f);
        AudioController.Instance.SoundStop(AudioName.Victory_Open, transform);
        AudioController.Instance.SoundPlay(AudioName.Victory_Loop, transform, true);
    }
    #endregion --end--

    #region --观看视频时 --
    /// <summary> 看完广告后金币动画</summary>
    private GoldAnimControler GetGoldAnim()
    {
        // The controller is found once under the window and cached.
        if (null == goldAnim)
        {
            GameObject obj =  window.Find("GoldAnimControler").gameObject;
            goldAnim = obj.GetComponent<GoldAnimControler>();
        }
        return goldAnim;
    }

    private void OnVideoButtonClick()
    {
        if (gotoWatch)
            return;
        // Background music is paused for the ad and resumed in OnVideoCompleted.
        AudioController.Instance.BGMPause();
        SDKInterface.Instance().ShowVideoAd(GetInstanceID());
        StartCoroutine(GotoWatch());
    }

    private IEnumerator GotoWatch()
    {
        // Opens the one-second window during which the panel's buttons ignore clicks.
        gotoWatch = true;
        yield return Yielders.GetWaitForSeconds(1f);
        gotoWatch = false;
    }

    private void OnVideoCompleted(params object[] paramList)
    {
        // Reply layout: [0] instance ID, [1] whether the video was watched to the end.
        int insid = (int)paramList[0];
        if (GetInstanceID() != insid)
            return;
        AudioController.Instance.BGMPlay();
        bool cplt = (bool)paramList[1];
        if (cplt)
        {
            // Saves getGoldValue for gold again as the reward; once the coin animation finishes,
            // the label shows twice the earned amount.
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, getGoldValue);
            XmlOperation.WriteXmlFile();
            GetGoldAnim().Create(()=> 
            {
                LTLocalization.SetText(GoldText, (getGoldValue * 2).ToString());
            });
            // Hiding the button's parent stops the reward from being claimed twice.
            VideoBtn.transform.parent.gameObject.SetActive(false);
            watched = true;
        }
    }

    private void OnHasVideoResult(params object[] paramList)
    {
        int insid = (int)paramList[0];
        if (GetInstanceID() != insid)
            return;
        bool result = (bool)paramList[1];
        if (result)
        {
            // The video button's parent is shown only when the SDK reports a video for this panel.
            VideoBtn.transform.parent.gameObject.SetActive(true);
            hasVideo = true;
        }
    }

    #endregion --end--

    #region --IPointer函数--
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GameObject obj = eventData.pointerCurrentRaycast.gameObject;
        // Only releases whose raycast hits the Mask count, and only while an unlock waits for a
        // click.
        if (obj != Mask)
            return;

        if(clickType == 0) { clickType = 1; }
    }

    #endregion
    #region -消息注册-

    private void RegisterMsg()
    {
        // Each handler checks the instance ID in its message, so replies meant for other objects
        // are ignored.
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
}
