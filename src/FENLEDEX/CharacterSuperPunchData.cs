/*
 * Converts a character's super-punch progress between the server's nested list form and arrays of
 * style and stage objects. The constructor and GetXList mirror each other: list position i becomes
 * styles[i] and goes back out from there, and stages do the same, so slot 0 travels too and the
 * indices stay aligned.
 */
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// styles is indexed by style index 1..2 (0 unused). On the server: a list of styles
	/// {0 currentLevel, 1 [{0 levelId, 1 upgradeTime}]} in index order.
	/// </summary>
	public class CharacterSuperPunchData
	{
		public CharacterSuperPunchStylesData[] styles;

		public CharacterSuperPunchData()
		{
		}

		public CharacterSuperPunchData(XList list)
		{
			styles = new CharacterSuperPunchStylesData[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				XTable style = list.GetTable(i);
				XList stages = style.GetList(1);
				styles[i] = new CharacterSuperPunchStylesData();
				styles[i].currentLevel = style.GetInt(0);
				styles[i].stages = new CharacterSuperPunchStageData[stages.Count];
				// Stage j of the list fills stages[j]; with four entries, stages 1..3 are the
				// tiers and entry 0 is carried along unused.
				for (int j = 0; j < stages.Count; j++)
				{
					styles[i].stages[j] = new CharacterSuperPunchStageData();
					styles[i].stages[j].levelId = stages.GetTable(j).GetString(0);
					styles[i].stages[j].upgradeTime = stages.GetTable(j).GetLong(1);
				}
			}
		}

		public XList GetXList()
		{
			XList list = new XList();
			foreach (CharacterSuperPunchStylesData style in styles)
			{
				XList stages = new XList();
				foreach (CharacterSuperPunchStageData stage in style.stages)
				{
					stages.AddTable(new XTable().AsString(0, stage.levelId).AsLong(1, stage.upgradeTime));
				}
				list.AddTable(new XTable().AsInt(0, style.currentLevel).AsList(1, stages));
			}
			return list;
		}
	}
}
