/*
 * Runs a seven-day sign-in reward popup. The first Open wires the buttons, localizes the labels,
 * loads the award table and fogs the days already claimed. Each Open then slides the window in and
 * compares MonitorData's SignInIndex (days unlocked) with SignInGot (days claimed) to decide
 * whether a reward is due. A claim runs as a coroutine that grows the progress bar, fogs the day's
 * cell, saves the new SignInGot and then credits the reward with a flying icon. Open must run
 * before any day click, because holder is only loaded by Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class SignInAwardPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
   
    /// <summary>
    /// Set after the first Init so listeners are added once and the award data is loaded once.
    /// </summary>
    private bool inited;
    /// <summary>
    /// True while the panel is shown, so repeated close requests (button, Escape, mask tap) start
    /// the close tween only once.
    /// </summary>
    private bool opening;
    /// <summary>
    /// The mask's alpha as set up in the scene, captured in Init so Open can fade back to it after
    /// a close has faded it to 0.
    /// </summary>
    private float maskAlpha;
    public Transform window;
    public Image mask;
    public AnimationCurve curve;
    public float curveDuration = 0.5f;

    public Transform awardParent;
    public Transform tipsParent;
    public Button dayBtn1;
    public Button dayBtn2;
    public Button dayBtn3;
    public Button dayBtn4;
    public Button dayBtn5;
    public Button dayBtn6;
    public Button dayBtn7;

    public Text dayTagText1;
    public Text dayTagText2;
    public Text dayTagText3;
    public Text dayTagText4;
    public Text dayTagText5;
    public Text dayTagText6;
    public Text dayTagText7;

    public Image dayImage1;
    public Image dayImage2;
    public Image dayImage3;
    public Image dayImage4;
    public Image dayImage5;
    public Image dayImage6;
    public Image dayImage7;

    public Text dayCount1;
    public Text dayCount2;
    public Text dayCount3;
    public Text dayCount4;
    public Text dayCount5;
    public Text dayCount6;
    public Text dayCount7;
    public Button closeBtn;

    public Text TitleText;
    public GameObject TipsGo;
    public CanvasGroup TipsCg;
    public Text TipsText;

    public Image AwardIma;
    /// <summary>
    /// Local Y that the flying award icon tweens to.
    /// </summary>
    public int moveY;
    public AnimationCurve itemCurve;
    public float moveYDuration = 1f;

    public Sprite Sp1;
    public Sprite Sp2;
    public Sprite Sp3;
    public Sprite Sp4;
    public Sprite Sp5;
    public Sprite SPFail;
    public Sprite SPBottom;
    public Sprite SPToday;


    /// <summary>
    /// Its width is 240 units per claimed day after the first.
    /// </summary>
    public RectTransform barValueRect;

    SignInAwardHolder holder;
    WorldMap worldMap;
    /// <summary>
    /// Tooltip fade sequence, replaced on each click.
    /// </summary>
    Sequence seq;

    private void Awake()
    {
        // Scaling runs in Awake, so the window keeps the scale chosen for the screen's aspect
        // ratio at startup.
        CheckResolution();

    }

    private void Init()
    {
        dayBtn1.onClick.AddListener(OnDayClick);
        dayBtn2.onClick.AddListener(OnDayClick);
        dayBtn3.onClick.AddListener(OnDayClick);
        dayBtn4.onClick.AddListener(OnDayClick);
        dayBtn5.onClick.AddListener(OnDayClick);
        dayBtn6.onClick.AddListener(OnDayClick);
        dayBtn7.onClick.AddListener(OnDayClick);
        closeBtn.onClick.AddListener(OnCloseClick);

        LTLocalization.GetText(TitleText, "SighInAward_Title", false);
        LTLocalization.GetText(dayTagText1, "SighInAward_Day1", false);
        LTLocalization.GetText(dayTagText2, "SighInAward_Day2", false);
        LTLocalization.GetText(dayTagText3, "SighInAward_Day3", false);
        LTLocalization.GetText(dayTagText4, "SighInAward_Day4", false);
        LTLocalization.GetText(dayTagText5, "SighInAward_Day5", false);
        LTLocalization.GetText(dayTagText6, "SighInAward_Day6", false);
        LTLocalization.GetText(dayTagText7, "SighInAward_Day7", false);
        TipsCg.alpha = 0;
        maskAlpha = mask.color.a;

        // AwardList is indexed by zero-based day, matching the child order under awardParent.
        holder = Resources.Load<SignInAwardHolder>("AssetData/SignInAwardData");
        InitAwardItem();
    }

    void InitAwardItem()
    {
        // Child i of awardParent is the cell for day i, and its icon and count come from
        // AwardList[i].
        for (int i = 0; i < awardParent.childCount; i++)
        {
            int type = holder.AwardList[i].type1;
            Sprite sp = GetSpriteWithType(type);
            Image img = GetImageWithIndex(i);
            img.sprite = sp;

            int award = holder.AwardList[i].award1;
            Text t = GetCountTextWithIndex(i);
            LTLocalization.SetText(t, award.ToString());

            // Days below SignInGot are already claimed. For example, SignInGot = 3 fogs days 0, 1
            // and 2.
            if (i < (MonitorData.Instance.SignInGot))
            {
                Transform tr = awardParent.GetChild(i);
                SetAwardIsGot(tr);
            }
        }
        // The bar ends at the last claimed day: SignInGot = 3 gives 2 × 240 = 480 width.
        SetBarValue(MonitorData.Instance.SignInGot - 1, true);
    }

    public void Open(WorldMap worldMap)
    {
        if (!inited)
        {
            Init();
            inited = true;
        }

        this.worldMap = worldMap;
        // Moves the panel last among its siblings so it draws above them.
        transform.SetAsLastSibling();
        // Slides to local Y 0; OnCloseClick slides it back to 1300.
        window.transform.DOLocalMoveY(0, curveDuration).SetEase(curve);
        mask.DOFade(maskAlpha, curveDuration);
        gameObject.SetActive(true);
        opening = true;

        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);

        // Every award has been claimed, so only the window opens.
        if (MonitorData.Instance.SignInGot >= MonitorData.Instance.SignInAwardMaxIndex)
        {
            return;
        }

        // A day was unlocked but not yet claimed: highlight cell SignInGot and claim it.
        if (MonitorData.Instance.SignInIndex > MonitorData.Instance.SignInGot)
        {

            SetIsToday(MonitorData.Instance.SignInGot);
            AutoGetAward();
        }
        else
        {
            // No pending day, so ask whether this login starts a new day. For example, with
            // SignInGot = 2 on a new day, cell 1 gets the bottom sprite, cell 2 the today sprite,
            // and SignInIndex becomes 3 and is saved before the claim.
            var isNewDay = TrackEvent.Instance.UpdateLoginInfo();
            if (isNewDay)
            {
                SetIsSecondDay(MonitorData.Instance.SignInGot);
                MonitorData.Instance.SignInIndex = MonitorData.Instance.SignInGot + 1;
                XmlOperation.SavePromotionData(PromotionData.SignInIndex, MonitorData.Instance.SignInIndex, true);
                AutoGetAward();
            }
            else
            {
                // Same day, already claimed: keep the last claimed cell highlighted.
                SetIsToday(MonitorData.Instance.SignInGot - 1);
            }
        }
    }

    void SetAwardIsGot(Transform dayTransform)
    {
        // The third child of a day cell is the overlay that marks it as claimed.
        var fog = dayTransform.GetChild(2).gameObject;
        fog.SetActive(true);
    }

    void SetIsToday(int index)
    {
        var dayImage = GetImageWithIndex(index);
        // The cell's background is the Image on the parent of the day icon.
        var dayBg = dayImage.transform.parent.GetComponent<Image>();
        dayBg.sprite = SPToday;
    }

    void SetIsSecondDay(int index)
    {
        // For day 0, index - 1 is -1 and GetImageWithIndex returns null, so the null check skips
        // the previous cell.
        var dayImage = GetImageWithIndex(index - 1);
        Image dayBg;
        if (dayImage != null)
        {
            dayBg = dayImage.transform.parent.GetComponent<Image>();
            dayBg.sprite = SPBottom;
        }

        dayImage = GetImageWithIndex(index);
        dayBg = dayImage.transform.parent.GetComponent<Image>();
        dayBg.sprite = SPToday;
    }

    private void SetBarValue(int index, bool now = true)
    {
        // Width is 240 × index. When now is false, DOTween animates it over 1 second instead of
        // setting it at once.
        var x = 240 * index;
        var size = barValueRect.sizeDelta;
        size.x = x;
        if (now)
        {
            barValueRect.sizeDelta = size;
        }
        else
        {
            barValueRect.DOSizeDelta(size, 1f);
        }
    }


    void OnDayClick()
    {
        // The clicked button's GameObject name must be its zero-based day index. int.Parse throws
        // on any other name.
        var go = EventSystem.current.currentSelectedGameObject;
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0, true);
        var index = int.Parse(go.name);
        var award = holder.AwardList[index];
        string content = GetTipsContent(award);
        DisplayTips(content);
    }

    void AutoGetAward()
    {
        Debug.Log("auto");
        // Passes SignInGot before the coroutine raises it, so dayIndex is the day being claimed.
        StartCoroutine(SaveAllAward(MonitorData.Instance.SignInGot));
    }

    IEnumerator SaveAllAward(int dayIndex)
    {
        // Waits half a second, grows the bar, then waits the bar's full 1-second tween before
        // fogging the cell.
        yield return Yielders.GetWaitForSeconds(0.5f);
        AudioController.Instance.SoundPlay(AudioName.Level8_RuneFinish, transform);
        // Grows the bar one segment past InitAwardItem's value. For example, dayIndex 2 goes from
        // 240 to 480.
        SetBarValue(dayIndex, false);
        yield return Yielders.GetWaitForSeconds(1f);
        Debug.Log("SavePromotionData");

        // Finds the cell by name, so each day cell must be named by its index.
        var currItemTr = awardParent.Find(dayIndex.ToString());
        SetAwardIsGot(currItemTr);
        // SignInGot takes SignInIndex, so every unlocked day counts as claimed from here on.
        MonitorData.Instance.SignInGot = MonitorData.Instance.SignInIndex;
        XmlOperation.SavePromotionData(PromotionData.SignInGot, MonitorData.Instance.SignInGot, true);

        // Only the first award pair is credited. type2 and award2 appear only in the tooltip text.
        var type1 = holder.AwardList[dayIndex].type1;
        var value1 = holder.AwardList[dayIndex].award1;
        SaveAward(type1, value1, currItemTr);
    }

    void SaveAward(int type, int value, Transform itemTr)
    {
        // Type codes 1 to 5 match GetSpriteWithType and GetLTLKeyWithIndex. Any other type saves
        // nothing.
        switch (type)
        {
            case 1:
                XmlOperation.SaveChangeShopItemValue(ShopItemType.GreenBean, value);
                XmlOperation.WriteXmlFile();
                CreateItemAnim(GetSpriteWithType(type), itemTr);
                break;
            case 2:
                XmlOperation.SaveChangeShopItemValue(ShopItemType.TheFrostFalls, value);
                XmlOperation.WriteXmlFile();
                CreateItemAnim(GetSpriteWithType(type), itemTr);
                break;
            case 3:
                XmlOperation.SaveChangeShopItemValue(ShopItemType.PowerfulBean, value);
                XmlOperation.WriteXmlFile();
                CreateItemAnim(GetSpriteWithType(type), itemTr);
                break;
            case 4:
                // Type 4 ignores value and shows no flying icon. It calls worldMap.UsePnvu only
                // while the hero is below the maximum level.
                var currHeroLevel = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level];
                if (currHeroLevel < MonitorData.Instance.HeroMaxLevel)
                {
                    worldMap.UsePnvu(0, null);
                }

                break;
            case 5:
                
                XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, value);
                XmlOperation.WriteXmlFile();
                // The gold count refresh runs only after the icon animation completes.
                CreateItemAnim(GetSpriteWithType(type), itemTr,()=>{ worldMap.GetGoldCount(); } );
                break;
            default:
                break;
        }
    }

    private void CreateItemAnim(Sprite sp, Transform tr, System.Action ac = null)
    {
        AwardIma.gameObject.SetActive(true);
        // The icon starts on the claimed cell's world position, then tweens its local Y to moveY.
        AwardIma.transform.position = tr.position;
        AwardIma.sprite = sp;
        AwardIma.SetNativeSize();

        AudioController.Instance.SoundPlay(AudioName.PurchaseButton, AwardIma.transform);
        AwardIma.transform.DOLocalMoveY(moveY, moveYDuration).SetEase(itemCurve).OnComplete(() =>
        {
            AwardIma.gameObject.SetActive(false);
          // The optional callback runs after the icon is hidden.
          if(ac!=null)  ac();
        });
    }

    private Image GetImageWithIndex(int index)
    {
        switch (index)
        {
            case 0:
                return dayImage1;
            case 1:
                return dayImage2;
            case 2:
                return dayImage3;
            case 3:
                return dayImage4;
            case 4:
                return dayImage5;
            case 5:
                return dayImage6;
            case 6:
                return dayImage7;
            default:
                return null;
        }
    }

    private Text GetCountTextWithIndex(int index)
    {
        switch (index)
        {
            case 0:
                return dayCount1;
            case 1:
                return dayCount2;
            case 2:
                return dayCount3;
            case 3:
                return dayCount4;
            case 4:
                return dayCount5;
            case 5:
                return dayCount6;
            case 6:
                return dayCount7;
            default:
                return null;
        }
    }

    Sprite GetSpriteWithType(int awardType)
    {
        switch (awardType)
        {
            case 1:
                return Sp1;
            case 2:
                return Sp2;
            case 3:
                return Sp3;
            case 4:
                return Sp4;
            case 5:
                return Sp5;
            default:
                // Any unknown type shows SPFail.
                return SPFail;
        }
    }

    string GetLTLKeyWithIndex(int awardType)
    {
        switch (awardType)
        {
            case 1:
                return "ShopItem_GreenBean";
            case 2:
                return "ShopItem_TheFrostFalls";
            case 3:
                return "ShopItem_PowerfulBean";
            case 4:
                return "ShopItem_Pnvu";
            case 5:
                return "Shop_Coins";
            default:
                // Any unknown type gives an empty localization key.
                return string.Empty;
        }
    }

    string GetTipsContent(SignInAward award)
    {
        int type1 = award.type1;
        int award1 = award.award1;
        int type2 = award.type2;
        int award2 = award.award2;

        string content = string.Empty;
        string r = string.Empty;
        // A type of 0 means the slot holds no award. Two awards are joined by two spaces, as
        // "name×5  name×100".
        if (type1 != 0)
        {
            content = string.Format("{0}×{1}", LTLocalization.GetText(GetLTLKeyWithIndex(type1)), award1);
        }
        if (type2 != 0)
        {
            content = content + "  " + string.Format("{0}×{1}", LTLocalization.GetText(GetLTLKeyWithIndex(type2)), award2);
        }
        return content;
    }

    public void DisplayTips(string content)
    {
        if (seq == null)
        {
            seq = DOTween.Sequence();
        }

        // Killing a running sequence lets a quick second click restart the fade from the new text.
        if (seq.IsPlaying())
        {
            seq.Kill();
        }

        LTLocalization.SetText(TipsText, content);
        var width = TipsText.preferredWidth;
        var tipsRectTsf = TipsGo.GetComponent<RectTransform>();
        // The tooltip box is the text's preferred width plus 150 units of padding.
        width += 150;
        var size = tipsRectTsf.sizeDelta;
        size.x = width;
        tipsRectTsf.sizeDelta = size;

        seq = DOTween.Sequence();
        // Fades in, holds for 1 second, then fades out, for a total of 1 + 2 × UIChangeDuration
        // seconds.
        seq.Append(TipsCg.DOFade(1, MonitorData.Instance.UIChangeDuration))
            .AppendInterval(1).Append(TipsCg.DOFade(0, MonitorData.Instance.UIChangeDuration));
    }

    void OnCloseClick()
    {
        if (!opening)
        {
            return;
        }

        opening = false;

        // Slides the window to local Y 1300 and deactivates the panel only when the tween
        // finishes.
        window.transform.DOLocalMoveY(1300, curveDuration).SetEase(curve).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });

        mask.DOFade(0, curveDuration);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
    }

    void Update()
    {
        if (opening && Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseClick();
        }
    }

    /// <summary>
    /// Unity's event system sends OnPointerUp only to objects that also handle pointer down, so
    /// this empty handler is required.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData != null)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                // Only a release whose raycast hits the mask itself closes the panel, so taps on
                // the window's own children do not.
                if (eventData.pointerCurrentRaycast.gameObject.GetInstanceID() == mask.gameObject.GetInstanceID())
                {
                    OnCloseClick();
                }
            }
        }
    }

    private void CheckResolution()
    {
        float w = Screen.width;
        float h = Screen.height;
        var r = w / h;

        // Scale is chosen by aspect ratio. 1024×768 (1.33) gives 0.62, 1920×1080 (1.78) gives
        // 0.82, and ratios above 2 keep the existing scale.
        if (r <= 1.4f)
        {
            Vector3 scale = new Vector3(0.62f, 0.62f, 1);
            window.transform.localScale = scale;
        }
        else if (r <= 1.78f)
        {
            Vector3 scale = new Vector3(0.82f, 0.82f, 1);
            window.transform.localScale = scale;
        }
        else if (r <= 2)
        {
            Vector3 scale = new Vector3(0.93f, 0.93f, 1);
            window.transform.localScale = scale;
        }
    }
}
