// Stand-in for DOTween (DG.Tweening): ShortcutExtensions46, the UI module's tweens (CanvasGroup,
// Image, Text, Outline, RectTransform). A fade changes only the alpha.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.F(target, duration, () => target.alpha, a => target.alpha = a, endValue, false);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.C(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return ShortcutExtensions.C(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOColor(this Outline target, Color endValue, float duration)
        {
            return ShortcutExtensions.C(target, duration, () => target.effectColor, c => target.effectColor = c, endValue);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.F(target, duration, () => target.fillAmount, v => target.fillAmount = v, endValue, false);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 s = target.sizeDelta;
                return e => target.sizeDelta = new Vector2(s.x + (endValue.x - s.x) * e, s.y + (endValue.y - s.y) * e);
            });
        }

        // Types endValue over the old text: its first characters replace the old ones, the rest of the
        // old text shrinking away.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                string s = target.text ?? "", end = endValue ?? "";
                return e =>
                {
                    e = System.Math.Max(0, System.Math.Min(1, e));
                    int n = (int)System.Math.Round(end.Length * e);
                    int rest = n < s.Length ? (int)((s.Length - n) * (1 - e)) : 0;
                    target.text = end.Substring(0, n) + s.Substring(System.Math.Min(n, s.Length), rest);
                };
            });
        }

        static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.F(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, false);
        }
    }
}
