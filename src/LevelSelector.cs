/*
 * Lists the levels of one stage as icons in a horizontal grid and opens the battle preview when an
 * enabled level is chosen. Init fills the portrait and location text, then BuildIcons creates one
 * LevelSelectorIcon per level. Each icon gets its map icon, stars and unlocked state from
 * LocalStorage and the user's MapData. The focused icon later calls FocusCurrentLevel through the
 * Instance that Init sets.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FENLEDEX;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class MapIconData
{
    public string opponentName;
    public Sprite mapIcon;
}

public class LevelSelector : MonoBehaviour
{

    public static readonly ObscuredBool OPEN_ALL_LEVELS = false;
    public static LevelSelector Instance { get; private set; }

    public BuyPopUp buyPopUp;
    public LevelSelectorIcon iconPrefab;
    public GridLayoutGroup grid;

    public Sprite openStar;
    public Sprite[] frames;
    public Image characterImg;
    public Text characterName, locationName, locationNum;
    public Text BackBtnText;

    Dictionary<string, Sprite> levelIcons;
    MapData mapData;
    int stageID;

    void OnEnable()
    {
    }

    public void Init(int _stageID, string _characterId, int _levelsWon, int _levelsTotal, string _locationName)
    {
        Instance = this;

        levelIcons = new Dictionary<string, Sprite>();
        stageID = _stageID;

        // The sprite and the material are both loaded from the character's lobbyPicture resource
        // path.
        characterImg.sprite = Resources.Load<Sprite>(LocalStorage.Instance.charactersTypes[_characterId].lobbyPicture);
        characterImg.material = Resources.Load<Material>(LocalStorage.Instance.charactersTypes[_characterId].lobbyPicture);
        characterName.text = Localizator.Translate(_characterId);
        locationName.text = _locationName;
        locationNum.text = _levelsWon + "/" + _levelsTotal;
        // Focus goes to the level after the last one won: 3 won of 10 focuses level 4.
        BuildIcons (_levelsTotal, _levelsWon + 1);
        BackBtnText.text = Localizator.Translate ("BackButton");
    }


   void BuildIcons(int levelsNum, int focusedIndex)
   {
       MapIconData mapIconData = null;

       var rectTrans = (grid.transform as RectTransform);
       // Width is levelsNum times cell width plus spacing: 10 levels with 200-wide cells and 20
       // spacing give 2200.
       float layoutWidth = grid.cellSize.x * levelsNum + grid.spacing.x * levelsNum;


       rectTrans.sizeDelta = new Vector2(layoutWidth, rectTrans.sizeDelta.y);
       mapData = UserDataManager.Instance.GetMapData();

       for (int i = 1; i <= levelsNum; i++)
       {
           mapIconData = GetMapIconForLevels(i);
           var icon = Instantiate(iconPrefab) as LevelSelectorIcon;
           // Level numbers are 1-based. The focused level gets frames[1] and all others frames[0].
           icon.Init(mapIconData.mapIcon, i == focusedIndex? frames[1] : frames[0], mapIconData.opponentName, i, GetWonStarsCountInLevel(i), rectTrans, IsLevelEnabled(i), i == focusedIndex);
       }
   }

    public void  FocusCurrentLevel(int _focusedIndex, float _focusedXPos)
    {
        RectTransform gridRectTransform = ((grid.transform)as RectTransform);
        float dividedWidth = gridRectTransform.sizeDelta.x / 2f;

        // Moves the grid so the icon's x lands at half the grid width: a 2200-wide grid and an
        // icon at x 1500 give an anchored x of -400.
        float xMove = dividedWidth - _focusedXPos;

        gridRectTransform.anchoredPosition = new Vector2(xMove, gridRectTransform.anchoredPosition.y);
    }

    MapIconData GetMapIconForLevels(int levelIndex)
    {
        Sprite icon = null;

        // Level ids take the form "level_<stage>_<level>".
        LevelData level = LocalStorage.Instance.GetLevelById("level_" + stageID + "_" + levelIndex);
        string mapIconName = LocalStorage.Instance.GetLevelModelById(level.levelModelId).mapIcon;

        // Sprites are cached by icon name, so an icon shared by several levels loads once.
        if (levelIcons.ContainsKey(mapIconName))
        {
            icon = levelIcons[mapIconName];
        }
        else
        {
            icon = Resources.Load<Sprite>("Levels/MapIcons/" + mapIconName);
            levelIcons.Add(mapIconName, icon);
        }

        // The opponent name is the translation of the level's first character id.
        return new MapIconData() { mapIcon = icon, opponentName = Localizator.Translate(level.charactersIds[0]) };
    }

    bool IsLevelEnabled(int levelIndex)
    {
        int wonLevelsCount = mapData.stagesData["Stage_" + stageID].winLevels;
        // Levels up to one past the won count are playable: with 3 wins, levels 1 to 4 are
        // enabled.
        return levelIndex <= wonLevelsCount + 1;
    }

    int GetWonStarsCountInLevel(int levelIndex)
    {
        // levelsData is 0-based, so level N reads index N-1. A level with no score gets zero stars
        // without asking LevelManager.
        var levelScore = mapData.stagesData["Stage_" + stageID].levelsData[levelIndex - 1].levelScore;

        return levelScore > 0 ? LevelManager.instance.GetWonStarsCount("level_" + stageID + "_" + (levelIndex), levelScore) : 0;
    }

    public void OnBackButton()
    {
        SoundController.PlayOneShot("Button", 1f);
        Destroy(gameObject);
    }

    public void OnLevelSelect(LevelSelectorIcon levelIcon)
    {
        // Locked icons ignore clicks.
        if (!levelIcon.IsEnabled) { return; }

        SoundController.PlayOneShot("Button", 1f);

        // The battle parameters are set statically before the scene change so the BattlePreview
        // scene can read them.
        BattlePreviewWindowScript.SetBattleParams(stageID, levelIcon.LevelIndex);
        Application.LoadLevel("BattlePreview");
    }

}
