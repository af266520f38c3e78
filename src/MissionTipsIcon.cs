/*
 * Drives the single interaction prompt that floats over an InteractionObj. Init stores the
 * component in the static Instance and captures the player, the skill module and a frame value
 * from LevelManager. SetTarget shows the child group for the tips type and records a cost or side
 * in intTarget, Update follows the target on screen, and the button runs whatever action SetAction
 * stored. Reset undoes SetTarget using the stored type, and Close hides the prompt either
 * immediately or after a delay held in waitRoutine, which a new SetTarget cancels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MissionTipsIcon : MonoBehaviour
{
    public static MissionTipsIcon Instance;

    public Button InteractionBtn;
    public GameObject TrigerGo;
    public GameObject HealthGo;
    public GameObject TalkGo;
    public GameObject CaveGo;
    public GameObject CostGo;
    public Text CostText;
    public Image bottomImage;
    public GameObject btnGo;

    Vector3 realOffset;
    private Vector3 Center;
    private RectTransform rect;
    private Camera uiCam;
    public InteractionObj currTarget;
    InteractionTipsType currTipsType;
    System.Action currAction;
    private Image currValueImage;
    /// <summary>
    /// Holds the cost for Cost prompts and the side for Cave prompts; it is -1 when the caller
    /// passes nothing.
    /// </summary>
    int intTarget;

    /// <summary>
    /// The value of LevelManager.GetFrame() captured in Init, compared against the current value in
    /// each Update.
    /// </summary>
    int GetFrame;

    Coroutine waitRoutine;

    PlayerControl samScr;
    SkillMoudle skillManager;

    public void Init(Transform parent, PlayerControl player, SkillMoudle skillMo)
    {
        Instance = this;
        rect = parent.GetComponent<RectTransform>();
        uiCam = parent.Find("UICamera").GetComponent<Camera>();
        InteractionBtn.onClick.AddListener(OnInfoBtnClick);
        samScr = player;
        skillManager = skillMo;
        GetFrame = LevelManager.instance.GetFrame();
    }

    public InteractionObj GetCurrTarget()
    {
        return currTarget;
    }

    /// <summary>
    /// Ignores presses while the player is dead or out of control, while building, or while a skill
    /// is running; otherwise it calls the stored action, if there is one.
    /// </summary>
    void OnInfoBtnClick()
    {
        if (samScr.State == CharacterState.Dead || samScr.State == CharacterState.Uncontrol || BuildManager.Instance.IsBuilding || skillManager.IsSkilling)
        {
            return;
        }
        if (currAction != null)
        {
            currAction();
        }
    }

    void Update()
    {
        // A null target means no prompt is set, so nothing is moved or checked.
        if (currTarget == null)
        {
            return;
        }

        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, Center + realOffset);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, uiCam, out localPos);
        transform.localPosition = localPos;

        // The cost check runs only for Cost prompts, and only on frames where GetFrame() returns
        // the value captured in Init.
        if (LevelManager.instance.GetFrame() == GetFrame && currTipsType == InteractionTipsType.Cost)
        {
            CheckCanPay();
        }
    }

    public void SetAction(System.Action ac)
    {
        currAction = ac;
    }

    /// <summary>
    /// Cancels any pending delayed close and resets the previous prompt first, so a Close(wait)
    /// issued for the old target cannot hide the new one.
    /// </summary>
    public void SetTarget(Transform tt, InteractionObj tc, InteractionTipsType tipsType, int intTarget = -1)
    {
        gameObject.SetActive(true);
        if (waitRoutine != null)
        {
            StopCoroutine(waitRoutine);
            waitRoutine = null;
            Reset();
        }
        realOffset = tc.tipsVecOffect;
        var rrr = tt.GetComponentInChildren<Renderer>();
        // Uses the first child Renderer's bounds center, falling back to the transform position
        // for targets with no renderer.
        if (rrr != null)
        {
            Center = rrr.bounds.center;
        }
        else
        {
            Center = tt.transform.position;
        }
        transform.position = Camera.main.WorldToScreenPoint(Center) + realOffset;
        currTarget = tc;
        this.intTarget = intTarget;
        currTipsType = tipsType;
        switch (tipsType)
        {
            case InteractionTipsType.Talk:
                TalkGo.SetActive(true);
                break;
            case InteractionTipsType.Trigger:
            case InteractionTipsType.Cost:
                TrigerGo.SetActive(true);
                break;
            // Count uses the Count fill child, while CoolDown and Hold share the Value child; each
            // starts empty at fill 0.
            case InteractionTipsType.Count:
                {
                    TrigerGo.SetActive(true);

                    var ot = TrigerGo.transform.Find("Count");
                    ot.gameObject.SetActive(true);
                    currValueImage = ot.GetComponent<Image>();
                    currValueImage.fillAmount = 0;
                }
                break;
            case InteractionTipsType.CoolDown:
                {
                    TrigerGo.SetActive(true);

                    var ot = TrigerGo.transform.Find("Value");
                    ot.gameObject.SetActive(true);
                    currValueImage = ot.GetComponent<Image>();
                    currValueImage.fillAmount = 0;
                }
                break;
            case InteractionTipsType.Hold:
                {
                    TrigerGo.SetActive(true);

                    var ot = TrigerGo.transform.Find("Value");
                    ot.gameObject.SetActive(true);
                    currValueImage = ot.GetComponent<Image>();
                    currValueImage.fillAmount = 0;
                }
                break;
            case InteractionTipsType.Health:
                {
                    HealthGo.SetActive(true);
                    var ot = HealthGo.transform.Find("Value");
                    ot.gameObject.SetActive(true);
                    currValueImage = ot.GetComponent<Image>();
                    currValueImage.fillAmount = 0;
                }
                break;
            case InteractionTipsType.Cave:
                {
                    CaveGo.SetActive(true);
                    // An intTarget of 0 shows the Left child; any other value, including the
                    // default -1, shows the Right child.
                    if (intTarget == 0)
                    {
                        CaveGo.transform.Find("Left").gameObject.SetActive(true);
                    }
                    else
                    {
                        CaveGo.transform.Find("Right").gameObject.SetActive(true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sets currTarget to null so Update stops, and hides only the group of the last shown type, so
    /// it relies on currTipsType still matching what SetTarget enabled.
    /// </summary>
    public void Reset()
    {
        currTarget = null;
        switch (currTipsType)
        {
            case InteractionTipsType.Talk:
                TalkGo.SetActive(false);
                break;
            case InteractionTipsType.Trigger:
            case InteractionTipsType.Cost:
                TrigerGo.SetActive(false);
                // Re-enables the button that CheckCanPay may have disabled, so a later prompt
                // starts out pressable.
                InteractionBtn.interactable = true;
                break;
            case InteractionTipsType.Count:
                TrigerGo.SetActive(false);
                TrigerGo.transform.Find("Count").gameObject.SetActive(false);
                break;
            case InteractionTipsType.Hold:
            case InteractionTipsType.CoolDown:
                TrigerGo.SetActive(false);
                TrigerGo.transform.Find("Value").gameObject.SetActive(false);
                break;
            case InteractionTipsType.Health:
                HealthGo.SetActive(false);
                HealthGo.transform.Find("Value").gameObject.SetActive(false);
                break;
            case InteractionTipsType.Cave:
                CaveGo.SetActive(false);
                CaveGo.transform.Find("Left").gameObject.SetActive(false);
                CaveGo.transform.Find("Right").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Fill values run from 0 to 1. Only Count, CoolDown, Hold and Health prompts assign
    /// currValueImage, so before any of those it is null and the call only logs; afterwards it
    /// keeps pointing at the last one, even for other types.
    /// </summary>
    public void SetValueImage(float value)
    {
        if (currValueImage == null)
        {
            Debug.Log("错误的对象");
        }
        else
        {
            currValueImage.fillAmount = value;
        }
    }

    /// <summary>
    /// With an intTarget of 30, energy 20 greys the cost text and disables the button; energy 30 or
    /// more restores both.
    /// </summary>
    void CheckCanPay()
    {
        if (LevelManager.instance.EnergyValue < intTarget)
        {
            CostText.color = Color.grey;
            InteractionBtn.interactable = false;
        }
        else
        {
            CostText.color = Color.white;
            InteractionBtn.interactable = true;
        }
    }

    void SetHoldAnimtion(float currDealta)
    {
        currValueImage.fillAmount = currDealta;
    }

    /// <summary>
    /// Does nothing when the prompt is already hidden. A wait of 0 hides it at once; any other
    /// value hides it after that many seconds.
    /// </summary>
    public void Close(float wait = 0)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (wait == 0)
        {
            Reset();
            gameObject.SetActive(false);
        }
        else
        {
            waitRoutine = StartCoroutine(Wait(wait));
        }
    }

    IEnumerator Wait(float time)
    {
        yield return Yielders.GetWaitForSeconds(time);
        // Cleared before Reset so that a later SetTarget does not try to stop a coroutine that has
        // already finished.
        waitRoutine = null;
        Reset();
        gameObject.SetActive(false);
    }
}
