/*
 * Fills the inventory screen once, on start, from the user data and the localizer, and removes the
 * whole screen object when it is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEDEX;

/// <summary>
/// Inventory screen: the player's skill points of each type and gold.
/// </summary>
public class InventoryController : MonoBehaviour
{
    public Text titleField;
    public Text SP1Count, SP2Count, SP3Count, SP4Count;
    public Text goldCount;

    void Start()
    {
        titleField.text = Localizator.Translate(Localizator.INVENTORY);
        Text[] spFields = { SP1Count, SP2Count, SP3Count, SP4Count };
        for (int i = 0; i < spFields.Length; i++)
        {
            // Field i shows the points of SkillPointType value i, looked up by that value's enum
            // name, so the four fields must follow the enum's order from 0.
            spFields[i].text = UserDataManager.Instance.GetSkillPointValue(((SkillPointType)i).ToString()).ToString();
        }
        goldCount.text = UserDataManager.Instance.GetPremiumCount().ToString();
    }

    public void OnCloseClick()
    {
        SoundController.PlayOneShot("Button", 1f);
        // Destroying gameObject removes the whole screen, so the screen must be opened again to
        // show fresh counts.
        Destroy(gameObject);
    }
}
