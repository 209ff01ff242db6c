/// <summary>
/// Drives the raid preparation screen, and ResetScreen must run first. ResetScreen rebuilds the
/// difficulty list, the three party slots and the reward cards in that order, then starts the
/// step-by-step explanation text. Selection state is held in m_vSelectITEM (difficulty),
/// m_vSelectReward (reward card) and m_vAlongFriends (the companions for slots 2 and 3); the slot
/// controls read the selected stage back through a_vDifficultyItemCTRL. TryStartRaid checks the
/// prerequisites and calls the stage-start API with OnStartRaid as its callback. OnStartRaid spawns
/// bots from the companions, saves the choices to the account's raid config and loads the stage
/// scene.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/RaidPrepare Ctrl")]
public class TM_RaidPrepareCtrl : TM_SimpleComp 
{
    /// <summary>
    /// Message box that is currently open. While it is set, DoCloseRaidPrepare closes only this box
    /// and leaves the screen open.
    /// </summary>
    protected UnityEngine.GameObject  m_vRequestMsgUI;
	
    /// <summary>
    /// Stored by ResetScreen and executed once by DoCloseRaidPrepare when the screen closes.
    /// </summary>
    protected EventDelegate m_vCloseFunc;
    
    protected const string  m_strInfoKEY = "text_key_url_raid_explanation_global";

    /// <summary>
    /// Companions for slots 2 and 3, where slot value N uses index N-1. A saved config restores
    /// them only when its array also has exactly 2 entries.
    /// </summary>
    protected TM_RaidAlong[] m_vAlongFriends = new TM_RaidAlong[2];
    protected bool[]         m_bBotMyBotCheck = new bool[2];

    /// <summary>
    /// Index of the next explanation key; when it equals the key count, every key has been shown.
    /// </summary>
    private int m_iCurrentRaidExplainSTEP = 0;

    private TM_RaidDifficultyItemCtrl m_vSelectITEM;
    private TM_RaidInviteSlotCtrl     m_vSelectSLOT;
    private TM_RaidRewardSlotCtrl  m_vSelectReward;

    [UnityEngine.SerializeField] protected UIPanel       m_vRaidDifiicultyPanel;
    [UnityEngine.SerializeField] protected UIScrollView  m_vRaidDifficultyScrollView;
    [UnityEngine.SerializeField] protected UIGrid        m_vRaidDifficultyGrid;
    [UnityEngine.SerializeField] protected UIPanel       m_vRaidRewardPanel;
    [UnityEngine.SerializeField] protected UIScrollView  m_vRaidRewardScrollView;
    [UnityEngine.SerializeField] protected UIGrid        m_vRaidRewardGrid;
    [UnityEngine.SerializeField] protected string []     m_strRaidExplainKEYs;
    [UnityEngine.SerializeField] protected UILocalize    m_vRaidExplainLocalize;
    [UnityEngine.SerializeField] protected UnityEngine.GameObject m_vRaidExplainNextCursor;

    [UnityEngine.SerializeField] protected TM_StageCtrl             m_vStageCTRL;
    [UnityEngine.SerializeField] protected TM_RaidInviteFriendCtrl  m_vFriendListCTRL;
    [UnityEngine.SerializeField] protected TM_RaidInviteSlotCtrl[]  m_vInviteSlot;

    /// <summary>
    /// Slot controls indexed by TM_RaidSlotInfo, so entries for slot1 to slot3 must be assigned in
    /// the inspector.
    /// </summary>
    [UnityEngine.SerializeField] protected TM_RaidInviteSlotCtrl [] m_vSLOTs;

    public TM_RaidInviteFriendCtrl a_vFriendListCTRL
    {
        get { return m_vFriendListCTRL;  }
    }

    public TM_RaidDifficultyItemCtrl a_vDifficultyItemCTRL
    {
        get { return m_vSelectITEM;  }
    }

    public TM_RaidAlong [] a_vAlongFriends
    {
        get { return m_vAlongFriends; }
    }

    /// <summary>
    /// Rebuilds the difficulty grid with one item for each raid-type stage in the Stage chart. Each
    /// item gets the stage's a_iMission, cast to a difficulty, plus a delegate to
    /// SelectDifficultyResponse that carries that same difficulty. The difficulty saved in the raid
    /// config is then selected, with very_easy used when no config exists.
    /// </summary>
    private void InitRaidDifficulty()
    {
        // Grid 설정 초기화
        foreach (UnityEngine.Transform vChild in m_vRaidDifficultyGrid.GetChildList())
            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);

        TM_ChartDB vChart = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.Stage);
        // With no Stage chart the grid stays empty and no difficulty is selected.
        if (vChart == null)
            return;

        System.Collections.Generic.Dictionary<int, TM_ChartData>  dicData = vChart.GetDIC();
        foreach(TM_StageData vStageDATA in dicData.Values)
        {
            if (vStageDATA.a_eType != TM_StageType.raid)
                continue;

            UnityEngine.GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_raid_difficulty",
                                                                                 m_vRaidDifficultyGrid.transform);
            if (vObject == null)
                continue;

            TM_RaidDifficultyItemCtrl vDifiicultyCTRL = vObject.GetComponent<TM_RaidDifficultyItemCtrl>();
            // Objects without the item controller are destroyed, so SelectDifficultyResponse can
            // treat every grid child as a difficulty item.
            if (vDifiicultyCTRL == null)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
                continue;
            }

            vDifiicultyCTRL.ResetITEM((TM_RaidStageDifficulty)vStageDATA.a_iMission, vStageDATA, CreateEventDelegate(this, "SelectDifficultyResponse", ((TM_RaidStageDifficulty)vStageDATA.a_iMission)));
        }

        m_vRaidDifficultyGrid.repositionNow = true;

        TM_RaidStageDifficulty eDifficulty = TM_AccountMGR.a_inst.a_vRaidConfig == null ? TM_RaidStageDifficulty.very_easy : TM_AccountMGR.a_inst.a_vRaidConfig.a_eDifficulty;

        // Selecting here also recalculates the slots and the reward labels. This happens before
        // InitSLOT and InitRewards rebuild them, and both of those run again afterwards.
        SelectDifficultyResponse(eDifficulty);
    }

    /// <summary>
    /// Enables the UI camera and clears both companions. It restores them from the raid config only
    /// when the saved array length matches, then fills every slot through CalcSlot. On the first
    /// open, the raid explanation URL is shown and the flag is saved so that it does not open
    /// again.
    /// </summary>
    private void InitSLOT()
    {
        ((UnityEngine.Behaviour)TM_UIBase.a_vCurrentUI.a_vUICamera).enabled = true;

        #region Friend Along and Bot Slot Setting
        // Bot Slot에 노출될 친구구성 설정
        for (int iIndex = 0; iIndex < m_vAlongFriends.Length; iIndex++ )
            m_vAlongFriends[iIndex] = null;

        if (TM_AccountMGR.a_inst.a_vRaidConfig != null            && 
            TM_AccountMGR.a_inst.a_vRaidConfig.a_vALONGs != null  && 
            TM_AccountMGR.a_inst.a_vRaidConfig.a_vALONGs.Length == m_vAlongFriends.Length)
        {
            for (int iIndex = 0; iIndex < TM_AccountMGR.a_inst.a_vRaidConfig.a_vALONGs.Length; iIndex++)
                m_vAlongFriends[iIndex] = TM_AccountMGR.a_inst.a_vRaidConfig.a_vALONGs[iIndex];
        }

        #endregion

        // The loop relies on slot1 to slot3 being consecutive enum values that end at count.
        for (TM_RaidSlotInfo eSLOT = TM_RaidSlotInfo.slot1; eSLOT < TM_RaidSlotInfo.count; ++eSLOT)
            CalcSlot(eSLOT);

        #region 오픈되면 튜토리얼 노출
        if (TM_ResMGR.a_inst.a_CheckRaidExplanation == false)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
            TM_ResMGR.a_inst.a_CheckRaidExplanation = true;

            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Raid);
        }
        #endregion
    }

    /// <summary>
    /// Groups the raid shop entries by reward kind, taken from the shop ID. For example, ID 103201
    /// gives 103201 % 103000 = 201, and 201 / 100 = 2, so it goes to the third kind. One card is
    /// then created per kind and given that kind's list; InitRaidReward ignores any list that does
    /// not hold one entry per difficulty. Finally, the saved reward kind is selected.
    /// </summary>
    private void InitRewards()
    {
        System.Collections.Generic.List<TM_ShopBase> [] vRewards = new System.Collections.Generic.List<TM_ShopBase>[(int)TM_RaidRewardKindType.count];

        foreach(TM_ShopBase vBASE in TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.raid])
        {
            if (vBASE == null)
                continue;

            TM_RaidRewardKindType  eType = (TM_RaidRewardKindType)(vBASE.a_vShopData.a_iID % 103000 / 100);
            if (vRewards[(int)eType] == null)
                 vRewards[(int)eType] = new System.Collections.Generic.List<TM_ShopBase>();

            vRewards[(int)eType].Add(vBASE);
        }

        foreach (UnityEngine.Transform vChild in m_vRaidRewardGrid.GetChildList())
        {
            if (vChild == null)
                continue;

            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);
        }

        for(TM_RaidRewardKindType eType = TM_RaidRewardKindType.weapon; eType < TM_RaidRewardKindType.count; ++eType)
        {
            UnityEngine.GameObject vObject = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_raid_reward",
                                                                                 m_vRaidRewardGrid.transform);
            if (vObject == null)
                continue;

            TM_RaidRewardSlotCtrl vSlotCtrl = vObject.GetComponent<TM_RaidRewardSlotCtrl>();
            if (vSlotCtrl == null)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vObject);
                continue;
            }

            // Uses the saved difficulty, not m_vSelectITEM, with the same very_easy fallback as
            // InitRaidDifficulty.
            TM_RaidStageDifficulty eCurrDifficulty = TM_AccountMGR.a_inst.a_vRaidConfig == null ? TM_RaidStageDifficulty.very_easy : TM_AccountMGR.a_inst.a_vRaidConfig.a_eDifficulty;

            vSlotCtrl.InitRaidReward(eType, eCurrDifficulty, CreateEventDelegate(this, "SelectRewardResponse", vSlotCtrl),
                                     TM_Util.ListToArray<TM_ShopBase>(vRewards[(int)eType]));
        }

        // count stands for "no saved choice" and fails the range check below, so no card is
        // selected.
        TM_RaidRewardKindType eSelect = TM_AccountMGR.a_inst.a_vRaidConfig == null ? TM_RaidRewardKindType.count : TM_AccountMGR.a_inst.a_vRaidConfig.a_eRewardSelect;
        if (eSelect >= TM_RaidRewardKindType.weapon && eSelect < TM_RaidRewardKindType.count)
        {
            // Uses the kind as a child index, which matches only while one card exists per kind in
            // the order the loop above created them.
            UnityEngine.Transform vChild = m_vRaidRewardGrid.GetChildList()[(int)eSelect];
            if (vChild != null)
            {
                TM_RaidRewardSlotCtrl vSlotCTRL = vChild.GetComponent<TM_RaidRewardSlotCtrl>();
                if (vSlotCTRL != null)
                    SelectRewardResponse(vSlotCTRL, eSelect);
            }
        }

        // 생성된 Gridㅌ를 다시 잡아주자
        m_vRaidRewardGrid.repositionNow = true;
    }

    /// <summary>
    /// Turns the selection object on only for the card whose kind equals eReward and stores that
    /// card as m_vSelectReward. If no card matches, the previous m_vSelectReward is kept.
    /// </summary>
    private void SelectRewardResponse(TM_RaidRewardSlotCtrl vSelectReward, TM_RaidRewardKindType eReward)
    {
        foreach (UnityEngine.Transform vChild in m_vRaidRewardGrid.GetChildList())
        {
            if (vChild == null)
                continue;

            TM_RaidRewardSlotCtrl vRewardSlotCTRL = vChild.GetComponent<TM_RaidRewardSlotCtrl>();
            if (vRewardSlotCTRL == null)
                continue;

            if (vRewardSlotCTRL.DoSelectReward(eReward))
                m_vSelectReward = vRewardSlotCTRL;
        }
    }

    /// <summary>
    /// Updates the highlight on every difficulty item. For the item that matches, it stores the
    /// item, recomputes all three slots (their ratings depend on the stage level) and rewrites
    /// every reward card's labels for that difficulty.
    /// </summary>
    private void SelectDifficultyResponse(TM_RaidStageDifficulty eDifficulty)
    {
        foreach (UnityEngine.Transform vChild in m_vRaidDifficultyGrid.GetChildList())
        {
            TM_RaidDifficultyItemCtrl vItemCTRL = vChild.GetComponent<TM_RaidDifficultyItemCtrl>();
            if (vItemCTRL == null)
                continue;

            vItemCTRL.UpdateSelectITEM(eDifficulty);
            if (eDifficulty == vItemCTRL.difficulty)
            {
                m_vSelectITEM = vItemCTRL;

                // 슬롯재검사 (현재는 BOT정보를 알수 없으니 하드코드하겟다..)
                for (TM_RaidSlotInfo eSLOT = TM_RaidSlotInfo.slot1; eSLOT < TM_RaidSlotInfo.count; ++eSLOT)
                    m_vSLOTs[(int)eSLOT].CalcSLOTSTATE();

                foreach (UnityEngine.Transform vGridChild in m_vRaidRewardGrid.GetChildList())
                {
                    if (vGridChild == null)
                        continue;

                    TM_RaidRewardSlotCtrl vRewardSlotCTRL = vGridChild.GetComponent<TM_RaidRewardSlotCtrl>();
                    if (vRewardSlotCTRL == null)
                        continue;

                    vRewardSlotCTRL.ResetRewardINFO(m_vSelectITEM.difficulty);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for the screen. The close callback is stored before the three Init steps run,
    /// and the explanation restarts from its first key.
    /// </summary>
    public void ResetScreen(EventDelegate vCloseFunc)
    {
        m_vCloseFunc = vCloseFunc;

        InitRaidDifficulty();
        InitSLOT();
        InitRewards();

        m_iCurrentRaidExplainSTEP = 0;
        // Shows the first explanation key and moves the step to 1.
        DoTryNextExplainStep();
        m_vRaidExplainNextCursor.SetActive(true);

        TM_TutorialMGR.a_inst.ChoiceTutorial(TM_TutorialTYPE.Prepare_Raid);
    }

    /// <summary>
    /// Builds the character for one slot. Slot 1 always uses the player's own character and
    /// nickname. Slots 2 and 3 build a new character from the companion's class data, equip its
    /// gear, add its skills, set its experience and recompute its stats. Missing companion or class
    /// data leaves the slot empty, with a null character and an empty name.
    /// </summary>
    private void CalcSlot(TM_RaidSlotInfo eSLOT)
    {
        TM_CharacterDB vCharDB = null;
        string         strName = string.Empty;

        switch (eSLOT)
        {
            case TM_RaidSlotInfo.slot1:
                vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
                strName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
                break;

            case TM_RaidSlotInfo.slot2:
            case TM_RaidSlotInfo.slot3:
                // Companion index is the slot value minus one, matching the index SettingBotInfo
                // writes to.
                TM_RaidAlong vAlongData = m_vAlongFriends[(int)eSLOT - 1];
                if (vAlongData == null)
                    break;

                vCharDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)vAlongData.a_eClassType));
                if (vCharDB == null)
                    break;

                // 친구 장비는 Slot별 Bot에 쓰이므로 우선 할당
                if (vAlongData.a_vITEMs != null)    for(int iIndex = 0; iIndex < vAlongData.a_vITEMs.Length; iIndex++)        vCharDB.EquipGEAR(vAlongData.a_vITEMs[iIndex]);
                if (vAlongData.a_vSKILLs != null)   for(int iIndex = 0; iIndex < vAlongData.a_vSKILLs.Length; iIndex++)       vCharDB.AddSKILL(vAlongData.a_vSKILLs[iIndex], false);

                vCharDB.a_lEXP         = vAlongData.a_lExp;
                vCharDB.UpdateSTATs();

                strName = vAlongData.a_strNickName;

                break;
        }

        m_vSLOTs[(int)eSLOT].ResetSLOT(vCharDB, strName);
    }

    /// <summary>
    /// Remembers which slot asked for a friend, so that SettingBotInfo can fill that slot when a
    /// friend is chosen from the list.
    /// </summary>
    public void DoPopupFriendList(TM_RaidInviteSlotCtrl vSLOTCTRL)
    {
        if (m_vFriendListCTRL == null || vSLOTCTRL == null)
            return;

        m_vSelectSLOT = vSLOTCTRL;

        m_vFriendListCTRL.gameObject.SetActive(true);
        m_vFriendListCTRL.ResetFriendList();
    }

    public void OnClick_RaidInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
    }

    /// <summary>
    /// With 3 keys, successive calls show keys 0, 1 and 2. After the third call the step is 3 and
    /// the next cursor is hidden, and any later call does nothing.
    /// </summary>
    public void DoTryNextExplainStep()
    {
        if (m_iCurrentRaidExplainSTEP == m_strRaidExplainKEYs.Length)
            return;

        ResetLocalizeKEY(m_vRaidExplainLocalize, m_strRaidExplainKEYs[m_iCurrentRaidExplainSTEP]);

        if (++m_iCurrentRaidExplainSTEP == m_strRaidExplainKEYs.Length)
            m_vRaidExplainNextCursor.SetActive(false);
    }

    /// <summary>
    /// Checks, in order, that the required stage was cleared, that a reward card is selected, that
    /// all three slots are filled and that at least one raid key is owned. The first check that
    /// fails shows a one-button message box, stores it in m_vRequestMsgUI and stops; only when
    /// every check passes does the raid start.
    /// </summary>
    public void TryStartRaid()
    {
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharDB == null || m_vSelectITEM == null || m_vSelectITEM.a_vStageDATA == null)
            return;

        TM_StageDB          vDB = vCharDB.GetStageDB(m_vSelectITEM.a_vStageDATA.a_iID);
        TM_StageDB vRequiredDB = vDB.a_vStageData.a_vRequired == null ? null : vCharDB.GetStageDB(vDB.a_vStageData.a_vRequired.a_iID);

        // A stage with no required stage passes. Otherwise only a Perfect, Good or NotBad result
        // counts as cleared.
        bool bRequiredStage = vRequiredDB == null ? true : false;
        if (vRequiredDB != null)
        {
            switch(vRequiredDB.a_eResult)
            {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                case TM_StageResult.NotBad:
                    bRequiredStage = true;
                    break;
            }
        }

        if (!bRequiredStage)
        {
            string strMessage = string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get(vRequiredDB.a_vStageData.a_strNameKey));
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMessage, new string[] { "text_key_ui_ok" }, null);
            return;
        }

        if (m_vSelectReward == null || !m_vSelectReward.IsSelect)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_item_raid"), new string[] { "text_key_ui_ok" }, null);
            return;
        }

        if (m_vSLOTs[(int)TM_RaidSlotInfo.slot1].IsEmpty ||
            m_vSLOTs[(int)TM_RaidSlotInfo.slot2].IsEmpty ||
            m_vSLOTs[(int)TM_RaidSlotInfo.slot3].IsEmpty)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_insert_raid"), new string[] { "text_key_ui_ok" }, null);
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key) <= 0)
        {
            m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[] { "text_key_ui_ok" }, null);
            return;
        }

        DoStartRaid();
    }

    private void DoStartRaid()
    {
        if (m_vSelectITEM == null || m_vSelectITEM.a_vStageDATA == null)
            return;

        // Sends the stage ID together with the selected card's gamble group ID and the item goods
        // type, passing OnStartRaid as the callback delegate.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_PVE_STAGE_START(m_vSelectITEM.a_vStageDATA.a_iID, 
                                                                                     TM_ShopGoodsType.item,
                                                                                     m_vSelectReward.a_iGambleGroupID,
                                                                                     false,
                                                                                     CreateEventDelegate(this, "OnStartRaid")));
    }

    /// <summary>
    /// Bots are created before LoadScene so that they are in place when the stage scene loads.
    /// </summary>
    private void OnStartRaid()
    {
        if (m_vStageCTRL == null)
            return;

        CreateBots();

        m_vStageCTRL.a_iStageID = m_vSelectITEM.a_vStageDATA.a_iID;
        m_vStageCTRL.LoadScene();
    }

    /// <summary>
    /// Clears the previous bots, then pairs each entry in the stage's bot data with the companion
    /// at the same index. That companion's gear, skills, experience and names are combined with the
    /// entry's position, rotation, relation and range; a null companion gets no bot. The raid
    /// config is saved only when the stage has bot data.
    /// </summary>
    private void CreateBots()
    {
        if (m_vSelectITEM == null  || m_vSelectITEM.a_vStageDATA == null)
            return;

        TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(m_vSelectITEM.a_vStageDATA.a_iID);
        if (vStageDB == null)
            return;

        if (vStageDB.a_vStageData != null && vStageDB.a_vStageData.a_vStageBotData != null)
        {
            // 먼저 생성된 Bot들을 지워주자
            TM_ResMGR.a_inst.ClearBOTs();

            TM_StageBotData [] vBotDATAs = TM_Util.ListToArray<TM_StageBotData>(vStageDB.a_vStageData.a_vStageBotData);
            if (vBotDATAs != null && vBotDATAs.Length > 0)
            {
                for (int iIndex = 0; iIndex < vBotDATAs.Length; ++iIndex)
                {
                    if (m_vAlongFriends[iIndex] != null)
                    {
                        TM_ResMGR.a_inst.AddBOT(m_vAlongFriends[iIndex].a_vITEMs, m_vAlongFriends[iIndex].a_vSKILLs, 
                            m_vAlongFriends[iIndex].a_lExp, m_vAlongFriends[iIndex].a_eClassType, m_vAlongFriends[iIndex].a_strNickName,
                            vBotDATAs[iIndex].a_vPosition, vBotDATAs[iIndex].a_vRotation, vBotDATAs[iIndex].a_eRelation, 
                            vBotDATAs[iIndex].a_fRange, m_vAlongFriends[iIndex].a_strGuildName, m_vAlongFriends[iIndex].a_iGuildSymbolID);
                    }
                }
            }

            SaveRaidFriendInfo();
        }
    }

    /// <summary>
    /// Creates the raid config if needed and stores the reward kind, gamble group, difficulty and
    /// companions. InitRaidDifficulty, InitSLOT and InitRewards read these back the next time the
    /// screen opens.
    /// </summary>
    private void SaveRaidFriendInfo()
    {
        if (TM_AccountMGR.a_inst.a_vRaidConfig == null)
            TM_AccountMGR.a_inst.a_vRaidConfig = new TM_RaidConfig();

        TM_AccountMGR.a_inst.a_vRaidConfig.ResetConfig(m_vSelectReward.a_eRewardType, m_vSelectReward.a_iGambleGroupID, m_vSelectITEM.difficulty, m_vAlongFriends);
    }
    
    /// <summary>
    /// Two-step close. When a message box is open, the first call destroys only that box. The next
    /// call runs the close callback and hides the screen. The Unity object check also treats a box
    /// that has already been destroyed as absent.
    /// </summary>
    public void DoCloseRaidPrepare()
    {
		if(m_vRequestMsgUI)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(m_vRequestMsgUI);
			m_vRequestMsgUI = null;

            return;
		}
        
		if(m_vCloseFunc != null)
		    m_vCloseFunc.Execute();

		base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the slot chosen in DoPopupFriendList with the selected friend. The companion is stored
    /// first; if the class data lookup fails, the slot display is not updated, the pending slot is
    /// kept and the friend list stays open.
    /// </summary>
    public void SettingBotInfo(TM_GearItem [] vGEARs, TM_CharSkillBase [] vSKILLs, long lExp, byte btClassID, string strName, string strGuildName, int iGuildSymbolID)
    {
        // friend리스트에서 선택한 Slot 정보를 세팅
        if (m_vSelectSLOT == null)
            return;

        int iSlotIndex = (int)m_vSelectSLOT.eINDEX;
        // The slot value minus one gives the companion index, clamped at 0, so slot value 2 gives
        // index 1.
        int iFriendIndex = System.Math.Max(0, iSlotIndex - 1);

        m_vAlongFriends[iFriendIndex] = new TM_RaidAlong(vGEARs, vSKILLs, lExp, (TM_ClassType)btClassID, strName, strGuildName, iGuildSymbolID);

        TM_CharacterDB vCharDB =  TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, btClassID));
        if (vCharDB == null)
            return;

        // 친구 장비는 Slot별 Bot에 쓰이므로 우선 할당
        if (vGEARs != null)     for (int iIndex = 0; iIndex < vGEARs.Length; iIndex++ )     vCharDB.EquipGEAR(vGEARs[iIndex]);
        if (vSKILLs != null)    for (int iIndex = 0; iIndex < vSKILLs.Length; iIndex++ )    vCharDB.AddSKILL(vSKILLs[iIndex], false);

        vCharDB.a_lEXP = lExp;
        vCharDB.UpdateSTATs();

        m_vSLOTs[iSlotIndex].ResetSLOT(vCharDB, strName);

        // Clears the pending slot, so a later call without a new DoPopupFriendList does nothing.
        m_vSelectSLOT = null;

        if (m_vFriendListCTRL != null)
            m_vFriendListCTRL.gameObject.SetActive(false);
    }
}
