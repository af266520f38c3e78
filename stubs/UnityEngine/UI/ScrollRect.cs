// Stand-in for UnityEngine.UI.ScrollRect, with Unity's Clamped movement (no elasticity, no inertia):
// a drag moves its content (a child RectTransform) with the pointer along the axes it allows
// (m_Horizontal, m_Vertical), kept within the content's bounds in the view (the scroll rect's own
// rect); on an axis where the content is the smaller it counts as the view's size about its pivot.
// The normalized position (0..1 each way, 0 with the content's left or bottom end at the view's)
// follows the content, and setting it moves the content. LateUpdate keeps the content in bounds and,
// when it or the view has moved or changed size since, reports the position to onValueChanged; the
// first LateUpdate after enabling only takes note, as Unity's first layout does.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_Content;
        bool m_Horizontal = true, m_Vertical = true;
        [NonSerialized] ScrollRectEvent m_OnValueChanged;
        [NonSerialized] bool m_Dragging, m_Noted;
        [NonSerialized] Vector2 m_PointerStart;
        [NonSerialized] Vector3 m_ContentStart, m_PrevViewMin, m_PrevViewMax, m_PrevMin, m_PrevMax;

        public RectTransform content { get { return m_Content; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } }
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, null, out m_PointerStart);
            m_ContentStart = m_Content.localPosition;
            m_Dragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 cursor;
            if (!m_Dragging || !RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, null, out cursor))
                return;
            Vector3 position = m_ContentStart + new Vector3(cursor.x - m_PointerStart.x, cursor.y - m_PointerStart.y, 0f);
            SetContentPosition(position + CalculateOffset(position - m_Content.localPosition));
        }

        public void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        void OnEnable() { m_Noted = false; }

        void LateUpdate()
        {
            if (m_Content == null)
                return;
            Vector3 viewMin, viewMax, min, max;
            if (!m_Noted)
            {
                m_Noted = true;
                GetBounds(out m_PrevViewMin, out m_PrevViewMax, out m_PrevMin, out m_PrevMax);
            }
            if (!m_Dragging)
                SetContentPosition(m_Content.localPosition + CalculateOffset(Vector3.zero));
            GetBounds(out viewMin, out viewMax, out min, out max);
            if (viewMin != m_PrevViewMin || viewMax != m_PrevViewMax || min != m_PrevMin || max != m_PrevMax)
            {
                m_PrevViewMin = viewMin;
                m_PrevViewMax = viewMax;
                m_PrevMin = min;
                m_PrevMax = max;
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        // The view's rect and the content's, in the view's space.
        void GetBounds(out Vector3 viewMin, out Vector3 viewMax, out Vector3 min, out Vector3 max)
        {
            RectTransform view = (RectTransform)transform;
            viewMin = view.rectMin;
            viewMax = view.rectMax;
            Vector3 p = m_Content.localPosition, s = m_Content.localScale, a = m_Content.rectMin, b = m_Content.rectMax;
            min = new Vector3(p.x + s.x * a.x, p.y + s.y * a.y, 0f);
            max = new Vector3(p.x + s.x * b.x, p.y + s.y * b.y, 0f);
            float excessX = (viewMax.x - viewMin.x) - (max.x - min.x), excessY = (viewMax.y - viewMin.y) - (max.y - min.y);
            if (excessX > 0f)
            {
                min.x -= excessX * m_Content.m_Pivot.x;
                max.x += excessX * (1f - m_Content.m_Pivot.x);
            }
            if (excessY > 0f)
            {
                min.y -= excessY * m_Content.m_Pivot.y;
                max.y += excessY * (1f - m_Content.m_Pivot.y);
            }
        }

        // How far the content, moved by delta, must move back to stay in bounds.
        Vector3 CalculateOffset(Vector3 delta)
        {
            Vector3 viewMin, viewMax, min, max, offset = Vector3.zero;
            GetBounds(out viewMin, out viewMax, out min, out max);
            if (m_Horizontal)
                offset.x = Offset(viewMin.x, viewMax.x, min.x + delta.x, max.x + delta.x);
            if (m_Vertical)
                offset.y = Offset(viewMin.y, viewMax.y, min.y + delta.y, max.y + delta.y);
            return offset;
        }

        static float Offset(float viewMin, float viewMax, float min, float max)
        {
            if (viewMin - min < -0.001f)
                return viewMin - min;
            if (viewMax - max > 0.001f)
                return viewMax - max;
            return 0f;
        }

        void SetContentPosition(Vector3 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.localPosition.x;
            if (!m_Vertical)
                position.y = m_Content.localPosition.y;
            m_Content.localPosition = position;
        }

        float GetNormalizedPosition(int axis)
        {
            Vector3 viewMin, viewMax, min, max;
            GetBounds(out viewMin, out viewMax, out min, out max);
            float viewStart = axis == 0 ? viewMin.x : viewMin.y, start = axis == 0 ? min.x : min.y;
            float hidden = axis == 0 ? (max.x - min.x) - (viewMax.x - viewMin.x) : (max.y - min.y) - (viewMax.y - viewMin.y);
            if (hidden <= 0.001f)
                return viewStart > start ? 1f : 0f;
            return (viewStart - start) / hidden;
        }

        // Moves the content so that its hidden part lies value before the view's start along the axis.
        void SetNormalizedPosition(float value, int axis)
        {
            Vector3 viewMin, viewMax, min, max;
            GetBounds(out viewMin, out viewMax, out min, out max);
            float hidden = axis == 0 ? (max.x - min.x) - (viewMax.x - viewMin.x) : (max.y - min.y) - (viewMax.y - viewMin.y);
            float move = (axis == 0 ? viewMin.x - min.x : viewMin.y - min.y) - value * hidden;
            if (Math.Abs(move) <= 0.01f)
                return;
            Vector3 position = m_Content.localPosition;
            if (axis == 0)
                position.x += move;
            else
                position.y += move;
            m_Content.localPosition = position;
        }
    }
}
