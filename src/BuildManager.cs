/*
 * Runs placing, selling, upgrading and callback-driven "faker" builds of towers, traps and energy
 * items. A BuildIconClick message stores the selection and spawns a ghost object. MoveBuildGo is
 * then registered on mouse input: it raycasts each time it runs, moves the ghost, tints it red
 * where placement is refused and updates CanBuild. BuildStart, BuildSell, BuildUp or BuildFaker
 * set a mode flag and a duration. Update advances the timer until BuildFinish picks a branch from
 * those flags, and BuildOver then clears the shared state. Init must run first, because it
 * supplies the cameras, masks, UI references and message registration that everything else reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.AI;
using System.Collections;
using DG.Tweening;

//For all buildings　setting & operation
public class BuildManager : MonoBehaviour, IMsgSender, IMsgReceiver
{

    /// <summary>
    /// Assigned in Awake by whichever BuildManager wakes last; Instance just returns it, so it is
    /// null until one has woken.
    /// </summary>
    protected static BuildManager instance;

    /// <summary>
    /// This class never adds to these three lists. They are exposed through Traps, Towers and
    /// Enegries, and entries leave through TrapRemove, TowerRemove and EnergyRemove.
    /// </summary>
    private List<GameObject> towers = new List<GameObject>();
    private List<GameObject> traps = new List<GameObject>();
    private List<GameObject> enegries = new List<GameObject>();

    public static BuildManager Instance
    {
        get
        {
            return instance;
        }
    }

    [HideInInspector]
    public bool isGuidance;

    /// <summary>
    /// Calling GetPrefabInDict with a name returns the prefab to instantiate. GetBuildPrefabOnStart
    /// also calls it with a name and a prefab.
    /// </summary>
    protected LevelManager levelManager; // cache for get buildItemPrefab

    protected GameObject SAM;

    protected PlayerControl SAMCtr;

    protected Camera cam;

    protected Transform canvas;

    protected Camera uiCam;

    /// <summary>
    /// Result of the latest MoveBuildGo raycast. BuildStart, CreateBuild and CreateTrap read it as
    /// the placement point, and BuildOver resets it to a default RaycastHit.
    /// </summary>
    protected RaycastHit Hit;

    [HideInInspector]
    public string currTargetName;
    #region Operational variablle
    /// <summary>
    /// While true, Update runs the timer and the progress bar instead of moving the focus marker.
    /// </summary>
    protected bool inBuilding; // this var for lock mutex operation

    /// <summary>
    /// isSell, isUp and isFakerBuild are each set alone by BuildSell, BuildUp and BuildFaker. When
    /// all three are false, BuildFinish treats the job as a new build and branches on BuildType.
    /// </summary>
    protected bool isSell; // this var determine current build type

    protected bool isUp;

    protected bool isFakerBuild; // this var determine current build type

    /// <summary>
    /// Seconds elapsed in the current operation; the CurrBuildTime setter clamps negative values to
    /// 0.
    /// </summary>
    protected float currBuildTime; // build、sell、up

    protected float buildTime;

    /// <summary>
    /// Tower whose level picks the sell refund or upgrade cost. This class only assigns it through
    /// CurrBuildTowerController.
    /// </summary>
    protected TowerControl currBuildTc;

    protected string currBuildName;

    protected ItemName currItemName;      //only use for send money

    /// <summary>
    /// Ghost instance made by SetBuildGo. It is hidden during construction, activated again by
    /// CreateBuild or CreateTrap, and set to null by BuildOver.
    /// </summary>
    protected GameObject currBuildGo;     //currBuild prefab real time

    /// <summary>
    /// Kept parallel with oriMat: index i of oriMat holds the material of renderer i, so restoring
    /// materials is done by index.
    /// </summary>
    protected List<Renderer> currBuildGoRenderer; // cache for material change

    /// <summary>
    /// Particle renderers are kept out of the material swap; only their layer is changed by
    /// SetLayer.
    /// </summary>
    protected List<Transform> idleEffectTr;       // cache for layer set

    protected List<Material> oriMat; // cache

    /// <summary>
    /// Layer of the ghost root before SetLayer moves its parts to "Above"; CreateBuild and
    /// CreateTrap put it back.
    /// </summary>
    protected LayerMask oriLayer;    // cache

    protected LabType buildType;

    protected int cost;
    #endregion

    protected GameObject smoke0;

    protected GameObject smoke1;

    protected GameObject lvUpEffect;
    [HideInInspector]
    public float realOffestY;

    /// <summary>
    /// Pointer offset in pixels for a 1080-high screen. SetBuildGo scales it, so a 720-high screen
    /// gets 100 / 1080 * 720 ≈ 66.7.
    /// </summary>
    protected float offestY = 100f;

    protected Material redMat;

    protected LayerMask buildMask;

    protected LayerMask trapMask;

    protected LayerMask floorMask;

    /// <summary>
    /// Holds a layer index from NameToLayer, not a bit mask; it is passed to SetLayer as an int.
    /// </summary>
    protected LayerMask aboveLayer;

    /// <summary>
    /// Recomputed by every MoveBuildGo call and cleared by ResetMoveGo and BuildOver; AllowBuild
    /// reports it.
    /// </summary>
    public bool CanBuild { get; set; }

    #region UI Variable
    public Sprite triangleRed;

    public Sprite triangleGreen;

    private RectTransform rect;

    private GameObject buildTipsParent;

    private Image tipsCircle;

    private Image triangleImage;

    private Button cancelBtn;

    private GameObject buildFocusParent;

    private Animator focusAnim;

    private GameObject buildFocusNoParent;

    private Animator focusNoAnim;

    /// <summary>
    /// Triangle marker x positions: it starts at 90 and slides to 57.6 once progress reaches 85%.
    /// </summary>
    private float triangleP0 = 90f;

    private float triangleP1 = 57.6f;

    /// <summary>
    /// Makes the triangle tween start only once per StartBuildTips run.
    /// </summary>
    private bool triangleIsMoved;
    #endregion

    //Base Tower Effect List
    private List<GameObject> BaseEffectList;

    /// <summary>
    /// Indexed like BaseEffectList, one entry per child of the scene's "TowerBase" object.
    /// BaseOriSizeList keeps the starting collider sizes so the enlargement in DisplayBaseEffect
    /// can be undone.
    /// </summary>
    private List<BoxCollider> BaseTrList;

    private List<Vector3> BaseOriSizeList;

    //EndlessMode
    private TowerControllerOperation TowerAC;

    /// <summary>
    /// TowerAC and TrapAC come from SetEndlessOperation. In endless mode they run one frame after a
    /// tower or trap is created.
    /// </summary>
    private TrapControllerOperation TrapAC;

    /// <summary>
    /// Callback for the current BuildFaker job; BuildFinish invokes it once and then clears it.
    /// </summary>
    private OnReached OnReachedAc;

    /// <summary>
    /// While inBuilding is true, Update keeps the progress bar over this transform each frame.
    /// </summary>
    private Transform currTipsTarget;

    public List<GameObject> Traps
    {
        get
        {
            return traps;
        }
    }

    public List<GameObject> Towers
    {
        get
        {
            return towers;
        }
    }

    public List<GameObject> Enegries
    {
        get
        {
            return enegries;
        }
    }

    /// <summary>
    /// Object that BuildSell, BuildUp and BuildFaker act on. Selling destroys the other children of
    /// its parent.
    /// </summary>
    public GameObject SellTarget { get; set; }

    public RaycastHit CurrHit
    {
        get
        {
            return Hit;
        }

        set
        {
            Hit = value;
        }
    }

    public TowerControl CurrBuildTowerController
    {
        get
        {
            return currBuildTc;
        }

        set
        {
            currBuildTc = value;
        }
    }

    public string CurrBuildName
    {
        get
        {
            return currBuildName;
        }

        set
        {
            currBuildName = value;
        }
    }

    public ItemName CurrItemName
    {
        get
        {
            return currItemName;
        }

        set
        {
            currItemName = value;
        }
    }

    public LabType BuildType
    {
        get
        {
            return buildType;
        }

        set
        {
            buildType = value;
        }
    }

    public int Cost
    {
        get
        {
            return cost;
        }

        set
        {
            cost = value;
        }
    }

    public float CurrBuildTime
    {
        get
        {
            return currBuildTime;
        }

        set
        {
            currBuildTime = value;
            // Clamps at zero, so a negative value restarts the timer rather than extending it.
            if (currBuildTime < 0)
            {
                currBuildTime = 0;
            }
        }
    }

    public float BuildTime
    {
        get
        {
            return buildTime;
        }

        set
        {
            buildTime = value;
            // A BuildTime of 0 makes Update finish on the first frame, because 0 >= 0.
            if (buildTime < 0)
            {
                buildTime = 0;
            }
        }
    }

    public bool IsBuilding
    {
        get
        {
            return inBuilding;
        }

        set
        {
            inBuilding = value;
        }
    }

    protected void Awake()
    {
        // Only stores the reference; nothing is usable until Init has run.
        instance = this;
    }
    //Call in GameEntry
    public virtual void Init(LevelManager lvManger, GameObject samGo, PlayerControl playScr, Transform canTr, Camera mainCam, System.Action callBack)
    {
        // The UI lookups below are by child name under the canvas, so renaming those objects
        // breaks Init.
        levelManager = lvManger;

        canvas = canTr;

        uiCam = canvas.Find("UICamera").GetComponent<Camera>();

        SAM = samGo;
        SAMCtr = playScr;

        cam = mainCam;

        // buildMask limits placement rays to Path and TowerBase; floorMask is the fallback so the
        // ghost can still follow the pointer over plain ground.
        buildMask = LayerMask.GetMask(new string[]{ "Path", "TowerBase"});
        trapMask = LayerMask.GetMask(new string[]{ "Trap"});
        floorMask = LayerMask.GetMask(new string[]{ "Floor"});
        aboveLayer = LayerMask.NameToLayer("Above");

        // Material swapped onto the ghost renderers wherever placement is refused.
        redMat = Resources.Load<Material>("Materials/red");

        Transform t = canvas.Find("BuildDurationTips");
        buildTipsParent = t.Find("Bar").gameObject;
        tipsCircle = buildTipsParent.transform.Find("circle").GetComponent<Image>();
        rect = canvas.GetComponent<RectTransform>();

        triangleImage = buildTipsParent.transform.Find("triangle").GetComponent<Image>();

        cancelBtn = buildTipsParent.transform.Find("cancelBtn").GetComponent<Button>();
        // The cancel button on the progress bar aborts the running operation through BuildBeBoken.
        cancelBtn.onClick.AddListener(BuildBeBoken);

        buildFocusParent = t.Find("BuildFocus").gameObject;
        focusAnim = buildFocusParent.GetComponent<Animator>();

        buildFocusNoParent = t.Find("BuildNoFocus").gameObject;
        focusNoAnim = buildFocusNoParent.GetComponent<Animator>();
        //havenot Multiplex
        Transform target = GameObject.Find("TowerBase").transform;
        BaseEffectList = new List<GameObject>();
        BaseTrList = new List<BoxCollider>();
        BaseOriSizeList = new List<Vector3>();
        // Each tower base child must have its effect object as child 0 and a BoxCollider of its
        // own. Its starting size is recorded in the same iteration, so index i lines up in all
        // three lists.
        for (int i = 0; i < target.childCount; i++)
        {
            Transform go = target.GetChild(i);
            BaseEffectList.Add(go.GetChild(0).gameObject);
            BaseTrList.Add(go.GetComponent<BoxCollider>());
            BaseOriSizeList.Add(BaseTrList[i].size);
        }

        // Prefab loading continues over later frames, while the callback below still runs before
        // Init returns.
        StartCoroutine(GetBuildPrefabOnStart());

        ReceiveMsg();

        // One smoke object is made here and reused by every operation; it stays hidden until an
        // operation shows it.
        smoke0 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke0"));
        smoke0.SetActive(false);

        if (callBack != null)
        {
            callBack();
        }
    }

    void Update()
    {
        // Build mode: the timer runs and the bar tracks currTipsTarget. Idle mode: only the
        // click-control focus marker follows the pointer.
        if (inBuilding)
        {
            // BuildFinish starts BuildOver, and BuildOver clears inBuilding before its first
            // yield, so BuildFinish runs once. With BuildTime 2 and a 0.5 s frame step,
            // CurrBuildTime goes 0.5, 1.0, 1.5, 2.0 over four frames and the fifth frame finishes.
            if (CurrBuildTime >= buildTime)
            {
                BuildFinish();
            }
            else
            {
                CurrBuildTime += Time.deltaTime;
            }

            Vector3 target = currTipsTarget.position;
            Vector2 posTarget = RectTransformUtility.WorldToScreenPoint(Camera.main, target);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, posTarget, uiCam, out localPoint);
            buildTipsParent.transform.localPosition = localPoint;
        }
        else
        {
            // Only while a ghost is active and the control type is Click. The focus marker is
            // placed at the pointer and its "In" flag mirrors CanBuild.
            if (MoveGoIsActive() && XmlOperation.GetControlType() == ControlType.Click)
            {
                Vector3 pos = Input.mousePosition;
                Vector2 v2;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, uiCam, out v2);
                buildFocusParent.transform.localPosition = v2;
                buildFocusNoParent.transform.localPosition = v2;
                if (CanBuild)
                {
                    focusAnim.SetBool("In", true);
                }
                else
                {
                    focusAnim.SetBool("In", false);
                }
            }
        }
    }

    protected void OnDestroy()
    {
        UnReceiveMsg();
    }

    /// <summary>
    /// Stores the selection without checking it. SetBuildGo reads CurrBuildName, so
    /// SetSelectionBuild has to run first.
    /// </summary>
    public void SetSelectionBuild(string name, ItemName itemName, LabType type, int cost)
    {
        CurrBuildName = name;
        BuildType = type;
        Cost = cost;
        CurrItemName = itemName;
    }

    //Cursor move tower
    public void SetBuildGo()
    {
        // The ghost starts at (20,20,20) until the first MoveBuildGo call moves it under the
        // pointer.
        GameObject go = Instantiate(levelManager.GetPrefabInDict(CurrBuildName));
        go.transform.position = Vector3.one * 20;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        //Calculate the offest by resolution
        realOffestY = offestY / 1080 * Screen.height;

        // The caches are reused or created, so results from an earlier ghost cannot leak into this
        // one.
        if (currBuildGoRenderer == null)
        {
            currBuildGoRenderer = new List<Renderer>();
        }
        else
        {
            currBuildGoRenderer.Clear();
        }

        if (idleEffectTr == null)
        {
            idleEffectTr = new List<Transform>();
        }
        else
        {
            idleEffectTr.Clear();
        }

        if (oriMat == null)
        {
            oriMat = new List<Material>();
        }
        else
        {
            oriMat.Clear();
        }
        //cache
        currBuildGo = go;
         
        Renderer[] tempRend = currBuildGo.transform.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < tempRend.Length; i++)
        {
            // A renderer that has a ParticleSystem only has its layer changed. Every other
            // renderer joins the material-swap lists, with its current material recorded.
            ParticleSystem idleEffectPs = tempRend[i].GetComponent<ParticleSystem>();
            if (idleEffectPs != null)
            {
                idleEffectTr.Add(tempRend[i].transform);
            }
            else
            {
                currBuildGoRenderer.Add(tempRend[i]);
                oriMat.Add(tempRend[i].material);
            }
        }
        oriLayer = go.layer;

        // Has to come after the loop, because SetLayer walks the lists the loop just filled.
        SetLayer(aboveLayer);

        // From here on the ghost follows mouse input until RemoveNormalAction is called in
        // ResetMoveGo, BuildBeBoken or RemoveMoveBuildGo.
        InputManager.Instance.AddNormalAction(InputType.Mouse, MoveBuildGo);
    }
    //Return the go is moving
    public bool MoveGoIsActive()
    {
        return currBuildGo != null && currBuildGo.activeInHierarchy;
    }

    /// <summary>
    /// Unregisters cursor following, restores the original materials and clears the build
    /// permission. The base effects are hidden only when a tower or energy item is selected.
    /// </summary>
    public void ResetMoveGo()
    {
        InputManager.Instance.RemoveNormalAction(InputType.Mouse, MoveBuildGo);
        //Hide the base effect
        if (BuildType == LabType.TowerItem || BuildType == LabType.EnergyItem)
        {
            DisplayBaseEffect(false, ItemName.Build0);
        }
        // The ghost is kept, not destroyed; only its materials go back to the recorded originals.
        if (currBuildGo != null)
        {
            for (int i = 0; i < currBuildGoRenderer.Count; i++)
            {
                currBuildGoRenderer[i].material = oriMat[i];
            }
        }
        CanBuild = false;

        focusAnim.SetBool("In", false);
    }

    public virtual bool AllowBuild(out RaycastHit rangeHit)
    {
        // With no selection the caller gets a default hit and false. Otherwise it gets the latest
        // MoveBuildGo hit and the CanBuild value from that call.
        rangeHit = new RaycastHit();
        
        if (string.IsNullOrEmpty(CurrBuildName))
        {
            return false;
        }

        rangeHit = Hit;

        return CanBuild;
    }

    /// <summary>
    /// In Drag control the ray starts realOffestY pixels above the pointer, so the ghost is not
    /// hidden under the thumb.
    /// </summary>
    public virtual void MoveBuildGo()
    {
        Vector2 v2 = Input.mousePosition;
		ControlType type = XmlOperation.GetControlType();

		if (type == ControlType.Drag)
		{
			v2.y += realOffestY;
		}

        LayerMask layer;
        layer = buildMask;

        Ray r = cam.ScreenPointToRay(v2);
        bool canBuild = false;

        // The ray reaches 50 units. Tower and energy items need a TowerBase tag on a free base;
        // traps need a PathEnemy tag and room on the path. Any other hit leaves canBuild false.
        if (Physics.Raycast(r, out Hit, 50f, layer))
        {
            switch (BuildType)
            {

                case LabType.TowerItem:
                case LabType.EnergyItem:
                    if (Hit.transform.CompareTag("TowerBase"))
                    {
                        canBuild = CheckForTowerBase();
                    }
                    break;
                case LabType.TrapItem:
                    if (Hit.transform.CompareTag("PathEnemy"))
                    {
                        canBuild = CheckForPath(Hit.point);
                    }
                    break;
            }
            // The ghost follows the hit whether or not placement is allowed, so the red tint shows
            // where it is refused.
            currBuildGo.transform.position = Hit.point;
        }
        else
        {
            // Floor hits only move the ghost and leave canBuild false. If neither ray hits, the
            // ghost stays where it was.
            if (Physics.Raycast(r, out Hit, 50f, floorMask))
            {
                currBuildGo.transform.position = Hit.point;
            }
        }

        for (int i = 0; i < currBuildGoRenderer.Count; i++)
        {
            // Allowed positions show the original materials, refused ones the red material.
            currBuildGoRenderer[i].material = canBuild ? oriMat[i] : redMat;
        }

        CanBuild = canBuild;
    }

    public void BuildStart()
    {
        // Depends on the latest MoveBuildGo hit, since CurrHit.transform gives the tower base.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.ClearBuildSelect);

        if (smoke0 == null)
        {
            smoke0 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke0"));
        }
		// A tower's smoke sits on the base's position and a trap's on the exact hit point. Other
		// types leave the smoke where it last was.
		if (BuildType == LabType.TowerItem)
        {
            smoke0.transform.position = CurrHit.transform.position;
        }
        else if (BuildType == LabType.TrapItem)
        {
            smoke0.transform.position = CurrHit.point; 
        }
        smoke0.SetActive(true);
        // The ghost is hidden during construction; CreateBuild or CreateTrap shows it again.
        currBuildGo.SetActive(false);

        // isSell, isUp and isFakerBuild are not set here; this relies on BuildOver having cleared
        // them after the previous operation.
        inBuilding = true;
        CurrBuildTime = 0;
        BuildTime = MonitorData.Instance.BuildOpercationTime;

        currTipsTarget = smoke0.transform;
        if (BuildType == LabType.TowerItem)
        {
            StartCoroutine(StartBuildTips(smoke0.transform, CurrHit.transform));
        }
        else if (BuildType == LabType.TrapItem)
        {
            StartCoroutine(StartBuildTips(smoke0.transform, smoke0.transform));
        }
        // The Sam_build sound is stopped by BuildOver and by OnGameFailed.
        AudioController.Instance.SoundPlay(AudioName.Sam_build, SAM.transform, true);
    }

    public void BuildSell()
    {
        // Needs SellTarget, and currBuildTc for the refund, set before the call.
        if (smoke0 == null)
        {
            smoke0 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke0"));
        }
        smoke0.transform.position = SellTarget.transform.position;
        smoke0.SetActive(true);

        inBuilding = true;
        isSell = true;
        isUp = false;
        isFakerBuild = false;
        CurrBuildTime = 0;
        BuildTime = MonitorData.Instance.SellOpercationTime;

        currTipsTarget = smoke0.transform;

        StartCoroutine(StartBuildTips(smoke0.transform, SellTarget.transform));
        AudioController.Instance.SoundPlay(AudioName.Sam_buildSell, SAM.transform);
    }

    //This one is use for autoArrow or EleAutoArrow
    public void BuildFaker(OnReached onReachedAc)
    {
        // A new call replaces any earlier callback that never fired.
        OnReachedAc = null;

        OnReachedAc = onReachedAc;

        if (SellTarget != null && SellTarget.name == "TowerBaseLocker")
        {
            if (smoke0 == null)
            {
                smoke0 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke0"));
            }

        }

        smoke0.transform.position = SellTarget.transform.position;
        smoke0.SetActive(true);

        inBuilding = true;
        isFakerBuild = true;
        isSell = false;
        isUp = false;
        CurrBuildTime = 0;
        // Faker jobs use the sell duration from MonitorData.
        BuildTime = MonitorData.Instance.SellOpercationTime;
        // Unlike the other operations, the bar follows SellTarget itself rather than the smoke.
        currTipsTarget = SellTarget.transform;
        StartCoroutine(StartBuildTips(smoke0.transform, SellTarget.transform));
        AudioController.Instance.SoundPlay(AudioName.Sam_buildSell, SAM.transform);
    }

    public void BuildUp()
    {
        if (smoke0 == null)
        {
            smoke0 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke0"));
        }
        smoke0.transform.position = SellTarget.transform.position;
        smoke0.SetActive(true);

        inBuilding = true;
        isSell = false;
        isUp = true;
        isFakerBuild = false;
        CurrBuildTime = 0;
        BuildTime = MonitorData.Instance.UpOpercationTime;

        currTipsTarget = smoke0.transform;

        // Passing true makes StartBuildTips show the level-up effect after the bar closes.
        StartCoroutine(StartBuildTips(smoke0.transform, SellTarget.transform, true));
        AudioController.Instance.SoundPlay(AudioName.Sam_buildSell, SAM.transform);
    }

    protected IEnumerator BuildOver()
    {
        // Reset 
        inBuilding = false;
        isSell = false;
        isUp = false;
        isFakerBuild = false;

        focusAnim.SetBool("In", false);

        CanBuild = false;

        currBuildGo = null;
        currBuildGoRenderer = null;
        idleEffectTr = null;
        currBuildName = null;

        CurrHit = new RaycastHit();

        AudioController.Instance.SoundStop(AudioName.Sam_build, SAM.transform);

        // The 0.35 s delay lets the smoke and progress bar stay visible briefly after the job
        // ends.
        yield return Yielders.GetWaitForSeconds(0.35f);

        if (smoke0 != null)
        {
            smoke0.SetActive(false);
        }

        if (buildTipsParent.activeInHierarchy)
        {
            buildTipsParent.SetActive(false);
        }
    }


    //Finish Sell/Up/New build
    protected virtual void BuildFinish()
    {
        //Sell
        if (isSell)
        {
            smoke0.SetActive(false);

            //清除地基
            Transform target = SellTarget.transform.parent;
            // Every child of the sell target's parent is destroyed except the one named
            // "TowerBaseEffect". The base is left with one child, which is what CheckForTowerBase
            // and DisplayBaseEffect treat as a free base.
            for (int i = 0; i < target.childCount; i++)
            {
                if (target.GetChild(i).name != "TowerBaseEffect")
                {
                    Destroy(target.GetChild(i).gameObject);
                }
            }

            // Refund by level: 1 gives Sold1, 2 gives Sold2, and any other value gives Sold3.
            int lv = currBuildTc.GetCurrLv();
            int cost = 0;
            if (lv == 1)
            {
                cost = currBuildTc.GetLvConfig().Sold1;
            }
            else if (lv == 2)
            {
                cost = currBuildTc.GetLvConfig().Sold2;
            }
            else
            {
                cost = currBuildTc.GetLvConfig().Sold3;
            }
            QMsgDispatcher.SendGlobalMsg(this, MsgName.DismantleValue, cost);
            AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform);
        }
        //Level up
        else if (isUp)
        {
            smoke0.SetActive(false);

            // The level rises before the cost is read, so going from level 1 to 2 charges Cost2.
            currBuildTc.LevelUp();

            int lv = currBuildTc.GetCurrLv();
            int costLv = 0;
            BuildLvConfig tempLvConfig = currBuildTc.GetLvConfig();

            if (lv == 1)
            {
                costLv = tempLvConfig.Cost1;
            }
            else if (lv == 2)
            {
                costLv = tempLvConfig.Cost2;
            }
            else
            {
                costLv = tempLvConfig.Cost3;
            }
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildEnergyPay, costLv, BuildType, CurrItemName);
            AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform);
        }
        //BuildFaker
        else if (isFakerBuild)
        {
            smoke0.SetActive(false);

            // The second smoke is made on first use and reused after that.
            if (smoke1 == null)
            {
                smoke1 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke1"));
                smoke1.AddComponent<ParticleAutoDestruction>();
            }
            smoke1.SetActive(true);
            smoke1.transform.position = smoke0.transform.position;

            if (OnReachedAc != null)
            {
                OnReachedAc();
                OnReachedAc = null;
            }
            AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform);
        }
        //New build
        else if (BuildType == LabType.TowerItem)
        {
            CreateBuild(Hit);
        }
        else if (BuildType == LabType.TrapItem)
        {
            CreateTrap(Hit);
        }

        // Runs after every branch, so each operation ends with the same reset.
        StartCoroutine(BuildOver());
    }

    //Cancel build
    public void BuildBeBoken()
    {
        // Clears inBuilding at once through BuildOver, which stops the timer and makes the first
        // StartBuildTips loop exit when the bar hides.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildBoken);

        if (currBuildGo != null)
        {
            Destroy(currBuildGo);
        }
        InputManager.Instance.RemoveNormalAction(InputType.Mouse, MoveBuildGo);
        StartCoroutine(BuildOver());
    }

    public void CreateBuild(RaycastHit hit)
    {
        //TrackEvent
        TrackEvent.Instance.TrackBuildItem(CurrItemName, levelManager.CurrLevel + 1, levelManager.CurrRoundNumber, MonitorData.Instance.difficulty);

        // hit.transform is the tower base. The ghost is parented to it at local zero and turned by
        // the base's Direction euler angles, or not turned when there is none.
        GameObject parent = hit.transform.gameObject;
        Direction dic = parent.GetComponent<Direction>();
        Quaternion qua = Quaternion.identity;
        if (dic != null)
        {
            qua = Quaternion.Euler(dic.direction);
        }

        currBuildGo.transform.localScale = Vector3.one;
        currBuildGo.transform.SetParent(parent.transform);
        currBuildGo.transform.localPosition = Vector3.zero;
        SetLayer(oriLayer);
        // Removes the "(Clone)" suffix that Instantiate adds to the name.
        currBuildGo.name = currBuildGo.name.Replace("(Clone)", string.Empty);
        currBuildGo.transform.localRotation = qua;

        TowerControl tControl = currBuildGo.GetComponent<TowerControl>();
        // TowerControl, Combat, the collider and the NavMeshObstacle are all enabled only now, so
        // the ghost took no part in the game while it was being dragged.
        tControl.enabled = true;

        Combat combat = currBuildGo.GetComponent<Combat>();
        combat.enabled = true;

        currBuildGo.GetComponent<Collider>().enabled = true;

        // The endless-mode callback is deferred one frame by YieldWithOperction, after the
        // components enabled here are active.
        if (levelManager.isEndleddMode && TowerAC != null)
        {
            StartCoroutine(YieldWithOperction(tControl));
        }

        // NavMesh 
        NavMeshObstacle ovs = currBuildGo.GetComponent<NavMeshObstacle>();
        ovs.enabled = true;
        // NavMesh size change
        DOTween.To(() => ovs.size, x => ovs.size = x, Vector3.one, 0.5f);
        
        if (smoke1 == null)
        {
            smoke1 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke1"));
            smoke1.AddComponent<ParticleAutoDestruction>();
        }

        smoke1.SetActive(true);
        smoke0.SetActive(false);
        smoke1.transform.position = parent.transform.position;
        currBuildGo.SetActive(true);

        // The charge uses the cost stored by SetSelectionBuild, together with the type and item.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildEnergyPay, cost, BuildType, CurrItemName);

        AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform);
    }

    protected void CreateTrap(RaycastHit hit)
    {
        TrackEvent.Instance.TrackBuildItem(CurrItemName, levelManager.CurrLevel + 1, levelManager.CurrRoundNumber, MonitorData.Instance.difficulty);

        SetLayer(oriLayer);
        // Traps are placed in world space at the hit point and, unlike towers, are not parented.
        GameObject go = currBuildGo;
        go.name = go.name.Replace("(Clone)", string.Empty);
        go.transform.localScale = Vector3.one;

        go.transform.position = Hit.point;

        QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildEnergyPay, cost, BuildType, CurrItemName);

        TrapControl tControl = go.GetComponent<TrapControl>();
        tControl.enabled = true;

        Combat combat = go.GetComponent<Combat>();
        combat.enabled = true;

        go.GetComponent<Collider>().enabled = true;

        if (smoke1 == null)
        {
            smoke1 = Instantiate(levelManager.GetPrefabInDict("Prefabs/Build/Smoke1"));
            smoke1.AddComponent<ParticleAutoDestruction>();
        }

        smoke1.SetActive(true);
        smoke0.SetActive(false);
        currBuildGo.SetActive(true);

        smoke1.transform.position = hit.point;
        if (levelManager.isEndleddMode && TrapAC != null)
        {
            StartCoroutine(YieldWithOperction(tControl));
        }

        AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform);
    }

    protected IEnumerator StartBuildTips(Transform smoke, Transform followTarget, bool UpUI = false)
    {
        // Phase one: progress is CurrBuildTime / BuildTime until it reaches 1 or the bar is
        // hidden. Phase two: the bar stays over the target for 0.2 s more before it closes.
        tipsCircle.fillAmount = 0f;
        buildTipsParent.gameObject.SetActive(true);

        triangleIsMoved = false;

        Vector3 v3 = triangleImage.transform.localPosition;

        v3.x = triangleP0;
        triangleImage.transform.localPosition = v3;
        triangleImage.sprite = triangleRed;

        float t = 0f;
        while (t < 1 && buildTipsParent.activeInHierarchy)
        {
            t = CurrBuildTime / BuildTime;
            tipsCircle.fillAmount = t;
            // At 85% the triangle slides for 0.1 * BuildTime and then turns green. With BuildTime
            // 2, that is at 1.7 s and the slide takes 0.2 s, ending at 1.9 s.
            if (t >= 0.85f && !triangleIsMoved)
            {
                triangleIsMoved = true;
                triangleImage.transform.DOLocalMoveX(triangleP1, 0.1f * BuildTime).OnComplete(() => 
                    {
                        triangleImage.sprite = triangleGreen;
                    }
                );
            }
            // The smoke is moved onto the target each frame, so it follows a moving target.
            smoke.position = followTarget.position;
            Vector2 posTarget = RectTransformUtility.WorldToScreenPoint(Camera.main, followTarget.position);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, posTarget, uiCam, out localPoint);
            buildTipsParent.transform.localPosition = localPoint;
            yield return null;
        }

        t = 0f;
        while (t < 0.2f && followTarget != null)
        {
            t += Time.deltaTime;
            Vector2 posTarget = RectTransformUtility.WorldToScreenPoint(Camera.main, followTarget.position);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, posTarget, uiCam, out localPoint);
            buildTipsParent.transform.localPosition = localPoint;
            yield return null;
        }

        // If BuildOver or a cancel already hid the bar, it is not hidden again and no level-up
        // effect appears.
        bool isAc = buildTipsParent.activeInHierarchy;
        if (isAc)
        {
            buildTipsParent.SetActive(false);
        }

        if (UpUI && isAc)
        {
            SetLvUpEffect(smoke);
        }
    }

    protected IEnumerator YieldWithOperction(TowerControl tc)
    {
        // Waits one frame so the new tower is set up before the endless callback sees it.
        yield return null;
        if (TowerAC != null)
        {
            TowerAC(tc);
        }
    }

    protected IEnumerator YieldWithOperction(TrapControl tr)
    {
        yield return null;
        if (TrapAC != null)
        {
            TrapAC(tr);
        }
    }

    public void SetEndlessOperation(TowerControllerOperation tcAc, TrapControllerOperation trAc)
    {
        TowerAC = tcAc;
        TrapAC = trAc;

    }

    public void BuffAllBuild(int instanceID, float value)
    {
        // Works only by broadcasting BroadcastBuildAtkBuff with the instance id and value; no list
        // is walked here.
        QMsgDispatcher.SendGlobalMsg(this, MsgName.BroadcastBuildAtkBuff, instanceID, value);

    }

    public void TrapRemove(GameObject sender)
    {
        // A sender that is not in the list is ignored.
        if (Traps.Contains(sender))
        {
            Traps.Remove(sender);
        }
    }

    public void TowerRemove(GameObject sender)
    {
        if (Towers.Contains(sender))
        {
            Towers.Remove(sender);
        }
    }


    public void EnergyRemove(GameObject sender)
    {
        if (enegries.Contains(sender))
        {
            enegries.Remove(sender);
        }
    }

    protected void SetLvUpEffect(Transform target)
    {
        // Made on first use under the level manager's transform and reused after that.
        if (lvUpEffect == null)
        {
            GameObject go = Resources.Load<GameObject>("Prefabs/Effect/LvUpEffect");
            lvUpEffect = Instantiate(go, levelManager.transform, false);
            lvUpEffect.name = lvUpEffect.name.Replace("(Clone)", string.Empty);
        }
        lvUpEffect.transform.position = target.position;
        lvUpEffect.gameObject.SetActive(true);
    }

    protected void DisplayBaseEffect(bool d, ItemName itemName)
    {
        if (d)
        {
            // Only free bases, whose only child is the effect, light up and have their collider
            // scaled by TowerBaseScaleAtBuild. The grandchild at index 1 of the effect's first
            // child is shown only for HeavyLaser.
            for (int i = 0; i < BaseEffectList.Count; i++)
            {
                if (BaseEffectList[i] != null && BaseEffectList[i].transform.parent.childCount == 1)
                {
                    BaseEffectList[i].SetActive(true);

                    Vector3 v3 = BaseTrList[i].size;
                    v3 *= MonitorData.Instance.TowerBaseScaleAtBuild;
                    BaseTrList[i].size = v3;

                    Transform temp = BaseEffectList[i].transform.GetChild(0).GetChild(1);
                    temp.gameObject.SetActive(itemName == ItemName.HeavyLaser);
                }
            }
        }
        else
        {
            // Sizes are restored from BaseOriSizeList rather than divided back, so repeated
            // scaling is undone by a single call.
            for (int i = 0; i < BaseEffectList.Count; i++)
            {
                if (BaseEffectList[i] != null)
                {
                    BaseEffectList[i].SetActive(false);
                    BaseTrList[i].size = BaseOriSizeList[i];
                }
            }
        }
    }

    public LabType GetBuildTypeWithName(string buildName)
    {
        // Unlisted names, including null, fall to the default branch and are treated as
        // EnergyItem.
        switch (buildName)
        {
            case "AlphaLaserGun":
            case "FreezeLaser":
            case "GhostRadar":
            case "HeavyLaser":
            case "Highshot":
            case "SuperLaserGun":
            case "SuperMotorfan":
            case "VirusShooter":
            case "ShockNovaMachine":
            case "FrostCreater":
                {
                    return LabType.TowerItem;
                }
            case "Caltrops":
            case "CorpseFlower":
            case "FireHot":
            case "Jack":
            case "Perfume":
            case "Portal":
            case "ScarecrowI":
            case "Teddy":
                {
                    return LabType.TrapItem;
                }
            default:
                {
                    return LabType.EnergyItem;
                }
        }
    }

	public void RemoveMoveBuildGo()
	{
		// Unlike ResetMoveGo, this one destroys the ghost and drops the renderer and particle
		// caches.
		QMsgDispatcher.SendGlobalMsg(this, MsgName.ClearBuildSelect);
		InputManager.Instance.RemoveNormalAction(InputType.Mouse, MoveBuildGo);
		Destroy(currBuildGo);
		currBuildGoRenderer = null;
		idleEffectTr = null;
        
	}

    #region My methods
    public void SetLayer(int lay)
    {
        // Needs currBuildGoRenderer to be filled, as SetBuildGo does. It changes the layer of each
        // renderer object and each particle transform, not the root object separately.
        for (int i = 0; i < currBuildGoRenderer.Count; i++)
        {
            currBuildGoRenderer[i].gameObject.layer = lay;
        }
        if (idleEffectTr != null)
        {
            for (int i = 0; i < idleEffectTr.Count; i++)
            {
                idleEffectTr[i].gameObject.layer = lay;
            }
        }
    }

    // 获取所有塔和陷阱的预制体
    protected IEnumerator GetBuildPrefabOnStart()
    {
        // Each load is followed by a one-frame yield, which spreads the work across frames.
        levelManager.GetPrefabInDict("Prefabs/Build/Smoke0");
        yield return null;
        levelManager.GetPrefabInDict("Prefabs/Build/Smoke1");
        yield return null;

		Dictionary<ItemName, string> buildDict = XmlOperation.LoadSeletionBuildInfo();

        GameObject prefab = null;
        string path = string.Empty;
        foreach (string buildName in buildDict.Values)
        {
            // Entries named "Null" are skipped. Energy names cost a frame but load nothing in this
            // loop.
            if (!buildName.Equals("Null"))
            {
                LabType type = GetBuildTypeWithName(buildName);
                if (type == LabType.TowerItem)
                {
                    path = "Prefabs/Build/Tower/" + buildName;
                    prefab = Resources.Load<GameObject>(path);
                    levelManager.GetPrefabInDict(buildName, prefab);
                }
                else if (type == LabType.TrapItem)
                {
                    path = "Prefabs/Build/Trap/" + buildName;
                    prefab = Resources.Load<GameObject>(path);
                    levelManager.GetPrefabInDict(buildName, prefab);
                }
                yield return null;
            }
        }

        // These three default prefabs are cached whatever the saved selection holds.
        prefab = Resources.Load("Prefabs/Build/Tower/AlphaLaserGun") as GameObject;
        levelManager.GetPrefabInDict("AlphaLaserGun", prefab);
        yield return null;
        prefab = Resources.Load("Prefabs/Build/Trap/ScarecrowI") as GameObject;
        levelManager.GetPrefabInDict("ScarecrowI", prefab);
        yield return null;
        prefab = Resources.Load("Prefabs/Build/EnergyMachine/EnergyMachineI") as GameObject;
        levelManager.GetPrefabInDict("EnergyMachineI", prefab);
    }

    //当创建planner时，需要让创建中的go消失，并且重置数据
    protected void OnCancelBuild(params object[] paramList)
    {
        // Keeps the ghost and only restores its materials, hides the base effects for tower and
        // energy types, and clears CanBuild.
        ResetMoveGo();
    }

    //这时候 显示go 和 设置初始化 塔的数据 创建时需要重置
    protected void OnBuildIconClick(params object[] paramList)
    {
        // The message parameters must come in the order name, item, type, cost, with those exact
        // types, or the casts throw.
        string name = (string)paramList[0];
        ItemName itemName = (ItemName)paramList[1];
        LabType labType = (LabType)paramList[2];
        int cost = (int)paramList[3];
        SetSelectionBuild(name, itemName, labType, cost);
        SetBuildGo();

        // Traps go on the path, so only tower and energy items show the free-base effects.
        if (labType == LabType.EnergyItem || labType == LabType.TowerItem)
        {
            DisplayBaseEffect(true, itemName);
        }
    }

    protected bool CheckForPath(Vector3 hitPosition)
    {
        // A sphere of radius 0.55 is swept 0.55 upward from the hit, against the Trap layer only.
        RaycastHit[] hitTraps = Physics.SphereCastAll(hitPosition, 0.55f, Vector3.up, 0.55f, trapMask);

        if (hitTraps == null || hitTraps.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < hitTraps.Length; i++)
        {
            float dis = Vector3.Distance(hitPosition, hitTraps[i].transform.position);

            // Only a visible trap within TrapColliderCheck blocks placement; farther or invisible
            // traps do not.
            if (dis <= MonitorData.Instance.TrapColliderCheck)
            {
                TrapControl trapTemp = hitTraps[i].transform.GetComponent<TrapControl>();

                if (!trapTemp.isInvisible)
                {
                    return false;
                }
            }
        }

        return true;
    }

    protected bool CheckForTowerBase()
    {
        // A base whose only child is its effect has nothing built on it.
        if (Hit.transform.childCount == 1)
        {
            return true;
        }
        return false;
    }

    //Stop building when the game is paused
    protected void OnGameFailed(params object[] paramList)
    {
        // Registered for GamePause. It stops the build sound, resets the ghost, stops every
        // coroutine including a pending BuildOver, and disables the component so Update stops.
        if (AudioController.Instance.HasSound(AudioName.Sam_build, SAM.transform))
            AudioController.Instance.SoundStop(AudioName.Sam_build, SAM.transform);
        ResetMoveGo();
        StopAllCoroutines();
        enabled = false;
    }
    #endregion

    #region Notification
    /// <summary>
    /// Registered at the end of Init and removed in OnDestroy through UnReceiveMsg.
    /// </summary>
    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.CancelBuild, OnCancelBuild);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BuildIconClick, OnBuildIconClick);
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
    }

    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.CancelBuild);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BuildIconClick);
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
    }
    #endregion
}
