using UnityEngine;

[AddComponentMenu("TMComponent/Timer Ctrl")]
public class TM_TimerCtrl : TM_Component
{
    #region [■ Protected Member Variables ■]
    [SerializeField]
    protected TM_Timer m_vTimer = new TM_Timer();
    [SerializeField]
    protected bool m_bAutoStart = true;
    #endregion


    #region [■ Unity Event Function ■]
    protected override void Update()
    {
        base.Update();
        m_vTimer.UpdateTimer();
    }

    //처음 타이머가 생성 되었을 때 타이머를 시작해주는 부분
    //타이머를 보여주는 부분의 OnEnable에서 호출되고 있기 때문에 실제 타이머가 보여지고 시간이 카운트 되는 것을 확인 후 자동으로 타이머가 시작됨
    //(ScroolView의 경우 GameObject가 활성화가 되고 보여지는 스크롤뷰 타이머의 경우 최초 스크롤뷰 타이머가 ReAllocate에 의해 보여질 때 호출)
    protected virtual void OnEnable()
    {
        // Runs on every activation, so re-enabling the object restarts the timer from zero; with
        // auto-start off, nothing starts it until ResetTimer is called.
        if(m_bAutoStart)
            m_vTimer.ResetTimer();
    }
    #endregion



    #region [■ Timer Control Functions ■]
    public virtual bool HasDestroyMethod()
    {
        // A missing timer or delegate list counts as having no destroy method instead of throwing.
        if(m_vTimer == null || m_vTimer.a_vDelegates == null)
            return false;

        for(int i = 0; i < m_vTimer.a_vDelegates.Length; ++i)
            if(IsDestroyMethod(m_vTimer.a_vDelegates[i], gameObject))
                return true;
        return false;
    }
    #endregion


    #region [■ Get / Set Functions ■]
    public virtual void ResetTimer()
    {
        m_vTimer.ResetTimer();
    }
    #endregion


    #region [■ Properties ■]
    public bool a_bAutoStart
    {
        get { return m_bAutoStart; }
        set { m_bAutoStart = value; }
    }
    public TM_Timer a_vTimer
    {
        get { return m_vTimer; }
    }
    #endregion
}
