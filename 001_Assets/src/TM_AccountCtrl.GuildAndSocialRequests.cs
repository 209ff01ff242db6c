/*
 * Coroutines on the account controller that send stage results, mail claims, account-ID changes,
 * rankings, item locks, guild, territory and plunder, buffs, gold sending, chat, notices and
 * package purchases to the server. Most await APIUpdate, LoadStepFromAPI or LoadFromAPI with an
 * argument array, then read the shared m_bDBSync and m_bAPIResultFail flags to decide whether
 * follow-up work and the caller's onFinish run. Many pass the caller's EventDelegate inside the
 * argument array instead of invoking it here. Several read the active character through
 * m_vCHARs[m_btSlotIndex], so that slot index must point at a loaded character before they are
 * started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using M4NetCommon;

public partial class TM_AccountCtrl : TM_SimpleComp 
{
	#region API Requests

    /// <summary>
    /// Submits a finished PVE stage along with a verify code derived from the character and its
    /// gear. Mission update and onFinish run only when a callback was given and the request synced
    /// without failure.
    /// </summary>
    public IEnumerator DoAPI_PVE_STAGE_RESULT(int iStageID, bool bSuccess, EventDelegate onFinish = null)
    {
		// A second call made while one is still in flight ends at once, with no request and no
		// callback.
		if( m_bAPI_PVE_STAGE_RESULT == true )
			yield break;

		// The busy flag is cleared only at the end, so every path after this point must reach it.
		m_bAPI_PVE_STAGE_RESULT = true;

		// The checksum starts as stage ID plus EXP minus pending EXP. For example, stage 3, EXP
		// 1000 and a_iRevEXP 200 give 803.
		long lResultFlag = (long)iStageID + m_vCHARs[m_btSlotIndex].a_lEXP - m_vCHARs[m_btSlotIndex].a_iRevEXP;
		// Walks equip parts from weapon up to the enum value 9, skipping empty slots.
		for(TM_EquipPart eEquipIndex=TM_EquipPart.weapon; (int)eEquipIndex<10; eEquipIndex++)
		{
			TM_GearItem vGear = m_vCHARs[m_btSlotIndex].GetGearItem(eEquipIndex);
			if( vGear == null )
				continue;

			// Each equipped gear adds its grade, upgrade and EXP. One gear with grade 2, upgrade 5
			// and EXP 40 turns 803 into 850.
			lResultFlag += (long)vGear.a_eGrade + (long)vGear.a_iUpgrade + (long)vGear.a_lEXP;
		}

		// The checksum is passed through MakeVerifyCode and sent last, after the potion count.
		yield return StartCoroutine(APIUpdate(STEP.API_PVE_STAGE_RESULT, null, new object[]{
						m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
						m_vCHARs[m_btSlotIndex].a_lSerialNO, iStageID, (bSuccess ? 1 : 0), m_iUsePotionCount, 
						TM_ResMGR.a_inst.MakeVerifyCode(lResultFlag)}));

		if( onFinish != null )
		{
			// Missions are refreshed before onFinish, so the callback sees updated mission state.
			if( m_bDBSync == true && m_bAPIResultFail == false )
			{
				yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));
				onFinish.Execute();        
			}
		}
		// Pending EXP is zeroed whether the request failed or not, so the next checksum starts
		// without it.
		m_vCHARs[m_btSlotIndex].a_iRevEXP = 0;
		m_bAPI_PVE_STAGE_RESULT = false;
    }
	/// <summary>
	/// Claims rewards for every mail GUID held in TM_MailMGR.a_inst.a_lSelectedGUIDs in a single
	/// request, then either shows a result popup or tells the letter box the claim is complete.
	/// </summary>
	public IEnumerator DoAPI_MAIL_GETREWARD(TM_LetterBoxCtrl vCtrl, EventDelegate onFinish = null)
	{
		// Builds a JSON array with one object per selected mail, each carrying device ID, account
		// serial, character serial and mail GUID under keys v2 to v5.
		SimpleJSON.JSONNode vPARAM = SimpleJSON.JSON.Parse("[]");
		for(int i=0; i<TM_MailMGR.a_inst.a_lSelectedGUIDs.Count; i++)
		{
			long lGUID = TM_MailMGR.a_inst.a_lSelectedGUIDs[i];
			SimpleJSON.JSONNode vNode2 = SimpleJSON.JSON.Parse("{}");
			TM_JSONCtrl.SetString(vNode2, "v2", SystemInfo.deviceUniqueIdentifier);
			TM_JSONCtrl.SetString(vNode2, "v3", m_lSerialNO.ToString());
			TM_JSONCtrl.SetString(vNode2, "v4", m_vCHARs[m_btSlotIndex].a_lSerialNO.ToString());
			TM_JSONCtrl.SetString(vNode2, "v5", lGUID.ToString());
			vPARAM.Add(vNode2);
		}

		// With no selected mails the array stays empty and the coroutine stops before sending
		// anything.
		if( vPARAM == null || vPARAM.Count < 1 )
			yield break;

		// The whole array is serialized and URL-escaped, then sent as the only API argument.
		string strPARAM = WWW.EscapeURL(vPARAM.ToString());
		yield return StartCoroutine(APIUpdate(STEP.API_MAIL_GETREWARD, null, new object[]{strPARAM}));

		// Mission progress, the popup and onFinish are all skipped when the sync did not succeed.
		if( m_bDBSync == true && m_bAPIResultFail == false )
		{
			// 퀘스트 진행하기.
			TM_MissionMGR.a_inst.ProgressMission();
			yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));

			// 2014. 7. 10 아이템 리워드가 있을때는 Result Panel 표시
			if( TM_MailMGR.a_inst.a_vResultItemGUID.Count > 0 )
			{
				// Result items mean the popup is spawned under the current UI's popup root. Its
				// controller is given the letter box so it can report back.
				GameObject vPanel = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_shop_result", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
				if( vPanel != null)
				{
					TM_ShopResultItemCtrl vResultItem = vPanel.GetComponent<TM_ShopResultItemCtrl>();
					if( vResultItem != null )
					{
						vResultItem.a_vMailCtrl = vCtrl;
						// More than one result item selects the Ten layout, otherwise One. The
						// item count is passed along as well.
						vResultItem.ResetShopResultItem((TM_MailMGR.a_inst.a_vResultItemGUID.Count > 1) ? TM_ShopResultItemType.Ten : TM_ShopResultItemType.One, TM_RewardType.Mail, M4NetCommon.SHOW_ACTION_TYPE.Pick, TM_MailMGR.a_inst.a_vResultItemGUID.Count);
						vResultItem.OnHideMenu(true);
						TM_UIBase.a_vCurrentUI.a_vShopResultCtrl = vResultItem;
					}
				}
			}
			else
			{
				// With no item rewards, the stored reward result is reset here and the letter box
				// is notified directly.
				TM_MailMGR.a_inst.ResetGetRewardApiResult();
				vCtrl.OnGetMailRewardComplete();
			}

			if( onFinish != null )
			{
        		// onFinish runs after either branch, but only when the sync succeeded.
        		onFinish.Execute();        
			}
		}
	}

	/// <summary>
	/// Drives its own step loop: the change-ID request is re-issued while m_eSTEP stays
	/// API_CHANGE_ACCID, and the loop ends only once m_eSTEP becomes STEP.Completed.
	/// </summary>
	public IEnumerator DoAPI_CHANGE_ACCID(string strNewID, TM_AccountType eNewType)
	{
		m_eSTEP = STEP.API_CHANGE_ACCID;
		while( m_eSTEP != STEP.Completed )
		{
			switch( m_eSTEP )
			{
				case STEP.API_CHANGE_ACCID : // 계정 ID변경 요청
					// Sends the current account ID and type with the new ones. The result is
					// routed to OnAPI_CHANGE_ACCID.
					yield return StartCoroutine( TM_APICtrl.ExecAPI(TM_API.tm_change_accid, CreateEventDelegate(this, "OnAPI_CHANGE_ACCID"),
						m_strAccountID, (int)m_eAccountType,
						strNewID, (int)eNewType) );
					// continue skips the one-frame wait so the step is checked again right after
					// the request returns.
					continue;
			}
			yield return null;
		}
		// Completion handling is started as a separate coroutine and not awaited.
		StartCoroutine( TM_AccountMGR.a_inst.OnChangeAccIDCompleted() );
	}

	/// <summary>
	/// Thin wrappers over LoadStepFromAPI; ranking calls always use this account's game DB, while
	/// item info takes the DB from the caller.
	/// </summary>
	public IEnumerator DoAPI_ITEM_INFO(string strGameDB, long lItemNo)
	{
		yield return StartCoroutine( LoadStepFromAPI(STEP.API_ITEM_INFO, new object[]{strGameDB, lItemNo}) );
	}

	public IEnumerator DoAPI_RANKING_CHARACTER(long lCharNo, byte btType, int iPage)
	{
		yield return StartCoroutine( LoadStepFromAPI(STEP.API_RANKING_CHARACTER, new object[]{m_strGameDB, lCharNo, btType, iPage}) );
	}

	public IEnumerator DoAPI_RANKING_EQUIPMENT(long lCharNo, long lItemNo, byte btType, int iPage)
	{
		yield return StartCoroutine( LoadStepFromAPI(STEP.API_RANKING_EQUIPMENT, new object[]{m_strGameDB, lCharNo, lItemNo, btType, iPage}) );
	}

	/// <summary>
	/// The detail controller is told about the lock only when the sync succeeded; otherwise nothing
	/// is reported back.
	/// </summary>
	public virtual IEnumerator DoAPI_ITEM_LOCK(TM_DetailinfoCtrl vCtrl, GameObject vObj, TM_GearItem vITEM)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_ITEM_LOCK, null, new object[]{m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, vITEM.a_lGUID}) );
		if( m_bDBSync == true && m_bAPIResultFail == false )
		{
			vCtrl.OnLockComplete(vObj, vITEM);
		}
	}

	/// <summary>
	/// Guild coroutines in this run pass the caller's result delegate as the last API argument
	/// instead of invoking it here.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_LOAD(EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD, null, new object[]{m_strGameDB, m_lSerialNO, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_RECOMMEND(EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_RECOMMEND, null, new object[]{m_strGameDB, m_lSerialNO, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_SEARCH(string strGuildName, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_SEARCH, null, new object[]{m_strGameDB, WWW.EscapeURL(strGuildName), vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_INVITE(EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_INVITE, null, new object[]{m_strGameDB, m_lSerialNO, vResultDelegate}) );
	}

	/// <summary>
	/// This overload acts on an explicit account number, whereas the next one uses this account's
	/// own serial.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_SAVE_INVITE(byte btAction, long lAccNo, int iGuildNo, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_SAVE_INVITE, null, new object[]{m_strGameDB, btAction, lAccNo, iGuildNo, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_SAVE_INVITE(byte btAction, int iGuildNo, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_SAVE_INVITE, null, new object[]{m_strGameDB, btAction, m_lSerialNO, iGuildNo, vResultDelegate}) );
	}

	/// <summary>
	/// The slot where other guild calls put a result delegate gets null here.
	/// </summary>
	public virtual IEnumerator DoAPI_CREATE_GUILD(int iGold, string strGuildName, TM_GuildType eGuildType, int iSymbol, int iCountry, byte btRecruitType, byte btRecruitLevel)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_CREATE, null, new object[]{m_strGameDB, m_lSerialNO, iGold, WWW.EscapeURL(strGuildName), (int)eGuildType, iSymbol, iCountry, btRecruitType, btRecruitLevel, null}) );
	}

	/// <summary>
	/// The skill load runs only when a skill delegate is given, and it starts after the member load
	/// whatever that request's outcome.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_LOAD_MEMBER(int iGuildNo, long lAccountNo, int iGuildHonor, EventDelegate vResultDelegate, EventDelegate vGuildSkillDelegate = null)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_MEMBER, null, new object[]{m_strGameDB, iGuildNo, lAccountNo, vResultDelegate}) );
		if( vGuildSkillDelegate != null )
		{
			yield return StartCoroutine(APIUpdate(STEP.API_GUILD_LOAD_SKILL, null, new object[]{m_strGameDB, iGuildNo, iGuildHonor, vGuildSkillDelegate}));
		}
	}

	public virtual IEnumerator DoAPI_GUILD_SAVE_MEMBER(byte btAction, int iGuildNo, long lAccNo, byte btGrade, int iSkillID, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_SAVE_MEMBER, null, new object[]{m_strGameDB, btAction, iGuildNo, lAccNo, btGrade, iSkillID, vResultDelegate}) );
	}

	/// <summary>
	/// Sets the step by hand and calls ExecAPI directly. The caller's delegate rides in parameter
	/// index 3 of the OnAPI_GUILD_LOAD_CHARINFO delegate, and 0 is sent as the third API argument.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_LOAD_MEMBERINFO(int iGuildNo, EventDelegate vResultDelegate)
	{
		m_eSTEP = STEP.API_GUILD_LOAD_CHARINFO;
		EventDelegate vEvent = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_CHARINFO");
		vEvent.parameters[3] = new EventDelegate.Parameter(vResultDelegate);
		yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_charinfo, vEvent, new object[]{m_strGameDB, iGuildNo, 0}) );
	}

	/// <summary>
	/// Fetches details for the users already placed in the delegate's first parameter, with one
	/// request per distinct game DB, then fires the delegate once at the end.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_LOAD_REQUESTUSERINFO(byte btType, EventDelegate vResultDelegate)
	{
		TM_GuildUserDATA[] vDATA = vResultDelegate.parameters[0].value as TM_GuildUserDATA[];
		// If that parameter is not a TM_GuildUserDATA array, nothing is requested and the delegate
		// is not run.
		if( vDATA == null )
			yield break;

		// Game DB numbers are de-duplicated while keeping first-seen order. For example, [3,1,3]
		// gives requests for "3" and then "1".
		List<byte> btGAMEDBs = new List<byte>();
		for(int i=0; i<vDATA.Length; i++)
		{
			if(btGAMEDBs.Contains(vDATA[i].a_btGameDB) == false)
				btGAMEDBs.Add(vDATA[i].a_btGameDB);
		}
		
		for(int a=0; a<btGAMEDBs.Count; a++)
		{
			yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_REQUESTUSERINFO, null, new object[]{btGAMEDBs[a].ToString(), m_vGuildPersonalInfo.a_iGuildNo, 1, vResultDelegate}) );
		}

		// The flags are read after the last request, and the delegate then runs through
		// ExecDelegate.
		if( m_bDBSync == true && m_bAPIResultFail == false )
			ExecDelegate(vResultDelegate);
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_RANK(int iPage, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_RANK, null, new object[]{m_strGameDB, m_lSerialNO, iPage, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_ASK(int iGuildNo, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_ASK, null, new object[]{m_strGameDB, iGuildNo, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_USERINFO(byte btGameDB, long lAccNo, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_USERINFO, null, new object[]{btGameDB.ToString(), lAccNo, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_INVITE_FRIEND(EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_INVITE_FRIEND, null, new object[]{m_strGameDB, m_lSerialNO, vResultDelegate}) );
	}

	/// <summary>
	/// Uses the same per-game-DB pattern as the request-user lookup, sending this account's serial
	/// and 0 instead of the guild number and 1.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_LOAD_INVITE_FIRENDINFO(EventDelegate vResultDelegate)
	{
		TM_GuildUserDATA[] vDATA = vResultDelegate.parameters[0].value as TM_GuildUserDATA[];
		if( vDATA == null )
			yield break;

		List<byte> btGAMEDBs = new List<byte>();
		for(int i=0; i<vDATA.Length; i++)
		{
			if(btGAMEDBs.Contains(vDATA[i].a_btGameDB) == false)
				btGAMEDBs.Add(vDATA[i].a_btGameDB);
		}

		for(int a=0; a<btGAMEDBs.Count; a++)
			yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_INVITE_FRIENDINFO, null, new object[]{btGAMEDBs[a].ToString(), m_lSerialNO, 0, vResultDelegate}) );

		if( m_bDBSync == true && m_bAPIResultFail == false )
			ExecDelegate(vResultDelegate);
	}
	
	public virtual IEnumerator DoAPI_GUILD_LOAD_TERRITORYINFO(EventDelegate vResultDelegate, byte btType=0)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_TERRITORYINFO, null, new object[]{m_strGameDB, m_lSerialNO, btType, vResultDelegate}) );
	}


	public virtual IEnumerator DoAPI_GUILD_LOAD_TERRITORYRANK(byte btTerritoryID, int iPage, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_TERRITORYRANK, null, new object[]{m_strGameDB, m_lSerialNO, btTerritoryID, iPage, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_TERRIMEMBERRANK(byte btTerritoryID, EventDelegate vResultDelegate)
	{
		// Territory member rank and plunder result both use the guild number from
		// m_vGuildPersonalInfo, so that info must already be loaded.
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_TERRIMEMBERRANK, null, new object[]{m_strGameDB, btTerritoryID, m_vGuildPersonalInfo.a_iGuildNo, vResultDelegate}) );
	}

	public virtual IEnumerator DoAPI_GUILD_LOAD_PLUNDERRESULT(byte btTerritoryID, EventDelegate vResultDelegate)
	{
		yield return StartCoroutine( APIUpdate(STEP.API_GUILD_LOAD_PLUNDERRESULT, null, new object[]{m_strGameDB, btTerritoryID, m_vGuildPersonalInfo.a_iGuildNo, vResultDelegate}) );
	}

	/// <summary>
	/// Newlines become a literal backslash-n and carriage returns are dropped before URL-escaping.
	/// For example, "a\r\nb" is sent as a\nb written out as text.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_SAVE_INFORMATION(int iRecruitRegion, byte btRecruitType, byte btRecruitLevel, string strDescription)
	{
		string strDES = strDescription.Replace("\n", "\\n");
		strDES = strDES.Replace("\r", string.Empty);
		yield return StartCoroutine(APIUpdate(STEP.API_GUILD_SAVE_INFORMATION, null, new object[]{m_strGameDB, m_lSerialNO, iRecruitRegion, btRecruitType, btRecruitLevel, WWW.EscapeURL(strDES)}));
		// The local guild copy keeps the unescaped description and is updated only when the
		// request did not fail; m_bDBSync is not checked here.
		if( m_bAPIResultFail == false )
		{
			m_vGuild.a_strDescription = strDescription;
			m_vGuild.a_iGuildRecruitRegion = iRecruitRegion;
			m_vGuild.a_eGuildRecruitType = (TM_GuildRecruitType)btRecruitType;
			m_vGuild.a_btGuildRecruitLevel = btRecruitLevel;
		}
	}

	/// <summary>
	/// Stage reward and item lists are cleared before the join request so that what the response
	/// writes is not mixed with a previous run.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_TERRITORY_JOIN(int iStageID, bool bOdin, long lMemberID1, long lMemberID2, long lMemberID3, long lMemberID4, long lMemberID5, EventDelegate onFinish)
	{
		m_vCHARs[m_btSlotIndex].a_vStageAddRewards.Clear();
		m_vCHARs[m_btSlotIndex].a_vStageITEMs.Clear();
		yield return StartCoroutine(APIUpdate(STEP.API_GUILD_TERRITORY_JOIN, null, new object[]{
						m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
						m_vCHARs[m_btSlotIndex].a_lSerialNO, iStageID, bOdin? 1 : 0, 
						lMemberID1, lMemberID2, lMemberID3, lMemberID4, lMemberID5}));

		if( onFinish != null && m_bAPIResultFail == false )
			onFinish.Execute();
	}

	public virtual IEnumerator DoAPI_GUILD_TERRITORY_RESULT(int iStageID, long lTerritoryPoint, EventDelegate onFinish)
	{
		// Territory point is sent as an int, together with the territory selected on the global
		// account controller.
		yield return StartCoroutine(APIUpdate(STEP.API_GUILD_TERRITORY_RESULT, null, new object[]{
						m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
						m_vCHARs[m_btSlotIndex].a_lSerialNO, iStageID,
						TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID, (int)lTerritoryPoint,
						m_iUsePotionCount}));

		if( onFinish != null && m_bAPIResultFail == false )
			onFinish.Execute();
	}

	/// <summary>
	/// Starts a plunder stage; add-rewards are cleared first, as in territory join.
	/// </summary>
	public virtual IEnumerator DoAPI_GUILD_PLUNDER_START(int iStageID, bool bOdin, bool bAttack, EventDelegate onFinish)
	{
		m_vCHARs[m_btSlotIndex].a_vStageAddRewards.Clear();
		yield return StartCoroutine(APIUpdate(STEP.API_GUILD_PLUNDER_START, null, new object[]{
						m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
						m_vCHARs[m_btSlotIndex].a_lSerialNO, iStageID, bOdin? 1 : 0, bAttack? 1 : 0}));

		// On failure the game-room network group is closed and the map ID reset to 0, and onFinish
		// is not run.
		if( m_bAPIResultFail )
		{
			yield return StartCoroutine(TM_ResMGR.a_inst.a_vNetworkCtrl.Close(GROUP_TYPE.GAME_ROOM));
			TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(0);
		}

		if( onFinish != null && m_bAPIResultFail == false )
			onFinish.Execute();
	}

	public virtual IEnumerator DoAPI_GUILD_PLUNDER_RESULT(bool bSuccess, long lTerritoryPoint, EventDelegate onFinish)
	{
		// Results are sent only while the war state is Plunder; otherwise the coroutine ends with
		// no request and no callback.
		if( m_eWarState != TM_GuildWarState.Plunder )
			yield break;

		// The stage ID is taken from TM_ResMGR's current stage rather than passed in, and the
		// target guild and territory come from the global account controller.
		yield return StartCoroutine(APIUpdate(STEP.API_GUILD_PLUNDER_RESULT, null, new object[]{
						m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
						m_vCHARs[m_btSlotIndex].a_lSerialNO, TM_ResMGR.a_inst.a_iCurrentStageID,
						TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lPlunderGuildID,
						TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSelectedTerritoryID,
						bSuccess? 1 : 0, lTerritoryPoint, m_iUsePotionCount}));

		if( onFinish != null && m_bAPIResultFail == false )
			onFinish.Execute();
	}

	public virtual IEnumerator DoAPI_LOAD_SENDGOLD_TARGETS(EventDelegate onFinish = null)
	{
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_SENDGOLD_TARGETS, new object[]{m_strGameDB, m_lSerialNO, onFinish}));
	}

	public virtual IEnumerator DoAPI_LOAD_SENDGOLD_TARGET_SEARCH(string strGameDB, string strSearchUserName, EventDelegate onFinish = null)
	{
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_SENDGOLD_TARGET_SEARCH, new object[]{strGameDB, WWW.EscapeURL(strSearchUserName), onFinish}));
	}

	public virtual IEnumerator DoAPI_LOAD_BUFF(EventDelegate onFinish = null)
	{
		// Buff load and save go through LoadStepFromAPI, and onFinish runs only when that request
		// did not fail.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_BUFF, 
			new object[]{m_strGameDB, m_lSerialNO}));
		if( onFinish != null && m_bAPIResultFail == false )
		{
			onFinish.Execute();
		}		
	}

	public virtual IEnumerator DoAPI_SAVE_BUFF(TM_BuffState eAction, TM_BuffType eBuff, int iValue, EventDelegate onFinish = null)
	{
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_SAVE_BUFF, 
			new object[]{m_strGameDB, m_lSerialNO, (int)eAction, (int)eBuff, iValue}));
		if( onFinish != null && m_bAPIResultFail == false )
		{
			onFinish.Execute();
		}			
	}

	// 투기장 챔피언 쿼리
	public virtual IEnumerator DoAPI_LOAD_ARENA_CHAMPION(EventDelegate vRepsonse = null)
    {
		// Arena champion queries run the response through ExecDelegate instead of Execute, only on
		// success.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_ARENA_CHAMPION, new object[]{m_strGameDB}));
		if( vRepsonse != null && m_bAPIResultFail == false )
		{
			ExecDelegate(vRepsonse);
		}
    }

	// 투기장 챔피언 정보 쿼리
	public virtual IEnumerator DoAPI_LOAD_ARENA_CHAMPION_INFO(string strGameDB, long lCharNo, EventDelegate vRepsonse)
	{
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_ARENA_CHAMPION_INFO, new object[]{strGameDB, lCharNo}));
		if( vRepsonse != null && m_bAPIResultFail == false )
		{
			ExecDelegate(vRepsonse);
		}
	}

	/// <summary>
	/// Mail type string, title and message are URL-escaped; the mail type enum is sent as a byte.
	/// </summary>
	public virtual IEnumerator DoAPI_SEND_GOLD(TM_MailType eMailType, string strMailType, long lTargetNo, string strTitle, string strMSG, int iResourceID, int iShopID, int iCount, long lMailNo, EventDelegate onFinish = null)
	{
		yield return StartCoroutine(APIUpdate(STEP.API_SEND_GOLD, null, new object[]{m_strGameDB, m_lSerialNO, 
			(byte)eMailType, WWW.EscapeURL(strMailType), lTargetNo, 
			WWW.EscapeURL(strTitle), WWW.EscapeURL(strMSG), iResourceID, iShopID, iCount, lMailNo}));
		if( onFinish != null && m_bAPIResultFail == false )
		{
			onFinish.Execute();
		}					
	}

	public virtual IEnumerator DoAPI_LOAD_CHAT_GROUP(EventDelegate onFinish = null)
	{
		yield return StartCoroutine(LoadFromAPI(STEP.API_LOAD_CHAT_GROUP, new object[]{m_strGameDB, m_lSerialNO}));
		if( onFinish != null && m_bAPIResultFail == false )
		{
			onFinish.Execute();
		}					
	}

	public virtual IEnumerator DoAPI_LOAD_CHAT_MESSAGE(long lTargetNo, long lSerialNo, EventDelegate onFinish = null)
	{
		GameObject vUI = null;
		// The wait popup stays up for the whole request and is destroyed before onFinish, whether
		// or not the request failed.
		vUI = TM_UIBase.a_vCurrentUI.BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");

		yield return StartCoroutine(LoadFromAPI(STEP.API_LOAD_CHAT_MESSAGE, new object[]{m_strGameDB, m_lSerialNO, lTargetNo, lSerialNo}));

		TM_UIBase.a_vCurrentUI.DestroyUI(vUI);

		if (onFinish != null && m_bAPIResultFail == false)
		{
			onFinish.Execute();
		}
	}

	public virtual IEnumerator DoAPI_GUILD_SAVE_RECOMMANDTERRITORY(int iTerri1=-1, int iTerri2=-1, EventDelegate vResponse=null)
	{
		yield return StartCoroutine(LoadFromAPI(STEP.API_GUILD_SAVE_RECOMMANDTERRITORY, new object[]{m_strGameDB, m_lSerialNO, iTerri1, iTerri2, vResponse}));
	}

	public virtual IEnumerator DoAPI_SAVE_GUILD_NOTICE(TM_GuildNotice vNotice, TM_GuildNoticeAction eAction, EventDelegate vResult)
	{
		// Title and body get the same newline handling as the guild description before escaping;
		// the notice's own account number is sent, not this account's.
		string strBody = vNotice.a_strBody.Replace("\n", "\\n");
		strBody = strBody.Replace("\r", string.Empty);
		string strTitle = vNotice.a_strTitle.Replace("\n", "\\n");;
		strTitle = strTitle.Replace("\r", string.Empty);
		yield return StartCoroutine(LoadFromAPI(STEP.API_SAVE_GUILD_NOTICE, new object[]{
			m_strGameDB, vNotice.a_lAccNo, (byte)eAction, vNotice.a_iSeqNo, (byte)vNotice.a_eType, 
			WWW.EscapeURL(strTitle), WWW.EscapeURL(strBody), vResult}));
	}

	public virtual IEnumerator DoAPI_LOAD_GUILD_NOTICE(int iRequestNo, EventDelegate vResult)
	{
		yield return StartCoroutine(LoadFromAPI(STEP.API_LOAD_GUILD_NOTICE, 
			new object[]{m_strGameDB, m_lSerialNO, iRequestNo, vResult}));
	}
	#endregion

	#region for Chemi API

	/// <summary>
	/// Sends a package purchase with the escaped SKU, transaction ID and receipt and a trailing
	/// byte 2. On a successful sync it reports the payment, clears the stored receipt and shows a
	/// success message.
	/// </summary>
	public virtual IEnumerator DoAPI_SETITEM(int iShopID, int iSetGroup, byte btSetID, string strSKU, string strTXID, string strReceipt)
	{
		yield return StartCoroutine(APIUpdate(STEP.API_CHEMI_PACKAGE, null, new object[]{
						m_strGameDB, m_vCHARs[m_btSlotIndex].a_lSerialNO,
						iShopID, iSetGroup, btSetID, WWW.EscapeURL(strSKU), WWW.EscapeURL(strTXID), WWW.EscapeURL(strReceipt), (byte)2}));

		if( m_bDBSync == true && m_bAPIResultFail == false )
		{
			// 파티트랙 구매 정보 전송 처리
			TM_RealPrice vRealPrice = (TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey(strSKU)) ? TM_IAPPurchaseMGR.a_inst.a_dicSKUs[strSKU] : null;
			TM_ShopBase vShopBase = TM_ShopMGR.a_inst.GetShopItem(iShopID);
			if(vRealPrice != null && vShopBase != null && vShopBase.a_vShopData != null)
			{
				string strValue = Localization.Get(vShopBase.a_vShopData.a_strName);
				// The localized shop name and currency are reported with a quantity of 1.
				// double.Parse throws if the stored price string is not numeric.
				Partytrack.sendPayment(strValue, 1, vRealPrice.a_strCurrency, double.Parse(vRealPrice.a_strRealPrice));
			}
			
			TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();
			// The receipt file is read again after deletion. If it still has entries, the OK
			// button gets OnLoadLocalReceipt; otherwise no handler is attached.
			SimpleJSON.JSONNode vReceipt = TM_JSONCtrl.LoadFromFile(TM_ResMGR.a_strReceiptPath);
			if( TM_UIBase.a_vCurrentUI != null )
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_uionstore_iap_success"), new string[]{"text_key_ui_ok"}, 
					(vReceipt.Count > 0) ? new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "OnLoadLocalReceipt")}} : null, true);
		}
	}
	#endregion
}
