/*
 * Builds one WeaponConfig per hero name in CharactersNameID when InitWeaponsConfig runs, and
 * answers later lookups from that dictionary, so Init must run before any getter. An unknown hero
 * id throws KeyNotFoundException instead of returning null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using FENLEDEX;

/// <summary>
/// The heroes' weapon configs: Resources "Configs/Weapons/HERO" with the rows the server last sent
/// (ObscuredPrefs "HEROWeaponConfig") merged over it, as WraperClass merges them on sync.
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
            // Every enum name needs a bundled asset; a missing one makes Resources.Load give null
            // and the .text read throws.
            JObject config = JObject.Parse(((TextAsset)Resources.Load("Configs/Weapons/" + hero)).text);
            // GetString gives an empty string when nothing was saved, so the bundled config is
            // then used unchanged.
            string json = ObscuredPrefs.GetString(hero + "WeaponConfig");
            if (!string.IsNullOrEmpty(json))
            {
                // Merge lays the saved properties over the bundled ones, nested objects property
                // by property, so a saved row only needs the fields it changes; arrays are
                // concatenated by default.
                config.Merge(JObject.Parse(json));
            }
            // Calling Init again rebuilds and replaces each hero's entry.
            configs[hero] = config.ToObject<WeaponConfig>();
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
