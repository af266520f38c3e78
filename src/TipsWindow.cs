/*
 * Queues in-game tips and shows them one at a time. A DisplayTips message appends a text and a
 * sprite to two parallel lists, Display slides the window in for the head entry, and Update slides
 * it back after hideTime seconds. When the slide-out completes, it removes the head entry and
 * shows the next. running stays true from the first Display until the queue is found empty, and a
 * tip arriving while one is shown cuts the current tip's remaining time to at most one second.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏内成就提示
/// </summary>
public class TipsWindow : MonoBehaviour, IMsgReceiver
{
    //间隔多少秒之间播放
    public float hideTime = 5;
    public Image bg;
    public Image TipsImage;
    public Text ContentText;
    public AnimationCurve curve;
    public Sprite treasureBox;
    public Sprite completeSp;

    UIMoveDirection dir;
    float deltaTime;
    /// <summary>
    /// True while a tip is queued or on screen.
    /// </summary>
    bool running;

    /// <summary>
    /// Parallel queues: index 0 of each is the tip currently shown.
    /// </summary>
    List<string> contentList;
    List<Sprite> spList;

    RectTransform bgRect;
    public RectTransform p0;
    public RectTransform p1;
    float oriBgWidth;
    float oriBgX;

    void Start()
    {
        ReceiveMsg();
        bgRect = bg.GetComponent<RectTransform>();
        contentList = new List<string>();
        spList = new List<Sprite>();
        oriBgWidth = bgRect.sizeDelta.x;
        oriBgX = bgRect.localPosition.x;
    }

    void OnDestroy()
    {
        UnReceiveMsg();
    }

    void Update()
    {
        deltaTime += Time.deltaTime;
        if (deltaTime >= hideTime)
        {
            if (dir == UIMoveDirection.Right)
            {
                SetWindowTo(UIMoveDirection.Left);
            }
        }
    }

    void SetWindowTo(UIMoveDirection to)
    {
        switch (to)
        {
            case UIMoveDirection.Left:
                // The completion of this slide is what advances the queue.
                transform.DOLocalMoveX(0, 0.75f).SetUpdate(true).SetEase(curve).OnComplete(() =>
                {
                    contentList.Remove(contentList[0]);
                    spList.Remove(spList[0]);
                    Display(); 
                });
                dir = UIMoveDirection.Left;
                deltaTime = 0;
                break;
            case UIMoveDirection.Right:
                transform.SetAsLastSibling();
                // Slides out by the background width just set plus 75, so a wider tip moves
                // further. SetAsLastSibling draws it above its siblings.
                transform.DOLocalMoveX(bgRect.sizeDelta.x + 75, 0.75f).SetUpdate(true).SetEase(curve);
                dir = UIMoveDirection.Right;
                deltaTime = 0;
                break;
        }
    }

    void SetContent(string content, Sprite sp)
    { 
        LTLocalization.SetText(ContentText, content);
        if (sp == null)
        {
            TipsImage.gameObject.SetActive(false);
        }
        else
        {
            TipsImage.gameObject.SetActive(true);
            TipsImage.sprite = sp;
        }
        // The background becomes the text's preferred width plus a fixed 175.
        float clamp = ContentText.preferredWidth + 175;
        var size = bgRect.sizeDelta;
        size.x = clamp;
        bgRect.sizeDelta = size;
    }

    /// <summary>
    /// paramList holds the tip type, the text, a sprite used only for achievements, and an optional
    /// fourth bool. When that bool is true, the tip is dropped if the same text is already queued
    /// or showing.
    /// </summary>
    void OnDisplayTips(object[] paramList)
    {
        var tt = (TipsType)paramList[0];
        var content = (string)paramList[1];
        bool cc = false;
        if (paramList.Length >= 4)
        {
            cc = (bool)paramList[3];
        }
        if (cc && contentList.Contains(content))
        {
            return;
        }
        contentList.Add((string)paramList[1]);
        switch (tt)
        {
            case TipsType.Achievement:
                spList.Add((Sprite)paramList[2]);
                break;
            case TipsType.MissionComplete:
                spList.Add(completeSp);
                break;
            case TipsType.OnlyString:
                spList.Add(null);
                break;
        }

        if (!running)
        {
            Display();
        }
        else
        {
            // With hideTime 5 and 2 seconds elapsed, deltaTime becomes 4, so the current tip
            // leaves one second later; a tip already past that point keeps its time.
            if (deltaTime <= hideTime - 1)
            {
                deltaTime = hideTime - 1;
            }
        }
    }

    void Display()
    {
        running = true;
        if (contentList.Count == 0)
        {
            running = false;
            return;
        }
        var content = contentList[0];
        var sp = spList[0];
        SetContent(content, sp);
        SetWindowTo(UIMoveDirection.Right);
        AudioController.Instance.SoundPlay(AudioName.UI_Game_AchiTips, transform);
    }

    void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.DisplayTips, OnDisplayTips);
    }

    void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.DisplayTips);
    }
}
