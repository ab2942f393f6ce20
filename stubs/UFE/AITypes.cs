// Stand-in for UFE's AI add-on data types (AIInfo assets, rules, instruction sets) and its CloneObject helper.
using System;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

public class AIInfo : ScriptableObject
{
    public AIRulesGenerator rulesGenerator = new AIRulesGenerator();
    public AIAdvancedOptions advancedOptions = new AIAdvancedOptions();
}

[Serializable]
public class AIRulesGenerator
{
    public bool autoMove;
    public bool restOnLocation;
    public CharacterDistance preferableCombatDistance;
    public int moveFrequency;
    public bool autoJump;
    public int jumpBackFrequency;
    public int jumpStraightFrequency;
    public int jumpForwardFrequency;
    public bool autoAttack;
    public bool obeyPreferableDistances;
    public int attackFrequency;
    public bool autoBlock;
    public bool obeyHitType;
    public int standBlockAccuracy;
    public int crouchBlockAccuracy;
    public int jumpBlockAccuracy;
}

public enum CharacterDistance
{
    VeryClose,
    Close
}

[Serializable]
public class AIInstructionsSet
{
    public AIBehavior behavior;
    public AIInfo aiInfo;
}

public enum AIBehavior
{
    Balanced
}

public enum AIDesirability
{
    TheWorstOption
}

public enum AIAttackDesirabilityCalculation
{
    Max
}

public enum AIBoolean
{
}

[Serializable]
public class AICondition
{
}

public static class CloneObject
{
    /// <summary>
    /// serialized: a deep copy through JSON; otherwise a shallow member-wise copy.
    /// </summary>
    public static object Clone(object target, bool serialized)
    {
        if (target == null)
            return null;
        if (serialized)
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(target), target.GetType());
        MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        return memberwiseClone.Invoke(target, null);
    }
}
