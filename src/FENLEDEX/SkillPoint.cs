using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// The player's balance of one skill point type. JSON uses the constructor's parameter names.
	/// </summary>
	public class SkillPoint
	{
		public string type;
		public ObscuredInt count;

		public SkillPoint(string type, int count)
		{
			this.type = type;
			this.count = count;
		}
	}
}
