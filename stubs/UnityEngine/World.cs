// Stand-in for Unity's engine: the scene registry, message dispatch, coroutine scheduler and
// destruction that Unity's player loop does natively. Internal to the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>The Unity messages a MonoBehaviour type declares (most derived declaration wins).</summary>
    internal sealed class MessageTable
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;

        static readonly Dictionary<Type, MessageTable> _tables = new Dictionary<Type, MessageTable>();

        public static MessageTable For(MonoBehaviour mb)
        {
            if (mb._messages != null) return mb._messages;
            var t = mb.GetType();
            if (!_tables.TryGetValue(t, out var table))
            {
                table = new MessageTable
                {
                    Awake = Messages.Find(t, "Awake", 0),
                    OnEnable = Messages.Find(t, "OnEnable", 0),
                    Start = Messages.Find(t, "Start", 0),
                    Update = Messages.Find(t, "Update", 0),
                    FixedUpdate = Messages.Find(t, "FixedUpdate", 0),
                    LateUpdate = Messages.Find(t, "LateUpdate", 0),
                    OnDisable = Messages.Find(t, "OnDisable", 0),
                    OnDestroy = Messages.Find(t, "OnDestroy", 0),
                };
                _tables[t] = table;
            }
            return mb._messages = table;
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>An instance method of that name and arity, public or private, declared on the type or a base.</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (_cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
            _cache[key] = found;
            return found;
        }

        /// <summary>Calls a message; an exception is logged and the game goes on, as in Unity.</summary>
        public static void Invoke(Component target, MethodInfo method, object[] args)
        {
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && method.Name == "Start")
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    internal static class World
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        public static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double time)> _pendingDestroy = new List<(Object, double)>();
        public static bool Building;
        static int _eofPhase;

        public static void Clear()
        {
            // Marks everything destroyed without sending OnDisable or OnDestroy, whereas Unity
            // sends both to a scene's behaviours when it unloads them.
            foreach (var go in Objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            foreach (var co in Coroutines) co._done = true;
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            _pendingDestroy.Clear();
            Building = false;
            _eofPhase = 0;
        }

        // ---------------------------------------------------------------- objects and components

        public static void Attach(GameObject go, Component c)
        {
            c._go = go;
            go._components.Add(c);
            if (c is MonoBehaviour mb) Behaviours.Add(mb);
            if (c.NeedsRectTransform) EnsureRectTransform(go);
        }

        /// <summary>Replaces a plain Transform by a RectTransform, keeping parent, children and local values.</summary>
        public static void EnsureRectTransform(GameObject go)
        {
            var old = go._transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt._go = go;
            rt.CopyEngineState(old, o => o);
            rt._parent = old._parent;
            if (old._parent != null)
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = rt;
            }
            foreach (var child in old._children)
            {
                child._parent = rt;
                rt._children.Add(child);
            }
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
            old._children.Clear();
            old._parent = null;
            old._destroyed = true;
        }

        public static bool IsLive(GameObject go)
        {
            return !Building && !go._destroyed && go.activeInHierarchy && !go.IsAsset;
        }

        /// <summary>Brings one behaviour's Awake / OnEnable / OnDisable in line with its object's state.</summary>
        public static void UpdateState(MonoBehaviour mb)
        {
            if (mb._destroyed || ReferenceEquals(mb._go, null)) return;
            var table = MessageTable.For(mb);
            bool live = IsLive(mb._go);
            if (live && !mb._awoken)
            {
                mb._awoken = true;
                Messages.Invoke(mb, table.Awake, null);
                if (mb._destroyed) return;
                live = IsLive(mb._go);
            }
            bool run = live && mb._enabled;
            if (run && !mb._running)
            {
                mb._running = true;
                Messages.Invoke(mb, table.OnEnable, null);
            }
            else if (!run && mb._running)
            {
                mb._running = false;
                Messages.Invoke(mb, table.OnDisable, null);
            }
        }

        /// <summary>After an activity change: messages down the hierarchy; inactive objects lose their coroutines.</summary>
        public static void RefreshTree(GameObject go)
        {
            if (go._destroyed) return;
            if (!go.activeInHierarchy) StopCoroutinesOn(go);
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb) UpdateState(mb);
            foreach (var child in go._transform._children.ToArray())
                RefreshTree(child._go);
        }

        public static IEnumerable<Object> Find(Type type, bool includeInactiveAndAssets)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go._destroyed) continue;
                if (!includeInactiveAndAssets && (go.IsAsset || !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static void MarkAsset(GameObject go)
        {
            go._asset = true;
            Silence(go);
        }

        static void Silence(GameObject go)
        {
            StopCoroutinesOn(go);
            foreach (var c in go._components)
                if (c is MonoBehaviour mb) mb._running = false;
            foreach (var child in go._transform._children) Silence(child._go);
        }

        // ---------------------------------------------------------------- destruction

        public static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroy.Add((obj, Time._time + Math.Max(0f, delay)));
        }

        /// <summary>Destroys every object whose time has come (end of frame).</summary>
        public static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < _pendingDestroy.Count; i++)
                    if (_pendingDestroy[i].time <= Time._time + 1e-6)
                    {
                        due.Add(_pendingDestroy[i].obj);
                        _pendingDestroy.RemoveAt(i--);
                    }
                if (due.Count == 0) break;
                foreach (var o in due) DestroyNow(o);
            }
            Objects.RemoveAll(g => g._destroyed);
            Behaviours.RemoveAll(b => b._destroyed);
            Coroutines.RemoveAll(c => c._done);
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g._components.ToArray())
                        if (c is MonoBehaviour mb && mb._running)
                        {
                            mb._running = false;
                            Messages.Invoke(mb, MessageTable.For(mb).OnDisable, null);
                        }
                foreach (var g in all)
                    foreach (var c in g._components.ToArray())
                        if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                            Messages.Invoke(mb, MessageTable.For(mb).OnDestroy, null);
                foreach (var g in all)
                {
                    StopCoroutinesOn(g);
                    foreach (var c in g._components) c._destroyed = true;
                    g._destroyed = true;
                }
                var t = go._transform;
                if (t._parent != null) t._parent._children.Remove(t);
                t._parent = null;
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb._running)
                    {
                        mb._running = false;
                        Messages.Invoke(mb, MessageTable.For(mb).OnDisable, null);
                    }
                    if (mb._awoken) Messages.Invoke(mb, MessageTable.For(mb).OnDestroy, null);
                    StopCoroutinesOf(mb);
                }
                comp._destroyed = true;
                if (!ReferenceEquals(comp._go, null)) comp._go._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go._transform._children) Collect(child._go, into);
        }

        // ---------------------------------------------------------------- coroutines

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var go = owner._go;
            if (owner._destroyed || ReferenceEquals(go, null) || go._destroyed || !go.activeInHierarchy || go.IsAsset)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + (ReferenceEquals(go, null) ? "?" : go._name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        public static void StopCoroutine(Coroutine co)
        {
            if (co != null) co._done = true;
        }

        static void StopCoroutinesOn(GameObject go)
        {
            foreach (var co in Coroutines)
                if (!co._done && ReferenceEquals(co._owner._go, go)) co._done = true;
        }

        static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (var co in Coroutines)
                if (ReferenceEquals(co._owner, mb)) co._done = true;
        }

        /// <summary>Runs the coroutine until it waits on something or ends.</summary>
        static void Step(Coroutine co)
        {
            while (!co._done)
            {
                if (co._stack.Count == 0)
                {
                    co._done = true;
                    return;
                }
                var top = co._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (co._done) return;
                if (!more)
                {
                    co._stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._resumeFrame = Time.frameCount + 1;
                co._awaited = null;
                if (y is WaitForSeconds w)
                {
                    co._wait = Coroutine.Wait.Seconds;
                    co._until = Time._time + w._seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co._wait = Coroutine.Wait.EndOfFrame;
                    co._eofTicket = _eofPhase;
                }
                else if (y is Coroutine other)
                {
                    co._wait = Coroutine.Wait.OtherCoroutine;
                    co._awaited = other;
                }
                else co._wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co._wait)
            {
                case Coroutine.Wait.NextFrame: return Time.frameCount >= co._resumeFrame;
                case Coroutine.Wait.Seconds: return Time.frameCount >= co._resumeFrame && Time._time + 1e-6 >= co._until;
                case Coroutine.Wait.OtherCoroutine: return co._awaited._done;
                default: return false;
            }
        }

        public static void RunCoroutines()
        {
            int n = Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = Coroutines[i];
                if (!co._done && Ready(co)) Step(co);
            }
        }

        public static void RunEndOfFrameCoroutines()
        {
            _eofPhase++;
            int n = Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = Coroutines[i];
                if (!co._done && co._wait == Coroutine.Wait.EndOfFrame && co._eofTicket < _eofPhase) Step(co);
            }
        }
    }
}
