/*
 * Connects game code to native platform services: store purchases, rewarded video, follow tasks,
 * push, cloud save backup, analytics, remote parameters and vibration. On Android it calls methods
 * on the current Java activity; on iOS it sends mostly JSON-like strings through
 * MetaUnity.invokeMeta; in the editor it fakes results, often after a short coroutine delay. Each
 * request stores the caller's instance ID in one shared field, and the public string-taking result
 * methods broadcast QMsgDispatcher global messages carrying that ID, so only the most recent
 * caller's ID is kept. Purchases map PurchaseType to store SKUs through IAPDict and to prices
 * through IAPPrice, which GetIapInfo or its reply must fill before a purchase completes. In the
 * "Main" scene a successful purchase writes the reward straight to save data; elsewhere it raises
 * a message and records the price for tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


/// <summary>
/// 和 jar 通讯
/// 功能：SDK接口 + 视频广告、push、成就
/// </summary>
public class SDKInterface : MetaUnity, IMsgSender
{
    /// <summary>
    /// Cached single component; Instance() fills it lazily and Start overwrites it with the
    /// surviving object.
    /// </summary>
    private static SDKInterface instance;
    /// <summary>
    /// Only initialised here. When true, most entry points return at once, Purchase reports success
    /// without a store, and GetIapInfo uses the built-in price table.
    /// </summary>
    private bool noSDK = false;
    public bool NoSDK
    {
        get { return noSDK; }
    }
    //IAPDict:暂时定义一样，有可能对接多个sdk，每个sdk对应不同的加销数据
    //有新道具可能缺少数据
    public Dictionary<PurchaseType, string> IAPDict;
    /// <summary>
    /// Price strings keyed by PurchaseType; null until GetIapInfo's built-in table or GetIapInfoOK
    /// fills it, and PurchaseOkInNormal reads it after each granted purchase.
    /// </summary>
    private Dictionary<PurchaseType, string> IAPPrice;
    /// <summary>
    /// Currency code taken from the last item of the store's price reply, or "CNY"/"USD" in the
    /// built-in table.
    /// </summary>
    private string IAPCode;
    /// <summary>
    /// Currency symbol from GetP(IAPCode); empty for codes GetP doesn't know.
    /// </summary>
    private string P;
    /// <summary>
    /// Type passed to the most recent Purchase call; used when the success reply has no SKU and for
    /// the price lookup afterwards.
    /// </summary>
    PurchaseType currType;
    /// <summary>
    /// Set by each request and echoed in the result messages; a second request made before the
    /// first one's reply arrives replaces it, so the earlier caller's reply is reported with the
    /// later caller's ID.
    /// </summary>
    private int CallerInstanceID;

    /// <summary>
    /// Save files sent to or requested from cloud backup one by one; serialized, so a scene or
    /// prefab can override the list.
    /// </summary>
    [SerializeField]
    private string[] savedFileNames = new string[]
    {
        "SaveData.xml",
        "LevelData.xml",
        "MonitorData.xml",
        "MonitorData2.xml",
        "SettingData.xml"
    };

    public SDKInterface()
    {
    }

    /// <summary>
    /// Returns the cached instance, else takes the component from a GameObject named
    /// "SDKInterface", else creates that object. If the found object has no SDKInterface component,
    /// instance stays null and the next call searches again.
    /// </summary>
    public static SDKInterface Instance()
    {
        if (instance == null)
        {
            // 查找该脚本所附加到的GameObject
            var obj = GameObject.Find("SDKInterface");

            if (obj != null)
            {
                instance = obj.GetComponent<SDKInterface>();
            }
            else
            {
                GameObject sdkGO = new GameObject("SDKInterface");
                instance = sdkGO.AddComponent<SDKInterface>();
            }
        }
        return instance;
    }

    /// <summary>
    /// Keeps one persistent instance, checks the app signature and builds the SKU table; NoSDK
    /// skips all of this.
    /// </summary>
    void Start()
    {
        if (NoSDK)
            return;

        // Instance() may find this very object by name, in which case it survives; any other copy
        // is destroyed so callbacks reach one object only.
        if (Instance() != this)
        {
            Destroy(this.gameObject);
            return;
        }

        // Keeps the object across scene loads, so CallerInstanceID, IAPPrice and currType survive
        // scene changes.
        DontDestroyOnLoad(this.gameObject);
        instance = this;

        // Init returns false on every platform except Android with an accepted signature and iOS.
        // Application.Quit is ignored in the editor, and the call returns, so SetIapDict below
        // still runs.
        if (!Init())
        {
            //退出应用
            Application.Quit();
        }
        SetIapDict();

    }

    /// <summary>
    /// Builds the SKU table once; iOS and the editor share one SKU set and Android uses another,
    /// and GetTypeWithSku accepts both.
    /// </summary>
    private void SetIapDict()
    {
        if (IAPDict != null)
            return;

        if ((Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.WindowsEditor ||
           Application.platform == RuntimePlatform.OSXEditor))
        {
            IAPDict = new Dictionary<PurchaseType, string>()
             {
                    {PurchaseType.coin99, "g7_tgaa1609002.coins1.99"},
                    {PurchaseType.coin399, "g7_tgaa1609002.coins2.399"},
                    {PurchaseType.coin1999, "g7_tgaa1609002.coins3.1999"},
                    {PurchaseType.ReinforceShopItem, "g7_tgaa1609002.prop7.99"},
                    {PurchaseType.StagePay, "g7_tgaa1609002.alllevel.299"},
                    {PurchaseType.Gift, "g7_tgaa1609002.gift.199"},
                    {PurchaseType.ResugrenceForNormal, "g7_tgaa1609002.resurrect1.99"},
                    {PurchaseType.ResugrenceForFight, "g7_tgaa1609002.resurrect2.99"}
             };
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            IAPDict = new Dictionary<PurchaseType, string>()
             {
                    {PurchaseType.coin99, "g7_tgaa011609002.coins1.99"},
                    {PurchaseType.coin399, "g7_tgaa011609002.coins2.399"},
                    {PurchaseType.coin1999, "g7_tgaa011609002.coins3.1999"},
                    {PurchaseType.ReinforceShopItem, "g7_tgaa011609002.prop7.99"},
                    {PurchaseType.StagePay, "g7_tgaa011609002.alllevel.299"},
                    {PurchaseType.Gift, "g7_tgaa011609002.gift.199"},
                    {PurchaseType.ResugrenceForNormal, "g7_tgaa011609002.resurrect1.99"},
                    {PurchaseType.ResugrenceForFight, "g7_tgaa011609002.resurrect2.99"}
             };
        }
    }

    /// <summary>
    /// On Android it reads the hash code of the object returned by the activity's Java method
    /// GetSignature and accepts only the two fixed values below; any exception on the Java side
    /// gives false. iOS always passes, and all other platforms, including the editor, fail.
    /// </summary>
    private bool Init()
    {

        if (Application.platform == RuntimePlatform.Android &&
            Application.platform != RuntimePlatform.WindowsEditor &&
            Application.platform != RuntimePlatform.OSXEditor)
        {
            try
            {
                AndroidJavaObject currentActivityObject = GetJavaObject();
                // AndroidJavaObject.Call invokes the named Java method through JNI; a missing
                // method or a Java exception surfaces here as a C# exception and is caught below.
                AndroidJavaObject signatureObj = currentActivityObject.Call<AndroidJavaObject>("GetSignature");
                int hashCode = signatureObj.Call<int>("hashCode");
                Debug.Log("Code: " + hashCode);

                //Code: -1349841858 //实时服签名
                //Code: -646593239  //测试服签名
                if (hashCode == -1349841858 || hashCode == -646593239)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 获取AndroidJavaObject对象
    /// </summary>
    /// <returns></returns>
    private AndroidJavaObject GetJavaObject()
    {
        // UnityPlayer.currentActivity is the Android activity hosting the Unity player; every
        // native Android call in this class goes through it, and a new AndroidJavaClass is made on
        // each call.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        return jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// Reverse of IAPDict for Android price replies: either platform's SKU maps to the same
    /// PurchaseType.
    /// </summary>
    private PurchaseType GetTypeWithSku(String sku)
    {
        switch (sku)
        {
            case "g7_tgaa1609002.coins1.99":
            case "g7_tgaa011609002.coins1.99":
                return PurchaseType.coin99;
            case "g7_tgaa1609002.coins2.399":
            case "g7_tgaa011609002.coins2.399":
                return PurchaseType.coin399;
            case "g7_tgaa1609002.coins3.1999":
            case "g7_tgaa011609002.coins3.1999":
                return PurchaseType.coin1999;
            case "g7_tgaa1609002.prop7.99":
            case "g7_tgaa011609002.prop7.99":
                return PurchaseType.ReinforceShopItem;
            case "g7_tgaa1609002.alllevel.299":
            case "g7_tgaa011609002.alllevel.299":
                return PurchaseType.StagePay;
            case "g7_tgaa1609002.gift.199":
            case "g7_tgaa011609002.gift.199":
                return PurchaseType.Gift;
            case "g7_tgaa1609002.resurrect1.99":
            case "g7_tgaa011609002.resurrect1.99":
                return PurchaseType.ResugrenceForNormal;
            case "g7_tgaa1609002.resurrect2.99":
            case "g7_tgaa011609002.resurrect2.99":
                return PurchaseType.ResugrenceForFight;
            // An unknown SKU maps to coin99, so its price is stored under coin99 in GetIapInfoOK.
            default:
                return PurchaseType.coin99;


        }
    }





    #region ApplyEmail
    /// <summary>
    /// 邮件反馈
    /// </summary>
    /// <param name="msg"></param>
    public void SendEmailToUs(int instanceID, string msg = null)
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"content\":\"" + "" + "\"}";
            MetaUnity.invokeMeta(IXVENIX_GRADE_ContactUs, jsonData);
        }
        else if ((Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.WindowsEditor))
        {
            GetJavaObject().Call("SendEmailToUs", msg);
        }

    }

    /// <summary>
    /// 应用商店跳转
    /// </summary>
    public void GotoStore(int instanceID)
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;

        //pc没有定义 首先判断
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string jsonData = "{\"content\":\"" + "" + "\"}";
            MetaUnity.invokeMeta(IXVENIX_GRADE_TOSTORE, jsonData);
        }


    }

    /// <summary>
    /// Android forwards to the activity's onBackPressed, iOS does nothing, and every other
    /// platform, the editor included, quits the app.
    /// </summary>
    public void ExitGameAd()
    {
        if (NoSDK)
            return;

        if ((Application.platform == RuntimePlatform.Android))
        {
            GetJavaObject().Call("onBackPressed");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else
        {
            Application.Quit();
        }


    }


    #endregion

    #region 视频广告
    /// <summary>
    /// The page name reaches native code only on iOS; Android sends an empty string.
    /// </summary>
    public void ShowVideoAd(int instanceID, string page = "")
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            // The editor branch doesn't return, but the Android and iOS checks below can't match
            // in the editor, so only the fake result is sent, about one second later, through
            // YieldToOperation.
            StartCoroutine(YieldToOperation(() =>
            {
                OnVideoCompleted("true");
            }));
        }
        if ((Application.platform == RuntimePlatform.Android))
        {
            string jsonData = string.Empty;
            GetJavaObject().Call("ShowVideoAd", jsonData);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"page\":\"" + page + "\"}";
            MetaUnity.invokeMeta(YF_SHOW_VIDEO, jsonData);
        }
    }

    /// <summary>
    /// Asks whether a video ad is ready; the answer arrives through OnHasVideoResult.
    /// </summary>
    public void HasVideo(int instanceID, string page = "")
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            // Runs synchronously, so in the editor the HasVideoResult message goes out before
            // HasVideo returns and the caller must already be listening.
            OnHasVideoResult("true");
        }

        if ((Application.platform == RuntimePlatform.Android))
        {
            string jsonData = string.Empty;
            GetJavaObject().Call("HasVideo", jsonData);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"page\":\"" + page + "\"}";
            MetaUnity.invokeMeta(YF_HAS_VIDEO, jsonData);
        }
    }

    /// <summary>
    /// bool.Parse accepts only "true" or "false" (case-insensitive, surrounding whitespace ignored)
    /// and throws FormatException otherwise.
    /// </summary>
    public void OnHasVideoResult(string msg)
    {
        var result = bool.Parse(msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.HasVideoResult, CallerInstanceID, result);
    }

    /// <summary>
    /// 播放回调
    /// </summary>
    /// <param name="msg"></param>
    public void OnVideoCompleted(string msg)
    {
        var result = bool.Parse(msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.VideoWatchCompleted,
            CallerInstanceID, result);
        int count = XmlOperation.GetPromotionData(PromotionData.VideoWatchCount) + 1;
        XmlOperation.SavePromotionData(PromotionData.VideoWatchCount, count, true);
        TrackEvent.Instance.PointVideoAD(count);
    }

    public void SDKSetLevel(int level)
    {
    }

    #endregion

    #region  任务 成就

    /// <summary>
    /// Editor and Android answer "true" at once and synchronously; only iOS asks native code, with
    /// feature "fb", and answers through OnHasFllowResult.
    /// </summary>
    public void HasFollowTask(int instanceID)
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            OnHasFllowResult("true");
        }

        if ((Application.platform == RuntimePlatform.Android))
        {
            OnHasFllowResult("true");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"feature\":\"" + "fb" + "\"}";
            MetaUnity.invokeMeta(YF_HAS_FOLLOW_TASK_FOR_FEATURE, jsonData);
        }
    }

    /// <summary>
    /// Same parsing rule as OnHasVideoResult: anything other than "true"/"false" throws.
    /// </summary>
    public void OnHasFllowResult(string msg)
    {
        var result = Boolean.Parse(msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.HasFollowResult, CallerInstanceID, result);
    }

    /// <summary>
    /// fb跳转
    /// </summary>
    public void GotoFollow(int instanceID, int coins)
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YieldToOperation(() =>
            {
                OnFollowCompleted("500");
            }));
        }

        if ((Application.platform == RuntimePlatform.Android))
        {
            Application.OpenURL("https://www.facebook.com/ExamplePage/");
            StartCoroutine(YieldToOperation(() =>
            {
                OnFollowCompleted("500");
            }));
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"feature\":\"" + "facebook" + "\"" + ",\"coins\":\"" + coins + "\"}";
            MetaUnity.invokeMeta(YF_CLICK_FOLLOW_TASK_FOR_FEATURE, jsonData);
        }
    }

    /// <summary>
    /// Waits about one second, then runs ac. At timeScale 1 it uses a cached scaled-time wait; at
    /// any other scale it adds up unscaledDeltaTime frame by frame, so it still finishes while the
    /// game is paused (about 60 frames at 60 fps).
    /// </summary>
    private IEnumerator YieldToOperation(System.Action ac)
    {
        if (Time.timeScale == 1)
        {
            yield return Yielders.GetWaitForSeconds(1);
        }
        else
        {
            // startTime is reused as the running total; realtimeSinceStartup only sets the
            // starting point, and the loop compares the total with start plus one second.
            float startTime = Time.realtimeSinceStartup;
            float targetTime = startTime + 1;
            while (startTime < targetTime)
            {
                startTime += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        if (ac != null)
        {
            ac();
        }

    }

    /// <summary>
    /// 成功跳转回调
    /// </summary>
    public void OnFollowCompleted(string msg)
    {
        int coins = int.Parse(msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.FollowCompleted,
          CallerInstanceID, coins);
    }
    #endregion

    #region push
    /// <summary>
    /// Only iOS forwards the setting, as the string "true" or "false"; the editor returns early and
    /// Android does nothing.
    /// </summary>
    public void SetPushEnable(bool enable)
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }
        //设备没注册前设置不起作用

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"enable\":\"" + (enable ? "true" : "false") + "\"}";
            MetaUnity.invokeMeta(YF_SET_PUSH_ENABLE, jsonData);
        }
    }
    #endregion

    #region 应用内支付


    /// <summary>
    /// Caller and type are stored before the NoSDK check so that PurchaseOk(string.Empty) can fall
    /// back to currType. IAPDict[type] throws KeyNotFoundException for a type with no SKU and
    /// NullReferenceException if IAPDict was never built.
    /// </summary>
    public void Purchase(PurchaseType type, int instanceID, bool inGame = false)
    {
        CallerInstanceID = instanceID;
        currType = type;

        if (NoSDK)
        {
            PurchaseOk(string.Empty);
            return;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            PurchaseOk(IAPDict[type]);
        }
        else if ((Application.platform == RuntimePlatform.Android))
        {
            Debug.Log(IAPDict[type]);
            GetJavaObject().Call("Purchase", IAPDict[type]);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"productId\":\"" + IAPDict[type] + "\"}";
            MetaUnity.invokeMeta(YF_IAP_BUY_ITEM, jsonData);
        }
    }
    /// <summary>
    /// Routes by the active scene name: in "Main" the reward is written to save data directly,
    /// elsewhere listeners receive a message.
    /// </summary>
    public void PurchaseOk(string sku)
    {
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "Main")
        {
            PurchaseOkInMain(sku);
        }
        else
        {
            PurchaseOkInNormal(sku);
        }

    }


    /// <summary>
    /// With a SKU, the string must be a PurchaseType member name such as "coin99"; anything else
    /// fails Enum.Parse, leaves curType at StagePay and is rejected below. The messages carry
    /// currType, the type of the last Purchase call, while curType only picks which message is
    /// sent.
    /// </summary>
    private void PurchaseOkInNormal(string sku)
    {
        Debug.Log("PurchaseOk OnNormal " + sku);
        //明确是哪个加销
        if (!string.IsNullOrEmpty(sku))
        {
            PurchaseType curType = PurchaseType.StagePay;
            try
            {
                curType = (PurchaseType)Enum.Parse(typeof(PurchaseType), sku);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }

            //不能是礼包盒和关卡解锁购买
            if (curType == PurchaseType.StagePay ||
              curType == PurchaseType.ResugrenceForFight ||
              curType == PurchaseType.ResugrenceForNormal)
            {
                Debug.Log("PurchaseType类型错误 : " + curType);
                return;
            }

            switch (curType)
            {
                case PurchaseType.coin99:
                case PurchaseType.coin399:
                case PurchaseType.coin1999:
                case PurchaseType.Gift:
                    QMsgDispatcher.SendGlobalMsg(this, MsgName.PurchaseOK, currType, CallerInstanceID);
                    break;
                case PurchaseType.ReinforceShopItem:
                    QMsgDispatcher.SendGlobalMsg(this, MsgName.UseForPlayerPay, currType, CallerInstanceID);
                    break;

                default:
                    return;
            }
        }
        else
        {
            // Without a SKU, the last purchased type decides; StagePay and the resurrection types
            // reach default and return, so nothing is tracked for them.
            switch (currType)
            {
                case PurchaseType.coin99:
                case PurchaseType.coin399:
                case PurchaseType.coin1999:
                case PurchaseType.Gift:
                    QMsgDispatcher.SendGlobalMsg(this, MsgName.PurchaseOK, currType, CallerInstanceID);
                    break;
                case PurchaseType.ReinforceShopItem:
                    QMsgDispatcher.SendGlobalMsg(this, MsgName.UseForPlayerPay, currType, CallerInstanceID);
                    break;

                default:
                    return;
            }
        }

        // IAPPrice must already hold currType, or this throws. A plain "0.99" parses directly; if
        // parsing fails, the first character is dropped as a currency sign, so "$0.99" becomes
        // 0.99, and a value still not numeric makes float.Parse throw.
        string p = IAPPrice[currType];
        float price;

        if (!float.TryParse(p, out price))
        {
            p = p.Remove(0, 1);
            price = float.Parse(p);
        }
        // Records the amount together with the currency code from the last price reply.
        PromotionDataInstance.Instance.SaveToPayer(IAPCode, price);

        //埋点通知：购买金额
        switch (currType)
        {
            case PurchaseType.coin99:
                TrackEvent.Instance.TrackPurchase(currType, IAPCode, price);
                TrackEvent.Instance.PointCoinsBuy(1);
                break;
            case PurchaseType.coin399:
                TrackEvent.Instance.TrackPurchase(currType, IAPCode, price);
                TrackEvent.Instance.PointCoinsBuy(2);
                break;
            case PurchaseType.coin1999:
                TrackEvent.Instance.TrackPurchase(currType, IAPCode, price);
                TrackEvent.Instance.PointCoinsBuy(3);
                break;
            case PurchaseType.StagePay:
                TrackEvent.Instance.TrackPurchase(currType, IAPCode, price);
                break;
        }

    }



    /// <summary>
    /// Same SKU rule as the non-Main path, but no message is sent: a valid type is granted by the
    /// coroutine, and a parse failure is only logged.
    /// </summary>
    private void PurchaseOkInMain(string sku)
    {
        Debug.Log("PurchaseOkInMain " + sku);
        PurchaseType curType = PurchaseType.StagePay;
        try
        {
            curType = (PurchaseType)Enum.Parse(typeof(PurchaseType), sku);

            //不能是礼包盒和关卡解锁购买和两次复活
            if (curType == PurchaseType.StagePay ||
              curType == PurchaseType.ResugrenceForFight ||
              curType == PurchaseType.ResugrenceForNormal)
            {
                Debug.Log("PurchaseType类型错误 : " + curType);
                return;
            }

            StartCoroutine(YieldOperationSaveInApp(curType));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Grants the purchase 0.25 s later and writes the XML after each grant. WaitForSeconds uses
    /// scaled time, so at timeScale 0 the grant waits until time resumes. ReinforceShopItem adds
    /// one of each of three items, Gift adds counts from MonitorData, and other types change
    /// nothing.
    /// </summary>
    IEnumerator YieldOperationSaveInApp(PurchaseType theType)
    {
        yield return Yielders.GetWaitForSeconds(0.25f);

        switch (theType)
        {
            case PurchaseType.coin99:
                XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin1Value);
                XmlOperation.WriteXmlFile();
                break;
            case PurchaseType.coin399:
                XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin2Value);
                XmlOperation.WriteXmlFile();
                break;
            case PurchaseType.coin1999:
                XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, MonitorData.Instance.PromotionCoin3Value);
                XmlOperation.WriteXmlFile();
                break;
            case PurchaseType.ReinforceShopItem:
                XmlOperation.SaveChangeShopItemValue(ShopItemType.GreenBean, 1);
                XmlOperation.SaveChangeShopItemValue(ShopItemType.TheFrostFalls, 1);
                XmlOperation.SaveChangeShopItemValue(ShopItemType.PowerfulBean, 1);
                XmlOperation.WriteXmlFile();
                break;
            case PurchaseType.Gift:
                XmlOperation.SaveChangeShopItemValue(ShopItemType.GreenBean, MonitorData.Instance.PromotionGiftItem1Count);
                XmlOperation.SaveChangeShopItemValue(ShopItemType.TheFrostFalls, MonitorData.Instance.PromotionGiftItem2Count);
                XmlOperation.SaveChangeShopItemValue(ShopItemType.PowerfulBean, MonitorData.Instance.PromotionGiftItem3Count);
                XmlOperation.WriteXmlFile();
                break;
        }
    }

    //购买失败
    public void PurchaseFailed(string msg)
    {
        Debug.Log("PurchaseFailed   " + msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.PurchaseFailed, msg, CallerInstanceID);
    }

    //查询加销
    public void TryGetInventory(PurchaseType type, int instanceID)
    {
        CallerInstanceID = instanceID;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            // In the editor IAPDict uses the iOS SKUs, so this string equals IAPDict[StagePay] and
            // OnGetInventoryOK reports true.
            OnGetInventoryOK("g7_tgaa1609002.alllevel.299");
            return;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)//ios时，使用sku
        {
            var sku = IAPDict[type];
            var jsonData = "{\"restoreId\":\"" + sku + "\"}";
            MetaUnity.invokeMeta(YF_IAP_RESTORE, jsonData);
        }
        else if ((Application.platform == RuntimePlatform.Android))
        {
            var sku = IAPDict[type];
            GetJavaObject().Call("TryGetInventory", sku);
        }
    }

    /// <summary>
    /// 查询加销成功   
    /// </summary>
    public void OnGetInventoryOK(string msg)
    {
        if (NoSDK)
            return;

        bool isSucceed = msg == IAPDict[PurchaseType.StagePay];
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetInventoryOK, CallerInstanceID, isSucceed);
    }

    //查询加销失败：
    public void OnGetInventoryFailed(string msg)
    {
        if (NoSDK)
            return;
        Debug.Log(msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetInventoryFailed, CallerInstanceID, msg);
    }

    /// <summary>
    /// Once IAPPrice is filled it is answered from cache and never queried again. Otherwise the
    /// editor or NoSDK use a fixed table chosen by UI language, iOS sends the SKU list, and Android
    /// asks the activity's GetIabInfo, with the answer arriving in GetIapInfoOK.
    /// </summary>
    public void GetIapInfo(int instanceID, bool realy = false)
    {
        CallerInstanceID = instanceID;
        if (IAPPrice != null)
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoOK, IAPPrice, IAPCode, P, CallerInstanceID);
            return;
        }

        if (IAPDict == null)
            SetIapDict();

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            NoSDK)
        {
            // Chinese and Simplified Chinese get CNY prices, every other language USD.
            if (LTLocalization.GetCurrentLangauageEnum() == SystemLanguage.Chinese ||
                LTLocalization.GetCurrentLangauageEnum() == SystemLanguage.ChineseSimplified)
            {
                IAPPrice = new Dictionary<PurchaseType, string>()
                {
                    {PurchaseType.coin99, "6"},
                    {PurchaseType.coin399, "25"},
                    {PurchaseType.coin1999, "128"},
                    {PurchaseType.ReinforceShopItem, "6"},
                    {PurchaseType.StagePay, "18"},
                    {PurchaseType.Gift, "12"},
                    {PurchaseType.ResugrenceForFight, "6"},
                    {PurchaseType.ResugrenceForNormal, "6"}
                };
                IAPCode = "CNY";
                P = GetP(IAPCode);
            }
            else
            {
                IAPPrice = new Dictionary<PurchaseType, string>()
                {
                    {PurchaseType.coin99, "0.99"},
                    {PurchaseType.coin399, "3.99"},
                    {PurchaseType.coin1999, "19.99"},
                    {PurchaseType.ReinforceShopItem, "0.99"},
                    {PurchaseType.StagePay, "2.49"},
                    {PurchaseType.Gift, "1.99"},
                    {PurchaseType.ResugrenceForFight, "0.99"},
                    {PurchaseType.ResugrenceForNormal, "0.99"}
                };
                IAPCode = "USD";
                P = GetP(IAPCode);
            }
            QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoOK, IAPPrice, IAPCode, P, CallerInstanceID);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Builds {"keys":"sku1,sku2,..."} in a fixed order: three coin packs,
            // ReinforceShopItem, StagePay, Gift, then the two resurrection types.
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"keys\":\"");
            sb.Append(IAPDict[PurchaseType.coin99]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.coin399]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.coin1999]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.ReinforceShopItem]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.StagePay]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.Gift]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.ResugrenceForNormal]);
            sb.Append(",");
            sb.Append(IAPDict[PurchaseType.ResugrenceForFight]);
            sb.Append("\"}");
            var jsonData = sb.ToString();
            MetaUnity.invokeMeta(YF_GET_IAP_INFO, jsonData);
        }
        else if ((Application.platform == RuntimePlatform.Android))
        {
            GetJavaObject().Call("GetIabInfo", string.Empty);
        }
    }

    /// <summary>
    /// 获取加销信息成功 
    /// 参数：keys=sid1,sid2,sid3,…|code=CNY!RMB!GBP!
    /// </summary>
    /// <param name="msg"></param>
    public void GetIapInfoOK(string msg)
    {
        Debug.Log("GetIapInfoOK   " + msg);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            try
            {
                string[] resultStrs = msg.Split(',');
                IAPPrice = new Dictionary<PurchaseType, string>();

                for (int i = 0; i < resultStrs.Length - 1; i++)   //为了ios同android保持一致，便于这里的编写
                {
                    string p = GetPrice(resultStrs[i]);
                    IAPPrice.Add((PurchaseType)i, p);
                }
                IAPCode = resultStrs[resultStrs.Length - 1];
                P = GetP(IAPCode);
                QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoOK, IAPPrice, IAPCode, P, CallerInstanceID);
            }
            catch
            {
                Debug.Log("GetIapInfo 数据解析错误");
                // This failure message carries no caller ID, unlike the one sent by
                // GetIapInfoFailed.
                QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoFailed);
            }
        }
        // Android has no try/catch: a malformed item or a duplicate type (two items mapping to the
        // same type) throws out of this method and no message is sent.
        if ((Application.platform == RuntimePlatform.Android))
        {
            string[] resultStrs = msg.Split(',');
            IAPPrice = new Dictionary<PurchaseType, string>();

            for (int i = 0; i < resultStrs.Length - 1; i++)
            {
                string[] infoList = resultStrs[i].Split('!');
                PurchaseType type = GetTypeWithSku(infoList[0]);
                string p = GetPrice(infoList[1]);
                IAPPrice.Add(type, p);
            }
            IAPCode = resultStrs[resultStrs.Length - 1];
            P = GetP(IAPCode);
            QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoOK, IAPPrice, IAPCode, P, CallerInstanceID);
        }
    }
    /// <summary>
    /// 获取加销信息失败
    /// </summary>
    /// <param name="msg"></param>
    public void GetIapInfoFailed(string msg)
    {
        Debug.Log("GetIapInfoFailed   " + msg);
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetIapInfoFailed, CallerInstanceID);
    }

    #endregion

    #region 数据备份 iCloud

    /// <summary>
    /// 上传数据
    /// </summary>
    public void UploadData(int instanceID)
    {
        CallerInstanceID = instanceID;

        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YileCloudOper(1));
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < savedFileNames.Length; i++)
            {
                string fileName = savedFileNames[i];
                string path = XmlOperation.dataOutXmlPath + fileName;
                string content = File.ReadAllText(path, Encoding.UTF8);
                MetaUnity.invokeMeta(IXVENIX_ICLOUD_UPLOAD, fileName + "$$$$$$$$" + content);
            }
        }
    }

    /// <summary>
    /// 上传完成回调
    /// </summary>
    /// <param name="msg"></param>
    public void UploadFinish(string msg)
    {
        QMsgDispatcher.SendGlobalMsg(this, MsgName.UploadDataFinish, CallerInstanceID, msg);
    }

    /// <summary>
    /// 下载数据
    /// </summary>
    public void DownloadData(int instanceID)
    {
        CallerInstanceID = instanceID;

        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YileCloudOper(2));
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            for (int i = 0; i < savedFileNames.Length; i++)
            {
                string fileName = savedFileNames[i];
                MetaUnity.invokeMeta(IXVENIX_ICLOUD_DOWNLOAD, fileName);
            }
        }
    }

    /// <summary>
    /// 下载完成回调
    /// </summary>
    /// <param name="msg"></param>
    public void DownloadFinish(string msg)
    {
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DownloadDataFinish, CallerInstanceID, msg);
    }

    /// <summary>
    /// 删除服务器端数据
    /// </summary>
    public void DeleteData(int instanceID)
    {
        CallerInstanceID = instanceID;

        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YileCloudOper(3));
        }
        else if ((Application.platform == RuntimePlatform.Android))
        {
            //不要轻易删除服务器数据
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MetaUnity.invokeMeta(IXVENIX_ICLOUD_DELETE, string.Empty);
        }
    }

    /// <summary>
    /// 删除完成回调
    /// </summary>
    /// <param name="msg"></param>
    public void DeleteFinish(string msg)
    {
        QMsgDispatcher.SendGlobalMsg(this, MsgName.DeleteDataFinish, CallerInstanceID, msg);
    }


    /// <summary>
    /// Codes: 1 upload, 2 download, 3 delete. Any other value does nothing after the wait.
    /// </summary>
    private IEnumerator YileCloudOper(int type)
    {
        yield return Yielders.GetWaitForSeconds(1);
        switch (type)
        {
            case 1:   //上传数据 模拟上传
                UploadFinish("true");
                break;
            case 2:
                DownloadFinish("true");
                break;
            case 3:
                DeleteFinish("false");
                break;
        }
    }
    #endregion



    internal override void invokeMetaCallback(int type, string msg)
    {
    }

    /// <summary>
    /// 震动
    /// </summary>
    /// <param name="time"></param>
    public void Vibrate(float time)
    {
        if (XmlOperation.IsUnShake())
            return;

        if ((Application.platform == RuntimePlatform.Android ||
          Application.platform == RuntimePlatform.IPhonePlayer))
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// ADJUST追踪初始化
    /// </summary>
    public void SetADJust()
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"appToken\":\"YOUR_ADJUST_APP_TOKEN\",\"environment\":\"ADJEnvironmentProduction\"}";
            MetaUnity.invokeMeta(YF_SET_ADJUST_WITH_APPTOKEN, jsonData);
        }
    }

    /// <summary>
    /// adjust上报事件  
    /// </summary>
    /// <param name="token">事件的token</param>
    public void ADJustEvent(string token)
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"eventToken\":\"" + token + "\"}";
            MetaUnity.invokeMeta(IXVENIX_ADJUST_EVENT, jsonData);
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            GetJavaObject().Call("AdjustEvent", token);
        }

    }

    /// <summary>
    /// 友盟日志追踪初始化
    /// </summary>
    public void SetUMTrack()
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"umengKey\":\"YOUR_UMENG_APP_KEY\",\"type\":\"1\"}";
            MetaUnity.invokeMeta(YF_SET_UMENG, jsonData);
        }
    }

    /// <summary>
    /// 上传统计，带关卡信息
    /// </summary>
    /// <param name="tokenEnum"></param>
    /// <param name="value"></param>
    /// <param name="difficulty"></param>
    public void TrackTokenLevelInfo(TrackToken tokenEnum, int value, GameDifficulty difficulty)
    {
        if (NoSDK)
            return;

        // The Windows editor also takes the iOS branch, while the macOS editor sends nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            string levelValue = string.Empty;
            levelValue = value.ToString().PadLeft(2, '0');
            switch (difficulty)
            {
                case GameDifficulty.easy:
                    levelValue = "Easy" + levelValue;
                    break;
                case GameDifficulty.normal:
                    levelValue = "Stage" + levelValue;
                    break;
                case GameDifficulty.challenge:
                    levelValue = "Challege" + levelValue;
                    break;
            }
            switch (tokenEnum)
            {
                case TrackToken.LevelStart:
                    MetaUnity.invokeMeta(YF_VN_UMENG_LEVELSTART, levelValue);
                    break;
                case TrackToken.LevelEnd:
                    MetaUnity.invokeMeta(YF_VN_UMENG_LEVELEND, levelValue);
                    break;
                case TrackToken.LevelFail:
                    MetaUnity.invokeMeta(YF_VN_UMENG_LEVELFAIL, levelValue);
                    break;
            }
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string levelValue = string.Empty;
            levelValue = value.ToString().PadLeft(2, '0');
            switch (difficulty)
            {
                case GameDifficulty.easy:
                    levelValue = "Casual" + levelValue;
                    break;
                case GameDifficulty.normal:
                    levelValue = "Stage" + levelValue;
                    break;
                case GameDifficulty.challenge:
                    levelValue = "Challege" + levelValue;
                    break;
            }

            switch (tokenEnum)
            {
                case TrackToken.LevelStart:
                    GetJavaObject().Call("LevelStart", levelValue);
                    break;
                case TrackToken.LevelEnd:
                    GetJavaObject().Call("LevelEnd", levelValue);
                    break;
                case TrackToken.LevelFail:
                    GetJavaObject().Call("LevelFail", levelValue);
                    break;
            }
        }

    }

    /// <summary>
    /// 计数类型Count统计事件。 用于点击、次数等只需统计数值的事件。无时长，无算法的事件模式
    /// </summary>
    /// <param name="tokenEnum"></param>
    /// <param name="dict"></param>
    public void TrackTokenCount(UMTrackToken tokenEnum, Dictionary<string, string> dict)
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string jsonData = LitJson.JsonMapper.ToJson(dict);
            string data = string.Format("{0}^{1}", tokenEnum, jsonData);
            MetaUnity.invokeMeta(YF_VN_UMENG_COUNTEVENT, data);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in dict.Keys)
            {
                sb.Append(item);
                sb.Append("!");
                sb.Append(dict[item]);
                sb.Append("!");
            }
            // Removes only the final '!' appended by the loop; skipped when the dictionary is
            // empty.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            string infoString = sb.ToString();

            string data = string.Format("{0},{1}", tokenEnum, infoString);
            GetJavaObject().Call("CountEvent", data);
        }


    }

    /// <summary>
    /// 计算类型(Calculation)统计事件。
    /// 用于带有时间属性的事件统计。特点是在事件触发时可以自己设定事件的时长，进行其他自定义算法操作。
    /// </summary>
    /// <param name="tokenEnum"></param>
    /// <param name="dict"></param>
    /// <param name="duration"></param>
    public void TrackTokenCalculate(UMTrackToken tokenEnum, Dictionary<string, string> dict, int duration)
    {
        if (NoSDK)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string jsonData = LitJson.JsonMapper.ToJson(dict);
            string data = string.Format("{0}^{1}^{2}", tokenEnum, duration, jsonData);
            MetaUnity.invokeMeta(YF_VN_UMENG_CALCULATEEVENT, data);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in dict.Keys)
            {
                sb.Append(item);
                sb.Append("!");
                sb.Append(dict[item]);
                sb.Append("!");
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            string infoString = sb.ToString();

            string data = string.Format("{0},{1},{2}", tokenEnum, duration, infoString);
            GetJavaObject().Call("CalculateEvent", data);
        }

    }

    /// <summary>
    /// 获取在线参数
    /// </summary>
    /// <param name="key"></param>
    public void GetOnlineParam(int instanceID,OnlineParam key)
    {
        if (NoSDK)
            return;

        CallerInstanceID = instanceID;

        string true_key = string.Empty;
        switch (key)
        {
            case OnlineParam.UnlockWork:
                true_key = "unlock_words";
                break;
            case OnlineParam.AutoGradePanel:
                true_key = "pinglun";
                break;
            case OnlineParam.EnemyHealth:
                true_key = "health_config";
                break;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YileFailedOnlineParam());
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var jsonData = "{\"key\":\"" + true_key + "\"}";
            MetaUnity.invokeMeta(YF_GET_ONLINE_PARAM, jsonData);
        }
        if ((Application.platform == RuntimePlatform.Android))
        {
            string key_l = true_key;
            GetJavaObject().Call("getOnlineParam", key_l);
        }
    }

    /// <summary>
    /// 模拟获取失败（0）
    /// </summary>
    /// <returns></returns>
    IEnumerator YileFailedOnlineParam()
    {
        yield return Yielders.GetWaitForSeconds(0.1f);
        GetOnlineParamFailed("0");
    }

    /// <summary>
    /// Forwards the raw value string unparsed; with NoSDK the reply is dropped.
    /// </summary>
    public void GetOnlineParamOK(string msg)
    {
        if (NoSDK)
            return;
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetOnlineParamOK, CallerInstanceID, msg);
    }

    public void GetOnlineParamFailed(string msg)
    {
        if (NoSDK)
            return;
        QMsgDispatcher.SendGlobalMsg(this, MsgName.GetOnlineParamFailed, CallerInstanceID, msg);
    }



    /// <summary>
    /// Keeps only ASCII digits (codes 48 to 57), '.' and ',': "US$1,299.00" becomes "1,299.00" and
    /// "¥128" becomes "128".
    /// </summary>
    private string GetPrice(string str)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var c in str)
        {
            if ((Convert.ToInt32(c) >= 48 && Convert.ToInt32(c) <= 57) || c == '.' || c == ',')
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Maps a currency code to its display symbol; "CNY" and "RMB" share one, "EUR" and "ESP" share
    /// "€", and any other code yields an empty string.
    /// </summary>
    private static string GetP(string str)
    {
        string p = string.Empty;
        switch (str)
        {
            case "CNY":
            case "RMB":
                p = "¥";
                break;
            case "JPY":
                p = "￥";
                break;
            case "HKD":
                p = "＄";
                break;
            case "USD":
                p = "$";
                break;
            case "EUR":
                p = "€";
                break;
            case "ESP":
                p = "€";
                break;

            case "KRW":
                p = "₩";
                break;
            default:
                break;
        }
        return p;
    }
}
