using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// Shop items by product id, in display order. On the server: a list of
	/// {0 ProductId, 1 Name, 2 Sum, 3 Price}.
	/// </summary>
	public class ShopItems
	{
		public Dictionary<string, ShopItem> items = new Dictionary<string, ShopItem>();

		public ShopItems()
		{
		}

		public ShopItems(XList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				XTable row = list.GetTable(i);
				ShopItem item = new ShopItem();
				item.ProductId = row.GetString(0);
				item.Name = row.GetString(1);
				item.Sum = row.GetInt(2);
				item.Price = row.GetString(3);
				items[item.ProductId] = item;
			}
		}
	}
}
