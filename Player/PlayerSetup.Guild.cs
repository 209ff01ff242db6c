// The guild screen (ui_scene_guild) and the guild prefabs: the views, inner frames, tabs and popup parts that the
// scene and the prefabs hold, and the buttons whose EventDelegates they wire to the game's handlers.
using System;
using System.Reflection;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterGuild()
	{
		// A guild in a list: its parts (the rank, symbol and point parts carry their sprite or label) and its buttons.
		Resources.RegisterPrefab("ui_guild_list_item", vOBJ =>
		{
			TM_GuildListItemCtrl vItem = vOBJ.AddComponent<TM_GuildListItemCtrl>();
			Type eParts = vItem.GetType().GetNestedType("TM_ItemGameObject", m_eFlags);
			string[] vLabels = Names(vItem.GetType().GetNestedType("TM_GuildItemLabel", m_eFlags));
			GameObject[] vParts = (GameObject[])Fill(vItem, "m_vItemObjects", vOBJ, Names(eParts));
			foreach (GameObject vPart in vParts)
			{
				if (vPart.name.StartsWith("btn_")) Button(vPart, out _);
				else if (Array.IndexOf(vLabels, vPart.name) < 0) vPart.AddComponent<UISprite>();
			}
			Set(vItem, "m_vItemLabels", Array.ConvertAll(vLabels, n => Array.Find(vParts, p => p.name == n).AddComponent<UILabel>()));
			string[][] vButtons = { new[] { "btn_request", "OnSignupRequest" }, new[] { "btn_joinnow", "OnJoinNow" }, new[] { "btn_invite", "OnInviteApply" },
									new[] { "btn_request_cancel", "OnRequestCancel" }, new[] { "btn_information", "OnGuildInfomation" }, new[] { "terget_set", "OnSelectITEM" } };
			foreach (string[] v in vButtons)
				Trigger(Array.Find(vParts, p => p.name == v[0]), vItem, v[1]);
			Trigger(Child(Array.Find(vParts, p => p.name == "btn_invite"), "btn_refuse"), vItem, "OnInviteRefuse");
		});
		// A symbol part to choose on the create screen.
		Resources.RegisterPrefab("ui_guild_symbol_item", vOBJ => Trigger(vOBJ, vOBJ.AddComponent(Game("TM_GuildSymbolItemCtrl")), "OnClickITEM"));
		Resources.RegisterPrefab("ui_guild_member_item", vOBJ => MemberItem(vOBJ.AddComponent<TM_GuildMemberItemCtrl>()));
		// A player asking to join or to invite: level, name, login time, and the accept/refuse/invite buttons.
		Resources.RegisterPrefab("ui_guild_playerlist_item", vOBJ =>
		{
			Component vItem = vOBJ.AddComponent(Game("TM_GuildPlayerListItemCtrl"));
			Fill(vItem, "m_vLabel", vOBJ, Names(vItem.GetType().GetNestedType("TM_Label", m_eFlags)));
			foreach (GameObject vButton in (GameObject[])Fill(vItem, "m_vCtrlButtonBundle", vOBJ, Names(vItem.GetType().GetNestedType("TM_CtrlButtonBundle", m_eFlags))))
				Trigger(vButton, vItem, vButton.name.EndsWith("_inactive") ? "OnImpossible" : vButton.name.StartsWith("Accept") ? "OnAccept" : vButton.name.StartsWith("Refuse") ? "OnRefuse" : "OnInvite");
		});
		// A territory area (the occupied list and the top list): the map name, occupier, symbol and points in the active
		// and the inactive look, the selection marks, the master's target button and the target mark.
		foreach (string strArea in new[] { "ui_guild_territory_area_item", "ui_guild_territory_area_item2" })
			Resources.RegisterPrefab(strArea, vOBJ =>
			{
				Component vItem = vOBJ.AddComponent(Game("TM_GuildTerritoryAreaItemCtrl"));
				Set(vItem, "m_vTitleKEYs", Array.ConvertAll(new[] { "title", "title_off" }, n => { GameObject v = Child(vOBJ, n); v.AddComponent<UILabel>(); return v.AddComponent<UILocalize>(); }));
				Fill(vItem, "m_vSelect", vOBJ, new[] { "select", "select_off" });
				Fill(vItem, "m_vOccupyGuildName", vOBJ, new[] { "occupier", "occupier_off" });
				Fill(vItem, "m_vSymbol", vOBJ, Names(vItem.GetType().GetNestedType("TM_SymbolByState", m_eFlags)));
				Fill(vItem, "m_vTerriPoint", vOBJ, new[] { "point", "point_off" });
				GameObject[] vTargets = (GameObject[])Fill(vItem, "m_vTargets", vOBJ, new[] { "btn_target", "target" });
				Trigger(vTargets[0], vItem, "OnClickTarget");
				((GameObject)Get(vItem, "m_vTargetMark")).AddComponent<UISprite>();
				Trigger(vOBJ, vItem, "OnClickITEM");
			});
		// The territory and the plunder stage.
		foreach (string strStage in new[] { "ui_stage_territory", "ui_stage_plunder" })
			Scene(strStage, "TM_PlayUI", NoMenu);
		// A plunder made or suffered: both guilds' symbols and names, the won/lost marks, the revenge button, the board's
		// colour for a defence and an attack.
		Resources.RegisterPrefab("ui_guild_plunder_item", vOBJ =>
		{
			Component vItem = vOBJ.AddComponent(Game("TM_GuildPlunderItemCtrl"));
			Fill(vItem, "m_vOurGuildSymbol", vOBJ, new[] { "our_mark", "our_frame" });
			Fill(vItem, "m_vOtherGuildSymbol", vOBJ, new[] { "other_mark", "other_frame" });
			Fill(vItem, "m_vResultICONs", vOBJ, new[] { "won", "lost" });
			Fill(vItem, "m_vGuildName", vOBJ, new[] { "our_name", "other_name" });
			Set(vItem, "m_vBackboardColor", new Color32[] { new Color32(80, 120, 200, 255), new Color32(200, 80, 80, 255) });
			GameObject vRevenge = (GameObject)Get(vItem, "m_vShortCutButton");
			((Component)Get(vItem, "m_vShortCutButtonLabel")).gameObject.AddComponent<UILabel>();
			Trigger(vRevenge, vItem, "OnRevenge");
		});
		GuildWarManager();
		// The ended war's result (the town's plunder button): a row per territory, its name, its holder and the holder's symbol.
		Resources.RegisterPrefab("popup_plunder_result", vOBJ => vOBJ.AddComponent<TM_PlunderResultCtrl>());
		Resources.RegisterPrefab("ui_item_plunder_result", vOBJ =>
		{
			Fill(vOBJ.AddComponent<TM_PlunderResultItemCtrl>(), "m_vSymbol", vOBJ, new[] { "mark", "frame" });
			Labels(vOBJ);
		});
		// A notice: type (a localised key), title, writer, time, body, and the delete button.
		Resources.RegisterPrefab("ui_guild_notice_item", vOBJ =>
		{
			Component vItem = vOBJ.AddComponent(Game("TM_GuildNoticeItemCtrl"));
			UILabel[] vLabels = (UILabel[])Fill(vItem, "m_vLABELs", vOBJ, Names(vItem.GetType().GetNestedType("TM_ItemLabel", m_eFlags)));
			vLabels[0].gameObject.AddComponent<UILocalize>();
			Trigger((GameObject)Get(vItem, "m_vCloseBtn"), vItem, "OnDeleteNotice");
		});
	}

	// The guild screen: the view without a guild (search, create) and with one (management, notice, territory, ranking
	// under their tabs), and the parts of the popups it opens.
	static void GuildScene(Component vUI)
	{
		TopMenu(vUI, TM_MenuStyle.Guild);
		UserInformation(vUI);
		Component[] vViews = Parts(vUI, "m_vGuildBaseViews", vUI.gameObject, "TM_GuildBaseViewJoinNo", "TM_GuildBaseViewJoinOk");
		Component[] vJoinNo = Parts(vViews[0], "m_vInnerFrames", vViews[0].gameObject, "TM_GuildSearchInnerFrame", "TM_GuildCreateInnerFrame");
		Component[] vJoinOk = Parts(vViews[1], "m_vInnerFrames", vViews[1].gameObject, "TM_GuildInManagementInnerFrame", "TM_GuildNoticeInnerFrame", "TM_GuildTerritoryInnerFrame", "TM_GuildRankInnerFrame");
		Fill(vViews[1], "m_vTab", vViews[1].gameObject, Prefix("tab_", Array.ConvertAll(vJoinOk, v => v.name)));

		foreach (Component vFrame in vJoinNo)
			Button(vViews[0], "tab_" + vFrame.name, vViews[0], "OnInnerFrameChange", vFrame);
		for (int i = 0; i < vJoinOk.Length; i++)
			Trigger(((UIToggle[])Get(vViews[1], "m_vTab"))[i].gameObject, vViews[1], "OnInnerFrameChange", vJoinOk[i]);
		UIInput vSearch = Child(vJoinNo[0].gameObject, "m_vSearchInput").AddComponent<UIInput>();
		Button(vJoinNo[0], "btn_search", vJoinNo[0], "OnGuildSearch", vSearch);
		Button(vJoinNo[0], "btn_refresh", vJoinNo[0], "OnListRefresh");
		// (my requests: shown as the list is asked for; its close hides it and asks for the recommended guilds again)
		Component vRequests = (Component)Get(vUI, "m_vGuildSignupRequestMgrCtrl");
		TM_GameObjCtrl vRequestsOBJ = vRequests.gameObject.AddComponent<TM_GameObjCtrl>();
		Button(vJoinNo[0], "btn_my_requests", vJoinNo[0], "OnSignupRequest");
		Trigger(vJoinNo[0].transform.Find("btn_my_requests").gameObject, vRequestsOBJ, "Enable");
		Button(vRequests, "btn_close", vRequests, "DoClose");
		Trigger(vRequests.transform.Find("btn_close").gameObject, vRequestsOBJ, "Disable");
		Fill(vJoinNo[1], "m_vCustomTabs", vJoinNo[1].gameObject, Prefix("tab_", Names(typeof(TM_GuildSymbolPartType))));
		Fill(vJoinNo[1], "m_vSymbol", vJoinNo[1].gameObject, new[] { "mark", "frame" });
		Fill(vJoinNo[1], "m_vCreateInnerLabels", vJoinNo[1].gameObject, Names(vJoinNo[1].GetType().GetNestedType("TM_CreateInnerLabel", m_eFlags)));
		GameObject[] vCreate = (GameObject[])Fill(vJoinNo[1], "m_vCreateButton", vJoinNo[1].gameObject, new[] { "btn_create", "btn_create_disabled" });
		foreach (GameObject vButton in vCreate)
		{
			Button(vButton, out _);
			Trigger(vButton, vJoinNo[1], "OnTryGuildCreate", (UIInput)Get(vJoinNo[1], "m_vInputGuildName"));
		}
		foreach (string strPart in new[] { "Region", "Type", "Level" })
		{
			Button(vJoinNo[1], "btn_" + strPart.ToLower() + "_prev", vJoinNo[1], "OnRecruit" + strPart + "Prev");
			Button(vJoinNo[1], "btn_" + strPart.ToLower() + "_next", vJoinNo[1], "OnRecruit" + strPart + "Next");
		}
		foreach (GameObject vTab in (GameObject[])Get(vJoinNo[1], "m_vCustomTabs"))
			Trigger(vTab, vJoinNo[1], "OnChangeCustomTab", vTab);

		Fill(vJoinOk[0], "m_vSymbol", vJoinOk[0].gameObject, new[] { "mark", "frame" });
		Fill(vJoinOk[0], "m_vInfomationLabels", vJoinOk[0].gameObject, Names(vJoinOk[0].GetType().GetNestedType("TM_InfoInnerLabel", m_eFlags)));
		Button(vJoinOk[0], "btn_management", vJoinOk[0], "OnGuildManagement");
		Button(vJoinOk[0], "btn_skill", vJoinOk[0], "OnGuildSkillManagement");
		Button(vJoinOk[0], "btn_invite", vJoinOk[0], "OnGuildInviteManagement");
		GameObject vEntry = Child(vJoinOk[1].gameObject, "btn_entry");
		Trigger(vEntry, vJoinOk[1], "OnClickNoticeEntry", vEntry.AddComponent(Game("TM_GameObjCtrl")));
		((GameObject[])Fill(vJoinOk[3], "m_vRankTop3orUnder", vJoinOk[3].gameObject, new[] { "top3", "under" }))[0].AddComponent<UISprite>();
		Fill(vJoinOk[3], "m_vSymbol", vJoinOk[3].gameObject, new[] { "mark", "frame" });
		Fill(vJoinOk[3], "m_vLabels", vJoinOk[3].gameObject, Names(vJoinOk[3].GetType().GetNestedType("TM_RankingFrameLabel", m_eFlags)));

		// the battle tab: its territory and plunder views, the start and defence buttons (the disabled pair while no war is
		// on), the four bot slots, the war state title and the area category with its arrows
		Component vBattle = vJoinOk[2];
		Fill(vBattle, "m_vInnerViews", vBattle.gameObject, new[] { "territory_view", "plunder_view" });
		// (the territory war hides the first and the third: its start is the fourth)
		GameObject[] vStart = (GameObject[])Fill(vBattle, "m_vButtons", vBattle.gameObject, new[] { "btn_defence_off", "btn_start_off", "btn_defence", "btn_start" });
		foreach (GameObject vButton in vStart) Button(vButton, out _);
		Trigger(vStart[2], vBattle, "OnDefenceButton");
		Trigger(vStart[3], vBattle, "OnStartButton");
		foreach (TM_GuildMemberItemCtrl vBot in (TM_GuildMemberItemCtrl[])Fill(vBattle, "m_vTerritoryBotSlots", vBattle.gameObject, new[] { "bot1", "bot2", "bot3", "bot4" }))
			MemberItem(vBot);
		MemberItem((TM_GuildMemberItemCtrl)Get(vBattle, "m_vTerritorySlot"));
		foreach (string strTitle in new[] { "m_vWarStateTitle", "m_vAreaCategory" })
			((Component)Get(vBattle, strTitle)).gameObject.AddComponent<UILabel>();
		Button(vBattle, "btn_category_prev", vBattle, "DoPrevAreaCategory");
		Button(vBattle, "btn_category_next", vBattle, "DoNextAreaCategory");
		Button(vBattle, "btn_state", vBattle, "OnTerritoryState");
		// the rewards by rank: the holder's gold, the next ranks' fame, the fame past the ranks; closed by hiding it
		Button(vBattle, "btn_reward", vBattle, "OnTerritoryRewardPreview");
		Component vReward = (Component)Get(vUI, "m_vGuildTerritoryRewardCTRL");
		Fill(vReward, "m_vLabels", vReward.gameObject, Names(vReward.GetType().GetNestedType("TM_RewardLabel", m_eFlags)));
		Button(vReward, "btn_close", vReward.gameObject.AddComponent(Game("TM_GameObjCtrl")), "Disable");
		vReward.gameObject.SetActive(false);

		// settings popup: the settings and the join requests tabs
		Component vSetting = (Component)Get(vUI, "m_vGuildSettingMgrCTRL");
		Component[] vSettingTabs = Parts(vSetting, "m_vPopupTabView", vSetting.gameObject, "TM_GuildSettingFrame", "TM_GuildRequestFrame");
		UIToggle[] vSettingToggles = (UIToggle[])Fill(vSetting, "m_vTabToggle", vSetting.gameObject, new[] { "tab_setting", "tab_request" });
		for (int i = 0; i < vSettingToggles.Length; i++)
			Trigger(vSettingToggles[i].gameObject, vSetting, "OnTabChagne", vSettingTabs[i]);
		foreach (string strField in new[] { "m_vRecruitType", "m_vRecruitLevel", "m_vRecruitRegion", "m_vApplyButton" })
			Fill(vSettingTabs[0], strField, vSettingTabs[0].gameObject, Prefix(strField.Substring(3), new[] { "_on", "_off" }));
		UILabel[] vSettingLabels = (UILabel[])Fill(vSettingTabs[0], "m_vLabels", vSettingTabs[0].gameObject, Names(vSettingTabs[0].GetType().GetNestedType("TM_GuildSettinglabel", m_eFlags)));
		Trigger(vSettingLabels[vSettingLabels.Length - 1].gameObject, vSettingTabs[0], "OnSecedeOrDestroy");

		Component vSkill = (Component)Get(vUI, "m_vGuildSkillMgrCTRL");
		Fill(vSkill, "m_vLabels", vSkill.gameObject, Names(vSkill.GetType().GetNestedType("TM_GuildSkillCtrlLabel", m_eFlags)));
		GameObject vOwnerButtons = ((GameObject[])Fill(vSkill, "m_vOnOffUIs", vSkill.gameObject, new[] { "owner_buttons" }))[0];
		Button(Child(vOwnerButtons, "btn_reset"), out _).onClick.Add(new EventDelegate((MonoBehaviour)vSkill, "OnResetETCbuff"));
		// the raise buttons of the sub weapon, armour and accessory skills (the master's only)
		foreach (BoxCollider2D vUp in (BoxCollider2D[])Fill(vSkill, "m_vEtcBuffColliders", vSkill.gameObject, new[] { "SubWeaponBuff", "ArmorBuff", "AccessoryBuff" }))
			Trigger(vUp.gameObject, vSkill, "OnUpgrade" + vUp.name);

		Component vMember = (Component)Get(vUI, "m_vGuildMemberMgrCTRL");
		foreach (GameObject vButton in (GameObject[])Fill(vMember, "m_vManagementButtons", vMember.gameObject, Names(vMember.GetType().GetNestedType("TM_GuildMemeberMgrButtons", m_eFlags))))
		{
			Button(vButton, out _);
			if (!vButton.name.EndsWith("_InActive")) Trigger(vButton, vMember, "On" + vButton.name.Split('_')[0]);	// OnBan, OnDemotion, OnPromotion, OnMandate
		}
		MemberItem((TM_GuildMemberItemCtrl)Get(vMember, "m_vMemberITEM"));

		// the battle tab's state popup: the members' ranking, the plunder results and the guilds' ranking
		Component vState = (Component)Get(vUI, "m_vGuildTerritoryStateMgrCTRL");
		Component[] vStateTabs = Parts(vState, "m_vPopupTabView", vState.gameObject, "TM_GuildTerritoryPersonalRankFrame", "TM_GuildPlunderResultFrame", "TM_GuildTerritoryRank");
		UIToggle[] vStateToggles = (UIToggle[])Fill(vState, "m_vTabToggle", vState.gameObject, new[] { "tab_member_rank", "tab_plunder_result", "tab_guild_rank" });
		for (int i = 0; i < vStateToggles.Length; i++)
			Trigger(vStateToggles[i].gameObject, vState, "OnTabChagne", vStateTabs[i]);

		// the master's choice of the war's targets: by the server, or by hand on the areas
		Component vTargets = (Component)Get(vUI, "m_vGuildTerritoryTargetSettingCTRL");
		Button(vTargets, "btn_auto", vTargets, "OnTargetSElect_AUTO");
		Button(vTargets, "btn_self", vTargets, "OnTargetSelect_SELF");

		Component vInfo = (Component)Get(vUI, "m_vGuildInformationMgrCTRL");
		Fill(vInfo, "m_vLabels", vInfo.gameObject, Names(vInfo.GetType().GetNestedType("TM_InfomationLabels", m_eFlags)));
		Fill(vInfo, "m_vSymbol", vInfo.gameObject, new[] { "mark", "frame" });
		ScrollPanels(vUI.gameObject);
	}

	// The town's plunder button: the war's (on to the guild's battle tab) and the ended war's (its result), each with the
	// plunder NPC of the scene (the guild's, TM_ContentsMoveNPCType.guild); hidden until the server tells of a war.
	static void PlunderButtons(Component vUI)
	{
		foreach (GameObject vButton in (GameObject[])Fill(vUI, "m_vPlunderBtn", vUI.gameObject, new[] { "btn_plunder", "btn_plunder_end" }))
		{
			Button(vButton, out _);
			Trigger(vButton, vUI, "OnClickPlunderEnd", ((TM_UnitBase[])Get(vUI, "m_vSceneUNITs"))[2]);
			vButton.SetActive(false);
		}
		PlunderShortCut(vUI);
	}

	// Each scroll view clips with the panel on its own object (m_vXxxPanel beside m_vXxxScrollView).
	static void ScrollPanels(GameObject vRoot)
	{
		foreach (MonoBehaviour vPart in vRoot.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (FieldInfo vField in vPart.GetType().GetFields(m_eFlags))
			{
				FieldInfo vScroll = vField.FieldType == typeof(UIPanel) ? vPart.GetType().GetField(vField.Name.Replace("Panel", "ScrollView"), m_eFlags) : null;
				if (vScroll != null && vField.GetValue(vPart) == null && vScroll.GetValue(vPart) is UIScrollView vView)
					vField.SetValue(vPart, vView.GetComponent<UIPanel>() ?? vView.gameObject.AddComponent<UIPanel>());
			}
	}

	// A guild member's row: labels, ranking marks, territory slot marks, point icons and the detail button.
	static void MemberItem(TM_GuildMemberItemCtrl vItem)
	{
		Fill(vItem, "m_vMemberLabels", vItem.gameObject, Names(vItem.GetType().GetNestedType("TM_GuildMemberLabel", m_eFlags)));
		((GameObject[])Fill(vItem, "m_vRankingMode", vItem.gameObject, new[] { "rank_top3", "rank_under", "ranking" }))[0].AddComponent<UISprite>();
		Fill(vItem, "m_vTerritorySlotActive", vItem.gameObject, Names(vItem.GetType().GetNestedType("TM_TerritorySlotActiveType", m_eFlags)));
		Fill(vItem, "m_vMemberPointIcon", vItem.gameObject, new[] { "point_territory", "point_plunder" });
		Trigger(vItem.gameObject, vItem, "OnClickITEM");
		GameObject vDetail = ((Component)Get(vItem, "m_vDetailInfoCollider")).gameObject;	// the member's profile
		vDetail.AddComponent<UISprite>().spriteName = "btn_info";
		Trigger(vDetail, vItem, "OnMemberDetailInfo");
	}

	// An array field filled with one child object per component type, each carrying its component.
	static Component[] Parts(Component vOwner, string strField, GameObject vParent, params string[] vTypes)
	{
		Array vArray = Array.CreateInstance(Field(vOwner, strField).FieldType.GetElementType(), vTypes.Length);
		for (int i = 0; i < vTypes.Length; i++)
			vArray.SetValue(Child(vParent, vTypes[i]).AddComponent(Game(vTypes[i])), i);
		Set(vOwner, strField, vArray);
		return Array.ConvertAll((object[])vArray, v => (Component)v);
	}

	// A touch on the object runs the handler.
	static void Trigger(GameObject vOBJ, Component vTarget, string strMethod, UnityEngine.Object vArgument = null)
	{
		if (vOBJ.GetComponent<BoxCollider2D>() == null) vOBJ.AddComponent<BoxCollider2D>();
		EventDelegate vDelegate = new EventDelegate((MonoBehaviour)vTarget, strMethod);
		if (vArgument != null) vDelegate.parameters[0].obj = vArgument;
		(vOBJ.GetComponent<UIEventTrigger>() ?? vOBJ.AddComponent<UIEventTrigger>()).onClick.Add(vDelegate);
	}

	// A button of the screen: a touch runs the handler (with the argument the scene gives it).
	static void Button(Component vParent, string strName, Component vTarget, string strMethod, UnityEngine.Object vArgument = null)
	{
		GameObject vButton = Child(vParent.gameObject, strName);
		Button(vButton, out _);
		Trigger(vButton, vTarget, strMethod, vArgument);
	}

	// The guild war manager popup (the plunder war's territories, the guilds of the chosen one and the plunders played
	// now) under its two tabs and page arrows, its guild rows (a ranked guild, a plunder played now) with the entry
	// button, and the town's chat preview (the last three chat lines) with its short-cut to the popup in the plunder war.
	static void GuildWarManager()
	{
		Resources.RegisterPrefab("popup_guild_war_mgr", vOBJ =>
		{
			TM_GuildPlunderMgrCtrl vMgr = vOBJ.AddComponent<TM_GuildPlunderMgrCtrl>();
			string[][] vButtons = { new[] { "tab_select", "OnClickTabBtn" }, new[] { "tab_ing", "OnClickTabBtn" }, new[] { "btn_prev", "OnClickPageBtn" }, new[] { "btn_next", "OnClickPageBtn" } };
			for (int i = 0; i < vButtons.Length; i++)
			{
				GameObject vButton = Child(vOBJ, vButtons[i][0]);
				TM_IndexCtrl vIndex = vButton.AddComponent<TM_IndexCtrl>();
				Set(vIndex, "m_iIndex", i % 2);
				Button(vButton, out _);
				Trigger(vButton, vMgr, vButtons[i][1], vIndex);
			}
		});
		foreach (string strItem in new[] { "ui_guild_info_set", "ui_guild_plunder_present_item" })
			Resources.RegisterPrefab(strItem, vOBJ =>
			{
				TM_PlunderRankingItemCtrl vItem = vOBJ.AddComponent<TM_PlunderRankingItemCtrl>();
				Fill(vItem, "m_vLabel", vOBJ, Names(typeof(TM_PlunderRankingLabelType)));
				UISprite[] vSprites = (UISprite[])Fill(vItem, "m_vSprite", vOBJ, Names(typeof(TM_PlunderRankingSpriteType)));
				GameObject vEntry = vSprites[(int)TM_PlunderRankingSpriteType.Insert_enable].gameObject;
				vEntry.AddComponent<TM_StageCtrl>();
				Trigger(vEntry, vItem, "OnClickInsertDungeon");
				Set(vItem, "m_vActiveColor", new Color32[] { new Color32(200, 80, 80, 255), new Color32(255, 255, 255, 255) });
			});
	}

	static void PlunderShortCut(Component vTown)
	{
		GameObject vOBJ = (GameObject)Get(vTown, "m_vChatPreview");
		vOBJ.SetActive(false);		// it wakes with its lines
		TM_ChatPreViewCtrl vChat = vOBJ.AddComponent<TM_ChatPreViewCtrl>();
		Fill(vChat, "m_vChatLabel", vOBJ, new[] { "name0", "name1", "name2" });
		Fill(vChat, "m_vChatMsg", vOBJ, new[] { "msg0", "msg1", "msg2" });
		Set(vChat, "m_vPanel", Child(vOBJ, "view").AddComponent<UIPanel>());
		GameObject vShortCut = (GameObject)Get(vChat, "m_vPlunderOBJ");
		Button(vShortCut, out _);
		Trigger(vShortCut, vChat, "OnPlunderShortCut");
		vOBJ.SetActive(true);
	}
}
