// Stand-in for the CameraFade utility: nothing is drawn; the finish callback runs after delay + duration of game time.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private float timeLeft;
    private Action onFinish;
    private bool finished;

    public static void StartAlphaFade(Color overlay, bool isFadeIn, float fadeDuration, float fadeDelay = 0f, Action onFadeFinish = null)
    {
        CameraFade fade = new GameObject("CameraFade").AddComponent<CameraFade>();
        fade.timeLeft = fadeDelay + fadeDuration;
        fade.onFinish = onFadeFinish;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0 || finished)
            return;
        finished = true;
        Destroy(gameObject);
        if (onFinish != null)
            onFinish();
    }
}
