using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// starsFormulaConstants: [life weight, remaining-time weight] of the round score.
	/// </summary>
	public class LevelsConfig
	{
		public ObscuredInt[] starsFormulaConstants;
	}
}
