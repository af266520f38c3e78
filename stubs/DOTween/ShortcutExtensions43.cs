// Stand-in for DOTween (DG.Tweening): ShortcutExtensions43, the sprite module's SpriteRenderer.DOFade
// (only the alpha changes).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions43
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.F(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, false);
        }
    }
}
