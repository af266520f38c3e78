// Stand-in for UnityEngine.ParticleSystem: no particles; the system keeps Unity's play state. It
// plays for `duration` seconds of game time (looping ones until stopped), starts by itself when its
// object becomes active if playOnAwake, and Simulate fast-forwards it and leaves it paused.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float duration = 5f;       // Unity's defaults; a layout may set these fields
        bool looping = true;
        bool playOnAwake = true;
        [NonSerialized] float m_Time;
        [NonSerialized] int m_State;       // 0 stopped, 1 playing, 2 paused
        [NonSerialized] int m_SeenStep;    // the last frame step this system was active in

        static int s_Step = 2;             // from 2, so a new system (seen step 0) counts as just activated

        static ParticleSystem() { Host.FrameBegin += Advance; }

        public bool isStopped { get { Wake(); return m_State == 0; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Wake();
                if (p.m_State == 0) p.m_Time = 0f;
                p.m_State = 1;
            }
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Wake();
                if (restart) p.m_Time = 0f;
                p.m_State = p.Run(t) ? 2 : 0;
            }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        // Adds t seconds; false once a non-looping system has run its duration.
        bool Run(float t)
        {
            m_Time += t;
            return looping || m_Time < duration;
        }

        // A system not seen active in the previous frame step has just become active (Unity's OnEnable).
        void Wake()
        {
            if (m_SeenStep == s_Step) return;
            if (m_SeenStep != s_Step - 1 && playOnAwake) { m_Time = 0f; m_State = 1; }
            m_SeenStep = s_Step;
        }

        static void Advance()
        {
            s_Step++;
            foreach (ParticleSystem p in Host.All<ParticleSystem>())
            {
                p.Wake();
                if (p.m_State == 1 && !p.Run(Time.deltaTime)) p.m_State = 0;
            }
        }
    }
}
