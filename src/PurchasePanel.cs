/*
 * Shows a one-off gift offer in a prefab spawned by GetGo under the canvas. Init stores the price
 * table and currency prefix, fills the texts, wires both buttons, starts the intro animation and
 * registers for purchase replies. Buying swaps the buttons for a spinning loader. On success it
 * grants coins and three item counts to both the scene's item window and saved data, then shows a
 * success icon and destroys the panel after a second. On failure it shows a red icon and restores
 * the buttons after a second; cancel destroys the panel at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PurchasePanel : MonoBehaviour, IMsgReceiver
{
    public Text Count1Text;

    public Button GreenButton;
    public Button RedButton;
    public Text GreenText;
    public Text RedText;

    public Animator PurchaseAnimator;
    public Image loading;
    public Sprite failed;
    public Sprite success;
    public Sprite load;

    public Text TitleText;

    private Dictionary<PurchaseType, string> data;
    private string P;
    /// <summary>
    /// Loads the prefab from Resources and parents it under Canvas/ChildTransform without keeping
    /// world position, so the prefab's own layout applies; if that path is missing, reading
    /// .transform throws.
    /// </summary>
    public static PurchasePanel GetGo()
    {
        GameObject p = Resources.Load<GameObject>("Prefabs/UI/Game/PurchasePanel");
        Transform parent = GameObject.Find("Canvas/ChildTransform").transform;
        GameObject go = Instantiate(p, parent, false);
        PurchasePanel controller = go.GetComponent<PurchasePanel>();
        return controller;
    }

    /// <summary>
    /// 初始化界面的的值
    /// </summary>
    public void Init(Dictionary<PurchaseType, string> data, string P)
    {
        // data must hold a PurchaseType.Gift entry, which SetGiftData reads. Call this once per
        // panel, since each call adds button listeners and registers messages again.
        this.data = data;
        this.P = P;
        InitPurchasePanel();
        SetGiftData();
        // Read after setup, so Update uses the shared UI rotation speed instead of the field's
        // default of 60.
        speed = MonitorData.Instance.UIRotateSpeed;
    }

    bool rotate = true;
    float speed = 60;
    void Update()
    {
        // Spins clockwise in degrees per second on scaled time, and only while the loader is
        // visible and no result icon has stopped it.
        if (rotate && loading.gameObject.activeInHierarchy)
            loading.transform.Rotate(0, 0, -Time.deltaTime * speed);
    }

    /// <summary>
    /// 初始化界面并播放动画
    /// </summary>
    private void InitPurchasePanel()
    {
        LTLocalization.GetText(RedText, "Game_BuyGiftCancel");
        LTLocalization.GetText(TitleText, "Game_BuyGiftTitle");

        GreenButton.onClick.AddListener(OnGreenBtnClick);
        RedButton.onClick.AddListener(OnRedBtnClick);
        PurchaseAnimator.SetTrigger("Run");
        RegisterMsg();
        AudioController.Instance.SoundPlay(AudioName.Victory_ShowGift, transform);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    private void SetGiftData()
    {
        string s1 = LTLocalization.GetText("Game_BuyGiftDescr");
        string t1 = LTLocalization.GetText("ShopItem_GreenBean") + "x" + MonitorData.Instance.PromotionGiftItem1Count;
        string t2 = LTLocalization.GetText("ShopItem_TheFrostFalls") + "x"+ MonitorData.Instance.PromotionGiftItem2Count;
        string t3 = LTLocalization.GetText("ShopItem_PowerfulBean") + "x" + MonitorData.Instance.PromotionGiftItem3Count;
        string t4 = LTLocalization.GetText("Shop_Coins") + "x" + MonitorData.Instance.PromotionGiftCoinsCount;

        // The localized description must take four placeholders, filled with the three item lines
        // and the coin line; each line is a name, an x and a count, so a count of 3 ends in x3.
        s1 = string.Format(s1, t1, t2, t3, t4);

        LTLocalization.SetText(GreenText, P + " " + data[PurchaseType.Gift]);
        LTLocalization.SetText(Count1Text, s1);
    }

    /// <summary>
    /// 点击购买时隐藏按钮，显示加载转圈
    /// </summary>
    private void OnGreenBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        // The instance ID travels with the request so that replies can be matched to this panel.
        SDKInterface.Instance().Purchase(PurchaseType.Gift, GetInstanceID());
        RedButton.gameObject.SetActive(false);
        GreenButton.gameObject.SetActive(false);
        loading.gameObject.SetActive(true);
        loading.sprite = load;
        loading.color = Color.white;
        rotate = true;
    }

    /// <summary>
    /// 充值购买失败后的表现
    /// </summary>
	private void OnPurchaseFailed(object[] paramList)
    {
        // Index 1 of the reply carries the instance ID; replies meant for other panels are
        // ignored.
        int instID = (int)paramList[1];
        if (instID != GetInstanceID()) return;
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
        loading.sprite = failed;
        loading.color = Color.red;
        rotate = false;
        // Clearing the rotation keeps the failure icon from being left tilted by the spinner.
        loading.transform.rotation = Quaternion.identity;
        StartCoroutine(YieldToReset());
    }

    /// <summary>
    /// 回到界面的初始面板
    /// </summary>
    IEnumerator YieldToReset()
    {
        // After a one-second pause the offer returns, so the player can retry or cancel.
        yield return Yielders.GetWaitForSeconds(1f);
        RedButton.gameObject.SetActive(true);
		GreenButton.gameObject.SetActive(true);
		loading.gameObject.SetActive(false);
    }

    bool buyed = false;
    private void OnPurchaseOK(object[] paramList)
    {
        int instID = (int)paramList[1];
        if (instID != GetInstanceID()) return;

        AudioController.Instance.SoundPlay(AudioName.Achi_GetAward, transform);
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionGiftCoinsCount);
        // Each item is added first to the live item window and then to saved data, and scrDict
        // must hold all three keys. The file is written once, after all the changes.
        GameUIShopItemWindow.instance.scrDict[ShopItemType.GreenBean].AddCountFormFindAtScene(ShopItemType.GreenBean, MonitorData.Instance.PromotionGiftItem1Count);
        XmlOperation.SaveChangeShopItemValue(ShopItemType.GreenBean, MonitorData.Instance.PromotionGiftItem1Count);
        GameUIShopItemWindow.instance.scrDict[ShopItemType.TheFrostFalls].AddCountFormFindAtScene(ShopItemType.TheFrostFalls, MonitorData.Instance.PromotionGiftItem2Count);
        XmlOperation.SaveChangeShopItemValue(ShopItemType.TheFrostFalls, MonitorData.Instance.PromotionGiftItem2Count);
        GameUIShopItemWindow.instance.scrDict[ShopItemType.PowerfulBean].AddCountFormFindAtScene(ShopItemType.PowerfulBean, MonitorData.Instance.PromotionGiftItem3Count);
        XmlOperation.SaveChangeShopItemValue(ShopItemType.PowerfulBean, MonitorData.Instance.PromotionGiftItem3Count);
        XmlOperation.WriteXmlFile();

        loading.sprite = success;
        loading.color = Color.white;
        rotate = false;
        loading.transform.localRotation = Quaternion.identity;
        buyed = true;
        StartCoroutine(YieldToClose());
    }

    /// <summary>
    /// 延时关闭
    /// </summary>
    IEnumerator YieldToClose()
    {
        yield return Yielders.GetWaitForSeconds(1f);
        ClosePurchasePanel();
    }

    /// <summary>
    /// 点击取消购买时的逻辑
    /// 关闭界面，还原界面
    /// </summary>
    private void OnRedBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        ClosePurchasePanel();
    }

    /// <summary>
    /// 关闭充值界面
    /// </summary>
    private void ClosePurchasePanel()
    {
        // Reports whether a purchase succeeded, then unregisters before destroying, so the
        // dispatcher keeps no handlers on a destroyed panel.
        TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionGift, buyed);
        UnRegisterMsg();
        Destroy(gameObject);
    }

    private void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseOK, OnPurchaseOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseFailed, OnPurchaseFailed);
    }

    private void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseFailed);
    }
}
