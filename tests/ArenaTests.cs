// The 1v1 arena as the Player joins it: the town's arena NPC opens the prepare popup (record and ranks), a start
// with a key waits for an opponent and, the wait over, fights a bot made from another account's character in the
// arena stage; the result counts the points. The start's refusals.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Sharing the CSession collection, xUnit runs these tests one at a time with the collection's
/// other tests, never beside them; all of them drive the one TestGame client and its server.
/// </summary>
[Collection("CSession")]
public class ArenaTests
{
	/// <summary>
	/// A screen line is a path, two spaces, then the quoted text. The popup's children are found by
	/// appending their names to this prefix.
	/// </summary>
	const string m_strPopup = "/ui_castle_town01/arena_prepare_popup(Clone)/";

	/// <summary>
	/// Reads the server's own state directly, so the checks see what the server holds, not what the
	/// client shows.
	/// </summary>
	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// The arena NPC's popup for the account, another account in the town before it (the bot's character).
	static void OpenArena(string strUser, string strNick)
	{
		// The "-bot" account enters first, so the server already holds another account's character
		// when this account starts. Each test passes its own ids, so accounts never collide on the
		// shared server.
		TestGame.EnterTown(strUser + "-bot", strNick + "Bot");
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("call TM_SquareUI.ArenaPrepareBegin");
		// A record of "0W 0L" shows a fresh arena record.
		Assert.True(TestGame.Shows(m_strPopup + "RecordValue  \"0W 0L\""));
	}

	[Fact]
	public void AStartWithAKeyFightsABotOfAnotherAccount_TheResultCountsThePoints()
	{
		OpenArena("arena-1", "ArenaOne");
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strPopup + "TierName  \"Bronze\"", strScreen);
		// the rank rows (every account's character, by points): its own among them
		string strRow = strScreen.Split('\n').First(l => l.Contains("/NickName  \"ArenaOne\"")).Split("/NickName")[0];
		Assert.StartsWith(m_strPopup + "m_vArenaRankListParentTransform/ui_item_arena_rank(Clone)", strRow);
		Assert.Contains(strRow + "/Score  \"0 pts 0W 0L\"", strScreen);

		Program.Execute("touch " + m_strPopup + "btn_key");
		// btn_cancel showing means the character is waiting for an opponent.
		Assert.True(TestGame.Shows(m_strPopup + "btn_cancel"));
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_arena", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// the bot: another account's character, the enemy
		System.Func<TM_CharacterCtrl> vBot = () => Object.FindObjectsOfType<TM_CharacterCtrl>().FirstOrDefault(c => c.a_eRelationType == TM_RelationType.enemy);
		Assert.True(TestGame.RunUntil(() => vBot() != null, 10));
		Assert.NotEqual("ArenaOne", vBot().a_strNickName);
		Assert.NotNull(TestGame.a_vServer.a_vState.FindByNick(vBot().a_strNickName));
		// with that character's gear and skills
		Assert.Contains(vBot().a_vCharacterDB.a_vGEARs, g => g != null);
		Assert.NotEmpty(vBot().a_vCharacterDB.a_dicSKILLs);
		// Each start takes one key: 4 after this start, 3 after the retry below.
		Assert.Equal(4, Account("arena-1").m_dicResources[(int)TM_ResourceType.arena_key]);

		// the bot let down to 1 HP, the attack button pressed until the result
		vBot().a_iHP = 1;
		const string strResult = "/ui_stage_arena/m_vPopupUIs/result_window(Clone)/";
		Assert.True(Fight("ui_stage_arena", "arena_win_text"));
		// the win's points (the key's 10) on top of the 0 held, the fame twice the key's 20
		string strScreen2 = TestGame.Screen();
		Assert.Contains(strResult + "arena_successive_win_score_title/arena_successive_win_score_value  \"10\"", strScreen2);
		Assert.Contains(strResult + "arena_reward_honor_point_title/arena_reward_honor_value  \"40\"", strScreen2);
		TM_GameServer.ArenaRecord vRecord = TestGame.a_vServer.a_vState.Arena(Account("arena-1").m_lSerialNO);
		// (points, wins, losses, streak): one win worth 10 points, a streak of 1.
		Assert.Equal((10, 1, 0, 1), (vRecord.m_iPoint, vRecord.m_iWin, vRecord.m_iLoss, vRecord.m_iStreak));
		Assert.Equal(40, Account("arena-1").m_dicResources[(int)TM_ResourceType.fame]);

		// the retry: another key for the arena stage again, against a bot; its result's exit goes back to the town
		Program.Execute("touch " + strResult + "arena_btt_retry_arena_enable");
		// The old result window must be gone as well, so the bot found next belongs to the new
		// fight, not the first one.
		Assert.True(TestGame.RunUntil(() => Account("arena-1").m_dicResources[(int)TM_ResourceType.arena_key] == 3 && vBot() != null && !TestGame.Screen().Contains(strResult), 30));
		vBot().a_iHP = 1;
		Assert.True(Fight("ui_stage_arena", "arena_win_text"));
		Program.Execute("touch " + strResult + "arena_btt_exit");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
	}

	// The weekly reward: the league's ten grades with their gold or odin; a rank row's detail: that character's profile,
	// where its duel fights a bot of it.
	[Fact]
	public void TheWeeklyRewardShowsTheLeaguesGrades_ARankRowsDetailShowsThatCharacter_ItsDuelFightsABotOfIt()
	{
		OpenArena("arena-6", "ArenaSix");
		// "1,000" is written with a thousands separator, as the reward rows below are.
		Assert.Contains(m_strPopup + "RewardValue  \"1,000\"", TestGame.Screen());
		Program.Execute("touch " + m_strPopup + "btn_weekly_reward");
		const string strReward = "/ui_castle_town01/m_vPopupUIs/popup_arena_reward(Clone)/";
		Assert.True(TestGame.Shows(strReward + "BasicTitleName  \"Bronze\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strReward + "BasicRewardValue01  \"30\"", strScreen);
		Assert.Contains(strReward + "BasicRewardValue10  \"1,000\"", strScreen);
		Assert.Contains(strReward + "BasicRewardName01  \"Odin\"", strScreen);
		Assert.Contains(strReward + "BasicRewardName10  \"Gold\"", strScreen);
		Program.Execute("touch " + strReward + "btn_close");

		// The row of the bot account that OpenArena brought in.
		string strRow = TestGame.Screen().Split('\n').First(l => l.Contains("/NickName  \"ArenaSixBot\"")).Split("/NickName")[0];
		Program.Execute("touch " + strRow + "/btn_detail");
		Assert.True(TestGame.Shows("/ui_castle_town01/m_vTopMenu/m_vUserNameLabel  \"ArenaSixBot\""));
		// Opening the detail closes the prepare popup.
		Assert.DoesNotContain(m_strPopup, TestGame.Screen());

		// the profile's duel: against a bot of that character in the duel stage, won as the bot falls
		string strDuel = TestGame.Screen().Split('\n').First(l => l.Contains("/ArenaInvite  ")).Split("  ")[0];
		Program.Execute("touch " + strDuel);
		const string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_ask_battle_request") + "\""));
		Program.Execute("touch " + strBox + "TwoButton/btn0");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_duel", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		System.Func<TM_CharacterCtrl> vBot = () => Object.FindObjectsOfType<TM_CharacterCtrl>().FirstOrDefault(c => c.a_eRelationType == TM_RelationType.enemy);
		Assert.True(TestGame.RunUntil(() => vBot() != null, 10));
		Assert.Equal("ArenaSixBot", vBot().a_strNickName);
		vBot().a_iHP = 1;
		Assert.True(Fight("ui_stage_duel", "arena_win_text"));
	}

	// The attack button pressed until the result window shows the group.
	static bool Fight(string strStage, string strGroup)
	{
		string strAttack = "/" + strStage + "/m_vGameUIs/in_game_stick(Clone)/Attack", strResult = "/" + strStage + "/m_vPopupUIs/result_window(Clone)/";
		int iFrame = 0;
		return TestGame.RunUntil(() =>
		{
			string strNow = TestGame.Screen();
			// A press goes only on every 15th check, and only while the attack button shows and no
			// result window does.
			if (++iFrame % 15 == 0 && strNow.Contains(strAttack + "/") && !strNow.Contains(strResult)) Program.Execute("press " + strAttack);
			return strNow.Contains(strResult + strGroup);
		}, 40);
	}

	// Without a key the server refuses the start; with the odin start chosen and too little odin the popup sends to
	// the shop. Nothing is taken and the character does not wait. A wait is cancelled.
	[Fact]
	public void AStartIsRefused_WithoutAKey_AndWithTooLittleOdin_AWaitIsCancelled()
	{
		OpenArena("arena-2", "ArenaTwo");
		const string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		// The key is set to 0 on the server side, so the refusal comes from the server.
		Account("arena-2").m_dicResources[(int)TM_ResourceType.arena_key] = 0;
		Program.Execute("touch " + m_strPopup + "btn_key");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_need_key") + "\""));
		Program.Execute("touch " + strBox + "OneButton/btn0");

		Program.Execute("touch " + m_strPopup + "btn_premium");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_premium_battle_warning") + "\""));
		Program.Execute("touch " + strBox + "OneButton/btn0");
		Assert.True(TestGame.Shows(m_strPopup + "btn_odin"));
		Program.Execute("touch " + m_strPopup + "btn_odin");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_go_shop") + "\""));
		// btn1 of the go-shop box: the popup stays, as the next touch on btn_premium shows.
		Program.Execute("touch " + strBox + "TwoButton/btn1");
		Program.Execute("touch " + m_strPopup + "btn_premium");	// back to the key start
		Assert.True(TestGame.Shows(m_strPopup + "btn_key"));

		// Still the start's 10 odin: the refused odin start took nothing.
		Assert.Equal(10, Account("arena-2").m_dicResources[(int)TM_ResourceType.odin]);
		// An empty queue means the character never waited.
		Assert.Empty(TestGame.a_vServer.a_vState.m_vArenaQueue);

		// with a key the start waits; the wait cancelled, the character waits no more and keeps its key
		Account("arena-2").m_dicResources[(int)TM_ResourceType.arena_key] = 1;
		Program.Execute("touch " + m_strPopup + "btn_key");
		Assert.True(TestGame.Shows(m_strPopup + "btn_cancel"));
		Assert.Contains(Account("arena-2").m_lSerialNO, TestGame.a_vServer.a_vState.m_vArenaQueue);
		Program.Execute("touch " + m_strPopup + "btn_cancel");
		Assert.True(TestGame.Shows(m_strPopup + "btn_key"));
		Assert.DoesNotContain(m_strPopup + "btn_cancel", TestGame.Screen());
		Assert.Empty(TestGame.a_vServer.a_vState.m_vArenaQueue);
		// A cancelled wait takes no key. The key is paid only once a fight starts, as MatchTwo's 4
		// and 4 show.
		Assert.Equal(1, Account("arena-2").m_dicResources[(int)TM_ResourceType.arena_key]);
	}

	// The arena's first with points stands as the town's statue with its nick, at its own place: a touch on the champion
	// itself at the start shows its profile; the statue's window (a touch on the statue) gives the blessing, a damage buff
	// shown in the top menu, once per the reset time: opened again, it offers only the warning.
	[Fact]
	public void TheChampionsStatueShowsItsNick_ItsWindowGivesTheBuffOncePerResetTime()
	{
		using OtherPlayer vOther = new OtherPlayer("arena-champ");
		vOther.EnterTown("ArenaChamp");
		// 1000 points make this account the arena's first with points, so its character stands as
		// the statue.
		TestGame.a_vServer.a_vState.Arena(Account("arena-champ").m_lSerialNO).m_iPoint = 1000;
		TestGame.EnterTown("arena-3", "ArenaThree");
		Assert.True(TestGame.Shows("/in_game_dynamic_gauge_base(Clone)#2/m_vNameLabel  \"ArenaChamp\""));
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_ChampionSculptureCtrl>().GetComponentInChildren<TM_CharacterCtrl>() != null, 5));
		const string strTown = "/ui_castle_town01/";
		// This presses the champion's own character, not the statue, so its profile opens.
		Program.Execute("press " + strTown + "m_vUserRaycastCtrl " + strTown + "m_vRoot3D/char_berserker(Clone)#2");
		Assert.True(TestGame.Shows(strTown + "m_vTopMenu/m_vUserNameLabel  \"ArenaChamp\""));
		Program.Execute("touch " + strTown + "m_vTopMenu/UserInformationClose");

		const string strWindow = "/ui_castle_town01/m_vPopupUIs/popup_sculpture_explan(Clone)/";
		System.Action vTouchStatue = () => Program.Execute("press " + strTown + "m_vUserRaycastCtrl " + strTown + "m_vChampionCTRL");
		vTouchStatue();
		Assert.True(TestGame.Shows(strWindow + "increment  \"Damage +10%\""));
		Program.Execute("touch " + strWindow + "btn_can");
		// The blessing shows as a buff icon in the top menu and as a buff on the server's account.
		Assert.True(TestGame.Shows("/ui_castle_town01/m_vTopMenu/BuffUI/ui_buff_mgr(Clone)/m_vBuffMgrGrid/ui_item_buff(Clone)/m_vBuffIcon  [passiv_A_05]"));
		Assert.True(Account("arena-3").m_dicBuffs.ContainsKey((int)TM_BuffType.DamageUp));

		Program.Execute("touch " + strWindow + "btn_close");
		vTouchStatue();
		// Only the prefix is checked, so the seconds left (00:59:50 to 00:59:59) may tick while
		// the test runs.
		Assert.True(TestGame.Shows(strWindow + "refresh  \"Again in 00:59:5"));
		Assert.Contains(strWindow + "btn_cant", TestGame.Screen());
		// The trailing slash keeps this from matching btn_cant, whose name starts with btn_can.
		Assert.DoesNotContain(strWindow + "btn_can/", TestGame.Screen());
		Program.Execute("touch " + strWindow + "btn_cant");
		Assert.True(TestGame.Shows("/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_ui_arena_sculpture_buff_warning") + "\""));
	}

	// Two Players start with a key: the other's Player, waiting first, is paired with this one (CS_PVP_REQ/ACK to both),
	// both pay their key for the same fight and load the arena stage in one group on the two teams. Answers the other's character.
	static TM_CharacterCtrl MatchTwo(string strUser, string strNick, OtherPlayer vOther, string strOther, string strOtherNick)
	{
		TestGame.EnterTown(strUser, strNick);
		vOther.EnterTown(strOtherNick);
		vOther.Send("call TM_SquareUI.ArenaPrepareBegin");
		Assert.True(vOther.WaitFor(s => s.Contains(m_strPopup + "RecordValue  \"0W 0L\"")));
		Program.Execute("call TM_SquareUI.ArenaPrepareBegin");
		Assert.True(TestGame.Shows(m_strPopup + "RecordValue  \"0W 0L\""));
		vOther.Send("touch " + m_strPopup + "btn_key");
		// The other must be waiting before this one starts, so this start pairs with it.
		Assert.True(vOther.WaitFor(s => s.Contains(m_strPopup + "btn_cancel")));
		Program.Execute("touch " + m_strPopup + "btn_key");

		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_arena", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		Assert.True(vOther.WaitFor(s => s.Contains("[scene] ui_stage_arena")));
		// 4 and 4: each side paid one key for the same fight.
		Assert.Equal((4, 4), (Account(strUser).m_dicResources[(int)TM_ResourceType.arena_key], Account(strOther).m_dicResources[(int)TM_ResourceType.arena_key]));
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		// Both records carry one serial: both sides are in the same fight.
		Assert.Equal(vState.Arena(Account(strUser).m_lSerialNO).m_iSerial, vState.Arena(Account(strOther).m_lSerialNO).m_iSerial);
		// in one group, on the two teams: each sees the other as its enemy
		Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == strOtherNick && c.a_eRelationType == TM_RelationType.enemy), 30));
		Assert.NotEqual(Object.FindObjectsOfType<TM_CharacterCtrl>().First(c => c.a_strNickName == strOtherNick).a_vTeam, Object.FindObjectOfType<TM_PlayUI>().a_vMainChar.a_vTeam);
		return Object.FindObjectsOfType<TM_CharacterCtrl>().First(c => c.a_strNickName == strOtherNick);
	}

	// A give-up is a loss for one, a win for the other. The loser keeps the streak the loss broke for odin.
	[Fact]
	public void TwoPlayersStartingAreMatched_AGiveUpIsALossForOneAndAWinForTheOther_TheLoserKeepsItsStreakForOdin()
	{
		using OtherPlayer vOther = new OtherPlayer("arena-5");
		MatchTwo("arena-4", "ArenaFour", vOther, "arena-5", "ArenaFive");
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;

		// the first gives up: its loss and the other's win
		const string strResult = "/ui_stage_arena/m_vPopupUIs/result_window(Clone)/";
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_GamePanelCtrl>() != null, 30));
		// A streak of 3 is set before the give-up, so the loss has a streak to break.
		vState.Arena(Account("arena-4").m_lSerialNO).m_iStreak = 3;
		// Leaving the arena scene is the give-up.
		Program.Execute("call TM_GamePanelCtrl.OnExitArenaScene");
		Assert.True(TestGame.Shows(strResult + "arena_lose_text"));
		Assert.True(vOther.WaitFor(s => s.Contains(strResult + "arena_win_text")));
		TM_GameServer.ArenaRecord vLoser = vState.Arena(Account("arena-4").m_lSerialNO), vWinner = vState.Arena(Account("arena-5").m_lSerialNO);
		Assert.Equal((0, 0, 1), (vLoser.m_iPoint, vLoser.m_iWin, vLoser.m_iLoss));
		Assert.Equal((10, 1, 0), (vWinner.m_iPoint, vWinner.m_iWin, vWinner.m_iLoss));

		// too little odin first (the start's 10): refused
		Program.Execute("touch " + strResult + "arena_btt_continue_successive_win_enable");
		const string strBox = "/ui_stage_arena/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_error_odin_shortage") + "\""));
		Program.Execute("touch " + strBox + "OneButton/btn0");
		// A refused restore leaves the broken streak at 0.
		Assert.Equal(0, vLoser.m_iStreak);
		Account("arena-4").m_dicResources[(int)TM_ResourceType.odin] = 150;
		Program.Execute("touch " + strResult + "arena_btt_continue_successive_win_enable");
		Assert.True(TestGame.Shows(strResult + "arena_successive_restore_title  \"3 wins in a row kept\""));
		// The restore cost 100 odin: 150 - 100 = 50 left, with the streak back at 3.
		Assert.Equal((3, 50), (vLoser.m_iStreak, Account("arena-4").m_dicResources[(int)TM_ResourceType.odin]));
	}

	// A raid's partner bot fallen: its revival button brings it back for odin; with too little odin left the server refuses.
	[Fact]
	public void AFallenRaidPartnerIsRevivedForOdin_ThenRefusedWithTooLittle()
	{
		TestGame.EnterTown("arena-7", "ArenaSeven");
		Account("arena-7").m_dicResources[(int)TM_ResourceType.odin] = 150;
		TestGame.EnterTown("arena-7", "ArenaSeven");
		// the raid as its party's start loads it: two helpers as the partner bots
		TM_ResMGR.a_inst.ClearBOTs();
		foreach (string strNick in new[] { "HelperA", "HelperB" })
			TM_ResMGR.a_inst.AddBOT(new TM_GearItem[0], new TM_CharSkillBase[0], 0, TM_ClassType.burster, strNick, Vector3.zero, Vector3.zero, TM_RelationType.alliance, 12f);
		TM_StageCtrl vRaid = new GameObject("raid").AddComponent<TM_StageCtrl>();
		vRaid.a_iStageID = 5010001;
		vRaid.LoadScene();
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>()?.GetBotChar(0) != null, 30));
		TM_CharacterCtrl vBot = Object.FindObjectOfType<TM_PlayUI>().GetBotChar(0);

		const string strRevival = "/ui_stage_raid/m_vGameUIs/in_game_panel(Clone)/revival_bot0";
		// At 0 HP the bot counts as fallen, and its revival button shows.
		vBot.a_iHP = 0;
		Assert.True(TestGame.Shows(strRevival));
		Program.Execute("touch " + strRevival);
		Assert.True(TestGame.RunUntil(() => vBot.a_iHP > 0 && !TestGame.Screen().Contains(strRevival), 10));
		// One revival cost 100 odin: 150 - 100 = 50.
		Assert.Equal(50, Account("arena-7").m_dicResources[(int)TM_ResourceType.odin]);
		// fallen again, with 50 left: refused
		vBot.a_iHP = 0;
		Assert.True(TestGame.Shows(strRevival));
		Program.Execute("touch " + strRevival);
		Assert.True(TestGame.Shows("/ui_stage_raid/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_error_odin_shortage") + "\""));
		// The refused revival took nothing.
		Assert.Equal(50, Account("arena-7").m_dicResources[(int)TM_ResourceType.odin]);
	}

	// A real-time duel invitation from one Player in the town to another (the duel action of its profile): the inviter waits with the countdown, the
	// other sees the invitation with the inviter's nick and declines it: both are told so; invited again, it accepts and
	// both load the duel stage in one group on the two teams and fight to a result; back in the town each is in a town room with the other.
	[Fact]
	public void ADuelInvitationIsDeclinedOnce_AndAcceptedOnce_ThenBothLoadTheDuelStage()
	{
		TestGame.EnterTown("duel-1", "DuelOne");
		using OtherPlayer vOther = new OtherPlayer("duel-2");
		vOther.EnterTown("DuelTwo");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == "DuelTwo"), 30));
		Assert.True(vOther.WaitFor(s => s.Contains("/m_vNameLabel  \"DuelOne\"")));

		// the other's character touched: its profile's real-time duel action, confirmed, invites it
		((TM_SquareUI)TM_UIBase.a_vCurrentUI).CallUserinfoFunc(Object.FindObjectsOfType<TM_CharacterCtrl>().First(c => c.a_strNickName == "DuelTwo"));
		Assert.True(TestGame.Shows("/ui_castle_town01/m_vTopMenu/m_vUserNameLabel  \"DuelTwo\""));
		Program.Execute("touch " + TestGame.Screen().Split('\n').First(l => l.Contains("/DuelPvp  ")).Split("  ")[0]);
		const string strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_realtime_ask") + "\""));
		Program.Execute("touch " + strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_realtime_duel_waiting") + "\""));
		Assert.True(TestGame.Shows(strBox + "m_vRTDuelTimeLabel  \""));
		Assert.True(vOther.WaitFor(s => s.Contains("/ui_castle_town01/m_vRTDuelnviteMSGLabel  \"DuelOne challenges you to a duel.\"")));
		vOther.Send("touch /ui_castle_town01/m_vRTDuelInviteMSG/decline");
		Assert.True(TestGame.Shows(strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_realtime_deny") + "\""));
		// Once the refusal shows, the waiting box with its countdown is gone.
		Assert.DoesNotContain(Localization.Get("text_key_realtime_duel_waiting"), TestGame.Screen());
		Program.Execute("touch " + strBox + "OneButton/btn0");
		// The other client closes its own box too, so both towns are free for the next invitation.
		vOther.Send("touch " + strBox + "OneButton/btn0");

		// invited again and accepted: both load the duel stage
		Program.Execute("call TM_TopMenuCtrl.SendCS_RTDuel_Invite " + Account("duel-2").m_lSerialNO);
		Assert.True(vOther.WaitFor(s => s.Contains("/ui_castle_town01/m_vRTDuelInviteMSG/accept")));
		vOther.Send("touch /ui_castle_town01/m_vRTDuelInviteMSG/accept");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_duel", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		Assert.True(vOther.WaitFor(s => s.Contains("[scene] ui_stage_duel")));
		// in one group on the two teams: they fight to a win for the one, a loss for the other
		Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == "DuelTwo" && c.a_eRelationType == TM_RelationType.enemy), 30));
		Assert.True(Fight("ui_stage_duel", "arena_win_text"));
		Assert.True(vOther.WaitFor(s => s.Contains("/ui_stage_duel/m_vPopupUIs/result_window(Clone)/arena_lose_text")));

		// the result's go-lobby and exit: both log in to a town room again, each sees the other there
		const string strChannel = "/ui_castle_town01/m_vTopMenu/Channel  \"Channel ";
		Program.Execute("touch /ui_stage_duel/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
		vOther.Send("touch /ui_stage_duel/m_vPopupUIs/result_window(Clone)/pause_btt_exit");
		// Both back in the town, in a channel, and each sees the other's character.
		Assert.True(TestGame.RunUntil(() => TestGame.InTown() && TestGame.Screen().Contains(strChannel) && Object.FindObjectsOfType<TM_CharacterCtrl>().Any(c => c.a_strNickName == "DuelTwo"), 30));
		Assert.True(vOther.WaitFor(s => s.Contains(strChannel) && s.Split('\n').Any(l => l.StartsWith("/ui_castle_town01/") && l.Contains("/m_vNameLabel  \"DuelOne\""))));
	}

	// Two matched Players fight: each press of the attack button that hits is worked out by the attacker's client on its
	// copy of the other and goes through the group (CS_DEFENDLIST_REQ/ACK) to both: the other's health falls until it
	// dies, a win for the one, a loss for the other.
	[Fact]
	public void TwoMatchedPlayersFight_TheAttackButtonsHitsLowerTheOthersHealthUntilItDies_AWinForOneALossForTheOther()
	{
		using OtherPlayer vOther = new OtherPlayer("arena-9");
		TM_CharacterCtrl vEnemy = MatchTwo("arena-8", "ArenaEight", vOther, "arena-9", "ArenaNine");
		// The enemy's HP is left as loaded, so only the attack button's hits can bring it to 0.
		Assert.True(vEnemy.a_iHP > 0);
		Assert.True(Fight("ui_stage_arena", "arena_win_text"));
		Assert.Equal(0, vEnemy.a_iHP);
		Assert.True(vOther.WaitFor(s => s.Contains("/ui_stage_arena/m_vPopupUIs/result_window(Clone)/arena_lose_text")));
		TM_GameServer.GameState vState = TestGame.a_vServer.a_vState;
		TM_GameServer.ArenaRecord vWinner = vState.Arena(Account("arena-8").m_lSerialNO), vLoser = vState.Arena(Account("arena-9").m_lSerialNO);
		Assert.Equal((10, 1, 0), (vWinner.m_iPoint, vWinner.m_iWin, vWinner.m_iLoss));
		Assert.Equal((0, 0, 1), (vLoser.m_iPoint, vLoser.m_iWin, vLoser.m_iLoss));
	}
}
