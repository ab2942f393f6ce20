using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar gold panel. Its add-gold button opens the shop and is hidden while the shop is shown.
/// </summary>
public class PremiumCurrencyPanelScript : MonoBehaviour
{
    public static PremiumCurrencyPanelScript Instance { get; private set; }

    public Text CurrencyField;
    public Button AddPremiumBtn;

    void Awake()
    {
        Instance = this;
    }

    public void OnAddGoldClick()
    {
        SoundController.PlayOneShot("Button", 1f);
        if (!ShopController.ShopObject)
        {
            ShopController.OpenShop();
        }
    }

    /// <summary>
    /// The balance stays visible while the shop is open, even where the bars were hidden.
    /// </summary>
    public void OnShopShown(bool flag)
    {
        if (flag)
        {
            gameObject.SetActive(true);
        }
        AddPremiumBtn.gameObject.SetActive(!flag);
    }

    /// <summary>
    /// The panel outlives scenes but the shop does not, so a scene load shows the button again.
    /// </summary>
    void OnLevelWasLoaded()
    {
        AddPremiumBtn.gameObject.SetActive(true);
    }
}
