/*
 * Debug screen that shows the language from four sources: Unity's system language, Localizator's
 * chosen code, and the default Java locale's language in two-letter and three-letter form. Awake
 * runs Localizator.Init so the second button has an instance to ask.
 */
using UnityEngine;

public class TestAndroid : MonoBehaviour
{
    private string str = "none";

    void Awake()
    {
        Localizator.Init();
    }

    void OnGUI()
    {
        if (GUILayout.Button("Get Language native", GUILayout.Height(Screen.height * 0.2f)))
        {
            str = Application.systemLanguage.ToString();
        }
        if (GUILayout.Button("Get Language localize", GUILayout.Height(Screen.height * 0.2f)))
        {
            str = Localizator.instance.GetCurrentLanguage();
        }
        if (GUILayout.Button("Get Language ", GUILayout.Height(Screen.height * 0.2f)))
        {
            str = GetLanguage();
        }
        if (GUILayout.Button("Get Language ISO3", GUILayout.Height(Screen.height * 0.2f)))
        {
            str = GetISO3Language();
        }
        GUILayout.TextArea(str, GUILayout.Height(Screen.height * 0.2f));
    }

    /// <summary>
    /// Asks java.util.Locale.getDefault() through JNI for a language code such as "en"; any
    /// failure, for example when not running on Android, returns "Error".
    /// </summary>
    public static string GetLanguage()
    {
        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            string currentLanguage = obj_Locale.Call<string>("getLanguage");
            obj_Locale.Dispose();
            cls_Locale.Dispose();
            return currentLanguage;
        }
        catch (System.Exception)
        {
            return "Error";
        }
    }

    /// <summary>
    /// Same lookup, but getISO3Language gives the three-letter form, such as "eng".
    /// </summary>
    public static string GetISO3Language()
    {
        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            string currentLanguage = obj_Locale.Call<string>("getISO3Language");
            obj_Locale.Dispose();
            cls_Locale.Dispose();
            return currentLanguage;
        }
        catch (System.Exception)
        {
            return "Error";
        }
    }
}
