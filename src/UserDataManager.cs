/*
 * Lazily created singleton that holds the player's save record (currencies, energy, skill points,
 * owned characters, map progress) and a CharacterManager for the selected character. Loaded data
 * goes through SetUserData, which fills in defaults when it is null. InitUserData then rebuilds
 * energy from a stored recovery timestamp, syncs the current character and resumes or finishes
 * pending upgrade timers. Energy regeneration runs on a CountDownTimer attached to a GameObject
 * that persists across scenes and is created on demand. The stored recovery time is the moment
 * energy will be full again, or -1 when nothing is recovering.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class UserDataManager
{
    public delegate void OnTimerTick(int time);

    /// <summary>
    /// The whole save record. Nearly every method reads it, so it must be set through SetUserData
    /// before use.
    /// </summary>
    private FENLEDEX.UserData userData;
    private CharacterManager userCharacterManager;

    /// <summary>
    /// Created on first access through Instance.
    /// </summary>
    private static UserDataManager instance = null;

    /// <summary>
    /// Counts down to the next single energy point. It is created together with timerObject and
    /// discarded when BuyFullEnergy destroys that object.
    /// </summary>
    private CountDownTimer energyRecoverTimer;
    private GameObject timerObject;

    /// <summary>
    /// An optional UI listener that receives the remaining seconds on each tick. Only one listener
    /// is kept.
    /// </summary>
    private OnTimerTick onEnergyRecoverTimerTickCallback = null;

    public FENLEDEX.UserData UserData { get { return userData; } }
    public static UserDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserDataManager();
            }
            return instance;
        }
    }

    public UserDataManager()
    {
        userCharacterManager = new CharacterManager(true);
    }

    /// <summary>
    /// Returns the stored record. When null is passed, a new record with game-config defaults is
    /// created instead.
    /// </summary>
    public FENLEDEX.UserData SetUserData(FENLEDEX.UserData loadedUserData)
    {
        userData = loadedUserData;
        if (userData == null)
        {
            userData = new FENLEDEX.UserData();
            SetDefaultUserData();
        }

        return userData;
    }
    /// <summary>
    /// Every step reads userData, so SetUserData must run first. Energy is recomputed before
    /// upgrade timers are restored.
    /// </summary>
    public void InitUserData()
    {
        CheckEnergyRecover();
        SetLaunchGameTime();
        UpdateCurrentUserCharacter();
        CheckUpgradesTimers();
    }
    /// <summary>
    /// Starts at full energy, which is why the recovery time is set to -1. Each AddSkillPoints call
    /// also saves.
    /// </summary>
    private void SetDefaultUserData()
    {
        FENLEDEX.GameConfig gameConfig = GameConfigManager.Instance.GetGameConfig();
        userData.premiumCurrency = gameConfig.defaultPremiumCurrency;
        userData.softCurrency = gameConfig.defaultSoftCurrency;
        userData.energyCount = gameConfig.maxEnergyCount;

        FENLEDEX.CharacterData charData = LocalStorage.Instance.GetCharacterById(gameConfig.defaultCharacterId);
        charData.selectedStyle = FENLEDEX.STYLE_IDS.STYLE_1.ToString();
        userData.avaliableCharacters = new FENLEDEX.CharacterData[1] {  charData };
        userData.currentCharacterID = FENLEDEX.CharactersNameID.WU_JING.ToString();

        LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
        userData.skillPoints = new Dictionary<string, FENLEDEX.SkillPoint>();
        AddSkillPoints(FENLEDEX.SkillPointType.SP1.ToString(), 0);
        AddSkillPoints(FENLEDEX.SkillPointType.SP2.ToString(), 0);
        AddSkillPoints(FENLEDEX.SkillPointType.SP3.ToString(), 0);
        AddSkillPoints(FENLEDEX.SkillPointType.SP4.ToString(), 0);

        FENLEDEX.MapData mapData = new FENLEDEX.MapData();
        mapData.stagesData = new Dictionary<string, FENLEDEX.StageData>();
        // Each of the four stages gets one empty MapLevelData per level, using counts from the
        // game config.
        foreach (string stageName in new string[] { "Stage_1", "Stage_2", "Stage_3", "Stage_4" })
        {
            FENLEDEX.StageData data = new FENLEDEX.StageData();
            int levelsCount = GameConfigManager.Instance.GetLevelsInStage(stageName);
            data.levelsData = new FENLEDEX.MapLevelData[levelsCount];
            for (int levelIndex = 0; levelIndex < levelsCount; levelIndex++)
            {
                data.levelsData[levelIndex] = new FENLEDEX.MapLevelData();
            }
            mapData.stagesData[stageName] = data;
        }
        //open first stage level
        mapData.stagesData["Stage_1"].isOpened = true;
        // The first stage is flagged opened before this assignment, so a new player can start
        // there.
        userData.mapData = mapData;
    }

    /// <summary>
    /// Falls back to index 0 when the ID is not owned, so an unknown current character resolves to
    /// the first owned one.
    /// </summary>
    private int GetCharacterIndexById(string characterID)
    {
        for (int i = 0; i < userData.avaliableCharacters.Length; i++)
        {
            if (userData.avaliableCharacters[i].characterId == characterID)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Does nothing if the character is already owned. Otherwise it grows the array by one and
    /// appends the record with a style ID of STYLE_ID plus "1".
    /// </summary>
    public void AddOpenedCharacter(string characterID)
    {
        bool opened = false;
        for (int i = 0; i < userData.avaliableCharacters.Length; i++)
        {
            if (userData.avaliableCharacters[i].characterId == characterID)
                opened = true;
        }

        if (!opened)
        {
            Array.Resize(ref userData.avaliableCharacters, userData.avaliableCharacters.Length + 1);

            FENLEDEX.CharacterData charData = LocalStorage.Instance.GetCharacterById(characterID);
            charData.selectedStyle = FENLEDEX.SuperPunchConfig.STYLE_ID + "1";
            userData.avaliableCharacters[userData.avaliableCharacters.Length - 1] = charData;
        }
    }

    public CharacterManager GetCharacterManager()
    {
        return userCharacterManager;
    }

    private void SetLaunchGameTime()
    {
    }

    /// <summary>
    /// Returns null when the character is not owned.
    /// </summary>
    public FENLEDEX.CharacterData GetCharacterById(string characterId)
    {
        for (int i = 0; i < userData.avaliableCharacters.Length; i++)
        {
            if (userData.avaliableCharacters[i].characterId == characterId)
            {
                return userData.avaliableCharacters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Expects at least one owned character, since index 0 is the fallback.
    /// </summary>
    private void UpdateCurrentUserCharacter()
    {
        userCharacterManager.SetCharacterData(userData.avaliableCharacters[GetCharacterIndexById(userData.currentCharacterID)]);
    }

    /// <summary>
    /// Stored stats and weapon level change only when the given style is the character's selected
    /// style. The loop stops at the first ID match either way. The CharacterManager copy is then
    /// updated separately under the same conditions.
    /// </summary>
    public void SetUpgradedWeaponParams(string characterId, int totalDamage, int maxLifeValue, string style, int levelIndex, int starsCount)
    {
        for (int i = 0; i < userData.avaliableCharacters.Length; i++)
        {
            if (userData.avaliableCharacters[i].characterId == characterId)
            {
                if (userData.avaliableCharacters[i].selectedStyle == style)
                {
                    userData.avaliableCharacters[i].totalDamage = totalDamage;
                    userData.avaliableCharacters[i].maxLifeValue = maxLifeValue;
                    userData.avaliableCharacters[i].weaponData[style].levelIndex = levelIndex;
                    userData.avaliableCharacters[i].weaponData[style].starsCount = starsCount;
                }
                break;
            }
        }

        if (userCharacterManager.characterData.characterId == characterId && userCharacterManager.characterData.selectedStyle == style)
        {
            userCharacterManager.characterData.totalDamage = totalDamage;
            userCharacterManager.characterData.maxLifeValue = maxLifeValue;
        }
    }


    /// <summary>
    /// Returns whether the ID differed, but always refreshes the active character and saves.
    /// </summary>
    public bool ChangeCurrentCharacterByIndex(string characterID)
    {
        bool hasChanges = userData.currentCharacterID != characterID;
        userData.currentCharacterID = characterID;
        UpdateCurrentUserCharacter();
        LocalStorage.Instance.SaveUserData();
        return hasChanges;
    }

    public void SetLifeLimitForCharacter(ObscuredFloat lifeLimit)
    {
        userCharacterManager.SetLifeLimit(lifeLimit);
    }

    /// <summary>
    /// Ignored in levels where super punch is unavailable. Otherwise the super punch button state
    /// is refreshed after the gauge grows.
    /// </summary>
    public void AddGauge(float gauge)
    {
        if (LevelManager.instance.IsSuperPunchAvailableInThisLevel() == false)
            return;

        userCharacterManager.AddGauge(gauge);
        ControlFreakButtonsManager.UpdateSuperPunchButtonState();
    }

    public CharacterInfo GetCharacterInfo()
    {
        return userCharacterManager.GetCharacterInfo();
    }

    public int GetAvailableSuperPunchLevel()
    {
        // Truncates gauge points, for example 2.7 gives level 2.
        return (int)userCharacterManager.GetCharacterInfo().currentGaugePoints;
    }

    /// <summary>
    /// Works out current energy from the seconds left until full. Example: max 10, 300 seconds per
    /// point, 700 seconds left gives 2 points plus a 100-second remainder, so 3 points are missing.
    /// Energy becomes 7 and the timer starts at 100. With exactly 600 left, energy is 8 and the
    /// timer starts at 300. If the time has passed or is -1, energy is set to full.
    /// </summary>
    private void CheckEnergyRecover()
    {

        int maxEnergy = GameConfigManager.Instance.MaxEnergyCount;
        // Clamps energy above the configured maximum, for example after the config lowers the
        // maximum.
        if (userData.energyCount > maxEnergy)
        {
            userData.energyCount = maxEnergy;
            LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
        }

        long recoveryTime = LocalStorage.Instance.GetEnergyRecoveryTime();
        long energyCostDiff = recoveryTime - Utilities.GetCurrentTimeSeconds();
        if (energyCostDiff > 0)
        {
            int energyCostTime = GameConfigManager.Instance.GetRecoverTimeForEnergy();
            int timeForRecoverNext = 0;

            int removedEnergy = (int)(energyCostDiff / energyCostTime);
            if ((energyCostDiff % energyCostTime) != 0)
            {
                timeForRecoverNext = (int)(energyCostDiff % energyCostTime);
                removedEnergy++;
            }
            else
            {
                timeForRecoverNext = energyCostTime;
            }
            userData.energyCount = maxEnergy - removedEnergy;
            if (userData.energyCount > maxEnergy)
            {
                userData.energyCount = maxEnergy;
                LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
            }
            // If more points are missing than the maximum, energy stops at 0.
            if (userData.energyCount < 0)
            {
                userData.energyCount = 0;
            }
            if (userData.energyCount == maxEnergy)
            {
                StopTimerWhenAllEnergyRecovered();
            }
            else
            {
                StartEnergyRecoverTimer(timeForRecoverNext);
            }
        }
        else
        {
            userData.energyCount = GameConfigManager.Instance.MaxEnergyCount;
            StopTimerWhenAllEnergyRecovered();
        }
    }

    /// <summary>
    /// Acts only while the countdown is running. It then stops the countdown, resets the panel
    /// timer and clears the recovery time.
    /// </summary>
    private void StopTimerWhenAllEnergyRecovered()
    {
        if (timerObject != null && energyRecoverTimer != null && energyRecoverTimer.IsTimerRunning())
        {
            energyRecoverTimer.StopTimer();
            if (UserEnergyPanelScript.Instance != null)
            {
                UserEnergyPanelScript.Instance.ResetEnergyTimer();
            }

            LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
        }
    }

    /// <summary>
    /// If energy is below the round cost, it returns without changes and shows a tutorial prompt
    /// when a tutorial exists. Otherwise the full-energy timestamp moves one recovery period later.
    /// From full energy this starts from a shift of the current time. Otherwise it adds to the
    /// stored time, or to now when the stored time is -1. Example: stored 1000 plus 300 gives 1300.
    /// </summary>
    public void WithdrawEnergyPoint()
    {
        int diff = userData.energyCount - GameConfigManager.Instance.EnergyNeededForSimpleRound;

        if (diff < 0)
        {
            if (TutorialController.Instance != null)
            {
                SoundController.PlayOneShot("Canceled");
                TutorialController.Instance.OnEnergyEnd("EnergyField");
            }

            return;
        }

        int energyCost = GameConfigManager.Instance.GetRecoverTimeForEnergy();
        long time = 0;
        if (userData.energyCount == GameConfigManager.Instance.MaxEnergyCount)
        {
            time = Utilities.GetTimeShiftInSeconds(energyCost);
        }
        else
        {
            long tempTime = LocalStorage.Instance.GetEnergyRecoveryTime();
            if (tempTime == -1)
            {
                tempTime = Utilities.GetCurrentTimeSeconds();
            }
            time = tempTime + energyCost;
        }

        LocalStorage.Instance.SaveEnergyRecoveryTime(time);
        userData.energyCount -= GameConfigManager.Instance.EnergyNeededForSimpleRound;

        if (TopGuiBarsManager.Instance != null)
        {
            TopGuiBarsManager.Instance.UpdateEnergyCount();
        }

        // A running countdown keeps going, so progress toward the next point is not reset.
        if (energyRecoverTimer == null || !energyRecoverTimer.IsTimerRunning())
        {
            StartEnergyRecoverTimer(energyCost);
        }
        LocalStorage.Instance.SaveUserData();
    }

    /// <summary>
    /// The timer object is built once, kept across scene loads, and given its callbacks once. Later
    /// calls only reset the time and restart it.
    /// </summary>
    private void StartEnergyRecoverTimer(int time)
    {
        if (timerObject == null)
        {
            timerObject = new GameObject("ENERGY_RECOVER_TIMER");
            GameObject.DontDestroyOnLoad(timerObject);
            energyRecoverTimer = timerObject.AddComponent<CountDownTimer>();
            energyRecoverTimer.SetTimer(0, OnEnergyRecoverTimerTick, onEnergyRecoverTimerFinish);
        }
        Debug.Log("===== StartEnergyRecoverTimer ========");
        energyRecoverTimer.SetTime(time);
        energyRecoverTimer.StartTimer();

        // Pushes the new value to the listener at once instead of waiting for the first tick.
        OnEnergyRecoverTimerTick();
    }

    /// <summary>
    /// Sends the current value immediately when a countdown is running, so a newly opened panel
    /// shows it straight away.
    /// </summary>
    public void SetRecoverTimerTickCallback(OnTimerTick callback)
    {
        onEnergyRecoverTimerTickCallback = callback;
        if (onEnergyRecoverTimerTickCallback != null
            && energyRecoverTimer != null
            && energyRecoverTimer.IsTimerRunning())
        {
            onEnergyRecoverTimerTickCallback(energyRecoverTimer.GetTimerValue());
        }
    }

    private void OnEnergyRecoverTimerTick()
    {
        if (onEnergyRecoverTimerTickCallback != null)
        {
            onEnergyRecoverTimerTickCallback(energyRecoverTimer.GetTimerValue());
        }
    }

    /// <summary>
    /// Adds one point and saves. It restarts a full period until energy reaches the maximum, then
    /// clears the recovery time.
    /// </summary>
    private void onEnergyRecoverTimerFinish()
    {
        userData.energyCount++;
        LocalStorage.Instance.SaveUserData();
        if (TopGuiBarsManager.Instance != null)
        {
            TopGuiBarsManager.Instance.UpdateEnergyCount();
        }

        int maxEnergy = GameConfigManager.Instance.MaxEnergyCount;
        if (userData.energyCount < maxEnergy)
        {
            StartEnergyRecoverTimer(GameConfigManager.Instance.GetRecoverTimeForEnergy());
        }
        else
        {
            LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
        }
    }

    /// <summary>
    /// The explicit -1 is needed because StopTimerWhenAllEnergyRecovered clears the time only when
    /// a countdown is running.
    /// </summary>
    public void FillEnergy()
    {
        StopTimerWhenAllEnergyRecovered();
        LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
        userData.energyCount = GameConfigManager.Instance.MaxEnergyCount;
        LocalStorage.Instance.SaveUserData();
    }

    public ObscuredInt GetEnergyCount()
    {
        return userData.energyCount;
    }
       
    public ObscuredInt GetPremiumCount()
    {
        return userData.premiumCurrency;
    }

    public ObscuredFloat GetCurrentCharacterMaxHealth()
    {
        return userCharacterManager.MaxLifeValue();
    }

    public ObscuredInt GetCurrentCharacterTotalDamage()
    {
        return userCharacterManager.TotalDamageValue();
    }

    /// <summary>
    /// Seconds until full energy. The result is negative when the timestamp has passed or is -1.
    /// </summary>
    public ObscuredInt GetTimeForEnergyRecover()
    {
        return (int)(LocalStorage.Instance.GetEnergyRecoveryTime() - Utilities.GetCurrentTimeSeconds());
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unknown type throws instead of returning false.
    /// </summary>
    public bool CanTakeSkillPoints(string type, int count)
    {
        return (userData.skillPoints[type].count - count >= 0);
    }

    /// <summary>
    /// Withdraws only when enough points exist. Otherwise it shows a tutorial prompt for the
    /// missing type and amount.
    /// </summary>
    public void WithdrawSkillPoints(string type, int count)
    {
        if (CanTakeSkillPoints(type, count))
            AddSkillPoints(type, -count);
        else
        {
            if (TutorialController.Instance != null)
            {
                TutorialController.Instance.OnSpEnd("Background-Image", type, count);
            }
        }

    }

    /// <summary>
    /// A negative count subtracts. An unknown type creates a new entry with the count. It saves on
    /// every call.
    /// </summary>
    public void AddSkillPoints(string type, int count)
    {
        if (userData.skillPoints.ContainsKey(type))
        {
            userData.skillPoints[type].count += count;
        }
        else
        {
            userData.skillPoints[type] = new FENLEDEX.SkillPoint(type, count);
        }
        LocalStorage.Instance.SaveUserData();
    }

    public void AddPremiumCurrency(int gold)
    {
        userData.premiumCurrency += gold;
        LocalStorage.Instance.SaveUserData();
    }

    /// <summary>
    /// Subtracts without a balance check here, then saves and refreshes the premium currency
    /// display.
    /// </summary>
    public void WithdrawPremiumCurrency(int gold)
    {
        userData.premiumCurrency -= gold;
        LocalStorage.Instance.SaveUserData();
        TopGuiBarsManager.Instance.UpdatePremiumCurrency();
        
    }

    /// <summary>
    /// Returns 0 for an unknown type.
    /// </summary>
    public ObscuredInt GetSkillPointValue(string skillPointType)
    {
        if (userData.skillPoints.ContainsKey(skillPointType))
            return userData.skillPoints[skillPointType].count;
        else
            return 0;
    }

    /// <summary>
    /// Clears all push notifications, then adds them back only for upgrades still running, checking
    /// STYLE_1 and STYLE_2 of every owned character.
    /// </summary>
    private void CheckUpgradesTimers()
    {
        ManagerPushNotification.ClearPushList(); // just need to remove all push notifications

        for (int characterIndex = 0; characterIndex < userData.avaliableCharacters.Length; characterIndex++)
        {
            CheckTime(userData.avaliableCharacters[characterIndex], "STYLE_1");
            CheckTime(userData.avaliableCharacters[characterIndex], "STYLE_2");
        }
    }

    /// <summary>
    /// An upgradeTime of 0 means nothing is pending. A time in the past is finished at once, and
    /// the duration passed is then negative. A future time becomes an upgrade timer with the
    /// remaining seconds and a push notification when a timer is returned.
    /// </summary>
    private void CheckTime(FENLEDEX.CharacterData character, string style)
    {
        long upgradeTime = character.weaponData[style].upgradeTime;
        if (upgradeTime != 0)
        {
            long time = Utilities.GetCurrentTimeSeconds();
            if (upgradeTime < time)
            {
                UpgradeParams up = new UpgradeParams();
                up.Create(character.characterId,
                   SuperPunchManager.Instance.GetStyleIndexByKey(style),
                    character.weaponData[style].levelIndex,
                    0, // stage
                    character.weaponData[style].starsCount,
                    BlockIconType.Weapon,
                    (int)(upgradeTime - Utilities.GetCurrentTimeSeconds()),
                   null);

                up.ProcessUpgradeFinish();
            }
            else
            {
                int upgradeTimeDuration = (int)(upgradeTime - Utilities.GetCurrentTimeSeconds());
                UpgradeTimer timer = UpgradeWindowScript.CreateUpgradeTimer(character.characterId,
                   SuperPunchManager.Instance.GetStyleIndexByKey(style),
                    character.weaponData[style].levelIndex,
                    0, // stage
                    character.weaponData[style].starsCount,
                    BlockIconType.Weapon,
                    upgradeTimeDuration,
                   null);
                if (timer != null)
                {
                    // add push notification
                    ManagerPushNotification.UpgradeNotification(timer.HashKey, upgradeTimeDuration, BlockIconType.Weapon);
                }
            }
        }

        // Super punch stages 1 to 3 are checked, so the style's stages collection must have
        // entries up to index 3. Stage 0 is not checked.
        int styleIndex = SuperPunchManager.Instance.GetStyleIndexByKey(style);
        for (int stageIndex = 1; stageIndex <= 3; stageIndex++)
        {
            FENLEDEX.CharacterSuperPunchStageData superPunchStageData = character.superPunchData.styles[styleIndex].stages[stageIndex];
            upgradeTime = superPunchStageData.upgradeTime;
            if (upgradeTime != 0)
            {
                long time = Utilities.GetCurrentTimeSeconds();
                if (upgradeTime < time)
                {
                    UpgradeParams up = new UpgradeParams();
                    up.Create(character.characterId,
                       styleIndex,
                       SuperPunchManager.Instance.GetLevelIndexByKey(superPunchStageData.levelId),
                       stageIndex, // stage
                       0,
                       BlockIconType.SuperPunch,
                        (int)(upgradeTime - Utilities.GetCurrentTimeSeconds()),
                       null);

                    up.ProcessUpgradeFinish();
                }
                else
                {
                    int upgradeTimeDuration = (int)(upgradeTime - Utilities.GetCurrentTimeSeconds());
                    UpgradeTimer timer = UpgradeWindowScript.CreateUpgradeTimer(character.characterId,
                       styleIndex,
                       SuperPunchManager.Instance.GetLevelIndexByKey(superPunchStageData.levelId),
                       stageIndex,
                       0,
                       BlockIconType.SuperPunch,
                        upgradeTimeDuration,
                       null);
                    if (timer != null)
                    {
                        // add push notification
                        ManagerPushNotification.UpgradeNotification(timer.HashKey, upgradeTimeDuration, BlockIconType.SuperPunch);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Changes the active character's stored style and the CharacterManager copy, then saves.
    /// </summary>
    public void SaveSelectedStyle(string styleID)
    {
        string characterId = userCharacterManager.characterData.characterId;
        for (int i = 0; i < userData.avaliableCharacters.Length; i++)
        {
            if(userData.avaliableCharacters[i].characterId == characterId)
            {
                userData.avaliableCharacters[i].selectedStyle = styleID;
                break;
            }
        }
        userCharacterManager.SetSelectedWeapon(styleID);
        LocalStorage.Instance.SaveUserData();
    }

    /// <summary>
    /// LevelSelector.OPEN_ALL_LEVELS overrides stored progress.
    /// </summary>
    public bool IsStageEnabled(string stageId)
    {
        if (LevelSelector.OPEN_ALL_LEVELS)
        {
            return true;
        }

        return userData.mapData.stagesData[stageId].isOpened;
    }

    public FENLEDEX.MapData GetMapData()
    {
        return userData.mapData;
    }

    /// <summary>
    /// The ID is split on underscores, and the second and third parts are the stage and level
    /// numbers. For example, "a_2_7" updates Stage_2 at levelsData[6]. Level 99 returns without
    /// changes.
    /// </summary>
    public void SetLevelAsWon(string levelId, int score)
    {
        string[] slices = levelId.Split(new string[] { "_" }, StringSplitOptions.None);
        int stageIndex = int.Parse(slices[1]);
        int levelIndex = int.Parse(slices[2]);

        //Tutorial is passed
        if (levelIndex == 99)
        {
            return;
        }

        FENLEDEX.MapLevelData levelData = userData.mapData.stagesData["Stage_" + stageIndex].levelsData[levelIndex - 1];
        Debug.Log("!!! score - "+score);
        if (levelData.levelScore < score)
            levelData.levelScore = score;

        // The first win marks the level passed and counts it. Level 25 of stage 1 or 2 stores that
        // stage index under STAGE_ID_OPENED. The first character type unlocked at this stage and
        // level is stored under CHARACTER_ID_OPENED.
        if (!levelData.isPassed)
        {
            levelData.isPassed = true;
            userData.mapData.stagesData["Stage_" + stageIndex].winLevels++;

            if (stageIndex == 1 && levelIndex == 25)
            {
                Debug.Log("STAGE_2 opened!");
                  ObscuredPrefs.SetInt(Config.STAGE_ID_OPENED, stageIndex);
                ObscuredPrefs.Save();
         
            }
            if (stageIndex == 2 && levelIndex == 25)
            {
                Debug.Log("STAGE_3 opened!");
                  ObscuredPrefs.SetInt(Config.STAGE_ID_OPENED, stageIndex);
                ObscuredPrefs.Save();
 
            }
            if (stageIndex == 3 && levelIndex == 25)
            {
                Debug.Log("STAGE_3 passed");
            }

            Dictionary<string, FENLEDEX.CharactersTypesData> characters = LocalStorage.Instance.charactersTypes;
            foreach(KeyValuePair<string, FENLEDEX.CharactersTypesData> charData in characters)
            {
                if (charData.Value.availableFromStage == stageIndex && charData.Value.availableFromLevel == levelIndex)
                {
                      ObscuredPrefs.SetString(Config.CHARACTER_ID_OPENED, charData.Key);
                    ObscuredPrefs.Save();
                  
                    break;
                }
            }
        }

        // unlock next stage
        if (stageIndex <= 3 && GameConfigManager.Instance.GetGameConfig().globalMapConfig["Stage_"+ stageIndex].levelsCount == levelIndex)
        {
            // Runs on every win of a stage's last level, not only the first. Finishing stage 3
            // opens Stage_4.
            userData.mapData.stagesData["Stage_" + (stageIndex + 1)].isOpened = true;
        }
        
        LocalStorage.Instance.SaveUserData();
    }

    /// <summary>
    /// Works only below maximum energy and when the gold is affordable. The timer object is
    /// destroyed and the tick listener dropped, so the next recovery creates a new timer and UI
    /// must register again.
    /// </summary>
    public void BuyFullEnergy(int price)
    {
        int maxEnergy = GameConfigManager.Instance.MaxEnergyCount;
        if (userData.energyCount < GameConfigManager.Instance.MaxEnergyCount && CanBuyForGold(price))
        {
            userData.energyCount = maxEnergy;
            userData.premiumCurrency -= price;
            LocalStorage.Instance.SaveEnergyRecoveryTime(-1);
            if (timerObject != null && energyRecoverTimer != null)
            {
                energyRecoverTimer.StopTimer();
                energyRecoverTimer = null;
                onEnergyRecoverTimerTickCallback = null;
                GameObject.Destroy(timerObject);
            }
            LocalStorage.Instance.SaveUserData();
        }
    }

    /// <summary>
    /// Plays a cancel sound and shows the add-currency tutorial prompt when the player cannot
    /// afford the price and a tutorial exists.
    /// </summary>
    public bool CanBuyForGold(int goldPrice)
    {
        bool canBuy = userData.premiumCurrency - goldPrice >= 0;
        if(canBuy == false && TutorialController.Instance != null)
        {
            SoundController.PlayOneShot("Canceled");
            TutorialController.Instance.OnCurrencyEnd("AddPremiumBtn");
        }
        return canBuy;
    }

    /// <summary>
    /// Recomputes energy from the stored timestamp only while a countdown is running, so the count
    /// reflects the real time that passed during the pause.
    /// </summary>
    public void CheckTimerAfterGamePause()
    {
        if(timerObject != null && energyRecoverTimer != null && energyRecoverTimer.IsTimerRunning())
        {
            CheckEnergyRecover();
            TopGuiBarsManager.Instance.UpdateEnergyCount();
        }

    }
}
