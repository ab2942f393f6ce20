using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player 1's on-screen fight buttons: P1Button1 punch, P1Button4 kick, P1Button3 super punch and
/// P1Button2 block. Each press goes to the engine; the level decides which buttons may be used.
/// </summary>
public class ControlFreakButtonsManager : MonoBehaviour
{
	public Button P1Button1;
	public Button P1Button2;
	public Button P1Button3;
	public Button P1Button4;

	private static ControlFreakButtonsManager mInstance = null;

	void Awake ()
	{
		mInstance = this;
		UFE.OnRoundBegins += OnRoundBegins;
		UFE.OnMove += OnMove;
	}

	void OnDestroy ()
	{
		UFE.OnRoundBegins -= OnRoundBegins;
		UFE.OnMove -= OnMove;
	}

	/// <summary>
	/// Called from the buttons' onClick with the engine button name, e.g. "Button1".
	/// </summary>
	public void Press (string button)
	{
		UFE.PressButton (1, (ButtonPress)Enum.Parse (typeof(ButtonPress), button));
	}

	/// <summary>
	/// Every round starts with the buttons the level allows; LevelManager's restrictions may turn
	/// some off right after.
	/// </summary>
	private void OnRoundBegins (int round)
	{
		P1Button1.interactable = LevelManager.instance.IsButtonByNameEnabled (P1Button1.name);
		P1Button4.interactable = LevelManager.instance.IsButtonByNameEnabled (P1Button4.name);
		P1Button2.interactable = LevelManager.instance.CanUseBlockInLevel ();
		UpdateSuperPunchButtonState ();
	}

	/// <summary>
	/// A super punch spends the gauge, so the button is checked again after every move of player 1.
	/// </summary>
	private void OnMove (MoveInfo move, CharacterInfo player)
	{
		if (player == UFE.GetPlayer1 ()) {
			UpdateSuperPunchButtonState ();
		}
	}

	public static void SetPunchButtonState (bool state)
	{
		if (mInstance != null) {
			mInstance.P1Button1.interactable = state;
		}
	}

	public static void SetKickButtonState (bool state)
	{
		if (mInstance != null) {
			mInstance.P1Button4.interactable = state;
		}
	}

	/// <summary>
	/// The super punch can be used when the gauge holds at least one level and the level allows it.
	/// </summary>
	public static void UpdateSuperPunchButtonState ()
	{
		if (mInstance != null) {
			mInstance.P1Button3.interactable = LevelManager.instance.IsButtonByNameEnabled (mInstance.P1Button3.name)
				&& UserDataManager.Instance.GetAvailableSuperPunchLevel () > 0;
		}
	}

	public static void ShowControlFreakButtons (bool show)
	{
		if (mInstance != null) {
			mInstance.gameObject.SetActive (show);
		}
	}
}
