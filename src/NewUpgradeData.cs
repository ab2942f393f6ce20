using UnityEngine;

/// <summary>
/// What the "upgrade finished" pop-up shows. blockType FightStyle is a weapon upgrade; starsCount
/// -1 hides the stars; superPunchStageIndex is 0-based (tier 1 is 0).
/// </summary>
public class NewUpgradeData
{
    public BlockIconType blockType;
    public int level;
    public int prevHealth;
    public int nextHealth;
    public int prevDamage;
    public int nextDamage;
    public int starsCount;
    public Sprite itemIcon;
    public int styleIndex;
    public int superPunchStageIndex;
    public string characterId;
}
