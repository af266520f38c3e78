// Stand-in for UnityEngine.Coroutine and Unity's coroutine scheduler. A coroutine runs at once up to
// its first yield, then resumes after Update: yield null (or any other value) the next frame,
// WaitForSeconds once that much game time has passed, a YieldInstruction (AsyncOperation, WWW,
// tween waits) once it stops KeepWaiting; WaitForEndOfFrame at the frame's end; a nested
// IEnumerator runs inside it to completion; a Coroutine resumes it as soon as that one finishes.
// Coroutines stop when their GameObject is deactivated or destroyed; an exception ends one (logged).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Method;                     // set when started by name
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;                       // what it yielded last
        internal int m_WaitFrame;                     // the frame it yielded in
        internal double m_WaitUntil;                  // WaitForSeconds: the game time to resume at
        internal bool m_EndOfFrame;
        internal Coroutine m_WaitingOn;
        internal bool m_Done;

        internal Coroutine() { }

        internal override bool KeepWaiting { get { return !m_Done; } }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (owner.m_Destroyed || owner.m_GameObject.m_Template || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Method = method };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            owner.m_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            c.m_Owner.m_Coroutines.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray()) Stop(c);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_All.ToArray()) Stop(c);
            s_All.Clear();
        }

        // After Update: every coroutine whose wait is over, that did not yield in this frame.
        internal static void RunUpdate()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_WaitingOn != null || c.m_EndOfFrame || c.m_WaitFrame >= Host.FrameCount) continue;
                if (c.m_Wait is WaitForSeconds ? Time.s_Time + 1e-6 < c.m_WaitUntil : c.m_Wait is YieldInstruction && ((YieldInstruction)c.m_Wait).KeepWaiting) continue;
                Step(c);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        // At the end of the frame: those that yielded WaitForEndOfFrame before it.
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_All.FindAll(x => x.m_EndOfFrame && !x.m_Done))
            {
                if (c.m_Done || !c.m_EndOfFrame) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            c.m_WaitingOn = null;
            c.m_EndOfFrame = false;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { World.LogException(e); Stop(c); return; }
                if (c.m_Done) return;   // stopped from inside
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
                var other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    c.m_WaitingOn = other;
                    return;
                }
                c.m_Wait = y;
                c.m_WaitFrame = Host.FrameCount;
                c.m_EndOfFrame = y is WaitForEndOfFrame;
                if (y is WaitForSeconds) c.m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            foreach (Coroutine w in s_All.ToArray())
                if (w.m_WaitingOn == c && !w.m_Done) Step(w);
        }
    }
}
