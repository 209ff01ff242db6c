/*
 * Holds one mission condition row from JSON. It stores the owning mission ID, a category and a
 * condition type kept as bytes, a goal count and a progress flag.
 */
using UnityEngine;

public class TM_MissionConditionData : TM_ChartData
{
	protected int					m_iMissionID		= 0;												
	
	protected TM_MissionCategoryType	m_eCategory			= 0;						
	protected TM_MissionConditionType	m_eConditionType	= 0;						

	protected int					m_iGoalCount		= 0;				
	
	protected bool					m_bProgress			= false;							
	
	
	
	public TM_MissionConditionData() : base()
	{
	}
	
	public override void			Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_iMissionID		=	TM_JSONCtrl.GetINT(vNode, "iMissionID", m_iMissionID);
	
		// Missing keys keep the zero enum values set above.
		m_eCategory			=	(TM_MissionCategoryType)	TM_JSONCtrl.GetBYTE(vNode, "btCategory",			(byte)m_eCategory);
		m_eConditionType	=	(TM_MissionConditionType)	TM_JSONCtrl.GetBYTE(vNode, "btConditionType",		(byte)m_eConditionType);
		
		// The goal count comes from the key lGoalCount and is stored in an int.
		m_iGoalCount		=	TM_JSONCtrl.GetINT(vNode, "lGoalCount", m_iGoalCount);
		
		// Any nonzero byte sets the flag, and a missing key gives false.
		m_bProgress			=	TM_JSONCtrl.GetBYTE(vNode, "btProgress", 0) == 0 ? false : true; 
	}
	
	public int								a_iMissionID						{get {return m_iMissionID;}}
	
	public TM_MissionCategoryType			a_eCategory							{get {return m_eCategory;}}
	public TM_MissionConditionType			a_eConditionType					{get {return m_eConditionType;}}
	
	public int								a_iGoalCount						{get {return m_iGoalCount;}}
	
	public bool								a_bProgress							{get {return m_bProgress;}}
}
