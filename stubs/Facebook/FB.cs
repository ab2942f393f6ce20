// Stand-in for the Facebook Unity SDK's FB class: signs in when asked and logs feed posts instead of sending them.
using System;
using UnityEngine;

public static class FB
{
    public static bool IsLoggedIn { get; private set; }

    public static void Login(Action<bool> onResult)
    {
        IsLoggedIn = true;
        Debug.Log("FB: logged in");
        if (onResult != null)
            Engine.Post(() => onResult(true));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        Debug.Log("FB: logged out");
    }

    public static void Feed(string text)
    {
        Debug.Log("FB feed: " + text);
    }
}
