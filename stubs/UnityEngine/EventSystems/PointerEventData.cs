// Stand-in for UnityEngine.EventSystems.PointerEventData and RaycastResult: the state of one pointer
// (a touch) as the event system tracks it, and one UI object under it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        GameObject m_GameObject;

        internal RaycastResult(GameObject gameObject) { m_GameObject = gameObject; }

        public GameObject gameObject { get { return m_GameObject; } }
    }

    public class PointerEventData
    {
        internal int pointerId;
        internal Vector2 pressPosition;
        internal GameObject pointerEnter, pointerPress, rawPointerPress, pointerDrag;
        internal bool eligibleForClick, dragging;
        internal readonly List<GameObject> hovered = new List<GameObject>();

        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; internal set; }
        public RaycastResult pointerPressRaycast { get; internal set; }
    }
}
