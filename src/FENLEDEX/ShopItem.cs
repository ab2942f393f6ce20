namespace FENLEDEX
{
	/// <summary>
	/// A gold pack: Name (spaces become "-" to form its localization key), the gold Sum it credits
	/// and its display Price.
	/// </summary>
	public class ShopItem
	{
		public string Name;
		public string ProductId;
		public int Sum;
		public string Price;
	}
}
