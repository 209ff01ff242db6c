/*
 * Unit skills add one fixed value per used stat, read after the base Load so that the already
 * clamped m_iUseStatCount sizes the array; iUseStatValue0, iUseStatValue1 and so on pair by index
 * with a_eUseSTATs, and missing values become 0.
 */
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_UnitSkillData.cs
//기능			:	유닛 스킬 차트 (stage/TM_UNITSKILL_CHART), 능력치는 고정 값
//------------------------------------------------------------------
public class TM_UnitSkillData : TM_SkillBaseData
{
	protected int[]		m_iUseSTATVALUEs	= new int[0];

	public TM_UnitSkillData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_iUseSTATVALUEs = new int[m_iUseStatCount];
		for(int i = 0; i < m_iUseSTATVALUEs.Length; ++i)
		{
			m_iUseSTATVALUEs[i] = TM_JSONCtrl.GetINT(vNode, "iUseStatValue" + i, 0);
		}
	}

	public int[]	a_iUseSTATVALUEs	{ get { return m_iUseSTATVALUEs; } }
}
