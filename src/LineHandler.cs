/*
 * Draws a fixed two-point line from this object to iconTransform at start, then removes this
 * component, so the line does not follow later moves.
 */
using UnityEngine;

[RequireComponent (typeof (LineRenderer))]
public class LineHandler : MonoBehaviour {

    public LineRenderer lineRender;
    public Transform iconTransform;

    void Start()
    {
        lineRender.SetVertexCount(2);
        lineRender.SetPosition(0, transform.position);
        lineRender.SetPosition(1, iconTransform.position);
        Destroy(this);
    }
}
