// Stand-in for Unity's built-in components (Renderer, MeshRenderer, LineRenderer, Light, ParticleSystem, Camera, Animator, Animation, AudioSource, GUIText, Canvas, CanvasRenderer) and lightmap settings, as plain holders (headless, for running the game's scripts here).
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Holds component settings and records calls so scripts run with nothing drawn, animated or heard.
/// </summary>
public enum TextAnchor { UpperLeft = 0, UpperRight = 2, MiddleCenter = 4, LowerCenter = 7 }
public enum TextAlignment { Center = 1 }
public enum ScaleMode { ScaleAndCrop = 1 }

public class Renderer : Component
{
    public bool enabled = true;
    [SerializeField] Material m_Material;

    public Material material
    {
        // Unity's getter returns a per-renderer copy of the shared material; this returns the
        // stored one, making a Default-Material only when unset.
        get { return m_Material ?? (m_Material = new Material { name = "Default-Material" }); }
        set { m_Material = value; }
    }
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer
{
    public List<Vector3> positions = new();

    public void SetVertexCount(int count)
    {
        while (positions.Count < count) positions.Add(Vector3.zero);
        if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
    }
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
}

public class Light : Behaviour
{
    public float intensity = 1f;
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public int particleCount { get; private set; }

    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    public void Clear() => particleCount = 0;
    /// <summary>
    /// Only counts; particles never simulate or expire, unlike Unity.
    /// </summary>
    public void Emit(int count) => particleCount += count;
}

public class Camera : Behaviour
{
    // The first active, enabled camera tagged MainCamera; otherwise any active, enabled camera.
    public static Camera main
    {
        get
        {
            Camera any = null;
            foreach (Camera c in FindObjectsOfType<Camera>())
                if (c.enabled)
                {
                    if (c.tag == "MainCamera") return c;
                    any = any ?? c;
                }
            // Unity gives null here instead of falling back.
            return any;
        }
    }
}

public class Animator : Behaviour
{
    public List<string> calls = new();

    public void SetTrigger(string name) => calls.Add("trigger " + name);
    public void Play(string stateName) => calls.Add("play " + stateName);
}

public class Animation : Behaviour { }

// No sound output here: every play is written to the console as "[sound] <clip>".
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    public int priority = 128;
    public bool isPlaying { get; private set; }

    public void Play()
    {
        if (clip == null) return;
        isPlaying = true;
        Debug.Log("[sound] " + clip.name + (loop ? " (loop)" : ""));
    }
    public void Play(ulong delay) => Play();
    public void Stop()
    {
        if (isPlaying && clip != null) Debug.Log("[sound] " + clip.name + " stopped");
        isPlaying = false;
    }
    public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
    public void PlayOneShot(AudioClip clip, float volumeScale)
    {
        if (clip != null) Debug.Log("[sound] " + clip.name);
    }
}

public class GUIText : Behaviour
{
    public string text = "";
    public Color color = Color.white;
    public TextAnchor anchor;
    public TextAlignment alignment;
    public Vector2 pixelOffset;
}

[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour
{
    public Camera worldCamera;
    public bool overrideSorting;
    public int sortingOrder;
    public float scaleFactor = 1f;
}

public class CanvasRenderer : Component { }

public sealed class LightmapData
{
    public Texture2D lightmapFar;
    public Texture2D lightmapNear;
}

public static class LightmapSettings
{
    public static LightmapData[] lightmaps = new LightmapData[0];
}
