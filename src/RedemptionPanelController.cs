/*
 * A redemption-code panel. On enable it localizes its labels using the Text objects' names as
 * keys. Closing sends any entered code through WraperClass, connecting and authenticating first if
 * the client is offline, and hides the panel right away, so the result arrives later in
 * CallbackRedemtion. Code 0 grants each returned item and shows a win pop-up; known error codes
 * show a translated warning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FENLEDEX;

public class RedemptionPanelController : MonoBehaviour {

	public Text RedemptionTitle;
	public Text RedemptionCloseButtonText;
	public InputField RedemptionInput;

	public GachaWinPopUp WinPopUp;
	
	public Sprite[] Icons;

	public ClosedContentPopUp ContentPopUp;


	private void OnEnable(){
		RedemptionTitle.text = Localizator.Translate(RedemptionTitle.name);
		RedemptionCloseButtonText.text = Localizator.Translate(RedemptionCloseButtonText.name);
	}

	public void CloseRedemptionPanel()
	{
		if(RedemptionInput.text != string.Empty)
		{
			WraperClass wc = WraperClass.Instance;
			if(wc.Client.IsConnected == false)
			{
				Debug.Log("No connect");
				try {
					// The callbacks are chained so the code is sent only after the connection is
					// made and authentication succeeds.
					wc.Connect(LocalStorage.SERVER_URL, "YOUR_GAME_ID", () =>
					{
						wc.Auth(()=>{
							wc.SendRedemption(RedemptionInput.text, CallbackRedemtion);
							
						});
					});
				}
				catch
				{
				}
			}else{
				wc.SendRedemption(RedemptionInput.text, CallbackRedemtion);
			}

		}

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// On code 0, item key 0 adds premium currency and refreshes the top bar, and keys 1–4 add
	/// SP1–SP4 skill points; other keys grant nothing but still show a pop-up. Example: {0: 50}
	/// adds 50 premium currency and shows Icons[0] with "50".
	/// </summary>
	private void CallbackRedemtion(int code, Dictionary<int, int> items)
	{
		Debug.Log("CallbackRedemtion " + code + " items " + items.Count);
		if(code == 0)
		{
			foreach (KeyValuePair<int, int> item in items)
			{
				switch (item.Key)
				{
			
					case 0:
					//--coins
						UserDataManager.Instance.AddPremiumCurrency(item.Value);
						TopGuiBarsManager.Instance.UpdatePremiumCurrency();
						break;
				
					case 1:
						UserDataManager.Instance.AddSkillPoints(SkillPointType.SP1.ToString(), item.Value);
						break;
					case 2:
						UserDataManager.Instance.AddSkillPoints(SkillPointType.SP2.ToString(), item.Value);
						break;
					case 3:
						UserDataManager.Instance.AddSkillPoints(SkillPointType.SP3.ToString(), item.Value);
						break;
					case 4:
						UserDataManager.Instance.AddSkillPoints(SkillPointType.SP4.ToString(), item.Value);
						break;
				}
				OpenPopUp(code, item.Key, item.Value.ToString());
			}
		}else{
			Debug.Log("CallbackRedemtion error " + code);
			OpenPopUp(code);	
		}

			
	}

	/// <summary>
	/// On success, type indexes Icons, so Icons needs an entry for every item key returned. Codes
	/// 2–6 map to warnings; any other failure code leaves text null and shows nothing.
	/// </summary>
	private void OpenPopUp(int code, int type = 0, string val = null)
	{
		string text = null;

		switch(code)
		{
			case 0: 
				GachaWinPopUp popUp = Instantiate(WinPopUp) as GachaWinPopUp;
				popUp.Init(Icons[type], val, true);
				break;
			case 2:
				text = Localizator.Translate("RedemptionCodeUsed");
				break;
			case 3:
				text =Localizator.Translate("RedemptionCodeInvalid");
				break;
			case 4:
				text = Localizator.Translate("RedemptionRedeemed");
				break;
			case 5:
				text = Localizator.Translate("RedemptionCodeExpired");
				break;
			case 6:
				text = Localizator.Translate("RedemptionOnlyRedeem");
				break;
		}

		if(text == null) return;
		ClosedContentPopUp warningPopUp =  Instantiate(ContentPopUp) as ClosedContentPopUp;
		warningPopUp.Init(3, "Warning", text);
	}
}
