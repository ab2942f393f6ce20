using System.Collections.Generic;
using FENLEDEX;

namespace FENLEDEX
{
	/// <summary>
	/// Простые данные для хранения в памяти игровых настроек гачи.
	/// </summary>
	public class GachaData
	{
		public int totalBalansCoef;
		
		public List<Gacha> gachaList = new List<Gacha>();
		public List<int> averageSP_per_Levels = new List<int>();
		public List<int> gold_per_Levels = new List<int>();
		public List<List<int>> first_stage_SP_Types = new List<List<int>>();
		public List<List<int>> other_stage_SP_Types = new List<List<int>>();
		
		public enum GachaType
		{
			skillPoints,
			gold,
		}
	}

	/// <summary>
	/// Простые данные для хранения в памяти игровых настроек гачи.
	/// </summary>
	public class Gacha
	{
		public int balansCoef;
		public GachaData.GachaType type;
		public SkillPointType spType;
		/// <summary>
		/// Created with three entries.
		/// </summary>
		public int[] likelihoods = new int[3];
	}

	/// <summary>
	/// Простые данные для хранения в памяти визуальных аспектов для гачи.
	/// </summary>
	public class GachaVisualData
	{
		/// <summary>
		/// Passed to GachaWinIcon.Init together with value by GachaButton.CreateIcon.
		/// </summary>
		public UnityEngine.Sprite icon;
		public string value;
		
		public GachaVisualData(UnityEngine.Sprite _icon, string _value) 
		{
			icon = _icon;
			value = _value;
		}
	}
}
