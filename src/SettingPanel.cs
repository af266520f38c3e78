/*
 * Drives an in-game settings panel. Init reads the stored preferences from XmlOperation to set the
 * toggle images and the control-type slider, localizes the labels and wires every button. Init
 * must run before Open, because Open restores the mask alpha that Init captured. Each toggle
 * handler flips one preference and updates its image and the live audio, camera or vibration. The
 * sound, music, camera and control-type handlers then write the settings file. Open puts the panel
 * on top and hooks Esc to the same close callback the close button uses.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class SettingPanel : MonoBehaviour,IMsgSender {

    public  Animator animator;
    public Image mask;
    public Text TitleText;
    public Text RestartText;
    public Text ExitTest;

    public Image SoundDisplayImage;
    public Button SoundButton;

    public Image MusicDisplayImage;
    public Button MusicButton;

    public Image ShakeDisplayImage;
    public Button ShakeButton;

    public Image CameraDisplayImage;
    public Button CameraButton;

    public Button CTBtn;

    public Button closeButton;
    public Button restartButton;
    public Button exitButton;
    public Button cheatButton;

    public Text CTypeTitleText;
    public Text CTypeDragText;
    public Text CTypeClickText;

    public Transform CTypeSelectTr;
    public Transform CTypeShadowTr;
    public Transform window;

    private UnityAction OnSettingBtnCloseAc;

    private float oriAlpha;
    private UnityAction closeAction;
    private int cheat;

    /// <summary>
    /// Local x positions of the control-type slider knob: SelectL marks Drag and SelectR marks
    /// Click, as applied by Init and SetCTType.
    /// </summary>
    private int SelectL = -43;
    private int SelectR = 309;
    /// <summary>
    /// Number of cheatButton clicks that fires the listener added in Init; cheat counts those
    /// clicks up from zero.
    /// </summary>
    private int cheatCount = 10;

    public void Init(UnityAction OnCloseBtnClick,
        UnityAction OnExitBtnClick,
        UnityAction OnRestartBtnClick,
        UnityAction OnSettingBtnClose)
    {
        // Captures the mask's alpha as laid out in the scene so Open can restore it later.
        Color color = mask.color;
        oriAlpha = color.a;

        LTLocalization.GetText(TitleText, "Game_SettingTitle");
        LTLocalization.GetText(RestartText, "Game_SettingRestartButton");
        LTLocalization.GetText(ExitTest, "Game_SettingExitButton");

        LTLocalization.GetText(CTypeTitleText, "Common_CTypeTitle");
        LTLocalization.GetText(CTypeDragText, "Common_CTypeDrag"); 
        LTLocalization.GetText(CTypeClickText, "Common_CTypeClick");

        //按钮是否选择
        if (XmlOperation.IsUnShake())
        {
            // Init only ever disables these images, so the scene layout stands for every option
            // being on and a hidden image marks an option as off.
            ShakeDisplayImage.enabled = false;
        }

        if (XmlOperation.IsUnVoise())
        {
            SoundDisplayImage.enabled = false;
        }

        if (XmlOperation.IsUnMusic())
        {
            MusicDisplayImage.enabled = false;
        }
        

        // Only CameraType.Not hides the camera image; any other stored type leaves it shown as on.
        if (XmlOperation.GetCameraType() == CameraType.Not)
        {
            CameraDisplayImage.enabled = false;
        }

        // The scene layout stands for Drag; for Click the shadow is mirrored by negating its x
        // position and x Euler angle, and the knob moves to SelectR, the same change SetCTType
        // makes when switching to Click.
        if (XmlOperation.GetControlType() == ControlType.Click)
        {
            Vector3 tr = CTypeShadowTr.localPosition;
            tr.x *= -1;
            CTypeShadowTr.localPosition = tr;

            tr = CTypeShadowTr.localRotation.eulerAngles;
            tr.x *= -1;
            CTypeShadowTr.localRotation = Quaternion.Euler(tr);

            tr = CTypeSelectTr.localPosition;
            tr.x = SelectR;
            CTypeSelectTr.localPosition = tr;
        }
        else
        {

        }

        //绑定相关事件
        CTBtn.onClick.AddListener(SetCTType);
        // Each toggle reads the current stored value when clicked, so no copy of the settings is
        // cached in this class.
        SoundButton.onClick.AddListener(SetSound);
        MusicButton.onClick.AddListener(SetMusic);
        ShakeButton.onClick.AddListener(SetShake);
        CameraButton.onClick.AddListener(SetCamera);

        OnSettingBtnCloseAc = OnSettingBtnClose;
        // Kept so the Esc handler in Open can call the same callback as the close button.
        closeAction = OnCloseBtnClick;
        closeButton.onClick.AddListener(OnCloseBtnClick);
        restartButton.onClick.AddListener(OnRestartBtnClick);
        exitButton.onClick.AddListener(OnExitBtnClick);
        // cheatButton is optional; when present, the cheatCount-th click and any later one resumes
        // the game for this panel's instance ID, calls LevelManager.SummarizeAction(3) and hides
        // the panel.
        if (cheatButton != null)
        {
            cheatButton.onClick.AddListener(()=> {
                cheat += 1;
                if (cheat >= cheatCount)
                {
                    TimeScaler.Instance.ResumeGame(GetInstanceID());
                    LevelManager.instance.SummarizeAction(3);
                    gameObject.SetActive(false);
                }
            });
        }
    }

    public void Open()
    {
        // Moves the panel to the end of its parent's children so it renders above sibling UI.
        transform.SetAsLastSibling();
        Color color = mask.color;
        color.a = oriAlpha;
        mask.color = color;

        // Each Open adds one Esc-up listener; OnCloseClick removes it when Esc closes the panel.
        InputManager.Instance.AddNormalAction(InputType.EscUp, OnCloseClick);
    }

    private void OnCloseClick()
    {
        // Esc is ignored while any DOTween tween targets the mask, and the listener then stays
        // registered for the next press.
        if (DOTween.IsTweening(mask))
            return;

        // The listener is removed before closeAction runs, so a later Open adds exactly one again.
        InputManager.Instance.RemoveNormalAction(InputType.EscUp, OnCloseClick);
        closeAction();
    }


    //操作方式  
    private void SetCTType()
    {
        // ctType is the value before the switch; the shadow flip below is unconditional because
        // mirroring twice restores the Drag layout.
        ControlType ctType = XmlOperation.GetControlType();
        //操作返回
        Vector3 tr = CTypeShadowTr.localPosition;
        tr.x *= -1;
        CTypeShadowTr.localPosition = tr;

        tr = CTypeShadowTr.localRotation.eulerAngles;
        tr.x *= -1;
        CTypeShadowTr.localRotation = Quaternion.Euler(tr);

        //滑块返回
        if (ctType == ControlType.Drag)
        {
            // Drag becomes Click with the knob at SelectR (309); any other stored type becomes
            // Drag with the knob at SelectL (-43).
            XmlOperation.SetControlType(ControlType.Click);
            tr = CTypeSelectTr.localPosition;
            tr.x = SelectR;
            CTypeSelectTr.localPosition = tr;
        }
        else
        {
            XmlOperation.SetControlType(ControlType.Drag);
            tr =  CTypeSelectTr.localPosition;
            tr.x = SelectL;
            CTypeSelectTr.localPosition = tr;
        }

        XmlOperation.WriteSettingXML();
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false);
    }

    //声音按钮
    private void SetSound()
    {
        //是否关闭
        bool isUnSound = false;
        // isUnSound true means sound is now off; negating the stored off-flag makes each click
        // toggle it.
        isUnSound = !XmlOperation.IsUnVoise();

        XmlOperation.SetUnVoise(isUnSound);

        XmlOperation.WriteSettingXML();

        if (isUnSound)
        {
            SoundDisplayImage.enabled = false;

            // Turning sound off also stops every playing sound effect; turning it back on starts
            // nothing.
            AudioController.Instance.SoundAllStop();
        }
        else
        {
            SoundDisplayImage.enabled = true;
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false);
    }

    //音乐按钮
    private void SetMusic()
    {
        bool isUnMusic = false;
        // Same inverted flag as SetSound; here background music is stopped or restarted to match.
        isUnMusic = !XmlOperation.IsUnMusic();

        XmlOperation.SetUnMusic(isUnMusic);
        XmlOperation.WriteSettingXML();

        if (isUnMusic)
        {
            MusicDisplayImage.enabled = false;
            AudioController.Instance.BGMStop();
        }
        else
        {
            MusicDisplayImage.enabled = true;
            AudioController.Instance.BGMPlay();
        }

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false);
    }

    //震动按钮
    private void SetShake()
    {
        bool isUnShake = false;
        isUnShake = !XmlOperation.IsUnShake();

        XmlOperation.SetUnShake(isUnShake);

        if (isUnShake)
        {
            ShakeDisplayImage.enabled = false;
        }
        else
        {
            ShakeDisplayImage.enabled = true;
            // A half-second vibration happens only when vibration is switched back on.
            SDKInterface.Instance().Vibrate(0.5f);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false);
    }

    //摄像机偏移
    private void SetCamera() { 

        // Requires a CameraDeltaMove on the main camera; the new type is applied to it at once and
        // then stored.
        CameraDeltaMove dm = Camera.main.GetComponent<CameraDeltaMove>();
        var ctType = XmlOperation.GetCameraType();
        // Auto switches to Not; every other type, Not included, switches to Auto.
        if (ctType == CameraType.Auto)
        {
            ctType = CameraType.Not;  
            CameraDisplayImage.enabled = false;
            dm.CameraType = ctType;
        }
        else {
            ctType = CameraType.Auto;
            CameraDisplayImage.enabled = true;
            dm.CameraType = ctType;
        }
        XmlOperation.SetCameralType(ctType);

        XmlOperation.WriteSettingXML();

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false);
    }
}
