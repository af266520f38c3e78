/*
 * Runs the shop screen: it reads item costs from the shop JSON and owned counts and gold from the
 * XML save data, then fills each row in ItemTransList and wires its buttons. A click finds its row
 * by taking the selected button's parent name and parsing it as a ShopItemType, so row names must
 * match both enum names and JSON keys. Buying subtracts gold, adds one item, writes the XML file
 * and refreshes the gold text. Purchase counts for the visit are reported when the player leaves
 * by the return button or Escape. The pressed flag, cleared in OnEnable, blocks further leave and
 * info clicks once leaving has begun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class Shop : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened Shop.
    /// </summary>
    public static Shop instance;

    public Transform childTranform;

    public Transform CententContent;

    public CanvasGroup descrCG;
    /// <summary>
    /// Built on the first info click and then reused: it fades the description in, holds for
    /// descrInterval seconds, then fades it out.
    /// </summary>
    Sequence descrSeq;
    public float descrInterval = 3f;

    public Transform goldCountTr;
    public Text GoldValueText;

    public Button returnButton;
    public Image returnButtonImage;

    public List<Transform> ItemTransList;

    public Button PurchaseButton;
    public CoinsWindow PruchaseScr;

    public Text TipsNameText;
    public Image TipsIconImage;
    public Text TipsDescrText;

    /// <summary>
    /// Keyed first by item name, then by data field; loaded once in Start.
    /// </summary>
    Dictionary<string, Dictionary<ShopItemDataType, string>> ShopItemInfo;
    Dictionary<ShopItemType, int> ShopItemCount;

    public Sprite PowerfulBean;
    public Sprite TheFrostFalls;
    public Sprite GreenBean;
    public Sprite Puvn;

    /// <summary>
    /// Cached gold, refreshed only by GoldValueChange and compared against costs in the buy
    /// handlers.
    /// </summary>
    int goldValue;
    /// <summary>
    /// Purchases of each tracked item during this visit; zeroed in OnEnable and reported on
    /// leaving.
    /// </summary>
    int GBCount = 0;
    int FFCount = 0;
    int PBCount = 0;

    public GameObject effect1;
    public GameObject effect2;
    public GameObject effect3;
    public GameObject effect4;

    public int maxIndex = 1;

    #region Pnvu
    public Button pnvuButton;
    public Text pnvuGoldText;
    public Image pnvuImage;
    public Image pnvuGoldImage;
    public GameObject PnvuPrefab;
    GameObject pnvuGo;
    PnvuPanel pnvuPanel;
    #endregion

    void Awake() {

        instance = this;

        CheckResolution();

    }

    void Start() {
        AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap);

        // Gold is loaded before the rows are filled, so the first buy click has a value to compare
        // against.
        GoldValueChange();
        ShopItemInfo = JsonOperation.ReadShopItemJson();
        ShopItemCount = XmlOperation.LoadShopItemCount();
		SetShopItem();
        ResetPnvu();

        returnButton.onClick.AddListener(OnReturnButtonClick);

        PurchaseButton.onClick.AddListener(CoinBtnClick);
        // Registers GoldValueChange with the CoinsWindow singleton so the coin window can refresh
        // this shop's gold text.
        PruchaseScr = CoinsWindow.instance.GetComponent<CoinsWindow>();
        PruchaseScr.SetAction(GoldValueChange);
    }

    void CoinBtnClick() {
		// When Commingsoon is set, the coin window stays closed and a localized coming-soon tip is
		// shown instead.
		if (MonitorData.Instance.Commingsoon) {
			AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform, false, true);
			WorldMap.instance.DisplayTips(LTLocalization.GetText("Common_ComingSoon", false));
		} else {
	        CoinsWindow.instance.OnCoinsButtonClick(null);	
		}
    }

    void OnEnable() {
        // OnEnable runs each time the shop object is reactivated, so clearing pressed reopens the
        // leave path and the counters start again from zero.
        pressed = false;
        GBCount = 0;
        FFCount = 0;
        PBCount = 0;
    }

	/// <summary>
	/// With four rows, the loop fills indices 0 to 2 with count, name, cost and the shared
	/// handlers. The hard-coded index 3 is then set up with no count text and with OnPnvuClick as
	/// its buy handler.
	/// </summary>
	void SetShopItem(){
		Button infoBtn;

		for (int i = 0; i < ItemTransList.Count - 1; i++) {
			var name = ItemTransList [i].name;
			// Enum.Parse throws if a row name is not a ShopItemType member. The dictionary lookups
			// below throw KeyNotFoundException when the name or type is missing.
			var itemType = (ShopItemType)Enum.Parse (typeof(ShopItemType), name);
			infoBtn = ItemTransList [i].Find ("InfoBtn").GetComponent<Button> ();

			Text CountText = ItemTransList [i].Find ("CountValue").GetComponent<Text> ();
			int currCount = ShopItemCount [itemType];
			LTLocalization.SetText (CountText, currCount.ToString ());
			Text itemText = ItemTransList[i].Find ("ItemName").GetComponent<Text> ();
			var str = string.Format ("ShopItem_{0}", itemType);
			LTLocalization.GetText (itemText, str, false);
			Text CostText = ItemTransList[i].Find ("Button/Text").GetComponent<Text> ();
			string Cost = ShopItemInfo [name] [ShopItemDataType.Cost];
			LTLocalization.SetText (CostText, Cost);
			Button infoButton = ItemTransList[i].Find ("InfoBtn").GetComponent<Button> ();
			// All rows share these handlers, which identify the row from the selected button at
			// click time.
			infoButton.onClick.AddListener (OnInfoBtnClick);
			Button buyButton = ItemTransList [i].Find ("Button").GetComponent<Button> ();
			buyButton.onClick.AddListener (OnBuyClick);
		}

		var name1 = ItemTransList [3].name;
		var itemType1 = (ShopItemType)Enum.Parse (typeof(ShopItemType), name1);
		infoBtn = ItemTransList [3].Find ("InfoBtn").GetComponent<Button> ();

		Text itemText1 = ItemTransList[3].Find ("ItemName").GetComponent<Text> ();
		var str1 = string.Format ("ShopItem_{0}", itemType1);
		LTLocalization.GetText (itemText1, str1, false);
		Text CostText1 = ItemTransList[3].Find ("Button/Text").GetComponent<Text> ();
		string Cost1 = ShopItemInfo [name1] [ShopItemDataType.Cost];
		LTLocalization.SetText (CostText1, Cost1);
		Button infoButton1 = ItemTransList[3].Find ("InfoBtn").GetComponent<Button> ();
		infoButton1.onClick.AddListener (OnInfoBtnClick);
		Button buyButton1 = ItemTransList [3].Find ("Button").GetComponent<Button> ();
		buyButton1.onClick.AddListener (OnPnvuClick);
	}

    void OnInfoBtnClick() {

        if (pressed) {
            return;
        }

        // Relies on the clicked Button being the EventSystem's selected object, with the item row
        // as its parent.
        GameObject go = EventSystem.current.currentSelectedGameObject;

        if (go == null) {
            Debug.Log("Null");
            return;
        }

        Transform itemTrans = go.transform.parent;

        string itemName = itemTrans.name;
        // Set the information refer to the name of the item you click.

        ShopItemType Sitemtype = (ShopItemType)Enum.Parse(typeof(ShopItemType), itemName);
        Sprite iconSprite = null;
        // Types with no case leave iconSprite null, which clears the tip image.
        switch (Sitemtype) {
        case ShopItemType.GreenBean:
            iconSprite = GreenBean;
            break;
        case ShopItemType.PowerfulBean:
            iconSprite = PowerfulBean;
            break;
        case ShopItemType.TheFrostFalls:
            iconSprite = TheFrostFalls;
            break;
        case ShopItemType.Pnvu:
            iconSprite = Puvn;
            break;
        }
        TipsIconImage.sprite = iconSprite;

		LTLocalization.GetText(TipsNameText, "ShopItem_" + itemName, false);
		LTLocalization.GetText(TipsDescrText, string.Format("ShopItem_{0}_Description", itemName), false);

        if (descrSeq == null) {
            descrSeq = DOTween.Sequence().SetAutoKill(false).Pause();
            descrSeq.Append(descrCG.DOFade(1f, MonitorData.Instance.UIChangeDuration))
            .AppendInterval(descrInterval)
            .Append(descrCG.DOFade(0f, MonitorData.Instance.UIChangeDuration));
        }
        // Restarting replays the sequence from the beginning, so a second click during a fade
        // shows the new texts and restarts the timing.
        descrSeq.Restart();

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select,
            transform, false, true);
    }

    /// <summary>
    /// Example: with 120 gold and cost 50, the save loses 50 gold and gains one item, the file is
    /// written and goldValue reloads as 70. With 40 gold, only the refusal sound plays.
    /// </summary>
    void OnBuyClick() {
        GameObject go = EventSystem.current.currentSelectedGameObject;

        if (go == null) {
            Debug.Log("Null");
            return;
        }

        Transform itemTrans = go.transform.parent;

        string itemName = itemTrans.name;

        ShopItemType shopItemType = (ShopItemType)Enum.Parse(typeof(ShopItemType), itemName);

        int cost = int.Parse(ShopItemInfo[itemName][ShopItemDataType.Cost]);

        if (goldValue >= cost) {
            Text CountText = itemTrans.Find("CountValue").GetComponent<Text>();
            XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, -cost);
            XmlOperation.SaveChangeShopItemValue(shopItemType, 1);
            // Persists both save changes above before the gold cache is reloaded from the save
            // data.
            XmlOperation.WriteXmlFile();
            GoldValueChange();
			LTLocalization.SetText(CountText, ShopItemCount[shopItemType].ToString());

            AudioController.Instance.SoundPlay(AudioName.Shop_Buy, 
                transform, false, true);


            // Only these three types are counted for the leave report; any other type is still
            // saved but not counted.
            switch (shopItemType) {
            case ShopItemType.GreenBean:
                GBCount += 1;
                TrackEvent.Instance.PointShopItemBuy(ShopItemType.GreenBean);
                break;
            case ShopItemType.TheFrostFalls:
                FFCount += 1;
                TrackEvent.Instance.PointShopItemBuy(ShopItemType.TheFrostFalls);
                break;
            case ShopItemType.PowerfulBean:
                PBCount += 1;
                TrackEvent.Instance.PointShopItemBuy(ShopItemType.PowerfulBean);
                break;
            }
        } else {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse,
            transform, false, true);
        }
    }

    /// <summary>
    /// The cost comes from the Pnvu JSON entry. The purchase goes through WorldMap.UsePnvu only
    /// while the hero is below the maximum level; at that level, having enough gold does nothing,
    /// not even a sound.
    /// </summary>
    void OnPnvuClick() {
        int cost = int.Parse(ShopItemInfo["Pnvu"][ShopItemDataType.Cost]);
        if (goldValue >= cost) {
            if (XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level] < MonitorData.Instance.HeroMaxLevel) {
                WorldMap.instance.UsePnvu(cost, null);
                // Rechecks the level after the purchase so the row can switch to its greyed state.
                ResetPnvu();
                GoldValueChange();
                AudioController.Instance.SoundPlay(AudioName.Shop_Buy, 
                    transform, false, true);
            }
        } else {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse,
            transform, false, true);
        }
    }
    /// <summary>
    /// Disabling the Button component keeps the row visible but unclickable at the maximum level,
    /// and the grey tint marks that state.
    /// </summary>
    void ResetPnvu() {
        if (XmlOperation.LoadHeroInfoData()[HeroInfomationType.Level] >= MonitorData.Instance.HeroMaxLevel) {
            pnvuButton.enabled = false;
            pnvuGoldImage.color = Color.grey;
            pnvuImage.color = Color.grey;
            pnvuGoldText.color = Color.grey;
        } else {
            pnvuButton.enabled = true;
            pnvuImage.color = Color.white;
            pnvuGoldImage.color = Color.white;
            pnvuGoldText.color = Color.white;
        }
    }

    void Update() {
        // Escape takes the same leave path as the return button and is ignored once leaving has
        // begun.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (pressed) {
                return;
            }
            OnReturnButtonClick();
			return;
        }
    }

	/// <summary>
	/// Set when leaving starts and cleared only in OnEnable.
	/// </summary>
	bool pressed;
    void OnReturnButtonClick() {
        if (pressed) {
            return;
        }
        pressed = true;

        // Too late to stop, but safe.
        if (descrSeq != null) {
            // Complete jumps the sequence to its end, and setting alpha to 0 keeps the tip hidden
            // as the shop closes.
            descrSeq.Complete();
            descrCG.alpha = 0;
        }

        // Sends the purchase counts for this visit before returning to the world map.
        TrackEvent.Instance.TrackOnShopLeave(GBCount, FFCount, PBCount);

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply,
            transform, false, true);

        WorldMap.instance.BackToWorldMap(gameObject);
    }

    /// <summary>
    /// Coroutine that waits the given seconds and then runs ac; a null ac just ends the wait.
    /// </summary>
    IEnumerator YieldWaitForBuyButton(float wait, System.Action ac) {
        yield return Yielders.GetWaitForSeconds(wait);
        if (ac != null) {
            ac();
        }
    }

    /// <summary>
    /// Once per second it lowers lessSec by 1, sets the mask fill to lessSec / totalSec and shows
    /// the remaining time as a TimeSpan string. Example: totalSec 10 and lessSec 3 give fills 0.2,
    /// 0.1 and 0 on successive seconds.
    /// </summary>
    IEnumerator DisplayCoolDownLess(Image maskImage, Text textText, float totalSec, float lessSec, float FillAmount, System.Action action) {
        while (lessSec >= 0) {
            yield return Yielders.GetWaitForSeconds(1);
            lessSec -= 1f;
            FillAmount = lessSec / totalSec;
            maskImage.fillAmount = FillAmount;
            LTLocalization.SetText(textText, TimeSpan.FromSeconds(lessSec).ToString());
        }
        action();
    }





    /// <summary>
    /// Switches all four effect objects on or off together.
    /// </summary>
    public void SetEffect(bool b) {
        effect1.SetActive(b);
        effect2.SetActive(b);
        effect3.SetActive(b);
        effect4.SetActive(b);
    }

    /// <summary>
    /// Reads gold from the save data on every call instead of adjusting the cache, so the text
    /// matches what was saved.
    /// </summary>
    public void GoldValueChange() {
        goldValue = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold];
        LTLocalization.SetText(GoldValueText,goldValue.ToString());
    }

    void OnGetInfoFailed(object[] paramList) {
    }

    void OnGetInfoOK(object[] paramList) {
    }

    /// <summary>
    /// Scales the content and gold counter by the first aspect band that matches. Example: 1024x768
    /// has aspect 1.33, giving 0.62; 1920x1080 has aspect 1.78, giving 0.82. Aspects above 2.0
    /// leave both scales unchanged.
    /// </summary>
    void CheckResolution() {
        float width = Screen.width;
        float height = Screen.height;

        float aspect = width / height;

        if (aspect <= 1.4f) {
            Vector3 localScale = new Vector3(0.62f, 0.62f, 1f);
            CententContent.localScale = localScale;
            goldCountTr.localScale = localScale;
        } else if (aspect <= 1.78f) {
            Vector3 localScale = new Vector3(0.82f, 0.82f, 1f);
            CententContent.localScale = localScale;
            goldCountTr.localScale = localScale;
        } else if (aspect <= 2.0f) {

            Vector3 localScale = new Vector3(0.93f, 0.93f, 1f);
            CententContent.localScale = localScale;
            goldCountTr.localScale = localScale;
        }
    }
	#region IPointerDownHandler,IPointerUpHandler
	public void OnPointerDown(PointerEventData eventData){
		
	}


	public void OnPointerUp(PointerEventData eventData){
		
	}
	#endregion


}
