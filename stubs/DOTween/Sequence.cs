// Stand-in for DOTween (DG.Tweening): Sequence, a timeline of owned tweens and callbacks.
// Owned tweens are evaluated at (sequence time - their position); callbacks fire when passed.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float length, cursor;

        internal Sequence() { }

        internal override float Duration => length;

        public Sequence Append(Tween t) => Insert(length, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (!Adopt(t)) return this;
            Add(new Item { at = Math.Max(0f, atPosition), tween = t });
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            Add(new Item { at = Math.Max(0f, atPosition), callback = callback });
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            if (interval <= 0f) return this;
            foreach (var it in items) it.at += interval;
            length += interval;
            return this;
        }

        bool Adopt(Tween t)
        {
            if (t == null || t == this || t.killed || t.parent != null)
            {
                UnityEngine.Debug.LogWarning("DOTween: this tween cannot be added to a sequence (null, killed or already nested)");
                return false;
            }
            t.parent = this; // the manager drops it from its own list
            return true;
        }

        void Add(Item it)
        {
            float itemEnd = it.at + (it.tween != null ? it.tween.FullDuration : 0f);
            if (itemEnd > length) length = itemEnd;
            int i = items.Count;
            while (i > 0 && items[i - 1].at > it.at) i--; // keep items ordered by position, stable
            items.Insert(i, it);
        }

        protected override void Render(float t)
        {
            if (length > 0f) t = length * EaseCurves.Evaluate(ease, t / length);
            if (t >= cursor) Forward(t); else Backward(t);
        }

        void Forward(float t)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (Dead) return;
                var it = items[i];
                if (it.at > t + Eps) break;
                if (it.tween != null) it.tween.Goto(t - it.at);
                else if (!it.fired)
                {
                    it.fired = true;
                    if (!quiet) Fire(it.callback);
                }
            }
            cursor = t;
        }

        void Backward(float t)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (Dead) return;
                var it = items[i];
                if (it.tween != null)
                {
                    if (it.tween.Begun && t - it.at < it.tween.FullDuration) it.tween.Goto(Math.Max(0f, t - it.at));
                }
                else if (it.at > t + Eps) it.fired = false;
            }
            cursor = t;
        }

        protected override void Rewound()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                if (it.tween != null) it.tween.Rewind();
                else it.fired = false;
            }
            cursor = 0f;
        }

        protected override void LoopRestarted()
        {
            if (loopType == LoopType.Restart) Rewound();
        }
    }
}
