/*
 * Holds one chart's rows keyed by ID. Load clears the table and builds one row object per JSON
 * element through the type factory. Each row then registers itself back through PushData.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class TM_ChartDB
{
	////////////////////////////////////////////////////////////////////////////////
	//	Implements
	//	
	protected Dictionary<int, TM_ChartData> m_dicDATA = new Dictionary<int, TM_ChartData>();


	////////////////////////////////////////////////////////////////////////////////
	//	Constructor / Descructor
	//	
	public TM_ChartDB() { }


	////////////////////////////////////////////////////////////////////////////////
	//	Main Functions
	//	
	public void Load(JSONNode vNode, TM_ChartType eChartType)
	{
		ClearData();

		int iCount = vNode.Count;
		for(int i = 0; i < iCount; ++i)
		{
			// A chart type with no factory case yields null, and that element is skipped.
			TM_ChartData vData = TM_ChartData.CreateChartData(eChartType);
			if( vData != null )
			{
				vData.Load(vNode[i]);
				// Rows whose ID is 0 or less are not stored, per RegData.
				vData.RegData(this); // dictionary registered and arranged
			}
		}
	}
	
	public void ClearData()
	{
		m_dicDATA.Clear();
	}

	////////////////////////////////////////////////////////////////////////////////
	//	Query..
	//	
	public Dictionary<int, TM_ChartData> GetDIC() { return m_dicDATA; }

	public T GetData<T>(int iID) where T: TM_ChartData
	{
		// Returns null when the ID is absent or when the stored row is not a T.
		return m_dicDATA.ContainsKey(iID) ? m_dicDATA[iID]as T : null;
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//	Callbacks
	//
	public void PushData(TM_ChartData vData)
	{
		// A repeated ID overwrites the earlier row, so the last element with that ID wins.
		if( m_dicDATA.ContainsKey(vData.a_iID) ) m_dicDATA[vData.a_iID] = vData;
		else m_dicDATA.Add( vData.a_iID, vData );
	}
}
