using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// A fighter: the catalogue entry of an opponent or hero, and the player's own copy of a hero.
	/// On the server: {0 characterId, 1 nameId, 2 selectedStyle, 3 maxLifeValue, 4 extraHealth,
	/// 5 totalDamage, 6 aiDifficulty name, 7 version, 8 [{0 style, 1 levelIndex, 2 starsCount,
	/// 3 upgradeTime}], 9 superPunchData}.
	/// </summary>
	public class CharacterData
	{
		public ObscuredString characterId;
		public ObscuredString nameId;
		public ObscuredString selectedStyle;
		public ObscuredFloat maxLifeValue;
		/// <summary>
		/// Percent of maxLifeValue added to an opponent's life.
		/// </summary>
		public ObscuredInt extraHealth;
		public ObscuredFloat totalDamage;
		public AIDifficultyLevel aiDifficulty;
		public int version;
		public Dictionary<string, CharacterWeaponData> weaponData;
		public CharacterSuperPunchData superPunchData;

		public CharacterData()
		{
		}

		public CharacterData(XTable table)
		{
			characterId = table.GetString(0);
			nameId = table.GetString(1);
			selectedStyle = table.GetString(2);
			maxLifeValue = table.GetInt(3);
			extraHealth = table.GetInt(4);
			totalDamage = table.GetInt(5);
			aiDifficulty = (AIDifficultyLevel)Enum.Parse(typeof(AIDifficultyLevel), table.GetString(6));
			version = table.GetInt(7);
			weaponData = new Dictionary<string, CharacterWeaponData>();
			XList weapons = table.GetList(8);
			for (int i = 0; i < weapons.Count; i++)
			{
				XTable weapon = weapons.GetTable(i);
				CharacterWeaponData data = new CharacterWeaponData();
				data.levelIndex = weapon.GetInt(1);
				data.starsCount = weapon.GetInt(2);
				data.upgradeTime = weapon.GetLong(3);
				weaponData[weapon.GetString(0)] = data;
			}
			superPunchData = new CharacterSuperPunchData(table.GetList(9));
		}

		public XTable GetXTable()
		{
			XList weapons = new XList();
			foreach (KeyValuePair<string, CharacterWeaponData> pair in weaponData)
			{
				weapons.AddTable(new XTable().AsString(0, pair.Key).AsInt(1, pair.Value.levelIndex)
					.AsInt(2, pair.Value.starsCount).AsLong(3, pair.Value.upgradeTime));
			}
			return new XTable().AsString(0, characterId).AsString(1, nameId).AsString(2, selectedStyle)
				.AsInt(3, (int)maxLifeValue).AsInt(4, extraHealth).AsInt(5, (int)totalDamage)
				.AsString(6, aiDifficulty.ToString()).AsInt(7, version)
				.AsList(8, weapons).AsList(9, superPunchData.GetXList());
		}
	}
}
