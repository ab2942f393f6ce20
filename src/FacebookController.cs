using System;

/// <summary>
/// Facebook sign-in and the game's feed posts. Posts are made only while the Facebook feature is
/// on in the settings. A post the player asked for signs in first when needed; the automatic gacha
/// post is made only when already signed in.
/// </summary>
public static class FacebookController
{
    public static void LogIn(Action<bool> callback)
    {
        if (FB.IsLoggedIn)
        {
            callback(true);
            return;
        }
        FB.Login(callback);
    }

    public static void GachaWinGold(string value)
    {
        Post(string.Format(Localizator.Translate("FbGachaWinGold"), value), false);
    }

    public static void Victory3Stars(string opponentName, int score)
    {
        Post(string.Format(Localizator.Translate("FbVictory3Stars"), opponentName, score), true);
    }

    public static void FirstWin(string opponentName, int score, int stars)
    {
        Post(string.Format(Localizator.Translate("FbFirstWin"), opponentName, score, stars), true);
    }

    private static void Post(string text, bool logInIfNeeded)
    {
        if (!LocalStorage.Instance.settingsInfo.Facebook)
        {
            return;
        }
        if (FB.IsLoggedIn)
        {
            FB.Feed(text);
        }
        else if (logInIfNeeded)
        {
            LogIn(ok =>
            {
                if (ok)
                {
                    FB.Feed(text);
                }
            });
        }
    }
}
