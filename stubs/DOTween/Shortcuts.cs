// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on engine components. Each makes a
// Tweener whose target is the component it is called on; it reads the start value when it begins.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenShortcuts
    {
        // ---- value arithmetic ----
        static float Lerp(float a, float b, float f) => a + (b - a) * f;
        static Vector2 Lerp(Vector2 a, Vector2 b, float f) { a.x = Lerp(a.x, b.x, f); a.y = Lerp(a.y, b.y, f); return a; }
        static Vector3 Lerp(Vector3 a, Vector3 b, float f) { a.x = Lerp(a.x, b.x, f); a.y = Lerp(a.y, b.y, f); a.z = Lerp(a.z, b.z, f); return a; }
        static Color Lerp(Color a, Color b, float f) { a.r = Lerp(a.r, b.r, f); a.g = Lerp(a.g, b.g, f); a.b = Lerp(a.b, b.b, f); a.a = Lerp(a.a, b.a, f); return a; }

        static Tweener Make(object target, System.Func<float> get, System.Action<float> set, float end, float duration)
            => new ValueTweener<float>(target, get, set, end, duration, Lerp);
        static Tweener Make(object target, System.Func<Vector2> get, System.Action<Vector2> set, Vector2 end, float duration)
            => new ValueTweener<Vector2>(target, get, set, end, duration, Lerp);
        static Tweener Make(object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration)
            => new ValueTweener<Vector3>(target, get, set, end, duration, Lerp);
        static Tweener Make(object target, System.Func<Color> get, System.Action<Color> set, Color end, float duration)
            => new ValueTweener<Color>(target, get, set, end, duration, Lerp);

        static Vector3 Uniform(float v) { Vector3 s = default; s.x = v; s.y = v; s.z = v; return s; }

        /// <summary>Moves each start angle by whole turns so it lies within 180 degrees of the end angle.</summary>
        static Vector3 NearestAngles(Vector3 start, Vector3 end)
        {
            start.x = NearestAngle(start.x, end.x); start.y = NearestAngle(start.y, end.y); start.z = NearestAngle(start.z, end.z);
            return start;
        }
        static float NearestAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return to - d;
        }

        // ---- Transform ----
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, Uniform(endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Make(target, () => target.localScale.x, v => { var s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Make(target, () => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);

        /// <summary>Turns localEulerAngles to endValue the short way round on each axis.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                endValue, duration, Lerp, NearestAngles);

        /// <summary>Moves the world position (a Vector2 end value converts, with z = 0).</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Make(target, () => target.position, v => target.position = v, endValue, duration);

        /// <summary>Kills the top-level tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        /// <summary>
        /// Unlike DOTween, which gives DOAnchorPosX and the other position and size shortcuts an
        /// optional snapping argument that rounds values to whole numbers, these stub shortcuts
        /// take no such argument and never round.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => Make(target, () => target.anchoredPosition.x, v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => Make(target, () => target.anchoredPosition.y, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        // ---- colours and fades ----
        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => Make(target, () => target.color, v => target.color = v, endValue, duration);

        /// <summary>Tweens the camera's backgroundColor.</summary>
        public static Tweener DOColor(this Camera target, Color endValue, float duration)
            => Make(target, () => target.backgroundColor, v => target.backgroundColor = v, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => Make(target, () => target.color, v => target.color = v, endValue, duration);

        /// <summary>For Image and Text.</summary>
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Make(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Make(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        /// <summary>Tweens the alpha of the colour (Image, Text).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Make(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);

        // ---- Image ----
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => Make(target, () => target.fillAmount, v => target.fillAmount = v, endValue < 0f ? 0f : (endValue > 1f ? 1f : endValue), duration);
    }
}
