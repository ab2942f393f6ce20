using UnityEngine;
using FENLEDEX;

/// <summary>
/// A weapon or super-punch upgrade of one of the player's characters, described by the state it
/// started from. HashKey is the block key of that state (SuperPunchBlock.CreateKey).
/// </summary>
public class UpgradeParams
{
    protected string characterId;
    protected int styleIndex;
    protected int levelIndex;
    protected int stageIndex;
    protected int starsCount;
    protected BlockIconType blockType;
    protected int upgradeTime;

    public string HashKey { get; private set; }

    /// <summary>
    /// upgradeTime is the seconds left. A weapon uses stage 0; a super-punch tier uses 0 stars.
    /// </summary>
    public virtual void Create(string _characterId, int _styleIndex, int _levelIndex, int _stageIndex, int _starsCount, BlockIconType _blockType, int _upgradeTime, UpgradeWindowScript _script)
    {
        characterId = _characterId;
        styleIndex = _styleIndex;
        levelIndex = _levelIndex;
        stageIndex = _stageIndex;
        starsCount = _starsCount;
        blockType = _blockType;
        upgradeTime = _upgradeTime;
        HashKey = SuperPunchBlock.CreateKey(characterId, SuperPunchConfig.STYLE_ID + styleIndex, SuperPunchConfig.LEVEL_ID + levelIndex,
            SuperPunchConfig.STAGE_ID + stageIndex, "STAR_" + starsCount, blockType);
    }

    /// <summary>
    /// Applies the upgrade to the player's data and saves it, cancels its push reminder and shows
    /// the result pop-up. A weapon gains a star, or goes to the next level after 3 stars, and its
    /// stats become the fighter's when it is the selected style; a super-punch tier goes up one
    /// level, and a tier leaving level 0 unlocks.
    /// </summary>
    public void ProcessUpgradeFinish()
    {
        CharacterData character = UserDataManager.Instance.GetCharacterById(characterId);
        string style = SuperPunchConfig.STYLE_ID + styleIndex;
        NewUpgradeData upgradeData = new NewUpgradeData();
        upgradeData.characterId = characterId;
        upgradeData.styleIndex = styleIndex;
        upgradeData.superPunchStageIndex = stageIndex - 1;

        if (blockType == BlockIconType.Weapon)
        {
            int nextLevel = levelIndex;
            int nextStars = starsCount + 1;
            if (nextStars > 3)
            {
                nextStars = 0;
                nextLevel++;
            }
            WeaponData prev = WeaponManager.Instance.GetWeaponData(characterId, style, SuperPunchConfig.LEVEL_ID + levelIndex, "STAR_" + starsCount);
            WeaponData next = WeaponManager.Instance.GetWeaponData(characterId, style, SuperPunchConfig.LEVEL_ID + nextLevel, "STAR_" + nextStars);

            CharacterWeaponData weapon = character.weaponData[style];
            weapon.levelIndex = nextLevel;
            weapon.starsCount = nextStars;
            weapon.upgradeTime = 0;
            UserDataManager.Instance.SetUpgradedWeaponParams(characterId, next.damage, next.health, style, nextLevel, nextStars);

            CharactersTypesData types = LocalStorage.Instance.charactersTypes[characterId];
            upgradeData.blockType = BlockIconType.FightStyle;
            upgradeData.level = nextLevel;
            upgradeData.starsCount = nextStars;
            upgradeData.prevHealth = prev.health;
            upgradeData.nextHealth = next.health;
            upgradeData.prevDamage = prev.damage;
            upgradeData.nextDamage = next.damage;
            upgradeData.itemIcon = Resources.Load<Sprite>(styleIndex == 1 ? types.style1WeaponPic : types.style2WeaponPic);
        }
        else
        {
            string stage = SuperPunchConfig.STAGE_ID + stageIndex;
            SuperPunchLevelData prev = SuperPunchManager.Instance.GetSuperPunchConfigData(characterId, style, stage, SuperPunchConfig.LEVEL_ID + levelIndex);
            SuperPunchLevelData next = SuperPunchManager.Instance.GetSuperPunchConfigData(characterId, style, stage, SuperPunchConfig.LEVEL_ID + (levelIndex + 1));

            CharacterSuperPunchStylesData styleData = character.superPunchData.styles[styleIndex];
            styleData.stages[stageIndex].levelId = SuperPunchConfig.LEVEL_ID + (levelIndex + 1);
            styleData.stages[stageIndex].upgradeTime = 0;
            int unlocked = 0;
            for (int i = 1; i <= 3; i++)
            {
                if (SuperPunchManager.Instance.GetLevelIndexByKey(styleData.stages[i].levelId) > 0)
                {
                    unlocked++;
                }
            }
            styleData.currentLevel = unlocked;

            upgradeData.blockType = BlockIconType.SuperPunch;
            upgradeData.level = levelIndex + 1;
            upgradeData.starsCount = -1;
            upgradeData.prevDamage = prev.damage;
            upgradeData.nextDamage = next.damage;
        }

        ManagerPushNotification.CancelUpgradeNotification(HashKey);
        LocalStorage.Instance.SaveUserData();
        PopUpCaller.ShowUpgradePopUp(upgradeData);
    }
}
