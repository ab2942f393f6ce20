using System;
using System.Reflection;
using Fennec.Client.XDO;
using Newtonsoft.Json;

namespace FENLEDEX
{
	/// <summary>
	/// Features the server can switch off, and the AI settings (AI_Config JSON) per difficulty. The
	/// defaults have every feature on. On the server: a map keyed by these member names.
	/// </summary>
	public class SettingsInfo
	{
		public bool Facebook = true;
		public bool RedemptionAndroid = true;
		public bool SettingsMenu = true;
		public bool UpgradeMenu = true;
		public bool Stage1 = true;
		public bool Stage2 = true;
		public bool Stage3 = true;
		public bool Stage4 = true;
		public string AI_Level_VeryEasy = DefaultAI(0);
		public string AI_Level_Easy = DefaultAI(1);
		public string AI_Level_Normal = DefaultAI(2);
		public string AI_Level_Hard = DefaultAI(3);
		public string AI_Level_VeryHard = DefaultAI(4);

		public SettingsInfo()
		{
		}

		/// <summary>
		/// Members the map does not name keep their defaults.
		/// </summary>
		public SettingsInfo(XMap map)
		{
			foreach (FieldInfo field in typeof(SettingsInfo).GetFields())
			{
				object value = map.Get(field.Name);
				if (value != null)
				{
					field.SetValue(this, Convert.ChangeType(value, field.FieldType));
				}
			}
		}

		/// <summary>
		/// level 0 (very easy) .. 4 (very hard): harder AIs attack and block more often and decide
		/// faster.
		/// </summary>
		private static string DefaultAI(int level)
		{
			AI_Config config = new AI_Config();
			config.predefined_rules.auto_move.move_frequency = 3 + level;
			config.predefined_rules.auto_jump.jump_back_frequency = 1;
			config.predefined_rules.auto_jump.jump_straight_frequency = 1;
			config.predefined_rules.auto_jump.jump_forward_frequency = 1;
			config.predefined_rules.auto_attack.attack_frequency = 2 + 2 * level;
			config.predefined_rules.auto_block.stand_block_frequency = 10 + 20 * level;
			config.predefined_rules.auto_block.crouch_block_frequency = 5 + 10 * level;
			config.predefined_rules.auto_block.jump_block_frequency = 5 + 10 * level;
			config.advanced_options.intervals.time_between_decisions = (6 - level) / 10f;
			config.advanced_options.intervals.time_between_actions = (6 - level) / 20f;
			config.advanced_options.intervals.directional_padding = 0.1f;
			config.advanced_options.behaviour.rule_compliance = (5 + level) / 10f;
			config.advanced_options.behaviour.aggressiveness = (2 + 2 * level) / 10f;
			config.advanced_options.behaviour.combo_efficiency = (1 + 2 * level) / 10f;
			return JsonConvert.SerializeObject(config);
		}
	}
}
