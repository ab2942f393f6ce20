/*
 * Looks up translated text by key in an XML resource whose root element Fields holds one element
 * per key, with one attribute per language code. Init builds a single persistent component and
 * loads the XML into static state, so it must run before Translate or the instance methods.
 * GetCurrentLanguage supplies the code that every lookup uses, reading a saved choice or picking
 * and saving one on first launch. After each scene load, every active UI Text whose GameObject
 * name matches a key is rewritten in that language.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Localizator : MonoBehaviour {

    private static TextAsset fieldsDoc;
    private static XmlNode fieldsNode;
    public static Localizator instance;
    /// <summary>
    /// Language codes accepted from the saved "Language" preference; any other saved value makes
    /// GetCurrentLanguage choose again.
    /// </summary>
    private static List<string> availableLanguages;
    /// <summary>
    /// Holds the code picked by GetCurrentLanguage, so later calls with no valid saved choice reuse
    /// it; it is also the object locked there.
    /// </summary>
    private string ios_lang = string.Empty;

    //UI
    //StoryBase
    public static readonly string NEW_CHARACTER_OPENED_TEXT = "NewCharacterOpened";
    public static readonly string COMPLETE_STAGE_TO_UNLOCK_CHARACTER = "CompleteStageToUnlockChar";
    //Global
    public static readonly string BACK_BUTTON = "BackButton";
    //Lobby
    public static readonly string CHARACTERS_BUTTON = "LobbyCharactersBtn";
    //UpgradeWindow
    public static readonly string SUPERSTRIKES = "SUPERSTRIKES";
    public static readonly string FIGHT_STYLE = "FIGHT_STYLE";
    public static readonly string UPGRADES = "UPGRADES";
    public static readonly string INVENTORY = "INVENTORY";
    //UpgradeBlock
    public static readonly string LEVEL_CAMCASE = "Level";
    public static readonly string Basic = "Basic";
    public static readonly string Medium = "Medium";
    public static readonly string Strong = "Strong";
    //SimpleUpgaradeWindow
    public static readonly string FIGHT_STYLE_UPGRADED = "FIGHT_STYLE_UPGRADED";
    public static readonly string SUPERSTRIKE_UPGRADED = "SUPERSTRIKE_UPGRADED";
    //SkipPopup
    public static readonly string YOU_HAVE = "YOU_HAVE";
    public static readonly string SKIP_FOR = "SKIP_FOR";

    //WARNINGS
    public static readonly string Warning = "Warning";

    public static void Init()
    {
        // A second call does nothing, so there is one component and one XML load while the
        // instance exists.
        if (instance != null) {
            return;
        }

        if (availableLanguages == null) {
            availableLanguages = new List<string>();
            availableLanguages.Add("eng");
            availableLanguages.Add("chi1");
            availableLanguages.Add("chi2");
        }

        // DontDestroyOnLoad keeps the component across scenes, which OnLevelWasLoaded needs in
        // order to translate each new scene.
        instance = new GameObject("Localizator").AddComponent<Localizator>();
        DontDestroyOnLoad(instance.gameObject);
        instance.LoadTexts();

    }

    private void LoadTexts()
    {
        // The TextAsset must sit at Localization/Fields under a Resources folder; if it is absent,
        // fieldsDoc is null and LoadXml's argument throws.
        fieldsDoc = Resources.Load<TextAsset>("Localization/Fields");      

        XmlDocument doc = new XmlDocument();

        doc.LoadXml(fieldsDoc.text);
        // Takes the root element named Fields; with any other root name fieldsNode is null and
        // every lookup fails.
        fieldsNode = doc["Fields"];
    }

    void OnLevelWasLoaded()
    {//UnityAPI
        TranslateStaticFields();
    }
    
    public void TranslateStaticFields()
    {
        // FindObjectsOfType returns only active objects, so Text on inactive GameObjects keeps its
        // text until this runs again after a later load.
        Text[] allStaticTexts = GameObject.FindObjectsOfType<Text>();
        string lang = GetCurrentLanguage();
        for (int i = 0; i < allStaticTexts.Length; i++)
        {
            // Text components are matched by GameObject name. Those without a matching element,
            // or whose element has no text for the language, keep their current text.
            XmlNode node = fieldsNode[allStaticTexts[i].name];
            string value = (node == null || node.Attributes[lang] == null) ? allStaticTexts[i].text : node.Attributes[lang].Value;

            allStaticTexts[i].text = value;
        }
    }

    public static string Translate(string input)
    {
        if (instance == null)
        {
            return "NO_TEXT";
        }
        
        string str;
        string currLang = instance.GetCurrentLanguage();
        try
        {
            // A missing element or language attribute makes this dereference null, and the catch
            // turns that into the fallback; an unknown key gives "NO_TRANSLATION" plus a log
            // naming the key.
            str = fieldsNode[input].Attributes[currLang].Value;
            
        }
        catch
        {
            str = "NO_TRANSLATION";
            Debug.Log("NO_TRANSLATION - " + input);
        }
        return str;
    }

    /// <summary>
    /// The language attribute holds a file name under Resources/Localization_Textures. An unknown
    /// key throws here, since there is no catch as in Translate, and an absent file returns null.
    /// </summary>
    public Texture2D TranslateTexture(string objName)
    {
        string currLang = GetCurrentLanguage();
        return Resources.Load<Texture2D>("Localization_Textures/" + fieldsNode[objName].Attributes[currLang].Value);
    }

	public Sprite TranslateSprite(string objName)
	{
		string currLang = GetCurrentLanguage();

		Texture2D texture = Resources.Load<Texture2D>("Localization_Textures/" + fieldsNode[objName].Attributes[currLang].Value);

		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

    /// <summary>
    /// A valid saved "Language" wins. Otherwise the cached ios_lang is used, or else a first-launch
    /// choice defaulting to "eng". Whatever the fallback path chooses is cached and saved as
    /// "Language", so the next call takes the first branch.
    /// </summary>
    public string GetCurrentLanguage()
    {
        lock (ios_lang)
        {
            string str = PlayerPrefs.GetString("Language");
            if (string.IsNullOrEmpty(str) || !availableLanguages.Contains(str))
            {

                if (ios_lang.Length > 0)
                {
                    Debug.Log("GetCurrentLanguage.ios_lang: " + ios_lang);
                    str = ios_lang;
                }
                else
                {
                    Debug.Log("GetCurrentLanguage.First_launch");

                    str = "eng";
                        // The "ios_lang" preference is matched by substring: a value such as
                        // "zh-Hans-CN" gives "chi2", one containing "HK" gives "chi1", and
                        // anything else stays "eng". The system language is consulted only when
                        // that preference is absent.
                        if (PlayerPrefs.HasKey("ios_lang"))
                        {
                            ios_lang = PlayerPrefs.GetString("ios_lang");
                            Debug.Log("GetCurrentLanguage.lang: " + ios_lang);
                            if (ios_lang.IndexOf("Hans") != -1)
                            {
                                str = "chi2";
                            }
                            else if (ios_lang.IndexOf("HK") != -1)
                            {
                                str = "chi1";
                            }
                        }
                        else if (Application.systemLanguage == SystemLanguage.Chinese)
                        {
                            str = "chi2";
                        }


                }
                // Replaces the raw preference value read above with the chosen code, so the cache
                // always ends as one of the language codes.
                ios_lang = str;//   iOS cache
                Debug.Log("GetCurrentLanguage.First_launch: " + str);
                PlayerPrefs.SetString("Language", str);
            }
            return str;
        }
    }

}
