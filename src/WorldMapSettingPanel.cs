using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;


//command world map's settting panel's functions and effects
public class WorldMapSettingPanel : MonoBehaviour, IMsgSender, IMsgReceiver
{
    /// <summary>
    /// Comments for this panel assume the prefab starts in the Drag layout. Init mirrors it to
    /// Click only when that is the saved type.
    /// </summary>
    public Animator animator;                           //turn on this panel's animator
    public Image mask;                                  //main panel's mask

    public Image SoundDisplayImage;                     //sound's state tip image
    public Button SoundButton;                          //control sound
    public Image MusicDisplayImage;                     //music's state tip image
    public Button MusicButton;                          //control music
    public Image ShakeDisplayImage;                     //shake state's state tip image
    public Button ShakeButton;                          //control mobile phone shake
    public Button closeButton;                          //close this panel
    public Button languageButton;                       //change language
    public Button mailButton;                           //connect devs
    public Button cloudButton;

    public Button CTBtn;                                //control type button
    public Text CTypeTitleText;                         //control type button's title
    public Text CTypeDragText;                          //control type button's name of drag mode
    public Text CTypeClickText;                         //control type button's name of click mode
    public Transform CTypeSelectTr;                     //control type button's select cube position
    public Transform CTypeShadowTr;                     //control type button's cube position

    public GameObject TipsGo;
    public CanvasGroup TipsCG;
    public Text TipsContent;

    /// <summary>
    /// Set only when closing starts and reset in OpenWindow. While set, the mail, language, cloud
    /// and close buttons do nothing.
    /// </summary>
    private bool pressed = false;

    /// <summary>
    /// Local x of the select cube: SelectL is the Drag position, SelectR the Click position.
    /// </summary>
    private int SelectL = -43;                          //select cube left position
    private int SelectR = 309;                          //select cube right position

    public GameObject languagePrefab;                   //language panel's prefab
    public GameObject writerPanelPrefab;                //connent dev's prefab
    public GameObject cloudPanelPrefab;

    private Transform window;                           //main panel's transform
    private Transform childWindow;                      //screen aspect ratio for main panel's transform
    private LanguagePanel languagePanel;                //instance of  language panel
    private MailWriterPanel writerPanel;                //instance of  connect dev's panel
    private CloudOperationPanel cloudPanel;             //instance of cloud panel

    private float oriAlpha;                             //recorde mask image's origin alpha

    /// <summary>
    /// Scaling runs once per instance, so later screen size changes are not applied again.
    /// </summary>
    private void Awake()
    {
        //check this panel's width
        CheckResolution();
    }

    //turn on main panel
    public void OpenWindow()
    {
        // window is null only on the first open. Init adds button listeners, so a second call
        // would register each one twice and a toggle like SetSound would flip twice per click.
        if (window == null)
        {
            Init();
            window = transform;
        }

        //reset button bool data
        pressed = false;
        //turn on main panel
        gameObject.SetActive(true);
        // Draws the panel above its siblings.
        transform.SetAsLastSibling();
        //fade mask to its origin alpha
        mask.DOFade(oriAlpha, MonitorData.Instance.UIChangeDuration / 2);
        //set tips with opacity 0
        TipsCG.alpha = 0;
    }

    private void Init()
    {
        //recorde mask image's origin alpha
        Color oriColor = mask.color;
        // Must be read before any fade. After YieldLeave the mask alpha is 0, so reading it later
        // would record 0.
        oriAlpha = oriColor.a;

        //load control type button item's word
        LTLocalization.GetText(CTypeTitleText, "Common_CTypeTitle");
        LTLocalization.GetText(CTypeDragText, "Common_CTypeDrag");
        LTLocalization.GetText(CTypeClickText, "Common_CTypeClick");

        //read shake state from setting xml file and set shake suatus image state
        if (XmlOperation.IsUnShake()) { ShakeDisplayImage.enabled = false; }
        //read sound state from setting xml file and set sound suatus image state
        if (XmlOperation.IsUnVoise()) { SoundDisplayImage.enabled = false; }
        //read music state from setting xml file and set music suatus image state
        if (XmlOperation.IsUnMusic()) { MusicDisplayImage.enabled = false; }

        //read control type state from setting file and set control type button's state
        if (XmlOperation.GetControlType() == ControlType.Click)
        {
            //change direction
            Vector3 pos = CTypeShadowTr.localPosition;
            // Mirrors the shadow in both position x and Euler x, the same flip SetCT applies.
            pos.x *= -1;
            CTypeShadowTr.localPosition = pos;
            pos = CTypeShadowTr.localRotation.eulerAngles;
            pos.x *= -1;
            CTypeShadowTr.localRotation = Quaternion.Euler(pos);
            //change image position
            pos = CTypeSelectTr.localPosition;
            pos.x = SelectR;
            CTypeSelectTr.localPosition = pos;
        }

        //turn on button events
        SoundButton.onClick.AddListener(SetSound);
        MusicButton.onClick.AddListener(SetMusic);
        ShakeButton.onClick.AddListener(SetShake);
        CTBtn.onClick.AddListener(SetCT);
        closeButton.onClick.AddListener(OnCloseBtnClick);
        languageButton.onClick.AddListener(OnLanguageBtnClick);
        mailButton.onClick.AddListener(OnMailBtnClick);
        cloudButton.onClick.AddListener(OnCloudBtnClick);
    }

    //open mail to devs
    private void OnMailBtnClick()
    {
        //reject
        if (pressed)
        {
            // Ignored once the panel is closing.
            return;
        }
        //judge platform, if is ios
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //send mail through sdk
            SDKInterface.Instance().SendEmailToUs(GetInstanceID(), null);
        }
        else if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YieldWriterPanel());
        }
    }

    //open connent dev panel
    private IEnumerator YieldWriterPanel()
    {
        //play animator
        animator.SetTrigger("Back");
        // The 0.5 s wait lets the "Back" animation play before the child panel appears.
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        //wait a second
        yield return Yielders.GetWaitForSeconds(0.50f);

        //initi connect panel
        if (writerPanel == null)
        {
            // Created once and reused. It is parented to this panel, so deactivating this panel
            // hides it too.
            writerPanel = Instantiate(writerPanelPrefab, transform, false).GetComponent<MailWriterPanel>();
            writerPanel.SetCloseAction(OnChildPanelClose);
        }
        //open connect dev panel
        writerPanel.gameObject.SetActive(true);
        writerPanel.Open();
    }

    //open language panel
    private void OnLanguageBtnClick()
    {
        //reject
        if (pressed)
        {
            return;
        }
        StartCoroutine(YieldLanauage());
    }

    //open switch language panel
    private IEnumerator YieldLanauage()
    {
        //play animator
        animator.SetTrigger("Back");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        //wait a second
        yield return Yielders.GetWaitForSeconds(0.50f);

        //initi language panel
        if (languagePanel == null)
        {
            languagePanel = Instantiate(languagePrefab, transform, false).GetComponent<LanguagePanel>();
            languagePanel.SetCloseAction(OnChildPanelClose);
        }
        //open switch language panel
        languagePanel.gameObject.SetActive(true);
        languagePanel.Open();
    }

    /// <summary>
    /// Called by any child panel on close to play "Enter", which reverses the "Back" played on
    /// opening it.
    /// </summary>
    private void OnChildPanelClose()
    {
        animator.SetTrigger("Enter");
    }

    //switch control type
    private void SetCT()
    {
        //change direction
        Vector3 pos = CTypeShadowTr.localPosition;
        // Mirroring is its own inverse, so the same flip toggles in both directions. Euler x 20
        // becomes -20, read back as 340, and -340 is the same angle as 20.
        pos.x *= -1;
        CTypeShadowTr.localPosition = pos;

        pos = CTypeShadowTr.localRotation.eulerAngles;
        pos.x *= -1;
        CTypeShadowTr.localRotation = Quaternion.Euler(pos);

        //change select cube position and write control type data
        if (XmlOperation.GetControlType() == ControlType.Click)
        {
            pos = CTypeSelectTr.localPosition;
            pos.x = SelectL;
            CTypeSelectTr.localPosition = pos;

            XmlOperation.SetControlType(ControlType.Drag);
        }
        else
        {
            pos = CTypeSelectTr.localPosition;
            pos.x = SelectR;
            CTypeSelectTr.localPosition = pos;

            XmlOperation.SetControlType(ControlType.Click);
        }

        //write data is game data xml
        XmlOperation.WriteSettingXML();
    }

    //connect cloudpanel
    private void OnCloudBtnClick()
    {
        //reject
        if (pressed)
        {
            return;
        }

        // Only iOS and the editors open the cloud panel. The sound below plays on every platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            StartCoroutine(YieldCloudPanel());
        }

        AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
    }

    //open cloud panel
    private IEnumerator YieldCloudPanel()
    {
        //play animator
        animator.SetTrigger("Back");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
        //wait a second
        yield return Yielders.GetWaitForSeconds(0.50f);

        //initi cloud panel
        if (cloudPanel == null)
        {
            cloudPanel = Instantiate(cloudPanelPrefab, transform, false).GetComponent<CloudOperationPanel>();
            cloudPanel.SetCloseAction(OnChildPanelClose);
        }
        //open cloud panel
        cloudPanel.gameObject.SetActive(true);
        cloudPanel.Open();
    }

    //close main panel
    private void OnCloseBtnClick()
    {
        //reject
        if (pressed)
        {
            return;
        }

        //change bool data
        pressed = true;

        //turn off main panel
        StartCoroutine(YieldLeave());
    }

    //turn off this panel
    private IEnumerator YieldLeave()
    {
        //play animator
        animator.SetTrigger("Back");
        //set opacity
        mask.DOFade(0, 0.5f); 
        //wait a second
        yield return Yielders.GetWaitForSeconds(0.50f);
        //turn off main panel
        gameObject.SetActive(false);

        //back to world map
        WorldMap.instance.BackToWorldMap();
    }

    //press esc to call OnCloseBtnClick
    private void Update()
    {
        // Escape goes through the same pressed guard as the close button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseBtnClick();
        }
    }

    //set sound's state tip image and state xml
    private void SetSound()
    {
        //get sound state from setting xml data 
        bool allow = !XmlOperation.IsUnVoise();
        //set sound state data
        XmlOperation.SetUnVoise(allow);
        //write sound state into setting xml file
        XmlOperation.WriteSettingXML();

        if (allow)
        {
            SoundDisplayImage.enabled = false;
            //sound all stop
            AudioController.Instance.SoundAllStop();
        }
        else
        {
            SoundDisplayImage.enabled = true;
        }
        // Played after SoundAllStop so that call does not cut it off.
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
    }

    //set music's state tip image and state xml
    private void SetMusic()
    {
        //get music state from setting xml data 
        bool allow = !XmlOperation.IsUnMusic();
        //set music state data
        XmlOperation.SetUnMusic(allow);
        //write music state into setting xml file
        XmlOperation.WriteSettingXML();

        if (allow)
        {
            MusicDisplayImage.enabled = false;
            //turn off BGM
            AudioController.Instance.BGMStop(false);
        }
        else
        {
            MusicDisplayImage.enabled = true;
            //turn on BGM
            AudioController.Instance.BGMPlay();
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
    }

    //set shake's state tip image and state xml
    private void SetShake()
    {
        //get shake state from setting xml data 
        bool allow = !XmlOperation.IsUnShake();
        //set shake state data
        XmlOperation.SetUnShake(allow);
        //write shake state into setting xml file
        XmlOperation.WriteSettingXML();

        if (allow)
        {
            ShakeDisplayImage.enabled = false;
        }
        else
        {
            ShakeDisplayImage.enabled = true;
            //mobile phone vibraters
            SDKInterface.Instance().Vibrate(0.5f);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, true);
    }

    //check this panel's width against the screen aspect ratio
    private void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;

        // Requires a child named "Window", or the scale assignments below throw.
        childWindow = transform.Find("Window");
        // Scale by aspect ratio. For example, 1280x960 (1.33) gives 0.62, 1920x1080 (1.78) gives
        // 0.82 and 2160x1080 (2.0) gives 0.93. Ratios above 2 keep the prefab scale, and portrait
        // ratios fall in the first band.
        if (width / height <= 1.4f)
        {
            Vector3 scale = new Vector3(0.62f, 0.62f, 1);
            childWindow.localScale = scale;
        }
        else if (width / height <= 1.78f)
        {
            Vector3 scale = new Vector3(0.82f, 0.82f, 1);
            childWindow.localScale = scale;
        }
        else if (width / height <= 2f)
        {
            Vector3 scale = new Vector3(0.93f, 0.93f, 1);
            childWindow.localScale = scale;
        }
    }
}
