/*
 * A Unity panel that offers two ways past a locked stage. The first is buying a store item through
 * the SDK; the second, shown after the player declines, spends in-game gold to unlock one stage.
 * OpenPanel registers global message handlers and sets up the first view, and if no prices are
 * cached it asks the SDK for them. SDK replies arrive later as messages, and most carry an
 * instance id that is checked against this object's. Declining on the first view fades into the
 * gold view, success on either path destroys the panel and starts the battle, and a spinner
 * rotates in Update while a request is pending.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class StagePayPanel : MonoBehaviour,IPointerDownHandler, IPointerUpHandler,IMsgReceiver,IMsgSender
{
	public Button applyButton, cancelButton;
	public GameObject mask;
	public Text contentForAll, contentForOne;
	public Text priceTxt, cancelText;
	public Transform loadingImage;
	public Image image;
	public Sprite loadingSP, failedSp;
	public CanvasGroup cg;
	public GameObject goldImage;
	public Image iconImage;
	public Sprite keyAll, keyOne;

	public CanvasGroup tipsCG;
	public Text TipsText;

	private bool inited = false;
	private bool isFirstTipsStage;
	private bool buyed = false;
	/// <summary>
	/// Price per purchase type, filled by OnGetIapInfoOK; null means prices are not loaded yet, so
	/// OpenPanel and the green button request them first.
	/// </summary>
	Dictionary<PurchaseType, string> dict;
	/// <summary>
	/// Third value of the price reply, placed before the price in priceTxt.
	/// </summary>
	private string P;
	private int levelIndex;
	private string stageName;

	private bool isConnecting=true;

	/// <summary>
	/// True on the purchase view, false once ChangeContent has switched to the gold view; it
	/// decides what both buttons do.
	/// </summary>
	private bool InFirstPanel = true;

	private float speed = 60f;

	/// <summary>
	/// "Not enough gold" tip tween, built once, paused and not auto-killed so Restart can replay
	/// it.
	/// </summary>
	Sequence seq;
	/// <summary>
	/// Runs once per object because of the inited flag; adding the listeners again would fire each
	/// click twice.
	/// </summary>
	private void Init()
	{
		LTLocalization.GetText(cancelText, "Common_StagePayCancel1", false);
		LTLocalization.GetText(contentForOne, "Common_StagePayGold", false);
		LTLocalization.GetText(TipsText, "Common_NotEnoughGold", false);

		speed = MonitorData.Instance.UIRotateSpeed;

		inited = true;
		applyButton.onClick.AddListener (OnGreenButtonClick);
		cancelButton.onClick.AddListener (OnRedButtonClick);
		seq = DOTween.Sequence();
		// Fades in, holds for 1 second, then fades out.
		seq.Append (tipsCG.DOFade (1f, MonitorData.Instance.UIChangeDuration)).AppendInterval (1f)
			.Append (tipsCG.DOFade (0, MonitorData.Instance.UIChangeDuration)).Pause ().SetAutoKill (false);
	}
	/// <summary>
	/// Deactivating triggers OnDisable, which unregisters the messages; a first-tips stage still
	/// goes into battle after closing.
	/// </summary>
	private void CancelButtonClick()
	{
		gameObject.SetActive (false);
		WorldMap.instance.BackToWorldMap ();
		if (isFirstTipsStage) {
			WorldMap.instance.ToBattle();
		}
	}
	
	/// <summary>
	/// Handlers are registered first so replies to the requests sent below are caught.
	/// </summary>
	public void OpenPanel(bool firstTips,int lv)
	{
		ReceiveMsg ();
		if(!inited)	Init();
		buyed = false;
		levelIndex = lv;
		// lv 7 gives "Stage07"; lv 123 gives "Stage123" because PadLeft only adds, never trims.
		stageName = "Stage" + lv.ToString().PadLeft(2, '0');
		isFirstTipsStage = firstTips;

		InFirstPanel = true;
		goldImage.SetActive (false);
		contentForAll.gameObject.SetActive (true);
		contentForOne.gameObject.SetActive (false);

		iconImage.sprite = keyAll;
		if (firstTips) {
			LTLocalization.GetText (contentForAll, "Common_StagePayPrevue1", false);
		} else {
			// Gives "Common_StagePay1", the default text until the online parameter reply picks
			// another key.
			string str = "Common_StagePay" + 1;
			LTLocalization.GetText(contentForAll, str, false);
			SDKInterface.Instance().GetOnlineParam(GetInstanceID(), OnlineParam.UnlockWork);
		}
		if (dict == null) {
			LTLocalization.GetText (priceTxt, "Shop_Buy", false);
			DisplayLoading (true, 0);
			SDKInterface.Instance ().GetIapInfo (GetInstanceID (), false);
		} else {
			DisplayLoading (false, 1);
			LTLocalization.SetText (priceTxt, P + " " + dict [PurchaseType.StagePay]);
		}
	}

	/// <summary>
	/// While hidden, the panel ignores SDK replies.
	/// </summary>
	void OnDisable()
	{
		UnReceiveMsg ();
	}

	void Update()
	{
		// Negative z rotates clockwise at speed degrees per second, only while a request is
		// pending and the spinner is visible.
		if (isConnecting && loadingImage.gameObject.activeInHierarchy) {
			loadingImage.Rotate (0, 0, -Time.deltaTime * speed);
		}
	}

	/// <summary>
	/// On the first view this buys, or re-requests prices if they are still missing; on the gold
	/// view it spends gold.
	/// </summary>
	private void OnGreenButtonClick()
	{
		AudioController.Instance.SoundPlay (AudioName.UI_Common_Apply, transform);
		if (InFirstPanel) {
			if(dict == null ){
				DisplayLoading(true,0);
				SDKInterface.Instance().GetIapInfo(GetInstanceID(), false);
			}
			else
			{
				BuyButtonClick();
			}
		}
		else
		{
			UnLockOneStageClick();
		}
	}

	/// <summary>
	/// The first view records the refusal, then closes for a first-tips stage or switches to the
	/// gold view; the gold view logs the current gold and closes.
	/// </summary>
	private void OnRedButtonClick()
	{
		AudioController.Instance.SoundPlay (AudioName.UI_Common_Apply, transform);
		if (InFirstPanel) {
			PromotionDataInstance.Instance.SaveRefuseToPay();
			if(isFirstTipsStage)
			{
				TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionFirstStageTips,buyed);
				CancelButtonClick();
			}
			else
			{
				TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionStagePayPanel,buyed,stageName);
				ChangeToUnlockOneStage();
			}
		}
		else
		{
			int value = XmlOperation.LoadHeroInfoData () [HeroInfomationType.Gold];
			TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionStagePayFormGold,false,stageName,value.ToString());
			CancelButtonClick();
		}
	}

	/// <summary>
	/// dis swaps the spinner with the buttons; type is read only when dis is true, and case 1
	/// leaves the sprite as it is.
	/// </summary>
	void DisplayLoading(bool dis,int type)//0:loading 1:loaded 2:load failed
	{
		loadingImage.gameObject.SetActive (dis);
		applyButton.gameObject.SetActive (!dis);
		cancelButton.gameObject.SetActive (!dis);
		if (dis) {
			switch (type) {
			case 0:
				image.sprite = loadingSP;
				image.color = Color.white;
				isConnecting = true;
				break;
			case 1:
				image.color = Color.white;
				isConnecting = false;
				break;
			case 2:
				// Resets the spin so the failed icon shows upright.
				loadingImage.transform.localRotation = Quaternion.identity;
				image.sprite = failedSp;
				image.color = Color.red;
				isConnecting = false;
				break;
			default:
				break;
			}
		}
	}

	void BuyButtonClick()
	{
		// In the editor a purchase is simulated by sending StagePayFinish at once; platforms other
		// than editor, iOS and Android do nothing.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
			QMsgDispatcher.SendGlobalMsg (this, MsgName.StagePayFinish);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			SDKInterface.Instance ().Purchase (PurchaseType.StagePay, GetInstanceID (), false);
			DisplayLoading (true, 0);
		}
	}

	/// <summary>
	/// Same spinner setup as DisplayLoading(true, 0), then resends the price request.
	/// </summary>
	void GetInfoAgain()
	{
		cancelButton.gameObject.SetActive (false);
		applyButton.gameObject.SetActive (false);
		loadingImage.gameObject.SetActive (true);
		image.sprite = loadingSP;
		isConnecting = true;
		SDKInterface.Instance().GetIapInfo(GetInstanceID(), false);
	}

	/// <summary>
	/// Same spinner setup, then resends the purchase.
	/// </summary>
	void GetBuyAgain()
	{
		cancelButton.gameObject.SetActive (false);
		applyButton.gameObject.SetActive (false);
		loadingImage.gameObject.SetActive (true);
		image.sprite = loadingSP;
		isConnecting = true;
		SDKInterface.Instance ().Purchase (PurchaseType.StagePay, GetInstanceID (), false);
	}

	private void UnLockOneStageClick()
	{
		int goldCurrentValue = XmlOperation.LoadHeroInfoData () [HeroInfomationType.Gold];
		int goldNeedValue = MonitorData.Instance.PromotionUnlockOneStageCost;
		// With gold 150 and cost 100, 100 is deducted, saved, and stage levelIndex+1 is marked
		// paid; with gold 80 only the fail sound and the tip play.
		if (goldNeedValue <= goldCurrentValue) {
			XmlOperation.SaveChangeHeroInfomationValue (HeroInfomationType.Gold,-goldNeedValue);
			XmlOperation.WriteXmlFile ();
			XmlOperation.SaveChangeStagePayData (levelIndex+1,true);
			AudioController.Instance.SoundPlay (AudioName.Shop_Buy, transform);
			// Destroy takes effect at frame end, so the calls below still run on this object.
			Destroy(gameObject);
			WorldMap.instance.ToBattle ();
			WorldMap.instance.GetGoldCount ();
			TrackEvent.Instance.TrackOnPromotionPanel(UMTrackToken.PromotionStagePayFormGold,true,stageName,goldCurrentValue.ToString());
		}
		else
		{
			AudioController.Instance.SoundPlay (AudioName.UI_Game_ShopItemCantUse, transform);
			// Restarts from the start, including delays, even if the tip is already playing.
			seq.Restart (true, -1f);
		}
	}

	#region Tween
	void ChangeToUnlockOneStage()
	{
		// This local hides the field seq; the buttons stay disabled during the fade so no click
		// lands half-way, and ChangeContent runs while the panel is fully transparent.
		Sequence seq = DOTween.Sequence ();
		applyButton.interactable = false;
		cancelButton.interactable = false;
		seq.Append (cg.DOFade (0, MonitorData.Instance.UIChangeDuration))
			.AppendCallback (new TweenCallback (ChangeContent))
			.Append (cg.DOFade (1, MonitorData.Instance.UIChangeDuration))
			.AppendCallback(()=>{
			applyButton.interactable = true;
			cancelButton.interactable = true;
		});
	}
	void ChangeContent()
	{
		InFirstPanel = false;
		iconImage.sprite = keyOne;
		contentForAll.gameObject.SetActive (false);
		contentForOne.gameObject.SetActive (true);
		LTLocalization.SetText (priceTxt, "      " + MonitorData.Instance.PromotionUnlockOneStageCost.ToString ());
		goldImage.SetActive (true);
	}
	#endregion

	#region Event

	public void OnPointerDown(PointerEventData eventData)
	{
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
	}
	#endregion

	#region Msg
	
	/// <summary>
	/// No instance id check here, so every registered panel reacts to any StagePayFinish.
	/// </summary>
	void OnStagePayFinish(object[] paramList)
	{
		buyed = true;
		if (isFirstTipsStage) {
			TrackEvent.Instance.TrackOnPromotionPanel (UMTrackToken.PromotionFirstStageTips, buyed);
		} else {
			TrackEvent.Instance.TrackOnPromotionPanel (UMTrackToken.PromotionStagePayPanel, buyed, stageName);
		}
		PromotionDataInstance.Instance.SaveToStagePayFlag ();
		loadingImage.transform.localRotation = Quaternion.identity;
		isConnecting = false;
		Destroy(gameObject);
		WorldMap.instance.ToBattle ();
		WorldMap.instance.GetGoldCount ();
		AudioController.Instance.SoundPlay (AudioName.Shop_Buy, transform);
	}

	void OnPurchaseFailed(object[] paramList)
	{
		// Purchase failures carry the id at index 1.
		int id = (int)paramList[1];
		if(id != GetInstanceID())
			return;
		// Shows the failed icon for 1 second, then restores the buttons so the player can try
		// again.
		StartCoroutine (GetBuyAgainReady ());
		AudioController.Instance.SoundPlay (AudioName.UI_Game_ShopItemCantUse, transform);
	}

	void OnGetIapInfoOK(object[] paramList)
	{
		// Price replies carry the id at index 3, after the price dictionary, currency code and
		// prefix.
		int id = (int)paramList [3];
		if (id != GetInstanceID ())
			return;

		isConnecting = false;
		loadingImage.transform.localRotation = Quaternion.identity;
		dict = (Dictionary<PurchaseType, string>)(paramList [0]);
		
		string currencyCode = (string)(paramList [1]);
		
		P = (string)(paramList [2]);

		LTLocalization.SetText (priceTxt, P + " " + dict [PurchaseType.StagePay]);
		DisplayLoading (false, 1);
	}

	void OnGetIapInfoFailed(object[] paramList)
	{
		// Price failures carry the id at index 0.
		int id = (int)paramList [0];
		if (id != GetInstanceID ())
			return;
		StartCoroutine (GetInfoAgainReady());

		AudioController.Instance.SoundPlay (AudioName.UI_Game_ShopItemCantUse, transform);
	}

	void OnGetOnlineParamOk(object[] paramList)
	{
		int id = (int)paramList [0];
		if (id != GetInstanceID ())
			return;
		string str = (string)(paramList [1]);
		// "2|5|7" splits into three words and Random.Range(0, 3) picks index 0 to 2; if "5" is
		// picked the key becomes Common_StagePay5, and a non-numeric word keeps the current text.
		string[] words = str.Split (new char[]{ '|' });
		int l = words.Length;
		int small = UnityEngine.Random.Range (0, l);
		int a;
		if (int.TryParse (words [small], out a)) {
			string txt = "Common_StagePay" + a;
			LTLocalization.GetText(contentForAll, txt, false);
		}
	}

	/// <summary>
	/// Falls back to the default text key.
	/// </summary>
	void OnGetOnlineParamFailed(object[] paramList)
	{
		int id = (int)paramList [0];
		if (id != GetInstanceID ())
			return;
		Debug.Log("OnGetOnlineParamFailed "+(string)(paramList [1]));
		string txt = "Common_StagePay1";
		LTLocalization.GetText(contentForAll, txt, false);
	}

	/// <summary>
	/// Only restores the buttons after 1 second; it does not resend.
	/// </summary>
	IEnumerator GetInfoAgainReady()
	{
		DisplayLoading (true, 2);
		yield return Yielders.GetWaitForSeconds (1f);
		DisplayLoading (false, 1);
	}

	IEnumerator GetBuyAgainReady()
	{
		DisplayLoading (true, 2);
		yield return Yielders.GetWaitForSeconds (1f);
		DisplayLoading (false, 1);
	}

	/// <summary>
	/// Each handler is paired with a removal in UnReceiveMsg.
	/// </summary>
	protected void ReceiveMsg()
	{
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.StagePayFinish, new QMsgDispatcher.VoidDelegate.WithParams(OnStagePayFinish));

		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.PurchaseFailed, new QMsgDispatcher.VoidDelegate.WithParams(OnPurchaseFailed));
		
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoOK, new QMsgDispatcher.VoidDelegate.WithParams(OnGetIapInfoOK));
		
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetIapInfoFailed, new QMsgDispatcher.VoidDelegate.WithParams(OnGetIapInfoFailed));
		
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetOnlineParamOK, new QMsgDispatcher.VoidDelegate.WithParams(OnGetOnlineParamOk));
		
		QMsgDispatcher.RegisterGlobalMsg(this, MsgName.GetOnlineParamFailed, new QMsgDispatcher.VoidDelegate.WithParams(OnGetOnlineParamFailed));
	}
	
	/// <summary>
	/// Removes the same six messages that ReceiveMsg adds.
	/// </summary>
	protected virtual void UnReceiveMsg()
	{
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.StagePayFinish);
		
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.PurchaseFailed);
		
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoOK);
		
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetIapInfoFailed);
		
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetOnlineParamOK);
		
		QMsgDispatcher.UnRegisterGlobalMsg(this, MsgName.GetOnlineParamFailed);
	}
	#endregion

}
