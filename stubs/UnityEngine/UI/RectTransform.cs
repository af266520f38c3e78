// Stand-in for UnityEngine.RectTransform: a Transform with a size. Anchors are taken as the centre,
// so anchoredPosition is the local x, y; the pivot (m_Pivot, the centre unless a layout gives it) is
// the point of the rect that stands at the position.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // The rect's lower left and upper right corners in its own space.
        internal Vector3 rectMin { get { return new Vector3(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, 0f); } }
        internal Vector3 rectMax { get { return new Vector3((1f - m_Pivot.x) * m_SizeDelta.x, (1f - m_Pivot.y) * m_SizeDelta.y, 0f); } }
    }
}
