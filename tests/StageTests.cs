// The campaign as the Player joins it: from the town's stage button to the stage select, a stage's prepare
// window and its start into the stage; the prepare window's refusals.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class StageTests
{
	const string m_strStage = "/ui_scene_stage/";
	const string m_strPrepare = m_strStage + "m_vRootUI/m_vPrepareWindow/";
	/// <summary>
	/// The screen prints a node as its path, two spaces, then its text in quotes; callers append
	/// the text and the closing quote.
	/// </summary>
	const string m_strMessage = m_strStage + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"";

	// The town's stage button, then the chapter's stage button: the prepare window of that stage.
	static void OpenPrepare(string strUser, string strNick, int iStage)
	{
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/btn_stage");
		string strButton = m_strStage + "m_vChapterParent/stageset_chapter1(Clone)/stage_" + iStage;
		// The chapter's buttons appear only once the stage scene has loaded, hence the longer
		// wait.
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strButton), 60));
		Program.Execute("touch " + strButton);
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strPrepare + "Explore_Basic"), 10));
	}

	/// <summary>
	/// The account is read from the server's state, not from the client, so these checks see what
	/// the server kept.
	/// </summary>
	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	[Fact]
	public void TheStageButtonOpensAStagesPrepareWindow_ItsStartTakesAnAdventurePointAndLoadsTheStage()
	{
		OpenPrepare("stage-1", "StageOne", 1001);
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/m_vAPText  \"30\"", strScreen);
		Assert.Contains(m_strPrepare + "Maximum_Gold  \"100\"", strScreen);
		Assert.Contains(m_strPrepare + "Maximum_Exp  \"50\"", strScreen);
		Assert.Contains(m_strPrepare + "Recommend_HP  \"240\"", strScreen);

		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_1001", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// A normal start takes one adventure point: 30 before, 29 after, on the server and in the
		// client alike.
		Assert.Equal(29, Account("stage-1").m_dicResources[(int)TM_ResourceType.adv_point]);
		Assert.Equal(29L, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point));

		// the start trigger's spawn_special action: the special model on the field plays its cutscene, then goes
		System.Func<bool> vSpecial = () => Object.FindObjectsOfType<CinemaDirector.Cutscene>().Any(vCut => vCut.transform.parent.name == "cutscene_goblin_call(Clone)");
		Assert.True(TestGame.RunUntil(vSpecial, 10));
		Assert.True(TestGame.RunUntil(() => !Object.FindObjectsOfType<TM_CutsceneCtrl>().Any(vCtrl => vCtrl.name == "cutscene_goblin_call(Clone)"), 10));
	}

	// Stage 1001 played with the attack button until its monsters fall and the exit trigger ends it: the result
	// window's rank, gold and EXP; back on the stage select the stage's stars and the top menu's new gold, and the
	// stage's prepare window again, which the top menu's close shuts; then Back goes to the town.
	[Fact]
	public void TheFirstStageIsPlayedToItsResult_TheStageSelectShowsItsStarsAndTheNewGold_ItsWindowClosesToTheTown()
	{
		OpenPrepare("stage-4", "StageFour", 1001);
		// The account starts with 1,000 gold. The clear below pays 180, so the top menu should
		// show 1,180.
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/Gold/m_vGoldText  \"1,000\"", TestGame.Screen());
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));

		const string strResult = "/ui_stage_1001/m_vPopupUIs/result_window(Clone)/";
		Assert.True(TestGame.PlayToResult("ui_stage_1001"));
		string strScreen = TestGame.Screen();
		Assert.Contains(strResult + "success_perfect  [result_rank_perfect]", strScreen);
		Assert.Contains(strResult + "gold  \"180\"", strScreen);
		Assert.Contains(strResult + "exp  \"90\"", strScreen);

		Program.Execute("touch " + strResult + "success_btt_go_lobby");
		string strButton = m_strStage + "m_vChapterParent/stageset_chapter1(Clone)/stage_1001/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strButton + "Perfect  [icon_star]"), 30));
		strScreen = TestGame.Screen();
		Assert.Contains(strButton + "NotBad  [icon_star]", strScreen);
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/Gold/m_vGoldText  \"1,180\"", strScreen);
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/m_vProgressBar/m_vAmountUI  \"90 %\"", strScreen);
		// Exactly one record for stage 1001, and it must hold a perfect clear.
		Assert.Single(Account("stage-4").m_vSTAGEs, v => v.L("Stage ID") == 1001 && v.L("Perfect") > 0);

		Assert.Contains(m_strPrepare + "Explore_Basic", strScreen);
		// While the prepare window is open the top menu shows its close button in place of Back.
		Assert.DoesNotContain(m_strStage + "m_vRootUI/m_vTopMenu/Back", strScreen);
		Program.Execute("touch " + m_strStage + "m_vRootUI/m_vTopMenu/StagePrepareClose");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strStage + "m_vRootUI/m_vTopMenu/Back"), 10));
		Assert.DoesNotContain(m_strPrepare + "Explore_Basic", TestGame.Screen());
		Program.Execute("touch " + m_strStage + "m_vRootUI/m_vTopMenu/Back");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
	}

	// Into stage 1001 from its prepare window, and its character's HP let down to 1: the goblins finish it and the
	// death window offers the revival.
	static void DieInTheFirstStage(string strUser, string strNick)
	{
		OpenPrepare(strUser, strNick, 1001);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("/ui_stage_1001/m_vGameUIs/in_game_stick(Clone)/Attack/"), 30));
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");	// the auto play an auto-exploration left on, off
		Object.FindObjectOfType<TM_CharacterCtrl>().a_iHP = 1;
		// The death window's cost label is the sign that the character has died.
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strDeath + "revival_cost_enable  \"10\""), 30));
	}

	/// <summary>
	/// One result window holds the death, pause and result buttons, so the same path serves all
	/// three.
	/// </summary>
	const string m_strDeath = "/ui_stage_1001/m_vPopupUIs/result_window(Clone)/";

	// The revival takes the stage's 10 odin (whatever the game names) and brings the character back at full HP, and it
	// plays on to the stage's result; with the odin gone on the server, the server refuses it and the game says so; given
	// up, the stage fails and pays nothing.
	[Fact]
	public void ADeathIsRevivedWithOdin_AndRefusedWithoutEnoughOdin_GivenUpItPaysNothing()
	{
		DieInTheFirstStage("stage-5", "StageFive");
		// The private revival cost is set to 1 by name through reflection. Renaming the field
		// breaks this only at run time.
		typeof(TM_ResultCtrl).GetField("m_iRevivalCostOdin", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Object.FindObjectOfType<TM_ResultCtrl>(), 1);
		Program.Execute("touch " + m_strDeath + "death_btt_revival_enable");
		TM_CharacterCtrl vChar = Object.FindObjectOfType<TM_CharacterCtrl>();
		// Both must hold: HP back at its maximum, and the result window gone.
		Assert.True(TestGame.RunUntil(() => vChar.a_iHP == vChar.a_iMaxHP && !TestGame.Screen().Contains(m_strDeath), 10));
		Assert.Equal(0, Account("stage-5").m_dicResources[(int)TM_ResourceType.odin]);
		Assert.True(TestGame.PlayToResult("ui_stage_1001"));	// the revived character fights on

		DieInTheFirstStage("stage-6", "StageSix");
		// The server's odin is changed behind the client's back, so only the server's check can
		// refuse the revival.
		Account("stage-6").m_dicResources[(int)TM_ResourceType.odin] = 5;
		Program.Execute("touch " + m_strDeath + "death_btt_revival_enable");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("/ui_stage_1001/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_error_odin_shortage") + "\""), 10));
		Assert.Contains(m_strDeath + "death_btt_revival_enable", TestGame.Screen());
		// The refused revival leaves the server's odin at 5.
		Assert.Equal(5, Account("stage-6").m_dicResources[(int)TM_ResourceType.odin]);

		long lGold = Account("stage-6").m_dicResources[(int)TM_ResourceType.gold];
		// The shortage box is closed with its single button before Give up is touched.
		Program.Execute("touch /ui_stage_1001/m_vPopupUIs/popup_msgbox(Clone)/OneButton/btn0");
		Program.Execute("touch " + m_strDeath + "death_btt_give_up");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strDeath + "fail_btt_go_lobby"), 10));
		Program.Execute("touch " + m_strDeath + "fail_btt_go_lobby");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strStage + "m_vChapterParent/stageset_chapter1(Clone)/stage_1001"), 30));
		// "N0" formats the amount with group separators, e.g. 1000 as "1,000" in the current
		// culture.
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/Gold/m_vGoldText  \"" + lGold.ToString("N0") + "\"", TestGame.Screen());
		Assert.Equal(lGold, Account("stage-6").m_dicResources[(int)TM_ResourceType.gold]);
		// Giving up records one failure for the stage.
		Assert.Equal(1, Account("stage-6").m_vSTAGEs.Single(v => v.L("Stage ID") == 1001).L("Failed"));
	}

	// The pause button, then Quit: the game asks first; on Quit the stage counts as failed and the stage select
	// comes back without stars. Its back button goes to the town.
	[Fact]
	public void APausedStageIsQuitAfterTheQuestion_BackOnTheStageSelect()
	{
		OpenPrepare("stage-7", "StageSeven", 1001);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("/ui_stage_1001/m_vGameUIs/in_game_stick(Clone)/Attack/"), 30));
		Program.Execute("touch /ui_stage_1001/m_vGameUIs/in_game_panel(Clone)/m_vPauseButton");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strDeath + "pause_btt_exit"), 10));
		Program.Execute("touch " + m_strDeath + "pause_btt_exit");
		const string strBox = "/ui_stage_1001/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_pause_exit") + "\""), 10));

		// In this box btn1 confirms the quit.
		Program.Execute("touch " + strBox + "TwoButton/btn1");
		string strButton = m_strStage + "m_vChapterParent/stageset_chapter1(Clone)/stage_1001/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strButton), 30));
		// A quit stage earns no star.
		Assert.DoesNotContain(strButton + "NotBad  [icon_star]", TestGame.Screen());
		Assert.Equal(1, Account("stage-7").m_vSTAGEs.Single(v => v.L("Stage ID") == 1001).L("Failed"));
		Program.Execute("touch " + m_strStage + "m_vRootUI/m_vTopMenu/Back");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
	}

	// The town visit of a new account opens the first tutorial's message pages: its title, text and NPC; the next
	// button turns the pages, and after the last one the tutorial shows its stage's button, which starts the stage;
	// the next visit remembers the tutorial done.
	[Fact]
	public void TheFirstTownVisitOpensTheFirstTutorialsPages_ThenItsStageButtonStartsTheStage()
	{
		// The tutorial state is kept in PlayerPrefs, so a cleared flag makes this run start the
		// tutorial.
		PlayerPrefs.SetInt("Tutorial 0", 0);	// a device that has not done the first tutorial
		TestGame.EnterTown("stage-8", "StageEight");
		const string strPage = "/ui_castle_town01/m_vPopupUIs/popup_Message_ctrl(Clone)/";
		string strScreen = TestGame.Screen();
		Assert.Contains(strPage + "m_lblTitle  \"" + Localization.Get("text_key_tutorial_title_1") + "\"", strScreen);
		Assert.Contains(strPage + "m_lblExplanation  \"" + Localization.Get("text_key_tutorial_msg_1") + "\"", strScreen);
		Assert.Contains(strPage + "npc0  [npc_portrait_0]", strScreen);

		Program.Execute("touch " + strPage + "btn_next");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strPage + "m_lblExplanation  \"" + Localization.Get("text_key_tutorial_msg_2") + "\""), 5));
		Program.Execute("touch " + strPage + "btn_next");
		const string strStageButton = "/ui_castle_town01/m_vPopupUIs/ui_tutorial_base(Clone)/tutorial_join_stage/m_vStageCtrl";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strStageButton), 5));
		Program.Execute("touch " + strStageButton);
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_10100", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// the stage's start action: the move lesson's page
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("/ui_stage_10100/m_vPopupUIs/popup_Message_ctrl(Clone)/m_lblExplanation  \"" + Localization.Get("text_key_tutorial_msg_4") + "\""), 10));
		// Without the tutorial's free start this would be 29.
		Assert.Equal(30, Account("stage-8").m_dicResources[(int)TM_ResourceType.adv_point]);	// a tutorial start is free
		// played to its end, its pages turned: the result window
		const string strNext = "/ui_stage_10100/m_vPopupUIs/popup_Message_ctrl(Clone)/btn_next", strAttack = "/ui_stage_10100/m_vGameUIs/in_game_stick(Clone)/Attack";
		int iFrame = 0;
		Assert.True(TestGame.RunUntil(() =>
		{
			string strNow = TestGame.Screen();
			// The test acts on every 15th frame only, and turns a page before it presses Attack.
			if (++iFrame % 15 == 0 && (strNow.Contains(strNext) || strNow.Contains(strAttack + "/"))) Program.Execute(strNow.Contains(strNext) ? "touch " + strNext : "press " + strAttack);
			return strNow.Contains("/ui_stage_10100/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
		}, 60));

		// the tutorial done is remembered: the next visit does not open it again
		TestGame.EnterTown("stage-8", "StageEight");
		strScreen = TestGame.Screen();
		Assert.DoesNotContain("/ui_castle_town01/m_vPopupUIs/popup_Message_ctrl", strScreen);
		Assert.DoesNotContain("ui_tutorial_base", strScreen);
	}

	// On a device that has done the first tutorial, the stage select's tutorial explains the prepare window step by
	// step on the tutorial stage, whose start it ends with; in the stage the lessons follow: moving (the stick's hint,
	// the buttons locked), attacking when the goblins come, the skills (their buttons open) once the first one falls.
	[Fact]
	public void TheStageSelectsTutorialExplainsThePrepareWindowAndStartsTheTutorialStage_ItsLessonsFollow()
	{
		PlayerPrefs.SetInt("Tutorial 0", 1);	// the device's first tutorial done, the stage select's not
		PlayerPrefs.SetInt("Tutorial 1", 0);
		TestGame.EnterTown("stage-10", "StageTen");
		Program.Execute("touch /ui_castle_town01/btn_stage");
		const string strTutorial = m_strStage + "m_vPopupUIs/ui_tutorial_base(Clone)/";
		// There are seven explanations, shown with the messages text_key_tutorial_msg_6 to
		// text_key_tutorial_msg_12 in that order.
		string[] vExplains = { "stage_button", "stage_prepare_boost", "stage_clear_time", "stage_usagefee", "stage_explore_continuing", "stage_suppression", "stage_start" };
		for (int i = 0; i < vExplains.Length; i++)
		{
			Page(m_strStage, "text_key_tutorial_msg_" + (6 + i), 60);
			string strExplain = strTutorial + "tutorial_prepare_stage/" + vExplains[i];
			Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strExplain + "  [tutorial_focus]"), 5));
			if (i == 6) Assert.Contains(m_strPrepare + "m_vStageImage  [stage_img_10100]", TestGame.Screen());	// the tutorial stage's prepare window
			// The first and last steps are touched on the focused element itself, and the last one
			// starts the stage. The others go on through the main trigger.
			Program.Execute("touch " + (i == 0 || i == 6 ? strExplain : strTutorial + "m_vMainTrigger"));
		}
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_10100", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// The stage select's tutorial is marked done once its stage has started.
		Assert.Equal(1, PlayerPrefs.GetInt("Tutorial 1", 0));

		const string strStick = "/ui_stage_10100/m_vGameUIs/in_game_stick(Clone)/";
		Page("/ui_stage_10100/", "text_key_tutorial_msg_4", 10);
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strStick + "m_vJoystickFX  [fx_tutorial_hand]"), 5));
		Assert.Contains(strStick + "Skill1/m_vLock  [icon_lock]", TestGame.Screen());
		Page("/ui_stage_10100/", "text_key_tutorial_msg_3", 20);
		Assert.Contains(strStick + "Attack/m_vTutorialFX  [fx_tutorial]", TestGame.Screen());
		int iFrame = 0;
		Assert.True(TestGame.RunUntil(() =>
		{
			// Attack is pressed every 15th frame until the skill lesson's page appears.
			if (++iFrame % 15 == 0) Program.Execute("press " + strStick + "Attack");
			// No closing quote, so only the start of the text has to match.
			return TestGame.Screen().Contains("popup_Message_ctrl(Clone)/m_lblExplanation  \"" + Localization.Get("text_key_tutorial_msg_5"));
		}, 40));
		Page("/ui_stage_10100/", "text_key_tutorial_msg_5", 5);
		Assert.Contains(strStick + "Skill1/m_vTutorialFX  [fx_tutorial]", TestGame.Screen());
		Assert.DoesNotContain(strStick + "Skill1/m_vLock", TestGame.Screen());
	}

	// The first skill's button: the character plays the skill, whose clip runs the character's own cutscene till its end.
	[Fact]
	public void ASkillButtonPlaysTheCharactersSkill_ItsClipRunsTheCharactersCutscene()
	{
		OpenPrepare("stage-11", "StageEleven", 1001);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		const string strSkill = "/ui_stage_1001/m_vGameUIs/in_game_stick(Clone)/Skill1";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strSkill + "/"), 30));
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");	// the auto play an auto-exploration left on, off
		TM_CharacterCtrl vChar = Object.FindObjectOfType<TM_CharacterCtrl>();
		// The skill's cutscene hangs under the character's own transform.
		System.Func<bool> vCutscene = () => Object.FindObjectsOfType<CinemaDirector.Cutscene>().Any(vCut => vCut.transform.parent == vChar.transform);
		int iFrame = 0;	// pressed till the character, done with its entrance, takes it
		Assert.True(TestGame.RunUntil(() =>
		{
			if (++iFrame % 15 == 0) Program.Execute("press " + strSkill);
			return vCutscene();
		}, 10));
		Assert.Equal(10101, vChar.a_vActiveSkill.GetSKILLID());	// the berserker's first skill
		Assert.True(TestGame.RunUntil(() => !vCutscene(), 5));
	}

	// The tutorial's message page with the text, turned with its next button.
	static void Page(string strScene, string strKEY, float fSeconds)
	{
		string strPage = strScene + "m_vPopupUIs/popup_Message_ctrl(Clone)/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strPage + "m_lblExplanation  \"" + Localization.Get(strKEY) + "\""), fSeconds));
		Program.Execute("touch " + strPage + "btn_next");
	}

	// Auto-exploration: the stage is played by itself and started again from the stage select, an adventure point
	// each time, until it is stopped in a result window; the stage select then shows the totals, the gold and EXP
	// the server paid for the rounds.
	[Fact]
	public void AutoExplorationRepeatsTheStageUntilStopped_ThenShowsItsTotals()
	{
		OpenPrepare("stage-9", "StageNine", 1001);
		TM_GameServer.Account vAcc = Account("stage-9");
		long lGold = vAcc.m_dicResources[(int)TM_ResourceType.gold], lEXP = vAcc.Char(vAcc.m_btSlotIndex).L("EXP");
		Program.Execute("touch " + m_strPrepare + "Explore_Continuing");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		// This is the stage select between rounds, its countdown at one second. Again only the
		// start of the label is matched.
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strStage + "m_vConsecutivelyTimeLabel  \"" + string.Format(Localization.Get("text_key_seconds"), 1)), 40));
		Assert.Contains(m_strStage + "m_vRootUI/m_vTopMenu/m_vAPText  \"29/30\"", TestGame.Screen());
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strDeath + "m_vConsecutivelyObject/btn_cancel"), 40));
		// The second round's start takes the second adventure point: 30, 29, 28.
		Assert.True(TestGame.RunUntil(() => Account("stage-9").m_dicResources[(int)TM_ResourceType.adv_point] == 28, 40));
		// the second round's window shows the gold the server paid for the first, the same clear
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strDeath + "gold  \"" + (vAcc.m_dicResources[(int)TM_ResourceType.gold] - lGold) + "\""), 5));

		Program.Execute("touch " + m_strDeath + "m_vConsecutivelyObject/btn_cancel");
		const string strBox = "/ui_stage_1001/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_ask_cancel_consecutively") + "\""), 5));
		// In this box btn0 confirms stopping the auto-exploration.
		Program.Execute("touch " + strBox + "TwoButton/btn0");
		Program.Execute("touch " + m_strDeath + "success_btt_go_lobby");
		const string strTotals = m_strStage + "m_vPopupUIs/popup_continuity_result_info(Clone)/";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strTotals + "m_vResultGoldLabel"), 30));
		// Two rounds, two perfect clears.
		Assert.Equal(2, vAcc.m_vSTAGEs.Single(v => v.L("Stage ID") == 1001).L("Perfect"));
		// The totals must equal the gold the server added since the start.
		Assert.Contains(strTotals + "m_vResultGoldLabel  \"" + string.Format(Localization.Get("text_key_ui_format_gain_gold"), vAcc.m_dicResources[(int)TM_ResourceType.gold] - lGold) + "\"", TestGame.Screen());
		Assert.Contains(strTotals + "m_vResultExpLabel  \"" + string.Format(Localization.Get("text_key_ui_format_gain_exp"), vAcc.Char(vAcc.m_btSlotIndex).L("EXP") - lEXP) + "\"", TestGame.Screen());
	}

	[Fact]
	public void AStageStartIsRefused_BeforeThePreviousStageIsCleared_AndWithoutAdventurePoints()
	{
		// 1002 before 1001 is cleared: the prepare window refuses it
		OpenPrepare("stage-2", "StageTwo", 1002);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strMessage + Localization.Get("text_key_previous_stage_noclear") + "\""), 10));

		// 1001 with no adventure point left on the server: the server refuses it and the game says so
		OpenPrepare("stage-3", "StageThree", 1001);
		// The point is taken away on the server after the window opened, so only the server's
		// check can refuse the start.
		Account("stage-3").m_dicResources[(int)TM_ResourceType.adv_point] = 0;
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strMessage + Localization.Get("text_key_error_advpoint_shortage") + "\""), 10));
		// No stage scene is loaded after the refusal.
		Assert.Null(Object.FindObjectOfType<TM_PlayUI>());
	}

	// The joystick dragged up: the character runs forward while the finger stays down, and stops when it is lifted.
	[Fact]
	public void TheJoystickWalksTheCharacterWhileHeld()
	{
		OpenPrepare("stage-12", "StageTwelve", 1001);
		Program.Execute("touch " + m_strPrepare + "Explore_Basic");
		const string strStick = "/ui_stage_1001/m_vGameUIs/in_game_stick(Clone)";
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strStick + "/Attack/"), 30));
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");	// the auto play an auto-exploration left on, off
		Transform vChar = Object.FindObjectOfType<TM_CharacterCtrl>().transform;
		Vector3 vFrom = vChar.position;
		Program.Execute("drag " + strStick + " 0 50");
		Assert.True(TestGame.RunUntil(() => vChar.position.z - vFrom.z > 2f, 10f));	// once its entrance is played
		Program.Execute("release " + strStick);
		// Two frames let the release reach the character before the new start point is taken.
		EngineLoop.RunFrames(2);
		vFrom = vChar.position;
		// This condition never holds, so exactly one second of frames runs.
		EngineLoop.RunUntil(() => false, 1f);
		Assert.True((vChar.position - vFrom).magnitude < 0.5f);	// running, it would cover 3.5
	}
}
