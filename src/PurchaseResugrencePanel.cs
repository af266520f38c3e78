/*
 * Offers a paid revive with a countdown, in a normal or a fight variant. OpenPanel stores the mode
 * and both callbacks, resets the timer and registers for messages. It then either fetches IAP
 * prices behind a loader or, if they are cached, shows the buy button and starts the unscaled-time
 * countdown. Buying stops the countdown and starts the purchase for the current mode. Success
 * revives through the level manager and runs the success callback, while close or timeout runs the
 * failure callback; every exit goes through CloseGameobject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseResugrencePanel : MonoBehaviour, IMsgReceiver
{

    public Text timer;
    public Text content;
    public Text price;
    public GameObject normalAwarad;
    public GameObject fightAward;
    public Button greenBtn;
    public Button closeBtn;
    public Image loading;
    public Sprite loadingSp;
    public Sprite successSp;
    public Sprite failedSp;

    /// <summary>
    /// Guards Init so that button listeners are added only once across repeated openings.
    /// </summary>
    private bool inited;
    private float currTimer;
    /// <summary>
    /// Null until a price fetch succeeds, then kept for later openings so the fetch is skipped.
    /// </summary>
    private Dictionary<PurchaseType, string> IAPPrice;
    private Action SuccessAc;
    private Action FailedAc;
    private Coroutine cor;

    public void OpenPanel(bool isFightMode,Action SuccessAc ,Action FailedAc)
    {
        if (!inited)
            Init();

        currIsFightMode = isFightMode;
        buyed = false;
        this.SuccessAc = SuccessAc;
        this.FailedAc = FailedAc;
        currTimer = MonitorData.Instance.PromotionResurgenceTimer;
        normalAwarad.SetActive(!isFightMode);
        fightAward.SetActive(isFightMode);
        ReceiveMsg();
        if (IAPPrice == null)
        {
            SetLoading();
            SDKInterface.Instance().GetIapInfo(GetInstanceID());
        }
        else
        {
            loading.gameObject.SetActive(false);
            greenBtn.gameObject.SetActive(true);
            cor = StartCoroutine(YieldUpdata());
        }
    }

    private void Init()
    {
        currTimer = MonitorData.Instance.PromotionResurgenceTimer;
        LTLocalization.SetText(timer, MonitorData.Instance.PromotionResurgenceTimer.ToString() + " s");
        LTLocalization.GetText(content, "Game_ReviveTitle1");
        greenBtn.onClick.AddListener(OnGreenBtnClick);
        closeBtn.onClick.AddListener(OnCloseBtnClick);

        inited = true;
    }


    private void OnGreenBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
        // Stopping the countdown here keeps a timeout from closing the panel during the purchase.
        StopCoroutine(cor);
        SetLoading();
        LevelManager.instance.OnLeaveForPurchase(true);
        if (currIsFightMode)
            SDKInterface.Instance().Purchase(PurchaseType.ResugrenceForFight, GetInstanceID());
        else
            SDKInterface.Instance().Purchase(PurchaseType.ResugrenceForNormal, GetInstanceID());
    }

    private void OnCloseBtnClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0f, true);
        // Closing by hand and closing by timeout both count as declining the revive.
        if (FailedAc != null)
            FailedAc();
        CloseGameobject();
    }

    private void CloseGameobject()
    {
        // cor is null when the panel closes before prices arrive, so the coroutine is stopped only
        // if one was started.
        if (cor != null)
        {
            StopCoroutine(cor);
            cor = null;
        }
        UnReceiveMsg();
        gameObject.SetActive(false);
        TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionResurrection, buyed);
    }

    private IEnumerator YieldUpdata()
    {
        while (true)
        {
            if (loading.gameObject.activeInHierarchy)
            {
                loading.transform.Rotate(0, 0, -Time.unscaledDeltaTime * MonitorData.Instance.UIRotateSpeed);
            }
            // The shown number rounds up: with 4.7 seconds left, (int)(5.7) shows 5, and at 0.2 it
            // shows 1. Once the timer drops below zero, the panel closes through OnCloseBtnClick,
            // which also stops this loop.
            if (currTimer >= 0)
            {
                currTimer -= Time.unscaledDeltaTime;
                LTLocalization.SetText(timer, ((int)(currTimer + 1)).ToString());
                if (currTimer < 0)
                    OnCloseBtnClick();
            }
            yield return null;
        }
    }

    private IEnumerator YieldPurchaseAgain()
    {
        currTimer = MonitorData.Instance.PromotionResurgenceTimer;
        LoadFailed();
        float time = 1f;
        while(time <=0)
        {
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        loading.gameObject.SetActive(false);
        greenBtn.gameObject.SetActive(true);
    }

    private void SetLoading()
    {
        loading.gameObject.SetActive(true);
        loading.sprite = loadingSp;
        loading.color = Color.white;
        greenBtn.gameObject.SetActive(false);
    }

    private void LoadFailed()
    {
        // Clears the spinner's rotation so the failure icon shows upright.
        loading.transform.localRotation = Quaternion.identity;
        loading.gameObject.SetActive(true);
        loading.sprite = failedSp;
        loading.color = Color.red;
    }

    private void OnPurchaseFailed(object[] paramList)
    {
        int instID = (int)paramList[1];
        if (instID != GetInstanceID()) return;

        // After a failure the buy button stays hidden and the countdown stays stopped, which
        // leaves the close button as the way out.
        LevelManager.instance.OnLeaveForPurchase(false);
        LoadFailed();
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    bool buyed = false;
    private void OnPurchaseOK(object[] paramList)
    {
        int instID = (int)paramList[1];
        if (instID != GetInstanceID()) return;

        buyed = true;
        LevelManager.instance.OnLeaveForPurchase(false);
        LevelManager.instance.PurchaseForResugrence();
        // The success callback runs before the panel closes and unregisters.
        if (SuccessAc != null)
            SuccessAc();
        CloseGameobject();
        AudioController.Instance.SoundPlay(AudioName.Shop_Buy, transform);
    }

    bool currIsFightMode = false;
    private void OnGetIapInfoFailed(object[] paramList)
    {
        // Message layouts differ: the fetch failure carries the instance ID at index 0, purchase
        // replies at index 1, and the fetch success at index 3, with the price table, currency
        // code and currency sign at 0 to 2.
        int instID = (int)paramList[0];
        if (instID != GetInstanceID()) return;

        // A failed fetch is requested again right away, so the loader stays until a fetch succeeds
        // or the player closes the panel.
        SDKInterface.Instance().GetIapInfo(GetInstanceID());
        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    private void OnGetIapInfoOK(object[] paramList)
    {
        int instID = (int)paramList[3];
        if (instID != GetInstanceID()) return;

        IAPPrice = (Dictionary<PurchaseType, string>)paramList[0];

        string currencyCode = (string)paramList[1];
        string currencySign = (string)paramList[2];
        loading.gameObject.SetActive(false);
        greenBtn.gameObject.SetActive(true);
        // Shows the price with the currency sign, picking the entry for the current mode; the
        // table must hold both revive types.
        LTLocalization.SetText(price, currencySign + " " + (currIsFightMode ? IAPPrice[PurchaseType.ResugrenceForFight] : IAPPrice[PurchaseType.ResugrenceForNormal]));
        cor = StartCoroutine(YieldUpdata());
    }

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoOK, OnGetIapInfoOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoFailed, OnGetIapInfoFailed);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseOK, OnPurchaseOK);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseFailed, OnPurchaseFailed);
    }

    protected virtual void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoFailed);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseOK);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseFailed);
    }
}
