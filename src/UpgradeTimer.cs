using UnityEngine;

/// <summary>
/// A running upgrade. It counts down with game time on its own persistent object, reports each
/// second and the finish to the upgrade window, and applies the upgrade when it finishes.
/// </summary>
public class UpgradeTimer : UpgradeParams
{
    private CountDownTimer timer;
    private long finishTime;

    public override void Create(string _characterId, int _styleIndex, int _levelIndex, int _stageIndex, int _starsCount, BlockIconType _blockType, int _upgradeTime, UpgradeWindowScript _script)
    {
        base.Create(_characterId, _styleIndex, _levelIndex, _stageIndex, _starsCount, _blockType, _upgradeTime, _script);
        finishTime = Utilities.GetTimeShiftInSeconds(_upgradeTime);
        GameObject timerObject = new GameObject("UPGRADE_TIMER");
        Object.DontDestroyOnLoad(timerObject);
        timer = timerObject.AddComponent<CountDownTimer>();
        timer.SetTimer(_upgradeTime, OnTick, OnFinish);
        timer.StartTimer();
    }

    /// <summary>
    /// Seconds left; 0 once finished.
    /// </summary>
    public int GetTimerTime()
    {
        return timer.GetTimerValue();
    }

    /// <summary>
    /// Game time stops while the application sleeps, so the time left is taken again from the clock.
    /// </summary>
    public void UpdateAfterPause()
    {
        if (!timer.IsTimerRunning())
        {
            return;
        }
        int left = (int)(finishTime - Utilities.GetCurrentTimeSeconds());
        if (left > 0)
        {
            timer.SetTime(left);
        }
        else
        {
            timer.StopTimer();
            timer.SetTime(0);
            OnFinish();
        }
    }

    /// <summary>
    /// Drops the countdown without applying the upgrade (a paid skip applies it itself).
    /// </summary>
    public void Stop()
    {
        timer.StopTimer();
        Object.Destroy(timer.gameObject);
    }

    private void OnTick()
    {
        UpgradeWindowScript.OnUpgradeTimerTick(HashKey, timer.GetTimerValue());
    }

    private void OnFinish()
    {
        ProcessUpgradeFinish();
        UpgradeWindowScript.OnUpgradeTimerFinish(HashKey);
        Object.Destroy(timer.gameObject);
    }
}
