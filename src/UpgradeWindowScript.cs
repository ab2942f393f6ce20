using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// blocks[0] must be a WeaponBlock and blocks[1..3] the three tiers.
/// </summary>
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

    public static UpgradeWindowScript mInstance = null;
    public static UpgradeWindowScript instance {
        get {
            return mInstance;
        }
    }

    private int selectedStyleIndex = -1;
    private int selectedStageIndex = -1;

    private SuperPunchBlock[] blocks;
    private Dictionary<string, SuperPunchBlock> blocksHashes = null;
    /// <summary>
    /// Static, so timers outlive this menu object and keep ticking after it closes.
    /// </summary>
    private static Dictionary<string, UpgradeTimer> timersHashes = null;

    private FENLEDEX.CharacterSuperPunchStylesData selectedStyle;
    private FENLEDEX.CharacterWeaponData characterWeaponData;
    private SuperPunchBlock selectedBlock;

    private static Dictionary<int, Dictionary<int, CountDownTimer>> superPunchTimers;
    private CharacterManager characterManager;
    public static void ShowMenu(Canvas canvas) {
    }

    void Start() {
    }


    /// <summary>
    /// UpdateWindow rebuilds the block keys, so timer times are read only after it.
    /// </summary>
    private void SelectStyle(int styleIndex) {
        selectedStyleIndex = styleIndex;
        selectedStyle = characterManager.GetSuperPunchData().styles[selectedStyleIndex];

        UpdateWindow();

        for (int i = 0; i < 4; i++) {
            blocks[i].SetTimerTimeIfExists(GetTimerTime(blocks[i].BlockKey));
        }

        // Only style indexes 1 and 2 have an icon and a frame.
        style1Icon.gameObject.SetActive(styleIndex == 1);
        style2Icon.gameObject.SetActive(styleIndex == 2);

        style1Rect.gameObject.SetActive(styleIndex == 1);
        style2Rect.gameObject.SetActive(styleIndex == 2);
    }

    public void UpdateWindow() {
        // The 'as' cast gives null unless blocks[0] is a WeaponBlock.
        characterWeaponData = characterManager.GetWeaponData()[FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex];
        (blocks[0] as WeaponBlock).Update(characterWeaponData);

        string characterId = (string) UserDataManager.Instance.GetCharacterInfo().characterId;
        for (int i = 1; i <= 3; i++) {
            // Stage data is read at indexes 1..3.
            blocks[i].Update(characterId, FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex, FENLEDEX.SuperPunchConfig.STAGE_ID + i, selectedStyle.stages[i]);
        }
        // Rebuilt after each refresh because keys change with style, level and stars. Add throws
        // on a duplicate, so all four keys must differ.
        blocksHashes.Clear();
        for (int i = 0; i < 4; i++) {
            blocksHashes.Add(blocks[i].BlockKey, blocks[i]);
        }

        UpdateUserSpCount();
    }

    private void SelectBlockByIndex(int index) {
        // Reselecting the current slot does nothing.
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

    public void UpdateUserSpCount() {
       if (selectedBlock != null) {
            currentSpPointsField.text = UserDataManager.Instance.GetSkillPointValue(selectedBlock.SpType.ToString()).ToString();
        }
    }


    private int GetLevel(string levelId) {
        return SuperPunchManager.Instance.GetLevelIndexByKey(levelId);
    }

    public void OnBackButtonClick() {
        SoundController.PlayOneShot("Button");
        Destroy(gameObject);
    }

    public void OnChooseStyleClick() {
        MainMenuController.Instance.UpdateCharacterDataFields();
    }

    public void OnStyleBtnClick(int styleIndex) {
        SelectStyle(styleIndex);
    }

    public void OnIconClick(GameObject icon) {
    }

    public static UpgradeTimer CreateUpgradeTimer(string _characterId, int _styleIndex, int _levelIndex, int _stageIndex, int _starsCount, BlockIconType _blockType, int _upgradeTime, UpgradeWindowScript _script) {
        UpgradeTimer timer = new UpgradeTimer();
        timer.Create(_characterId, _styleIndex, _levelIndex, _stageIndex, _starsCount, _blockType, _upgradeTime, null);
        timersHashes = new Dictionary<string, UpgradeTimer>();
        timersHashes.Add(timer.HashKey, timer);
        return timer;
    }

    public void OnUpgradeButonClick() {
    }

    public FENLEDEX.CharacterSuperPunchStylesData GetSelectedStyle() {
        return selectedStyle;
    }

    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus || blocks == null) {
            return;
        }

        foreach (KeyValuePair<string, UpgradeTimer> pair in timersHashes) {
            pair.Value.UpdateAfterPause();
        }
    }

    public string GetCharacterID() {
        return (string) UserDataManager.Instance.GetCharacterInfo().characterId;
    }

    public string GetSelectedStyleKey() {
        return FENLEDEX.SuperPunchConfig.STYLE_ID + selectedStyleIndex;
    }

    /// <summary>
    /// Timers call these statically. They do nothing while no menu instance is set.
    /// </summary>
    public static void OnUpgradeTimerTick(string key, int time) {
        if (mInstance != null) {
            mInstance.OnTimerTick(key, time);
        }
    }
    /// <summary>
    /// Character data fields are refreshed even when this menu is closed.
    /// </summary>
    public static void OnUpgradeTimerFinish(string key) {
        if (mInstance != null) {
            mInstance.OnTimerFinished(key);
        }
        if (MainMenuController.Instance != null){
            MainMenuController.Instance.UpdateCharacterDataFields();
        }
    }

    public void OnTimerTick(string key, int time) {
        if (blocksHashes.ContainsKey(key)) {
            SuperPunchBlock block = blocksHashes[key];
            block.UpdateTimer(time);
        }
    }

    /// <summary>
    /// Rebuilds the window only for a shown block's key. The finished timer is always dropped from
    /// the map.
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

    private void UpdateBtnUpgrade() {
    }

    /// <summary>
    /// -1 means no timer, the same convention the blocks use.
    /// </summary>
    private int GetTimerTime(string key) {
        if (timersHashes.ContainsKey(key)) {
            return timersHashes[key].GetTimerTime();
        }
        return -1;
    }
}
