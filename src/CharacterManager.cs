using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FENLEDEX;

/// <summary>
/// One fighter, the player's (isUser) or an opponent: its data, and the UFE CharacterInfo built from
/// it for the fight.
/// </summary>
public class CharacterManager
{
    public CharacterData characterData;
    private CharacterInfo characterInfo;
    private bool isUser;

    public CharacterManager(bool isUser)
    {
        this.isUser = isUser;
    }

    public void SetCharacterData(CharacterData data)
    {
        characterData = data;
        CreateCharacterInfo();
    }

    /// <summary>
    /// A fresh CharacterInfo for the next fight: full life, empty gauge.
    /// </summary>
    public void SetUserCharacterData()
    {
        CreateCharacterInfo();
    }

    /// <summary>
    /// The fighter's name key: the opponent id the level lists.
    /// </summary>
    public void SetCharacterNameId(string nameId)
    {
        characterInfo.characterName = nameId;
    }

    public void SetOpponentSpecificData(CharacterData data)
    {
        characterInfo.lifePoints = LifeWithExtraHealth(data);
        characterInfo.currentLifePoints = characterInfo.lifePoints;
        AIManager.Instance.SetAI(characterInfo, data.aiDifficulty);
    }

    public CharacterInfo GetCharacterInfo()
    {
        return characterInfo;
    }

    /// <summary>
    /// Caps the current life at lifePercent of the maximum (100 leaves it as it is).
    /// </summary>
    public void SetLifeLimit(ObscuredFloat lifePercent)
    {
        characterInfo.currentLifePoints = Mathf.Min(characterInfo.currentLifePoints, characterInfo.lifePoints * lifePercent / 100f);
    }

    /// <summary>
    /// The gauge fills up to the number of unlocked super-punch levels.
    /// </summary>
    public void AddGauge(float gauge)
    {
        characterInfo.currentGaugePoints = Mathf.Min(characterInfo.currentGaugePoints + gauge, characterInfo.maxEnergyPoints);
    }

    public ObscuredFloat MaxLifeValue()
    {
        return characterData.maxLifeValue;
    }

    public ObscuredInt TotalDamageValue()
    {
        return (int)characterData.totalDamage;
    }

    public Dictionary<string, CharacterWeaponData> GetWeaponData()
    {
        return characterData.weaponData;
    }

    public CharacterSuperPunchData GetSuperPunchData()
    {
        return characterData.superPunchData;
    }

    /// <summary>
    /// Damage of super-punch levels 1..3 in the selected style: ceil(truncated totalDamage * KOEF_n)
    /// for each unlocked level, 0 for the others.
    /// </summary>
    public int[] GetSuperPunchDamageValue()
    {
        float totalDamage = (int)characterData.totalDamage;
        float[] koeffs = new float[] { SuperPunchManager.KOEF_1, SuperPunchManager.KOEF_2, SuperPunchManager.KOEF_3 };
        int[] values = new int[3];
        for (int i = 0; i < UnlockedSuperPunchLevels(); i++)
        {
            values[i] = (int)Mathf.Ceil(totalDamage * koeffs[i]);
        }
        return values;
    }

    /// <summary>
    /// "a/b/c", the damage of the three super-punch levels.
    /// </summary>
    public string GetSuperPunchDamageStr()
    {
        int[] values = GetSuperPunchDamageValue();
        return values[0] + "/" + values[1] + "/" + values[2];
    }

    public string SelectedStyle
    {
        get { return characterData.selectedStyle; }
    }

    /// <summary>
    /// The fighter takes the health and damage of the style's weapon; a fighter on the stage
    /// switches its weapons too.
    /// </summary>
    public void SetSelectedWeapon(string styleId)
    {
        characterData.selectedStyle = styleId;
        CharacterWeaponData weapon = characterData.weaponData[styleId];
        WeaponData data = WeaponManager.Instance.GetWeaponData(characterData.characterId, styleId,
            SuperPunchConfig.LEVEL_ID + weapon.levelIndex, "STAR_" + weapon.starsCount);
        characterData.maxLifeValue = (int)data.health;
        characterData.totalDamage = (int)data.damage;

        GameObject fighter = GameObject.Find(isUser ? "Player1" : "Player2");
        if (fighter != null)
        {
            Weapons weapons = fighter.GetComponentInChildren<Weapons>();
            if (weapons != null)
            {
                weapons.SetWeaponStyle(styleId);
                weapons.EquipWeapon(Weapons.WeaponsAssignments.BOTH);
            }
        }
    }

    private int UnlockedSuperPunchLevels()
    {
        int styleIndex = SuperPunchManager.Instance.GetStyleIndexByKey(characterData.selectedStyle);
        return characterData.superPunchData.styles[styleIndex].currentLevel;
    }

    /// <summary>
    /// Extra health is a percent of the base, each part truncated: 200 and 25 give 250.
    /// </summary>
    private static float LifeWithExtraHealth(CharacterData data)
    {
        return (int)data.maxLifeValue + (int)(data.maxLifeValue * data.extraHealth / 100f);
    }

    private void CreateCharacterInfo()
    {
        characterInfo = ScriptableObject.CreateInstance<CharacterInfo>();
        characterInfo.characterName = characterData.characterId;
        characterInfo.characterId = characterData.characterId;
        characterInfo.lifePoints = LifeWithExtraHealth(characterData);
        characterInfo.currentLifePoints = characterInfo.lifePoints;
        characterInfo.damage = (int)characterData.totalDamage;
        characterInfo.superPunchDamage = GetSuperPunchDamageValue();
        characterInfo.maxEnergyPoints = UnlockedSuperPunchLevels();
        characterInfo.currentGaugePoints = 0;
        characterInfo.characterPrefab = Resources.Load<GameObject>("Fighters/Fighter");
    }
}
