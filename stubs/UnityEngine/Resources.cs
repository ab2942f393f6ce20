// Stand-in for Unity's Resources folder and its asset types (TextAsset, Sprite, Texture2D, Material, AudioClip, Font), WWW and AssetBundle (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine;

public static class Resources
{
    static Dictionary<string, List<string>> index;
    static Dictionary<string, Object> cache = new();

    internal static void Reset()
    {
        index = null;
        cache = new Dictionary<string, Object>();
    }

    static string Norm(string path) => path.Replace('\\', '/').Trim('/').ToLowerInvariant();

    // What a file holds, by its extension.
    static Type KindOf(string file) => Path.GetExtension(file).ToLowerInvariant() switch
    {
        ".prefab" => typeof(GameObject),
        ".json" or ".xml" or ".txt" or ".bytes" => typeof(TextAsset),
        ".asset" => typeof(ScriptableObject),
        ".png" or ".jpg" or ".jpeg" or ".psd" or ".tga" => typeof(Texture2D),
        ".wav" or ".mp3" or ".ogg" or ".aif" => typeof(AudioClip),
        ".mat" => typeof(Material),
        ".ttf" or ".otf" => typeof(Font),
        _ => typeof(Object)
    };

    // Every file under <program folder>/Resources, by lower-case path without extension (paths ignore case here).
    static Dictionary<string, List<string>> Index
    {
        get
        {
            if (index != null) return index;
            index = new Dictionary<string, List<string>>();
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(root))
                foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(root, f);
                    string key = Norm(Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)));
                    if (!index.TryGetValue(key, out List<string> list)) index[key] = list = new List<string>();
                    list.Add(f);
                }
            return index;
        }
    }

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path) => Load(path, typeof(Object));

    // A view (.prefab) gives a GameObject asset, a .json/.xml/.txt a TextAsset, an .asset a ScriptableObject of the asked type;
    // art gives a blank placeholder named after the file; null when no file has that path.
    public static Object Load(string path, Type type)
    {
        if (!Index.TryGetValue(Norm(path), out List<string> files)) return null;
        if (typeof(Component).IsAssignableFrom(type))
            return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
        if (type == typeof(Object)) type = KindOf(files[0]);
        string key = type.FullName + "|" + Norm(path);
        if (cache.TryGetValue(key, out Object hit) && !Object.IsNull(hit)) return hit;
        string file = IsArt(type) ? files[0] : files.FirstOrDefault(f => KindOf(f).IsAssignableFrom(type) || type.IsAssignableFrom(KindOf(f)));
        Object o = null;
        if (file == null) return null;
        if (type == typeof(GameObject))
            o = ViewLoader.Load(file, path, view => cache[key] = view);
        else if (type == typeof(TextAsset))
            o = new TextAsset(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file));
        else if (IsArt(type))
            o = Placeholder(type, Path.GetFileNameWithoutExtension(file));
        else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            o = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(File.ReadAllText(file), o);
            o.name = Path.GetFileNameWithoutExtension(file);
        }
        if (o != null) cache[key] = o;
        return o;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
        string prefix = Norm(path).Length == 0 ? "" : Norm(path) + "/";
        Type want = typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture) ? typeof(Texture2D) : typeof(T);
        return Index.Where(e => e.Key.StartsWith(prefix) && e.Value.Any(f => want.IsAssignableFrom(KindOf(f))))
            .Select(e => Load(e.Key, typeof(T)) as T).Where(t => t != null).ToArray();
    }

    internal static bool IsArt(Type t) => t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(Material)
        || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(GUISkin) || t == typeof(AnimationClip);

    // A blank asset of an art type, named after its file.
    internal static Object Placeholder(Type t, string name)
    {
        Object o = t == typeof(Sprite) ? Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))
            : typeof(Texture).IsAssignableFrom(t) ? new Texture2D(64, 64) : (Object)Engine.CreateInstance(t);
        o.name = name;
        return o;
    }
}

public class TextAsset : Object
{
    readonly string m_Text;
    public TextAsset(string text, string name) { m_Text = text; this.name = name; }
    public string text => m_Text;
    public override string ToString() => m_Text;
}

public class Texture : Object
{
    public virtual int width { get; set; }
    public virtual int height { get; set; }
}

public class Texture2D : Texture
{
    Color[] pixels;

    public Texture2D(int width, int height)
    {
        if (width <= 0 || height <= 0) throw new ArgumentException("Texture has out of range width / height");
        this.width = width;
        this.height = height;
        pixels = new Color[Math.Max(0, width * height)];
    }

    /// <summary>
    /// Out-of-range coordinates are always clamped here. For example, GetPixel(70, 0) on a 64-wide
    /// texture reads x = 63. Unity follows the texture's wrap mode, which repeats by default.
    /// </summary>
    public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
    public void SetPixel(int x, int y, Color color)
    {
        if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
    }
    public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
    {
        Color[] block = new Color[blockWidth * blockHeight];
        for (int j = 0; j < blockHeight; j++)
            for (int i = 0; i < blockWidth; i++)
                block[j * blockWidth + i] = GetPixel(x + i, y + j);
        return block;
    }
    /// <summary>
    /// An array of the wrong length is copied only as far as both arrays reach, leaving the rest
    /// unchanged or ignored. Unity rejects an array whose length is not width * height.
    /// </summary>
    public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
    /// <summary>
    /// Does nothing in this stub, whereas Unity uploads the changed pixels to the GPU.
    /// </summary>
    public void Apply() { }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
        new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
}

public class Material : Object
{
    readonly Dictionary<string, Vector2> offsets = new();

    public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
    public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
}

public class AudioClip : Object { }

public class Font : Object { }

public class AnimationClip : Object { }

public sealed class AssetBundle : Object
{
    /// <summary>
    /// Looks the name up in the Resources folder instead of in a bundle, as Unity does, and Unload
    /// ignores its argument.
    /// </summary>
    public Object Load(string name, Type type) => Resources.Load(name, type);
    public void Unload(bool unloadAllLoadedObjects) { }
}

// There is no network here: every download ends on the next frame with the error "no network".
public sealed class WWW : IDisposable
{
    readonly int doneFrame;
    public readonly string url;

    public WWW(string url)
    {
        this.url = url;
        doneFrame = Time.frameCount + 1;
        Debug.Log("[www] " + url + ": no network");
    }

    public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

    public bool isDone => Time.frameCount >= doneFrame;
    public string error => isDone ? "no network" : null;
    public AssetBundle assetBundle => null;
    public void Dispose() { }
}
