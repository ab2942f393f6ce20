using FENLEDEX;

/// <summary>
/// Gives the game config loaded at start-up (Resources "Configs/GameConfig").
/// </summary>
public class GameConfigManager
{
    private static GameConfigManager instance = null;
    private GameConfig gameConfig;

    public static GameConfigManager Instance
    {
        get { return instance; }
    }

    public static void InitManager(GameConfig config)
    {
        instance = new GameConfigManager();
        instance.gameConfig = config;
    }

    public GameConfig GetGameConfig()
    {
        return gameConfig;
    }

    public int MaxEnergyCount
    {
        get { return gameConfig.maxEnergyCount; }
    }

    public int EnergyNeededForSimpleRound
    {
        get { return gameConfig.energyNeededForSimpleRound; }
    }

    /// <summary>
    /// Gold for a full refill of energy.
    /// </summary>
    public int FillEnergyPrice
    {
        get { return gameConfig.fillEnergyPrice; }
    }

    /// <summary>
    /// Seconds to recover one energy point.
    /// </summary>
    public int GetRecoverTimeForEnergy()
    {
        return gameConfig.recoverTimeForEnergy;
    }

    /// <summary>
    /// stageId is "Stage_n".
    /// </summary>
    public int GetLevelsInStage(string stageId)
    {
        return gameConfig.globalMapConfig[stageId].levelsCount;
    }
}
