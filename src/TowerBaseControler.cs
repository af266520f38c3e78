/*
 * Moves mover back and forth through PointList one point at a time, and the optional mover2
 * follows PointList2 at the same index with the same duration. A click toggles between stopping
 * and resuming, and the pause message also stops movement. currIndex is the point being travelled
 * to, dir is the current direction (Idle when stopped), and lastDir is the direction to resume in.
 * Each leg is a DOTween move whose completion advances currIndex and starts the next leg after
 * WaitForArrive, so movement continues on its own until stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TowerBaseControler : InteractionObj, IMsgReceiver
{
    enum MoverDir
    {
        Back = -1,
        Idle = 0,
        Forward = 1
    }

    /// <summary>
    /// 走位
    /// </summary>
    [Tooltip("走位")]
    public List<Vector3> PointList;

    public List<Vector3> PointList2;

    public float MoveSpeed = 1f;

    public float StopDistance = 0.05f;

    public float RotationSpeed = 90;

    /// <summary>
    /// 抵达一个点后的停留时间
    /// </summary>
    [Tooltip("抵达一个点后的停留时间")]
    public float WaitForArrive = 1f;

    /// <summary>
    /// 点击开启移动后的延迟
    /// </summary>
    [Tooltip("点击开启移动后的延迟")]
    public float WaitForPress = 0.5f;

    public Transform mover;

    public Transform mover2;

    private bool IsBegining=false;

    /// <summary>
    /// Starts as Idle, so the first click resumes in lastDir (Forward) toward index 1.
    /// </summary>
    private MoverDir dir;
    private MoverDir lastDir = MoverDir.Forward;
    private int currIndex = 1;

    protected override void Start()
    {
        base.Start();
        ReceiveMsg();
    }

    void OnDestroy()
    {
        UnReceiveMsg();
    }

    public void OnTBCClick()
    {
        // Ignores clicks during the WaitForPress delay after resuming.
        if (IsBegining)
        {
            return;
        }
        if (dir != MoverDir.Idle)
        {
            StopMove();

        }
        else
        {
            ContinueMove();
        }
    }

    void StopMove()
    {
        DOTween.Kill(mover);
        if (mover2 != null)
        {
            DOTween.Kill(mover2);
        }
        if (dir != MoverDir.Idle)
        {
            // Keeps the direction so that ContinueMove resumes the same way.
            lastDir = dir;
        }
        dir = MoverDir.Idle;
        // Cancels a pending delay so a stopped mover cannot start its next leg.
        StopAllCoroutines();
        IsBegining = false;
    }

    void ContinueMove()
    {
        dir = lastDir;
        float dis = Vector3.Distance(mover.position,PointList[currIndex]);
        // If the mover stopped right on its target, both movers snap onto that point and the next
        // index is chosen, so the next leg does not have zero length.
        if (dis < StopDistance)
        {
            mover.position = PointList[currIndex];
            if(mover2!=null)
            {
                mover2.position = PointList2[currIndex];
            }
            SetNextIndex();
        }
        StopAllCoroutines();
        StartCoroutine(MoveToNext(WaitForPress));

    }

    void SetNextIndex()
    {
        if (dir==MoverDir.Forward)
        {
            // At either end the direction flips and the index steps back inward; with 3 points the
            // targets run 1, 2, 1, 0, 1, 2.
            if (currIndex == PointList.Count - 1)
            {
                dir = MoverDir.Back;
                lastDir = MoverDir.Back;
                currIndex = PointList.Count - 2;
            }
            else
            {
                currIndex++;
            }
        }
        else if (dir == MoverDir.Back)
        {
            if (currIndex == 0)
            {
                dir = MoverDir.Forward;
                lastDir = MoverDir.Forward;
                currIndex = 1;
            }
            else
            {
                currIndex--;
            }
        }
    }

    IEnumerator MoveToNext(float wait=0,bool isAuto = false)
    {
        if(!isAuto)
        {
            IsBegining=true;;
        }
		if (wait != 0)
			yield return Yielders.GetWaitForSeconds(wait);
        IsBegining=false;
        float targetDistance = Vector3.Distance(mover.position,PointList[currIndex]);
        // Travel time follows a constant speed: 4 units at MoveSpeed 1 take 4 seconds. mover2
        // reuses this time, so both movers arrive together whatever their own distances.
        float time = targetDistance / MoveSpeed;
        mover.DOMove(PointList[currIndex], time).SetEase(Ease.Linear).OnComplete(()=> 
        {
            SetNextIndex();
            StopAllCoroutines();
            StartCoroutine(MoveToNext(WaitForArrive, true));
        });

        // Turn time scales with the angle; 90 degrees at RotationSpeed 90 takes 1 second.
        float angle = Vector3.Angle(mover.forward, PointList[currIndex] - mover.position);
        float time2 = angle / RotationSpeed;
        mover.DOLookAt(PointList[currIndex], time2).SetEase(Ease.Linear);

        if (mover2 != null)
        {
            mover2.DOMove(PointList2[currIndex], time).SetEase(Ease.Linear);
            angle = Vector3.Angle(mover2.forward, PointList2[currIndex] - mover2.position);
            mover2.DOLookAt(PointList2[currIndex], time2).SetEase(Ease.Linear);
        }
    }


    protected override void Update()
    {
        base.Update();

        Debug.DrawLine(mover.position, PointList[currIndex], Color.yellow);
        Debug.DrawLine(mover.position, mover.position + mover.forward * 2, Color.blue);
        if (mover2 != null)
        {
            Debug.DrawLine(mover2.position, PointList2[currIndex], Color.yellow);
            Debug.DrawLine(mover2.position, mover2.position + mover2.forward * 2, Color.blue);
        }
    }

    void OnGameFailed(object[] paramList)
    {
        StopMove();
    }

    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
}
