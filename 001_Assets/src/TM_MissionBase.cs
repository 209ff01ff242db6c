/*
 * Holds one mission's runtime state (identifier, completion, reward flag and creation tick) on top
 * of its static TM_MissionData and a list of condition objects, one of which carries the progress
 * count. CreateMission builds and initializes an instance, SetConditionData adds the conditions,
 * and FromJSON restores saved state; saved progress is only restored once conditions exist, so
 * that order matters. ToJSON and ToAPI write the state back out as string fields, and the getters
 * derive stage ID, reward and linked-mission status from the identifier and data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class TM_MissionBase
{
	protected long m_lGUID;
	protected long m_lVersion;
	protected bool m_bComplete;
	protected bool m_bRewarded;
	protected long m_lCreateTick;
	protected bool m_bUpdate;
	protected TM_MissionData m_vMissionData;
    protected TM_MissionConditionBase m_vProgressCondition;
	protected List<TM_MissionConditionBase> m_vCondition = new List<TM_MissionConditionBase>();
	private const int m_iDIV_ADVLOOP_GUID_ID = 10;
	private const string m_strGUIDKEY = "GUID";
	private const string m_strCompleteKEY = "Complete";	
	private const string m_strRewardedKEY = "Rewarded";
    private const string m_strStageIDKEY = "StageID";
	private const string m_strCharIndexKEY = "CharIndex";
	private const string m_strProgressKEY = "Progress";
	private const string m_strCreateTickKEY = "CreateTick";
	public TM_MissionBase() { }
	/// <summary>
	/// Returns null for null data or for a mission type outside the listed cases. The object built
	/// is always a plain TM_MissionBase, so the final cast yields null whenever T is a more derived
	/// type.
	/// </summary>
	public static T CreateMission<T>(TM_MissionData vData) where T : TM_MissionBase
	{
		TM_MissionBase vMission = null;
		if(vData == null)
			return null;
		switch(vData.a_eMissionType)
		{
		case TM_MissionType.daily:
		case TM_MissionType.weekly:
		case TM_MissionType.monthly:
		case TM_MissionType.loop:
		case TM_MissionType.advloop:
		case TM_MissionType.challenge:
		case TM_MissionType.attend:
			vMission = new TM_MissionBase();
			break;
		}
		if(vMission != null)
			vMission.Initialize(vData);
		return vMission as T;
	}
	//--------//
	// FOR DB //
	//--------//
	public virtual void FromJSON(JSONNode vDATA)
	{
		if(vDATA == null)
			return;
        m_lGUID = TM_JSONCtrl.GetLONG(vDATA, m_strGUIDKEY, 0);
		// Flags are stored as bytes; only the value 1 reads as true, and any other value,
		// including a missing key, reads as false.
		m_bComplete = (TM_JSONCtrl.GetBYTE(vDATA, m_strCompleteKEY, 0) == 1 ? true : false);
		m_bRewarded = (TM_JSONCtrl.GetBYTE(vDATA, m_strRewardedKEY, 0) == 1 ? true : false);
		m_lCreateTick = TM_JSONCtrl.GetLONG(vDATA, m_strCreateTickKEY, 0);
		// With no conditions yet, the saved progress value is discarded rather than stored.
		if(a_vProgressCondition != null)
            a_vProgressCondition.a_iProgressValue = TM_JSONCtrl.GetINT(vDATA, m_strProgressKEY, 0);
        // For loop missions the restored creation tick is also passed to the mission manager's
        // ResetTimeNOW.
        if(m_vMissionData != null && m_vMissionData.a_eMissionType == TM_MissionType.loop)
            TM_MissionMGR.a_inst.ResetTimeNOW(m_lCreateTick);
	}
	public virtual JSONNode ToJSON()
	{
		// Returns null until Initialize has supplied mission data. Every value is written as a
		// string, the flags as "1" or "0", and progress is 0 when the mission has no conditions.
		if(m_vMissionData == null)
			return null;
		JSONNode vDATA = JSON.Parse("{}");
		TM_JSONCtrl.Set(vDATA, m_strGUIDKEY, m_lGUID.ToString());
		TM_JSONCtrl.Set(vDATA, m_strCompleteKEY, (m_bComplete == true ? 1 : 0).ToString());
		TM_JSONCtrl.Set(vDATA, m_strRewardedKEY, (m_bRewarded == true ? 1 : 0).ToString());
		TM_JSONCtrl.Set(vDATA, m_strCreateTickKEY, m_lCreateTick.ToString());
		TM_JSONCtrl.Set(vDATA, m_strProgressKEY, a_iProgressValue.ToString());
		return vDATA;
	}
	public virtual JSONNode ToAPI()
	{
		if(m_vMissionData == null)
			return null;
		JSONNode vDATA = JSON.Parse("{}");
		// Unlike ToJSON, this output also carries the mission data ID.
		TM_JSONCtrl.SetString(vDATA, "v4", m_lGUID.ToString());
		TM_JSONCtrl.SetString(vDATA, "v5", m_vMissionData.a_iID.ToString());
		TM_JSONCtrl.SetString(vDATA, "v6", (m_bComplete == true ? 1 : 0).ToString());
		TM_JSONCtrl.SetString(vDATA, "v7", (m_bRewarded == true ? 1 : 0).ToString());
		TM_JSONCtrl.SetString(vDATA, "v8", m_lCreateTick.ToString());
		TM_JSONCtrl.SetString(vDATA, "v9", a_iProgressValue.ToString());
		return vDATA;
	}
	//-------//
	// FOR C //
	//-------//
	public virtual void Initialize(TM_MissionData vMissionData)
	{
        // vMissionData must not be null; the GUID starts as the mission data ID and FromJSON may
        // later replace it.
        m_vCondition.Clear();
		m_vMissionData = vMissionData;
		m_lGUID = m_vMissionData.a_iID;
	}
	public virtual void SetConditionData(List<TM_MissionConditionData> vData)
	{
		// vData must not be null. Conditions are appended to any already present; a condition
		// whose data is flagged as progress becomes the progress condition, and if several are
		// flagged the last one wins.
		for(int i=0; i < vData.Count; ++i)
		{
			TM_MissionConditionData vConditionData = vData[i];
			TM_MissionConditionBase vCondition = TM_MissionConditionBase.CreateCondition<TM_MissionConditionBase>(vConditionData);
			if(vCondition != null)
			{
                if(vCondition.a_vConditionData.a_bProgress == true)
                    m_vProgressCondition = vCondition;
				m_vCondition.Add(vCondition);
			}
		}
	}
	public long a_lGUID { get {return m_lGUID;} set {m_lGUID = value;} }
	public long a_lVersion { get {return m_lVersion;} set {m_lVersion = value;} }
	public bool a_bComplete { get {return m_bComplete;} set {m_bComplete = value;} }
	public bool a_bRewarded { get {return m_bRewarded;} set {m_bRewarded = value;} }
	// CHECK REWARDED LINK MISSION
	public bool a_bLinkRewarded
	{
		get
		{
			// True when there is no linked mission (ID 0 or below), when the linked mission of the
			// same type cannot be found, or when it is both complete and rewarded.
			if(m_vMissionData.a_iLinkMission > 0)
			{
				TM_MissionBase vMission = TM_MissionMGR.a_inst.GetMission(m_vMissionData.a_eMissionType, m_vMissionData.a_iLinkMission);
				if(vMission == null)
					return true;
				if(vMission.a_bComplete == true && vMission.a_bRewarded == true)
					return true;
				return false;
			}
			return true;
		}
	}
	public long a_lCreateTick { get {return m_lCreateTick;} set {m_lCreateTick = value;} }
	public bool a_bUpdate { get {return m_bUpdate;} set {m_bUpdate = value;} }
	/// <summary>
	/// Integer division of the GUID by 10, e.g. GUID 12345 gives stage 1234.
	/// </summary>
	public int a_iStageID { get { return (int)(m_lGUID/m_iDIV_ADVLOOP_GUID_ID); } }
	public int a_iRewardValue
	{
		get
		{
			// For advloop missions with a reward rate, the base reward is scaled by the stage's
			// rate and rounded half up by adding 0.5 before truncating: rate 1.5 and base 7 give
			// 10.5 + 0.5 = 11. A missing stage gives 0.
			if(m_vMissionData.a_eMissionType == TM_MissionType.advloop && m_vMissionData.a_bRewardRate == true)
			{
                TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(a_iStageID);
                if(vStageDB == null || vStageDB.a_vStageData == null)
                    return 0;
                if(vStageDB.a_vStageData != null && m_vMissionData != null)
                {
                    int iReward = (int)(vStageDB.a_vStageData.a_fRewardRate * m_vMissionData.a_iRewardValue + 0.5f);
                    return iReward;
                }
            }
			if(m_vMissionData != null)
			    return m_vMissionData.a_iRewardValue;
			return 0;
		}
	}
	public int a_iProgressValue { get { return ((a_vProgressCondition != null) ? a_vProgressCondition.a_iProgressValue : 0); } }
	public TM_MissionData a_vMissionData { get { return m_vMissionData; } }
    /// <summary>
    /// Falls back to the first condition when none is flagged as progress, and to null when there
    /// are no conditions.
    /// </summary>
    public TM_MissionConditionBase a_vProgressCondition { get { return (m_vProgressCondition != null) ? m_vProgressCondition : (m_vCondition.Count > 0) ? m_vCondition[0] : null; } }
	public List<TM_MissionConditionBase> a_vCondition { get { return m_vCondition; } }
}
