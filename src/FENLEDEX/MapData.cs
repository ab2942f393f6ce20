/*
 * Converts the player's map progress between the server's sparse list and per-stage arrays with
 * one slot per level. Reading sizes each stage from GameConfigManager, so the game config must be
 * initialised first. Levels the server left out come back as fresh slots with score 0 that are not
 * passed. Writing emits only levels that have a result, so a round trip restores the same state.
 */
using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// The player's map progress keyed "Stage_1".."Stage_4". On the server each stage is
	/// {0 id, 1 isOpened 0/1, 2 winLevels, 3 [{0 level number, 1 score, 2 passed 0/1}]}, listing only
	/// levels with a result; the slots are rebuilt from the game config.
	/// </summary>
	public class MapData
	{
		public Dictionary<string, StageData> stagesData;

		public MapData()
		{
		}

		public MapData(XList stages)
		{
			stagesData = new Dictionary<string, StageData>();
			for (int i = 0; i < stages.Count; i++)
			{
				XTable stage = stages.GetTable(i);
				string stageId = stage.GetString(0);
				StageData data = new StageData();
				data.isOpened = stage.GetInt(1) != 0;
				data.winLevels = stage.GetInt(2);
				data.levelsData = new MapLevelData[GameConfigManager.Instance.GetLevelsInStage(stageId)];
				for (int levelIndex = 0; levelIndex < data.levelsData.Length; levelIndex++)
				{
					data.levelsData[levelIndex] = new MapLevelData();
				}
				XList levels = stage.GetList(3);
				for (int j = 0; j < levels.Count; j++)
				{
					XTable level = levels.GetTable(j);
					// Level numbers are 1-based on the server and must lie within the stage's
					// configured count, so level 2 lands in levelsData[1].
					MapLevelData levelData = data.levelsData[level.GetInt(0) - 1];
					levelData.levelScore = level.GetInt(1);
					levelData.isPassed = level.GetInt(2) != 0;
				}
				stagesData[stageId] = data;
			}
		}

		public XList GetXList()
		{
			XList stages = new XList();
			foreach (KeyValuePair<string, StageData> pair in stagesData)
			{
				XList levels = new XList();
				for (int i = 0; i < pair.Value.levelsData.Length; i++)
				{
					MapLevelData level = pair.Value.levelsData[i];
					// For example, slots {0,false}, {120,true}, {0,false} write the single entry
					// {2, 120, 1}.
					if (level.isPassed || level.levelScore != 0)
					{
						levels.AddTable(new XTable().AsInt(0, i + 1).AsInt(1, level.levelScore).AsInt(2, level.isPassed ? 1 : 0));
					}
				}
				stages.AddTable(new XTable().AsString(0, pair.Key).AsInt(1, pair.Value.isOpened ? 1 : 0)
					.AsInt(2, pair.Value.winLevels).AsList(3, levels));
			}
			return stages;
		}
	}
}
