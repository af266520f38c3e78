// Stand-in for UnityEngine.AudioSource and AudioRolloffMode: no sound; the source holds its settings
// and its playback position, which advances in real (unscaled) time while it plays.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Paused;

        static AudioSource() { Host.FrameBegin += Advance; }

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float spread { get; set; }
        public float maxDistance { get; set; } = 500f;
        [field: NonSerialized] public float time { get; private set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }

        // Resumes after Pause, else starts the clip from its beginning.
        public void Play()
        {
            if (clip == null) return;
            if (!m_Paused) time = 0f;
            m_Paused = false;
            isPlaying = true;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            m_Paused = true;
        }

        static void Advance()
        {
            foreach (AudioSource s in Host.All<AudioSource>())
            {
                if (!s.isPlaying || !s.enabled) continue;
                float len = s.clip == null ? 0f : s.clip.length;
                // A negative pitch still moves time forward here, by its absolute value, unlike
                // Unity, which plays the clip backwards.
                s.time += Time.unscaledDeltaTime * Math.Abs(s.pitch);
                if (s.time < len) continue;
                if (!s.loop) { s.isPlaying = false; s.time = 0f; }
                else if (len > 0f) s.time %= len;
            }
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }
}
