// Stand-in for UnityEngine.EventSystems.EventSystem with its touch input module and graphic
// raycaster. The UI is a screen overlay: a UI object's world x, y are screen pixels. A UI object is
// under a screen point when it has an enabled Graphic with its raycast target on, its RectTransform
// (world position, sizeDelta × scale, about its pivot) contains the point and no CanvasGroup
// above it blocks raycasts; the later in hierarchy order is on top. Below the UI come the colliders
// a camera's PhysicsRaycaster finds. Touch 0 is processed at the
// start of each frame, before the scripts' Update, as Unity's StandaloneInputModule does: press
// (enter, pointer down, selection), move (enter/exit, drag), release (pointer up, click when
// released over the pressed object, end drag, exit).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        const float pixelDragThreshold = 10f;

        [System.NonSerialized] GameObject m_CurrentSelected;
        static PointerEventData s_Pointer;   // touch 0 while it is down

        public static EventSystem current
        {
            get
            {
                foreach (EventSystem es in Host.All<EventSystem>())
                    if (es.isActiveAndEnabled)
                        return es;
                return null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        internal void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return s_Pointer != null && s_Pointer.pointerId == pointerId && s_Pointer.pointerEnter != null;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<KeyValuePair<List<int>, GameObject>>();
            foreach (Graphic g in Host.All<Graphic>())
            {
                RectTransform rt = g.transform as RectTransform;
                if (g.isActiveAndEnabled && g.raycastTarget && rt != null && Contains(rt, eventData.position) && !Blocked(g.transform))
                    hits.Add(new KeyValuePair<List<int>, GameObject>(HierarchyOrder(g.transform), g.gameObject));
            }
            hits.Sort((a, b) => CompareOrder(b.Key, a.Key));
            foreach (var hit in hits)
                raycastResults.Add(new RaycastResult(hit.Value));
            foreach (PhysicsRaycaster raycaster in Host.All<PhysicsRaycaster>())
                if (raycaster.isActiveAndEnabled)
                    raycaster.Raycast(eventData.position, raycastResults);
        }

        static bool Contains(RectTransform rt, Vector2 p)
        {
            Vector3 c = rt.position;
            Vector2 size = new Vector2(rt.sizeDelta.x * rt.lossyScale.x, rt.sizeDelta.y * rt.lossyScale.y);
            float x = p.x - c.x + (rt.m_Pivot.x - 0.5f) * size.x, y = p.y - c.y + (rt.m_Pivot.y - 0.5f) * size.y;
            return System.Math.Abs(x) <= System.Math.Abs(size.x) / 2f && System.Math.Abs(y) <= System.Math.Abs(size.y) / 2f;
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                    return true;
            }
            return false;
        }

        // Sibling indices from the root down, the root's place in the world first.
        static List<int> HierarchyOrder(Transform t)
        {
            var order = new List<int>();
            for (; t != null; t = t.m_Parent)
                order.Insert(0, t.m_Parent == null ? World.Objects.IndexOf(t.m_GameObject) : t.m_Parent.m_Children.IndexOf(t));
            return order;
        }

        static int CompareOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        internal static void Reset() { s_Pointer = null; }

        // Called at the start of each frame after Input has taken the frame's touch.
        internal static void ProcessTouch()
        {
            EventSystem es = current;
            bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0);
            if (es == null || (s_Pointer == null && !pressed))
            {
                s_Pointer = null;
                return;
            }
            PointerEventData p = pressed ? new PointerEventData(es) : s_Pointer;
            s_Pointer = p;
            p.position = Input.mousePosition;
            var results = new List<RaycastResult>();
            es.RaycastAll(p, results);
            p.pointerCurrentRaycast = results.Count > 0 ? results[0] : new RaycastResult();
            GameObject over = p.pointerCurrentRaycast.gameObject;

            if (pressed)
            {
                p.eligibleForClick = true;
                p.pressPosition = p.position;
                p.pointerPressRaycast = p.pointerCurrentRaycast;
                if (SelectableOf(over) != es.m_CurrentSelected)
                    es.m_CurrentSelected = null;
                EnterExit(p, over);
                GameObject press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, p, (h, d) => h.OnPointerDown(d));
                p.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                p.rawPointerPress = over;
                p.pointerDrag = DragHandlerOf(over);
            }
            if (released)
            {
                if (p.pointerPress != null)
                    ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, p, (h, d) => h.OnPointerUp(d));
                GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (click != null && click == p.pointerPress && p.eligibleForClick)
                    ExecuteEvents.Execute<IPointerClickHandler>(click, p, (h, d) => h.OnPointerClick(d));
                if (p.pointerDrag != null && p.dragging)
                    ExecuteEvents.Execute<IEndDragHandler>(p.pointerDrag, p, (h, d) => h.OnEndDrag(d));
                EnterExit(p, null);
                s_Pointer = null;
                return;
            }
            EnterExit(p, over);
            if (p.pointerDrag == null)
                return;
            if (!p.dragging && Vector2.Distance(p.pressPosition, p.position) >= pixelDragThreshold)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(p.pointerDrag, p, (h, d) => h.OnBeginDrag(d));
                p.dragging = true;
            }
            if (p.dragging)
            {
                if (p.pointerPress != p.pointerDrag)
                {
                    if (p.pointerPress != null)
                        ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, p, (h, d) => h.OnPointerUp(d));
                    p.eligibleForClick = false;
                    p.pointerPress = null;
                    p.rawPointerPress = null;
                }
                ExecuteEvents.Execute<IDragHandler>(p.pointerDrag, p, (h, d) => h.OnDrag(d));
            }
        }

        static GameObject SelectableOf(GameObject go)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (ExecuteEvents.Handlers<Selectable>(t.gameObject).Count > 0)
                    return t.gameObject;
            return null;
        }

        // The first object up from go with a drag handler of any of the three kinds.
        static GameObject DragHandlerOf(GameObject go)
        {
            GameObject drag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (drag == null) drag = ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
            if (drag == null) drag = ExecuteEvents.GetEventHandler<IEndDragHandler>(go);
            return drag;
        }

        // Exit for the objects the pointer left, enter for those it came over (parents included).
        static void EnterExit(PointerEventData p, GameObject over)
        {
            if (over == p.pointerEnter && over != null)
                return;
            var now = new List<GameObject>();
            for (Transform t = over == null ? null : over.transform; t != null; t = t.parent)
                now.Add(t.gameObject);
            foreach (GameObject left in p.hovered.ToArray())
                if (!now.Contains(left))
                {
                    p.hovered.Remove(left);
                    ExecuteEvents.Execute<IPointerExitHandler>(left, p, (h, d) => h.OnPointerExit(d));
                }
            p.pointerEnter = over;
            foreach (GameObject came in now)
                if (!p.hovered.Contains(came))
                {
                    p.hovered.Add(came);
                    ExecuteEvents.Execute<IPointerEnterHandler>(came, p, (h, d) => h.OnPointerEnter(d));
                }
        }
    }
}
