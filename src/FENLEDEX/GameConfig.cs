using System.Collections.Generic;

namespace FENLEDEX
{
	/// <summary>
	/// Resources "Configs/GameConfig". recoverTimeForEnergy is seconds per energy point.
	/// </summary>
	public class GameConfig
	{
		public int defaultPremiumCurrency;
		public int defaultSoftCurrency;
		public int maxEnergyCount;
		public int recoverTimeForEnergy;
		public int energyNeededForSimpleRound;
		public int fillEnergyPrice;
		public string defaultCharacterId;
		public LevelsConfig levelsConfig;
		public Dictionary<string, GlobalMapStageConfig> globalMapConfig;
	}
}
