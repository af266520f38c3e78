/*
 * A button that, once given a SkipEvent, broadcasts it as a Skip message when pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SkipButton : MonoBehaviour, IPointerDownHandler, IMsgSender {

    SkipEvent eventType;

    public void SetEventType(SkipEvent type)
    {
        // Calling this also shows the button; until then eventType holds the enum's default value.
        gameObject.SetActive(true);
        this.eventType = type;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        QMsgDispatcher.SendGlobalMsg(this, MsgName.Skip, eventType);
       
    }
}
