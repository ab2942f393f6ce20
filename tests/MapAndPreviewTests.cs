/*
 * Drives the Player through the world map, a stage's level list and the battle preview, reading
 * Screens(output)[i] as what showed after the i-th script command. Each test starts from an empty
 * data folder, so Stage1 is the only open stage unless the debug panel opens more. Server settings
 * are changed by handing Run a modified copy of the server data file.
 */
using Xunit;
using static PlayerProcess;

/// <summary>The world map, the level selector and the battle preview, run through the Player.</summary>
public class MapAndPreviewTests
{
    /// <summary>
    /// Four commands, so in every script built on it the map is steps[4] and the first command
    /// after it shows at steps[5].
    /// </summary>
    const string ToMap = "wait 3; click ComicsSkip; click PlayButton; wait 3";

    [Fact]
    public void MapShowsTheStagesOpensOnlyAnOpenOneAndGoesBackToTheLobby()
    {
        // Steps 5 to 8: the locked Stage2 opens nothing, Stage1 opens its level list, the first
        // BackButton closes that list and the second returns to the lobby.
        string[] steps = Screens(Run(NewDataFolder(), ToMap + "; click Stage2; click Stage1; click BackButton; click BackButton"));
        Assert.Contains("=== GlobalMap ===", steps[4]);
        Assert.Contains("[button] Stage1\nlocationName: Stage 1\nstarsText: 0 / 25\nlocationIndex: 1\n", steps[4]);
        // A locked stage is greyed and carries a LockText line, which the open Stage1 lacks.
        Assert.Contains("[button] Stage2 (GrayScale)\nLockText: Locked\nlocationName: Stage 2\nstarsText: 0 / 25\nlocationIndex: 2\n", steps[4]);
        Assert.Contains("[button] Stage3 (GrayScale)\nLockText: Locked\n", steps[4]);
        Assert.DoesNotContain("locationNum", steps[5]);
        Assert.Contains("locationName: Stage 1\nlocationNum: 0/25\n", steps[6]);
        Assert.DoesNotContain("locationNum", steps[7]);
        Assert.Contains("=== MainMenu ===", steps[8]);

        string data = NewDataFolder();
        // With Stage1 switched off in the server data, clicking it shows a pop-up instead of the
        // level list; Screen takes the screen after the last click Stage1.
        string closed = Screen(Run(data, ToMap + "; click Stage1", serverData: ServerData(data, d => d["settings"]["Stage1"] = false)), "click Stage1");
        Assert.Contains("Title: Oops!\nMessage: This feature is temporarily disabled.\n", closed);
        Assert.DoesNotContain("locationNum", closed);
    }

    [Fact]
    public void PreviewOfAPlainLevelComparesTheFightersAndStartsTheBattle()
    {
        // steps[6] is the preview of Level_1 and steps[7] follows the style change. Steps 8 to 11
        // visit characters and upgrades and come back. Step 12 is the level list, 13 the preview
        // again, 14 loading and 15 the battle.
        string[] steps = Screens(Run(NewDataFolder(), ToMap + "; click Stage1; click Level_1; click player1Style2Icon; click CharactersButton; click CharsBackButton; click UpgradeButton; click UpgradeBackButton; click BackButton; click Level_1; click PlayButton; wait 3"));
        string preview = steps[6];
        Assert.Contains("=== BattlePreview ===", preview);
        Assert.Contains("Player1NameText: Wu Jing\nPlayer2NameText: Thug\nLevelName: Level 1\n", preview);
        // Each bar is its side's value over the larger of the two: health 150/200 gives 0.75,
        // damage 8/20 gives 0.40, and the larger side shows 1.00.
        Assert.Contains("[slider] Player1HealthBar: 1.00\n[slider] Player2HealthBar: 0.75\n[slider] Player1DamageBar: 1.00\n[slider] Player2DamageBar: 0.40\n", preview);
        Assert.Contains("Player1HealthText: 200\nPlayer2HealthText: 150\nPlayer1DamageText: 20\nPlayer2DamageText: 8\nPlayer1SuperPunchText: 30/0/0\nPlayer2SuperPunchText: N/A\n", preview);
        Assert.DoesNotContain("warning", preview);
        Assert.DoesNotContain("StarText", preview);
        Assert.Contains("[button] player1Style1Icon\n", preview);
        Assert.Contains("[button] player1Style1Icon (GrayScale)\n", steps[7]);
        Assert.Contains("[button] player1Style2Icon\n", steps[7]);
        Assert.Contains("CharsTitle: Characters", steps[8]);
        Assert.Contains("UPGRADES: Upgrades", steps[10]);
        Assert.Contains("=== GlobalMap ===", steps[12]);
        Assert.Contains("locationName: Stage 1\nlocationNum: 0/25\n", steps[12]);
        Assert.Contains("=== Loading ===", steps[14]);
        Assert.DoesNotContain("EnergyField", steps[14]);
        Assert.Contains("=== BattleScene ===\nPlayer1Name: Wu Jing\nPlayer2Name: Thug\n", steps[15]);
    }

    [Fact]
    public void PreviewWarnsOfATimedSurvivalLevelWithRestrictionsAndOfAStrongerOpponent()
    {
        // The debug panel opens Stage3 first; steps[11] is the preview of Level_14 and steps[13],
        // after going back, that of Level_16.
        string[] steps = Screens(Run(NewDataFolder(), "wait 3; click ComicsSkip; click SettingsButton; click MagicButton; click OpenStage3; click CloseMagicPanel; click BackButton; click PlayButton; wait 3; click Stage3; click Level_14; click BackButton; click Level_16"));
        string survival = steps[11];
        Assert.Contains("warningCaption: Warning\nwarningText1: Defeat 3 opponents in a row\nwarningText2: Win within 90 seconds\n", survival);
        Assert.DoesNotContain("Not allowed", survival);
        Assert.Contains("Player2NameText: Shaolin Monk\nLevelName: Level 14\n", survival);

        string restricted = steps[13];
        Assert.Contains("warningText1: The opponent has extra health\nwarningText2: Not allowed: Arms/Block\n", restricted);
        // The same bar rule with the player behind: 200 over the opponent's 540 is about 0.37.
        Assert.Contains("[slider] Player1HealthBar: 0.37\n[slider] Player2HealthBar: 1.00\n", restricted);
        Assert.Contains("Player2HealthText: 540\n", restricted);
        Assert.Contains("Player2SuperPunchText: 39/65/104\n", restricted);
    }
}
