// Stand-in for the publisher's MetaUnity bridge (the iOS side of its SDK, as reached from Unity) and so
// for the device and the publisher's native SDK behind it. invokeMeta only records the call: on
// Android, the platform built here, SDKInterface talks to the Java bridge and never reaches it.
// The request codes are plain distinct numbers.
using System.Collections.Generic;
using UnityEngine;

public class MetaUnity : MonoBehaviour
{
    public const int YF_SHOW_VIDEO = 1;
    public const int YF_HAS_VIDEO = 2;
    public const int YF_HAS_FOLLOW_TASK_FOR_FEATURE = 3;
    public const int YF_CLICK_FOLLOW_TASK_FOR_FEATURE = 4;
    public const int YF_SET_PUSH_ENABLE = 5;
    public const int YF_IAP_BUY_ITEM = 6;
    public const int YF_IAP_RESTORE = 7;
    public const int YF_GET_IAP_INFO = 8;
    public const int YF_SET_ADJUST_WITH_APPTOKEN = 9;
    public const int YF_SET_UMENG = 10;
    public const int YF_VN_UMENG_LEVELSTART = 11;
    public const int YF_VN_UMENG_LEVELEND = 12;
    public const int YF_VN_UMENG_LEVELFAIL = 13;
    public const int YF_VN_UMENG_COUNTEVENT = 14;
    public const int YF_VN_UMENG_CALCULATEEVENT = 15;
    public const int YF_GET_ONLINE_PARAM = 16;
    public const int IXVENIX_GRADE_ContactUs = 17;
    public const int IXVENIX_GRADE_TOSTORE = 18;
    public const int IXVENIX_ICLOUD_UPLOAD = 19;
    public const int IXVENIX_ICLOUD_DOWNLOAD = 20;
    public const int IXVENIX_ICLOUD_DELETE = 21;
    public const int IXVENIX_ADJUST_EVENT = 22;

    /// <summary>Requests passed to invokeMeta, "type json" each.</summary>
    internal static readonly List<string> Calls = new List<string>();

    static MetaUnity()
    {
        Host.Resetting += Calls.Clear;
    }

    public static void invokeMeta(int type, string json)
    {
        Calls.Add(type + " " + json);
    }

    internal virtual void invokeMetaCallback(int type, string msg)
    {
    }
}
