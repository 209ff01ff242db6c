/*
 * Shared skill logic: cooldown and overforce timers, range and facing checks, target picking,
 * blend selection, and chaining series skills through m_vNEXT and a host registry. Chart values
 * are read through a_vSkillBaseData, which is null here, so this class returns neutral defaults
 * and subclasses supply data by overriding that property. The return and move skills are built
 * lazily from fixed chart IDs and cached statically. Callers call Update each frame and Invoke
 * when the skill fires. GetStatus and PickTargets combine range, readiness and direction to decide
 * whether the skill can be used and on whom.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM_SkillBase : TM_FormulaDB
{
    /// <summary>
    /// Built on first request and shared by all callers. A failed chart lookup stays null and is
    /// retried on the next call.
    /// </summary>
    protected static TM_SkillBase m_vReturnSkill = null;
    protected static TM_SkillBase m_vMoveSkill = null;

    /// <summary>
    /// FindCommonSKILL, IsReturnSKILL, IsRunToSKILL and IsMoveSKILL all key off these two IDs.
    /// </summary>
    protected const int m_iReturnSkillID = 11000000;
    protected const int m_iMoveSkillID = 10000000;

    protected float m_fReuseTime;
    protected int m_iBlendINDEX;

    /// <summary>
    /// Overforce countdown in seconds. It is set to the full charging time when the cooldown ends
    /// and zeroed by Invoke; only TM_CharSkillBase counts it down.
    /// </summary>
    protected float m_fOverforceCoolTime;
    protected float m_fOverforceRate = 1.0f; // default값은 1 강화 안된상태를 지정

    /// <summary>
    /// Series steps of a host, keyed by their ID and filled during the host's chain walk, so the
    /// walk can stop at steps already built.
    /// </summary>
    protected Dictionary<int, TM_SkillBase> m_dicSERIES;
    /// <summary>
    /// Next chain step; pointing to itself marks a step that repeats through its blends instead of
    /// moving on.
    /// </summary>
    protected TM_SkillBase m_vNEXT;

    protected bool m_bUseTutorial;

    public static TM_SkillBase FindCommonSKILL(int iID)
    {
        switch (iID)
        {
            case m_iReturnSkillID:
                return TM_SkillBase.GetReturnSkill();
            case m_iMoveSkillID:
                return GetMoveSkill();
        }

        return null;
    }

    public static TM_SkillBase GetReturnSkill()
    {
        if (m_vReturnSkill == null)
            m_vReturnSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, m_iReturnSkillID));

        return m_vReturnSkill;
    }

    public static TM_SkillBase GetMoveSkill()
    {
        if (m_vMoveSkill == null)
            m_vMoveSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, m_iMoveSkillID));

        return m_vMoveSkill;
    }

    /// <summary>
    /// Priority is the direction weight times the cosine between vDIR and the flattened direction
    /// to the target, plus the target's select weight, minus distance. Example: weight 2, target
    /// straight ahead, select weight 3 and distance 4 give 2 + 3 - 4 = 1.
    /// </summary>
    protected virtual float GetTargetPriority<T>(TM_AnimatableUnit vUnit, T vTarget, Vector3 vPOS, Vector3 vDIR, float fDistance) where T: TM_AnimatableUnit
    {
        vPOS = vTarget.transform.position - vPOS;
        vPOS.y = 0.0f;
        if (vPOS != Vector3.zero)
            vPOS = vPOS.normalized;

        return (GetDirWeight() * Vector3.Dot(vPOS, vDIR)) + vTarget.GetSelectWeight() - fDistance;
    }

    protected virtual bool CheckDIR(Vector3 vUnitDIR, Vector3 vTargetDIR)
    {
        // The dot product is clamped to [-1, 1] to absorb float error. The target passes only when
        // the cosine lies within [DirCosMIN, DirCosMAX].
        float fDOT = Vector3.Dot(vUnitDIR, vTargetDIR);
        if (fDOT < -1.0f)
            fDOT = -1.0f;
        if (fDOT > 1.0f)
            fDOT = 1.0f;

        if (fDOT < GetDirCosMIN() || fDOT > GetDirCosMAX())
            return false;

        return true;
    }

    protected virtual bool CheckDASH(TM_AnimatableUnit vUnit, TM_AnimatableUnit vTarget)
    {
        // A target the unit can dash to is accepted outright. Otherwise it is rejected only when
        // out of reach, so TooClose and NotReady still pass.
        if (vUnit.CanDash(vTarget.GetPosAsTARGET(this)))
            return true;

        switch (GetStatus(vUnit, vTarget, false))
        {
            case TM_SkillStatus.NoTarget:
            case TM_SkillStatus.NoHost:
            case TM_SkillStatus.TooFar:
                return false;
        }

        return true;
    }

    protected virtual bool HasSERIES(TM_SkillBase vHostSKILL, int iSeriesID)
    {
        if (vHostSKILL == null) return false;

        // A match on the host's own ID counts as present, which lets CreateNEXT stop a chain that
        // loops back to its start.
        if (vHostSKILL.a_iID == iSeriesID)
            return true;

        return (vHostSKILL.m_dicSERIES != null && vHostSKILL.m_dicSERIES.ContainsKey(iSeriesID)) ? true : false;
    }

    protected virtual void RegSERIES(TM_SkillBase vHostSKILL, TM_SkillBase vSeriesSKILL)
    {
        if (vHostSKILL == null || vSeriesSKILL == null)
            return;

        // Skipping known IDs keeps Dictionary.Add from throwing on a duplicate key.
        if (HasSERIES(vHostSKILL, vSeriesSKILL.a_iID))
            return;

        if (vHostSKILL.m_dicSERIES == null)
            vHostSKILL.m_dicSERIES = new Dictionary<int, TM_SkillBase>();
        vHostSKILL.m_dicSERIES.Add(vSeriesSKILL.a_iID, vSeriesSKILL);
    }

    protected virtual void InitSERIES()
    {
        // Each CreateNEXT call, with this skill as host, returns the next step or null, and the
        // loop continues from each returned step. All steps therefore register on this skill.
        for (TM_SkillBase vSeriesSKILL = CreateNEXT(this); vSeriesSKILL != null; vSeriesSKILL = vSeriesSKILL.CreateNEXT(this))
        { }
    }

    protected virtual TM_SkillBase CreateNEXT(TM_SkillBase vHostSKILL)
    {
        return null;
    }

    public virtual List<T> PickTargets<T>(TM_UIBaseEx vHostUI, TM_AnimatableUnit vUnit, Vector3 vPOS, Vector3 vDIR, float fRangeMIN, float fRangeMAX, bool bCheckAdvRate, Dictionary<int, TM_UnitBase> dicEXCEPT) where T: TM_AnimatableUnit
    {
        // Candidates outside [fRangeMIN, fRangeMAX] or failing CheckDASH are dropped. The rest are
        // ranked by GetTargetPriority, and only those inside the direction cone around vDIR are
        // kept. Every failing stage returns null, never an empty list.
        if (vHostUI == null || vUnit == null)
            return null;

        List<T> vList = null;
        TM_RelationType eRelation = GetTargetType();
        switch (eRelation)
        {
            // A target type of none means the user itself, returned alone with no range or
            // direction checks, or null if the unit is not a T.
            case TM_RelationType.none:
                {
                    T vUnitTarget = vUnit as T;
                    if (vUnitTarget != null)
                    {
                        vList = new List<T>();
                        vList.Add(vUnitTarget);
                        return vList;
                    }
                }
                break;

            default:
                vList = vHostUI.GetUnitList<T>(vUnit, GetTargetType(), dicEXCEPT, null, 0, 0, true, true, false, true, bCheckAdvRate, true, NeedLastHIT());
                break;
        }

        if (vList == null)
            return null;

        List<TM_SkillTarget<T>> vTargetList = new List<TM_SkillTarget<T>>();

        // With no requested direction, the unit's flattened facing is used for ranking; otherwise
        // the normalized request replaces it.
        Vector3 vUnitDIR = vUnit.transform.forward;
        vDIR.y = 0.0f;
        if (vDIR == Vector3.zero)
        {
            vUnitDIR.y = 0.0f;
            if (vUnitDIR != Vector3.zero)
                vUnitDIR = vUnitDIR.normalized;
        }
        else
        {
            vDIR = vDIR.normalized;
            vUnitDIR = vDIR;
        }

        bool bReturnSKILL = IsReturnSKILL();
        for (int i = 0; i < vList.Count; i++)
        {
            float fDistance = vUnit.GetDistance(vPOS, vList[i], !bReturnSKILL, bReturnSKILL);
            if (fDistance < fRangeMIN || fDistance > fRangeMAX)
                continue;

            if (CheckDASH(vUnit, vList[i]) == false)
                continue;

            TM_SkillTarget<T> vTarget = new TM_SkillTarget<T>();
            vTarget.a_fPriority = GetTargetPriority<T>(vUnit, vList[i], vPOS, vUnitDIR, fDistance);
            vTarget.a_vTarget = vList[i];
            vTargetList.Add(vTarget);
        }

        if (vTargetList.Count < 1)
            return null;

        // Sorted in descending order, so index 0 holds the highest priority.
        vTargetList.Sort((TM_SkillTarget<T> l, TM_SkillTarget<T> r) => { return r.a_fPriority.CompareTo(l.a_fPriority); });

        // Without a requested direction, the cone is aimed at the best target. If that target sits
        // exactly at vPOS, the unit's facing is used instead, and with neither the pick fails.
        if (vDIR == Vector3.zero)
        {
            vDIR = vTargetList[0].a_vTarget.transform.position - vPOS;
            vDIR.y = 0.0f;
            if (vDIR != Vector3.zero)
                vDIR = vDIR.normalized;
            else
            {
                if (vUnitDIR != Vector3.zero)
                    vDIR = vUnitDIR;
                else
                    return null;
            }
        }

        // The candidate list is reused for the result and keeps the priority order.
        vList.Clear();
        for (int i = 0; i < vTargetList.Count; i++)
        {
            vUnitDIR = vTargetList[i].a_vTarget.transform.position - vPOS;
            vUnitDIR.y = 0.0f;
            if (vUnitDIR != Vector3.zero)
                vUnitDIR = vUnitDIR.normalized;

            if (CheckDIR(vDIR, vUnitDIR) == false)
                continue;

            vList.Add(vTargetList[i].a_vTarget);
        }

        return (vList.Count > 0) ? vList : null;
    }

    public virtual TM_SkillStatus GetStatus(TM_AnimatableUnit vUnit, TM_AnimatableUnit vTarget, bool bApplyRevise)
    {
        if (vTarget == null)
            return TM_SkillStatus.NoTarget;
        if (vUnit == null)
            return TM_SkillStatus.NoHost;

        bool bReturnSKILL = IsReturnSKILL();
        // Distance is measured from the target's position as this skill sees it; the last two
        // flags are swapped for the return skill.
        float fDist = vTarget.GetDistance(vTarget.GetPosAsTARGET(this), vUnit, !bReturnSKILL, bReturnSKILL);
        float fMIN = GetRangeMIN();
        float fMAX = GetRangeMAX();

        // Revise narrows the window. Example: range 2 to 5 with revise values 1 and 4 gives 3 to
        // 1, and the capping step below turns that into 1 to 1.
        if (bApplyRevise)
        {
            fMIN += GetReviseMIN();
            fMAX -= GetReviseMAX();
        }

        if (fMIN < 0.0f)
            fMIN = 0.0f;
        if (fMAX < 0.0f)
            fMAX = 0.0f;

        if (fMIN > fMAX)
            fMIN = fMAX;

        // Range is checked before readiness, so TooFar and TooClose take precedence over NotReady.
        if (fDist > fMAX)
            return TM_SkillStatus.TooFar;

        if (fDist < fMIN)
            return TM_SkillStatus.TooClose;

        return IsReady() ? TM_SkillStatus.Ready : TM_SkillStatus.NotReady;
    }

    public virtual bool CheckTarget(TM_AnimatableUnit vUnit, TM_AnimatableUnit vTarget)
    {
        if (vUnit == null || vTarget == null)
            return false;

        TM_RelationType eRelation = GetTargetType();
        // Scene units only need a matching relation, or a skill targeting all, and need no HP.
        // Other units must also have at least 1 HP.
        switch (vTarget.a_eUnitTYPE)
        {
            case TM_UnitType.Scene:
                {
                    if (eRelation == TM_RelationType.all)
                        return true;

                    return (vUnit.GetRelationType(vTarget) == eRelation) ? true : false;
                }
            case TM_UnitType.None:
            case TM_UnitType.Char:
            default:
                return ((eRelation != TM_RelationType.all && vUnit.GetRelationType(vTarget) != eRelation) || vTarget.a_iHP < 1) ? false : true;
        }
    }

    public virtual void Invoke()
    {
        // The overforce countdown is zeroed here and restarts only when UpdateTime sees the reuse
        // time cross below zero.
        m_fReuseTime = GetReuseTime();
        m_fOverforceCoolTime = 0;
    }

    public virtual void UpdateTime()
    {
        if (m_fReuseTime > 0)
            m_fReuseTime -= TM_TimeMGR.a_inst.a_fDelta;

        // This fires only on the frame the reuse time goes negative, because it is reset to
        // exactly 0 afterwards. A skill with zero reuse time never restarts the countdown.
        if (m_fReuseTime < 0.0f)
        {
            m_fReuseTime = 0;

            m_fOverforceCoolTime = GetOverforceChargingTime();
        }
    }

    public virtual void Update()
    {
        UpdateTime();
    }

    public virtual void InitBlend()
    {
        if (a_vSkillBaseData == null || a_vSkillBaseData.a_vBlends == null || a_vSkillBaseData.a_vBlends.Length < 1)
            return;

        // Chain steps start on a random blend. A self-looping step starts at blend 0 so
        // GetNextSKILL can step through its blends in order.
        m_iBlendINDEX = (m_vNEXT != this) ? TM_Util.Random(a_vSkillBaseData.a_vBlends.Length) : 0;
    }

    public virtual Dictionary<int, int> GetGrabBlends()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_dicGrabBlends : null;
    }

    public virtual TM_SkillGroup GetSkillGROUP()
    {
        return TM_SkillGroup.None;
    }

    public virtual TM_ElementType GetElementType()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_eElementType : TM_ElementType.None;
    }

    public virtual TM_RelationType GetTargetType()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_eTargetType : TM_RelationType.all;
    }

    public virtual TM_SkillType GetSkillType()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_eType : TM_SkillType.active;
    }

    public virtual int GetHostSkillID()
    {
        return a_iID;
    }

    public virtual int GetSKILLID()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_iID : 0;
    }

    public virtual int GetAnimState()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_iAnimID : -1;
    }

    public virtual int GetGrabCount()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_iGrabCount : 0;
    }

    public virtual float GetBlendRate()
    {
        // An out-of-range index gives 0 instead of being reset like in GetBlend.
        if (a_vSkillBaseData == null || a_vSkillBaseData.a_vBlendRates == null || a_vSkillBaseData.a_vBlendRates.Length <= m_iBlendINDEX)
            return 0.0f;

        return a_vSkillBaseData.a_vBlendRates[m_iBlendINDEX];
    }

    public virtual int GetBlend()
    {
        if (a_vSkillBaseData == null || a_vSkillBaseData.a_vBlends == null || a_vSkillBaseData.a_vBlends.Length < 1)
            return 0;

        if (a_vSkillBaseData.a_vBlends.Length <= m_iBlendINDEX)
            m_iBlendINDEX = 0;

        return a_vSkillBaseData.a_vBlends[m_iBlendINDEX];
    }

    public virtual TM_SkillBase GetNextSKILL()
    {
        if (a_vSkillBaseData == null || a_vSkillBaseData.a_vBlends == null || a_vSkillBaseData.a_vBlends.Length < 1)
            return (m_vNEXT != this) ? m_vNEXT : null;

        // A self-looping step advances one blend per call and returns itself until the blends run
        // out, then resets to 0 and returns null. Example: three blends from index 0 return itself
        // twice, then null.
        m_iBlendINDEX = (m_vNEXT != this) ? TM_Util.Random(a_vSkillBaseData.a_vBlends.Length) : m_iBlendINDEX+1;
        if (m_iBlendINDEX < a_vSkillBaseData.a_vBlends.Length)
            return m_vNEXT;

        m_iBlendINDEX = 0;
        return null;
    }

    public virtual bool ResetGrabBlend(TM_AnimatableUnit vTarget)
    {
        // The index is reset first, so it stays 0 on every failure path below.
        m_iBlendINDEX = 0;

        if (vTarget == null || !vTarget.CanControl())
            return false;

        Dictionary<int, int> dicBlend = GetGrabBlends();
        if (dicBlend == null)
            return false;

        List<int> vList = vTarget.GetAvailGrab(dicBlend);
        if (vList == null || vList.Count < 1)
            return false;

        // The blend index comes from the grab table entry of a randomly chosen grab ID that the
        // target offers.
        int iCountID = vList[TM_Util.Random(vList.Count)];
        if (dicBlend.ContainsKey(iCountID) == false)
            return false;

        m_iBlendINDEX = dicBlend[iCountID];

        return true;
    }

    public virtual bool CheckGrabBlend(TM_AnimatableUnit vTarget)
    {
        if (vTarget == null)
            return false;

        // Skills without grabs pass any non-null target; grab skills need the target to offer at
        // least one grab from the table.
        if (GetGrabCount() < 1)
            return true;

        Dictionary<int, int> dicBlend = GetGrabBlends();
        if (dicBlend == null)
            return false;

        List<int> vList = vTarget.GetAvailGrab(dicBlend);
        if (vList == null || vList.Count < 1)
            return false;

        return true;
    }

    public virtual bool IsReturnSKILL()
    {
        switch (a_iID)
        {
            case m_iReturnSkillID: return true;
        }

        return false;
    }

    public virtual bool IsRunToSKILL()
    {
        switch (a_iID)
        {
            case m_iMoveSkillID: return true;
        }

        return false;
    }

    public virtual bool IsMoveSKILL()
    {
        switch (a_iID)
        {
            case m_iReturnSkillID:
            case m_iMoveSkillID: return true;
        }

        return false;
    }

    public virtual bool IsAdvSKILL()
    {
        // Only the TakeDown, AirBorne and Stun groups count.
        switch (GetSkillGROUP())
        {
            case TM_SkillGroup.TakeDown:
            case TM_SkillGroup.AirBorne:
            case TM_SkillGroup.Stun: return true;
        }

        return false;
    }

    public virtual bool IsFixDIR()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_bFixDIR : false;
    }

    public virtual bool IsReTARGET()
    {
        return false;
    }

    public virtual bool NeedLastHIT()
    {
        return false;
    }

    public virtual float GetDirCosMAX()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_fDirCosMAX : 0.0f;
    }

    public virtual float GetDirCosMIN()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_fDirCosMIN : 0.0f;
    }

    public virtual float GetDirWeight()
    {
        return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_fDirWeight : 0.0f;
    }

    public virtual float GetReviseMIN()
    {
        return 0.0f;
    }

    public virtual float GetReviseMAX()
    {
        return 0.0f;
    }

    public virtual float GetRangeMIN()
    {
        return 0.0f;
    }

    public virtual float GetRangeMAX()
    {
        return 0.0f;
    }

    public virtual float GetReuseTime()
    {
        return 0.0f;
    }

    public virtual float GetOverforceChargingTime()
    {
        return 0.0f;
    }

    public virtual float GetDelay()
    {
        return 0.0f;
    }

    public virtual int GetRate()
    {
        return 0;
    }

    public virtual bool CanBreak()
    {
        return IsMoveSKILL() ? true : false;
    }

    public virtual bool IsReady()
    {
        // Ready once the countdown reaches 0 or below.
        return m_fReuseTime > 0.0f ? false : true;
    }

    public virtual float ResetCoolTime()
    {
        return m_fReuseTime = 0.0f;
    }

    public virtual float GetOverforceRate()
    {
        return 1.0f; // default값은 1 강화 안된상태를 지정
    }

    /// <summary>
    /// Null here, so every chart-driven getter above returns its default until a subclass overrides
    /// this property.
    /// </summary>
    public virtual TM_SkillBaseData a_vSkillBaseData { get { return null; } }
    public virtual float a_fReuseTime { get { return m_fReuseTime; } }
    public virtual float a_fOverforceCoolTime { get { return 0; } }
    public virtual bool a_bImmortal { get { return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_bImmortal : false; } }
	public virtual int a_iID { get { return (a_vSkillBaseData != null) ? a_vSkillBaseData.a_iID : 0; } }
    public bool a_UseTutorial { get { return m_bUseTutorial; } set { m_bUseTutorial = value; } }
    public Dictionary<int, TM_SkillBase> a_dicSERIES { get { return m_dicSERIES; } }
}
