/*
 * Reports presses on a skill icon to GameUISkillWindow and InputManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillItem : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    public Image mask;    

    public void OnPointerDown(PointerEventData eventData)
    {
        // Sends the pressed object along with whether its mask image is enabled.
        GameUISkillWindow.instance.SetGo(gameObject, mask.enabled);
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InputManager.Instance.CurrentSelectedGameObject = gameObject;
        InputManager.Instance.EventData = eventData;
    }
}
