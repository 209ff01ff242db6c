/*
 * Holds a chart file path with chart names and chart types as two arrays; TM_GameMGR.Load fills
 * both in the same order, seven entries each.
 */
using UnityEngine;

//------------------------------------------------------------------
//작성일		:	2017-04-26	오후 2:45:12
//파일명		:	TM_ChartFILE.cs
//기능			:	게임 파일 정보 구조체
//------------------------------------------------------------------

public class TM_ChartFILE	{
	public	TM_ChartType[]			m_vChartTypes;
	public	string[]				m_vChartNames;
	public	string					m_strFileName;

	public	TM_ChartFILE(string strFileName, string[] vChartNames, TM_ChartType[] vChartTypes)	{
		m_strFileName	= strFileName;
		m_vChartNames	= vChartNames;
		m_vChartTypes	= vChartTypes;
	}
}
