/*
 * Drives one single-player fight level. StartGame loads the level's stage, timer and opponent into
 * the fighting engine config and subscribes to round events. The round-end callbacks then decide,
 * by level type, whether to start another round, bring in the next opponent, or finish with a win
 * or loss window. Level types come from the level data: timed (levelTime > 0), best-of (winsNeeded
 * > 1) and survival (several opponent ids), plus restrictions that disable punch, kick, super hit
 * or block. Score is computed per round from remaining life and remaining time, summed across
 * rounds, and compared with the level's thresholds to award stars.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FENLEDEX;
using Analytics;
using UnityEngine;

public class LevelManager
{
	public int currentRound { get; set; }
	public int difficultyLevel{ get; set; }
	/// <summary>
	/// Score preset for each round before it is played; it seeds every scoreArray slot and sets
	/// maxScoreCount.
	/// </summary>
	private const int SCORE_COUNT_FOR_ROUND = 20000;
	private static LevelManager mInstance = null;
	public string currentLevelID { get; set; }
	public int stageID { get; private set;}
	public int levelID { get; private set;}
	
	private LevelData levelData;
	private CharacterManager opponentManager;
	private int player1WinsCount = 0;
	private int player2WinsCount = 0;
	private int opponentIndex = 0;
	/// <summary>
	/// Per-level attack counters, reset by SetCurrentLevelID and sent with the analytics event.
	/// </summary>
	public int KickCount = 0, PunchCount = 0, SuperPunchCount = 0;	
	/// <summary>
	/// -1 means not yet computed. LoadSelectedLevelInfo resets it for each level, and CountLevelScore
	/// sets it on its first call for that level.
	/// </summary>
	private ObscuredFloat totalLeveTime = - 1;
	/// <summary>
	/// Time.time at the start of the current round, used to measure elapsed time in
	/// CountLevelScore.
	/// </summary>
	private float levelStartedAt;
	/// <summary>
	/// One-based number of the round being scored; OnRoundBegins increments it and CountLevelScore
	/// writes to index scoreRoundIndex - 1.
	/// </summary>
	private int scoreRoundIndex = 0;
	/// <summary>
	/// One score per expected round, preset to SCORE_COUNT_FOR_ROUND and overwritten as rounds are
	/// scored.
	/// </summary>
	private List<int> scoreArray;
	private GameObject outroTimerObject;
	private CountDownTimer outroTimer;
	private LevelsConfig levelsConfig;
	private int maxScoreCount;
	
	public static LevelManager instance {
		get {
			if (mInstance == null) {
				mInstance = new LevelManager ();
			}
			return mInstance;
		}
	}
	
	public void ResetData() {

		UFE.OnRoundEnds -= OnRoundEnds;
		UFE.OnRoundBegins -= OnRoundBegins;
	}
	public void SetCurrentLevelID(string levelId, int _stageID, int _levelIndex) {
		currentLevelID = levelId;
		stageID = _stageID;
		levelID = _levelIndex;
		KickCount = PunchCount = SuperPunchCount = 0;
	}
	
	/// <summary>
	/// With repliedRound true the same level restarts without subscribing events, reloading the
	/// level or recreating the opponent; round, index and win counters and the player character are
	/// reset either way, and each call withdraws an energy point.
	/// </summary>
	public void StartGame (bool repliedRound = false)
	{
		// When no local storage exists yet it is initialized here, so a level can start outside
		// the usual startup path.
		if (LocalStorage.Instance == null) {
			InitializationScript.TestLocalStorageInitialization ();
			
			LocalStorage.Instance.Init ();
		}
		if (LocalStorage.Instance.IsNoLocationsLoaded()) {
			LocalStorage.Instance.LoadLocationsFromJSON ();
		}
		if (currentLevelID == null)
			currentLevelID = "level_1_2";
		
		currentRound = 1;
		opponentIndex = 0;
		scoreRoundIndex = 0;
		
		SetUserCharaterData ();
		if (!repliedRound) {
			// These handlers are removed only by ResetData, so each non-replay start adds another
			// pair unless ResetData ran first.
			UFE.OnRoundBegins += OnRoundBegins;
			UFE.OnRoundEnds += OnRoundEnds;
			
			LoadSelectedLevelInfo ();
			
			SetOpponentData ();
		}
		
		player1WinsCount = 0;
		player2WinsCount = 0;
		UserDataManager.Instance.WithdrawEnergyPoint();
	}
	public void LevelStarted() {
		levelStartedAt = Time.time;
		BattleGuiScript.instance.StartScoreTimer ();
		UFE.config.lockInputs = false;
		UFE.config.lockMovements = false;
		
	}
	
	/// <summary>
	/// The number of scored rounds is winsNeeded when above 1, else the opponent count when above
	/// 1, else 1. Example: winsNeeded 3 gives three slots and maxScoreCount 60000; a survival level
	/// with 4 opponents gives four slots and 80000.
	/// </summary>
	private void LoadSelectedLevelInfo ()
	{
		levelData = LocalStorage.Instance.GetLevelById (currentLevelID);
		StageOptions stageOptions = new StageOptions ();
		RoundOptions roundOptions = new RoundOptions ();
		LevelModel levelModel = LocalStorage.Instance.GetLevelModelById (levelData.levelModelId);
		
		GameObject prefab = Resources.Load<GameObject> (levelModel.prefabName);		
		stageOptions.prefab = prefab;
		// boundaries needs at least two entries, left then right.
		stageOptions.leftBoundary = levelModel.boundaries [0];
		stageOptions.rightBoundary = levelModel.boundaries [1];
		
		// A levelTime of zero or less means the round has no timer.
		if (levelData.levelTime > 0) {
			roundOptions.hasTimer = true;
			roundOptions.timer = levelData.levelTime;
		} else {
			roundOptions.hasTimer = false;
			roundOptions.timer = 0;
		}
		
		UFE.config.selectedStage = stageOptions;
		UFE.config.roundOptions = roundOptions;
		int rounesCount = 1;
		if (levelData.winsNeeded > 1) {
			rounesCount = levelData.winsNeeded;
		} else if (levelData.charactersIds.Length > 1) {
			rounesCount = levelData.charactersIds.Length;
		}
		scoreArray = new List<int> ();
		for (int i=0; i<rounesCount; i++) {
			scoreArray.Add (SCORE_COUNT_FOR_ROUND);
		}
		maxScoreCount = rounesCount*SCORE_COUNT_FOR_ROUND;
		// Forces CountLevelScore to recompute the total time for this level.
		totalLeveTime = -1;
	}
	
	/// <summary>
	/// Runs at each round start: sets the life limit from lifePercent and disables the punch or
	/// kick button when restricted; buttons are only switched off here, never back on.
	/// </summary>
	private void SetRestrictions ()
	{
		UserDataManager.Instance.SetLifeLimitForCharacter (levelData.lifePercent);
		if (HasRestriction (LevelRestrictions.NO_HANDS)) {
			ControlFreakButtonsManager.SetPunchButtonState(false);			
		}
		if (HasRestriction (LevelRestrictions.NO_LEGS)) {
			ControlFreakButtonsManager.SetKickButtonState(false);			
		}
		
		ControlFreakButtonsManager.UpdateSuperPunchButtonState();
		
	}
	
	public void OnRoundTimeEnds() {
		UFE.config.lockMovements = true;
		UFE.config.lockInputs = true;
		
		// The round ends only after the time-out message finishes, through OnTimeOutMessageShown.
		BattleGuiScript.instance.ShowTimeOutMessage (OnTimeOutMessageShown);
	}
	
	private void OnTimeOutMessageShown ()
	{
		UFE.GetPlayer1ControlsScript ().EndRound ();						
	}
	
	public void OnRoundBegins (int round)
	{
		// The first round begin moves the index from 0 to 1, the first scoreArray slot.
		scoreRoundIndex ++;
		levelStartedAt = Time.time;
		SetRestrictions ();
		Debug.Log ("--- OnRoundBegins ---");
	}
	
	/// <summary>
	/// Timed levels are handled first: if time ran out, a best-of level counts a win for player 2
	/// and any other level is a loss; otherwise the winner is counted as usual. Untimed levels test
	/// survival before best-of, while timed ones test best-of first, so a level with both settings
	/// follows whichever branch its timer selects.
	/// </summary>
	public void OnRoundEnds (CharacterInfo winner, CharacterInfo loser)
	{
		UFE.config.lockMovements = true;
		UFE.config.lockInputs = true;
		
		if (levelData.levelTime > 0) {
			if (UFE.RoundTimeLeft () <= 0) {
				if (levelData.winsNeeded > 1) {
					player2WinsCount++;
					ProcessMultipleRoundEnds();					
				} else if (levelData.charactersIds.Length > 1) {
					Player1LoseGame();									
				} else {
					Player1LoseGame();					
				}					
			} else {
				if (levelData.winsNeeded > 1) {
					if (winner == UFE.GetPlayer1()) {
						player1WinsCount++;					
					} else {
						player2WinsCount++;
					}
					ProcessMultipleRoundEnds();					
				} else if (levelData.charactersIds.Length > 1) {
					ProcessSurvivalRoundEnds (winner, loser);							
				} else if (winner == UFE.GetPlayer1()) {
					Player1WinGame();
				} else {
					Player1LoseGame();
				}				
			}
			return;
		} else if (levelData.charactersIds.Length > 1) {
			ProcessSurvivalRoundEnds (winner, loser);					
			return;
		} else if (levelData.winsNeeded > 1) {
			if (winner == UFE.GetPlayer1()) {
				player1WinsCount++;					
			} else {
				player2WinsCount++;
			}
			ProcessMultipleRoundEnds();			
			return;
		} else if (winner == UFE.GetPlayer1()) {
			Player1WinGame();
		} else {
			Player1LoseGame();					
		}
		
		// Only an untimed single-fight level reaches the analytics event; every other branch has
		// already returned.
		Dictionary<string, string> data = new Dictionary<string, string>();

		int score = CountLevelScore();
		data.Add("user", SystemInfo.deviceUniqueIdentifier);			
		data.Add("level", currentLevelID);
		data.Add("userWinner", (winner== UFE.GetPlayer1()).ToString());			
		data.Add("winnerLife", winner.currentLifePoints.ToString());			
		data.Add("score", score.ToString());
		// Stars equal the number of the level's thresholds that the score reaches.
		data.Add("stars", GetWonStarsCount (currentLevelID, score).ToString());			
		data.Add("kick,punch,superPunch", string.Format ("{0},{1},{2}", KickCount, PunchCount, SuperPunchCount));
		data.Add("characterName", UFE.GetPlayer1().characterName);			
		Flurry.Instance.LogEvent ("Battle Result", data);
	}

	private void ProcessMultipleRoundEnds() {
		BattleGuiScript.instance.UpdateWinIcons (player1WinsCount, player2WinsCount);
		// Fighting continues while neither side has reached winsNeeded, with gauges and super
		// punch timers cleared for the new round. Example: winsNeeded 2 with counts 1 and 1 starts
		// another round; counts 2 and 1 end in a win.
		if (player1WinsCount < levelData.winsNeeded && player2WinsCount < levelData.winsNeeded) {
			UFE.GetPlayer1ControlsScript().NewRound();			
			UFE.config.player1Character.currentGaugePoints = 0;
			UFE.config.player2Character.currentGaugePoints = 0;
			UFE.GetPlayer1ControlsScript().StopSuperPunchTimer();
			UFE.GetPlayer2ControlsScript().StopSuperPunchTimer();
			ControlFreakButtonsManager.UpdateSuperPunchButtonState();
		} else if (player1WinsCount >= levelData.winsNeeded) {
			Player1WinGame();			
		} else {
			Player1LoseGame();
		}				
	}
	
	/// <summary>
	/// In survival, a loss by player 1 ends the level at once. Each opponent defeat advances
	/// opponentIndex, and beating the last id wins; otherwise the screen fades and the next
	/// opponent is brought in.
	/// </summary>
	private void ProcessSurvivalRoundEnds(CharacterInfo winner, CharacterInfo loser) {
		if (loser == UFE.GetPlayer1 ()) {
			Player1LoseGame ();			
		} else {
			opponentIndex ++;
			
			if (opponentIndex > levelData.charactersIds.Length - 1) {
				Player1WinGame();
			} else {
				// The round counter and control resets run in this callback after the fade, not
				// immediately.
				CameraFade.StartAlphaFade (Color.black, false, 1.0f, 2f, () => {					
					currentRound ++;

					UFE.GetPlayer1ControlsScript().ResetData(0, true);	
					UFE.GetPlayer2ControlsScript().ResetData(0, true);	
					
					CastNewRound();																
				});
				
				// On timed levels the timer resumes right away, while the fade is still running.
				if (levelData.levelTime > 0) {
					UFE.PlayTimer();					
				}				
			}
		}				
	}
	
	/// <summary>
	/// Destroys the current opponent, loads the data at opponentIndex, creates and wires the new
	/// one, and keeps input locked until the survival round starts.
	/// </summary>
	private void CastNewRound ()
	{
		UnityEngine.Object.Destroy(UFE.opponentObject);
		
		SetOpponentData ();
		
		UFE.CreateOpponent ();				
		UFE.GetGamera ().SetPlayer2 ();
		UFE.RestoreDependencies ();					
		UFE.config.lockInputs = true;
		UFE.config.lockMovements = true;
		
		UFE.GetPlayer1ControlsScript().StopSuperPunchTimer();
		UFE.GetPlayer2ControlsScript().StopSuperPunchTimer();
		
		UFE.GetPlayer1ControlsScript().StartNewSurvivalRound ();								
	}
	
	/// <summary>
	/// StartGame(true) sets opponentIndex back to 0, so the following CastNewRound rebuilds the
	/// first opponent.
	/// </summary>
	public void ReplyRound ()
	{
		player1WinsCount = 0;
		player2WinsCount = 0;
		BattleGuiScript.instance.UpdateWinIcons (player1WinsCount, player2WinsCount);
		ControlFreakButtonsManager.ShowControlFreakButtons (true);
		StartGame (true);		
		CastNewRound ();						

		UFE.GetPlayer1ControlsScript().ResetData(0, true);	

		UFE.GetPlayer1ControlsScript().myInfo = UFE.config.player1Character;
		UFE.GetPlayer2ControlsScript().myInfo = UFE.config.player2Character;

		BattleGuiScript.instance.ResetScoreBar ();
	}
	
	public void PlayerDied (CharacterInfo winner, CharacterInfo loser)
	{
		OnRoundEnds (winner, loser);
	}
	
	
	private void Player1WinGame ()
	{				
		onPlayedOutroPlayed ();
	}
	
	private void Player1LoseGame ()
	{
		onOpponentOutroPlayed ();
	}
	
	public void RealivePlayer ()
	{
		UFE.GetPlayer1ControlsScript().LivedUpCharacter ();		
		BattleGuiScript.instance.UpdateBars ();		
		UFE.config.lockInputs = false;
		UFE.config.lockMovements = false;
	}
	
	private void onPlayedOutroPlayed ()
	{
		BattleGuiScript.instance.StopScoreTimer ();
		// The score is computed here and again for the victory window, each time with the current
		// elapsed time.
		UserDataManager.Instance.SetLevelAsWon(currentLevelID, CountLevelScore());
		
		ControlFreakButtonsManager.ShowControlFreakButtons (false);
		VictoryWindowScript.ShowMenu (BattleGuiScript.instance.canvas, currentLevelID, CountLevelScore() );
	}
	
	private void onOpponentOutroPlayed ()
	{
		BattleGuiScript.instance.StopScoreTimer ();
		UFE.config.lockInputs = true;
		UFE.config.lockMovements = true;

		ControlFreakButtonsManager.ShowControlFreakButtons (false);
		LoseWindowScript.ShowMenu (BattleGuiScript.instance.canvas, currentLevelID);
	}
	
	public bool NeedToFireFinalRoundMessage ()
	{
		return false;
	}
	
	public bool IsLevelOnTime ()
	{
		return (levelData.levelTime > 0);
	}
	
	public bool IsMultipleLevelsType ()
	{
		return (levelData.winsNeeded > 1);
	}
	
	public bool IsSurvivalLevelsType ()
	{
		return (levelData.charactersIds.Length > 1);
	}
	
	public bool IsWithRestrictionsLevelsType ()
	{
		return (levelData.restrictions.Length > 0);
	}
	
	public bool IsButton1Enabled{
		get{ 
			if (!IsWithRestrictionsLevelsType ()) {
				return true;
			} else {
				return !HasRestriction (LevelRestrictions.NO_HANDS);
			}
		}
	}
	
	public bool IsButton2Enabled{
		get{ 
			if (!IsWithRestrictionsLevelsType ()) {
				return true;
			} else {
				return !HasRestriction (LevelRestrictions.NO_LEGS);
			}
		}
	}
		
	public bool IsButton3Enabled{
		get{ 
			if (!IsWithRestrictionsLevelsType ()) {
				return true;
			} else {
				return !HasRestriction (LevelRestrictions.NO_SUPER_HIT);
			}
		}
	}
	
	public bool IsSuperPunchAvailableInThisLevel ()
	{
		return !HasRestriction (LevelRestrictions.NO_SUPER_HIT); 
	}
	
	/// <summary>
	/// Linear scan by exact string match; false when restrictions is empty.
	/// </summary>
	private bool HasRestriction (string restriction) 
	{
		for (int i = 0; i < levelData.restrictions.Length; i++) { 
			if (levelData.restrictions[i] == restriction) { 
				return true;
			}
		}
		return false;
	}
	
	public bool CanUseBlockInLevel ()
	{
		if (!IsWithRestrictionsLevelsType ()) {
			return true;
		} else {
			return !HasRestriction (LevelRestrictions.NO_BLOCK);
		}
	}
	
	/// <summary>
	/// P1Button1 follows NO_HANDS, P1Button4 follows NO_LEGS and P1Button3 follows NO_SUPER_HIT;
	/// any other name is reported as disabled.
	/// </summary>
	public bool IsButtonByNameEnabled (string buttonName)
	{
		switch (buttonName) {
			case "P1Button1":
				return IsButton1Enabled;					
			case "P1Button4":				
				return IsButton2Enabled;					
			case "P1Button3":				
				return IsButton3Enabled;					
			default:
				return false;
		}			
	}
	
	private void SetUserCharaterData ()
	{
		UserDataManager.Instance.GetCharacterManager().SetUserCharacterData();
		UFE.config.player1Character = UserDataManager.Instance.GetCharacterInfo ();
	}
	
	private void SetOpponentData ()
	{
		if (opponentManager == null) {
			opponentManager = new CharacterManager (false);
		}
		
		// opponentIndex has to lie within charactersIds.
		CharacterData characterData = LocalStorage.Instance.GetCharacterById (levelData.charactersIds [opponentIndex]);
		opponentManager.SetCharacterData (characterData);
		opponentManager.SetCharacterNameId(levelData.charactersIds[opponentIndex]);
		opponentManager.SetOpponentSpecificData (characterData);
		
		UFE.config.player2Character = opponentManager.GetCharacterInfo ();
	}
	
	private bool GetRandomBoolValue ()
	{
		// A draw in [0, 2) below 1 gives an even chance of true.
		return UnityEngine.Random.Range (0.0f, 2.0f) < 1;
	}

	/// <summary>
	/// Round score = life ratio × first constant + remaining-time ratio × second constant. Example
	/// with constants 10000 and 10000: life 60 of 100 gives scoreA 6000; a 90 s timer with 30 s
	/// played gives needLeft 60 and scoreB 60/90×10000 ≈ 6666, so the round scores 12666. Past the
	/// total time scoreB turns negative.
	/// </summary>
	public int CountLevelScore ()
	{
		if (levelsConfig == null) {			
			levelsConfig = GameConfigManager.Instance.GetGameConfig().levelsConfig;
		}

		if (totalLeveTime == -1) {
			// Untimed levels score time against 99 seconds.
			totalLeveTime = 99;
			if (levelData.levelTime > 0) {
				totalLeveTime = (int)levelData.levelTime;				
			}
		}
				
		int scoreA = (int)(UFE.config.player1Character.currentLifePoints/(float)UFE.config.player1Character.lifePoints*(int)levelsConfig.starsFormulaConstants[0]);
		int levelPlayedTime = (int)(Time.time - levelStartedAt);
		float needLeft = totalLeveTime - levelPlayedTime;
		float scoreB = (needLeft) / totalLeveTime*(int)levelsConfig.starsFormulaConstants[1]; 
		int roundScore = scoreA + (int)scoreB;
		
		// Unscored rounds keep their preset value. If scoreRoundIndex is 0 or past the list, the
		// write throws and is logged, and the total is summed from the list unchanged.
		try {
			scoreArray[scoreRoundIndex-1] = roundScore;
		} catch (Exception) {
			Debug.Log ("CountLevelScore Error!!! | scoreArray wrong index");
		}
		int levelScore = 0;
		for (int i=0; i<scoreArray.Count; i++) {
			levelScore += scoreArray [i];
		}
		if (levelScore < 0) {
			levelScore = 0;
		}
					
		return levelScore;		
	}
	
	public int MaxScoreCount ()
	{
		return maxScoreCount;
	}
	
	/// <summary>
	/// Looks the level up by id, so it works for any level, not just the current one.
	/// </summary>
	public int GetWonStarsCount (string levelID, int score)
	{
		LevelData levelData = LocalStorage.Instance.GetLevelById (levelID);
		int starsCount = 0;
		for (int i=0; i<levelData.starsRewards.Length; i++) {
			if (score >= levelData.starsRewards[i]) {
				starsCount ++;				
			}
		}				
		return starsCount;
	}
	
	public CharacterManager GetOpponentCharacterManager ()
	{
		return opponentManager;
	}
	
}
