// Stand-in for UnityEngine.MonoBehaviour: a game script. Its messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy) are called by World.cs; coroutines run in Coroutine.cs;
// Invoke calls a method after a delay of game (scaled) time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Live, m_Started;   // m_Live: OnEnable called, OnDisable not yet
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        // Runs the IEnumerator method of that name (with value if it takes one) as a coroutine that
        // StopCoroutine(methodName) can stop.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = World.FindMethod(GetType(), methodName, value == null ? 0 : 1, true);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Method == methodName) Coroutines.Stop(c);
        }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time); }
    }

    // Pending Invoke calls, run after Update once their game time has come (from the next frame on).
    internal static class Invokes
    {
        sealed class Call { internal MonoBehaviour owner; internal string method; internal double due; internal int frame; }

        static readonly List<Call> s_Calls = new List<Call>();

        internal static void Add(MonoBehaviour owner, string method, float delay)
        {
            s_Calls.Add(new Call { owner = owner, method = method, due = Time.s_Time + delay, frame = Host.FrameCount });
        }

        internal static void Run()
        {
            foreach (Call c in s_Calls.ToArray())
            {
                if (c.frame >= Host.FrameCount || Time.s_Time + 1e-6 < c.due) continue;
                s_Calls.Remove(c);
                if (c.owner.m_Destroyed) continue;
                var m = World.FindMethod(c.owner.GetType(), c.method, 0, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + c.owner.GetType().Name + "." + c.method + " couldn't be called.");
                else World.Call(c.owner, m, null);
            }
        }

        internal static void Clear() { s_Calls.Clear(); }
    }
}
