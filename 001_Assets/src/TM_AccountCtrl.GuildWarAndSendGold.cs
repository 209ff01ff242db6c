/*
 * Applies server responses for guild territory war, plunder, guild skills, gold-sending targets,
 * buffs and the arena champion to client state. Each handler first checks the response, either
 * through OnAPI_UPATE_WWWRESULT_CHECK or inline with RetryLOAD for its own STEP. It then reads the
 * numbered "tableN" arrays and writes them into the shared territory map data, the current
 * character slot, the buff manager or the current UI. On most paths it sets m_eSTEP to Completed
 * so the caller's step loop moves on, or to Wait while a message box waits for ResetStepSkip.
 * Handlers given an EventDelegate put results into its parameters and run it, or pass it on to a
 * coroutine that issues a follow-up request.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public partial class TM_AccountCtrl : TM_SimpleComp
{
	/// <summary>
	/// Rebuilds the static territory map list from four tables: occupation (table0), this guild's
	/// point and rank (table1), weekly reset seconds (table2) and enable flags (table3). The
	/// delegate receives the enabled map entries as an array in parameter 0.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_TERRITORYINFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vTable0 = vRESULT["table0"];
		// Without a delegate none of the tables are applied, and the map data keeps its previous
		// values.
		if(vResultDelegate==null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		
		// 영지 점령정보
		foreach (TM_GuildTerritoryMapData vMapData in TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA)
			vMapData.a_vOccupyDATA = null;

		// Occupation was cleared just above, so a territory missing from table0 ends up with null.
		// Each row is matched by territory ID, and the first match wins.
		for (int i = 0; i < vTable0.Count; ++i)
		{
			TM_GuildTerritoryOccupyDATA vDATA = new TM_GuildTerritoryOccupyDATA();
			vDATA.FromJSON(vTable0[i]);

			foreach (TM_GuildTerritoryMapData vMapData in TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA)
			{
				if(vMapData.a_iID!=vDATA.a_btTerritoryID)
					continue;
				
				vMapData.a_vOccupyDATA = vDATA;
				break;
			}
		}

		// 영지별 우리 길드 순위
		JSONNode vTable1 = vRESULT["table1"];

		for (int i = 0; i < vTable1.Count; ++i)
		{
			byte btTerritory	= TM_JSONCtrl.GetBYTE(vTable1[i], "Territory",	0);
			int iPoint			= TM_JSONCtrl.GetINT(vTable1[i], "Point",		0);
			int iRank			= TM_JSONCtrl.GetINT(vTable1[i], "Rank",		0);

			int iUpperPoint		= -1;
			int iUpperRank		= -1;
			// The gap to the next guild up is only filled in below first place. Example: Rank 3,
			// Point 500, UpperPoint 620 gives iUpperPoint 120 and iUpperRank 2. Rank 1 or 0 leaves
			// both at -1. Abs makes the order of the two points irrelevant.
			if(1 < iRank)
			{
				iUpperPoint		= System.Math.Abs(TM_JSONCtrl.GetINT(vTable1[i], "UpperPoint", 0) - iPoint);
				iUpperRank		= iRank - 1;
			}

			foreach (TM_GuildTerritoryMapData vMapData in TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA)
			{
				if(vMapData.a_iID!=btTerritory)
					continue;
				
				vMapData.a_lMyGuildTerritoryPoint = iPoint;
				vMapData.a_iMyGuildPosition = iRank;
				vMapData.a_lUpperTerritoryPoint = iUpperPoint;
				vMapData.a_iUpperPosition = iUpperRank;
				break;
			}
		}

		// 영지 리셋 시간, 영지별 활성화 정보
		JSONNode vTable2 = vRESULT["table2"];
		JSONNode vTable3 = vRESULT["table3"];

		// Row 0 of table2 sets m_iTerritoryWeeklyTime, the same field the ranking handler fills.
		m_iTerritoryWeeklyTime = TM_JSONCtrl.GetINT(vTable2[0], "iSecond", 0);

		List<TM_GuildTerritoryMapData> vEneableMapDatas = new List<TM_GuildTerritoryMapData>();
		for (int i = 0; i < vTable3.Count; ++i)
		{
			int iTerritoryID		= (int)TM_JSONCtrl.GetBYTE(vTable3[i], "Territory",	0);
			// Any Enable byte above zero counts as enabled. Territories absent from table3 keep
			// their earlier a_bEnable value.
			bool bEnable			= TM_JSONCtrl.GetBYTE(vTable3[i], "Enable",			0)<=0?false:true;

			foreach (TM_GuildTerritoryMapData vMapData in TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA)
			{
				if(vMapData.a_iID!=iTerritoryID)
					continue;

				vMapData.a_bEnable = bEnable;

				if(bEnable)
					vEneableMapDatas.Add(vMapData);

				break;
			}
		}
		
		m_eSTEP = STEP.Completed;

		// When no territory is enabled, the step still completes but the delegate is never run.
		if(vEneableMapDatas.Count>0)
		{
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildTerritoryMapData>(vEneableMapDatas));
			ExecDelegate(vResultDelegate);
		}
	}

	/// <summary>
	/// Handles one page of territory guild rankings. Row 0 of table0 holds the requested page,
	/// table1 holds the ranking rows and table2 holds the weekly seconds. The delegate gets the
	/// ranking array, the page and the seconds in parameters 0 to 2.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_TERRITORYRANK(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vTable0 = vRESULT["table0"];
		// If table0 is empty or there is no delegate, the step completes with no callback.
		if(0>=vTable0.Count || vResultDelegate==null)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		
		int iRequestPage = TM_JSONCtrl.GetINT(vTable0[0], "Page", 0);

		JSONNode vTable1 = vRESULT["table1"];
		// A page with no rows or more than 20 rows runs the delegate with whatever parameters it
		// already held; no ranking array is set.
		if(0>=vTable1.Count || vTable1.Count > 20)
		{
			m_eSTEP = STEP.Completed;
			ExecDelegate(vResultDelegate);
			return;
		}
		
		List<TM_GuildTerritoryRankingDATA> vRankingDatas = new List<TM_GuildTerritoryRankingDATA>();
		for (int i = 0; i < vTable1.Count; ++i)
		{
			TM_GuildTerritoryRankingDATA vDATA = new TM_GuildTerritoryRankingDATA();
			vDATA.FromJSON(vTable1[i]);
			vRankingDatas.Add(vDATA);
		}

		JSONNode vTable2 = vRESULT["table2"];
		// Without weekly time the parsed rankings are dropped, and the delegate runs with its old
		// parameters.
		if(0>=vTable2.Count)
		{
			m_eSTEP = STEP.Completed;
			ExecDelegate(vResultDelegate);
			return;
		}
	
		JSONNode vCurrentWeekSecond = vTable2[0];
		m_iTerritoryWeeklyTime = TM_JSONCtrl.GetINT(vCurrentWeekSecond, "iSecond", 0);

		m_eSTEP = STEP.Completed;
		
		// table1 had between 1 and 20 rows, so the list holds that many entries at this point.
		if(0<vRankingDatas.Count)
		{
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildTerritoryRankingDATA>(vRankingDatas));
			vResultDelegate.parameters[1] = new EventDelegate.Parameter(iRequestPage);
			vResultDelegate.parameters[2] = new EventDelegate.Parameter(m_iTerritoryWeeklyTime);
	
			ExecDelegate(vResultDelegate);
		}
	}

	/// <summary>
	/// Handles member rankings for the territory war. Without a delegate nothing is parsed, and
	/// m_eSTEP keeps its current value. An empty table runs the delegate at once.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_TERRIMEMBERRANK(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) || vResultDelegate==null)
			return;

		JSONNode vTable0 = vRESULT["table0"];
		if(0>=vTable0.Count)
		{
			m_eSTEP = STEP.Completed;
			ExecDelegate(vResultDelegate);
			return;
		}
		
		List<TM_GuildTerriRankMemberData> vRankingDatas = new List<TM_GuildTerriRankMemberData>();
		for (int i = 0; i < vTable0.Count; ++i)
		{
			TM_GuildTerriRankMemberData vDATA = new TM_GuildTerriRankMemberData();
			vDATA.FromJSON(vTable0[i]);
			vRankingDatas.Add(vDATA);
		}
		
		m_eSTEP = STEP.Completed;

		if(0<vRankingDatas.Count)
		{
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildTerriRankMemberData>(vRankingDatas));

			// The member array stays in parameter 0 while the delegate is passed on to the
			// member-info request for the player's own guild, so the callback runs only after that
			// second request.
			StartCoroutine(DoAPI_GUILD_LOAD_MEMBERINFO(m_vGuildPersonalInfo.a_iGuildNo, vResultDelegate));
		}
	}

	/// <summary>
	/// Merges defense records (table0) and offense records (table1) into one list, tagged through
	/// m_eType, with defense entries first. If table0 is missing, the delegate runs with its old
	/// parameters; if table1 is missing, the delegate gets the defense entries only.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_PLUNDERRESULT(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResultDelegate)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) || vResultDelegate==null)
			return;

		var table0 = vRESULT["table0"];
		if(table0==null)
		{
			m_eSTEP = STEP.Completed;
			ExecDelegate(vResultDelegate);
			return;
		}
		List<TM_GuildTerriPlunderResultData> list = new List<TM_GuildTerriPlunderResultData>();

		for (int i = 0; i < table0.Count; ++i)
		{
			var data = new TM_GuildTerriPlunderResultData();
			data.FromJSON(table0[i]);
			data.m_eType = TM_GuildTerriPlunderType.Defense;
			list.Add(data);
		}

		var table1 = vRESULT["table1"];
		if(table1==null)
		{
			m_eSTEP = STEP.Completed;
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildTerriPlunderResultData>(list));
			ExecDelegate(vResultDelegate);
			return;
		}

		for (int i = 0; i < table1.Count; ++i)
		{
			var data = new TM_GuildTerriPlunderResultData();
			data.FromJSON(table1[i]);
			data.m_eType = TM_GuildTerriPlunderType.Offense;
			list.Add(data);
		}

		m_eSTEP = STEP.Completed;
		vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildTerriPlunderResultData>(list));
		ExecDelegate(vResultDelegate);
	}
	protected void OnAPI_GUILD_SAVE_INFORMATION(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vTable0 = vRESULT["table0"][0];
		// Casting to object makes this a reference null check and bypasses any == overload on
		// JSONNode.
		if(null==(object)vTable0)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vTable0, "Result", 0);
		// Result 0 completes the step. Codes -1 and -2 show a guild error text and return without
		// completing the step. Any other nonzero code sets the fail flag, and the step still
		// completes.
		if(0!=iResult)
		{
			m_bAPIResultFail = true;

			switch(iResult)
			{
			case -1:
				OnGuildErrorMessage("text_key_ui_guild_error_001");
				return;
				
			case -2:
				OnGuildErrorMessage("text_key_ui_guild_error_002");
				return;
			}
		}

		m_eSTEP = STEP.Completed;
	}

	/// <summary>
	/// Handles the start of a territory battle. Table0's Result is checked before the generic
	/// result check, so codes -101 and -102 get their own localized message box. That box sets the
	/// step to Wait, and its OK button calls ResetStepSkip. On success it applies resources
	/// (table1), pickup rewards (table2) and items (table3) to the current character slot.
	/// </summary>
	protected void OnAPI_GUILD_TERRITORY_JOIN(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(false == OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		var table0 = vRESULT["table0"];
		if(table0!=null)
		{
			// A missing Result reads as -1, which matches no case and falls through to the generic
			// check.
			switch(TM_JSONCtrl.GetINT(table0[0], "Result", -1))
			{
			case -101:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;

				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_odin"), new string[]{"text_key_ui_ok"}, 
					new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
				
			case -102:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[]{"text_key_ui_ok"}, 
					new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
			}
		}


		if(!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		JSONNode vPickUpReward = vRESULT["table2"];
		for (int i=0; vPickUpReward.Count > i; ++i)
		{
			TM_ShopGoodsType eGoodsType = (TM_ShopGoodsType)TM_JSONCtrl.GetBYTE(vPickUpReward[i], "GoodsType", 0);
			// Reward rows use the shared m_strResourceCountKEY field as the key for the amount.
			int nRewardValue = TM_JSONCtrl.GetINT(vPickUpReward[i], m_strResourceCountKEY, 0);

			// Values for a goods type already in the dictionary are appended, not summed. Two rows
			// of one type with values 5 and 7 give the list [5, 7].
			if(m_vCHARs[m_btSlotIndex].a_vStageAddRewards.ContainsKey(eGoodsType))
				m_vCHARs[m_btSlotIndex].a_vStageAddRewards[eGoodsType].Add(nRewardValue);
			else
			{
				List<int> vRewards = new List<int>();
				vRewards.Add(nRewardValue);
				m_vCHARs[m_btSlotIndex].a_vStageAddRewards.Add(eGoodsType, vRewards);
			}
		}

		JSONNode vItems = vRESULT["table3"];
		
		for (int i=0; i<vItems.Count; ++i)
		{
			
			// Each item is created from the Item chart entry for its ID, then filled from the
			// row's own fields.
			TM_ItemBase item = TM_ItemBase.CreateItem<TM_ItemBase>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, TM_JSONCtrl.GetINT(vItems[i], m_strItemIDKEY, 0)));
			item.FromJSON(vItems[i]);
			
			// Every item from this response is stored under key 0.
			if(m_vCHARs[m_btSlotIndex].a_vStageITEMs.ContainsKey(0))
				m_vCHARs[m_btSlotIndex].a_vStageITEMs[0].Add(item);
			else
			{
				List<TM_ItemBase> vItemList = new List<TM_ItemBase>();
				vItemList.Add(item);
				m_vCHARs[m_btSlotIndex].a_vStageITEMs.Add(0, vItemList);
			}
				
		}
		
		m_eSTEP = STEP.Completed;
	}

	/// <summary>
	/// Handles the territory battle result. Only -102 gets a special message box. Success applies
	/// resources, adds items when table2 has rows, advances missions and clears the account
	/// controller's potion-use count.
	/// </summary>
	protected void OnAPI_GUILD_TERRITORY_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(false == OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		var table0 = vRESULT["table0"];
		if(table0!=null)
		{
			switch(TM_JSONCtrl.GetINT(table0[0], "Result", -1))
			{
			case -102:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[]{"text_key_ui_ok"}, 
					new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
			}
		}

		if(!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);
		
		if(0 < vRESULT["table2"].Count)
			OnAPI_ITEM_ADD(vRESULT["table2"], bERROR, strERROR);

		TM_MissionMGR.a_inst.ProgressMission();

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;

		m_eSTEP = STEP.Completed;
	}
	
	/// <summary>
	/// Handles the start of a plunder. It follows the territory-join flow, with the same -101/-102
	/// message boxes and pickup-reward merge, but reads no item table.
	/// </summary>
	protected void OnAPI_GUILD_PLUNDER_START(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		var table0 = vRESULT["table0"];
		if(table0!=null)
		{
			switch(TM_JSONCtrl.GetINT(table0[0], "Result", -1))
			{
			case -101:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_odin"), new string[]{"text_key_ui_ok"}, 
				                                  new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
				
			case -102:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[]{"text_key_ui_ok"}, 
				                                  new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
			}
		}


		if(!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);
		
		JSONNode vPickUpReward = vRESULT["table2"];
		for (int i=0; vPickUpReward.Count > i; ++i)
		{
			TM_ShopGoodsType eGoodsType = (TM_ShopGoodsType)TM_JSONCtrl.GetBYTE(vPickUpReward[i], "GoodsType", 0);
			int nRewardValue = TM_JSONCtrl.GetINT(vPickUpReward[i], m_strResourceCountKEY, 0);

			if(m_vCHARs[m_btSlotIndex].a_vStageAddRewards.ContainsKey(eGoodsType))
				m_vCHARs[m_btSlotIndex].a_vStageAddRewards[eGoodsType].Add(nRewardValue);
			else
			{
				List<int> vRewards = new List<int>();
				vRewards.Add(nRewardValue);
				m_vCHARs[m_btSlotIndex].a_vStageAddRewards.Add(eGoodsType, vRewards);
			}
		}
		
		m_eSTEP = STEP.Completed;
	}
	/// <summary>
	/// Handles the plunder result. It applies resources from table1 and clears the potion-use
	/// count, as the territory result handler does, but adds no items and advances no missions.
	/// </summary>
	protected void OnAPI_GUILD_PLUNDER_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if(false == OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		var table0 = vRESULT["table0"];
		if(table0!=null)
		{
			switch(TM_JSONCtrl.GetINT(table0[0], "Result", -1))
			{
			case -102:
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[]{"text_key_ui_ok"}, 
				                                  new EventDelegate[][]{new EventDelegate[]{CreateEventDelegate(this, "ResetStepSkip")}}, true);
				
				return;
			}
		}

		if(!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
			return;
		
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);
		
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;
		
		m_eSTEP = STEP.Completed;
	}
	/// <summary>
	/// Builds the guild skills, with each level computed from iHonor. lGuildNo holds the guild
	/// number of the last row read. The array is stored only when that number equals iGuildNo;
	/// otherwise the delegate runs with its earlier parameter 0.
	/// </summary>
	protected void OnAPI_GUILD_LOAD_SKILL(JSONNode vRESULT, bool bERROR, string strERROR, int iGuildNo, int iHonor, EventDelegate vResultDelegate)
	{
		if(false == OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vLearnedSkill = vRESULT["table0"];
		if((object)null==vLearnedSkill)
		{
			m_eSTEP = STEP.Completed;
			return;
		}
		
		List<TM_GuildSkill> vSkills = new List<TM_GuildSkill>();
		int lGuildNo = 0;
		for(int i=0; vLearnedSkill.Count>i; ++i)
		{
			TM_GuildSkill data = new TM_GuildSkill();
			data.FromJSON(vLearnedSkill[i]);
			data.CalcSkillLevel(iHonor);

			lGuildNo = data.a_iGuildNo;
			
			vSkills.Add(data);
		}

		// With an empty table0, lGuildNo stays 0, so the skills are stored only when iGuildNo is
		// 0.
		if(iGuildNo == lGuildNo)
			vResultDelegate.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray<TM_GuildSkill>(vSkills));
		
		m_eSTEP = STEP.Completed;

		if(null!=vResultDelegate)
			ExecDelegate(vResultDelegate);
	}

	/// <summary>
	/// Loads the candidates for sending gold. A transport failure or a non-success "result" goes to
	/// RetryLOAD for this step. The friend array goes into parameter 0, and the distinct game DB
	/// numbers go with the delegate to UpdateSendGoldTargetInfo.
	/// </summary>
	protected void OnAPI_LOAD_SENDGOLD_TARGETS(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int)TM_SVR_ERROR.Success)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_SENDGOLD_TARGETS);
			return;
		}
		
		JSONNode vCharacterList = vRESULT["table0"];
		if((object)null==vCharacterList)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		List<int> vGameDBs = new List<int>();
		List<TM_FriendRequestResponse> vFriends = new List<TM_FriendRequestResponse>();

		for (int i=0; i< vCharacterList.Count; ++i)
		{

			TM_FriendRequestResponse cfriend = new TM_FriendRequestResponse();
			cfriend.FromJSON(vCharacterList[i]);

			vFriends.Add(cfriend);

			// Each DB number is kept once. Rows with DBs 1, 2, 1 give [1, 2].
			if(false==vGameDBs.Contains(cfriend.a_iGameDB))
			{
				vGameDBs.Add(cfriend.a_iGameDB);
			}
		}

		m_eSTEP = STEP.Completed;

		vResponse.parameters[0] = new EventDelegate.Parameter (TM_Util.ListToArray<TM_FriendRequestResponse> (vFriends));
		StartCoroutine(UpdateSendGoldTargetInfo(vGameDBs, vResponse));
	}

	/// <summary>
	/// Fills in Exp and class on the friend array held in the delegate's parameter 0. For each row,
	/// the scan stops at the first friend whose CanUpdateTailInfo returns true.
	/// </summary>
	protected void OnAPI_LOAD_SENDGOLD_TARGET_INFO(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse) {
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR)) {
			return;
		}

		JSONNode vTable0 = vRESULT["table0"];
		if ((object)null==vTable0) {
			m_eSTEP = STEP.Completed;
			ExecDelegate(vResponse);
			return;
		}

		// The as cast gives null if parameter 0 holds anything other than a friend array.
		TM_FriendRequestResponse[] vFriends = vResponse.parameters[0].value as TM_FriendRequestResponse[];

		for (int i=0; i< vTable0.Count; ++i) {
			long lUserID = TM_JSONCtrl.GetLONG(vTable0[i], "Friend No", 0);
			long lExp = TM_JSONCtrl.GetLONG(vTable0[i], "Exp", 0);
			TM_ClassType eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(vTable0[i], m_strClassKEY, 0);

			for(int j = 0; j < vFriends.Length; ++j) {
				if (vFriends[j].CanUpdateTailInfo(lUserID, lExp, eClassType)) {
					break;
				}
			}
		}
		ExecDelegate(vResponse);
	}

	/// <summary>
	/// Searches for a gold target by name. An Account No of 0 or less shows a not-found message.
	/// </summary>
	protected void OnAPI_LOAD_SENDGOLD_TARGET_SEARCH(JSONNode vRESULT, bool bERROR, string strERROR, int iRequestGameDB, string strUserName, EventDelegate vResponse)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int)TM_SVR_ERROR.Success)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_SENDGOLD_TARGET_SEARCH);
			return;
		}

		JSONNode vTable0 = vRESULT["table0"];
		if((object)null==vTable0)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		long lAccountNo = TM_JSONCtrl.GetLONG(vTable0[0], "Account No", 0);
		if (0 >= lAccountNo) {
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_not_found_friend"), new string[]{"text_key_ui_ok"}, null, true);
			m_eSTEP = STEP.Completed;
			return;
		}

		int iGameDB = TM_JSONCtrl.GetINT(vTable0[0], m_strGameDBKEY, 0);
		// When the server reports a different game DB, the same API is sent again to that DB with
		// this method as the callback. Parameters 3 to 5 line up with iRequestGameDB, strUserName
		// and vResponse in this signature. Example: a request to DB 1 answered with DB 3 is resent
		// to DB 3, and the next answer naming DB 3 builds the result.
		if (iRequestGameDB != iGameDB) {
			EventDelegate vNextStepDelegate = CreateEventDelegate(this, "OnAPI_LOAD_SENDGOLD_TARGET_SEARCH");

			vNextStepDelegate.parameters[3] = new EventDelegate.Parameter(iGameDB);
			vNextStepDelegate.parameters[4] = new EventDelegate.Parameter(strUserName);
			vNextStepDelegate.parameters[5] = new EventDelegate.Parameter(vResponse);

			StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_load_sendgold_target_search, vNextStepDelegate, iGameDB.ToString(), strUserName));
			return;
		}
		
		TM_FriendRequestResponse friend = new TM_FriendRequestResponse();

		friend.a_lUserID		= lAccountNo;
		friend.a_iGameDB		= iGameDB;
		// strUserName goes to the resent request unchanged. Only the stored record gets the
		// unescaped form.
		friend.a_strUserName 	= WWW.UnEscapeURL(strUserName);
		friend.a_lExp 			= TM_JSONCtrl.GetLONG(vTable0[0], "EXP", 0);
		friend.a_eClassType 	= (TM_ClassType)TM_JSONCtrl.GetBYTE(vTable0[0], m_strClassKEY, 0);
		friend.a_iLoginDate		= TM_JSONCtrl.GetINT(vTable0[0], "Login Date", 0);
		
		m_eSTEP = STEP.Completed;

		vResponse.parameters [0] = new EventDelegate.Parameter (new TM_FriendRequestResponse[] { friend });
		ExecDelegate(vResponse);
	}

	/// <summary>
	/// Applies each buff row with action 1 and its remaining seconds. An empty or missing table0
	/// sets the fail flag.
	/// </summary>
	protected void OnAPI_LOAD_BUFF(JSONNode vRESULT, bool bERROR, string strERROR) {
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int)TM_SVR_ERROR.Success) {
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_BUFF);
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vRESULT, "result", 0);
		if (0 != iResult) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		JSONNode vTable0 = vRESULT["table0"];
		if (vTable0 == null || vTable0.Count == 0) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		for(int i = 0; i < vTable0.Count; ++i) {
			TM_BuffType eBuffType	 = (TM_BuffType)TM_JSONCtrl.GetINT(vTable0[i], "BuffID", 0);
			int iSec				 = TM_JSONCtrl.GetINT(vTable0[i], "Second", 0);
			TM_BuffMGR.a_inst.BuffMgr(eBuffType, 1, iSec);
		}

		m_eSTEP = STEP.Completed;
	}

	protected void OnAPI_SAVE_BUFF(JSONNode vRESULT, bool bERROR, string strERROR) {
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int) TM_SVR_ERROR.Success) {
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_SAVE_BUFF);
			return;
		}

		JSONNode vBuff = vRESULT["table0"][0];
		if (vBuff == null || vBuff.Count < 0) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vBuff, "Result", 0);
		if (iResult != 0) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		int iAction = TM_JSONCtrl.GetINT(vBuff, "Action", 0);
		TM_BuffType eBuffType = (TM_BuffType)TM_JSONCtrl.GetINT(vBuff, "BuffID", 0);
		// Seconds are read only when Action is 1. Any other action passes 0 to BuffMgr.
		int iSec = iAction == 1 ? TM_JSONCtrl.GetINT(vBuff, "Buff Time", 0) : 0;

		TM_BuffMGR.a_inst.BuffMgr(eBuffType, iAction, iSec);

		m_eSTEP = STEP.Completed;
	}


	/// <summary>
	/// Needs the current UI to be a TM_SquareUI with a champion controller. That controller parses
	/// the header row, and a false return sets the fail flag.
	/// </summary>
	protected void OnAPI_LOAD_ARENA_CHAMPION(JSONNode vRESULT, bool bERROR, string strERROR) {
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int) TM_SVR_ERROR.Success) {
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ARENA_CHAMPION);
			return;
		}

		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

		if (vSquareUI == null || vSquareUI.a_vChampionCTRL == null) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		if (!vSquareUI.a_vChampionCTRL.ParseHeader(vRESULT["table0"][0])) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		m_eSTEP = STEP.Completed;
	}


	/// <summary>
	/// Passes the whole response to the champion controller's ParseRemain. On success the fail flag
	/// is cleared explicitly before the step completes.
	/// </summary>
	protected void OnAPI_LOAD_ARENA_CHAMPION_INFO(JSONNode vRESULT, bool bERROR, string strERROR) {
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != (int) TM_SVR_ERROR.Success) {
			RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ARENA_CHAMPION_INFO);
			return;
		}

		TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;

		if (vSquareUI == null || vSquareUI.a_vChampionCTRL == null) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		if (!vSquareUI.a_vChampionCTRL.ParseRemain(vRESULT)) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}

		m_bAPIResultFail = false;
		m_eSTEP = STEP.Completed;
	}

	protected void OnAPI_SEND_GOLD(JSONNode vRESULT, bool bERROR, string strERROR) {
		if(false==OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		JSONNode vTable0 = vRESULT["table0"];
		if (vTable0==null) {
			m_eSTEP = STEP.Completed;
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vTable0[0], "Result", 0);
		// A nonzero Result sets the fail flag and skips the resource update. Only a 0 Result
		// applies the table1 resources.
		if (0 != iResult) {
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Completed;
			return;
		}
		
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		m_eSTEP = STEP.Completed;
	}
}
