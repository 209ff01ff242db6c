// What the built game brings with it, set up on the engine stand-in: the plug-in stand-ins, the files of its
// Resources folder, and its scenes and prefabs. Scene and prefab files are not here, so each scene the game loads
// is built from its root component (and, on the same object, the UIRoot and UIPanel that NGUI screens hang from),
// with the few wirings that the scene holds and the code leaves to it.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class PlayerSetup
{
	public static void Register()
	{
		PluginStandIns.Register();
		InstallResources();
		RegisterScenes();
		RegisterPrefabs();
		RegisterPlay();
		RegisterInventory();
		RegisterShop();
		RegisterStage();
		RegisterTown();
		RegisterMissions();
		RegisterMail();
		RegisterGuild();
		RegisterSkill();
		RegisterDungeons();
		RegisterArena();
		RegisterBattlefield();
	}

	// The Resources folder ships inside the game (beside this program); the engine reads it under its data path.
	static void InstallResources()
	{
		string strFrom = Path.Combine(AppContext.BaseDirectory, "Resources");
		string strTo = Path.Combine(Application.dataPath, "Resources");
		Directory.CreateDirectory(strTo);
		foreach (string strFile in Directory.GetFiles(strFrom))
		{
			File.Copy(strFile, Path.Combine(strTo, Path.GetFileName(strFile)), true);
		}
	}

	static void RegisterScenes()
	{
		Scene("ui_scene_start", "TM_StartUI");
		Scene("ui_scene_patch", "TM_PatchUI", vUI =>
		{
			NoMenu(vUI);
			// Start runs m_vOnStartUI: the permission check; the finish object, when shown, fades and goes on to the log-in.
			Set(vUI, "m_vOnStartUI", new[] { new EventDelegate((MonoBehaviour)vUI, "CheckRuntimePermission") });
			GameObject vFinish = (GameObject)Get(vUI, "m_vFinishCtrl");
			vFinish.SetActive(false);
			TM_SceneLoader vLoader = vFinish.AddComponent<TM_SceneLoader>();
			vLoader.a_strTargetScene = "ui_scene_login";
			vFinish.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(vLoader, "LoadScene"));
		});
		Scene("ui_scene_login", "TM_LoginUI", NoMenu);
		Scene("ui_scene_character", "TM_CharacterUI", vUI =>
		{
			// Three places where the characters stand, their touch areas (drags go on to the screen), the menus and the info labels.
			NoMenu(vUI);
			string[] vSlots = { "0", "1", "2" };
			Fill(vUI, "m_vCharSLOTs", vUI.gameObject, Prefix("slot", vSlots));
			foreach (Transform vArea in (Transform[])Fill(vUI, "m_vColliderSet", vUI.gameObject, Prefix("area", vSlots)))
			{
				vArea.gameObject.AddComponent<BoxCollider>();
				vArea.gameObject.AddComponent<UIForwardEvents>().target = vUI.gameObject;
			}
			Set(vUI, "m_vUIForwardEventSet", Array.ConvertAll((Transform[])Get(vUI, "m_vColliderSet"), t => t.GetComponent<UIForwardEvents>()));
			GameObject[] vUIs = (GameObject[])Fill(vUI, "m_vUIs", vUI.gameObject, Names(vUI.GetType().GetNestedType("UIs", m_eFlags)));
			foreach (GameObject vInfo in (GameObject[])Fill(vUI, "m_vCharInfos", vUIs[3], Names(vUI.GetType().GetNestedType("CharacterInfo_Type", m_eFlags))))
			{
				if (vInfo.name == "expbar") vInfo.AddComponent<UIProgressBar>();
				else if (vInfo.name == "diagram") vInfo.AddComponent<UISprite>();
				else if (vInfo.name != "statset") vInfo.AddComponent<UILabel>();
			}
		});
		Scene("ui_castle_town01", "TM_SquareUI", vUI =>
		{
			TopMenu(vUI, TM_MenuStyle.Lobby);
			((GameObject[])Get(Get(vUI, "m_vTopMenu"), "m_vMenuGameObjects"))[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Option].AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate((MonoBehaviour)vUI, "OpenOption"));
			Fill(vUI, "m_vTownWeather", vUI.gameObject, Names(vUI.GetType().GetNestedType("TM_WeatherType", m_eFlags)));
			Fill(vUI, "m_vContentsMove", vUI.gameObject, Names(vUI.GetType().GetNestedType("TM_EventButtonType", m_eFlags)));
			StageButton(vUI);
			WireTown(vUI);
			AtlasButton(vUI);
			MailButtons(vUI);
			EventButton(vUI);
			RankingButton(vUI);
			MaterialsBoxButton(vUI);
			RTDuelInvite(vUI);
			BattlefieldInvite(vUI);
			PlunderButtons(vUI);
		});
		Scene("ui_scene_inventory", "TM_InventoryUI", Inventory);
		Scene("ui_scene_shop", "TM_ShopUI", vUI => { TopMenu(vUI, TM_MenuStyle.Shop); Shop(vUI); });
		Scene("ui_scene_guild", "TM_GuildUI", GuildScene);
		Scene("ui_scene_load", "TM_LoadUI", NoMenu);
	}

	// The prefabs whose parts the code reaches through their root component.
	static void RegisterPrefabs()
	{
		// Message box: a button group per TM_MBType, each button a trigger with its localized label that also closes the box.
		Resources.RegisterPrefab("popup_msgbox", vOBJ =>
		{
			Component vBox = vOBJ.AddComponent(Game("TM_MessageBoxCtrl"));
			TM_GameObjCtrl vClose = vOBJ.AddComponent<TM_GameObjCtrl>();
			((UILabel)Get(vBox, "m_vRTDuelTimeLabel")).gameObject.SetActive(false);
			GameObject[] vGroups = new GameObject[(int)TM_MBType.Count];
			for (TM_MBType e = TM_MBType.OneButton; e < TM_MBType.Count; e++)
			{
				vGroups[(int)e] = Child(vOBJ, e.ToString());
				vGroups[(int)e].SetActive(false);
				if (e == TM_MBType.NoneButton) continue;
				UIEventTrigger[] vTriggers = new UIEventTrigger[(int)e + 1];
				UILocalize[] vKEYs = new UILocalize[vTriggers.Length];
				for (int i = 0; i < vTriggers.Length; i++)
				{
					vTriggers[i] = Button(Child(vGroups[(int)e], "btn" + i), out vKEYs[i]);
					vTriggers[i].onClick.Add(new EventDelegate(vClose, "DestroyUI"));
				}
				string strName = e == TM_MBType.OneButton ? "One" : e == TM_MBType.TwoButton ? "Two" : "Three";
				Set(vBox, "m_v" + strName + "ButtonTriggers", vTriggers);
				Set(vBox, "m_v" + strName + "ButtonKEYs", vKEYs);
			}
			Set(vBox, "m_vButtonGroup", vGroups);
		});
		// Text input box: message, input field and OK button.
		Resources.RegisterPrefab("popup_editbox", vOBJ =>
		{
			Component vBox = vOBJ.AddComponent(Game("TM_EditBoxCtrl"));
			Button((GameObject)Get(vBox, "m_vButton"), out _);
		});
	}

	// A button: trigger, sprite and collider, and a child label with its localization key.
	static UIEventTrigger Button(GameObject vButton, out UILocalize vKEY)
	{
		vButton.AddComponent<UISprite>();
		vButton.AddComponent<BoxCollider2D>();
		GameObject vLabel = Child(vButton, "label");
		vLabel.AddComponent<UILabel>();
		vKEY = vLabel.AddComponent<UILocalize>();
		return vButton.AddComponent<UIEventTrigger>();
	}

	// An array field of the scene filled with one child object per name, each carrying the element's component.
	static Array Fill(Component vUI, string strField, GameObject vParent, string[] vNames)
	{
		FieldInfo vField = Field(vUI, strField);
		Type vType = vField.FieldType.GetElementType();
		Array vArray = Array.CreateInstance(vType, vNames.Length);
		for (int i = 0; i < vNames.Length; i++)
		{
			GameObject vOBJ = Child(vParent, vNames[i]);
			vArray.SetValue(vType == typeof(GameObject) ? vOBJ : vType == typeof(Transform) ? vOBJ.transform : (object)vOBJ.AddComponent(vType), i);
		}
		vField.SetValue(vUI, vArray);
		return vArray;
	}

	static string[] Names(Type vEnum) => Array.FindAll(Enum.GetNames(vEnum), n => n != "count" && n != "Count");
	static string[] Prefix(string strPrefix, string[] vNames) => Array.ConvertAll(vNames, n => strPrefix + n);

	static GameObject Child(GameObject vParent, string strName)
	{
		GameObject vOBJ = new GameObject(strName);
		vOBJ.transform.SetParent(vParent.transform, false);
		return vOBJ;
	}

	static Type Game(string strType) => typeof(TM_UIBase).Assembly.GetType(strType, true);

	// The scene's root object: built inactive so that the wirings are in place before Awake, as a loaded scene's are.
	static void Scene(string strName, string strType, Action<Component> wire = null)
	{
		Type vType = Game(strType);
		SceneManager.RegisterScene(strName, vScene =>
		{
			GameObject vRoot = new GameObject(strName);
			vRoot.SetActive(false);
			vRoot.AddComponent<UIRoot>();
			vRoot.AddComponent<UIPanel>();
			Component vUI = vRoot.AddComponent(vType);
			wire?.Invoke(vUI);
			vRoot.SetActive(true);
		});
	}

	// The top menu in the given style: its menu objects (the back button a sprite, the inventory button opening the inventory, the skill button
	// the skill scene, the shop, life and odin buttons the shop at their tab, the back button the scene's back loader as the scene's back key
	// uses it, the gold and fame labels inside the objects that show them), their new-marks, the current-screen marks with the
	// shortcut touch areas, and the places of the shortcuts; the channel shows its number. The scene's root UI holds the top menu (the code
	// refreshes the one it finds there after a call; the stage select holds its menu in its own root UI).
	static void TopMenu(Component vUI, TM_MenuStyle eStyle)
	{
		TM_TopMenuCtrl vMenu = (TM_TopMenuCtrl)Get(vUI, "m_vTopMenu");
		vMenu.a_eMenuType = eStyle;
		if (eStyle != TM_MenuStyle.StageSelect) Set(vUI, "m_vRootUI", vUI.gameObject);
		string[] vOBJs = Names(typeof(TM_TopMenuCtrl.TM_MenuGameObjects));
		GameObject[] vMenuOBJs = (GameObject[])Fill(vMenu, "m_vMenuGameObjects", vMenu.gameObject, vOBJs);
		vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Back].AddComponent<UISprite>();
		vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Channel].AddComponent<UILabel>();
		vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Achieve].AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vMenu, "OnOpenMissionPopup"));
		Touch(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Inventory], (MonoBehaviour)vUI, "OpenInventory");
		SkillButton(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Skill]);
		Touch(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Shop], vMenu, "OnOpenShopUpgradeStone");
		Touch(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Life], vMenu, "OnOpenShopLife");
		Touch(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Odin], vMenu, "OnOpenShopOdin");
		Touch(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Back], (MonoBehaviour)Get(vUI, "m_vBackLoader"), eStyle == TM_MenuStyle.Shop ? "GoPREV" : eStyle == TM_MenuStyle.StageSelect ? "LoadScene" : "GoBACK");
		((UILabel)Get(vMenu, "m_vGoldText")).transform.SetParent(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Gold].transform, false);
		((UILabel)Get(vMenu, "m_vFamePointText")).transform.SetParent(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.FamePoint].transform, false);
		Fill(vMenu, "m_vNewObjects", vMenu.gameObject, Prefix("new_", vOBJs));
		string[] vMarks = { "Inven", "Skill", "Shop" };
		Fill(vMenu, "m_vCurrentSceneMark", vMenu.gameObject, Prefix("mark_", vMarks));
		Fill(vMenu, "m_vShortCutCollider", vMenu.gameObject, Prefix("shortcut_", vMarks));
		Fill(vMenu, "m_vShortCutPositions", vMenu.gameObject, new[] { "place0", "place1", "place2", "place3" });
	}

	// A screen without the top menu and the user information window.
	static void NoMenu(Component vUI)
	{
		foreach (string strField in new[] { "m_vTopMenu", "m_vUserInformationCtrl" })
		{
			UnityEngine.Object.DestroyImmediate(((Component)Get(vUI, strField)).gameObject);
			Set(vUI, strField, null);
		}
	}

	const BindingFlags m_eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static FieldInfo Field(object vOBJ, string strField)
	{
		for (Type t = vOBJ.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(strField, m_eFlags | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(vOBJ.GetType().Name, strField);
	}
	static object Get(object vOBJ, string strField) => Field(vOBJ, strField).GetValue(vOBJ);
	static void Set(object vOBJ, string strField, object vValue) => Field(vOBJ, strField).SetValue(vOBJ, vValue);
}
