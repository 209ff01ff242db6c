/*
 * Pages through the guild ranking of one territory map. ResetTabView starts at page 0 and requests
 * it. The response callback stores the page the server returned, shows it as a 1-based number and
 * rebuilds the guild rows. The prev and next handlers move one page and request again, and a page
 * holding fewer than 20 rows is treated as the last one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

internal class TM_GuildTerritoryRank : TM_GuildPopupTabView
{
    /// <summary>
    /// Zero-based page; the server's reply overwrites it.
    /// </summary>
    protected int                           m_iRankingPage      = 0;

    [SerializeField]
    protected UIPanel                       m_vPanel;
    [SerializeField]
    protected UIScrollView                  m_vScrollView;
    [SerializeField]
    protected UIGrid                        m_vGrid;
    [SerializeField]
    protected UILabel                       m_vPageLabel;

    private const string                    m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_list_item";
    
    public TM_GuildTerritoryRank()
    {
    }

    public override void ResetTabView(object vParent)
    {
        base.ResetTabView(vParent);

        m_iRankingPage  = 0;

        DoRequestRankingList();
    }

    void DoRequestRankingList()
    {
        TM_GuildTerritoryStateMgrCtrl vTerritoryStateCTRL = m_vParent as TM_GuildTerritoryStateMgrCtrl;
        // Nothing is requested unless the parent is a territory state controller.
        if (null == vTerritoryStateCTRL)
        {
            return;
        }
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYRANK((byte)vTerritoryStateCTRL.a_vMapDATA.a_iID, m_iRankingPage,
                                                                                              CreateEventDelegate(this, "OnTerritoryRankingListResponse")));
    }

    void OnTerritoryRankingListResponse(TM_GuildTerritoryRankingDATA[] vDATAs, int iPage, int iSecond)
    {
        // The page from the reply wins over the locally stepped value; page 0 displays as 1.
        m_iRankingPage  = iPage;
        ResetFormatKEY(m_vPageLabel, "text_key_ui_format_val", new object[] { (iPage + 1)});
        DoClearList();
        // An empty or null reply still updates the page label and leaves the grid empty.
        if (null == vDATAs || 0 >= vDATAs.Length) 
        {
            return;
        }
        DoEntryList(vDATAs);
    }

    private void DoClearList()
    {
        List<Transform> vTransformList  = m_vGrid.GetChildList();

        foreach (Transform vTransform in vTransformList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTransform.gameObject);
        }
    }

    void DoEntryList(TM_GuildTerritoryRankingDATA[] vDATAs)
    {
        for (int i = 0; i < vDATAs.Length; ++i)
        {
            GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vGrid.transform, i.ToString());

            if (null == vObject)
            {
                continue;
            }

            TM_GuildListItemCtrl vListItemCTRL = vObject.GetComponent<TM_GuildListItemCtrl>();

            if (null == vListItemCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
            }
            else
            {
                TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                // The ranking record is handed over first; ResetITEM then gets only its guild
                // number and the guild UI's current view.
                vListItemCTRL.SetGuildTerriRankData(vDATAs[i], false);
                vListItemCTRL.ResetITEM(TM_GuildListItemType.TerriRankingState, vDATAs[i].a_iGuildNo, vGuildUI.a_vCurrView, null); 
            }
        }
        m_vScrollView.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset = new Vector2(0f, 0f);

        m_vScrollView.ResetPosition();

        m_vGrid.repositionNow = true;
    }

    public void OnRankingPrevPage()
    {
        // On page 0 a message replaces the request.
        if (0 == m_iRankingPage)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_ui_rank_first_page"),
                                              new string[] { "text_key_ui_ok" },
                                              null,
                                              true
                                              );
            return;
        }

        // Page 3 becomes 2; Max keeps the result at 0 or above.
        m_iRankingPage = System.Math.Max(0, m_iRankingPage -= 1);
        DoRequestRankingList();
    }

    public void OnRankingNextPage()
    {
        // Fewer than 20 rows currently shown means the last page was reached; with a missing grid
        // the check is skipped and the next page is requested.
        if (null != m_vGrid && 20 > m_vGrid.GetChildList().Count)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_ui_rank_last_page"),
                                              new string[] { "text_key_ui_ok" },
                                              null,
                                              true
                                              );
            return;
        }

        // Stepped before the request; the reply confirms or replaces the number.
        ++m_iRankingPage;
        DoRequestRankingList();
    }
}
