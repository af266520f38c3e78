/*
 * Per-game time control layered on Time.timeScale. Each caller registers its requested scale under
 * an instance id, and the effective scale is recomputed from all requests, so one caller's resume
 * cannot undo another's pause. The class is reached through a lazily created singleton. When
 * IntelligentPause is off, requests are applied directly.
 */
using UnityEngine;
using System.Collections.Generic;


//设置Unity的timeScale，它会影响Time.Time、Time.deltaTime，以及由Time.deltaTime计算得到的其他值，
//所以在把timeScale改为0时一定要注意是否所有需要的值都依然正确的。

public class TimeScaler : MonoBehaviour
{

    //timeScale是基类Time中的一个属性，是公共静态的，也就是可全局访问。但是在单局时间控制的情况下无法满足单局游戏的需求。本类用于单局游戏的时间控制。
    static TimeScaler timeScaler;

    /// <summary>
    /// Requested scales by caller id. A requested 1 is stored as no entry, and the key int.MaxValue
    /// holds a permanent 1 added by ClearTimeScale.
    /// </summary>
    Dictionary<int, float> scaleDict;


    public static TimeScaler Instance
    {
        get
        {
            // First access creates a GameObject with this component and initializes the
            // dictionary, which must exist before any scale request.
            if (timeScaler == null)
            {
                GameObject go = new GameObject("TimeScaler");

                timeScaler = go.AddComponent<TimeScaler>();

                timeScaler.ClearTimeScale();
            }

            return timeScaler;
        }
    }
    private TimeScaler() { }

    bool intelligentPause = true;
    /// <summary>
    /// Changing the mode clears all pending requests, leaving only the neutral entry.
    /// </summary>
    public bool IntelligentPause
    {
        get
        {
            return intelligentPause;
        }
        set
        {
            ClearTimeScale();
            intelligentPause = value;
        }
    }

    float currSpeed = 1;
    public float Speed
    {
        get
        {
            return currSpeed;
        }
    }

    /// <summary>
    /// Time.deltaTime is already scaled by Time.timeScale, so it is 0 while paused.
    /// </summary>
    public float DeltaTime
    {
        get
        {
            return Time.deltaTime;
        }
    }


    public void PauseGame(int instanceID, bool reset = false)
    {
        SetTimeScale(instanceID, 0, reset);
    }
    public void ResumeGame(int instanceID, bool reset = false)
    {
        SetTimeScale(instanceID, 1, reset);
    }

    public void SetTimeScale(int instanceID, float targetValue, bool reset = false)
    {
        if (!IntelligentPause)
        {
            SetTimeScale(targetValue);

            return;
        }

        // reset drops every other caller's request before this one is added.
        if (reset)
        {
            ClearTimeScale();
        }
        AddValue(instanceID, targetValue);

        SetTimeScale(targetValue);
    }

    /// <summary>
    /// In intelligent mode, targetValue is ignored and the scale is combined from all requests. Any
    /// 0 wins. Otherwise any value below 1 pulls the result down to the smallest such value. Only
    /// when no slowdown is present does the largest value above 1 apply. For example, {sentinel 1,
    /// A 2, B 0.5} gives 0.5, and {sentinel 1, A 2, B 3} gives 3.
    /// </summary>
    private void SetTimeScale(float targetValue)
    {
        if (IntelligentPause)
        {
            float value = 1;
            if (scaleDict.Count == 1 && scaleDict.ContainsKey(int.MaxValue))
            {
                value = 1;
            }
            else
            {
                foreach (int i in scaleDict.Keys)
                {
                    var tmp = scaleDict[i];

                    if (tmp == 0)
                    {
                        value = 0;

                        break;
                    }
                    else if (tmp < 1)
                    {
                        if (tmp < value)
                        {
                            value = tmp;
                        }
                    }
                    else if (tmp > value && value >= 1)
                    {
                        value = tmp;
                    }
                }
            }

            currSpeed = value;
            Time.timeScale = value;
        }
        else
        {
            currSpeed = targetValue;
            Time.timeScale = targetValue;
        }
    }

    /// <summary>
    /// Requesting 1 removes the caller's entry instead of storing it, since 1 is neutral; other
    /// values are inserted or overwritten.
    /// </summary>
    private void AddValue(int instanceID, float targetValue)
    {
        if (targetValue == 1)
        {
            if (scaleDict.ContainsKey(instanceID))
            {
                scaleDict.Remove(instanceID);
            }
        }
        else
        {
            if (scaleDict.ContainsKey(instanceID))
            {
                scaleDict[instanceID] = targetValue;
            }
            else
            {
                scaleDict.Add(instanceID, targetValue);
            }
        }
    }

    private void ClearTimeScale()
    {
        if (scaleDict == null)
        {
            scaleDict = new Dictionary<int, float>();
        }
        scaleDict.Clear();

        // The sentinel keeps the dictionary non-empty and contributes a neutral 1 that never
        // changes the combined result.
        scaleDict.Add(int.MaxValue, 1);
    }
}
