/*
 * Makes an icon bob endlessly. It is shifted down by offect, then a timescale-independent yoyo
 * tween moves it to moveToY - offect and back, and the kept-alive tween restarts when it
 * completes.
 */
using DG.Tweening;
using UnityEngine;

public class IconMoveDown : MonoBehaviour
{
    Tweener tween;
    public int offect;
    public float timeOffect;
    public int moveToY = 210;

    private void Start()
    {


        transform.Translate(0, -offect,0);

        tween = transform.DOLocalMoveY(moveToY - offect, 0.5f + timeOffect).SetAutoKill(false).SetUpdate(true).SetLoops(2, LoopType.Yoyo).OnComplete(delegate ()
        {
            tween.Restart();
        });
    }
}
