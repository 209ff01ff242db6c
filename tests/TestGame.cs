// The game as the Player joins it, for the tests: one server stand-in in the test process for every test (the
// client reads its addresses and data folder once), behind the trial guard (the tests mark the client's trial
// number served through the server's own state), the way into the town for an account, the screen, and a second
// Player in its own process for the jobs between two players.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using M4NetCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public static class TestGame
{
	public const string m_strPopups = "/ui_scene_login/m_vPopupUIs/";
	public const string m_strNickInput = m_strPopups + "popup_editbox(Clone)/m_vInput";
	public const string m_strNickOK = m_strPopups + "popup_editbox(Clone)/m_vButton";

	static TM_GameServer.GameServer s_vServer;
	public static string a_strDataDir { get; private set; }

	// The server (started on first use, the trial number marked served) and the engine with the Player's setup.
	public static TM_GameServer.GameServer a_vServer
	{
		get
		{
			// Started lazily. Tests in the one collection run one at a time under xUnit, so only
			// one of them gets here first.
			if (s_vServer == null)
			{
				int iHttp = FreePort(), iSocket = FreePort();
				a_strDataDir = Path.Combine(Path.GetTempPath(), "tm_test_" + Guid.NewGuid().ToString("N"));
				// The addresses and folder are set before the server and the engine start, since
				// the client reads them once.
				Environment.SetEnvironmentVariable("TM_DATA_DIR", a_strDataDir);
				Environment.SetEnvironmentVariable("TM_API_URL", "http://127.0.0.1:" + iHttp + "/api");
				Environment.SetEnvironmentVariable("TM_DATA_URL", "http://127.0.0.1:" + iHttp + "/data");
				// started with no synchronization context of the test runner's, which would wait for the server's accept loop to end
				System.Threading.SynchronizationContext.SetSynchronizationContext(null);
				s_vServer = TM_GameServer.GameServer.Start(iHttp, iSocket);
				// Without this the start would stop at the patch screen, as StartPathTests shows.
				s_vServer.a_vState.ServeTrial(TM_ResMGR.a_iTrialNO);
				// Registers the engine with the Player's setup, once, together with the server.
				PlayerSetup.Register();
			}
			return s_vServer;
		}
	}

	// Stops the server when the tests that share it are done.
	[CollectionDefinition("CSession")]
	public class Collection : ICollectionFixture<Collection>, IDisposable
	{
		/// <summary>
		/// xUnit disposes this after the last test of the collection. The server may never have
		/// been started.
		/// </summary>
		public void Dispose() => s_vServer?.Dispose();
	}

	// Loads the first scene as the Player does, signed in as the account, and runs it until the log-in screen is up.
	public static void Start(string strUser)
	{
		// the game runs on the test's thread as on the Player's: with no synchronization context of the test runner's
		System.Threading.SynchronizationContext.SetSynchronizationContext(null);
		// This starts the server on first use.
		_ = a_vServer;
		Environment.SetEnvironmentVariable("TM_LOCAL_USER", strUser);
		// With no stored account the default equals the user, so nothing is reset.
		if (strUser != PlayerPrefs.GetString("Account ID", strUser))	// another account signed in last: this one signs in anew
		{
			PlayerPrefs.SetString("Account ID", SystemInfo.deviceUniqueIdentifier);
			PlayerPrefs.SetInt("Account Type", (int)TM_AccountType.device);
		}
		SceneManager.LoadScene("ui_scene_start");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<TM_LoginUI>() != null));
	}

	// Starts as the account and goes into the town as a user does: the nick name typed when asked, the character
	// chosen on the character select; returns when the town's sessions are logged in (and the day's attendance
	// book, if it opened, has given its reward and is closed, unless kept open).
	public static void EnterTown(string strUser, string strNick, bool bKeepAttendance = false)
	{
		Start(strUser);
		TM_CharacterUI vChosen = null;	// chosen once, as a touch does (the wait box holds further touches)
		Assert.True(RunUntil(() =>
		{
			if (Screen().Contains(m_strNickInput))
			{
				Program.Execute("type " + m_strNickInput + " " + strNick);
				Program.Execute("touch " + m_strNickOK);
			}
			// A new character select after a scene load is a new object, and it is chosen again.
			if (UnityEngine.Object.FindObjectOfType<TM_CharacterUI>() is TM_CharacterUI vSelect && vSelect.enabled && vSelect != vChosen)
			{
				vChosen = vSelect;
				Program.Execute("call TM_CharacterUI.UpdateAccountAndLoadScene");
			}
			return InTown();
		}));
		EngineLoop.RunFrames(5);
		// The attendance book's reward box comes up first; its OK is touched, then the book is
		// closed.
		if (!bKeepAttendance && Screen().Contains(m_strAttendance))
		{
			Assert.True(RunUntil(() => Screen().Contains(m_strTownOK)));
			Program.Execute("touch " + m_strTownOK);
			Program.Execute("touch " + m_strAttendance + "close");
			EngineLoop.RunFrames(2);
		}
	}

	public const string m_strAttendance = "/ui_castle_town01/m_vPopupUIs/popup_attend(Clone)/";
	public const string m_strTownOK = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/OneButton/btn0";

	// The town with its sessions logged in (the game room and the chat channel; the guild session only connects
	// for a guild member, the code counts it ready otherwise).
	public static bool InTown()
	{
		return UnityEngine.Object.FindObjectOfType<TM_SquareUI>() != null && Ready(GROUP_TYPE.GAME_ROOM) && Ready(GROUP_TYPE.CHAT_CHANNEL) && Ready(GROUP_TYPE.CHAT_GUILD);
	}

	static bool Ready(GROUP_TYPE eType)
	{
		TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(eType);
		// The guild session counts once ready, even when it is not connected.
		return vHost.IsReady() && (eType == GROUP_TYPE.CHAT_GUILD || vHost.a_bConnect);
	}

	public static string Screen() => Program.Execute("ui");

	// Runs frames until the screen shows the text (half a minute at most).
	public static bool Shows(string strText) => RunUntil(() => Screen().Contains(strText), 30f);

	// The stage played as a user plays it: its attack button up, the auto play off, Attack pressed until the result
	// window offers the way back to the lobby.
	public static bool PlayToResult(string strStage)
	{
		string strResult = "/" + strStage + "/m_vPopupUIs/result_window(Clone)/", strAttack = "/" + strStage + "/m_vGameUIs/in_game_stick(Clone)/Attack";
		if (!RunUntil(() => Screen().Contains(strAttack + "/"), 30f)) return false;
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");	// the auto play an auto-exploration left on, off
		int iFrame = 0;
		return RunUntil(() =>
		{
			string strNow = Screen();
			// Attack stays untouched once the result window is up.
			if (++iFrame % 15 == 0 && strNow.Contains(strAttack + "/") && !strNow.Contains(strResult)) Program.Execute("press " + strAttack);
			return strNow.Contains(strResult + "success_btt_go_lobby");
		}, 40f);
	}

	// Runs frames until the condition holds; the sign-in box of a device account is answered "Continue", as a user does
	// (once: a second touch in the frame, before the box closes, would sign in twice).
	static int s_iSignInFrame = -1;
	public static bool RunUntil(Func<bool> vCondition, float fSeconds = 120f)
	{
		string strSignIn = m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_login_init") + "\"";
		return EngineLoop.RunUntil(() =>
		{
			// The static frame number allows at most one touch per frame, even across calls.
			if (Time.frameCount != s_iSignInFrame && Screen().Contains(strSignIn))
			{
				s_iSignInFrame = Time.frameCount;
				Program.Execute("touch " + m_strPopups + "popup_msgbox(Clone)/TwoButton/btn0");
			}
			return vCondition();
		}, fSeconds);
	}

	public static int FreePort()
	{
		// Port 0 lets the system choose a free port, which is read back and released.
		TcpListener vListener = new TcpListener(IPAddress.Loopback, 0);
		vListener.Start();
		int iPort = ((IPEndPoint)vListener.LocalEndpoint).Port;
		vListener.Stop();
		return iPort;
	}

	// The Player as a user starts it, in its own process and data folder (a new one, or the given one of an earlier
	// start), against the given server addresses.
	public static Process StartPlayer(string strUser, int iHttpPort, string strData = null)
	{
		// With no folder given, every start gets a new empty one.
		strData ??= Path.Combine(Path.GetTempPath(), "tm_player_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strData);
		ProcessStartInfo vStart = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
		{
			WorkingDirectory = strData, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
		};
		vStart.Environment["TM_DATA_DIR"] = strData;
		vStart.Environment["TM_LOCAL_USER"] = strUser;
		vStart.Environment["TM_API_URL"] = "http://127.0.0.1:" + iHttpPort + "/api";
		vStart.Environment["TM_DATA_URL"] = "http://127.0.0.1:" + iHttpPort + "/data";
		return Process.Start(vStart);
	}
}

// A second Player for the jobs between two players: its own process, signed in as another account, against the
// tests' server; commands are typed into it and its screen read back.
public sealed class OtherPlayer : IDisposable
{
	readonly Process m_vProcess;
	readonly BlockingCollection<string> m_vLines = new BlockingCollection<string>();

	public OtherPlayer(string strUser, int iHttpPort = 0, string strData = null)	// against the tests' server, or the one at the port
	{
		// Port 0 means the tests' shared server, and asking for it starts that server.
		m_vProcess = TestGame.StartPlayer(strUser, iHttpPort != 0 ? iHttpPort : TestGame.a_vServer.a_iHttpPort, strData);
		// A null line marks the end of the output.
		m_vProcess.OutputDataReceived += (s, e) => { if (e.Data != null) m_vLines.Add(e.Data); };
		m_vProcess.BeginOutputReadLine();
		// Standard error is drained too, so the Player never blocks on a full pipe.
		m_vProcess.BeginErrorReadLine();
	}

	public void Send(string strCommand) => m_vProcess.StandardInput.WriteLine(strCommand);

	// The screen as "ui" prints it (an unknown command after it answers with the command list, which ends it).
	public string Screen()
	{
		Send("ui");
		// The command list that "?" prints begins with "commands:", which ends the read. If no
		// such line comes within 30 seconds, the read also ends.
		Send("?");
		System.Text.StringBuilder vScreen = new System.Text.StringBuilder();
		while (m_vLines.TryTake(out string strLine, 30000) && !strLine.StartsWith("commands:"))
			vScreen.AppendLine(strLine);
		return vScreen.ToString();
	}

	// Reads the screen until the condition holds.
	public bool WaitFor(Func<string, bool> vCondition, float fSeconds = 60f)
	{
		Stopwatch vClock = Stopwatch.StartNew();
		while (vClock.Elapsed.TotalSeconds < fSeconds)
		{
			if (vCondition(Screen())) return true;
			// The screen is polled five times a second.
			System.Threading.Thread.Sleep(200);
		}
		return false;
	}

	// Into the town as a user does: the sign-in box, the nick name prompt, the character select, each touched once
	// (a second touch while the screen is still up would start its calls again and leave the first unfinished).
	public void EnterTown(string strNick)
	{
		string strSignIn = TestGame.m_strPopups + "popup_msgbox(Clone)/TwoButton/btn0";
		bool bSigned = false, bNamed = false, bChosen = false;	// the choice again only when it was not yet active
		Assert.True(WaitFor(strScreen =>
		{
			if (!bSigned && strScreen.Contains(TestGame.m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel")) { bSigned = true; Send("touch " + strSignIn); }
			else if (!bNamed && strScreen.Contains(TestGame.m_strNickInput)) { bNamed = true; Send("type " + TestGame.m_strNickInput + " " + strNick); Send("touch " + TestGame.m_strNickOK); }
			else if (strScreen.Contains("/ui_scene_character/") && (!bChosen || strScreen.Contains("! call TM_CharacterUI")))
			{
				Send("call TM_CharacterUI.UpdateAccountAndLoadScene");
				bChosen = true;
			}
			return strScreen.Contains("/ui_castle_town01/m_vTopMenu/m_vName  \"" + strNick + "\"");
		}, 120f));
		// Checked once, on a fresh screen, after the name has appeared.
		if (Screen().Contains(TestGame.m_strAttendance))
		{
			Assert.True(WaitFor(strScreen => strScreen.Contains(TestGame.m_strTownOK)));
			Send("touch " + TestGame.m_strTownOK);
			Send("touch " + TestGame.m_strAttendance + "close");
		}
	}

	public void Dispose()
	{
		if (!m_vProcess.HasExited)
		{
			// The pipe may already be closed if the Player exited after the check. Then a Player
			// that has not quit within 10 seconds is killed.
			try { Send("quit"); } catch (IOException) { }
			if (!m_vProcess.WaitForExit(10000)) m_vProcess.Kill(true);
		}
		m_vProcess.Dispose();
	}
}
