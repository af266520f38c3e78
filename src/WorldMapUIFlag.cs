using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//this script control ui position when off screen or... and set ui text tips
public class WorldMapUIFlag : MonoBehaviour
{
    public Transform targetRect;    //tips for this transform
    public RectTransform canvasRect;
    public Camera uiCam;            //use for transform dang ke value
    public GameObject textGo;       //text's gameobject
    public Text text;               //tips text with distance
    public Text text2;              //tips text with name

    //set distance string
    public void SetText(string str, bool setFront)
    {
        if (!setFront)
        {
            text.text = str;
        }
        else
        {
            LTLocalization.SetText(text, str);
        }
    }

    //use for active dangerous tips's title's text
    public void SetText(Text t, string str, bool setFront)
    {
        if (!setFront)
        {
            t.text = str;
        }
        else
        {
            LTLocalization.SetText(t, str);
        }
    }

    //set active dangerous tips's name string
    public void SetText(Transform target, string str, bool setFront, string str2 = null)
    {
        // Retargets the flag; SetWithValueChange follows this transform from now on.
        targetRect = target;
        SetText(text, str, setFront);
        // text2 keeps its old text when str2 is null.
        if (str2 != null)
        {
            SetText(text2, str2, setFront);
        }
    }

    public void SetText(int value, bool now)
    {
        text.text = value.ToString();
        if (now)
        {
            // Color.white also sets alpha to 1 at once. Otherwise alpha tweens to 1 over 1 s after
            // a 1 s delay.
            text.color = Color.white;
        }
        else
        {
            text.DOFade(1, 1).SetDelay(1);
        }
    }

    //move tips to the target's screen position
    public void SetWithValueChange(Vector2 v4)
    {
        if (targetRect != null)
        {
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(uiCam, targetRect.position);
            Vector2 localpoint = transform.localPosition;
            // The point is local to canvasRect, so this is correct only while the flag is a direct
            // child of canvasRect.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, uiCam, out localpoint);

            transform.localPosition = localpoint;
        }
    }
}
