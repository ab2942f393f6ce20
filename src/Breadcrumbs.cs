using UnityEngine;

/// <summary>
/// Android back key (Escape). It closes the newest pop-up first. At the lobby it asks to quit the
/// application; in the gacha it leaves the gacha; in the scene entered right after SaveSceneName
/// it goes back to the saved scene. The object is created once at start and kept across scenes.
/// </summary>
public class Breadcrumbs : MonoBehaviour
{
    private static string savedScene;
    private static bool savedPending;
    private static string backFromScene;

    /// <summary>
    /// Called with the current scene just before loading another one.
    /// </summary>
    public static void SaveSceneName(string sceneName)
    {
        savedScene = sceneName;
        savedPending = true;
    }

    void OnLevelWasLoaded()
    {
        if (savedPending)
        {
            backFromScene = Application.loadedLevelName;
            savedPending = false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKey();
        }
    }

    private void OnBackKey()
    {
        string scene = Application.loadedLevelName;
        // Pop-ups destroyed by a scene load are still listed; they are dropped first.
        PopUpCaller.ActivePopUp.RemoveAll(popUp => popUp == null);
        if (PopUpCaller.ActivePopUp.Count > 0)
        {
            PopUpCaller.ClosePopUp();
        }
        else if (scene == SceneManager.MAIN_MENU)
        {
            PopUpCaller.ShowApplicationQuit(Localizator.Translate("QuitTitle"), Localizator.Translate("QuitMessage"),
                                            Localizator.Translate("QuitOk"), Application.Quit, PopUpCaller.ClosePopUp);
        }
        else if (FENLEDEX.GachaMenuController.Instance != null)
        {
            FENLEDEX.GachaMenuController.Instance.AdroidBackButtonClick();
        }
        else if (scene == backFromScene && savedScene != null)
        {
            backFromScene = null;
            Application.LoadLevel(savedScene);
        }
    }
}
