/*
 * Runs a fresh data folder for three seconds and checks the screen printed after that wait: the
 * main menu with the default fighter's name and stats, full energy and 50 gold.
 */
using Xunit;
using static PlayerProcess;

/// <summary>The start command boots into the lobby with the default fighter.</summary>
public class StartTests
{
    [Fact]
    public void StartReachesTheLobbyWithTheDefaultFighter()
    {
        string lobby = Screen(Run(NewDataFolder(), "wait 3"), "wait 3");
        Assert.Contains("=== MainMenu ===", lobby);
        Assert.Contains("characterName: Wu Jing", lobby);
        Assert.Contains("healthField: 200", lobby);
        Assert.Contains("damageField: 20", lobby);
        Assert.Contains("superPunchField: 30/0/0", lobby);
        Assert.Contains("EnergyField: 10/10", lobby);
        Assert.Contains("CurrencyField: 50", lobby);
    }
}
