/*
 * Checks the game server's side of the Player. The start sync, profile takeover, redemption codes
 * and the offline window run the Player as a process, with server data passed through Run's
 * serverData argument or server-state.json edited between runs. Reconnect and the public calls run
 * in this process on Engine. They flip static state such as GameServer.Reachable and the push
 * token, then restore it in finally, which relies on the assembly having test parallelization
 * turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Assets.Fennec;
using Fennec.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static PlayerProcess;

/// <summary>The game server: sync at start, redemption codes, no connection, and the public calls.</summary>
public class ServerTests
{
    const string Lobby = "wait 3; click ComicsSkip; ";

    /// <summary>
    /// Single throws unless exactly one output line starts with the dump prefix, so a run that
    /// prints no sync dump, or two, fails here.
    /// </summary>
    static string SyncDump(string output)
    {
        return output.Split('\n').Single(line => line.StartsWith("{0x00: "));
    }

    [Fact]
    public void StartSyncAppliesWhatTheServerHoldsNewerAndARestartKeepsIt()
    {
        string data = NewDataFolder();
        // Values that the upgrade screen must show after the sync: Health_1 250 and Damage_1 25
        // from the weapon config, and Damage_1 33 from the super punch config.
        JObject weapon = JObject.Parse("{'WU_JING':{'STYLE_1':{'LEVEL_1':{'STAR_0':{'health':250,'damage':25,'upgradeTime':30,'spType':0,'spNeeded':5}}}}}");
        JObject superPunch = JObject.Parse("{'WU_JING':{'STYLE_1':{'STAGE_1':{'LEVEL_1':{'damage':33,'upgradeTime':40,'spType':0,'spNeeded':10}}}}}");
        string newer = ServerData(data, d =>
        {
            d["levels"]["level_4_3"] = null;
            d["weaponConfigs"] = weapon;
            d["superPunchConfigs"] = superPunch;
        }, "newer.json");
        // The second start meets a server with nothing newer: what shows comes from the saved copies.
        string nothingNew = ServerData(data, d =>
        {
            d["levels"] = JObject.Parse("{'level_4_3':null}");
            d["characters"] = JObject.Parse("{'SHADOW':null}");
            d["shop"] = d["settings"] = d["weaponConfigs"] = d["superPunchConfigs"] = new JObject();
        }, "same.json");
        // Eight commands: steps[1] is the lobby, steps[3] the upgrade screen, steps[7] Stage1's
        // level list and steps[8] the screen after AddPremiumBtn.
        string script = Lobby + "click UpgradeButton; click UpgradeBackButton; click PlayButton; wait 3; click Stage1; click AddPremiumBtn";

        // Both runs share one data folder. The second run's server holds nothing newer, so the
        // same assertions there must be met by what the first run saved.
        foreach (string server in new[] { newer, nothingNew })
        {
            string output = Run(data, script, serverData: server);
            string[] steps = Screens(output);
            string dump = SyncDump(output);
            if (server == newer)
            {
                // Only the first run's dump is checked for level_1_25 with SHADOW, for level_4_3
                // and for SHADOW's own entry.
                Assert.Contains("{0x00: \"level_1_25\", 0x01: {0x00: [\"SHADOW\"]", dump);
                Assert.Contains("{0x00: \"level_4_3\"}", dump);
                Assert.Contains("{0x00: \"SHADOW\", 0x01: {", dump);
            }
            else
            {
                // The client no longer holds level_4_3, and still holds SHADOW.
                Assert.Contains("0x01: [], ", dump);
                Assert.Contains("0x03: [{0x00: \"SHADOW\"}]", dump);
            }
            Assert.Contains("=== MainMenu ===", steps[1]);
            Assert.Contains("Health_1: 250\n", steps[3]);
            Assert.Contains("Damage_1: 25\n", steps[3]);
            Assert.Contains("Damage_1: 33\n", steps[3]);
            Assert.Contains("levelName: Shadow\nlevelNum: 25\n", steps[7]);
            Assert.Contains("PriceText: $0.99\n", steps[8]);
        }
    }

    [Fact]
    public void StartTakesTheServersProfileWhenItIsNewer()
    {
        string data = NewDataFolder();
        // Two plain starts leave a server-state.json holding this device's profile, which the
        // lines below then edit.
        Run(data, "wait 3");
        Run(data, "wait 3");
        // Progress made elsewhere: the server's copy of this device's profile moves on.
        string statePath = Path.Combine(data, "server-state.json");
        JObject state = JObject.Parse(File.ReadAllText(statePath));
        // The device's profile is the first entry under profiles whose key does not start with
        // account:; First throws if there is none.
        JObject profile = (JObject)((JProperty)state["profiles"].First(p => !((JProperty)p).Name.StartsWith("account:"))).Value;
        profile["rev"] = (long)profile["rev"] + 1;
        // rev goes up by one so the server's copy is newer, and table 7 follows it. Table 0, set
        // to 999, must show as CurrencyField on the next start.
        profile["table"]["7"] = profile["rev"];
        profile["table"]["0"] = 999;
        File.WriteAllText(statePath, state.ToString());

        Assert.Contains("CurrencyField: 999\n", Screen(Run(data, "wait 3"), "wait 3"));
    }

    [Fact]
    public void RedemptionCodesCreditOnceAndWarn()
    {
        string data = NewDataFolder();
        // WELCOME100 is marked used by a different device before the Player first starts.
        File.WriteAllText(Path.Combine(data, "server-state.json"), "{'usedCodes': {'WELCOME100': 'another-device'}}");
        string[] codes = { "SKILLS", "skills", "MASTERSP", "SPRING_A", "SPRING_B", "WELCOME100", "NOPE", "OLDPROMO" };
        // The two lobby commands come first, then one empty open and close as steps 3 and 4, then
        // three commands per code. Code i's result therefore shows at steps[7 + 3 * i], and
        // InventoryButton at steps[29].
        string script = Lobby + "click RedemptionButton; click RedemptionCloseButton; "
            + string.Concat(codes.Select(c => "click RedemptionButton; type RedemptionInput " + c + "; click RedemptionCloseButton; "))
            + "click InventoryButton";
        string[] steps = Screens(Run(data, script));

        // Closing without typing sends nothing, so no redemption callback shows.
        Assert.DoesNotContain("CallbackRedemtion", steps[4]);
        // What the send of each code in turn shows.
        string[] shown =
        {
            "PrizeValue: 10\n", "You have already redeemed this code", "PrizeValue: 3\n", "CurrencyField: 80\n",
            "Only one code of this kind can be redeemed", "This code has already been used", "This code is not valid",
            "This code has expired"
        };
        for (int i = 0; i < codes.Length; i++)
        {
            Assert.Contains(shown[i], steps[7 + 3 * i]);
        }
        // SKILLS credits two prizes, 10 and 5, on the same screen.
        Assert.Contains("PrizeValue: 5\n", steps[7]);
        Assert.Contains("SP1Count: 10\nSP2Count: 5\nSP3Count: 3\nSP4Count: 1\nGoldCount: 80\n", steps[29]);
    }

    [Fact]
    public void OfflineStartShowsTheNoConnectionWindowAndReconnectTriesAgain()
    {
        // steps[1] comes after wait 6, steps[3] after the wait 1 that follows ReconnectButton, and
        // steps[4] after the final wait 5.
        string[] steps = Screens(Run(NewDataFolder(), "wait 6; click ReconnectButton; wait 1; wait 5", "--offline"));
        Assert.Contains("=== Init ===", steps[1]);
        Assert.Contains("Message: No connection to the game server", steps[1]);
        Assert.Contains("[button] ReconnectButton", steps[1]);
        Assert.DoesNotContain("[button] CloseButton", steps[1]);
        // While the reconnect is under way the button is gone. With the run still offline the
        // attempt fails, and the button comes back at steps[4].
        Assert.DoesNotContain("ReconnectButton\n", steps[3]);
        Assert.Contains("[button] ReconnectButton", steps[4]);
    }

    /// <summary>
    /// In process, because only the host can bring the server back (GameServer.Reachable).
    /// </summary>
    [Fact]
    public void ReconnectOnceTheServerIsBackGoesOnToTheLobby()
    {
        // Reachable is static and shared with other in-process tests, so finally sets it back
        // whatever happens here.
        GameServer.Reachable = false;
        try
        {
            Engine.Boot("Init", NewDataFolder(), 1);
            Engine.Step(6);
            Assert.True(NoInternetConnectionScript.IsShown());
            GameServer.Reachable = true;
            Assert.True(Engine.Click("ReconnectButton"));
            Engine.Step(1);
            Assert.False(NoInternetConnectionScript.IsShown());
            Assert.Equal("MainMenu", Application.loadedLevelName);
        }
        finally
        {
            GameServer.Reachable = true;
            // The push token is cleared too, so the next in-process test starts without one.
            ManagerPushNotification.TokenRecieve(string.Empty);
        }
    }

    /// <summary>
    /// A connected client on a fresh engine and server state, without the game's boot.
    /// </summary>
    static string Connect()
    {
        string data = NewDataFolder();
        // Scene none and seed 0 start the engine without the game's boot; the Frame after Connect
        // lets the connection complete before callers send requests.
        Engine.Boot("none", data, 0);
        WraperClass.Instance.Connect(LocalStorage.SERVER_URL, "splf");
        Engine.Frame();
        return data;
    }

    static JObject ServerState(string data)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(data, "server-state.json")));
    }

    [Fact]
    public void AuthSendsThePushTokenWhenThereIsOneAndTestRequestIsAnswered()
    {
        string data = Connect();
        List<string> got = new List<string>();
        // The token is set before Auth so the device record gets it, and cleared in finally so it
        // does not leak.
        ManagerPushNotification.TokenRecieve("token-1");
        try
        {
            WraperClass.Instance.Auth(() => got.Add("auth"));
            WraperClass.Instance.TestRequest(() => got.Add("test"));
            // One frame answers both requests, in the order they were sent.
            Engine.Frame();
        }
        finally
        {
            ManagerPushNotification.TokenRecieve(string.Empty);
        }
        Assert.Equal(new[] { "auth", "test" }, got);
        JToken device = ServerState(data)["devices"][SystemInfo.deviceUniqueIdentifier];
        // The device record is keyed by the device identifier; en-US matches the culture
        // PlayerProcess sets for the whole test run.
        Assert.Equal("en-US Android token-1", device["language"] + " " + device["platform"] + " " + device["pushToken"]);
    }

    [Fact]
    public void LoginSwitchesToTheAccountAndThePlayerCallsUseIt()
    {
        string data = Connect();
        List<string> got = new List<string>();
        // Reports the balance of whoever is logged in: 0/0 with no account, 777/0 for the demo
        // account.
        Action balance = () => PlayerWS.GetBalance((premium, soft) => got.Add(premium + "/" + soft));
        LoginWS.Login("demo", "wrong", r => got.Add("login " + r));
        Engine.Frame();
        balance();
        LoginWS.Login("demo", "demo", r => got.Add("login " + r));
        Engine.Frame();
        balance();
        PlayerWS.GetEnergy(e => got.Add("energy " + e));
        PlayerWS.ChangeEnergy(3, e => got.Add("changed " + e));
        PlayerWS.GetEnergy(e => got.Add("energy " + e));
        PlayerWS.GetCharacters(c => got.Add("characters " + c.Length));
        LoginWS.Logout();
        balance();
        LoginWS.Registration("neo", "secret", "neo@example.com", "Neo", r => got.Add("registered " + r));
        LoginWS.Registration("neo", "other", "neo@example.com", "Neo", r => got.Add("registered " + r));
        Engine.Frame();
        // A failed login gives 1 and a successful one 0. After ChangeEnergy(3) the energy reads 3.
        // Logout brings the balance back to 0/0, and registering a taken name gives 1.
        Assert.Equal(new[] { "login 1", "0/0", "login 0", "777/0", "energy 10", "changed 3", "energy 3", "characters 0", "0/0", "registered 0", "registered 1" }, got);
        // The stored password is SHA-1 applied twice to the UTF-8 bytes, written in lowercase hex.
        string hash = Convert.ToHexString(SHA1.HashData(SHA1.HashData(Encoding.UTF8.GetBytes("secret")))).ToLowerInvariant();
        Assert.Equal(hash, (string)ServerState(data)["accounts"]["neo"]["password"]);
    }
}
