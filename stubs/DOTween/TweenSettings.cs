// Stand-in for DOTween (DG.Tweening): settings and play controls as chainable extension methods
// that keep the tween's own type (Tweener stays Tweener, Sequence stays Sequence).
namespace DG.Tweening
{
    public static class TweenSettings
    {
        /// <summary>Waits this many seconds before the tween begins (it reads its start value then).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.killed) t.delay = delay > 0f ? delay : 0f;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && !t.killed) t.ease = ease;
            return t;
        }

        /// <summary>The overshoot only shapes curves this stand-in does not have; it is ignored.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween => t.SetEase(ease);

        /// <summary>Plays the tween loops times (-1: forever). OnComplete fires only after the last loop.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.killed) return t;
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.playing = true;
            return t;
        }
    }
}
