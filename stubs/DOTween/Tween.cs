// Stand-in for DOTween (DG.Tweening): the tween base types. Time is simulated: the manager in
// DG.Tweening.Core advances top-level tweens, and a Sequence drives the tweens it owns.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        internal static bool quiet; // true while jumping to the end without the callbacks inside sequences

        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool playing = true, killed, unscaled;
        internal double elapsed;
        bool begun, completed, busy, pendingComplete, pendingKill, pendingWithCallbacks;
        int loop;

        internal Tween() { TweenManager.Register(this); }

        /// <summary>Length of one loop, without the delay.</summary>
        internal abstract float Duration { get; }
        internal int Loops => loops < 0 && parent != null ? 1 : loops;
        internal float FullDuration => Loops < 0 ? float.PositiveInfinity : delay + Duration * Loops;
        internal bool Begun => begun;

        protected virtual void Begin() { }
        /// <summary>Shows the state at time t (0..Duration) within one loop, after yoyo and ease.</summary>
        protected abstract void Render(float t);
        protected virtual void LoopRestarted() { }
        protected virtual void Completed() { }
        /// <summary>Shows the start state again (an owned tween whose sequence restarts).</summary>
        protected virtual void Rewound() { Render(0f); }

        // ---- control ----

        public void Kill(bool complete = false)
        {
            if (killed || parent != null) return;
            if (busy && complete) { pendingComplete = pendingKill = true; return; } // finished after this update
            if (complete) CompleteNow(false);
            killed = true;
        }

        public void Complete() => Complete(false);

        internal void Complete(bool withCallbacks)
        {
            if (killed || parent != null) return;
            if (busy) { pendingComplete = true; pendingWithCallbacks = withCallbacks; return; }
            CompleteNow(withCallbacks);
            if (completed) killed = true;
        }

        public bool IsPlaying()
        {
            if (parent != null) return !completed && parent.IsPlaying();
            return !killed && !completed && playing;
        }

        // ---- time ----

        internal static bool IsDestroyed(object o) => o is UnityEngine.Object uo && uo == null;

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal bool Dead { get { Tween t = this; while (t.parent != null) t = t.parent; return t.killed; } }

        /// <summary>Called by the manager for a top-level tween after its clock moved.</summary>
        internal void Advance()
        {
            bool wasQuiet = quiet;
            quiet = false;
            busy = true;
            try { Goto((float)elapsed); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); killed = true; }
            finally { busy = false; quiet = wasQuiet; }
            if (pendingComplete) { pendingComplete = false; CompleteNow(pendingWithCallbacks); }
            if (completed || pendingKill) killed = true;
        }

        void CompleteNow(bool withCallbacks)
        {
            if (completed) return;
            if (Loops < 0) return; // infinite loops cannot be completed
            if (IsDestroyed(target)) return;
            bool wasQuiet = quiet;
            quiet = !withCallbacks;
            busy = true;
            try { Goto(FullDuration); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            finally { busy = false; quiet = wasQuiet; }
        }

        /// <summary>Moves to time t since the tween started (delay included); t may go back only inside a yoyo sequence.</summary>
        internal void Goto(float t)
        {
            if (t < 0f) t = 0f;
            if (!begun)
            {
                if (t + Eps < delay) return;
                begun = true;
                Begin();
            }
            float d = Duration, pos = Math.Max(0f, t - delay);
            int n = Loops;
            bool end = n >= 0 && pos >= d * n - Eps;
            if (completed && end) return;
            int k; float inner;
            if (end) { k = Math.Max(0, n - 1); inner = d; }
            else if (d <= 0f) { k = 0; inner = 0f; }
            else
            {
                k = (int)Math.Floor(pos / d);
                inner = Math.Min(d, pos - k * d);
            }
            if (k - loop > 1000) loop = k - 1;
            while (loop < k)
            {
                Step(loop, d);
                if (Dead) return;
                loop++;
                LoopRestarted();
                if (Dead) return;
            }
            if (loop > k) loop = k;
            Step(k, inner);
            completed = end;
            if (end)
            {
                Completed();
                if (parent == null || !quiet) Fire(onComplete);
            }
        }

        void Step(int k, float inner)
        {
            Render(loopType == LoopType.Yoyo && (k & 1) == 1 ? Duration - inner : inner);
        }

        /// <summary>Rewinds an owned tween to its start state (used when its sequence restarts a loop).</summary>
        internal void Rewind()
        {
            if (!begun) return;
            loop = 0;
            completed = false;
            Rewound();
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>A tweener that moves one value of its target through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> adjustStart;
        readonly float duration;
        readonly T end;
        T start;
        bool haveStart;

        internal ValueTweener(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> adjustStart = null)
        {
            this.target = target; this.get = get; this.set = set; this.end = end;
            this.duration = Math.Max(0f, duration); this.lerp = lerp; this.adjustStart = adjustStart;
        }

        internal override float Duration => duration;

        protected override void Begin()
        {
            if (IsDestroyed(target)) return;
            start = get();
            if (adjustStart != null) start = adjustStart(start, end);
            haveStart = true;
        }

        protected override void Render(float t)
        {
            if (!haveStart || IsDestroyed(target)) return;
            float f = duration > 0f ? t / duration : 1f;
            if (f >= 1f) set(end);
            else if (f <= 0f) set(start);
            else set(lerp(start, end, EaseCurves.Evaluate(ease, f)));
        }
    }

    /// <summary>DOVirtual.DelayedCall: waits its time, then calls its callback (also when completed early).</summary>
    internal sealed class DelayedCallTween : Tween
    {
        readonly float wait;
        readonly TweenCallback callback;

        internal DelayedCallTween(float wait, TweenCallback callback, bool ignoreTimeScale)
        {
            this.wait = Math.Max(0f, wait); this.callback = callback; unscaled = ignoreTimeScale;
        }

        internal override float Duration => wait;
        protected override void Render(float t) { }
        protected override void Completed() { Fire(callback); }
    }
}
