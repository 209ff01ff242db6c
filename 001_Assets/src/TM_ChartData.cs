/*
 * Defines chart row types read from JSON. The base class maps a chart type to a fresh row object,
 * reads its ID and lets a table register it, and each subclass extends Load with its own keys.
 * Class rows and level rows also have ArrangeData steps that read other charts through the global
 * chart manager, so those charts must be loaded first. Formula rows are stored under stat type
 * plus one, and their static helpers fetch one such row and read its parameter array, falling back
 * to a fixed value when the row is missing. Level rows share static state: the highest loaded ID
 * and an array of cumulative experience totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class TM_ChartData
{
	////////////////////////////////////////////////////////////////////////////////
	//	Fields.
	//	
	protected TM_ChartData[][] m_vTriggers;
	protected int m_iID;
	

	////////////////////////////////////////////////////////////////////////////////
	//	Constructor / Descructor
	//	
	public TM_ChartData(){}
	

	////////////////////////////////////////////////////////////////////////////////
	//	Main Functions
	//
	public static TM_ChartData CreateChartData(TM_ChartType eChartType)
	{
		switch(eChartType)
		{
			case TM_ChartType.MissionCondition : return new TM_MissionConditionData();
			case TM_ChartType.Mission : return new TM_MissionData();
			case TM_ChartType.CharSkillLevel : return new TM_CharSkillLevelData();
			case TM_ChartType.SpawnGroup : return new TM_SpawnGroupData();
			case TM_ChartType.UnitSkill : return new TM_UnitSkillData();
			case TM_ChartType.Boost : return new TM_BoostData();
			case TM_ChartType.Resource : return new TM_ResourceData();
			case TM_ChartType.ItemReinforce : return new TM_ItemReinforceData();
			case TM_ChartType.ChemiGrade : return new TM_ChemiGradeData();
			case TM_ChartType.ItemCategory : return new TM_ItemCategoryData();
			case TM_ChartType.ItemChemi : return new TM_ItemChemiData();
	        case TM_ChartType.ItemOption: return new TM_ItemOptionData();
			case TM_ChartType.ItemGroup : return new TM_ItemGroupData();
            case TM_ChartType.ItemGrade: return new TM_ItemGradeData();
			case TM_ChartType.CharSkill : return new TM_CharSkillData();
			case TM_ChartType.CoreLevel : return new TM_CoreLevelData();
			case TM_ChartType.InvenLevel : return new TM_InvenLevelData();
			case TM_ChartType.FX : return new TM_FXData();
			case TM_ChartType.Formula : return new TM_FormulaData();
			case TM_ChartType.ItemExt : return new TM_ItemExtData();
			case TM_ChartType.Chapter : return new TM_ChapterData();
			case TM_ChartType.LocalStart : return new TM_TriggerData();
			case TM_ChartType.Action : return new TM_ActionData();
			case TM_ChartType.Level : return new TM_LevelData();
			case TM_ChartType.Stage : return new TM_StageData();
			case TM_ChartType.BotData: return new TM_StageBotData();
			case TM_ChartType.BattleFieldData: return new TM_BattleFieldData();
			case TM_ChartType.Spawn : return new TM_SpawnData();
			case TM_ChartType.GlobalStart : return new TM_ClassData();
			case TM_ChartType.Unit : return new TM_UnitData();
			case TM_ChartType.Item : return new TM_ItemData();
			case TM_ChartType.AI : return new TM_AIData();
			case TM_ChartType.Message : return new TM_MessageData();
			case TM_ChartType.Showoff: return new TM_ShowoffData();
			case TM_ChartType.ArenaReward: return new TM_1vs1ArenaRewardData();
			case TM_ChartType.Tutorial: return new TM_TutorialData();
			case TM_ChartType.GuildBasic: return new TM_GuildBasicData();
			case TM_ChartType.GuildSymbolColor: return new TM_GuildSymbolColorData();
			case TM_ChartType.GuildSymbolMark: return new TM_GuildSymbolMarkData();
			case TM_ChartType.GuildSymbolFrame: return new TM_GuildSymbolFrameData();
			case TM_ChartType.GuildRecruitRegion: return new TM_GuildRecruitRegionData();
			case TM_ChartType.GuildRecruitLevel: return new TM_GuildRecruitLevelData();
			case TM_ChartType.GuildRecruitType: return new TM_GuildRecruitTypeData();
			case TM_ChartType.GuildGrade: return new TM_GuildGradeData();
			case TM_ChartType.GuildPosition: return new TM_GuildPositionData();
			case TM_ChartType.GuildExpMethod: return new TM_GuildExpMethodData();
			case TM_ChartType.GuildTerritoryBasic: return new TM_GuildTerritoryBasicData();
			case TM_ChartType.GuildTerritoryMap: return new TM_GuildTerritoryMapData();
			case TM_ChartType.GuildSkill: return new TM_GuildSkillData();
			case TM_ChartType.GuildTerritoyReward: return new TM_GuildTerritoryRewardData();
			case TM_ChartType.GuildTier: return new TM_GuildTierData();
			case TM_ChartType.RaidHelper: return new TM_RaidHelperData();
			case TM_ChartType.BannerGuide: return new TM_BannerGuideData();
			case TM_ChartType.ChemiPackage: return new TM_ChemiPackage();
			default : return null;
		}
	}

	
	public TM_TriggerData[] GetTriggers(TM_TriggerType eType)
	{
		// Returns null when no trigger table exists, when the type index is past its end, or when
		// the inner array is not a TM_TriggerData[].
		return m_vTriggers == null || m_vTriggers.Length <= (int)eType ? null : m_vTriggers[(int)eType] as TM_TriggerData[];
	}

	public TM_TriggerData[][] a_vTriggers { get { return m_vTriggers as TM_TriggerData[][]; } set { m_vTriggers = value; } }

	public virtual void RegData(TM_ChartDB vDB)
	{
		// Only positive IDs are pushed, so a row whose ID stayed at 0 is dropped.
		if( m_iID > 0 ) vDB.PushData( this );
	}

	public virtual void Load(JSONNode vNode)
	{
		// The current ID is passed as the fallback for a missing key.
		m_iID = TM_JSONCtrl.GetINT(vNode, "iID", m_iID);
	}	

	public int a_iID { get { return m_iID; } }
}


public class TM_UnitBaseData : TM_ChartData
{
	protected string m_strUIIcon = null;
	protected string m_strNameKey = null;
	protected string m_strDetailInfoKey = string.Empty;
	protected string m_strModel = null;
	protected string m_strSculptureModel = null;
	protected float m_fRecoverDelay = -1.0f;
	protected float m_fRange = 0.0f;
	protected float m_fScale = 1.0f;
	
	public TM_UnitBaseData() { }
	
	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		// Each float reader gets the field's current value as its fallback, which on a first load
		// is -1 delay, 0 range and 1 scale.
		m_fRecoverDelay = TM_JSONCtrl.GetFLOAT(vNode, "fRecoverDelay", m_fRecoverDelay);
		m_fRange = TM_JSONCtrl.GetFLOAT(vNode, "fRange", m_fRange);
		m_fScale = TM_JSONCtrl.GetFLOAT(vNode, "fScale", m_fScale);
		
		m_strUIIcon = TM_JSONCtrl.Get(vNode, "strUIIcon");
		m_strNameKey = TM_JSONCtrl.Get(vNode, "strNameKey");
		m_strDetailInfoKey = TM_JSONCtrl.Get(vNode, "strDetailInfoKey");
		m_strModel = TM_JSONCtrl.Get(vNode, "strModel");
		m_strSculptureModel = TM_JSONCtrl.Get(vNode, "strSculptureModel");
	}

	public virtual string a_strUIIcon { get { return m_strUIIcon; } }
	public virtual string a_strNameKey { get { return m_strNameKey; } }
	public virtual string a_strDetailInfoKey { get { return m_strDetailInfoKey; } }
	public virtual string a_strModel { get { return m_strModel; } }
	public virtual string a_strSculptureModel { get { return m_strSculptureModel; } }
	/// <summary>
	/// Base units report 0; TM_ClassData overrides this with its loaded value.
	/// </summary>
	public virtual float a_fLowHP { get { return 0.0f; } }
	public float a_fRecoverDelay { get { return m_fRecoverDelay; } }
	public float a_fRange { get { return m_fRange; } set { m_fRange = value; } }
	public float a_fScale { get { return m_fScale; } }
}

public class TM_ClassData : TM_UnitBaseData
{
	/// <summary>
	/// Bit flag for this class, computed in Load from the ID.
	/// </summary>
	protected int m_iClassCode = (int)TM_ClassType.burster;
	protected int[] m_vSkillIDs = null;
	protected TM_CharSkillData[] m_vSKILLs = null;
	/// <summary>
	/// Nine stat slots, filled from keys fStat0 to fStat8.
	/// </summary>
	protected float[] m_vSTATs = new float[9];
	protected int[] m_vParts = new int[(int)TM_GearType.End];
	protected TM_GearItem[] m_vGEARs = new TM_GearItem[(int)TM_GearType.End];
	protected TM_ItemGradeType[] m_vStartGrades = new TM_ItemGradeType[(int)TM_RefinementType.End];	
	protected float m_fLowHP = 0.0f;
	
	protected const int m_iStartItemGroupCount = 3;
	protected int[] m_vStartItemGroups = new int[m_iStartItemGroupCount];

	public TM_ClassData() {}
	
	public override void Load(JSONNode vNode)
	{
		base.Load( vNode );

		int iSkillCount = TM_JSONCtrl.GetINT(vNode, "iSkillCount", 0);
		// Reset here and then doubled once for each ID above 1 further down, so with a starting
		// value of 1, ID 4 ends as 8. The reset also keeps a repeated Load from multiplying the
		// previous code.
		m_iClassCode = (int)TM_ClassType.burster;
		// Skill IDs come from keys iSkill0 up to iSkillCount-1; a count of 0 or less leaves no
		// skill list.
		if( iSkillCount > 0 )
		{
			m_vSkillIDs = new int[iSkillCount];
			for(int i = 0; i < iSkillCount; ++i)
			{
				m_vSkillIDs[i] = TM_JSONCtrl.GetINT(vNode, "iSkill" + i, 0);
			}
		}
		else
		{
			m_vSkillIDs = null;
		}

		for(int i = 0; i < m_vSTATs.Length; ++i)
		{
			// The slot's current value is the fallback, so a missing key keeps what the slot
			// already held.
			m_vSTATs[i] = TM_JSONCtrl.GetFLOAT(vNode, "fStat"+i, m_vSTATs[i] );
		}
		
		for(int i = 0; i < (int)TM_GearType.End; ++i)
		{
			// One part ID per gear slot, from iPart0 onward, defaulting to 0.
			m_vParts[i] = TM_JSONCtrl.GetINT(vNode, "iPart"+i, 0);
		}
		
		for(int i = 0; i < (int)TM_RefinementType.End; ++i)
		{
			// Grades are read as bytes and cast to the grade enum, one per refinement type.
			m_vStartGrades[i] = (TM_ItemGradeType)TM_JSONCtrl.GetBYTE(vNode, "btGrade"+i, 0);	
		}
		
		for(int i = 0; i < m_iStartItemGroupCount; ++i)
		{
			// Exactly three start item group IDs, from iGroup0 to iGroup2.
			m_vStartItemGroups[i] =  TM_JSONCtrl.GetINT(vNode, "iGroup" + i, 0);
		}
		
		// 1, 2, 4, 8, 16, 32, 64, 128...
		for(int i = 1; i < m_iID; ++i) m_iClassCode *= 2;
		
		// Feeds the a_fLowHP override; other unit types report 0.
		m_fLowHP = TM_JSONCtrl.GetFLOAT(vNode, "fLowHP", 0.0f);
	}

	/// <summary>
	/// Run only after the Item and CharSkill charts are loaded, because the IDs are resolved
	/// through the global manager.
	/// </summary>
	public virtual void ArrangeData()
	{
		for(int i = 0; i < m_vParts.Length; ++i)
		{
			TM_ItemData vData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, (int)m_vParts[i]);
			// Whatever GetData returns for the slot's part ID is passed straight to CreateItem.
			m_vGEARs[i] = TM_ItemBase.CreateItem<TM_GearItem>(vData);
		}
		
		if( m_vSkillIDs != null && m_vSkillIDs.Length > 0 )
		{
			List<TM_CharSkillData> vSKILLs = new List<TM_CharSkillData>();
			for(int i = 0; i < m_vSkillIDs.Length; ++i)
			{
				TM_CharSkillData vSKILL = TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, m_vSkillIDs[i]);
				// Skill IDs with no matching row are dropped, so the skill array can be shorter
				// than the ID list.
				if( vSKILL != null ) vSKILLs.Add( vSKILL );
			}
			m_vSKILLs = TM_Util.ListToArray<TM_CharSkillData>(vSKILLs);
		}
	}
	
	public virtual TM_ItemGroupData PickStartItemGroupData()
	{
		// TM_Util.Random(3) picks the index into the three start group IDs.
		return TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, m_vStartItemGroups[TM_Util.Random(m_iStartItemGroupCount)] );
	}
	
	/// <summary>
	/// True when every bit of this class's code is set in the mask. Code 4 with mask 6 gives 4 and
	/// passes; with mask 3 it gives 0 and fails.
	/// </summary>
	public virtual bool CheckClassCode(int iClassCode) { return( (m_iClassCode & iClassCode) == m_iClassCode ) ? true : false; }

	////////////////////////////////////////////////////////////////////////////////
	//	Static Queries..
	//
	public static TM_ClassData GetClassData(TM_ClassType eClass) { return TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)eClass); }

	public TM_ItemGradeType[] a_vStartGrades { get { return m_vStartGrades; } }
	public TM_CharSkillData[] a_vSKILLs { get { return m_vSKILLs; } }
	public TM_GearItem[] a_vGEARs { get { return m_vGEARs; } }
	public float[] a_vSTATs { get { return m_vSTATs; } }
	public int[] a_vParts { get { return m_vParts; } }
	public int a_iClassCode { get { return m_iClassCode; } }
	public override float a_fLowHP { get { return m_fLowHP; } }
}


public class TM_FormulaData : TM_ChartData
{
	////////////////////////////////////////////////////////////////////////////////
	//	Consts.
	//	
	private const int m_iBasicRATE = 100;
	/// <summary>
	/// Localization keys indexed by stat type. Its length also bounds the IDs that CalcValue and
	/// the name and icon lookups accept.
	/// </summary>
	protected static string[] m_strStatName = new string[]
	{ // localization key used
"text_key_status_AP",
"text_key_status_DP",
"text_key_status_HP",
"text_key_status_AR",
"text_key_status_DR",
"text_key_status_AS",
"text_key_status_CriticalAR",
"text_key_status_CriticalDR",
"text_key_status_MS",
"text_key_status_CriticalAP",
"text_key_status_CriticalDP",
"text_key_status_ElementAP",
"text_key_status_ExtraAP",
"text_key_status_PierceAP",
"text_key_status_BloodAP",
"text_key_status_ElementDP",
"text_key_status_ExtraDP",
"text_key_status_PierceDP",
"text_key_status_BloodDP",
"text_key_status_Recover",
"text_key_status_ExtraHP",
"text_key_status_ExtraMS",
"text_key_status_ExtraAS",
"text_key_status_SS",
"text_key_status_SkillAP",
"text_key_status_SkillDP",
"text_key_status_ReflectAP",
"text_key_status_ReflectDP",
"text_key_status_KnockDownAP",
"text_key_status_DisorderAP",
"text_key_status_StunAP",
"text_key_status_KnockDownDP",
"text_key_status_DisorderDP",
"text_key_status_StunDP",
"text_key_status_pvpAP",
"text_key_status_pvpDP",
"text_key_status_pveAP",
"text_key_status_pveDP"};

	////////////////////////////////////////////////////////////////////////////////
	//	Fields.
	//	
	protected TM_StatType m_eBasicSTAT = TM_StatType.None;
	/// <summary>
	/// Rates indexed by refinement type, read from fEquipRate0 and fOptionRate0 onward with 0 as
	/// the fallback.
	/// </summary>
	protected float[] m_vEquipRate = new float[(int)TM_RefinementType.End];
	protected float[] m_vOptionRate = new float[(int)TM_RefinementType.End];
	
	/// <summary>
	/// Formula parameters from fParam0 up to the parameter count minus one. This stays null when
	/// the count is 0 or less, and the static helpers index into it directly.
	/// </summary>
	protected float[] m_vParam = null;
	protected float m_fCharRate = 0.0f;
	protected float m_fChemiRate = 0.0f;
	protected string m_strIcon = null;
	

	////////////////////////////////////////////////////////////////////////////////
	//	Constructor / Descructor
	//	
	public TM_FormulaData() { }
	

	////////////////////////////////////////////////////////////////////////////////
	//	Overrides
	//	
	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		byte btBasicSTAT = TM_JSONCtrl.GetBYTE(vNode, "btBasicStat", 0);
		m_strIcon = TM_JSONCtrl.Get(vNode, "strIcon");
		
		int iCount = TM_JSONCtrl.GetINT(vNode, "iParamCount", 0);
		if( iCount > 0 )
		{
			m_vParam = new float[iCount];
			for(int i = 0; i < iCount; ++i)
			{
				m_vParam[i] = TM_JSONCtrl.GetFLOAT(vNode, "fParam" + i, 0.0f);
			}
		}
		else
		{
			m_vParam = null;
		}	

		for(int i = 0; i < (int)TM_RefinementType.End; ++i)
		{
			m_vEquipRate[i] = TM_JSONCtrl.GetFLOAT(vNode, "fEquipRate" + i, 0.0f);
		}	

		for(int i = 0; i < (int)TM_RefinementType.End; ++i)
		{
			m_vOptionRate[i] = TM_JSONCtrl.GetFLOAT(vNode, "fOptionRate" + i, 0.0f);
		}		

		// A chart value of 1 maps to stat index 0, 2 to 1 and so on; 0 maps to 255.
		m_eBasicSTAT = (TM_StatType)( btBasicSTAT > 0 ? btBasicSTAT-1 : 255 );
		m_fCharRate = TM_JSONCtrl.GetFLOAT(vNode, "fCharRate", m_fCharRate);
		m_fChemiRate = TM_JSONCtrl.GetFLOAT(vNode, "fChemiRate", m_fChemiRate);
	}


	////////////////////////////////////////////////////////////////////////////////
	//	Queries..
	//	
	public virtual int CalcValue(float fBasic, float fRate, int iCoreLevel)
	{
		// IDs are stat type plus one, so valid IDs run from 1 to the number of stat name keys.
		if( m_iID < 1 || m_iID > m_strStatName.Length ) return 0; // invalid type

		switch( (TM_StatType)(m_iID-1) )
		{
			case TM_StatType.AP:
			case TM_StatType.DP: 
			case TM_StatType.HP:
			case TM_StatType.AL:
			case TM_StatType.DL:
			case TM_StatType.CriticalAL:
			case TM_StatType.CriticalDL:
			case TM_StatType.BasicCount:
			case TM_StatType.CriticalDP: 
			case TM_StatType.ElementAP: 
			case TM_StatType.ExtraAP: 
			case TM_StatType.PierceAP: 
			case TM_StatType.BloodAP: 
			case TM_StatType.ElementDP: 
			case TM_StatType.ExtraDP: 
			case TM_StatType.PierceDP: 
			case TM_StatType.BloodDP: 
			case TM_StatType.Recover:
			case TM_StatType.ExtraHP:
			case TM_StatType.pvpAP:
			case TM_StatType.pvpDP:
			case TM_StatType.pveAP:
			// Result is max(1, trunc(fRate × fBasic × (LC × BaseLevel + BaseValue))), with LC
			// taken from the core level. Rate 1, basic 2, LC 3, BaseLevel 0.5 and BaseValue 10
			// give 2 × 11.5 = 23.
			case TM_StatType.pveDP:				return Math.Max(1, (int)(fRate * fBasic * (TM_CoreLevelData.GetLC(iCoreLevel) * m_vParam[(int)TM_FormulaParamType.BaseLevel] + m_vParam[(int)TM_FormulaParamType.BaseValue]))); // basic formula		

		}
		// Stat types not listed above yield 0.
		return 0;
	}
		
	public static float GetImmotalTime()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.ImmotalTime );
		// The parameter array must have exactly ImmotalTime+1 entries; otherwise the time is 0.
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_ImmotalFormulaParamType.ImmotalTime + 1 ) ? vFORMULA.a_vParam[ (int)TM_ImmotalFormulaParamType.ImmotalTime ] : 0.0f;
	}
	
	public static float GetConsecutivelyExplorationWaittingTime()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.ConsecutivelyExplorationWaittingTime );
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_ConsecutivelyExplorationWaittingTimeFormulaParamType.WaittingTime + 1 ) ? vFORMULA.a_vParam[ (int)TM_ConsecutivelyExplorationWaittingTimeFormulaParamType.WaittingTime ] : 0.0f;
	}
	
	public static float GetSendGoldValue( TM_SendGoldParamType eParamType )
	{										// SendGoldInfo
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.SendGoldInfo );
		// Requires exactly End entries, so a length mismatch returns 0 for every parameter type.
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_SendGoldParamType.End ) ? vFORMULA.m_vParam[ (int)eParamType ] : 0.0f;
	}	
	
	public static float GetAfterEffectDebuffValue( TM_AfterEffectDebuffParamType eParamType )
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.AftereffectInfo );
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_AfterEffectDebuffParamType.End ) ? vFORMULA.m_vParam[ (int)eParamType ] : 0.0f;
	}
	
	public static float GetBattlefieldDiffcultyBtRate( TM_Difficulty eDifficulty )
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.BattlefieldDifficultyByRate );
		// Falls back to 1, leaving values unscaled, when the row is missing or does not have
		// exactly one rate per difficulty.
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_Difficulty.count ) ? vFORMULA.m_vParam[ (int)eDifficulty ] : 1.0f;
	}
	
	public static float GetSubjugateDiffcultyByRate( TM_Difficulty eDifficulty )
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.SubjugateDifficultyByRate );
		return ( vFORMULA != null && vFORMULA.m_vParam.Length == (int)TM_Difficulty.count ) ? vFORMULA.m_vParam[ (int)eDifficulty ] : 1.0f;
	}

	public static int GetArenaPlay_OdinPrice()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.ArenaData);
		if( vFORMULA != null )
			return (int)vFORMULA.m_vParam[(int)TM_ArenaData.PlayOdinPrice];
		// Fallback price when no ArenaData formula row exists.
		return 150;
	}
	
	public static float GetArenaMatchWaitTime()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.ArenaData);
		if( vFORMULA != null )
			return (int)vFORMULA.m_vParam[(int)TM_ArenaData.MacthWaitTime];
		return 5f;
	}
	
	public static float GetKeyschargingTime()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.KeyChargingTime);
		// Parameter 0 holds the charging time.
		if( vFORMULA != null )
			return vFORMULA.m_vParam[0];

		// 기본 생성시간 1시간
		return 3600;
	}

	public static float GetRewardRATE(TM_StageResult eResult)
	{
		// Only the first three result values have a parameter slot; higher results and a missing
		// row give 0.
		if( (int)eResult < 3 )
		{
			TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.RewardRate);
			if( vFORMULA != null )
				return vFORMULA.m_vParam[(int)eResult];
		}
		
		return 0f;
	}

	public static float GetRewardSpeed()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.StageRewardSpeed);
		if( vFORMULA != null )
			return vFORMULA.m_vParam[0];
		
		return 0f;
	}

	public static float GetRTDuelWattingTime()
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.RTDuelInviteREQTime);
		if( vFORMULA != null )
			return vFORMULA.m_vParam[0];
		
		return 0f;
	}
	
	public static string GetOptionRATEtoSTR(float fCurRate)
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.OptionRateLimit);
		if( vFORMULA == null ) return "C";
		
		// Thresholds in params 0 to 2 split rates into C, B, A and S. With thresholds 10, 20 and
		// 30, a rate of 25 is A and 30 is S.
		if( fCurRate < vFORMULA.m_vParam[0]) return "C";
        if( fCurRate >= vFORMULA.m_vParam[0] && fCurRate < vFORMULA.m_vParam[1]) return "B";
		else if( fCurRate >= vFORMULA.m_vParam[1] && fCurRate < vFORMULA.m_vParam[2]) return "A";	
		else if( fCurRate >= vFORMULA.m_vParam[2]) return "S";	
		
		return "C";
	}

    public static float GetOptionPerformanceRate()
    {
        TM_FormulaData vFORMULA = GetFormulaData(TM_StatType.OptionPerforRate);
        if( vFORMULA == null ) return 0.0f;

        // Draws a random float between param 0 and param 1 with Unity's Random.Range.
        return UnityEngine.Random.Range(vFORMULA.a_vParam[0], vFORMULA.a_vParam[1]);
    }

	public static int GetOptionRATEtoINDEX(float fCurRate)
	{
		TM_FormulaData vFORMULA = GetFormulaData( TM_StatType.OptionRateLimit);
		if( vFORMULA == null ) return 0;
		
		// Mirrors GetOptionRATEtoSTR, returning 0 to 3 for C to S.
		if( fCurRate < vFORMULA.m_vParam[0]) return 0;

		if( fCurRate >= vFORMULA.m_vParam[0] && fCurRate < vFORMULA.m_vParam[1]) return 1;
			else if( fCurRate >= vFORMULA.m_vParam[1] && fCurRate < vFORMULA.m_vParam[2]) return 2;	
			else if( fCurRate >= vFORMULA.m_vParam[2]) return 3;

		return 0;
	}

	public static float PickRANGE(TM_StatType eFormula, float fValue)
	{
		// Only the DI stat family is randomized; any other type returns the value unchanged.
		switch( eFormula )
		{
		case TM_StatType.DI:
		case TM_StatType.CriticalDI:
		case TM_StatType.ElementDI:
		case TM_StatType.PierceDI:
		case TM_StatType.BloodDI:
		case TM_StatType.ReflectDI:				
			break;
		default: return fValue;
		}

		TM_FormulaData vFORMULA = GetFormulaData( eFormula );
		// Scales by a random integer between Min and Max, then divides by Unit: a value of 200
		// with a draw of 95 and Unit 100 gives 190. A Unit of 0 skips the scaling and so avoids a
		// division by zero.
		return ( vFORMULA == null || (long)vFORMULA.m_vParam[(int)TM_ValueRangeType.Unit] == 0 ) ? fValue
			: fValue * TM_Util.Random( (int)vFORMULA.m_vParam[(int)TM_ValueRangeType.Min], (int)vFORMULA.m_vParam[(int)TM_ValueRangeType.Max] ) / (long)vFORMULA.m_vParam[(int)TM_ValueRangeType.Unit];
	}

	public static long PickRANGE(TM_StatType eFormula, long lValue)
	{
		switch( eFormula )
		{
		case TM_StatType.DI:
		case TM_StatType.CriticalDI:
		case TM_StatType.ElementDI:
		case TM_StatType.PierceDI:
		case TM_StatType.BloodDI:
		case TM_StatType.ReflectDI:				
			break;
		default: return lValue;
		}
		
		TM_FormulaData vFORMULA = GetFormulaData( eFormula );
		// The long version uses integer division, which truncates: 7 × 95 / 100 gives 6.
		return ( vFORMULA == null || (long)vFORMULA.m_vParam[(int)TM_ValueRangeType.Unit] == 0 ) ? lValue
			: lValue * TM_Util.Random( (int)vFORMULA.m_vParam[(int)TM_ValueRangeType.Min], (int)vFORMULA.m_vParam[(int)TM_ValueRangeType.Max] ) / (long)vFORMULA.m_vParam[(int)TM_ValueRangeType.Unit];
	}

	public static float CheckBOUND(TM_StatType eFormula, float fValue)
	{
		// Only the DB stat family is clamped; any other type passes through.
		switch( eFormula )
		{
		case TM_StatType.DB:
		case TM_StatType.CriticalDB:
		case TM_StatType.ElementDB:
		case TM_StatType.PierceDB:
		case TM_StatType.BloodDB:
		case TM_StatType.ReflectDB:				
			break;
		default: return fValue;
		}
		
		TM_FormulaData vFORMULA = GetFormulaData( eFormula );
		if( vFORMULA == null ) return fValue;
		
		// Each limit applies only when its Use flag is above 0. With a low limit of 5 enabled, 3
		// becomes 5.
		if( vFORMULA.m_vParam[(int)TM_ValueBoundType.UseLowLimit] > 0.0f && fValue < vFORMULA.m_vParam[(int)TM_ValueBoundType.LowLimit] ) fValue = vFORMULA.m_vParam[(int)TM_ValueBoundType.LowLimit];
		if( vFORMULA.m_vParam[(int)TM_ValueBoundType.UseUpLimit] > 0.0f && fValue > vFORMULA.m_vParam[(int)TM_ValueBoundType.UpLimit] ) fValue = vFORMULA.m_vParam[(int)TM_ValueBoundType.UpLimit];

		return fValue;
	}

	public static long CheckBOUND(TM_StatType eFormula, long lValue)
	{
		switch( eFormula )
		{
		case TM_StatType.DB:
		case TM_StatType.CriticalDB:
		case TM_StatType.ElementDB:
		case TM_StatType.PierceDB:
		case TM_StatType.BloodDB:
		case TM_StatType.ReflectDB:				
			break;
		default: return lValue;
		}
		
		TM_FormulaData vFORMULA = GetFormulaData( eFormula );
		if( vFORMULA == null ) return lValue;
		
		// The limits are truncated to long before comparing.
		if( vFORMULA.m_vParam[(int)TM_ValueBoundType.UseLowLimit] > 0.0f && lValue < (long)vFORMULA.m_vParam[(int)TM_ValueBoundType.LowLimit] ) lValue = (long)vFORMULA.m_vParam[(int)TM_ValueBoundType.LowLimit];
		if( vFORMULA.m_vParam[(int)TM_ValueBoundType.UseUpLimit] > 0.0f && lValue > (long)vFORMULA.m_vParam[(int)TM_ValueBoundType.UpLimit] ) lValue = (long)vFORMULA.m_vParam[(int)TM_ValueBoundType.UpLimit];

		return lValue;
	}

	public static bool CheckRATE(TM_StatType eFormula, int iAL, float fBAL, int iDL, float fBDL)
	{		
		// An attack level below 1 never succeeds.
		if( iAL < 1 ) return false;

		switch( eFormula )
		{
		case TM_StatType.CriticalHR:
		case TM_StatType.HR:				
			break;
		default: return false;
		}
		
		TM_FormulaData vFORMULA = GetFormulaData( eFormula );
		if( vFORMULA == null ) return false;

		// Divides the adjusted attack level by the adjusted defense level, subtracts 1, multiplies
		// by ACoeff, adds 0.5 and clamps the result to 0..1. Equal adjusted levels give 0.5.
		float fLocalRATE = Math.Max(0.0f, Math.Min(1.0f, vFORMULA.m_vParam[(int)TM_HitFormulaParamType.ACoeff] * ( (iAL - fBAL * vFORMULA.m_vParam[(int)TM_HitFormulaParamType.BAL] ) / ( iDL - fBDL * vFORMULA.m_vParam[(int)TM_HitFormulaParamType.BAL] ) - 1.0f ) + 0.5f ) );

		// Succeeds when a draw from TM_Util.Random(100) is below trunc(Base + Coeff × rate). With
		// Base 50, Coeff 40 and a rate of 0.5, the threshold is 70.
		return TM_Util.Random(m_iBasicRATE) < (int)( vFORMULA.m_vParam[(int)TM_HitFormulaParamType.Base] + vFORMULA.m_vParam[(int)TM_HitFormulaParamType.Coeff] * fLocalRATE ) ? true : false;
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//	Static Queries..
	//
	public static TM_FormulaData GetFormulaData(TM_StatType eFormula) { return TM_GlobalChartMGR.a_inst.GetData<TM_FormulaData>( TM_ChartType.Formula, (int)eFormula+1 ); }
	/// <summary>
	/// Bounded by the name table; the icon comes from the formula row stored under the stat type
	/// plus one.
	/// </summary>
	public static string GetStatIcon(TM_StatType eTYPE) { return (int)eTYPE >= m_strStatName.Length ? string.Empty : GetFormulaData(eTYPE).a_strIcon; }
	/// <summary>
	/// Returns the localization key, or an empty string for types past the table.
	/// </summary>
	public static string GetStatTypename(TM_StatType eType) { return (int)eType < m_strStatName.Length ? m_strStatName[(int)eType] : string.Empty; }
	

	////////////////////////////////////////////////////////////////////////////////
	//	Properties..
	//
	// basic formula param
	public float[] a_vParam { get { return m_vParam; } }
	// character level rate
	public float a_fCharRate { get { return m_fCharRate; } }
	public float a_fChemiRate { get { return m_fChemiRate; } }
	// basic stat;
	public TM_StatType a_eBasicSTAT { get { return m_eBasicSTAT; } }
	public float[] a_vEquipRate { get { return m_vEquipRate; } }
	public float[] a_vOptionRate { get { return m_vOptionRate; } }		
	public string a_strIcon { get { return m_strIcon; } }
}

public class TM_LevelData : TM_ChartData
{
	/////////////////////////////////////////////////////////////////////////////
	//	Fields
	protected long m_lTotalEXP;
	/// <summary>
	/// Experience for this level alone; ArrangeData stores the running sum in m_lTotalEXP.
	/// </summary>
	protected long m_lEXP;
	protected int m_iCoreLevel;
	/// <summary>
	/// Static and shared by all rows: the largest ID seen by Load, never lowered.
	/// </summary>
	protected static int m_iLevelMAX = 0;
	/// <summary>
	/// Index i holds level i+1, with null where no row exists for that level.
	/// </summary>
	protected static TM_LevelData[] m_vLevelData = null;

	///////////////////////////////////////////////////////////////////////////////
	//	Constructor / Destructor
	//
	public TM_LevelData(){}
	
	///////////////////////////////////////////////////////////////////////////////
	//	Overrides
	//
	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);
		m_iCoreLevel = TM_JSONCtrl.GetINT(vNode, "iCoreLevel", m_iCoreLevel);
		m_lEXP = TM_JSONCtrl.GetLONG(vNode, "lEXP", m_lEXP);

		// Tracks the highest level ID across every Load call.
		if( m_iLevelMAX < m_iID ) m_iLevelMAX = m_iID;
	}

	////////////////////////////////////////////////////////////////////////////////
	//	Query..
	//
	public static TM_LevelData ExpToLevelData(long lEXP)
	{
		// Null until ArrangeData has run.
		if( m_vLevelData == null ) return null;

		for(int i = 0; i < m_vLevelData.Length; ++i)
		{
			// Returns the first level whose cumulative total exceeds the experience. With 100, 150
			// and 200 per level the totals are 100, 250 and 450, so 260 gives level 3.
			if( m_vLevelData[i] != null && lEXP < m_vLevelData[i].m_lTotalEXP ) return m_vLevelData[i];
		}

		// Experience at or past the last total maps to the top level entry.
		return m_vLevelData[ m_iLevelMAX - 1 ];
	}

	public static TM_LevelData GetLevelData(int iLevel)
	{
		if( m_vLevelData == null ) return null;

		// Levels above the maximum clamp to it, and levels of 0 or less map to index 0.
		if( iLevel > m_iLevelMAX ) iLevel = m_iLevelMAX;
		iLevel = iLevel > 0 ? iLevel - 1 : 0;
		while( iLevel < m_vLevelData.Length - 1 && m_vLevelData[iLevel] == null ) ++iLevel;
		// Gaps are skipped forward to the next existing level, stopping at the last index.
		return m_vLevelData[iLevel];
	}

	/// <summary>
	/// Call after the Level chart is loaded; it rebuilds the array and the cumulative totals from
	/// level 1 upward.
	/// </summary>
	public static void ArrangeData()
	{
		if( m_iLevelMAX < 1 ) return;

		m_vLevelData = new TM_LevelData[m_iLevelMAX];
		long lNextEXP = 0;
		for(int i = 0; i < m_iLevelMAX; ++i)
		{
			m_vLevelData[i] = TM_GlobalChartMGR.a_inst.GetData<TM_LevelData>(TM_ChartType.Level, i+1);
			if( m_vLevelData[i] != null )
			{
				// A missing level adds nothing, so the running total carries across the gap.
				lNextEXP += m_vLevelData[i].m_lEXP;
				m_vLevelData[i].m_lTotalEXP = lNextEXP;
			}
		}
	}

	public static int a_iLevelMAX { get { return m_iLevelMAX; } }
	public int a_iCoreLevel { get { return m_iCoreLevel; } }
	public int a_iLevel { get { return m_iID; } }
	public long a_lTotalEXP { get { return m_lTotalEXP; } }
	public long a_lEXP { get { return m_lEXP; } }
}
