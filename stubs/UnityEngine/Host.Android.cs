// Stand-in for the device and the publisher's Java SDK, host side: the record of the Java calls made
// through the Android bridge (AndroidJava.cs), the one way a test approves a purchase, the online
// parameters the publisher's parameter server holds (none until a test sets one; Reset empties
// them), and the answers that Java sends back with UnitySendMessage("SDKInterface", method,
// message), delivered at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Calls made on the Android activity, "Method arg" each (just "Method" without one).</summary>
        public static List<string> AndroidCalls { get; } = new List<string>();

        static readonly List<KeyValuePair<string, string>> androidAnswers = new List<KeyValuePair<string, string>>();
        static readonly Dictionary<string, string> onlineParams = new Dictionary<string, string>();
        static bool purchaseApproved;
        static bool androidHooked;

        /// <summary>Lets the next Purchase succeed, once. For a test's own call only: nothing else approves one.</summary>
        public static void ApproveNextPurchase()
        {
            HookAndroid();
            purchaseApproved = true;
        }

        /// <summary>Sets the online parameter key to value on the parameter server, until Reset.</summary>
        public static void SetOnlineParam(string key, string value)
        {
            HookAndroid();
            onlineParams[key] = value;
        }

        // The online parameter's value, null when it is not set.
        internal static string OnlineParam(string key)
        {
            string value;
            return onlineParams.TryGetValue(key, out value) ? value : null;
        }

        internal static bool TakePurchaseApproval()
        {
            bool approved = purchaseApproved;
            purchaseApproved = false;
            return approved;
        }

        internal static void RecordAndroidCall(string call)
        {
            HookAndroid();
            AndroidCalls.Add(call);
        }

        internal static void SendToUnity(string method, string message)
        {
            HookAndroid();
            androidAnswers.Add(new KeyValuePair<string, string>(method, message));
        }

        static void HookAndroid()
        {
            if (androidHooked)
                return;
            androidHooked = true;
            FrameBegin += DeliverAndroidAnswers;
            Resetting += () =>
            {
                AndroidCalls.Clear();
                androidAnswers.Clear();
                onlineParams.Clear();
                purchaseApproved = false;
            };
        }

        static void DeliverAndroidAnswers()
        {
            if (androidAnswers.Count == 0)
                return;
            var due = androidAnswers.ToArray();
            androidAnswers.Clear();
            foreach (var answer in due)
            {
                GameObject go = GameObject.Find("SDKInterface");
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: object SDKInterface not found for " + answer.Key);
                    continue;
                }
                try
                {
                    InvokeMessage(go, answer.Key, answer.Value);
                }
                catch (Exception e)
                {
                    Debug.LogError((e.InnerException ?? e).ToString());
                }
            }
        }
    }
}
