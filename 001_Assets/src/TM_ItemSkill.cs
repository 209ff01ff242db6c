/// <summary>
/// Item skill whose stats always use a core level set from outside, ignoring per-stat levels.
/// </summary>
public class TM_ItemSkill : TM_ActiveSkill
{
    protected int m_iItemCoreLevel;

    public TM_ItemSkill()
    { }

    protected override int CalcSTAT(TM_StatType eType)
    {
        return CalcSTAT(eType, m_iItemCoreLevel);
    }

    public int a_iItemCoreLevel { get { return m_iItemCoreLevel; } set { m_iItemCoreLevel = value; } }
}
