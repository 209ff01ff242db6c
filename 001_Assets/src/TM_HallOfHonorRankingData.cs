/*
 * Holds one hall of honor entry parsed from JSON: nickname, rank, seconds and class. It also
 * builds a character DB from the class chart row, so level and icon can come from experience. The
 * properties fall back to level 1 and no icon when no such DB exists.
 */
using System;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class TM_HallOfHonorData
{
    protected TM_ClassType m_eClassType = TM_ClassType.None;

    protected string m_strNickName = string.Empty;
    protected int m_iRanking = 0;
    protected int m_iSecond = 0;

    protected TM_CharacterDB m_vCharDB = null;

    protected string m_strNickNameKEY = "Name";
    protected string m_strExpKEY = "Exp";
    protected string m_strClassKEY = "ClassID";
    protected string m_strRankingKEY = "Rank";
    protected string m_strSecondKEY = "Second";

    public void FromJSON(JSONNode vDATA)
    {
        if (vDATA == null)
            return;

        // The name is URL-unescaped, and class, rank and seconds use 0 as the default passed for
        // missing keys.
        m_strNickName = WWW.UnEscapeURL(TM_JSONCtrl.Get(vDATA, m_strNickNameKEY));
        m_eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(vDATA, m_strClassKEY, 0);
        m_iRanking = TM_JSONCtrl.GetINT(vDATA, m_strRankingKEY, 0);
        m_iSecond = TM_JSONCtrl.GetINT(vDATA, m_strSecondKEY, 0);

        // Looks up the class chart row by class ID; when no DB is created, the early return below
        // skips setting EXP.
        m_vCharDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)m_eClassType));
        if (null == m_vCharDB)
            return;

        // EXP is set before UpdateSTATs, and the level read by a_iLevel comes from that update.
        m_vCharDB.a_lEXP = (long)TM_JSONCtrl.GetLONG(vDATA, m_strExpKEY, 0);
        m_vCharDB.UpdateSTATs();
    }

    // property
    public string a_strNickName { get { return m_strNickName; } }
    public int a_iLevel { get { return null == m_vCharDB ? 1 : m_vCharDB.a_iLevel; } }
    public string a_strIconName { get { return null == m_vCharDB ? null : m_vCharDB.a_strUIIcon; } }
    public int a_iRanking { get { return m_iRanking; } }
    public int a_iSecond { get { return m_iSecond; } }
}
