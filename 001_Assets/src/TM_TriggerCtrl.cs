/*
 * Keeps the triggers and actions fired on one host object, keyed by their data ID, and keeps them
 * in step over the network. Invoke runs a trigger and, if it passes, creates and starts each
 * action it lists; Update then ticks the actions and drops the finished ones. When networking is
 * on, changes go out as trigger and action messages: Char hosts broadcast them per unit, while
 * Unit and MainUI hosts send them as object actions. Incoming changes arrive through OnCC_TRIGGER
 * and OnCC_ACTION. The host type that ResetHost records decides which send path each method takes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using M4NetCommon; 
 

[AddComponentMenu("TMComponent/Trigger Ctrl")]
public class TM_TriggerCtrl : TM_Component
{
	/// <summary>
	/// Object the triggers belong to. Actions fall back to it when Invoke gets no host, and Update
	/// passes it to each action.
	/// </summary>
	protected TM_OBJBase m_vHost = null;
	/// <summary>
	/// Network type of the host, set by ResetHost. None makes every send and remove switch do
	/// nothing.
	/// </summary>
	protected TM_NetOBJType m_eHostTYPE = TM_NetOBJType.None;

    /// <summary>
    /// Triggers by trigger data ID. An entry may be null, in which case it is rebuilt on the next
    /// lookup.
    /// </summary>
    protected Dictionary<int, TM_TriggerBase> m_dicTRIGGER = new Dictionary<int, TM_TriggerBase>(); 
    /// <summary>
    /// Running actions by action data ID. While an ID is present, Invoke will not start that action
    /// again.
    /// </summary>
    protected Dictionary<int, TM_ActionBase> m_dicACTION = new Dictionary<int, TM_ActionBase>(); 
     
    /// <summary>
    /// Setting the host goes through ResetHost, so m_eHostTYPE is recomputed along with it.
    /// </summary>
    public    TM_OBJBase a_vHost    { get { return m_vHost;  } 	set { ResetHost(value); } }

    /// <summary>
    /// Builds a CC_ENTER snapshot of every tracked trigger and action for vUNIT and stamps each
    /// with the unit ID. Entries that are null or have no data are left out.
    /// </summary>
    public virtual CC_ENTER ToCC_ENTER(TM_UnitBase vUNIT)
    {
        if (vUNIT == null) return null;

        CC_ENTER vMsg = new CC_ENTER(vUNIT.GetCC_UNIT_DATA());
        foreach (TM_TriggerBase vTRIGGER in m_dicTRIGGER.Values)
        {
            if (vTRIGGER == null || vTRIGGER.a_vTriggerData == null) continue;

            var vCC = new CC_CHAR_TRIGGER(vTRIGGER.ToCC_TRIGGER(false));
            vCC.m_iTriggerID = vTRIGGER.a_vTriggerData.a_iID;
            vCC.m_lUnitID = vUNIT.a_lUnitID;
            vMsg.m_vTRIGGERs.Add(vCC);
        }
        foreach (TM_ActionBase vACTION in m_dicACTION.Values)
        {
            if (vACTION == null || vACTION.a_vActionData == null) continue;

            // Actions are serialized against this controller's host, not against vUNIT.
            var vCC = new CC_CHAR_ACTION(vACTION.ToCC_ACTION(m_vHost, false));
            vCC.m_iActionID = vACTION.a_vActionData.a_iID;
            vCC.m_lUnitID = vUNIT.a_lUnitID;
            vMsg.m_vACTIONs.Add(vCC);
        }
        return vMsg;
    }
    /// <summary>
    /// Runs the trigger for vData, creating it on first use. If the trigger cannot be built or its
    /// Invoke returns false, no action starts.
    /// </summary>
    public virtual void Invoke(TM_TriggerData vData, TM_OBJBase vHost, int iTrap)
    {
		var vTrigger = GetTRIGGER(vData); 
        if (vTrigger == null || vTrigger.Invoke(this, vHost, iTrap) == false) return; 
         
        // A null host falls back to m_vHost only here, after the trigger has already been given
        // the caller's value.
        if (vHost == null) vHost = m_vHost;
        for (int i = 0; i < vData.a_vActions.Length; i++)
		{
            // An action ID already in m_dicACTION is skipped, so an action that is still running
            // is not invoked again until Update removes it.
            if (vData.a_vActions[i] == null ||  m_dicACTION.ContainsKey(vData.a_vActions[i].a_iID)) continue;

            var vAction = GetACTION(vData.a_vActions[i]);
			if (vAction != null) vAction.Invoke(vHost);
        }
    }
	/// <summary>
	/// Applies a remote trigger change. A deleted message drops the entry; any other message is
	/// passed to the trigger, which is created from chart data if needed.
	/// </summary>
	public virtual void OnCC_TRIGGER(CC_TRIGGER vMSG, int iTriggerID) 
    {
        if (vMSG == null) return;
        if (vMSG.m_bDeleted == true)
        {
            if (m_dicTRIGGER.ContainsKey(iTriggerID))
                m_dicTRIGGER.Remove(iTriggerID);
            return;
        }
        // GetTRIGGER(int) creates and stores the trigger when it is missing, so an update for an
        // untracked ID adds it.
        var vTrigger = GetTRIGGER(iTriggerID); if (vTrigger == null) return;
        vTrigger.OnCC_TRIGGER(vMSG);
    }
    /// <summary>
    /// Works like OnCC_TRIGGER but for actions; vHost and bDoAction are passed to the action
    /// unchanged.
    /// </summary>
    public virtual void OnCC_ACTION(CC_ACTION vMSG, TM_OBJBase vHost, int iActionID, bool bDoAction) 
    {
        if (vMSG == null) return;
        if (vMSG.m_bDeleted == true)
        {
            if (m_dicACTION.ContainsKey(iActionID))
                m_dicACTION.Remove(iActionID);
            return;
        }
        var vAction = GetACTION(iActionID); if (vAction == null) return;
        vAction.OnCC_ACTION(vMSG, vHost, bDoAction);
    }
    /// <summary>
    /// Char hosts broadcast a per-unit message carrying the unit ID. Unit and MainUI hosts send an
    /// object action, and any other host type sends nothing.
    /// </summary>
    public virtual void SendCC_TRIGGER(TM_TriggerBase vTrigger)
    {
        switch (m_eHostTYPE)
        {
            case TM_NetOBJType.Char: SendCC_CHAR_TRIGGER(m_vHost as TM_UnitBase, vTrigger, false); break;
            case TM_NetOBJType.MainUI:
            case TM_NetOBJType.Unit: SendCC_TRIGGER(vTrigger, false); break;
        }
    }
    /// <summary>
    /// Only sends the deletion; the local entry stays until a deleted message is handled.
    /// </summary>
    public virtual void RemoveCC_TRIGGER(TM_TriggerBase vTrigger) 
    {
        switch (m_eHostTYPE)
        {
            case TM_NetOBJType.Char: SendCC_CHAR_TRIGGER(m_vHost as TM_UnitBase, vTrigger, true); break;
            case TM_NetOBJType.MainUI:
            case TM_NetOBJType.Unit: SendCC_TRIGGER(vTrigger, true); break;
        }
    }
    /// <summary>
    /// Uses the same routing as SendCC_TRIGGER. A null vHost means nothing is sent, because the
    /// send helpers refuse non-delete messages without a host.
    /// </summary>
    public virtual void SendCC_ACTION(TM_ActionBase vAction, TM_OBJBase vHost)
    {
        switch (m_eHostTYPE)
        {
            case TM_NetOBJType.Char: SendCC_CHAR_ACTION(m_vHost as TM_UnitBase, vAction, vHost, false); break;
            case TM_NetOBJType.MainUI:
            case TM_NetOBJType.Unit: SendCC_ACTION(vAction, vHost, false); break;
        }
    }
    public virtual void RemoveCC_ACTION(TM_ActionBase vAction)
    {
        switch (m_eHostTYPE)
        {
            case TM_NetOBJType.Char: SendCC_CHAR_ACTION(m_vHost as TM_UnitBase, vAction, null, true); break;
            case TM_NetOBJType.MainUI:
            case TM_NetOBJType.Unit: SendCC_ACTION(vAction, null, true); break;
        }
    } 
    /// <summary>
    /// With networking on, only the delete message goes out, and the entry stays until OnCC_TRIGGER
    /// sees m_bDeleted. With networking off, the entry is removed at once.
    /// </summary>
    public virtual void ResetTrigger(int iID)
    { 
        if (m_dicTRIGGER.ContainsKey(iID) == false) return;
        if (TM_UIBase.a_bCanUseNET == true) RemoveCC_TRIGGER(m_dicTRIGGER[iID]);
        else m_dicTRIGGER.Remove(iID);
    }
    public virtual void ResetAction(int iID)
    {
        if (m_dicACTION.ContainsKey(iID) == false) return;
        if (TM_UIBase.a_bCanUseNET == true) RemoveCC_ACTION(m_dicACTION[iID]);
        else m_dicACTION.Remove(iID);
    } 
    /// <summary>
    /// With networking on, sends a delete for each trigger and leaves m_dicTRIGGER to the returning
    /// messages; with it off, clears the map directly. A Char host that is not a TM_UnitBase sends
    /// nothing.
    /// </summary>
    public virtual void ClearTrigger()
    {
        if (TM_UIBase.a_bCanUseNET == true)
        {
            switch (m_eHostTYPE)
            {
                case TM_NetOBJType.Char:
                    if (m_vHost as TM_UnitBase == null) return;

                    foreach (TM_TriggerBase vTrigger in m_dicTRIGGER.Values)
                    {
                        SendCC_CHAR_TRIGGER(m_vHost as TM_UnitBase, vTrigger, true);
                    }
                    break;
                case TM_NetOBJType.MainUI:
                case TM_NetOBJType.Unit:
                    foreach (TM_TriggerBase vTrigger in m_dicTRIGGER.Values)
                    {
                        SendCC_TRIGGER(vTrigger, true);
                    }
                    break;
            }
        }
        else m_dicTRIGGER.Clear();
    }
    public virtual void ClearAction()
    {
        if (TM_UIBase.a_bCanUseNET == true)
        {
            switch (m_eHostTYPE)
            {
                case TM_NetOBJType.Char:
                    if (m_vHost as TM_UnitBase == null) return;

                    foreach (TM_ActionBase vAction in m_dicACTION.Values)
                    {
                        SendCC_CHAR_ACTION(m_vHost as TM_UnitBase, vAction, null, true);
                    }
                    break;
                case TM_NetOBJType.MainUI:
                case TM_NetOBJType.Unit:
                    foreach (TM_ActionBase vAction in m_dicACTION.Values)
                    {
                        SendCC_ACTION(vAction, null, true);
                    }
                    break;
            }
        }
        else m_dicACTION.Clear();
    } 
    /// <summary>
    /// Unlike ClearTrigger and ClearAction, this sends deletes where the host type allows and then
    /// always empties both maps locally.
    /// </summary>
    public virtual void ClearALL()
    {
        switch (m_eHostTYPE)
        {
            case TM_NetOBJType.Char:
                {
                    var vUNIT = m_vHost as TM_UnitBase;
                    if (vUNIT != null)
                    {
                        foreach (TM_TriggerBase vTrigger in m_dicTRIGGER.Values)
                        {
                            SendCC_CHAR_TRIGGER(vUNIT, vTrigger, true);
                        }
                        foreach (TM_ActionBase vAction in m_dicACTION.Values)
                        {
                            SendCC_CHAR_ACTION(vUNIT, vAction, null, true);
                        }
                    }
                }
                break;
            case TM_NetOBJType.MainUI:
            case TM_NetOBJType.Unit:
                {
                    foreach (TM_TriggerBase vTRIGGER in m_dicTRIGGER.Values) SendCC_TRIGGER(vTRIGGER, true);
                    foreach (TM_ActionBase vACTION in m_dicACTION.Values) SendCC_ACTION(vACTION, null, true);
                }
                break;
        }
        m_dicTRIGGER.Clear();
        m_dicACTION.Clear();
    }
     
    protected virtual void SendCC_CHAR_TRIGGER(TM_UnitBase vUNIT, TM_TriggerBase vTrigger, bool bDeleted) 
    {
        // Returns early when the unit is null or its CanREV() is true, when the trigger or its
        // data is missing, or when networking is off.
        if (vUNIT == null || vUNIT.CanREV() == true || vTrigger == null || vTrigger.a_vTriggerData == null || TM_UIBase.a_bCanUseNET == false) return;

        // Without a GAME_ROOM session the message is dropped without notice.
        TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM); if (vSession == null) return;
        var vCC = new CC_CHAR_TRIGGER(vTrigger.ToCC_TRIGGER(bDeleted));
        vCC.m_iTriggerID = vTrigger.a_vTriggerData.a_iID;
        vCC.m_lUnitID = vUNIT.a_lUnitID;

        vSession.SendCS_BROADCASTING(0, vCC);
    }
    protected virtual void SendCC_TRIGGER(TM_TriggerBase vTrigger, bool bDeleted)
    {
        if (m_vHost == null || vTrigger == null || vTrigger.a_vTriggerData == null  || TM_UIBase.a_bCanUseNET == false) return;

        TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM); if (vSession == null) return;
        // The object ID is built from the host's net type, the host's net ID and the trigger data
        // ID.
        vSession.SendCS_OBJACTION(TM_NetOBJType.Trigger, TM_Util.ToNetObjID(m_vHost.a_eNetHostTYPE, m_vHost.a_lNetHostID, vTrigger.a_vTriggerData.a_iID), vTrigger.ToCC_TRIGGER(bDeleted));
    }
    protected virtual void SendCC_CHAR_ACTION(TM_UnitBase vUNIT, TM_ActionBase vAction, TM_OBJBase vHost, bool bDeleted)
    {
        if (vUNIT == null || vUNIT.CanREV() == true || vAction == null || vAction.a_vActionData == null || TM_UIBase.a_bCanUseNET == false) return;
        // A non-delete action message needs a host, while deletes go out with a null host.
        if (bDeleted == false && vHost == null) return;

        TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM); if (vSession == null) return;
        var vCC = new CC_CHAR_ACTION(vAction.ToCC_ACTION(vHost, bDeleted));
        vCC.m_iActionID = vAction.a_vActionData.a_iID;
        vCC.m_lUnitID = vUNIT.a_lUnitID;

        vSession.SendCS_BROADCASTING(0, vCC);
    }
    protected virtual void SendCC_ACTION(TM_ActionBase vAction, TM_OBJBase vHost, bool bDeleted)
    {
        if (m_vHost == null || vAction == null || vAction.a_vActionData == null || TM_UIBase.a_bCanUseNET == false) return;
        if (bDeleted == false && vHost == null) return;

        TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM); if (vSession == null) return;
        vSession.SendCS_OBJACTION(TM_NetOBJType.Action, TM_Util.ToNetObjID(m_vHost.a_eNetHostTYPE, m_vHost.a_lNetHostID, vAction.a_vActionData.a_iID), vAction.ToCC_ACTION(vHost, bDeleted));
    }


    /// <summary>
    /// The host type becomes None when vHost is null or networking is off, which makes the Send and
    /// Remove methods no-ops for this host.
    /// </summary>
    protected virtual void ResetHost(TM_OBJBase vHost) 
    {
        m_eHostTYPE = (vHost != null && TM_UIBase.a_bCanUseNET == true) ? vHost.a_eNetHostTYPE : TM_NetOBJType.None;
        m_vHost = vHost; 
    }


    /// <summary>
    /// Returns the stored trigger for vData.a_iID, creating and storing one when the ID is absent
    /// or maps to null. For example, the first call with ID 5 adds key 5, and later calls return
    /// that same instance.
    /// </summary>
    protected virtual TM_TriggerBase GetTRIGGER(TM_TriggerData vData)
    {
        TM_TriggerBase vTrigger = null; if (vData == null) return vTrigger;

        if (m_dicTRIGGER.ContainsKey(vData.a_iID) == true)
        {
            if (m_dicTRIGGER[vData.a_iID] == null) 
                m_dicTRIGGER[vData.a_iID] = TM_TriggerBase.CreateTrigger<TM_TriggerBase>(vData);
            
            vTrigger = m_dicTRIGGER[vData.a_iID];
        }
        else
        {
            vTrigger = TM_TriggerBase.CreateTrigger<TM_TriggerBase>(vData);
            m_dicTRIGGER.Add(vData.a_iID, vTrigger);
        }
        return vTrigger;
        
    }
    /// <summary>
    /// Looks up trigger data in the LocalStart chart; if no data comes back, the result is null.
    /// </summary>
    protected virtual TM_TriggerBase GetTRIGGER(int iTriggerID)
    {
		return GetTRIGGER(TM_GameMGR.a_inst.GetData<TM_TriggerData>(TM_ChartType.LocalStart, iTriggerID)); 
    }

    /// <summary>
    /// Uses the same lookup-or-create logic as GetTRIGGER, passing this controller in when an
    /// action is created.
    /// </summary>
    protected virtual TM_ActionBase GetACTION(TM_ActionData vData)
    {
        TM_ActionBase vAction = null; if (vData == null) return vAction;

        if (m_dicACTION.ContainsKey(vData.a_iID) == true)
        {
            if (m_dicACTION[vData.a_iID] == null)
                m_dicACTION[vData.a_iID] = TM_ActionBase.CreateAction<TM_ActionBase>(vData, this);
            vAction = m_dicACTION[vData.a_iID];
        }
        else
        {
            vAction = TM_ActionBase.CreateAction<TM_ActionBase>(vData, this);
            m_dicACTION.Add(vData.a_iID, vAction);
        }
        return vAction;
    }
    protected virtual TM_ActionBase GetACTION(int iActionID) 
    {
        // Reads action data from the Action chart, whereas triggers come from LocalStart.
        return GetACTION(TM_GameMGR.a_inst.GetData<TM_ActionData>(TM_ChartType.Action, iActionID)); 
    }

    /// <summary>
    /// Ticks every action with the host. Null entries and actions whose UpdateAction returns true
    /// are collected first, because removing keys while enumerating the dictionary would throw.
    /// </summary>
    protected override void Update()
    {
        List<int> vEnd = new List<int>();
        base.Update(); 
        foreach (int iACTION in m_dicACTION.Keys)
        {
            if (m_dicACTION[iACTION] == null || m_dicACTION[iACTION].UpdateAction(m_vHost) == true)
                vEnd.Add(iACTION);
        }
        foreach (int iACTION in vEnd)
        {
            // Sends the deletion before the local removal; for a null entry the send helpers
            // return early.
            RemoveCC_ACTION(m_dicACTION[iACTION]);
            m_dicACTION.Remove(iACTION);
        }
    }
}
