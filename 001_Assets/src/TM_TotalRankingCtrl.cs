/*
 * Drives a ranking screen with three main categories (character, equipment, guild), sub-tabs for
 * the first two, and pages of up to twenty entries. UI handlers change the category, sub-tab or
 * page, reset the state that depends on it, and then call ResetRankList, which starts a coroutine
 * request on the account controller. RankCharacterResult and RankEquipmentResult take character
 * and equipment results, and guild results reach ResetGuildRankInfo through the delegate passed
 * with the request; each rebuilds the player's own rank row and the grid of ranking items. The
 * selected category, per-category sub-tab indices, current page and refresh countdown are shared
 * by all of these, and InitRanking returns them and the labels to the first character tab.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Total Ranking Ctrl")]
public class TM_TotalRankingCtrl : TM_Component
{
    #region constant
    /// <summary>
    /// Sizes the per-category sub-tab index array; only the Character and Equipment slots are read
    /// or reset in this class.
    /// </summary>
    protected  const int               MAIN_CATEGORY_COUNT              = 3;
    /// <summary>
    /// Page size: a grid holding exactly this many items is taken to mean another page may follow
    /// (see OnChangePage).
    /// </summary>
    protected  const int               MAXIMUM_ITEM_COUNT               = 20;
    /// <summary>
    /// Matches the four entries of the class sub-category key array.
    /// </summary>
    protected  const int               SUB_CATEGORY_CLASS_COUNT         = 4;
    /// <summary>
    /// Matches the ten entries of the equipment sub-category key array.
    /// </summary>
    protected  const int               SUB_CATEGORY_EQUIPMENT_COUNT     = 10;
    #endregion

    #region value
    protected  TM_TotalRankMainCategory     m_eMainCategoryIndex        = TM_TotalRankMainCategory.Character;
    /// <summary>
    /// Selected sub-tab per main category, indexed by the category's integer value. For Character,
    /// 0 means the current character and n means character slot n-1. For Equipment, the value is
    /// cast to TM_EquipPart to pick the equipped gear.
    /// </summary>
    protected  int[]                        m_iSubCategoryIndex         = new int[MAIN_CATEGORY_COUNT];

    /// <summary>
    /// Zero-based page sent with every ranking request; any change of category or sub-tab resets it
    /// to 0.
    /// </summary>
    protected  int                          m_iCurrentPage              = 0;

    /// <summary>
    /// Seconds until the server refreshes the ranking, taken from each result and counted down to
    /// zero in Update.
    /// </summary>
    protected float                         m_fRankingRefreshTime        = 0f;
    #endregion

    #region link variable
    [SerializeField]    protected UILabel               m_vMainCategoryLabel                = null;
    [SerializeField]    protected UILabel               m_vSubCategoryLabel                 = null;
    [SerializeField]    protected UILabel               m_vRankingRefreshTimerLabel         = null;

    /// <summary>
    /// Index 0 is the previous-page button and index 1 the next-page button, compared by reference
    /// in OnChangePage.
    /// </summary>
    [SerializeField]    protected GameObject[]          m_vPageChangeButtons                = null;
    /// <summary>
    /// Index 0 steps the main category back and index 1 steps it forward, with wraparound.
    /// </summary>
    [SerializeField]    protected GameObject[]          m_vMainCategoryChangeButtons        = null;

    [SerializeField]    protected GameObject            m_vSubCategoryBtn                   = null;
    [SerializeField]    protected GameObject            m_vSubCategoryClassList             = null;
    [SerializeField]    protected GameObject            m_vSubCategoryEquipmentList         = null;
    /// <summary>
    /// Parallel to the class key array, so a button's position here is the sub-tab index stored for
    /// Character.
    /// </summary>
    [SerializeField]    protected GameObject[]          m_vSubCategoryClassITEMs            = null;
    /// <summary>
    /// Parallel to the equipment key array; a button's position here is the equipment part index.
    /// </summary>
    [SerializeField]    protected GameObject[]          m_vSubCategoryEquipmentITEMs        = null;

    /// <summary>
    /// Row showing the player's own ranking, separate from the scrolling grid.
    /// </summary>
    [SerializeField]    protected TM_TotalRankingItemCtrl m_vMyRankInfo                     = null;

    [SerializeField]    protected UIPanel               m_vRankingPanel                     = null;
    [SerializeField]    protected UIScrollView          m_vRankingScrollView                = null;
    [SerializeField]    protected UIGrid                m_vRankingGrid                      = null;
    #endregion

    #region multi lang
    /// <summary>
    /// Label keys indexed by main category value; the third entry is used for the guild tab.
    /// </summary>
    private string[]        m_strMainCategotyKEYs                           = { "text_key_ui_ranking_main_category_01",
                                                                                "text_key_ui_ranking_main_category_02",
                                                                                "text_key_ui_lobby_guild" };

    private string[]        m_strSubCategotyClassKEYs                       = { "text_key_ui_ranking_item_category_11",
                                                                                "text_key_ui_ranking_item_category_12",
                                                                                "text_key_ui_ranking_item_category_13",
                                                                                "text_key_ui_ranking_item_category_14" };
    
    private string[]        m_strSubCategotyEquipmentKEYs                   = { "text_key_ui_ranking_item_category_01",
                                                                                "text_key_ui_ranking_item_category_02" ,
                                                                                "text_key_ui_ranking_item_category_03",
                                                                                "text_key_ui_ranking_item_category_04",
                                                                                "text_key_ui_ranking_item_category_05",
                                                                                "text_key_ui_ranking_item_category_06",
                                                                                "text_key_ui_ranking_item_category_07",
                                                                                "text_key_ui_ranking_item_category_08",
                                                                                "text_key_ui_ranking_item_category_09",
                                                                                "text_key_ui_ranking_item_category_10" };
    #endregion

    #region public interface
    /// <summary>
    /// Reset order matters: the indices must be zeroed before the labels are rebuilt, because both
    /// labels read them, and ResetSubCategoryList then fires the first sub-tab button's click
    /// handlers before the list is requested.
    /// </summary>
    public void InitRanking()
    {
        m_eMainCategoryIndex = TM_TotalRankMainCategory.Character;
        m_iSubCategoryIndex[(int)TM_TotalRankMainCategory.Character] = 0;
        m_iSubCategoryIndex[(int)TM_TotalRankMainCategory.Equipment] = 0;

        m_vSubCategoryClassList.SetActive(false);
        m_vSubCategoryEquipmentList.SetActive(false);

        ResetMainCategoryLabel();
        ResetSubCategotyLabel();

        ResetSubCategoryList();
        ResetRankList();
    }
    #endregion

    /// <summary>
    /// Counts the refresh timer down by frame time and redraws its label every frame, even after it
    /// reaches zero.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_fRankingRefreshTime > 0f)
        {
            m_fRankingRefreshTime -= Time.deltaTime;
            m_fRankingRefreshTime = Mathf.Max(0f, m_fRankingRefreshTime);
        }

        UpdateRankingRefreshTimerLabel();
    }

    #region UI event
    /// <summary>
    /// ResetInfo runs before stepping so the new category starts on sub-tab 0, page 0, with both
    /// dropdowns closed. Stepping wraps: back from Character goes below zero and becomes Guild, and
    /// forward from Guild reaches Count and becomes Character.
    /// </summary>
    public void OnChangeMainCategory(GameObject vButton)
    {
        ResetInfo();

        if (m_vMainCategoryChangeButtons[0] == vButton) { m_eMainCategoryIndex--; }
        if (m_vMainCategoryChangeButtons[1] == vButton) { m_eMainCategoryIndex++; }

        if (m_eMainCategoryIndex < 0) { m_eMainCategoryIndex = TM_TotalRankMainCategory.Guild; }
        else if (m_eMainCategoryIndex >= TM_TotalRankMainCategory.Count) { m_eMainCategoryIndex = TM_TotalRankMainCategory.Character; }

        ChangeInfo();
    }

    /// <summary>
    /// Selecting the tab that is already shown does nothing, so its page and sub-tab are kept.
    /// </summary>
    public void ChangeCategoryTab(TM_TotalRankMainCategory eType)
    {
        if (eType == m_eMainCategoryIndex) return;

        m_eMainCategoryIndex = eType;

        ResetInfo();

        ChangeInfo();
    }

    private void ResetInfo()
    {
        m_vSubCategoryClassList.SetActive(false);
        m_vSubCategoryEquipmentList.SetActive(false);
        m_iSubCategoryIndex[(int)TM_TotalRankMainCategory.Character] = 0;
        m_iSubCategoryIndex[(int)TM_TotalRankMainCategory.Equipment] = 0;
        m_iCurrentPage = 0;
    }

    /// <summary>
    /// Only Character and Equipment refresh the sub-category label and list, because the
    /// sub-category arrays hold entries for those two categories only; Guild just hides the
    /// sub-category button.
    /// </summary>
    private void ChangeInfo()
    {
        switch (m_eMainCategoryIndex)
        {
            case TM_TotalRankMainCategory.Character:
            case TM_TotalRankMainCategory.Equipment:
                m_vSubCategoryBtn.SetActive(true);
                ResetSubCategotyLabel();
                ResetSubCategoryList();
                break;
            case TM_TotalRankMainCategory.Guild:
                m_vSubCategoryBtn.SetActive(false);
                break;
        }

        ResetMainCategoryLabel();
        ResetRankList();
    }

    /// <summary>
    /// Toggles the dropdown of the current category and always closes the other one, so at most one
    /// list is open; on the guild tab the button does nothing.
    /// </summary>
    public void OnSubCategoryOnOff()
    {
        switch (m_eMainCategoryIndex)
        {
            case TM_TotalRankMainCategory.Character:
                m_vSubCategoryEquipmentList.SetActive(false);
                m_vSubCategoryClassList.SetActive(!m_vSubCategoryClassList.activeSelf);
                break;
            case TM_TotalRankMainCategory.Equipment:
                m_vSubCategoryClassList.SetActive(false);
                m_vSubCategoryEquipmentList.SetActive(!m_vSubCategoryEquipmentList.activeSelf);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Clicking the already selected item returns at once and sends no request.
    /// </summary>
    public void OnSubCategoryItemSelect(GameObject vSelectITEM)
    {
        GameObject[][] vSubCategoryITEMs = { m_vSubCategoryClassITEMs, m_vSubCategoryEquipmentITEMs };

        if (vSelectITEM == vSubCategoryITEMs[(int)m_eMainCategoryIndex][m_iSubCategoryIndex[(int)m_eMainCategoryIndex]])
        {
            return;
        }

        // Finds the clicked button's position in the current category's item array; if it is not
        // there, the old sub-tab index stays, but the page is still reset and the list reloaded.
        for(int iRepeat = 0; iRepeat < vSubCategoryITEMs[(int)m_eMainCategoryIndex].Length; iRepeat++)
        {
            if (vSelectITEM != vSubCategoryITEMs[(int)m_eMainCategoryIndex][iRepeat]) continue;

            m_iSubCategoryIndex[(int)m_eMainCategoryIndex] = iRepeat;
            break;
        }

        m_iCurrentPage = 0;

        ResetSubCategotyLabel();
        ResetRankList();
    }

    /// <summary>
    /// The number of items currently in the grid decides whether a next page exists. Example: 20
    /// items means the next button advances, while 13 items shows the last-page message.
    /// </summary>
    public void OnChangePage(GameObject vButton)
    {
        int iITEMCount = m_vRankingGrid.GetChildList().Count;

        if ((m_vPageChangeButtons[0] == vButton)
            && (0 < m_iCurrentPage))
        {
            m_iCurrentPage--;
        }
        else if ((m_vPageChangeButtons[0] == vButton)
                && (0 >= m_iCurrentPage))
        {
            // 첫 슬롯이라는 메세지 출력
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_first_page"), new string[] { "text_key_ui_ok" });
            // Returns before ResetRankList, so no request is sent from the first page.
            return;
        }
        else if ((m_vPageChangeButtons[1] == vButton)
            && (iITEMCount == MAXIMUM_ITEM_COUNT))
        {
            m_iCurrentPage++;
        }
        else if ((m_vPageChangeButtons[1] == vButton)
                && (iITEMCount < MAXIMUM_ITEM_COUNT))
        {
            // 마지막 슬롯이라는 메세지 출력
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"), new string[] { "text_key_ui_ok" });
            // Returns without a request; this is the only way the next button stops paging.
            return;
        }

        // If the grid holds more than MAXIMUM_ITEM_COUNT items or the button matches neither
        // entry, no branch runs and the current page is simply requested again.
        m_iCurrentPage = Mathf.Max(0, m_iCurrentPage);
        ResetRankList();
    }
    #endregion

    #region private method
    /// <summary>
    /// Starts the request for the current category, sub-tab and page; the grid is filled later when
    /// the result arrives.
    /// </summary>
    private void ResetRankList()
    {
        int iSubCategotyIndex = m_iSubCategoryIndex[(int)m_eMainCategoryIndex];

        switch (m_eMainCategoryIndex)
        {
            case TM_TotalRankMainCategory.Character:
            {
                // Sub-tab 0 uses the default character; sub-tab n asks for slot n-1, e.g. class
                // tab 2 looks up slot 1. The unshifted sub-tab index is what goes to the server.
                TM_CharacterDB vDB = (iSubCategotyIndex > 0) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB((byte)(iSubCategotyIndex - 1)) : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

                // With no character for that slot, no request is made and the previous list stays
                // on screen.
                if (null != vDB)
                {
                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_RANKING_CHARACTER(vDB.a_lSerialNO, (byte)iSubCategotyIndex, m_iCurrentPage));
                }    
            }
            break;
            case TM_TotalRankMainCategory.Equipment:
            {
                TM_GearItem vGearItemDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetGearItem((TM_EquipPart)iSubCategotyIndex);

                // 아이템이 없으면 리턴한다
                if(null == vGearItemDB)
                {
                    // With nothing equipped in that part, the grid is emptied and the own-rank row
                    // hidden instead of sending a request.
                    ResetRankingPanel();
                    if (null != m_vMyRankInfo) m_vMyRankInfo.gameObject.SetActive(false);
                    return;
                }

                long lItemGUID = (null == vGearItemDB) ? 0 : vGearItemDB.a_lGUID;
                
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_RANKING_EQUIPMENT(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lSerialNO, lItemGUID, (byte)iSubCategotyIndex, m_iCurrentPage));
            }
            break;
            case TM_TotalRankMainCategory.Guild:
            // The callback is bound by the name string "ResetGuildRankInfo", so renaming that
            // method also requires changing this string.
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_RANK(m_iCurrentPage, CreateEventDelegate(this, "ResetGuildRankInfo")));
            break;
        }
    }

    /// <summary>
    /// A zero ranking means the player is unranked, so the own row gets a class and EXP filled in
    /// locally. Example: on sub-tab 0 with slot index 2 the class ID becomes 3 and the EXP comes
    /// from slot 2; on sub-tab 3 the class ID is 3 and the EXP also comes from slot 2.
    /// </summary>
    public void RankCharacterResult(tagRANKINGINFO vMYINFO, float fRefreshTime, tagRANKINGINFO[] vRANKINGINFOs)
    {
        m_fRankingRefreshTime = fRefreshTime;

        // 순위가 없는 상태면 랭킹 클래스을 On 한다
        if (0 == vMYINFO.m_iRanking)
        {
            byte btClassID = (byte)m_iSubCategoryIndex[(int)m_eMainCategoryIndex];
            vMYINFO.m_btClassID = (btClassID == 0) ? (byte)(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex + 1) : btClassID;
            vMYINFO.m_lEXP = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB((byte)(vMYINFO.m_btClassID - 1)).a_lEXP;
        }

        ResetMyRankInfo(vMYINFO);
        ResetRankingList(vRANKINGINFOs);
    }

    /// <summary>
    /// The refresh time is taken first; if the character or the gear in the selected part is
    /// missing, the method returns before touching either the own row or the grid.
    /// </summary>
    public void RankEquipmentResult(tagRANKINGINFO vMYINFO, float fRefreshTime, tagRANKINGINFO[] vRANKINGINFOs)
    {
        m_fRankingRefreshTime = fRefreshTime;

        // 장비를 착용하지 않았으면 return
        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (null == vDB) return;

        TM_GearItem vGearItemDB = vDB.GetGearItem((TM_EquipPart)m_iSubCategoryIndex[(int)m_eMainCategoryIndex]);
        if (null == vGearItemDB) return;

        // Attaches the locally equipped item to the player's own row, which is then drawn from it.
        vMYINFO.m_vGearITEM = vGearItemDB;
        ResetMyRankInfo(vMYINFO);
        ResetRankingList(vRANKINGINFOs);
    }

    /// <summary>
    /// Shows the own-rank row and fills it for Character or Equipment; on the guild tab it is only
    /// activated, since guild data is drawn by ResetGuildRankInfo.
    /// </summary>
    private void ResetMyRankInfo(tagRANKINGINFO vInfo)
    {
        if (null == m_vMyRankInfo ) return;

        m_vMyRankInfo.gameObject.SetActive(true);

        switch (m_eMainCategoryIndex)
        {
            case TM_TotalRankMainCategory.Character:
                m_vMyRankInfo.ResetCharacterRankInfo(vInfo);
                break;
            case TM_TotalRankMainCategory.Equipment:
                m_vMyRankInfo.ResetEquipmentRankInfo(vInfo);
                break;
        }
    }

    /// <summary>
    /// Destroys every current grid item and scrolls back to the top, so a new page starts empty and
    /// at the first row.
    /// </summary>
    private void ResetRankingPanel()
    {
        System.Collections.Generic.List<Transform> itemlist = m_vRankingGrid.GetChildList();
        foreach (Transform item in itemlist)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
        }

        m_vRankingScrollView.transform.localPosition = new Vector3(0f, 0f);     //panel은 그대로 두고 scroll view만 위로 올림
        // The clip offset is zeroed together with the scroll view position, so the clipped area
        // lines up with it again.
        m_vRankingPanel.clipOffset = new Vector2(0f, 0f);
        m_vRankingScrollView.ResetPosition();
    }

    /// <summary>
    /// Always clears the grid first, so a null result leaves an empty list. Each entry gets one new
    /// item prefab; an entry whose prefab fails to load or has no TM_TotalRankingItemCtrl is
    /// skipped, so the grid can hold fewer items than entries.
    /// </summary>
    private void ResetRankingList(tagRANKINGINFO[] vINFOMATIONs)
    {
        ResetRankingPanel();

        if (null == vINFOMATIONs) return;

        for (int iRepeat = 0; iRepeat < vINFOMATIONs.Length; iRepeat++)
        {
            GameObject vAssetObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_total_ranking", m_vRankingGrid.transform);

            if (null == vAssetObj) continue;

            TM_TotalRankingItemCtrl vAssetCtrl = vAssetObj.GetComponent<TM_TotalRankingItemCtrl>();
            if (null == vAssetCtrl)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vAssetObj);
                continue;
            }

            switch (m_eMainCategoryIndex)
            {
                case TM_TotalRankMainCategory.Character:
                    vAssetCtrl.ResetCharacterRankInfo(vINFOMATIONs[iRepeat]);
                    break;
                case TM_TotalRankMainCategory.Equipment:
                    vAssetCtrl.ResetEquipmentRankInfo(vINFOMATIONs[iRepeat]);
                    break;
            }
        }

        // Asks the grid to lay out its new children.
        m_vRankingGrid.repositionNow = true;
    }

    private void ResetMainCategoryLabel()
    {
        string strMainCategoryText = Localization.Get(m_strMainCategotyKEYs[(int)m_eMainCategoryIndex]);
        ResetFormatKEY(m_vMainCategoryLabel, "text_key_ui_format_val", strMainCategoryText);
    }

    /// <summary>
    /// Called only for Character and Equipment, since the key table holds just those two
    /// sub-category arrays.
    /// </summary>
    private void ResetSubCategotyLabel()
    {
        int iSubCategotyIndex = m_iSubCategoryIndex[(int)m_eMainCategoryIndex];

        string[][] aSubCategotys = { m_strSubCategotyClassKEYs, m_strSubCategotyEquipmentKEYs };
        string strSubCategoryText  = Localization.Get(aSubCategotys[(int)m_eMainCategoryIndex][iSubCategotyIndex]);

        ResetFormatKEY(m_vSubCategoryLabel, "text_key_ui_format_val", strSubCategoryText);
    }

    /// <summary>
    /// The remaining seconds are split through TimeSpan. Example: 3725.4 seconds shows 1 hour, 2
    /// minutes, 5 seconds. TimeSpan.Hours is 0 to 23, so whole days are not shown.
    /// </summary>
    private void UpdateRankingRefreshTimerLabel()
    {
        if (null == m_vRankingRefreshTimerLabel)
        {
            return;
        }

        System.TimeSpan remainingTimeSpan = System.TimeSpan.FromSeconds(m_fRankingRefreshTime);
        ResetFormatKEY(m_vRankingRefreshTimerLabel, "text_key_ui_ranking_refresh_time_format2", remainingTimeSpan.Hours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
    }

    /// <summary>
    /// Picks the current category's first sub-category button and runs its UIEventTrigger onClick
    /// delegates, acting as a click on the first sub-tab. The loop only acts on the entry equal to
    /// that first button. Guild's slot here is null, and ChangeInfo does not call this for Guild.
    /// </summary>
    private void ResetSubCategoryList()
    {
        GameObject[][] vSubCategoryITEMs    = { m_vSubCategoryClassITEMs, m_vSubCategoryEquipmentITEMs, null };
        GameObject vMainCategoryITEM        = vSubCategoryITEMs[(int)m_eMainCategoryIndex][0];

        if (null == vMainCategoryITEM)
        {
            return;
        }

        foreach (GameObject objSubCategoryITEMs in vSubCategoryITEMs[(int)m_eMainCategoryIndex])
        {
            if (vMainCategoryITEM != objSubCategoryITEMs ) continue;

            UIEventTrigger vEventTrigger = objSubCategoryITEMs.GetComponent<UIEventTrigger>();
            if ( null == vEventTrigger ) continue;

            EventDelegate.Execute(vEventTrigger.onClick);
        }   
    }

    /// <summary>
    /// Callback for the guild request: applies the refresh time, clears the grid, builds the
    /// guild's own row, then adds one item per guild entry. Without a guild, the own row uses
    /// symbol -1 and an empty name.
    /// </summary>
    private void ResetGuildRankInfo(TM_GuildRankingDATA[] vRankDATA, int iGuildRank, int iGuildHonor, int iMyHonor, int iSecond, int iMemberCount)
    {
        m_fRankingRefreshTime = iSecond;

        ResetRankingPanel();

        TM_GuildRankingDATA vMyInfo = new TM_GuildRankingDATA();
        vMyInfo.a_iRank = iGuildRank;
        vMyInfo.a_iGuildHonor = iGuildHonor;
        vMyInfo.a_iMemberCount = iMemberCount;
        vMyInfo.a_iSymbolID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? -1 : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID;
        vMyInfo.a_strGuildName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null ? string.Empty : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;

        m_vMyRankInfo.gameObject.SetActive(true);
        // The own row is drawn with the flag true and the player's own honor; list items below use
        // false and 0.
        m_vMyRankInfo.ResetGuildRankInfo(vMyInfo, true, iMyHonor);

        if (null == vRankDATA)
        {
            // A null guild list still triggers a reposition of the emptied grid.
            m_vRankingGrid.repositionNow = true;
            return;
        }

        for (int iRepeat = 0; iRepeat < vRankDATA.Length; iRepeat++)
        {
            GameObject vAssetObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_total_ranking", m_vRankingGrid.transform);

            if (null == vAssetObj) continue;

            TM_TotalRankingItemCtrl vAssetCtrl = vAssetObj.GetComponent<TM_TotalRankingItemCtrl>();
            if (null == vAssetCtrl)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vAssetObj);
                continue;
            }

            vAssetCtrl.ResetGuildRankInfo(vRankDATA[iRepeat], false, 0);
        }

        m_vRankingGrid.repositionNow = true;
    }

    public void OnCloseRanking()
    {
        TM_UIBase.a_vCurrentUI.OnCloseTotalRanking();
    }

    /// <summary>
    /// Reloads the current guild page only when the guild tab is showing; on other tabs it does
    /// nothing.
    /// </summary>
    public void TryResetGuildRanking()
    {
        if (TM_TotalRankMainCategory.Guild != m_eMainCategoryIndex) return;

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_RANK(m_iCurrentPage, CreateEventDelegate(this, "ResetGuildRankInfo")));
    }

    /// <summary>
    /// Opens the tab selection popup as a child of the pressed button; a popup without
    /// TM_SelectRankingTabCtrl is destroyed again.
    /// </summary>
    public void OnClickCategoryTab(GameObject vBtn)
    {
        if (null == vBtn) { return; }

        GameObject vAssetObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_select_ranking_tab", vBtn.transform);
        if (null == vAssetObj) { return; }

        TM_SelectRankingTabCtrl vAssetCtrl = vAssetObj.GetComponent<TM_SelectRankingTabCtrl>();
        if (null == vAssetCtrl)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vAssetObj);
            return;
        }        
    }
    #endregion

    /// <summary>
    /// Read-only view of the zero-based page last requested.
    /// </summary>
    public int a_iCurrentPage
    {
        get { return m_iCurrentPage; }
    }

}
