using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using FENLEDEX;

/// <summary>
/// The heroes' weapon configs: the copy the server last sent (ObscuredPrefs "HEROWeaponConfig"),
/// otherwise Resources "Configs/Weapons/HERO".
/// </summary>
public class WeaponManager
{
    private static WeaponManager instance = null;
    private Dictionary<string, WeaponConfig> configs = new Dictionary<string, WeaponConfig>();

    public static WeaponManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WeaponManager();
            }
            return instance;
        }
    }

    public void InitWeaponsConfig()
    {
        foreach (string hero in System.Enum.GetNames(typeof(CharactersNameID)))
        {
            string json = ObscuredPrefs.GetString(hero + "WeaponConfig");
            if (string.IsNullOrEmpty(json))
            {
                json = ((TextAsset)Resources.Load("Configs/Weapons/" + hero)).text;
            }
            configs[hero] = JsonConvert.DeserializeObject<WeaponConfig>(json);
        }
    }

    public WeaponConfig GetWeaponConfig(string hero)
    {
        return configs[hero];
    }

    public WeaponData GetWeaponData(string characterId, string styleKey, string levelKey, string starKey)
    {
        return configs[characterId].weapon[styleKey][levelKey][starKey];
    }
}
