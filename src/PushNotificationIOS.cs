/*
 * Holds a fixed push token string and an Init method that does nothing.
 */
using UnityEngine;

public class PushNotificationIOS {

    public static string PushToken = "none2";

    public static void Init()
    {
    }
}
