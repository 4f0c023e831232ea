// Stand-in for UnityEngine (Instantiate): copies a GameObject tree the way Unity's serializer does, serialized fields
// only (public or [SerializeField]), and points references into the original tree at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.Dead)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? ((Component)original).go;
            var pairs = new List<(Component, Component)>();
            var root = CopyTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (a, b) in pairs) CopyFields(a, b, map, 0);
            if (parent is null) root.transform.localPosition = src.transform.position;
            Host.Place(root, parent);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var d = new GameObject(s.name, false) { active = s.active };
            map[s] = d;
            map[s.transform] = d.transform;
            d.transform.localPosition = s.transform.localPosition;
            foreach (var c in s.comps.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in s.transform.children.ToArray())
            {
                if (ch.go.destroyed) continue;
                var dc = CopyTree(ch.go, map, pairs);
                dc.transform._parent = d.transform;
                d.transform.children.Add(dc.transform);
            }
            return d;
        }

        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (!fieldCache.TryGetValue(t, out var fs))
                    fieldCache[t] = fs = t.GetFields(Declared).Where(IsSerialized).ToArray();
                return fs;
            }
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType);

        static bool CanSerialize(Type t)
        {
            // UnityAction fields count as serialized here, so a copy keeps them, and CloneValue
            // rebinds them to the copied targets. Unity's serializer stores no delegate fields, so
            // in its copies they keep their initial value.
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t) || t == typeof(UnityAction)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            // The element type is checked recursively, so a list of lists or an array of arrays
            // passes here, although Unity's serializer skips nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace.StartsWith("System") || t.Namespace.StartsWith("Microsoft"))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in Fields(t)) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy, whereas Unity's serializer fills a null
                // field of a plain [Serializable] class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d:
                    return d.Target != null && map.TryGetValue(d.Target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CloneValue(x, map, depth));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (depth >= 10) return null;
            object n = t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
