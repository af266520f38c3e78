// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimatorUpdateMode: no animation is played;
// the animator holds the parameters and triggers it is given (a test reads them back) and reports the
// clip named by its field currentClip (a layout may set it; none = no clip playing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        string currentClip;
        [NonSerialized] AnimationClip m_Clip;
        [NonSerialized] Dictionary<string, object> m_Params;
        [NonSerialized] List<string> m_Triggers;

        public AnimatorUpdateMode updateMode { get; set; }

        Dictionary<string, object> Params { get { return m_Params ?? (m_Params = new Dictionary<string, object>()); } }

        public void SetBool(string name, bool value) { Params[name] = value; }
        public void SetFloat(string name, float value) { Params[name] = value; }
        public void SetTrigger(string name) { Triggers.Add(name); }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (string.IsNullOrEmpty(currentClip)) return new AnimatorClipInfo[0];
            if (m_Clip == null || m_Clip.name != currentClip) m_Clip = new AnimationClip { name = currentClip };
            return new[] { new AnimatorClipInfo(m_Clip) };
        }

        // For tests: the values set, and every trigger set, in order.
        internal bool GetBool(string name) { object v; return Params.TryGetValue(name, out v) && v is bool && (bool)v; }
        internal float GetFloat(string name) { object v; return Params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        internal List<string> Triggers { get { return m_Triggers ?? (m_Triggers = new List<string>()); } }
    }

    public struct AnimatorClipInfo
    {
        readonly AnimationClip m_Clip;
        internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }
        public AnimationClip clip { get { return m_Clip; } }
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }
}
