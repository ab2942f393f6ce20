/*
 * Builds the three-level weapon lookup from flat server rows, one WeaponData per row. Each row is
 * keyed by its style, level and star strings, and each inner dictionary is created the first time
 * a row needs it. A later row with the same three keys replaces the earlier one.
 */
using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// A hero's weapons: weapon[STYLE_n][LEVEL_n][STAR_n]. On the server: a list of rows
	/// {0 style, 1 level, 2 star, 3 health, 4 damage, 5 upgradeTime, 6 spType, 7 spNeeded}.
	/// </summary>
	public class WeaponConfig
	{
		public Dictionary<string, Dictionary<string, Dictionary<string, WeaponData>>> weapon =
			new Dictionary<string, Dictionary<string, Dictionary<string, WeaponData>>>();

		public WeaponConfig()
		{
		}

		public WeaponConfig(XList rows)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				XTable row = rows.GetTable(i);
				WeaponData data = new WeaponData();
				data.health = row.GetInt(3);
				data.damage = row.GetInt(4);
				data.upgradeTime = row.GetInt(5);
				// The number is cast straight to SkillPointType, so 0 becomes SP1 and 3 becomes
				// SP4.
				data.spType = (SkillPointType)row.GetInt(6);
				data.spNeeded = row.GetInt(7);
				if (!weapon.ContainsKey(row.GetString(0)))
				{
					weapon[row.GetString(0)] = new Dictionary<string, Dictionary<string, WeaponData>>();
				}
				if (!weapon[row.GetString(0)].ContainsKey(row.GetString(1)))
				{
					weapon[row.GetString(0)][row.GetString(1)] = new Dictionary<string, WeaponData>();
				}
				weapon[row.GetString(0)][row.GetString(1)][row.GetString(2)] = data;
			}
		}
	}
}
