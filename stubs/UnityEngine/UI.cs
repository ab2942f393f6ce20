// Stand-in for Unity's uGUI (UnityEngine.UI) as plain data holders, UnityEngine.Events and the (unused) UnityEngine.EventSystems namespace (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.EventSystems { }

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set in the inspector (a view's "onClick"): a method on a component, with an optional argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public string argument;

        internal void Invoke()
        {
            if (Object.IsNull(target)) return;
            int n = argument == null && objectArgument == null ? 0 : 1;
            MethodInfo m = Engine.FindMethod(target.GetType(), methodName, n);
            if (m == null)
                throw new MissingMethodException(target.GetType().Name, methodName);
            object[] args = new object[n];
            if (n == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (objectArgument != null)
                    args[0] = p.IsInstanceOfType(objectArgument) ? objectArgument : ((GameObject)objectArgument).GetComponent(p);
                else if (p == typeof(string)) args[0] = argument;
                else if (p.IsEnum) args[0] = Enum.Parse(p, argument);
                else args[0] = Convert.ChangeType(argument, p, CultureInfo.InvariantCulture);
            }
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        // Only listeners added from code go; the inspector's (persistent) ones stay, as in Unity.
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            UnityAction[] code = calls.ToArray();
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke();
            foreach (UnityAction a in code) a?.Invoke();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            UnityAction<T0>[] code = calls.ToArray();
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke();
            foreach (UnityAction<T0> a in code) a?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return gameObject.ToRect(); } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // No font rendering here: the widest line at about half an em a character.
        public float preferredWidth
        {
            get { return m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
        }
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
        public float minValue = 0f;
        public float maxValue = 1f;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
