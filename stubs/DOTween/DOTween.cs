// Stand-in for DOTween (DG.Tweening): the DOTween class (sequences, generic To, control by target),
// the callback and getter/setter delegates, and the Ease, LoopType, PathType and PathMode values used.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear = 1, OutCirc = 21, OutBack = 27 }

    public enum LoopType { Yoyo = 1 }

    public enum PathType { Linear }

    public enum PathMode { Full3D = 1 }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        // As DOTween, a tween is found by its target (or id; the code sets none), not by itself.
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in TweenManager.ByTarget(targetOrId))
                if (!alsoCheckIfIsPlaying || t.playing) return true;
            return false;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = TweenManager.ByTarget(targetOrId);
            foreach (Tween t in found)
            {
                if (complete) t.Finish(false);
                t.Kill();
            }
            return found.Count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.ByTarget(targetOrId))
            {
                if (t.complete || t.loops < 0) continue;
                t.Finish(withCallbacks);
                n++;
            }
            return n;
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return ShortcutExtensions.V3(null, duration, () => getter(), v => setter(v), endValue, false);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return ShortcutExtensions.C(null, duration, () => getter(), v => setter(v), endValue);
        }
    }
}
