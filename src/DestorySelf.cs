/*
 * Schedules a delayed action on this object: Set destroys it after a delay, and Recycle either
 * destroys it or passes it to ScriptHelper.LocalReset with a stored parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestorySelf : MonoBehaviour {

    Transform theParent;
    public void Recycle(float time, Transform parent)
    {
        theParent = parent;
        // Stopping every running coroutine first means only the latest Recycle or Set call takes
        // effect.
        this.StopAllCoroutines();
        StartCoroutine(YieldRecycle(time));
    }

    IEnumerator YieldRecycle(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        if (theParent == null)
        {
            Destroy(this.gameObject);
            yield break;
        }
        ScriptHelper.LocalReset(transform, theParent);
    }

    /// <summary>
    /// 一段时间后销毁
    /// </summary>
    public void Set(float time)
    {
        this.StopAllCoroutines();
        StartCoroutine(YieldDestory(time));
    }

    IEnumerator YieldDestory(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        Destroy(this.gameObject);
    }

}
