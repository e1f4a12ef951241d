// Stand-in for Unity's engine: Object.Instantiate. Copies an object with its children and components;
// each component copy is a new instance holding the original's serialized fields, with references
// into the original hierarchy pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?._go;
            // Only a GameObject or a component can be copied here; any other Object, such as a
            // ScriptableObject, throws NotSupportedException, whereas Unity copies those too.
            if (ReferenceEquals(srcGo, null)) throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in");

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var copy = CopyTree(srcGo, map, pairs);
            copy._name = srcGo._name + "(Clone)";
            Func<Object, Object> remap = o => !ReferenceEquals(o, null) && map.TryGetValue(o, out var m) ? m : o;
            foreach (var (src, dst) in pairs)
            {
                dst.CopyEngineState(src, remap);
                if (dst is MonoBehaviour) CopyFields(src, dst, SerializedFields(src.GetType()), map, 0);
            }

            var t = copy._transform;
            var st = srcGo._transform;
            if (parent == null || worldPositionStays)
            {
                // At the root, or kept in world space: the original's world pose.
                t._localPosition = st.position;
                t.localRotation = st.rotation;
                if (parent != null) t._localScale = st.lossyScale;
            }
            if (parent != null) t.Link(parent, worldPositionStays);
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            World.RefreshTree(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src._name, src._transform is RectTransform);
            dst._activeSelf = src._activeSelf;
            dst.tag = src.tag;
            map[src] = dst;
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                World.Attach(dst, d);
                map[c] = d;
                pairs.Add((c, d));
            }
            map[src._transform] = dst._transform;
            pairs.Add((src._transform, dst._transform));
            foreach (var child in src._transform._children)
            {
                var cd = CopyTree(child._go, map, pairs);
                cd._transform._parent = dst._transform;
                dst._transform._children.Add(cd._transform);
            }
            return dst;
        }

        static bool IsEngineType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal) || ns == "TMPro";
        }

        /// <summary>Public or [SerializeField] instance fields, not [NonSerialized], not readonly, declared below the engine types.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    list.Add(f);
                }
            return _fields[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, FieldInfo[] fields, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in fields)
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var value))
                    f.SetValue(dst, value);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && IsEngineType(t)) return true;
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            // The game's own [Serializable] types; not the framework's (Dictionary is [Serializable] too).
            var ns = t.Namespace ?? "";
            if (t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t);
        }

        static bool TryCopy(object v, Type t, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (depth > 10) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                result = v;
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                result = v is Object o && map.TryGetValue(o, out var mapped) ? mapped : v;
                return true;
            }
            if (t.IsValueType && IsEngineType(t))
            {
                result = v;
                return true;
            }
            if (t.IsArray)
            {
                var et = t.GetElementType();
                if (t.GetArrayRank() != 1 || !IsSerializable(et)) return false;
                // A null array field stays null in the copy here, whereas Unity's serializer
                // stores a null array as empty, so there the copy gets an empty array.
                if (v == null) return true;
                var a = (Array)v;
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopy(a.GetValue(i), et, map, depth + 1, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                if (!IsSerializable(et)) return false;
                // A null list also stays null here, where Unity would give the copy an empty list.
                if (v == null) return true;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                    nl.Add(TryCopy(item, et, map, depth + 1, out var e) ? e : (et.IsValueType ? Activator.CreateInstance(et) : null));
                result = nl;
                return true;
            }
            if (IsSerializable(t))
            {
                // A null field of one of the game's [Serializable] classes stays null here,
                // whereas Unity's serializer keeps no null for such fields and gives the copy a
                // new instance with default values.
                if (v == null) return true;
                object copy = t.IsValueType ? v : CreatePlain(t);
                CopyFields(v, copy, SerializedFields(t), map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static object CreatePlain(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
