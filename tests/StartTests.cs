using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheLobbyWithTheDefaultFighter()
    {
        string output = PlayerProcess.Run(PlayerProcess.NewDataFolder(), "wait 3");
        string lobby = PlayerProcess.After(output, "wait");
        Assert.Contains("=== MainMenu ===", lobby);
        Assert.Contains("characterName: Wu Jing", lobby);
        Assert.Contains("healthField: 200", lobby);
        Assert.Contains("damageField: 20", lobby);
        Assert.Contains("superPunchField: 30/0/0", lobby);
        Assert.Contains("EnergyField: 10/10", lobby);
        Assert.Contains("CurrencyField: 50", lobby);
    }

    [Fact]
    public void ChosenFightStyleIsSavedAcrossRestarts()
    {
        string data = PlayerProcess.NewDataFolder();
        string first = PlayerProcess.Run(data, "wait 3; click style2Icon");
        Assert.Contains("[button] style1Icon (GrayScale)\n", PlayerProcess.After(first, "click style2Icon"));

        string second = PlayerProcess.After(PlayerProcess.Run(data, "wait 3"), "wait");
        Assert.Contains("[button] style1Icon (GrayScale)\n", second);
        Assert.Contains("[button] style2Icon\n", second);
    }
}
