/*
 * Round-trips the player profile between the server table and typed fields, handing characters to
 * CharacterData and map progress to MapData. The constructor rebuilds every collection from the
 * table, and GetXTable writes them back in the same slot order, so the two must change together.
 * Reading builds a MapData, which queries GameConfigManager, so the game config must be loaded
 * before a profile arrives.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// The player's profile, saved as JSON under "UserData" and synced with the server as
	/// {0 premiumCurrency, 1 softCurrency, 2 energyCount, 3 currentCharacterID, 4 [CharacterData],
	/// 5 [{0 type, 1 count}], 6 mapData, 7 checkID}.
	/// </summary>
	public class UserData
	{
		public ObscuredInt premiumCurrency;
		public ObscuredInt softCurrency;
		public ObscuredInt energyCount;
		public CharacterData[] avaliableCharacters;
		public string currentCharacterID;
		public Dictionary<string, SkillPoint> skillPoints;
		public MapData mapData;
		/// <summary>
		/// The server's revision of this profile.
		/// </summary>
		public long checkID;

		public UserData()
		{
		}

		public UserData(XTable table)
		{
			premiumCurrency = table.GetInt(0);
			softCurrency = table.GetInt(1);
			energyCount = table.GetInt(2);
			currentCharacterID = table.GetString(3);
			XList characters = table.GetList(4);
			// The characters keep the list's order, and GetXTable sends them back in that same
			// order.
			avaliableCharacters = new CharacterData[characters.Count];
			for (int i = 0; i < characters.Count; i++)
			{
				avaliableCharacters[i] = new CharacterData(characters.GetTable(i));
			}
			skillPoints = new Dictionary<string, SkillPoint>();
			XList points = table.GetList(5);
			for (int i = 0; i < points.Count; i++)
			{
				XTable point = points.GetTable(i);
				// Each entry is keyed by its type, so a repeated type keeps the last count.
				// GetXTable writes the key rather than SkillPoint.type, so the two must stay
				// equal.
				skillPoints[point.GetString(0)] = new SkillPoint(point.GetString(0), point.GetInt(1));
			}
			mapData = new MapData(table.GetList(6));
			checkID = table.GetLong(7);
		}

		public XTable GetXTable()
		{
			XList characters = new XList();
			foreach (CharacterData character in avaliableCharacters)
			{
				characters.AddTable(character.GetXTable());
			}
			XList points = new XList();
			foreach (KeyValuePair<string, SkillPoint> pair in skillPoints)
			{
				points.AddTable(new XTable().AsString(0, pair.Key).AsInt(1, pair.Value.count));
			}
			return new XTable().AsInt(0, premiumCurrency).AsInt(1, softCurrency).AsInt(2, energyCount)
				.AsString(3, currentCharacterID).AsList(4, characters).AsList(5, points)
				.AsList(6, mapData.GetXList()).AsLong(7, checkID);
		}
	}
}
