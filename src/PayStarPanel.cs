using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Token: 0x02000124 RID: 292
public class PayStarPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	// Token: 0x170000B2 RID: 178
	public float curveDuration = 0.25f;

	// Token: 0x0600090F RID: 2319 RVA: 0x00031BE8 File Offset: 0x0002FDE8
	private void Init()
	{
		// The mask's authored alpha is kept so each opening fades back to it after closing has
		// faded it to zero.
		this.oriAphla = this.mask.color.a;
		// Listeners are added only once, guarded by inited in Open; calling Init again would stack
		// duplicate handlers.
		this.unlockBtn.onClick.AddListener(new UnityAction(this.OnUnlockClick));
		this.CloseBtn.onClick.AddListener(new UnityAction(this.OnCloseClick));
		this.maxWidth = this.barImage.sizeDelta.x;
	}

	// Token: 0x06000910 RID: 2320 RVA: 0x00031C60 File Offset: 0x0002FE60
	public void Open(int currTotalGrade, int targetGrade, int less, int levelIndex, int priceGold, int totalCost, Action UnlockCallBack, Action needMoreGold)
	{
		if (!this.inited)
		{
			this.Init();
			this.inited = true;
		}
		// Last sibling draws on top of the other panels under the same parent.
		base.transform.SetAsLastSibling();
		this.currTotal = currTotalGrade;
		this.targetValue = targetGrade;
		this.levelIndex = levelIndex;
		this.OnUnlockCallBack = UnlockCallBack;
		this.OnNeedMoreGoldCallBack = needMoreGold;
		this.priceGold = priceGold;
		this.totalCost = totalCost;
		this.window.transform.DOLocalMoveY(0f, this.curveDuration, false).SetEase(this.curve);
		this.mask.DOFade(this.oriAphla, this.curveDuration);
		base.gameObject.SetActive(true);
		this.opening = true;
		string text = totalCost.ToString();
		LTLocalization.GetText(this.TitleText, string.Format("Common_Level{0}_Title", levelIndex), false);
		string lstr = LTLocalization.GetText("PayStar_LessStar", false);
		LTLocalization.SetText(this.StarDescrText, string.Format(lstr, less));
		LTLocalization.GetText(this.MaybeText, "PayStar_Maybe", false);
		LTLocalization.GetText(this.PayDescrText, "PayStar_PayDescr", false);
		// The cost line shows the price per star times the missing star count, while the unlock
		// button shows totalCost, which is passed in separately and not checked against that
		// product.
		LTLocalization.SetText(this.CostText, string.Format("{0} X <Color=Yellow>{1}</Color>", priceGold, less));
		LTLocalization.SetText(this.unlockCostText, text);
		// targetGrade of zero gives infinity or NaN and a broken bar width; a current total above
		// the target makes the bar wider than its authored size.
		float num = (float)currTotalGrade / (float)targetValue;
		float x = this.maxWidth * num;
		Vector2 sizeDelta = this.barImage.sizeDelta;
		sizeDelta.x = x;
		this.barImage.sizeDelta = sizeDelta;
		LTLocalization.SetText(this.barText, string.Format("{0} / {1}", this.currTotal, this.targetValue));
		if (Shop.instance != null && Shop.instance.gameObject.activeInHierarchy)
		{
			Shop.instance.SetEffect(false);
		}
		AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, base.transform, false, true, 0f, false, 1f);
	}

	/// <summary>
	/// Reopens with the values from the last Open; before any Open, Init has not run, so oriAphla
	/// is zero and the buttons have no listeners.
	/// </summary>
	public void OpenWithoutSet()
	{
		base.transform.SetAsLastSibling();
		this.window.transform.DOLocalMoveY(0f, this.curveDuration, false).SetEase(this.curve);
		this.mask.DOFade(this.oriAphla, this.curveDuration);
		base.gameObject.SetActive(true);
		this.opening = true;
		AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, base.transform, false, true, 0f, false, 1f);
	}

	// Token: 0x06000913 RID: 2323 RVA: 0x00031F78 File Offset: 0x00030178
	private void OnUnlockClick()
	{
		// Clicks during the closing tween are ignored, so one close can start only once.
		if (!this.opening)
		{
			return;
		}
		Dictionary<HeroInfomationType, int> dictionary = XmlOperation.LoadHeroInfoData();
		int num = dictionary[HeroInfomationType.Gold];
		// Gold is only compared here; nothing in this panel subtracts it, so the deduction has to
		// happen in the unlock callback.
		if (num >= this.totalCost)
		{
			AudioController.Instance.SoundPlay(AudioName.Shop_Buy, base.transform, false, true, 0f, false, 1f);
			// LeaveToType picks what runs after the closing tween: 0 plain close, 1 unlocked, 2
			// not enough gold.
			this.LeaveToType = 1;
			this.OnCloseClick();
		}
		else
		{
			this.LeaveToType = 2;
			this.OnCloseClick();
			AudioController.Instance.SoundPlay(AudioName.UI_Common_Select, base.transform, false, true, 0f, false, 1f);
		}
	}

	// Token: 0x06000914 RID: 2324 RVA: 0x0003200C File Offset: 0x0003020C
	private void OnCloseClick()
	{
		if (!this.opening)
		{
			return;
		}
		this.opening = false;
		// The panel slides up out of view; the callbacks run only after the tween finishes, once
		// the panel is inactive.
		this.window.transform.DOLocalMoveY(1300f, this.curveDuration, false).SetEase(this.curve).OnComplete(delegate()
		{
			base.gameObject.SetActive(false);
			string hPRewards = string.Empty;
			int goldRemainder = 0;
			switch (this.LeaveToType)
			{
			case 0:
			{
				hPRewards = XmlOperation.GetLvNameWithIndex(this.levelIndex);
				// Gold is read after the close, so it reflects whatever the caller changed up to
				// then, not the unlock itself.
				goldRemainder = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold];
				TrackEvent.Instance.TrackOnStarUnlock(UMTrackToken.PromotionStagePayFormGold, hPRewards, false, this.totalCost, goldRemainder);
				break;
			}
			case 1:
			{
				hPRewards = XmlOperation.GetLvNameWithIndex(this.levelIndex);
				goldRemainder = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold];
				TrackEvent.Instance.TrackOnStarUnlock(UMTrackToken.PromotionStagePayFormGold, hPRewards, true, this.totalCost, goldRemainder);
				// Both callbacks are invoked without a null check, so Open must be given non-null
				// actions for the outcomes that can occur.
				this.OnUnlockCallBack.Invoke();
				WorldMap.instance.BackToWorldMap();
				break;
			}
			case 2:
			{
				this.OnNeedMoreGoldCallBack.Invoke();
				break;
			}
			}
			// Reset so the next close defaults to the plain close event.
			this.LeaveToType = 0;
		});
		this.mask.DOFade(0f, this.curveDuration);
		AudioController.Instance.SoundPlay(AudioName.UI_Common_Apply, base.transform, false, true, 0f, false, 1f);
	}

	// Token: 0x06000915 RID: 2325 RVA: 0x000320F8 File Offset: 0x000302F8
	private void Update()
	{
		if (this.opening && Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnCloseClick();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	// Token: 0x06000917 RID: 2327 RVA: 0x00032180 File Offset: 0x00030380
	public void OnPointerUp(PointerEventData eventData)
	{
		if (eventData == null)
		{
			return;
		}
		// Only a release over the mask itself closes; releases over the window's children are
		// ignored.
		if (eventData.pointerCurrentRaycast.gameObject != null && eventData.pointerCurrentRaycast.gameObject.GetInstanceID() == this.mask.gameObject.GetInstanceID())
		{
			this.OnCloseClick();
		}
	}

	// Token: 0x04000731 RID: 1841
	private bool inited;

	// Token: 0x04000732 RID: 1842
	private bool opening;

	// Token: 0x04000733 RID: 1843
	public GameObject window;

	// Token: 0x04000734 RID: 1844
	public Image mask;

	// Token: 0x04000735 RID: 1845
	public AnimationCurve curve;

	// Token: 0x04000736 RID: 1846
	public Text TitleText;

	// Token: 0x04000737 RID: 1847
	public Text barText;

	// Token: 0x04000738 RID: 1848
	public RectTransform barImage;

	// Token: 0x04000739 RID: 1849
	public Text StarDescrText;

	// Token: 0x0400073A RID: 1850
	public Text PayDescrText;

	// Token: 0x0400073B RID: 1851
	public Text CostText;

	// Token: 0x0400073C RID: 1852
	public Transform goldTr;

	// Token: 0x0400073D RID: 1853
	public Text MaybeText;

	// Token: 0x0400073E RID: 1854
	public Button unlockBtn;

	// Token: 0x0400073F RID: 1855
	public Text unlockCostText;

	// Token: 0x04000740 RID: 1856
	public Transform unlockGoldText;

	// Token: 0x04000741 RID: 1857
	public Button CloseBtn;

	// Token: 0x04000742 RID: 1858
	private int currTotal;

	// Token: 0x04000743 RID: 1859
	private int targetValue;

	// Token: 0x04000744 RID: 1860
	private int levelIndex;

	// Token: 0x04000745 RID: 1861
	private int priceGold;

	// Token: 0x04000746 RID: 1862
	private int totalCost;

	// Token: 0x04000747 RID: 1863
	private float maxWidth;

	// Token: 0x04000748 RID: 1864
	private float oriAphla;

	// Token: 0x04000749 RID: 1865
	private Action OnUnlockCallBack;

	// Token: 0x0400074A RID: 1866
	private Action OnNeedMoreGoldCallBack;

	// Token: 0x0400074B RID: 1867
	private int LeaveToType;
}
