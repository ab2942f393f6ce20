/*
 * Holds the settings of one opponent AI difficulty as a tree of plain classes that JSON text maps
 * onto member by member. SettingsInfo.DefaultAI builds one and serializes it, and AIManager reads
 * one back and copies it onto the UFE AIInfo. Every section is created by its field initializer,
 * so a fresh instance can be written to at any depth without null checks.
 */
namespace FENLEDEX
{
	/// <summary>
	/// One AI difficulty's settings, held as JSON in SettingsInfo; AIManager copies them onto the
	/// UFE AIInfo. The member names are the JSON names.
	/// </summary>
	public class AI_Config
	{
		/// <summary>
		/// The field initializers also serve as the values for anything the JSON leaves out, so a
		/// settings string that lacks a section or a member keeps these defaults.
		/// </summary>
		public PredefinedRules predefined_rules = new PredefinedRules();
		public AdvancedOptions advanced_options = new AdvancedOptions();

		public class PredefinedRules
		{
			public AutoMove auto_move = new AutoMove();
			public AutoJump auto_jump = new AutoJump();
			public AutoAttack auto_attack = new AutoAttack();
			public AutoBlock auto_block = new AutoBlock();
		}

		public class AutoMove
		{
			public bool enabled = true;
			public bool rest_on_location;
			public CharacterDistance preferable_distance = CharacterDistance.Close;
			public int move_frequency;
		}

		public class AutoJump
		{
			public bool enabled = true;
			public int jump_back_frequency;
			public int jump_straight_frequency;
			public int jump_forward_frequency;
		}

		public class AutoAttack
		{
			public bool enabled = true;
			public bool use_range_filters = true;
			public int attack_frequency;
		}

		public class AutoBlock
		{
			public bool enabled = true;
			public bool use_hit_type_filters;
			public int stand_block_frequency;
			public int crouch_block_frequency;
			public int jump_block_frequency;
		}

		public class AdvancedOptions
		{
			public Intervals intervals = new Intervals();
			public Behaviour behaviour = new Behaviour();
		}

		public class Intervals
		{
			public float time_between_decisions;
			public float time_between_actions;
			public float directional_padding;
		}

		public class Behaviour
		{
			public float rule_compliance;
			public float aggressiveness;
			public float combo_efficiency;
		}
	}
}
