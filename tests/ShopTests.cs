// The shop as the Player reaches it from the town: the top menu's shop buttons open the catalogue, an item bought
// with gold or odin (the server takes the price and adds the goods), the town's mystery box, item atlas and set
// packages, the town's event button opening the package tab; then the shortage refusals and the real-money ones
// (unpaid, or paid with a receipt the server does not know).
using System;
using UnityEngine;
using Xunit;

[Collection("CSession")]
public class ShopTests
{
	const string m_strShop = "/ui_scene_shop/";
	const string m_strItem = m_strShop + "m_vGrid/ui_shop_item(Clone)";
	const string m_strBox = m_strShop + "m_vPopupUIs/popup_msgbox(Clone)/";
	const string m_strTownBox = "/ui_castle_town01/m_vPopupUIs/popup_msgbox(Clone)/";
	/// <summary>
	/// This ends in an open quote; callers append the amount and the closing quote.
	/// </summary>
	const string m_strGold = m_strShop + "m_vTopMenu/Gold/m_vGoldText  \"";

	/// <summary>
	/// This reads one snapshot without waiting. Callers wrap it in RunUntil to wait.
	/// </summary>
	static bool Shows(string strText) => TestGame.Screen().Contains(strText);

	static long Resource(string strUser, TM_ResourceType eType)
	{
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID(strUser);
		// A resource the account holds no entry for counts as 0.
		return vAcc.m_dicResources.TryGetValue((int)eType, out long l) ? l : 0L;
	}

	// the shown cell of that name touched (the cells share one object name)
	static void Touch(string strName)
	{
		// Cells are matched by the text of their first label. Every cell with that text is
		// clicked.
		foreach (TM_ShopItemCtrl vCell in UnityEngine.Object.FindObjectsOfType<TM_ShopItemCtrl>())
			if (vCell.GetComponentsInChildren<UILabel>()[0].text == strName) UICamera.Notify(vCell.gameObject, "OnClick", null);
	}

	// an item of the shown tab touched and its purchase confirmed
	static void Buy(string strName)
	{
		Touch(strName);
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"Buy this item?\"")));
		Program.Execute("touch " + m_strBox + "TwoButton/btn0");
	}

	// the touch with the store answering purchases paid (the test's own setting), until the screen shows the text
	static void Paid(string strTouch, string strShown)
	{
		// The finally resets the setting even when the wait fails, so later tests in the
		// collection see unpaid purchases.
		GoogleIAPStandIn.m_bPaid = true;
		try
		{
			Program.Execute("touch " + strTouch);
			Assert.True(TestGame.RunUntil(() => Shows(strShown)));
		}
		finally { GoogleIAPStandIn.m_bPaid = false; }
	}

	static void CloseBox(string strButtons)
	{
		Program.Execute("touch " + m_strBox + strButtons);
		// Waiting until the box is gone keeps the next touch off the old box.
		Assert.True(TestGame.RunUntil(() => !Shows(m_strBox)));
	}

	[Fact]
	public void TopMenuOpensTheShopTabs_ItemsBoughtWithOdinOrGoldAreAdded()
	{
		TestGame.EnterTown("shop-1", "ShopBuyer");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Life");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"10 Adventure Points\"")));
		Assert.Contains(m_strItem + "/m_vPrice  \" 3\"", TestGame.Screen());
		Assert.Contains(m_strShop + "m_vTopMenu/m_vOdinText  \"10\"", TestGame.Screen());

		Buy("10 Adventure Points");
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"You got 10 Adventure Points. (Points to enter stages)\"")));
		// At a price of 3 odin, 10 odin become 7.
		Assert.Contains(m_strShop + "m_vTopMenu/m_vOdinText  \"7\"", TestGame.Screen());
		Assert.Equal(7, Resource("shop-1", TM_ResourceType.odin));
		CloseBox("OneButton/btn0");

		// another tab: the boosts, priced in gold and odin
		Program.Execute("touch " + m_strShop + "tab_boost");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"Gold Boost x1\"")));
		Assert.Contains(m_strItem + "#2/m_vNameLabel  \"EXP Boost x1\"", TestGame.Screen());
		// the gear tab: gold taken, a piece of the class's gear added and shown in the result popup
		Program.Execute("touch " + m_strShop + "tab_gear");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"1 Gear\"")));
		// The gold text is shown with a thousands separator.
		Assert.Contains(m_strGold + "1,000\"", TestGame.Screen());
		Buy("1 Gear");
		const string strResult = m_strShop + "m_vPopupUIs/popup_shop_result(Clone)/";
		Assert.True(TestGame.RunUntil(() => Shows(strResult + "m_vItemGrid/ui_item(Clone)/m_vItemName  \"Berserker's ")));
		TM_GameServer.Account vAcc = TestGame.a_vServer.a_vState.FindByID("shop-1");
		// The account's last item is the one just bought; the client's account holds it by its
		// GUID.
		Assert.NotNull(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(vAcc.m_vITEMs[vAcc.m_vITEMs.Count - 1].L("GUID")));
		// At a price of 300 gold, 1,000 gold become 700.
		Assert.Equal(700, Resource("shop-1", TM_ResourceType.gold));
		Assert.Contains(m_strGold + "700\"", TestGame.Screen());
		Program.Execute("touch " + strResult + "ok");
		Assert.True(TestGame.RunUntil(() => !Shows(strResult)));

		// the top menu's upgrade stone button in the shop turns to that tab; its back button goes back to the town
		Program.Execute("touch " + m_strShop + "m_vTopMenu/Shop");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"1 Fire Halcon\"")));
		Program.Execute("touch " + m_strShop + "m_vTopMenu/Back");
		Assert.True(TestGame.RunUntil(TestGame.InTown));
	}

	[Fact]
	public void NotEnoughGoldOrOdin_TheItemIsRefusedWithTheShortageMessage()
	{
		TestGame.EnterTown("shop-3", "ShopPoor");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Life");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"10 Adventure Points\"")));
		// Three buys at 3 odin each leave 10 - 9 = 1 odin.
		for (int i = 0; i < 3; i++)
		{
			Buy("10 Adventure Points");
			Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"You got")));
			CloseBox("OneButton/btn0");
		}
		// 1 odin left for a price of 3: the code's own refusal, offering the odin tab
		Touch("10 Adventure Points");
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"Not enough Odin. Buy Odin in the shop?\"")));
		Assert.Equal(1, Resource("shop-3", TM_ResourceType.odin));
		// btn1 declines the offer of the odin tab.
		CloseBox("TwoButton/btn1");

		// gold boosts at 500 gold: 1000 gold buys two
		Program.Execute("touch " + m_strShop + "tab_boost");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"Gold Boost x1\"")));
		for (int i = 0; i < 2; i++)
		{
			Buy("Gold Boost x1");
			Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"You got Gold Boost x1.")));
			CloseBox("OneButton/btn0");
		}
		Touch("Gold Boost x1");
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"Not enough gold.\"")));
		Assert.Equal(0, Resource("shop-3", TM_ResourceType.gold));
		Assert.Equal(2, Resource("shop-3", TM_ResourceType.gold_boost));
		// the boost tab shows fame in the top menu; the gold shown again on the gear tab is what is left
		CloseBox("OneButton/btn0");
		Program.Execute("touch " + m_strShop + "tab_gear");
		Assert.True(TestGame.RunUntil(() => Shows(m_strGold + "0\"")));
	}

	[Fact]
	public void ARealMoneyItemIsListedAtTheStorePrice_UnpaidOrWithoutAReceiptTheServerKnowsItIsRefused()
	{
		TestGame.EnterTown("shop-5", "ShopCash");
		Program.Execute("touch /ui_castle_town01/m_vTopMenu/Odin");
		Assert.True(TestGame.RunUntil(() => Shows(m_strItem + "/m_vNameLabel  \"50 Odin\"")));
		// The price text shown is the store's price.
		Assert.Contains(m_strItem + "/m_vPrice  \"\\ 550\"", TestGame.Screen());

		Buy("50 Odin");
		// Without the paid setting, the purchase fails and no odin is added.
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"The purchase failed: billing unavailable\"")));
		CloseBox("OneButton/btn0");
		Assert.Contains(m_strShop + "m_vTopMenu/m_vOdinText  \"10\"", TestGame.Screen());
		Assert.Equal(10, Resource("shop-5", TM_ResourceType.odin));

		// paid by the test's own setting: the order goes to the game's server, which holds no receipt of it and refuses it
		Touch("50 Odin");
		Assert.True(TestGame.RunUntil(() => Shows(m_strBox + "m_vMessageLabel  \"Buy this item?\"")));
		// The refusal adds no odin; 10 odin stay.
		Paid(m_strBox + "TwoButton/btn0", m_strBox + "m_vMessageLabel  \"The purchase receipt is not valid.\"");
		Assert.Equal(10, Resource("shop-5", TM_ResourceType.odin));
	}

	[Fact]
	public void MysteryBoxInTheTownTakesOdinAndAddsTheReward_WithoutOdinItIsRefused()
	{
		const string strPopup = "/ui_castle_town01/m_vPopupUIs/popup_mystery_box(Clone)/";
		TestGame.EnterTown("shop-4", "ShopLucky");
		// Each opening costs 5 odin, so the 10 odin go to 5, then 0. The expression 5 - 5 * i
		// gives those values.
		for (int i = 0; i < 2; i++)
		{
			long lBefore = Rewards("shop-4");
			Program.Execute("touch /ui_castle_town01/button_3");	// the town's chest
			Assert.True(TestGame.RunUntil(() => Shows(m_strTownBox + "m_vMessageLabel  \"Open the mystery box for 5 Odin?\"")));
			Program.Execute("touch " + m_strTownBox + "TwoButton/btn0");
			// the four cards and the final one, the odin left after the price
			Assert.True(TestGame.RunUntil(() => Shows(strPopup + "Odin  \"" + (5 - 5 * i) + "\"")));
			Assert.Equal(5 - 5 * i, Resource("shop-4", TM_ResourceType.odin));
			// The final card shows how many rewards were added: the change in the sum of the
			// reward resources.
			Assert.Contains(strPopup + "placefinal/m_vFinalOBJ(Clone)/m_vMaterialItemLabel  \"" + (Rewards("shop-4") - lBefore) + "\"", TestGame.Screen());
			Assert.True(Rewards("shop-4") > lBefore);
			Program.Execute("touch " + strPopup + "close");
			Assert.True(TestGame.RunUntil(() => !Shows(strPopup)));
		}
		// no key and no odin: the code's refusal before any call
		Program.Execute("touch /ui_castle_town01/button_3");
		Assert.True(TestGame.RunUntil(() => Shows(m_strTownBox + "m_vMessageLabel  \"Open the mystery box for 5 Odin?\"")));
		Program.Execute("touch " + m_strTownBox + "TwoButton/btn0");
		Assert.True(TestGame.RunUntil(() => Shows(m_strTownBox + "m_vMessageLabel  \"Not enough Odin. Buy Odin in the shop?\"")));
		// The refusal comes before the popup, which never opens.
		Assert.True(TestGame.RunUntil(() => !Shows(strPopup)));
	}

	[Fact]
	public void TheTownsAtlasButtonShowsTheClassWearingTheSetOfTheItemChart()
	{
		const string strAtlas = "/ui_scene_item_atlas/";
		TestGame.EnterTown("shop-6", "ShopBook");
		Program.Execute("touch /ui_castle_town01/item_atlas");
		Assert.True(TestGame.RunUntil(() => Shows(strAtlas + "m_vSelectGroupLocalize  \"Flame Guard\"")));
		string strScreen = TestGame.Screen();
		Assert.Contains(strAtlas + "m_vCharacterClassName  \"Berserker\"", strScreen);
		Assert.Contains(strAtlas + "m_vSelectSetLocalize  \"Fire set\"", strScreen);
		// the ten parts of set 0 of group 101 (fire), at the atlas's grade and level, and the stats they add to the class
		for (int i = 0; i < 10; i++)
		{
			Assert.Contains(strAtlas + "item" + i + "/m_vItemElementIcon  [element_fire]", strScreen);
			// Parts 0 to 6 show icons 1101 to 1107; parts 7 to 9 are checked only for their
			// element.
			if (i < 7) Assert.Contains(strAtlas + "item" + i + "/m_vItemIcon/small" + i + "(Clone)  [icon_item_" + (1101 + i) + "]", strScreen);	// the accessories have no icon set
		}
		Assert.Contains(strAtlas + "m_vLevelLabel  \"Lv. 20\"", strScreen);
		Assert.Contains(strAtlas + "grade_name  \"Ancient\"", strScreen);
		Assert.Contains(strAtlas + "stat_name0  \"Attack\"", strScreen);
		Assert.Contains(strAtlas + "stat_value0  \"160\"", strScreen);
		Assert.Contains(strAtlas + "stat_name2  \"HP\"", strScreen);
		Assert.Contains(strAtlas + "stat_value2  \"960\"", strScreen);
	}

	[Fact]
	public void TheTownsSetPackageButtonPricesTheSetAtTheStorePrice_UnpaidOrWithoutAKnownReceiptTheSetIsRefused()
	{
		const string strAtlas = "/ui_scene_item_atlas/";
		TestGame.EnterTown("shop-7", "ShopSets");
		// The item count is taken before any attempt; both refusals must leave it unchanged.
		long lItems = TestGame.a_vServer.a_vState.FindByID("shop-7").m_vITEMs.Count;
		Program.Execute("touch /ui_castle_town01/set_package");
		Assert.True(TestGame.RunUntil(() => Shows(strAtlas + "m_vChemiPackageCostLabel  \"\\ 330\"")));
		Assert.Contains(strAtlas + "m_vChemiPackageLabel  \"A full Flame Guard set of Weapons\"", TestGame.Screen());
		Assert.Contains(strAtlas + "grade_name  \"Hero\"", TestGame.Screen());

		Program.Execute("touch " + strAtlas + "m_vBuyBtn");
		Assert.True(TestGame.RunUntil(() => Shows(strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"Buy this item?\"")));
		Program.Execute("touch " + strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0");
		Assert.True(TestGame.RunUntil(() => Shows(strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"The purchase failed: billing unavailable\"")));
		Assert.Equal(lItems, TestGame.a_vServer.a_vState.FindByID("shop-7").m_vITEMs.Count);

		// paid by the test's own setting: the server holds no receipt of the order and refuses the set
		Program.Execute("touch " + strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/OneButton/btn0");
		Program.Execute("touch " + strAtlas + "m_vBuyBtn");
		Assert.True(TestGame.RunUntil(() => Shows(strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"Buy this item?\"")));
		Paid(strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/TwoButton/btn0", strAtlas + "m_vPopupUIs/popup_msgbox(Clone)/m_vMessageLabel  \"The purchase receipt is not valid.\"");
		Assert.Equal(lItems, TestGame.a_vServer.a_vState.FindByID("shop-7").m_vITEMs.Count);
	}

	[Fact]
	public void TheTownsEventButtonOpensTheShopsPackageTabAtItsPackage()
	{
		TestGame.EnterTown("shop-8", "ShopEvents");
		Assert.True(TestGame.RunUntil(() => Shows("/ui_castle_town01/event_button/label  \"A pack of Odin\"")));
		Program.Execute("touch /ui_castle_town01/event_button/banner");
		const string strPackage = m_strShop + "m_vPackageGrid/m_vPackage(Clone)/";
		Assert.True(TestGame.RunUntil(() => Shows(strPackage + "m_vNameLabel  \"Odin Package (100 Odin)\"")));
		Assert.Contains(strPackage + "m_vPrice  \"\\ 1,100\"", TestGame.Screen());
		// The package tab shows no regular item cells.
		Assert.DoesNotContain(m_strItem, TestGame.Screen());
	}

	// the mystery box's rewards the account holds (halcons, magic stone, ingots)
	static long Rewards(string strUser)
	{
		long l = 0;
		// The loop counts every resource type between thunder_halcon and mithril_ingot in the
		// enum's order.
		for (TM_ResourceType e = TM_ResourceType.thunder_halcon; e <= TM_ResourceType.mithril_ingot; e++) l += Resource(strUser, e);
		return l;
	}
}
