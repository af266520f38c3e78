/*
 * Runs the in-battle heads-up display: health, energy, round count, a countdown timer that shakes
 * when time runs low, mission tips and achievement rows, plus the pause, speed-up and tower-base
 * buttons. Init must run first, because it loads the stage data, fills the texts, wires the button
 * and Escape callbacks and registers for the tips-opened message that OnDestroy unregisters. Each
 * frame Update calls TimerRun, which counts currTime down against totalTime and fires the SetTimer
 * callback once when it reaches zero. Pausing opens a settings panel built from a prefab on first
 * use; its close, exit and restart callbacks resume time under this component's instance ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUITitle : MonoBehaviour, IMsgSender, IMsgReceiver
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static GameUITitle instance;
    
    [HideInInspector] public bool isDisplay2;
    /// <summary>
    /// SetActive shows the corner groups only when both its argument and this flag are true.
    /// </summary>
    [HideInInspector] public bool isDisplay = true;
    [HideInInspector] private bool BTIsActive = true;
    /// <summary>
    /// Denominator of the round text; it stays -1 until Init sets it.
    /// </summary>
    [HideInInspector] private int maxRound = -1;
    /// <summary>
    /// One-based level number (Init's lvIndex + 1), used to read the stage data.
    /// </summary>
    [HideInInspector] private int levelIndex = -1;
    /// <summary>
    /// Holds only 1 or 2; OnSpeedUpButtonClick flips between them.
    /// </summary>
    [HideInInspector] private float currSpeed = 1;
    /// <summary>
    /// Degrees per second about Z for the speed-up highlight; Init replaces it with minus half the
    /// configured UI rotate speed.
    /// </summary>
    [HideInInspector] private float rotateSpeed = -30;

    /// <summary>
    /// Remaining seconds at or below which TimerRun starts the shake sequence.
    /// </summary>
    [HideInInspector]
    public int TipsLimit = 20;
    
    #region 所有UI对象

    public Transform LeftTop;
    public Transform RightTop;

    public Text HealthText;
    public Text EnergyText;
    public GameObject TimerGo;
    public RectTransform TimerRect;
    public Text TimerText;
    public CanvasGroup TimerCG;
    public Text RoundText;
    public Button PauseButton;

    public Button MissionTipsButton;
    public Button SpeedUpButton;
    public Image SpeedUpImage;
    public Sprite NormalSpeedSp;
    public Sprite SpeedUpSp;
    public Transform lightTr;
    /// <summary>
    /// The timer's resting position, captured in TimerInit and restored by ResetPosition before
    /// each new countdown.
    /// </summary>
    private Vector3 oriPosition = Vector3.zero;
    public Image MissionTipsImage;
    public Text MissionTipsText1;
    public Text MissionTipsText2;
    public Text MissionTipsText3;
    public Text MissionTipsText0;
    public Text MissionTipsValueText1;
    public Text MissionTipsValueText2;
    public Text MissionTipsValueText3;
    public Text MissionTipsValueText0;
    public CanvasGroup MissiontTipsCG;
    public Button BTActiveBtn;
    public Image TimerValueImage;
    /// <summary>
    /// Bar colour saved by TimerWarring and put back by StopTimerWarring.
    /// </summary>
    private Color oriColor;
    /// <summary>
    /// Horizontal distance of each shake leg; ShakeDealt below is each leg's duration in seconds.
    /// </summary>
    public float ShakeOffect = 5;
    public float ShakeDealt = 0.25f;
    private Tweener colorTweener;

    public GameObject SettingPanelPrefab;

    /// <summary>
    /// Created on the first pause and reused afterwards, only hidden on close.
    /// </summary>
    private SettingPanel settingPanel;

    #endregion

    #region 成就面板

    public Transform ContentTextParent;

    public Transform valueTextParent;

    /// <summary>
    /// Loaded at most once per component and shared by Init, InitMissionTips and the integer
    /// overloads of Mis2Update and Mis3Update.
    /// </summary>
    private SceneDataHolder stageHolder;

    #endregion

    private float oriTimerWidth;
    private Vector2 v2;
    /// <summary>
    /// Handle to the running energy count-up, kept so a newer one can stop it.
    /// </summary>
    private Coroutine energyCor;

    /// <summary>
    /// Maps an achievement key to its row text; the count of entries gives the next child index to
    /// use.
    /// </summary>
    private Dictionary<string, Text> AchiToContentTextDict;

    private Dictionary<string, Text> AchiToValueTextDict;
    /// <summary>
    /// Looping shake sequence built by TimerInit; it stays paused until time runs low.
    /// </summary>
    private Sequence tween;

    private System.Action TimerOverAction;

    /// <summary>
    /// Full countdown length, used for the fill ratio; zero or below (-1 here) means no countdown
    /// runs.
    /// </summary>
    private int totalTime;

    private float currTime;

    #region 生命周期

    private void Awake()
    {
        instance = this;
        // Runs in Awake so the corner scale is applied before the first frame draws.
        CheckResolution();
    }

    private void Update()
    {
        TimerRun();
        if (lightTr != null && lightTr.gameObject.activeInHierarchy)
        {
            lightTr.Rotate(0, 0, rotateSpeed * Time.deltaTime);
        }
    }

    public virtual void Init(LevelManager lvM, int lvIndex, 
                             int InitHealthValue, 
                             int InitEnergyValue, 
                             int InitMaxRound, 
                             bool isFightMode, System.Action ac)
    {
        // For example, lvIndex 0 reads the stage data for level 1.
        levelIndex = lvIndex + 1;
        if (stageHolder == null)
        {
            stageHolder = JsonOperation.ReadSceneDataHolder(levelIndex);
        }
        LTLocalization.SetText(HealthText, InitHealthValue.ToString());
        LTLocalization.SetText(EnergyText, InitEnergyValue.ToString());
        // Fight mode hides the health group; every other mode hides the timer group.
        if(isFightMode)
        {
            CanvasGroup cg = HealthText.transform.parent.GetComponent<CanvasGroup>();
            cg.alpha = 0;
        }
        else
        {
            CanvasGroup cg = TimerCG;
            cg.alpha = 0f;
        }
        maxRound = InitMaxRound;
        SetRoundText(0, lvM.isEndleddMode);
        MissionTipsButton.onClick.AddListener(OnTipsButtonClick);
        PauseButton.onClick.AddListener(OnPauseButtonClick);
        // Escape goes to the same pause handler; OnPauseButtonClick removes this binding while the
        // panel is open, and CloseSettingPanel adds it back.
        InputManager.Instance.AddNormalAction(InputType.EscUp, OnPauseButtonClick);
        if(SpeedUpButton != null)
        {
            SpeedUpButton.onClick.AddListener(OnSpeedUpButtonClick);
        }
        BTActiveBtn.onClick.AddListener(OnBTActiveClick);

        // Endless mode has no missions, so the tips are hidden and the speed-up button and its
        // highlight take the tips button's place.
        if (LevelManager.instance.isEndleddMode)
        {
            MissiontTipsCG.alpha = 0;
            MissionTipsButton.gameObject.SetActive(false);
            SpeedUpButton.transform.localPosition = MissionTipsButton.transform.localPosition;
            lightTr.transform.localPosition = MissionTipsButton.transform.localPosition;
        }
        else
        {
            InitMissionTips();
        }
        SetTimerValue("0:00", 0);
        rotateSpeed = -MonitorData.Instance.UIRotateSpeed * 0.5f;
        // Registers last, once the tips panel exists, so the tips-opened broadcasts from other
        // panels can close it.
        ReceiveMsg();

        ac?.Invoke();
    }

    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    #endregion

    #region 按钮回调

    private void OnSpeedUpButtonClick()
    {
        // The highlight is visible only at double speed.
        if (currSpeed == 1)
        {
            currSpeed = 2;
            SpeedUpImage.sprite = SpeedUpSp;
            lightTr.gameObject.SetActive(true);
        }
        else
        {
            currSpeed = 1;
            SpeedUpImage.sprite = NormalSpeedSp;
            lightTr.gameObject.SetActive(false);
        }

        // The request is keyed by the button's instance ID, so TimeScaler can hold it apart from
        // other requests.
        TimeScaler.Instance.SetTimeScale(SpeedUpButton.gameObject.GetInstanceID(), currSpeed, false);
    }
    /// <summary>
    /// 设置当前波数/总波数 或者 数值
    /// </summary>
    /// <param name="currRound"></param>
    public void SetRoundText(int currRound, bool endless = false)
    {
        string content;
        // For example, round 3 of 10 shows "3 / 10"; in endless mode it shows just "3".
        if (!endless)
        {
            content = $"{currRound} / {maxRound}";
        }
        else
        {
            content = $"{currRound}";
        }
        LTLocalization.SetText(RoundText, content);
    }

    /// <summary>
    /// 生命值
    /// </summary>
    /// <param name="targetValue"></param>
    /// <param name="advance"></param>
    public void SetHealthText(int targetValue, bool advance = false)
    {
        // The count-up starts from the number currently shown, so the text must hold a plain
        // integer or int.Parse throws.
        if (advance)
        {
            int curr = int.Parse(HealthText.text);
            StartCoroutine(AdvanceValue(HealthText, targetValue, curr));
        }
        else
        {
            LTLocalization.SetText(HealthText, targetValue.ToString());
        }
    }

    /// <summary>
    /// 时间
    /// </summary>
    /// <param name="content"></param>
    /// <param name="percent"></param>
    public void SetTimerValue(string content, float percent = 0)
    {
        LTLocalization.SetText(TimerText, content);
        // fillAmount uses 0 to 1, so percent is the remaining share of the time.
        TimerValueImage.fillAmount = percent;
    }
    
    /// <summary>
    /// 能量
    /// </summary>
    /// <param name="targetValue"></param>
    /// <param name="advance"></param>
    public void SetEnergyValue(int targetValue, bool advance = false)
    {
        if (advance)
        {
            int curr = int.Parse(EnergyText.text);
            // Stops any earlier count-up first so that two coroutines never write the same text.
            if (energyCor != null)
            {
                StopCoroutine(energyCor);
            }

            energyCor = StartCoroutine(AdvanceValue(EnergyText, targetValue, curr));
        }
        else
        {
            LTLocalization.SetText(EnergyText, targetValue.ToString());
        }
    }
    #endregion

    #region 成就
    /// <summary>
    /// Rows are children placed ahead of time under the parent; the one at index is switched on and
    /// reused.
    /// </summary>
    private Text GetContentText(int index)
    {
        Transform tr = ContentTextParent.GetChild(index);
        tr.gameObject.SetActive(true);

        return tr.GetComponent<Text>();
    }

    private Text GetValueText(int index)
    {
        Transform tr = valueTextParent.GetChild(index);
        tr.gameObject.SetActive(true);
        return tr.GetComponent<Text>();
    }

    public void AddAchiTitle(string key, string content, string value)
    {
        if (AchiToContentTextDict == null)
        {
            AchiToContentTextDict = new Dictionary<string, Text>();
            AchiToValueTextDict = new Dictionary<string, Text>();
        }

        Text text;
        // Both parents use the same index, so the third new key fills child 2 of each; a repeated
        // key is ignored and keeps its first content.
        int currCount = AchiToContentTextDict.Count;

        if (!AchiToContentTextDict.ContainsKey(key))
        {
            text = GetContentText(currCount);
            text.text = content;
            AchiToContentTextDict.Add(key, text);

            text = GetValueText(currCount);
            text.text = value;
            AchiToValueTextDict.Add(key, text);
        }
    }

    /// <summary>
    /// AddAchiTitle must have run at least once, because the dictionaries are created there;
    /// unknown keys are ignored.
    /// </summary>
    public void SetAchiTitle(string key, string value)
    {
        if (AchiToValueTextDict.ContainsKey(key))
        {
            AchiToValueTextDict[key].text = value;
        }
    }
    #endregion

    #region 干舌排版
    private void OnBTActiveClick()
    {
        // BTIsActive ends up equal to the new value of TowerBaseIsActive.
        if (LevelManager.instance.TowerBaseIsActive)
        {
            BTIsActive = false;
        }
        else
        {
            BTIsActive = true;
        }
        LevelManager.instance.TowerBaseIsActive = !LevelManager.instance.TowerBaseIsActive;
    }

    #endregion

    #region 任务界面
    /// <summary>
    /// 任务奖励面板点击方法
    /// </summary>
    private void OnTipsButtonClick()
    {
        // Only an alpha of exactly 0 counts as closed, so a click during a fade-in closes the
        // panel again.
        if(MissiontTipsCG.alpha == 0)
        {
            SetFadeAnimation(MissiontTipsCG, 1);
            // Sends this component's ID so other tips panels close (see OnOtherTipsOpened).
            QMsgDispatcher.SendGlobalMsg(this, MsgName.InfoTipsOpend, new object[] { this.GetInstanceID() });
        }
        else
        {
            SetFadeAnimation(MissiontTipsCG, 0);
        }
    }

    protected virtual void OnPauseButtonClick()
    {
        // Ignored while the panel mask is still fading or the level is not running, so the panel
        // can't reopen halfway through its animation.
        if((settingPanel != null && DOTween.IsTweening(settingPanel.mask)) || !LevelManager.instance.IsRunning)
        {
            return;
        }

        // A speed of 0 means the game is already paused, so nothing opens.
        if (TimeScaler.Instance.Speed == 0)
        {
            return;
        }

        InputManager.Instance.RemoveNormalAction(InputType.EscUp, OnPauseButtonClick);

        if (settingPanel == null)
        {
            settingPanel = Instantiate(SettingPanelPrefab, transform, false).GetComponent<SettingPanel>();
            // Both the close and the last callback go to CloseSettingPanel.
            settingPanel.Init(CloseSettingPanel, OnExitButtonClick, OnRestartButtonClick, CloseSettingPanel);
        }

        AudioController.Instance.SoundAllPause();
        // Pauses under this instance ID; the close, exit and restart paths resume with the same
        // ID.
        TimeScaler.Instance.PauseGame(GetInstanceID(), false);
        settingPanel.gameObject.SetActive(true);
        settingPanel.Open();
        AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, transform, false, true, 0, true, 1f);
    }

    void CloseSettingPanel()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        StartCoroutine(SettingYieldLeave());
        InputManager.Instance.AddNormalAction(InputType.EscUp, OnPauseButtonClick);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
    }

    /// <summary>
    /// Waits out the 0.5 second mask fade before disabling the panel, so the fade is visible.
    /// </summary>
    IEnumerator SettingYieldLeave()
    {
        settingPanel.animator.SetTrigger("Back");
        settingPanel.mask.DOFade(0, 0.5f);
        yield return Yielders.GetWaitForSeconds(0.5f);
        settingPanel.gameObject.SetActive(false);
    }

    void OnExitButtonClick()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.ExitGame);
        
        // The active scene name must match a SceneName member, or Enum.Parse throws
        // ArgumentException.
        SceneName currScene = (SceneName)System.Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
        LevelManager.instance.LeaveSceneLoad(SceneName.WorldMap, currScene);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
    }

    void OnRestartButtonClick()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.ExitGame);
        
        // A restart counts as a failure only when the time since the game started exceeds the
        // configured threshold; the tracking calls then use the one-based level.
        bool isFail = LevelManager.instance.GetTimeSpaceFormGameStart() > MonitorData.Instance.IsNotFightFail;
        if (isFail)
        {
            TrackEvent.Instance.TrackLevelInfo(LevelManager.instance.CurrLevel + 1, MonitorData.Instance.difficulty,2);
            TrackEvent.Instance.TrackTowerSelection(LevelManager.instance.CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.TrackSkillSelection(LevelManager.instance.CurrLevel + 1, MonitorData.Instance.difficulty);
            TrackEvent.Instance.PointLvFail(LevelManager.instance.CurrLevel + 1);
        }

        SceneName currScene = (SceneName)System.Enum.Parse(typeof(SceneName), SceneManager.GetActiveScene().name);
        // Loads the current scene again, with the same scene as both source and target.
        LevelManager.instance.LeaveSceneLoad(currScene, currScene);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0, false, 1f);
    }

    private void TimerInit()
    {
        v2 = TimerValueImage.rectTransform.sizeDelta;
        oriTimerWidth = v2.x;
        oriPosition = TimerRect.localPosition;
        // Both targets come from the position at build time, so with x 100, offset 5 and 0.25 s
        // the timer moves to 95 and then to 105, looping forever; auto-kill is off so the sequence
        // can be paused and replayed.
        Sequence se = DOTween.Sequence();
        se.Append(TimerRect.DOLocalMoveX(TimerRect.localPosition.x - ShakeOffect, ShakeDealt))
            .Append(TimerRect.DOLocalMoveX(TimerRect.localPosition.x + ShakeOffect, ShakeDealt))
            .SetAutoKill(false).SetLoops(-1);

        se.Pause();
        tween = se;
    }
    /// <summary>
    /// 设置计时器
    /// </summary>
    /// <param name="time"></param>
    public void SetTimer(int time, System.Action a)
    {
        if (tween == null)
        {
            TimerInit();
        }
        // Stops any shake and recentres the timer before the new countdown starts.
        tween.Pause();
        ResetPosition();
        TimerOverAction = null;
        TimerOverAction = a;
        totalTime = time;
        currTime = time;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Extending both values lowers the fill ratio: 30 of 60 seconds left becomes 60 of 90 after
    /// adding 30.
    /// </summary>
    public void AddTime(int time)
    {
        totalTime += time;
        currTime += time;
    }

    public void TimerTurnBack(float duration)
    {
        if (tween == null)
        {
            TimerInit();
        }
        tween.Pause();
        ResetPosition();

        // Setting -1 stops TimerRun; the bar then animates back to full over duration while the
        // text reads 0:00.
        totalTime = -1;
        LTLocalization.SetText(TimerText, "0:00");
        TimerValueImage.DOFillAmount(1, duration);
    }

    public bool TimerIsRunning()
    {
        return totalTime > 0 && TimerText != null && TimerGo.activeInHierarchy;
    }

    public void StopTimer(bool setFalse = true)
    {
        if (this.tween != null)
        {
            if (this.tween.IsPlaying())
            {
                this.tween.Pause();
            }
        }
    }
    private void ResetPosition()
    {
        this.TimerRect.localPosition = this.oriPosition;
    }
    /// <summary>
    /// 计时器刷新
    /// </summary>
    private void TimerRun()
    {
        // Counts only while the level runs, using Time.deltaTime, so Unity's time scale speeds up
        // or halts the countdown.
        if (totalTime > 0 && LevelManager.instance.IsRunning)
        {
            currTime -= Time.deltaTime;
            if (currTime <= 0)
            {
                // Setting -1 first means the callback fires only once, even if it calls SetTimer
                // again.
                totalTime = -1;
                SetTimerValue("0:00", 0);
                if (TimerOverAction != null)
                {
                    TimerOverAction.Invoke();
                }
            }
            else
            {
                // Truncates the seconds: 75.6 s becomes 75, shown as "1:15", with a fill of 75.6 /
                // totalTime.
                int ceilTime = (int) currTime;
                int min = ceilTime / 60;
                int ec = ceilTime % 60;
                float per = currTime / totalTime;
                string content = string.Format("{0}:{1:00}", min, ec);
                SetTimerValue(content, per);
                if (currTime <= TipsLimit)
                {
                    // Starts the shake once; the countdown itself never pauses it again.
                    if (!tween.IsPlaying())
                    {
                        tween.Play();
                    }
                }
            }
        }
    }
    public void TimerWarring()
    {
        oriColor = TimerValueImage.color;
        totalTime = -1;
        TimerValueImage.fillAmount = 1;
        // Stops the countdown, fills the bar and pulses it to red and back each second;
        // SetUpdate(true) keeps the pulse going while the game is paused.
        colorTweener = TimerValueImage.DOColor(Color.red, 1).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.Linear);
    }
    public void StopTimerWarring()
    {
        colorTweener.Kill();
        TimerValueImage.color = oriColor;
    }
    public void TipsOnGameStart()
    {
        StartCoroutine(YieldToTips());
    }

    /// <summary>
    /// Opens the tips at game start and announces it, then after 3 seconds closes them only if they
    /// are still fully open.
    /// </summary>
    IEnumerator YieldToTips()
    {
        SetFadeAnimation(MissiontTipsCG, 1);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.InfoTipsOpend, new object[] { this.GetInstanceID() });
        yield return Yielders.GetWaitForSeconds(3);
        if (MissiontTipsCG.alpha == 1)
        {
            SetFadeAnimation(MissiontTipsCG, 0);
        }
    }
    protected virtual void InitMissionTips()
    {
        if (stageHolder == null)
        {
            stageHolder = JsonOperation.ReadSceneDataHolder(levelIndex);
        }
        LTLocalization.SetText(MissionTipsText0, stageHolder.GetMissionDescr(0));
        // Gives text such as "description(tag)"; an unlisted difficulty leaves the tag empty.
        string NiduStr = "{0}({1})";
        string NaduText = string.Empty;
        switch (MonitorData.Instance.difficulty)
        {
            case GameDifficulty.easy:
                NaduText = LTLocalization.GetText("Battle_EasyTag", false);
                break;
            case GameDifficulty.normal:
                NaduText = LTLocalization.GetText("Battle_NormalTag", false);
                break;
            case GameDifficulty.challenge:
                NaduText = LTLocalization.GetText("Battle_ChallengeTag", false);
                break;
            default:
                break;
        }

        string missionText = string.Format(NiduStr, stageHolder.GetMissionDescr(1), NaduText);
        LTLocalization.SetText(MissionTipsText1, missionText);
        LTLocalization.SetText(MissionTipsText2, stageHolder.GetMissionDescr(2));
        LTLocalization.SetText(MissionTipsText3, stageHolder.GetMissionDescr(3));
        // Each row compares text plus value width to the running maximum but stores text width +
        // 105: text 200 and value 80 gives 280 > 0, so 305; a next row of 150 + 100 = 250 keeps
        // 305.
        float maxWidth = 0;
        maxWidth = (MissionTipsText1.preferredWidth + MissionTipsValueText1.preferredWidth) > maxWidth ?
                    MissionTipsText1.preferredWidth + 105 : maxWidth;
        maxWidth = (MissionTipsText2.preferredWidth + MissionTipsValueText2.preferredWidth) > maxWidth ?
                    MissionTipsText2.preferredWidth + 105 : maxWidth;
        maxWidth = (MissionTipsText3.preferredWidth + MissionTipsValueText3.preferredWidth) > maxWidth ?
                    MissionTipsText3.preferredWidth + 105 : maxWidth;

        // Each mission text is sized to its preferred width so its value text can follow it.
        Vector2 v2 = MissionTipsText1.rectTransform.sizeDelta;
        v2.x = MissionTipsText1.preferredWidth;
        MissionTipsText1.rectTransform.sizeDelta = v2;

        v2 = MissionTipsText2.rectTransform.sizeDelta;
        v2.x = MissionTipsText2.preferredWidth;
        MissionTipsText2.rectTransform.sizeDelta = v2;

        v2 = MissionTipsText3.rectTransform.sizeDelta;
        v2.x = MissionTipsText3.preferredWidth;
        MissionTipsText3.rectTransform.sizeDelta = v2;

        // The background gets a 50 unit margin, for example 305 + 50 = 355.
        maxWidth += 50;
        v2 = MissionTipsImage.rectTransform.sizeDelta;
        v2.x = maxWidth;
        MissionTipsImage.rectTransform.sizeDelta = v2;

        MissiontTipsCG.alpha = 0f;
    }


    private void OnOtherTipsOpened(object[] paramList)
    {
        // Broadcasts carry the sender's instance ID; this panel's own broadcast is skipped.
        int insId = (int)paramList[0];
        if(insId != this.GetInstanceID() && MissiontTipsCG.alpha != 0)
        {
            SetFadeAnimation(MissiontTipsCG, 0);
        }
    }

    private void SetFadeAnimation(CanvasGroup cg, float targetValue)
    {
        // Returns early when already at the target; otherwise any running fade is completed so the
        // new one starts from a settled value, and SetUpdate(true) lets it run while paused.
        if (cg.alpha == targetValue)
        {
            return;
        }

        if (DOTween.IsTweening(cg))
        {
            DOTween.Complete(cg);
        }
        cg.DOFade(targetValue, MonitorData.Instance.UIChangeDuration).SetUpdate(true);
    }
    /// <summary>
    /// 生命值更新的动画
    /// </summary>
    /// <param name="target"></param>
    /// <param name="targetValue"></param>
    /// <param name="oriValue"></param>
    /// <returns></returns>
    private IEnumerator AdvanceValue(Text target, int targetValue, int oriValue)
    {
        // The step per frame is the difference divided by the target frame rate: 100 to 160 at 60
        // fps moves 1 per frame over 60 frames. Equal values skip the loop, and the last line
        // snaps to the exact target.
        float less = (targetValue - oriValue);
        float f = less / Application.targetFrameRate;
        float theValue = oriValue;
        while ((theValue < targetValue && f > 0) || (theValue > targetValue && f < 0))
        {
            theValue += f;
            LTLocalization.SetText(target, theValue.ToString("0"));
            yield return null;
        }

        LTLocalization.SetText(target, targetValue.ToString());
        energyCor = null;
    }

    public virtual void SetActive(bool set, bool set2 = false)
    {
        // Both corner groups follow set, but stay hidden whenever isDisplay is false.
        LeftTop.gameObject.SetActive(set && isDisplay);
        RightTop.gameObject.SetActive(set && isDisplay);
    }

    public void SetWindowTo(UIMoveDirection dir, GameObject go, bool set)
    {

    }


    /// <summary>
    /// 第一个任务的数值修改
    /// </summary>
    /// <param name="content"></param>
    public void Mis1Update(string content = null)
    {
        // A null content leaves the text unchanged.
        if (content!=null)
        {
            LTLocalization.SetText(MissionTipsValueText1, content);
        }
    }

    public void Mis1Update(bool compele)
    {
        if (compele)
        {
            LTLocalization.GetText(MissionTipsValueText1, "Common_Achieved");
        }
        else
        {
            // A mission not yet done shows as "0 / 1".
            LTLocalization.SetText(MissionTipsValueText1, "0 / 1");
        }
    }

    /// <summary>
    /// 第二个任务的数值修改
    /// </summary>
    /// <param name="content"></param>
    public void Mis2Update(bool compele, string content = null)
    {
        if (content != null)
        {
            LTLocalization.SetText(MissionTipsValueText2, content);
        }
        else
        {
            // The maximum is read fresh from the stage data of the current level, one-based, on
            // each call.
            string maxV = JsonOperation.ReadSceneDataHolder(LevelManager.instance.CurrLevel + 1).MissionValue2.ToString();
            string curValue;
            if (compele)
            {
                curValue = LTLocalization.GetText("Common_Achieved");
            }
            else
            {
                curValue = string.Format("0 / {0}", maxV);
            }
            LTLocalization.SetText(MissionTipsValueText2, curValue);
        }
    }
    public void Mis2Update(int value, string max = null)
    {
        // Uses the cached stage data when max is null: value 2 with a MissionValue2 of 5 shows "2
        // / 5".
        string maxV = max == null ? stageHolder.MissionValue2.ToString() : max;
        string curValue = string.Format("{0} / {1}", value, maxV);
        LTLocalization.SetText(MissionTipsValueText2, curValue);
    }
    /// <summary>
    /// 第三个任务的数值修改
    /// </summary>
    /// <param name="content"></param>
    public void Mis3Update(bool compele, string content = null)
    {
        if (content != null)
        {
            LTLocalization.SetText(MissionTipsValueText3, content);
        }
        else
        {
            // Reads the third mission's maximum fresh from the stage data, as Mis2Update does for
            // the second.
            string maxV = JsonOperation.ReadSceneDataHolder(LevelManager.instance.CurrLevel + 1).MissionValue3.ToString();
            string curValue;
            if (compele)
            {
                curValue = LTLocalization.GetText("Common_Achieved");
            }
            else
            {
                curValue = string.Format("0 / {0}", maxV);
            }
            LTLocalization.SetText(MissionTipsValueText3, curValue);
        }
    }

    public void Mis3Update(int value, string max = null)
    {
        // With max null, value 1 and a MissionValue3 of 4 give "1 / 4".
        string maxV = max == null ? stageHolder.MissionValue3.ToString() : max;
        string curValue = string.Format("{0} / {1}", value, maxV);
        LTLocalization.SetText(MissionTipsValueText3, curValue);
    }

    private void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;

        // Shrinks the corner groups on narrower screens: ratio up to 1.4 gives 0.62, up to 1.78
        // gives 0.82, up to 2 gives 0.93; wider screens keep their scale. 1920x1080 is 1.777, so
        // 0.82.
        float ratio = width / height;
        if (ratio <= 1.4f)
        {
            Vector3 v = new Vector3(0.62f, 0.62f, 1f);
            this.LeftTop.localScale = v;
            this.RightTop.localScale = v;
        }
        else if (ratio <= 1.78f)
        {
            Vector3 v = new Vector3(0.82f, 0.82f, 1f);
            this.LeftTop.localScale = v;
            this.RightTop.localScale = v;
        }
        else if (ratio <= 2f)
        {
            Vector3 v = new Vector3(0.93f, 0.93f, 1f);
            this.LeftTop.localScale = v;
            this.RightTop.localScale = v;
        }
    }

    protected void ReceiveMsg()
    {
        // Pairs with UnReceiveMsg, which OnDestroy calls.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.InfoTipsOpend, OnOtherTipsOpened);
    }

    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.InfoTipsOpend);
    }
    #endregion
}
