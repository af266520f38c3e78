/*
 * Shows a spinning marker, either at a raycast hit or attached to an enemy. SetPosition places it,
 * builds on first use a reusable sequence that scales it up while fading its bottom sprite and
 * then deactivates it, and restarts that sequence on every call. Update spins either the object or
 * its first child, chosen in Start by rotateChild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Rotate3D : MonoBehaviour {

    Transform rotateThikng;
    public float rotateSpeed = 120;
    public float unActiveTime = 1.5f;
    Sequence tween;
    public bool autoUnActive;
    public bool autoResetParent;
    public AnimationCurve scaleCurve;
    public float scaleBigLimit = 1.5f;
    public float scaleSmallLimit = .75f;

    public bool isRotate = true;
    public bool rotateChild;

    void Start()
    {
        if (rotateChild)
        {
            rotateThikng = transform.GetChild(0);
        }
        else
        {
            rotateThikng = transform;
        }
    }

    public void SetPosition(RaycastHit hit, Transform enemy = null)
    {
        if (enemy == null)
        {
            // Without an enemy the marker is detached and placed at the hit point, with its up
            // axis along the surface normal.
            transform.SetParent(null);
            transform.position = hit.point;
            transform.up = hit.normal;
            transform.localScale = Vector3.one;

        }
        else
        {
            Transform local = enemy.Find("Body/Shadow");
            if (local != null)
            {
                ScriptHelper.LocalReset(transform, local, true);

            }
            else
            {
                ScriptHelper.LocalReset(transform, enemy, true);
            }
            transform.rotation = Quaternion.identity;

        }
        if(tween == null)
        {
            // The sequence is built once with auto-kill off so Restart can replay it, and it needs
            // a child named bottom with a SpriteRenderer.
            var dh = transform.Find("bottom").GetComponent<SpriteRenderer>();
            tween = DOTween.Sequence().SetAutoKill(false).Pause().Append(transform.DOScale(scaleBigLimit, unActiveTime).SetEase(scaleCurve)).Join( dh.DOFade(.15f, unActiveTime)).AppendCallback(delegate () {
                gameObject.SetActive(false);
            });
        }
        // Resetting the scale before Restart makes every play grow again, from 0.75 to 1.5 with
        // the defaults.
        transform.localScale = Vector3.one * scaleSmallLimit;
        tween.Restart();

        gameObject.SetActive(true);
    }




    IEnumerator AutoSetActive()
    {
        yield return GetYieldTimeWithoutTimeScale(unActiveTime);
        if (autoResetParent)
        {
            transform.SetParent(null);
        }
        gameObject.SetActive(false);
    }
    // Update is called once per frame
    void Update () {
        if (isRotate)
        {
            rotateThikng.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);
        }
    }
    /// <summary>
    /// 协同 不受时间缩放影响的等待
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private IEnumerator GetYieldTimeWithoutTimeScale(float time)
    {
        var startTime = Time.realtimeSinceStartup;
        var targetTime = startTime + time;
        // Frame time is summed without time scaling, so with time 1.5 this yields frame by frame
        // until 1.5 unscaled seconds pass, even while timeScale is zero.
        while (startTime < targetTime)
        {
            startTime += Time.unscaledDeltaTime;
            yield return null;
        }
    }
}
