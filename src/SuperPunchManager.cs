using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using FENLEDEX;

/// <summary>
/// The heroes' super-punch configs: Resources "Configs/SuperPunch/HERO" with the rows the server
/// last sent (ObscuredPrefs "HEROSuperPunchConfig") merged over it. Also parses the
/// "STYLE_n", "STAGE_n" and "LEVEL_n" keys.
/// </summary>
public class SuperPunchManager
{
    /// <summary>
    /// Super-punch level n does ceil(totalDamage * KOEF_n).
    /// </summary>
    public static readonly float KOEF_1 = 1.5f;
    public static readonly float KOEF_2 = 2.5f;
    public static readonly float KOEF_3 = 4f;

    private static SuperPunchManager instance = null;
    private Dictionary<string, SuperPunchConfig> configs = new Dictionary<string, SuperPunchConfig>();

    public static SuperPunchManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SuperPunchManager();
            }
            return instance;
        }
    }

    public void InitSuperPunchData()
    {
        foreach (string hero in System.Enum.GetNames(typeof(CharactersNameID)))
        {
            JObject config = JObject.Parse(((TextAsset)Resources.Load("Configs/SuperPunch/" + hero)).text);
            string json = ObscuredPrefs.GetString(hero + "SuperPunchConfig");
            if (!string.IsNullOrEmpty(json))
            {
                config.Merge(JObject.Parse(json));
            }
            configs[hero] = config.ToObject<SuperPunchConfig>();
        }
    }

    public SuperPunchConfig GetSuperPunchConfig(string hero)
    {
        return configs[hero];
    }

    public SuperPunchLevelData GetSuperPunchConfigData(string characterId, string styleKey, string stageKey, string levelKey)
    {
        return configs[characterId].superPunchStyles[styleKey][stageKey][levelKey];
    }

    /// <summary>
    /// "STYLE_2" gives 2.
    /// </summary>
    public int GetStyleIndexByKey(string styleKey)
    {
        return int.Parse(styleKey.Substring(SuperPunchConfig.STYLE_ID.Length));
    }

    /// <summary>
    /// "STAGE_3" gives 3.
    /// </summary>
    public int GetStageIndexByKey(string stageKey)
    {
        return int.Parse(stageKey.Substring(SuperPunchConfig.STAGE_ID.Length));
    }

    /// <summary>
    /// "LEVEL_4" gives 4; "LEVEL_0" (0) is a locked tier.
    /// </summary>
    public int GetLevelIndexByKey(string levelKey)
    {
        return int.Parse(levelKey.Substring(SuperPunchConfig.LEVEL_ID.Length));
    }
}
