/*
 * Shows a pop-up menu for a selected tower. SetTarget fills in the level, sell value and upgrade
 * cost from a TowerControl. Update keeps the menu over the tower's renderer and enables the
 * upgrade button only while LevelManager has enough energy. Init must run first to wire the three
 * buttons and find the UI camera, and button clicks and taps only record the pressed object in
 * InputManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TowerSeletion : MonoBehaviour, IPointerDownHandler
{
    public Button InformationBtn;
    public Button SaleBtn;
    public Button LvUpBtn;
    public Text LvText;
    public Text SoldText;
    public Text LvUpText;
    public Vector3 offset;
    public GameObject UpGo;
    public GameObject MaxGo;
    /// <summary>
    /// Copy of offset taken in SetTarget; Update uses this copy.
    /// </summary>
    Vector3 realOffset;
    Vector3 Center;
    RectTransform rect;
    Camera uiCam;
    TowerControl currTc;
    Renderer currRenderer;
    /// <summary>
    /// Upgrade cost of the current tower, or -1 at max level, which turns off the per-frame energy
    /// check.
    /// </summary>
    int currCost = -1;

    public void Init(Transform parent)
    {
        rect = parent.GetComponent<RectTransform>();
        // Requires a child named UICamera under the parent passed in.
        uiCam = parent.Find("UICamera").GetComponent<Camera>();
        SaleBtn.onClick.AddListener(OnSaleBtnClick);
        InformationBtn.onClick.AddListener(OnInfoBtnClick);
        LvUpBtn.onClick.AddListener(OnLvUpBtnClick);
    }

    public TowerControl GetCurrTarget()
    {
        return currTc;
    }

    void OnLvUpBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = LvUpBtn.gameObject;
    }

    void OnInfoBtnClick()
    {
        InputManager.Instance.CurrentSelectedGameObject = InformationBtn.gameObject;
    }

    void OnSaleBtnClick()
    { 
        InputManager.Instance.CurrentSelectedGameObject = SaleBtn.gameObject;
    }

    void Update()
    {
        if (currRenderer != null)
        {
            Center = currRenderer.bounds.center;
            // Projects the world point to the screen with the main camera, then maps that screen
            // point into the parent's local space through the UI camera, so the menu follows the
            // tower as the camera moves.
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, Center + realOffset);
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPos, uiCam, out pos);
            transform.localPosition = pos;
        }

        if (currCost != -1)
        {
            // Re-checked every frame so the button unlocks as soon as energy reaches the cost; at
            // 80 energy against a cost of 100 it stays red and disabled.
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

    public void SetTarget(Transform tt, TowerControl tc)
    {
        // A SkinnedMeshRenderer is preferred, with any Renderer as the fallback; the target must
        // have at least one renderer among its children.
        currRenderer = tt.GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();
        if (currRenderer == null)
        {
            currRenderer = tt.GetComponentInChildren<UnityEngine.Renderer>();
        }
        
        realOffset = offset;
        Center = currRenderer.bounds.center;
        // An initial screen-space placement; the next Update replaces it with the local position.
        transform.position = UnityEngine.Camera.main.WorldToScreenPoint(Center + realOffset);
        currTc = tc;
        int currLv = tc.GetCurrLv();
        // Level 3 is treated as the top level: the upgrade part is swapped for the max marker, the
        // cost reads "---" and the button stays disabled.
        if (currLv == 3)
        {
            UpGo.SetActive(false);
            MaxGo.SetActive(true);
            LvUpText.color = Color.white;
            LvUpBtn.interactable = false;
            int sell = tc.GetSellValue();
            LTLocalization.SetText(LvText, string.Format("Lv.<Color=Yellow>{0}</Color>", currLv));
            LTLocalization.SetText(SoldText, sell.ToString());
            LTLocalization.SetText(LvUpText, "---");
            currCost = -1;
        } 
        else
        {
            UpGo.SetActive(true);
            MaxGo.SetActive(false);
            int nextCost = tc.GetUpLvCost();
            int sell = tc.GetSellValue();
            LTLocalization.SetText(LvText, string.Format("Lv.<Color=Yellow>{0}</Color>", currLv));
            LTLocalization.SetText(SoldText, sell.ToString());
            LTLocalization.SetText(LvUpText, nextCost.ToString());
            currCost = nextCost;

            if (LevelManager.instance.EnergyValue < nextCost)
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

    public void OnPointerDown(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }
}
