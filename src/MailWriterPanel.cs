/*
 * A feedback writer panel: the player types text, and send passes it to the SDK's SendEmailToUs
 * call and then closes. Open and close slide the window between local y 0 and 1300, and the close
 * action runs only after the slide ends. Init runs once, on the first Open. The window is scaled
 * once in Awake according to the screen's aspect ratio.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MailWriterPanel : MonoBehaviour
{
    private bool inited = false;
    private bool opening = false;
    [Range(0,2)]
    public float curveDuration = 0.25f;
    public GameObject window;
    public AnimationCurve curve;
    private System.Action OnWindowClose;
    public Button sendBtn;
    public Button closeBtn;

    public Text sendBtnText;
    public Text TitleText;
    public Text PlaceholderText;
    public Text ContentText;

    private void Awake()
    {
        CheckResolution();
    }

    void Init()
    {
        LTLocalization.GetText(TitleText, "Common_TellMe");
        LTLocalization.GetText(sendBtnText, "Common_Send");
        LTLocalization.GetText(PlaceholderText, "UserFeedBack");
        sendBtn.onClick.AddListener(OnSendClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    public void Open()
    {
        if (!inited)
        {
            Init();
            inited = true;
        }

        transform.SetAsLastSibling();
        window.transform.DOLocalMoveY(0, curveDuration).SetEase(curve);
        gameObject.SetActive(true);
        opening = true;
        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    public void SetCloseAction(System.Action ac)
    {
        OnWindowClose = ac;
    }

    /// <summary>
    /// Refuses an empty message with the refusal sound; otherwise it sends the typed text and
    /// closes.
    /// </summary>
    void OnSendClick()
    {
        if (string.IsNullOrEmpty(ContentText.text))
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
            return;
        }

        SDKInterface.Instance().SendEmailToUs(GetInstanceID(), ContentText.text);
        OnCloseClick();
    }

    void OnCloseClick()
    {
        if (!opening)
        {
            return;
        }

        opening = false;
        window.transform.DOLocalMoveY(1300, curveDuration).SetEase(curve).OnComplete(()=> {
            if (OnWindowClose != null)
            {
                OnWindowClose();
            }
            gameObject.SetActive(false);
        });

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);

        // The typed text is cleared as soon as closing starts, not when the slide finishes, so the
        // next Open starts empty.
        ContentText.text = string.Empty;
    }



    private void Update()
    {
        if (opening && Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseClick();
        }
    }
    /// <summary>
    /// Uses the same aspect thresholds as the follow panel, except that ratios up to 1.4 get 0.72;
    /// for example, a 4:3 screen at about 1.33 gets 0.72.
    /// </summary>
    public void CheckResolution()
    {
        float _currentResolutionX = Screen.width;
        float _currentResolutionY = Screen.height;
        float _currentResolutionFloat = _currentResolutionX / _currentResolutionY;

        if (_currentResolutionFloat <= 1.4f)
        {
            Vector3 vec = new Vector3(0.72f, 0.72f, 1);
            window.transform.localScale = vec;
        }
        else if (_currentResolutionFloat <= 1.78f)
        {
            Vector3 vec = new Vector3(0.82f, 0.82f, 1);
            window.transform.localScale = vec;
        }
        else if (_currentResolutionFloat <= 2f)
        {
            Vector3 vec = new Vector3(0.93f, 0.93f, 1);
            window.transform.localScale = vec;
        }
    }
}
