/*
 * Runs a stored callback once when a pointer is released over this object; the first action set
 * stays until it fires and is then cleared.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class ApplicationOutPanel : MonoBehaviour , IPointerDownHandler, IPointerUpHandler
{
	System.Action action;

	public void SetAction(LevelManager lm, System.Action ac)
	{
		if (action != null)
		{
			return;
		}
		action = ac;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		//因为只有按下时会受到eventsystem的控制  按下松开需要自己设置  此方法不上移松开方法不执行

	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (action != null)
		{
			action();
			action = null;
		}
	}
}
