/*
 * Lets the player choose a language from buttons under Window/Buttonss and applies it on OK. Open
 * runs Init once, which highlights the current language and wires every language button plus OK
 * and Cancel. A language click moves the highlight sprite and text colour and records the pending
 * choice. OK with a changed choice saves it, rereads the JSON data and reloads through
 * LoadingScene; OK with no change, and Cancel, play the Back animation and close after half a
 * second. Awake scales the window to the screen's aspect ratio.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LanguagePanel:MonoBehaviour
{
    public Animator animator;
    public Image mask;
    public Transform window;
    public Vector3 oriScale = new Vector3(0.3f, 0.3f, 0.3f);
    public AnimationCurve curve;
    public Text TitleText;
    public Text ApplyText;
    public Text CannelText;
    public Button greenButton;
    public Button redButton;
    public float animaTime = 0.5f;
    public Sprite selectLanguageSprite;
    public Sprite normalSprite;
    public Color SelectedColor;
    public Color UnSelectedColor;

    /// <summary>
    /// Image and label of the highlighted entry; both are swapped on each new selection.
    /// </summary>
    private Image currSelectImage;
    private Text currSelectText;
    /// <summary>
    /// Pending choice; differs from the active language until OK applies it.
    /// </summary>
    private SystemLanguage currLanguage;
    private Action OnCloseAction;
    /// <summary>
    /// Guards Init so listeners are added only on the first Open.
    /// </summary>
    private bool inited = false;

    void Awake()
    {
        CheckResolution();
    }

    public void Open()
    {
        if (inited == false)
        {
            Init();
            inited = true;
        }
    }

    public void SetCloseAction(Action ac)
    {
        OnCloseAction = ac;
    }

    void Init()
    {
        currLanguage=LTLocalization.GetCurrentLangauageEnum();
        string lan = LTLocalization.GetCurrentLangauage();
        // Each language node is named after the language string and holds an Image child of the
        // same name plus a child named "Text".
        Transform selected = this.transform.Find(string.Format("Window/Buttonss/{0}", lan));
        currSelectImage = selected.Find(lan).GetComponent<Image>();
        currSelectImage.sprite = selectLanguageSprite;
        currSelectImage.SetNativeSize();
        currSelectText = selected.Find("Text").GetComponent <Text>();
       currSelectText.color = SelectedColor;
        LTLocalization.GetText(TitleText, "Common_Language");
        LTLocalization.GetText(ApplyText, "Common_OK");
        LTLocalization.GetText(CannelText, "Common_Cancel");
        // Every Button under the list gets the same handler, which tells them apart by the clicked
        // object's name.
        Button[] buttons = this.transform.Find("Window/Buttonss").GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].onClick.AddListener(LanguageButtonClick);
        greenButton.onClick.AddListener(OnApplyButtonClick);
        redButton.onClick.AddListener(OnCannelButtonClick);

    }

    void LanguageButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform, false, true, 0f, false, 1f);
        // The clicked object is the Image child named after the language, which is why its parent
        // is searched for "Text" below.
        GameObject currSelect = EventSystem.current.currentSelectedGameObject;
        string name = currSelect.name;
        SystemLanguage lan = LTLocalization.GetLanguageEnum(name);
        // Clicking the already highlighted language changes nothing.
        if (lan != currLanguage)
        {
            currSelectImage.sprite = normalSprite;
            currSelectImage.SetNativeSize();
            Image image = currSelect.GetComponent<Image>();
            image.sprite = selectLanguageSprite;
            image.SetNativeSize();
            currSelectImage = image;
            currLanguage = lan;
            currSelectText.color = UnSelectedColor;
            currSelectText = currSelect.transform.parent.Find("Text").GetComponent<Text>();
            currSelectText.color = SelectedColor;
        }
    }

    void OnApplyButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0f, false, 1f);
        // Only a real change reloads; otherwise OK just closes.
        if (currLanguage != LTLocalization.GetCurrentLangauageEnum())
        {
            //修改语言
            LTLocalization.ManualSetLanguage(currLanguage);
            // The setting is saved first, then the JSON data is reread before loading
            // LoadingScene, so the reloaded scenes use the new language.
            XmlOperation.WriteSettingXML();
            //重新读取json
            JsonOperation.ReadAchievementContentJson(true);
            JsonOperation.ReadBuildJson(true);
            JsonOperation.ReadEnemyDataJson(true);
            JsonOperation.ReadShopItemJson(true);
            MonitorData.Instance.SetLoadScene(SceneName.WorldMap,SceneName.WorldMap);
            AudioController.Instance.ResetBGM();
            SceneManager.LoadScene("LoadingScene");
        }
        else StartCoroutine(YieldLeave());
    }

    void OnCannelButtonClick()
    {
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform, false, true, 0f, false, 1f);
        // Restores the highlight to the active language's button, found by the path
        // Window/Buttonss/{lang}/{lang}, and drops the pending choice.
        if (currLanguage != LTLocalization.GetCurrentLangauageEnum())
        {
            currSelectImage.sprite = normalSprite;
            currSelectImage.SetNativeSize();
            Image image = this.transform.Find(string.Format("Window/Buttonss/{0}/{0}", LTLocalization.GetCurrentLangauage())).GetComponent<Image>();
            image.sprite = selectLanguageSprite;
            currSelectImage = image;
            currLanguage = LTLocalization.GetCurrentLangauageEnum();
        }
        StartCoroutine(YieldLeave());
    }

    IEnumerator YieldLeave()
    {
        animator.SetTrigger("Back");
        // Waits half a second after triggering Back before running the close callback and hiding
        // the panel.
        yield return Yielders.GetWaitForSeconds(0.5f);
        OnCloseAction();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the window scale by width over height: 1024x768 gives 1.33, so 0.72; 1920x1080 gives
    /// 1.777, so 0.82; 2160x1080 gives 2.0, so 0.93; ratios above 2 leave the scale unchanged.
    /// </summary>
    public void CheckResolution()
    {
        float width = Screen.width;
        float height = Screen.height;
        float ratio = width / height;
        if (ratio <= 1.4f)
        {
            window.transform.localScale = new Vector3(0.72f, 0.72f, 1f);
        }
        else if (ratio <= 1.78f)
        {
             window.transform.localScale = new Vector3(0.82f, 0.82f, 1f);
        }
        else if (ratio <= 2f)
        {
            window.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
        }
    }
}
