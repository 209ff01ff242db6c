/*
 * Tabbed guild view where each inner frame is paired by index with a UIToggle tab, and the
 * inner-frame kind is stored as array index plus 100. ResetView hides every frame, clears the
 * current one and opens the frame the kind gives, falling back to Management. OnInnerFrameChange
 * ends the outgoing frame, switches the tab states, shows the new frame and refreshes the guild
 * experience gauge and label.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_GuildBaseViewJoinOk : TM_GuildBaseView
{
    
    [SerializeField]
    protected TM_JoinokInnerFrame m_eCurrShowInnerFrame;
    
    [SerializeField]
    protected UIToggle[] m_vTab = null;
    
    [SerializeField]
    protected TM_GuildViewInnerFrameBase[] m_vInnerFrames = null;
    
    [SerializeField]
    protected UILabel m_vGuildExpLabel = null;
    
    [SerializeField]
    protected UISprite m_vGuildExpGauge = null;
    public override void ResetView(TM_GuildSignupRequestMgrCtrl vGuildSignupRequestCTRL, TM_GuildSettingMgrCtrl vGuildSettingCTRL, TM_GuildSkillMgrCtrl vGuildSkillCTRL, TM_GuildInviteMgrCtrl vGuildInviteCTRL, TM_GuildMemberMgrCtrl vGuildMemberCTRL, TM_GuildTerritoryStateMgrCtrl vGuildTerritoryStateCTRL, TM_GuildInformationMgrCtrl vGuildInformationCTRL, TM_GuildTerritoryRewardMgrCtrl vGuildTerritoryRewardCTRL, TM_GuildTerritoryInviteMgrCtrl vGuildTerritiorInviteCTRL, TM_GuildTerritoryTargetSettingCtrl vGuildTerritoryTargetSettingCTRL)
    {
        base.ResetView(vGuildSignupRequestCTRL, vGuildSettingCTRL, vGuildSkillCTRL, vGuildInviteCTRL, vGuildMemberCTRL, vGuildTerritoryStateCTRL, vGuildInformationCTRL, vGuildTerritoryRewardCTRL, vGuildTerritiorInviteCTRL, vGuildTerritoryTargetSettingCTRL);
        for (int i = 0; i < this.m_vInnerFrames.Length; i++)
        {
            this.m_vInnerFrames[i].gameObject.SetActive(false);
        }
        this.m_vCurrInnerFrame = null;
        // Kinds at or below zero fall back to Management. For example, a kind value of 102 opens
        // m_vInnerFrames[2].
        if ((int)this.m_eInnerFrameKind <= 0)
        {
            this.m_eInnerFrameKind = TM_GuildInnerFrameKind.Management;
        }
        this.OnInnerFrameChange(this.m_vInnerFrames[(int)this.m_eInnerFrameKind - 100]);
    }
    
    void ResetGuildExp()
    {
        int iHonor = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor;
        int grade = TM_GuildChartDataMgr.GetGrade(iHonor);
        // Below grade 10 the divisor is that grade's honor from the chart; otherwise the grade
        // number itself is used. For example, honor 500 at grade 3 with a chart honor of 1000
        // gives a fill of 0.5 and a label value of 50. This is float division, so a zero divisor
        // does not throw.
        int gradeHonor = (grade < 10) ? TM_GuildChartDataMgr.m_vGuildGradeDATA[grade].a_iHonor : grade;
        this.m_vGuildExpGauge.fillAmount = (float)iHonor / (float)gradeHonor;
        // The percent is read back from the gauge's stored fill rather than recomputed, so the
        // label shows the value the gauge holds.
        float percent = this.m_vGuildExpGauge.fillAmount * 100f;
        this.ResetFormatKEY(this.m_vGuildExpLabel, "text_key_ui_format_guild_merit_value", new object[]
        {
            percent
        });
    }
    
    void ResetInnerFrame()
    {
        // Requires m_vCurrInnerFrame to be set. OnInnerFrameChange calls this after its loop has
        // assigned it.
        this.m_vCurrInnerFrame.gameObject.SetActive(true);
        this.m_vCurrInnerFrame.ResetInnerFrame(this);
    }
    
    public void OnInnerFrameChange(TM_GuildViewInnerFrameBase vInnerFrame)
    {
        if (null == vInnerFrame)
        {
            return;
        }
        if (this.m_vCurrInnerFrame == vInnerFrame)
        {
            return;
        }
        for (int i = 0; i < this.m_vInnerFrames.Length; i++)
        {
            this.m_vInnerFrames[i].gameObject.SetActive(false);
            this.m_vTab[i].Set(false, true);
            if (this.m_vInnerFrames[i] == vInnerFrame)
            {
                this.m_vTab[i].Set(true, true);
                // The outgoing frame gets EndInnerFrame before it is replaced. Right after
                // ResetView the current frame is null, so nothing is ended.
                if (this.m_vCurrInnerFrame)
                {
                    this.m_vCurrInnerFrame.EndInnerFrame();
                }
                this.m_vCurrInnerFrame = vInnerFrame;
                this.m_eInnerFrameKind = (TM_GuildInnerFrameKind)(i + 100);
            }
        }
        this.ResetInnerFrame();
        this.ResetGuildExp();
    }
    
    /// <summary>
    /// Write-only: it stores the value in the serialized field, and nothing in this class reads it
    /// back.
    /// </summary>
    public TM_JoinokInnerFrame a_eJoinOkInnerFrame
    {
        set
        {
            this.m_eCurrShowInnerFrame = value;
        }
    }
}
