/*
 * The per-stage entry of GameConfig.globalMapConfig; levelsCount sizes StageData.levelsData.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	public class GlobalMapStageConfig
	{
		public ObscuredInt levelsCount;
	}
}
