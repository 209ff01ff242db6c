/*
 * Base class for the guild window views. It holds ten guild sub-controllers, the current inner
 * frame and a serialized inner-frame kind, and exposes them through read-only getters, except the
 * kind, which also has a setter. ResetView stores the controllers handed in and hides their game
 * objects. Derived views override ResetView, call this version first, then pick one inner frame to
 * show. The kind is state shared with the derived classes: they read it to choose a frame and
 * write it back after each frame change, and callers can preset it through a_eInnerFrame before a
 * reset.
 */
using UnityEngine;

public class TM_GuildBaseView : TM_Component
{
    
    /// <summary>
    /// The frame currently shown. The base never assigns it; derived views clear it at the start of
    /// ResetView and set it when a frame change finds a match.
    /// </summary>
    protected TM_GuildViewInnerFrameBase m_vCurrInnerFrame;
    
    /// <summary>
    /// This and the nine controller fields below are replaced on every ResetView call. Their
    /// getters have no setters, so ResetView is the only way to change them.
    /// </summary>
    protected TM_GuildSignupRequestMgrCtrl m_vGuildSignupRequestCTRL;
    
    protected TM_GuildSettingMgrCtrl m_vGuildSettingCTRL;
    
    protected TM_GuildSkillMgrCtrl m_vGuildSkillCTRL;
    
    protected TM_GuildInviteMgrCtrl m_vGuildInviteCTRL;
    
    protected TM_GuildMemberMgrCtrl m_vGuildMemberCTRL;
    
    protected TM_GuildTerritoryStateMgrCtrl m_vGuildTerritoryStateCTRL;
    
    protected TM_GuildInformationMgrCtrl m_vGuildInformationCTRL;
    
    protected TM_GuildTerritoryRewardMgrCtrl m_vGuildTerritoryRewardCTRL;
    
    protected TM_GuildTerritoryInviteMgrCtrl m_vGuildTerritoryInviteCTRL;
    
    protected TM_GuildTerritoryTargetSettingCtrl m_vGuildTerrirotyTargetSetCTRL;
    
    /// <summary>
    /// Serialized so each view object can carry a default. The derived views read it as an array
    /// index: JoinNo uses the enum value directly, and JoinOk subtracts 100 first.
    /// </summary>
    [SerializeField]
    protected TM_GuildInnerFrameKind m_eInnerFrameKind = TM_GuildInnerFrameKind.InnerFrameNone;
    /// <summary>
    /// Must run before a derived view picks a frame, because it replaces every controller
    /// reference. Each argument is stored as given, including null ones.
    /// </summary>
    public virtual void ResetView(TM_GuildSignupRequestMgrCtrl vGuildSignupRequestCTRL, TM_GuildSettingMgrCtrl vGuildSettingCTRL, TM_GuildSkillMgrCtrl vGuildSkillCTRL, TM_GuildInviteMgrCtrl vGuildInviteCTRL, TM_GuildMemberMgrCtrl vGuildMemberCTRL, TM_GuildTerritoryStateMgrCtrl vGuildTerritoryStateCTRL, TM_GuildInformationMgrCtrl vGuildInformationCTRL, TM_GuildTerritoryRewardMgrCtrl vGuildTerritoryRewardCTRL, TM_GuildTerritoryInviteMgrCtrl vGuildTerritoryInviteMgrCTRL, TM_GuildTerritoryTargetSettingCtrl vGuildTerritoryTargetSettingCTRL)
    {
        this.m_vGuildSignupRequestCTRL = vGuildSignupRequestCTRL;
        this.m_vGuildSettingCTRL = vGuildSettingCTRL;
        this.m_vGuildSkillCTRL = vGuildSkillCTRL;
        this.m_vGuildInviteCTRL = vGuildInviteCTRL;
        this.m_vGuildMemberCTRL = vGuildMemberCTRL;
        this.m_vGuildTerritoryStateCTRL = vGuildTerritoryStateCTRL;
        this.m_vGuildInformationCTRL = vGuildInformationCTRL;
        this.m_vGuildTerritoryRewardCTRL = vGuildTerritoryRewardCTRL;
        this.m_vGuildTerritoryInviteCTRL = vGuildTerritoryInviteMgrCTRL;
        this.m_vGuildTerrirotyTargetSetCTRL = vGuildTerritoryTargetSettingCTRL;
        // Hiding is all-or-nothing. If any one of the ten tests false, none of them is
        // deactivated, though all ten are still stored above.
        if (m_vGuildSignupRequestCTRL && m_vGuildSettingCTRL && m_vGuildSkillCTRL && m_vGuildInviteCTRL && m_vGuildMemberCTRL && m_vGuildTerritoryStateCTRL && m_vGuildInformationCTRL && m_vGuildTerritoryRewardCTRL && m_vGuildTerritoryInviteCTRL && m_vGuildTerrirotyTargetSetCTRL)
        {
            m_vGuildSignupRequestCTRL.gameObject.SetActive(false);
            m_vGuildSettingCTRL.gameObject.SetActive(false);
            m_vGuildSkillCTRL.gameObject.SetActive(false);
            m_vGuildInviteCTRL.gameObject.SetActive(false);
            m_vGuildMemberCTRL.gameObject.SetActive(false);
            m_vGuildTerritoryStateCTRL.gameObject.SetActive(false);
            m_vGuildInformationCTRL.gameObject.SetActive(false);
            m_vGuildTerritoryRewardCTRL.gameObject.SetActive(false);
            m_vGuildTerritoryInviteCTRL.gameObject.SetActive(false);
            m_vGuildTerrirotyTargetSetCTRL.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Setting this before ResetView chooses which frame that reset opens, within the range each
    /// derived view maps to its frame array.
    /// </summary>
    public TM_GuildInnerFrameKind a_eInnerFrame
    {
        get
        {
            return m_eInnerFrameKind;
        }
        set
        {
            m_eInnerFrameKind = value;
        }
    }
    
    public TM_GuildSignupRequestMgrCtrl a_vGuildSignupRequestCTRL
    {
        get
        {
            return m_vGuildSignupRequestCTRL;
        }
    }
    
    public TM_GuildSettingMgrCtrl a_vGuildSettingCTRL
    {
        get
        {
            return m_vGuildSettingCTRL;
        }
    }
    
    public TM_GuildSkillMgrCtrl a_vGuildSkillCTRL
    {
        get
        {
            return m_vGuildSkillCTRL;
        }
    }
    
    public TM_GuildInviteMgrCtrl a_vGuildInviteCTRL
    {
        get
        {
            return m_vGuildInviteCTRL;
        }
    }
    
    public TM_GuildMemberMgrCtrl a_vGuildMemberCTRL
    {
        get
        {
            return m_vGuildMemberCTRL;
        }
    }
    
    public TM_GuildTerritoryStateMgrCtrl a_vGuildTerritoryStateCTRL
    {
        get
        {
            return m_vGuildTerritoryStateCTRL;
        }
    }
    
    public TM_GuildInformationMgrCtrl a_vGuildInformationCTRL
    {
        get
        {
            return m_vGuildInformationCTRL;
        }
    }
    
    public TM_GuildTerritoryRewardMgrCtrl a_vGuildTerritoryRewardCTRL
    {
        get
        {
            return m_vGuildTerritoryRewardCTRL;
        }
    }
    
    public TM_GuildTerritoryInviteMgrCtrl a_vGuildTerritoryInviteCTRL
    {
        get
        {
            return m_vGuildTerritoryInviteCTRL;
        }
    }
    
    public TM_GuildTerritoryTargetSettingCtrl a_vGuildTerrirotyTargetSetCTRL
    {
        get
        {
            return m_vGuildTerrirotyTargetSetCTRL;
        }
    }
    
    /// <summary>
    /// Stays null until a derived view's frame change finds its frame in the array.
    /// </summary>
    public TM_GuildViewInnerFrameBase a_vCurrInnerFrame
    {
        get
        {
            return m_vCurrInnerFrame;
        }
    }
    
    /// <summary>
    /// The body is empty, so a member array passed here leaves the view unchanged.
    /// </summary>
    void OnJustMemeberListUpdateReponse(TM_GuildMember[] vMEMBERs)
    {
    }
}
