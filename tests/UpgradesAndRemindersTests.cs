/*
 * Drives upgrades through scripted runs that redeem a code for skill points and then start, skip
 * and finish weapon and superstrike upgrades, reading each step from the screen printed after the
 * named command. Later runs on the same data folder check that running upgrades and their
 * reminders survive a restart. ServerData swaps in server config such as a one-second upgrade or a
 * code with more points. Reminders are checked through the logged calls that set and cancel them,
 * whose delays shrink by the time already spent. One test calls the reminder manager in-process,
 * and the last theory checks the skip price directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static PlayerProcess;

/// <summary>Upgrades on timers (the upgrade window, starting, skipping, finishing, restarts) and push reminders.</summary>
public class UpgradesAndRemindersTests
{
    // The code SKILLS gives 10 SP1: enough for the first weapon star (5) and the first Basic level (5).
    const string Window = "wait 3; click ComicsSkip; click RedemptionButton; type RedemptionInput SKILLS; click RedemptionCloseButton; wait 1; " +
        "click PrizeOk; click PrizeOk; click UpgradeButton; ";

    [Fact]
    public void WindowShowsTheWeaponAndThreeTiersSwitchesStyleAndCloses()
    {
        // Style2Button switches the weapon to its second style, whose next star gives 212 health
        // instead of 208.
        string output = Run(NewDataFolder(), Window + "click Style2Button; click UpgradeBackButton");
        string window = Screen(output, "click UpgradeButton");
        // Level 1 of the weapon: the next star raises damage from 20 to 21 and health from 200 to
        // 208, takes 37 s and costs 5 of the 10 SP1 owned.
        Assert.Contains("LevelText: Level 1\nDamage_1: 20\nDamage_2: 21\nHealth_1: 200\nHealth_2: 208\nTimerText: 00:00:37\nSpValue: 5\nSP-Field-Text: You have 10\n", window);
        Assert.Contains("SuperPunchType: Basic\nDamage_1: 30\nDamage_2: 38\nTimerText: 00:00:40\nSpValue: 5\nSP-Field-Text: You have 10\n[button]", window);
        // Medium and Strong show LockText, while Basic ends on a button instead.
        Assert.Contains("SuperPunchType: Medium\nDamage_1: 50\nDamage_2: 62\nTimerText: 00:01:00\nSpValue: 20\nSP-Field-Text: You have 5\nLockText: Locked\n", window);
        Assert.Contains("SuperPunchType: Strong\nDamage_1: 80\nDamage_2: 100\nTimerText: 00:01:20\nSpValue: 30\nSP-Field-Text: You have 0\nLockText: Locked\n", window);
        Assert.Contains("CurrentSpPoints: 10\n[button] UpgradeBtn\nUpgradeBtnSpAmount: 5\nUpgradeBtnSpType: SP1\n", window);
        Assert.Contains("Health_2: 212\n", Screen(output, "click Style2Button"));
        Assert.DoesNotContain("UpgradeBtn", Screen(output, "click UpgradeBackButton"));
    }

    [Fact]
    public void UpgradeStartsForSpRunsDownAndFinishesWithThePopUpAndBetterStats()
    {
        string output = Run(NewDataFolder(), Window +
            "click UpgradeBtn; click SuperPunch2Block/Icon; click UpgradeBtn; wait 30; wait 8; click SkillOk");
        // Index 1 reads the first of the two UpgradeBtn clicks, the one that starts the weapon;
        // the plain call further down reads the second click, on Medium.
        string started = Screen(output, "click UpgradeBtn", 1);
        // Starting spends 5 SP1 (10 − 5 = 5 shown), and the 37 s countdown offers a skip for 1
        // gold, in line with the per-minute price tested at the end.
        Assert.Contains("TimerText: 00:00:37\nSkipPriceValue: Skip for 1\nSP-Field-Text: You have 5\n", started);
        Assert.Contains("[android] com.belneto.fenledex2.LocalNotify.SetNotification(111100, 46000, \"FENLEDEX2\", \"Wu Jing: the Wushu upgrade is complete!\"", started);
        // Medium needs 20 SP2 and the player has 5: the button is grey and a click starts nothing.
        Assert.Contains("[button] UpgradeBtn (GrayScale)\nUpgradeBtnSpAmount: 20\nUpgradeBtnSpType: SP2\n", Screen(output, "click SuperPunch2Block/Icon"));
        Assert.DoesNotContain("SetNotification", Screen(output, "click UpgradeBtn"));
        // 37 − 30 = 7 seconds are left and there is no pop-up yet; 8 seconds more pass the finish.
        Assert.Contains("TimerText: 00:00:07\n", Screen(output, "wait 30"));
        Assert.DoesNotContain("SkillTitle", Screen(output, "wait 30"));
        string finished = Screen(output, "wait 8");
        Assert.Contains("healthField: 208\ndamageField: 21\n", finished);
        // The window moves on to the next star: damage 21 to 22, health 208 to 216, 44 s and 15
        // SP.
        Assert.Contains("LevelText: Level 1\nDamage_1: 21\nDamage_2: 22\nHealth_1: 208\nHealth_2: 216\nTimerText: 00:00:44\nSpValue: 15\n", finished);
        Assert.Contains("SkillTitle: Fight style upgraded!\nSkillLevel: Level 1\nSkillCharacter: Wu Jing: Fight style 1\nPrevHealth: 200\nCurrHealth: 208\nPrevDamage: 20\nCurrDamage: 21\n", finished);
        // Finishing cancels the weapon reminder that was set at the start.
        Assert.Contains("CancelNotification(111100)", finished);
        Assert.DoesNotContain("SkillTitle", Screen(output, "click SkillOk"));
    }

    [Fact]
    public void ASecondUpgradeRunsAlongAndIsSkippedForGold()
    {
        string output = Run(NewDataFolder(), Window +
            "click UpgradeBtn; click SuperPunch1Block/Icon; click UpgradeBtn; wait 38; click SkillOk; click UpgradeBtn");
        // Basic is started while the weapon still runs, and index 2 shows it getting its own
        // reminder.
        Assert.Contains("SetNotification(101110, 49000, \"FENLEDEX2\", \"Wu Jing: the Wushu superstrike upgrade is complete!\"", Screen(output, "click UpgradeBtn", 2));
        // The weapon's end cancels its reminder and rebuilds the others, the running tier's among them.
        string weaponDone = Screen(output, "wait 38");
        Assert.Contains("SkillTitle: Fight style upgraded!", weaponDone);
        Assert.Contains("CancelNotification(111100)", weaponDone);
        Assert.Contains("SetNotification(101110, ", weaponDone);
        // 38 s passes the weapon's 37 s but not Basic's 40 s, so Basic's button now offers a skip
        // for 1 gold.
        Assert.Contains("[button] UpgradeBtn\nUpgradeBtnSpAmount: 1\nUpgradeBtnSpType: Skip for\n", weaponDone);
        string skipped = Screen(output, "click UpgradeBtn");
        // The skip takes 1 of the 50 gold, finishes Basic at once with damage 30 to 38 and cancels
        // its reminder.
        Assert.Contains("CurrencyField: 49\n", skipped);
        Assert.Contains("LevelText: Level 2\nSuperPunchType: Basic\nDamage_1: 38\nDamage_2: 45\nTimerText: 00:00:50\n", skipped);
        Assert.Contains("SkillTitle: Superstrike upgraded!\nSkillLevel: Level 2\nSkillCharacter: Wu Jing: Basic\nPrevDamage: 30\nCurrDamage: 38\n", skipped);
        Assert.Contains("CancelNotification(101110)", skipped);
    }

    [Fact]
    public void UpgradeEndingInAFightShowsItsPopUpBackOnTheMap()
    {
        string output = Run(NewDataFolder(), "wait 3; click ComicsSkip; click RedemptionButton; type RedemptionInput SKILLS; " +
            "click RedemptionCloseButton; wait 1; click PlayButton; wait 3; click Stage1; click Level_1; click UpgradeButton; click UpgradeBtn; " +
            "click UpgradeBackButton; click PlayButton; wait 40; scene GlobalMap");
        // The weapon upgrade is started from the map before the level is played, and the 40 s wait
        // passes its 37 s inside the battle.
        Assert.Contains("SkipPriceValue: Skip for 1\n", Screen(output, "click UpgradeBtn"));
        string fight = Screen(output, "wait 40");
        Assert.Contains("=== BattleScene ===", fight);
        Assert.Contains("CancelNotification(111100)", fight);
        // The finish happens in battle, where its reminder is cancelled, but the pop-up must wait
        // until the map scene is loaded.
        Assert.DoesNotContain("SkillTitle", fight);
        Assert.Contains("SkillTitle: Fight style upgraded!\nSkillLevel: Level 1\nSkillCharacter: Wu Jing: Fight style 1\nPrevHealth: 200\nCurrHealth: 208\n", Screen(output, "scene GlobalMap"));
    }

    [Fact]
    public void RunningUpgradeResumesAfterARestartAndAPassedOneFinishesAtStart()
    {
        string data = NewDataFolder();
        // A one-second first star with the same health, damage and cost as in the window test, so
        // that the upgrade ends between runs.
        string server = ServerData(data, d => d["weaponConfigs"] = JObject.Parse(
            "{'WU_JING':{'STYLE_1':{'LEVEL_1':{'STAR_1':{'health':208,'damage':21,'upgradeTime':1,'spType':0,'spNeeded':5}}}}}"));
        Run(data, Window + "click UpgradeBtn; click SuperPunch1Block/Icon; click UpgradeBtn", serverData: server);
        // This real-time sleep is longer than the one-second upgrade, so the finish time has
        // already passed when the second run starts.
        Thread.Sleep(1500);

        string output = Run(data, "wait 3; click UpgradeButton; click SuperPunch1Block/Icon", serverData: server);
        // The first screen of the run is where the upgrade that ended between runs is finished and
        // shown in its pop-up.
        string start = Screens(output)[0];
        Assert.Contains("SkillTitle: Fight style upgraded!\nSkillLevel: Level 1\nSkillCharacter: Wu Jing: Fight style 1\nPrevHealth: 200\nCurrHealth: 208\n", start);
        Assert.Contains("CancelNotification(111100)", start);
        // Basic's reminder is set again with less than the 49000 it got when started, because time
        // passed across the restart; the range allows for that.
        Assert.Matches("SetNotification\\(101110, 4[0-8]000, \"FENLEDEX2\", \"Wu Jing: the Wushu superstrike upgrade is complete!\"", start);
        Assert.Contains("healthField: 208\n", Screen(output, "wait 3"));
        string window = Screen(output, "click SuperPunch1Block/Icon");
        // Basic's countdown resumes below its 40 s and still offers the skip.
        Assert.Matches("SuperPunchType: Basic\nDamage_1: 30\nDamage_2: 38\nTimerText: 00:00:3[0-8]\nSkipPriceValue: Skip for 1\n", window);
        Assert.Contains("UpgradeBtnSpType: Skip for\n", window);
    }

    [Fact]
    public void AReminderRescheduledLaterKeepsItsUpgradesFinishTime()
    {
        Engine.Boot("Init", NewDataFolder(), 1);
        Engine.Step(3);
        // A 60 s reminder is scheduled directly for this upgrade key; the sleep lets real seconds
        // pass before UpdateAllNotifications rebuilds all reminders.
        ManagerPushNotification.UpgradeNotification("WU_JING|Weapon|STYLE_1|LEVEL_1|STAGE_0|STAR_2", 60, BlockIconType.Weapon);
        Thread.Sleep(2000);
        Engine.Screen();
        ManagerPushNotification.Instance.UpdateAllNotifications();
        // 70 s from the start, less the two seconds gone (not 69000 again).
        Assert.Matches("SetNotification\\(111102, 6[0-7]000, ", Engine.Screen());
    }

    [Fact]
    public void RemindersAreRescheduledEachStartAndInTheNewLanguageAndTheTokenReachesTheServer()
    {
        string data = NewDataFolder();
        string output = Run(data, Window + "click UpgradeBtn; click UpgradeBackButton; click SettingsButton; wait 2; click Lang_chi1");
        // The first screen holds the start-up rescheduling: both general reminders are cancelled
        // and set again.
        string start = Screens(output)[0];
        Assert.Contains("[android] com.belneto.fenledex2.LocalNotify.CancelNotification(1)\n[android] com.belneto.fenledex2.LocalNotify.CancelNotification(2)\n", start);
        Assert.Contains("SetNotification(1, 86399000, \"FENLEDEX2\", \"Your fighter is waiting. Come back and train!\"", start);
        Assert.Contains("SetNotification(2, 28799000, \"FENLEDEX2\", \"Your energy is full. Time to fight!\"", start);
        // Switching the language cancels the reminders and sets them again with text in the new
        // language.
        string chinese = Screen(output, "click Lang_chi1");
        Assert.Contains("CancelNotification(1)", chinese);
        Assert.Contains("SetNotification(1, 86399000, \"FENLEDEX2\", \"你的鬥士在等你，快回來訓練吧！\"", chinese);
        // The reminder keeps the upgrade's finish time: the seconds since the start are taken off.
        Assert.Matches("SetNotification\\(111100, 4[0-6]000, \"FENLEDEX2\", \"吳京：武術升級完成！\"", chinese);

        // The first device entry in the server state that the run left in the data folder must
        // show the platform and a push token.
        JObject device = (JObject)((JProperty)JObject.Parse(File.ReadAllText(Path.Combine(data, "server-state.json")))["devices"].First).Value;
        Assert.Equal("Android", (string)device["platform"]);
        Assert.StartsWith("push-", (string)device["pushToken"]);
    }

    [Fact]
    public void WindowReopenedWhileATierRunsCountsTheTiersSkillPoints()
    {
        string data = NewDataFolder();
        // The MANYSP code is added to the server's codes and gives 40 SP1 and 45 SP2.
        string server = ServerData(data, d => d["codes"]["MANYSP"] = JObject.Parse("{'rewards':{'1':40,'2':45}}"));
        string output = Run(data, "wait 3; click ComicsSkip; click RedemptionButton; type RedemptionInput MANYSP; click RedemptionCloseButton; wait 1; " +
            "click PrizeOk; click PrizeOk; click UpgradeButton; click SuperPunch2Block/Icon; click UpgradeBtn; click UpgradeBackButton; click UpgradeButton", serverData: server);
        // Medium takes 20 of the 45 SP2; the 40 SP1 are Basic's.
        string window = Screen(output, "click UpgradeButton", 2);
        // Index 2 is the reopened window: Basic still counts all 40 SP1, while the running Medium
        // leaves 45 − 20 = 25.
        Assert.Contains("SuperPunchType: Basic\nDamage_1: 30\nDamage_2: 38\nTimerText: 00:00:40\nSpValue: 5\nSP-Field-Text: You have 40\n", window);
        Assert.Contains("SuperPunchType: Medium\nDamage_1: 50\nDamage_2: 62\nTimerText: 00:01:00\nSkipPriceValue: Skip for 1\nSP-Field-Text: You have 25\n", window);
    }

    [Fact]
    public void WeaponRollsToTheNextLevelAfterThreeStarsAndALockedTierOpens()
    {
        string data = NewDataFolder();
        // Each weapon step and then Medium is started for SP and skipped for one gold.
        string server = ServerData(data, d => d["codes"]["MANYSP"] = JObject.Parse("{'rewards':{'1':40,'2':45}}"));
        // Ten UpgradeBtn clicks: four weapon steps and then Medium, each a start followed by a
        // skip, so five skips at 1 gold leave 50 − 5 = 45.
        string output = Run(data, "wait 3; click ComicsSkip; click RedemptionButton; type RedemptionInput MANYSP; click RedemptionCloseButton; " +
            "wait 1; click UpgradeButton; click UpgradeBtn; click UpgradeBtn; click UpgradeBtn; click UpgradeBtn; click UpgradeBtn; click UpgradeBtn; " +
            "click UpgradeBtn; click UpgradeBtn; click SuperPunch2Block/Icon; click UpgradeBtn; click UpgradeBtn", serverData: server);
        string done = Screen(output, "click UpgradeBtn");
        Assert.Contains("LevelText: Level 2\nDamage_1: 25\nDamage_2: 26\nHealth_1: 232\nHealth_2: 240\n", done);
        Assert.Contains("healthField: 232\ndamageField: 25\nsuperPunchField: 38/63/0\n", done);
        Assert.Contains("CurrencyField: 45\n", done);
        Assert.Contains("SkillTitle: Fight style upgraded!\nSkillLevel: Level 2\n", done);
        // Medium opens from locked, so its earlier damage shows as 0.
        Assert.Contains("SkillTitle: Superstrike upgraded!\nSkillLevel: Level 1\nSkillCharacter: Wu Jing: Medium\nPrevDamage: 0\nCurrDamage: 50\n", done);
        Assert.Contains("SuperPunchType: Medium\nDamage_1: 50\nDamage_2: 62\nTimerText: 00:01:00\nSpValue: 20\nSP-Field-Text: You have 0\n[button]", done);
        // The split yields two pieces only when the lock text occurs once, so Strong must be the
        // only tier still locked.
        Assert.Equal(2, done.Split("LockText: Locked").Length);
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(60, 1)]
    [InlineData(61, 2)]
    public void SkipCostsOneGoldForEachStartedMinute(int seconds, int gold)
    {
        // 1 and 60 seconds both cost 1 gold and 61 seconds costs 2, so each started minute counts
        // in full.
        Assert.Equal(gold, UpgradeWindowScript.PremiumCountForSkip(seconds));
    }
}
