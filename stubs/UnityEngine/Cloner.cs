// Stand-in for Unity's Object.Instantiate: clones an object tree with its serialized fields (headless, for running the game's scripts here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

internal static class Cloner
{
    const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, bool keepName = false)
    {
        if (Object.IsNull(original))
            throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        if (original is GameObject || original is Component)
        {
            GameObject src = original as GameObject ?? ((Component)original).go;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneNode(src, map, pairs);
            foreach (var p in pairs)
                CopyFields(p.Key, p.Value, map, 0, false);
            if (!keepName) root.name = src.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Engine.Adopt(root);
            return original is GameObject ? root : (Object)map[original];
        }
        Object copy = (Object)Engine.CreateInstance(original.GetType());
        CopyFields(original, copy, map, 0, false);
        copy.name = original.name + "(Clone)";
        return copy;
    }

    static GameObject CloneNode(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
    {
        GameObject g = new GameObject(src.name, true) { tag = src.tag };
        if (!src.activeSelf) g.SetActive(false);
        if (src.transform is RectTransform) g.ToRect();
        map[src] = g;
        foreach (Component c in src.components)
        {
            if (c.destroyed) continue;
            Component n = c is Transform ? g.transform : (Component)Engine.CreateInstance(c.GetType());
            if (!(c is Transform))
            {
                n.go = g;
                g.components.Add(n);
            }
            map[c] = n;
            pairs.Add(new KeyValuePair<Component, Component>(c, n));
        }
        foreach (Transform child in src.transform.children)
        {
            GameObject cg = CloneNode(child.go, map, pairs);
            cg.transform.m_Parent = g.transform;
            g.transform.children.Add(cg.transform);
        }
        return g;
    }

    // Unity serializes public fields and [SerializeField] private ones; the engine's own types keep all their data.
    internal static bool Serialized(FieldInfo f)
    {
        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
            return false;
        return IsEngineType(f.DeclaringType) || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
    }

    internal static bool IsPlainSerializable(Type t)
    {
        return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }

    internal static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

    static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool allFields)
    {
        for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                // Inside a [Serializable] plain object every instance field is copied, private and
                // readonly ones too, while Unity copies there only the fields it serializes.
                bool copy = allFields
                    ? !f.IsStatic && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                    : Serialized(f);
                if (copy)
                    f.SetValue(dst, Copy(f.GetValue(src), f.GetValue(dst), map, depth));
            }
    }

    // References into the cloned tree are re-pointed; arrays, lists and [Serializable] plain objects are deep-copied.
    static object Copy(object v, object current, Dictionary<object, object> map, int depth)
    {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out object n) ? n : o;
        Type t = v.GetType();
        if (t.IsValueType || v is string) return v;
        // Past eight levels of nesting the clone keeps its own value of the field, while Unity's
        // serializer stops at a depth limit of ten.
        if (depth > 8) return current;
        if (v is Array a)
        {
            Array r = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++)
                r.SetValue(Copy(a.GetValue(i), null, map, depth + 1), i);
            return r;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList list = (IList)Activator.CreateInstance(t);
            foreach (object x in (IList)v)
                list.Add(Copy(x, null, map, depth + 1));
            return list;
        }
        if (IsPlainSerializable(t))
        {
            object n = Engine.CreateInstance(t);
            CopyFields(v, n, map, depth + 1, true);
            return n;
        }
        // Any other class, such as a Dictionary, keeps the clone's own value or, where that is
        // null, shares the original's object, while Unity leaves such fields at the clone's own
        // value.
        return current ?? v;
    }
}
