// Stand-in for DOTween (DG.Tweening.Core): the central manager that owns the playing tweens and
// advances them on the engine's simulated time. Its static constructor hooks itself into
// UnityEngine.EngineHost; every tween registers here when it is created, so the hooks are set first.
using System;
using System.Collections.Generic;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool updating;

        static TweenManager()
        {
            UnityEngine.EngineHost.TweenUpdate = Update;
            UnityEngine.EngineHost.TweenReset = Reset;
        }

        internal static void Register(Tween t) { active.Add(t); }

        /// <summary>Top-level tweens still alive, in creation order (a copy).</summary>
        internal static Tween[] Snapshot()
        {
            var list = new List<Tween>();
            foreach (var t in active) if (!t.killed && t.parent == null) list.Add(t);
            return list.ToArray();
        }

        static void Update(float deltaTime, float unscaledDeltaTime)
        {
            if (updating) return;
            updating = true;
            try
            {
                // Tweens created during this update are not in the copy: they start next update.
                foreach (var t in active.ToArray())
                {
                    if (t.killed || t.parent != null) continue;
                    if (Tween.IsDestroyed(t.target)) { t.killed = true; continue; }
                    if (!t.playing) continue;
                    float dt = t.unscaled ? unscaledDeltaTime : deltaTime;
                    if (dt > 0f) t.elapsed += dt;
                    t.Advance();
                }
            }
            finally
            {
                updating = false;
                active.RemoveAll(x => x.killed || x.parent != null);
            }
        }

        static void Reset()
        {
            foreach (var t in active) t.killed = true;
            active.Clear();
        }
    }
}
