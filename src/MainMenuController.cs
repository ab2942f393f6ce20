/*
 * Runs the main menu scene. On Start it creates a persistent sleep-mode object once per app run,
 * shows comics and the top bar, and fills the character stats, weapon-style icons and localized
 * labels. It then shows any upgrade pop-ups queued during battle and checks for a newly opened
 * character or stage. Button handlers open the character, inventory, upgrade and redemption
 * windows or load scenes, and settings flags can block the upgrade and settings entries behind a
 * disabled-feature pop-up. Switching fighting style updates the icons, saves the key "STYLE_" plus
 * the index, and refreshes the stat fields from the saved style.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using FENLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MainMenuController : MonoBehaviour
{
	#region Members
	/// <summary>
	/// Static, so it outlives scene reloads; together with DontDestroyOnLoad this keeps a single
	/// sleep-mode object however often the menu scene starts.
	/// </summary>
	private static GameObject sleepModeObject;

	public Text characterName;
	public Text healthField;
	public Text damageField;
	public Text superPunchField;
	public Text ComingSoon;

	public Material grayScaleMat;

	public Image characterImage;
	public Image imgWeaponStyle1;
	public Image imgWeaponStyle2;

	public GameObject RedemptionPanel;
	public GameObject upgradeWeaponWndAnchor;
	public Text settingsText;
	public Text toplistText;
	public Text charactersText;
	public Text inventoryText;
	public Text upgradeText;
	public Text playText;
	public Text HealthText;
	public Text StrenghtText;
	public Text SuperPunchText;
	public Text RedemptionBtnText;
	public ClosedContentPopUp closedContentPrefab;

	public StyleIconScript style1Icon;
	public StyleIconScript style2Icon;

	/// <summary>
	/// Created lazily by StartEnergyTimer and reused after that.
	/// </summary>
	private CountDownTimer timer;
	/// <summary>
	/// Assigned in Start and bound to YesMethod and NoMethod, the handlers for buying energy or
	/// closing the pop-up.
	/// </summary>
	private UnityAction yesAction;
	private UnityAction noAction;

	public InventoryController InventoryControllerComponent;

	#endregion

	#region Unity_Methods

	void Awake()
	{
		// Set in Awake so that other scripts' Start methods can already reach the menu through
		// Instance.
		instance = this;
	}

	private static MainMenuController instance = null;
	public static MainMenuController Instance
	{
		get
		{
			return instance;
		}
	}

	void Start()
	{
		// Unity's overloaded null check is also true if the stored object was destroyed, so a
		// replacement would be created in that case.
		if (sleepModeObject == null)
		{
			sleepModeObject = new GameObject("SLEEP_MODE_OBJECT");
			sleepModeObject.AddComponent<SleepModeScript>();
			DontDestroyOnLoad(sleepModeObject);
		}

		ComicsController.ShowComicsPage(0, 4);

		SoundController.Init();

		TopGuiBarsManager.ShowPanel();

		UpdateCharacterDataFields();
		UpdateSelectedWeaponIcons();
		UpdateTextsLocalizations();

		// The redemption button's parent object is shown only when the settings flag allows it.
		bool redActive = LocalStorage.Instance.settingsInfo.RedemptionAndroid;
		RedemptionBtnText.transform.parent.gameObject.SetActive(redActive);


		yesAction = YesMethod;
		noAction = NoMethod;

		// Shows upgrade pop-ups that PopUpCaller deferred while a battle GUI existed.
		PopUpCaller.FlushUpgradePopUps();

		MapSceneController.CheckOpenedCharacter();
		MapSceneController.CheckOpenedStage();
	}

	void OnEnable()
	{
	}

	void OnDestroy ()
	{
		// Clears the static reference so Instance returns null once this menu is gone.
		instance = null;
	}

	#endregion

	public void ShowTopPanel()
	{
	}

	/// <summary>
	/// Reads the selected character from UserDataManager and shows its translated name, max health,
	/// total damage and super-punch text. It loads the lobby picture path as both the sprite and
	/// the material, and updates each style icon with that style's stars, weapon picture and level.
	/// </summary>
	public void UpdateCharacterDataFields()
	{
		UserDataManager userDataManager = UserDataManager.Instance;
		CharacterInfo characterInfo = userDataManager.GetCharacterInfo();

		characterName.text = Localizator.Translate(characterInfo.characterName);

		healthField.text = userDataManager.GetCurrentCharacterMaxHealth().ToString();
		damageField.text = userDataManager.GetCurrentCharacterTotalDamage().ToString();
		superPunchField.text = userDataManager.GetCharacterManager().GetSuperPunchDamageStr();

		CharactersTypesData charData = LocalStorage.Instance.charactersTypes[characterInfo.characterId];

		characterImage.sprite = Resources.Load<Sprite>(charData.lobbyPicture);
		characterImage.material = Resources.Load<Material>(charData.lobbyPicture);

		// Weapon data is keyed "STYLE_1" and "STYLE_2", the same keys that OnFightStyleSwitch
		// saves.
		CharacterWeaponData style1Data = UserDataManager.Instance.GetCharacterManager().GetWeaponData()["STYLE_1"];
		CharacterWeaponData style2Data = UserDataManager.Instance.GetCharacterManager().GetWeaponData()["STYLE_2"];

		style1Icon.UpdateIcon(style1Data.starsCount, charData.style1WeaponPic, style1Data.levelIndex);
		style2Icon.UpdateIcon(style2Data.starsCount, charData.style2WeaponPic, style2Data.levelIndex);
	}

	private void UpdateTextsLocalizations()
	{
		toplistText.text = Localizator.Translate("LobbyTopListBtn");
		charactersText.text = Localizator.Translate("LobbyCharactersBtn");
		inventoryText.text = Localizator.Translate("LobbyInventoryBtn");
		// These labels use their own GameObject name as the translation key, so renaming the
		// object in the scene changes which text is looked up.
		upgradeText.text = Localizator.Translate(upgradeText.name);
		playText.text = Localizator.Translate(playText.name);
		ComingSoon.text = Localizator.Translate(ComingSoon.name);

		HealthText.text = Localizator.Translate(HealthText.name);
		StrenghtText.text = Localizator.Translate(StrenghtText.name);
		SuperPunchText.text = Localizator.Translate(SuperPunchText.name);

		RedemptionBtnText.text = Localizator.Translate(RedemptionBtnText.name);
	}

	/// <summary>
	/// Turns the saved style key into an index through SuperPunchManager, then greys out the style
	/// icon that is not selected.
	/// </summary>
	public void UpdateSelectedWeaponIcons()
	{
		string selectedStyle = UserDataManager.Instance.GetCharacterManager().SelectedStyle;

		SetSelectedWeaponStyle(SuperPunchManager.Instance.GetStyleIndexByKey(selectedStyle));
	}

	/// <summary>
	/// Builds the timer once with a zero start time and tick/finish callbacks. After that it only
	/// sets a new recovery time while the timer is stopped, so calling it again does not restart a
	/// running countdown.
	/// </summary>
	private void StartEnergyTimer()
	{
		if (timer == null)
		{
			timer = new CountDownTimer();
			timer.SetTimer(0, OnTimerTick, OnTimerFinish);
		}
		
		if (!timer.IsTimerRunning())
		{
			timer.SetTime(UserDataManager.Instance.GetTimeForEnergyRecover());
		}
	}

	private void OnTimerTick()
	{
	}

	private void OnTimerFinish()
	{
	}

	public void OnCharactersIconClick()
	{
		ShowCharacterSelectionWindow();
	}

	/// <summary>
	/// Static, so it can open the selector without a menu instance. It loads the "CharsSelector"
	/// prefab, resets its scale to 1, and initializes it.
	/// </summary>
	public static void ShowCharacterSelectionWindow()
	{
		GameObject inst = Instantiate(Resources.Load<GameObject>("CharsSelector")) as GameObject;
		RectTransform canvasRect = inst.GetComponent<RectTransform>();
		canvasRect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		inst.GetComponent<CharsSelector>().Init();
	}

	public void OnInventoryButtonClick()
	{
		// This local variable hides the static instance field; only the InventoryController
		// component is kept.
		GameObject instance = Instantiate(Resources.Load("Inventory-Canvas")) as GameObject;
		InventoryControllerComponent = instance.GetComponent<InventoryController>();
	}

	public void OnUpgradeButtonClick(Canvas canvas)
	{
		// When the UpgradeMenu flag is off, a closed-content pop-up replaces the upgrade window.
		if(!LocalStorage.Instance.settingsInfo.UpgradeMenu)
		{
			ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
			popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
		}else
		{
			UpgradeWindowScript.ShowWindow();
		}
	}

	/// <summary>
	/// Example: styleIndex 2 makes icon 2 active, greys icon 1, saves "STYLE_2", and then reloads
	/// the stats for that style.
	/// </summary>
	public void OnFightStyleSwitch(int styleIndex)
	{
		SetSelectedWeaponStyle(styleIndex);
		UserDataManager.Instance.SaveSelectedStyle("STYLE_" + styleIndex);

		UpdateCharacterDataFields();
	}

	/// <summary>
	/// The selected icon gets a null material, which means the default, and the other gets
	/// grayScaleMat. An index other than 1 or 2 greys both icons.
	/// </summary>
	private void SetSelectedWeaponStyle(int styleIndex)
	{
		style1Icon.SetActive(styleIndex == 1, styleIndex == 1 ? null : grayScaleMat);
		style2Icon.SetActive(styleIndex == 2, styleIndex == 2 ? null : grayScaleMat);
	}
	
	public void PlayOneSound (string SoundName)
	{
		
		SoundController.PlayOneShot(SoundName, 1.0f);		
		
	}

	public void LoadScene(string sceneName)
	{
		// Only the Settings scene is gated by a flag; other scene names load directly.
		if(sceneName == "Settings")
		{
			if(!LocalStorage.Instance.settingsInfo.SettingsMenu)
			{
				ClosedContentPopUp popUp =  Instantiate(closedContentPrefab) as ClosedContentPopUp;
				popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
				return;
			}
		}
		// Records the current scene name through Breadcrumbs before switching scenes.
		Breadcrumbs.SaveSceneName(Application.loadedLevelName);
		Application.LoadLevel(sceneName);
	}

	private void YesMethod()
	{
		// Opens the buy-energy pop-up with translated texts, the configured fill price, and the
		// energy panel's buy action as the button callback.
		PopUpCaller.OpenBuyEnergyPopUp(
			Localizator.Translate("BuyTitleText"),
			Localizator.Translate("GoodsText"),
			GameConfigManager.Instance.FillEnergyPrice,
			UserEnergyPanelScript.Instance.BuyAction
		);
	}

	private void NoMethod()
	{
		// Closes the most recently opened pop-up tracked by PopUpCaller.
		PopUpCaller.ClosePopUp();
	}

	public void LoadHugeScene(string sceneName)
	{
		// Loading is delegated to a LoadingProcess on a new "Loader" object, which reads
		// targetLevel.
		GameObject loader = new GameObject("Loader");
		LoadingProcess proc = loader.AddComponent<LoadingProcess>();
		proc.targetLevel = sceneName;
	}

	public void OpenRedemptionPanel()
	{
		// The panel is instantiated only once, then parented here, given zero size delta and
		// position, and scaled to one. Later calls re-enable it, because the panel hides itself
		// with SetActive(false) when it closes.
		if(!RedemptionPanel)
		{
			RedemptionPanel = Instantiate(Resources.Load("Redemption-PopUp-Panel")) as GameObject;
			RedemptionPanel.transform.SetParent(transform);
			RedemptionPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			RedemptionPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			RedemptionPanel.GetComponent<RectTransform>().localScale = Vector3.one;
		}else{
			RedemptionPanel.gameObject.SetActive(true);
		}
	}
}
