using UnityEngine;

/// <summary>
/// The start, in the Init scene beside LocalStorage: localization, user data, levels, sound and
/// push reminders, then the server connection, authentication and sync, then the lobby. When the
/// server does not answer within a few seconds, the no-connection window offers a reconnect.
/// </summary>
public class InitializationScript : MonoBehaviour
{
    public Canvas canvas;

    private const float CONNECT_TIMEOUT = 5f;
    private bool connected;

    /// <summary>
    /// For scenes started without the Init scene: a LocalStorage object, whose Awake loads the
    /// stored data.
    /// </summary>
    public static void TestLocalStorageInitialization()
    {
        new GameObject("LocalStorage").AddComponent<LocalStorage>();
    }

    void Start()
    {
        Localizator.Init();
        LocalStorage.Instance.Init();
        if (LocalStorage.Instance.IsNoLocationsLoaded())
        {
            LocalStorage.Instance.LoadLocationsFromJSON();
        }
        SoundController.Init();

        PushNotificationIOS.Init();
        // The reminders were scheduled in Awake, before the texts were loaded.
        ManagerPushNotification.Instance.UpdateAllNotifications();

        GameObject breadcrumbs = new GameObject("Breadcrumbs");
        breadcrumbs.AddComponent<Breadcrumbs>();
        DontDestroyOnLoad(breadcrumbs);

        Connect();
    }

    private void Connect()
    {
        WraperClass.Instance.Connect(LocalStorage.SERVER_URL, "splf", OnConnected);
        Invoke("OnConnectTimeout", CONNECT_TIMEOUT);
    }

    private void OnConnectTimeout()
    {
        NoInternetConnectionScript.Show(canvas, OnReconnectClick, null, false);
    }

    private void OnReconnectClick()
    {
        NoInternetConnectionScript.Close();
        CancelInvoke("OnConnectTimeout");
        Connect();
    }

    /// <summary>
    /// A retry may connect after an earlier attempt did; only the first connection goes on.
    /// </summary>
    private void OnConnected()
    {
        if (connected)
        {
            return;
        }
        connected = true;
        CancelInvoke("OnConnectTimeout");
        NoInternetConnectionScript.Close();

        WraperClass.Instance.Auth(() => WraperClass.Instance.Sync(OnSynced));
    }

    private void OnSynced()
    {
        Assets.FENLEDEX.Payments.Init();
        Application.LoadLevel(SceneManager.MAIN_MENU);
    }
}
