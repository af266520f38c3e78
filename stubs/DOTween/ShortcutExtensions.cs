// Stand-in for DOTween (DG.Tweening): ShortcutExtensions, the DO* tweens of Transform and Material and
// DOKill/DOComplete by target, plus the value tweens they are built from. A tween reads its start value
// when it starts; an axis tween (DOMoveX…) or a fade changes only its axis or alpha, as DOTween's.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener F(object target, float duration, Func<float> get, Action<float> set, float end, bool snap)
        {
            return new Tweener(target, duration, () =>
            {
                float s = get();
                return e => set(Snap(s + (end - s) * e, snap));
            });
        }

        internal static Tweener V3(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snap)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = get();
                return e => set(Snap(s + (end - s) * e, snap));
            });
        }

        internal static Tweener C(object target, float duration, Func<Color> get, Action<Color> set, Color end)
        {
            return new Tweener(target, duration, () =>
            {
                Color s = get();
                return e => set(new Color(s.r + (end.r - s.r) * e, s.g + (end.g - s.g) * e, s.b + (end.b - s.b) * e, s.a + (end.a - s.a) * e));
            });
        }

        // Rotations go through Euler angles, each axis the short way round (DOTween's RotateMode.Fast).
        internal static Tweener Rot(object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Func<Vector3> end)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = get().eulerAngles, d = end() - s;
                d = new Vector3(Short(d.x), Short(d.y), Short(d.z));
                return e => set(Quaternion.Euler(s + d * e));
            });
        }

        static float Short(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
        }

        internal static float Snap(float v, bool snap) { return snap ? (float)Math.Round(v) : v; }

        internal static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, duration, () => target.position, v => target.position = v, endValue, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, duration, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, duration, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, snapping);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, duration, () => target.position.z, v => { Vector3 p = target.position; p.z = v; target.position = p; }, endValue, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, duration, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, duration, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.localScale, v => target.localScale = v, endValue, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rot(target, duration, () => target.rotation, q => target.rotation = q, () => endValue);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rot(target, duration, () => target.localRotation, q => target.localRotation = q, () => endValue);
        }

        /// <summary>
        /// This stub turns the quaternion end value into Euler angles and moves each axis the short
        /// way round, whereas DOTween's own DOLocalRotateQuaternion interpolates between the two
        /// quaternions directly. Between the same start and end rotations, the in-between rotations
        /// can therefore differ from DOTween's, although the end rotation is the same.
        /// </summary>
        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rot(target, duration, () => target.localRotation, q => target.localRotation = q, () => endValue.eulerAngles);
        }

        // Turns the transform to face the point, the end rotation taken from Transform.LookAt at the start.
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            return Rot(target, duration, () => target.rotation, q => target.rotation = q, () =>
            {
                Quaternion was = target.rotation;
                target.LookAt(towards);
                Vector3 end = target.rotation.eulerAngles;
                target.rotation = was;
                return end;
            });
        }

        // Shakes localPosition in its x-y plane (as DOTween does) through vibrato × duration points, each
        // turned about 180° ± randomness from the last, shrinking if fadeOut, and back to the start;
        // evenly in time (Linear) unless eased otherwise.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                int n = Math.Max(2, (int)(vibrato * duration));
                var points = new Vector3[n];
                double angle = TweenManager.random.NextDouble() * 360;
                for (int i = 0; i < n - 1; i++)
                {
                    float r = strength * (fadeOut ? (float)(n - 1 - i) / (n - 1) : 1);
                    double rad = angle * Math.PI / 180;
                    points[i] = new Vector3((float)Math.Cos(rad) * r, (float)Math.Sin(rad) * r, 0);
                    angle += 180 + (TweenManager.random.NextDouble() * 2 - 1) * randomness;
                }
                return e =>
                {
                    float x = Math.Max(0, Math.Min(1, e)) * n;
                    int i = Math.Min(n - 1, (int)x);
                    Vector3 a = i == 0 ? Vector3.zero : points[i - 1];
                    target.localPosition = Snap(s + a + (points[i] - a) * (x - i), snapping);
                };
            }).SetEase(Ease.Linear);
        }

        // A Sequence, as DOTween's: a straight line to endValue, plus numJumps arcs jumpPower high.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            Tweener move = new Tweener(target, duration, () =>
            {
                Vector3 s = target.position;
                return e =>
                {
                    float f = e * jumps % 1;
                    target.position = Snap(s + (endValue - s) * e + Vector3.up * (jumpPower * 4 * f * (1 - f)), snapping);
                };
            }).SetEase(Ease.Linear);
            Sequence seq = DOTween.Sequence().Append(move);
            seq.target = target;
            seq.ease = TweenManager.OutQuad;
            return seq;
        }

        // Along straight lines from the current position through the points, at an even speed.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return new Tweener(target, duration, () =>
            {
                var pts = new Vector3[path.Length + 1];
                pts[0] = target.position;
                path.CopyTo(pts, 1);
                var at = new float[pts.Length];
                for (int i = 1; i < pts.Length; i++) at[i] = at[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
                return e =>
                {
                    float dist = Math.Max(0, Math.Min(1, e)) * at[at.Length - 1];
                    int i = 1;
                    while (i < pts.Length - 1 && at[i] < dist) i++;
                    float len = at[i] - at[i - 1];
                    target.position = len > 0 ? pts[i - 1] + (pts[i] - pts[i - 1]) * ((dist - at[i - 1]) / len) : pts[i];
                };
            });
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return C(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return F(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, false);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }
    }
}
