/*
 * Shows a floating upgrade panel over a selected target. SetTarget records the center of the
 * target's render bounds, picks one of two sub-panels, and fills in the level and cost text.
 * Update then maps that center each frame from the main camera into the UI rectangle. It also
 * greys out the level-up button while energy is below the cost. Button clicks and pointer presses
 * only record the pressed object in InputManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UpgradeSelection : MonoBehaviour, IPointerDownHandler
{
    public Button InformationBtn;
    public Button LvUpBtn;

    public Text LvText;
    public Text LvUpText;
    public Vector3 offset;
    public GameObject SamGo;
    public GameObject TowerGo;

    /// <summary>
    /// Cost of the next level. The value -1 means SetTarget has not run yet, and Update skips the
    /// affordability check in that state.
    /// </summary>
    private int currCost = -1;

    private Vector3 realOffset;

    private Vector3 Center;
    private RectTransform rect;
    private Camera uiCam;

    private TowerControl currTc;

    private int currLv;

    private int type;

    /// <summary>
    /// Must run before the first Update. The parent needs a RectTransform and a child named
    /// UICamera with a Camera, and Update uses both to place the panel.
    /// </summary>
    public void Init(Transform parent)
    {
        rect = parent.GetComponent<RectTransform>();
        uiCam = parent.Find("UICamera").GetComponent<Camera>();

        InformationBtn.onClick.AddListener(OnInfoBtnClick);
        LvUpBtn.onClick.AddListener(OnLvUpBtnClick);
    }

    private void OnLvUpBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = LvUpBtn.gameObject;
    }

    private void OnInfoBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = InformationBtn.gameObject;
    }

    private void Update()
    {
        // The world center goes to screen space through the main camera, then into the parent's
        // local space through the UI camera, so the panel follows the target as the camera moves.
        var sp = RectTransformUtility.WorldToScreenPoint(Camera.main, Center + realOffset);
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, sp, uiCam, out pos);
        transform.localPosition = pos;

        if(currCost != -1)
        {
            if(LevelManager.instance.EnergyValue < currCost)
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

    public void SetTarget(Transform tt, int type, int currLv, int cost)
    {
        this.type = type;

        this.currLv = currLv;

        // The skinned renderer is tried first, and the general Renderer search is the fallback for
        // static meshes.
        var smr = tt.GetComponentInChildren<SkinnedMeshRenderer>();
        if (smr != null)
        {
            Center = smr.bounds.center;
        }
        else
        {
            var mr = tt.GetComponentInChildren<Renderer>();
            Center = mr.bounds.center;
        }

        transform.position = Camera.main.WorldToScreenPoint(Center + realOffset);

        // type 0 shows SamGo and type 1 shows TowerGo. Any other value leaves both as they were.
        if (type == 0)
        {
            SamGo.SetActive(true);
            TowerGo.SetActive(false);
        }
        else if (type == 1)
        {
            SamGo.SetActive(false);
            TowerGo.SetActive(true);
        }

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

        LTLocalization.SetText(LvText, string.Format("Lv.<Color=Yellow>{0}</Color>", currLv));
        LTLocalization.SetText(LvUpText, currCost.ToString());
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }
}
