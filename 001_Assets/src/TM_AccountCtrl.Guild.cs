/*
 * Processes server replies for the guild web API calls. Each OnAPI_GUILD_ handler first passes the
 * reply to OnAPI_UPATE_WWWRESULT_CHECK, then reads the numbered result tables ("table0", "table1",
 * ...) into guild model objects. It stores some of them on the shared fields m_vGuildPersonalInfo,
 * m_vGuild and m_vGuildMembers, sets m_eSTEP to STEP.Completed, and hands results to the caller by
 * writing into the EventDelegate's parameters array before ExecDelegate. Several handlers chain a
 * second request by starting a DoAPI_ coroutine with the same delegate, so a list fetched by one
 * call is filled in by the next: member list then character info, join requests then user info,
 * invitable friends then friend info. The save and create handlers map a negative "Result" code to
 * a localized error box and treat 0 as success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public partial class TM_AccountCtrl : TM_SimpleComp
{
	#region Common - OnAPI_GUILD_XXX.....(Guild 관련 OnAPI 함수들) - OnAPI_GUILD_XXX(jsonNode,...)
	/// <summary>
	/// Rebuilds the player's guild state from a guild load reply. The player's own record (table0)
	/// is read first, because its guild number decides whether the guild row and skill rows are
	/// read at all. It then syncs the guild chat session and finally runs the caller's delegate
	/// with its parameters unchanged.
	/// </summary>
	protected void OnAPI_GUILD_LOAD(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		// Clearing first means a reply without a guild row leaves no guild object, rather than the
		// one from an earlier load.
		m_vGuild = null;
		
		// Only the first row of table0 is used, and an existing personal info object is reused and
		// overwritten rather than replaced.
		JSONNode vJSONGuildPersonalInfo = vRESULT["table0"];
		if(vJSONGuildPersonalInfo != null && 0 < vJSONGuildPersonalInfo.Count)
		{
			if(m_vGuildPersonalInfo == null)
				m_vGuildPersonalInfo = new TM_GuildPersonalInfomation();
			m_vGuildPersonalInfo.FromJSON(vJSONGuildPersonalInfo[0]);
		}
		// A guild number above zero means the player belongs to a guild. Zero falls to the else
		// branch and leaves m_vGuild null.
		if(0 < m_vGuildPersonalInfo.a_iGuildNo)
		{
			JSONNode vJSONGuildInfo = vRESULT["table1"];
			if(vJSONGuildInfo != null && 0 < vJSONGuildInfo.Count)
			{
				if(m_vGuild == null)
					m_vGuild = new TM_Guild();
				m_vGuild.FromJSON(vJSONGuildInfo[0]);
			}
			if(vRESULT["table2"] != null)
			{
				// Skills are only built when the guild row was parsed, because each level is
				// computed from the guild's honor. If table1 is empty, m_vGuild stays null and
				// every skill row is skipped.
				List<TM_GuildSkill> vtmpSkillList = new List<TM_GuildSkill>();
				JSONNode vJSONGuildSkill = vRESULT["table2"];
				if(vJSONGuildSkill != null && 0 < vJSONGuildSkill.Count)
				{
					if(m_vGuild != null)
					{
						for(int i = 0; i < vJSONGuildSkill.Count; i++)
						{
							TM_GuildSkill vNewGuildSkill = new TM_GuildSkill();
							vNewGuildSkill.FromJSON(vJSONGuildSkill[i]);
							vNewGuildSkill.CalcSkillLevel(m_vGuild.a_iHonor);
							vtmpSkillList.Add(vNewGuildSkill);
						}
						// The skill array is only assigned when at least one row was read;
						// otherwise the fresh TM_Guild keeps whatever a_vSKILLs it starts with.
						if(0 < vtmpSkillList.Count)
							m_vGuild.a_vSKILLs = TM_Util.ListToArray<TM_GuildSkill>(vtmpSkillList);
					}
				}
			}
		}
		else
			m_vGuild = null;

		// Keeps the guild chat session in step with membership. For example, if the session's
		// group is 0 and the new guild number is 42, the group becomes 42 and the session
		// reconnects. If the guild number drops to 0, the session is shut down instead. Nothing
		// happens when the numbers already match or there is no session.
		TM_Session vChatGuild = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_GUILD);

		if(vChatGuild != null)
		{
			if(vChatGuild.a_iGroupID != m_vGuildPersonalInfo.a_iGuildNo)
			{
				vChatGuild.a_iGroupID = m_vGuildPersonalInfo.a_iGuildNo;
				if(vChatGuild.a_iGroupID == 0)
					vChatGuild.ShutDown(false);
				else
					TM_ResMGR.a_inst.a_vNetworkCtrl.ReConnect(M4NetCommon.GROUP_TYPE.CHAT_GUILD);
			}
		}
		m_eSTEP = STEP.Completed;

		ExecDelegate(vResultDelegate);
	}

	/// <summary>
	/// Merges three result tables into one guild list, in the order table0, table1, table2, and
	/// passes it as an array in the delegate's first parameter slot.
	/// </summary>
	private void OnAPI_GUILD_RECOMMEND(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		List<TM_GuildListDATA> vNewList = new List<TM_GuildListDATA>();

		// When the guild screen is not the current UI, the reply is dropped: the step completes
		// but no delegate runs.
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;

		if(vGuildUI == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		JSONNode vJSONNodeTable0 = vRESULT["table0"];
		if(vJSONNodeTable0 != null)
		{
			for(int i = 0 ; i < vJSONNodeTable0.Count; i++)
			{
				TM_GuildListDATA vData = new TM_GuildListDATA();
				vData.FromJSON(vJSONNodeTable0[i]);
				// Only table0 rows are tagged as Invite items. Rows from table1 and table2 keep
				// whatever item type FromJSON leaves them with.
				vData.m_eGuildListItemType = TM_GuildListItemType.Invite;
				vNewList.Add(vData);
			}
		}
		JSONNode vJSONNodeTable1 = vRESULT["table1"];
		if(vJSONNodeTable1 != null)
		{
			for(int i = 0 ; i < vJSONNodeTable1.Count; i++)
			{
				TM_GuildListDATA vData = new TM_GuildListDATA();
				vData.FromJSON(vJSONNodeTable1[i]);
				vNewList.Add(vData);
			}
		}
		JSONNode vJSONNodeTable2 = vRESULT["table2"];
		if(vJSONNodeTable2 != null)
		{
			for(int i = 0 ; i < vJSONNodeTable2.Count; i++)
			{
				TM_GuildListDATA vData = new TM_GuildListDATA();
				vData.FromJSON(vJSONNodeTable2[i]);
				vNewList.Add(vData);
			}
		}
		m_eSTEP = STEP.Completed;

		if(vResultDelegate != null)
		{
			// The delegate must already have at least one parameter slot, since slot 0 is
			// overwritten rather than appended.
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildListDATA>(vNewList));
			ExecDelegate(vResultDelegate);
		}
	}

	/// <summary>
	/// Handles a guild name search. A missing table completes silently, and an empty table shows a
	/// not-found message. Otherwise only the first match is delivered.
	/// </summary>
	protected void OnAPI_GUILD_SEARCH(JSONNode vRESULT, bool bERROR, string strERROR, string strGuildName, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		JSONNode vJSONGuildSearchList = vRESULT["table0"];
		if(vJSONGuildSearchList == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		if(vJSONGuildSearchList.Count <= 0)
		{
			// The searched name is URL-unescaped before being inserted into the localized
			// not-found template.
			string strLocalization = string.Format(Localization.Get("text_key_ui_guild_search_error"), WWW.UnEscapeURL(strGuildName));
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strLocalization, new string[] { "text_key_ui_ok" }, null, true);
			m_eSTEP = STEP.Completed;
			if(vGuildUI != null && null != vGuildUI.a_vCurrView && null != vGuildUI.a_vCurrView.a_vCurrInnerFrame)
			{
				// After a failed search, the current inner frame is refreshed with recommended
				// guilds via its OnRecommendResponse. This only happens if the guild UI, its view
				// and its inner frame all exist.
				StartCoroutine(DoAPI_GUILD_RECOMMEND(CreateEventDelegate(vGuildUI.a_vCurrView.a_vCurrInnerFrame, "OnRecommendResponse")));
			}				
			return;
		}

		List<TM_GuildListDATA> vNewList = new List<TM_GuildListDATA>();

		for(int i = 0 ; i < vJSONGuildSearchList.Count; i++)
		{
			TM_GuildListDATA vData = new TM_GuildListDATA();
			vData.FromJSON(vJSONGuildSearchList[i]);
			vNewList.Add(vData);
		}
		m_eSTEP = STEP.Completed;
	
		if(vResultDelegate != null)
		{
			if(0 < vNewList.Count)
			{
				// Only the first row is delivered, as a single TM_GuildListDATA rather than an
				// array; any further rows are discarded.
				vResultDelegate.parameters[0] = new EventDelegate.Parameter(vNewList[0]);
				ExecDelegate(vResultDelegate);
			}
		}
	}

	/// <summary>
	/// Delivers the list of guild invitations as an array in delegate slot 0. It requires the guild
	/// screen to be current. Unlike most handlers here, it runs the delegate before marking the
	/// step completed.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_INVITE(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		JSONNode vJSONGuildInviteList = vRESULT["table0"];
		if(vJSONGuildInviteList == null || vGuildUI == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		
		List<TM_GuildListDATA> vNewList = new List<TM_GuildListDATA>();
		for(int i = 0 ; i < vJSONGuildInviteList.Count; i++)
		{
			TM_GuildListDATA vData = new TM_GuildListDATA();
			vData.FromJSON(vJSONGuildInviteList[i]);
			vNewList.Add(vData);
		}
		if(vResultDelegate != null)
		{
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildListDATA>(vNewList));
			ExecDelegate(vResultDelegate);
		}
		m_eSTEP = STEP.Completed;
	}

	/// <summary>
	/// Shared by the result-code switches: it shows a one-button localized message and completes
	/// the step, so each error case only needs to call it and return.
	/// </summary>
	private void OnGuildErrorMessage(string strMsg)
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get(strMsg), new string[] { "text_key_ui_ok" }, null, true);
		m_eSTEP = STEP.Completed;
	}

	//길드 가입/취소 동의 요청
	protected void OnAPI_GUILD_SAVE_INVITE(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		// Only the first row of table0 carries the result code. A row without a "Result" key reads
		// as 0 and is treated as success.
		JSONNode vResultCodeData = vRESULT["table0"][0];
		if(vResultCodeData == null)
		{
			m_eSTEP = STEP.Completed;
            return;
		}
        // Each known negative code shows its own message. Any other nonzero code, positive ones
        // included, shows the default error. Only 0 continues to the status delivery.
        switch (TM_JSONCtrl.GetINT(vResultCodeData, "Result", 0))
        {
            case -103:
				OnGuildErrorMessage("text_key_ui_guild_error_103");
                return;
            case -105:
				OnGuildErrorMessage("text_key_ui_guild_error_105");
                return;
            case -106:
				OnGuildErrorMessage("text_key_ui_guild_error_106");
                return;
            case -107:
			{
				// The wait left is one day (86400 seconds) minus a_iDeletedSecond, shown as hours
				// and minutes. For example, 3600 elapsed seconds gives 82800 seconds, shown as 23
				// h 0 min.
				TimeSpan vTimeSpan = TimeSpan.FromSeconds(86400 - m_vGuildPersonalInfo.a_iDeletedSecond);
				string strLocalization = string.Format(Localization.Get("text_key_ui_guild_error_107"), vTimeSpan.Hours, vTimeSpan.Minutes);
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strLocalization, new string[] { "text_key_ui_ok" }, null, true);
				// After the cooldown message, control jumps to the success path, so the status is
				// still delivered.
				goto case 0;
			}
            case -110:
				OnGuildErrorMessage("text_key_ui_guild_error_110");
                return;
            case -1102:
				OnGuildErrorMessage("text_key_ui_guild_error_1102");
                return;
			case -1103:
				OnGuildErrorMessage("text_key_ui_guild_error_1103");
                return;
            case -1104:
				OnGuildErrorMessage("text_key_ui_guild_error_1104");	
				return;
			default:
				OnGuildErrorMessage("text_key_ui_guild_error_default");
				return;
            case 0:
				// The status comes from the first row of table1.
				JSONNode vStatusResult = vRESULT["table1"][0];
				if(vStatusResult == null)
				{
					m_eSTEP = STEP.Completed;
					return;
				}
				int iStatus = TM_JSONCtrl.GetINT(vStatusResult, "Status", 0);
				if( vResultDelegate != null )
				{
					// The status goes into the delegate's last parameter slot, leaving earlier
					// slots as the caller set them. The delegate still runs when it has no
					// parameters.
					if(vResultDelegate.parameters != null && vResultDelegate.parameters.Length > 0)
						vResultDelegate.parameters[vResultDelegate.parameters.Length - 1] = new EventDelegate.Parameter(iStatus);
					ExecDelegate(vResultDelegate);
				}
                m_eSTEP = STEP.Completed;
                return;
        }
	}
	#endregion

	// Start Region "길드 전용" - OnAPI_GUILD_XXXXX(jsonNode,...) 
	protected void OnAPI_GUILD_CREATE(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		JSONNode vResultCodeData = vRESULT["table0"][0];
		if(vResultCodeData == null || vGuildUI == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
        switch (TM_JSONCtrl.GetINT(vResultCodeData, "Result", 0))
        {
            case -2:
            	// Both buttons of the gold shortage box route to ResetStepSkip.
            	TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, 
				Localization.Get("text_key_ui_gold_shortage"), 			// 메시지 
				new string[] { "text_key_ui_ok", "text_key_ui_cancel" }, 	// OK, CANCLE 버튼 이름
				new EventDelegate[][]{ new EventDelegate[1] { CreateEventDelegate(this, "ResetStepSkip") }, 		// OK 버튼 클릭 처리
									   new EventDelegate[1] { CreateEventDelegate(this, "ResetStepSkip") } },	// CANCLE 버튼 클릭 처리
				true);
				// This case returns without completing the step here.
				return;
			case -102:
				OnGuildErrorMessage("text_key_ui_guild_error_102");
				return;
			case -3:
			case -1103:
				{
					// A zero a_iDeletedSecond gives no cooldown to show, so the plain message is
					// used. Otherwise the same one-day countdown as in the invite handler is
					// shown.
					if(m_vGuildPersonalInfo.a_iDeletedSecond == 0)
					{
						OnGuildErrorMessage("text_key_ui_guild_error_1103");
					}
					else
					{
						TimeSpan vTimeSpan = TimeSpan.FromSeconds(86400 - m_vGuildPersonalInfo.a_iDeletedSecond);
						string strLocalization = string.Format(Localization.Get("text_key_ui_guild_error_107"), vTimeSpan.Hours, vTimeSpan.Minutes);
						TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strLocalization, new string[] { "text_key_ui_ok" }, null, true);
					}
					goto case 0;
				}
			case -103:
				OnGuildErrorMessage("text_key_ui_guild_error_103-3");
				return;
			case -104:
				OnGuildErrorMessage("text_key_ui_guild_error_104");
				return;
			default:
				OnGuildErrorMessage("text_key_ui_guild_error_default");
				return;
			case 0:
				{
					JSONNode vResourceResult = vRESULT["table1"];
					// The resource update runs before the reload starts. The reload's delegate
					// calls InitView on the guild UI with the Management frame.
					OnAPI_RESOURCE_UPDATE(vResourceResult, bERROR, strERROR, false);
					StartCoroutine(DoAPI_GUILD_LOAD(CreateEventDelegate(vGuildUI, "InitView", TM_GuildInnerFrameKind.Management)));
				}
				m_eSTEP = STEP.Completed;
				return;
		}
	}

	//길드 추방
	protected void OnAPI_GUILD_SAVE_MEMBER(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vResultCodeData = vRESULT["table0"][0];
		if(vResultCodeData == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

        switch (TM_JSONCtrl.GetINT(vResultCodeData, "Result", 0))
        {
            case -103:
				OnGuildErrorMessage("text_key_ui_guild_error_103-2");
                return;
            case -110:
				OnGuildErrorMessage("text_key_ui_guild_error_110");
                return;
            case -1102:
				OnGuildErrorMessage("text_key_ui_guild_error_1102");
                return;
			case -1103:
				OnGuildErrorMessage("text_key_ui_guild_error_1103");
                return;
            case -1104:
				OnGuildErrorMessage("text_key_ui_guild_error_1104");
				return;
			// Unlisted codes, positive ones included, share the success path with 0.
			default:		
			case 0:
				JSONNode vResourceInfo = vRESULT["table1"];
				OnAPI_RESOURCE_UPDATE(vResourceInfo, bERROR, strERROR, false);
                JSONNode vSkillpointInfo = vRESULT["table2"];
                if (vSkillpointInfo != null && 0 < vSkillpointInfo.Count)
                {
                    // Only the first row's "Skill Point" is read, defaulting to 0. It is written
                    // onto the existing m_vGuild.
                    m_vGuild.a_btSkillPoint = TM_JSONCtrl.GetBYTE(vSkillpointInfo[0], "Skill Point", 0);
                      
                }
				
				m_eSTEP = STEP.Completed;
					
				if(vResultDelegate != null)
					ExecDelegate(vResultDelegate);
				return;
        }		
	}
    //길드원 리스트 요청
    protected void OnAPI_GUILD_LOAD_MEMBER(JSONNode vRESULT, bool bERROR, string strERROR, int iGuildNo, EventDelegate vResultDelegate)
    {
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

        JSONNode vGuildMemberList = vRESULT["table0"];
        // An empty table runs the delegate with its parameters untouched.
        if(vGuildMemberList.Count <= 0)
        {
            m_eSTEP = STEP.Completed;
			ExecDelegate(vResultDelegate);
            return;
        }

        List<TM_GuildMember> vtmpGuildMemberList = new List<TM_GuildMember>();
        for (int i = 0; i < vGuildMemberList.Count; i++)
        {
            TM_GuildMember vNewMember = new TM_GuildMember();
            vNewMember.FromJSON(vGuildMemberList[i]);
            vtmpGuildMemberList.Add(vNewMember);
        }
	
        if (m_vGuildPersonalInfo != null && iGuildNo == m_vGuildPersonalInfo.a_iGuildNo)
        {
			m_vGuildMembers = vtmpGuildMemberList;
        }
        
        m_eSTEP = STEP.Completed;

        // The delegate is not run here. The member array goes into slot 0, and the delegate is
        // handed to the member info request, which fills in each member's details.
        if (vResultDelegate != null)
        {
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildMember>(vtmpGuildMemberList));
			StartCoroutine(DoAPI_GUILD_LOAD_MEMBERINFO(iGuildNo, vResultDelegate));
        }
    }
    //길드원 상세 정보 요청
    protected void OnAPI_GUILD_LOAD_CHARINFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
    {
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

        JSONNode vGuildCharList = vRESULT["table0"];
        // An empty table or a missing delegate completes the step without running anything.
        if (vGuildCharList.Count <= 0 || vResultDelegate == null)
        {
            m_eSTEP = STEP.Completed;
            return;
        }
  		List<TM_GuildCharInfo> vtmpCharList = new List<TM_GuildCharInfo>();
        for (int i = 0; i < vGuildCharList.Count; i++)
        {
            TM_GuildCharInfo vNewChar = new TM_GuildCharInfo();
            vNewChar.FromJSON(vGuildCharList[i]);
            vtmpCharList.Add(vNewChar);
        }
		
		// Slot 0 may hold plain members or territory rank members. Both casts are tried, and the
		// one that does not match yields null and is skipped.
		TM_GuildMember[] vTMPMemberList = vResultDelegate.parameters[0].value as TM_GuildMember[];
		TM_GuildTerriRankMemberData[] vTMPRankMemberList = vResultDelegate.parameters[0].value as TM_GuildTerriRankMemberData[];
		if(vTMPMemberList != null)
		{
			for(int i = 0; i < vTMPMemberList.Length; i++)
			{
				for (int j = 0; j < vtmpCharList.Count; j++)
				{
					if( vTMPMemberList[i].a_lMemberID == vtmpCharList[j].a_lMemberID )
					{
						vTMPMemberList[i].a_vCharInfo = vtmpCharList[j];
						break;
					}
				}
			}
		}

		if(vTMPRankMemberList != null)
		{
			for(int i = 0; i < vTMPRankMemberList.Length; i++)
			{
				for(int j=0; j < vtmpCharList.Count; ++j)
				{
					// Rank members are matched by account number against the character's member
					// ID.
					if(vTMPRankMemberList[i].a_lAccNo != vtmpCharList[j].a_lMemberID)
					{
						continue;
					}
					vTMPRankMemberList[i].a_vCharInfo = vtmpCharList[j];
					break;
				}
			}
		}		
        m_eSTEP = STEP.Completed;
		ExecDelegate(vResultDelegate);
    }

	//길드 랭킹 요청
	protected void OnAPI_GUILD_LOAD_RANK(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vGuildRankList = vRESULT["table0"];
		List<TM_GuildRankingDATA> vtmpRanks = new List<TM_GuildRankingDATA>();
		for (int i = 0; i < vGuildRankList.Count; i++)
		{
			TM_GuildRankingDATA vNewRank = new TM_GuildRankingDATA();
			vNewRank.FromJSON(vGuildRankList[i]);
			vtmpRanks.Add(vNewRank);
		}
		// 길드 랭킹, 명예, iSecond 등의 로그
		JSONNode vGuildNoInfo = vRESULT["table1"][0];
		// Without the summary row the whole reply is dropped: the parsed ranking is never
		// delivered.
		if(vGuildNoInfo == null || vGuildNoInfo.Count <= 0)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		int iGuildRank = TM_JSONCtrl.GetINT(vGuildNoInfo, "Guild Rank", 0);
		int iGuildHonor = TM_JSONCtrl.GetINT(vGuildNoInfo, "Guild Honor", 0);
		int imyHonor = TM_JSONCtrl.GetINT(vGuildNoInfo, "My Honor", 0);
		int iSecond = TM_JSONCtrl.GetINT(vGuildNoInfo, "iSecond", 0);
		int iGuildMemberCount = TM_JSONCtrl.GetINT(vGuildNoInfo, "Member Count", 0);

        m_eSTEP = STEP.Completed;

		if (vResultDelegate != null)
		{
			// The delegate needs at least six slots: ranks, guild rank, guild honor, own honor,
			// seconds, and member count.
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildRankingDATA>(vtmpRanks));
			vResultDelegate.parameters[1] = new EventDelegate.Parameter(iGuildRank);
			vResultDelegate.parameters[2] = new EventDelegate.Parameter(iGuildHonor);
			vResultDelegate.parameters[3] = new EventDelegate.Parameter(imyHonor);
			vResultDelegate.parameters[4] = new EventDelegate.Parameter(iSecond);
			vResultDelegate.parameters[5] = new EventDelegate.Parameter(iGuildMemberCount);
			ExecDelegate(vResultDelegate);
		}
	}
	//길드원 가입 요청
	protected void OnAPI_GUILD_LOAD_ASK(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vGuidAskInfo = vRESULT["table0"];
        List<TM_GuildUserDATA> vtmpGuidAskList = new List<TM_GuildUserDATA>();
        for (int i = 0; i < vGuidAskInfo.Count; i++)
        {
            TM_GuildUserDATA vNewRank = new TM_GuildUserDATA();
            vNewRank.FromJSON(vGuidAskInfo[i]);
            vtmpGuidAskList.Add(vNewRank);
        }
     
		m_eSTEP = STEP.Completed;	

		// 길드원 가입 요청 유저들 상세정보 요청
        if (0 < vtmpGuidAskList.Count && vResultDelegate != null)
        {
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildUserDATA>(vtmpGuidAskList));
            StartCoroutine(DoAPI_GUILD_LOAD_REQUESTUSERINFO(0, vResultDelegate));
        }
	}

	// 길드원 가입 요청 유저들 상세정보 요청
	protected void OnAPI_GUILD_LOAD_USERINFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		long iExp = TM_JSONCtrl.GetLONG(vRESULT["table0"][0], "EXP", 0);
		TM_ClassType curClass = (TM_ClassType)TM_JSONCtrl.GetBYTE(vRESULT["table0"][0], "CLASS ID", 0);
		// The item array is sized to the row count, so slots stay in row order.
		TM_GearItem[] curItems = new TM_GearItem[vRESULT["table1"].Count];
		for (int i = 0; i < vRESULT["table1"].Count; ++i)
		{
			//장비 아이템
			int itemID = TM_JSONCtrl.GetINT(vRESULT["table1"][i], "ITEM ID", 0);
			byte itemGrade = TM_JSONCtrl.GetBYTE(vRESULT["table1"][i], "ITEM GRADE", 0);
			byte itemLevel = TM_JSONCtrl.GetBYTE(vRESULT["table1"][i], "ITEM LEVEL", 0);
			int[] optionIDs = new int[3];
			optionIDs[0] = TM_JSONCtrl.GetINT(vRESULT["table1"][i], "OPTION 1", 0);
			optionIDs[1] = TM_JSONCtrl.GetINT(vRESULT["table1"][i], "OPTION 2", 0);
			optionIDs[2] = TM_JSONCtrl.GetINT(vRESULT["table1"][i], "OPTION 3", 0);
			float[] optionValues = new float[3];
			optionValues[0] = TM_JSONCtrl.GetFLOAT(vRESULT["table1"][i], "OPTION RATE 1", 0);
			optionValues[1] = TM_JSONCtrl.GetFLOAT(vRESULT["table1"][i], "OPTION RATE 2", 0);
			optionValues[2] = TM_JSONCtrl.GetFLOAT(vRESULT["table1"][i], "OPTION RATE 3", 0);

			TM_ItemData cItemData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, itemID);
			if (null != cItemData)
			{
				curItems[i] = TM_ItemBase.CreateItem<TM_GearItem>(cItemData);
			}
			// An item ID with no chart entry leaves a null slot in curItems, and the array keeps
			// its length, so consumers must expect nulls.
			if (null == curItems[i])
			{
				continue;
			}

			// Each item reads up to three options. An option is skipped when its ID has no chart
			// entry or the copy fails.
			for (int k = 0; k < optionIDs.Length; ++k)
			{
				TM_ItemOptionData cOptionData = TM_GlobalChartMGR.a_inst.GetOption(optionIDs[k]);
				if (null == cOptionData)
				{
					continue;
				}
				TM_ItemOptionBase cItemOptionBase = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(cOptionData, curItems[i].a_vItemData, optionValues[k]);
				if (null == cItemOptionBase)
				{
					continue;
				}
				cItemOptionBase.UpdateSTATs();
				// Options are keyed by stat type, so a second option with the same stat type is
				// dropped.
				if (curItems[i].a_dicItemOptions.ContainsKey(cOptionData.a_eStatType) == false)
				{
					curItems[i].a_dicItemOptions.Add(cOptionData.a_eStatType, cItemOptionBase);
				}
			}
			// Grade and upgrade are set after the options, and UpdateSTATs then recalculates the
			// item with all of them.
			curItems[i].a_eGrade = (TM_ItemGradeType)itemGrade;
			curItems[i].a_iUpgrade = itemLevel;
			curItems[i].UpdateSTATs();
		}

		List<TM_CharSkillBase> curSkills = new List<TM_CharSkillBase>();
		curSkills.Clear();
		//장착 스킬 ID
		for (int i = 0; i < vRESULT["table2"].Count; ++i)
		{
			int skillID = TM_JSONCtrl.GetINT(vRESULT["table2"][i], "SKILL ID", 0);
			byte[] skillLevels = new byte[3];
			skillLevels[0] = TM_JSONCtrl.GetBYTE(vRESULT["table2"][i], "SKILL LEVEL 0", 0);
			skillLevels[1] = TM_JSONCtrl.GetBYTE(vRESULT["table2"][i], "SKILL LEVEL 1", 0);
			skillLevels[2] = TM_JSONCtrl.GetBYTE(vRESULT["table2"][i], "SKILL LEVEL 2", 0);
			TM_CharSkillBase curSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, skillID));
			// Rows whose skill ID gives no skill are skipped, so the skill array can be shorter
			// than table2.
			if (null == curSkill)
			{
				continue;
			}
			if (null != curSkill.a_iSkillLevel)
			{
				// Levels are copied index by index for as many entries as the skill's own
				// a_iSkillLevel array has.
				for (int k = 0; k < curSkill.a_iSkillLevel.Length; ++k)
				{
					curSkill.a_iSkillLevel[k] = skillLevels[k];
				}
			}
			curSkill.UpdateSTATs();
			curSkills.Add(curSkill);
		}
		m_eSTEP = STEP.Completed;
	
        if (vResultDelegate != null)
        {
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(iExp);
			vResultDelegate.parameters[1] = new EventDelegate.Parameter(curClass);
			vResultDelegate.parameters[2] = new EventDelegate.Parameter(curItems);
			vResultDelegate.parameters[3] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_CharSkillBase>(curSkills));
			ExecDelegate(vResultDelegate);
        }
	}

    //길드원 가입 초대 요청
	protected void OnAPI_GUILD_LOAD_INVITE_FRIEND(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		JSONNode GuildInviteFList = vRESULT["table0"];
		if(null == GuildInviteFList || GuildInviteFList.Count <= 0)
		{
			// 친구가 없어 응답이 없다.
			m_eSTEP = STEP.Completed;
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(null);
			ExecDelegate(vResultDelegate);
			return;
		}
		List<TM_GuildUserDATA> vtmpGuidInviteFriendList = new List<TM_GuildUserDATA>();
		for (int i = 0; i < GuildInviteFList.Count; i++)
		{
			TM_GuildUserDATA vNewRank = new TM_GuildUserDATA();
			vNewRank.FromJSON(GuildInviteFList[i]);
			vtmpGuidInviteFriendList.Add(vNewRank);
		}

		m_eSTEP = STEP.Completed;

		// 길드원 가입 요청 유저들 상세정보 요청
		if (null != vtmpGuidInviteFriendList && 0 < vtmpGuidInviteFriendList.Count)
		{
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildUserDATA>(vtmpGuidInviteFriendList));
            // The delegate is handed to the friend info request rather than run here.
            StartCoroutine(DoAPI_GUILD_LOAD_INVITE_FIRENDINFO(vResultDelegate));
		}
	}

	//길드원 가입 초대 요청 친구 정보 리스트 요청
	protected void OnAPI_GUILD_LOAD_INVITE_FRIENDINFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode InviteFriendInfoList = vRESULT["table0"];
		if (0 >= InviteFriendInfoList.Count || vResultDelegate == null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		TM_GuildUserDATA[] vTMPUserDataList = vResultDelegate.parameters[0].value as TM_GuildUserDATA[];
		if (vTMPUserDataList == null || 0 >= vTMPUserDataList.Length)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		// For each reply row the first matching friend wins. Friends with no matching row keep
		// their previous values.
		for (int i = 0; i < InviteFriendInfoList.Count; i++)
		{
			long lTmpID = TM_JSONCtrl.GetLONG(InviteFriendInfoList[i], "Friend No", 0); 
			long lTmpExp = TM_JSONCtrl.GetLONG(InviteFriendInfoList[i], "Exp", 0); 
			TM_ClassType tmpClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(InviteFriendInfoList[i], "Class ID", 0);
			for (int j=0; j < vTMPUserDataList.Length; ++j)
			{
				if(vTMPUserDataList[j].a_lUserNo != lTmpID)
				{
					continue;
				}
				vTMPUserDataList[j].a_lExp = lTmpExp;
				vTMPUserDataList[j].a_eClassType = tmpClassType;
				break;
			}
		}		
        m_eSTEP = STEP.Completed;
	}
	//길드 가입 요청시 유저정보 요청
    protected void OnAPI_GUILD_LOAD_REQUESTUSERINFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode GuildAskInfoList = vRESULT["table0"];
		if (0 >= GuildAskInfoList.Count || vResultDelegate == null)
        {
            m_eSTEP = STEP.Completed;
            return;
        }
		TM_GuildUserDATA[] vTMPUserDataList = vResultDelegate.parameters[0].value as TM_GuildUserDATA[];
		if (vTMPUserDataList == null || 0 >= vTMPUserDataList.Length)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		// A requester with no matching row keeps the experience and class it already had.
		for(int i = 0; i < GuildAskInfoList.Count; i++)
        {
            long lTmpID = TM_JSONCtrl.GetLONG(GuildAskInfoList[i], "Member ID", 0); 
			long lTmpExp = TM_JSONCtrl.GetLONG(GuildAskInfoList[i], "Exp", 0); 
			TM_ClassType tmpClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(GuildAskInfoList[i], m_strClassKEY, 0);
			for (int j=0; j < vTMPUserDataList.Length; ++j)
			{
				if(vTMPUserDataList[j].a_lUserNo != lTmpID)
				{
					continue;
				}
				vTMPUserDataList[j].a_lExp = lTmpExp;
				vTMPUserDataList[j].a_eClassType = tmpClassType;
				break;
			}
        }		
        m_eSTEP = STEP.Completed;
	}
	// EndRegion "길드 전용" - OnAPI_GUILD_XXXXX(jsonNode,...) 
}
