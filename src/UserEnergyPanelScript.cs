using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar energy panel: "count/max" and the time until the next point is recovered. Its "+"
/// button opens the energy purchase pop-up, and BuyAction is that pop-up's buy callback.
/// </summary>
public class UserEnergyPanelScript : MonoBehaviour
{
    public static UserEnergyPanelScript Instance { get; private set; }

    public Text EnergyField;
    public Text TimerField;

    /// <summary>
    /// The open purchase pop-up, set by PopUpCaller.OpenBuyEnergyPopUp.
    /// </summary>
    public GameObject BuyEnergyPanel { get; set; }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Also registers the tick listener again, because buying full energy clears it.
    /// </summary>
    public void UpdateEnergyCount()
    {
        int count = UserDataManager.Instance.GetEnergyCount();
        int max = GameConfigManager.Instance.MaxEnergyCount;
        EnergyField.text = count + "/" + max;
        if (count >= max)
        {
            ResetEnergyTimer();
        }
        UserDataManager.Instance.SetRecoverTimerTickCallback(OnRecoverTimerTick);
    }

    private void OnRecoverTimerTick(int time)
    {
        TimerField.text = Utilities.GetHoursMinutesSecondsInStr(time, ":", false, true);
    }

    public void ResetEnergyTimer()
    {
        TimerField.text = string.Empty;
    }

    public void OnBuyEnergyClick()
    {
        SoundController.PlayOneShot("Button", 1f);
        PopUpCaller.OpenBuyEnergyPopUp(Localizator.Translate("BuyTitleText"), Localizator.Translate("GoodsText"),
                                       GameConfigManager.Instance.FillEnergyPrice, BuyAction);
    }

    /// <summary>
    /// Buys full energy when it is missing and affordable, then closes the purchase pop-up either
    /// way.
    /// </summary>
    public void BuyAction()
    {
        UserDataManager.Instance.BuyFullEnergy(GameConfigManager.Instance.FillEnergyPrice);
        UpdateEnergyCount();
        TopGuiBarsManager.Instance.UpdatePremiumCurrency();

        if (BuyEnergyPanel != null)
        {
            PopUpCaller.ActivePopUp.Remove(BuyEnergyPanel);
            Destroy(BuyEnergyPanel);
            BuyEnergyPanel = null;
        }
    }
}
