/*
 * Holds a spawn group row and, once a_vSpawnData is assigned, picks which of its spawn rows to
 * use. Pick first rolls against m_iRate out of m_iRateMAX. It then draws a count from m_iCountMIN
 * and m_iCountMAX+1 and passes that count to TM_Util.Pick along with each row's rate.
 */
using UnityEngine;

public class TM_SpawnGroupData : TM_ChartData
{
	protected TM_SpawnData[]	m_vSpawnData	= null;
	
	protected int				m_iCountMIN		= 0;									
	protected int				m_iCountMAX		= 0;								
	protected int				m_iRate			= 0;
	
	protected const int			m_iRateMAX		= 10000;							
	

	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);

		m_iCountMIN	= TM_JSONCtrl.GetINT(vNode, "iCountMIN", m_iCountMIN);
		m_iCountMAX	= TM_JSONCtrl.GetINT(vNode, "iCountMAX", m_iCountMAX);
		m_iRate		= TM_JSONCtrl.GetINT(vNode, "iRate", m_iRate);
	}
	
	public TM_SpawnData[]	Pick()
	{
		if(m_vSpawnData == null || m_vSpawnData.Length < 1)
			return null;
		
		// A roll above m_iRate skips the whole group for this call.
		if(TM_Util.Random(m_iRateMAX) > m_iRate)
			return null;
		
		int iPickCount = TM_Util.Random(m_iCountMIN, m_iCountMAX+1);
		
		int[] vRate = new int[m_vSpawnData.Length];
		
		for(int i=0; i<vRate.Length; i++)
			vRate[i] = m_vSpawnData[i] == null ? 0 : m_vSpawnData[i].a_iRate;
		
		vRate = TM_Util.Pick(vRate, iPickCount);
		
		if(vRate == null || vRate.Length < 1)
			return null;
		
		TM_SpawnData[] vResult = new TM_SpawnData[vRate.Length];
	
		// The values returned by TM_Util.Pick are used as indices into m_vSpawnData.
		for(int i=0; i<vResult.Length; i++)
			vResult[i] = m_vSpawnData[vRate[i]];
			
		return vResult;
	}
	
	public TM_SpawnData[]	a_vSpawnData{get{return m_vSpawnData;}	set{m_vSpawnData = value;}}
	
	public int				a_iCountMIN{get {return m_iCountMIN;}}
	public int				a_iCountMAX{get {return m_iCountMAX;}}
	public int				a_iRate{get {return m_iRate;}}
}
