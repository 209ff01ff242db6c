/*
 * Exposes account fields and a per-type resource table, recharges timed resources from elapsed
 * server time, and checks and applies web API answers. Answer handling is a chain:
 * OnAPI_UPATE_WWWRESULT_CHECK tests the transport and the top-level "result". The RESULT checks
 * then test table0[0].Result, and the item, mission and skill handlers apply rows to the character
 * DB. Failure paths park m_eSTEP at Wait and open a message box. Its buttons move m_eSTEP back
 * through ResetSTEP or finish it through ResetStepSkip, which also sets the shared
 * m_bAPIResultFail flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;

// 계정 접근자, 재화 조회, API 결과 검사/반영, 재시도 메시지
public partial class TM_AccountCtrl : TM_SimpleComp
{
	#region Account

	public long						a_lSerialNO				{ get { return m_lSerialNO; } }
	public string					a_strNickName			{ get { return m_strNickName; } }
	public string					a_strAccountID			{ get { return m_strAccountID; } set { m_strAccountID = value; } }
	public TM_AccountType			a_eAccountType			{ get { return m_eAccountType; } set { m_eAccountType = value; } }
	public TM_InventoryIconType		a_eInventoryIconType	{ get { return m_eInventoryIconType; } set { m_eInventoryIconType = value; } }
	public TM_MissionCategoryType	a_eMissionDirect		{ get { return m_eMissionDirect; } set { m_eMissionDirect = value; } }
	public bool						a_bMissionArchive		{ get { return m_bMissionArchive; } set { m_bMissionArchive = value; } }

	public int		a_iUsedBoostGold		{ get { return m_iUsedBoostGold; } }
	public int		a_iUsedBoostEXP			{ get { return m_iUsedBoostEXP; } }
	public int		a_iUsedBoostItem		{ get { return m_iUsedBoostItem; } }
	public int		a_iUsePotionCount		{ get { return m_iUsePotionCount; } set { m_iUsePotionCount = value; } }

	#endregion Account

	#region Resource

	/// <summary>
	/// Getters read through GetResources, so an absent type reads 0. Setters write straight into
	/// m_vResources and create the key on first set.
	/// </summary>
	public long		a_lGold					{ get { return GetResources(TM_ResourceType.gold); } set { m_vResources[TM_ResourceType.gold] = value; } }
	public long		a_lOdin					{ get { return GetResources(TM_ResourceType.odin); } }
	public long		a_lFame					{ get { return GetResources(TM_ResourceType.fame); } }
	public long		a_lAdventurePoint		{ get { return GetResources(TM_ResourceType.adv_point); } }
	public long		a_lSuppressionPoint		{ get { return GetResources(TM_ResourceType.supp_point); } }
	/// <summary>
	/// The int properties cast the stored long, so a stored value above int.MaxValue does not
	/// survive the cast.
	/// </summary>
	public int		a_iFriendshipPoint		{ get { return (int)GetResources(TM_ResourceType.friendship); } set { m_vResources[TM_ResourceType.friendship] = value; } }
	public int		a_iHPPotion				{ get { return (int)GetResources(TM_ResourceType.hp_potion); } set { m_vResources[TM_ResourceType.hp_potion] = value; } }
	public int		a_iBoostGOLDPoint		{ get { return (int)GetResources(TM_ResourceType.gold_boost); } }
	public int		a_iBoostEXPPoint		{ get { return (int)GetResources(TM_ResourceType.exp_boost); } }
	public int		a_iBoostITEMPoint		{ get { return (int)GetResources(TM_ResourceType.item_boost); } }
	public int		a_iBoostSUPPRESSIONPoint{ get { return (int)GetResources(TM_ResourceType.suppress_boost); } }

	public long GetResources(TM_ResourceType eType)
	{
		long lValue;
		// A type with no entry counts as 0.
		return m_vResources.TryGetValue(eType, out lValue) ? lValue : 0;
	}

	/// <summary>
	/// Maps by offset: mineral value n reads the resource n places after fire_halcon, so both enums
	/// must keep the same order.
	/// </summary>
	public int GetMineral(TM_MineralType eType)			{ return (int)GetResources(TM_ResourceType.fire_halcon + (int)eType); }
	/// <summary>
	/// Offsets from TM_BoostType.Gold: Gold reads gold_boost, and each later boost member reads the
	/// next resource after it.
	/// </summary>
	public int GetBoost(TM_BoostType eType)				{ return (int)GetResources(TM_ResourceType.gold_boost + ((int)eType - (int)TM_BoostType.Gold)); }
	/// <summary>
	/// Key value n reads the resource n places after daily_key, in the same way as GetMineral.
	/// </summary>
	public int GetKey(TM_KeyType eType)					{ return (int)GetResources(TM_ResourceType.daily_key + (int)eType); }

	public int GetElementalHalcon(TM_ElementType eType)
	{
		// Same offset rule as GetMineral, but element values below Fire or at or above Count
		// return 0 instead of reading a neighbouring resource.
		return (eType < TM_ElementType.Fire || eType >= TM_ElementType.Count) ? 0 : (int)GetResources(TM_ResourceType.fire_halcon + (int)eType);
	}

	// 마지막 충전 시각
	public DateTime GetResourceChargeTime(TM_ResourceType eType)
	{
		DateTime dtTime;
		// With no recorded time this returns the current server time, so ChargeResource sees zero
		// elapsed periods and charges nothing.
		return m_vKeyChargeTime.TryGetValue(eType, out dtTime) ? dtTime : GetServerDateNow();
	}

	// 충전 주기가 지난 만큼 최대치까지 충전
	public void ChargeResource(TM_ResourceType eType)
	{
		TM_ResourceData vData = TM_ResourceData.GetData(eType);
		// Skipped when there is no chart data, no charge period, or the resource is already at its
		// maximum.
		if (vData == null || vData.a_iChargeTime <= 0 || GetResources(eType) >= vData.a_iCountMAX)
			return;

		DateTime dtCharge = GetResourceChargeTime(eType);
		// Whole periods only. For example, a 30-minute period with the last charge 95 minutes ago
		// gives 3.
		int iCount = (int)((GetServerDateNow() - dtCharge).TotalMinutes / vData.a_iChargeTime);
		if (iCount <= 0)
			return;

		// The count is capped at the chart maximum.
		m_vResources[eType] = Math.Min(GetResources(eType) + iCount, vData.a_iCountMAX);
		// Advances by whole periods, not to now. In the example the time moves 90 minutes, so the
		// leftover 5 minutes count toward the next charge. When the cap applies, the time still
		// moves by every period.
		m_vKeyChargeTime[eType] = dtCharge.AddMinutes(iCount * vData.a_iChargeTime);
	}

	public DateTime GetServerDateNow()
	{
		// Falls back to the local clock until a server time has been recorded.
		if (m_dtServerNow == DateTime.MinValue)
			return DateTime.Now;

		// Server time snapshot plus unscaled seconds since m_fStartTIME, so Time.timeScale changes
		// do not skew it.
		return m_dtServerNow.AddSeconds(Time.unscaledTime - m_fStartTIME);
	}

	#endregion Resource

	#region State

	public bool IsSyncAPI()
	{
		return m_bDBSync;
	}

	/// <summary>
	/// Only these four steps, which hand out items, check the current slot's inventory; every other
	/// step reports not full.
	/// </summary>
	protected virtual bool IsFullInventory(STEP eSTEP)
	{
		switch (eSTEP)
		{
			case STEP.API_STAGE_START:
			case STEP.API_PVE_STAGE_START:
			case STEP.API_MAIL_GETREWARD:
			case STEP.API_MYSTERY_LOAD_REWARD:
				// IsValidSLOT guards the array index before the slot is read.
				return IsValidSLOT(m_btSlotIndex) && m_vCHARs[m_btSlotIndex] != null && m_vCHARs[m_btSlotIndex].IsFullInventory();
		}
		return false;
	}

	protected virtual void UpdateSTATs()
	{
		for (int i = 0; i < m_vCHARs.Length; ++i)
		{
			if (m_vCHARs[i] != null)
				m_vCHARs[i].UpdateSTATs();
		}
	}

	/// <summary>
	/// The retry buttons call this by name through CreateEventDelegate, as they do ResetStepSkip,
	/// OnInputNICKNAME and RetryNICKNAME, so renaming any of them breaks those popups.
	/// </summary>
	protected virtual void ResetSTEP(STEP eSTEP)
	{
		m_eSTEP = eSTEP;
	}

	// 남은 단계를 건너뛴다 (실패로 처리)
	protected virtual void ResetStepSkip()
	{
		// Setting the flag lets callers tell a skipped step from a successful one.
		m_bAPIResultFail = true;
		m_eSTEP = STEP.Completed;
	}

	#endregion State

	#region Popup

	public void PopupFullInventory()
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get(TM_Constant.m_strInvenFullMSG), new string[] { TM_Constant.m_strOKBT }, null, true);
	}

	protected virtual void PopupSyncAPI()
	{
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get(TM_Constant.m_strSyncErrorMSG), new string[] { TM_Constant.m_strOKBT }, null, true);
	}

	// 재시도 / 종료
	protected virtual void RetryLOAD(string strMSG, STEP eRetry)
	{
		// Wait parks the step machine until a button sets the next step.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strMSG, new string[] { TM_Constant.m_strRetryBT, TM_Constant.m_strQuitBT },
											  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", eRetry) },
																	  new EventDelegate[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, TM_Constant.m_strQuitApplicationFN) } }, false);
	}

	// 재시도 / 무시 (서버 저장 없이 진행)
	protected virtual void RetrySAVE(string strMSG, STEP eRetry)
	{
		// Ignore goes through ResetStepSkip, which marks the step failed and completes it without
		// a save.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strMSG, new string[] { TM_Constant.m_strRetryBT, TM_Constant.m_strIgnoreBT },
											  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", eRetry) },
																	  new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, false);
	}

	// 재시도 / 취소 (취소시 onCancel 실행)
	protected virtual void RetryUPDATE(string strMSG, STEP eRetry, EventDelegate onCancel = null)
	{
		// On cancel, ResetStepSkip runs first and then onCancel, from the same button list.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strMSG, new string[] { TM_Constant.m_strRetryBT, TM_Constant.m_strCancelBT },
											  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", eRetry) },
																	  onCancel == null ? new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") }
																					   : new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip"), onCancel } }, false);
	}

	// 닉네임 입력창: 입력된 이름으로 API_SAVE_NICKNAME 진행
	protected virtual void RetryNICKNAME(string strMSG)
	{
		// The edit box's OK button passes its label to OnInputNICKNAME.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.EditBox(strMSG, TM_Constant.m_strOKBT, CreateEventDelegate(this, "OnInputNICKNAME"));
	}

	// 금지어가 든 닉네임: 안내 후 다시 입력
	protected virtual void OnFilterNICKNAME(string strMSG)
	{
		// OK reopens the nickname input with the new-nickname prompt, so the user loops until a
		// name is accepted.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMSG, new string[] { TM_Constant.m_strOKBT },
											  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "RetryNICKNAME", Localization.Get(TM_Constant.m_strNewNickNameMSG)) } }, false);
	}

	protected virtual void OnInputNICKNAME(UILabel vInput)
	{
		// A null label gives a null nickname, and the save step still runs.
		m_strNickName = vInput == null ? null : vInput.text;
		m_eSTEP = STEP.API_SAVE_NICKNAME;
	}

	#endregion Popup

	#region API Result Check

	// 통신 결과 (result) 확인
	protected virtual bool OnAPI_UPATE_WWWRESULT_CHECK(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		// The top-level "result" must be 0. A missing value reads -1 and fails, and the retry
		// restarts from API_BEGIN_UPDATE.
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}
		return true;
	}

	// 처리 결과 (table0 Result) 확인
	protected virtual bool OnAPI_UPATE_RESULT_CHECK(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		// Indexes vRESULT directly, so call this only after the transport check. A missing table0
		// or Result reads -1 and is handled like a connection error. Any non-negative code counts
		// as success.
		JSONNode vTABLE = vRESULT["table0"];
		int iRESULT = (vTABLE == null) ? -1 : TM_JSONCtrl.GetINT(vTABLE[0], "Result", -1);
		if (iRESULT >= 0)
			return true;

		m_bAPIResultFail = true;
		// -1 and -2 offer a retry; -18 and -19 show their shortage texts; any other negative code
		// shows the generic instability text. These popups complete the step as failed.
		switch (iRESULT)
		{
			case -1:
			case -2:
				RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
				return false;
			case -18:
				PopupResultError("text_key_error_odin_shortage");
				return false;
			case -19:
				PopupResultError("text_key_ui_gold_shortage");
				return false;
		}
		PopupResultError(TM_Constant.m_strConnectInstabilityMSG);
		return false;
	}

	// 조작된 결과를 보낸 사용자 (-255): 종료
	protected virtual bool OnAPI_UPATE_RESULT_BAD_USER_CHECK(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		JSONNode vTABLE = vRESULT["table0"];
		// Runs before the general check because -255 would otherwise fall into its default branch.
		// Its popup only offers quit.
		if (vTABLE != null && TM_JSONCtrl.GetINT(vTABLE[0], "Result", -1) == -255)
		{
			m_bAPIResultFail = true;
			m_eSTEP = STEP.Wait;
			if (TM_UIBase.a_vCurrentUI != null)
				TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_bad_user"), new string[] { TM_Constant.m_strQuitBT },
												  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, TM_Constant.m_strQuitApplicationFN) } }, false);
			return false;
		}
		return OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR);
	}

	private void PopupResultError(string strKEY)
	{
		// With no UI the step is skipped at once, so m_eSTEP is not left at Wait.
		m_eSTEP = STEP.Wait;
		if (TM_UIBase.a_vCurrentUI != null)
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get(strKEY), new string[] { TM_Constant.m_strOKBT },
											  new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") } }, true);
		else
			ResetStepSkip();
	}

	#endregion API Result Check

	#region API Result Apply

	// 새 아이템 (table rows: Item ID, GUID, Grade, ... , Gear SET0~2)
	protected virtual bool OnAPI_ITEM_ADD(JSONNode vTABLE, bool bERROR, string strERROR)
	{
		TM_CharacterDB vDB = GetCharacterDB();
		if (vTABLE == null || vDB == null)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}

		for (int i = 0; i < vTABLE.Count; ++i)
		{
			// The item is built from the chart entry for the row's item ID. A row whose item comes
			// back null is skipped.
			TM_ItemBase vITEM = TM_ItemBase.CreateItem<TM_ItemBase>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, TM_JSONCtrl.GetINT(vTABLE[i], m_strItemIDKEY, 0)));
			if (vITEM == null)
				continue;

			vDB.AddITEM(vITEM, true);
			vITEM.FromJSON(vTABLE[i]);
			vITEM.CreateItemSkill();
			EquipITEM(vDB, vITEM, vTABLE[i]);
			// Stats are updated per item after equipping, then once for the whole DB after all
			// rows.
			vITEM.UpdateSTATs();
			TM_MissionMGR.a_inst.AddMissionValue(vITEM);
			// Non-gear items pass null here.
			TM_ShiftItemMGR.a_inst.AddShiftITEM(vITEM as TM_GearItem);
		}
		vDB.UpdateSTATs();
		return true;
	}

	// 바뀐 아이템 (GUID 로 찾는다), bRelease 이면 lReleaseGUID 장착 해제
	protected virtual bool OnAPI_ITEM_UPDATE(JSONNode vTABLE, bool bERROR, string strERROR, bool bRelease, long lReleaseGUID)
	{
		TM_CharacterDB vDB = GetCharacterDB();
		if (vTABLE == null || vDB == null)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}

		// The release happens before the rows are applied, so a row can equip the item again.
		TM_GearItem vRELEASE = bRelease ? GetItem(lReleaseGUID) as TM_GearItem : null;
		if (vRELEASE != null && vDB.IsEquipped(vRELEASE))
			vDB.ReleaseGEAR(vRELEASE.a_vItemData.a_eEquipPartID);

		for (int i = 0; i < vTABLE.Count; ++i)
		{
			// Rows without a GUID read 0; items not found are skipped.
			TM_ItemBase vITEM = GetItem(TM_JSONCtrl.GetLONG(vTABLE[i], "GUID", 0));
			if (vITEM == null)
				continue;

			vITEM.FromJSON(vTABLE[i]);
			vITEM.CreateItemSkill();
			EquipITEM(vDB, vITEM, vTABLE[i]);
			vITEM.UpdateSTATs();
		}
		vDB.UpdateSTATs();
		return true;
	}

	// 없어진 아이템 (GUID)
	protected virtual bool OnAPI_ITEM_DELETE(JSONNode vTABLE, bool bERROR, string strERROR)
	{
		TM_CharacterDB vDB = GetCharacterDB();
		if (vTABLE == null || vDB == null)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}

		for (int i = 0; i < vTABLE.Count; ++i)
		{
			long lGUID = TM_JSONCtrl.GetLONG(vTABLE[i], "GUID", 0);
			TM_GearItem vGEAR = GetItem(lGUID) as TM_GearItem;
			// The item is removed from every gear set before deletion so no set keeps pointing at
			// it. Non-gear items skip the loop.
			for (TM_GearSetType eSET = TM_GearSetType.set_0; vGEAR != null && eSET < TM_GearSetType.Count; ++eSET)
			{
				if (vDB.IsEquipped(vGEAR, eSET))
					vDB.ReleaseGEAR(vGEAR.a_vItemData.a_eEquipPartID, eSET);
			}
			DeleteItem(lGUID);
		}
		vDB.UpdateSTATs();
		return true;
	}

	private void EquipITEM(TM_CharacterDB vDB, TM_ItemBase vITEM, JSONNode vROW)
	{
		for (TM_GearSetType eSET = TM_GearSetType.set_0; eSET < TM_GearSetType.Count; ++eSET)
		{
			// The flag key is m_strGearSetKEY plus the set number, e.g. suffix 0 for set_0. Only 1
			// equips; any other value unequips the item if that set holds it.
			if (TM_JSONCtrl.GetBYTE(vROW, m_strGearSetKEY + (int)eSET, 0) == 1)
				vDB.EquipGEAR(vITEM as TM_GearItem, eSET);
			else if (vITEM is TM_GearItem vGEAR && vDB.IsEquipped(vGEAR, eSET))	// a row whose set no longer holds it (release all)
				vDB.ReleaseGEAR(vGEAR.a_vItemData.a_eEquipPartID, eSET);
		}
	}

	// 미션 진행 (GUID 로 찾는다)
	protected virtual bool OnAPI_MISSION_UPDATE(JSONNode vTABLE, bool bERROR, string strERROR)
	{
		if (vTABLE == null)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}

		for (int i = 0; i < vTABLE.Count; ++i)
		{
			// Missions not found by GUID are skipped. a_bUpdate is cleared once the server values
			// are applied.
			TM_MissionBase vMISSION = TM_MissionMGR.a_inst.GetMission(TM_JSONCtrl.GetLONG(vTABLE[i], "GUID", 0));
			if (vMISSION == null)
				continue;

			vMISSION.FromJSON(vTABLE[i]);
			vMISSION.a_bUpdate = false;
		}
		return true;
	}

	/// <summary>
	/// All three skill answers share the same row format and go through UpdateSKILLs.
	/// </summary>
	protected virtual bool OnAPI_SKILL_EQUIP_UPDATE(JSONNode vTABLE, bool bERROR, string strERROR)		{ return UpdateSKILLs(vTABLE); }
	protected virtual bool OnAPI_SKILL_LEARN_UPDATE(JSONNode vTABLE, bool bERROR, string strERROR)		{ return UpdateSKILLs(vTABLE); }
	protected virtual bool OnAPI_SKILL_STATUP_UPDATE(JSONNode vTABLE, bool bERROR, string strERROR)		{ return UpdateSKILLs(vTABLE); }

	// 스킬 (table rows: Skill ID, Skill Level0~, Learning, IsEquip)
	private bool UpdateSKILLs(JSONNode vTABLE)
	{
		TM_CharacterDB vDB = GetCharacterDB();
		if (vTABLE == null || vDB == null)
		{
			RetryUPDATE(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_BEGIN_UPDATE);
			return false;
		}

		for (int i = 0; i < vTABLE.Count; ++i)
		{
			int iSkillID = TM_JSONCtrl.GetINT(vTABLE[i], m_strSkillIDKEY, 0);
			TM_CharSkillBase vSKILL = null;
			// An unknown skill is created from the chart and added. If AddSKILL refuses it, the
			// row is skipped.
			if (vDB.a_dicSKILLs.TryGetValue(iSkillID, out vSKILL) == false)
			{
				vSKILL = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, iSkillID));
				if (vDB.AddSKILL(vSKILL, true) == false)
					continue;
			}

			vSKILL.FromJSON(vTABLE[i]);
			// A missing IsEquip keeps the current state. Only true equips here; false does not
			// unequip.
			vSKILL.a_IsEquip = TM_JSONCtrl.GetINT(vTABLE[i], m_strIsEquipSkill, vSKILL.a_IsEquip ? 1 : 0) == 1;
			if (vSKILL.a_IsEquip)
				vDB.EquipSkill(vSKILL);
			vSKILL.UpdateSTATs();
		}
		vDB.UpdateSTATs();
		return true;
	}

	// 아이템 잠금 (table1: 바뀐 아이템)
	protected virtual void OnAPI_ITEM_LOCK(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		// The transport check runs first because the result check indexes vRESULT.
		if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) || !OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
			return;

		// table1 holds the changed items; nothing is released.
		if (!OnAPI_ITEM_UPDATE(vRESULT["table1"], bERROR, strERROR, false, 0))
			return;

		// Next is set only after both checks and the update succeed.
		m_eSTEP = STEP.Next;
	}

	// 계정 ID 변경 (table0: Result, Account ID, Account Type)
	protected virtual void OnAPI_CHANGE_ACCID(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		// A failure retries this same step, with quit as the other choice.
		if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			RetryLOAD(Localization.Get(TM_Constant.m_strConnectErrorMSG), STEP.API_CHANGE_ACCID);
			return;
		}

		// A nonzero Result keeps the old ID and type but still completes the step. A missing
		// Account Type keeps the current one.
		vRESULT = vRESULT["table0"][0];
		if (TM_JSONCtrl.GetINT(vRESULT, "Result", -1) == 0)
		{
			m_strAccountID = TM_JSONCtrl.Get(vRESULT, "Account ID");
			m_eAccountType = (TM_AccountType)TM_JSONCtrl.GetBYTE(vRESULT, "Account Type", (byte)m_eAccountType);
		}
		m_eSTEP = STEP.Completed;
	}

	#endregion API Result Apply
}
