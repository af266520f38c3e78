/*
 * Plays a boss warning banner. The panel shrinks from double size into place, then the title color
 * pulses between a and b until Close fades everything out and destroys the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BossTalkPanel : MonoBehaviour
{
    public  Image       background;
    public  Text        titleText;
    float   x0;
    float   x1;

    public  float       animTime    =   2;
    public  AnimationCurve curve;

    public Color        a;
    public  Color       b;

    Tween tweenSclae;
    Tween tween;

    public void SetContent(string name,string content)
    {
        // Tweens are built only on the first call; later calls just replay the scale-in.
        if (tween   ==  null)
        {
            LTLocalization	.GetText(titleText,"Game_BossComming"	,false);
            transform		.localScale	=	new Vector3(2,2,2);
            titleText		.color		=	a;
            tweenSclae      =   transform
                .DOScale(new Vector3(1, 1, 1),0.5f)
                .SetUpdate(true)
                .SetEase(curve).Pause();
            tween           =   titleText
                .DOColor(b, 0.5f).SetLoops(-1, LoopType.Yoyo)
                .SetUpdate(true)
                .SetAutoKill(false)
                .SetEase(Ease.Linear).Pause();
            // The endless color yoyo starts only after the scale-in completes.
            tweenSclae.OnComplete(delegate ()
            {
                tween.PlayForward();
            });
        }

        Display();
    }

    public void Display()
    {
        tweenSclae.PlayForward();
    }

    public void Close()
    {
        tween.Pause();
        titleText       .DOFade(0, 1.4f).SetUpdate(true);
        // The object is destroyed when the background fade completes, which is the longer of the
        // two fades.
        background      .DOFade(0, 1.5f).SetUpdate(true).OnComplete(delegate ()
        {
            Destroy(gameObject);
        });
    }
}
