using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short notice ("Oops!", "Warning") that closes itself after the given number of seconds or on a
/// tap of its close button.
/// </summary>
public class ClosedContentPopUp : MonoBehaviour
{
    public Text titleField;
    public Text messageField;

    public void Init(int seconds, string title, string message)
    {
        titleField.text = title;
        messageField.text = message;
        Destroy(gameObject, seconds);
    }

    public void OnCloseClick()
    {
        Destroy(gameObject);
    }
}
