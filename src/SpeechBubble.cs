/*
 * Shows a localized speech bubble that follows a target through TailAfterUI, sizes itself to its
 * text, waits, then fades its image, text and outline to transparent. Init runs on the first
 * Display and builds one reusable tween; if SetTarget set autoDestory before then, the tween ends
 * by destroying the bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpeechBubble : TailAfterUI
{
    /// <summary>
    /// displayTime is the fade length and displayDuratioin the hold before it; with the defaults a
    /// bubble stays fully visible 2.5 s, then fades over 1.5 s.
    /// </summary>
    public float displayTime = 1.5f;                        //淡出时间
    public float displayDuratioin = 2.5f;//显示持续时间
    private RectTransform thisRect;
    private Color transparencyBG;   //气泡透明效果
    private Color transparencyText;
    private Color transparencyOutline;
    private Image bubble;
    private Text text;
    private Outline outline;

    private Sequence tween;
    private int appliedOffectY;     //当前已叠加到跟随高度上的偏移

    //第一次初始化
    private void Init()
    {
        bubble = transform.GetComponentInChildren<Image>();
        text = transform.GetComponentInChildren<Text>();
        thisRect = transform.GetComponent<RectTransform>();
        outline=transform.GetComponentInChildren<Outline>();
        //获得颜色透明度分量
        transparencyBG = bubble.color;
        transparencyBG.a = 0;   //默认气泡与文字透明度为0，看不见
        transparencyText = text.color;
        transparencyText.a = 0;

        transparencyOutline = outline.effectColor;
        transparencyOutline.a = 0;
        // Each fade target keeps its component's original RGB with alpha 0; SetAutoKill(false)
        // lets every Display restart the same sequence.
        tween = DOTween.Sequence().AppendInterval(displayDuratioin).Append(bubble.DOColor(transparencyBG, displayTime)).Join(text.DOColor(transparencyText, displayTime)).Join(outline.DOColor(transparencyOutline, displayTime)).SetAutoKill(false);
        if (autoDestory)
            tween.AppendCallback(
            () =>
            {
                Destroy(gameObject);
            });
    }


    /// <summary>
    /// 填写文字，开始显示
    /// </summary>
    /// <param name="key"></param>
    public void Display(string key,int offectX=0,int offectY=0)
    {
        if (bubble == null || text == null)
        {
            Init();//第一次调用时初始化
        }
        LTLocalization.GetText(text, key);
        // Replaces the previously applied offectY so repeated calls do not stack.
        offset += offectY - appliedOffectY;
        appliedOffectY = offectY;
        //调整气泡宽度
        float height = text.preferredHeight + 5;//hight 居中对其时会出妖变形所以+5
        float width = text.preferredWidth + 15;//设置文字偏移15显示更好
        thisRect.sizeDelta = new Vector2(width, height);

        tween.Restart(true);
    }
}
