/*
 * Shows the current Android push token in a UI Text when OnShowPush is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPushLobby : MonoBehaviour {
    public Text text;
    public void OnShowPush() {
        text.text = ManagerPushNotification.DevicePushToken;
    }
}
