/*
 * Drives the guild plunder screen, which has three grids: territory area items, a paged guild
 * ranking for the selected area, and a live battle summary. OnTerritoryInfoResponse builds the
 * area items, picks the selected one and requests its ranking page. The ranking response is cached
 * in m_vRankingDATA and triggers a battle-info request over the chat channel session.
 * FillRankingItemINFO_Select builds the ranking rows once per cached response, then refreshes
 * attack and defence counts and area warnings on each ack. FillRankingItemINFO_Ing rebuilds and
 * sorts the summary grid, and selecting an area or turning a page clears the ranking rows and
 * requests them again.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Guild Plunder Mgr Ctrl")]
//
// 길드 약탈 UI에 대한 컨트롤러
//
public class TM_GuildPlunderMgrCtrl : TM_SimpleComp {
    /////////////////////////////////////////////////////////////////////////
    //
    // Variable
    //
    // { 멤버
    // Data
    protected TM_GuildTerritoryAreaItemCtrl         m_vCurrSelectedArea         = null;
    /// <summary>
    /// Tab currently shown. OnClickTabBtn ignores clicks on this value, and the public property
    /// changes it without refreshing anything.
    /// </summary>
    protected TM_PlunderMgrTabType                  m_eCurrentTabType           = TM_PlunderMgrTabType.select;
    /// <summary>
    /// Zero-based ranking page. It is sent to the ranking request as is and displayed plus one.
    /// </summary>
    protected int                                   m_iCurrentPage              = 0;
    /// <summary>
    /// Rows per ranking page as OnClickPageBtn assumes it: a page holding fewer rows than this is
    /// treated as the last.
    /// </summary>
    protected const int                             m_iMAXITEMCOUNT             = 20;
    protected TM_GuildTerritoryRankingDATA[]        m_vRankingDATA              = null;
    /// <summary>
    /// Set to false on each ranking response. FillRankingItemINFO_Select builds the ranking rows
    /// only while it is false and then sets it, so later battle-info acks only refresh counts.
    /// </summary>
    protected bool                                  m_bDATACheck                = false;
    /// <summary>
    /// Nonzero target states gathered from the area items. Compare matches them against plunder
    /// stage IDs and orders the player's own rows by their position in this list.
    /// </summary>
    protected List<int>                             m_vPlunderAreaList          = new List<int>();

    // drag scroll view
    [SerializeField] protected UIPanel		        m_vAreaPanel;		// panel
	[SerializeField] protected UIScrollView			m_vAreaScrollView;	// scroll view
	[SerializeField] protected UIGrid			    m_vAreaGrid;		// grid

    [SerializeField] protected UIScrollView			m_vRightScrollView;	// scroll view
	[SerializeField] protected UIGrid			    m_vRightGrid;       // grid

    [SerializeField] protected UIScrollView 	    m_vSubScrollView;   // scroll view
    [SerializeField] protected UIGrid       	    m_vSubGrid;         // grid

    [SerializeField] protected UILabel              m_vPageLabel;       // 페이지 라벨
    // }

    /////////////////////////////////////////////////////////////////////////
    //
    // Method
    //
    // { API FUNC
    public void OnTerritoryInfoResponse(TM_GuildTerritoryMapData[] vDATAs)
    {
        if (vDATAs == null) return;

        // Areas are built first because the ranking request reads the area chosen while building
        // them, and it returns early if none was chosen.
        DoEntryAreaItem(vDATAs);
        OnTerritoyRankingList();
    }
    // }

    // { 초기화
    /// <summary>
    /// 영토 지역6개
    /// </summary>
    public void DoClearAreaList()
    {
        // Grid 클리어
        List<Transform> grid_child = m_vAreaGrid.GetChildList();
        foreach (Transform item in grid_child)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
        }
    }

    /// <summary>
    /// 영토 구역 6개 데이터
    /// </summary>
    /// <param name="vDATAs"></param>
    private void DoEntryAreaItem(TM_GuildTerritoryMapData[] vDATAs)
    {
        // With a nonempty array the previous selection is dropped, so the loop below can pick a
        // new one.
        if (vDATAs != null && 0 < vDATAs.Length)
        {
            m_vCurrSelectedArea = null;
        }

        List<int> Temp = new List<int>();
        for (int i = 0; i < vDATAs.Length; ++i)
        {
            // Item 생성
            GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_territory_area_item", m_vAreaGrid.transform, i.ToString());
            if (null == vObj) continue;

            TM_GuildTerritoryAreaItemCtrl vCTRL = vObj.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == vCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
            }
            else
            {
                // 처음 진입시 View 활성화
                if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null ? i == 0 : TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID == (i + 1) && m_vCurrSelectedArea == null)
                    m_vCurrSelectedArea = vCTRL;

                // The selection above and the highlight here treat the stored territory ID as a
                // 1-based position. With no config, the first item wins; otherwise the item at
                // index ID-1 wins, e.g. stored ID 3 selects index 2. Because && binds tighter than
                // ?:, the m_vCurrSelectedArea == null test applies only in the config branch.
                vCTRL.OnSelectNotify(TM_AccountMGR.a_inst.a_vTerritoryConfig == null ? (i == 0) : (TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID == (i + 1)));
                // The item reports clicks back to OnItemSelect through a delegate bound by method
                // name.
                vCTRL.ResetITEM(vDATAs[i], CreateEventDelegate(this, "OnItemSelect"));

                // A target state of 0 is left out of the plunder area list.
                if( vCTRL.GetTargetState() != 0)
                {
                    Temp.Add(vCTRL.GetTargetState());
                }
            }
        }

        // The list is replaced rather than appended, so it reflects only the latest build.
        m_vPlunderAreaList = Temp;

        // Runs after the loop so the scroll offset is applied once, for whichever item was
        // selected.
        CheckTerritoryItem();

        m_vAreaGrid.repositionNow = true;
    }

    // 길드 영토 지역중 선택할 지역이 영토 5에 있을시, 드래그 스크롤 뷰 설정
    private void CheckTerritoryItem()
    {
        if(TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
            return;

        // Converts the 1-based stored ID to a zero-based row index.
        int nTerritoryID = TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID - 1;

        // Rows at indices 0 to 3 need no scroll. From index 4 the view is shifted by whole cells,
        // e.g. stored ID 6 gives index 5 and a shift of two cell heights.
        if (nTerritoryID > 3)
        {
            float nShiftValue = m_vAreaGrid.cellHeight * (nTerritoryID - 3);            
            
            m_vAreaScrollView.transform.localPosition = new Vector3(0.0f, nShiftValue, 0.0f);
            // The clip offset moves opposite to the scroll view transform, which scrolls the
            // content while the panel's visible area stays in place.
            m_vAreaPanel.clipOffset = new Vector2(0.0f, -nShiftValue);
        }
    }
        
    private void OnItemSelect(TM_GuildTerritoryAreaItemCtrl vItemCTRL)
    {
        // Clicking the already selected item does nothing, so no duplicate ranking request is
        // sent.
        if( null == vItemCTRL || m_vCurrSelectedArea == vItemCTRL )
            return;

        // 선택된 Item 참조
        m_vCurrSelectedArea = vItemCTRL;
        // A newly selected area always starts at its first ranking page.
        m_iCurrentPage = 0;

        // The config is created on demand so the choice survives into the next area build, which
        // reads a_iAlongTerritoryID.
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();

        // Stores the area's data ID. DoEntryAreaItem later compares this with index + 1, so area
        // IDs are expected to equal their 1-based positions.
        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID = vItemCTRL.a_vDATA.a_iID;

        // 전부 순회하며 현재 선택된 ITEM만 선택 상태가 되도록
        List<Transform> grid_child = m_vAreaGrid.GetChildList();
        // Every area item is re-notified so that only the clicked one ends up selected.
        foreach (Transform item in grid_child)
        {
            TM_GuildTerritoryAreaItemCtrl vCTRL = item.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == vCTRL)
                continue;
            
            vCTRL.OnSelectNotify(vCTRL == vItemCTRL);
        }
        OnTerritoyRankingList();
    }



    // 랭킹 리스트 조회
    private void OnTerritoyRankingList()
    {
        if (null == m_vCurrSelectedArea)
        {
            return;
        }

        // The label shows the 1-based page, e.g. m_iCurrentPage 0 displays 1.
        ResetFormatKEY( m_vPageLabel, "text_key_ui_format_val", m_iCurrentPage + 1 );

        // Old rows are cleared before the request, so the grid stays empty until
        // FillRankingItemINFO_Select adds rows from the response.
        DoPlunderClearList();

        // Sends the area ID as a byte together with the page. The result comes back to
        // OnTerritoryRankingListResponse.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYRANK((byte)m_vCurrSelectedArea.a_vDATA.a_iID, m_iCurrentPage, CreateEventDelegate(this, "OnTerritoryRankingListResponse")));
    }

    public void DoPlunderClearList()
    {
        // Grid 클리어
        List<Transform> grid_child = m_vRightGrid.GetChildList();
        foreach (Transform item in grid_child) {
            TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
        }
    }

    private void ResetScrollView(UIScrollView vScrollView, UIGrid vGrid)
    {
        // Zeroing the transform and the clip offset together returns the view to its start before
        // the grid repositions.
        vScrollView.transform.localPosition = Vector3.zero;

        UIPanel vPanel = vScrollView.GetComponent<UIPanel>();
        if( vPanel != null )
        {
            vPanel.clipOffset = Vector2.zero;
        }

        vGrid.repositionNow = true;
    }

    // 마이 길드 Custom Entry
    private void MyPlunderEntryItem(TM_GuildTerritoryRankingDATA[] vDATAs)
    {
        // Makes rows only for entries whose guild name equals the player's guild, so those rows
        // are created before any other. A repeated name gets a row each time.
        for(int i = 0; i < vDATAs.Length; ++i)
        {
            if (vDATAs[i].a_strGuildName != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName)
                continue;

            GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_info_set", m_vRightGrid.transform);
            if (null == vObj)
                continue;

            TM_PlunderRankingItemCtrl vCTRL = vObj.GetComponent<TM_PlunderRankingItemCtrl>();

            if (null == vCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
            }
            else
            {
                vCTRL.ResetITEM(vDATAs[i], m_vCurrSelectedArea);
            }
        }
    }

    /// <summary>
    /// 길드 약탈점령 정보 Entry
    /// </summary>
    /// <param name="vDATAs"></param>
    private void DoPlunderEntryList(TM_GuildTerritoryRankingDATA[] vDATAs)
    {
        // Adds nothing when there is no cached ranking or no selected area, since every row is
        // given the selected area.
        if (vDATAs == null || m_vCurrSelectedArea == null)
            return;

        // 마이 길드 Custom Entry
        MyPlunderEntryItem(vDATAs);

        // 타 길드 Entry
        for ( int i = 0; i < vDATAs.Length; ++i)
        {
            // Own-guild entries were already added, so they are skipped here.
            if (vDATAs[i].a_strGuildName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName)
                continue;

            GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_info_set", m_vRightGrid.transform);
            if (null == vObj)
                continue;

            TM_PlunderRankingItemCtrl vCTRL = vObj.GetComponent<TM_PlunderRankingItemCtrl>();

            if (null == vCTRL) {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
            }
            else {
                vCTRL.ResetITEM(vDATAs[i], m_vCurrSelectedArea);
            }
        }
        
        ResetScrollView(m_vRightScrollView, m_vRightGrid);
    }

    /// <summary>
    /// 선수 정복 아이템 정보 갱신
    /// </summary>
    /// <param name="vMSG">서버 정보</param>
    public void FillRankingItemINFO_Select(M4NetCommon.CS_GUILDBATTLEINFO_ACK vMSG)
    {
        // Entry
        if (!m_bDATACheck)
            DoPlunderEntryList(m_vRankingDATA);

        // Item count update
        List<Transform> grid_child = m_vRightGrid.GetChildList();
        foreach (Transform item in grid_child)
        {
            TM_PlunderRankingItemCtrl vCTRL = item.GetComponent<TM_PlunderRankingItemCtrl>();
            if (null == vCTRL) continue;

            bool isEnemyAttack = false;
            // The ack holds parallel lists read by the same index. The loop bound comes from
            // lstGuildNo, and the other lists are indexed with it.
            for (int i = 0; i < vMSG.lstGuildNo.Count;i++)
            {
                // A row matches an entry only when both the guild name and the plunder stage ID
                // agree, and the first match is used.
                if (vCTRL.a_strGuildName != vMSG.lstGuildName[i] || vCTRL.a_vStageData.a_vDATA.a_iPlunderStageID != vMSG.lstTerritory[i])
                    continue;

                isEnemyAttack = true;
                // The third argument is true only when the attack count is above zero.
                vCTRL.ResetAddINFO(vMSG.lstAtkCount[i], vMSG.lstDefCount[i], (vMSG.lstAtkCount[i] > 0) ? true : false);
                break;
            }

            // Rows with no matching entry get -1 counts and no attack flag.
            if(!isEnemyAttack)
                vCTRL.ResetAddINFO(-1, -1, false);
        }

        // Area warnings are refreshed on every ack, not only the first.
        OnActiveAreaWarning(vMSG);

        m_bDATACheck = true;
    }
    
    // 약탈 경고 활성화
    private void OnActiveAreaWarning(M4NetCommon.CS_GUILDBATTLEINFO_ACK vMSG)
    {
        // 길드 영토 Item 순회
        List<Transform> grid_child = m_vAreaGrid.GetChildList();
        foreach (Transform item in grid_child)
        {
            TM_GuildTerritoryAreaItemCtrl vCTRL = item.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == vCTRL || vCTRL.a_vDATA == null) continue;

            bool isEnemyAttack = false;
            // 길드 약탈 점령 정보 순회
            for ( int i = 0; i < vMSG.lstTerritory.Count; i++)
            {
                // An area warns when any entry for its plunder stage names the player's guild with
                // a positive attack count. The loop does not stop, but later entries cannot clear
                // a match.
                if( vCTRL.a_vDATA.a_iPlunderStageID == vMSG.lstTerritory[i] && vMSG.lstAtkCount[i] > 0 && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName == vMSG.lstGuildName[i])
                {
                    isEnemyAttack = true;
                }
            }

            // Warning 표시
            vCTRL.OnPlunderWarningNotify(isEnemyAttack);
        }
    }

    private void DoPlunderPresentClearList()
    {
        // Grid 클리어
        List<Transform> grid_child = m_vSubGrid.GetChildList();
        foreach (Transform item in grid_child)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
        }
    }

    /// <summary>
    /// 약탈점령현황 정보 갱신
    /// </summary>
    /// <param name="vMSG">서버에서 보내온 정보</param>
    public void FillRankingItemINFO_Ing(M4NetCommon.CS_GUILDBATTLEINFO_ACK vMSG)
    {
        // Own-guild entries are added first (action 0) and all other guilds second (action 1).
        AddPlunderINFO(vMSG, 0);
        AddPlunderINFO(vMSG, 1);

        // Compare becomes the summary grid's custom sort delegate.
        m_vSubGrid.onCustomSort = Compare;

        ResetScrollView(m_vSubScrollView, m_vSubGrid);
    }

    protected void AddPlunderINFO(M4NetCommon.CS_GUILDBATTLEINFO_ACK vMSG, byte btAction)
    {
        // 길드 Item 순회
        for (int i = 0; i < vMSG.lstGuildName.Count; i++)
        {
            // Action 0 keeps only the player's guild and action 1 only the other guilds. Any other
            // value filters nothing.
            switch (btAction)
            {
                // 내꺼만
                case 0:
                    if (vMSG.lstGuildName[i] != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName)
                        continue;
                    
                    break;
                // 내꺼 빼고
                case 1:
                    if (vMSG.lstGuildName[i] == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName)
                        continue;
                    break;
            }

            GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/ui_guild_plunder_present_item", m_vSubGrid.transform);
            if (null == vObj)
                continue;

            TM_PlunderRankingItemCtrl vCTRL = vObj.GetComponent<TM_PlunderRankingItemCtrl>();

            if (null == vCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
            }
            else {
                // GetAreaNameKey passes the area item for the entry's plunder stage, or null when
                // none matches.
                vCTRL.ResetITEM(GetAreaNameKey(vMSG.lstTerritory[i]), vMSG.lstGuildNo[i], vMSG.lstGuildName[i], vMSG.lstSymbol[i], vMSG.lstTerritory[i], vMSG.lstAtkCount[i], vMSG.lstDefCount[i]);

                // When the row carries the entry's guild name, it copies the guild point total
                // from the area item whose ID matches the row's stage data. Compare sorts on this
                // value.
                if (vMSG.lstGuildName[i] == vCTRL.a_strGuildName)
                {
                    List<Transform> grid_child = m_vAreaGrid.GetChildList();
                    foreach (Transform item in grid_child)
                    {
                        TM_GuildTerritoryAreaItemCtrl territoryItem = item.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
                        if (null == territoryItem) continue;

                        if (territoryItem.a_vDATA.a_iID == vCTRL.a_vStageData.a_vDATA.a_iID)
                        {
                            vCTRL.a_lGuildPoint = territoryItem.a_vDATA.a_lMyGuildTerritoryPoint;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Player's guild rows come first. Among them, areas earlier in the plunder area list come
    /// first, then lower guild points, lower area ID and fewer members.
    /// </summary>
    public int Compare(Transform vITEM1, Transform vITEM2)
    {
        // 길드 약탈점령현황 아이템
        TM_PlunderRankingItemCtrl vSrc1 = vITEM1.GetComponent<TM_PlunderRankingItemCtrl>();
        TM_PlunderRankingItemCtrl vSrc2 = vITEM2.GetComponent<TM_PlunderRankingItemCtrl>();

        // Items without a ranking controller compare as equal.
        if (null == vSrc1 || null == vSrc2)
            return 0;
        
        int i_Out = 0;

        // '내만' 비교
        bool bMy1 = vSrc1.a_strGuildName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
        bool bMy2 = vSrc2.a_strGuildName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
        if (bMy1 != bMy2)
        {
            return bMy1 ? -1 : 1;
        }
        // Two rows of other guilds compare as equal and get no further ordering.
        if (!bMy1)
            return 0;

        // The first list area that only one of the two rows is on puts that row first, e.g. with
        // list [12, 15] and rows on 15 and 12, the row on 12 sorts first. If both rows are on the
        // same list area, the loop stops and the later keys decide.
        for (int i = 0; i < m_vPlunderAreaList.Count; ++i)
        {
            bool bArea1 = vSrc1.a_vStageData.a_vDATA.a_iPlunderStageID == m_vPlunderAreaList[i];
            bool bArea2 = vSrc2.a_vStageData.a_vDATA.a_iPlunderStageID == m_vPlunderAreaList[i];
            if (bArea1 != bArea2)
                return bArea1 ? -1 : 1;
            if (bArea1)
                break;
        }

        // 영토 점수
        i_Out      = vSrc1.a_lGuildPoint.CompareTo(vSrc2.a_lGuildPoint);
        // Ascending order, so the lower point total sorts first.
        if (0 != i_Out)
            return i_Out;

        // 영토 일련번호
        i_Out      = vSrc1.a_vStageData.a_vDATA.a_iID.CompareTo(vSrc2.a_vStageData.a_vDATA.a_iID);
        if (0 != i_Out)
            return i_Out;

        // 참가 인원
        i_Out      = vSrc1.a_iMemberCount.CompareTo(vSrc2.a_iMemberCount);
        if (0 != i_Out)
            return i_Out;

        return 0;
    }

    /// <summary>
    /// Returns the area item whose plunder stage ID equals iStageID, or null. Items without data
    /// are skipped.
    /// </summary>
    private TM_GuildTerritoryAreaItemCtrl GetAreaNameKey(int iStageID)
    {
        List<Transform> grid_child = m_vAreaGrid.GetChildList();
        foreach (Transform item in grid_child)
        {
            TM_GuildTerritoryAreaItemCtrl vCTRL = item.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == vCTRL || vCTRL.a_vDATA == null) continue;

            if (vCTRL.a_vDATA.a_iPlunderStageID == iStageID)
            {
                return vCTRL;
            }
        }
        return null;
    }
    // }

    /////////////////////////////////////////////////////////////////////////
    //
    // Event handler
    //
    private void OnTerritoryRankingListResponse(TM_GuildTerritoryRankingDATA[] vDATAs, int iPage, int iSecond)
    {
        // Cleared before the empty check, so even an empty response lets the next ack rebuild
        // rows.
        m_bDATACheck = false;

        // An empty page keeps the previous cached data and sends no battle-info request.
        if (vDATAs == null || vDATAs.Length == 0) return;

        m_vRankingDATA = vDATAs;

        // Each non-empty ranking page triggers a fresh battle-info request.
        SendPlunderPresent();
    }

    public void SendPlunderPresent()
    {
        // The request goes out only when a chat channel session exists, but the summary grid is
        // cleared either way.
        TM_Session session = CheckSession(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
        if (session != null)
        {
            session.SendCS_GUILDBATTLEINFO_REQ();
        }
        DoPlunderPresentClearList();
    }
    // TAB 버튼 클릭했을때
    public void OnClickTabBtn ( TM_IndexCtrl vCtrl )
    {
        // A null sender or a click on the current tab is ignored.
        if (null == vCtrl || (int)m_eCurrentTabType == vCtrl.a_iIndex)
            return;
        
        m_eCurrentTabType = (TM_PlunderMgrTabType)vCtrl.a_iIndex;
        switch(m_eCurrentTabType)
        {
            // 진행중인 약탈 정보
            case TM_PlunderMgrTabType.select:
                // Switching back to the select tab hands the reset to the current UI's
                // ResetPlunderMGR.
                TM_UIBase.a_vCurrentUI.ResetPlunderMGR();
                break;

            // 플레이중인 길드 정보
            case TM_PlunderMgrTabType.ing:
                // The summary grid is cleared here and again inside SendPlunderPresent.
                DoPlunderPresentClearList();
                SendPlunderPresent();
                break;

            default:
                break;
        }
    }

    public void OnClickPageBtn(TM_IndexCtrl vCtrl)
    {
        if (null == vCtrl)
            return;

        switch((TM_PlunderDirectionType)vCtrl.a_iIndex)
        {
            // 이전 버튼 클릭시
            case TM_PlunderDirectionType.left:
                // 첫페이지 일때
                if(m_iCurrentPage <= 0)
                {
                    // On page 0 the previous button only shows a message and sends no request.
                    TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_first_page"), new string[] { "text_key_ui_ok" }, null);
                    return;
                }
                else
                {
                    --m_iCurrentPage;
                }
                break;

            // 다음 버튼 클릭시
            case TM_PlunderDirectionType.right:
                // 마지막 페이지 일때
                List<Transform> List = m_vRightGrid.GetChildList();
                // The right grid holds the current page's rows, so fewer than 20 means this is the
                // last page. For example, 13 rows block the next button while 20 allow it.
                if (List.Count < m_iMAXITEMCOUNT)
                {
                    TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" }, null);
                    return;
                }
                else
                {
                    ++m_iCurrentPage;
                }
                break;
        }

        // Reached only when the page changed, and reloads the ranking for the new page.
        OnTerritoyRankingList();
    }
    // }

    /////////////////////////////////////////////////////////////////////////
    //
    public TM_PlunderMgrTabType a_eCurrentTabType
    {
        get
        {
            return m_eCurrentTabType;
        }
        set
        {
            // Setting the tab here does not clear or reload any grid.
            m_eCurrentTabType = value;
        }
    }
}
