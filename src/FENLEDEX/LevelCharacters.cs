using System.Collections.Generic;
using Fennec.Client.XDO;

namespace FENLEDEX
{
	/// <summary>
	/// The character catalogue by id. A server update is a list of {0 id, 1 CharacterData} where a
	/// missing character means "delete" (a null value here).
	/// </summary>
	public class LevelCharacters
	{
		public Dictionary<string, CharacterData> characters = new Dictionary<string, CharacterData>();

		public LevelCharacters()
		{
		}

		public LevelCharacters(XList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				XTable entry = list.GetTable(i);
				XTable character = entry.GetTable(1);
				characters[entry.GetString(0)] = character == null ? null : new CharacterData(character);
			}
		}

		/// <summary>
		/// {0 id, 1 version} for every character held, so the server sends only newer ones.
		/// </summary>
		public XList GetVersions()
		{
			XList versions = new XList();
			foreach (KeyValuePair<string, CharacterData> pair in characters)
			{
				versions.AddTable(new XTable().AsString(0, pair.Key).AsInt(1, pair.Value.version));
			}
			return versions;
		}
	}
}
