/*
 * Runs the in-game coin shop popup. It slides a window in over a dimming mask, fetches store
 * prices once, starts purchases or a restore through SDKInterface, and reacts to the SDK's global
 * reply messages. Every request carries this component's instance ID, and each reply handler that
 * reads an ID ignores replies carrying a different one. Message handlers are registered on each
 * open and removed when the close tween finishes, so replies only reach an open window. While a
 * tip panel (connecting, failed, succeeded, already paid) is shown it replaces the window, and a
 * click or Escape dismisses the tip before it can close the window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CoinsWindow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver, IMsgSender
{

    /// <summary>
    /// Set in Awake, so other code reaches the last CoinsWindow to wake up.
    /// </summary>
    public static CoinsWindow instance;
    public GameObject window;
    public GameObject TipsParent;
    public Image mask;
    public AnimationCurve curve;
    /// <summary>
    /// Length in seconds of both the slide and the mask fade, on open and on close.
    /// </summary>
    public float curveDuration = 0.25f;

    public GameObject connectTips;
    public GameObject succeedTips;
    public GameObject failedTips;
    public GameObject isPayedTips;

    public Text connectTipsText;
    public Text succeedTipsText;
    public Text failedTipsText;

    public Text Price0;
    public Text Price1;
    public Text Price2;
    public Text Gold0;
    public Text Gold1;
    public Text Gold2;

    public Text PriceStagePay;
    public Text DescrStage;
    public Text PriceResetStage;
    public Text DescrReset;
    public Text StageIsPayedText;

    public Button item199Btn;
    public Button item299Btn;
    public Button item1999Btn;
    public Button itemStageBtn;
    public Button itemResumeBtn;

    public Button item199Btn2;
    public Button item299Btn2;
    public Button item1999Btn2;
    public Button itemStageBtn2;
    public Button itemResumeBtn2;

    public ScrollPage page;

    public Button rightBtn;
    public Button leftBtn;

    public Button CloseButton;

    public Image arrowLeft;
    public Image arrowRight;


    bool inited;

    /// <summary>
    /// Callbacks run after each successful purchase reply; filled by SetAction.
    /// </summary>
    List<Action> actoin;

    /// <summary>
    /// True from open until closing starts; Update lets Escape act only while it is set.
    /// </summary>
    bool opening;

    /// <summary>
    /// Run when the close tween finishes; when it is null the game goes back to the world map
    /// instead.
    /// </summary>
    Action OnCloseAc;

    /// <summary>
    /// Store prices by purchase type. It stays null until a price reply arrives, and that decides
    /// both whether opening fetches prices and whether dismissing a failure tip closes the window.
    /// </summary>
    Dictionary<PurchaseType, string> IAPPrice;

    /// <summary>
    /// Currency prefix put in front of every price text.
    /// </summary>
    string P;

    /// <summary>
    /// Mask alpha as authored, read once in InitCoins before any fade. Closing fades the mask to 0,
    /// so each open fades it back to this value.
    /// </summary>
    float oriAphla;

    public object JasonData { get; private set; }


    public void OnCoinsButtonClick(Action closeAc)
    {
        // Listeners and looping tweens are set up only on the first open, so they are never added
        // twice.
        if (!inited)
        {
            InitCoins();
            inited = true;
        }
        OnCloseAc = closeAc;


        // Puts the popup above its sibling UI, then slides the window to local Y 0, the reverse of
        // the close tween that moves it to 1300.
        transform.SetAsLastSibling();
        window.transform.DOLocalMoveY(0, curveDuration).SetEase(curve);
        mask.DOFade(oriAphla, curveDuration);


        // Handlers must be registered before the price request below, or its reply would go
        // unheard.
        RegisterMsg();

        // The window is activated here, but when prices are still missing DisplayConnectTips below
        // hides it again until they arrive.
        window.SetActive(true);
        mask.gameObject.SetActive(true);



        // Turns off the shop's effects while this popup covers it.
        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);

        }

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);

        // Prices are fetched only while none are stored, so later opens reuse them.
        if (IAPPrice == null)
        {
            DisplayConnectTips(true);
            SDKInterface.Instance().GetIapInfo(GetInstanceID(), true);
        }
        opening = true;
    }
    /// <summary>
    /// Adds a callback to the purchase-success list. The list only grows here, and a callback added
    /// twice runs twice.
    /// </summary>
    public void SetAction(Action ac)
    {
        if (actoin == null)
            actoin = new List<Action>();
        actoin.Add(ac);
    }

    /// <summary>
    /// Both copies of every item button get the same handler.
    /// </summary>
    void InitCoins()
    {
        item199Btn.onClick.AddListener(OnItem1ButtonClick);
        item199Btn2.onClick.AddListener(OnItem1ButtonClick);
        // Each gold label is set again through localization from the text it already holds.
        LTLocalization.SetText(Gold0, Gold0.text);
        item299Btn.onClick.AddListener(OnItem2ButtonClick);
        item299Btn2.onClick.AddListener(OnItem2ButtonClick);
        LTLocalization.SetText(Gold1, Gold1.text);
        item1999Btn.onClick.AddListener(OnItem3ButtonClick);
        item1999Btn2.onClick.AddListener(OnItem3ButtonClick);
        LTLocalization.SetText(Gold2, Gold2.text);

        LTLocalization.GetText(DescrStage, "Common_ShopStagePay");
        LTLocalization.GetText(DescrReset, "Common_ShopRestore");
        // Whether the stage purchase is owned is read once here. For a payer, the buy and restore
        // buttons only show a 'no need' tip. OnStagePayFinish and OnGetInventoryOK rebind the
        // handlers when this changes later.
        bool isPayed = PromotionDataInstance.Instance.IsStagePayer();
        if (isPayed)
        {
            itemStageBtn.onClick.AddListener(OnPayedPurchaseClick);
            itemStageBtn2.onClick.AddListener(OnPayedPurchaseClick);
            itemResumeBtn.onClick.AddListener(OnPayedRestoreClick);
            itemResumeBtn2.onClick.AddListener(OnPayedRestoreClick);
        }
        else
        {
            itemStageBtn.onClick.AddListener(OnItem4ButtonClick);
            itemStageBtn2.onClick.AddListener(OnItem4ButtonClick);
            itemResumeBtn.onClick.AddListener(OnItem5ButtonClick);
            itemResumeBtn2.onClick.AddListener(OnItem5ButtonClick);
        }

        LTLocalization.GetText(connectTipsText, "Shop_ConnectTips");
        CloseButton.onClick.AddListener(OnCloseButtonClick);

        oriAphla = mask.color.a;

        // The page arrows blink: each fades to 0 over 1 second and back, looping forever.
        arrowLeft.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        arrowRight.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        rightBtn.onClick.AddListener(OnRightBtn);
        leftBtn.onClick.AddListener(OnLeftBtn);
    }
    void OnCloseButtonClick()
    {
        // Cleared at once so Escape cannot start a second close during the tween.
        opening = false;
        // Cleanup waits for the slide out, so the window stays visible while it leaves.
        window.transform.DOLocalMoveY(1300, curveDuration).SetEase(curve).OnComplete(()=>
        {
            window.SetActive(false);
            mask.gameObject.SetActive(false);
            // Replies that arrive after this point no longer reach the window.
            UnRegisterMsg();

            if (OnCloseAc != null)
                OnCloseAc();
            else
                WorldMap.instance.BackToWorldMap();
        });
        mask.DOFade(0, curveDuration);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
    }

    void Awake()
    {
        instance = this;
        // The scale is chosen once, from the screen aspect at startup.
        CheckResolution();
    }
    void OnItem1ButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        // Shows the connecting tip, which also disables Close and hides the window. The instance
        // ID passed to the SDK lets only this window handle the reply.
        DisplayConnectTips(true);
        SDKInterface.Instance().Purchase(PurchaseType.coin99, GetInstanceID());
    }

    void OnItem2ButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        DisplayConnectTips(true);
        SDKInterface.Instance().Purchase(PurchaseType.coin399, GetInstanceID());
    }

    void OnItem3ButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        DisplayConnectTips(true);
        SDKInterface.Instance().Purchase(PurchaseType.coin1999, GetInstanceID());
    }

    void OnItem4ButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        DisplayConnectTips(true);
        SDKInterface.Instance().Purchase(PurchaseType.StagePay, GetInstanceID());
    }

    void OnItem5ButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        DisplayConnectTips(true);
        // Restore asks the store for its inventory of the stage purchase instead of buying it; the
        // answer comes back through OnGetInventoryOK or OnGetInventoryFailed.
        SDKInterface.Instance().TryGetInventory(PurchaseType.StagePay, GetInstanceID());
    }

    void OnPayedPurchaseClick()
    {
        // Bound in place of buying once the stage purchase is owned.
        string text = LTLocalization.GetText("Shop_PurchaseNoNeed");
        DisplayIsPayedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnPayedRestoreClick()
    {
        string text = LTLocalization.GetText("Shop_RestoreNoNeed");
        DisplayIsPayedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnPurchaseFailed(params object[] paramList)
    {
        // Index 1 holds the ID of the requesting instance.
        int id = (int)paramList[1];
        if (id != GetInstanceID())
        {
            return;
        }

        string text = LTLocalization.GetText("Shop_ConnectFailed");
        DisplayFailedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    //购买成功　设置数据 增加宝石
    void OnPurchaseOK(params object[] paramList)
    {
        int id = (int)paramList[1];
        if (id != GetInstanceID())
        {
            return;
        }
        // Index 0 holds the purchase type.
        PurchaseType purchaseType = (PurchaseType)paramList[0];

        // Only the three coin packs change gold, each by its configured amount. Other types skip
        // the switch but are still saved and still run the callbacks and the success tip.
        switch (purchaseType)
        {
            case PurchaseType.coin99:
                {
                    //存储游戏数据
                    XmlOperation.SaveChangeHeroInfomationValue (HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin1Value);
                    break;
                }
            case PurchaseType.coin399:
                {
                    //存储游戏数据
                    XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin2Value);

                    break;
                }
            case PurchaseType.coin1999:
                {
                    //存储游戏数据
                    XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin3Value);

                    break;
                }
        }
        // Saves the gold change made above.
        XmlOperation.WriteXmlFile();
        if (actoin != null)
        {
            for (int i = 0; i < actoin.Count; i++)
            {
                // Null entries are skipped.
                if (actoin[i] != null)
                    actoin[i]();
            }
        }
        string text = LTLocalization.GetText("Shop_PurchaseSucceed");
        DisplaySucceedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.Shop_Buy, transform);
    }

    void OnStagePayFinish(params object[] paramList)
    {
        // Marks the stage as paid. The first stage and restore buttons are then rebound so further
        // presses show the 'no need' tip.
        PromotionDataInstance.Instance.SaveToStagePayFlag();
        string text = LTLocalization.GetText("Shop_PurchaseSucceed");
        DisplaySucceedTips(text, true);
        itemStageBtn.onClick.RemoveAllListeners();
        itemResumeBtn.onClick.RemoveAllListeners();
        itemStageBtn.onClick.AddListener(OnPayedPurchaseClick);
        itemResumeBtn.onClick.AddListener(OnPayedRestoreClick);
        AudioController.Instance.SoundPlay(AudioName.Shop_Buy, transform);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PressAction(eventData);
    }

    /// <summary>
    /// Handles both clicks and Escape, where eventData is null. The window closes only when no tip
    /// is visible; otherwise the visible tip is dismissed and the window shown again.
    /// </summary>
    void PressAction(PointerEventData eventData)
    {
        // Escape with the mask up and no tip showing closes the window.
        if (eventData == null && mask.gameObject.activeInHierarchy)
        {
            if (!connectTips.activeInHierarchy && !failedTips.activeInHierarchy && !succeedTips.activeInHierarchy && !isPayedTips.activeInHierarchy)
            {
                OnCloseButtonClick();
                return;
            }
        }
        if (eventData != null)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                // A release right on the mask, outside the window, closes it, again only when no
                // tip is showing.
                if (eventData.pointerCurrentRaycast.gameObject.GetInstanceID() == mask.gameObject.GetInstanceID())
                {
                    if (!connectTips.activeInHierarchy && !failedTips.activeInHierarchy && !succeedTips.activeInHierarchy && !isPayedTips.activeInHierarchy)
                    {
                        OnCloseButtonClick();
                        return;
                    }
                }
            }
        }
        // The connecting tip is not in this chain, so a click cannot dismiss it while a request is
        // pending.
        if (failedTips.activeInHierarchy)
        {
            // windowDis true hides the tip and brings the window back.
            DisplayFailedTips(string.Empty, false, true);
            if (IAPPrice == null)
            {//进入金币页之后检测就失败 点击框tips，会退出窗口
                OnCloseButtonClick();
            }
        }
        else if (succeedTips.activeInHierarchy)
        {
            DisplaySucceedTips(string.Empty, false, true);
        }
        else if (isPayedTips.activeInHierarchy)
        {
            DisplayIsPayedTips(string.Empty, false, true);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void OnRightBtn()
    {
        // Jumps to the second page. SetPage indexes its page list directly, so this needs at least
        // two active pages.
        page.SetPage(1);
    }

    private void OnLeftBtn()
    {
        page.SetPage(0);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (opening)
                PressAction(null);
        }
    }

    /// <summary>
    /// Each Display method shows one tip and hides the window unless windowDis is true, and Close
    /// is disabled while a tip shows. Hiding a tip (dis false) with windowDis true is how the
    /// window comes back.
    /// </summary>
    public void DisplayConnectTips(bool dis, bool windowDis= false)
    {
        CloseButton.interactable = !dis;
        connectTips.SetActive(dis);
        failedTips.SetActive(false);
        isPayedTips.SetActive(false);
        window.SetActive(windowDis);
        TipsParent.SetActive(dis);
    }

    public void DisplaySucceedTips(string content, bool dis, bool windowDis = false)
    {
        LTLocalization.SetText(succeedTipsText, content);
        CloseButton.interactable = !dis;
        succeedTips.SetActive(dis);
        connectTips.SetActive(false);
        isPayedTips.SetActive(false);
        window.SetActive(windowDis);
        TipsParent.SetActive(dis);
    }

    public void DisplayFailedTips(string content, bool dis, bool windowDis = false)
    {
        LTLocalization.SetText(failedTipsText, content);
        CloseButton.interactable = !dis;
        failedTips.SetActive(dis);
        connectTips.SetActive(false);
        isPayedTips.SetActive(false);
        window.SetActive(windowDis);
        TipsParent.SetActive(dis);
    }

    public void DisplayIsPayedTips(string content, bool dis, bool windowDis = false)
    {
        LTLocalization.SetText(StageIsPayedText, content);
        CloseButton.interactable = !dis;
        isPayedTips.SetActive(dis);
        failedTips.SetActive(false);
        connectTips.SetActive(false);
        window.SetActive(windowDis);
        TipsParent.SetActive(dis);
    }

    void OnGetInfoOK(params object[] paramList)
    {
        // Index 0 is the price map, 1 the currency code, 2 the price prefix, 3 the requester ID.
        int id = (int)paramList[3];
        if (id != GetInstanceID())
        {
            return;
        }
        IAPPrice = (Dictionary<PurchaseType, string>)paramList[0];
        string currencyCode = (string)paramList[1];
        P = (string)paramList[2];
        // The map must hold all four purchase types, or the indexer throws KeyNotFoundException
        // and the connecting tip stays up. For example, prefix "$" and price "0.99" give "$ 0.99".
        LTLocalization.SetText(Price0, P + " " + IAPPrice[PurchaseType.coin99]);
        LTLocalization.SetText(Price1, P + " " + IAPPrice[PurchaseType.coin399]);
        LTLocalization.SetText(Price2, P + " " + IAPPrice[PurchaseType.coin1999]);
        LTLocalization.SetText(PriceStagePay, P + " " + IAPPrice[PurchaseType.StagePay]);
        LTLocalization.GetText(PriceResetStage, "Common_OK");
        // Prices are filled in, so the connecting tip is hidden and the window shown.
        DisplayConnectTips(false, true);
    }

    void OnGetInfoFailed(params object[] paramList)
    {
        // Failure replies carry the requester ID at index 0. IAPPrice stays null, so dismissing
        // this tip closes the window.
        int id = (int)paramList[0];
        if (id != GetInstanceID())
        {
            return;
        }

        string text = LTLocalization.GetText("Shop_ConnectFailed");
        DisplayFailedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    void OnGetInventoryFailed(params object[] paramList)
    {
        int id = (int)paramList[0];
        if (id != GetInstanceID())
        {
            return;
        }

        string text = LTLocalization.GetText("Shop_RestoreFailed");
        DisplayFailedTips(text, true);
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    void OnGetInventoryOK(params object[] paramList)
    {
        int id = (int)paramList[0];
        if (id != GetInstanceID())
        {
            return;
        }
        // Index 1 says whether the store reports the stage purchase as owned.
        bool flag = (bool)paramList[1];
        if (flag)
        {
            //存储游戏数据
            PromotionDataInstance.Instance.SaveToStagePayFlag();
            // Tells other listeners that the stage is now paid.
            QMsgDispatcher.SendGlobalMsg(this, MsgName.StagePayed);
            string text = LTLocalization.GetText("Shop_RestoreSucceed");
            DisplaySucceedTips(text, true);
            itemStageBtn.onClick.RemoveAllListeners();
            itemResumeBtn.onClick.RemoveAllListeners();
            itemStageBtn.onClick.AddListener(OnPayedPurchaseClick);
            itemResumeBtn.onClick.AddListener(OnPayedRestoreClick);
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        }
        else
        {
            // When the purchase is not owned, the restore is reported as failed.
            string text = LTLocalization.GetText("Shop_RestoreFailed");
            DisplayFailedTips(text, true);
        }
    }

    void RegisterMsg()
    {
        // Each registration here is matched in UnRegisterMsg, which runs when the close tween
        // ends.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoOK, OnGetInfoOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoFailed, OnGetInfoFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseOK, OnPurchaseOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseFailed, OnPurchaseFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.StagePayFinish, OnStagePayFinish);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetInventoryOK, OnGetInventoryOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetInventoryFailed, OnGetInventoryFailed);
    }

    void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoFailed);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseFailed);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.StagePayFinish);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetInventoryOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetInventoryFailed);
    }
    public void CheckResolution()
    {
        // Shrinks the window on narrower screens by width/height ratio. 1024x768 (1.33) gives
        // 0.72, 1920x1080 (1.78) gives 0.82, ratios up to 2.0 give 0.93, and wider screens keep
        // the existing scale.
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float screenRateing = screenWidth / screenHeight;
        if (screenRateing <= 1.4f)
        {
            Vector3 scale = new Vector3(0.72f, 0.72f, 1);
            window.transform.localScale = scale;
        }
        else if (screenRateing <= 1.78f)
        {
            Vector3 scale = new Vector3(0.82f, 0.82f, 1);
            window.transform.localScale = scale;
        }
        else if (screenRateing <= 2)
        {
            Vector3 scale = new Vector3(0.93f, 0.93f, 1);
            window.transform.localScale = scale;
        }
    }
}
