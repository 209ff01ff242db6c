/*
 * A tab button that switches between its active and inactive look and forwards the skill screen's
 * setup, refresh and server-result calls to the TM_SkillComponentBase it holds.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/SkillTab Ctrl")]
public class TM_SkillTabCtrl : TM_SimpleComp
{
    protected EventDelegate m_vMsgDelegate;

    [SerializeField]
    protected TM_CanLearningMarkCtrl m_vCanLearning;
    [SerializeField]
    protected GameObject m_vInActive;
    [SerializeField]
    protected GameObject m_vActive;
    [SerializeField]
    protected TM_SkillComponentBase m_vTabComponent;
    /// <summary>
    /// Index into the delegate array given to a_vMsgDelegate; that array must be long enough for
    /// it.
    /// </summary>
    [SerializeField]
    protected TM_SkillMsgType m_eMsgType = TM_SkillMsgType.Count;

    /// <summary>
    /// Resets the component, then runs the tab's message delegate if one was assigned.
    /// </summary>
    public void ResetComponent()
    {
        if (m_vTabComponent == null)
            return;

        m_vTabComponent.ResetComponent();

        if (m_vMsgDelegate != null)
            m_vMsgDelegate.Execute();
    }

    /// <summary>
    /// Write-only: true shows the active look and enables the component, false the reverse; missing
    /// parts are skipped.
    /// </summary>
    public bool a_TabActive
    {
        set
        {
            if (m_vInActive)
                m_vInActive.SetActive(!value);

            if (m_vActive)
                m_vActive.SetActive(value);

            if (m_vTabComponent)
                m_vTabComponent.Enable(value);
        }
    }

    public void InitSkillData(TM_TopMenuCtrl vTopmenu)
    {
        if (m_vTabComponent)
            m_vTabComponent.InitSkillData(vTopmenu);
    }

    /// <summary>
    /// This and OnAPI_SKILL_UPDATE_FAILED pass the call on only while the component's GameObject is
    /// active, without a null check; the other forwards check only for null.
    /// </summary>
    public void UpdateTotalLearning()
    {
        if (m_vTabComponent.a_IsEnable)
            m_vTabComponent.UpdateTotalLearning(m_vCanLearning);
    }

    public void OnAPI_SKILL_UPDATE_FAILED()
    {
        if(m_vTabComponent.a_IsEnable)
            m_vTabComponent.OnAPI_SKILL_UPDATE_FAILED();
    }

    public void OnAPI_SKILL_EQUIP_COMPLETE()
    {
        if (m_vTabComponent)
            m_vTabComponent.OnAPI_SKILL_EQUIP_COMPLETE();
    }

    public void OnAPI_SKILL_LEARN_COMPLETE()
    {
        if (m_vTabComponent)
            m_vTabComponent.OnAPI_SKILL_LEARN_COMPLETE();
    }

    /// <summary>
    /// Forwards to the component method spelled OnAPI_SKILL_STATUP_COMPOLETE.
    /// </summary>
    public void OnAPI_SKILL_STATUP_COMPLETE()
    {
        if (m_vTabComponent)
            m_vTabComponent.OnAPI_SKILL_STATUP_COMPOLETE();
    }

    public EventDelegate[] a_vMsgDelegate
    {
        set { m_vMsgDelegate = value[(int)m_eMsgType]; }
    }
}
