/*
 * Drives one row of a friend list. It keeps a friend's id, level, login time, name and game
 * database, and fills the labels and face sprite from them. It shows the menu buttons picked for
 * the current menu type. ButtonSetting has to run before UpdateInfo, because UpdateInfo only
 * refreshes the friendship-point button when that button is in m_vButtonIndexList. Click handlers
 * start account-controller coroutines with the stored m_lFriendID and set m_bDeleteFlag or
 * m_bFriendShipSendFlag, which callers read back through the getters.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/FriendItem Ctrl")]
public class TM_FriendItemCtrl : TM_SimpleComp
{
	/// <summary>
	/// Layout slots: the i-th entry of m_vButtonIndexList takes the local position of the i-th
	/// slot, so at least three slots are needed for the longest layouts.
	/// </summary>
	[SerializeField] protected Transform[]		m_vButtonPosition;
	[SerializeField] protected UISprite			m_vCharacterFaceSprite = null;
	[SerializeField] protected UILabel			m_vLevelLabel;
	[SerializeField] protected UILabel			m_vNickNameLabel;
	[SerializeField] protected UILabel			m_vLogOutTime;

	/// <summary>
	/// Indexed by a TM_FriendButtonType cast to int, so it needs at least FRIEND_COUNT entries in
	/// enum order.
	/// </summary>
	[SerializeField] protected GameObject[]		m_vMenuButton;
	[SerializeField] protected GameObject		m_vSendFriendShipDisableButton;
	[SerializeField] protected UILabel			m_vSendFriendShipDisableLabel;

	[SerializeField] protected GameObject		m_vSendGoldTargetButton;
	[SerializeField] protected GameObject		m_vWhisperStartButton;

	/// <summary>
	/// The order of this list decides which slot each visible button takes.
	/// </summary>
	protected List<TM_FriendButtonType>			m_vButtonIndexList = new List<TM_FriendButtonType>();

	private long								m_lFriendID;
	private int									m_iLoginDate;
	private int 								m_iLevel;
	private string								m_strFriendName = string.Empty;
	private int 								m_iGameDB;

	private bool								m_bDeleteFlag;
	private bool								m_bFriendShipSendFlag;

	/// <summary>
	/// One delegate serves both the gold-target and the whisper buttons.
	/// </summary>
	private EventDelegate						m_vSendGoldTargetDelegate;

	/// <summary>
	/// Time values in this class are in seconds.
	/// </summary>
	private const int							m_iOnehour = 3600;
	private const int							m_iOneMinute = 60;

	public void OnClickSendFriendShipPoint()
	{
		m_bFriendShipSendFlag = true;
		// The callback credits mission progress by exactly one for this single send.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIEND(0, 0, m_lFriendID, 0, string.Empty, CreateEventDelegate(this, "MissionUpdate", 1)));
	}

	public void SendAllFriendShipPoint(bool bMissionUpdate, int iCount)
	{
		m_bFriendShipSendFlag = true;
		EventDelegate delegateMission = new EventDelegate();

		// When bMissionUpdate is false the request has no callback, so a caller sending to many
		// friends can credit the whole count through one call instead.
		delegateMission = bMissionUpdate ? 
			CreateEventDelegate(this, "MissionUpdate", iCount) : null;

		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIEND(0, 0, m_lFriendID, 0, string.Empty, delegateMission));
		// This only rewrites the disabled label to the 23-hour text; button visibility is not
		// changed here.
		if(m_vMenuButton[(int)TM_FriendButtonType.FRIENDSHIP_POINT].activeSelf == true)
			UpdateFriendShipTime(-1);
	}

	public void MissionUpdate( int iCount)
	{
		// The progress is added and evaluated locally first, then synced with a null callback.
		TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.friendshippoint_gift, iCount);
		TM_MissionMGR.a_inst.ProgressMission();
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));
	}

	// 친구 정보보기 Friend Info button OnClick Event
	public void OnClickInfoFriend()
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDDETAILINFO(m_lFriendID, m_iGameDB, CreateEventDelegate(this, "DoFriendDetailInfo")));
	}

	private void DoFriendDetailInfo(TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs, long lExp, byte btClassID, string strGuildName, int iGuildSymbolID)
	{
		TM_SquareUI vSquare = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		// The detail result is dropped unless the current UI is the square screen.
		if (vSquare == null)
			return;

		vSquare.ShowUserInfo(vGEARs, vSKILLs, lExp, m_strFriendName, strGuildName, iGuildSymbolID, (TM_ClassType)btClassID, TM_MenuStyle.FriendInfoClose, false, vSquare.a_vFriendScreen.gameObject);
	}

	// 친구 삭제 Delete  button OnClick Event
	public void OnClickDeleteFriend()
	{
		// The first button's delegate runs StartDeleteFriend; the second's delegate has no method
		// name.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_delete_ask_ok"),
			new string[2] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[2][] {new EventDelegate[] { CreateEventDelegate(this, "StartDeleteFriend") }, new EventDelegate[] { CreateEventDelegate(this, null) }},
			true);
	}

	private void StartDeleteFriend()
	{
		TM_SquareUI vSquare = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (vSquare == null)
			return;

		TM_FriendScreenCtrl vFriend = vSquare.a_vFriendScreen;
		if (vFriend == null)
			return;

		m_bDeleteFlag = true;
		// Completion goes to the friend screen's UpdateReceiveFriendInfo, not to this item, and
		// the delete flag is set before the request starts.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIEND(1, 0, m_lFriendID, 0, string.Empty, CreateEventDelegate(vFriend, "UpdateReceiveFriendInfo")));
	}

	public void OnClickAccept()
	{
		// Like decline and add, accepting marks this row through m_bDeleteFlag.
		m_bDeleteFlag = true;
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDINVITE_GAME((int)TM_ResFriendEventType.ACCEPT, m_lFriendID, null));
	}

	public void OnClickNegative()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_negative_ask_ok"),
			new string[2] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[2][] { new EventDelegate[] { CreateEventDelegate(this, "StartNegativeFriend") }, new EventDelegate[] { CreateEventDelegate(this, null) } },
			true);
	}

	public void OnClickCancelReq()
	{
		// Cancelling an outgoing request reuses StartNegativeFriend, so it sends the same NEGATIVE
		// event as declining.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_req_cancel_mssage"),
			new string[2] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[2][] { new EventDelegate[] { CreateEventDelegate(this, "StartNegativeFriend") }, new EventDelegate[] { CreateEventDelegate(this, null) } },
			true);
	}

	public void StartNegativeFriend()
	{
		m_bDeleteFlag = true;
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDINVITE_GAME((int)TM_ResFriendEventType.NEGATIVE, m_lFriendID, null));
	}

	public void OnClickAdd()
	{
		m_bDeleteFlag = true;
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDINVITE_GAME((int)TM_ResFriendEventType.REQ, m_lFriendID, null));
	}

	public void ButtonSetting( TM_FriendMenuType eType)
	{
		// All indexed buttons and the send-gold button are hidden first, so only the chosen layout
		// stays visible.
		for (int i = 0; i < (int)TM_FriendButtonType.FRIEND_COUNT; ++i)
		{
			m_vMenuButton[i].SetActive(false);
			
		}
		m_vSendGoldTargetButton.SetActive( false);
		m_vButtonIndexList.Clear();

		switch ( eType)
		{
			case TM_FriendMenuType.MENU_INVITE_FRIEND_LEFT_ACCEPT :
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_INFO);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_ACCEPT);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_NEGATIVE);
				break;

			case TM_FriendMenuType.MENU_INVITE_FRIEND_LEFT_REQ :
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_INFO);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_CANCEL);
				break;

			case TM_FriendMenuType.MENU_INVITE_FRIEND_RIGHT :
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_INFO);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_ADD);
				break;

			case TM_FriendMenuType.MENU_FRIEND :
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIENDSHIP_POINT);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_INFO);
				m_vButtonIndexList.Add(TM_FriendButtonType.FRIEND_DELETE);
				break;

			case TM_FriendMenuType.MENU_SENDGOLD :
				m_vSendGoldTargetButton.SetActive(true);				
				break;
			case TM_FriendMenuType.MENU_WHISPER:
				m_vWhisperStartButton.SetActive(true);
				break;
		}

		// Example for MENU_FRIEND: FRIENDSHIP_POINT goes to slot 0, FRIEND_INFO to slot 1 and
		// FRIEND_DELETE to slot 2. MENU_SENDGOLD and MENU_WHISPER add nothing, so this loop does
		// not run for them.
		for (int i = 0; i < m_vButtonIndexList.Count; ++i)
		{
			m_vMenuButton[(int)m_vButtonIndexList[i]].SetActive(true);
			m_vMenuButton[(int)m_vButtonIndexList[i]].transform.localPosition = m_vButtonPosition[i].localPosition;

			m_vSendFriendShipDisableButton.transform.localPosition = m_vMenuButton[(int)TM_FriendButtonType.FRIENDSHIP_POINT].transform.localPosition;
		}
	}

	// FriendShip button is active 
	public void UpdateFriendShipButton( bool bActive, int iHeartTime)
	{
		// The label is refreshed only while the active button is still visible, before visibility
		// changes below.
		if (m_vMenuButton[(int)TM_FriendButtonType.FRIENDSHIP_POINT].activeSelf == true)
			UpdateFriendShipTime(iHeartTime);

		m_vMenuButton[(int)TM_FriendButtonType.FRIENDSHIP_POINT].SetActive(bActive);
		m_vSendFriendShipDisableButton.SetActive(!bActive);

		// The send flag is true whenever the active button is hidden.
		m_bFriendShipSendFlag = !bActive;
	}

	protected void UpdateFriendShipTime( int iHeartTime)
	{
		// -1 means a point was just sent, so a fixed 23 hours is shown.
		if (iHeartTime == -1) // 23시간
		{
			ResetFormatKEY(m_vSendFriendShipDisableLabel, "text_key_ui_format_hour", new object[] { 23 });
		}
		else
		{
			if (iHeartTime >= 0)
			{
				// Values are clamped to 86400 seconds, so the remaining time is never negative.
				if (iHeartTime > m_iOnehour * 24)
					iHeartTime = m_iOnehour * 24;

				// Example: 84000 leaves 2400 seconds, which is within the last hour, so 40 minutes
				// is shown. 36000 leaves 50400, so 14 hours is shown. 1800 fails the first test
				// and shows 23 hours.
				if (iHeartTime > m_iOnehour && ((m_iOnehour * 24) - iHeartTime) <= m_iOnehour)
					ResetFormatKEY(m_vSendFriendShipDisableLabel, "text_key_ui_format_minute", new object[] { ((m_iOnehour * 24) - iHeartTime) / m_iOneMinute });
				else
					ResetFormatKEY(m_vSendFriendShipDisableLabel, "text_key_ui_format_hour", new object[] { ((m_iOnehour * 24) - iHeartTime) / m_iOnehour });
			}
		}
	}

	public void ResetITEM()
	{
		// Resetting means returning to the send-gold layout.
		ButtonSetting(TM_FriendMenuType.MENU_SENDGOLD);
	}

	public void UpdateInfo( TM_FriendRequestResponse vFriend, EventDelegate vSendGoldTargetSelect)
	{
		m_vSendGoldTargetDelegate = vSendGoldTargetSelect;

		// The full overload treats -1 and an empty name as "leave unchanged".
		UpdateInfo(vFriend.a_lUserID, vFriend.a_lExp, vFriend.a_iLoginDate, vFriend.a_iHeartDate, (byte)vFriend.a_eClassType, vFriend.a_strUserName, vFriend.a_iGameDB);
	}
	
	public void UpdateInfo( long lFriendID, long lExp, int iLoginDate, int iHeartDate, byte btClassID, string strFriendName, int iGameDB)
	{
		// Each field is only overwritten when it is not its sentinel value, which allows partial
		// updates.
		if (lFriendID != -1)
			m_lFriendID = lFriendID;

		if (lExp != -1)
		{
			TM_LevelData vLevelData = TM_LevelData.ExpToLevelData(lExp);
			m_iLevel = vLevelData.a_iLevel;
			ResetFormatKEY(m_vLevelLabel, "text_key_ui_format_level", new object[] { m_iLevel });
		}

		if (iLoginDate != -1)
		{
			m_iLoginDate = iLoginDate;

			// Examples: 0 shows current login, 30 shows 0 minutes, 5400 shows 90 minutes, 7200
			// shows 2 hours, 100000 shows 27 hours and 200000 shows 2 days.
			if (iLoginDate == 0)
				ResetFormatKEY(m_vLogOutTime, "text_key_Login_current");
			else if (iLoginDate < m_iOneMinute)
				ResetFormatKEY(m_vLogOutTime, "text_key_Logout_minute", new object[] { 0 });
			else if (iLoginDate / m_iOnehour > 1)
			{
				if (iLoginDate / (m_iOnehour * 24) > 1)
					ResetFormatKEY(m_vLogOutTime, "text_key_Logout_day", new object[] { iLoginDate / (m_iOnehour * 24) });
				else
					ResetFormatKEY(m_vLogOutTime, "text_key_Logout_hour", new object[] { iLoginDate / m_iOnehour });
			}
			else
				ResetFormatKEY(m_vLogOutTime, "text_key_Logout_minute", new object[] { iLoginDate / m_iOneMinute });
		}

		if (iHeartDate != -1)
		{
			if (m_vButtonIndexList.Contains(TM_FriendButtonType.FRIENDSHIP_POINT) == true)
			{
				// The button is enabled only after 86400 seconds. For example, 50000 disables it,
				// and the label then shows 10 hours remaining.
				UpdateFriendShipButton(iHeartDate < (m_iOnehour * 24) ? false : true, iHeartDate);
			}
		}

		// Other class ids leave the current sprite unchanged.
		switch (btClassID)
		{
			case (byte)TM_ClassType.burster:
				m_vCharacterFaceSprite.spriteName = "ui_face_berserker";
				break;

			case (byte)TM_ClassType.saber:
				m_vCharacterFaceSprite.spriteName = "ui_face_assassin";
				break;

			case (byte)TM_ClassType.blade:
				m_vCharacterFaceSprite.spriteName = "ui_face_wizard";
				break;
		}

		// An empty name leaves both the stored name and the label as they were.
		if ( strFriendName != string.Empty)
		{
			m_strFriendName = strFriendName;
			m_vNickNameLabel.text = strFriendName;
		}

		if ( iGameDB != -1)
			m_iGameDB = iGameDB;
	}

	public void OnSendGoldTargetSelect()
	{
		if (m_vSendGoldTargetDelegate != null)
			ExecDelegate(m_vSendGoldTargetDelegate);
	}

	public bool GetStateDisableFriendShipButton()
	{
		return m_vSendFriendShipDisableButton.activeSelf;
	}

	public void OnResetDelegate( EventDelegate onFinish)
	{
		m_vSendGoldTargetDelegate = onFinish;
	}

	public void OnWhisperStart()
	{
		// Runs the same delegate as OnSendGoldTargetSelect, whichever one UpdateInfo or
		// OnResetDelegate stored last.
		if (m_vSendGoldTargetDelegate != null)
			ExecDelegate(m_vSendGoldTargetDelegate);
	}

	public bool GetDeleteFlag()
	{
		return m_bDeleteFlag;
	}

	public void SetDeleteFlag( bool bActive)
	{
		m_bDeleteFlag = bActive;
	}

	public bool GetFriendShipSendFlag()
	{
		return m_bFriendShipSendFlag;
	}

	#region #accessor
	public string a_strFriendName
	{
		get { return m_strFriendName; }
	}
	public long a_lFriendID
	{
		set { m_lFriendID = value; }
		get { return m_lFriendID; }
	}
	public int a_iLoginDate
	{
		set { m_iLoginDate = value; }
		get { return m_iLoginDate; }
	}
	public int a_iLevel
	{
		set { m_iLevel = value; }
		get { return m_iLevel; }
	}
	#endregion
}
