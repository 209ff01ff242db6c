/*
 * Rows of the core level chart are loaded into instances, and each Load raises a shared static
 * maximum level. The static queries clamp a requested level into 1 to that maximum before fetching
 * the row from TM_GlobalChartMGR, so they depend on the chart having been loaded first.
 * GetStatAverage turns attack, defence and health values into the highest level whose recommended
 * value each one reaches, and returns the row for the average of those three levels.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_CoreLevelData.cs
//기능			:	코어 레벨 차트 (TM_CORE_LEVEL_CHART), ID = 코어 레벨
//------------------------------------------------------------------
public class TM_CoreLevelData : TM_ChartData
{
	protected float		m_fLC				= 0.0f;			// 레벨 계수
	protected string	m_strRatingKEY		= string.Empty;
	protected int		m_iRatingCode		= 0;			// 등급 색 (TM_ItemGradeType)
	protected int		m_iRatingLevel		= 0;
	protected int		m_iSalePrice		= 0;
	protected long		m_lMatEXP			= 0;			// 재료로 쓸 때 주는 경험치
	protected long		m_lTotalEXP			= 0;			// 다음 강화까지 필요한 경험치
	protected long		m_lSearchAP			= 0;			// 권장 능력치
	protected long		m_lSearchDP			= 0;
	protected long		m_lSearchHP			= 0;

	/// <summary>
	/// Grows with every loaded row's ID and nothing in this class lowers it; it is 0 until any row
	/// loads.
	/// </summary>
	protected static int m_iLevelMAX = 0;

	public TM_CoreLevelData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_fLC			= TM_JSONCtrl.GetFLOAT(vNode, "fLC", m_fLC);
		m_strRatingKEY	= TM_JSONCtrl.Get(vNode, "strRatingKEY");
		m_iRatingCode	= TM_JSONCtrl.GetINT(vNode, "iRatingCode", m_iRatingCode);
		m_iRatingLevel	= TM_JSONCtrl.GetINT(vNode, "iRatingLevel", m_iRatingLevel);
		m_iSalePrice	= TM_JSONCtrl.GetINT(vNode, "iSalePrice", m_iSalePrice);
		m_lMatEXP		= TM_JSONCtrl.GetLONG(vNode, "lMatEXP", m_lMatEXP);
		m_lTotalEXP		= TM_JSONCtrl.GetLONG(vNode, "lTotalEXP", m_lTotalEXP);
		m_lSearchAP		= TM_JSONCtrl.GetLONG(vNode, "lSearchAP", m_lSearchAP);
		m_lSearchDP		= TM_JSONCtrl.GetLONG(vNode, "lSearchDP", m_lSearchDP);
		m_lSearchHP		= TM_JSONCtrl.GetLONG(vNode, "lSearchHP", m_lSearchHP);

		if(m_iLevelMAX < m_iID) m_iLevelMAX = m_iID;
	}

	////////////////////////////////////////////////////////////////////////////////
	//	Static Queries..
	//
	public static TM_CoreLevelData GetCoreLevelData(int iCoreLevel)
	{
		// With a maximum of 50, a request for 70 becomes 50 and 0 or a negative becomes 1; with no
		// rows loaded the maximum is 0, so every request ends as ID 1.
		if(iCoreLevel > m_iLevelMAX) iCoreLevel = m_iLevelMAX;
		if(iCoreLevel < 1) iCoreLevel = 1;
		return TM_GlobalChartMGR.a_inst.GetData<TM_CoreLevelData>(TM_ChartType.CoreLevel, iCoreLevel);
	}

	public static float GetLC(int iCoreLevel)
	{
		TM_CoreLevelData vDATA = GetCoreLevelData(iCoreLevel);
		// A missing row gives a coefficient of 0 instead of failing.
		return vDATA != null ? vDATA.m_fLC : 0.0f;
	}

	// 공격/방어/체력 각각이 도달한 코어 레벨의 평균 레벨
	public static TM_CoreLevelData GetStatAverage(int iAP, int iDP, int iHP)
	{
		int iLevelAP = 1, iLevelDP = 1, iLevelHP = 1;
		// Each stat keeps the last level, in ascending order, whose threshold it meets, and stays
		// at 1 when none does; levels missing from the chart are skipped.
		for(int iLevel = 1; iLevel <= m_iLevelMAX; ++iLevel)
		{
			TM_CoreLevelData vDATA = TM_GlobalChartMGR.a_inst.GetData<TM_CoreLevelData>(TM_ChartType.CoreLevel, iLevel);
			if(vDATA == null) continue;

			if(iAP >= vDATA.m_lSearchAP) iLevelAP = iLevel;
			if(iDP >= vDATA.m_lSearchDP) iLevelDP = iLevel;
			if(iHP >= vDATA.m_lSearchHP) iLevelHP = iLevel;
		}

		// Integer division floors: levels 10, 10 and 11 give 31 / 3 = 10, and the result passes
		// through the same clamp as any other request.
		return GetCoreLevelData((iLevelAP + iLevelDP + iLevelHP) / 3);
	}


	public string	a_strRatingKEY	{ get { return m_strRatingKEY; } }
	public int		a_iRatingCode	{ get { return m_iRatingCode; } }
	public int		a_iRatingLevel	{ get { return m_iRatingLevel; } }
	public int		a_iSalePrice	{ get { return m_iSalePrice; } }
	public long		a_lMatEXP		{ get { return m_lMatEXP; } }
	public long		a_lTotalEXP		{ get { return m_lTotalEXP; } }
	public long		a_lSearchAP		{ get { return m_lSearchAP; } }
	public long		a_lSearchDP		{ get { return m_lSearchDP; } }
	public long		a_lSearchHP		{ get { return m_lSearchHP; } }
}
