/*
 * Exercises the main menu through full runs of PlayerProcess.Run: fight styles, the fighter
 * selector, inventory, buttons switched off by server settings, redemption, intro and unlock
 * comics, pop-ups, the loading screen and the energy timer. DataWithPending prepares a folder by
 * running the lobby once, then writing one encrypted pref in-process, so the next run starts with
 * a pending unlock. Redeem enters a code and collects the two prizes, which gives skill points and
 * gold for the upgrade and inventory checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static PlayerProcess;

/// <summary>The lobby: fight styles, the fighter selector, inventory, gated buttons, redemption, comics, pop-ups, the loading screen.</summary>
public class LobbyTests
{
    const string Lobby = "wait 3; click ComicsSkip";
    /// <summary>
    /// After closing the panel it waits a second, then confirms both prize pop-ups.
    /// </summary>
    const string Redeem = "click RedemptionButton; type RedemptionInput SKILLS; click RedemptionCloseButton; wait 1; click PrizeOk; click PrizeOk";

    /// <summary>A data folder after a first run, with what a won fight leaves pending saved into its prefs.</summary>
    static string DataWithPending(string key, object value)
    {
        string data = NewDataFolder();
        // The first run creates the data folder's prefs. Reset and Load then point the in-process
        // PlayerPrefs at that folder before writing.
        Run(data, Lobby);
        Application.Reset(data);
        PlayerPrefs.Load();
        // The crypto key is set before the write, so the value is encrypted with it.
        ObscuredPrefs.SetNewCryptoKey("YOUR_PREFS_CRYPTO_KEY");
        // An int is written as an int. Any other value is cast to string, so a value of another
        // type throws InvalidCastException.
        if (value is int stage)
        {
            ObscuredPrefs.SetInt(key, stage);
        }
        else
        {
            ObscuredPrefs.SetString(key, (string)value);
        }
        // Save writes the prefs to disk, where the next Run reads them.
        PlayerPrefs.Save();
        return data;
    }

    [Fact]
    public void FightStyleSwitchShowsThatStylesValuesAndIsKeptAcrossRestarts()
    {
        // The first style's weapon gets a star (skipped with gold), so the two styles differ.
        string data = NewDataFolder();
        string output = Run(data, Lobby + "; " + Redeem + "; click UpgradeButton; click UpgradeBtn; click UpgradeBtn; click SkillOk; click UpgradeBackButton; click style2Icon");
        string style2 = Screen(output, "click style2Icon");
        // After the style switch, the style just left is gray and the chosen one is not. Style 2
        // shows its own unupgraded values.
        Assert.Contains("[button] style1Icon (GrayScale)\n", style2);
        Assert.Contains("[button] style2Icon\n", style2);
        Assert.Contains("healthField: 200\ndamageField: 20\nsuperPunchField: 30/0/0\n", style2);

        // The restart opens with style 2 still chosen. Switching back shows style 1's upgraded
        // values of 208, 21 and 32.
        string restart = Run(data, "wait 3; click style1Icon");
        Assert.Contains("[button] style1Icon (GrayScale)\n", Screen(restart, "wait 3"));
        string style1 = Screen(restart, "click style1Icon");
        Assert.Contains("[button] style2Icon (GrayScale)\n", style1);
        Assert.Contains("healthField: 208\ndamageField: 21\nsuperPunchField: 32/0/0\n", style1);
    }

    [Fact]
    public void SelectorListsFightersAndChoosingOneRefreshesTheLobbyAndThePreview()
    {
        string output = Run(DataWithPending(Config.CHARACTER_ID_OPENED, "TONY_JAA"),
            "wait 3; click CharUnlockOk; click CharactersButton; click ZHANG_CI; click TONY_JAA; " +
            "click PlayButton; wait 2; click Stage1; click Level_1; click CharactersButton; click WU_JING");
        // The third argument picks the first of the two CharactersButton clicks, the one made in
        // the lobby.
        string selector = Screen(output, "click CharactersButton", 1);
        Assert.Contains("CharsTitle: Characters\n[button] WU_JING\nCharName: Wu Jing\n[button] TONY_JAA\nCharName: Tony Jaa\n", selector);
        Assert.Contains("[button] ZHANG_CI (GrayScale)\nCharName: Zhang Ci\nCharStatus: Complete stage 2 to unlock this character\n", selector);
        Assert.Contains("CharStatus: Complete stage 3 to unlock this character\n", selector);

        // A locked fighter plays the Canceled sound, keeps the selector open and leaves Wu Jing
        // chosen.
        string locked = Screen(output, "click ZHANG_CI");
        Assert.Contains("[sound] Canceled", locked);
        Assert.Contains("CharsTitle", locked);
        Assert.Contains("characterName: Wu Jing\n", locked);

        string chosen = Screen(output, "click TONY_JAA");
        Assert.DoesNotContain("CharsTitle", chosen);
        Assert.Contains("characterName: Tony Jaa\nhealthField: 240\ndamageField: 24\nsuperPunchField: 36/0/0\n", chosen);

        // Choosing from the battle preview closes the selector and refreshes the preview's name
        // and health.
        string preview = Screen(output, "click WU_JING");
        Assert.Contains("=== BattlePreview ===", preview);
        Assert.DoesNotContain("CharsTitle", preview);
        Assert.Contains("Player1NameText: Wu Jing\n", preview);
        Assert.Contains("Player1HealthText: 200\n", preview);
    }

    [Fact]
    public void InventoryShowsSkillPointsAndGoldAndCloses()
    {
        string output = Run(NewDataFolder(), Lobby + "; " + Redeem + "; click InventoryButton; click InventoryClose");
        // These are the counts left by the redemption prizes.
        Assert.Contains("InventoryTitle: Inventory\nSP1Count: 10\nSP2Count: 5\nSP3Count: 0\nSP4Count: 0\nGoldCount: 50\n",
            Screen(output, "click InventoryButton"));
        Assert.DoesNotContain("InventoryTitle", Screen(output, "click InventoryClose"));
    }

    [Fact]
    public void GatedButtonsShowTheClosedContentPopUpWhenTheirFlagIsOff()
    {
        string data = NewDataFolder();
        // With these settings off, the redemption button is never shown, and the upgrade and
        // settings buttons show the closed-content pop-up instead of opening.
        string server = ServerData(data, d =>
        {
            d["settings"]["UpgradeMenu"] = false;
            d["settings"]["SettingsMenu"] = false;
            d["settings"]["RedemptionAndroid"] = false;
        });

        string output = Run(data, Lobby + "; click UpgradeButton; wait 3; click SettingsButton; click ClosedContentOk", serverData: server);
        Assert.DoesNotContain("[button] RedemptionButton", Screen(output, "click ComicsSkip"));
        string upgrade = Screen(output, "click UpgradeButton");
        Assert.Contains("Title: Oops!\nMessage: This feature is temporarily disabled.\n", upgrade);
        Assert.DoesNotContain("UPGRADES", upgrade);
        // The second "wait 3" comes after the upgrade click, and by then the pop-up is gone.
        Assert.DoesNotContain("Oops!", Screen(output, "wait 3", 2));
        string settings = Screen(output, "click SettingsButton");
        Assert.Contains("=== MainMenu ===", settings);
        Assert.Contains("Title: Oops!\n", settings);
        Assert.DoesNotContain("Oops!", Screen(output, "click ClosedContentOk"));
    }

    [Fact]
    public void SettingsButtonOpensSettingsAndTheBackKeyReturnsToTheLobby()
    {
        string output = Run(NewDataFolder(), Lobby + "; click SettingsButton; key Escape");
        Assert.Contains("=== Settings ===", Screen(output, "click SettingsButton"));
        Assert.Contains("=== MainMenu ===", Screen(output, "key Escape"));
    }

    [Fact]
    public void BackKeyInTheLobbyAsksToQuit()
    {
        // Index 0 of Screens is the start, so 3 is the first Escape, which asks to quit. The
        // second Escape closes the pop-up, the third asks again, CloseButton closes it, and after
        // the fourth Escape the OkButton quits.
        string[] steps = Screens(Run(NewDataFolder(), Lobby + "; key Escape; key Escape; key Escape; click CloseButton; key Escape; click OkButton"));
        string quit = "TitleText: Quit\nMessageText: Do you want to quit the game?\n[button] OkButton";
        Assert.Contains(quit, steps[3]);
        Assert.DoesNotContain("TitleText", steps[4]);
        Assert.Contains(quit, steps[5]);
        Assert.DoesNotContain("TitleText", steps[6]);
        Assert.Contains("[app] quit", steps[8]);
    }

    [Fact]
    public void RedemptionPanelOpensTranslatedAndTheSamePanelReopens()
    {
        string output = Run(NewDataFolder(),
            Lobby + "; click RedemptionButton; type RedemptionInput NOPE; click RedemptionCloseButton; wait 4; click RedemptionButton");
        // Index 1 is the first opening of the panel, and index 2 is the reopening after 4 s, which
        // still holds NOPE.
        Assert.Contains("RedemptionTitle: Enter your code\n[input] RedemptionInput: \n", Screen(output, "click RedemptionButton", 1));
        Assert.DoesNotContain("RedemptionTitle", Screen(output, "click RedemptionCloseButton"));
        // A new panel would have an empty input.
        Assert.Contains("RedemptionTitle: Enter your code\n[input] RedemptionInput: NOPE\n", Screen(output, "click RedemptionButton", 2));
    }

    [Fact]
    public void PlayGoesThroughTheLoadingSceneWithHintsInTheChosenLanguageToTheMap()
    {
        // Seed 2 fixes the random hint choice. The hints must come from the chi2 attribute of
        // Hints.xml, and the refresh must show a different one.
        string output = Run(NewDataFolder(),
            Lobby + "; click SettingsButton; click Lang_chi2; key Escape; click PlayButton; wait 0.1; click RefreshHint; wait 0.934; wait 1", seed: 2);
        Assert.Contains("=== Loading ===\n", Screen(output, "click PlayButton"));
        var hints = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Hints.xml")).Root.Elements()
            .Select(h => (string)h.Attribute("chi2")).ToList();
        string first = Regex.Match(Screen(output, "wait 0.1"), "hintText: (.*)\n").Groups[1].Value;
        string refreshed = Regex.Match(Screen(output, "click RefreshHint"), "hintText: (.*)\n").Groups[1].Value;
        Assert.Contains(first, hints);
        Assert.Contains(refreshed, hints);
        Assert.NotEqual(first, refreshed);
        // Partway through loading, the progress reads 1–99%. One second later the global map is
        // shown.
        Assert.Matches("TextProgress: [1-9][0-9]?%\n", Screen(output, "wait 0.934"));
        Assert.Contains("=== GlobalMap ===", Screen(output, "wait 1"));
    }

    [Fact]
    public void IntroComicsShowOnTheFirstVisitOnly()
    {
        string data = NewDataFolder();
        // The comics have 4 pages, and the fourth Next closes them. The visit is saved, so the
        // next run shows no comics.
        string output = Run(data, "wait 3; click ComicsNext; click ComicsNext; click ComicsNext; click ComicsNext");
        Assert.Contains("ComicsPageNumber: 1/4\n", Screen(output, "wait 3"));
        Assert.Contains("ComicsPageNumber: 4/4\n", Screen(output, "click ComicsNext", 3));
        Assert.DoesNotContain("ComicsPageNumber", Screen(output, "click ComicsNext", 4));
        Assert.DoesNotContain("ComicsPageNumber", Run(data, "wait 3"));
    }

    [Fact]
    public void PendingNewFighterPopUpShowsUntilClosed()
    {
        string data = DataWithPending(Config.CHARACTER_ID_OPENED, "TONY_JAA");
        // Left unclosed in the first run, the unlock pop-up shows again in the second. Closed
        // there, it no longer appears in the third.
        Assert.Contains("UnlockMessage: New character unlocked!\nCharacterName: Tony Jaa\n", Screen(Run(data, "wait 3"), "wait 3"));

        string second = Run(data, "wait 3; click CharUnlockOk");
        Assert.Contains("CharacterName: Tony Jaa\n", Screen(second, "wait 3"));
        Assert.DoesNotContain("UnlockMessage", Screen(second, "click CharUnlockOk"));

        Assert.DoesNotContain("UnlockMessage", Run(data, "wait 3"));
    }

    [Fact]
    public void PendingStageOpenedComicPageShowsOnce()
    {
        // A pending opened stage shows a one-page comic, and only once.
        string data = DataWithPending(Config.STAGE_ID_OPENED, 1);
        string output = Run(data, "wait 3; click ComicsNext");
        Assert.Contains("ComicsPageNumber: 1/1\n", Screen(output, "wait 3"));
        Assert.DoesNotContain("ComicsPageNumber", Screen(output, "click ComicsNext"));
        Assert.DoesNotContain("ComicsPageNumber", Run(data, "wait 3"));
    }

    [Fact]
    public void ResumingTheGameRechecksTheEnergyTimer()
    {
        string output = Run(NewDataFolder(),
            Lobby + "; click PlayButton; wait 2; click Stage1; click Level_1; click PlayButton; wait 2; scene MainMenu; wait 30; pause");
        // 30 s in the menu count the energy timer down to 04:30. Pausing resyncs it to the clock,
        // which reads 05:00 or between 04:40 and 04:59.
        Assert.Contains("TimerField: 04:30\n", Screen(output, "wait 30"));
        // Hardly any clock time passed in the run, so the timer goes back to the clock's count.
        Assert.Matches("TimerField: (05:00|04:[45][0-9])\n", Screen(output, "pause"));
    }
}
