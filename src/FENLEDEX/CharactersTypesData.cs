using CodeStage.AntiCheat.ObscuredTypes;

namespace FENLEDEX
{
	/// <summary>
	/// A hero's pictures (Resources paths) and the map level whose first win unlocks the hero.
	/// </summary>
	public class CharactersTypesData
	{
		public string lobbyPicture;
		public ObscuredString style1WeaponPic;
		public ObscuredString style2WeaponPic;
		public string openCharPick;
		public int availableFromStage;
		public int availableFromLevel;
	}
}
