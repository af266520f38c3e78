// Stand-in for UnityEngine.UI.Selectable and Button: a pointer down on an interactable selectable
// selects it (EventSystem.currentSelectedGameObject); a click on an active, interactable button
// invokes onClick (the listeners a layout set, then those added at run time).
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

        // A listener set in the layout, as a scene sets onClick's persistent calls: the public method
        // without arguments of the target object's script that has it.
        [Serializable]
        public class PersistentCall
        {
            public GameObject target;
            public string method;

            internal void Invoke()
            {
                foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
                {
                    System.Reflection.MethodInfo m = script.GetType().GetMethod(method, Type.EmptyTypes);
                    if (m != null) { m.Invoke(script, null); return; }
                }
            }
        }

        // Listeners are added at run time; a copy made by Instantiate starts with none.
        [NonSerialized] ButtonClickedEvent m_OnClick;
        [SerializeField] PersistentCall[] m_OnClickCalls;

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } }

        // The persistent calls first, then the run-time listeners, as Unity's UnityEvent calls them.
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !interactable)
                return;
            if (m_OnClickCalls != null)
                foreach (PersistentCall call in m_OnClickCalls)
                    call.Invoke();
            onClick.Invoke();
        }
    }
}
