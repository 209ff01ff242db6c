// The mail, send-gold and friend jobs as the Player joins them: into the town as one account (then another, one
// account at a time in this process) or with a second Player, through the town's friend button, the top menu's mail
// object and the screens' own buttons, against the server stand-in in this process.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which these need because they all share one
/// TestGame, one server state and one screen.
/// </summary>
[Collection("CSession")]
public class MailTests
{
	const string T = "/ui_castle_town01/";
	const string P = T + "m_vPopupUIs/";
	const string F = P + "popup_friendscreen(Clone)/";
	const string FInvite = F + "tm_invite_game_friend/";
	const string FFound = FInvite + "m_vMakeGameFriendRightScrollView/m_vMakeGameFriendRightGrid/ui_friend_item(Clone)/";
	const string FWait = FInvite + "m_vMakeGameFriendLeftScrollView/m_vMakeGameFriendLeftGrid/ui_friend_item(Clone)/";
	const string FList = F + "tm_game_friend/m_vGameFriendListScrollView/m_vGameFriendListGrid/ui_friend_item(Clone)/";
	const string Box = P + "popup_msgbox(Clone)/";
	const string Letters = P + "popup_letterbox(Clone)/";
	const string Letter = Letters + "m_vGrid/ui_listitem_letter(Clone)/";
	const string Send = P + "popup_send_item_to_player(Clone)/";
	const string Receive = P + "popup_receive_item_to_player(Clone)/";
	const string Gold = T + "m_vTopMenu/Gold/m_vGoldText";

	static void Touch(string strPath) => Program.Execute("touch " + strPath);
	/// <summary>
	/// This builds a line in the screen dump's form: the path, two spaces, then the quoted text.
	/// For example, Label("/a/b", "x") gives /a/b  "x".
	/// </summary>
	static string Label(string strPath, string strText) => strPath + "  \"" + strText + "\"";

	static void Until(Func<string, bool> vCondition, string strWhat)
	{
		// The condition gets a fresh screen on every try. On failure, the whole screen goes into
		// the message so the missing line can be compared with what was shown.
		if (!TestGame.RunUntil(() => vCondition(TestGame.Screen()), 20f))
			Assert.Fail("not shown: " + strWhat + "\n" + TestGame.Screen());
	}
	static void Shown(string strLine) => Until(s => s.Contains(strLine), strLine);
	/// <summary>
	/// This passes as soon as one screen lacks the line, so callers first wait for it with Shown
	/// when it has to have been there.
	/// </summary>
	static void Gone(string strLine) => Until(s => !s.Contains(strLine), "gone: " + strLine);

	// The message box with the text, closed with its first button.
	static void Answer(string strKEY, params object[] vArgs)
	{
		// The expected text is the localized format filled with vArgs, so the arguments must match
		// its placeholders in order.
		Shown(Label(Box + "m_vMessageLabel", string.Format(Localization.Get(strKEY), vArgs)));
		// The screen is read again only after the box is shown, so the button path chosen belongs
		// to this box.
		Touch(Box + (TestGame.Screen().Contains(Box + "TwoButton/") ? "TwoButton/btn0" : "OneButton/btn0"));
	}

	// Into the town as the account; the town's own start-up calls (buffs, arena champion) answered before a touch, as a user waits
	static void Enter(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		Settle();
	}

	/// <summary>
	/// The condition is never true, so this always runs the full 1.5 and lets pending server
	/// replies land before the next touch.
	/// </summary>
	static void Settle() => EngineLoop.RunUntil(() => false, 1.5f);

	static void OpenFriends(string strTab)
	{
		Touch(T + "btn_friend");
		// The popup's tabs only exist once it has opened, so touching the tab any earlier would
		// miss.
		Shown(F + "tab_tm_game_friend");
		Touch(F + strTab);
	}

	// A start left at the nick name prompt (its load waits for the name) is given a name first, as a user would.
	static void LeaveNickPrompt()
	{
		if (!TestGame.Screen().Contains(TestGame.m_strNickInput))
			return;
		// A random eight-character suffix gives every run a new name, so it never meets a nick
		// name already taken in the server state.
		Program.Execute("type " + TestGame.m_strNickInput + " Mail" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Program.Execute("touch " + TestGame.m_strNickOK);
		// This waits until the character screen exists, which shows that the prompt's load
		// finished with the name.
		Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_CharacterUI>() != null));
	}

	[Fact]
	public void AFindsAndAsksB_BAcceptsAndGifts_AListsBAndDeletesB()
	{
		LeaveNickPrompt();
		// The using block closes the second Player even when an assertion throws, so the next test
		// starts without it.
		using (OtherPlayer vB = new OtherPlayer("mail-f2"))
		{
			vB.EnterTown("FriendB");
			Enter("mail-f1", "FriendA");

			// A finds B by name and asks; the request waits among those sent
			OpenFriends("tab_tm_invite_game_friend");
			Program.Execute("type " + FInvite + "m_vMakeGameFriendInput FriendB");
			Touch(FInvite + "btn_find");
			Settle();	// the found row replaces the recommendations
			Shown(Label(FFound + "m_vNickNameLabel", "FriendB"));
			Touch(FFound + "FRIEND_ADD");
			// The found row goes once the request is accepted by the server, and only then is the
			// sent tab worth opening.
			Gone(Label(FFound + "m_vNickNameLabel", "FriendB"));
			Touch(FInvite + "tab_send_wait");
			Shown(Label(FWait + "m_vNickNameLabel", "FriendB"));

			// B accepts the request received; A is in B's list, and B gifts a friendship point
			vB.Send("touch " + T + "btn_friend");
			Assert.True(vB.WaitFor(s => s.Contains(F + "tab_tm_invite_game_friend")));
			vB.Send("touch " + F + "tab_tm_invite_game_friend");
			Assert.True(vB.WaitFor(s => s.Contains(Label(FWait + "m_vNickNameLabel", "FriendA"))));
			vB.Send("touch " + FWait + "FRIEND_ACCEPT");
			Assert.True(vB.WaitFor(s => !s.Contains(Label(FWait + "m_vNickNameLabel", "FriendA"))));
			vB.Send("touch " + F + "tab_tm_game_friend");
			Assert.True(vB.WaitFor(s => s.Contains(Label(FList + "m_vNickNameLabel", "FriendA")) && s.Contains(Label(FList + "m_vLevelLabel", "Lv. 1"))
									 && s.Contains(Label(F + "tm_game_friend/m_vGameFriendListFriendCountLabel", "Friends 1"))));
			vB.Send("touch " + FList + "FRIENDSHIP_POINT");
			// After a gift, the button turns disabled and shows the hours left before the next
			// gift.
			Assert.True(vB.WaitFor(s => s.Contains(Label(FList + "m_vSendFriendShipDisableButton/m_vSendFriendShipDisableLabel", "23 h"))));

			// A lists B and deletes B
			Touch(F + "tab_tm_game_friend");
			Shown(Label(FList + "m_vNickNameLabel", "FriendB"));
			Touch(FList + "FRIEND_DELETE");
			// Deleting asks first; the first button confirms.
			Answer("text_key_delete_ask_ok");
			Gone(Label(FList + "m_vNickNameLabel", "FriendB"));
			Shown(Label(F + "tm_game_friend/m_vGameFriendListFriendCountLabel", "Friends 0"));
		}
	}

	// The send popup from the letterbox, the name searched and the found player chosen as the target.
	static void SendTo(string strNick)
	{
		// Each touch waits for the screen it needs, because the letterbox and the send popup open
		// asynchronously.
		Touch(T + "m_vTopMenu/Mail");
		Shown(Letters + "btn_send");
		Touch(Letters + "btn_send");
		Shown(Send + "select/btn_search");
		Program.Execute("type " + Send + "select/m_vSearchInput " + strNick);
		Touch(Send + "select/btn_search");
		Shown(Label(Send + "select/m_vGrid/ui_friend_item(Clone)/m_vNickNameLabel", strNick));
		Touch(Send + "select/m_vGrid/ui_friend_item(Clone)/m_vSendGoldTargetButton");
		Shown(Label(Send + "setting/name", strNick));
	}

	[Fact]
	public void ASendsGoldToB_BReceivesItFromTheLetterbox()
	{
		LeaveNickPrompt();
		using (OtherPlayer vB = new OtherPlayer("mail-g2"))
		{
			vB.EnterTown("GoldB");
			Enter("mail-g1", "GoldA");

			// A finds B, sets 300 gold in the formula's steps (100 each, an odin a step) and sends it, paying the fee
			SendTo("GoldB");
			// A fresh target starts at 100, so two touches make 300. The fee is one odin per 100
			// (300 gives 3).
			Touch(Send + "setting/btn_plus");
			Touch(Send + "setting/btn_plus");
			Shown(Label(Send + "setting/quantity", "300"));
			Shown(Label(Send + "setting/fee", "3"));
			Touch(Send + "setting/btn_send");
			Answer("text_key_ui_send_gold_msg_01", "GoldB", 300, 3);
			// The fee is taken from odin, not gold, so the gold goes from 1,000 − 300 = 700.
			Shown(Label(Gold, "700"));
			Shown(Label(T + "m_vTopMenu/m_vOdinText", "7"));

			// B's letterbox holds A's exchange mail; its receipt adds the gold and removes the row
			vB.Send("touch " + T + "m_vTopMenu/Mail");
			// The count reads held/limit. One letter is A's exchange mail.
			Assert.True(vB.WaitFor(s => s.Contains(Label(Letters + "m_LetterCountLabel", "1/300"))));
			vB.Send("touch " + Letters + "Letter_Exchange");
			Assert.True(vB.WaitFor(s => s.Contains(Label(Letter + "m_vLetterTitle", "GoldA"))));
			Assert.Contains(Label(Letter + "m_vContentQuantity", "300"), vB.Screen());
			vB.Send("touch " + Letter + "m_vButtonTrigger");
			Assert.True(vB.WaitFor(s => s.Contains(Label(Receive + "quantity", "300")) && s.Contains(Label(Receive + "sender", "GoldA"))));
			vB.Send("touch " + Receive + "btn_receive");
			Assert.True(vB.WaitFor(s => s.Contains(Box + "TwoButton/btn0")));
			vB.Send("touch " + Box + "TwoButton/btn0");
			// B receives the whole 300 (1,000 + 300 = 1,300), and the letter count drops back to
			// 0.
			Assert.True(vB.WaitFor(s => s.Contains(Label(Gold, "1,300")) && s.Contains(Label(Letters + "m_LetterCountLabel", "0/300"))));
		}
	}

	// A stage result that raises the level: the server mails the level's reward, claimed from the letterbox.
	[Fact]
	public void AStageResultRaisingTheLevelMailsItsReward_ClaimedItsGoldIsAddedAndItsRowRemoved()
	{
		LeaveNickPrompt();
		Enter("mail-r1", "Rewarded");
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("mail-r1");
		// This is set on the server state directly. Entering again at the next line loads it into
		// the game.
		vAcc.MainChar()["EXP"] = "50";	// 50 short of level 2
		Enter("mail-r1", "Rewarded");
		const string strStage = "/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001";
		Touch(T + "btn_stage");
		Shown(strStage);
		Touch(strStage);
		Shown("/ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Continuing");
		Touch("/ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Continuing");
		// This waits up to 60 for the server's EXP to reach 100, the level 2 threshold per the
		// note above.
		Assert.True(TestGame.RunUntil(() => vAcc.MainChar().L("EXP") >= 100, 60));
		// the exploration stopped in its result window, so that no later stage select starts it again
		Shown("/ui_stage_1001/m_vPopupUIs/result_window(Clone)/m_vConsecutivelyObject/btn_cancel");
		Touch("/ui_stage_1001/m_vPopupUIs/result_window(Clone)/m_vConsecutivelyObject/btn_cancel");
		// Stopping the exploration asks first; the first button confirms.
		Touch("/ui_stage_1001/m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0");
		Touch("/ui_stage_1001/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
		Shown("/ui_scene_stage/m_vPopupUIs/popup_continuity_result_info(Clone)/m_vResultGoldLabel");

		// back in the town at level 2, the level's reward in the letterbox
		Enter("mail-r1", "Rewarded");
		Shown(Label(T + "m_vTopMenu/m_vLevel", "2"));
		// The gold is read after the stage, so the check below holds whatever the stage itself
		// paid.
		long lGold = vAcc.m_dicResources[(int)TM_ResourceType.gold];
		Touch(T + "m_vTopMenu/Mail");
		Shown(Label(Letters + "m_LetterCountLabel", "1/300"));
		Shown(Label(Letter + "m_vLetterTitle", "Game Master"));
		Shown(Label(Letter + "m_vLetterMsg", Localization.Get("text_key_mail_reward") + "\n" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 500)));
		Shown(Label(Letter + "m_vContentQuantity", "500"));
		Touch(Letters + "m_vAllGetButton");
		Answer("text_key_ui_format_accpet_gold", 500);
		// N0 matches the label's thousands separator, for example 1,500.
		Shown(Label(Gold, (lGold + 500).ToString("N0")));
		Shown(Label(Letters + "m_LetterCountLabel", "0/300"));
		Gone(Letter + "m_vContentQuantity");
	}

	// A mail claimed that the server holds in another account's box: refused with the code's error box, nothing paid.
	[Fact]
	public void AClaimOfAnotherAccountsMailIsRefused_NothingIsPaid()
	{
		LeaveNickPrompt();
		Enter("mail-o2", "OwnerB");
		Enter("mail-o1", "OwnerA");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// A 500 gold mail is put in A's box before the letterbox opens, so its row is listed.
		TM_GameServer.Mail vMail = vState.AddMail(vState.FindByID("mail-o1").m_lSerialNO, 0, (int)TM_MailType.event_mail, "text_key_mail_reward", string.Empty, string.Empty, (int)TM_ResourceType.gold, 0, 500);
		Touch(T + "m_vTopMenu/Mail");
		Shown(Label(Letter + "m_vContentQuantity", "500"));
		// Moving the mail to B only after the row is shown leaves the game offering a claim that
		// the server no longer holds for A.
		vMail.m_lTo = vState.FindByID("mail-o2").m_lSerialNO;

		Touch(Letters + "m_vAllGetButton");
		Shown(Label(Box + "m_vMessageLabel", Localization.Get("text_key_error_connect")));
		// The second button closes the error box without retrying.
		Touch(Box + "TwoButton/btn1");
		Shown(Label(Gold, "1,000"));
		Assert.Equal(1000, vState.FindByID("mail-o1").m_dicResources[(int)TM_ResourceType.gold]);
		// The refused mail is neither paid nor removed from the server.
		Assert.Contains(vMail, vState.m_vMails);
	}

	// The invite menu's search for the name, and a request to the player found.
	static void Request(string strNick)
	{
		Program.Execute("type " + FInvite + "m_vMakeGameFriendInput " + strNick);
		Touch(FInvite + "btn_find");
		// This gives the search reply time to replace the recommendations before the found row is
		// read.
		Settle();
		Shown(Label(FFound + "m_vNickNameLabel", strNick));
		Touch(FFound + "FRIEND_ADD");
	}

	// A request cancelled by its sender, another refused by its receiver; a friend's detail opens its profile with its guild.
	[Fact]
	public void ARequestIsCancelledBySenderOrRefusedByReceiver_AFriendsDetailOpensItsProfile()
	{
		LeaveNickPrompt();
		Enter("mail-c2", "CancelB");
		Enter("mail-c1", "CancelA");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		TM_GameServer.Account vA = vState.FindByID("mail-c1"), vB = vState.FindByID("mail-c2");
		OpenFriends("tab_tm_invite_game_friend");
		Request("CancelB");
		Touch(FInvite + "tab_send_wait");
		Shown(Label(FWait + "m_vNickNameLabel", "CancelB"));
		Touch(FWait + "FRIEND_CANCEL");
		Answer("text_key_ui_req_cancel_mssage");
		Gone(Label(FWait + "m_vNickNameLabel", "CancelB"));
		Assert.Empty(vA.m_vInvitesSent);
		// The second request stays pending for B to refuse. Settle lets the server store it before
		// the account changes.
		Request("CancelB");
		Settle();

		// Only one account is in the town at a time, so B replaces A here.
		Enter("mail-c2", "CancelB");
		OpenFriends("tab_tm_invite_game_friend");
		Shown(Label(FWait + "m_vNickNameLabel", "CancelA"));
		Touch(FWait + "FRIEND_NEGATIVE");
		Answer("text_key_negative_ask_ok");
		Gone(Label(FWait + "m_vNickNameLabel", "CancelA"));
		// Refusing removes A's sent request and makes no friendship on either side.
		Assert.Empty(vA.m_vInvitesSent);
		Assert.Empty(vB.m_dicFriends);

		// friends (as an accepted request leaves them): B's list opens A's detail in the profile window, with A's guild
		vA.m_dicFriends[vB.m_lSerialNO] = vB.m_dicFriends[vA.m_lSerialNO] = DateTime.MinValue;
		lock (vState) vState.JoinGuild(vState.NewGuild("Plovers", 0), vA, 255);
		// The friendship was made after the popup opened; the friend tab's list shows it.
		Touch(F + "tab_tm_game_friend");
		Shown(Label(FList + "m_vNickNameLabel", "CancelA"));
		Touch(FList + "FRIEND_INFO");
		// The profile shows the friend in the top menu's name and user information.
		Shown(Label(T + "m_vTopMenu/m_vUserNameLabel", "CancelA"));
		Shown(Label(T + "m_vUserInformationCtrl/m_vGuildName", "Plovers"));
	}

	// A request refused: to a friend already, with the account's own list full, with the other's list full (server.json "FriendMax").
	[Fact]
	public void AFriendRequestIsRefused_ToAFriend_WithTheOwnListFull_WithTheOthersListFull()
	{
		LeaveNickPrompt();
		Enter("mail-l2", "LimitB");
		Enter("mail-l1", "LimitA");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		TM_GameServer.Account vA = vState.FindByID("mail-l1"), vB = vState.FindByID("mail-l2");
		OpenFriends("tab_tm_invite_game_friend");
		// Each case sends the same request and expects one refusal box.
		void Ask(string strKEY)
		{
			Request("LimitB");
			Answer(strKEY);
		}
		// Keys -1 down to -FriendMax fill the list exactly to the configured limit without using
		// any account.
		void Fill(TM_GameServer.Account v) { for (long l = 1; l <= vState.GetConfigINT("FriendMax"); l++) v.m_dicFriends[-l] = DateTime.MinValue; }

		vA.m_dicFriends[vB.m_lSerialNO] = vB.m_dicFriends[vA.m_lSerialNO] = DateTime.MinValue;
		Ask("text_key_already_friend");
		// Both lists are cleared between cases, so only one reason for refusal applies at a time.
		vA.m_dicFriends.Clear();
		vB.m_dicFriends.Clear();
		Fill(vA);
		Ask("text_key_have_limit_friend");
		vA.m_dicFriends.Clear();
		Fill(vB);
		Ask("text_key_target_have_limit_friend");
		// None of the refused requests was stored.
		Assert.Empty(vA.m_vInvitesSent);
	}

	[Fact]
	public void ASendIsRefused_ForMoreGoldThanHeld_AnEmptyNameAndTheSendersOwnName_AndByTheServer()
	{
		LeaveNickPrompt();
		Enter("mail-s2", "GoldTarget");
		Enter("mail-s1", "GoldShort");
		SendTo("GoldTarget");
		for (int i = 0; i < 20; i++)
			Touch(Send + "setting/btn_plus");
		// Twenty touches show 2,000; the fee then reads 20.
		Shown(Label(Send + "setting/quantity", "2,000"));
		Touch(Send + "setting/btn_send");
		Answer("text_key_ui_send_gold_msg_01", "GoldTarget", 2000, 20);
		Answer("text_key_ui_gold_shortage");
		// The shortage leaves the gold as it was.
		Shown(Label(Gold, "1,000"));

		Touch(Send + "setting/btn_back");
		Shown(Send + "select/btn_search");
		Program.Execute("type " + Send + "select/m_vSearchInput GoldShort");
		Touch(Send + "select/btn_search");
		Answer("text_key_ui_cant_find_myname");
		// The name typed is blank.
		Program.Execute("type " + Send + "select/m_vSearchInput  ");
		Touch(Send + "select/btn_search");
		Answer("text_key_ui_send_gold_msg_08");

		// the server holds less gold than the game was last told (spent elsewhere): it refuses the send, which stays unsent
		Program.Execute("type " + Send + "select/m_vSearchInput GoldTarget");
		Touch(Send + "select/btn_search");
		Shown(Label(Send + "select/m_vGrid/ui_friend_item(Clone)/m_vNickNameLabel", "GoldTarget"));
		Touch(Send + "select/m_vGrid/ui_friend_item(Clone)/m_vSendGoldTargetButton");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// The game still shows 1,000, so its own check passes and only the server's check can
		// refuse the send.
		vState.FindByID("mail-s1").m_dicResources[(int)TM_ResourceType.gold] = 50;
		// The quantity starts again at 100 (fee 1) for the newly chosen target.
		Shown(Label(Send + "setting/quantity", "100"));
		Touch(Send + "setting/btn_send");
		Answer("text_key_ui_send_gold_msg_01", "GoldTarget", 100, 1);
		Settle();
		// The popup stays on its setting page after the refusal.
		Shown(Send + "setting/btn_send");
		Assert.DoesNotContain(vState.m_vMails, v => v.m_lTo == vState.FindByID("mail-s2").m_lSerialNO);
	}

	[Fact]
	public void FriendRefusals_AnEmptyOrOwnNameFound_ARequestTwice_ASecondGiftInADay()
	{
		LeaveNickPrompt();
		Enter("mail-fr2", "RuleB");
		Enter("mail-fr1", "RuleA");
		OpenFriends("tab_tm_invite_game_friend");
		Touch(FInvite + "btn_find");
		Answer("text_key_ui_newid_msg");
		Program.Execute("type " + FInvite + "m_vMakeGameFriendInput RuleA");
		Touch(FInvite + "btn_find");
		Answer("text_key_ui_cant_find_myname");

		// a request, then the same request again
		for (int i = 0; i < 2; i++)
		{
			Program.Execute("type " + FInvite + "m_vMakeGameFriendInput RuleB");
			Touch(FInvite + "btn_find");
			Settle();
			Shown(Label(FFound + "m_vNickNameLabel", "RuleB"));
			Touch(FFound + "FRIEND_ADD");
			Settle();
		}
		Answer("text_key_ui_already_send_friend");

		// B accepts and gifts A a point; sending to all friends again the same day is refused
		Enter("mail-fr2", "RuleB");
		OpenFriends("tab_tm_invite_game_friend");
		Shown(Label(FWait + "m_vNickNameLabel", "RuleA"));
		Touch(FWait + "FRIEND_ACCEPT");
		Gone(Label(FWait + "m_vNickNameLabel", "RuleA"));
		Touch(F + "tab_tm_game_friend");
		Shown(Label(FList + "m_vNickNameLabel", "RuleA"));
		Touch(FList + "FRIENDSHIP_POINT");
		Shown(Label(FList + "m_vSendFriendShipDisableButton/m_vSendFriendShipDisableLabel", "23 h"));
		// One gift today makes the send to all friends refused for the rest of the day.
		Touch(F + "tm_game_friend/btn_send_all");
		Answer("text_key_ui_can_use_send_friendship");
	}

	[Fact]
	public void BReturnsSentGold_AClaimsTheReturnedMail()
	{
		LeaveNickPrompt();
		Enter("mail-rt2", "BackB");
		Enter("mail-rt1", "BackA");
		SendTo("BackB");
		Touch(Send + "setting/btn_plus");
		Touch(Send + "setting/btn_plus");
		Touch(Send + "setting/btn_send");
		Answer("text_key_ui_send_gold_msg_01", "BackB", 300, 3);
		Shown(Label(Gold, "700"));

		// B returns the exchange mail instead of receiving it
		Enter("mail-rt2", "BackB");
		Touch(T + "m_vTopMenu/Mail");
		Shown(Label(Letters + "m_LetterCountLabel", "1/300"));
		Touch(Letters + "Letter_Exchange");
		Shown(Label(Letter + "m_vLetterTitle", "BackA"));
		Touch(Letter + "m_vButtonTrigger");
		Shown(Receive + "m_vReturnButton");
		// Returning sends the gold back as a mail to A instead of paying B.
		Touch(Receive + "m_vReturnButton");
		Answer("text_key_ui_send_gold_msg_07");
		Gone(Receive + "m_vReturnButton");
		// B's gold is unchanged.
		Shown(Label(Gold, "1,000"));
		Shown(Label(Letters + "m_LetterCountLabel", "0/300"));

		// A claims the returned gold from its letterbox
		Enter("mail-rt1", "BackA");
		Touch(T + "m_vTopMenu/Mail");
		Shown(Label(Letters + "m_LetterCountLabel", "1/300"));
		Touch(Letters + "Letter_Exchange");
		Shown(Label(Letter + "m_vLetterTitle", "BackB"));
		// Touching the letter itself claims it, with no receive popup.
		Touch(Letter + "m_vButtonTrigger");
		Answer("text_key_ui_format_accpet_gold", 300);
		// A was at 700 after sending, so 700 + 300 = 1,000. The odin fee is not given back.
		Shown(Label(Gold, "1,000"));
		Shown(Label(Letters + "m_LetterCountLabel", "0/300"));
	}
}
