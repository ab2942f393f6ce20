using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle screen: starts the level and the fight, shows both life bars, the round timer, the
/// score bar and the round wins, and reports a timed round that runs out.
/// </summary>
public class BattleGuiScript : MonoBehaviour
{
	public static BattleGuiScript instance;

	public Canvas canvas;
	public Text player1Name;
	public Text player2Name;
	public Image player1LifeBar;
	public Image player2LifeBar;
	public Text player1Life;
	public Text player2Life;
	public Text timerText;
	public SpriteCutter scoreBar;
	public Text scoreText;
	public GameObject[] player1WinIcons;
	public GameObject[] player2WinIcons;
	public GameObject timeOutMessage;
	public Text timeOutText;

	/// <summary>
	/// Full width of a life bar, in canvas units.
	/// </summary>
	public float lifeBarWidth = 400f;
	public float timeOutMessageTime = 1.5f;

	private bool scoreTimerRunning;
	/// <summary>
	/// Set once the run-out of the current timer has been reported; cleared when time is back.
	/// </summary>
	private bool timeOutReported;

	void Awake ()
	{
		instance = this;
		UFE.OnRoundBegins += OnRoundBegins;
	}

	void Start ()
	{
		timeOutText.text = Localizator.Translate ("TimeOut");
		timeOutMessage.SetActive (false);
		UpdateWinIcons (0, 0);

		LevelManager.instance.ResetData ();
		LevelManager.instance.StartGame ();
		timerText.gameObject.SetActive (LevelManager.instance.IsLevelOnTime ());
		// The score bar's own Start may not have run yet; the bar is drawn full until the score moves.
		scoreText.text = LevelManager.instance.MaxScoreCount ().ToString ();
		UFE.StartGame ();
		// The player's fighter is on the stage now: it takes the selected style's weapons.
		CharacterManager player = UserDataManager.Instance.GetCharacterManager ();
		player.SetSelectedWeapon (player.SelectedStyle);
	}

	void OnDestroy ()
	{
		UFE.OnRoundBegins -= OnRoundBegins;
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Every round the engine begins starts the level's play. While a result window hides this
	/// screen, the battle is over and nothing is started.
	/// </summary>
	private void OnRoundBegins (int round)
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}
		player1Name.text = Localizator.Translate (UFE.config.player1Character.characterName);
		player2Name.text = Localizator.Translate (UFE.config.player2Character.characterName);
		UpdateBars ();
		LevelManager.instance.LevelStarted ();
	}

	void Update ()
	{
		if (UFE.GetPlayer1ControlsScript () == null) {
			return;
		}
		UpdateBars ();
		if (LevelManager.instance.IsLevelOnTime ()) {
			float timeLeft = UFE.RoundTimeLeft ();
			timerText.text = Mathf.Ceil (timeLeft).ToString ();
			if (timeLeft > 0) {
				timeOutReported = false;
			} else if (!timeOutReported) {
				timeOutReported = true;
				LevelManager.instance.OnRoundTimeEnds ();
			}
		}
		// The score counts only while the fighters may play.
		if (scoreTimerRunning && !UFE.config.lockInputs) {
			ShowScore (LevelManager.instance.CountLevelScore ());
		}
	}

	public void StartScoreTimer ()
	{
		scoreTimerRunning = true;
	}

	public void StopScoreTimer ()
	{
		scoreTimerRunning = false;
	}

	public void ResetScoreBar ()
	{
		ShowScore (LevelManager.instance.MaxScoreCount ());
	}

	private void ShowScore (int score)
	{
		int maxScore = LevelManager.instance.MaxScoreCount ();
		scoreText.text = score.ToString ();
		scoreBar.ResizeWidth (maxScore > 0 ? (float)score / maxScore : 0f);
	}

	public void UpdateBars ()
	{
		UpdateLifeBar (player1LifeBar, player1Life, UFE.config.player1Character);
		UpdateLifeBar (player2LifeBar, player2Life, UFE.config.player2Character);
	}

	private void UpdateLifeBar (Image bar, Text lifeText, CharacterInfo character)
	{
		float share = character.lifePoints > 0 ? character.currentLifePoints / character.lifePoints : 0f;
		Utilities.SetElementWidth (bar, lifeBarWidth * share);
		lifeText.text = Mathf.Ceil (character.currentLifePoints).ToString ();
	}

	/// <summary>
	/// Shows the wins of a best-of level: the first p1Wins icons of player 1 and p2Wins of player 2.
	/// </summary>
	public void UpdateWinIcons (int p1Wins, int p2Wins)
	{
		for (int i = 0; i < player1WinIcons.Length; i++) {
			player1WinIcons [i].SetActive (i < p1Wins);
		}
		for (int i = 0; i < player2WinIcons.Length; i++) {
			player2WinIcons [i].SetActive (i < p2Wins);
		}
	}

	/// <summary>
	/// onShown runs once the message has been on screen for timeOutMessageTime.
	/// </summary>
	public void ShowTimeOutMessage (Action onShown)
	{
		StartCoroutine (ShowTimeOut (onShown));
	}

	private IEnumerator ShowTimeOut (Action onShown)
	{
		timeOutMessage.SetActive (true);
		yield return new WaitForSeconds (timeOutMessageTime);
		timeOutMessage.SetActive (false);
		onShown ();
	}
}
