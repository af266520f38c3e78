// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState and Rect: the immediate-mode GUI draws
// nothing here (there is no screen); styles and rectangles hold their values.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class GUIStyle
    {
        readonly GUIStyleState m_Normal = new GUIStyleState();
        public int fontSize { get; set; }
        public GUIStyleState normal { get { return m_Normal; } }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public struct Rect
    {
        internal float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
