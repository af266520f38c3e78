/*
 * Spawns a short burst of coin objects from a prefab and flies each one to a UI target. When the
 * flight is done, it runs the callback passed to Create once. Create checks its inputs, plays a
 * sound, stores the callback and starts CreateAllAnim. CreateAllAnim starts one CreatOneAnim
 * coroutine per coin, spaced by Interval. Each coin scales up, hops up and back down, and sways
 * sideways. It then pauses, moves to the target along a randomly chosen easing curve, swaps its
 * image for its effect child, and is destroyed. The coin whose index equals count - 1 invokes the
 * stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GoldAnimControler : MonoBehaviour
{
    public GameObject prefab;
    public RectTransform targetPosition;
    public AnimationCurve scaleAnimCurve;
    public AnimationCurve JumpUpAnimCurve;
    public AnimationCurve JumpDownAnimCurve;
    public AnimationCurve OffestAnimCurve;
    public List<AnimationCurve> CurveList;
    /// <summary>
    /// Callback set by Create and invoked by the coin with the last index. A later Create call
    /// replaces it before earlier coins finish.
    /// </summary>
    private Action ac;


    public float ScaleMax = 1.25f;
    public float ScaleMin = 0.75f;
    public float ScaleAnimDuration = 1f;

    public int YJumpMaxRandom = 15;
    public int YJumpMinRandom = 5;
    public float YJumpUpAnimDuration = 0.5f;

    public int YJumpDownRandom = 15;
    public float YJumpDownAnimDuration = 0.5f;

    public int XOffestRandom = 15;
    public float XAnimDuration = 1f;

    public float MoveAnimSpeed = 3f;
    public float Interval = 0.25f;

    public int CountMinRandom = 2;
    public int CountMaxRandom = 5;


    /// <summary>
    /// ac為飛完金幣後執行事件
    /// </summary>
    /// <param name="ac"></param>
    public void Create(Action ac)
    {
        // Any missing prefab, target or easing curve makes the call return silently, so no sound
        // plays and the callback never runs.
        if(prefab == null  )
        {
            return;
        }

        if(targetPosition == null)
        {
            return;
        }

        if(CurveList == null || CurveList.Count == 0)
        {
            return;
        }
        AudioController.Instance.SoundPlay(AudioName.PurchaseButton, transform);
        this.ac = ac;
        // The integer Random.Range excludes its upper bound, so the defaults 2 and 5 give 2, 3 or
        // 4 coins.
        int count = UnityEngine.Random.Range(this.CountMinRandom, this.CountMaxRandom);
        StartCoroutine(CreateAllAnim(count));
    }

    IEnumerator CreateAllAnim(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // count - 1 is passed as the index of the final coin, so only that coin fires the
            // callback.
            StartCoroutine(CreatOneAnim(i, count - 1));
            yield return Yielders.GetWaitForSeconds(Interval);
        }
    }

    IEnumerator CreatOneAnim(int index, int max)
    {
        //亂數選一條曲線飛向UI固定點
        int curveIndex = UnityEngine.Random.Range(0, CurveList.Count);
        //Y跳躍亂數
        int Yjump = UnityEngine.Random.Range(YJumpMinRandom, YJumpMaxRandom);
        //回落亂數
        int YjumpDown = UnityEngine.Random.Range(-YJumpDownRandom, YJumpDownRandom);
        //左右晃動
        int XOffest = UnityEngine.Random.Range(-XOffestRandom, XOffestRandom);

        // Parents the coin to this object's parent with worldPositionStays false, so the prefab's
        // local position, rather than its world position, is kept.
        var newGold = Instantiate(prefab, transform.parent, false);
        // Replaces the clone suffix with the spawn index, giving each coin a distinct name.
        newGold.name = newGold.name.Replace("(Clone)", index.ToString());

        //初始化
        newGold.transform.localScale = new Vector3(ScaleMin, ScaleMin);

        //目標位置
        Vector3 targetPoint = targetPosition.position;
        // The distance is measured from the spawn point before the hop and sway, so flight time
        // uses the starting position. With a distance of 6 and a MoveAnimSpeed of 3, the flight
        // lasts 2 seconds.
        float distance = Vector3.Distance(newGold.transform.position, targetPoint);
        float flyDuration = distance / MoveAnimSpeed;

        // The prefab must have the coin image as child 0 and the arrival effect as child 1.
        GameObject image = newGold.transform.GetChild(0).gameObject;
        GameObject effect = newGold.transform.GetChild(1).gameObject;

        //初始y位置，決定Y軸飛行方式
        float oriY = newGold.transform.localPosition.y;
        //初始X位置，決定X軸飛行方式
        float oriX = newGold.transform.localPosition.x;

        // The scale, hop and sway tweens start together. The three waits below end when the
        // longest one has finished.
        var scaleT = newGold.transform
          .DOScale(this.ScaleMax, this.ScaleAnimDuration)
                .SetEase(scaleAnimCurve);

        // The fall back down is chained in OnComplete, so it starts only after the upward hop.
        // YjumpDown may be negative, which leaves the coin below its start height.
        var jumpT = newGold.transform
                .DOLocalMoveY(Yjump + oriY, this.YJumpUpAnimDuration)
                .SetEase(JumpUpAnimCurve)
                .OnComplete(() =>
                {
                    newGold.transform
              .DOLocalMoveY(YjumpDown + oriY, this.YJumpDownAnimDuration)
                    .SetEase(JumpDownAnimCurve);
                });

        var XoffestT = newGold.transform.DOLocalMoveX(oriX + XOffest, this.XAnimDuration)
            .SetEase(OffestAnimCurve);

        // The three tweens already run in parallel, so these waits end once the slowest of them
        // completes.
        yield return scaleT.WaitForCompletion();

        yield return jumpT.WaitForCompletion();

        yield return XoffestT.WaitForCompletion();

        yield return Yielders.GetWaitForSeconds(0.5f);

        //飛向固定點動畫
        newGold.transform.DOMove(targetPoint, flyDuration)
                .SetEase(CurveList[curveIndex]);

        // A timed wait of flyDuration is used instead of waiting on the tween, so the swap happens
        // on schedule.
        yield return Yielders.GetWaitForSeconds(flyDuration);

        image.SetActive(false);
        effect.SetActive(true);

        AudioController.Instance.SoundPlay(AudioName.Shop_Buy, newGold.transform);
        yield return Yielders.GetWaitForSeconds(0.25f);

        //回調
        if (index == max && ac != null)
        {
            // The callback fires 0.25 seconds after the last coin arrives, before that coin is
            // destroyed.
            ac();
        }

        //刪除動畫物件
        yield return Yielders.GetWaitForSeconds(0.5f);

        Destroy(newGold);
    }


}
