// The 1v1 arena's prepare popup with its rank rows, the arena stage and its result groups, the champion's statue and
// its window, the town's real-time duel invitation, and the battlefield prepare popup's invite marks (its Awake shows
// one of the two as the town starts).
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	/// <summary>
	/// The stage the prepare popup starts, written into its m_iMapID.
	/// </summary>
	const int m_iArenaStage = 6001;

	static void RegisterArena()
	{
		// The prepare popup: its labels by TM_ArenaPrepareLabels, the tier marks, reward icons, the start buttons (key,
		// odin) and the cancel of the wait, the rank tabs; the arena stage it starts.
		Resources.RegisterPrefab("arena_prepare_popup", vOBJ =>
		{
			// The object stays inactive while its components are added and filled. Unity then runs
			// their Awake only at the SetActive(true) at the end, when every field is set.
			vOBJ.SetActive(false);
			MonoBehaviour vCtrl = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ArenaPrepareCtrl"));
			Type t = vCtrl.GetType();
			Set(vCtrl, "m_iMapID", m_iArenaStage);
			Fill(vCtrl, "m_vLabels", vOBJ, Names(t.GetNestedType("TM_ArenaPrepareLabels", m_eFlags)));
			// Takes only the first seven names of TM_ArenaLeagueType, in enum order. AsSpan throws
			// if the enum has fewer.
			Fill(vCtrl, "m_vTierIcons", vOBJ, Prefix("tier_", Names(typeof(TM_ArenaLeagueType)).AsSpan(0, 7).ToArray()));
			Fill(vCtrl, "m_vRewardTypeIcons", vOBJ, new[] { "reward_gold", "reward_odin" });
			Fill(vCtrl, "m_vFixedRewardIcons", vOBJ, Prefix("fixed_", Names(t.GetNestedType("TM_ArenaRewardIcon", m_eFlags))));
			Fill(vCtrl, "m_vTabs", vOBJ, new[] { "tab_league", "tab_all" });
			GameObject[] vButtons = (GameObject[])Fill(vCtrl, "m_vButtons", vOBJ, new[] { "btn_key", "btn_odin", "btn_cancel" });
			// Paired with the buttons by index: key start, odin start, cancel.
			string[] vCalls = { "OnStartUseKEY", "OnStartUseOdin", "CancelArenaMatch" };
			for (int i = 0; i < vButtons.Length; i++) Button(vButtons[i], out _).onClick.Add(new EventDelegate(vCtrl, vCalls[i]));
			// The cancel button stays hidden until a match wait starts.
			vButtons[2].SetActive(false);
			Set(vCtrl, "m_vStartButtonColliders", new[] { vButtons[0].GetComponent<BoxCollider2D>(), vButtons[1].GetComponent<BoxCollider2D>() });
			((GameObject)Get(vCtrl, "m_vMatchWait")).SetActive(false);
			Touch(Child(vOBJ, "btn_close"), vCtrl, "OnClose");
			Touch(Child(vOBJ, "btn_premium"), vCtrl, "OnClickPremiumBattle");
			Touch(Child(vOBJ, "btn_weekly_reward"), vCtrl, "OnWeeklyRewarLook");
			vOBJ.SetActive(true);
		});
		// The weekly reward: the league's name, the time left and its ten grades' rewards (each with a gold or odin mark),
		// the leagues' marks, the close.
		Resources.RegisterPrefab("popup_arena_reward", vOBJ =>
		{
			TM_ArenaRewardCtrl vCtrl = vOBJ.AddComponent<TM_ArenaRewardCtrl>();
			Fill(vCtrl, "m_vWeeklyRewardCtrlLabels", vOBJ, Names(typeof(TM_ArenaRewardCtrl).GetNestedType("TM_RewardLabels", m_eFlags)));
			string[] vGrades = new string[10];
			// The grade names are two-digit and one-based: i = 0 gives "01" and i = 9 gives "10",
			// so gold_01 through gold_10.
			for (int i = 0; i < vGrades.Length; i++) vGrades[i] = (i + 1).ToString("00");
			Fill(vCtrl, "m_vBasicRewardGoldICONs", vOBJ, Prefix("gold_", vGrades));
			Fill(vCtrl, "m_vBasicRewardOdinICONs", vOBJ, Prefix("odin_", vGrades));
			// These marks are found under the tier list, not under the popup's root.
			Fill(vCtrl, "m_vPopupTierSelectedMarks", (GameObject)Get(vCtrl, "m_vPopupTierList"), Prefix("tier_", Names(typeof(TM_ArenaLeagueType)).AsSpan(0, 7).ToArray()));
			Touch(Child(vOBJ, "btn_close"), vCtrl, "OnClickClose");
		});
		// A rank row: rank, nick, score and level labels, a class mark per class, the top-3 sprite and the plain rank.
		Resources.RegisterPrefab("ui_item_arena_rank", vOBJ =>
		{
			MonoBehaviour vItem = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ArenaRankListItemCtrl"));
			Fill(vItem, "m_vItemLabels", vOBJ, Names(vItem.GetType().GetNestedType("TM_AreanRankLabels", m_eFlags)));
			Fill(vItem, "m_vItemClassIcons", vOBJ, new[] { "class_berserker", "class_assassin", "class_warlock" });
			GameObject[] vShow = (GameObject[])Fill(vItem, "m_vRankingShowType", vOBJ, new[] { "top3", "rank" });
			// Only the top-3 entry gets a sprite here.
			vShow[0].AddComponent<UISprite>();
			Touch(Child(vOBJ, "btn_detail"), vItem, "OnClickDetailInfo");
		});
		// the arena and duel stages: name plates over the characters (TM_UnitType.Char)
		foreach (string strStage in new[] { "ui_stage_arena", "ui_stage_duel" })
			Scene(strStage, "TM_PlayUI", vUI => { NoMenu(vUI); Set(vUI, "m_useDynamicGauge", new[] { false, false, true }); });
		// The champion's statue: the class's model; its window: the two views, the take (can) and the warning (cannot)
		// buttons, the increment and refresh labels, the close.
		foreach (string strModel in new[] { "sculpture_berserker", "sculpture_assassin", "sculpture_warlock" })
			Resources.RegisterPrefab(strModel, vOBJ => { TM_CharacterCtrl vChar = vOBJ.AddComponent<TM_CharacterCtrl>(); Set(vChar, "m_vDynamicGaugeObject", null); Unit(vChar); });
		Resources.RegisterPrefab("popup_sculpture_explan", vOBJ =>
		{
			TM_SculptureExplanCtrl vCtrl = vOBJ.AddComponent<TM_SculptureExplanCtrl>();
			Fill(vCtrl, "m_vViews", vOBJ, new[] { "view_basic", "view_hall_of_honor" });
			GameObject[] vButtons = (GameObject[])Fill(vCtrl, "m_vButtons", vOBJ, new[] { "btn_can", "btn_cant" });
			Button(vButtons[0], out _).onClick.Add(new EventDelegate(vCtrl, "DoApplyBuff"));
			Button(vButtons[1], out _).onClick.Add(new EventDelegate(vCtrl, "DoApplyBuffFail"));
			// The warning button starts hidden; the take button shows by default.
			vButtons[1].SetActive(false);
			Fill(vCtrl, "m_vLabels", vOBJ, new[] { "increment", "refresh" });
			Touch(Child(vOBJ, "btn_close"), vCtrl, "OnCloseCTRL");
		});
	}

	// The result window's arena groups (each with its label), hidden until the result shows them; a value shows with
	// its title; the keep-the-streak, exit (back to the town) and retry (the arena stage again) buttons. The groups the
	// arena result hides, those a duel's result hides.
	static void ArenaResult(TM_ResultCtrl vResult, GameObject vOBJ)
	{
		Type t = typeof(TM_ResultCtrl);
		// Every group gets a UILabel, the buttons' groups included.
		GameObject[] vGroups = (GameObject[])Fill(vResult, "m_vArenaGroups", vOBJ, Prefix("arena_", Names(t.GetNestedType("eArenaGroups", m_eFlags))));
		foreach (GameObject vGroup in vGroups) vGroup.AddComponent<UILabel>();
		string[] vValues = { "total_get_point_value", "successive_win_score_value", "total_point_value", "successive_value", "runing_time_value", "title_label", "retry_price_value", "successive_win_point_label", "reward_honor_value" };
		string[] vTitles = { "total_get_point_title", "successive_win_score_title", "total_point_title", "successive_bundle", "running_time_title", "title_set", "btt_retry_arena_enable", "successive_win_point_title", "reward_honor_point_title" };
		// vValues and vTitles pair by index and must stay the same length. Each value moves under
		// its title, so showing or hiding the title carries the value with it. Array.Find returns
		// null for a missing name, so a renamed group throws here.
		for (int i = 0; i < vValues.Length; i++)
			Array.Find(vGroups, g => g.name == "arena_" + vValues[i]).transform.SetParent(Array.Find(vGroups, g => g.name == "arena_" + vTitles[i]).transform, false);
		// This runs after the reparenting, so only titles and the groups left on the root start
		// hidden. The values follow their titles' state.
		foreach (GameObject vGroup in vGroups)
			if (vGroup.transform.parent == vOBJ.transform) vGroup.SetActive(false);
		Touch(Array.Find(vGroups, g => g.name == "arena_btt_continue_successive_win_enable"), vResult, "OnSuccessiveWinMaintain");
		Touch(Array.Find(vGroups, g => g.name == "arena_btt_exit"), vResult, "ReturnTown");
		// The retry passes the stage control read from m_vRetryArenaStageCtrl as its one argument.
		Touch(Array.Find(vGroups, g => g.name == "arena_btt_retry_arena_enable"), vResult, "RetryArena").parameters[0].obj = (TM_StageCtrl)Get(vResult, "m_vRetryArenaStageCtrl");
		Fill(vResult, "m_vArenaInActiveGroups", vOBJ, Prefix("arena_off_", Names(t.GetNestedType("eArenaInActiveGroup", m_eFlags))));
		Fill(vResult, "m_vDuelPauseGroups", vOBJ, new[] { "duel_off_reward", "duel_off_pause" });
	}

	// The town's real-time duel invitation: hidden until one comes, its accept and decline (each answers with its index);
	// the top menu's duel actions on a character's profile with the stages they hold: the duel against a bot of that
	// character, the real-time duel (an accepted one loads it).
	static void RTDuelInvite(Component vUI)
	{
		MonoBehaviour vTopMenu = (MonoBehaviour)Get(vUI, "m_vTopMenu");
		GameObject[] vActions = (GameObject[])Get(vTopMenu, "m_vUserAction");
		// Each duel action gets its own stage control, picked by its TM_DetailInfoUserActionType
		// slot. The tap passes that control on.
		TM_StageCtrl vDuel = vActions[(int)TM_DetailInfoUserActionType.ArenaInvite].AddComponent<TM_StageCtrl>(), vRTDuel = vActions[(int)TM_DetailInfoUserActionType.DuelPvp].AddComponent<TM_StageCtrl>();
		vDuel.a_iStageID = 10020100;
		vRTDuel.a_iStageID = 10030100;
		Tap(vDuel.gameObject, vTopMenu, "OnTryDuelRequest_PVE", vDuel);
		Tap(vRTDuel.gameObject, vTopMenu, "OnTryDuelRequest_PVP", vRTDuel);
		GameObject vMSG = (GameObject)Get(vUI, "m_vRTDuelInviteMSG");
		// The message is hidden before its events are filled, and Fill looks for them under this
		// message.
		vMSG.SetActive(false);
		UIEventTrigger[] vEvents = (UIEventTrigger[])Fill(vUI, "m_vRTDuelInviteEvent", vMSG, new[] { "accept", "decline" });
		foreach (UIEventTrigger vEvent in vEvents)
		{
			// The collider takes the touch and the sprite gives the look. Each button gets its own
			// TM_RTDuelAcceptCtrl to send the answer.
			vEvent.gameObject.AddComponent<BoxCollider2D>();
			vEvent.gameObject.AddComponent<UISprite>();
			vEvent.onClick.Add(new EventDelegate(vEvent.gameObject.AddComponent<TM_RTDuelAcceptCtrl>(), "SendAction"));
		}
	}
}
