// Missions and attendance from the town: the attendance book of the day's first entry, the mission lists of the
// top menu's achieve button and the rewards the server grants or refuses; the rankings of the town's ranking button.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class MissionsTests
{
	const string m_strPopups = "/ui_castle_town01/m_vPopupUIs/";
	/// <summary>
	/// The path ends in the two spaces before the quoted text, so callers add only the quoted text.
	/// </summary>
	const string m_strMessage = m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel  ";


	// The first entry of the day opens the book on day 1 (today), whose reward is received: 3 potions (day 3 shows its 5 adventure points).
	// The day is given once: a later entry the same day opens no book; the next day's entry gives day 2: 200 gold.
	[Fact]
	public void AttendanceGivesTodaysReward_TheNextDayTheNextDays()
	{
		TestGame.EnterTown("mis-att", "misatt", true);
		string strBook = TestGame.m_strAttendance;
		string strScreen = TestGame.Screen();
		Assert.Contains(strBook + "day1/m_vAttendDay  \"1\"", strScreen);
		Assert.Contains(strBook + "day1/m_vRewardVALUE  \"3\"", strScreen);
		Assert.Contains(strBook + "day1/m_vTodayIMG", strScreen);
		Assert.Contains(strBook + "day2/m_vAttendDay  \"2\"", strScreen);
		Assert.Contains(strBook + "day3/m_vRewardVALUE  \"5\"", strScreen);
		Assert.Contains(strBook + "day3/reward_interface  [icon_resource_adv_point]", strScreen);
		// Day 1's reward is given on entry. The box shows the potions received.
		Assert.True(TestGame.Shows(m_strMessage + "\"" + string.Format(Localization.Get("text_key_ui_format_accpet_item"), Localization.Get("text_key_hp_potion"), 3) + "\""));
		Assert.Contains(strBook + "day1/m_vCompleteBTN", TestGame.Screen());
		Program.Execute("touch " + TestGame.m_strTownOK);
		Program.Execute("touch " + strBook + "close");
		// Two frames let the close take effect before checking that the book is gone.
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain(strBook, TestGame.Screen());

		TestGame.EnterTown("mis-att", "misatt", true);
		// The day was already given, so the same day's second entry opens no book.
		Assert.DoesNotContain(strBook, TestGame.Screen());

		// a day later: the day the server stamped for day 2 is yesterday
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("mis-att");
		TM_GameServer.Row vDay2 = vAcc.m_dicMISSIONs.Values.First(r => r.L("Mission ID") == 50002);
		// CreateTick is kept as ticks in a string. Moving it back one day makes the next entry
		// count as the following day.
		vDay2["CreateTick"] = new DateTime(vDay2.L("CreateTick")).AddDays(-1).Ticks.ToString();
		TestGame.EnterTown("mis-att", "misatt", true);
		Assert.True(TestGame.Shows(m_strMessage + "\"" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 200) + "\""));
		Assert.Contains(strBook + "day2/m_vCompleteBTN", TestGame.Screen());
		// Day 1 paid potions, not gold, so 1,000 + 200 = 1,200.
		Assert.Equal(1200L, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		// Rewarded 1 marks day 2 as given on the server.
		Assert.Equal(1L, vAcc.m_dicMISSIONs.Values.First(r => r.L("Mission ID") == 50002).L("Rewarded"));
		Program.Execute("touch " + TestGame.m_strTownOK);
		Program.Execute("touch " + strBook + "close");
	}

	// Achieve -> archive -> achievements: the loop missions with their progress and rewards.
	[Fact]
	public void MissionListShowsProgressAndRewards()
	{
		TestGame.EnterTown("mis-1", "mis1");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Achieve");
		Assert.True(TestGame.Shows(m_strPopups + "popup_archive(Clone)/OnOpenArchivePopup"));
		Program.Execute("touch " + m_strPopups + "popup_archive(Clone)/OnOpenArchivePopup");
		Assert.True(TestGame.Shows(m_strPopups + "popup_mission(Clone)/"));
		// The screen is captured before the next frame, which closes the archive popup. The checks
		// below use the capture.
		string strScreen = TestGame.Screen();
		EngineLoop.RunFrames(1);
		Assert.DoesNotContain("popup_archive(Clone)", TestGame.Screen());
		Assert.Contains("/progress/m_vProgress  \"0 / 3\"", strScreen);
		Assert.Contains("/progress/m_vProgress  \"0 / 20\"", strScreen);
		Assert.Contains("/reward_interface  [icon_resource_gold]", strScreen);
		Assert.Contains("/m_vRewardVALUE  \"200\"", strScreen);
	}

	// A stage played to its end counts for the missions: today's mission (one adventure) is finished and its 100 gold
	// received; the achievements show one stage cleared of 3 and two monsters of 20, kept on the server.
	[Fact]
	public void APlayedStageCountsForTheMissions_TodaysFinishedMissionGivesItsReward()
	{
		TestGame.EnterTown("mis-3", "mis3");
		Assert.Contains("/ui_castle_town01/mission_mark_mission/count/label  \"1\"", TestGame.Screen());	// the town's mark: one adventure left today
		Program.Execute("touch /ui_castle_town01/btn_stage");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001"));
		Program.Execute("touch /ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Basic"));
		Program.Execute("touch /ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Basic");
		Assert.True(TestGame.PlayToResult("ui_stage_1001"));
		Program.Execute("touch /ui_stage_1001/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001/Perfect"));
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("mis-3");
		// This waits up to 10 for the server to count the adventure for mission 30001.
		Assert.True(TestGame.RunUntil(() => vAcc.m_dicMISSIONs.Values.Any(r => r.L("Mission ID") == 30001 && r.L("Progress") == 1), 10f));

		// Re-entering loads the counted progress, so the town's mark is gone.
		TestGame.EnterTown("mis-3", "mis3");
		Assert.DoesNotContain("mission_mark_mission", TestGame.Screen());
		string strRow = m_strPopups + "popup_mission(Clone)/m_vDailyGrid/ui_mission(Clone)/";
		// The first pass opens the daily list and receives its reward. The second opens the
		// achievements and stops, leaving them for the checks after the loop.
		foreach (string strList in new[] { "OnOpenMissionPopup", "OnOpenArchivePopup" })
		{
			Program.Execute("touch /ui_castle_town01/m_vTopMenu/Achieve");
			Assert.True(TestGame.Shows(m_strPopups + "popup_archive(Clone)/" + strList));
			Program.Execute("touch " + m_strPopups + "popup_archive(Clone)/" + strList);
			if (strList == "OnOpenArchivePopup") break;
			Assert.True(TestGame.Shows(strRow + "progress/m_vProgress  \"1 / 1\""));
			Assert.Contains(strRow + "m_vTitle  \"Today's adventure\"", TestGame.Screen());
			Program.Execute("touch " + strRow + "m_vReceiveBTN");
			Assert.True(TestGame.Shows(m_strMessage + "\"" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 100) + "\""));
			// 1,280 is the 100 just received on top of what the start gold and the stage left.
			Assert.Equal(1280L, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
			Program.Execute("touch " + TestGame.m_strTownOK);
			Program.Execute("touch " + m_strPopups + "popup_mission(Clone)/close");
			// The next Achieve touch waits until this popup has closed.
			Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(m_strPopups + "popup_mission(Clone)"), 10f));
		}
		Assert.True(TestGame.Shows("/progress/m_vProgress  \"1 / 3\""));
		Assert.Contains("/progress/m_vProgress  \"2 / 20\"", TestGame.Screen());
	}

	// A finished achievement (its progress kept on the server): its row's receive button gives the chart's 200 gold
	// and the row goes; an unfinished one offers no receive button, only the move to where it is played (the stages).
	[Fact]
	public void AFinishedMissionsRewardIsReceived_AnUnfinishedOneOnlyMovesToItsPlay()
	{
		TestGame.EnterTown("mis-2", "mis2");
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("mis-2");
		foreach (TM_GameServer.Row vRow in vAcc.m_dicMISSIONs.Values)
			if (vRow.L("Mission ID") == 30001) { vRow["Complete"] = "1"; vRow["Progress"] = "3"; }
		TestGame.EnterTown("mis-2", "mis2");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Achieve");
		Assert.True(TestGame.Shows(m_strPopups + "popup_archive(Clone)/OnOpenArchivePopup"));
		Program.Execute("touch " + m_strPopups + "popup_archive(Clone)/OnOpenArchivePopup");
		string strRow = m_strPopups + "popup_mission(Clone)/m_vDailyGrid/ui_mission(Clone)/";
		Assert.True(TestGame.Shows(strRow + "progress/m_vProgress  \"3 / 3\""));
		Assert.Contains(strRow + "m_vReceiveBTN", TestGame.Screen());
		Program.Execute("touch " + strRow + "m_vReceiveBTN");
		Assert.True(TestGame.Shows(m_strMessage + "\"" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 200) + "\""));
		// The server and the game's own chart must both show 1,000 + 200.
		Assert.Equal(1200L, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		Assert.Equal(1200L, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.gold));
		Program.Execute("touch " + TestGame.m_strTownOK);

		// The received row goes, so the same first-row path now shows the next, unfinished
		// achievement.
		Assert.True(TestGame.Shows(strRow + "progress/m_vProgress  \"0 / 20\""));
		Assert.DoesNotContain("m_vReceiveBTN", TestGame.Screen());
		Program.Execute("touch " + strRow + "m_vMoveBTN");
		// The move opens the stage scene; this waits up to 30 for it.
		Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_StageUI>() != null, 30f));
	}

	// The challenge missions: the first chapter's eight, one after another (the first finished on the server); its reward
	// received, the chapter counts one of eight done.
	[Fact]
	public void TheChallengeMissionsListAChapter_AFinishedOneGivesItsReward()
	{
		TestGame.EnterTown("mis-4", "mis4");
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("mis-4");
		foreach (TM_GameServer.Row vRow in vAcc.m_dicMISSIONs.Values)
			if (vRow.L("Mission ID") == 20001) { vRow["Complete"] = "1"; vRow["Progress"] = "1"; }
		TestGame.EnterTown("mis-4", "mis4");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Achieve");
		Assert.True(TestGame.Shows(m_strPopups + "popup_archive(Clone)/OnOpenChallengeMissionPopup"));
		Program.Execute("touch " + m_strPopups + "popup_archive(Clone)/OnOpenChallengeMissionPopup");
		string strPopup = m_strPopups + "popup_mission_challenge(Clone)/";
		Assert.True(TestGame.Shows(strPopup + "mission1/progress/m_vProgress  \"1 / 1\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strPopup + "m_vTitle  \"Challenge 1 (0/8)\"", strScreen);
		Assert.Contains(strPopup + "mission8/progress/m_vProgress  \"0 / 8\"", strScreen);
		Assert.Contains(strPopup + "mission2/m_vMoveBTN", strScreen);
		Assert.DoesNotContain(strPopup + "mission2/m_vReceiveBTN", strScreen);
		Assert.DoesNotContain(strPopup + "next", strScreen);		// one chapter only

		Program.Execute("touch " + strPopup + "mission1/m_vReceiveBTN");
		Assert.True(TestGame.Shows(m_strMessage + "\"" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 100) + "\""));
		// 1,000 + 100 = 1,100.
		Assert.Equal(1100L, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		Program.Execute("touch " + TestGame.m_strTownOK);
		Assert.True(TestGame.Shows(strPopup + "m_vTitle  \"Challenge 1 (1/8)\""));
		Assert.DoesNotContain(strPopup + "mission1/m_vReceiveBTN", TestGame.Screen());
	}

	// The town's ranking button: the characters of every account by EXP, 20 a page, with the own rank; the previous
	// page of the first is refused, the next one goes on with rank 21; a class shows its characters only.
	[Fact]
	public void TheRankingListsEveryAccountsCharactersByEXP_WithTheOwnRank()
	{
		TestGame.EnterTown("rnk-1", "rnk1");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// Twenty-one characters with EXP 9,000 to 11,000 in steps of 100 make 22 ranked with the
		// own one: more than the 20 on a page.
		for (int i = 0; i < 21; i++)
		{
			TM_GameServer.Account vOther = vState.CreateAccount("rnk-o" + i);
			vOther.m_strNickName = "rnko" + i;
			vOther.m_vCHARs[0] = new TM_GameServer.Row { ["Class ID"] = "1", ["Serial No"] = vState.NewCharSerial().ToString(), ["EXP"] = (9000 + 100 * i).ToString() };
		}
		TM_GameServer.Row vMine = vState.FindByID("rnk-1").Char(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex);
		// The ranks are rnko20 (11,000) first, the own character second, then rnko19 down. That
		// puts rnko2 at rank 20 and rnko1 at 21, on the next page.
		vMine["EXP"] = "10950";		// between rnko19 and rnko20: 2nd
		Program.Execute("touch /ui_castle_town01/ranking");
		string strRanking = m_strPopups + "popup_total_ranking(Clone)/";
		// The first row has no suffix; the rows after it are named with #2, #3 and so on.
		string strRow = strRanking + "m_vRankingGrid/ui_item_total_ranking(Clone)";
		Assert.True(TestGame.Shows(strRanking + "m_vMyRankInfo/top3  [rank_2]"));
		// Two frames let the grid fill after the own rank appears.
		EngineLoop.RunFrames(2);
		string strScreen = TestGame.Screen();
		Assert.Contains(strRanking + "m_vMyRankInfo/nick  \"rnk1\"", strScreen);
		Assert.Contains(strRow + "/nick  \"rnko20\"", strScreen);
		Assert.Contains(strRow + "/top3  [rank_1]", strScreen);
		Assert.Contains(strRow + "#2/nick  \"rnk1\"", strScreen);
		Assert.Contains(strRow + "#4/rank  \"4\"", strScreen);
		Assert.Contains(strRow + "#20/nick  \"rnko2\"", strScreen);
		Assert.DoesNotContain(strRow + "#21", strScreen);
		// the refresh of the next hour counts down
		Func<string> vTimer = () => TestGame.Screen().Split('\n').First(l => l.Contains("m_vRankingRefreshTimerLabel"));
		string strTimer = vTimer();
		Assert.Contains("\"Refresh in ", strTimer);
		Assert.DoesNotContain("Refresh in 00:00:00", strTimer);
		// The label has to change within 3, which shows that it counts down.
		Assert.True(TestGame.RunUntil(() => vTimer() != strTimer, 3f));

		// the own row is not looked at; there is no page before the first; the next page goes on at rank 21
		Program.Execute("touch " + strRow + "#2");
		Assert.True(TestGame.Shows(m_strMessage + "\"" + Localization.Get("text_key_ui_filter_my_nickname") + "\""));
		Program.Execute("touch " + TestGame.m_strTownOK);
		// PageChangeButtons0 goes to the previous page and PageChangeButtons1 to the next.
		Program.Execute("touch " + strRanking + "PageChangeButtons0");
		Assert.True(TestGame.Shows(m_strMessage + "\"" + Localization.Get("text_key_ui_rank_first_page") + "\""));
		Program.Execute("touch " + TestGame.m_strTownOK);
		Program.Execute("touch " + strRanking + "PageChangeButtons1");
		Assert.True(TestGame.Shows(strRow + "/nick  \"rnko1\""));
		Assert.Contains(strRow + "/rank  \"21\"", TestGame.Screen());

		// by class: the sabers only, the own one first
		vState.FindByID("rnk-1").m_vCHARs.First(r => r.L("Class ID") == (int)TM_ClassType.saber)["EXP"] = "20000";
		Program.Execute("touch " + strRanking + "m_vSubCategoryBtn");
		Program.Execute("touch " + strRanking + "m_vSubCategoryClassList/item2");
		Assert.True(TestGame.Shows(strRanking + "m_vSubCategoryLabel  \"Saber\""));
		Assert.True(TestGame.Shows(strRow + "/nick  \"rnk1\""));
		Assert.DoesNotContain("nick  \"rnko", TestGame.Screen());
	}

	// The equipment ranking (the next category): the weapons every character wears, by grade, then upgrade, with the own
	// weapon; another's row shows its item's information.
	[Fact]
	public void TheEquipmentRankingListsTheWornWeaponsByGrade_ARowShowsItsItem()
	{
		TestGame.EnterTown("rnk-e", "rnke");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		for (int i = 0; i < 2; i++)
		{
			TM_GameServer.Account vOther = vState.CreateAccount("rnk-e" + i);
			vOther.m_strNickName = "rnke" + i;
			vOther.m_vCHARs[0] = new TM_GameServer.Row { ["Slot Index"] = "0", ["Class ID"] = "1", ["Serial No"] = vState.NewCharSerial().ToString(), ["EXP"] = "500", ["Gear SET"] = "0" };
			// Both weapons share grade 7, so the upgrade (5 or 6) decides: rnke1 with 6 comes
			// first.
			vOther.m_vITEMs.Add(new TM_GameServer.Row { ["Slot Index"] = "0", ["GUID"] = vState.NewItemGUID().ToString(), ["Item ID"] = "1201", ["Grade"] = "7", ["Upgrade"] = (5 + i).ToString(), ["Gear SET0"] = "1" });
		}
		Program.Execute("touch /ui_castle_town01/ranking");
		string strRanking = m_strPopups + "popup_total_ranking(Clone)/";
		Assert.True(TestGame.Shows(strRanking + "m_vMyRankInfo/nick  \"rnke\""));
		Program.Execute("touch " + strRanking + "MainCategoryChangeButtons1");
		string strRow = strRanking + "m_vRankingGrid/ui_item_total_ranking(Clone)";
		Assert.True(TestGame.Shows(strRow + "/m_vItemCTRL/m_vItemName  \"Berserker's Blaze Axe\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strRanking + "m_vMainCategoryLabel  \"Equipment\"", strScreen);
		Assert.Contains(strRow + "/nick  \"rnke1\"", strScreen);
		Assert.Contains(strRow + "#2/nick  \"rnke0\"", strScreen);
		Assert.Contains(strRanking + "m_vMyRankInfo/m_vItemCTRL/m_vItemName  \"Berserker's Axe\"", strScreen);

		// another's row: its item's information, closed
		string strInfo = m_strPopups + "popup_item_rank_user_item(Clone)/";
		// The first row is rnke1's weapon, so the information shows upgrade 6.
		Program.Execute("touch " + strRow);
		Assert.True(TestGame.Shows(strInfo + "m_vItemName  \"Berserker's Blaze Axe\""));
		Assert.Contains(strInfo + "m_vItemIconCtrl/m_vItemUpgrade  \"6\"", TestGame.Screen());
		Program.Execute("touch " + strInfo + "close");
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strInfo), 10f));

		// a part not worn (the ring): the weapons' rows and one's own row are gone
		Program.Execute("touch " + strRanking + "m_vSubCategoryBtn");
		Program.Execute("touch " + strRanking + "m_vSubCategoryEquipmentList/item9");
		// Nobody wears this part, so the grid and the own row are both empty.
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strRow) && !TestGame.Screen().Contains(strRanking + "m_vMyRankInfo/"), 10f));
	}

	// The guild ranking (the category before the characters'): the guilds by honour.
	[Fact]
	public void TheGuildRankingListsTheGuildsByHonour()
	{
		TestGame.EnterTown("rnk-g", "rnkg");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		TM_GameServer.Guild[] vGuilds = { vState.NewGuild("rnkguild1", 0), vState.NewGuild("rnkguild2", 0) };
		vGuilds[0].m_iHonor = 900000;
		// rnkguild2's honour is higher (950,000 against 900,000), so it comes first.
		vGuilds[1].m_iHonor = 950000;
		Program.Execute("touch /ui_castle_town01/ranking");
		string strRanking = m_strPopups + "popup_total_ranking(Clone)/";
		Assert.True(TestGame.Shows(strRanking + "m_vMyRankInfo/nick  \"rnkg\""));
		Program.Execute("touch " + strRanking + "MainCategoryChangeButtons0");
		string strRow = strRanking + "m_vRankingGrid/ui_item_total_ranking(Clone)";
		Assert.True(TestGame.Shows(strRow + "/name  \"rnkguild2\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strRanking + "m_vMainCategoryLabel  \"Guild\"", strScreen);
		Assert.Contains(strRow + "/honor  \"950,000\"", strScreen);
		Assert.Contains(strRow + "/members  \"0/2\"", strScreen);
		Assert.Contains(strRow + "#2/name  \"rnkguild1\"", strScreen);
		Assert.Contains(strRow + "#2/top3  [rank_2]", strScreen);
		foreach (TM_GameServer.Guild g in vGuilds) vState.m_dicGuilds.Remove(g.m_iGuildNo);	// no guild of the other tests' lists
	}
}
