// Stand-in for UnityEngine.UI.Graphic, Image and Text: they hold their values (nothing is drawn).
// A Graphic with its raycastTarget on is what the event system finds under a pointer. Text's
// preferred size is a plain estimate from its characters and fontSize: a character of the ASCII
// range is half the font size wide, any other the full size; a line is 1.15 × fontSize high.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        Material m_Material;
        internal bool raycastTarget = true;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unity sizes an Image to its sprite's pixels; a stand-in sprite has none, so the size stays.
        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        internal int fontSize = 14;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line)
                        w += c < 128 ? fontSize * 0.5f : fontSize;
                    widest = System.Math.Max(widest, w);
                }
                return widest;
            }
        }

        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * 1.15f; } }
    }
}
