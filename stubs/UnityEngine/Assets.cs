// Stand-in for UnityEngine.Sprite, Texture, Material, AudioClip, AnimationClip, Mesh and TextAsset:
// named assets holding the values the scripts read (no pixels, sound or geometry).
namespace UnityEngine
{
    public class Sprite : Object { internal Sprite() { } }

    public class Texture : Object { internal Texture() { } }

    public class Mesh : Object { internal Mesh() { } }

    public class AnimationClip : Object { internal AnimationClip() { } }

    public class Material : Object
    {
        internal Material() { color = Color.white; }
        public Color color { get; set; }
    }

    public class AudioClip : Object
    {
        internal float m_Length;   // seconds; a blank clip is 0 s long
        internal AudioClip() { }
        public float length { get { return m_Length; } }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        internal TextAsset() : this("") { }
        internal TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
    }
}
