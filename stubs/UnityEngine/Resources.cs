// Stand-in for Unity's Resources folder and its asset types (TextAsset, Sprite, Texture2D, Material, AudioClip, Font), WWW and AssetBundle (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, List<string>> index;
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".json", ".xml", ".txt", ".bytes", ".csv" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".bmp", ".gif" };
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] fontExt = { ".ttf", ".otf", ".fontsettings" };

        internal static void Reset()
        {
            index = null;
            cache = new Dictionary<string, Object>();
        }

        static string Norm(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

        // Every file under <program folder>/Resources, by lower-case path without extension (Unity paths ignore case here).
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

        static string FileWith(List<string> files, string[] exts)
        {
            return files.FirstOrDefault(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (!Index.TryGetValue(Norm(path), out List<string> files)) return null;
            if (typeof(Component).IsAssignableFrom(type))
                return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (type == typeof(Object))
            {
                if (FileWith(files, new[] { ".prefab" }) != null) type = typeof(GameObject);
                else if (FileWith(files, textExt) != null) type = typeof(TextAsset);
                else if (FileWith(files, imageExt) != null) type = typeof(Texture2D);
                else if (FileWith(files, audioExt) != null) type = typeof(AudioClip);
                else if (FileWith(files, new[] { ".mat" }) != null) type = typeof(Material);
                else if (FileWith(files, fontExt) != null) type = typeof(Font);
                else return null;
            }
            string key = type.FullName + "|" + Norm(path);
            if (cache.TryGetValue(key, out Object hit) && !Object.IsNull(hit)) return hit;
            string name = Path.GetFileNameWithoutExtension(files[0]);
            Object o = null;
            if (type == typeof(GameObject))
            {
                string file = FileWith(files, new[] { ".prefab" });
                if (file != null)
                    o = ViewLoader.Load(file, path, view => cache[key] = view);
            }
            else if (type == typeof(TextAsset))
            {
                string file = FileWith(files, textExt);
                if (file != null) o = new TextAsset(File.ReadAllText(file), name);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !IsArt(type))
            {
                string file = FileWith(files, new[] { ".asset" });
                if (file != null)
                {
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    JsonConvert.PopulateObject(File.ReadAllText(file), so);
                    so.name = name;
                    o = so;
                }
            }
            else if (IsArt(type))
                o = Placeholder(type, name);
            if (o != null) cache[key] = o;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = Norm(path);
            prefix = prefix.Length == 0 ? "" : prefix + "/";
            List<T> found = new List<T>();
            foreach (var entry in Index.ToArray())
                if (entry.Key.StartsWith(prefix) && entry.Value.Any(f => Fits(typeof(T), Path.GetExtension(f).ToLowerInvariant())))
                    if (Load(entry.Key, typeof(T)) is T t) found.Add(t);
            return found.ToArray();
        }

        static bool Fits(Type t, string ext)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return ext == ".prefab";
            if (t == typeof(TextAsset)) return textExt.Contains(ext);
            if (t == typeof(AudioClip)) return audioExt.Contains(ext);
            if (typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite)) return imageExt.Contains(ext);
            if (t == typeof(Material)) return ext == ".mat";
            if (t == typeof(Font)) return fontExt.Contains(ext);
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ext == ".asset";
            return true;
        }

        internal static bool IsArt(Type t)
        {
            return t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(AudioClip)
                || t == typeof(Font) || t == typeof(GUISkin) || t == typeof(AnimationClip);
        }

        // A blank asset of an art type, named after its file.
        internal static Object Placeholder(Type t, string name)
        {
            if (t == typeof(Texture)) t = typeof(Texture2D);
            Object o = t == typeof(Texture2D) ? new Texture2D(64, 64) : t == typeof(Sprite)
                ? Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))
                : (Object)Engine.CreateInstance(t);
            o.name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text, string name) { m_Text = text; this.name = name; }
        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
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
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public Color GetPixel(int x, int y)
        {
            return pixels.Length == 0 ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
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
        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Texture mainTexture { get; set; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName)
        {
            return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public class Font : Object { }

    public class AnimationClip : Object { }

    public sealed class AssetBundle : Object
    {
        public Object Load(string name, Type type) { return Resources.Load(name, type); }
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

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return Time.frameCount >= doneFrame; } }
        public string error { get { return isDone ? "no network" : null; } }
        public AssetBundle assetBundle { get { return null; } }
        public void Dispose() { }
    }
}
