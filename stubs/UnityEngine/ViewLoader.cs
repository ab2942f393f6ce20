// Stand-in for Unity's prefab and scene files: turns a JSON view (Resources/**/*.prefab) into a GameObject tree asset (headless, for running the game's scripts here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine;

internal static class ViewLoader
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    const int MaxDepth = 4;

    // Builds the tree as an asset (outside the scene, no lifecycle); register() caches it before fields are filled, so a view may refer to itself.
    internal static GameObject Load(string file, string path, Action<GameObject> register)
    {
        string outer = view;
        view = path;
        try { return Build(file, register); }
        finally { view = outer; }
    }

    static string view;
    static void Warn(string message) => Debug.LogWarning("View " + view + ": " + message);

    static GameObject Build(string file, Action<GameObject> register)
    {
        JObject json;
        try { json = JObject.Parse(File.ReadAllText(file)); }
        catch (Exception e) { Warn(e.Message); return null; }
        var fills = new List<KeyValuePair<Component, JObject>>();
        GameObject root = Build(json, null, fills);
        register(root);
        foreach (var f in fills)
            Fill(f.Key, f.Value, root, 0);
        return root;
    }

    static GameObject Build(JObject j, Transform parent, List<KeyValuePair<Component, JObject>> fills)
    {
        GameObject g = new GameObject((string)j["name"] ?? "GameObject", true);
        if (j["tag"] != null) g.tag = (string)j["tag"];
        if (j["active"] != null && !(bool)j["active"]) g.SetActive(false);
        if (parent != null)
        {
            g.transform.m_Parent = parent;
            parent.children.Add(g.transform);
            if (parent is RectTransform) g.ToRect();
        }
        if (j["components"] is JObject comps)
            foreach (JProperty p in comps.Properties())
            {
                Component c;
                if (p.Name == "Transform") c = g.transform;
                else if (p.Name == "RectTransform") c = g.ToRect();
                else
                {
                    Type t = Engine.FindComponentType(p.Name);
                    if (t == null)
                    {
                        Warn("unknown component " + p.Name + " on " + g.name);
                        continue;
                    }
                    c = g.GetComponent(t) ?? g.AddComponent(t);
                }
                fills.Add(new KeyValuePair<Component, JObject>(c, p.Value as JObject ?? new JObject()));
            }
        if (j["children"] is JArray kids)
            foreach (JObject k in kids.OfType<JObject>())
                Build(k, g.transform, fills);
        return g;
    }

    static void Fill(Component c, JObject data, GameObject root, int depth)
    {
        foreach (JProperty p in data.Properties())
            Set(c, p, c, root, depth);
        if (!Cloner.IsEngineType(c.GetType()))
            BindUnset(c, data.Properties().Select(p => p.Name).ToHashSet(), depth);
    }

    // Sets a field (or property) from its JSON value; a bad value is reported and skipped.
    static void Set(object target, JProperty p, Component owner, GameObject root, int depth)
    {
        MemberInfo m = FindMember(target.GetType(), p.Name);
        FieldInfo f = m as FieldInfo;
        PropertyInfo pi = m as PropertyInfo;
        try
        {
            if (m == null) throw new MissingFieldException("no such field");
            object v = Convert(p.Value, f?.FieldType ?? pi.PropertyType, f != null ? f.GetValue(target) : pi.GetValue(target), p.Name, owner, root, depth);
            if (f != null) f.SetValue(target, v);
            else pi.SetValue(target, v);
        }
        catch (Exception e) { Warn(target.GetType().Name + "." + p.Name + " on " + owner.name + ": " + e.Message); }
    }

    static MemberInfo FindMember(Type t, string name)
    {
        for (; t != null && t != typeof(Object); t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null && !f.IsStatic) return f;
            PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite) return p;
        }
        return null;
    }

    static object Convert(JToken tok, Type ft, object current, string name, Component owner, GameObject root, int depth)
    {
        if (typeof(UnityEventBase).IsAssignableFrom(ft))
        {
            UnityEventBase ev = (UnityEventBase)(current ?? Engine.CreateInstance(ft));
            foreach (string s in tok is JArray a ? a.Select(x => (string)x) : new[] { (string)tok })
            {
                PersistentCall call = ParseCall(s, owner, root);
                if (call != null) ev.m_PersistentCalls.Add(call);
            }
            return ev;
        }
        if (tok.Type == JTokenType.Null) return null;
        if (tok.Type == JTokenType.String && ft != typeof(string))
        {
            string s = (string)tok;
            if (s.StartsWith("#")) return Ref(s, ft, root, depth);
            if (s.StartsWith("@")) return Asset(s.Substring(1), ft);
        }
        Type et = ft.IsArray ? ft.GetElementType() : IsList(ft) ? ft.GetGenericArguments()[0] : null;
        if (et != null && (tok.Type == JTokenType.Integer || tok is JArray))
        {
            List<object> items = tok is JArray arr
                ? arr.Select(x => Convert(x, et, null, name, owner, root, depth)).ToList()
                : Enumerable.Range(0, (int)tok).Select(i => Blank(et, owner, name + i, depth)).ToList();
            if (ft.IsArray)
            {
                Array r = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) r.SetValue(items[i], i);
                return r;
            }
            IList list = (IList)Activator.CreateInstance(ft);
            items.ForEach(x => list.Add(x));
            return list;
        }
        if (tok is JArray v && ft.IsValueType && ft.Namespace == "UnityEngine")
        {
            float[] n = v.Select(x => (float)x).Concat(new float[4]).ToArray();
            if (ft == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (ft == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
            if (ft == typeof(Color)) return new Color(n[0], n[1], n[2], v.Count > 3 ? n[3] : 1f);
            if (ft == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
            // Rotation is read as three Euler angles in degrees, whereas Unity's own prefab files
            // store the four quaternion components.
            if (ft == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
        }
        if (tok is JObject o && !ft.IsValueType && !typeof(Object).IsAssignableFrom(ft))
        {
            object inst = current ?? Engine.CreateInstance(ft);
            foreach (JProperty p in o.Properties())
                Set(inst, p, owner, root, depth);
            return inst;
        }
        return tok.ToObject(ft);
    }

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    // "#A/B": that object in this view ("#" alone is the root), or its component of the wanted type.
    static object Ref(string s, Type ft, GameObject root, int depth)
    {
        GameObject g = FindPath(root, s.Substring(1).Trim('/'));
        if (g == null) Warn("no object " + s);
        return g == null ? null : As(g, ft, depth);
    }

    static GameObject FindPath(GameObject root, string path)
    {
        if (path.Length == 0) return root;
        Transform t = root.transform.Find(path);
        if (t != null) return t.go;
        foreach (GameObject g in Descendants(root))
        {
            string rel = g.name;
            for (Transform p = g.transform.m_Parent; p != null && p != root.transform; p = p.m_Parent)
                rel = p.go.name + "/" + rel;
            if (rel == path || rel.EndsWith("/" + path)) return g;
        }
        return null;
    }

    static IEnumerable<GameObject> Descendants(GameObject g)
    {
        var queue = new Queue<Transform>(g.transform.children);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            yield return t.go;
            foreach (Transform c in t.children) queue.Enqueue(c);
        }
    }

    static object As(GameObject g, Type ft, int depth)
    {
        if (ft.IsAssignableFrom(typeof(GameObject))) return g;
        if (ft == typeof(Transform)) return g.transform;
        if (ft == typeof(RectTransform)) return g.ToRect();
        if (!typeof(Component).IsAssignableFrom(ft)) return null;
        Component c = g.GetComponent(ft);
        if (c != null) return c;
        Type concrete = ft == typeof(UI.Graphic) || ft == typeof(UI.MaskableGraphic) ? typeof(UI.Image) : ft == typeof(UI.Selectable) ? typeof(UI.Button) : ft;
        if (concrete.IsAbstract || concrete.IsInterface)
        {
            Warn("cannot make a " + ft.Name + " on " + g.name);
            return null;
        }
        // Adding the wanted component when the object lacks it is this loader's own step; in Unity
        // such a reference simply stays empty.
        c = g.AddComponent(concrete);
        if (!Cloner.IsEngineType(concrete) && depth < MaxDepth)
            BindUnset(c, new HashSet<string>(), depth + 1);
        return c;
    }

    // "@Path": another view (its root, or the root's component of the field's type) or an asset from Resources.
    static object Asset(string path, Type ft)
    {
        if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
        {
            object o = Resources.Load(path, ft);
            if (o == null) Warn("no view " + path + " with a " + ft.Name);
            return o;
        }
        Object a = Resources.Load(path, ft == typeof(Object) ? typeof(Object) : ft);
        // A missing art asset becomes a blank placeholder here, whereas Unity's Resources.Load
        // returns null.
        if (a == null && Resources.IsArt(ft)) a = Resources.Placeholder(ft, Path.GetFileName(path));
        if (a == null) Warn("no asset " + path);
        return a;
    }

    static object Blank(Type et, Component owner, string name, int depth)
    {
        if (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et))
            return BindChild(owner.go, name, et, depth);
        if (Resources.IsArt(et)) return Resources.Placeholder(et, name);
        if (et == typeof(string)) return "";
        if (et.IsValueType || (et.IsClass && !typeof(Object).IsAssignableFrom(et) && !et.IsAbstract)) return Engine.CreateInstance(et);
        return null;
    }

    // Unity fills what the inspector leaves empty: a reference field is bound to the child named like it (made blank if absent),
    // art gets a blank placeholder, strings become "", arrays and lists empty, [Serializable] fields a new instance.
    static void BindUnset(Component c, HashSet<string> given, int depth)
    {
        // Empty strings, empty arrays and lists, and new [Serializable] instances match what
        // Unity's serializer gives unset fields. Binding reference fields to a same-named child,
        // creating that child and making art placeholders are this loader's own steps, since Unity
        // leaves unassigned references null.
        for (Type t = c.GetType(); t != null && !Cloner.IsEngineType(t); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
            {
                if (!Cloner.Serialized(f) || given.Contains(f.Name) || f.IsDefined(typeof(HideInInspector), false)) continue;
                Type ft = f.FieldType;
                object cur = f.GetValue(c);
                if (cur != null && !(cur is Object o && o.destroyed)) continue;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    if (depth < MaxDepth) f.SetValue(c, BindChild(c.go, f.Name, ft, depth));
                }
                else if (Resources.IsArt(ft)) f.SetValue(c, Resources.Placeholder(ft, f.Name));
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (Cloner.IsPlainSerializable(ft))
                    f.SetValue(c, Engine.CreateInstance(ft));
            }
    }

    static object BindChild(GameObject owner, string name, Type ft, int depth)
    {
        GameObject g = Descendants(owner).FirstOrDefault(x => x.name == name)
            ?? Descendants(owner).FirstOrDefault(x => string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase));
        if (g == null)
        {
            g = new GameObject(name, true);
            g.transform.m_Parent = owner.transform;
            owner.transform.children.Add(g.transform);
            if (owner.transform is RectTransform) g.ToRect();
        }
        return As(g, ft, depth);
    }

    // "Component.Method" or "Component.Method:argument"; the component is looked up on the button's object, then its parents, then the view.
    static PersistentCall ParseCall(string s, Component owner, GameObject root)
    {
        string arg = null;
        int colon = s.IndexOf(':');
        if (colon >= 0)
        {
            arg = s.Substring(colon + 1);
            s = s.Substring(0, colon);
        }
        int dot = s.LastIndexOf('.');
        // "#Path.Method:argument": a method of that object itself (e.g. GameObject.SetActive).
        if (s.StartsWith("#"))
            return new PersistentCall { target = FindPath(root, s.Substring(1, dot - 1)), methodName = s.Substring(dot + 1), argument = arg };
        Type t = dot > 0 ? Engine.FindComponentType(s.Substring(0, dot)) : null;
        Component target = null;
        for (Transform tr = owner.transform; t != null && tr != null && target == null; tr = tr.m_Parent)
            target = tr.go.GetComponent(t);
        if (t != null && target == null)
            target = new[] { root }.Concat(Descendants(root)).Select(g => g.GetComponent(t)).FirstOrDefault(x => x != null);
        if (target == null)
        {
            Warn("onClick target not found for " + s + " on " + owner.name);
            return null;
        }
        PersistentCall call = new PersistentCall { target = target, methodName = s.Substring(dot + 1) };
        if (arg != null && arg.StartsWith("#"))
            call.objectArgument = FindPath(root, arg.Substring(1).Trim('/'));
        else
            call.argument = arg;
        return call;
    }
}
