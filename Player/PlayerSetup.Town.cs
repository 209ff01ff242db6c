// The town with other players, its shortcuts, channels, chat and another player's profile: the prefabs these open
// and the wirings the town scene holds for them.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterTown()
	{
		// The name plate over each character, with the guild mark and its frame; it goes with its character.
		Resources.RegisterPrefab("in_game_dynamic_gauge_base", vOBJ =>
		{
			Component vGauge = vOBJ.AddComponent(Game("TM_DynamicGaugeCtrl"));
			Fill(vGauge, "m_vGuildSymbol", vOBJ, new[] { "mark", "frame" });
			Set(vGauge, "m_vDeleteDelegate", new EventDelegate(vOBJ.AddComponent<TM_GameObjCtrl>(), "Destroy"));
		});
		// The content shortcuts: the list, and an item with its reward icon per content, touched to go there.
		Resources.RegisterPrefab("popup_contents_move", vOBJ => vOBJ.AddComponent(Game("TM_ContentsMoveCtrl")));
		Resources.RegisterPrefab("ui_contents_item", vOBJ =>
		{
			MonoBehaviour vItem = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ContentsMoveItemCtrl"));
			foreach (GameObject vIcon in (GameObject[])Fill(vItem, "m_vRewardIcon", vOBJ, Prefix("reward", new[] { "0", "1", "2", "3", "4", "5", "6", "7" })))
				vIcon.SetActive(false);
			((Component)Get(vItem, "m_vStageTitleLabel")).gameObject.AddComponent<UILabel>();
			Touch(vOBJ, vItem, "OnClickMoveContents");
		});
		// The prepare popups of the town's NPCs.
		string[] vNPCs = { "subjugate_prepare_popup", "battlefield_prepare_popup", "day_dungeon_prepare_popup", "tower_of_kaya_prepare_popup", "raid_prepare_popup", "arena_prepare_popup" };
		string[] vRoots = { "TM_SubjugatePrepareCtrl", "TM_BattlefieldPrepareCtrl", "TM_DayDungeonCtrl", "TM_KayaPrepareCtrl", "TM_RaidPrepareCtrl", "TM_ArenaPrepareCtrl" };
		for (int i = 0; i < vNPCs.Length; i++)
		{
			string strRoot = vRoots[i];
			Resources.RegisterPrefab(vNPCs[i], vOBJ => vOBJ.AddComponent(Game(strRoot)));
		}
		// The channel list: its OK button changes to the chosen channel (the town is loaded again there); a channel item is touched to choose it.
		Resources.RegisterPrefab("popup_channel_list", vOBJ =>
		{
			MonoBehaviour vList = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ChannelChangeCtrl"));
			GameObject vOK = Child(vOBJ, "ok");
			EventDelegate vChange = Touch(vOK, vList, "OnChangeChannel");
			vChange.parameters[0] = new EventDelegate.Parameter(vOK.AddComponent<TM_SceneLoader>(), null);
			Touch(Child(vOBJ, "close"), vList, "OnDestroyCTRL");
		});
		Resources.RegisterPrefab("ui_channel_item", vOBJ =>
		{
			MonoBehaviour vItem = (MonoBehaviour)vOBJ.AddComponent(Game("TM_ChannelItemCtrl"));
			Fill(vItem, "m_vItemLabels", vOBJ, new[] { "channel_number" });
			Touch(vOBJ, vItem, "OnSelectITEM");
		});
		// The chat: the current input tab, touched, shows the four (area, channel, guild, all: the all tab sends a world
		// message for odin); the view marks, the send buttons, the channel and area labels; a chat line.
		Resources.RegisterPrefab("popup_chat", vOBJ =>
		{
			TM_ChatCtrl vChat = vOBJ.AddComponent<TM_ChatCtrl>();
			Set(vChat, "m_iServerMessageCost", 10);
			string[] vTabs = { "area", "channel", "guild", "all" };
			UISprite[] vInputs = (UISprite[])Fill(vChat, "m_vFilterButton", vOBJ, Prefix("input_", vTabs));
			for (int i = 0; i < vTabs.Length; i++)
			{
				Touch(vInputs[i].gameObject, vChat, "OnClick" + char.ToUpper(vTabs[i][0]) + vTabs[i].Substring(1) + "InputTabButton");
				vInputs[i].gameObject.SetActive(false);
			}
			Touch(((UISprite)Get(vChat, "m_vCurrentFilterButton")).gameObject, vChat, "OnClickFilterButton");
			Set(vChat, "m_vInputTabButton", Array.ConvertAll(vInputs, s => s.gameObject));
			Fill(vChat, "m_vFilterDisableButton", vOBJ, Prefix("input_off_", vTabs));
			Fill(vChat, "m_vSelectBigButton", vOBJ, Prefix("view_", vTabs));
			Fill(vChat, "m_vDisableBigButton", vOBJ, Prefix("view_off_", vTabs));
			Fill(vChat, "m_vChannelChatlabels", vOBJ, new[] { "channel_label", "channel_label_on" });
			Fill(vChat, "m_vLocalChatLabels", vOBJ, new[] { "area_label", "area_label_on" });
			Touch((GameObject)Get(vChat, "m_vSendNormalButton"), vChat, "SelectSendNormalMessage");
			Touch((GameObject)Get(vChat, "m_vSendServerButton"), vChat, "SelectSendServerMessage");
			// The whispers: the whisper view lists the rooms, whose new button opens the search of a partner by name (its
			// result touched opens the room); the whisper send button.
			Touch(Child(vOBJ, "view_whisper"), vChat, "OnWhisperMode");
			GameObject vRooms = (GameObject)Get(vChat, "m_vPopupWhisperRoom"), vInvite = (GameObject)Get(vChat, "m_vPopupWhisperInvite");
			((Component)Get(vChat, "m_vWhisperRoomGrid")).transform.SetParent(vRooms.transform, false);
			Touch(Child(vRooms, "new"), vInvite.AddComponent<TM_GameObjCtrl>(), "Enable");
			((Component)Get(vChat, "m_vWhisperInviteTargetInput")).transform.SetParent(vInvite.transform, false);
			((Component)Get(vChat, "m_vWhisperInviteGrid")).transform.SetParent(vInvite.transform, false);
			Touch(Child(vInvite, "find"), vChat, "OnFindTarget");
			Touch((GameObject)Get(vChat, "m_vSendWhisperButton"), vChat, "OnSendWhisper");
			// The chat channel selector: the channel view's change button opens it; three wheels of the digits 0-9 (hundreds,
			// tens, units), a digit touched is centred; its OK button changes to the channel the wheels show.
			GameObject vSelector = (GameObject)Get(vChat, "m_vChannelInputPopupScreen");
			Touch((GameObject)Get(vChat, "m_vChangeChannelButton"), vChat, "ResetSelectChannel");
			Touch(((UISprite)Get(vChat, "m_vChannelOkButton")).gameObject, vChat, "SelectChannelInputButton");
			string[] vWheels = { "hundreds", "tens", "units" };
			UIWrapContent[] vWraps = new UIWrapContent[3];
			UICenterOnChild[] vCenters = new UICenterOnChild[3];
			for (int i = 0; i < vWheels.Length; i++)
			{
				GameObject vWheel = Child(vSelector, vWheels[i]);
				vWheel.AddComponent<UIPanel>();
				vWheel.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
				GameObject vDigits = Child(vWheel, "digits");
				vWraps[i] = vDigits.AddComponent<UIWrapContent>();
				vCenters[i] = vDigits.AddComponent<UICenterOnChild>();
				for (int n = 0; n < 10; n++)
				{
					GameObject vDigit = Child(vDigits, n.ToString());
					Set(vDigit.AddComponent<TM_ChattingChannelSelectorCtrl>(), "m_btSelectNumber", (byte)n);
					vDigit.AddComponent<UILabel>().text = n.ToString();
					Touch(vDigit, vCenters[i], "CenterOn").parameters[0] = new EventDelegate.Parameter(vDigit.transform, null);
				}
			}
			Set(vChat, "m_vWrapContent", vWraps);
			Set(vChat, "m_vChannelSelectCenter", vCenters);
			vSelector.SetActive(false);
		});
		Resources.RegisterPrefab("ui_chat_item", vOBJ => vOBJ.AddComponent<TM_ChatItemCtrl>());
		Resources.RegisterPrefab("ui_whisper_room_item", vOBJ => Touch(vOBJ, vOBJ.AddComponent<TM_WhisperRoomCtrl>(), "OnClick"));
	}

	static void WireTown(Component vUI)
	{
		// Name plates for the characters (TM_UnitType.Char).
		Set(vUI, "m_useDynamicGauge", new[] { false, false, true });
		// The town's NPCs, in the order of TM_ContentsMoveNPCType, each at its place.
		string[] vNPCs = Names(vUI.GetType().GetNestedType("TM_ContentsMoveNPCType", m_eFlags));
		UnityEngine.Object[] vUnits = new UnityEngine.Object[vNPCs.Length];
		for (int i = 0; i < vNPCs.Length; i++)
		{
			vUnits[i] = Child(vUI.gameObject, "npc_" + vNPCs[i]).AddComponent<TM_AnimatableUnit>();
			((Component)vUnits[i]).transform.position = new Vector3(-20f + 6f * i, 0f, 15f);
		}
		Field(vUI, "m_vSceneUNITs").SetValue(vUI, Array.ConvertAll(vUnits, u => (TM_UnitBase)u));
		// The champion's statue, at its own place ahead of the start.
		((Component)Get(vUI, "m_vChampionCTRL")).transform.position = new Vector3(0f, 0f, 8f);
		// The compass (TM_ContentsObjType.compass_icon): touched, it opens the content shortcuts.
		Tap(((GameObject[])Get(vUI, "m_vContentsMove"))[0], (MonoBehaviour)vUI, "OpenContentsMove");
		Tap(((GameObject[])Get(vUI, "m_vContentsMove"))[2], (MonoBehaviour)vUI, "OnClickItemChest");	// the chest (item_chest): the mystery box
		// The marks of the day's missions left on the contents (TM_StageType), hidden till shown, each with the count of
		// plays left; while one is up the compass is hidden.
		string[] vTypes = Prefix("mission_mark_", Names(typeof(TM_StageType)));
		GameObject[] vMarks = (GameObject[])Fill(vUI, "m_vOutlineIcon", vUI.gameObject, vTypes);
		GameObject[] vCounts = Array.ConvertAll(vMarks, m => Child(m, "count"));
		Set(vUI, "m_vOutlineIconCount", vCounts);
		Set(vUI, "m_vOutlineIconCountLabel", Array.ConvertAll(vCounts, c => Child(c, "label").AddComponent<UILabel>()));
		foreach (GameObject vMark in vMarks)
		{
			vMark.AddComponent<UISprite>().spriteName = "mission_mark";
			vMark.SetActive(false);
		}
		// The top menu's channel: touched, it opens the channel list.
		TM_TopMenuCtrl vMenu = (TM_TopMenuCtrl)Get(vUI, "m_vTopMenu");
		Touch(((GameObject[])Get(vMenu, "m_vMenuGameObjects"))[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Channel], vMenu, "OnChangeChannel");
		// Another player's profile: the town's layers and menus it hides, its particles; the window's character places,
		// chemistry marks, the gear slots with their items and a line per stat kind (TM_StatType), each set on its panel
		// that the window shows, and the guild symbol; the top menu's actions on the player shown.
		Fill(vUI, "m_vUserInfoLayer", vUI.gameObject, new[] { "town_layer", "info_layer" });
		Fill(vUI, "m_vHideMenu", vUI.gameObject, new[] { "hide_menu0", "hide_menu1" });
		Fill(vUI, "m_vParticleEffect", vUI.gameObject, Prefix("particle_", Names(vUI.GetType().GetNestedType("TM_TownParticleType", m_eFlags))));
		UserInformation(vUI);
		// (shown with the window's close; its add-friend button asks the player shown as a friend)
		GameObject vInfoClose = ((GameObject[])Get(vMenu, "m_vMenuGameObjects"))[(int)TM_TopMenuCtrl.TM_MenuGameObjects.UserInformationClose];
		Tap(vInfoClose, (MonoBehaviour)vUI, "UserInfoEnd");
		GameObject[] vActions = (GameObject[])Fill(vMenu, "m_vUserAction", vInfoClose, new[] { "ArenaInvite", "AddFriend", "DuelPvp" });
		Tap(vActions[(int)TM_DetailInfoUserActionType.AddFriend], (MonoBehaviour)vUI, "FindFriend");
		// The touch layer over the town: a touch released there shows the profile of the character under it, seen by the
		// 3D camera (behind and above the character) through its camera.
		Component vTouch = (Component)Get(vUI, "m_vUserRaycastCtrl");
		vTouch.gameObject.AddComponent<BoxCollider2D>();
		vTouch.gameObject.AddComponent<UIEventTrigger>().onRelease.Add(new EventDelegate((MonoBehaviour)vTouch, "OnRelease"));
		Component vCamera = (Component)Get(vUI, "m_vCamera3D");
		vCamera.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		Set(vCamera, "m_fDistance", 12f);
		Child(vCamera.gameObject, "camera").AddComponent<Camera>();
		// The strip that shows the server's announcements.
		Child(vUI.gameObject, "chat_notice").AddComponent<TM_ChatNoticeCtrl>();
		// The reload of the town after a channel change.
		((GameObject)Get(vUI, "m_vAcceptInvite")).AddComponent<TM_SceneLoader>();
	}

	// The profile window (the town's, the guild screen's): its character places, guild symbol, chemistry marks and gear slots.
	static void UserInformation(Component vUI)
	{
		Component vInfo = (Component)Get(vUI, "m_vUserInformationCtrl");
		Fill(vInfo, "m_vCharSLOTs", vInfo.gameObject, Prefix("slot", new[] { "0", "1", "2" }));
		string[] vFive = { "0", "1", "2", "3", "4" }, vTen = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
		foreach (string strField in new[] { "m_vChemiIcon", "m_vChemiValue", "m_vChemiTransform" })
			Fill(vInfo, strField, vInfo.gameObject, Prefix(strField.Substring(3), vFive));
		Component vEquip = (Component)Get(vInfo, "m_vUserItemEquipStateCtrl"), vStat = (Component)Get(vInfo, "m_vUserStatInfoCtrl");
		GameObject vEquipPanel = ((Component)Get(vEquip, "m_vGameObjCtrl")).gameObject, vStatPanel = ((Component)Get(vStat, "m_vGameObjCtrl")).gameObject;
		foreach (string strField in new[] { "m_vEquipSLOTState", "m_vEquipSLOTElement", "m_vEquipItem" })
			Fill(vEquip, strField, vEquipPanel, Prefix(strField.Substring(3), vTen));
		foreach (GameObject vItem in (GameObject[])Get(vEquip, "m_vEquipItem")) vItem.AddComponent<TM_ItemCtrl>();
		Fill(vStat, "m_vStatNames", vStatPanel, Numbered("stat_name", (int)TM_StatType.Count));
		Fill(vStat, "m_vStatValues", vStatPanel, Numbered("stat_value", (int)TM_StatType.Count));
		foreach (GameObject vPanel in new[] { vEquipPanel, vStatPanel }) { Labels(vPanel); vPanel.SetActive(false); }
		Fill(vInfo, "m_vSymbol", (GameObject)Get(vInfo, "m_vSymbolMGR"), new[] { "mark", "frame" });
	}

	// A touch area on the object that runs the method.
	static EventDelegate Touch(GameObject vOBJ, MonoBehaviour vTarget, string strMethod)
	{
		vOBJ.AddComponent<BoxCollider2D>();
		EventDelegate vCall = new EventDelegate(vTarget, strMethod);
		vOBJ.AddComponent<UIEventTrigger>().onClick.Add(vCall);
		return vCall;
	}
}
