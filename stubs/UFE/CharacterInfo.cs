// Stand-in for UFE's CharacterInfo: a fighter's data; the game's CharacterManager fills it.
using UnityEngine;

public class CharacterInfo : ScriptableObject
{
    public string characterName;
    public string characterId;
    public float lifePoints;
    public float currentLifePoints;
    public float currentGaugePoints;
    public float maxEnergyPoints = 3f;
    /// <summary>Life taken by one punch or kick of this fighter.</summary>
    public float damage;
    /// <summary>Damage of super-punch levels 1..3; 0 where the level is locked.</summary>
    public int[] superPunchDamage = new int[3];
    public AIInstructionsSet[] aiInstructionsSet;
    public GameObject characterPrefab;
}
