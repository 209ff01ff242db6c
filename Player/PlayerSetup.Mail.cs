// The mail, send-gold and friend screens as the game's scenes and prefabs hold them: the town's friend button and the
// top menu's mail and friend-close objects, the letterbox with its six tabs and rows, the send-gold popup with its two
// inner frames, the receive popup, the friend screen and its rows with their seven menu buttons.
using System;
using UnityEngine;

public static partial class PlayerSetup
{
	static void RegisterMail()
	{
		// Letterbox: a tab per eLetterTabType (its button selects it; its selection and new marks), the claim-all, send and close buttons.
		Resources.RegisterPrefab("popup_letterbox", vOBJ =>
		{
			TM_LetterBoxCtrl vBox = vOBJ.AddComponent<TM_LetterBoxCtrl>();
			TM_GameObjCtrl vSelf = vOBJ.AddComponent<TM_GameObjCtrl>();
			TM_LetterBoxCtrl.LetterTab[] vTabs = new TM_LetterBoxCtrl.LetterTab[(int)TM_LetterBoxCtrl.eLetterTabType.Letter_TabEnd];
			for (int i = 0; i < vTabs.Length; i++)
			{
				TM_LetterBoxCtrl.LetterTab vTab = vTabs[i] = new TM_LetterBoxCtrl.LetterTab();
				GameObject vButton = Child(vOBJ, ((TM_LetterBoxCtrl.eLetterTabType)i).ToString());
				Set(vTab, "m_Tab", vButton);
				Set(vTab, "m_Select", Child(vButton, "select"));
				Set(vTab, "m_NewMark", Child(vButton, "new"));
				Tap(vButton, vBox, "SelectTab", vButton);
			}
			Set(vBox, "m_vTabs", vTabs);
			Tap((GameObject)Get(vBox, "m_vAllGetButton"), vBox, "GetAllMailReward");
			Tap(Child(vOBJ, "btn_send"), vBox, "OnSendGold", vSelf);
			Tap(Child(vOBJ, "btn_close"), vBox, "CloseLetterbox");
		});
		Resources.RegisterPrefab("ui_listitem_letter", vOBJ => vOBJ.AddComponent<TM_LetterBoxListItemCtrl>());
		// Send gold: [Setting, Select] inner frames (TM_SendInnerFrame order).
		Resources.RegisterPrefab("popup_send_item_to_player", vOBJ =>
		{
			TM_SendItemtoPlayerCtrl vSend = vOBJ.AddComponent<TM_SendItemtoPlayerCtrl>();
			GameObject vSettingOBJ = Child(vOBJ, "setting"), vSelectOBJ = Child(vOBJ, "select");
			vSettingOBJ.SetActive(false);
			vSelectOBJ.SetActive(false);
			TM_SendGoldToPlayerInnerFrameSetting vSetting = vSettingOBJ.AddComponent<TM_SendGoldToPlayerInnerFrameSetting>();
			TM_SendGoldToPlayerInnerFrameSelect vSelect = vSelectOBJ.AddComponent<TM_SendGoldToPlayerInnerFrameSelect>();
			Set(vSend, "m_vInnerFrame", new TM_SendItemToPlayerInnerFrameBase[] { vSetting, vSelect });

			// the amount's slider with its step buttons, the fee check (the receiver pays when checked), send and back
			UISlider vSlider = (UISlider)Get(vSetting, "m_vGoldQuantitySlider");
			vSlider.onChange.Add(Args(new EventDelegate(vSetting, "ChangeQuantity"), vSlider));
			Fill(vSetting, "m_vLabel", vSettingOBJ, new[] { "quantity", "fee", "level", "name", "login" });
			GameObject vCollectFee = (GameObject)Get(vSetting, "m_vCollectFee");
			vCollectFee.SetActive(false);
			Tap(Child(vSettingOBJ, "btn_plus"), vSetting, "IncreaseQuantity", vSlider);
			Tap(Child(vSettingOBJ, "btn_minus"), vSetting, "DecreaseQuantity", vSlider);
			Tap(Child(vSettingOBJ, "btn_fee"), vSetting, "OnCollectFee", vCollectFee);
			Tap(Child(vSettingOBJ, "btn_send"), vSetting, "TrySend");
			Tap(Child(vSettingOBJ, "btn_back"), vSetting, "DoRevert");
			Tap(Child(vSettingOBJ, "btn_close"), vSetting, "TryCancel");

			// the friends' list and the name search
			Tap(Child(vSelectOBJ, "btn_search"), vSelect, "TrySearchUser").parameters[0] = new EventDelegate.Parameter((UIInput)Get(vSelect, "m_vSearchInput"), "value");
			Tap(Child(vSelectOBJ, "btn_close"), vSelect, "TryCancel");
		});
		// Receiving sent gold: sender, quantity and fee labels; receive, return and close.
		Resources.RegisterPrefab("popup_receive_item_to_player", vOBJ =>
		{
			Component vReceive = vOBJ.AddComponent<TM_RecevieItemToPlayerConfirmCtrl>();
			Fill(vReceive, "m_vLabel", vOBJ, new[] { "sender", "quantity", "fee" });
			Tap(Child(vOBJ, "btn_receive"), (MonoBehaviour)vReceive, "TryReceipt");
			Tap((GameObject)Get(vReceive, "m_vReturnButton"), (MonoBehaviour)vReceive, "TryReturn");
			Tap(Child(vOBJ, "btn_close"), (MonoBehaviour)vReceive, "TryCancel");
		});
		// Friend screen: a menu per TM_FriendScreenTabType with its selected-tab mark; the game-friend list (sorts, send all)
		// and the invite menu (received/sent tabs, recommendations, find by name).
		Resources.RegisterPrefab("popup_friendscreen", vOBJ =>
		{
			TM_FriendScreenCtrl vScreen = vOBJ.AddComponent<TM_FriendScreenCtrl>();
			string[] vTabNames = Names(typeof(TM_FriendScreenTabType));
			GameObject[] vMenus = (GameObject[])Fill(vScreen, "m_vSelectMenu", vOBJ, vTabNames);
			Fill(vScreen, "m_vSelectTabMenuButton", vOBJ, Prefix("selected_", vTabNames));
			GameObject vInvite = vMenus[(int)TM_FriendScreenTabType.tm_invite_game_friend], vList = vMenus[(int)TM_FriendScreenTabType.tm_game_friend];
			Tap(Child(vOBJ, "tab_" + vTabNames[(int)TM_FriendScreenTabType.tm_invite_game_friend]), vScreen, "OnClickInviteGameFriend");
			Tap(Child(vOBJ, "tab_" + vTabNames[(int)TM_FriendScreenTabType.tm_game_friend]), vScreen, "OnClickGameFriendList");
			foreach (string strField in new[] { "m_vGameFriendListScrollView", "m_vGameFriendListFriendCountLabel" })
				((Component)Get(vScreen, strField)).transform.SetParent(vList.transform, false);
			Tap(Child(vList, "btn_sort_name"), vScreen, "OnClickSortNameButton");
			Tap(Child(vList, "btn_sort_time"), vScreen, "OnClickSortTimeButton");
			Tap(Child(vList, "btn_sort_level"), vScreen, "OnClickSortLevelButton");
			Tap(Child(vList, "btn_send_all"), vScreen, "OnClickSendAllButton");
			foreach (string strField in new[] { "m_vMakeGameFriendLeftScrollView", "m_vMakeGameFriendRightScrollView", "m_vMakeGameFriendCountLabel", "m_vMakeGameFriendInput", "m_vMakeGameFriendActionLabel" })
				((Component)Get(vScreen, strField)).transform.SetParent(vInvite.transform, false);
			UISprite[] vWaitTabs = (UISprite[])Fill(vScreen, "m_vMakeGameFriendTabTypeSprite", vInvite, new[] { "selected_accept_wait", "selected_send_wait" });
			Tap(Child(vInvite, "tab_accept_wait"), vScreen, "OnClickAcceptWaitButton");
			Tap(Child(vInvite, "tab_send_wait"), vScreen, "OnClickReqWaitButton");
			Tap(Child(vInvite, "btn_find"), vScreen, "FindSearchFriend");
			// the scroll views hold their grids
			foreach (string[] vPair in new[] { new[] { "m_vGameFriendListScrollView", "m_vGameFriendListGrid" }, new[] { "m_vMakeGameFriendLeftScrollView", "m_vMakeGameFriendLeftGrid" },
											   new[] { "m_vMakeGameFriendRightScrollView", "m_vMakeGameFriendRightGrid" } })
				((Component)Get(vScreen, vPair[1])).transform.SetParent(((Component)Get(vScreen, vPair[0])).transform, false);
		});
		// A friend row: its menu buttons in TM_FriendButtonType order, the three places they stand, the gift-disabled
		// button, the send-gold target button and the whisper start button.
		Resources.RegisterPrefab("ui_friend_item", vOBJ =>
		{
			TM_FriendItemCtrl vItem = vOBJ.AddComponent<TM_FriendItemCtrl>();
			string[] vHandlers = { "OnClickSendFriendShipPoint", "OnClickInfoFriend", "OnClickDeleteFriend", "OnClickAccept", "OnClickNegative", "OnClickAdd", "OnClickCancelReq" };
			GameObject[] vButtons = (GameObject[])Fill(vItem, "m_vMenuButton", vOBJ, Array.ConvertAll(vHandlers, h => ((TM_FriendButtonType)Array.IndexOf(vHandlers, h)).ToString()));
			for (int i = 0; i < vButtons.Length; i++)
				Tap(vButtons[i], vItem, vHandlers[i]);
			Fill(vItem, "m_vButtonPosition", vOBJ, new[] { "place0", "place1", "place2" });
			Tap((GameObject)Get(vItem, "m_vSendGoldTargetButton"), vItem, "OnSendGoldTargetSelect");
			GameObject vWhisper = (GameObject)Get(vItem, "m_vWhisperStartButton");	// shown on the whisper search's result only
			Tap(vWhisper, vItem, "OnWhisperStart");
			vWhisper.SetActive(false);
			GameObject vGiftDone = (GameObject)Get(vItem, "m_vSendFriendShipDisableButton");
			((UILabel)Get(vItem, "m_vSendFriendShipDisableLabel")).transform.SetParent(vGiftDone.transform, false);
			vGiftDone.SetActive(false);
		});
	}

	// The town's friend button, and the top menu's mail and friend-close objects; the root UI is the town's, holding the
	// top menu (the code refreshes the top menu's gold and points after a call through it).
	static void MailButtons(Component vUI)
	{
		Set(vUI, "m_vRootUI", vUI.gameObject);
		Tap(Child(vUI.gameObject, "btn_friend"), (MonoBehaviour)vUI, "OpenFriendScreenButtonSet");
		TM_TopMenuCtrl vMenu = (TM_TopMenuCtrl)Get(vUI, "m_vTopMenu");
		GameObject[] vMenuOBJs = (GameObject[])Get(vMenu, "m_vMenuGameObjects");
		Tap(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.Mail], (MonoBehaviour)vUI, "OpenMail");
		Tap(vMenuOBJs[(int)TM_TopMenuCtrl.TM_MenuGameObjects.FriendClose], (MonoBehaviour)vUI, "FriendScreenEnd");
	}

	// A button (its sprite named after it): a touch on it runs the handler with the given arguments.
	static EventDelegate Tap(GameObject vButton, MonoBehaviour vTarget, string strMethod, params object[] vArgs)
	{
		if (vButton.GetComponent<UIWidget>() == null) vButton.AddComponent<UISprite>().spriteName = vButton.name;
		return Args(Touch(vButton, vTarget, strMethod), vArgs);
	}

	static EventDelegate Args(EventDelegate vDelegate, params object[] vArgs)
	{
		for (int i = 0; i < vArgs.Length; i++)
			vDelegate.parameters[i] = vArgs[i] is UnityEngine.Object o ? new EventDelegate.Parameter(o, null) : new EventDelegate.Parameter(vArgs[i]);
		return vDelegate;
	}
}
