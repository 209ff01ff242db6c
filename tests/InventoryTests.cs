// The inventory, as the Player reaches it from the town: the inventory button opens the item list (a new character
// owns its two start items and ten spare ones),
// the equip slots and the character's stats; the smith's grow, mix, advance and transcend tabs.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the one game client with the other classes of the collection, so its tests run one at a
/// time with theirs.
/// </summary>
[Collection("CSession")]
public class InventoryTests
{
	const string m_strScene = "/ui_scene_inventory/";

	/// <summary>
	/// Matched by type name, and only when enabled: a disabled inventory UI still in the scene
	/// doesn't count as open.
	/// </summary>
	static bool IsOpen() => Object.FindObjectsOfType<MonoBehaviour>().Any(m => m.GetType().Name == "TM_InventoryUI" && m.enabled);

	// From the town into the inventory by the top menu's button.
	static string OpenInventory(string strUser, string strNick)
	{
		TestGame.EnterTown(strUser, strNick);
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Inventory");
		// The UI being enabled is not enough; the count must also start with a digit before the
		// screen is read.
		Assert.True(TestGame.RunUntil(() => IsOpen() && System.Text.RegularExpressions.Regex.IsMatch(TestGame.Screen(), "m_vItemCount  \"[0-9]"), 30));
		return TestGame.Screen();
	}

	[Fact]
	public void TheInventoryShowsTheItemCountTheEquippedItemsAndTheCharacter()
	{
		string strScreen = OpenInventory("inv-open", "InvOpen");
		// Two start items and ten spare ones make 12 of the 50 slots.
		Assert.Contains(m_strScene + "m_vItemCount  \"12/50\"", strScreen);
		Assert.Contains(m_strScene + "characterinfo/m_vName  \"InvOpen\"", strScreen);
		Assert.Contains(m_strScene + "characterinfo/m_vLevel  \"Lv. 1\"", strScreen);
		Assert.Contains(m_strScene + "equip_weapon/m_vItemName  \"" + Localization.Get("text_key_item_1001") + "\"", strScreen);
	}


	[Fact]
	public void AnItemTouchedIsEquippedAndUnequippedFromItsPopup()
	{
		OpenInventory("inv-equip", "InvEquip");
		// Items are picked by their place in the list, (Clone) the first and #n the n-th; the new
		// character's fixed items keep these places.
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#5");
		Assert.Contains(m_strScene + "item/m_vEquipButton/m_vEquipButtonText  \"Equip\"", TestGame.Screen());
		Assert.Contains(m_strScene + "item/stat_compare0  [icon_up]", TestGame.Screen());	// the compare popup beside it shows the equipped weapon's lower attack
		Assert.Contains(m_strScene + "compare/stat0  \"10\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "item/m_vEquipButton");
		// Attack is 20 without the weapon and 32 with this one; the unequip brings back 20.
		Assert.True(TestGame.Shows(m_strScene + "characterinfo/m_vAttack  \"32\""));
		Program.Execute("touch " + m_strScene + "slot_weapon");
		Assert.Contains(m_strScene + "compare/m_vEquipButton/m_vEquipButtonText  \"Unequip\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "compare/m_vEquipButton");
		Assert.True(TestGame.Shows(m_strScene + "characterinfo/m_vAttack  \"20\""));
	}

	const string m_strBox = m_strScene + "m_vPopupUIs/popup_msgbox(Clone)/";

	// Release all empties every slot; an armor mixed then is better than the empty slot: back in the town the better
	// gear popup offers it, and its equip button equips it.
	[Fact]
	public void ReleaseAllEmptiesTheSlotsAndTheTownOffersANewItemAsBetterGear()
	{
		OpenInventory("inv-shift", "InvShift");
		Program.Execute("touch " + m_strScene + "slot_armor");
		// One touch empties every slot, so the weapon's name label goes too.
		Program.Execute("touch " + m_strScene + "compare/m_vAllReleaseButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"Release every equipped item?\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		// With nothing equipped, defense is 12 and attack is 20.
		Assert.True(TestGame.Shows(m_strScene + "characterinfo/m_vDefense  \"12\""));
		Assert.Contains(m_strScene + "characterinfo/m_vAttack  \"20\"", TestGame.Screen());
		Assert.DoesNotContain("equip_weapon/m_vItemName", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "tab_armor");
		// Waits for a seventh item, so the armor tab's list is filled before its third item is
		// touched.
		Assert.True(TestGame.Shows(m_strScene + "big/ui_item(Clone)#7/"));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#3");
		Program.Execute("touch " + m_strScene + "item/mix");
		// Written without the scene prefix, to match the mix list's material at level 20.
		Assert.True(TestGame.Shows("big/ui_item(Clone)/m_vItemUpgrade  \"20\""));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		Program.Execute("touch " + m_strScene + "mix/m_vMixBtn");
		Assert.True(TestGame.Shows(m_strScene + "mix/m_vMixResultCtrl/m_vItemUI/m_vItemRarity  \"Advanced\""));
		// Leaving the inventory is what brings up the better gear popup in the town.
		Program.Execute("touch " + m_strScene + "m_vTopMenu/Back");
		const string strShift = "/ui_castle_town01/m_vPopupUIs/popup_shiftitem(Clone)/";
		Assert.True(TestGame.Shows(strShift + "m_vGainItem/m_vItemRarity  \"Advanced\""));
		Program.Execute("touch " + strShift + "equip");
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains(strShift), 10));
		// The grade-1 armor is now in gear set 0; Single also proves there is only one of it.
		Assert.Equal("1", TestGame.a_vServer.a_vState.FindByID("inv-shift").m_vITEMs.Single(v => v["Item ID"] == "1002" && v["Grade"] == "1")["Gear SET0"]);
	}

	// Sell all: the Normal grade's box picks the weapon tab's three spare Normal weapons, sold together for their sum.
	[Fact]
	public void SellAllSellsTheItemsOfAGradeForTheirSum()
	{
		OpenInventory("inv-sellall", "InvSellAll");
		Program.Execute("touch " + m_strScene + "btn_sell_all");
		// Nothing is picked when the popup opens.
		Assert.True(TestGame.Shows(m_strScene + "sell_all/m_vSellItemCount  \"0\""));
		Program.Execute("touch " + m_strScene + "sell_all/box0");
		// Three Normal weapons come to 60 in all.
		Assert.Contains(m_strScene + "sell_all/m_vTotalPrice  \"60\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "sell_all/sell");
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The item is sold.\""));
		// 12 - 3 = 9 items, and 1,000 + 60 = 1,060 gold.
		Assert.True(TestGame.Shows(m_strScene + "m_vItemCount  \"9/50\""));
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,060\"", TestGame.Screen());
	}

	[Fact]
	public void AnItemSoldBringsItsSalePrice()
	{
		OpenInventory("inv-sell", "InvSell");
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,000\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#5");
		Program.Execute("touch " + m_strScene + "item/m_vSellButton");
		// 50 gold for the fifth item: 1,000 becomes 1,050, and 12 items become 11.
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"Sell this item for 50 gold?\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The item is sold.\""));
		Assert.True(TestGame.Shows(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,050\""));
		Assert.True(TestGame.Shows(m_strScene + "m_vItemCount  \"11/50\""));
	}

	// A locked item and an equipped one offer no sale; unlocked, the item can be sold again.
	[Fact]
	public void LockedAndEquippedItemsAreNotForSale()
	{
		OpenInventory("inv-lock", "InvLock");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#5");
		Assert.Contains(m_strScene + "item/m_vSellButton/m_vSellButtonText  \"Sell\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "item/m_vLockButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The item is locked.\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "item/m_vLockButton/m_vLockButtonText  \"Unlock\"", strScreen);
		// A locked item has no sell button at all, not a disabled one.
		Assert.DoesNotContain(m_strScene + "item/m_vSellButton/", strScreen);
		// The message box must be closed before the next touch reaches the scene.
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strScene + "slot_weapon");
		strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "compare/m_vEquipButton/m_vEquipButtonText  \"Unequip\"", strScreen);
		Assert.DoesNotContain(m_strScene + "compare/m_vSellButton/", strScreen);
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#5");
		Program.Execute("touch " + m_strScene + "item/m_vLockButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The item is unlocked.\""));
		Assert.Contains(m_strScene + "item/m_vSellButton/m_vSellButtonText  \"Sell\"", TestGame.Screen());
	}

	// The grow tab with its list of the three materials (the item itself and the equipped one are left out).
	static bool InGrowTab() => TestGame.RunUntil(() =>
	{
		string strScreen = TestGame.Screen();
		// The third item must be present and no fourth: the list holds exactly three, with the
		// item itself and the equipped one left out.
		return strScreen.Contains(m_strScene + "grow/m_vGrowListCount") && strScreen.Contains(m_strScene + "big/ui_item(Clone)#3/") && !strScreen.Contains(m_strScene + "big/ui_item(Clone)#4/");
	}, 30);

	// The item near its next level grows with two materials past it: the grade's cost per material is taken.
	[Fact]
	public void AnItemGrowsWithTwoMaterialsPastItsNextLevel()
	{
		OpenInventory("inv-grow", "InvGrow");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#2");
		Program.Execute("touch " + m_strScene + "item/grow");
		Assert.True(InGrowTab());
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "grow/m_vItemLVText  \"Lv. 1\"", strScreen);
		// The item is at 95% of level 1; two materials take it to level 2 at 15%.
		Assert.Contains(m_strScene + "grow/m_vItemEXPText  \"95%\"", strScreen);
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#2");
		// 100 gold per material of this grade: 1,000 - 200 = 800.
		Assert.Contains(m_strScene + "grow/m_vRequireGrowGold  \"200\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "grow/start");
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strScene + "grow/m_vItemUI/m_vItemUpgrade  \"2\""));
		strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"800\"", strScreen);
		Assert.Contains(m_strScene + "grow/m_vItemLVText  \"Lv. 2\"", strScreen);
		Assert.Contains(m_strScene + "grow/m_vItemEXPText  \"15%\"", strScreen);
		// The used materials leave the picked list empty.
		Assert.Contains(m_strScene + "grow/m_vGrowListCount  \"(0/10)\"", strScreen);
	}

	// The fast grow takes the grade's odin per material instead of gold.
	[Fact]
	public void AFastGrowTakesOdinInsteadOfGold()
	{
		OpenInventory("inv-fast", "InvFast");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#2");
		Program.Execute("touch " + m_strScene + "item/grow");
		Assert.True(InGrowTab());
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#2");
		// 1 odin per material, so the new account's 10 odin become 8 while gold stays 1,000.
		Assert.Contains(m_strScene + "grow/m_vRequireGrowCash  \"2\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "grow/fast");
		// Two confirmations follow, the first for paying in odin and the second for the grow
		// itself.
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"Grow with odin instead of gold?\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"Grow the item with these materials?\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strScene + "grow/m_vItemUI/m_vItemUpgrade  \"2\""));
		Assert.Contains(m_strScene + "m_vTopMenu/m_vOdinText  \"8\"", TestGame.Screen());
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,000\"", TestGame.Screen());
	}

	// The town's materials box lists the account's halcon, magic stones, keys and potions; its mineral tab the minerals only.
	[Fact]
	public void TheMaterialsBoxListsTheAccountsMaterials()
	{
		// Made before the first entry, so the town loads the 2 magic stones; done under the state
		// lock the server uses.
		lock (TestGame.a_vServer.a_vState) TestGame.a_vServer.a_vState.CreateAccount("inv-box").m_dicResources[(int)TM_ResourceType.magicstone] = 2;
		TestGame.EnterTown("inv-box", "InvBox");
		Program.Execute("touch /ui_castle_town01/materialsbox");
		const string strBox = "/ui_castle_town01/m_vPopupUIs/popup_materialsbox(Clone)/";
		Assert.True(TestGame.Shows(strBox + "m_vGrid/ui_material_item(Clone)/m_vName  \"Fire Halcon\""));
		// Waits for the key, listed after the minerals and boosts, so the whole list is in.
		Assert.True(TestGame.Shows("/m_vName  \"Daily dungeon key\""));	// after the minerals and boosts the account holds
		Program.Execute("touch " + strBox + "tab_mineral");
		// The key disappearing proves the mineral tab has filtered the list.
		Assert.True(TestGame.RunUntil(() => !TestGame.Screen().Contains("/m_vName  \"Daily dungeon key\""), 10));
		Assert.Contains(strBox + "m_vGrid/ui_material_item(Clone)/m_vName  \"Fire Halcon\"", TestGame.Screen());
		Assert.Contains("/m_vName  \"Magic Stone\"", TestGame.Screen());
	}

	// The hero item's grade prices each material above the gold the account holds for three.
	[Fact]
	public void AGrowBeyondTheGoldIsRefused()
	{
		OpenInventory("inv-grow-gold", "InvGrowGold");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#5");
		Program.Execute("touch " + m_strScene + "item/grow");
		Assert.True(InGrowTab());
		foreach (string strMAT in new[] { "ui_item(Clone)", "ui_item(Clone)#2", "ui_item(Clone)#3" }) Program.Execute("touch " + m_strScene + "big/" + strMAT);
		// 400 gold per material of the hero grade: 3 × 400 = 1,200, above the 1,000 held.
		Assert.Contains(m_strScene + "grow/m_vRequireGrowGold  \"1,200\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "grow/start");
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows("m_vMessageLabel  \"" + Localization.Get("text_key_ui_gold_shortage") + "\""));
		// The grow is refused and no gold is taken.
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,000\"", TestGame.Screen());
	}

	// A step of slots for its odin; the next step, with the odin spent, is refused.
	[Fact]
	public void TheInventoryGrowsByAStepForItsOdin()
	{
		OpenInventory("inv-expand", "InvExpand");
		Program.Execute("touch " + m_strScene + "btn_inven_levelup");
		// 10 odin buys 10 slots: 50 becomes 60, and the new account's 10 odin become 0.
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"Add 10 slots to the inventory for 10 odin?\""));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The inventory now holds 60 items.\""));
		Assert.True(TestGame.Shows(m_strScene + "m_vItemCount  \"12/60\""));
		Assert.Contains(m_strScene + "m_vTopMenu/m_vOdinText  \"0\"", TestGame.Screen());
		// The box is closed so the second touch reaches the button.
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strScene + "btn_inven_levelup");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_odin_shortage") + "\""));
		// After the refusal the count stays at 12/60.
		Assert.Contains(m_strScene + "m_vItemCount  \"12/60\"", TestGame.Screen());
	}

	// The armor tab: the equipped armor, a spare one, two at level 20, and the set pieces (a helmet at level 20, two imperishable).
	static void OpenArmorItem(string strUser, string strNick, int iItem, string strSmith)
	{
		OpenInventory(strUser, strNick);
		Program.Execute("touch " + m_strScene + "tab_armor");
		Assert.True(TestGame.Shows(m_strScene + "big/ui_item(Clone)#7/"));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#" + iItem);
		// Passing null leaves the item popup open without going to a smith tab.
		if (strSmith != null) Program.Execute("touch " + m_strScene + "item/" + strSmith);
	}

	// Two armors at level 20 make one of the next grade at level 1 for the grade's mix cost (the equipped and the spare armor stay).
	[Fact]
	public void TwoItemsAtLevelTwentyMixIntoOneOfTheNextGrade()
	{
		OpenArmorItem("inv-mix", "InvMix", 3, "mix");
		// Waits until the item and the picked material both show level 20 and no second material
		// is offered.
		Assert.True(TestGame.RunUntil(() => TestGame.Screen().Contains(m_strScene + "mix/m_vItemUI/m_vItemUpgrade  \"20\"") && TestGame.Screen().Contains("big/ui_item(Clone)/m_vItemUpgrade  \"20\"")
			&& !TestGame.Screen().Contains("big/ui_item(Clone)#2/"), 30));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		// 1,000 - 200 = 800 after the mix.
		Assert.True(TestGame.Shows(m_strScene + "mix/m_vRequireGold  \"200\""));
		Program.Execute("touch " + m_strScene + "mix/m_vMixBtn");
		Assert.True(TestGame.Shows(m_strScene + "mix/m_vMixResultCtrl/m_vItemUI/m_vItemRarity  \"Advanced\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "mix/m_vMixResultCtrl/m_vItemUI/m_vItemUpgrade  \"1\"", strScreen);
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"800\"", strScreen);
		// Three 1002 armors remain: the equipped and the spare at grade 0 and the mixed one at
		// grade 1. They are sorted so the comparison ignores the list's order.
		Assert.Equal(new[] { "0", "0", "1" }, TestGame.a_vServer.a_vState.FindByID("inv-mix").m_vITEMs.Where(v => v["Item ID"] == "1002").Select(v => v["Grade"]).OrderBy(s => s));
	}

	// A locked item, and an equipped one (the other armor at level 20, equipped), are not mixed.
	[Fact]
	public void LockedAndEquippedItemsAreNotMixed()
	{
		OpenArmorItem("inv-mix-lock", "InvMixLock", 3, null);
		Program.Execute("touch " + m_strScene + "item/m_vLockButton");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"The item is locked.\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strScene + "item/mix");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"A locked item cannot be mixed.\""));
		Program.Execute("touch " + m_strBox + "OneButton/btn0");
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)#4");
		Program.Execute("touch " + m_strScene + "item/m_vEquipButton");
		// Equipping this level-20 armor makes the mix's other material an equipped item.
		Assert.True(TestGame.Shows(m_strScene + "equip_armor/m_vItemUpgrade  \"20\""));
		Program.Execute("touch " + m_strScene + "slot_armor");
		Program.Execute("touch " + m_strScene + "compare/mix");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"An equipped item cannot be mixed.\""));
		// Neither refusal opens the mix tab.
		Assert.DoesNotContain(m_strScene + "mix/m_vItemUI/", TestGame.Screen());
	}

	// The helmet at level 20 takes the grade's gold and a halcon of its element for the next grade; the result shows it at level 1.
	[Fact]
	public void AnItemAdvancesToTheNextGradeForGoldAndHalcon()
	{
		OpenArmorItem("inv-adv", "InvAdv", 5, "adv");
		// The advance takes 500 gold and one halcon, leaving 1,000 - 500 = 500.
		Assert.True(TestGame.Shows(m_strScene + "advancement/m_vRequireGold  \"500\""));
		Assert.Contains(m_strScene + "advancement/m_vRequireElementalStone  \"1\"", TestGame.Screen());
		Program.Execute("touch " + m_strScene + "advancement/m_vAdvancementBtn");
		Assert.True(TestGame.Shows(m_strScene + "result/m_vItemUI/m_vItemRarity  \"Advanced\""));
		string strScreen = TestGame.Screen();
		Assert.Contains(m_strScene + "result/m_vItemUI/m_vItemUpgrade  \"1\"", strScreen);
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"500\"", strScreen);
		Program.Execute("touch " + m_strScene + "result/close");
		// The item keeps its place as #5, now with its new grade.
		Assert.True(TestGame.Shows(m_strScene + "big/ui_item(Clone)#5/m_vItemRarity  \"Advanced\""));
	}

	// The imperishable cape at level 20 takes the boots of its set for one transcendence more, for the grade's gold:
	// refused with a new account's gold, done once the account holds enough.
	[Fact]
	public void AnImperishableItemTranscendsWithAnotherOfItsSet()
	{
		OpenArmorItem("inv-trans", "InvTrans", 6, "trans");
		Assert.True(TestGame.Shows(m_strScene + "big/ui_item(Clone)/m_vItemName  \"Berserker's Flame Boots\""));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		// 8,000 needed against a new account's 1,000, so the first try is refused.
		Assert.True(TestGame.Shows(m_strScene + "transcend/m_vRequireGold  \"8,000\""));
		Program.Execute("touch " + m_strScene + "transcend/m_vTransBtn");
		Assert.True(TestGame.Shows(m_strBox + "m_vMessageLabel  \"" + Localization.Get("text_key_ui_gold_shortage") + "\""));

		// Set under the state lock, then the inventory is opened again to load it; 9,000 - 8,000
		// leaves 1,000 after the transcendence.
		lock (TestGame.a_vServer.a_vState) TestGame.a_vServer.a_vState.FindByID("inv-trans").m_dicResources[(int)TM_ResourceType.gold] = 9000;
		OpenArmorItem("inv-trans", "InvTrans", 6, "trans");
		Assert.True(TestGame.Shows(m_strScene + "big/ui_item(Clone)/m_vItemName  \"Berserker's Flame Boots\""));
		Program.Execute("touch " + m_strScene + "big/ui_item(Clone)");
		Program.Execute("touch " + m_strScene + "transcend/m_vTransBtn");
		Assert.True(TestGame.Shows(m_strScene + "transcend#2/m_vItemUI/m_vItemName  \"Berserker's Flame Cape\""));
		Assert.Contains(m_strScene + "m_vTopMenu/Gold/m_vGoldText  \"1,000\"", TestGame.Screen());
		// The cape's transcendence is 1, and the used material's ID is gone from the account.
		Assert.Equal("1", TestGame.a_vServer.a_vState.FindByID("inv-trans").m_vITEMs.Single(v => v["Item ID"] == "1105")["Transcendence"]);
		Assert.DoesNotContain(TestGame.a_vServer.a_vState.FindByID("inv-trans").m_vITEMs, v => v["Item ID"] == "1107");
	}
}
