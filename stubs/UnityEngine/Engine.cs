// Stand-in for Unity's player loop and scene registry, plus the host API (Engine) that the Player and the tests drive (headless, for running the game's scripts here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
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

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<string> log = new List<string>();
        static readonly Dictionary<(System.Type, string, int), MethodInfo> methods = new Dictionary<(System.Type, string, int), MethodInfo>();
        static Dictionary<string, System.Type> componentTypes;
        static long lastSerial, frames;
        static double clock;
        static bool inFrame;
        static string pendingLevel;
        static AsyncOperation pendingLoad;

        internal static List<string> gui = new List<string>(), lastGui = new List<string>();
        internal static string guiPress;
        internal static bool guiPressed;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; public bool cancelled; }

        // ---------------- host API ----------------

        public static void Boot(string firstScene, string dataFolder, int seed)
        {
            foreach (GameObject g in objects)
                foreach (GameObject n in Subtree(g))
                {
                    n.destroyed = true;
                    n.components.ForEach(c => c.destroyed = true);
                }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            loads.Clear(); log.Clear(); gui.Clear(); lastGui.Clear(); keys.Clear();
            lock (posted) posted.Clear();
            guiPress = null; pendingLevel = null; pendingLoad = null; inFrame = false;
            clock = 0; frames = 0;
            Time.time = 0f; Time.realtimeSinceStartup = 0f; Time.fixedTime = 0f; Time.frameCount = 0;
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
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            clock += Time.deltaTime;
            frames++;
            Time.time = (float)clock;
            Time.realtimeSinceStartup = frames * (float)FrameTime;

            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (Action a in actions)
                Guard(a);

            foreach (AsyncOperation op in loads.ToArray())
            {
                op.frames++;
                op.progress = Math.Min(0.9f, op.frames * 0.3f);
                if (op.frames >= 4)
                {
                    loads.Remove(op);
                    pendingLevel = op.level;
                    pendingLoad = op;
                }
            }

            RunStarts();
            RunCoroutines(false);
            RunInvokes();
            RunStarts();
            Broadcast("Update");
            RunStarts();
            Broadcast("LateUpdate");
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = FrameTime * Time.timeScale;

            gui.Clear();
            Broadcast("OnGUI");
            lastGui = new List<string>(gui);
            guiPress = null;

            RunCoroutines(true);

            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time + 1e-4f)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }

            if (pendingLevel != null)
            {
                string level = pendingLevel;
                AsyncOperation op = pendingLoad;
                pendingLevel = null;
                pendingLoad = null;
                LoadLevelNow(level);
                if (op != null) { op.progress = 1f; op.isDone = true; }
            }
            keys.Clear();
            inFrame = false;
        }

        public static void Step(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < n; i++)
                Frame();
        }

        public static bool Click(string nameOrPath)
        {
            UI.Button button = Newest<UI.Button>(nameOrPath, b => b.enabled && b.interactable);
            if (button == null) return false;
            Guard(() => button.onClick.Invoke());
            Frame();
            return true;
        }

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
            if (field == null) return false;
            field.text = text;
            return true;
        }

        public static void PressKey(string keyCodeName)
        {
            if (!Enum.TryParse(keyCodeName, true, out KeyCode key))
            {
                Debug.LogError("PressKey: unknown key " + keyCodeName);
                return;
            }
            keys.Add(key);
            Frame();
        }

        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("=== ").Append(Application.loadedLevelName).Append(" ===\n");
            foreach (GameObject g in objects.ToArray())
                if (g.transform.m_Parent == null)
                    Print(g, sb);
            foreach (string line in lastGui)
                sb.Append(line).Append('\n');
            foreach (string line in log)
                sb.Append(line).Append('\n');
            log.Clear();
            return sb.ToString();
        }

        static void Print(GameObject g, StringBuilder sb)
        {
            if (!g.activeSelf || g.destroyed) return;
            foreach (Component c in g.components)
            {
                if (c.destroyed) continue;
                if (c is UI.Text t && t.enabled && !string.IsNullOrWhiteSpace(t.text))
                    sb.Append(g.name).Append(": ").Append(OneLine(t.text)).Append('\n');
                else if (c is GUIText gt && gt.enabled && !string.IsNullOrWhiteSpace(gt.text))
                    sb.Append(g.name).Append(": ").Append(OneLine(gt.text)).Append('\n');
                else if (c is UI.Button b && b.enabled)
                    sb.Append("[button] ").Append(g.name).Append(b.interactable ? "" : " (disabled)").Append('\n');
                else if (c is UI.InputField f && f.enabled)
                    sb.Append("[input] ").Append(g.name).Append(": ").Append(OneLine(f.text)).Append('\n');
            }
            foreach (Transform child in g.transform.children.ToArray())
                Print(child.go, sb);
        }

        static string OneLine(string s) { return Regex.Replace(s.Trim(), @"\s*\r?\n\s*", " / "); }

        public static void Post(Action action) { lock (posted) posted.Add(action); }

        // Sends OnApplicationQuit to every live script and saves PlayerPrefs.
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.go.live) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Sends OnApplicationPause(paused) to every live script, as when the app goes to or leaves the background.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.go.live) Send(mb, "OnApplicationPause", paused);
        }

        // ---------------- scene registry ----------------

        internal static void Register(GameObject g)
        {
            g.serial = ++lastSerial;
            objects.Add(g);
        }

        internal static List<GameObject> LiveObjects() { return objects.FindAll(g => !g.destroyed); }

        static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToArray())
                foreach (GameObject n in Subtree(c.go))
                    yield return n;
        }

        internal static List<Object> FindObjects(System.Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        static string PathOf(GameObject g)
        {
            return g.transform.m_Parent == null ? g.name : PathOf(g.transform.m_Parent.go) + "/" + g.name;
        }

        internal static bool Matches(GameObject g, string nameOrPath)
        {
            if (!nameOrPath.Contains("/")) return g.name == nameOrPath;
            string path = PathOf(g);
            return nameOrPath.StartsWith("/") ? path == nameOrPath.Substring(1) : path == nameOrPath || path.EndsWith("/" + nameOrPath);
        }

        internal static GameObject FindGameObject(string nameOrPath)
        {
            foreach (GameObject root in objects.ToArray())
                if (root.transform.m_Parent == null && !root.destroyed)
                    foreach (GameObject g in Subtree(root))
                        if (g.activeInHierarchy && Matches(g, nameOrPath)) return g;
            return null;
        }

        static T Newest<T>(string nameOrPath, Func<T, bool> usable) where T : Component
        {
            T best = null;
            foreach (GameObject g in objects)
                if (!g.destroyed && g.activeInHierarchy && Matches(g, nameOrPath) && g.GetComponent<T>() is T c && usable(c) && (best == null || g.serial > best.go.serial))
                    best = c;
            return best;
        }

        // ---------------- lifecycle ----------------

        internal static object CreateInstance(System.Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static System.Type FindComponentType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, System.Type>();
                string[] order = { "UnityEngine", "UnityEngine.UI", "Assets.FENLEDEX", "FENLEDEX", "" };
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    .OrderBy(t => Array.IndexOf(order, t.Namespace ?? ""));
                foreach (System.Type t in all)
                {
                    componentTypes[t.FullName] = t;
                    componentTypes[t.Name] = t;
                }
            }
            componentTypes.TryGetValue(name, out System.Type found);
            return found;
        }

        internal static MethodInfo FindMethod(System.Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (System.Type k = type; m == null && k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
                m = k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.IsGenericMethodDefinition);
            methods[key] = m;
            return m;
        }

        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Log("[error] " + e); }
        internal static void Log(string line) { log.Add(line); }

        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            return m == null ? null : Call(mb, m, args);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.onEnabled && !mb.destroyed)
                    Send(mb, message);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.onEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine, "Start");
                }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.go.isAsset) return;
            behaviours.Add(mb);
            Activate(c.go);
        }

        // Registers a finished clone tree (built as an asset) in the scene and wakes it.
        internal static void Adopt(GameObject root)
        {
            foreach (GameObject g in Subtree(root))
            {
                g.isAsset = false;
                Register(g);
                foreach (Component c in g.components)
                    if (c is MonoBehaviour mb) behaviours.Add(mb);
            }
            if (root.live) Activate(root);
        }

        // Awake and OnEnable, in tree order, for every script that has just become live. Safe to repeat.
        static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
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

        static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb)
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
            bool now = g.live;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (mb.go == null || !mb.go.live) return;
            if (mb.enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnabled)
            {
                mb.onEnabled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.live) Deactivate(g);
                foreach (GameObject n in Subtree(g))
                    foreach (Component c in n.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                g.transform.m_Parent?.children.Remove(g.transform);
                g.transform.m_Parent = null;
                foreach (GameObject n in Subtree(g))
                {
                    n.destroyed = true;
                    objects.Remove(n);
                    foreach (Component c in n.components)
                        Forget(c);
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

        // ---------------- scenes ----------------

        internal static void LoadLevel(string name, AsyncOperation op)
        {
            if (op != null) { op.level = name; loads.Add(op); }
            else if (inFrame) pendingLevel = name;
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
                if (!g.destroyed && g.transform.m_Parent == null && !g.keepOnLoad)
                    DestroyNow(g);
            Application.loadedLevelName = name;
            Cloner.Instantiate(scene, null, null, true);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.live)
                {
                    if (FindMethod(mb.GetType(), "OnLevelWasLoaded", 0) != null) Send(mb, "OnLevelWasLoaded");
                    else Send(mb, "OnLevelWasLoaded", 0);
                }
        }

        // ---------------- coroutines and Invoke ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (owner.go != null && !owner.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, method = method, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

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
                    if (co.stack.Count == 0) co.done = true;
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

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (endOfFrame ? co.wait is WaitForEndOfFrame : !(co.wait is WaitForEndOfFrame) && Ready(co))
                    Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines)
                if (which(co)) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(e => !e.cancelled && ReferenceEquals(e.owner, owner) && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || Time.time < e.at - 1e-4f) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0f) e.at += e.repeat;
                else e.cancelled = true;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m != null) Call(e.owner, m);
                else Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}
