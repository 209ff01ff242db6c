/*
 * Drives an NGUI chat window. It turns the shared chat log in TM_ChattingMGR into row prefabs
 * under a UITable, sends typed text or showoff notices through the session that TM_ResMGR's
 * network control returns for a group type, and runs a three-wheel channel picker and a whisper
 * mode with its own room and invite lists. The current view type (which log entries are listed)
 * and input type (where typed text goes) live on the TM_ChattingMGR singleton, so Awake can
 * restore them when the window is created again. Awake records the empty-list positions of the
 * table, scroll view and panel. The full rebuilds (UpdateChattingList, ResetWhisperList) restore
 * those positions and then push the table up by each row's height, while Receive_Output_CHAT
 * appends one row for the newest log entry. Whisper mode is entered through OnWhisperMode, which
 * sets the WHISPER view itself, and is left through DisableWhisperMode, which every view or input
 * change calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Chat Ctrl")]
public class TM_ChatCtrl : TM_SimpleComp
{
    /// <summary>
    /// Table position captured in Awake. Only x and y are copied, so z is 0 when UpdateChattingList
    /// and ResetWhisperList write it back before stacking rows.
    /// </summary>
    private Vector3 m_vTableHeight = Vector3.zero;
    /// <summary>
    /// Sum of the padded heights of the rows added since the last rebuild.
    /// ChatItemMaxCountGridSetting compares it with the panel height to decide whether scrolling is
    /// allowed.
    /// </summary>
    private float m_fEnableScrollHeight = 0.0f;
    /// <summary>
    /// Panel clip offset from Awake, written back on each rebuild so a new list starts from the
    /// unscrolled view.
    /// </summary>
    private Vector2 m_vScrollHeight = Vector2.zero;
    /// <summary>
    /// Scroll view position from Awake. It is restored together with the clip offset because NGUI
    /// scrolling moves the panel transform and its clip offset in opposite directions.
    /// </summary>
    private Vector3 m_vScrollPos = Vector3.zero;
    [SerializeField]
    protected UIInput m_vChatInput = null;
    [SerializeField]
    protected UITable m_vTable = null;
    [SerializeField]
    protected UIScrollView m_vScroll = null;
    [SerializeField]
    protected UIPanel m_vPanel = null;
    /// <summary>
    /// Rows this component created under the table. DeleteChatItem destroys exactly these objects
    /// before each rebuild.
    /// </summary>
    private List<GameObject> m_lChatItem = new List<GameObject>();
    /// <summary>
    /// Number of rows added since the last DeleteChatItem. Each built or appended row increments
    /// it, and DeleteChatItem sets it back to 0.
    /// </summary>
    private int m_iDifferenceCount = 0;
    [SerializeField]
    protected UIPanel   m_vWhisperRoomPanel = null;
    [SerializeField]
    protected UIGrid m_vWhisperRoomGrid = null;
    /// <summary>
    /// Whisper room panel position and clip offset from Awake. OnWhisperMode restores them each
    /// time it refills the room grid, so the list reopens at its initial scroll.
    /// </summary>
    private Vector3 m_vWhisperScrollPos = Vector3.zero;
    private Vector2 m_vWhisperScrollOffset = Vector2.zero;

    [SerializeField]
    protected UIPanel m_vWhisperInvitePanel = null;
    [SerializeField]
    protected UIGrid m_vWhisperInviteGrid = null;
    /// <summary>
    /// Same pair for the invite panel, restored after OnFindTargetResult or OnFindFriendResult
    /// refills the invite grid.
    /// </summary>
    private Vector3 m_vWhisperInviteScrollPos = Vector3.zero;
    private Vector2 m_vWhisperInviteScrollOffset = Vector2.zero;

    [SerializeField]
    protected UISprite m_vSendServerMessage = null;
    [SerializeField]
    protected GameObject m_vSendServerButton = null;
    [SerializeField]
    protected UISprite m_vSendNormalMessage = null;
    [SerializeField]
    protected GameObject m_vSendNormalButton = null;
    [SerializeField]
    protected UISprite m_vSendWhisperMessage = null;
    [SerializeField]
    protected GameObject m_vSendWhisperButton = null;

    [SerializeField]
    protected GameObject m_vChangeChannelButton = null;
    [SerializeField]
    protected GameObject m_vChannelInputPopupScreen = null;
    [SerializeField]
    protected UISprite m_vChannelOkButton = null;
    /// <summary>
    /// Three centering wheels for the channel picker. Index 0 holds the hundreds digit, 1 the tens
    /// and 2 the units, which is how SelectChannelInputButton combines them.
    /// </summary>
    [SerializeField]
    protected UICenterOnChild[] m_vChannelSelectCenter = null;
    /// <summary>
    /// Wrap contents behind the wheels. DoInitChannelNumber re-sorts them and reads the first ten
    /// children of each before centering.
    /// </summary>
    [SerializeField]
    protected UIWrapContent[] m_vWrapContent = null;

    /// <summary>
    /// These arrays are indexed by (int)M4NetCommon.GROUP_TYPE. m_vFilterButton and
    /// m_vSelectBigButton are walked from 0 through COUNT inclusive, so each needs at least COUNT +
    /// 1 entries.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vFilterButton = null;
    /// <summary>
    /// Overlays over the GAME_ROOM and CHAT_GUILD filter buttons. They are shown when
    /// TM_UIBase.a_bCanUseNET is false (GAME_ROOM) or when the account has no guild (CHAT_GUILD).
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vFilterDisableButton = null;
    /// <summary>
    /// Highlight for the selected view, set by BigButtonSetting, and overlays on big buttons whose
    /// group is unavailable. Awake reads the GAME_ROOM overlay to decide whether a saved area view
    /// can be restored.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vSelectBigButton = null;
    [SerializeField]
    protected GameObject[] m_vDisableBigButton = null;
    /// <summary>
    /// Buttons whose UITweener components MoveFilterButton plays forward or in reverse as the
    /// filter list opens and closes.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vInputTabButton = null;
    [SerializeField]
    protected UISprite m_vCurrentFilterButton = null;
    [SerializeField]
    protected UILabel m_vCurrentFilterLabel = null;
    /// <summary>
    /// Channel number labels. Entries 0 and 1 always receive the same text, so both must exist.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vChannelChatlabels = null;
    /// <summary>
    /// Local (GAME_ROOM) number labels. They are filled in pairs like the channel labels, with the
    /// group ID taken modulo 100000.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vLocalChatLabels = null;

    [SerializeField]
    protected UILabel m_vServerMessageCostLabel = null;
    /// <summary>
    /// Odin cost of one server-wide message. It is shown through m_vServerMessageCostLabel and
    /// checked against the account's odin balance before sending.
    /// </summary>
    [SerializeField]
    protected int m_iServerMessageCost = 0;
    [SerializeField]
    protected GameObject m_vPopupWhisperRoom = null;
    [SerializeField]
    protected GameObject m_vPopupWhisperInvite = null;
    [SerializeField]
    protected GameObject m_vWhisperTargetSet = null;
    [SerializeField]
    protected UILabel m_vWhisperTargetLabel = null;
    [SerializeField]
    protected GameObject m_vWhisperTargetClose = null;
    [SerializeField]
    protected GameObject m_vWhisperPrevList = null;
    [SerializeField]
    protected UIInput m_vWhisperInviteTargetInput = null;

    /// <summary>
    /// Restores the window from the state kept on TM_ChattingMGR. It snapshots the layout, hides
    /// whisper widgets, labels the channel, covers unavailable groups, reapplies the saved view and
    /// input types, and reopens whisper mode if that was the saved view.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_vChangeChannelButton.SetActive(false);

        // The layout is snapshotted before any rows exist, because the rebuild methods treat these
        // values as the empty-list positions.
        m_vTableHeight = new Vector2(m_vTable.transform.localPosition.x, m_vTable.transform.localPosition.y);
        ResetFormatKEY(m_vServerMessageCostLabel, "text_key_ui_format_magnification_val", m_iServerMessageCost);

        m_vScrollPos = m_vScroll.transform.localPosition;
        m_vScrollHeight = m_vPanel.clipOffset;

        if( m_vWhisperRoomPanel )
        {
            m_vWhisperScrollPos = m_vWhisperRoomPanel.transform.localPosition;
            m_vWhisperScrollOffset = m_vWhisperRoomPanel.clipOffset;
        }

        if( m_vWhisperInvitePanel)
        {
            m_vWhisperInviteScrollPos = m_vWhisperInvitePanel.transform.localPosition;
            m_vWhisperInviteScrollOffset = m_vWhisperInvitePanel.clipOffset;
        }

        // Hides the whisper widgets before the view is chosen. It also sets m_bWhisperMode to
        // false, which lets the OnWhisperMode call at the end of Awake run.
        DisableWhisperMode();

        // The channel label shows the channel session's group ID. When there is no channel session
        // yet, the label is left unchanged.
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (null != m_vSession)
        {
            ResetChannelLabel(m_vSession.a_iGroupID);
        }

        SendButtonSetting();

        // Area chat cannot be used without network use. Its stored entries are removed from the
        // shared log and its buttons are covered. The loop runs from the end so that a removal
        // does not shift entries still to be visited.
        if (false == TM_UIBase.a_bCanUseNET)
        {
            for (int iIdx = TM_ChattingMGR.a_inst.a_vChatLog.Count - 1; 0 <= iIdx; --iIdx)
            {
                if (TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eType == M4NetCommon.GROUP_TYPE.GAME_ROOM)
                {
                    TM_ChattingMGR.a_inst.a_vChatLog.Remove(TM_ChattingMGR.a_inst.a_vChatLog[iIdx]);
                }
            }

            m_vDisableBigButton[(int)M4NetCommon.GROUP_TYPE.GAME_ROOM].SetActive(true);
            m_vFilterDisableButton[(int)M4NetCommon.GROUP_TYPE.GAME_ROOM].gameObject.SetActive(true);
        }

        // With no guild, the guild overlays are shown from the start. FilterButtonVisible applies
        // this again each time the filter list opens or closes.
        if (null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild)
        {
            m_vDisableBigButton[(int)M4NetCommon.GROUP_TYPE.CHAT_GUILD].SetActive(true);
            m_vFilterDisableButton[(int)M4NetCommon.GROUP_TYPE.CHAT_GUILD].gameObject.SetActive(true);
        }

        // Reapplies the saved types. No case matches WHISPER, so for that view neither type change
        // runs and the whisper branch at the end of Awake takes over.
        switch(TM_ChattingMGR.a_inst.a_eCurrentChatViewType) 
        {
            case M4NetCommon.GROUP_TYPE.GAME_ROOM:
            {
                // When both area overlays are active, the saved area view falls back to the all
                // view (COUNT) with channel input.
                if (m_vDisableBigButton[(int)M4NetCommon.GROUP_TYPE.GAME_ROOM].activeSelf &&
                   m_vFilterDisableButton[(int)M4NetCommon.GROUP_TYPE.GAME_ROOM].gameObject.activeSelf)
                {
                    ViewTypeChanged(M4NetCommon.GROUP_TYPE.COUNT);  //모두보기
                    InputTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
                }
                else
                {
                    ViewTypeChanged(TM_ChattingMGR.a_inst.a_eCurrentChatViewType);
                    InputTypeChanged(TM_ChattingMGR.a_inst.a_eCurrentChatInputType);
                }
            }break;

            case M4NetCommon.GROUP_TYPE.CHAT_CHANNEL:
            case M4NetCommon.GROUP_TYPE.CHAT_GUILD:
            case M4NetCommon.GROUP_TYPE.COUNT:  
            {
                ViewTypeChanged(TM_ChattingMGR.a_inst.a_eCurrentChatViewType);
                InputTypeChanged(TM_ChattingMGR.a_inst.a_eCurrentChatInputType);
            }break;
        }

        // Runs once more after the switch so the highlights match the final view. This also
        // rebuilds the list again.
        BigButtonSetting();

        ResetLocalChatBtnLabel();

        // A saved WHISPER view reopens the room list. OnWhisperMode assigns the view type
        // directly, which avoids the DisableWhisperMode call inside ViewTypeChanged.
        if (TM_ChattingMGR.a_inst.a_eCurrentChatViewType == M4NetCommon.GROUP_TYPE.WHISPER)
        {
            OnWhisperMode();
        }
    }

    /// <summary>
    /// Writes the current channel number into both channel labels. Does nothing when no channel
    /// session is available.
    /// </summary>
    private void ResetChannelChatBtnLabel()
    {
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (null == m_vSession)
        {
            return;
        }

        ResetFormatKEY(m_vChannelChatlabels[1], "text_key_chat_channel_format", m_vSession.a_iGroupID);
        ResetFormatKEY(m_vChannelChatlabels[0], "text_key_chat_channel_format", m_vSession.a_iGroupID);
    }

    /// <summary>
    /// Same for the local labels, using the GAME_ROOM group ID modulo 100000; for example, a group
    /// ID of 1200345 is shown as 345.
    /// </summary>
    private void ResetLocalChatBtnLabel()
    {
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        if (null == m_vSession)
        {
            return;
        }

        ResetFormatKEY(m_vLocalChatLabels[1], "text_key_chat_local_format", m_vSession.a_iGroupID % 100000);
        ResetFormatKEY(m_vLocalChatLabels[0], "text_key_chat_local_format", m_vSession.a_iGroupID % 100000);
    }

    /// <summary>
    /// Sets where typed text is sent. Input COUNT swaps the normal send button for the
    /// server-message button through SendButtonSetting. Whisper mode is always left, because
    /// DisableWhisperMode runs unconditionally.
    /// </summary>
    private void InputTypeChanged(M4NetCommon.GROUP_TYPE eType)
    {
        TM_ChattingMGR.a_inst.a_eCurrentChatInputType = eType;

        SendButtonSetting();

        SetCurrentInputLabel();

        DisableWhisperMode();
    }

    /// <summary>
    /// Sets which log entries are listed. BigButtonSetting already rebuilds the list, so callers
    /// that call UpdateChattingList afterwards build it twice.
    /// </summary>
    private void ViewTypeChanged(M4NetCommon.GROUP_TYPE eType)
    {
        TM_ChattingMGR.a_inst.a_eCurrentChatViewType = eType;

        BigButtonSetting();

        DisableWhisperMode();
    }

    /// <summary>
    /// The current-filter label follows the input type. When GetHost returns null for that type,
    /// the label shows the text_key_ui_inven_tab_all key.
    /// </summary>
    private void SetCurrentInputLabel()
    {
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(TM_ChattingMGR.a_inst.a_eCurrentChatInputType);
        if (null == m_vSession)
        {
            ResetFormatKEY(m_vCurrentFilterLabel, "text_key_ui_inven_tab_all");
            return;
        }

        switch (TM_ChattingMGR.a_inst.a_eCurrentChatInputType)
        {
            case M4NetCommon.GROUP_TYPE.GAME_ROOM:
                {
                    // The area number is trimmed to its last five decimal digits, as in
                    // ResetLocalChatBtnLabel.
                    ResetFormatKEY(m_vCurrentFilterLabel, "text_key_chat_local_format", m_vSession.a_iGroupID % 100000);
                }break;
            case M4NetCommon.GROUP_TYPE.CHAT_CHANNEL:
                {
                    // Channel input also refreshes both channel labels so they match the filter
                    // label.
                    ResetFormatKEY(m_vCurrentFilterLabel, "text_key_chat_channel_format", m_vSession.a_iGroupID);
                    ResetFormatKEY(m_vChannelChatlabels[1], "text_key_chat_channel_format", m_vSession.a_iGroupID);
                    ResetFormatKEY(m_vChannelChatlabels[0], "text_key_chat_channel_format", m_vSession.a_iGroupID);
                }break;
            case M4NetCommon.GROUP_TYPE.CHAT_GUILD:
                {
                    ResetFormatKEY(m_vCurrentFilterLabel, "text_key_chat_guild");
                }break;
            default:
                {
                    ResetFormatKEY(m_vCurrentFilterLabel, "text_key_ui_inven_tab_all");
                }break;
        }
    }

    /// <summary>
    /// true opens the filter choice: filter buttons are shown and the current-filter button is
    /// hidden. false closes it and refreshes the current-filter label. The disable overlays follow
    /// bActive only for groups that are unavailable, so those groups stay covered while the list is
    /// open.
    /// </summary>
    private void FilterButtonVisible(bool bActive)
    {
        m_vCurrentFilterButton.gameObject.SetActive(!bActive);
        if( false == bActive)
        {
            SetCurrentInputLabel();
        }

        // The bound is inclusive, so the entry at index COUNT is toggled too.
        for (int iIdx = 0; (int)M4NetCommon.GROUP_TYPE.COUNT >= iIdx; ++iIdx)
        {
            m_vFilterButton[iIdx].gameObject.SetActive(bActive);
        }

        if (null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild)
        {
            m_vFilterDisableButton[(int)M4NetCommon.GROUP_TYPE.CHAT_GUILD].gameObject.SetActive(bActive);
        }

        if (false == TM_UIBase.a_bCanUseNET)
        {
            m_vFilterDisableButton[(int)M4NetCommon.GROUP_TYPE.GAME_ROOM].gameObject.SetActive(bActive);
        }

        MoveFilterButton();       
    }

    /// <summary>
    /// Tween direction state. It flips on every MoveFilterButton call regardless of bActive, so
    /// opening and closing must alternate for the tweens to match the visibility. It starts false,
    /// so the first call plays forward.
    /// </summary>
    private bool m_bScrollFlag = false;
    private void MoveFilterButton()
    {
        m_bScrollFlag = !m_bScrollFlag;

        
        foreach (GameObject vItr in m_vInputTabButton)
        {
            // All tweens on each tab button run in the same direction together.
            UITweener[] vUIMotions = vItr.GetComponents<UITweener>();
            foreach(UITweener vMotion in vUIMotions)
            {
                if (m_bScrollFlag)
                {
                    vMotion.PlayForward();
                }
                else
                {
                    vMotion.PlayReverse();
                }
            }
        }
    }

    /// <summary>
    /// Area tab in the opened filter list. Input and view both become GAME_ROOM, then the list
    /// closes and is rebuilt.
    /// </summary>
    public void OnClickAreaInputTabButton()
    {
        InputTypeChanged(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        FilterButtonVisible(false);
        UpdateChattingList();
    }

    public void OnClickChannelInputTabButton()
    {
        InputTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        FilterButtonVisible(false);
        UpdateChattingList();
    }

    public void OnClickGuildInputTabButton()
    {
        InputTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
        FilterButtonVisible(false);
        UpdateChattingList();
    }

    /// <summary>
    /// The all input tab sets only the input type to COUNT, which shows the server-message send
    /// button; the current view is kept.
    /// </summary>
    public void OnClickAllInputTabButton()
    {
        InputTypeChanged(M4NetCommon.GROUP_TYPE.COUNT);
        FilterButtonVisible(false);
        UpdateChattingList();
    }

    /// <summary>
    /// Opens the filter list. The next tab click closes it through FilterButtonVisible(false).
    /// </summary>
    public void OnClickFilterButton()
    {
        FilterButtonVisible(true);
    }

    /// <summary>
    /// Scrolling is enabled only when the stacked rows reach the panel height. With a panel of 400,
    /// rows totalling 380 leave the scroll view disabled, and 420 enable it.
    /// </summary>
    private void ChatItemMaxCountGridSetting()
    {
        m_vScroll.enabled = m_fEnableScrollHeight < m_vPanel.height ? false : true;
    }

    /// <summary>
    /// Cancelling only empties the input field; nothing is sent.
    /// </summary>
    public void Select_Cancel()
    {
        m_vChatInput.value = string.Empty;
    }

    /// <summary>
    /// Rebuilds every visible row from TM_ChattingMGR's log, in log order. Layout is first reset to
    /// the Awake snapshot, then each accepted row moves the table up by its own height and adds
    /// that height to m_fEnableScrollHeight.
    /// </summary>
    public void UpdateChattingList()
    {
        DeleteChatItem();

        // Scrolling stays off while rows are built; ChatItemMaxCountGridSetting decides
        // afterwards.
        m_vScroll.enabled = false;
        m_fEnableScrollHeight = 0.0f;
        m_vTable.transform.localPosition = m_vTableHeight;
        m_vScroll.transform.localPosition = m_vScrollPos;
        m_vPanel.clipOffset = m_vScrollHeight;

        for (int iIdx = 0; iIdx < TM_ChattingMGR.a_inst.a_vChatLog.Count; ++iIdx)
        {
            // An entry is skipped only when the view is a single group, the entry is not a COUNT
            // entry, and the two types differ. So the COUNT view lists everything, and COUNT
            // entries appear in every view.
            if (M4NetCommon.GROUP_TYPE.COUNT != TM_ChattingMGR.a_inst.a_eCurrentChatViewType &&
                M4NetCommon.GROUP_TYPE.COUNT != TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eType &&
                TM_ChattingMGR.a_inst.a_eCurrentChatViewType != TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eType)
            {
                continue;
            }

            // If the prefab or its TM_ChatItemCtrl cannot be obtained, that entry is skipped and
            // does not affect layout.
            GameObject vContentItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_chat_item", m_vTable.transform);
            if (null == vContentItem)
            {
                continue;
            }

            TM_ChatItemCtrl vContentItemCtrl = vContentItem.GetComponent<TM_ChatItemCtrl>();
            if (null == vContentItemCtrl)
            {
                continue;
            }

            string strFilterLocalizeKey = null;
            // Showoff entries (any SHOW_TYPE other than None) use a showoff prefix and hide the
            // content label; Guild_Help and Guild_Attack rows also show the time element. Plain
            // messages take their prefix from the group type.
            if (M4NetCommon.SHOW_TYPE.None != TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eShowType)
            {
                switch (TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eShowType)
                {
                    case M4NetCommon.SHOW_TYPE.Announce:
                        {
                            strFilterLocalizeKey = "text_key_chat_filter_show_off_notice_msg";
                        }
                        break;

                    default:
                        {
                            strFilterLocalizeKey = "text_key_chat_filter_show_off_msg";
                        }
                        break;
                }

                vContentItemCtrl.ActiveContentLabel(false);
                switch (TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eShowKind)
                {
                    case M4NetCommon.SHOW_KIND.Guild_Help:
                    case M4NetCommon.SHOW_KIND.Guild_Attack:
                        {
                            vContentItemCtrl.TimeEnable(true);
                        }
                        break;
                }
            }
            else
            {
                // Any group type not listed here leaves the key null.
                switch (TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eType)
                {
                    case M4NetCommon.GROUP_TYPE.GAME_ROOM: { strFilterLocalizeKey = "text_key_chat_filter_area_msg"; } break;
                    case M4NetCommon.GROUP_TYPE.CHAT_CHANNEL: { strFilterLocalizeKey = "text_key_chat_filter_channel_msg"; } break;
                    case M4NetCommon.GROUP_TYPE.CHAT_GUILD: { strFilterLocalizeKey = "text_key_chat_filter_guild_msg"; } break;
                    case M4NetCommon.GROUP_TYPE.COUNT: { strFilterLocalizeKey = "text_key_chat_filter_world_msg"; } break;
                    case M4NetCommon.GROUP_TYPE.WHISPER: { strFilterLocalizeKey = "text_key_chat_filter_whisper_msg"; } break;
                }
            }

            vContentItemCtrl.SetLog(strFilterLocalizeKey, TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_strMSG);

            m_lChatItem.Add(vContentItem);
            
            // Row height plus five times the table's vertical padding. For example, CalcHeight 40
            // with padding.y 4 gives 60, which is added both to the table offset and to the scroll
            // height total.
            float fPlusHeight = vContentItemCtrl.CalcHeight() + (m_vTable.padding.y * 5.0f);
            m_vTable.transform.localPosition += new Vector3(0, fPlusHeight, 0);
            m_fEnableScrollHeight += fPlusHeight;

            System.DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
            System.TimeSpan vTimeDiff = vNow - TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_vWriteTime;

            // Minutes since writing, ignoring whole days: 1 day 2 hours 5 minutes gives 2 * 60 + 5
            // = 125.
            vContentItemCtrl.SetTimeLabel("text_key_chat_datetime", vTimeDiff.Hours * 60 + vTimeDiff.Minutes);

            // A row is aligned as the player's own when the writer name equals the account
            // nickname; otherwise it is aligned as another player's.
            if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName == TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_strWritter)
            {
                vContentItemCtrl.SetMyChatPosition(TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_strWritter);
            }
            else
            {
                vContentItemCtrl.SetTargetChatPosition(TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_strWritter);
            }

            // The collider uses the same padded height as the layout.
            vContentItemCtrl.SetColliderSize(fPlusHeight);
            m_iDifferenceCount++;
        }

        // Scroll enabling and the table reposition run once, after all rows exist.
        ChatItemMaxCountGridSetting();

        m_vTable.repositionNow = true;
    }

    /// <summary>
    /// Sends a server-wide message. It checks the odin balance and non-empty input, then spends the
    /// odin through DoAPI_USE_ODIN and sends from the SendServerMessage callback. The balance is
    /// checked first, so a short balance is reported even when the input is empty.
    /// </summary>
    public void SelectSendServerMessage()
    {
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) < m_iServerMessageCost)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        if (string.Empty == m_vChatInput.value)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_input_message"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        

        // The text is read when the callback runs, so edits made while the API call is pending are
        // what gets sent.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_USE_ODIN(m_iServerMessageCost, CreateEventDelegate(this, "SendServerMessage")));
    }

    /// <summary>
    /// Group type COUNT makes SendChat use the channel-wide request instead of a group broadcast.
    /// </summary>
    private void SendServerMessage()
    {
        SendChat(M4NetCommon.GROUP_TYPE.COUNT, m_vChatInput.value, M4NetCommon.SHOW_TYPE.None);
        m_vChatInput.value = string.Empty;
    }

    /// <summary>
    /// Sends to the current input type; empty or null input is ignored silently. The field is
    /// cleared even when SendChat finds no session and returns.
    /// </summary>
    public void SelectSendNormalMessage()
    {
        if (string.IsNullOrEmpty(m_vChatInput.value))
        {
            return;
        }

        SendChat(TM_ChattingMGR.a_inst.a_eCurrentChatInputType, m_vChatInput.value, M4NetCommon.SHOW_TYPE.None);
        m_vChatInput.value = string.Empty;
    }

    /// <summary>
    /// Builds and sends a showoff notice for a game event. Nothing is sent when TM_ShowoffData.Find
    /// has no entry for the type, kind and value, when its localized text is empty, or when the
    /// account is missing. The switch fills two int slots and two string slots per show type, and
    /// SendShowoff picks the session.
    /// </summary>
    public static void CheckShowoff(M4NetCommon.SHOW_TYPE eType, M4NetCommon.SHOW_KIND eKind, M4NetCommon.SHOW_ACTION_TYPE eAction, int iValue, object oTarget)
    {
        TM_ShowoffData vDATA = null;

        vDATA = TM_ShowoffData.Find(eType, eKind, iValue);
        if (null != vDATA)
        {
            string strText = Localization.Get(vDATA.a_strTextKey);
            int iValue1 = 0;
            int iValue2 = 0;
            string strValue1 = string.Empty;
            string strValue2 = string.Empty;

            if (string.IsNullOrEmpty(strText))
                return;

            TM_AccountCtrl vAccount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;

            if( null == vAccount )
                return;


            switch (eType)
            {
                case M4NetCommon.SHOW_TYPE.Char:
                    {
                        if (eKind == M4NetCommon.SHOW_KIND.Char_Class)
                        {
                            TM_ClassType eClass = TM_ClassType.burster;

                            // Walks class types from burster while the value is below 4 and stops
                            // at the first one whose data accepts the character's class code. With
                            // no match, eClass is left at the first value not below 4, and that
                            // value is sent.
                            for (; (int)eClass < 4; eClass = (TM_ClassType)((int)eClass + 1))
                            {
                                TM_ClassData vClassData = TM_ClassData.GetClassData(eClass);
                                if (vClassData.CheckClassCode(vAccount.GetCharacterDB().a_vClassData.a_iClassCode))
                                {
                                    break;
                                }
                            }

                            iValue1 = (int)eClass;
                        }
                    }
                    break;
                case M4NetCommon.SHOW_TYPE.Item:
                    {
                        // Item showoffs need oTarget to be a TM_GearItem; anything else returns
                        // without sending. The grade, iValue and the item's name key are sent.
                        TM_GearItem vGear = oTarget as TM_GearItem;
                        if (null == vGear) return;
                        iValue1 = (int)vGear.a_eGrade;
                        iValue2 = iValue;

                        strValue1 = vGear.a_vItemData.a_strNameKey;
                    }
                    break;
                case M4NetCommon.SHOW_TYPE.Guild:
                    {
                        if (M4NetCommon.SHOW_KIND.Guild_Help == eKind)
                        {
                            // Guild_Help expects oTarget to be a string array holding at least two
                            // names.
                            string[] strNames = oTarget as string[];
                            strValue1 = strNames[0];
                            strValue2 = strNames[1];
                        }
                    }
                    break;
                case M4NetCommon.SHOW_TYPE.Resource:
                    {
                        if (eKind == M4NetCommon.SHOW_KIND.Resource_Stage)
                        {
                            iValue1 = iValue;
                            // Resource_Stage unboxes oTarget as an int, so the caller must pass a
                            // boxed int.
                            iValue2 = (int)oTarget;
                        }
                    }
                    break;
            }

            // The guild notify flag comes from the data only when a guild session exists and is
            // ready; otherwise 0 is sent. A non-zero flag makes SendShowoff use the channel
            // session.
            TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_GUILD);

            SendShowoff(vDATA.a_eGroup, eType, vAccount.a_lSerialNO, vAccount.a_strNickName, vDATA.a_strTextKey, (byte)eAction, iValue1, iValue2, strValue1, strValue2,
                ((null != m_vSession && m_vSession.a_bReady) ? vDATA.a_btNotifyToGuild : (byte)0), eKind);
        }
    }

    /// <summary>
    /// Adds a local Info entry to the channel log with the new channel number, then rebuilds the
    /// list. The entry is written under the player's own nickname, so it renders as an own row.
    /// Nothing is sent to the server.
    /// </summary>
    public void ChangeChannelNotice(int iChatChannel)
    {
        System.DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
        TM_ChatInfo vNewInfo = new TM_ChatInfo();
        vNewInfo.a_eType = M4NetCommon.GROUP_TYPE.CHAT_CHANNEL;
        vNewInfo.a_strMSG = string.Format(Localization.Get("text_key_chat_notice_channel"), iChatChannel);
        vNewInfo.a_strWritter = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
        vNewInfo.a_vWriteTime = vNow;
        vNewInfo.a_eShowType = M4NetCommon.SHOW_TYPE.Info;
        TM_ChattingMGR.a_inst.AddChatLog(vNewInfo);

        UpdateChattingList();
    }

    /// <summary>
    /// Adds a locally generated guild entry to the shared log. Because it is static, it refreshes
    /// the open chat window through TM_UIBase.a_vCurrentUI.a_vChattingCTRL when one exists. The
    /// data is looked up with value 0, and kinds not handled below return before anything is
    /// logged.
    /// </summary>
    public static void GuildNotice(M4NetCommon.SHOW_TYPE eType, M4NetCommon.SHOW_KIND eKind, int iValue, string strName)
    {
        TM_ShowoffData vDATA = TM_ShowoffData.Find(eType, eKind, 0);
        if (null == vDATA)
            return;

        string strText = Localization.Get(vDATA.a_strTextKey);
        System.DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
        TM_ChatInfo vNewInfo = new TM_ChatInfo();

        switch (eKind)
        {
            case M4NetCommon.SHOW_KIND.Guild_Join:
            case M4NetCommon.SHOW_KIND.Guild_Leave:
            case M4NetCommon.SHOW_KIND.Guild_KickOut:
                {
                    vNewInfo.a_strMSG = string.Format(strText, strName);
                }break;
            case M4NetCommon.SHOW_KIND.Guild_Position:
                {
                    // Only the four known positions are accepted; any other value returns before
                    // logging. The position must also be present in m_dicGuildPositionDATA.
                    if (iValue != (int)TM_GuildMemberPositionType.owner &&
                        iValue != (int)TM_GuildMemberPositionType.subowner &&
                        iValue != (int)TM_GuildMemberPositionType.elder &&
                        iValue != (int)TM_GuildMemberPositionType.member)
                    {
                        return;
                    }

                    string strPositionName = string.Empty;
                    TM_GuildPositionData vPositionDATA = TM_GuildChartDataMgr.m_dicGuildPositionDATA[(TM_GuildMemberPositionType)iValue];
                    strPositionName = Localization.Get(vPositionDATA.a_strPositionNameKey);

                    vNewInfo.a_strMSG = string.Format(strText, strName, strPositionName);
                }break;
            case M4NetCommon.SHOW_KIND.Guild_SkillUp:
                {
                    vNewInfo.a_strMSG = string.Format(strText, strName, iValue);
                }
                break;
            case M4NetCommon.SHOW_KIND.Guild_SkillReset:
                {
                    // SkillReset uses the localized text as it is, with no arguments.
                    vNewInfo.a_strMSG = strText;
                }break;
            case M4NetCommon.SHOW_KIND.Level:
                {
                    vNewInfo.a_strMSG = string.Format(strText, iValue);
                }
                break;
            case M4NetCommon.SHOW_KIND.Guild_Attack:
                {
                    string strMapName = string.Empty;

                    // Looks for the territory map whose plunder stage ID equals iValue. With no
                    // match the message is left unset, but the entry is still logged.
                    foreach (TM_GuildTerritoryMapData vItr in TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA)
                    {
                        if (vItr.a_iPlunderStageID != iValue)
                            continue;

                        strMapName = vItr.a_strMapNameKEY;
                        break;
                    }

                    if (false == string.IsNullOrEmpty(strMapName))
                    {
                        vNewInfo.a_strMSG = string.Format(strText, strName, Localization.Get(strMapName));
                    }
                }
                break;
            default:
                return;
        }

        // Every guild notice is logged as CHAT_GUILD and carries eType and eKind. These choose the
        // row prefix and the time display in the list builders.
        vNewInfo.a_eType = M4NetCommon.GROUP_TYPE.CHAT_GUILD;
        vNewInfo.a_strWritter = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
        vNewInfo.a_vWriteTime = vNow;
        vNewInfo.a_eShowType = eType;
        vNewInfo.a_eShowKind = eKind;

        TM_ChattingMGR.a_inst.AddChatLog(vNewInfo);
        if (null != TM_UIBase.a_vCurrentUI && 
            null != TM_UIBase.a_vCurrentUI.a_vChattingCTRL)
        {
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.UpdateChattingList();
        }
    }

    /// <summary>
    /// Opens the channel picker and starts centering its wheels on the current channel.
    /// </summary>
    public void ResetSelectChannel()
    {
        m_vChannelInputPopupScreen.SetActive(true);

        StartCoroutine(DoInitChannelNumber());
    }

    public IEnumerator DoInitChannelNumber()
    {
        // The wheels are re-sorted only after the popup activated in ResetSelectChannel has gone
        // through a frame.
        yield return new WaitForEndOfFrame();

        for (int iIdx = 0; iIdx < m_vWrapContent.Length; ++iIdx)
        {
            m_vWrapContent[iIdx].SortBasedOnScrollMovement();
            m_vWrapContent[iIdx].WrapContent();
        }

        TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (null == vHost)        
        {
            yield break;
        }

        List<int> vDivNum = new List<int>();
        int iGroupID = vHost.a_iGroupID;
        // Splits the group ID into decimal digits, units first, and pads to three; for example, 47
        // becomes [7, 4, 0]. The do-while turns ID 0 into [0], which is then padded to [0, 0, 0].
        do
        {
            vDivNum.Add(iGroupID % 10);
            iGroupID = iGroupID / 10;
        } while (0 < iGroupID);

        for (int iIdx = vDivNum.Count; iIdx < 3; ++iIdx)
        {
            vDivNum.Add(0);
        }

        // Digit i goes to wheel 2 - i, so wheel 0 shows the hundreds; for 47 the wheels center on
        // 0, 4 and 7. Each wheel's first ten children are searched for the one whose IsNumber
        // returns a transform for that digit. This covers IDs 0 to 999.
        for (int iIdx = 0; iIdx < vDivNum.Count; ++iIdx)
        {
            for (int jIdx = 0; jIdx < 10; ++jIdx)
            {
                Transform vContentItem = m_vWrapContent[2 - iIdx].transform.GetChild(jIdx).GetComponent<TM_ChattingChannelSelectorCtrl>().IsNumber(vDivNum[iIdx]);
                if (null == vContentItem)
                {
                    continue;
                }

                m_vChannelSelectCenter[2 - iIdx].CenterOn(vContentItem);
                break;
            }
        }
    }

    /// <summary>
    /// Reads each wheel's centered digit and requests a channel change. The popup is closed first,
    /// so it closes even when validation then fails.
    /// </summary>
    public void SelectChannelInputButton()
    {
        m_vChannelInputPopupScreen.SetActive(false);

        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if( null == m_vSession )
        {
            return;
        }

        // A wheel with no centered object, or no selector on it, keeps 0 for its digit.
        byte[] iSelectedIdx = new byte[m_vChannelSelectCenter.Length];
        for (int iIdx = 0; iIdx < m_vChannelSelectCenter.Length; ++iIdx )
        {
            GameObject vObj = m_vChannelSelectCenter[iIdx].centeredObject;
            if (null == vObj)
            {
                continue;
            }

            TM_ChattingChannelSelectorCtrl vSelectCtrl = vObj.GetComponent<TM_ChattingChannelSelectorCtrl>();
            if (null == vSelectCtrl)
            {
                continue;
            }
            iSelectedIdx[iIdx] = vSelectCtrl.a_btSelectNumber;
        }

        // Wheel 0 is hundreds, so digits 0, 4 and 7 give 47. The number must differ from the
        // current channel and be above 0 before SendCS_CHANGEGROUP_REQ is sent.
        int iSelectedChannelNumber = iSelectedIdx[0] * 100 + iSelectedIdx[1] * 10 + iSelectedIdx[2];
        if (iSelectedChannelNumber == m_vSession.a_iGroupID)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_already_current_channel"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        if (0 >= iSelectedChannelNumber)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_channel_range_msg"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        m_vSession.SendCS_CHANGEGROUP_REQ(iSelectedChannelNumber, 0, 0);
    }

    /// <summary>
    /// Destroys every tracked row through the current UI and empties the list. The table position
    /// is left for the caller to reset.
    /// </summary>
    private void DeleteChatItem()
    {
        for (int iIdx = 0; iIdx < m_lChatItem.Count; ++iIdx)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_lChatItem[iIdx]);
        }

        m_lChatItem.Clear();

        m_iDifferenceCount = 0;
    }

    /// <summary>
    /// Clears the rows and removes every CHAT_CHANNEL entry from the shared log, iterating
    /// backwards so removals do not skip entries. No rebuild happens here; the list stays empty
    /// until something such as ChangeChannelNotice or a view change rebuilds it.
    /// </summary>
    public void ChangeChannelDeleteItem()
    {
        DeleteChatItem();

        for (int iIdx = TM_ChattingMGR.a_inst.a_vChatLog.Count - 1; 0 <= iIdx; --iIdx)
        {
            if (TM_ChattingMGR.a_inst.a_vChatLog[iIdx].a_eType == M4NetCommon.GROUP_TYPE.CHAT_CHANNEL)
            {
                TM_ChattingMGR.a_inst.a_vChatLog.Remove(TM_ChattingMGR.a_inst.a_vChatLog[iIdx]);
            }
        }
    }

    /// <summary>
    /// Routes chat by target. A concrete group type with no guild flag is broadcast as CC_CHAT on
    /// that group's session. COUNT, or a non-zero btNotifyToGuild, goes as a COUNT-typed
    /// CS_CHAT_REQ on the channel session. Either path returns silently when its session is
    /// missing.
    /// </summary>
    protected static void SendChat(M4NetCommon.GROUP_TYPE eType, string strChat, M4NetCommon.SHOW_TYPE eShowType, byte btNotifyToGuild = 0, M4NetCommon.SHOW_KIND eKIND = M4NetCommon.SHOW_KIND.Count)
    {
        if (M4NetCommon.GROUP_TYPE.COUNT != eType && 0 == btNotifyToGuild)
        {
            TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(eType);
            if (null == m_vSession)
            {
                return;
            }

            M4NetCommon.CC_CHAT vDATA = new M4NetCommon.CC_CHAT();
            
            vDATA.m_eTYPE = eType;
            vDATA.m_eShowType = eShowType;
            vDATA.m_strNAME = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
            vDATA.m_strMSG = strChat;
            vDATA.m_eShowKind = eKIND;

            // The unit ID is filled only when the current UI is a TM_UIBaseMMO.
            TM_UIBaseMMO mmo = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
            if( null != mmo )
            {
                vDATA.m_lUnitID = mmo.a_vMainChar.a_lUnitID;
            }

            m_vSession.SendCS_BROADCASTING(0, vDATA);
        }
        else
        {
            TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
            if (null == m_vSession)
            {
                return;
            }
            m_vSession.SendCS_CHAT_REQ(M4NetCommon.GROUP_TYPE.COUNT, strChat, eShowType, btNotifyToGuild);   
        }
    }

    /// <summary>
    /// Picks the session by the same rule as SendChat and sends one CS_SHOWOFF carrying every
    /// value. eKIND is sent as a byte.
    /// </summary>
    protected static void SendShowoff(M4NetCommon.GROUP_TYPE eType, M4NetCommon.SHOW_TYPE eShowType, long lUserID, string strName, string strShowKey, 
        byte btAction, int iValue1, int iValue2, string strValue1, string strValue2, byte btNotifyToGuild, M4NetCommon.SHOW_KIND eKIND)
    {
        TM_Session vSession = null;

        if (M4NetCommon.GROUP_TYPE.COUNT != eType && 0 == btNotifyToGuild)
        {
            vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(eType);
        }
        else
        {
            vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        }

        if( null == vSession )        
            return;
        M4NetCommon.CS_SHOWOFF vCS = new M4NetCommon.CS_SHOWOFF();

        vCS.lUserID = lUserID;
        vCS.strName = strName;
        vCS.eType = eType;
        vCS.eShowType = eShowType;
        vCS.btGuild = btNotifyToGuild;
        vCS.strShowKey = strShowKey;
        vCS.btAction = btAction;
        vCS.iValue1 = iValue1;
        vCS.iValue2 = iValue2;
        vCS.strValue1 = strValue1;
        vCS.strValue2 = strValue2;
        vCS.btShowKind = (byte)eKIND;

        vCS.Send(vSession);
    }

    /// <summary>
    /// Appends a row for the newest log entry. The log must be non-empty, with the new entry last.
    /// Layout continues from the current table position instead of being reset.
    /// </summary>
    public void Receive_Output_CHAT()
    {
        TM_ChatInfo vInfo = TM_ChattingMGR.a_inst.a_vChatLog[TM_ChattingMGR.a_inst.a_vChatLog.Count - 1];

        // Same filter as UpdateChattingList: a single-group view skips other groups' entries
        // unless the entry is COUNT.
        if (vInfo.a_eType != TM_ChattingMGR.a_inst.a_eCurrentChatViewType && 
            vInfo.a_eType != M4NetCommon.GROUP_TYPE.COUNT &&
            TM_ChattingMGR.a_inst.a_eCurrentChatViewType != M4NetCommon.GROUP_TYPE.COUNT)
        {
            return;
        }

        // A whisper view also rejects COUNT entries, so only whispers are added while it is shown.
        if(TM_ChattingMGR.a_inst.a_eCurrentChatViewType == M4NetCommon.GROUP_TYPE.WHISPER &&
            vInfo.a_eType != TM_ChattingMGR.a_inst.a_eCurrentChatViewType)
        {
            return;
        }

        GameObject vContentItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_chat_item", m_vTable.transform);
        if (null == vContentItem)
        {
            return;
        }

        TM_ChatItemCtrl vContentItemCtrl = vContentItem.GetComponent<TM_ChatItemCtrl>();
        if (null == vContentItemCtrl)
        {
            return;
        }

        string strFilterLocalizeKey = null;
        if (M4NetCommon.SHOW_TYPE.None != vInfo.a_eShowType)
        {
            switch (vInfo.a_eShowType)
            {
                case M4NetCommon.SHOW_TYPE.Announce:
                {
                    strFilterLocalizeKey = "text_key_chat_filter_show_off_notice_msg";
                }
                break;

                default:
                {
                    strFilterLocalizeKey = "text_key_chat_filter_show_off_msg";
                }
                break;
            }

            vContentItemCtrl.ActiveContentLabel(false);
            switch (vInfo.a_eShowKind)
            {
                case M4NetCommon.SHOW_KIND.Guild_Help: 
                case M4NetCommon.SHOW_KIND.Guild_Attack:
                    {
                        vContentItemCtrl.TimeEnable(true);
                    }break;
            }
		}
        else
        {
            switch (vInfo.a_eType)
            {
                case M4NetCommon.GROUP_TYPE.GAME_ROOM: { strFilterLocalizeKey = "text_key_chat_filter_area_msg"; } break;
                case M4NetCommon.GROUP_TYPE.CHAT_CHANNEL: { strFilterLocalizeKey = "text_key_chat_filter_channel_msg"; } break;
                case M4NetCommon.GROUP_TYPE.CHAT_GUILD: { strFilterLocalizeKey = "text_key_chat_filter_guild_msg"; } break;
                case M4NetCommon.GROUP_TYPE.COUNT: { strFilterLocalizeKey = "text_key_chat_filter_world_msg"; } break;
                case M4NetCommon.GROUP_TYPE.WHISPER: { strFilterLocalizeKey = "text_key_chat_filter_whisper_msg"; } break;
            }
        }

        vContentItemCtrl.SetLog(strFilterLocalizeKey, TM_ChattingMGR.a_inst.a_vChatLog[TM_ChattingMGR.a_inst.a_vChatLog.Count - 1].a_strMSG);

        m_lChatItem.Add(vContentItem);

        float fPlusHeight = vContentItemCtrl.CalcHeight() + (m_vTable.padding.y * 5.0f);

        // The total grows for every row, but the table moves up only while the scroll view is
        // active and enabled. This check runs before ChatItemMaxCountGridSetting, so the row that
        // first overflows the panel does not move the table.
        m_fEnableScrollHeight += fPlusHeight;
        if (m_vScroll.isActiveAndEnabled)
        {
            m_vTable.transform.localPosition += new Vector3(0, fPlusHeight, 0);
        }

        // Only plain messages get a time label, set to 0 minutes since they have just arrived.
        // Showoff rows get no SetTimeLabel call here.
        if (M4NetCommon.SHOW_TYPE.None == vInfo.a_eShowType)
        {
            vContentItemCtrl.SetTimeLabel("text_key_chat_datetime", 0);
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName == vInfo.a_strWritter)
        {
            vContentItemCtrl.SetMyChatPosition(vInfo.a_strWritter);
        }
        else
        {
            vContentItemCtrl.SetTargetChatPosition(vInfo.a_strWritter);
        }

        vContentItemCtrl.SetColliderSize(fPlusHeight);
        ChatItemMaxCountGridSetting();        
        m_iDifferenceCount++;

        m_vTable.repositionNow = true;
    }

    /// <summary>
    /// Highlights only the big button whose index equals the current view, shows the change-channel
    /// button only in channel view, and rebuilds the list.
    /// </summary>
    public void BigButtonSetting()
    {
        for (int iIdx = 0; iIdx <= (int)M4NetCommon.GROUP_TYPE.COUNT; ++iIdx)
        {
            m_vSelectBigButton[iIdx].SetActive(iIdx == (int)TM_ChattingMGR.a_inst.a_eCurrentChatViewType ? true : false);
        }

        m_vChangeChannelButton.SetActive(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL == TM_ChattingMGR.a_inst.a_eCurrentChatViewType ? true : false);

        UpdateChattingList();
    }

    /// <summary>
    /// Big area button. View and input become GAME_ROOM; the list is rebuilt here and also inside
    /// ViewTypeChanged.
    /// </summary>
    public void OnClickAreaButton()
    {
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        InputTypeChanged(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        UpdateChattingList();
    }

    public void OnClickChannelButton()
    {
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        InputTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        UpdateChattingList();
    }

    public void OnClickGuildButton()
    {
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
        InputTypeChanged(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
        UpdateChattingList();
    }

    /// <summary>
    /// The all view keeps the current input type.
    /// </summary>
    public void OnClickAllButton()
    {
        ViewTypeChanged(M4NetCommon.GROUP_TYPE.COUNT);
        UpdateChattingList();
    }

    /// <summary>
    /// Input COUNT shows the server-message button and hides the normal one; any other input type
    /// does the reverse. The whisper send button is handled by OnWhisperMode and
    /// DisableWhisperMode.
    /// </summary>
    private void SendButtonSetting()
    {
        bool bDBServer = TM_ChattingMGR.a_inst.a_eCurrentChatInputType == M4NetCommon.GROUP_TYPE.COUNT ? true : false;

        m_vSendServerButton.SetActive(bDBServer);
        m_vSendNormalButton.SetActive(!bDBServer);
    }

    /// <summary>
    /// Writes the given channel number into both channel labels and the current-filter label,
    /// whatever the current input type is.
    /// </summary>
    public void ResetChannelLabel(int iGroupID)
    {
        ResetFormatKEY(m_vChannelChatlabels[1], "text_key_chat_channel_format", iGroupID);
        ResetFormatKEY(m_vChannelChatlabels[0], "text_key_chat_channel_format", iGroupID);

        ResetFormatKEY(m_vCurrentFilterLabel, "text_key_chat_channel_format", iGroupID);
    }

    /// <summary>
    /// Closes the window through the current UI. If a whisper room is selected and still known to
    /// TM_ChattingMGR, that room's loaded whisper list is cleared.
    /// </summary>
    public void CloseChatting()
    {
        TM_UIBase.a_vCurrentUI.CloseChattingCTRL();

        if( null != m_vSelcetWhisperRoom )
        {
            if(TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(m_vSelcetWhisperRoom.a_lTargetNo))
            {
                TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[m_vSelcetWhisperRoom.a_lTargetNo].ClearWhisperList();
            }
        }
    }

    //////Whispering//////

    private TM_WhisperRoom m_vSelcetWhisperRoom = null;

    /// <summary>
    /// Guard for OnWhisperMode: while it is true, calls return at once. m_vSelcetWhisperRoom above
    /// is the room whose messages are shown; while it is set, OnWhisperRoomEnter ignores other
    /// rooms.
    /// </summary>
    private bool m_bWhisperMode = false;

    /// <summary>
    /// Switches to the whisper view and shows the room list. Normal send buttons and big-button
    /// highlights are hidden, chat rows are destroyed, and one row is built for each known room.
    /// </summary>
    public void OnWhisperMode()
    {
        if( m_bWhisperMode )
            return;

        m_bWhisperMode = true;

        TM_ChattingMGR.a_inst.a_eCurrentChatViewType = M4NetCommon.GROUP_TYPE.WHISPER;

        if (m_vChangeChannelButton) m_vChangeChannelButton.SetActive(false);
        if (m_vSendServerButton) m_vSendServerButton.SetActive(false);
        if (m_vSendNormalButton) m_vSendNormalButton.SetActive(false);
        if (m_vSendWhisperButton) m_vSendWhisperButton.SetActive(true);

        for (int iIdx = 0; iIdx <= (int)M4NetCommon.GROUP_TYPE.COUNT; ++iIdx)
        {
            m_vSelectBigButton[iIdx].SetActive(false);
        }

        DeleteChatItem();

        
        if (m_vPopupWhisperRoom) m_vPopupWhisperRoom.SetActive(true);
        if( m_vWhisperTargetSet ) m_vWhisperTargetSet.SetActive(false);
        if( m_vWhisperTargetClose ) m_vWhisperTargetClose.SetActive(false);
        if( m_vWhisperPrevList ) m_vWhisperPrevList.SetActive(false);

        // Object.Destroy takes effect at the end of the frame, so childCount stays stable during
        // this loop and every old room row is removed.
        for (int iIdx = 0; iIdx < m_vWhisperRoomGrid.transform.childCount; ++iIdx )
        {
            Destroy(m_vWhisperRoomGrid.transform.GetChild(iIdx).gameObject);
        }

        foreach(var vRoom in TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.Values)
        {
            if (null == vRoom)
                continue;

            GameObject objRoom = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_whisper_room_item", m_vWhisperRoomGrid.transform);
            if (null == objRoom)
                continue;

            TM_WhisperRoomCtrl vCtrl = objRoom.GetComponent<TM_WhisperRoomCtrl>();
            if (null == vCtrl)
                continue;

            vCtrl.ResetINFO(vRoom);

            string strTIme = string.Empty;
            System.TimeSpan vTimeDiff = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() - vRoom.a_dtFinalWriteTime;

            // Builds the elapsed text from whole days, then hours when above 0, then the raw
            // minute count. For example, 1 day 3 hours 20 minutes gives the day text, the hour
            // text and 20. A negative span has negative minutes and adds no minute part.
            if (vTimeDiff.Days > 0)
            {
                strTIme += string.Format(Localization.Get("text_key_days"), (int)vTimeDiff.TotalDays);
            }

            if (vTimeDiff.Hours > 0)
            {
                strTIme += string.Format(Localization.Get("text_key_hours"), vTimeDiff.Hours);
            }

            if (vTimeDiff.Minutes >= 0)
            {
                strTIme += vTimeDiff.Minutes;
            }

            vCtrl.SetTimeLabel("text_key_chat_datetime", strTIme);
        }

        if (m_vWhisperRoomPanel)
        {
            m_vWhisperRoomPanel.transform.localPosition = m_vWhisperScrollPos;
            m_vWhisperRoomPanel.clipOffset = m_vWhisperScrollOffset;
        }

        if (m_vWhisperRoomGrid)
        {
            m_vWhisperRoomGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Selects a room and loads its messages; ResetWhisperList renders them from the
    /// DoAPI_LOAD_CHAT_MESSAGE callback. Returns for a null room or a null whisper list, and also
    /// while another room is selected, so OnLeaveRoom or DeleteRoom must clear the selection first.
    /// </summary>
    public void OnWhisperRoomEnter(TM_WhisperRoom vRoom)
    {
        if (null == vRoom || 
            null == vRoom.a_vWHISPERs)
            return;

        if (null != m_vSelcetWhisperRoom)
            return;

        m_vSelcetWhisperRoom = vRoom;
        

        if (m_vPopupWhisperRoom) m_vPopupWhisperRoom.SetActive(false);

        // Start ID 0 loads the first page. OnResetWhisperRoomList passes GetNextUniqueID to load
        // further pages.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_CHAT_MESSAGE(m_vSelcetWhisperRoom.a_lTargetNo, 0, CreateEventDelegate(this, "ResetWhisperList", vRoom)));
    }

    /// <summary>
    /// Shows the target header and rebuilds all chat rows from vRoom.a_vWHISPERs with the same
    /// layout rules as UpdateChattingList. The previous-list button appears only while
    /// GetNextUniqueID is above 0.
    /// </summary>
    public void ResetWhisperList(TM_WhisperRoom vRoom)
    {
        if (m_vWhisperTargetSet) m_vWhisperTargetSet.SetActive(true);
        ResetFormatKEY(m_vWhisperTargetLabel, "text_key_ui_whisper_target", vRoom.a_strFinalNickName);
        if (m_vWhisperTargetClose) m_vWhisperTargetClose.SetActive(true);

        if (m_vWhisperPrevList) m_vWhisperPrevList.SetActive(vRoom.GetNextUniqueID() > 0 ? true : false);

        DeleteChatItem();

        m_vScroll.enabled = false;
        m_fEnableScrollHeight = 0.0f;
        m_vTable.transform.localPosition = m_vTableHeight;
        m_vScroll.transform.localPosition = m_vScrollPos;
        m_vPanel.clipOffset = m_vScrollHeight;

        for (int iIdx = 0; iIdx < vRoom.a_vWHISPERs.Count; ++iIdx)
        {
            var vWhisper = vRoom.a_vWHISPERs[iIdx];
            if (null == vWhisper)
                continue;

            GameObject vContentItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_chat_item", m_vTable.transform);
            if (null == vContentItem)
            {
                continue;
            }

            TM_ChatItemCtrl vContentItemCtrl = vContentItem.GetComponent<TM_ChatItemCtrl>();
            if (null == vContentItemCtrl)
            {
                continue;
            }

            vContentItemCtrl.SetLog("text_key_chat_filter_whisper_msg", vRoom.a_vWHISPERs[iIdx].a_strMSG);

            m_lChatItem.Add(vContentItem);

            float fPlusHeight = vContentItemCtrl.CalcHeight() + (m_vTable.padding.y * 5.0f);
            m_vTable.transform.localPosition += new Vector3(0, fPlusHeight, 0);
            m_fEnableScrollHeight += fPlusHeight;

            string strTIme = string.Empty;
            System.TimeSpan vTimeDiff = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() - vWhisper.a_vWriteTime;

            if (vTimeDiff.Days > 0)
            {
                strTIme += string.Format(Localization.Get("text_key_days"), (int)vTimeDiff.TotalDays);
            }

            if (vTimeDiff.Hours > 0)
            {
                strTIme += string.Format(Localization.Get("text_key_hours"), vTimeDiff.Hours);
            }

            if (vTimeDiff.Minutes >= 0)
            {
                strTIme += vTimeDiff.Minutes;
            }

            vContentItemCtrl.SetTimeLabel("text_key_chat_datetime", strTIme);

            // Own rows are decided by IsMyWhisper on the target number and the whisper's sender
            // byte, and are labeled with the account nickname.
            if( TM_ChattingMGR.a_inst.IsMyWhisper(vRoom.a_lTargetNo, vWhisper.a_btSender))
            {
                vContentItemCtrl.SetMyChatPosition(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);
            }
            else
            {
                vContentItemCtrl.SetTargetChatPosition(vWhisper.a_strNickName);
            }

            vContentItemCtrl.SetColliderSize(fPlusHeight);
            m_iDifferenceCount++;
        }

        ChatItemMaxCountGridSetting();

        m_vTable.repositionNow = true;
    }

    /// <summary>
    /// Loads the next page for the selected room. Returns when no room is selected or
    /// GetNextUniqueID is 0 or less. The callback rebuilds every row, not only the new ones.
    /// </summary>
    public void OnResetWhisperRoomList()
    {
        if( null == m_vSelcetWhisperRoom )
            return;

        if (m_vSelcetWhisperRoom.GetNextUniqueID() <= 0)
            return;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_CHAT_MESSAGE(m_vSelcetWhisperRoom.a_lTargetNo, m_vSelcetWhisperRoom.GetNextUniqueID(), CreateEventDelegate(this, "ResetWhisperList", m_vSelcetWhisperRoom)));
    }

    /// <summary>
    /// Searches for a player by the typed name for a whisper invite. Empty input and the player's
    /// own nickname are rejected with a message. The name is also stored in
    /// TM_GameMGR.a_strFindTargetName, and DoAPI_FRIENDFIND is given no callback.
    /// </summary>
    public void OnFindTarget()
    {
        if( m_vWhisperInviteTargetInput.value == string.Empty )
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_newid_msg"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        if( m_vWhisperInviteTargetInput.value == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_cant_find_myname"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { null });
            return;
        }

        TM_GameMGR.a_strFindTargetName = m_vWhisperInviteTargetInput.value;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDFIND(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB,
            m_vWhisperInviteTargetInput.value, null));
    }

    /// <summary>
    /// Replaces the invite grid with one friend row for the found account. The row's name is read
    /// from the input field, which is cleared only at the end, so the field must still hold the
    /// searched name. The row's whisper button calls OnWhisperStartResponse with the account number
    /// and that name.
    /// </summary>
    public void OnFindTargetResult(long lAccountNo, long lExp, byte btClassID, int iLoginDate)
    {
        if( null == m_vWhisperInviteGrid )
        {
            return;
        }

        for (int iIdx = 0; iIdx < m_vWhisperInviteGrid.transform.childCount; ++iIdx)
        {
            Destroy(m_vWhisperInviteGrid.transform.GetChild(iIdx).gameObject);
        }

        GameObject objFriend = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_friend_item", m_vWhisperInviteGrid.transform);
        if (null == objFriend)
        {
            return;
        }

        TM_FriendItemCtrl vCtrl = objFriend.GetComponent<TM_FriendItemCtrl>();
        if (null == vCtrl)
        {
            return;
        }

        var vFriend = new TM_FriendRequestResponse();
        vFriend.a_lUserID = lAccountNo;
        vFriend.a_strUserName = m_vWhisperInviteTargetInput.value;

        vCtrl.ButtonSetting(TM_FriendMenuType.MENU_WHISPER);
        vCtrl.OnResetDelegate(CreateEventDelegate(this, "OnWhisperStartResponse", vFriend));

        vCtrl.UpdateInfo(lAccountNo, lExp, iLoginDate, -1, btClassID, m_vWhisperInviteTargetInput.value, -1);

        if (m_vWhisperInvitePanel)
        {
            m_vWhisperInvitePanel.transform.localPosition = m_vWhisperInviteScrollPos;
            m_vWhisperInvitePanel.clipOffset = m_vWhisperInviteScrollOffset;
        }

        if (m_vWhisperInviteGrid)
        {
            m_vWhisperInviteGrid.repositionNow = true;
        }

        m_vWhisperInviteTargetInput.value = string.Empty;
    }

    /// <summary>
    /// Clears the invite grid and loads the candidate list through DoAPI_LOAD_SENDGOLD_TARGETS;
    /// OnFindFriendResult fills the grid.
    /// </summary>
    public void OnFindFriend()
    {
        if (null == m_vWhisperInviteGrid)
        {
            return;
        }

        for (int iIdx = 0; iIdx < m_vWhisperInviteGrid.transform.childCount; ++iIdx)
        {
            Destroy(m_vWhisperInviteGrid.transform.GetChild(iIdx).gameObject);
        }

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_SENDGOLD_TARGETS(CreateEventDelegate(this, "OnFindFriendResult")));
    }

    /// <summary>
    /// Adds one friend row per result, named by its index. A row without TM_FriendItemCtrl is
    /// destroyed. vRESULTs must not be null. Each row's whisper button passes its own result to
    /// OnWhisperStartResponse.
    /// </summary>
    public void OnFindFriendResult(TM_FriendRequestResponse[] vRESULTs)
    {
        for (int iIdx = 0; iIdx < vRESULTs.Length; ++iIdx)
        {
            GameObject vContentItem = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_friend_item", m_vWhisperInviteGrid.transform, iIdx.ToString());
            if (null == vContentItem)
            {
                continue;
            }

            TM_FriendItemCtrl vContentItemCtrl = vContentItem.GetComponent<TM_FriendItemCtrl>();
            if (null == vContentItemCtrl)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vContentItem);
                continue;
            }

            vContentItemCtrl.ButtonSetting(TM_FriendMenuType.MENU_WHISPER);
            vContentItemCtrl.UpdateInfo(vRESULTs[iIdx], CreateEventDelegate(this, "OnWhisperStartResponse", vRESULTs[iIdx]));
        }

        if (m_vWhisperInvitePanel)
        {
            m_vWhisperInvitePanel.transform.localPosition = m_vWhisperInviteScrollPos;
            m_vWhisperInvitePanel.clipOffset = m_vWhisperInviteScrollOffset;
        }

        if (m_vWhisperInviteGrid)
        {
            m_vWhisperInviteGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Closes the invite popup and enters the room for that user. An existing room from
    /// TM_ChattingMGR is used when there is one; otherwise a new room holding only the target
    /// number and name is used, and this code does not add it to the dictionary.
    /// </summary>
    public void OnWhisperStartResponse(TM_FriendRequestResponse vFRIEND)
    {
        if( m_vPopupWhisperInvite )
        {
            m_vPopupWhisperInvite.SetActive(false);
        }

        if (TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(vFRIEND.a_lUserID))
        {
            OnWhisperRoomEnter(TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[vFRIEND.a_lUserID]);
        }
        else
        {
            TM_WhisperRoom vRoom = new TM_WhisperRoom();
            vRoom.a_lTargetNo = vFRIEND.a_lUserID;
            vRoom.a_strFinalNickName = vFRIEND.a_strUserName;
            
            OnWhisperRoomEnter(vRoom);
        }
    }

    /// <summary>
    /// Needs a selected room and non-empty input; the whisper goes to the room's target number. No
    /// local row is added here.
    /// </summary>
    public void OnSendWhisper()
    {
        if( null == m_vSelcetWhisperRoom )
            return;

        if (string.IsNullOrEmpty(m_vChatInput.value))
            return;

        SendWhisper(m_vSelcetWhisperRoom.a_lTargetNo , m_vChatInput.value);
    }

    /// <summary>
    /// Asks for confirmation. Only the first button carries the DeleteRoom delegate; the second
    /// button has none.
    /// </summary>
    public void OnDeleteRoom(TM_WhisperRoom vRoom)
    {
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, string.Format(Localization.Get("text_key_ui_whisper_delete_check"), vRoom.a_strFinalNickName), new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
          new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "DeleteRoom", vRoom) }, null });
    }

    /// <summary>
    /// Sends the delete request on the channel session, drops the room from TM_ChattingMGR, clears
    /// the selection and reopens the room list. Without a channel session nothing happens, not even
    /// the local removal.
    /// </summary>
    public void DeleteRoom(TM_WhisperRoom vRoom)
    {
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (null == m_vSession)
        {
            return;
        }

        if (null == vRoom )
            return;

        m_vSession.SendCS_WHISPERDEL_REQ(vRoom.a_lTargetNo);

        if (TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(vRoom.a_lTargetNo))
        {
            TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.Remove(vRoom.a_lTargetNo);
        }

        m_vSelcetWhisperRoom = null;
        m_bWhisperMode = false;
        OnWhisperMode();
    }

    /// <summary>
    /// Returns from a conversation to the room list. The room's loaded whispers are cleared, the
    /// selection is removed, and the guard is reset so OnWhisperMode rebuilds.
    /// </summary>
    public void OnLeaveRoom()
    {
        if( null == m_vSelcetWhisperRoom )
            return;

        if (TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(m_vSelcetWhisperRoom.a_lTargetNo))
        {
            TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[m_vSelcetWhisperRoom.a_lTargetNo].ClearWhisperList();
        }

        m_vSelcetWhisperRoom = null;
        m_bWhisperMode = false;
        OnWhisperMode();
    }

    /// <summary>
    /// Whispers always go through the channel session. The input is cleared only when that session
    /// exists.
    /// </summary>
    public void SendWhisper( long lTargetNo, string strText )
    {
        TM_Session m_vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (null == m_vSession)
        {
            return;
        }

        m_vSession.SendCS_WHISPER_REQ(lTargetNo, strText);

        m_vChatInput.value = string.Empty;
    }

    /// <summary>
    /// Leaves whisper mode: clears the selected room's loaded whispers, resets the selection and
    /// guard, restores the normal or server send button, and hides every whisper widget. The view
    /// type is not changed here.
    /// </summary>
    private void DisableWhisperMode()
    {
        if (null != m_vSelcetWhisperRoom)
        {
            if (TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(m_vSelcetWhisperRoom.a_lTargetNo))
            {
                TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[m_vSelcetWhisperRoom.a_lTargetNo].ClearWhisperList();
            }
        }

        m_vSelcetWhisperRoom = null;
        m_bWhisperMode = false;

        SendButtonSetting();

        if (m_vSendWhisperButton) m_vSendWhisperButton.SetActive(false);
        if (m_vPopupWhisperRoom) m_vPopupWhisperRoom.SetActive(false);
        if (m_vPopupWhisperInvite) m_vPopupWhisperInvite.SetActive(false);
        if( m_vWhisperTargetSet ) m_vWhisperTargetSet.SetActive(false);
        if( m_vWhisperTargetClose ) m_vWhisperTargetClose.SetActive(false);
        if( m_vWhisperPrevList ) m_vWhisperPrevList.SetActive(false);
    }

    /// <summary>
    /// Closes at most one child popup per call, the invite popup before the channel picker. Returns
    /// false when neither was open. The whisper room popup is not checked.
    /// </summary>
    public bool ChildPopupClose()
    {
        if (m_vPopupWhisperInvite.activeSelf)
        {
            m_vPopupWhisperInvite.SetActive(false);
            return true;
        }
        else if (m_vChannelInputPopupScreen.activeSelf)
        {
            m_vChannelInputPopupScreen.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Selected whisper room, or null when none is open.
    /// </summary>
    public TM_WhisperRoom a_vSelcetWhisperRoom
    {
        get { return m_vSelcetWhisperRoom; }
    }

    /// <summary>
    /// Direct access to the OnWhisperMode guard. Setting it true makes the next OnWhisperMode call
    /// do nothing; setting it false hides no whisper widget.
    /// </summary>
    public bool a_bWhisperMode
    {
        get { return m_bWhisperMode; }
        set { m_bWhisperMode = value; }
    }
}
