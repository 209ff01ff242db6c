// Buffs in the town's top menu: a running buff kept on the server shows its icon, and goes when its time is over;
// the gold debuff and its removal; the hot times the server sends, on the town's hot-time line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class BuffsTests
{
	[Fact]
	public void ARunningBuffShowsItsIcon_UntilItsTimeIsOver()
	{
		TestGame.EnterTown("buf-1", "buf1");
		// The buff is written on the server with 4 seconds to run and read at the next entry.
		TestGame.a_vServer.a_vState.FindByID("buf-1").m_dicBuffs[(int)TM_BuffType.DamageUp] = DateTime.Now.AddSeconds(4);
		TestGame.EnterTown("buf-1", "buf1");
		string strIcon = "/ui_castle_town01/m_vTopMenu/BuffUI/ui_buff_mgr(Clone)/m_vBuffMgrGrid/ui_item_buff(Clone)/m_vBuffIcon  [passiv_A_05]";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strIcon), 10f));
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strIcon), 15f));
		// Its time over, the server drops the buff as well.
		Assert.Empty(TestGame.a_vServer.a_vState.FindByID("buf-1").m_dicBuffs);
	}

	// Hot time: an event that starts is shown at once on the town's hot-time line with its contents, a town entered
	// while it runs is told at log-in, and the line goes when its time is over.
	[Fact]
	public void AHotTimeIsShownInTheTown_UntilItsTimeIsOver()
	{
		TestGame.EnterTown("hot-1", "hot1");
		string strLine = "/ui_castle_town01/m_vHottimeCtrl/m_vHottimeLabel  \"" + Localization.Get("text_key_ui_stage") + "\"";
		Assert.DoesNotContain("m_vHottimeCtrl", TestGame.Screen());
		// A town already open is told at once, without a new entry.
		TestGame.a_vServer.a_vState.StartHotTime(new TM_GameServer.HotTime { m_iID = 1, m_btType = (byte)TM_EventType.hottime_goldboost, m_btTarget = 1, m_iValue = 50, m_dtEnd = DateTime.Now.AddSeconds(20) });
		Assert.True(TestGame.Shows(strLine));
		TestGame.EnterTown("hot-1", "hot1");
		Assert.True(TestGame.Shows(strLine));
		// The event runs for 20 seconds, so the line must go within the 30 waited.
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains("m_vHottimeCtrl"), 30f));
		// the clock starts the event of a table's row (as server.json's "HotTimes") due at the time
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// Start "00:00" for 1440 minutes covers all 24 hours, so the row is due at any time of
		// day.
		vState.HotTimeClock(SimpleJSON.JSON.Parse("[{ \"ID\": 5, \"Type\": 101, \"Target\": 1, \"Value\": 50, \"Start\": \"00:00\", \"Minutes\": 1440 }]"), DateTime.Now);
		try { Assert.True(TestGame.Shows(strLine)); }
		finally { lock (vState) vState.m_vHotTimes.RemoveAll(v => v.m_iID == 5); }
	}

	// A hot time of 50% more gold and EXP for the stages: a stage played while it runs pays its drops' 20 gold and 10 EXP
	// half again, on the result window and on the server (180 gold and 90 EXP without it).
	[Fact]
	public void AHotTimeRaisesAStagesGoldAndEXP()
	{
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// Each hot time has its own ID, apart from those of the other tests.
		TM_GameServer.HotTime[] vHot = { new TM_GameServer.HotTime { m_iID = 2, m_btType = (byte)TM_EventType.hottime_goldboost, m_btTarget = 1, m_iValue = 50, m_dtEnd = DateTime.Now.AddMinutes(5) },
			new TM_GameServer.HotTime { m_iID = 3, m_btType = (byte)TM_EventType.hottime_expboost, m_btTarget = 1, m_iValue = 50, m_dtEnd = DateTime.Now.AddMinutes(5) } };
		foreach (TM_GameServer.HotTime v in vHot) vState.StartHotTime(v);
		try
		{
			TestGame.EnterTown("hot-2", "hot2");
			Program.Execute("touch /ui_castle_town01/btn_stage");
			Assert.True(TestGame.Shows("/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001"));
			Program.Execute("touch /ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001");
			Assert.True(TestGame.Shows("/ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Basic"));
			Program.Execute("touch /ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Basic");
			Assert.True(TestGame.PlayToResult("ui_stage_1001"));
			string strResult = "/ui_stage_1001/m_vPopupUIs/result_window(Clone)/";
			// 180 without the hot time, plus half of the 20 gold in drops: 180 + 10 = 190; EXP
			// likewise 90 + 5 = 95.
			Assert.Contains(strResult + "gold  \"190\"", TestGame.Screen());
			Assert.Contains(strResult + "exp  \"95\"", TestGame.Screen());
			Program.Execute("touch " + strResult + "success_btt_go_lobby");
			// 1,190 is 190 above 1,000.
			Assert.True(TestGame.Shows("/ui_scene_stage/m_vRootUI/m_vTopMenu/Gold/m_vGoldText  \"1,190\""));
			TM_GameServer.Account vAcc = vState.FindByID("hot-2");
			Assert.Equal(95L, vAcc.Char(vAcc.m_btSlotIndex).L("EXP"));
		}
		finally { lock (vState) vState.m_vHotTimes.RemoveAll(v => vHot.Contains(v)); }
	}

	// A hot time of twice the stones for the daily dungeon: the dungeon played while it runs pays its rolled stones
	// twice, the result showing the hot time's share beside them; the server keeps them all.
	[Fact]
	public void AHotTimeRaisesTheDailyDungeonsStones()
	{
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		TM_GameServer.HotTime vHot = new TM_GameServer.HotTime { m_iID = 4, m_btType = (byte)TM_EventType.hottime_advancestone, m_btTarget = 1, m_iValue = 100, m_dtEnd = DateTime.Now.AddMinutes(5) };
		vState.StartHotTime(vHot);
		try
		{
			TestGame.EnterTown("hot-3", "hot3");
			// Days since 2016-01-01 modulo 5 steps over five resource types in a row; for example,
			// day 12 gives fire_halcon + 2.
			int iStone = (int)TM_ResourceType.fire_halcon + (int)(DateTime.Now - new DateTime(2016, 1, 1)).TotalDays % 5;	// today's element's
			// 0 when the account has no stones of the type yet.
			long lBefore = vState.FindByID("hot-3").m_dicResources.GetValueOrDefault(iStone);
			Program.Execute("call TM_SquareUI.DayDungeonPrepareBegin");
			Assert.True(TestGame.Shows("/ui_castle_town01/day_dungeon_prepare_popup(Clone)/m_vInsertCostLabel  \"x1\""));
			Program.Execute("touch /ui_castle_town01/day_dungeon_prepare_popup(Clone)/m_vInsertButton");
			Assert.True(TestGame.PlayToResult("ui_stage_daily"));
			string strCount = TestGame.Screen().Split('\n').Single(l => l.Contains("/result_window(Clone)/ui_material_item_small(Clone)/m_vCount")).Split('"')[1];
			// Reads the digits between the "x" and the first space: "x3 (hot time +3)" gives 3.
			int iStones = int.Parse(strCount.Substring(1, strCount.IndexOf(' ') - 1));
			Assert.Equal("x" + iStones + " (hot time +" + iStones + ")", strCount);		// the rolled stones, and as many again
			Program.Execute("touch /ui_stage_daily/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
			Assert.True(TestGame.Shows("/ui_castle_town01/day_dungeon_prepare_popup(Clone)/m_vInsertCostLabel"));
			// The server keeps both shares: the rolled stones and as many again.
			Assert.Equal(lBefore + 2 * iStones, vState.FindByID("hot-3").m_dicResources[iStone]);
		}
		finally { lock (vState) vState.m_vHotTimes.Remove(vHot); }
	}

	// The gold debuff: its icon and its time left in the town; its removal costs the shop's 20 odin: refused with 10,
	// done with 30 (the icon and the display go, the server keeps 10 odin and no debuff).
	[Fact]
	public void TheGoldDebuffIsShown_AndRemovedForOdin()
	{
		TestGame.EnterTown("gdb-1", "gdb1");
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("gdb-1");
		vAcc.m_dicBuffs[(int)TM_BuffType.SubjugateGoldDown] = DateTime.Now.AddMinutes(10);
		// 10 odin is less than the 20 the removal costs.
		vAcc.m_dicResources[(int)TM_ResourceType.odin] = 10;
		TestGame.EnterTown("gdb-1", "gdb1");
		string strIcon = "/ui_castle_town01/m_vTopMenu/BuffUI/ui_buff_mgr(Clone)/m_vBuffMgrGrid/ui_item_buff(Clone)/m_vBuffIcon  [gold_buff_down]";
		Assert.True(TestGame.Shows(strIcon));
		string strDisplay = "/ui_castle_town01/m_vGameUIs/popup_gold_debuff_display(Clone)/";
		Assert.True(TestGame.Shows(strDisplay + "m_vCostLabel  \"20\""));
		// Just under 10 minutes left: "09:5" matches any second from 09:50 to 09:59.
		Assert.Contains(strDisplay + "m_vTimeLabel  \"09:5", TestGame.Screen());
		Program.Execute("touch " + strDisplay + "m_vAskScreen/delete");
		Assert.True(TestGame.Shows("/m_vMessageLabel  \"" + Localization.Get("text_key_error_odin_shortage") + "\""));
		Program.Execute("touch " + TestGame.m_strTownOK);

		vAcc.m_dicResources[(int)TM_ResourceType.odin] = 30;
		// Entered again so that the 30 odin are read.
		TestGame.EnterTown("gdb-1", "gdb1");
		Assert.True(TestGame.Shows(strDisplay + "m_vCostLabel  \"20\""));
		Program.Execute("touch " + strDisplay + "m_vAskScreen/delete");
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains("gold_buff_down") && !TestGame.Screen().Contains(strDisplay), 30f));
		// 30 - 20 = 10.
		Assert.Equal(10L, vAcc.m_dicResources[(int)TM_ResourceType.odin]);
		// The debuff was the account's only buff, so none are left.
		Assert.Empty(vAcc.m_dicBuffs);
	}
}
