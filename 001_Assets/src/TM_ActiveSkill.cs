/*
 * Active skills read their reuse time, hit rate, range bounds and revise bounds from the attached
 * character skill chart row. Without a row, they fall back to the base defaults, which are all 0.
 * JSON save and load pass through to the base unchanged.
 */
using SimpleJSON;
using UnityEngine;

public class TM_ActiveSkill : TM_CharSkillBase
{
    public TM_ActiveSkill()
    { }

    public override float GetReviseMIN()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fReviseMIN : base.GetReviseMIN();
    }

    public override float GetReviseMAX()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fReviseMAX : base.GetReviseMAX();
    }

    public override float GetRangeMIN()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fRangeMIN : base.GetRangeMIN();
    }

    public override float GetRangeMAX()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fRangeMAX : base.GetRangeMAX();
    }

    public override float GetReuseTime()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fReuseTime : base.GetReuseTime();
    }

    public override int GetRate()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_iRate : base.GetRate();
    }

    public override void FromJSON(JSONNode vDATA)
    {
        // A null node returns here before the base call, so an empty save never rebuilds the level
        // array.
        if (vDATA == null)
            return;

        base.FromJSON(vDATA);
    }

    public override JSONNode ToJSON()
    {
        JSONNode vDATA = base.ToJSON();


        return vDATA;
    }
}
