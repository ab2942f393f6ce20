namespace FENLEDEX
{
	/// <summary>
	/// The playable heroes, in the order the push notifications number them (1..4).
	/// </summary>
	public enum CharactersNameID
	{
		WU_JING,
		TONY_JAA,
		ZHANG_CI,
		MAX_ZHANG
	}
}
