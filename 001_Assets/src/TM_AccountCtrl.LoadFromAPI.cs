/*
 * Sends server API requests from a step-driven coroutine and applies their replies to the game.
 * LoadFromAPI and LoadShopDataFromAPI set m_eSTEP to a starting step, then loop until it reads
 * Completed. Each pass starts TM_APICtrl.ExecAPI with an EventDelegate that names a callback by
 * string. That callback (an OnAPI_* method) writes m_eSTEP: Completed ends the loop, Wait parks
 * it, and a further step such as API_LOAD_NICKNAME chains another request. Callbacks also share
 * m_bAPIResultFail, m_strGameDB and m_lSerialNO with the loop. Extra caller data reaches a
 * callback through the delegate's parameter slots from index 3 on, beyond the reply, error flag
 * and error text.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using M4NetLib;

using SimpleJSON;

public partial class TM_AccountCtrl : TM_SimpleComp
{
	#region API Callback Processing Functions

	/// <summary>
	/// Applies the reply to an item grant. Codes -20, -201 and -203 show a one-button message, set
	/// the fail flag and park the step in Wait. A code of 0 builds gear items from table1 and adds
	/// them to the current character.
	/// </summary>
	protected void OnAPI_SETITEM(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		// Returns before any step change, so m_eSTEP stays whatever OnAPI_UPATE_WWWRESULT_CHECK
		// left it.
		if (OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) == false)
			return;

		var vTABLE0 = vRESULT["table0"];
		// Uses default 0, so a row with no Result field takes the success branch below. The error
		// checks use default -1, so a missing field never matches them.
		int iRET = TM_JSONCtrl.GetINT(vTABLE0[0], "Result", 0);
		if (vTABLE0 == null || TM_JSONCtrl.GetINT(vTABLE0[0], "Result", -1) == -20)
		{
			m_bAPIResultFail = true;
			// Wait is not Completed, so LoadFromAPI keeps looping one frame at a time until the
			// message box's ResetStepSkip handler changes the step.
			m_eSTEP = STEP.Wait;
			// ResetStepSkip is looked up by name, so renaming that method breaks the OK button.
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_honorpoint_shortage"), new string[1] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
			return;
		}
		else if (vTABLE0 == null || TM_JSONCtrl.GetINT(vTABLE0[0], "Result", -1) == -201)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Wait;
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_purchase_already_receive_mail"), new string[1] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
			// The stored purchase receipt is deleted for -201 and -203, but not for -20.
			TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();
			return;
		}
		else if (vTABLE0 == null || TM_JSONCtrl.GetINT(vTABLE0[0], "Result", -1) == -203)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Wait;
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_purchase_receipt_invalid"), new string[1] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
			TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();
			return;
		}
		else if (iRET == 0)
		{
			// One row per granted item. Each row carries the chart id, GUID, grade and up to three
			// option ids with rates.
			JSONNode vTABLE1 = vRESULT["table1"];
			TM_GearItem vFirstItem = null;
			for (int i = 0; i < vTABLE1.Count; ++i)
			{
				int iChartID = TM_JSONCtrl.GetINT(vTABLE1[i], m_strItemIDKEY);
				TM_ItemData vChart = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iChartID);
				TM_GearItem vItem = TM_ItemBase.CreateItem<TM_GearItem>(vChart);
				// A chart id that yields no item ends the whole reply as Completed. Items already
				// added stay added. Later rows, mission progress, receipt deletion and the atlas
				// callback are skipped.
				if (vItem == null)
				{
					m_eSTEP = STEP.Completed;
					return;
				}
				vItem.a_lGUID = TM_JSONCtrl.GetLONG(vTABLE1[i], "GUID");
				vItem.a_eGrade = (TM_ItemGradeType)TM_JSONCtrl.GetBYTE(vTABLE1[i], "Grade");
				// Option keys are m_strItemOptionID plus the slot digit, and the rate keys are
				// "OptionRateID0" through "OptionRateID2". Slots whose id maps to no option are
				// skipped.
				for (int j = 0; j < 3; ++j)
				{
					int id = TM_JSONCtrl.GetINT(vTABLE1[i], m_strItemOptionID + j);
					var option = TM_GlobalChartMGR.a_inst.GetOption(id);
					if (option == null)
						continue;
					float fRATE = TM_JSONCtrl.GetFLOAT(vTABLE1[i], "OptionRateID" + j);
					var optionCore = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(option, vItem.a_vItemData, fRATE);
					if (optionCore == null)
						continue;
					optionCore.UpdateSTATs();
					// Options are keyed by stat type, so a second option with the same stat type
					// on one item makes Dictionary.Add throw.
					vItem.a_dicItemOptions.Add(option.a_eStatType, optionCore);
				}
				// Runs after all options are attached and each option has updated its own stats,
				// so the item totals include them.
				vItem.UpdateSTATs();
				m_vCHARs[m_btSlotIndex].AddITEM(vItem, true);
				// Keeps the first item built, which is later handed to the atlas UI.
				if (vFirstItem == null)
				{
					vFirstItem = vItem;
				}
				TM_MissionMGR.a_inst.AddMissionValue((TM_ItemBase)vItem);
				TM_ShiftItemMGR.a_inst.AddShiftITEM(vItem);
			}
			// Mission progress is advanced once, after every item has been counted.
			TM_MissionMGR.a_inst.ProgressMission();
			TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();
			// The callback reaches the atlas UI only when that UI is the current one. vFirstItem
			// can still be null if table1 was empty.
			TM_ItemAtlasUI vAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
			if(vAtlasUI != null)
			{
				vAtlasUI.OnAPIComplete(vFirstItem);
			}
		}
		// Also reached for any result code other than 0 or the three handled ones. Such codes
		// complete without setting the fail flag.
		m_eSTEP = STEP.Completed;
	}

	/// <summary>
	/// Loads mail only when both the outer result and table0's Result are 0. Otherwise the step
	/// still completes and nothing is loaded. bERROR is not read.
	/// </summary>
	protected void OnAPI_LOAD_MAIL(JSONNode vRESULT, bool bERROR, string strERROR)
    {
		if(TM_JSONCtrl.GetINT(vRESULT, "result", -1) == 0)
        {
			if(TM_JSONCtrl.GetINT(vRESULT["table0"][0],"Result",-1) == 0)
            {
				TM_MailMGR.a_inst.LoadMailData(vRESULT["table1"]); 
			}

        }

		m_eSTEP = STEP.Completed;
    }

	/// <summary>
	/// Both the banner and button-image requests send a fixed byte 2. The reply is passed to the
	/// shop manager only on result 0.
	/// </summary>
	protected void OnAPI_LOAD_BANNER(JSONNode vRESULT, bool bERROR, string strERROR)
    {
		if(TM_JSONCtrl.GetINT(vRESULT,"result",-1) == 0)
        {
			TM_ShopMGR.a_inst.LoadBannerData(vRESULT["table0"]);
        }
		m_eSTEP = STEP.Completed;
	}

	protected void OnAPI_LOAD_BUTTON_IMG(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (TM_JSONCtrl.GetINT(vRESULT, "result", -1) == 0)
		{
			TM_ShopMGR.a_inst.LoadButtonImgData(vRESULT["table0"]);
		}
		m_eSTEP = STEP.Completed;
	}

	/// <summary>
	/// On result 0, replaces the whisper room list with table0. Any other result completes without
	/// changing it.
	/// </summary>
	protected void OnAPI_LOAD_CHAT_GROUP(JSONNode vRESULT, bool bERROR, string strERROR)
    {
		if(TM_JSONCtrl.GetINT(vRESULT,"result",-1) == 0)
        {
			TM_ChattingMGR.a_inst.ResetWhisperRoomList(vRESULT["table0"]);
        }
		m_eSTEP = STEP.Completed;
    }

	/// <summary>
	/// Appends the loaded messages to the whisper room currently selected in the chat control. With
	/// no chat control or no selected room, the reply is dropped.
	/// </summary>
	protected void OnAPI_LOAD_CHAT_MESSAGE(JSONNode vRESULT, bool bERROR, string strERROR)
    {
		if(TM_JSONCtrl.GetINT(vRESULT,"result",-1) == 0)
        {
			TM_ChatCtrl chatCtrl = TM_UIBase.a_vCurrentUI.a_vChattingCTRL;
			
			if(chatCtrl == null)
            {
				m_eSTEP = STEP.Completed;
				return;
            }

			TM_WhisperRoom wr = chatCtrl.a_vSelcetWhisperRoom;
			if(wr == null)
            {
				m_eSTEP = STEP.Completed;
				return;
            }
			    
			wr.AddWhisperList(vRESULT["table0"]);
        }
		m_eSTEP = STEP.Completed;
	}

	#region Guild

	/// <summary>
	/// vResult is the caller's delegate, placed in parameter slot 3 by LoadFromAPI. It runs only
	/// when every check passes. Each failure sets the fail flag and completes without calling it.
	/// </summary>
	protected void OnAPI_GUILD_SAVE_RECOMMANDTERRITORY(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResult)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		if (m_vGuild == null)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		var vTABLE0 = vRESULT["table0"];
		if (vTABLE0 == null)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		int iRET = TM_JSONCtrl.GetINT(vTABLE0[0], "Result", 0);
		if (iRET != 0)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		// m_eSTEP is set to Completed before the delegate runs, so the delegate sees the step
		// already finished.
		m_vGuild.ParseTargetTerritory(vTABLE0[0]);
		m_eSTEP = STEP.Completed;
		ExecDelegate(vResult);
	}

	/// <summary>
	/// Turns every table0 row into a TM_GuildNotice and hands the array to the caller's delegate in
	/// its first parameter slot.
	/// </summary>
	protected void OnAPI_SAVE_GUILD_NOTICE(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResult)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		var vTABLE0 = vRESULT["table0"];
		// A missing table or delegate completes the step without setting the fail flag.
		if (vTABLE0 == null || vResult == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		List<TM_GuildNotice>	vNotices = new List<TM_GuildNotice>();

		for (int i = 0; i < vTABLE0.Count; ++i)
		{
			TM_GuildNotice vNotice = new TM_GuildNotice();
			vNotice.FromJSON(vTABLE0[i]);
			vNotices.Add(vNotice);
		}

		m_bAPIResultFail = false;
		m_eSTEP = STEP.Completed;
		vResult.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray(vNotices));
		ExecDelegate(vResult);
	}

	/// <summary>
	/// Does the same parsing as the notice save. The array goes into the delegate's second
	/// parameter slot instead, and a missing table or delegate sets the fail flag.
	/// </summary>
	protected void OnAPI_LOAD_GUILD_NOTICE(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResult)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		var vTABLE0 = vRESULT["table0"];
		if (vTABLE0 == null || vResult == null)
		{
			m_eSTEP = STEP.Completed;
			m_bAPIResultFail = true;
			return;
		}

		List<TM_GuildNotice> vNotices = new List<TM_GuildNotice>();

		for (int i = 0; i < vTABLE0.Count; ++i)
		{
			TM_GuildNotice vNotice = new TM_GuildNotice();
			vNotice.FromJSON(vTABLE0[i]);
			vNotices.Add(vNotice);
		}

		m_bAPIResultFail = false;
		m_eSTEP = STEP.Completed;
		vResult.parameters[1] = new EventDelegate.Parameter(TM_Util.ListToArray(vNotices));
		ExecDelegate(vResult);
	}

	#endregion Guild

	#endregion API Callback Processing Functions

	#region Load Functions

	/// <summary>
	/// Runs request steps until m_eSTEP becomes Completed. After a request's yield, continue goes
	/// back to the loop test at once, so a chained next step starts without an extra frame.
	/// </summary>
	protected virtual IEnumerator LoadFromAPI(STEP eSTEP, params object[] vPARAMs)
	{
		if (TM_ResMGR.a_inst.a_bOFFLINE)
			yield break;

		// Callbacks may replace this with the next step, for example login chaining to the
		// nickname load.
		m_eSTEP = eSTEP;

		while (m_eSTEP != STEP.Completed)
		{
			switch (m_eSTEP)
			{
				case STEP.API_LOGIN:
					// Sends the account id, the account type as an int and the platform string
					// "android".
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_login, CreateEventDelegate(this, "OnAPI_LOGIN"), m_strAccountID, (int)m_eAccountType, "android"));
					continue;
				case STEP.API_LOAD_NICKNAME:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_nick, CreateEventDelegate(this, "OnAPI_LOAD_NICKNAME"), m_lSerialNO));
					continue;
				case STEP.API_SAVE_NICKNAME:
					// The nickname is URL-escaped before it is sent.
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_save_nick, CreateEventDelegate(this, "OnAPI_SAVE_NICKNAME"), m_lSerialNO, WWW.EscapeURL(m_strNickName)));
					continue;
				case STEP.API_LOAD_ACCOUNT:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_acc, CreateEventDelegate(this, "OnAPI_LOAD_ACCOUNT"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO));
					continue;
				case STEP.API_CHANGE_DEVICE:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_chg_device, CreateEventDelegate(this, "OnAPI_CHANGE_DEVICE"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO));
					continue;
				case STEP.API_LOAD_DATA:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_data, CreateEventDelegate(this, "OnAPI_LOAD_DATA"), m_strGameDB, m_lSerialNO));
					continue;
				case STEP.API_LOAD_FRIEND_GAME:
					{
						// vPARAMs[0] is not sent to the server. It is put in the callback's fourth
						// parameter slot.
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_LOAD_FRIEND_GAME");
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[0]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_friend_game, vResultDelegate, m_strGameDB, m_lSerialNO));
					}
					continue;
				case STEP.API_LOAD_FRIEND_INVITE:
					// Also sends the current character's level, read through the global chart
					// manager's account controller.
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_friend_invite, CreateEventDelegate(this, "OnAPI_LOAD_FRIEND_INVITE"), m_strGameDB, m_lSerialNO, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel));
					continue;
				case STEP.API_FRIENDINVITE_GAME:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friendinvite_game, CreateEventDelegate(this, "OnAPI_FRIENDINVITE_GAME"), m_strGameDB, vPARAMs[0], m_lSerialNO, vPARAMs[1]));
					continue;
				case STEP.API_FRIEND:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friend, CreateEventDelegate(this, "OnAPI_FRIEND"), m_strGameDB, vPARAMs[0], vPARAMs[1], m_lSerialNO, vPARAMs[2], vPARAMs[3], vPARAMs[4]));
					continue;
				case STEP.API_FRIENDFIND:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friendfind, CreateEventDelegate(this, "OnAPI_FRIENDFIND"), vPARAMs[0], vPARAMs[1]));
					continue;
				// Steps with no request here break out of the switch. They then wait a frame per
				// pass until m_eSTEP is changed elsewhere.
				case STEP.API_FRIENDCHARLIST:

					break;
				case STEP.API_FRIENDDETAILINFO:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_FRIENDDETAILINFO");
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_frienddetailinfo, vResultDelegate, vPARAMs[0], vPARAMs[1]));
					}
					continue;
				case STEP.API_FRIENDRAID:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friend_raid, CreateEventDelegate(this, "OnAPI_FRIENDRAID"), m_strGameDB, m_lSerialNO, vPARAMs[0]));
					continue;
				case STEP.API_INVEN_LEVELUP:
					break;

				case STEP.API_ARENA_LOAD_CHARBASE:
					// Every arena step forwards the whole vPARAMs array as request arguments, and
					// all of them share the OnAPI_ARENA_RESULT callback.
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_arena_load_charbase, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_ARENA_LOAD_CHARPOWERINFO:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_arena_load_charpowerinfo, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_INFO:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_info, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_CHECK_FEE:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_check_fee, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_START_PAYMENT:
					break;
				case STEP.API_1VS1ARENA_WAITING:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_waiting, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_BOT:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_bot, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_CANCEL:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_cancel, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_RESULT:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_result, CreateEventDelegate(this, "OnAPI_ARENA_RESULT"), vPARAMs));
					continue;
				case STEP.API_1VS1ARENA_WIN_MAINTAIN:

					break;
				case STEP.API_LOAD_MAIL:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_mail, CreateEventDelegate(this, "OnAPI_LOAD_MAIL"), m_strGameDB, m_lSerialNO));
					continue;
				case STEP.API_BOT_RIVIVAL:

					break;
				case STEP.API_CHARACTER_REVIVAL:

					break;
				case STEP.API_MAIL_GETREWARD:

					break;
				case STEP.API_SHOP_PURCHASE_PLATFORM:

					break;
				case STEP.API_LOAD_BANNER:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_banner, CreateEventDelegate(this, "OnAPI_LOAD_BANNER"), m_strGameDB, (byte)2));
					continue;
				case STEP.API_LOAD_BUTTON_IMG:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_button_img, CreateEventDelegate(this, "OnAPI_LOAD_BUTTON_IMG"), m_strGameDB, (byte)2));
					continue;
				case STEP.API_USE_ODIN:
					break;
				case STEP.API_CHANGE_ACCID:
					break;
				case STEP.API_RANKING_CHARACTER:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_ranking_character, CreateEventDelegate(this, "OnAPI_RANKING_CHARACTER"), vPARAMs));
					continue;
				case STEP.API_RANKING_EQUIPMENT:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_ranking_equipment, CreateEventDelegate(this, "OnAPI_RANKING_EQUIPMENT"), vPARAMs));
					continue;
				
				case STEP.API_LOAD_SENDGOLD_TARGETS:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_LOAD_SENDGOLD_TARGETS");
						// vPARAMs[0] and [1] are sent. vPARAMs[2] goes only to the callback's
						// fourth parameter slot.
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_sendgold_targets, vResultDelegate, vPARAMs[0], vPARAMs[1]));
					}
					continue;
				case STEP.API_LOAD_SENDGOLD_TARGET_INFO:

					break;
				case STEP.API_LOAD_SENDGOLD_TARGET_SEARCH:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_LOAD_SENDGOLD_TARGET_SEARCH");
						// vPARAMs[0] must be a numeric string. It is sent as-is and also parsed
						// into slot 3; for example "15" becomes 15. A non-string value makes the
						// as-cast give null, and int.Parse then throws.
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(int.Parse(vPARAMs[0] as string));
						vResultDelegate.parameters[4] = new EventDelegate.Parameter(vPARAMs[1]);
						vResultDelegate.parameters[5] = new EventDelegate.Parameter(vPARAMs[2]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_sendgold_target_search, vResultDelegate, vPARAMs[0], vPARAMs[1]));
					}
					continue;
				case STEP.API_LOAD_BUFF:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_buff, CreateEventDelegate(this, "OnAPI_LOAD_BUFF"), vPARAMs));
					continue;
				case STEP.API_SAVE_BUFF:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_save_buff, CreateEventDelegate(this, "OnAPI_SAVE_BUFF"), vPARAMs));
					continue;
				case STEP.API_SEND_GOLD:

					break;
				case STEP.API_LOAD_CHAT_GROUP:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_chat_group, CreateEventDelegate(this, "OnAPI_LOAD_CHAT_GROUP"), vPARAMs));
					continue;
				case STEP.API_LOAD_CHAT_MESSAGE:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_chat_message, CreateEventDelegate(this, "OnAPI_LOAD_CHAT_MESSAGE"), vPARAMs));
					continue;

				case STEP.API_LOAD_ARENA_CHAMPION:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_arena_champion, CreateEventDelegate(this, "OnAPI_LOAD_ARENA_CHAMPION"), vPARAMs));
					continue;
				case STEP.API_LOAD_ARENA_CHAMPION_INFO:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_arena_champion_info, CreateEventDelegate(this, "OnAPI_LOAD_ARENA_CHAMPION_INFO"), vPARAMs));
					continue;
				case STEP.API_ITEM_INFO:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_iteminfo, CreateEventDelegate(this, "OnAPI_ITEM_INFO"), vPARAMs));
					continue;
				case STEP.API_SAVE_SCULPTURE_BUFF:

					break;
				case STEP.API_MYSTERY_LOAD_REWARD:

					break;
				case STEP.API_GUILD_SAVE_RECOMMANDTERRITORY:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_SAVE_RECOMMANDTERRITORY");
						// The first four parameters are sent. vPARAMs[4] is the caller's delegate
						// and becomes vResult in the callback.
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[4]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_save_recommandterritory, vResultDelegate, vPARAMs[0], vPARAMs[1], vPARAMs[2], vPARAMs[3]));
					}
					continue;
				case STEP.API_DELETE_ACCOUNT:

					break;
				case STEP.API_SAVE_GUILD_NOTICE:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_SAVE_GUILD_NOTICE");
						// The first seven parameters are sent, and vPARAMs[7] is the caller's
						// delegate.
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[7]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_save_guild_notice_1, vResultDelegate, vPARAMs[0], vPARAMs[1], vPARAMs[2], vPARAMs[3], vPARAMs[4], vPARAMs[5], vPARAMs[6]));
					}
					continue;
				case STEP.API_LOAD_GUILD_NOTICE:
					{
						EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_LOAD_GUILD_NOTICE");
						// The first three parameters are sent, and vPARAMs[3] is the caller's
						// delegate.
						vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
						yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_guild_notice_1, vResultDelegate, vPARAMs[0], vPARAMs[1], vPARAMs[2]));
					}
					continue;
				default:
					break;
			}
			// Reached only by steps that break out of the switch. It gives one frame per pass
			// while such a step waits.
			yield return null;
		}
	}

	/// <summary>
	/// Runs the shop load the same way as LoadFromAPI, but with a single possible request step.
	/// </summary>
	protected virtual IEnumerator LoadShopDataFromAPI()
	{
		if (TM_ResMGR.a_inst.a_bOFFLINE)
			yield break;

		m_eSTEP = STEP.API_LOAD_SHOP;

		while (m_eSTEP != STEP.Completed)
		{
			switch (m_eSTEP)
			{
				case STEP.API_LOAD_SHOP:
					yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_shop, CreateEventDelegate(this, "OnAPI_LOAD_SHOP"), m_strGameDB, m_lSerialNO, (byte)2));
					continue;
				default:
					break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Starts in-app purchasing and then requests the product list, in that order. It does nothing
	/// in offline mode.
	/// </summary>
	protected virtual IEnumerator InitIAP()
	{
		if (TM_ResMGR.a_inst.a_bOFFLINE)
			yield break;

		TM_IAPPurchaseMGR.a_inst.Init();
		TM_IAPPurchaseMGR.a_inst.RequestProduct();
	}

    #endregion Load Functions

    #region API Callback Processing Functions

    /// <summary>
    /// A missing reply, a transport error or a non-zero result retries from API_LOGIN. Otherwise
    /// the first table0 row decides what happens next.
    /// </summary>
    protected virtual void OnAPI_LOGIN(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOGIN);
			return;
		}
		vRESULT = vRESULT["table0"][0];
		byte btGameDB = TM_JSONCtrl.GetBYTE(vRESULT, m_strGameDBKEY);
        // A game DB value of 255 parks the step in Wait and offers only a quit button. With no
        // current UI, the step stays in Wait with no message.
        if (btGameDB == 255)
		{
			m_eSTEP = STEP.Wait;
			if (TM_UIBase.a_vCurrentUI != null)
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_bad_user"), new string[1] { "text_key_ui_quit" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, "QuitApplication") } }, false);
		}
		else if (btGameDB <= 0)
		{
			// btGameDB is a byte, so this branch is reached only for 0. It shows the maintenance
			// message.
			m_eSTEP = STEP.Wait;
			if (TM_UIBase.a_vCurrentUI != null)
				TM_UIBase.a_vCurrentUI.DoMaintenanceMSG();
		}
		else
		{
			m_lSerialNO = TM_JSONCtrl.GetLONG(vRESULT, "Serial No");
            // Formats the game DB as two digits, so 3 becomes "03" and 12 stays "12". Requests
            // send this string.
            m_strGameDB = string.Format("{0:D2}", btGameDB);
			// The server time and the local unscaled time are recorded together from the same
			// reply.
			m_dtServerNow = TM_JSONCtrl.GetDateTime(vRESULT, "Now");
			m_fStartTIME = Time.unscaledTime;

			// A serial number that is zero or negative is treated like a connection error and
			// retries the login.
			if (m_lSerialNO <= 0)
			{
				RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOGIN);
				return;
			}
			var strGameIP = TM_JSONCtrl.Get(vRESULT, "Game IP");
			var iPort = TM_JSONCtrl.GetINT(vRESULT, "Port");
			// Applies the same game IP and port to every group type from GAME_ROOM up to integer
			// value 2.
			for (var eType = M4NetCommon.GROUP_TYPE.GAME_ROOM; (int)eType < 3; eType = eType + 1)
			{
				TM_ResMGR.a_inst.a_vNetworkCtrl.SetConnectionInfo(eType, strGameIP, iPort);
			}
			// The next step picked up by LoadFromAPI's loop is the nickname load.
			m_eSTEP = STEP.API_LOAD_NICKNAME;
		}
	}

	#endregion API Callback Processing Functions
}
