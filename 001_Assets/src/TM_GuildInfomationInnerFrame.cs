/*
 * Shows one guild's information panel, with a member view and a notice-board view that share one
 * frame and are swapped by OnSwitch. ResetInnerFrame is the entry point: it clears old notices,
 * returns to the member view, fills the name, recruit, grade, description and honor labels, draws
 * the two-layer symbol, then builds the member grid. The member grid is built from the cached
 * account member list, or from a server load when that list is empty. The notice view reloads
 * notices from the server each time it opens, and new notices are saved and then appended as local
 * items. Most server callbacks are bound by method name through CreateEventDelegate, so those
 * methods must keep their names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_GuildInfomationInnerFrame : TM_GuildViewInnerFrameBase
{
    /// <summary>
    /// Each value is also the index of its panel in m_vViews and of its title key in
    /// m_strSwitchKEYs.
    /// </summary>
    protected enum TM_InfoViewType
    {
        memberview = 0,
        noticeview = 1,
    }

    /// <summary>
    /// Values index m_vInfomationLabels; count is 8, so that array needs at least eight elements in
    /// this order.
    /// </summary>
    protected enum TM_InfoInnerLabel
    {
        guild_name = 0,

        recruit_level,
        recruit_type,

        guild_grade,
        recruit_region,
        guild_members,

        guild_description,

        guild_honor,

        count,
    }

    [SerializeField]
    protected TM_InfoViewType m_eViewType;

    [SerializeField]
    protected GameObject[] m_vViews;

    [SerializeField]
    protected UIPanel m_vGuildMemberListPanel = null;
    [SerializeField]
    protected UIScrollView m_vGuildMemberListScrollView = null;
    [SerializeField]
    protected UIGrid m_vGuildMemberListGrid = null;

    /// <summary>
    /// Element 0 shows the mark sprite and its color; element 1 shows the frame sprite and its
    /// color.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vSymbol;

    [SerializeField]
    protected UILabel[] m_vInfomationLabels;

    [SerializeField]
    protected UILocalize m_vSwitchTitle;

    [SerializeField]
    protected UIPanel m_vNoticePanel = null;
    [SerializeField]
    protected UIScrollView m_vNoticeScrollView = null;
    [SerializeField]
    protected UITable m_vNoticeTable = null;
    [SerializeField]
    protected UIInput m_vNoticeInput = null;
    [SerializeField]
    protected GameObject m_vOpenInput = null;
    [SerializeField]
    protected GameObject m_vInputSet = null;

    private const string m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_member_item";

    /// <summary>
    /// Indexed by the current view type, so the member view (0) shows the notice-board key, and the
    /// notice view (1) shows the show-member key.
    /// </summary>
    private string[] m_strSwitchKEYs =
    {
        "text_key_ui_guild_notice_board",

        "text_key_ui_guild_show_member"
    };

    public TM_GuildInfomationInnerFrame()
    {

    }

    public override void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        base.ResetInnerFrame(vParentView);

        // The label and symbol steps below read a_vGUILD directly, so nothing is drawn until the
        // base reset has supplied a parent and a guild.
        if (null == m_vParentView || null == a_vGUILD) return;

        DoNoticeRemoveALL();
        DoNoticeReposition();

        m_eViewType = TM_InfoViewType.memberview;
        // The view is always forced back to members here, so reopening the frame never starts on
        // the notice board.
        ResetLocalizeKEY(m_vSwitchTitle, m_strSwitchKEYs[(int)m_eViewType]);
        ResetView();


        ResetLabels();

        ResetSymbol();

        if ((null != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers) && (0 < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Count))
        {
            OnMemberResponse(TM_Util.ListToArray<TM_GuildMember>(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers));

        }
        else
        {

            // The string must match OnMemberResponse's name, because the delegate finds the
            // callback by name.
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, CreateEventDelegate(this, "OnMemberResponse"), null));
        }

    }

    /// <summary>
    /// Rebuilds the grid from scratch on every response; a null array leaves the grid empty, and
    /// the member-count label is still refreshed.
    /// </summary>
    private void OnMemberResponse(TM_GuildMember[] vGuildMemberDATA)
    {
        ClearGuildMemberList();

        if (null != vGuildMemberDATA)
        {
            EntryGuildMemberList(vGuildMemberDATA);
        }

        StartCoroutine(ResetGuildMembers());
    }

    private void ResetSymbol()
    {
        // The int symbol ID is split into four bytes, and each part type's numeric value picks
        // which byte holds that part's table index.
        byte[] bySymbolID = System.BitConverter.GetBytes(a_vGUILD.a_iSymbolID);

        TM_GuildSymbolPartType vSymbolPartType = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData vSymbolMarkDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[vSymbolPartType][(int)bySymbolID[(int)vSymbolPartType]] as TM_GuildSymbolMarkData;
        m_vSymbol[0].spriteName = vSymbolMarkDATA.a_strMarkSpriteName;

        vSymbolPartType = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vSymbolMarkColorDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[vSymbolPartType][(int)bySymbolID[(int)vSymbolPartType]] as TM_GuildSymbolColorData;
        m_vSymbol[0].color = vSymbolMarkColorDATA.a_vColor;

        vSymbolPartType = TM_GuildSymbolPartType.Frame;
        // Only the frame index is checked against its table: for example, frame byte 7 with a
        // five-entry frame table falls back to entry 0.
        if (bySymbolID[(int)vSymbolPartType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[vSymbolPartType].Count) bySymbolID[(int)vSymbolPartType] = 0;
        TM_GuildSymbolFrameData vSymbolFrameDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[vSymbolPartType][(int)bySymbolID[(int)vSymbolPartType]] as TM_GuildSymbolFrameData;
        m_vSymbol[1].spriteName = vSymbolFrameDATA.a_strFrameSpriteName;

        vSymbolPartType = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vSymbolFrameColorDATA = TM_GuildChartDataMgr.m_dicSymbolDATA[vSymbolPartType][(int)bySymbolID[(int)vSymbolPartType]] as TM_GuildSymbolColorData;
        m_vSymbol[1].color = vSymbolFrameColorDATA.a_vColor;
    }

    private void ResetLabels()
    {
        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_name], "text_key_ui_format_val", a_vGUILD.a_strGuildName);

        TM_GuildRecruitLevelData vLV = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, a_vGUILD.a_btGuildRecruitLevel);
        TM_GuildRecruitTypeData vRT = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitTypeData>(TM_GuildRecruitCondition.Recruit_Type, (int)a_vGUILD.a_eGuildRecruitType);
        TM_GuildRecruitRegionData vRR = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitRegionData>(TM_GuildRecruitCondition.Recruit_Region, a_vGUILD.a_iGuildRecruitRegion);

        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_level], "text_key_ui_recruit_level", vLV.a_iLevel);
        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_type], vRT.a_strTypeNameKEY, string.Empty);

        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_grade], "text_key_ui_guild_grade", TM_GuildChartDataMgr.GetGrade(a_vGUILD.a_iHonor));

        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_region], vRR.a_strRegionNameKEY, string.Empty);

        // This count can run before the member grid is rebuilt, and OnMemberResponse starts the
        // same count again once the grid is filled.
        StartCoroutine(ResetGuildMembers());

        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_description], "text_key_ui_format_val", a_vGUILD.a_strDescription);

        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_honor], "text_key_ui_format_wealth", a_vGUILD.a_iHonor);
    }

    private IEnumerator ResetGuildMembers()
    {
        // The count is deferred to the end of the frame, so grid children added or destroyed
        // earlier in this frame are not counted mid-change.
        yield return new WaitForEndOfFrame();

        // Shown as current over maximum, where current is the number of member items in the grid
        // rather than a server total.
        ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_members], "text_key_ui_format_val_per_val", m_vGuildMemberListGrid.GetChildList().Count, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.MaxinumMember]);

    }

    public void OnGuildManagement()
    {
        if (null == m_vParentView.a_vGuildSettingCTRL || null == a_vGuildPersonalInfo) return;

        TM_GuildPositionData vPositionDATA = TM_GuildChartDataMgr.m_dicGuildPositionDATA[a_vGuildPersonalInfo.a_ePosition];

        // True when the grid holds at most one item, for example only the viewer's own entry; with
        // three items it is false.
        bool bMemberAll = (1 < m_vGuildMemberListGrid.GetChildList().Count) ? (false) : (true);

        // The settings controller gets that flag plus the authority tied to the viewer's guild
        // position.
        m_vParentView.a_vGuildSettingCTRL.ResetCTRL(bMemberAll, vPositionDATA.a_eAuthority);
    }

    public void OnGuildSkillManagement()
    {
        if (null == m_vParentView.a_vGuildSkillCTRL) return;

        m_vParentView.a_vGuildSkillCTRL.ResetCTRL();
    }

    public void OnGuildInviteManagement()
    {
        if (null == m_vParentView.a_vGuildInviteCTRL) return;

        // The controller is activated before ResetCTRL so its reset runs on an active object.
        m_vParentView.a_vGuildInviteCTRL.gameObject.SetActive(true);

        m_vParentView.a_vGuildInviteCTRL.ResetCTRL();
    }

    private void ClearGuildMemberList()
    {
        List<Transform> vItems = m_vGuildMemberListGrid.GetChildList();

        foreach (Transform vItem in vItems)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vItem.gameObject);
        }
    }

    private void EntryGuildMemberList(TM_GuildMember[] vGuildMember)
    {
        // Items are named by their array index, so grid order follows the order of the server's
        // members.
        for (int i = 0; i < vGuildMember.Length; i++)
        {
            GameObject objItem = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vGuildMemberListGrid.transform, i.ToString());
            if (null == objItem) continue;

            TM_GuildMemberItemCtrl itemCTRL = objItem.GetComponent<TM_GuildMemberItemCtrl>();
            if (null == itemCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(objItem);
            }
            else
            {
                EventDelegate vEvent = null;

                // Only other members' items get a click handler. The viewer's own item has none
                // and instead copies its listed position into the cached personal info, which
                // OnGuildManagement and OnNoticePadOpen read later.
                if (vGuildMember[i].a_lMemberID != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO)
                {
                    vEvent = CreateEventDelegate(this, "OnMemberItemReaction", vGuildMember[i]);

                }
                else
                {
                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition = vGuildMember[i].a_eMemberPosition;
                }

                itemCTRL.ResetITEM(vGuildMember[i], a_vGUILD, vEvent);
            }
        }


        // Moves the scroll view and clip offset back to the origin so a new list starts at the
        // top, then asks the grid to lay out again.
        m_vGuildMemberListScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vGuildMemberListPanel.clipOffset = new Vector2(0, 0);
        m_vGuildMemberListScrollView.ResetPosition();

        m_vGuildMemberListGrid.repositionNow = true;
    }

    private void OnMemberItemReaction(TM_GuildMember vMember)
    {
        // Ignored when there is no member controller, no member, or no personal info for the
        // viewer.
        if (null == m_vParentView.a_vGuildMemberCTRL || null == vMember || null == a_vGuildPersonalInfo) return;

        m_vParentView.a_vGuildMemberCTRL.gameObject.SetActive(true);
        m_vParentView.a_vGuildMemberCTRL.ResetCTRL(vMember, this);
    }

    public void OnSwitch()
    {
        switch (m_eViewType)
        {
            case TM_InfoViewType.memberview:
                m_eViewType = TM_InfoViewType.noticeview;
                break;

            case TM_InfoViewType.noticeview:
                m_eViewType = TM_InfoViewType.memberview;

                // Leaving the notice view destroys its items; entering it reloads them through
                // ResetView, so notices are never shown stale.
                DoNoticeRemoveALL();
                DoNoticeReposition();

                break;
        }

        ResetLocalizeKEY(m_vSwitchTitle, m_strSwitchKEYs[(int)m_eViewType]);
        ResetView();
    }

    private void ResetView()
    {
        for (int i = 0; i < m_vViews.Length; ++i)
        {
            // Exactly one panel is active, the one whose index equals the current view type.
            m_vViews[i].SetActive((int)m_eViewType == i);
        }

        switch (m_eViewType)
        {
            case TM_InfoViewType.noticeview:
                {
                    // Opening the notice view clears any unsent draft before the load request
                    // starts.
                    DoNoticeInputClear();

                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_GUILD_NOTICE(int.MaxValue, CreateEventDelegate(this, "OnNoticeResponse")));
                }
                break;
        }
    }


    void OnNoticeResponse(int iSeqNo, TM_GuildNotice[] vDATAs)
    {
        // An empty or null result adds nothing and skips the table reposition.
        if (null == vDATAs || 0 == vDATAs.Length) return;

        for (int i = 0; i < vDATAs.Length; ++i)
        {
            DoNoticeEntry(vDATAs[i]);
        }

        DoNoticeNotify();
    }

    void DoNoticeEntry(TM_GuildNotice vDATA)
    {
        // Unlike member items, notice items are not named, and the table decides their order.
        GameObject objNotice = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_notice_item", m_vNoticeTable.transform);
        if (objNotice == null) return;

        TM_GuildNoticeItemCtrl itemCTRL = objNotice.GetComponent<TM_GuildNoticeItemCtrl>();
        if (itemCTRL == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(objNotice);
            return;
        }

        // Each item receives a delegate back to DoNoticeNotify so it can request a table relayout
        // when it changes.
        itemCTRL.ResetNotice(vDATA, CreateEventDelegate(this, "DoNoticeNotify"));
    }

    void DoNoticeRemoveALL()
    {
        List<Transform> listNotice = m_vNoticeTable.GetChildList();

        foreach (Transform child in listNotice)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(child.gameObject);
        }
    }

    void DoNoticeReposition()
    {
        // Resets the scroll to the origin; the table itself is laid out again only when
        // DoNoticeNotify is called.
        m_vNoticeScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vNoticePanel.clipOffset = new Vector2(0, 0);

        m_vNoticeScrollView.ResetPosition();
    }

    void DoNoticeNotify()
    {
        m_vNoticeTable.repositionNow = true;
    }

    public void DoEntryNotice()
    {
        // A missing input field or an empty draft sends nothing.
        if (m_vNoticeInput == null || string.IsNullOrEmpty(m_vNoticeInput.value)) return;

        TM_GuildNotice vDATA = new TM_GuildNotice();
        // A sequence number of 0 is sent for a new entry, and the same object is bound to the
        // response handler below.
        vDATA.a_iSeqNo = 0;
        vDATA.a_iWriteSecond = System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks).Seconds;
        vDATA.a_lAccNo = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO;
        vDATA.a_strWriterName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
        vDATA.a_strBody = m_vNoticeInput.value;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SAVE_GUILD_NOTICE(vDATA, TM_GuildNoticeAction.Entry, CreateEventDelegate(this, "OnNoticeEntryResponse", vDATA)));
    }

    /// <summary>
    /// Adds the locally built notice rather than reloading the list, then clears the draft and
    /// swaps the input area back to its open button.
    /// </summary>
    void OnNoticeEntryResponse(TM_GuildNotice vNotice)
    {
        DoNoticeEntry(vNotice);
        DoNoticeNotify();

        DoNoticeInputClear();
        m_vOpenInput.SetActive(true);
        m_vInputSet.SetActive(false);
    }

    public void DoNoticeInputClear()
    {
        if (m_vNoticeInput)
        {
            m_vNoticeInput.value = null;
        }
    }

    public void OnNoticePadOpen(TM_GameObjCtrl vButton, TM_GameObjCtrl vPopup)
    {
        // Only owner and subowner positions change anything: they get the button enabled and the
        // popup disabled, and every other position returns with both left as they were.
        switch (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition)
        {
            case TM_GuildMemberPositionType.owner:
            case TM_GuildMemberPositionType.subowner:

                if ((bool)vButton)
                {
                    vButton.Enable();
                }

                if ((bool)vPopup)
                {
                    vPopup.Disable();
                }

                break;
            default:
                return;
        }
    }
}
