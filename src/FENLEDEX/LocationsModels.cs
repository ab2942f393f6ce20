/*
 * Holds LevelModel entries (stage view, boundaries, map icon) by string key.
 */
using System.Collections.Generic;

namespace FENLEDEX
{
	public class LocationsModels
	{
		public Dictionary<string, LevelModel> levelsModels;
	}
}
