/*
 * Drives a level-briefing popup for the world map. SetScene opens it for one scene and fills in
 * the mini map image, title, star grade, mode tag, and the selected build and skill icons. It then
 * shows either the per-difficulty mission panel or an endless-mode panel, and tweens a mask and
 * the window into view. The difficulty tabs change currDiff and call SetMissionContent, which also
 * replaces the battle button's listener, so a click runs whatever listener the most recent refresh
 * chose. The battle, item-area and skill-area buttons write the chosen scene, origin and
 * difficulty into MonitorData and then invoke callbacks stored on the first SetScene. Closing
 * slides the window away, hides it and hands control back to WorldMap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// MonoBehaviour holding the popup's scene references; all state below is per instance and is
/// rebuilt on each SetScene rather than cleared on close.
/// </summary>
public class Battle : MonoBehaviour
{
	public float curveDuration = 0.25f;
	public Transform window;
	public Image mask;
	public AnimationCurve curve;
    public GameObject NormalContent;
    public GameObject EndlessContent;
    public Text LevelTitleText;
    public Transform MiniMapTransform;

    /// <summary>
    /// Star grade display; SetScene shows the first 0 to 3 of these to match the saved grade.
    /// </summary>
    public Image LeftStarImage;
    public Image MiddleStarImage;
    public Image RightStarImage;

    public GameObject NormalParent;
    public GameObject ChallengeParent;
    public GameObject ChallengeRibbonGo;

    /// <summary>
    /// Difficulty tabs; SetMissionContent swaps their sprites and text colors so exactly one looks
    /// pressed.
    /// </summary>
    public Button EasyTagButton;
    public Button NormalTagButton;
    public Button ChallengeTagButton;

    public Text EasyTagText;
    public Text NormalTagText;
    public Text ChallengeTagText;

    public Image EasyTagImage;
    public Image NormalTagImage;
    public Image ChallengeTagImage;

	public Button CloseButton;
    public Image Award01Image;
    public Image Award02Image;
    public Image Award03Image;
    public Text Mission01ContentText;
    public Text Mission02ContentText;
    public Text Mission03ContentText;
    public Text Mis01CompletedText;
    public Text Mis02CompletedText;
    public Text Mis03CompletedText;
    public Button SkillAreaButton;
    public Button ItemAreaButton;
    public Button ToBattleButton;

	/// <summary>
	/// Five build slots and two skill slots, filled from the saved loadout by SetSeletionBuild and
	/// SetSeletionSkill.
	/// </summary>
	public Image ItemIcon01Image;
	public Image ItemIcon02Image;
	public Image ItemIcon03Image;
	public Image ItemIcon04Image;
	public Image ItemIcon05Image;
	public Image SkillIcon01Image;
	public Image SkillIcon02Image;

    public Sprite AwardUnCompleteSp;
    public Sprite AwardCompletedSp;
    public Sprite ChallengeRuleSp;
    public Sprite SkillLockSp;
    /// <summary>
    /// The normal tab uses the second pressed/unpressed pair, while easy and challenge use the
    /// first pair.
    /// </summary>
    public Sprite ModePressSprite;
    public Sprite ModeUnPressSprite;
    public Sprite ModePressSprite2;
    public Sprite ModeUnPressSprite2;
    public Color SeletcModeColor;
    public Color UnSeletcModeColor;
    public Image FightModeTag;
	public Text FightModeTagText;
    public Sprite fightSp;
    public Sprite claseisSp;

    public Text WaveInfoText;
    public Text EndlessInfo1Text;
    public Text EndlessInfo2Test;
    public Text ToBattleText;

    /// <summary>
    /// Tip group faded in and out by the tweener sequence when the battle button is blocked by a
    /// challenge rule.
    /// </summary>
    public RectTransform unusedTipsTransform;
    public Text unusedText;
    public CanvasGroup unusedCG;
    public GameObject misssion1Go;

    public Sprite easyHealthSp;
    public Sprite easyArrmorSp;
    public Sprite normalHealthSp;
    public Sprite normalArrmorSp;

    /// <summary>
    /// Guards Init so button listeners are added only once, however many times SetScene runs.
    /// </summary>
    private bool isInited = false;
    private GameDifficulty currDiff;
    private SceneName currScene;
	private SceneName FormScene;
	/// <summary>
	/// currLevel comes from the targetLoadLevel argument and drives the title, grade and endless
	/// check; levelIndex is parsed from the scene name and drives the mini map and scene data.
	/// </summary>
	private int currLevel;
    private int levelIndex;

    /// <summary>
    /// Callbacks taken from the first SetScene call; see the null checks there.
    /// </summary>
    private UnityAction loadSceneAction;
    private UnityAction loadSamlabAction;
    private UnityAction loadShopAction;

    private GameObject currMiniMap;

    /// <summary>
    /// Scene data for the open level, read in SetScene and used later by SetMissionContent for the
    /// challenge rules.
    /// </summary>
    private SceneDataHolder currSceneDataHolder;
	/// <summary>
	/// Paused, reusable sequence for the blocked-battle tip, built once in Init.
	/// </summary>
	private Sequence tweener;
	/// <summary>
	/// Mask alpha as it was when Init ran, so that opening fades the mask back to its authored
	/// value after closing faded it to 0.
	/// </summary>
	private float oriAphla;

	/// <summary>
	/// True between SetScene and close; Update reads it so Escape closes only an open popup.
	/// </summary>
	private bool opened;

    public void Awake()
    {
        // Scales the window once for the screen aspect ratio; later resolution changes are not
        // reapplied.
        CheckResolution();
    }

    /// <summary>
    /// Opens the popup for a scene. The scene name must be "Level" followed by digits, because
    /// int.Parse throws on anything else. Example: Level3 gives levelIndex 3, so the mini map child
    /// named "3" is reused or created.
    /// </summary>
    public void SetScene(SceneName scene, int targetLoadLevel, UnityAction LoadScene, UnityAction LoadSamlab, UnityAction LoadHero, SceneName form)
    {
		// Init must run first, because it captures oriAphla, which the fade at the end depends on.
		if(!isInited)
		{
			Init();
		}

		opened = true;
		mask.gameObject.SetActive(true);
		window.gameObject.SetActive(true);

        // Removing "Level" leaves only the number; for example Level12 becomes "12", which parses
        // to 12.
        levelIndex = int.Parse(scene.ToString().Replace("Level", string.Empty));
        currLevel = targetLoadLevel;
        currScene = scene;
        // Each callback is stored only while its field is still null, so the actions passed on the
        // first call stay in use and later arguments are ignored.
        if (loadSceneAction == null)
        {
            loadSceneAction = LoadScene;
        }
        if (loadSamlabAction == null)
        {
            loadSamlabAction = LoadSamlab;
        }
        if (loadShopAction == null)
        {
            loadShopAction = LoadHero;
        }
		FormScene = form;

        // Mini map children are named by level index, so each level's image prefab is instantiated
        // once and only toggled afterwards.
        Transform currMi = MiniMapTransform.Find(levelIndex.ToString());
        if (currMi == null)
        {
            // Hides the previously shown level's image before adding the new one under the same
            // parent.
            if (this.currMiniMap != null)
            {
                this.currMiniMap.gameObject.SetActive(false);
            }
            GameObject go = Resources.Load<GameObject>("Prefabs/UI/BattleImage/" + levelIndex);
            GameObject currMiniMap = Instantiate<GameObject>(go, MiniMapTransform, false);
            // Stripping "(Clone)" makes the instance's name equal levelIndex, so the Find above
            // locates it on later openings.
            currMiniMap.name = currMiniMap.name.Replace("(Clone)", string.Empty);
            this.currMiniMap = currMiniMap;

			Button imgBtn = currMiniMap.GetComponent<Button>();
			// The listener invokes ToBattleButton at click time, so clicking the map image runs
			// whichever battle listener is set then, including the blocked-challenge one.
			imgBtn.onClick.AddListener(() => ToBattleButton.onClick.Invoke());
        }
        else
        {
            currMiniMap.SetActive(false);
            currMi.gameObject.SetActive(true);
            currMiniMap = currMi.gameObject;
        }

        // A saved unlock value of 2 or more marks the challenge as finished and shows the ribbon.
        bool isChallengeFinfished = XmlOperation.LoadUnlockLevelValue(targetLoadLevel) >= 2;
        ChallengeRibbonGo.SetActive(isChallengeFinfished);

		LTLocalization.GetText(LevelTitleText, string.Format("Common_Level{0}_Title", currLevel));

        currSceneDataHolder = JsonOperation.ReadSceneDataHolder(levelIndex);
        // When IsFightMode is true the tag gets claseisSp and the "WolrdMap_BattleSurvivalMode"
        // text; otherwise it gets fightSp and "WolrdMap_BattleClassicMode".
        bool isFight = currSceneDataHolder.IsFightMode;
        if (isFight)
        {
            FightModeTag.sprite = claseisSp;
            LTLocalization.GetText(FightModeTagText, "WolrdMap_BattleSurvivalMode");
        }
        else
        {
            FightModeTag.sprite = fightSp;
            LTLocalization.GetText(FightModeTagText, "WolrdMap_BattleClassicMode");
        }

        SetSeletionBuild();
        SetSeletionSkill();

        // Only the level equal to MonitorData's endlessLevelIndex uses the endless panel; every
        // other level shows the grade and mission panel.
        if (currLevel != MonitorData.Instance.endlessLevelIndex)
        {
            NormalContent.SetActive(true);
            EndlessContent.SetActive(false);

            // The saved grade picks how many stars show. A value outside 0 to 3 matches no case
            // and leaves the stars as the previous opening set them.
            switch (XmlOperation.LoadLevelGradeValue(currLevel))
            {
                case 0:
                    LeftStarImage.gameObject.SetActive(false);
                    MiddleStarImage.gameObject.SetActive(false);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 1:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(false);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 2:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(true);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 3:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(true);
                    RightStarImage.gameObject.SetActive(true);
                    break;
            }
            // Each opening starts on the easy tab; SetMissionContent then rebinds the battle
            // button for that difficulty.
            currDiff = GameDifficulty.easy;
            SetMissionContent();
        }
        else
        {
            // The endless prefab is instantiated only while EndlessContent is still empty, so the
            // content is built once.
            if (EndlessContent.transform.childCount == 0)
            {
                EndlessInit();
            }
            // The battle listener is rebound here because SetMissionContent does not run for the
            // endless level, and the listener from an earlier challenge refresh could still be
            // attached.
            ToBattleButton.onClick.RemoveAllListeners();
            ToBattleButton.onClick.AddListener(OnToBattleBtnClick);
            NormalContent.SetActive(false);
            EndlessContent.SetActive(true);
        }

		// The mask fades back to its stored alpha while the window slides to y = 0 after a 0.1
		// second delay, reversing the close animation.
		mask.DOFade(oriAphla, curveDuration);
		window.DOLocalMoveY(0, curveDuration).SetEase(curve).SetDelay(0.1f);
	}

    /// <summary>
    /// Coroutine form of the content setup in SetScene, spread over several frames with a one-frame
    /// yield before each stage. It does not set opened, store callbacks or hook the mini map
    /// button.
    /// </summary>
    private IEnumerator YiledSetContent(int targetLoadLevel)
    {
        yield return null;
        Transform currMi = MiniMapTransform.Find(levelIndex.ToString());
        if (currMi == null)
        {
            if (this.currMiniMap != null)
            {
                this.currMiniMap.gameObject.SetActive(false);
            }
            GameObject go = Resources.Load<GameObject>("Prefabs/UI/BattleImage/" + levelIndex);
            GameObject currMiniMap = Instantiate<GameObject>(go, MiniMapTransform, false);
            currMiniMap.name = currMiniMap.name.Replace("(Clone)", string.Empty);
            this.currMiniMap = currMiniMap;
        }
        else
        {
            currMiniMap.SetActive(false);
            currMi.gameObject.SetActive(true);
            currMiniMap = currMi.gameObject;
        }

        bool isChallengeFinfished = XmlOperation.LoadUnlockLevelValue(targetLoadLevel) >= 2;
        ChallengeRibbonGo.SetActive(isChallengeFinfished);

        LTLocalization.GetText(LevelTitleText, string.Format("Common_Level{0}_Title", currLevel));

        currSceneDataHolder = JsonOperation.ReadSceneDataHolder(levelIndex);
        bool isFight = currSceneDataHolder.IsFightMode;
        if (isFight)
        {
            FightModeTag.sprite = claseisSp;
            LTLocalization.GetText(FightModeTagText, "WolrdMap_BattleSurvivalMode");
        }
        else
        {
            FightModeTag.sprite = fightSp;
            LTLocalization.GetText(FightModeTagText, "WolrdMap_BattleClassicMode");
        }

        yield return null;
        SetSeletionBuild();
        SetSeletionSkill();

        yield return null;
        // Here the endless check compares against the fixed level 11 rather than MonitorData's
        // endlessLevelIndex.
        if (currLevel != 11)
        {
            NormalContent.SetActive(true);
            EndlessContent.SetActive(false);

            switch (XmlOperation.LoadLevelGradeValue(currLevel))
            {
                case 0:
                    LeftStarImage.gameObject.SetActive(false);
                    MiddleStarImage.gameObject.SetActive(false);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 1:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(false);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 2:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(true);
                    RightStarImage.gameObject.SetActive(false);
                    break;
                case 3:
                    LeftStarImage.gameObject.SetActive(true);
                    MiddleStarImage.gameObject.SetActive(true);
                    RightStarImage.gameObject.SetActive(true);
                    break;
            }
            currDiff = GameDifficulty.easy;
            SetMissionContent();
        }
        else
        {
            if (EndlessContent.transform.childCount == 0)
            {
                EndlessInit();
            }
            NormalContent.SetActive(false);
            EndlessContent.SetActive(true);
        }

        yield return null;
        mask.DOFade(oriAphla, curveDuration);
        // The window slides without a delay here, because the preceding yield already spaces it
        // after the content work.
        window.DOLocalMoveY(0, curveDuration).SetEase(curve);
    }

	void Update()
	{
		// Escape acts as the close button, but only while the popup is open.
		if(opened && Input.GetKeyDown(KeyCode.Escape))
		{
			OnCloseBtnClick();
		}
	}

	/// <summary>
	/// Coroutine that fades the mask, waits 0.1 seconds, then slides the window in; this is the
	/// same timing SetScene gets with SetDelay.
	/// </summary>
	IEnumerator Enter()
	{
		mask.DOFade(oriAphla, curveDuration);

		yield return Yielders.GetWaitForSeconds(0.1f);

		window.DOLocalMoveY(0, curveDuration).SetEase(curve);
	}

    /// <summary>
    /// Refreshes the loadout icons and, except on level 11, the mission panel. It keeps the current
    /// difficulty instead of resetting it to easy.
    /// </summary>
    public void ResetScene()
    {
        SetSeletionBuild();
        SetSeletionSkill();
        if (currLevel != 11)
        {
            SetMissionContent();
        }
    }

    /// <summary>
    /// Run once through the isInited guard; calling it again would add a second copy of every
    /// button listener.
    /// </summary>
    public void Init()
	{
        LTLocalization.GetText(ToBattleText, "Battle_ToBattle");
        LTLocalization.GetText(EasyTagText, "Battle_EasyTag");
        LTLocalization.GetText(NormalTagText, "Battle_NormalTag");
        LTLocalization.GetText(ChallengeTagText, "Battle_ChallengeTag");
        // Type 0 is the default tip text; SetMissionContent replaces it with the turret or trap
        // message when a challenge blocks the battle.
        SetChallengeUnlockText(0);

        LTLocalization.GetText(Mis01CompletedText, "Common_Achieved");
        LTLocalization.GetText(Mis02CompletedText, "Common_Achieved");
        LTLocalization.GetText(Mis03CompletedText, "Common_Achieved");

        EasyTagButton.onClick.AddListener(OnEasyTagClick);
        NormalTagButton.onClick.AddListener(OnNormalTagClick);
        ChallengeTagButton.onClick.AddListener(OnChallengeTagClick);
        CloseButton.onClick.AddListener(OnCloseBtnClick);
        SkillAreaButton.onClick.AddListener(OnSkillAreaBtnClick);
        ItemAreaButton.onClick.AddListener(OnItemAreaBtnClick);

        // Must be read before any fade runs, so it holds the mask alpha authored on the prefab.
        oriAphla = mask.color.a;
		tweener = DOTween.Sequence();
		// The tip fades in over UIChangeDuration, holds for 1 second, then plays backwards because
		// the two Yoyo loops reverse it. SetAutoKill(false) keeps the sequence alive so Restart
		// can replay it, and Pause stops it from playing on creation.
		tweener.Append(unusedCG.DOFade(1f, MonitorData.Instance.UIChangeDuration).SetEase(Ease.OutCirc)).
            SetAutoKill(false).AppendInterval(1f).SetLoops(2, LoopType.Yoyo).Pause();
		isInited = true;
    }

    /// <summary>
    /// Builds the endless panel from its prefab and rebinds the text fields to the new instance's
    /// children found by path, replacing the inspector references.
    /// </summary>
    private void EndlessInit()
    {
        GameObject go = Resources.Load<GameObject>("Prefabs/UI/WorldMap/EndlessContent");
        GameObject dg = Instantiate<GameObject>(go, EndlessContent.transform, false);
        WaveInfoText = dg.transform.Find("WaveInfo").GetComponent<Text>();
        EndlessInfo1Text = dg.transform.Find("Info1/Description").GetComponent<Text>();
        EndlessInfo2Test = dg.transform.Find("Info2/Description").GetComponent<Text>();

        LTLocalization.GetText(WaveInfoText, "Mission_EndlessDescr");
        // Formats the localized max-round template with the MaxWave value from saved hero info.
        LTLocalization.SetText(EndlessInfo1Text, (string.Format(LTLocalization.GetText("Mission_EndlessMaxRoundDescr"),
            XmlOperation.LoadHeroInfoData()[HeroInfomationType.MaxWave])));
        // The endless panel always allows starting the battle, so the plain start listener
        // replaces whatever was bound before.
        ToBattleButton.onClick.RemoveAllListeners();
        ToBattleButton.onClick.AddListener(OnToBattleBtnClick);
    }

    /// <summary>
    /// Shows the mission panel for currDiff and decides what the battle button does. This is the
    /// only place the normal panel rebinds it, so it must run after any difficulty change.
    /// </summary>
    private void SetMissionContent()
    {
        if (currDiff == GameDifficulty.easy)
        {
            ChallengeParent.SetActive(false);
            NormalParent.SetActive(true);

            ChallengeTagImage.sprite = ModeUnPressSprite;
            ChallengeTagText.color = UnSeletcModeColor;

            EasyTagImage.sprite = ModePressSprite;
            EasyTagText.color = SeletcModeColor;

            NormalTagImage.sprite = ModeUnPressSprite2;
            NormalTagText.color = UnSeletcModeColor;

            // Percentages use the "p0" format with spaces removed; for example 0.25 becomes "25 %"
            // and then "25%" before being inserted into the localized rule.
            string easyString1 = string.Format(LTLocalization.GetText("Mission_CasualRule1"), MonitorData.Instance.displayEasyHealth.ToString("p0").Replace(" ", string.Empty));
            string easyString2 = string.Format(LTLocalization.GetText("Mission_CasualRule2"), MonitorData.Instance.displayEastArrmor.ToString("p0").Replace(" ", string.Empty));
            LTLocalization.SetText(Mission02ContentText, easyString1);
            LTLocalization.SetText(Mission03ContentText, easyString2);
            Award02Image.sprite = easyHealthSp;
            Award03Image.sprite = easyArrmorSp;

            ToBattleButton.onClick.RemoveAllListeners();
            ToBattleButton.onClick.AddListener(OnToBattleBtnClick);
        }
        else if (currDiff == GameDifficulty.normal)
        {
            ChallengeParent.SetActive(false);
            NormalParent.SetActive(true);

            ChallengeTagImage.sprite = ModeUnPressSprite;
            ChallengeTagText.color = UnSeletcModeColor;

            EasyTagImage.sprite = ModeUnPressSprite;
            EasyTagText.color = UnSeletcModeColor;

            NormalTagImage.sprite = ModePressSprite2;
            NormalTagText.color = SeletcModeColor;

            LTLocalization.GetText(Mission02ContentText, "Mission_NormalRule1");
            LTLocalization.GetText(Mission03ContentText, "Mission_NormalRule2");
            Award02Image.sprite = normalHealthSp;
            Award03Image.sprite = normalArrmorSp;

            ToBattleButton.onClick.RemoveAllListeners();
            ToBattleButton.onClick.AddListener(OnToBattleBtnClick);
        }
        else
        {
            // The challenge panel replaces the normal one; each of its children is a slot whose
            // child 0 is the description text and whose child 1 is a rule icon.
            ChallengeParent.SetActive(true);
            NormalParent.SetActive(false);

            ChallengeTagImage.sprite = ModePressSprite;
            ChallengeTagText.color = SeletcModeColor;

            EasyTagImage.sprite = ModeUnPressSprite;
            EasyTagText.color = UnSeletcModeColor;

            NormalTagImage.sprite = ModeUnPressSprite2;
            NormalTagText.color = UnSeletcModeColor;

            int type = 0;
            int valueType = 0;
            float value = 0;
            int bannedType = 0;
            // Slot i reads rule i from the scene data. If there are more than three slots, the
            // extra slots reuse the last values read.
            for (int i = 0; i < ChallengeParent.transform.childCount; i++)
            {
                Transform ts = ChallengeParent.transform.GetChild(i);
                // Removes the icon left by the previous refresh. Destroy takes effect at the end
                // of the frame, so child 0 still resolves to the description below.
                if (ts.childCount > 1)
                {
                    Destroy(ts.GetChild(1).gameObject);
                }
                switch (i)
                {
                    case 0:
                        type = currSceneDataHolder.ChallengeType1;
                        valueType = currSceneDataHolder.ChallengeValueType1;
                        value = currSceneDataHolder.ChallengeValue1;
                        break;
                    case 1:
                        type = currSceneDataHolder.ChallengeType2;
                        valueType = currSceneDataHolder.ChallengeValueType2;
                        value = currSceneDataHolder.ChallengeValue2;
                        break;
                    case 2:
                        type = currSceneDataHolder.ChallengeType3;
                        valueType = currSceneDataHolder.ChallengeValueType3;
                        value = currSceneDataHolder.ChallengeValue3;
                        break;
                }
                string tempName = SceneDataHolder.ChallengeTypeToName(type);
                // The icon prefab is chosen by rule type, and the description key is
                // "Mission_ChallengeRule" plus the type; for example type 6 gives
                // "Mission_ChallengeRule6" filled with the formatted value.
                GameObject go3 = Resources.Load<GameObject>("Prefabs/UI/WorldMap/" + tempName);
                GameObject currMiniMap = Instantiate<GameObject>(go3, ts, false);
                currMiniMap.name = currMiniMap.name.Replace("(Clone)", string.Empty);
                Text description = ts.GetChild(0).GetComponent<Text>();
                string valString = SceneDataHolder.ChallengeValueString(valueType, value);
                string missionKey = "Mission_ChallengeRule" + type;
                LTLocalization.SetText(description, string.Format(LTLocalization.GetText(missionKey), valString));

                // If any rule has type 6, the battle is blocked when a tower build is equipped;
                // otherwise, if any rule has type 7, it is blocked when a trap build is equipped.
                // Type 6 wins when both are present.
                if (currSceneDataHolder.ChallengeType1 == 6 || currSceneDataHolder.ChallengeType2 == 6 || 
                    currSceneDataHolder.ChallengeType3 == 6)
                {
                    Dictionary<ItemName, string> dic = XmlOperation.LoadSeletionBuildInfo();
                    foreach (string value2 in dic.Values)
                    {
                        // "Null" marks an empty build slot and is skipped.
                        if (value2 != "Null")
                        {
                            LabType type2 = GetBuildTypeWithName(value2);
                            if (type2 == LabType.TowerItem)
                            {
                                bannedType = 1;
                            }
                        }
                    }
                }
                else if (currSceneDataHolder.ChallengeType1 == 7 || currSceneDataHolder.ChallengeType2 == 7 ||
                    currSceneDataHolder.ChallengeType3 == 7)
                {
                    Dictionary<ItemName, string> dic = XmlOperation.LoadSeletionBuildInfo();
                    foreach (string value2 in dic.Values)
                    {
                        if (value2 != "Null")
                        {
                            LabType type2 = GetBuildTypeWithName(value2);
                            if (type2 == LabType.TrapItem)
                            {
                                bannedType = 2;
                            }
                        }
                    }
                }
            }

            // A blocked battle swaps the start listener for an error sound and a replay of the
            // tip, which first shows the turret or trap message.
            if (bannedType == 1 || bannedType == 2)
            {
                SetChallengeUnlockText(bannedType);

                ToBattleButton.onClick.RemoveAllListeners();
                ToBattleButton.onClick.AddListener(delegate ()
                {
                    AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, this.transform);
                    // Restart with delay -1 replays the sequence from its beginning.
                    tweener.Restart(true, -1);
                });
            }
            else
            {
                ToBattleButton.onClick.RemoveAllListeners();
                ToBattleButton.onClick.AddListener(OnToBattleBtnClick);
            }
        }
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the default, turret-disabled and trap-disabled tip texts; any other value
    /// leaves the text unchanged.
    /// </summary>
    private void SetChallengeUnlockText(int type)
    {
        switch (type)
        {
            case 0:
                LTLocalization.GetText(unusedText, "Mission_ChallengeUnlock");
                break;
            case 1:
                LTLocalization.GetText(unusedText, "Mission_ChallengeTurretDisable");
                break;
            case 2:
                LTLocalization.GetText(unusedText, "Mission_ChallengeTrapDisable");
                break;
        }
    }

    /// <summary>
    /// build0 -> Slot0
    /// </summary>
    private void SetSeletionBuild()
    {
		// The saved dictionary must contain the keys Build0 to Build4, because the indexer throws
		// on a missing key. The string "Null" marks an empty slot.
		Dictionary<ItemName, string> dic = XmlOperation.LoadSeletionBuildInfo();
        // The type is recalculated for each filled slot and only selects the sprite path.
        LabType type = LabType.TowerItem;
        if (!dic[ItemName.Build0].Equals("Null"))
        {
            ItemIcon01Image.enabled = true;
            type = GetBuildTypeWithName(dic[ItemName.Build0]); ;
            // Tower icons load "{name}_1" from Sprite/ItemPicture; other builds load the bare
            // name. An empty slot disables its image instead of clearing the sprite.
            if (type == LabType.TowerItem)
            {
                ItemIcon01Image.sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", dic[ItemName.Build0]));
            }
            else
            {
                ItemIcon01Image.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + dic[ItemName.Build0]);
            }
        }
        else
        {
            ItemIcon01Image.enabled = false;
        }

        if (!dic[ItemName.Build1].Equals("Null"))
        {
            ItemIcon02Image.enabled = true;
            type = GetBuildTypeWithName(dic[ItemName.Build1]); ;
            if (type == LabType.TowerItem)
            {
                ItemIcon02Image.sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", dic[ItemName.Build1]));
            }
            else
            {
                ItemIcon02Image.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + dic[ItemName.Build1]);
            }
        }
        else
        {
            ItemIcon02Image.enabled = false;
        }

        if (!dic[ItemName.Build2].Equals("Null"))
        {
            ItemIcon03Image.enabled = true;
            type = GetBuildTypeWithName(dic[ItemName.Build2]); ;
            if (type == LabType.TowerItem)
            {
                ItemIcon03Image.sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", dic[ItemName.Build2]));
            }
            else
            {
                ItemIcon03Image.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + dic[ItemName.Build2]);
            }
        }
        else
        {
            ItemIcon03Image.enabled = false;
        }

        if (!dic[ItemName.Build3].Equals("Null"))
        {
            ItemIcon04Image.enabled = true;
            type = GetBuildTypeWithName(dic[ItemName.Build3]); ;
            if (type == LabType.TowerItem)
            {
                ItemIcon04Image.sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", dic[ItemName.Build3]));
            }
            else
            {
                ItemIcon04Image.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + dic[ItemName.Build3]);
            }
        }
        else
        {
            ItemIcon04Image.enabled = false;
        }

        if (!dic[ItemName.Build4].Equals("Null"))
        {
            ItemIcon05Image.enabled = true;
            type = GetBuildTypeWithName(dic[ItemName.Build4]); ;
            if (type == LabType.TowerItem)
            {
                ItemIcon05Image.sprite = Resources.Load<Sprite>(string.Format("Sprite/ItemPicture/{0}_1", dic[ItemName.Build4]));
            }
            else
            {
                ItemIcon05Image.sprite = Resources.Load<Sprite>("Sprite/ItemPicture/" + dic[ItemName.Build4]);
            }
        }
        else
        {
            ItemIcon05Image.enabled = false;
        }
    }

    private void SetSeletionSkill()
    {
        // Skill names are parsed into ItemName, so a saved name that is not an enum member throws.
        // The icon file name comes from the skill description data, and an empty slot shows
        // SkillLockSp.
        Dictionary<ItemName, string> dic = XmlOperation.LoadSeletionSkillInfo();
        if (!dic[ItemName.Skill0].Equals("Null"))
        {
            ItemName skillItemName = (ItemName)(System.Enum.Parse(typeof(ItemName), dic[ItemName.Skill0]));
            SkillIcon01Image.sprite = Resources.Load<Sprite>("Sprite/SkillPicture/" + JsonOperation.ReadSkillDescr(skillItemName).Skill_SkillIcon);
        }
        else
        {
            SkillIcon01Image.sprite = SkillLockSp;
        }

        if (!dic[ItemName.Skill1].Equals("Null"))
        {
            ItemName skillItemName = (ItemName)(System.Enum.Parse(typeof(ItemName), dic[ItemName.Skill1]));
            SkillIcon02Image.sprite = Resources.Load<Sprite>("Sprite/SkillPicture/" + JsonOperation.ReadSkillDescr(skillItemName).Skill_SkillIcon);
        }
        else
        {
            SkillIcon02Image.sprite = SkillLockSp;
        }
    }

    /// <summary>
    /// Writes the target scene, origin scene and chosen difficulty into MonitorData before running
    /// the load callback, so the scene being loaded can read them.
    /// </summary>
    private void OnToBattleBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, this.transform);
        MonitorData.Instance.SetLoadScene(currScene, FormScene);
        MonitorData.Instance.needDisplayBattle = false;
        // currDiff holds easy on the normal panel until a tab changes it. The endless branch
        // leaves it at its last value.
        MonitorData.Instance.difficulty = currDiff;
        if (loadSceneAction != null)
        {
            loadSceneAction();
        }
    }

    /// <summary>
    /// Sets needDisplayBattle and the target scene in MonitorData, then runs the callback stored
    /// from LoadSamlab.
    /// </summary>
    private void OnItemAreaBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        MonitorData.Instance.needDisplayBattle = true;
        MonitorData.Instance.battleTargetLoadSceneName = currScene;
        if (loadSamlabAction != null)
        {
            loadSamlabAction();
        }
    }

    /// <summary>
    /// Same MonitorData writes as the item area, but runs the callback that was passed as LoadHero.
    /// </summary>
    private void OnSkillAreaBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        MonitorData.Instance.needDisplayBattle = true;
        MonitorData.Instance.battleTargetLoadSceneName = currScene;
        if (loadShopAction != null)
        {
            loadShopAction();
        }
    }

    /// <summary>
    /// Clicking the tab that is already selected only plays the sound, so the challenge icons are
    /// not rebuilt.
    /// </summary>
    private void OnChallengeTagClick()
    {
        if (currDiff != GameDifficulty.challenge)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
            currDiff = GameDifficulty.challenge;
            SetMissionContent();
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        }
    }

    private void OnNormalTagClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        if (currDiff != GameDifficulty.normal)
        {
            currDiff = GameDifficulty.normal;
            SetMissionContent();
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        }
    }

    private void OnEasyTagClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        if (currDiff != GameDifficulty.easy)
        {
            currDiff = GameDifficulty.easy;
            SetMissionContent();
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
        }
    }

	/// <summary>
	/// The window slides up to y = 1125 while the mask fades out. Only when the slide completes are
	/// both hidden and the world map shown again.
	/// </summary>
	void OnCloseBtnClick()
	{
		opened = false;
		AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, this.transform);
		MonitorData.Instance.needDisplayBattle = false;
		mask.DOFade(0, curveDuration);
		window.DOLocalMoveY(1125, curveDuration).SetEase(curve).OnComplete(()=>
			{
				mask.gameObject.SetActive(false);
				window.gameObject.SetActive(false);
				WorldMap.instance.DisplayWorldMap();
				WorldMap.instance.BackToWorldMap();
			});
		// Finishes a tip sequence that is still running so it does not keep playing on the hidden
		// window.
		if(tweener != null && tweener.IsPlaying())
		{
			tweener.Complete();
		}
	}

    /// <summary>
    /// Scales the window by aspect ratio width / height. Ratios up to 1.4 use 0.6, up to 1.78 use
    /// 0.82 and up to 2 use 0.93; for example 1920x1080 is about 1.78 and gets 0.82. Wider screens
    /// keep the prefab scale.
    /// </summary>
    private void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;
        float radio = width / height;
        if (radio <= 1.4f)
        {
            window.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        }
        else if (radio <= 1.78f)
        {
            window.transform.localScale = new Vector3(0.82f, 0.82f, 1);
        }
        else if (radio <= 2)
        {
            window.transform.localScale = new Vector3(0.93f, 0.93f, 1);
        }
    }

    /// <summary>
    /// Reports three achievement flags for a zero-based level from 0 to 10, each true when its
    /// saved count is above 0. Any other level leaves all three true. Each flag reloads the
    /// achievement data.
    /// </summary>
    private void GetFinishAchiWithLv(int lv, out bool c0, out bool c1, out bool c2)
    {
        c1 = true;
        c2 = true;
        c0 = true;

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

    /// <summary>
    /// Classifies a build name by exact, case-sensitive match: ten names are towers, eight are
    /// traps, and any other string, including "Null", counts as an energy item.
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
}
