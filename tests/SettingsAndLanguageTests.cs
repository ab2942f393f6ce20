/*
 * Covers settings and localization, partly through Player runs and partly in process. The process
 * tests reuse one data folder over several runs, so a choice made in one start (language, sound,
 * music, debug panel changes) must be what the next start shows. The in-process tests drive
 * Localizator and PlayerPrefs directly and clear the prefs they touch. They also check that every
 * text key has entries in all three languages.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using static PlayerProcess;

/// <summary>Settings: languages, sound and music, Facebook, help pages, the debug panel, the tutorial prompt, localization.</summary>
public class SettingsAndLanguageTests
{
    [Fact]
    public void SettingsOpensFromTheLobbyAndEachLanguageRetranslatesItAndIsKeptAcrossRestarts()
    {
        string data = NewDataFolder();
        // Each tuple gives the language in force, the lobby's play text in it, the language chosen
        // next and the settings caption that choice shows; the last tuple leads back to eng.
        var steps = new[] { ("eng", "Play", "chi1", "設定"), ("chi1", "開始", "chi2", "设置"), ("chi2", "开始", "eng", "Settings") };
        foreach (var (from, play, to, caption) in steps)
        {
            string output = Run(data, "wait 3; click ComicsSkip; click SettingsButton; click Lang_" + to);
            // The play text on the first screen shows that the language saved by the previous run
            // is applied from the start.
            Assert.Contains("playText: " + play + "\n", Screen(output, "wait 3"));
            Assert.Contains("=== Settings ===", Screen(output, "click SettingsButton"));
            string chosen = Screen(output, "click Lang_" + to);
            Assert.Contains("SettingsCaption: " + caption + "\n", chosen);
            Assert.Contains("[button] Lang_" + to + "\n", chosen);
            // The chosen language's button is in colour and the previous one is greyed.
            Assert.Contains("[button] Lang_" + from + " (GrayScale)", chosen);
            // NO_TRANSLATION is what Translate returns for a missing key, so it must appear
            // nowhere in the run.
            Assert.DoesNotContain("NO_TRANSLATION", output);
        }
        // A fourth start checks that the final switch back to eng was saved too.
        Assert.Contains("playText: Play\n", Run(data, "wait 3"));
    }

    [Fact]
    public void SoundAndMusicTogglesGreyTheirButtonsStopTheMusicAndAreKept()
    {
        string data = NewDataFolder();
        // The first run turns music and sound off, then goes back to the lobby.
        string first = Run(data, "wait 3; click ComicsSkip; click SettingsButton; click MusicButton; click SoundButton; click BackButton");
        string music = Screen(first, "click MusicButton");
        Assert.Contains("[button] MusicButton (GrayScale)", music);
        Assert.Contains("[sound] theme_lobby stopped", music);
        Assert.Contains("[button] SoundButton (GrayScale)", Screen(first, "click SoundButton"));
        string back = Screen(first, "click BackButton");
        Assert.Contains("=== MainMenu ===", back);
        // With sound off the back click plays no Button sound, unlike the help test where sound is
        // still on.
        Assert.DoesNotContain("[sound] Button", back);

        string second = Run(data, "wait 3; click SettingsButton; click MusicButton");
        // Nothing before the settings click may mention the lobby theme, which shows the music
        // setting survived the restart. IndexOf must find the command, or Substring throws.
        Assert.DoesNotContain("[sound] theme_lobby", second.Substring(0, second.IndexOf("> click SettingsButton")));
        Assert.Contains("[button] SoundButton (GrayScale)", Screen(second, "click SettingsButton"));
        string on = Screen(second, "click MusicButton");
        Assert.Contains("[button] MusicButton\n", on);
        // Turning music back on restarts the lobby theme as a loop.
        Assert.Contains("[sound] theme_lobby (loop)", on);
    }

    [Fact]
    public void FacebookConnectsAndDisconnectsAndIsClosedWhenTheSettingIsOff()
    {
        // The first click connects, and Screen takes the last FacebookButton screen, where the
        // second click has disconnected.
        string output = Run(NewDataFolder(), "wait 3; click ComicsSkip; click SettingsButton; click FacebookButton; click FacebookButton");
        Assert.Contains("[button] FacebookButton\nSettingsFacebook: Facebook connected\n", output);
        Assert.Contains("SettingsFacebook: Facebook not connected\n", Screen(output, "click FacebookButton"));

        string data = NewDataFolder();
        // With Facebook off in the server data, the click shows the disabled pop-up and nothing
        // connects.
        string off = Run(data, "wait 3; click ComicsSkip; click SettingsButton; click FacebookButton",
            serverData: ServerData(data, d => d["settings"]["Facebook"] = false));
        string popUp = Screen(off, "click FacebookButton");
        Assert.Contains("Message: This feature is temporarily disabled.", popUp);
        Assert.DoesNotContain("Facebook connected", popUp);
    }

    [Fact]
    public void HelpAndTermsOpenTheirPagesAndBackReturnsToTheLobby()
    {
        string output = Run(NewDataFolder(), "wait 3; click ComicsSkip; click SettingsButton; click HelpButton; click TermsButton; click BackButton");
        Assert.Contains("[url] https://game.example/support", Screen(output, "click HelpButton"));
        Assert.Contains("[url] https://game.example/terms", Screen(output, "click TermsButton"));
        string back = Screen(output, "click BackButton");
        Assert.Contains("=== MainMenu ===", back);
        // Sound is on in a fresh folder, so the back click plays Button.
        Assert.Contains("[sound] Button", back);
    }

    [Fact]
    public void DebugPanelOpensAStageWithItsFighterAddsGoldAndResetsAllData()
    {
        string data = NewDataFolder();
        // Gold starts at 50, as the third run shows, so Add10Gold reports 60. OpenStage1 gives
        // Stage1 all 25 of its stars and adds its fighter to the characters list.
        string first = Run(data, "wait 3; click ComicsSkip; click SettingsButton; click MagicButton; click Add10Gold; click OpenStage1; " +
            "click CloseMagicPanel; click BackButton; click CharactersButton; click CharsBackButton; click PlayButton; wait 3");
        Assert.Contains("statusText: Gold added. Current value - 60", Screen(first, "click Add10Gold"));
        string closed = Screen(first, "click CloseMagicPanel");
        Assert.Contains("SettingsCaption: Settings", closed);
        // Closing the panel returns to settings with the debug buttons gone.
        Assert.DoesNotContain("OpenStage1", closed);
        Assert.Contains("[button] TONY_JAA\n", Screen(first, "click CharactersButton"));
        Assert.Contains("[button] Stage1\nlocationName: Stage 1\nstarsText: 25 / 25", Screen(first, "wait 3"));

        // The lobby before the reset still shows the 60 the first run left.
        string second = Run(data, "wait 3; click SettingsButton; click MagicButton; click ResetAllData");
        Assert.Contains("CurrencyField: 60", Screen(second, "wait 3"));
        string third = Run(data, "wait 3");
        // The start after the reset behaves as a fresh one: comics from page 1 and gold at 50.
        Assert.Contains("ComicsPageNumber: 1/4", third);
        Assert.Contains("CurrencyField: 50", third);
    }

    [Fact]
    public void TutorialPromptTellsOfMissingSkillPointsAndIsRetranslated()
    {
        string output = Run(NewDataFolder(),
            "wait 3; click ComicsSkip; click UpgradeButton; click UpgradeBtn; click SettingsButton; click Lang_chi2; wait 3");
        // The regex takes the skill point kind and the count from the English prompt, so the
        // checks below hold whichever upgrade is shown first.
        Match prompt = Regex.Match(Screen(output, "click UpgradeBtn"), @"TutorialText: Not enough (SP\d): this upgrade needs (\d+)\.\n");
        Assert.True(prompt.Success);
        // After switching to chi2 the prompt is rebuilt from the same two captured values in that
        // language's wording.
        Assert.Contains("TutorialText: " + prompt.Groups[1] + "不足：此升级需要" + prompt.Groups[2] + "。", Screen(output, "click Lang_chi2"));
        // A restart into the lobby no longer shows the prompt.
        Assert.DoesNotContain("TutorialText", Screen(output, "wait 3"));
    }

    [Fact]
    public void LanguageComesFromTheSavedChoiceElseIosLangElseTheSystemAndIsSaved()
    {
        Localizator.Init();
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // A supported saved choice wins over both ios_lang and the system culture.
            Assert.Equal("chi1", Detect("chi1", "zh-Hans-CN", "en-US"));
            // A saved rus does not hold: ios_lang decides, giving chi2, and that result replaces
            // the saved value.
            Assert.Equal("chi2", Detect("rus", "zh-Hans-CN", "en-US"));
            Assert.Equal("chi2", PlayerPrefs.GetString("Language"));
            // Without a saved choice, ios_lang decides whatever the system says: the Hant script
            // gives chi1, en-US gives eng.
            Assert.Equal("chi1", Detect(null, "zh-Hant-HK", "en-US"));
            Assert.Equal("eng", Detect(null, "en-US", "zh-CN"));
            // With neither a saved choice nor ios_lang, the system culture decides, and a culture
            // outside the three languages falls back to eng.
            Assert.Equal("chi2", Detect(null, null, "zh-CN"));
            Assert.Equal("eng", Detect(null, null, "fr-FR"));
        }
        finally
        {
            // The culture and prefs are put back so later tests in this process see neither.
            CultureInfo.CurrentUICulture = culture;
            PlayerPrefs.DeleteAll();
        }
    }

    static string Detect(string saved, string iosLang, string system)
    {
        // Each case starts from empty prefs, so only the values passed in count.
        PlayerPrefs.DeleteAll();
        if (saved != null) PlayerPrefs.SetString("Language", saved);
        if (iosLang != null) PlayerPrefs.SetString("ios_lang", iosLang);
        CultureInfo.CurrentUICulture = new CultureInfo(system);
        return new GameObject("Localizator").AddComponent<Localizator>().GetCurrentLanguage();
    }

    [Fact]
    public void TextsAndPicturesComeInTheCurrentLanguageAndAMissingKeyIsMarked()
    {
        Localizator.Init();
        PlayerPrefs.SetString("Language", "chi1");
        Assert.Equal("設定", Localizator.Translate("SettingsCaption"));
        // Pictures follow the same choice: Comics_2 resolves to the texture with the _chi1 suffix.
        Assert.Equal("Comics_2_chi1", Localizator.instance.TranslateSprite("Comics_2").texture.name);
        Assert.Equal("NO_TRANSLATION", Localizator.Translate("NoSuchKey"));
        PlayerPrefs.DeleteAll();

        // Every entry in Fields.xml must have non-blank text for each of eng, chi1 and chi2.
        var fields = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Fields.xml")).Root;
        foreach (XElement field in fields.Elements())
            foreach (string lang in new[] { "eng", "chi1", "chi2" })
                Assert.False(string.IsNullOrWhiteSpace((string)field.Attribute(lang)), field.Name + " has no " + lang);
        // Each public static string field of Localizator holds a key, and every such key must
        // exist as an element in Fields.xml.
        foreach (FieldInfo key in typeof(Localizator).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)))
            Assert.NotNull(fields.Element((string)key.GetValue(null)));
    }

    [Fact]
    public void AMissingSoundIsReported()
    {
        // Prefs are cleared so settings left by earlier in-process tests do not apply.
        PlayerPrefs.DeleteAll();
        // PlayOneShot returns false for an unknown clip, and the warning goes to the engine's
        // screen.
        Assert.False(SoundController.PlayOneShot("NoSuchClip"));
        Assert.Contains("[warning] NoSuchClip sound is not found!", Engine.Screen());
    }
}
