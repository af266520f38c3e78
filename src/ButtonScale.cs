/*
 * Gives a UI element a press effect: one paused, reusable tween scales it up on pointer down and
 * plays back to the original scale on pointer up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	Tweener tweener;

	RectTransform rect;

    [SerializeField, Tooltip("按钮缩放变化大小")]
	public		float scale = 1.3f;

    [SerializeField, Tooltip("按钮缩放变化时间")]
    public      float time = 0.3f;

    [SerializeField, Tooltip("按钮动画曲线")]
    public      Ease ease = Ease.Linear;

    Vector3 oriV3;

	void Start () 
	{
		Init();
	}

	void Init()
	{
		rect = GetComponent<RectTransform>();

		//默认是1
		oriV3 = rect.transform.localScale;
		
		// The target is the starting scale times scale, so a starting scale of 1 with the default
		// 1.3 grows to 1.3 over time seconds.
		tweener = rect.DOScale(new Vector3(oriV3.x * scale, oriV3.y * scale, oriV3.z * scale), time);
        tweener.SetEase(ease);

		// Auto-kill is off so the same tween can be played forward and backward repeatedly.
		tweener.SetAutoKill(false);
		tweener.Pause();
	}

	enum ButtonStateType
	{
		Down,
		Enter,
		Up,
		Eixt
	}

	void ShowButtonClickEffect(ButtonStateType type)
	{
		switch (type)
		{
			case ButtonStateType.Down:
				tweener.PlayForward();
				break;
			case ButtonStateType.Enter:
				break;
			case ButtonStateType.Up:
				// Playing backwards from the current point lets a quick release shrink back from a
				// partial scale.
				tweener.PlayBackwards();
				break;
			case ButtonStateType.Eixt:
				break;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		ShowButtonClickEffect(ButtonStateType.Down);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ShowButtonClickEffect(ButtonStateType.Enter);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		ShowButtonClickEffect(ButtonStateType.Up);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ShowButtonClickEffect(ButtonStateType.Eixt);
	}
}
