/*
 * Fills a pre-battle screen for one level: on Start it shows the level's earned stars, warnings
 * about the level's conditions, and bars comparing the player's character with the level's first
 * opponent. The stage and level come from static fields set by SetBattleParams, which has to run
 * before Start because the level lookups build their keys from them. Style clicks and character
 * changes rebuild the comparison through SetPlayersData, and the chosen style is saved to user
 * data each time. Play checks energy and either opens the energy purchase popup or hands the
 * level's prefab to the map scene loader.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FENLEDEX;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;

public class BattlePreviewWindowScript : MonoBehaviour {

	/// <summary>
	/// Shared by every instance and set only through SetBattleParams; levelIndex counts from 1, as
	/// SetLevelData reads levelsData[levelIndex - 1].
	/// </summary>
	private static int stageID;
	private static int levelIndex;

	public Text Player1NameText;
	public Text Player2NameText;
	public Text LevelName;

	private UserDataManager userManager;
	/// <summary>
	/// First character listed for the current level, reloaded on each SetPlayersData call.
	/// </summary>
	private CharacterData opponent;

	public List<Image> Stars = new List<Image>();

	public Slider Player1HealthBar;
	public Slider Player2HealthBar;
	public Slider Player1DamageBar;
	public Slider Player2DamageBar;
	public Slider Player1SuperPunchBar;
	public Slider Player2SuperPunchBar;

	public Text Player1HealthText;
	public Text Player2HealthText;
	public Text Player1DamageText;
	public Text Player2DamageText;
	public Text Player1SuperPunchText;
	public Text Player2SuperPunchText;

	public Text btnBackText;
	public Text btnCharactersText;
	public Text btnUpgradeText;
	public Text btnPlayText;

	public Image characterImage;
	public Image opponentImage;
	public Image player1Style1Image;
	public Image player1Style2Image;
	public Image player2Style1Image;
	public Image player2Style2Image;
	public StyleIconScript player1Style1Icon;
	public StyleIconScript player1Style2Icon;
	public StyleIconScript player2Style1Icon;
	public Material greyScaleMaterial;
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so Instance is null before the window has started and
	/// after it is destroyed.
	/// </summary>
	private static BattlePreviewWindowScript instance = null;
	
	public static BattlePreviewWindowScript Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Created in Start, wrapping YesCallback and NoCallback.
	/// </summary>
	public UnityAction yesAction;
	public UnityAction noAction;

	public Text warningCaption;
	public Text warningText1;
	public Text warningText2;
	public GameObject warningPanel;

	/// <summary>
	/// Инициализация окна батл превью
	/// </summary>
	void Start() 
	{
		instance = this;
		userManager = UserDataManager.Instance;
		// The player's icons scale to 1.3 when active and 1 when not; the opponent's icon gets no
		// scale values here.
		player1Style1Icon.activeState = new Vector3(1.3f, 1.3f, 1.3f);
		player1Style1Icon.inactiveState = new Vector3(1, 1, 1);

		player1Style2Icon.activeState = new Vector3(1.3f, 1.3f, 1.3f);
		player1Style2Icon.inactiveState = new Vector3(1, 1, 1);
		// SetPlayersData needs userManager, which is assigned above, and it ends by applying and
		// saving the selected style.
		SetTranslations();
		SetLevelData();
		SetPlayersData();
		ShowTopPanel();

		yesAction = new UnityAction(YesCallback);
		noAction = new UnityAction(NoCallback);

		SetWarningText();

	}

	public void ShowTopPanel()
	{
	}

	private void SetTranslations()
	{
		btnBackText.text = Localizator.Translate("BackButton");
		btnCharactersText.text = Localizator.Translate("LobbyCharactersBtn");
		btnUpgradeText.text = Localizator.Translate("LobbyUpgradeBtn");
		btnPlayText.text = Localizator.Translate("LobbyPlayBtn");
	}

	/// <summary>
	/// Подсчет количества заработанных звезд на уровне
	/// </summary>
	private void SetLevelData()
	{
		// A score of 0 or below skips LevelManager and shows no stars.
		int levelScore = UserDataManager.Instance.GetMapData().stagesData["Stage_" + stageID].levelsData[levelIndex - 1].levelScore;
		int starsCount = 0;
		if(levelScore > 0)
		{
			starsCount = LevelManager.instance.GetWonStarsCount("level_" + stageID + "_" + levelIndex, levelScore);
		}
		SetStarsCount(starsCount);
		// The level name template uses % for the level number, so level 3 puts 3 in its place.
		LevelName.text = Localizator.Translate("LevelNameText").Replace("%", levelIndex.ToString());
	}

	/// <summary>
	/// Заполнение текста предупреждения о сложности левела относительно навыков игрока
	/// </summary>
	private void SetWarningText()
	{
		// Warnings are gathered in a fixed order: timed, several opponents, restrictions, then
		// extra opponent health. Only the first two are shown, the first in warningText2 and the
		// second in warningText1, and any more are dropped. With one warning warningText1 is
		// hidden; with none the whole panel is hidden.
		string warning = string.Empty;
		
		warningCaption.text = Localizator.Translate(Localizator.Warning);
		
		List<string> warnings = new List<string>();
		
		LevelData levelData = LocalStorage.Instance.GetLevelById("level_" + stageID + "_" + levelIndex);
		
		if(levelData.levelTime > 0) //< Подсчет на время
		{
			warning = Localizator.Translate("LevelOnTimeWarning");
			warning = warning.Replace("%", levelData.levelTime.ToString());
			warnings.Add(warning);
		}
		
		// More than one character id means several opponents; the id count replaces %, so 3 ids
		// show 3.
		if(levelData.charactersIds.Length > 1) //< Выживание от противоении
		{
			warning = Localizator.Translate("SurvivalLevelWarning");
			warning = warning.Replace("%", levelData.charactersIds.Length.ToString());
			warnings.Add(warning);
		}
		
		if(levelData.restrictions.Length > 0) //< Запреты
		{
			warning = Localizator.Translate("LevelWithRestrictionsWarning");
			// Maps restriction codes to translated names; codes missing from this map are skipped.
			// NO_HANDS and NO_BLOCK together produce the two translated names joined by "/".
			Dictionary<string, string> restrictions = new Dictionary<string, string>();
			restrictions.Add(LevelRestrictions.NO_HANDS, Localizator.Translate("Arms"));
			restrictions.Add(LevelRestrictions.NO_LEGS, Localizator.Translate("Legs"));
			restrictions.Add(LevelRestrictions.NO_BLOCK, Localizator.Translate("Block"));
			restrictions.Add(LevelRestrictions.NO_SUPER_HIT, Localizator.Translate("Superstrike"));
			List<string> setRestrictions = new List<string>();
			for(int i = 0;i < levelData.restrictions.Length; i++)
			{
				if(restrictions.ContainsKey(levelData.restrictions[i]))
				{
					setRestrictions.Add(restrictions[levelData.restrictions[i]]);
				} 
			}
			string joinedString = string.Join("/", setRestrictions.ToArray());
			warning = warning.Replace("%", joinedString);
			warnings.Add(warning);
		}
		
		// Only the first listed character is checked for extra health, as in SetPlayersData, so
		// charactersIds needs at least one entry.
		CharacterData opponent = LocalStorage.Instance.GetCharacterById(levelData.charactersIds[0]);
		if(opponent.extraHealth > 0)
		{
			warning = Localizator.Translate("AdvancedHealthWarning");
			warnings.Add(warning);
		}
		
		
		if(warnings.Count > 0)
		{
			warningText2.text = warnings[0];
			if(warnings.Count > 1)
			{
				warningText1.text = warnings[1];
			} else
			{
				warningText1.gameObject.SetActive(false);
			}
		} else
		{
			warningPanel.SetActive(false);
		}
		
	}

	/// <summary>
	/// Заполняет на окне данные для подсчета шансов на победу в бою
	/// </summary>
	private void SetPlayersData()
	{
		CharacterInfo characterInfo = userManager.GetCharacterInfo();
		Player1NameText.text = Localizator.Translate(characterInfo.characterName);
		LevelData levelData =  LocalStorage.Instance.GetLevelById(LevelID());
		opponent = LocalStorage.Instance.GetCharacterById(levelData.charactersIds[0]);
		int player1Health = (int) userManager.GetCurrentCharacterMaxHealth();
		int player1Damage = userManager.GetCurrentCharacterTotalDamage();
		// Opponent health adds extraHealth as a percentage of max life: a max life of 1000 with
		// extraHealth 20 gives 1000 + 200 = 1200.
		int player2Health = (int) opponent.maxLifeValue + (int)(opponent.maxLifeValue * opponent.extraHealth/100f);
		int player2Damage = (int) opponent.totalDamage;
		// Each pair of bars is scaled to the larger of its two values, so the stronger side's bar
		// is full.
		int maxHealth = Mathf.Max(player1Health, player2Health);
		SetBarValue(Player1HealthBar, Player1HealthText, player1Health, maxHealth);
		SetBarValue(Player2HealthBar, Player2HealthText, player2Health, maxHealth);
		int maxDamage = Mathf.Max(player1Damage, player2Damage);
		SetBarValue(Player1DamageBar, Player1DamageText, player1Damage, maxDamage);
		SetBarValue(Player2DamageBar, Player2DamageText, player2Damage, maxDamage);
		// Each side's super punch is three values. The bar uses their sum, and the text then shows
		// them as a/b/c, replacing the sum that SetBarValue wrote. For the opponent, a sum of 0
		// shows the not-available text instead.
		int[] playerSuperPunchData = userManager.GetCharacterManager().GetSuperPunchDamageValue();
		int[] player2SuperPunchData = GetPlayer2SuperPunchData(opponent);
		int player1SuperPunchValue = GetSuperPunchValue(playerSuperPunchData);
		int player2SuperPunchValue = GetSuperPunchValue(player2SuperPunchData);
		int maxSuperPunchValue = Mathf.Max(player1SuperPunchValue, player2SuperPunchValue);
		SetBarValue(Player1SuperPunchBar, Player1SuperPunchText, player1SuperPunchValue, maxSuperPunchValue);
		SetBarValue(Player2SuperPunchBar, Player2SuperPunchText, player2SuperPunchValue, maxSuperPunchValue);
		Player1SuperPunchText.text = GetSuperPunchStr(playerSuperPunchData);
		if(player2SuperPunchValue > 0)
		{
			Player2SuperPunchText.text = GetSuperPunchStr(player2SuperPunchData);
		} else
		{
			Player2SuperPunchText.text = Localizator.Translate("NotAvailableShort");
		}
		Player2NameText.text = Localizator.Translate(opponent.nameId);
		// charactersTypes is indexed by character id. The lobby picture path loads both a sprite
		// and a material of that name from Resources.
		CharactersTypesData chaTypeData = LocalStorage.Instance.charactersTypes[characterInfo.characterId];
		characterImage.sprite = Resources.Load<Sprite>(chaTypeData.lobbyPicture);
		characterImage.material = Resources.Load<Material>(chaTypeData.lobbyPicture);
		player1Style1Image.sprite = Resources.Load<Sprite>(chaTypeData.style1WeaponPic);
		player1Style2Image.sprite = Resources.Load<Sprite>(chaTypeData.style2WeaponPic);
		CharacterWeaponData style1Data = userManager.GetCharacterManager().GetWeaponData()["STYLE_1"];
		CharacterWeaponData style2Data = userManager.GetCharacterManager().GetWeaponData()["STYLE_2"];
		player1Style1Icon.UpdateIcon(style1Data.starsCount, chaTypeData.style1WeaponPic, style1Data.levelIndex);
		player1Style2Icon.UpdateIcon(style2Data.starsCount, chaTypeData.style2WeaponPic, style2Data.levelIndex);
		// Only the opponent's first style icon is updated, and it is given no picture path.
		style1Data = opponent.weaponData["STYLE_1"];
		player2Style1Icon.UpdateIcon(style1Data.starsCount, null, style1Data.levelIndex);
		// The stored style key is turned into an index and applied again, which saves it once
		// more.
		int selectedStyle = SuperPunchManager.Instance.GetStyleIndexByKey(userManager.GetCharacterManager().SelectedStyle);
		SetStyleIconsData(selectedStyle);
	}

	private string GetSuperPunchStr(int[] superPunchData)
	{
		// Reads exactly the first three entries; an array shorter than three throws
		// IndexOutOfRangeException.
		return superPunchData[0] + "/" + superPunchData[1] + "/" + superPunchData[2];
	}

	private int GetSuperPunchValue(int[] superPunchData)
	{
		return superPunchData[0] + superPunchData[1] + superPunchData[2];
	}

	private int[] GetPlayer2SuperPunchData(CharacterData opponent)
	{
		// Fills only as many of the three slots as the opponent's selected style has levels; the
		// rest stay 0. currentLevel must be between 0 and 3 to stay inside the three-slot arrays.
		int selectedStyleIndex = SuperPunchManager.Instance.GetStyleIndexByKey(opponent.selectedStyle);
		int currentSPLevel = opponent.superPunchData.styles[selectedStyleIndex].currentLevel;
		// Damage is cut to a whole number before scaling, so 50.9 becomes 50.
		float totalDamage = (int)opponent.totalDamage;
		float[] superPKoeffs = new float[]{SuperPunchManager.KOEF_1, SuperPunchManager.KOEF_2, SuperPunchManager.KOEF_3};
		int[] superPValues = new int[3];
		for(int i = 0;i < currentSPLevel; i ++)
		{
			// Each value is rounded up: a damage of 50 with a coefficient of 0.25 gives Ceil(12.5)
			// = 13.
			superPValues[i] =  (int) Mathf.Ceil(totalDamage * superPKoeffs[i]);
		}
		return superPValues;
		
	}

	/// <summary>
	/// Rebuilds only the comparison for the new character; stars and warnings stay as they were.
	/// </summary>
	public void OnCharacterChanged()
	{
		SetPlayersData();
	}

	/// <summary>
	/// Установка количесиива заработанных звезд (подсвечивает определенное количество звезд, в зависимости от кол-ва заработанных)
	/// </summary>
	/// <param name="count">Count.</param>
	public void SetStarsCount(int count)
	{
		// Star i is shown when count exceeds i, so a count of 2 shows the first two. Stars needs
		// at least three entries.
		for(int i = 0; i < 3; i++)
		{
			Stars[i].gameObject.SetActive(count > i);
		}
	}

	/// <summary>
	/// Обработка выбора стиля игрока
	/// </summary>
	/// <param name="selectedStyle">Selected style.</param>
	public void OnPlayer1StyleClick(int selectedStyle)
	{
		// The style is applied and saved first. SetPlayersData then rebuilds the bars and applies
		// the style again from the character manager's SelectedStyle.
		SetStyleIconsData(selectedStyle);
		SetPlayersData();
	}

	/// <summary>
	/// Заполнение данных по стилям игрока при выборе конкретного стиля
	/// </summary>
	/// <param name="selectedStyle">Selected style.</param>
	private void SetStyleIconsData(int selectedStyle)
	{
		// Style numbers are 1 or 2, and the unselected icon gets the greyscale material. Any other
		// number greys both icons and still saves "STYLE_<n>".
		player1Style1Icon.SetActive(selectedStyle == 1, selectedStyle == 1 ? null : greyScaleMaterial);
		player1Style2Icon.SetActive(selectedStyle == 2, selectedStyle == 2 ? null : greyScaleMaterial);
		
		UserDataManager.Instance.SaveSelectedStyle("STYLE_" + selectedStyle);
	}

	/// <summary>
	/// Запуск боя. Сохранение параметров боя, скрытие панельки
	/// </summary>
	private void StartBattle()
	{
		// The level's model gives the prefab name. That name, the level key, the stage and the
		// index go to the map scene loader, and then the top GUI panel is hidden.
		LevelData levelData =  LocalStorage.Instance.GetLevelById(LevelID());
		LevelModel levelModel = LocalStorage.Instance.GetLevelModelById(levelData.levelModelId);
		MapSceneController.instance.StartLoading(LevelID(), levelModel.prefabName, stageID, levelIndex);
		TopGuiBarsManager.HidePanel();
	}

	private string LevelID()
	{
		// Uses the same key format that SetLevelData and SetWarningText build inline: stage 2,
		// level 5 gives "level_2_5".
		return "level_" + stageID + "_" + levelIndex;
	}

	/// <summary>
	/// Must run before the window's Start, because Start reads these values at once.
	/// </summary>
	public static void SetBattleParams(int _stageID, int _levelIndex)
	{
		stageID = _stageID;
		levelIndex = _levelIndex;
	}

	/// <summary>
	/// Установка значения полоски до числового значения (0-1).
	/// </summary>
	/// <param name="slider">Slider.</param>
	/// <param name="sliderText">Slider text.</param>
	/// <param name="sliderValue">Slider value.</param>
	/// <param name="maxValue">Max value.</param>
	public void SetBarValue(Slider slider, Text sliderText, int sliderValue, int maxValue)
	{
		// The fill is the value's share of the max: 150 of 200 gives 0.75. A max of 0 gives 0.
		slider.value = maxValue > 0 ? (float) sliderValue/maxValue : 0;
		sliderText.text = sliderValue.ToString();
	}

	/// <summary>
	/// Play a OneShotSound
	/// </summary>
	public void PlayOneSound(string SoundName)
	{
		SoundController.PlayOneShot(SoundName, 1f);
	}


	public void Player1WeaponClick()
	{
	}

	public void Player1ArmsClick()
	{
	}

	public void OnBackClick()
	{
		MapSceneController.ShowMapScene(true);
	}

	/// <summary>
	/// Проверка доступности боя. Проверка необходимости пополнения энергии.
	/// </summary>
	public void OnPlayClick()
	{
		// With zero or less energy the purchase popup opens instead, and the battle does not start
		// from this click.
		if(UserDataManager.Instance.GetEnergyCount() <= 0)
		{
			PopUpCaller.OpenBuyEnergyPopUp(
				Localizator.Translate("BuyTitleText"), 
				Localizator.Translate("GoodsText"),
				GameConfigManager.Instance.FillEnergyPrice,
				UserEnergyPanelScript.Instance.BuyAction);
		} else
		{
			StartBattle();
		}
	}

	/// <summary>
	/// Yeses the callback.
	/// </summary>
	public void YesCallback()
	{
		// Records the current scene name, closes the open popup, and opens the energy purchase
		// popup with the same arguments OnPlayClick uses.
		Breadcrumbs.SaveSceneName(Application.loadedLevelName);
		PopUpCaller.ClosePopUp();
		PopUpCaller.OpenBuyEnergyPopUp(Localizator.Translate("BuyTitleText"), Localizator.Translate("GoodsText"), GameConfigManager.Instance.FillEnergyPrice, UserEnergyPanelScript.Instance.BuyAction);
	}

	/// <summary>
	/// Nos the callback.
	/// </summary>
	public void NoCallback()
	{
		PopUpCaller.ClosePopUp();
	}

	/// <summary>
	/// Обработка клика по окну апгрейда.
	/// </summary>
	public void OnUpgradeClick()
	{
		UpgradeWindowScript.ShowWindow();
	}

	/// <summary>
	/// Обработка Клика по окну персов.
	/// </summary>
	public void OnCharactersClick()
	{
		MainMenuController.ShowCharacterSelectionWindow();
	}

	public void Player2WeaponClick(){
	}
	
	public void Player2ArmsClick()
	{
	}

	void OnDestroy()
	{
		// Clears the static reference so Instance does not point at a destroyed window.
		instance = null;
	}

}
