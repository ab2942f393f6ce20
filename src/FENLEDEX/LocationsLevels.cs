using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// Levels by id. A server update is a list of {0 id, 1 LevelData} where a missing level means
	/// "delete" (a null value here).
	/// </summary>
	public class LocationsLevels
	{
		public Dictionary<string, LevelData> levels = new Dictionary<string, LevelData>();

		public LocationsLevels()
		{
		}

		public LocationsLevels(XList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				XTable entry = list.GetTable(i);
				XTable level = entry.GetTable(1);
				levels[entry.GetString(0)] = level == null ? null : new LevelData(level);
			}
		}

		/// <summary>
		/// {0 id, 1 version} for every level held, so the server sends only newer ones.
		/// </summary>
		public XList GetVersions()
		{
			XList versions = new XList();
			foreach (KeyValuePair<string, LevelData> pair in levels)
			{
				versions.AddTable(new XTable().AsString(0, pair.Key).AsInt(1, pair.Value.version));
			}
			return versions;
		}
	}
}
