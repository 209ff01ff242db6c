// The town with another player (a second Player process against the tests' server): each sees the other's character
// with its name plate, walking and leaving, and again after the server comes back; the content shortcuts; channels;
// chat, whispers and announcements; another player's profile, touched, and its friend request.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one after another, so these tests never share the server's
/// state with each other at the same time.
/// </summary>
[Collection("CSession")]
public class TownTests
{
	const string m_strTown = "/ui_castle_town01/";
	/// <summary>
	/// The screen dump writes a text as the path, two spaces, then the text in quotes, so Plate
	/// matches any name label that shows that nick.
	/// </summary>
	const string m_strPlate = "/m_vNameLabel  \"";

	static string Plate(string strNick) => m_strPlate + strNick + "\"";

	[Fact]
	public void TwoPlayersInOneChannelSeeEachOthersNamePlate_TheChannelListShowsTheRooms_TheCurrentChannelDoesNothing_AnotherMovesTheSession()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-ch-2"))
		{
			vOther.EnterTown("ChanB");
			TestGame.EnterTown("town-ch-1", "ChanA");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(Plate("ChanB"))));
			Assert.True(vOther.WaitFor(s => s.Contains(Plate("ChanA"))));

			Program.Execute("touch " + m_strTown + "m_vTopMenu/Channel");
			string strList = m_strTown + "m_vPopupUIs/popup_channel_list(Clone)/";
			// This waits for the second channel's item first, so the list has arrived before the
			// first item is checked. "[2:0]" on channel 1 counts both players.
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("ui_channel_item(Clone)#2/channel_number  \"Channel 2 [0:0]\"")));
			Assert.Contains(strList + "m_vWrapContent/ui_channel_item(Clone)/channel_number  \"Channel 1 [2:0]\"", TestGame.Screen());

			// the current channel: nothing is sent
			Program.Execute("touch " + strList + "m_vWrapContent/ui_channel_item(Clone)");
			Program.Execute("touch " + strList + "ok");
			// Nothing arrives when nothing is sent, so 30 frames are run and the group is checked
			// as still unchanged.
			EngineLoop.RunFrames(30);
			Assert.Equal(1, TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM).a_iGroupID);

			// another channel: the session moves there, the town is loaded again, the other player no longer sees this one
			Program.Execute("touch " + strList + "m_vWrapContent/ui_channel_item(Clone)#2");
			Program.Execute("touch " + strList + "ok");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strTown + "m_vTopMenu/Channel  \"Channel 2\"") && TestGame.InTown()));
			Assert.Equal(2, TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM).a_iGroupID);
			// The move takes this player out of the other's room, so its plate leaves the other's
			// screen.
			Assert.True(vOther.WaitFor(s => !s.Contains(Plate("ChanA"))));
		}
	}

	const string m_strChat = m_strTown + "m_vPopupUIs/popup_chat(Clone)/";

	static string ChatLine(string strLine) => "/m_vChatItem  \"" + strLine + "\"";

	[Fact]
	public void AChannelMessageReachesTheOtherPlayersChat_AWorldMessageTakesOdin()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-chat-2"))
		{
			vOther.EnterTown("ChatB");
			vOther.Send("call TM_SquareUI.OnClickChatButton");
			TestGame.EnterTown("town-chat-1", "ChatA");
			Program.Execute("call TM_SquareUI.OnClickChatButton");

			Program.Execute("touch " + m_strChat + "m_vCurrentFilterButton");
			Program.Execute("touch " + m_strChat + "input_channel");
			Program.Execute("type " + m_strChat + "m_vChatInput hello");
			Program.Execute("touch " + m_strChat + "m_vSendNormalButton");
			Assert.True(vOther.WaitFor(s => s.Contains(ChatLine("[Channel] hello"))));

			// the all tab sends to every channel, for 10 odin
			Program.Execute("touch " + m_strChat + "m_vCurrentFilterButton");
			Program.Execute("touch " + m_strChat + "input_all");
			Program.Execute("type " + m_strChat + "m_vChatInput hi all");
			Program.Execute("touch " + m_strChat + "m_vSendServerButton");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(ChatLine("[World] hi all"))));
			Assert.True(vOther.WaitFor(s => s.Contains(ChatLine("[World] hi all"))));
			// Ten odin at the start, less ten for the world message, leaves 0.
			Assert.Equal(0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin));
		}
	}

	// a world message: an empty one is refused, then one past the odin left (10 odin, 10 a message)
	[Fact]
	public void AWorldMessageIsRefusedEmptyAndWithoutOdin()
	{
		TestGame.EnterTown("town-chat-3", "ChatC");
		Program.Execute("call TM_SquareUI.OnClickChatButton");
		Program.Execute("touch " + m_strChat + "m_vCurrentFilterButton");
		Program.Execute("touch " + m_strChat + "input_all");
		string strBox = m_strTown + "m_vPopupUIs/popup_msgbox(Clone)/";
		Program.Execute("touch " + m_strChat + "m_vSendServerButton");
		// The empty message is refused before any odin is spent, so "first" below can still be
		// paid for.
		Assert.Contains(strBox + "m_vMessageLabel  \"Please enter a message.\"", TestGame.Screen());
		Program.Execute("touch " + strBox + "OneButton/btn0");

		Program.Execute("type " + m_strChat + "m_vChatInput first");
		Program.Execute("touch " + m_strChat + "m_vSendServerButton");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(ChatLine("[World] first"))));
		Program.Execute("type " + m_strChat + "m_vChatInput second");
		Program.Execute("touch " + m_strChat + "m_vSendServerButton");
		// Ten odin less ten for "first" leaves 0, so "second" is refused.
		Assert.Contains(strBox + "m_vMessageLabel  \"Not enough Odin.\"", TestGame.Screen());
		// The refused message costs nothing; the balance stays at 0 and does not go below it.
		Assert.Equal(0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin));
	}

	[Fact]
	public void TheOtherPlayersProfileShowsItsNameAndLevel()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-info-2"))
		{
			vOther.EnterTown("InfoB");
			TestGame.EnterTown("town-info-1", "InfoA");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(Plate("InfoB"))));
			// the other's character (the second of the two of one class): its profile, with its name and level on the top menu
			Program.Execute("call TM_SquareUI.CallUserinfoFunc " + m_strTown + "m_vRoot3D/char_berserker(Clone)#2");
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strTown + "m_vTopMenu/m_vUserNameLabel  \"InfoB\"")));
			Assert.Contains(m_strTown + "m_vTopMenu/m_vUserLevelLabel  \"Lv. 1\"", TestGame.Screen());
			// its stat lines and its gear by name
			string strInfo = m_strTown + "m_vUserInformationCtrl/", strScreen = TestGame.Screen();
			Assert.Contains(strInfo + "m_vUserStatInfoCtrl/m_vGameObjCtrl/stat_name0  \"Attack\"", strScreen);
			Assert.Contains(strInfo + "m_vUserStatInfoCtrl/m_vGameObjCtrl/stat_value0  \"30\"", strScreen);
			Assert.Contains(strInfo + "m_vUserItemEquipStateCtrl/m_vGameObjCtrl/EquipItem0/m_vItemName  \"Berserker's Axe\"", strScreen);
		}
	}

	// a whisper: the partner is searched by name (an unknown one is refused), its room opened, the line sent; the other
	// player's chat lists the room, which opens on the stored conversation
	[Fact]
	public void AWhisperReachesTheOtherPlayer_AnUnknownNameIsRefused()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-wh-2"))
		{
			vOther.EnterTown("WhB");
			vOther.Send("call TM_SquareUI.OnClickChatButton");
			TestGame.EnterTown("town-wh-1", "WhA");
			Program.Execute("call TM_SquareUI.OnClickChatButton");
			Program.Execute("touch " + m_strChat + "view_whisper");
			Program.Execute("touch " + m_strChat + "m_vPopupWhisperRoom/new");
			string strFind = m_strChat + "m_vPopupWhisperInvite/", strBox = m_strTown + "m_vPopupUIs/popup_msgbox(Clone)/";
			Program.Execute("type " + strFind + "m_vWhisperInviteTargetInput Nobody");
			Program.Execute("touch " + strFind + "find");
			Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"No player of that name.\""));
			Program.Execute("touch " + strBox + "OneButton/btn0");

			Program.Execute("type " + strFind + "m_vWhisperInviteTargetInput WhB");
			Program.Execute("touch " + strFind + "find");
			string strFound = strFind + "m_vWhisperInviteGrid/ui_friend_item(Clone)/";
			Assert.True(TestGame.Shows(strFound + "m_vNickNameLabel  \"WhB\""));
			Program.Execute("touch " + strFound + "m_vWhisperStartButton");
			Assert.True(TestGame.Shows(m_strChat + "m_vWhisperTargetLabel  \"Whispering to WhB\""));
			Program.Execute("type " + m_strChat + "m_vChatInput psst");
			Program.Execute("touch " + m_strChat + "m_vSendWhisperButton");
			Assert.True(TestGame.Shows(ChatLine("[Whisper] psst")));

			string strRoom = m_strChat + "m_vPopupWhisperRoom/m_vWhisperRoomGrid/ui_whisper_room_item(Clone)";
			Assert.True(vOther.WaitFor(s => s.Contains(strRoom + "/m_vNickName  \"WhA\"") && s.Contains(strRoom + "/m_vMessage  \"psst\"")));
			vOther.Send("touch " + strRoom);
			Assert.True(vOther.WaitFor(s => s.Contains(m_strChat + "m_vWhisperTargetLabel  \"Whispering to WhA\"") && s.Contains(ChatLine("[Whisper] psst"))));
		}
	}

	// the add-friend button of the other's profile sends the request, which the other finds among those received; a second
	// is refused; the button is not on one's own profile
	[Fact]
	public void TheOtherPlayersProfileAsksItAsAFriend_NotOnesOwn()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-fr-2"))
		{
			vOther.EnterTown("FrB");
			TestGame.EnterTown("town-fr-1", "FrA");
			Assert.True(TestGame.Shows(Plate("FrB")));
			string strClose = m_strTown + "m_vTopMenu/UserInformationClose", strBox = m_strTown + "m_vPopupUIs/popup_msgbox(Clone)/";
			// Both characters are berserkers. Without a suffix the path picks the first one, which
			// is one's own, as FrA's name shows.
			Program.Execute("call TM_SquareUI.CallUserinfoFunc " + m_strTown + "m_vRoot3D/char_berserker(Clone)");
			Assert.True(TestGame.Shows(m_strTown + "m_vTopMenu/m_vUserNameLabel  \"FrA\""));
			// One's own profile shows no add-friend button under the close button.
			Assert.DoesNotContain(strClose + "/AddFriend", TestGame.Screen());
			Program.Execute("touch " + strClose);

			Program.Execute("call TM_SquareUI.CallUserinfoFunc " + m_strTown + "m_vRoot3D/char_berserker(Clone)#2");
			Assert.True(TestGame.Shows(m_strTown + "m_vTopMenu/m_vUserNameLabel  \"FrB\""));
			Program.Execute("touch " + strClose + "/AddFriend");
			Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"Friend request sent.\""));
			Program.Execute("touch " + strBox + "OneButton/btn0");
			// The first request is still waiting, so the same button now refuses.
			Program.Execute("touch " + strClose + "/AddFriend");
			Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"A friend request is already waiting.\""));

			string strFriends = m_strTown + "m_vPopupUIs/popup_friendscreen(Clone)/";
			vOther.Send("touch " + m_strTown + "btn_friend");
			// The friends popup comes up later, so this waits for the tab to exist before touching
			// it.
			Assert.True(vOther.WaitFor(s => s.Contains(strFriends + "tab_tm_invite_game_friend")));
			vOther.Send("touch " + strFriends + "tab_tm_invite_game_friend");
			Assert.True(vOther.WaitFor(s => s.Contains(strFriends + "tm_invite_game_friend/m_vMakeGameFriendLeftScrollView/m_vMakeGameFriendLeftGrid/ui_friend_item(Clone)/m_vNickNameLabel  \"FrA\"")));
		}
	}

	// the socket server goes down: each client tries again until it is back up, then is in its room again, where the other
	// player sees its character again
	[Fact]
	public void SessionsReconnectWhenTheServerComesBack_BackInTheirRoom()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-re-2"))
		{
			vOther.EnterTown("ReB");
			TestGame.EnterTown("town-re-1", "ReA");
			Assert.True(vOther.WaitFor(s => s.Contains(Plate("ReA"))));
			// The session object and its group are kept here, to check after the reconnect that
			// the same session is back in the same room.
			TM_Session vRoom = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
			int iGroup = vRoom.a_iGroupID;

			TestGame.a_vServer.a_vSocket.Down();
			try
			{
				// This waits up to 10 seconds for the client to notice the socket is down.
				Assert.True(TestGame.RunUntil(() => !vRoom.IsReady(), 10f));
				// Two more seconds are run while the socket is down, so the client must stay out
				// of town rather than come straight back.
				EngineLoop.RunUntil(() => false, 2f);
				Assert.False(TestGame.InTown());
			}
			finally { TestGame.a_vServer.a_vSocket.Up(); }
			// The 30 seconds leave time for the client's retries.
			Assert.True(TestGame.RunUntil(TestGame.InTown, 30f));
			Assert.Equal(iGroup, vRoom.a_iGroupID);
			Assert.True(vOther.WaitFor(s => s.Contains(Plate("ReA"))));
		}
	}

	// the compass is hidden while a mission of the day is left (its content marked with the plays left instead), and shown
	// once they are done; a content shortcut far from its NPC walks the character there; there, it opens the NPC's popup
	[Fact]
	public void TheCompassShowsOnceTheDaysMissionsAreDone_AShortcutWalksToItsNPC_ThereItOpensItsPreparePopup()
	{
		TestGame.EnterTown("town-cm-1", "CmA");
		// "1" is the count of plays left on the mission mark. button_1, the compass, is absent
		// while a mission is left.
		Assert.Contains(m_strTown + "mission_mark_mission/count/label  \"1\"", TestGame.Screen());
		Assert.DoesNotContain(m_strTown + "button_1", TestGame.Screen());
		// The server's stored row is changed directly, and the town is entered again so the client
		// reloads its missions.
		foreach (TM_GameServer.Row vRow in TestGame.a_vServer.a_vState.FindByID("town-cm-1").m_dicMISSIONs.Values)
			if (vRow.L("Mission ID") == 10001) { vRow["Complete"] = "1"; vRow["Progress"] = "1"; }
		TestGame.EnterTown("town-cm-1", "CmA");
		Assert.DoesNotContain("mission_mark", TestGame.Screen());

		TM_SquareUI vTown = UnityEngine.Object.FindObjectOfType<TM_SquareUI>();
		Vector3 vNPC = vTown.a_vSceneUNITs[5].transform.position;	// the battlefield's
		Battlefield();
		// A squared distance under 5 means within about 2.24 units, since the square root of 5 is
		// about 2.24.
		Assert.True(TestGame.RunUntil(() => (vNPC - vTown.a_vMainChar.transform.position).sqrMagnitude < 5f, 30f));
		// Far from the NPC, the shortcut only walks there and opens nothing.
		Assert.DoesNotContain("battlefield_prepare_popup", TestGame.Screen());
		Battlefield();
		Assert.True(TestGame.Shows(m_strTown + "battlefield_prepare_popup(Clone)/m_vNpcTalkLabel"));
	}

	// the battlefield's item of the content shortcuts, which the compass opens
	static void Battlefield()
	{
		Program.Execute("touch " + m_strTown + "button_1");
		Assert.True(TestGame.Shows("/m_vStageTitleLabel  \"Battlefield\""));
		// The item's path is not fixed, so it is taken from the dump line that shows the title.
		// For example, "…/item/m_vStageTitleLabel  \"Battlefield\"" gives "…/item".
		string strLine = TestGame.Screen().Split('\n').First(l => l.Contains("/m_vStageTitleLabel  \"Battlefield\""));
		Program.Execute("touch " + strLine.Substring(0, strLine.IndexOf("/m_vStageTitleLabel")));
	}

	// the other player walks to an NPC (the content shortcut) and this one sees it there; a touch on it there shows its
	// profile, one on one's own character nothing
	[Fact]
	public void TheOtherPlayerWalksAway_ATouchOnItThereShowsItsProfile()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-tc-2"))
		{
			vOther.EnterTown("TcB");
			TestGame.EnterTown("town-tc-1", "TcA");
			Assert.True(TestGame.Shows(Plate("TcB")));
			vOther.Send("call TM_SquareUI.OpenContentsMove");
			Assert.True(vOther.WaitFor(s => s.Contains("/m_vStageTitleLabel  \"Battlefield\"")));
			string strLine = vOther.Screen().Split('\n').First(l => l.Contains("/m_vStageTitleLabel  \"Battlefield\""));
			vOther.Send("touch " + strLine.Substring(0, strLine.IndexOf("/m_vStageTitleLabel")));
			TM_SquareUI vTown = UnityEngine.Object.FindObjectOfType<TM_SquareUI>();
			// The other player's character is the one in the dictionary that is not the main
			// character.
			Transform vB = vTown.a_vDicCHARs.Values.First(c => c != vTown.a_vMainChar).transform;
			Assert.True(TestGame.RunUntil(() => (vTown.a_vSceneUNITs[5].transform.position - vB.position).sqrMagnitude < 5f, 30f));

			// one's own character is passed over
			Program.Execute("press " + m_strTown + "m_vUserRaycastCtrl " + m_strTown + "m_vRoot3D/char_berserker(Clone)");
			EngineLoop.RunFrames(5);
			// The empty name label shows that pressing one's own character opened no profile.
			Assert.Contains(m_strTown + "m_vTopMenu/m_vUserNameLabel  \"\"", TestGame.Screen());
			Program.Execute("press " + m_strTown + "m_vUserRaycastCtrl " + m_strTown + "m_vRoot3D/char_berserker(Clone)#2");
			Assert.True(TestGame.Shows(m_strTown + "m_vTopMenu/m_vUserNameLabel  \"TcB\""));
		}
	}

	// the chat channel selector: the current channel is refused; another, chosen on the wheels, moves the chat there, where
	// the other player's chat no longer gets its lines
	[Fact]
	public void TheChatChannelSelectorMovesTheChat_TheCurrentChannelIsRefused()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-cc-2"))
		{
			vOther.EnterTown("CcB");
			vOther.Send("call TM_SquareUI.OnClickChatButton");
			TestGame.EnterTown("town-cc-1", "CcA");
			Program.Execute("call TM_SquareUI.OnClickChatButton");
			Program.Execute("touch " + m_strChat + "m_vCurrentFilterButton");
			Program.Execute("touch " + m_strChat + "input_channel");
			string strBox = m_strTown + "m_vPopupUIs/popup_msgbox(Clone)/", strWheels = m_strChat + "m_vChannelInputPopupScreen/";
			Program.Execute("touch " + m_strChat + "m_vChangeChannelButton");
			// Three frames let the wheels popup open before OK is touched.
			EngineLoop.RunFrames(3);
			// The wheels are left as they are, so OK asks for the current channel.
			Program.Execute("touch " + m_strChat + "m_vChannelOkButton");
			Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"You are already in this channel.\""));
			Program.Execute("touch " + strBox + "OneButton/btn0");

			Program.Execute("touch " + m_strChat + "m_vChangeChannelButton");
			EngineLoop.RunFrames(3);
			// Setting the units wheel to 2 chooses channel 2.
			Program.Execute("touch " + strWheels + "units/digits/2");
			Program.Execute("touch " + m_strChat + "m_vChannelOkButton");
			Assert.True(TestGame.Shows(m_strChat + "channel_label  \"Channel 2\""));
			Program.Execute("type " + m_strChat + "m_vChatInput moved");
			Program.Execute("touch " + m_strChat + "m_vSendNormalButton");
			Assert.True(TestGame.Shows(ChatLine("[Channel] moved")));
			// This waits the full 3 seconds and expects no line to arrive, since the other player
			// stays on its own channel.
			Assert.False(vOther.WaitFor(s => s.Contains(ChatLine("[Channel] moved")), 3f));
		}
	}

	// an operator's announcement on the server: shown on the town's notice strip and in the chat
	[Fact]
	public void AnAnnouncementIsShownOnTheNoticeStripAndInTheChat()
	{
		TestGame.EnterTown("town-an-1", "AnA");
		TM_GameServer.Program.Command(TestGame.a_vServer, "announce Maintenance at six.");		// typed on the server's console
		Assert.True(TestGame.Shows(m_strTown + "chat_notice/m_vChatMsgLabel  \"Maintenance at six.\""));
		Assert.Contains(m_strTown + "chat_notice/m_vChatTitleLabel  \"Notice\"", TestGame.Screen());
		Program.Execute("call TM_SquareUI.OnClickChatButton");
		Assert.True(TestGame.Shows(ChatLine("[Notice] Maintenance at six.")));
	}

	// the joystick held: one's own character runs while the finger is down; the other player's, run by its joystick, is
	// seen here running and stopping where it was let go
	[Fact]
	public void TheJoystickWalksOnesCharacter_TheOtherPlayerSeesItWalkAndStop()
	{
		using (OtherPlayer vOther = new OtherPlayer("town-js-2"))
		{
			vOther.EnterTown("JsB");
			TestGame.EnterTown("town-js-1", "JsA");
			Assert.True(TestGame.Shows(Plate("JsB")));
			const string strStick = m_strTown + "m_vGameUIs/in_game_stick(Clone)";
			TM_SquareUI vTown = UnityEngine.Object.FindObjectOfType<TM_SquareUI>();
			Transform vMine = vTown.a_vMainChar.transform, vB = vTown.a_vDicCHARs.Values.First(c => c != vTown.a_vMainChar).transform;
			Vector3 vFrom = vMine.position;
			Program.Execute("drag " + strStick + " 50 0");
			// Moving more than 2 units within 10 seconds counts as running.
			Assert.True(TestGame.RunUntil(() => (vMine.position - vFrom).magnitude > 2f, 10f));
			Program.Execute("release " + strStick);

			vFrom = vB.position;
			vOther.Send("drag " + strStick + " 0 50");
			Assert.True(TestGame.RunUntil(() => (vB.position - vFrom).magnitude > 2f, 10f));
			vOther.Send("release " + strStick);
			EngineLoop.RunUntil(() => false, 2f);	// the release reaches here
			// The position is sampled after the release has arrived. One second later it must have
			// moved less than 0.1, so the character has stopped.
			vFrom = vB.position;
			EngineLoop.RunUntil(() => false, 1f);
			Assert.True((vB.position - vFrom).magnitude < 0.1f);
		}
	}

	// the server stopped and started again (a new one on the same ports, going on with the state the stopped one wrote):
	// the two players' sessions reconnect by themselves and each sees the other again
	[Fact]
	public void SessionsReconnectAfterTheServerIsStoppedAndStartedAgain()
	{
		// The test uses its own ports and state file, apart from the collection's server, so
		// stopping this server leaves the other tests' server alone.
		int iHttp = TestGame.FreePort(), iSocket = TestGame.FreePort();
		// The Guid gives each run a state file of its own.
		string strState = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tm_state_" + Guid.NewGuid().ToString("N") + ".json");
		TM_GameServer.GameServer vServer = TM_GameServer.GameServer.Start(iHttp, iSocket, strState);
		vServer.a_vState.ServeTrial(TM_ResMGR.a_iTrialNO);
		try
		{
			// Both players are given iHttp, so they talk to this test's server.
			using (OtherPlayer vA = new OtherPlayer("town-rs-1", iHttp), vB = new OtherPlayer("town-rs-2", iHttp))
			{
				vA.EnterTown("RsA");
				vB.EnterTown("RsB");
				Assert.True(vB.WaitFor(s => s.Contains(Plate("RsA"))));
				vServer.Dispose();
				// Same ports and same state file: the new server keeps the stopped one's state,
				// and the clients find it at the same address.
				vServer = TM_GameServer.GameServer.Start(iHttp, iSocket, strState);
				// The new server is a fresh instance, so it is given the trial again.
				vServer.a_vState.ServeTrial(TM_ResMGR.a_iTrialNO);
				// the channel list, asked of the new server till it counts both in the room
				string strList = m_strTown + "m_vPopupUIs/popup_channel_list(Clone)/";
				// Each time the check fails, this toggles the list: it closes it if open and opens
				// it if not. That way the list is asked again of the new server until it counts
				// both players in the room.
				Assert.True(vA.WaitFor(s =>
				{
					if (s.Contains(strList + "m_vWrapContent/ui_channel_item(Clone)/channel_number  \"Channel 1 [2:0]\"")) return true;
					vA.Send("touch " + (s.Contains(strList) ? strList + "close" : m_strTown + "m_vTopMenu/Channel"));
					return false;
				}));
			}
		}
		finally { vServer.Dispose(); }
	}
}
