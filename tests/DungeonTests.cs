// The dungeons as the Player joins them: the daily dungeon from the town's NPC popup, started with its key, played
// to its result and its stones; its refusal without a key and odin. The sweep of a cleared stage with boosts. The
// Tower of Kaya's floors. The subjugation's maps, played and left, and a death's gold debuff. The raid's popup, its
// party of a helper and a friend, played to its reward.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so only one test at a time drives the
/// shared game and server.
/// </summary>
[Collection("CSession")]
public class DungeonTests
{
	const string m_strDaily = "/ui_castle_town01/day_dungeon_prepare_popup(Clone)/";

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// The town's daily dungeon NPC: today's boss, its stones and the cost of one key; the key starts the dungeon stage,
	// played with the attack button to its result, which shows the stones; back in the town (the popup open again)
	// the server has paid them.
	[Fact]
	public void TheDailyDungeonStartsWithAKey_ItsStagePlayedToTheResultPaysItsStones()
	{
		TestGame.EnterTown("dungeon-1", "DungeonOne");
		// The popup is opened by call rather than by reaching the NPC.
		Program.Execute("call TM_SquareUI.DayDungeonPrepareBegin");
		Assert.True(TestGame.Shows(m_strDaily + "m_vInsertCostLabel  \"x1\""));
		string strScreen = TestGame.Screen();
		// The boss follows a five-element cycle, one element per day. A day count of 7 gives 7 % 5
		// = 2, Thunder, and the popup must show the same rotation.
		int iElement = (int)(System.DateTime.Now - new System.DateTime(2016, 1, 1)).TotalDays % 5;
		string strElement = new[] { "Fire", "Ice", "Thunder", "Poison", "Dark" }[iElement];
		Assert.Contains(m_strDaily + "m_vSelectBossNameLabel  \"" + strElement + " King\"", strScreen);
		Assert.Contains(m_strDaily + "m_vRewardMagnificationLabel  \"2~4\"", strScreen);

		// This relies on the halcon resources following fire_halcon in the order of the element
		// list.
		int iStone = (int)TM_ResourceType.fire_halcon + iElement;
		// A new account may have no stones entry yet, which counts as 0.
		long lStones = Account("dungeon-1").m_dicResources.GetValueOrDefault(iStone);
		Program.Execute("touch " + m_strDaily + "m_vInsertButton");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		// The "x1" label and this 0 show the account's one key was taken at the start.
		Assert.Equal(0, Account("dungeon-1").m_dicResources[(int)TM_ResourceType.daily_key]);

		const string strResult = "/ui_stage_daily/m_vPopupUIs/result_window(Clone)/";
		Assert.True(TestGame.PlayToResult("ui_stage_daily"));
		strScreen = TestGame.Screen();
		Assert.Contains(strResult + "ui_material_item_small(Clone)/m_vName  \"" + strElement + " Halcon\"", strScreen);
		// The count is the quoted text of the single material row.
		string strCount = strScreen.Split('\n').Single(l => l.StartsWith(strResult + "ui_material_item_small(Clone)/m_vCount")).Split('"')[1];

		Program.Execute("touch " + strResult + "success_btt_go_lobby");
		Assert.True(TestGame.Shows(m_strDaily + "m_vInsertCostLabel"));
		// The server's gain must equal the window's "xN". It is read back in the town, after
		// leaving the result.
		Assert.Equal("x" + (Account("dungeon-1").m_dicResources[iStone] - lStones), strCount);
		// Single holds because the new account has no other stage row.
		Assert.Equal(1, Account("dungeon-1").m_vSTAGEs.Single().L("Perfect"));
	}

	const string m_strBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";

	// Without a key the dungeon costs odin (the rate's cost and the reward's price, as shown): with less than both the
	// game sends to the odin shop; with enough it asks, then the start takes the odin.
	[Fact]
	public void WithoutAKeyTheDailyDungeonCostsOdin_TooLittleOdinSendsToTheShop()
	{
		TestGame.EnterTown("dungeon-2", "DungeonTwo");
		// The server's values change before the second EnterTown, which loads them into the
		// client.
		Account("dungeon-2").m_dicResources[(int)TM_ResourceType.daily_key] = 0;
		Account("dungeon-2").m_dicResources[(int)TM_ResourceType.odin] = 9;	// the rate's cost (5), not the reward's price with it
		TestGame.EnterTown("dungeon-2", "DungeonTwo");
		Program.Execute("call TM_SquareUI.DayDungeonPrepareBegin");
		// x10 is the rate's 5 plus the reward's 5, the same numbers as the ask message below.
		Assert.True(TestGame.Shows(m_strDaily + "m_vInsertCostLabel  \"x10\""));
		Program.Execute("touch " + m_strDaily + "m_vInsertButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_go_shop") + "\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains("/ui_scene_shop/"), 30));

		// This is exactly the 10 the start costs, so 0 remains.
		Account("dungeon-2").m_dicResources[(int)TM_ResourceType.odin] = 10;
		TestGame.EnterTown("dungeon-2", "DungeonTwo");
		Program.Execute("call TM_SquareUI.DayDungeonPrepareBegin");
		Program.Execute("touch " + m_strDaily + "m_vInsertButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_ui_daydungeon_ask"), 5, 5, 10) + "\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal(0, Account("dungeon-2").m_dicResources[(int)TM_ResourceType.odin]);
	}

	const string m_strPrepare = "/ui_scene_stage/m_vRootUI/m_vPrepareWindow/";

	// Stage 1001 cleared Perfect on the server, the town's stage button, then the stage's button: its prepare window.
	static void OpenClearedStage(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		TM_GameServer.Account vAcc = Account(strUser);
		vAcc.m_vSTAGEs.Add(new TM_GameServer.Row { ["Slot Index"] = vAcc.m_btSlotIndex.ToString(), ["Stage ID"] = "1001", ["Perfect"] = "1", ["Good"] = "0", ["NotBad"] = "0", ["Failed"] = "0" });
		// Two boosts are set here, loaded by the next EnterTown.
		vAcc.m_dicResources[(int)TM_ResourceType.gold_boost] = 2;
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/btn_stage");
		string strButton = "/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1001";
		Assert.True(TestGame.Shows(strButton));
		Program.Execute("touch " + strButton);
		Assert.True(TestGame.Shows(m_strPrepare + "boost_Gold"));
	}

	// A sweep of three runs with the gold boost on (two boosts left): a row per run, the first two with the boost's
	// gold; the gold and EXP counted up and paid as shown, the boosts and three tickets used.
	[Fact]
	public void AClearedStageIsSweptThreeTimesWithAGoldBoost_ARowPerRunAndTheBoostsAndTicketsUsed()
	{
		OpenClearedStage("dungeon-3", "DungeonThree");
		TM_GameServer.Account vAcc = Account("dungeon-3");
		long lGold = vAcc.m_dicResources[(int)TM_ResourceType.gold], lEXP = vAcc.Char(vAcc.m_btSlotIndex).L("EXP");
		// A new account shows five sweep tickets, and three runs leave two.
		Assert.Contains(m_strPrepare + "boost_Gold/m_vBoostQuantitys  \"2\"", TestGame.Screen());
		Assert.Contains(m_strPrepare + "Suppression_count  \"x 5\"", TestGame.Screen());
		Program.Execute("touch " + m_strPrepare + "boost_Gold");
		Program.Execute("touch " + m_strPrepare + "sweep_3");
		const string strRows = m_strPrepare + "m_vSuppressResult/m_vGrid/ui_item_suppress(Clone)";
		// Rows are named "(Clone)", "(Clone)#2" and "(Clone)#3", so the third row's text shows the
		// grid is complete.
		Assert.True(TestGame.Shows(strRows + "#3/RepeatCount  \"Run 3\""));
		// 450 = 3 × 100 + 2 × 75, because the boost pays on the first two runs only, once for each
		// boost held.
		Assert.True(TestGame.Shows(m_strPrepare + "m_vSuppressResult/m_vResultGold  \"Gold +450\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strRows + "/Gold  \"100 (+75)\"", strScreen);
		Assert.Contains(strRows + "#2/Gold  \"100 (+75)\"", strScreen);
		Assert.Contains(strRows + "#3/Gold  \"100\"", strScreen);
		// 150 = 3 × 50, one run's EXP, as the single run in the next test shows.
		Assert.Contains(m_strPrepare + "m_vSuppressResult/m_vResultExp  \"150 EXP\"", strScreen);
		Assert.Contains(m_strPrepare + "boost_Gold/m_vBoostQuantitys  \"0\"", strScreen);
		Assert.Contains(m_strPrepare + "Suppression_count  \"x 2\"", strScreen);
		Assert.Equal(2, Account("dungeon-3").m_dicResources[(int)TM_ResourceType.suppress_boost]);
		Assert.Equal(0, Account("dungeon-3").m_dicResources[(int)TM_ResourceType.gold_boost]);
		// Each swept run counts as a Perfect, so 1 + 3 = 4.
		Assert.Equal(4, Account("dungeon-3").m_vSTAGEs.Single(v => v["Stage ID"] == "1001").L("Perfect"));
		// vAcc is the server's own object, read again after the sweep.
		Assert.Equal(lGold + 450, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		Assert.Equal(lEXP + 150, vAcc.Char(vAcc.m_btSlotIndex).L("EXP"));
	}

	// Three runs with two tickets left on the server: it refuses the sweep and the game says so. One run with the
	// gold boost goes: its gold and EXP counted up and paid as shown.
	[Fact]
	public void ASweepIsRefusedWithTooFewTickets_OneRunGoesAndPaysAsShown()
	{
		OpenClearedStage("dungeon-4", "DungeonFour");
		TM_GameServer.Account vAcc = Account("dungeon-4");
		// The tickets are set on the server only, without EnterTown, so the client still offers
		// the sweep and the server refuses it.
		vAcc.m_dicResources[(int)TM_ResourceType.suppress_boost] = 2;
		Program.Execute("touch " + m_strPrepare + "sweep_3");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"" + Localization.Get("text_key_error_suppressboost_shortage") + "\""));
		// The refused sweep adds no Perfect.
		Assert.Equal(1, Account("dungeon-4").m_vSTAGEs.Single(v => v["Stage ID"] == "1001").L("Perfect"));

		long lGold = vAcc.m_dicResources[(int)TM_ResourceType.gold], lEXP = vAcc.Char(vAcc.m_btSlotIndex).L("EXP");
		Program.Execute("touch /ui_scene_stage/m_vPopupUIs/popup_msgbox(Clone)/OneButton/btn0");
		EngineLoop.RunFrames(5);	// the refused start's call ends
		Program.Execute("touch " + m_strPrepare + "boost_Gold");
		Program.Execute("touch " + m_strPrepare + "sweep_1");
		// 175 = 100 + 75, the boost paying on the one run.
		Assert.True(TestGame.Shows(m_strPrepare + "m_vSuppressResult/m_vResultGold  \"Gold +175\""));
		Assert.Contains(m_strPrepare + "m_vSuppressResult/m_vResultExp  \"50 EXP\"", TestGame.Screen());
		Assert.Equal(lGold + 175, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		Assert.Equal(lEXP + 50, vAcc.Char(vAcc.m_btSlotIndex).L("EXP"));
	}

	const string m_strKaya = "/ui_castle_town01/tower_of_kaya_prepare_popup(Clone)/";

	// A new account's tower: floor 1 open, the floors above locked; its key starts floor 1, played to its result with
	// the first clear's odin; back in the town floor 2 is open and counts as the next. Without a key the game asks for
	// one; with a key, a floor above the next is refused.
	[Fact]
	public void TheTowerOfKayasFirstFloorIsPlayedWithAKey_ThenTheSecondFloorOpens()
	{
		const string strFloors = m_strKaya + "m_vGrid/ui_kaya_stage_item(Clone)";	// floor 3, then #2 floor 2 and #3 floor 1
		TestGame.EnterTown("dungeon-5", "DungeonFive");
		Program.Execute("call TM_SquareUI.KayaPrepareBegin");
		Assert.True(TestGame.Shows(m_strKaya + "m_vStageTopClearFloor  \"Top floor 0\""));
		string strScreen = TestGame.Screen();
		// Row #2 is floor 2, which is locked, and row #3 is floor 1, which is open.
		Assert.Contains(strFloors + "#2/lock  [icon_lock]", strScreen);
		Assert.DoesNotContain(strFloors + "#3/lock", strScreen);
		// Floor 1's first clear pays 5 odin.
		Assert.Contains(m_strKaya + "reward_count_second  \"5\"", strScreen);

		Program.Execute("touch " + m_strKaya + "m_vInsertButton");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal(0, Account("dungeon-5").m_dicResources[(int)TM_ResourceType.kaya_key]);
		const string strResult = "/ui_stage_kaya/m_vPopupUIs/result_window(Clone)/";
		Assert.True(TestGame.PlayToResult("ui_stage_kaya"));
		Assert.Contains(strResult + "m_vItemGrid/ui_material_item_kaya(Clone)/m_vName  \"Odin\"", TestGame.Screen());
		Assert.Contains(strResult + "m_vItemGrid/ui_material_item_kaya(Clone)/m_vCount  \"5\"", TestGame.Screen());
		Program.Execute("touch " + strResult + "success_btt_go_lobby");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
		// 15 is the account's odin before the run plus the 5 shown.
		Assert.Equal(15, Account("dungeon-5").m_dicResources[(int)TM_ResourceType.odin]);
		Program.Execute("call TM_SquareUI.KayaPrepareBegin");
		Assert.True(TestGame.Shows(m_strKaya + "m_vStageTopClearFloor  \"Top floor 1\""));
		strScreen = TestGame.Screen();
		Assert.DoesNotContain(strFloors + "#2/lock", strScreen);
		// The unsuffixed row is floor 3, which is still locked.
		Assert.Contains(strFloors + "/lock  [icon_lock]", strScreen);
		Assert.Contains(m_strKaya + "reward_count_second  \"10\"", strScreen);	// floor 2's first clear

		Program.Execute("touch " + m_strKaya + "m_vInsertButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_need_key") + "\""));
		// One key is set on the server, loaded by the next EnterTown.
		Account("dungeon-5").m_dicResources[(int)TM_ResourceType.kaya_key] = 1;
		TestGame.EnterTown("dungeon-5", "DungeonFive");
		Program.Execute("call TM_SquareUI.KayaPrepareBegin");
		// Floor 3 is chosen while floor 2 is the next, so the start is refused and the key stays
		// at 1.
		Program.Execute("touch " + strFloors);
		Program.Execute("touch " + m_strKaya + "m_vInsertButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_previous_stage_noclear") + "\""));
		Assert.Equal(1, Account("dungeon-5").m_dicResources[(int)TM_ResourceType.kaya_key]);
	}

	const string m_strSubjugate = "/ui_castle_town01/subjugate_prepare_popup(Clone)/";

	// The valley's easy map requires stage 1001: before it is cleared the map shows its lock and the start is refused
	// with the stage's name; once it is cleared the start takes an adventure point and loads the map, played until a
	// monster's gold and left from the pause window, the server holding what it paid; a death there leaves the gold debuff.
	[Fact]
	public void TheSubjugationsMapWaitsForItsRequiredStage_ThenIsPlayedAndLeftWithItsGoldSaved()
	{
		TestGame.EnterTown("dungeon-6", "DungeonSix");
		Program.Execute("call TM_SquareUI.SubjugatePrepareBegin");
		const string strMap = m_strSubjugate + "m_vGrid/ui_item_subjugate(Clone)/";
		Assert.True(TestGame.Shows(strMap + "m_vItemTITLE  \"Goblin Valley (not occupied)\""));
		Assert.Contains(strMap + "m_vLockMark  [icon_lock]", TestGame.Screen());
		Assert.Contains(m_strSubjugate + "reward_gold  \"Gold 100\"", TestGame.Screen());
		Assert.False(Object.FindObjectOfType<TM_SquareUI>().gameObject.GetComponentInChildren<TM_UserRaycastCtrl>(true).enable);	// the town's touches held under it
		Program.Execute("touch " + m_strSubjugate + "m_vStageCtrl");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + string.Format(Localization.Get("text_key_ui_required_stage"), Localization.Get("text_key_stage_1001")) + "\""));

		TM_GameServer.Account vAcc = Account("dungeon-6");
		vAcc.m_vSTAGEs.Add(new TM_GameServer.Row { ["Slot Index"] = vAcc.m_btSlotIndex.ToString(), ["Stage ID"] = "1001", ["Perfect"] = "1", ["Good"] = "0", ["NotBad"] = "0", ["Failed"] = "0" });
		TestGame.EnterTown("dungeon-6", "DungeonSix");
		Program.Execute("call TM_SquareUI.SubjugatePrepareBegin");
		Assert.True(TestGame.Shows(strMap + "m_vItemTITLE  \"Goblin Valley (not occupied)\""));
		Assert.DoesNotContain(strMap + "m_vLockMark", TestGame.Screen());
		Program.Execute("touch " + m_strSubjugate + "m_vStageCtrl");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_subjugate", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		// 29 is what remains after the one point the start takes.
		Assert.Equal(29, vAcc.m_dicResources[(int)TM_ResourceType.adv_point]);
		Assert.True(TestGame.Shows("/ui_stage_subjugate/m_vGameUIs/in_game_panel(Clone)/m_vCharLevel  \"Lv. 1\""));
		// played until a monster's gold, then left from the pause window: the server holds the map's gold and EXP
		long lGold = vAcc.m_dicResources[(int)TM_ResourceType.gold], lEXP = vAcc.Char(vAcc.m_btSlotIndex).L("EXP");
		TM_CharacterDB vChar = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		const string strAttack = "/ui_stage_subjugate/m_vGameUIs/in_game_stick(Clone)/Attack";
		// Auto play is turned off, so the loop presses Attack every 15th pass until the character
		// holds some stage gold.
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");
		int iFrame = 0;
		Assert.True(TestGame.RunUntil(() =>
		{
			if (++iFrame % 15 == 0) Program.Execute("press " + strAttack);
			return vChar.GetTotalStageGold() > 0;
		}, 40));
		Program.Execute("touch /ui_stage_subjugate/m_vGameUIs/in_game_panel(Clone)/m_vPauseButton");
		const string strPause = "/ui_stage_subjugate/m_vPopupUIs/result_window(Clone)/";
		Assert.True(TestGame.Shows(strPause + "gold  \"" + vChar.GetTotalStageGold() + "\""));
		// These are read while the pause window shows them, and leaving must pay them on the
		// server.
		long lStageGold = vChar.GetTotalStageGold(), lStageEXP = vChar.GetTotalStageExp();
		Program.Execute("touch " + strPause + "pause_btt_exit");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
		Assert.Equal(lGold + lStageGold, vAcc.m_dicResources[(int)TM_ResourceType.gold]);
		Assert.Equal(lEXP + lStageEXP, vAcc.Char(vAcc.m_btSlotIndex).L("EXP"));

		// a death there saves the gold debuff of the formula chart (10 minutes, gold -10%), shown in the town until its end
		TestGame.EnterTown("dungeon-6", "DungeonSix");
		Program.Execute("call TM_SquareUI.SubjugatePrepareBegin");
		Assert.True(TestGame.Shows(m_strSubjugate + "reward_gold  \"Gold 100\""));	// the map chosen
		Program.Execute("touch " + m_strSubjugate + "m_vStageCtrl");
		Assert.True(TestGame.Shows("/ui_stage_subjugate/m_vGameUIs/in_game_panel(Clone)/m_vCharLevel"));
		// At 1 HP the character dies to the next hit, and that death saves the debuff.
		Object.FindObjectOfType<TM_CharacterCtrl>().a_iHP = 1;
		Assert.True(TestGame.RunUntil(() => vAcc.m_dicBuffs.ContainsKey((int)TM_BuffType.SubjugateGoldDown), 60));
		// 600 seconds is the debuff's 10 minutes. The lower bound allows 10 seconds for the time
		// since it was saved.
		Assert.InRange((vAcc.m_dicBuffs[(int)TM_BuffType.SubjugateGoldDown] - System.DateTime.Now).TotalSeconds, 590, 600);
		TestGame.EnterTown("dungeon-6", "DungeonSix");
		string strDisplay = "/ui_castle_town01/m_vGameUIs/popup_gold_debuff_display(Clone)/";
		Assert.True(TestGame.Shows(strDisplay + "m_vExplainLabel  \"Gold -10%\""));
		// "09:5" matches any time from 09:50 to 09:59.
		Assert.Contains(strDisplay + "m_vTimeLabel  \"09:5", TestGame.Screen());
		vAcc.m_dicBuffs[(int)TM_BuffType.SubjugateGoldDown] = System.DateTime.Now.AddSeconds(15);	// the town may take seconds to come up: the last 10 seconds are seen there
		TestGame.EnterTown("dungeon-6", "DungeonSix");
		Assert.True(TestGame.Shows(strDisplay + "m_vTimeLabel  \"00:0"));
		// On expiry both the town's display and the server's buff go.
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strDisplay) && vAcc.m_dicBuffs.Count == 0, 15));
	}

	const string m_strRaid = "/ui_castle_town01/raid_prepare_popup(Clone)/";

	// The raid's popup: its two difficulties with their recommended ratings, four reward tickets at the chosen
	// difficulty's grade, slot 1 the player and two empty slots, filled from the friend list with a raid helper and a
	// friend (their character as the server has it). The start wants a ticket, then every slot filled; then it takes a
	// raid key and loads the raid with the two beside the player; the clear shows the ticket's pieces, paid on leaving.
	[Fact]
	public void TheRaidsPartyIsFilledWithHelpers_TheStartWantsATicketAndAFullPartyThenTakesAKey()
	{
		TestGame.EnterTown("dungeon-7f", "DungeonFriend");
		TestGame.EnterTown("dungeon-7", "DungeonSeven");
		// The friendship is set both ways, so each account can appear in the other's friend list.
		Account("dungeon-7").m_dicFriends[Account("dungeon-7f").m_lSerialNO] = System.DateTime.MinValue;
		Account("dungeon-7f").m_dicFriends[Account("dungeon-7").m_lSerialNO] = System.DateTime.MinValue;
		Program.Execute("call TM_SquareUI.RaidPrepareBegin");
		const string strLevels = m_strRaid + "m_vRaidDifficultyGrid/ui_item_raid_difficulty(Clone)", strTickets = m_strRaid + "m_vRaidRewardGrid/ui_item_raid_reward(Clone)";
		Assert.True(TestGame.Shows(m_strRaid + "slot1/nickname  \"DungeonSeven\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(strLevels + "#2/rating_on", strScreen);
		// At the first difficulty the fourth ticket is Grade C, and choosing the second difficulty
		// makes it Grade B.
		Assert.Contains(strTickets + "#4/rating  \"Grade C\"", strScreen);
		Assert.Contains(m_strRaid + "slot2/nickname  \"\"", strScreen);
		// With no ticket chosen, the start is refused before the party is checked.
		Program.Execute("touch " + m_strRaid + "m_vStageCTRL");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_item_raid") + "\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");

		Program.Execute("touch " + strLevels + "#2");
		Assert.True(TestGame.Shows(strTickets + "#4/rating  \"Grade B\""));
		Assert.Contains(strTickets + "#4/quantity  \"x2\"", TestGame.Screen());
		// The unsuffixed row is the first ticket.
		Program.Execute("touch " + strTickets);
		Program.Execute("touch " + m_strRaid + "m_vStageCTRL");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_warning_insert_raid") + "\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");

		// the two empty slots filled from the friend list: a raid helper (after the player's other characters), then the
		// friend (the list again, without the helper taken)
		const string strFriends = m_strRaid + "m_vFriendListCTRL/m_vGrid/ui_raid_friend_item(Clone)", strFriend = "/m_vNickNameLabel  \"DungeonFriend\"";
		Program.Execute("touch " + m_strRaid + "slot2");
		// Row #3 is the first raid helper, listed after the player's other characters.
		Assert.True(TestGame.Shows(strFriends + "#3/m_vDivisionLabel  \"" + Localization.Get("text_key_raid_helper") + "\""));
		string strHelper = TestGame.Screen().Split('\n').Single(l => l.StartsWith(strFriends + "#3/m_vNickNameLabel")).Split('"')[1];
		Program.Execute("touch " + strFriends + "#3");
		Assert.True(TestGame.Shows(m_strRaid + "slot2/nickname  \"" + strHelper + "\""));
		Program.Execute("touch " + m_strRaid + "slot3");
		// This waits until the list reloads without the helper already placed in slot 2.
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(strFriend) && !TestGame.Screen().Contains("/m_vNickNameLabel  \"" + strHelper + "\""), 10));
		string strRow = TestGame.Screen().Split('\n').Single(l => l.EndsWith(strFriend));
		// The row's path is the line's text up to its nickname label.
		Program.Execute("touch " + strRow.Substring(0, strRow.IndexOf(strFriend)));
		Assert.True(TestGame.Shows(m_strRaid + "slot3/nickname  \"DungeonFriend\""));
		long lKeys = Account("dungeon-7").m_dicResources[(int)TM_ResourceType.raid_key];
		Program.Execute("touch " + m_strRaid + "m_vStageCTRL");
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		Assert.Equal("ui_stage_raid", Object.FindObjectOfType<TM_PlayUI>().gameObject.name);
		Assert.Equal(lKeys - 1, Account("dungeon-7").m_dicResources[(int)TM_ResourceType.raid_key]);
		// The player hosts, and the friend appears as bot1 in the game panel.
		Assert.True(TestGame.Shows("/ui_stage_raid/m_vGameUIs/in_game_panel(Clone)/damage_host  \"DungeonSeven\""));
		Assert.Contains("/ui_stage_raid/m_vGameUIs/in_game_panel(Clone)/bot1_name  \"DungeonFriend\"", TestGame.Screen());

		// played with the helpers to the clear: the ticket's two pieces at easy's grade shown, then paid on leaving
		const string strCards = "/ui_stage_raid/m_vPopupUIs/popup_shop_result(Clone)/", strAttack = "/ui_stage_raid/m_vGameUIs/in_game_stick(Clone)/Attack";
		int iItems = Account("dungeon-7").m_vITEMs.Count, iFrame = 0;
		Program.Execute("call TM_GamePanelCtrl.OnSwitchAutoPlay none");
		Assert.True(TestGame.RunUntil(() =>
		{
			string strNow = TestGame.Screen();
			// Attack is pressed only while the stick shows it.
			if (++iFrame % 15 == 0 && strNow.Contains(strAttack + "/")) Program.Execute("press " + strAttack);
			return strNow.Contains(strCards + "ok");
		}, 40));
		Assert.Contains(strCards + "m_vItemGrid/ui_item(Clone)#2/m_vItemRarity  \"Advanced\"", TestGame.Screen());
		Program.Execute("touch " + strCards + "ok");
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strCards), 10));
		// The helper taken from the list fills bot0 in the result.
		Assert.Contains("/ui_stage_raid/m_vPopupUIs/result_window(Clone)/RaidCharNickNameLabel_bot0  \"" + strHelper + "\"", TestGame.Screen());
		Program.Execute("touch /ui_stage_raid/m_vPopupUIs/result_window(Clone)/success_btt_go_lobby");
		Assert.True(TestGame.RunUntil(TestGame.InTown, 30));
		// The two pieces shown as Advanced arrive on the server as Grade 1 rows.
		Assert.Equal(2, Account("dungeon-7").m_vITEMs.Skip(iItems).Count(v => v.L("Grade") == 1));
	}
}
