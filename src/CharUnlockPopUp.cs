using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Announces a character unlocked by a first win and adds it to the user's characters. The pending
/// id in Config.CHARACTER_ID_OPENED is deleted only when the pop-up is closed, so it shows again
/// after a restart until it has been seen.
/// </summary>
public class CharUnlockPopUp : MonoBehaviour
{
    public Image characterImage;
    public Text messageField;
    public Text nameField;

    public void Init(string characterId, string picPath)
    {
        characterImage.sprite = Resources.Load<Sprite>(picPath);
        messageField.text = Localizator.Translate(Localizator.NEW_CHARACTER_OPENED_TEXT);
        nameField.text = Localizator.Translate(characterId);

        UserDataManager.Instance.AddOpenedCharacter(characterId);
        LocalStorage.Instance.SaveUserData();
    }

    public void OnCloseClick()
    {
        SoundController.PlayOneShot("Button", 1f);
        ObscuredPrefs.DeleteKey(Config.CHARACTER_ID_OPENED);
        ObscuredPrefs.Save();
        Destroy(gameObject);
    }
}
