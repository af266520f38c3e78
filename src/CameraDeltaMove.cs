/*
 * Moves a Unity camera to trail the object named "SAM", offset from its starting position by a
 * distance that grows piecewise with SAM's distance from mapCenter and then stops growing. A
 * private state value drives LateUpdate: Follow eases toward GetPosition, Drag and None leave the
 * camera still, and Idle and DeataPause count a timer up to delayOnPause before switching state.
 * StopCameraMove, StartCameraMove, DelayPause and Resume set that state, and MoveWithMouse moves
 * the camera along the flat axes built by GetMyAxis. GetPosition and Start run Init when Sam is
 * not yet set.
 */
using UnityEngine;
using System;

/** 
 *Description:  摄像机跟随视野 
*/
public class CameraDeltaMove : MonoBehaviour {
	//镜头自动跟随设置
	[Tooltip("自动划动速度")]public float autoSpeed = 3;   //自动划动速度
	
	//镜头手动滑出设置
	[Tooltip("手动划动速度")]public float dragSpeed = 0.3f;//手动划动速度
	[Tooltip("手划镜头范围")]public float DragLimit = 6.5f;//镜头手动滑出限制

	//镜头切换设置
	[Tooltip("镜头切换延迟")] public float delayOnPause = 0.5f; 

	//镜头自动切换的策略设置
	public float largeLimit = 8;
	/// <summary>
	/// DistanceFormula checks lowLimit, limit and largeLimit in that order, so they form three
	/// segments only when lowLimit &lt; limit &lt; largeLimit.
	/// </summary>
	public float limit = 5;
	public float lowLimit = 3;
	public float coefficient = 0.8f;	//倍率

	//镜头限制设置
	public Vector3 mapCenter;	//地图中心
	public Vector3 cameraCenter;	//移动中心
	public bool allowFoward = true;//允许上下移动
	public bool allowRight = true;//允许左右移动
	public bool noPosition = false;//仅使用移动功能

	private Transform Sam;
	private Vector3 oriPosition;
	private float cameraY;
	/// <summary>
	/// These hold the full length of each DistanceFormula segment and are computed once in Init, so
	/// changing the limits afterwards leaves them stale.
	/// </summary>
	private float limitValue1;
	private float limitValue2;
	private float limitValue3;
	private Vector3 foward;
	private Vector3 right;

	private int deateType = -1;//延迟执行状态类型
	/// <summary>
	/// Idle and DeataPause count this up each frame, and -1 marks a finished countdown.
	/// </summary>
	private float deateTime = -1;//延迟时间

	private float smoothSpeed;//镜头移动速度

	[SerializeField]private CameraType cameraType = global::CameraType.Default;//镜头类型
	[SerializeField]private AutoCameraType FollowType;//镜头的自动移动方式

	void Start ()
	{	
		if (Sam == null)
			Init ();
		GetMyAxis ();
		if (Application.platform == RuntimePlatform.WindowsEditor)
			dragSpeed *= 3;
	}
	public CameraType CameraType
	{
		get{
			return cameraType;
		}
		set{
			if(value == CameraType.Auto || value == CameraType.Default){
				FollowType = AutoCameraType.Follow;
			}else {
				FollowType = AutoCameraType.None;
			}
			cameraType = value;
		}
	}
	//获取当前摄像头的移动轴
	void GetMyAxis ()
	{
		Vector3 angle = transform.rotation.eulerAngles;
		// Turning forward back by the pitch angle about the camera's left axis gives a horizontal
		// forward direction, and right is that direction turned 90 degrees about up.
		foward = Quaternion.AngleAxis (angle.x, - transform.right) * transform.forward;
		right = Quaternion.AngleAxis (90, Vector3.up) * foward;
		
		foward = allowFoward ? foward : Vector3.zero;
		right = allowRight ? right : Vector3.zero;
	}
	/// <summary>
	/// 初始化镜头数值
	/// </summary>
	public void Init() {
		smoothSpeed = autoSpeed;
		Transform canvas = GameObject.Find("Canvas").transform;
		if(canvas.transform.position.y < 20){
			canvas.transform.Translate(0, 20, 0);
		}
		oriPosition = transform.position;
		Sam = GameObject.Find("SAM").transform;
		cameraY = transform.position.y;
		mapCenter.y = Sam.transform.position.y;
		// With the default values, the segments are 3*0.8=2.4, (5-3)*0.75*0.8=1.2 and
		// (8-5)*0.5*0.8=1.2, so the offset never exceeds 4.8.
		limitValue1 = lowLimit * coefficient;
		limitValue2 = (limit-lowLimit)*0.75f * coefficient;
		limitValue3 = (largeLimit-limit)*0.5f * coefficient;
		if(!noPosition) {
			Vector3 position = GetPosition ();
			transform.position = position;
		}
		// Unlike the setter and Resume, this path starts other camera types in Idle, so LateUpdate
		// moves them to None after the delay.
		cameraType = XmlOperation.GetCameraType();
		if(cameraType == CameraType.Auto || cameraType == CameraType.Default){
				FollowType = AutoCameraType.Follow;
		}else {
				FollowType = AutoCameraType.Idle;
		}
	}
	/// <summary>
	/// 移动地图中心
	/// </summary>
	/// <param name="move">Move.</param>
	public void MoveMapCenter(Vector3 move)
	{
		// All three centers shift together, so the followed offset stays the same relative to the
		// moved map.
		mapCenter += move;
		cameraCenter += move;
		oriPosition += move;
	}
	/// <summary>
	/// 设置地图中心
	/// </summary>
	public void SetNewCenter(Vector3 newMapCenter, Vector3 newCamCenter)
	{
	}
	/// <summary>
	/// 关闭摄像头镜头
	/// </summary>
	public void DelayPause()
	{
		FollowType = AutoCameraType.DeataPause;
		deateTime = 0;
	}
	public void StopCameraMove()
	{
		if (cameraType == CameraType.Default|| cameraType == CameraType.Auto) {
			FollowType = AutoCameraType.Idle;
		}
	}

	public void StartCameraMove()
	{
		if (cameraType == CameraType.Default|| cameraType == CameraType.Auto) {
			// Drag stops LateUpdate from moving the camera, so translations made by MoveWithMouse
			// are not pulled back.
			FollowType = AutoCameraType.Drag;
			deateTime = 0;
		}
	}
	//置为镜头自由动
	public void Resume()
	{
		if (cameraType == CameraType.Default || cameraType == CameraType.Auto) {
			FollowType = AutoCameraType.Follow;
		} else {
			FollowType = AutoCameraType.None;
		}
	}
	/// <summary>
	/// 摄像机视野
	/// </summary>
	void LateUpdate ()
	{
		switch (FollowType) {
		case AutoCameraType.Follow:
				Vector3 position = GetPosition ();
				// The blend factor uses fixedDeltaTime rather than frame time: with autoSpeed 3
				// and a 0.02 step, each frame covers 6% of the remaining gap.
				transform.position = Vector3.Lerp (transform.position, position, smoothSpeed * Time.fixedDeltaTime);
			break;
		case AutoCameraType.Drag:
				break;
		case AutoCameraType.None:
			break;
		case AutoCameraType.Idle:
			deateTime += Time.fixedDeltaTime;
			if(deateTime >= delayOnPause)
			{
				deateTime = -1;
				if(cameraType == CameraType.Default || cameraType == CameraType.Auto)
				{
					FollowType = AutoCameraType.Follow;
				}else 
				{
					FollowType = AutoCameraType.None;
				}
							
			}
			break;
		case AutoCameraType.DeataPause:
			deateTime += Time.fixedDeltaTime;
			if(deateTime >= delayOnPause)
			{
				deateTime = -1;
				FollowType = AutoCameraType.None;
			}
			break;	
		}

	}
	//手动滑动镜头
	public void MoveWithMouse ()
	{
		float mouseX = Input.GetAxis ("Mouse X");
		float mouseY = Input.GetAxis ("Mouse Y");
		if (mouseX != 0 || mouseY != 0) {
			// Both axes are negated, so the view moves opposite to the mouse.
			Vector3 move = -mouseX * dragSpeed * right + -mouseY * dragSpeed * foward;
			Vector3 delta = transform.position - cameraCenter;
			float oriDis = delta.magnitude;
			// Once the camera is beyond DragLimit, it rejects only moves that increase the
			// distance, so a single move can carry it past the limit.
			if (oriDis > DragLimit) {
				Vector3 newPos = transform.position + move;
				Vector3 newDelta = newPos - cameraCenter;
				float newDis = newDelta.magnitude;
				if (newDis> oriDis) {
					return;	
				}
			}
			transform.Translate(move,Space.World);
		}
	}
	/// <summary>
	/// 赋值摄像头位置
	/// </summary>
	/// <returns>The position.</returns>
	public Vector3 GetPosition ()
	{
		if(Sam == null)
			Init();
		// If SAM is 4 units from mapCenter, the result is 2.4+(4-3)*0.8*0.75=3.0 along that
		// direction, with y replaced by cameraY and x and z shifted by oriPosition.
		Vector3 position = Sam.position - mapCenter;
		Vector3 direction = Vector3.Normalize (position);
		float distan = position.magnitude;
		float length = DistanceFormula(distan);
		direction *= length;
		direction.y = cameraY;
		direction.x += oriPosition.x;
		direction.z += oriPosition.z;
		return direction;
	}	
	//根据角色距离确定摄像机距离
	float DistanceFormula (float distan)
	{
		float finalValue;
		if(distan <= lowLimit)
		{
			finalValue = distan * coefficient;
		}else if(distan <= limit)
		{
			float value3 = distan - lowLimit;
			finalValue = limitValue1 + value3 * coefficient * 0.75f;
		}else if(distan <= largeLimit)
		{
			float value3 = distan - limit;
			finalValue = limitValue1 + limitValue2 + value3 * coefficient * 0.5f;
		}else 
		{
			// Any distance beyond largeLimit gives the same capped offset.
			finalValue = limitValue1 + limitValue2 + limitValue3;
		}

		return finalValue;
	}
	

	private enum AutoCameraType
	{
		None = 0x00,
		Drag = 0x01,	//拖动镜头
		Follow = 0x02,	//镜头自动跟随
		Idle = 0x03,	//镜头归零状态
		DeataPause = 0x04,	//镜头延迟关闭
	}

	private enum PlayerDragType
	{
		None = 0x00,
		Drag = 0x01,	//拖动镜头
		Idle = 0x02,	//镜头归零状态
		Back = 0x03,	//镜头返回状态
	}
}
