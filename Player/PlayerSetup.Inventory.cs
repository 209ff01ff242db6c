// The inventory screen and the item prefabs as their scene and prefab files hold them: the arrays, tab controls,
// detail popups and item templates that the code looks up and never sets itself.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterInventory()
	{
		// An item of the lists: its control, a touch area and the touch that shows it (OnItemClick).
		foreach (string strItem in new[] { "ui_item", "ui_item_small" })
		{
			Resources.RegisterPrefab(strItem, vOBJ =>
			{
				TM_ItemCtrl vItem = vOBJ.AddComponent<TM_ItemCtrl>();
				vOBJ.AddComponent<BoxCollider2D>();
				vOBJ.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vItem, "OnItemClick"));
				Labels(vOBJ);
			});
		}
		// The icon set: one sprite per icon type, big and small.
		Resources.RegisterPrefab("ui_item_icon", vOBJ =>
		{
			Component vIcon = vOBJ.AddComponent(Game("TM_ItemIconCtrl"));
			Fill(vIcon, "m_vIconDefaultSet", vOBJ, Numbered("big", 16));
			Fill(vIcon, "m_vIconSmallSet", vOBJ, Numbered("small", 16));
		});
	}

	static void Inventory(Component vUI)
	{
		TopMenu(vUI, TM_MenuStyle.Inventory);
		GameObject vRoot = vUI.gameObject;
		Fill(vUI, "m_vCharSLOTs", vRoot, Numbered("char", 3));
		GameObject[] vTabs = (GameObject[])Fill(vUI, "m_vInventoryTabList", vRoot, Names(vUI.GetType().GetNestedType("TM_InventoryTabType", m_eFlags)));
		string[] vTabTypes = { null, "TM_CharacterInfoCtrl", "TM_GrowItemCtrl", "TM_MixItemCtrl", "TM_AdvancementItemCtrl", "TM_TranscendItemCtrl", "TM_ReinforceItemCtrl", "TM_ItemSellCtrl" };
		for (int i = 1; i < vTabs.Length; i++) vTabs[i].AddComponent(Game(vTabTypes[i]));
		Fill((Component)vTabs[7].GetComponent(Game("TM_ItemSellCtrl")), "m_vCheckBoxLabels", vTabs[7], Numbered("grade", 8));
		Fill((Component)vTabs[7].GetComponent(Game("TM_ItemSellCtrl")), "m_vCheckMarks", vTabs[7], Numbered("mark", 8));
		Component vGrow = vTabs[2].GetComponent(Game("TM_GrowItemCtrl"));
		Fill(vGrow, "m_vPopupAutoRegCheckLabel", vTabs[2], Numbered("autoreg", 8));
		Fill(vUI, "m_vItemListGrid", vRoot, Names(typeof(TM_InventoryIconType)));
		Set(vUI, "m_vItemListPanel", Child(vRoot, "m_vItemListPanel").AddComponent<UIPanel>());
		string[] vItemTabs = Names(typeof(TM_ItemTabType));
		foreach (GameObject vTab in (GameObject[])Fill(vUI, "m_vItemTabList", vRoot, Prefix("tab_", vItemTabs)))
			vTab.AddComponent<BoxCollider2D>();
		Fill(vUI, "m_vItemTabSelectList", vRoot, Prefix("select_", vItemTabs));
		Fill(vUI, "m_vItemTabNewList", vRoot, Prefix("new_", vItemTabs));
		GameObject[] vPopups = (GameObject[])Fill(vUI, "m_vPopupDetail", vRoot, Names(vUI.GetType().GetNestedType("TM_PopupDetailType", m_eFlags)));
		string[] vPopupTypes = { "TM_CharacterInfoCtrl", "TM_DetailinfoCtrl", "TM_DetailinfoCtrl", "TM_MineralInfoCtrl", "TM_ItemResultCtrl", "TM_ItemResultCtrl" };
		for (int i = 0; i < vPopups.Length; i++) { vPopups[i].AddComponent(Game(vPopupTypes[i])); vPopups[i].SetActive(false); }
		foreach (GameObject vItem in (GameObject[])Fill(vUI, "m_vDetailItem", vPopups[1], Names(vUI.GetType().GetNestedType("TM_DetailPopupItemType", m_eFlags))))
			vItem.AddComponent<TM_ItemCtrl>();
		string[] vParts = Names(typeof(TM_EquipPart));
		Fill(vUI, "m_vEquipSlot", vRoot, Prefix("slot_", vParts));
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
		Labels(vRoot);
	}

	static string[] Numbered(string strPrefix, int iCount)
	{
		string[] vNames = new string[iCount];
		for (int i = 0; i < iCount; i++) vNames[i] = strPrefix + i;
		return vNames;
	}

	// A localized text sits on a label: each UILocalize under the object gets its UILabel.
	static void Labels(GameObject vOBJ)
	{
		foreach (UILocalize vKEY in vOBJ.GetComponentsInChildren<UILocalize>(true))
			if (vKEY.GetComponent<UILabel>() == null) vKEY.gameObject.AddComponent<UILabel>();
	}
}
