// The campaign's scenes and prefabs: the town's stage button, the stage select with its prepare window and the
// chapter's stage set, the stage scenes, the auto-exploration totals, and the tutorial with its message pages.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterStage()
	{
		// The stage select scene gets its parts from StageScene.
		Scene("ui_scene_stage", "TM_StageUI", StageScene);
		RegisterStagePlay();
		// The totals of an auto-exploration: a label per drop grade at its place, the close button.
		Resources.RegisterPrefab("popup_continuity_result_info", vOBJ =>
		{
			TM_ContinuityExploreResultCtrl vCtrl = vOBJ.AddComponent<TM_ContinuityExploreResultCtrl>();
			// These are eight entries that all carry the same name "grade"; the places below are
			// eight "place_grade" entries.
			string[] vGrades = Array.ConvertAll(new int[8], i => "grade");
			// The grade labels start hidden until a result shows them.
			foreach (UILabel vGrade in (UILabel[])Fill(vCtrl, "m_vResultGradeLabel", vOBJ, vGrades)) vGrade.gameObject.SetActive(false);
			Fill(vCtrl, "m_vResultGradeTransform", vOBJ, Prefix("place_", vGrades));
			UIEventTrigger vClose = Button((GameObject)Get(vCtrl, "m_vBottomButton"), out _);
			// The handlers run in the order they were added, so the result data is reset before
			// the popup is destroyed.
			vClose.onClick.Add(new EventDelegate(vCtrl, "ResetResultData"));
			vClose.onClick.Add(new EventDelegate(vOBJ.AddComponent<TM_GameObjCtrl>(), "DestroyUI"));
		});
		// The tutorial's base and its message pages: each closes as a whole (its object controller on the root); the
		// pages show an NPC portrait and go on with the next button. The first tutorial's panel holds the button of the
		// tutorial stage, which starts it. The stage select's panel marks each part its steps explain, one at a time: the
		// stage button opens the tutorial stage's prepare window and goes on, a touch elsewhere (the main trigger) goes on,
		// the start button starts the stage.
		Resources.RegisterPrefab("ui_tutorial_base", vOBJ =>
		{
			// The tutorial controller's type is found by name, so only MonoBehaviour members can
			// be used on it here.
			MonoBehaviour vTutorial = (MonoBehaviour)vOBJ.AddComponent(Game("TM_TutorialCtrl"));
			Wire(vTutorial, "m_GameObjCTRL", vOBJ.AddComponent<TM_GameObjCtrl>());
			GameObject[] vPanels = (GameObject[])Fill(vTutorial, "m_vTutorial", vOBJ, new[] { "tutorial_join_stage", "tutorial_prepare_stage" });
			GameObject[] vExplains = (GameObject[])Fill(vTutorial, "m_vExplainObjects", vPanels[1], Names(vTutorial.GetType().GetNestedType("TM_ExplainObject", m_eFlags)));
			foreach (GameObject vExplain in vExplains)
			{
				vExplain.AddComponent<UISprite>().spriteName = "tutorial_focus";
				// Only the first explain mark starts visible, because the steps show them one at a
				// time.
				vExplain.SetActive(vExplain == vExplains[0]);
			}
			TM_StageCtrl vPrepareStage = vExplains[0].AddComponent<TM_StageCtrl>();
			// 10100 is the tutorial stage, the same ID as the "ui_stage_10100" scene registered
			// below.
			vPrepareStage.a_iStageID = 10100;
			Touch(vExplains[0], vPrepareStage, "DoSTAGE");
			// This uses the UIEventTrigger already on the object, so it has to come after the
			// Touch call above; without the Touch call there is nothing to get.
			vExplains[0].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vTutorial, "OnNextSTEP"));
			// Index 6 is the seventh name of TM_ExplainObject, the start button's mark.
			Touch(vExplains[6], vTutorial, "DoStartStage");
			vPanels[1].SetActive(false);
			GameObject vJoinStage = vPanels[0];
			TM_StageCtrl vStage = (TM_StageCtrl)Get(vTutorial, "m_vStageCtrl");
			vStage.a_iStageID = 10100;
			// The stage controller is moved under the join panel with its local placement kept, so
			// hiding the panel hides it too.
			vStage.transform.SetParent(vJoinStage.transform, false);
			UIEventTrigger vJoin = Button(vStage.gameObject, out _);
			// The prepare stage is initialised before the stage starts, in the order the handlers
			// were added.
			vJoin.onClick.Add(new EventDelegate(vTutorial, "InitPrepareStage"));
			vJoin.onClick.Add(new EventDelegate(vTutorial, "DoStartStage"));
			vJoinStage.SetActive(false);
		});
		Resources.RegisterPrefab("popup_Message_ctrl", vOBJ =>
		{
			TM_MessageCtrl vMSG = vOBJ.AddComponent<TM_MessageCtrl>();
			Wire(vMSG, "m_vGameObjCtrl", vOBJ.AddComponent<TM_GameObjCtrl>());
			GameObject[] vNPCs = (GameObject[])Fill(vMSG, "m_vNPCs", vOBJ, new[] { "npc0" });
			vNPCs[0].AddComponent<UISprite>().spriteName = "npc_portrait_0";
			Button(Child(vOBJ, "btn_next"), out _).onClick.Add(new EventDelegate(vMSG, "DoNext"));
		});
		// Every stage scene uses TM_PlayUI without the top menu.
		foreach (string strStage in new[] { "ui_stage_10100", "ui_stage_1001", "ui_stage_1002", "ui_stage_1003" })
		{
			Scene(strStage, "TM_PlayUI", NoMenu);
		}
		// The chapter's stage set: a button per stage that shows its stars and opens its prepare window.
		Resources.RegisterPrefab("stageset_chapter1", vOBJ =>
		{
			TM_StageBtnSetCtrl vSet = vOBJ.AddComponent<TM_StageBtnSetCtrl>();
			// The button set follows the ID order, so the button for 1001 is first; each ID also
			// names its child, for example "stage_1001".
			vSet.a_vBtnSet = Array.ConvertAll(new[] { 1001, 1002, 1003 }, iStage =>
			{
				GameObject vBtn = Child(vOBJ, "stage_" + iStage);
				TM_StageCtrl vCtrl = vBtn.AddComponent<TM_StageCtrl>();
				vCtrl.a_iStageID = iStage;
				// a star per rank reached, shown once the stage is cleared
				foreach (GameObject vStar in (GameObject[])Fill(vCtrl, "m_vClearRankingMarkSet", vBtn, Names(typeof(TM_StageCtrl).GetNestedType("TM_Rank_Level", m_eFlags))))
				{
					vStar.AddComponent<UISprite>().spriteName = "icon_star";
					vStar.SetActive(false);
				}
				UIEventTrigger vTrigger = Button(vBtn, out _);
				// The set is disabled before DoSTAGE opens the prepare window.
				vTrigger.onClick.Add(new EventDelegate(vCtrl, "DoDisableStageBtnSet"));
				vTrigger.onClick.Add(new EventDelegate(vCtrl, "DoSTAGE"));
				return vBtn;
			});
		});
	}

	// The stage scene's prefabs: the game panel, the touch pad with its attack and skill buttons, the result window.
	static void RegisterStagePlay()
	{
		// A cutscene without items: it ends on the next frame, and its controller's finish goes on.
		Resources.RegisterPrefab("cutscene_blank", vOBJ => vOBJ.AddComponent<CinemaDirector.Cutscene>());
		// The special model a stage's spawn_special action puts on the field: it plays its cutscene (a second long) as
		// it wakes and goes when the cutscene ends.
		Resources.RegisterPrefab("cutscene_call", vOBJ => Set(vOBJ.AddComponent<CinemaDirector.Cutscene>(), "duration", 1f));
		Resources.RegisterPrefab("cutscene_goblin_call", vOBJ =>
		{
			TM_CutsceneCtrl vCtrl = vOBJ.AddComponent<TM_CutsceneCtrl>();
			// This loads "cutscene_call" from the registration just above, so that prefab has to
			// be registered for this load to find it.
			Set(vCtrl, "m_vCutsceneOBJ", Resources.Load<GameObject>("cutscene_call"));
			// Execute runs as the model wakes, and the destroy runs when its cutscene finishes.
			Set(vCtrl, "m_vOnAwake", new[] { new EventDelegate(vCtrl, "Execute") });
			Set(vCtrl, "m_vOnFinish", new[] { new EventDelegate(vOBJ.AddComponent<TM_GameObjCtrl>(), "Destroy") });
		});
		Resources.RegisterPrefab("in_game_panel", vOBJ =>
		{
			TM_GamePanelCtrl vPanel = vOBJ.AddComponent<TM_GamePanelCtrl>();
			Fill(vPanel, "m_vCurrentGainItemLabel", vOBJ, new[] { "gain_gold", "gain_exp" });
			Fill(vPanel, "m_vFixLocations", vOBJ, new[] { "fix0", "fix1" });
			Fill(vPanel, "m_vTPS", vOBJ, new[] { "tps0", "tps1", "tps2" });
			GameObject[] vAuto = (GameObject[])Fill(vPanel, "m_vAutoPlay", vOBJ, new[] { "auto0", "auto1", "auto2" });
			// Only the second auto button gets a TM_AutoPlayButtonType.
			vAuto[1].AddComponent<TM_AutoPlayButtonType>();
			Fill(vPanel, "m_vBackButtonObj", vOBJ, new[] { "back0", "back1" });
			Fill(vPanel, "m_vCharacterIcons", vOBJ, new[] { "icon0", "icon1", "icon2" });
			Fill(vPanel, "m_vGainResource", vOBJ, Names(typeof(TM_GamePanelCtrl).GetNestedType("TM_GainType", m_eFlags)));
			// the player list buttons and the auto potion's on and off buttons (subjugation, battlefield)
			Fill(vPanel, "m_vPlayerListButtons", vOBJ, Names(typeof(TM_GamePanelCtrl).GetNestedType("TM_PlayerlistType", m_eFlags)));
			Fill(vPanel, "m_vAutoUsePotionButton", vOBJ, Prefix("potion_", Names(typeof(TM_GamePanelCtrl).GetNestedType("TM_AutoUsePotion", m_eFlags))));
			BattlefieldPanel(vPanel);
			// a raid's two bots and the damage bar's names (the host's, then the bots')
			Fill(vPanel, "m_vBotInfo", vOBJ, new[] { "bot0", "bot1" });
			Fill(vPanel, "m_vBotIcon", vOBJ, new[] { "bot0_icon", "bot1_icon" });
			Fill(vPanel, "m_vBotName", vOBJ, new[] { "bot0_name", "bot1_name" });
			GameObject[] vRevival = (GameObject[])Fill(vPanel, "m_vBotRivivalButton", vOBJ, new[] { "revival_bot0", "revival_bot1" });	// a fallen bot's, for odin
			// The handler name is built from a one-based number: i = 0 gives
			// "OnClickBot1Resurrection" and i = 1 gives "OnClickBot2Resurrection". Both buttons
			// start hidden.
			for (int i = 0; i < vRevival.Length; i++) { Tap(vRevival[i], vPanel, "OnClickBot" + (i + 1) + "Resurrection"); vRevival[i].SetActive(false); }
			Fill(vPanel, "m_vDamageBarCharName", vOBJ, new[] { "damage_host", "damage_bot0", "damage_bot1" });
			RaidPanel(vPanel, vOBJ);
			// the chat preview: the last three chat lines, a name and a message each, in its view
			TM_ChatPreViewCtrl vChat = (TM_ChatPreViewCtrl)Get(vPanel, "m_vChatPreView");
			Fill(vChat, "m_vChatLabel", vChat.gameObject, new[] { "name0", "name1", "name2" });
			Fill(vChat, "m_vChatMsg", vChat.gameObject, new[] { "msg0", "msg1", "msg2" });
			Set(vChat, "m_vPanel", Child(vChat.gameObject, "view").AddComponent<UIPanel>());
			GameObject vPause = (GameObject)Get(vPanel, "m_vPauseButton");
			Button(vPause, out _).onClick.Add(new EventDelegate(vPanel, "OpenPopupPause"));
			// The panel's cutscene is the blank one, so its finish calls PopupGamePause straight
			// away.
			Cutscene((TM_CutsceneCtrl)Get(vPanel, "m_vCutsceneCtrl"), vPanel, "PopupGamePause");
		});
		Resources.RegisterPrefab("in_game_stick", vOBJ =>
		{
			TM_JoystickCtrl vStick = vOBJ.AddComponent<TM_JoystickCtrl>();
			foreach (TM_JoyButtonCtrl vButton in (TM_JoyButtonCtrl[])Fill(vStick, "m_vButton", vOBJ, new[] { "Attack", "Skill1", "Skill2", "Skill3", "Skill4" }))
			{
				// The key name is the button's object name, for example "Skill1".
				Set(vButton, "m_strKeyName", vButton.name);
				Set(vButton, "m_vCollider", vButton.gameObject.AddComponent<BoxCollider2D>());
				// The fields and sprites come in pairs: the lock mark shows "icon_lock" and the
				// tutorial effect shows "fx_tutorial".
				Marks(vButton, "m_vLock", "icon_lock", "m_vTutorialFX", "fx_tutorial");
			}
			Fill(vStick, "m_vJoyPads", vOBJ, new[] { "pad0", "pad1" });
			Marks(vStick, "m_vJoystickFX", "fx_tutorial_hand");
		});
		Resources.RegisterPrefab("result_window", vOBJ =>
		{
			TM_ResultCtrl vResult = vOBJ.AddComponent<TM_ResultCtrl>();
			Type t = typeof(TM_ResultCtrl);
			GameObject[] vSuccess = (GameObject[])Fill(vResult, "m_vSuccessGroups", vOBJ, Prefix("success_", Names(t.GetNestedType("eSuccessGroups", m_eFlags))));
			GameObject[] vDeath = (GameObject[])Fill(vResult, "m_vDeathGroups", vOBJ, Prefix("death_", Names(t.GetNestedType("eDeathGroups", m_eFlags))));
			GameObject[] vFail = (GameObject[])Fill(vResult, "m_vFailGroups", vOBJ, Prefix("fail_", Names(t.GetNestedType("eFailGroups", m_eFlags))));
			GameObject[] vPause = (GameObject[])Fill(vResult, "m_vPauseGroups", vOBJ, Prefix("pause_", Names(t.GetNestedType("ePauseGroups", m_eFlags))));
			// Enum.Parse throws if a rank name is not in eSuccessGroups, so these names must match
			// the enum's.
			foreach (string strRank in new[] { "perfect", "good", "notbad" })
				vSuccess[(int)Enum.Parse(t.GetNestedType("eSuccessGroups", m_eFlags), strRank)].AddComponent<UISprite>().spriteName = "result_rank_" + strRank;
			UILabel[] vLabels = (UILabel[])Fill(vResult, "m_vLabels", vOBJ, Names(t.GetNestedType("eLabelGroups", m_eFlags)));
			// the EXP and gold lines' titles, localized (a territory's or plunder's result names its points and merit there)
			foreach ((string strTitle, string strKEY) in new[] { ("exp_title", "text_key_ui_exp"), ("gold_title", "text_key_resource_gold") })
				vLabels[(int)Enum.Parse(t.GetNestedType("eLabelGroups", m_eFlags), strTitle)].gameObject.AddComponent<UILocalize>().key = strKEY;
			Fill(vResult, "m_vRankPerTweenPlayer", vOBJ, new[] { "rank_perfect", "rank_good", "rank_notbad" });
			Fill(vResult, "m_vSuccessFailTitle", vOBJ, new[] { "title_success", "title_fail" });
			Fill(vResult, "m_vGoldExpTweenScale", vOBJ, new[] { "tween_gold", "tween_exp" });
			Fill(vResult, "m_vSubjugateCountLabel", vOBJ, new[] { "subjugate_kills" });	// a subjugation's monsters felled
			Fill(vResult, "m_vBattleFieldCountLabel", vOBJ, new[] { "battlefield_kills" });	// a battlefield's players felled
			TM_SceneLoader vExit = (TM_SceneLoader)Get(vResult, "m_vExitSceneLoader");
			// Leaving a result goes back to the stage select.
			vExit.a_strTargetScene = "ui_scene_stage";
			TM_ResultMenuCtrl vMenu = (TM_ResultMenuCtrl)Get(vResult, "m_vResultMenuCtrl");
			Fill(vMenu, "m_vLabel", vMenu.gameObject, new[] { "label0", "label1" });
			Fill(vMenu, "m_vSprite", vMenu.gameObject, new[] { "sprite0", "sprite1" });
			Cutscene((TM_CutsceneCtrl)Get(vResult, "m_vCutsceneCtrl"), vResult, "CloseReslutWindow");
			ArenaResult(vResult, vOBJ);
			RaidResult(vResult, vOBJ);
			// the buttons: back to the stage select, the next stage, revive, give up, revive free, quit and resume
			ResultButton(vSuccess[0], vResult, "OnFinishStage", vExit);
			// The next-stage button is found by its enum name, not by a fixed index.
			ResultButton(vSuccess[(int)Enum.Parse(t.GetNestedType("eSuccessGroups", m_eFlags), "btt_next_stage_enable")], vResult, "DoNext", vExit);
			ResultButton(vFail[0], vResult, "OnFinishStage", vExit);
			// A null argument leaves the delegate's parameters untouched, so OnRevival can take
			// none.
			ResultButton(vDeath[1], vResult, "OnRevival", null);
			// The give-up group passes itself as the argument.
			ResultButton(vDeath[4], vResult, "OnGiveUp", vDeath[4]);
			ResultButton(vDeath[5], vResult, "OnFreeRevival", null);	// a battlefield's revival when its counter ends
			ResultButton(vPause[0], vResult, "OnExit", null);
			ResultButton(vPause[2], vResult, "Resume", null);
			ResultButton(Child((GameObject)Get(vResult, "m_vConsecutivelyObject"), "btn_cancel"), vResult, "AskCancelConsecutivelyExplore", null);
		});
	}

	// The marks a tutorial lesson shows (a lock, a hint effect): a sprite each, hidden until shown.
	static void Marks(Component vCtrl, params string[] vFieldSprites)
	{
		// The arguments come in field and sprite pairs; an unpaired last field makes the read at i
		// + 1 throw.
		for (int i = 0; i < vFieldSprites.Length; i += 2)
		{
			GameObject vMark = (GameObject)Get(vCtrl, vFieldSprites[i]);
			vMark.AddComponent<UISprite>().spriteName = vFieldSprites[i + 1];
			vMark.SetActive(false);
		}
	}

	static void ResultButton(GameObject vButton, TM_ResultCtrl vResult, string strMethod, UnityEngine.Object vArg)
	{
		EventDelegate vCall = new EventDelegate(vResult, strMethod);
		// Unlike With, this sets slot 0 only when an argument is given, so methods without a
		// parameter can be wired through it too.
		if (vArg != null) vCall.parameters[0].obj = vArg;
		Button(vButton, out _).onClick.Add(vCall);
	}

	// The controller's cutscene (one without items) and what its finish calls.
	static void Cutscene(TM_CutsceneCtrl vCtrl, MonoBehaviour vTarget, string strOnFinish)
	{
		// This is the "cutscene_blank" prefab registered in RegisterStagePlay.
		Set(vCtrl, "m_vCutsceneOBJ", Resources.Load<GameObject>("cutscene_blank"));
		Set(vCtrl, "m_vOnFinish", new[] { new EventDelegate(vTarget, strOnFinish) });
	}

	// The town's stage button: saves the account and loads the stage select.
	static void StageButton(Component vUI)
	{
		GameObject vButton = Child(vUI.gameObject, "btn_stage");
		TM_SceneLoader vLoader = vButton.AddComponent<TM_SceneLoader>();
		vLoader.a_strTargetScene = "ui_scene_stage";
		Button(vButton, out _).onClick.Add(new EventDelegate(vLoader, "SaveAccountAndLoadScene"));
	}

	// The stage select: its top menu under the root UI, no chapter tweens (the moves finish at once), the back
	// loader, the prepare window's close on the top menu, and the prepare window's parts.
	static void StageScene(Component vUI)
	{
		TopMenu(vUI, TM_MenuStyle.StageSelect);
		TM_TopMenuCtrl vMenu = (TM_TopMenuCtrl)Get(vUI, "m_vTopMenu");
		// The top menu is moved under the root UI with its local placement kept.
		vMenu.transform.SetParent(((GameObject)Get(vUI, "m_vRootUI")).transform, false);
		foreach (string strTween in new[] { "m_vEnterPrevCtrl", "m_vExitPrevCtrl", "m_vEnterNextCtrl", "m_vExitNextCtrl", "m_vEnterCtrl", "m_vExitCtrl", "m_vStageSetCtrl", "m_vMoveCtrl" })
		{
			// The tween controllers are destroyed at once and their fields cleared, so chapter
			// moves finish without tweens.
			UnityEngine.Object.DestroyImmediate(((Component)Get(vUI, strTween)).gameObject);
			Set(vUI, strTween, null);
		}
		((TM_SceneLoader)Get(vUI, "m_vBackLoader")).a_strTargetScene = "ui_castle_town01";
		// The menu object for the prepare window's close is indexed by TM_MenuGameObjects, so its
		// place depends on that enum's order.
		Tap(((GameObject[])Get(vMenu, "m_vMenuGameObjects"))[(int)TM_TopMenuCtrl.TM_MenuGameObjects.StagePrepareClose], (MonoBehaviour)vUI, "ClosePrepare");	// the prepare window's close
		// These are twelve entries that all carry the same name "prev_icon".
		Fill(vUI, "m_vPrevIconSprite", vUI.gameObject, Array.ConvertAll(new int[12], i => "prev_icon"));	// a chapter's twelve stage icons

		TM_StagePrepareCtrl vPrepare = (TM_StagePrepareCtrl)Get(vUI, "m_vPrepareWindow");
		GameObject vWindow = vPrepare.gameObject;
		vWindow.transform.SetParent(((GameObject)Get(vUI, "m_vRootUI")).transform, false);
		// The prepare window's own top menu is destroyed and replaced by the scene's, so the two
		// share one menu.
		UnityEngine.Object.DestroyImmediate(((Component)Get(vPrepare, "m_vTopMenuCtrl")).gameObject);
		Set(vPrepare, "m_vTopMenuCtrl", vMenu);
		Fill(vPrepare, "m_vPrepareWindowLabels", vWindow, Names(typeof(TM_StagePrepareCtrl).GetNestedType("E_PrepareWIndowFormatLabels", m_eFlags)));
		TM_BoostCtrl[] vBoosts = (TM_BoostCtrl[])Fill(vPrepare, "m_vBoostItems", vWindow, Prefix("boost_", Names(typeof(TM_StagePrepareCtrl.E_BoostItem))));
		for (int i = 0; i < vBoosts.Length; i++)
		{
			// Index i becomes boost type i, so E_BoostItem's names must follow TM_BoostType's
			// order.
			Set(vBoosts[i], "m_vBoostType", (TM_BoostType)i);
			((GameObject)Get(vBoosts[i], "m_vBoostSelectMark")).SetActive(false);
			Button(vBoosts[i].gameObject, out _).onClick.Add(new EventDelegate(vBoosts[i], "Reserve"));
		}
		TM_ConsumItemCtrl[] vConsums = (TM_ConsumItemCtrl[])Fill(vPrepare, "m_vConsumItems", vWindow, Prefix("consum_", Names(typeof(TM_StagePrepareCtrl.E_ConsumItems))));
		foreach (TM_ConsumItemCtrl vConsum in vConsums)
		{
			// Every consumable item gets a pay of 100.
			Set(vConsum, "m_iPay", 100);
			Button(vConsum.gameObject, out _).onClick.Add(new EventDelegate(vConsum, "Reserve"));
		}
		TM_ExploreButtonCtrl[] vExplores = (TM_ExploreButtonCtrl[])Fill(vPrepare, "m_vExploreButtons", vWindow, Names(typeof(E_ExploreButtonType)));
		// Only the continuing button's type is set; the basic button keeps its field's value.
		Set(vExplores[(int)E_ExploreButtonType.Explore_Continuing], "m_eButtonType", E_ExploreButtonType.Explore_Continuing);
		Button(vExplores[(int)E_ExploreButtonType.Explore_Basic].gameObject, out _).onClick.Add(new EventDelegate(vExplores[(int)E_ExploreButtonType.Explore_Basic], "StarExplore"));
		Button(vExplores[(int)E_ExploreButtonType.Explore_Continuing].gameObject, out _).onClick.Add(new EventDelegate(vExplores[(int)E_ExploreButtonType.Explore_Continuing], "ConsecutivelyExplore"));
		Fill(vPrepare, "m_vWarningTweens", vWindow, new[] { "warn_rating", "warn_ap", "warn_dp", "warn_hp" });
		// The rating comparison colours are, in order, white, red and blue.
		Set(vPrepare, "m_vRatingCompareColors", new[] { Color.white, Color.red, Color.blue });
		Fill(vPrepare, "m_vStageStartLock", vWindow, new[] { "start_lock" });
		// The children are named by the controller's own m_strNPCSprite entries.
		Fill(vPrepare, "m_vNPCSprite", vWindow, (string[])Get(vPrepare, "m_strNPCSprite"));	// the NPC shown beside a stage's drops
		TM_SuppressResultCtrl vSuppress = (TM_SuppressResultCtrl)Get(vPrepare, "m_vSuppressResult");
		Set(vSuppress, "m_vViewPanel", Child(vSuppress.gameObject, "view").AddComponent<UIPanel>());
	}
}
