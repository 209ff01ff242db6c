// The start through the game's own classes, as the Player runs it, against the server stand-in in this
// process: TM_StartUI -> patch -> log-in -> nick name prompt -> character select -> the town with its sessions;
// a second start loads the same account without the prompt; a nick name another account holds is asked again.
// The shipped server serves no trial build: a start stops at the patch screen by the game's own guard, so the
// tests begin behind it by marking the client's trial number served themselves.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using M4NetCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("CSession")] // the game's network control sets the static session callback
public class StartPathTests
{
	const string m_strPopups = "/ui_scene_login/m_vPopupUIs/";
	const string m_strNickInput = m_strPopups + "popup_editbox(Clone)/m_vInput";
	const string m_strNickOK = m_strPopups + "popup_editbox(Clone)/m_vButton";

	[Fact]
	public void NewAccountGetsNamedAndEntersTheTown_TheSameAccountStartsAgainWithoutPrompt_ATakenNameIsAskedAgain()
	{
		int iHttp = FreePort(), iSocket = FreePort();
		string strData = Path.Combine(Path.GetTempPath(), "tm_start_" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("TM_DATA_DIR", strData);
		Environment.SetEnvironmentVariable("TM_API_URL", "http://127.0.0.1:" + iHttp + "/api");
		Environment.SetEnvironmentVariable("TM_DATA_URL", "http://127.0.0.1:" + iHttp + "/data");
		Environment.SetEnvironmentVariable("TM_LOCAL_USER", "start-path-1");
		using (TM_GameServer.GameServer vServer = TM_GameServer.GameServer.Start(iHttp, iSocket))
		{
			vServer.a_vState.ServeTrial(TM_ResMGR.a_iTrialNO);
			PlayerSetup.Register();

			// first start: the nick name prompt, typed as a user does, then the character select and the town
			Start();
			Assert.True(RunUntil(() => Screen().Contains(m_strNickInput)));
			Program.Execute("type " + m_strNickInput + " StartHero");
			Program.Execute("touch " + m_strNickOK);
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_CharacterUI>() != null));
			Program.Execute("call TM_CharacterUI.UpdateAccountAndLoadScene");
			AssertTown("StartHero", false);

			// second start with the same data folder and account: straight into the town
			Start();
			AssertTown("StartHero", true);

			// another account asking for the same nick name: the prompt again, with the code's retry message
			Environment.SetEnvironmentVariable("TM_LOCAL_USER", "start-path-2");
			Start();
			Assert.True(RunUntil(() => Screen().Contains(m_strNickInput)));
			Program.Execute("type " + m_strNickInput + " StartHero");
			Program.Execute("touch " + m_strNickOK);
			string strRetry = m_strPopups + "popup_editbox(Clone)/m_vMSG  \"" + Localization.Get("text_key_ui_retry_nick_msg") + "\"";
			Assert.True(RunUntil(() => Screen().Contains(strRetry)));
			Assert.Contains(m_strNickInput, Screen());
		}
		Directory.Delete(strData, true);
	}

	[Fact]
	public void AStartOfABuildTheServerDoesNotServeStopsAtThePatchScreen()
	{
		int iHttp = FreePort(), iSocket = FreePort();
		string strData = Path.Combine(Path.GetTempPath(), "tm_guard_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strData);
		using (TM_GameServer.GameServer.Start(iHttp, iSocket))
		{
			// the Player as a user starts it, in its own process, with nothing marked served
			ProcessStartInfo vStart = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				WorkingDirectory = strData, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			};
			vStart.Environment["TM_DATA_DIR"] = strData;
			vStart.Environment["TM_API_URL"] = "http://127.0.0.1:" + iHttp + "/api";
			vStart.Environment["TM_DATA_URL"] = "http://127.0.0.1:" + iHttp + "/data";
			using (Process vPlayer = Process.Start(vStart))
			{
				var vOut = vPlayer.StandardOutput.ReadToEndAsync();
				var vError = vPlayer.StandardError.ReadToEndAsync();
				bool bQuit = vPlayer.WaitForExit(60000);
				if (!bQuit) vPlayer.Kill(true);
				Assert.True(bQuit);
				string strOut = vOut.Result;
				Assert.Contains("[scene] ui_scene_patch", strOut);
				Assert.Contains("Application.Quit", strOut);
				Assert.DoesNotContain("[scene] ui_scene_login", strOut);
				Assert.Contains("TM_ResMGR.RUOPQWURJFJK79875JKLJ : service stopped", vError.Result);
			}
		}
		Directory.Delete(strData, true);
	}

	// Loads the first scene, as the Player does, and runs it until the log-in screen is up.
	static void Start()
	{
		SceneManager.LoadScene("ui_scene_start");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_LoginUI>() != null));
	}

	// Waits for the town with its sessions logged in (the game room and the chat channel; the guild session only
	// connects for a guild member, the code counts it ready otherwise); the top menu shows name, level and gold.
	static void AssertTown(string strName, bool bNoPrompt)
	{
		bool bPrompted = false;
		Assert.True(RunUntil(() =>
		{
			bPrompted |= Screen().Contains(m_strNickInput);
			return UnityEngine.Object.FindObjectOfType<TM_SquareUI>() != null && Ready(GROUP_TYPE.GAME_ROOM) && Ready(GROUP_TYPE.CHAT_CHANNEL) && Ready(GROUP_TYPE.CHAT_GUILD);
		}));
		Assert.False(bNoPrompt && bPrompted);
		EngineLoop.RunFrames(5);
		string strScreen = Screen();
		Assert.Contains("/ui_castle_town01/m_vTopMenu/m_vName  \"" + strName + "\"", strScreen);
		Assert.Contains("/ui_castle_town01/m_vTopMenu/m_vLevel  \"1\"", strScreen);
		Assert.Contains("/ui_castle_town01/m_vTopMenu/m_vGoldText  \"" + 1000L.ToString("N0") + "\"", strScreen);
	}

	static bool Ready(GROUP_TYPE eType)
	{
		TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(eType);
		return vHost.IsReady() && (eType == GROUP_TYPE.CHAT_GUILD || vHost.a_bConnect);
	}

	static string Screen() => Program.Execute("ui");

	// Runs frames until the condition holds; the sign-in box of a device account is answered "Continue", as a user does.
	static bool RunUntil(Func<bool> vCondition)
	{
		string strSignIn = m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_login_init") + "\"";
		return EngineLoop.RunUntil(() =>
		{
			if (Screen().Contains(strSignIn)) Program.Execute("touch " + m_strPopups + "popup_msgbox(Clone)/TwoButton/btn0");
			return vCondition();
		}, 120f);
	}

	static int FreePort()
	{
		TcpListener vListener = new TcpListener(IPAddress.Loopback, 0);
		vListener.Start();
		int iPort = ((IPEndPoint)vListener.LocalEndpoint).Port;
		vListener.Stop();
		return iPort;
	}
}
