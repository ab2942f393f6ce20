/*
 * Restriction strings that a level's restrictions array may hold, written exactly as they appear
 * there.
 */
namespace FENLEDEX
{
	/// <summary>
	/// Values of LevelData.restrictions.
	/// </summary>
	public static class LevelRestrictions
	{
		public const string NO_HANDS = "NO_HANDS";
		public const string NO_LEGS = "NO_LEGS";
		public const string NO_BLOCK = "NO_BLOCK";
		public const string NO_SUPER_HIT = "NO_SUPER_HIT";
	}
}
