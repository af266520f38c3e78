/*
 * Shows two or three vertically stacked choice buttons, with a blocking mask behind them, and
 * reports which one the player picks to the ShowMode passed in. SetContent places each button,
 * starts its slide-down and fade-in tweens, and sizes all buttons to the widest label. readyCount
 * counts finished tweens. Presses are ignored until it reaches targetCount, and then a press sends
 * the index, hides the buttons and removes the mask. Tweens use unscaled time, so the window
 * animates even while the game is paused.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChoiceWindow : MonoBehaviour, IPointerDownHandler {

    private int readyCount;
    private int targetCount = 2;
    public int YOffect = 15;
    public float moveTime = 0.5f;
    public GameObject Choice0;
    public GameObject Choice1;
    public GameObject Choice2;
    public GameObject Mask;
    public AnimationCurve curve;
    private ShowMode showMode;

    private Text Choice0Text;
    private Text Choice1Text;
    private Text Choice2Text;

    private Image Choice0Image;
    private Image Choice1Image;
    private Image Choice2Image;
    private Color transparency;

    /// <summary>
    /// Runs only on the first SetContent, when cached Text is still null, so showMode keeps the
    /// value from that first call.
    /// </summary>
    void Init(ShowMode show) {
        this.showMode = show;
        transparency = new Color(1, 1, 1, 0);
        Choice0Text = Choice0.GetComponentInChildren<Text>();
        Choice1Text = Choice1.GetComponentInChildren<Text>();
        Choice2Text = Choice2.GetComponentInChildren<Text>();
        Choice0Image = Choice0.GetComponentInChildren<Image>();
        Choice1Image = Choice1.GetComponentInChildren<Image>();
        Choice2Image = Choice2.GetComponentInChildren<Image>();
    }

    /// <summary>
    /// strList must hold at least count entries when count is 2, and at least three for any other
    /// count.
    /// </summary>
    public void SetContent(int count, ShowMode showMode, string[] strList) {
        if (Choice0Text == null) Init(showMode);
        readyCount = 0;
        this.gameObject.SetActive(true);
        float maxWidth = 0;
        float width = 0;
        Mask.SetActive(true);

        Choice0.SetActive(true);
        Choice1.SetActive(true);

        // Two choices sit at y 100 and -100; three sit at 200, 0 and -200.
        if (count == 2) {
            targetCount = 2;
            width = DisplayChoice(Choice0.transform, 100, strList[0], Choice0Text, Choice0Image);
            maxWidth = width > maxWidth ? width : maxWidth;
            width = DisplayChoice(Choice1.transform, -100, strList[1], Choice1Text, Choice1Image);
            maxWidth = width > maxWidth ? width : maxWidth;
            Choice2.SetActive(false);
        } else {           
            targetCount = 3;
            Choice2.SetActive(true);
            width = DisplayChoice(Choice0.transform, 200, strList[0], Choice0Text, Choice0Image);
            maxWidth = width > maxWidth ? width : maxWidth;
            width = DisplayChoice(Choice1.transform, 0, strList[1], Choice1Text, Choice1Image);
            maxWidth = width > maxWidth ? width : maxWidth;
            width = DisplayChoice(Choice2.transform, -200, strList[2], Choice2Text, Choice2Image);
            maxWidth = width > maxWidth ? width : maxWidth;
        }

        SetChooiseButtonWidth(maxWidth);
    }

    private float DisplayChoice(Transform tr, int y, string content, Text text, Image image) {
        float mWidth = 0;
        // Starts the button YOffect above its target, so with y 100 and YOffect 15 it begins at
        // 115 and slides down to 100.
        int mY = y + YOffect;
        Vector3 mV3 = tr.localPosition;
        mV3.y = mY;
        tr.localPosition = mV3;
        LTLocalization.SetText(text, content);
        text.color = transparency;
        image.color = transparency;
        // Measured after the text is set, so the width reflects the localized content.
        mWidth = text.preferredWidth;
        // Kills tweens still running from an earlier show, so old fades and moves cannot fight the
        // new ones.
        if (DOTween.IsTweening(tr)) {
            tr.DOKill();
            text.DOKill();
            image.DOKill();
        }
        tr.DOLocalMoveY(y, moveTime).SetUpdate(true).SetEase(curve).OnComplete(() => {
            // Each choice adds three completions (move, text fade, image fade), so readyCount
            // passes targetCount by the end of the animation.
            readyCount++;
        });
        text.DOColor(Color.white, moveTime).SetUpdate(true).SetEase(curve).OnComplete(() => {
            readyCount++;
        });
        image.DOColor(Color.white, moveTime).SetUpdate(true).SetEase(curve).OnComplete(() => {
            readyCount++;
        });
        return mWidth;
    }

    private void SetChooiseButtonWidth(float width) {
        Vector3 v3 = Choice0Image.rectTransform.sizeDelta;
        // Adds 150 of padding to the widest label, so a label 200 wide gives buttons 350 wide; all
        // three buttons share this width.
        v3.x = width + 150;
        Choice0Image.rectTransform.sizeDelta = v3;
        Choice1Image.rectTransform.sizeDelta = v3;
        Choice2Image.rectTransform.sizeDelta = v3;
    }

    private void UnDisplayChoice(Transform tr, Text text, Image image) {
        Vector3 v3 = tr.localPosition;
        float Y = v3.y + YOffect;        
        tr.DOLocalMoveY(Y, moveTime).SetUpdate(true).SetEase(curve);
        text.DOColor(transparency, moveTime).SetUpdate(true).SetEase(curve);
        // Deactivation hangs on the image fade, which ends together with the move and text tweens.
        image.DOColor(transparency, moveTime).SetUpdate(true).SetEase(curve).OnComplete(() => {
            tr.gameObject.SetActive(false);
        });
    }

    public void OnPointerDown(PointerEventData eventData) {
        // The raycast hit is the child under the pointer, so its parent is taken as the pressed
        // choice; a hit whose parent is the window itself is ignored.
        GameObject go = eventData.pointerPressRaycast.gameObject.transform.parent.gameObject;
        if (go == null || go == this.gameObject) return;
        if (readyCount < targetCount) return;
        // Resetting readyCount blocks further presses until the next SetContent animation
        // completes.
        readyCount = 0;

        int index = 0;
        // Any pressed object that is neither Choice1 nor Choice2 maps to index 0.
        index = (go == Choice1) ? 1 : index;
        index = (go == Choice2) ? 2 : index;
        showMode.GetChoice(index);
        UnDisplayChoice(Choice0.transform, Choice0Text, Choice0Image);
        UnDisplayChoice(Choice1.transform, Choice1Text, Choice1Image);
        // Choice2 is faded only when shown, since the two-choice layout leaves it inactive.
        if (Choice2.gameObject.activeInHierarchy) { 
            UnDisplayChoice(Choice2.transform, Choice2Text, Choice2Image);
        }
        Mask.SetActive(false);
    }
}
