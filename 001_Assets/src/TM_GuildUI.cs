/*
 * Runs the guild screen: it clears the cached guild member list, loads guild data through a
 * coroutine, and then shows one of two guild views picked by guild membership and a requested
 * inner frame. The same class also opens a character detail overlay for another player, reroutes
 * the back button through open popups and sub-panels, and fires a one-shot callback once a
 * game-room or guild-chat session logs in. State is shared through static managers (TM_ResMGR,
 * TM_GlobalChartMGR, TM_GuildChartDataMgr) and through the top-menu style, which the back button
 * reads.
 */
using UnityEngine;
using System;
using M4NetLib;

[AddComponentMenu("")]
public class TM_GuildUI : TM_UIBaseEx
{
    protected const string  m_strInfoKEY = "text_key_url_guild_explanation_global";

    protected enum TM_GuildUIViewKind
    {
        Join_no = 0,
        Join_ok,

        Count,
    }

    /// <summary>
    /// Indexes m_vUserInfoLayer: entries below no_use_count (4) are hidden while the user-info
    /// overlay is open, and entries from default_ex_camera (4) onward are shown only then.
    /// </summary>
    protected enum TM_UserInfoLayer
    {
        default_camera = 0,
        guild_board,
        ui_popup,
        chat_button,
        no_use_count,
        default_ex_camera = no_use_count,

        ui_back_camera,
        use_count,
    }

    protected float m_fRefreshTime = 0.0f;
    protected bool m_bUsingUserInfo = false;
    /// <summary>
    /// Account number of the player shown by DoUserInfomationBEGIN; it stays set after the overlay
    /// closes and AddFriend sends it.
    /// </summary>
    protected long m_lTargetNo = 0L;
    protected TM_GuildBaseView m_vCurrView = null;
    /// <summary>
    /// One-shot callback set by PlunderInitGameSession and cleared after OnSessionLogin runs it.
    /// </summary>
    protected EventDelegate m_OnConnected = null;

    #region  Inspector Value
    [SerializeField]
    protected GameObject[] m_vUserInfoLayer = null;

    [SerializeField]
    protected TM_GuildSignupRequestMgrCtrl m_vGuildSignupRequestMgrCtrl = null;

    [SerializeField]
    protected TM_GuildSettingMgrCtrl m_vGuildSettingMgrCTRL = null;

    [SerializeField]
    protected TM_GuildSkillMgrCtrl m_vGuildSkillMgrCTRL = null;

    [SerializeField]
    protected TM_GuildInviteMgrCtrl m_vGuildInviteMgrCTRL = null;

    [SerializeField]
    protected TM_GuildMemberMgrCtrl m_vGuildMemberMgrCTRL = null;

    [SerializeField]

    protected TM_GuildTerritoryStateMgrCtrl m_vGuildTerritoryStateMgrCTRL = null;

    [SerializeField]
    protected TM_GuildInformationMgrCtrl m_vGuildInformationMgrCTRL = null;

    [SerializeField]
    protected TM_GuildTerritoryRewardMgrCtrl m_vGuildTerritoryRewardCTRL = null;

    [SerializeField]
    protected TM_GuildTerritoryInviteMgrCtrl m_vGuildTerritoryInviteCTRL = null;

    [SerializeField]
    protected TM_GuildTerritoryTargetSettingCtrl m_vGuildTerritoryTargetSettingCTRL = null;

    [SerializeField]
    protected TM_GuildBaseView[] m_vGuildBaseViews = null;

    [SerializeField]
    protected GameObject m_vChatNewMsgNotify = null;
    #endregion

  #region  Unity privates
    protected override void Awake()
    {
        base.Awake();

        // Map ID and stage ID are both reset to 0 whenever the guild screen wakes.
        TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(0);

        TM_ResMGR.a_inst.a_iCurrentStageID = 0;
    }

    protected override void Start()
    {
        base.Start();

        // The guild explanation page opens only the first time; the flag is set and saved so later
        // visits skip it.
        if (!TM_ResMGR.a_inst.a_CheckGuildExplanation)
        {
            LinkGuild_URL();

            TM_ResMGR.a_inst.a_CheckGuildExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Guild);
        }
        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();

        if (m_vTopMenu != null)
        {
            m_vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Skill , m_bNewSkillCheck);
        }

        // Once guild data is loaded, the delegate built from the name "InitView" runs with the
        // inner frame stored in TM_GuildChartDataMgr.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(this, "InitView", TM_GuildChartDataMgr.m_eShowInnerFrame)));
    }

    /// <summary>
    /// Each back press closes only the topmost layer and returns: tutorial (denied), shop result,
    /// web view, the first message box under the popup root, then mission, letter box, archive or
    /// chat, then the first active guild sub-panel, then the user-info overlay, and only then the
    /// previous scene.
    /// </summary>
    protected override void OnTouchBackButton()
    {
        if (!Input.GetButtonDown("Back") || m_vBackLoader == null)
        {
            return;
        }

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

        if (m_vWebViewCtrl != null)
        {
            CloseWebViewUI();
            return;
        }

        if (m_vPopupUIs.transform.childCount > 0)
        {
            for (int i = 0; i < m_vPopupUIs.transform.childCount; i++)
            {
                TM_MessageBoxCtrl vTMMessageBoxCtrl = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();

                if (vTMMessageBoxCtrl != null)
                {
                    DestroyUI(vTMMessageBoxCtrl.gameObject);
                    return;
                }
            }

            // These four panels are checked only when the popup root has children, so a panel left
            // open with an empty popup root falls through to the sub-panel step.
            if (m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null || m_vChattingCTRL != null)
            {
                if (m_vMissionCTRL)
                {
                    OnCloseAttendPopup();
                    return;
                }
                if (m_vLetterBoxCTRL)
                {
                    m_vLetterBoxCTRL.CloseLetterbox();
                    return;
                }
                if (m_vArchiveCTRL)
                {
                    OnCloseArchive();
                    return;
                }
                if (m_vChattingCTRL)
                {
                    CloseChattingCTRL();
                    return;
                }
            }
        }

        // Array order sets priority: when several sub-panels are active, only the first one listed
        // here is hidden per press.
        GameObject[] vGobs = new GameObject[] { m_vGuildSignupRequestMgrCtrl.gameObject,
												m_vGuildSettingMgrCTRL.gameObject,
												m_vGuildSkillMgrCTRL.gameObject,
												m_vGuildInviteMgrCTRL.gameObject,
                                                m_vGuildMemberMgrCTRL.gameObject,
                                                m_vGuildTerritoryStateMgrCTRL.gameObject,
                                                m_vGuildInformationMgrCTRL.gameObject,
                                                m_vGuildTerritoryRewardCTRL.gameObject,
                                                m_vGuildTerritoryInviteCTRL.gameObject,
                                                m_vGuildTerritoryTargetSettingCTRL.gameObject};
        for (int i = 0; i < vGobs.Length; i++)
        {
            if (vGobs[i].activeSelf)
            {
                vGobs[i].SetActive(false);
                return;
            }
        }

        // DoUserInfomationBEGIN sets this menu style, so this branch closes the player overlay
        // before leaving the scene.
        if (m_vTopMenu.a_eMenuType == TM_MenuStyle.GuildUserInfo)
        {
            DoUserInfomationEnd();
            return;
        }

        m_vBackLoader.GoBACK();
    }
  #endregion
   
  #region  Public Function
    public void PlunderInitGameSession(EventDelegate onConnect)
    {
        m_OnConnected = onConnect;

        // the town's game room still logged in: it logs in again to the plunder's map, as a group change moves it
        TM_Session vHOST = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
        // Only a host that is already ready is put into its error state; with no host or one not
        // yet ready, InitGameSession runs directly.
        if (vHOST != null && vHOST.a_bReady)
            vHOST.SetErrorSelf();

        InitGameSession();
    }

    public override bool OnSessionLogin(TM_Session vHOST)
    {
        // Only game-room and guild-chat logins pass to the base, close the wait UI and run the
        // pending callback; other group types are ignored, and the result is true in every case.
        switch (vHOST.a_eType)
        {
            case M4NetCommon.GROUP_TYPE.GAME_ROOM:
            case M4NetCommon.GROUP_TYPE.CHAT_GUILD:
                {
                    base.OnSessionLogin(vHOST);

                    CloseNetworkWaitUI();

                    if (m_OnConnected != null)
                    {
                        m_OnConnected.Execute();
                        // Cleared after it runs, so a later login does not repeat the plunder
                        // action.
                        m_OnConnected = null;
                    }
                }
                break;
        }
        return true;
    }

    public override bool OnSessionLoginError(int nError)
    {
        // The base class decides first; a false from it is passed back unchanged.
        if (!base.OnSessionLoginError(nError))
        {
            return false;
        }

        switch (nError)
        {
            case 1:
            case 2:
                break;
            default:
                break;
        }
        return true;
    }

    public void OnChangeGroupAck()
    {

    }

    /// <summary>
    /// Picks view 0 when the account has no guild and view 1 when it has one, then corrects the
    /// inner frame. Example: Management requested with no guild gives view 0 on Search; Search
    /// requested while in a guild gives view 1 on Management. A frame value outside these cases
    /// leaves the previous current view.
    /// </summary>
    public void InitView(TM_GuildInnerFrameKind eInnerFrame)
    {
	    TM_TutorialMGR.a_inst.ChoiceTutorial(TM_TutorialTYPE.Prepare_Guild);
	    switch(eInnerFrame)
        {
            case TM_GuildInnerFrameKind.Search:
                case TM_GuildInnerFrameKind.Create:
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null)
                    {
                        m_vCurrView = m_vGuildBaseViews[0];
                        // This branch reads the stored frame from TM_GuildChartDataMgr, not the
                        // eInnerFrame argument.
                        m_vCurrView.a_eInnerFrame = TM_GuildChartDataMgr.m_eShowInnerFrame;
                    }
                    else
                    {
                        m_vCurrView = m_vGuildBaseViews[1];
                        m_vCurrView.a_eInnerFrame = TM_GuildInnerFrameKind.Management;
                    }
                }
                break;
            case TM_GuildInnerFrameKind.Management:
            case TM_GuildInnerFrameKind.Battle:
            case TM_GuildInnerFrameKind.Ranking:
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null)
                    {
                        m_vCurrView = m_vGuildBaseViews[0];
                        m_vCurrView.a_eInnerFrame = TM_GuildInnerFrameKind.Search;
                    }
                    else
                    {
                        m_vCurrView = m_vGuildBaseViews[1];
                        m_vCurrView.a_eInnerFrame = TM_GuildChartDataMgr.m_eShowInnerFrame;
                    }
                }
                break;
	    }

	    // Every view is switched off first, so only the selected one stays active after ResetView.
	    for (int i = 0; i < m_vGuildBaseViews.Length; i++)
	    {
		    m_vGuildBaseViews[i].gameObject.SetActive(false);
	    }

        if (m_vGuildBaseViews != null && null != m_vCurrView)
        {
            m_vCurrView.gameObject.SetActive(true);
            // The chosen view receives all ten sub-panel controllers and handles them from here
            // on.
            m_vCurrView.ResetView(m_vGuildSignupRequestMgrCtrl,
								  m_vGuildSettingMgrCTRL,
								  m_vGuildSkillMgrCTRL,
								  m_vGuildInviteMgrCTRL,
                                  m_vGuildMemberMgrCTRL,
                                  m_vGuildTerritoryStateMgrCTRL,
                                  m_vGuildInformationMgrCTRL,
                                  m_vGuildTerritoryRewardCTRL,
                                  m_vGuildTerritoryInviteCTRL,
                                  m_vGuildTerritoryTargetSettingCTRL);
        }
    }

    /// <summary>
    /// True hides the hide-menu objects and the mission and letter-box panels; false shows them
    /// again.
    /// </summary>
    public void HideMenu(bool bActive)
    {
        for (int i = 0; i < m_vHideMenu.Length; i++)
        {
            m_vHideMenu[i].SetActive(!bActive);
        }
        if(m_vMissionCTRL != null) m_vMissionCTRL.gameObject.SetActive(!bActive);
        if (m_vLetterBoxCTRL != null) m_vLetterBoxCTRL.gameObject.SetActive(!bActive);
    }

    public void DoUserInfomationBEGIN(long lTargetNo, long lExp, TM_ClassType eClass, TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs, string strNickName , string strGuildName = null, int iGuildSymbolID = -1)
    {
        if (null == m_vUserInformationCtrl || null == m_vTopMenu)
        {
            return;
        }

        // The preview character is built from the class row in the GlobalStart chart, and the
        // method stops if it cannot be built.
        TM_CharacterDB vChar = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)eClass));
        if (vChar == null)
        {
            return;
        }

        if (vSKILLs != null)
        {
            for (int i = 0; i < vSKILLs.Length; i++)
            {
                TM_CharSkillBase vSKILL = vSKILLs[i];
                vChar.AddSKILL(vSKILL, false);
            }
        }

        // The spawn animation ID is set to 110 only for this CreateUnit call and restored right
        // away, so other spawns keep their own ID.
        int iTmp = m_iSpawnAnimID;
        m_iSpawnAnimID = 110;
        TM_CharacterCtrl vCTRL = CreateUnit(vChar, null, TM_UnitType.Char, Vector3.zero, Vector3.zero, Vector3.zero, true) as TM_CharacterCtrl;
        m_iSpawnAnimID = iTmp;

        if (vCTRL == null)
        {
            return;
        }
        // The preview unit is kept off the nav mesh.
        vCTRL.a_bUseNavMesh = false;

        vChar.a_lEXP = lExp;

        vCTRL.a_strNickName = strNickName;
        vCTRL.a_strGuildName = strGuildName;
        vCTRL.a_iGuildSymbolID = iGuildSymbolID;

        UserInfoLayer(true);

        // The detail view and the top-menu close button both end in DoUserInfomationEnd, so either
        // one closes the overlay the same way.
        m_vUserInformationCtrl.Begin(vGEARs, eClass, vChar, vCTRL, 0L, CreateEventDelegate(this, "DoUserInfomationEnd"));
        m_lTargetNo = lTargetNo;
        m_vTopMenu.SetCharacterDetialInfoClose(new EventDelegate[] { CreateEventDelegate(this, "DoUserInfomationEnd") });
        m_vTopMenu.a_eMenuType = TM_MenuStyle.GuildUserInfo;
        m_vTopMenu.a_vUserCtrl = vCTRL;
        m_vTopMenu.ResetMenuStyle();
    }

    /// <summary>
    /// Reverses BEGIN: restores the layers and the Guild menu style, then ends the detail view if
    /// it exists.
    /// </summary>
    public void DoUserInfomationEnd()
    {
        UserInfoLayer(false);
        m_vTopMenu.a_eMenuType = TM_MenuStyle.Guild;
        m_vTopMenu.ResetMenuStyle();

        if (m_vUserInformationCtrl != null)
        {
            m_vUserInformationCtrl.End();
        }
    }

    /// <summary>
    /// Example with bActive true: entries 0 to 3 are switched off and entries 4 and 5 on; false
    /// gives the opposite.
    /// </summary>
    private void UserInfoLayer(bool bActive)
    {
        for (int i = 0; i < m_vUserInfoLayer.Length; i++)
        {
            m_vUserInfoLayer[i].SetActive(i < (int)TM_UserInfoLayer.no_use_count ? !bActive : bActive);
        }
    }

    /// <summary>
    /// Guild requests go over the guild-chat session; with no such host the request is dropped.
    /// </summary>
    public void SendCS_GUILD_REQ(byte btAction, long lTarget, int iValue, string strName)
    {
        TM_Session vHOST = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
        if (vHOST == null)
        {
            return;
        }
        vHOST.SendCS_GUILD_REQ(btAction, lTarget, iValue, strName);
    }

    public void OnNewChattingMsgNotify()
    {
        // The new-message badge is shown only while the chat window is closed, and only if it is
        // not already showing.
        if (null != m_vChattingCTRL || m_vChatNewMsgNotify.activeSelf)
        {
            return;
        }

        m_vChatNewMsgNotify.SetActive(true);
    }

    public void LinkGuild_URL()
    {
        // The URL is the localized text under m_strInfoKEY, opened through the current UI.
        TM_UIBase.m_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY), null);
    }

    public void AddFriend()
    {
        // Sends a friend invite for the last player shown in the detail overlay; before any
        // overlay this is the initial value 0.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDINVITE_GAME(0, m_lTargetNo, null));
    }
  #endregion

  #region  Proper
    public TM_GuildBaseView a_vCurrView
    {
        get { return m_vCurrView; }
    }

    public override bool a_bWaitForNET
    {
        get { return false; }
    }

    public override bool a_bUseNET
    {
        get { return true; }
    }
  #endregion
}
