// The guild as the Player joins it: the town's guild button, the guild screen without a guild (search, create) and
// with one (management, members, notice board), two accounts on the tests' server for the jobs between players.
using System;
using System.Linq;
using TM_GameServer;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one after another, never in parallel with each other. These
/// tests need that because they all change the one server state and the one client scene reached
/// through TestGame.
/// </summary>
[Collection("CSession")]
public class GuildTests
{
	/// <summary>
	/// These are paths of the guild scene's objects as the screen text names them, and each
	/// constant extends an earlier one. For example, m_strCreate is
	/// "/ui_scene_guild/TM_GuildBaseViewJoinNo/TM_GuildCreateInnerFrame/". The views for a player
	/// without a guild sit under JoinNo, and those for a member sit under JoinOk.
	/// </summary>
	const string m_strGuild = "/ui_scene_guild/";
	const string m_strJoinNo = m_strGuild + "TM_GuildBaseViewJoinNo/";
	const string m_strCreate = m_strJoinNo + "TM_GuildCreateInnerFrame/";
	const string m_strSearch = m_strJoinNo + "TM_GuildSearchInnerFrame/";
	const string m_strJoinOk = m_strGuild + "TM_GuildBaseViewJoinOk/";
	const string m_strManagement = m_strJoinOk + "TM_GuildInManagementInnerFrame/";
	const string m_strNotice = m_strJoinOk + "TM_GuildNoticeInnerFrame/";
	const string m_strSetting = m_strGuild + "m_vGuildSettingMgrCTRL/";
	/// <summary>
	/// This is the first member row; a suffix such as "#2" names the second row made from the same
	/// clone, as the checks on a joined member use it.
	/// </summary>
	const string m_strMember = m_strManagement + "m_vGuildMemberListGrid/ui_guild_member_item(Clone)";
	/// <summary>
	/// These are message box popups: the tests touch TwoButton/btn0 to confirm a question and
	/// OneButton/btn0 to close a notice.
	/// </summary>
	const string m_strBox = m_strGuild + "m_vPopupUIs/popup_msgbox(Clone)/";

	// The town's guild button: on to the guild screen, its view up.
	static void OpenGuild(string strUser, string strNick)
	{
		// EnterTown comes first, so each call starts from the town with the account's data loaded
		// afresh. The tests call this again after changing the server state so the client shows
		// the change.
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("call TM_SquareUI.OnGotoGuild");
		Program.Execute("call TM_SquareUI.OpenGuild");
		// Waits, with a limit of 30 in RunUntil's units, until a TM_GuildUI exists and has a
		// current view; the assert fails if that never happens.
		Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_GuildUI>() is TM_GuildUI vUI && vUI.a_vCurrView != null, 30));
	}

	// The character has cleared the stage, kept on the server as a stage result keeps it (playing the stage is not
	// what these tests are about).
	static void ClearStage(string strNick, int iStage)
	{
		// First throws when no account has the nickname, so the character must have entered the
		// town before this call.
		Account vAcc = TestGame.a_vServer.a_vState.m_dicAccounts.Values.First(a => a.m_strNickName == strNick);
		// The row is added under the server state's lock, as every change to that state in these
		// tests is. It records one Perfect clear, with the current time in the server's date
		// format as the last clear.
		lock (TestGame.a_vServer.a_vState)
			vAcc.m_vSTAGEs.Add(new Row { ["Slot Index"] = vAcc.m_btSlotIndex.ToString(), ["Stage ID"] = iStage.ToString(), ["Perfect"] = "1", ["Good"] = "0",
										 ["NotBad"] = "0", ["Failed"] = "0", ["Last Clear"] = DateTime.Now.ToString(GameState.m_strDateFormat) });
	}

	// An account whose character cleared the stage the guild chart asks for (1001), started anew so its data holds it,
	// on the guild screen.
	static void OpenGuildCleared(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		// The clear is written after the first entry and before OpenGuild enters the town again,
		// so the data loaded the second time holds stage 1001.
		ClearStage(strNick, 1001);
		OpenGuild(strUser, strNick);
	}

	/// <summary>
	/// Does the same for a second account, played by an OtherPlayer session. The short first
	/// session enters the town with the nickname so that ClearStage finds the account, and the
	/// second session, opened after the clear, loads it. The method returns once the second
	/// player's guild screen shows the search view, and the caller must dispose the returned
	/// session.
	/// </summary>
	static OtherPlayer OtherCleared(string strUser, string strNick)
	{
		using (OtherPlayer vFirst = new OtherPlayer(strUser))
			vFirst.EnterTown(strNick);
		ClearStage(strNick, 1001);
		OtherPlayer vOther = new OtherPlayer(strUser);
		vOther.EnterTown(strNick);
		vOther.Send("call TM_SquareUI.OnGotoGuild");
		vOther.Send("call TM_SquareUI.OpenGuild");
		// The search view's join condition label marks the screen of a player without a guild.
		Assert.True(vOther.WaitFor(s => s.Contains(m_strSearch + "m_vJoinConditionLabel")));
		return vOther;
	}

	// The create tab: the recruit type stepped on, the name typed, the create button.
	static void Create(string strName, int iTypeSteps = 0)
	{
		// The tab is touched first because the type button and the name input belong to the create
		// frame.
		Program.Execute("touch " + m_strJoinNo + "tab_TM_GuildCreateInnerFrame");
		// Each step moves the recruit type on once; one step from the default gives "Join on
		// request", as the join test checks.
		for (int i = 0; i < iTypeSteps; i++) Program.Execute("touch " + m_strCreate + "btn_type_next");
		// An empty name types nothing, so the create button is touched with the field left empty;
		// the name rule test relies on this.
		if (strName.Length > 0) Program.Execute("type " + m_strCreate + "m_vInputGuildName " + strName);
		Program.Execute("touch " + m_strCreate + "btn_create");
	}

	/// <summary>
	/// Builds one line of the screen text: the object's path, two spaces, and the shown text in
	/// double quotes. For example, Label("/a", "1/2") gives /a  "1/2".
	/// </summary>
	static string Label(string strPath, string strText) => strPath + "  \"" + strText + "\"";

	[Fact]
	public void CreateAGuild_RefusedUntilTheRoadIsCleared_ThenTheChartsPricePaysForIt()
	{
		// Founder has not cleared stage 1001 yet, so this first creation is refused with the road
		// message.
		OpenGuild("guild-c", "Founder");
		// This is the gold before creation, to compare with the town's 200 after it.
		Assert.True(TestGame.Shows(Label(m_strGuild + "m_vTopMenu/Gold/m_vGoldText", "1,000")));
		Create("Lions");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Clear The Road to create a guild.")));

		ClearStage("Founder", 1001);
		// The guild screen is reopened so the client loads the clear just written on the server.
		OpenGuild("guild-c", "Founder");
		Create("Lions");
		// "1/2" means one member out of two places: the founder alone. Shows waits for this line,
		// and the further checks then read a single screen snapshot.
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_members", "1/2")));
		string strScreen = TestGame.Screen();
		Assert.Contains(Label(m_strManagement + "guild_name", "Lions"), strScreen);
		Assert.Contains(Label(m_strMember + "/name", "Founder"), strScreen);
		Assert.Contains(Label(m_strMember + "/position", "Master"), strScreen);

		// the gold the guild took: the town of the next start shows what is left
		TestGame.EnterTown("guild-c", "Founder");
		// The account had 1,000 before and shows 200 now, so creating the guild took 800 gold.
		Assert.True(TestGame.Shows(Label("/ui_castle_town01/m_vTopMenu/Gold/m_vGoldText", "200")));
	}

	[Fact]
	public void JoinOnRequest_TheMasterAccepts_BothSeeTheMemberList_TheMasterCannotLeaveThem()
	{
		OpenGuildCleared("guild-a", "Alpha");
		// One step sets the recruit type to join on request, so Beta's request waits for the
		// master's answer.
		Create("Bears", 1);
		Assert.True(TestGame.Shows(Label(m_strManagement + "recruit_type", "Join on request")));
		// Beta plays as a second session with its own cleared stage; the using block disposes it
		// at the end of the test.
		using (OtherPlayer vB = OtherCleared("guild-b", "Beta"))
		{
			// the recommended list first (it holds the new guild), so the search's answer is the last to fill the list
			Assert.True(vB.WaitFor(s => s.Contains(m_strSearch + "m_vGrid/ui_guild_list_item(Clone)/name")));
			vB.Send("type " + m_strSearch + "m_vSearchInput Bears");
			vB.Send("touch " + m_strSearch + "btn_search");
			// The counter 1/2 together with no second list item means the grid now holds only the
			// searched guild.
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strSearch + "m_vGrid/ui_guild_list_item(Clone)/counter", "1/2")) && !s.Contains(m_strSearch + "m_vGrid/ui_guild_list_item(Clone)#2")));
			vB.Send("touch " + m_strSearch + "m_vGrid/ui_guild_list_item(Clone)/btn_request");
			Assert.True(vB.WaitFor(s => !s.Contains(m_strSearch + "m_vGrid/ui_guild_list_item(Clone)/name")));	// the asked guild leaves the list
			// its requests list the asked guild, till closed; no territory reward shows on the search view
			const string strRequests = m_strGuild + "m_vGuildSignupRequestMgrCtrl/";
			vB.Send("touch " + m_strSearch + "btn_my_requests");
			Assert.True(vB.WaitFor(s => s.Contains(Label(strRequests + "m_vGrid/ui_guild_list_item(Clone)/name", "Bears"))));
			Assert.DoesNotContain(m_strGuild + "m_vGuildTerritoryRewardCTRL/", vB.Screen());
			vB.Send("touch " + strRequests + "btn_close");
			// Waits until the popup is gone, so the later checks don't find its paths on Beta's
			// screen.
			Assert.True(vB.WaitFor(s => !s.Contains(strRequests)));

			// Back on the master's client, the management view then its request tab show Beta's
			// request as the one row.
			Program.Execute("touch " + m_strManagement + "btn_management");
			Program.Execute("touch " + m_strSetting + "tab_request");
			string strAsk = m_strSetting + "TM_GuildRequestFrame/m_vGrid/ui_guild_playerlist_item(Clone)/";
			Assert.True(TestGame.Shows(Label(strAsk + "Name", "Beta")));
			// Accepting puts Beta on the member list of both clients, which the next checks read.
			Program.Execute("touch " + strAsk + "Accept_active");

			Assert.True(TestGame.Shows(Label(m_strMember + "#2/name", "Beta")));
			// Beta's client turns to the guild view without further input, showing the guild name
			// and Beta in the second row as a plain member.
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strManagement + "guild_name", "Bears")) && s.Contains(Label(m_strMember + "#2/position", "Member"))));

			// the master cannot leave while the guild has a member
			Program.Execute("touch " + m_strManagement + "btn_management");
			// With a member in the guild, the master's button reads "Leave the guild"; the last
			// member test sees it read "Disband the guild" instead.
			Assert.True(TestGame.Shows(Label(m_strSetting + "TM_GuildSettingFrame/SecedeOrDestroy", "Leave the guild")));
			Program.Execute("touch " + m_strSetting + "TM_GuildSettingFrame/SecedeOrDestroy");
			// Confirms the leave, and the refusal comes back as a message box.
			Program.Execute("touch " + m_strBox + "TwoButton/btn0");
			Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "The master cannot leave while the guild has members.")));
		}
	}

	// The member list tells each one's time since log-out; the invite button lists the master's friends (level, time since
	// log-out); a member's detail button opens the member's profile.
	[Fact]
	public void TheInviteListsTheFriends_AMembersDetailOpensItsProfile()
	{
		// Both accounts enter the town once and close, so the server holds them before FindByID
		// looks them up.
		foreach ((string strUser, string strNick) in new[] { ("guild-j", "Friendly"), ("guild-k", "Fellow") })
			using (OtherPlayer vOther = new OtherPlayer(strUser))
				vOther.EnterTown(strNick);
		OpenGuildCleared("guild-i", "Inviter");
		Create("Finches");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Finches")));
		GameState vState = TestGame.a_vServer.a_vState;
		// These accounts are looked up by account ID, not by nickname.
		Account vMe = vState.FindByID("guild-i"), vFriend = vState.FindByID("guild-j"), vMember = vState.FindByID("guild-k");
		lock (vState)
		{
			// Each account is put on the other's friend list, with the same value stored on both
			// sides.
			vMe.m_dicFriends[vFriend.m_lSerialNO] = vFriend.m_dicFriends[vMe.m_lSerialNO] = DateTime.MinValue;
			// Fellow joins with grade 0, the grade the member rows show as Member.
			vState.JoinGuild(vState.m_dicGuilds.Values.First(g => g.m_strName == "Finches"), vMember, 0);
			// Three hours back, which the member row and the invite list both show as "3 h ago".
			vFriend.m_dtLogout = vMember.m_dtLogout = DateTime.Now.AddHours(-3);
			vFriend.MainChar()["EXP"] = "100";		// level 2
			vMember.m_iGuildHonor = 3000;			// past Bronze's 1000, short of Silver's 5000
		}
		// The guild screen is reopened so the client loads the changes made on the server.
		OpenGuild("guild-i", "Inviter");
		Assert.True(TestGame.Shows(Label(m_strMember + "#2/acctime", "3 h ago")));
		// The guild honor of 3000 shows as tier Bronze 1.
		Assert.Contains(Label(m_strMember + "#2/Tier", "Bronze 1"), TestGame.Screen());

		Program.Execute("touch " + m_strManagement + "btn_invite");
		string strFriend = m_strGuild + "m_vGuildInviteMgrCTRL/m_vGrid/ui_guild_playerlist_item(Clone)/";
		Assert.True(TestGame.Shows(Label(strFriend + "Name", "Friendly")));
		Assert.Contains(Label(strFriend + "Level", "Lv. 2"), TestGame.Screen());
		Assert.Contains(Label(strFriend + "LoginTime", "3 h ago"), TestGame.Screen());

		// The detail collider of the second row opens Fellow's profile: its name on the top menu
		// and its guild below.
		Program.Execute("touch " + m_strMember + "#2/m_vDetailInfoCollider");
		Assert.True(TestGame.Shows(Label(m_strGuild + "m_vTopMenu/m_vUserNameLabel", "Fellow")));
		Assert.Contains(Label(m_strGuild + "m_vUserInformationCtrl/m_vGuildName", "Finches"), TestGame.Screen());
	}

	[Fact]
	public void TheMasterWritesANotice_TheBoardShowsIt_ANoticeWithoutTextIsRefused()
	{
		OpenGuildCleared("guild-n", "Scribe");
		Create("Owls");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Owls")));
		Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildNoticeInnerFrame");
		// With the title and text still empty, the entry is refused with a message box, which is
		// closed before typing.
		Program.Execute("touch " + m_strNotice + "btn_entry");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Write a title and a text.")));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("type " + m_strNotice + "m_vTitleInput Meeting");
		Program.Execute("type " + m_strNotice + "m_vBodyInput Tonight at the well");
		// This second entry has both fields, and the board lists it with the writer's nickname.
		Program.Execute("touch " + m_strNotice + "btn_entry");
		string strItem = m_strNotice + "m_vNoticeTable/ui_guild_notice_item(Clone)/";
		Assert.True(TestGame.Shows(Label(strItem + "title", "Meeting")));
		Assert.Contains(Label(strItem + "writer", "Scribe"), TestGame.Screen());
		Assert.Contains(Label(strItem + "body", "Tonight at the well"), TestGame.Screen());
	}

	[Fact]
	public void TheLastMemberLeaves_TheGuildEnds_TheScreenGoesBackToTheSearch()
	{
		OpenGuildCleared("guild-l", "Leaver");
		Create("Moles");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_members", "1/2")));
		Program.Execute("touch " + m_strManagement + "btn_management");
		// Alone in the guild, the master's button reads "Disband the guild" rather than "Leave the
		// guild".
		Assert.True(TestGame.Shows(Label(m_strSetting + "TM_GuildSettingFrame/SecedeOrDestroy", "Disband the guild")));
		Program.Execute("touch " + m_strSetting + "TM_GuildSettingFrame/SecedeOrDestroy");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Leave the guild?")));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		// After the confirmation, the screen shows the search view again, as for a player without
		// a guild.
		Assert.True(TestGame.Shows(m_strSearch + "m_vJoinConditionLabel"));
	}

	[Fact]
	public void AGuildWithoutANameOrWithTooLittleGoldIsRefused()
	{
		OpenGuildCleared("guild-r", "Pauper");
		Create("");
		// The empty name falls under the 2 to 12 letters rule, and the message box is closed
		// before the next try.
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Enter a guild name of 2 to 12 letters.")));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");

		// the gold is spent elsewhere meanwhile (the screen still shows it): the server refuses
		Account vAcc = TestGame.a_vServer.a_vState.m_dicAccounts.Values.First(a => a.m_strNickName == "Pauper");
		// 500 is less than the 800 the first test's creation took. Create then sends a valid name
		// while the client still shows the old gold.
		lock (TestGame.a_vServer.a_vState) vAcc.m_dicResources[(int)TM_ResourceType.gold] = 500;
		Create("Rats");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Not enough gold.")));
	}

	[Fact]
	public void TheMasterPromotesAMember_BothSeeTheGrade_AMemberMayNotSendAwayOrPromote_TheMasterSendsItAway()
	{
		OpenGuildCleared("guild-g", "Chief");
		Create("Wolves");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Wolves")));
		// the member joined meanwhile (joining is another test's path), kept on the server as the join keeps it
		GameState vState = TestGame.a_vServer.a_vState;
		// Helper enters once so its account exists before the join.
		using (OtherPlayer vOther = new OtherPlayer("guild-h"))
			vOther.EnterTown("Helper");
		// Grade 0 makes Helper a plain member, written on the server only.
		lock (vState) vState.JoinGuild(vState.m_dicGuilds.Values.First(g => g.m_strName == "Wolves"), vState.FindByID("guild-h"), 0);
		// The guild screen is reopened so Chief's client loads the new member.
		OpenGuild("guild-g", "Chief");
		using (OtherPlayer vB = new OtherPlayer("guild-h"))
		{
			vB.EnterTown("Helper");
			vB.Send("call TM_SquareUI.OnGotoGuild");
			vB.Send("call TM_SquareUI.OpenGuild");
			// Helper's client shows Helper in the second row as a member.
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strMember + "#2/position", "Member"))));

			Assert.True(TestGame.Shows(Label(m_strMember + "#2/name", "Helper")));
			// Selecting the row and then the active promotion button raises Helper to Elder, and
			// both clients show it.
			Program.Execute("touch " + m_strMember + "#2");
			Program.Execute("touch " + m_strGuild + "m_vGuildMemberMgrCTRL/Promotion_Active");
			Assert.True(TestGame.Shows(Label(m_strMember + "#2/position", "Elder")));
			Assert.True(vB.WaitFor(s => s.Contains(Label(m_strMember + "#2/position", "Elder"))));
			vB.Send("call TM_GuildUI.OpenChattingCTRL");		// the guild's notice in the member's chat
			Assert.True(vB.WaitFor(s => s.Contains("/m_vChatItem  \"[News] Helper is now Elder.\"")));

			// the elder on the master's row: no sending away, no promotion
			vB.Send("touch " + m_strMember);
			// On that row only the inactive ban and promotion buttons show for an elder.
			Assert.True(vB.WaitFor(s => s.Contains(m_strGuild + "m_vGuildMemberMgrCTRL/Ban_InActive")));
			string strB = vB.Screen();
			Assert.Contains(m_strGuild + "m_vGuildMemberMgrCTRL/Promotion_InActive", strB);
			Assert.DoesNotContain(m_strGuild + "m_vGuildMemberMgrCTRL/Ban_Active", strB);
			Assert.DoesNotContain(m_strGuild + "m_vGuildMemberMgrCTRL/Promotion_Active", strB);

			// the master sends the member away: the member's screen goes back to the search
			Program.Execute("touch " + m_strMember + "#2");
			Program.Execute("touch " + m_strGuild + "m_vGuildMemberMgrCTRL/Ban_Active");
			// After the ban only the master is left, so the count is back to 1/2.
			Assert.True(TestGame.Shows(Label(m_strManagement + "guild_members", "1/2")));
			// Helper's client returns to the search view, as for a player without a guild.
			Assert.True(vB.WaitFor(s => s.Contains(m_strSearch + "m_vJoinConditionLabel")));
		}
	}

	[Fact]
	public void TheMasterHandsTheGuildOver_TheMemberIsMaster_TheOldMasterMayNoLongerRaiseASkill()
	{
		OpenGuildCleared("guild-m", "Elder");
		Create("Stags");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Stags")));
		GameState vState = TestGame.a_vServer.a_vState;
		using (OtherPlayer vOther = new OtherPlayer("guild-m2"))
			vOther.EnterTown("Heir");
		// Heir joins on the server with grade 0, as a plain member.
		lock (vState) vState.JoinGuild(vState.m_dicGuilds.Values.First(g => g.m_strName == "Stags"), vState.FindByID("guild-m2"), 0);
		OpenGuild("guild-m", "Elder");
		Assert.True(TestGame.Shows(Label(m_strMember + "#2/name", "Heir")));
		Program.Execute("touch " + m_strMember + "#2");
		// The mandate hands the master's place to the selected row, and the old master's row shows
		// Deputy.
		Program.Execute("touch " + m_strGuild + "m_vGuildMemberMgrCTRL/Mandate");
		Assert.True(TestGame.Shows(Label(m_strMember + "#2/position", "Master")));
		Assert.Contains(Label(m_strMember + "/position", "Deputy"), TestGame.Screen());

		// master again (as the heir hands it back), the skill screen open; the guild passes on meanwhile: the server refuses the raise
		lock (vState) { vState.FindByID("guild-m").m_btGuildGrade = 255; vState.FindByID("guild-m2").m_btGuildGrade = 200; }
		OpenGuild("guild-m", "Elder");
		Program.Execute("touch " + m_strManagement + "btn_skill");
		// The grades are swapped after the skill screen is open, so the client still offers the
		// raise and only the server sees the change.
		lock (vState) { vState.FindByID("guild-m").m_btGuildGrade = 200; vState.FindByID("guild-m2").m_btGuildGrade = 255; }
		Program.Execute("touch " + m_strGuild + "m_vGuildSkillMgrCTRL/SubWeaponBuff");
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "The guild does not allow that.")));
	}

	[Fact]
	public void TheMasterRaisesAGuildSkill_ThePointIsSpent_TheResetGivesItBackForOdin()
	{
		TestGame.EnterTown("guild-s", "Sage");
		ClearStage("Sage", 1001);
		Account vAcc = TestGame.a_vServer.a_vState.FindByID("guild-s");
		// 80 odin covers the reset's price of 50, leaving 30 afterwards.
		lock (TestGame.a_vServer.a_vState) vAcc.m_dicResources[(int)TM_ResourceType.odin] = 80;
		OpenGuild("guild-s", "Sage");
		Create("Foxes");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Foxes")));
		const string strSkill = m_strGuild + "m_vGuildSkillMgrCTRL/";
		Program.Execute("touch " + m_strManagement + "btn_skill");
		// A new guild starts with 3 skill points.
		Assert.True(TestGame.Shows(Label(strSkill + "SkillPoint", "3")));
		Program.Execute("touch " + strSkill + "SubWeaponBuff");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Spend 1 skill point on Sub weapon: from +0% to +2%?")));
		// Confirming spends one point, giving level 1, 2 points left and +2% applied.
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(Label(strSkill + "SubWeaponBuffLevel", "Lv. 1")));
		Assert.Contains(Label(strSkill + "SkillPoint", "2"), TestGame.Screen());
		Assert.Contains(Label(strSkill + "SubWeaponBuffPercentApplied", "+2%"), TestGame.Screen());

		Program.Execute("touch " + strSkill + "owner_buttons/btn_reset");
		Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "Reset the guild skills for 50 odin?")));
		// Confirming the reset brings the level back to 0 and the points back to 3. It also takes
		// 50 of the 80 odin, and the remaining 30 are read on the server's account.
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(Label(strSkill + "SubWeaponBuffLevel", "Lv. 0")));
		Assert.Contains(Label(strSkill + "SkillPoint", "3"), TestGame.Screen());
		Assert.Equal(30, vAcc.m_dicResources[(int)TM_ResourceType.odin]);
	}

	[Fact]
	public void AGuildMessageReachesTheOtherMembersChat()
	{
		// two members of a guild, kept on the server as a join keeps them, each starting in the town
		GameState vState = TestGame.a_vServer.a_vState;
		// Talker2 enters once so its account exists for FindByID.
		using (OtherPlayer vFirst = new OtherPlayer("guild-t2"))
			vFirst.EnterTown("Talker2");
		TestGame.EnterTown("guild-t1", "Talker1");
		lock (vState)
		{
			// The guild is made directly on the server: Talker1 joins at 255, the master's grade
			// in these tests, and Talker2 joins at 0.
			Guild g = vState.NewGuild("Crows", 0);
			vState.JoinGuild(g, vState.FindByID("guild-t1"), 255);
			vState.JoinGuild(g, vState.FindByID("guild-t2"), 0);
		}
		const string strChat = "/ui_castle_town01/m_vPopupUIs/popup_chat(Clone)/";
		// Both sessions enter the town after the joins, so each loads its guild.
		using (OtherPlayer vB = new OtherPlayer("guild-t2"))
		{
			vB.EnterTown("Talker2");
			// Talker2's chat popup is opened first so the message lands in it.
			vB.Send("call TM_SquareUI.OnClickChatButton");
			TestGame.EnterTown("guild-t1", "Talker1");
			Program.Execute("call TM_SquareUI.OnClickChatButton");
			// The filter button and then input_guild move the input to the guild channel before
			// the text is typed.
			Program.Execute("touch " + strChat + "m_vCurrentFilterButton");
			Program.Execute("touch " + strChat + "input_guild");
			Program.Execute("type " + strChat + "m_vChatInput hello crows");
			Program.Execute("touch " + strChat + "m_vSendNormalButton");
			Assert.True(vB.WaitFor(s => s.Contains("/m_vChatItem  \"[Guild] hello crows\"")));
		}
	}

	[Fact]
	public void TheBattleTab_ShowsTheAreasAndTheWarState()
	{
		// No war state is set here, so the tab shows the plunder view.
		OpenGuildCleared("guild-w", "Warden");
		Create("Hawks");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Hawks")));
		Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
		const string strBattle = m_strJoinOk + "TM_GuildTerritoryInnerFrame/";
		const string strArea = strBattle + "m_vAreaGrid/ui_guild_territory_area_item2(Clone)/";
		Assert.True(TestGame.Shows(Label(strArea + "title", "Goblin Valley")));
		string strScreen = TestGame.Screen();
		Assert.Contains(Label(strArea + "occupier", "not occupied"), strScreen);
		Assert.Contains(Label(strBattle + "m_vWarStateTitle", "Plunder"), strScreen);		// no war on: the plunder view, the start buttons disabled
		Assert.Contains(strBattle + "btn_start_off/label", strScreen);
		Assert.DoesNotContain(strBattle + "btn_start/label", strScreen);
	}

	[Fact]
	public void TheServersTerritoryWar_TheTownsPlunderButtonAndTheBattleTabsStartButtonShow()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		// The finally block puts the war state back even when an assert fails, so the next tests
		// run without a war.
		try
		{
			// War state 1 with a window from now to an hour later is set before the client enters
			// the town, so the client loads the war.
			lock (vState) { vState.m_btWarState = 1; vState.m_tWarStart = DateTime.Now.TimeOfDay; vState.m_tWarEnd = DateTime.Now.AddHours(1).TimeOfDay; }
			OpenGuildCleared("guild-v", "Veteran");
			Create("Bulls");
			Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Bulls")));
			Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
			const string strBattle = m_strJoinOk + "TM_GuildTerritoryInnerFrame/";
			Assert.True(TestGame.Shows(Label(strBattle + "m_vWarStateTitle", "Guild Territory")));
			Assert.True(TestGame.Shows(strBattle + "btn_start/label"));
			Assert.True(TestGame.Shows(Label(strBattle + "m_vTerritorySlot/name", "Veteran")));	// the member's own slot for the battle
			// Back in the town, the plunder button shows while the war is on.
			TestGame.EnterTown("guild-v", "Veteran");
			Assert.Contains("/ui_castle_town01/btn_plunder/label", TestGame.Screen());
		}
		finally
		{
			lock (vState) vState.m_btWarState = 0;
			// The client's static war state is reset along with the server's.
			TM_AccountCtrl.a_eWarState = TM_GuildWarState.Nothing;
		}
	}

	[Fact]
	public void ATerritoryBattle_ItsPointsGoToTheGuild_TheBattleTabShowsItAsOccupier()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		try
		{
			// The same war window as the test before, set before the guild is opened.
			lock (vState) { vState.m_btWarState = 1; vState.m_tWarStart = DateTime.Now.TimeOfDay; vState.m_tWarEnd = DateTime.Now.AddHours(1).TimeOfDay; }
			OpenGuildCleared("guild-tb", "Knight");
			Create("Lynx");
			Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Lynx")));
			Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
			const string strBattle = m_strJoinOk + "TM_GuildTerritoryInnerFrame/";
			Assert.True(TestGame.Shows(strBattle + "btn_start/label"));
			const string strArea = strBattle + "m_vAreaGrid/ui_guild_territory_area_item2(Clone)/";
			Assert.True(TestGame.Shows(Label(strArea + "occupier", "not occupied")));
			Assert.True(TestGame.Shows(strBattle + "btn_start/label"));		// the first area chosen
			Account vAcc = vState.FindByID("guild-tb");
			// The key count before the entry, to check that exactly one is taken.
			long lKeys = vAcc.m_dicResources[(int)TM_ResourceType.Territory_key];
			Program.Execute("touch " + strBattle + "btn_start");
			// PlayToResult plays the territory stage up to its result window, and the success
			// button leads back to the battle tab.
			Assert.True(TestGame.PlayToResult("ui_stage_territory"));
			Program.Execute("touch /ui_stage_territory/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
			// back on the battle tab: the points of the area's goblin boss, the guild the area's top
			Assert.True(TestGame.Shows(Label(strArea + "occupier", "Lynx")));
			// The boss gave 10 points, shown both on the area and as the guild's own points.
			Assert.Contains(Label(strArea + "point", "10"), TestGame.Screen());
			Assert.Contains(Label(strBattle + "m_vTerritoryPoint", "Our points: 10"), TestGame.Screen());
			Assert.Equal(lKeys - 1, vAcc.m_dicResources[(int)TM_ResourceType.Territory_key]);		// the entry took a territory key

			// the keys spent meanwhile: the server refuses the entry
			lock (vState) vAcc.m_dicResources[(int)TM_ResourceType.Territory_key] = 0;
			Assert.True(TestGame.Shows(strBattle + "btn_start/label"));
			Program.Execute("touch " + strBattle + "btn_start");
			Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "You need a key.")));
		}
		finally
		{
			// Lynx's territory points are cleared along with the war state, so a later test
			// doesn't find Lynx as the occupier.
			lock (vState) { vState.m_btWarState = 0; vState.m_dicGuilds.Values.First(g => g.m_strName == "Lynx").m_dicTerritoryPoints.Clear(); }
			TM_AccountCtrl.a_eWarState = TM_GuildWarState.Nothing;
		}
	}

	[Fact]
	public void TheBattleTabsStatePopup_ShowsTheMembersRanking_AndTheRivalThatPlunderedTheGuild()
	{
		OpenGuildCleared("guild-pl", "Raider");
		Create("Jackals");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Jackals")));
		GameState vState = TestGame.a_vServer.a_vState;
		// The rival Boars is made for the plunder: it attacked Jackals in territory 1, won, and
		// scored 12 points.
		lock (vState)		// a rival's won plunder of the guild in the first territory, kept as a plunder's result keeps it
			vState.m_vPlunders.Add(new Plunder { m_iTerritory = 1, m_iAttacker = vState.NewGuild("Boars", 0).m_iGuildNo,
												 m_iDefender = vState.FindByID("guild-pl").m_iGuildNo, m_bSuccess = true, m_iPoint = 12 });
		Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
		const string strBattle = m_strJoinOk + "TM_GuildTerritoryInnerFrame/";
		Assert.True(TestGame.Shows(strBattle + "m_vAreaGrid/ui_guild_territory_area_item2(Clone)/title"));
		// The state popup opens on the members' ranking, where Raider, the only member, is listed.
		Program.Execute("touch " + strBattle + "btn_state");		// the members' ranking first, then the plunder results
		Assert.True(TestGame.Shows(Label(m_strGuild + "m_vGuildTerritoryStateMgrCTRL/TM_GuildTerritoryPersonalRankFrame/m_vGrid/ui_guild_member_item(Clone)/name", "Raider")));
		Program.Execute("touch " + m_strGuild + "m_vGuildTerritoryStateMgrCTRL/tab_plunder_result");
		const string strItem = m_strGuild + "m_vGuildTerritoryStateMgrCTRL/TM_GuildPlunderResultFrame/m_vGrid/ui_guild_plunder_item(Clone)/";
		Assert.True(TestGame.Shows(Label(strItem + "other_name", "Boars")));
		Assert.Contains(Label(strItem + "our_name", "Jackals"), TestGame.Screen());
		// m_bSuccess set to true shows as "won", and the row offers Revenge.
		Assert.Contains(strItem + "won", TestGame.Screen());		// the plunder the rival won
		Assert.DoesNotContain(strItem + "lost", TestGame.Screen());
		Assert.Contains(Label(strItem + "m_vShortCutButtonLabel", "Revenge"), TestGame.Screen());
	}

	[Fact]
	public void TheMasterLetsTheServerPickTheTargets_TheAreaShowsItsTargetMark()
	{
		OpenGuildCleared("guild-tg", "Marshal");
		Create("Herons");
		Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Herons")));
		Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
		const string strArea = m_strJoinOk + "TM_GuildTerritoryInnerFrame/m_vAreaGrid/ui_guild_territory_area_item2(Clone)/";
		Assert.True(TestGame.Shows(strArea + "title"));
		Assert.DoesNotContain(strArea + "m_vTargetMark", TestGame.Screen());
		// btn_auto asks the server for targets, and the area then shows the target mark.
		Program.Execute("touch " + m_strGuild + "m_vGuildTerritoryTargetSettingCTRL/btn_auto");
		Assert.True(TestGame.Shows(strArea + "m_vTargetMark"));		// the server's pick: the one territory, held by none
	}

	[Fact]
	public void TheWarEnds_TheGuildChatTellsTheEndAndTheTerritoryTheGuildHolds()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		TestGame.EnterTown("guild-e", "Holder");
		// Holder is master at grade 255, its guild has 40 points in territory 1, and war state 2
		// is set.
		lock (vState)		// a guild with the most points in the first territory, the plunder war on
		{
			Guild g = vState.NewGuild("Otters", 0);
			vState.JoinGuild(g, vState.FindByID("guild-e"), 255);
			g.m_dicTerritoryPoints[1] = 40;
			vState.m_btWarState = 2;
		}
		// Holder enters the town again so the client loads the guild and the war, and the chat
		// opens so the server's lines show.
		TestGame.EnterTown("guild-e", "Holder");
		Program.Execute("call TM_SquareUI.OnClickChatButton");
		// EndGuildWar ends the war on the server, which sends three guild chat lines and leaves
		// the client's war state at Nothing.
		TestGame.a_vServer.a_vSocket.EndGuildWar();		// the war's hour is over
		Assert.True(TestGame.Shows("/m_vChatItem  \"[Guild] The holder's reward: 100 gold.\""));		// the map's gold for its top guild
		Assert.Contains("/m_vChatItem  \"[Guild] Our guild holds Goblin Valley.\"", TestGame.Screen());
		Assert.Contains("/m_vChatItem  \"[Guild] The plunder war is over.\"", TestGame.Screen());
		Assert.Equal(TM_GuildWarState.Nothing, TM_AccountCtrl.a_eWarState);
	}
	[Fact]
	public void APlunderAttack_RefusedWithoutAKey_ThenPaidAndPlayedInTheDefendersRoom_TheObjectDestroyed_TheRivalsPointsTakenAndListed()
	{
		GameState vState = TestGame.a_vServer.a_vState;
		// The finally block clears the war state and both guilds' points even when an assert
		// fails.
		try
		{
			OpenGuildCleared("guild-pa", "Pillager");
			Create("Magpies");
			Assert.True(TestGame.Shows(Label(m_strManagement + "guild_name", "Magpies")));
			// Warder enters once so its account exists before it joins Rooks.
			using (OtherPlayer vFirst = new OtherPlayer("guild-pd"))
				vFirst.EnterTown("Warder");
			lock (vState)		// the plunder war on, a rival holding the territory, its member to defend it
			{
				// Rooks holds 30 points in territory 1 and Warder joins it with grade 0, all
				// inside the war window.
				vState.m_btWarState = 2; vState.m_tWarStart = DateTime.Now.TimeOfDay; vState.m_tWarEnd = DateTime.Now.AddHours(1).TimeOfDay;
				Guild vRooks = vState.NewGuild("Rooks", 0);
				vRooks.m_dicTerritoryPoints[1] = 30;
				vState.JoinGuild(vRooks, vState.FindByID("guild-pd"), 0);
			}
			// The guild screen is reopened so the client loads the war and the rival.
			OpenGuild("guild-pa", "Pillager");
			Program.Execute("touch " + m_strJoinOk + "tab_TM_GuildTerritoryInnerFrame");
			const string strBattle = m_strJoinOk + "TM_GuildTerritoryInnerFrame/";
			Assert.True(TestGame.Shows(Label(strBattle + "m_vPlunderGrid/ui_guild_list_item(Clone)/name", "Rooks")));		// the rival chosen
			Account vAcc = vState.FindByID("guild-pa");
			// The key count is saved and restored after the refused entry, so the real entry can
			// pay.
			long lKeys = vAcc.m_dicResources[(int)TM_ResourceType.Territory_key];
			lock (vState) vAcc.m_dicResources[(int)TM_ResourceType.Territory_key] = 0;		// the keys spent meanwhile: the server refuses
			Program.Execute("touch " + strBattle + "btn_start");
			Assert.True(TestGame.Shows(Label(m_strBox + "m_vMessageLabel", "You need a key.")));
			Program.Execute("touch " + m_strBox + "OneButton/btn0");
			lock (vState) vAcc.m_dicResources[(int)TM_ResourceType.Territory_key] = lKeys;
			// After the refusal, the test waits until the client's game room connection is ready
			// again with map 0, the town's room.
			Assert.True(TestGame.RunUntil(() => TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM) is TM_Session vRoom && vRoom.a_bReady && vRoom.a_iMapID == 0, 20));	// back in the town's room
			using OtherPlayer vB = new OtherPlayer("guild-pd");		// the rival's member defends its territory first
			vB.EnterTown("Warder");
			vB.Send("call TM_SquareUI.OnGotoGuildTerritory");
			vB.Send("call TM_SquareUI.OpenGuild");
			// Warder's tab shows the defence button and its guild's 30 points.
			Assert.True(vB.WaitFor(s => s.Contains(strBattle + "btn_defence/") && s.Contains(Label(strBattle + "m_vTerritoryPoint", "Our points: 30"))));
			vB.Send("touch " + strBattle + "btn_defence");
			// Warder is in the plunder stage, with the attack stick showing, before Pillager
			// starts.
			Assert.True(vB.WaitFor(s => s.Contains("/ui_stage_plunder/m_vGameUIs/in_game_stick(Clone)/Attack/")));
			Program.Execute("touch " + strBattle + "btn_start");
			// the game room logs in to the plunder's map, the entry is paid, the stage logs in there again on the attack side,
			// in the defender's room: each sees the other on the other team
			Assert.True(TestGame.Shows("/ui_stage_plunder/m_vGameUIs/in_game_stick(Clone)/Attack/"));
			// Pillager's character is on team 1, and Warder's is seen on team 0.
			Assert.Equal(1, UnityEngine.Object.FindObjectOfType<TM_PlayUI>().a_vMainChar.a_vTeam);
			Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == "Warder" && c.a_vTeam == 0), 30));
			// Warder's battlefield panel lists Pillager as joined.
			vB.Send("touch /ui_stage_plunder/m_vGameUIs/in_game_panel(Clone)/Battlefield");
			Assert.True(vB.WaitFor(s => s.Contains("/m_vRComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/joined/name  \"Pillager\"")));
			// The entry took exactly one key.
			Assert.Equal(lKeys - 1, vAcc.m_dicResources[(int)TM_ResourceType.Territory_key]);
			// the goblin boss, the plunder's object, destroyed: the end from the server, the attacker's points on the result
			Assert.True(TestGame.PlayToResult("ui_stage_plunder"));
			const string strResult = "/ui_stage_plunder/m_vPopupUIs/result_window(Clone)/";
			// The result window labels "exp" as territory points and "gold" as merit gained; here
			// they show 50 and 20.
			Assert.Contains(Label(strResult + "exp", "50"), TestGame.Screen());
			Assert.Contains(Label(strResult + "gold", "20"), TestGame.Screen());		// the guild's EXP of a won plunder
			Assert.Contains(Label(strResult + "exp_title", "Territory points"), TestGame.Screen());
			Assert.Contains(Label(strResult + "gold_title", "Merit gained"), TestGame.Screen());
			// Warder's result shows the fail button leading to the guild lobby.
			Assert.True(vB.WaitFor(s => s.Contains(Label(strResult + "fail_btt_go_lobby/label", "Guild lobby"))));		// the defence lost
			Program.Execute("touch " + strResult + "success_btt_go_lobby");
			Assert.True(TestGame.Shows("/ui_castle_town01/btn_stage"));
			// Pillager's guild is found by its guild number, and the rival's guild by its name.
			Guild vOwn = vState.FindGuild(vAcc.m_iGuildNo), vRival = vState.m_dicGuilds.Values.First(g => g.m_strName == "Rooks");
			lock (vState)		// the rival's 30 points, all it had, taken; the plunder kept once for both (the defender's own result adds none)
			{
				Assert.Equal(30, vOwn.m_dicTerritoryPoints[1]);
				Assert.Equal(0, vRival.m_dicTerritoryPoints[1]);
				Assert.Single(vState.m_vPlunders, p => p.m_iDefender == vRival.m_iGuildNo);
			}
			Program.Execute("call TM_SquareUI.OnGotoGuildTerritory");		// the guild's battle tab from the town: the state popup's plunder results list it
			Program.Execute("call TM_SquareUI.OpenGuild");
			Assert.True(TestGame.Shows(strBattle + "m_vAreaGrid/ui_guild_territory_area_item2(Clone)/title"));
			Program.Execute("touch " + strBattle + "btn_state");
			Program.Execute("touch " + m_strGuild + "m_vGuildTerritoryStateMgrCTRL/tab_plunder_result");
			const string strItem = m_strGuild + "m_vGuildTerritoryStateMgrCTRL/TM_GuildPlunderResultFrame/m_vGrid/ui_guild_plunder_item(Clone)/";
			Assert.True(TestGame.Shows(Label(strItem + "other_name", "Rooks")));
			Assert.Contains(strItem + "won", TestGame.Screen());
		}
		finally
		{
			// Clears the war state and both guilds' territory points, and the client's static war
			// state is reset next.
			lock (vState) { vState.m_btWarState = 0; foreach (Guild g in vState.m_dicGuilds.Values.Where(g => g.m_strName == "Magpies" || g.m_strName == "Rooks")) g.m_dicTerritoryPoints.Clear(); }
			TM_AccountCtrl.a_eWarState = TM_GuildWarState.Nothing;
		}
	}
}
