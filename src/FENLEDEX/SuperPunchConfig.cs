/*
 * Builds the three-level super-punch lookup from flat server rows, one SuperPunchLevelData per
 * row. Each row's style, stage and level strings become the outer, middle and inner keys, and each
 * inner dictionary is created the first time a row needs it. The constants are the prefixes of
 * those keys.
 */
using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// A hero's super punches: superPunchStyles[STYLE_n][STAGE_n][LEVEL_n]. On the server: a list of
	/// rows {0 style, 1 stage, 2 level, 3 damage, 4 upgradeTime, 5 spType, 6 spNeeded}.
	/// </summary>
	public class SuperPunchConfig
	{
		public const string STYLE_ID = "STYLE_";
		public const string STAGE_ID = "STAGE_";
		public const string LEVEL_ID = "LEVEL_";

		public Dictionary<string, Dictionary<string, Dictionary<string, SuperPunchLevelData>>> superPunchStyles =
			new Dictionary<string, Dictionary<string, Dictionary<string, SuperPunchLevelData>>>();

		public SuperPunchConfig()
		{
		}

		public SuperPunchConfig(XList rows)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				XTable row = rows.GetTable(i);
				SuperPunchLevelData data = new SuperPunchLevelData();
				data.damage = row.GetInt(3);
				data.upgradeTime = row.GetInt(4);
				data.spType = row.GetInt(5);
				data.spNeeded = row.GetInt(6);
				if (!superPunchStyles.ContainsKey(row.GetString(0)))
				{
					superPunchStyles[row.GetString(0)] = new Dictionary<string, Dictionary<string, SuperPunchLevelData>>();
				}
				if (!superPunchStyles[row.GetString(0)].ContainsKey(row.GetString(1)))
				{
					superPunchStyles[row.GetString(0)][row.GetString(1)] = new Dictionary<string, SuperPunchLevelData>();
				}
				// For example, the row {STYLE_1, STAGE_2, LEVEL_3, ...} is stored at
				// superPunchStyles["STYLE_1"]["STAGE_2"]["LEVEL_3"], and a later row with the same
				// three keys replaces it.
				superPunchStyles[row.GetString(0)][row.GetString(1)][row.GetString(2)] = data;
			}
		}
	}
}
