/*
 * Builds actions of several kinds from TM_ActionData and runs them either on this client or
 * through the network. CreateAction picks a subclass by the data's type and sets its timers.
 * Invoke either sends a CC_ACTION through the trigger controller and pauses until OnCC_ACTION
 * replays it, or calls DoAction directly. DoAction routes the action to the host or the host UI,
 * restarts the loop timer and fires the data's action trigger. UpdateAction runs once per frame to
 * count the reset and loop timers down.
 */
using UnityEngine;
using M4NetCommon;

public class TM_ActionBase : TM_NetOBJ
{
	//! for general use
	protected	TM_TriggerCtrl	m_vTriggerCtrl = null;
	protected	TM_ActionData	m_vActionData = null;

	protected	float		m_fResetTimer = 0;
	protected	float		m_fLoopTimer = 0;

	protected	bool		m_bPause = false;
	protected	int			m_iSEED = 0;

	/// <summary>
	/// Returns null for null data, for a type with no case here, or when the created subclass is
	/// not a T; initialization happens before that cast.
	/// </summary>
	public static T CreateAction<T>(TM_ActionData vActionData,TM_TriggerCtrl vCtrl) where T : TM_ActionBase
	{
		TM_ActionBase	vAction = null;
		if(vActionData == null)
			return null;

		switch(vActionData.a_eType)
		{
		case TM_ActionType.damagerate:	vAction = new TM_ActionDamageRate();	break;
		case TM_ActionType.tutorial:	vAction = new TM_ActionTutorial();		break;
		case TM_ActionType.cutscene:	vAction = new TM_ActionCutscene();		break;
		case TM_ActionType.camera:		vAction = new TM_ActionCamera();		break;
		case TM_ActionType.sound:		vAction = new TM_ActionSound();			break;
		case TM_ActionType.timer:		vAction = new TM_ActionTimer();			break;
		case TM_ActionType.reset:		vAction = new TM_ActionReset();			break;
		case TM_ActionType.exit:		vAction = new TM_ActionExit();			break;
		case TM_ActionType.unit:		vAction = new TM_ActionUnit();			break;
		case TM_ActionType.step:		vAction = new TM_ActionStep();			break;
		case TM_ActionType.none:		vAction = new TM_ActionNone();			break;
		case TM_ActionType.ui:			vAction = new TM_ActionUI();			break;
		}

		if(vAction != null)
			vAction.Initialize(vActionData,vCtrl);
		return vAction as T;
	}

	protected virtual void Initialize(TM_ActionData vActionData,TM_TriggerCtrl vCtrl)
	{
		m_vActionData = vActionData;
		m_vTriggerCtrl = vCtrl;

		ResetTIMERs();
	}

	/// <summary>
	/// A timer gets its delay only when its matching auto flag is set, so with a_bAutoReset false
	/// the reset timer stays 0. Clearing m_bPause here also ends a pending network wait.
	/// </summary>
	protected virtual void ResetTIMERs()
	{
		if(m_vActionData != null)
		{
			m_fResetTimer = m_vActionData.a_bAutoReset ? m_vActionData.a_fResetDelay : 0;
			m_fLoopTimer = m_vActionData.a_bAutoLoop ? m_vActionData.a_fLoopDelay : 0;
		}
		else
		{
			m_fResetTimer = 0;
			m_fLoopTimer = 0;
		}
		m_bPause = false;
	}

	protected virtual void DoAction(TM_OBJBase vHost)
	{
		if(vHost == null || m_vActionData == null)
			return;

		m_bPause = false;

		// Local actions go to the host itself; all others go to the host UI, which receives vHost
		// as the target.
		if(m_vActionData.a_bIsLocalAction)
			vHost.OnACTION(this,vHost);
		else
			TM_GameMGR.a_inst.a_vHostUI.OnACTION(this,vHost);

		if(m_vActionData.a_bAutoLoop)
			m_fLoopTimer = m_vActionData.a_fLoopDelay;

		// a_vTriggers is indexed by trigger type; the action slot, if present, is fired with this
		// action's ID.
		if(m_vActionData.a_vTriggers != null && m_vActionData.a_vTriggers[(int)TM_TriggerType.action] != null)
			TM_GameMGR.a_inst.DoTRIGGER(m_vActionData.a_vTriggers[(int)TM_TriggerType.action],vHost,m_vActionData.a_iID);
	}

	public override TM_NetOBJType a_eNetHostTYPE
	{
		get{return TM_NetOBJType.Action;}
	}

	//! for cc control

	public virtual CC_ACTION ToCC_ACTION(TM_OBJBase vHost,bool bDeleted)
	{
		var	vCC = new CC_ACTION();

		// A deletion message carries only the flag, with no host or seed.
		if(bDeleted)
		{
			vCC.m_bDeleted = true;
			return vCC;
		}
		
		if(vHost != null)
		{
			vCC.m_btNetHostTYPE = (byte)vHost.a_eNetHostTYPE;
			vCC.m_lNetHostID = vHost.a_lNetHostID;
		}
		// Each message gets a fresh seed, which the receiving side stores in m_iSEED through
		// OnCC_ACTION.
		vCC.m_iSEED = TM_Util.Random();

		return vCC;
	}

	public virtual void OnCC_ACTION(CC_ACTION vMSG,TM_OBJBase vHost,bool bDoAction)
	{
		// The seed is kept even when the action only resets its timers.
		m_iSEED = vMSG.m_iSEED;

		if(bDoAction)
			DoAction(vHost);
		else
			ResetTIMERs();
	}

	public virtual void Invoke(TM_OBJBase vHost)
	{
		if(!CanInvoke(vHost))
			return;

		if(vHost == null)
			vHost = TM_GameMGR.a_inst.a_vHostUI;

		// With networking the action does not run now; within this class only DoAction and
		// ResetTIMERs clear m_bPause, so it waits paused until OnCC_ACTION arrives. The loop timer
		// restarts at send time.
		if(m_vTriggerCtrl != null && TM_UIBase.a_bCanUseNET)
		{
			m_vTriggerCtrl.SendCC_ACTION(this,vHost);
			if(m_vActionData.a_bAutoLoop)
				m_fLoopTimer = m_vActionData.a_fLoopDelay;

			m_bPause = true;
		}
		else
			DoAction(vHost);
	}

	public virtual bool CanInvoke(TM_OBJBase vHost)
	{
		if(m_bPause || m_vActionData == null || TM_GameMGR.a_inst.a_vHostUI == null || TM_UIBase.a_bLockAction)
			return false;
		
		return true;
	}

	public virtual bool UpdateAction(TM_OBJBase vHost)
	{
		if(m_bPause || !TM_UIBase.a_bCanPlay)
			return false;

		if(m_vActionData == null)
			return true;

		// Example: a_fResetDelay 2 and a delta of 0.5 return true on the fourth unpaused frame;
		// the timer is then clamped at 0 and keeps returning true on later frames.
		if(m_vActionData.a_bAutoReset)
		{
			m_fResetTimer -= TM_TimeMGR.a_inst.a_fDelta;
			
			if(m_fResetTimer <= 0)
			{
				m_fResetTimer = 0;
				return true; // reset
			}
		}
		
		if(m_vActionData.a_bAutoLoop)
		{
			// While the action can't be invoked the loop delay is held full, so counting starts
			// over once it becomes invokable.
			if(CanInvoke(vHost))
			{
				m_fLoopTimer -= TM_TimeMGR.a_inst.a_fDelta;
				if(m_fLoopTimer <= 0)
					Invoke(vHost);
			}
			else
				m_fLoopTimer = m_vActionData.a_fLoopDelay;
		}
		
		return false;
	}
	
	//! get,set

	public TM_ActionData a_vActionData
	{
		get{return m_vActionData;}
	}
	
	public int a_iSEED
	{
		get{return m_iSEED;}
	}
}

public class TM_ActionNone : TM_ActionBase // no action
{
}   
