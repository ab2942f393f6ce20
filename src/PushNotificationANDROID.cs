/*
 * Calls static methods of a Java class, named by ManagerPushNotification's package plus
 * ".LocalNotify", to schedule and cancel local notifications by integer ID. Delays are passed as
 * milliseconds, and the argument lists must match the Java signatures in order and type. It also
 * holds the push token for other code to read.
 */
using UnityEngine;
using System;

public class PushNotificationANDROID
{

    public static string PushToken = string.Empty;
    // Find out how to use:
    // http://developer.android.com/reference/android/app/Notification.html

    private static string fullClassName = ".LocalNotify";
    private static string NotifyMethodName = "SetNotification";
    private static string NotifyRepeatMethodName = "SetRepeatingNotification";
    private static string CancelNotifyMethodName = "CancelNotification";

    public static void SendNotification(int id, DateTime dt, string body, bool isRepeat = false)
    {
        // The cast applies to TotalSeconds before multiplying, so fractions are dropped: a target
        // read as 69.99 seconds ahead becomes 69000 ms, and a past target gives a negative delay.
        long delay = (long)(dt - DateTime.Now).TotalSeconds * 1000;

        if (isRepeat)
        {
            // A repeating notification uses its first delay as its interval too.
            SendRepeatingNotification(id, delay, delay, "FENLEDEX2", body, Color.black, true, true, true);
        }
        else {
            SendNotification(id, delay, "FENLEDEX2", body, Color.white, true, true, true);
        }
    }

    public static void CancelNotification(int id)
    {
        AndroidJavaClass jc = new AndroidJavaClass(ManagerPushNotification.PackageName + fullClassName);

        if (jc != null)
        {
           
            jc.CallStatic(CancelNotifyMethodName, id);
            
        }
    }

    // app, delay, title, subtitle, ticker, sound, vibrate, lights, bigIcon, smallIcon, color, autoCancel, action
    private static void SendNotification(int id, long delay, string title, string message, UnityEngine.Color32 c, bool sound = true, bool vibrate = true, bool lights = true)
    {
        AndroidJavaClass jc = new AndroidJavaClass(ManagerPushNotification.PackageName + fullClassName);
        
        if (jc != null)
        {
            // The message fills two text arguments, and the flags go over as ints, 1 or 0.
            jc.CallStatic(NotifyMethodName, id, delay, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, IntColor(c));
        }
    }

    // app, delay, timeout, title, subtitle, ticker, sound, vibrate, lights, bigIcon, smallIcon, color, autoCancel, action
    private static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, UnityEngine.Color32 c, bool sound = true, bool vibrate = true, bool lights = true)
    {
        AndroidJavaClass jc = new AndroidJavaClass(ManagerPushNotification.PackageName + fullClassName);
        
        if (jc != null)
        {
            // Same arguments as the one-shot call, with the interval inserted after the two
            // message arguments.
            jc.CallStatic(NotifyRepeatMethodName, id, delay, title, message, message, timeout, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, IntColor(c));
        }
        
    }

    private static int IntColor(UnityEngine.Color32 c)
    {
        // Packs RGB into one int as 0xRRGGBB and drops alpha: white gives 16777215, black gives 0.
        return c.r * 65536 + c.g * 256 + c.b;
    }
}
