/*
 * Keeps a pop-up with info and level-up buttons pinned over a 3D target. Each frame, a world point
 * is projected by the main camera to screen space and then into the parent rect through the UI
 * camera. Init must run first to supply the rect and UI camera. SetTarget sets the point and cost,
 * after which the level-up button is enabled only while energy covers the cost.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LockerSelection : MonoBehaviour, IPointerDownHandler
{
    public Button InformationBtn;
    public Button LvUpBtn;
    public Text LvUpText;
    public Vector3 offset;

    Vector3 realOffset;
    private Vector3 Center;
    private RectTransform rect;
    private Camera uiCam;
    private GameObject currTarget;

    /// <summary>
    /// -1 means no target yet, so Update skips the affordability check.
    /// </summary>
    int currCost = -1;

    public void Init(Transform parent)
    {
        rect = parent.GetComponent<RectTransform>();
        uiCam = parent.Find("UICamera").GetComponent<Camera>();
        InformationBtn.onClick.AddListener(OnInfoBtnClick);
        LvUpBtn.onClick.AddListener(OnLvUpBtnClick);
    }

    void OnLvUpBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = LvUpBtn.gameObject;
    }

    void OnInfoBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = InformationBtn.gameObject;
    }

    void Update()
    {
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, Center + realOffset);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, uiCam, out localPos);
        transform.localPosition = localPos;

        if (currCost != -1)
        {
            // With a cost of 50, energy 40 turns the text red and disables the button, while
            // energy 50 enables it because the test is strictly less-than.
            if (LevelManager.instance.EnergyValue < currCost)
            {
                LvUpText.color = Color.red;
                LvUpBtn.interactable = false;
            }
            else
            {
                LvUpText.color = Color.white;
                LvUpBtn.interactable = true;
            }
        }
    }

    /// <summary>
    /// Prefers a skinned mesh's bounds center and falls back to any child Renderer, so a target
    /// with neither throws.
    /// </summary>
    public void SetTarget(Transform tt, int cost)
    {
        var rr = tt.GetComponentInChildren<SkinnedMeshRenderer>();
        if (rr != null)
        {
            Center = rr.bounds.center;
        }
        else
        {
            var rrr = tt.GetComponentInChildren<Renderer>();
            Center = rrr.bounds.center;
        }
        transform.position = Camera.main.WorldToScreenPoint(Center + realOffset);
        currTarget = tt.gameObject;
        currCost = cost;
        if (LevelManager.instance.EnergyValue < currCost)
        {
            LvUpText.color = Color.red;
            LvUpBtn.interactable = false;
        }
        else
        {
            LvUpText.color = Color.white;
            LvUpBtn.interactable = true;
        }
        LTLocalization.SetText(LvUpText, currCost.ToString());
    }

    /// <summary>
    /// Records this panel and the event with InputManager, so a press on the panel itself is
    /// reported as the current selection.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }
}
