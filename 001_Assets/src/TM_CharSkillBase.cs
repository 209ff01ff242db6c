/*
 * Character skills backed by a chart row. The factory picks the subclass from the row's type.
 * Initialize stores the row, seeds a level of 1 for each used stat, and walks the series chain.
 * Stats come from a core level derived from those per-stat levels. Levels and the learned flag
 * round-trip through JSON save data and a compact API payload. The overforce countdown is lowered
 * in UpdateTime, and GetOverforceRate turns what remains of it into a rate that ramps from 1
 * toward the row's charging rate, or gives the row's final rate once fully charged.
 */
using SimpleJSON;
using UnityEngine;

public class TM_CharSkillBase : TM_SkillBase
{
    /// <summary>
    /// One entry per element of a_eUseSTATs, in the same order; null when the row uses no stats.
    /// </summary>
    protected int[] m_iSkillLevel; // StatType 장비와 같은 개념(인덱스 기준도 동일함)

    protected bool m_isLearning;
    protected bool m_isEquip;
    protected TM_CharSkillData m_vCharSkillData;

    const string m_strSkillLevelKEY = "StatLevel"; // 스탯별 스킬 레벨
    const string m_strLearning = "Learning";

    private const float m_fBasicMagnification = 1f;
    private const float m_fFullChargingGaugeValue = 1f;

    /// <summary>
    /// Series rows return null because series steps are only built through a host in CreateNEXT.
    /// The result is cast with as, so a T that differs from the created subclass yields null.
    /// </summary>
    public static T CreateSkill<T>(TM_CharSkillData vData) where T : TM_CharSkillBase
    {
        TM_CharSkillBase vSkill = null;
        if (vData == null)
            return null;

        switch (vData.a_eType)
        {
            case TM_SkillType.active:
                {
                    vSkill = new TM_ActiveSkill();
                }
                break;
            case TM_SkillType.item:
                {
                    vSkill = new TM_ItemSkill();
                }
                break;
            case TM_SkillType.series:
                {
                    return null;
                }
            default:
                {
                    vSkill = new TM_CharSkillBase();
                }
                break;
        }

        if (vSkill == null)
            return null;

        vSkill.Initialize(vData);

        return vSkill as T;
    }

    protected override TM_SkillBase CreateNEXT(TM_SkillBase vHostSKILL)
    {
        // Returns the next link for the host's chain walk; a null return ends the walk, and every
        // base.CreateNEXT call here returns null.
        if (vHostSKILL == null || m_vCharSkillData == null || m_vCharSkillData.a_iNextID < 1)
            return base.CreateNEXT(vHostSKILL);

        // A next ID equal to the skill's own ID marks a self loop. m_vNEXT points back to this
        // skill, which InitBlend and GetNextSKILL treat as stepping through blends, and the walk
        // stops.
        if (m_vCharSkillData.a_iNextID == m_vCharSkillData.a_iID)
        {
            m_vNEXT = this;
            return base.CreateNEXT(vHostSKILL);
        }

        // An ID that is already registered on the host, or that equals the host's own ID, stops
        // the walk. This prevents endless loops such as A, B, A.
        if (!HasSERIES(vHostSKILL, m_vCharSkillData.a_iNextID))
        {
            TM_CharSkillData vData = TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, m_vCharSkillData.a_iNextID);
            if (vData != null)
            {
                // Otherwise a series step is built from the next row and registered on the host.
                // That step is returned so the walk continues from it.
                m_vNEXT = TM_CharSeriesSkill.CreateCharSeriesSkill(vHostSKILL, vData);
                if (m_vNEXT != null)
                {
                    RegSERIES(vHostSKILL, m_vNEXT);
                    base.CreateNEXT(vHostSKILL);
                    return m_vNEXT;
                }
            }
        }

        return base.CreateNEXT(vHostSKILL);
    }

    protected override float GetStatRate(TM_FormulaData vFormula)
    {
        if (m_vCharSkillData == null || m_vCharSkillData.a_eUseSTATs == null)
            return 0;

        for (int i = 0; i < m_vCharSkillData.a_eUseSTATs.Length; i++)
        {
            // Example: formula ID 3 matches a used stat whose enum value is 2, and the rate at
            // that same index in a_vSTATRates is returned.
            if ((int)m_vCharSkillData.a_eUseSTATs[i] == vFormula.a_iID - 1) // Actor_Stat 테이블에서 1 ~ 9 이므로 -1 로 수치 보정
                return m_vCharSkillData.a_vSTATRates[i];
        }

        return 0;
    }

    public override float GetBASIC(TM_StatType eType)
    {
        // Only basic stats below BasicCount are read from the row's a_vSTATs array, indexed by
        // enum value.
        if (m_vCharSkillData == null || eType >= TM_StatType.BasicCount)
            return base.GetBASIC(eType);
            
        return m_vCharSkillData.a_vSTATs[(int)eType];
    }

    protected virtual int GetCoreLevel(TM_StatType eTYPE)
    {
        if (m_vCharSkillData == null || m_vCharSkillData.a_eUseSTATs == null)
            return 0;

        for (int i = 0; i < m_vCharSkillData.a_eUseSTATs.Length; i++)
        {
            // The core level grows linearly with the stat's level. Example: core 10, increment 2.5
            // (truncated to 2) and level 3 give 10 + 2 * 2 = 14.
            if (m_vCharSkillData.a_eUseSTATs[i] == eTYPE)
                return m_vCharSkillData.a_iCoreLevel + ((m_iSkillLevel[i] - 1) * (int)m_vCharSkillData.a_fCoreINC);
        }

        return 0;
    }

    protected virtual int GetSkillLevel(byte btIndex)
    {
        // Out-of-range or missing levels read as 0, which ToAPI relies on to fill its fixed slots.
        return (m_iSkillLevel != null && btIndex < m_iSkillLevel.Length) ? m_iSkillLevel[btIndex] : 0;
    }

    protected override int CalcSTAT(TM_StatType eType)
    {
        int iLevel = GetCoreLevel(eType);
        // Stats the skill does not use, or whose core level is not positive, are 0 rather than
        // computed.
        return (iLevel > 0) ? CalcSTAT(eType, iLevel) : 0;
    }

    /// <summary>
    /// The row is stored before InitSERIES because CreateNEXT reads it. InitBlend runs last because
    /// it reads the m_vNEXT that the chain walk set.
    /// </summary>
    protected virtual void Initialize(TM_CharSkillData vCharSkillData)
    {
        m_vCharSkillData = vCharSkillData;

        if (m_vCharSkillData != null)
        {
            // 장비타입 레벨 체크
            if (m_vCharSkillData.a_eUseSTATs != null && m_vCharSkillData.a_eUseSTATs.Length > 0)
            {
                m_iSkillLevel = new int[m_vCharSkillData.a_eUseSTATs.Length];

                for (int i = 0; i < m_iSkillLevel.Length; i++)
                {
                    m_iSkillLevel[i] = 1;
                }
            }
            else
            {
                m_iSkillLevel = null;
            }

            // 스킬 캐릭터 자동 습득 여부 셋팅
            m_isLearning = m_vCharSkillData.a_IsLearning;
        }
        else
        {
            m_isLearning = false;
        }

        InitSERIES();
        InitBlend();
    }

    public override TM_SkillGroup GetSkillGROUP()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_eGroup : base.GetSkillGROUP();
    }

    public override bool CanBreak()
    {
        if (m_vCharSkillData == null)
            return base.CanBreak();

        // Basic group skills can always be interrupted; other groups fall back to the base rule,
        // which allows it only for move skills.
        switch (m_vCharSkillData.a_eGroup)
        {
            case TM_SkillGroup.Basic: return true;
        }

        return base.CanBreak();
    }

    public override bool IsReTARGET()
    {
        return (a_vCharSkillData != null) ? a_vCharSkillData.a_bReTarget : base.IsReTARGET();
    }

    public override bool NeedLastHIT()
    {
        return (a_vCharSkillData != null) ? a_vCharSkillData.a_bNeedLastHIT : base.NeedLastHIT();
    }

    public virtual void FromJSON(JSONNode vDATA)
    {
        if (vDATA == null)
            return;

        //장착타입 별 레벨은 자동 조정
        if (m_vCharSkillData != null && m_vCharSkillData.a_eUseSTATs != null && m_vCharSkillData.a_eUseSTATs.Length > 0)
        {
            m_iSkillLevel = new int[m_vCharSkillData.a_eUseSTATs.Length];

            for (int i = 0; i < m_iSkillLevel.Length; i++)
            {
                m_iSkillLevel[i] = TM_JSONCtrl.GetINT(vDATA, m_strSkillLevelKEY + i, 1);
            }
        }
        else
        {
            m_iSkillLevel = null;
        }

        // Only a saved value of 1 counts as learned; a missing key gives false.
        m_isLearning = (TM_JSONCtrl.GetINT(vDATA, m_strLearning, 0) == 1) ? true : false;
    }

    /// <summary>
    /// Writes the same StatLevelN and Learning keys that FromJSON reads; returns null when there is
    /// no chart row.
    /// </summary>
    public virtual JSONNode ToJSON()
    {
        if (m_vCharSkillData == null)
            return null;

        JSONNode vDATA = JSON.Parse("{}");

        // 장착타입 별 레벨은 자동 조정
        if (m_iSkillLevel != null)
        {
            for (int i = 0; i < m_iSkillLevel.Length; i++)
            {
                TM_JSONCtrl.Set(vDATA, m_strSkillLevelKEY + i, m_iSkillLevel[i].ToString());
            }
        }

        TM_JSONCtrl.Set(vDATA, m_strLearning, m_isLearning ? "1" : "0");

        return vDATA;
    }

    public virtual JSONNode ToAPI()
    {
        if (m_vCharSkillData == null)
            return null;

        JSONNode vDATA = JSON.Parse("{}");

        // Exactly three level slots are always sent. A skill using one stat sends its level
        // followed by two zeros.
        string[] sKey = new string[] { "v8", "v9", "v10" };
        TM_JSONCtrl.SetString(vDATA, "v5", m_vCharSkillData.a_iID.ToString());
        TM_JSONCtrl.SetString(vDATA, "v6", m_isLearning ? "1" : "0");
        for (byte btIndex = 0; btIndex < sKey.Length; btIndex++)
        {
            TM_JSONCtrl.SetString(vDATA, sKey[btIndex], GetSkillLevel(btIndex).ToString());
        }

        return vDATA;
    }

    public override void UpdateTime()
    {
        // The base counts down the reuse time and, when it drops below zero, restarts the
        // overforce countdown at the full charging time. This override then counts that countdown
        // down and clamps it at 0.
        base.UpdateTime();

        if (m_fOverforceCoolTime > 0)
        {
            m_fOverforceCoolTime -= TM_TimeMGR.a_inst.a_fDelta;
            if (m_fOverforceCoolTime < 0.0f)
            {
                m_fOverforceCoolTime = 0.0f; // 0이면 풀차징
            }
        }
    }

    public override void Update()
    {
        // The tutorial flag freezes both timers for this skill.
        if (a_UseTutorial)
            return;

        base.Update();
    }

    public override float GetOverforceChargingTime()
    {
        return (m_vCharSkillData != null) ? m_vCharSkillData.a_fOverforceChargingTime : base.GetOverforceChargingTime();
    }

    /// <summary>
    /// Restarts charging from empty, since a countdown equal to the full charging time means zero
    /// charge.
    /// </summary>
    public void ResetOverforceCoolTime()
    {        
        m_fOverforceCoolTime = GetOverforceChargingTime();        
    }

    /// <summary>
    /// Exposes the real countdown, whereas the base property always reports 0.
    /// </summary>
    public override float a_fOverforceCoolTime
    {
        get { return m_fOverforceCoolTime; }
    }

    public override float GetOverforceRate()
    {
        // A countdown of exactly 0 means fully charged and gives the row's final rate.
        if(m_fOverforceCoolTime == 0)
        {            
            m_fOverforceRate = m_vCharSkillData.a_fOverforceFinalRate;
            return m_fOverforceRate;
        }
        TM_FormulaData vData = TM_FormulaData.GetFormulaData(TM_StatType.OverForceMinimumDB);
        float fMinValue = (vData != null) ? vData.a_vParam[0] : 0;
        // Charge is 1 minus the remaining fraction. Example: minimum 0.2, charging rate 1.5, 4 s
        // total and 1 s left give charge 0.75, distance 0.55, and 0.55/0.8*100 = 68.75. The rate
        // is then 1 + 0.5*68.75/100 = 1.34375.
        float fChargingValue = m_fFullChargingGaugeValue - (m_fOverforceCoolTime / GetOverforceChargingTime());
        float fValue = Mathf.Abs(fChargingValue - fMinValue);

        // Charge below the minimum gives rate 1. Charge exactly at the minimum leaves the
        // previously stored rate in place.
        if (fChargingValue < fMinValue)
        {
            m_fOverforceRate = 1;
        }
        else if (fChargingValue > fMinValue)
        {
            float fDiff = m_vCharSkillData.a_fOverforceChargingRate - 1;
            float fValue2 = (fValue / (m_fFullChargingGaugeValue - fMinValue)) * 100;
            m_fOverforceRate = 1 + ((fDiff * fValue2) / 100);
        }
        
        return m_fOverforceRate;
    }

    public int[] a_iSkillLevel { get { return m_iSkillLevel; } set { m_iSkillLevel = value; } }
    public bool a_IsLearning { get { return m_isLearning; } set { m_isLearning = value; } }
    public bool a_IsEquip { get { return m_isEquip; } set { m_isEquip = value; } }
    /// <summary>
    /// Every chart-driven getter in TM_SkillBase reads through this property, so this is what
    /// connects the base class to the character row.
    /// </summary>
    public override TM_SkillBaseData a_vSkillBaseData { get { return m_vCharSkillData; } }
    public virtual TM_CharSkillData a_vCharSkillData { get { return m_vCharSkillData; } }
}
