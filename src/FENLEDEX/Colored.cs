namespace FENLEDEX
{
	/// <summary>
	/// Rich-text colour tags for console messages.
	/// </summary>
	public static class Colored
	{
		public static string Yellow(string text)
		{
			return "<color=yellow>" + text + "</color>";
		}
	}
}
