using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lobby's jobs, run through the Player.</summary>
public class Issue3Tests
{
    const string Lobby = "wait 3; click ComicsSkip";
    const string Redeem = "click RedemptionButton; type RedemptionInput SKILLS; click RedemptionCloseButton; wait 1; click PrizeOk; click PrizeOk";

    /// <summary>What the nth run of a command printed.</summary>
    static string Step(string output, string command, int nth = 1)
    {
        return output.Split("\n> ").Where(step => step.StartsWith(command + "\n", StringComparison.Ordinal)).ElementAt(nth - 1);
    }

    /// <summary>A data folder after a first run, with what a won fight leaves pending saved into its prefs.</summary>
    static string DataWithPending(string key, object value)
    {
        string data = PlayerProcess.NewDataFolder();
        PlayerProcess.Run(data, Lobby);
        Application.Reset(data);
        PlayerPrefs.Load();
        ObscuredPrefs.SetNewCryptoKey("YOUR_PREFS_CRYPTO_KEY");
        if (value is int stage)
        {
            ObscuredPrefs.SetInt(key, stage);
        }
        else
        {
            ObscuredPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        return data;
    }

    [Fact]
    public void FightStyleSwitchShowsThatStylesValues()
    {
        // The first style's weapon gets a star (skipped with gold), so the two styles differ.
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(), Lobby + "; " + Redeem +
            "; click UpgradeButton; click UpgradeBtn; click UpgradeBtn; click SkillOk; click UpgradeBackButton; click style2Icon; click style1Icon");
        string style2 = Step(output, "click style2Icon");
        Assert.Contains("[button] style1Icon (GrayScale)\n", style2);
        Assert.Contains("[button] style2Icon\n", style2);
        Assert.Contains("healthField: 200\ndamageField: 20\nsuperPunchField: 30/0/0\n", style2);
        string style1 = Step(output, "click style1Icon");
        Assert.Contains("[button] style2Icon (GrayScale)\n", style1);
        Assert.Contains("healthField: 208\ndamageField: 21\nsuperPunchField: 32/0/0\n", style1);
    }

    [Fact]
    public void SelectorListsFightersAndChoosingOneRefreshesTheLobbyAndThePreview()
    {
        string output = PlayerProcess.Run(DataWithPending(Config.CHARACTER_ID_OPENED, "TONY_JAA"),
            "wait 3; click CharUnlockOk; click CharactersButton; click ZHANG_CI; click TONY_JAA; " +
            "click PlayButton; wait 2; click Stage1; click Level_1; click CharactersButton; click WU_JING");
        string selector = Step(output, "click CharactersButton");
        Assert.Contains("CharsTitle: Characters\n[button] WU_JING\nCharName: Wu Jing\n[button] TONY_JAA\nCharName: Tony Jaa\n", selector);
        Assert.Contains("[button] ZHANG_CI (GrayScale)\nCharName: Zhang Ci\nCharStatus: Complete stage 2 to unlock this character\n", selector);
        Assert.Contains("CharStatus: Complete stage 3 to unlock this character\n", selector);

        string locked = Step(output, "click ZHANG_CI");
        Assert.Contains("[sound] Canceled", locked);
        Assert.Contains("CharsTitle", locked);
        Assert.Contains("characterName: Wu Jing\n", locked);

        string chosen = Step(output, "click TONY_JAA");
        Assert.DoesNotContain("CharsTitle", chosen);
        Assert.Contains("characterName: Tony Jaa\nhealthField: 240\ndamageField: 24\nsuperPunchField: 36/0/0\n", chosen);

        string preview = Step(output, "click WU_JING");
        Assert.Contains("=== BattlePreview ===", preview);
        Assert.DoesNotContain("CharsTitle", preview);
        Assert.Contains("Player1NameText: Wu Jing\n", preview);
        Assert.Contains("Player1HealthText: 200\n", preview);
    }

    [Fact]
    public void InventoryShowsSkillPointsAndGoldAndCloses()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(), Lobby + "; " + Redeem + "; click InventoryButton; click InventoryClose");
        Assert.Contains("InventoryTitle: Inventory\nSP1Count: 10\nSP2Count: 5\nSP3Count: 0\nSP4Count: 0\nGoldCount: 50\n",
            Step(output, "click InventoryButton"));
        Assert.DoesNotContain("InventoryTitle", Step(output, "click InventoryClose"));
    }

    [Fact]
    public void GatedButtonsShowTheClosedContentPopUpWhenTheirFlagIsOff()
    {
        string data = PlayerProcess.NewDataFolder();
        string server = PlayerProcess.ServerDataWithSetting(data, "UpgradeMenu", false);
        JObject json = JObject.Parse(File.ReadAllText(server));
        json["settings"]["SettingsMenu"] = false;
        json["settings"]["RedemptionAndroid"] = false;
        File.WriteAllText(server, json.ToString());

        string output = PlayerProcess.Run(data, Lobby + "; click UpgradeButton; wait 3; click SettingsButton; click ClosedContentOk", serverData: server);
        Assert.DoesNotContain("[button] RedemptionButton", Step(output, "click ComicsSkip"));
        string upgrade = Step(output, "click UpgradeButton");
        Assert.Contains("Title: Oops!\nMessage: This feature is temporarily disabled.\n", upgrade);
        Assert.DoesNotContain("UPGRADES", upgrade);
        Assert.DoesNotContain("Oops!", Step(output, "wait 3", 2));
        string settings = Step(output, "click SettingsButton");
        Assert.Contains("=== MainMenu ===", settings);
        Assert.Contains("Title: Oops!\n", settings);
        Assert.DoesNotContain("Oops!", Step(output, "click ClosedContentOk"));
    }

    [Fact]
    public void SettingsButtonOpensSettingsAndTheBackKeyReturnsToTheLobby()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(), Lobby + "; click SettingsButton; key Escape");
        Assert.Contains("=== Settings ===", Step(output, "click SettingsButton"));
        Assert.Contains("=== MainMenu ===", Step(output, "key Escape"));
    }

    [Fact]
    public void RedemptionPanelOpensTranslatedAndTheSamePanelReopens()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(),
            Lobby + "; click RedemptionButton; type RedemptionInput NOPE; click RedemptionCloseButton; wait 4; click RedemptionButton");
        string first = Step(output, "click RedemptionButton");
        Assert.Contains("RedemptionTitle: Enter your code\n[input] RedemptionInput: \n", first);
        Assert.DoesNotContain("RedemptionTitle", Step(output, "click RedemptionCloseButton"));
        // A new panel would have an empty input.
        Assert.Contains("RedemptionTitle: Enter your code\n[input] RedemptionInput: NOPE\n", Step(output, "click RedemptionButton", 2));
    }

    [Fact]
    public void PlayGoesThroughTheLoadingSceneWithAHintInTheCurrentLanguageToTheMap()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(),
            Lobby + "; click SettingsButton; click Lang_chi2; key Escape; click PlayButton; wait 1; wait 0.034; wait 1");
        Assert.Contains("=== Loading ===\n", Step(output, "click PlayButton"));
        string loading = Step(output, "wait 1");
        string hint = Regex.Match(loading, "hintText: (.*)\n").Groups[1].Value;
        var hints = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Hints.xml")).Root.Elements();
        Assert.Contains(hint, hints.Select(h => (string)h.Attribute("chi2")));
        Assert.Matches("TextProgress: [1-9][0-9]?%\n", Step(output, "wait 0.034"));
        Assert.Contains("=== GlobalMap ===", Step(output, "wait 1", 2));
    }

    [Fact]
    public void IntroComicsShowOnTheFirstVisitOnly()
    {
        string data = PlayerProcess.NewDataFolder();
        string output = PlayerProcess.Run(data, "wait 3; click ComicsNext; click ComicsNext; click ComicsNext; click ComicsNext");
        Assert.Contains("ComicsPageNumber: 1/4\n", Step(output, "wait 3"));
        Assert.Contains("ComicsPageNumber: 4/4\n", Step(output, "click ComicsNext", 3));
        Assert.DoesNotContain("ComicsPageNumber", Step(output, "click ComicsNext", 4));
        Assert.DoesNotContain("ComicsPageNumber", PlayerProcess.Run(data, "wait 3"));
    }

    [Fact]
    public void PendingNewFighterPopUpShowsUntilClosed()
    {
        string data = DataWithPending(Config.CHARACTER_ID_OPENED, "TONY_JAA");
        string first = Step(PlayerProcess.Run(data, "wait 3"), "wait 3");
        Assert.Contains("UnlockMessage: New character unlocked!\nCharacterName: Tony Jaa\n", first);

        string second = PlayerProcess.Run(data, "wait 3; click CharUnlockOk");
        Assert.Contains("CharacterName: Tony Jaa\n", Step(second, "wait 3"));
        Assert.DoesNotContain("UnlockMessage", Step(second, "click CharUnlockOk"));

        Assert.DoesNotContain("UnlockMessage", PlayerProcess.Run(data, "wait 3"));
    }

    [Fact]
    public void PendingStageOpenedComicPageShowsOnce()
    {
        string data = DataWithPending(Config.STAGE_ID_OPENED, 1);
        string output = PlayerProcess.Run(data, "wait 3; click ComicsNext");
        Assert.Contains("ComicsPageNumber: 1/1\n", Step(output, "wait 3"));
        Assert.DoesNotContain("ComicsPageNumber", Step(output, "click ComicsNext"));
        Assert.DoesNotContain("ComicsPageNumber", PlayerProcess.Run(data, "wait 3"));
    }

    [Fact]
    public void UpgradeFinishedDuringAFightShowsItsPopUpInTheLobby()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(), Lobby + "; " + Redeem +
            "; click UpgradeButton; click UpgradeBtn; click UpgradeBackButton; click PlayButton; wait 2; click Stage1; click Level_1; click PlayButton; wait 45; scene MainMenu");
        Assert.DoesNotContain("SkillTitle", Step(output, "wait 45"));
        string lobby = Step(output, "scene MainMenu");
        Assert.Contains("SkillTitle: Fight style upgraded!\n", lobby);
        Assert.Contains("PrevHealth: 200\nCurrHealth: 208\n", lobby);
    }

    [Fact]
    public void ResumingTheGameRechecksTheEnergyTimer()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(),
            Lobby + "; click PlayButton; wait 2; click Stage1; click Level_1; click PlayButton; wait 2; scene MainMenu; wait 30; pause");
        Assert.Contains("TimerField: 4:30\n", Step(output, "wait 30"));
        // Hardly any clock time passed in the run, so the timer goes back to the clock's count.
        Assert.Matches("TimerField: (5:00|4:[45][0-9])\n", Step(output, "pause"));
    }
}
