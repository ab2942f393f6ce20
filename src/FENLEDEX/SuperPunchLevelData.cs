using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// A super-punch tier at one level: its damage, and the time (seconds) and skill points
	/// (spType is a SkillPointType value) its upgrade takes.
	/// </summary>
	public class SuperPunchLevelData
	{
		public ObscuredInt damage;
		public ObscuredInt upgradeTime;
		public int spType;
		public ObscuredInt spNeeded;
	}
}
