using UnityEngine;

/// <summary>
/// Sits beside ManagerPushNotification and watches the device's push plugin until it has a push
/// token, then hands it on once; the start's authentication sends it to the server.
/// </summary>
public class PushTokenWatcher : MonoBehaviour
{
    void Update()
    {
        string token = new AndroidJavaClass(ManagerPushNotification.PackageName + ".LocalNotify").CallStatic<string>("GetPushToken");
        if (!string.IsNullOrEmpty(token))
        {
            ManagerPushNotification.TokenRecieve(token);
            enabled = false;
        }
    }
}
