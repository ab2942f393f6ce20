/*
 * Plays fights end to end through PlayerProcess.Run, with scripts built from Lobby, Level(n) and
 * repeated button clicks, and reads values off the captured screens with Screen, Screens and
 * Number. P1Button1 punches, P1Button2 blocks, P1Button3 super-punches and P1Button4 kicks: four,
 * one and two clicks show up as the kick, punch, super-punch counts 2, 4, 1. Levels 2 to 4 are
 * locked until earlier ones are won, so a folder with those wins is built once, lazily, and copied
 * for each test that needs it. The rule checks instead pass a server data folder whose level_1_1
 * carries a higher version, so the start's sync replaces the level.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static PlayerProcess;

/// <summary>The fight: plain, timed, survival, best-of and restricted levels, won and lost, and what a win saves.</summary>
public class FightTests
{
    /// <summary>
    /// Waits out the start and skips the intro comics, ending on the lobby.
    /// </summary>
    private const string Lobby = "wait 3; click ComicsSkip; ";

    /// <summary>
    /// Goes from the lobby to level n of stage 1 and waits 3 s so the fight has begun.
    /// </summary>
    private static string Level(int n) => $"click PlayButton; wait 3; click Stage1; click Level_{n}; click PlayButton; wait 3; ";

    private static string Times(int n, string commands) => string.Concat(Enumerable.Repeat(commands, n));

    /// <summary>
    /// Each punch is a separate click with no wait between clicks.
    /// </summary>
    private static string Punches(int n) => Times(n, "click P1Button1; ");

    // A block lasts half a second: pressed again and again it keeps every CPU hit off.
    private static string Blocking(int seconds) => Times(seconds * 5 / 2 + 1, "click P1Button2; wait 0.4; ");

    /// <summary>
    /// Takes the first "field: digits" match. If the field is missing, the empty group makes
    /// int.Parse throw. Negative values never match.
    /// </summary>
    private static int Number(string screen, string field) => int.Parse(Regex.Match(screen, field + @": (\d+)").Groups[1].Value);

    // Levels 2 to 4 of stage 1 open by winning levels 1 to 3 in order (once, in a data folder each test copies); the
    // rule tests get their level_1_1 from the game server's sync.
    private static readonly Lazy<string> levelsOneToThreeWon = new Lazy<string>(() =>
    {
        // Built once per run by Lazy. Each win is a separate Run on the same folder, so unlocks
        // add up from level to level.
        string data = NewDataFolder();
        foreach (string win in new[] {
            Level(1) + Punches(8),
            Level(2) + Punches(9),
            Level(3) + Punches(8) + "wait 4; " + Punches(9) })
        {
            Assert.Contains("victoryText: Victory!", Screen(Run(data, Lobby + win + "wait 1"), "wait 1"));
        }
        return data;
    });

    private static string WithLevelsOneToThreeWon()
    {
        string data = NewDataFolder();
        // Only top-level files are copied. Each test gets its own copy, so a test's saves never
        // reach the shared folder.
        foreach (string file in Directory.GetFiles(levelsOneToThreeWon.Value))
        {
            File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        }
        return data;
    }

    /// <summary>The game server's data with another level_1_1, newer than the game's own, so the start's sync takes it.</summary>
    private static string ServerDataWithFirstLevel(string data, string level) => ServerData(data, d => d["levels"]["level_1_1"] = JObject.Parse(
        "{'restrictions':[],'levelTime':0,'winsNeeded':1,'lifePercent':100,'starsRewards':[4000,9000,14000],'levelModelId':'stage01','version':99," + level + "}"));

    [Fact]
    public void PlainLevelIsWonWithPunchesSuperPunchAndKicksAndSavesProgressAndStars()
    {
        string data = NewDataFolder();
        // Four punches, one super punch, a 1.1-second wait, two kicks and a last second for the
        // result screen.
        string output = Run(data, Lobby + Level(1) + Punches(4) + "click P1Button3; wait 1.1; click P1Button4; click P1Button4; wait 1");

        string start = Screen(output, "wait 3");
        Assert.Contains("=== BattleScene ===", start);
        Assert.Contains("Player1Name: Wu Jing", start);
        Assert.Contains("Player2Name: Thug", start);
        Assert.Contains("Player2Life: 150", start);
        // The super-punch button starts disabled and is enabled once a punch has landed. After it
        // is used it is disabled again.
        Assert.Contains("[button] P1Button3 (disabled)", start);
        string punched = Screen(output, "click P1Button1");
        Assert.Contains("Player2Life: 70", punched);
        Assert.Contains("[button] P1Button3\n", punched);
        Assert.Contains("[button] P1Button3 (disabled)", Screen(output, "click P1Button3"));
        Assert.Contains("Player2Life: 40", Screen(output, "wait 1.1"));

        string end = Screen(output, "wait 1");
        Assert.Contains("victoryText: Victory!", end);
        // The logged result must record a win with 3 stars, and its score must equal the one shown
        // on the victory screen.
        Match result = Regex.Match(output, @"Battle Result \{.*userWinner=True, .*score=(\d+), stars=(\d), kick,punch,superPunch=2,4,1, ");
        Assert.True(result.Success, output);
        Assert.Equal("3", result.Groups[2].Value);
        int score = Number(end, "scoreValueText");
        Assert.Equal(score, int.Parse(result.Groups[1].Value));

        // A second run on the same folder prints the saved record with that score. Level_3 stays
        // locked, so clicking it leaves the map open.
        string again = Run(data, "wait 3; click PlayButton; wait 3; click Stage1; click Level_3; click BackButton");
        Assert.Contains($"0x01: {score}, 0x02: 1}}", again);
        // Index 0 of Screens is the start, before any command, so index n is the screen after the
        // nth command: 4 is after "click Stage1", 5 after the locked Level_3, 6 after BackButton.
        string[] restart = Screens(again);
        Assert.Contains("characterName: Wu Jing\nlocationName: Stage 1\nlocationNum: 1/25\n", restart[4]);
        Assert.Contains("[button] Level_1\nlevelName: Thug\nlevelNum: 1\nStarText: ★\nStarText: ★\nStarText: ★\n[button] Level_2\nlevelName: Bouncer\nlevelNum: 2\n[button] Level_3 (GrayScale)\nlevelName: Thug\nlevelNum: 3\nLockText: Locked\n", restart[4]);
        Assert.Contains("[button] Level_25 (GrayScale)", restart[4]);
        Assert.Contains("locationNum: 1/25", restart[5]);
        Assert.DoesNotContain("locationNum", restart[6]);
    }

    [Fact]
    public void ALevelPlayedAfterAnotherIsScoredAgainstItsOwnTime()
    {
        // Level 1 has no time limit (scored against 99 s); level 2 has 60 s.
        string output = Run(NewDataFolder(), Lobby + Level(1) + Punches(8) + "wait 1; scene MainMenu; wait 3; " + Level(2) + Punches(9) + "wait 1");

        // 182 of 200 life gives 9100 and 2 of 60 seconds played 9666 (against 99 s it would be 9797).
        Assert.Contains("Player1Life: 182\n", Screens(output).Last(screen => screen.Contains("Player1Life")));
        // The second "wait 1" ends level 2: 9100 for life plus 9666 for time gives 18766.
        Assert.Contains("victoryText: Victory!\nStar1Mark: ★\nStar2Mark: ★\nStar3Mark: ★\nscoreValueText: 18766\n", Screen(output, "wait 1", 2));
    }

    [Fact]
    public void PlainLevelIsLostWhenTheCpuKnocksThePlayerOut()
    {
        // With no input for 60 s, the CPU wins. The stars must match the score against the
        // 4000/9000/14000 thresholds: 9500, for example, gives 2.
        string output = Run(NewDataFolder(), Lobby + Level(1) + "wait 60");

        Assert.Contains("loseText: Defeat", Screen(output, "wait 60"));
        Match result = Regex.Match(output, @"Battle Result \{.*level=level_1_1, userWinner=False, winnerLife=\d+, score=(\d+), stars=(\d), ");
        Assert.True(result.Success, output);
        int score = int.Parse(result.Groups[1].Value);
        Assert.Equal(new[] { 4000, 9000, 14000 }.Count(stars => score >= stars), int.Parse(result.Groups[2].Value));
    }

    [Fact]
    public void TimedLevelRunsOutOfTimeAndIsLost()
    {
        // Blocking(61) is 61 × 5 / 2 + 1 = 153 presses with 0.4-second waits, 61.2 s in all. That
        // outlasts the 60-second timer while keeping the player alive.
        string output = Run(WithLevelsOneToThreeWon(), "wait 3; " + Level(2) + Blocking(61) + "wait 2");

        Assert.InRange(Number(Screen(output, "wait 3"), "Timer"), 55, 60);
        // The first screen showing the time-out has the timer at 0 and the player still alive. The
        // level is then lost anyway.
        string timeOut = Screens(output).First(s => s.Contains("TimeOutText: Time out!"));
        Assert.Contains("Timer: 0", timeOut);
        Assert.True(Number(timeOut, "Player1Life") > 0);
        Assert.Contains("loseText: Defeat", Screen(output, "wait 2"));
    }

    [Fact]
    public void SurvivalLevelBringsTheNextOpponentAfterTheFade()
    {
        // The 0.5-second wait shows the first opponent knocked out. After the further 3.5 s of
        // fade, the Bouncer comes in with full life.
        string output = Run(WithLevelsOneToThreeWon(), "wait 3; " + Level(3) + Punches(8) + "wait 0.5; wait 3.5; " + Punches(9) + "wait 1");

        string knockedOut = Screen(output, "wait 0.5");
        Assert.Contains("Player2Name: Thug", knockedOut);
        Assert.Contains("Player2Life: 0", knockedOut);
        string next = Screen(output, "wait 3.5");
        Assert.Contains("Player2Name: Bouncer", next);
        Assert.Contains("Player2Life: 170", next);
        Assert.Contains("victoryText: Victory!", Screen(output, "wait 1"));
    }

    [Fact]
    public void BestOfLevelPlaysAnotherRoundUntilTwoWins()
    {
        // Winning the first round does not end the level. After 2.5 s a second round begins, and
        // winning it gives victory.
        string output = Run(WithLevelsOneToThreeWon(), "wait 3; " + Level(4) + Punches(9) + "wait 0.5; wait 2.5; " + Punches(9) + "wait 1");

        string firstRound = Screen(output, "wait 0.5");
        Assert.Contains("Player2Life: 0", firstRound);
        Assert.DoesNotContain("victoryText", firstRound);
        string secondRound = Screen(output, "wait 2.5");
        Assert.Contains("Player2Name: Bouncer", secondRound);
        Assert.Contains("Player2Life: 170", secondRound);
        Assert.Contains("--- OnRoundBegins ---", secondRound);
        Assert.Contains("victoryText: Victory!", Screen(output, "wait 1"));
    }

    [Fact]
    public void LevelRestrictionsTurnOffKickBlockAndSuperPunchAndLimitTheLife()
    {
        string data = NewDataFolder();
        // Restrictions turn off legs, block and super hit, and lifePercent 50 keeps the player's
        // life between 1 and 100.
        string server = ServerDataWithFirstLevel(data, "'charactersIds':['BRAWLER'],'restrictions':['NO_LEGS','NO_BLOCK','NO_SUPER_HIT'],'lifePercent':50");
        string output = Run(data, Lobby + Level(1) + Punches(5) + "click P1Button4; click P1Button2", serverData: server);

        string start = Screen(output, "wait 3");
        Assert.Contains("Player2Life: 234", start);
        Assert.InRange(Number(start, "Player1Life"), 1, 100);
        Assert.Contains("[button] P1Button1\n", start);
        Assert.Contains("[button] P1Button2 (disabled)", start);
        Assert.Contains("[button] P1Button4 (disabled)", start);
        string punched = Screen(output, "click P1Button1");
        Assert.Contains("Player2Life: 134", punched);
        Assert.Contains("[button] P1Button3 (disabled)", punched);
        // Disabled buttons cannot be clicked, so the run reports nothing to click rather than
        // acting.
        Assert.Contains("(nothing to click: P1Button4)", Screen(output, "click P1Button4"));
        Assert.Contains("(nothing to click: P1Button2)", Screen(output, "click P1Button2"));
    }

    [Fact]
    public void TimeOutInATimedBestOfLevelGivesTheOpponentTheRound()
    {
        string data = NewDataFolder();
        string server = ServerDataWithFirstLevel(data, "'charactersIds':['THUG'],'levelTime':5,'winsNeeded':2");
        // Blocking(6) is 16 presses over 6.4 s, longer than the 5-second level time, so each round
        // ends by time-out.
        string output = Run(data, Lobby + Level(1) + Blocking(6) + "wait 2.5; " + Blocking(6) + "wait 1", serverData: server);

        string secondRound = Screen(output, "wait 2.5");
        // Only the output before the 2.5-second wait is searched, which places the time-out in the
        // first round. The second round starts without a defeat, and its time-out ends the level
        // lost.
        Assert.Contains("TimeOutText: Time out!", output.Substring(0, output.IndexOf("> wait 2.5", StringComparison.Ordinal)));
        Assert.DoesNotContain("loseText", secondRound);
        Assert.InRange(Number(secondRound, "Timer"), 1, 5);
        Assert.Contains("loseText: Defeat", Screen(output, "wait 1"));
    }
}
