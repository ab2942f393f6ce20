// Stand-in for Unity's GameObject, Transform and RectTransform: the object tree (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    [NonSerialized] internal List<Component> components = new();
    [NonSerialized] internal Transform m_Transform;
    [NonSerialized] internal bool isAsset, keepOnLoad;
    [NonSerialized] internal long serial;
    bool m_Active = true;
    string m_Tag = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, false) { }
    // An asset (a view being built, or a clone before it joins the scene) is outside the scene and gets no lifecycle.
    internal GameObject(string name, bool asset)
    {
        this.name = name;
        isAsset = asset;
        m_Transform = new Transform { go = this };
        components.Add(m_Transform);
        if (!asset) Engine.Register(this);
    }

    public GameObject gameObject => this;
    public Transform transform => m_Transform;
    public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.go.activeInHierarchy);
    internal bool live => !isAsset && !destroyed && activeInHierarchy;

    public Camera camera => GetComponent<Camera>();
    public GUIText guiText => GetComponent<GUIText>();

    public void SetActive(bool value)
    {
        if (m_Active == value) return;
        bool was = live;
        m_Active = value;
        Engine.LiveChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(string className)
    {
        Type t = Engine.FindComponentType(className);
        if (t != null) return AddComponent(t);
        Debug.LogError("AddComponent: no component type named " + className);
        return null;
    }
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform)) return m_Transform;
        if (type == typeof(RectTransform)) return ToRect();
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
        Component c = (Component)Engine.CreateInstance(type);
        c.go = this;
        components.Add(c);
        Engine.ComponentAdded(c);
        return c;
    }

    // Unity swaps the Transform for a RectTransform when a UI component needs one.
    internal RectTransform ToRect()
    {
        if (m_Transform is RectTransform rt) return rt;
        Transform old = m_Transform;
        rt = new RectTransform { go = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent, children = old.children };
        if (rt.m_Parent != null) rt.m_Parent.children[rt.m_Parent.children.IndexOf(old)] = rt;
        rt.children.ForEach(c => c.m_Parent = rt);
        components[0] = m_Transform = rt;
        old.destroyed = true;
        return rt;
    }

    public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
    public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
    {
        List<T> list = new();
        Collect(this, includeInactive, list);
        return list.ToArray();
    }
    static void Collect<T>(GameObject g, bool includeInactive, List<T> list) where T : Component
    {
        if (!includeInactive && !g.activeInHierarchy) return;
        list.AddRange(g.components.Where(c => !c.destroyed).OfType<T>());
        foreach (Transform child in g.m_Transform.children.ToArray())
            Collect(child.go, includeInactive, list);
    }

    public static GameObject Find(string name) => Engine.FindGameObject(name);
    /// <summary>
    /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject FindWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag);
}

public class Transform : Component
{
    [NonSerialized] internal Transform m_Parent;
    [NonSerialized] internal List<Transform> children = new();
    internal Vector3 m_LocalPosition;
    internal Quaternion m_LocalRotation = Quaternion.identity;
    internal Vector3 m_LocalScale = Vector3.one;

    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

    public Vector3 position
    {
        get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, m_LocalPosition);
        set => m_LocalPosition = m_Parent == null ? value : Divide(Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position), m_Parent.lossyScale);
    }
    public Quaternion rotation
    {
        get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
        set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
    static Vector3 Divide(Vector3 a, Vector3 s) => new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public Transform root => m_Parent == null ? this : m_Parent.root;
    /// <summary>
    /// An out-of-range index throws ArgumentOutOfRangeException from the child list here, whereas
    /// Unity throws a UnityException saying the transform child is out of bounds.
    /// </summary>
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, m_Parent)) return;
        for (Transform t = p; t != null; t = t.m_Parent)
            if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        bool was = go.live;
        m_Parent?.children.Remove(this);
        m_Parent = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            m_LocalScale = p == null ? scale : Divide(scale, p.lossyScale);
        }
        Engine.LiveChanged(go, was);
    }

    public void SetAsFirstSibling() => MoveTo(0);
    public void SetAsLastSibling() => MoveTo(int.MaxValue);
    void MoveTo(int index)
    {
        // A root transform keeps its place here, so both SetAsFirstSibling and SetAsLastSibling do
        // nothing on it. In Unity they move it among the scene's root objects.
        if (m_Parent == null) return;
        m_Parent.children.Remove(this);
        m_Parent.children.Insert(Math.Min(index, m_Parent.children.Count), this);
    }

    // A direct child by name, or a "A/B" path of direct children; null when missing.
    public Transform Find(string name)
    {
        Transform t = this;
        foreach (string part in name.Split('/'))
            if ((t = t.children.Find(c => c.go.name == part)) == null) return null;
        return t;
    }
    public Transform FindChild(string name) => Find(name);
}

public class RectTransform : Transform
{
    /// <summary>
    /// Only Horizontal is declared here, while Unity also has Vertical = 1. A cast such as
    /// (RectTransform.Axis)1 still reaches the else branch of SetSizeWithCurrentAnchors and sets
    /// the height.
    /// </summary>
    public enum Axis { Horizontal = 0 }

    internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
    internal Vector2 m_SizeDelta = new Vector2(100f, 100f), m_AnchoredPosition, m_Pivot = new Vector2(0.5f, 0.5f);

    public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
    public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
    public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
    public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

    public Vector2 offsetMin
    {
        get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
        set
        {
            Vector2 d = value - offsetMin;
            m_SizeDelta -= d;
            m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
        }
    }
    public Vector2 offsetMax
    {
        get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
        set
        {
            Vector2 d = value - offsetMax;
            m_SizeDelta += d;
            m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
        }
    }

    // The parent's size: its rect, or the screen for a root canvas.
    Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
    Vector2 Size => Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;

    public Rect rect
    {
        get
        {
            Vector2 s = Size;
            return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
        }
    }

    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
        Vector2 anchored = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin);
        if (axis == Axis.Horizontal) m_SizeDelta.x = size - anchored.x;
        else m_SizeDelta.y = size - anchored.y;
    }
}
