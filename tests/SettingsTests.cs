// Settings from the town: the top menu's option button opens the settings with the current options; a change is
// shown, kept in the local config and read back when the settings open again; sign-out, the account's deletion, the
// coupon and customer-centre pages in the in-app web view.
using System;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class SettingsTests
{
	/// <summary>
	/// The "(Clone)" is part of the popup instance's object name, so paths built on this only match
	/// while the settings popup is open.
	/// </summary>
	const string m_strSetting = "/ui_castle_town01/m_vPopupUIs/popup_setting(Clone)/";


	// The potion use, the graphics quality (applied) and the sound, each a step down or up, and the community widget's
	// option: shown at once; saved, and read back and applied after a new start.
	[Fact]
	public void TheOptionButtonOpensTheSettings_ChangedOptionsAreSavedAndReadBackAtTheNextStart()
	{
		TestGame.EnterTown("set-1", "set1");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		// Once the first value is shown, the others are read from one snapshot of the screen.
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"30%\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strSetting + "page_game/m_QualityLevel  \"High\"", strScreen);
		Assert.Contains(m_strSetting + "page_game/m_GameSoundVolume  \"100%\"", strScreen);

		// a step up of the battlefield's potion use: shown at once; saved, closed, and read back after a new start
		Program.Execute("touch " + m_strSetting + "BattleFieldAutoUsePotionIncrease");
		// A step of the potion use is 5 points, so 30% goes to 35%.
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"35%\""));
		Program.Execute("touch " + m_strSetting + "GraphicQualityDecrease");
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_QualityLevel  \"Medium\""));
		// The quality label alone changes nothing. This button applies it to the engine, whose
		// level is then 1 for the Medium shown.
		Program.Execute("touch " + m_strSetting + "page_game/m_QualityApplys0");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Program.Execute("touch " + m_strSetting + "GameSoundDecrease");
		// A step of the sound is 1 point, so 100% goes to 99%.
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_GameSoundVolume  \"99%\""));
		// The community option's check is absent before the touch and shown after it.
		Assert.DoesNotContain(m_strSetting + "page_game/m_NaverCafeCheck", TestGame.Screen());
		Program.Execute("touch " + m_strSetting + "page_game/m_NaverCafeApp");
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_NaverCafeCheck"));
		// Save comes before the close, so the changes reach the local config.
		Program.Execute("touch " + m_strSetting + "Save");
		Program.Execute("touch " + m_strSetting + "OnCloseSetting");
		// Two frames let the closing take effect before the screen is read.
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain(m_strSetting, TestGame.Screen());

		QualitySettings.SetQualityLevel(2);		// the engine's own quality, as a new start finds it
		// The volume is reset too, so a 0.99 after the new start can only come from the saved
		// config.
		AudioListener.volume = 1f;
		TestGame.EnterTown("set-1", "set1");
		// Both values are read back at the entry, before the settings are opened again.
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// 99% is read back as a volume of 0.99, compared to three decimals.
		Assert.Equal(0.99f, AudioListener.volume, 3);
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		Assert.True(TestGame.Shows(m_strSetting + "page_game/m_BattleFieldAutoUsePotionLevel  \"35%\""));
		strScreen = TestGame.Screen();
		// The suppression's potion use was never touched, so it stays at 30%. Only the changed
		// options move.
		Assert.Contains(m_strSetting + "page_game/m_SuppressionAutoUsePotionLevel  \"30%\"", strScreen);
		Assert.Contains(m_strSetting + "page_game/m_QualityLevel  \"Medium\"", strScreen);
		Assert.Contains(m_strSetting + "page_game/m_GameSoundVolume  \"99%\"", strScreen);
		Assert.Contains(m_strSetting + "page_game/m_NaverCafeCheck", strScreen);
	}

	// The language page: a language chosen shows the texts in it at once; kept in the local config, a new start of the
	// Player in the same data folder shows them in it from the start.
	[Fact]
	public void AChosenLanguageIsShownAtOnceAndAgainAtTheNextStart()
	{
		// Each run gets a new folder, so the saved language comes from this test alone. Both
		// Players below share the folder.
		string strData = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tm_player_" + Guid.NewGuid().ToString("N"));
		string strChannel = "/ui_castle_town01/m_vTopMenu/Channel  \"채널 1\"";
		using (OtherPlayer vOther = new OtherPlayer("set-4", 0, strData))
		{
			vOther.EnterTown("set4");
			vOther.Send("touch /ui_castle_town01/m_vTopMenu/Option");
			Assert.True(vOther.WaitFor(s => s.Contains(m_strSetting + "OnLanguageSetupTab")));
			vOther.Send("touch " + m_strSetting + "OnLanguageSetupTab");
			Assert.True(vOther.WaitFor(s => s.Contains(m_strSetting + "page_language/m_LanguageType0/label  \"한국어\"")));
			vOther.Send("touch " + m_strSetting + "page_language/m_LanguageType0");
			// The channel label in the chosen language shows that the change took effect at once.
			Assert.True(vOther.WaitFor(s => s.Contains(strChannel)));
		}
		// The first Player is disposed before this one opens the same folder. Nothing is chosen
		// here, so the label can only come from the saved config. The longer wait covers the whole
		// start.
		using (OtherPlayer vOther = new OtherPlayer("set-4", 0, strData))
			Assert.True(vOther.WaitFor(s => s.Contains(strChannel), 120f));
	}

	// Sign-out, confirmed, goes back to the log-in, which asks to sign in again; deleting the account, confirmed, removes
	// it (and its nick name) from the server and goes back to the log-in. In a Player of its own, since the sign-out
	// ends the sign-in of that Player.
	[Fact]
	public void SignOutGoesBackToTheLogIn_DeletingTheAccountRemovesIt()
	{
		string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		string strSignIn = TestGame.m_strPopups + "popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_login_init") + "\"";
		// Each button gets a new Player of the same account. The sign-out runs first and the
		// deletion last, since the checks after the loop expect the account gone.
		foreach ((string strButton, string strAsk) in new[] { ("Signout", "text_key_ui_logout_check"), ("LeaveGame", "text_key_confirm_leave_game") })
		{
			using (OtherPlayer vOther = new OtherPlayer("set-2"))
			{
				vOther.EnterTown("set2");
				vOther.Send("touch /ui_castle_town01/m_vTopMenu/Option");
				Assert.True(vOther.WaitFor(s => s.Contains(m_strSetting + strButton)));
				vOther.Send("touch " + m_strSetting + strButton);
				Assert.True(vOther.WaitFor(s => s.Contains(strBox + "m_vMessageLabel  \"" + Localization.Get(strAsk) + "\"")));
				// btn0 is the confirming button of the two.
				vOther.Send("touch " + strBox + "TwoButton/btn0");
				Assert.True(vOther.WaitFor(s => s.Contains(strSignIn)));
			}
		}
		// The account is checked on the server's state after both passes, by its ID and by its
		// nick name.
		Assert.Null(TestGame.a_vServer.a_vState.FindByID("set-2"));
		Assert.Null(TestGame.a_vServer.a_vState.FindByNick("set2"));
	}

	// A guild's master is refused the deletion: the account stays.
	[Fact]
	public void AGuildMastersAccountIsNotDeleted()
	{
		TestGame.EnterTown("set-3", "set3");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// The guild is made and joined on the server's state directly, not through the screens.
		vState.JoinGuild(vState.NewGuild("set3guild", 0), vState.FindByID("set-3"), 255);
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		Assert.True(TestGame.Shows(m_strSetting + "LeaveGame"));
		Program.Execute("touch " + m_strSetting + "LeaveGame");
		string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_confirm_leave_game") + "\""));
		Program.Execute("touch " + strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_cannot_delete_account_guild_master") + "\""));
		Assert.NotNull(vState.FindByID("set-3"));
	}

	// The general settings' coupon button opens the coupon page of the server's data address for the account in the web
	// view; a coupon sent on the page is taken, its goods come as mail, the page closes; sent again, or an unknown one,
	// the page answers an error and closes with its message. The mail's row names the coupon.
	[Fact]
	public void ACouponIsTakenOnce_AnotherTimeOrAnUnknownOneIsRefused()
	{
		TestGame.EnterTown("cpn-1", "cpn1");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		long lAcc = vState.FindByID("cpn-1").m_lSerialNO;
		string strWeb = "/ui_castle_town01/m_vPopupUIs/popup_inapp_webview(Clone)/";
		string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  ";
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Option");
		Assert.True(TestGame.Shows(m_strSetting + "OnGeneralSetupTab"));
		Program.Execute("touch " + m_strSetting + "OnGeneralSetupTab");
		// The first code is taken. The same code in upper case is answered as already taken (409),
		// so this order is needed. The unknown code gets 404.
		foreach ((string strCode, string strAnswer) in new[] { ("welcome", null), ("WELCOME", "HTTP 409"), ("nope", "HTTP 404") })
		{
			Program.Execute("touch " + m_strSetting + "page_general/m_CouponButton");
			// The page has loaded when the close button shows and no back button does yet, as
			// nothing is behind it in the history.
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strWeb + "DoCLOSE") && !TestGame.Screen().Contains(strWeb + "DoBack"), 30f));
			string strURL = WebPage(0);
			Assert.StartsWith(TestGame.a_vServer.a_strBaseURL + "/data/coupon?id=cpn-1&", strURL);
			// The code is appended to the page's address as the form would send it.
			UnityEngine.Object.FindObjectOfType<WebViewObject>().LoadURL(strURL + "&code=" + strCode);		// the page's form sent
			if (strAnswer == null)
			{
				Assert.True(TestGame.Shows(strWeb + "DoBack"));
				Program.Execute("touch " + strWeb + "DoBack");		// back to the form, whose next page is forward
				Assert.True(TestGame.Shows(strWeb + "DoForward"));
				Program.Execute("touch " + strWeb + "DoCLOSE");
			}
			else
			{
				Assert.True(TestGame.Shows(strBox + "\"" + strAnswer + "\""));
				// The message box's OK closes the box, and with it the web view.
				Program.Execute("touch " + TestGame.m_strTownOK);
			}
			Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strWeb), 10f));
			// After each pass there is exactly one coupon mail of 500, so the refused codes add no
			// mail.
			Assert.Single(vState.m_vMails, m => m.m_lTo == lAcc && m.m_iType == (int)TM_MailType.coupon && m.m_lCount == 500);
		}
		// the customer centre's page, loaded, and closed
		Program.Execute("touch " + m_strSetting + "page_general/CustomerCenterLink");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strWeb + "DoCLOSE") && !TestGame.Screen().Contains(strWeb + "DoBack"), 30f));
		Assert.StartsWith(TestGame.a_vServer.a_strBaseURL + "/data/cs?id=cpn-1&", WebPage(0));
		Program.Execute("touch " + strWeb + "DoCLOSE");
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strWeb), 10f));
		// the coupon's mail in the letterbox: its row starts with the coupon's title, then the goods
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Mail");
		Assert.True(TestGame.Shows("/ui_castle_town01/m_vPopupUIs/popup_letterbox(Clone)/m_vGrid/ui_listitem_letter(Clone)/m_vLetterMsg  \"Coupon: Welcome coupon\n"
								   + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), 500) + "\""));
	}

	// A content's explanation page: the first visit of the daily dungeon on a device opens it in the web view, closed
	// with its close button; a later visit opens the prepare only.
	[Fact]
	public void AContentsFirstVisitOpensItsExplanationPage_ALaterOneDoesNot()
	{
		string strWeb = "/ui_castle_town01/m_vPopupUIs/popup_inapp_webview(Clone)/", strPrepare = "/ui_castle_town01/day_dungeon_prepare_popup(Clone)/m_vInsertCostLabel";
		// Pass 0 is the device's first visit, pass 1 a later one. The second pass breaks before
		// the web view checks.
		for (int i = 0; i < 2; i++)
		{
			TestGame.EnterTown("exp-1", "exp1");
			// Only the first pass clears the flag.
			if (i == 0) TM_ResMGR.a_inst.a_CheckDailyExplanation = false;	// a device that has not opened it yet
			Program.Execute("call TM_SquareUI.DayDungeonPrepareBegin");
			Assert.True(TestGame.Shows(strPrepare));
			if (i == 1) break;
			Assert.True(TestGame.Shows(strWeb + "DoCLOSE"));
			Assert.Equal(TestGame.a_vServer.a_strBaseURL + "/data/explanation.html", WebPage(0));
			Program.Execute("touch " + strWeb + "DoCLOSE");
			Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strWeb), 10f));
		}
		// After the later visit no web view is open.
		Assert.DoesNotContain(strWeb, TestGame.Screen());
	}

	// The address of the web view's page in its history.
	static string WebPage(int iPage)
	{
		System.Reflection.FieldInfo vHistory = typeof(WebViewObject).GetField("m_vHistory", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		return ((System.Collections.Generic.List<string>)vHistory.GetValue(UnityEngine.Object.FindObjectOfType<WebViewObject>()))[iPage];
	}
}
