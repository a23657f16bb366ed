// Stand-in for DOTween's settings and shortcut extensions (DG.Tweening): the members the project calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.m_Ease = e; return t; }
        public static T SetEase<T>(this T t, Ease e, float overshoot) where T : Tween { t.m_Ease = e; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = type; return t; }
        public static T SetDelay<T>(this T t, float d) where T : Tween { t.m_Delay = d; return t; }
        public static T SetUpdate<T>(this T t, bool ignoreTimeScale) where T : Tween { t.m_IgnoreTimeScale = ignoreTimeScale; return t; }
        public static T SetUpdate<T>(this T t, UpdateType u, bool ignoreTimeScale = false) where T : Tween { t.m_IgnoreTimeScale = ignoreTimeScale; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.m_AutoKill = autoKill; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_Target = target; return t; }
        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween { return t; }
        public static T SetLink<T>(this T t, GameObject go) where T : Tween { if (t.m_Target == null) t.m_Target = go; return t; }
        public static T SetRecyclable<T>(this T t, bool r = true) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnComplete = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnUpdate = cb; return t; }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnStart = cb; return t; }
        public static T OnPlay<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnPlay = cb; return t; }
        public static T OnKill<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnKill = cb; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback cb) where T : Tween { t.m_OnStepComplete = cb; return t; }
        public static T From<T>(this T t) where T : Tweener { return t; }
        public static Sequence Append(this Sequence s, Tween t) => s.Append(t);
    }

    public static class TweenExtensions
    {
        public static void DOKillAll() => DOTween.KillAll();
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
        static Tweener C(object target, Func<Color> get, Action<Color> set, Color end, float d)
        {
            Color start = default;
            return DOTween.Make<Tweener>(target, d, () => start = get(), p => set(new Color(start.r + (end.r - start.r) * p, start.g + (end.g - start.g) * p, start.b + (end.b - start.b) * p, start.a + (end.a - start.a) * p)));
        }
        static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float d) =>
            F(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, d);

        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(t, () => t.localScale, v => t.localScale = v, end, d);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DOScaleX(this Transform t, float end, float d) => F(t, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), end, d);
        public static Tweener DOScaleY(this Transform t, float end, float d) => F(t, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), end, d);
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snap = false) => V3(t, () => t.position, v => t.position = v, end, d);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snap = false) => F(t, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), end, d);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snap = false) => F(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), end, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snap = false) => V3(t, () => t.localPosition, v => t.localPosition = v, end, d);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snap = false) => F(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end, d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snap = false) => F(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, d);
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.eulerAngles, p => t.eulerAngles = Vector3.LerpUnclamped(start, end, p));
        }
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.localEulerAngles, p => t.localEulerAngles = Vector3.LerpUnclamped(start, end, p));
        }
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.localScale, p => t.localScale = start + punch * Mathf.Sin(p * Mathf.PI) * (1 - p));
        }
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1, bool snap = false)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.localPosition, p => t.localPosition = start + punch * Mathf.Sin(p * Mathf.PI) * (1 - p));
        }
        public static Tweener DOShakePosition(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool snap = false, bool fadeOut = true)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.localPosition, p => t.localPosition = p >= 1 ? start : start + new Vector3(Mathf.Sin(p * 40) * strength * (1 - p), 0, 0));
        }
        public static Tweener DOShakeScale(this Transform t, float d, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = default;
            return DOTween.Make<Tweener>(t, d, () => start = t.localScale, p => t.localScale = p >= 1 ? start : start * (1 + Mathf.Sin(p * 40) * 0.1f * strength * (1 - p)));
        }
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete) + (c is Transform ? 0 : DOTween.Kill(c.transform, complete));
        public static int DOKill(this Material m, bool complete = false) => DOTween.Kill(m, complete);
        public static int DOComplete(this Component c, bool withCallbacks = false) => DOTween.Complete(c);
        public static int DOPause(this Component c) => DOTween.Pause(c);
        public static int DOPlay(this Component c) => DOTween.Play(c);
        public static int DORestart(this Component c, bool includeDelay = true) => DOTween.Restart(c);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snap = false) =>
            V3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, d);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d, bool snap = false) =>
            F(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, d);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snap = false) =>
            F(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, d);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snap = false) =>
            V3(t, () => t.sizeDelta, v => t.sizeDelta = v, end, d);

        public static Tweener DOFade(this Graphic g, float end, float d) => Alpha(g, () => g.color, c => g.color = c, end, d);
        public static Tweener DOColor(this Graphic g, Color end, float d) => C(g, () => g.color, c => g.color = c, end, d);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => F(g, () => g.alpha, a => g.alpha = a, end, d);
        public static Tweener DOFade(this Material m, float end, float d) => Alpha(m, () => m.color, c => m.color = c, end, d);
        public static Tweener DOColor(this Material m, Color end, float d) => C(m, () => m.color, c => m.color = c, end, d);
        public static Tweener DOFillAmount(this Image i, float end, float d) => F(i, () => i.fillAmount, v => i.fillAmount = v, end, d);
        public static Tweener DOValue(this Slider s, float end, float d, bool snap = false) => F(s, () => s.value, v => s.value = v, end, d);
        public static Tweener DOText(this Text t, string end, float d, bool richText = true, ScrambleMode s = ScrambleMode.None, string chars = null) =>
            DOTween.Make<Tweener>(t, d, null, p => t.text = end.Substring(0, (int)Math.Round(end.Length * Mathf.Clamp01(p))));
        public static Tweener DOFade(this TMPro.TMP_Text t, float end, float d) => Alpha(t, () => t.color, c => t.color = c, end, d);
        public static Tweener DOColor(this TMPro.TMP_Text t, Color end, float d) => C(t, () => t.color, c => t.color = c, end, d);
        public static Tweener DOFade(this AudioSource a, float end, float d) => F(a, () => a.volume, v => a.volume = v, end, d);
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => Alpha(r, () => r.color, c => r.color = c, end, d);
    }
}

namespace UnityEngine
{
    public class Renderer : Component { public bool enabled { get; set; } = true; public Material material { get; set; } = new Material(); public int sortingOrder { get; set; } }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
}
