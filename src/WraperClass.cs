/*
 * Owns the single network Client and wraps the game's server calls: connecting, device
 * authentication, a sync that merges server data into LocalStorage and the weapon and super-punch
 * managers, code redemption and Google Play purchase reports. Requests are XTables keyed by small
 * byte ids and sent with a command code, and replies are read by the same ids in callbacks. Sync
 * keeps its callback in a field that SyncCallback calls after all merging, so a second Sync before
 * the first reply replaces it.
 */
using Fennec.Client;
using Fennec.Client.XDO;
using MyWar.Helpers;
using Newtonsoft.Json;
using FENLEDEX;
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Object = System.Object;

public class WraperClass
{
    static WraperClass instance;
    private Client client = new Client();
    private System.Action SyncAction;
    /// <summary>
    /// Created on first access and reused afterwards, so every caller shares one Client.
    /// </summary>
    public static WraperClass Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WraperClass();
            }
            return instance;
        }
    }

    public Client Client
    {
        get
        {
            return client;
        }
    }

    /// <summary>
    /// The port is fixed at 9889; the callback runs from the client's connect handler after
    /// logging.
    /// </summary>
    public void Connect(string host, string zone, Action callback = null)
    {
        client.Connect(host, 9889, zone, (a, b) =>
        {
            Debug.Log("Connected");
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Always sends the device identifier at key 0; language, device type and push token go at keys
    /// 1 to 3 only when the token is neither empty nor the literal tested here. The reply is
    /// ignored; the callback only signals completion.
    /// </summary>
    public void Auth(Action callback = null)
    {
        XTable xtable = new XTable();
        xtable.AsString(0x00, SystemInfo.deviceUniqueIdentifier);
        if (ManagerPushNotification.DevicePushToken != string.Empty && ManagerPushNotification.DevicePushToken != "none2")
        {
            Debug.LogError(ManagerPushNotification.DeviceLanguage);
            Debug.LogError(ManagerPushNotification.DeviceType);
            xtable.AsString(0x01, ManagerPushNotification.DeviceLanguage);
            xtable.AsString(0x02, ManagerPushNotification.DeviceType);
            xtable.AsString(0x03, ManagerPushNotification.DevicePushToken);

        }
        client.SendRequest(new XShort(0x01), xtable, (c, r) =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void TestRequest(Action callback = null)
    {
        client.SendRequest(new XShort(0x65), new XTable(), (c, r) =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Key 0 a long of 0, key 1 the current user record, keys 2 and 3 the version lists of loaded
    /// locations and characters, key 4 an integer. LocalStorage.Instance must already be set up,
    /// since both lists come from it.
    /// </summary>
    public void Sync(Action callback = null)
    {
        SyncAction = callback;
        UserData userData = UserDataManager.Instance.UserData;
        XList versions = LocalStorage.Instance.locationsLevels.GetVersions();
        XList charactersVersions = LocalStorage.Instance.levelCharacters.GetVersions();
        int version = 2;
        XTable sendXTable = new XTable();
        sendXTable.AsLong(0x00, 0);
        sendXTable.AsTable(0x01, userData.GetXTable());
        sendXTable.AsList(0x02, versions);
        sendXTable.AsList(0x03, charactersVersions);
        sendXTable.AsInt(0x04, version);
        client.SendRequest(new XShort(0x0A), sendXTable, SyncCallback);
    }

    /// <summary>
    /// Applies each reply section only when non-empty, in this order: locations (list 1),
    /// characters (list 3), prices (list 4), settings (map 5), weapons (map 6), super punches (map
    /// 7), then user data (table 2, check id at key 0); the stored Sync callback runs last.
    /// </summary>
    void SyncCallback(Client c, ResponseEventArgs r)
    {

        Debug.Log(r.Data.GetDump());
        if (r.Data.GetList(1).Count != 0)
        {
            
            var res = r.Data.GetList(1);
            LocationsLevels locationsLevels = new LocationsLevels(res);
            LocalStorage.Instance.UpdateLocations(locationsLevels);
        }


        if (r.Data.GetList(3).Count != 0)
        {
            var resChar = r.Data.GetList(3);
            LevelCharacters levelCharacters = new LevelCharacters(resChar);
            LocalStorage.Instance.UpdateCharaceters(levelCharacters);
        }

        // Store prices are refreshed either way: with the server's list, or with the previously
        // stored ShopItems when that list is empty.
        if (r.Data.GetList(4).Count != 0) {
            var resPrice = r.Data.GetList(4);

            ShopItems shopItems = new ShopItems(resPrice);
            Debug.Log("update price1");
            Assets.FENLEDEX.Payments.UpdatePriceForStore(shopItems);
            LocalStorage.Instance.ShopItems = shopItems;
            LocalStorage.Instance.Save<ShopItems>(shopItems, "ShopItems");

        } else {
            Debug.Log("update price");
            //Update for google billing
            Assets.FENLEDEX.Payments.UpdatePriceForStore(LocalStorage.Instance.ShopItems);
        }
        if(r.Data.GetMap(5).Count != 0)
        {
            var settingsServerInfo = r.Data.GetMap(5);
            SettingsInfo settingsInfo = new SettingsInfo(settingsServerInfo);
            LocalStorage.Instance.Save<SettingsInfo>(settingsInfo, "SettingsInfo");
            LocalStorage.Instance.settingsInfo = settingsInfo;
        }

        // Only the four listed hero keys are read; other keys in the map are ignored and listed
        // heroes absent from it are skipped.
        if (r.Data.GetMap(6).Count != 0) {
            var weaponConfigs = r.Data.GetMap(6);
            string[] heroes = new string[] { "WU_JING", "TONY_JAA", "ZHANG_CI", "MAX_ZHANG" };
            foreach(var hero in heroes) {
                if (weaponConfigs.Get(hero) == null) {
                    continue;
                }
                WeaponConfig newWeaponConfig = new WeaponConfig(weaponConfigs.GetList(hero));
                WeaponConfig orgWeaponConfig = WeaponManager.Instance.GetWeaponConfig(hero);
                // The in-memory config receives the merged result, while the saved entry holds the
                // server's config as received.
                UpdateWeaponConfig(orgWeaponConfig, newWeaponConfig);
                LocalStorage.Instance.Save<WeaponConfig>(newWeaponConfig, hero + "WeaponConfig");
            }
        }

        if (r.Data.GetMap(7).Count != 0) {
            var superPunchConfigs = r.Data.GetMap(7);
            string[] heroes = new string[] {"WU_JING", "TONY_JAA", "ZHANG_CI", "MAX_ZHANG" };
            foreach (var hero in heroes) {
                if (superPunchConfigs.Get(hero) == null) {
                    continue;
                }
                SuperPunchConfig newPunchConfig = new SuperPunchConfig(superPunchConfigs.GetList(hero));
                SuperPunchConfig orgPunchConfig = SuperPunchManager.Instance.GetSuperPunchConfig(hero);
                UpdateSuperPunchConfig(orgPunchConfig, newPunchConfig);
                LocalStorage.Instance.Save<SuperPunchConfig>(newPunchConfig, hero + "SuperPunchConfig");
            }
        }

        // Runs only while needSyncUserDataFromServer is true, that is when Awake did not just wipe
        // local prefs; the server record then replaces the local one and is saved.
        if (LocalStorage.needSyncUserDataFromServer)
        {
            UserData userData = new UserData(r.Data.GetTable(0x02));
            userData.checkID = r.Data.GetLong(0x00);
            UserDataManager.Instance.SetUserData(userData);
            UserDataManager.Instance.InitUserData();
            LocalStorage.Instance.Save<UserData>(userData, LocalStorage.USER_DATA_KEY);
        }
        
        if (SyncAction != null)
        {
            SyncAction();
        }
    }

    /// <summary>
    /// Three-level merge (style, level, star) into the original: missing dictionaries are created,
    /// star entries overwritten, absent entries kept. Example: original A/1/{s1, s2} with new
    /// A/1/{s2'} and B/2/{s1'} gives A/1/{s1, s2'} and B/2/{s1'}. A new style or level with no
    /// stars adds nothing, since creation happens in the innermost loop.
    /// </summary>
    void UpdateWeaponConfig(WeaponConfig orgWC, WeaponConfig newWC) {
        foreach (var stylePair in newWC.weapon) {
            foreach (var levelPair in stylePair.Value) {
                foreach (var starPair in levelPair.Value) {
                    var weaponData = starPair.Value;
                    if (!orgWC.weapon.ContainsKey(stylePair.Key)) {
	                    orgWC.weapon.Add(stylePair.Key, new Dictionary<string, Dictionary<string, WeaponData>>());
                    }
                    if (!orgWC.weapon[stylePair.Key].ContainsKey(levelPair.Key)) {
                        orgWC.weapon[stylePair.Key].Add(levelPair.Key, new Dictionary<string, WeaponData>());
                    }
	                orgWC.weapon[stylePair.Key][levelPair.Key][starPair.Key] = weaponData;
                }
            }
        }
    }

    /// <summary>
    /// Same merge as UpdateWeaponConfig over style, stage and level keys.
    /// </summary>
    void UpdateSuperPunchConfig(SuperPunchConfig orgSPC, SuperPunchConfig newSPC) {
        foreach (var stylePair in newSPC.superPunchStyles) {
            foreach (var stagePair in stylePair.Value) {
                foreach (var levelPair in stagePair.Value) {
                    var levelData = levelPair.Value;
                    if (!orgSPC.superPunchStyles.ContainsKey(stylePair.Key)) {
                        orgSPC.superPunchStyles.Add(stylePair.Key, new Dictionary<string, Dictionary<string, SuperPunchLevelData>>());
                    }
                    if (!orgSPC.superPunchStyles[stylePair.Key].ContainsKey(stagePair.Key)) {
                        orgSPC.superPunchStyles[stylePair.Key].Add(stagePair.Key, new Dictionary<string, SuperPunchLevelData>());
                    }
                    orgSPC.superPunchStyles[stylePair.Key][stagePair.Key][levelPair.Key] = levelData;
                }
            }
        }
    }

    /// <summary>
    /// Reply key 0 is the result code; list 1 holds two-integer tables collected as key 0 to value
    /// 1. A missing list gives an empty dictionary; a repeated key makes Dictionary.Add throw.
    /// </summary>
    public void SendRedemption(string key, Action<int, Dictionary<int, int>> callback) {
        client.SendRequest(new XShort(0x1E), new XTable().AsString(0x00, key), (c, r) => {
            int resCode = r.Data.GetInt(0x00);
            Dictionary<int, int> reward = new Dictionary<int, int>();
            XList xReward = r.Data.GetList(1);
            if (xReward != null) {
                for (int i = 0; i < xReward.Count; ++i) {
                    var item = xReward.GetTable(i);
                    reward.Add(item.GetInt(0), item.GetInt(1));
                }
            }
            if (callback != null) {
                callback(resCode, reward);
            }
        });
    }

    public static ObscuredString[] ConvertStrings(XTable table, byte key)
    {
        var list = table.GetStringArray(key);
        return ObscuredString.CreateArray(list);
    }

    /// <summary>
    /// Copies each integer of the list at the given key into an ObscuredInt array of equal length;
    /// an empty list gives an empty array.
    /// </summary>
    public static ObscuredInt[] ConvertIntegers(XTable table, byte key)
    {
        var list = table.GetList(key);
        ObscuredInt[] integers = new ObscuredInt[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            integers[i] = list.GetInt(i);
        }

        return integers;
    }

    /// <summary>
    /// Product id at key 0, platform at key 1, order id at key 2 and the device's current local
    /// time at key 6; the callback gets the byte at reply key 0.
    /// </summary>
    public void PurchaseSuccess(GooglePurchase transaction, GoogleSkuInfo product, Action<byte> callback) {
		XTable xtable = new XTable();
		xtable.AsString(0x00, transaction.productId);
		xtable.AsInt(0x01, (int)MyWar.Helpers.Purchaser.PurchasePlatformType.GooglePlay);
		xtable.AsString(0x02, transaction.orderId);
		xtable.AsDateTime(0x06, System.DateTime.Now);
        client.SendRequest(new XShort(0x15), xtable, (c, r) => {
            Debug.Log("Callback PurchaseSuccess");
            byte result = r.Data.GetByte(0);
            callback(result);
        } );
    }

    /// <summary>
    /// Each purchase becomes a table of product id, order id and a time, listed at key 0 with the
    /// platform at key 1; the strings in reply list 0 are passed back in order.
    /// </summary>
    public void PurchaseSuccessMass(List<GooglePurchase> transactions, Action<List<string>> callback) {
        XTable xtable = new XTable();
        XList xlist = new XList();

        foreach(GooglePurchase t in transactions) {
            XTable item = new XTable();
            item.AsString(0x00, t.productId);
            item.AsString(0x02, t.orderId);
            // new DateTime(long) reads purchaseTime as 100-nanosecond ticks counted from
            // DateTime.MinValue.
            item.AsDateTime(0x06, new System.DateTime(t.purchaseTime));
            xlist.AddTable(item);

        }


        xtable.AsList(0x00, xlist);
        xtable.AsInt(0x01, (int)MyWar.Helpers.Purchaser.PurchasePlatformType.GooglePlay);
        client.SendRequest(new XShort(0x16), xtable, (c, r) => {
            Debug.Log("Callback PurchaseSuccessMass");
            Debug.Log(r.Data.GetDump());
            List<string> resultList = new List<string>();
            XList responseList = r.Data.GetList(0);
            for(int i = 0; i < responseList.Count; i++) {
                resultList.Add(responseList.GetString(i));
            }
            callback(resultList);
        });
    }
}
