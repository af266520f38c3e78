/*
 * Runs a pay-to-reinforce popup for shop items. SetTarget fills the item slots and price, moves
 * the panel to the front and activates it. Activation makes OnEnable register payment handlers and
 * replay a scale-up tween. The pay button hands off to the SDK and shows a connecting tip, and the
 * SDK's reply replaces that tip with a success or failure tip. Taps on the background mask or on a
 * success tip close the panel, send a tracking event and invoke the callback stored by SetTarget.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PayPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver
{
    public static PayPanel Instance;

    public Transform window;
    public AnimationCurve curve;
    public Text TitleText;

    public Text BottomText;
    public RectTransform bottomRect;
    public Text PayButtonText;
    public Button PayButton;
    public GameObject connectTips;
    public GameObject succeedTips;
    public GameObject failedTips;
    public GameObject payWindow;
    public Text connectTipsText;
    public Text succeedTipsText;
    public Text failedTipsText;
    public Image Item1Ima;
    public Image Item2Ima;
    public Image Item3Ima;
    public Sprite GBSp;
    public Sprite FFSp;
    public Sprite PBSp;
    public Vector3 oriScale = new Vector3(0.3f, 0.3f, 0.3f);

    public float animaTime = 0.5f;
    public int widthAdd = 150;

    /// <summary>
    /// Set only by OnPayOK, cleared by SetTarget, and reported as the outcome when the panel
    /// closes.
    /// </summary>
    private bool buyed = false;

    /// <summary>
    /// Runs once, behind the null tween check in SetTarget and OnEnable; a second run would add
    /// another click listener to the pay button.
    /// </summary>
    private void Init()
    {
        Instance = this;
        LTLocalization.GetText(PayButtonText, "Common_Pay");
        PayButton.onClick.AddListener(PayForShopItem);

        LTLocalization.GetText(TitleText, "Game_ShopItem");
        LTLocalization.GetText(BottomText, "Game_ShopItemTips1");
        LTLocalization.GetText(connectTipsText, "Shop_ConnectTips");
        LTLocalization.GetText(failedTipsText, "Shop_ConnectFailed");
        LTLocalization.GetText(succeedTipsText, "Shop_PurchaseSucceed");

        SetBottomWidth();
    }

    private Tweener tween;

    public void SetTarget(ShopItemType shopItemType, string price, Action action)
    {
        if (tween == null)
        {
            Init();
            // The tween plays on unscaled time, so it runs while the game is paused, and is kept
            // alive and paused so OnEnable can restart it on each opening.
            tween = window.DOScale(1, animaTime).SetEase(curve).SetAutoKill(false).SetUpdate(true).Pause();
        }

        transform.SetAsLastSibling();

        buyed = false;
        this.action = action;
        SetItemSp(shopItemType);
        LTLocalization.SetText(PayButtonText, price);
        // Activation triggers OnEnable, which registers for payment messages; on a panel that is
        // already active, OnEnable does not run again.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the strip width to half of the text's preferred width plus widthAdd, kept within 150 to
    /// 300: with widthAdd 150, widths of 400, 100 and 600 give 275, 150 and 300.
    /// </summary>
    private void SetBottomWidth()
    {
        float value = BottomText.preferredWidth;

        value += widthAdd;
        value /= 2;
        value = Mathf.Clamp(value, 150, 300);
        Vector2 des = bottomRect.sizeDelta;
        des.x = value;
        bottomRect.sizeDelta = des;
    }

    private void SetItemSp(ShopItemType type)
    {
        // The chosen item takes the first slot; an unlisted type leaves the sprites unchanged.
        switch (type)
        {
            case ShopItemType.GreenBean:
                Item1Ima.sprite = GBSp;
                Item2Ima.sprite = FFSp;
                Item3Ima.sprite = PBSp;
                break;
            case ShopItemType.TheFrostFalls:
                Item1Ima.sprite = FFSp;
                Item2Ima.sprite = GBSp;
                Item3Ima.sprite = PBSp;
                break;
            case ShopItemType.PowerfulBean:
                Item1Ima.sprite = PBSp;
                Item2Ima.sprite = GBSp;
                Item3Ima.sprite = FFSp;
                break;
        }
    }

    //充值成功
    private void OnPayOK(object[] paramList)
    {
        // Grants one of each item and writes the file once. No instance ID is compared here, so
        // any UseForPlayerPay message that arrives while the panel is enabled runs this.
        XmlOperation.SaveChangeShopItemValue(ShopItemType.GreenBean, 1);
        XmlOperation.SaveChangeShopItemValue(ShopItemType.TheFrostFalls, 1);
        XmlOperation.SaveChangeShopItemValue(ShopItemType.PowerfulBean, 1);
        XmlOperation.WriteXmlFile();

        AudioController.Instance.SoundPlay(AudioName.Shop_Buy, transform);
        // False ends the purchase state that PayForShopItem set with true.
        LevelManager.instance.OnLeaveForPurchase(false);
        DisplaySucceedTips(true);
        buyed = true;
    }

    private void OnPayFailed(object[] paramList)
    {
        // Index 1 carries the instance ID sent with Purchase; replies meant for other panels are
        // ignored.
        int instID = (int)paramList[1];
        if (instID != GetInstanceID()) return;
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
        LevelManager.instance.OnLeaveForPurchase(false);
        DisplayFailedTips(true);
    }

    private void PayForShopItem()
    {
        // Hides the pay window behind the connecting tip, which also blocks closing through the
        // mask until a result arrives.
        DisplayConnectTips(true);
        LevelManager.instance.OnLeaveForPurchase(true);
        SDKInterface.Instance().Purchase(PurchaseType.ReinforceShopItem, GetInstanceID(), true);
    }

    private void OnEnable()
    {
        if (tween == null)
        {
            Init();
            tween = window.DOScale(1, animaTime).SetEase(curve).SetAutoKill(false).SetUpdate(true).Pause();
        }

        RegisterMsg();

        // Resetting to oriScale first makes each opening grow from small rather than start at full
        // size.
        window.localScale = oriScale;
        tween.Restart();
        AudioController.Instance.SoundPlay(AudioName.BuildLearnWindow_Display0, transform);
    }

    private Action action;

    private void OnDisable()
    {
        UnRegisterMsg();
    }

    /// <summary>
    /// Each Display method sets its own tip, hides a conflicting one, and shows the pay window only
    /// when windowDis is true.
    /// </summary>
    public void DisplayConnectTips(bool dis, bool windowDis = false)
    {
        connectTips.SetActive(dis);
        failedTips.SetActive(false);
        payWindow.SetActive(windowDis);
    }

    public void DisplaySucceedTips(bool dis, bool windowDis = false)
    {
        succeedTips.SetActive(dis);
        connectTips.SetActive(false);
        payWindow.SetActive(windowDis);
    }

    public void DisplayFailedTips(bool dis, bool windowDis = false)
    {
        failedTips.SetActive(dis);
        connectTips.SetActive(false);
        payWindow.SetActive(windowDis);
    }

    /// <summary>
    /// Unity sends pointer-up only to the object that took pointer-down, so this empty handler is
    /// what lets OnPointerUp fire.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The background closes the panel only when the hit object is named Mask and no tip is
        // showing.
        if (eventData.pointerCurrentRaycast.gameObject != null &&
            eventData.pointerCurrentRaycast.gameObject.name == "Mask" && !connectTips.activeInHierarchy &&
            !failedTips.activeInHierarchy && !succeedTips.activeInHierarchy)
        {
            gameObject.SetActive(false);

            TrackEvent.Instance.TrackReinforceShopItem(buyed,
                LevelManager.instance.CurrLevel + 1,
                LevelManager.instance.CurrRoundNumber,
                MonitorData.Instance.difficulty);

            if (action != null)
            {
                action();
            }
            return;
        }

        // Any tap dismisses a failure tip and brings back the pay window. A success tip instead
        // closes the panel with the same tracking and callback as the mask path.
        if (failedTips.activeInHierarchy)
        {
            DisplayFailedTips(false, true);
        }
        else if (succeedTips.activeInHierarchy)
        {
            DisplaySucceedTips(false, true);
            gameObject.SetActive(false);

            TrackEvent.Instance.TrackReinforceShopItem(buyed,
                LevelManager.instance.CurrLevel + 1,
                LevelManager.instance.CurrRoundNumber,
                MonitorData.Instance.difficulty);

            if (action != null)
            {
                action();
            }
        }
    }

    private void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.UseForPlayerPay, OnPayOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseFailed, OnPayFailed);
    }

    private void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.UseForPlayerPay);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseFailed);
    }
}
