/*
 * Builds a scrolling channel list from a game room list message, highlights the current channel
 * and sends a change request for another one. ResetChannelCtrl adds one item per group, lays out
 * the wrap content and, a frame later, highlights and centers the current channel. Each item
 * reports clicks to OnSelectITEM, which moves the highlight and stores m_vSelectChannel;
 * OnChangeChannel sends a request only for a channel other than the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;
using M4NetCommon;

[AddComponentMenu("TMComponent/Channel Change Ctrl")]
public class TM_ChannelChangeCtrl : TM_SimpleComp
{
    /// <summary>
    /// Highlighted item; null until UpdateList finds the current channel or the user clicks one.
    /// </summary>
    protected TM_ChannelItemCtrl m_vSelectChannel = null;

    [SerializeField] protected UIScrollView     m_vScrollView = null;
    [SerializeField] protected UIWrapContent    m_vWrapContent = null;
    [SerializeField] protected UICenterOnChild m_vCenterOnChild = null;

    /// <summary>
    /// Set before the items are created so each item receives the current channel.
    /// </summary>
    protected int m_iCurrentChannelID = -1;

    public TM_ChannelChangeCtrl()
    {
    }

    # region Channel
    public void ResetChannelCtrl(CS_GAMEROOMLIST_ACK vMSG, int iCurrentChannelId)
    {
        // The group, team and can-enter lists are read at the same index, and the group count
        // drives the loop.
        int iStageCount = vMSG.lstGroup.Count;

        m_iCurrentChannelID = iCurrentChannelId;

        for (int i=0;i< iStageCount;i++)
        {
            AddITEM(i, vMSG.lstGroup[i], vMSG.lstTeam1[i], vMSG.lstTeam2[i], vMSG.lstCanEnter[i]);
        }

        // Sorts and then wraps so the new children get their positions in the scroll view.
        m_vWrapContent.SortBasedOnScrollMovement();
        m_vWrapContent.WrapContent();

        StartCoroutine(UpdateList(iCurrentChannelId));
    }

    private IEnumerator UpdateList(int iCurrentChannelID)
    {
        // 리스트가 모두 생성될 때까지 기다립니다.
        yield return new WaitForEndOfFrame();

        // Children without an item component are skipped; only items matching the current channel
        // are highlighted.
        for (int i = 0; i < m_vWrapContent.transform.childCount; i++)
        {
            Transform vItem = m_vWrapContent.transform.GetChild(i);

            TM_ChannelItemCtrl vItemCtrl = (null == vItem) ? null : vItem.GetComponent<TM_ChannelItemCtrl>();
            if (null == vItemCtrl)
                continue;

            if (vItemCtrl.a_iChannelNumber == iCurrentChannelID)
            {
                vItemCtrl.DoSelectITEM(true);
                m_vSelectChannel = vItemCtrl;
                // Scrolls the list so the current channel is centered.
                m_vCenterOnChild.CenterOn(vItem); 
            }
            else
            {
                vItemCtrl.DoSelectITEM(false);
            }
        }
    }

    private void AddITEM(int iIndex, int iChannelID, int iTeam1, int iTeam2, bool bCanEnter)
    {
        // Each item is named after its list index.
        GameObject vChannel = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_channel_item", m_vWrapContent.transform, iIndex.ToString());
        if (null == vChannel)
            return;

        TM_ChannelItemCtrl vItemCtrl = vChannel.GetComponent<TM_ChannelItemCtrl>();
        if (null == vItemCtrl)
        {
            // Destroys a created object that lacks the item component, so it does not stay in the
            // list.
            TM_UIBase.a_vCurrentUI.DestroyUI(vChannel);
            return;
        }

        // item 셋팅
        vItemCtrl.ResetITEM(iChannelID, iTeam1, iTeam2, bCanEnter, m_iCurrentChannelID, CreateEventDelegate(this, "OnSelectITEM"));
    }

    private void OnSelectITEM(TM_ChannelItemCtrl vSelectITEM)
    {
        // Ignores a null item and a click on the item already highlighted.
        if (null == vSelectITEM || m_vSelectChannel == vSelectITEM)
            return;

        for (int i = 0; i < m_vWrapContent.transform.childCount; i++)
        {
            Transform vItem = m_vWrapContent.transform.GetChild(i);

            TM_ChannelItemCtrl vItemCtrl = (null == vItem) ? null : vItem.GetComponent<TM_ChannelItemCtrl>();
            if (null == vItemCtrl)
                continue;

            // Compares references, so only the clicked item is highlighted and every other item is
            // cleared.
            if(((object)vSelectITEM).Equals(vItemCtrl))
            {
                vItemCtrl.DoSelectITEM(true);
                m_vSelectChannel = vItemCtrl;
            }
            else
            {
                vItemCtrl.DoSelectITEM(false);
            }
        }
    }

    public void OnChangeChannel(TM_SceneLoader vSceneLoader)
    {
        if (null == vSceneLoader || null == m_vSelectChannel)
            return;

        // Nothing is sent when the selection is still the current channel.
        if (m_iCurrentChannelID == m_vSelectChannel.a_iChannelNumber)
            return;

        TM_NetworkCtrl vNetCTRL = TM_ResMGR.a_inst.a_vNetworkCtrl;

        TM_Session vSession = vNetCTRL.GetHost(GROUP_TYPE.GAME_ROOM);
        if (null == vSession)
            return;

        // 채널 변경 메시지 보내기
        vSession.SendCS_CHANGEGROUP_REQ(m_vSelectChannel.a_iChannelNumber, TM_ResMGR.a_inst.a_iCurrentStageID, 0L);
    }

    public void OnDestroyCTRL()
    {
        TM_UIBase.a_vCurrentUI.CloseChannelPopup();
    }
    #endregion
}
