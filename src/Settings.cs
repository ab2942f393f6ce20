using UnityEngine;
using System.Linq;
using System;
using FENLEDEX;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Assets;
using Assets.FENLEDEX;


public class Settings : MonoBehaviour
{
    public static Settings Instance { get; private set; }

    public Text SettingsCaption;
    public Text SettingsMusic;
    public Text SettingsSound;
    public Text SettingsLanguage;
    public Text SettingsGameCenter;
    public Text SettingsFB;
    public Text HelpAndSupport;
    public Text TermsAndConditions;

    public ClosedContentPopUp closedContentPrefab;

    public Image musicButton;

    public Image soundButton;

    public Material grayscaleMat;
  public Image[] languageButtons;
  public Image facebookButton;
  public Image gameCenterButton;

  public GameObject magicPanel;
  public GameObject settingsPanel;

  public Text statusText;
  public Text deviceID;

  public enum Languages
    {
        eng,
        rus,
        ger,
        ita,
        fre,
        spa,
        tur,
        por,
        jap,
        kor,
        chi1,
        chi2,
        viet,
        hin,
        arab,
        heb,
        thai,
        pol,
        cze,
        lat,
        dut,
        nor,
        dan,
        finn,
        swe,
        ukr,
        gre
    }

  #region UNITY_EVENTS
  private void Awake()
  {
    SoundController.Init();
  }

  private void Start()
  {
      Instance = this;
      
      SetButtonStatus(musicButton, "Music");
      SetButtonStatus(soundButton, "Sound");
      SetLangButtonsStatus();
      UpdateFBandGCbuttons();
      gameCenterButton.material = grayscaleMat;
  }
    public void SetButtonStatus(Image _sender, string dataVar)
    {
        _sender.material = PlayerPrefs.GetInt(dataVar) == 0 ? null : grayscaleMat;
    }
    private void SetButtonStatus(Image _sender, bool _isActive)
    {
        _sender.material = _isActive ? null : grayscaleMat;
        foreach (Image icon in _sender.GetComponentsInChildren<Image>())
            icon.material = _sender.material;
        Text txt = _sender.GetComponentInChildren<Text>();
        txt.text = Localizator.Translate(txt.name) + " " + (_isActive ? Localizator.Translate("SettingsConnected") : Localizator.Translate("SettingsDisconnected"));  
    }

  private void SetLangButtonsStatus()
  {
    string lang = Localizator.instance.GetCurrentLanguage();
    for (int i = 0; i < languageButtons.Length; i++)
    {
      if (languageButtons[i].name.Contains(lang))
      {
        languageButtons[i].material = null;
      }
      else
        languageButtons[i].material = grayscaleMat;
    }
  }
  #endregion

  #region EXTERNAL_CALLS
  public void SetLanguage(string langKey)
  {
    PlayerPrefs.SetString("Language", langKey);
    // Translate Settings panel texts
    UpdateTextsLocalizations();
    // Update selected lang to UI
    SetLangButtonsStatus();
    // Translate Tutorial
    if (TutorialController.Instance)
      TutorialController.Instance.TranslateTutorial();
    UpdateFBandGCbuttons();
#if (UNITY_ANDROID)
    if (ManagerPushNotification.Instance != null)
      ManagerPushNotification.Instance.UpdateAllNotifications();
#endif
  }

  private void UpdateFBandGCbuttons()
  {
    if (LocalStorage.Instance.settingsInfo.Facebook)
    {
      
      SetButtonStatus(facebookButton, FB.IsLoggedIn);
    }
    else
    {
      if (FB.IsLoggedIn)
            FB.Logout();
      SetButtonStatus(facebookButton, false);
    }
  }

  private void UpdateTextsLocalizations()
  {
    var texts = new[] {SettingsCaption, SettingsMusic, SettingsSound, SettingsLanguage, HelpAndSupport, TermsAndConditions,SettingsGameCenter};
    for (int i = 0; i < texts.Length; i++)
    {
      texts[i].text = Localizator.Translate(texts[i].name);
    }

  }

  public void LoadScene(string sceneName)
  {
    Application.LoadLevel(sceneName);
  }

  public void OpenPage(string url)
  {
    Application.OpenURL(url);
  }

  public void FacebookCall(Image _sender)
  {
      if (!LocalStorage.Instance.settingsInfo.Facebook)
      {
          var popUp = (ClosedContentPopUp) Instantiate(closedContentPrefab);
          popUp.Init(3, "Oops!", "This feature is temporarily disabled.");
          return;
      }
      else
      {
          if (FB.IsLoggedIn)
          {
              FB.Logout();
              SetButtonStatus(_sender, false);
          }
          else
          {
              FacebookController.LogIn((b) =>
              {
                  if (b)
                  {
                      SetButtonStatus(_sender, true);
                  }
              });
          }
      }
    
  }

  public void GameCenterCall(Image _sender)
  {
  }

  public void PlayOneSound(string SoundName)
  {
    SoundController.PlayOneShot(SoundName);
  }

  public void OnResetAllData()
  {
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
  }

  public void OpenStage1()
  {
      OpenStage(1);
      UserDataManager.Instance.AddOpenedCharacter(CharactersNameID.TONY_JAA.ToString());
  }

  public void OpenStage2()
  {
      OpenStage(2);
      UserDataManager.Instance.AddOpenedCharacter(CharactersNameID.ZHANG_CI.ToString());
  }

  public void OpenStage3()
  {
      OpenStage(3);
      UserDataManager.Instance.AddOpenedCharacter(CharactersNameID.MAX_ZHANG.ToString());
  }

    public void Add10Gold()
    {
        var userData = UserDataManager.Instance.UserData;
        userData.premiumCurrency += 10;
        statusText.text = "Gold added. Current value - " + UserDataManager.Instance.UserData.premiumCurrency;
        LocalStorage.Instance.SaveUserData();
    }

    public void OnCloseMagicPanel()
    {
        magicPanel.SetActive(false);
        settingsPanel.SetActive(true);
    }

    private void OpenStage(int stageID)
    {
        StageData stage = UserDataManager.Instance.UserData.mapData.stagesData["Stage_" + stageID];
        stage.isOpened = true;
        stage.winLevels = stage.levelsData.Length;
        for (int i = 0; i < stage.levelsData.Length; i++)
        {
            stage.levelsData[i].isPassed = true;
            stage.levelsData[i].levelScore = 1000;
        }
    }

    #endregion
}
