/*
 * Draws and drives the in-match HUD of a two-player fighting game with Unity's legacy GUIText
 * objects and immediate-mode OnGUI. Awake subscribes OnGameEnds, OnRoundEnds, OnHit and OnMove to
 * UFE events. OnGameBegins seeds the life values, creates the name, timer and info texts and sets
 * isRunning. DoFixedUpdate then slides alerts into place, drains the displayed life and toggles
 * pause. OnGUI draws the pause menus, the end menu, round markers, input history and bars on a
 * 1280x720 reference layout that SetResolution scales to the screen. isRunning gates input
 * recording, fixed updates and HUD drawing; game end, connection loss and returning to the main
 * menu all clear it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class GUIScript : UFEUpdate{
	
	/// <summary>
	/// Assigned to GUI.skin at the start of every OnGUI call; the label font size is then written
	/// on this same skin each call (14 in the specials view, 20 otherwise).
	/// </summary>
	public GUISkin customSkin;
	
	private CharacterInfo player1;
	
	/// <summary>
	/// Positions of the instantiated GUIText prefabs, given in screen-fraction coordinates where
	/// 0..1 spans the screen.
	/// </summary>
	private Vector2 player1NameLocation;
	private Vector2 player1AlertLocation;
	private TextAnchor player1Anchor;
	
	/// <summary>
	/// Displayed life, which DoFixedUpdate drains toward the character's current life. TotalLife is
	/// the starting life and serves as the bar's denominator.
	/// </summary>
	private float player1TargetLife;
	private float player1TotalLife;
	
	private GameObject player1AlertGO;
	private GameObject player1NameGO;
	
	/// <summary>
	/// Won-round counts are reset in OnGameBegins and incremented in OnRoundEnds, and OnGUI draws
	/// one marker per won round.
	/// </summary>
	private int player1Rounds;
	
	
	private CharacterInfo player2;
	
	private Vector3 player2NameLocation;
	private Vector3 player2AlertLocation;
	private TextAnchor player2Anchor;
	
	private float player2TargetLife;
	private float player2TotalLife;
	
	private GameObject player2AlertGO;
	private GameObject player2NameGO;
	
	private GameObject infoGO;
	private GameObject timerGO;
				
	private int player2Rounds;
	
	private GameObject mainAlertGO;
	private Vector2 mainAlertLocation;
	
	/// <summary>
	/// showEndMenu is set by OnGameEnds and cleared by the end-menu buttons; showControls and
	/// showSpecials pick which pause panel is shown.
	/// </summary>
	private bool showEndMenu;
	private bool showControls;
	private bool showSpecials;
	private bool isRunning;

	/// <summary>
	/// Each entry holds the icons pressed in one OnInput call. OnInput trims the list when it
	/// reaches 13, so at most 12 rows are kept.
	/// </summary>
	private List<Texture[]> player1ButtonPresses = new List<Texture[]>(12);
	private List<Texture[]> player2ButtonPresses = new List<Texture[]>(12);
	private bool showInputs = true;

	/// <summary>
	/// Subscribing in Awake means round and game end handling and hit sounds work as soon as the
	/// object exists.
	/// </summary>
	void Awake() {
		UFE.OnGameEnds += OnGameEnds;
		UFE.OnRoundEnds += OnRoundEnds;
		UFE.OnHit += OnHit;
		UFE.OnMove += OnMove;
	}

	/// <summary>
	/// Stores both characters and places their names at the top corners, anchored toward the screen
	/// edges.
	/// </summary>
	void OnGameBegins(CharacterInfo player1, CharacterInfo player2, StageOptions stage){

		this.player1 = player1;
		player1TargetLife = player1.lifePoints;
		player1TotalLife = player1.lifePoints;
		player1NameLocation = new Vector2(0.02f, 0.93f);
		player1AlertLocation = new Vector2(0.06f, 0.76f);
		player1Anchor = TextAnchor.UpperLeft;
		player1NameGO = CreateText(player1.characterName, UFE.config.guiOptions.characterNameFont, 1, player1NameLocation, player1Anchor);
		
		
		this.player2 = player2;
		player2TargetLife = player2.lifePoints;
		player2TotalLife = player2.lifePoints;
		player2NameLocation = new Vector2(0.98f, 0.93f);
		player2AlertLocation = new Vector2(0.94f, 0.76f);
		player2Anchor = TextAnchor.UpperRight;
		player2NameGO = CreateText(player2.characterName, UFE.config.guiOptions.characterNameFont, 1, player2NameLocation, player2Anchor);
		
		mainAlertLocation = new Vector2(0.5f, 0.6f);
		
		// The timer text exists only when rounds have a timer, so timerGO may stay null and
		// OnTimer checks for that.
		if(UFE.config.roundOptions.hasTimer){
			Vector2 timerLocation = new Vector2(0.50f, 0.96f);
			timerGO = CreateText(UFE.config.roundOptions.timer.ToString(), UFE.config.guiOptions.menuFontBig, 0.8f, timerLocation, TextAnchor.MiddleCenter);
		}

		infoGO = new GameObject("Info");
		infoGO.AddComponent("GUIText");
		GUIText infoText = infoGO.GetComponent<GUIText>();
		// Offsets are given on the 1280x720 reference and scaled; at 1920x1080, x = 960 - 52*1.5 =
		// 882 and y = 1080 - 45*1.5 = 1012.5.
		infoText.pixelOffset = new Vector2(Screen.width / 2 -  52 * (Screen.width / 1280f), Screen.height - 45* (Screen.height / 720f));
		infoText.alignment = TextAlignment.Center;
		infoText.text = "ESC - Menu";
		infoText.color = Color.white;


		isRunning = true;

		// Counters and histories are reset so a rematch starts empty.
		player1Rounds = 0;
		player2Rounds = 0;

		player1ButtonPresses.Clear();
		player2ButtonPresses.Clear();
	}

	
	/// <summary>
	/// The timer shows whole seconds; for example, 59.6 is displayed as "60".
	/// </summary>
	void OnTimer(float timer){
		if(timerGO != null){
			timerGO.guiText.text = Mathf.Round(timer).ToString();
		}
	}


	/// <summary>
	/// Collects the active icon of each reference and skips those without one. Any player number
	/// other than 1 is recorded for player 2.
	/// </summary>
	void OnInput(InputReferences[] inputReferences, int player) {

		// If no game is running then quit
		if(!isRunning) return;

		// Check for nulls
		if(inputReferences == null || inputReferences.Length == 0) return;

		List<Texture2D> inputTextures = new List<Texture2D>();

        foreach (InputReferences inputReference in inputReferences)
        {
        	if(inputReference.activeIcon != null){
				inputTextures.Add(inputReference.activeIcon);
        	}
        }

        if(player == 1){
        	if(inputTextures.Count > 0){
				player1ButtonPresses.Add(inputTextures.ToArray());
        	}

        	// At most one row is added per call, so the count reaches 13 at most before the oldest
        	// row is dropped, leaving 12.
        	if(player1ButtonPresses.Count >= 13){
        		player1ButtonPresses.RemoveAt(0);
        	}

        }else{
        	if(inputTextures.Count > 0){
        		player2ButtonPresses.Add(inputTextures.ToArray());
        	}

        	if(player2ButtonPresses.Count >= 13){
        		player2ButtonPresses.RemoveAt(0);
        	}
        }
	}
	
	/// <summary>
	/// Stops the HUD and shows the end menu. mainAlertGO is kept so the final message stays visible
	/// until an end-menu button destroys it.
	/// </summary>
	void OnGameEnds(CharacterInfo winner, CharacterInfo loser){
		showEndMenu = true;
		isRunning = false;
		Destroy(player1NameGO);
		Destroy(player2NameGO);
		Destroy(infoGO);
		Destroy(timerGO);
		SoundController.PlayOneShot("Gong", 1);
	}
	
	
	/// <summary>
	/// Removes any player alerts still on screen and clears both input histories at the start of
	/// each round.
	/// </summary>
	void OnRoundBegins(int round){
		if(player1AlertGO != null){
			Destroy(player1AlertGO);
		}
		
		if(player2AlertGO != null){
			Destroy(player2AlertGO);
		}

		player1ButtonPresses.Clear();
		player2ButtonPresses.Clear();

	}
	
	/// <summary>
	/// Any winner not equal to player1 is credited to player2.
	/// </summary>
	void OnRoundEnds(CharacterInfo winner, CharacterInfo loser){
		if(winner.Equals(player1)){
			player1Rounds++;
		}else{
			player2Rounds++;
		}

		SoundController.PlayOneShot("Gong", 1);
	}


	void OnMove(MoveInfo move, CharacterInfo player) {

	}

	
    /// <summary>
    /// Player alerts spawn 0.1 further out than their rest position and are slid back by
    /// DoFixedUpdate. Player 1 starts at x = -0.04 and moves to 0.06; player 2 starts at 1.04 and
    /// moves to 0.94. Each lasts 2 seconds.
    /// </summary>
    void OnNewAlert(string alertMsg, CharacterInfo player){
		if(player == player1){
			Vector3 handleAlert = player1AlertLocation;
			handleAlert.x -= 0.1f;
			player1AlertGO = CreateAlert(player1AlertGO, alertMsg, 2, handleAlert, player1Anchor);
			
		}else if(player == player2){
			Vector3 handleAlert = player2AlertLocation;
			handleAlert.x += 0.1f;
			player2AlertGO = CreateAlert(player2AlertGO, alertMsg, 2, handleAlert, player2Anchor);
			
		}else{
			// Messages not tied to a player use the centre position with z set to 1 and are never
			// tweened. Messages containing "Round" last 2 s, the localized fight text lasts 1 s,
			// and anything else lasts 60 s.
			if(alertMsg.IndexOf("Round") != -1){
				Vector3 handleAlert = mainAlertLocation;
				handleAlert.z = 1;
				mainAlertGO = CreateAlert(mainAlertGO, alertMsg, 2, handleAlert, TextAnchor.MiddleCenter);
				
			}else if(alertMsg == UFE.config.selectedLanguage.fight){
				Vector3 handleAlert = mainAlertLocation;
				handleAlert.z = 1;
				mainAlertGO = CreateAlert(mainAlertGO, alertMsg, 1, handleAlert, TextAnchor.MiddleCenter);
				
			}else{
				Vector3 handleAlert = mainAlertLocation;
				handleAlert.z = 1;
				mainAlertGO = CreateAlert(mainAlertGO, alertMsg, 60, handleAlert, TextAnchor.MiddleCenter);
				
			}
		}
	}
	
	


	void OnLifePointsChange(float newLife, CharacterInfo player){

	}
	


	/// <summary>
	/// Head hits always play the face sound. Otherwise the animation clip name is checked
	/// case-sensitively, first for "Elbow" and then for "Kick", so a clip containing both plays the
	/// elbow sound.
	/// </summary>
	void OnHit(HitBox strokeHitBox, MoveInfo move, CharacterInfo hitter){
		if(strokeHitBox.bodyPart == BodyPart.head){
			SoundController.PlayOneShot("Face_Hit", 1);

		}else{
			if(move.animationClip.name.Contains("Elbow")){
				SoundController.PlayOneShot("elbow", 1);

			}else if(move.animationClip.name.Contains("Kick")){
				SoundController.PlayOneShot("punch_hit_heavy", 1);

			}else{
				SoundController.PlayOneShot("punch_hit_light", 1);
			}
		}
	}
	
	override public void DoFixedUpdate(){
		if(!isRunning) return;

		// Each step moves an alert Time.fixedDeltaTime*15 of its remaining distance, for example
		// 0.3 with a 0.02 s step.
		if(player1AlertGO != null){
			GOTween(player1AlertGO, player1AlertLocation, 15);
		}
		
		if(player2AlertGO != null){
			GOTween(player2AlertGO, player2AlertLocation, 15);
		}
		
		// Displayed life drains at 500 points per second, which is 10 points per 0.02 s step. If
		// it overshoots, or the current life rises, the next check snaps it up to the current
		// value, so it never stays below.
		if(player1TargetLife > UFE.config.player1Character.currentLifePoints){
			player1TargetLife -= 500 * Time.fixedDeltaTime;
		}
		
		if(player1TargetLife < UFE.config.player1Character.currentLifePoints){
			player1TargetLife = UFE.config.player1Character.currentLifePoints;
		}
		
		if(player2TargetLife > UFE.config.player2Character.currentLifePoints){
			player2TargetLife -= 500 * Time.fixedDeltaTime;
		}
		
		if(player2TargetLife < UFE.config.player2Character.currentLifePoints){
			player2TargetLife = UFE.config.player2Character.currentLifePoints;
		}

		
		AbstractInputController player1Controller = UFE.GetPlayer1Controller();
		AbstractInputController player2Controller = UFE.GetPlayer2Controller();

		// && binds tighter than ||, so each controller's null, ready and Start checks are grouped.
		// A Start press from either player toggles pause.
		if(player1Controller != null && player1Controller.isReady && player1Controller.GetButtonDown(ButtonPress.Start) ||
			player2Controller != null && player2Controller.isReady && player2Controller.GetButtonDown(ButtonPress.Start)){
			UFE.PauseGame(!UFE.isPaused());
		}
	}
	
	/// <summary>
	/// OnGUI runs for both layout and repaint events, so the GUILayout calls made must match
	/// between them within a frame.
	/// </summary>
	void OnGUI(){
		GUI.skin = customSkin;
		if(showSpecials){	
			GUI.skin.label.fontSize = 14;
		}else{
			GUI.skin.label.fontSize = 20;
		}

		// The controls or specials panel replaces the options panel while showControls is set. The
		// end menu below is drawn independently of both.
		if(showControls && UFE.isPaused()){

			GUI.BeginGroup(new Rect(Screen.width /2 - 500 /2, Screen.height /2 - 400 /2, 500, 400));
				GUI.Box(new Rect(0,0,500,400), "Options");

				GUI.BeginGroup(new Rect(15,0,480,400));
					// Reserves a 25-pixel strip so the content starts below the box title.
					GUILayoutUtility.GetRect(1, 25, GUILayout.Width(470));
					
					if(showSpecials){
						GUILayout.Label("Fireball - Down, Forward, Punch (any)");
						GUILayout.Label("Dragon Punch - Forward, Down, Forward, Punch (any)");
						GUILayout.Label("Super Fireball - Down, Forward, Down, Forward, Light Punch");
						GUILayout.Label("Super Dragon Punch - Down, Forward, Down, Forward, Medium Punch");
						GUILayout.Label("Custom Combo 1:");
						GUILayout.Label("Light Punch, Light Kick, Medium Kick, Heavy Kick");
						GUILayout.Label("Custom Combo 2:");
						GUILayout.Label("Light Punch, Heavy Dragon Punch");
						GUILayout.Label("Custom Combo 3:");
						GUILayout.Label("Crouching Light Punch, Crouching Light Kick, Crouching Medium Punch,");
						GUILayout.Label("Crouching Medium Kick, Crouching Heavy Kick");
						GUILayout.Label("Custom Combo 4:");
						GUILayout.Label("Crouching Medium Kick, Crouching Heavy Punch, Jump, Medium Kick,");
						GUILayout.Label("Medium Punch, (land) Crouching Heavy Punch, Super Fireball");

					}else{
						GUILayout.BeginHorizontal();
						GUILayout.Label("Player 1");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Player 2");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Controls - W A S D");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Controls - Arrow Keys");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Light Punch - T");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Light Punch - Insert");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Light Kick - G");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Light Kick - Delete");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Medium Punch - Y");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Medium Punch - Home");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Medium Kick - H");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Medium Kick - End");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Heavy Punch - U");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Heavy Punch - Page Up");
						GUILayout.EndHorizontal();

						GUILayout.BeginHorizontal();
						GUILayout.Label("Heavy Kick - J");
						GUILayout.FlexibleSpace(); 
						GUILayout.Label("Heavy Kick - Page Down");
						GUILayout.EndHorizontal();

					}

					// The first button switches between the specials and controls lists. Back
					// clears showControls, which returns to the options panel while the game stays
					// paused.
					GUILayoutUtility.GetRect(1, 5);
					GUILayout.BeginHorizontal();
					if(showSpecials){
						if(GUILayout.Button("Controls")){
							showSpecials = false;
						}
					}else{
						if(GUILayout.Button("Specials")){
							showSpecials = true;
						}
					}
					GUILayout.FlexibleSpace();
					if(GUILayout.Button("Back")){
						showControls = false;
					}
					GUILayout.EndHorizontal();

				GUI.EndGroup();
			GUI.EndGroup();

		} else if(!showEndMenu && UFE.isPaused()){

			// The options panel is 400x320. Its top sits 130 px above the screen centre rather
			// than 160, so it is not exactly centred vertically.
			Rect groupRect = new Rect(Screen.width /2 - 400 /2, Screen.height /2 - 130, 400, 320);
			GUI.BeginGroup(groupRect);
				GUI.Box(new Rect(0,0,400,320), "Options");

				GUI.BeginGroup(new Rect(15,0,380,320));

					GUILayoutUtility.GetRect(1, 40);
					
					GUILayout.BeginHorizontal();
					GUILayout.Label("Sound FX", GUILayout.Width(240));
					if(UFE.GetSoundFX()){
						if(GUILayout.Button("On", GUILayout.Width(120))){
							UFE.SetSoundFX(false);
						}
					}else if(GUILayout.Button("Off", GUILayout.Width(120))){
						UFE.SetSoundFX(true);
					}
					GUILayout.EndHorizontal();
					
					GUILayout.BeginHorizontal();
					GUILayout.Label("Music", GUILayout.Width(240));
					if(UFE.GetMusic()){
						if(GUILayout.Button("On", GUILayout.Width(120))){
							UFE.SetMusic(false);
						}
					}else if(GUILayout.Button("Off", GUILayout.Width(120))){
						UFE.SetMusic(true);
					}
					GUILayout.EndHorizontal();
			
					// Greys out the volume slider while music is off. GUI.enabled is restored
					// afterwards so the later controls stay active.
					if(!UFE.GetMusic()){
						GUI.enabled = false;
					}
					GUILayout.BeginHorizontal();
					GUILayout.Label("Music Volume", GUILayout.Width(240));
					// The slider reads the volume and writes it back on every OnGUI call, within
					// the range 0..1.
					UFE.SetVolume(GUILayout.HorizontalSlider(UFE.GetVolume(), 0, 1, GUILayout.Width(120))); 
					GUILayout.EndHorizontal();
					GUI.enabled = true;

					
					GUILayout.BeginHorizontal();
					GUILayout.Label("Show Inputs", GUILayout.Width(240));
					if(showInputs){
						if(GUILayout.Button("Yes", GUILayout.Width(120))){
							showInputs = false;
						}
					}else if(GUILayout.Button("No", GUILayout.Width(120))){
						showInputs = true;
					}
					GUILayout.EndHorizontal();
					
					GUILayout.BeginHorizontal();
					GUILayout.Label("Player 1 Controller", GUILayout.Width(240));
					if(UFE.GetCPU(1)){
						if(GUILayout.Button("CPU", GUILayout.Width(120))){
							UFE.SetCPU(1, false);
						}
					}else if(GUILayout.Button("Human", GUILayout.Width(120))){
						UFE.SetCPU(1, true);
					}
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
					GUILayout.Label("Player 2 Controller", GUILayout.Width(240));
					if(UFE.GetCPU(2)){
						if(GUILayout.Button("CPU", GUILayout.Width(120))){
							UFE.SetCPU(2, false);
						}
					}else if(GUILayout.Button("Human", GUILayout.Width(120))){
						UFE.SetCPU(2, true);
					}
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
					GUILayout.Label("Debug Info", GUILayout.Width(240));
					if(UFE.config.debugMode){
						if(GUILayout.Button("On", GUILayout.Width(120))){
							UFE.SetDebugMode(false);
						}
					}else if(GUILayout.Button("Off", GUILayout.Width(120))){
						UFE.SetDebugMode(true);
					}
					GUILayout.EndHorizontal();

					GUILayoutUtility.GetRect(1, 5);
						GUILayout.BeginHorizontal();
						
						if(GUILayout.Button("Special Moves", GUILayout.Width(180))){
							showSpecials = true;
							showControls = true;
						}
						GUILayout.FlexibleSpace();
						// When cInput is installed and selected, the class "cGUI" is found by name
						// and its public static parameterless ToggleGUI is invoked through
						// reflection. Otherwise the built-in controls panel opens.
						if(UFE.isCInputInstalled && UFE.config.inputOptions.inputManagerType == InputManagerType.cInput){
							if(GUILayout.Button("Change Controls", GUILayout.Width(180))){
								Type cGUI = UFE.SearchClass("cGUI");
								MethodInfo ToggleGUI = cGUI.GetMethod("ToggleGUI", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new Type[0], null);
								ToggleGUI.Invoke(null, null);

							}
						}else if(GUILayout.Button("Controls", GUILayout.Width(180))){
							showControls = true;
						}
						GUILayout.EndHorizontal();
						GUILayoutUtility.GetRect(1, 20);
						GUILayout.BeginHorizontal();
						// Tears down every HUD text object and both histories and stops the HUD.
						// It then unpauses before ending the game.
						if(GUILayout.Button("Back to Main Menu", GUILayout.Width(200))){
							UFE.StartIntro(2);
							showEndMenu = false;
							Destroy(mainAlertGO);
							Destroy(player1NameGO);
							Destroy(player2NameGO);
							Destroy(infoGO);
							Destroy(timerGO);
							player1ButtonPresses.Clear();
							player2ButtonPresses.Clear();
							isRunning = false;
							UFE.PauseGame(false);
							UFE.EndGame();
						}
						GUILayout.FlexibleSpace();
						// Unpausing is enough to close the panel, since it is only drawn while
						// paused.
						if(GUILayout.Button("Close", GUILayout.Width(160))){
						UFE.PauseGame(false);
						}
						GUILayout.EndHorizontal();

				GUI.EndGroup();
			GUI.EndGroup();

		}

		// Each end-menu button starts its scene transition, hides the menu and destroys the final
		// alert.
		if(showEndMenu == true){
			GUI.BeginGroup(new Rect(Screen.width /2 - 100, Screen.height /2 + 20, 200, 130));
				GUI.Box(new Rect(0,0,200,100), "");

				GUILayoutUtility.GetRect(1, 10);
		
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Stage Select", GUILayout.Width(200))){
					UFE.StartStageSelect(2);
					showEndMenu = false;
					Destroy(mainAlertGO);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayoutUtility.GetRect(1, 10);
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Character Select", GUILayout.Width(200))){
					UFE.StartCharacterSelect(2);
					showEndMenu = false;
					Destroy(mainAlertGO);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayoutUtility.GetRect(1, 10);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Main Menu", GUILayout.Width(200))){
					UFE.StartIntro(2);
					showEndMenu = false;
					Destroy(mainAlertGO);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			GUI.EndGroup();
		}
		
		// Everything below needs a running match and an assigned player 1 character.
		if(!isRunning || UFE.config.player1Character == null){
			return;
		}
		
		
		// Markers use reference coordinates; player 1's extend leftward from x 520 and player 2's
		// rightward from 700. For example, with 30 px markers and two wins, player 1 draws at 520
		// and 490.
		for(int i = 0; i < player1Rounds; i++){
			Texture2D round = UFE.config.guiOptions.roundWonMarker as Texture2D;
			if(round != null){
				Rect roundRect = new Rect(520 - round.width * i, 50, round.width, round.height);
				GUI.DrawTexture(SetResolution(roundRect), round);
			}
		}
		
		for(int j = 0; j < player2Rounds; j++){
			Texture2D round = UFE.config.guiOptions.roundWonMarker as Texture2D;
			if(round != null){
				Rect roundRect = new Rect(700 + round.width * j, 50, round.width, round.height);
				GUI.DrawTexture(SetResolution(roundRect), round);
			}
		}
		
		if(showInputs == true){

			// Player one inputs
			if(player1ButtonPresses.Count > 0){
				// Row j sits at y = 120 + height*j. Player 1's icons run left to right from x 10.
				for(int j = 0; j < player1ButtonPresses.Count; j++){

					int i = 0;
					
					foreach(Texture inputImage in player1ButtonPresses[j]){
						Rect inputRect = new Rect(10 + inputImage.width * i, 120 + inputImage.height * j, inputImage.width, inputImage.height);
						GUI.DrawTexture(SetResolution(inputRect), inputImage); 
						i++;
					}
				}
			}

			// Player two inputs
			if(player2ButtonPresses.Count > 0){
				for(int j = 0; j < player2ButtonPresses.Count; j++){

					// Starting at 1 right-aligns player 2's first icon to x 1270; with 40 px icons
					// the row draws at 1230, then 1190.
					int i = 1;
					
					foreach(Texture inputImage in player2ButtonPresses[j]){
						Rect inputRect = new Rect(1270 - inputImage.width * i, 120 + inputImage.height * j, inputImage.width, inputImage.height);
						GUI.DrawTexture(SetResolution(inputRect), inputImage); 
						i++;
					}
				}
			}

		}

		


		// Life bars use the draining target life against the starting total and are measured from
		// the top of the screen.
		DrawBar(UFE.config.guiOptions.lifeBarOptions1, Side.Left, player1TargetLife, player1TotalLife, true);
		DrawBar(UFE.config.guiOptions.lifeBarOptions2, Side.Right, player2TargetLife, player2TotalLife, true);
		

		// Gauge bars sit at the bottom (topGUI false) and are drawn only when gauges are enabled
		// and that side has a background image.
		if(UFE.config.guiOptions.hasGauge){

			if(UFE.config.guiOptions.gaugeBarOptions1.backgroundImage != null){
				DrawBar(UFE.config.guiOptions.gaugeBarOptions1, Side.Left, UFE.config.player1Character.currentGaugePoints, (int)UFE.config.player1Character.maxEnergyPoints, false);
			}
			
			if(UFE.config.guiOptions.gaugeBarOptions2.backgroundImage != null){
				DrawBar(UFE.config.guiOptions.gaugeBarOptions2, Side.Right, UFE.config.player2Character.currentGaugePoints, (int)UFE.config.player2Character.maxEnergyPoints, false);
			}
		}
	}
	
	
	
	/// <summary>
	/// Linear interpolation by a fixed fraction eases the object toward the destination, slowing as
	/// it approaches.
	/// </summary>
	void GOTween(GameObject gameObject, Vector3 destination, float speed){
		gameObject.transform.position = Vector3.Lerp(gameObject.transform.position , destination, Time.fixedDeltaTime * speed);
	}
	
	/// <summary>
	/// barSize is the filled share of the fill width; for example, 600 of 1000 over a 300 px fill
	/// gives 180 px, with diference 120.
	/// </summary>
	void DrawBar(GUIBarOptions guiBar, Side side, float currentValue, float totalValue, bool topGUI){
		Rect backRect = SetResolution(guiBar.backgroundRect);
		Rect lifeRect = SetResolution(guiBar.fillRect);
		
		Rect drainRect;
		
		float barSize = currentValue / totalValue * lifeRect.width;
		float diference = lifeRect.width - barSize;
		
		// Mirrors the background onto the right edge: x becomes Screen.width - width - x.
		// drainRect is relative to backRect because it is drawn inside that group.
		if(side == Side.Right){
			backRect.x = Screen.width - backRect.width - backRect.x;
			
			if(topGUI){
				drainRect = new Rect(lifeRect.x, lifeRect.y, barSize, lifeRect.height);
				
			}else{
				// For bottom bars the fill's vertical offset is mirrored within the background.
				drainRect = new Rect(lifeRect.x, backRect.height - lifeRect.height - lifeRect.y, barSize, lifeRect.height);
			}
			
		}else{
			
			// On the left side the fill's right end stays fixed and the start moves right by the
			// lost width; on the right side the left end stays fixed and the width shrinks.
			float increment = lifeRect.x + (lifeRect.width - barSize);
			
			if(topGUI){
				drainRect = new Rect(increment, lifeRect.y, currentValue / totalValue * lifeRect.width, lifeRect.height);
				
			}else{
				drainRect = new Rect(increment, backRect.height - lifeRect.height - lifeRect.y, currentValue / totalValue * lifeRect.width, lifeRect.height);
			}
		}
		
		// Bottom bars measure y up from the screen's bottom edge.
		if(!topGUI){
			backRect.y = Screen.height - backRect.height - backRect.y;
		}
		
		if(side == Side.Left){
			GUI.DrawTexture(backRect, guiBar.backgroundImage);
			
		}else{
			// A negative width drawn from the right edge flips the background texture
			// horizontally.
			GUI.DrawTexture(new Rect(backRect.x + backRect.width, backRect.y, -backRect.width, backRect.height), guiBar.backgroundImage);
		}
		
		
		GUI.BeginGroup(backRect);
			GUI.BeginGroup(drainRect);
			// The nested groups clip the fill image to drainRect. The -diference offset on the
			// left keeps the image at the fill's original x, so it stays still and is only
			// cropped.
			if(side == Side.Right){
				GUI.DrawTexture(new Rect(0, 0, lifeRect.width, lifeRect.height), guiBar.fillImage, ScaleMode.ScaleAndCrop);
			}else{
				GUI.DrawTexture(new Rect(-diference, 0, lifeRect.width, lifeRect.height), guiBar.fillImage, ScaleMode.ScaleAndCrop);
			}
			GUI.EndGroup();
		GUI.EndGroup();

	}
		
	/// <summary>
	/// Scales a rect from the 1280x720 reference to the screen; at 1920x1080, (520, 50, 30, 30)
	/// becomes (780, 75, 45, 45).
	/// </summary>
	Rect SetResolution(Rect rect){
		rect.x *= (Screen.width / 1280f);
		rect.y *= (Screen.height / 720f);
		rect.width *= (Screen.width / 1280f);
		rect.height *= (Screen.height / 720f);
		return rect;
	}
		
		
	/// <summary>
	/// Replaces the given alert with a new text at scale 1 and schedules its destruction after
	/// killTime seconds when that is positive. The caller stores the returned object, which Unity
	/// compares as null once destroyed.
	/// </summary>
	GameObject CreateAlert(GameObject alertGO, string msg, float killTime, Vector3 newPosition, TextAnchor anchor){
		if(alertGO != null){
			GameObject.Destroy(alertGO);
		}
		alertGO = CreateText(msg, UFE.config.guiOptions.alertFont, 1, newPosition, anchor);
		if(killTime > 0){
			GameObject.Destroy(alertGO, killTime);
		}
		return alertGO;
	}

	
	/// <summary>
	/// Looks up the font by id and logs an error when its prefab is missing. The clone gets the
	/// anchor, centred alignment and text, and the prefab's scale is multiplied by size.
	/// </summary>
	GameObject CreateText(string txt, FontId fontId, float size, Vector3 newPosition, TextAnchor newAchor){
		FontOptions font = UFE.GetFont(fontId);
		if(font.fontPrefab == null){
			Debug.LogError("Font prefab not found! Make sure you have all font prefabs set in the Global Editor");
		}
		GameObject fontClone = Instantiate(font.fontPrefab, newPosition, Quaternion.identity) as GameObject;
		fontClone.guiText.anchor = newAchor;
		fontClone.guiText.alignment = TextAlignment.Center;
		fontClone.guiText.text = txt;
		fontClone.transform.localScale *= size;
		return fontClone;
	}

	/// <summary>
	/// Stops the HUD like OnGameEnds does, but hides the end menu and plays no gong.
	/// </summary>
	public void OnConnectionLost(){
				showEndMenu = false;
				isRunning = false;
				Destroy(player1NameGO);
				Destroy(player2NameGO);
				Destroy(infoGO);
				Destroy(timerGO);
	}
}
