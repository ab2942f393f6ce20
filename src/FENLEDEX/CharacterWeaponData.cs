using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// A character's weapon in one style: level, stars 0..3, and the absolute end time
	/// (Utilities.GetCurrentTimeSeconds scale) of a running upgrade, 0 when none.
	/// </summary>
	public class CharacterWeaponData
	{
		public ObscuredInt levelIndex;
		public ObscuredInt starsCount;
		public long upgradeTime;
	}
}
