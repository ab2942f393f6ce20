/*
 * Stretches the background to the canvas width and scales its height by the canvas width over the
 * scaler's reference width: a 1080 canvas with a 720 reference scales the height by 1.5.
 */
using UnityEngine;

public class WidthBasedBackground : MonoBehaviour
{
    public RectTransform canvasRT;
    public RectTransform background;
    public UnityEngine.UI.CanvasScaler scaler;
    // Use this for initialization
    void Start()
    {
        float referenceWidth = scaler.referenceResolution.x;
        float currentResolutionWidth = canvasRT.sizeDelta.x;
        float coef = (currentResolutionWidth / referenceWidth);
        background.sizeDelta = new Vector2(canvasRT.sizeDelta.x, background.sizeDelta.y * coef);
    }
}
