// Stand-in for the Unity player that runs the game (the host API is not Unity's): Reset, load a
// scene, run frames. A frame is 1/60 s: FrameBegin (input, Android answers), Start, Update, Invoke
// calls, coroutines, LateUpdate, TweenStep, end-of-frame coroutines, Start of the scripts enabled
// since, PhysicsStep (triggers), the destruction of destroyed objects, a pending scene load, FrameEnd.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        static int s_Frame;

        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get { return s_Frame; } }
        public static List<string> LogLines { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static int VibrateCount;

        internal static event Action FrameBegin;
        internal static event Action TweenStep;
        internal static event Action PhysicsStep;
        internal static event Action FrameEnd;
        internal static event Action Resetting;

        // Records a log line (Debug prints it too).
        internal static void Log(string line) { LogLines.Add(line); }

        /// <summary>Destroys every object and clears coroutines, invokes, loads, time, quit flag and log.</summary>
        public static void Reset()
        {
            World.UnloadScene(true);
            Coroutines.Clear();
            Invokes.Clear();
            SceneManager.Clear();
            Resources.Clear();
            Time.Reset();
            s_Frame = 0;
            QuitRequested = false;
            LogLines.Clear();
            OpenedUrls.Clear();
            VibrateCount = 0;
            Application.targetFrameRate = -1;
            Raise(Resetting);
        }

        /// <summary>Loads the scene at once (as SceneManager.LoadScene does at the end of a frame).</summary>
        public static void LoadScene(string name)
        {
            if (!SceneManager.Load(name)) throw new ArgumentException("no scene layout " + name);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>Runs that many seconds of unscaled time (1/60 s frames).</summary>
        public static void RunSeconds(float unscaledSeconds) { RunFrames((int)Math.Round(unscaledSeconds * 60.0)); }

        /// <summary>Runs frames until done() is true (checked before each); false if the time ran out first.</summary>
        public static bool RunUntil(Func<bool> done, float maxUnscaledSeconds)
        {
            int frames = (int)Math.Round(maxUnscaledSeconds * 60.0);
            for (int i = 0; i < frames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        static void Step()
        {
            s_Frame++;
            Time.Advance();
            Raise(FrameBegin);
            World.RunStart();
            World.RunUpdate("Update");
            Invokes.Run();
            Coroutines.RunUpdate();
            World.RunUpdate("LateUpdate");
            Raise(TweenStep);
            Coroutines.RunEndOfFrame();
            World.RunStart();   // scripts enabled in this frame start before the physics step, as in Unity
            Raise(PhysicsStep);
            World.DestroyPending();
            SceneManager.Tick();
            Raise(FrameEnd);
        }

        static void Raise(Action hook)
        {
            if (hook == null) return;
            foreach (Action a in hook.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { World.LogException(e); }
            }
        }

        // Components of type T on active objects of the world (placeholders left out), in creation order.
        internal static IEnumerable<T> All<T>()
        {
            var found = new List<T>();
            foreach (GameObject go in World.Objects)
            {
                if (go.m_Destroyed || go.m_Hidden || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is T && !c.m_Destroyed) found.Add((T)(object)c);
            }
            return found;
        }

        // Calls method on every MonoBehaviour of go that has one taking args.Length parameters
        // (private too); an IEnumerator result runs as a coroutine. Returns the last result.
        internal static object InvokeMessage(GameObject go, string method, params object[] args)
        {
            if ((object)go == null || go.m_Destroyed) return null;
            object result;
            World.SendMessage(go, method, args ?? new object[0], false, out result);
            return result;
        }
    }
}
