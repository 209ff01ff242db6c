/*
 * Guild view that keeps an array of inner frames addressed by the numeric value of the inner-frame
 * kind and shows one at a time. ResetView hides them all, clears the current frame and reopens the
 * frame the kind selects. OnInnerFrameChange swaps frames and records the new frame's index as the
 * kind.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_GuildBaseViewJoinNo : TM_GuildBaseView
{
    
    [SerializeField]
    protected TM_GuildViewInnerFrameBase[] m_vInnerFrames = null;
    public override void ResetView(TM_GuildSignupRequestMgrCtrl vGuildSignupRequestCTRL, TM_GuildSettingMgrCtrl vGuildSettingCTRL, TM_GuildSkillMgrCtrl vGuildSkillCTRL, TM_GuildInviteMgrCtrl vGuildInviteCTRL, TM_GuildMemberMgrCtrl vGuildMemberCTRL, TM_GuildTerritoryStateMgrCtrl vGuildTerritoryStateCTRL, TM_GuildInformationMgrCtrl vGuildInformationCTRL, TM_GuildTerritoryRewardMgrCtrl vGuildTerritoryRewardCTRL, TM_GuildTerritoryInviteMgrCtrl vGuildTerritiorInviteCTRL, TM_GuildTerritoryTargetSettingCtrl vGuildTerritoryTargetSettingCTRL)
    {
        base.ResetView(vGuildSignupRequestCTRL, vGuildSettingCTRL, vGuildSkillCTRL, vGuildInviteCTRL, vGuildMemberCTRL, vGuildTerritoryStateCTRL, vGuildInformationCTRL, vGuildTerritoryRewardCTRL, vGuildTerritiorInviteCTRL, vGuildTerritoryTargetSettingCTRL);
        for (int i = 0; i < this.m_vInnerFrames.Length; i++)
        {
            this.m_vInnerFrames[i].gameObject.SetActive(false);
        }
        this.m_vCurrInnerFrame = null;
        // Any positive kind is collapsed to Search before it is used as the array index below.
        if ((int)this.m_eInnerFrameKind > 0)
        {
            this.m_eInnerFrameKind = TM_GuildInnerFrameKind.Search;
        }
        // The current frame was just cleared, so the same-frame check in OnInnerFrameChange cannot
        // skip this call. The chosen frame is re-shown even if it was current before the reset.
        this.OnInnerFrameChange(this.m_vInnerFrames[(int)this.m_eInnerFrameKind]);
    }
    
    void ResetInnerFrame()
    {
        if (null == this.m_vCurrInnerFrame)
        {
            return;
        }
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
            // The enum value equals the array position, so frame i stores kind i. If the frame is
            // not in the array, the kind and current frame stay as they were, and ResetInnerFrame
            // re-shows the old frame, if there is one.
            if (this.m_vInnerFrames[i] == vInnerFrame)
            {
                this.m_eInnerFrameKind = (TM_GuildInnerFrameKind)i;
                this.m_vCurrInnerFrame = vInnerFrame;
            }
        }
        this.ResetInnerFrame();
    }
}
