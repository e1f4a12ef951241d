// Stand-in for Unity's engine: the player loop, driven by the host (the start and the tests).
// Not a Unity API: it is how the program stands in for the native engine that runs the scripts.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameSeconds = 1f / 60f;

        /// <summary>Set by the DOTween stand-in: (scaled delta, unscaled delta), called once a frame after coroutines.</summary>
        public static Action<float, float> TweenUpdate;

        /// <summary>Set by the DOTween stand-in: forget every tween (called by Reset).</summary>
        public static Action TweenReset;

        /// <summary>From now on created objects and added components get no messages until EndScene.</summary>
        public static void BeginScene() { World.Building = true; }

        /// <summary>As after a scene load: Awake for every component on active objects, then OnEnable, in creation order.</summary>
        public static void EndScene()
        {
            World.Building = false;
            var all = World.Behaviours.ToArray();
            foreach (var mb in all)
            {
                if (mb._destroyed || mb._awoken || !World.IsLive(mb._go)) continue;
                mb._awoken = true;
                Messages.Invoke(mb, MessageTable.For(mb).Awake, null);
            }
            foreach (var mb in all) World.UpdateState(mb);
        }

        /// <summary>Marks the object and its descendants as an asset: no messages, not found by Find* (Resources.FindObjectsOfTypeAll aside), copied by Instantiate.</summary>
        public static GameObject AsPrefab(GameObject go)
        {
            World.MarkAsset(go);
            return go;
        }

        /// <summary>One frame of 1/60 s (unscaled).</summary>
        public static void Frame()
        {
            Time.Advance(FrameSeconds);
            Input.NextFrame();
            var list = World.Behaviours;
            int n = list.Count;
            // As many physics steps as fixedDeltaTime fits into the scaled time gone by: one a frame
            // by default, none in a frame that does not reach the next step.
            for (Time._fixedPending += Time.deltaTime; Time._fixedPending >= Time.fixedDeltaTime; Time._fixedPending -= Time.fixedDeltaTime)
                for (int i = 0; i < n && i < list.Count; i++)
                {
                    var mb = list[i];
                    if (mb._running && mb._started && !mb._destroyed) Messages.Invoke(mb, MessageTable.For(mb).FixedUpdate, null);
                }
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb._running && !mb._started && !mb._destroyed)
                {
                    mb._started = true;
                    Messages.Invoke(mb, MessageTable.For(mb).Start, null);
                }
            }
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb._running && mb._started && !mb._destroyed) Messages.Invoke(mb, MessageTable.For(mb).Update, null);
            }
            World.RunCoroutines();
            try { TweenUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime); }
            catch (Exception e) { Debug.LogException(e); }
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb._running && mb._started && !mb._destroyed) Messages.Invoke(mb, MessageTable.For(mb).LateUpdate, null);
            }
            World.RunEndOfFrameCoroutines();
            World.ProcessDestroys();
        }

        /// <summary>Frames until that many unscaled seconds have passed: ceil(seconds * 60) frames;
        /// the host's afterFrame, if given, runs after each.</summary>
        public static void RunFor(float seconds, Action afterFrame = null)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
                afterFrame?.Invoke();
            }
        }

        /// <summary>OnApplicationPause(paused) on every enabled behaviour of active objects.</summary>
        public static void SendApplicationPause(bool paused)
        {
            var args = new object[] { paused };
            foreach (var mb in World.Behaviours.ToArray())
                if (mb._running && !mb._destroyed) Messages.Invoke(mb, Messages.Find(mb.GetType(), "OnApplicationPause", 1), args);
        }

        /// <summary>OnApplicationQuit where defined (objects in the scene), then PlayerPrefs.Save().</summary>
        public static void Quit()
        {
            foreach (var mb in World.Behaviours.ToArray())
                if (!mb._destroyed && mb._awoken && !mb._go.IsAsset) Messages.Invoke(mb, Messages.Find(mb.GetType(), "OnApplicationQuit", 0), null);
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every object, component, coroutine and pending destroy without any message;
        /// resets Time, Input and the quit flag, and the tweens. PlayerPrefs and Debug.Errors stay.</summary>
        public static void Reset()
        {
            World.Clear();
            Time.Reset();
            Input.Reset();
            Application.IsQuitRequested = false;
            TweenReset?.Invoke();
        }
    }
}
