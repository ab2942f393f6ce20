using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// A weapon at one level and star: the fighter's health and damage with it, and the time
	/// (seconds) and skill points the upgrade to it takes.
	/// </summary>
	public class WeaponData
	{
		public ObscuredInt health;
		public ObscuredInt damage;
		public ObscuredInt upgradeTime;
		public SkillPointType spType;
		public ObscuredInt spNeeded;
	}
}
