/*
 * Shows a short, fixed-size preview of recent chat. Each incoming message shifts the rows down by
 * one and fills the top row. Any message wider than the panel scrolls left in Update, returns to
 * its start position, and pauses about two seconds before scrolling again. Per-row start
 * positions, widths and scroll state are captured in Awake and kept in parallel arrays indexed by
 * row. The component also shows or hides a shortcut object for the guild plunder state and
 * forwards its click to the current UI.
 */
using UnityEngine;
using M4NetCommon;

[AddComponentMenu("TMComponent/ChatPreView Ctrl")]
public class TM_ChatPreViewCtrl : TM_Component
{
    /// <summary>
    /// Start positions are stored from Vector2 values, so their z is 0.
    /// </summary>
    private Vector3[] m_vMsgLabelPosition;
    private Vector3[] m_vNameLabelPosition;
    private int[] m_iChatWidth;

    /// <summary>
    /// Indexed by the chat group type cast to int; the message keys below share that order.
    /// </summary>
    private string[] m_strFilterKey = {
		"text_key_chat_filter_area",    // 지역챗
		"text_key_chat_filter_channel", // 채널챗
		"text_key_chat_filter_guild",   // 길드챗
		"text_key_chat_filter_world",   // 월드챗
		"text_key_chat_filter_whisper", // 귓속말챗
	};

	private string[] m_strFilterMsgKey = {
		"text_key_chat_filter_area_msg",
		"text_key_chat_filter_channel_msg",
		"text_key_chat_filter_guild_msg",
		"text_key_chat_filter_world_msg",
		"text_key_chat_filter_whisper_msg",
	};
    /// <summary>
    /// Scroll speed in local units per second.
    /// </summary>
    const int m_iScrollSpeed = 35;

    /// <summary>
    /// Per-row pause timer, pause flag and hold-still flag that drive the scroll cycle in Update.
    /// </summary>
    private float[] m_fChatStopTime;
    private bool[] m_bChatStopState;
    private bool[] m_bChatMoveStage;

    [SerializeField]
    protected UILabel[] m_vChatLabel;
    [SerializeField]
    protected UILabel[] m_vChatMsg;
    [SerializeField]
    protected UIPanel m_vPanel;

    [SerializeField]
    protected GameObject m_vPlunderOBJ;
    [SerializeField]
    protected GameObject m_vPlunderOBJOutline;

    protected override void Awake()
    {
        base.Awake();

        UpdatePlunderShortCut();

        // All per-row arrays are sized from the name labels but filled by looping over the message
        // labels, so both serialized arrays need the same length.
        m_vNameLabelPosition = new Vector3[m_vChatLabel.Length];
        m_vMsgLabelPosition = new Vector3[m_vChatMsg.Length];
        m_iChatWidth = new int[m_vChatLabel.Length];
        m_fChatStopTime = new float[m_vChatLabel.Length];
        m_bChatStopState = new bool[m_vChatLabel.Length];
        m_bChatMoveStage = new bool[m_vChatLabel.Length];

        for (int i = 0; i < m_vChatMsg.Length; ++i)
        {
            m_vNameLabelPosition[i] = new Vector2(m_vChatLabel[i].transform.localPosition.x, m_vChatLabel[i].transform.localPosition.y);
            m_vMsgLabelPosition[i] = new Vector2(m_vChatMsg[i].transform.localPosition.x, m_vChatMsg[i].transform.localPosition.y);
            m_iChatWidth[i] = m_vChatLabel[i].width;
        }
    }

    protected override void Update()
    {
        base.Update();

        for (int i = 0; i < m_vChatMsg.Length; ++i)
        {
            // Only rows whose text does not fit the panel scroll; shorter rows stay at their start
            // position.
            if (m_vChatMsg[i].width >= m_vPanel.width)
            {
                if(m_bChatMoveStage[i] == false)
                {
                    m_vChatMsg[i].transform.localPosition -= new Vector3(Time.deltaTime * m_iScrollSpeed,0,0);
                }

                if(m_bChatStopState[i] == true)
                {
                    // While paused, the timer runs and movement is held; past 2 seconds both flags
                    // clear and scrolling resumes on the next frame.
                    m_fChatStopTime[i] += Time.deltaTime;
                    m_bChatMoveStage[i] = true;
                    if(m_fChatStopTime[i] > 2.0f)
                    {
                        m_bChatStopState[i] = false;
                        m_bChatMoveStage[i] = false;
                    }
                }

                // A row has scrolled out once it has travelled its own width plus its start x plus
                // a 50-unit margin; it then jumps back and starts a pause.
                if (System.Math.Abs(m_vChatMsg[i].transform.localPosition.x) > (m_vChatMsg[i].width + m_vMsgLabelPosition[i].x + 50))
                {
                    m_vChatMsg[i].transform.localPosition = m_vMsgLabelPosition[i];
                    m_fChatStopTime[i] = 0;
                    m_bChatStopState[i] = true;
                    m_bChatMoveStage[i] = false;
                }
            }
        }
    }

    public void UpdatePlunderShortCut()
    {
        // Without a guild the shortcut is hidden; with one, it shows only during the Plunder war
        // state.
        if (m_vPlunderOBJ == null)
            return;
        
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null)
        {
            if (m_vPlunderOBJ != null)
                m_vPlunderOBJ.SetActive(false);

            return;
        }

        bool bPlunder = (TM_AccountCtrl.a_eWarState == TM_GuildWarState.Plunder) ? true : false;

        m_vPlunderOBJ.SetActive(bPlunder);
    }

    public void Receive_CHAT(TM_ChatInfo item)
    {
        // Announcements never enter the preview.
        if (item.a_eShowType == SHOW_TYPE.Announce)
            return;

        // Copies each row from the one above, working bottom to top so no row is overwritten
        // before it is copied; the last row's content is dropped and row 0 is rewritten
        // afterwards.
        for (int i = m_vChatLabel.Length - 1; i > 0; --i)
        {
            m_vChatLabel[i].text = m_vChatLabel[i - 1].text;
            m_vChatLabel[i].width = m_vChatLabel[i -1].width;
            m_vChatMsg[i].text = m_vChatMsg[i - 1].text;
        }

        // New content restarts every row at its start with the pause cleared, so long rows begin
        // scrolling at once.
        ResetMsgLabelPosition();
        SettingChatItem((int)item.a_eType, 0, item.a_strWritter, item.a_strMSG, item.a_eShowType);
    }

    void SettingChatItem(int iType, int iSelect, string strName, string strMsg, SHOW_TYPE eShowType)
    {
        if (eShowType == SHOW_TYPE.None)
        {
            // The count value of the group type gets the world key for the name label.
            if(iType == (int)GROUP_TYPE.COUNT){
                ResetFormatKEY(m_vChatLabel[iSelect], "text_key_chat_filter_world", strName);
            }else{
                ResetFormatKEY(m_vChatLabel[iSelect], m_strFilterKey[iType], strName);
            }
        }
        else
        {
            // Any show type other than None uses the show-off keys for both labels, and the return
            // skips the per-group message key.
            ResetFormatKEY(m_vChatLabel[iSelect], "text_key_chat_filter_show_off", string.Empty);
            ResetFormatKEY(m_vChatMsg[iSelect], "text_key_chat_filter_show_off_msg", strMsg);
            return;
        }
		
        ResetFormatKEY( m_vChatMsg[iSelect], m_strFilterMsgKey[iType], strMsg);
    }

    void ResetMsgLabelPosition()
    {
        for (int i = 0; i < m_vChatMsg.Length; ++i)
        {
            m_vChatMsg[i].transform.localPosition = m_vMsgLabelPosition[i];
            m_fChatStopTime[i] = 0;
            m_bChatStopState[i] = false;
            m_bChatMoveStage[i] = false;
        }
    }

    public void OnPlunderShortCut()
    {
        TM_UIBase.a_vCurrentUI.ResetPlunderMGR();
    }

    public void OnPlunderOutline(bool bActive)
    {
        if (m_vPlunderOBJOutline != null)
        {
            m_vPlunderOBJOutline.SetActive(bActive);
        }
    }
}
