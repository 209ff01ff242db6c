// The start through the game's own classes, as the Player runs it, against the server stand-in in this
// process: TM_StartUI -> patch -> log-in -> nick name prompt -> character select -> the town with its sessions;
// a second start loads the same account without the prompt; a nick name another account holds is asked again.
// The shipped server serves no trial build: a start stops at the patch screen by the game's own guard (the tests
// begin behind it, see TestGame).
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("CSession")] // the game's network control sets the static session callback
public class StartPathTests
{
	[Fact]
	public void NewAccountGetsNamedAndEntersTheTown_TheSameAccountStartsAgainWithoutPrompt_ATakenNameIsAskedAgain()
	{
		// first start: the nick name prompt, typed as a user does, then the character select and the town
		TestGame.Start("start-path-1");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(TestGame.m_strNickInput)));
		Program.Execute("type " + TestGame.m_strNickInput + " StartHero");
		Program.Execute("touch " + TestGame.m_strNickOK);
		Assert.True(TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_CharacterUI>() != null));
		// Choosing the character is done by calling the button's handler.
		Program.Execute("call TM_CharacterUI.UpdateAccountAndLoadScene");
		AssertTown("StartHero", false);

		// second start with the same data folder and account: straight into the town
		TestGame.Start("start-path-1");
		AssertTown("StartHero", true);

		// another account asking for the same nick name (a Player of its own): the prompt again, with the code's retry message
		using (OtherPlayer vOther = new OtherPlayer("start-path-2"))
		{
			string strRetry = TestGame.m_strPopups + "popup_editbox(Clone)/m_vMSG  \"" + Localization.Get("text_key_ui_retry_nick_msg") + "\"";
			Assert.True(vOther.WaitFor(strScreen =>
			{
				// The sign-in box is answered with btn0. The name is typed again on each prompt
				// until the retry message shows.
				if (strScreen.Contains(TestGame.m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel")) vOther.Send("touch " + TestGame.m_strPopups + "popup_msgbox(Clone)/TwoButton/btn0");
				else if (strScreen.Contains(TestGame.m_strNickInput) && !strScreen.Contains(strRetry)) { vOther.Send("type " + TestGame.m_strNickInput + " StartHero"); vOther.Send("touch " + TestGame.m_strNickOK); }
				return strScreen.Contains(strRetry) && strScreen.Contains(TestGame.m_strNickInput);
			}, 120f));
		}
	}

	// The town with its sessions logged in; the top menu shows name, level and gold.
	static void AssertTown(string strName, bool bNoPrompt)
	{
		bool bPrompted = false;
		Assert.True(TestGame.RunUntil(() =>
		{
			bPrompted |= TestGame.Screen().Contains(TestGame.m_strNickInput);
			return TestGame.InTown();
		}));
		// Only the second start must not have passed the prompt.
		Assert.False(bNoPrompt && bPrompted);
		// A few frames let the top menu fill in its labels.
		EngineLoop.RunFrames(5);
		string strScreen = TestGame.Screen();
		Assert.Contains("/ui_castle_town01/m_vTopMenu/m_vName  \"" + strName + "\"", strScreen);
		Assert.Contains("/ui_castle_town01/m_vTopMenu/m_vLevel  \"1\"", strScreen);
		Assert.Contains("/ui_castle_town01/m_vTopMenu/Gold/m_vGoldText  \"" + 1000L.ToString("N0") + "\"", strScreen);
	}

	[Fact]
	public void AStartOfABuildTheServerDoesNotServeStopsAtThePatchScreen()
	{
		// This test runs its own server, and never marks the trial number served, so the game's
		// guard stops the start.
		int iHttp = TestGame.FreePort(), iSocket = TestGame.FreePort();
		using (TM_GameServer.GameServer.Start(iHttp, iSocket))
		using (Process vPlayer = TestGame.StartPlayer("guard-user", iHttp))
		{
			// the Player as a user starts it, with nothing marked served
			var vOut = vPlayer.StandardOutput.ReadToEndAsync();
			var vError = vPlayer.StandardError.ReadToEndAsync();
			bool bQuit = vPlayer.WaitForExit(60000);
			// A Player that does not quit within a minute is killed, so no process outlives the
			// test.
			if (!bQuit) vPlayer.Kill(true);
			Assert.True(bQuit);
			string strOut = vOut.Result;
			Assert.Contains("[scene] ui_scene_patch", strOut);
			Assert.Contains("Application.Quit", strOut);
			Assert.DoesNotContain("[scene] ui_scene_login", strOut);
			Assert.Contains("TM_ResMGR.RUOPQWURJFJK79875JKLJ : service stopped", vError.Result);
		}
	}
}
