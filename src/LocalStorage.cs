/*
 * Keeps game configuration and player data in memory in one MonoBehaviour that survives scene
 * loads, backed by JSON stored in ObscuredPrefs. The first Awake checks a stored data version and
 * wipes every pref when it differs, then loads configs from prefs or bundled Resources and finally
 * hands the saved user record to UserDataManager. WraperClass.SyncCallback later merges server
 * data through UpdateLocations, UpdateCharaceters and Save, so the next start reads those saved
 * copies first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using FENLEDEX;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

//base class MonoBehavior
internal class LocalStorage : MonoBehaviour {
    #region Instance
    /// <summary>
    /// Set only by the first Awake; Instance returns null until some LocalStorage component has
    /// woken.
    /// </summary>
    static LocalStorage instance = null;
    /// <summary>
    /// Lets only the first component to wake become the instance and run the load sequence; later
    /// copies change nothing.
    /// </summary>
    static bool wasStorageInitialized = false;
    private const string USER_DATA_VERSION_KEY = "USER_DATA_VERSION";
    /// <summary>
    /// When the version stored under USER_DATA_VERSION_KEY differs from this value, Awake deletes
    /// all prefs and writes this value back, so changing it discards every saved entry on the next
    /// launch.
    /// </summary>
    private const int USER_DATA_VERSION_INDEX = 66;

    /// <summary>
    /// Read by WraperClass.SyncCallback to decide whether the server's user record replaces the
    /// local one; Awake clears it right after wiping the prefs.
    /// </summary>
    public static bool needSyncUserDataFromServer = true;
    
    public static LocalStorage Instance {
        get {
            return instance;
        }
    }
    #endregion
    public CharacterData CharacterData;
    public LevelCharacters levelCharacters;
    public LocationsLevels locationsLevels;
    LocationsModels locationModels;
    public Dictionary<string, CharactersTypesData> charactersTypes;
    public SettingsInfo settingsInfo;
    public ShopItems ShopItems;
    public static readonly string SERVER_URL = "gameserver.example";
    public static readonly string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";

    private const bool USR_LOCAL_LEVELS_CONFIG = false;

    public const string USER_DATA_KEY = "UserData";

    private void Awake()
    {
        if (!LocalStorage.wasStorageInitialized)
        {
            instance = this;
            LocalStorage.wasStorageInitialized = true;
            UnityEngine.Object.DontDestroyOnLoad(this);
            // The key is set before any ObscuredPrefs read, since every following read decodes
            // with it.
            ObscuredPrefs.SetNewCryptoKey("YOUR_PREFS_CRYPTO_KEY");
            int dataVersion = ObscuredPrefs.GetInt(USER_DATA_VERSION_KEY);
            if (dataVersion != USER_DATA_VERSION_INDEX)
            {
                LocalStorage.needSyncUserDataFromServer = false;
                ObscuredPrefs.DeleteAll();
                ObscuredPrefs.SetInt(USER_DATA_VERSION_KEY, USER_DATA_VERSION_INDEX);
            }
            dataVersion = ObscuredPrefs.GetInt(USER_DATA_VERSION_KEY);
            // The wipe runs before these loaders, so after it they find no saved JSON and fall
            // back to bundled resources or defaults; InitUser runs last, after all configs and
            // both managers are set up.
            this.LoadGameConfig();
            this.LoadCharacters();
            this.LoadLocations();
            this.LoadLocationModels();
            this.LoadShopItems();
            this.LoadCharactersTypesConfig();
            this.LoadSettings();
            WeaponManager.Instance.InitWeaponsConfig();
            SuperPunchManager.Instance.InitSuperPunchData();
            this.InitUser();
        }
    }

    /// <summary>
    /// With no stored settings a default SettingsInfo is created and saved at once, so later
    /// launches read it back.
    /// </summary>
    private void LoadSettings() {
        string json = ObscuredPrefs.GetString("SettingsInfo");
        if (!string.IsNullOrEmpty(json)) {
            settingsInfo = JsonConvert.DeserializeObject<SettingsInfo>(json);
        } else {
            settingsInfo = new SettingsInfo();
            Save(settingsInfo, "SettingsInfo");
        }
    }

    public void Init()
    {
        UserDataManager.Instance.InitUserData();
        SaveUserData();
    }

    /// <summary>
    /// Reads stored prices only; with none stored ShopItems stays null until
    /// WraperClass.SyncCallback assigns server prices.
    /// </summary>
    private void LoadShopItems() {
        string json = ObscuredPrefs.GetString("ShopItems");
        if (!string.IsNullOrEmpty(json)) {
            ShopItems = JsonConvert.DeserializeObject<ShopItems>(json);
        }
    }

    private void LoadCharactersTypesConfig() {
        // We get hte character params from resources
        TextAsset charactersTypesConfig = (TextAsset)Resources.Load("Configs/CharactersTypesConfig");
        charactersTypes = JsonConvert.DeserializeObject<Dictionary<string, CharactersTypesData>>(charactersTypesConfig.text);
    }

    /// <summary>
    /// Hands the record saved under USER_DATA_KEY to UserDataManager, then saves whatever the
    /// manager holds, making that the stored copy.
    /// </summary>
    void InitUser() {
        UserData userData = Load<UserData>(USER_DATA_KEY);
        UserDataManager.Instance.SetUserData(userData);
        SaveUserData();
    }

    public void SaveUserData() {
        // Save the local data in storage for now
        Save(UserDataManager.Instance.UserData, USER_DATA_KEY);
    }

    /// <summary>
    /// A list saved by UpdateCharaceters under "LevelCharacters" takes precedence; the bundled
    /// Characters_1 file is parsed only when none is stored.
    /// </summary>
    void LoadCharacters() {
        // We get hte character params from resources
        string charactersConfigData = ObscuredPrefs.GetString("LevelCharacters");
        if (string.IsNullOrEmpty(charactersConfigData)) {
            TextAsset charactersConfig = (TextAsset)Resources.Load("CharactersData/Characters_1");
            charactersConfigData = charactersConfig.text;
        }
        levelCharacters = JsonConvert.DeserializeObject<LevelCharacters>(charactersConfigData);
    }

    void LoadGameConfig() {
        // Here we load the game config from resource configs
        TextAsset gameConfig = (TextAsset)Resources.Load("Configs/GameConfig");
        GameConfigManager.InitManager(JsonConvert.DeserializeObject<GameConfig>(gameConfig.text));
    }

    /// <summary>
    /// Locations come only from prefs written by UpdateLocations; otherwise a new empty set is
    /// used, which IsNoLocationsLoaded can detect.
    /// </summary>
    void LoadLocations() {
        // Here we load the locations data from local storage
        string locationsConfigData = ObscuredPrefs.GetString("Locations");
        if (!string.IsNullOrEmpty(locationsConfigData)) {
            locationsLevels = JsonConvert.DeserializeObject<LocationsLevels>(locationsConfigData);
        } else {
            locationsLevels = new LocationsLevels();
        }
    }

    public bool IsNoLocationsLoaded()
    {
        return locationsLevels.levels.Count == 0;
    }

    void LoadCharactersFromJSON() {
        string json = ((TextAsset)Resources.Load("CharactersData/Characters_1")).text;
        levelCharacters = JsonConvert.DeserializeObject<LevelCharacters>(json);
    }

    /// <summary>
    /// Replaces the in-memory locations with the bundled Location_1 file without saving, so a later
    /// UpdateLocations merges into and persists this set.
    /// </summary>
    public void LoadLocationsFromJSON() {
        TextAsset locationsConfig = (TextAsset)Resources.Load("Levels/Location_1");
        locationsLevels = JsonConvert.DeserializeObject<LocationsLevels>(locationsConfig.text);
    }

    void LoadLocationModels() {
        TextAsset modelsConfig = (TextAsset)Resources.Load("Configs/LevelsModels/Location1_models");
        locationModels = JsonConvert.DeserializeObject<LocationsModels>(modelsConfig.text);
    }

    /// <summary>
    /// Load an object by string key
    /// </summary>
    /// <param name="pref">key</param>
    /// <returns>Object</returns>
    T Load<T>(string pref) {
        // Only a null string returns default(T); any other stored text goes to Json.NET, which
        // throws on malformed JSON.
        string jSON = ObscuredPrefs.GetString(pref);

        // if the key is null return null
        if (jSON == null) {
            return default(T);
        }

        // Deserialise from jSON
        return JsonConvert.DeserializeObject<T>(jSON);
    }

    /// <summary>
    /// Save an object with pref as a key
    /// </summary>
    /// <param name="obj">object</param>
    /// <param name="pref">key</param>
    public void Save<T>(T obj, string pref) {
        // Serialise as JSON

        string jSON = JsonConvert.SerializeObject(obj);

        // Save the JSON
        ObscuredPrefs.SetString(pref, jSON);
        // Flushes on every call, so each Save is written immediately.
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Dictionary indexer: an unknown id throws KeyNotFoundException instead of returning null; the
    /// two lookups below behave the same.
    /// </summary>
    public CharacterData GetCharacterById(string characterId) {
        return levelCharacters.characters[characterId];
    }

    public LevelData GetLevelById(string levelId) {
        return locationsLevels.levels[levelId];
    }

    public LevelModel GetLevelModelById(string levelModelId) {
        return locationModels.levelsModels[levelModelId];
    }

    /// <summary>
    /// Per incoming key: a non-null value replaces or adds a level, a null value removes an
    /// existing one, and a null for an unknown key is ignored. Example: local {a, b} with incoming
    /// {a: null, b: new, c: null, d: x} gives {b: new, d: x}. Unmentioned levels stay, and the
    /// merged set is saved under "Locations".
    /// </summary>
    public void UpdateLocations(LocationsLevels locations) {
        var levelsOrg = this.locationsLevels.levels;
        foreach (var lvl in locations.levels) {
            if (levelsOrg.ContainsKey(lvl.Key)) {
                if (lvl.Value != null) {
                    levelsOrg[lvl.Key] = lvl.Value;
                } else {
                    levelsOrg.Remove(lvl.Key);
                }
            } else if (lvl.Value != null) {
                levelsOrg.Add(lvl.Key, lvl.Value);
            }
            
        }

        Save(locationsLevels, "Locations");
    }

    /// <summary>
    /// Same merge rule as UpdateLocations; the result is saved under "LevelCharacters", the key
    /// LoadCharacters prefers over the bundled file on the next start.
    /// </summary>
    internal void UpdateCharaceters(LevelCharacters lc) {
        foreach (var newCharacter in lc.characters) {
            if (this.levelCharacters.characters.ContainsKey(newCharacter.Key)) {
                if (newCharacter.Value != null) {
                    this.levelCharacters.characters[newCharacter.Key] = newCharacter.Value;
                }
                else {
                    this.levelCharacters.characters.Remove(newCharacter.Key);
                }
            } else if (newCharacter.Value != null) {
                this.levelCharacters.characters.Add(newCharacter.Key, newCharacter.Value);
            }
        }

        Save(this.levelCharacters, "LevelCharacters");
    }

    public void SaveEnergyRecoveryTime(long time)
    {
        ObscuredPrefs.SetLong(LocalStorage.ENERGY_RECOVERY_TIME_KEY, time);
    }

    public long GetEnergyRecoveryTime()
    {
        return ObscuredPrefs.GetLong(LocalStorage.ENERGY_RECOVERY_TIME_KEY);
    }

    private const string ENERGY_RECOVERY_TIME_KEY = "recoveryEnergyTimeKey";
}
