/*
 * Fills one row of a ranking list in one of three modes: character (level, experience gauge, class
 * icon), equipment (owner plus one gear item and its stats) or guild (name, honor, grade, members,
 * symbol, join button). Each Reset*Info entry point records the mode in m_eRankType, switches the
 * category panels and guild-only objects, and stores the ids that the click handlers later pass to
 * the account controller's API coroutines. The click handlers therefore rely on the matching reset
 * having run first. Guild detail and join replies come back through callbacks bound by method
 * name.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Total Ranking Item Ctrl")]
public class TM_TotalRankingItemCtrl : TM_SimpleComp
{
    /// <summary>
    /// Indexes into m_vRankShowType: element 0 holds the medal sprite for ranks 1 to 3, element 1
    /// the plain rank label used for every other rank.
    /// </summary>
    protected enum TM_RankShowType
    {
        Top3_over,
        Top3_under,
    }

    #region Field - Data
    /// <summary>
    /// Character number and game database id of a character row, sent with the power-info request
    /// when the row is clicked.
    /// </summary>
    protected long m_lCharNo;
    protected byte m_btGameDB;
    /// <summary>
    /// Game database id of the item owner, sent as text with the item info request.
    /// </summary>
    protected byte m_btItemGameDB;
    /// <summary>
    /// Set by ResetGuildRankInfo; the guild search and join handlers do nothing while it is null,
    /// and the signup reply reads it.
    /// </summary>
    protected TM_GuildRankingDATA m_vGuildRankingDATA;
    protected TM_GearItem m_vGearItem;
    protected TM_GearItem m_vGearITEM;
	/// <summary>
	/// Nickname of the row, compared with the player's own nickname so the player's own entry
	/// cannot be opened.
	/// </summary>
	protected string m_strNickName = string.Empty;
    /// <summary>
    /// Starts as Count, which matches no case in OnClickCharacterInfo, so clicks before any reset
    /// do nothing.
    /// </summary>
    protected TM_RankStateType m_eRankType = TM_RankStateType.Count;
    #endregion Field - Data

    #region Field - Object
    [SerializeField]
    protected UILabel[] m_vBasicLabels;
    [SerializeField]
    protected GameObject[] m_vClassICONs;
    [SerializeField]
    protected GameObject[] m_vRankingType; // TM_TotalRankMainCategory
    [SerializeField]
    protected UILabel m_vExpNumberLabel;
    [SerializeField]
    protected UISprite m_vExpGauge;
    [SerializeField]
    protected UILabel m_vExpPercentageLabel;
    
    [SerializeField]
    protected TM_ItemCtrl m_vItemCTRL;
    [SerializeField]
    protected GameObject[] m_vItemEquipState;
    [SerializeField]
    protected UILabel m_vItemName;
    [SerializeField]
    protected UILabel[] m_vItemStatNames;
    [SerializeField]
    protected UILabel[] m_vItemStatValues;

    [SerializeField]
    protected GameObject[] m_vRankShowType;

    /// <summary>
    /// Objects shown for character and equipment rows and hidden for guild rows, all toggled
    /// together by ActiveHideGuildObj.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vGuildHideObj;
    /// <summary>
    /// Guild row parts addressed by fixed index: 0 join button, 1 its label, 2 honor gauge, 3 gauge
    /// percent, 5 grade, 6 mark, 7 frame, 8 honor, 9 name, 10 to 12 panels switched for the
    /// player's own guild, 13 own honor, 14 member count; the array must hold at least 15 entries.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vGuildRankObj;
    #endregion Field - Object

    /// <summary>
    /// Character mode: panel 12 is switched back on because the own-guild path of
    /// ResetGuildRankInfo can leave it hidden.
    /// </summary>
    public void ResetCharacterRankInfo(tagRANKINGINFO vINFO)
    {
        m_eRankType = TM_RankStateType.Char;

        OnSelectRankType(TM_TotalRankMainCategory.Character);

        m_vGuildRankObj[12].SetActive(true);
        ResetClassICON(vINFO.m_btClassID);
        ActiveHideGuildObj(true);

        TM_LevelData vLevelData = TM_LevelData.ExpToLevelData(vINFO.m_lEXP);
        // With no matching level entry the method returns before labels, nickname and ids are
        // written, so they keep their earlier values.
        if (vLevelData == null) return;

        // Progress is measured from the start of the current level, taken as a_lTotalEXP minus
        // a_lEXP. Example: EXP 1500, a_lEXP 1000, a_lTotalEXP 2000 gives 500 into the level, fill
        // 0.5 and 50 percent.
        float fExpCurrAmount = vINFO.m_lEXP + vLevelData.a_lEXP - vLevelData.a_lTotalEXP;
        float fExpFillAmount = fExpCurrAmount / vLevelData.a_lEXP;
        float fExpPercent = fExpFillAmount * 100;
        m_vExpGauge.fillAmount = fExpFillAmount;
        // Stored for CheckMyChar, which the click handler runs before any request.
        m_strNickName = vINFO.m_strNickName;
        ResetBasicLabel(vINFO.m_iRanking, vLevelData.a_iLevel, vINFO.m_strNickName);
        ResetFormatKEY(m_vExpNumberLabel, "text_key_format_result_exp", vINFO.m_lEXP);
        ResetFormatKEY(m_vExpPercentageLabel, "text_key_ui_format_val_rate", fExpPercent);

		m_lCharNo = vINFO.m_lCharNo;
		m_btGameDB = vINFO.m_btGameDB;
    }

	/// <summary>
	/// Equipment mode: the same owner header as a character row, without the experience gauge, plus
	/// the ranked gear item.
	/// </summary>
	public void ResetEquipmentRankInfo(tagRANKINGINFO vINFO)
	{
        m_eRankType = TM_RankStateType.Item;

        OnSelectRankType(TM_TotalRankMainCategory.Equipment);

        m_vGuildRankObj[12].SetActive(true);
        ResetClassICON(vINFO.m_btClassID);
        ActiveHideGuildObj(true);

        TM_LevelData vLevelData = TM_LevelData.ExpToLevelData(vINFO.m_lEXP);
        if (vLevelData == null) return;

        m_strNickName = vINFO.m_strNickName;
        ResetBasicLabel(vINFO.m_iRanking, vLevelData.a_iLevel, vINFO.m_strNickName);

        // Marks the item slot as filled first; ResetItemInfo switches it back to the empty look
        // when the row has no item.
        ResetItemEquipSTATE(true);
        ResetItemInfo(vINFO.m_vGearITEM);

        m_btItemGameDB = vINFO.m_btItemGameDB;
        // A null item here makes OnClickCharacterInfo ignore clicks on this row.
        m_vGearItem = vINFO.m_vGearITEM;
    }

    /// <summary>
    /// Guild mode. bMyGuild selects the header row for the player's own guild, which shows iMyHonor
    /// instead of a join button; other rows get a join button whose label follows the guild's
    /// recruit type.
    /// </summary>
    public void ResetGuildRankInfo(TM_GuildRankingDATA vDATA, bool bMyGuild, int iMyHonor = 0)
    {
        if (vDATA == null) return;

        m_vGuildRankingDATA = vDATA;
        
        ActiveHideGuildObj(false);
        OnSelectRankType(TM_TotalRankMainCategory.Guild);
        if (bMyGuild)
        {
            // Player has no guild: only panel 11 is shown and the method returns before any guild
            // data is drawn.
            if (bMyGuild && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null)
            {
                m_vGuildRankObj[10].SetActive(false);
                m_vGuildRankObj[11].SetActive(true);
                m_vGuildRankObj[12].SetActive(false);
                return;
            }
            m_vGuildRankObj[10].SetActive(true);
            m_vGuildRankObj[11].SetActive(false);
            m_vGuildRankObj[12].SetActive(true);
            UILabel vHonorLabel = m_vGuildRankObj[13].GetComponent<UILabel>();
            if (vHonorLabel)
            {
                ResetWealth(vHonorLabel, iMyHonor);
            }
        }
        else
        {
            m_vGuildRankObj[10].SetActive(true);
            // Label of the join button; recruit types other than the three listed leave its text
            // unchanged.
            UILabel vButton = m_vGuildRankObj[1].GetComponent<UILabel>();
            if (vButton)
            {
                switch ((TM_GuildRecruitType)vDATA.a_btRecruitType)
                {
                    case TM_GuildRecruitType.freedom: vButton.text = Localization.Get("text_key_ui_guild_join_now"); break;
                    case TM_GuildRecruitType.request: vButton.text = Localization.Get("text_key_ui_guild_request"); break;
                    case TM_GuildRecruitType.invite: vButton.text = Localization.Get("text_key_ui_recruit_type_03"); break;
                }

                // The button is greyed and its collider disabled when the player already belongs
                // to a guild or the guild's recruit type is 2, so no join request can start from
                // it.
                if ((TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild != null || vDATA.a_btRecruitType == 2))
                {
                    UISprite vBtnSprite = m_vGuildRankObj[0].GetComponent<UISprite>();
                    if (vBtnSprite)
                    {
                        vBtnSprite.color = new Color32(88, 71, 68, 255);
                    }
                    Collider2D vCollider = m_vGuildRankObj[0].GetComponent<Collider2D>();
                    if (vCollider)
                    {
                        vCollider.enabled = false;
                    }
                }
            }
        }
                
        UILabel vGuildNameLabel = m_vGuildRankObj[9].GetComponent<UILabel>();
        if (vGuildNameLabel)
        {
            vGuildNameLabel.text = vDATA.a_strGuildName;
        }
        
        UILabel vExpNum = m_vGuildRankObj[8].GetComponent<UILabel>();
        if (vExpNum)
        {
            ResetWealth(vExpNum, vDATA.a_iGuildHonor);
        }

        UILabel vLevelLabel = m_vGuildRankObj[5].GetComponent<UILabel>();
        if (vLevelLabel)
        {
            ResetFormatKEY(vLevelLabel, "text_key_ui_format_val",
                TM_GuildChartDataMgr.GetGrade(vDATA.a_iGuildHonor));
        }

        UILabel vMemberLabel = m_vGuildRankObj[14].GetComponent<UILabel>();
        if (vMemberLabel)
        {
            ResetFormatKEY(vMemberLabel, "text_key_ui_format_chapter_star_count",
                vDATA.a_iMemberCount, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.MaxinumMember]);
        }

        // Gauge fill is total honor divided by the honor in the grade entry at index iGrade for
        // grades below 10; at grade 10 or more the grade number itself is the divisor. Example:
        // honor 300 at grade 2 whose entry lists 600 gives fill 0.5 and 50 percent.
        int iGuildHonor = vDATA.a_iGuildHonor;
        int iGrade = TM_GuildChartDataMgr.GetGrade(iGuildHonor);
        int iGradeHonor = (iGrade < 10) ? TM_GuildChartDataMgr.m_vGuildGradeDATA[iGrade].a_iHonor : iGrade;
        UISprite vExpGauge = m_vGuildRankObj[2].GetComponent<UISprite>();
        if (vExpGauge)
        {
            vExpGauge.fillAmount = (float)iGuildHonor / (float)iGradeHonor;
        }

        UILabel vExpPercentage = m_vGuildRankObj[3].GetComponent<UILabel>();
        if (vExpPercentage)
        {
            ResetFormatKEY(vExpPercentage, "text_key_ui_format_val_rate", vExpGauge.fillAmount * 100);
        }

        // Ranks 1 to 3 show the rank_N medal sprite; zero, negative and ranks above 3 show the
        // text label, with "-- " for ranks of 0 or below.
        if (0 >= vDATA.a_iRank || vDATA.a_iRank > 3)
        {
            m_vRankShowType[(int)TM_RankShowType.Top3_under].SetActive(true);
            m_vRankShowType[(int)TM_RankShowType.Top3_over].SetActive(false);
            ResetFormatKEY(m_vBasicLabels[0], "text_key_format_ranking", (vDATA.a_iRank <= 0) ? "-- " : vDATA.a_iRank.ToString());
        }
        else if (0 < vDATA.a_iRank && vDATA.a_iRank <= 3)
        {
            m_vRankShowType[(int)TM_RankShowType.Top3_under].SetActive(false);
            m_vRankShowType[(int)TM_RankShowType.Top3_over].SetActive(true);
            UISprite vTop3Icon = m_vRankShowType[(int)TM_RankShowType.Top3_over].GetComponent<UISprite>();
            if (vTop3Icon)
            {
                vTop3Icon.spriteName = "rank_" + vDATA.a_iRank;
            }
        }

        // The symbol id packs one byte per part, and each part's dictionary is indexed by the byte
        // at the part type's enum value. BitConverter follows the machine's byte order, so the
        // byte positions do too.
        byte[] vSymbol = System.BitConverter.GetBytes(vDATA.a_iSymbolID);
        TM_GuildSymbolPartType ePartType = TM_GuildSymbolPartType.Mark;

        TM_GuildSymbolMarkData vMarkData = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vSymbol[(int)ePartType]] as TM_GuildSymbolMarkData;
        UISprite vMarkSprite = m_vGuildRankObj[6].GetComponent<UISprite>();
        if (vMarkSprite)
        {
            vMarkSprite.spriteName = vMarkData.a_strMarkSpriteName;
        }
        ePartType = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData vMarkColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vSymbol[(int)ePartType]] as TM_GuildSymbolColorData;
        if (vMarkSprite)
        {
            vMarkSprite.color = vMarkColorData.a_vColor;
        }

        ePartType = TM_GuildSymbolPartType.Frame;

        // A frame byte that is not below the number of frame entries is reset to 0, so the lookup
        // falls back to the first entry.
        if (vSymbol[2] >= TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType].Count)
            vSymbol[2] = 0;

        TM_GuildSymbolFrameData vFrameData = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vSymbol[(int)ePartType]] as TM_GuildSymbolFrameData;
        UISprite vFrameSprite = m_vGuildRankObj[7].GetComponent<UISprite>();
        if (vFrameSprite)
        {
            vFrameSprite.spriteName = vFrameData.a_strFrameSpriteName;
        }
        ePartType = TM_GuildSymbolPartType.Frame_color;
        TM_GuildSymbolColorData vFrameColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[ePartType][vSymbol[(int)ePartType]] as TM_GuildSymbolColorData;
        if (vFrameSprite)
        {
            vFrameSprite.color = vFrameColorData.a_vColor;
        }
    }

    /// <summary>
    /// Shared by character and equipment rows: every rank display object is hidden before the one
    /// for this rank is enabled, so an earlier medal or label never stays visible.
    /// </summary>
    private void ResetBasicLabel(int iRank, int iLevel, string strNickname)
    {
        foreach (GameObject vRankObj in m_vRankShowType)
		{
			vRankObj.SetActive(false);
		}

        if (0 >= iRank || iRank > 3)
        {
            m_vRankShowType[(int)TM_RankShowType.Top3_under].SetActive(true);
            ResetFormatKEY(m_vBasicLabels[0], "text_key_format_ranking", (iRank <= 0) ? "-- " : iRank.ToString());
        }
        else if (0 < iRank && iRank <= 3)
        {
            m_vRankShowType[(int)TM_RankShowType.Top3_over].SetActive(true);
            UISprite vTop3Icon = m_vRankShowType[(int)TM_RankShowType.Top3_over].GetComponent<UISprite>();
            if (vTop3Icon)
            {
                vTop3Icon.spriteName = "rank_" + iRank;
            }
        }
        
        ResetFormatKEY(m_vBasicLabels[1], "text_key_ui_format_level", iLevel);
        ResetFormatKEY(m_vBasicLabels[2], "text_key_ui_format_val", strNickname);
    }

    /// <summary>
    /// Shows only the class icon whose index GetClass returns; unknown classes show icon 0.
    /// </summary>
    private void ResetClassICON(byte btClassID)
    {
        int iClassID = GetClass((TM_ClassType)btClassID);

        for (int ii = 0; ii < m_vClassICONs.Length; ii++)
        {
            m_vClassICONs[ii].SetActive((ii == iClassID) ? true : false);
        }
    }

    /// <summary>
    /// Activates the one category panel whose index equals the category's numeric value; only the
    /// first three entries are touched.
    /// </summary>
    private void OnSelectRankType(TM_TotalRankMainCategory eType)
    {
        for (int ii = 0; ii < 3; ii++)
        {
            m_vRankingType[ii].SetActive(((int)eType == ii) ? true : false);
        }
    }
    
    /// <summary>
    /// All three stat rows are hidden first, then one row is shown per stat the item uses; the item
    /// must not use more stats than there are rows.
    /// </summary>
    private void ResetItemInfo(TM_GearItem vITEM)
    {
        for (int ii = 0; ii < 3; ii++)
        {
            m_vItemStatNames[ii].gameObject.SetActive(false);
            m_vItemStatValues[ii].gameObject.SetActive(false);
        }
        
        if (vITEM == null)
        {
            ResetItemEquipSTATE(false);
            return;
        }

        m_vItemCTRL.ResetITEM(vITEM, TM_InventoryIconType.small);
        
        string strItemName = Localization.Get(vITEM.a_vItemData.a_strNameKey);
        // Wraps the localized name in a color tag for the item grade, written as [hex]name[-].
        string strItemColorName = "[" + TM_ResMGR.GetRatingColorHex(vITEM.a_eGrade) + "]" + strItemName + "[-]";
        ResetFormatKEY(m_vItemName, "text_key_ui_format_val", strItemColorName);
        
        for (int ii = 0; ii < vITEM.a_vItemData.a_vUseSTATs.Length; ii++)
        {
            m_vItemStatNames[ii].gameObject.SetActive(true);
            string strItemStatName = Localization.Get(TM_FormulaData.GetStatTypename(vITEM.a_vItemData.a_vUseSTATs[ii]));
            ResetFormatKEY(m_vItemStatNames[ii], "text_key_ui_format_val", strItemStatName);
            
            m_vItemStatValues[ii].gameObject.SetActive(true);
            // The stat's value on this particular item, computed by the gear item.
            int iSTATVALUE = vITEM.GetSTAT(vITEM.a_vItemData.a_vUseSTATs[ii]);
            ResetFormatKEY(m_vItemStatValues[ii], "text_key_ui_format_val", iSTATVALUE);
        }
    }
    
    /// <summary>
    /// Element 0 is the equipped look and element 1 the empty look; with fewer than two elements
    /// nothing changes.
    /// </summary>
    private void ResetItemEquipSTATE(bool bEQUIPED)
    {
        if (m_vItemEquipState == null || m_vItemEquipState.Length < 2) return;
        m_vItemEquipState[0].SetActive(bEQUIPED);
        m_vItemEquipState[1].SetActive(!bEQUIPED);
    }

    /// <summary>
    /// Maps class to icon index: burster 0, saber 1, blade 2, any other class 0.
    /// </summary>
    private int GetClass(TM_ClassType eClassID)
    {
        switch (eClassID)
        {
            case TM_ClassType.burster: return 0;
            case TM_ClassType.saber: return 1;
            case TM_ClassType.blade: return 2;
        }

        return 0;
    }

    /// <summary>
    /// Static, so one value is shared by every row: it holds the nickname of the character row
    /// clicked most recently, set before the power-info request starts.
    /// </summary>
    public static string a_strNickName { get { return m_strPickName; } set { m_strPickName = value; } }
    protected static string m_strPickName = string.Empty;
    /// <summary>
    /// Character rows request the character's power info and equipment rows the item's info, both
    /// with the game database id as text; guild rows and rows for the player's own character do
    /// nothing.
    /// </summary>
    public void OnClickCharacterInfo()
    {
        switch (m_eRankType)
        {
            case TM_RankStateType.Char:
                if (CheckMyChar() == false) return;
                m_strPickName = m_strNickName;
				
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ARENA_LOAD_CHARPOWERINFO(m_btGameDB.ToString(), m_lCharNo, null));
                break;
            case TM_RankStateType.Item:
                if (m_vGearItem == null || CheckMyChar() == false) return;
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_INFO(m_btItemGameDB.ToString(), m_vGearItem.a_lGUID));
                break;
            case TM_RankStateType.Guild:
                break;
        }
    }

    public void OnClickSearchGuildInfo()
    {
        if (m_vGuildRankingDATA == null) return;

        // The callback is found by its method name, so renaming OnGuildDetailInfoResponse breaks
        // the reply.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SEARCH(m_vGuildRankingDATA.a_strGuildName, CreateEventDelegate(this, "OnGuildDetailInfoResponse")));
    }

    /// <summary>
    /// Creates the guild info popup under the current UI's popup root, removes it again when the
    /// prefab has no info controller, and registers the controller on the current UI before filling
    /// it.
    /// </summary>
    private void OnGuildDetailInfoResponse(TM_GuildListDATA vGUILDSEARCH)
    {
        GameObject vGuildInfoManager = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_guild_info_mgr", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);

        if (vGuildInfoManager == null) return;

        TM_GuildInformationMgrCtrl vGuildInfoCtrl = vGuildInfoManager.GetComponent<TM_GuildInformationMgrCtrl>();

        if (vGuildInfoCtrl == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vGuildInfoManager);
            return;
        }

        TM_UIBase.a_vCurrentUI.a_vGuildInfoCtrl = vGuildInfoCtrl;
        vGuildInfoCtrl.ResetCTRL(vGUILDSEARCH);
    }

    public void OnClickSendEnterGuild()
    {
        // Join request: looks up the level required by the guild's recruit level setting and
        // compares it with the player's character level.
        if (m_vGuildRankingDATA == null) return;
		
		TM_GuildRecruitLevelData RecruiteLevelData = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, m_vGuildRankingDATA.a_iRecruitLevel);
		
		// Check guild info is usable
		if (RecruiteLevelData == null)
			return ;
		
		
		// Cannot sending: Does not satisfy the requirements required to join this guild
		if (RecruiteLevelData.a_iLevel > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel)
		{
			// The message receives the guild name and the required level.
			string msgFormat = string.Format(Localization.Get("text_key_ui_guild_join_condition_001"), m_vGuildRankingDATA.a_strGuildName, RecruiteLevelData.a_iLevel);
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, msgFormat, new string[] { "text_key_ui_ok" });
			return ;
		}

        // Sends a request-type invite for the guild; the answer arrives in
        // OnSignupRequestResponse, bound by name.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE((byte)TM_GuildInviteType.Request, m_vGuildRankingDATA.a_iGuildNo, CreateEventDelegate(this, "OnSignupRequestResponse")));
    }

    /// <summary>
    /// Returns false and shows a notice when the row's nickname equals the player's own.
    /// </summary>
    private bool CheckMyChar()
    {
        if (m_strNickName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_filter_my_nickname"), new string[] { "text_key_ui_ok" }, new EventDelegate[2][]);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Status 1 notifies the chat channel host of the request and, on the square screen, reloads
    /// the player's guild data. The message then depends only on the recruit type: free join
    /// reports success, request type reports that the request was sent, other types show nothing.
    /// </summary>
    private void OnSignupRequestResponse(int iStatus)
    {
        if (iStatus == 1)
        {
            TM_Session vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);

            // Without a chat channel session the method returns before any message is shown.
            if (vSession == null) return;

            vSession.SendCS_GUILD_REQ(0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, m_vGuildRankingDATA.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);

            TM_SquareUI vSquare = TM_UIBase.a_vCurrentUI as TM_SquareUI;
            if (vSquare != null)
            {
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(vSquare, "ResetGuildInfo")));
            }
        }

        switch ((TM_GuildRecruitType)m_vGuildRankingDATA.a_btRecruitType)
        {
            case TM_GuildRecruitType.freedom: TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_enter_guild_success"), new string[] { "text_key_ui_ok" }, new EventDelegate[2][]); break;
            case TM_GuildRecruitType.request: TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_send_guild_enter_msg"), new string[] { "text_key_ui_ok" }, new EventDelegate[2][]); break;
        }
    }

    /// <summary>
    /// True for character and equipment rows, false for guild rows.
    /// </summary>
    private void ActiveHideGuildObj(bool bActive)
    {
        for (int ii = 0; ii < m_vGuildHideObj.Length; ii++)
        {
            m_vGuildHideObj[ii].SetActive(bActive);
        }
    }
}
