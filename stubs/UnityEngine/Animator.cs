// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimatorUpdateMode: no animation is played;
// the animator holds the parameters and triggers it is given (a test reads them back) and reports the
// clip named by its field currentClip (a layout may set it; none = no clip playing). Animation events:
// a layout may list in its field events the clip events of the states its parameters start ({state:
// a bool or trigger, time, function, loop: the clip's length if it repeats while the bool stays
// true}); a bool turned true or a trigger plays that state's clip, a bool turned false stops it, and
// each event calls its function on the object when the clip's time (scaled, or unscaled in that
// update mode) passes it, while the animator is active.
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

        List<ClipEvent> events;
        [NonSerialized] Dictionary<string, float[]> m_Playing;   // state → its clip's time (-1: not begun)
        static readonly List<Animator> s_Playing = new List<Animator>();

        static Animator()
        {
            Host.TweenStep += () => { foreach (Animator a in s_Playing.ToArray()) a.Advance(); };
            Host.Resetting += () => s_Playing.Clear();
        }

        public AnimatorUpdateMode updateMode { get; set; }

        Dictionary<string, object> Params { get { return m_Params ?? (m_Params = new Dictionary<string, object>()); } }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            Params[name] = value;
            if (value && !was) Play(name);
            else if (!value && m_Playing != null) m_Playing.Remove(name);
        }
        public void SetFloat(string name, float value) { Params[name] = value; }
        public void SetTrigger(string name) { Triggers.Add(name); Play(name); }

        void Play(string state)
        {
            if (events == null || !events.Exists(e => e.state == state)) return;
            if (m_Playing == null) m_Playing = new Dictionary<string, float[]>();
            m_Playing[state] = new[] { -1f };
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        // One step of each playing clip: the events its time passes, then its end or its loop.
        void Advance()
        {
            if (m_Destroyed || m_Playing == null || m_Playing.Count == 0) { s_Playing.Remove(this); return; }
            if (!isActiveAndEnabled) return;
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            foreach (var clip in new List<KeyValuePair<string, float[]>>(m_Playing))
            {
                float from = clip.Value[0], to = from < 0f ? 0f : from + dt, length = 0f, loop = 0f;
                foreach (ClipEvent e in events)
                {
                    if (e.state != clip.Key) continue;
                    length = Math.Max(length, e.time);
                    loop = Math.Max(loop, e.loop);
                    float[] now;
                    if ((from < 0f ? e.time <= to : e.time > from && e.time <= to) && m_Playing.TryGetValue(clip.Key, out now) && now == clip.Value
                        && World.SendMessage(gameObject, e.function, new object[0], true) == 0)
                        Debug.LogError("AnimationEvent '" + e.function + "' has no receiver!");
                }
                float[] current;
                if (!m_Playing.TryGetValue(clip.Key, out current) || current != clip.Value) continue;   // an event stopped or replayed it
                if (loop > 0f && to >= loop) { if (GetBool(clip.Key)) clip.Value[0] = -1f; else m_Playing.Remove(clip.Key); }
                else if (loop == 0f && to >= length) m_Playing.Remove(clip.Key);
                else clip.Value[0] = to;
            }
        }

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

    [Serializable]
    class ClipEvent
    {
        internal string state;
        internal float time;
        internal string function;
        internal float loop;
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
