// Stand-in for Unity's player loop, scene registry and Time, plus the host API (Engine) that the Player and the tests drive (headless, for running the game's scripts here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine;

/// <summary>
/// Simulates Unity's player loop with a fixed 1/30 s frame. The host calls Boot to reset all static
/// state and load the first scene, then drives time through Frame or Step and input through Click,
/// PressGui, Type and PressKey, and reads the result as text through Screen. Every object, script,
/// coroutine, pending Invoke and queued destroy lives in the Engine's static lists. Each frame
/// walks those lists in a set order. Message methods are found by reflection and cached per type,
/// name and argument count.
/// </summary>
public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; } = Engine.FrameTime;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float realtimeSinceStartup { get; internal set; }
    public static int frameCount { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    internal static float fixedTime;
}

public static class Engine
{
    public const float FrameTime = 1f / 30f;

    static readonly List<GameObject> objects = new();
    static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Coroutine> coroutines = new();
    static readonly List<InvokeEntry> invokes = new();
    static readonly List<KeyValuePair<Object, float>> destroyQueue = new();
    static readonly List<AsyncOperation> loads = new();
    static readonly List<Action> posted = new();
    static readonly List<string> log = new();
    static readonly Dictionary<(System.Type, string, int), MethodInfo> methods = new();
    static Dictionary<string, System.Type> componentTypes;
    static long lastSerial, frames;
    static double clock;
    static bool inFrame;
    static AsyncOperation pending;

    internal static List<string> gui = new(), lastGui = new();
    internal static string guiPress;
    internal static bool guiPressed;
    internal static readonly HashSet<KeyCode> keys = new();

    class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public bool cancelled; }

    // Resets every piece of engine state, so one process may boot several times.
    public static void Boot(string firstScene, string dataFolder, int seed)
    {
        foreach (GameObject g in objects)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
        }
        objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
        loads.Clear(); log.Clear(); gui.Clear(); lastGui.Clear(); keys.Clear();
        lock (posted) posted.Clear();
        guiPress = null; pending = null; inFrame = false;
        clock = 0; frames = 0;
        Time.time = Time.realtimeSinceStartup = Time.fixedTime = 0f;
        Time.frameCount = 0;
        Time.deltaTime = FrameTime; Time.fixedDeltaTime = 0.02f; Time.timeScale = 1f;
        Random.Init(seed);
        GUI.Reset();
        Directory.CreateDirectory(dataFolder);
        Application.Reset(Path.GetFullPath(dataFolder));
        PlayerPrefs.Load();
        Resources.Reset();
        Application.LoadLevel(firstScene);
        Frame();
    }

    public static void Frame()
    {
        if (inFrame) return;
        inFrame = true;
        try { RunFrame(); }
        finally
        {
            keys.Clear();
            inFrame = false;
        }
    }

    // Post queue, Start, coroutines and Invoke, Update, LateUpdate, FixedUpdate steps, OnGUI, end-of-frame coroutines,
    // destroys, then a scene load asked for during the frame.
    static void RunFrame()
    {
        Time.frameCount++;
        // Every frame advances exactly 1/30 s of game time, scaled by timeScale, whatever the wall
        // clock does; Unity measures the real frame time instead.
        Time.deltaTime = FrameTime * Time.timeScale;
        Time.time = (float)(clock += Time.deltaTime);
        // Unity reads a real clock here; this counts frames, so 30 frames always give exactly 1
        // second.
        Time.realtimeSinceStartup = ++frames * FrameTime;

        Action[] actions;
        lock (posted) { actions = posted.ToArray(); posted.Clear(); }
        foreach (Action a in actions) Guard(a);

        foreach (AsyncOperation op in loads.ToArray())
        {
            // Unlike a real load, every async load takes four frames: progress reads 0.3, 0.6,
            // 0.9, 0.9, then the scene loads at the end of that fourth frame and progress becomes
            // 1.
            op.progress = Math.Min(0.9f, ++op.frames * 0.3f);
            if (op.frames < 4) continue;
            loads.Remove(op);
            pending = op;
        }

        RunStarts();
        // Unity resumes yield null and WaitForSeconds coroutines after all Update calls; here they
        // resume before Update.
        RunCoroutines(false);
        RunInvokes();
        RunStarts();
        Broadcast("Update");
        RunStarts();
        Broadcast("LateUpdate");
        // Unity runs FixedUpdate steps before Update, but here they run after LateUpdate. With
        // 0.02 s steps and 1/30 s frames, a frame gets one or two steps, five every three frames.
        // For example, frame 1 at 0.033 s runs one step and frame 2 at 0.067 s runs two.
        for (; Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f; Time.fixedTime += Time.fixedDeltaTime)
        {
            Time.deltaTime = Time.fixedDeltaTime;
            Broadcast("FixedUpdate");
        }
        Time.deltaTime = FrameTime * Time.timeScale;

        gui.Clear();
        // Unity calls OnGUI several times per frame, for layout and repaint among other events;
        // here it runs once, and what it draws is kept as the last frame's GUI for Screen.
        Broadcast("OnGUI");
        lastGui = new List<string>(gui);
        guiPress = null;

        RunCoroutines(true);

        foreach (var d in destroyQueue.ToArray())
            if (d.Value <= Time.time + 1e-4f && destroyQueue.Remove(d))
                DestroyNow(d.Key);

        if (pending != null)
        {
            AsyncOperation op = pending;
            pending = null;
            LoadLevelNow(op.level);
            op.progress = 1f;
            op.isDone = true;
        }
    }

    public static void Step(float seconds)
    {
        for (int i = (int)Math.Ceiling(seconds / FrameTime - 1e-3); i > 0; i--) Frame();
    }

    // An active, interactable Button whose object name (or "Parent/Child" path suffix) matches, newest first: onClick, then a frame.
    public static bool Click(string nameOrPath)
    {
        UI.Button button = Newest<UI.Button>(nameOrPath, b => b.enabled && b.interactable);
        if (button == null) return false;
        Guard(() => button.onClick.Invoke());
        Frame();
        return true;
    }

    // The next GUI.Button/GUILayout.Button with that text returns true; runs a frame and tells whether one did.
    public static bool PressGui(string label)
    {
        guiPress = label;
        guiPressed = false;
        Frame();
        return guiPressed;
    }

    public static bool Type(string nameOrPath, string text)
    {
        UI.InputField field = Newest<UI.InputField>(nameOrPath, f => f.enabled && f.interactable);
        if (field != null) field.text = text;
        return field != null;
    }

    // Input.GetKey/GetKeyDown see the key during one frame, which this runs.
    public static void PressKey(string keyCodeName)
    {
        if (Enum.TryParse(keyCodeName, true, out KeyCode key)) keys.Add(key);
        else Debug.LogError("PressKey: unknown key " + keyCodeName);
        Frame();
    }

    // The scene name, every active Text/GUIText as "Name: text" and Button as "[button] Name" in tree order,
    // the OnGUI labels and buttons of the last frame, then the log lines since the last call.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder("=== " + Application.loadedLevelName + " ===\n");
        foreach (GameObject g in objects.ToArray())
            if (g.transform.m_Parent == null) Print(g, sb);
        foreach (string line in lastGui.Concat(log)) sb.Append(line).Append('\n');
        log.Clear();
        return sb.ToString();
    }

    static void Print(GameObject g, StringBuilder sb)
    {
        if (!g.activeSelf || g.destroyed) return;
        foreach (Component c in g.components)
        {
            string line = c.destroyed ? null
                : c is UI.Text t && t.enabled && !string.IsNullOrWhiteSpace(t.text) ? g.name + ": " + OneLine(t.text)
                : c is GUIText gt && gt.enabled && !string.IsNullOrWhiteSpace(gt.text) ? g.name + ": " + OneLine(gt.text)
                : c is UI.Button b && b.enabled ? "[button] " + g.name + (b.interactable ? "" : " (disabled)") + Tint(g)
                : c is UI.InputField f && f.enabled ? "[input] " + g.name + ": " + OneLine(f.text)
                : c is UI.Slider sl && sl.enabled ? "[slider] " + g.name + ": " + sl.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                : null;
            if (line != null) sb.Append(line).Append('\n');
        }
        foreach (Transform child in g.transform.children.ToArray()) Print(child.go, sb);
    }

    // A button drawn with a material (e.g. greyed) shows that material's name.
    static string Tint(GameObject g)
    {
        Material m = g.GetComponentsInChildren<UI.Image>().Select(i => i.material).FirstOrDefault(x => x != null);
        return m == null ? "" : " (" + m.name + ")";
    }

    internal static string OneLine(string s) => Regex.Replace(s.Trim(), @"\s*\r?\n\s*", " / ");

    public static void Post(Action action) { lock (posted) posted.Add(action); }

    // Sends OnApplicationQuit to every live script and saves PlayerPrefs.
    public static void Quit()
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.go.live) Send(mb, "OnApplicationQuit");
        PlayerPrefs.Save();
    }

    // Sends OnApplicationPause(paused) to every live script, as when the app goes to or comes back from the background.
    public static void Pause(bool paused)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.go.live) Send(mb, "OnApplicationPause", paused);
    }

    internal static void Register(GameObject g)
    {
        g.serial = ++lastSerial;
        objects.Add(g);
    }

    internal static List<GameObject> LiveObjects() => objects.FindAll(g => !g.destroyed);

    static IEnumerable<GameObject> Subtree(GameObject g) =>
        new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Subtree(c.go)));

    internal static List<Object> FindObjects(System.Type type)
    {
        List<Object> found = new();
        foreach (GameObject g in objects.Where(g => !g.destroyed && g.activeInHierarchy))
            found.AddRange(new Object[] { g }.Concat(g.components.Where(c => !c.destroyed)).Where(type.IsInstanceOfType));
        return found;
    }

    static string PathOf(GameObject g) => g.transform.m_Parent == null ? g.name : PathOf(g.transform.m_Parent.go) + "/" + g.name;

    static bool Matches(GameObject g, string nameOrPath)
    {
        if (!nameOrPath.Contains('/')) return g.name == nameOrPath;
        string path = PathOf(g);
        return nameOrPath.StartsWith("/") ? path == nameOrPath.Substring(1) : path == nameOrPath || path.EndsWith("/" + nameOrPath);
    }

    internal static GameObject FindGameObject(string nameOrPath) =>
        objects.Where(r => r.transform.m_Parent == null && !r.destroyed).ToArray().SelectMany(Subtree)
            .FirstOrDefault(g => g.activeInHierarchy && Matches(g, nameOrPath));

    static T Newest<T>(string nameOrPath, Func<T, bool> usable) where T : Component =>
        objects.Where(g => !g.destroyed && g.activeInHierarchy && Matches(g, nameOrPath)).OrderByDescending(g => g.serial)
            .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && usable(c));

    internal static object CreateInstance(System.Type t)
    {
        try { return Activator.CreateInstance(t, true); }
        catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
    }

    // A component class by name or full name; on a clash the game's (global, FENLEDEX) class wins over the engine's.
    internal static System.Type FindComponentType(string name)
    {
        if (componentTypes == null)
        {
            componentTypes = new Dictionary<string, System.Type>();
            string[] order = { "UnityEngine", "UnityEngine.UI", "Assets.FENLEDEX", "FENLEDEX", "" };
            var all = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                .OrderBy(t => Array.IndexOf(order, t.Namespace ?? ""));
            foreach (System.Type t in all)
                componentTypes[t.FullName] = componentTypes[t.Name] = t;
        }
        return componentTypes.TryGetValue(name, out System.Type found) ? found : null;
    }

    // Unity finds messages and Invoke targets by name, private ones included.
    internal static MethodInfo FindMethod(System.Type type, string name, int paramCount)
    {
        if (methods.TryGetValue((type, name, paramCount), out MethodInfo m)) return m;
        for (System.Type k = type; m == null && k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
            m = k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.IsGenericMethodDefinition);
        return methods[(type, name, paramCount)] = m;
    }

    // Like Unity, an exception in a script is logged and the frame goes on.
    internal static object Call(object target, MethodInfo m, params object[] args)
    {
        object result = null;
        Guard(() => result = m.Invoke(target, args));
        return result;
    }

    static void Guard(Action a)
    {
        try { a(); }
        catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        catch (Exception e) { LogException(e); }
    }

    internal static void LogException(Exception e) => Log("[error] " + e);
    internal static void Log(string line) => log.Add(line);

    internal static object Send(MonoBehaviour mb, string message, params object[] args)
    {
        MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
        return m == null ? null : Call(mb, m, args);
    }

    static void Broadcast(string message)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.started && mb.onEnabled && !mb.destroyed) Send(mb, message);
    }

    static void RunStarts()
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (!mb.started && mb.onEnabled && !mb.destroyed)
            {
                mb.started = true;
                if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
    }

    internal static void ComponentAdded(Component c)
    {
        if (!(c is MonoBehaviour mb) || c.go.isAsset) return;
        behaviours.Add(mb);
        if (c.go.live) Activate(c.go);
    }

    // Registers a finished clone tree (built as an asset) in the scene and wakes it.
    internal static void Adopt(GameObject root)
    {
        foreach (GameObject g in Subtree(root))
        {
            g.isAsset = false;
            Register(g);
            behaviours.AddRange(g.components.OfType<MonoBehaviour>());
        }
        if (root.live) Activate(root);
    }

    // Awake and OnEnable, in tree order, for every script that has just become live. Safe to repeat.
    static void Activate(GameObject g)
    {
        foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
        {
            if (mb.destroyed) continue;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (!g.live) return;
            if (mb.enabled && !mb.onEnabled && !mb.destroyed)
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
            }
        }
        foreach (Transform child in g.transform.children.ToArray())
            if (child.go.live) Activate(child.go);
    }

    // OnDisable for the scripts of a tree leaving the live scene; their coroutines stop.
    static void Deactivate(GameObject g)
    {
        foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
        {
            if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Send(mb, "OnDisable");
            }
            StopCoroutines(co => ReferenceEquals(co.owner, mb));
        }
        foreach (Transform child in g.transform.children.ToArray())
            if (child.go.activeSelf) Deactivate(child.go);
    }

    internal static void LiveChanged(GameObject g, bool was)
    {
        if (!was && g.live) Activate(g);
        else if (was && !g.live) Deactivate(g);
    }

    internal static void RefreshEnabled(MonoBehaviour mb)
    {
        if (mb.go == null || !mb.go.live || mb.enabled == mb.onEnabled) return;
        mb.onEnabled = mb.enabled;
        Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
    }

    internal static void ScheduleDestroy(Object o, float delay) => destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));

    internal static void DestroyNow(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject g)
        {
            if (g.live) Deactivate(g);
            foreach (MonoBehaviour mb in Subtree(g).SelectMany(n => n.components.OfType<MonoBehaviour>()).ToArray())
                if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            g.transform.m_Parent?.children.Remove(g.transform);
            g.transform.m_Parent = null;
            foreach (GameObject n in Subtree(g))
            {
                n.destroyed = true;
                objects.Remove(n);
                n.components.ForEach(Forget);
            }
        }
        else if (o is Transform)
            Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        else if (o is Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.go?.components.Remove(c);
            Forget(c);
        }
        else
            o.destroyed = true;
    }

    static void Forget(Component c)
    {
        c.destroyed = true;
        if (!(c is MonoBehaviour mb)) return;
        behaviours.Remove(mb);
        StopCoroutines(co => ReferenceEquals(co.owner, mb));
        CancelInvokes(mb, null);
    }

    // A load asked for during a frame happens at its end (after the destroys); from the host, at once.
    internal static void LoadLevel(string name, AsyncOperation op)
    {
        if (op != null) { op.level = name; loads.Add(op); }
        else if (inFrame) pending = new AsyncOperation { level = name };
        else LoadLevelNow(name);
    }

    // Unity replaces the scene: everything but DontDestroyOnLoad objects goes, the new scene wakes, then OnLevelWasLoaded.
    static void LoadLevelNow(string name)
    {
        GameObject scene = Resources.Load<GameObject>("Scenes/" + name);
        if (scene == null)
        {
            Debug.LogError("Level '" + name + "' couldn't be loaded: Resources/Scenes/" + name + ".prefab is missing");
            return;
        }
        foreach (GameObject g in objects.ToArray())
            if (!g.destroyed && g.transform.m_Parent == null && !g.keepOnLoad) DestroyNow(g);
        Application.loadedLevelName = name;
        Cloner.Instantiate(scene, null, null, true);
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (!mb.destroyed && mb.go.live)
            {
                // Unity passes the loaded level's index; this stub passes 0, and calls a
                // parameterless OnLevelWasLoaded instead when one exists.
                if (FindMethod(mb.GetType(), "OnLevelWasLoaded", 0) != null) Send(mb, "OnLevelWasLoaded");
                else Send(mb, "OnLevelWasLoaded", 0);
            }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) return null;
        if (owner.go != null && !owner.go.live)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine co = new Coroutine { owner = owner };
        co.stack.Push(routine);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    // Runs to the next yield; a yielded IEnumerator runs nested, anything else is waited on.
    static void Advance(Coroutine co)
    {
        while (!co.done)
        {
            IEnumerator top = co.stack.Peek();
            bool moved;
            try { moved = top.MoveNext(); }
            catch (Exception e) { LogException(e); co.done = true; return; }
            if (co.done) return;
            if (!moved)
            {
                co.stack.Pop();
                co.done = co.stack.Count == 0;
                continue;
            }
            if (top.Current is IEnumerator nested)
            {
                co.stack.Push(nested);
                continue;
            }
            co.wait = top.Current;
            co.yieldFrame = Time.frameCount;
            if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            return;
        }
    }

    // null and any other object wait one frame.
    static bool Ready(Coroutine co) => Time.frameCount > co.yieldFrame && co.wait switch
    {
        WaitForSeconds _ => Time.time >= co.resumeAt - 1e-4f,
        Coroutine c => c.done,
        AsyncOperation a => a.isDone,
        WWW w => w.isDone,
        _ => true
    };

    static void RunCoroutines(bool endOfFrame)
    {
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done) continue;
            if (co.owner.destroyed) co.done = true;
            else if (endOfFrame ? co.wait is WaitForEndOfFrame : !(co.wait is WaitForEndOfFrame) && Ready(co)) Advance(co);
        }
        coroutines.RemoveAll(c => c.done);
    }

    internal static void StopCoroutines(Predicate<Coroutine> which) => coroutines.FindAll(which).ForEach(c => c.done = true);

    internal static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
        invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay });

    internal static void CancelInvokes(MonoBehaviour owner, string method) =>
        invokes.FindAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method)).ForEach(e => e.cancelled = true);

    static void RunInvokes()
    {
        foreach (InvokeEntry e in invokes.ToArray())
        {
            if (e.cancelled || Time.time < e.at - 1e-4f) continue;
            e.cancelled = true;
            if (e.owner.destroyed) { e.cancelled = true; continue; }
            MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
            if (m != null) Call(e.owner, m);
            else Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
        }
        invokes.RemoveAll(e => e.cancelled);
    }
}
