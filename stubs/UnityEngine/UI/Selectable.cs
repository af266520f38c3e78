// Stand-in for UnityEngine.UI.Selectable and Button: a pointer down on an interactable selectable
// selects it (EventSystem.currentSelectedGameObject); a click on an active, interactable button
// invokes onClick.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            EventSystem es = EventSystem.current;
            if (IsActive() && m_Interactable && es != null)
                es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Listeners are added at run time; a copy made by Instantiate starts with none.
        [NonSerialized] ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
                onClick.Invoke();
        }
    }
}
