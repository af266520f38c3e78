// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject) and, behind it, for the
// device and the publisher's Java SDK. The only Java object reachable is UnityPlayer.currentActivity;
// each of its methods gives the answer a device without the publisher's services gives: the
// signature never matches a licence value, the store lists its products with their prices but billing
// answers unpaid (a purchase succeeds only after a test's own Host.ApproveNextPurchase), a blank ad
// is there and completes, an online parameter answers with its value when the parameter server holds
// it (Host.SetOnlineParam) and fails with "0" otherwise; analytics, e-mail and back-press calls are
// only recorded. Every call on the activity is recorded in Host.AndroidCalls; answers come back
// as UnitySendMessage does (Host.Android.cs).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        const string PlayerClass = "com.unity3d.player.UnityPlayer";
        const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
        const string SignatureClass = "android.content.pm.Signature";
        const string NoBilling = "billing unavailable";
        // The store's product list for this app, as its console holds it: "sku!price" each, then the
        // currency code (the answer format of GetIabInfo).
        const string StoreProducts = "g7_tgaa011609002.coins1.99!$0.99,g7_tgaa011609002.coins2.399!$3.99,"
            + "g7_tgaa011609002.coins3.1999!$19.99,g7_tgaa011609002.prop7.99!$0.99,g7_tgaa011609002.alllevel.299!$2.49,"
            + "g7_tgaa011609002.gift.199!$1.99,g7_tgaa011609002.resurrect1.99!$0.99,g7_tgaa011609002.resurrect2.99!$0.99,USD";

        readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == PlayerClass && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject(ActivityClass);
            throw new InvalidOperationException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }

        object Invoke(string methodName, object[] args)
        {
            if (className == SignatureClass && methodName == "hashCode")
                return 0;   // no publisher signature on this device: 0, which no licence value equals
            if (className != ActivityClass)
                throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);

            string arg = args == null ? string.Empty : string.Join(" ", args);
            Host.RecordAndroidCall(arg.Length > 0 ? methodName + " " + arg : methodName);
            switch (methodName)
            {
                case "GetSignature":
                    return new AndroidJavaObject(SignatureClass);
                case "Purchase":
                    if (Host.TakePurchaseApproval())
                        Host.SendToUnity("PurchaseOk", string.Empty);   // empty sku: the purchase just made
                    else
                        Host.SendToUnity("PurchaseFailed", NoBilling);
                    return null;
                case "TryGetInventory":
                    Host.SendToUnity("OnGetInventoryFailed", NoBilling);
                    return null;
                case "GetIabInfo":
                    Host.SendToUnity("GetIapInfoOK", StoreProducts);
                    return null;
                case "HasVideo":
                    Host.SendToUnity("OnHasVideoResult", "true");
                    return null;
                case "ShowVideoAd":
                    Host.SendToUnity("OnVideoCompleted", "true");
                    return null;
                case "getOnlineParam":
                    string value = Host.OnlineParam(arg);
                    if (value != null)
                        Host.SendToUnity("GetOnlineParamOK", value);
                    else
                        Host.SendToUnity("GetOnlineParamFailed", "0");
                    return null;
                case "LevelStart":
                case "LevelEnd":
                case "LevelFail":
                case "CountEvent":
                case "CalculateEvent":
                case "AdjustEvent":
                case "SendEmailToUs":
                case "onBackPressed":
                    return null;
            }
            throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
