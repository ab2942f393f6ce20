/// <summary>
/// Kinds of upgrade slot. Stored as an int in push entries and written by name in block keys, so
/// the order is fixed.
/// </summary>
public enum BlockIconType
{
    SuperPunch = 0,
    Weapon = 1,
    FightStyle = 2
}
