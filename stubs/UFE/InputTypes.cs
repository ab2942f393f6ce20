// Stand-in for UFE's input layer: input references, per-frame input events and the input controller base.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum InputType
{
    HorizontalAxis,
    VerticalAxis,
    Button
}

public enum ButtonPress
{
    Button1, Button2, Button3, Button4, Button5, Button6,
    Button7, Button8, Button9, Button10, Button11, Button12,
    Start
}

public class InputReferences
{
    public InputType inputType;
    public ButtonPress engineRelatedButton;
    public Texture2D activeIcon;
}

public class InputEvents
{
    public static readonly InputEvents Default = new InputEvents(0f, 0f, false);

    public readonly float axisRaw;
    public readonly bool button;

    public InputEvents(float axis, float axisRaw, bool button)
    {
        this.axisRaw = axisRaw;
        this.button = button;
    }
}

/// <summary>
/// Reads one fighter's inputs once per fight step. Presses last a single step, so a button that
/// reads pressed in this step counts as a new press.
/// </summary>
public abstract class AbstractInputController : MonoBehaviour
{
    public int player;
    public bool isReady;
    public InputReferences[] inputReferences;
    protected internal Dictionary<InputReferences, InputEvents> currentFrameInputs = new Dictionary<InputReferences, InputEvents>();

    public virtual void Initialize(IEnumerable<InputReferences> inputs, int bufferSize)
    {
        inputReferences = inputs.ToArray();
        currentFrameInputs.Clear();
        isReady = true;
    }

    public virtual void DoUpdate()
    {
        currentFrameInputs.Clear();
        foreach (InputReferences input in inputReferences)
            currentFrameInputs[input] = ReadInput(input);
    }

    public abstract InputEvents ReadInput(InputReferences inputReference);

    public bool GetButtonDown(ButtonPress button)
    {
        foreach (KeyValuePair<InputReferences, InputEvents> input in currentFrameInputs)
            if (input.Key.inputType == InputType.Button && input.Key.engineRelatedButton == button && input.Value.button)
                return true;
        return false;
    }

    internal float GetAxis(InputType axis)
    {
        foreach (KeyValuePair<InputReferences, InputEvents> input in currentFrameInputs)
            if (input.Key.inputType == axis)
                return input.Value.axisRaw;
        return 0f;
    }
}

/// <summary>
/// A human player's controller: buttons pressed through UFE.PressButton read pressed in the next
/// fight step.
/// </summary>
public class HumanInputController : AbstractInputController
{
    private readonly HashSet<ButtonPress> pressed = new HashSet<ButtonPress>();

    internal void Press(ButtonPress button)
    {
        pressed.Add(button);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        pressed.Clear();
    }

    public override InputEvents ReadInput(InputReferences inputReference)
    {
        bool down = inputReference.inputType == InputType.Button && pressed.Contains(inputReference.engineRelatedButton);
        return down ? new InputEvents(0f, 0f, true) : InputEvents.Default;
    }
}
