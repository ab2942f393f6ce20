// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIContent, GUISkin, GUIStyle): nothing is drawn; labels and buttons are recorded for Engine.Screen() (headless, for running the game's scripts here).
namespace UnityEngine;

public class GUIContent
{
    public string text;
    public GUIContent(string text) => this.text = text;
}

public class GUIStyle
{
    public int fontSize;
}

public class GUISkin : ScriptableObject
{
    public GUIStyle label = new GUIStyle();
}

public sealed class GUILayoutOption
{
    internal readonly float value;
    internal GUILayoutOption(float value) => this.value = value;
}

public static class GUI
{
    static GUISkin skinInUse;
    public static bool enabled = true;

    // Setting null restores the default skin, as in Unity.
    public static GUISkin skin { get { return skinInUse ?? (skinInUse = ScriptableObject.CreateInstance<GUISkin>()); } set { skinInUse = value; } }

    internal static void Reset()
    {
        skinInUse = null;
        enabled = true;
    }

    // A button is pressed when the host asked for its label as printed (Engine.PressGui); it returns true once.
    internal static bool Press(string text)
    {
        Engine.gui.Add("[gui button] " + Engine.OneLine(text) + (enabled ? "" : " (disabled)"));
        if (!enabled || Engine.guiPress == null || Engine.OneLine(Engine.guiPress) != Engine.OneLine(text)) return false;
        Engine.guiPress = null;
        Engine.guiPressed = true;
        return true;
    }
    internal static void Show(string text)
    {
        if (!string.IsNullOrWhiteSpace(text)) Engine.gui.Add("[gui] " + Engine.OneLine(text));
    }

    public static bool Button(Rect position, GUIContent content) => Press(content.text);
    public static void Label(Rect position, GUIContent content) => Show(content.text);
    public static void Box(Rect position, string text) => Show(text);
    public static void DrawTexture(Rect position, Texture image) { }
    public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
    public static void BeginGroup(Rect position) { }
    public static void EndGroup() { }
}

public static class GUILayout
{
    public static bool Button(string text, params GUILayoutOption[] options) => GUI.Press(text);
    public static void Label(string text, params GUILayoutOption[] options) => GUI.Show(text);
    public static string TextArea(string text, params GUILayoutOption[] options)
    {
        GUI.Show(text);
        return text;
    }
    public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
    public static void BeginHorizontal(params GUILayoutOption[] options) { }
    public static void EndHorizontal() { }
    public static void FlexibleSpace() { }
    public static void Space(float pixels) { }
    public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
    public static GUILayoutOption Height(float height) => new GUILayoutOption(height);
}

public static class GUILayoutUtility
{
    /// <summary>
    /// This stub always returns a rect at the origin with the asked size and ignores the options.
    /// Unity's layout places the rect after the controls laid out before it and applies the
    /// options.
    /// </summary>
    public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => new Rect(0f, 0f, width, height);
}
