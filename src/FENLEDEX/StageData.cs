using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// The player's progress on one map stage; levelsData has one slot per level, 0-based.
	/// </summary>
	public class StageData
	{
		public bool isOpened;
		public ObscuredInt winLevels;
		public MapLevelData[] levelsData;
	}
}
