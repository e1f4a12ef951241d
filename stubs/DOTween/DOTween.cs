// Stand-in for DOTween (DG.Tweening): the static entry points DOTween and DOVirtual.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A new empty sequence; it plays at once (from the next update) unless nested.</summary>
        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the top-level tweens whose target is that object; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
                if (ReferenceEquals(t.target, target) && !t.killed) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>Completes every top-level tween (infinite loops excepted). withCallbacks also fires
        /// the callbacks inside sequences on the way; each tween's own OnComplete always fires.</summary>
        public static int CompleteAll(bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
                if (!t.killed) { t.Complete(withCallbacks); if (t.killed) n++; }
            return n;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after delay seconds, of unscaled time unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new DelayedCallTween(delay, callback, ignoreTimeScale);
    }
}
