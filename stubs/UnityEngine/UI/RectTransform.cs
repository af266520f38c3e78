// Stand-in for UnityEngine.RectTransform: a Transform with a size. Anchors and pivot are taken as
// the centre, so anchoredPosition is the local x, y.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
