// Stand-in for Unity's uGUI (UnityEngine.UI) components as plain data holders (headless, for running the game's scripts here).
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public abstract class Graphic : MonoBehaviour
{
    [SerializeField] Color m_Color = Color.white;
    [SerializeField] Material m_Material;

    public Color color { get => m_Color; set => m_Color = value; }
    // Null stands for the default material.
    public Material material { get => m_Material; set => m_Material = value; }
    public RectTransform rectTransform => gameObject.ToRect();
}

public abstract class MaskableGraphic : Graphic { }

public class Text : MaskableGraphic
{
    [SerializeField] string m_Text = "";
    public Font font;
    public int fontSize = 14;
    public TextAnchor alignment = TextAnchor.UpperLeft;
    public bool resizeTextForBestFit;
    public int resizeTextMaxSize = 40;

    public string text { get => m_Text; set => m_Text = value ?? ""; }

    // No font rendering here: the widest line at about half an em a character.
    public float preferredWidth => m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f;
}

public class Image : MaskableGraphic
{
    public Sprite sprite;
    public bool preserveAspect;
}

[RequireComponent(typeof(RectTransform))]
public class Selectable : MonoBehaviour
{
    public bool interactable = true;
    public Graphic targetGraphic;
}

public class Button : Selectable
{
    [Serializable] public class ButtonClickedEvent : UnityEvent { }

    public ButtonClickedEvent onClick = new ButtonClickedEvent();
}

public class Slider : Selectable
{
    [SerializeField] float m_Value;
    public float minValue = 0f, maxValue = 1f;

    /// <summary>
    /// Clamps as Unity does, but raises no change event and has no whole-number rounding.
    /// </summary>
    public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
}

public class InputField : Selectable
{
    [SerializeField] string m_Text = "";
    public string text { get => m_Text; set => m_Text = value ?? ""; }
}

public class Shadow : MonoBehaviour
{
    public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    public Vector2 effectDistance = new Vector2(1f, -1f);
}

public class Outline : Shadow { }

[RequireComponent(typeof(RectTransform))]
public class GridLayoutGroup : MonoBehaviour
{
    public Vector2 cellSize = new Vector2(100f, 100f);
    public Vector2 spacing = Vector2.zero;

    // The layout pass: active children in rows of cells from the upper-left corner, as many a row as the width holds.
    void LateUpdate()
    {
        // Unlike Unity's grid, no padding, constraint, start corner or child alignment is applied;
        // only cell size and spacing count. For example, width 320, cell 100 and spacing 10 give
        // (320 + 10) / 110 = 3 columns.
        float width = ((RectTransform)transform).sizeDelta.x;
        int columns = Math.Max(1, (int)((width + spacing.x) / (cellSize.x + spacing.x)));
        int i = 0;
        foreach (Transform child in transform.children)
        {
            if (!child.gameObject.activeSelf || child is not RectTransform rt) continue;
            rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
            rt.sizeDelta = cellSize;
            rt.anchoredPosition = new Vector2(i % columns * (cellSize.x + spacing.x) + cellSize.x * rt.pivot.x,
                -(i / columns * (cellSize.y + spacing.y) + cellSize.y * (1f - rt.pivot.y)));
            i++;
        }
    }
}

[RequireComponent(typeof(RectTransform))]
public class CanvasScaler : MonoBehaviour
{
    public Vector2 referenceResolution = new Vector2(800f, 600f);
}
