/*
 * Keeps the client's chat state in one shared manager: a rolling log of received chat lines, the
 * current view and input group types, and whisper rooms keyed by target account number. AddChatLog
 * handles each new line: it appends it, trims the log, then pushes it to the current UI (guild
 * window, chat control, preview, speech bubble). ResetWhisperRoomList rebuilds the rooms from a
 * JSON array, and each TM_WhisperRoom then gathers its TM_Whisper messages a page at a time, older
 * pages going to the front. IsMyWhisper compares serial numbers to tell which side sent a message.
 */
using UnityEngine;
// using GameDataEditor;
using System.Collections.Generic;
using System;

//------------------------------------------------------------------
//작성일		:	2016-07-26	오후 3:12:16
//파일명		:	TM_ChattingMGR.cs
//기능			:	채팅 메시지, 귓속말 목록 처리 등을 수행한다.
//------------------------------------------------------------------

[AddComponentMenu("")]
class	TM_ChattingMGR	: TM_SimpleMGR	{

	/// <summary>
	/// Static holder behind a_inst, so every caller reaches the same manager through
	/// TM_SingletonOBJ.
	/// </summary>
	private static	TM_SingletonOBJ<TM_ChattingMGR>	m_vInstance = new TM_SingletonOBJ<TM_ChattingMGR>();

	public	static	TM_ChattingMGR	a_inst	{	get{	return	m_vInstance.a_inst;	}	}

	// 클라가 받은 채팅 로그들
	protected	List<TM_ChatInfo> m_vChatLog				= new List<TM_ChatInfo>();
	/// <summary>
	/// View type starts at COUNT and input type at CHAT_CHANNEL until the UI sets them through the
	/// properties below.
	/// </summary>
	protected	M4NetCommon.GROUP_TYPE	m_eCurrentChatViewType = M4NetCommon.GROUP_TYPE.COUNT;
	protected	M4NetCommon.GROUP_TYPE	m_eCurrentChatInputType = M4NetCommon.GROUP_TYPE.CHAT_CHANNEL;
	/// <summary>
	/// Rooms keyed by a_lTargetNo; ResetWhisperRoomList keeps only the first room per key.
	/// </summary>
	protected	Dictionary<long, TM_WhisperRoom> m_dicWHISPERROOMs = new Dictionary<long, TM_WhisperRoom>();

	#region CHAT_INFO
	// 채팅 로그 추가
	public void AddChatLog(TM_ChatInfo vChat)
	{
		// The line is stored before any UI check, so it is kept even while there is no UI or the
		// load screen is up.
		m_vChatLog.Add(vChat);

		// 길드 채팅 전용창 추가
		if(TM_UIBase.a_vCurrentUI != null && TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))	{
			TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
			vUI.OnNewChattingMsgNotify();
		}

		//	45개가 넘어가면 0번 제거
		if(m_vChatLog.Count > 45)
		{
			// One removal per call holds the log at 45: adding a 46th drops index 0, the oldest.
			// With no Equals override on TM_ChatInfo, Remove matches by reference, and its first
			// match is that same entry.
			m_vChatLog.Remove(m_vChatLog[0]);	
		}

		// With no current UI, or one that is exactly TM_LoadUI, delivery stops here and the line
		// simply stays in the log.
		if((null== TM_UIBase.a_vCurrentUI) || (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_LoadUI)))
			return;

		if(TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null )
		{
			// Notifies the current UI's chat control, when it has one, that a new line arrived.
			TM_UIBase.a_vCurrentUI.a_vChattingCTRL.Receive_Output_CHAT();
		}

		// Searches the root UI's children for a preview control on every call and hands it the new
		// line.
		TM_ChatPreViewCtrl	vChatPreView	= TM_UIBase.a_vCurrentUI.a_vRootUI.GetComponentInChildren<TM_ChatPreViewCtrl>();
		if(vChatPreView != null)	vChatPreView.Receive_CHAT(vChat);


		//===========================
		// SpeechBubble 처리
		//===========================
		TM_UIBaseMMO	vUIMMO	= TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
		// Bubbles apply only when the current UI is a TM_UIBaseMMO; the writer's character is
		// found by a_lUnitID, and if it is absent or has no bubble control nothing is shown.
		if(vUIMMO != null)	{
			TM_CharacterCtrl	vChar	= vUIMMO.FindUNIT<TM_CharacterCtrl>(TM_UnitType.Char, vChat.a_lUnitID);
			if(vChar != null && vChar.a_vSpeechBubbleCtrl != null)	{
				// Room, channel and COUNT lines show a bubble; guild lines and any type not listed
				// show none.
				switch(vChat.a_eType) {
				case M4NetCommon.GROUP_TYPE.GAME_ROOM:
				case M4NetCommon.GROUP_TYPE.CHAT_CHANNEL:
				case M4NetCommon.GROUP_TYPE.COUNT:
					vChar.a_vSpeechBubbleCtrl.SetSpeeshBubble(vChat.a_strMSG, vChat.a_eType, vChat.a_eShowType);
					break;
				case M4NetCommon.GROUP_TYPE.CHAT_GUILD:
					break;
				}
			}
		}
	}
	#endregion


	#region WHISPER
	/// <summary>
	/// Replaces every room from a JSON array; when entries share a target number only the first is
	/// kept. An empty array leaves the dictionary empty.
	/// </summary>
	public void ResetWhisperRoomList(SimpleJSON.JSONNode vDATA)	{
		//------------------------------------------------------------------
		//작성일		:	2017-01-13	오후 3:48:37
		//기타			:	친구관리 생성시 초기화
		//------------------------------------------------------------------
		//	친구관리 생성시 초기화
		m_dicWHISPERROOMs.Clear();
		for(int iIndex = 0; iIndex < vDATA.Count; ++iIndex)	{
			TM_WhisperRoom	vWHISPER	= new TM_WhisperRoom();
			vWHISPER.FromJSON(vDATA[iIndex]);
			if(!m_dicWHISPERROOMs.ContainsKey(vWHISPER.a_lTargetNo))	m_dicWHISPERROOMs.Add(vWHISPER.a_lTargetNo, vWHISPER);
		}
	}

	/// <summary>
	/// Compares this account's serial number with the target's: sender 1 gives true when ours is
	/// smaller, 2 when ours is larger, any other value gives true. Example: account 5, target 9,
	/// sender 1 gives true, sender 2 gives false.
	/// </summary>
	public bool IsMyWhisper(long lTargetNo, byte btSender)	{
		//------------------------------------------------------------------
		//작성일		:	2017-01-13	오후 7:02:37
		//기능			:	발신자 체크
		//기타			:	상대방이 보냈으면 false
		//------------------------------------------------------------------
		long	lAccountNo	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO;
		switch(btSender)	{
		case	1:	return	lAccountNo < lTargetNo	? true : false;
		case	2:	return	lAccountNo > lTargetNo	? true : false;
		default:	return	true;
		}
	}
	#endregion

	//PROPERTY_RGN
	public	List<TM_ChatInfo>							a_vChatLog					{	get{	return	m_vChatLog;							}	}
	public	M4NetCommon.GROUP_TYPE							a_eCurrentChatViewType		{	get{	return m_eCurrentChatViewType;		}	set{	m_eCurrentChatViewType	= value;	}	}
	public	M4NetCommon.GROUP_TYPE							a_eCurrentChatInputType		{	get{	return m_eCurrentChatInputType;		}	set{	m_eCurrentChatInputType	= value;	}	}
	public	Dictionary<long, TM_WhisperRoom>				a_dicWHISPERROOMs			{	get{	return m_dicWHISPERROOMs;			}	}
	//PROPERTY_RGN	#	end
}

/// <summary>
/// One received chat line as passed to AddChatLog; a_lUnitID is what AddChatLog uses to find the
/// character that shows the speech bubble.
/// </summary>
public class TM_ChatInfo
{
	protected M4NetCommon.GROUP_TYPE		m_eTYPE;
	protected string						m_strMSG;
	protected string						m_strWritter;
	protected DateTime						m_vWriteTime;
	protected M4NetCommon.SHOW_TYPE			m_eShowType;
	protected long							m_lUnitID;
	/// <summary>
	/// Show kind starts at SHOW_KIND.Count; the other fields keep their type defaults until set.
	/// </summary>
	protected M4NetCommon.SHOW_KIND			m_eShowKind				= M4NetCommon.SHOW_KIND.Count;

	#region PROPERTY
	public	M4NetCommon.GROUP_TYPE			a_eType{	get{	return m_eTYPE;			}	set{	m_eTYPE				= value;	}	}
	public	string							a_strMSG{	get{	return m_strMSG;		}	set{	m_strMSG			= value;	}	}
	public	string							a_strWritter{	get{	return m_strWritter;	}	set{	m_strWritter		= value;	}	}
	public	DateTime						a_vWriteTime{	get{	return m_vWriteTime;	}	set{	m_vWriteTime		= value;	}	}
	public	M4NetCommon.SHOW_TYPE			a_eShowType{	get{	return m_eShowType;		}	set{	m_eShowType			= value;	}	}
	public	long							a_lUnitID{	get{	return m_lUnitID;		}	set{	m_lUnitID			= value;	}	}
	public	M4NetCommon.SHOW_KIND			a_eShowKind{	get{	return m_eShowKind;		}	set{	m_eShowKind			= value;	}	}
	#endregion
}

/// <summary>
/// One conversation with a target account: the latest-message summary read by FromJSON plus the
/// message list filled page by page through AddWhisperList.
/// </summary>
public class	TM_WhisperRoom	{
	protected int						m_iGroupID;
	protected long						m_lTargetNo;
	protected string					m_strFinalNickName;
	protected string					m_strFinalMSG;
	protected DateTime					m_dtFinalWriteTime;
	protected byte						m_btFinalSender;
	protected List<TM_Whisper>			m_vWHISPERs				= new List<TM_Whisper>();

	/// <summary>
	/// Keys read by FromJSON; a missing number falls back to the default given to TM_JSONCtrl, here
	/// 0.
	/// </summary>
	private	const	string				m_strGroupIDKEY			= "ChatGroup";
	private const	string				m_strTargetIDKEY		= "TargetNo";
	private	const	string				m_strNickNameKEY		= "Name";
	private	const	string				m_strTextKEY			= "Text";
	private	const	string				m_strDateKEY			= "Date";
	private	const	string				m_strSenderKEY			= "Sender";

	/// <summary>
	/// Page size shared by every room; being a mutable static, a change alters GetNextUniqueID for
	/// all rooms at once.
	/// </summary>
	public	static	int					m_iPAGE_COUNT			= 20;

	#region PROPERTY
	public	int							a_iGroupID				{	get{	return	m_iGroupID;				}	set{	m_iGroupID				= value;	}	}
	public	long						a_lTargetNo				{	get{	return	m_lTargetNo;			}	set{	m_lTargetNo				= value;	}	}
	public	string						a_strFinalNickName		{	get{	return	m_strFinalNickName;		}	set{	m_strFinalNickName		= value;	}	}
	public	string						a_strFinalMSG			{	get{	return	m_strFinalMSG;			}	set{	m_strFinalMSG			= value;	}	}
	public	DateTime					a_dtFinalWriteTime		{	get{	return	m_dtFinalWriteTime;		}	set{	m_dtFinalWriteTime		= value;	}	}
	public	byte						a_btFinalSender			{	get{	return	m_btFinalSender;		}	set{	m_btFinalSender			= value;	}	}
	public	List<TM_Whisper>			a_vWHISPERs				{	get{	return	m_vWHISPERs;			}	set{	m_vWHISPERs				= value;	}	}
	#endregion


	/// <summary>
	/// Null input leaves every field as it was; otherwise all summary fields are overwritten and
	/// the message list is left untouched.
	/// </summary>
	public	void FromJSON(SimpleJSON.JSONNode vDATA)
	{
		if(vDATA == null)	return;

		m_iGroupID			= TM_JSONCtrl.GetINT			(vDATA, m_strGroupIDKEY		,	0);
		m_lTargetNo			= TM_JSONCtrl.GetLONG			(vDATA, m_strTargetIDKEY	,	0L);
		m_strFinalNickName	= TM_JSONCtrl.Get				(vDATA, m_strNickNameKEY);
		m_strFinalMSG		= TM_JSONCtrl.Get				(vDATA, m_strTextKEY);
		m_dtFinalWriteTime	= TM_JSONCtrl.GetDateTime		(vDATA, m_strDateKEY		);
		m_btFinalSender		= TM_JSONCtrl.GetBYTE			(vDATA, m_strSenderKEY		,	0);
	}

	/// <summary>
	/// Each entry is inserted at index 0, so a page ends up reversed and in front of what is
	/// already held. Example: list [X] plus page A,B,C gives [C,B,A,X]. Every message takes the
	/// room's last nickname rather than one from its own entry.
	/// </summary>
	public	void	AddWhisperList(SimpleJSON.JSONNode vDATA)	{
		//------------------------------------------------------------------
		//작성일		:	2017-01-13	오후 7:15:21
		//기타			:	과거가 앞쪽에 추가되도록 처리
		//------------------------------------------------------------------
		for(int iIndex = 0; iIndex < vDATA.Count; ++iIndex)	{
			TM_Whisper	vWHISPER	= new TM_Whisper();
			vWHISPER.FromJSON(vDATA[iIndex], m_strFinalNickName);
			m_vWHISPERs.Insert(0, vWHISPER);
		}
	}

	public	void	ClearWhisperList()	{
		//------------------------------------------------------------------
		//작성일		:	2017-01-13	오후 7:32:33
		//기능			:	귓속말 목록 초기화
		//------------------------------------------------------------------
		m_vWHISPERs.Clear();
	}

	/// <summary>
	/// Once the list holds a full page it returns the unique id of the entry at index 0, otherwise
	/// 0. Example: 19 messages give 0; 20 give m_vWHISPERs[0].a_lUniqueID.
	/// </summary>
	public	long GetNextUniqueID()	{
		//------------------------------------------------------------------
		//작성일		:	2017-01-13	오후 11:25:07
		//기타			:	진행성 수집이므로 리스트가 20 미만 일때는 더 이상 수집할 곳이 없다.
		//------------------------------------------------------------------
		if(m_vWHISPERs == null || m_vWHISPERs.Count < m_iPAGE_COUNT)	return	0L;
		return	m_vWHISPERs.Count >= m_iPAGE_COUNT	? m_vWHISPERs[0].a_lUniqueID	: 0L;
	}
}

/// <summary>
/// One whisper message; its nickname comes from the owning room, not from the message JSON.
/// </summary>
public class	TM_Whisper	{
	protected long						m_lUniqueID;
	protected string					m_strNickName;
	protected string					m_strMSG;
	protected DateTime					m_vWriteTime;
	protected byte						m_btSender;

	private const	string				m_strUniqueIDKEY		= "SerialNo";
	private	const	string				m_strTextKEY			= "Text";
	private	const	string				m_strDateKEY			= "Date";
	private	const	string				m_strSenderKEY			= "Sender";

	#region PROPERTY
	public	long						a_lUniqueID{	get{	return	m_lUniqueID;	}	set{	m_lUniqueID		= value;	}	}
	public	string						a_strNickName{	get{	return	m_strNickName;	}	set{	m_strNickName	= value;	}	}
	public	string						a_strMSG{	get{	return	m_strMSG;	}	set{	m_strMSG	= value;	}	}
	public	DateTime					a_vWriteTime{	get{	return	m_vWriteTime;	}	set{	m_vWriteTime	= value;	}	}
	public	byte						a_btSender{	get{	return	m_btSender;	}	set{	m_btSender	= value;	}	}
	#endregion

	/// <summary>
	/// Null input returns without setting anything, the nickname included.
	/// </summary>
	public	void FromJSON(SimpleJSON.JSONNode vDATA, string strNickName)
	{
		if(vDATA == null)	return;

		m_strNickName		= strNickName;
		m_lUniqueID			= TM_JSONCtrl.GetLONG			(vDATA, m_strUniqueIDKEY	,	0L);
		m_strMSG			= TM_JSONCtrl.Get				(vDATA, m_strTextKEY);
		m_vWriteTime		= TM_JSONCtrl.GetDateTime		(vDATA, m_strDateKEY		);
		m_btSender			= TM_JSONCtrl.GetBYTE			(vDATA, m_strSenderKEY		,	0);
	}
}
