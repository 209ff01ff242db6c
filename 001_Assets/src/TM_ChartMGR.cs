/*
 * Base for chart managers. A subclass defines the chart type range in InitChartRange, and Awake
 * sizes one slot per type. The Load coroutine downloads a JSON chart file and fills the DB of each
 * chart it lists, and GetData and GetDic read those DBs back. ClearLocalChat removes game-room
 * entries from the shared chat log.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SimpleJSON;

[AddComponentMenu ("")]
public class TM_ChartMGR : TM_SimpleMGR
{
	protected TM_ChartDB[]					m_vDBs;
	protected TM_ChartType					m_eMIN;
	protected TM_ChartType					m_eMAX;
	protected const string					m_strCHART_PATH			= "/Charts/";
	protected static string					m_strBaseChartURL 		= TM_ResMGR.a_strStreamingAssetsURL+"/Charts/";
	protected static string					m_strChartURL			= TM_ResMGR.a_strDataURL			+"/Charts/";

	protected static string					m_strChartPath			= TM_ResMGR.a_strDataPath+"/Charts/";
    protected static string					m_strChartExt			= ".bramerex";
	
	protected override void Awake()
	{
		base.Awake();

		if( InitChartRange() )
		{
			// The range includes m_eMIN but excludes m_eMAX. The base InitChartRange returns
			// false, so no array is created and every lookup returns null.
			m_vDBs = new TM_ChartDB[m_eMAX - m_eMIN];		
		}
	}
	
	protected virtual TM_ChartDB	GetChartDB( TM_ChartType eChartType )
	{
		if( m_vDBs == null )
		{
			return null;
		}
		
		// Slots are offset by m_eMIN. For example, with m_eMIN at 10, type 12 maps to slot 2.
		// Types outside the range return null.
		int iIDX = (int)eChartType - (int)m_eMIN;
		
		if( iIDX < 0 )
		{
			return null;
		}
		
		if( m_vDBs.Length <= iIDX )
		{
			return null;
		}
		
		if( m_vDBs[iIDX] == null )
		{
			// DBs are created on first access, so a lookup never returns null for a type in range.
			m_vDBs[iIDX] = new TM_ChartDB();	
		}
		
		return m_vDBs[iIDX];				
	}
	
	protected virtual bool		InitChartRange()
	{
		return false;
	}
	
	public virtual IEnumerator	Load( TM_ChartFILE vFILE )
	{
		string		strURL;
		JSONNode 	vDATA	= null;
		
		strURL = m_strChartURL+vFILE.m_strFileName+m_strChartExt;
		// The downloaded copy in the data path is preferred when it exists. Otherwise the bundled
		// streaming-assets copy is loaded.
		if(	!File.Exists( m_strChartPath+vFILE.m_strFileName+m_strChartExt ))
		{
			strURL = m_strBaseChartURL+vFILE.m_strFileName+m_strChartExt;
		}

		using( TM_WWW vWWW = new TM_WWW( strURL ) )
		{
			TM_Progress.a_inst.Add( vWWW );
			
			yield return StartCoroutine( vWWW.WaitForWWW() );
			
			vDATA = TM_JSONCtrl.LoadFromWWW( vWWW );
		}
		
		TM_ProgressValue	vValue		= new TM_ProgressValue();
		vValue.a_fValue					= 0.5f;
		TM_Progress.a_inst.Add( vValue );
		                                  	
		// m_vChartNames and m_vChartTypes are parallel arrays, and each named section of the JSON
		// fills the DB for its matching type.
		for (int i = 0; i < vFILE.m_vChartNames.Length; i++)
		{
			TM_ChartDB 	vDB 	= GetChartDB( vFILE.m_vChartTypes[i] );
			
			if( vDB != null )
			{
				vDB.Load( vDATA[vFILE.m_vChartNames[i]], vFILE.m_vChartTypes[i] );
			}
			
			// The first half of the progress covers the download and the second half covers the
			// charts. With 4 charts, the value goes 0.625, 0.75, 0.875, 1.0.
			vValue.a_fValue = 0.5f + 0.5f * (i + 1) / vFILE.m_vChartNames.Length;						
			
			yield return null;
		}		
	}
	
	public T GetData<T>( TM_ChartType eChartType, int iID) where T : TM_ChartData
	{
		TM_ChartDB	vDB = GetChartDB( eChartType );
		
		return vDB == null ? null : vDB.GetData<T>( iID );
	}
	
	public T	GetDic<T>( TM_ChartType eChartType ) where T : TM_ChartDB
	{
		return GetChartDB( eChartType ) as T;
	}
	
	public void ClearLocalChat()
	{
		// The loop runs backwards so that removing an entry does not skip the one after it.
		for(int i = TM_ChattingMGR.a_inst.a_vChatLog.Count - 1; i >= 0; i--)
		{
			if(TM_ChattingMGR.a_inst.a_vChatLog[i].a_eType == M4NetCommon.GROUP_TYPE.GAME_ROOM)
			{
				TM_ChattingMGR.a_inst.a_vChatLog.Remove(TM_ChattingMGR.a_inst.a_vChatLog[i]);
			}
		}
	}
}
