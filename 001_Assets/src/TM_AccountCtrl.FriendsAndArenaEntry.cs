/*
 * Handles server responses for the friend lists, friend invites, friend updates, friend search,
 * friend detail info and the 1vs1 arena info, fee check and start payment. Each handler reads
 * result tables named "table0", "table1" and "table2" from the JSON and sends the values to
 * whichever UI is current in TM_UIBase.a_vCurrentUI; when the expected screen or popup is not
 * open, most of them return without acting. Friend search can send itself again against another
 * game DB and sets m_eSTEP. The arena flow goes from the fee check (match request, then waiting
 * for a target) to start payment (resource update, mission count, arena start, m_eSTEP = Next).
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

//! 게임내부 갱신 관련 API
public partial class TM_AccountCtrl : TM_SimpleComp {
	#region APP SERVER API

	/// <summary>
	/// Fills the friend screen from the invite list response. Which table is read depends on the
	/// active tab sprite: index 0 reads table0 as accept entries and index 1 reads table2 as
	/// request entries. The game DBs of the listed friends go to UpdateFriendInfo without
	/// duplicates; for example, rows with DB 3, 3 and 5 give {3, 5}.
	/// </summary>
	private void OnAPI_INVITE_FRIEND(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		// Distinct game DB numbers in first-seen order, turned into an array for the per-server
		// follow-up coroutine.
		List<int>	vTargetServerList	= new List<int>();

		TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		// Only the square UI has a friend screen, so under any other UI the response is dropped.
		if (null == vUI) return;

		TM_FriendScreenCtrl		vFriendScreen	= vUI.a_vFriendScreen;
		if (null != vFriendScreen) {
			
			if (vFriendScreen.a_vMakeGameFriendTabTypeSprite[0].isActiveAndEnabled) {
				for (int ii = 0; ii < vRESULT["table0"].Count; ii++) {
					long	iFriendNo					= TM_JSONCtrl.GetLONG(vRESULT["table0"][ii],	"Friend ID");
					string	strFriendName				= TM_JSONCtrl.Get(vRESULT["table0"][ii],		"Friend Name");
					int		iGameDB						= TM_JSONCtrl.GetINT(vRESULT["table0"][ii],		m_strGameDBKEY);
					int		iLogDate					= TM_JSONCtrl.GetINT(vRESULT["table0"][ii],		"Login Date");

					vFriendScreen.UpdateSentFriendList(iFriendNo, strFriendName, iGameDB, iLogDate, TM_FriendMenuType.MENU_INVITE_FRIEND_LEFT_ACCEPT);
					if (false == vTargetServerList.Contains(iGameDB)) { vTargetServerList.Add(iGameDB);	}
				}
				vFriendScreen.UpdateReceiveFriendInfo();
				// This tab passes the req request type, and the other tab passes ack.
				StartCoroutine(UpdateFriendInfo(TM_Util.ListToArray<int>(vTargetServerList), TM_FriendListRequestType.req));

				// An empty table0 switches the accept tab to its default count display, after the
				// coroutine has already started with an empty DB array.
				if (vRESULT["table0"].Count <= 0) {
					vFriendScreen.UpdateFriendListDefaultCount(TM_MakeFriendTabType.tm_accept);
				}				
			}
			else if (vFriendScreen.a_vMakeGameFriendTabTypeSprite[1].isActiveAndEnabled) {
				for (int ii = 0; ii < vRESULT["table2"].Count; ii++) {
					long	iFriendNo					= TM_JSONCtrl.GetLONG(vRESULT["table2"][ii],	"Friend ID");
					string	strFriendName				= TM_JSONCtrl.Get(vRESULT["table2"][ii],		"Friend Name");
					int		iGameDB						= TM_JSONCtrl.GetINT(vRESULT["table2"][ii],		m_strGameDBKEY);
					int		iLogDate					= TM_JSONCtrl.GetINT(vRESULT["table2"][ii],		"Login Date");

					vFriendScreen.UpdateSentFriendList(iFriendNo, strFriendName, iGameDB, iLogDate, TM_FriendMenuType.MENU_INVITE_FRIEND_LEFT_REQ);
					if (false == vTargetServerList.Contains(iGameDB)) { vTargetServerList.Add(iGameDB); }
				}
				vFriendScreen.UpdateReceiveFriendInfo();
				StartCoroutine(UpdateFriendInfo(TM_Util.ListToArray<int>(vTargetServerList), TM_FriendListRequestType.ack));

				if (vRESULT["table2"].Count <= 0) {
					vFriendScreen.UpdateFriendListDefaultCount(TM_MakeFriendTabType.tm_req);
				}
			}

			// The flag is used once: it is cleared here, and the recommendation list in table1 is
			// skipped for this response only.
			if (vFriendScreen.a_bWaitTabCheck) {
				vFriendScreen.a_bWaitTabCheck			= false;
				return;
			}

			for(int ii = 0; ii < vRESULT["table1"].Count; ii++) {
				long	iAccountNO	= TM_JSONCtrl.GetLONG(vRESULT["table1"][ii],	"Account No");
				// Rows whose account number reads as 0 add no recommendation entry.
				if(0 == iAccountNO) continue;
				string	strName		= TM_JSONCtrl.Get(vRESULT["table1"][ii],	"Nick Name");
				long	iExp		= TM_JSONCtrl.GetLONG(vRESULT["table1"][ii],	"EXP");
				byte	bClassID	= TM_JSONCtrl.GetBYTE(vRESULT["table1"][ii],	"Class ID");
				int		iLogDate	= TM_JSONCtrl.GetINT(vRESULT["table1"][ii],		"Login Date");

				vFriendScreen.UpdateRecommendationFriendList(iAccountNO, strName, iExp, bClassID, iLogDate);
				vFriendScreen.RecommendationFriendScrollActive();
			}			
		}
	}

	/// <summary>
	/// Reports the result of sending a friend invite. The code comes from the first table0 row,
	/// with -1 when the field is missing. Under the square UI without a friend screen only message
	/// boxes appear. With a friend screen, success removes the matching recommended and sent
	/// entries and refreshes the received info. The guild UI check below runs on its own.
	/// </summary>
	private void OnAPI_SENTINVITE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		int iResult = TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", -1);

		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (null != vSquareUI) {

			TM_FriendScreenCtrl vFriendScreen = vSquareUI.a_vFriendScreen;

			if (null == vFriendScreen) {
				switch (iResult) {
					case 0:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_complete_invite_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -100:
						// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X
						TM_MessageBoxCtrl vMessageBox = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
						if(null != vMessageBox) break;

						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_already_send_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -102:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_target_have_limit_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -103:
						// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X
						TM_MessageBoxCtrl vMessageBox2 = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
						if(null != vMessageBox2) break;

						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_already_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
				}
				// Returns before the guild UI check, so this case shows at most one message.
				return;
			}
			else {
				switch (iResult) {
					case 0:
						vFriendScreen.FindDeleteRecommendationFriend();
						vFriendScreen.FindDeleteSentFriend();
						vFriendScreen.UpdateReceiveFriendInfo();
						break;
					case -100:
						// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X, 이미 신청 했다고 해도 업데이트 불러주는 조건
						TM_MessageBoxCtrl vMessageBox = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
						if(null != vMessageBox) break;

						vFriendScreen.FindDeleteRecommendationFriend();
						vFriendScreen.FindDeleteSentFriend();
						vFriendScreen.UpdateReceiveFriendInfo();

						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_already_send_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					// Code -101 has a message only on this friend-screen branch; the branch
					// without a friend screen shows nothing for it.
					case -101:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_have_limit_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -102:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_target_have_limit_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -103:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_already_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
				}
			}
			
		}

		// A guild UI gets the same result messages as a square UI without a friend screen, and no
		// list changes.
		TM_GuildUI vGuildUI	= TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if (null != vGuildUI) {
			switch (iResult)
			{
				case 0:
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_complete_invite_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
					break;
				case -100:
					// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X
					TM_MessageBoxCtrl vMessageBox = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
					if(null != vMessageBox) break;

					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_already_send_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
					break;
				case -102:
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_target_have_limit_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
					break;
				case -103:
					// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X
					TM_MessageBoxCtrl vMessageBox2 = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
					if(null != vMessageBox2) break;

					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_already_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
					break;
			}
		}
	}

	/// <summary>
	/// Handles the friendship update results row by row. Both 0 and -101 select the send-friendship
	/// state and remove the current friend entry; -101 also shows the "already sent" box, but only
	/// when no message box is open. Other codes only show messages, and unknown codes do nothing.
	/// </summary>
	private void OnAPI_UPDATE_FRIEND(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (null == vSquareUI) { return;	}

		TM_FriendScreenCtrl vFriendScreen = vSquareUI.a_vFriendScreen;

		if (null != vFriendScreen) {
			for (int ii = 0; ii < vRESULT["table0"].Count; ii++) {
				int iResult = TM_JSONCtrl.GetINT(vRESULT["table0"][ii],			"Result"	, -1);
				// Every row overwrites the friendship point with its Heart Point, so after the
				// loop the last row's value remains.
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iFriendshipPoint = TM_JSONCtrl.GetINT(vRESULT["table0"][ii], "Heart Point");

				switch (iResult) {
					case 0:
						vFriendScreen.SelectSendFriendShip();
						vFriendScreen.FindDeleteCurrentFriend();
						break;
					case -101:
						// 이미 팝업창이 생성된거(소문자)면 메세지 박스 생성 X
						TM_MessageBoxCtrl vMessageBox = TM_UIBase.a_vCurrentUI.a_vPopupUIs.GetComponentInChildren<TM_MessageBoxCtrl>();
						if(null != vMessageBox) break;

						vFriendScreen.SelectSendFriendShip();
						vFriendScreen.FindDeleteCurrentFriend();
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_already_send_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						
						break;
					case -100:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_not_found_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					case -102:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_Limit_delete_oneday_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
		 			case -103:
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_impossible_delete_friend_date"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
						break;
					 default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Searches for a player by name. Account number 0 means no match. A match on a different game
	/// DB re-sends the same search to that DB, with this method again as the callback. Only a match
	/// on this client's own DB is passed to the chat controller or the square UI.
	/// </summary>
	private void OnAPI_FINDFRIEND(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		
		long iAccountNO	= TM_JSONCtrl.GetLONG(vRESULT["table0"][0],		"Account No"			, 0);

		if (0 == iAccountNO) {
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_not_found_friend"), new string[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
			return;
		}

		byte	bGameDB		= TM_JSONCtrl.GetBYTE(vRESULT["table0"][0],		m_strGameDBKEY			, 0);
		// Convert.ToInt32 throws FormatException when m_strGameDB is not a numeric string.
		int		iGameDB		= System.Convert.ToInt32(m_strGameDB);
		
		if(bGameDB != iGameDB) {
			// The DB number is written as two digits; for example, 7 becomes "07".
			string	strTargetDB	= string.Format("{0:D2}", bGameDB);
			StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friendfind, CreateEventDelegate(this,
				"OnAPI_FINDFRIEND"), new object[] {	strTargetDB, WWW.EscapeURL(TM_GameMGR.a_strFindTargetName) }));
			// The step is marked Completed right after the re-sent search starts, before its
			// response arrives.
			m_eSTEP = STEP.Completed;
			return;
		}
		
		long	iExp		= TM_JSONCtrl.GetLONG(vRESULT["table0"][0],		"EXP"					, 0);
		byte	bClassID	= TM_JSONCtrl.GetBYTE(vRESULT["table0"][0],		m_strClassKEY			, 0);
		int		iLogDate	= TM_JSONCtrl.GetINT(vRESULT["table0"][0],		"Login Date"			, 0);

		// An open chat controller takes the result first; the square UI is used only when there is
		// none.
		TM_ChatCtrl vChattingCTRL = TM_UIBase.a_vCurrentUI.a_vChattingCTRL;
		if (null != vChattingCTRL)	{

			vChattingCTRL.OnFindTargetResult(iAccountNO, iExp, bClassID, iLogDate);
		}
		else {
			TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
			if (null != vUI && null != vUI.a_vTopMenu) {
				// Profile and ranking style menus send a friend request straight away. The friend
				// menu shows the player as a search result together with its game DB.
				switch (vUI.a_vTopMenu.a_eMenuType)	{
					case TM_MenuStyle.UserInfo:
					case TM_MenuStyle.FriendInfoClose:
					case TM_MenuStyle.RaidDungeonClose:
					case TM_MenuStyle.ArenaUserDetialInfo:
					case TM_MenuStyle.RankingInfoClose:
						vUI.AddFriend(iAccountNO);
						break;

					case TM_MenuStyle.Friend:
						TM_FriendScreenCtrl vFriendScreen	= vUI.a_vFriendScreen;
						if (null != vFriendScreen) {
							vFriendScreen.UpdateFindFriendResult(iAccountNO, iExp, bClassID, iLogDate, bGameDB);
							vFriendScreen.RecommendationFriendScrollActive();
						}
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Builds a friend's detail view: basic info from the table0 row, gear from table1 rows and
	/// skills from table2 rows. The results go into parameters 0 to 5 of vResponse, which must have
	/// at least six parameters, and ExecDelegate runs it.
	/// </summary>
	private void OnAPI_FRIEND_DETAIL_INFO(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse) {
		long					iExp				= 0;
		byte					bClassID			= 0;
		string					strGuildName		= string.Empty;
		int						iItemID				= 0;
		byte					bGrade				= 0;
		byte					bUpgrade			= 0;
		int[]					aiOptionID			= new int[3];
		float[]					oiOptionValue		= new float[3];
		int						iSkillID			= 0;
		byte[]					abSkillLevel		= new byte[3];
		int						iGuildSymbol		= -1;
			
		iExp				= TM_JSONCtrl.GetLONG(vRESULT["table0"][0],		"EXP"					, iExp);
		bClassID			= TM_JSONCtrl.GetBYTE(vRESULT["table0"][0],		"CLASS ID"				, bClassID);
		strGuildName		= TM_JSONCtrl.Get(vRESULT["table0"][0],			"Guild Name"			);
		iGuildSymbol		= TM_JSONCtrl.GetINT(vRESULT["table0"][0],		"Guild Symbol"			, -1);

		TM_GearItem[]			vGear				= new TM_GearItem[vRESULT["table1"].Count];
		List<TM_CharSkillBase>	vSkillLit			= new List<TM_CharSkillBase>();

		for(int ii = 0; ii < vRESULT["table1"].Count; ii++)
		{
			// Each field read uses the previous row's value as its default, so a field missing
			// from a row keeps the prior row's value; for the first row the default is zero.
			iItemID			= TM_JSONCtrl.GetINT(vRESULT["table1"][ii],		"ITEM ID"				, iItemID);
			bGrade			= TM_JSONCtrl.GetBYTE(vRESULT["table1"][ii],	"ITEM GRADE"			, bGrade);
			bUpgrade		= TM_JSONCtrl.GetBYTE(vRESULT["table1"][ii],	"ITEM LEVEL"			, bUpgrade);
			aiOptionID[0]	= TM_JSONCtrl.GetINT(vRESULT["table1"][ii],		"OPTION 1"				, aiOptionID[0]);
			aiOptionID[1]	= TM_JSONCtrl.GetINT(vRESULT["table1"][ii],		"OPTION 2"				, aiOptionID[1]);
			aiOptionID[2]	= TM_JSONCtrl.GetINT(vRESULT["table1"][ii],		"OPTION 3"				, aiOptionID[2]);
			oiOptionValue[0]= TM_JSONCtrl.GetFLOAT(vRESULT["table1"][ii],	"OPTION RATE 1"			, oiOptionValue[0]);
			oiOptionValue[1]= TM_JSONCtrl.GetFLOAT(vRESULT["table1"][ii],	"OPTION RATE 2"			, oiOptionValue[1]);
			oiOptionValue[2]= TM_JSONCtrl.GetFLOAT(vRESULT["table1"][ii],	"OPTION RATE 3"			, oiOptionValue[2]);

			// An item ID not found in the chart leaves its gear slot null, and the slot stays in
			// the array. Callers of vResponse can therefore get null entries in the gear array.
			TM_ItemData vItemData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID);
			if (null != vItemData) {
				vGear[ii] = TM_ItemBase.CreateItem<TM_GearItem>(vItemData);
			}
			// Null slots skip the option and stat steps.
			if (null == vGear[ii]) continue;

			for (int jj = 0; jj < aiOptionID.Length; jj++) {
				TM_ItemOptionData vOption = TM_GlobalChartMGR.a_inst.GetOption(aiOptionID[jj]);
				if (null == vOption) continue;

				// The option instance is built from the chart option, the item's data and the rate
				// read at the same index.
				TM_ItemOptionBase vInstOption = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(vOption, vGear[ii].a_vItemData, oiOptionValue[jj]);
				if (null == vInstOption) continue;

				vInstOption.UpdateSTATs();
				// Only the first option for each stat type is kept; later options with the same
				// stat type are dropped.
				if (false == vGear[ii].a_dicItemOptions.ContainsKey(vOption.a_eStatType)) {
					vGear[ii].a_dicItemOptions.Add(vOption.a_eStatType, vInstOption);
				}
			}

			// Grade and upgrade are set before UpdateSTATs so the computed stats include them.
			vGear[ii].a_eGrade		= (TM_ItemGradeType)bGrade;
			vGear[ii].a_iUpgrade	= bUpgrade;
			vGear[ii].UpdateSTATs();
		}

		vSkillLit.Clear();

		for(int ii = 0; ii < vRESULT["table2"].Count; ii++) {
			// Skill fields carry over from the previous row in the same way as the gear fields.
			iSkillID		= TM_JSONCtrl.GetINT(vRESULT["table2"][ii],		"SKILL ID"				, iSkillID);
			abSkillLevel[0]	= TM_JSONCtrl.GetBYTE(vRESULT["table2"][ii],	"SKILL LEVEL 0"			, abSkillLevel[0]);
			abSkillLevel[1]	= TM_JSONCtrl.GetBYTE(vRESULT["table2"][ii],	"SKILL LEVEL 1"			, abSkillLevel[1]);
			abSkillLevel[2]	= TM_JSONCtrl.GetBYTE(vRESULT["table2"][ii],	"SKILL LEVEL 2"			, abSkillLevel[2]);

			TM_CharSkillBase vSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, iSkillID));
			if (null == vSkill) continue;

			// a_iSkillLevel can have at most three entries, the size of abSkillLevel, or the copy
			// runs past that array.
			if (null != vSkill.a_iSkillLevel) {
				for (int jj = 0; jj < vSkill.a_iSkillLevel.Length; jj++) {
					vSkill.a_iSkillLevel[jj] = abSkillLevel[jj];
				}
			}
			vSkill.UpdateSTATs();
			vSkillLit.Add(vSkill);
		}

		// Parsing is always done, but the response runs only while the square UI is current.
		TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (null == vUI) { return; }

		if (null != vResponse) {
			vResponse.parameters[0]		= new EventDelegate.Parameter(vGear);
			vResponse.parameters[1]		= new EventDelegate.Parameter(TM_Util.ListToArray<TM_CharSkillBase>(vSkillLit));
			vResponse.parameters[2]		= new EventDelegate.Parameter(iExp);
			vResponse.parameters[3]		= new EventDelegate.Parameter(bClassID);
			vResponse.parameters[4]		= new EventDelegate.Parameter(strGuildName);
			vResponse.parameters[5]		= new EventDelegate.Parameter(iGuildSymbol);

			ExecDelegate(vResponse);
		}
	}


	/// <summary>
	/// Copies the player's arena league, points, rank, record and reward state from the table0 row
	/// into the character DB, then gives the rank tables to the arena prepare popup. Nothing is
	/// written unless that popup exists and is active in the hierarchy and a character DB is found.
	/// </summary>
	private void OnAPI_1VS1ARENA_INFO(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {

		// A null or empty result is ignored.
		if (vRESULT == null || vRESULT.Count < 1) {
			return;
		}

		SimpleJSON.JSONNode vInfo = vRESULT["table0"][0];
		if (vInfo == null) {
			return;
		}

		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

		GameObject pNpcUI		= (vSquareUI == null) ? null : vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
		TM_ArenaPrepareCtrl cPopup = (pNpcUI != null) ? pNpcUI.GetComponent<TM_ArenaPrepareCtrl>() : null;
		TM_CharacterDB db = GetCharacterDB();
		int rankSec = 0;
		if (cPopup != null && db != null && cPopup.gameObject.activeInHierarchy) {
			db.a_eArenaleague = (TM_ArenaLeagueType)TM_JSONCtrl.GetBYTE(vInfo, "League", (byte)0);
			db.a_iArenaPoint = TM_JSONCtrl.GetINT(vInfo, "Point");
			db.a_iArenaRanking = TM_JSONCtrl.GetINT(vInfo, "Rank");
			// Record slots: 0 win, 1 loss, 2 "Win CR", 3 "Win MR".
			db.a_iArenaRecord[0] = TM_JSONCtrl.GetINT(vInfo, "Win");
			db.a_iArenaRecord[1] = TM_JSONCtrl.GetINT(vInfo, "Loss");
			db.a_iArenaRecord[2] = TM_JSONCtrl.GetINT(vInfo, "Win CR");
			db.a_iArenaRecord[3] = TM_JSONCtrl.GetINT(vInfo, "Win MR");


			db.a_eArenaRewardGrade = (TM_ArenaRewardGradeType)TM_JSONCtrl.GetBYTE(vInfo, "Reward Grade", (byte)0);
			db.a_fArenaRewardRemainTime = TM_JSONCtrl.GetINT(vInfo, "Reward Second");
			rankSec = TM_JSONCtrl.GetINT(vInfo, "Rank Second", 0);

			SimpleJSON.JSONNode rankList = vRESULT["table1"];
			SimpleJSON.JSONNode moreRankList = vRESULT["table2"];

			// Both table1 and table2 go through ReadRankParser and are passed to SetRankList
			// together with the "Rank Second" value.
			TM_ArenaRankITEMINFO[] big = ReadRankParser(rankList);
			TM_ArenaRankITEMINFO[] next = ReadRankParser(moreRankList);
			StartCoroutine(cPopup.SetRankList(big, next, rankSec));
		}
	}

	/// <summary>
	/// Handles the arena entry fee check. A negative result closes the result screen's wait UI
	/// under the play UI and shows a message whose OK button runs ResetStepSkip. Otherwise, under
	/// the square UI the popup's RequestArenaMatch runs. The first table1 row then gives a target
	/// number and a serial, which go to Arena_1vs1_waiting_result on the popup or on the play UI.
	/// </summary>
	private void OnAPI_1VS1ARENA_CHECK_FEE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		SimpleJSON.JSONNode vResult = vRESULT["table0"];
		// Without table0, the OK button resets the step to Completed through ResetSTEP.
		if (vResult == null) {
			TM_UIBase.a_vCurrentUI.MessageBox(
				TM_MBType.OneButton,
				Localization.Get("text_key_error_connect_instability"),
				new string[] { "text_key_ui_ok" },
				new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", new object[] { STEP.Completed }) } },
				true
			);
			return;
		}

		// 1. Fee Check
		int result = TM_JSONCtrl.GetINT(vResult[0], "Result", -1);
		if (result < 0) {
			TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
			TM_ResultCtrl vResultUI = (null == vPlayUI) ? null : vPlayUI.a_vResultUI;

			// Unity's implicit bool conversion is false for both a null and a destroyed component.
			if (vResultUI) {
				vResultUI.DestroyWaitUI();
			}

			switch(result) {
				case -18:
					TM_UIBase.a_vCurrentUI.MessageBox(
						TM_MBType.OneButton,
						Localization.Get("text_key_ui_warning_need_odin"),
						new string[] { "text_key_ui_ok" },
						new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } },
						true
					);
					break;
				case -19:
					TM_UIBase.a_vCurrentUI.MessageBox(
						TM_MBType.OneButton,
						Localization.Get("text_key_ui_warning_need_key"),
						new string[] { "text_key_ui_ok" },
						new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } },
						true
					);
					break;
				default:
					TM_UIBase.a_vCurrentUI.MessageBox(
						TM_MBType.OneButton,
						Localization.Get("text_key_error_connect_instability"),
						new string[] { "text_key_ui_ok" },
						new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } },
						true
					);
					break;
			}
			return;
		}

		EventDelegate vNextEvdl = null;
		// The comparison is on the exact type, so a subclass of TM_SquareUI does not take this
		// branch.
		if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI)) {
			TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

			GameObject pNpcUI		= (vSquareUI == null) ? null : vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
			TM_ArenaPrepareCtrl cPopup = (pNpcUI != null) ? pNpcUI.GetComponent<TM_ArenaPrepareCtrl>() : null;

			if (null == cPopup) {
				return;
			}
			vNextEvdl = CreateEventDelegate(cPopup, "RequestArenaMatch");
		} else if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI)) {

			// Under the play UI only the cast is checked; no match request is made.
			TM_UIBaseMMO vArenaUI = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
			if (null == vArenaUI) {
				return;
			}
		}

		if (vNextEvdl != null) {
			vNextEvdl.Execute();
		}

		EventDelegate vWaitEvdl = null;

		SimpleJSON.JSONNode vTarget = vRESULT["table1"][0];

		// When table1 has no target row, the handler stops after the match request.
		if (vTarget == null || vTarget.Count <= 0) {
			return;
		}

		long targetPlayerNo = TM_JSONCtrl.GetLONG(vTarget, "Target No");
		int serialNo = TM_JSONCtrl.GetINT(vTarget, "Serial No");

		if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI)) {
			TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

			GameObject pNpcUI	= (vSquareUI == null) ? null : vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
			TM_ArenaPrepareCtrl cPopup = (pNpcUI != null) ? pNpcUI.GetComponent<TM_ArenaPrepareCtrl>() : null;

			if (null == cPopup) {
				return;
			}

			vWaitEvdl = CreateEventDelegate(cPopup, "Arena_1vs1_waiting_result");
		}

		if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI)) {

			TM_UIBaseMMO vArenaUI = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
			if (null == vArenaUI) {
				return;
			}

			vWaitEvdl = CreateEventDelegate(vArenaUI, "Arena_1vs1_waiting_result");
		}

		// The waiting delegate takes the target number as parameter 0 and the serial as parameter
		// 1.
		if (vWaitEvdl != null) {
			vWaitEvdl.parameters[0] = new EventDelegate.Parameter(targetPlayerNo);
			vWaitEvdl.parameters[1] = new EventDelegate.Parameter(serialNo);
			vWaitEvdl.Execute();
		}
	}

	/// <summary>
	/// Handles the arena start payment. A missing table0 or an unhandled negative result asks to
	/// retry from API_BEGIN_UPDATE. On success it applies the resource changes from table1, counts
	/// one arena attempt mission, starts the arena on the play UI or the arena popup, and sets the
	/// step to Next. A missing UI target resets through ResetStepSkip and returns before the step
	/// reaches Next.
	/// </summary>
	private void OnAPI_1VS1ARENA_START_PAYMENT(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR) {
		SimpleJSON.JSONNode vResult = (null == vRESULT) ? null : vRESULT["table0"];
		if (vResult == null) {
			RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
			return;
		}

		int result = TM_JSONCtrl.GetINT(vResult[0], "Result", -1);
		if (result < 0) {
			// The step waits here until the message box's OK button calls ResetStepSkip.
			m_eSTEP = STEP.Wait;

			switch(result) {
				case -18:
					TM_UIBase.a_vCurrentUI.MessageBox(
						TM_MBType.OneButton,
						Localization.Get("text_key_error_odin_shortage"),
						new string[] { "text_key_ui_ok" },
						new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } },
						true
					);
					break;
				case -19:
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
						Localization.Get("text_key_ui_warning_need_key"),
						new string[] { "text_key_ui_ok" },
						new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } },
						true
					);
					break;
				default:
					RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
					break;
			}
			return;
		}

		// 3. Resource 변경사항 적용
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		// The attempt is counted once per successful payment, before the arena starts.
		TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.arena_try, 1);
		TM_MissionMGR.a_inst.ProgressMission();

		// 5. Arena 게임 시작
		if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI)) {
			
			TM_UIBaseMMO vArenaUI = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
			if (null == vArenaUI) {
				ResetStepSkip();
				return;
			}
			vArenaUI.ArenaStart();
		}
		else if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI)) {

			TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

			GameObject pNpcUI		= (vSquareUI == null) ? null : vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
			TM_ArenaPrepareCtrl cPopup = (pNpcUI != null) ? pNpcUI.GetComponent<TM_ArenaPrepareCtrl>() : null;

			if (cPopup == null) {
				ResetStepSkip();
				return;
			}
			cPopup.ArenaStart();
		}

		// 6. 게임 시작
		m_eSTEP = STEP.Next;
	}
	#endregion
}
