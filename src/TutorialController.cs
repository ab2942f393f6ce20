using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hints shown when the player runs out of energy, skill points or gold: a message, and a pointer
/// placed on the named UI element. A hint hides after a few seconds or on a tap.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public static TutorialController Instance { get; private set; }

    public GameObject hintPanel;
    public Text hintText;
    public RectTransform pointer;

    private const float HINT_SECONDS = 3f;

    private string messageKey;
    private object[] messageArgs;

    void Awake()
    {
        Instance = this;
    }

    public void OnEnergyEnd(string uiName)
    {
        ShowHint(uiName, "TutorialNoEnergy");
    }

    public void OnSpEnd(string uiName, string spType, int count)
    {
        ShowHint(uiName, "TutorialNoSp", spType, count);
    }

    public void OnCurrencyEnd(string uiName)
    {
        ShowHint(uiName, "TutorialNoGold");
    }

    /// <summary>
    /// Re-reads the shown hint in the current language; does nothing while no hint is shown.
    /// </summary>
    public void TranslateTutorial()
    {
        if (messageKey != null)
        {
            hintText.text = string.Format(Localizator.Translate(messageKey), messageArgs);
        }
    }

    private void ShowHint(string uiName, string key, params object[] args)
    {
        GameObject target = GameObject.Find(uiName);
        if (target != null)
        {
            pointer.position = target.transform.position;
        }
        messageKey = key;
        messageArgs = args;
        TranslateTutorial();
        hintPanel.SetActive(true);

        CancelInvoke("HideHint");
        Invoke("HideHint", HINT_SECONDS);
    }

    public void HideHint()
    {
        hintPanel.SetActive(false);
        messageKey = null;
    }
}
