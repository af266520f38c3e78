// Stand-in for UnityEngine.Input, Touch and KeyCode on a touch screen. The host (Host.Input.cs)
// queues what happens in each coming frame: a key goes down or up, touch 0 begins, moves or ends.
// At the start of a frame the next queued step is taken; as on Android, touch 0 also drives mouse
// button 0 and the mouse position, "Fire1"/"Fire2" are mouse buttons 0/1 and the axes "Mouse X"/
// "Mouse Y" are the pointer's movement since the last frame × 0.1 (the Input Manager's default
// sensitivity). The event system then handles the touch, before the scripts' Update. At the end of
// the frame the down/up flags are cleared and an ended touch is removed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        BackQuote = 96,
        A = 97,
        D = 100,
        V = 118
    }

    public struct Touch
    {
        internal Vector2 position;
        internal bool ended;

        public int fingerId { get; internal set; }
    }

    public static class Input
    {
        static readonly Queue<Action> s_Steps = new Queue<Action>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        static readonly bool[] s_ButtonDown = new bool[3], s_ButtonUp = new bool[3];
        static readonly List<Touch> s_Touches = new List<Touch>();
        static Vector3 s_MousePosition, s_LastMousePosition;

        static Input()
        {
            Host.FrameBegin += BeginFrame;
            Host.FrameEnd += EndFrame;
            Host.Resetting += () =>
            {
                s_Steps.Clear();
                EndFrame();
                s_Touches.Clear();
                s_MousePosition = s_LastMousePosition = Vector3.zero;
                EventSystems.EventSystem.Reset();
            };
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_ButtonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_ButtonUp[button]; }
        public static bool GetButtonDown(string buttonName) { return s_ButtonDown[Button(buttonName)]; }
        public static bool GetButtonUp(string buttonName) { return s_ButtonUp[Button(buttonName)]; }

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return (s_MousePosition.x - s_LastMousePosition.x) * 0.1f;
            if (axisName == "Mouse Y") return (s_MousePosition.y - s_LastMousePosition.y) * 0.1f;
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static int Button(string name)
        {
            if (name == "Fire1") return 0;
            if (name == "Fire2") return 1;
            throw new ArgumentException("Input Button " + name + " is not setup.");
        }

        internal static void Enqueue(Action step) { s_Steps.Enqueue(step); }

        internal static void Key(KeyCode key, bool down) { (down ? s_KeysDown : s_KeysUp).Add(key); }

        // Touch 0 (with mouse button 0): began at, moved to, or ended at a screen point.
        internal static void Touch0(Vector2 position, bool began, bool ended)
        {
            s_MousePosition = position;
            if (began)
                s_LastMousePosition = position;   // a new touch has not moved yet
            s_ButtonDown[0] |= began;
            s_ButtonUp[0] |= ended;
            s_Touches.RemoveAll(t => t.fingerId == 0);
            s_Touches.Insert(0, new Touch { fingerId = 0, position = position, ended = ended });
        }

        static void BeginFrame()
        {
            if (s_Steps.Count > 0)
                s_Steps.Dequeue()();
            EventSystems.EventSystem.ProcessTouch();
        }

        static void EndFrame()
        {
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            Array.Clear(s_ButtonDown, 0, 3);
            Array.Clear(s_ButtonUp, 0, 3);
            s_Touches.RemoveAll(t => t.ended);
            s_LastMousePosition = s_MousePosition;
        }
    }
}
