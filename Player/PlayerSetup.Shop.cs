// The shop's scene and prefabs: the shop's tabs and panels, its item cell, and the town's mystery box popup.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterShop()
	{
		// Shop item cell: its button buys the cell's item; boosts show their icon on the card set's child.
		Resources.RegisterPrefab("ui_shop_item", vOBJ =>
		{
			TM_ShopItemCtrl vItem = vOBJ.AddComponent<TM_ShopItemCtrl>();
			vOBJ.AddComponent<BoxCollider2D>();
			EventDelegate vClick = new EventDelegate(vItem, "OnItemClick");
			vClick.parameters[0].obj = vOBJ;
			vOBJ.AddComponent<UIEventTrigger>().onClick.Add(vClick);
			Child(((UISprite)Get(vItem, "m_vCardSet")).gameObject, "icon").AddComponent<UISprite>();
		});
		// Mystery box: five places (four cards and the final one) with their item templates (each with its resource
		// marks, thunder halcon to thorium ingot), the labels (key, odin, price), the steps run without tweens (each
		// fake, then the final card) and the close button.
		Resources.RegisterPrefab("popup_mystery_box", vOBJ =>
		{
			TM_MysteryBoxCtrl vBox = vOBJ.AddComponent<TM_MysteryBoxCtrl>();
			Fill(vBox, "m_vItemPOSs", vOBJ, Prefix("place", new[] { "0", "1", "2", "3", "final" }));
			foreach (string strField in new[] { "m_vItemOBJ", "m_vFinalOBJ" })
			{
				GameObject vTemplate = Child(vOBJ, strField);
				Fill(vTemplate.AddComponent<TM_ItemCtrl>(), "m_vSelectElemental", vTemplate, Prefix("element", new[] { "0", "1", "2", "3", "4", "5", "6" }));
				vTemplate.SetActive(false);
				Set(vBox, strField, vTemplate);
			}
			Fill(vBox, "m_vLabels", vOBJ, Names(typeof(TM_MysteryBoxLabelType)));
			Set(vBox, "m_vOnStartBOX", new[] { new EventDelegate(vBox, "DoNEXT") });
			Set(vBox, "m_vOnFinishFAKE", new[] { new EventDelegate(vBox, "DoFINAL") });
			Button(Child(vOBJ, "close"), out _).onClick.Add(new EventDelegate(vBox, "CloseBOX"));
		});
	}

	// The shop scene: a selected mark per tab with its tab button, the scrolled panels (the root's own UIPanel keeps
	// them from being filled), and the banner width and turn time that the scene holds.
	static void Shop(Component vUI)
	{
		string[] vTabs = new string[(int)TM_ShopTabType.count];
		for (int i = 0; i < vTabs.Length; i++) vTabs[i] = ((TM_ShopTabType)i).ToString();
		GameObject[] vSelects = (GameObject[])Fill(vUI, "m_vTabSelectList", vUI.gameObject, Prefix("select_", vTabs));
		for (int i = 0; i < vTabs.Length; i++)
		{
			EventDelegate vTab = new EventDelegate((MonoBehaviour)vUI, "OnTabChanged");
			vTab.parameters[0].obj = vSelects[i];
			Button(Child(vUI.gameObject, "tab_" + vTabs[i]), out _).onClick.Add(vTab);
		}
		foreach (string strPanel in new[] { "m_vListPanel", "m_vBannerListPanel", "m_vFriendListPanel", "m_vPackageListPanel" })
			Set(vUI, strPanel, Child(vUI.gameObject, strPanel).AddComponent<UIPanel>());
		Set(vUI, "m_iBannerWidth", 600);
		Set(vUI, "m_fRefreshTime", 5f);
	}
}
