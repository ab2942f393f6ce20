// Stand-in for UFE's small fight types: states, sides, body parts, hit boxes, moves and the fixed-update base class.
using UnityEngine;

public enum PossibleStates
{
    Stand,
    Down
}

public enum Side
{
    Left,
    Right
}

public enum BodyPart
{
    head,
    upperTorso
}

public class HitBox
{
    public BodyPart bodyPart;
}

public class MoveInfo
{
    public AnimationClip animationClip;
}

/// <summary>
/// Base of the engine's HUD scripts: DoFixedUpdate runs on every fixed step.
/// </summary>
public class UFEUpdate : MonoBehaviour
{
    public virtual void DoFixedUpdate()
    {
    }

    protected virtual void FixedUpdate()
    {
        DoFixedUpdate();
    }
}
