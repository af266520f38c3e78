/*
 * Runs the player hero: Init wires the component into its Combat callbacks, input handlers and
 * global messages, and InitSkillMoudle creates the skill module. Update then drives a state
 * machine over State. On frames where levelManager.GetFrame() equals the value captured at Init,
 * it also picks a target and runs passive skills. Animation events fire bullets through bulletCon,
 * or pass the skill parameters saved by UseHeroSkill on to SkillMoudle. Click handlers turn scene
 * clicks into movement, attacks, tower selection or building through BuildManager. Death switches
 * to the Dead state, and resurrection keeps Update paused through inResurrection until BackToFight
 * clears it.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes Unity add a Combat component when this script is added in the editor; Init still uses the
/// Combat passed in as cb.
/// </summary>
[RequireComponent(typeof(Combat))]
public class PlayerControl : MonoBehaviour ,IMsgReceiver,IMsgSender
{
	#region fields
	/// <summary>
	/// 角色一级动态组件引用
	/// </summary>
	protected Camera		  	cam;
	protected Animator 			animator;
	protected NavMeshAgent 		agent;
	protected Combat 			combat;
	protected SkillMoudle 		skillMoudle;
	protected LevelManager 		levelManager;
	protected ShowMode 			showMode;
	protected Transform 		canvas;
	protected SkinnedMeshRenderer skin;
	protected Transform 		handTr;
	/// <summary>
	/// Fetched from the main camera in Init; MoveWithMouse and MoveCameraOver use it to start,
	/// drive and stop drag camera movement.
	/// </summary>
	protected CameraDeltaMove	camScr;
	#endregion

	#region [public]
	#region [属性]
	[Tooltip("复活时间")]
	public float			ResurgenceTime	= 2.0f;
	[HideInInspector]
	public float			deadTime		= 0.5f;
	[Tooltip("互动提示距离")]
	public float			interactionTipsDistance = 1.0f;
	[Tooltip("子弹飞行速度")]
	public float			bulletFlySpeed 	= 8.0f;
	[Tooltip("子弹飞行速度")]
	public float			SkillBulletFlySpeed 	= 16.0f;
	[Tooltip("人物状态")]
	public CharacterState 	state;
	[Tooltip("当前人物等级")]
	public int				currLv;
	[Tooltip("开火位置")]
	public Transform 		firePosition;
	[Tooltip("子弹自己特效预制件")]
	public GameObject		hitEffectPrefab				= null;
	[HideInInspector]
	public BulletControl 	bulletCon;
	[HideInInspector]
	public BulletControl 	lastUsedBulletCon;
	[HideInInspector]
	public BulletControl 	normalBullet;
	[HideInInspector]
	public BulletControl 	skillBullet;
	#endregion

	#region [方法]
	#region [get]
	[HideInInspector]
	public GameObject	NearestEnemy { get; set; }

	/// <summary>
	/// The setter is protected, so state changes from outside go through the public state methods
	/// below.
	/// </summary>
	public CharacterState State{ 
	get{
			return state;
		}
		protected set{
			state = value;
		}
	}
	#endregion

	#region [set]
	#endregion
	#endregion

	#region [事件回调]
	#endregion
	#endregion

	#region [protected]
	#region [字段]
	/// <summary>
	/// Set in Init to five layers; ClickSceneObject only raycasts against these and then branches
	/// on the hit's tag.
	/// </summary>
	protected LayerMask 	LayerMaskSelection;				// 组件碰撞层级
	protected Collider 		samCollider;					// 组件碰撞盒
	/// <summary>
	/// Zero means the agent's base speed is not captured yet; SetMoveSpeed records it on first use.
	/// </summary>
	protected float 		originalSpeed 				= 0;// 组件原始速度
	/// <summary>
	/// Enemy chosen by a click; Update prefers it over the automatic search while it is within
	/// attack range.
	/// </summary>
	protected GameObject 	FocusEnemy;
	protected Combat 		FocusCombat;
	protected HeroFocusTag 	focusTag;
	protected Transform 	currTowerTarget;				// 当前的塔对象
	protected NavMeshObstacle targetObs;					// NavMeshObstacle
	protected TowerSeletion seletionUI;						// 塔的选择界面
	protected ObjectRange 	objRange;						// 范围显示器
	/// <summary>
	/// Vertical gap limit for targeting. The search and OnClickEnemy need a gap below 3, while an
	/// existing NearestEnemy is only dropped above 3.
	/// </summary>
	protected float 		heightDifference 			= 3f;
	/// <summary>
	/// Scratch values for the Moving arrival check in Update.
	/// </summary>
	protected Vector3		poA							= Vector3.one;
	protected Vector3 		poB 						= Vector3.one;
	/// <summary>
	/// While true, Update returns at once; Resurgence sets it and BackToFight clears it.
	/// </summary>
	protected bool 			inResurrection;
	/// <summary>
	/// Last value passed to SetAtkBuff, added on top of AttackMax when attack is recomputed.
	/// </summary>
	private int 			atkBuff;
	/// <summary>
	/// theId through theConfig hold a skill cast until its animation event; theId 0 means nothing
	/// is pending.
	/// </summary>
	private int 			theId;
	private Vector3 		theDir;
	private Vector3 		thePointPosition;
	private SkillDataConfig theConfig;
	/// <summary>
	/// Picked in OnAttackBegin by bullet type and played at the target by NormalAttackAction.
	/// </summary>
	private AudioName 		hitAudioName;
	private GameObject 		resurgenceEffect;
	/// <summary>
	/// Frame value captured in Init; Update does target selection and passive skills only when
	/// levelManager.GetFrame() matches it.
	/// </summary>
	protected int 			GetFrame;
	/// <summary>
	/// Hit callback handed to the bullet on each shot; Init sets it to NormalAttackAction.
	/// </summary>
	public Action 			attackAction;

	/// <summary>
	/// Screen-pixel distance the pointer must move after a press before the drag becomes a camera
	/// move; Init overwrites it from MonitorData.
	/// </summary>
	public float 					moveLimit					= 50;
	/// <summary>
	/// True from the moment the drag threshold is passed until MoveCameraOver. It blocks scene
	/// clicks and build placement, so a release that ends a drag does not count as a click.
	/// </summary>
	protected bool					isMovingCamera;
	/// <summary>
	/// Screen position recorded at the press that may start a camera drag.
	/// </summary>
	protected Vector3				clickPoint;
	/// <summary>
	/// Tower control of the currently opened tower, read by DisplayInfomation.
	/// </summary>
	private TowerControl 			currTc;
	/// <summary>
	/// Callback stored by GotoEndlessOperation and handed to BuildFaker.
	/// </summary>
	private OnReached 				OnReachedAc;
    /// <summary>
    /// Health bar created on first use by SetSamBlood.
    /// </summary>
    public UIInfoPanel				blood;
    protected MissionTipsIcon       missTips;
    protected ClickPoint            currClickPoint;
    /// <summary>
    /// Behaviour on the skill bullet object; its Play is hooked into each skill shot.
    /// </summary>
    private BulletBehaviour bb ;
	/// <summary>
	/// Invincibility effect, created once and then toggled.
	/// </summary>
	protected GameObject            shield;
    /// <summary>
    /// Reused scratch vector; LookAt and CheckTargetTransformAngle both overwrite it.
    /// </summary>
    private Vector3 				lookAtV3 					= new Vector3();

    #endregion

    #region [方法]
    #region [委托]
    /// <summary>
    /// One-shot arrival callback. Update invokes it when a Moving agent arrives and then clears it,
    /// or goes idle if none is set. Click handlers null it before adding, so only one handler is
    /// held.
    /// </summary>
    protected virtual event OnReached onReached;
	#endregion 
    #region [get]
    #endregion

    #region [set]
    #endregion
    #endregion

    #region [事件回调]
    #endregion
    #endregion
    #region [SkillValue]
    /// <summary>
    /// Stores the cast for the animation event to use; mousePoint is only used by the caller for
    /// facing and is not stored.
    /// </summary>
    protected void SaveCurrSkillValue(Vector3 mousePoint,int id,Vector3 dir,Vector3 pointPosition,SkillDataConfig config)
	{
		theId			= id;
		theDir			= dir;
		thePointPosition= pointPosition;
		theConfig		= config;
	}
	/// <summary>
	/// Resetting theId to 0 makes the Begin events skip, so a repeated event cannot cast the same
	/// skill twice.
	/// </summary>
	protected void ClearCurrSkillValue()
	{
		theId				= 0;
		theDir				= new Vector3();
		thePointPosition	= new Vector3();
		theConfig			= null;
	}
    #endregion

    #region [模板方法]
    #region [Init]
    /// <summary>
    /// Order matters here: combat must be assigned before callbacks are added, currLv must load
    /// before SetHeroInfo indexes by it, levelManager must be set before showMode and GetFrame are
    /// read, and canvas before ClickPointManager is found.
    /// </summary>
    public virtual void Init(LevelManager lvM, Transform canvasT, Camera mainCam, Combat cb, float samAtkEfficiency, Animator am, Action callBack)
	{
		moveLimit				= MonitorData.Instance.SAMDragLimit;
		ReceiveMsg();
		cam						= mainCam;

        camScr                  = cam.GetComponent<CameraDeltaMove>();
        levelManager			= lvM;
		canvas					= canvasT;
		combat					= cb;
		// Death, body-position and damage hooks on Combat route back into DeadCb, GetModePosition
		// and BeHit.
		combat.AddDeadCallBack (DeadCb);
		combat.AddModePositionCallBack (GetModePosition);
		combat.AddAfterTakeDamageCallBack (BeHit);
		attackAction			= NormalAttackAction;

		animator				= am;
		agent					= GetComponent<NavMeshAgent>();

		currLv					= XmlOperation.LoadHeroInfoData () [HeroInfomationType.Level];
		SetHeroInfo (samAtkEfficiency);
		// SetSamBlood runs on the first damage only; it builds the health bar and then swaps
		// itself for DisplayHealth.
		combat.AddAfterTakeDamageCallBack (SetSamBlood);
		combat.AddAfterHitCallBack (KillEnemy);

		LayerMaskSelection		= LayerMask.GetMask("Enemy", "Path", "TowerBase","EndlessOperation","Floor");
		showMode				= levelManager.GetComponent<ShowMode> ();
		CommonClick ();

		samCollider				= GetComponent<Collider>();
		GetFrame				= levelManager.GetFrame ();
        // Needs a "HeroBullet" child. normalBullet shares this controller, so
        // ActiveSkillBullet(false) can restore it.
        GameObject obj			= transform.Find("HeroBullet").gameObject;
        bulletCon				= gameObject.AddComponent<BulletControl>();
        bulletCon.InitWithHero(obj, hitEffectPrefab, levelManager.transform, firePosition, bulletFlySpeed, null, 0);
        normalBullet = bulletCon;
		currClickPoint			= canvas.Find ("ClickPointManager").GetComponent<ClickPoint> ();

			
		if (callBack != null) {
			callBack ();
		}

    }

	/// <summary>
	/// Creates a new root object for the module. This must run before Update reaches a matching
	/// frame, since Update calls skillMoudle.UsePassiveSkill, and before any skill method.
	/// </summary>
	public virtual SkillMoudle InitSkillMoudle(SkillDescrConfig Skill1Descr,SkillDataConfig skill1data,SkillDescrConfig Skill2Descr,SkillDataConfig skill2data,float samCoolDownEfficiency,bool isChallenge=false)
	{
		skillMoudle = new GameObject ("SkillMoudle").AddComponent<SkillMoudle> ();
		skillMoudle.Init (gameObject,this,combat,cam,Skill1Descr,skill1data,Skill2Descr,skill2data,samCoolDownEfficiency,isChallenge);
		return skillMoudle;
	}
	#endregion

	#region [Skill]
	/// <summary>
	/// Routes a cast by id. For ids 1, 5, 3, 7 and 8 it saves the parameters and fires an animator
	/// trigger, leaving the cast to a Begin animation event. Id 4 casts at once and also fires
	/// "Buff". Any other id does nothing. An exactly zero health blocks all casts.
	/// </summary>
	public void UseHeroSkill(Vector3 mousePoint, int id, Vector3 dir, Vector3 pointPosition,SkillDataConfig config)
	{
		if (combat.Health == 0)
		{
			Debug.Log ("Health == 0");
			return;
		}
		switch (id) {
		// Id 1 enters HardCodeSkill, which also blocks ClickSceneObject, and faces pointPosition;
		// ids 5, 7 and 8 face mousePoint instead.
		case 1:
			SaveCurrSkillValue (mousePoint, id, dir, pointPosition, config); 
			HardCodeSkillState ();
			transform.LookAt (pointPosition);
			animator.SetBool ("Move", false);
			animator.SetBool ("Attack", false);
			animator.SetBool ("AttackHold", false);
			animator.SetTrigger ("HardCodeSkill");
			break;
		case 5:
			SaveCurrSkillValue (mousePoint, id, dir, pointPosition, config); 
			transform.LookAt (mousePoint);
			SkillState ();
			animator.SetBool ("Move", false);
			animator.SetTrigger ("Skill");
			break;
		// Id 3 keeps the current state and facing; it only interrupts attacking.
		case 3:
			SaveCurrSkillValue (mousePoint, id, dir, pointPosition, config); 
			animator.SetBool ("Attack", false);
			animator.SetBool ("AttackHold", false);
			animator.SetTrigger ("ShootUp");
			break;
		case 4:
			SaveCurrSkillValue (mousePoint, id, dir, pointPosition, config); 
			animator.SetBool ("Attack", false);
			animator.SetBool ("AttackHold", false);
			animator.SetTrigger ("Buff");
			skillMoudle.UseHeroSkill (theId, theDir, thePointPosition, firePosition, theConfig);
			break;
		case 7:
		case 8:
			SaveCurrSkillValue (mousePoint, id, dir, pointPosition, config); 
			transform.LookAt (mousePoint);
			SkillState ();
			animator.SetBool ("Move", false);
			animator.SetBool ("Attack", false);
			animator.SetBool ("AttackHold", false);
			animator.SetTrigger ("Throw");
			break;
		}
	}
	#endregion 
	#region [Creat]
	/// <summary>
	/// Sets current and maximum health and base stats from the level row. Attack has no buff here:
	/// Atk 100 with efficiency 1.2 gives both AttackOri and AttackMax 120.
	/// </summary>
	protected void SetHeroInfo(float samAtkEfficiency)
    {
		HeroDataHolder holder		= JsonOperation.ReadHeroDataHolder();
		HeroDataConfig heroConfig	= holder.AttributeData[currLv-1];
		combat.SetHealth(heroConfig.Health, heroConfig.Health);
		combat.AlertDistance		= holder.AlertDistance;
		combat.AttackDistance		= holder.AttackDistance;
		combat.AtkSpeedOri			= holder.AttackInterval;
		combat.attackSpeed			= holder.AttackInterval;
		combat.AttackOri			= heroConfig.Atk*samAtkEfficiency;
		combat.AttackMax			= heroConfig.Atk*samAtkEfficiency;
    }
	/// <summary>
	/// Recomputes attack between rounds, keeping atkBuff on the maximum. Atk 100, efficiency 1.2
	/// and buff 10 give Ori 120 and Max 130. Skill values then rescale from AttackOri.
	/// </summary>
	public void SetHeroInfoOnRoundOver(float samAtkEfficiency,int roundNumber,bool isChallenge)
	{
		HeroDataHolder holder		= JsonOperation.ReadHeroDataHolder();
		HeroDataConfig heroConfig	= holder.AttributeData[currLv-1];
		combat.AttackOri			= heroConfig.Atk*samAtkEfficiency;
		combat.AttackMax			= heroConfig.Atk*samAtkEfficiency+atkBuff;
		skillMoudle.SetSkillValueWithAtkChange (combat.AttackOri, roundNumber, isChallenge);
	}
	/// <summary>
	/// atkUpgrade is incremented first, so it acts as a bonus fraction: 0.5 becomes ×1.5, and Atk
	/// 100 gives Ori 150. Round −1 is passed to the skill module.
	/// </summary>
	public void SetHeroInfoWithEndless(float atkUpgrade)
	{
		HeroDataHolder holder		= JsonOperation.ReadHeroDataHolder();
		HeroDataConfig heroConfig	= holder.AttributeData[currLv-1];
		atkUpgrade++;
		combat.AttackOri			= heroConfig.Atk*atkUpgrade;
		combat.AttackMax			= heroConfig.Atk*atkUpgrade+atkBuff;
		skillMoudle.SetSkillValueWithAtkChange (combat.AttackOri, -1, false);
	}
	/// <summary>
	/// Replaces any earlier buff rather than stacking it, because the maximum is rebuilt from
	/// AttackOri.
	/// </summary>
	public void SetAtkBuff(int value)
	{
		atkBuff = value;
		combat.AttackMax = combat.AttackOri + value;
	}
	/// <summary>
	/// Damages by a share of maximum health, truncated, with at least 1. OrigiHealth 500 × 0.1
	/// deals 50, and 500 × 0.001 truncates to 0, which becomes 1.
	/// </summary>
	public void DeductHealth(float percent)
	{
		int damageValue = Mathf.Clamp ((int)(combat.OrigiHealth * percent), 1, int.MaxValue);
		combat.TakeDamage (gameObject, damageValue);
	}
	#endregion
    #region [Unity]
	/// <summary>
	/// Pausing through TimeScaler or an active resurrection freezes all per-frame logic, including
	/// state handling.
	/// </summary>
	protected virtual void Update()
    {   
		if (TimeScaler.Instance.Speed == 0 || inResurrection) {
			return;
		}
		int frame = levelManager.GetFrame ();
		if (frame == GetFrame) {
			// The clicked enemy wins only while it is inside attack range; otherwise the automatic
			// search runs, though FocusEnemy stays set until it dies or cannot be attacked.
			if (HaveFocusEnmey ()) {
				float distance = Vector3.Distance (transform.position, FocusEnemy.transform.position);
				if (distance <= combat.AttackDistance) {
					NearestEnemy = FocusEnemy;
				} else {
					GetNearestEnemy ();
				}
			} else {
				GetNearestEnemy ();
			}
			skillMoudle.UsePassiveSkill ();
		} 

        switch (State)
        {
            case CharacterState.Idle:
			// Attacks only when a target exists and the attack interval has elapsed.
			if (FindTargetObject () && combat.CurrAttackDeltaTime >= combat.attackSpeed) {
				AttackingState ();
			}
                break;
            case CharacterState.Moving:
			// Arrival check against the agent's stoppingDistance. ResetPath stops further
			// steering, then the pending onReached runs once or the hero goes idle.
			poA	= agent.destination;
			poB	= transform.position;
			float movingDistance = Vector3.Distance (poA, poB);
			if (movingDistance <= agent.stoppingDistance)
			{
				agent.ResetPath();
				if (onReached == null) {
					IdleState();
				} else {
					onReached ();
					onReached = null;
				}
			}
                break;

            case CharacterState.FightMoving:
			// Chasing ends as soon as the target is gone or dead.
			if(combat.TargetCombat == null || combat.TargetObject == null || combat.TargetCombat.IsDead())
			{
				IdleState();
				break;
			}
		float distanceFM = Vector3.Distance (transform.position, combat.TargetCombat.transform.position);
			// Starts attacking only inside 85% of attack range: with AttackDistance 10 the chase
			// continues until the gap is 8.5 or less. Otherwise the destination is refreshed every
			// frame to follow a moving target.
			if (distanceFM <= combat.AttackDistance*0.85f)			
			{
					NearestEnemy = combat.TargetObject;
					AttackingState ();							
			} else {
				agent.SetDestination (combat.TargetObject.transform.position);
			}
                break;
            case CharacterState.Attacking:
			// If the target can no longer be attacked, the hero goes idle and the frame ends
			// without turning.
			if (!combat.CheckCanAttackWithOutAtkSpeed (combat.TargetCombat)) {
				IdleState ();
				return;
			} 
			// Once the interval has elapsed, AttackHold is released so the animator can play the
			// next shot; OnAttackBegin sets it again and restarts the timer.
			if (combat.CurrAttackDeltaTime >= combat.attackSpeed) {
				animator.SetBool ("AttackHold",false);
			}
			LookAt ();
                break;

            // The remaining states have no per-frame work; animation events or outside calls end
            // them.
            case CharacterState.Operating:
                break;

		case CharacterState.Uncontrol:		
			break;
		case CharacterState.Dead:		
			break;
		case CharacterState.Skill:		
			break;
		case CharacterState.HardCodeSkill:		
			break;
           
        }
    }
	/// <summary>
	/// Unregisters every message ReceiveMsg added.
	/// </summary>
	protected void OnDestroy()
	{
		UnReceiveMsg ();
	}
	#endregion
	#region [][][input]
	#region [][][click]
	/// <summary>
	/// Both handlers are normal actions. MoveCamera bails out whenever a priority action is
	/// registered, so tower and build flows take precedence over dragging.
	/// </summary>
	public virtual void CommonClick()
	{
		InputManager.Instance.AddNormalAction (InputType.Fire1Up, ClickSceneObject);
		InputManager.Instance.AddNormalAction (InputType.Fire1Down, MoveCamera);
	}
	/// <summary>
	/// On press, records the pointer and arms the mouse-move and release handlers for a possible
	/// drag. It is blocked while dead, operating, paused, in guidance or while a build object is
	/// being moved.
	/// </summary>
	protected virtual void MoveCamera()
	{
		if (State == CharacterState.Dead || State == CharacterState.Operating ||  TimeScaler.Instance.Speed == 0 || levelManager.IsGuidance) {
			return;
		}
		if (InputManager.Instance.HavePriorityAction (InputType.Fire1Down) || InputManager.Instance.HavePriorityAction (InputType.Fire1Up)) {
			return;
		}
		if (BuildManager.Instance.MoveGoIsActive ()) {
			return;
		}
		clickPoint = Input.mousePosition;
		InputManager.Instance.IgnoreUIOnceInAction = true;
		InputManager.Instance.AddNormalAction (InputType.Mouse, MoveWithMouse);
		InputManager.Instance.AddNormalAction (InputType.Fire1Up, MoveCameraOver);
		InputManager.Instance.AddNormalAction (InputType.Fire1HoldUp, MoveCameraOver);
	}
	/// <summary>
	/// A drag starts only after moving farther than moveLimit. With limit 50 and a press at
	/// (100,100), (130,140) is exactly 50 and does not start one, while (131,140) does.
	/// </summary>
	protected void MoveWithMouse()
	{
		if (isMovingCamera == false) {
			float dis = Vector3.Distance (clickPoint, Input.mousePosition);
			if (dis > moveLimit) {
				isMovingCamera = true;
                camScr.StartCameraMove();
            }
		} else {
			camScr.MoveWithMouse ();
		}
	}
	/// <summary>
	/// Removes all three handlers, so whichever release type arrives first ends the drag and the
	/// other never repeats it.
	/// </summary>
	protected void MoveCameraOver()
	{
		InputManager.Instance.RemoveNormalAction (InputType.Mouse, MoveWithMouse);
		InputManager.Instance.RemoveNormalAction (InputType.Fire1Up, MoveCameraOver);
		InputManager.Instance.RemoveNormalAction (InputType.Fire1HoldUp, MoveCameraOver);
        if (isMovingCamera == true)
        {
            camScr.StopCameraMove();
        }
        InputManager.Instance.IgnoreUIOnceInAction = false;
		isMovingCamera = false;
	}
	/// <summary>
	/// Drag mode places on the release. Click mode waits for a fresh press, and its Empty handler
	/// swallows the release of the click that opened build mode.
	/// </summary>
	protected virtual void OnBuildIconClick(params object[] paramList)
	{
		// A build icon press that happens during a camera drag is ignored.
		if (isMovingCamera) {
			return;
		}
		ControlType controlType = XmlOperation.GetControlType ();
		// Drag mode places on the same gesture's release, whether it is a plain or a hold release.
		if (controlType == ControlType.Drag) {
			InputManager.Instance.AddPriorityAction (InputType.Fire1Up, MoveToBuild,false);
			InputManager.Instance.AddPriorityAction (InputType.Fire1HoldUp, MoveToBuild,false);
		} else if (controlType == ControlType.Click) {
			InputManager.Instance.IgnoreUIOnceInAction = true;
			InputManager.Instance.AddPriorityAction (InputType.Fire1Down, ClickForMoveToBuild,false);
			InputManager.Instance.AddPriorityAction (InputType.Fire1Up, Empty,false);
		}
    }
	/// <summary>
	/// Priority handler that consumes the release without acting.
	/// </summary>
	protected void Empty(UnityEngine.EventSystems.PointerEventData eventData)
	{
	}
	/// <summary>
	/// Runs on the fresh press in click mode. It drops the swallowing handler and arms MoveToBuild
	/// for this press's release.
	/// </summary>
	protected virtual void ClickForMoveToBuild(UnityEngine.EventSystems.PointerEventData eventData)
	{
		InputManager.Instance.IgnoreUIOnceInAction = false;
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, Empty);
		InputManager.Instance.AddPriorityAction (InputType.Fire1Up, MoveToBuild,false);
		InputManager.Instance.AddPriorityAction (InputType.Fire1HoldUp, MoveToBuild,false);
	}
	/// <summary>
	/// Places a build where BuildManager allows it. A hit tagged "PathEnemy" starts a trap and
	/// "TowerBase" starts a tower; any other outcome cancels the pending build. The registered
	/// build handlers are not removed here; StopToBuild removes them.
	/// </summary>
	protected virtual void MoveToBuild(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (State == CharacterState.Uncontrol ||  State == CharacterState.Dead||State == CharacterState.Operating||BuildManager.Instance.IsBuilding||isMovingCamera) {
			return;
		}
		Vector3 point = Vector3.zero;
		RaycastHit hit;
		if (BuildManager.Instance.AllowBuild (out hit)) {
			Vector3 startPoint = transform.position;
			Vector3 endPoint = new Vector3 ();
			if (hit.transform.CompareTag ("PathEnemy")) {
				endPoint = hit.point;
				BuildManager.Instance.BuildType = LabType.TrapItem;
				BuildManager.Instance.ResetMoveGo ();
				BuildStart ();
				return;
			} else {
				if (hit.transform.CompareTag ("TowerBase")) {
					endPoint = hit.transform.position;
					BuildManager.Instance.BuildType = LabType.TowerItem;
					BuildManager.Instance.ResetMoveGo ();
					BuildStart ();
					return;
				}
			}
		}
		CancelGetBuildPosition ();
    }
	/// <summary>
	/// Does nothing while a build is already in progress. Otherwise it clears the build name,
	/// broadcasts CancelBuild and removes the preview object.
	/// </summary>
	public void CancelGetBuildPosition()
	{
		if (BuildManager.Instance.IsBuilding) {
			Debug.Log (1);
			return;
		}
		BuildManager.Instance.CurrBuildName = null;
		QMsgDispatcher.SendGlobalMsg (this,MsgName.CancelBuild);
		BuildManager.Instance.RemoveMoveBuildGo ();
	}
	public void CancelSkillState()
	{
		GameUISkillWindow.instance.OverSkill();
	}
	/// <summary>
	/// Because ?: binds looser than ||, the handler returns when any state check is true, and
	/// otherwise still returns when the pointer is over UI.
	/// </summary>
	protected virtual void ClickSceneObject()
	{
		if (State == CharacterState.Uncontrol || State == CharacterState.Dead||State == CharacterState.HardCodeSkill || TimeScaler.Instance.Speed == 0 || isMovingCamera?true:InputManager.Instance.OnUI) {
			return;
		}
		if (showMode.IsHolding ()) {
			showMode.StopCurrHold ();
		}
		Ray ray = cam.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		// Casts up to 50 units against LayerMaskSelection and then branches on the hit's tag, not
		// its layer.
		if (Physics.Raycast (ray, out hit, 50, LayerMaskSelection)) {
			switch (hit.transform.tag) {
			case"Enemy":
				Combat taragetCombat = hit.transform.GetComponent<Combat> ();
				// Clicking an unattackable or dead enemy does nothing; the hero does not walk
				// there.
				if (!taragetCombat.CanBeAttacked || taragetCombat.Health <= 0) {
					break;
				}
				OnClickEnemy (hit);
				break;
			case"TowerBase":
				if (hit.transform.childCount != 1 && levelManager.TowerBaseIsActive && !BuildManager.Instance.MoveGoIsActive() && !BuildManager.Instance.IsBuilding) {
					GetTowerSeletionUI (hit.transform);
				} else {
					onReached = null;
					onReached += CloseAgentClick;
					MovingState (hit, null,true);
				}
				break;
			case"Trap":
				onReached = null;
				onReached += CloseAgentClick;
				MovingState (hit.transform.position, null,true);
                break;
			case"EndlessOperation":
				EndlessManager.instance.ClickEndlessOperation (hit.transform);
                break;
            default:
				onReached = null;
				onReached += CloseAgentClick;
				MovingState (hit, null,true);
				break;
			}
		}
	}
	/// <summary>
	/// In range (distance at most AttackDistance and height gap below 3), both branches focus the
	/// enemy. It is attacked now if the interval has elapsed; otherwise the hero waits idle and
	/// Update's Idle case fires later. Out of range, it is chased.
	/// </summary>
	public void OnClickEnemy(RaycastHit hit)
	{
		float distance		= Vector3.Distance(transform.position,hit.transform.position);
		float heighDis      = Mathf.Abs(transform.position.y - hit.transform.position.y);
        if (distance <= combat.AttackDistance && heighDis < heightDifference)
		{
			if (combat.CurrAttackDeltaTime >= combat.attackSpeed) {
                FocusEnemy			= hit.transform.gameObject;
				FocusCombat			= hit.transform.GetComponent<Combat> ();
				SetFocusTagTarget (FocusCombat);
				NearestEnemy		= hit.transform.gameObject;
				combat.TargetObject	= hit.transform.gameObject;
				AttackingState ();
			} else {
				// IdleState clears TargetObject and NearestEnemy, so the assignments after it must
				// come second.
				IdleState ();
				FocusEnemy			= hit.transform.gameObject;
				FocusCombat			= hit.transform.GetComponent<Combat> ();
				SetFocusTagTarget (FocusCombat);
				NearestEnemy		= hit.transform.gameObject;
				combat.TargetObject	= hit.transform.gameObject;
			}
		} else {
			FightMovingState (hit.transform.gameObject);
		}
		SetClickPoint (hit,hit.transform);
		
    }

	/// <summary>
	/// Child 1 of the base is taken as the tower. The selection UI is instantiated once and then
	/// reused. HeavyLaser gets range mode 2 with radius 0; other towers use mode 1 with their
	/// SphereCollider radius. Guidance mode registers no button or hide handlers.
	/// </summary>
	public virtual void GetTowerSeletionUI(Transform target,bool isGuidance = false)
	{
		Transform t 			= target.GetChild (1);
		TowerControl tc			= t.GetComponent <TowerControl>();
		currTc					= tc;
		if (seletionUI == null) {
			Transform seleUI		= Instantiate (levelManager.GetPrefabInDict("Prefabs/UI/Game/TowerSeletion"),canvas.transform,false).transform;
			seleUI.name				= seleUI.name.Replace ("(Clone)", string.Empty);
			seletionUI				= seleUI.GetComponent<TowerSeletion> ();
			seletionUI.Init (canvas);
		}
		seletionUI.gameObject.SetActive (true);
		seletionUI.SetTarget (t, tc);
		currTowerTarget			= t;
		if (tc.itemName == ItemName.HeavyLaser) {
			GetObjectRange ().SetRange (t,2,0);
		} else {
			SphereCollider towerCollider = t.GetComponent <SphereCollider>();
			float range              = towerCollider.radius;
			GetObjectRange ().SetRange (t,1,range);
		}
		if (!isGuidance) {
			InputManager.Instance.AddUINormalAction (InputType.Fire1Up, seletionUI.SaleBtn.gameObject, SellTarget);
			InputManager.Instance.AddUINormalAction (InputType.Fire1Up, seletionUI.LvUpBtn.gameObject, UpTarget);
			InputManager.Instance.AddUINormalAction (InputType.Fire1Up, seletionUI.InformationBtn.gameObject, DisplayInfomation);
			InputManager.Instance.AddPriorityAction (InputType.Fire1Up, HideTowerSeletion,true);
		} else {
			
		}
	}
	/// <summary>
	/// Adds the range display to the level manager object on first use and shares it afterwards.
	/// </summary>
	protected ObjectRange GetObjectRange()
	{
		if (objRange == null) {
			objRange					= levelManager.gameObject.AddComponent<ObjectRange> ();
		}
		return objRange;
	}
	/// <summary>
	/// Shows tower details, then closes the selection through HideTowerSeletion.
	/// </summary>
	protected void DisplayInfomation(PointerEventData eventData)
	{
		GameUIBuildWindow.instance.GetTipsContentFormTowerSeletion(currTowerTarget.gameObject.name,3,currTc.GetCurrLv(),currTc.GetAtk());
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, HideTowerSeletion);
		HideTowerSeletion (eventData);
	}
	/// <summary>
	/// Undoes the four registrations GetTowerSeletionUI made, so reopening does not stack handlers.
	/// </summary>
	public void HideTowerSeletion(PointerEventData eventData)
	{
		seletionUI.gameObject.SetActive (false);
		GetObjectRange ().StopRange ();
		InputManager.Instance.RemoveUINormalAction (InputType.Fire1Up, seletionUI.SaleBtn.gameObject);
		InputManager.Instance.RemoveUINormalAction (InputType.Fire1Up, seletionUI.LvUpBtn.gameObject);
		InputManager.Instance.RemoveUINormalAction (InputType.Fire1Up, seletionUI.InformationBtn.gameObject);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, HideTowerSeletion);
    }
	protected virtual void SetTowerRange(Transform target)
	{
	}
	protected virtual void CloseTowerRange()
	{
	}
	/// <summary>
	/// Hands the selected tower to BuildManager through CurrBuildTowerController, CurrBuildName and
	/// SellTarget, then sells. currTowerTarget is cleared first, so the selection no longer points
	/// at it.
	/// </summary>
	protected virtual void SellTarget(PointerEventData eventData)
	{
		HideTowerSeletion (eventData);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, HideTowerSeletion);
		BuildManager.Instance.BuildType						= LabType.TowerItem;
		Transform tower				                			= currTowerTarget;
		currTowerTarget														= null;
		BuildManager.Instance.CurrBuildTowerController		= tower.GetComponent <TowerControl>();
		BuildManager.Instance.CurrBuildName					= tower.name;
		BuildManager.Instance.SellTarget=tower.gameObject;
		BuildSell ();
	}
	/// <summary>
	/// Stores the arrival callback and the target for EndlessOperation, which passes the callback
	/// to BuildFaker.
	/// </summary>
	public virtual void GotoEndlessOperation(OnReached onReachedAc,Transform targetTr)
	{
		OnReachedAc				= onReachedAc;
		BuildManager.Instance.SellTarget = targetTr.gameObject;
		EndlessOperation ();
    }
	/// <summary>
	/// Same hand-over as SellTarget, ending in an upgrade instead of a sale.
	/// </summary>
	public void UpTarget(PointerEventData eventData)
	{
		HideTowerSeletion (eventData);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, HideTowerSeletion);
		BuildManager.Instance.BuildType							= LabType.TowerItem;
		Transform tower				                			= currTowerTarget;
		currTowerTarget								        	= null;
		BuildManager.Instance.CurrBuildTowerController		= tower.GetComponent <TowerControl>();
		BuildManager.Instance.CurrBuildName					= tower.name;
		BuildManager.Instance.SellTarget=tower.gameObject;
		BuildUp ();
	}
	/// <summary>
	/// After the build starts, reports its name to both the mission and achievement monitor events.
	/// </summary>
	protected virtual void BuildStart()
	{
		BuildManager.Instance.BuildStart();
		MonitorData.Instance.MonitorAction(MonitorDataEventType.UseMissionBuild,BuildManager.Instance.CurrBuildName);
		MonitorData.Instance.MonitorAction (MonitorDataEventType.UseAchiBuild,BuildManager.Instance.CurrBuildName);

	}
	protected virtual void EndlessOperation()
	{
		BuildManager.Instance.BuildFaker (OnReachedAc);
    }
    protected void BuildSell() {
		BuildManager.Instance.BuildSell();
	}
	protected void BuildUp()
	{
		BuildManager.Instance.BuildUp ();
	}
    /// <summary>
    /// Expects paramList[0] to be the Transform and [1] the InteractionObj. The tips icon is loaded
    /// from Resources on the first enter; its value and action come from showMode by the target's
    /// name.
    /// </summary>
    protected void OnEnterInteractionObj(params object[] paramList)
    {
        if (missTips == null)
        {
            GameObject obj      = Resources.Load <GameObject>("Prefabs/UI/Game/MissionTipsIcon");
            GameObject icon     = UnityEngine.Object.Instantiate(obj, canvas, false);
            missTips            = icon.GetComponent<MissionTipsIcon>();
            missTips.Init(canvas,this,skillMoudle);
        }
		Transform target = (Transform)paramList [0];
		InteractionObj itObj = (InteractionObj)paramList [1];

        InteractionTipsType tipsType    = itObj.tipsType;
		int value						= GetValueWithItObj (target.name);

		missTips.SetTarget (target, itObj,tipsType,value);
        Action currAction               = GetActionWithItObj(itObj,target.name);
        missTips.SetAction(currAction);
    }

    protected Action GetActionWithItObj(InteractionObj itObj, string theName)
    {
		return showMode.GetActionForInteraction (itObj, theName);
    }
	protected int GetValueWithItObj(string name)
	{
		return showMode.GetValueWithInteration (name);

    }
    /// <summary>
    /// Closes the tips only when none are shown or they belong to the object being left. It relies
    /// on an earlier enter message having created missTips.
    /// </summary>
    protected void OnExitInteractionObj(params object[] paramList)
    {
        InteractionObj itObj = (InteractionObj)paramList[1];
        if (missTips.currTarget == null || missTips.currTarget.GetInstanceID() == itObj.GetInstanceID())
        {
            missTips.Close(0);
        }
    }
	/// <summary>
	/// First-damage hook: builds the bar under BuildBooldParent, shows health, then replaces itself
	/// with DisplayHealth for later hits.
	/// </summary>
	protected void SetSamBlood(GameObject sender, GameObject attacker, float damage)
	{
		Transform buildBooldParent = GameObject.Find ("Canvas/ChildTransform/BuildBooldParent").transform;
		GameObject obj = Instantiate (levelManager.GetPrefabInDict("Prefabs/UI/Other/SamBlood"), buildBooldParent);
		obj.transform.localScale = Vector3.one;
		UIInfoPanel info = obj.GetComponent<UIInfoPanel> ();
		info.SetTarget (transform,false);
		blood = info;
		DisplayHealth(sender,attacker,damage);
		combat.RemoveAfterTakeDamageCallBack (SetSamBlood);
		combat.AddAfterTakeDamageCallBack (DisplayHealth);
    }
	/// <summary>
	/// Passes Health / OrigiHealth to the bar, building the bar first if no damage has happened
	/// yet, as when BackToFight calls this.
	/// </summary>
	public void DisplayHealth(GameObject sender,GameObject attacker,float value)
	{
		if (blood == null) {
			SetSamBlood (null, null, 0);
		}
		blood.SetPercent (combat.Health / combat.OrigiHealth,0);
    }
    /// <summary>
    /// Also builds the bar on demand before showing the count.
    /// </summary>
    public void DisplayEnergy(int count)
    {
        if (blood == null)
        {
            SetSamBlood(null, null, 0);
        }
        blood.DisplayEnergy(count, true);
    }
	protected void SetMissionTips(Transform targetTr, InteractionObj target)
	{
	}
	public void RemoveInteraction(GameObject re)
	{
	}
	protected void SetClickPoint(RaycastHit hit,Transform enemy = null)
	{
		currClickPoint.SetPosition (Input.mousePosition,hit, enemy);
    }
	protected void BeHit(GameObject sender , GameObject attacker, float damage)
	{
		showMode.BeHit ();
        AudioController.Instance.SoundPlay(AudioName.SamBeHit, transform, false, true);
	}
	public void AddAtkSpecicalStatus(int level)
	{
		
	}
    /// <summary>
    /// Scales current health and makes the result the new maximum, truncated: 400 × 1.5 sets both
    /// to 600.
    /// </summary>
    public void AddHpSpecicalStatus(float level)
    {
		combat.Health = (int)(combat.Health*level);
		combat.OrigiHealth = combat.Health;
    }
	public void AddSpeedSpecicalStatus(int level)
	{
	}
    #endregion
    #region [][][Build]
	/// <summary>
	/// Re-enables the obstacle if one is set and removes every build handler either control mode
	/// may have registered.
	/// </summary>
	protected void StopToBuild()
	{
		if (targetObs != null) {
			targetObs.enabled = true;
		}
		InputManager.Instance.IgnoreUIOnceInAction = false;
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Down, ClickForMoveToBuild);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, Empty);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1HoldUp, MoveToBuild);
		InputManager.Instance.RemovePriorityAction (InputType.Fire1Up, MoveToBuild);
	}
    #endregion
    #region [bullet]
    private BulletControl GetCurrBullet()
    {
        return null;
    }
	/// <summary>
	/// Adds a second BulletControl on this object with its own prefab, hit effect and faster speed.
	/// It only becomes active through ActiveSkillBullet(true).
	/// </summary>
	public void SetSkillDBulletControl()
	{
		GameObject hitEffect    = Resources.Load <GameObject>("Prefabs/Sam/HeroBulletHit3");
		GameObject bulletObj	= Resources.Load <GameObject>("Prefabs/Sam/HeroBullet3");
		GameObject obj			= GameObject.Instantiate(bulletObj,transform,false);
        skillBullet				= gameObject.AddComponent<BulletControl>();
        skillBullet.InitWithHero(obj, hitEffect, levelManager.transform, firePosition, SkillBulletFlySpeed, null, 0);
		bb = obj.GetComponent<BulletBehaviour> ();
    }
	/// <summary>
	/// Takes effect at the next OnAttackBegin; a bullet already in flight keeps its controller.
	/// </summary>
	public void ActiveSkillBullet(bool b)
	{
		if (b) {
			bulletCon = skillBullet;
		} else {
			bulletCon = normalBullet;
		}
	}
    #endregion

    #region [Target]
	/// <summary>
	/// Sets the target and chases it; cb is not read here.
	/// </summary>
	public void SetAttackTarget(GameObject go, Combat cb)
	{
		combat.TargetObject	= go;
		FightMovingState (go);
	}
    /// <summary>
    /// Registered with Combat in Init as the body-centre position. It caches the first
    /// SkinnedMeshRenderer found and returns the centre of its bounds.
    /// </summary>
    public Vector3 GetModePosition()
	{
		if (skin == null) {
			skin = GetComponentInChildren <SkinnedMeshRenderer> ();
		}
		return skin.bounds.center;
	}
	/// <summary>
	/// Looks up the right-hand bone by its full path once and caches it.
	/// </summary>
	public Vector3 GetHandPosition()
	{
		if (handTr == null) {
			handTr = transform.Find ("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
		}
		return handTr.position;

	}
	/// <summary>
	/// Checks the clicked enemy and, as a side effect, clears the focus when it is missing, dead or
	/// unattackable. While it stays valid, it updates the focus tag's out-of-range flag.
	/// </summary>
	protected bool HaveFocusEnmey()
	{
		if (FocusEnemy != null&&FocusCombat!=null) {
			
			if (!FocusCombat.IsDead () && FocusCombat.CanBeAttacked) {
				
				float distance	= Vector3.Distance (transform.position, FocusEnemy.transform.position);
				SetFocusTagIsOut (distance > combat.AttackDistance);
				return true;
			} else {
				FocusEnemy = null;
				FocusCombat = null;
				return false;
			}
		} else {
			FocusEnemy = null;
			FocusCombat = null;
			return false;
		}
	}
	/// <summary>
	/// Creates the focus tag under BloodParent on first use, then retargets it.
	/// </summary>
	public void SetFocusTagTarget(Combat target)
	{
		if (focusTag == null) {
			GameObject focusTagObj	= Resources.Load <GameObject> ("Prefabs/UI/Other/HeroFocusTag");
			Transform bloodParent	= GameObject.Find ("Canvas/ChildTransform/BloodParent").transform;
			GameObject obj			= Instantiate (focusTagObj, bloodParent, false);
			focusTag				= obj.GetComponent <HeroFocusTag>();
		} 
		focusTag.SetTargetCombat (target);
	}
	protected void SetFocusTagIsOut(bool isOut)
	{
		if (focusTag == null) {
			return;
		}
		focusTag.IsOut (isOut);
	}
	/// <summary>
	/// If NearestEnemy is already set, it is only revalidated against attack range, height and
	/// death, and the search waits for a later matching frame. Otherwise the closest attackable
	/// enemy within the height gap is taken, with 255 as the starting bound, and kept only if it is
	/// nearer than AlertDistance. With enemies at 12 and 7 and AlertDistance 10, the one at 7 is
	/// chosen.
	/// </summary>
	protected void GetNearestEnemy()
	{
		if (NearestEnemy != null) {
			float nearestEnemyDistance	= Vector3.Distance(transform.position,NearestEnemy.transform.position);
			float heighDis				= Mathf.Abs(transform.position.y - NearestEnemy.transform.position.y);
			Combat nearestEnemyCB       = NearestEnemy.GetComponent <Combat>();
			if (nearestEnemyDistance > combat.AttackDistance || heighDis > heightDifference || combat.TargetIsDead(nearestEnemyCB))
			{
				NearestEnemy = null;
			}
			return;
		}
		if (levelManager.Enemies == null || levelManager.Enemies.Count == 0) {
			return;
		}
		GameObject nearestEnemy			= null;
		float alertDistance             = 255;
		for (int i = 0; i < levelManager.Enemies.Count; i++)
		{
			if (levelManager.Enemies [i] == null) {
				continue;
			}
			Combat nearestEnemycom			= levelManager.Enemies [i].GetComponent <Combat> ();
			if (!nearestEnemycom.CanBeAttacked || combat.TargetIsDead (nearestEnemycom)) {
				continue;
			}
			float distance					= Vector3.Distance(transform.position, levelManager.Enemies [i].transform.position);
			float heighDis                  = Mathf.Abs(transform.position.y - levelManager.Enemies [i].transform.position.y);
			if (distance < alertDistance && heighDis < heightDifference )
			{
				alertDistance				= distance;
				nearestEnemy				= levelManager.Enemies [i];
			}
		}
		if (alertDistance != 255 && alertDistance < combat.AlertDistance)
		{
			NearestEnemy = nearestEnemy;
		}
		else
		{
			NearestEnemy = null;
		}
	}
	/// <summary>
	/// After-hit hook that reports a kill once the current target is dead.
	/// </summary>
	protected void KillEnemy(GameObject SenderObj , GameObject TargetObj)
	{
		if (combat.TargetIsDead(combat.TargetCombat)) {
			MonitorData.Instance.MonitorAction (gameObject, combat.TargetObject);
		}
	}
    protected bool FindTargetObject()
    {
        if ( NearestEnemy != null)
        {
            combat.TargetObject = NearestEnemy;
            return true;
        }
        return false;
    }
    #endregion
    #region [][][][get]
    /// <summary>
    /// Returns the point BuildOpercationDistance back from the end of the agent's path to point.
    /// </summary>
    protected Vector3 GetBuildPosition(Vector3 point)
    {
        NavMeshPath path	= new NavMeshPath();
        agent.CalculatePath(point, path);
        Vector3[] dest		= path.corners;
		return GetStartPoint(dest, MonitorData.Instance.BuildOpercationDistance,dest.Length - 1);
    }
	/// <summary>
	/// Walks backwards from corner startIndex, measuring horizontal distance only. For corners
	/// A(0,0,0), B(10,0,0), C(10,0,10) and a distance of 4, it returns (10,0,6); for 12, it uses up
	/// 10 on C–B and returns (8,0,0). Within 0.1 of a corner, it snaps to that corner.
	/// </summary>
	private Vector3 GetStartPoint(Vector3[] v3Array, float stopDistance, int startIndex)
	{
		if (startIndex == 0 || stopDistance <= 0) {
			return v3Array [0];
		}
		Vector3 v1			= v3Array [startIndex];
		Vector3 v2			= v3Array [startIndex - 1];
		v2.y				= v1.y;
		float currdis		= Vector3.Distance (v1, v2);
		float dis			= System.Math.Abs(stopDistance - currdis);
		if (dis <= 0.1f) {
			return v2;
		} else if(stopDistance < currdis){
			Vector3 v3		= v2 - v1;
			Vector3 v4		= Vector3.Normalize (v3);
			Vector3 v6		= (v1 + (v4 * stopDistance));
			return v6;
		} else {
			stopDistance	-= currdis;
			return GetStartPoint (v3Array, stopDistance, startIndex - 1);
		}
	}
    protected Vector3 GetBuildPosition(Vector3 point,float stopDistance)
    {
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(point, path);
        Vector3[] dest = path.corners;
        return GetThrowPoint(dest, stopDistance);
    }
    /// <summary>
    /// Scans corners from the first, measuring the straight horizontal distance to the last corner,
    /// and stops at the first corner within stopDistance. It then steps back toward the previous
    /// corner by the remainder. For A(0,0,0), B(10,0,0), C(10,0,10) and 4, it reaches C and returns
    /// (10,0,6). If the first corner is already within range, it is returned as is.
    /// </summary>
    private Vector3 GetThrowPoint(Vector3[] v3Array, float stopDistance,int index = 0)
    {
		if (v3Array.Length == 0) {
			return Vector3.zero;
		}
		if (index == v3Array.Length || v3Array.Length <= 1 || stopDistance <= 0) {
            return v3Array[index];
        }
        Vector3 v1 = v3Array[v3Array.Length - 1];
        Vector3 v2 = v3Array[index];
        v2.y = v1.y;
        float currdis = Vector3.Distance(v2, v1);
        float dis = System.Math.Abs(currdis - stopDistance);
        if (dis <= 0.1f)
        {
            return v3Array[index];
        }
        else if (currdis < stopDistance)
        {
            if (index == 0)
            {
                return v3Array[index];
            }
            float nextDistance = stopDistance - currdis;
            Vector3 nextA = Vector3.Normalize(v3Array[index - 1] - v3Array[index]);
            Vector3 nextB = nextA * nextDistance + v3Array[index];
            return nextB;
        }
        else
        {
            return GetThrowPoint(v3Array, stopDistance, index + 1);
        }
    }


	/// <summary>
	/// Faces the target's body centre at the hero's own height, so only yaw changes, then feeds the
	/// aim height to the animator.
	/// </summary>
	public void LookAt()
    {
        if (combat.TargetObject == null) {
            return;
        }

		float intakeY		= transform.position.y;
		lookAtV3.Set (combat.TargetCombat.GetModePosition().x, intakeY, combat.TargetCombat.GetModePosition().z);
	
        transform.LookAt(lookAtV3);
		float height = CheckTargetTransformAngle(NearestEnemy.transform);
		animator.SetFloat("Height", height);
    }

	/// <summary>
	/// Returns 1 or −1 when the target is at least 30° above or below, and 0 otherwise. The
	/// comparison vector uses the hero's world y, so with the hero at y 0, an offset of (10,8,0)
	/// gives about 38.7° and 1, while (10,5,0) gives about 26.6° and 0.
	/// </summary>
	protected float CheckTargetTransformAngle(Transform tr)
    {
        Vector3 vectorV3	= tr.position - transform.position;
		lookAtV3.Set (vectorV3.x, transform.position.y, vectorV3.z);
        float height		= 0;       
		float angle			= Vector3.Angle(lookAtV3,vectorV3);
        if (angle >= 30)
        {
            if (tr.position.y > transform.position.y)
            {
                height = 1;
            }
            else
            {
                height = -1;
            }
        }
        return height;
    }
    #endregion
    #endregion

    #region [][][[state]]
    /// <summary>
    /// Stops footstep audio when leaving movement, halts the agent, hides the click marker, then
    /// starts attacking and turns to the target.
    /// </summary>
    protected virtual void AttackingState()
    {
		if (State == CharacterState.Moving || State == CharacterState.FightMoving) {
			if (AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
				AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
			}
		}
        State = CharacterState.Attacking;
        if (agent.enabled)
        {
			agent.Stop();
			currClickPoint.CloseAgentClick ();
		}
        animator.SetBool("Attack", true);
		LookAt ();
    }
	/// <summary>
	/// Update does no work in Skill; it ends when an animation event calls IdleState.
	/// </summary>
	public void SkillState()
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Skill;
		if (agent.enabled) {
			agent.Stop ();
			currClickPoint.CloseAgentClick ();
		}
	}
	/// <summary>
	/// Like SkillState, but ClickSceneObject also ignores clicks in this state, until
	/// OnHardCodeSkillFinish.
	/// </summary>
	public void HardCodeSkillState()
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.HardCodeSkill;
		if (agent.enabled) {
			agent.Stop ();
			currClickPoint.CloseAgentClick ();
		}	
	}
	/// <summary>
	/// Common reset used by many paths. It drops every target, stops the agent and clears all the
	/// listed animator bools.
	/// </summary>
	public void IdleState()
    {
		if ((State == CharacterState.Moving || State == CharacterState.FightMoving) && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
        combat.TargetObject = null;
		NearestEnemy = null;
		State = CharacterState.Idle;
		if (agent.enabled) {
			agent.Stop ();
			currClickPoint.CloseAgentClick ();
		}

		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
		animator.SetBool("Push", false);
		animator.SetBool("Powerful", false);
		animator.SetBool("AttackHold", false);
    }
	/// <summary>
	/// Starts walking with an optional combat target, which clicks pass as null. The click marker
	/// follows the agent only when setAgentClick is true, and footsteps start only if not already
	/// looping.
	/// </summary>
	protected void MovingState(Vector3 position, GameObject target , bool setAgentClick)
	{
		State = CharacterState.Moving;
		combat.TargetObject = target;
		if (agent.enabled) {
			agent.SetDestination (position);
			agent.Resume ();
			if (setAgentClick) {
				currClickPoint.SetAgentClick (agent);
			} else {
				currClickPoint.CloseAgentClick ();
			}
		}
		if (!AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundPlay (AudioName.Footsteps, transform, true, true);
		}
		animator.SetBool("Move", true);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
	}
	/// <summary>
	/// Same as the Vector3 overload, but it also puts the click marker at the hit.
	/// </summary>
	public void MovingState(RaycastHit hit, GameObject target , bool setAgentClick)
	{
		Vector3 position = hit.point;
		State = CharacterState.Moving;
		combat.TargetObject = target;
		SetClickPoint(hit);
		if (agent.enabled) {
			agent.SetDestination (position);
			agent.Resume ();
			if (setAgentClick) {
				currClickPoint.SetAgentClick (agent);
			} else {
				currClickPoint.CloseAgentClick ();
			}
		}
		if (!AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundPlay (AudioName.Footsteps, transform, true, true);
		}
		animator.SetBool("Move", true);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
	}
	/// <summary>
	/// Used as an onReached handler, so the marker hides on arrival.
	/// </summary>
	protected void CloseAgentClick()
	{
		currClickPoint.CloseAgentClick ();
	}
	/// <summary>
	/// Chases a target and focuses it. Unlike the other states, it re-enables a disabled agent.
	/// </summary>
	protected void FightMovingState(GameObject target)
	{
		State = CharacterState.FightMoving;
		combat.TargetObject = target;
		FocusEnemy			= target;
		FocusCombat			= combat.TargetCombat;
		SetFocusTagTarget(FocusCombat);
		if (!agent.enabled) {
			agent.enabled = true;
		}
		agent.SetDestination (target.transform.position);
		agent.Resume ();
		if (!AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundPlay (AudioName.Footsteps, transform, true, true);
		}
		animator.SetBool("Move", true);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
    }
    /// <summary>
    /// Death state. The collider stays off until BackToFight turns it back on.
    /// </summary>
    protected void AstheniaState()
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Dead;
		if (agent.enabled) {
			agent.Stop ();	
		}
        animator.SetTrigger("Asthenia");
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
		samCollider.enabled = false;
    }
    /// <summary>
    /// Update has no case for Dazed, so nothing runs per frame; SetDazed(false) returns to idle.
    /// </summary>
    protected void DazedState()
    {
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Dazed;
		if (agent.enabled) {
			agent.Stop ();
			currClickPoint.CloseAgentClick ();
		}		
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
    }
    public void OperateState()
    {
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Operating;
		if (agent.enabled) {
			agent.Stop ();
		}
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
        animator.SetBool("Operate", true);
    }
	/// <summary>
	/// Uses the Operating state, so Update skips it and InUnControlState reports true.
	/// </summary>
	public void ThrowState()
    {
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Operating;
		if (agent.enabled) {
			agent.Stop ();
		}
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
        animator.SetBool("Throw", true);
    }

    public void PushState()
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Operating;
		if (agent.enabled) {
			agent.Stop ();
		}
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
		animator.SetBool("Push", true);
    }
	public void UnControlState()
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Uncontrol;
		if (agent.enabled) {
			agent.Stop ();
		}
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
	}
	/// <summary>
	/// Also clears the path, so nothing resumes afterwards. The Powerful bool is set only when hold
	/// is true, and IdleState clears it.
	/// </summary>
	public void PowerfulState(bool hold)
	{
		if (State == CharacterState.Moving && AudioController.Instance.HasSound (AudioName.Footsteps, transform)) {
			AudioController.Instance.SoundStop (AudioName.Footsteps, transform);
		}
		State = CharacterState.Uncontrol;
		if (agent.enabled) {
			agent.Stop ();
			agent.ResetPath ();
		}
		animator.SetBool("Move", false);
		animator.SetBool("Attack", false);
		animator.SetBool("Operate", false);
		animator.SetTrigger ("Powerful0");
		if (hold) {
			animator.SetBool ("Powerful", true);
		}
	}
    #endregion
    #region [][][[Animtor]]
    /// <summary>
    /// Animation event for a shot. It fires only while Attacking with a target and nonzero health.
    /// The skill bullet hooks bb.Play and its own sounds. Zeroing CurrAttackDeltaTime restarts the
    /// interval that Update and OnClickEnemy compare against.
    /// </summary>
    protected void OnAttackBegin()
    {
		if(TimeScaler.Instance.Speed==0)
			return;
		if (combat.Health == 0)
		{
			return;
		}
		if (State != CharacterState.Attacking || combat.TargetObject == null)
        {
            animator.SetBool("Attack", false);
			animator.SetBool ("AttackHold", false);
			return;
        }

		bulletCon.SetTarget(combat.TargetObject.transform,combat.TargetCombat,attackAction);
		lastUsedBulletCon	= bulletCon;
		if (bulletCon == skillBullet) {
			skillBullet.SetOnBegin (bb.Play);
			AudioController.Instance.SoundPlay (AudioName.Sam_Shoot3, transform, false, true);
			hitAudioName = AudioName.Sam_Hit3;
		} else {
			AudioController.Instance.SoundPlay (AudioName.Sam_Shoot, transform, false, true);
			hitAudioName = AudioName.Sam_Hit;
		}

		combat.CurrAttackDeltaTime = 0f;
		animator.SetBool ("AttackHold",true);
		animator.SetBool ("Move", false);
    }
    /// <summary>
    /// Leaves the attack if the target vanished during the swing.
    /// </summary>
    protected void OnAttackFinish()
    {
		if(TimeScaler.Instance.Speed==0)
			return;
        if (State == CharacterState.Attacking && combat.TargetObject == null) {
            IdleState();
            Debug.Log("目标丢失,离开攻击");
        }
    }
	/// <summary>
	/// Bullet hit callback that deals AttackMax to the target of the controller that fired, and
	/// reports a kill once its health reaches 0 or less.
	/// </summary>
	protected void NormalAttackAction()
    {
		Combat cb	= lastUsedBulletCon.GetCurrTargetCombat ();
		if (cb != null) {
			cb.TakeDamage (gameObject,combat.AttackMax);
			AudioController.Instance.SoundPlay (hitAudioName, cb.transform, false, true);
			if (cb.Health <= 0) {
				MonitorData.Instance.MonitorAction (gameObject, cb.gameObject);
			}
		}
    }
	/// <summary>
	/// Checks Time.timeScale rather than TimeScaler, and does nothing when no cast is pending. It
	/// goes idle before casting, then clears the saved values.
	/// </summary>
	protected void OnSkillBegin()
	{
		if (combat.Health == 0) {
			return;
		}
        if (Time.timeScale == 0 || theId == 0)
        {
            return;
        }

        IdleState();

        skillMoudle.UseHeroSkill (theId, theDir, thePointPosition, firePosition, theConfig);
		ClearCurrSkillValue ();
	}
	/// <summary>
	/// Ends the buff cast, which has already run in UseHeroSkill, and drops its saved values.
	/// </summary>
	protected void OnBuffFinish()
	{
		if(TimeScaler.Instance.Speed==0)
			return;
		IdleState();
		ClearCurrSkillValue ();
	}
	protected void OnThrowBegin()
	{
		if (combat.Health == 0) {
			return;
		}
		if(TimeScaler.Instance.Speed==0)
			return;
		if (theId != 0) {
			IdleState ();
            skillMoudle.UseHeroSkill (theId, theDir, thePointPosition, firePosition, theConfig);
			ClearCurrSkillValue ();
		} else {
		}
	}
	/// <summary>
	/// Casts without going idle, so the hero stays in HardCodeSkill until OnHardCodeSkillFinish.
	/// </summary>
	protected void OnHardCodeSkillBegin()
	{
		if (combat.Health == 0) {
			Debug.Log ("health==0");
			return;
		}
		if (TimeScaler.Instance.Speed == 0) {
			return;
		}
		if (theId != 0) {
			skillMoudle.UseHeroSkill (theId, theDir, thePointPosition, firePosition, theConfig);
			ClearCurrSkillValue ();
		} else {
		}
	}
    protected void OnSkillFinish()
    {
		
    }
	protected void OnHardCodeSkillFinish()
	{
		if (combat.Health == 0) {
			return;
		}
		IdleState ();
	}
	protected void OnOperateFinish()
    {
    }
    #endregion
    #region [][][[coroutine]]
    #endregion
    #region [other]
	/// <summary>
	/// Breaks any build in progress and removes its handlers, stops a hold, then enters the death
	/// state. Non-fight levels start the automatic resurgence; fight levels instead switch the
	/// animator to unscaled time and report the count.
	/// </summary>
	public virtual void DeadCb(GameObject sender, GameObject attacker)
	{
		if (BuildManager.Instance.IsBuilding || BuildManager.Instance.MoveGoIsActive ()) {
			BuildManager.Instance.BuildBeBoken();
			StopToBuild ();
		}
		if (showMode.IsHolding ()) {
			showMode.StopCurrHold ();
		}

		AstheniaState ();
		if (!levelManager.IsFightLevel) {
			StartCoroutine (Resurgence ());
		} else {
			animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			MonitorData.Instance.MonitorAction (MonitorDataEventType.PlayerResurgenceCount);
		}
		PlayDeadSound ();
	}
	/// <summary>
	/// Creates the effect once as a child of the hero and then re-activates it.
	/// </summary>
	public void ShowShieldEffect()
	{
		if (shield == null) {
			shield = Instantiate (levelManager.GetPrefabInDict ("Effects/Common/js/effect_sam_invincibility"));
			ScriptHelper.LocalReset(shield.transform, transform, true);
			shield.name = "shield";
		}
		shield.SetActive (true);
    }
	/// <summary>
	/// Sets inResurrection so Update idles. If the guidance egg reads 0, guidance starts and
	/// nothing else happens here. Otherwise the wait is split into 1.5 s and the rest: the first
	/// death waits 1.5 + 0.5, the next 1.5 + 2.5.
	/// </summary>
	protected virtual IEnumerator Resurgence()
	{
		ShowShieldEffect ();
		inResurrection = true;
		NearestEnemy = null;
		if (XmlOperation.LoadEasterEggData (EasterEggName.GuidanceResurgence) == 0) {
			showMode.StartResurgenceGuidance ();
		} else {
			QMsgDispatcher.SendGlobalMsg (this,MsgName.ResurgenceTips, ResurgenceTime);
			yield return Yielders.GetWaitForSeconds (1.5f);
			MonitorData.Instance.MonitorAction (MonitorDataEventType.PlayerResurgenceCount);
			yield return Yielders.GetWaitForSeconds (ResurgenceTime - 1.5f);
			ResurgenceTime = Mathf.Min (ResurgenceTime + 2f, 15f);
			showMode.Resurrection ();
		}
	}
	/// <summary>
	/// Scales from the first captured speed, so calls never compound: a base of 3.5 at level 0.5
	/// gives 1.75, and level 1 restores it.
	/// </summary>
	public void SetMoveSpeed(float level)
	{
		if (originalSpeed == 0) {
			originalSpeed = agent.speed;
		}
		agent.speed = originalSpeed * level;
	}
	public void SetDazed(bool Dazed)
	{
		if (Dazed) {
			DazedState ();
		} else {
			IdleState ();
		}
	}
	protected IEnumerator ResetSkillType(int v)
	{
		yield return Yielders.GetWaitForSeconds (v);
		IdleState ();
	}
	/// <summary>
	/// Restores full health, goes idle, plays the revival trigger and effect, then starts
	/// BackToFight.
	/// </summary>
	protected void OnSamResurrection(params object[] paramList)
	{
		if (resurgenceEffect == null) {
			resurgenceEffect	= levelManager.GetPrefabInDict("Effects/Common/js/effect_Qian_SamResurrection");
		}
		combat.Health			= combat.OrigiHealth;
		IdleState ();
		animator.SetTrigger ("Resurrection");
		GameObject effect	= Instantiate(resurgenceEffect, transform);
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		ParticleAutoDestruction autoScr = effect.AddComponent <ParticleAutoDestruction>();
		autoScr.isDestroy = true;
		StartCoroutine (BackToFight());
	}
	/// <summary>
	/// Gives one second of invulnerability before the collider and Update resume.
	/// </summary>
	protected IEnumerator BackToFight()
	{
		DisplayHealth (null, null, 1);
		combat.CanBeAttacked = false;
		yield return Yielders.GetWaitForSeconds (1);
		combat.CanBeAttacked = true;
		samCollider.enabled = true;
		inResurrection = false;
    }
	public bool InUnControlState()
	{
		return State == CharacterState.Uncontrol || State == CharacterState.Dead || State == CharacterState.Operating ;
	}
    #endregion
    #region Sound
    public IEnumerator DeleteSelf()
    {
        yield return Yielders.GetWaitForSeconds(deadTime);
        Destroy(gameObject);
    }

    public void PlayDeadSound()
    {

    }

    #endregion
    #region MsgReceiver
    /// <summary>
    /// Each registration has a matching removal in UnReceiveMsg, called from OnDestroy.
    /// </summary>
    protected void ReceiveMsg()
    {
        QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BuildIconClick,OnBuildIconClick);
		QMsgDispatcher.RegisterGlobalMsg (this,MsgName.SamResurrection, OnSamResurrection);
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GamePause, OnGameFailed);
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.BossBeKill, OnKingDeadShow);
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.EnterInteractionObj, OnEnterInteractionObj);
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.ExitInteractionObj, OnExitInteractionObj);
	}
	/// <summary>
	/// Ignored in endless mode. For an object named "King", it goes idle first, since IdleState
	/// clears TargetObject, and then targets it.
	/// </summary>
	protected void OnKingDeadShow(params object[] paramList)
	{
		if (levelManager.isEndleddMode) {
			return;
		}
		GameObject king = (GameObject)paramList [0];
		string name = king.name;
		if (name == "King") {
			IdleState ();			
			combat.TargetObject = king;
		}
	}
	/// <summary>
	/// Registered for GamePause. It removes the health bar, stops all coroutines including
	/// resurgence, disables this component so Update stops, and halts the agent.
	/// </summary>
	protected void OnGameFailed(params object[] paramList)
	{
		if (blood != null) {
			blood.DestoryBoold (0);
		}
		StopAllCoroutines ();
		this.enabled = false;
		agent.Stop ();

	}
    protected void UnReceiveMsg()
    {
        QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BuildIconClick);
		QMsgDispatcher.UnRegisterGlobalMsg (this,MsgName.SamResurrection);
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GamePause);
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.BossBeKill);
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.EnterInteractionObj);
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.ExitInteractionObj);
	}

    #endregion
    #endregion
}
