// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): calls are written to the console; java.util.Locale answers from the machine's culture; the push plugin's token is made from the device id (headless, for running the game's scripts here).
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public class AndroidJavaObject : IDisposable
{
    readonly string className;

    public AndroidJavaObject(string className, params object[] args) => this.className = className;

    public T Call<T>(string methodName, params object[] args)
    {
        if (className == "java.util.Locale" && typeof(T) == typeof(string))
        {
            CultureInfo c = CultureInfo.CurrentUICulture;
            bool invariant = c.TwoLetterISOLanguageName == "iv";
            if (methodName == "getLanguage") return (T)(object)(invariant ? "en" : c.TwoLetterISOLanguageName);
            if (methodName == "getISO3Language") return (T)(object)(invariant ? "eng" : c.ThreeLetterISOLanguageName);
        }
        // Unity runs the Java method through JNI, but this stub runs no Java: apart from the two
        // Locale getters above, the call is only logged and gives default(T), so null or zero.
        Record(methodName, args);
        return default(T);
    }

    public void Dispose() { }

    public void CallStatic(string methodName, params object[] args) => Record(methodName, args);
    public T CallStatic<T>(string methodName, params object[] args)
    {
        if (className == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
            return (T)(object)new AndroidJavaObject(className);
        Record(methodName, args);
        if (methodName == "GetPushToken" && typeof(T) == typeof(string))
            return (T)(object)("push-" + SystemInfo.deviceUniqueIdentifier);
        return default(T);
    }

    void Record(string methodName, object[] args)
    {
        string list = string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture)));
        Debug.Log("[android] " + className + "." + methodName + "(" + list + ")");
    }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
