// A stage's drops as the Player joins them: the goblins of stage 1002 drop items of their group at the grades the
// start rolled, the result window lists them and the server hands them to the inventory; drops the start did not
// allow are refused.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so only one test at a time drives the
/// shared game and server.
/// </summary>
[Collection("CSession")]
public class DropTests
{
	const string m_strResult = "/ui_stage_1002/m_vPopupUIs/result_window(Clone)/";

	static TM_GameServer.Account Account(string strUser) => TestGame.a_vServer.a_vState.FindByID(strUser);

	// Stage 1001 cleared on the server; stage 1002 started from its prepare window and played to its result, where
	// the test may change the server's state first. Returns the (name, rarity) of the items the result window lists.
	static string[] PlaySecondStage(string strUser, string strNick, System.Action<TM_GameServer.Account> vAtStart = null)
	{
		TestGame.EnterTown(strUser, strNick);
		TM_GameServer.Account vAcc = Account(strUser);
		// This needs the account the first EnterTown made. The second EnterTown loads the added
		// clear into the client, so the stage select can offer stage 1002.
		vAcc.m_vSTAGEs.Add(new TM_GameServer.Row { ["Slot Index"] = vAcc.m_btSlotIndex.ToString(), ["Stage ID"] = "1001", ["Perfect"] = "1", ["Good"] = "0", ["NotBad"] = "0", ["Failed"] = "0" });
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/btn_stage");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1002"));
		Program.Execute("touch /ui_scene_stage/m_vChapterParent/stageset_chapter1(Clone)/stage_1002");
		const string strStart = "/ui_scene_stage/m_vRootUI/m_vPrepareWindow/Explore_Basic";
		Assert.True(TestGame.Shows(strStart));
		Program.Execute("touch " + strStart);
		Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<TM_PlayUI>() != null, 30));
		// This runs once the play UI is up, after the start. A count of m_vITEMs taken here marks
		// where the stage's drops begin.
		vAtStart?.Invoke(vAcc);
		Assert.True(TestGame.PlayToResult("ui_stage_1002"));

		string strScreen = TestGame.Screen();
		// The first row's clone has no suffix and later ones end in "#2", "#3", so the optional
		// group moves the quoted value to group 2.
		string strItem = Regex.Escape(m_strResult + "m_vItemGrid/ui_item_dungeon_small(Clone)") + "(#\\d)?/";
		string[] vNames = Regex.Matches(strScreen, strItem + "m_vItemName  \"(.*)\"").Select(m => m.Groups[2].Value).ToArray();
		string[] vRarities = Regex.Matches(strScreen, strItem + "m_vItemRarity  \"(.*)\"").Select(m => m.Groups[2].Value).ToArray();
		Program.Execute("touch " + m_strResult + "success_btt_go_lobby");
		Assert.True(TestGame.Shows("/ui_scene_stage/m_vChapterParent/"));
		// The pairs are sorted so they compare with the server's rows whatever the grid's order.
		return vNames.Zip(vRarities, (a, b) => a + " " + b).OrderBy(s => s).ToArray();
	}

	static string InventoryCount()
	{
		Program.Execute("touch /ui_scene_stage/m_vRootUI/m_vTopMenu/Inventory");
		Assert.True(TestGame.RunUntil(() => Regex.IsMatch(TestGame.Screen(), "/ui_scene_inventory/m_vItemCount  \"[0-9]"), 30));
		return Regex.Match(TestGame.Screen(), "/ui_scene_inventory/m_vItemCount  \"(.*)\"").Groups[1].Value;
	}

	// Each goblin drops an item of group 101 (the stage's two at most); the result window lists both, the server keeps
	// them at the grades the window shows, the better-gear popup equips one, and the inventory holds them with the
	// server's GUIDs.
	[Fact]
	public void TheSecondStagesGoblinsDropItems_TheResultListsThemAndTheInventoryHoldsThem()
	{
		int iBefore = 0;
		string[] vListed = PlaySecondStage("drop-1", "DropOne", a => iBefore = a.m_vITEMs.Count);
		TM_GameServer.Row[] vDrops = Account("drop-1").m_vITEMs.Skip(iBefore).ToArray();
		Assert.Equal(2, vListed.Length);
		// The rarity key is Grade + 1, so a grade 0 row reads text_key_rarity1.
		Assert.Equal(vListed, vDrops.Select(v => Localization.Get("text_key_item_" + v["Item ID"]) + " " + Localization.Get("text_key_rarity" + (v.L("Grade") + 1))).OrderBy(s => s));
		Assert.All(vDrops, v => Assert.Contains(v["Item ID"], new[] { "1001", "1002" }));

		// a drop that beats the equipped Normal gear by the game's own measure (its main stat, then its options, which the
		// client rolls: an Advanced drop may tie): the stage select offers the first one, and equips it
		const string strShift = "/ui_scene_stage/m_vPopupUIs/popup_shiftitem(Clone)/";
		TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		TM_GearItem[] vGained = vDB.a_vITEMs.OfType<TM_GearItem>().Where(i => vDrops.Any(v => v.L("GUID") == i.a_lGUID)).ToArray();
		object vShiftMGR = typeof(TM_GearItem).Assembly.GetType("TM_ShiftItemMGR").GetProperty("a_inst").GetValue(null);
		System.Func<TM_GearItem, TM_GearItem, int> Compare = (a, b) => (int)vShiftMGR.GetType().GetMethod("CompareITEM").Invoke(vShiftMGR, new object[] { a, b });
		// The popup is expected only when a gained item's part slot is empty or CompareITEM ranks
		// the equipped item below it.
		if (!vGained.Any(i => vDB.a_vGEARs[(int)i.a_vItemData.a_eEquipPartID] == null || Compare(vDB.a_vGEARs[(int)i.a_vItemData.a_eEquipPartID], i) < 0))
			Assert.DoesNotContain(strShift, TestGame.Screen());
		else
		{
			Assert.True(TestGame.Shows(strShift + "m_vGainItem/m_vItemRarity"));
			// The popup's gained rarity must match the rarity word of one listed item.
			Assert.Contains(vListed, v => TestGame.Screen().Contains(strShift + "m_vGainItem/m_vItemRarity  \"" + v.Split(' ').Last() + "\""));
			Assert.Contains(strShift + "m_vEquipItem/m_vItemRarity  \"" + Localization.Get("text_key_rarity1") + "\"", TestGame.Screen());
			Program.Execute("touch " + strShift + "equip");
			Assert.True(TestGame.RunUntil(() => TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vGEARs.Any(g => g != null && vDrops.Any(v => v.L("GUID") == g.a_lGUID)), 10));
			Assert.Contains(vDrops, v => v["Gear SET0"] == "1");
			// the next part's offer, if any, passed over
			Assert.True(TestGame.RunUntil(() =>
			{
				// Each pass touches next while a popup remains, and the loop ends once none is
				// shown.
				if (!TestGame.Screen().Contains(strShift)) return true;
				Program.Execute("touch " + strShift + "next");
				return false;
			}, 10));
		}

		// 14 is the 12 of a stage whose drops were refused, plus these two.
		Assert.Equal("14/50", InventoryCount());
		Assert.All(vDrops, v => Assert.Contains(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vITEMs, i => i.a_lGUID == v.L("GUID")));
	}

	// With the start's grades gone on the server (taken by other drops), the server refuses the drops the client
	// reports: the result window lists them, but the inventory stays as it was.
	[Fact]
	public void DropsOfAGradeTheStartDidNotRollAreRefused()
	{
		int iBefore = 0;
		// The grades are cleared after the start rolled them, so the server holds none for the
		// drops the client reports.
		string[] vListed = PlaySecondStage("drop-2", "DropTwo", a => { iBefore = a.m_vITEMs.Count; a.m_vDropGrades.Clear(); });
		Assert.Equal(2, vListed.Length);
		Assert.Equal("12/50", InventoryCount());
		Assert.Equal(iBefore, Account("drop-2").m_vITEMs.Count);
	}
}
