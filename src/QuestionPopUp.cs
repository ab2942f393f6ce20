/*
 * Inspector references to the question pop-up's title, button labels and buttons, which
 * PopUpCaller fills and wires.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionPopUp : MonoBehaviour
{
	public Text QuestionTitleText;
	public Text YesButtonText;
	public Text NoButtonText;

	public Button YesButton;
	public Button NoButton;
}
