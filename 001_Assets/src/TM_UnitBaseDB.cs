/*
 * Holds a unit's data and level records and reads stats from them, with a fixed fallback value
 * whenever a record is null. The factory creates the object and then runs Init with the data.
 * Series skills must be registered through AddSeriesSKILLs before FindSKILL can return them,
 * because the lookup checks that map before the common skill lookup. PickSkill uses the auto
 * skills, which by default are the active skills. Gold, experience, point and drop calls only
 * forward to the current UI in this base.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM_UnitBaseDB : TM_FormulaDB
{
	/// <summary>
	/// May be null, in which case the getters below return 0, 1, -1 or null instead of throwing.
	/// </summary>
	protected TM_UnitBaseData m_vUnitBaseData;
	/// <summary>
	/// When null, the level reads as 1, the max experience as 0 and the core level comes from the
	/// base formula class.
	/// </summary>
	protected TM_LevelData m_vLevelData;

	// series skills (same host skill group)
	protected Dictionary<int, TM_SkillBase> m_dicSERIES_SKILLs = new Dictionary<int, TM_SkillBase>();

	/// <summary>
	/// Calls Init right after construction, so an override of Init in a subclass sees the data
	/// before the caller gets the object.
	/// </summary>
	public static T CreateUnitBaseDB<T>(TM_UnitBaseData vData) where T : TM_UnitBaseDB, new()
	{
		T vUnitBase = new T();
		vUnitBase.Init(vData);
		return vUnitBase;
	}

	protected override int GetCoreLevel()
	{
		// If there is no level data, the base formula class's core level is used instead.
		return m_vLevelData != null ? m_vLevelData.a_iCoreLevel : base.GetCoreLevel();
	}

	protected virtual void Init(TM_UnitBaseData vData)
	{
		m_vUnitBaseData = vData;
	}

	// in order to find series skills
	protected virtual void AddSeriesSKILLs(TM_SkillBase vHostSKILL, bool bOverwrite)
	{
		// A null host or a host with no series map leaves the map unchanged.
		if (vHostSKILL == null || vHostSKILL.a_dicSERIES == null)
			return;

		foreach (var vSkill in vHostSKILL.a_dicSERIES.Values)
		{
			// check series
			if (m_dicSERIES_SKILLs.ContainsKey(vSkill.a_iID))
			{
				// Dictionary.Add throws on a duplicate key, so an existing id must be removed
				// first to replace it. Without bOverwrite the first skill stored under that id is
				// kept.
				if (bOverwrite)
				{
					// remove skill
					m_dicSERIES_SKILLs.Remove(vSkill.a_iID);
				}
				else
				{
					// just skip
					continue;
				}
			}

			// add series skill
			m_dicSERIES_SKILLs.Add(vSkill.a_iID, vSkill);
		}
	}

	// bot uses active skills by default
	protected virtual TM_SkillBase[] GetAutoSKILLs()
	{
		return GetActiveSKILLs();
	}

	protected virtual TM_SkillBase[] GetActiveSKILLs()
	{
		return null;
	}

	public virtual TM_TriggerData[] GetTriggers(TM_TriggerType eType)
	{
		return m_vUnitBaseData != null ? m_vUnitBaseData.GetTriggers(eType) : null;
	}

	public virtual TM_ItemGroupData GetDropGroup()
	{
		return null;
	}

	public virtual TM_SkillBase GetSKILL(TM_SkillSLOT eSlot)
	{
		return null;
	}

	public virtual TM_SkillBase FindSKILL(int iID)
	{
		// A series skill hides a common skill with the same id.
		if (m_dicSERIES_SKILLs.ContainsKey(iID))
			return m_dicSERIES_SKILLs[iID];

		// try to find common skill now
		return TM_SkillBase.FindCommonSKILL(iID);
	}

	public virtual TM_SkillBase PickSkill()
	{
		// default setting
		TM_SkillBase[] vAutoSKILLs = GetAutoSKILLs();
		// A null array gives null. An empty array gets through both loops and also ends up
		// returning null.
		if (vAutoSKILLs == null)
			return null;

		List<TM_SkillBase> vReadyList = new List<TM_SkillBase>();
		for (int i = 0; i < vAutoSKILLs.Length; i++)
		{
			if (vAutoSKILLs[i] != null && vAutoSKILLs[i].IsReady() == true)
				vReadyList.Add(vAutoSKILLs[i]);
		}

		// ready-status skill exists
		if (vReadyList.Count > 0)
		{
			// Each skill's rate is copied into an array at the same index as the skill, so the
			// index that comes back from the pick selects the matching skill.
			TM_SkillBase[] vReadySKILLs = TM_Util.ListToArray(vReadyList);
			int[] iRates = new int[vReadySKILLs.Length];
			for (int i = 0; i < vReadySKILLs.Length; i++)
				iRates[i] = vReadySKILLs[i].GetRate();

			// For example, two ready skills with rates 30 and 70 give {30, 70}. The first entry
			// returned is used as an index into vReadySKILLs. A null or empty result falls through
			// to the reuse-time search.
			iRates = TM_Util.Pick(iRates, 1);
			if (iRates != null && iRates.Length > 0)
				return vReadySKILLs[iRates[0]];
		}

		// ready-status skill doesn't exist: find minimal-reuse-time skill, ignore status
		TM_SkillBase vMinimalTimeSKILL = null;
		float fMinimalTime = 0f;
		for (int i = 0; i < vAutoSKILLs.Length; i++)
		{
			if (vAutoSKILLs[i] != null)
			{
				// The first non-null skill sets the baseline. The strict < keeps the earliest
				// skill on a tie, so reuse times 5, 3, 3 pick the second skill.
				if (vMinimalTimeSKILL == null || vAutoSKILLs[i].a_fReuseTime < fMinimalTime)
				{
					fMinimalTime = vAutoSKILLs[i].a_fReuseTime;
					vMinimalTimeSKILL = vAutoSKILLs[i];
				}
			}
		}

		return vMinimalTimeSKILL;
	}

	public virtual void ResetSKILLs(int iAI = 0)
	{
	}

	public virtual void UpdateSKILLs()
	{
		// No active skill is updated while this flag is false.
		if (TM_UIBase.a_bCanPlay == false)
			return;
		
		TM_SkillBase[] vSKILLs = GetActiveSKILLs();
		if (vSKILLs == null)
			return;

		for (int i = 0; i < vSKILLs.Length; i++)
		{
			if (vSKILLs[i] != null)
				vSKILLs[i].Update();
		}
	}

	public virtual int GetElementAP(TM_ElementType eElementType)
	{
		return 0;
	}

	public virtual int GetElementDP(TM_ElementType eElementType)
	{
		return 0;
	}

	public virtual int GetDropRate()
	{
		return 0;
	}

	// for SummonUnit
	public virtual float GetReturnRange()
	{
		return 0;
	}

	public virtual float GetRecoverDelay()
	{
		// Returns -1 when there is no unit data.
		return m_vUnitBaseData != null ? m_vUnitBaseData.a_fRecoverDelay : -1f;
	}

	public virtual float GetSeekRange()
	{
		return m_vUnitBaseData != null ? m_vUnitBaseData.a_fRange : 0f;
	}

	public virtual float GetSCALE()
	{
		return m_vUnitBaseData != null ? m_vUnitBaseData.a_fScale : 1f;
	}

	public virtual float GetSelectWeight()
	{
		return 0f;
	}

	public virtual long GetDropGold()
	{
		return 0;
	}

	public virtual long GetDropEXP()
	{
		return 0;
	}

	public virtual void ResetSTAGE(int iStageID)
	{
	}

	public virtual void RewardGold(long lGold)
	{
		// The result depends only on the UI callback. These methods change no state in this class.
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnRewardGold(this, lGold);
	}

	public virtual bool RewardEXP(long lEXP)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnRewardEXP(this, lEXP);

		// The bool reward, add, boost and event methods return false in this base whether or not a
		// UI is present.
		return false;
	}

	public virtual void AddGold(long lGold)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnAddGold(this, lGold);
	}

	public virtual bool AddEXP(long lEXP)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnAddEXP(this, lEXP);

		return false;
	}

	public virtual int CanLevelup(float fEXP)
	{
		// do nothing.
		return 0;
	}

	public virtual void BoostGold(long lGold)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnBoostGold(this, lGold);
	}

	public virtual bool BoostEXP(long lEXP)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnBoostEXP(this, lEXP);

		return false;
	}

	public virtual void EventGold(long lGold)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnEventGold(this, lGold);
	}

	public virtual bool EventEXP(long lEXP)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnEventEXP(this, lEXP);

		return false;
	}

	/// <summary>
	/// This float overload does not notify the UI, unlike the long overload, and returns false.
	/// </summary>
	public virtual bool AddEXP(float fEXP, float fEventExp = 0f)
	{
		return false;
	}

	// return fKeepValue
	public virtual float EventEXP(float fEXP)
	{
		return 0f;
	}

	public virtual void AddPoint(long lPoint)
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnAddPoint(this, lPoint);
	}

	public virtual void AddDropITEM(TM_ItemBase vITEM, byte btSuppressionTime = 0)
	{
		// Only the item reaches the UI callback. The suppression time is not passed on.
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.OnAddDropITEM(this, vITEM);
	}

	public virtual void AddDropITEM(TM_ItemGroupData vDropGroup, byte btSuppressionTime = 0)
	{
	}

	public virtual bool CanTrigger()
	{
		return false;
	}

	public virtual bool CanAttack()
	{
		return true;
	}

	public virtual bool CanPushed()
	{
		return true;
	}

	public virtual long a_lEXP
	{
		// The setter discards the value, so reading a_lEXP in this base always gives 0.
		get { return 0; }
		set {}
	}

	public virtual string a_strUIIcon
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_strUIIcon : null; }
	}

	public virtual string a_strNameKey
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_strNameKey : null; }
	}

	public virtual string a_strModel
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_strModel : null; }
	}

	public virtual string a_strSculptureModel
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_strSculptureModel : null; }
	}

	public virtual float a_fLowHP
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_fLowHP : 0f; }
	}

	public virtual long a_lLevelEXP
	{
		get { return 0; }
	}

	public virtual long a_lMaxEXP
	{
		get { return m_vLevelData != null ? m_vLevelData.a_lEXP : 0; }
	}

	public virtual int a_iLevel
	{
		// A unit with no level data counts as level 1.
		get { return m_vLevelData != null ? m_vLevelData.a_iLevel : 1; }
	}

	public virtual int a_iID
	{
		get { return m_vUnitBaseData != null ? m_vUnitBaseData.a_iID : 0; }
	}

	public virtual int a_iAI
	{
		get { return 0; }
	}

	public TM_UnitBaseData a_vUnitBaseData
	{
		get { return m_vUnitBaseData; }
	}
}
