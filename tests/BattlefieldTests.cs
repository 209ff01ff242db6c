// The battlefield as the Player joins it: the town's battlefield NPC opens the prepare popup, whose start waits for
// the required stage; started, the battlefield stage puts the players in two teams with their lists and the team
// gauge; a friend in the town is invited from the list; an idle ally is sent away by the team's vote.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so they share the one game and server one
/// after another.
/// </summary>
[Collection("CSession")]
public class BattlefieldTests
{
	const string m_strPopup = "/ui_castle_town01/battlefield_prepare_popup(Clone)/";
	const string m_strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// The account's character has cleared stage 1001 and the easy and normal battlefields (kept on the server as a stage
	// result keeps it; the data is read at the next start).
	static void Cleared(string strUser)
	{
		TM_GameServer.Account vAcc = Account(strUser);
		// The server's state is changed only under its lock, as the friend rows and hot times
		// below are too.
		lock (TestGame.a_vServer.a_vState)
			foreach (string strStage in new[] { "1001", "2010001", "2010002" })
				vAcc.m_vSTAGEs.Add(new TM_GameServer.Row { ["Slot Index"] = vAcc.m_btSlotIndex.ToString(), ["Stage ID"] = strStage, ["Perfect"] = "1", ["Good"] = "0", ["NotBad"] = "0", ["Failed"] = "0" });
	}

	// Another Player whose character has cleared stage 1001 (its first start makes the account), in the town.
	static OtherPlayer OtherCleared(string strUser, string strNick)
	{
		// The first start exists only to make the account; it is closed before the rows are added.
		using (OtherPlayer vFirst = new OtherPlayer(strUser))
			vFirst.EnterTown(strNick);
		Cleared(strUser);
		// The stages cleared are read at this second start.
		OtherPlayer vOther = new OtherPlayer(strUser);
		vOther.EnterTown(strNick);
		return vOther;
	}

	// This Player, its character having cleared the stages required, started from the popup on the battlefield of the
	// difficulty (each test its own, so that each has its own groups).
	static void StartCleared(string strUser, string strNick, string strDifficulty)
	{
		TestGame.EnterTown(strUser, strNick);
		Cleared(strUser);
		// Entered again so that the character is read with the cleared stages.
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("call TM_SquareUI.BattlefieldPrepareBegin");
		// The difficulty's button shows only when it is unlocked; otherwise its lock shows in its
		// place.
		Assert.True(TestGame.Shows(m_strPopup + "difficulty_" + strDifficulty));
		Program.Execute("touch " + m_strPopup + "difficulty_" + strDifficulty);
		// The stage control starts the battlefield.
		Program.Execute("touch " + m_strPopup + "m_vStageCtrl");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
	}

	// Another Player started from the popup on the battlefield of the difficulty.
	static OtherPlayer Started(OtherPlayer vOther, string strDifficulty)
	{
		vOther.Send("call TM_SquareUI.BattlefieldPrepareBegin");
		Assert.True(vOther.WaitFor(s => s.Contains(m_strPopup + "difficulty_" + strDifficulty)));
		vOther.Send("touch " + m_strPopup + "difficulty_" + strDifficulty);
		vOther.Send("touch " + m_strPopup + "m_vStageCtrl");
		// The player-list button is taken as the sign of being on the battlefield stage.
		Assert.True(vOther.WaitFor(s => s.Contains(m_strPanel + "Battlefield  [btn_playerlist]")));
		return vOther;
	}

	// Both on the battlefield, the other Player started first.
	static OtherPlayer BothOnTheBattlefield(string strUser, string strNick, string strOther, string strOtherNick)
	{
		// The other starts first, so this Player joins its group second and lands on the red team.
		OtherPlayer vOther = Started(OtherCleared(strOther, strOtherNick), "easy");
		StartCleared(strUser, strNick, "easy");
		return vOther;
	}

	const string m_strPanel = "/ui_stage_battlefield/m_vGameUIs/in_game_panel(Clone)/";
	const string m_strLists = m_strPanel + "m_vBattlefieldPlayerListCtrl/";

	// The easy battlefield requires stage 1001: not cleared, its lock tells the condition and the start is refused
	// with the stage's name; nothing is taken. Invites, allowed, are refused by a touch on the mark, which shows so.
	[Fact]
	public void TheStartWaitsForTheRequiredStage_InvitesAreRefusedByTheMark()
	{
		TestGame.EnterTown("bf-1", "BfOne");
		Program.Execute("call TM_SquareUI.BattlefieldPrepareBegin");
		Assert.True(TestGame.Shows(m_strPopup + "RewardGold  \"Gold 200\""));
		string strScreen = TestGame.Screen();
		// Not cleared: the lock shows instead of the easy button.
		Assert.Contains(m_strPopup + "lock_easy", strScreen);
		Assert.DoesNotContain(m_strPopup + "difficulty_easy", strScreen);
		Program.Execute("touch " + m_strPopup + "lock_easy");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_format_open_condition"), Localization.Get("text_key_stage_1001")) + "\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strPopup + "m_vStageCtrl");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get("text_key_stage_1001")) + "\""));
		// The refused start takes nothing: the adventure points stay at 30.
		Assert.Equal(30, Account("bf-1").m_dicResources[(int)TM_ResourceType.adv_point]);
		Program.Execute("touch " + m_strBox + "OneButton/btn0");

		// Invites are on by default: only the on mark shows.
		Assert.DoesNotContain(m_strPopup + "invite_off", TestGame.Screen());
		Program.Execute("touch " + m_strPopup + "invite_on");
		Assert.True(TestGame.Shows(m_strPopup + "invite_off  [icon_check_invite_off]"));
		Assert.DoesNotContain(m_strPopup + "invite_on", TestGame.Screen());
		// The option follows the mark both ways.
		Assert.False(TM_ResMGR.a_inst.a_BattleFieldInviteOption);
		Program.Execute("touch " + m_strPopup + "invite_off");
		Assert.True(TestGame.Shows(m_strPopup + "invite_on  [icon_check_invite_on]"));
		Assert.True(TM_ResMGR.a_inst.a_BattleFieldInviteOption);
	}

	// Started, the easy battlefield takes an adventure point and puts the second player in the other team of the first's
	// group: each list shows its team with the count, the other player on the right; the gauge counts the kills:
	// the second's attacks bring the other down, a kill for the red team on its gauge.
	[Fact]
	public void TwoPlayersStarting_AreInOneBattlefieldOnTwoTeams_ListedWithTheGauge()
	{
		using OtherPlayer vOther = BothOnTheBattlefield("bf-2", "BfTwo", "bf-3", "BfThree");
		Assert.Equal("ui_stage_battlefield", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// The start takes one point: 30 - 1 = 29.
		Assert.Equal(29, Account("bf-2").m_dicResources[(int)TM_ResourceType.adv_point]);
		Assert.True(TestGame.Shows(m_strPanel + "Battlefield  [btn_playerlist]"));
		Assert.Contains(m_strPanel + "m_vBattleFieldTeamGaugeCtrl/red_buff  \"+10%\"", TestGame.Screen());
		Program.Execute("touch " + m_strPanel + "Battlefield");
		// the second is on the red team: its list left (itself counted, the invite row), the blue one right with the other
		Assert.True(TestGame.Shows(m_strLists + "m_vLComponentList/m_vTitle  \"Red team\""));
		string strScreen = TestGame.Screen();
		// Itself counted, out of four places.
		Assert.Contains(m_strLists + "m_vLComponentList/m_vPlayerCount  \"1/4\"", strScreen);
		Assert.Contains(m_strLists + "m_vLComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/invite  [btn_invite]", strScreen);
		Assert.Contains(m_strLists + "m_vRComponentList/m_vTitle  \"Blue team\"", strScreen);
		Assert.True(TestGame.Shows(m_strLists + "m_vRComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/joined/name  \"BfThree\""));
		Assert.True(vOther.WaitFor(s => s.Contains(m_strPanel + "Battlefield  [btn_playerlist]")));
		vOther.Send("touch " + m_strPanel + "Battlefield");
		// From the other's side, the second is on the right list.
		Assert.True(vOther.WaitFor(s => s.Contains(m_strLists + "m_vRComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/joined/name  \"BfTwo\"")));

		// the second, brought next to the other, attacks until it dies: a kill on the red team's gauge
		TM_PlayUI vUI = Object.FindObjectOfType<TM_PlayUI>();
		TM_CharacterCtrl vEnemy = vUI.a_vDicCHARs.Values.First(c => c.a_strNickName == "BfThree");
		Assert.Contains(m_strPanel + "m_vBattleFieldTeamGaugeCtrl/red_kill  \"0 kills\"", TestGame.Screen());
		int iFrame = 0;
		Assert.True(TestGame.RunUntil(() =>
		{
			// The player is put on the enemy's position every frame so that the attacks reach it.
			vUI.a_vMainChar.transform.position = vEnemy.transform.position;
			// Attack is pressed only every 15th frame.
			if (++iFrame % 15 == 0) Program.Execute("press /ui_stage_battlefield/m_vGameUIs/in_game_stick(Clone)/Attack");
			return TestGame.Screen().Contains(m_strPanel + "m_vBattleFieldTeamGaugeCtrl/red_kill  \"1 kills\"");
		}, 40));
		Assert.Equal(0, vEnemy.a_iHP);

		// the one felled: its death window with its kills, and when the counter ends the free revival, back to play
		const string strDeath = "/ui_stage_battlefield/m_vPopupUIs/result_window(Clone)/death_";
		// The felled player has no kills of its own.
		Assert.True(vOther.WaitFor(s => s.Contains("/result_window(Clone)/battlefield_kills  \"0\"") && s.Contains(strDeath + "btt_free_rivival")));
		vOther.Send("touch " + strDeath + "btt_free_rivival");
		// The death window is gone and its death count reads 1.
		Assert.True(vOther.WaitFor(s => !s.Contains(strDeath) && s.Contains(m_strLists + "m_vMyDeathCount  \"D 1\"")));
	}

	// In the battlefield, the invite row of its team's list shows the friends in the town; one invited sees the
	// invitation in the town, accepts it and joins the battlefield's group, where the team lists show it.
	[Fact]
	public void AFriendInTheTownIsInvitedFromTheList_AcceptingItJoinsTheBattlefield()
	{
		using OtherPlayer vFriend = OtherCleared("bf-5", "BfFive");
		// Normal difficulty, so that this test's group is not the easy one of the test before.
		StartCleared("bf-4", "BfFour", "normal");
		lock (TestGame.a_vServer.a_vState)
		{
			// The friendship is written both ways on the server after the start.
			Account("bf-4").m_dicFriends[Account("bf-5").m_lSerialNO] = System.DateTime.MinValue;
			Account("bf-5").m_dicFriends[Account("bf-4").m_lSerialNO] = System.DateTime.MinValue;
		}
		Assert.True(TestGame.Shows(m_strPanel + "Battlefield  [btn_playerlist]"));
		Program.Execute("touch " + m_strPanel + "Battlefield");
		string strInvite = m_strLists + "m_vLComponentList/m_vListGrid/ui_item_field_playerlist(Clone)";
		Assert.True(TestGame.Shows(strInvite + "/invite  [btn_invite]"));
		// Touching the invite row itself lists the friends in the town.
		Program.Execute("touch " + strInvite);
		Assert.True(TestGame.Shows("/joined/name  \"BfFive\""));
		// The friend's row path is not known ahead, so it is cut from its screen line.
		string strLine = TestGame.Screen().Split('\n').First(l => l.Contains("/joined/name  \"BfFive\""));
		Program.Execute("touch " + strLine.Substring(0, strLine.IndexOf("/joined/name")) + "/joined/btn_invite_friend");

		const string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(vFriend.WaitFor(s => s.Contains(strBox + "m_vMessageLabel  \"BfFour invites you to Battlefield (normal).\"")));
		// The first of the two buttons accepts.
		vFriend.Send("touch " + strBox + "TwoButton/btn0");
		Assert.True(vFriend.WaitFor(s => s.Contains("/ui_stage_battlefield/")));
		// The friend joins on the other team and shows on the right list.
		Assert.True(TestGame.Shows(m_strLists + "m_vRComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/joined/name  \"BfFive\""));
	}

	// Three on the battlefield: the first and the third on the blue team. The first, idle for the no-action time, shows
	// the kick button in the third's list; its vote (the third the only voter): against, the vote fails and says so;
	// for, the idle ally is sent out of the battlefield back to the town, told so, and leaves the field.
	[Fact]
	public void AnIdleAllyIsVotedOut_AVoteAgainstFails()
	{
		using OtherPlayer vAlly = Started(OtherCleared("bf-6", "BfSix"), "hard");
		using OtherPlayer vEnemy = Started(OtherCleared("bf-7", "BfSeven"), "hard");
		// Third to start, this Player joins the ally's blue team; the ally shows on its left list.
		StartCleared("bf-8", "BfEight", "hard");
		TM_CharacterCtrl vIdle = null;
		// Waits until the ally's character appears on this client.
		Assert.True(TestGame.RunUntil(() => (vIdle = Object.FindObjectsOfType<TM_CharacterCtrl>().FirstOrDefault(c => c.a_strNickName == "BfSix")) != null, 30));
		vIdle.a_fNOTATTACKTIME = -1f;
		Assert.True(TestGame.Shows(m_strPanel + "Battlefield  [btn_playerlist]"));
		Program.Execute("touch " + m_strPanel + "Battlefield");
		string strRow = m_strLists + "m_vLComponentList/m_vListGrid/ui_item_field_playerlist(Clone)/joined/";
		Assert.True(TestGame.Shows(strRow + "name  \"BfSix\""));
		// The kick button shows only for the idle ally.
		Assert.True(TestGame.Shows(strRow + "m_vKickButton  [btn_kick]"));

		const string strVote = m_strPanel + "m_vKickVoteCtrl/";
		Program.Execute("touch " + strRow + "m_vKickButton");
		Assert.True(TestGame.Shows(strVote + "title  \"Send BfSix away?\""));
		// This Player is the only voter, so one vote against fails the kick.
		Program.Execute("touch " + strVote + "no");
		Assert.True(TestGame.Shows(m_strPanel + "m_vKickFailMessage  \"" + Localization.Get("text_key_ui_kick_vote_fail") + "\""));
		// The vote window closes after the failure.
		Assert.DoesNotContain(strVote, TestGame.Screen());

		// A failed vote leaves the kick open to be asked again.
		Program.Execute("touch " + strRow + "m_vKickButton");
		Assert.True(TestGame.Shows(strVote + "title  \"Send BfSix away?\""));
		Program.Execute("touch " + strVote + "yes");
		Assert.True(vAlly.WaitFor(s => s.Contains("/m_vMessageLabel  \"" + Localization.Get("text_key_ui_kick_message") + "\"")));
		// No second message box opens within 3.
		Assert.False(vAlly.WaitFor(s => s.Contains("/ui_stage_battlefield/m_vPopupUIs/popup_msgbox(Clone)#2/"), 3));		// told once
		// Dismissing the message sends the ally back to the town.
		vAlly.Send("touch /ui_stage_battlefield/m_vPopupUIs/popup_msgbox(Clone)/OneButton/btn0");
		Assert.True(vAlly.WaitFor(s => s.Contains("/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_success_kick_msg") + "\"")));
		Assert.True(vAlly.WaitFor(s => s.Contains("/ui_castle_town01/m_vTopMenu/Channel  \"Channel ")));		// in a town room again
		// The kicked ally's character leaves this client's field.
		Assert.True(TestGame.RunUntil(() => !Object.FindObjectOfType<TM_PlayUI>().a_vDicCHARs.Values.Any(c => c.a_strNickName == "BfSix"), 30));
	}
}
