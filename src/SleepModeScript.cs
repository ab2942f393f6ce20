using UnityEngine;

/// <summary>
/// Lives on the persistent SLEEP_MODE_OBJECT. When the game comes back from the background, the
/// energy recovered during the pause is counted.
/// </summary>
public class SleepModeScript : MonoBehaviour
{
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            UserDataManager.Instance.CheckTimerAfterGamePause();
        }
    }
}
