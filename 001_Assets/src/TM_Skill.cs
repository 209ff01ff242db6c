/*
 * Wraps a chart AI row as a unit skill and builds the chain of follow-up skills it names.
 * CreateUnitSkill accepts any AI row whose skill type is not series, stores it and runs InitSERIES
 * and then InitBlend. CreateNEXT follows a_iNextID through the AI chart and creates a
 * TM_UnitSeriesSkill bound to the host skill. Each series link reports the host's IDs and stats
 * rather than its own. Most getters read the stored AI row and fall back to the base class when no
 * row is set.
 */
using UnityEngine;

/*	<TM_UnitSkillBase>
    UnitInfo의 SkillBase
*/
public class TM_UnitSkillBase : TM_SkillBase
{
	protected TM_AIData m_vAI;
	
	public static TM_UnitSkillBase CreateUnitSkill(TM_AIData vAI)
	{
		// A missing AI row or a row without skill data yields no skill.
		if (vAI == null || vAI.a_vSkill == null)	return null;

		switch(vAI.a_vSkill.a_eType) {
		// Series-type rows are never built as standalone skills here; they become skills only
		// through CreateNEXT, which calls CreateUnitSeriesSkill without checking the type.
		case TM_SkillType.series:	return null;
		}

		TM_UnitSkillBase pNewSkill = new TM_UnitSkillBase();
		if (pNewSkill == null)				return null;

		pNewSkill.m_vAI = vAI;
		pNewSkill.InitSERIES();
		pNewSkill.InitBlend();

		return pNewSkill;
	}

	#region 연계스킬
	/// <summary>
	/// Returns the next link in the chain, or whatever the base returns when there is no new link.
	/// If a_iNextID is below 1, there is no chain. If it equals the skill's own ID, m_vNEXT points
	/// back at this object. If HasSERIES reports the ID for this host, no second copy is created.
	/// </summary>
	protected override TM_SkillBase CreateNEXT(TM_SkillBase vHostSKILL)
	{
		if (vHostSKILL == null || m_vAI == null)			return base.CreateNEXT(vHostSKILL);
		if (m_vAI.a_iNextID < 1)							return base.CreateNEXT(vHostSKILL);

		if (m_vAI.a_iNextID == m_vAI.a_iID) {
			m_vNEXT = this;
			return base.CreateNEXT(vHostSKILL);
		}

		if (HasSERIES(vHostSKILL, m_vAI.a_iNextID))			return base.CreateNEXT(vHostSKILL);

		TM_AIData vNextAI = TM_GameMGR.a_inst.GetData<TM_AIData>(TM_ChartType.AI, m_vAI.a_iNextID);
		if (vNextAI == null)								return base.CreateNEXT(vHostSKILL);

		m_vNEXT = TM_UnitSeriesSkill.CreateUnitSeriesSkill(vHostSKILL, vNextAI);
		if (m_vNEXT == null)								return base.CreateNEXT(vHostSKILL);
		RegSERIES(vHostSKILL, m_vNEXT);

		// The base call still runs for the new link, but its return value is discarded in favour
		// of the freshly created m_vNEXT.
		base.CreateNEXT(vHostSKILL);
		return m_vNEXT;
	}
	#endregion

	#region INTERFACE
	/// <summary>
	/// Scans the first a_iUseStatCount entries of the parallel stat-type and stat-value arrays and
	/// returns the first match, or 0 if none matches. For example, types [A, B] with values [10,
	/// 20] give GetSTAT(B) = 20.
	/// </summary>
	public override int GetSTAT(TM_StatType eType)
	{
		TM_UnitSkillData vData = (m_vAI == null)? null : m_vAI.a_vSkill;
		if (vData == null)	return 0;

		for (int i = 0; i < vData.a_iUseStatCount; ++i) {
			if (vData.a_eUseSTATs[i] == eType)	return vData.a_iUseSTATVALUEs[i];
		}

		return 0;
	}
	public override float GetReviseMIN()				{	return (m_vAI == null)? base.GetReviseMIN() : m_vAI.a_fReviseMIN;			}
	public override float GetReviseMAX()				{	return (m_vAI == null)? base.GetReviseMAX() : m_vAI.a_fReviseMAX;			}
	public override float GetRangeMIN()					{	return (m_vAI == null)? base.GetRangeMIN() : m_vAI.a_fRangeMIN;				}
	public override float GetRangeMAX()					{	return (m_vAI == null)? base.GetRangeMAX() : m_vAI.a_fRangeMAX;				}
	public override float GetReuseTime()				{	return (m_vAI == null)? base.GetReuseTime() : m_vAI.a_fReuseTime;			}
	public override float GetDelay()					{	return (m_vAI == null)? base.GetDelay() : m_vAI.a_fDelay;					}
	public override bool IsReTARGET()					{	return (m_vAI == null)? base.IsReTARGET() : m_vAI.a_bReTarget;				}
	public override bool NeedLastHIT()					{	return (m_vAI == null)? base.NeedLastHIT() : m_vAI.a_bNeedLastHIT;			}
	public override int GetRate()						{	return (m_vAI == null)? base.GetRate() : m_vAI.a_iRate;						}

	/// <summary>
	/// Returns the same skill object as a_vUnitSkillData, typed as the base data class.
	/// </summary>
	public override TM_SkillBaseData a_vSkillBaseData	{	get { return (m_vAI == null)? null : m_vAI.a_vSkill;							}	}
	public override int a_iID							{	get { return (m_vAI == null)? 0 : m_vAI.a_iID;								}	}
	public TM_UnitSkillData a_vUnitSkillData			{	get { return (m_vAI == null)? null : m_vAI.a_vSkill;						}	}
	#endregion
}


/*	<TM_UnitSeriesSkill>
	UnitInfo의 연계 SkillBase
*/
public class TM_UnitSeriesSkill : TM_UnitSkillBase
{
	/// <summary>
	/// The skill that owns the chain; identity and stat queries are forwarded to it.
	/// </summary>
	protected TM_SkillBase m_vHostSKILL;
	
	/// <summary>
	/// Does not check the row's skill type and does not call InitSERIES. Only InitBlend runs.
	/// </summary>
	public static TM_UnitSeriesSkill CreateUnitSeriesSkill(TM_SkillBase vHostSKILL, TM_AIData vAI)
	{
		if (vHostSKILL == null ||
			vAI == null)					return null;

		TM_UnitSeriesSkill pNewSkill = new TM_UnitSeriesSkill();
		if (pNewSkill == null)				return null;
        pNewSkill.m_vHostSKILL = vHostSKILL;

		pNewSkill.m_vAI = vAI;
		pNewSkill.InitBlend();

		return pNewSkill;
	}

	/// <summary>
	/// Empty override, so a series link does no series setup of its own.
	/// </summary>
	protected override void InitSERIES()	{}
	
	#region INTERFACE
	public override TM_SkillType GetSkillType()			{	return TM_SkillType.series;		}
	/// <summary>
	/// A chained link has no cooldown of its own.
	/// </summary>
	public override float GetReuseTime()				{	return 0.0f;					}
	/// <summary>
	/// Both ID queries forward to the host, so every link in a chain reports the host's skill ID.
	/// </summary>
	public override int GetHostSkillID()				{	return (m_vHostSKILL == null)? base.GetHostSkillID() : m_vHostSKILL.GetHostSkillID();	}
	public override int GetSKILLID()					{	return (m_vHostSKILL == null)? base.GetSKILLID() : m_vHostSKILL.GetSKILLID();			}

	public override int GetSTAT(TM_StatType eType)
	{
		// Stats come from the host skill, not from this link's AI row. Without a host, the result
		// is 0.
		return (m_vHostSKILL == null)? 0 : m_vHostSKILL.GetSTAT(eType);
	}
	#endregion
}
