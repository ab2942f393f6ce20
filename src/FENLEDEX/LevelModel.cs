namespace FENLEDEX
{
	/// <summary>
	/// A level's stage view (Resources path), its [left, right] boundaries and its map icon name.
	/// </summary>
	public class LevelModel
	{
		public string prefabName;
		public float[] boundaries;
		public string mapIcon;
	}
}
