/*
 * Builds and runs the achievement screen. On start it fills pre-made list items from the
 * achievement definitions and the saved progress, sorts them into claimable, already-claimed and
 * unfinished groups, stacks them in that order, then fades the screen in. Claiming a reward
 * credits gold, stores the claimed marker, saves, and swaps the item to its completed look after a
 * short bounce. The pressed and entered flags gate input: the back action works only after the
 * fade-in has finished and only once per visit, and OnEnable clears both and replays the fade when
 * the screen is shown again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Achievement : MonoBehaviour
{

	public Transform			childTranform;
	public ScrollRect			sr;
	public GridLayoutGroup		grid;
	public Button				backButton;
	public RectTransform		contentParent;
	public Text					TitleText;
	public RectTransform 		DownTips;
	public Transform			contentTr;
	public ScrollRect			scRect;
	public GameObject 			compleEffectPrefab;
	public GameObject 			activeEffectPrefab;
	public CanvasGroup			btnCG;
	public CanvasGroup			titleCG;

	/// <summary>
	/// Canvas groups of at most the first five items in display order; only these are faded in by
	/// EnterAnimation.
	/// </summary>
	List<CanvasGroup>		contentList;
	/// <summary>
	/// Particle scale chosen by CheckResolution in Awake and applied to the children of every
	/// spawned effect.
	/// </summary>
	private	Vector3			psScale;
	/// <summary>
	/// Content position captured in Start; BtnBack restores it so the list reopens at the same
	/// starting offset.
	/// </summary>
	private Vector3			oriPo;
	/// <summary>
	/// Set by BtnBack to block repeated back presses; GetAwardButtonClick also returns early while
	/// it is set.
	/// </summary>
	private bool			pressed;
	private bool 			inited;
	/// <summary>
	/// Becomes true only when EnterAnimation finishes, and BtnBack does nothing before that.
	/// </summary>
	private bool 			entered;
	/// <summary>
	/// Awake runs before Start, so psScale is set before SetContent spawns any effect.
	/// </summary>
	private void Awake()
	{
		CheckResolution();
	}
	void Start ()
	{
		AudioController.Instance.BGMPlay(AudioName.BGM_WorldMap,1f,true);
		backButton.onClick.AddListener(BtnBack);
		LTLocalization.GetText(TitleText	,"Achievement_Title"	,false	);
		oriPo	= 	contentParent.localPosition;
		SetContent();
		StartCoroutine(EnterAnimation());
		// Plays a refusal sound whenever the scroll position overshoots either end by more than
		// 0.01, for example during elastic overscroll.
		scRect.onValueChanged.AddListener(delegate(Vector2 x)
			{
				if (sr.verticalNormalizedPosition	<=  -0.01f
					||	sr.verticalNormalizedPosition	>= 	1.01f)
				{
					AudioController.Instance.SoundPlay(AudioName.UI_Game_ShopItemCantUse,this.transform,false,true,0f,false,1f);
				}
			} );
		// Marks setup as done so later OnEnable calls can replay the entrance.
		inited 	= true;
	}

	private void OnEnable()
	{
		entered 	= false;
		pressed 	= false;
		// On the first enable Start has not run yet and contentList is still null, so Start plays
		// the animation instead.
		if (inited)
		{
			StartCoroutine(EnterAnimation());
		}
	}

	private void SetContent()
	{
		Dictionary<AchievementName	,	AchievementData> 	aDic 	=  JsonOperation.ReadAchievementContentJson(false);
		Dictionary<AchievementName	,	int> 				saveDic	=  XmlOperation.LoadAchievementData();
		
		// Child 0 of contentTr is the background, so items are taken from index 1 in dictionary
		// order; each definition needs a matching prepared child.
		int	counter 	= 1;

		List<Transform> 	canGetList 			= new List<Transform>();
		List<Transform>  	completeOrLockList 	= new List<Transform>();
		List<Transform>		lockList			= new List<Transform>();

		foreach (AchievementName key in aDic.Keys)
		{
			Transform child = contentTr.GetChild(counter++);
			string achievementName = key.ToString();
			AchievementName	achiKey			=	(AchievementName) (	Enum.Parse(typeof(AchievementName)	,achievementName	)	);
			// The object is named after the enum value so GetAwardButtonClick can parse the
			// achievement back from the clicked button's grandparent.
			child.gameObject.name			=	achiKey.ToString();

			Image	eachImageComponent		=	child.Find("Icon")					.GetComponent<Image>();
			Sprite	eachSprite				= 	Resources.Load<Sprite>("Sprite/AchievementsPicture/" + achievementName);
			// A missing sprite leaves the prefab's icon in place.
			if (eachSprite	!=	null)
			{
				eachImageComponent.sprite	= 	eachSprite;
			}
			Text 	eachTitleText 			= 	child.Find("AchiName")				.GetComponent<Text>();
			string 	name 					= 	aDic[key].titile;
			LTLocalization.SetText(eachTitleText, name);

			Text 	eachContentText =	child.Find("AchiContent")			.GetComponent<Text>();
			// The definition's content is a format string whose placeholder is filled with the
			// target value.
			string	content					=	String.Format(aDic[key].content	,aDic[key].value);
			LTLocalization.SetText(eachContentText, content);

			// Every defined achievement must also have a saved entry, or this indexer throws.
			int 	instanceValue 			= 	saveDic[key];

			Image	completeImage			=	child.Find("CompleteArea/CompleteIma")	.GetComponent<Image>();
			Text	awardValueText			= 	child.Find("CompleteArea/AwardValue")	.GetComponent<Text>();
			Button 	awardButton				=	child.Find("CompleteArea/GoldButton")	.GetComponent<Button>();
				
			//字典中存储的状态分3种 : 已获得/可领取/未达成
			if(instanceValue	==	65535)
			{
				// 65535 is the value GetAwardButtonClick saves after a claim, so the item shows
				// only its completed image.
				completeImage				.gameObject.SetActive(true);
				awardValueText				.gameObject.SetActive(false);
				awardButton					.gameObject.SetActive(false);
				completeOrLockList.Add(child);
			}
			else if (instanceValue	>=	aDic[key].value)
			{
				// Progress has reached the target but the reward is unclaimed, so the button gets
				// the claim handler and an effect scaled by psScale.
				LTLocalization.SetText(awardValueText, aDic[key].award.ToString());
				awardButton.enabled			= 	true;
				awardButton.onClick.AddListener(GetAwardButtonClick);
				GameObject 	activeEffect 			=	Instantiate(activeEffectPrefab,awardButton.transform,false);
				SetActiveEffectScale(activeEffect.transform);
				canGetList.Add(child);
			}
			else
			{
				LTLocalization.SetText(awardValueText, aDic[key].award.ToString());
				Image		barImageComponent=	child.Find("Bar/BarValue").GetComponent<Image>();
				Vector2		sizeDelta		 =	barImageComponent.rectTransform.sizeDelta;
				// Bar width is progress over target times the full width: 3 of 10 on a 200-wide
				// bar gives 60, while 1 of 10 gives 20, which the check below drops to 0.
				float 		rate			 =	(float) instanceValue / (float) aDic[key].value;
				float 		xSize  			 = 	rate * sizeDelta.x;
				if (xSize	<	30)
				{
					xSize	=	0;
				}
				// sizeDelta is a struct copy, so it must be assigned back to the rect transform to
				// take effect.
				sizeDelta.Set(xSize,sizeDelta.y);
				barImageComponent.rectTransform.sizeDelta	=	sizeDelta;
				lockList.Add(child);
			}
		}
		// The height counts every child, background included, at 311 each; for example, 10 items
		// plus the background give 3421.
		float 	contentHeight 	= 	contentParent.childCount * 311;
		Vector2	parentSize		=	contentParent.sizeDelta;
		parentSize.y			=	contentHeight;
		contentParent.sizeDelta	=	parentSize;

		//改变各个成绩的上下顺序 将已获得的/未达成的全部放到下边
		//因为普通的添加方法是逐个添加 存在一个累计效应 所以添加到后边时 高度已经非常大了 不用担心覆盖问题
		counter 			= 	1;	//因为背景UI是0 所以要从1开始
		// Item n in display order is placed at -170 - n*311: the first at -481, the second at
		// -792, and so on.
		int		oriHeight		=	-170;

		//成就每个的高度
		int		eachHeight	=	311;
		contentList			=	new List<CanvasGroup>();

		// Claimable items come first, then claimed ones, then unfinished ones; counter carries
		// across the three loops so the stack has no gaps.
		for (int i = 0; i < canGetList.Count; i++)
		{
			Vector3	pos	=	canGetList[i].localPosition;
			pos.y			=		oriHeight - counter * eachHeight;
			canGetList[i].localPosition	=	pos;
			// The sibling index follows counter, so hierarchy order matches visual order behind
			// the background at index 0.
			canGetList[i].SetSiblingIndex(counter);
			counter++;
			if (contentList.Count	<	5)
			{
				CanvasGroup cg 	= canGetList[i].GetComponent<CanvasGroup>();
				contentList.Add(cg);
			}
		}
		for (int i = 0; i < completeOrLockList.Count; i++)
		{
			Vector3	pos	=	completeOrLockList[i].localPosition;
			pos.y			=		oriHeight - counter * eachHeight;
			completeOrLockList[i].localPosition	=	pos;
			completeOrLockList[i].SetSiblingIndex(counter);
			counter++;
			if (contentList.Count	<	5)
			{
				CanvasGroup cg 	= completeOrLockList[i].GetComponent<CanvasGroup>();
				contentList.Add(cg);
			}
		}

		for (int i = 0; i < lockList.Count; i++)
		{
			Vector3	pos	=	lockList[i].localPosition;
			pos.y			=		oriHeight - counter * eachHeight;
			lockList[i].localPosition	=	pos;
			lockList[i].SetSiblingIndex(counter);
			counter++;
			if (contentList.Count	<	5)
			{
				CanvasGroup cg 	= lockList[i].GetComponent<CanvasGroup>();
				contentList.Add(cg);
			}
		}
	}

	private void GetAwardButtonClick()
	{
		if (pressed)
		{
			return;
		}

		// The clicked button is read from the EventSystem selection; its parent is CompleteArea
		// and its grandparent is the item named in SetContent.
		Transform	clickButton		=	EventSystem.current.currentSelectedGameObject.transform;
		// Definitions and saved progress are reloaded on each claim rather than kept from
		// SetContent.
		Dictionary<AchievementName	,	AchievementData> 	aDic 	=  JsonOperation.ReadAchievementContentJson(false);
		Dictionary<AchievementName	,	int> 				sDic	=  XmlOperation.LoadAchievementData();
		
		AchievementName		aName	=	(AchievementName) (	Enum.Parse(typeof(AchievementName), clickButton.parent.parent.name)	);
		int 				value	=	sDic[aName];
        
		AudioController.Instance.SoundPlay(AudioName.Achi_GetAward,this.transform,false,true,0f,false,1f);

		Button	thisButton	=	clickButton.GetComponent<Button>();
		// Disabling the button stops it firing onClick again while the bounce plays.
		thisButton.enabled	=	false;

        // Gold is credited and the claimed marker stored before the file is written, so both
        // changes go out in the same save.
        XmlOperation.SaveChangeHeroInfomationValue(HeroInfomationType.Gold, aDic[aName].award);
		XmlOperation.SaveAchievementDataXML(aName,65535);

		XmlOperation.WriteXmlFile();

		XmlOperation.RemoveRedTipsDataXML(SceneName.Achievement,aName.ToString());

		GameObject	awardValueText		=		clickButton.parent.Find("AwardValue")		.gameObject;
		awardValueText.SetActive(false);
		GameObject	CompleteIma			=		clickButton.parent.Find("CompleteIma")		.gameObject;

		GameObject	comEffect			=	Instantiate(compleEffectPrefab,clickButton,false);
		SetActiveEffectScale(comEffect.transform);
		
		// Bounces to 1.3 over 0.35 s and back over 0.35 s; after 0.7 s the item shows its
		// completed image and the button is hidden.
		Sequence seq = DOTween.Sequence();
		seq	.Append(clickButton.DOScale(1.3f,0.35f))
			.Append(clickButton.DOScale(1f,0.35f))
			.AppendCallback(()=>
			{
				awardValueText	.SetActive(false);
				CompleteIma		.SetActive(true);
				clickButton		.gameObject.SetActive(false);
                
			});
	}

	/// <summary>
	/// 设置粒子的scale
	/// </summary>
	private void SetActiveEffectScale(Transform effTr)
	{
		// Only direct children of the effect are rescaled; the root keeps its own scale.
		for (int i = 0; i < effTr.childCount; i++)
		{
			Transform thisTr		=	effTr.GetChild(i);
			thisTr.localScale		=   psScale;
		}
	}
	
	void Update () 
	{
		// Escape goes through BtnBack, so the same pressed and entered guards apply.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BtnBack();
		}
	}

	public void BtnBack()
	{
		if (pressed || !entered)
		{
			return;
		}

		AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply,this.transform,false,true,0f,false,1f);
		pressed						=	true;
		contentParent.localPosition =	oriPo;
		WorldMap.instance.BackToWorldMap(gameObject);
	}

	IEnumerator EnterAnimation()
	{
		// Each fade lasts twice the shared UI change duration, and starts are staggered by 0.05 s:
		// button, then title, then each listed item.
		float time = MonitorData.Instance.UIChangeDuration * 2f;

		// Everything is hidden first, so the fade also starts from transparent when the entrance
		// is replayed.
		btnCG.alpha 		= 0f;
		titleCG.alpha 	= 0f;
		for (int i = 0; i < contentList.Count; i++)
		{
			contentList[i].alpha 	= 0f;
		}

		yield return Yielders.GetWaitForSeconds(0.05f);
		btnCG.DOFade(1f,time);
		yield return Yielders.GetWaitForSeconds(0.05f);
		titleCG.DOFade(1f,time);
		yield return Yielders.GetWaitForSeconds(0.05f);
		for (int i = 0; i < contentList.Count; i++)
		{
			contentList[i].DOFade(1f,time);
			yield return Yielders.GetWaitForSeconds(0.05f);
		}

		entered 		= true;
	}

	private void CheckResolution()
	{
		float screenWidth 	= Screen.width;
		float	screenHeight 	= Screen.height;
		float	rate 			= screenWidth 	/ 	screenHeight;

		// Width over height selects the scale: 1024x768 (1.33) gives 0.6, 1920x1080 (1.78) gives
		// 0.82, and 2160x1080 (2.0) gives 0.93. Wider screens keep the content scale and use a
		// unit particle scale.
		if (rate	<=	1.4f)
		{
			// Content keeps z at 1, while particles are scaled evenly on all three axes.
			Vector3 scale	=	new Vector3(0.6f	,0.6f	,1f);
			contentTr		.transform.localScale		=	scale;
			psScale			=	new Vector3(0.6f,0.6f,0.6f);
		}
		else if (rate	<=	1.78f)
		{
			Vector3 scale	=	new Vector3(0.82f	,0.82f	,1f);
			contentTr		.transform.localScale		=	scale;
			psScale			=	new Vector3(0.82f,0.82f,0.82f);
		}
		else if(rate	<=	2f)
		{
			Vector3 scale	=	new Vector3(0.93f	,0.93f	,1f);
			contentTr		.transform.localScale		=	scale;
			psScale			=	new Vector3(0.93f,0.93f,0.93f);
		}
		else
		{
			psScale			=	Vector3.one;
		}
	}
}
