// Stand-in for DOTween (DG.Tweening): TweenExtensions, the control of a tween (play, pause, restart,
// complete, kill, wait). As DOTween, a null or killed tween is ignored.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Control calls on a Tween that only set its playing, backwards and delay fields or call its
    /// Goto, Finish and Kill; TweenManager's step then advances tweens that are playing, and
    /// TweenWait checks active and complete.
    /// </summary>
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.playing && (t.backwards ? t.elapsed > 0 : !t.complete)) t.playing = true;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.active) return;
            if (t.complete) { t.backwards = false; t.playing = false; return; }
            if (t.backwards) { t.backwards = false; t.playing = false; }
            t.Play();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active) return;
            if (t.elapsed <= 0) { t.backwards = true; t.playing = false; return; }
            if (!t.backwards) { t.backwards = true; t.playing = false; }
            t.Play();
        }

        // Back to the start (its values too) and playing; the delay again unless includeDelay is false.
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.active) return;
            if (changeDelayTo >= 0) t.delay = changeDelayTo;
            t.delayLeft = includeDelay ? t.delay : 0;
            t.backwards = false;
            t.Goto(0, false);
            t.playing = true;
        }

        public static void Complete(this Tween t)
        {
            if (t != null) t.Finish(false);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Finish(false);
            t.Kill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return t == null ? null : new TweenWait(t);
        }
    }
}
