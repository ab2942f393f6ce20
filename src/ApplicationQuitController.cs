/*
 * Holds inspector references to two buttons and three text fields; no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplicationQuitController : MonoBehaviour {

	public Button CloseButton, OkButton;
    public Text OkButtonText, TitleText, MessageText;

}
