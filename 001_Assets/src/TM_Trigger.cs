/*
 * Tracks trigger conditions described by TM_TriggerData, keeping one counter per trap with a
 * required count for each. Invoke runs CanInvoke, maps the trap key through a_dicTRAP to a counter
 * index and raises that counter up to its limit. It sends a CC_TRIGGER sync through the controller
 * when the network is usable, and reports success only once every counter has reached its
 * requirement. ToCC_TRIGGER and OnCC_TRIGGER copy the counters into and out of that network
 * message. Subclasses add host checks on HP or current skill ID before the base check.
 */
using UnityEngine;
using System;

using M4NetCommon;

public class TM_TriggerBase : TM_NetOBJ
{
	protected TM_TriggerData m_vTriggerData;
	/// <summary>
	/// One counter per entry of a_vTrap, compared index by index against a_vCount.
	/// </summary>
	protected int[] m_vCounts;

	public TM_TriggerData a_vTriggerData		{	get { return m_vTriggerData; }	}
	public int[] a_vCounts						{	get { return m_vCounts; }		}
	public override TM_NetOBJType a_eNetHostTYPE{	get { return TM_NetOBJType.Trigger; }	}

	#region <CreateTrigger>
	/// <summary>
	/// Returns null for null data, an unlisted trigger type, or when T does not match the subclass
	/// created.
	/// </summary>
	public static T CreateTrigger<T>(TM_TriggerData vTriggerData) where T : TM_TriggerBase
	{
		TM_TriggerBase pNewTrigger = null;
		if (vTriggerData == null)							return null;

		switch(vTriggerData.a_eType)
		{
		case TM_TriggerType.usingskill:	pNewTrigger = new TM_TriggerUsingSKILL();	break;
		case TM_TriggerType.endskill:	pNewTrigger = new TM_TriggerEndsSKILL();	break;
		case TM_TriggerType.collision:	pNewTrigger = new TM_TriggerCollision();	break;
		case TM_TriggerType.attack:		pNewTrigger = new TM_TriggerAttack();		break;
		case TM_TriggerType.detect:		pNewTrigger = new TM_TriggerDetect();		break;
		case TM_TriggerType.status:		pNewTrigger = new TM_TriggerStatus();		break;
		case TM_TriggerType.action:		pNewTrigger = new TM_TriggerAction();		break;
		case TM_TriggerType.timer:		pNewTrigger = new TM_TriggerTimer();		break;
		case TM_TriggerType.spawn:		pNewTrigger = new TM_TriggerSpawn();		break;
		case TM_TriggerType.wiped:		pNewTrigger = new TM_TriggerWiped();		break;
		case TM_TriggerType.leave:		pNewTrigger = new TM_TriggerLeave();		break;
		case TM_TriggerType.none:		pNewTrigger = new TM_TriggerNone();			break;
		case TM_TriggerType.lost:		pNewTrigger = new TM_TriggerLost();			break;
		case TM_TriggerType.item:		pNewTrigger = new TM_TriggerItem();			break;
		case TM_TriggerType.die:		pNewTrigger = new TM_TriggerDie();			break;
		case TM_TriggerType.hp:			pNewTrigger = new TM_TriggerHP();			break;
		case TM_TriggerType.endpvp:		pNewTrigger = new TM_TriggerEndPvp();		break;
		}

		if (pNewTrigger != null)	pNewTrigger.Initialize(vTriggerData);

		return pNewTrigger as T;
	}
	#endregion

	/// <summary>
	/// A deleted message carries only the flag. Otherwise it carries every counter in index order.
	/// </summary>
	public virtual CC_TRIGGER ToCC_TRIGGER(bool bDeleted)
	{
		CC_TRIGGER vMSG = new CC_TRIGGER();
		if (bDeleted) {
			vMSG.m_bDeleted = true;
			return vMSG;
		}

		for (int i = 0; i < m_vCounts.Length; ++i) {
			vMSG.m_vCounts.Add(m_vCounts[i]);
		}

		return vMSG;
	}

	public virtual void OnCC_TRIGGER(CC_TRIGGER vMSG)
	{
		// Copies only as many counters as both sides hold. For example, a message with 2 counts
		// against 3 local counters overwrites the first two and keeps the third.
		int iMax = (vMSG.m_vCounts.Count < m_vCounts.Length)?
					vMSG.m_vCounts.Count : m_vCounts.Length;

		for (int i = 0; i < iMax; ++i) {
			m_vCounts[i] = vMSG.m_vCounts[i];
		}
	}

	#region <MemberFunc>
	public virtual void ResetCounts()
	{
		if (m_vCounts == null)				return ;

		for (int i = 0; i < m_vCounts.Length; ++i) {
			m_vCounts[i] = 0;
		}
	}

	public virtual bool Invoke(TM_TriggerCtrl vCtrl, TM_OBJBase vHost, int iTrap)
	{
		if (CanInvoke(vCtrl, vHost, iTrap) == false)
			return false;

		// The incoming trap key is replaced by the counter index it maps to.
		iTrap = m_vTriggerData.a_dicTRAP[iTrap];

		// Counters stop at their required count, and a sync message is sent only when a counter
		// actually changes.
		if (m_vCounts[iTrap] < m_vTriggerData.a_vCount[iTrap])
		{
			m_vCounts[iTrap]++;
			if (vCtrl != null && TM_UIBase.a_bCanUseNET)	vCtrl.SendCC_TRIGGER(this);
		}

		// All counters must be at their requirement. For example, with requirements [2, 1], counts
		// [2, 0] give false, and one more hit on the second trap gives true. Once complete, each
		// later Invoke still returns true until ResetCounts clears the counters.
		for (int i = 0; i < m_vCounts.Length; ++i)
		{
			if (m_vCounts[i] < m_vTriggerData.a_vCount[i])	return false;
		}

		return true;
	}
	#endregion

	#region <protected member>
	/// <summary>
	/// Fails when there is no data, no action list, or when the trap key is not in a_dicTRAP.
	/// </summary>
	protected virtual bool CanInvoke(TM_TriggerCtrl vCtrl, TM_OBJBase vHost, int iTrap)
	{
		if (m_vTriggerData == null ||
			m_vTriggerData.a_vActions == null ||
			m_vTriggerData.a_dicTRAP.ContainsKey(iTrap) == false)
			return false;
		
		return true;
	}

	protected virtual void Initialize(TM_TriggerData vTriggerData)
	{
		m_vTriggerData = vTriggerData;
		// With no data or no trap list, m_vCounts stays null.
		if (m_vTriggerData == null)							return ;
		if (m_vTriggerData.a_vTrap == null)					return ;

		m_vCounts = new int[m_vTriggerData.a_vTrap.Length];
		ResetCounts();
	}
	#endregion
}

public class TM_TriggerNone : TM_TriggerBase {};
public class TM_TriggerCollision : TM_TriggerBase {};
public class TM_TriggerTimer : TM_TriggerBase {};
public class TM_TriggerAttack : TM_TriggerBase {};
public class TM_TriggerDetect : TM_TriggerBase {};
public class TM_TriggerStatus : TM_TriggerBase {};

public class TM_TriggerHP : TM_TriggerBase
{
	/// <summary>
	/// The parameter count must equal this value exactly, not merely reach it.
	/// </summary>
	public const int m_iParamMinCount = 3;
	protected enum Param0TYPE { PercentValue = 0, AbsoluteValue = 1 };
	protected enum Param1TYPE { upper = 0, lower = 1 };

	#region <CanInvoke>
	protected override bool CanInvoke(TM_TriggerCtrl vCtrl, TM_OBJBase vHost, int iTrap)
	{
		TM_UnitBase pUnit = vHost as TM_UnitBase;
		if (pUnit == null)						return false;
		if (a_vTriggerData.a_iParamCount != m_iParamMinCount)
																return false;

		// Parameter 0 chooses percent or absolute HP, parameter 1 chooses upper or lower, and
		// parameter 2 is the threshold. Upper passes when HP is at or above the threshold, and
		// lower passes when HP is at or below it. For example, lower with a percent threshold of
		// 30 passes at 25% and fails at 40%. Parameter values outside these enums skip the
		// comparison and go straight to the base check.
		Param0TYPE eType	= (Param0TYPE)(a_vTriggerData.a_vParam[0]);
		Param1TYPE eComp	= (Param1TYPE)(a_vTriggerData.a_vParam[1]);
		float fRate			= (float)(a_vTriggerData.a_vParam[2]);

		switch (eType) {
		case Param0TYPE.PercentValue:
			switch (eComp) {
			case Param1TYPE.upper:		if (pUnit.a_fHPpercentage < fRate)	return false;	break;
			case Param1TYPE.lower:		if (pUnit.a_fHPpercentage > fRate)	return false;	break;
			}
			break;
		case Param0TYPE.AbsoluteValue:
			switch (eComp) {
			case Param1TYPE.upper:		if (pUnit.a_iHP < fRate)			return false;	break;
			case Param1TYPE.lower:		if (pUnit.a_iHP > fRate)			return false;	break;
			}
			break;
		}

		return base.CanInvoke(vCtrl, vHost, iTrap);
	}
	#endregion
};

public class TM_TriggerEndPvp : TM_TriggerBase {};

public class TM_TriggerSpawn : TM_TriggerBase {};
public class TM_TriggerDie : TM_TriggerBase {};
public class TM_TriggerWiped : TM_TriggerBase {};
public class TM_TriggerLost : TM_TriggerBase {};
public class TM_TriggerItem : TM_TriggerBase {};

public class TM_TriggerAction : TM_TriggerBase {};

public class TM_TriggerUsingSKILL : TM_TriggerBase
{
	public const int m_iParamMinCount = 1;
	#region <CanInvoke>
	protected override bool CanInvoke(TM_TriggerCtrl vCtrl, TM_OBJBase vHost, int iTrap)
	{
		TM_UnitBase pUnit = vHost as TM_UnitBase;
		if (pUnit == null || pUnit.a_vAISkill == null)
																return false;
		if (a_vTriggerData.a_iParamCount != m_iParamMinCount)	return false;
		// Compares the unit's AI skill ID with parameter 0. For a chained series skill, GetSKILLID
		// returns the host skill's ID, so any link of a chain matches the host's ID.
		if (pUnit.a_vAISkill.GetSKILLID() !=
			a_vTriggerData.a_vParam[0])							return false;

		return base.CanInvoke(vCtrl, vHost, iTrap);
	}
	#endregion
};

public class TM_TriggerEndsSKILL : TM_TriggerBase
{
	public const int m_iParamMinCount = 1;
	#region <CanInvoke>
	protected override bool CanInvoke(TM_TriggerCtrl vCtrl, TM_OBJBase vHost, int iTrap)
	{
		TM_UnitBase pUnit = vHost as TM_UnitBase;
		if (pUnit == null || pUnit.a_vActiveSkill == null)
																return false;
		if (a_vTriggerData.a_iParamCount != m_iParamMinCount)	return false;
		// Same test as the using-skill trigger, but against the unit's active skill instead of its
		// AI skill.
		if (pUnit.a_vActiveSkill.GetSKILLID() !=
			a_vTriggerData.a_vParam[0])							return false;

		return base.CanInvoke(vCtrl, vHost, iTrap);
	}
	#endregion
};

public class TM_TriggerLeave : TM_TriggerBase {};
