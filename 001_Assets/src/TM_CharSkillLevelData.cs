/*
 * One row of the character skill level chart: Load runs base.Load for the shared chart fields,
 * then reads the skill ID, the level, the character level it needs and its gold and Odin costs
 * from the node, and the a_ properties hand them out read-only.
 */
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_CharSkillLevelData.cs
//기능			:	캐릭터 스킬 레벨 차트 (TM_CHARSKILL_LEVEL_CHART) - 레벨에 오르는 조건과 비용
//------------------------------------------------------------------
public class TM_CharSkillLevelData : TM_ChartData
{
	protected int	m_iSkillID			= 0;
	protected int	m_iLevel			= 0;
	protected int	m_iNeedCharLevel	= 0;
	protected int	m_iCostGold			= 0;
	protected int	m_iCostOdin			= 0;

	public TM_CharSkillLevelData() { }

	public override void Load(JSONNode vNode)
	{
		// base.Load comes first so the shared row fields are set before this row's own columns are
		// read.
		base.Load(vNode);

		m_iSkillID			= TM_JSONCtrl.GetINT(vNode, "iSkillID", m_iSkillID);
		m_iLevel			= TM_JSONCtrl.GetINT(vNode, "iLevel", m_iLevel);
		m_iNeedCharLevel	= TM_JSONCtrl.GetINT(vNode, "iNeedCharLevel", m_iNeedCharLevel);
		m_iCostGold			= TM_JSONCtrl.GetINT(vNode, "iCostGold", m_iCostGold);
		m_iCostOdin			= TM_JSONCtrl.GetINT(vNode, "iCostOdin", m_iCostOdin);
	}

	public int	a_iSkillID			{ get { return m_iSkillID; } }
	public int	a_iLevel			{ get { return m_iLevel; } }
	public int	a_iNeedCharLevel	{ get { return m_iNeedCharLevel; } }
	public int	a_iCostGold			{ get { return m_iCostGold; } }
	public int	a_iCostOdin			{ get { return m_iCostOdin; } }
}
