/*
 * Shows a round banner whenever the global RoundBegin message arrives, once BeginResgistMsg has
 * registered for it; OnDestroy unregisters. A single DOTween sequence is built on first use and
 * restarted for each round, so the scale and alpha set just before Restart act as its starting
 * values.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class LevelTipsPanel : MonoBehaviour, IMsgReceiver
{
    public Transform roundBouns;
    public Transform roundFinal;
    public Transform round;
    public Text content1Text;
    public CanvasGroup cg;
    public AnimationCurve curve;
    public float animTime = 0.5f;
    private Sequence tweenA;
    private Vector3 roundPosition = new Vector3(0, -100, 0);
    private Vector3 roundNormalPosition = new Vector3(-100, 0, 0);

    public void SetActive(bool b)
    {
        gameObject.SetActive(b);
    }

    public void BeginResgistMsg()
    {
        ResgistMsg();
    }

    /// <summary>
    /// The sequence is not auto-killed, so Restart can replay it: it scales to 1 over animTime
    /// along curve, holds for 2 seconds, fades to 0, then deactivates the panel. With animTime 0.5
    /// the banner lasts 3 seconds. The max case takes priority over bouns, and only the normal case
    /// shows the Round N text and uses the side offset.
    /// </summary>
    void DisplayRound(int currRound, bool max, bool bouns)
    {
        try
        {
            if (tweenA == null)
            {
                tweenA = DOTween.Sequence().SetEase(Ease.Linear).SetAutoKill(false).Pause()
                    .Append(transform.DOScale(1, animTime).SetEase(curve))
                    .AppendInterval(2)
                    .Append(cg.DOFade(0, animTime)).AppendCallback(() =>
                    {
                        gameObject.SetActive(false);
                    });
            }
            if (max)
            {
                content1Text.gameObject.SetActive(false);
                roundBouns.gameObject.SetActive(false);
                roundFinal.gameObject.SetActive(true);
                round.localPosition = roundPosition;
            }
            else if (bouns)
            {
                content1Text.gameObject.SetActive(false);
                roundBouns.gameObject.SetActive(true);
                round.localPosition = roundPosition;
            }
            else
            {
                content1Text.gameObject.SetActive(true);
                roundBouns.gameObject.SetActive(false);
                round.localPosition = roundNormalPosition;
            }
            // Restores the start values that the tween moves away from; otherwise a replay would
            // begin already shrunk and faded.
            transform.localScale = Vector3.one * 2;
            cg.alpha = 1;
            tweenA.Restart();
            gameObject.transform.SetAsLastSibling();
            gameObject.SetActive(true);
            AudioController.Instance.SoundPlay(AudioName.UI_Game_Challenge_Start, transform);
            content1Text.text = string.Format("{0} {1}", LTLocalization.GetText("Game_Round"), currRound);
        }
        catch
        {
            // Any exception during display is swallowed and logged, along with which of the three
            // references are null.
            Debug.Log(string.Format("DisplayRound - tweenA:{0} ,cg:{1} ,content1Text:{2}", tweenA == null, cg == null, content1Text == null));
        }
    }

    /// <summary>
    /// Expects the round and max round as ints, plus an optional bool bonus flag. For example, (5,
    /// 5) shows the final banner and (3, 5, true) shows the bonus banner.
    /// </summary>
    void OnRoungBegin(params object[] paramList)
    {
        int currRound = (int)paramList[0];
        int maxLevel = (int)paramList[1];
        bool bouns = false;
        if (paramList.Length >= 3)
        {
            bouns = (bool)paramList[2];
        }
        DisplayRound(currRound, currRound >= maxLevel, bouns);
    }

    private void OnDestroy()
    {
        UnResgistMsg();
    }

    void ResgistMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.RoundBegin, OnRoungBegin);
    }

    void UnResgistMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.RoundBegin);
    }
}
