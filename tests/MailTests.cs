// The mail, send-gold and friend jobs as the Player joins them: into the town as one account, then another (one game
// in this process, one account at a time), through the town's friend button, the top menu's mail object and the
// screens' own buttons, against the server stand-in in this process.
using System;
using UnityEngine;
using Xunit;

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

	static void Touch(string strPath) => Program.Execute("touch " + strPath);
	static string Label(string strPath, string strText) => strPath + "  \"" + strText + "\"";

	static void Until(Func<string, bool> vCondition, string strWhat)
	{
		if (!TestGame.RunUntil(() => vCondition(TestGame.Screen()), 20f))
			Assert.Fail("not shown: " + strWhat + "\n" + TestGame.Screen());
	}
	static void Shown(string strLine) => Until(s => s.Contains(strLine), strLine);
	static void Gone(string strLine) => Until(s => !s.Contains(strLine), "gone: " + strLine);

	// The message box with the text, closed with its first button.
	static void Answer(string strKEY)
	{
		Shown(Label(Box + "m_vMessageLabel", Localization.Get(strKEY)));
		Touch(Box + (TestGame.Screen().Contains(Box + "TwoButton/") ? "TwoButton/btn0" : "OneButton/btn0"));
	}

	// Into the town as the account; the town's own start-up calls (buffs, arena champion) answered before a touch, as a user waits
	static void Enter(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		Settle();
	}

	static void Settle() => EngineLoop.RunUntil(() => false, 1.5f);

	static void OpenFriends(string strTab)
	{
		Touch(T + "btn_friend");
		Shown(F + "tab_tm_game_friend");
		Touch(F + strTab);
	}

	// A start left at the nick name prompt (its load waits for the name) is given a name first, as a user would.
	static void LeaveNickPrompt()
	{
		if (!TestGame.Screen().Contains(TestGame.m_strNickInput))
			return;
		Program.Execute("type " + TestGame.m_strNickInput + " Mail" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Program.Execute("touch " + TestGame.m_strNickOK);
		Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_CharacterUI>() != null));
	}

	[Fact]
	public void AFindsAndAsksB_BAcceptsAndGifts_AListsBAndDeletesB()
	{
		LeaveNickPrompt();
		Enter("mail-f2", "FriendB");
		Enter("mail-f1", "FriendA");

		// A finds B by name and asks; the request waits among those sent
		OpenFriends("tab_tm_invite_game_friend");
		Program.Execute("type " + FInvite + "m_vMakeGameFriendInput FriendB");
		Touch(FInvite + "btn_find");
		Settle();	// the found row replaces the recommendations
		Shown(Label(FFound + "m_vNickNameLabel", "FriendB"));
		Touch(FFound + "FRIEND_ADD");
		Gone(Label(FFound + "m_vNickNameLabel", "FriendB"));
		Touch(FInvite + "tab_send_wait");
		Shown(Label(FWait + "m_vNickNameLabel", "FriendB"));

		// B accepts the request received; A is in B's list, and B gifts a friendship point
		Enter("mail-f2", "FriendB");
		OpenFriends("tab_tm_invite_game_friend");
		Shown(Label(FWait + "m_vNickNameLabel", "FriendA"));
		Touch(FWait + "FRIEND_ACCEPT");
		Gone(Label(FWait + "m_vNickNameLabel", "FriendA"));
		Touch(F + "tab_tm_game_friend");
		Shown(Label(FList + "m_vNickNameLabel", "FriendA"));
		Shown(Label(FList + "m_vLevelLabel", "Lv.1"));
		Shown(Label(F + "tm_game_friend/m_vGameFriendListFriendCountLabel", "Friends 1"));
		Touch(FList + "FRIENDSHIP_POINT");
		Shown(Label(FList + "m_vSendFriendShipDisableButton/m_vSendFriendShipDisableLabel", "23 h"));

		// A lists B and deletes B
		Enter("mail-f1", "FriendA");
		OpenFriends("tab_tm_game_friend");
		Shown(Label(FList + "m_vNickNameLabel", "FriendB"));
		Touch(FList + "FRIEND_DELETE");
		Answer("text_key_delete_ask_ok");
		Gone(Label(FList + "m_vNickNameLabel", "FriendB"));
		Shown(Label(F + "tm_game_friend/m_vGameFriendListFriendCountLabel", "Friends 0"));
	}
}
