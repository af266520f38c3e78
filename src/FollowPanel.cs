/*
 * Shows a slide-in follow prompt with a reward amount and a button that runs an action supplied by
 * the caller. Open slides the window to local y 0 and fades the mask back to its original alpha.
 * The panel closes on the close button, on Escape, or on a pointer release over the mask: the
 * window slides to 1300, the mask fades out, and the object is deactivated when the slide ends.
 * The window is scaled once in Awake according to the screen's aspect ratio.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FollowPanel : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
    [Range(0,2)]
    public float curveDuration = 0.25f;
    public GameObject window;
    public Image mask;
    public AnimationCurve curve;
    public Text ContentText;
    public Text GoldText;
    public Text followText;
    public Button followBtn;
    public Button CloseBtn;

    private bool inited = false;
    private bool opening = false;
    private System.Action GotoFollowAc;
    /// <summary>
    /// The mask's alpha as authored, read on the first Open so that every later Open fades back to
    /// it.
    /// </summary>
    private float oriAphla;

    private void Awake()
    {
        CheckResolution();
    }

    void Init()
    {
        oriAphla = mask.color.a;
        followBtn.onClick.AddListener(OnGotoBtnClick);
        CloseBtn.onClick.AddListener(OnCloseClick);
        LTLocalization.GetText(followText, "FaceBookFollow_Follow");
        LTLocalization.GetText(ContentText, "FaceBookFollow_Content");
        LTLocalization.SetText(GoldText, MonitorData.Instance.FaceBookFollowAwarad.ToString());
    }

    public void Open(System.Action gotoFollowAc)
    {
        if (!inited)
        {
            Init();
            inited = true;
        }

        // Replaced on every Open, so the follow button runs the action from the most recent
        // caller.
        GotoFollowAc = gotoFollowAc;
        transform.SetAsLastSibling();
        window.transform.DOLocalMoveY(0, curveDuration).SetEase(curve);
        mask.DOFade(oriAphla, curveDuration);
        gameObject.SetActive(true);
        opening = true;
        if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
        {
            Shop.instance.SetEffect(false);
        }
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);

    }

    public void OnCloseClick()
    {
        if (!opening)
        {
            return;
        }

        opening = false;
        window.transform.DOLocalMoveY(1300, curveDuration).SetEase(curve).OnComplete(()=> {
            gameObject.SetActive(false);
        });

        mask.DOFade(0, curveDuration);

        AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, transform);
    }

    /// <summary>
    /// Runs the follow action and then disables the follow button; this class never enables it
    /// again, so the action runs at most once per panel instance.
    /// </summary>
    void OnGotoBtnClick()
    {
        if (!opening)
        {
            return;
        }

        if (GotoFollowAc != null)
        {
            GotoFollowAc();
        }

        followBtn.interactable = false;
    }

    private void Update()
    {
        
        if (opening && Input.GetKeyDown(KeyCode.Escape))
        {
                OnCloseClick();
        }
    }

    /// <summary>
    /// Unity's event system sends pointer-up only to an object that also handles pointer-down, so
    /// this empty handler is needed for OnPointerUp to fire.
    /// </summary>
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        
    }

    /// <summary>
    /// Closes the panel when the release lands on the mask object itself, compared by instance ID,
    /// so releases over the window or its buttons do nothing here.
    /// </summary>
    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        
        if (eventData != null)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject.GetInstanceID() == mask.gameObject.GetInstanceID())
                {
                    OnCloseClick();
                }
            }
        }
    }
    /// <summary>
    /// Picks a window scale from width divided by height: up to 1.4 gives 0.62, up to 1.78 gives
    /// 0.82, up to 2 gives 0.93, and wider screens keep the prefab scale. Example: 1920 by 1080 is
    /// about 1.778, so the scale is 0.82.
    /// </summary>
    private void CheckResolution()
    {
        float _currentResolutionX = Screen.width;
        float _currentResolutionY = Screen.height;
        float _currentResolutionFloat = _currentResolutionX / _currentResolutionY;

        if (_currentResolutionFloat <= 1.4f)
        {
            Vector3 vec = new Vector3(0.62f, 0.62f, 1);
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
