// The dungeons: the daily dungeon's prepare popup (its boss explanations, difficulty marks, rate and element odin
// labels, the insert button with the stage it loads, the buttons), the Tower of Kaya's popup and floors, the subjugation's
// popup and maps, the raid's popup, difficulties and reward tickets, the dungeon stage scenes, the result's rewards, and the sweep of a cleared stage from its prepare window.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterDungeons()
	{
		Resources.RegisterPrefab("day_dungeon_prepare_popup", vOBJ =>
		{
			TM_DayDungeonCtrl vCtrl = vOBJ.AddComponent<TM_DayDungeonCtrl>();
			foreach (string strElement in new[] { "Fire", "Ice", "Thunder", "Poison", "Dark" })
				Set(vCtrl, "m_str" + strElement + "BossExplainKEYs", new[] { "text_key_boss_" + strElement.ToLower() + "_explain_0", "text_key_boss_" + strElement.ToLower() + "_explain_1" });
			string[] vLevels = Names(typeof(TM_Difficulty)), vElements = { "0", "1", "2", "3", "4" };
			Fill(vCtrl, "m_vSelectStageLevelEnable", vOBJ, Prefix("level_on_", vLevels));
			Fill(vCtrl, "m_vSelectStageLevelDisable", vOBJ, Prefix("level_off_", vLevels));
			Fill(vCtrl, "m_vElementOdinCount", vOBJ, Prefix("element_odin_", vElements));
			Fill(vCtrl, "m_vElementOdinSprite", vOBJ, Prefix("element_odin_icon_", vElements));
			Fill(vCtrl, "m_vElementKeySprite", vOBJ, Prefix("element_key_icon_", vElements));
			// a rate button per rate (its index the rate), each with its odin label
			GameObject vRates = (GameObject)Get(vCtrl, "m_vSelectMagnification_Popup");
			Fill(vCtrl, "m_vRateOdinCount", vRates, Prefix("odin_", new[] { "0", "1", "2", "3" }));
			for (int i = 1; i <= 3; i++)
			{
				GameObject vRate = Child(vRates, "rate" + i);
				vRate.AddComponent<TM_IndexCtrl>().a_iIndex = i;
				Touch(vRate, vCtrl, "SelectMagnification").parameters[0].obj = vRate.GetComponent<TM_IndexCtrl>();
			}
			vRates.SetActive(false);
			((GameObject)Get(vCtrl, "m_vSelectElementPopup")).SetActive(false);
			GameObject vInsert = (GameObject)Get(vCtrl, "m_vInsertButton");
			vInsert.AddComponent<TM_StageCtrl>();
			Touch(vInsert, vCtrl, "OnClick_InsertDungeon");
			Touch((GameObject)Get(vCtrl, "m_vNextButton"), vCtrl, "OnClick_BossExplain");
			Touch(((UILabel)Get(vCtrl, "m_vSelectMagnificationLabel")).gameObject, vCtrl, "SelectMagnification_Button");
			Touch(Child(vOBJ, "exit"), vCtrl, "OnClickExit");
		});
		// The Tower of Kaya: the NPC's talk, the two rewards, the floor list's panel, the insert button with the stage it
		// loads; a floor of the list, touched to choose it, with its level, lock, reward icon and the buttons of an open
		// and a closed floor.
		Resources.RegisterPrefab("tower_of_kaya_prepare_popup", vOBJ =>
		{
			TM_KayaPrepareCtrl vCtrl = vOBJ.AddComponent<TM_KayaPrepareCtrl>();
			Set(vCtrl, "m_vNpcTalkKEYs", new[] { "text_key_kaya_npc_talk_0" });
			string[] vRewards = { "first", "second" };
			Fill(vCtrl, "m_vRewardItemIcon", vOBJ, Prefix("reward_icon_", vRewards));
			Fill(vCtrl, "m_vRewardItemCount", vOBJ, Prefix("reward_count_", vRewards));
			Fill(vCtrl, "m_vRewardItemName", vOBJ, Prefix("reward_name_", vRewards));
			((UIScrollView)Get(vCtrl, "m_vScrollView")).gameObject.AddComponent<UIPanel>();
			GameObject vInsert = (GameObject)Get(vCtrl, "m_vInsertButton");
			vInsert.AddComponent<TM_StageCtrl>();
			Touch(vInsert, vCtrl, "OnClick_InsertDungeon");
			Touch(Child(vOBJ, "exit"), vCtrl, "OnClickExit");
		});
		Resources.RegisterPrefab("ui_kaya_stage_item", vOBJ =>
		{
			TM_KayaStageItemCtrl vItem = vOBJ.AddComponent<TM_KayaStageItemCtrl>();
			Fill(vItem, "m_vButton", vOBJ, new[] { "open", "closed" });
			((GameObject[])Fill(vItem, "m_vLock", vOBJ, new[] { "lock" }))[0].AddComponent<UISprite>().spriteName = "icon_lock";
			Fill(vItem, "m_vStageLevel", vOBJ, new[] { "level" });
			Fill(vItem, "m_vRewardIcon", vOBJ, new[] { "reward" });
			Fill(vItem, "m_vRewardSprite", vOBJ, new[] { "reward_icon" });
			Touch(vOBJ, vItem, "OnClickStage");
		});
		// The subjugation: the NPC's talk, a button per difficulty (open, touched to choose it, in the chosen and the other
		// colour) and its lock, the labels, the rewards, the occupation marks and the start; a map of the list, touched to
		// choose it, with its select mark (off until chosen), lock, title and the occupying guild's symbol.
		Resources.RegisterPrefab("subjugate_prepare_popup", vOBJ =>
		{
			TM_SubjugatePrepareCtrl vCtrl = vOBJ.AddComponent<TM_SubjugatePrepareCtrl>();
			Set(vCtrl, "m_vNpcTalks", new[] { "text_key_subjugate_npc_talk_0" });
			string[] vLevels = Names(typeof(TM_Difficulty));
			foreach (GameObject vOpen in (GameObject[])Fill(vCtrl, "m_vDifficultyOpens", vOBJ, Prefix("difficulty_", vLevels)))
			{
				vOpen.AddComponent<UISprite>();
				Touch(vOpen, vCtrl, "OnDifficultySelect").parameters[0].obj = vOpen;
			}
			Fill(vCtrl, "m_vDifficultyLocks", vOBJ, Prefix("lock_", vLevels));
			Set(vCtrl, "m_vColor", new Color32[] { new Color32(255, 255, 255, 255), new Color32(128, 128, 128, 255) });
			Fill(vCtrl, "m_vLabels", vOBJ, Names(vCtrl.GetType().GetNestedType("TM_SubjugatePrepareLabel", m_eFlags)));
			Fill(vCtrl, "m_vRewardLabel", vOBJ, new[] { "reward_gold", "reward_exp" });
			Fill(vCtrl, "m_vTerritoryOccupyState", vOBJ, new[] { "unoccupied", "occupied" });
			Touch(((TM_StageCtrl)Get(vCtrl, "m_vStageCtrl")).gameObject, vCtrl, "OnStartSubjugate");
			Touch(Child(vOBJ, "exit"), vCtrl, "CloseSuppressionPrepare");
		});
		Resources.RegisterPrefab("ui_item_subjugate", vOBJ =>
		{
			TM_SubjugateMapItemCtrl vItem = vOBJ.AddComponent<TM_SubjugateMapItemCtrl>();
			((GameObject)Get(vItem, "m_vSelectMARK")).SetActive(false);
			((GameObject)Get(vItem, "m_vLockMark")).AddComponent<UISprite>().spriteName = "icon_lock";
			Fill(vItem, "m_vSymbol", vOBJ, new[] { "mark", "frame" });
			Touch(vOBJ, vItem, "OnClickStage");
		});
		// The raid: the explanation, the friend list and three party slots that point back at the popup (the slot's
		// index, its full and empty state, name and rating; touched for the friend list), the start and the exit; a
		// friend of the list, touched to take it along; a difficulty (unselected and selected state, name, recommended rating; touched to choose it); a reward ticket (its
		// rating and quantity, its select mark off until chosen; touched to choose it).
		Resources.RegisterPrefab("raid_prepare_popup", vOBJ =>
		{
			TM_RaidPrepareCtrl vCtrl = vOBJ.AddComponent<TM_RaidPrepareCtrl>();
			Set(vCtrl, "m_strRaidExplainKEYs", new[] { "text_key_raid_explain_0" });
			Component vFriends = (Component)Get(vCtrl, "m_vFriendListCTRL");
			Wire(vFriends, "m_vParent", vCtrl);
			vFriends.gameObject.SetActive(false);
			TM_RaidInviteSlotCtrl[] vSlots = (TM_RaidInviteSlotCtrl[])Fill(vCtrl, "m_vSLOTs", vOBJ, Names(typeof(TM_RaidSlotInfo)));
			for (int i = 0; i < vSlots.Length; i++)
			{
				Set(vSlots[i], "m_eSLOTINDEX", (TM_RaidSlotInfo)i);
				Wire(vSlots[i], "m_vParentCTRL", vCtrl);
				Fill(vSlots[i], "m_vSlotState", vSlots[i].gameObject, new[] { "full", "empty" });
				Fill(vSlots[i], "m_vLabels", vSlots[i].gameObject, new[] { "nickname", "rating" });
				Touch(vSlots[i].gameObject, vCtrl, "DoPopupFriendList").parameters[0].obj = vSlots[i];
			}
			Touch(((TM_StageCtrl)Get(vCtrl, "m_vStageCTRL")).gameObject, vCtrl, "TryStartRaid");
			Touch(Child(vOBJ, "exit"), vCtrl, "DoCloseRaidPrepare");
		});
		Resources.RegisterPrefab("ui_raid_friend_item", vOBJ => Touch(vOBJ, vOBJ.AddComponent<TM_RaidFriendItemCtrl>(), "OnClickInviteFriend"));
		Resources.RegisterPrefab("ui_item_raid_difficulty", vOBJ =>
		{
			TM_RaidDifficultyItemCtrl vItem = vOBJ.AddComponent<TM_RaidDifficultyItemCtrl>();
			Fill(vItem, "m_vItemStates", vOBJ, new[] { "off", "on" });
			Fill(vItem, "m_vItemNames", vOBJ, new[] { "name_off", "name_on" });
			Fill(vItem, "m_vItemRcommValues", vOBJ, new[] { "rating_off", "rating_on" });
			Touch(vOBJ, vItem, "DoSelectResponse").parameters[0].obj = vOBJ;
		});
		Resources.RegisterPrefab("ui_item_raid_reward", vOBJ =>
		{
			TM_RaidRewardSlotCtrl vItem = vOBJ.AddComponent<TM_RaidRewardSlotCtrl>();
			Fill(vItem, "m_vLABELs", vOBJ, new[] { "rating", "quantity" });
			((GameObject)Get(vItem, "m_vSelectTween")).SetActive(false);
			Touch(vOBJ, vItem, "TrySelectReward");
		});
		foreach (string strStage in new[] { "ui_stage_daily", "ui_stage_kaya", "ui_stage_subjugate", "ui_stage_raid" })
			Scene(strStage, "TM_PlayUI", NoMenu);
		foreach (string strItem in new[] { "ui_material_item_small", "ui_material_item_kaya" })
			Resources.RegisterPrefab(strItem, vOBJ => vOBJ.AddComponent<TM_MaterialBoxItemCtrl>());
		Scene("ui_scene_stage", "TM_StageUI", vUI => { StageScene(vUI); Sweep(vUI); });
		// A run's row of a sweep's result: its number, EXP, gold and merit.
		Resources.RegisterPrefab("ui_item_suppress", vOBJ =>
		{
			Component vItem = vOBJ.AddComponent(Game("TM_AcquisitionITEM"));
			Fill(vItem, "m_vValues", vOBJ, Names(vItem.GetType().GetNestedType("E_ValueLabels", m_eFlags)));
		});
	}

	// The stage prepare window's sweeps of one and of three runs (with their tickets' label, sprite and touch area) and
	// the sweep's result window: the prepare window it goes back to, a label per drop grade at its place.
	static void Sweep(Component vUI)
	{
		TM_StagePrepareCtrl vPrepare = (TM_StagePrepareCtrl)Get(vUI, "m_vPrepareWindow");
		TM_SuppressionCtrl[] vSweeps = (TM_SuppressionCtrl[])Fill(vPrepare, "m_vSuppressionButtons", vPrepare.gameObject, new[] { "sweep_1", "sweep_3" });
		for (int i = 0; i < vSweeps.Length; i++)
		{
			Set(vSweeps[i], "m_lUseTicketQuantity", (long)(i == 0 ? 1 : 3));
			Wire(vSweeps[i], "m_vSprite", vSweeps[i].gameObject.AddComponent<UISprite>());
			Touch(vSweeps[i].gameObject, vSweeps[i], "StartSuppression");
			Wire(vSweeps[i], "m_vCollider", vSweeps[i].GetComponent<BoxCollider2D>());
		}
		TM_SuppressResultCtrl vResult = (TM_SuppressResultCtrl)Get(vPrepare, "m_vSuppressResult");
		Wire(vResult, "m_vPrepareWindow", vPrepare);
		string[] vGrades = Array.ConvertAll(new int[8], i => "grade");
		Fill(vResult, "m_vResultGradeLabel", vResult.gameObject, vGrades);
		Fill(vResult, "m_vResultGradeTransform", vResult.gameObject, Prefix("place_", vGrades));
		vResult.gameObject.SetActive(false);
	}

	// The raid's play panel: the damage, share and slider of the host and each bot (the bots' names, faces and revival
	// buttons are the game panel's).
	static void RaidPanel(TM_GamePanelCtrl vPanel, GameObject vOBJ)
	{
		foreach (string strField in new[] { "m_vDamageCalcLabel", "m_vDamageCalcPercentLabel", "m_vDamageSlider" })
			Fill(vPanel, strField, vOBJ, Prefix(strField.Substring(3) + "_", new[] { "host", "bot0", "bot1" }));
	}

	// The raid's result: the host's and each bot's face, level, name, share of the damage and its slider.
	static void RaidResult(TM_ResultCtrl vResult, GameObject vOBJ)
	{
		foreach (string strField in new[] { "m_vRaidCharClassIcon", "m_vRaidCharLevelLabel", "m_vRaidCharNickNameLabel", "m_vRaidContributionLabel", "m_vRaidSlider" })
			Fill(vResult, strField, vOBJ, Prefix(strField.Substring(3) + "_", new[] { "host", "bot0", "bot1" }));
	}
}
