// Stand-in for the player's fingers and keys: the host API that presses a key, taps a UI object or a
// world point, or drags across the world. Each call runs the frames it takes (see Input.cs): a key
// goes down in the first frame and up in the second; a tap is touch 0 beginning in the first frame
// and ending in the second at the same screen point; a drag begins at one point, moves in ten equal
// steps over ten frames and ends at the other (12 frames). A finger reaches the screen alone: a tap
// or drag at a point outside the 1920×1080 screen touches nothing (its frames still run).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        const int DragSteps = 10;

        /// <summary>Presses key and releases it (two frames).</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Enqueue(() => Input.Key(key, true));
            Input.Enqueue(() => Input.Key(key, false));
            RunFrames(2);
        }

        /// <summary>
        /// Taps the centre of the active UI object at path (as GameObject.Find takes it); two frames.
        /// Throws when the scene has no EventSystem, the centre is off the screen or the object, or
        /// one of its children, is not the topmost UI there.
        /// </summary>
        public static void TapUI(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go == null)
                throw new InvalidOperationException("TapUI: no active object " + path);
            EventSystem es = EventSystem.current;
            if (es == null)
                throw new InvalidOperationException("TapUI: the scene has no enabled EventSystem");
            var data = new PointerEventData(es) { position = go.transform.position };
            if (!OnScreen(data.position))
                throw new InvalidOperationException("TapUI: " + path + " is off the screen, at " + data.position);
            var hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            string topPath = null;
            bool onTarget = false;
            for (Transform t = hits.Count > 0 ? hits[0].gameObject.transform : null; t != null; t = t.parent)
            {
                topPath = topPath == null ? t.name : t.name + "/" + topPath;
                onTarget |= t == go.transform;
            }
            if (!onTarget)
                throw new InvalidOperationException("TapUI: " + path + " is not the topmost UI at its centre"
                    + (topPath != null ? " (" + topPath + " is)" : ""));
            Tap(data.position);
        }

        /// <summary>Taps the screen where Camera.main shows the world point (two frames).</summary>
        public static void TapWorld(Vector3 point) { Tap(ScreenPoint(point)); }

        /// <summary>Drags from where Camera.main shows from to where it shows to, both taken before the drag (12 frames).</summary>
        public static void DragWorld(Vector3 from, Vector3 to)
        {
            Vector2 a = ScreenPoint(from), b = ScreenPoint(to);
            if (!OnScreen(a) || !OnScreen(b))
            {
                RunFrames(DragSteps + 2);
                return;
            }
            Input.Enqueue(() => Input.Touch0(a, true, false));
            for (int i = 1; i <= DragSteps; i++)
            {
                float f = (float)i / DragSteps;
                Vector2 p = new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f);
                Input.Enqueue(() => Input.Touch0(p, false, false));
            }
            Input.Enqueue(() => Input.Touch0(b, false, true));
            RunFrames(DragSteps + 2);
        }

        static void Tap(Vector2 p)
        {
            if (OnScreen(p))
            {
                Input.Enqueue(() => Input.Touch0(p, true, false));
                Input.Enqueue(() => Input.Touch0(p, false, true));
            }
            RunFrames(2);
        }

        static bool OnScreen(Vector2 p) { return p.x >= 0f && p.x < Screen.width && p.y >= 0f && p.y < Screen.height; }

        static Vector2 ScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam == null)
                throw new InvalidOperationException("no enabled camera tagged MainCamera");
            Vector3 s = cam.WorldToScreenPoint(world);
            if (s.z <= 0f)
                throw new InvalidOperationException("the point " + world + " is behind the main camera");
            return s;
        }
    }
}
