/*
 * Fills a skill information panel from a TM_ItemSkill: localized name and explanation, and the
 * icon sprite. For each stat the skill uses, it also shows the stat's name, its current value, and
 * its value at one level below the maximum.
 */
using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Item Skill Information Ctrl")]
internal class TM_ItemSkillInfoCtrl : TM_SimpleComp
{
	[SerializeField]
	protected UILocalize	m_vSkillName	= null;

	[SerializeField]
	protected UISprite		m_vSkillIcon	= null;

	[SerializeField]
	protected UILocalize	m_vSkillExplain	= null;

	[SerializeField]
	protected UILocalize[]	m_vSkillStatNAMEs	= null;

	[SerializeField]
	protected UILabel[]	m_vSkillStatCURs	= null;

	[SerializeField]
	protected UILabel[]	m_vSkillStatNEXTs	= null;

	
	//-----------------------------------

	protected virtual UILocalize GetSkillStatNAME( int iIndex )
	{
		return ( m_vSkillStatNAMEs!=null && iIndex < m_vSkillStatNAMEs.Length ) ? m_vSkillStatNAMEs[ iIndex ] : null;
	}
	
	protected virtual UILabel GetSkillStatCUR( int iIndex )
	{
		return ( m_vSkillStatCURs!=null && iIndex < m_vSkillStatCURs.Length ) ? m_vSkillStatCURs[ iIndex ] : null;
	}
	
	protected virtual UILabel GetSkillStatNEXT( int iIndex )
	{
		return ( m_vSkillStatNEXTs!=null && iIndex < m_vSkillStatNEXTs.Length ) ? m_vSkillStatNEXTs[ iIndex ] : null;
	}


	//-----------------------------------

	public void ResetINFO( TM_ItemSkill vSkill )
	{
		if( vSkill==null )
			return;

		ResetLocalizeKEY( m_vSkillName, vSkill.a_vCharSkillData.a_strNameKey );
		ResetLocalizeKEY( m_vSkillExplain, vSkill.a_vCharSkillData.a_strExplainKey );

		if( m_vSkillIcon )
			m_vSkillIcon.spriteName = vSkill.a_vCharSkillData.a_strIconSprite;

		for( int i=0; i<(int)m_vSkillStatNAMEs.Length; ++i )
		{
			// Slots past the number of stats this skill uses keep their previous contents.
			if( i >= vSkill.a_vSkillBaseData.a_eUseSTATs.Length )
				continue;

			//	사용하는 스탯명

			ResetLocalizeKEY( m_vSkillStatNAMEs[ i ], TM_FormulaData.GetStatTypename( vSkill.a_vSkillBaseData.a_eUseSTATs[ i ] ) );
			
			if( m_vSkillStatCURs[ i ] )
				m_vSkillStatCURs[ i ].text = InsertComma( vSkill.GetSTAT( vSkill.a_vSkillBaseData.a_eUseSTATs[ i ] ).ToString() );

			if( m_vSkillStatNEXTs[ i ] )
			{
				// A fresh skill is built from the same data, and the first a_iUseStatCount int
				// levels are copied from the source byte by byte. Only stat i is then set to
				// getMaximumSkillLevel() - 1 and the stats are recomputed, so the NEXT label shows
				// that one stat raised while the other stats keep their levels.
				TM_CharSkillBase vCloneSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>( vSkill.a_vCharSkillData );

				System.Buffer.BlockCopy( vSkill.a_iSkillLevel, 0, vCloneSkill.a_iSkillLevel, 0, 
					sizeof( int ) * vSkill.a_vCharSkillData.a_iUseStatCount );

				vCloneSkill.a_iSkillLevel[ i ] = vCloneSkill.a_vCharSkillData.getMaximumSkillLevel() - 1;
				vCloneSkill.UpdateSTATs();

				m_vSkillStatNEXTs[ i ].text = InsertComma( vCloneSkill.GetSTAT( vCloneSkill.a_vSkillBaseData.a_eUseSTATs[ i ] ).ToString() );
			}
		}
	}
}
