/*
 * Debug screen of large OnGUI buttons for exercising the server connection and the upgrade
 * notification slots by hand. The upgrade buttons share one fixed block key, so scheduling and
 * cancelling act on the same notification ID, and "SHow" logs every stored slot up to the counter.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class NotificationTest :MonoBehaviour {

    private int CountHours = 0;
    private int CountMinuts = 0;
    private int CountSeconds = 0;


    private TimeSpan GetTime()
    {
        return new TimeSpan(CountHours , CountMinuts, CountSeconds);
    }


    public DateTime GetDateOfFireRandom()
    {
        DateTime time = DateTime.Now;
        time += GetTime();
        return time;
    }
    public long time ()
    {
        // The cast applies to TotalSeconds before the multiplication, so only whole seconds count:
        // 1.9 seconds gives 1000. With all three fields at 0 the result is 0.
        return (long)(GetDateOfFireRandom() - DateTime.Now).TotalSeconds * 1000;
    }


    void OnGUI() {
        if (GUILayout.Button("\ttest push all\t", GUILayout.Height(Screen.height * 0.2f)))
        {
            Debug.Log("OnGUI | Connect");
                        // Each step starts from the previous one's callback: connect, then Auth,
                        // then TestRequest.
                        WraperClass.Instance.Connect(LocalStorage.SERVER_URL, "splf", () =>
            {
                Debug.Log("OnGUI | Auth");
                WraperClass.Instance.Auth(() =>
                {

                                  
                   Debug.Log("OnGUI | TestRequest");
                   WraperClass.Instance.TestRequest(() => {
                   });

                });
            });
        }

        if (GUILayout.Button("UpgradeNotification", GUILayout.Height(Screen.height * 0.2f)))
        {
            // Reserves a new slot on every press, so repeated presses store several slots with the
            // same ID.
            ManagerPushNotification.UpgradeNotification("WU_JING|Weapon|STYLE_1|LEVEL_1|STAGE_0|STAR_2", 60, BlockIconType.SuperPunch);
        }

        if (GUILayout.Button("CancelUpgradeNotification", GUILayout.Height(Screen.height * 0.2f)))
        {
            ManagerPushNotification.CancelUpgradeNotification("WU_JING|Weapon|STYLE_1|LEVEL_1|STAGE_0|STAR_2");
        }

        if (GUILayout.Button("clear count", GUILayout.Height(Screen.height * 0.2f)))
        {
            // Resets the counter without deleting slots. Stored slots above 0 drop out of every
            // scan until the counter grows past them again, and new upgrades overwrite them from
            // slot 1.
            PlayerPrefs.SetInt("CountOfPushes", 0);
            PlayerPrefs.Save();
        }
        if (GUILayout.Button("SHow", GUILayout.Height(Screen.height * 0.2f)))
        {
            int countPushesNow = ManagerPushNotification.Instance.CountOfPushes();
            for (int i = 0; i <= countPushesNow; i++)
            {
                string value = PlayerPrefs.GetString("pushnotify" + i, string.Empty);
                if (value != string.Empty)
                {
                    Debug.LogError(value);
                }
            }
        }
    }
    
}
