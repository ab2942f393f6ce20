/*
 * Drives one block of the upgrade window. The constructor finds the block's child UI elements by
 * name. Update fills in current and next damage, the level, the skill point cost or skip price,
 * and the timer text, using SuperPunchManager config and the timers kept by UpgradeWindowScript.
 * The key built by CreateKey is shared with UpgradeWindowScript's timer and block dictionaries, so
 * ticks and finishes reach the right block. GetTimerTime returns -1 when no timer exists for the
 * key, and a positive value while one runs. BlockKey, Level and Stage only hold meaningful values
 * after Update has run.
 */
using UnityEngine;


using CodeStage.AntiCheat.ObscuredTypes;

class SuperPunchBlock {
    protected GameObject block;
    public FENLEDEX.SkillPointType SpType { get; protected set; }
    public int SpValue { get; protected set; }
    protected UnityEngine.UI.Text damageField, upgradeTime;
    private Transform selectRect;

    protected int upgradeTimeValue;
    protected string selectedStyleKey;
    protected string currentStageKey;
    protected string currentLevelKey;

    private static GameObject upgradeTimerObject;
    protected UpgradeWindowScript parentScript;
    private bool isTimerActive;

    protected BlockIconType blockIconType;
    protected string blockKey;
    /// <summary>
    /// InitGuiReferences is virtual, so a subclass override runs from here, before the subclass
    /// constructor body. The subclass body can then overwrite blockIconType set below.
    /// </summary>
    public SuperPunchBlock(GameObject resources, UpgradeWindowScript _parentScript) {
        block = resources;
        parentScript = _parentScript;
        InitGuiReferences();
        blockIconType = BlockIconType.SuperPunch;
    }

    protected UnityEngine.UI.Text Health_1, Health_2;
    protected UnityEngine.UI.Text Damage_1, Damage_2;
    protected UnityEngine.UI.Image WeaponImage;
    protected UnityEngine.UI.Text levelField;
    protected UnityEngine.UI.Text SpValueField;
    protected UnityEngine.UI.Image SpImage;
    protected UnityEngine.UI.Text SuperPunchType;
    protected UnityEngine.UI.Image SkipImage;
    protected UnityEngine.UI.Text SkipPriceValue;
    protected UnityEngine.UI.Text CurrentSpCount;
    private Transform UpgradeBtn;
    private Transform LockObject;
    /// <summary>
    /// Name lookups only search direct children. UpgradeButton and its SpImage, SkipImage and
    /// SkipPriceValue children are dereferenced without a null check, so they must exist. Text
    /// fields fetched through GetTextField may be null.
    /// </summary>
    protected virtual void InitGuiReferences() {
        Transform damageBarObject = block.transform.FindChild("DamageBar");
        Transform timerBarObject = block.transform.FindChild("TimerBar");
        Transform iconObject = block.transform.FindChild("Icon");

        LockObject = block.transform.FindChild("LockObject");

        UpgradeBtn = block.transform.FindChild("UpgradeButton");
        selectRect = block.transform.FindChild("SelectRect");
        
        Damage_1 = GetTextField("Damage_1", damageBarObject);
        Damage_2 = GetTextField("Damage_2", damageBarObject);

        upgradeTime = GetTextField("TimerText", timerBarObject);

        levelField = GetTextField("LevelText", iconObject);
        SuperPunchType = GetTextField("SuperPunchType", iconObject);
        SpValueField = GetTextField("SpValue", UpgradeBtn);

        CurrentSpCount = GetTextField("SP-Field-Text", block.transform);

        Transform balanceTransform = UpgradeBtn.transform;
        SpImage = balanceTransform.FindChild("SpImage").GetComponent<UnityEngine.UI.Image>();
        SkipImage = balanceTransform.FindChild("SkipImage").GetComponent<UnityEngine.UI.Image>();
        SkipPriceValue = balanceTransform.FindChild("SkipPriceValue").GetComponent<UnityEngine.UI.Text>();
    }

    /// <summary>
    /// A null source means the block root. Returns null when there is no direct child of that name
    /// or it has no Text component.
    /// </summary>
    protected UnityEngine.UI.Text GetTextField(string fieldName, Transform source = null) {
        if (source == null) {
            source = block.transform;
        }
        Transform textTransform = source.transform.FindChild(fieldName);
        if (textTransform == null) {
            return null;
        }
        return textTransform.GetComponent<UnityEngine.UI.Text>();
    }
    public void SetIconSelected(bool flag) {
        selectRect.gameObject.SetActive(flag);
    }
    public void CheckButtonStatus() {
        CheckUpgradeButtonState();
    }

    /// <summary>
    /// Enabled only when no timer is tracked for this block (-1). Any tracked timer greys the
    /// button, even one reading zero.
    /// </summary>
    protected void CheckUpgradeButtonState() {
        int time = UpgradeWindowScript.GetTimerTime(blockKey);
        SetUpgradeButtonState(time == -1, UpgradeWindowScript.greyScaleMaterialFilter);
    }
    /// <summary>
    /// The level index is looked up from data.levelId. Index 0 is drawn as level 1 with the lock
    /// shown. Config is read for index and index+1; for example, index 2 reads LEVEL_ID+"2" as the
    /// current data and LEVEL_ID+"3" as the next.
    /// </summary>
    public void Update(string characterId, string _selectedStyle, string stage, FENLEDEX.CharacterSuperPunchStageData data) {
        selectedStyleKey = _selectedStyle;
        currentStageKey = stage;
        currentLevelKey = data.levelId;
        int index = SuperPunchManager.Instance.GetLevelIndexByKey(currentLevelKey);

        // Stars are fixed at STAR_0 here, matching Stars returning 0. CreateUpgradeTimer builds
        // its key from Stars, so the two keys line up.
        blockKey = CreateKey(characterId, selectedStyleKey, currentLevelKey, currentStageKey, "STAR_0", BlockIconType.SuperPunch);

        // Only the displayed and looked-up index changes. Level still reads 0 from
        // currentLevelKey.
        if (index == 0) {
            index = 1;
            if (LockObject != null) {
                LockObject.gameObject.SetActive(true);
            }
        } else if (LockObject != null) {
            LockObject.gameObject.SetActive(false);
        }
        levelField.text = Localizator.Translate(Localizator.LEVEL_CAMCASE) + " " + index;

        FENLEDEX.SuperPunchLevelData currentData = SuperPunchManager.Instance.GetSuperPunchConfigData(characterId, selectedStyleKey,
                                                                                                stage, FENLEDEX.SuperPunchConfig.LEVEL_ID + index);

        FENLEDEX.SuperPunchLevelData nextData = SuperPunchManager.Instance.GetSuperPunchConfigData(characterId, selectedStyleKey,
                                                                                               stage, FENLEDEX.SuperPunchConfig.LEVEL_ID + (index + 1));

        Damage_1.text = currentData.damage.ToString();
        Damage_2.text = nextData.damage.ToString();

        // With no timer, the full configured duration is shown. Otherwise the timer's remaining
        // seconds are shown, which may be 0.
        int time = UpgradeWindowScript.GetTimerTime(blockKey);
        if (time == -1) {
            upgradeTimeValue = currentData.upgradeTime;
        } else {
            upgradeTimeValue = time;
        }

        SpType = (FENLEDEX.SkillPointType) currentData.spType;
        // A zero or negative time shows the SP cost and icon. A positive time shows the skip price
        // instead, and SpValue keeps whatever it was last set to.
        if (time <= 0) {
            SpValue = currentData.spNeeded;
           
            SpValueField.text = SpValue.ToString();
            SpImage.sprite = Resources.Load<Sprite>(SpType.ToString() + "_Icon");
        } else {
            UpdateButtonCoins();
        }

        // The skip price visuals and the SP cost visuals are mutually exclusive, switched on the
        // same flag.
        isTimerActive = time > 0;
        SkipImage.gameObject.SetActive(isTimerActive);
        SkipPriceValue.gameObject.SetActive(isTimerActive);

        SpValueField.gameObject.SetActive(!isTimerActive);
        SpImage.gameObject.SetActive(!isTimerActive);
        
        // Any stage key other than the three listed leaves the type text null.
        string suprePunchType = null;
        switch (stage) {
            case "STAGE_1":
                suprePunchType = Localizator.Translate(Localizator.Basic);
                break;
            case "STAGE_2":
                suprePunchType = Localizator.Translate(Localizator.Medium);
                break;
            case "STAGE_3":
                suprePunchType = Localizator.Translate(Localizator.Strong);
                break;
        }
        SuperPunchType.text = suprePunchType;

        // Shows the player's balance of the skill point type this block costs.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt SPCount = UserDataManager.Instance.GetSkillPointValue(SpType.ToString());
        CurrentSpCount.text = Localizator.Translate(Localizator.YOU_HAVE) + " " + SPCount;

        UpdateTimerField();
    }

    public void UpdateTimer(int time) {
        upgradeTimeValue = time;
        UpdateTimerField();
    }

    /// <summary>
    /// A null material restores the default look. The same material is applied to both the button
    /// image and the SP icon.
    /// </summary>
    public void SetUpgradeButtonState(bool enabled, Material greyScaleMaterial) {
        UpgradeBtn.GetComponent<UnityEngine.UI.Image>().material = enabled ? null : greyScaleMaterial;
        SpImage.material = enabled ? null : greyScaleMaterial;
    }

    /// <summary>
    /// While a timer runs, the check is whether the gold skip price can be paid; for example, 150
    /// seconds left costs 3 gold. Otherwise it checks whether SpValue points of SpType can be
    /// taken.
    /// </summary>
    public void CheckUpgradeButtonEnableState() {
        int time = UpgradeWindowScript.GetTimerTime(blockKey);
        if (time > 0) {
            int moneyCount = UpgradeWindowScript.PremiumCountForSkip(time);
            bool canBuy = UserDataManager.Instance.CanBuyForGold(moneyCount);
            SetUpgradeButtonState(canBuy, UpgradeWindowScript.greyScaleMaterialFilter);
        } else if (!UpgradeWindowScript.CanBuyUpgrade(SpType, SpValue)) {
            SetUpgradeButtonState(false, UpgradeWindowScript.greyScaleMaterialFilter);
        } else {
            SetUpgradeButtonState(true, null);
        }
    }

    /// <summary>
    /// Reads upgradeTimeValue, so it must be called after that field is set for the current timer.
    /// </summary>
    public void UpdateButtonCoins() {
        SkipPriceValue.text = Localizator.Translate(Localizator.SKIP_FOR) + UpgradeWindowScript.PremiumCountForSkip(upgradeTimeValue);
    }

    /// <summary>
    /// Refreshes the active flag from the shared timers after a resume. The text is only rewritten
    /// when a timer exists.
    /// </summary>
    public void UpdateTimerAfterPause() {
        int time = UpgradeWindowScript.GetTimerTime(blockKey);
        isTimerActive = time > 0;
        SetTimerTimeIfExists(time);
    }

    public string BlockKey {
        get { return blockKey; }
    }

    /// <summary>
    /// Joins the parts with "|" in the order character, block type, style, level, stage, stars. For
    /// example, ("a", "b", "c", "d", "e", SuperPunch) gives "a|SuperPunch|b|c|d|e".
    /// </summary>
    public static string CreateKey(string charactedId, string style, string level, string stage, string stars, BlockIconType blockType) {
        return charactedId + "|"
            + blockType + "|"
            + style + "|" 
            + level + "|" 
            + stage + "|" +
            stars;
    }

    /// <summary>
    /// -1 (no timer) is ignored, so the text keeps its previous value.
    /// </summary>
    public void SetTimerTimeIfExists(int newTime) {
        if (newTime != -1) {
            upgradeTimeValue = newTime;
            UpdateTimerField();
        }
    }
   
    /// <summary>
    /// TimerText may be absent, in which case the timer text is not shown.
    /// </summary>
    protected void UpdateTimerField() {
        if (upgradeTime != null) {
            upgradeTime.text = Utilities.GetHoursMinutesSecondsInStr(upgradeTimeValue, ":", true, true, true);
        }
    }

    public void OnTimerFinish() {
      

    }
    public int GetUpgradeTime() {
        return upgradeTimeValue;
    }

    public bool IsTimerActive() {
        return isTimerActive;
    }

    public BlockIconType BlockType {
        get { return blockIconType; }
    }

    /// <summary>
    /// Computed on each read from the level key, so it follows the last Update. It returns 0 for a
    /// locked block even though level 1 is displayed.
    /// </summary>
    public int Level {
        get {
            return SuperPunchManager.Instance.GetLevelIndexByKey(currentLevelKey);
        }
    }

    public int Stage {
        get {
            return SuperPunchManager.Instance.GetStageIndexByKey(currentStageKey);
        }
    }

    /// <summary>
    /// Always 0 for super punch blocks; WeaponBlock returns its real star count.
    /// </summary>
    public virtual int Stars {
        get { return 0; }
    }
}
