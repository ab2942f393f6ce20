/*
 * Runs the defeat screen that ShowMenu instantiates from the Defeat-Screen-Canvas resource. Awake
 * hides the battle GUI, shows the top bars and ends by calling SetReplyBtn, so the window is in
 * replay mode once Awake finishes. In replay mode the reply button checks energy and restarts the
 * round; in revival mode it spends PRICE_FOR_REVIVAL premium currency and revives the player. Back
 * loads the map at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEDEX;
using CodeStage.AntiCheat.ObscuredTypes;

public class LoseWindowScript : MonoBehaviour {

	private const int PRICE_FOR_REVIVAL = 1;

	public Text loseText;
	public Text backBtnText;
	public Text charactersBtnText;
	public Text upgradeBtnText;
	public Image replyBtnImage;
	public Text replyBtnText;
	public Sprite replyBtnTexture;
	public GameObject characterImage;

	/// <summary>
	/// True while the window offers a paid revival. SetReplyBtn sets it to false, and nothing in
	/// this class sets it back to true.
	/// </summary>
	private bool isRegenerationBtn = true;

	[SerializeField]
	private bool isBackClicked;
	public static LoseWindowScript Instance;
	private float regenTime;

	/// <summary>
	/// Инициализация окна поражения
	/// </summary>
	void Awake(){
		Instance = this;
		loseText.text = Localizator.Translate("DefeatWndRecoveryText").Replace("\\n", "\n");
		backBtnText.text = Localizator.Translate("BackButton");
		// The revival texts set here are replaced by SetReplyBtn at the end of Awake.
		replyBtnText.text = string.Format(Localizator.Translate("DefeatWndRecoveryBtn"), PRICE_FOR_REVIVAL);
		Canvas canvas = GetComponent<Canvas>();
		if (GameObject.FindWithTag("UIcamera") != null)
			canvas.worldCamera = GameObject.FindWithTag("UIcamera").camera;
		TopGuiBarsManager.ShowPanel();
		BattleGuiScript.instance.gameObject.SetActive(false);
		regenTime = Time.time + 9f;
		SetReplyBtn();
	}

	/// <summary>
	/// Запуск окна поражения
	/// </summary>
	/// <param name="canvas">Canvas.</param>
	/// <param name="levelID">Level I.</param>
	public static void ShowMenu(Canvas canvas, string levelID){
		GameObject loseWindow = Instantiate(Resources.Load<GameObject>("Defeat-Screen-Canvas")) as GameObject;
		// Awake has already set Instance during Instantiate; this assigns the same new window
		// again.
		Instance = loseWindow.GetComponent<LoseWindowScript> ();
		loseWindow.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
	}

	/// <summary>
	/// Установка кнопки Возобновления битвы
	/// </summary>
	private void SetReplyBtn()
	{
		replyBtnImage.sprite = replyBtnTexture;
		replyBtnText.text = Localizator.Translate("DefeatWndReplay");
		loseText.text = Localizator.Translate("DefeatWndDefeat");
		characterImage.SetActive(true);
		isRegenerationBtn = false;
	}

	/// <summary>
	/// Обработка клика по кнопке возвращения на карту. 
	/// </summary>
	public void OnBackClick()
	{
		if(isRegenerationBtn)
		{
			SetReplyBtn();
			return;
		}
		Debug.Log("Call OnBackClick!");
        // isBackClicked keeps repeated clicks from loading the map more than once.
        if(!isBackClicked)
        {
            isBackClicked = true;
            MapSceneController.ShowMapScene(true);
        }		
	}

	/// <summary>
	/// Обработка клика по кнопке продолжения боя.
	/// </summary>
	public void OnReplyClick()
	{
		if(isRegenerationBtn)
		{
			// Revival takes the price from premium currency and saves before the window is
			// destroyed; if the player cannot afford it, the click does nothing.
			if(UserDataManager.Instance.CanBuyForGold(PRICE_FOR_REVIVAL))
			{

				UserData userData = UserDataManager.Instance.UserData;
				userData.premiumCurrency -= PRICE_FOR_REVIVAL;
				LocalStorage.Instance.SaveUserData();
				Debug.Log("Need revival");
				DestroyObject(gameObject);
				BattleGuiScript.instance.gameObject.SetActive(true);
				LevelManager.instance.RealivePlayer();
				TopGuiBarsManager.HidePanel();
			}
		} else
		{
			// With zero or less energy the purchase popup opens. Otherwise the window is removed,
			// the battle GUI comes back and the round restarts.
			if(UserDataManager.Instance.GetEnergyCount() <= 0)
			{
				PopUpCaller.OpenBuyEnergyPopUp(
					Localizator.Translate("BuyTitleText"), 
					Localizator.Translate("GoodsText"),
					GameConfigManager.Instance.FillEnergyPrice, 
					UserEnergyPanelScript.Instance.BuyAction);
			} else
			{
				Destroy(gameObject);
				BattleGuiScript.instance.gameObject.SetActive(true);
				LevelManager.instance.ReplyRound();
				TopGuiBarsManager.HidePanel();
			}
		}
	}
}
