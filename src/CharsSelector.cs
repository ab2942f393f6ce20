using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FENLEDEX;

/// <summary>
/// Character choice window: one icon per playable fighter (a key of the characters types config).
/// Fighters the user has not opened are greyed with the way to unlock them, or "Coming soon..."
/// when their stage is not on the map yet.
/// </summary>
public class CharsSelector : MonoBehaviour
{
    public static CharsSelector Instance { get; private set; }

    public Material greyScale;
    public CharIcon iconPrefab;
    public GridLayoutGroup grid;
    public Text titleField;
    public Text BackBtnText;

    /// <summary>
    /// Sets Instance first, because the icons read greyScale and request focus from it.
    /// </summary>
    public void Init()
    {
        Instance = this;
        titleField.text = Localizator.Translate(Localizator.CHARACTERS_BUTTON);
        BackBtnText.text = Localizator.Translate(Localizator.BACK_BUTTON);
        BuildIcons(CollectIconParams());
    }

    private List<CharacterIconParams> CollectIconParams()
    {
        List<CharacterIconParams> result = new List<CharacterIconParams>();
        Dictionary<string, CharactersTypesData> types = LocalStorage.Instance.charactersTypes;
        string currentId = UserDataManager.Instance.UserData.currentCharacterID;

        foreach (string id in LocalStorage.Instance.levelCharacters.characters.Keys)
        {
            if (!types.ContainsKey(id))
            {
                continue;
            }
            CharacterIconParams p = new CharacterIconParams();
            p.index = result.Count;
            p.id = id;
            p.name = Localizator.Translate(id);
            p.imageName = types[id].lobbyPicture;
            p.isLocked = UserDataManager.Instance.GetCharacterById(id) == null;
            p.isActive = id == currentId;
            if (p.isLocked)
            {
                int stage = types[id].availableFromStage;
                p.lockText = stage > 0 && stage <= MapSceneController.STAGES_COUNT
                    ? Localizator.Translate(Localizator.COMPLETE_STAGE_TO_UNLOCK_CHARACTER).Replace("%", stage.ToString())
                    : "Coming soon...";
            }
            result.Add(p);
        }
        return result;
    }

    private void BuildIcons(List<CharacterIconParams> icons)
    {
        RectTransform rectTrans = grid.transform as RectTransform;
        // One cell and one spacing per icon, as the level selector lays out its grid.
        rectTrans.sizeDelta = new Vector2((grid.cellSize.x + grid.spacing.x) * icons.Count, rectTrans.sizeDelta.y);

        foreach (CharacterIconParams p in icons)
        {
            CharIcon icon = Instantiate(iconPrefab) as CharIcon;
            icon.name = p.id;
            icon.Init(p.id, p.name, p.index, rectTrans, p.isActive, p.imageName, p.lockText);
        }
    }

    public void FocusCurrentLevel(int _focusedIndex, float _focusedXPos)
    {
        RectTransform gridRectTransform = grid.transform as RectTransform;
        float xMove = gridRectTransform.sizeDelta.x / 2f - _focusedXPos;
        gridRectTransform.anchoredPosition = new Vector2(xMove, gridRectTransform.anchoredPosition.y);
    }

    /// <summary>
    /// A locked icon only plays the cancel sound. Choosing a fighter closes the window and refreshes
    /// whichever screen opened it.
    /// </summary>
    public void OnCharSelect(CharIcon icon)
    {
        if (icon.IsDisabled)
        {
            SoundController.PlayOneShot("Canceled", 1f);
            return;
        }
        SoundController.PlayOneShot("Button", 1f);

        UserDataManager.Instance.ChangeCurrentCharacterByIndex(icon.CharacterID);
        Destroy(gameObject);

        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance.UpdateCharacterDataFields();
            MainMenuController.Instance.UpdateSelectedWeaponIcons();
        }
        if (BattlePreviewWindowScript.Instance != null)
        {
            BattlePreviewWindowScript.Instance.OnCharacterChanged();
        }
    }

    public void OnBackButton()
    {
        SoundController.PlayOneShot("Button", 1f);
        Destroy(gameObject);
    }
}
