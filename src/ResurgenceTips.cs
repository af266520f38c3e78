/*
 * Spins an image every frame. Unless justRotate is set, it also shows a seconds countdown when a
 * ResurgenceTips message arrives, ticking once a second with a sound and hiding the image and text
 * when the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class ResurgenceTips : MonoBehaviour, IMsgReceiver
{
    public bool justRotate = false;
    public GameObject TipsImage;
    public GameObject TimeTextGo;
    private Text TimeText;
    private float currTime;
    private Coroutine co;
    public float rotateSpeed = 35;

    void Start()
    {
        if (!justRotate)
        {
            TimeText = TimeTextGo.GetComponent<Text>();
            RegiestMsg();
        }
        co = StartCoroutine(Ro());
        // The spin loop's first step, which runs inside StartCoroutine, still uses the inspector
        // speed; later frames use the shared UI speed.
        rotateSpeed = MonitorData.Instance.UIRotateSpeed;
    }

    IEnumerator Ro()
    {
        while (true)
        {
            if (TipsImage.activeInHierarchy)
            {
                TipsImage.transform.Rotate(0, 0, -Time.deltaTime * rotateSpeed);
            }
            yield return null;
        }
    }

    void OnDestroy()
    {
        if (!justRotate)
        {
            UnRegiestMsg();
        }
        if (co != null)
        {
            StopCoroutine(co);
        }
    }

    private IEnumerator CountDown()
    {
        // Decrements before each wait, so a message of 3 shows 2, 1 and 0 a second apart and hides
        // everything a second after 0; a value of 2.5 steps through 1.5, 0.5 and -0.5.
        while (currTime > 0)
        {
            currTime--;
            LTLocalization.SetText(TimeText, currTime.ToString());
            AudioController.Instance.SoundPlay(AudioName.Resurgence_Second, transform);
            yield return Yielders.GetWaitForSeconds(1);
        }
        TipsImage.SetActive(false);
        TimeTextGo.SetActive(false);
    }

    private void OnTips(object[] paramList)
    {
        // The payload must be a boxed float, since unboxing a boxed int here would throw.
        float time = (float)paramList[0];
        TipsImage.SetActive(true);
        TimeTextGo.SetActive(true);
        LTLocalization.SetText(TimeText, time.ToString());
        currTime = time;
        StartCoroutine(CountDown());
    }

    void RegiestMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ResurgenceTips, OnTips);
    }
    void UnRegiestMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ResurgenceTips);
    }
}
