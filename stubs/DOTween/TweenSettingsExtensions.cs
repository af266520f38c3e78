// Stand-in for DOTween (DG.Tweening): TweenSettingsExtensions, the chained settings of a tween and
// the building of a sequence.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Each setter changes only a non-null, active tween and returns it; sequence items go at the
    /// end or, for Join, at the last insert time.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = TweenManager.EaseOf(ease);
            return t;
        }

        // The curve is read over 0..1 of the tween's time.
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.active) t.ease = p => animCurve.Evaluate((float)p);
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.independent = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        // Keeps the loop type (Restart unless set).
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active) t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // Only Yoyo is told apart here, so DOTween's Incremental loops play as Restart in this
            // stub.
            if (t != null && t.active) t.yoyo = loopType == LoopType.Yoyo;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active) t.delay = t.delayLeft = delay;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s == null || !s.active ? s : s.Insert(s.duration, t, null);
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            return s == null || !s.active ? s : s.Insert(s.lastInsert, t, null);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) { s.lastInsert = s.duration; s.duration += interval; }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s == null || !s.active ? s : s.Insert(s.duration, null, callback);
        }
    }
}
