/*
 * Static helper for a "no internet" window prefab loaded from Resources. Show instantiates the
 * window under a canvas, stores the callbacks in static events and toggles the close button. Close
 * and IsShown work on the window most recently shown.
 */
using UnityEngine;

public class NoInternetConnectionScript : MonoBehaviour {

	private static GameObject instance;
	public GameObject closeButton;
	private static GameObject closeButtonObj;

	public delegate void OnReconnectClick();
	public delegate void OnOkClick();
	
	private static event OnReconnectClick onReconnectClick;
	private static event OnOkClick onOkClick;
	
	void Awake()
	{
		// Awake runs during the Instantiate in Show, so closeButtonObj is already set when Show
		// toggles it.
		closeButtonObj = closeButton;
	}

	public static void Show(Canvas canvas, OnReconnectClick _onReconnectClick, OnOkClick _onOkClick, bool needShowCloseButton)
	{
        instance = Instantiate(Resources.Load<GameObject>("NoInternetConnectionWindow")) as GameObject;
		instance.transform.SetParent(canvas.transform, false);
        // Plain assignment replaces any earlier callbacks instead of adding to them.
        onOkClick = _onOkClick;
		onReconnectClick = _onReconnectClick;
		closeButtonObj.gameObject.SetActive(needShowCloseButton);
	}

    public void OnCloseButtonClick()
    {
        Destroy(this.gameObject);
    }

    public void OnButtonReconnectClick()
    {
        if(onReconnectClick != null)
        {
            onReconnectClick();
        }
    }

    public static bool IsShown()
    {
        // A window that exists but has no parent counts as not shown.
        return instance != null && (instance.transform != null) && (instance.transform.parent != null);
    }

    public static void Close()
    {
        if(instance != null && instance.gameObject != null)
        {
            Destroy(instance.gameObject);
        }
    }
}
