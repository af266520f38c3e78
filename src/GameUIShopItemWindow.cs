/*
 * Drives the in-game item bar, its description tips and the in-app purchase flow. Init loads saved
 * item counts, subscribes to global messages (unsubscribed in OnDestroy), registers every ShopItem
 * child by its type and starts a coroutine that shifts the UI when the screen orientation changes.
 * A DisplayShopIconInfo message fills and fades in a tip, which fades out after two seconds or
 * when another tip opens. SetPayWindow pauses the game and opens the pay window straight away if a
 * price is cached; otherwise it asks the SDK for IAP info, and the reply handlers wait one
 * real-time second before opening the window or resuming the game.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class GameUIShopItemWindow : MonoBehaviour, IMsgSender, IMsgReceiver
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened window is the one other code reaches.
    /// </summary>
    public static GameUIShopItemWindow instance;
    /// <summary>
    /// Acts as a master switch: while false, SetActive keeps the item bar hidden whatever it is
    /// passed.
    /// </summary>
    public bool isDisplay = true;
    public Transform ShopItemParent, SkillTipsParent, ShopTipsParent, missionTipsParent;
    public RectTransform TipsRect;
    public Text TipsTitleText, TipsText;
    public CanvasGroup TipsCG;

    public GameObject payWindowPrefab;
    /// <summary>
    /// Created from payWindowPrefab on the first OpenPayWindow call and reused after that.
    /// </summary>
    private PayPanel payWindow;
    // 各种道具的遍历器
    public Dictionary<ShopItemType, ShopItem> scrDict;
    // 购买弹窗/网络延迟等响应曲线
    public AnimationCurve curve;
    #region 购买/ 网络延迟时的提示

    // 客户端弹窗；付费点延迟时的提示框；
    public GameObject TipsParent, connectTips, succeedTips, failedTips, mask;
    // loading图片（~转圈圈）
    public Transform loadingImage;
    // “loading...”文本
    public Text connectTipsText;
    // 付费成功后的提示文本
    public Text succeedTipsText;
    // 付费失败后的提示文本
    public Text failedTipsText;
    /// <summary>
    /// Stays empty until the first successful IAP info reply. SetPayWindow uses an empty value to
    /// decide whether it must ask the SDK first. Nothing here clears it again, so later purchases
    /// skip the request.
    /// </summary>
    private string price = string.Empty;
    // 网络延迟提示框中的旋转物体的旋转速度
    private float speed = 30;
    // 等待的协程
    private Coroutine cor;
    /// <summary>
    /// 是否正在连接中
    /// </summary>
    private bool connecting = false;
    #endregion

    //购买后执行的方法
    private Action afterInfoAction = null;
    // 购物车界面当前玩家所选的购买项
    private ShopItemType openPayType;
    // 当前屏幕状态
    private ScreenOrientation currScreenType;
    #region MonoBehaviour
    /// <summary>
    /// Runs only on iPhone players whose model prefix before the first comma equals "iPhone10" or
    /// "iPhone11". Every 0.5 s it compares Screen.orientation with currScreenType. On leaving
    /// LandscapeRight it adds RightLiuHai to the x of the four parents; on entering it, it
    /// subtracts. Example: with RightLiuHai 40 and x 0, entering LandscapeRight gives -40 and
    /// leaving restores 0. currScreenType starts at the enum default, so starting in LandscapeRight
    /// triggers the first shift.
    /// </summary>
    IEnumerator CheckLiuhai()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string device = SystemInfo.deviceModel;
            Debug.Log(device);
            string[] modelGroup1 = device.Split(',');
            if (modelGroup1.Length > 0)
            {
                string modelGroup2 = modelGroup1[0];
                if (modelGroup2 == "iPhone10" || modelGroup2 == "iPhone11")
                {
                    while (true)
                    {
                        yield return Yielders.GetWaitForSeconds(0.5f) ;
                        if (Screen.orientation != currScreenType)
                        {
                            if (currScreenType == ScreenOrientation.LandscapeRight)
                            {
                                var curr = MonitorData.Instance.RightLiuHai;
                                var pos = ShopItemParent.localPosition;
                                pos.x += curr;
                                ShopItemParent.localPosition = pos;
                                pos = SkillTipsParent.localPosition;
                                pos.x += curr;
                                SkillTipsParent.localPosition = pos;
                                pos = ShopTipsParent.localPosition;
                                pos.x += curr;
                                ShopTipsParent.localPosition = pos;
                                pos = missionTipsParent.localPosition;
                                pos.x += curr;
                                missionTipsParent.localPosition = pos;
                            }
                            else if (Screen.orientation == ScreenOrientation.LandscapeRight)
                            {
                                var curr = MonitorData.Instance.RightLiuHai;
                                var pos = ShopItemParent.localPosition;
                                pos.x -= curr;
                                ShopItemParent.localPosition = pos;
                                pos = SkillTipsParent.localPosition;
                                pos.x -= curr;
                                SkillTipsParent.localPosition = pos;
                                pos = ShopTipsParent.localPosition;
                                pos.x -= curr;
                                ShopTipsParent.localPosition = pos;
                                pos = missionTipsParent.localPosition;
                                pos.x -= curr;
                                missionTipsParent.localPosition = pos;
                            }
                            // Recorded on every change, including one between two non-right
                            // orientations, so the next poll reacts only to a new change.
                            currScreenType = Screen.orientation;
                        }
                    }
                }
            }

        }
    }



    void Awake()
    {
        instance = this;
        CheckResolution();
    }

    // 初始化各种道具和计数器
    public void Init(Combat samCombat, Action ac)
    {
        // 按键的计数器初始化，（以及炼成炸弹、梯子、绳索的Toggle）
        Dictionary<ShopItemType, int> shopItemCount = XmlOperation.LoadShopItemCount();
        // Subscribes before the items are set up; UnReceiveMsg in OnDestroy removes these same
        // four subscriptions.
        ReceiveMsg();
        // 字典的初始化
        scrDict = new Dictionary<ShopItemType, ShopItem>();
        // 看看道具栏中包含多少种按键，依次进行初始化
        for (int i = 0; i < ShopItemParent.childCount; i++)
        {
            GameObject itemChild = ShopItemParent.GetChild(i).gameObject;

            ShopItem curShopItem = itemChild.GetComponent<ShopItem>();
            // Every direct child needs a ShopItem component, or the Init call hits a null. The Add
            // below throws if two children share a shopItemType.
            curShopItem.Init(this, shopItemCount, samCombat);
            // 收集各种shopItem
            scrDict.Add(curShopItem.shopItemType, curShopItem);
        }
        // Runs after every item is in scrDict, so the callback can look up any of them.
        if (ac != null)
        {
            ac();
        }
        LTLocalization.GetText(connectTipsText, "Shop_ConnectTips");
        StartCoroutine(CheckLiuhai());
    }
    #endregion
    #region 显示ShopItemInfo

    // 展示ShopItem的介绍
    private string theHoldItemName = string.Empty;
    /// <summary>
    /// paramList[0] is the item name used to build the localisation keys. Any running auto-close
    /// coroutine is stopped before a new one starts, so the tip stays up for two seconds after the
    /// latest request.
    /// </summary>
    private void DisplayShopItemInfo(object[] paramList)
    {


        theHoldItemName = (string)paramList[0];
        SetItemTipsContent();
        if (cor != null)
        {
            StopCoroutine(cor);
        }
        cor = StartCoroutine(YieldToCloseTips());
    }

    private IEnumerator YieldToCloseTips()
    {

        yield return Yielders.GetWaitForSeconds(2);
        SetFadeAnimation(0);
    }

    // 松开鼠标时，关闭Tips
    private void ItemOnHoldUp(PointerEventData eventData)
    {
        // 关闭Tips
        SetFadeAnimation(0);
        // Removes itself from both release inputs, so the handler runs once per hold.
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1HoldUp, ItemOnHoldUp);
        InputManager.Instance.RemoveSpecialAction(InputType.Fire1Up, ItemOnHoldUp);
    }

    // 设置Tips上的介绍
    private void SetItemTipsContent()
    {
        LTLocalization.GetText(TipsTitleText, "ShopItem_" + theHoldItemName);
        LTLocalization.GetText(TipsText, string.Format("ShopItem_{0}_Description", theHoldItemName));
        // Must run after both texts are set so their preferred heights match the new content.
        // Example: title 30 plus body 80 plus 50 padding makes the tip 160 high.
        float height = TipsTitleText.preferredHeight + TipsText.preferredHeight + 50;
        Vector2 size = TipsRect.sizeDelta;
        size.y = height;
        TipsRect.sizeDelta = size;

        // 显示Tips
        SetFadeAnimation(1);

        // 集体关闭其它的关于道具的弹窗
        QMsgDispatcher.SendGlobalMsg(this, MsgName.InfoTipsOpend, this.GetInstanceID());
    }

    // 关闭道具带框的显示，并停下协程
    private void OnOtherTipsOpened(params object[] paramList)
    {
        int senderId = (int)paramList[0];
        if (senderId != this.GetInstanceID())
        {
            if (TipsCG.alpha != 0)
            {
                SetFadeAnimation(0);
            }
        }
    }
    private void SetFadeAnimation(float targetValue)
    {
        // An exact match means no fade is needed. While a fade is still moving toward the target,
        // alpha differs from it and the code continues.
        if (TipsCG.alpha == targetValue)
        {
            return;
        }
        // Completing a running tween first snaps alpha to that tween's end value, so two fades
        // never fight over it. SetUpdate(true) lets the new fade run on unscaled time while the
        // game is paused.
        if (DOTween.IsTweening(TipsCG))
        {
            DOTween.Complete(TipsCG);
        }
        TipsCG.DOFade(targetValue, MonitorData.Instance.UIChangeDuration).SetUpdate(true);
    }
    #endregion
    #region 付费
    // 发送付费请求（可能需要等待网络延迟，等待接收到价格、货币、id之后）
    private void OnGetIapInfoOK(params object[] paramList)
    {
        // Payload layout is [0] price dictionary, [1] currency code, [2] currency sign, [3]
        // requester ID. The message is global, so replies meant for other requesters are ignored.
        int recvId = (int)paramList[3];
        if (recvId != GetInstanceID())
        {
            return;
        }
        var priceDic = (Dictionary<PurchaseType, string>)paramList[0];
        var currencyCode = (string)paramList[1];
        string currencySign = (string)paramList[2];
        // Stores the currency sign, a space, then the price entry for ReinforceShopItem; this string is
        // what the pay window shows.
        price = currencySign + " " + priceDic[PurchaseType.ReinforceShopItem];
        string tips = LTLocalization.GetText("Shop_PurchaseSucceed");
        // The overlay stays up for one real-time second, then the success path clears connecting,
        // hides it and runs afterInfoAction.
        DisplayConnectTips(true);
        StartCoroutine(GetYieldTimeWithoutTimeScale(true, 1));
    }

    private void OnGetIapInfoFailed(params object[] paramList)
    {
        // In the failure payload the requester ID is at index 0.
        int recvId = (int)paramList[0];
        if (recvId != GetInstanceID())
        {
            return;
        }
        string tips = LTLocalization.GetText("Shop_ConnectFailed");
        DisplayFailedTips(tips, true);
        // After one second the overlay hides, connecting is cleared and the game resumes from the
        // pause taken in SetPayWindow.
        StartCoroutine(GetYieldTimeWithoutTimeScale(false, 1));
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, this.transform);
    }


    /// <summary>
    /// 获取付费信息成功，且在点击付费后1s等待时开启付费窗口
    /// </summary>
    private void AllowedClick()
    {
        // Broadcasts AllowedClick with a payload of 1.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.AllowedClick, 1);

    }
    #endregion

    // 用OnDestroy()取消消息订阅
    private void OnDestroy()
    {
        UnReceiveMsg();
    }
    // 打开道具栏窗口
    public void SetActive(bool b)
    {
        // Visible only when both b and isDisplay are true.
        ShopItemParent.gameObject.SetActive(b && isDisplay);
    }

    internal void SetPayWindow(ShopItemType shopItemType)
    {
        // The pause is keyed by this instance's ID; OnPayWindowClose or the failure path resumes
        // with the same ID.
        TimeScaler.Instance.PauseGame(GetInstanceID());

        openPayType = shopItemType;
        // Cleared first so that an action left over from an earlier request never runs for this
        // one.
        afterInfoAction = null;
        if (string.IsNullOrEmpty(price))
        {
            // While a request is pending, a repeat call returns here without sending another; the
            // game stays paused from the call above.
            if (connecting)
            {
                return;
            }
            connecting = true;
            afterInfoAction = OpenPayWindow;
            DisplayConnectTips(true);
            SDKInterface.Instance().GetIapInfo(this.GetInstanceID(), true);
        }
        else
        {
            OpenPayWindow();
        }
    }

    private void OpenPayWindow()
    {
        if (payWindow == null)
        {
            // worldPositionStays is false, so the window takes its layout from
            // LevelManager.instance.canvas.
            payWindow = Instantiate(payWindowPrefab, LevelManager.instance.canvas, false).GetComponent<PayPanel>();
        }
        // 关闭所有音乐
        AudioController.Instance.SoundAllPause();

        payWindow.gameObject.SetActive(true);
        // SetTarget receives the chosen type, the cached price and OnPayWindowClose, which undoes
        // both the game pause and the audio pause.
        AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, this.transform);
        // 将玩家所选购买项的相关信息传进付费界面
        payWindow.SetTarget(openPayType, price, OnPayWindowClose);
    }

    private void OnPayWindowClose()
    {
        TimeScaler.Instance.ResumeGame(GetInstanceID());
        AudioController.Instance.SoundAllResume();
    }
    #region 设置购物车和技能Tips窗口的碰撞框


    /// <summary>
    /// Applies the same shift as entering LandscapeRight in CheckLiuhai and records that state.
    /// This keeps the polling coroutine from shifting the parents a second time.
    /// </summary>
    private void SetShopitemPosition()
    {
        var curr = MonitorData.Instance.RightLiuHai;
        var pos = ShopItemParent.localPosition;
        pos.x -= curr;
        ShopItemParent.localPosition = pos;
        pos = SkillTipsParent.localPosition;
        pos.x -= curr;
        SkillTipsParent.localPosition = pos;
        pos = ShopTipsParent.localPosition;
        pos.x -= curr;
        ShopTipsParent.localPosition = pos;
        pos = missionTipsParent.localPosition;
        pos.x -= curr;
        missionTipsParent.localPosition = pos;
        currScreenType = ScreenOrientation.LandscapeRight;
        Debug.Log("SetShopitemPosition");

    }
    /// <summary>
    /// Reverses SetShopitemPosition and records the current orientation, matching CheckLiuhai's
    /// branch for leaving LandscapeRight.
    /// </summary>
    private void SetShopitemPositionOri()
    {
        var curr = MonitorData.Instance.RightLiuHai;
        var pos = ShopItemParent.localPosition;
        pos.x += curr;
        ShopItemParent.localPosition = pos;
        pos = SkillTipsParent.localPosition;
        pos.x += curr;
        SkillTipsParent.localPosition = pos;
        pos = ShopTipsParent.localPosition;
        pos.x += curr;
        ShopTipsParent.localPosition = pos;
        pos = missionTipsParent.localPosition;
        pos.x += curr;
        missionTipsParent.localPosition = pos;
        currScreenType = Screen.orientation;
        Debug.Log("SetShopitemPositionOri");
    }

    #endregion
    #region 等待网络延迟
    /// <summary>
    ///  显示提示：正在连接服务器
    /// </summary>
    /// <param name="dis">if set to <c>true</c> [dis].</param>
    public void DisplayConnectTips(bool dis, bool windowDis = false)
    {
        // The failed tip is always hidden here, so the connect and failed tips never show
        // together. Rotate is started by name so that the string overload of StopCoroutine can
        // stop it.
        mask.SetActive(dis);
        connectTips.SetActive(dis);
        failedTips.SetActive(false);
        TipsParent.SetActive(dis);
        if (dis)
        {
            StartCoroutine("Rotate");
        }
        else
        {
            StopCoroutine("Rotate");
        }
    }
    /// <summary>
    /// 显示提示：连接成功
    /// </summary>
    /// <param name="dis">if set to <c>true</c> [dis].</param>
    public void DisplaySucceedTips(string content, bool dis, bool windowDis = false)
    {
        // Each display method hides connectTips. Passing false for dis takes down the mask and the
        // whole tip panel.
        LTLocalization.SetText(succeedTipsText, content);
        mask.SetActive(dis);
        succeedTips.SetActive(dis);
        connectTips.SetActive(false);
        TipsParent.SetActive(dis);
    }
    /// <summary>
    /// 显示提示：连接失败
    /// </summary>
    /// <param name="dis">if set to <c>true</c> [dis].</param>
    public void DisplayFailedTips(string content, bool dis, bool windowDis = false)
    {
        LTLocalization.SetText(failedTipsText, content);
        mask.SetActive(dis);
        failedTips.SetActive(dis);
        connectTips.SetActive(false);
        TipsParent.SetActive(dis);
    }

    /// <summary>
    /// 提示-显示小圈圈转动
    /// </summary>
    /// <returns></returns>
    private IEnumerator Rotate()
    {
        while (true)
        {
            if (loadingImage.gameObject.activeInHierarchy)
            {
                // Turns by -0.01 × 30 = -0.3 degrees about z each frame, and only while the image
                // is visible.
                loadingImage.Rotate(0, 0, -0.01f * speed);
            }
            yield return null;
        }
    }
    // 等待一定时间后显示对应提示
    private IEnumerator GetYieldTimeWithoutTimeScale(bool succees, float time)
    {
        // Adds unscaledDeltaTime from a real-time start, so the wait still ends while TimeScaler
        // has the game paused. Example: time 1 at 60 fps is about 60 frames.
        float startTime = Time.realtimeSinceStartup;
        float targetTime = startTime + time;
        while (startTime < targetTime)
        {
            startTime += Time.unscaledDeltaTime;
            yield return null;
        }
        if (succees)
        {
            connecting = false;
            DisplaySucceedTips(string.Empty, false);
            if (afterInfoAction != null)
            {
                afterInfoAction();
            }
        }
        else
        {
            connecting = false;
            DisplayFailedTips(string.Empty, false);
            // On failure the game resumes here and no pay window opens.
            TimeScaler.Instance.ResumeGame(GetInstanceID());
        }
    }
    #endregion
    #region 消息的订阅/取消订阅
    /// <summary>
    /// 订阅消息
    /// </summary>
    private void ReceiveMsg()
    {
        // 订阅接受付费信息成功 / 获取付费信息失败
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoOK, OnGetIapInfoOK);
        // Each handler checks the payload itself; subscribing does not filter by sender.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoFailed, OnGetIapInfoFailed);
        // 订阅显示ShopItemTips的相关看见
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.DisplayShopIconInfo, DisplayShopItemInfo);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.InfoTipsOpend, OnOtherTipsOpened);

    }
    /// <summary>
    /// 取消订阅消息
    /// </summary>
    private void UnReceiveMsg()
    {
        // 取消订阅接受付费信息成功 / 获取付费信息失败
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoFailed);
        // 取消订阅显示ShopItemTips的相关看见
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.DisplayShopIconInfo);
        // Must match the message names registered in ReceiveMsg, or those handlers stay subscribed
        // after the window is destroyed.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.InfoTipsOpend);
    }
    #endregion

    private void CheckResolution()
    {
    }
}
