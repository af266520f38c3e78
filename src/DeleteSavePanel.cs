/*
 * Shows a confirmation dialog for deleting a save, scaling its window in each time it is enabled.
 * Set stores the action to run on confirm and shows the save name. The first enable, while tween
 * is still null, wires the buttons and builds the tween, so that work happens once. Both buttons
 * play a sound, hide the panel and then run the close callback; the green one runs the confirm
 * action first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DeleteSavePanel:MonoBehaviour
{
    public Transform window;
    /// <summary>
    /// Scale the window is reset to on every enable before the tween grows it to 1.
    /// </summary>
    public Vector3 oriScale = new Vector3(0.3f, 0.3f, 0.3f);
    public AnimationCurve curve;
    public Text ContentText;
    public Text SaveNameText;
    public Text YesButtonText;
    public Text NoButtonText;
    public Button greenButton;
    public Button redButton;
    public float animaTime = 0.5f;
    private Action OnCloseAction;
    private Action yesButtonAction;
    private Tweener tween;


    public void Set(Action yesAction,string saveName)
    {
        yesButtonAction=yesAction;
        LTLocalization.SetText(SaveNameText, saveName);
    }

    public void SetOnClose(Action closeAction)
    {
        // Keeps the first non-null callback; later calls are ignored once one is stored.
        if (OnCloseAction == null)
            OnCloseAction = closeAction;
    }

    /// <summary>
    /// Reached only from OnEnable while tween is null, so listeners are added once and do not stack
    /// on later enables.
    /// </summary>
    void Init()
    {
        LTLocalization.GetText(ContentText, "Main_DeletePanelContent");
        LTLocalization.GetText(YesButtonText, "Common_Yes");
        LTLocalization.GetText(NoButtonText, "Common_No");

        redButton.onClick.AddListener(delegate 
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0f, false, 1f);
            gameObject.SetActive(false);
            if (OnCloseAction != null)
                OnCloseAction();
        });

        greenButton.onClick.AddListener(delegate
        {
            if (yesButtonAction != null)
                yesButtonAction();
           AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0f, false, 1f);
            gameObject.SetActive(false);
            if (OnCloseAction != null)
                OnCloseAction();
        });
    }

    void OnEnable()
    {
        if (tween == null)
        {
            Init();
            // SetAutoKill(false) keeps the tween alive so it can be restarted on later enables;
            // SetUpdate(true) runs it on unscaled time.
            tween = window.DOScale(1, animaTime).SetEase(curve).SetAutoKill(false).SetUpdate(true).Pause();
        }
        // Snapping back first makes every opening start from oriScale rather than the scale left
        // by the last run.
        window.localScale = oriScale;
        tween.Restart(true);
        AudioController.Instance.SoundPlay(AudioName.BuildLearnWindow_Display0, transform, false, true, 0f, false, 1f);
    }
}
