// Stand-in for Unity's engine: UnityEngine.Object (identity, destruction, Instantiate, Find*).
// Nothing here is Unity's code; it is written from how the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal string _name = "";
        internal bool _destroyed;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c._go, null) ? c._go._name : _name; }
            set
            {
                if (this is Component c && !ReferenceEquals(c._go, null)) c._go._name = value ?? "";
                else _name = value ?? "";
            }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return this == (other as Object); }

        public override int GetHashCode() { return _id; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static implicit operator bool(Object exists) { return Alive(exists); }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = Alive(a), bAlive = Alive(b);
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            World.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Instantiate(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return Cloner.Instantiate(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion));
        }

        /// <summary>First match on an active scene object (not assets); T may be an interface.</summary>
        public static T FindObjectOfType<T>()
        {
            foreach (var o in World.Find(typeof(T), false)) return (T)(object)o;
            return default(T);
        }

        /// <summary>
        /// Unity requires T to derive from Object here; this stub accepts any T, interfaces
        /// included, because each match is cast through object.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            var list = new List<T>();
            foreach (var o in World.Find(typeof(T), false)) list.Add((T)(object)o);
            return list.ToArray();
        }
    }
}
