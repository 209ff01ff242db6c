/*
 * Handles server responses for the 1-vs-1 arena, character revival, win-streak upkeep and mail
 * reward claims. Each OnAPI_ handler reads numbered tables ("table0", "table1", …) through
 * TM_JSONCtrl getters with defaults. It then forwards the values to whichever screen is current,
 * either the square's arena prepare popup or the play UI. It does this by building an
 * EventDelegate by method name, filling its parameters by position and executing it. Handlers that
 * take part in the update step machine set m_eSTEP to Wait, Next or Completed, or call RetryUPDATE
 * back to API_BEGIN_UPDATE on failure. Several of them finish by passing a resource table to
 * OnAPI_RESOURCE_UPDATE, which rewrites m_vResources and m_vKeyChargeTime and feeds gold and
 * halcon gains into mission progress.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;
using ICSharpCode.SharpZipLib.Zip;

using UnityEngine;
using UnityEngine.UI;

#region ++++ TM_AccountCtrl ++++
public partial class TM_AccountCtrl : TM_SimpleComp
{
	#region ++++ DELEGATE ++++
	/// <summary>
	/// Reads target and serial number from the first row of table0 and hands them to
	/// "Arena_1vs1_waiting_result" on the current screen. If the active character
	/// (m_vCHARs[m_btSlotIndex]) already carries a positive arena serial number, the response is
	/// dropped.
	/// </summary>
	private void OnAPI_1VS1ARENA_WAITING(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

		EventDelegate pCALLBACK = null;
		JSONNode vTABLE0 = vRESULT["table0"][0];
		if (null == vTABLE0 || vTABLE0.Count <= 0)
			return;

		// 이미 대결 신청을 한 경우 처리를 하지 않습니다.
		if (this.m_vCHARs[this.m_btSlotIndex].a_iArenaSerialNo > 0)
			return;

		long lTargetNum = TM_JSONCtrl.GetLONG(vTABLE0, "Target No", 0);
		int iSerialNum = TM_JSONCtrl.GetINT(vTABLE0, "Serial No", 0);
		// The receiver is chosen by exact runtime type. In the square it is the arena prepare
		// popup's TM_ArenaPrepareCtrl; in play it is the MMO UI base itself. Because GetType is
		// compared for equality, a subclass of either type matches neither branch, pCALLBACK stays
		// null and nothing is executed.
		if(TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI))
		{
			TM_SquareUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_SquareUI);
			GameObject vArenaPrepareUI = (null != vCurUI) ? vCurUI.GetPopupMenu(TM_NpcPrepareMenu.Arena) : null;
			TM_ArenaPrepareCtrl vComp = (null != vArenaPrepareUI) ? vArenaPrepareUI.GetComponent<TM_ArenaPrepareCtrl>() : null;
			if (null == vComp)
				return;

			pCALLBACK = this.CreateEventDelegate(vComp, "Arena_1vs1_waiting_result");
		}
		if(TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI))
		{
			TM_UIBaseMMO vCurUI = (TM_UIBase.a_vCurrentUI as TM_UIBaseMMO);
			if (null == vCurUI)
				return;

			pCALLBACK = this.CreateEventDelegate(vCurUI, "Arena_1vs1_waiting_result");
		}

		// 데이터 전송 및 실행
		if (null != pCALLBACK)
		{
			// Parameters are filled by index, so their order must match the target method's
			// signature: long target first, int serial second.
			pCALLBACK.parameters[0] = new EventDelegate.Parameter(lTargetNum);
			pCALLBACK.parameters[1] = new EventDelegate.Parameter(iSerialNum);
			pCALLBACK.Execute();
		}
	}

	/// <summary>
	/// One payload covers three outcomes, checked in this order: nobody was found, the server
	/// matched a real player despite the bot request, or a bot opponent must be assembled from
	/// table1 to table3. The same already-challenged guard as the waiting handler applies.
	/// </summary>
	private void OnAPI_1VS1ARENA_BOT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

		// 이미 대결 신청을 한 경우 처리를 하지 않습니다.
		if (this.m_vCHARs[this.m_btSlotIndex].a_iArenaSerialNo > 0)
			return;

		EventDelegate pCALLBACK = null;
		EventDelegate pREQMATCH = null;
		EventDelegate pCANCEL = null;
		if(TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI))
		{
			TM_SquareUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_SquareUI);
			GameObject vArenaPrepareUI = (null != vCurUI) ? vCurUI.GetPopupMenu(TM_NpcPrepareMenu.Arena) : null;
			TM_ArenaPrepareCtrl vComp = (null != vArenaPrepareUI) ? vArenaPrepareUI.GetComponent<TM_ArenaPrepareCtrl>() : null;
			if (null == vComp)
				return;

			pCALLBACK = this.CreateEventDelegate(vComp, "Arena_1vs1_bot_result");
			pREQMATCH = this.CreateEventDelegate(vComp, "RequestArenaMatch");
			pCANCEL = this.CreateEventDelegate(vComp, "CancelArenaMatch");
		}
		if(TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI))
		{
			TM_UIBaseMMO vCurUI = (TM_UIBase.a_vCurrentUI as TM_UIBaseMMO);
			if (null == vCurUI)
				return;

			pCALLBACK = this.CreateEventDelegate(vCurUI, "Arena_1vs1_bot_result");
			pREQMATCH = this.CreateEventDelegate(vCurUI, "RequestArenaMatch");
			pCANCEL = this.CreateEventDelegate(vCurUI, "CancelArenaMatch");
		}

		// 대전 매칭에 문제가 있어 봇전 매칭을 선택했어도, 간혹 서버가 대전매칭을 해주는 경우가 있습니다.
		JSONNode vTABLE = vRESULT["table0"][0];
		if (null == vTABLE || vTABLE.Count <= 0)
			return;

		long lTargetNum = TM_JSONCtrl.GetLONG(vTABLE, "Target No", 0);
		int iSerialNum = TM_JSONCtrl.GetINT(vTABLE, "Serial No", 0);
		string strNickName = TM_JSONCtrl.Get(vTABLE, "NickName");

		// 유저가 아무도 없었습니다. 대결 신청 UI 초기화가 필요합니다.
		if (string.IsNullOrEmpty(strNickName) && null != pREQMATCH && null != pCANCEL && 0 == iSerialNum)
		{
			pCALLBACK.parameters[0] = new EventDelegate.Parameter(0L);
			pCALLBACK.parameters[1] = new EventDelegate.Parameter(0);
			pCALLBACK.parameters[2] = new EventDelegate.Parameter(String.Empty);
			pCALLBACK.Execute();
			return;
		}

		// 대전 매칭에 성공했다면? 시리얼 번호가 0보다 클테니... 조건 체크를 하지 않아도 무방.
		if (lTargetNum > 0)
		{
			pCALLBACK.parameters[0] = new EventDelegate.Parameter(lTargetNum);
			pCALLBACK.parameters[1] = new EventDelegate.Parameter(iSerialNum);
			pCALLBACK.parameters[2] = new EventDelegate.Parameter(strNickName);
			pCALLBACK.Execute();
			return;
		}


		// 대전에 실패했다면?
		// 유저 데이터로부터 봇으로 참여하고자 하는 유저의 데이터를 생성합니다.
		JSONNode vTABLE1 = vRESULT["table1"][0];
		if (null == vTABLE1 || vTABLE1.Count <= 0)
			return;

		long lExpPoint = TM_JSONCtrl.GetLONG(vTABLE1, "EXP", 0);
		TM_ClassType eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(vTABLE1, "CLASS ID", 0);
		string strGuildName = TM_JSONCtrl.Get(vTABLE1, "Guild Name");
        int iGuildMark = TM_JSONCtrl.GetINT(vTABLE1, "Guild Symbol", -1);

        // table2: Gear
        JSONNode vTABLE2 = vRESULT["table2"];
        // The array is sized to the row count of table2. A row whose item ID is not found leaves
        // its slot null, so receivers must tolerate null entries.
        TM_GearItem[] vBotGears = new TM_GearItem[vTABLE2.Count];
        if (vTABLE2 != null)
        {
            for (int i = 0; i < vTABLE2.Count; i++)
            {
                int iItemID = TM_JSONCtrl.GetINT(vTABLE2[i], "ITEM ID", 0);
                byte btItemGrade = TM_JSONCtrl.GetBYTE(vTABLE2[i], "ITEM GRADE", 0);
                byte btItemLevel = TM_JSONCtrl.GetBYTE(vTABLE2[i], "ITEM LEVEL", 0);
                int[] iItemOptions = { 
						TM_JSONCtrl.GetINT(vTABLE2[i], "OPTION 1", 0), 
						TM_JSONCtrl.GetINT(vTABLE2[i], "OPTION 2", 0) , 
						TM_JSONCtrl.GetINT(vTABLE2[i], "OPTION 3", 0) 
				};
                float[] fItemRates = { 
						TM_JSONCtrl.GetFLOAT(vTABLE2[i], "OPTION RATE 1", 0), 
						TM_JSONCtrl.GetFLOAT(vTABLE2[i], "OPTION RATE 2", 0) , 
						TM_JSONCtrl.GetFLOAT(vTABLE2[i], "OPTION RATE 3", 0) 
				};

                TM_ItemData pDATA = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID);
                vBotGears[i] = TM_GearItem.CreateItem<TM_GearItem>(pDATA);
                if (vBotGears[i] == null)
                    continue;
                vBotGears[i].a_eGrade = (TM_ItemGradeType)btItemGrade;
                vBotGears[i].a_iUpgrade = btItemLevel;
                // Three option IDs are paired by index with three rates. An ID the chart does not
                // know is skipped. Options are keyed by stat type, so when two options share a
                // stat type only the first is kept.
                for (int j = 0; j < iItemOptions.Length; j++)
                {
                    TM_ItemOptionData pDATA2 = TM_GlobalChartMGR.a_inst.GetOption(iItemOptions[j]);
                    if (pDATA2 == null) 
                        continue;
                    TM_ItemOptionBase pOPTION = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(pDATA2, vBotGears[i].a_vItemData, fItemRates[j]);
                    if (pOPTION == null) 
                        continue;
                    if (!vBotGears[i].a_dicItemOptions.ContainsKey(pDATA2.a_eStatType))
                        vBotGears[i].a_dicItemOptions.Add(pDATA2.a_eStatType, pOPTION);
                }

                // Stats are recomputed only after grade, upgrade level and options are all set, so
                // they are included in the result.
                vBotGears[i].UpdateSTATs();
            }
        }

        // table3: Skill
        JSONNode vTABLE3 = vRESULT["table3"];
        // Same layout as the gear array: a skill ID the chart does not know leaves a null slot.
        TM_CharSkillBase[] vBotSkills = new TM_CharSkillBase[vTABLE3.Count];
        if (vTABLE3 != null)
        {
            for (int i = 0; i < vTABLE3.Count; i++)
            {
                int iSkillID = TM_JSONCtrl.GetINT(vTABLE3[i], "SKILL ID", 0);
                byte[] btSkillLevels = { TM_JSONCtrl.GetBYTE(vTABLE3[i], "SKILL LEVEL 0", 0), 
                                                        TM_JSONCtrl.GetBYTE(vTABLE3[i], "SKILL LEVEL 1", 0), 
                                                        TM_JSONCtrl.GetBYTE(vTABLE3[i], "SKILL LEVEL 2", 0) };

                TM_CharSkillBase pSKILL = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, iSkillID));
                if (pSKILL == null)
                    continue;

                if (pSKILL.a_iSkillLevel != null)
                {
                    // btSkillLevels always has three entries while the loop runs over the skill's
                    // own level array, so this relies on a_iSkillLevel having at most three slots.
                    for (int j = 0; j < pSKILL.a_iSkillLevel.Length; j++)
                        pSKILL.a_iSkillLevel[j] = btSkillLevels[j];
                }

                pSKILL.UpdateSTATs();
                vBotSkills[i] = pSKILL;
            }
        }

        // 결과 콜백 전달
        if (null != pCALLBACK)
        {
			// Reached only when lTargetNum is not positive, so the receiver gets a non-positive
			// target together with the bot's full profile, gear and skills in nine positional
			// parameters.
			pCALLBACK.parameters[0] = new EventDelegate.Parameter(lTargetNum);
			pCALLBACK.parameters[1] = new EventDelegate.Parameter(iSerialNum);
			pCALLBACK.parameters[2] = new EventDelegate.Parameter(strNickName);
			pCALLBACK.parameters[3] = new EventDelegate.Parameter(lExpPoint);
			pCALLBACK.parameters[4] = new EventDelegate.Parameter(eClassType);
			pCALLBACK.parameters[5] = new EventDelegate.Parameter(strGuildName);
            pCALLBACK.parameters[6] = new EventDelegate.Parameter(iGuildMark);
            pCALLBACK.parameters[7] = new EventDelegate.Parameter(vBotGears);
            pCALLBACK.parameters[8] = new EventDelegate.Parameter(vBotSkills);
            pCALLBACK.Execute();
        }
    }

	/// <summary>
	/// Acts only while a TM_PlayUI with a result UI is current. A nonzero "Result" in table0 ends
	/// the handler before the callback fires and before resources are updated.
	/// </summary>
	private void OnAPI_1VS1ARENA_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

        TM_PlayUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
		EventDelegate pCALLBACK = null;
		// Casting to UnityEngine.Object makes the comparison use Unity's overloaded equality, so a
		// destroyed component also counts as null.
		if (null == (UnityEngine.Object)vCurUI)
			return;

		TM_ResultCtrl vResultUI = vCurUI.a_vResultUI;
		if (null == (UnityEngine.Object)vResultUI)
			return;

		pCALLBACK = this.CreateEventDelegate(vResultUI, "ArenaResult");

		// 결과를 보기에 앞서 에러가 나지 않았는지 확인 합니다.
		JSONNode vTABLE = vRESULT["table0"][0];
		if (null == vTABLE || vTABLE.Count <= 0)
			return;

		int iResult = TM_JSONCtrl.GetINT(vTABLE, "Result", 0);
		if (iResult != 0)
			return;

		TM_ArenaLeagueType eLeague = (TM_ArenaLeagueType)TM_JSONCtrl.GetBYTE(vTABLE, "League", 0);
		int iWinCount = TM_JSONCtrl.GetINT(vTABLE, "Win Count", 0);
		int iGainPoint = TM_JSONCtrl.GetINT(vTABLE, "Gain Point", 0);
		int iGainTotal = TM_JSONCtrl.GetINT(vTABLE, "Gain Total", 0);
		int iPoint = TM_JSONCtrl.GetINT(vTABLE, "Point", 0);
		// Any nonzero "Result Win" byte counts as a win; a missing field counts as a loss.
		bool bResult = (TM_JSONCtrl.GetBYTE(vTABLE, "Result Win", 0) == 0) ? false : true;

		// 결과 콜백 전달
		if (null != pCALLBACK)
		{
			pCALLBACK.parameters[0] = new EventDelegate.Parameter(eLeague);
			pCALLBACK.parameters[1] = new EventDelegate.Parameter(iWinCount);
			pCALLBACK.parameters[2] = new EventDelegate.Parameter(iGainPoint);
			pCALLBACK.parameters[3] = new EventDelegate.Parameter(iGainTotal);
			pCALLBACK.parameters[4] = new EventDelegate.Parameter(iPoint);
			pCALLBACK.parameters[5] = new EventDelegate.Parameter(bResult);
			pCALLBACK.Execute();
		}

		// 리소스 업데이트
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);
	}

	/// <summary>
	/// Only "Result" 0 triggers a reset; every other code is ignored. In the square, the prepare
	/// popup's ResetArenaMatchingUI runs. In play, the result UI's wait popup is removed and the
	/// waiting time is set to -1.
	/// </summary>
	private void OnAPI_1VS1ARENA_CANCEL(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

		JSONNode vTABLE = vRESULT["table0"][0];
		if (null == vTABLE || vTABLE.Count <= 0)
			return;

		// 이미 대결 신청을 한 경우 처리를 하지 않습니다.
		if (this.m_vCHARs[this.m_btSlotIndex].a_iArenaSerialNo > 0)
			return;

		int iResult = TM_JSONCtrl.GetINT(vTABLE, "Result", 0);
		switch (iResult)
		{
			case 0:
				{
					// 초기화 진행
					TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
					if (null != vSquareUI)
					{
						GameObject vArenaPrepareUI = vSquareUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
						TM_ArenaPrepareCtrl vComp = vArenaPrepareUI.GetComponent<TM_ArenaPrepareCtrl>();
						if (null != vComp)
							this.ExecDelegate(this.CreateEventDelegate(vComp, "ResetArenaMatchingUI"));
					}

					TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
					if((null != vPlayUI) && (null != vPlayUI.a_vResultUI))
					{
						vPlayUI.a_vResultUI.DestroyWaitUI();
						vPlayUI.a_fArenaMatchWatingTime = -1f;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Maps each row to a TM_ArenaRankITEMINFO, keeping row order. A null or empty table returns
	/// null rather than an empty array, so callers must check for null.
	/// </summary>
	private TM_ArenaRankITEMINFO[] ReadRankParser(JSONNode vTable)
	{
		if (null == vTable || vTable.Count <= 0)
			return null;

		List<TM_ArenaRankITEMINFO> vRankInfos = new List<TM_ArenaRankITEMINFO>();
		for (int i = 0; i < vTable.Count; i++)
		{
			int iRank = TM_JSONCtrl.GetINT(vTable[i], "Rank", 0);
			long lAccountNum = TM_JSONCtrl.GetLONG(vTable[i], "Account No", 0);
			string strNickName = TM_JSONCtrl.Get(vTable[i], "NickName");
			long lMySelfNum = TM_JSONCtrl.GetLONG(vTable[i], "Char No", 0);
			byte btGameDBNum = TM_JSONCtrl.GetBYTE(vTable[i], "GameDB", 0);
			int iPoint = TM_JSONCtrl.GetINT(vTable[i], "Point", 0);
			int iWin = TM_JSONCtrl.GetINT(vTable[i], "Win", 0);
			int iLoss = TM_JSONCtrl.GetINT(vTable[i], "Loss", 0);

			vRankInfos.Add(new TM_ArenaRankITEMINFO(iRank, lAccountNum, strNickName, lMySelfNum, btGameDBNum, iPoint, iWin, iLoss));
		}

		if (null != vRankInfos && vRankInfos.Count > 0)
			return TM_Util.ListToArray<TM_ArenaRankITEMINFO>(vRankInfos);
		else
			return null;
	}

	/// <summary>
	/// Calls SetINFO once per row of table0 on the arena prepare popup, and only while the square
	/// is showing it. The class is read with m_strClassKEY, whereas other handlers here use the
	/// literal "CLASS ID".
	/// </summary>
	private void OnAPI_ARENA_LOAD_CHARBASE(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

		TM_SquareUI vCurUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		GameObject vArenaPrepareUI = (null == (UnityEngine.Object)vCurUI) ? null : vCurUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
		if (null == vArenaPrepareUI)
			return;

		TM_ArenaPrepareCtrl vComp = vArenaPrepareUI.GetComponent<TM_ArenaPrepareCtrl>();
		if (null == vComp)
			return;

		JSONNode vTABLE0 = vRESULT["table0"];
		if (null == vTABLE0)
			return;

		for (int i = 0; i < vTABLE0.Count; i++)
		{
			long lAccountNum = TM_JSONCtrl.GetLONG(vTABLE0[i], "Account No", 0);
			long lMyselfNum = TM_JSONCtrl.GetLONG(vTABLE0[i], "Char No", 0);

            long lExpPoint = TM_JSONCtrl.GetLONG(vTABLE0[i], "Exp", 0);
            TM_ClassType eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(vTABLE0[i], m_strClassKEY, 0);

            vComp.SetINFO(lAccountNum, lMyselfNum, lExpPoint, eClassType);
        }
	}

	/// <summary>
	/// Builds another character's gear and skills and shows them. Which popup is used depends on
	/// the top menu style at the moment the response arrives.
	/// </summary>
	private void OnAPI_ARENA_LOAD_CHARPOWERINFO(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		if (null == vRESULT || vRESULT.Count < 1)
			return;

        JSONNode vTABLE0 = vRESULT["table0"][0];
        if (null == vTABLE0 || vTABLE0.Count <= 0)
            return;

        long lExpPoint = TM_JSONCtrl.GetLONG(vTABLE0, "EXP", 0);
        TM_ClassType eClassType = (TM_ClassType)TM_JSONCtrl.GetBYTE(vTABLE0, "CLASS ID", 0);
        string strGuildName = TM_JSONCtrl.Get(vTABLE0, "Guild Name");
        int iGuildMark = TM_JSONCtrl.GetINT(vTABLE0, "Guild Symbol", -1);

        // table1: Gear
        JSONNode vTABLE1 = vRESULT["table1"];
        if (null == vTABLE1)
			return;

		// Gear rows are built exactly as in the bot handler: unknown items leave null slots, and
		// options of a stat type already present are ignored.
		TM_GearItem[] vBotGears = new TM_GearItem[vTABLE1.Count];
		for (int i = 0; i < vTABLE1.Count; i++)
		{
			int iItemID = TM_JSONCtrl.GetINT(vTABLE1[i], "ITEM ID", 0);
			byte btItemGrade = TM_JSONCtrl.GetBYTE(vTABLE1[i], "ITEM GRADE", 0);
			byte btItemLevel = TM_JSONCtrl.GetBYTE(vTABLE1[i], "ITEM LEVEL", 0);
			int[] iItemOptions = { 
					TM_JSONCtrl.GetINT(vTABLE1[i], "OPTION 1", 0), 
					TM_JSONCtrl.GetINT(vTABLE1[i], "OPTION 2", 0) , 
					TM_JSONCtrl.GetINT(vTABLE1[i], "OPTION 3", 0) 
			};
            float[] fItemRates = { 
					TM_JSONCtrl.GetFLOAT(vTABLE1[i], "OPTION RATE 1", 0), 
					TM_JSONCtrl.GetFLOAT(vTABLE1[i], "OPTION RATE 2", 0) , 
					TM_JSONCtrl.GetFLOAT(vTABLE1[i], "OPTION RATE 3", 0) 
			};

			TM_ItemData pDATA = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iItemID);
			vBotGears[i] = TM_GearItem.CreateItem<TM_GearItem>(pDATA);
			if (vBotGears[i] == null)
				continue;
			vBotGears[i].a_eGrade = (TM_ItemGradeType)btItemGrade;
			vBotGears[i].a_iUpgrade = btItemLevel;
			for (int j = 0; j < iItemOptions.Length; j++)
			{
				TM_ItemOptionData pDATA2 = TM_GlobalChartMGR.a_inst.GetOption(iItemOptions[j]);
				if (pDATA2 == null)
					continue;
                TM_ItemOptionBase pOPTION = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(pDATA2, vBotGears[i].a_vItemData, fItemRates[j]);
				if (pOPTION == null)
					continue;
                if (!vBotGears[i].a_dicItemOptions.ContainsKey(pDATA2.a_eStatType))
					vBotGears[i].a_dicItemOptions.Add(pDATA2.a_eStatType, pOPTION);
			}
			vBotGears[i].UpdateSTATs();
        }

		// table2: Skill
		JSONNode vTABLE2 = vRESULT["table2"];
		// Unlike an empty gear table, an empty skill table ends the handler, so no detail popup is
		// shown for such a response.
		if (null == vTABLE2 || vTABLE2.Count <= 0)
			return;

		TM_CharSkillBase[] vBotSkills = new TM_CharSkillBase[vTABLE2.Count];
		for (int i = 0; i < vTABLE2.Count; i++)
		{
			int iSkillID = TM_JSONCtrl.GetINT(vTABLE2[i], "SKILL ID", 0);
			byte[] btSkillLevels = {TM_JSONCtrl.GetBYTE(vTABLE2[i], "SKILL LEVEL 0", 0), 
										TM_JSONCtrl.GetBYTE(vTABLE2[i], "SKILL LEVEL 1", 0), 
										TM_JSONCtrl.GetBYTE(vTABLE2[i], "SKILL LEVEL 2", 0)};

			TM_CharSkillBase pSKILL = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, iSkillID));
			if (pSKILL == null)
				continue;

			if (pSKILL.a_iSkillLevel != null)
			{
				for (int j = 0; j < pSKILL.a_iSkillLevel.Length; j++)
					pSKILL.a_iSkillLevel[j] = btSkillLevels[j];
			}
			pSKILL.UpdateSTATs();
			vBotSkills[i] = pSKILL;
		}

		// 대결 신청 중이 경우에는 팝업 모습이 다릅니다.
		TM_SquareUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_SquareUI);
		if (null == (UnityEngine.Object)vCurUI)
			return;

		TM_MenuStyle eMenuType = vCurUI.a_vTopMenu.a_eMenuType;
		switch(eMenuType)
		{
			// While the top menu is in ArenaPrepare, the details go to the prepare popup, which
			// shows them differently during a challenge.
			case TM_MenuStyle.ArenaPrepare:
				{
					GameObject vArenaPrepareUI = vCurUI.GetPopupMenu(TM_NpcPrepareMenu.Arena);
					if(null == (UnityEngine.Object)vArenaPrepareUI)
						return;
		
					TM_ArenaPrepareCtrl vComp = vArenaPrepareUI.GetComponent<TM_ArenaPrepareCtrl>();
					if (null == vComp)
						return;

					vComp.ShowDetailInfo(vBotGears, vBotSkills, lExpPoint, eClassType, strGuildName, iGuildMark);
				}
				break;
			// Any other menu style opens the ranking user-info popup over the total ranking
			// control. The nickname comes from the static TM_TotalRankingItemCtrl.a_strNickName,
			// not from the response.
			default:
				{
					if ((UnityEngine.Object)vCurUI.a_vTotalRankingCTRL != null)
						vCurUI.ShowUserInfo(vBotGears, vBotSkills, lExpPoint, TM_TotalRankingItemCtrl.a_strNickName, strGuildName, iGuildMark, eClassType, TM_MenuStyle.RankingInfoClose, true, TM_UIBase.a_vCurrentUI.a_vTotalRankingCTRL.gameObject);
				}
				break;
		}
	}

	/// <summary>
	/// A missing table0 retries the update from API_BEGIN_UPDATE. "Result" defaults to -1, so an
	/// absent field counts as failure.
	/// </summary>
	private void OnAPI_1VS1ARENA_WIN_MAINTAIN(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		JSONNode vTABLE0 = (null == vRESULT) ? null : vRESULT["table0"];
		if (null == vTABLE0)
		{
			this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vTABLE0[0], "Result", -1);
		if (iResult < 0)
		{
			// Setting Wait first holds the step machine while the message box or retry is pending.
			// For -18, the box's single OK button calls ResetStepSkip.
			this.m_eSTEP = STEP.Wait;
			switch (iResult)
			{
				case -18: // 연승유지 중 오딘이 부족했습니다.
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new String[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { this.CreateEventDelegate(this, "ResetStepSkip") } }, true);
					break;
				default:
					this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
					break;
			}
			return;
		}

		TM_PlayUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
		// The result control is found by searching the children of the play UI's popup root.
		TM_ResultCtrl vResultUI = (null == (UnityEngine.Object)vCurUI) ? null : vCurUI.a_vPopupUIs.GetComponentInChildren<TM_ResultCtrl>();
		if (null == (UnityEngine.Object)vResultUI)
		{
			this.ResetStepSkip();
			return;
		}

		// 연승 유지 성공!!
		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

		// Resources are applied before this call so the result UI sees the new balances.
		// SendMessage invokes "OnWinMaintainOK" by name on the result UI's GameObject, and the
		// step then advances to Next.
		vResultUI.SendMessage("OnWinMaintainOK");
        this.m_eSTEP = STEP.Next;
    }

	/// <summary>
	/// Uses the same error handling as the win-streak handler. On success it applies the resources
	/// in table1, calls OnResurrection(true) on the result UI and sets the step to Completed rather
	/// than Next.
	/// </summary>
	private void OnAPI_CHARACTER_REVIVAL(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		JSONNode vTABLE0 = (null == vRESULT) ? null : vRESULT["table0"];
		if (null == vTABLE0)
		{
			this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
			return;
		}

		int iResult = TM_JSONCtrl.GetINT(vTABLE0[0], "Result", -1);
		if (iResult < 0)
		{
			this.m_eSTEP = STEP.Wait;
			switch (iResult)
			{
				case -18: // 부활 중 오딘이 부족했습니다.
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_odin_shortage"), new String[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { this.CreateEventDelegate(this, "ResetStepSkip") } }, true);
					break;
				default:
					this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
					break;
			}
			return;
		}

		TM_PlayUI vCurUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
		// Returning here leaves m_eSTEP as it was; no retry or reset is issued.
		if (null == (UnityEngine.Object)vCurUI)
			return;

		JSONNode vTABLE1 = vRESULT["table1"][0];
		// An empty first row of table1 is treated as failure and handled by ResetStepSkip instead
		// of a retry.
		if (null == vTABLE1 || vTABLE1.Count <= 0)
		{
			this.ResetStepSkip();
			return;
		}

		OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

		TM_ResultCtrl vResultUI = (null == (UnityEngine.Object)vCurUI.a_vPopupUIs) ? null : vCurUI.a_vPopupUIs.GetComponentInChildren<TM_ResultCtrl>();
		if (null == (UnityEngine.Object)vResultUI)
		{
			this.ResetStepSkip();
			return;
		}

		vResultUI.OnResurrection(true);
		this.m_eSTEP = STEP.Completed;
    }

	/// <summary>
	/// The three result collections are cleared first, so afterwards they describe only this
	/// response, and they stay empty if it fails.
	/// </summary>
	private void OnAPI_MAIL_GETREWARD(JSONNode vRESULT, bool bERROR, string strERROR)
	{
		TM_MailMGR.a_inst.a_vResultMailGUID.Clear();
		TM_MailMGR.a_inst.a_dicResultResources.Clear();
		TM_MailMGR.a_inst.a_vResultItemGUID.Clear();

		// The whole response must have "result" 0 and a non-empty "DATA" array; otherwise the
		// update is retried from API_BEGIN_UPDATE.
		if (null == vRESULT ||
			true == bERROR ||
			TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
		{
			this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
			return;
		}

		if (vRESULT["DATA"] == null ||
			vRESULT["DATA"].Count < 1)
		{
			this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
			return;
		}

		// Each DATA entry is one mail's outcome, processed in order. A failing entry retries and
		// returns at once, so earlier entries' items, resources and collected GUIDs stay applied
		// and the selection is not cleared.
		for (int i = 0; i < vRESULT["DATA"].Count; i++)
		{
			JSONNode vDATA = vRESULT["DATA"][i];

			if (vDATA == null ||
				true == bERROR ||
				TM_JSONCtrl.GetINT(vDATA, "result", -1) != 0)
			{
				this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
				return;
			}

			// RESULT
			JSONNode vTABLE0 = vDATA["table0"][0];
			int iResult = TM_JSONCtrl.GetINT(vTABLE0, "Result", -1);

			// Only -1 and -2 abort. Any other code, including other negatives, falls through and
			// the entry is processed.
			switch (iResult)
			{
				case -1:	// 오류
				case -2:	// 계정 번호 불일치
					this.RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
					return;
			}

			// RESOURCE
			if (vDATA["table1"].Count > 0)
			{
				JSONNode vTABLE1 = vDATA["table1"][0];
				long lMailGUID = TM_JSONCtrl.GetLONG(vTABLE1, "GUID", 0);
				TM_ResourceType eResourceType = (TM_ResourceType)TM_JSONCtrl.GetINT(vTABLE1, m_strResourceTypeKEY, 0);
				long lResourceCount = TM_JSONCtrl.GetLONG(vTABLE1, m_strResourceCountKEY, 0);

				// An amount is tallied only if the resource type and mail GUID are positive and
				// the mail is still known to the manager. Amounts accumulate per type: two mails
				// of 100 and 50 of one type give 150.
				if (eResourceType > 0 &&
					lMailGUID > 0 &&
					TM_MailMGR.a_inst.ContainsMail(lMailGUID))
				{
					if (TM_MailMGR.a_inst.a_dicResultResources.ContainsKey(eResourceType))
						TM_MailMGR.a_inst.a_dicResultResources[eResourceType] += lResourceCount;
					else
						TM_MailMGR.a_inst.a_dicResultResources.Add(eResourceType, lResourceCount);
				}
			}

			// ITEM
			if (vDATA["table2"].Count > 0)
			{
				// Items are handed to OnAPI_ITEM_ADD, and every row's GUID is recorded, with 0
				// when the field is missing.
				OnAPI_ITEM_ADD(vDATA["table2"], bERROR, strERROR);

				for (int j = 0; j < vDATA["table2"].Count; j++)
					TM_MailMGR.a_inst.a_vResultItemGUID.Add(TM_JSONCtrl.GetLONG(vDATA["table2"][j], "GUID", 0));
			}

			// MAIL
			if (vDATA["table3"].Count > 0)
			{
				JSONNode vTABLE3 = vDATA["table3"][0];
				long lGUID = TM_JSONCtrl.GetLONG(vTABLE3, "GUID", 0);
				TM_MailMGR.a_inst.a_vResultMailGUID.Add(lGUID);
			}

			// 리소스 업데이트
			OnAPI_RESOURCE_UPDATE(vDATA["table4"], bERROR, strERROR);
		}

		// Reached only if every entry passed. The selection is then cleared and the step advances
		// to Next.
		TM_MailMGR.a_inst.a_lSelectedGUIDs.Clear();

		this.m_eSTEP = STEP.Next;
	}
	#endregion


	/// <summary>
	/// Updates one entry per row, keyed by the type under m_strResourceTypeKEY. The count getter
	/// falls back to the stored amount. In overwrite mode a row without a count therefore keeps its
	/// value; in add mode that fallback is added, doubling the stored amount. A type seen for the
	/// first time is inserted with the row's count, or 0.
	/// </summary>
	private void OnAPI_RESOURCE_UPDATE(JSONNode vRESULT, bool bERROR, string strERROR, bool bAddResource = false)
	{
		if(null == vRESULT || vRESULT.Count <= 0)
			return;

		// 금화/할콘 획득 정보를 미션 카운트에 가산합니다.
		long lPrevGold = this.a_lGold;
		// Gold and the five elemental halcon balances are captured before any row is applied so
		// the gains can be measured afterwards. The loops index by the enum value from Fire up to
		// 4.
		long[] iPrevHalcons = new long[5];
		for(TM_ElementType i = TM_ElementType.Fire ; (int)i < 5 ; ++i)
			iPrevHalcons[(int)i] = this.GetElementalHalcon(i);

		for (int i = 0; i < vRESULT.Count; ++i)
		{
			TM_ResourceType eType = (TM_ResourceType)(int)TM_JSONCtrl.GetLONG(vRESULT[i], m_strResourceTypeKEY, 0);
			if(m_vResources.ContainsKey(eType))
			{
				if(bAddResource)
					m_vResources[eType] += TM_JSONCtrl.GetLONG(vRESULT[i], m_strResourceCountKEY, (long)m_vResources[eType]);
				else
					m_vResources[eType] = TM_JSONCtrl.GetLONG(vRESULT[i], m_strResourceCountKEY, (long)m_vResources[eType]);
			}
			else
			{
				m_vResources.Add(eType, TM_JSONCtrl.GetLONG(vRESULT[i], m_strResourceCountKEY, 0));
			}

			// The charge time from m_strResourceTimeKEY replaces the stored one for every row,
			// whether or not add mode is on.
			if(m_vKeyChargeTime.ContainsKey(eType))
			{
				m_vKeyChargeTime[eType] = TM_JSONCtrl.GetDateTime(vRESULT[i], m_strResourceTimeKEY);
			}
			else
			{
				m_vKeyChargeTime.Add(eType, TM_JSONCtrl.GetDateTime(vRESULT[i], m_strResourceTimeKEY));
			}
		}

		// Only increases count toward missions, and the gold gain is narrowed to int. For example,
		// 1,000 rising to 1,500 adds 500 to earn_gold, while a drop adds nothing.
		if (this.a_lGold - lPrevGold > 0)
			TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.earn_gold, (int)(this.a_lGold - lPrevGold));

		int iAddedHalcon = 0;
		// Halcon gains are summed across elements with each element's losses ignored: fire +3,
		// water +2 and earth -4 add 5 to earn_halcon.
		for (TM_ElementType i = TM_ElementType.Fire; (int)i < 5; ++i)
		{
			if (this.GetElementalHalcon(i) - iPrevHalcons[(int)i] > 0)
				iAddedHalcon += this.GetElementalHalcon(i) - (int)iPrevHalcons[(int)i];
		}

		if (iAddedHalcon > 0)
			TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.earn_halcon, iAddedHalcon);

		// Mission progress is evaluated on every call with a non-empty table, even when nothing
		// was gained.
		TM_MissionMGR.a_inst.ProgressMission();
	}
}
#endregion
