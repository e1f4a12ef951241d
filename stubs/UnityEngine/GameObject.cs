// Stand-in for Unity's engine: GameObject, Component, Behaviour and MonoBehaviour.
// Messages (Awake, OnEnable, ...) are dispatched by UnityEngine.StandIn.World.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _asset;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components ?? new Type[0], typeof(RectTransform)) >= 0)
        {
            if (components == null) return;
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            _name = name ?? "";
            var t = rect ? new RectTransform() : new Transform();
            t._go = this;
            _transform = t;
            _components.Add(t);
            World.Objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                    if (!t._go._activeSelf) return false;
                return true;
            }
        }

        /// <summary>True for a prefab (asset) and everything under it.</summary>
        internal bool IsAsset
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                    if (t._go._asset) return true;
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value) return;
            _activeSelf = value;
            World.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform)) World.EnsureRectTransform(this);
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            World.Attach(this, c);
            if (c is MonoBehaviour mb) World.UpdateState(mb);
            return c;
        }

        /// <summary>First component that is a T (T may be an interface); null when there is none.</summary>
        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Components of type T on this object and its descendants, depth first; inactive objects only if asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> into)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components)
                if (c is T t) into.Add(t);
            foreach (var child in go._transform._children) Collect(child._go, includeInactive, into);
        }

        /// <summary>Calls the named parameterless method on every component that has one.</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in _components.ToArray())
            {
                if (c._destroyed) continue;
                var m = Messages.Find(c.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                Messages.Invoke(c, m, null);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        /// <summary>First active scene object with that name.</summary>
        public static GameObject Find(string name)
        {
            // Compares the whole name only, so a name with '/' finds no child here, whereas
            // Unity's Find follows such a path down the hierarchy.
            foreach (var go in World.Objects.ToArray())
                if (!go._destroyed && go._name == name && !go.IsAsset && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return ReferenceEquals(_go, null) ? null : _go._transform; } }

        public T GetComponent<T>() { return ReferenceEquals(_go, null) ? default(T) : _go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return ReferenceEquals(_go, null) ? null : _go.GetComponent(type); }

        public void SendMessage(string methodName) { _go.SendMessage(methodName); }

        /// <summary>UI parts live on a RectTransform.</summary>
        internal virtual bool NeedsRectTransform { get { return false; } }

        /// <summary>Copies the engine-side state of an original into this fresh copy (Instantiate).</summary>
        internal virtual void CopyEngineState(Component src, Func<Object, Object> remap) { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) World.UpdateState(mb);
            }
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            _enabled = ((Behaviour)src)._enabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _running, _started;
        internal MessageTable _messages;

        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { World.StopCoroutine(routine); }
    }
}
