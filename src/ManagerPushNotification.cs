/*
 * Schedules Android local notifications of two kinds: fixed reminders configured in
 * IndependentNotice, rescheduled on every start, and one per finished upgrade. Upgrade entries are
 * stored in PlayerPrefs slots "pushnotify1", "pushnotify2" and so on, counted by the
 * "CountOfPushes" preference, so they can be sent again or cancelled later. Text is localized
 * through Localizator at scheduling time, and DependentNotice and FighterInfo supply the template
 * and the fighter's name and style. All scheduling and cancelling goes through
 * PushNotificationANDROID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Unity adds a PushTokenWatcher along with this component, including when Instance creates it.
/// </summary>
[RequireComponent(typeof(PushTokenWatcher))]
public class ManagerPushNotification : MonoBehaviour
{

    private static ManagerPushNotification _inst;
    /// <summary>
    /// Creates the component on a new GameObject when none exists. AddComponent runs Awake at once,
    /// so the instance is stored and the fixed reminders are scheduled before this getter returns.
    /// </summary>
    public static ManagerPushNotification Instance
    {
        get
        {
            if (_inst == null)
            {

                GameObject go = new GameObject();
                _inst = go.AddComponent<ManagerPushNotification>();
                go.name = _inst.GetType().ToString();

            }
            return _inst;
        }
    }
    /// <summary>
    /// Prefixed to the Java class name in PushNotificationANDROID, so it must match the Android
    /// package that holds that class.
    /// </summary>
    public static string PackageName = "com.belneto.fenledex2";

    /// <summary>
    /// Fixed reminders; each entry's ID is the Android notification ID that Awake cancels and
    /// schedules again.
    /// </summary>
    public List<CNotifyBlank> IndependentNotice;
    /// <summary>
    /// One entry per upgrade block type, searched by GetPushUpgradeMessage for the message
    /// template.
    /// </summary>
    public List<CUpgradeList> DependentNotice;
    /// <summary>
    /// Searched in order; the first fighter whose LocalizeKey occurs in the stored fighter segment
    /// fills in the template.
    /// </summary>
    public List<CFighter> FighterInfo;

    /// <summary>
    /// Return Key localization
    /// </summary>
    public static string DeviceLanguage
    {
        // Maps Localizator's codes to locale strings; any other code, or no Localizator yet, gives
        // "en-US".
        get
        {
            if (Localizator.instance != null)
            {
                string lang = Localizator.instance.GetCurrentLanguage();
                if (lang == "eng")
                {
                    return "en-US";
                }
                else if (lang == "chi1")
                {
                    return "zh-CN";
                }
                else if (lang == "chi2")
                {
                    return "zh-TW";
                }
            }

            return "en-US";
        }
    }

    public static string DeviceType
    {
        get
        {
            return "Android";
        }
    }
    public static string DevicePushToken
    {
        get
        {
                return PushNotificationANDROID.PushToken;
        }
    }

    /// <summary>
    /// Cancels the reminder IDs before sending them again, so on every launch each reminder's delay
    /// counts from now.
    /// </summary>
    void Awake()
    {
        _inst = this;

        ClearAndoidPush();
        SetIndependentNotify();

        DontDestroyOnLoad(gameObject);
    }

    public static void TokenRecieve(string token)
    {
        PushNotificationANDROID.PushToken = token;
    }

    /// <summary>
    /// Reads the list through Instance and translates at scheduling time, so the text is in the
    /// language current when this runs.
    /// </summary>
    public void SetIndependentNotify()
    {
        foreach (CNotifyBlank itemIndep in Instance.IndependentNotice)
        {
            // BodyKeyLocalize needs at least one key. With UseRandomMessage, the first translation
            // is replaced by one picked from all keys, since Random.Range excludes its upper
            // bound.
            string message = Localizator.Translate(itemIndep.BodyKeyLocalize[0]);
            if (itemIndep.UseRandomMessage)
            {
                int indexMessage = UnityEngine.Random.Range(0, itemIndep.BodyKeyLocalize.Count);
                message = Localizator.Translate(itemIndep.BodyKeyLocalize[indexMessage]);
            }
            PushNotificationANDROID.SendNotification(itemIndep.ID, itemIndep.NotifyTime.GetDateOfFireRandom(), message, itemIndep.UseRepeat);
        }
    }

    private static string _delimeter = "|";

    /// <summary>
    /// Turns a block key into the numeric ID string. Separators and the STYLE_, LEVEL_, STAGE_ and
    /// STAR_ prefixes are removed, and some words become digits: "Weapon|STYLE_2|LEVEL_3" becomes
    /// "Weapon23" and then "123". Any text left unreplaced, or a result beyond the int range, makes
    /// the later Int32.Parse throw.
    /// </summary>
    private static string ClearIndetefer(string str)
    {
        string newstr = str.Replace(_delimeter, string.Empty);
        newstr = newstr.Replace("STYLE_", string.Empty);
        newstr = newstr.Replace("LEVEL_", string.Empty);
        newstr = newstr.Replace("STAGE_", string.Empty);
        newstr = newstr.Replace("STAR_", string.Empty);
        newstr = newstr.Replace("SuperPunch", "0");
        newstr = newstr.Replace("Weapon", "1");
        newstr = newstr.Replace("WU_JING", "1");
        newstr = newstr.Replace("TONY_JAA", "2");
        newstr = newstr.Replace("ZHANG_CI", "3");
        newstr = newstr.Replace("MAX_ZHANG", "4");
        return newstr;
    }

    /// <summary>
    /// Scans slots up to the counter inclusive, compares each stored ID string with the one this
    /// key produces, and acts only on the first match. After deleting that slot and cancelling its
    /// notification, it reschedules everything that remains.
    /// </summary>
    public static void CancelUpgradeNotification(string blockKey)
    {
        int countPushesNow = Instance.CountOfPushes();
        for (int i = 0; i <= countPushesNow; i++)
        {
            string value = PlayerPrefs.GetString(Instance.PushKey(i), string.Empty);
            if (value != string.Empty)
            {
                string[] arr = value.Split(new string[] { _delimeter }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length > 0)
                {
                    if (arr[0].Trim() == ClearIndetefer(blockKey))
                    {
                        PlayerPrefs.DeleteKey(Instance.PushKey(i));
                        PlayerPrefs.Save();
                        // The counter stays: it numbers the slots, and later slots must stay in the scans.
                        PushNotificationANDROID.CancelNotification(Int32.Parse(arr[0]));
                        Debug.LogError(Instance.PushKey(i) + " delete - " + value);
                        Instance.UpdateAllNotifications();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores "ID|finish time in seconds|blockType|fighter" in a new slot, where blockType is
    /// (int)BlockIconType and the finish time is the given seconds from now.
    /// blockKey must contain "|", otherwise Substring throws.
    /// </summary>
    public static void UpgradeNotification(string blockKey, int seconds, BlockIconType blockType)
    {

        Debug.LogError(blockKey);

        // CountOfPushes(1) raises and saves the counter before the slot is written, so the first
        // slot used is 1 and slot 0 stays empty.
        string key = Instance.PushKey(Instance.CountOfPushes(1));
        // The last field is the block key up to its first separator, later searched for fighter
        // keys; for "Weapon|STYLE_2|LEVEL_3" it is "Weapon".
        string value = ClearIndetefer(blockKey) + _delimeter + Utilities.GetTimeShiftInSeconds(seconds) + _delimeter + ((int)blockType) + _delimeter + blockKey.Substring(0, blockKey.IndexOf(_delimeter));
        PlayerPrefs.SetString(key,value );
        Debug.LogError(key + " - " + value);
        SetPush(value);
    }


 
    /// <summary>
    /// Rebuilds a notification from a stored value, so a slot can be sent again with its original
    /// finish time after a restart or a cancel.
    /// </summary>
    private static void SetPush(string str)
    {

        string[] arr = str.Split(new string[] { _delimeter }, StringSplitOptions.RemoveEmptyEntries);

        if (arr.Length > 2)
        {
            string messagePush = GetPushUpgradeMessage(arr[3], (BlockIconType)(Int32.Parse(arr[2])));
            // Seconds left until the stored finish, measured with the same clock that wrote it; a
            // finish already past gives a negative value.
            int time = (int)(Int64.Parse(arr[1]) - Utilities.GetCurrentTimeSeconds());
            // Fires 10 seconds after the stored finish time, so a finish 60 seconds away gives 70
            // seconds from now, and a reschedule keeps the same finish.
            PushNotificationANDROID.SendNotification(Int32.Parse(arr[0]), System.DateTime.Now + new TimeSpan(0, 0, time + 10), messagePush, false);
        }
    }

    private static string GetPushUpgradeMessage(string blockKey, BlockIconType blockType)
    {
        // Only the first entry with the matching type is used.
        CUpgradeList item = Instance.DependentNotice.FirstOrDefault((b) => { return b.Type == blockType; });
        if (item != null)
        {
            string message = item.Message;
            foreach (var fighter in Instance.FighterInfo)
            {
                if (blockKey.IndexOf(fighter.LocalizeKey) != -1)
                {
                    message = message.Replace("%s", fighter.GetFighterStyle);
                    message = message.Replace("%h", fighter.GetFighterName);                   
                    return message;
                }
            }
        }

        // Returned, and shown as the notification text, when no entry has this type or no fighter
        // key occurs in the segment.
        return "Some Error !!!";
    }

    private string PushKey(int i)
    {
        return "pushnotify" + i.ToString();
    }

    /// <summary>
    /// With the default argument this only reads, yet it still writes and saves the value on each
    /// call; callers pass 1 to reserve a new slot number.
    /// </summary>
    public int CountOfPushes(int c = 0)
    {
        int count = PlayerPrefs.GetInt("CountOfPushes", 0);
        count = count + c;
        PlayerPrefs.SetInt("CountOfPushes", count);
        PlayerPrefs.Save();
        Debug.LogError( c +" CountOfPushes - " + count);
        return count;
    }

    public void UpdateAllNotifications()
    {
        ClearAndoidPush();
        SetIndependentNotify();
        int countPushesNow = Instance.CountOfPushes();
        // Runs to the counter inclusive because slots are numbered from 1 up to it; deleted slots
        // read as empty and are skipped.
        for (int i = 0; i <= countPushesNow; i++)
        {          
            string value = PlayerPrefs.GetString(Instance.PushKey(i), string.Empty);
            if (value != string.Empty)
            {
                SetPush(value);
            }
        }

    }
    /// <summary>
    /// Cancels each stored slot's notification, deletes the slots and resets the counter to 0, so
    /// the next upgrade again uses slot 1. The fixed reminders are not touched.
    /// </summary>
    public static void ClearPushList()
    {
        if (Instance != null)
        {
            //cancel all notification
            int countPushesNow = Instance.CountOfPushes();
            for (int i = 0; i <= countPushesNow; i++)
            {
                if (PlayerPrefs.HasKey(Instance.PushKey(i)))
                {
                    string value = PlayerPrefs.GetString(Instance.PushKey(i));
                    string[] arr = value.Split(new string[] { _delimeter }, StringSplitOptions.RemoveEmptyEntries);
                    // Slots with fewer than three fields are deleted without a cancel call.
                    if (arr.Length > 2)
                    {
                        int id = Int32.Parse(arr[0]);
                        PushNotificationANDROID.CancelNotification(id);
                    }
                    PlayerPrefs.DeleteKey(Instance.PushKey(i));
                    PlayerPrefs.Save();
                }
            }
            //clear count
            PlayerPrefs.SetInt("CountOfPushes", 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Cancels only the fixed reminder IDs; upgrade notifications keep running.
    /// </summary>
    private void ClearAndoidPush()
    {
        foreach (CNotifyBlank itemIndep in IndependentNotice)
        {
            PushNotificationANDROID.CancelNotification(itemIndep.ID);
        }
    }
}


/// <summary>
/// Offset kept in separate parts; GetTime lets TimeSpan carry overflow, so 90 seconds counts as 1
/// minute 30 seconds.
/// </summary>
[System.Serializable]
public class CNotifyTime
{
    public int CountSeconds = 0;
    public int CountMinuts = 0;
    public int CountHours = 0;
    public int CountDays = 0;
    
    /// <summary>
    /// Integer arithmetic runs before the float conversion, so partial minutes are dropped: 90
    /// seconds, 2 minutes and 1 hour give 1 + 2 + 60 = 63.
    /// </summary>
    public float GetMinuts()
    {
        return CountSeconds / 60 + CountMinuts + CountHours * 60 + CountDays * 24 * 60;
    }

    private TimeSpan GetTime()
    {
        return new TimeSpan(CountHours + CountDays * 24, CountMinuts, CountSeconds);
    }

    //Заведомо известное время. Например - Пропуск пары в 12:00. Если добавить к текущему времени 2ч он скипнется в 14:00
    //Или если списали список запросов у утильщика по времени то 10 минут после уже можно нжать "получить"
    /// <summary>
    /// не используется
    /// </summary>
    /// <returns></returns>
    public DateTime GetDateOfFireStable()
    {
        // Offset from today's midnight rather than from now, so 12 hours gives noon today even
        // when that time has passed.
        return DateTime.Now.Date + GetTime();
    }

    //полагжется на случайность. Например - захотелось спать нужно 2ч. Но засыпаешь ты как повезет.
    public DateTime GetDateOfFireRandom()
    {
        DateTime time = DateTime.Now;
        time += GetTime();
        return time;
    }
}

/// <summary>
/// A fixed reminder, scheduled by SetIndependentNotify and cancelled by ID in ClearAndoidPush.
/// </summary>
[System.Serializable]
public class CNotifyBlank
{
    [HideInInspector]
    public string Name;
    public int ID = 0;

    public bool UseRandomMessage;
    public List<string> BodyKeyLocalize;

    /// <summary>
    /// The offset counts from the moment of scheduling; with UseRepeat the same delay also becomes
    /// the repeat interval.
    /// </summary>
    public CNotifyTime NotifyTime;

    /// <summary>
    ///  Не проверялось. DUplicate Request. 
    /// </summary>
    public bool UseRepeat;
}


/// <summary>
/// Template for one BlockIconType; "%s" in the translated text is replaced by the fighter's style
/// and "%h" by the fighter's name.
/// </summary>
[System.Serializable]
public class CUpgradeList
{
    public string Name;
    public BlockIconType Type;//скилл или оружие, break lock or energy drink

    public List<string> LocalizeKey;

    /// <summary>
    /// LocalizeKey must be non-empty; each read picks a key at random and translates it, so two
    /// reads can differ.
    /// </summary>
    public string Message
    {
        get
        {
            int index = UnityEngine.Random.Range(0, LocalizeKey.Count);
            return Localizator.Translate(LocalizeKey[index]);
        }
    }

    /// <summary>
    /// Same random pick as Message, but the key is returned untranslated.
    /// </summary>
    public string Key
    {
        get
        {
            int index = UnityEngine.Random.Range(0, LocalizeKey.Count);
            return LocalizeKey[index];
        }
    }
}



/// <summary>
/// LocalizeKey is both the substring searched for in a stored fighter segment and the translation
/// key of the name; FightingStyle is the key of the style.
/// </summary>
[System.Serializable]
public class CFighter
{
    public string LocalizeKey;
    public string FightingStyle;

    public string GetFighterStyle
    {
        get
        {
            return Localizator.Translate(FightingStyle);
        }
    }

    public string GetFighterName
    {
        get {
            return Localizator.Translate(LocalizeKey);
        }
    }
}
