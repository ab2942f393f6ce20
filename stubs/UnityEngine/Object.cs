// Stand-in for Unity's UnityEngine.Object, Component, Behaviour, ScriptableObject and the serialization attributes (headless, for running the game's scripts here).
using System;
using System.Linq;

namespace UnityEngine;

public class Object
{
    [NonSerialized] internal bool destroyed;
    [NonSerialized] readonly int instanceId = ++lastId;
    static int lastId;
    string m_Name;

    public virtual string name { get => m_Name ?? ""; set => m_Name = value; }

    // A destroyed object compares equal to null and is false as a bool, as in Unity.
    internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
    public override int GetHashCode() => instanceId;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
    public static void DestroyObject(Object obj) => Destroy(obj, 0f);
    public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go != null) go.transform.root.gameObject.keepOnLoad = true;
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

public class Component : Object
{
    [NonSerialized] internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
    public string tag { get => go?.tag; set => go.tag = value; }

    public Renderer renderer => GetComponent<Renderer>();
    public Light light => GetComponent<Light>();
    public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

    public T GetComponent<T>() where T : Component => go?.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : Component => go?.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => go?.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            if (this is MonoBehaviour mb) Engine.RefreshEnabled(mb);
        }
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.All)]
public sealed class ExecuteInEditMode : Attribute { }

/// <summary>
/// Only the one-type constructor exists here, unlike Unity, which also takes two or three types
/// (m_Type1, m_Type2). GameObject.AddComponent reads only m_Type0.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public readonly Type m_Type0;
    public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
}
