// Stand-in for the game engine's Instantiate copying (not the engine): deep copy of a hierarchy, components and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> structRefs = new Dictionary<Type, bool>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        // The fields that a copy carries: all of them for the engine's own types, the serialized ones for the program's types.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; !IsBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == engine || type.IsValueType && !f.IsNotSerialized) { list.Add(f); continue; }
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                    if (Serializable(f.FieldType)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any struct passes this test, while Unity serializes a struct of the program's own
            // only when it is marked [Serializable].
            if (t.IsValueType) return true;
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
        static bool HasRefs(Type t)
        {
            if (structRefs.TryGetValue(t, out var r)) return r;
            structRefs[t] = false;
            foreach (var f in Fields(t))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasRefs(f.FieldType))) { r = true; break; }
            return structRefs[t] = r;
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return null;
            if (t.IsValueType)
            {
                if (!HasRefs(t)) return v;
                var box = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, box, map);
                return box;
            }
            if (map.TryGetValue(v, out var seen)) return seen;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && v is IList list && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (var e in list) nl.Add(Copy(e, map));
                return nl;
            }
            if (t.IsGenericType && v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key, map)] = Copy(e.Value, map);
                return nd;
            }
            // The map makes an object of a plain [Serializable] class that is reached twice in one
            // clone map to a single copy. Unity copies such fields by value unless they are marked
            // [SerializeReference], so each field gets its own object there.
            if (t.Assembly == engine && !t.IsAbstract || t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                var n = New(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
        static object New(Type t) => t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new RefEq());
            if (original is GameObject go) return CloneTree(go, parent, worldSpace, pos, rot, map);
            if (original is Component c)
            {
                CloneTree(c.gameObjectRef, parent, worldSpace, pos, rot, map);
                return (Object)map[c];
            }
            var copy = (Object)New(original.GetType());
            if (copy is ScriptableObject so && original.GetType().GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null) Lifecycle.RegisterAsset(so);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot, Dictionary<object, object> map)
        {
            var order = new List<GameObject>();
            var pairs = new List<(Component from, Component to)>();
            var root = Make(src, null, map, order, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;
            }
            var st = src.transformRef; var rt = root.transformRef;
            root.name = src.name + "(Clone)";
            if (parent == null || worldSpace)
            {
                rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale;
            }
            if (parent != null)
            {
                var p = parent;
                Vector3 wp = rt.localPosition; Quaternion wr = rt.localRotation; Vector3 ws = rt.localScale;
                rt.parentRef = p; p.children.Add(rt);
                root.sceneHandle = p.root.gameObjectRef.sceneHandle;
                if (worldSpace) { rt.position = wp; rt.rotation = wr; var ps = p.lossyScale; rt.localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
            }
            else Transform.roots.Add(rt);
            if (rot.HasValue) rt.rotation = rot.Value;
            if (pos.HasValue) rt.position = pos.Value;
            foreach (var g in order)
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && c.gameObjectRef == g) Lifecycle.Added(c);
            return root;
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        static GameObject Make(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> order, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, isStatic = src.isStatic, hideFlags = src.hideFlags };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g; order.Add(g);
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var n = (Component)New(c.GetType());
                n.hideFlags = c.hideFlags;
                map[c] = n; pairs.Add((c, n));
                if (c is Transform ot)
                {
                    var nt = (Transform)n;
                    g.AttachTransform(nt);
                    nt.CopyFrom(ot);
                    if (parent != null) { nt.parentRef = parent; parent.children.Add(nt); }
                }
                else { n.gameObjectRef = g; g.components.Add(n); }
            }
            foreach (var ch in src.transformRef.children.ToArray())
                if (!ch.destroyed) Make(ch.gameObjectRef, g.transformRef, map, order, pairs);
            return g;
        }
    }
}
