/// <summary>
/// A follow-up step in a skill chain. It is built from its own chart row, but it reports the group,
/// host ID, skill ID and stats of the host skill that created it. It has no cooldown of its own.
/// </summary>
public class TM_CharSeriesSkill : TM_ActiveSkill
{
    protected TM_SkillBase m_vHostSKILL;

    public TM_CharSeriesSkill()
    { }

    public static TM_CharSeriesSkill CreateCharSeriesSkill(TM_SkillBase vHostSKILL, TM_CharSkillData vData)
    {
        if (vHostSKILL == null || vData == null)
            return null;

        TM_CharSeriesSkill vSkill = new TM_CharSeriesSkill();
        if (vSkill == null)
            return null;

        vSkill.m_vHostSKILL = vHostSKILL;

        // Initialize calls InitSERIES, which this class leaves empty, so building a step never
        // starts a second chain walk. The host's walk links the remaining steps.
        vSkill.Initialize(vData);

        return vSkill;
    }

    protected override void InitSERIES()
    {
        return;
    }

    public override TM_SkillGroup GetSkillGROUP()
    {
        return (m_vHostSKILL != null) ? m_vHostSKILL.GetSkillGROUP() : base.GetSkillGROUP();
    }

    public override TM_SkillType GetSkillType()
    {
        return TM_SkillType.series;
    }

    public override float GetReuseTime()
    {
        return 0;
    }

    public override int GetHostSkillID()
    {
        return (m_vHostSKILL != null) ? m_vHostSKILL.GetHostSkillID() : base.GetHostSkillID();
    }

    public override int GetSKILLID()
    {
        return (m_vHostSKILL != null) ? m_vHostSKILL.GetSKILLID() : base.GetSKILLID();
    }

    public override int GetSTAT(TM_StatType eType)
    {
        // Without a host, stats are 0 instead of being computed from the step's own row.
        return (m_vHostSKILL != null) ? m_vHostSKILL.GetSTAT(eType) : 0;
    }
}
