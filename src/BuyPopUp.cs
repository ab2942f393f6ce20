using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Energy purchase dialog. PopUpCaller fills the goods text and wires both buttons; the title and
/// the gold price are shown here.
/// </summary>
public class BuyPopUp : MonoBehaviour
{
    public Text titleField;
    public Text priceField;
    public Text goodsField;
    public Button BuyButton;
    public Button CloseButton;

    /// <summary>
    /// The energy points a full refill adds.
    /// </summary>
    public int EnergyDifference
    {
        get { return GameConfigManager.Instance.MaxEnergyCount - UserDataManager.Instance.GetEnergyCount(); }
    }

    void Awake()
    {
        titleField.text = Localizator.Translate("BuyTitleText");
        priceField.text = GameConfigManager.Instance.FillEnergyPrice.ToString();
    }
}
