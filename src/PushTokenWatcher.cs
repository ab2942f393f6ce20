using UnityEngine;

/// <summary>
/// Sits beside ManagerPushNotification and receives the device push token from the native push
/// plugin (sent as a message to this object).
/// </summary>
public class PushTokenWatcher : MonoBehaviour
{
    public void OnTokenReceived(string token)
    {
        ManagerPushNotification.TokenRecieve(token);
    }
}
