/*=============================================================================*/
//
// 사용자 계정 데이터 변경 컨트롤의 기본형 구현
//
/*=============================================================================*/

using UnityEngine;
using System;
using System.Collections.Generic;
using M4NetLib;
using SimpleJSON;

#if UNITY_EDITOR
using UnityEditor;
#endif

using Random = UnityEngine.Random;

//-----------------------------------------------------------------------------
/**
@brief	계정 데이터 연동 인터페이스가 구현되어 있는 싱글톤 형식의 컴퍼넌트
*/
public partial class TM_AccountCtrl : TM_SimpleComp
{
	//-----------------------------------------------------------------------------
	#region 기본 월드 액션 함수 (Intro - Lobby)
	//-----------------------------------------------------------------------------
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_STAGE_START(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 0
		JSONNode vTable = vRESULT["table0"];
		m_vCHARs[m_btSlotIndex].a_iRevEXP = 0;

		if (vTable != null)
		{
			switch (TM_JSONCtrl.GetINT(vTable[0], "Result", -1))
			{
				case -30:// 어드밴스 포인트 부족
					m_bAPIResultFail = true;
					m_eSTEP = STEP.Wait;
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_advpoint_shortage"), new string[] { "text_key_ui_ok" }, 
													  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, false);
					TM_GameMGR.a_bConsecutivelyFlag = false;
					return;
				case -40:// 골드 부족
					m_bAPIResultFail = true;
					m_eSTEP = STEP.Wait;
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_gold_shortage"), new string[] { "text_key_ui_ok" },
													  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
					return;
				case -60:// 소탕 보급품 부족
					m_bAPIResultFail = true;
					m_eSTEP = STEP.Wait;
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_suppressboost_shortage"), new string[] { "text_key_ui_ok" },
													  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
					return;
			}

			m_vCHARs[m_btSlotIndex].a_iRevEXP = (int)(m_vCHARs[m_btSlotIndex].a_lEXP - TM_JSONCtrl.GetLONG(vTable[0], m_strExpKEY, m_vCHARs[m_btSlotIndex].a_lEXP));
		}

		if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 1
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		// Table 2
		for (int i = 0; i < vRESULT["table2"].Count; ++i)
		{
			byte btTimeIndex = TM_JSONCtrl.GetBYTE(vRESULT["table2"][i], "Time Index", 0);
			byte btGrade = TM_JSONCtrl.GetBYTE(vRESULT["table2"][i], "Item Grade", 0);

			if (m_vCHARs[m_btSlotIndex].a_vStageItemRates.ContainsKey(btTimeIndex))
			{
				m_vCHARs[m_btSlotIndex].a_vStageItemRates[btTimeIndex].Add(btGrade);
			}
			else
			{
				var vNewITEMs = new List<byte>();
				vNewITEMs.Add(btGrade);
				m_vCHARs[m_btSlotIndex].a_vStageItemRates.Add(btTimeIndex, vNewITEMs);
			}
		}

		// Table 3
		if (vRESULT["table3"] != null && vRESULT["table3"].Count > 0)
		{
			m_iUsedBoostGold = TM_JSONCtrl.GetINT(vRESULT["table3"][0], "Used Gold Boost", 0);
			m_iUsedBoostEXP = TM_JSONCtrl.GetINT(vRESULT["table3"][0], "Used Exp Boost", 0);
			m_iUsedBoostItem = TM_JSONCtrl.GetINT(vRESULT["table3"][0], "Used Item Boost", 0);
		}

		// Table 4
		if (vRESULT["table4"] != null && vRESULT["table4"].Count > 0)
		{
			for (int i = 0; i < vRESULT["table4"].Count; ++i)
			{
				int iIDX = TM_JSONCtrl.GetINT(vRESULT["table4"][i], "Index", 0);
				float fRate = TM_JSONCtrl.GetFLOAT(vRESULT["table4"][i], "Rate", 0f);

				if (iIDX < a_fPartyShareRate.Length)
				{
					a_fPartyShareRate[iIDX] = fRate;
				}
			}
		}

		TM_MissionMGR.a_inst.a_iStageStartPrevCharLv = m_vCHARs[m_btSlotIndex].a_iLevel;
			
		m_eSTEP = STEP.Next;
	}
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_SAVE_STAGERESOURCE_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 1
		if (vRESULT["table1"] != null && vRESULT["table1"].Count > 0)
		{
			m_iLevelupMail = TM_JSONCtrl.GetINT(vRESULT["table1"][0], "Levelup Mail", 0);
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;
		}

		m_eSTEP = STEP.Next;
	}
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_STAGE_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		if (!OnAPI_UPATE_RESULT_BAD_USER_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 1
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		// Table 2
		if (vRESULT["table2"] != null && vRESULT["table2"].Count > 0)
		{
			m_vCHARs[m_btSlotIndex].a_lEXP = TM_JSONCtrl.GetLONG(vRESULT["table2"][0], "EXP", m_vCHARs[m_btSlotIndex].a_lEXP);
		}

		Dictionary<TM_MissionConditionType, int> vMissDatas = new Dictionary<TM_MissionConditionType, int>();
		int iStageID = 0;
		// Table 3
		if (vRESULT["table3"].Count > 0)
		{
			iStageID = TM_JSONCtrl.GetINT(vRESULT["table3"][0], m_strStageIDKEY, 0);
			var vDB = m_vCHARs[m_btSlotIndex].GetStageDB(iStageID);
			if (vDB != null)
			{
				vDB.FromJSON(vRESULT["table3"][0]);

				vMissDatas.Add(TM_MissionConditionType.earn_star, m_vCHARs[m_btSlotIndex].GetChapterTotalStarCnt(vDB.a_vStageData.a_iChapter));
				vMissDatas.Add(TM_MissionConditionType.condition_chapter, vDB.a_vStageData.a_iChapter);
				vMissDatas.Add(TM_MissionConditionType.condition_class, m_vCHARs[m_btSlotIndex].a_vClassData.a_iID);

				TM_MissionMGR.a_inst.AddMissionValue(vMissDatas);
			}
		}

		// Table 4
		if (vRESULT["table4"] != null && vRESULT["table4"].Count > 0)
		{
			m_iLevelupMail = TM_JSONCtrl.GetINT(vRESULT["table4"][0], "Levelup Mail", 0);
		}

		TM_TutorialMGR.a_inst.a_vPresentITEM = null;

		// Table 5
		if (vRESULT["table5"] != null && vRESULT["table5"].Count > 0)
		{
			var vChartData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item,
																		   TM_JSONCtrl.GetINT(vRESULT["table5"][0], m_strItemIDKEY, 0));
			var vItem = TM_ItemBase.CreateItem<TM_ItemBase>(vChartData);
			if (vItem != null)
			{
				m_vCHARs[m_btSlotIndex].AddITEM(vItem, false);
				vItem.FromJSON(vRESULT["table5"][0]);

				TM_TutorialMGR.a_inst.a_vPresentITEM = vItem;
			}
		}

		if (vMissDatas.Count > 0)
		{
			vMissDatas.Clear();
		}
		vMissDatas.Add(TM_MissionConditionType.char_levelup, m_vCHARs[m_btSlotIndex].a_iLevel);
		vMissDatas.Add(TM_MissionConditionType.condition_class, m_vCHARs[m_btSlotIndex].a_vClassData.a_iID);

		TM_MissionMGR.a_inst.AddMissionValue(vMissDatas);
		TM_MissionMGR.a_inst.ProgressMission();
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;

		m_eSTEP = STEP.API_STAGE_RESULT_ITEM;
	}
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_STAGE_RESULT_ITEM(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_STAGE_RESULT_ITEM, STEP.API_STAGE_RESULT_ITEM_COMMIT);
	}
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_STAGE_RESULT_ITEM_COMMIT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_STAGE_RESULT_ITEM_COMMIT);

			return;
		}
		if (vRESULT["table0"] == null || TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", -1) != 0)
		{
			RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_STAGE_RESULT_ITEM_COMMIT);

			return;
		}

		TM_ShiftItemMGR.a_inst.ClearCache();
		for (int i = 0; i < vRESULT["table1"].Count; ++i)
		{
			int iSlotIndex = TM_JSONCtrl.GetINT(vRESULT["table1"][i], m_strSlotIndex, m_vCHARs.Length);
			if (iSlotIndex >= m_vCHARs.Length || m_vCHARs[iSlotIndex] == null)
			{
				continue;
			}

			var vChartData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item,
																		   TM_JSONCtrl.GetINT(vRESULT["table1"][i], m_strItemIDKEY, 0));

			var vItem = TM_ItemBase.CreateItem<TM_ItemBase>(vChartData);
			if (vItem != null)
			{
				m_vCHARs[iSlotIndex].AddITEM(vItem, true);
				vItem.FromJSON(vRESULT["table1"][i]);

				TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Grade, M4NetCommon.SHOW_ACTION_TYPE.None, (int)vItem.a_eGrade, vItem);

				for (TM_GearSetType btSetIdx = TM_GearSetType.set_0; (int)btSetIdx < 3; btSetIdx++)
				{
					if (TM_JSONCtrl.GetBYTE(vRESULT["table1"][i], m_strGearSetKEY + (int)btSetIdx, 0) == 1)
					{
						m_vCHARs[iSlotIndex].EquipGEAR(vItem as TM_GearItem, btSetIdx);
					}
				}

				vItem.CreateItemSkill();
				vItem.UpdateSTATs();

				var vStageDB = m_vCHARs[m_btSlotIndex].GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
				if (vStageDB != null)
				{
					TM_MissionMGR.a_inst.AddMissionValue(vItem, vStageDB.a_vStageData.a_eType);
				}
				else
				{
					TM_MissionMGR.a_inst.AddMissionValue(vItem);
				}
				TM_ShiftItemMGR.a_inst.AddShiftITEM(vItem as TM_GearItem);
			}
		}

		m_eSTEP = STEP.Next;
	}
	/**
	@brief
	@param
	*/
	public virtual void OnAPI_INVEN_LEVELUP(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		var vCheckJson = vRESULT["table0"];
		if (vCheckJson != null)
		{
			switch (TM_JSONCtrl.GetINT(vCheckJson[0], "Result", -1))
			{
				case -10:// 인벤토리 슬롯 확장최대 수치 도달
					m_eSTEP = STEP.Wait;
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_inven_levelup_error_max"), new string[] { "text_key_ui_ok" },
													  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
					return;
				case -20:// 오딘 부족
					m_eSTEP = STEP.Wait;
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new string[] { "text_key_ui_ok" },
													  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
					return;
			}
		}

		if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		m_vCHARs[m_btSlotIndex].a_iInvenCountMAX = TM_JSONCtrl.GetINT(vRESULT["table2"][0], "Inven MAX", m_vCHARs[m_btSlotIndex].a_iInvenCountMAX);
		m_vCHARs[m_btSlotIndex].a_iInvenNeedOdin = TM_JSONCtrl.GetINT(vRESULT["table2"][0], "Inven Need Odin", m_vCHARs[m_btSlotIndex].a_iInvenNeedOdin);
		m_vCHARs[m_btSlotIndex].a_iInvenNextCount = TM_JSONCtrl.GetINT(vRESULT["table2"][0], "Inven Next Count", m_vCHARs[m_btSlotIndex].a_iInvenNextCount);

		m_eSTEP = STEP.Next;
	}
	#endregion

	//-----------------------------------------------------------------------------
	#region 길드던전 월드 액션 함수 (Intro - Lobby)
	//-----------------------------------------------------------------------------
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_PVE_STAGE_START(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 0
		JSONNode vTable = vRESULT["table0"];
		m_vCHARs[m_btSlotIndex].a_iRevEXP = 0;

		switch (TM_JSONCtrl.GetINT(vTable[0], "Result", -1))
		{
			case -30:// 던전 입장 키 부족
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_warning_need_key"), new string[] { "text_key_ui_ok" },
												  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
				return;
			case -50:// 오딘 부족
				m_bAPIResultFail = true;
				m_eSTEP = STEP.Wait;
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new string[] { "text_key_ui_ok" },
												  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
				return;
			default:
				m_vCHARs[m_btSlotIndex].a_iRevEXP = (int)(m_vCHARs[m_btSlotIndex].a_lEXP - TM_JSONCtrl.GetLONG(vTable[0], m_strExpKEY, m_vCHARs[m_btSlotIndex].a_lEXP));
				// Table 1 ~ 3 확인
				JSONNode vTable1 = vRESULT["table1"];
				JSONNode vTable2 = vRESULT["table2"];
				JSONNode vTable3 = vRESULT["table3"];
				if (vTable1 == null || vTable1.Count < 1 || vTable2 == null || vTable3 == null)
				{
					RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
					return;
				}

				if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
				{
					return;
				}

				// Table 1
				OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

				// Table 2
				for (int i = 0; i < vRESULT["table2"].Count; ++i)
				{
					TM_ItemBase vItem = TM_ItemBase.CreateItem<TM_ItemBase>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, TM_JSONCtrl.GetINT(vRESULT["table2"][i], m_strItemIDKEY, 0)));
					vItem.FromJSON(vRESULT["table2"][i]);
					if (m_vCHARs[m_btSlotIndex].a_vStageITEMs.ContainsKey(0))
					{
						m_vCHARs[m_btSlotIndex].a_vStageITEMs[0].Add(vItem);
					}
					else
					{
						var vNewITEMs = new List<TM_ItemBase>();
						vNewITEMs.Add(vItem);
						m_vCHARs[m_btSlotIndex].a_vStageITEMs.Add(0, vNewITEMs);
					}
				}

				// Table 3
				for (int i = 0; i < vRESULT["table3"].Count; ++i)
				{
					TM_ShopGoodsType btGoodsType = (TM_ShopGoodsType)TM_JSONCtrl.GetBYTE(vRESULT["table3"][i], "GoodsType", 0);
					int iCount = TM_JSONCtrl.GetINT(vRESULT["table3"][i], m_strResourceCountKEY, 0);

					if (m_vCHARs[m_btSlotIndex].a_vStageAddRewards.ContainsKey(btGoodsType))
					{
						m_vCHARs[m_btSlotIndex].a_vStageAddRewards[btGoodsType].Add(iCount);
					}
					else
					{
						var vAddRewards = new List<int>();
						vAddRewards.Add(iCount);
						m_vCHARs[m_btSlotIndex].a_vStageAddRewards.Add(btGoodsType, vAddRewards);
					}
				}

				m_eSTEP = STEP.Next;
				return;
		}
	}
	/**
	@brief
	@param
	*/
	protected virtual void OnAPI_PVE_STAGE_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		if (!OnAPI_UPATE_RESULT_BAD_USER_CHECK(vRESULT, bERROR, strERROR))
		{
			return;
		}

		// Table 1
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);

		bool bUpdateClearRecord	= false;
		int iFailedBef = 0;
		int iStageID = 0;
		// Table 2
		if (vRESULT["table2"].Count > 0)
		{
			iStageID = TM_JSONCtrl.GetINT(vRESULT["table2"][0], m_strStageIDKEY, 0);
			var vDB = m_vCHARs[m_btSlotIndex].GetStageDB(iStageID);
			if (vDB != null)
			{
				iFailedBef = vDB.a_iFailed;
				vDB.FromJSON(vRESULT["table2"][0]);

				bUpdateClearRecord = iFailedBef == vDB.a_iFailed ? true : false;
			}
		}

		//Table3
		if (vRESULT["table3"].Count > 0)
		{
			OnAPI_ITEM_ADD(vRESULT["table3"], bERROR, strERROR);
		}

		TM_StageDB vCurrDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(iStageID);

		// 미션 
		if (vCurrDB != null && bUpdateClearRecord)
		{
			switch (vCurrDB.a_vStageData.a_eType)
			{
				case TM_StageType.daily:
					TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.daydungeon_complete, 1);
					break;
				case TM_StageType.kaya:
					Dictionary<TM_MissionConditionType, int> vMissDatas = new Dictionary<TM_MissionConditionType, int>();
					vMissDatas.Add(TM_MissionConditionType.kaya_complete, 1);
					vMissDatas.Add(TM_MissionConditionType.condition_stage, vCurrDB.a_vStageData.a_iMission);
					vMissDatas.Add(TM_MissionConditionType.condition_class, m_vCHARs[m_btSlotIndex].a_vClassData.a_iID);
					TM_MissionMGR.a_inst.AddMissionValue(vMissDatas);
					break;
			}
			TM_MissionMGR.a_inst.ProgressMission();
		}

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsePotionCount = 0;
		m_eSTEP = STEP.Next;
	}
	#endregion

	// Protected - Custom Functions
	//-----------------------------------------------------------------------------
	/**
	@brief
	@param
	*/
	protected void OnAPI_RANKING_CHARACTER(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"),
					  STEP.API_RANKING_CHARACTER);
			return;
		}

		if (null == TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		var vMyTable = vRESULT["table0"][0];
		var vListTable = vRESULT["table1"];
		var vTimeTable = vRESULT["table2"];

		if (null == vMyTable || null == vListTable || null == vTimeTable)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		tagRANKINGINFO vMyRank = new tagRANKINGINFO();
		vMyRank.m_iRanking = vMyTable.Count > 0 ? TM_JSONCtrl.GetINT(vMyTable, "iRank", 0) : 0;
		vMyRank.m_strNickName = m_strNickName;
		if (vMyTable.Count > 0)
		{
			vMyRank.m_btClassID = TM_JSONCtrl.GetBYTE(vMyTable, "btClassID", 0);
			vMyRank.m_lEXP = TM_JSONCtrl.GetLONG(vMyTable, m_strExpKEY, 0);
		}

		if (vListTable.Count <= 0)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"),
				new string[] { "text_key_ui_ok" }, null, true);

			m_eSTEP = STEP.Completed;
			return;
		}

		List<tagRANKINGINFO> vNewTotoalRankList = new List<tagRANKINGINFO>();
		for (int i = 0; i < vListTable.Count; ++i)
		{
			tagRANKINGINFO vNewRank = new tagRANKINGINFO();
			vNewRank.m_iRanking = TM_JSONCtrl.GetINT(vListTable[i], "iRank", 0);
			vNewRank.m_strNickName = TM_JSONCtrl.Get(vListTable[i], "strNickName");
			vNewRank.m_btClassID = TM_JSONCtrl.GetBYTE(vListTable[i], "btClassID", 0);
			vNewRank.m_lEXP = TM_JSONCtrl.GetLONG(vListTable[i], m_strExpKEY, 0);
			vNewRank.m_lCharNo = TM_JSONCtrl.GetLONG(vListTable[i], "lCharNo", 0);
			vNewRank.m_btGameDB = TM_JSONCtrl.GetBYTE(vListTable[i], "btGameDB", 0);

			vNewTotoalRankList.Add(vNewRank);
		}

		int iSecond = vTimeTable.Count > 0 ? TM_JSONCtrl.GetINT(vTimeTable[0], "iSecond", 0) : 0;

		TM_TotalRankingCtrl vRankingCtrl = TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL;
		if (null != vRankingCtrl)
		{
			vRankingCtrl.RankCharacterResult(vMyRank, iSecond,
											 TM_Util.ListToArray<tagRANKINGINFO>(vNewTotoalRankList));
		}

		m_eSTEP = STEP.Completed;
	}
	/**
	@brief
	@param
	*/
	protected void OnAPI_RANKING_EQUIPMENT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"),
					  STEP.API_RANKING_EQUIPMENT);

			return;
		}

		var vMyTable = vRESULT["table0"];
		var vListTable = vRESULT["table1"];
		var vTimeTable = vRESULT["table2"];

		tagRANKINGINFO vMyRank = new tagRANKINGINFO();
		TM_TotalRankingCtrl vRankingCtrl = TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL;

		if (null == vMyTable || null == vListTable || null == vTimeTable || null == vRankingCtrl)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		int iSecond = vTimeTable.Count > 0 ? TM_JSONCtrl.GetINT(vTimeTable[0], "iSecond", 0) : 0;
		vMyRank.m_iRanking = vMyTable.Count > 0 ? TM_JSONCtrl.GetINT(vMyTable[0], "iRank", 0) : 0;
		vMyRank.m_strNickName = m_strNickName;
		vMyRank.m_btClassID = (byte)(m_btSlotIndex + 1);
		vMyRank.m_lEXP = m_vCHARs[m_btSlotIndex].a_lEXP;

		List<tagRANKINGINFO> vNewTotoalRankList = new List<tagRANKINGINFO>();
		if (vListTable.Count <= 0)
		{
			if (vRankingCtrl.a_iCurrentPage == 0) // 랭킹이 아예 비었음
			{
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_ranking_renewaling_msg"),
					new string[] { "text_key_ui_ok" }, null, true);

				vRankingCtrl.RankEquipmentResult(vMyRank, iSecond, null);
			}
			else
			{
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_last_page"),
					new string[] { "text_key_ui_ok" }, null, true);
			}

			m_eSTEP = STEP.Completed;
			return;
		}
		for (int i = 0; i < vListTable.Count; ++i)
		{
			tagRANKINGINFO vNewRank = new tagRANKINGINFO();
			vNewRank.m_iRanking = TM_JSONCtrl.GetINT(vListTable[i], "iRank", 0);
			vNewRank.m_strNickName = TM_JSONCtrl.Get(vListTable[i], "strNickName");
			vNewRank.m_btClassID = TM_JSONCtrl.GetBYTE(vListTable[i], "btClassID", 0);
			vNewRank.m_lEXP = TM_JSONCtrl.GetLONG(vListTable[i], m_strExpKEY, 0);
			vNewRank.m_btItemGameDB = TM_JSONCtrl.GetBYTE(vListTable[i], "btGameDB", 0);

			int iItemID = TM_JSONCtrl.GetINT(vListTable[i], "iItemID", 0);
			byte btGrade = TM_JSONCtrl.GetBYTE(vListTable[i], "btGrade", 0);
			byte btLevel = TM_JSONCtrl.GetBYTE(vListTable[i], "btLevel", 0);
			long lItemSN = TM_JSONCtrl.GetLONG(vListTable[i], "lItemNo", 0);

			TM_ItemBase vItem = TM_ItemBase.CreateItem<TM_ItemBase>(
								TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID));
			vItem.a_eGrade = (TM_ItemGradeType)btGrade;
			vItem.a_iUpgrade = btLevel;
			vItem.a_lGUID = lItemSN;
			vItem.UpdateSTATs();

			vNewRank.m_vGearITEM = vItem as TM_GearItem;

			vNewTotoalRankList.Add(vNewRank);
		}

		m_eSTEP = STEP.Completed;
		vRankingCtrl.RankEquipmentResult(vMyRank, iSecond, TM_Util.ListToArray<tagRANKINGINFO>(vNewTotoalRankList));
	}
	/**
	@brief
	@param
	*/
	protected void OnAPI_ITEM_INFO(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryLOAD(Localization.Get("text_key_error_connect"),
					  STEP.API_ITEM_INFO);

			return;
		}

		var vItemTable = vRESULT["table0"];

		if (vItemTable == null || vItemTable.Count <= 0)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_rank_item_cant_get_info"),
				new string[] { "text_key_ui_ok" }, null, true);

			m_eSTEP = STEP.Completed;
			return;
		}

		int iItemID = TM_JSONCtrl.GetINT(vItemTable[0], m_strItemIDKEY, 0);

		TM_GearItem vNewItem = TM_ItemBase.CreateItem<TM_GearItem>(
							   TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID));

		if (null == vNewItem)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		vNewItem.Parse(vItemTable[0]);

		GameObject vCloneUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_item_rank_user_item",
			TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);

		if (null == vCloneUI)
		{
			m_eSTEP = STEP.Completed;
			return;
		}

		TM_UserItemInfoCtrl vNewCtrl = vCloneUI.GetComponent<TM_UserItemInfoCtrl>();
		if (null == vNewCtrl)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vCloneUI);

			m_eSTEP = STEP.Completed;
			return;
		}

		vNewCtrl.ResetItemInfo(vNewItem);
		TM_UIBase.a_vCurrentUI.a_vUserItemInfo = vNewCtrl;

		m_eSTEP = STEP.Completed;
	}
}
