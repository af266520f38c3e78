/*
 * Swaps the image to a pressed sprite while held and back on release. The button's onClick fires
 * only when a press is released over this same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonBeClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Button btn;
	public Image ima;
	public Sprite toSp1, backSp2;

	private bool hasDown;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (toSp1 != null && backSp2 != null)
			ima.sprite = toSp1;
		hasDown = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (toSp1 != null && backSp2 != null)
			ima.sprite = backSp2;


		var uiObj = eventData.pointerCurrentRaycast.gameObject;

		// If the pointer is released elsewhere, hasDown stays set.
		if (uiObj != this.gameObject) return;

		if (hasDown)
		{
			hasDown = false;
			btn.onClick.Invoke();
		}
	}

	private void Start()
	{
		// Without a button there is nothing to invoke, so the whole object is removed.
		if (btn == null)
		{
			Destroy(this.gameObject);
		}
	}
}
