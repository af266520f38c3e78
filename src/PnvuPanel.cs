using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Token: 0x020001A3 RID: 419
public class PnvuPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMsgReceiver
{
	// Token: 0x06000E45 RID: 3653 RVA: 0x0005C6F8 File Offset: 0x0005A8F8
	private void Awake()
	{
		int width = Screen.width;
		int height = Screen.height;
		Transform transform = base.transform.Find("Window");
		// Screens of 1.4:1 or narrower, e.g. 4:3 at 1.33, shrink the window to fit.
		if ((float)width / (float)height <= 1.4f)
		{
			transform.localScale = new Vector3(0.8f, 0.8f);
		}
	}

	// Token: 0x06000E46 RID: 3654 RVA: 0x0005C74C File Offset: 0x0005A94C
	private void Update()
	{
		// Once the purchase panel is destroyed, the window comes back a single time.
		if (this.toPanel && this.scr == null)
		{
			this.OnBack();
			this.toPanel = false;
		}
	}

	// Token: 0x06000E47 RID: 3655 RVA: 0x0005C758 File Offset: 0x0005A958
	public void Init(Action onFinish)
	{
		this.finishAc = onFinish;
		this.hodler = JsonOperation.ReadHeroDataHolder();
		Dictionary<HeroInfomationType, int> dictionary = XmlOperation.LoadHeroInfoData();
		this.currExpValue = dictionary[HeroInfomationType.EXP];
		this.level = dictionary[HeroInfomationType.Level];
		// Levels count from 1 while AttributeData is indexed from 0.
		this.levelIndex = this.level - 1;
		this.maxLv = MonitorData.Instance.HeroMaxLevel;
		this.maxLvIndex = this.maxLv - 1;
		LTLocalization.GetText(this.TitleText, "ShopItem_Pnvu_Use", false);
		// Experience beyond the threshold of the current level, e.g. 1250 total with 1000 required
		// leaves 250.
		this.currSurplusEXP = this.currExpValue - this.hodler.AttributeData[this.levelIndex].RequireExp;
		this.SetLevelTextAndEffect(this.level, false);
		// Bar fraction within the current level, e.g. 250 of 500 to next gives 0.5; a zero
		// ToNextLevelExp divides by zero.
		this.currPercent = (float)this.currSurplusEXP / (float)this.hodler.AttributeData[this.levelIndex].ToNextLevelExp;
		this.EXPBarImage.fillAmount = this.currPercent;
		LTLocalization.SetText(this.EXPBarText, this.currPercent.ToString("p0").Replace(" ", string.Empty));
		AudioController.Instance.SoundPlay(AudioName.Victory_Open, base.transform, false, true, 0f, false, 1f);
		this.targetEXP = this.hodler.AttributeData[this.maxLvIndex].RequireExp;
		// Always true, so the animation and skip button always start.
		if (this.CalculateTargetExpAndLevel())
		{
			this.MaskButton.gameObject.SetActive(true);
			this.MaskButton.onClick.AddListener(new UnityAction(this.OnStopEvent));
			this.animationCor = base.StartCoroutine(this.FakeToTargetExpAndLevel());
		}
		base.StartCoroutine(this.PlayRainbow());
	}

	// Token: 0x06000E48 RID: 3656 RVA: 0x0005C8F4 File Offset: 0x0005AAF4
	private void OnStopEvent()
	{
		this.MaskButton.gameObject.SetActive(false);
		// StopCoroutine with a null animationCor throws; the mask button is only shown after the
		// coroutine is started.
		base.StopCoroutine(this.animationCor);
		this.CompletedAnimation();
	}

	// Token: 0x06000E49 RID: 3657 RVA: 0x0005C91C File Offset: 0x0005AB1C
	private bool CalculateTargetExpAndLevel()
	{
		// Number of bar fills played, e.g. level 5 of max 30 gives 26, one more than the levels
		// gained.
		this.upLvValue = MonitorData.Instance.HeroMaxLevel - this.level + 1;
		return true;
	}

	// Token: 0x06000E4A RID: 3658 RVA: 0x0005C948 File Offset: 0x0005AB48
	private IEnumerator FakeToTargetExpAndLevel()
	{
		float duration = 0.1f;
		LTLocalization.SetText(this.EXPBarText, "100%");
		int lv = 0;
		while (lv < this.upLvValue)
		{
			this.EXPBarImage.fillAmount = 0f;
			// Waiting a frame lets the empty bar render before it fills again.
			yield return null;
			Tween tween = this.EXPBarImage.DOFillAmount(1f, duration);
			yield return tween.WaitForCompletion();
			// The last pass shows the maximum level plus one, since lv starts at zero;
			// CompletedAnimation sets the text back to the maximum.
			this.SetLevelTextAndEffect(this.level + lv, true);
			lv++;
		}
		yield break;
	}

	// Token: 0x06000E4B RID: 3659 RVA: 0x0005C964 File Offset: 0x0005AB64
	private IEnumerator ToTargetExpAndLevel()
	{
		int i = 1;
		while (i <= this.upLvValue)
		{
			float duration = 0.1f;
			float lessPercent = 1f - this.currPercent;
			// The text steps by the remaining fraction over targetFrameRate frames; a target rate
			// of zero or below makes the step infinite or negative and the loop can fail to end.
			float value = lessPercent / (float)Application.targetFrameRate;
			Tween upLvTween = this.EXPBarImage.DOFillAmount(1f, duration);
			while (this.currPercent < 1f)
			{
				this.currPercent += value;
				LTLocalization.SetText(this.EXPBarText, this.currPercent.ToString("p0").Replace(" ", string.Empty));
				yield return null;
			}
			this.currPercent = 1f;
			LTLocalization.SetText(this.EXPBarText, "100%");
			yield return upLvTween.WaitForCompletion();
			this.SetLevelTextAndEffect(this.level + i, true);
			yield return Yielders.GetWaitForSeconds(0.1f);
			// The bar is emptied between levels only while the top level has not been reached.
			if (this.levelIndex + 1 + this.upLvValue < MonitorData.Instance.HeroMaxLevel)
			{
				this.currPercent = 0f;
				this.EXPBarImage.fillAmount = 0f;
				LTLocalization.SetText(this.EXPBarText, "0%");
			}
			i++;
		}
		yield return Yielders.GetWaitForSeconds(0.1f);
		if (this.levelIndex + 1 + this.upLvValue < MonitorData.Instance.HeroMaxLevel)
		{
			int toNextValue = this.hodler.AttributeData[this.levelIndex + this.upLvValue].ToNextLevelExp;
			float duration2 = (this.currPercent < 0.5f) ? 1f : 0.5f;
			float lessPercent = this.SurplusPercent - this.currPercent;
			float value = lessPercent / (float)Application.targetFrameRate;
			Tween tween = this.EXPBarImage.DOFillAmount(this.SurplusPercent, duration2);
			while (this.currPercent < this.SurplusPercent)
			{
				this.currPercent += value;
				LTLocalization.SetText(this.EXPBarText, this.currPercent.ToString("p0").Replace(" ", string.Empty));
				yield return null;
			}
			this.currPercent = this.SurplusPercent;
			LTLocalization.SetText(this.EXPBarText, this.SurplusPercent.ToString("p0").Replace(" ", string.Empty));
			yield return tween.WaitForCompletion();
		}
		yield break;
	}

	// Token: 0x06000E4C RID: 3660 RVA: 0x0005C980 File Offset: 0x0005AB80
	private void CompletedAnimation()
	{
		this.SetLevelTextAndEffect(MonitorData.Instance.HeroMaxLevel, false);
		// Ongoing fill tweens are killed so they cannot override the full bar set below.
		if (DOTween.IsTweening(this.EXPBarImage, false))
		{
			DOTween.Kill(this.EXPBarImage, false);
		}
		this.EXPBarImage.fillAmount = 1f;
		LTLocalization.SetText(this.EXPBarText, "100%");
		// The next release on the mask then destroys the panel.
		this.clickType = 1;
	}

	// Token: 0x06000E4D RID: 3661 RVA: 0x0005C9E8 File Offset: 0x0005ABE8
	private void OnBack()
	{
		this.Mask.transform.SetAsFirstSibling();
		this.window.gameObject.SetActive(true);
	}

	// Token: 0x06000E4E RID: 3662 RVA: 0x0005CA08 File Offset: 0x0005AC08
	private void SetLevelTextAndEffect(int levelValue, bool UpdateEffest)
	{
		string text = levelValue.ToString();
		LTLocalization.SetText(this.LevelText, text);
	}

	// Token: 0x06000E4F RID: 3663 RVA: 0x0005CA2C File Offset: 0x0005AC2C
	private IEnumerator PlayRainbow()
	{
		yield return Yielders.GetWaitForSeconds(0.5f);
		this.window.DOShakePosition(1f, 5f, 5, 90f, false, true).SetUpdate(true);
		Transform rainbow = base.transform.Find("Rainbow");
		rainbow.gameObject.SetActive(true);
		yield return Yielders.GetWaitForSeconds(10.5f);
		AudioController.Instance.SoundStop(AudioName.Victory_Open, base.transform);
		AudioController.Instance.SoundPlay(AudioName.Victory_Loop, base.transform, true, true, 0f, false, 1f);
		yield break;
	}

	// Token: 0x06000E50 RID: 3664 RVA: 0x0005CA48 File Offset: 0x0005AC48
	public void OnPointerDown(PointerEventData eventData)
	{
	}

	// Token: 0x06000E51 RID: 3665 RVA: 0x0005CA4C File Offset: 0x0005AC4C
	public void OnPointerUp(PointerEventData eventData)
	{
		GameObject gameObject = eventData.pointerCurrentRaycast.gameObject;
		if (gameObject != this.Mask)
		{
			return;
		}
		// The first release on the mask before the animation ends only arms the close; a second
		// release closes it.
		if (this.clickType != 1)
		{
			this.clickType = 1;
		}
		else
		{
			// Destroy takes effect at the end of the frame, so finishAc still runs on a live
			// object.
			UnityEngine.Object.Destroy(base.gameObject);
			if (this.finishAc != null)
			{
				this.finishAc();
			}
		}
	}

	// Token: 0x0400097D RID: 2429
	public Transform window;

	// Token: 0x0400097E RID: 2430
	public Animator animator;

	// Token: 0x0400097F RID: 2431
	public Image EXPBarImage;

	// Token: 0x04000980 RID: 2432
	public Text EXPBarText;

	// Token: 0x04000981 RID: 2433
	public Button ContinueBtn;

	// Token: 0x04000982 RID: 2434
	private GameObject lvUpEffect;

	// Token: 0x04000983 RID: 2435
	private ParticleSystem ps;

	// Token: 0x04000984 RID: 2436
	private SceneName sceneName;

	// Token: 0x04000985 RID: 2437
	private int currSurplusEXP;

	// Token: 0x04000986 RID: 2438
	private int currExpValue;

	// Token: 0x04000987 RID: 2439
	private float currPercent;

	// Token: 0x04000988 RID: 2440
	private int level;

	// Token: 0x04000989 RID: 2441
	private int levelIndex;

	// Token: 0x0400098A RID: 2442
	private bool toPanel;

	// Token: 0x0400098B RID: 2443
	private PurchasePanel scr;

	// Token: 0x0400098C RID: 2444
	private bool hasVideo;

	// Token: 0x0400098D RID: 2445
	private bool watched;

	// Token: 0x0400098E RID: 2446
	public GameObject Mask;

	// Token: 0x0400098F RID: 2447
	public Button MaskButton;

	// Token: 0x04000990 RID: 2448
	public Text TitleText;

	// Token: 0x04000991 RID: 2449
	public Text LevelText;

	// Token: 0x04000992 RID: 2450
	private GameObject UnlockPanel;

	// Token: 0x04000993 RID: 2451
	private Text ContentText;

	// Token: 0x04000994 RID: 2452
	private SpriteRenderer IconImage;

	// Token: 0x04000995 RID: 2453
	private Animator unlockAnimator;

	// Token: 0x04000996 RID: 2454
	private List<SkillDescrConfig> unlockSkillConfigList;

	// Token: 0x04000997 RID: 2455
	private Action finishAc;

	// Token: 0x04000998 RID: 2456
	private HeroDataHolder hodler;

	// Token: 0x04000999 RID: 2457
	private Coroutine animationCor;

	// Token: 0x0400099A RID: 2458
	private Coroutine showUnlockCor;

	// Token: 0x0400099B RID: 2459
	private int targetEXP;

	// Token: 0x0400099C RID: 2460
	private int upLvValue;

	// Token: 0x0400099D RID: 2461
	private int SurplusEXP;

	// Token: 0x0400099E RID: 2462
	private float SurplusPercent;

	// Token: 0x0400099F RID: 2463
	private float LevelUpInterval = 0.01f;

	// Token: 0x040009A0 RID: 2464
	private int maxLv = 30;

	// Token: 0x040009A1 RID: 2465
	private int maxLvIndex = 29;

	// Token: 0x040009A2 RID: 2466
	private int clickType = -1;
}
