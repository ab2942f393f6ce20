using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// Super punches of one style: currentLevel is how many tiers are unlocked (0..3); stages is
	/// indexed 1..3 (0 unused).
	/// </summary>
	public class CharacterSuperPunchStylesData
	{
		public ObscuredInt currentLevel;
		public CharacterSuperPunchStageData[] stages;
	}
}
