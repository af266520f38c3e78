/*
 * Lazily created input dispatcher that polls Fire1, the mouse axes and Escape every frame and
 * routes each event to handlers registered by InputType. Handlers sit in tiers: per-GameObject UI
 * handlers; UI priority, special and priority handlers that fire once and are cleared; and lists
 * of normal handlers that run only when no priority handler is waiting. A Fire1 press starts hold
 * tracking shared by the down, hold and up handlers. IgnoreUIOnceInAction and SpecialUIInstanceID
 * decide whether input over UI reaches game handlers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour, IMsgReceiver
{
    private static InputManager instance;

    private InputManager() { }
    public static InputManager Instance
    {
        get
        {
            // The first access builds the GameObject and every table. In scenes whose name
            // contains "Level", isRunning starts false, so Update ignores input until it is set.
            if (instance == null)
            {
                instance = new GameObject("InputManager").AddComponent<InputManager>();
                instance.normalAction = new Dictionary<InputType, List<System.Action>>();
                instance.priorityAction = new Dictionary<InputType, ActionUI>();
                instance.specialAction = new Dictionary<InputType, ActionUI>();
                instance.uiNormalAction = new Dictionary<InputType, Dictionary<GameObject, ActionUI>>();
                instance.uiPriorityAction = new Dictionary<InputType, ActionUI>();
                instance.ReceiveMsg();
                string currScene = SceneManager.GetActiveScene().name;
                instance.isRunning = !(currScene.Contains("Level"));
            }
            return instance;
        }
    }
    /// <summary>
    /// When true, presses, holds and releases over UI skip the per-object UI handlers and fall
    /// through to game handlers. A press falls through only when it hits the object with
    /// SpecialUIInstanceID.
    /// </summary>
    private bool ignoreUIOnceInAction;
    public bool IgnoreUIOnceInAction
    {
        get
        {
            return ignoreUIOnceInAction;
        }
        set
        {
            ignoreUIOnceInAction = value;
        }
    }

    /// <summary>
    /// -1 means no special target. While UI is ignored, a press over UI reaches game handlers only
    /// if the raycast hit has this instance ID, and that match resets the ID to -1.
    /// </summary>
    private int specialUIInstanceID = -1;
    public int SpecialUIInstanceID
    {
        get
        {
            return specialUIInstanceID;
        }

        set
        {
            specialUIInstanceID = value;
        }
    }

    /// <summary>
    /// isRunning gates all polling in Update, ListenHold decides whether Fire1 presses start hold
    /// tracking, and HoldTime is the long-press threshold in seconds.
    /// </summary>
    public bool isRunning = false;
    public bool ListenHold = true;
    public float HoldTime = 1f;
    /// <summary>
    /// MustBeUse records that the current priority handler was registered with must;
    /// MustBeUseAction keeps that handler so a later, different registration can notify it.
    /// </summary>
    private bool MustBeUse = false;
    private ActionUI MustBeUseAction = null;


    private Dictionary<InputType, List<System.Action>> normalAction;
    private Dictionary<InputType, ActionUI> priorityAction;
    private Dictionary<InputType, ActionUI> specialAction;
    //UI上的普通优先级事件
    private Dictionary<InputType, Dictionary<GameObject, ActionUI>> uiNormalAction;
    /// <summary>
    /// One handler per type that fires once; only the Fire1HoldUp entry is read, in Fire1Up.
    /// </summary>
    private Dictionary<InputType, ActionUI> uiPriorityAction;


    /// <summary>
    /// holdDeltaTime accumulates while holding is true; holded makes the long press fire once per
    /// press; onUI caches the last ClickOnUI result for the OnUI property.
    /// </summary>
    private float holdDeltaTime = 0f;
    private bool holding = false;
    private bool holded = false;
    private bool onUI;
    private float xDealta = 0f;
    private float yDealta = 0f;
    /// <summary>
    /// Set on multi-touch frames so that MouseMove swallows the next frame with mouse movement.
    /// </summary>
    private bool fire2ed = false;

    private GameObject theHoldingGameObject;

    public void AddNormalAction(InputType type, System.Action action)
    {
        // Each Add and Remove method does nothing while the component is disabled, so
        // registrations made then are dropped.
        if (!this.enabled)
            return;
        if (!(normalAction.ContainsKey(type)))
        {
            normalAction.Add(type, new List<System.Action>() { action });
        }
        else
        {
            // Duplicate delegates are ignored, so the same method registered twice still runs once
            // per event.
            if (!(normalAction[type].Contains(action)))
            {
                normalAction[type].Add(action);
            }
        }
    }
    public void AddPriorityAction(InputType type, ActionUI action, bool must = false)
    {
        if (!this.enabled)
            return;
        // Example: A is registered with must, then B is registered for any type. If A is still
        // stored in priorityAction, A is called with null before B is stored. The must flag then
        // takes this call's value.
        if (MustBeUse && MustBeUseAction != null && MustBeUseAction != action && priorityAction.ContainsValue(MustBeUseAction))
        {
            MustBeUse = false;
            MustBeUseAction(null);
        }
        MustBeUse = must;
        if (must)
        {
            MustBeUseAction = action;
        }
        // Only one priority handler is kept per type; apart from the must notice above, a new
        // registration replaces the old one without calling it.
        if (!(priorityAction.ContainsKey(type)))
        {
            priorityAction.Add(type, action);
        }
        else
        {
            if (!(priorityAction[type] == action))
            {
                priorityAction[type] = action;
            }
        }
    }
    public void AddSpecialAction(InputType type, ActionUI action)
    {
        if (!this.enabled)
            return;
        if (!(specialAction.ContainsKey(type)))
        {
            specialAction.Add(type, action);
        }
        else
        {
            if (!(specialAction[type] == action))
            {
                specialAction[type] = action;
            }
        }
    }
    //给UI添加事件
    public void AddUINormalAction(InputType type, GameObject ui, ActionUI action)
    {
        if (!this.enabled)
            return;
        if (!(uiNormalAction.ContainsKey(type)))
        {
            // Each UI GameObject holds at most one handler per type, and registering again
            // overwrites it.
            uiNormalAction.Add(type, new Dictionary<GameObject, ActionUI>() { { ui, action } });
        }
        else
        {
            if (!(uiNormalAction[type].ContainsKey(ui)))
            {
                uiNormalAction[type].Add(ui, action);
            }
            else
            {
                uiNormalAction[type][ui] = action;
            }
        }
    }
    public void AddUIProrityAction(InputType type, ActionUI action)
    {
        if (!this.enabled)
            return;
        // Overwrites any pending handler for the type; Fire1Up clears it once it has fired.
        if (!(uiPriorityAction.ContainsKey(type)))
        {
            uiPriorityAction.Add(type, action);
        }
        else
        {
            uiPriorityAction[type] = action;
        }
    }

    public void RemoveNormalAction(InputType type, System.Action action)
    {
        if (!this.enabled)
            return;
        if (normalAction.ContainsKey(type))
        {
            if (normalAction[type].Contains(action))
            {
                normalAction[type].Remove(action);
            }
        }
    }
    /// <summary>
    /// Removes whatever handler is stored for the type, unlike the overload below, which removes it
    /// only when it matches the given handler.
    /// </summary>
    public void RemovePriorityAction(InputType type)
    {
        if (!this.enabled)
            return;
        if (priorityAction.ContainsKey(type))
        {
            priorityAction.Remove(type);
        }
    }
    public void RemovePriorityAction(InputType type, ActionUI action)
    {
        if (!this.enabled)
            return;
        if (priorityAction.ContainsKey(type))
        {
            if (priorityAction[type] == action)
            {
                priorityAction.Remove(type);
            }
        }
    }
    public void RemoveSpecialAction(InputType type, ActionUI action)
    {
        if (!this.enabled)
            return;
        if (specialAction.ContainsKey(type))
        {
            if (specialAction[type] == action)
            {
                specialAction.Remove(type);
            }
        }
    }
    public void RemoveUINormalAction(InputType type, GameObject ui)
    {
        if (!this.enabled)
            return;
        if (uiNormalAction.ContainsKey(type))
        {
            if (uiNormalAction[type].ContainsKey(ui))
            {
                uiNormalAction[type].Remove(ui);
            }
        }
    }

    public bool HavePriorityAction(InputType type)
    {
        // A slot set to null after a one-shot handler fired still exists as a key, which is why
        // the null check is needed.
        return priorityAction.ContainsKey(type) && priorityAction[type] != null;
    }


    public bool OnUI
    {
        get
        {
            return onUI;
        }
    }
    public GameObject TheHoldingGameObject
    {
        get
        {
            return theHoldingGameObject;
        }

        set
        {
            theHoldingGameObject = value;
        }
    }
    public GameObject CurrentSelectedGameObject { get; set; }
    public PointerEventData EventData { get; set; }

    /// <summary>
    /// Fire1Up runs before Fire1hold, so on a release frame holding is cleared before the hold
    /// timer would advance. A multi-touch frame skips all polling.
    /// </summary>
    private void Update()
    {
        if (!isRunning)
            return;
        if (Input.touchCount > 1)
        {//如果多指触摸
            fire2ed = true;
            return;
        }
        Fire1Down();
        Fire1Up();
        Fire1hold();

        MouseMove();
        EscDown();
        EscUp();
    }

    private void OnEnable()
    {
        // Clears any stale selected UI object when the component is enabled again.
        CurrentSelectedGameObject = null;
    }

    private void OnDestroy()
    {
        UnReceiveMsg();
    }

    private void Fire1Down()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            // ClickOnUI tests only the first touch, so a mouse press with no touches is never
            // treated as over UI.
            onUI = ClickOnUI();
            if (onUI)
            {
                if (!IgnoreUIOnceInAction)
                {
                    // The selected object is taken and cleared here so a later press cannot reuse
                    // it; it also becomes the target of a long press on UI.
                    var gameObject = CurrentSelectedGameObject;
                    CurrentSelectedGameObject = null;
                    if (uiNormalAction.ContainsKey(InputType.Fire1Down))
                    {
                        if (gameObject != null)
                        {
                            if (uiNormalAction[InputType.Fire1Down].ContainsKey(gameObject))
                            {
                                uiNormalAction[InputType.Fire1Down][gameObject](EventData);
                            }
                        }
                    }
                    if (ListenHold)
                    {
                        TheHoldingGameObject = gameObject;
                        holdDeltaTime = 0;
                        holding = true;
                        holded = false;
                    }
                    // A press handled on UI stops here, so game priority and normal handlers never
                    // see it.
                    return;
                }
                else
                {
                    // With UI ignored, a press over UI passes only when it hits the object with
                    // the stored instance ID. A different hit, a missing raycast result or no
                    // stored ID drops the press.
                    if (specialUIInstanceID != -1&&EventData!=null)
                    {
                        if (EventData.pointerCurrentRaycast.gameObject != null)
                        {
                            if (EventData.pointerCurrentRaycast.gameObject.GetInstanceID() != specialUIInstanceID)
                            {
                                return;
                            }
                            else
                            {
                                specialUIInstanceID = -1;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            if (priorityAction.ContainsKey(InputType.Fire1Down) && priorityAction[InputType.Fire1Down] != null)
            {
                ActionUI action = priorityAction[InputType.Fire1Down];
                // The slot is cleared before the call so the handler can register itself again for
                // the next press.
                priorityAction[InputType.Fire1Down] = null;
                action(EventData);
            }
            else
            {
                if (normalAction.ContainsKey(InputType.Fire1Down))
                {
                    for (int i = 0; i < normalAction[InputType.Fire1Down].Count; i++)
                    {
                        normalAction[InputType.Fire1Down][i]();
                    }
                }
            }
            // A press handled by game handlers starts hold tracking with no target object.
            if (ListenHold)
            {
                TheHoldingGameObject = null;
                holdDeltaTime = 0;
                holding = true;
                holded = false;
            }
        }
    }

    private void Fire1hold()
    {
        // Runs every frame while holding. Example: with HoldTime 1 at 60 fps, the long press fires
        // about 60 frames after the press and only once, because of holded.
        if (holding)
        {
            holdDeltaTime += Time.deltaTime;
            onUI = ClickOnUI();
            if (!holded && holdDeltaTime >= HoldTime)
            {
                holded = true;
                if (!IgnoreUIOnceInAction)
                {
                    if (onUI)
                    {
                        // A long press on UI goes to the handler stored for the object captured at
                        // press time, and dispatch ends there.
                        if (TheHoldingGameObject != null && uiNormalAction.ContainsKey(InputType.Fire1Holded) && uiNormalAction[InputType.Fire1Holded] != null && uiNormalAction[InputType.Fire1Holded].ContainsKey(TheHoldingGameObject) && uiNormalAction[InputType.Fire1Holded][TheHoldingGameObject] != null)
                        {
                            ActionUI action = uiNormalAction[InputType.Fire1Holded][TheHoldingGameObject];
                            action(EventData);
                            return;
                        }
                    }
                    else if (TheHoldingGameObject != null)
                        TheHoldingGameObject = null;
                }
                // Reached when UI is ignored, when the pointer is off UI, or when no UI hold
                // handler exists; being off UI also drops the held object.
                if (priorityAction.ContainsKey(InputType.Fire1Holded) && priorityAction[InputType.Fire1Holded] != null)
                {
                    ActionUI action = priorityAction[InputType.Fire1Holded];
                    priorityAction[InputType.Fire1Holded] = null;
                    action(EventData);
                }
                else
                {
                    if (normalAction.ContainsKey(InputType.Fire1Holded))
                    {
                        for (int i = 0; i < normalAction[InputType.Fire1Holded].Count; i++)
                        {
                            Action action = normalAction[InputType.Fire1Holded][i];
                            action();
                        }
                    }
                }
            }
        }
    }

    private void Fire1Up()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            // A release counts as a hold release once at least half of HoldTime has passed (0.5 s
            // with HoldTime 1), even if the long-press event never fired.
            if (holding && holdDeltaTime >= HoldTime / 2)
            {
                // The UI priority and special one-shots do not exclude each other or the priority
                // and normal tier: every one that is present fires on the same release.
                if (uiPriorityAction.ContainsKey(InputType.Fire1HoldUp))
                {
                    if (uiPriorityAction[InputType.Fire1HoldUp] != null)
                    {
                        ActionUI action = uiPriorityAction[InputType.Fire1HoldUp];
                        uiPriorityAction[InputType.Fire1HoldUp] = null;
                        action(EventData);
                        TheHoldingGameObject = null;
                        holding = false;
                    }
                }
                if (specialAction.ContainsKey(InputType.Fire1HoldUp))
                {
                    if (specialAction[InputType.Fire1HoldUp] != null)
                    {
                        ActionUI action = specialAction[InputType.Fire1HoldUp];
                        specialAction[InputType.Fire1HoldUp] = null;
                        action(EventData);
                    }
                }
                if (priorityAction.ContainsKey(InputType.Fire1HoldUp) && priorityAction[InputType.Fire1HoldUp] != null)
                {
                    ActionUI action = priorityAction[InputType.Fire1HoldUp];
                    priorityAction[InputType.Fire1HoldUp] = null;
                    action(EventData);
                    holding = false;
                }
                else
                {
                    if (normalAction.ContainsKey(InputType.Fire1HoldUp))
                    {
                        if (normalAction[InputType.Fire1HoldUp] != null)
                        {
                            for (int i = 0; i < normalAction[InputType.Fire1HoldUp].Count; i++)
                            {
                                Action action = normalAction[InputType.Fire1HoldUp][i];
                                action();
                            }
                            // holding is also cleared after the release is handled, even with no
                            // Fire1HoldUp handlers.
                            holding = false;
                        }
                    }
                }
            }
            else
            {
                // On a short release, the onUI value cached at press or hold time also counts, so
                // a touch lifted after leaving UI still goes to the selected object's UI handler.
                if (ClickOnUI() || OnUI)
                {
                    if (!IgnoreUIOnceInAction)
                    {
                        if (CurrentSelectedGameObject != null && uiNormalAction.ContainsKey(InputType.Fire1Up))
                        {
                            if (uiNormalAction[InputType.Fire1Up] != null && uiNormalAction[InputType.Fire1Up].ContainsKey(CurrentSelectedGameObject) && uiNormalAction[InputType.Fire1Up][CurrentSelectedGameObject] != null)
                            {
                                ActionUI action = uiNormalAction[InputType.Fire1Up][CurrentSelectedGameObject];
                                action(EventData);
                                holding = false;
                                return;
                            }
                        }
                    }
                }
                // The special Fire1Up one-shot runs even when a priority or normal handler runs
                // after it.
                if (specialAction.ContainsKey(InputType.Fire1Up))
                {
                    if (specialAction[InputType.Fire1Up] != null)
                    {
                        ActionUI action = specialAction[InputType.Fire1Up];
                        specialAction[InputType.Fire1Up] = null;
                        action(EventData);
                    }
                }
                if (priorityAction.ContainsKey(InputType.Fire1Up) && priorityAction[InputType.Fire1Up] != null)
                {
                    ActionUI action = priorityAction[InputType.Fire1Up];
                    priorityAction[InputType.Fire1Up] = null;
                    action(EventData);
                    holding = false;
                }
                else
                {
                    if (normalAction.ContainsKey(InputType.Fire1Up))
                    {
                        for (int i = 0; i < normalAction[InputType.Fire1Up].Count; i++)
                        {
                            normalAction[InputType.Fire1Up][i]();
                        }
                        holding = false;
                    }
                }
            }
            // Every release ends hold tracking, whichever branch ran.
            holding = false;
        }
    }

    private void Fire2Down()
    {
        // Fire2 uses the same dispatch as the other buttons: a waiting one-shot priority handler
        // runs, otherwise every normal handler runs.
        if (Input.GetButtonDown("Fire2"))
        {
            if (priorityAction.ContainsKey(InputType.Fire2Down) && priorityAction[InputType.Fire2Down] != null)
            {
                ActionUI action = priorityAction[InputType.Fire2Down];
                priorityAction[InputType.Fire2Down] = null;
                action(EventData);
            }
            else
            {
                if (normalAction.ContainsKey(InputType.Fire2Down))
                {
                    for (int i = 0; i < normalAction[InputType.Fire2Down].Count; i++)
                    {
                        normalAction[InputType.Fire2Down][i]();
                    }
                }
            }
        }
    }

    private void Fire2Up()
    {
        if (Input.GetButtonUp("Fire2"))
        {
            if (priorityAction.ContainsKey(InputType.Fire2Up) && priorityAction[InputType.Fire2Up] != null)
            {
                ActionUI action = priorityAction[InputType.Fire2Up];
                priorityAction[InputType.Fire2Up] = null;
                action(EventData);
            }
            else
            {
                if (normalAction.ContainsKey(InputType.Fire2Up))
                {
                    for (int i = 0; i < normalAction[InputType.Fire2Up].Count; i++)
                    {
                        normalAction[InputType.Fire2Up][i]();
                    }
                }
            }
        }
    }

    private void MouseMove()
    {
        // Stores this frame's axis deltas, which handlers read through GetMouseMoveValue.
        xDealta = Input.GetAxis("Mouse X");
        yDealta = Input.GetAxis("Mouse Y");
        if (xDealta != 0 || yDealta != 0)
        {
            // Swallows the first movement after a multi-touch frame so a two-finger gesture does
            // not produce a move event.
            if (fire2ed)
            {
                fire2ed = false;
                return;
            }
            // Movement over UI is zeroed so GetMouseMoveValue reports no motion, and no handler
            // runs. When UI is ignored, the movement passes through.
            if (ClickOnUI()&&!IgnoreUIOnceInAction)
            {
                xDealta = 0;
                yDealta = 0;
                return;
            }
            else
            {

                if (priorityAction.ContainsKey(InputType.Mouse) && priorityAction[InputType.Mouse] != null)
                {
                    ActionUI action = priorityAction[InputType.Mouse];
                    // Mouse priority handlers fire once like the button ones, so they run only on
                    // the first frame with movement.
                    priorityAction[InputType.Mouse] = null;
                    action(EventData);
                }
                else
                {
                    if (normalAction.ContainsKey(InputType.Mouse))
                    {
                        for (int i = 0; i < normalAction[InputType.Mouse].Count; i++)
                        {
                            normalAction[InputType.Mouse][i]();
                        }
                    }
                }
            }
        }
    }

    private void EscDown()
    {
        // Escape uses the same dispatch, priority once or else the normal list, without any UI
        // check.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (priorityAction.ContainsKey(InputType.EscDown) && priorityAction[InputType.EscDown] != null)
            {
                ActionUI action = priorityAction[InputType.EscDown];
                priorityAction[InputType.EscDown] = null;
                action(EventData);
            }
            else
            {
                if (normalAction.ContainsKey(InputType.EscDown))
                {
                    for (int i = 0; i < normalAction[InputType.EscDown].Count; i++)
                    {
                        Action action = normalAction[InputType.EscDown][i];
                        action();
                    }
                }
            }
        }
    }
    private void EscUp()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (priorityAction.ContainsKey(InputType.EscUp) && priorityAction[InputType.EscUp] != null)
            {
                ActionUI action = priorityAction[InputType.EscUp];
                priorityAction[InputType.EscUp] = null;
                action(EventData);
            }
            else
            {
                if (normalAction.ContainsKey(InputType.EscUp))
                {
                    if (normalAction[InputType.EscUp] != null)
                    {
                        for (int i = 0; i < normalAction[InputType.EscUp].Count; i++)
                        {
                            Action action = normalAction[InputType.EscUp][i];
                            action();
                        }
                    }
                }
            }
        }
    }

    public bool ClickOnUI()
    {
        // Only touch 0 is tested, using its fingerId; with no touches the result is always false.
        if (Input.touchCount > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                return true;
            }
        }
        return false;
    }

    public void GetMouseMoveValue(out Vector2 v2)
    {
        // Returns the values from the last MouseMove call, which are zero when movement happened
        // over UI.
        v2.x = xDealta;
        v2.y = yDealta;
    }

    #region IMsgReceiver 成员
    protected virtual void ReceiveMsg()
    {
        // Subscribes only to GamePause, handled by OnGameFailed; this runs once, when the instance
        // is created.
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    protected virtual void OnGameFailed(object[] paramList)
    {
        // Clears the normal and priority tables but leaves the UI, UI priority and special tables
        // and any stored must action in place. StopAllCoroutines affects only coroutines started
        // on this component.
        normalAction.Clear();
        priorityAction.Clear();
        StopAllCoroutines();
    }

    protected virtual void UnReceiveMsg()
    {
        // Called from OnDestroy to undo the registration made when the instance was created.
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
    #endregion
}
