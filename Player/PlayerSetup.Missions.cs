// The prefabs of the missions, attendance, rankings, buffs, settings and web page screens: their root components
// with the arrays, list-item templates and button wirings the prefabs hold.
using System;
using System.Linq;
using UnityEngine;

public static partial class PlayerSetup
{
	/// <summary>
	/// Settings and rankings are registered before the buffs and missions; the prefabs each one
	/// registers are listed in its own method.
	/// </summary>
	static void RegisterMissions()
	{
		RegisterSettings();
		RegisterRankings();
		// The top menu's buffs: their list, and an icon with its basic and skill atlases.
		Resources.RegisterPrefab("ui_buff_mgr", vOBJ => vOBJ.AddComponent<TM_BuffMgrCtrl>());
		// Both atlases go into m_vIconAtlas in this order, so an index into that array picks the
		// basic atlas at 0 and the skill atlas at 1.
		Resources.RegisterPrefab("ui_item_buff", vOBJ => Fill(vOBJ.AddComponent<TM_BuffItemCtrl>(), "m_vIconAtlas", vOBJ, new[] { "atlas_basic", "atlas_skill" }));
		// The gold debuff's time left, and its removal for odin on the asking part.
		Resources.RegisterPrefab("popup_gold_debuff_display", vOBJ =>
		{
			TM_GoldDebuffCtrl vDebuff = vOBJ.AddComponent<TM_GoldDebuffCtrl>();
			// The delete button is looked up under the ask screen the controller already holds,
			// not under the popup's root.
			Button(Child((GameObject)Get(vDebuff, "m_vAskScreen"), "delete"), out _).onClick.Add(new EventDelegate(vDebuff, "OnClickDeletePenaltyButton"));
		});
		// The archive: its new-marks and the buttons to the daily missions, the achievements and the challenge missions.
		Resources.RegisterPrefab("popup_archive", vOBJ =>
		{
			TM_ArchivePopupCtrl vArchive = vOBJ.AddComponent<TM_ArchivePopupCtrl>();
			Fill(vArchive, "m_vNewObjects", vOBJ, new[] { "new_mission", "new_archive", "new_challenge" });
			// Each child is named after the method its button calls, so renaming a method also
			// means renaming the child.
			foreach (string strButton in new[] { "OnOpenMissionPopup", "OnOpenArchivePopup", "OnOpenChallengeMissionPopup", "OnDestroyPopup" })
				Button(Child(vOBJ, strButton), out _).onClick.Add(new EventDelegate(vArchive, strButton));
		});
		// The mission list: a tab per mission type (daily, weekly, monthly, loop) with its selected and new marks; closes itself.
		Resources.RegisterPrefab("popup_mission", vOBJ =>
		{
			TM_MissionInfoCtrl vInfo = vOBJ.AddComponent<TM_MissionInfoCtrl>();
			string[] vTabs = { "daily", "weekly", "monthly", "loop" };
			// Each tab is passed as its own argument, which is how OnTabSelect tells the four tabs
			// apart.
			foreach (GameObject vTab in (GameObject[])Fill(vInfo, "m_vTabList", vOBJ, Prefix("tab_", vTabs)))
				Button(vTab, out _).onClick.Add(With(new EventDelegate(vInfo, "OnTabSelect"), vTab));
			// The select and new marks use the same tab order as m_vTabList, so one index picks a
			// tab and its marks.
			Fill(vInfo, "m_vTabSelectList", vOBJ, Prefix("select_", vTabs));
			Fill(vInfo, "m_vTabNewList", vOBJ, Prefix("new_", vTabs));
			Drop(vInfo, "m_vMission");
			Close(vOBJ);
		});
		// A mission row.
		Resources.RegisterPrefab("ui_mission", vOBJ => MissionRow(vOBJ));
		// The challenge missions: a chapter's eight missions, the previous and next chapter's arrows; closes itself.
		Resources.RegisterPrefab("popup_mission_challenge", vOBJ =>
		{
			TM_MissionInfoCtrl vInfo = vOBJ.AddComponent<TM_MissionInfoCtrl>();
			// There is one slot per challenge mission. The children are numbered from one, so slot
			// 0 is "mission1" and slot 7 is "mission8".
			GameObject[] vSlots = new GameObject[TM_MissionMGR.m_iCHALLENGE_MISSION_COUNT];
			for (int i = 0; i < vSlots.Length; i++)
				MissionRow(vSlots[i] = Child(vOBJ, "mission" + (i + 1)));
			Set(vInfo, "m_vChallengeMissionList", vSlots);
			// The arrows follow the name order of TM_ChallengeArrow.
			GameObject[] vArrows = (GameObject[])Fill(vInfo, "m_vSelectChallenge", vOBJ, Names(typeof(TM_ChallengeArrow)));
			for (int i = 0; i < vArrows.Length; i++)
			{
				TM_IndexCtrl vIndex = vArrows[i].AddComponent<TM_IndexCtrl>();
				// Each arrow's position in that order is the index ResetSelectChallengeINFO
				// receives through TM_IndexCtrl.
				vIndex.a_iIndex = i;
				Button(vArrows[i], out _).onClick.Add(With(new EventDelegate(vInfo, "ResetSelectChallengeINFO"), vIndex));
			}
			Drop(vInfo, "m_vMission");
			Close(vOBJ);
		});
		// The attendance book: 28 days, each with its day number, reward and marks; the opening tween goes on to today's
		// reward (the day's complete mark tweens, then receives it); closes itself.
		Resources.RegisterPrefab("popup_attend", vOBJ =>
		{
			TM_MissionInfoCtrl vInfo = vOBJ.AddComponent<TM_MissionInfoCtrl>();
			// Both ends of the ID range are included, so a range of 1 to 28 gives 28 days.
			GameObject[] vDays = new GameObject[TM_MissionMGR.m_iATTEND_END_ID - TM_MissionMGR.m_iATTEND_START_ID + 1];
			for (int i = 0; i < vDays.Length; i++)
			{
				// The array is zero-based but the children are one-based: vDays[0] is "day1".
				vDays[i] = Child(vOBJ, "day" + (i + 1));
				TM_MissionCtrl vDay = vDays[i].AddComponent<TM_MissionCtrl>();
				// An attendance day has none of a mission row's text, progress or buttons. Its
				// fields are emptied so nothing is left pointing at a destroyed child.
				Drop(vDay, "m_vCategoryIMG", "m_vTitle", "m_vContents", "m_vRemain", "m_vAdvLoopTitle", "m_vProgress", "m_vProgressBar",
					 "m_vMoveBTN", "m_vReceiveBTN", "m_vQuestionIMG", "m_vButtonLocalize");
				Fill(vDay, "m_vRewardIMG", vDays[i], new[] { "reward_interface", "reward_element", "reward_item" });
				((GameObject)Get(vDay, "m_vTodayIMG")).AddComponent<UISprite>();
				GameObject vCompleteBTN = (GameObject)Get(vDay, "m_vCompleteBTN");
				vCompleteBTN.AddComponent<UISprite>();
				TweenScale vComplete = vCompleteBTN.AddComponent<TweenScale>();
				// The tween starts disabled so it does not scale the mark as the popup appears.
				// Enabling it later plays it and then calls OnCompleteTweenFinished.
				vComplete.enabled = false;
				vComplete.duration = 0.5f;
				vComplete.onFinished.Add(new EventDelegate(vInfo, "OnCompleteTweenFinished"));
			}
			Set(vInfo, "m_vAttendList", vDays);
			Drop(vInfo, "m_vTitle", "m_vMission");
			// This tween stays enabled, so it plays as the popup appears, and OnCompleteTween
			// follows when it ends.
			TweenScale vOpen = vOBJ.AddComponent<TweenScale>();
			vOpen.duration = 0.5f;
			vOpen.onFinished.Add(new EventDelegate(vInfo, "OnCompleteTween"));
			Close(vOBJ);
		});
	}

	// A mission row: the progress in its own group, the reward icons per atlas, the move and receive buttons.
	static void MissionRow(GameObject vOBJ)
	{
		TM_MissionCtrl vRow = vOBJ.AddComponent<TM_MissionCtrl>();
		// A mission row has no attendance, loop-title, question, today, localize-button or bar
		// parts. Those fields are emptied after their children go.
		Drop(vRow, "m_vAttendDay", "m_vAdvLoopTitle", "m_vQuestionIMG", "m_vTodayIMG", "m_vButtonLocalize", "m_vProgressBar");
		((UILocalize)Get(vRow, "m_vTitle")).gameObject.AddComponent<UILabel>();
		((UILocalize)Get(vRow, "m_vContents")).gameObject.AddComponent<UILabel>();
		UILabel vProgress = (UILabel)Get(vRow, "m_vProgress");
		// Passing false keeps the label's local position, scale and rotation inside the "progress"
		// group instead of its world placement.
		vProgress.transform.SetParent(Child(vOBJ, "progress").transform, false);
		Fill(vRow, "m_vRewardIMG", vOBJ, new[] { "reward_interface", "reward_element", "reward_item" });
		// The row's root is the argument, so a handler on a copy receives that copy's row.
		Button((GameObject)Get(vRow, "m_vMoveBTN"), out _).onClick.Add(With(new EventDelegate(vRow, "OnMoveButtonClick"), vOBJ));
		Button((GameObject)Get(vRow, "m_vReceiveBTN"), out _).onClick.Add(With(new EventDelegate(vRow, "OnReceiveButtonClick"), vOBJ));
	}

	// The town's ranking button, and the rankings: the category and page buttons, the class and part lists with their
	// items, my rank and a ranked row (rank, level, nick; class icons, the category marks, the top-3 sprite).
	static void RankingButton(Component vUI)
	{
		// A touch on the town's "ranking" child calls OpenTotalRanking on the town UI.
		Touch(Child(vUI.gameObject, "ranking"), (MonoBehaviour)vUI, "OpenTotalRanking");
	}

	// The town's marks of today's unfinished missions: one per stage type, with its count left, hidden until a mission sets it.
	static void RegisterRankings()
	{
		Resources.RegisterPrefab("popup_total_ranking", vOBJ =>
		{
			TM_TotalRankingCtrl vRanking = vOBJ.AddComponent<TM_TotalRankingCtrl>();
			foreach (string strButtons in new[] { "m_vPageChangeButtons", "m_vMainCategoryChangeButtons" })
				foreach (GameObject vButton in (GameObject[])Fill(vRanking, strButtons, vOBJ, Prefix(strButtons.Substring(3), new[] { "0", "1" })))
					Button(vButton, out _).onClick.Add(With(new EventDelegate(vRanking, strButtons == "m_vPageChangeButtons" ? "OnChangePage" : "OnChangeMainCategory"), vButton));
			string[] vTen = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
			// vTen[..iCount] takes the first iCount digits: a count of 4 gives "item0" to "item3",
			// and 10 gives "item0" to "item9". The items are looked up under their list, not under
			// the root.
			foreach ((string strItems, string strList, int iCount) in new[] { ("m_vSubCategoryClassITEMs", "m_vSubCategoryClassList", 4), ("m_vSubCategoryEquipmentITEMs", "m_vSubCategoryEquipmentList", 10) })
				foreach (GameObject vItem in (GameObject[])Fill(vRanking, strItems, (GameObject)Get(vRanking, strList), Prefix("item", vTen[..iCount])))
					Button(vItem, out _).onClick.Add(With(new EventDelegate(vRanking, "OnSubCategoryItemSelect"), vItem));
			Button((GameObject)Get(vRanking, "m_vSubCategoryBtn"), out _).onClick.Add(new EventDelegate(vRanking, "OnSubCategoryOnOff"));
			Button(Child(vOBJ, "close"), out _).onClick.Add(new EventDelegate(vRanking, "OnCloseRanking"));
			// The my-rank row already exists inside the popup and gets the same parts as a pooled
			// ranking row.
			RankRow((TM_TotalRankingItemCtrl)Get(vRanking, "m_vMyRankInfo"));
		});
		Resources.RegisterPrefab("ui_item_total_ranking", vOBJ =>
		{
			TM_TotalRankingItemCtrl vRow = vOBJ.AddComponent<TM_TotalRankingItemCtrl>();
			RankRow(vRow);
			Button(vOBJ, out _).onClick.Add(new EventDelegate(vRow, "OnClickCharacterInfo"));
		});
		// A ranked item's information: its icon (grade, upgrade, options), name, stats and options; its close button.
		Resources.RegisterPrefab("popup_item_rank_user_item", vOBJ =>
		{
			TM_UserItemInfoCtrl vInfo = vOBJ.AddComponent<TM_UserItemInfoCtrl>();
			Set(vInfo, "m_vGameObjCtrl", vOBJ.AddComponent<TM_GameObjCtrl>());
			string[] vFour = { "0", "1", "2", "3" };
			foreach (string strField in new[] { "m_vStatNames", "m_vStatValues", "m_vStatLocks", "m_vOptionNames", "m_vOptionValues" })
				Fill(vInfo, strField, vOBJ, Prefix(strField.Substring(3), strField.StartsWith("m_vStat") ? vFour[..3] : vFour));
			Component vIcon = (Component)Get(vInfo, "m_vItemIconCtrl");
			Fill(vIcon, "m_vOptionLabel", vIcon.gameObject, Prefix("option", vFour[..3]));
			Labels(vOBJ);
			Button(Child(vOBJ, "close"), out _).onClick.Add(new EventDelegate(vInfo, "Close"));
		});
	}

	static void RankRow(TM_TotalRankingItemCtrl vRow)
	{
		GameObject vOBJ = vRow.gameObject;
		string[] vThree = { "0", "1", "2" };
		Fill(vRow, "m_vBasicLabels", vOBJ, new[] { "rank", "level", "nick" });
		// [1..] skips the first name of TM_ClassType, so there is one class icon fewer than the
		// enum has names.
		Fill(vRow, "m_vClassICONs", vOBJ, Prefix("class_", Names(typeof(TM_ClassType))[1..]));
		Fill(vRow, "m_vRankingType", vOBJ, Prefix("type_", Names(typeof(TM_TotalRankMainCategory))));
		((GameObject[])Fill(vRow, "m_vRankShowType", vOBJ, new[] { "top3", "rank_under" }))[0].AddComponent<UISprite>();
		Fill(vRow, "m_vItemEquipState", vOBJ, new[] { "equipped", "unequipped" });
		Fill(vRow, "m_vItemStatNames", vOBJ, Prefix("stat_name", vThree));
		Fill(vRow, "m_vItemStatValues", vOBJ, Prefix("stat_value", vThree));
		// a guild's parts: join button and its text, honour gauge and rate, level, mark, frame, honour, name, my guild's and no
		// guild's marks, my honour, members
		string[] vGuildParts = { "join", "join_text", "gauge", "rate", "guild4", "guild_level", "mark", "frame", "honor", "name", "mine", "none", "guild12", "my_honor", "members" };
		GameObject[] vGuild = (GameObject[])Fill(vRow, "m_vGuildRankObj", vOBJ, vGuildParts);
		// These indexes point into vGuildParts: join, gauge, mark and frame become sprites.
		// Reordering that array breaks both lines.
		foreach (int i in new[] { 0, 2, 6, 7 }) vGuild[i].AddComponent<UISprite>();
		// join_text, rate, guild_level, honor, name, my_honor and members become labels. guild4,
		// mine, none and guild12 get neither a sprite nor a label.
		foreach (int i in new[] { 1, 3, 5, 8, 9, 13, 14 }) vGuild[i].AddComponent<UILabel>();
		// An empty array rather than null, so the row gets no hide objects.
		Set(vRow, "m_vGuildHideObj", new GameObject[0]);
		Labels(vOBJ);
	}

	// The settings: the tabs and pages of the game, language and general setups, each setup's controls on its page;
	// the potion, quality and sound steps, save, close, sign-out and the account's deletion as buttons.
	static void RegisterSettings()
	{
		Resources.RegisterPrefab("popup_setting", vOBJ =>
		{
			TM_SettingCtrl vSetting = vOBJ.AddComponent<TM_SettingCtrl>();
			string[] vTabs = { "OnGameSetupTab", "OnLanguageSetupTab", "OnGeneralSetupTab" };
			// Indexes 0 to 2 are the tabs in vTabs order, and 3 to 5 are the game, language and
			// general pages. The loop and the Setup calls depend on this order.
			GameObject[] vGroups = (GameObject[])Fill(vSetting, "m_vGroups", vOBJ, new[] { vTabs[0], vTabs[1], vTabs[2], "page_game", "page_language", "page_general" });
			for (int i = 0; i < vTabs.Length; i++)
				Button(vGroups[i], out _).onClick.Add(new EventDelegate(vSetting, vTabs[i]));
			Setup(Get(vSetting, "m_vGameSetup"), vGroups[3]);
			Setup(Get(vSetting, "m_vDeviceSetup"), vGroups[3]);
			// Setup sizes the toggle array by m_strLanguageName, so vLanguages and vLanguageNames
			// below have the same length.
			Setup(Get(vSetting, "m_vLanguageSetup"), vGroups[4]);
			// the languages: one chosen at a time, each named, the choice handed to the setting
			UIToggle[] vLanguages = (UIToggle[])Get(Get(vSetting, "m_vLanguageSetup"), "m_LanguageType");
			string[] vLanguageNames = (string[])Get(Get(vSetting, "m_vLanguageSetup"), "m_strLanguageName");
			for (int i = 0; i < vLanguages.Length; i++)
			{
				// NGUI toggles that share a non-zero group behave as radio buttons: checking one
				// language unchecks the rest.
				vLanguages[i].group = 1;
				Child(vLanguages[i].gameObject, "label").AddComponent<UILabel>().text = vLanguageNames[i];
				vLanguages[i].onChange.Add(new EventDelegate(vSetting, "ChangeLanguage"));
			}
			Setup(Get(vSetting, "m_vGeneralCheckup"), vGroups[5]);
			// Each child is named after the setting method its button calls.
			foreach (string strButton in new[] { "BattleFieldAutoUsePotionIncrease", "SuppressionAutoUsePotionIncrease", "GraphicQualityDecrease", "GraphicQualityIncrease",
												  "GameSoundDecrease", "GameSoundIncrease", "Save", "OnCloseSetting", "Signout", "LeaveGame" })
				Button(Child(vOBJ, strButton), out _).onClick.Add(new EventDelegate(vSetting, strButton));
			// the quality and sound sliders tell their change; the quality's apply button; the community widget's option
			object vGame = Get(vSetting, "m_vGameSetup");
			((UISlider)Get(vGame, "m_GraphicQualitySlider")).onChange.Add(new EventDelegate(vSetting, "GraphicQualityChange"));
			((UISlider)Get(vGame, "m_GameSoundSlider")).onChange.Add(new EventDelegate(vSetting, "GameSoundChange"));
			// Only the first apply button is wired; the second one Setup makes gets no click
			// handler.
			Button(((GameObject[])Get(vGame, "m_QualityApplys"))[0], out _).onClick.Add(new EventDelegate(vSetting, "GraphicQualityApply"));
			Button((GameObject)Get(vGame, "m_NaverCafeApp"), out _).onClick.Add(new EventDelegate(vSetting, "ShowNaverCafeApp"));
			((GameObject)Get(vGame, "m_NaverCafeCheck")).AddComponent<UISprite>();
			// the coupon and the customer centre: web pages whose addresses the localisation holds
			UrlButton((GameObject)Get(Get(vSetting, "m_vGeneralCheckup"), "m_CouponButton"), vSetting, "CouponRegist", "text_key_url_coupon");
			UrlButton(Child(vGroups[5], "CustomerCenterLink"), vSetting, "CustomerCenterLink", "text_key_url_cs");
		});
		// The in-app web view: its back, forward and close buttons.
		Resources.RegisterPrefab("popup_inapp_webview", vOBJ =>
		{
			TM_InAppWebViewCtrl vWeb = vOBJ.AddComponent<TM_InAppWebViewCtrl>();
			string[] vButtons = { "DoBack", "DoForward", "DoCLOSE" };
			GameObject[] vMoves = (GameObject[])Fill(vWeb, "m_vMovePageButtons", vOBJ, vButtons);
			for (int i = 0; i < vButtons.Length; i++)
				Button(vMoves[i], out _).onClick.Add(new EventDelegate(vWeb, vButtons[i]));
		});
	}

	// A button with the key of its page's address, handing it to the method.
	static void UrlButton(GameObject vButton, MonoBehaviour vTarget, string strMethod, string strKEY)
	{
		TM_UrlCtrl vURL = vButton.AddComponent<TM_UrlCtrl>();
		Set(vURL, "m_vUrlKEYs", strKEY);
		Button(vButton, out _).onClick.Add(With(new EventDelegate(vTarget, strMethod), vURL));
	}

	// A setup's controls: one child each with its component; its arrays as long as the setup's labels and languages.
	static void Setup(object vSetup, GameObject vPage)
	{
		// Only instance fields declared on the setup's own type are taken; inherited fields are
		// skipped.
		foreach (System.Reflection.FieldInfo vField in vSetup.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
		{
			// Fields without [SerializeField] are left untouched.
			if (!vField.IsDefined(typeof(SerializeField), false)) continue;
			Type vType = vField.FieldType.IsArray ? vField.FieldType.GetElementType() : vField.FieldType;
			// A single field takes one child, a UIToggle array takes one per language name, and
			// any other array takes two.
			int iCount = !vField.FieldType.IsArray ? 1 : vType == typeof(UIToggle) ? ((string[])Get(vSetup, "m_strLanguageName")).Length : 2;
			Array vArray = Array.CreateInstance(vType, iCount);
			for (int i = 0; i < iCount; i++)
			{
				// Array children are numbered from 0, so "m_QualityApplys" becomes
				// "m_QualityApplys0" and "m_QualityApplys1". A single field's child carries the
				// field's name unchanged.
				GameObject vChild = Child(vPage, vField.Name + (vField.FieldType.IsArray ? i.ToString() : ""));
				// A GameObject field takes the child itself; any other type gets a new component
				// of that type on the child.
				vArray.SetValue(vType == typeof(GameObject) ? vChild : vChild.AddComponent(vType), i);
			}
			// A single field receives element 0 of the one-element array.
			vField.SetValue(vSetup, vField.FieldType.IsArray ? vArray : vArray.GetValue(0));
		}
	}

	// A close button that destroys the popup.
	static void Close(GameObject vOBJ)
	{
		// The TM_GameObjCtrl that destroys the popup is added to the root, so "close" removes the
		// whole popup.
		Button(Child(vOBJ, "close"), out _).onClick.Add(new EventDelegate(vOBJ.AddComponent<TM_GameObjCtrl>(), "DestroyUI"));
	}

	// The delegate with its argument (an object of the prefab, kept as the copies' own object).
	static EventDelegate With(EventDelegate vDelegate, UnityEngine.Object vArg)
	{
		// Slot 0 exists only if the named method takes a parameter; the method has to take one, or
		// this line has no slot to fill.
		vDelegate.parameters[0].obj = vArg;
		return vDelegate;
	}

	// Parts the prefab does not have: the child made for the field goes, the field stays empty.
	static void Drop(Component vUI, params string[] vFields)
	{
		foreach (string strField in vFields)
		{
			Drop(Get(vUI, strField));
			// The field is cleared so it does not keep a reference to the destroyed object.
			Set(vUI, strField, null);
		}
	}

	static void Drop(object vPart)
	{
		// For a component, its whole GameObject is destroyed. DestroyImmediate removes it at once,
		// before the rest of the setup runs, where Destroy would wait until the end of the frame.
		UnityEngine.Object.DestroyImmediate(vPart is Component vComp ? vComp.gameObject : (GameObject)vPart);
	}
}
