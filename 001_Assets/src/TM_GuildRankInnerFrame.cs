/*
 * Shows the guild ranking one page at a time, together with the player's guild symbol, rank and
 * honor, and a countdown to the next ranking refresh. ResetInnerFrame requests the page in
 * m_iCurrentPage. OnRankResponse then fills the header labels and rebuilds the grid. Update counts
 * m_fRefreshTime down every frame and redraws the timer. The paging methods move m_iCurrentPage by
 * one and request again through the same response path.
 */
using UnityEngine;
using System;

[AddComponentMenu("")]
public class TM_GuildRankInnerFrame : TM_GuildViewInnerFrameBase
{
    /// <summary>
    /// The values index m_vLabels, so the serialized label array must follow this order. Count is
    /// not a label.
    /// </summary>
    protected enum TM_RankingFrameLabel
    {
        GuildName,
        GuildRank,
        GuildHonor,
        MyHonor,
        RefreshTime,
        RankingPage,
        Count
    }

    /// <summary>
    /// Zero-based page number. It is not reset in ResetInnerFrame, so reopening the frame requests
    /// the page last viewed.
    /// </summary>
    protected int                                           m_iCurrentPage      = 0;
    /// <summary>
    /// Seconds left until the ranking refresh. It is a float so Update can subtract Time.deltaTime.
    /// </summary>
    protected float                                         m_fRefreshTime;

    [SerializeField]
    protected UIPanel                                       m_vPanel            = null;

    [SerializeField]
    protected UIScrollView                                  m_vScrollView       = null;

    [SerializeField]
    protected UIGrid                                        m_vGrid             = null;

    /// <summary>
    /// Index 0 is the sprite badge used for ranks under 4, and index 1 is the numeric rank. Only
    /// one of them is active.
    /// </summary>
    [SerializeField]
    protected GameObject[]                                  m_vRankTop3orUnder;

    /// <summary>
    /// Index 0 shows the mark and index 1 the frame; each takes a sprite and a color.
    /// </summary>
    [SerializeField]
    protected UISprite[]                                    m_vSymbol;

    [SerializeField]
    protected UILabel[]                                     m_vLabels;

    private const string                                    m_strGuildRankItem  = "Prefabs/UI/Guild/ui_guild_list_item";

    #region For Base
    public override void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        base.ResetInnerFrame(vParentView);

        if (null == m_vParentView || null == a_vGUILD)
            return;

        m_fRefreshTime                          = a_vGUILD.a_iRefreshTime;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_RANK(m_iCurrentPage, CreateEventDelegate(this, "OnRankResponse")));
    }

    protected override void Update()
    {
        base.Update();

        // Counts down only while time remains. The clamp makes the last redraw show zero, after
        // which the countdown stops.
        if (0f < m_fRefreshTime)
        {
            m_fRefreshTime                      -= Time.deltaTime;
            m_fRefreshTime                      = Math.Max(0f, m_fRefreshTime);
            UpdateRefreshTime();
        }
    }
    #endregion

    #region on response
    private void OnRankResponse(TM_GuildRankingDATA[] vRankDATA, int iGuildRank, int iGuildHonor, int iMyHonor, int iSecond, int iMemberCount)
    {
        // The seconds value from the server restarts the countdown.
        m_fRefreshTime                          = iSecond;
        ResetSymbol();
        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.GuildName], 
                       "text_key_ui_format_val", a_vGUILD.a_strGuildName);

        ResetGuildRankingInfoLabels(iGuildRank, iGuildHonor, iMyHonor, iSecond);

        // The header labels are already set, so a null list only leaves the old rows in place.
        if (null == vRankDATA)
            return;

        DoClearList();
        DoEntryList(vRankDATA);
    }
    #endregion

    #region support
    private void ResetSymbol()
    {
        // The symbol ID is split into its bytes in machine order. Each part type's enum value
        // picks the byte that selects that part's table entry.
        byte[] vDATA            = BitConverter.GetBytes(a_vGUILD.a_iSymbolID);

        TM_GuildSymbolPartType  eTYPE   = TM_GuildSymbolPartType.Mark;
        TM_GuildSymbolMarkData  vMARK   = TM_GuildChartDataMgr.m_dicSymbolDATA[eTYPE][vDATA[(int)eTYPE]] as TM_GuildSymbolMarkData;
        m_vSymbol[0].spriteName = vMARK.a_strMarkSpriteName;

        eTYPE                   = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vMARKC  = TM_GuildChartDataMgr.m_dicSymbolDATA[eTYPE][vDATA[(int)eTYPE]] as TM_GuildSymbolColorData;
        m_vSymbol[0].color              = vMARKC.a_vColor;

        eTYPE                   = TM_GuildSymbolPartType.Frame;

        // A frame byte at or above the number of Frame entries falls back to entry 0. The mark and
        // color bytes are used unchecked.
        if(vDATA[(int)eTYPE] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eTYPE].Count)
            vDATA[(int)eTYPE]   = 0;

        TM_GuildSymbolFrameData vFRAME  = TM_GuildChartDataMgr.m_dicSymbolDATA[eTYPE][vDATA[(int)eTYPE]] as TM_GuildSymbolFrameData;
        m_vSymbol[1].spriteName                 = vFRAME.a_strFrameSpriteName;

        eTYPE                   = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vFRAMEC = TM_GuildChartDataMgr.m_dicSymbolDATA[eTYPE][vDATA[(int)eTYPE]] as TM_GuildSymbolColorData;
        m_vSymbol[1].color                      = vFRAMEC.a_vColor;
    }

    private void ResetGuildRankingInfoLabels(int iGuildRank, int iGuildHonor, int iMyHonor, int iSecond)
    {
        // Top3
        if (4 > iGuildRank)
        {
            m_vRankTop3orUnder[0].SetActive(true);
            m_vRankTop3orUnder[1].SetActive(false);

            string strSpriteName    = string.Format("rank_{0}", iGuildRank);
            m_vRankTop3orUnder[0].GetComponent<UISprite>().spriteName   = strSpriteName;
        }
        else
        {
            m_vRankTop3orUnder[0].SetActive(false);
            m_vRankTop3orUnder[1].SetActive(true);

            ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.GuildRank],
                           "text_key_ui_format_wealth", iGuildRank);
        }

        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.GuildHonor],
                       "text_key_ui_format_wealth", iGuildHonor);

        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.MyHonor],
                       "text_key_ui_format_wealth", iMyHonor);

        // Shown one-based, so m_iCurrentPage 0 reads as page 1.
        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.RankingPage],
                       "text_key_ui_format_val", m_iCurrentPage + 1);

        // Uses the TimeSpan components, so 3725 seconds shows 1, 2 and 5. Whole days are not part
        // of the format.
        TimeSpan vTICK      = TimeSpan.FromSeconds(iSecond);
        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.RefreshTime],
                        "text_key_ui_ranking_refresh_time_format3", new object[] { vTICK.Hours, vTICK.Minutes, vTICK.Seconds });
    }

    private void UpdateRefreshTime()
    {
        TimeSpan vTICK      = TimeSpan.FromSeconds(m_fRefreshTime);
        ResetFormatKEY(m_vLabels[(int)TM_RankingFrameLabel.RefreshTime],
                        "text_key_ui_ranking_refresh_time_format3", new object[] { vTICK.Hours, vTICK.Minutes, vTICK.Seconds });
    }

    private void DoClearList()
    {
        foreach (Transform vCHILD in m_vGrid.GetChildList())
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vCHILD.gameObject);
        }
    }

    private void DoEntryList(TM_GuildRankingDATA[] vRankDATA)
    {
        for (int i = 0; i < vRankDATA.Length; ++i)
        {
            // Each row is named after its index in the response.
            GameObject vITEM = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildRankItem, m_vGrid.transform, i.ToString());
            if (null == vITEM)
                continue;

            TM_GuildListItemCtrl vItemCTRL = vITEM.GetComponent<TM_GuildListItemCtrl>();
            if (null == vItemCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vITEM);
                continue;
            }

            vItemCTRL.SetGuildRankData(vRankDATA[i]);
            vItemCTRL.ResetITEM(TM_GuildListItemType.GuildRanking, vRankDATA[i].a_iGuildNo, m_vParentView);
        }

        // Scroll position and clip offset are reset so the new page opens at its top, and then the
        // grid re-lays out.
        m_vScrollView.transform.localPosition       = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset                         = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();
        m_vGrid.repositionNow                       = true;
    }
    #endregion

    #region For Event
    public void DoPrevPage()
    {
        // Page 0 is the first page; nothing is requested below it.
        if (0 >= m_iCurrentPage)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_first_page"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        // The page number drops before the request is sent, whatever the response holds.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_RANK(--m_iCurrentPage, CreateEventDelegate(this, "OnRankResponse")));
    }

    public void DoNextPage()
    {
        // A grid with fewer than 20 rows is taken as the last page.
        if (m_vGrid.GetChildList().Count < 20)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_RANK(++m_iCurrentPage, CreateEventDelegate(this, "OnRankResponse")));
    }
    #endregion
}
