/*
 * Unit stats and skills backed by a TM_UnitData chart entry. Init keeps the chart entry. Each
 * getter returns the chart value, or falls back to the base class when no entry was set.
 * ResetSKILLs builds skills from the AI entries of the chosen AI set, storing all of them by ID
 * and the active ones in a separate array. FindSKILL and GetActiveSKILLs prefer these over the
 * base class.
 */
using UnityEngine;
using System.Collections.Generic;
public class TM_UnitDB : TM_UnitBaseDB
{
	/// <summary>
	/// Null when no AI-built skill is active, which makes GetActiveSKILLs fall back to the base
	/// list.
	/// </summary>
	protected TM_SkillBase[] m_vActiveSKILLs;
	protected TM_UnitData m_vUnitData;
	protected int m_iAI;
	
	protected Dictionary<int, TM_SkillBase> m_dicSKILLs = new Dictionary<int,TM_SkillBase>();
	public TM_UnitDB() {}
	
	protected override void Init( TM_UnitBaseData vData )
	{
		base.Init( vData );
		// Becomes null when the data is not a TM_UnitData, and every getter then uses its base
		// fallback.
		m_vUnitData = vData as TM_UnitData;
	}
	protected override TM_SkillBase[] GetActiveSKILLs()
	{
		return (m_vActiveSKILLs == null) ? base.GetActiveSKILLs() : m_vActiveSKILLs;
	}
	
	
	protected virtual TM_AIData[] GetAIs( int iAI ) { return (m_vUnitData == null) ? null : m_vUnitData.GetAIs( iAI ); }
	public override TM_ItemGroupData GetDropGroup() { return (m_vUnitData == null) ? base.GetDropGroup() : m_vUnitData.a_vDropGroup;	}
	
	public override TM_SkillBase FindSKILL( int iID )
	{
		// Skills built by ResetSKILLs take precedence. Unknown IDs go to the base lookup.
		if( m_dicSKILLs.ContainsKey( iID ) )
		{
			return m_dicSKILLs[iID];
		}
		else
		{
			return base.FindSKILL( iID );
		}
	}
	public override void ResetSKILLs(int iAI = 0)
{
    TM_AIData[] rcAIs = GetAIs(iAI);
    // With no AI data, the previous skills and AI index stay unchanged.
    if(rcAIs == null) { return; }
    List<TM_SkillBase> vActiveList = new List<TM_SkillBase>();
    m_dicSERIES_SKILLs.Clear();
    m_dicSKILLs.Clear();
    for(int i = 0; i<rcAIs.Length; ++i)
    {
        TM_SkillBase skill = TM_UnitSkillBase.CreateUnitSkill(rcAIs[i]);
        if(skill != null)
        {
            TM_SkillType skillType = skill.GetSkillType();
            if (skillType != TM_SkillType.active)
            {
            }
            else
            {
                vActiveList.Add(skill);
            }

            // Dictionary.Add throws if two AI entries produce skills with the same ID.
            m_dicSKILLs.Add(skill.a_iID, skill);
            AddSeriesSKILLs(skill, true);
        }
    }
    m_vActiveSKILLs = (vActiveList.Count > 0) ? TM_Util.ListToArray(vActiveList) : null;
    // Stored only after a successful rebuild, and exposed through a_iAI.
    m_iAI = iAI;
}

	public override int GetSTAT( TM_StatType eType )
	{
		// Returns 0 for every stat without chart data, but 1 for stat types not listed below when
		// data is present.
		if (m_vUnitData == null) { return 0;}
		switch(eType)
		{

		case TM_StatType.BasicCount:	return m_vUnitData.a_iCriticalAP;
		case TM_StatType.CriticalDP:	return m_vUnitData.a_iCriticalDP;
		case TM_StatType.CriticalAL:	return m_vUnitData.a_iCriticalAL;
		case TM_StatType.CriticalDL:	return m_vUnitData.a_iCriticalDL;
		case TM_StatType.PierceAP:		return m_vUnitData.a_iPierceAP;
		case TM_StatType.PierceDP:		return m_vUnitData.a_iPierceDP;
		case TM_StatType.BloodAP:		return m_vUnitData.a_iBloodAP;
		case TM_StatType.BloodDP:		return m_vUnitData.a_iBloodDP;
		case TM_StatType.ExtraAP:		return m_vUnitData.a_iExtraAP;
		case TM_StatType.ExtraDP:		return m_vUnitData.a_iExtraDP;
		case TM_StatType.Recover:		return m_vUnitData.a_iRecoverHP;
		case TM_StatType.HP:			return m_vUnitData.a_iHP;
		case TM_StatType.AP:			return m_vUnitData.a_iAP;
		case TM_StatType.DP:			return m_vUnitData.a_iDP;
		case TM_StatType.AL:			return m_vUnitData.a_iAL;
		case TM_StatType.DL:			return m_vUnitData.a_iDL;
		}

		return 1;
	}
	
	public override int GetElementAP( TM_ElementType eElementType )
	{
		// Element attack applies only when the unit's own element matches the requested element.
		// Any other element uses the base value.
		return (m_vUnitData == null || m_vUnitData.a_eElementType != eElementType) ? base.GetElementAP( eElementType ) : m_vUnitData.a_iElementAP;
	}
	
	public override int GetElementDP( TM_ElementType eElementType )
	{
		return (m_vUnitData == null || m_vUnitData.a_eElementType != eElementType) ? base.GetElementDP( eElementType ) : m_vUnitData.a_iElementDP;
	}
	
	public override int GetDropRate() { return (m_vUnitData == null) ? base.GetDropRate() : m_vUnitData.a_iDropRate; }
	public override float GetSelectWeight() { return (m_vUnitData == null) ? base.GetSelectWeight() : m_vUnitData.a_fSelectWeight; }
	public override float GetReturnRange() { return (m_vUnitData == null) ? base.GetReturnRange() : m_vUnitData.a_fReturnRange; }
	public override long GetDropGold() { return (m_vUnitData == null) ? base.GetDropGold() : m_vUnitData.a_lDropGold; }
	public override long GetDropEXP() { return (m_vUnitData == null) ? base.GetDropEXP() : m_vUnitData.a_lDropEXP; }
	public override bool CanAttack() { return (m_vUnitData == null) ? base.CanAttack() : m_vUnitData.a_bCanAttack; }
	public override bool CanPushed() { return (m_vUnitData == null) ? base.CanPushed() : m_vUnitData.a_bCanPushed; }
	public override int a_iAI { get { return m_iAI; } }
}
