/*
 * Opens a settings panel from the exit button or the Esc key, pausing game time and sound while it
 * is open, and animates this control bar in and out. The panel is created once from the prefab
 * under the same parent and reused afterwards. While it is open, the Esc action stays removed so
 * the key cannot reopen it. The CloseSettingPanel message puts the action back and resumes time
 * and audio. The show and hide handlers fade and scale the bar with unscaled-time tweens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ControlButton : MonoBehaviour, IMsgReceiver {

    Button exit;

    public GameObject prefab;

    GameObject SettingButton;

    Image image;

    Color transpar = new Color(1, 1, 1, 0);

    void Start() {
        exit = transform.Find("ExitButton").GetComponent<Button>();
        exit.onClick.AddListener(OnSettingClick);
        InputManager.Instance.AddNormalAction(InputType.EscUp, OnSettingClick);
        RegisterMsg();
    }

    void OnDestroy() {
        InputManager.Instance.RemoveNormalAction(InputType.EscUp, OnSettingClick);
        UnRegisterMsg();
    }

    public void SetActive(bool b) {
        gameObject.SetActive(b);
    }

    void OnSettingClick() {
        // Removed first so that Esc does nothing more until the CloseSettingPanel message restores
        // it.
        InputManager.Instance.RemoveNormalAction(InputType.EscUp, OnSettingClick);
        if (SettingButton == null) {
            SettingButton = Instantiate(prefab, transform.parent);
            SettingButton.transform.localPosition = Vector3.zero;
            SettingButton.transform.localScale = Vector3.one;
            SettingButton.transform.localRotation = Quaternion.identity;
        }
        AudioController.Instance.SoundAllPause();
        // The pause is keyed by this object's instance id, and the matching resume in
        // OnCloseSettingPanel uses the same id.
        TimeScaler.Instance.PauseGame(GetInstanceID(), false);
        SettingButton.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, transform, false, true, 0, true, 1);
    }

    void OnCloseSettingPanel(params object[] paramList) {
        InputManager.Instance.AddNormalAction(InputType.EscUp, OnSettingClick);
        TimeScaler.Instance.ResumeGame(GetInstanceID(), false);
        AudioController.Instance.SoundAllResume();
    }

    void OnDisplayUI(params object[] paramList) {
        float time = 0.5f;
        if (image == null) {
            image = transform.GetChild(0).GetComponent<Image>();
        }
        if (DOTween.IsTweening(image)) {
            image.DOKill();
        }
        image.DOFade(1, time).SetUpdate(true);
        if (DOTween.IsTweening(transform)) {
            // Completing rather than killing an earlier scale tween runs its OnComplete. The
            // SetActive(true) below comes after it, so a finishing hide cannot leave the bar
            // inactive.
            transform.DOComplete();
        }
        transform.DOScale(1, time).SetUpdate(true);
        transform.gameObject.SetActive(true);
        AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, transform, false, true, 0, false, 1);
    }

    void OnHideUI(params object[] paramList) {
        if (image == null) {
            image = transform.GetChild(0).GetComponent<Image>();
        }
        // An optional first parameter of true hides at once, setting the hidden end state
        // (transparent, scale 1.2) directly without tweens or sound.
        if (paramList.Length > 0) {
            bool immediate = (bool)paramList[0];
            if (immediate == true) {              
                image.color = transpar; 
                transform.localScale = Vector3.one * 1.2f;
                gameObject.SetActive(false);
                return;
            }
        }
        float time = 0.5f;
        image.DOFade(0, time).SetUpdate(true);
        // Deactivates only after the scale tween ends, so the fade and shrink stay visible; a
        // later display completes this tween first.
        transform.DOScale(1.2f, time).SetUpdate(true).OnComplete(() => {
            transform.gameObject.SetActive(false);
        });
        AudioController.Instance.SoundPlay(AudioName.UI_Common_ChildWindowOpen, transform, false, true, 0, false, 1);
    }

    void RegisterMsg() {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.CloseSettingPanel, new QMsgDispatcher.VoidDelegate.WithParams(OnCloseSettingPanel));
    }

    void UnRegisterMsg() {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.CloseSettingPanel);
    }
}
