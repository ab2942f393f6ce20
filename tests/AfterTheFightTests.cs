/*
 * Drives the game headlessly through PlayerProcess. Play joins the commands into one run on a
 * fresh data folder and returns the screen printed after each command. Add and Punches return
 * command indexes that are also indexes into that array, so each assertion reads the screen right
 * after a chosen step. The four Player tests cover victory stars, sharing, the prize draw, defeat,
 * replays against energy and the shop. The last three facts call GachaMenuController directly,
 * with its private draw data and try number set by reflection in Draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FENLEDEX;
using Newtonsoft.Json;
using Xunit;
using static PlayerProcess;

/// <summary>After the fight: the victory and defeat windows and the prize draw.</summary>
public class AfterTheFightTests
{
    /// <summary>
    /// The shared opening that each fight test copies into its own list. It has nine commands, so
    /// the first command a test appends gets index 9.
    /// </summary>
    static readonly string[] ToFight = { "wait 3", "click ComicsSkip", "click PlayButton", "wait 3", "click Stage1", "click Level_1", "wait 1", "click PlayButton", "wait 5" };

    /// <summary>Runs the commands in the Player; the screen printed after each command, in order.</summary>
    static string[] Play(List<string> commands)
    {
        // The first printed screen comes before any command and is dropped, so screens[i] is the
        // screen after commands[i]. The count check keeps every index returned by Add pointing at
        // its own command's screen.
        string[] screens = Screens(Run(NewDataFolder(), string.Join("; ", commands))).Skip(1).ToArray();
        Assert.Equal(commands.Count, screens.Length);
        return screens;
    }

    /// <summary>Adds the commands and returns the index of the last one.</summary>
    static int Add(List<string> commands, params string[] more)
    {
        // The returned index is where that command's screen lands in Play's result. For example,
        // the nine ToFight commands plus Add(c, "x") give 9.
        commands.AddRange(more);
        return commands.Count - 1;
    }

    static int Punches(List<string> commands, int count)
    {
        // Each punch is a click followed by a half-second wait, so count punches add 2 × count
        // commands. Punches(c, 7) after ToFight fills indexes 9 to 22 and returns 22.
        for (int i = 0; i < count; i++) Add(commands, "click P1Button1", "wait 0.5");
        return commands.Count - 1;
    }

    [Fact]
    public void WonLevelLeadsThroughVictoryAndThreeDrawsBackToTheMapWithThePrizes()
    {
        var c = new List<string>(ToFight);
        Punches(c, 7);
        // This eighth punch, at index 23, is the one whose screen must show the victory window.
        int won = Add(c, "click P1Button1");
        // There is one screen per wait, and the asserts below see stars 1, 2 and 3 appear at won +
        // 1, won + 2 and won + 3.
        Add(c, "wait 0.2", "wait 0.4", "wait 0.6");
        int share = Add(c, "click shareButton");
        int menu = Add(c, "click NextButton", "wait 3");
        int[] draw = new int[3];
        // Add returns the index of PrizeOk, and minus 2 lands on the cube click. So draw[i] + 1 is
        // the screen after the four-second wait and draw[i] + 2 the screen after closing the
        // prize.
        for (int i = 0; i < 3; i++) draw[i] = Add(c, "click Cube" + (i + 1), "wait 4", "click PrizeOk") - 2;
        int inventory = Add(c, "click BackButton", "click BackButton", "wait 3", "click InventoryButton");
        string[] s = Play(c);

        Assert.Contains("victoryText: Victory!\n", s[won]);
        Assert.Contains("scoreValueText: 16492\n", s[won]);
        Assert.Contains("[button] shareButton\nshareText: Share\n[button] NextButton\nNextText: Next\n", s[won]);
        Assert.DoesNotContain("Star1Mark", s[won]);
        Assert.Contains("Star1Mark", s[won + 1]);
        Assert.DoesNotContain("Star2Mark", s[won + 1]);
        Assert.Contains("Star2Mark", s[won + 2]);
        Assert.DoesNotContain("Star3Mark", s[won + 2]);
        Assert.Contains("Star3Mark", s[won + 3]);
        Assert.Contains("FB feed: I beat Thug with 16492 points and 3 stars!", s[share]);

        Assert.Contains("=== GachaMenu ===", s[menu]);
        Assert.Contains("tryNumField: Free try\n", s[menu]);
        Assert.Contains("MapText: Map\n", s[menu]);
        Assert.DoesNotContain("[button] MapButton", s[menu]);
        Assert.Contains("[button] Cube6\n", s[menu]);

        // Free try: gold, shared on Facebook (signed in by the share above) and reported to Flurry.
        Assert.Contains("[button] Cube1 (disabled)", s[draw[0]]);
        Assert.Contains("FB feed: I won 5 gold!", s[draw[0]]);
        Assert.Contains("Flurry event: Gacha payments {user=", s[draw[0]]);
        // Split leaves one more piece than there are separators, so five "Value:" lines give six
        // pieces.
        Assert.Equal(5, s[draw[0] + 1].Split("\nValue: ").Length - 1);
        Assert.Contains("PrizeValue: 5\n", s[draw[0] + 1]);
        Assert.Contains("CurrencyField: 55\n", s[draw[0] + 1]);
        Assert.Contains("tryNumField: Second try costs\ntryPriceField: 2\n[button] MapButton\n", s[draw[0] + 2]);
        Assert.Contains("[button] Cube1\n", s[draw[0] + 2]);

        // Paid tries: the price is taken on the click, the skill points credited on closing.
        Assert.Contains("CurrencyField: 53\n", s[draw[1]]);
        Assert.Contains("PrizeValue: 8\n", s[draw[1] + 1]);
        Assert.Contains("tryNumField: Third try costs\ntryPriceField: 4\n", s[draw[1] + 2]);
        Assert.Contains("CurrencyField: 49\n", s[draw[2]]);
        Assert.Contains("PrizeValue: 12\n", s[draw[2] + 1]);
        Assert.Contains("=== GlobalMap ===", s[draw[2] + 2]);
        Assert.Contains("locationNum: 1/25\n", s[draw[2] + 2]);

        // SP1Count 20 matches the 8 + 12 points of the two paid tries, and GoldCount 49 is the
        // gold left after paying 2 and 4.
        Assert.Contains("SP1Count: 20\n", s[inventory]);
        Assert.Contains("GoldCount: 49\n", s[inventory]);
    }

    [Fact]
    public void FirstWinIsSharedWithItsStarsThenShareNeedsThreeStarsAndTheMapLeavesTheDrawAfterTheFirstTry()
    {
        // The extra 20-second wait before punching sets this fight apart from the first test's
        // fight. That one expects three stars and 16492 points; here the asserts expect two stars
        // and 9272.
        var c = new List<string>(ToFight) { "wait 20" };
        int won = Punches(c, 8);
        int share = Add(c, "click shareButton");
        // back is the Escape key pressed on the draw menu, which still shows the free try on the
        // next screen.
        int back = Add(c, "click NextButton", "wait 3", "key Escape");
        // Before any try has been drawn, MapButton is not on screen, so this click finds nothing.
        int lockedMap = Add(c, "click MapButton");
        int map = Add(c, "click Cube1", "wait 4", "click PrizeOk", "click MapButton");
        // A second fight on the same level, which is won again but shows neither the second star
        // nor the share button.
        Add(c, "click Level_1", "wait 1", "click PlayButton", "wait 5", "wait 20");
        int wonAgain = Punches(c, 8);
        string[] s = Play(c);

        Assert.Contains("Star2Mark", s[won]);
        Assert.DoesNotContain("Star3Mark", s[won]);
        Assert.Contains("[button] shareButton\n", s[won]);
        Assert.Contains("FB feed: My first win: I beat Thug with 9272 points and 2 stars!", s[share]);

        Assert.Contains("tryNumField: Free try\n", s[back]);
        Assert.Contains("(nothing to click: MapButton)", s[lockedMap]);
        Assert.Contains("=== GlobalMap ===", s[map]);
        Assert.Contains("[button] Level_1\n", s[map]);

        Assert.Contains("victoryText: Victory!\n", s[wonAgain]);
        Assert.DoesNotContain("Star2Mark", s[wonAgain]);
        Assert.DoesNotContain("shareButton", s[wonAgain]);
    }

    [Fact]
    public void LostLevelReplaysWhileEnergyLastsThenOffersEnergyAndTheBackButtonReopensTheSelector()
    {
        var c = new List<string>(ToFight);
        // Waiting 60 seconds without a punch ends the fight in defeat, and energy drops to 9 of
        // 10.
        int lost = Add(c, "wait 60");
        int replay = Add(c, "click ReplyButton");
        // Eleven more rounds of losing and replaying use up more energy than there is. The screen
        // after the last ReplyButton click, at map - 2, shows 0/10 and the energy offer instead of
        // a fight.
        for (int i = 0; i < 11; i++) Add(c, "wait 60", "click ReplyButton");
        int map = Add(c, "key Escape", "click BackButton");
        int preview = Add(c, "wait 3", "click Level_1");
        // Add returns the CloseButton index, so offer is the PlayButton click and offer + 1 is the
        // screen after closing.
        int offer = Add(c, "click PlayButton", "click CloseButton") - 1;
        string[] s = Play(c);

        Assert.Contains("loseText: Defeat\n", s[lost]);
        Assert.Contains("[button] BackButton\nbackBtnText: Back\n[button] ReplyButton\nreplyBtnText: Replay\n", s[lost]);
        Assert.Contains("EnergyField: 9/10\n", s[lost]);
        Assert.Contains("Player1Life: 200\nPlayer2Life: 150\nScore: 20000\n", s[replay]);
        Assert.Contains("EnergyField: 8/10\n", s[replay + 1]);

        Assert.Contains("EnergyField: 0/10\n", s[map - 2]);
        Assert.Contains("BuyTitle: Buy energy\n", s[map - 2]);
        Assert.DoesNotContain("Player1Life", s[map - 2]);
        Assert.Contains("=== GlobalMap ===", s[map]);
        Assert.Contains("locationName: Stage 1\nlocationNum: 0/25\n[button] Level_1\n", s[map]);
        Assert.Contains("EnergyField: 0/10", s[preview]);
        Assert.Contains("BuyTitle: Buy energy\nGoods: Energy +10\n[button] BuyButton\nBuyPrice: 10\n[button] CloseButton\n", s[offer]);
        Assert.DoesNotContain("BuyTitle", s[offer + 1]);
    }

    [Fact]
    public void PaidTryWithoutGoldOffersTheShop()
    {
        var c = new List<string>(ToFight);
        // Five rounds of losing, buying energy and replaying come before the punches, and the draw
        // below then finds CurrencyField at 0.
        for (int i = 0; i < 5; i++) Add(c, "wait 60", "click BuyEnergyButton", "click BuyButton", "click ReplyButton");
        Punches(c, 8);
        // ask is the Cube2 click. After the free try, the second try costs 2 gold, which the
        // player lacks, so a question appears instead of a draw.
        int ask = Add(c, "wait 1", "click NextButton", "wait 3", "click Cube1", "wait 4", "click PrizeOk", "click Cube2");
        int shop = Add(c, "click YesButton");
        string[] s = Play(c);

        Assert.Contains("CurrencyField: 0\n", s[ask]);
        Assert.Contains("QuestionTitleText: Not enough gold. Buy more?\n", s[ask]);
        Assert.Contains("tryPriceField: 2\n", s[ask]);
        Assert.Contains("[button] Cube2\n", s[ask]);
        Assert.Contains("shopCaption: Shop\n", s[shop]);
        Assert.DoesNotContain("QuestionTitleText", s[shop]);
    }

    /// <summary>
    /// Builds a controller outside any scene and sets its private draw data and try. Enum.ToObject
    /// turns tryIndex 0, 1 or 2 into the enum type that the _try field holds.
    /// </summary>
    static GachaMenuController Draw(GachaData data, int tryIndex)
    {
        var menu = new GachaMenuController();
        Type type = typeof(GachaMenuController);
        type.GetField("_gachaData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, data);
        FieldInfo tries = type.GetField("_try", BindingFlags.NonPublic | BindingFlags.Instance);
        tries.SetValue(menu, Enum.ToObject(tries.FieldType, tryIndex));
        return menu;
    }

    [Fact]
    public void EveryStageDrawsByTheWeightsOfTheCurrentTry()
    {
        // A fixed seed makes the 4000 draws per try repeat between runs.
        UnityEngine.Random.Init(1);
        for (int stage = 1; stage <= 3; stage++)
        {
            var data = JsonConvert.DeserializeObject<GachaData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GachaData" + stage + ".json")));
            Assert.Equal(25, data.averageSP_per_Levels.Count);
            Assert.Equal(25, data.gold_per_Levels.Count);
            for (int t = 0; t < 3; t++)
            {
                GachaMenuController menu = Draw(data, t);
                var counts = new int[data.gachaList.Count];
                for (int n = 0; n < 4000; n++) counts[data.gachaList.IndexOf(menu.Choose())]++;
                for (int i = 0; i < counts.Length; i++)
                    Assert.InRange(counts[i] / 40.0, data.gachaList[i].likelihoods[t] - 3, data.gachaList[i].likelihoods[t] + 3);
            }
        }
    }

    [Fact]
    public void PricesAndPrizeValuesGrowWithStageAndLevel()
    {
        // stageNum and levelNum are static and shared by every controller, so each test sets them
        // before drawing.
        GachaMenuController.stageNum = 2;
        GachaMenuController.levelNum = 2;
        var data = new GachaData { totalBalansCoef = 200, averageSP_per_Levels = { 0, 40 }, gold_per_Levels = { 0, 30 } };
        Assert.Equal("200", Draw(data, 0).GetValue(new Gacha { type = GachaData.GachaType.skillPoints, balansCoef = 5 }));
        Assert.Equal("60", Draw(data, 0).GetValue(new Gacha { type = GachaData.GachaType.gold, balansCoef = 5 }));
        data.averageSP_per_Levels[1] = 100;
        Assert.Equal(5, Draw(data, 1).GetTryPrice());
        // With averageSP raised to 100, the third try's price of 10 is double the second try's 5.
        Assert.Equal(10, Draw(data, 2).GetTryPrice());
    }

    [Fact]
    public void OtherCubesShowEveryEntryButThePrizeWithTheSelectedOnesATypeUp()
    {
        GachaMenuController.stageNum = 2;
        GachaMenuController.levelNum = 2;
        var data = new GachaData { totalBalansCoef = 100, averageSP_per_Levels = { 0, 10 }, gold_per_Levels = { 0, 7 } };
        data.other_stage_SP_Types = new List<List<int>> { new List<int>(), new List<int> { 3 } };
        data.gachaList.Add(new Gacha { type = GachaData.GachaType.skillPoints, spType = SkillPointType.SP1, balansCoef = 1, likelihoods = new[] { 100, 0, 0 } });
        data.gachaList.Add(new Gacha { type = GachaData.GachaType.skillPoints, spType = SkillPointType.SP1, balansCoef = 2, likelihoods = new[] { 0, 0, 0 } });
        data.gachaList.Add(new Gacha { type = GachaData.GachaType.skillPoints, spType = SkillPointType.SP1, balansCoef = 3, likelihoods = new[] { 1, 0, 0 } });
        GachaMenuController menu = Draw(data, 0);
        // currentSpType is private; setting it to SP2 is what the icon asserts below depend on.
        typeof(GachaMenuController).GetField("currentSpType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, SkillPointType.SP2);
        // Four distinct sprites let the asserts identify each icon by its index.
        menu.spIcons = Enumerable.Range(0, 4).Select(_ => new UnityEngine.Sprite()).ToArray();

        GachaVisualData prize = menu.GetResult(out List<GachaVisualData> others);

        // Values scale with balansCoef: coefficients 1, 2 and 3 give 20, 40 and 60. others holds
        // the remaining entries in list order.
        Assert.Equal("20", prize.value);
        Assert.Equal(1, Array.IndexOf(menu.spIcons, prize.icon));
        Assert.Equal(new[] { "40", "60" }, others.Select(o => o.value));
        Assert.Equal(new[] { menu.spIcons[1], menu.spIcons[2] }, others.Select(o => o.icon));
    }
}
