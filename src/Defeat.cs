/*
 * Runs the defeat screen. Init fills the labels, reads the hero data table and works out how many
 * levels the earned experience crosses. A coroutine then animates the experience bar one level at
 * a time and, when it ends, shows each newly unlocked skill in turn, waiting for a tap on Mask
 * between cards. Tapping MaskButton skips the bar animation and jumps to its final state. Video
 * and store results arrive as global messages, registered in OnEnable and removed in OnDestroy,
 * and each handler drops messages carrying another instance ID.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class Defeat : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver
{
    public Transform window;
    public Animator animator;
    public Text DefeatText;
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

    //解锁技能挑战面板
    public GameObject Mask;
    public Button MaskButton;
    private GameObject UnlockPanel;
    private Text TitleText;
    private Text ContentText;
    private SpriteRenderer IconImage;
    private Animator unlockAnimator;
    //实例化PurchasePanel,获得内购数据并显示
    private GameObject PurchasePanelGo;
    private Dictionary<PurchaseType, string> data;
    private string P;
    GameObject lvUpEffect;
    ParticleSystem ps;
    /// <summary>
    /// Unlock card state: -1 while a card is animating and taps are ignored, 0 while waiting for a
    /// tap, 1 once OnPointerUp has seen a tap on Mask, which releases ShowAllUnlock.
    /// </summary>
    int clickType = -1;
    SceneName sceneName;
    [Tooltip("连续升级的动画间隔时间")]
    private float LevelUpInterval = .75f;
    /// <summary>
    /// Must run before any coroutine here, because they read level, levelIndex, hodler, upLvValue
    /// and SurplusPercent set below. Passing the default sc makes the scene come from the active
    /// scene's name, which must parse as a SceneName member or Enum.Parse throws.
    /// </summary>
    public void Init(int beginLevel, int beginExp, int getGoldValue, int getExpValue, GameObject sam, List<SkillDescrConfig> unlockSkillConfigList, SceneName sc = SceneName.test)
    {
        this.unlockSkillConfigList = unlockSkillConfigList;

        LTLocalization.GetText(DefeatText, "Game_Fail");
        LTLocalization.SetText(GoldText, getGoldValue.ToString());
        LTLocalization.SetText(EXPText, getExpValue.ToString());
        this.getExpValue = getExpValue;
        this.getGoldValue = getGoldValue;
        hodler = JsonOperation.ReadHeroDataHolder();

        currExpValue = beginExp;
        level = beginLevel;
        levelIndex = level - 1;
        // Experience above the current level's threshold. For example, RequireExp 100 and beginExp
        // 130 give 30, and with ToNextLevelExp 60 the bar starts at 50%.
        int currExpSurplus = currExpValue - hodler.AttributeData[levelIndex].RequireExp;

        SetLevelTextAndEffect(level, false);

        if (level < MonitorData.Instance.HeroMaxLevel)
        {
            currPercent = (float)currExpSurplus / hodler.AttributeData[levelIndex].ToNextLevelExp;
            EXPBarImage.fillAmount = currPercent;
            // "p0" formats a whole-number percentage, and the space is stripped because some
            // cultures put one before the % sign.
            LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
        }
        else
        {
            EXPBarImage.fillAmount = 1f;
            LTLocalization.SetText(EXPBarText, "100%");
        }
        if (sc == SceneName.test)    //除了测试场景
        {
            sceneName = (SceneName)System.Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
        }
        else
        {
            sceneName = sc;
        }

        //音效
        AudioController.Instance.SoundPlay(AudioName.Defeat_Open, transform, false);
        AudioController.Instance.BGMStop();
        if (AudioController.Instance.HasSound(AudioName.Footsteps, sam.transform))
        {
            AudioController.Instance.SoundStop(AudioName.Footsteps, sam.transform);
        }
        RestartBtn.onClick.AddListener(OnRestartClick);
        ContinueBtn.onClick.AddListener(OnContinnueClick);
        LTLocalization.GetText(RestartText, "Game_SettingRetryButton");
        LTLocalization.GetText(ContinueText, "Common_Quit");
        // The bar animation, and with it the unlock panel, only starts when experience changes.
        // Otherwise ShowAllUnlock is never started, because only ToTargetExpAndLevel and
        // OnStopEvent start it.
        bool hasAddition = CalculateTargetExpAndLevel();
        if (hasAddition)
        {
            MaskButton.gameObject.SetActive(true);
            MaskButton.onClick.AddListener(OnStopEvent);
            animationCor = StartCoroutine(ToTargetExpAndLevel());
        }
        StartCoroutine(PlaySound());
        if (getGoldValue > 0)
        {
            VideoBtn.onClick.AddListener(OnVideoButtonClick);
            // The answer comes back as a HasVideoResult message, which is handled by
            // OnHasVideoResult.
            SDKInterface.Instance().HasVideo(GetInstanceID());
        }
    }
    IEnumerator PlaySound()
    {
        // The opening sound plays for this long before the looping track replaces it.
        yield return Yielders.GetWaitForSeconds(11.25f);
        AudioController.Instance.SoundStop(AudioName.Defeat_Open, transform);
        AudioController.Instance.SoundPlay(AudioName.Defeat_Loop, transform, true);
    }
    void OnDestroy()
    {
        UnRegisterMsg();
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        AudioController.Instance.SoundAllStop();
    }
    private int currExpValue;
    private float currPercent;
    /// <summary>
    /// 战斗获得的金币
    /// </summary>
    private int getGoldValue;
    /// <summary>
    /// 战斗获得的经验值
    /// </summary>
    private int getExpValue;
    private void OnStopEvent()
    {
        MaskButton.gameObject.SetActive(false);
        // animationCor is set whenever MaskButton is active, since both happen together in Init.
        // Stopping the coroutine midway leaves the bar partly filled, so CompletedAnimation writes
        // the final state.
        StopCoroutine(animationCor);
        CompletedAnimation();
        // ShowAllUnlock may already have been started by the end of ToTargetExpAndLevel, and this
        // check keeps it from running twice.
        if (showUnlockCor == null)
        {
            showUnlockCor = StartCoroutine(ShowAllUnlock());
        }
    }
    private int targetEXP;
    private int upLvValue;
    private int SurplusEXP;
    private float SurplusPercent;
    List<SkillDescrConfig> unlockSkillConfigList;
    /// <summary>
    /// 计算跨越几个等级及剩余可升级经验值
    /// </summary>
    /// <returns>布尔值表示有没有经验变化</returns>
    private bool CalculateTargetExpAndLevel()
    {
        if (getExpValue == 0)
        {
            return false;
        }
        bool canLvUp = level < MonitorData.Instance.HeroMaxLevel;
        if (!canLvUp)
        {
            return false;
        }
        targetEXP = currExpValue + getExpValue;
        while (canLvUp)
        {
            if (targetEXP >= hodler.AttributeData[(levelIndex + 1) + upLvValue].RequireExp)
            {
                upLvValue++;
                canLvUp = (level + upLvValue) < MonitorData.Instance.HeroMaxLevel;
            }
            else break;
        }
        if (canLvUp)
        {
            SurplusEXP = targetEXP - hodler.AttributeData[(levelIndex + upLvValue)].RequireExp;
            SurplusPercent = (float)SurplusEXP / hodler.AttributeData[(levelIndex + upLvValue)].ToNextLevelExp;
        }
        else
        {
            SurplusEXP = 0;
            SurplusPercent = 1;
        }
        // Returns false only when no level is crossed and nothing is left above the threshold.
        return (upLvValue == 0 && SurplusEXP == 0) ? false : true;
    }
    private HeroDataHolder hodler;
    private GoldAnimControler goldAnim;
    Coroutine animationCor;
    Coroutine showUnlockCor;
    /// <summary>
    /// For each crossed level, the bar fills to 1 while the label counts up frame by frame. Then
    /// the level text and effect update, there is a pause, and the bar resets to 0. A final pass
    /// fills the bar to SurplusPercent.
    /// </summary>
    IEnumerator ToTargetExpAndLevel()
    {
        for (int i = 1; i <= upLvValue; i++)
        {
            // A bar already at least half full gets the shorter tween.
            float duration = currPercent >= .5f ? .5f : 1f;
            float lessPercent = 1 - currPercent;
            // The label steps by the remaining share divided by targetFrameRate each frame, so it
            // needs about targetFrameRate frames whatever the tween lasts. For example, starting
            // at 0.4 with a rate of 60 gives steps of 0.01 over 60 frames.
            float perFramePigPercent = lessPercent / Application.targetFrameRate;
            Tween tween = EXPBarImage.DOFillAmount(1, duration);
            while (currPercent < 1)
            {
                currPercent += perFramePigPercent;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }
            currPercent = 1;
            LTLocalization.SetText(EXPBarText, "100%");
            yield return tween.WaitForCompletion();
            SetLevelTextAndEffect(level + i, true);
            yield return Yielders.GetWaitForSeconds(LevelUpInterval);
            // This checks the final level, not the level just reached. When the final level is the
            // maximum, the bar stays full through every remaining iteration.
            if (levelIndex + 1 + upLvValue < MonitorData.Instance.HeroMaxLevel)
            {
                currPercent = 0;
                EXPBarImage.fillAmount = 0;
                LTLocalization.SetText(EXPBarText, "0%");
            }
        }
        //剩余经验值动画
        yield return Yielders.GetWaitForSeconds(.25f);
        // At the maximum level SurplusPercent is 1 and the bar is already full, so this pass is
        // skipped.
        if (levelIndex + 1 + upLvValue < MonitorData.Instance.HeroMaxLevel)
        {
            int toNextValue = hodler.AttributeData[levelIndex + upLvValue].ToNextLevelExp;
            float duration = currPercent >= .5f ? .5f : 1f;
            float lessPercent = SurplusPercent - currPercent;
            float perFramePigPercent = lessPercent / Application.targetFrameRate;
            Tween tween = EXPBarImage.DOFillAmount(SurplusPercent, duration);
            while (currPercent < SurplusPercent)
            {
                currPercent += perFramePigPercent;
                LTLocalization.SetText(EXPBarText, currPercent.ToString("p0").Replace(" ", string.Empty));
                yield return null;
            }
            currPercent = SurplusPercent;
            LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ", string.Empty));
            yield return tween.WaitForCompletion();
        }
        if (showUnlockCor == null)
        {
            showUnlockCor = StartCoroutine(ShowAllUnlock());
        }
    }
    private void CompletedAnimation()
    {
        // Plays the level effect once, for the final level only, instead of once per level
        // crossed.
        SetLevelTextAndEffect(level + upLvValue, true);
        // The fill tween must be killed, or it would overwrite the fill amount set below on later
        // frames.
        if (DOTween.IsTweening(EXPBarImage, false))
        {
            DOTween.Kill(EXPBarImage, false);
        }
        EXPBarImage.fillAmount = SurplusPercent;
        LTLocalization.SetText(EXPBarText, SurplusPercent.ToString("p0").Replace(" ", string.Empty));
    }
    IEnumerator ShowAllUnlock()
    {
        if (MaskButton.isActiveAndEnabled)
        {
            MaskButton.gameObject.SetActive(false);
        }
        InitUnlockPanel();
        // The newly instantiated panel gets one frame before it is activated.
        yield return null;
        UnlockPanel.SetActive(true);
        //遍历列表并播放动画
        if (unlockSkillConfigList != null && unlockSkillConfigList.Count > 0)
        {
            // Each skill loads its icon from Resources by icon name and retriggers the card
            // animation. Taps are ignored for 0.75 seconds, then the loop waits until a tap on
            // Mask sets clickType to 1.
            for (int i = 0; i < unlockSkillConfigList.Count; i++)
            {
                Sprite sp = Resources.Load<Sprite>("Sprite/SkillPicture/" + unlockSkillConfigList[i].Skill_SkillIcon);
                IconImage.sprite = sp;
                unlockAnimator.SetTrigger("Run");
                clickType = -1;
                LTLocalization.GetText(TitleText, "Game_UnlockSkill");
                LTLocalization.GetText(ContentText, unlockSkillConfigList[i].Skill_NameKey);
                yield return Yielders.GetWaitForSeconds(0.75f);
                clickType = 0;
                while (clickType != 1)
                {
                    yield return null;
                }
            }
        }
        // Mask moves back behind the window, and the panel is hidden but kept.
        Mask.transform.SetAsFirstSibling();
        UnlockPanel.SetActive(false);
        yield return null;
    }
    private void OnTipsTagBtnClick()
    {
    }
    public void OnContinnueClick()
    {
        // gotoWatch blocks leaving the scene during the second after the video button is pressed.
        if (gotoWatch)
        {
            return;
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, this.transform, false);
        LevelManager.instance.LeaveSceneLoad(SceneName.WorldMap, sceneName);
        if (hasVideo)
        {
            // Reports whether the offered double-reward video was watched. This is sent only if
            // the SDK said a video was available.
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
        }
    }
    public void OnRestartClick()
    {
        if (gotoWatch)
        {
            return;
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, this.transform, false);
        // Restart loads the same scene it leaves.
        LevelManager.instance.LeaveSceneLoad(sceneName, sceneName);
        if (hasVideo)
        {
            TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionDoubleVideo, watched);
        }
    }
    private GoldAnimControler GetGoldAnim()
    {
        if (goldAnim == null)
        {
            // Looked up by name once and cached, so the window must have a child with this name.
            GameObject go = window.Find("GoldAnimControler").gameObject;
            goldAnim = go.GetComponent<GoldAnimControler>();
        }
        return goldAnim;
    }
    /// <summary>
    /// 看视频按钮
    /// </summary>
    private void OnVideoButtonClick()
    {
        if (gotoWatch)
        {
            return;
        }
        AudioController.Instance.BGMPause();
        // The outcome arrives later as a VideoWatchCompleted message.
        SDKInterface.Instance().ShowVideoAd(GetInstanceID());
        StartCoroutine(GotoWatch());
    }
    private bool gotoWatch;
    private bool watched;
    /// <summary>
    /// Locks all three buttons' handlers for one second and disables the video button.
    /// </summary>
    private IEnumerator GotoWatch()
    {
        gotoWatch = true;
        VideoBtn.enabled = false;
        yield return Yielders.GetWaitForSeconds(1);
        gotoWatch = false;
        VideoBtn.enabled = true;
    }
    /// <summary>
    /// paramList[0] is the requesting instance ID and paramList[1] is whether the reward was
    /// earned.
    /// </summary>
    private void OnVideoCompleted(object[] paramList)
    {
        int instanceID = (int)paramList[0];
        if (instanceID != GetInstanceID())
        {
            return;
        }
        AudioController.Instance.BGMPlay();
        bool remunerate = (bool)paramList[1];
        if (remunerate)
        {
            // Saves another getGoldValue of gold and, after the gold animation, the label shows
            // twice the battle gold. The video button's parent is hidden, so the reward cannot be
            // claimed again from this screen.
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, getGoldValue);
            XmlOperation.WriteXmlFile();
            GetGoldAnim().Create(() =>
            {
                LTLocalization.SetText(GoldText, (getGoldValue * 2).ToString());
            });
            VideoBtn.transform.parent.gameObject.SetActive(false);
            watched = true;
        }
    }
    /// <summary>
    /// paramList[0] is the instance ID and paramList[1] is whether a video is available. Only a
    /// true answer reveals the video button and enables the tracking event on leaving.
    /// </summary>
    private void OnHasVideoResult(object[] paramList)
    {
        int instanceID = (int)paramList[0];
        if (instanceID != GetInstanceID())
        {
            return;
        }
        bool ret = (bool)paramList[1];
        if (ret)
        {
            hasVideo = true;
            VideoBtn.transform.parent.gameObject.SetActive(true);
        }
    }
    private void InitUnlockPanel()
    {
        // Mask becomes the last sibling so it draws above the window and receives the taps
        // ShowAllUnlock waits for.
        Mask.transform.SetAsLastSibling();
        GameObject Unlock = Resources.Load<GameObject>("Prefabs/UI/Game/UnlockPanel");
        UnlockPanel = Instantiate(Unlock, transform, false);
        TitleText = UnlockPanel.transform.Find("AboveCanvas/Tiltle/TitleText").GetComponent<Text>();
        ContentText = UnlockPanel.transform.Find("AboveCanvas/Content/ContentText").GetComponent<Text>();
        IconImage = UnlockPanel.transform.Find("AboveCanvas/Icon").GetComponent<SpriteRenderer>();
        unlockAnimator = UnlockPanel.GetComponent<Animator>();
    }
    /// <summary>
    /// 获取应用商店信息
    /// </summary>
    /// <param name="paramList"></param>
    private void OnGetIAPinfo(object[] paramList)
    {
        int instanceID = (int)paramList[3];
        if (instanceID != GetInstanceID())
        {
            return;
        }
        data = (Dictionary<PurchaseType, string>)paramList[0];
        string currencyCode = (string)paramList[1];
        P = (string)paramList[2];
        if (lvUpEffect != null)
        {
            lvUpEffect.SetActive(false);
        }
        Mask.transform.SetAsLastSibling();
        scr = PurchasePanel.GetGo();
        // 先打开（渲染），再执行生命周期函数OnEnable->Refresh
        PurchasePanelGo = scr.gameObject;
        scr.Init(data, P);
        toPanel = true;
        window.gameObject.SetActive(false);
    }
    bool toPanel;
    PurchasePanel scr;
    /// <summary>
    /// Undoes OnGetIAPinfo's layout: Mask goes behind the window again and the window reappears.
    /// </summary>
    private void OnBack()
    {
        Mask.transform.SetAsFirstSibling();
        window.gameObject.SetActive(true);
    }
    /// <summary>
    /// 获取失败
    /// </summary>
    /// <param name="paramList"></param>
    private void OnGetIapinfoFaild(object[] paramList)
    {
        int instanceID = (int)paramList[0];
        if (instanceID != GetInstanceID())
        {
            return;
        }
    }
    bool hasVideo;
    /// <summary>
    /// 设置等级文本以及由此引发的特效
    /// </summary>
    /// <param name="levelValue">等级数值</param>
    /// <param name="UpdateEffest">更新特效</param>
    private void SetLevelTextAndEffect(int levelValue, bool UpdateEffest)
    {
        string levelText = levelValue.ToString();
        LTLocalization.SetText(LevelText, levelText);
        if (UpdateEffest)
        {
            Debug.Log("更新等级特效");
            // The effect is created once under the window and reused; later calls only replay its
            // particles.
            if (lvUpEffect == null)
            {
                GameObject levelUpGO = Resources.Load<GameObject>("Effects/Common/effect_shengji_ui");
                lvUpEffect = Instantiate(levelUpGO, window, false);
                ps = lvUpEffect.GetComponent<ParticleSystem>();
            }
            ps.Play();
        }
    }
    private int level;
    /// <summary>
    /// 等级索引为：(level - 1)
    /// </summary>
    private int levelIndex;
    /// <summary>
    /// Left empty but required, because Unity's event system only sends OnPointerUp to objects that
    /// also handle pointer down.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {

    }
    public void OnPointerUp(PointerEventData eventData)
    {
        // Only a release whose raycast hit Mask counts, and it only advances clickType during the
        // waiting phase.
        GameObject go = eventData.pointerCurrentRaycast.gameObject;
        if (go != Mask)
        {
            return;
        }
        if (clickType == 0)
        {
            clickType = 1;
        }
    }
    private void RegisterMsg()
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
    private void Awake()
    {
        // 屏幕UI适配
        int width = Screen.width;
        int height = Screen.height;
        Transform findChild = this.transform.Find("Window");
        // Narrow aspect ratios shrink the window. For example, 1024x768 gives 1.33, so the window
        // is scaled to 80%.
        if (((float)width / height) <= 1.4f)
        {
            findChild.localScale = new Vector3(0.8f, 0.8f);
        }
    }
    private void OnEnable()
    {
        RegisterMsg();
    }
    private void Update()
    {
        // Polls for the purchase panel's destruction. Unity's overloaded equality makes scr
        // compare equal to null once its object is destroyed, so OnBack then runs once.
        if (toPanel && scr == null)
        {
            OnBack();
            toPanel = false;
        }
    }
}
