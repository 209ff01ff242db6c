/*
 * Draws one row of the channel list and reports clicks to its owner. ResetITEM stores the channel
 * number, team counts, entry flag, current channel and click delegate, then writes the label. A
 * row that cannot be entered is tinted red, and OnChangeChannel refuses both the current channel
 * and a row that cannot be entered.
 */
using UnityEngine;
using M4NetCommon;

[AddComponentMenu("TMComponent/Channel Item Ctrl")]
public class TM_ChannelItemCtrl : TM_SimpleComp
{
    protected enum TM_ChannelItemLabelType : int
    {
        channel_number = 0,
        count,
    }

    [SerializeField] protected UILabel[] m_vItemLabels = null;

    [SerializeField] protected GameObject    m_vSelect = null;

    protected int       m_iCurrentChannelID = -1;
    protected int       m_iChannelNumber    = -1;
    protected int       m_iTeam1Count       = 0;
    protected int       m_iTeam2Count       = 0;
    protected bool      m_bCanEnter         = true;

    protected EventDelegate     m_vOnSelectDelegate;

    public TM_ChannelItemCtrl()
    {
    }

    public void ResetITEM(int iChannelNumber, int iTeam1, int iTeam2, bool bCanEnter, int CurrentChannelID, EventDelegate vSelectDelegate = null)
    {
        m_iCurrentChannelID = CurrentChannelID;
        m_vOnSelectDelegate = vSelectDelegate;

        m_iChannelNumber = iChannelNumber;
        m_iTeam1Count = iTeam1;
        m_iTeam2Count = iTeam2;
        m_bCanEnter   = bCanEnter;

        // 채널 셋팅
        ResetChannelINFO();
    }

    private void ResetChannelINFO()
    {
        UILabel vLabel = GetItemLabel(TM_ChannelItemLabelType.channel_number);
        if (null != vLabel)
        {
            // Only the remainder by 100000 is shown, so channel 300012 displays as 12.
            ResetFormatKEY(vLabel, "text_key_ui_world_local_format", m_iChannelNumber % 100000);

            // Team counts are appended only when team 2 is below 255; counts 3 and 4 add " [3:4]".
            if(m_iTeam2Count < 255)
            {
                string strCount = " [" + m_iTeam1Count.ToString() + ":" + m_iTeam2Count.ToString() + "]";
                vLabel.text += strCount;
            }

            if (!m_bCanEnter)
            {
                // The NGUI color tag paints the whole label red, counts included.
                vLabel.text = "[FF0000FF]" + vLabel.text + "[-]";
            }
        }
    }

    private UILabel GetItemLabel(TM_ChannelItemLabelType eTYPE)
    {
        // Returns null when the label array is missing or too short for the type.
        return (null != m_vItemLabels && (int)eTYPE < m_vItemLabels.Length) ? m_vItemLabels[(int)eTYPE] : null;
    }

    public void DoSelectITEM(bool isSelect)
    {
        m_vSelect.SetActive(isSelect);
    }

    public void OnSelectITEM()
    {
        if (null == m_vOnSelectDelegate)
            return;

        // Overwrites the delegate's first parameter with this item, so the delegate needs at least
        // one parameter.
        m_vOnSelectDelegate.parameters[0] = new EventDelegate.Parameter(this);
        m_vOnSelectDelegate.Execute();
    }

    public void OnChangeChannel(TM_SceneLoader vSceneLoader)
    {
        if (null == vSceneLoader)
            return;

        // Refuses the current channel and, unlike the list's own change call, a channel that
        // cannot be entered.
        if (m_iCurrentChannelID == m_iChannelNumber || false == m_bCanEnter)
            return;

        TM_NetworkCtrl vNetCTRL = TM_ResMGR.a_inst.a_vNetworkCtrl;

        TM_Session vSession = vNetCTRL.GetHost(GROUP_TYPE.GAME_ROOM);
        if (null == vSession)
            return;

        // 채널 변경 메시지 보내기
        vSession.SendCS_CHANGEGROUP_REQ(m_iChannelNumber, TM_ResMGR.a_inst.a_iCurrentStageID, 0L);
    }
    # region Channel
    public int a_iChannelNumber { get { return m_iChannelNumber; } }
    #endregion Channel
}
