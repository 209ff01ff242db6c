/*
 * Holds one show-off notice row and a static two-level table of rows indexed by SHOW_TYPE and
 * SHOW_KIND. Add builds the table on first use and appends rows to it. Find picks a row for a
 * given type, kind and value, and uses a different matching rule for each type. ClearShowOffData
 * drops the whole table, so the next Add starts a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using M4NetCommon;

public class TM_ShowoffData : TM_ChartData
{
	protected static List<TM_ShowoffData>[][]	m_vShowoffData		= null;
	
	protected SHOW_TYPE 						m_eType				= 0;									
	protected SHOW_KIND 						m_eKind				= 0;									
	protected int								m_iValue			= 0;									
	protected GROUP_TYPE 						m_eGroup			= 0;									
	protected string							m_strTextKEY		= null;									
	protected byte								m_btNotifyToGuild	= 0;							
	
	
	public TM_ShowoffData() : base()
	{
	}
	
	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_eType				= (SHOW_TYPE) TM_JSONCtrl.GetBYTE(vNode,	"btType",			(byte)m_eType);
		m_eKind				= (SHOW_KIND) TM_JSONCtrl.GetBYTE(vNode,	"btKind",			(byte)m_eKind);
		m_iValue			= TM_JSONCtrl.GetINT(vNode,					"iValue",			m_iValue);
		m_eGroup			= (GROUP_TYPE)TM_JSONCtrl.GetBYTE(vNode,	"btGroup",			(byte)m_eGroup);
		m_strTextKEY		= TM_JSONCtrl.Get(vNode,					"strTextKEY");	
		m_btNotifyToGuild	= TM_JSONCtrl.GetBYTE(vNode,				"btNotifyToGuild",  m_btNotifyToGuild);	
	}
	
	public SHOW_TYPE	a_eType			{get {	return m_eType;	}}
	public SHOW_KIND	a_eKind			{get {	return m_eKind;	}}
	public int			a_iValue		{get {	return m_iValue;}}
	public GROUP_TYPE	a_eGroup		{get {	return m_eGroup;}}	
	public string		a_strTextKey	{get {	return m_strTextKEY;}}
	public byte			a_btNotifyToGuild	{get {	return m_btNotifyToGuild;}}
	
	
	public static void	ClearShowOffData()
	{
		m_vShowoffData	= null;
	}
	
	public static void	Add(TM_ShowoffData value)
	{
		if(m_vShowoffData == null)
		{
			// The first index is the SHOW_TYPE value and must stay below 10; the second is the
			// SHOW_KIND value and must stay below SHOW_KIND.Count.
			m_vShowoffData = new List<TM_ShowoffData>[10][];
			
			for(int i=0; i<m_vShowoffData.Length; i++)
			{
				m_vShowoffData[i] = new List<TM_ShowoffData>[(int)SHOW_KIND.Count];
				
				for(int j=0; j<m_vShowoffData[i].Length; j++)
				{
					m_vShowoffData[i][j] = new List<TM_ShowoffData>();
				}
			}
		}
		
		m_vShowoffData[(int)value.a_eType][(int)value.a_eKind].Add(value);
	}
	
	/// <summary>
	/// Requires at least one Add since the last clear, because it indexes the table without a null
	/// check.
	/// </summary>
	public static TM_ShowoffData	Find(SHOW_TYPE eType, SHOW_KIND eKind, int nValue)
	{
		TM_ShowoffData vResult = null;
		
		List<TM_ShowoffData> vList = m_vShowoffData[(int)eType][(int)eKind];
		
		foreach(TM_ShowoffData v in vList)
		{
			switch(eType)
			{
			case SHOW_TYPE.Resource:
				// For Resource, the first row in the list wins whatever its value.
				return v;
			case SHOW_TYPE.Item:
				
				// Kind 0 splits each value into its thousands and its remainder, and keeps the
				// largest row whose two parts both fit. For nValue 3005, rows 1004 and 2003
				// qualify, 3007 fails because 7 > 5, and 2003 wins.
				if((int)eKind == 0)
				{
					if(	v.m_iValue/1000 <= nValue/1000 && 
					   v.m_iValue%1000 <= nValue%1000 && 
					   (vResult == null || vResult.m_iValue < v.m_iValue))
						vResult = v;
				}
				else
				{
					if(v.m_iValue <= nValue)
						return v;
				}
				// This only leaves the switch, so the loop keeps scanning.
				break;
			default:
				
				if(v.m_iValue == nValue)
					return v;
				
				break;	
			}
		}
	
		return vResult;
	}
}
