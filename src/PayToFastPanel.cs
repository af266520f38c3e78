/*
 * Shows a popup that lets the player pay gold for a shop item. Whichever of SetTarget or OnEnable
 * runs first calls Init, which reads the two costs from the shop JSON, and then builds one
 * reusable paused scale tween. SetTarget chooses the pay button's click handler from the current
 * gold. It then activates the object, so OnEnable replays the tween and a sound. Releasing the
 * pointer over an object named Mask hides the panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PayToFastPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public static PayToFastPanel Instance;

	public Transform window;
	public Vector3 oriScale = new Vector3(0.3f, 0.3f, 0.3f);
	public AnimationCurve curve;

	public float animaTime = 0.5f;

	public Image goldImage;
	public Color greyColor = new Color(0.7f, 0.7f, 0.7f);
	public Text ContentText;
	public Text CostText;
	public Text PayButtonText;
	public Button PayButton;
	public Image payButtonImage;
	public ButtonScale payButtonScale;

	ShopItemType currType;

	int coolDownCost;
	int unlockItemCost;

	Tweener tween;

	/// <summary>
	/// int.Parse throws on a non-numeric cost string. The empty listener added last is cleared by
	/// SetTarget's RemoveAllListeners.
	/// </summary>
	void Init(){
		Instance = this;
		LTLocalization.GetText (ContentText, "Shop_PayToFastCoolDown", false);
		LTLocalization.GetText (PayButtonText, "Common_Pay", false);

		coolDownCost = int.Parse(JsonOperation.ReadShopItemJson () ["FastCoolDown"][ShopItemDataType.Cost]);

		unlockItemCost = int.Parse(JsonOperation.ReadShopItemJson()["UnlockShopItem"][ShopItemDataType.Cost]);

		PayButton.onClick.AddListener(delegate{});
	}

	public void SetTarget(ShopItemType target){
		if (tween == null) {
			Init ();
			// SetAutoKill(false) keeps the tween alive so Restart can replay it. SetUpdate(true)
			// makes it run on unscaled time, so it animates even when Time.timeScale is 0.
			tween = window.DOScale (1.0f, animaTime).SetEase (curve).SetAutoKill (false).SetUpdate (true).Pause ();
		}

		currType = target;
		int currGold = XmlOperation.LoadHeroInfoData () [HeroInfomationType.Gold];

		// Each call adds one listener, so clearing first stops handlers from earlier targets
		// stacking up.
		PayButton.onClick.RemoveAllListeners ();

		switch (currType) {
		case ShopItemType.GreenBean:
		case ShopItemType.TheSandsOfTime:
		case ShopItemType.PowerfulBean:
		case ShopItemType.BashTime:
		case ShopItemType.TheFrostFalls:
			LTLocalization.SetText (CostText , JsonOperation.ReadShopItemJson () [
				"UnlockShopItem"][ShopItemDataType.Cost]);
			// Example: with unlockItemCost 50 and 30 gold the button gets CantUse; with 50 gold it
			// gets PayForShopItem. Types outside this case leave the button with no listener.
			if (currGold < unlockItemCost) {
				PayButton.onClick.AddListener (CantUse);
			} else {
				PayButton.onClick.AddListener (PayForShopItem);
			}
			break;
		}
		gameObject.SetActive (true);
	}


	void PayForShopItem(){

		AudioController.Instance.SoundPlay(AudioName.Shop_Buy , transform , false , true ); 
	}

	void PayForCoolDown(){
		

		AudioController.Instance.SoundPlay(AudioName.Shop_Buy , transform , false , true ); 
	}

	public void OnPayForShopItemFinish(ShopItemType target){
		switch (target) {
		case ShopItemType.GreenBean:
		case ShopItemType.TheSandsOfTime:
		case ShopItemType.PowerfulBean:
		case ShopItemType.BashTime:
		case ShopItemType.TheFrostFalls:
			break;
		}
	}

	void OnEnable(){
		if (tween == null) {
			Init ();
			tween = window.DOScale (1.0f, animaTime).SetEase (curve).SetAutoKill (false).SetUpdate (true).Pause ();
		}
		// Resetting to oriScale before Restart makes every opening grow from the small scale up to
		// 1.
		window.localScale = oriScale;
		tween.Restart (true,-1);
		AudioController.Instance.SoundPlay(AudioName.BuildLearnWindow_Display0 , this.transform , false , true ); 
	}

	void CantUse()
	{
		AudioController.Instance.SoundPlay (AudioName.UI_Game_ShopItemCantUse, 
			transform, false, true); 
	}

	#region IPointerDownHandler,IPointerUpHandler
	public void OnPointerDown(PointerEventData eventData){
		
	}


	public void OnPointerUp(PointerEventData eventData){
		if (eventData.pointerCurrentRaycast.gameObject != null) {
			if(eventData.pointerCurrentRaycast.gameObject.name == "Mask"){
				gameObject.SetActive (false);
			}
		}
	}
	#endregion
}
