using CodeStage.AntiCheat.ObscuredTypes;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// One map level, id "level_stage_n". On the server: {0 charactersIds, 1 restrictions,
	/// 2 levelTime, 3 winsNeeded, 4 lifePercent, 5 starsRewards, 6 levelModelId, 7 version}.
	/// </summary>
	public class LevelData
	{
		/// <summary>
		/// Opponents in order; more than one makes a survival level.
		/// </summary>
		public ObscuredString[] charactersIds;
		public ObscuredString[] restrictions;
		/// <summary>
		/// Seconds; 0 means the round is not timed.
		/// </summary>
		public ObscuredInt levelTime;
		public ObscuredInt winsNeeded;
		/// <summary>
		/// The player's life is limited to this percent of the maximum.
		/// </summary>
		public ObscuredFloat lifePercent;
		/// <summary>
		/// Score thresholds, one star each.
		/// </summary>
		public ObscuredInt[] starsRewards;
		public string levelModelId;
		public int version;

		public LevelData()
		{
		}

		public LevelData(XTable table)
		{
			charactersIds = WraperClass.ConvertStrings(table, 0);
			restrictions = WraperClass.ConvertStrings(table, 1);
			levelTime = table.GetInt(2);
			winsNeeded = table.GetInt(3);
			lifePercent = table.GetInt(4);
			starsRewards = WraperClass.ConvertIntegers(table, 5);
			levelModelId = table.GetString(6);
			version = table.GetInt(7);
		}
	}
}
