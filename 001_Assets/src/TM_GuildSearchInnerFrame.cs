/*
 * Lists guilds for a player who has no guild. It shows recommended guilds on open or refresh, or a
 * single search result, plus the stage needed to join. Both kinds of response go through ClearList
 * and EntryList, which rebuild the grid rows and reset scrolling through RefreshList.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_GuildSearchInnerFrame : TM_GuildViewInnerFrameBase
{
    private const string        m_strGuildListItem      = "Prefabs/UI/Guild/ui_guild_list_item";

    [SerializeField]
    protected UIPanel           m_vPanel                = null;

    [SerializeField]
    protected UIScrollView      m_vScrollView           = null;

    [SerializeField]
    protected UIGrid            m_vGrid                 = null;

    [SerializeField]
    protected UILabel           m_vJoinConditionLabel   = null;

    #region For Base

    public override void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        base.ResetInnerFrame(vParentView);

        // Continues only when the player has no guild. With a guild, or with no parent view,
        // nothing is loaded.
        if (null == m_vParentView || null != a_vGUILD)
            return;

        // The required stage number comes from the basic guild data and is looked up in the stage
        // chart.
        TM_StageData    vStageDATA
            = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(
                                TM_ChartType.Stage,
                                (int)TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.TryJoinRequireStage]);

        string          strSTAGE_NAME;

        if (null != vStageDATA)
            strSTAGE_NAME = Localization.Get(vStageDATA.a_strNameKey);
        else
            strSTAGE_NAME = string.Empty;

        // With no stage data or an empty localized name, the join condition label is hidden.
        if (string.IsNullOrEmpty(strSTAGE_NAME))
        {
            m_vJoinConditionLabel.gameObject.SetActive(false);
        }
        else
        {
            ResetFormatKEY(m_vJoinConditionLabel, "text_key_ui_join_guild_price_notice", new object[] { strSTAGE_NAME });
        }

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_RECOMMEND(CreateEventDelegate(this, "OnRecommendResponse")));
    }
    #endregion

    #region on response
    private void OnRecommendResponse(TM_GuildListDATA[] vGuildRecommendDATA)
    {
        // A null or empty recommendation list clears the grid and adds no rows.
        if (null == vGuildRecommendDATA || 0 >= vGuildRecommendDATA.Length)
        {
            ClearList();
            return;
        }

        ClearList();
        EntryList(vGuildRecommendDATA);
    }

    private void OnSearchResponse(TM_GuildListDATA vGuildSearchDATA)
    {
        // A null search result keeps the current list unchanged.
        if (null == vGuildSearchDATA)
            return;

        ClearList();
        EntryList(new TM_GuildListDATA[] { vGuildSearchDATA });
    }
    #endregion

    #region support
    private void ClearList()
    {
        foreach (Transform vCHILD in m_vGrid.GetChildList())
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vCHILD.gameObject);
        }
    }

    private void EntryList(TM_GuildListDATA[] vGuildListDATA)
    {
        for (int i = 0; i < vGuildListDATA.Length; ++i)
        {
            GameObject vITEM = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vGrid.transform, i.ToString());
            if (null == vITEM)
                continue;

            TM_GuildListItemCtrl vItemCTRL = vITEM.GetComponent<TM_GuildListItemCtrl>();
            if (null == vItemCTRL)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vITEM);
                continue;
            }

            vItemCTRL.SetGuildData(vGuildListDATA[i]);
            // Each row uses the item type carried in its own data.
            vItemCTRL.ResetITEM(vGuildListDATA[i].m_eGuildListItemType, vGuildListDATA[i].a_iGuildNo, m_vParentView);
        }

        RefreshList();
    }

    /// <summary>
    /// Resets the scroll position and clip offset and re-lays out the grid without reloading any
    /// data.
    /// </summary>
    public void RefreshList()
    {
        m_vScrollView.transform.localPosition       = new Vector3(0f, 0f, 0f);
        m_vPanel.clipOffset                         = new Vector2(0f, 0f);
        m_vScrollView.ResetPosition();
        m_vGrid.repositionNow                       = true;
    }
    #endregion

    #region for event

    public void OnGuildSearch(UIInput vInput)
    {
        // A missing or empty search input reloads the recommendations instead.
        if (null == vInput || string.IsNullOrEmpty(vInput.value))
        {
            OnListRefresh();
            return;
        }

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SEARCH(vInput.value, CreateEventDelegate(this, "OnSearchResponse")));
    }

    public void OnListRefresh()
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_RECOMMEND(CreateEventDelegate(this, "OnRecommendResponse")));
    }

    public void OnSignupRequest()
    {
        // Without a signup request controller on the parent view, nothing is requested. Otherwise
        // that controller's OnSignupRequestResponse handles the invite list, with the parent view
        // passed along.
        if (null == m_vParentView.a_vGuildSignupRequestCTRL)
            return;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_INVITE(
            CreateEventDelegate(m_vParentView.a_vGuildSignupRequestCTRL, "OnSignupRequestResponse", null, m_vParentView)));
    }

    private void DoGuildRecruitTypeByAction(TM_GuildListDATA vGuildItemDATA)
    {
        if (null == vGuildItemDATA)
            return;
    }
    #endregion
}
