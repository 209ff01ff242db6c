// The inventory screen and the item prefabs as their scene and prefab files hold them: the arrays, tab controls,
// detail popups and item templates that the code looks up and never sets itself.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterInventory()
	{
		// An item of the lists: its control, a touch area and the touch that shows it (OnItemClick).
		foreach (string strItem in new[] { "ui_item", "ui_item_small", "ui_item_dungeon_small" })
		{
			Resources.RegisterPrefab(strItem, vOBJ =>
			{
				TM_ItemCtrl vItem = vOBJ.AddComponent<TM_ItemCtrl>();
				// NGUI delivers a touch only to an object with a collider, so the collider goes on
				// before the trigger.
				vOBJ.AddComponent<BoxCollider2D>();
				vOBJ.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vItem, "OnItemClick"));
				// Runs last, once the item's own components exist.
				Labels(vOBJ);
			});
		}
		RegisterMaterialsBox();
		// The better gear popup: the equipped and the gained item, the main stat's title, the option lines, and its equip and next buttons.
		Resources.RegisterPrefab("popup_shiftitem", vOBJ =>
		{
			MonoBehaviour vShift = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ShiftItemCtrl"));
			((GameObject[])Fill(vShift, "m_vOption", vOBJ, Numbered("option", 2)))[1].AddComponent<UILabel>();
			Touch(Child(vOBJ, "equip"), vShift, "OnShiftITEM");
			Touch(Child(vOBJ, "next"), vShift, "DoNextStep");
			Labels(vOBJ);
		});
		// The icon set: one sprite per icon type, big and small.
		Resources.RegisterPrefab("ui_item_icon", vOBJ =>
		{
			Component vIcon = vOBJ.AddComponent(Game("TM_ItemIconCtrl"));
			// big0 through big15 and small0 through small15, in icon type order.
			Fill(vIcon, "m_vIconDefaultSet", vOBJ, Numbered("big", 16));
			Fill(vIcon, "m_vIconSmallSet", vOBJ, Numbered("small", 16));
		});
	}

	// The town's materials box button, and the box: its tabs (all, minerals, boosts, others), close, and a row of it.
	static void MaterialsBoxButton(Component vUI)
	{
		Touch(Child(vUI.gameObject, "materialsbox"), (MonoBehaviour)vUI, "OpenMaterialsBoxPopup");
	}

	static void RegisterMaterialsBox()
	{
		Resources.RegisterPrefab("popup_materialsbox", vOBJ =>
		{
			TM_MaterialBoxCtrl vBox = vOBJ.AddComponent<TM_MaterialBoxCtrl>();
			// The tab and select arrays share TM_MaterialType's order, so entry i of each belongs
			// to the same tab.
			string[] vTabs = Names(typeof(TM_MaterialType));
			foreach (GameObject vTab in (GameObject[])Fill(vBox, "m_vTabObjs", vOBJ, Prefix("tab_", vTabs)))
				Touch(vTab, vBox, "RestTabs").parameters[0].obj = vTab;
			Fill(vBox, "m_vTabSelectObjs", vOBJ, Prefix("select_", vTabs));
			Touch(Child(vOBJ, "close"), vBox, "OnCloseMaterialBox");
		});
		Resources.RegisterPrefab("ui_material_item", vOBJ => vOBJ.AddComponent<TM_MaterialBoxItemCtrl>());
	}

	static void Inventory(Component vUI)
	{
		TopMenu(vUI, TM_MenuStyle.Inventory);
		GameObject vRoot = vUI.gameObject;
		Set(vUI, "m_vRootUI", vRoot);	// the root UI holds the top menu, whose gold the code refreshes after a call
		Fill(vUI, "m_vCharSLOTs", vRoot, Numbered("char", 3));
		GameObject[] vTabs = (GameObject[])Fill(vUI, "m_vInventoryTabList", vRoot, Names(vUI.GetType().GetNestedType("TM_InventoryTabType", m_eFlags)));
		// Indexed by TM_InventoryTabType. Entry 0 is null and the loop starts at 1, so tab 0 gets
		// no control. The code below relies on tab 2 being grow, tabs 3 to 5 being mix, advance
		// and transcend, and tab 7 being sell.
		string[] vTabTypes = { null, "TM_CharacterInfoCtrl", "TM_GrowItemCtrl", "TM_MixItemCtrl", "TM_AdvancementItemCtrl", "TM_TranscendItemCtrl", "TM_ReinforceItemCtrl", "TM_ItemSellCtrl" };
		for (int i = 1; i < vTabs.Length; i++) vTabs[i].AddComponent(Game(vTabTypes[i]));
		// grade0 through grade7, one label per grade box.
		Fill(vTabs[7].GetComponent(Game("TM_ItemSellCtrl")), "m_vCheckBoxLabels", vTabs[7], Numbered("grade", 8));
		// sell all: its button, the grade boxes that pick the tab's items of a grade, the sell and cancel buttons
		MonoBehaviour vSell = (MonoBehaviour)vTabs[7].GetComponent(Game("TM_ItemSellCtrl"));
		Fill(vSell, "m_vCheckMarks", vTabs[7], Numbered("mark", 8));
		// Each box passes itself to OnCheckBoxClick, so one handler serves all eight.
		foreach (GameObject vBox in (GameObject[])Fill(vSell, "m_vCheckBoxs", vTabs[7], Numbered("box", 8)))
			Touch(vBox, vSell, "OnCheckBoxClick").parameters[0].obj = vBox;
		Touch(Child(vTabs[7], "sell"), vSell, "OnSellAllItem");
		Touch(Child(vTabs[7], "cancel"), vSell, "OnSellItemCancel");
		Touch(Child(vRoot, "btn_sell_all"), (MonoBehaviour)vUI, "OnItemSellAll");
		Component vGrow = vTabs[2].GetComponent(Game("TM_GrowItemCtrl"));
		// the grow tab: its item, the auto-register grade boxes, and ten material slots, each with its flying icon and background
		((GameObject)Get(vGrow, "m_vItemUI")).AddComponent<TM_ItemCtrl>();
		Fill(vGrow, "m_vPopupAutoRegCheckLabel", vTabs[2], Numbered("autoreg", 8));
		Fill(vGrow, "m_vPopupAutoRegCheckMark", vTabs[2], Numbered("automark", 8));
		Fill(vGrow, "m_vPopupAutoRegCheckBox", vTabs[2], Numbered("autobox", 8));
		Fill(vGrow, "m_vPopupAutoRegGradeObj", vTabs[2], Numbered("autograde", 8));
		GameObject[] vSlots = (GameObject[])Fill(vGrow, "m_vGrowSlotSet", vTabs[2], Numbered("slot", 10));
		foreach (GameObject vSlot in vSlots) vSlot.AddComponent<UIWidget>();
		Fill(vGrow, "m_vGrowSlotBG", vTabs[2], Numbered("slotbg", 10));
		Fill(vGrow, "m_vGrowSlotICON", vTabs[2], Numbered("sloticon", 10));
		Fill(vGrow, "m_vGrowItemUpgrade", vTabs[2], Numbered("slotupgrade", 10));
		Fill(vGrow, "m_vGrowItemSet", vTabs[2], Numbered("slotitem", 10));
		// Substring(11) drops the first eleven characters: "m_vGrowTweenICONSet" gives "nICONSet".
		// The names therefore run nICONSet0 through nICONSet9 and nBGSet0 through nBGSet9.
		foreach (string strSet in new[] { "m_vGrowTweenICONSet", "m_vGrowTweenBGSet" })
			foreach (GameObject vTween in (GameObject[])Fill(vGrow, strSet, vTabs[2], Numbered(strSet.Substring(11), 10)))
				Tweens(vTween);
		Touch(Child(vTabs[2], "start"), (MonoBehaviour)vUI, "OnItemGrowthStartBtnClick");
		Touch(Child(vTabs[2], "fast"), (MonoBehaviour)vUI, "OnFastGrowth");
		// the mix, advance and transcend tabs: their items, start buttons and the flying material (the mix shows its result when it lands)
		foreach ((int iTab, string[] vItems, string strButton, string strStart, string strTween) in new[] {
			(3, new[] { "m_vItemUI", "m_vMatItemUI", "m_vResultItemUI" }, "m_vMixBtn", "OnItemMixStartBtnClick", "m_vMixItem"),
			(4, new[] { "m_vItemUI" }, "m_vAdvancementBtn", "OnItemAdvancementStartBtnClick", "m_vRequireElementalStoneIMGInfo"),
			(5, new[] { "m_vItemUI", "m_vMatItemUI" }, "m_vTransBtn", "OnItemTranscendStartBtnClick", "m_vTransMaterialItem") })
		{
			Component vTab = vTabs[iTab].GetComponent(Game(vTabTypes[iTab]));
			foreach (string strItem in vItems) ((GameObject)Get(vTab, strItem)).AddComponent<TM_ItemCtrl>();
			Touch((GameObject)Get(vTab, strButton), (MonoBehaviour)vUI, strStart);
			object vTween = Get(vTab, strTween);
			// The tween field may hold a GameObject or a component; either way the tweens go on
			// its object.
			TweenAlpha vLand = Tweens(vTween as GameObject ?? ((Component)vTween).gameObject);
			// Only the mix reacts when its flying material lands. The other tabs' tweens finish
			// with no callback.
			if (iTab == 3) vLand.onFinished.Add(new EventDelegate((MonoBehaviour)vTab, "OnItemMixFinished"));
		}
		Fill(vUI, "m_vItemListGrid", vRoot, Names(typeof(TM_InventoryIconType)));
		Touch(Child(vRoot, "btn_inven_levelup"), (MonoBehaviour)vUI, "OnInventoryLevelup");
		// The panel goes on a child that carries the field's own name.
		Set(vUI, "m_vItemListPanel", Child(vRoot, "m_vItemListPanel").AddComponent<UIPanel>());
		string[] vItemTabs = Names(typeof(TM_ItemTabType));
		foreach (GameObject vTab in (GameObject[])Fill(vUI, "m_vItemTabList", vRoot, Prefix("tab_", vItemTabs)))
			Touch(vTab, (MonoBehaviour)vUI, "OnEquipTabSelect").parameters[0].obj = vTab;
		Fill(vUI, "m_vItemTabSelectList", vRoot, Prefix("select_", vItemTabs));
		Fill(vUI, "m_vItemTabNewList", vRoot, Prefix("new_", vItemTabs));
		GameObject[] vPopups = (GameObject[])Fill(vUI, "m_vPopupDetail", vRoot, Names(vUI.GetType().GetNestedType("TM_PopupDetailType", m_eFlags)));
		string[] vPopupTypes = { "TM_CharacterInfoCtrl", "TM_DetailinfoCtrl", "TM_DetailinfoCtrl", "TM_MineralInfoCtrl", "TM_ItemResultCtrl", "TM_ItemResultCtrl" };
		// Each popup's control is added in TM_PopupDetailType order: 1 and 2 are the item detail
		// views, 4 and 5 the results. All of them start hidden.
		for (int i = 0; i < vPopups.Length; i++) { vPopups[i].AddComponent(Game(vPopupTypes[i])); vPopups[i].SetActive(false); }
		// the result popups: the item after the smith's work, and the close button that goes back to the inventory
		for (int i = 4; i < vPopups.Length; i++)
		{
			((GameObject)Get(vPopups[i].GetComponent(Game("TM_ItemResultCtrl")), "m_vItemUI")).AddComponent<TM_ItemCtrl>();
			Touch(Child(vPopups[i], "close"), (MonoBehaviour)vUI, "OnCloseItemResultPopup");
		}
		// the item and compare popups: each shows its item, and its buttons (each with its text) equip, release all, sell and lock that item
		GameObject[] vDetails = (GameObject[])Fill(vUI, "m_vDetailItem", vPopups[1], Names(vUI.GetType().GetNestedType("TM_DetailPopupItemType", m_eFlags)));
		for (int i = 0; i < vDetails.Length; i++)
		{
			vDetails[i].AddComponent<TM_ItemCtrl>();
			vDetails[i].transform.SetParent(vPopups[i + 1].transform, false);
			MonoBehaviour vInfo = (MonoBehaviour)vPopups[i + 1].GetComponent(Game("TM_DetailinfoCtrl"));
			foreach ((string strButton, MonoBehaviour vTarget, string strMethod) in new[] { ("m_vEquipButton", (MonoBehaviour)vUI, "OnEquipPopup"),
				("m_vAllReleaseButton", (MonoBehaviour)vUI, "OnAllReleasePopup"), ("m_vSellButton", (MonoBehaviour)vUI, "OnItemSell"), ("m_vLockButton", vInfo, "OnLock") })
			{
				GameObject vButton = (GameObject)Get(vInfo, strButton);
				// Each button passes the detail item it sits with, so one handler serves both
				// popups.
				Touch(vButton, vTarget, strMethod).parameters[0].obj = vDetails[i];
				((Component)Get(vInfo, strButton + "Text")).transform.SetParent(vButton.transform, false);
			}
			// the stats, each with its mark of the equipped item's compared (up or down)
			foreach ((string strField, string strName) in new[] { ("m_vItemStatTypeName", "stat_name"), ("m_vItemStat", "stat"), ("m_vItemStatCompareImg", "stat_compare") })
				Fill(vInfo, strField, vPopups[i + 1], Numbered(strName, 3));
			// the smith's buttons, one per TM_SmithType, each opening its tab for that item
			string[] vSmiths = { "OnGrowItem", "OnMixItem", "OnAdvancement", "OnTranscend", "OnReinforce" };
			// vSmiths pairs with TM_SmithType's names by index; the loop runs over vSmiths' five
			// entries.
			UISprite[] vSmithBtns = (UISprite[])Fill(vInfo, "m_vSmithBtnSet", vPopups[i + 1], Names(vInfo.GetType().GetNestedType("TM_SmithType", m_eFlags)));
			for (int n = 0; n < vSmiths.Length; n++)
				Touch(vSmithBtns[n].gameObject, (MonoBehaviour)vUI, vSmiths[n]).parameters[0].obj = vDetails[i];
		}
		string[] vParts = Names(typeof(TM_EquipPart));
		// Slots, items and rarities follow TM_EquipPart's order. Each slot passes itself to
		// OnEquipSlotDetail.
		foreach (GameObject vSlot in (GameObject[])Fill(vUI, "m_vEquipSlot", vRoot, Prefix("slot_", vParts)))
			Touch(vSlot, (MonoBehaviour)vUI, "OnEquipSlotDetail").parameters[0].obj = vSlot;
		foreach (GameObject vItem in (GameObject[])Fill(vUI, "m_vEquipItem", vRoot, Prefix("equip_", vParts)))
			vItem.AddComponent<TM_ItemCtrl>();
		Fill(vUI, "m_vEquipSlotRarity", vRoot, Prefix("rarity_", vParts));
		string[] vSets = Numbered("set", 3);
		Fill(vUI, "m_vEquipSlotBtnSet", vRoot, vSets);
		Fill(vUI, "m_vEquipSlotSetArrow", vRoot, Prefix("arrow_", vSets));
		Fill(vUI, "m_vEquipSlotSetImage", vRoot, Prefix("image_", vSets));
		string[] vChemis = Numbered("chemi", 5);
		Fill(vUI, "m_vChemiIcon", vRoot, vChemis);
		Fill(vUI, "m_vChemiValue", vRoot, Prefix("value_", vChemis));
		Fill(vUI, "m_vChemiTransform", vRoot, Prefix("place_", vChemis));
		// This runs last, so every localized text created or moved under the root above gets its
		// label.
		Labels(vRoot);
	}

	// An object that flies: its position, scale and alpha tweens, still until played.
	static TweenAlpha Tweens(GameObject vOBJ)
	{
		// Tweens start disabled, since an enabled tweener plays on its own. The alpha is returned
		// so a caller can hook its end.
		vOBJ.AddComponent<TweenPosition>().enabled = false;
		vOBJ.AddComponent<TweenScale>().enabled = false;
		TweenAlpha vAlpha = vOBJ.AddComponent<TweenAlpha>();
		vAlpha.enabled = false;
		return vAlpha;
	}

	/// <summary>
	/// Zero-based with no padding: ("slot", 10) gives slot0 through slot9.
	/// </summary>
	static string[] Numbered(string strPrefix, int iCount)
	{
		string[] vNames = new string[iCount];
		for (int i = 0; i < iCount; i++) vNames[i] = strPrefix + i;
		return vNames;
	}

	// A localized text sits on a label: each UILocalize under the object gets its UILabel.
	static void Labels(GameObject vOBJ)
	{
		// Inactive children count too, since the popups start hidden. A label that is already
		// present is kept.
		foreach (UILocalize vKEY in vOBJ.GetComponentsInChildren<UILocalize>(true))
			if (vKEY.GetComponent<UILabel>() == null) vKEY.gameObject.AddComponent<UILabel>();
	}
}
