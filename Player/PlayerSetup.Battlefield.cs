// The battlefield: the town NPC's prepare popup (the NPC's talk, a button per difficulty, touched to choose it, in the
// chosen and the other colour, and its lock, the labels, the invite marks, the start with the stage it loads, the
// exit), the battlefield stage scene (name plates over the characters), the game panel's team lists, team gauge and kick
// vote, a row of the lists, and the town's holder of an accepted invitation.
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterBattlefield()
	{
		Resources.RegisterPrefab("battlefield_prepare_popup", vOBJ =>
		{
			vOBJ.SetActive(false);
			TM_SimpleComp vCtrl = (TM_SimpleComp)vOBJ.AddComponent(Game("TM_BattlefieldPrepareCtrl"));
			Set(vCtrl, "m_vNpcTalks", new[] { "text_key_battlefield_npc_talk_0" });
			string[] vLevels = Names(typeof(TM_Difficulty));
			foreach (GameObject vOpen in (GameObject[])Fill(vCtrl, "m_vDifficultyOPENs", vOBJ, Prefix("difficulty_", vLevels)))
			{
				vOpen.AddComponent<UISprite>();
				Touch(vOpen, vCtrl, "OnSelectDifficulty").parameters[0].obj = vOpen;
			}
			foreach (GameObject vLock in (GameObject[])Fill(vCtrl, "m_vDifficultyLOCKs", vOBJ, Prefix("lock_", vLevels)))
			{
				vLock.AddComponent<UISprite>().spriteName = "icon_lock";
				Touch(vLock, vCtrl, "OnDifficultyLockNotice").parameters[0].obj = vLock;
			}
			Set(vCtrl, "m_vColor", new Color32[] { new Color32(255, 255, 255, 255), new Color32(128, 128, 128, 255) });
			Fill(vCtrl, "m_vLabels", vOBJ, Names(vCtrl.GetType().GetNestedType("TM_BattlefieldPrepareLabel", m_eFlags)));
			// the mark shown (invites allowed or not), touched, sets the other and shows it
			GameObject[] vAllows = (GameObject[])Fill(vCtrl, "m_vInviteAllow", vOBJ, new[] { "invite_on", "invite_off" });
			for (int i = 0; i < 2; i++)
			{
				vAllows[i].AddComponent<UISprite>().spriteName = "icon_check_" + vAllows[i].name;
				EventDelegate vSet = Touch(vAllows[i], vCtrl, "SetAllowInvite");
				vSet.parameters[0].obj = vAllows[i];
				vAllows[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vAllows[i].AddComponent<TM_GameObjCtrl>(), "Disable"));
			}
			for (int i = 0; i < 2; i++)
				vAllows[i].GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(vAllows[1 - i].GetComponent<TM_GameObjCtrl>(), "Enable"));
			Touch(((TM_StageCtrl)Get(vCtrl, "m_vStageCtrl")).gameObject, vCtrl, "OnStartBattlefield");
			Touch(Child(vOBJ, "exit"), vCtrl, "CloseBattlefieldPrepare");
			vOBJ.SetActive(true);
		});
		Scene("ui_stage_battlefield", "TM_PlayUI", vUI => { NoMenu(vUI); Set(vUI, "m_useDynamicGauge", new[] { false, false, true }); });
		// A row: a player's labels, class marks, HP gauge, target and death marks, the kick button (an idle ally's), or
		// the invite button (the item touched) and a friend's invite; the colours per team (blue, red, none).
		Resources.RegisterPrefab("ui_item_field_playerlist", vOBJ =>
		{
			TM_FieldPlayerListItemCtrl vItem = vOBJ.AddComponent<TM_FieldPlayerListItemCtrl>();
			GameObject[] vBasic = (GameObject[])Fill(vItem, "m_vItemBasic", vOBJ, new[] { "joined", "invite", "friends_back" });
			GameObject vJoined = vBasic[0];
			Fill(vItem, "m_vItemLables", vJoined, Names(typeof(TM_FieldPlayerListItemCtrl).GetNestedType("TM_UserLabel", m_eFlags)));
			((UISprite)Get(vItem, "m_vHPGauge")).transform.SetParent(vJoined.transform, false);
			foreach (GameObject vIcon in (GameObject[])Fill(vItem, "m_vCharacterICONs", vJoined, new[] { "class_berserker", "class_assassin", "class_warlock" }))
			{
				vIcon.AddComponent<UISprite>().spriteName = vIcon.name;
				vIcon.SetActive(false);
			}
			((GameObject[])Fill(vItem, "m_vStateIcon", vJoined, new[] { "target", "death" }))[1].SetActive(false);
			for (int i = 1; i < vBasic.Length; i++)
			{
				vBasic[i].AddComponent<UISprite>().spriteName = "btn_" + vBasic[i].name;
				vBasic[i].SetActive(false);
			}
			GameObject[] vFriend = (GameObject[])Fill(vItem, "m_vFriendType", vJoined, new[] { "btn_invite_friend" });
			vFriend[0].AddComponent<UISprite>().spriteName = "btn_invite_friend";
			vFriend[0].SetActive(false);
			Touch(vFriend[0], vItem, "InviteFriend");
			GameObject vKick = (GameObject)Get(vItem, "m_vKickButton");
			vKick.transform.SetParent(vJoined.transform, false);
			vKick.AddComponent<UISprite>().spriteName = "btn_kick";
			vKick.SetActive(false);
			Touch(vKick, vItem, "KickPlayer");
			Color[] vTeams = { Color.blue, Color.red, Color.white };
			foreach (string strColors in new[] { "m_vBoardColors", "m_vHPGaugeColors", "m_vFontColors" }) Set(vItem, strColors, vTeams);
			Touch(vOBJ, vItem, "OnItemClick");
		});
	}

	// The town's holder of an accepted battlefield invitation: the stage it loads (or the town it goes back to).
	static void BattlefieldInvite(Component vUI)
	{
		GameObject vAccept = (GameObject)Get(vUI, "m_vAcceptInvite");
		Wire(vAccept.AddComponent<TM_StageCtrl>(), "m_vLoader", vAccept.AddComponent<TM_SceneLoader>());
	}

	// The game panel's battlefield parts: the list button, the two team lists (own team left, with its invite row), the
	// close; the gauge's kill and buff labels and team gauges; the kick vote (title and seconds, yes and no, the town
	// that a kicked player goes back to) and the message of a vote that failed, hidden until shown.
	static void BattlefieldPanel(TM_GamePanelCtrl vPanel)
	{
		TM_BattlefieldPlayerListCtrl vList = (TM_BattlefieldPlayerListCtrl)Get(vPanel, "m_vBattlefieldPlayerListCtrl");
		GameObject vButton = ((GameObject[])Get(vPanel, "m_vPlayerListButtons"))[1];	// TM_PlayerlistType.Battlefield
		vButton.AddComponent<UISprite>().spriteName = "btn_playerlist";
		Touch(vButton, vPanel, "OnOpenBattleFieldPlayerList");
		foreach (string strSide in new[] { "m_vLComponentList", "m_vRComponentList" })
		{
			TM_BFPlayerListComponentCtrl vSide = (TM_BFPlayerListComponentCtrl)Get(vList, strSide);
			Set(vSide, "m_eLocation", strSide == "m_vLComponentList" ? TM_Listlocation.left : TM_Listlocation.right);
			((UILocalize)Get(vSide, "m_vTitle")).gameObject.AddComponent<UILabel>();
			((UIScrollView)Get(vSide, "m_vListView")).gameObject.AddComponent<UIPanel>();
		}
		Touch((GameObject)Get(vList, "m_vCloseBtn"), vList, "ClosePlayerList");
		TM_BattleFieldTeamGaugeCtrl vGauge = (TM_BattleFieldTeamGaugeCtrl)Get(vPanel, "m_vBattleFieldTeamGaugeCtrl");
		Fill(vGauge, "m_vLabels", vGauge.gameObject, Names(typeof(TM_BFTeamLabelType)));
		Fill(vGauge, "m_vTeamGaugeSprite", vGauge.gameObject, new[] { "gauge_blue", "gauge_red" });
		TM_KickVoteCtrl vVote = (TM_KickVoteCtrl)Get(vPanel, "m_vKickVoteCtrl");
		Fill(vVote, "m_vLabels", vVote.gameObject, new[] { "title", "seconds" });
		string[] vAnswers = { "yes", "no" };
		for (int i = 0; i < vAnswers.Length; i++)
		{
			GameObject vAnswer = Child(vVote.gameObject, vAnswers[i]);
			vAnswer.AddComponent<TM_IndexCtrl>().a_iIndex = i;
			vAnswer.AddComponent<UISprite>().spriteName = "btn_" + vAnswers[i];
			Touch(vAnswer, vVote, "OnClickButton").parameters[0].obj = vAnswer.GetComponent<TM_IndexCtrl>();
		}
		vVote.gameObject.AddComponent<TM_SceneLoader>().a_strTargetScene = "ui_castle_town01";
		vVote.gameObject.SetActive(false);
		GameObject vFail = (GameObject)Get(vPanel, "m_vKickFailMessage");
		vFail.AddComponent<UILabel>();
		vFail.AddComponent<UILocalize>().key = "text_key_ui_kick_vote_fail";
		vFail.SetActive(false);
	}
}
