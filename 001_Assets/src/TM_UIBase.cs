/*
 * Base component for a scene's UI. Awake installs the instance as the static current UI
 * (m_vCurrentUI), and the static properties and pause-controller helpers all read that current UI.
 * OnDestroy clears it again. Popups are made through AddDynamicUI, which parents each one under
 * the popup root or the root UI and registers its TM_PauseCtrl in the current UI's dictionary;
 * DestroyUI reverses this. Most Open methods cache their popup controller in a field, so a second
 * call does nothing until the matching Close method destroys the popup and nulls the field.
 * Session callbacks drive the network wait, error and reconnect message boxes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using M4NetCommon;
using M4NetLib;
using System;

/** <i><b>KO:</b> TM_UIBase 공용 클래스</i>
* - 각종 UI 클래스들의 부모가 되는 클래스입니다.
*/
[AddComponentMenu("")]
public class TM_UIBase : TM_OBJBase
{
	/// <summary>
	/// Exposed through the virtual a_bUseBack property.
	/// </summary>
	protected bool m_bUseBack = false;		//뒤로가기 버튼 터치 여부
	/// <summary>
	/// Read by other code only through the static a_bLockAction, which returns false when no UI is
	/// current.
	/// </summary>
	protected bool m_bLockAction = false;	//실행 잠금 여부
	/// <summary>
	/// Set by HideMenus when the chat window was visible at the moment menus were hidden; from then
	/// on HideMenus also hides and shows the chat window.
	/// </summary>
	protected bool m_bChatActive = false;   //채팅창 활성화 유무

	/// <summary>
	/// Non-null while the maintenance popup is open, so OnCS_MAINTAIN_ACK opens it only once.
	/// </summary>
	protected TM_AutoUpdateMsgCtrl			m_vAutoUpdateMsgCTRL = null;	//자동 패치 메시지 컨트롤러
	/// <summary>
	/// OnCS_GAMEROOMLIST_ACK forwards room lists only while this popup exists.
	/// </summary>
	protected TM_ChannelChangeCtrl			m_vChannelCTRL = null;			//채널 리스트
	protected TM_TotalRankingCtrl m_vRankingCTRL = null;                    //종합 랭킹
	protected TM_EntranceCtrl m_vEntranceCTRL = null;                    //입장 확인 창
	/// <summary>
	/// Created from Awake through OpenMailPreviewCTRL and anchored to the top menu's mail transform
	/// rather than to the popup root.
	/// </summary>
	protected TM_MailPreviewMsgCtrl m_vMailPreviewCTRL = null;  //지큐 도착 효과
	protected TM_UserItemInfoCtrl m_vUserItemInfo = null;
	protected TM_LetterBoxCtrl				m_vLetterBoxCTRL = null;
	protected TM_MaterialBoxCtrl m_vMaterialBoxCTRL = null;
	protected TM_MissionInfoCtrl m_vMissionCTRL = null;
	protected TM_SettingCtrl m_vSettingCTRL = null;				//설정창
	protected TM_ArchivePopupCtrl m_vArchiveCTRL = null;
	protected TM_ChatCtrl                          m_vChattingCTRL = null;        //채팅 창
	/// <summary>
	/// Created by OpenSendGoldCTRL and cleared by CloseSendGoldCTRL.
	/// </summary>
	protected TM_SendItemtoPlayerCtrl m_SendGoldCTRL = null;                        //쪽지 생성 창
	protected TM_RecevieItemToPlayerConfirmCtrl m_vReceiveGoldCTRL = null;               //보상 수령 창
	/// <summary>
	/// OnCloseAttendPopup closes this popup before it closes the mission popup.
	/// </summary>
	protected TM_RewardPopupCtrl m_vRewardInfoCTRL = null;						// 획득 재화
	protected GameObject m_vContentsMoveObj = null;
	protected TM_MysteryBoxCtrl	m_vMysteryBoxCTRL	= null;		// 미스테리 박스 컨트롤러 (아틀라스, 인벤토리)
	/// <summary>
	/// Holds the box from IsYetReady. The box's OK button calls CloseIsYetReady by name, and that
	/// method only drops this reference.
	/// </summary>
	protected GameObject	m_vIsYetReadyMSG	= null;			// 아직 준비되지 않은 팝업
	protected TM_GuildInformationMgrCtrl	m_vGuildInfoCtrl	= null;			// 길드 정보창 컨트롤러
	protected TM_PlunderResultCtrl			m_vPlunderResultCtrl = null;		// 약탈 결과창 컨트롤러
	protected TM_GuildPlunderMgrCtrl		m_vPlunderMgrCtrl	= null;			// 전쟁영토 표시 컨트롤러
	protected TM_SculptureExplanCtrl m_vSculptureExplanCTRL = null;
	protected TM_InAppWebViewCtrl m_vWebViewCtrl = null;
	//UI 표시용
	protected GameObject m_vVersionErrorUI = null;      //버전 에러 메시지
	/// <summary>
	/// Guards against stacking wait popups. BeginNetworkWaitUI sets it and blocks input;
	/// CloseNetworkWaitUI destroys the popup and unblocks input.
	/// </summary>
	protected GameObject m_vNetworkWaitUI = null;       //네트웍 대기 메시지
	/// <summary>
	/// Created once by BeginLevelupLabelUI. Later calls only restart its timer.
	/// </summary>
	protected GameObject m_vLevelLabelUI = null;        //레벨 표시 유아이
	/// <summary>
	/// Non-null while the login error box is shown, so repeated errors do not stack boxes. The
	/// box's reconnect button clears it through ResetLoginErrorUI.
	/// </summary>
	protected GameObject m_vLoginErrorUI = null;        // 로그인 에러 팝업
	/// <summary>
	/// While this is non-null, CanTryConnect returns false, which stops the reconnect logic in
	/// OnSessionClose.
	/// </summary>
	protected GameObject m_vReConnectUI = null;         //재접속 메시지
	/// <summary>
	/// OnTouchBackButton ignores the back key while this is non-null, and CloseQuitMsgUI clears it.
	/// </summary>
	protected GameObject m_vQuitMsgUI = null;           //종료시 네트웍 단절 메시지
	protected TM_ShopResultItemCtrl m_vShopResultCtrl = null;
	protected TM_MessageCtrl m_vMsgCTRL = null;       // 메시지 관리 별도 UI
	/// <summary>
	/// HideMenus stores the first non-null result UI passed to it and toggles that object on each
	/// later call.
	/// </summary>
	protected GameObject m_vResultCtrl = null;

    /// <summary>
    /// Static, so the flag is shared by every UI instance and survives scene changes. SkillNewCheck
    /// sets it, and a_bNewSkillCheck exposes it.
    /// </summary>
    protected static bool m_bNewSkillCheck = false;

    // override to set true by default
    protected bool m_bUsePrev = true;
    /// <summary>
    /// Read through the static a_bCannotBeTeamWithMonster, which also returns true when no UI is
    /// current.
    /// </summary>
    protected bool m_bCannotBeTeamWithMonster = true;

	//모든 씬에서 유저에 대한 정보를 출력 하기 위한 컨트롤러
	[SerializeField] protected GameObject[] m_vDynamicUIs = null;
	/// <summary>
	/// Default parent for popups. Most Open methods pass null when it is unassigned, and
	/// AddDynamicUI then falls back to m_vRootUI.
	/// </summary>
	[SerializeField] protected GameObject m_vPopupUIs = null;
	/// <summary>
	/// Registered in InitUI and used as the fallback parent. SetNewArchiveIcon searches under it
	/// every frame, so it must be assigned.
	/// </summary>
	[SerializeField] protected GameObject m_vRootUI = null;
	/// <summary>
	/// EnableINPUT toggles this camera's enabled flag to block or allow input.
	/// </summary>
	[SerializeField] protected UICamera m_vUICamera = null;
	/// <summary>
	/// Indexed by TM_UnitType in useDynamicGauge. Only arrays of length 1 to 3 are consulted.
	/// </summary>
	[SerializeField] protected bool[] m_useDynamicGauge;
	[SerializeField] protected TM_CutsceneCtrl m_vCutScene = null;
	/// <summary>
	/// Returned unchanged by useSpeechBubble.
	/// </summary>
	[SerializeField] protected bool m_useSpeechBubble = true;
	/// <summary>
	/// HideMenus deactivates every entry when hiding, so the array must be assigned and hold no
	/// null slots.
	/// </summary>
	[SerializeField] protected GameObject[] m_vHideMenu;
	/// <summary>
	/// Shown by HideMenus while the menus are hidden and hidden again when they return.
	/// </summary>
	[SerializeField] protected GameObject m_vHideCamera = null;

	//메뉴 UI
	[SerializeField] protected TM_SceneLoader m_vBackLoader = null;
	[SerializeField] protected GameObject m_vBlackSprite = null;
	/// <summary>
	/// Exposed read-only through a_vUserInformationCtrl.
	/// </summary>
	[SerializeField] protected TM_UserInformationCtrl	m_vUserInformationCtrl          = null;	//유저에 대한 정보 표시 UI

	/// <summary>
	/// Returned by a_vTopMenu. OpenMailPreviewCTRL and ResetMailIcon do nothing when it is null.
	/// </summary>
	[SerializeField] protected TM_TopMenuCtrl			m_vTopMenu = null;

	//패킷 날리기
	protected List<CS_DEFEND_REQ> m_vDefendPackets = new List<CS_DEFEND_REQ>();
	protected List<CS_OBJACTION> m_vObjActPackets = new List<CS_OBJACTION>();
	/// <summary>
	/// OnCS_MAINTAIN_ACK sets this to General when the maintenance popup opens. It is read and
	/// written through a_eAutoUpdate.
	/// </summary>
	protected TM_AutoUpdateMsgType m_eAutoUpdate = TM_AutoUpdateMsgType.None;

	/// <summary>
	/// Keyed by pause ID, and the static Add/RemovePauseCtrl helpers only ever change the current
	/// UI's dictionary. Any entry makes a_bCanPlay false.
	/// </summary>
	protected Dictionary<int, TM_PauseCtrl> m_dicPauseCtrl = new Dictionary<int, TM_PauseCtrl>();	//일시정지 컨트롤러 리스트
	/// <summary>
	/// 기본적으로.. 해당 UI가 뜬후 하위 UI들이 뜨므로..
	/// AWAKE() 를 사용하게 될것입니다..
	/// </summary>
	/// 
	protected string m_strQuitURL = null;
	/// <summary>
	/// The order matters. InitUI registers the root first, then this instance becomes the static
	/// current UI, and only then does OpenMailPreviewCTRL run, because that method reads the top
	/// menu through m_vCurrentUI.
	/// </summary>
	protected override void Awake()
    {
        base.Awake();

        InitUI();
		TM_MissionMGR.a_inst.CheckCompleteArchive();
		m_vCurrentUI = this;
		OpenMailPreviewCTRL();
    }
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The static is cleared only if it still points here, so a newer UI that already took over
		// in its own Awake keeps its place. A full garbage collection is forced only when the
		// current UI goes away.
		if (m_vCurrentUI == this)
		{
			m_vCurrentUI = null;
			System.GC.Collect();
		}
	}
	//기본 메소드
	protected virtual void Start() {}														//Unity3D Start 메소드
	protected virtual void FixedUpdate() {}													//Unity3D FixedUpdate 메소드
	/// <summary>
	/// Runs every frame: it refreshes the achievement badge and polls the back key. Overrides must
	/// call base to keep both.
	/// </summary>
	protected virtual void Update()															//Unity3D Update 메소드
	{
		SetNewArchiveIcon();
		OnTouchBackButton();
	}
	protected virtual void LateUpdate() {}													//Unity3D LateUpdate 메소드
	//UIFunctions
	
	protected virtual void InitUI()
	{
		// 항상 root UI는 null을 가지고 있어야 한다.
		RegUI(m_vRootUI);
	}

	//
	//UI 처리
	//
	public virtual void DestroyUI(GameObject vUI)											//UI를 파괴한다.
	{
		// Null input is ignored. The pause controller is unregistered first, and Unity then
		// destroys the object at the end of the frame.
		if (vUI == null) return;	
		
		UnregUI(vUI);
		Destroy(vUI);
	}

	protected virtual void UnregUI(GameObject vUI)
	{
		// RemovePauseCtrl returns at once for a null component, so UIs without a TM_PauseCtrl pass
		// through. vUI itself must be non-null; DestroyUI checks this.
		RemovePauseCtrl(vUI.GetComponent<TM_PauseCtrl>());
	}

	protected virtual void RegUI(GameObject vUI, string strIndex = null)
	{
		if (vUI == null) return;

		// AddPauseCtrl decides, from the network mode, whether the controller actually pauses
		// play.
		AddPauseCtrl(vUI.GetComponent<TM_PauseCtrl>());
	}

	protected virtual void EnableINPUT(bool bEnable)
	{
		// Does nothing without a UI camera, so input cannot be blocked in that case.
		if (m_vUICamera == null) return;
		m_vUICamera.enabled = bEnable;
	}


	protected void SetNewArchiveIcon()
	{
		// GetComponentInChildren walks the whole root hierarchy, and this runs every frame from
		// Update.
		TM_TopMenuCtrl vTopMenu = m_vRootUI.GetComponentInChildren<TM_TopMenuCtrl>();
		if (vTopMenu != null)
			vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Achieve, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_bMissionArchive == true);
	}
	//
	//네트웍
	//
	protected virtual void InitNET()
	{
		// Offline mode returns before the wait popup is shown, so no input gets blocked.
		if (TM_ResMGR.a_inst.a_bOFFLINE) return;

		TM_NetworkCtrl vNetworkCtrl = TM_ResMGR.a_inst.a_vNetworkCtrl;
		BeginNetworkWaitUI();

		// Reconnects every group type in enum order, from GAME_ROOM up to but not including COUNT.
		for (GROUP_TYPE eTYPE = GROUP_TYPE.GAME_ROOM; eTYPE < GROUP_TYPE.COUNT; eTYPE++)
			vNetworkCtrl.ReConnect(eTYPE);
	}

	/// <summary>
	/// Also used by name as the Retry button delegate in the reconnect message box built in
	/// OnSessionClose.
	/// </summary>
	protected virtual void InitGameSession()
	{
		if (TM_ResMGR.a_inst.a_bOFFLINE) return;

		BeginNetworkWaitUI();
		TM_ResMGR.a_inst.a_vNetworkCtrl.ReConnect(GROUP_TYPE.GAME_ROOM);
	}

	protected virtual IEnumerator ReConnectSession(TM_Session vHOST)
	{
		// Only game-room sessions are reconnected; any other host ends the coroutine at once.
		if (vHOST == null || vHOST.a_eType != GROUP_TYPE.GAME_ROOM) yield break;

		BeginNetworkWaitUI();
		// The reconnect starts only after the current frame ends, which is after the wait popup
		// has been added.
		yield return new WaitForEndOfFrame();

		TM_ResMGR.a_inst.a_vNetworkCtrl.ReConnect(GROUP_TYPE.GAME_ROOM);
	}

	public virtual bool OnSessionLogin(TM_Session vHOST)
	{
		// While the network controller is not ready, this returns false and the wait popup stays
		// up. Once it is ready, the popup closes and the result is true.
		if (TM_ResMGR.a_inst.a_vNetworkCtrl.IsReady() == false) return false;

        CloseNetworkWaitUI();
		return true;
	}

	public virtual bool OnSessionLoginError(int nError)
	{
		CloseNetworkWaitUI();

		// The wait popup is closed for every error code. Code 6 opens the version box and code 5
		// the login error box, both returning false; any other code returns true.
		switch (nError)
		{
			case 6 : DoVersionErrorMSG(); return false;
			case 5 : DoLoginErrorMSG(); return false;
		}

		return true;
	}

    /// <summary>
    /// The first button stores a localized URL and quits, so OnApplicationQuit opens that URL; the
    /// second button just quits. The timer flag has no effect here, because MessageBox only applies
    /// it to one-button boxes.
    /// </summary>
    public void DoMaintenanceMSG()   // 점검중 메시지
    {
        MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_maintenance"),
               new string[] { "text_key_ui_detail", "text_key_ui_quit" },
               new EventDelegate[][]
               {   new EventDelegate[] {  CreateEventDelegate(this, "QuitWithURL", Localization.Get("text_key_url_service_info_global"))},
                   new EventDelegate[] {  CreateEventDelegate(this, "QuitApplication")}
               }, true);
    }

	public void DoLoginErrorMSG()   // 로그인 에러 메시지
    {
		// Only one login error box at a time.
		if (m_vLoginErrorUI != null) return;

		// The reconnect button clears the guard before calling GoToLogin on the account manager.
		// The quit button targets a_vCurrentUI, which may be a different instance from this one.
		m_vLoginErrorUI = MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_change_device_caution"),
               new string[] { "text_key_ui_reconnect", "text_key_ui_quit" },
               new EventDelegate[][]
               {   new EventDelegate[] {  CreateEventDelegate(this, "ResetLoginErrorUI"), CreateEventDelegate(TM_AccountMGR.a_inst, "GoToLogin")},
                   new EventDelegate[] {  CreateEventDelegate(a_vCurrentUI, "QuitApplication")}
               }, true);
    }

	private void ResetLoginErrorUI()
	{
		m_vLoginErrorUI = null;
	}
	
	protected void DoVersionErrorMSG()   // 버전 에러 메시지
    {
		// Only one version error box at a time. Its first button quits with the store URL from
		// TM_ResMGR.
		if (m_vVersionErrorUI != null) return;

        m_vVersionErrorUI = MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_app_mismatch"),
               new string[] { "text_key_goto_app_update", "text_key_ui_quit" },
               new EventDelegate[][]
               {   new EventDelegate[] {  CreateEventDelegate(this, "QuitWithURL", TM_ResMGR.a_strStoreURL)},
                   new EventDelegate[] {  CreateEventDelegate(this, "QuitApplication")}
               }, true);
    }

	/// <summary>
	/// Private, but reached by name through EventDelegate. The URL is kept rather than opened, and
	/// OnApplicationQuit opens it once Application.Quit triggers that callback.
	/// </summary>
	private void QuitWithURL(string strURL)
	{
		m_strQuitURL = strURL;
		QuitApplication();
	}

	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();

		// A null or empty URL skips opening, so a plain quit opens nothing.
		if (string.IsNullOrEmpty(m_strQuitURL) == false)
			Application.OpenURL(m_strQuitURL);
	}

    /// <summary>
    /// Sorts close reasons into three groups: no action, a delayed reconnect or retry prompt, and
    /// an immediate automatic reconnect.
    /// </summary>
    public virtual void OnSessionClose(TM_Session vHOST, SOCK_ERROR eError)	//세션이 닫힌 이벤트
	{
		switch (eError)
		{
			// Server down, auth timeout and no-retry closes end without any popup or reconnect.
			case SOCK_ERROR.CSERROR_SERVER_DOWN:	//서버 DOWN은 재접속 없이 끝낸다..
			case SOCK_ERROR.CSERROR_AUTH_TIME_OUT:	//시간 초과도 마찬가지..		
			case SOCK_ERROR.ERR_DISABLE_RETRY:		// a close of its own that is not to be retried (a refused log-in)
			break;

			case SOCK_ERROR.CSERROR_FAIL_TO_SEND_PACKET:		//고의로 끊은 것과 내부적인 에러는 재접속 메시지를 띄운다.
			case SOCK_ERROR.CSERROR_DISCONNECTED_BY_OWN:
			// Acts only when no reconnect box is already shown and this UI uses the network; both
			// are false in the base class unless a_bUseNET is overridden.
			if (CanTryConnect() == true && a_bUseNET == true)
			{
				//최종 종료 메시지가 있었으므로..
				if (vHOST.a_iDelayConnect > 1)
				{
					// With a host a_iDelayConnect of 2 or more, a retry/quit box appears and the
					// wait popup closes. At 0 or 1, DelayReconnect runs with 3 instead. Once this
					// field is set, CanTryConnect blocks further reconnect attempts.
					m_vReConnectUI = MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_connect"),
					new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
					new EventDelegate[][]
					{   new EventDelegate[] {  CreateEventDelegate(this, "InitGameSession")},
					new EventDelegate[] {  CreateEventDelegate(this, "QuitApplication")}
					}, true);

					CloseNetworkWaitUI();
				}
				else StartCoroutine(TM_ResMGR.a_inst.a_vNetworkCtrl.DelayReconnect(vHOST, 3));						//재접속 카운트 다운 표시
			}
			break;

			default:				//예상치 못한 다른 경우라면 재접속
			// Other close reasons reconnect at once; ReConnectSession itself ignores hosts that
			// are not GAME_ROOM.
			if (CanTryConnect() == true && a_bUseNET == true) StartCoroutine(ReConnectSession(vHOST));	//자동 재접속
			break;
		}
	}

	public bool CanTryConnect()
	{
		// True only while no reconnect message box is held.
		return m_vReConnectUI == null ? true : false;
	}

	//
	//기본 네트웍 응답 메소드
	//
	public virtual void OnOBJACTION_MSG(CS_OBJACTION vMSG, CC_PROTOCOL eMSG, TM_NetOBJType eNetObjTYPE, long lNetObjID) {}

	/// <summary>
	/// Only CC_CHAT is routed. The cast of vMSG.sub assumes the payload type matches the protocol
	/// value.
	/// </summary>
	public virtual void OnSESSION_MSG(CS_BROADCASTING vMSG, CC_PROTOCOL eMSG)					//관리자 메시지
	{
		switch (eMSG)
		{
			case CC_PROTOCOL.CC_CHAT: OnCC_CHAT((CC_CHAT)vMSG.sub); break;
		}
	}

	//
	//상세
	//
	public virtual void OnCS_LEAVE_ACK(TM_Session vHOST, CS_LEAVE_ACK vMSG) {}					//퇴장 응답
	public virtual void OnCS_OBJACT_LIST_ACK(TM_Session vHOST, CS_OBJACT_LIST_ACK vMSG) {}		//오브젝트 리스트 응답
	public virtual void OnCS_DEFEND_ACK(TM_Session vHOST, CS_DEFEND_ACK vMSG) {}				//수비측에서 내보낸 오브젝트 정보
	public virtual void OnCS_MAINTAIN_ACK(TM_Session vHOST, CS_MAINTAIN_ACK vMSG)				//점검 중 요청
	{
		//이미 점검 패치 UI가 떠 있으면.. 열지 않는다.
		if (null == m_vAutoUpdateMsgCTRL)
		{
			// Created in the popup root only when no maintenance popup exists yet. If the prefab
			// has no TM_AutoUpdateMsgCtrl, the object is destroyed and nothing changes.
			GameObject vObj = AddDynamicUI("Prefabs/Base/UI/Common/popup_autoupdate_msg", m_vPopupUIs.transform);
			if (null == vObj) return;

			m_vAutoUpdateMsgCTRL = vObj.GetComponent<TM_AutoUpdateMsgCtrl>();
			if (null == m_vAutoUpdateMsgCTRL)
			{
				DestroyUI(vObj);
				return;
			}

			// Input is blocked by disabling the camera directly instead of through EnableINPUT,
			// and nothing here re-enables it.
			a_vUICamera.enabled = false;
			a_eAutoUpdate		= TM_AutoUpdateMsgType.General;
			m_vAutoUpdateMsgCTRL.ResetAutoUpdateMsg();
		}
	}

	//GAMEROOM_LIST_REQ에 대한 응답
	public virtual void OnCS_GAMEROOMLIST_ACK(TM_Session vHOST, CS_GAMEROOMLIST_ACK vMSG)
	{
		//채널 컨트롤러가 있다면 이벤트를 넘겨준다.
		if (null != m_vChannelCTRL && vHOST.a_eType == GROUP_TYPE.GAME_ROOM)
			m_vChannelCTRL.ResetChannelCtrl(vMSG, vHOST.a_iGroupID);
	}

	//채팅..대한 응답
	protected virtual void OnCC_CHAT(CC_CHAT vMSG)
	{
		//채팅 리스트로 추가한다.
		DateTime vTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
		// The time stamp is the server clock when the message arrives, not a time carried in the
		// message.
		TM_ChatInfo vChatInfo = new TM_ChatInfo();
		vChatInfo.a_eType = vMSG.m_eTYPE;
		vChatInfo.a_eShowType = vMSG.m_eShowType;
		vChatInfo.a_strMSG = vMSG.m_strMSG;
		vChatInfo.a_strWritter = vMSG.m_strNAME;
		vChatInfo.a_vWriteTime = vTime;
		vChatInfo.a_lUnitID = vMSG.m_lUnitID;
		vChatInfo.a_eShowKind = vMSG.m_eShowKind;
		TM_ChattingMGR.a_inst.AddChatLog(vChatInfo);
		
		// A guild help message in the guild view notifies the square UI or the play UI's game
		// panel. When the current UI is neither, only the chat log is updated.
		if( vMSG.m_eShowKind == SHOW_KIND.Guild_Help 	&& vMSG.m_eShowType == SHOW_TYPE.Guild )
		{
			TM_SquareUI vSquare = m_vCurrentUI as TM_SquareUI;
			if( vSquare != null )
				vSquare.OnPlunderOutlune( true );
			
			TM_PlayUI  vPlyUI = m_vCurrentUI as TM_PlayUI;
			if( vPlyUI != null && vPlyUI.a_vGamePanel != null )
				vPlyUI.a_vGamePanel.OnPlunderOutlune( true );
			
		}
	}

	//
	//UI처리
	//
	public virtual GameObject AddDynamicUI(string strUI, Transform vParent, string strIndex = null)
	{
		// Loads the prefab through TM_ResMGR. A null result is returned without being parented or
		// registered.
		GameObject vUI = TM_ResMGR.a_inst.Instantiate<GameObject>(strUI);
		if(vUI != null) AddDynamicUI(vUI, vParent, strIndex);
		return vUI;
	}

	public virtual GameObject AddDynamicUI(int iDynamicUI, Transform vParent, string strIndex = null)
	{
		// Returns null when the prefab list is missing, the index is at or past its length, or the
		// slot is empty.
		if (m_vDynamicUIs == null || m_vDynamicUIs.Length <= iDynamicUI || m_vDynamicUIs[iDynamicUI] == null) return null;

		GameObject vUI = Instantiate(m_vDynamicUIs[iDynamicUI]);
		if (vUI != null) AddDynamicUI(vUI, vParent, strIndex);
		
        return vUI;
	}

    public virtual void AddDynamicUI(GameObject vUI, Transform vParent, string strIndex = null)
    {
        //빈 오브젝트라면 무시한다.
        if (vUI == null) return;
        // A null parent falls back to the root UI, so m_vRootUI must be set before popups are
        // opened.
        if (vParent == null) vParent = m_vRootUI.transform;

        // Passing false for worldPositionStays keeps the prefab's local position, rotation and
        // scale relative to the new parent.
        vUI.transform.SetParent(vParent, false);
        RegUI(vUI, strIndex);
    }

	public virtual void SaveAccountAndLoadScene(TM_SceneLoader vLoader)
	{
		// Shows a wait popup, then runs the account save as a coroutine. When the save finishes,
		// OnFinishSAVE is called by name with the loader and the wait popup.
		GameObject vWaitUI = BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.Save(CreateEventDelegate(this, "OnFinishSAVE", vLoader, vWaitUI)));
	}

	protected virtual void OnFinishSAVE(TM_SceneLoader vLoader, GameObject vWaitUI)
	{
		// A null loader only closes the wait popup, so the current scene stays.
		if (vLoader != null) vLoader.LoadScene();
		CloseUI(vWaitUI);
	}

	//
	//App에 대한 처리
	//
	protected virtual void QuitApplication()
	{
		Application.Quit();
	}

	//
	//대기시간에 따른 UI 처리
	//
	public virtual void BeginNetworkWaitUI()			//네트웍 대기 메시지 출력
	{
		// Does nothing if a wait popup already exists or this UI does not use the network, which
		// the base a_bUseNET reports as false.
		if (m_vNetworkWaitUI != null || a_bUseNET == false) return;

		m_vNetworkWaitUI = BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
		EnableINPUT(false);			//네트웍이 처리될 동안 막는다.
	}

	public virtual void CloseNetworkWaitUI()			//네트웍 대기 메시지 종료
	{
		// Safe to call repeatedly; only the first call after BeginNetworkWaitUI destroys the popup
		// and unblocks input.
		if (m_vNetworkWaitUI == null) return;

		DestroyUI(m_vNetworkWaitUI);
		m_vNetworkWaitUI = null;
		EnableINPUT(true);
	}

	public virtual GameObject BeginWaitUI(string strWaitUI)		//대기 메시지 출력
	{
		// With no popup root, the null parent makes AddDynamicUI use the root UI.
		return AddDynamicUI(strWaitUI, m_vPopupUIs == null ? null : m_vPopupUIs.transform);
	}

	public virtual void IsYetReady()
	{
		// Each call opens another box and overwrites the reference. It uses the NPC setting of
		// MessageBox_IsyetReady and no timer flag.
		m_vIsYetReadyMSG	= MessageBox_IsyetReady(TM_MBType.OneButton, Localization.Get("text_key_ui_isyetready"), new string[] { "text_key_ui_ok"},
				new EventDelegate[][]{ new EventDelegate[] { CreateEventDelegate(this,"CloseIsYetReady")} });
	}

	protected virtual void CloseIsYetReady()
	{
		m_vIsYetReadyMSG	= null;
	}

	/// <summary>
	/// The prefab must load and carry a TM_MessageBoxCtrl, because neither result is null-checked.
	/// </summary>
	public virtual GameObject MessageBox(TM_MBType eType, string strMSG, string[] vKEYs, EventDelegate[][] vDelegates = null, bool bTimer = true)
	{
		GameObject vObj = AddDynamicUI("Prefabs/Base/UI/Common/popup_msgbox", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_MessageBoxCtrl vCTRL = vObj.GetComponent<TM_MessageBoxCtrl>();
		vCTRL.SetNPC(0);
		vCTRL.ResetMessageBox(eType, strMSG, vKEYs, vDelegates);

		// The timer starts only for one-button boxes with bTimer set while the game is not paused.
		// For example, with Time.timeScale at 0 the OK button is visible at once; otherwise it
		// stays hidden while the TM_TimerCtrl runs.
		if (bTimer == true && eType == TM_MBType.OneButton && Time.timeScale > 0f)
		{
			TM_TimerCtrl vTimer = vObj.GetComponent<TM_TimerCtrl>();
			if (vTimer != null)
			{
				vTimer.enabled = true;
				vCTRL.ActiveOneButton(false);
			}
		}

		return vObj;
	}

	/// <summary>
	/// Same as MessageBox but uses NPC setting 3. A one-button box here always gets the timer
	/// treatment when time is running.
	/// </summary>
	public virtual GameObject MessageBox_IsyetReady(TM_MBType eType, string strMSG, string[] vKEYs, EventDelegate[][] vDelegates = null)
	{
		GameObject vObj = AddDynamicUI("Prefabs/Base/UI/Common/popup_msgbox", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_MessageBoxCtrl vCTRL = vObj.GetComponent<TM_MessageBoxCtrl>();

		vCTRL.SetNPC(3);
		vCTRL.ResetMessageBox(eType, strMSG, vKEYs, vDelegates);

		if (eType == TM_MBType.OneButton && Time.timeScale > 0f)
		{
			TM_TimerCtrl vTimer = vObj.GetComponent<TM_TimerCtrl>();
			if (vTimer != null)
			{
				vTimer.enabled = true;
				vCTRL.ActiveOneButton(false);
			}
		}

		return vObj;
	}

	/// <summary>
	/// The close delegate is CloseEditBox bound to this popup, and it only deactivates the popup.
	/// </summary>
	public virtual void EditBox(string strMSG, string strKEY = "text_key_ui_ok", EventDelegate vEventOK = null)
	{
		GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_editbox", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_EditBoxCtrl vCTRL = vObj.GetComponent<TM_EditBoxCtrl>();
		vCTRL.ResetEditBox(strMSG, strKEY, vEventOK, CreateEventDelegate(this, "CloseEditBox", vObj));
	}

	/// <summary>
	/// Opens only once. TM_UseOption.Count means no tab is hidden; any other value hides that tab
	/// after initialization with eUse.
	/// </summary>
	public virtual void OptionSettingOpen(TM_UseOption eHideType, TM_UseOption eUse = TM_UseOption.AllUse) // Count : 다 활성
	{
		if (m_vSettingCTRL == null)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_setting", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vSettingCTRL	= vObj == null ? null : vObj.GetComponent<TM_SettingCtrl>();
			if (m_vSettingCTRL != null)
			{
				m_vSettingCTRL.InitializationSetting(eUse);
				if (eHideType != TM_UseOption.Count)
					m_vSettingCTRL.HideSelectTab(eHideType);
			}
		}
	}

	public void OnCloseOptionSetting()
	{
		// Unity's bool conversion is also false for an object already destroyed, so a stale
		// reference is skipped.
		if (m_vSettingCTRL)
		{
			DestroyUI(m_vSettingCTRL.gameObject);
			m_vSettingCTRL = null;
		}
	}

	public virtual void CloseUI(GameObject vUI)
	{
		DestroyUI(vUI);
	}

	public virtual void CloseEditBox(GameObject vUI)
	{
		// The edit box is only deactivated. It stays in the hierarchy and keeps its pause
		// registration.
		vUI.SetActive(false);
	}
	//
	//백키에 대한 처리 ~!
	//
	protected virtual void OnTouchBackButton()			//안드로이드 백키 이벤트
	{
		// Requires a "Back" button in the input settings. The key is ignored while a quit message
		// is shown or no back loader is assigned.
		if (Input.GetButtonDown("Back")==false || m_vQuitMsgUI != null || m_vBackLoader == null) return;

		m_vBackLoader.GoBACK();
	}

	protected virtual void CloseQuitMsgUI()
	{
		// Keeps input blocked while the network wait popup is still up.
		if (m_vNetworkWaitUI != null) EnableINPUT(false);
		m_vQuitMsgUI = null;
	}
	//
	// 씬 로드에 대한 처리 ~! : 중립
	//

	//뒤로 가기
	public void GoBack(TM_SceneLoader vLoader)
	{
		vLoader.GoBACK();
	}

	//인벤토리 이동
	public virtual void OpenInventory()
	{
		TM_ResMGR.a_inst.LoadScene("ui_scene_inventory");
	}

	//강화석 상점으로 이동
	public virtual void OpenShopUpgradeStone()
	{
		// The tab is stored on the shop manager before the load, for the shop scene to pick up.
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.upgrade_stone;
		TM_ResMGR.a_inst.LoadScene("ui_scene_shop");
	}

	//오딘의 눈 상점 이동
	public virtual void OpenShopOdin()
	{
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.jewel;
		TM_ResMGR.a_inst.LoadScene("ui_scene_shop");
	}

	//라이프 상점 이동
	public virtual void OpenShopLife()
	{
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.advpoint;
		TM_ResMGR.a_inst.LoadScene("ui_scene_shop");
	}

	//
	//이미 팝업이 열려있는지. 확인
	//
	public virtual void OpenArchivePopup()
	{
		if (m_vArchiveCTRL == null)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_archive", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vArchiveCTRL = vObj == null ? null : vObj.GetComponent<TM_ArchivePopupCtrl>();
		}
	}

	public void OnCloseArchive()
	{
		if (m_vArchiveCTRL)
		{
			DestroyUI(m_vArchiveCTRL.gameObject);
			m_vArchiveCTRL = null;
		}
	}

	//팝업들
	public virtual void OpenGuild()
	{
		TM_ResMGR.a_inst.LoadScene("ui_scene_guild");
	}

	public virtual void OpenGuildTerritory(TM_StageType eType)											//전쟁 영토 OPEN
	{
		// The territory stage opens the guild scene and every other stage type the castle town
		// scene. The static inner frame is set to Battle before either load.
		string vSceneName = eType == TM_StageType.territory ? "ui_scene_guild" : "ui_castle_town01" ;
		TM_GuildChartDataMgr.m_eShowInnerFrame = TM_GuildInnerFrameKind.Battle;
		TM_ResMGR.a_inst.LoadScene(vSceneName);
	}

	public virtual void OpenChannelPopup()
	{
		//팝업이 없다면 띄운다.
		if (null == m_vChannelCTRL)
		{
			// The popup is created before the room list request. The reply arrives in
			// OnCS_GAMEROOMLIST_ACK, which fills it; without a game-room host, the popup stays
			// unfilled.
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_channel_list", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vChannelCTRL = vObj == null ? null : vObj.GetComponent<TM_ChannelChangeCtrl>();

			//정보 요청
			TM_Session vSessionHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
			if (null == vSessionHost) return;

			CS_GAMEROOMLIST_REQ vREQ = new CS_GAMEROOMLIST_REQ();
			vREQ.Send(vSessionHost);
		}
	}
	public virtual void CloseChannelPopup()
	{
		if (null != m_vChannelCTRL)
		{
			DestroyUI(m_vChannelCTRL.gameObject);
			m_vChannelCTRL = null;
		}
	}

	//일반 미션 팝업 열기
	public virtual void OpenMissionPopup()
	{
		// Has no open guard, so each call adds another popup and overwrites m_vMissionCTRL. This
		// one shows daily missions, while OpenMissionArchivePopup shows loop missions.
		GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_mission", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_MissionInfoCtrl vCtrl = vObj.GetComponent<TM_MissionInfoCtrl>();
		if (vCtrl != null)
		{
			vCtrl.ResetINFO(TM_MissionType.daily);
			m_vMissionCTRL = vCtrl;
		}
	}
	//도감 미션 팝업 열기
	public virtual void OpenMissionArchivePopup()
	{
		GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_mission", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_MissionInfoCtrl vCtrl = vObj.GetComponent<TM_MissionInfoCtrl>();
		if (vCtrl != null)
		{
			vCtrl.ResetINFO(TM_MissionType.loop);
			m_vMissionCTRL = vCtrl;
		}
	}

	public virtual void OpenChallengeMissionPopup()
	{
		GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_mission_challenge", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
		TM_MissionInfoCtrl vCtrl = vObj.GetComponent<TM_MissionInfoCtrl>();
		if (vCtrl != null)
		{
			vCtrl.ResetChallengeINFO();
			m_vMissionCTRL = vCtrl;
		}
	}

	public virtual void OpenAttendPopup()
	{
		// Shares m_vMissionCTRL with the mission popups, so it does not open while any of them is
		// tracked.
		if (m_vMissionCTRL == null)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_attend", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vMissionCTRL = vObj == null ? null : vObj.GetComponent<TM_MissionInfoCtrl>();

			if (m_vMissionCTRL != null)
			{
				m_vMissionCTRL.ResetAttendINFO();
			}
		}
	}
    /// <summary>
    /// Closes one layer per call, in priority order: an active item-shift flow advances a step,
    /// else the reward popup is destroyed, else the mission or attend popup is destroyed.
    /// </summary>
    public void OnCloseAttendPopup()
    {
		//아이템 쉬프트 UI를 닫는건지 체크..!
		if (TM_ShiftItemMGR.a_inst.a_vCtrl != null)
		{
			TM_ShiftItemMGR.a_inst.a_vCtrl.DoNextStep();
            return;
		}
        else if (m_vRewardInfoCTRL)
        {

            OnCloseRewardInfoCTRL();
            return;
            
        }
		

		if (m_vMissionCTRL)
		{
            DestroyUI(m_vMissionCTRL.gameObject);
			m_vMissionCTRL = null;
		}
    }

	public virtual void OpenMaterialsBoxPopup()
	{
		if (m_vMaterialBoxCTRL == null)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_materialsbox", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vMaterialBoxCTRL = vObj == null ? null : vObj.GetComponent<TM_MaterialBoxCtrl>();

			if (m_vMaterialBoxCTRL != null)
				m_vMaterialBoxCTRL.InitCtrl();
		}
	}

	public void OnCloseMaterialBox()
	{
		if (m_vMaterialBoxCTRL)
		{
			DestroyUI(m_vMaterialBoxCTRL.gameObject);
			m_vMaterialBoxCTRL = null;
		}
	}

	public virtual void OpenTotalRanking()
	{
		//랭킹 정보가 없다면 생성한다.
		if (null == m_vRankingCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_total_ranking", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vRankingCTRL = null == vObj ? null : vObj.GetComponent<TM_TotalRankingCtrl>();

			if (null != m_vRankingCTRL)
				m_vRankingCTRL.InitRanking();
		}
	}

	public void OnCloseTotalRanking()
	{
		if (m_vRankingCTRL)
		{
			DestroyUI(m_vRankingCTRL.gameObject);
			m_vRankingCTRL = null;
		}
	}

	public virtual void OpenChattingCTRL()
	{
		if (null == m_vChattingCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_chat", m_vPopupUIs == null ? null : m_vPopupUIs.transform);
			m_vChattingCTRL = null == vObj ? null : vObj.GetComponent<TM_ChatCtrl>();
		}
	}

	public virtual void CloseChattingCTRL()
	{
        // A true result means a child popup was closed, and the chat window stays open.
        // m_vChattingCTRL must be non-null here.
        if (m_vChattingCTRL.ChildPopupClose() == false)
        {
            DestroyUI(m_vChattingCTRL.gameObject);
            m_vChattingCTRL = null;
        }
	}

	public virtual void OpenSendGoldCTRL(EventDelegate vCloseDelegate)
	{
		if (null == m_SendGoldCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_send_item_to_player", m_vPopupUIs == null ? null : m_vPopupUIs.transform);

			m_SendGoldCTRL = null == vObj ? null : vObj.GetComponent<TM_SendItemtoPlayerCtrl>();

			if (null != m_SendGoldCTRL)
				m_SendGoldCTRL.ResetCTRL(vCloseDelegate);
		}
	}

	public virtual void CloseSendGoldCTRL()
	{
		if (null == m_SendGoldCTRL) return;
		DestroyUI(m_SendGoldCTRL.gameObject);
		m_SendGoldCTRL = null;
	}

	public virtual void OpenReceiveGoldCTRL(TM_LetterBoxListItemCtrl vITEM)
	{
		if (null == m_vReceiveGoldCTRL)
		{
			// Full setup needs the letter box to be open. Its TM_GameObjCtrl is disabled, and the
			// letter box's DoRecevieGoldInfoPopupClose becomes the close delegate. Without a
			// letter box, the popup is created but not initialized.
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_receive_item_to_player", a_vPopupUIs.transform);

			m_vReceiveGoldCTRL = null == vObj ? null : vObj.GetComponent<TM_RecevieItemToPlayerConfirmCtrl>();

			if (m_vReceiveGoldCTRL && m_vLetterBoxCTRL)
			{
				TM_GameObjCtrl vGameObjCtrl = m_vLetterBoxCTRL.GetComponent<TM_GameObjCtrl>();
                if(vGameObjCtrl)
				    vGameObjCtrl.Disable();

				m_vReceiveGoldCTRL.ResetCTRL(CreateEventDelegate(m_vLetterBoxCTRL, "DoRecevieGoldInfoPopupClose"), vITEM.a_vMail, vITEM, m_vLetterBoxCTRL);
			}
		}
	}

	public virtual void OpenEntranceCTRL()
	{
		if (null == m_vEntranceCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_entrance", m_vPopupUIs.transform);
			m_vEntranceCTRL = null == vObj ? null : vObj.GetComponent<TM_EntranceCtrl>();

			if (null != m_vEntranceCTRL)
				m_vEntranceCTRL.ResetCTRL();
		}
	}

	public virtual void OpenMailPreviewCTRL()
	{
		// Reads the top menu of the current UI, which may be a different instance from this one.
		if (null == m_vCurrentUI.a_vTopMenu) return;

		var vMailTransform = m_vCurrentUI.a_vTopMenu.GetMailTransform();
		
		//지큐 도착 팝업을 띄운다.
		if (null == m_vMailPreviewCTRL && null != vMailTransform)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_mail_preview_msg", vMailTransform);
			m_vMailPreviewCTRL = null == vObj ? null : vObj.GetComponent<TM_MailPreviewMsgCtrl>();

			if (null != m_vMailPreviewCTRL)
				m_vMailPreviewCTRL.ResetCTRL((TM_MailPreviewMsgType)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iLevelupMail, 5.0f);
		}
	}

	void CloseMailPreviewCTRL()
	{
		if (null == m_vMailPreviewCTRL) return;
		DestroyUI(m_vMailPreviewCTRL.gameObject);
	}

	public virtual void OpenShopPackage(TM_ShopBannerCtrl vCtrl)
	{
		// The banner index and the package tab are stored on the shop manager before the shop
		// scene loads.
		TM_ShopMGR.a_inst.a_iShopPakegeIndex = vCtrl.a_iBannerIndex;
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.package;
		TM_ResMGR.a_inst.LoadScene("ui_scene_shop");
	}

	public void OpenMail()
	{
		// The mail preview closes right away, while the load runs. When the load completes,
		// OnLoadMailComplete is called by name and opens the letter box.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_MAIL(CreateEventDelegate(this, "OnLoadMailComplete")));

		CloseMailPreviewCTRL();
	}

	public void OnLoadMailComplete()
	{
		// Opens only once, under m_vPopupUIs, which must be assigned here.
		if (null == m_vLetterBoxCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_letterbox", m_vPopupUIs.transform);
			m_vLetterBoxCTRL	= vObj == null ? null : vObj.GetComponent<TM_LetterBoxCtrl>();
		}
	}

	public void OnCloseLetterBox()
	{
		if (m_vLetterBoxCTRL)
		{
			DestroyUI(m_vLetterBoxCTRL.gameObject);
			m_vLetterBoxCTRL = null;
		}
	}

	public void OpenRewardInfoCTRL()
	{
		if (null == m_vRewardInfoCTRL)
		{
            GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_reward_info", a_vPopupUIs.transform);
            m_vRewardInfoCTRL = vObj == null ? null : vObj.GetComponent<TM_RewardPopupCtrl>();
		}
	}

    public void OnCloseRewardInfoCTRL()
    {
        if(m_vRewardInfoCTRL)
        {
            DestroyUI(m_vRewardInfoCTRL.gameObject);
        }
    }



	/// <summary>
	/// The mail badge follows the mail manager's new-mail flag.
	/// </summary>
	public void ResetMailIcon()
	{
		if (m_vTopMenu != null)
			m_vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Mail, TM_MailMGR.a_inst.a_bNewMail);
	}

	//이벤트 발생시 메소드 호출
	public virtual void OnSTAGE(int iStageID, bool bActive = false) {}	//오브젝트 레벨 설정

	//유닛이 무슨 짓을 할때..........................
	public virtual void AddMissionValue(TM_UnitBaseDB vHostDB, TM_MissionConditionType eType, int iValue) { }

	/// <summary>
	/// The reward and gain hooks below are empty in this class.
	/// </summary>
	public virtual void OnRewardGold(TM_UnitBaseDB vHostDB, long lGold)		//얻은 골드
	{
	}

	public virtual void OnRewardEXP(TM_UnitBaseDB vHostDB, long lEXP)		//얻은 EXP
	{
	}

	public virtual void OnAddGold(TM_UnitBaseDB vHostDB, long lGold) {}																//획득시 메시지
	public virtual void OnAddEXP(TM_UnitBaseDB vHostDB, long lEXP) {}

	public virtual void OnBoostGold(TM_UnitBaseDB vHostDB, long lGold) {}
	public virtual void OnBoostEXP(TM_UnitBaseDB vHostDB, long lEXP) {}

	public virtual void OnEventGold(TM_UnitBaseDB vHostDB, long lGold) { }
	public virtual void OnEventEXP(TM_UnitBaseDB vHostDB, long lEXP) { }

	public virtual void OnAddPoint(TM_UnitBaseDB vHostDB, long lPoint) { }	//획득한 포인트
	public virtual void OnAddDropITEM(TM_UnitBaseDB vHostDB, TM_ItemBase vITEM) {}			//획득한 아이템

	//
	// 일시정지 제어
	//
	public static void RemovePauseCtrl(TM_PauseCtrl vCtrl)			//일시정지 컨트롤러 리스트에서 삭제한다.
	{
		// Always acts on the current UI's dictionary, whichever UI created the popup. A missing
		// current UI or a null controller is ignored.
		if (m_vCurrentUI == null || vCtrl == null) return;

		int iPauseID = vCtrl.GetPauseID();
		if (m_vCurrentUI.m_dicPauseCtrl.ContainsKey(iPauseID)) m_vCurrentUI.m_dicPauseCtrl.Remove(iPauseID);
	}

	public static void RemovePauseCtrl(int iPauseID)				//일시정지 컨트롤러 리스트에 삭제한다.
	{
		if (m_vCurrentUI == null) return;
		if (m_vCurrentUI.m_dicPauseCtrl.ContainsKey(iPauseID)) m_vCurrentUI.m_dicPauseCtrl.Remove(iPauseID);
	}

	public static void AddPauseCtrl(TM_PauseCtrl vCtrl)				//일시정지 컨트롤러 리스트에 추가한다.
	{
		if (m_vCurrentUI == null || vCtrl == null) return;
		// In network mode, only controllers flagged to pause on network are kept; in single mode,
		// only those flagged to pause on single. A registered duplicate ID is replaced, not added
		// twice.
		if (a_bCanUseNET == true && vCtrl.a_bPauseOnNetwork == false) return;
		if (a_bCanUseNET == false && vCtrl.a_bPauseOnSingle == false) return;

		int iPauseID = vCtrl.GetPauseID();
		if (m_vCurrentUI.m_dicPauseCtrl.ContainsKey(iPauseID)) m_vCurrentUI.m_dicPauseCtrl[iPauseID] = vCtrl;
		else m_vCurrentUI.m_dicPauseCtrl.Add(iPauseID, vCtrl);
	}

	//레벨 정보 관련
	public void BeginLevelupLabelUI()
	{
		// Uses the current UI's popup root but stores the label in this instance's field.
		if (null == m_vCurrentUI.a_vPopupUIs) return;

		if (null == m_vLevelLabelUI)
		{
			m_vLevelLabelUI = m_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_warning_levelup_popup", m_vCurrentUI.a_vPopupUIs.transform);
		}

		// ResetTimer restarts the display when the label already exists.
		TM_TimerCtrl vTimer = m_vLevelLabelUI.GetComponent<TM_TimerCtrl>();
		if (null != vTimer) vTimer.ResetTimer();
	}

	public virtual void OnSyncAPICancel()
	{
		// Only a skill UI is told about the cancelled API call; other UIs ignore it.
		TM_SkillUI vUI = m_vCurrentUI as TM_SkillUI;
		if (vUI != null)
		{
			vUI.OnAPI_SKILL_UPDATE_FAILED();
		}
	}

	public bool useDynamicGauge(TM_UnitType eTYPE)
	{
		// Arrays of length 0 or longer than 3 give false. For example, with 3 entries, a unit type
		// cast to 2 reads element 2.
		if (m_useDynamicGauge == null || m_useDynamicGauge.Length == 0 || m_useDynamicGauge.Length > 3) return false;
		return m_useDynamicGauge[(int)eTYPE];
	}
	public bool useSpeechBubble()
	{
		return m_useSpeechBubble;
	}

	public virtual TM_MessageCtrl CheckMsgCtrl()
	{
		// Lazily creates the message controller under m_vPopupUIs and returns the cached one after
		// that.
		if (null == m_vMsgCTRL)
		{
			GameObject vObj = AddDynamicUI("Prefabs/Base/UI/Common/popup_Message_ctrl", m_vPopupUIs.transform);
			m_vMsgCTRL = null == vObj ? null : vObj.GetComponent<TM_MessageCtrl>();
		}

		return m_vMsgCTRL;
	}

	//인앱 웹뷰에 대한 처리
	public void OpenURL(string strURL, EventDelegate[] vOnClose = null)
	{
		// Reuses one web view popup, placed under the current UI's popup root. If the prefab has
		// no TM_InAppWebViewCtrl, it is destroyed and nothing opens.
		if (m_vWebViewCtrl == null)
		{
            GameObject vWebViewUI = AddDynamicUI("Prefabs/UI/Common/popup_inapp_webview", a_vCurrentUI.m_vPopupUIs.transform);
			if (vWebViewUI == null) return;

			m_vWebViewCtrl = vWebViewUI.GetComponent<TM_InAppWebViewCtrl>();
			if (m_vWebViewCtrl == null)
			{
				a_vCurrentUI.DestroyUI(vWebViewUI);
				return;
			}
		}
		// Runs for both a new and an existing web view, so a second call loads the new URL into
		// the open popup.
		m_vWebViewCtrl.ResetWebView(strURL, vOnClose);
	}
	protected void CloseWebViewUI()
	{
		if (m_vWebViewCtrl == null) return;
		// The controller closes itself, and the reference is dropped so the next OpenURL creates a
		// new popup.
		m_vWebViewCtrl.DoCLOSE();
		m_vWebViewCtrl = null;
	}

	protected bool SkillNewCheck()
	{
		TM_CharacterDB vChar = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

		// Only checks skills when the character's new-skill flag is set.
		if (vChar == null || vChar.a_bNewSkillCheck == false) return false;

		// The class level comes from TM_ResMGR's per-slot array, indexed by the account's slot.
		// Equal class and character levels mean no new skill.
		int iClsLv = TM_ResMGR.a_inst.a_iClassLevel[TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex];
		int iCharLv = vChar.a_iLevel;

		if (iClsLv != iCharLv)
		{
			Dictionary<int, TM_CharSkillBase> vOwnSkill = vChar.a_dicSKILLs;

			foreach (TM_CharSkillBase vSkill in vOwnSkill.Values)
			{
				if (vSkill == null) continue;

				if(vSkill.a_IsLearning == false && vSkill.a_vCharSkillData != null)
				{
					// A skill is skipped when the class level already reached its learn level.
					// Example: class level 10, character level 12, learn level 11 gives 10 < 11,
					// so the skill is not skipped, and 12 >= 11 returns true; a learn level of 9
					// would be skipped.
					bool isLack = iClsLv < vSkill.a_vCharSkillData.a_iCanLearnLevel ? false : true;
					if (isLack) continue;

					if (iCharLv >= vSkill.a_vCharSkillData.a_iCanLearnLevel)
					{
						// On a hit, the shared static flag is set and the character's flag is
						// cleared, so the next call returns false early.
						m_bNewSkillCheck = true;
						vChar.a_bNewSkillCheck = false;
						return true;
					}
				}

				continue;
			}
		}
		return false;
	}

	public void CheckContinuityExploreRsult()
	{
		// Nothing opens while the consecutive flag is set or no continuity reward is waiting.
		if (TM_GameMGR.a_bConsecutivelyFlag == true) return;

		if (TM_AccountMGR.a_inst.a_vContinuityReward == null) return;
		GameObject vUI = AddDynamicUI("Prefabs/UI/Common/popup_continuity_result_info", m_vPopupUIs.transform);
		if (vUI == null) return;

		TM_ContinuityExploreResultCtrl vCtrl = vUI.GetComponent<TM_ContinuityExploreResultCtrl>();
		if (vCtrl == null)
		{
			DestroyUI(vUI);
			return;
		}

		vCtrl.ShowContentsLabel();
	}


	/// <summary>
	/// Clears both lists in the open plunder manager, then requests territory info with 0. The
	/// reply goes to OnTerritoryInfo by name.
	/// </summary>
	public void ResetPlunderMGR()
	{
		if( m_vPlunderMgrCtrl != null )
		{
			m_vPlunderMgrCtrl.DoClearAreaList();
			m_vPlunderMgrCtrl.DoPlunderClearList();
		}
		
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO( CreateEventDelegate(this,"OnTerritoryInfo"), 0 ) );	
	}

	private void OnTerritoryInfo( TM_GuildTerritoryMapData[] vDATAs )
	{
		// A null reply is ignored, so existing state stays.
		if( vDATAs == null ) return;
		
		if( m_vPlunderMgrCtrl != null )
		{
			m_vPlunderMgrCtrl.OnTerritoryInfoResponse( vDATAs );
		}
		else
		{
			TM_SquareUI vUI = m_vCurrentUI as TM_SquareUI;
			TM_PlayUI vGameUI = m_vCurrentUI as TM_PlayUI;
			
			// The square UI's popup root is used first, then the play UI's, else null; with null,
			// no popup is made.
			Transform vPopupUIs = vUI == null ? vGameUI == null ? null : vGameUI.a_vPopupUIs.transform : vUI.a_vPopupUIs.transform;
		
			if( vPopupUIs )
			{
				GameObject vObj = m_vCurrentUI.AddDynamicUI("Prefabs/UI/Guild/popup_guild_war_mgr",vPopupUIs);
				if( vObj == null ) return;
				
				TM_GuildPlunderMgrCtrl vCTRL = vObj.GetComponent<TM_GuildPlunderMgrCtrl>();
				if( vCTRL == null )
				{
					DestroyUI(vObj);
					return;
				}
				
				// Cached so the next ResetPlunderMGR updates this popup instead of creating
				// another.
				m_vPlunderMgrCtrl = vCTRL;
				vCTRL.OnTerritoryInfoResponse( vDATAs );
			}
		}
	}

	public void UpdatePlunderShortCut( CS_TERRITORY_ACK vMSG, bool bPlunderSettle )
	{
		// A square UI checks for the plunder end itself. A play UI refreshes its panel shortcut
		// and, when bPlunderSettle is true, also starts settle handling.
		TM_SquareUI vUI = m_vCurrentUI as TM_SquareUI;
		if( vUI != null )
		{
			vUI.PlunderEndCheck( vMSG );
		}
		else
		{
			TM_PlayUI vGameUI = m_vCurrentUI as TM_PlayUI;
			if( vGameUI != null && vGameUI.a_vGamePanel != null )
			{
				vGameUI.a_vGamePanel.UpdatePlunderShortCut();
				
				if( bPlunderSettle == true )
				{
					vGameUI.OnPlunderSettleTime();

				}
			}
		}
	}

	/// <summary>
	/// Returns false only when the popup cannot be created. An open popup just gets the new
	/// delegate.
	/// </summary>
	public bool OnOpenSculptureExplanCTRL(EventDelegate vDelegate)
	{
		if (m_vSculptureExplanCTRL == null)
		{
			GameObject vUI = AddDynamicUI("Prefabs/UI/Common/popup_sculpture_explan", m_vPopupUIs.transform);
			if (vUI == null) return false;

			m_vSculptureExplanCTRL = vUI.GetComponent<TM_SculptureExplanCtrl>();
			if (m_vSculptureExplanCTRL == null)
			{
				DestroyUI(vUI);
				return false;
			}
		}

		m_vSculptureExplanCTRL.ResetSculptureExplan(vDelegate);
		return true;
	}

	public void OnCloseSculptureExplanCTRL()
	{
		if (m_vSculptureExplanCTRL == null) return;
		DestroyUI(m_vSculptureExplanCTRL.gameObject);
		m_vSculptureExplanCTRL = null;
	}

	public void OnClickInsertItemAtlas(TM_SceneLoader vSceneLoader, TM_IndexCtrl vCtrl)
	{
		if (vSceneLoader == null || vCtrl == null) return;

		// The index is cast to an atlas type and stored statically before the scene loads, for the
		// atlas UI to read.
		TM_ItemAtlasUI.a_eAtlasType = (TM_AtlasType)vCtrl.a_iIndex;
		vSceneLoader.LoadScene();

	}

	/// <summary>
	/// With bActive true, menus and the result UI are hidden and the hide camera is shown; false
	/// reverses this.
	/// </summary>
	public void HideMenus(bool bActive, GameObject vResultUI)
	{
		for (int i = 0; i < m_vHideMenu.Length; i++)
		{
			m_vHideMenu[i].SetActive(!bActive);
		}

		if (m_vHideCamera != null)
		{
			m_vHideCamera.SetActive(bActive);
		}

		if (m_vResultCtrl == null)
		{
			m_vResultCtrl = vResultUI;
		}

		if (m_vResultCtrl != null)
		{
			m_vResultCtrl.SetActive(!bActive);
		}

		if (m_vChattingCTRL == null) return;
		// The flag turns on only if the chat window is visible when hiding starts, and it stays on
		// afterward. Example: chat visible, then true hides chat and false shows it again; if chat
		// was hidden at the first call, it is left alone.
		if (m_vChattingCTRL.gameObject.activeSelf == true && m_bChatActive == false && bActive == true) m_bChatActive = true;
		if (m_bChatActive == true) m_vChattingCTRL.gameObject.SetActive(!bActive);

		
	}

	public virtual void AddCS_DEFEND_REQ(CS_DEFEND_REQ vDefend) { }

	public virtual void AddCS_OBJACTION(CS_OBJACTION vObjAction) { }

	//
	//프퍼티들
	//
	public static bool a_bCanWaitForNET										{ get { return m_vCurrentUI == null ? false : m_vCurrentUI.a_bWaitForNET; }}		//네트웍으로 대기해야할지 ~!
	/// <summary>
	/// Static properties below read the current UI and fall back to false, 1.0f or true when there
	/// is none.
	/// </summary>
	public static bool a_bLockAction										{ get { return m_vCurrentUI == null ? false : m_vCurrentUI.m_bLockAction; } }		//엑션이 잠겨 있는지 여부
    public static bool a_bCanUseNET											{ get { return m_vCurrentUI == null ? false : m_vCurrentUI.a_bUseNET; } }			//네트웍을 사용 가능한지 여부
	/// <summary>
	/// False when there is no current UI or any pause controller is registered.
	/// </summary>
	public static bool a_bCanPlay											{ get { return m_vCurrentUI == null || m_vCurrentUI.m_dicPauseCtrl.Count > 0  ? false : true; } }	//플레이 가능한가?
	
    public static float
        a_fActionDR                                                             { get { return m_vCurrentUI == null ? 1.0f : m_vCurrentUI.a_fDR; } }            // API 요청 공백 시간

	public static bool
		a_bCannotBeTeamWithMonster												{ get { return m_vCurrentUI == null ? true : m_vCurrentUI.m_bCannotBeTeamWithMonster; } }				// 몬스터 정보 요청시 INPUT UI 차단 여부 

	public static TM_UIBase a_vCurrentUI								{ get { return m_vCurrentUI; } }								//현재 UI 정보
	protected static TM_UIBase m_vCurrentUI = null;

	/// <summary>
	/// Identifies this listener as the main UI network host.
	/// </summary>
	public override TM_NetOBJType a_eNetHostTYPE						{ get { return TM_NetOBJType.MainUI; } }						//기본적인 메인 UI 이벤트 리스너 ~!
	/// <summary>
	/// The base delay is 1.0, which a_fActionDR exposes statically.
	/// </summary>
	protected virtual float a_fDR										{ get { return 1.0f; } }										//연속 행동과 포스 례벨에 대한 딜레이 타임
	/// <summary>
	/// Follows a_bUseNET unless overridden, and a_bUseNET is false in this class.
	/// </summary>
	public virtual bool a_bWaitForNET									{ get { return a_bUseNET; } }									//진행 처리가 될지 네트웍 처리를 받고 해야할지
	public virtual bool a_bUseNET										{ get { return false; } }										//네트웍 통신을 하는지?
	public virtual bool a_bUseBack										{ get { return m_bUseBack; } }									//백키에 대한 처리를 할것인지 유무 설정
	public virtual bool a_bUsePrev										{ get { return m_bUsePrev; } }
	/// <summary>
	/// Always true in this class.
	/// </summary>
	public virtual bool a_bUseIAPMSG										
	{
		get
		{
			//끝난 후에도 과금에 대한 처리가 남아있다고 판단해야하여 탭 허용으로 바꿉니다.
			return true;
		}
	}		//과금 메시지 출력하기

	public GameObject		a_vPopupUIs										{ get { return m_vPopupUIs; } }
	public GameObject		a_vRootUI										{ get { return m_vRootUI; } }
	public UICamera			a_vUICamera										{ get { return m_vUICamera; } }
	public TM_ChatCtrl      a_vChattingCTRL                                 { get { return m_vChattingCTRL; } }
	public TM_TotalRankingCtrl a_vTotalRankingCTRL                          { get { return m_vRankingCTRL; } }
	public TM_SendItemtoPlayerCtrl a_SendGoldCTRL                           { get { return m_SendGoldCTRL; } }
	/// <summary>
	/// Settable, so other code can hand a mission controller to this UI.
	/// </summary>
	public TM_MissionInfoCtrl a_vMissionCTRL								{ get { return m_vMissionCTRL; } set { m_vMissionCTRL = value; } }
	public TM_RecevieItemToPlayerConfirmCtrl a_vReceiveGoldCTRL				{ get { return m_vReceiveGoldCTRL; } }
	public TM_RewardPopupCtrl a_vRewardInfoCTRL								{ get { return m_vRewardInfoCTRL; } }
	public TM_MysteryBoxCtrl a_vMysteryBoxCTRL								{ get { return m_vMysteryBoxCTRL; } set { m_vMysteryBoxCTRL = value; } }
	public TM_UserInformationCtrl a_vUserInformationCtrl					{ get { return m_vUserInformationCtrl; } }
	public virtual TM_TopMenuCtrl a_vTopMenu								{ get { return m_vTopMenu; } }

	public static bool a_bNewSkillCheck {	get { return m_bNewSkillCheck; } set { m_bNewSkillCheck = value; }}
	public TM_ShopResultItemCtrl	a_vShopResultCtrl						{ get { return m_vShopResultCtrl; } set { m_vShopResultCtrl = value; }}
	public TM_UserItemInfoCtrl		a_vUserItemInfo							{ get { return m_vUserItemInfo; } set { m_vUserItemInfo = value; } }
	public TM_GuildInformationMgrCtrl a_vGuildInfoCtrl						{ get { return m_vGuildInfoCtrl; } set { m_vGuildInfoCtrl = value; } }
	public TM_GuildPlunderMgrCtrl	a_vPlunderMgrCtrl						{ get { return m_vPlunderMgrCtrl; } set { m_vPlunderMgrCtrl = value; } }
	public TM_SculptureExplanCtrl a_vSculptureExplanCTRL					{ get { return m_vSculptureExplanCTRL; } set { m_vSculptureExplanCTRL = value; } }
	public TM_AutoUpdateMsgType		a_eAutoUpdate							{ get { return m_eAutoUpdate; } set { m_eAutoUpdate = value; } }
}
