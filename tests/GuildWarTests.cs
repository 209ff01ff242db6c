// The guild's grades and its war as the Player joins them: the master's demotion of a member, the war manager popup
// and the territory rewards, shown on the battle tab and mailed at the war's end.
using System;
using System.Net.Sockets;
using M4NetCommon;
using M4NetLib;
using TM_GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs one at a time with the other classes of the collection, as all of them drive the one game
/// client and server.
/// </summary>
[Collection("CSession")]
public class GuildWarTests
{
	const string m_strGuild = "/ui_scene_guild/";
	const string m_strMember = m_strGuild + "TM_GuildBaseViewJoinOk/TM_GuildInManagementInnerFrame/m_vGuildMemberListGrid/ui_guild_member_item(Clone)";

	/// <summary>
	/// The screen lists each label as its path, two spaces and the quoted text:
	/// Label("/a/position", "Elder") gives /a/position  "Elder".
	/// </summary>
	static string Label(string strPath, string strText) => strPath + "  \"" + strText + "\"";

	// A guild of the two accounts (the first its master, the second of the grade), kept on the server as joins keep them.
	static Guild NewGuild(string strName, string strMaster, string strMember, byte btGrade)
	{
		GameState vState = TestGame.a_vServer.a_vState;
		// Joins change the server's shared state, so they are held under its lock and the server
		// never reads a half-made guild.
		lock (vState)
		{
			Guild g = vState.NewGuild(strName, 0);
			g.m_iSymbol = 0x01010101;
			// The master joins at grade 255; the member, if any, joins at the grade given.
			vState.JoinGuild(g, vState.FindByID(strMaster), 255);
			if (strMember != null) vState.JoinGuild(g, vState.FindByID(strMember), btGrade);
			return g;
		}
	}

	// The war's hours by the clock (a table as server.json's "GuildWar"): the plunder war from midnight, ended a minute ago;
	// the town's plunder button shows its result.
	static void EndTheWar()
	{
		// One minute back from now, as HH:mm, so the end is already past when the second call
		// reaches it.
		string strEnd = DateTime.Now.AddMinutes(-1).ToString("HH:mm");
		SimpleJSON.JSONNode vWar = SimpleJSON.JSON.Parse("[{ \"State\": 2, \"Start\": \"00:00\", \"End\": \"" + strEnd + "\" }]");
		// The clock starts at the table's 00:00. The wait for Plunder comes first, so the end is
		// taken by a client already in the war.
		TestGame.a_vServer.a_vSocket.WarClock(vWar, TimeSpan.Zero);
		Assert.True(TestGame.RunUntil(() => TM_AccountCtrl.a_eWarState == TM_GuildWarState.Plunder));
		TestGame.a_vServer.a_vSocket.WarClock(vWar, TimeSpan.Parse(strEnd));
		// The two trailing spaces match the button's own label line of any text, not a path under
		// it.
		Assert.True(TestGame.Shows("/ui_castle_town01/btn_plunder_end  "));
	}

	[Fact]
	public void TheMasterDemotesAnElder_BothSeeTheLowerGrade_TheMemberReadsTheMastersNotice()
	{
		// This session only makes the account, so FindByID finds it when the guild is made; it
		// closes before the master logs in.
		using (OtherPlayer vFirst = new OtherPlayer("war-d2"))
			vFirst.EnterTown("Demoted");
		TestGame.EnterTown("war-d1", "Demoter");
		NewGuild("Larks", "war-d1", "war-d2", 100);
		using (OtherPlayer vB = new OtherPlayer("war-d2"))
		{
			vB.EnterTown("Demoted");
			vB.Send("call TM_SquareUI.OnGotoGuild");
			vB.Send("call TM_SquareUI.OpenGuild");
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strMember + "#2/position", "Elder"))));
			// Entered again after the guild is made, so the town loads it.
			TestGame.EnterTown("war-d1", "Demoter");
			Program.Execute("call TM_SquareUI.OnGotoGuild");
			Program.Execute("call TM_SquareUI.OpenGuild");
			Assert.True(TestGame.Shows(Label(m_strMember + "#2/position", "Elder")));
			Program.Execute("touch " + m_strMember + "#2");
			Program.Execute("touch " + m_strGuild + "m_vGuildMemberMgrCTRL/Demotion_Active");
			Assert.True(TestGame.Shows(Label(m_strMember + "#2/position", "Member")));
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strMember + "#2/position", "Member"))));
			// Grade 100 showed as Elder; after the demotion the server holds grade 0, shown as
			// Member.
			Assert.Equal(0, TestGame.a_vServer.a_vState.FindByID("war-d2").m_btGuildGrade);

			// the master's notice: the member reads it on its board
			const string strNotice = m_strGuild + "TM_GuildBaseViewJoinOk/TM_GuildNoticeInnerFrame/";
			Program.Execute("touch " + m_strGuild + "TM_GuildBaseViewJoinOk/tab_TM_GuildNoticeInnerFrame");
			Program.Execute("type " + strNotice + "m_vTitleInput Drill");
			Program.Execute("type " + strNotice + "m_vBodyInput At dawn");
			Program.Execute("touch " + strNotice + "btn_entry");
			Assert.True(TestGame.Shows(Label(strNotice + "m_vNoticeTable/ui_guild_notice_item(Clone)/title", "Drill")));
			vB.Send("touch " + m_strGuild + "TM_GuildBaseViewJoinOk/tab_TM_GuildNoticeInnerFrame");
			Assert.True(vB.WaitFor(s => s.Contains(Label(strNotice + "m_vNoticeTable/ui_guild_notice_item(Clone)/body", "At dawn"))));
		}
	}

	[Fact]
	public void APlunderOfTheGuild_TheTownsShortCutOpensTheWarManager_TheGuildsRowCountsTheAttacker()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		TestGame.EnterTown("war-rival", "Rival");
		TestGame.EnterTown("war-sentry", "Sentry");
		Guild g = NewGuild("Ravens", "war-sentry", null, 0);
		try
		{
			DateTime tEnd = DateTime.Now.AddMinutes(30);		// within the hour, and on this day (the town counts the end's hour of the day down)
			// Past midnight the end would fall before the start, so it is clamped to the day's
			// last second: at 23:50 the end is 23:59:59, not 00:20.
			if (tEnd.Date != DateTime.Today) tEnd = DateTime.Today.AddDays(1).AddSeconds(-1);
			// State 2 is the plunder state that EndTheWar waits for; the guild holds 30 points in
			// the first territory.
			lock (vState) { g.m_dicTerritoryPoints[1] = 30; vState.m_btWarState = 2; vState.m_tWarStart = DateTime.Now.TimeOfDay; vState.m_tWarEnd = tEnd.TimeOfDay; }
			TestGame.EnterTown("war-sentry", "Sentry");
			TestGame.EnterTown("war-sentry", "Sentry");		// its guild known (loaded in the town before) as the war's state comes
			// a rival's attacker: its game room in the first territory's plunder map, at the guild (as a plunder's entry logs it in)
			using (TcpClient vRival = new TcpClient(GameServer.m_strHost, TestGame.a_vServer.a_iSocketPort))
			{
				CPacket p = new CPacket((short)CS_PROTOCOL.CS_LOGIN_REQ);
				p.Write(new CS_LOGIN_REQ { eType = GROUP_TYPE.GAME_ROOM, lUserID = vState.FindByID("war-rival").m_lSerialNO, nMapID = 8010001, nTerriGuildID = g.m_iGuildNo });
				p.SetSize();
				vRival.GetStream().Write(p.GetBuffer(), 0, p.GetSize());
				// Blocks until the server answers, so the login is counted before the popup is
				// read; the bytes are not checked.
				vRival.GetStream().Read(new byte[256], 0, 256);		// logged in
				Assert.True(TestGame.Shows("/ui_castle_town01/m_vChatPreview/m_vPlunderOBJ"));		// the plunder war's short-cut
				Program.Execute("touch /ui_castle_town01/m_vChatPreview/m_vPlunderOBJ");
				const string strRow = "/ui_castle_town01/m_vPopupUIs/popup_guild_war_mgr(Clone)/m_vRightGrid/ui_guild_info_set(Clone)/";
				// The one rival session is the only attacker.
				Assert.True(TestGame.Shows(Label(strRow + "Member", "Attackers 1 / defenders 0")));
				Assert.Contains(Label(strRow + "Guild_Name", "Ravens"), TestGame.Screen());
				// the town's plunder button (in the war's last hour, its end button): the character walks to the guild's NPC,
				// the guild to open at its battle tab
				TM_SquareUI vTown = UnityEngine.Object.FindObjectOfType<TM_SquareUI>();
				// This is the squared distance, so under 5 means within about 2.24 units of the
				// NPC.
				Func<float> vToNPC = () => (vTown.a_vSceneUNITs[2].transform.position - vTown.a_vMainChar.transform.position).sqrMagnitude;
				// The character starts away from the NPC, so reaching it proves the walk.
				Assert.True(vToNPC() > 5f);
				Assert.True(TestGame.Shows("/ui_castle_town01/btn_plunder_end  "));
				Program.Execute("touch /ui_castle_town01/btn_plunder_end");
				Assert.True(TestGame.RunUntil(() => vToNPC() < 5f, 30f));
				Assert.Equal(TM_GuildInnerFrameKind.Battle, TM_GuildChartDataMgr.m_eShowInnerFrame);
			}
		}
		finally
		{
			// Resets both the server's and the client's war state, so later tests don't start
			// inside a plunder war.
			lock (vState) { vState.m_btWarState = 0; g.m_dicTerritoryPoints.Clear(); }
			TM_AccountCtrl.a_eWarState = TM_GuildWarState.Nothing;
		}
	}

	// The war's hours by the clock (a table as server.json's "GuildWar"): at its hour the plunder war goes to the towns; past
	// its end the war ends: the holder's members get the map's gold, the second guild's the territory reward chart's fame of
	// its rank, by mail; the town's plunder button shows the war's result, each territory with its holder (none, the week's
	// points started anew).
	[Fact]
	public void TheWarEnds_TheHolderGetsTheMapsGold_TheSecondGuildTheFameOfItsRank_ByMail()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		const string strLetter = "/ui_castle_town01/m_vPopupUIs/popup_letterbox(Clone)/m_vGrid/ui_listitem_letter(Clone)/";
		using (OtherPlayer vFirst = new OtherPlayer("war-r"))
			vFirst.EnterTown("Goldkeeper");
		TestGame.EnterTown("war-s", "Famekeeper");
		lock (vState)	// the most points in the first territory, and the second most
		{
			// With 25 points against 10, Geese are the holder and Swans are second.
			NewGuild("Geese", "war-r", null, 0).m_dicTerritoryPoints[1] = 25;
			NewGuild("Swans", "war-s", null, 0).m_dicTerritoryPoints[1] = 10;
		}
		TestGame.EnterTown("war-s", "Famekeeper");
		EndTheWar();
		Program.Execute("touch /ui_castle_town01/btn_plunder_end");
		const string strResult = "/ui_castle_town01/m_vPopupUIs/popup_plunder_result(Clone)/m_vGrid/ui_item_plunder_result(Clone)/";
		Assert.True(TestGame.Shows(Label(strResult + "m_vStageName", "Goblin Valley")));
		Assert.Contains(Label(strResult + "m_vOccupyGuildName", "not occupied"), TestGame.Screen());
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Mail");
		// Swans, second, get 200 fame, the reward chart's rank 2 value.
		Assert.True(TestGame.Shows(Label(strLetter + "m_vContentQuantity", "200")));
		TestGame.EnterTown("war-r", "Goldkeeper");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Mail");
		// Geese get 100 gold, within the 100 ~ 300 the chart shows for the holder.
		Assert.True(TestGame.Shows(Label(strLetter + "m_vContentQuantity", "100")));
	}

	// A member of a guild whose symbol has the last frame past the frame chart's (as a guild made before the frames were cut
	// has) sees its frame shown as the first; the war's end with the guild ranked past the territory reward chart's rows:
	// the town goes on taking the messages that follow (an announcement).
	[Fact]
	public void AGuildPastTheCharts_ItsFrameIsTheFirst_ItsRankPastTheRewardsStopsNoMessage()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		TestGame.EnterTown("war-f", "Fifth");
		lock (vState)	// four guilds with more points in the first territory
		{
			// Four guilds at 30 points against Wrens' 10 put Wrens fifth.
			foreach (string strName in new[] { "Kites", "Terns", "Gulls", "Puffins" })
				vState.NewGuild(strName, 0).m_dicTerritoryPoints[1] = 30;
			Guild g = NewGuild("Wrens", "war-f", null, 0);
			g.m_iSymbol = 0x01020101;	// frame 2 of the 2 frames
			g.m_dicTerritoryPoints[1] = 10;
		}
		TestGame.EnterTown("war-f", "Fifth");
		// The symbol asks for frame 2, yet guild_frame_01 is shown.
		Assert.True(TestGame.Shows("/in_game_dynamic_gauge_base(Clone)/frame  [guild_frame_01]"));
		EndTheWar();
		// Sent after the war's end was handled; its showing proves the client still reads
		// messages.
		TM_GameServer.Program.Command(TestGame.a_vServer, "announce The war is over.");
		Assert.True(TestGame.Shows("/ui_castle_town01/chat_notice/m_vChatMsgLabel  \"The war is over.\""));
	}

	// The battle tab's reward button: the holder's gold (the chosen area's range), the fame of the next ranks and past them.
	[Fact]
	public void TheBattleTabsRewardButtonShowsTheRewardsByRank()
	{
		TestGame.EnterTown("war-p", "Preview");
		NewGuild("Egrets", "war-p", null, 0);
		TestGame.EnterTown("war-p", "Preview");
		Program.Execute("call TM_SquareUI.OnGotoGuildTerritory");
		Program.Execute("call TM_SquareUI.OpenGuild");
		const string strBattle = m_strGuild + "TM_GuildBaseViewJoinOk/TM_GuildTerritoryInnerFrame/";
		Assert.True(TestGame.Shows(strBattle + "m_vAreaGrid/"));
		Program.Execute("touch " + strBattle + "btn_reward");
		const string strReward = m_strGuild + "m_vGuildTerritoryRewardCTRL/";
		Assert.True(TestGame.Shows(Label(strReward + "rank1_value", "100 ~ 300")));
		string strScreen = TestGame.Screen();
		Assert.Contains(Label(strReward + "rank2_value", "200"), strScreen);
		Assert.Contains(Label(strReward + "rank4_value", "50"), strScreen);
		Assert.Contains(Label(strReward + "info", "Guilds outside the ranks with 10 points or more get 100 fame."), strScreen);
		Program.Execute("touch " + strReward + "btn_close");
		// Two frames let the close take effect, as the check that follows doesn't wait.
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain(strReward + "rank1_value", TestGame.Screen());
	}
}
