/*
 * Checks the gold shop and energy in two ways. Scripted PlayerProcess runs each get their own data
 * folder, and each step is read from the screen printed after a named command. Direct calls drive
 * the one game that BootedGame boots in this process. BootedGame plants an unconsumed paid
 * purchase before booting and keeps the start screen for the test that inspects it. The in-process
 * tests share the game's singletons, so they read gold before acting and assert on the difference,
 * and one test overwrites gold and energy in place.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerProcess;

/// <summary>
/// The game booted once in this process, with a paid purchase of gold_pack_2 left unconsumed by an earlier run.
/// The game's singletons outlive a boot (LocalStorage loads the saved data only once a process, so a second boot keeps
/// the first one's user data): the in-process tests share this boot and check gold against what it was before.
/// </summary>
public class BootedGame
{
    public readonly string StartScreen;

    public BootedGame()
    {
        // The purchase is planted before Boot, and StartScreen is taken right after the start-up,
        // so the start-up's report and credit of gold_pack_2 land in that screen.
        GoogleBilling.AddUnconsumed("gold_pack_2");
        Engine.Boot("Init", NewDataFolder(), 1);
        Engine.Step(3);
        Engine.Click("ComicsSkip");
        StartScreen = Engine.Screen();
    }
}

/// <summary>The shop and its purchases, energy spent by fights, recovered over time and bought for gold.</summary>
public class ShopAndEnergyTests : IClassFixture<BootedGame>
{
    /// <summary>
    /// Shared fight script: it skips the comic, picks the first level of the first stage on the map
    /// and starts it, ending five seconds into the battle; callers read that screen by its last
    /// command, "wait 5".
    /// </summary>
    const string ToFight = "wait 3; click ComicsSkip; click PlayButton; wait 2; click Stage1; click Level_1; click PlayButton; wait 5";
    readonly BootedGame game;

    public ShopAndEnergyTests(BootedGame game)
    {
        this.game = game;
    }

    [Fact]
    public void AddGoldOpensTheShopWithAPlatePerItemAndBackClosesIt()
    {
        // One fresh run opens the shop from the top bar's gold button and then closes it, and each
        // Screen call picks the screen printed after the named command.
        string output = Run(NewDataFolder(), "wait 3; click ComicsSkip; click AddPremiumBtn; click CloseButton");
        string shop = Screen(output, "click AddPremiumBtn");
        Assert.Contains("shopCaption: Shop\n", shop);
        Assert.Contains("BackBtnText: Back\n", shop);
        Assert.Contains("[button] 1-Handful of Gold\n1-Handful of Gold-Title: Handful of Gold\n1-Handful of Gold-GoodCount: 100\n1-Handful of Gold-PriceText: $0.99\n", shop);
        Assert.Contains("6-Mountain of Gold-GoodCount: 7500\n", shop);
        // Six plates, numbered 1 to 6: there must be no seventh.
        Assert.DoesNotContain("[button] 7-", shop);
        // 50 is the gold of a new data folder, as the start test also shows.
        Assert.Contains("CurrencyField: 50\n", shop);
        Assert.DoesNotContain("[button] AddPremiumBtn", shop);

        string closed = Screen(output, "click CloseButton");
        Assert.DoesNotContain("shopCaption", closed);
        Assert.Contains("[button] AddPremiumBtn", closed);
    }

    [Fact]
    public void UnpaidPurchaseCreditsNothingAndTheShopTakesTheNextTap()
    {
        // The server's own price differs from the store's: the plates show the store's.
        string data = NewDataFolder();
        // ServerData returns server data with this pack's server price changed, and the run is
        // given it through serverData.
        string serverData = ServerData(data, d => d["shop"]["gold_pack_1"]["Price"] = "1 EUR");

        // The pack is tapped twice with a second between; Screen without an index reads the later
        // tap, so "Try to buy" there shows the shop still answers after the unpaid failure.
        string output = Run(data, "wait 3; click ComicsSkip; click AddPremiumBtn; click 1-Handful of Gold; wait 1; click 1-Handful of Gold; wait 1", serverData: serverData);
        Assert.Contains("1-Handful of Gold-PriceText: $0.99\n", Screen(output, "click AddPremiumBtn"));
        Assert.Contains("Purchase failed: gold_pack_1 not paid", output);
        Assert.Contains("Try to buy: gold_pack_1, Sum: 100", Screen(output, "click 1-Handful of Gold"));
        // Gold stays at the starting 50 after the failed purchase.
        Assert.Contains("CurrencyField: 50\n", Screen(output, "wait 1"));
        Assert.DoesNotContain("OnPurchaseSuccess", output);
    }

    [Fact]
    public void AFightCostsEnergyHidingTheTopBarAndAPointComesBackAfterTheRecoverInterval()
    {
        string output = Run(NewDataFolder(), ToFight + "; wait 55; click BackButton; wait 2; wait 240");
        Assert.Contains("=== BattleScene ===", Screen(output, "wait 5"));
        Assert.DoesNotContain("EnergyField", Screen(output, "wait 5"));
        Assert.Contains("=== GlobalMap ===\nEnergyField: 9/10\nTimerField: 04:00\n", Screen(output, "wait 2"));
        Assert.Contains("EnergyField: 10/10\n[button] BuyEnergyButton", Screen(output, "wait 240"));
    }

    [Fact]
    public void PaidPurchaseIsReportedAndCreditedToTheTopBar()
    {
        // Gold is read first because the booted game is shared: other tests in this class may have
        // changed it already, one of them by setting it to 9.
        int gold = UserDataManager.Instance.GetPremiumCount();
        Engine.Click("AddPremiumBtn");
        // The sixth plate's icon is checked through the Image component in the live scene.
        Assert.Equal("Shop_Icon6", GameObject.Find("6-Mountain of Gold-Icon").GetComponent<Image>().sprite.name);
        // Marking the pack paid before the tap is what separates this run from the unpaid one
        // above; the screen is read one step after the tap.
        GoogleBilling.MarkPaid("gold_pack_1");
        Engine.Click("1-Handful of Gold");
        Engine.Step(1);
        string screen = Engine.Screen();
        // The shop is closed after the screen is read, so the shared game is not left inside the
        // shop for the other in-process tests.
        Engine.Click("CloseButton");

        Assert.Contains("Callback PurchaseSuccess\n", screen);
        Assert.Contains("OnPurchaseSuccess gold_pack_1 100", screen);
        Assert.Contains("Flurry event: Purchase Premium", screen);
        Assert.Contains("CurrencyField: " + (gold + 100) + "\n", screen);
        // A credited purchase must leave nothing unconsumed.
        Assert.Empty(GoogleBilling.UnconsumedPurchases());
    }

    [Fact]
    public void PurchasesLeftUnconsumedAreReportedTogetherAtStartAndCredited()
    {
        Assert.Contains("Callback PurchaseSuccessMass", game.StartScreen);
        // The game logs the balance before and after the credit.
        Match credit = Regex.Match(game.StartScreen, @"OnPurchaseSuccess gold_pack_2 220\nUserData.premiumCurrency (\d+)\nUserData.premiumCurrency (\d+)\n");
        Assert.True(credit.Success);
        // The second balance must be the first plus 220, for instance 50 before and 270 after, and
        // the top bar must show the second one.
        Assert.Equal(int.Parse(credit.Groups[1].Value) + 220, int.Parse(credit.Groups[2].Value));
        Assert.Contains("CurrencyField: " + credit.Groups[2].Value + "\n", game.StartScreen);
        Assert.DoesNotContain(GoogleBilling.UnconsumedPurchases(), p => p.productId == "gold_pack_2");
    }

    [Fact]
    public void SavedRecoveryTimeGivesTheMissingPointsAndTheNextPointsTime()
    {
        UserDataManager user = UserDataManager.Instance;
        // The expected values fit ten points of 300 seconds each. With 700 s left, three points
        // are missing, giving 7, and the next point comes in 700 − 2·300 = 100 s. With 600 s the
        // result is 8 and 300 s. 10000 s covers all ten, giving 0, with 10000 mod 300 = 100 s. A
        // time already past gives full energy and no timer, -1.
        foreach (var (left, energy, next) in new[] { (700, 7, 100), (600, 8, 300), (10000, 0, 100), (-5, 10, -1) })
        {
            LocalStorage.Instance.SaveEnergyRecoveryTime(Utilities.GetCurrentTimeSeconds() + left);
            // InitUserData derives energy from the saved time, and it works on the shared
            // singleton, so the last case leaves the booted game's energy full.
            user.InitUserData();
            Assert.Equal(energy, (int)user.GetEnergyCount());
            int timer = -1;
            // The timer is read right after the callback is registered, so registering must report
            // the current countdown at once.
            user.SetRecoverTimerTickCallback(t => timer = t);
            // The clock may tick one second between saving and reading.
            Assert.InRange(timer, next == -1 ? -1 : next - 1, next);
        }
        // After the past-time case, the stored recovery time reads -1.
        Assert.Equal(-1, LocalStorage.Instance.GetEnergyRecoveryTime());
    }

    [Fact]
    public void EnergyRecoveryGoesOnAfterARestartAndFullEnergyIsBoughtForGoldWhenThereIsEnough()
    {
        string data = NewDataFolder();
        // The first run ends inside the fight with one point spent. The second run starts from the
        // same data folder, so the spent point and its running timer must come back from storage.
        Run(data, ToFight + "; wait 55");
        string output = Run(data, "wait 3; click BuyEnergyButton; click BuyButton");
        Assert.Contains("EnergyField: 9/10\nTimerField: 04:", Screen(output, "wait 3"));
        // At 9/10 the offer is one point for 10 gold. Buying it gives 10/10 and leaves 50 − 10 =
        // 40 gold, and the buy window closes.
        Assert.Contains("BuyTitle: Buy energy\nGoods: Energy +1\n[button] BuyButton\nBuyPrice: 10\n", Screen(output, "click BuyEnergyButton"));
        string bought = Screen(output, "click BuyButton");
        Assert.Contains("EnergyField: 10/10\n[button] BuyEnergyButton\nCurrencyField: 40\n", bought);
        Assert.DoesNotContain("BuyTitle", bought);

        // Refused without enough gold, in the booted game.
        UserDataManager user = UserDataManager.Instance;
        // The shared game's data is written directly. With 3 energy, 9 gold must not be enough:
        // neither value may change, yet the buy window still closes.
        user.UserData.premiumCurrency = 9;
        user.UserData.energyCount = 3;
        Assert.True(Engine.Click("BuyEnergyButton"));
        Assert.True(Engine.Click("BuyButton"));
        Assert.Equal(3, (int)user.GetEnergyCount());
        Assert.Equal(9, (int)user.GetPremiumCount());
        Assert.DoesNotContain("BuyTitle", Engine.Screen());
    }
}
