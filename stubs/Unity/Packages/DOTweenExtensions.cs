// Stand-in for DOTween's settings and shortcut extensions (DG.Tweening): the members the project calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.m_Ease = e; return t; }
        /// <summary>
        /// The overshoot argument is ignored here; in DOTween it sets how far Back and Elastic
        /// eases go past their end.
        /// </summary>
        public static T SetEase<T>(this T t, Ease e, float overshoot) where T : Tween { t.m_Ease = e; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = type; return t; }
        public static T SetDelay<T>(this T t, float d) where T : Tween { t.m_Delay = d; return t; }
        /// <summary>
        /// The relative flag is ignored, so the end value stays absolute; DOTween would add it to
        /// the start value.
        /// </summary>
        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnComplete = cb; return t; }
        /// <summary>
        /// Returns the tween unchanged; DOTween's From swaps the ends so the tween runs from the
        /// given value to the current one.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener { return t; }
        public static Sequence Append(this Sequence s, Tween t) => s.Append(t);
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(target, d, () => start = get(), p => set(Vector3.LerpUnclamped(start, end, p)));
        }
        static Tweener F(object target, Func<float> get, Action<float> set, float end, float d)
        {
            float start = 0;
            return DOTween.Make<Tweener>(target, d, () => start = get(), p => set(start + (end - start) * p));
        }
        static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float d) =>
            F(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, d);

        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(t, () => t.localScale, v => t.localScale = v, end, d);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snap = false) => V3(t, () => t.position, v => t.position = v, end, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snap = false) => V3(t, () => t.localPosition, v => t.localPosition = v, end, d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snap = false) => F(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, d);
        /// <summary>
        /// The rotate mode is ignored and the Euler angles are lerped directly, not along the
        /// shortest way that DOTween's Fast mode takes.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.eulerAngles, p => t.eulerAngles = Vector3.LerpUnclamped(start, end, p));
        }
        /// <summary>
        /// For a component that is not a Transform, this also kills the tweens on its Transform;
        /// DOTween kills only the tweens whose target is the component.
        /// </summary>
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete) + (c is Transform ? 0 : DOTween.Kill(c.transform, complete));

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snap = false) =>
            V3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, d);

        public static Tweener DOFade(this Graphic g, float end, float d) => Alpha(g, () => g.color, c => g.color = c, end, d);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => F(g, () => g.alpha, a => g.alpha = a, end, d);
        public static Tweener DOFade(this TMPro.TMP_Text t, float end, float d) => Alpha(t, () => t.color, c => t.color = c, end, d);
        public static Tweener DOFade(this AudioSource a, float end, float d) => F(a, () => a.volume, v => a.volume = v, end, d);
    }
}
