/*
 * Runs a countdown shown on a UI text. SetTimer starts it with a callback, Update subtracts frame
 * time while the level runs and calls the callback once the time reaches zero, and the clock image
 * shakes once the remaining time is at or below TipsLimit. AddTime extends a running countdown,
 * StopTimer cancels it, and a global TimerTest message sets the remaining time to 3 seconds. The
 * shake sequence and its rest position are built on the first SetTimer call, which StopTimer also
 * relies on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour, IMsgReceiver
{
    private static Timer instance;
    /// <summary>
    /// Seconds left at or below which the warning shake plays.
    /// </summary>
    public int TipsLimit = 20;
    /// <summary>
    /// Horizontal shake distance; ShakeDealt is the seconds per half swing.
    /// </summary>
    public float ShakeOffect = 5f;
    public float ShakeDealt = 0.25f;
    public Text TimeText;

    private float totalTime;
    private System.Action action;
    private Sequence tween;
    private Vector3 oriPosition;
    private RectTransform rect;
    private Image image;

    void Start()
    {
        RegisterMsg();
    }

    /// <summary>
    /// Looked up lazily under Canvas/ChildTransform. Transform.Find also finds an inactive Timer
    /// child, but GameObject.Find needs the canvas path to be active.
    /// </summary>
    public static Timer Instance
    {
        get
        {
            if (instance == null)
            {
                var childCanvas = GameObject.Find("Canvas/ChildTransform").transform;
                instance = childCanvas.Find("Timer").GetComponent<Timer>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Replaces any previous callback and time outright and stops a shake in progress.
    /// </summary>
    public void SetTimer(int time, System.Action a)
    {
        if (tween == null)
        {
            Init();
        }
        tween.Pause();
        ResetPosition();
        action = null;
        action = a;
        totalTime = time;
        LTLocalization.SetText(TimeText, time.ToString());
        gameObject.SetActive(true);
    }

    public bool AddTime(float time)
    {
        // A timer with less than half a second left can no longer be extended; false tells the
        // caller nothing was added.
        if (!gameObject.activeInHierarchy || action == null || totalTime < 0.5f)
        {
            return false;
        }
        totalTime += time;
        // Shows the raw seconds until the next Update formats them as minutes and seconds.
        LTLocalization.SetText(TimeText, totalTime.ToString());
        if (totalTime > TipsLimit && DOTween.IsTweening(tween))
        {
            tween.Pause();
            ResetPosition();
        }
        return true;
    }

    public bool IsRunning()
    {
        return action != null && totalTime > 0 && TimeText != null && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Needs SetTimer to have run once, since tween and rect are created there.
    /// </summary>
    public void StopTimer(bool setFalse = true)
    {
        action = null;
        totalTime = 0;
        tween.Pause();
        ResetPosition();
        if (setFalse)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (action != null && totalTime > 0 && TimeText != null && LevelManager.instance.IsRunning)
        {
            totalTime -= Time.deltaTime;
            // totalTime stays at or below zero afterwards, so the callback fires once per
            // SetTimer.
            if (totalTime <= 0)
            {
                LTLocalization.SetText(TimeText, "0:00");
                action();
            }
            else
            {
                // 125.7 seconds gives 125, then 2 minutes and 5 seconds, shown as "2:05".
                int seconds = (int)totalTime;
                int min = seconds / 60;
                int sec = seconds % 60;
                string tt = string.Format("{0}:{1:00}", min, sec);
                LTLocalization.SetText(TimeText, tt);

                if (totalTime <= TipsLimit && !tween.IsPlaying())
                {
                    tween.Play();
                }
            }
        }
    }

    void OnDestroy()
    {
        UnRegisterMsg();
    }

    void OnDisplayUI(object[] paramList)
    {
        if (image == null)
        {
            image = transform.GetComponentInChildren<Image>();
        }
        if (TimeText == null)
        {
            TimeText = transform.GetComponentInChildren<Text>();
        }
        image.gameObject.SetActive(true);
        TimeText.gameObject.SetActive(true);
    }

    void OnHideUI(object[] paramList)
    {
        if (image == null)
        {
            image = transform.GetComponentInChildren<Image>();
        }
        if (TimeText == null)
        {
            TimeText = transform.GetComponentInChildren<Text>();
        }
        image.gameObject.SetActive(false);
        TimeText.gameObject.SetActive(false);
    }

    private void RegisterMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.TimerTest, OnTimerTest);
    }

    void OnTimerTest(object[] paramList)
    {
        totalTime = 3;
    }

    private void UnRegisterMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.TimerTest);
    }

    void Init()
    {
        rect = transform.Find("Image").GetComponent<RectTransform>();
        oriPosition = rect.localPosition;
        // Moves to ShakeOffect left of the current position, then to ShakeOffect right of it, each
        // in ShakeDealt seconds, looping forever. The sequence is created paused and kept alive
        // for reuse.
        var seq = DOTween.Sequence().Append(rect.DOLocalMoveX(rect.localPosition.x - ShakeOffect, ShakeDealt)).Append(rect.DOLocalMoveX(rect.localPosition.x + ShakeOffect, ShakeDealt)).SetAutoKill(false).SetLoops(-1).Pause();
        tween = seq;
    }

    void ResetPosition()
    {
        rect.localPosition = oriPosition;
    }
}
