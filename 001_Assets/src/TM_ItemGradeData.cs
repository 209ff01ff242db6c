/*
 * One row of the item grade chart holding the core level, its increase factor, the stat count and
 * the level-up, cash level-up, mix, grade-up and transcend costs; GetItemGradeData looks a row up
 * in the global chart by grade.
 */
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemGradeData.cs
//기능			:	아이템 등급 차트 (TM_ITEM_GRADE_CHART), ID = 등급 + 1
//------------------------------------------------------------------
public class TM_ItemGradeData : TM_ChartData
{
	protected int		m_iCoreLevel			= 0;
	protected float		m_fCoreINC				= 0.0f;
	protected int		m_iStatCount			= 0;
	protected int		m_iLevelupCost			= 0;
	protected int		m_iCashLevelupCost		= 0;
	protected int		m_iMixCost				= 0;
	protected int		m_iGradeupCost			= 0;
	protected int		m_iGradeupItem			= 0;
	protected int		m_iTranscendCost		= 0;

	public TM_ItemGradeData() { }

	public override void Load(JSONNode vNode)
	{
		// base.Load runs first, then each column is read with the field's current value passed as
		// fallback.
		base.Load(vNode);

		m_iCoreLevel		= TM_JSONCtrl.GetINT(vNode, "iCoreLevel", m_iCoreLevel);
		m_fCoreINC			= TM_JSONCtrl.GetFLOAT(vNode, "fCoreINC", m_fCoreINC);
		m_iStatCount		= TM_JSONCtrl.GetINT(vNode, "iStatCount", m_iStatCount);
		m_iLevelupCost		= TM_JSONCtrl.GetINT(vNode, "iLevelupCost", m_iLevelupCost);
		m_iCashLevelupCost	= TM_JSONCtrl.GetINT(vNode, "iCashLevelupCost", m_iCashLevelupCost);
		m_iMixCost			= TM_JSONCtrl.GetINT(vNode, "iMixCost", m_iMixCost);
		m_iGradeupCost		= TM_JSONCtrl.GetINT(vNode, "iGradeupCost", m_iGradeupCost);
		m_iGradeupItem		= TM_JSONCtrl.GetINT(vNode, "iGradeupItem", m_iGradeupItem);
		m_iTranscendCost	= TM_JSONCtrl.GetINT(vNode, "iTranscendCost", m_iTranscendCost);
	}

	/// <summary>
	/// Rows are keyed by grade + 1, so grade value 0 reads row 1 and grade 3 reads row 4; for an
	/// absent row the result is whatever the chart manager returns.
	/// </summary>
	public static TM_ItemGradeData GetItemGradeData(TM_ItemGradeType eGrade)
	{
		return TM_GlobalChartMGR.a_inst.GetData<TM_ItemGradeData>(TM_ChartType.ItemGrade, (int)eGrade + 1);
	}

	public int				a_iCoreLevel		{ get { return m_iCoreLevel; } }
	public float			a_fCoreINC			{ get { return m_fCoreINC; } }
	public int				a_iStatCount		{ get { return m_iStatCount; } }
	public int				a_iLevelupCost		{ get { return m_iLevelupCost; } }
	public int				a_iCashLevelupCost	{ get { return m_iCashLevelupCost; } }
	public int				a_iMixCost			{ get { return m_iMixCost; } }
	public int				a_iGradeupCost		{ get { return m_iGradeupCost; } }
	public int				a_iGradeupItem		{ get { return m_iGradeupItem; } }
	public int				a_iTranscendCost	{ get { return m_iTranscendCost; } }
}
