// The shop's scene and prefabs: the shop's tabs and panels, its item cell, the town's mystery box popup and the item
// atlas reached from the town.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterShop()
	{
		// The billing store prices the products the game's shop rows sell for real money.
		GoogleIAPStandIn.m_fnPrice = strSKU => TM_ShopMGR.a_inst.GetShopItem(strSKU)?.a_vShopData.a_iPriceValue.ToString();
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
		// The result of a gear purchase: its grid of items and the OK button.
		Resources.RegisterPrefab("popup_shop_result", vOBJ =>
		{
			TM_ShopResultItemCtrl vResult = vOBJ.AddComponent<TM_ShopResultItemCtrl>();
			Button(Child(vOBJ, "ok"), out _).onClick.Add(new EventDelegate(vResult, "OnClose"));
		});
		// The item atlas: the scene that the town's atlas button names.
		Scene("ui_scene_item_atlas", "TM_ItemAtlasUI", vUI => { TopMenu(vUI, TM_MenuStyle.Book); Atlas(vUI); });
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
				GameObject[] vMarks = (GameObject[])Fill(vTemplate.AddComponent<TM_ItemCtrl>(), "m_vSelectElemental", vTemplate, Prefix("element", new[] { "0", "1", "2", "3", "4", "5", "6" }));
				for (int i = 0; i < vMarks.Length; i++) vMarks[i].AddComponent<UISprite>().spriteName = "icon_resource_" + (TM_ResourceType.thunder_halcon + i);	// the resource's mark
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
	// them from being filled), the list hidden behind a result, and the banner width and turn time that the scene holds.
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
		Set(vUI, "m_vHideMenu", new[] { ((Component)Get(vUI, "m_vGrid")).gameObject });
		Set(vUI, "m_iBannerWidth", 600);
		Set(vUI, "m_fRefreshTime", 5f);
		// the package template (hidden): a cell whose touch buys its package
		UITexture vPackage = (UITexture)Get(vUI, "m_vPackage");
		EventDelegate vBuy = Touch(vPackage.gameObject, vPackage.gameObject.AddComponent<TM_ShopItemCtrl>(), "OnItemClick");
		vBuy.parameters[0].obj = vPackage.gameObject;
		vPackage.gameObject.SetActive(false);
	}

	// The town's event button: its banner (with a mark) under the button, touched to open the shop at the package the
	// banner names, and its label.
	static void EventButton(Component vUI)
	{
		GameObject vButton = Child(vUI.gameObject, "event_button");
		GameObject vBanner = Child(vButton, "banner");
		Child(vBanner, "mark");
		Touch(vBanner, (MonoBehaviour)vUI, "OpenShopPackage").parameters[0].obj = vBanner.AddComponent<TM_ShopBannerCtrl>();
		Set(vUI, "m_vEventBtnTexture", new[] { vBanner.AddComponent<UITexture>() });
		GameObject vLabel = Child(vButton, "label");
		Set(vUI, "m_vEventBtnText", new[] { vLabel.AddComponent<UILabel>() });
		vLabel.AddComponent<UILocalize>();
	}

	// The town's item atlas and set package buttons: the scene loader and the atlas type passed to the handler.
	static void AtlasButton(Component vUI)
	{
		foreach (TM_AtlasType eType in new[] { TM_AtlasType.basic, TM_AtlasType.package })
		{
			GameObject vButton = Child(vUI.gameObject, eType == TM_AtlasType.basic ? "item_atlas" : "set_package");
			TM_SceneLoader vLoader = vButton.AddComponent<TM_SceneLoader>();
			vLoader.a_strTargetScene = "ui_scene_item_atlas";
			EventDelegate vCall = Touch(vButton, (MonoBehaviour)vUI, "OnClickInsertItemAtlas");
			vCall.parameters[0].obj = vLoader;
			TM_IndexCtrl vIndex = vButton.AddComponent<TM_IndexCtrl>();
			vIndex.a_iIndex = (int)eType;
			vCall.parameters[1].obj = vIndex;
		}
	}

	// The atlas scene: the type parts, the class arrows and places, the ten worn items with their grade colours and
	// the chemistry line's part marks, the chemistry and stat labels, the element marks with their colours, and the
	// set package's buy button.
	static void Atlas(Component vUI)
	{
		Fill(vUI, "m_vAtlasTypeObj", vUI.gameObject, Names(typeof(TM_AtlasType)));
		Fill(vUI, "m_vCharacterSelectButton", vUI.gameObject, new[] { "class_left", "class_right" });
		Transform[] vSlots = (Transform[])Fill(vUI, "m_vCharSLOTs", vUI.gameObject, Numbered("slot", 3));
		Set(vUI, "m_vCharacterVisible", Array.ConvertAll(vSlots, t => t.gameObject));
		Fill(vUI, "m_vItemCtrl", vUI.gameObject, Numbered("item", 10));
		Fill(vUI, "m_vGradeColorSprite", vUI.gameObject, Numbered("grade", 10));
		Component vLines = (Component)Get(vUI, "m_vChemiLine");
		Fill(vLines, "m_vItemColorSet", vLines.gameObject, Numbered("part", 10));
		Fill(vUI, "m_vGradeLocalize", vUI.gameObject, new[] { "grade_name" });
		Fill(vUI, "m_vChemistryName", vUI.gameObject, Numbered("chemi_name", 4));
		Fill(vUI, "m_vChemistryValue", vUI.gameObject, Numbered("chemi_value", 4));
		Fill(vUI, "m_vEquipStateName", vUI.gameObject, Numbered("stat_name", 6));
		Fill(vUI, "m_vEquipStateValue", vUI.gameObject, Numbered("stat_value", 6));
		string[] vElements = { "fire", "ice", "thunder", "poison", "dark" };
		foreach (string strField in new[] { "m_vElementNameIcon", "m_vElementValueIcon" })
			foreach (GameObject vIcon in (GameObject[])Fill(vUI, strField, vUI.gameObject, Prefix(strField + "_", vElements)))
				vIcon.AddComponent<UISprite>();
		Set(vUI, "m_vElementColor", new Color32[] { new Color32(255, 0, 0, 255), new Color32(0, 128, 255, 255), new Color32(255, 255, 0, 255), new Color32(0, 255, 0, 255), new Color32(128, 0, 255, 255) });
		Touch((GameObject)Get(vUI, "m_vBuyBtn"), (MonoBehaviour)vUI, "OnClickChemiPackage");
		Set(vUI, "m_vArrow", new GameObject[0]);
		Set(vUI, "m_vHideSetting", new GameObject[0]);
		Labels(vUI.gameObject);
	}
}
