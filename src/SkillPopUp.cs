using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Upgrade finished" result. PopUpCaller.ShowUpgradePopUp fills the texts, stars and icon and then
/// calls Init.
/// </summary>
public class SkillPopUp : MonoBehaviour
{
    public Text skillTitle;
    public Text lvlField;
    public Text characterField;
    public Text PrevHealthValue;
    public Text CurrHealthValue;
    public Text PrevDamageValue;
    public Text CurrDamageValue;
    public RectTransform healthPanel;
    public Image[] starImgs;
    public Sprite filledStar;
    public Image ItemIcon;

    /// <summary>
    /// itemIndex is the fight style of a weapon upgrade, or the tier (1..3) of a super-punch
    /// upgrade, whose pop-up has its health panel hidden.
    /// </summary>
    public void Init(int level, int itemIndex, int styleIndex, string characterId)
    {
        string[] tiers = { Localizator.Basic, Localizator.Medium, Localizator.Strong };
        string item = healthPanel.gameObject.activeSelf
            ? Localizator.Translate(Localizator.FIGHT_STYLE) + " " + itemIndex
            : Localizator.Translate(tiers[itemIndex - 1]);
        characterField.text = Localizator.Translate(characterId) + ": " + item;
    }

    public void OnCloseClick()
    {
        SoundController.PlayOneShot("Button", 1f);
        Destroy(gameObject);
    }
}
