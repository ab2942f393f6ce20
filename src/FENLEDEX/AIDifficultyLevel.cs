namespace FENLEDEX
{
	/// <summary>
	/// Opponent AI levels; each has its AIInfo asset and its AI_Config settings string.
	/// </summary>
	public enum AIDifficultyLevel
	{
		VERY_EASY,
		EASY,
		NORMAL,
		HARD,
		VERY_HARD
	}
}
