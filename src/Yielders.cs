using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cached yield instructions, so coroutines don't allocate a new one on every wait. A
/// WaitForSeconds holds only its duration, so one instance serves every coroutine that waits that
/// long.
/// </summary>
public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> waitForSecondsDict = new Dictionary<float, WaitForSeconds>();

    private static readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

    public static WaitForEndOfFrame EndOfFrame
    {
        get { return endOfFrame; }
    }

    public static WaitForSeconds GetWaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        if (!waitForSecondsDict.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waitForSecondsDict.Add(seconds, wait);
        }
        return wait;
    }
}
