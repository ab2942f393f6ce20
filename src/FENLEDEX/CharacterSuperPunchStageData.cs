using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// One super-punch tier: its level key ("LEVEL_0" while locked) and the absolute end time of a
	/// running upgrade, 0 when none.
	/// </summary>
	public class CharacterSuperPunchStageData
	{
		public ObscuredString levelId;
		public long upgradeTime;
	}
}
