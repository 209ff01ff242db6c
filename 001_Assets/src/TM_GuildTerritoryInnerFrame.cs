/*
 * Drives the guild territory screen. A reset makes sure the guild member list is loaded, then
 * requests territory map data for the current area category, rebuilds the area grid and shows the
 * territory or plunder sub-view according to the static war state. Picking an area stores its ID
 * in the shared territory config, and outside territory war it reloads the paged guild ranking,
 * whose rows can be chosen as plunder targets. Companion bots come from user detail responses;
 * they are cached per slot in parallel arrays and saved to the config list so Awake can restore
 * them. Server results come back through handlers named by string in CreateEventDelegate calls, so
 * a renamed handler needs its string changed too.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("")]
public class TM_GuildTerritoryInnerFrame : TM_GuildViewInnerFrameBase
{
    /// <summary>
    /// Area categories. The integer value indexes m_strAreaCategoryKEYs and is sent as a byte with
    /// the territory info request, and count is the wrap point used when cycling forward.
    /// </summary>
    protected enum TM_TerritoryArenaCategory
    {
        Occupy,
        Top1,
        count
    }
    /// <summary>
    /// Companion slot positions. Each value indexes m_vTerritoryBotSlots and the three bot arrays,
    /// and count (4) bounds every slot loop.
    /// </summary>
    protected enum TM_TerritoryBotMemberType
    {
        bot1,
        bot2,
        bot3,
        bot4,
        count
    }
    /// <summary>
    /// Values index m_vInnerViews, so the serialized views must be ordered Territory first, then
    /// Plunder.
    /// </summary>
    public enum TM_TerritoryInnerViewType
    {
        Territory,
        Plunder,
        Count
    }
    /// <summary>
    /// Ranking sends the current page with the rank request and Recommend sends -1. The value also
    /// indexes the sort title keys in OnPlunderSortTypeSwitching.
    /// </summary>
    protected enum TM_TerritoryRalatedGuildListSortType
    {
        Ranking,
        Recommend,
        Count
    }
    #region pravite Value

    /// <summary>
    /// Zero-based ranking page. It is overwritten by each ranking response and shown to the player
    /// as page + 1.
    /// </summary>
    protected int m_iRankingPage = 0;
    /// <summary>
    /// One localization key per area category, indexed by (int)m_eAreaCategoryIndex, so the order
    /// must match the enum.
    /// </summary>
    private string[] m_strAreaCategoryKEYs = new string[] { "text_key_guild_area_category_001", "text_key_guild_area_category_002" };
    /// <summary>
    /// Highlighted area row. It is cleared whenever a non-empty area list is rebuilt and then
    /// chosen again from the remembered territory ID.
    /// </summary>
    protected TM_GuildTerritoryAreaItemCtrl m_vCurrSelectedArea = null;
    /// <summary>
    /// Guild row used as the plunder target. It is preselected in DoPlunderEntryList and replaced
    /// when the player taps a row.
    /// </summary>
    protected TM_GuildListItemCtrl m_vCurrSelectGuild = null;
    protected GameObject m_vCurrentView = null;
    /// <summary>
    /// When true, the start cost is paid in odin instead of territory keys. DoNothing sets it from
    /// GetCurrentCostState.
    /// </summary>
    protected bool m_bUseOdin = false;
    /// <summary>
    /// 255 marks "no slot pending". OnUserDetailInfoResponse uses this as an index into
    /// four-element arrays, so it must be 0–3 whenever that callback runs.
    /// </summary>
    protected int m_iSelectSlotIndex = 255;
    protected TM_GuildMember m_vSelectMember = null;
    /// <summary>
    /// Parallel per-slot caches: index i in these three arrays and in m_vTerritoryBotSlots all
    /// describe the same companion, and CreateBots reads them together.
    /// </summary>
    protected TM_GearItem[][] m_vBotGEARs = new TM_GearItem[4][];
    protected TM_CharSkillBase[][] m_vBotSkillList = new TM_CharSkillBase[4][];
    protected TM_CharacterDB[] m_vBotDB = new TM_CharacterDB[4];


    [SerializeField]
    protected TM_TerritoryRalatedGuildListSortType m_eTerritoryRalatedGuildListSortType =
        TM_TerritoryRalatedGuildListSortType.Ranking;
    [SerializeField]
    protected TM_TerritoryArenaCategory m_eAreaCategoryIndex = TM_TerritoryArenaCategory.Top1;
    [SerializeField]
    protected UIPanel m_vAreaPanel = null;
    [SerializeField]
    protected UIScrollView m_vAreaScrollView = null;
    [SerializeField]
    protected UIGrid m_vAreaGrid = null;
    /// <summary>
    /// DoNothing shows entries 0 and 1 when there is no war and entries 2 and 3 during a war, so at
    /// least four buttons must be assigned.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vButtons = null;
    [SerializeField]
    protected UISprite m_vStartButtonIcon = null;
    [SerializeField]
    protected UILabel m_vStartButtonValue = null;
    [SerializeField]
    protected UILabel m_vStartDisableButtonValue = null;
    [SerializeField]
    protected TM_GuildMemberItemCtrl m_vTerritorySlot = null;
    [SerializeField]
    protected TM_GuildMemberItemCtrl[] m_vTerritoryBotSlots = null;



    [SerializeField]
    protected UIPanel m_vPlunderPanel = null;
    [SerializeField]
    protected UIScrollView m_vPlunderScrollView = null;
    [SerializeField]
    protected UIGrid m_vPlunderGrid = null;
    [SerializeField]
    protected UILabel m_vPageLabel = null;
    [SerializeField]
    protected UILabel m_vRankRefreshTime = null;
    [SerializeField]
    protected UILabel m_vWeeklyRewardLabel = null;

    /// <summary>
    /// Indexed by TM_TerritoryInnerViewType. OnTerritoryInfoResponse deactivates all of them before
    /// activating the one that matches the war state.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vInnerViews = null;

    [SerializeField]
    protected UILabel m_vTerritoryPoint = null;
    [SerializeField]
    protected UILabel m_vTerritoryMyGuildPosition = null;
    [SerializeField]
    protected UILabel m_vTerritoryUppderGuildInfo = null;
    [SerializeField]
    protected UILocalize m_vWarStateTitle = null;
    [SerializeField]
    protected UILocalize m_vAreaCategory = null;

    /// <summary>
    /// Prefab instantiated once per ranking row in the plunder list.
    /// </summary>
    private const string m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_list_item";

    #endregion

    /// <summary>
    /// Hides the player's own slot until the territory war view activates it, then restores
    /// companions saved in the territory config into the bot slots.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (m_vTerritorySlot) m_vTerritorySlot.gameObject.SetActive(false);
        UpdateTerritoryMemberIn();
    }

    #region life Cycle
    /// <summary>
    /// Returns early when there is no parent view or guild. Otherwise the member list is fetched
    /// when it is missing or empty, or reused from the account cache. Both paths end in
    /// OnMemberResponse, which triggers the territory info load. The title, category label and
    /// owner panel are updated at once, without waiting for those responses.
    /// </summary>
    public override void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        base.ResetInnerFrame(vParentView);

        if (null == m_vParentView || null == a_vGUILD) return;

        if (null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers ||
        0 >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Count)
        {
            StartCoroutine(
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER
                (
                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo,
                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor,
                    CreateEventDelegate(this, "OnMemberResponse")
                )
            );
        }
        else
        {
            OnMemberResponse(TM_Util.ListToArray(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers));
        }

        ResetWarStateTitle();
        ResetAreaCategory();
        DoOwnerOption();
    }

    /// <summary>
    /// The territory target panel is only for the guild owner. It stays hidden without guild or
    /// personal info or for other positions, and opens when either of the first two target entries
    /// is 0. For example, targets {3, 0} open it with ResetTerriTarget as the callback. When both
    /// targets are set, the panel's visibility is left untouched.
    /// </summary>
    void DoOwnerOption()
    {
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null
            || TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo == null)
        {
            m_vParentView.a_vGuildTerrirotyTargetSetCTRL.gameObject.SetActive(false);
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition != TM_GuildMemberPositionType.owner)
        {
            m_vParentView.a_vGuildTerrirotyTargetSetCTRL.gameObject.SetActive(false);
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[0] == 0 || TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iTargetTerritory[1] == 0)
        {
            m_vParentView.a_vGuildTerrirotyTargetSetCTRL.ResetCTRL(CreateEventDelegate(this, "ResetTerriTarget"));
            m_vParentView.a_vGuildTerrirotyTargetSetCTRL.gameObject.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// Callback from the target panel: asks every area row in the grid to refresh its target
    /// marker, skipping children without an area component.
    /// </summary>
    void ResetTerriTarget()
    {
        foreach (Transform vChild in m_vAreaGrid.GetChildList())
        {
            if (vChild == null) continue;

            var cTemp = vChild.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (cTemp == null) continue;

            cTemp.ResetTarget();
        }
    }

    /// <summary>
    /// The Nothing state reuses the plunder title. Any other state leaves the title as it was.
    /// </summary>
    void ResetWarStateTitle()
    {
        switch (TM_AccountCtrl.a_eWarState)
        {
            case TM_GuildWarState.Territory:
                ResetLocalizeKEY(m_vWarStateTitle, "text_key_ui_guild_territory");
                break;

            case TM_GuildWarState.Plunder:
            case TM_GuildWarState.Nothing:
                ResetLocalizeKEY(m_vWarStateTitle, "text_key_ui_guild_plunder");
                break;
        }
    }

    void ResetAreaCategory()
    {
        ResetLocalizeKEY(m_vAreaCategory, m_strAreaCategoryKEYs[(int)m_eAreaCategoryIndex]);
    }

    /// <summary>
    /// Steps back with wraparound: Occupy (0) minus one is below zero, so it becomes Top1. The
    /// category label is refreshed, then the territory info is reloaded for the new category.
    /// </summary>
    public void DoPrevAreaCategory()
    {
        m_eAreaCategoryIndex--;
        if (m_eAreaCategoryIndex < 0)
        {
            m_eAreaCategoryIndex = TM_TerritoryArenaCategory.Top1;
        }

        ResetAreaCategory();
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO(CreateEventDelegate(this, "OnTerritoryInfoResponse"), (byte)m_eAreaCategoryIndex));
    }

    /// <summary>
    /// Steps forward with wraparound: Top1 (1) plus one equals count (2), so it becomes Occupy.
    /// Then the label and territory info are refreshed the same way as going back.
    /// </summary>
    public void DoNextAreaCategory()
    {
        m_eAreaCategoryIndex++;
        if (m_eAreaCategoryIndex >= TM_TerritoryArenaCategory.count)
        {
            m_eAreaCategoryIndex = TM_TerritoryArenaCategory.Occupy;
        }

        ResetAreaCategory();
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO(CreateEventDelegate(this, "OnTerritoryInfoResponse"), (byte)m_eAreaCategoryIndex));
    }

    /// <summary>
    /// Chains the member load into the territory info request for the current category. The grid
    /// itself is rebuilt later, in OnTerritoryInfoResponse.
    /// </summary>
    void OnMemberResponse(TM_GuildMember[] vGuildMemberDATA)
    {
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO(CreateEventDelegate(this, "OnTerritoryInfoResponse"), (byte)m_eAreaCategoryIndex));
    }

    /// <summary>
    /// A null response is ignored and the old grid stays on screen. Otherwise the area grid is
    /// rebuilt, the sub-view and buttons are chosen from the war state, and the weekly reward
    /// countdown is formatted from seconds. For example, 93784 seconds shows as 1 day, 2 hours, 3
    /// minutes.
    /// </summary>
    void OnTerritoryInfoResponse(TM_GuildTerritoryMapData[] vDATAs)
    {
        if (vDATAs == null) return;

        DoAreaClearList();
        DoAreaEntryList(vDATAs);

        // All views are about to be deactivated. Clearing the current view first stops
        // DoChangeView from skipping a view it thinks is already showing, which would leave that
        // view hidden.
        m_vCurrentView = null;
        foreach (GameObject vTemp in m_vInnerViews)
            vTemp.SetActive(false);

        switch (TM_AccountCtrl.a_eWarState)
        {
            case TM_GuildWarState.Nothing:
                DoChangeView(m_vInnerViews[(int)TM_TerritoryInnerViewType.Plunder]);
                DoNothing(true);
                OnTerritoyRankingList();
                break;

            case TM_GuildWarState.Territory:
                DoChangeView(m_vInnerViews[(int)TM_TerritoryInnerViewType.Territory]);
                DoNothing(false);
                OnTerritoryGuildMemberList();
                break;

            case TM_GuildWarState.Plunder:
                DoChangeView(m_vInnerViews[(int)TM_TerritoryInnerViewType.Plunder]);
                DoNothing(false);
                OnTerritoyRankingList();
                break;
        }

        TimeSpan ts = TimeSpan.FromSeconds(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iTerritoryWeeklyTime);
        ResetFormatKEY(m_vWeeklyRewardLabel, "text_key_ui_format_weekly_reward_time", ts.Days, ts.Hours, ts.Minutes);
    }
    #endregion


    #region all View
    /// <summary>
    /// Ignores null and the view that is already current. Otherwise it deactivates the previous
    /// view and activates the new one.
    /// </summary>
    public void DoChangeView(GameObject vViewObject)
    {
        if (null == vViewObject) return;
        if (m_vCurrentView == vViewObject) return;

        if (m_vCurrentView) m_vCurrentView.SetActive(false);

        m_vCurrentView = vViewObject;
        m_vCurrentView.SetActive(true);
    }
    #endregion

    #region Area
    /// <summary>
    /// Destroys every area row through the current UI base before a rebuild.
    /// </summary>
    void DoAreaClearList()
    {
        List<Transform> vChilds = m_vAreaGrid.GetChildList();
        foreach (Transform vChild in vChilds)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);
        }
    }

    /// <summary>
    /// Builds one row per territory entry, using a different prefab for Occupy than for Top1, with
    /// each row named by its index. Rows without an area component are destroyed. Without a saved
    /// config, the first row is selected. With a config, the row whose 1-based position equals
    /// a_iAlongTerritoryID is selected, so the remembered ID picks the right row only when IDs
    /// follow list order. Afterwards the info labels, scroll position and grid layout are
    /// refreshed.
    /// </summary>
    void DoAreaEntryList(TM_GuildTerritoryMapData[] vDATAs)
    {
        if (vDATAs != null && 0 < vDATAs.Length)
        {
            m_vCurrSelectedArea = null;
        }

        // vDATAs is dereferenced here without a check; OnTerritoryInfoResponse has already
        // rejected null.
        for (int i = 0; i < vDATAs.Length; ++i)
        {
            GameObject vTemp = TM_UIBase.a_vCurrentUI.AddDynamicUI(
                m_eAreaCategoryIndex == TM_TerritoryArenaCategory.Occupy ?
                "Prefabs/UI/Guild/ui_guild_territory_area_item" :
                "Prefabs/UI/Guild/ui_guild_territory_area_item2", m_vAreaGrid.transform, i.ToString());
            if (null == vTemp) continue;

            var cTemp = vTemp.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == cTemp) TM_UIBase.a_vCurrentUI.DestroyUI(vTemp);

            else
            {
                // Because && binds tighter than ||, this reads as (no config and first row) or
                // (config, matching position and nothing selected yet), so only the first match
                // becomes the selection.
                if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null && i == 0 ||
                    (TM_AccountMGR.a_inst.a_vTerritoryConfig != null &&
                    TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID == (i + 1) &&
                    m_vCurrSelectedArea == null))
                {
                    m_vCurrSelectedArea = cTemp;
                }

                cTemp.OnSelectNotify((TM_AccountMGR.a_inst.a_vTerritoryConfig == null && i == 0) ||
                    (TM_AccountMGR.a_inst.a_vTerritoryConfig != null && TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID == (i + 1)));
                cTemp.ResetITEM(vDATAs[i], CreateEventDelegate(this, "OnItemSelect"));
            }
        }

        RestTerritoryINFO();
        CheckTerritoryItem();
        m_vAreaGrid.repositionNow = true;
    }

    /// <summary>
    /// With no selection, all three labels show "-". The rank is shown only when the guild has
    /// positive points. The gap label shows the top-1 text when the upper points are -1 and the
    /// guild is in position 1, and shows the position and point gap when the upper points are
    /// positive. In any other case that label keeps its previous text.
    /// </summary>
    void RestTerritoryINFO()
    {
        if (m_vCurrSelectedArea == null)
        {
            ResetFormatKEY(m_vTerritoryMyGuildPosition, "text_key_ui_format_territory_myguild_rank", "-");
            ResetFormatKEY(m_vTerritoryUppderGuildInfo, "text_key_ui_territory_upper_guild_gap", "-", "-");
            ResetFormatKEY(m_vTerritoryPoint, "text_key_ui_format_territory_point", "-");
            return;
        }

        ResetFormatKEY(
            m_vTerritoryMyGuildPosition,
            "text_key_ui_format_territory_myguild_rank", (m_vCurrSelectedArea.a_vDATA.a_lMyGuildTerritoryPoint > 0) ? InsertComma(m_vCurrSelectedArea.a_vDATA.a_iMyGuildPosition + "") : "-");

        if (m_vCurrSelectedArea.a_vDATA.a_lUpperTerritoryPoint == -1 && m_vCurrSelectedArea.a_vDATA.a_iMyGuildPosition == 1)
        {
            ResetFormatKEY(
                m_vTerritoryUppderGuildInfo,
                "text_key_ui_territory_top1");
        }

        else if (m_vCurrSelectedArea.a_vDATA.a_lUpperTerritoryPoint > 0)
        {
            ResetFormatKEY(
                m_vTerritoryUppderGuildInfo,
                "text_key_ui_territory_upper_guild_gap", InsertComma(m_vCurrSelectedArea.a_vDATA.a_iUpperPosition + ""), InsertComma(m_vCurrSelectedArea.a_vDATA.a_lUpperTerritoryPoint + ""));
        }

        ResetFormatKEY(
            m_vTerritoryPoint,
            "text_key_ui_format_territory_point", InsertComma(m_vCurrSelectedArea.a_vDATA.a_lMyGuildTerritoryPoint + ""));
    }

    /// <summary>
    /// Scrolls the area list so the remembered territory stays visible. The zero-based index (ID -
    /// 1) up to 3 needs no scroll. For ID 7 the index is 6, so the offset is cellHeight × 3: the
    /// scroll view moves up by that amount and the panel clip moves down by the same amount.
    /// </summary>
    void CheckTerritoryItem()
    {
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null) return;

        int iTemp = TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID - 1;
        if (iTemp > 3)
        {
            float fTemp = m_vAreaGrid.cellHeight * (iTemp - 3);

            m_vAreaScrollView.transform.localPosition = new Vector3(0, fTemp, 0);
            m_vAreaPanel.clipOffset = new Vector2(0f, -fTemp);
        }
    }

    /// <summary>
    /// Ignores null and repeated taps. The chosen ID is saved in the config, which is created if
    /// missing, so the next rebuild and CheckTerritoryItem restore it. Only the tapped row stays
    /// highlighted. During territory war no ranking is loaded; otherwise the ranking is reloaded
    /// for the new area.
    /// </summary>
    void OnItemSelect(TM_GuildTerritoryAreaItemCtrl vItemCTRL)
    {
        if (null == vItemCTRL || m_vCurrSelectedArea == vItemCTRL) return;

        m_vCurrSelectedArea = vItemCTRL;
        RestTerritoryINFO();

        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
        {
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
        }

        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_iAlongTerritoryID = vItemCTRL.a_vDATA.a_iID;

        foreach (Transform vChild in m_vAreaGrid.GetChildList())
        {
            var cTemp = vChild.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (null == cTemp) continue;

            cTemp.OnSelectNotify(cTemp == vItemCTRL);
        }

        switch (TM_AccountCtrl.a_eWarState)
        {
            case TM_GuildWarState.Territory:
                break;
            case TM_GuildWarState.Nothing:
            case TM_GuildWarState.Plunder:
                OnTerritoyRankingList();
                break;
        }
    }
    #endregion

    public TM_GuildTerritoryAreaItemCtrl a_vCurrSelectedArea
    {
        get { return m_vCurrSelectedArea; }
    }

    public TM_GuildMemberItemCtrl[] a_vTerritoryBotSlots
    {
        get { return m_vTerritoryBotSlots; }
    }

    /// <summary>
    /// Territory war: needs a selected area with a stage controller, then sends the join request
    /// with the stage ID, the odin flag and four companion member IDs (0 for an empty slot or a
    /// slot without a member); OnTerritoryStart handles the reply. Plunder: also needs a target
    /// guild, stores the map, territory and target guild on the account, then starts a plunder
    /// session with attack = true. Other states do nothing.
    /// </summary>
    public void OnStartButton()
    {
        switch (TM_AccountCtrl.a_eWarState)
        {
            case TM_GuildWarState.Territory:
                if (null == m_vCurrSelectedArea || null == m_vCurrSelectedArea.a_vStageCTRL) return;

                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_TERRITORY_JOIN
                (m_vCurrSelectedArea.a_vStageCTRL.a_iStageID, m_bUseOdin,
                         (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot1] != null) && (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot1].a_vGuildMember != null)
                            ? m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot1].a_vGuildMember.a_lMemberID : 0,
                         (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot2] != null) && (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot2].a_vGuildMember != null)
                            ? m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot2].a_vGuildMember.a_lMemberID : 0,
                         (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot3] != null) && (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot3].a_vGuildMember != null)
                            ? m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot3].a_vGuildMember.a_lMemberID : 0,
                         (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot4] != null) && (m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot4].a_vGuildMember != null)
                            ? m_vTerritoryBotSlots[(int)TM_TerritoryBotMemberType.bot4].a_vGuildMember.a_lMemberID : 0, 0, CreateEventDelegate(this, "OnTerritoryStart")));
                break;

            case TM_GuildWarState.Plunder:
                if (null == m_vCurrSelectedArea || null == m_vCurrSelectedArea.a_vStageCTRL || null == m_vCurrSelectGuild) return;

                TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(m_vCurrSelectedArea.a_vStageCTRL.a_iStageID);
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID = (byte)m_vCurrSelectedArea.a_vDATA.a_iID;
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID = m_vCurrSelectGuild.a_iGuildNo;

                var cTemp = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                if (cTemp != null)
                {
                    cTemp.PlunderInitGameSession(CreateEventDelegate(this, "DoGuildPlunderStart", true));
                }
                break;
        }
    }

    /// <summary>
    /// Allowed only when at least one area row with occupy data shows positive points for the
    /// player's guild. The plunder guild is set to the player's own guild, and the session starts
    /// with attack = false.
    /// </summary>
    public void OnDefenceButton()
    {
        if (null == m_vCurrSelectedArea || null == m_vCurrSelectedArea.a_vStageCTRL || null == m_vAreaGrid) return;

        bool bTemp = false;

        var vChilds = m_vAreaGrid.GetChildList();
        foreach(var temp in vChilds)
        {
            var cTemp = temp.GetComponent<TM_GuildTerritoryAreaItemCtrl>();
            if (cTemp == null || cTemp.a_vDATA == null || cTemp.a_vDATA.a_vOccupyDATA == null) continue;
            if (cTemp.a_vDATA.a_lMyGuildTerritoryPoint > 0)
            {
                bTemp = true;
            }
        }
 
        if (!bTemp) return;

        TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(m_vCurrSelectedArea.a_vStageCTRL.a_iStageID);
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID = (byte)m_vCurrSelectedArea.a_vDATA.a_iID;
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo;

        var cTemp1 = TM_UIBase.a_vCurrentUI as TM_GuildUI;
        if (cTemp1 != null)
        {
            cTemp1.PlunderInitGameSession(CreateEventDelegate(this, "DoGuildPlunderStart", false));
        }
    }

    /// <summary>
    /// Replaces the stage controller's stage ID with the area's territory stage ID before looking
    /// up the stage DB, and aborts if no DB is found. Bots are registered with CreateBots before
    /// LoadScene, so they already exist when the scene loads.
    /// </summary>
    void OnTerritoryStart()
    {
        if (null == m_vCurrSelectedArea) return;

        TM_StageCtrl cStageCTRL = m_vCurrSelectedArea.a_vStageCTRL;
        if (null == m_vCurrSelectedArea.a_vStageCTRL) return;

        cStageCTRL.a_iStageID = m_vCurrSelectedArea.a_vDATA.a_iTerritoryStageID;
        TM_StageDB cStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(cStageCTRL.a_iStageID);

        if (null == cStageDB) return;
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID = (byte)m_vCurrSelectedArea.a_vDATA.a_iID;
        CreateBots(cStageDB);
        cStageCTRL.LoadScene();
    }

    /// <summary>
    /// bAttack is true from the start button and false from the defence button. The same flag is
    /// passed on to OnPlunderStart.
    /// </summary>
    void DoGuildPlunderStart(bool bAttack)
    {
        StartCoroutine(
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_START(
                                m_vCurrSelectedArea.a_vStageCTRL.a_iStageID, m_bUseOdin, bAttack,
                                CreateEventDelegate(this, "OnPlunderStart", bAttack)));
    }

    /// <summary>
    /// Saves bAttack into a_bPlunderDefence, creating the config if needed. The attacking guild
    /// name is the target's name when attacking and the player's own guild name when defending.
    /// When attacking, m_vCurrSelectGuild must still be set, as OnStartButton required. The guild
    /// announcement, built from the target name and the localized map name, is sent only for
    /// attacks, and then the stage scene loads.
    /// </summary>
    void OnPlunderStart(bool bAttack)
    {
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
        { 
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
        }
        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderDefence = bAttack;

        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderAttackGuild
            = bAttack == true ? m_vCurrSelectGuild.a_vGuildTerriRankingData.a_strGuildName 
            : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
        TM_AccountMGR.a_inst.a_vTerritoryConfig.a_strPlunderNameKey = m_vCurrSelectedArea.a_vDATA.a_strMapNameKEY;

        if (bAttack == true)
        {
            string[] vParamter = new string[] { m_vCurrSelectGuild.a_vGuildTerriRankingData.a_strGuildName, 
                Localization.Get(m_vCurrSelectedArea.a_vDATA.a_strMapNameKEY)};
            TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Guild, M4NetCommon.SHOW_KIND.Guild_Help, M4NetCommon.SHOW_ACTION_TYPE.None, 0, vParamter);
        }

        m_vCurrSelectedArea.a_vStageCTRL.LoadScene();
    }

    /// <summary>
    /// Button pairs: 0 and 1 are shown only when there is no war, 2 and 3 only during a war. During
    /// a war the currency is chosen, the start icon is set, and the price comes from the shop list
    /// for the current war tab: the first entry whose price type matches the currency. Both the
    /// enabled and disabled labels get the same text, for example "X3" for a price of 3.
    /// </summary>
    void DoNothing(bool IsNothing)
    {
        m_vButtons[0].SetActive(IsNothing);
        m_vButtons[1].SetActive(IsNothing);
        m_vButtons[2].SetActive(!IsNothing);
        m_vButtons[3].SetActive(!IsNothing);

        if (!IsNothing)
        {
            m_bUseOdin = GetCurrentCostState();

            if (m_vStartButtonIcon)
                m_vStartButtonIcon.spriteName = (!m_bUseOdin) ? TM_ResourceData.GetIconKeyData(TM_ResourceType.Territory_key) : TM_ResourceData.GetIconKeyData(TM_ResourceType.odin);

            TM_ShopTabType eShopType = (TM_AccountCtrl.a_eWarState == TM_GuildWarState.Territory) ? TM_ShopTabType.territory : TM_ShopTabType.plunder;

            if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(eShopType) && TM_ShopMGR.a_inst.a_dicShop[eShopType] != null && m_vStartButtonValue != null)
            {
                List<TM_ShopBase> vShops = TM_ShopMGR.a_inst.a_dicShop[eShopType];

                foreach (TM_ShopBase m_vShopBase in vShops)
                {
                    TM_ShopPriceType eType = (!m_bUseOdin) ? TM_ShopPriceType.terrikey : TM_ShopPriceType.odin;
                    if (m_vShopBase.a_vShopData.a_ePriceType == eType)
                    {
                        m_vStartButtonValue.text = string.Format("X{0}", m_vShopBase.a_vShopData.a_iPriceValue);
                        m_vStartDisableButtonValue.text = string.Format("X{0}", m_vShopBase.a_vShopData.a_iPriceValue);
                        break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Returns true (pay with odin) when the territory key count is below the cost of the first
    /// plunder-type stage found in the Stage chart. For example, 2 keys against a cost of 5 gives
    /// true. It returns false when the chart is missing or has no plunder stage. The foreach casts
    /// every value to TM_StageData, so all entries in the Stage chart must be of that type.
    /// </summary>
    protected bool GetCurrentCostState()
    {
        TM_ChartDB cChartDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
        Dictionary<int, TM_ChartData> vDIC = (cChartDB == null ? null : cChartDB.GetDIC());

        if (vDIC == null) return false;
        Dictionary<int, TM_ChartData> vTArenaDic = cChartDB.GetDIC();

        foreach (TM_StageData vData in vTArenaDic.Values)
        {
            if (vData == null || vData.a_eType != TM_StageType.plunder) continue;

            return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) <
                vData.a_lUseAdventurePoint;
        }

        return false;
    }

    #region plunder Guilds
    /// <summary>
    /// Destroys every ranking row before new rows are added.
    /// </summary>
    void DoPlunderClearList()
    {
        List<Transform> vChilds = m_vPlunderGrid.GetChildList();
        foreach (Transform vChild in vChilds)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);
        }
    }

    /// <summary>
    /// Needs a selected area. The page sent is m_iRankingPage in Ranking mode and -1 in Recommend
    /// mode; the area ID is sent as a byte.
    /// </summary>
    void OnTerritoyRankingList()
    {
        if (null == m_vCurrSelectedArea) return;

        var iTemp = m_eTerritoryRalatedGuildListSortType == TM_TerritoryRalatedGuildListSortType.Ranking ? m_iRankingPage : -1;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYRANK((byte)m_vCurrSelectedArea.a_vDATA.a_iID, iTemp, CreateEventDelegate(this, "OnTerritoryRankingListResponse")));
    }

    /// <summary>
    /// Shows the player's own slot with their member and character data at slot index 0 and gives
    /// the companion slots indices 0–3. It clears any pending member selection. Since this runs
    /// after DoNothing(false), it then hides buttons 0 and 2, overriding that layout for territory
    /// war.
    /// </summary>
    void OnTerritoryGuildMemberList()
    {
        if (m_vTerritorySlot)
        {
            m_vTerritorySlot.gameObject.SetActive(true);
            m_vTerritorySlot.ResetITEM(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vMyGuildMember, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB());
            m_vTerritorySlot.a_iTerritorySlotIndex = 0;
        }

        for (int i = 0; i < (int)TM_TerritoryBotMemberType.count; ++i)
        {
            if (m_vTerritoryBotSlots.Length <= i) continue;
            m_vTerritoryBotSlots[i].a_iTerritorySlotIndex = i;
        }

        m_vSelectMember = null;
        m_iSelectSlotIndex = 255;

        m_vButtons[0].SetActive(false);
        m_vButtons[2].SetActive(false);
    }

    /// <summary>
    /// Stores the slot and member before the request, because the response carries neither. They
    /// must still describe this request when OnUserDetailInfoResponse runs.
    /// </summary>
    void OnSelectGuildMember(TM_GuildMember vMember, int iSlotIndex)
    {
        m_iSelectSlotIndex = iSlotIndex;
        m_vSelectMember = vMember;

        StartCoroutine(
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_USERINFO(vMember.a_btGameDB,
                vMember.a_lMemberID, CreateEventDelegate(this, "OnUserDetailInfoResponse")));
    }

    /// <summary>
    /// Responses with class None are dropped. Otherwise a character DB is built from the class's
    /// GlobalStart data, skills are added, exp is set, every non-null gear item is equipped with
    /// its own stats updated, and then the totals are recalculated. The result is cached in the
    /// pending slot, shown in that slot, and saved to the config list. The serial number is set to
    /// the member ID so ClearSelectBotData can find the entry again.
    /// </summary>
    void OnUserDetailInfoResponse(long lExp, TM_ClassType eClass, TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs)
    {
        if (eClass == TM_ClassType.None) return;

        TM_CharacterDB cCharacterDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)eClass));
        if (cCharacterDB == null) return;

        if (vSKILLs != null)
        {
            for (int i = 0; i < vSKILLs.Length; i++)
                cCharacterDB.AddSKILL(vSKILLs[i], false);
        }

        cCharacterDB.a_lEXP = lExp;

        // foreach needs vGEARs to be non-null; individual null entries are skipped.
        foreach (TM_GearItem vTemp in vGEARs)
        {
            if (vTemp == null) continue;

            cCharacterDB.EquipGEAR(vTemp);
            vTemp.UpdateSTATs();
        }

        cCharacterDB.UpdateSTATs();

        m_vBotGEARs[m_iSelectSlotIndex] = vGEARs;
        m_vBotSkillList[m_iSelectSlotIndex] = vSKILLs;
        m_vBotDB[m_iSelectSlotIndex] = cCharacterDB;
        m_vBotDB[m_iSelectSlotIndex].a_lSerialNO = m_vSelectMember.a_lMemberID;
        m_vTerritoryBotSlots[m_iSelectSlotIndex].ResetITEM(m_vSelectMember, cCharacterDB);
        m_vTerritoryBotSlots[m_iSelectSlotIndex].OnActiveSlot(true);

        if (m_vParentView != null)
            m_vParentView.a_vGuildTerritoryInviteCTRL.gameObject.SetActive(false);

        // The invite panel is closed before the entry is recorded. During a replay from
        // UpdateTerritoryMemberIn, the entry already exists and is not added again.
        AddTerritoryMember(new TM_TerritoryAlong(lExp, eClass, vGEARs, vSKILLs, m_vSelectMember));
    }

    /// <summary>
    /// An entry counts as a duplicate when both class and member ID match an existing one; the flag
    /// name means "already present". Only new pairs are appended. The config is created if missing.
    /// </summary>
    void AddTerritoryMember(TM_TerritoryAlong vData)
    {
        if (vData == null) return;
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
        {
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
        }
        List<TM_TerritoryAlong> vTerritoryMembers = TM_AccountMGR.a_inst.a_vTerritoryConfig.a_vTerritoryMemberList;
        bool bNewMemberIs = false;
        for (int i = 0; i < vTerritoryMembers.Count; i++)
        {
            if (vTerritoryMembers[i].a_eClassType == vData.a_eClassType &&
               vTerritoryMembers[i].a_vGuildMember.a_lMemberID == vData.a_vGuildMember.a_lMemberID)
            {
                bNewMemberIs = true;
            }
        }
        if (!bNewMemberIs)
        {
            TM_AccountMGR.a_inst.a_vTerritoryConfig.a_vTerritoryMemberList.Add(vData);
        }
    }

    /// <summary>
    /// The page comes from the server and is shown 1-based. The refresh countdown uses hours,
    /// minutes and seconds; for example, 3725 seconds shows as 1, 2, 5. Old rows are cleared even
    /// when the response is empty, which leaves an empty list.
    /// </summary>
    void OnTerritoryRankingListResponse(TM_GuildTerritoryRankingDATA[] vDATAs, int iPage, int iSecond)
    {
        m_iRankingPage = iPage;
        ResetFormatKEY(m_vPageLabel, "text_key_ui_format_val", iPage + 1);
        TimeSpan ts = TimeSpan.FromSeconds(iSecond);
        ResetFormatKEY(m_vRankRefreshTime, "text_key_ui_ranking_refresh_time_format3", ts.Hours, ts.Minutes, ts.Seconds);
        DoPlunderClearList();

        if (vDATAs == null || 0 >= vDATAs.Length) return;

        DoPlunderEntryList(vDATAs);
    }

    /// <summary>
    /// Exactly one row is preselected: the first whose guild number differs from the player's. At
    /// that row bSelf becomes true and bTemp false, so bDefence is true. Later rows keep bTemp
    /// true, and own-guild rows before it have bSelf false, so both get false. For rows [own, A,
    /// B], A is selected. The scroll view then returns to the top.
    /// </summary>
    void DoPlunderEntryList(TM_GuildTerritoryRankingDATA[] vDATAs)
    {
        m_vCurrSelectGuild = null;

        bool bSelf = false;
        for (int i = 0; i < vDATAs.Length; ++i)
        {
            GameObject vTemp = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vPlunderGrid.transform, i.ToString());
            if (null == vTemp) continue;

            var cTemp = vTemp.GetComponent<TM_GuildListItemCtrl>();
            if (null == cTemp) TM_UIBase.a_vCurrentUI.DestroyUI(vTemp);

            else
            {
                bool bTemp = true;

                if (vDATAs[i].a_iGuildNo != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo && !bSelf)
                {
                    bSelf = true;
                    bTemp = false;
                }

                bool bDefence = bSelf && !bTemp;

                cTemp.SetGuildTerriRankData(vDATAs[i], bDefence);
                cTemp.ResetITEM(TM_GuildListItemType.TerriRanking, vDATAs[i].a_iGuildNo, m_vParentView,
                    CreateEventDelegate(this, "OnTerritoryListSelectNotify"));

                if (bDefence == true)
                {
                    m_vCurrSelectGuild = cTemp;
                }
            }
        }

        m_vPlunderScrollView.transform.localPosition = new Vector3(0, 0, 0);
        m_vPlunderPanel.clipOffset = new Vector2(0, 0);
        m_vPlunderScrollView.ResetPosition();
        m_vPlunderGrid.repositionNow = true;
    }

    /// <summary>
    /// Ignores null and the current target. Otherwise it stores the new target and highlights only
    /// that row among the grid's children.
    /// </summary>
    void OnTerritoryListSelectNotify(TM_GuildListItemCtrl vSELECT)
    {
        if (null == vSELECT || m_vCurrSelectGuild == vSELECT) return;

        m_vCurrSelectGuild = vSELECT;
        List<Transform> vChilds = m_vPlunderGrid.GetChildList();

        foreach (Transform vChild in vChilds)
        {
            var cTemp = vChild.GetComponent<TM_GuildListItemCtrl>();
            if (null == cTemp) continue;

            cTemp.OnNotify(vSELECT == cTemp);
        }
    }

    /// <summary>
    /// Opens the state panel for the selected area. m_vParentView must be set, because its control
    /// is read before the null checks.
    /// </summary>
    public void OnTerritoryState()
    {
        if (null == m_vParentView.a_vGuildTerritoryStateCTRL || null == m_vCurrSelectedArea) return;
        m_vParentView.a_vGuildTerritoryStateCTRL.ResetCTRL(m_vCurrSelectedArea.a_vDATA);
    }

    /// <summary>
    /// Switches between Ranking and Recommend, relabels the button with the key indexed by the new
    /// mode, and reloads from page 0.
    /// </summary>
    public void OnPlunderSortTypeSwitching(UILocalize vButtonTITLE)
    {
        switch (m_eTerritoryRalatedGuildListSortType)
        {
            case TM_TerritoryRalatedGuildListSortType.Ranking:
                m_eTerritoryRalatedGuildListSortType = TM_TerritoryRalatedGuildListSortType.Recommend;
                break;

            case TM_TerritoryRalatedGuildListSortType.Recommend:
                m_eTerritoryRalatedGuildListSortType = TM_TerritoryRalatedGuildListSortType.Ranking;
                break;
        }

        string[] m_strSortTitleKEYs = new string[] { "text_key_ui_guild_territory_sort_type_001", "text_key_ui_guild_territory_sort_type_002" };

        ResetLocalizeKEY(vButtonTITLE, m_strSortTitleKEYs[(int)m_eTerritoryRalatedGuildListSortType]);

        m_iRankingPage = 0;
        OnTerritoyRankingList();
    }

    /// <summary>
    /// At page 0 a message box is shown instead. Otherwise the -= already lowers the field and
    /// Math.Max keeps it at 0 or above, so page 3 becomes 2.
    /// </summary>
    public void OnRankingPrevPage()
    {
        if (m_iRankingPage == 0)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_first_page"), new string[] { "text_key_ui_ok" }, null);
            return;
        }

        m_iRankingPage = Math.Max(0, m_iRankingPage -= 1);
        OnTerritoyRankingList();
    }

    /// <summary>
    /// Fewer than 20 rows in the grid counts as the last page. For example, 13 rows shows the
    /// message and 20 rows moves to the next page.
    /// </summary>
    public void OnRankingNextPage()
    {
        if (null != m_vPlunderGrid && 20 > m_vPlunderGrid.GetChildList().Count)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" }, null);
            return;
        }

        m_iRankingPage++;
        OnTerritoyRankingList();
    }
    #endregion

    #region Reward
    /// <summary>
    /// The reward panel is activated before ResetCTRL is called.
    /// </summary>
    public void OnTerritoryRewardPreview()
    {
        if (null == m_vParentView.a_vGuildTerritoryRewardCTRL) return;

        m_vParentView.a_vGuildTerritoryRewardCTRL.gameObject.SetActive(true);
        m_vParentView.a_vGuildTerritoryRewardCTRL.ResetCTRL();
    }
    #endregion

    #region Bots
    /// <summary>
    /// Old bots are cleared only when the stage has bot data. Stage bot entry i is paired with
    /// companion slot i, and a bot is added when that slot has a cached DB and a member whose class
    /// is not None. Because i indexes the four-element bot arrays, the stage must define at most
    /// four bot positions. Each bot takes the stage position, rotation, relation and range, plus
    /// the guild name and symbol.
    /// </summary>
    void CreateBots(TM_StageDB vStageDB)
    {
        if (vStageDB.a_vStageData != null && vStageDB.a_vStageData.a_vStageBotData != null)
        {
            TM_ResMGR.a_inst.ClearBOTs();
            TM_StageBotData[] vStageBotCOLs = TM_Util.ListToArray(vStageDB.a_vStageData.a_vStageBotData);

            if (vStageBotCOLs != null && 0 < vStageBotCOLs.Length)
            {
                for (int i = 0; i < vStageBotCOLs.Length; i++)
                {
                    if (m_vBotDB[i] != null && m_vTerritoryBotSlots[i].a_vGuildMember.a_eClassID != TM_ClassType.None)
                    {
                        TM_ResMGR.a_inst.AddBOT(m_vBotGEARs[i], m_vBotSkillList[i]
                            , m_vBotDB[i].a_lEXP, m_vTerritoryBotSlots[i].a_vGuildMember.a_eClassID, m_vTerritoryBotSlots[i].a_vGuildMember.a_strMemberName,
                            vStageBotCOLs[i].a_vPosition, vStageBotCOLs[i].a_vRotation,
                            vStageBotCOLs[i].a_eRelation, vStageBotCOLs[i].a_fRange, a_vGUILD.a_strGuildName, a_vGUILD.a_iSymbolID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores saved companions by list position: entry i fills slot i through
    /// OnUserDetailInfoResponse. The list therefore needs at most four entries, and the config is
    /// created when missing.
    /// </summary>
    void UpdateTerritoryMemberIn()
    {
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
        {
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
        }
        List<TM_TerritoryAlong> vTerritoryMembers = TM_AccountMGR.a_inst.a_vTerritoryConfig.a_vTerritoryMemberList;
        for (int i = 0; i < vTerritoryMembers.Count; i++)
        {
            m_iSelectSlotIndex = i;
            m_vSelectMember = vTerritoryMembers[i].a_vGuildMember;
            OnUserDetailInfoResponse(vTerritoryMembers[i].a_lExp, vTerritoryMembers[i].a_eClassType, vTerritoryMembers[i].a_vGEARs, vTerritoryMembers[i].a_vSKILLs);

        }
    }

    /// <summary>
    /// Removes the first config entry whose member ID equals the serial number cached for the slot.
    /// It reads m_vBotDB[iIndex], so it must be called before ClearBot empties that slot.
    /// </summary>
    public void ClearSelectBotData(int iIndex)
    {
        if (TM_AccountMGR.a_inst.a_vTerritoryConfig == null)
        {
            TM_AccountMGR.a_inst.a_vTerritoryConfig = new TM_TerritoryConfig();
        }
        List<TM_TerritoryAlong> vTerritoryMembers = TM_AccountMGR.a_inst.a_vTerritoryConfig.a_vTerritoryMemberList;
        for (int i = 0; i < vTerritoryMembers.Count; i++)
        {
            if (m_vBotDB[iIndex].a_lSerialNO == vTerritoryMembers[i].a_vGuildMember.a_lMemberID)
            {
                vTerritoryMembers.Remove(vTerritoryMembers[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Empties the cached data of all four slots.
    /// </summary>
    void ClearBots()
    {
        for (int i = 0; i < (int)TM_TerritoryBotMemberType.count; ++i)
            ClearBot(i);
    }

    /// <summary>
    /// Only the three cached arrays are cleared; the slot UI and the config member list keep their
    /// contents.
    /// </summary>
    public void ClearBot(int iIndex)
    {
        m_vBotDB[iIndex] = null;
        m_vBotGEARs[iIndex] = null;
        m_vBotSkillList[iIndex] = null;
    }
    #endregion
}
