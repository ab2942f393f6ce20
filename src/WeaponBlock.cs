/*
 * Handles the weapon block, whose progress is a level plus 0 to 3 stars. Each step advances one
 * star, and a step past three stars moves to the next level with zero stars. Unlike
 * SuperPunchBlock, the cost, cost type and duration come from the next step's data. The block key
 * uses stage STAGE_0 and the real star count.
 */
using UnityEngine;


using CodeStage.AntiCheat.ObscuredTypes;

class WeaponBlock : SuperPunchBlock {
    public WeaponBlock(GameObject resources, UpgradeWindowScript _parentScript)
        : base(resources, _parentScript) {
        // Overwrites the values set by the base constructor. The fixed stage key makes Stage read
        // the STAGE_0 index.
        blockIconType = BlockIconType.Weapon;
        currentStageKey = "STAGE_0";
    }

    private UnityEngine.UI.Image star1Filled, star2Filled, star3Filled;
    private UnityEngine.UI.Text healthText;
    private int starsCount;
    /// <summary>
    /// Runs from the base constructor, before this class's constructor body. The Star1 to Star3
    /// children with their Filled images, and WeaponImage under Icon, must exist, since they are
    /// used without null checks.
    /// </summary>
    protected override void InitGuiReferences() {
        base.InitGuiReferences();
        Transform healthBarObject = block.transform.FindChild("HealthBar");
        Health_1 = GetTextField("Health_1", healthBarObject);
        Health_2 = GetTextField("Health_2", healthBarObject);

        Transform iconObject = block.transform.FindChild("Icon");

        star1Filled = iconObject.FindChild("Star1").FindChild("Star1Filled").GetComponent<UnityEngine.UI.Image>();
        star2Filled = iconObject.FindChild("Star2").FindChild("Star2Filled").GetComponent<UnityEngine.UI.Image>();
        star3Filled = iconObject.FindChild("Star3").FindChild("Star3Filled").GetComponent<UnityEngine.UI.Image>();
      
        WeaponImage = iconObject.transform.FindChild("WeaponImage").GetComponent<UnityEngine.UI.Image>();
    }

    private UnityEngine.UI.Image GetImage(string fieldName) {
        Transform textTransform = block.transform.FindChild(fieldName);
        return textTransform.GetComponent<UnityEngine.UI.Image>();
    }
    /// <summary>
    /// Shows the first starsCount filled stars; for example, 2 shows stars 1 and 2 and hides star
    /// 3.
    /// </summary>
    private void SetStarsCount(int starsCount) {
        UnityEngine.UI.Image[] stars =
          {
              star1Filled, star2Filled, star3Filled
          };

        for (int i = 0; i < 3; i++) {
            stars[i].gameObject.SetActive(starsCount > i);
        }
    }

    public void Update(FENLEDEX.CharacterWeaponData data) {
        selectedStyleKey = parentScript.GetSelectedStyleKey();
        currentLevelKey = "LEVEL_" + data.levelIndex;
        blockKey = CreateKey(parentScript.GetCharacterID(), selectedStyleKey, currentLevelKey, "STAGE_0", "STAR_" + data.starsCount, BlockIconType.Weapon);
        starsCount = data.starsCount;
        SetStarsCount(starsCount);

        levelField.text = Localizator.Translate(Localizator.LEVEL_CAMCASE) + " " + data.levelIndex;

        FENLEDEX.WeaponData currentData = WeaponManager.Instance.GetWeaponData(parentScript.GetCharacterID(), selectedStyleKey,
                                                                               FENLEDEX.SuperPunchConfig.LEVEL_ID + data.levelIndex,
                                                                               "STAR_" + data.starsCount);

        // Examples: level 2 with 1 star steps to level 2 with 2 stars; level 2 with 3 stars steps
        // to level 3 with 0 stars.
        int nextLevelIndex = data.levelIndex;
        int newStarsIndex = data.starsCount + 1;
        if (newStarsIndex > 3) {
            newStarsIndex = 0;
            nextLevelIndex++;
        }
        FENLEDEX.WeaponData nextData = WeaponManager.Instance.GetWeaponData(parentScript.GetCharacterID(), parentScript.GetSelectedStyleKey(),
                                                                       FENLEDEX.SuperPunchConfig.LEVEL_ID + nextLevelIndex,
                                                                       "STAR_" + newStarsIndex);

        Health_1.text = currentData.health.ToString();
        Health_2.text = nextData.health.ToString();
        Damage_1.text = currentData.damage.ToString();
        Damage_2.text = nextData.damage.ToString();

        // With no timer, the next step's full duration is shown; otherwise the remaining seconds
        // are shown.
        int time = UpgradeWindowScript.GetTimerTime(blockKey);
        if (time == -1) {
            upgradeTimeValue = nextData.upgradeTime;
        } else {
            upgradeTimeValue = time;
        }

        // Zero counts as not running, so the cost comes from the next step. The balance line below
        // reads the next step's SpType, also while a timer runs.
        SpType = nextData.spType;
        if (time <= 0) {
            SpValue = nextData.spNeeded;
            SpValueField.text = SpValue.ToString();
            SpImage.sprite = Resources.Load<Sprite>(SpType.ToString() + "_Icon");
        } else {
            UpdateButtonCoins();
        }

        // A local flag: it drives only the visuals below and does not change the base class's
        // timer flag.
        bool isTimerActive = time > 0;
        SkipImage.gameObject.SetActive(isTimerActive);
        SkipPriceValue.gameObject.SetActive(isTimerActive);

        SpValueField.gameObject.SetActive(!isTimerActive);
        SpImage.gameObject.SetActive(!isTimerActive);
        UpdateTimerField();

        // Style index 1 uses the first weapon picture; any other index uses the second.
        FENLEDEX.CharactersTypesData ctd = LocalStorage.Instance.charactersTypes[parentScript.GetCharacterID()];
        string picName = parentScript.SelectedStyleIndex == 1 ? ctd.style1WeaponPic : ctd.style2WeaponPic;
        WeaponImage.sprite = Resources.Load<Sprite>(picName);

        // Shows the balance of the next step's skill point type.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SPCount = UserDataManager.Instance.GetSkillPointValue(SpType.ToString());
        CurrentSpCount.text = Localizator.Translate(Localizator.YOU_HAVE) + " " + SPCount;
    }
    /// <summary>
    /// Holds the count from the last Update. CreateUpgradeTimer uses it to build the STAR_ part of
    /// the key, matching blockKey.
    /// </summary>
    public override int Stars { get { return starsCount; } }
}
