/*
 * Drives a gauge made of several sprite segments: a target value in 0..1 is either set at once or
 * animated toward, and the shown amount is spread across the sprites, with only the current
 * segment visible. InitValue snaps the display to the target, while ResetValue moves only the
 * target and lets each Update step the shown amount toward it at the up or down speed. Crossing a
 * segment boundary, reaching the target and crossing the high or low threshold each fire their own
 * delegate lists. The percent, step, name and value labels are refreshed along the way.
 */
using UnityEngine;
using System;

/*
 * @class TM_GaugeCtrl
 * @brief 게이지 조절 스크립트
 */
[AddComponentMenu("TMComponent/Gauge Ctrl")]
public class TM_GaugeCtrl : TM_Component
{
    /// <summary>
    /// A target at or below this counts as low, and one at or above m_fHigh counts as high;
    /// CheckValue tests both.
    /// </summary>
    [SerializeField] protected float        m_fLow              = 0;
    /// <summary>
    /// Speeds are in segments per second because each step is divided by the segment count: with 3
    /// sprites and speed 1, each sprite fills in one second and the whole gauge in three.
    /// </summary>
    [SerializeField] protected float        m_fDownSpeed        = 1;
    [SerializeField] protected float        m_fUpSpeed          = 1;
    [SerializeField] protected float        m_fHigh             = 1;
    [SerializeField] protected EventDelegate[] m_vOnEnterDown = null;
    [SerializeField] protected EventDelegate[] m_vOnEnterUp   = null;
    [SerializeField] protected EventDelegate[] m_vOnExitDown  = null;
    [SerializeField] protected EventDelegate[] m_vOnExitUp    = null;
    [SerializeField] protected EventDelegate[] m_vOnEnterHigh = null;
    [SerializeField] protected EventDelegate[] m_vOnExitHigh  = null;
    [SerializeField] protected EventDelegate[] m_vOnEnterLow  = null;
    [SerializeField] protected EventDelegate[] m_vOnExitLow   = null;
    [SerializeField] protected EventDelegate[] m_vOnInitValue = null;
    [SerializeField] protected EventDelegate[] m_vOnStepDown  = null;
    [SerializeField] protected EventDelegate[] m_vOnStepUp    = null;
    [SerializeField] protected UISprite[]   m_vGaugeUI          = null;
    [SerializeField] protected UILabel      m_vAmountUI         = null;
    [SerializeField] protected UILabel      m_vValueUI          = null;
    [SerializeField] protected UILabel      m_vNameUI           = null;
    [SerializeField] protected UILabel      m_vStepUI           = null;
    [Range(0.0f, 1.0f)]
    [SerializeField] protected float        m_fAmount           = 0.0f;

    /// <summary>
    /// Starts at -1 so that the first ApplyValue, which clamps to 0..1, never sees its value as
    /// unchanged.
    /// </summary>
    protected float  m_fValue = -1.0f;
    protected bool   m_bHigh;
    protected bool   m_bLow;
    protected int    m_iStep;
    protected UILocalize    m_vNameKEY  = null;

    protected override void Awake()
    {
        base.Awake();
        InitValue(m_fAmount);
    }
    protected override void Update()
    {
        base.Update();
        UpdateUI();
    }
    protected virtual void UpdateUI()
    {
        // The exact compare holds because ExitChange copies the target into m_fAmount when a step
        // would pass it.
        if (m_fAmount == m_fValue) return;
        if(m_fAmount < m_fValue)
        {
            float fAmount = m_fAmount + m_fUpSpeed * Time.deltaTime / GetStepCount();
            if(fAmount < m_fValue)
            {
                ResetAmount(fAmount, true);
            }
            else
            {
                // The next step would overshoot, so snap to the target and fire the finish
                // delegates.
                ExitChange(m_vOnExitUp);
            }
        }
        else
        {
            float fAmount = m_fAmount - m_fDownSpeed * Time.deltaTime / GetStepCount();
            if (fAmount > m_fValue)
            {
                ResetAmount(fAmount, true);
            }
            else
            {
                ExitChange(m_vOnExitDown);
            }
        }
    }
    protected virtual void ExitChange(EventDelegate[] vDelegates)
    {
        ResetAmount(m_fValue, true);
        ExecDelegates(vDelegates);
    }
    protected virtual void ApplyValue(EventDelegate[] vDelegates, float fValue, bool bApplyNow)
    {
        if (fValue > 1.0f) fValue = 1.0f;
        if (fValue < 0.0f) fValue = 0.0f;
        if (m_fValue == fValue) return;
        m_fValue = fValue;
        if (m_vAmountUI != null)
        {
            // Rounds the percent up: 0.421 gives 42.1 + 0.99, which is 43, while exactly 0 stays
            // 0.
            m_vAmountUI.text = string.Format("{0:D} %", (int)(m_fValue * 100 + 0.99f));
        }
        if (bApplyNow)
        {
            // Snaps the shown fill without step delegates; without bApplyNow, UpdateUI animates
            // toward the target instead.
            ResetAmount(m_fValue, false);
            if (m_vStepUI != null)
            {
                m_vStepUI.text = (m_iStep + 1).ToString();
            }
        }
        ExecDelegates(vDelegates);
        // Thresholds are checked against the target, not against the animated amount.
        CheckValue();
    }
    protected virtual void ResetAmount(float fAmount, bool bExecStepDelegates)
    {
        m_fAmount = fAmount;
        fAmount *= GetStepCount();
        int iStep = (int)fAmount;
        fAmount -= iStep;
        // An exact boundary shows as the previous segment full: with 3 sprites, 2/3 scales to 2.0
        // and gives step 1 at fill 1, and 1.0 gives step 2 at fill 1, so the index stays below the
        // sprite count.
        if (iStep > 0 && fAmount <= 0)
        {
            fAmount = 1;
            iStep--;
        }
        if (m_iStep == iStep)
        {
            if (m_vGaugeUI != null && m_iStep < m_vGaugeUI.Length && m_vGaugeUI[m_iStep] != null) m_vGaugeUI[m_iStep].fillAmount = fAmount;
            return;
        }
        if (m_vGaugeUI != null)
        {
            // On a segment change every sprite is hidden, then only the new one is shown.
            for (int i = 0; i < m_vGaugeUI.Length; i++)
            {
                if (m_vGaugeUI[i] != null) m_vGaugeUI[i].gameObject.SetActive(false);
            }
            if (iStep < m_vGaugeUI.Length && m_vGaugeUI[iStep] != null)
            {
                m_vGaugeUI[iStep].gameObject.SetActive(true);
                m_vGaugeUI[iStep].fillAmount = fAmount;
            }
        }
        if (bExecStepDelegates)
        {
            // The direction comes from the old step still in m_iStep, which is why m_iStep is
            // assigned last.
            ExecDelegates((m_iStep < iStep)? m_vOnStepUp: m_vOnStepDown);
        }
        if (m_vStepUI != null)
        {
            m_vStepUI.text = (iStep + 1).ToString();
        }
        m_iStep = iStep;
    }
    protected virtual void CheckValue()
    {
        // Delegates fire only when the state changes; both flags start false, so with the default
        // thresholds an initial value of 0 fires the enter-low list.
        bool bHigh = (m_fValue < m_fHigh)? false: true;
        if (m_bHigh != bHigh)
        {
            ExecDelegates((bHigh)? m_vOnEnterHigh: m_vOnExitHigh);
            m_bHigh = bHigh;
        }
        bool bLow = (m_fValue > m_fLow)? false: true;
        if (m_bLow != bLow)
        {
            ExecDelegates((bLow)? m_vOnEnterLow: m_vOnExitLow);
            m_bLow = bLow;
        }
    }
    protected virtual int GetStepCount()
    {
        return (m_vGaugeUI != null && m_vGaugeUI.Length > 0)? m_vGaugeUI.Length: 1;
    }
    public virtual void InitGauge(TM_GaugeCtrl vCtrl)
    {
        InitValue(vCtrl.m_fValue);
    }
    public virtual void ResetGauge(TM_GaugeCtrl vCtrl)
    {
        ResetValue(vCtrl.m_fValue);
    }
    public virtual void InitValue(float fValue)
    {
        ApplyValue(m_vOnInitValue, fValue, true);
    }
    public virtual void ResetValue(float fValue)
    {
        // Up or down is judged against the shown amount, not against the previous target.
        ApplyValue((fValue < m_fAmount)? m_vOnEnterDown: m_vOnEnterUp, fValue, false);
    }
    public virtual void ResetNameKEY(string strNameKEY)
    {
        if (m_vNameUI == null) return;
        // The localizer is found or added only once, and whether it gets disabled depends only on
        // the key passed in that first call.
        if (m_vNameKEY == null)
        {
            m_vNameKEY = m_vNameUI.GetComponent<UILocalize>();
            if (m_vNameKEY == null)
            {
                m_vNameKEY = m_vNameUI.gameObject.AddComponent<UILocalize>();
            }
            if (Localization.Exists(strNameKEY) == false)
            {
                m_vNameKEY.enabled = false;
            }
        }
        if (null != m_vNameKEY && m_vNameKEY.enabled == true)
        {
            ResetLocalizeKEY(m_vNameKEY, strNameKEY);
        }
        else
        {
            // Without an enabled localizer, the key text itself is shown through a generic format
            // key.
            ResetFormatKEY(m_vNameUI, "text_key_ui_format_val", new object[] { strNameKEY });
        }
    }
    public virtual void ResetValueUI(int iValue)
    {
        if (m_vValueUI == null) return;
        m_vValueUI.text = iValue.ToString();
    }
}
