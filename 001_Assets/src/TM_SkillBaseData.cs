/*
 * Holds one skill chart row shared by character and unit skills, filled by Load after the base
 * chart fields. Scalar fields fall back to their current values when a key is missing, while the
 * two flags fall back to false. Load then builds three lists: the used-stat types sized by
 * iUseStatCount, the blend values paired with their rates, and, for grab skills, a map from each
 * blend value to its index. Subclasses such as TM_UnitSkillData read m_iUseStatCount after this
 * Load to size their own arrays.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_SkillBaseData.cs
//기능			:	스킬 차트 공통 (캐릭터 스킬, 유닛 스킬)
//------------------------------------------------------------------
public class TM_SkillBaseData : TM_ChartData
{
	protected TM_SkillType			m_eType				= TM_SkillType.active;
	protected TM_ElementType		m_eElementType		= TM_ElementType.None;
	protected TM_RelationType		m_eTargetType		= TM_RelationType.enemy;
	protected int					m_iAnimID			= -1;
	protected int					m_iGrabCount		= 0;
	protected bool					m_bFixDIR			= false;
	protected bool					m_bImmortal			= false;
	/// <summary>
	/// The defaults span the whole cosine range, -1 to 1.
	/// </summary>
	protected float					m_fDirCosMIN		= -1.0f;
	protected float					m_fDirCosMAX		= 1.0f;
	protected float					m_fDirWeight		= 0.0f;
	protected int					m_iUseStatCount		= 0;
	/// <summary>
	/// Starts as an empty array, so it can be looped over even before Load.
	/// </summary>
	protected TM_StatType[]			m_eUseSTATs			= new TM_StatType[0];
	/// <summary>
	/// Stays null when the row has no blends; it is read together with m_vBlendRates at the same
	/// index.
	/// </summary>
	protected int[]					m_vBlends			= null;
	protected float[]				m_vBlendRates		= null;
	protected Dictionary<int, int>	m_dicGrabBlends		= null;		// 잡기 피격 상태 -> 블렌드 색인

	public TM_SkillBaseData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		// Each read passes the current field as its default, so a missing key leaves the value
		// unchanged.
		m_eType			= (TM_SkillType)TM_JSONCtrl.GetBYTE(vNode, "btType", (byte)m_eType);
		m_eElementType	= (TM_ElementType)TM_JSONCtrl.GetBYTE(vNode, "btElementType", (byte)m_eElementType);
		m_eTargetType	= (TM_RelationType)TM_JSONCtrl.GetBYTE(vNode, "btTargetType", (byte)m_eTargetType);
		m_iAnimID		= TM_JSONCtrl.GetINT(vNode, "iAnimID", m_iAnimID);
		m_iGrabCount	= TM_JSONCtrl.GetINT(vNode, "iGrabCount", m_iGrabCount);
		// A missing key or 0 gives false, and any other byte gives true; the current value is not
		// used as a fallback.
		m_bFixDIR		= TM_JSONCtrl.GetBYTE(vNode, "btFixDIR", 0) == 0 ? false : true;
		m_bImmortal		= TM_JSONCtrl.GetBYTE(vNode, "btImmortal", 0) == 0 ? false : true;
		m_fDirCosMIN	= TM_JSONCtrl.GetFLOAT(vNode, "fDirCosMIN", m_fDirCosMIN);
		m_fDirCosMAX	= TM_JSONCtrl.GetFLOAT(vNode, "fDirCosMAX", m_fDirCosMAX);
		m_fDirWeight	= TM_JSONCtrl.GetFLOAT(vNode, "fDirWeight", m_fDirWeight);

		m_iUseStatCount	= TM_JSONCtrl.GetINT(vNode, "iUseStatCount", 0);
		// A negative count is clamped to 0, which leaves an empty array.
		if(m_iUseStatCount < 0) m_iUseStatCount = 0;
		m_eUseSTATs = new TM_StatType[m_iUseStatCount];
		for(int i = 0; i < m_iUseStatCount; ++i)
		{
			// Keys are numbered from 0: a count of 2 reads btUseStat0 and btUseStat1, and a
			// missing key becomes None.
			m_eUseSTATs[i] = (TM_StatType)TM_JSONCtrl.GetBYTE(vNode, "btUseStat" + i, (byte)TM_StatType.None);
		}

		int iBlendCount = TM_JSONCtrl.GetINT(vNode, "iBlendCount", 0);
		// A count of zero or less leaves both arrays null, so readers must check for null.
		if(iBlendCount > 0)
		{
			m_vBlends		= new int[iBlendCount];
			m_vBlendRates	= new float[iBlendCount];
			for(int i = 0; i < iBlendCount; ++i)
			{
				m_vBlends[i]		= TM_JSONCtrl.GetINT(vNode, "iBlend" + i, 0);
				// A missing rate defaults to 1.0.
				m_vBlendRates[i]	= TM_JSONCtrl.GetFLOAT(vNode, "fBlendRate" + i, 1.0f);
			}
		}
		else
		{
			m_vBlends		= null;
			m_vBlendRates	= null;
		}

		// 잡기 스킬: 블렌드 값이 대상의 잡기 피격 상태다
		m_dicGrabBlends = null;
		// The map is built only when the skill has both a grab count and blends; otherwise it
		// stays null after the reset above.
		if(m_iGrabCount > 0 && m_vBlends != null)
		{
			m_dicGrabBlends = new Dictionary<int, int>();
			for(int i = 0; i < m_vBlends.Length; ++i)
			{
				// Duplicate values keep their first index: blends {5, 7, 5} map 5 to 0 and 7 to 1.
				if(m_dicGrabBlends.ContainsKey(m_vBlends[i]) == false) m_dicGrabBlends.Add(m_vBlends[i], i);
			}
		}
	}

	public TM_SkillType				a_eType				{ get { return m_eType; } }
	public TM_ElementType			a_eElementType		{ get { return m_eElementType; } }
	public TM_RelationType			a_eTargetType		{ get { return m_eTargetType; } }
	public int						a_iAnimID			{ get { return m_iAnimID; } }
	public int						a_iGrabCount		{ get { return m_iGrabCount; } }
	public bool						a_bFixDIR			{ get { return m_bFixDIR; } }
	public bool						a_bImmortal			{ get { return m_bImmortal; } }
	public float					a_fDirCosMIN		{ get { return m_fDirCosMIN; } }
	public float					a_fDirCosMAX		{ get { return m_fDirCosMAX; } }
	public float					a_fDirWeight		{ get { return m_fDirWeight; } }
	public int						a_iUseStatCount		{ get { return m_iUseStatCount; } }
	public TM_StatType[]			a_eUseSTATs			{ get { return m_eUseSTATs; } }
	public int[]					a_vBlends			{ get { return m_vBlends; } }
	public float[]					a_vBlendRates		{ get { return m_vBlendRates; } }
	public Dictionary<int, int>		a_dicGrabBlends		{ get { return m_dicGrabBlends; } }
}
