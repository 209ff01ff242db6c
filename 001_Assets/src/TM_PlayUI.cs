/*
 * Runs one stage scene from setup to result screen. Awake resolves the current stage record; Start
 * builds the camera, managers, main character, game panel, bots and chat preview, then either
 * waits for a network game room or starts at once. Each frame, Update refreshes the panel, checks
 * triggers, shows or hides the game UI through CanPlay, steers territory bots and advances the
 * timer for battlefield and subjugate stages. Network messages and stage actions (spawn, remove,
 * AI change, skill, cutscene, exit) go to per-type handlers. Delayed spawns wait in m_dicSpawnDATA
 * until their coroutine creates the unit, and every ending goes through ResetResultWindow, which
 * works out rewards and fills the result UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using M4NetCommon;

[AddComponentMenu("")]
public class TM_PlayUI : TM_UIBaseMMO
{
    protected TM_GamePanelCtrl m_vGamePanel;
    protected TM_StageDB m_vStageDB;
    protected TM_ResultCtrl m_vResultUI;
    protected TM_BattleFieldData m_vBattleData;
    /// <summary>
    /// Spawns that are waiting, keyed by unit instance ID (TM_Util.GetUnitBaseID(TM_UnitType.None)
    /// plus the spawn ID). The value is the latest network unit data, or null for an offline spawn.
    /// ExistsAliveUnit counts these entries as alive, and ExitMission clears them so that waiting
    /// spawn coroutines quit.
    /// </summary>
    protected Dictionary<int, CC_UNIT_DATA> m_dicSpawnDATA = new Dictionary<int, CC_UNIT_DATA>();

    /// <summary>
    /// Set only by StartGame and never cleared, so the game starts once and OnSessionLogin does its
    /// first-login setup once.
    /// </summary>
    protected bool m_bGameStarted;
    /// <summary>
    /// Cleared on each game-room login and set when the object list ack arrives. While it is false,
    /// Update stops online play and deletion messages are dropped.
    /// </summary>
    protected bool m_bOBJReady;
    /// <summary>
    /// Set in InitSTAGE when the current stage ID is 10100.
    /// </summary>
    protected bool m_isTutorialStage;
    /// <summary>
    /// True when the clear history says the tutorial stage was already finished. It turns off the
    /// tutorial skill restrictions and enables the auto play controls.
    /// </summary>
    protected bool m_isTutorialStageClear;
    protected bool m_bRaidPosition;
    protected bool m_bPvpWinFlag;
    /// <summary>
    /// Once OnNetworkClose sets this, a_bUseNET returns false for the rest of the scene, so later
    /// spawns and AI changes run locally.
    /// </summary>
    protected bool m_bCannotUseNetOnExitMission;
    /// <summary>
    /// Holds the bPause argument of the last ResetResultWindow call. The back button only acts on
    /// an open result window when this is true.
    /// </summary>
    protected bool m_bPaused;

    /// <summary>
    /// Starts at 255. InitSTAGE replaces it with the stage's limit, and DoPlunderCutscene sets it
    /// to 255 for team 0 and 0 for team 1.
    /// </summary>
    protected int m_iRevivalLimitCount = 255;
    protected int m_iTerritoryStage;

    /// <summary>
    /// Seconds spent in a battlefield or subjugate stage since AddMissionWartime last paid out.
    /// </summary>
    protected float m_fMissionTimer;
    /// <summary>
    /// Damage rate returned by a_fDR. It starts at 1 and the damagerate stage action replaces it.
    /// </summary>
    protected float m_fDR = 1f;

    //====================================================================================================
    // 내부
    //====================================================================================================
    protected override void Awake()
    {
        base.Awake();

        // Runs in Awake so m_vStageDB, the tutorial flags and the revival limit exist before Start
        // and before anything reads a_bUseNET or a_eStageType.
        InitSTAGE();

        m_bUsePrev = false;
    }
    protected override void Start()
    {
        base.Start();

        // Runs before the main character is made, so a centre unit given by the stage is looked up
        // among units that already exist.
        InitCam3D();
        // Registers this UI as TM_GameMGR's host before any trigger or action can call back into
        // it.
        InitMGRs();
        CheckCharacterStats();
        InitMainChar(TM_GameMGR.a_inst.a_vStartPOS, TM_GameMGR.a_inst.a_vStartDIR);
        // Must come before InitBOTs and the HUD setup below, because both write bot info and HP
        // bars into m_vGamePanel.
        InitGamePanel();

        InitBOTs();
        InitChatPreView();

        TM_BuffMGR.a_inst.Init(m_vGamePanel.a_vBuffUI);
        if (m_vGamePanel != null)
        {
            m_vMainChar.ResetUnitUI(m_vGamePanel.a_vCharHP, m_vGamePanel.a_vCharEXP, m_vGamePanel.a_vCharLevel);
            m_vGamePanel.ResetCharIcon(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex);

            // In arena and duel the first bot's average rating goes into the panel's arena
            // display. Other stage types leave it alone.
            if (m_vCharacterBOTs != null && 0 < m_vCharacterBOTs.Length)
            {
                switch (m_vStageDB.a_vStageData.a_eType)
                {
                case TM_StageType.arena:
                case TM_StageType.duel:
                    m_vGamePanel.InitArenaSetting(m_vCharacterBOTs[0].a_vCharacterDB.a_vAverageRating);
                    break;
                }
            }
        }
        m_vMainChar.ResetSTAGE(TM_ResMGR.a_inst.a_iCurrentStageID);
        // The tutorial restriction flag is true only on the tutorial stage while it is not yet
        // cleared. Every other stage passes false.
        ResetSkillButton(m_vMainChar.a_vCharacterDB, m_isTutorialStage ? !m_isTutorialStageClear : false);

        // a_bUseNET is false whenever InitBOTs created bots, so bot stages always take the local
        // branch below.
        if (a_bUseNET)
        {
            TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(m_vStageDB.a_vStageData.a_iID);
            m_vNetstick.ResetUseNET(true);
            // Game UIs stay hidden and play waits until the game session logs in and the object
            // list arrives (OnCS_OBJACT_LIST_ACK then calls StartGame).
            ShowGameUIs(false);
            InitGameSession();

            switch (m_vStageDB.a_vStageData.a_eType)
            {
            case TM_StageType.arena:
            case TM_StageType.battlefield:
                // The black cover stays up until OnSessionLogin starts OffBattleFieldStartScreen
                // for arena and battlefield.
                if (m_vBlackSprite) { m_vBlackSprite.SetActive(true); }
                break;
            }
        }
        else
        {
            // A local stage has no session to wait for, so it starts right away.
            StartGame(false);
        }

        // Only mission stages show the timer. Mission, subjugate and battlefield also get the
        // once-a-second gold label refresh, while the listed instance and PvP types hide both
        // timer and resource label.
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.mission:
        case TM_StageType.subjugate:
        case TM_StageType.battlefield:
            if (m_vGamePanel)
            {
                // The comparison is true only for mission, so subjugate and battlefield run with
                // the timer hidden.
                m_vGamePanel.ShowTimer(m_vStageDB.a_vStageData.a_eType == TM_StageType.mission ? true : false);
            }
            StartCoroutine(UpdateGoldLabel());
            break;
        case TM_StageType.daily:
        case TM_StageType.kaya:
        case TM_StageType.raid:
        case TM_StageType.arena:
        case TM_StageType.territory:
        case TM_StageType.plunder:
        case TM_StageType.duel:
        case TM_StageType.realtimeduel:
            if (m_vGamePanel)
            {
                m_vGamePanel.ShowTimer(false);
                m_vGamePanel.ShowGainResourceLabel(false);
            }
            break;
        }

        // Starts the endless SetTarget coroutine that walks the main character toward an opponent
        // in these stage types.
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.arena:
        case TM_StageType.plunder:
        case TM_StageType.duel:
        case TM_StageType.realtimeduel:
        case TM_StageType.battlefield:
            StartCoroutine(SetTarget(m_vStageDB.a_vStageData.a_eType));
            break;
        }

        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_BUFF(null));
    }

    private bool CheckCharacterStats()
    {
        // Takes a snapshot of every stat, recalculates the stats, then compares the two. A missing
        // character or any stat that changes sends SendCS_BADGIRL_REQ on the chat channel session,
        // if one exists, calls a TM_ResMGR method and returns at once.
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharDB == null)
        {
            TM_Session vSESSION = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_CHANNEL);
            if (vSESSION != null) { vSESSION.SendCS_BADGIRL_REQ(); }
            TM_ResMGR.a_inst.GHJKJFLASJUOWQR13456789132156();
            return true;
        }

        // One slot per TM_StatType below Count, filled in enum order and compared in the same
        // order after UpdateSTATs.
        int[] vSTATs = new int[(int)TM_StatType.Count];
        for (TM_StatType i = 0; i < TM_StatType.Count; ++i)
        {
            vSTATs[(int)i] = vCharDB.GetSTAT(i);
        }
        vCharDB.UpdateSTATs();
        for (TM_StatType i = 0; i < TM_StatType.Count; ++i)
        {
            if (vSTATs[(int)i] != vCharDB.GetSTAT(i))
            {
                TM_Session vSESSION = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_CHANNEL);
                if (vSESSION != null) { vSESSION.SendCS_BADGIRL_REQ(); }
                TM_ResMGR.a_inst.GHJKJFLASJUOWQR13456789132156();
                return true;
            }
        }

        return true;
    }

    protected virtual void InitBOTs()
    {
        // Sets up bot characters only for raid, arena, territory and duel. m_vCharacterBOTs is
        // cleared first, so other stage types keep null and stay eligible for network play.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;

        m_vCharacterBOTs = null;
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.raid:
        case TM_StageType.arena:
        case TM_StageType.territory:
        case TM_StageType.duel:
            break;
        default:
            return;
        }

        TM_BOT[] vBOTs = TM_ResMGR.a_inst.a_vBOTs;
        // With no bot list a territory stage still switches the HUD from damage to player points.
        // Bots stay null in that case.
        if (vBOTs == null || 0 >= vBOTs.Length)
        {
            if (m_vStageDB.a_vStageData.a_eType == TM_StageType.territory)
            {
                m_vGamePanel.ShowDamageLabel(false);
                m_vGamePanel.ShowDamageSlider(false);
                m_vGamePanel.ShowPlayerPointLabel(true);
            }
            return;
        }

        // Same length as the bot list. A slot stays null when the class chart entry is missing or
        // CreateUnit fails, and later loops check for that.
        m_vCharacterBOTs = new TM_CharacterCtrl[vBOTs.Length];
        m_vMainChar.a_eRelationType = TM_RelationType.alliance;
        for (int i = 0; i < vBOTs.Length; ++i)
        {
            // Builds a fresh character record from the GlobalStart class chart row for the bot's
            // class, then replaces its inventory and skills with the bot's own items and skills.
            TM_CharacterDB vBOT = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)vBOTs[i].a_eBotClassType));
            if (vBOT == null) continue;

            vBOT.ClearInventory();
            vBOT.ClearCharSkill();
            vBOT.a_eAutoType = TM_AutoPlayType.useactive;
            vBOT.a_lEXP = vBOTs[i].a_lBotExp;

            if (vBOTs[i].a_vBotITEMs != null)
            {
                for (int j = 0; j < vBOTs[i].a_vBotITEMs.Length; ++j)
                {
                    if (vBOTs[i].a_vBotITEMs[j] == null) continue;

                    vBOT.AddITEM(vBOTs[i].a_vBotITEMs[j], false);
                    vBOT.EquipGEAR(vBOTs[i].a_vBotITEMs[j]);
                }
            }

            if (vBOTs[i].a_vBOTSKILLs != null)
            {
                for (int j = 0; j < vBOTs[i].a_vBOTSKILLs.Length; ++j)
                {
                    if (vBOTs[i].a_vBOTSKILLs[j] == null) continue;

                    vBOT.AddSKILL(vBOTs[i].a_vBOTSKILLs[j], true);
                    vBOT.EquipSkill(vBOTs[i].a_vBOTSKILLs[j]);
                }
            }

            // Stats are recalculated after all gear and skills are added, so the spawned bot
            // carries its equipped values.
            vBOT.UpdateSTATs();
            m_vCharacterBOTs[i] = CreateUnit(vBOT, null, TM_UnitType.Char, Vector3.zero, vBOTs[i].a_vPosition, vBOTs[i].a_vRotation, false) as TM_CharacterCtrl;
            if (null == m_vCharacterBOTs[i])
            {
                m_vGamePanel.SetActiveBotInfo(i, false);
                continue;
            }

            // The unit ID is copied from the instance ID, so FindUnit and FindCHAR lookups work on
            // the same number.
            m_vCharacterBOTs[i].a_lUnitID = m_vCharacterBOTs[i].a_iID;
            m_vCharacterBOTs[i].a_eTriggerUnitTYPE = TM_TriggerUnitType.Char;
            m_vCharacterBOTs[i].a_eNetHostTYPE = TM_NetOBJType.Unit;
            m_vCharacterBOTs[i].a_eUnitTYPE = TM_UnitType.Char;
            m_vCharacterBOTs[i].a_strNickName = vBOTs[i].a_strBotNickName;
            m_vCharacterBOTs[i].a_strGuildName = vBOTs[i].a_strGuildName;
            m_vCharacterBOTs[i].a_iGuildSymbolID = vBOTs[i].a_iGuildSymbolID;
            m_vCharacterBOTs[i].a_eRelationType = vBOTs[i].a_eRelationType;

            // Bots take the local account serial as host ID, so this client owns and drives them.
            // All bots are put on team 1.
            m_vCharacterBOTs[i].ResetHostID(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO);
            m_vCharacterBOTs[i].a_vTeam = 1;
            if (m_vCharacterBOTs[i].a_vDynamicGaugeCtrl)
            {
                m_vCharacterBOTs[i].a_vDynamicGaugeCtrl.a_strNickname = m_vCharacterBOTs[i].a_strNickName;
                m_vCharacterBOTs[i].a_vDynamicGaugeCtrl.ResetGuildInfo(m_vCharacterBOTs[i].a_strGuildName, m_vCharacterBOTs[i].a_iGuildSymbolID, true);
            }

            switch (m_vStageDB.a_vStageData.a_eType)
            {
            case TM_StageType.raid:
                if (m_vCharacterBOTs[i].a_vDynamicGaugeCtrl)
                {
                    m_vCharacterBOTs[i].a_vDynamicGaugeCtrl.a_UseSymbol = false;
                }
                m_vGamePanel.SetActiveBotInfo(i, true);
                m_vGamePanel.ResetBotIcon(i, (int)vBOTs[i].a_eBotClassType);
                m_vGamePanel.ResetBotName(i, vBOTs[i].a_strBotNickName);
                m_vGamePanel.ResetBotUI(m_vCharacterBOTs[i], i);
                // MoveTo runs once per created raid bot, and each run retargets every bot toward a
                // randomly chosen unit.
                MoveTo();
                break;
            case TM_StageType.territory:
                if (m_vCharacterBOTs[i].a_vDynamicGaugeCtrl)
                {
                    m_vCharacterBOTs[i].a_vDynamicGaugeCtrl.a_UseSymbol = false;
                }
                m_vGamePanel.SetActiveBotInfo(i, true);
                m_vGamePanel.ResetBotIcon(i, (int)vBOTs[i].a_eBotClassType);
                m_vGamePanel.ResetBotName(i, vBOTs[i].a_strBotNickName);
                m_vGamePanel.ResetBotUI(m_vCharacterBOTs[i], i);

                m_vGamePanel.ShowDamageLabel(false);
                m_vGamePanel.ShowDamageSlider(false);
                m_vGamePanel.ShowPlayerPointLabel(true);
                break;
            case TM_StageType.arena:
            case TM_StageType.duel:
                // In arena and duel each bot heads straight for the main character.
                MoveBotMAIN(m_vCharacterBOTs[i], m_vMainChar);
                m_vGamePanel.ResetBotUI(m_vCharacterBOTs[i], i);
                break;
            }
        }
    }

    private void UpdateBots()
    {
        // Territory only: any bot farther from the main character than its own attack range is
        // sent back toward the main character every frame.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;
        if (m_vCharacterBOTs == null) return;

        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.territory:
            for (int i = 0; i < m_vCharacterBOTs.Length; ++i)
            {
                if (m_vCharacterBOTs[i] == null) continue;

                if (m_vCharacterBOTs[i].GetDistance(m_vCharacterBOTs[i].transform.position, m_vMainChar, true, true) > m_vCharacterBOTs[i].a_vUnitBaseDB.a_vUnitBaseData.a_fRange)
                {
                    MoveBotMAIN(m_vCharacterBOTs[i], m_vMainChar);
                }
            }
            break;
        }
    }

    private void UpdateMissionTimer()
    {
        // Counts frame time only in battlefield and subjugate. In other stage types the timer
        // never grows, so AddMissionWartime keeps returning false.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;

        if (m_vStageDB.a_vStageData.a_eType != TM_StageType.battlefield
            && m_vStageDB.a_vStageData.a_eType != TM_StageType.subjugate) return;

        m_fMissionTimer += Time.deltaTime;
    }
    public bool AddMissionWartime()
    {
        // Pays out once at least five minutes have built up, in whole minutes. For example 330 s
        // is 5.5 minutes and adds 5 to suppresion_try or warzone_try. The timer then goes back to
        // zero, so the leftover 30 s are lost. Returns true only when it paid out.
        TimeSpan t = TimeSpan.FromSeconds(m_fMissionTimer);

        if (t.TotalMinutes >= 5)
        {
            m_fMissionTimer = 0;

            if (m_vStageDB.a_vStageData.a_eType == TM_StageType.subjugate)
                TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.suppresion_try, (int)t.TotalMinutes);
            if (m_vStageDB.a_vStageData.a_eType == TM_StageType.battlefield)
                TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.warzone_try, (int)t.TotalMinutes);

            return true;
        }

        return false;
    }

    private void BotResetPOS(Vector3 vPOS)
    {
        // Territory only. Moves every existing bot to the given point. TargetMove uses it right
        // after moving the main character.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;
        if (m_vCharacterBOTs == null) return;

        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.territory:
            for (int i = 0; i < m_vCharacterBOTs.Length; ++i)
            {
                if (m_vCharacterBOTs[i] != null)
                {
                    m_vCharacterBOTs[i].ResetPOS(vPOS);
                }
            }
            break;
        }
    }

    private void BotPickAutoTarget(Vector3 vPOS)
    {
        // Territory only. Switches each bot back to active auto play and has it choose a target
        // around the given point. AutoHunt uses it.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;
        if (m_vCharacterBOTs == null) return;

        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.territory:
            for (int i = 0; i < m_vCharacterBOTs.Length; ++i)
            {
                if (m_vCharacterBOTs[i] != null)
                {
                    m_vCharacterBOTs[i].a_vCharacterDB.a_eAutoType = TM_AutoPlayType.useactive;
                    m_vCharacterBOTs[i].PickAutoTarget(vPOS);
                }
            }
            break;
        }
    }

    public void InitChatPreView()
    {
        // Replays up to the last three chat log entries, oldest first. With 10 entries, i runs 3,
        // 2, 1 and reads indexes 7, 8 and 9.
        TM_ChatPreViewCtrl vChatPreViewCtrl = m_vGamePanel.a_vChatPreView;
        if (vChatPreViewCtrl != null && 0 < TM_ChattingMGR.a_inst.a_vChatLog.Count)
        {
            int iCount = TM_ChattingMGR.a_inst.a_vChatLog.Count > 3 ? 3 : TM_ChattingMGR.a_inst.a_vChatLog.Count;
            for (int i=iCount; i>0; i--)
            {
                vChatPreViewCtrl.Receive_CHAT(TM_ChattingMGR.a_inst.a_vChatLog[TM_ChattingMGR.a_inst.a_vChatLog.Count-i]);
            }
        }
    }

    protected override void OnDestroy()
    {
        // Undoes the stage level cap that RevCoreLevel applied, so the shared account character's
        // stats are recalculated without it after the scene ends.
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharDB != null && 0 < vCharDB.a_iRevCoreLevel)
        {
            vCharDB.a_iRevCoreLevel = 0;
            vCharDB.UpdateSTATs();
        }

        base.OnDestroy();
    }
    protected override void RevCoreLevel(TM_CharacterDB vDB)
    {
        // A positive a_iLevelREV in the stage data becomes the character's rev core level.
        // InitSTAGE then recalculates stats.
        if (vDB != null && m_vStageDB != null && m_vStageDB.a_vStageData != null && 0 < m_vStageDB.a_vStageData.a_iLevelREV)
        {
            vDB.a_iRevCoreLevel = m_vStageDB.a_vStageData.a_iLevelREV;
        }

        base.RevCoreLevel(vDB);
    }
    protected override void Update()
    {
        // Online play stops here until the object list has arrived and the network reports ready,
        // unless an arena retry wait is in progress.
        if (!m_bArenaWaitRetry && a_bUseNET) { if (!m_bOBJReady || !TM_ResMGR.a_inst.a_vNetworkCtrl.IsReady()) { return; } }

        if (m_vGamePanel != null)
        {
            m_vGamePanel.UpdateUI();
        }

        // Checks untyped triggers every frame while play is allowed.
        TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.none, this);

        base.Update();

        // CanPlay has side effects: it may open the death result window or remove a stale result
        // window, then decides whether the game UI shows.
        ShowGameUIs(CanPlay());

        UpdateBots();
        UpdateMissionTimer();
    }
    protected override void OnTouchBackButton()
    {
        // Handles one back press, checked in priority order: tutorial, shop result, plunder
        // window, not-ready message, first message box among the popups, result window, then arena
        // back or the pause popup. The first case that applies takes the press.
        if (!m_vUICamera.enabled || m_vGamePanel == null || m_vStageDB == null || m_vStageDB.a_vStageData == null || !Input.GetButtonDown("Back")) return;
        if (TM_TutorialMGR.a_inst.a_vTutorialCTRL != null)
        {
            TM_TutorialMGR.a_inst.DenyBackButton();
            return;
        }
        if (m_vShopResultCtrl != null)
        {
            m_vShopResultCtrl.CheckShowPopup();
            return;
        }
        if (m_vPlunderMgrCtrl != null)
        {
            Destroy(m_vPlunderMgrCtrl);
            m_vPlunderMgrCtrl = null;
            return;
        }
        if (m_vIsYetReadyMSG != null)
        {
            DestroyUI(m_vIsYetReadyMSG);
            CloseIsYetReady();
            return;
        }
        if (0 < m_vPopupUIs.transform.childCount)
        {
            for (int i = 0; i < m_vPopupUIs.transform.childCount; ++i)
            {
                TM_MessageBoxCtrl messageBoxCtrl = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
                if (messageBoxCtrl != null)
                {
                    DestroyUI(messageBoxCtrl.gameObject);
                    return;
                }
            }
        }
        // An open result window takes every back press. It only does something when the window
        // came from a pause: close its popup, then the options, else resume.
        if (m_vResultUI != null)
        {
            if (m_bPaused)
            {
                if (m_vResultUI.a_vPopupMSG != null)
                {
                    DestroyUI(m_vResultUI.a_vPopupMSG);
                    m_vResultUI.ClosePopupMSG();
                }
                else if (m_vSettingCTRL != null)
                {
                    OnCloseOptionSetting();
                }
                else
                {
                    m_vResultUI.Resume();
                }
            }
            return;
        }

        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.arena:
            m_vGamePanel.OnClickArenaBackButton();
            break;
        default:
            m_vGamePanel.OpenPopupPause();
            break;
        }
    }
    protected void OnApplicationPause(bool pauseStatus)
    {
        // When the app is sent to the background with no result window showing, it opens the same
        // arena back handling or pause popup as the back button.
        if (pauseStatus && m_vResultUI == null && m_vUICamera.enabled && m_vGamePanel != null && m_vStageDB != null && m_vStageDB.a_vStageData != null)
        {
            switch (m_vStageDB.a_vStageData.a_eType)
            {
            case TM_StageType.arena:
                m_vGamePanel.OnClickArenaBackButton();
                break;
            default:
                m_vGamePanel.OpenPopupPause();
                break;
            }
        }
    }

    protected override void ShowGameUIs(bool bShow)
    {
        // Does nothing when the UI is already in the requested state. The stage timer is paused
        // along with the UI only in local play.
        if (m_vGameUIs == null || m_vGameUIs.activeSelf == bShow) return;

        if (m_vGamePanel != null && !a_bUseNET)
        {
            m_vGamePanel.PauseTimer(!bShow);
        }

        base.ShowGameUIs(bShow);
    }

    public override bool ExistsAliveUnit(int iGroupID)
    {
        // Group 0 counts as alive while any spawn is waiting. For other groups, each waiting key
        // minus the base ID gives a spawn ID whose chart group is compared. Key = base + 37, for
        // example, looks up spawn 37.
        if (0 == iGroupID && 0 < m_dicSpawnDATA.Count) return true;

        int iBaseID = TM_Util.GetUnitBaseID(TM_UnitType.None);
        foreach (int iKEY in m_dicSpawnDATA.Keys)
        {
            int iSpawnID = iKEY - iBaseID;
            if (0 < iSpawnID)
            {
                TM_SpawnData vSpawn = TM_GameMGR.a_inst.GetData<TM_SpawnData>(TM_ChartType.Spawn, iSpawnID);
                if (vSpawn != null && vSpawn.a_iGroupID == iGroupID) return true;
            }
        }

        return base.ExistsAliveUnit(iGroupID);
    }
    public override void OnAddDropITEM(TM_UnitBaseDB vHostDB, TM_ItemBase vITEM)
    {
        base.OnAddDropITEM(vHostDB, vITEM);

        // Only items dropped for the main character update the panel's item count.
        if (m_vGamePanel == null || m_vMainChar == null || m_vMainChar.a_vUnitBaseDB == null || m_vMainChar.a_vUnitBaseDB != vHostDB) return;

        m_vGamePanel.AddItem();
    }
    public override void OnAddGold(TM_UnitBaseDB vHostDB, long lGold)
    {
        base.OnAddGold(vHostDB, lGold);
    }
    public override void AddMissionValue(TM_UnitBaseDB vHostDB, TM_MissionConditionType eType, int iValue)
    {
        base.AddMissionValue(vHostDB, eType, iValue);

        // Each mission value reported for the main character also adds one mon_kill, whatever
        // eType and iValue were.
        if (m_vMainChar == null || m_vMainChar.a_vUnitBaseDB == null || m_vMainChar.a_vUnitBaseDB != vHostDB) return;

        TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.mon_kill, 1);
    }
    public override bool OnSessionLogin(TM_Session vHOST)
    {
        // Only game-room logins are handled. The first one sets up team, HP and stage-specific
        // entry screens. Every login requests the object list and resets readiness and network
        // sequence numbers.
        switch (vHOST.a_eType)
        {
        case GROUP_TYPE.GAME_ROOM:
            if (!m_bGameStarted)
            {
                if (m_vGamePanel)
                {
                    m_vGamePanel.InitChannelDisplay(a_eStageType);
                }
                ResetTeamProperty(vHOST.a_btTEAM);
                // Uses action code 1, the same code OnCS_DEFEND_ACK handles by taking m_iDamage as
                // the new HP. Here the value sent is the full max HP.
                m_vMainChar.SendCS_DEFEND_REQ(1, 0, 0, m_vMainChar.a_iMaxHP);
                switch (m_vStageDB.a_vStageData.a_eType)
                {
                case TM_StageType.arena:
                    m_vMainChar.a_vDynamicGaugeCtrl.ResetPosition(m_vMainChar);
                    StartCoroutine(OffBattleFieldStartScreen());
                    break;
                case TM_StageType.subjugate:
                    OpenEntranceCTRL();
                    break;
                case TM_StageType.battlefield:
                    m_vMainChar.a_vDynamicGaugeCtrl.ResetPosition(m_vMainChar);
                    CreateOBJ(TM_ResMGR.a_inst.Load<GameObject>("Prefabs/Cutscene/Cutscene_move_cam_battlefield_call"), m_vRoot3D.transform);
                    StartCoroutine(OffBattleFieldStartScreen());
                    OpenEntranceCTRL();
                    break;
                }
            }
            // The reply arrives in OnCS_OBJACT_LIST_ACK. Readiness is cleared so Update waits for
            // it.
            vHOST.SendCS_OBJACT_LIST_REQ();

            m_vMainChar.OnLoginGameSession();
            m_bOBJReady = false;
            TM_NetworkCtrl.ClearNetSEQ();
            break;
        }

        return true;
    }
    public override bool OnSessionLoginError(int nError)
    {
        // Handled only when the base handler accepts the error. no_user shows the exit result,
        // kick_ok offers an OK box that loads the scene named on the kick vote control,
        // enter_guild opens the guild territory, and anything else returns to the town scene.
        if (!base.OnSessionLoginError(nError)) return false;

        switch (nError)
        {
        case ((int)CC_LOGIN_RESULT.no_user)     :
            ShowExitResultWindow(false);
            break;
        case ((int)CC_LOGIN_RESULT.kick_ok)     :
            TM_SceneLoader vSceneLoader = m_vGamePanel.a_vKickVoteCtrl.GetComponent<TM_SceneLoader>();
            if (vSceneLoader != null) 
                MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_kick_message"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(vSceneLoader, "LoadScene") } }, false);
            break;
        case ((int)CC_LOGIN_RESULT.enter_guild) :
            OpenGuildTerritory(m_vStageDB.a_vStageData.a_eType);
            break;
        default                                 :
            TM_ResMGR.a_inst.LoadScene("ui_castle_town01");
            break;
        }

        return true;
    }

    public override void OnOBJACTION_MSG(CS_OBJACTION vMSG, CC_PROTOCOL eMSG, TM_NetOBJType eNetObjTYPE, long lNetObjID)
    {
        // Trigger, action and unit object messages are handled here by network object ID. Anything
        // else goes to the base class.
        switch (eMSG)
        {
        case CC_PROTOCOL.CC_TRIGGER: OnCC_TRIGGER((CC_TRIGGER)vMSG.sub, lNetObjID); break;
        case CC_PROTOCOL.CC_ACTION: OnCC_ACTION((CC_ACTION)vMSG.sub, lNetObjID); break;
        case CC_PROTOCOL.CC_UNIT: OnCC_UNIT((CC_UNIT)vMSG.sub, lNetObjID); break;
        default: base.OnOBJACTION_MSG(vMSG, eMSG, eNetObjTYPE, lNetObjID); break;
        }
    }
    public override void OnSESSION_MSG(CS_BROADCASTING vMSG, CC_PROTOCOL eMSG)
    {
        // Character-scoped broadcasts are handled here by unit ID. Other protocols go to the base
        // class.
        switch (eMSG)
        {
        case CC_PROTOCOL.CC_CHAR_TRIGGER: OnCC_CHAR_TRIGGER((CC_CHAR_TRIGGER)vMSG.sub); break;
        case CC_PROTOCOL.CC_CHAR_ACTION: OnCC_CHAR_ACTION((CC_CHAR_ACTION)vMSG.sub); break;
        case CC_PROTOCOL.CC_CHAR_UNIT: OnCC_CHAR_UNIT((CC_CHAR_UNIT)vMSG.sub); break;
        case CC_PROTOCOL.CC_FIXLOCATION: OnCC_FIXLOCATION((CC_FIXLOCATION)vMSG.sub); break;
        case CC_PROTOCOL.CC_ARENAGIVEUP: OnCC_ARENAGIVEUP((CC_ARENAGIVEUP)vMSG.sub); break;
        default: base.OnSESSION_MSG(vMSG, eMSG); break;
        }
    }
    public override void OnCS_OBJACT_LIST_ACK(TM_Session vHOST, CS_OBJACT_LIST_ACK vMSG)
    {
        // The object list always marks the scene ready. The base login, closing of the wait UI and
        // StartGame happen only once the network reports ready, and StartGame returns early on any
        // call after the first.
        base.OnCS_OBJACT_LIST_ACK(vHOST, vMSG);

        if (TM_ResMGR.a_inst.a_vNetworkCtrl.IsReady())
        {
            base.OnSessionLogin(vHOST);
            CloseNetworkWaitUI();
            StartGame(true);
        }

        m_bOBJReady = true;
    }

    public override void OnCS_LEAVE_ACK(TM_Session vHOST, CS_LEAVE_ACK vMSG)
    {
        // When someone other than the main character leaves an arena or realtime duel, the main
        // character gets a success result, unless a result window already exists.
        if (m_vMainChar != null && m_vMainChar.a_lUnitID != vMSG.lUserID)
        {
            TM_StageData vSTAGE_DATA = (m_vStageDB == null) ? null : m_vStageDB.a_vStageData;
            if (vSTAGE_DATA != null)
            {
                switch (vSTAGE_DATA.a_eType)
                {
                case TM_StageType.arena:
                case TM_StageType.realtimeduel:
                    if (m_vResultUI == null) { ResetResultWindow(true, false, false); }
                    break;
                }
            }
        }

        base.OnCS_LEAVE_ACK(vHOST, vMSG);
    }

    public override void OnCS_DEFEND_ACK(TM_Session vHOST, CS_DEFEND_ACK vMSG)
    {
        if (vMSG == null) return;

        // m_bAction codes: 2 revives a dead target, 1 sets HP to m_iDamage, 3 heals, 4 levels up,
        // and any other value is damage. Messages for a target that cannot be found are ignored.
        TM_UnitBase vTargetUnit = FindUNIT<TM_UnitBase>((TM_UnitType)vMSG.m_btTargetTYPE, vMSG.m_lTargetID);
        if (vTargetUnit == null) return;

        if (vMSG.m_bAction == 2 && vTargetUnit.a_iHP <= 0)
        {
            // Revival receives m_lAttackHost as its argument. In plunder and battlefield the
            // revived unit also becomes immortal for a time.
            vTargetUnit.Revival((int)vMSG.m_lAttackHost);

            switch (m_vStageDB.a_vStageData.a_eType)
            {
            case TM_StageType.plunder:
            case TM_StageType.battlefield:
                vTargetUnit.EnableImmotal();
                break;
            }
        }
        else
        {
            // Dead targets accept no further HP, heal, level or damage messages except revival.
            if (vTargetUnit.a_iHP <= 0) return;

            switch (vMSG.m_bAction)
            {
            case 1: vTargetUnit.a_iHP = vMSG.m_iDamage; break;
            case 2: break;
            case 3:
                // Healing the main character uses a potion. Plunder and battlefield need both an
                // account potion and a panel recharge, and use up one of each (plunder also counts
                // it). Other stages need only an account potion. Without a potion the display
                // refreshes but no HP comes back.
                if (vMSG.m_lTargetID == a_vMainChar.a_lUnitID)
                {
                    bool bRecoveryHP = false;
                    switch (m_vStageDB.a_vStageData.a_eType)
                    {
                    case TM_StageType.plunder:
                    case TM_StageType.battlefield:
                        if (0 < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion && 0 < a_vGamePanel.a_iRechargePotionCount)
                        {
                            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion--;
                            a_vGamePanel.a_iRechargePotionCount--;
                            bRecoveryHP = true;
                            if(m_vStageDB.a_vStageData.a_eType == TM_StageType.plunder)
                            {
                                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount++;
                            }
                        }
                        break;
                    default:
                        if (0 < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion)
                        {
                            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iHPPotion--;
                            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount++;
                            bRecoveryHP = true;
                        }
                        break;
                    }

                    a_vGamePanel.UpdatePotion();
                    if (bRecoveryHP)
                    {
                        vTargetUnit.RecoveryHP();
                    }
                }
                else
                {
                    // Units other than the main character heal without using a potion.
                    vTargetUnit.RecoveryHP();
                }
                break;
            // The level change is applied with m_lAttackHost and m_iDamage as arguments, then the
            // player list refreshes that unit.
            case 4: vTargetUnit.DoLevelUp(vMSG.m_lAttackHost, vMSG.m_iDamage); NotifyList(TM_NotifyType.Update, vMSG.m_lTargetID); break;
            default:
                TM_CharacterCtrl vAttackUnit = null;
                // Damage dealt by a character is added to that character's running damage total
                // for the player list.
                if (vMSG.m_btAttackTYPE == ((byte)TM_UnitType.Char))
                {
                    vAttackUnit = FindCHAR(vMSG.m_lAttackHost);
                    if (vAttackUnit != null)
                    {
                        vAttackUnit.a_lDAMAGE += vMSG.m_iDamage;
                        NotifyList(TM_NotifyType.Update, vMSG.m_lAttackHost);
                    }
                }

                TM_CharacterCtrl vTargetUnitCHAR = vTargetUnit as TM_CharacterCtrl;
                if (vTargetUnitCHAR != null)
                {
                    NotifyList(TM_NotifyType.Update, vMSG.m_lTargetID);
                }

                // The target applies the hit itself. The kill and death counts below are only
                // updated if this leaves it at 0 HP or less.
                vTargetUnit.OnCS_DEFEND_ACK(vMSG, vAttackUnit, this, m_vStageDB.a_vStageData);

                if (vTargetUnit.a_iHP <= 0)
                {
                    if (vMSG.m_btTargetTYPE == ((byte)TM_UnitType.Char))
                    {
                        if (vAttackUnit != null)
                        {
                            // A character killing another character adds to the killer's kills and
                            // its team's kill gauge. The victim's deaths and team gauge change
                            // only when the attacker type was a character, and in battlefield a
                            // separate death counter goes up too.
                            vAttackUnit.a_iKILL++;
                            NotifyList(TM_NotifyType.Update, vMSG.m_lAttackHost);
                            a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.ResetTeamKillCount(vAttackUnit.a_vTeam, true);
                        }

                        if (vTargetUnitCHAR != null && vMSG.m_btAttackTYPE == ((byte)TM_UnitType.Char))
                        {
                            vTargetUnitCHAR.a_iDEATH++;
                            NotifyList(TM_NotifyType.Update, vMSG.m_lTargetID);
                            a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.ResetTeamKillCount(vTargetUnitCHAR.a_vTeam, false);
                            switch (m_vStageDB.a_vStageData.a_eType)
                            {
                            case TM_StageType.battlefield: vTargetUnitCHAR.a_iKICKDEATH++; break;
                            default: break;
                            }
                        }
                    }
                    else if (vAttackUnit != null)
                    {
                        // A monster killed by a character adds to that character's monster kills.
                        vAttackUnit.a_iMonsterKILL++;
                    }

                    // The base handler runs only for defend messages that leave the target dead.
                    base.OnCS_DEFEND_ACK(vHOST, vMSG);
                }
                break;
            }
        }
    }
    public override void OnCS_MAINTAIN_ACK(TM_Session vHOST, CS_MAINTAIN_ACK vMSG)
    {
        if (vMSG == null || m_vStageDB == null) return;
        TM_StageData vSTAGE_DATA = m_vStageDB.a_vStageData;
        if (vSTAGE_DATA == null) return;

        // Builds the auto-update popup only once per scene. Later maintenance messages do nothing
        // while it exists.
        if (null == m_vAutoUpdateMsgCTRL)
        {
            GameObject vOBJ = AddDynamicUI("Prefabs/Base/UI/Common/popup_autoupdate_msg", m_vPopupUIs.transform);
            if (null == vOBJ) return;

            m_vAutoUpdateMsgCTRL = vOBJ.GetComponent<TM_AutoUpdateMsgCtrl>();
            if (null == m_vAutoUpdateMsgCTRL)
            {
                DestroyUI(vOBJ);
                return;
            }

            // Listed instance and PvP types wait until the stage is complete, while subjugate and
            // battlefield use the forced type. Realtime duel is in neither list and keeps the
            // current a_eAutoUpdate value.
            switch (vSTAGE_DATA.a_eType)
            {
            case TM_StageType.mission:
            case TM_StageType.daily:
            case TM_StageType.kaya:
            case TM_StageType.raid:
            case TM_StageType.arena:
            case TM_StageType.territory:
            case TM_StageType.plunder:
            case TM_StageType.duel:
                a_eAutoUpdate = TM_AutoUpdateMsgType.After_Completion_Progress;
                break;
            case TM_StageType.subjugate:
            case TM_StageType.battlefield:
                a_eAutoUpdate = TM_AutoUpdateMsgType.After_5Sec_ForcedProgress;
                break;
            }

            m_vAutoUpdateMsgCTRL.ResetAutoUpdateMsg();
        }
    }
    public override bool OnACTION(TM_ActionBase vAction, TM_OBJBase vHost)
    {
        // The base class runs first and can veto. After that the action type picks a handler, and
        // the null checks in the damage rate and UI handlers guard against the as casts failing.
        if (!base.OnACTION(vAction, vHost)) return false;

        switch (vAction.a_vActionData.a_eType)
        {
        case TM_ActionType.damagerate: OnACTION_DAMAGE_RATE(vAction as TM_ActionDamageRate, vHost); break;
        case TM_ActionType.tutorial: OnACTION_TUTORIAL(vAction as TM_ActionTutorial, vHost); break;
        case TM_ActionType.cutscene: OnACTION_CUTSCENE(vAction as TM_ActionCutscene, vHost); break;
        case TM_ActionType.exit: OnACTION_EXIT(vAction as TM_ActionExit, vHost); break;
        case TM_ActionType.unit: OnACTION_UNIT(vAction as TM_ActionUnit, vHost); break;
        case TM_ActionType.ui: OnACTION_UI(vAction as TM_ActionUI, vHost); break;
        }

        return true;
    }

    protected virtual void OnCC_TRIGGER(CC_TRIGGER vMSG, long lNetObjID)
    {
        // Deletion messages that arrive before the object list are dropped. The && binds tighter
        // than ||, so only a null message or an early deletion returns.
        if (vMSG == null || !m_bOBJReady && vMSG.m_bDeleted) return;

        OnCC_TRIGGER(FindNetObjHOST(lNetObjID), vMSG, TM_Util.ToObjID(lNetObjID));
    }
    protected virtual void OnCC_ACTION(CC_ACTION vMSG, long lNetObjID)
    {
        if (vMSG == null || !m_bOBJReady && vMSG.m_bDeleted) return;

        // Passes whether the object list has arrived, so the shared handler can treat early
        // actions differently. Character actions below always pass true.
        OnCC_ACTION(FindNetObjHOST(lNetObjID), vMSG, TM_Util.ToObjID(lNetObjID), m_bOBJReady);
    }
    protected virtual void OnCC_CHAR_TRIGGER(CC_CHAR_TRIGGER vMSG)
    {
        if (vMSG == null) return;

        // Character-scoped triggers and actions are found by unit ID instead of by network object
        // ID.
        OnCC_TRIGGER(FindCHAR(vMSG.m_lUnitID), vMSG.m_vTrigger, vMSG.m_iTriggerID);
    }
    protected virtual void OnCC_CHAR_ACTION(CC_CHAR_ACTION vMSG)
    {
        if (vMSG == null) return;

        OnCC_ACTION(FindCHAR(vMSG.m_lUnitID), vMSG.m_vAction, vMSG.m_iActionID, true);
    }
    protected virtual void OnCC_UNIT(CC_UNIT vMSG, long lNetObjID)
    {
        if (vMSG == null || !m_bOBJReady && vMSG.m_bDeleted) return;

        // A unit that already exists is removed or updated in place. A waiting spawn is dropped on
        // deletion, gets newer data while its delay is still positive, or else is removed from
        // waiting and spawned now below.
        TM_UnitBase vUNIT = FindUnit<TM_UnitBase>((int)lNetObjID);
        if (vUNIT != null)
        {
            if (vMSG.m_bDeleted) { vUNIT.OnLEAVE(); }
            else { vUNIT.OnCC_UNIT_DATA(vMSG.m_vDATA, false); }
            return;
        }

        if (m_dicSpawnDATA.ContainsKey((int)lNetObjID))
        {
            if (vMSG.m_bDeleted)
            {
                UnRegSpawnDATA((int)lNetObjID);
                return;
            }

            // RegSpawnDATA only overwrites the data here, because the key already exists, so no
            // second spawn coroutine starts.
            if (0 < vMSG.m_fSpawnDELAY)
            {
                RegSpawnDATA((int)lNetObjID, vMSG.m_vDATA);
                return;
            }

            UnRegSpawnDATA((int)lNetObjID);
        }

        // New units need a spawn ID that resolves through the spawn and unit charts. The base
        // position comes from the message and the actual position from its unit data.
        if (vMSG.m_bDeleted || vMSG.m_iSpawnID == 0) return;

        TM_SpawnData vSpawn = TM_GameMGR.a_inst.GetData<TM_SpawnData>(TM_ChartType.Spawn, vMSG.m_iSpawnID);
        if (vSpawn == null) return;

        TM_UnitData vUnitData = TM_GameMGR.a_inst.GetData<TM_UnitData>(TM_ChartType.Unit, vSpawn.a_iUnitID);
        if (vUnitData == null) return;

        TM_UnitDB vUnitDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_UnitDB>(vUnitData);
        DoSpawnUnit(vSpawn, vUnitDB, new Vector3(vMSG.m_fBaseX, vMSG.m_fBaseY, vMSG.m_fBaseZ), new Vector3(vMSG.m_vDATA.m_fPosX, vMSG.m_vDATA.m_fPosY, vMSG.m_vDATA.m_fPosZ), (int)lNetObjID, vMSG.m_fSpawnDELAY, vMSG.m_vDATA);
    }
    protected virtual void OnCC_CHAR_UNIT(CC_CHAR_UNIT vMSG)
    {
        if (vMSG == null) return;

        TM_AnimatableUnit vUNIT = FindCHAR(vMSG.m_lUnitID);
        if (vUNIT == null) { return; }

        // The auto-play flag is applied before the unit data, then the player list refreshes that
        // character.
        vUNIT.a_bIsAutoUNIT = vMSG.m_bAuto;

        vUNIT.OnCC_UNIT_DATA(vMSG.m_vDATA, false);
        NotifyList(TM_NotifyType.Update, vMSG.m_lUnitID);
    }

    protected virtual void OnACTION_TUTORIAL(TM_ActionTutorial vAction, TM_OBJBase vHost)
    {
        // Needs at least two parameters, with [1] as the message group. Does nothing once the
        // tutorial stage has been cleared.
        if (vAction.a_vActionData.a_iParamCount < 2) return;
        if (m_isTutorialStage && m_isTutorialStageClear) return;

        ResetTutorialStage(vAction.a_vActionData.a_vParam[1], vAction.a_eActionTutorialStageType);
    }
    protected virtual void OnACTION_EXIT(TM_ActionExit vAction, TM_OBJBase vHost)
    {
        StartCoroutine(ExitMission(vAction, vHost));
    }
    protected virtual void OnACTION_CUTSCENE(TM_ActionCutscene vAction, TM_OBJBase vHost)
    {
        // Only spawn_special cutscenes are handled. Other cutscene types are ignored here.
        switch (vAction.a_eActionCutSceneType)
        {
        case TM_ActionCutSceneType.spawn_special: ExecCutscene(vAction, vHost); break;
        }
    }
    protected virtual void OnACTION_UNIT(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        switch (vAction.a_eActionUnitType)
        {
        // Each subtype reads its own layout of action parameters. See the methods below.
        case TM_ActionUnitType.@remove:
            RemoveUNITs(vAction, vHost);
            break;
        case TM_ActionUnitType.spawn:
            SpawnUnit(vAction, vHost);
            break;
        case TM_ActionUnitType.changeAI:
            ChangeAI(vAction, vHost);
            break;
        case TM_ActionUnitType.execSkill:
            ExecSkill(vAction, vHost);
            break;
        case TM_ActionUnitType.autohunt:
            AutoHunt(vAction, vHost);
            break;
        case TM_ActionUnitType.targetmove:
            TargetMove(vAction, vHost);
            break;
        }
    }
    protected virtual void OnACTION_DAMAGE_RATE(TM_ActionDamageRate vAction, TM_OBJBase vHost)
    {
        if (vAction == null) return;

        // Stays in force until another damagerate action replaces it.
        m_fDR = vAction.a_fDamageRate;
    }
    protected virtual void OnACTION_UI(TM_ActionUI vAction, TM_OBJBase vHost)
    {
        if (vAction == null) return;

        int iUI = vAction.a_iUI;
        // A negative UI ID means no UI. The created object is stored on the action so the action
        // can refer to it later.
        if (iUI < 0) return;

        vAction.a_vUI = AddDynamicUI(iUI, m_vPopupUIs.transform);
    }

    //----------------------------------------------------------------------------------------------------
    // 연출
    //----------------------------------------------------------------------------------------------------
    private void ResetTutorialStage(int iMessageGroupID, TM_TutorialStageType eType)
    {
        // Sets up the tutorial message controller with the stage type and joystick, then limits
        // the skill pad to what this tutorial step allows.
        TM_MessageCtrl vMessageCTRL = CheckMsgCtrl();
        if (null != vMessageCTRL)
        {
            vMessageCTRL.a_eTYPE = eType;
            vMessageCTRL.a_vJoyStickCtrl = m_vNetstick.a_vJoystickCtrl;
            vMessageCTRL.InitMessage(iMessageGroupID);
        }

        ResetTutorialPad(eType, m_vMainChar.a_vCharacterDB);
    }
    private void ExecCutscene(TM_ActionCutscene vAction, TM_OBJBase vHost)
    {
        // Action parameters from index 1 are spawn group IDs. Each chosen spawn entry only places
        // its model, no unit, while the main character's cutscene playback is locked.
        Vector3 vHostPOS = vHost != null ? vHost.transform.position : Vector3.zero;

        LockMainCharCutscene();
        for (int i = 1; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            TM_SpawnGroupData vGroup = TM_GameMGR.a_inst.GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, vAction.a_vActionData.a_vParam[i]);
            if (vGroup != null)
            {
                TM_SpawnData[] vObjects = vGroup.Pick();
                if (vObjects != null)
                {
                    for (int j = 0; j < vObjects.Length; j++)
                    {
                        // In plunder, team 0 skips enemy-relation entries and team 1 skips
                        // alliance ones. Groups 12 and 13 are skipped because DoPlunderCutscene
                        // plays them.
                        if (a_eStageType == TM_StageType.plunder)
                        {
                            if (m_vMainChar.a_vTeam == 0 && vObjects[j].a_eRelationType == TM_RelationType.enemy) continue;
                            else if (m_vMainChar.a_vTeam == 1 && vObjects[j].a_eRelationType == TM_RelationType.alliance) continue;
                            else if (vAction.a_vActionData.a_vParam[i] == 12 || vAction.a_vActionData.a_vParam[i] == 13) continue;
                        }
                        ExecCutscene(vObjects[j], vHostPOS);
                    }
                }
            }
        }
        UnlockMainCharCutscene();
    }
    private void ExecCutscene(TM_SpawnData vSpawn, Vector3 vHostPOS)
    {
        if (vSpawn == null) return;

        // Loads the unit's model under the 3D root, scales it and its particles by the chart
        // scale, and places it at the spawn's chosen point around the host.
        TM_UnitData vUnitData = TM_GameMGR.a_inst.GetData<TM_UnitData>(TM_ChartType.Unit, vSpawn.a_iUnitID);
        if (vUnitData == null) return;
        GameObject vOBJ = CreateOBJ(TM_ResMGR.a_inst.Load<GameObject>(vUnitData.a_strModel), m_vRoot3D.transform);
        if (vOBJ == null) return;

        float fScale = vUnitData.a_fScale;
        vOBJ.transform.localScale = new Vector3(fScale, fScale, fScale);

        vOBJ.transform.position = vSpawn.PickPOS(vHostPOS);
        vOBJ.transform.eulerAngles = vSpawn.a_vSpawnROT;
        ResetParticleSCALEs(vOBJ, fScale);
    }

    public void PlunderDeath()
    {
        // Only plunder reacts. Team 1 reports a lost plunder to the server and opens the guild
        // territory when the reply returns, while other teams revive where they fell.
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.plunder:
            if (m_vMainChar.a_vTeam == 1)
            {
                // 성 입장
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_PLUNDER_RESULT(false, 0, CreateEventDelegate(this, "OnOpenGuildTerritory")));
            }
            else
            {
                // 부활
                m_vMainChar.OnRevival(false, m_vMainChar.transform.localPosition, m_vMainChar.transform.localEulerAngles);
            }
            break;
        }
    }
    protected void OnOpenGuildTerritory()
    {
        OpenGuildTerritory(m_vStageDB.a_vStageData.a_eType);
    }
    public void DoPlunderCutscene(bool bStart, bool bEnd)
    {
        // Plunder only. Team 0 gets 255 revivals and team 1 none. bStart plays group 13 for team 0
        // or 12 for team 1, and bEnd plays group 10 for team 1 only, all centred on the main
        // character.
        if (m_vStageDB == null || m_vStageDB.a_vStageData == null || m_vStageDB.a_vStageData.a_eType != TM_StageType.plunder) return;

        m_iRevivalLimitCount = m_vMainChar.a_vTeam == 0 ? 255 : 0;

        if (bStart)
        {
            int iSpawnGroupID = m_vMainChar.a_vTeam == 0 ? 13 : 12;

            TM_SpawnGroupData vGROUP = TM_GameMGR.a_inst.GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, iSpawnGroupID);
            if (vGROUP != null)
            {
                TM_SpawnData[] vObjects = vGROUP.Pick();
                if (vObjects != null)
                {
                    for (int i = 0; i < vObjects.Length; ++i)
                    {
                        ExecCutscene(vObjects[i], m_vMainChar.transform.position);
                    }
                }
            }
        }
        if (bEnd && m_vMainChar.a_vTeam == 1)
        {
            TM_SpawnGroupData vGROUP = TM_GameMGR.a_inst.GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, 10);
            if (vGROUP != null)
            {
                TM_SpawnData[] vObjects = vGROUP.Pick();
                if (vObjects != null)
                {
                    for (int i = 0; i < vObjects.Length; ++i)
                    {
                        ExecCutscene(vObjects[i], m_vMainChar.transform.position);
                    }
                }
            }
        }
    }

    public void OnNetworkClose()
    {
        // Irreversible for this scene, because a_bUseNET checks this flag first.
        m_bCannotUseNetOnExitMission = true;
    }

    private IEnumerator ExitMission(TM_ActionExit vAction, TM_OBJBase vHost)
    {
        // Runs the end-of-stage sequence: remove enemies, lock input and auto play, finish the
        // background, play exit cutscene groups, choose the outcome, then wait for play to resume
        // and no enemies to remain before showing results.
        Vector3 vHostPOS = vHost != null ? vHost.transform.position : Vector3.zero;

        bool bResult = true;

        RemoveUNITs(TM_RelationType.enemy);

        EnableINPUT(false);

        m_vMainChar.a_isAutoPlay = false;
        m_bLockAction = true;

        TM_BGObjectCtrl.OnFinishScene();

        LockMainCharCutscene();

        // Clearing waiting spawns makes every delayed spawn coroutine fail its key check and stop
        // instead of creating units during the exit.
        m_dicSpawnDATA.Clear();
        for (int i = 1; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            // Plunder team 0 plays no exit cutscene groups at all.
            if(m_vStageDB.a_vStageData.a_eType == TM_StageType.plunder && m_vMainChar.a_vTeam == 0) continue;

            TM_SpawnGroupData vGroup = TM_GameMGR.a_inst.GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, vAction.a_vActionData.a_vParam[i]);
            if (vGroup != null)
            {
                TM_SpawnData[] vObjects = vGroup.Pick();
                if (vObjects != null)
                {
                    for (int j = 0; j < vObjects.Length; j++)
                    {
                        ExecCutscene(vObjects[j], vHostPOS);
                    }
                }
            }
        }

        // Raid and territory bots stop auto play. Plunder counts as a win only for team 1, PvP
        // types use the win flag, and every other stage counts as a success.
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.raid:
        case TM_StageType.territory:
            if (m_vCharacterBOTs != null)
            {
                for (int i = 0; i < m_vCharacterBOTs.Length; ++i)
                {
                    if (m_vCharacterBOTs[i].a_vCharacterDB == null) continue;
                    m_vCharacterBOTs[i].a_vCharacterDB.a_eAutoType = TM_AutoPlayType.none;
                }
            }
            break;
        case TM_StageType.plunder:
            bResult = m_vMainChar.a_vTeam == 0 ? false : true;
            break;
        case TM_StageType.arena:
        case TM_StageType.duel:
        case TM_StageType.realtimeduel:
            bResult = a_bPvpWinFlag;
            break;
        }

        while (!a_bCanPlay) { yield return null; }

        // Polls every frame until no enemy relative to the main character is left, then opens the
        // result window and turns input back on.
        while (GetUnitList<TM_UnitBase>(m_vMainChar, TM_RelationType.enemy, null, null, 0, 1, false, false, true, true) != null) { yield return null; }

        ResetResultWindow(bResult);

        EnableINPUT(true);
    }
    public void UnlockMainCharCutscene()
    {
        // Turns the main character's animation events back on. Pairs with LockMainCharCutscene.
        if (m_vMainChar.a_vCutsceneCtrl == null) return;

        m_vMainChar.a_vCutsceneCtrl.ResetUseAnimEvent(true);
    }
    public void LockMainCharCutscene()
    {
        if (m_vMainChar.a_vCutsceneCtrl == null) return;

        // Turns off animation events and releases any running cutscene, so scripted scenes do not
        // drive the main character.
        m_vMainChar.a_vCutsceneCtrl.ResetUseAnimEvent(false);
        m_vMainChar.a_vCutsceneCtrl.ReleaseCutscene();
    }

    public void TargetMove(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // Parameter [1] is the anchor unit. Each following value 0 moves the main character, and
        // in territory the bots, to it. A positive value moves that group's living units. For
        // example [type, 5001, 0, 3] moves the player, then group 3, onto unit 5001. Negative
        // values are skipped.
        if (vAction.a_vActionData.a_iParamCount <= 2) return; // [0]: type, [1]: UnitID

        int iUnitID = vAction.a_vActionData.a_vParam[1];
        TM_UnitBase vTargetUnit = FindUnit<TM_UnitBase>(iUnitID);
        if (vTargetUnit == null) return;

        // [from 2]: TargetID
        for (int i = 2; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            int iTargetID = vAction.a_vActionData.a_vParam[i];
            if (iTargetID == 0)
            {
                m_vMainChar.ResetPOS(vTargetUnit.transform.position);
                BotResetPOS(m_vMainChar.transform.position);
            }
            else if (0 < iTargetID)
            {
                List<TM_UnitBase> vCHARs = GetAliveUnit<TM_UnitBase>(iTargetID);
                foreach (TM_UnitBase vCHAR in vCHARs)
                {
                    TM_AnimatableUnit vCHAR2 = vCHAR as TM_AnimatableUnit;
                    if (vCHAR2 == null) continue;

                    vCHAR2.ResetPOS(vTargetUnit.transform.position);
                }
            }
        }
    }

    private void AutoHunt(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // Same parameter layout as TargetMove, but units choose an auto-attack target around the
        // anchor unit's position instead of teleporting.
        if (vAction.a_vActionData.a_iParamCount <= 2) return; // [0]: type, [1]: UnitID

        int iUnitID = vAction.a_vActionData.a_vParam[1];
        TM_UnitBase vTargetUnit = FindUnit<TM_UnitBase>(iUnitID);
        if (vTargetUnit == null) return;

        // [from 2]: TargetID
        for (int i = 2; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            int iTargetID = vAction.a_vActionData.a_vParam[i];
            if (iTargetID == 0)
            {
                m_vMainChar.PickAutoTarget(vTargetUnit.transform.position);
                BotPickAutoTarget(vTargetUnit.transform.position);
            }
            else if (0 < iTargetID)
            {
                List<TM_UnitBase> vCHARs = GetAliveUnit<TM_UnitBase>(iTargetID);
                foreach (TM_UnitBase vCHAR in vCHARs)
                {
                    TM_AnimatableUnit vCHAR2 = vCHAR as TM_AnimatableUnit;
                    if (vCHAR2 == null) continue;

                    vCHAR2.PickAutoTarget(vTargetUnit.transform.position);
                }
            }
        }
    }
    private void ChangeAI(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // Parameter [1] is the AI ID and the rest are group IDs. Units already on that AI are
        // skipped. Online, the change is queued as the next AI and sent as a unit update. Offline,
        // the skills are reset to that AI at once.
        if (vAction.a_vActionData.a_iParamCount <= 2) return; // [0]: type, [1]: AI

        int iAI = vAction.a_vActionData.a_vParam[1];
        for (int i = 2; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            List<TM_UnitBase> vUnits = GetAliveUnit<TM_UnitBase>(vAction.a_vActionData.a_vParam[i]);
            if (vUnits == null || vUnits.Count < 1) continue;

            if (a_bUseNET)
            {
                foreach (TM_UnitBase vUnit in vUnits)
                {
                    if (vUnit != null && vUnit.a_vUnitDB != null && vUnit.a_vUnitDB.a_iAI != iAI)
                    {
                        vUnit.a_iNextAI = iAI;
                        vUnit.SendCC_UNIT(false, true);
                    } 
                }
            }
            else
            {
                foreach (TM_UnitBase vUnit in vUnits)
                {
                    if (vUnit != null && vUnit.a_vUnitDB != null && vUnit.a_vUnitDB.a_iAI != iAI)
                    {
                        vUnit.a_vUnitDB.ResetSKILLs(iAI);
                    }
                }
            }
        }
    }
    private void ExecSkill(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // Parameter [1] is the skill slot. Every living animatable unit in each following group
        // uses it.
        if (vAction.a_vActionData.a_iParamCount <= 2) return; // [0]: type, [1]: SLOT

        int iSLOT = vAction.a_vActionData.a_vParam[1];
        for (int i = 2; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            List<TM_AnimatableUnit> vUnits = GetAliveUnit<TM_AnimatableUnit>(vAction.a_vActionData.a_vParam[i]);
            if (vUnits == null || vUnits.Count <= 0) continue;

            foreach (TM_AnimatableUnit vUnit in vUnits)
            {
                vUnit.InvokeSkill(iSLOT);
            }
        }
    }
    private void SpawnUnit(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // Group IDs start at parameter index 2. Online, the random generator is seeded from the
        // action first, so the picks that follow start from the action's seed.
        Vector3 vHostPOS = vHost.transform.position;

        if (a_bUseNET) TM_Util.RandomSeed(vAction.a_iSEED);
        for (int i = 2; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            TM_SpawnGroupData vGroup = TM_GameMGR.a_inst.GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, vAction.a_vActionData.a_vParam[i]);
            if (vGroup != null)
            {
                TM_SpawnData[] vObjects = vGroup.Pick();
                if (vObjects != null)
                {
                    for (int j = 0; j < vObjects.Length; j++)
                    {
                        SpawnUnit(vObjects[j], vHostPOS);
                    }
                }
            }
        }
    }
    private void SpawnUnit(TM_SpawnData vSpawn, Vector3 vHostPOS)
    {
        if (vSpawn == null) return;

        TM_UnitData vUnitData = TM_GameMGR.a_inst.GetData<TM_UnitData>(TM_ChartType.Unit, vSpawn.a_iUnitID);
        if (vUnitData == null) return;

        // The instance ID is the unit base ID plus the spawn ID, so one spawn entry never has two
        // live or waiting units at once.
        int iUnitInstID = TM_Util.GetUnitBaseID(TM_UnitType.None) + vSpawn.a_iID;
        if (null != FindUnit<TM_UnitBase>(iUnitInstID) || m_dicSpawnDATA.ContainsKey(iUnitInstID)) return;

        TM_UnitDB vUnitDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_UnitDB>(vUnitData);
        if (vUnitDB == null) return;

        // The chosen point is used as both base and spawn position.
        vHostPOS = vSpawn.PickPOS(vHostPOS);

        // Online, the unit is described in CC_UNIT_DATA (HP is HP plus ExtraHP) and sent out
        // rather than created here. Offline, it is spawned directly with no unit data.
        if (a_bUseNET)
        {
            CC_UNIT_DATA vMSG = new CC_UNIT_DATA();
            vMSG.m_iHP = vUnitDB.GetSTAT(TM_StatType.HP) + vUnitDB.GetSTAT(TM_StatType.ExtraHP);
            vMSG.m_lEXP = vUnitDB.a_lEXP;
            vMSG.m_lHostID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO;
            vMSG.m_fRotX = vSpawn.a_vSpawnROT.x;
            vMSG.m_fRotY = vSpawn.a_vSpawnROT.y;
            vMSG.m_fRotZ = vSpawn.a_vSpawnROT.z;
            vMSG.m_fPosX = vHostPOS.x;
            vMSG.m_fPosY = vHostPOS.y;
            vMSG.m_fPosZ = vHostPOS.z;

            SendCC_UNIT(vMSG, vHostPOS, iUnitInstID, vSpawn.a_iID, vSpawn.a_fSpawnDelay, false);
        }
        else
        {
            DoSpawnUnit(vSpawn, vUnitDB, vHostPOS, vHostPOS, iUnitInstID, vSpawn.a_fSpawnDelay, null);
        }
    }
    private void DoSpawnUnit(TM_SpawnData vSpawn, TM_UnitDB vUnitDB, Vector3 vBasePOS, Vector3 vPOS, int iInstID, float fSpawnDELAY, CC_UNIT_DATA vMSG)
    {
        if (vSpawn == null || vUnitDB == null) return;

        // Spawns at once when there is no positive delay. Otherwise the coroutine starts only if
        // the ID was newly registered, so an existing registration just gets fresh data.
        if (fSpawnDELAY <= 0)
        {
            SpawnUNIT(vSpawn, vUnitDB, vBasePOS, vPOS, iInstID, vMSG);
        }
        else if (RegSpawnDATA(iInstID, vMSG))
        {
            StartCoroutine(SpawnUNIT(vSpawn, vUnitDB, vBasePOS, vPOS, iInstID, fSpawnDELAY));
        }
    }

    private bool RegSpawnDATA(int iInstID, CC_UNIT_DATA vMSG)
    {
        // Returns true only for a new key. An existing key keeps its place and gets its data
        // replaced.
        if (m_dicSpawnDATA.ContainsKey(iInstID))
        {
            m_dicSpawnDATA[iInstID] = vMSG;
            return false;
        }

        m_dicSpawnDATA.Add(iInstID, vMSG);
        return true;
    }
    private void UnRegSpawnDATA(int iInstID)
    {
        if (!m_dicSpawnDATA.ContainsKey(iInstID)) return;

        m_dicSpawnDATA.Remove(iInstID);
    }

    private TM_UnitBase SpawnUNIT(TM_SpawnData vSpawn, TM_UnitDB vUnitDB, Vector3 vBasePOS, Vector3 vPOS, int iInstID, CC_UNIT_DATA vMSG)
    {
        // While online and before the object list has arrived, CreateUnit gets false for that
        // flag. Any network unit data is applied right after creation, then the HP gauge is set
        // up.
        TM_UnitBase vUnit = CreateUnit(vUnitDB, vSpawn, TM_UnitType.None, vBasePOS, vPOS, vSpawn.a_vSpawnROT, a_bUseNET && !m_bOBJReady ? false : true, iInstID);
        if (vUnit != null)
        {
            vUnit.a_lUnitID = vUnit.a_iID;

            if (vMSG != null)
            {
                vUnit.OnCC_UNIT_DATA(vMSG, false);
            }

            if (a_vGamePanel != null)
            {
                a_vGamePanel.ResetUnitGaugeHP(vUnit, vUnitDB.a_strNameKey, vSpawn.a_iGaugeHP);
            }
        }

        return vUnit;
    }
    private IEnumerator SpawnUNIT(TM_SpawnData vSpawn, TM_UnitDB vUnitDB, Vector3 vBasePOS, Vector3 vPOS, int iInstID, float fSpawnDELAY)
    {
        // The delay counts down only on frames where play is allowed, so with a 2 s delay and 1 s
        // of pause the spawn comes after about 3 s.
        while (fSpawnDELAY > 0)
        {
            yield return null;
            if (a_bCanPlay) { fSpawnDELAY -= Time.deltaTime; }
        }
        // The spawn is dropped if its registration was removed during the wait, by a network
        // deletion or by ExitMission. Otherwise it uses the latest registered data.
        if (!m_dicSpawnDATA.ContainsKey(iInstID)) yield break;

        TM_UnitBase vUNIT = SpawnUNIT(vSpawn, vUnitDB, vBasePOS, vPOS, iInstID, m_dicSpawnDATA[iInstID]);
        if (vUNIT != null)
        {
            vUNIT.SendCC_UNIT(false, false);
        }

        UnRegSpawnDATA(iInstID);
    }

    private void RemoveUNITs(TM_ActionUnit vAction, TM_OBJBase vHost)
    {
        // With no group parameters every unit is removed using the defaults. Otherwise each
        // parameter from index 1 is a group removed regardless of relation, including units with
        // no relation.
        if (vAction.a_vActionData.a_iParamCount <= 1)
        {
            RemoveUNITs();
            return;
        }

        for (int i = 1; i < vAction.a_vActionData.a_iParamCount; ++i)
        {
            RemoveUNITs(TM_RelationType.all, null, null, vAction.a_vActionData.a_vParam[i], 0, false);
        }
    }
    private void RemoveUNITs(TM_RelationType eType = TM_RelationType.all, Dictionary<int, TM_UnitBase> dicEXCEPT = null, Dictionary<int, int> dicGrabBlends = null, int iGroupID = 0, int iCountMAX = 0, bool bExceptRelationNone = true)
    {
        // Each matching unit runs its own death coroutine instead of being destroyed directly.
        List<TM_UnitBase> vUNITs = GetUnitList<TM_UnitBase>(m_vMainChar, eType, dicEXCEPT, dicGrabBlends, iGroupID, iCountMAX, false, true, true, bExceptRelationNone);
        if (vUNITs == null) return;

        for (int i = 0; i < vUNITs.Count; ++i)
        {
            StartCoroutine(vUNITs[i].OnDIE());
        }
    }

    //----------------------------------------------------------------------------------------------------
    // 함수
    //----------------------------------------------------------------------------------------------------
    private bool CanPlay()
    {
        // Play is blocked while a result window exists or the UI camera is off. In battlefield and
        // subjugate, a result window that is neither the death screen nor saving is removed when
        // the main character is dead, so the death check can show the death screen next frame.
        if (m_vResultUI != null || !m_vUICamera.enabled)
        {
	        switch (m_vStageDB.a_vStageData.a_eType)
	        {
	        case TM_StageType.battlefield:
	        case TM_StageType.subjugate:           
				if (m_vResultUI != null && !m_vResultUI.a_bDieUI && !m_vResultUI.a_bDoSaveRES && m_vMainChar.a_iHP < 1 && m_vMainChar.IsDead())
				{
					DestroyUI(m_vResultUI.gameObject);
					m_vResultUI = null;
				}
				break;
	        }
            return false;
        }

        // While the main character is dead this returns false. Otherwise the global play flag
        // decides.
        if (!CheckMainCharDeath()) return false;

        return TM_UIBase.a_bCanPlay;
    }
    private bool CheckMainCharDeath()
    {
        // A dead main character blocks play. Once its revivals reach the next-revival count and no
        // result window exists, a failed death result window opens and the panel's cutscene plays.
        if (0 < m_vMainChar.a_iHP || !m_vMainChar.IsDead()) return true;

        if (m_vMainChar.a_iRevival >= m_vMainChar.a_iNextRevival && m_vResultUI == null)
        {
            ResetResultWindow(false, false, true);
            if (m_vCutScene == null)
            {
                m_vCutScene = m_vGamePanel.a_vCutsceneCtrl;
            }
            LockMainCharCutscene();
            m_vCutScene.Execute();
        }

        return false;
    }

    private void ResetTeamProperty(byte btTEAM)
    {
        // Arena and realtime duel only position and colour. Subjugate and battlefield also send a
        // zero resource reward. Plunder sets the relation from the team (team 0 gives value 1,
        // other teams 0). Other stage types return here.
        if (null == m_vMainChar) return;

        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.arena:
        case TM_StageType.realtimeduel:
            break;
        case TM_StageType.subjugate:
        case TM_StageType.battlefield:
            m_vGamePanel.SendPacket_Reward(TM_SendResourceType.Resource, 0);
            break;
        case TM_StageType.plunder:
            m_vMainChar.a_eRelationType = (TM_RelationType)(btTEAM == 0 ? 1 : 0);
            break;
        default:
            return;
        }

        if (m_vStageDB.a_vStageData.a_vStageBotData != null && 0 < m_vStageDB.a_vStageData.a_vStageBotData.Count)
        {
            // The stage bot data list is indexed by team number, so team 1 spawns at entry 1.
            m_vMainChar.ResetPOS(m_vStageDB.a_vStageData.a_vStageBotData[btTEAM].a_vPosition);
            m_vMainChar.ResetROT(m_vStageDB.a_vStageData.a_vStageBotData[btTEAM].a_vRotation);
        }
        if (null != m_vMainChar.a_vDynamicGaugeCtrl)
        {
            m_vMainChar.a_vDynamicGaugeCtrl.ResetTeamColor(btTEAM);
        }
        if (m_vCharacterBOTs != null)
        {
            foreach (TM_CharacterCtrl characterCtrl in m_vCharacterBOTs)
            {
                if (null != characterCtrl.a_vDynamicGaugeCtrl)
                {
                    characterCtrl.a_vDynamicGaugeCtrl.ResetTeamColor(characterCtrl.a_vTeam);
                }
            }
        }
    }

    private void StartGame(bool bUseNET)
    {
        // Runs once. It resets the timer, runs the start hook, and plays the plunder start
        // cutscene (that method returns early for other stage types).
        if (m_bGameStarted) return;

        if (m_vGamePanel != null)
        {
            m_vGamePanel.ResetTimer();
        }

        m_bGameStarted = true;
        OnStartGame();
        DoPlunderCutscene(true, false);
    }
    private void InitGamePanel()
    {
        // The panel is created under the game UI root. Auto play controls are enabled on
        // non-tutorial stages, and on the tutorial stage only after it has been cleared.
        GameObject vGamePanel = AddDynamicUI("Prefabs/UI/InGame/in_game_panel", m_vGameUIs.transform);
        if (vGamePanel == null) return;

        m_vGamePanel = vGamePanel.GetComponent<TM_GamePanelCtrl>();
        if (m_vGamePanel == null || m_vStageDB == null) return;

        m_vGamePanel.InitStageResult(m_vStageDB.a_vStageData);
        m_vGamePanel.InitPlayerListButton(a_eStageType);
        m_vGamePanel.InitStageInfo(m_vStageDB.a_vStageData);
        m_vGamePanel.InitAutoPlayButton(a_eStageType, m_isTutorialStage ? m_isTutorialStageClear : true);
        m_vGamePanel.InitFixLocatinButton(a_eStageType);
        m_vGamePanel.InitPauseButton(a_eStageType);
        m_vGamePanel.InitAutoSetting(m_isTutorialStage ? m_isTutorialStageClear : true);
        if (m_vMainChar != null)
        {
            m_vGamePanel.Notify(TM_NotifyType.Join, m_vMainChar.a_lUnitID);
        }
    }
    private void InitSTAGE()
    {
        // Gets the current stage's record from the character. Monsters can join teams only in
        // plunder. Stage 10100 is the tutorial, and an earlier clear marks its group as done.
        TM_CharacterDB vCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vCharDB == null) return;

        m_vStageDB = vCharDB.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        // a_eStageType falls back to the value cast from 11 when m_vStageDB is null.
        m_bCannotBeTeamWithMonster = a_eStageType == TM_StageType.plunder ? false : true;

        m_isTutorialStage = TM_ResMGR.a_inst.a_iCurrentStageID == 10100;
        if (m_isTutorialStage)
        {
            m_isTutorialStageClear = false;
            if (CheckClearHistory(TM_ResMGR.a_inst.a_iCurrentStageID))
            {
                TM_ResMGR.a_inst.SaveTutorialGroup(TM_TutorialTYPE.StageBasic1_1);
                m_isTutorialStageClear = true;
            }
        }

        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;

        // The rest needs stage data: revival limit, level cap with stat recalculation, and spawn
        // animation settings.
        m_iRevivalLimitCount = m_vStageDB.a_vStageData.a_btRevivalLimitCount;

        RevCoreLevel(vCharDB);
        if (0 < vCharDB.a_iRevCoreLevel) { vCharDB.UpdateSTATs(); }

        m_iSpawnAnimID = m_vStageDB.a_vStageData.a_iSpawnAnimID;
        m_iSpawnBlend = m_vStageDB.a_vStageData.a_iSpawnBlend;
    }
    private void InitCam3D()
    {
        // Only Centered and Free stage cameras set up the camera. Any other type leaves it as the
        // scene set it.
        if (m_vCamera3D == null || m_vStageDB == null || m_vStageDB.a_vStageData == null) return;

        TM_CamTYPE eCamTYPE = m_vCamera3D.a_eCamTYPE;
        switch (m_vStageDB.a_vStageData.a_eCamType)
        {
        case TM_StageCamType.Centered: eCamTYPE = TM_CamTYPE.centered; break;
        case TM_StageCamType.Free: eCamTYPE = TM_CamTYPE.quaterview; break;
        default: return;
        }

        m_vCamera3D.InitCamera(eCamTYPE, FindUnit<TM_UnitBase>(m_vStageDB.a_vStageData.a_iCamCenterUNIT), m_vStageDB.a_vStageData.a_fCamPitch, m_vStageDB.a_vStageData.a_fCamDIR, m_vStageDB.a_vStageData.a_fCenterDIR);
    }
    private void InitMGRs()
    {
        TM_GameMGR.a_inst.a_vHostUI = this;
        TM_TimeMGR.a_inst.Initialize();
    }

    private void ResetSkillButton(TM_CharacterDB vCharDB, bool bCheckTutorial)
    {
        // Each slot from 0 up to skill_end gets the skill at the same index of the active slot
        // array, and only when the virtual pad can be used.
        if (vCharDB == null || !m_vNetstick.CanUSE()) return;
        ResetSkillButton(vCharDB.GetActiveCharSLOTSKILLs(), bCheckTutorial);
    }
    private void ResetSkillButton(TM_CharSkillBase[] vSKILLs, bool bCheckTutorial)
    {
        if (vSKILLs == null || !m_vNetstick.CanUSE()) return;

        for (TM_SkillSLOT i = 0; i < TM_SkillSLOT.skill_end; ++i)
        {
            m_vNetstick.ResetSKILL(i, vSKILLs[(int)i], bCheckTutorial);
        }
    }

    private void ResetTutorialPad(TM_TutorialStageType type, TM_CharacterDB vCharDB)
    {
        // Same slot walk as ResetSkillButton, but marks each slot for the given tutorial step.
        if (vCharDB == null || !m_vNetstick.CanUSE()) return;
        ResetTutorialPad(type, vCharDB.GetActiveCharSLOTSKILLs());
    }
    private void ResetTutorialPad(TM_TutorialStageType type, TM_CharSkillBase[] vSKILLs)
    {
        if (vSKILLs == null || !m_vNetstick.CanUSE()) return;

        for (TM_SkillSLOT i = 0; i < TM_SkillSLOT.skill_end; ++i)
        {
            m_vNetstick.ResetTutorialPad(type, i, vSKILLs[(int)i]);
        }
    }

    public virtual void Revival(bool isPay, Vector3 vPOS, Vector3 vROT)
    {
        // Online plunder respawns at the team's stage bot position and ignores the given one.
        // Other online stages use the given position. Offline, the revival count goes up by one.
        // The cutscene lock from the death sequence is then released.
        if (a_bUseNET)
        {
            if (m_vStageDB.a_vStageData.a_eType == TM_StageType.plunder)
            {
                m_vMainChar.OnRevival(isPay, m_vStageDB.a_vStageData.a_vStageBotData[(int)m_vMainChar.a_vTeam].a_vPosition, m_vStageDB.a_vStageData.a_vStageBotData[(int)m_vMainChar.a_vTeam].a_vRotation);
            }
            else
            {
                m_vMainChar.OnRevival(isPay, vPOS, vROT);
            }
        }
        else
        {
            m_vMainChar.Revival(m_vMainChar.a_iRevival + 1);
        }

        UnlockMainCharCutscene();
    }
    public void RemoveResultWindow()
    {
        // Closing the result window also lifts the pause.
        if (m_vResultUI == null) return;

        DestroyUI(m_vResultUI.gameObject);
        m_vResultUI = null;
        SetPause(false);
    }
    public void OnPlunderSettleTime()
    {
        // OK calls OnOpenGuildTerritory by name, so that method name must keep matching.
        MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_plunder_settle_time"), new string[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "OnOpenGuildTerritory") } }, false);
    }
    public void OnFinishSTATE(TM_StageResult eResult, bool bSuccess)
    {
        TM_CharacterDB vCharDB = m_vMainChar.a_vCharacterDB;
        // Saves the local config only when both character and stage records exist. The other
        // arguments are not read.
        if (vCharDB == null || m_vStageDB == null) return;

        TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);
    }
    public void ResetResultWindow(bool bSuccess, bool bPause = false, bool bDieUI = false)
    {
        // A paused success with a window already open changes nothing. Every other call creates a
        // new window and makes it the current one.
        if (bSuccess && bPause && m_vResultUI != null) return;

        GameObject vRESULT = AddDynamicUI("Prefabs/UI/Stage/result_window", m_vPopupUIs.transform);
        if (vRESULT == null) return;

        m_vResultUI = vRESULT.GetComponent<TM_ResultCtrl>();
        m_bPaused = bPause;
        if (bPause)
        {
            SetPause(true);
        }

        if (m_vStageDB == null || m_vStageDB.a_vStageData == null) return;
        TM_CharacterDB vCharDB = m_vMainChar.a_vCharacterDB;
        TM_StageData vStageDATA = m_vStageDB.a_vStageData;

        // Failure uses result code 100 and a paused success uses 200. Otherwise the stage grades
        // the panel timer, truncated to whole seconds, and the grade's reward rate scales the
        // stage's base gold and EXP.
        TM_StageResult eResult = (TM_StageResult)(bSuccess ? bPause ? 200 : (int)vStageDATA.CalcResult((long)m_vGamePanel.a_fTimer) : 100);
        float fRATE = TM_FormulaData.GetRewardRATE(eResult);
        long lGold = (long)(vStageDATA.a_lGold * fRATE);
        long lEXP = (long)(vStageDATA.a_lEXP * fRATE);

        // Battlefield and subjugate pay nothing here. Other stages pay base rewards, plus, on
        // Perfect or Good, the rate above NotBad applied to gold and EXP gathered in the stage.
        // With rates 1.5 and 1.0, that bonus is half of the gathered amount.
        if (bSuccess && !bPause)
        {
            CheckCharacterStats();
            CheckTutorialConfig(vStageDATA.a_iID);

            switch (m_vStageDB.a_vStageData.a_eType)
            {
            case TM_StageType.battlefield:
            case TM_StageType.subjugate:
                break;
            default:
                switch (eResult)
                {
                case TM_StageResult.Perfect:
                case TM_StageResult.Good:
                    fRATE -= TM_FormulaData.GetRewardRATE(TM_StageResult.NotBad);
                    lGold += (long)(fRATE * vCharDB.a_lStageGold);
                    lEXP += (long)(fRATE * vCharDB.a_lStageEXP);
                    break;
                }

                m_vMainChar.RewardGold(lGold);
                m_vMainChar.RewardEXP(lEXP);

                if (0 < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostGold)
                {
                    // Boost rates apply to gathered plus base gold or EXP, for example (300 + 500)
                    // × rate.
                    TM_BoostData vBoostData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 1);
                    vCharDB.BoostGold((long)((vCharDB.a_lStageGold + vStageDATA.a_lGold)* vBoostData.a_fRate));
                }
                if (0 < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostEXP)
                {
                    TM_BoostData vBoostData = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 2);
                    vCharDB.BoostEXP((long)((vCharDB.a_lStageEXP + vStageDATA.a_lEXP)* vBoostData.a_fRate));
                }
                break;
            }
        }
        else if (!bSuccess && !bPause)
        {
            // A real failure turns off the main character's weapon collider so it cannot keep
            // hitting.
            m_vMainChar.InActive_WeaponCollider();
        }

        if (m_vResultUI != null)
        {
            m_vResultUI.ResetExp(vCharDB.a_lStageEXP + vCharDB.a_lRewardEXP, (vCharDB.a_lBoostEXP + vCharDB.a_lEventEXP));
			m_vResultUI.ResetMerit(0);
            m_vResultUI.ResetExpRate(vCharDB.a_lLevelEXP, vCharDB.a_lMaxEXP);
            m_vResultUI.ResetLevel(vCharDB.a_iLevel);
            m_vResultUI.ResetEvent(vStageDATA.a_eType);
            m_vResultUI.a_bDieUI = bDieUI;

            switch (vStageDATA.a_eType)
            {
            case TM_StageType.arena:
                m_vResultUI.ResetArenaResult(m_vMainChar, bSuccess);
                break;
            case TM_StageType.duel:
            case TM_StageType.realtimeduel:
                m_vResultUI.ResetDuelResult(bSuccess, bPause);
                break;
            default:
                m_vResultUI.ResetStageResult(eResult, bSuccess, m_vMainChar);
                m_vResultUI.ResetITEMs(vCharDB.a_vStageITEMs.ContainsKey((byte)0) ? vCharDB.a_vStageITEMs[(byte)0] : null);
                break;
            }

            // Each stage type chooses which totals and reward items the window shows. Mission adds
            // event amounts into its gold and EXP effect.
            switch (vStageDATA.a_eType)
            {
            case TM_StageType.mission: m_vResultUI.UpdateGoldExpEffect(vCharDB.a_lStageGold + vCharDB.a_lRewardGold + vCharDB.a_lEventGold, vCharDB.a_lStageEXP + vCharDB.a_lRewardEXP + vCharDB.a_lEventEXP); break;
            case TM_StageType.daily: m_vResultUI.AddMeterialITEM(); break;
            case TM_StageType.raid: m_vResultUI.DisableResourceLabel(false); m_vResultUI.AddPveRewardITEM(); break;
            case TM_StageType.kaya: m_vResultUI.AddPveRewardITEM(); break;
            case TM_StageType.subjugate:
            case TM_StageType.battlefield:
                m_vResultUI.ResetTimeExp(vCharDB.a_lStageEXP + vCharDB.a_lEventEXP);
                m_vResultUI.ResetTimeGold(vCharDB.a_lStageGold + vCharDB.a_lEventGold);
                break;
            case TM_StageType.territory:
            case TM_StageType.plunder:
                m_vResultUI.ResetPlayerPoint(bSuccess && !bPause, vCharDB.a_lTerritoryPoint);
                m_vResultUI.AddMeterialITEM();
                break;
            default: m_vResultUI.ResetGold(vCharDB.a_lStageGold + vCharDB.a_lRewardGold, vCharDB.a_lBoostGold + vCharDB.a_lEventGold); break;
            }
        }

        if (m_vResultUI != null)
        {
            m_vResultUI.ShowGuideCtrl(bPause);
            m_vResultUI.ShowResultMenuCtrl(bPause);
            m_vResultUI.ShowRetryNeedItem(bSuccess && !bPause);
        }

        // Only a finished, unpaused mission stage advances missions and, in consecutive play, adds
        // all gold and EXP into the running continuity reward.
        if (!bPause && vStageDATA.a_eType == TM_StageType.mission)
        {
            ProgressMission(bSuccess);

            if (TM_GameMGR.a_bConsecutivelyFlag)
            {
                TM_AccountMGR.a_inst.a_vContinuityReward.m_lGold += vCharDB.a_lStageGold + vCharDB.a_lRewardGold + vCharDB.a_lBoostGold + vCharDB.a_lEventGold;
                TM_AccountMGR.a_inst.a_vContinuityReward.m_lExp += vCharDB.a_lStageEXP + vCharDB.a_lRewardEXP + vCharDB.a_lBoostEXP + vCharDB.a_lEventEXP;
            }
        }
    }
    private bool CheckTutorialConfig(TM_TutorialTYPE eTYPE, int iStageID)
    {
        // The caller negates the result to set first-clear flags. It returns true when the
        // tutorial is missing or its required tutorial is unused. With clear history it saves the
        // group and returns false. It returns true while the tutorial is still in use, and
        // otherwise saves it and returns false.
        if (!TM_TutorialData.a_dicTutorial.ContainsKey(eTYPE)) return true;

        TM_TutorialTYPE e = TM_TutorialData.a_dicTutorial[eTYPE][0].a_eRequiredT;
        switch (e)
        {
        case TM_TutorialTYPE.None:
        case TM_TutorialTYPE.GotoLobby:
            break;
        default:
            if (!TM_TutorialData.a_dicTutorial.ContainsKey(e) || !TM_TutorialData.a_dicTutorial[e][0].a_USE) return true;
            break;
        }

        if (CheckClearHistory(iStageID))
        {
            TM_ResMGR.a_inst.SaveTutorialGroup(eTYPE);
            return false;
        }

        if (TM_TutorialData.a_dicTutorial[eTYPE][0].a_USE) return true;

        TM_ResMGR.a_inst.SaveTutorial(eTYPE);
        return false;
    }

    private bool CheckClearHistory(int iSTATEID)
    {
        // Maps each tutorial stage to a clear history slot, for example 21200 to slot 8. Stage IDs
        // not listed read slot 0, the same slot as 10500.
        int index = 0;

        switch (iSTATEID)
        {
        case 10500: index = 0; break;
        case 10700: index = 1; break;
        case 11200: index = 2; break;
        case 20300: index = 3; break;
        case 51200: index = 4; break;
        case 31200: index = 5; break;
        case 30500: index = 6; break;
        case 10100: index = 7; break;
        case 21200: index = 8; break;
        }

        return TM_TutorialMGR.a_inst.a_vClearHistorys[index];
    }
    private void CheckTutorialConfig(int iStageID)
    {
        // Each tutorial stage sets its own first-clear flag from the matching tutorial type. Stage
        // IDs not listed change nothing.
        switch (iStageID)
        {
        case 10100: TM_TutorialMGR.a_inst.a_vFirstClear1_1 = !CheckTutorialConfig(TM_TutorialTYPE.StageBasic1_1, iStageID); break;
        case 10500: TM_TutorialMGR.a_inst.a_vFirstClear1_5 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear1_5, iStageID); break;
        case 10700: TM_TutorialMGR.a_inst.a_vFirstClear1_7 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear1_7, iStageID); break;
        case 11200: TM_TutorialMGR.a_inst.a_vFirstClear1_12 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear1_12, iStageID); break;
        case 20300: TM_TutorialMGR.a_inst.a_vFirstClear2_3 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear2_3, iStageID); break;
        case 51200: TM_TutorialMGR.a_inst.a_vFirstClear5_12 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear5_12, iStageID); break;
        case 31200: TM_TutorialMGR.a_inst.a_vFirstClear3_3 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear3_12, iStageID); break;
        case 30500: TM_TutorialMGR.a_inst.a_vFirstClear3_5 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear3_5, iStageID); break;
        case 21200: TM_TutorialMGR.a_inst.a_vFirstClear2_12 = !CheckTutorialConfig(TM_TutorialTYPE.StageClear2_12, iStageID); break;
        }
    }
    private void ProgressMission(bool bSuccess)
    {
        Dictionary<TM_MissionConditionType, int> dicConditionValue = new Dictionary<TM_MissionConditionType, int>();

        // A success gives chapter_complete when the next stage is in a different chapter, then
        // adv_complete with chapter, stage and class. Every call adds one adv_try and then asks
        // the mission manager to update progress.
        if (bSuccess)
        {
            TM_StageData vDATA = m_vStageDB == null ? null : m_vStageDB.a_vStageData;
            if (vDATA != null)
            {
                TM_StageData vStageData = m_vStageDB.a_vStageData.a_vNext;
                if (vStageData != null)
                {
                    if (vDATA.a_iChapter != vStageData.a_iChapter)
                    {
                        dicConditionValue.Clear();
                        dicConditionValue.Add(TM_MissionConditionType.chapter_complete, 1);
                        dicConditionValue.Add(TM_MissionConditionType.condition_chapter, vDATA.a_iChapter);
                        dicConditionValue.Add(TM_MissionConditionType.condition_class, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID);
                        TM_MissionMGR.a_inst.AddMissionValue(dicConditionValue);
                    }
                }
            }

            dicConditionValue.Clear();
            dicConditionValue.Add(TM_MissionConditionType.adv_complete        , 1);
            dicConditionValue.Add(TM_MissionConditionType.condition_chapter   , vDATA.a_iChapter);
            dicConditionValue.Add(TM_MissionConditionType.condition_stage     , vDATA.a_iMission);
            dicConditionValue.Add(TM_MissionConditionType.condition_class     , TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID);
            TM_MissionMGR.a_inst.AddMissionValue(dicConditionValue);
        }

        TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.adv_try, 1);

        TM_MissionMGR.a_inst.ProgressMission();
    }

    public IEnumerator SetTarget(TM_StageType eType)
    {
        // Loops every frame for the whole scene. Plunder and battlefield follow the current target
        // control's item. PvP online takes the last character in m_dicCHARs that is not the local
        // account, and offline the last non-null bot.
        TM_CharacterCtrl vTarget = null;
        float fTime = 0.0f;
        bool bFirst = true;

        while (true)
        {
            switch (eType)
            {
            case TM_StageType.plunder:
            case TM_StageType.battlefield:
                if (m_vTargetCharCtrl == null)
                {
                    vTarget = null;
                }
                else
                {
                    if (m_vTargetCharCtrl.a_vITEM != vTarget)
                    {
                        vTarget = m_vTargetCharCtrl.a_vITEM;
                    }
                }
                break;
            case TM_StageType.arena:
            case TM_StageType.duel:
            case TM_StageType.realtimeduel:
                if (a_bUseNET)
                {
                    foreach (TM_CharacterCtrl characterCtrl in m_dicCHARs.Values)
                    {
                        if (characterCtrl != null && characterCtrl.a_lUnitID != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO)
                        {
                            vTarget = characterCtrl;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_vCharacterBOTs.Length; ++i)
                    {
                        if (m_vCharacterBOTs[i] != null)
                        {
                            vTarget = m_vCharacterBOTs[i];
                        }
                    }
                }

                // With auto play off, only the first move happens, and later frames clear the
                // target.
                if (TM_ResMGR.a_inst.a_eAutoPlayType == TM_AutoPlayType.none && !bFirst)
                {
                    vTarget = null;
                }
                break;
            }

            // The clock stops growing at 1.5 s. A move needs that much time, a target, and a main
            // character that is neither running nor using an AI skill, and each move resets the
            // clock.
            if (fTime < 1.5f)
            {
                fTime += Time.deltaTime;
            }
            if (m_vMainChar != null && vTarget != null && !m_vMainChar.a_bRunTO
                && m_vMainChar.a_vAISkill == null && fTime >= 1.5f)
            {
                MoveMAIN(vTarget);
                fTime = 0.0f;
                bFirst = false;
            }

            yield return null;
        }
    }

    public IEnumerator UpdateGoldLabel()
    {
        float fDelay = 0.0f;

        while (true)
        {
            // Calls AddGold(false) about once per second for as long as the scene lives.
            while (fDelay < 1.0f)
            {
                fDelay += Time.deltaTime;
                yield return null;
            }
            fDelay = 0.0f;
            if(m_vGamePanel)
            {
                m_vGamePanel.AddGold(false);
            }
        }
    }

    public void MoveTo()
    {
        // Picks one ID at random from a list starting at 20001, one entry per unit in a_dicUNIT.
        // If that unit exists, every existing bot chooses an auto target around its position.
        int[] aID = new int[a_dicUNIT.Count];
        for (int i = 0; i < aID.Length; i++)
        {
            aID[i] = 20001 + i;
        }

        System.Random random = new System.Random();
        int ICharaCtrlMAIN = random.Next(0, aID.Length - 1);

        TM_AnimatableUnit target = FindUnit<TM_AnimatableUnit>(aID[ICharaCtrlMAIN]);
        if (target == null)
        {
            return;
        }

        for (int i = 0; i < m_vCharacterBOTs.Length; i++)
        {
            TM_CharacterCtrl bot = GetBotChar(i);
            if (bot)
            {
                bot.PickAutoTarget(target.transform.position);
            }
        }
    }
    public void ShowExitResultWindow(bool bKick = false)
    {
        // A non-kick exit replaces any result window with a success window. Either way an existing
        // window is then put in the disconnected state.
        ShowGameUIs(false);
        if (!bKick)
        {
            if (m_vResultUI != null)
            {
                DestroyUI(m_vResultUI.gameObject);
                m_vResultUI = null;
            }
            ResetResultWindow(true);
        }

        if (m_vResultUI != null)
        {
            m_vResultUI.UnconnectState();
        }
    }
    private IEnumerator OffBattleFieldStartScreen()
    {
        // Waits until the end of the current frame before hiding the black cover.
        yield return new WaitForEndOfFrame();
        m_vBlackSprite.SetActive(false);
    }

    public void HideMenu(bool bActive)
    {
        // Only raid and kaya hide menus, and the result window object is passed along.
        switch (m_vStageDB.a_vStageData.a_eType)
        {
        case TM_StageType.raid:
        case TM_StageType.kaya:
            break;
        default:
            return;
        }

        HideMenus(bActive, m_vResultUI.gameObject);
    }
    public void StartKickVote()
    {
        StartCoroutine(CountingKickVote());
    }
    private IEnumerator CountingKickVote()
    {
        // Ten seconds after the vote starts, the kick vote button is pressed with no sender, if
        // the panel still exists.
        yield return new WaitForSeconds(10.0f);
        if (m_vGamePanel != null)
        {
            m_vGamePanel.a_vKickVoteCtrl.OnClickButton(null);
        }
    }

    public void DoUpdateChannelLabel()
    {
        // Refreshes the channel label from the current stage type.
        m_vGamePanel.InitChannelDisplay(a_vStageDB.a_vStageData.a_eType);
    }

    //Getter, Setter
    public TM_ResultCtrl a_vResultUI { get { return m_vResultUI; } }
    protected override float a_fDR { get { return m_fDR; } }
    /// <summary>
    /// False once the network has closed, when bots exist or when stage data is missing. Otherwise
    /// the stage's own network flag decides.
    /// </summary>
    public override bool a_bUseNET { get { return m_bCannotUseNetOnExitMission ? false : (m_vStageDB != null && m_vStageDB.a_vStageData != null ? (m_vCharacterBOTs != null ? false : m_vStageDB.a_vStageData.a_bUseNET) : false); } }
    public TM_StageType a_eStageType { get { return (TM_StageType)(m_vStageDB == null ? 11 : (int)m_vStageDB.a_vStageData.a_eType); } }
    public TM_StageDB a_vStageDB { get { return m_vStageDB; } }
    public TM_GamePanelCtrl a_vGamePanel { get { return m_vGamePanel; } }
    /// <summary>
    /// Read and written by other code, for example DoPlunderCutscene sets it per team.
    /// </summary>
    public int a_iRevivalLimitCount { get { return m_iRevivalLimitCount; } set { m_iRevivalLimitCount = value; } }
    public bool a_bGameStarted { get { return m_bGameStarted; } }
    public bool a_bOBJReady { get { return m_bOBJReady; } }
    public bool a_bPvpWinFlag { get { return m_bPvpWinFlag; } set { m_bPvpWinFlag = value; } }
    public TM_BattleFieldData a_vBattleData { get { return m_vBattleData; } }
    public int a_iTerritoryStage { get { return m_iTerritoryStage; } set { m_iTerritoryStage = value; } }
}
