/*
 * Shows a popup with an achievement's icon, title and text. The window scales in with a reusable
 * tween and hides on any pointer press, after which the single registered close callback runs. The
 * instance is created on first access from a prefab placed under the object named Canvas.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementTipsPanel : MonoBehaviour,IPointerDownHandler
{
	private static AchievementTipsPanel instance;

	public static AchievementTipsPanel Inistance
	{
		get
		{
			// The panel is created only when none is held; the setter lets the held instance be
			// replaced or cleared.
			if (instance	==	null)
			{
				GameObject 		canvas	= 	GameObject.Find("Canvas");
				GameObject 		ac 		=	Instantiate(Resources.Load<GameObject>("Prefabs/UI/Achievement/AchievementTipsPanel"),canvas.transform);
				ac.transform.localPosition	=	Vector3.zero;
				ac.transform.localScale		=	Vector3.one;
				instance 				=	ac.GetComponent<AchievementTipsPanel>();
			}

			return instance;
		}

		set { instance = value; }
	}

	public 	Transform							window;
	public 	Image								image;
	public  Text								titleText;
	public  Text								contentText;
	public 	RectTransform						titleBgRect;

	public 	AnimationCurve						curve;
	public 	Vector3								oriScale		=	new Vector3(0.3f,0.3f,0.3f);
	public 	float 								animaTime		=	0.5f;
	private Tweener 							tween;

	private Dictionary<AchievementName	,	AchievementData> 	data;
	private Action OnCloseAction;

	/// <summary>
	/// Builds the open tween once, paused and not auto-killed so Restart can replay it, running on
	/// unscaled time; it also caches the achievement definitions.
	/// </summary>
	public void Init()
	{
		//初始化动画
		tween		=	window.DOScale(1f,animaTime)	.SetUpdate(true)	.SetAutoKill(false)	.SetEase(curve).Pause();

		//读取成就信息
		data		=	JsonOperation.ReadAchievementContentJson(false);
	}

	public void SetContent(AchievementName aName,Sprite sp)
	{
		// Initialises on first use, so calling Init beforehand is optional.
		if (tween	== 		null)
		{
			Init();
		}

		//显示成就图标 标题 信息
		gameObject	.SetActive(true);
		LTLocalization.SetText(titleText	,	data[aName].titile		);
		LTLocalization.SetText(contentText	,	data[aName].content	);
		image		.sprite		= 	sp;

		//根据信息的长度调整bg的长度
		Vector2	sizeDelta	=	titleBgRect.sizeDelta;
		// The title background is sized to the text's preferred width plus 75; for example, a
		// 200-wide title gives 275.
		float	lengthX		=	titleText.preferredWidth	+	75;
		sizeDelta.x		=		lengthX;
		titleBgRect		.sizeDelta		=	sizeDelta;

		//播放动画
		window			.localScale		=	oriScale;
		// Scale is reset before Restart so every opening grows from oriScale.
		tween			.Restart();
		
		AudioController.Instance.SoundPlay(AudioName.UI_Common_WindowOpen,this.transform,false,true,0f,false,1f);
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		gameObject.SetActive(false);
		if (OnCloseAction	!=	null)
		{
			OnCloseAction	.Invoke();
		}
	}

	public void SetCloseAction(Action closeAction)
	{
		// Only the first callback is kept, and later calls are ignored.
		if (OnCloseAction	==	null)
		{
			OnCloseAction	=	closeAction;
		}
	}
}
