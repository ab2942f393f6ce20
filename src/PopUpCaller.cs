/*
 * A static registry that builds pop-ups from Resources prefabs and tracks the open ones. Question,
 * buy-energy and quit pop-ups are created only while their static field is empty, so a request
 * made while one is open is ignored. Each new one is pushed onto ActivePopUp, and ClosePopUp
 * destroys and removes the last entry. Upgrade pop-ups are queued while a BattleGuiScript instance
 * exists and shown later by FlushUpgradePopUps, which the map and main menu call from Start.
 * Buttons are wired by clearing their listeners and then adding the caller's callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class PopUpCaller {

    public static GameObject PopUpQuestion;
    public static GameObject PopUpUpgrade;
    public static GameObject PopUpBuyEnergy;
    public static GameObject PopUpAppQuit;
	
    /// <summary>
    /// Acts as a stack of open pop-ups. Upgrade pop-ups are not added, so ClosePopUp never destroys
    /// them.
    /// </summary>
    public static List<GameObject> ActivePopUp = new List<GameObject>();
	
    public static QuestionPopUp QuestionPopUpComponent;
    public static SkillPopUp UpgradePopUpComponent;
    public static BuyPopUp BuyPopUpComponent;
    public static ApplicationQuitController AppQuitControllerComponent;

    private static List<NewUpgradeData> upgradesData;
	
    public static void ShowQuestionPopUp(string question, string yesText, string noText, UnityAction yesEvent, UnityAction noEvent)
    {
        // A destroyed object also counts as false here, so once ClosePopUp destroys the pop-up, a
        // new one can be created.
        if (!PopUpQuestion)
        {
            PopUpQuestion = Object.Instantiate(Resources.Load("QuestionPopUp-Canvas")) as GameObject;
            PopUpQuestion.name = "QuestionPopUp-Canvas";

            ActivePopUp.Add(PopUpQuestion);

            QuestionPopUpComponent = PopUpQuestion.GetComponent<QuestionPopUp>();

            QuestionPopUpComponent.QuestionTitleText.text = question;
            QuestionPopUpComponent.YesButtonText.text = yesText;
            QuestionPopUpComponent.NoButtonText.text = noText;

            // Clearing first removes any listeners that came with the prefab, so only the given
            // callbacks run.
            QuestionPopUpComponent.YesButton.onClick.RemoveAllListeners();
            QuestionPopUpComponent.YesButton.onClick.AddListener(yesEvent);
            QuestionPopUpComponent.NoButton.onClick.RemoveAllListeners();
            QuestionPopUpComponent.NoButton.onClick.AddListener(noEvent);
        }
    }

    public static void ShowUpgradePopUp(NewUpgradeData upgradeData)
    {
        // A live BattleGuiScript instance means a battle is running, so the data is queued instead
        // of shown.
        if (BattleGuiScript.instance != null)
        {
            if (upgradesData == null)
            {
                upgradesData = new List<NewUpgradeData>();
            }
            upgradesData.Add(upgradeData);
        }
        else
        {
            PopUpUpgrade = Object.Instantiate(Resources.Load("SkillPopUp")) as GameObject;

            PopUpUpgrade.name = "SkillPopUp";
            UpgradePopUpComponent = PopUpUpgrade.GetComponent<SkillPopUp>();
            
            // FightStyle blocks get the fight-style title; every other block type gets the
            // superstrike title.
            string titleKey = upgradeData.blockType == BlockIconType.FightStyle ? Localizator.FIGHT_STYLE_UPGRADED : Localizator.SUPERSTRIKE_UPGRADED;
            UpgradePopUpComponent.skillTitle.text = Localizator.Translate(titleKey);
		
            UpgradePopUpComponent = PopUpUpgrade.GetComponent<SkillPopUp>();
			
            UpgradePopUpComponent.lvlField.text = Localizator.Translate(Localizator.LEVEL_CAMCASE) + " " + upgradeData.level;
			UpgradePopUpComponent.PrevHealthValue.text = upgradeData.prevHealth.ToString();
			UpgradePopUpComponent.CurrHealthValue.text = upgradeData.nextHealth.ToString();
			UpgradePopUpComponent.PrevDamageValue.text = upgradeData.prevDamage.ToString();
			UpgradePopUpComponent.CurrDamageValue.text = upgradeData.nextDamage.ToString();

            // Super-punch upgrades hide the health panel, since only damage is compared.
            if (upgradeData.blockType == BlockIconType.SuperPunch)
            {
                UpgradePopUpComponent.healthPanel.gameObject.SetActive(false);
            }

            // A value of -1 hides the first three star images. Otherwise the first starsCount
            // stars get the filled sprite: for example, 2 fills stars 0 and 1, and the third keeps
            // its prefab sprite.
            if (upgradeData.starsCount == -1)
            {
                for (int i = 0; i < 3; i++)
                {
                    UpgradePopUpComponent.starImgs[i].gameObject.SetActive(false);
                }

            }
            else
            {
                for (int i = 0; i < upgradeData.starsCount; i++)
                {
                    UpgradePopUpComponent.starImgs[i].sprite = UpgradePopUpComponent.filledStar;
                }


            }

            UpgradePopUpComponent.ItemIcon.preserveAspect = true;
            UpgradePopUpComponent.ItemIcon.color = Color.white;

            // The prefab's icon sprite stays in place when no icon is supplied.
            if (upgradeData.itemIcon != null)
            {
                UpgradePopUpComponent.ItemIcon.sprite = upgradeData.itemIcon;
            }

            int styleIndex = upgradeData.styleIndex;
            // For super punches, Init receives 1 plus the stage index (stage index 0 gives 1),
            // while the real style index is still passed as the third argument.
            if (upgradeData.blockType == BlockIconType.SuperPunch)
            {
                styleIndex = 1 + upgradeData.superPunchStageIndex; // MAGIC! :)
            }

            UpgradePopUpComponent.Init(upgradeData.level, styleIndex, upgradeData.styleIndex, upgradeData.characterId);
        }
    }

    /// <summary>
    /// Shows each queued upgrade and then drops the list. This is meant to run outside battle, when
    /// ShowUpgradePopUp instantiates right away.
    /// </summary>
    public static void FlushUpgradePopUps()
    {
        if (upgradesData != null)
        {
            for (int i = 0; i < upgradesData.Count; i++)
            {
                ShowUpgradePopUp(upgradesData[i]);
            }
            upgradesData = null;
        }
    }
	
    public static void OpenBuyEnergyPopUp(string popupTitle, string buyDescription, int energyPrice, UnityAction buyButtonCallback)
    {
        if (!PopUpBuyEnergy)
        {
            PopUpBuyEnergy = Object.Instantiate(Resources.Load("BuyPopUp")) as GameObject;
            PopUpBuyEnergy.name = "BuyPopUp";

            ActivePopUp.Add(PopUpBuyEnergy);

            // Hands the new pop-up to the energy panel, and the description text gets the panel's
            // EnergyDifference value appended.
            UserEnergyPanelScript.Instance.BuyEnergyPanel = PopUpBuyEnergy;

            BuyPopUpComponent = PopUpBuyEnergy.GetComponent<BuyPopUp>();
			
            BuyPopUpComponent.goodsField.text = buyDescription + BuyPopUpComponent.EnergyDifference.ToString();
			
            BuyPopUpComponent.BuyButton.onClick.RemoveAllListeners();
            BuyPopUpComponent.BuyButton.onClick.AddListener(buyButtonCallback);
			
            // The close button uses ClosePopUp, which removes the newest tracked pop-up; that is
            // this one only if nothing was opened after it.
            UnityAction closeAction = ClosePopUp;

            BuyPopUpComponent.CloseButton.onClick.RemoveAllListeners();
            BuyPopUpComponent.CloseButton.onClick.AddListener(closeAction);
        }
    }

    public static void ShowApplicationQuit(string title, string message, string okText, UnityAction okAction, UnityAction closeAction)
    {
        if (!PopUpAppQuit)
        {
            PopUpAppQuit = Object.Instantiate(Resources.Load("Quit-Canvas")) as GameObject;

            ActivePopUp.Add(PopUpAppQuit);

            AppQuitControllerComponent = PopUpAppQuit.GetComponent<ApplicationQuitController>();

            AppQuitControllerComponent.TitleText.text = title;
            AppQuitControllerComponent.MessageText.text = message;
            AppQuitControllerComponent.OkButtonText.text = okText;

            AppQuitControllerComponent.CloseButton.onClick.RemoveAllListeners();
            AppQuitControllerComponent.CloseButton.onClick.AddListener(closeAction);

            AppQuitControllerComponent.OkButton.onClick.RemoveAllListeners();
            AppQuitControllerComponent.OkButton.onClick.AddListener(okAction);
        }
    }

    /// <summary>
    /// Removes the most recently added pop-up (last in, first out); does nothing when the list is
    /// empty.
    /// </summary>
    public static void ClosePopUp()
    {
        if (ActivePopUp.Count > 0)
        {
            Object.Destroy(ActivePopUp[ActivePopUp.Count - 1]);

            ActivePopUp.RemoveAt(ActivePopUp.Count - 1);
        }
    }
}
