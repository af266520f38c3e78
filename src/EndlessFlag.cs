/*
 * Keeps a UI text label over a tracked transform and sets its content. String text either goes
 * through LTLocalization or is assigned directly, while an integer either shows at once or fades
 * in.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EndlessFlag : MonoBehaviour {

    public Transform targetRect;

    public RectTransform canvasRect;

    public Camera uiCam;
    public GameObject textGo;
    public Text text;

    public void SetText(string str, bool setFront) {
        if (setFront) {
            LTLocalization.SetText(text, str);
        } else {
            text.text = str;
        }
    }

    public void SetText(Transform target, string str, bool setFront) {
        targetRect = target;
        SetText(str, setFront);
    }

    public void SetText(int value, bool now) {
        text.text = value.ToString();
        if (now) {
            // Also sets alpha to 1, so the number is fully visible straight away.
            text.color = Color.white;
        } else {
            // Fades alpha to 1 over one second after a one-second delay.
            text.DOFade(1f, 1f).SetDelay(1f);
        }
    }

    public void SetWithValueChange(Vector2 v4) {

        if (targetRect != null) {
            // Converts the target's world position to screen space, then to canvas-local
            // coordinates; with no target, the label stays where it is.
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(uiCam, targetRect.position);
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, uiCam, out localPos);
            transform.localPosition = localPos;
        }
    }
}
