/*
 * Drives a dialogue box. SetContent shows the portrait and name plate for one speaker, then types
 * the line out with a DOTween text tween while a sound plays. DoComplete lets a tap finish the
 * typing at once and show the continue arrows. The typing tween and the looping arrow tween run on
 * unscaled time, so dialogue keeps working while the game's time scale is zero. Awake shrinks and
 * moves the layout once for narrow screens, and taps on the window are passed to InputManager
 * rather than handled here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TalkWindow : MonoBehaviour, IPointerDownHandler, IMsgSender
{
    /// <summary>
    /// Portraits, one per speaker; each SetContent case turns on one of them at most and turns the
    /// others off.
    /// </summary>
    public Transform RoleQian;
    public Transform RoleSam;
    public Transform RoleSamNoWeapon;
    public Transform RoleKing;
    public Transform RoleWerewolf;
    public Transform RoleDracula;
    public Transform RoleSomeBodyA;
    public Transform RoleQianSad;
    public RectTransform NameATr;
    public RectTransform NameBTr;
    public Text NameA;
    public Text NameB;
    public Text ContentText;
    public GameObject Arrows;
    /// <summary>
    /// Distance in local units the continue arrows rise above their rest position before yoyoing
    /// back.
    /// </summary>
    public float arrowsMoveY = 15;

    public AnimationCurve contentCurve;
    /// <summary>
    /// Characters per second, used to work out how long the typing tween lasts.
    /// </summary>
    public int contentDisplaySpeed = 22;
    /// <summary>
    /// Seconds to wait before the first character appears.
    /// </summary>
    public float displayDelay = 0.1f;
    
    /// <summary>
    /// The most recent typing tween, which DoComplete finishes.
    /// </summary>
    private Tweener tween;
    /// <summary>
    /// Arrow bobbing tween, built on the first SetContent call and kept for later lines.
    /// </summary>
    private Tweener tweenArrows;

    private void Awake()
    {
        CheckResolution();
    }

    /// <summary>
    /// A roleName that matches no case leaves the visible portraits and name plates as they were,
    /// but the text is still replaced. The optional action is invoked with a null argument once the
    /// text is fully shown, whether typing ends on its own, through DoComplete, or because the next
    /// SetContent completes it.
    /// </summary>
    public void SetContent(string roleName, string content, ActionUI action = null)
    {
        // Built lazily on first use. The arrows move up by arrowsMoveY over 0.5 s and back,
        // looping forever (-1). Auto-kill is off so the tween survives for later lines.
        if (tweenArrows == null)
        {
            float posY = Arrows.transform.localPosition.y;
            posY += arrowsMoveY;
            tweenArrows = Arrows.transform.DOLocalMoveY(posY, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).SetUpdate(true);

            // Only the Sam portraits use the right-hand plate NameB, so its label is set once here
            // rather than in each case.
            LTLocalization.GetText(NameB, "Sam");
        }
        // Arrows stay hidden while a line is typing.
        SetArrows(false);

        switch (roleName)
        {
            // Each case turns every other portrait off and its own on. Right-side speakers use
            // NameB; left-side speakers use NameA, whose text is reloaded for each speaker.
            case "Sam":
                RoleQian.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                NameA.gameObject.SetActive(false);
                NameATr.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                RoleSam.gameObject.SetActive(true);
                NameB.gameObject.SetActive(true);
                NameBTr.gameObject.SetActive(true);
                break;
            case "SamNoWeapon":
                RoleSam.gameObject.SetActive(false);
                RoleQian.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                NameA.gameObject.SetActive(false);
                NameATr.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(true);
                NameB.gameObject.SetActive(true);
                NameBTr.gameObject.SetActive(true);
                break;
            case "Qian":
                RoleSam.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleQian.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Qian");
                break;
            case "QianSad":
                RoleSam.gameObject.SetActive(false);
                RoleQian.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleQianSad.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Qian");
                break;
            case "King":
                RoleQian.gameObject.SetActive(false);
                RoleSam.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleKing.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Enemy_King");
                break;
            case "Red":
                RoleQian.gameObject.SetActive(false);
                RoleSam.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleSomeBodyA.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Enemy_Red");
                break;
            case "Werewolf":
                RoleQian.gameObject.SetActive(false);
                RoleSam.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleWerewolf.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Enemy_Werewolf");
                break;
            case "Dracula":
                RoleQian.gameObject.SetActive(false);
                RoleSam.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(true);
                NameATr.gameObject.SetActive(true);
                RoleDracula.gameObject.SetActive(true);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                LTLocalization.GetText(NameA, "Enemy_Dracula");
                break;
            // Hides every portrait and both name plates, for narration with no visible speaker.
            case "Not":
                RoleQian.gameObject.SetActive(false);
                RoleSam.gameObject.SetActive(false);
                RoleWerewolf.gameObject.SetActive(false);
                RoleDracula.gameObject.SetActive(false);
                RoleKing.gameObject.SetActive(false);
                RoleSomeBodyA.gameObject.SetActive(false);
                RoleQianSad.gameObject.SetActive(false);
                RoleSamNoWeapon.gameObject.SetActive(false);

                NameA.gameObject.SetActive(false);
                NameATr.gameObject.SetActive(false);
                NameB.gameObject.SetActive(false);
                NameBTr.gameObject.SetActive(false);
                break;
        }

        // Integer division: 50 characters at the default 22 per second gives 2 seconds. Anything
        // shorter than 22 characters gives 0, so it appears all at once after the delay.
        var lastTime = content.Length / contentDisplaySpeed;

        // Finishing a line that is still typing runs its OnComplete first, so the previous line's
        // action fires and its sound stops before the new sound starts. In the other order, that
        // stop would silence the new line's sound.
        if (DOTween.IsTweening(ContentText))
        {
            ContentText.DOComplete();
        }
        // Sets the box to an empty string so the new line types into empty text.
        LTLocalization.SetText(ContentText, string.Empty);
        AudioController.Instance.SoundPlay(AudioName.TalkWindow_ContentCreating, transform);
        // The curve shapes the typing pace within the total duration. SetUpdate(true) keeps the
        // tween running when the time scale is zero.
        tween = ContentText.DOText(content, lastTime).SetEase(contentCurve).SetDelay(displayDelay).SetUpdate(true).OnComplete(() => 
        {
            if (action != null)
            {
                action(null);
            }
            AudioController.Instance.SoundStop(AudioName.TalkWindow_ContentCreating, transform);
        });
    }

    /// <summary>
    /// Skips the rest of the current line: the arrows appear, and Complete jumps the text to its
    /// end and runs the OnComplete callback, which invokes the line's action and stops the sound.
    /// Does nothing before the first SetContent call.
    /// </summary>
    public void DoComplete()
    {
        if (tween != null)
        {
            SetArrows(true);
            tween.Complete();
        }
    }

    public void SetArrows(bool ac)
    {
        Arrows.gameObject.SetActive(ac);
    }

    /// <summary>
    /// Records this window and the event as the current selection in InputManager.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }

    /// <summary>
    /// Runs once from Awake, so a later change of resolution does not re-run it.
    /// </summary>
    private void CheckResolution()
    {
        float w = Screen.width;
        float h = Screen.height;
        float percent = w / h;
        // Width over height: 1024x768 gives about 1.33 and takes this branch, while 1920x1080
        // gives about 1.78 and keeps the default layout.
        if (percent <= 1.4f)//Resolution
        {
            Vector3 roleScale = new Vector3(0.7f, 0.7f, 1);
            // The negative x keeps Sam mirrored while scaling to 70%.
            RoleSam.localScale = new Vector3(-0.7f, 0.7f, 1);
            RoleQian.localScale = roleScale;
            RoleDracula.localScale = roleScale;
            RoleSomeBodyA.localScale = roleScale;
            RoleQianSad.localScale = roleScale;
            RoleKing.localScale = roleScale;
            RoleWerewolf.localScale = roleScale;
            // Multiplies rather than assigns, so this portrait keeps whatever sign and size it had
            // in the scene, scaled by 70%.
            RoleSamNoWeapon.localScale = Vector3.Scale(RoleSamNoWeapon.localScale, roleScale);
            // Fixed positions for the narrow layout: the name texts and plates move to the sides,
            // and the text box is resized and moved down.
            NameA.rectTransform.anchoredPosition = new Vector3(490, 326);
            NameB.rectTransform.anchoredPosition = new Vector3(-480, 326);
            NameATr.anchoredPosition = new Vector3(490, 330);
            NameBTr.anchoredPosition = new Vector3(-480, 330);
            ContentText.rectTransform.sizeDelta = new Vector2(-670, 232);
            ContentText.rectTransform.localPosition = new Vector3(5, -412, 0);
        }
    }
}
