/*
 * Holds one mission row read from JSON, with type, reward, linked mission, loop and rate settings
 * and a stage reference. Its condition list starts empty and Load does not fill it; a_vCondition
 * returns the live list, so conditions are attached by adding to it from outside. A static
 * dictionary keyed by mission type, exposed as a_dicMissionData, is shared by all instances and is
 * also not filled here.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_MissionData : TM_ChartData
{
	protected TM_MissionType						m_eMissionType		= 0;									
	protected TM_MissionRewardType					m_eRewardType		= 0;							

	protected string								m_strTitleKey		= string.Empty;											
	protected string								m_strContentsKey	= string.Empty;											

	protected int									m_iRewardValue		= 0;										
	protected int									m_iRewardGroupID	= 0;					
	protected int									m_iLinkMission		= 0;								

	protected bool									m_bLoop				= false;							
	protected float									m_fRate				= 0;				

	protected int									m_iStageID			= 0;
	protected bool									m_bRewardRate		= false;
	/// <summary>
	/// This stays 255 when btStageType is missing, because Load passes the current value as the
	/// fallback.
	/// </summary>
	protected byte									m_btStageType		= 255;

	protected List<TM_MissionConditionData>			m_vCondition		= new List<TM_MissionConditionData>();
	
	
	
	
	public TM_MissionData() : base()
	{
	}
	
	public override void						Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);

		m_strTitleKey		= TM_JSONCtrl.Get(vNode, "strTitleKey");
		m_strContentsKey	= TM_JSONCtrl.Get(vNode, "strContentsKey");

		// Enum fields are stored as bytes in the chart and cast back here.
		m_eMissionType		= (TM_MissionType)		TM_JSONCtrl.GetBYTE(vNode,	"btType",			(byte)m_eMissionType);
		m_eRewardType		= (TM_MissionRewardType)TM_JSONCtrl.GetBYTE(vNode,	"btRewardType",		(byte)m_eRewardType);		
		
		m_iRewardValue		= TM_JSONCtrl.GetINT(vNode, "iRewardValue", m_iRewardValue);	
		m_iRewardGroupID	= TM_JSONCtrl.GetINT(vNode, "iRewardGroupID", m_iRewardGroupID);	
		m_iLinkMission		= TM_JSONCtrl.GetINT(vNode, "iLinkMission", m_iLinkMission);	
		
		// Any nonzero byte turns looping on.
		m_bLoop				= TM_JSONCtrl.GetBYTE(vNode, "btLoop", 0) == 0 ? false : true;	
		
		// Missing keys keep the field's initializer, so fRate defaults to 0.
		m_fRate				= TM_JSONCtrl.GetFLOAT(vNode, "fRate", m_fRate);	

		m_iStageID			= TM_JSONCtrl.GetINT(vNode, "iStageID", m_iStageID);
		m_bRewardRate		= TM_JSONCtrl.GetBYTE(vNode, "btRewardRate", 0) == 0 ? false : true;
		m_btStageType		= TM_JSONCtrl.GetBYTE(vNode, "btStageType", m_btStageType);
	}
	
	public string								a_strTitleKey					{get{return m_strTitleKey;}}
	public string								a_strContentsKey				{get{return m_strContentsKey;}}

	public TM_MissionType						a_eMissionType					{get{return m_eMissionType;}}
	public TM_MissionRewardType					a_eRewardType					{get{return m_eRewardType;}}	
	
	public int									a_iRewardValue					{get{return m_iRewardValue;}}	
	public int									a_iRewardGroupID				{get{return m_iRewardGroupID;}}	
	public int									a_iLinkMission					{get{return m_iLinkMission;}}	
	
	public bool									a_bLoop							{get{return m_bLoop;}}	
	
	public float								a_fRate							{get{return m_fRate;}}

	public int									a_iStageID						{get{return m_iStageID;}}
	public bool									a_bRewardRate					{get{return m_bRewardRate;}}
	public byte									a_btStageType					{get{return m_btStageType;}}
	
	/// <summary>
	/// Returns the list itself, not a copy, so adding to it changes this mission's conditions.
	/// </summary>
	public List<TM_MissionConditionData>		a_vCondition					{get {return m_vCondition;}}
	
	/// <summary>
	/// Shared by every instance; the getter hands out the dictionary itself.
	/// </summary>
	protected static Dictionary<TM_MissionType, List<TM_MissionData>>	m_dicMissionData	= new Dictionary<TM_MissionType, List<TM_MissionData>>();
	public static Dictionary<TM_MissionType, List<TM_MissionData>>		a_dicMissionData{get{return m_dicMissionData;}}
}
