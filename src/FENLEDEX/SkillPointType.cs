namespace FENLEDEX
{
	/// <summary>
	/// Skill point kinds. The names are the skill point keys and sprite prefixes ("SP1_Icon"); stage n
	/// of the map gives SP n.
	/// </summary>
	public enum SkillPointType : byte
	{
		SP1,
		SP2,
		SP3,
		SP4
	}
}
