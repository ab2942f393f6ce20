// Stand-in for Unity's static services: Application, PlayerPrefs, Debug, Random, Screen, Input, SystemInfo and their enums (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine;

public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
    Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
    Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
    Ukrainian, Vietnamese, Unknown
}

public static class Application
{
    public static string loadedLevelName { get; internal set; } = "";
    public static string persistentDataPath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// Always reports WindowsEditor, whereas Unity reports the platform that is actually running.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;

    // The machine's culture; the invariant culture counts as English.
    public static SystemLanguage systemLanguage
    {
        get
        {
            CultureInfo c = CultureInfo.CurrentUICulture;
            if (c.TwoLetterISOLanguageName == "iv") return SystemLanguage.English;
            string word = new CultureInfo(c.TwoLetterISOLanguageName).EnglishName.Split(' ', '(')[0];
            return Enum.TryParse(word, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }
    }

    public static void LoadLevel(string name) => Engine.LoadLevel(name, null);
    public static AsyncOperation LoadLevelAsync(string name)
    {
        AsyncOperation op = new AsyncOperation();
        Engine.LoadLevel(name, op);
        return op;
    }

    /// <summary>
    /// Only logs the address, whereas Unity opens it in the default browser.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("[url] " + url);
    public static void Quit() => Debug.Log("[app] quit");

    internal static void Reset(string dataFolder)
    {
        persistentDataPath = dataFolder;
        loadedLevelName = "";
    }
}

// Kept in memory; written to <data folder>/PlayerPrefs.json on Save and on Engine.Quit.
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> prefs = new();
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

    internal static void Load()
    {
        prefs.Clear();
        if (!File.Exists(FilePath)) return;
        foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
            prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
    }

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        JObject o = new JObject();
        foreach (var p in prefs)
            o[p.Key] = JToken.FromObject(p.Value);
        File.WriteAllText(FilePath, o.ToString());
    }

    public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static void SetString(string key, string value) => prefs[key] = value ?? "";
    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteKey(string key) => prefs.Remove(key);
    public static void DeleteAll() => prefs.Clear();
}

// Lines go to a buffer that Engine.Screen() prints (and clears).
public static class Debug
{
    public static void Log(object message) => Engine.Log(Text(message));
    public static void LogWarning(object message) => Engine.Log("[warning] " + Text(message));
    public static void LogError(object message) => Engine.Log("[error] " + Text(message));
    static string Text(object message) => message == null ? "Null" : message.ToString();
}

public static class Random
{
    /// <summary>
    /// Seeded with 0, so draws repeat from run to run until Init is called; Unity seeds its
    /// generator randomly at startup.
    /// </summary>
    static System.Random rng = new System.Random(0);
    internal static void Init(int seed) => rng = new System.Random(seed);

    // The upper bound is exclusive for ints, as in Unity.
    public static int Range(int min, int max) => min < max ? min + rng.Next(max - min) : min;
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    public static float value => (float)rng.NextDouble();

    public static Vector3 onUnitSphere
    {
        get
        {
            while (true)
            {
                Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                float m = v.sqrMagnitude;
                if (m > 1e-4f && m <= 1f) return v / (float)Math.Sqrt(m);
            }
        }
    }
}

public static class Screen
{
    /// <summary>
    /// Fixed at 1280 by 720 and 96 dpi, whereas Unity reports the real screen or window.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
    public static float dpi => 96f;
}

public enum KeyCode
{
    Escape = 27, Mouse0 = 323
}

// Keys are pressed by the host (Engine.PressKey) for one frame; there is no pointer, so the mouse stays at the origin.
public static class Input
{
    public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
    /// <summary>
    /// Reads the same set as GetKey, while Unity's GetKeyDown is true only in the frame the key
    /// goes down.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    public static Vector3 mousePosition => Vector3.zero;
}

public static class SystemInfo
{
    // Stable for a data folder: a hash of its full path.
    public static string deviceUniqueIdentifier
    {
        get
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
    public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
    public static int processorCount => Environment.ProcessorCount;
    /// <summary>
    /// A fixed device name and zero graphics memory, whereas Unity reports the actual graphics
    /// card.
    /// </summary>
    public static string graphicsDeviceName => "Null Device";
    public static int graphicsMemorySize => 0;
    public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
}
