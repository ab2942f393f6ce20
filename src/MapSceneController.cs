/*
 * Runs the world-map scene. Start stores the static instance, fills the first STAGES_COUNT stage
 * icons with won/total level counts and enabled state, localizes labels, and runs the
 * opened-character and opened-stage checks it shares with the main menu. Clicking a stage icon
 * checks a per-stage settings flag and the icon's own enabled state, copies the icon's numbers
 * into a static SelectedStageParams, and opens a LevelSelector. Because the pending flag and
 * selected params are static, ShowMapScene(true) reopens the last chosen stage's selector after
 * the map reloads. StartLoading records the chosen level and loads the battle scene through a
 * LoadingProcess.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Fennec;
using FENLEDEX;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Animation = UnityEngine.Animation;

public class MapSceneController : MonoBehaviour
{
	public MapLocationIcon prefab;
	public Canvas canvas;

	public LevelSelector levelSelectorPrefab;

	public MapLocationIcon[] icons;
	public static int stageIndex;

	private string selectedStageId;

	#region Members
	/// <summary>
	/// Limits the icon loop in Start to three stages, so "Stage_4" in the ID list is never used
	/// there and icons needs at least three entries.
	/// </summary>
	public const int STAGES_COUNT = 3;

	public GameObject[] locations;
	public Text BackBtnText;

	public Text ElitLevelsText;

	public Material grayScale;

	/// <summary>
	/// Static, so the flag set by ShowMapScene survives the scene load until Start reads it.
	/// </summary>
	private static bool pendingLevelSelectorWindow;
	private static SelectedStageParams selectedStageParams;

	public LevelSelector levelSelectorWindow;
	private string selectedLevelId;

	public Text ElitBtnComingSoon;
	public ClosedContentPopUp closedContentPrefab;

	#endregion

	private static MapSceneController mInstance = null;

	private void Start()
	{
		mInstance = this;
		
		// These keys index both the user's stage data and the global map config. Loop index i maps
		// to "Stage_(i+1)": for example, i = 0 gives "Stage_1" and icon number 1.
		var stagesIDs = new string[] { "Stage_1", "Stage_2", "Stage_3", "Stage_4" };
		
		MapData mapData = UserDataManager.Instance.GetMapData();

		for (int i = 0; i < STAGES_COUNT; i++)
		{
			int currentStageWonLevels = mapData.stagesData[stagesIDs[i]].winLevels;
			int totalStageLevelsCount = GameConfigManager.Instance.GetGameConfig().globalMapConfig[stagesIDs[i]].levelsCount;
			
			icons[i].Init(i + 1, Localizator.Translate("Stage_" + (i + 1)), currentStageWonLevels, totalStageLevelsCount, UserDataManager.Instance.IsStageEnabled(stagesIDs[i]));
		}

		BackBtnText.text = Localizator.Translate("BackButton");

		ElitLevelsText.text = Localizator.Translate("ElitLevels");
		ElitBtnComingSoon.text = Localizator.Translate("ComingSoon");

		CheckOpenedCharacter();
		CheckOpenedStage();

		// creating level selector panel
		if (pendingLevelSelectorWindow)
		{
			// CreateLevelSelectorPanel works through mInstance, which is why mInstance is assigned
			// at the top of Start. The flag is cleared afterwards so a later map load does not
			// reopen the selector.
			CreateLevelSelectorPanel();
			pendingLevelSelectorWindow = false;
		}

		PopUpCaller.FlushUpgradePopUps();
		TopGuiBarsManager.ShowPanel();
	}

	/// <summary>
	/// Static so the main menu can call it too. A non-empty stored character ID shows the unlock
	/// pop-up with that character's picture; this method does not delete the key.
	/// </summary>
	public static void CheckOpenedCharacter()
	{
		string openedCharacterId = ObscuredPrefs.GetString(Config.CHARACTER_ID_OPENED);
		if(!string.IsNullOrEmpty(openedCharacterId))
		{
			GameObject instance = Instantiate(Resources.Load<GameObject>("CharUnlockPopUp")) as GameObject;
			CharUnlockPopUp popUp = instance.GetComponent<CharUnlockPopUp>();
			CharactersTypesData charData = LocalStorage.Instance.charactersTypes[openedCharacterId];
			popUp.Init(openedCharacterId, charData.openCharPick);
		}
	}

	/// <summary>
	/// Stage ID 1 shows comics page 4 and ID 2 shows page 5; any other value logs an error. The key
	/// is deleted in every case, so each stored value is handled once.
	/// </summary>
	public static void CheckOpenedStage()
	{
		if(ObscuredPrefs.HasKey(Config.STAGE_ID_OPENED))
		{
			int stageId = ObscuredPrefs.GetInt(Config.STAGE_ID_OPENED);
			switch(stageId)
			{
				case 1:
					ComicsController.ShowComicsPageNoCheck(4, 1);
					break;
				case 2:
					ComicsController.ShowComicsPageNoCheck(5, 1);
					break;
				default:
					Debug.LogError("Invalid Opened Stage ID!");
					break;
			}

			ObscuredPrefs.DeleteKey(Config.STAGE_ID_OPENED);
		}
	}


	#region Map_Level_Chooser_Methods
	public static MapSceneController instance { get { return mInstance; } }

	/// <summary>
	/// Static so it can run from Start through the pending flag as well as from OnIconClick. It
	/// refreshes LevelsWon from the stored "Stage_" + StageID data instead of the icon's count
	/// before initializing the selector.
	/// </summary>
	private static void CreateLevelSelectorPanel()
	{
			mInstance.levelSelectorWindow = Instantiate(mInstance.levelSelectorPrefab) as LevelSelector;

			StageData stageData = UserDataManager.Instance.UserData.mapData.stagesData["Stage_" + selectedStageParams.StageID];
			selectedStageParams.LevelsWon = stageData.winLevels;
			

			mInstance.levelSelectorWindow.Init(selectedStageParams.StageID, UserDataManager.Instance.GetCharacterInfo().characterId, selectedStageParams.LevelsWon, selectedStageParams.LevelsTotal, selectedStageParams.LocationName);
	}

	public void OnIconClick(MapLocationIcon icon)
	{

		// Stages 1–4 each have their own settings flag. Any other stage ID always gets the
		// disabled-feature pop-up.
		if(icon.stageId == 1)
		{
			if(!LocalStorage.Instance.settingsInfo.Stage1)
			{
				ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
				popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
				return;
			}
		}else if(icon.stageId == 2)
		{
			if(!LocalStorage.Instance.settingsInfo.Stage2)
			{
				ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
				popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
				return;
			}
		}else if(icon.stageId == 3)
		{
			if(!LocalStorage.Instance.settingsInfo.Stage3)
			{
				ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
				popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
				return;
			}
		}else if(icon.stageId == 4)
		{
			if(!LocalStorage.Instance.settingsInfo.Stage4)
			{
				ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
				popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
				return;
			}
		}else
		{
			ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
			popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
			return;
		}

		// Locked locations return here quietly, with no pop-up and no click sound.
		if(!icon.IsLocationEnabled()) return;

		// Created on first use and then reused across scene loads, since the field is static.
		if(selectedStageParams == null)
		{
			selectedStageParams = new SelectedStageParams();
		}

		selectedStageParams.StageID = icon.stageId;
		selectedStageParams.LevelsWon = icon.wonLevelsCount;
		selectedStageParams.LevelsTotal = icon.totalLevelsCount;
		selectedStageParams.LocationName = icon.GetLocationName();
		SoundController.PlayOneShot("Button", 1.0f);

		CreateLevelSelectorPanel();
	}

	#endregion

	#region Map_Level_Chooser_DataSetup
	
	public void StartLoading(string levelID, string prefabName, int stageID, int levelIndex)
	{
		// The prefab name and the current level are set before the loader is created, so both are
		// in place when the battle scene starts loading.
		ScenesLightMapManager.LevelPrefabName = prefabName;
		LevelManager.instance.SetCurrentLevelID(levelID, stageID, levelIndex);

		GameObject loader = new GameObject("Loader");
		LoadingProcess proc = loader.AddComponent<LoadingProcess>();
		proc.targetLevel = "BattleScene";
	}
	private void onGameObjectLoadingProgress(float progress)
	{
	}
	#endregion
	
	#region Top_Map_Bar

	public void OnBackIconClick() 
	{
		SoundController.PlayOneShot("Button", 1.0f);
		Application.LoadLevel(SceneManager.MAIN_MENU);
	}	

	public void OnDailyFightIconClick() 
	{
	}	

	public void OnChallengeIconClick() 
	{
	}	
	#endregion

	#region Bottom_Map_Bar	

	public void OnElitLevelsIconClick() 
	{
	}	

	#endregion

	#region Daily_Challenge_Timer
	private void onChallengeTimerTick()
	{
	}
	
	private void onChallengeTimerFinish()
	{
		HideChallengeTimer();
	}
	
	private int GetTimeForChallange()
	{
		// 60 * 60 = 3600 seconds, one hour.
		return 60 * 60;
	}
	
	private void HideChallengeTimer()
	{
	}
		
	#endregion

	public string GetSelectedStageId()
	{
		return selectedStageId;
	}

	/// <summary>
	/// Plays the lobby theme, stores whether the level selector should open, and loads the map
	/// scene; the map's Start reads the flag.
	/// </summary>
	public static void ShowMapScene(bool showLevelSelector)
	{
		SoundController.Play("theme_lobby", 0);
		pendingLevelSelectorWindow = showLevelSelector;
		Application.LoadLevel(SceneManager.GLOBAL_MAP_SCENE);
	}
}

/// <summary>
/// A plain serializable holder for the chosen stage's ID, won and total level counts, and location
/// name.
/// </summary>
[Serializable]
public class SelectedStageParams
{
	public int StageID;
	public int LevelsWon;
	public int LevelsTotal;
	public string LocationName;
}
