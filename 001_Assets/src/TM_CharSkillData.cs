/*
 * Holds one character skill chart row and answers level-up queries from a level list attached
 * after loading. Load reads the scalar fields, and each absent key keeps the field's current
 * value. It then reads per-stat rates and base stats. The level list arrives through the
 * a_vSkillLevelData setter. Until it is set, the maximum level reads 1 and the level costs and
 * requirements read 0.
 */
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_CharSkillData.cs
//기능			:	캐릭터 스킬 차트 (TM_CHARSKILL_CHART)
//				a_vSkillLevelData : TM_CHARSKILL_LEVEL_CHART 의 레벨 순 목록 (TM_GlobalChartMGR.ArrangeSkillLevel)
//------------------------------------------------------------------
public class TM_CharSkillData : TM_SkillBaseData
{
	protected TM_SkillGroup				m_eGroup					= TM_SkillGroup.None;
	protected int						m_iClassCode				= 0;
	/// <summary>
	/// Defaults to 1 when the chart has no iCoreLevel.
	/// </summary>
	protected int						m_iCoreLevel				= 1;
	protected float						m_fCoreINC					= 0.0f;
	protected int						m_iNextID					= 0;
	protected int						m_iRate						= 0;
	protected float						m_fReuseTime				= 0.0f;
	protected float						m_fReviseMIN				= 0.0f;
	protected float						m_fReviseMAX				= 0.0f;
	protected float						m_fRangeMIN					= 0.0f;
	protected float						m_fRangeMAX					= 0.0f;
	protected bool						m_bReTarget					= false;
	protected bool						m_bNeedLastHIT				= false;
	protected bool						m_bLearning					= false;		// 캐릭터 자동 습득
	protected int						m_iCanLearnLevel			= 0;
	protected int						m_iUseGoldLearn				= 0;
	protected int						m_iUseOdinLearn				= 0;
	protected float						m_fOverforceChargingTime	= 0.0f;
	/// <summary>
	/// Both overforce rates default to 1.0 when absent, unlike the other floats, which default to
	/// 0.
	/// </summary>
	protected float						m_fOverforceChargingRate	= 1.0f;
	protected float						m_fOverforceFinalRate		= 1.0f;
	protected string					m_strNameKey				= string.Empty;
	protected string					m_strExplainKey				= string.Empty;
	protected string					m_strIconSprite				= string.Empty;
	protected float[]					m_vSTATRates				= new float[0];
	/// <summary>
	/// One slot per basic stat type, read from fStat0 onward. A missing key keeps the slot's
	/// current value.
	/// </summary>
	protected float[]					m_vSTATs					= new float[(int)TM_StatType.BasicCount];
	protected TM_CharSkillLevelData[]	m_vSkillLevelData			= null;

	public TM_CharSkillData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_eGroup					= (TM_SkillGroup)TM_JSONCtrl.GetBYTE(vNode, "btGroup", (byte)m_eGroup);
		m_iClassCode				= TM_JSONCtrl.GetINT(vNode, "iClassCode", m_iClassCode);
		m_iCoreLevel				= TM_JSONCtrl.GetINT(vNode, "iCoreLevel", m_iCoreLevel);
		m_fCoreINC					= TM_JSONCtrl.GetFLOAT(vNode, "fCoreINC", m_fCoreINC);
		m_iNextID					= TM_JSONCtrl.GetINT(vNode, "iNextID", m_iNextID);
		m_iRate						= TM_JSONCtrl.GetINT(vNode, "iRate", m_iRate);
		m_fReuseTime				= TM_JSONCtrl.GetFLOAT(vNode, "fReuseTime", m_fReuseTime);
		m_fReviseMIN				= TM_JSONCtrl.GetFLOAT(vNode, "fReviseMIN", m_fReviseMIN);
		m_fReviseMAX				= TM_JSONCtrl.GetFLOAT(vNode, "fReviseMAX", m_fReviseMAX);
		m_fRangeMIN					= TM_JSONCtrl.GetFLOAT(vNode, "fRangeMIN", m_fRangeMIN);
		m_fRangeMAX					= TM_JSONCtrl.GetFLOAT(vNode, "fRangeMAX", m_fRangeMAX);
		m_bReTarget					= TM_JSONCtrl.GetBYTE(vNode, "btReTarget", 0) == 0 ? false : true;
		m_bNeedLastHIT				= TM_JSONCtrl.GetBYTE(vNode, "btNeedLastHIT", 0) == 0 ? false : true;
		m_bLearning					= TM_JSONCtrl.GetBYTE(vNode, "btLearning", 0) == 0 ? false : true;
		m_iCanLearnLevel			= TM_JSONCtrl.GetINT(vNode, "iCanLearnLevel", m_iCanLearnLevel);
		m_iUseGoldLearn				= TM_JSONCtrl.GetINT(vNode, "iUseGoldLearn", m_iUseGoldLearn);
		m_iUseOdinLearn				= TM_JSONCtrl.GetINT(vNode, "iUseOdinLearn", m_iUseOdinLearn);
		m_fOverforceChargingTime	= TM_JSONCtrl.GetFLOAT(vNode, "fOverforceChargingTime", m_fOverforceChargingTime);
		m_fOverforceChargingRate	= TM_JSONCtrl.GetFLOAT(vNode, "fOverforceChargingRate", m_fOverforceChargingRate);
		m_fOverforceFinalRate		= TM_JSONCtrl.GetFLOAT(vNode, "fOverforceFinalRate", m_fOverforceFinalRate);
		m_strNameKey				= TM_JSONCtrl.Get(vNode, "strNameKey");
		m_strExplainKey				= TM_JSONCtrl.Get(vNode, "strExplainKey");
		m_strIconSprite				= TM_JSONCtrl.Get(vNode, "strIconSprite");

		// Sized by the inherited m_iUseStatCount. Missing fStatRate keys read 0 rather than
		// keeping older values, unlike the base stats below.
		m_vSTATRates = new float[m_iUseStatCount];
		for(int i = 0; i < m_vSTATRates.Length; ++i)
		{
			m_vSTATRates[i] = TM_JSONCtrl.GetFLOAT(vNode, "fStatRate" + i, 0.0f);
		}

		for(int i = 0; i < m_vSTATs.Length; ++i)
		{
			m_vSTATs[i] = TM_JSONCtrl.GetFLOAT(vNode, "fStat" + i, m_vSTATs[i]);
		}
	}

	// iLevel 에서 다음 레벨로 올리기 위한 레벨 정보
	protected TM_CharSkillLevelData GetNextLevelData(int iLevel)
	{
		// Linear search for level iLevel+1, so list order does not matter. For iLevel 3 it returns
		// the entry with a_iLevel 4. At the top level it finds nothing and returns null.
		if(m_vSkillLevelData == null) return null;

		for(int i = 0; i < m_vSkillLevelData.Length; ++i)
		{
			if(m_vSkillLevelData[i] != null && m_vSkillLevelData[i].a_iLevel == iLevel + 1) return m_vSkillLevelData[i];
		}
		return null;
	}

	public int getMaximumSkillLevel()
	{
		// With no list the maximum is 1. Otherwise it is the highest listed level, never below 1.
		int iMAX = 1;
		if(m_vSkillLevelData == null) return iMAX;

		for(int i = 0; i < m_vSkillLevelData.Length; ++i)
		{
			if(m_vSkillLevelData[i] != null && iMAX < m_vSkillLevelData[i].a_iLevel) iMAX = m_vSkillLevelData[i].a_iLevel;
		}
		return iMAX;
	}

	public int getNeedCharLevel(int iLevel)
	{
		TM_CharSkillLevelData vDATA = GetNextLevelData(iLevel);
		// 0 means there is no next level or no list; getCostGold and getCostOdin follow the same
		// rule.
		return vDATA != null ? vDATA.a_iNeedCharLevel : 0;
	}

	public int getCostGold(int iLevel)
	{
		TM_CharSkillLevelData vDATA = GetNextLevelData(iLevel);
		return vDATA != null ? vDATA.a_iCostGold : 0;
	}

	public int getCostOdin(int iLevel)
	{
		TM_CharSkillLevelData vDATA = GetNextLevelData(iLevel);
		return vDATA != null ? vDATA.a_iCostOdin : 0;
	}

	public TM_SkillGroup			a_eGroup					{ get { return m_eGroup; } }
	public int						a_iClassCode				{ get { return m_iClassCode; } }
	public int						a_iCoreLevel				{ get { return m_iCoreLevel; } }
	public float					a_fCoreINC					{ get { return m_fCoreINC; } }
	public int						a_iNextID					{ get { return m_iNextID; } }
	public int						a_iRate						{ get { return m_iRate; } }
	public float					a_fReuseTime				{ get { return m_fReuseTime; } }
	public float					a_fReviseMIN				{ get { return m_fReviseMIN; } }
	public float					a_fReviseMAX				{ get { return m_fReviseMAX; } }
	public float					a_fRangeMIN					{ get { return m_fRangeMIN; } }
	public float					a_fRangeMAX					{ get { return m_fRangeMAX; } }
	public bool						a_bReTarget					{ get { return m_bReTarget; } }
	public bool						a_bNeedLastHIT				{ get { return m_bNeedLastHIT; } }
	public bool						a_IsLearning				{ get { return m_bLearning; } }
	public int						a_iCanLearnLevel			{ get { return m_iCanLearnLevel; } }
	public int						a_iUseGoldLearn				{ get { return m_iUseGoldLearn; } }
	public int						a_iUseOdinLearn				{ get { return m_iUseOdinLearn; } }
	public float					a_fOverforceChargingTime	{ get { return m_fOverforceChargingTime; } }
	public float					a_fOverforceChargingRate	{ get { return m_fOverforceChargingRate; } }
	public float					a_fOverforceFinalRate		{ get { return m_fOverforceFinalRate; } }
	public string					a_strNameKey				{ get { return m_strNameKey; } }
	public string					a_strExplainKey				{ get { return m_strExplainKey; } }
	public string					a_strIconSprite				{ get { return m_strIconSprite; } }
	public float[]					a_vSTATRates				{ get { return m_vSTATRates; } }
	public float[]					a_vSTATs					{ get { return m_vSTATs; } }
	/// <summary>
	/// The setter lets chart-loading code attach the level list after Load.
	/// </summary>
	public TM_CharSkillLevelData[]	a_vSkillLevelData			{ get { return m_vSkillLevelData; } set { m_vSkillLevelData = value; } }
}
