/*
 * Runs the upgrade window. It builds one weapon block and three super punch stage blocks, indexes
 * them by BlockKey, and keeps a static UpgradeTimer map under the same keys that outlives any one
 * window. Timer ticks and finishes arrive through the static OnUpgradeTimerTick and
 * OnUpgradeTimerFinish, which forward to the current instance and refresh the matching block. The
 * shared upgrade button either starts an upgrade for skill points when no timer exists, or skips a
 * running one for gold. Start must run before anything else, because it sets mInstance, the
 * greyscale material and the blocks array.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class UpgradeWindowScript : MonoBehaviour {
    public GameObject weaponBlockResource;
    public GameObject superPunch1Block;
    public GameObject superPunch2Block;
    public GameObject superPunch3Block;
    public GameObject upgradeBtn;
    public Text upgradeBtnSpAmount; 
    public Text upgradeBtnSpType;

    public Image style1Icon;
    public Image style2Icon;
    public Image style1Rect;
    public Image style2Rect;

    public Text currentSpPointsField;
    public Material greyScaleMaterial;

    /// <summary>
    /// Set from greyScaleMaterial in Start, so the blocks can grey their buttons.
    /// </summary>
    public static Material greyScaleMaterialFilter;

    /// <summary>
    /// The gold price of skipping a running upgrade: one gold for each started span of this many
    /// seconds.
    /// </summary>
    private const int SKIP_SECONDS_PER_GOLD = 60;

    /// <summary>
    /// Set in Start. After the window is destroyed, Unity's overloaded null comparison makes the
    /// static callbacks' null checks skip it.
    /// </summary>
    public static UpgradeWindowScript mInstance = null;
    public static UpgradeWindowScript instance {
        get {
            return mInstance;
        }
    }

    /// <summary>
    /// -1 means nothing is selected yet, so the first SelectBlockByIndex(0) passes its early-return
    /// check.
    /// </summary>
    private int selectedStyleIndex = -1;
    private int selectedStageIndex = -1;

    public int SelectedStyleIndex {
        get { return selectedStyleIndex; }
    }

    private SuperPunchBlock[] blocks;
    /// <summary>
    /// Rebuilt on every UpdateWindow, because block keys change with the selected style and with
    /// levels.
    /// </summary>
    private Dictionary<string, SuperPunchBlock> blocksHashes = null;
    /// <summary>
    /// Static so running timers survive the window being closed and reopened. It stays null until
    /// the first timer is created; GetTimerTime treats null as no timer.
    /// </summary>
    private static Dictionary<string, UpgradeTimer> timersHashes = null;

    private FENLEDEX.CharacterSuperPunchStylesData selectedStyle;
    private FENLEDEX.CharacterWeaponData characterWeaponData;
    private SuperPunchBlock selectedBlock;

    private static Dictionary<int, Dictionary<int, CountDownTimer>> superPunchTimers;
    private CharacterManager characterManager;
    public static void ShowMenu(Canvas canvas) {
    }

    /// <summary>
    /// Instantiates the window prefab; Unity then runs its Start.
    /// </summary>
    public static void ShowWindow() {
        GameObject window = Instantiate(Resources.Load<GameObject>("Upgrade-Window-Canvas")) as GameObject;
        window.GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// Opens on the current character's selected style with the weapon block selected.
    /// </summary>
    void Start() {
        // Order matters here: the static material and the blocks array must exist before
        // SelectStyle, which updates and greys the blocks. Selecting index 0 picks the weapon
        // block.
        mInstance = this;
        greyScaleMaterialFilter = greyScaleMaterial;
        characterManager = UserDataManager.Instance.GetCharacterManager();
        blocksHashes = new Dictionary<string, SuperPunchBlock>();
        blocks = new SuperPunchBlock[] {
            new WeaponBlock(weaponBlockResource, this),
            new SuperPunchBlock(superPunch1Block, this),
            new SuperPunchBlock(superPunch2Block, this),
            new SuperPunchBlock(superPunch3Block, this)
        };

        // Passing true includes inactive children. Only captions whose object name equals one of
        // the three keys are translated, using that name as the key.
        foreach (Text caption in GetComponentsInChildren<Text>(true)) {
            if (caption.name == Localizator.UPGRADES || caption.name == Localizator.FIGHT_STYLE || caption.name == Localizator.SUPERSTRIKES) {
                caption.text = Localizator.Translate(caption.name);
            }
        }

        SelectStyle(SuperPunchManager.Instance.GetStyleIndexByKey(characterManager.SelectedStyle));
        SelectBlockByIndex(0);
    }


    /// <summary>
    /// UpdateWindow runs first because BlockKey depends on the new style. Only style indexes 1 and
    /// 2 light an icon and frame; any other index hides both.
    /// </summary>
    private void SelectStyle(int styleIndex) {
        selectedStyleIndex = styleIndex;
        selectedStyle = characterManager.GetSuperPunchData().styles[selectedStyleIndex];

        UpdateWindow();

        for (int i = 0; i < 4; i++) {
            blocks[i].SetTimerTimeIfExists(GetTimerTime(blocks[i].BlockKey));
        }

        style1Icon.gameObject.SetActive(styleIndex == 1);
        style2Icon.gameObject.SetActive(styleIndex == 2);

        style1Rect.gameObject.SetActive(styleIndex == 1);
        style2Rect.gameObject.SetActive(styleIndex == 2);
    }

    /// <summary>
    /// Weapon data is looked up by the style key. Stages 1 to 3 of the style feed blocks 1 to 3, so
    /// stages needs an entry at index 3.
    /// </summary>
    public void UpdateWindow() {
        characterWeaponData = characterManager.GetWeaponData()[FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex];
        (blocks[0] as WeaponBlock).Update(characterWeaponData);

        string characterId = UserDataManager.Instance.GetCharacterInfo().characterId;
        for (int i = 1; i <= 3; i++) {
            blocks[i].Update(characterId, FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex, FENLEDEX.SuperPunchConfig.STAGE_ID + i, selectedStyle.stages[i]);
        }
        // Dictionary.Add throws on a duplicate key. The keys differ: the weapon block has its own
        // block type, and the three stage blocks have distinct stage parts.
        blocksHashes.Clear();
        for (int i = 0; i < 4; i++) {
            blocksHashes.Add(blocks[i].BlockKey, blocks[i]);
        }

        UpdateUserSpCount();
    }

    /// <summary>
    /// Reselecting the current index returns early and skips UpdateBtnUpgrade. Callers that change
    /// data must refresh the button themselves, as OnStyleBtnClick does.
    /// </summary>
    private void SelectBlockByIndex(int index) {
        if (selectedStageIndex == index) {
            return;
        }
        selectedStageIndex = index;
        for (int i = 0; i <= 3; i++) {
            if (i == index) {
                selectedBlock = blocks[i];
                selectedBlock.SetIconSelected(true);
                UpdateBtnUpgrade();
            } else {
                blocks[i].SetIconSelected(false);
            }
        }
        UpdateUserSpCount();
    }

    /// <summary>
    /// Does nothing until a block is selected. During Start, the first UpdateWindow runs before any
    /// selection.
    /// </summary>
    public void UpdateUserSpCount() {
       if (selectedBlock != null) {
            currentSpPointsField.text = UserDataManager.Instance.GetSkillPointValue(selectedBlock.SpType.ToString()).ToString();
        }
    }


    private int GetLevel(string levelId) {
        return SuperPunchManager.Instance.GetLevelIndexByKey(levelId);
    }

    /// <summary>
    /// Destroys only this window; the static timers keep running.
    /// </summary>
    public void OnBackButtonClick() {
        SoundController.PlayOneShot("Button");
        Destroy(gameObject);
    }

    public void OnChooseStyleClick() {
        MainMenuController.Instance.UpdateCharacterDataFields();
    }

    /// <summary>
    /// The button is refreshed separately because the style change does not reselect the block.
    /// </summary>
    public void OnStyleBtnClick(int styleIndex) {
        SelectStyle(styleIndex);
        UpdateBtnUpgrade();
    }

    /// <summary>
    /// icon is the clicked block's root object.
    /// </summary>
    public void OnIconClick(GameObject icon) {
        // The array order matches the blocks array, so the found index selects the right block. A
        // click on any other object gives -1 and is ignored.
        GameObject[] blockObjects = { weaponBlockResource, superPunch1Block, superPunch2Block, superPunch3Block };
        int index = System.Array.IndexOf(blockObjects, icon);
        if (index >= 0) {
            SoundController.PlayOneShot("Button");
            SelectBlockByIndex(index);
        }
    }

    /// <summary>
    /// Returns the existing timer for the key only while it reads above zero; otherwise a new timer
    /// replaces it. The new timer is stored under its own HashKey, which lookups by block key
    /// expect to match.
    /// </summary>
    public static UpgradeTimer CreateUpgradeTimer(string _characterId, int _styleIndex, int _levelIndex, int _stageIndex, int _starsCount, BlockIconType _blockType, int _upgradeTime, UpgradeWindowScript _script) {
        if (timersHashes == null) {
            timersHashes = new Dictionary<string, UpgradeTimer>();
        }
        // User data is initialized again after a sync; a timer already running for the key is kept.
        string key = SuperPunchBlock.CreateKey(_characterId, FENLEDEX.SuperPunchConfig.STYLE_ID + _styleIndex, FENLEDEX.SuperPunchConfig.LEVEL_ID + _levelIndex,
                                               FENLEDEX.SuperPunchConfig.STAGE_ID + _stageIndex, "STAR_" + _starsCount, _blockType);
        if (timersHashes.ContainsKey(key) && timersHashes[key].GetTimerTime() > 0) {
            return timersHashes[key];
        }
        UpgradeTimer timer = new UpgradeTimer();
        timer.Create(_characterId, _styleIndex, _levelIndex, _stageIndex, _starsCount, _blockType, _upgradeTime, null);
        timersHashes[timer.HashKey] = timer;
        return timer;
    }

    /// <summary>
    /// Starts the selected block's upgrade for skill points, or skips its running upgrade for gold.
    /// </summary>
    public void OnUpgradeButonClick() {
        // A tracked timer reading 0 matches neither branch, so the click only refreshes the window
        // and button.
        if (selectedBlock == null) {
            return;
        }
        SoundController.PlayOneShot("Button");
        int time = GetTimerTime(selectedBlock.BlockKey);
        if (time > 0) {
            SkipUpgrade(time);
        } else if (time == -1) {
            StartUpgrade();
        }
        UpdateWindow();
        UpdateBtnUpgrade();
    }

    /// <summary>
    /// The end time is stored in the character's data, so the upgrade survives a restart
    /// (UserDataManager.CheckUpgradesTimers).
    /// </summary>
    private void StartUpgrade() {
        // The cost and duration are the block's values from its last Update. With no timer
        // running, the duration is the full configured one.
        string spType = selectedBlock.SpType.ToString();
        if (!CanBuyUpgrade(selectedBlock.SpType, selectedBlock.SpValue)) {
            // Only prompts the tutorial hint.
            UserDataManager.Instance.WithdrawSkillPoints(spType, selectedBlock.SpValue);
            return;
        }
        string characterId = GetCharacterID();
        // The end time is written into the character data before WithdrawSkillPoints, which saves,
        // so the saved data includes it. A weapon stores the time under its style key; a super
        // punch stores it on the selected stage.
        int seconds = selectedBlock.GetUpgradeTime();
        long endTime = Utilities.GetTimeShiftInSeconds(seconds);
        FENLEDEX.CharacterData character = UserDataManager.Instance.GetCharacterById(characterId);
        if (selectedBlock.BlockType == BlockIconType.Weapon) {
            character.weaponData[GetSelectedStyleKey()].upgradeTime = endTime;
        } else {
            character.superPunchData.styles[selectedStyleIndex].stages[selectedBlock.Stage].upgradeTime = endTime;
        }
        // Saves the user data.
        UserDataManager.Instance.WithdrawSkillPoints(spType, selectedBlock.SpValue);

        // The timer key is rebuilt from the block's Level, Stage and Stars. The notification uses
        // the same key.
        UpgradeTimer timer = CreateUpgradeTimer(characterId, selectedStyleIndex, selectedBlock.Level, selectedBlock.Stage, selectedBlock.Stars,
                                                selectedBlock.BlockType, seconds, this);
        ManagerPushNotification.UpgradeNotification(timer.HashKey, seconds, selectedBlock.BlockType);
    }

    /// <summary>
    /// time &gt; 0 came from GetTimerTime on this key, so the timer entry exists. Gold is taken
    /// first, then the timer is stopped and the upgrade is finished at once with zero time.
    /// OnUpgradeTimerFinish removes the timer, so the later UpdateWindow sees -1.
    /// </summary>
    private void SkipUpgrade(int time) {
        int price = PremiumCountForSkip(time);
        if (!UserDataManager.Instance.CanBuyForGold(price)) {
            return;
        }
        UserDataManager.Instance.WithdrawPremiumCurrency(price);

        string key = selectedBlock.BlockKey;
        timersHashes[key].Stop();
        UpgradeParams upgrade = new UpgradeParams();
        upgrade.Create(GetCharacterID(), selectedStyleIndex, selectedBlock.Level, selectedBlock.Stage, selectedBlock.Stars, selectedBlock.BlockType, 0, null);
        upgrade.ProcessUpgradeFinish();
        OnUpgradeTimerFinish(key);
    }

    /// <summary>
    /// Rounds up to whole spans of SKIP_SECONDS_PER_GOLD. For example, 1 or 60 seconds cost 1 gold,
    /// 61 seconds cost 2, and 0 costs 0.
    /// </summary>
    public static int PremiumCountForSkip(int seconds) {
        return (seconds + SKIP_SECONDS_PER_GOLD - 1) / SKIP_SECONDS_PER_GOLD;
    }

    public static bool CanBuyUpgrade(FENLEDEX.SkillPointType type, int count) {
        return UserDataManager.Instance.CanTakeSkillPoints(type.ToString(), count);
    }

    public FENLEDEX.CharacterSuperPunchStylesData GetSelectedStyle() {
        return selectedStyle;
    }

    /// <summary>
    /// Acts only on resume, and only after Start has built the blocks. Timers catch up first so the
    /// blocks read the corrected times.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus || blocks == null || timersHashes == null) {
            return;
        }

        foreach (KeyValuePair<string, UpgradeTimer> pair in timersHashes) {
            pair.Value.UpdateAfterPause();
        }
        foreach (SuperPunchBlock block in blocks) {
            block.UpdateTimerAfterPause();
        }
    }

    public string GetCharacterID() {
        return UserDataManager.Instance.GetCharacterInfo().characterId;
    }

    public string GetSelectedStyleKey() {
        return FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex;
    }

    /// <summary>
    /// Static so timers, which outlive the window, can report without holding a reference to it.
    /// </summary>
    public static void OnUpgradeTimerTick(string key, int time) {
        if (mInstance != null) {
            mInstance.OnTimerTick(key, time);
        }
    }
    /// <summary>
    /// The main menu is refreshed whether or not the window is open.
    /// </summary>
    public static void OnUpgradeTimerFinish(string key) {
        if (mInstance != null) {
            mInstance.OnTimerFinished(key);
        }
        if (MainMenuController.Instance != null){
            MainMenuController.Instance.UpdateCharacterDataFields();
        }
    }

    /// <summary>
    /// Keys for blocks not currently shown, such as another style's, are ignored.
    /// </summary>
    public void OnTimerTick(string key, int time) {
        if (blocksHashes.ContainsKey(key)) {
            SuperPunchBlock block = blocksHashes[key];
            block.UpdateTimer(time);
        }
    }

    /// <summary>
    /// The window refreshes before the timer is removed, and nothing further refreshes it here. The
    /// later removal makes GetTimerTime return -1 for the key from then on.
    /// </summary>
    public void OnTimerFinished(string key) {
        if (blocksHashes.ContainsKey(key)) {
            UpdateWindow();
            UpdateBtnUpgrade();
        }
        if (timersHashes.ContainsKey(key)) {
            timersHashes.Remove(key);
        }
    }

    /// <summary>
    /// The window's button shows the selected block's SP cost, or its skip price while its upgrade
    /// runs, and is greyed when that cannot be paid.
    /// </summary>
    private void UpdateBtnUpgrade() {
        if (selectedBlock == null) {
            return;
        }
        selectedBlock.CheckUpgradeButtonEnableState();
        int time = GetTimerTime(selectedBlock.BlockKey);
        bool canPay;
        if (time > 0) {
            int price = PremiumCountForSkip(time);
            upgradeBtnSpAmount.text = price.ToString();
            upgradeBtnSpType.text = Localizator.Translate(Localizator.SKIP_FOR);
            canPay = UserDataManager.Instance.GetPremiumCount() >= price;
        } else {
            upgradeBtnSpAmount.text = selectedBlock.SpValue.ToString();
            upgradeBtnSpType.text = selectedBlock.SpType.ToString();
            canPay = CanBuyUpgrade(selectedBlock.SpType, selectedBlock.SpValue);
        }
        upgradeBtn.GetComponent<Image>().material = canPay ? null : greyScaleMaterialFilter;
    }

    /// <summary>
    /// -1 means no timer is tracked for the key. Otherwise the tracked timer's own reading is
    /// returned, which may be 0 after it runs out.
    /// </summary>
    public static int GetTimerTime(string key) {
        if (timersHashes != null && timersHashes.ContainsKey(key)) {
            return timersHashes[key].GetTimerTime();
        }
        return -1;
    }
}
