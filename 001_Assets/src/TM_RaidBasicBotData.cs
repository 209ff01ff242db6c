/*
 * Holds one raid bot's chart entry: its experience, a random localized name, and up to ten gear
 * parts with their grades. Load reads these from JSON. UpdateINFO must run after Load, because it
 * builds the bot's skills and gear items from that data.
 */
using UnityEngine;
using M4NetCommon;
using System.Collections.Generic;

public class TM_RaidBasicBotData : TM_ChartData
{
	protected long m_lExp = 0;
	protected string m_strBotName = string.Empty;

	protected List<TM_GearItem> m_vITEMs = new List<TM_GearItem>();
	protected List<TM_CharSkillBase> m_vSKILLs = new List<TM_CharSkillBase>();
	protected List<int> m_iGEARIDs = new List<int>();
	protected List<TM_ItemGradeType> m_eGEARGRADEs = new List<TM_ItemGradeType>();

	#region update variable
	/// <summary>
	/// Rows are picked by m_iID; row 0 is null, so only IDs 1 to 3 have name keys.
	/// </summary>
	string[][] m_strNameKEYs = new string[][]
	{
	 	null,
	 	new string[]{ "text_key_raid_bot_name_00","text_key_raid_bot_name_01" ,"text_key_raid_bot_name_02", "text_key_raid_bot_name_03"
	 		, "text_key_raid_bot_name_04", "text_key_raid_bot_name_05", "text_key_raid_bot_name_06", "text_key_raid_bot_name_07" }, 
		new string[]{ "text_key_raid_bot_name_000","text_key_raid_bot_name_001","text_key_raid_bot_name_002","text_key_raid_bot_name_003" }, 
		new string[]{ "text_key_raid_bot_name_00","text_key_raid_bot_name_01" ,"text_key_raid_bot_name_02", "text_key_raid_bot_name_03"
			, "text_key_raid_bot_name_04", "text_key_raid_bot_name_05", "text_key_raid_bot_name_06", "text_key_raid_bot_name_07" }
	};
	#endregion
	
	public TM_RaidBasicBotData()
		: base()
	{
	}

	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);

		// Random.Range with int bounds excludes the upper bound, so any key in the row can be
		// picked, and a new name is rolled on every Load.
		m_strBotName = Localization.Get(m_strNameKEYs[m_iID][Random.Range(0, m_strNameKEYs[m_iID].Length)]);
		m_lExp = TM_JSONCtrl.GetLONG(vNode, "lExp", 0);
		// The lists are cleared so that a repeated Load replaces the ten entries instead of
		// appending.
		m_iGEARIDs.Clear();
		m_eGEARGRADEs.Clear();
		for (int i = 0; i < 10; i++)
		{
			// Reads the keys iPart0 to iPart9 and btGrade0 to btGrade9. A missing key gives 0,
			// which UpdateINFO skips as an empty part.
			m_iGEARIDs.Add(TM_JSONCtrl.GetINT(vNode, string.Concat("iPart", i), 0));
			m_eGEARGRADEs.Add((TM_ItemGradeType)TM_JSONCtrl.GetBYTE(vNode, string.Concat("btGrade", i), 0));
		}
	}

	public void UpdateINFO(Dictionary<int, TM_ChartData> vSKILLDATAs)
	{
		TM_LevelData vLevelData = TM_LevelData.ExpToLevelData(m_lExp);
		// The bot's ID doubles as its class type.
		TM_ClassData vClassData = TM_ClassData.GetClassData((TM_ClassType)m_iID);

		m_vSKILLs.Clear();
		m_vITEMs.Clear();

		foreach (TM_CharSkillData vSkillData in vSKILLDATAs.Values)
		{
			if (vSkillData == null) { continue; }
			// Only skills whose class code matches the bot's class are built.
			if (vClassData.CheckClassCode(vSkillData.a_iClassCode))
			{
				TM_CharSkillBase vSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(vSkillData);
				if (vSkill != null && vSkill.a_vCharSkillData != null && 
					vSkill.a_vCharSkillData.a_vSkillLevelData != null && vSkill.a_IsLearning)
				{
					int iLevel = 1;
					// Keeps the level of the last entry reached before one needs a higher
					// character level. For example, with entries needing levels 1, 10 and 20 and a
					// bot at 15, the second entry's level is used. Skills start at level 1.
					foreach (TM_CharSkillLevelData vLevel in vSkill.a_vCharSkillData.a_vSkillLevelData)
					{
						if (vLevel.a_iNeedCharLevel > vLevelData.a_iLevel)
						{ break; }
						iLevel = vLevel.a_iLevel;
					}
					// Only the first a_iUseStatCount level slots are set.
					for (int j = 0; j < vSkill.a_vCharSkillData.a_iUseStatCount; j++)
					{
						vSkill.a_iSkillLevel[j] = iLevel;
					}
					vSkill.UpdateSTATs();
					m_vSKILLs.Add(vSkill);
				}
			}
		}

		for (int j = 0; j < m_iGEARIDs.Count; j++)
		{
			// A part ID of zero or less marks an empty slot.
			if (m_iGEARIDs[j] <= 0)
				continue;

			TM_GearItem vGear = TM_ItemBase.CreateItem<TM_GearItem>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, m_iGEARIDs[j]));
			if (vGear == null)
				continue;

			// The grade list holds the same slot index as the ID list, because Load fills both in
			// one loop.
			vGear.a_eGrade = m_eGEARGRADEs[j];
			vGear.UpdateSTATs();

			m_vITEMs.Add(vGear);
		}
	}

	#region
	public long a_lExp
	{
		get { return m_lExp; }
	}
	public string a_strRaidBasicBotName
	{
		get { return m_strBotName; }
	}
	public TM_GearItem[] a_vITEMs
	{
		// Built from the list filled by UpdateINFO, so it is empty until that call.
		get { return TM_Util.ListToArray<TM_GearItem>(m_vITEMs); }
	}
	public TM_CharSkillBase[] a_vSKILLs
	{
		get { return TM_Util.ListToArray<TM_CharSkillBase>(m_vSKILLs); }
	}
	#endregion
}
