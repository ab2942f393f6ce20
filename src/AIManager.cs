/*
 * Supplies a character's AI tuning for a chosen difficulty. The first constructor call fills two
 * static maps: one from each difficulty level to a resource name, and one that caches loaded
 * AIInfo assets. SetAI loads the asset for a level once and overwrites its tuning from a JSON
 * string held in local settings for that level. It then caches the asset and attaches it to the
 * character as its single instruction set. Later calls for the same level reuse the cached,
 * already overwritten asset without reading settings again.
 */
using UnityEngine;
using System.Collections.Generic;
using FENLEDEX;
using Newtonsoft.Json;
using System;

public class AIManager {

	/// <summary>
	/// Maps each difficulty level to the resource path loaded for it; being static and filled once,
	/// it is shared by every instance.
	/// </summary>
	static Dictionary<AIDifficultyLevel, string> configs;
	private static Dictionary<AIDifficultyLevel, AIInfo> cachableAI;

	/// <summary>
	/// The null check makes the map filling run only once, so constructing further instances does
	/// not clear the cache of loaded assets.
	/// </summary>
	public AIManager() {
		if (configs != null) 
			return;

		configs = new Dictionary<AIDifficultyLevel, string> ();
		cachableAI = new Dictionary<AIDifficultyLevel, AIInfo> ();

		configs [AIDifficultyLevel.VERY_EASY] = "AI_VeryEasy";
		configs [AIDifficultyLevel.EASY] = "AI_Easy";
		configs [AIDifficultyLevel.NORMAL] = "AI_Normal";
		configs [AIDifficultyLevel.HARD] = "AI_Hard";
		configs [AIDifficultyLevel.VERY_HARD] = "AI_VeryHard";
	}

	private static AIManager mInstance = null;

	/// <summary>
	/// Creates the shared instance lazily on first access, with no locking.
	/// </summary>
	public static AIManager Instance {
		get {
			if (mInstance == null) {
				mInstance = new AIManager ();
			}
			return mInstance;
		}
	}
	

	public void SetAI (CharacterInfo characterInfo, AIDifficultyLevel aiLevel)
	{
		AIInfo ai;
		// On a cache hit the asset already carries the settings values applied when it was first
		// loaded.
		if (cachableAI.ContainsKey(aiLevel)) {
			ai = cachableAI[aiLevel];				
		} else {
			// A level with no entry in configs throws here; the constructor registers the five
			// levels listed above.
			ai = Resources.Load<AIInfo> (configs [aiLevel]);		
			// The asset is cached before the settings are applied, so if applying them fails
			// partway, the partly updated asset stays cached and is reused on later calls.
			cachableAI [aiLevel] = ai;	
			// Any failure while reading or applying the settings JSON is only logged, and the
			// character still gets the asset with whatever values it holds.
			try {
				SetAIDataFromServer (ai, aiLevel);
			}
			catch (Exception) {
				Debug.LogError ("!!!! SetAI Error");
			}
		}

		// Replaces any existing instruction sets with exactly one, using Balanced behaviour.
		characterInfo.aiInstructionsSet = new AIInstructionsSet[]{ new AIInstructionsSet () };
		characterInfo.aiInstructionsSet [0].behavior = AIBehavior.Balanced;

		characterInfo.aiInstructionsSet [0].aiInfo = ai;
	}
	

	/// <summary>
	/// Copies values from the level's JSON configuration into the asset's rule generator and
	/// advanced options, changing the shared loaded asset in place.
	/// </summary>
	private void SetAIDataFromServer (AIInfo aiInfo, AIDifficultyLevel aiLevel)
	{
		SettingsInfo si = LocalStorage.Instance.settingsInfo;		
		// Builds a lookup from each level to its settings string so the requested one can be
		// picked by key.
		Dictionary<AIDifficultyLevel, string> jsonStr = new Dictionary<AIDifficultyLevel, string>();
		jsonStr.Add (AIDifficultyLevel.VERY_EASY, si.AI_Level_VeryEasy);
		jsonStr.Add (AIDifficultyLevel.EASY, si.AI_Level_Easy);
		jsonStr.Add (AIDifficultyLevel.NORMAL, si.AI_Level_Normal);
		jsonStr.Add (AIDifficultyLevel.HARD, si.AI_Level_Hard);
		jsonStr.Add (AIDifficultyLevel.VERY_HARD, si.AI_Level_VeryHard);
		
		string aiStr = jsonStr[aiLevel];
		// A null or malformed string makes deserialization or the member accesses below throw,
		// which SetAI catches and logs.
		AI_Config aiConfig = JsonConvert.DeserializeObject<AI_Config> (aiStr);
		aiInfo.rulesGenerator.autoMove = aiConfig.predefined_rules.auto_move.enabled;
		aiInfo.rulesGenerator.restOnLocation = aiConfig.predefined_rules.auto_move.rest_on_location; 
		aiInfo.rulesGenerator.preferableCombatDistance = aiConfig.predefined_rules.auto_move.preferable_distance;
		aiInfo.rulesGenerator.moveFrequency = aiConfig.predefined_rules.auto_move.move_frequency; 
		aiInfo.rulesGenerator.autoJump = aiConfig.predefined_rules.auto_jump.enabled;
		aiInfo.rulesGenerator.jumpBackFrequency = aiConfig.predefined_rules.auto_jump.jump_back_frequency; 
		aiInfo.rulesGenerator.jumpStraightFrequency = aiConfig.predefined_rules.auto_jump.jump_straight_frequency; 
		aiInfo.rulesGenerator.jumpForwardFrequency = aiConfig.predefined_rules.auto_jump.jump_forward_frequency; 
		
		aiInfo.rulesGenerator.autoAttack = aiConfig.predefined_rules.auto_attack.enabled;
		aiInfo.rulesGenerator.obeyPreferableDistances = aiConfig.predefined_rules.auto_attack.use_range_filters; 
		aiInfo.rulesGenerator.attackFrequency = aiConfig.predefined_rules.auto_attack.attack_frequency; 

		aiInfo.rulesGenerator.autoBlock= aiConfig.predefined_rules.auto_block.enabled;
		aiInfo.rulesGenerator.obeyHitType = aiConfig.predefined_rules.auto_block.use_hit_type_filters; 
		aiInfo.rulesGenerator.standBlockAccuracy = aiConfig.predefined_rules.auto_block.stand_block_frequency; 
		aiInfo.rulesGenerator.crouchBlockAccuracy = aiConfig.predefined_rules.auto_block.crouch_block_frequency; 
		aiInfo.rulesGenerator.jumpBlockAccuracy = aiConfig.predefined_rules.auto_block.jump_block_frequency; 
		
		aiInfo.advancedOptions.timeBetweenDecisions = aiConfig.advanced_options.intervals.time_between_decisions;
		aiInfo.advancedOptions.timeBetweenActions = aiConfig.advanced_options.intervals.time_between_actions;
		// The config's directional_padding value feeds movementDuration.
		aiInfo.advancedOptions.movementDuration = aiConfig.advanced_options.intervals.directional_padding;
		
		aiInfo.advancedOptions.ruleCompliance = aiConfig.advanced_options.behaviour.rule_compliance;
		aiInfo.advancedOptions.aggressiveness = aiConfig.advanced_options.behaviour.aggressiveness;
		aiInfo.advancedOptions.comboEfficiency = aiConfig.advanced_options.behaviour.combo_efficiency;
		// Default desirability is fixed here rather than read from the config.
		aiInfo.advancedOptions.defaultDesirability = AIDesirability.TheWorstOption;
	}
}
