/*
 * Drives the tutorial level as a linear step machine. StepEnter sets up each GuideStep's dialogue,
 * focus highlight and the one object the player may tap, and Update waits each frame for a
 * pointer-down on that object before calling NextStep. NextStep then moves to the next enum value
 * after an optional delay. Taps are found by raycasting the EventSystem and passing a pointer-down
 * to the target, while other left-button releases go through a physics raycast that moves Sam or
 * makes him attack. Several steps freeze game time through TimeScaler and restore it once tapped.
 * After the last step, Update watches for the GuidanceVictory object and lets the player dismiss
 * it, and the skip button hands control to the skip panel by clearing isWork.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.AI;

public class NewGuideManager : MonoBehaviour
{
    public GameObject qian;
    public GameObject sam;
    public GameObject nameQian;
    public GameObject nameSam;
    public Text samNameText;											// sam的名称
    public Text qianNameText;											// qian的名称
    public Text talkContentText;										// 对话内容
    public GameObject talkImageQian;
    public GameObject talkImageSam;
    public GameObject talkWindow;										// 对话窗口
    public List<GameObject> canTouchObjects;
    public GameObject btnQuit;											// 跳过引导的按钮
    public Camera uiCamera;
    public GameObject newGuideSkipPanel;								// 跳过引导的提示面板
    public GameObject SamFirstDes;
    public GameObject canvasMask;
    public GameObject guidanceFocus;
    public GameObject rootChildTrans;
    public GameObject skillBtn;
    /// <summary>
    /// While false, Update does nothing; ProcessBtnQuit clears it and the skip panel's BtnNoSkip
    /// sets it again.
    /// </summary>
    public bool isWork = true;

    /// <summary>
    /// Steps run in declaration order, because NextStep moves to the value one above the current
    /// one, so inserting or reordering members changes the tutorial sequence; GuideNone is -1, so
    /// GuideStep1Pre is 0.
    /// </summary>
    enum GuideStep
    {
        GuideNone = -1,
        GuideStep1Pre,
        GuideStep1,
        GuideStep2,
        GuideStep3Pre,
        GuideStep3,
        GuideStep4,
        GuideStep5Pre1,											// 电击 过程分   Pre1->Pre2->Pre3
        GuideStep5Pre2,
        GuideStep5Pre3,
        GuideStep5Pre4,
        GuideStep5,												// 放稻草人
        GuideStep5After,
        GuideStep6Pre,
        GuideStep6,												// 放技能
        GuideStep6After,
        GuideStep7Pre1,											// 建塔  过程分  Pre1->Pre2
        GuideStep7Pre2,
        GuideStep7,
        GuideStep7After,										// 升级
        GuideStepMax
    }

    /// <summary>
    /// Starting at GuideNone keeps StepEnter's same-step check from skipping the
    /// StepEnter(GuideStep1Pre) call in Start.
    /// </summary>
    GuideStep currStep = GuideStep.GuideNone;
    protected float heightDifference = 3;
    /// <summary>
    /// The one object a pointer-down must hit to advance the current step; while it is null no tap
    /// is detected, and while it is set SamMove keeps Sam still.
    /// </summary>
    private GameObject currAllowedTouchObject;
    private Transform currTB;
    /// <summary>
    /// Set by NextStep and cleared by StepEnter, so a step advances at most once even when its
    /// condition stays true for several frames before the delayed step arrives.
    /// </summary>
    private bool isEntering;									// 是否正在进入下一步骤

    /// <summary>
    /// Set once GuidanceVictory is found; after that Update stops searching and watches that
    /// object's Mask for taps.
    /// </summary>
    public bool isEnd;						 // 是否已出现结算界面
    private bool samCanOperate;
    /// <summary>
    /// The first trap found in BuildManager.Traps during GuideStep5After; its health decides when
    /// that step ends.
    /// </summary>
    private Combat builtTrap;
    private LayerMask layerMask;
    private PlayerControlGuidance samScr;
    private Combat samCombat;
    private Camera uiCam;
    private GuidanceVictory victory;
    private ShowMode showMode;
    /// <summary>
    /// Counter that makes UpdateMouseUp ignore one left-button release after a step change.
    /// </summary>
    private int inPressDownCount;
    #region

    private void Start()
    {
        InputManager.Instance.AddPriorityAction(InputType.EscUp, KeyEscUp, false);
        LevelManager.instance.IsGuidance = true;            // 标志是教学关卡
        samScr = sam.GetComponent<PlayerControlGuidance>();
        samCombat = sam.GetComponent<Combat>();
        // Mouse releases in UpdateMouseUp only hit colliders on the Path and Enemy layers.
        layerMask = LayerMask.GetMask("Path", "Enemy");
        // Found by full path, so the scene must contain Canvas/ChildTransform/UICamera with a
        // Camera, or Start throws.
        uiCam = GameObject.Find("Canvas/ChildTransform/UICamera").GetComponent<Camera>();
        showMode = LevelManager.instance.GetComponent<ShowMode>();
        LTLocalization.GetText(samNameText, "Sam");
        LTLocalization.GetText(qianNameText, "Qian");
        StepEnter(GuideStep.GuideStep1Pre);
    }

    void KeyEscUp(PointerEventData data)
    {
        // The handler does nothing but register itself again with InputManager.
        InputManager.Instance.AddPriorityAction(InputType.EscUp, KeyEscUp, false);
    }

    void Update()
    {
        if (!isWork) return;
        // When the skip button is tapped, the whole frame ends here, so the tap is not also
        // counted for the current step.
        if (ProcessBtnQuit()) return;
        switch (currStep)
        {
            case GuideStep.GuideStep1Pre:
                // Vector2.Distance compares only x and y, so Sam counts as arrived within 0.5
                // units on that plane whatever his height.
                if (Vector2.Distance(SamFirstDes.transform.position, sam.transform.position) < 0.5)
                {
                    // On arrival Sam's health is fixed at 1000 of 1000 and the level stops running
                    // until the tower is placed in GuideStep4.
                    samCombat.SetHealth(1000f, 1000f);
                    LevelManager.instance.IsRunning = false;
                    StepEnter(GuideStep.GuideStep1);
                }
                break;
            // Dialogue and plain tap steps: a pointer-down on the allowed object hides the focus
            // and advances at once.
            case GuideStep.GuideStep1:
            case GuideStep.GuideStep2:
            case GuideStep.GuideStep3Pre:
            case GuideStep.GuideStep3:
            case GuideStep.GuideStep5Pre1:
            case GuideStep.GuideStep5Pre2:
            case GuideStep.GuideStep5Pre3:
            case GuideStep.GuideStep5Pre4:
            case GuideStep.GuideStep5:
            case GuideStep.GuideStep6Pre:
            case GuideStep.GuideStep7Pre1:
            case GuideStep.GuideStep7Pre2:
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    currAllowedTouchObject = null;
                    guidanceFocus.SetActive(false);
                    NextStep();
                    return;
                }
                break;
            case GuideStep.GuideStep4:												// 放炮台
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    currAllowedTouchObject = null;
                    // Tapping the tower base runs BuildManager's placement sequence and restarts
                    // the level; Sam is made operable again by the Invoke 0.1 seconds later.
                    BuildManager.Instance.ResetMoveGo();
                    BuildManager.Instance.MoveBuildGo();
                    BuildManager.Instance.BuildStart();
                    LevelManager.instance.IsRunning = true;
                    guidanceFocus.SetActive(false);
                    MakeSamNonOperatable();
                    TrackEvent.Instance.TrackGuideInfo(2);
                    Invoke("MakeSamOperatable", 0.1f);
                    return;
                }
                // Polled every frame in this step; once LevelManager.CheckCanBuild(200,
                // ScarecrowI, TrapItem) returns true the guide advances after 0.4 seconds, and
                // isEntering stops repeated calls while it waits.
                if (LevelManager.instance.CheckCanBuild(200, ItemName.ScarecrowI, LabType.TrapItem))
                {
                    NextStep(0.4f);
                }
                break;
            case GuideStep.GuideStep5After:											// 稻草人放好, 放电击
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    guidanceFocus.SetActive(false);
                    currAllowedTouchObject = null;
                    // Restores normal time for this manager's TimeScaler entry before the trap is
                    // placed.
                    TimeScaler.Instance.SetTimeScale(GetInstanceID(), 1);
                    BuildManager.Instance.ResetMoveGo();
                    BuildManager.Instance.MoveBuildGo();
                    BuildManager.Instance.BuildStart();
                    TrackEvent.Instance.TrackGuideInfo(3);
                    Invoke("MakeSamOperatable", 0.1f);
                    return;
                }
                else
                {
                    // Without a tap, the step waits for the first trap to exist and then for it to
                    // lose half its health; with OrigiHealth 400, the step advances once Health is
                    // 200 or less.
                    if (builtTrap == null)
                    {
                        if (BuildManager.Instance.Traps.Count > 0)
                        {
                            builtTrap = BuildManager.Instance.Traps[0].GetComponent<Combat>();
                        }
                    }
                    else if (builtTrap.Health <= builtTrap.OrigiHealth / 2)
                    {
                        NextStep();
                    }
                }
                break;
            case GuideStep.GuideStep6:											// 点击技能UI
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    TimeScaler.Instance.SetTimeScale(GetInstanceID(), 1);
                    currAllowedTouchObject = null;
                    guidanceFocus.SetActive(false);
                    NextStep();
                    return;
                }
                break;
            case GuideStep.GuideStep6After:											// 放技能
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    TimeScaler.Instance.SetTimeScale(GetInstanceID(), 1);
                    // Moves the Arrow2 skill pointer and casts through GameUISkillWindow with a
                    // null argument; the next step follows 2 seconds later with Sam locked.
                    SkillMoudle ob = GameObject.Find("SkillMoudle").GetComponent<SkillMoudle>();
                    ob.MoveArrow(SkillPointerType.Arrow2);
                    GameUISkillWindow.instance.CastSkill(null);
                    currAllowedTouchObject = null;
                    MakeSamNonOperatable();
                    NextStep(2f);
                    TrackEvent.Instance.TrackGuideInfo(4);
                    guidanceFocus.SetActive(false);
                    return;
                }
                break;
            case GuideStep.GuideStep7:												// 打开升级面板
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    // Opens tower selection on the tapped tower base before the step moves to the
                    // upgrade button.
                    ShowTowerSelect(currAllowedTouchObject);
                    MakeSamOperatable();
                    currAllowedTouchObject = null;
                    guidanceFocus.SetActive(false);
                    NextStep();
                    guidanceFocus.SetActive(false);
                    return;
                }
                break;
            case GuideStep.GuideStep7After:											//升级
                if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
                {
                    // Upgrade tap: restores time, clears Sam's UpTarget, makes Sam operable 0.1
                    // seconds later and advances to GuideStepMax, where StepEnter sets no new
                    // target.
                    TimeScaler.Instance.SetTimeScale(GetInstanceID(), 1f);
                    currAllowedTouchObject = null;
                    samScr.UpTarget(null);
                    Invoke("MakeSamOperatable", 0.1f);
                    NextStep();
                    TrackEvent.Instance.TrackGuideInfo(5);
                    guidanceFocus.SetActive(false);
                    return;
                }
                break;
            case GuideStep.GuideStepMax:
                break;
            default:
                break;
        }

        //添加引导结束后判断条件
        if (!isEnd)
        {
            // Searched by name every frame until found; the victory object's Mask child then
            // becomes the tap target for dismissing it.
            GameObject Guidance = GameObject.Find("GuidanceVictory");
            if (Guidance != null)
            {
                isEnd = true;
                TrackEvent.Instance.TrackGuideInfo(6);
                TrackEvent.Instance.PointGuide(2);
                victory = Guidance.GetComponent<GuidanceVictory>();
                currAllowedTouchObject = Guidance.transform.Find("Mask").gameObject;
                return;
            }
        }
        else
        {
            // Once the end screen is up, a pointer-down on its Mask calls
            // GuidanceVictory.OnPointUp.
            if (IsTouchDownSpecifiedObject(currAllowedTouchObject))
            {
                victory.OnPointUp();
                return;
            }
            // While an UnlockPanel child exists, mouse releases are not handled here, and once
            // that panel is inactive in the hierarchy this manager's GameObject is deactivated,
            // which stops its Update.
            Transform unlock = victory.transform.Find("UnlockPanel");
            if (unlock != null)
            {
                GameObject panelUnlock = unlock.gameObject;
                if (!panelUnlock.activeInHierarchy)
                {
                    this.gameObject.SetActive(false);
                }
                return;
            }
        }

        UpdateMouseUp();
        // Sam stops being attackable at 50 health or less; this check is skipped on frames where
        // Update returned earlier.
        if (samCombat.Health <= 50f)
        {
            samCombat.CanBeAttacked = false;
        }
        
    }

    void UpdateMouseUp()
    {
        // Left-button releases cast a physics ray of up to 50 units against the Path and Enemy
        // layers: Enemy-tagged hits become attacks, other hits move Sam.
        if (Input.GetMouseButtonUp(0))
        {
            // No ray is cast while Sam walks to his first spot.
            if (currStep == GuideStep.GuideStep1Pre)
            {
                return;
            }
            else
            {
                // After NextStep sets the counter to 1, the first release still raycasts and sets
                // it to 2, the second release resets it to 0 and is ignored, and later releases
                // raycast normally; so after tapping to advance a dialogue, the next full click
                // does nothing.
                if (this.inPressDownCount == 1)
                {
                    this.inPressDownCount = 2;
                }                
                else if (this.inPressDownCount == 2)
                {
                    this.inPressDownCount = 0;
                    return;
                }
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 50.0f, layerMask))
            {
                if (hit.transform.CompareTag("Enemy"))
                {
                    SamAttack(hit);
                }
                else
                {
                    Debug.Log(currStep);
                    SamMove(hit);
                }
            }
        }
    }

    void SamMove(RaycastHit hit)
    {
        // Moving is blocked while a tap target is pending or while Sam is non-operable; StepEnter
        // makes him non-operable on every step change.
        if (!isWork || currAllowedTouchObject != null)
            return;
        if (!samCanOperate)
            return;
        samScr.MovingState(hit, null, true);
    }

    void SamAttack(RaycastHit hit)
    {
        // Attacks are not gated by samCanOperate; only targets that cannot be attacked or have no
        // health left are ignored.
        Combat combat = hit.transform.GetComponent<Combat>();

        if (!combat.CanBeAttacked || combat.Health <= 0)
        {
            return;
        }

        samScr.OnClickEnemy(hit);
    }

    void ShowTowerSelect(GameObject pos)
    {
        // Opens Sam's tower selection UI for currAllowedTouchObject's transform.
        samScr.GetTowerSeletionUI(currAllowedTouchObject.transform, true);
        Debug.Log("ShowTowerSelect");
    }

    void MakeSamOperatable()
    {
        samCanOperate = true;
    }

    void MakeSamNonOperatable()
    {
        samCanOperate = false;

    }

    void NextStep(float delayTime = 0, System.Action action = null)
    {
        // A step change already waiting wins; later calls are dropped until StepEnter clears
        // isEntering.
        if (isEntering)
        {
            return;
        }
        StartCoroutine(StartNextStep(delayTime, action));
        isEntering = true;
        // Sets the counter that UpdateMouseUp uses to ignore one later release.
        this.inPressDownCount = 1;
    }

    IEnumerator StartNextStep(float seconds, System.Action action)
    {
        // Even with a delay of 0, the step changes no sooner than the next frame.
        yield return new WaitForSeconds(seconds);
        // Steps advance by enum value plus one, so GuideStep7After (18) becomes GuideStepMax (19);
        // at GuideStepMax nothing further is entered.
        if ((int)currStep < (int)GuideStep.GuideStepMax)
        {
            StepEnter((GuideStep)((int)currStep + 1));
        }

        // The optional action runs after the new step has been set up.
        if (action != null)
        {
            action();
        }
    }
    
    bool ProcessBtnQuit()
    {
        bool result = false;
        // IsTouchDownSpecifiedObject returns false whenever currAllowedTouchObject is null, so the
        // skip button only responds during steps that have a tap target.
        if (IsTouchDownSpecifiedObject(btnQuit))
        {
            result = true;
            Debug.Log("Quit");
            PointerEventData pt = new PointerEventData(EventSystem.current);
            pt.position = Input.mousePosition;
            // The callback runs for each IPointerClickHandler on btnQuit; it does not call the
            // handler but shows the skip panel and sets isWork false, which halts Update.
            ExecuteEvents.Execute<IPointerClickHandler>(btnQuit, pt, (x, y) =>
            {
                newGuideSkipPanel.SetActive(true);
                isWork = false;
            });
        }
        return result;
    }

    bool IsTouchDownSpecifiedObject(GameObject obj)
    {
        // Returns false when no tap target is set, whatever obj is.
        if (currAllowedTouchObject == null)
        {
            return false;
        }
        bool result = false;
        // Only the frame the left button goes down counts; the EventSystem raycast lists every
        // object under the pointer, and a match gets a pointer-down passed on so its own handlers
        // still run.
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData pointData = new PointerEventData(EventSystem.current);
            pointData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointData, results);
            foreach (var item in results)
            {
                if (item.gameObject == obj)
                {
                    ExecuteEvents.Execute<IPointerDownHandler>(obj, pointData, (x, y) =>
                    {
                        x.OnPointerDown(pointData);
                    });
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
    #endregion
    private void GetText(Text txt, string key)
    {
        // Shows the part of the localized string after the first colon if there is one, so
        // "Name:Hello" shows "Hello" and "Hello" shows as it is; with "A:B:C" only "B" is used.
        string text = LTLocalization.GetText(key);
        string[] value = text.Split(':');
        if (value.Length == 1)
        {
            LTLocalization.SetText(txt, value[0]);
            return;
        }
        LTLocalization.SetText(txt, value[1]);
    }
    void StepEnter(GuideStep step)
    {
        // Entering the current step again does nothing.
        if(currStep == step)
        {
            return;
        }
        // Every step change locks Sam and clears isEntering; steps that let Sam act call
        // MakeSamOperatable again or schedule it.
        MakeSamNonOperatable();
        isEntering = false;
        currStep = step;
        Debug.LogFormat("StepEnter:{0}", step);
        switch (step)
        {
            case GuideStep.GuideNone:
                break;
            case GuideStep.GuideStep1Pre:
                talkWindow.SetActive(false);
                // Sam walks by NavMeshAgent to SamFirstDes, and Update checks for his arrival.
                sam.GetComponent<NavMeshAgent>().destination = SamFirstDes.transform.position;
                sam.GetComponent<Animator>().SetBool("Move", true);
                currAllowedTouchObject = canvasMask;
                TrackEvent.Instance.TrackGuideInfo(1);
                TrackEvent.Instance.PointGuide(1);
                break;
            case GuideStep.GuideStep1:
                samScr.IdleState();
                samScr.NotAllowedToClick = false;
                talkWindow.SetActive(true);
                QianTurn(false);
                SamTurn(true);
                // Dialogue steps show one speaker's portrait and name and set canvasMask as the
                // tap target, so a tap that hits canvasMask advances the dialogue.
                GetText(this.talkContentText, "Plot_Sec_0_0_0");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep2:
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_0_1");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep3Pre:
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_0_2");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep3:
                talkWindow.SetActive(false);
                // UI highlight steps find the button by name and copy its world position to
                // guidanceFocus; GameObject.Find returns only active objects, so the button must
                // be active at this point.
                currAllowedTouchObject = GameObject.Find("AlphaLaserGun");
                guidanceFocus.SetActive(true);
                RectTransform Laserrect = guidanceFocus.GetComponent<RectTransform>();
                Laserrect.position = currAllowedTouchObject.transform.GetComponent<RectTransform>().position;
                break;
            case GuideStep.GuideStep4:
                talkWindow.SetActive(false);
                currAllowedTouchObject = GameObject.Find("towerbase1");
                RectTransform guidanceFoucsRect = guidanceFocus.GetComponent<RectTransform>();
                GameObject pos = GameObject.Find("TowerBase/Plane000");
                // The world position goes through the main camera to screen space and then,
                // through uiCam, into guidanceFocus's parent rect, so the focus lands over the 3D
                // object while the tap target stays towerbase1.
                Vector2 local0 = RectTransformUtility.WorldToScreenPoint(Camera.main, pos.transform.position);
                Vector2 local1;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(guidanceFoucsRect.parent as RectTransform, local0, uiCam, out local1);
                RectTransform rectTransform = guidanceFocus.GetComponent<RectTransform>();
                rectTransform.localPosition = local1;
                guidanceFocus.SetActive(true);
                break;
            case GuideStep.GuideStep5Pre1:
                MakeSamOperatable();
                // Time is frozen through TimeScaler under this manager's instance id while the
                // dialogue shows; a later tap step sets it back to 1.
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(false);
                SamTurn(true);
                GetText(this.talkContentText, "Plot_Sec_0_2_0");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep5Pre2:
                MakeSamOperatable();
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_2_1");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep5Pre3:
                MakeSamOperatable();
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_2_2");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep5Pre4:
                MakeSamOperatable();
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_2_3");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep5:
                talkWindow.SetActive(false);
                currAllowedTouchObject = GameObject.Find("ScarecrowI");
                InputManager.Instance.IgnoreUIOnceInAction = false;
                guidanceFocus.SetActive(true);
                 RectTransform rect=guidanceFocus.GetComponent<RectTransform>();
                rect.position = currAllowedTouchObject.transform.GetComponent<RectTransform>().position;
                break;
            case GuideStep.GuideStep5After:
                talkWindow.SetActive(false);
                currAllowedTouchObject = GameObject.Find("ScarecrowIThrowPos");
                Debug.Log("设置焦点在稻草人位置");
                RectTransform guidanceF = guidanceFocus.GetComponent<RectTransform>();
                Vector2 guidanceFScreen = RectTransformUtility.WorldToScreenPoint(Camera.main, currAllowedTouchObject.transform.position);
                Vector2 guidanceFlocal;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(guidanceF.parent as RectTransform, guidanceFScreen, uiCam, out guidanceFlocal);
                RectTransform rectTransform1 = guidanceFocus.GetComponent<RectTransform>();
                rectTransform1.localPosition = guidanceFlocal;
                guidanceFocus.SetActive(true);
                break;
            case GuideStep.GuideStep6Pre:
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_4_0");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep6:
                // The skill button is shown from this step on.
                skillBtn.SetActive(true);
                talkWindow.SetActive(false);
                currAllowedTouchObject = GameObject.Find("Skill1");
                InputManager.Instance.IgnoreUIOnceInAction = false;
                guidanceFocus.SetActive(true);
                RectTransform skillAttract = guidanceFocus.GetComponent<RectTransform>();
                skillAttract.position = currAllowedTouchObject.transform.GetComponent<RectTransform>().position;
                break;
            case GuideStep.GuideStep6After:
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                talkWindow.SetActive(false);
                currAllowedTouchObject = GameObject.Find("ShootPos");
                RectTransform guidanceFocusRect = guidanceFocus.GetComponent<RectTransform>();
                Vector2 guidanceFocusScreen = RectTransformUtility.WorldToScreenPoint(Camera.main, currAllowedTouchObject.transform.position);
                Vector2 guidanceFocuslocal;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(guidanceFocusRect.parent as RectTransform, guidanceFocusScreen, uiCam, out guidanceFocuslocal);
                RectTransform guidanceFocusAttract = guidanceFocus.GetComponent<RectTransform>();
                guidanceFocusAttract.localPosition = guidanceFocuslocal;
                guidanceFocus.SetActive(true);
                SkillMoudle ob = GameObject.Find("SkillMoudle").GetComponent<SkillMoudle>();
                // Prepares the Arrow2 pointer that the GuideStep6After tap moves when the skill is
                // cast.
                ob.ReadyMovePointer(SkillPointerType.Arrow2, 1);
                break;
            case GuideStep.GuideStep7Pre1:
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_6_0");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep7Pre2:
                TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0);
                guidanceFocus.SetActive(false);
                talkWindow.SetActive(true);
                QianTurn(true);
                SamTurn(false);
                GetText(this.talkContentText, "Plot_Sec_0_6_1");
                currAllowedTouchObject = canvasMask;
                break;
            case GuideStep.GuideStep7:
                //根据是否已放置来确定优先点击位置
                Transform tb = GameObject.Find("TowerBase/Plane000").transform;
                // Plane000 becomes the target when it has more than one child; otherwise Plane1
                // does.
                if (tb.childCount>1)
                {
                    currAllowedTouchObject = tb.gameObject;
                }
                else
                {
                    Transform tb1 = GameObject.Find("TowerBase/Plane1").transform;
                    currAllowedTouchObject = tb1.gameObject;
                }
                RectTransform guidanceFocusRect1 = guidanceFocus.GetComponent<RectTransform>();
                Vector2 guidanceFocusScreen1 = RectTransformUtility.WorldToScreenPoint(Camera.main, currAllowedTouchObject.transform.position);
                Vector2 guidanceFocuslocal1;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(guidanceFocusRect1.parent as RectTransform, guidanceFocusScreen1, uiCam, out guidanceFocuslocal1);
                RectTransform guidanceFocusAttract1 = guidanceFocus.GetComponent<RectTransform>();
                guidanceFocusAttract1.localPosition = guidanceFocuslocal1;
                guidanceFocus.SetActive(true);
                talkWindow.SetActive(false);
                break;
            case GuideStep.GuideStep7After:
                GameObject lvbtn = GameObject.Find("Canvas/ChildTransform/TowerSeletion/LvUpBtn");
                currAllowedTouchObject = lvbtn;
                talkWindow.SetActive(false);
                guidanceFocus.SetActive(true);
                RectTransform guidanceFoucsRect1 = guidanceFocus.GetComponent<RectTransform>();
                guidanceFoucsRect1.position = currAllowedTouchObject.transform.GetComponent<RectTransform>().position;
                // Moving it to last sibling draws it over the rest of its parent's children, and
                // its Fingger child shifts 40 units right; the same-step check keeps this shift
                // from repeating.
                guidanceFocus.transform.SetAsLastSibling();
                Transform fingger = guidanceFocus.transform.Find("Fingger");
                Vector3 fPos = fingger.localPosition;
                fPos.x += 40;
                fingger.localPosition = fPos;
                break;
            case GuideStep.GuideStepMax:
                break;
            default:
                break;
        }
    }

    bool CheckCanStartNewGuide()
    {
        return true;
    }

    void QianTurn(bool v)
    {
        // Shows or hides Qian's portrait, name text and name plate together; SamTurn does the same
        // for Sam.
        talkImageQian.SetActive(v);
        qianNameText.gameObject.SetActive(v);
        nameQian.SetActive(v);
    }

    void SamTurn(bool v)
    {
        talkImageSam.SetActive(v);
        samNameText.gameObject.SetActive(v);
        nameSam.SetActive(v);
    }
}
