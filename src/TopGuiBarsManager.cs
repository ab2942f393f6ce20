/*
 * Keeps the top bar with the energy and premium currency panels alive across scenes as a single
 * instance. The static methods act on that instance when it exists; ShowPanel instead instantiates
 * the "Top-Bar-Canvas" resource when there is none.
 */
using UnityEngine;

public class TopGuiBarsManager : MonoBehaviour
{

    public UserEnergyPanelScript energyPanelScript;
    public PremiumCurrencyPanelScript currencyPanelScript;

    private static TopGuiBarsManager mInstance = null;

    public static TopGuiBarsManager Instance
    {
        get
        {//doest need to be really lazy
            return mInstance;
        }
    }

    /// <summary>
    /// mInstance is set only here, so until a new copy's Start runs, Instance stays null and a
    /// second ShowPanel call would create another copy.
    /// </summary>
    private void Start()
    {
        mInstance = this;
        UpdateEnergyCount();
        UpdatePremiumCurrency();

        DontDestroyOnLoad(gameObject);
    }

    public static void ShowPanel()
    {
        if (mInstance == null)
        {
            GameObject view = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Top-Bar-Canvas"));
            view.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            mInstance.SetPanelVisibility(true);
        }
    }

    public static void HidePanel()
    {
        if (mInstance != null)
        {//may be null, because we call this method from lobby, but userdata control scene has not been loaded
            mInstance.SetPanelVisibility(false);
        }
    }

    private void SetPanelVisibility(bool flag)
    {
        energyPanelScript.gameObject.SetActive(flag);
        currencyPanelScript.gameObject.SetActive(flag);
    }

    public void ShowCurrencyPanel()
    {
        currencyPanelScript.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads the count from UserDataManager, which must exist by the time Start runs.
    /// </summary>
    public void UpdatePremiumCurrency()
    {
        currencyPanelScript.CurrencyField.text = UserDataManager.Instance.GetPremiumCount().ToString();
    }

    public void UpdateEnergyCount()
    {
        energyPanelScript.UpdateEnergyCount();
    }

    public static void OnShopShown(bool flag)
    {
        if (mInstance != null)
        {
            mInstance.currencyPanelScript.OnShopShown(flag);
        }
    }

}
