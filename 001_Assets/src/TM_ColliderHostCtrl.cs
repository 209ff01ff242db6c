/*
 * Holds the unit that owns a set of colliders, an optional skill override and an int-keyed table
 * of hit units. Collider components reach the owner through a_vHostUnit. The skill accessors
 * prefer the local override over the host unit's skill, and ResetData copies one holder's state
 * into another.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Collider Host Ctrl")]
public class TM_ColliderHostCtrl : TM_SimpleComp
{
	[SerializeField] protected TM_UnitBase m_vHostUnit;

	// 대상이 반드시 있어야 하는가?(방해 데이터 ColliderHostCtrl에 넣을 경우 사용)
	[SerializeField] protected bool m_bNeedTarget;

	protected TM_SkillBase m_vActiveSkill = null;
	protected Dictionary<int, TM_UnitBase> m_dicHIT = new Dictionary<int, TM_UnitBase>();
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Accessor
	/////////////////////////////////////////////////////////////////////////////////////
	public Dictionary<int, TM_UnitBase> a_dicHIT
	{
		get
		{
			return m_dicHIT;
		}
	}
	
	public TM_UnitBase a_vHostUnit
	{
		get
		{
			return m_vHostUnit;
		}
	}

	public TM_SkillBase a_vActiveSkill
	{
		get
		{
			// Returns the local skill if set, otherwise the host unit's active skill, or null when
			// there is no host; a_vAISkill below does the same with the AI skill.
			return null == m_vActiveSkill ? (null == m_vHostUnit ? null : m_vHostUnit.a_vActiveSkill) : m_vActiveSkill;
		}
	}

	public TM_SkillBase a_vAISkill
	{
		get
		{
			return null == m_vActiveSkill ? (null == m_vHostUnit ? null : m_vHostUnit.a_vAISkill) : m_vActiveSkill;
		}
	}

	public bool a_bNeedTarget
	{
		get
		{
			return m_bNeedTarget;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////
	// Function
	/////////////////////////////////////////////////////////////////////////////////////
	/*******************************************************************************************************************
	 * @brief           데이터 초기화
	 * @param           TM_ColliderHostCtrl vData
	 * @return          void
	 *******************************************************************************************************************/
	public virtual void ResetData(TM_ColliderHostCtrl vData)
	{
		// The table is cleared first so copied keys cannot collide with old ones; a null source
		// leaves the holder with no entries, skill or host.
		m_dicHIT.Clear();
		
		if(null == vData)
		{
			m_vActiveSkill = null;
			m_vHostUnit = null;
			return;
		}
		
		foreach(int iID in vData.m_dicHIT.Keys)
		{
			m_dicHIT.Add(iID, vData.m_dicHIT[iID]);
		}
		
		// Copies the resolved accessor value, so a source with no skill of its own passes on its
		// host's current skill, which then stays fixed here.
		m_vActiveSkill = vData.a_vActiveSkill;
		m_vHostUnit = vData.m_vHostUnit;
	}
}
