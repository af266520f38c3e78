/*
 * Runs a five-star rating prompt: tapping a star lights that star and every star before it, stores
 * the count and shows a matching description. Send chooses its path from the count. One to three
 * stars start the SDK's SendEmailToUs call with no message body, and four or five call GotoStore.
 * Both paths save PromotionData.IsGraded as 1 and destroy the panel. With no star chosen, send
 * only plays the refusal sound. The owner must call Init before use, because nothing in this class
 * calls it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GradePanel : MonoBehaviour
{
    public Image star1;
    public Image star2;
    public Image star3;
    public Image star4;
    public Image star5;

    public Button button1;
    public Button button2;
    public Button button3;
    public Button button4;
    public Button button5;

    public Sprite StarActive;
    public Sprite StarUnActive;

    public Button sendBtn;
    public Button closeBtn;

    public Text sendBtnText;
    public Text TitleText;
    public Text descrText;

    /// <summary>
    /// Number of lit stars, 0 until a star is tapped; OnSendClick reads it to choose a path.
    /// </summary>
    private int selected = 0;

    public void Init ()
    {
        LTLocalization.GetText(TitleText, "Common_TellMe");
        LTLocalization.GetText(sendBtnText, "Common_Send");
        LTLocalization.SetText(descrText, string.Empty);
        button1.onClick.AddListener(OnStar1Click);
        button2.onClick.AddListener(OnStar2Click);
        button3.onClick.AddListener(OnStar3Click);
        button4.onClick.AddListener(OnStar4Click);
        button5.onClick.AddListener(OnStar5Click);
        sendBtn.onClick.AddListener(OnSendClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    void OnSendClick()
    {
        if (selected == 0)
        {
            AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse, transform);
        }
        else if (selected >= 1 && selected <= 3)
        {
            // Low ratings take the email route and pass null as the message text.
            SDKInterface.Instance().SendEmailToUs(GetInstanceID(), null);
            // Both send paths store 1 for PromotionData.IsGraded before closing.
            XmlOperation.SavePromotionData(PromotionData.IsGraded, 1, true);
            OnCloseClick();
        }
        else if (selected >= 4 && selected <= 5)
        {
            SDKInterface.Instance().GotoStore(GetInstanceID());
            XmlOperation.SavePromotionData(PromotionData.IsGraded, 1, true);
            OnCloseClick();
        }
    }


    /// <summary>
    /// Closing destroys the panel outright, so each showing needs a new instance and a fresh call
    /// to Init.
    /// </summary>
    void OnCloseClick()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Every star handler follows this pattern: stars up to its own number use StarActive, the rest
    /// use StarUnActive, and selected is set to that number.
    /// </summary>
    void OnStar1Click()
    {
        star1.sprite = StarActive;
        star2.sprite = StarUnActive;
        star3.sprite = StarUnActive;
        star4.sprite = StarUnActive;
        star5.sprite = StarUnActive;
        selected = 1;
        LTLocalization.GetText(descrText, "Common_Star1Descr");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnStar2Click()
    {
        star1.sprite = StarActive;
        star2.sprite = StarActive;
        star3.sprite = StarUnActive;
        star4.sprite = StarUnActive;
        star5.sprite = StarUnActive;
        selected = 2;
        LTLocalization.GetText(descrText, "Common_Star2Descr");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnStar3Click()
    {
        star1.sprite = StarActive;
        star2.sprite = StarActive;
        star3.sprite = StarActive;
        star4.sprite = StarUnActive;
        star5.sprite = StarUnActive;
        selected = 3;
        LTLocalization.GetText(descrText, "Common_Star3Descr");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnStar4Click()
    {
        star1.sprite = StarActive;
        star2.sprite = StarActive;
        star3.sprite = StarActive;
        star4.sprite = StarActive;
        star5.sprite = StarUnActive;
        selected = 4;
        LTLocalization.GetText(descrText, "Common_Star4Descr");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

    void OnStar5Click()
    {
        star1.sprite = StarActive;
        star2.sprite = StarActive;
        star3.sprite = StarActive;
        star4.sprite = StarActive;
        star5.sprite = StarActive;
        selected = 5;
        LTLocalization.GetText(descrText, "Common_Star5Descr");
        AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, transform);
    }

}
