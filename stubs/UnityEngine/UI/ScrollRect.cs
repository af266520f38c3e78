// Stand-in for UnityEngine.UI.ScrollRect: holds its content and normalized scroll position (0..1
// each way); a change of the position is reported to onValueChanged.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_Content;
        Vector2 m_NormalizedPosition;
        [NonSerialized] ScrollRectEvent m_OnValueChanged;

        public RectTransform content { get { return m_Content; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } }
        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { SetNormalizedPosition(new Vector2(value, m_NormalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); }
        }

        void SetNormalizedPosition(Vector2 value)
        {
            if (value.x == m_NormalizedPosition.x && value.y == m_NormalizedPosition.y)
                return;
            m_NormalizedPosition = value;
            onValueChanged.Invoke(value);
        }
    }
}
