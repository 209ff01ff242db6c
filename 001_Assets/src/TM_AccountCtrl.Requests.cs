/*
 * Coroutine wrappers send server requests for in-app purchase receipts, skills, missions,
 * character selection, stages, friends, inventory, mail, banners, the 1vs1 arena and odin
 * spending. Most start APIUpdate or LoadStepFromAPI with the game DB name, device identifier,
 * account serial and current character serial taken from shared fields. After the request they
 * read m_bDBSync and m_bAPIResultFail to decide whether follow-up work and the onFinish delegate
 * run. The current character is always m_vCHARs[m_btSlotIndex], and stage calls share boost
 * counters and re-entry flags with each other. Mission progress is pushed by calling
 * ProgressMission and then DoAPI_MISSIONS_UPDATE, in that order.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

#region TM_AccountCtrl
public partial class TM_AccountCtrl : TM_SimpleComp
{
	// ios 상점 영수증
	public virtual IEnumerator DoAPI_SHOP_PURCHASE_PLATFORM(string strGameDB, 
		long lSerialNo, long lCharNo, int iClassCode, 
		int iShopID, int iGroupID, 
		string strSKU, string strAppID, 
		string strTXID, string strReceipt) {
		//
		yield return StartCoroutine(APIUpdate(STEP.API_SHOP_PURCHASE_PLATFORM, null, 
			strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			lSerialNo, 
			lCharNo, iClassCode, 
			iShopID, iGroupID, 
			strSKU, 
			strTXID, WWW.EscapeURL(strReceipt), (byte)TM_IAPPurchaseMGR.PLATFORM.ios));
		// Everything after the request runs only when data is in sync and no failure was flagged;
		// otherwise the coroutine ends with no message or reward handling.
		if (m_bDBSync && false == m_bAPIResultFail) {
			// An unknown SKU gives null here, which skips the payment report below but not the
			// success message.
			TM_RealPrice realPrice = TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey (strSKU) ? TM_IAPPurchaseMGR.a_inst.a_dicSKUs [strSKU] : null;
			TM_ShopBase shop = TM_ShopMGR.a_inst.GetShopItem (iShopID);
			if (null != realPrice && null != shop && null != shop.a_vShopData) {
				string productName = Localization.Get (shop.a_vShopData.a_strName);
				// The price is stored as text and parsed with double.Parse, so it must be numeric
				// text in the current culture; the quantity reported is always 1.
				Partytrack.sendPayment (productName, 1, realPrice.a_strCurrency, double.Parse (realPrice.a_strRealPrice));
			}
			// A group ID above zero marks a package purchase, which gets its own success text key.
			string strMsg = (iGroupID > 0) ? Localization.Get ("text_key_uionstore_iap_success_package") : Localization.Get ("text_key_uionstore_iap_success");
            // The receipt just sent is deleted first, so the reload below sees only receipts still
            // waiting.
            TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();
            JSONNode receipts = TM_JSONCtrl.LoadFromFile(TM_ResMGR.a_strReceiptPath);
            // When receipts remain, the OK button is wired to OnLoadLocalReceipt, so the next
            // pending receipt is processed after the player closes this box; with none left the
            // button has no callback.
            if (null != TM_UIBase.a_vCurrentUI)
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMsg, new string[]{"text_key_ui_ok"},
                    (0 < receipts.Count) ? new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate(this, "OnLoadLocalReceipt") }} : null,
                    true);
			// 보상지급
			TM_ShopUI ui = (TM_UIBase.a_vCurrentUI as TM_ShopUI);
			// Rewards are shown through the mail preview of the current UI.
			TM_UIBase.a_vCurrentUI.OpenMailPreviewCTRL();
			// Package removal happens only when the current UI is the shop screen.
			if (null != ui) {
				foreach (TM_ShopBase shopPackage in TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package]) {
					// The first package whose ID matches the bought shop item ends the search; it
					// is removed from the list only if it is flagged one-time.
					if (null != shopPackage && null != shopPackage.a_vShopData && shopPackage.a_vShopData.a_iID == iShopID) {
						if (shopPackage.a_vShopData.a_bOnlyOnece)
							ui.RemovePackage (shopPackage);
						break;
					}
				}
			}
		}
	}
    /// <summary>
    /// Message box callback; reloads pending receipts, passing false.
    /// </summary>
    protected void OnLoadLocalReceipt() { TM_IAPPurchaseMGR.a_inst.LoadLocalReceipt(false); }

	////////////////////////////////////////
	// 스킬
	////////////////////////////////////////
	public virtual IEnumerator DoAPI_SKILL_STATUP(TM_CharSkillBase vSkillBase, byte btStatIndex, byte btCostType, bool bTutorial= false) {
		// Cost is read for the stat's current level, before the upgrade.
		long lCost = 0;
		int iCurrentLevel = vSkillBase.a_iSkillLevel [btStatIndex];
		// Cost type 0 prices the upgrade in gold and 1 in odin; any other value leaves the cost at
		// 0. Example: level 3 with type 1 sends getCostOdin(3).
		switch (btCostType) {
		case 0:
			lCost = vSkillBase.a_vCharSkillData.getCostGold (iCurrentLevel);
			break;
		case 1:
			lCost = vSkillBase.a_vCharSkillData.getCostOdin (iCurrentLevel);
			break;
		}
		// Tutorial upgrades are always sent with zero cost.
		if(true == bTutorial)
			lCost = 0;

		// The completion delegate carries the step so OnAPIUpdateComplete can tell which request
		// finished.
		yield return StartCoroutine(APIUpdate(STEP.API_SKILL_STATUP, CreateEventDelegate(this, "OnAPIUpdateComplete", STEP.API_SKILL_STATUP), 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			GetCharacterDB().a_lSerialNO,
			vSkillBase.a_iID,
			btStatIndex,
			btCostType,
			lCost));
	}
	public virtual IEnumerator DoAPI_SKILL_LEARN(TM_CharSkillBase vSkillBase, byte btUseCost = 0) {
		// btUseCost 0 sends the gold learn cost; any nonzero value sends the odin learn cost,
		// widened to long.
		yield return StartCoroutine(APIUpdate(STEP.API_SKILL_LEARN, CreateEventDelegate(this, "OnAPIUpdateComplete", STEP.API_SKILL_LEARN), 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			GetCharacterDB().a_lSerialNO,
			vSkillBase.a_iID,
			btUseCost,
			(long)((0 == btUseCost) ? vSkillBase.a_vCharSkillData.a_iUseGoldLearn : vSkillBase.a_vCharSkillData.a_iUseOdinLearn)));
	}
    public virtual IEnumerator DoAPI_SKILL_EQUIP(TM_CharSkillBase vSkillBase, bool isEquip = true) {
        // The equip flag goes out as 1 or 0, together with the skill group as a byte.
        yield return StartCoroutine(APIUpdate(STEP.API_SKILL_EQUIP, CreateEventDelegate(this, "OnAPIUpdateComplete", STEP.API_SKILL_EQUIP), 
            m_strGameDB, 
            SystemInfo.deviceUniqueIdentifier, 
            m_lSerialNO, 
            GetCharacterDB().a_lSerialNO,
            vSkillBase.a_iID,
            isEquip?1:0,
            (byte)vSkillBase.a_vCharSkillData.a_eGroup));
    }
	////////////////////////////////////////
	// 미션
	////////////////////////////////////////
	public virtual IEnumerator DoAPI_MISSION_GETREWARD(TM_MissionCtrl vCtrl) {

		// 무조건 미션이나 클리어를 검사한다.
		TM_MissionMGR.a_inst.ProgressMission ();
		// Progress is evaluated and synced before claiming, so a mission cleared just now is known
		// to the server before the reward request.
		yield return StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE ());

		// A null controller or mission still leaves the sync above done; only the reward claim is
		// skipped.
		if (null == vCtrl) {
			yield break;
		}
		TM_MissionBase vMISSION = vCtrl.a_vMission;
		if (null == vMISSION || null == vMISSION.a_vMissionData) {
			yield break;
		}

		if (vMISSION.a_vMissionData.a_eRewardType == TM_MissionRewardType.item) {
			// Item rewards need free slots for the reward value; a full inventory shows a popup
			// and sends no request.
			if (m_vCHARs [m_btSlotIndex].IsFullInventory (vMISSION.a_vMissionData.a_iRewardValue)) {
				PopupFullInventory ();
				yield break;
			}
		}

		// The request carries the current server time in ticks, the mission GUID and the character
		// serial.
		yield return StartCoroutine(APIUpdate(STEP.API_MISSION_GETREWARD, null, 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			GetServerDateNow().Ticks,
			vMISSION.a_lGUID,
			m_vCHARs [m_btSlotIndex].a_lSerialNO)) ;

		if (false == m_bAPIResultFail) {
			OnAPIMissionGetRewardComplete (vCtrl);

			// Claiming a daily mission flags every daily mission for update; the list fetched is
			// used only as a null check while the loop walks the dictionary entry.
			if (TM_MissionType.daily == vMISSION.a_vMissionData.a_eMissionType) {	
				List<TM_MissionBase> vListBase = TM_MissionMGR.a_inst.GetMissionBase (TM_MissionType.daily);
				if (null != vListBase) {
					for (int i = 0; i < TM_MissionMGR.a_inst.a_dicMission [TM_MissionType.daily].Count; i++) {
						TM_MissionMGR.a_inst.a_dicMission [TM_MissionType.daily] [i].a_bUpdate = true;
					}
				}
			}

			// Same marking for weekly missions when the claimed mission is weekly.
			if (TM_MissionType.weekly == vMISSION.a_vMissionData.a_eMissionType) {
				List<TM_MissionBase> vListBase = TM_MissionMGR.a_inst.GetMissionBase (TM_MissionType.weekly);
				if (null != vListBase) {
					for (int i = 0; i < TM_MissionMGR.a_inst.a_dicMission [TM_MissionType.weekly].Count; i++) {
						TM_MissionMGR.a_inst.a_dicMission [TM_MissionType.weekly] [i].a_bUpdate = true;
					}
				}
			}

			// Progress is checked and synced a second time after the reward is applied, before the
			// result box and UI refresh.
			TM_MissionMGR.a_inst.ProgressMission ();
			yield return StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE ());
			vCtrl.GetRewardResultMessageBox ();
			vCtrl.ResetUI();
		}
	}

	////////////////////////////////////////
	// 캐릭터선택
	////////////////////////////////////////
	public virtual IEnumerator DoAPI_CHARACTER_SELECT(byte btSlotID, EventDelegate onFinish = null) {
		yield return StartCoroutine(APIUpdate(STEP.API_CHARACTER_SELECT, null, 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			btSlotID));
		// onFinish runs only on a synced, successful selection.
		if( null != onFinish && true == m_bDBSync && false == m_bAPIResultFail ) {
			onFinish.Execute();
		}
	}

	////////////////////////////////////////
	// 스테이지
	////////////////////////////////////////
	public virtual IEnumerator DoAPI_STAGE_START(int iStageID, 
		bool bGoldBoost, bool bEXPBoost, bool bItemBoost, int iSuppBoost, 
		int iHPCost, int iAPCost, int iDPCost, bool bTutorial = false, EventDelegate onFinish = null) {

		// Per-stage drops, gold, EXP and boost counters are cleared before anything else, so they
		// are reset even when the inventory check below stops the start.
		m_vCHARs [m_btSlotIndex].a_vStageItemRates.Clear ();
		m_vCHARs [m_btSlotIndex].a_vStageGOLDs.Clear ();
		m_vCHARs [m_btSlotIndex].a_vStageEXPs.Clear ();
		m_iUsedBoostGold = 0;
		m_iUsedBoostEXP = 0;
		m_iUsedBoostItem = 0;

		// Rate starts at 1 and gains the item boost rate only when that boost is chosen and its
		// chart row exists.
		float fBoostRate = 1f;
		TM_BoostData vItemBoost = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData> (TM_ChartType.Boost, (int)TM_BoostType.item);
		if (null != vItemBoost && true == bItemBoost) {
			fBoostRate += vItemBoost.a_fRate;
		}

		// Supplementary boost counts below 2 are treated as one run.
		int iTime = iSuppBoost;
		if (iSuppBoost <= 1)
			iTime = 1;

		// 아이템 최대치
		TM_StageDB vStageDB = m_vCHARs [m_btSlotIndex].GetStageDB (iStageID);
		// Worst-case drop is drop max × runs × rate, truncated by the int cast. Example: drop max
		// 5, 3 runs, rate 1.5 gives 22 slots needed.
		if (null != vStageDB && true == m_vCHARs [m_btSlotIndex].IsFullInventory ((int)(vStageDB.a_vStageData.a_iDropMAX * iTime * fBoostRate))) {
			PopupFullInventory ();
			yield break;
		}
		// Boost choices and the tutorial flag are sent as 1 or 0.
		yield return StartCoroutine (APIUpdate (STEP.API_STAGE_START, null, 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			m_vCHARs [m_btSlotIndex].a_lSerialNO,
			iStageID,
			bGoldBoost ? 1 : 0, bEXPBoost ? 1 : 0, bItemBoost ? 1 : 0, iSuppBoost,
			iHPCost, iAPCost, iDPCost,
			bTutorial ? 1 : 0));
		// onFinish runs only when the start request synced without failure.
		if (null != onFinish && true == m_bDBSync && false == m_bAPIResultFail) {
			onFinish.Execute ();
		}
	}

	public virtual IEnumerator DoAPI_STAGE_RESULT(bool bSubjugateType, bool bSuccess, int iStageID, int iRepeatCount, int iSecond,
		long lGold, long lEXP, bool bTutorial, EventDelegate onFinish = null) {

		// Re-entry guard: a second call while one is in progress returns at once.
		if (true == m_bAPI_STAGE_RESULT)
			yield break;
		m_bAPI_STAGE_RESULT = true;

		// A failed normal stage (not subjugation) drops the items collected during the run.
		if (false == bSubjugateType && false == bSuccess) {
			if (null != m_vCHARs [m_btSlotIndex].a_vStageITEMs)
				m_vCHARs [m_btSlotIndex].a_vStageITEMs.Clear ();
		}

		// The check value sums stage ID, repeat count, seconds and character EXP. Example: stage
		// 12, 1 repeat, 90 seconds, 1000 EXP gives 1103 before gear.
		long lResultFlag = iStageID + iRepeatCount + iSecond + m_vCHARs [m_btSlotIndex].a_lEXP;
		// Each equipped part from weapon up to, but not including, max adds grade, upgrade level
		// and gear EXP; empty parts add nothing.
		for (TM_EquipPart ePart = TM_EquipPart.weapon; ePart < TM_EquipPart.max; ++ePart) {
			TM_GearItem vGear = m_vCHARs [m_btSlotIndex].GetGearItem (ePart);
			if (null != vGear) {
				lResultFlag += (int)vGear.a_eGrade + vGear.a_iUpgrade + vGear.a_lEXP;
			}
		}

		/*
		 * 결산처리
		 */
		yield return StartCoroutine (APIUpdate (STEP.API_STAGE_RESULT, null, 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			m_vCHARs [m_btSlotIndex].a_lSerialNO,
			iStageID,
			bSuccess ? 1 : 0,
			iSecond, lGold, lEXP + m_vCHARs[m_btSlotIndex].a_iRevEXP,
			TM_FormulaData.GetRewardRATE (TM_StageResult.Perfect),
			TM_FormulaData.GetRewardRATE (TM_StageResult.Good),
			TM_FormulaData.GetRewardRATE (TM_StageResult.NotBad),
			iRepeatCount, bTutorial ? 1 : 0, m_iUsePotionCount, 
			TM_ResMGR.a_inst.EncodeResultFlag (lResultFlag))
		);

		// Boost counters are cleared after settlement whether or not it succeeded.
		m_iUsedBoostGold = 0;
		m_iUsedBoostEXP = 0;
		m_iUsedBoostItem = 0;

		// Mission progress is synced after every settlement, including failures.
		TM_MissionMGR.a_inst.ProgressMission ();
		yield return StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE ());

		// onFinish runs while the guard is still set, so calling DoAPI_STAGE_RESULT again from it
		// returns immediately.
		if (null != onFinish && true == m_bDBSync && false == m_bAPIResultFail) {
			onFinish.Execute ();
		}
		// Reserved EXP was added to the EXP sent above, so it is zeroed once settlement is over.
		m_vCHARs [m_btSlotIndex].a_iRevEXP = 0;
		m_bAPI_STAGE_RESULT = false;
	}

	// 결산이 끝난후 GAMEDATA와 CHARACTERDATA를 SYNC 시킨후 UI 띄워주기
	public virtual IEnumerator DoAPI_STAGE_RESULT_MISSION(int iStageID, int iSecond, long lExp, long lGold, EventDelegate onFinish = null) {
		// Same re-entry guard pattern as the stage result, with its own flag.
		if ( true == m_bAPI_STAGE_RESULT_MISSION )
			yield break;
		m_bAPI_STAGE_RESULT_MISSION = true;

		// This request has no device identifier; it sends the character EXP and the gold total of
		// account gold plus all stage gold.
		yield return StartCoroutine (APIUpdate (STEP.API_SAVE_STAGERESOURCE, null, 
			m_strGameDB, 
			m_lSerialNO, 
			m_vCHARs [m_btSlotIndex].a_lSerialNO, 
			m_vCHARs [m_btSlotIndex].a_lEXP, 
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold + m_vCHARs [m_btSlotIndex].GetTotalStageGold (),
			0)); 

		// Local gold is raised by the same stage gold after the request, whatever its result.
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold += m_vCHARs [m_btSlotIndex].GetTotalStageGold ();
		// Only the first stage item list is granted, and entries with a zero GUID are skipped.
		if (null != m_vCHARs [m_btSlotIndex].a_vStageITEMs && 0 < m_vCHARs [m_btSlotIndex].a_vStageITEMs.Count) {
			List<TM_ItemBase> vListItems = m_vCHARs [m_btSlotIndex].a_vStageITEMs [0];
			for (int i = 0; i < vListItems.Count; i++) {
				if (vListItems [i].a_lGUID != 0) {
					m_vCHARs [m_btSlotIndex].AddITEM (vListItems [i], true);
				}
			}
		}

		// Mission counters are updated only when data is in sync.
		if (true == m_bDBSync) {
			TM_StageDB vStageDB = m_vCHARs [m_btSlotIndex].GetStageDB (iStageID);
			if (null != vStageDB && null != vStageDB.a_vStageData) {
				TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
				if (null != vPlayUI)
					vPlayUI.AddMissionWartime ();
				
				// 인벤토리 보상을 받으면 체크
				if (0 < m_vCHARs [m_btSlotIndex].a_vStageITEMs.Count) {
					// Item missions are counted against the stage type.
					TM_MissionMGR.a_inst.AddMissionValue (m_vCHARs [m_btSlotIndex].a_vStageITEMs[0], vStageDB.a_vStageData.a_eType);
				}
			}

			// 골드 조건 미션
			TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.earn_gold, (int)m_vCHARs [m_btSlotIndex].a_lStageGold);

			// Level 조건 미션
			Dictionary<TM_MissionConditionType, int> vDic = new Dictionary<TM_MissionConditionType, int> ();
			// Level and class ID are passed together so one call updates both conditions.
			vDic.Add (TM_MissionConditionType.char_levelup, m_vCHARs[m_btSlotIndex].a_iLevel);
			vDic.Add (TM_MissionConditionType.condition_class, m_vCHARs[m_btSlotIndex].a_vClassData.a_iID);
			TM_MissionMGR.a_inst.AddMissionValue (vDic);
			
			// 미션 완료 조건 검사
			TM_MissionMGR.a_inst.ProgressMission ();
			yield return StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE ());
		}

		// Unlike the stage result, onFinish here runs whatever the sync or failure state.
		if (null != onFinish) {
			onFinish.Execute ();
		}
		m_bAPI_STAGE_RESULT_MISSION = false;
	}

	////////////////////////////////////////
	// 친구
	////////////////////////////////////////
	public virtual IEnumerator DoAPI_LOAD_FRIEND_GAME(EventDelegate onFinish = null, EventDelegate vResponse = null){
		// Friend list loads hand the response delegate to LoadStepFromAPI; onFinish runs
		// afterwards without checking the result.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_FRIEND_GAME, vResponse));

		if(null != onFinish){
			onFinish.Execute();
		}
	}
	public virtual IEnumerator DoAPI_LOAD_FRIEND_INVITE(EventDelegate onFinish = null) {
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_FRIEND_INVITE));
		if( null != onFinish ) { onFinish.Execute(); }
	}

	public virtual IEnumerator DoAPI_FRIENDINVITE_GAME(byte btAction, long lFriendNo, EventDelegate onFinish = null) {
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_FRIENDINVITE_GAME, btAction, lFriendNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}

	public virtual IEnumerator DoAPI_FRIEND(byte btAction, byte btType, long lFriendID, byte btFriendType, string strFriendSnsID, EventDelegate onFinish = null) {
		// The SNS ID is URL-escaped before sending.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_FRIEND, btAction, btType, lFriendID, btFriendType, WWW.EscapeURL(strFriendSnsID)));
		
		if( null != onFinish ) { onFinish.Execute(); }
		
	}
	public virtual IEnumerator DoAPI_FRIENDFIND(string strGameDB, string strName, EventDelegate onFinish = null) {
		// The searched name is URL-escaped; the game DB is passed as given.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_FRIENDFIND, strGameDB, WWW.EscapeURL(strName)));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public virtual IEnumerator DoAPI_FRIENDDETAILINFO(long lFriendNo, int iGameDB, EventDelegate onFinish = null) {
		// The game DB number is sent as a string, and onFinish is passed to the request as well as
		// run afterwards.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_FRIENDDETAILINFO, iGameDB.ToString(), lFriendNo, onFinish));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public virtual IEnumerator DoAPI_FRIEND_RAID(long lFriendNo, EventDelegate onFinish = null) {
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_FRIENDRAID, lFriendNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}

	// 인벤토리 가방 확장
	public virtual IEnumerator DoAPI_INVEN_LEVELUP(EventDelegate onFinish = null) {
		// onFinish runs after the inventory expand request without checking the result.
		yield return StartCoroutine(APIUpdate(STEP.API_INVEN_LEVELUP, null ,
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO,  
			m_vCHARs [m_btSlotIndex].a_lSerialNO )); 

		if (null != onFinish) {	
			onFinish.Execute ();
		}
	}
	public virtual IEnumerator DoAPI_LOAD_MAIL(EventDelegate onFinish = null) {
		GameObject vUI = null;
		// A wait popup covers the request and is destroyed before onFinish runs.
		vUI = TM_UIBase.a_vCurrentUI.BeginWaitUI ("Prefabs/Base/UI/Common/popup_wait");

		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_MAIL));

		TM_UIBase.a_vCurrentUI.DestroyUI (vUI);
		if( null != onFinish ) { onFinish.Execute(); }

	}
	public virtual IEnumerator DoAPI_LOAD_BANNER(EventDelegate onFinish = null) {
		GameObject vUI = null;
		vUI = TM_UIBase.a_vCurrentUI.BeginWaitUI ("Prefabs/Base/UI/Common/popup_wait");

		// Shop data is loaded before the banner list.
		yield return StartCoroutine(LoadShopDataFromAPI());
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_BANNER));

		TM_UIBase.a_vCurrentUI.DestroyUI (vUI);
		if( null != onFinish ) { onFinish.Execute(); }
	}

	public virtual IEnumerator DoAPI_LOAD_BUTTON_IMG(EventDelegate onFinish = null, bool bUseWaitUI = true) {
		GameObject vUI = null;
		// With bUseWaitUI false no popup is made and DestroyUI receives null.
		vUI = bUseWaitUI ? TM_UIBase.a_vCurrentUI.BeginWaitUI ("Prefabs/Base/UI/Common/popup_wait") : null;

		yield return StartCoroutine(LoadStepFromAPI(STEP.API_LOAD_BUTTON_IMG));

		TM_UIBase.a_vCurrentUI.DestroyUI (vUI);
		if( null != onFinish ) { onFinish.Execute(); }
	}

	// 친구 정보 갱신
	private IEnumerator UpdateFriendInfo(int[] vGAMEDBs, TM_FriendListRequestType eType, EventDelegate onFinish = null) {
		// A null array skips all requests but still runs onFinish.
		if( vGAMEDBs != null ) {
			foreach (int iGAMEDB in vGAMEDBs) {
				// Each game DB gets one sequential friend-list request; onFinish is placed in
				// parameter slot 3 of the response delegate so OnAPI_FRIENDCHARLIST receives it.
				EventDelegate vReq = CreateEventDelegate(this, "OnAPI_FRIENDCHARLIST");
				vReq.parameters[3] = new EventDelegate.Parameter(onFinish);
				yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_friendcharlist, vReq, iGAMEDB.ToString(), m_lSerialNO, (int)eType));
		    }
		}
		// onFinish also runs once here after all requests.
		if(null != onFinish) { onFinish.Execute(); }
	}

	// 선물하기 자유대련 목록 획득
	private IEnumerator UpdateSendGoldTargetInfo(List<int> vGAMEDBs, EventDelegate vResponse) {
		// One sequential request per game DB, each handing vResponse to the result handler through
		// parameter slot 3; no final callback follows.
		for (int i = 0; i < vGAMEDBs.Count; i++) {
			EventDelegate vResultDelegate = CreateEventDelegate (this, "OnAPI_LOAD_SENDGOLD_TARGET_INFO");
			vResultDelegate.parameters [3] = new EventDelegate.Parameter (vResponse);
			yield return StartCoroutine (TM_APICtrl.ExecAPI (TM_API.tm_load_sendgold_target_info, vResultDelegate, vGAMEDBs [i].ToString (), m_lSerialNO, 0));
		}
	}

	////////////////////////////////////////
	// 아레나
	////////////////////////////////////////
	public IEnumerator DoAPI_1VS1ARENA_INFO(long lAccNO, long lCharNO, EventDelegate onFinish = null) {
		// Arena info is looked up in this account's game DB for the given account and character.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_1VS1ARENA_INFO, 
			m_strGameDB, lAccNO, lCharNO));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_CHECK_FEE(long lCharNo, byte btPayType, byte btTutorial, EventDelegate onFinish = null) {
		// The entry fee check sends pay type and tutorial flag with device and account
		// identifiers.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_1VS1ARENA_CHECK_FEE, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
			lCharNo, btPayType, btTutorial));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_START_PAYMENT(long lCharNo, byte btPayType, int iArenaSerialNo, byte btTutorial = 0) {
		yield return StartCoroutine(APIUpdate(STEP.API_1VS1ARENA_START_PAYMENT, null, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, 
			lCharNo, btPayType, iArenaSerialNo, btTutorial));
	}
	public IEnumerator DoAPI_1VS1ARENA_CANCEL(EventDelegate onFinish = null) {
		// Cancelling is skipped once the character holds a positive arena serial.
		if (0 < m_vCHARs [m_btSlotIndex].a_iArenaSerialNo)
			yield break;
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_1VS1ARENA_CANCEL, 
			m_strGameDB, m_lSerialNO));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_WAITING(long lCharNo, EventDelegate onFinish = null) {
		// The arena serial is cleared before waiting, so cancel and bot requests are allowed again
		// until a new serial is set.
		m_vCHARs[m_btSlotIndex].a_iArenaSerialNo = 0;
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_1VS1ARENA_WAITING,
			m_strGameDB, m_lSerialNO, lCharNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_BOT(long lAccNo, long lCharNo, EventDelegate onFinish = null) {
		// Bot matches are refused while a positive arena serial is held.
		if (0 < m_vCHARs [m_btSlotIndex].a_iArenaSerialNo)
			yield break;
		yield return StartCoroutine (LoadStepFromAPI (STEP.API_1VS1ARENA_BOT, 
			m_strGameDB, lAccNo, lCharNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_ARENA_LOAD_CHARBASE(string strGameDB, long lCharNo, EventDelegate onFinish = null) {
		// Character base and power info are looked up in the given game DB, not this account's.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_ARENA_LOAD_CHARBASE, strGameDB, lCharNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_ARENA_LOAD_CHARPOWERINFO(string strGameDB, long lCharNo, EventDelegate onFinish = null) {
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_ARENA_LOAD_CHARPOWERINFO, strGameDB, lCharNo));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_REULT(long lAccNo, long lCharNo, int iArenaSerialNo, byte btWIN, EventDelegate onFinish = null) {
		// The win flag is sent as a byte alongside the arena serial.
		yield return StartCoroutine(LoadStepFromAPI(STEP.API_1VS1ARENA_RESULT, m_strGameDB, 
			lAccNo, lCharNo, iArenaSerialNo, btWIN));
		if( null != onFinish ) { onFinish.Execute(); }
	}
	public IEnumerator DoAPI_1VS1ARENA_WIN_MAINTAIN(long lAccNo, int iArenaSerialNo, long lOdin) {
		// The winner's account number is passed in, not read from the account field.
		yield return StartCoroutine(APIUpdate(STEP.API_1VS1ARENA_WIN_MAINTAIN, null, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, 
			lAccNo, iArenaSerialNo, lOdin));
	}
	public IEnumerator DoAPI_BOT_RIVIVAL(long lOdin) {
		yield return StartCoroutine(APIUpdate(STEP.API_BOT_RIVIVAL, null, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, lOdin));
	}
	public IEnumerator DoAPI_USE_ODIN(long lOdin, EventDelegate onFinish = null) {
		yield return StartCoroutine(APIUpdate(STEP.API_USE_ODIN, null, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, lOdin));
		// onFinish runs only when the spend did not fail.
		if (null != onFinish && false == m_bAPIResultFail) {
			onFinish.Execute ();
		}
		// The failure flag is reset afterwards, so later requests start clear.
		m_bAPIResultFail = false;
	}

	// 소생하기 
	public virtual IEnumerator DoAPI_CHARACTER_REVIVAL(long lPay) {
		// Revival sends the payment amount with the account identifiers.
		yield return StartCoroutine(APIUpdate(STEP.API_CHARACTER_REVIVAL, null, 
			m_strGameDB, SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, lPay));
	}

	public IEnumerator DoAPI_PVE_STAGE_START(int iStageID, 
		TM_ShopGoodsType eType, int iRate, bool bTutorial, EventDelegate onFinish = null) {

		// Item, rate and extra reward lists are cleared before the PvE start request.
		m_vCHARs [m_btSlotIndex].a_vStageITEMs.Clear ();
		m_vCHARs [m_btSlotIndex].a_vStageItemRates.Clear ();
		m_vCHARs [m_btSlotIndex].a_vStageAddRewards.Clear ();

		yield return StartCoroutine (APIUpdate (STEP.API_PVE_STAGE_START, null, 
			m_strGameDB, 
			SystemInfo.deviceUniqueIdentifier, 
			m_lSerialNO, 
			m_vCHARs [m_btSlotIndex].a_lSerialNO,
			iStageID, (int)eType, iRate,
			bTutorial ? 1 : 0));
		if (null != onFinish && true == m_bDBSync && false == m_bAPIResultFail) {
			// Daily, raid and kaya stages each add one try to their mission counter; other stage
			// types add none but still run the progress sync.
			TM_StageDB vStage = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB ().GetStageDB (iStageID);
			if (null != vStage) {
				switch (vStage.a_vStageData.a_eType) {
				case TM_StageType.daily:
					TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.daydungeon_try, 1);
					break;
				case TM_StageType.raid:
					TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.raid_try, 1);
					break;
				case TM_StageType.kaya:
					TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.kaya_try, 1);
					break;
				}
				TM_MissionMGR.a_inst.ProgressMission ();
				yield return StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE ());
			}
			// onFinish runs after the mission sync, and only on a synced, successful start.
			onFinish.Execute ();
		}
	}
}
#endregion
