// Stand-in for UnityEngine.CanvasGroup: holds its alpha; with blocksRaycasts off (a layout may set
// it) the objects under it are not found by the event system.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        internal bool blocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp(value, 0f, 1f); } }
    }
}
