/*
 * Base MonoBehaviour holding helpers that subclasses call: localized label text, particle scaling,
 * component toggling, effect spawning with target picking, trigger and action handling, and
 * network sends. A trigger controller is created lazily by InitTriggerCtrl and then receives
 * triggers through OnTRIGGER and reset actions through OnACTION. The network send methods require
 * TM_UIBase.a_bCanUseNET and a ready game-room session, and do nothing otherwise. a_vColliderHost,
 * a_eNetHostTYPE, a_lNetHostID and GetDockingPoint return neutral defaults here that subclasses
 * can override.
 */
using UnityEngine;
using System.Collections.Generic;
using M4NetCommon;

[AddComponentMenu("")]
public class TM_OBJBase : MonoBehaviour
{
	protected TM_TriggerCtrl m_vTriggerCtrl=null;

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnApplicationQuit()
	{
	}

	/// <summary>
	/// Builds a delegate to a named method on vTarget and fills its parameter slots in order from
	/// vPARAMs; a null target gives null.
	/// </summary>
	protected virtual EventDelegate CreateEventDelegate(MonoBehaviour vTarget,string strMethod,params object[] vPARAMs)
	{
		if(vTarget == null)
			return null;

		var	vData = new EventDelegate(vTarget,strMethod);

		if(vPARAMs == null)
			return vData;
		for(int i=0;i<vPARAMs.Length;i++)
			vData.parameters[i] = new EventDelegate.Parameter(vPARAMs[i]);

		return vData;
	}

	protected virtual bool IsDestroyMethod(EventDelegate vDelegate,GameObject vTarget)
	{
		if(vDelegate == null || vDelegate.target == null || string.IsNullOrEmpty(vDelegate.methodName))
			return false;

		// Matches only a delegate whose target is exactly a TM_GameObjCtrl on vTarget itself and
		// whose method name is exactly Destroy.
		if(vDelegate.target.gameObject == vTarget && vDelegate.target.GetType() == typeof(TM_GameObjCtrl) && vDelegate.methodName.Equals("Destroy"))
			return true;

		return false;
	}

	public virtual void ResetParticleSCALEs(float fScale)
	{
		ResetParticleSCALEs(gameObject,fScale);
	}

	/// <summary>
	/// Multiplies, not sets, the start speed and size of every particle system under vOBJ, inactive
	/// ones included; calling twice with 2 gives a factor of 4.
	/// </summary>
	public virtual void ResetParticleSCALEs(GameObject vOBJ,float fScale)
	{
		if(vOBJ == null)
			return;
		ParticleSystem[] vSystems = vOBJ.GetComponentsInChildren<ParticleSystem>(true);
		if(vSystems == null)
			return;
		for(int i=0;i<vSystems.Length;i++)
		{
			var main = vSystems[i].main;
			main.startSpeedMultiplier *= fScale;
			main.startSizeMultiplier *= fScale;
		}
	}

	protected virtual void ResetLocalizeKEY(UILocalize vKEY,string strKEY)
	{
		// Keys unknown to Localization leave the label unchanged; the refresh message is sent only
		// when the object is active in the hierarchy.
		if(vKEY == null || string.IsNullOrEmpty(strKEY) || !Localization.Exists(strKEY))
			return;

		vKEY.key = strKEY;
		if(vKEY.gameObject.activeInHierarchy)
			vKEY.SendMessage("OnLocalize");
	}

	protected virtual void ResetFormatKEY(UILabel vLabel,string strKEY,params object[] args)
	{
		if(vLabel == null || string.IsNullOrEmpty(strKEY) || !Localization.Exists(strKEY))
			return;

		string fm = Localization.Get(strKEY);
		vLabel.text = string.Format(fm,args);
	}

	protected virtual void ResetWealth(UILabel vLabel,long iValue)
	{
		if(vLabel == null)
			return;

		// The number becomes a string, is parsed back in InsertComma, and is then formatted with
		// the localized wealth pattern.
		vLabel.text = InsertComma(iValue.ToString());
	}

	protected string InsertComma(string strInput){
		return string.Format(Localization.Get("text_key_ui_format_wealth"),long.Parse(strInput));
	}

	protected virtual void SetPause(bool bPause)
	{
		// Pausing sets time scale 0 and unpausing sets 1, so any other scale in effect is
		// replaced.
		TM_TimeMGR.a_inst.ResetTimeScale(bPause ? 0 : 1);
	}

	protected virtual void ActivateComponents<T>(bool bActivate) where T : Behaviour
	{
		T[] vComponents = gameObject.GetComponents<T>();
		if(vComponents == null)
			return;

		for(int i=0;i<vComponents.Length;i++)
			vComponents[i].enabled = bActivate;
	}

	protected virtual void ActivateColliders(bool bActivate)
	{
		Collider[] vColliders = gameObject.GetComponents<Collider>();
		if(vColliders == null)
			return;

		for(int i=0;i<vColliders.Length;i++)
			vColliders[i].enabled = bActivate;
	}

	/// <summary>
	/// Returns null unless this object has a collider host whose host unit is a TM_AnimatableUnit;
	/// the pick itself is done by the skill.
	/// </summary>
	protected virtual List<T> PickTargets<T>(TM_UIBaseEx vHostUI,TM_SkillBase vSkill,Vector3 vPOS,Vector3 vDIR,float fRangeMIN,float fRangeMAX,bool bCheckAdvRate,Dictionary<int,TM_UnitBase> dicEXCEPT) where T : TM_AnimatableUnit
	{
		if(vHostUI == null || vSkill == null)
			return null;

		var	vHostCtrl = a_vColliderHost;
		if(vHostCtrl == null)
			return null;

		TM_AnimatableUnit vHost = vHostCtrl.a_vHostUnit as TM_AnimatableUnit;
		if(vHost == null)
			return null;

		return vSkill.PickTargets<T>(vHostUI,vHost,vPOS,vDIR,fRangeMIN,fRangeMAX,bCheckAdvRate,dicEXCEPT);
	}

	protected virtual void ResetColliderHostCtrl(GameObject vDATA,TM_ColliderHostCtrl vHostData)
	{
		if(vDATA == null)
			return;
		TM_ColliderHostCtrl[] vScripts = vDATA.GetComponentsInChildren<TM_ColliderHostCtrl>();
		if(vScripts == null)
			return;

		for(int i=0;i<vScripts.Length;i++)
		{
			if(vScripts[i] != null)
				vScripts[i].ResetData(vHostData);
		}
	}

	/// <summary>
	/// Spawns an effect prefab only if it has an auto-starting TM_TimerCtrl with a destroy method.
	/// When the collider host needs targets, it also requires an active skill and a non-null target
	/// list before spawning.
	/// </summary>
	protected virtual void InvokeFX(GameObject vDATA)
	{
		if(vDATA == null)
			return;

		var	vTimerCTRL = vDATA.GetComponent<TM_TimerCtrl>();
		if(vTimerCTRL == null || !vTimerCTRL.a_bAutoStart || !vTimerCTRL.HasDestroyMethod())
			return;

		var	vHostCtrl = a_vColliderHost;
		List<TM_AnimatableUnit> vTargets = null;

		var vSkill = vHostCtrl == null ? null : vHostCtrl.a_vActiveSkill;
		if(vHostCtrl != null && vHostCtrl.a_bNeedTarget)
		{
			if(vSkill == null)
				return;

			vTargets = PickTargets<TM_AnimatableUnit>(TM_UIBase.a_vCurrentUI as TM_UIBaseEx,vSkill,transform.position ,transform.forward,vSkill.GetRangeMIN(),vSkill.GetRangeMAX(),false,vHostCtrl.a_dicHIT);
			if(vTargets == null)
				return;
		}

		// Without a TM_DockingCtrl the clone is made under this transform, then moved to this
		// object's parent while keeping its world pose; with one it stays under the docking point.
		// Particles are later scaled by the ratio of the clone's largest world scale to the value
		// taken right after spawning, or by 0 if that value is not positive.
		var vClone = vDATA.GetComponent<TM_DockingCtrl>();

		GameObject clone = null;
		if(vClone == null)
		{
			clone = Instantiate(vDATA,transform,false);
			clone.transform.SetParent(transform.parent,true);
		}
		else
			clone = Instantiate(vDATA,GetDockingPoint(vClone.a_iDockingPoint),false);
		
		// ==========================
		// set size with host's

		var fScale = TM_Util.GetMAX(clone.transform.lossyScale);

		// ==========================
		// set missile target

		if(vSkill != null)
		{
			// Targets from the earlier pick are reused when there was one; otherwise they are
			// picked now. Missiles and targets pair by index up to the shorter count, so with 3
			// targets and 5 missiles the last two missiles get none.
			var vMissiles = clone.GetComponentsInChildren<TM_MissileCtrl>();
			if(vMissiles != null && vMissiles.Length > 0)
			{
				if(vTargets == null)
					vTargets = PickTargets<TM_AnimatableUnit>(TM_UIBase.a_vCurrentUI as TM_UIBaseEx,vSkill,transform.position ,transform.forward,vSkill.GetRangeMIN(),vSkill.GetRangeMAX(),false,vHostCtrl.a_dicHIT);

				if(vTargets != null)
				{
					int count = vTargets.Count < vMissiles.Length ? vTargets.Count : vMissiles.Length;
					for(int i=0;i<count;i++)
						vMissiles[i].a_vTarget = vTargets[i];
				}
			}
		}
		// ==========================
		// reset objs

		ResetParticleSCALEs(clone,fScale > 0 ? TM_Util.GetMAX(clone.transform.lossyScale) / fScale : 0);
		// Every TM_ColliderHostCtrl under the clone is pointed at this object's collider host,
		// which may be null.
		ResetColliderHostCtrl(clone,vHostCtrl);
	}

	//! ===========================================================
	//! for common

	protected virtual T InitCtrl<T>() where T : Behaviour
	{
		var	vCtrl = gameObject.GetComponent<T>();
		// Reuses an existing component of type T or adds one, so repeated calls add no duplicates.
		return vCtrl == null ? gameObject.AddComponent<T>() : vCtrl;
	}

	public virtual void ExecDelegates(EventDelegate[] vDelegates)
	{
		if(vDelegates == null || vDelegates.Length < 1)
			return;

		for(int i=0;i<vDelegates.Length;i++)
			ExecDelegate(vDelegates[i]);
	}

	public virtual void ExecDelegate(EventDelegate vDelegate)
	{
		if(vDelegate != null)
			vDelegate.Execute();
	}

	public virtual void ExecFXs(GameObject[] vFXs)
	{
		if(vFXs == null || vFXs.Length < 1)
			return;

		for(int i=0;i<vFXs.Length;i++)
			InvokeFX(vFXs[i]);
	}

	protected virtual TM_ColliderHostCtrl GetColliderHostCtrl(Collider vCollider)
	{
		if(vCollider == null)
			return null;

		var	vColliderCTRL = vCollider.gameObject.GetComponent<TM_ColliderCtrl>();
		
		// Resolves the host through the TM_ColliderCtrl on the collider's own object; none there
		// gives null.
		return vColliderCTRL == null ? null : vColliderCTRL.a_vColliderHost;
	}

	protected virtual TM_Session CheckSession(M4NetCommon.GROUP_TYPE eTYPE)
	{
		var vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(eTYPE);
		// A session that exists but is not ready is treated as absent.
		return vSession != null && vSession.a_bReady ? vSession : null;
	}

	public virtual Transform GetDockingPoint(int iDockingPoint)
	{
		return transform;
	}

	public TM_TriggerCtrl a_vTriggerCtrl
	{
		get{return m_vTriggerCtrl;}
	}

	/// <summary>
	/// The first call creates or reuses the component and sets its host to this object; later calls
	/// return it unchanged.
	/// </summary>
	public virtual TM_TriggerCtrl InitTriggerCtrl()
	{
		if(m_vTriggerCtrl != null)
			return m_vTriggerCtrl;

		m_vTriggerCtrl = InitCtrl<TM_TriggerCtrl>();
		m_vTriggerCtrl.a_vHost = this;

		return m_vTriggerCtrl;
	}

	public virtual void OnTRIGGER(TM_TriggerData vData,TM_OBJBase vHost,int iTrap)
	{
		// The controller is created on demand if no trigger setup has run yet.
		if(m_vTriggerCtrl == null)
			InitTriggerCtrl();

		m_vTriggerCtrl.Invoke(vData,vHost,iTrap);
	}

	public virtual bool OnACTION(TM_ActionBase vAction,TM_OBJBase vHost)
	{
		// Returns false when the action can't run; other action types are accepted with no effect
		// here, since only reset is handled.
		if(vAction == null || vHost == null || !vAction.CanInvoke(vHost))
			return false;

		switch(vAction.a_vActionData.a_eType)
		{
		case TM_ActionType.reset:	OnACTION_RESET(vAction as TM_ActionReset,vHost);	break;
		}

		return true;
	}

	protected virtual void OnACTION_RESET(TM_ActionReset vAction,TM_OBJBase vHost)
	{
		if(m_vTriggerCtrl == null || vAction == null)
			return;

		switch(vAction.a_eResetType)
		{
		// a_vParam[0] is skipped; entries from index 1 on name the triggers to reset. With only
		// one entry, all triggers are cleared.
		case TM_ActionResetType.trigger:
			if(vAction.a_vActionData.a_vParam.Length > 1)
			{
				for(int i=1;i<vAction.a_vActionData.a_vParam.Length;i++)
					m_vTriggerCtrl.ResetTrigger(vAction.a_vActionData.a_vParam[i]);
			}
			else
				m_vTriggerCtrl.ClearTrigger();
			break;
		// Same parameter layout as the trigger case, applied to actions.
		case TM_ActionResetType.action:
			if(vAction.a_vActionData.a_vParam.Length > 1)
			{
				for(int i=1;i<vAction.a_vActionData.a_vParam.Length;i++)
					m_vTriggerCtrl.ResetAction(vAction.a_vActionData.a_vParam[i]);
			}
			else
				m_vTriggerCtrl.ClearAction();
			break;
		}
	}

	public virtual TM_NetOBJType a_eNetHostTYPE
	{
		get{return TM_NetOBJType.None;}
		set{}
	}

	public virtual long a_lNetHostID
	{
		// 0 here; this value fills the host ID of outgoing CC_ACTION messages.
		get{return 0;}
	}

	//! ===========================================================
	//! for network

	public virtual void SendCC_FIXLOCATION(M4NetCommon.CC_FIXLOCATION vCC)
	{
		if(!TM_UIBase.a_bCanUseNET)
			return;

		var	vSession = CheckSession(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if(vSession == null)
			return;

		vSession.SendCS_BROADCASTING(0,vCC);
	}

	public virtual void SendCC_ARENAGIVEUP(M4NetCommon.CC_ARENAGIVEUP vCC)
	{
		if(!TM_UIBase.a_bCanUseNET)
			return;

		var	vSession = CheckSession(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if(vSession == null)
			return;

		vSession.SendCS_BROADCASTING(0,vCC);
	}

	public virtual void SendCC_CHAR_UNIT(M4NetCommon.CC_UNIT_DATA vDATA,long lUnitID,bool bAuto)
	{
		if(!TM_UIBase.a_bCanUseNET)
			return;

		var	vSession = CheckSession(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if(vSession == null)
			return;

		var vCC = new M4NetCommon.CC_CHAR_UNIT(vDATA,lUnitID,bAuto);

		vSession.SendCS_BROADCASTING(0,vCC);
	}

	public virtual void SendCC_UNIT(M4NetCommon.CC_UNIT_DATA vDATA,Vector3 vBasePOS,long lUnitID,int iSpawnID,float fSpawnDELAY,bool bDeleted)
	{
		if(!TM_UIBase.a_bCanUseNET)
			return;

		var	vSession = CheckSession(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if(vSession == null)
			return;

		// Unlike the broadcast sends, unit state goes as an object action addressed by unit type
		// and lUnitID, with the spawn base position split into three floats.
		var vCC = new M4NetCommon.CC_UNIT(vDATA);
		vCC.m_fSpawnDELAY	= fSpawnDELAY;
		vCC.m_iSpawnID		= iSpawnID;
		vCC.m_bDeleted		= bDeleted;
		vCC.m_fBaseX		= vBasePOS.x;
		vCC.m_fBaseY		= vBasePOS.y;
		vCC.m_fBaseZ		= vBasePOS.z;

		vSession.SendCS_OBJACTION(TM_NetOBJType.Unit,lUnitID,vCC);
	}

	/// <summary>
	/// Null here, which makes PickTargets return null and InvokeFX skip target picking unless a
	/// subclass overrides it.
	/// </summary>
	public virtual TM_ColliderHostCtrl a_vColliderHost
	{
		get{return null;}
	}
}
