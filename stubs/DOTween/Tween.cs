// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, and the manager that advances them
// in the engine's TweenStep (safe mode: a tween whose target is destroyed, or whose update throws, is
// killed; an error in a callback is logged). A tween's time runs 0..duration × loops; a Yoyo loop
// plays its duration backwards. New tweens start advancing in the next frame, as DOTween's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal double duration, delay, delayLeft, elapsed;   // double: 60 frames of 1/60 s make a full second
        internal int loops = 1, frame;
        internal bool yoyo, independent, backwards, started, complete, sequenced;
        internal bool active = true, playing = true, autoKill = true;
        internal Func<double, double> ease;
        internal TweenCallback onComplete;

        internal Tween(object target, double duration, Func<double, double> ease)
        {
            this.target = target;
            this.duration = duration;
            this.ease = ease;
            TweenManager.Add(this);
        }

        internal double Full { get { return loops < 0 ? double.PositiveInfinity : duration * loops; } }

        internal bool TargetDead
        {
            get { var o = target as UnityEngine.Object; return (object)o != null && o == null; }
        }

        // The loop that time x falls in, reached going forward (a loop's end belongs to it)…
        internal int LoopEnding(double x)
        {
            if (x <= 0 || duration <= 0) return 0;
            int k = (int)Math.Ceiling(x / duration) - 1;
            return loops > 0 ? Math.Min(k, loops - 1) : k;
        }

        // …or going backward (a loop's start belongs to it).
        internal int LoopStarting(double x)
        {
            if (x <= 0 || duration <= 0) return 0;
            int k = (int)Math.Floor(x / duration);
            return loops > 0 ? Math.Min(k, loops - 1) : k;
        }

        // The position inside loop k, turned round on a Yoyo loop's way back.
        internal double Local(double x, int k)
        {
            double p = x - k * duration;
            return yoyo && k % 2 == 1 ? duration - p : p;
        }

        // Moves to time `to`; `callbacks` says whether a sequence's own callbacks fire on the way
        // (OnComplete always does).
        internal void Goto(double to, bool callbacks)
        {
            double full = Full;
            if (to > full) to = full;
            if (to < 0) to = 0;
            double from = elapsed;
            elapsed = to;
            if (!started) { started = true; Startup(); }
            Render(from, to, callbacks);
            if (!active) return;
            bool was = complete;
            complete = loops >= 0 && to >= full;
            if (complete || backwards && to <= 0) playing = false;
            if (complete && !was) TweenManager.Call(onComplete);
        }

        internal virtual void Startup() { }

        internal abstract void Render(double from, double to, bool callbacks);

        internal void Finish(bool callbacks)
        {
            if (!active || loops < 0) return;
            delayLeft = 0;
            backwards = false;
            Goto(Full, callbacks);
            if (autoKill) Kill();
        }

        internal virtual void Kill() { active = false; playing = false; }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        // setup reads the start value when the tween starts and returns what sets the value for an
        // eased position (0 = start, 1 = end).
        internal Tweener(object target, float duration, Func<Action<float>> setup)
            : base(target, duration, TweenManager.OutQuad)
        {
            this.setup = setup;
        }

        internal override void Startup() { apply = setup(); }

        internal override void Render(double from, double to, bool callbacks)
        {
            double p = 1;
            if (duration > 0) p = Local(to, to < from ? LoopStarting(to) : LoopEnding(to)) / duration;
            apply((float)ease(p));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal double start, end;
            internal Tween tween;
            internal TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        internal double lastInsert;

        internal Sequence() : base(null, 0, TweenManager.Linear) { }

        // As DOTween: a nested tween's delay becomes an offset, infinite loops become one, and it
        // leaves the manager (the sequence runs it).
        internal Sequence Insert(double at, Tween t, TweenCallback callback)
        {
            if (t != null)
            {
                if (!t.active || t.sequenced || t == this) return this;
                TweenManager.Remove(t);
                t.sequenced = true;
                at += t.delay;
                t.delay = t.delayLeft = 0;
                if (t.loops < 0) t.loops = 1;
                t.autoKill = false;
            }
            lastInsert = at;   // a callback too, so Join works after it (as DOTween)
            var item = new Item { start = at, end = t != null ? at + t.Full : at, tween = t, callback = callback };
            int i = items.Count;
            while (i > 0 && items[i - 1].start > at) i--;
            items.Insert(i, item);
            if (item.end > duration) duration = item.end;
            return this;
        }

        // Walks loop by loop from `from` to `to`; a Restart loop first puts its tweens back to their start.
        internal override void Render(double from, double to, bool callbacks)
        {
            double d = duration;
            if (d <= 0) { if (to >= from) Cycle(-1, 0, callbacks); return; }
            bool fwd = to >= from;
            int lf = LoopEnding(from), lt = fwd ? LoopEnding(to) : LoopStarting(to);
            for (int k = lf; fwd ? k <= lt : k >= lt; k += fwd ? 1 : -1)
            {
                bool rev = yoyo && k % 2 == 1;
                double a;
                if (k == lf) a = fwd && from <= 0 ? -1 : Local(from, k);
                else if (fwd && !yoyo) { Rewind(); a = -1; }
                else a = fwd == rev ? d : 0;
                double b = k == lt ? Local(to, k) : fwd == rev ? 0 : d;
                Cycle(a, b, callbacks);
                if (!active) return;
            }
        }

        // One pass inside a loop from local position a to b (a = -1: from before the start, so what
        // sits at 0 runs), eased by the sequence's ease; items run in time order (reversed backwards).
        void Cycle(double a, double b, bool callbacks)
        {
            if (a == b) return;
            double d = duration;
            double ea = a < 0 || d <= 0 ? a : ease(a / d) * d, eb = d <= 0 ? b : ease(b / d) * d;
            if (eb >= ea)
            {
                for (int i = 0; i < items.Count && items[i].start <= eb; i++)
                {
                    Item it = items[i];
                    if (it.tween == null)
                    {
                        if (callbacks && ea < it.start) { TweenManager.Call(it.callback); if (!active) return; }
                    }
                    else if (it.end > ea && Live(it.tween)) it.tween.Goto(eb - it.start, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item it = items[i];
                    if (it.end < eb || it.start >= ea && it.tween != null) continue;
                    if (it.tween == null)
                    {
                        if (callbacks && it.start < ea) { TweenManager.Call(it.callback); if (!active) return; }
                    }
                    else if (Live(it.tween)) it.tween.Goto(eb - it.start, callbacks);
                }
            }
        }

        void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.started && Live(t)) t.Goto(0, false);
            }
        }

        static bool Live(Tween t)
        {
            if (t.active && t.TargetDead) t.Kill();
            return t.active;
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Item it in items)
                if (it.tween != null) it.tween.Kill();
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        internal static System.Random random = new System.Random(0);

        internal static readonly Func<double, double> Linear = p => p;
        internal static readonly Func<double, double> OutQuad = p => -p * (p - 2);   // DOTween's default ease

        static TweenManager()
        {
            Host.TweenStep += Step;
            Host.Resetting += () =>
            {
                foreach (Tween t in tweens) t.Kill();
                tweens.Clear();
                random = new System.Random(0);
            };
        }

        internal static void Add(Tween t) { t.frame = Host.FrameCount; tweens.Add(t); }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static Func<double, double> EaseOf(Ease ease)
        {
            switch (ease)
            {
                case Ease.Linear: return Linear;
                case Ease.OutCirc: return p => Math.Sqrt(Math.Max(0, 1 - (p - 1) * (p - 1)));
                case Ease.OutBack: return p => { p -= 1; return p * p * (2.70158 * p + 1.70158) + 1; };
            }
            return OutQuad;
        }

        static void Step()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.TargetDead) t.Kill();
                if (!t.active || !t.playing || t.frame == Host.FrameCount) continue;   // made this frame
                double dt = t.independent ? Time.unscaledDeltaTime : Time.deltaTime;
                if (dt <= 0) continue;
                if (t.delayLeft > 0)
                {
                    t.delayLeft -= dt;
                    if (t.delayLeft > 0) continue;
                    dt = -t.delayLeft;
                    t.delayLeft = 0;
                }
                try { t.Goto(t.elapsed + (t.backwards ? -dt : dt), true); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed by an error in its update: " + e.Message);
                    t.Kill();
                }
                if (t.complete && t.autoKill) t.Kill();
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        // Live tweens (not nested in a sequence) whose target is the given object.
        internal static List<Tween> ByTarget(object target)
        {
            return tweens.FindAll(t => t.active && target != null && target.Equals(t.target));
        }
    }

    // What WaitForCompletion returns: the core's scheduler waits while the tween is alive and not complete.
    internal sealed class TweenWait : YieldInstruction
    {
        readonly Tween tween;

        internal TweenWait(Tween tween) { this.tween = tween; }

        internal override bool KeepWaiting { get { return tween.active && !tween.complete; } }
    }
}
