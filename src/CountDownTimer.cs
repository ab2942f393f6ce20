using System;
using UnityEngine;

/// <summary>
/// Counts whole seconds of game time down to 0: onTick after every second, then onFinish at 0.
/// It ticks only while attached to an active object.
/// </summary>
public class CountDownTimer : MonoBehaviour
{
    private int time;
    private bool isRunning;
    private float secondPart;
    private Action onTick;
    private Action onFinish;

    public void SetTimer(int seconds, Action tickCallback, Action finishCallback)
    {
        time = seconds;
        onTick = tickCallback;
        onFinish = finishCallback;
    }

    public void SetTime(int seconds)
    {
        time = seconds;
        secondPart = 0;
    }

    public void StartTimer()
    {
        isRunning = true;
        secondPart = 0;
    }

    public void StopTimer()
    {
        isRunning = false;
    }

    public bool IsTimerRunning()
    {
        return isRunning;
    }

    /// <summary>
    /// Seconds left.
    /// </summary>
    public int GetTimerValue()
    {
        return time;
    }

    private void Update()
    {
        if (!isRunning)
        {
            return;
        }
        secondPart += Time.deltaTime;
        // A callback may stop or restart the timer; a restart clears secondPart, which ends the loop.
        while (isRunning && secondPart >= 1f)
        {
            secondPart -= 1f;
            time = Mathf.Max(time - 1, 0);
            if (onTick != null)
            {
                onTick();
            }
            if (time == 0 && isRunning)
            {
                isRunning = false;
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }
    }
}
