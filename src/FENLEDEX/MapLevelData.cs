using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// The player's result on one map level: the best score and whether it was ever won.
	/// </summary>
	public class MapLevelData
	{
		public ObscuredInt levelScore;
		public bool isPassed;
	}
}
