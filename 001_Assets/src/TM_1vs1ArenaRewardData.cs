/*
 * Holds one row of the 1vs1 arena weekly reward chart, filled from a JSON node by Load, and keeps
 * a static index of such rows grouped by league. EntryDATA files each loaded row under its league
 * and replaces an earlier row that has the same ID. Sort orders every league's list with
 * RewardSort, and GetDATA returns one league's rows as an array. The index is shared by all
 * instances, and this class has no method that empties it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_1vs1ArenaRewardData : TM_ChartData
{
	/// <summary>
	/// When rows go through EntryDATA, each league's list keeps at most one row per ID.
	/// </summary>
	protected static Dictionary<TM_ArenaLeagueType,
		List<TM_1vs1ArenaRewardData>> m_dicArenaWeeklyRewarDATA
			= new Dictionary<TM_ArenaLeagueType,
				List<TM_1vs1ArenaRewardData>>();

	protected TM_ArenaLeagueType  m_eArenaLeagueType = TM_ArenaLeagueType.None;		
	protected byte					m_btGrade		= 0;													
	/// <summary>
	/// Load passes 0, not this start value, as the fallback for a missing btType.
	/// </summary>
	protected byte					m_btType		= byte.MaxValue;											
	protected int					m_iValue		= 0;									
	protected int					m_iRewardGold	= 0;										
	protected int					m_iRewardOdin	= 0;								
	protected TM_ArenaRewardType	m_eRewardType	= TM_ArenaRewardType.None;				

	public TM_1vs1ArenaRewardData() : base()
	{
	}

	public override void Load(SimpleJSON.JSONNode vNode)     
	{
		base.Load(vNode);

		m_eArenaLeagueType = (TM_ArenaLeagueType)TM_JSONCtrl.GetBYTE(vNode,	"btLeague",    (byte)0);        
		m_btGrade    = TM_JSONCtrl.GetBYTE(vNode,	"btGrade",    (byte)0);                
		m_btType    = TM_JSONCtrl.GetBYTE(vNode,	"btType",    (byte)0);                
		
		m_iValue    = TM_JSONCtrl.GetINT(vNode,	"iValue",        (int)0);
		m_iRewardGold = TM_JSONCtrl.GetINT(vNode,	"iRewardGold",            (int)0);
		m_iRewardOdin = TM_JSONCtrl.GetINT(vNode,	"iRewardOdin",            (int)0);
		m_eRewardType    = (TM_ArenaRewardType)TM_JSONCtrl.GetBYTE(vNode,	"btRewardType",    (byte)0);
	}

	public static void EntryDATA(TM_1vs1ArenaRewardData vDATA)
	{
		//값이 있는 경우
		if(m_dicArenaWeeklyRewarDATA.ContainsKey(vDATA.a_eLeagueType))
		{
			//데이터를 갱신해 준다.
			int iIndex = m_dicArenaWeeklyRewarDATA[vDATA.a_eLeagueType].FindIndex(v => v.a_iID == vDATA.a_iID);
			// An existing row with this ID is swapped out in place and keeps its position in the
			// list.
			if(iIndex >= 0)
			{
				m_dicArenaWeeklyRewarDATA[vDATA.a_eLeagueType][iIndex] = vDATA;
			}
			else
			{
				m_dicArenaWeeklyRewarDATA[vDATA.a_eLeagueType].Add(vDATA);
			}
		}
		else
		{
			m_dicArenaWeeklyRewarDATA.Add(vDATA.a_eLeagueType, new List<TM_1vs1ArenaRewardData>() );
			m_dicArenaWeeklyRewarDATA[vDATA.a_eLeagueType].Add(vDATA);
		}
	}
	
	public static void Sort()
	{
		// Run this after all rows are entered, because EntryDATA appends new IDs to the end of a
		// league's list.
		foreach(TM_ArenaLeagueType i in m_dicArenaWeeklyRewarDATA.Keys)
		{
			m_dicArenaWeeklyRewarDATA[i].Sort( new RewardSort() );
		}
	}

	public static TM_1vs1ArenaRewardData[] GetDATA(TM_ArenaLeagueType eLeague)
	{
		if(m_dicArenaWeeklyRewarDATA.ContainsKey(eLeague))
		{
			return TM_Util.ListToArray<TM_1vs1ArenaRewardData>
				(m_dicArenaWeeklyRewarDATA[eLeague]);
		}

		// A league with no entered rows gives null, not an empty array.
		return null;
	}

	public TM_ArenaLeagueType   a_eLeagueType 
		{get {    return m_eArenaLeagueType;    }}    
	public byte     a_btGrade    {get {    return m_btGrade;    }}
	public byte     a_btType    {get {    return m_btType;    }}
	public int     a_iValue        {get {    return m_iValue;    }}
	public int     a_iRewardGold    {get {    return m_iRewardGold;    }}
	public int     a_iRewardOdin    {get {    return m_iRewardOdin;    }}
	public TM_ArenaRewardType    a_eRewardType    {get {    return m_eRewardType;    }}
}
