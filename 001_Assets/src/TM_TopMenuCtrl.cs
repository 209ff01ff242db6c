/*
 * Builds and refreshes the top menu bar of a UI screen. A style value picks which of the indexed
 * menu objects are shown and where the shortcut buttons go, and the visible labels are filled from
 * the global account data. Awake runs ResetMenuStyle, which hides every slot, asks one Style
 * method to list the objects to show and the shortcuts to place, then refreshes character info,
 * title and currency labels; Start then chooses the back button sprite. Each frame, Update
 * recounts the adventure point and dungeon key labels with their recharge countdowns and, while a
 * real-time duel invite is waiting, ticks its wait timer. The invite flow starts in
 * OnTryDuelRequest_PVP, whose confirm button calls SendCS_RTDuel_Invite by name; that method
 * stores the waiting message box, which the timeout path and CancelRTDuelMessage later destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("TMComponent/Top Menu Ctrl")]
public class TM_TopMenuCtrl : TM_Component
{
	/// <summary>
	/// Each value is used directly as an index into m_vMenuGameObjects and m_vNewObjects, so this
	/// order must match the order of those inspector arrays. GetActiveOBJ and GetNewObject return
	/// null for any value at or past an array's length. Count stays last and equals the number of
	/// slot values before it.
	/// </summary>
	public enum TM_MenuGameObjects                      // Top 메뉴 output object 참조 index
	{
		Title,
		Achieve,
		Smith,
		Skill,
		Friend,
		Life,
		Odin,
		Gold,
		Shop,
		Inventory,
		StageTitle,
		Suppression,
		Back,
		Option,
		StagePrepareClose,
		UserInformationClose,
		FriendClose,
		FriendInfoClose,
		CharInfo,
		DaliyKey,
		ArenaKey,
		RaidKey,
		KayaKey,
		CharInfoTitle,
		Mail,
		FamePoint,
        Channel,
        ExpBar,
        TerritoryKey,
		TitleBG,
		BuffUI,
		Count,
	}

	// <<< private instance field >>>
	protected TM_CharacterCtrl m_vUserCtrl;						// 해당 to-menu 소유 캐릭터 control
	/// <summary>
	/// Seconds accumulated by UpdateRTDuelInviteWatting since the current invite was sent; set to
	/// zero on send and on timeout.
	/// </summary>
	private float m_fRTDuelWaittingTime;						// rt 초대중 last time
	/// <summary>
	/// Non-null only while an invite is waiting. The per-frame countdown, CancelRTDuelMessage and
	/// GetRTDuelMessage all key off this reference.
	/// </summary>
	private GameObject m_vRTDuelMessageBox;						// rt 대기중 메세지 쓰레기 수거 관리용

	// <<< u3d serialize field >>>
	[SerializeField]
	protected Transform[] m_vShortCutPositions;					// top-menu shortcut 위치
	[SerializeField]
	protected UILabel m_vSuppressionText;						// top-menu 용 탄압도 text
	[SerializeField]
	protected UILabel m_vFriendText;							// top-menu 용 우정도 text
	[SerializeField]
	protected UILabel m_vGoldText;								// top-menu 용 재화(gold) text
	[SerializeField]
	protected UILabel m_vFamePointText;							// top-menu 용 재화(fame) text
	[SerializeField]
	protected UILabel m_vOdinText;								// top-menu 용 재화(odin) text
	[SerializeField]
	protected UILabel m_vAPText;								// top-menu 용 재화(adventure point) text
	[SerializeField]
	protected UILabel m_vAPChargeText;							// top-menu 용 재화(ap charge time) text
	/// <summary>
	/// Indexed by (int)TM_KeyType. A key type with no label at its index makes UpdateKeyHolding
	/// pass null, and that row is then left unwritten.
	/// </summary>
	[SerializeField]
	protected UILabel[] m_vKeyTexts;							// top-menu 용 던전 입장권(key point) texts
	/// <summary>
	/// Uses the same TM_KeyType indexing as m_vKeyTexts; UpdateChargeTime writes nothing unless
	/// both labels exist.
	/// </summary>
	[SerializeField]
	protected UILabel[] m_vKeyChargeTexts;						// top-menu 용 던전 입장권(key charge time) texts
	[SerializeField]
	protected UILocalize m_vTitle;								// top-menu 용 메뉴타이틀
    [SerializeField]
    protected GameObject m_vCharInfo;                           // top-menu 용 캐릭터 및 정보 전체 게임오브젝트
    [SerializeField]
    protected GameObject[] m_vCharIMG;                          // top-menu 용 캐릭터 이미지
    [SerializeField]
    protected UILabel m_vName;                                  // top-menu 용 캐릭터 이름
	[SerializeField]
	protected UILabel m_vLevel;									// top-menu 용 캐릭터 레벨
	[SerializeField]
	protected UILabel m_vEXP;									// top-menu 용 캐릭터 경험치
	[SerializeField]
	protected TM_GaugeCtrl m_vProgressBar;						// top-menu 용 캐릭터 경험치바
	/// <summary>
	/// Indexed by TM_MenuGameObjects. Null entries are skipped when ResetMenuStyle hides or shows
	/// slots.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_vMenuGameObjects;					// top-menu output object
	/// <summary>
	/// Indexed by TM_MenuGameObjects like m_vMenuGameObjects, but only the Inventory and Mail
	/// entries are toggled here.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_vNewObjects;						// top-menu new object icon
	/// <summary>
	/// Indexed by TM_CurrnetSceneMark and needs an entry for every value from Inven up to End,
	/// because SwitchCurrSceneMark walks that whole range.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_vCurrentSceneMark;					// top-menu 현재 ui 확인용 dot-image
	/// <summary>
	/// Indexed the same way as m_vCurrentSceneMark and walked over the same range by
	/// SwitchShortCutButton.
	/// </summary>
	[SerializeField]
	protected BoxCollider2D[] m_vShortCutCollider;				// top-menu 반응 영역
	[SerializeField]
	protected UILabel m_vUserLevelLabel;						// 사용자 캐릭터 중 선택된 캐릭터 label
	[SerializeField]
	protected UILabel m_vUserNameLabel;							// 사용자 닉네임 라벨
	/// <summary>
	/// Indexed by TM_DetailInfoUserActionType. Element 2 carries the TM_StageCtrl that InsertRTDuel
	/// loads, and SetUserAction leaves that element alone.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_vUserAction;						// 사용자 활동(rt pvp 입장 가능, 친구 추가 가능)

	// <<< private attribute >>>
	protected bool m_bPenaltyCheck						= true;	// penalty 인지 여부
	/// <summary>
	/// Set in the inspector or through a_eMenuType. ResetMenuStyle, ResetCharInfo, ResetTitleText,
	/// ResetSceneType and UpdateKeysHoldings all branch on this value. None matches no style case,
	/// so with None the whole bar stays hidden.
	/// </summary>
	[SerializeField]
	protected TM_MenuStyle m_eMenuType					= TM_MenuStyle.None;
																// 메뉴 스타일

	protected override void Awake()
	{
		base.Awake();

		// Runs before the label and icon updates below, so the slots for this style are already
		// active when values are written.
		this.ResetMenuStyle();													// 메뉴 스타일 설정

		this.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Inventory, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_bNewItem);
																				// 인벤 new object 활성화 설정
		this.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Mail, TM_MailMGR.a_inst.a_bNewMail);
																				// 우편함 new object 활성화 설정

		this.SwitchCurrSceneMark(TM_CurrnetSceneMark.None);						// 모든 현재 ui 확인 요소 비 활성화
		this.SwitchShortCutButton(TM_CurrnetSceneMark.None);					// 모든 shortcut 활성화

		// Writes the fame label directly, without the FamePoint active check that ResetTopValue
		// applies, so the label holds a value even while it is hidden.
		OnOpenShopFame();
	}

	protected override void Start()
	{
		base.Start();

		// The back sprite is chosen in Start, after every Awake has run, from the scene names kept
		// by the resource manager.
		ResetSceneType();
	}

	protected override void Update()
	{
		base.Update();

		// AP is shown in the Life slot. This overwrites the value ResetTopValue wrote there,
		// adding the cap and a countdown.
		this.UpdateChargeTime(TM_ResourceType.adv_point, this.m_vAPText, this.m_vAPChargeText,			// AP 충전 시간 계산 후 보유량 최신화
			TM_TopMenuCtrl.TM_MenuGameObjects.Life);
		this.UpdateKeysHoldings();																		// 던전 입장권(key point 및 key charge time) holdings 최신화

		// Returns at once unless an invite message box is being held.
		this.UpdateRTDuelInviteWatting();																// 실시간 대기자 패킷 처리
	}

	// <<< custom method >>>
	public void SwitchCurrSceneMark(TM_CurrnetSceneMark eMark)
	{
		// Only the mark whose value equals eMark is turned on. Every other mark from Inven up to,
		// but not including, End is turned off, with the enum value used as the array index.
		for(TM_CurrnetSceneMark eMakr = TM_CurrnetSceneMark.Inven; TM_CurrnetSceneMark.End > eMakr; ++eMakr)
			this.m_vCurrentSceneMark[(int)eMakr].SetActive((eMakr == eMark) ? true : false);
	}

	public void SwitchShortCutButton(TM_CurrnetSceneMark eMark)
	{
		for(TM_CurrnetSceneMark eMakr = TM_CurrnetSceneMark.Inven; TM_CurrnetSceneMark.End > eMakr; ++eMakr)
		{
			// The current screen's own shortcut collider is disabled and all others are enabled,
			// so tapping the button for the screen already shown does nothing.
			this.m_vShortCutCollider[(int)eMakr].enabled = (eMakr == eMark) ? false : true;
		}
	}

	private void OnOpenShopFame()
	{
		// Uses the same cut-off as ResetTopValue. From 1,000,000 up, the value is divided by 1000
		// and passed through the unit format key (2,500,999 → 2500); below that, the raw value
		// goes through ResetWealth.
		if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame>= 1000000)
			this.ResetFormatKEY(m_vFamePointText, "text_key_format_damge_unit",
				TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame));
		else
			this.ResetWealth(m_vFamePointText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame);
	}

	public void OnOpenShopUpgradeStone()
	{
		// When the shop is already open, only its tab is switched and no second shop is opened.
		// Otherwise the current UI is asked to open it, and with no current UI nothing happens.
		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;

		TM_ShopUI vShopUI = vUI as TM_ShopUI;
		if(null != vShopUI)
		{
			vShopUI.ResetTabType(TM_ShopTabType.upgrade_stone);
			return;
		}

		if(null != vUI)
			vUI.OpenShopUpgradeStone();
	}
	public void OnOpenShopLife()
	{
		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;

		// Same pattern as OnOpenShopUpgradeStone, but for the adventure point tab.
		TM_ShopUI vShopUI = vUI as TM_ShopUI;
		if(null != vShopUI)
		{
			vShopUI.ResetTabType(TM_ShopTabType.advpoint);
			return;
		}

		if(null != vUI)
			vUI.OpenShopLife();
	}
	public void OnOpenShopOdin()
	{
		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;

		// Same pattern again, but for the jewel tab.
		TM_ShopUI vShopUI = vUI as TM_ShopUI;
		if(null != vShopUI)
		{
			vShopUI.ResetTabType(TM_ShopTabType.jewel);
			return;
		}

		if(null != vUI)
			vUI.OpenShopOdin();
	}
	public void OnOpenMissionPopup()
	{
		// Forwards to the current UI; does nothing when there is none.
		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;
		if(null != vUI)
			vUI.OpenArchivePopup();
	}
	
	/// <summary>
	/// Inventory, Skill, Book and Guild compare the last scene name with the town scene. Shop
	/// compares the previous scene instead, StageSelect always gets the home sprite, and every
	/// other style gets back.
	/// </summary>
	private void ResetSceneType()
	{
		string strSpriteName = string.Empty;

		switch(m_eMenuType)
		{
			case TM_MenuStyle.Inventory:
			case TM_MenuStyle.Skill:
			case TM_MenuStyle.Book:
			case TM_MenuStyle.Guild:
			strSpriteName = (TM_ResMGR.a_inst.a_strLastScene == "ui_castle_town01")? "btn_home" : "btn_back";
			break;
			case TM_MenuStyle.Shop:
			strSpriteName = (TM_ResMGR.a_inst.a_strPrevScene == "ui_castle_town01")? "btn_home" : "btn_back";
			break;
			case TM_MenuStyle.StageSelect:
			strSpriteName = "btn_home";
			break;
			default:
			strSpriteName = "btn_back";
			break;
		}

		// The sprite is set even when Back is not part of the current style, so it is already
		// correct if the object is shown later.
		UISprite vButtonSprite = this.GetActiveOBJ(TM_MenuGameObjects.Back).GetComponent<UISprite>();
		if(null != vButtonSprite)
		{
			vButtonSprite.spriteName = strSpriteName;
		}
	}

	public void ResetMenuStyle()
	{
		// Every slot is hidden first, so objects from a previous style do not stay visible after
		// the style changes.
		for(int i = 0; i < this.m_vMenuGameObjects.Length; ++i)
		{
			if(null == this.m_vMenuGameObjects[i])
				continue;

			this.m_vMenuGameObjects[i].SetActive(false);
		}

		// The Style methods only append to these lists. A style without a case below leaves both
		// lists empty, and the whole bar then stays hidden.
		List<TM_MenuGameObjects> vActiveOBJ = new List<TM_MenuGameObjects>();
		List<TM_MenuGameObjects> vShortCutOBJ = new List<TM_MenuGameObjects>();

		switch(m_eMenuType)
		{
			// StageSelect reuses the inventory layout. Its title and back sprite still differ,
			// through ResetTitleText and ResetSceneType.
			case TM_MenuStyle.Inventory:
			case TM_MenuStyle.StageSelect:
			StyleInventory(ref vActiveOBJ, ref vShortCutOBJ);			// Inventory mode
			break;
			case TM_MenuStyle.Skill:
			StyleSkill(ref vActiveOBJ, ref vShortCutOBJ);				// Skill mode
			break;
			case TM_MenuStyle.Shop:
			StyleShop(ref vActiveOBJ, ref vShortCutOBJ);				// Shop mode
			break;
			case TM_MenuStyle.StagePrepare:
			StyleStagePrepare(ref vActiveOBJ, ref vShortCutOBJ);		// StagePrepare mode
			break;
			case TM_MenuStyle.Lobby:
			StyleLobby(ref vActiveOBJ, ref vShortCutOBJ);				// Lobby mode
			break;
			case TM_MenuStyle.Book:
			StyleItemAtlas(ref vActiveOBJ, ref vShortCutOBJ);			// ItemAtlas mode
			break;
			case TM_MenuStyle.UserInfo:
			StyleUserInfo(ref vActiveOBJ, ref vShortCutOBJ);			// UserInfo mode
			break;
			case TM_MenuStyle.Friend:
			StyleFriend(ref vActiveOBJ, ref vShortCutOBJ);				// Friend mode
			break;
			case TM_MenuStyle.FriendInfoClose:
			StyleFriendInfoClose(ref vActiveOBJ, ref vShortCutOBJ);		// FriendInfoClose
			break;
			case TM_MenuStyle.DaliyDungeonPrepare:
			StyleDayDungeon(ref vActiveOBJ, ref vShortCutOBJ);			// DayDungeon mode
			break;
			case TM_MenuStyle.RaidDungeonPrepare:
			StyleRaid(ref vActiveOBJ, ref vShortCutOBJ);				// Raid mode
			break;
			case TM_MenuStyle.KayaPrepare:
			StyleKaya(ref vActiveOBJ, ref vShortCutOBJ);				// Kaya mode
			break;
			case TM_MenuStyle.RaidDungeonClose:
			StyleRaidDungeonClose(ref vActiveOBJ, ref vShortCutOBJ);	// Raid dungeon info close
			break;
			case TM_MenuStyle.ArenaPrepare:
			StyleArenaPrepare(ref vActiveOBJ, ref vShortCutOBJ);		// Arena prepare
			break;
			case TM_MenuStyle.ArenaUserDetialInfo:
			StyleArenaUserInfoClose(ref vActiveOBJ, ref vShortCutOBJ);
			break;
			case TM_MenuStyle.SubjugatePrepare:
			StyleSubjugatePrepare(ref vActiveOBJ, ref vShortCutOBJ);	// Subjugate mode
			break;
			case TM_MenuStyle.BattlefieldPrepare:
			StyleBattlefieldPrepare(ref vActiveOBJ, ref vShortCutOBJ);	// Battlefield mode
			break;
			case TM_MenuStyle.Guild:
			StyleGuild(ref vActiveOBJ, ref vShortCutOBJ);				// Guild mode
			break;
			case TM_MenuStyle.GuildUserInfo:
			StyleGuildUserInfo(ref vActiveOBJ, ref vShortCutOBJ);		// GuildUserInfo mode
			break;
			case TM_MenuStyle.RankingInfoPrepare:
			StyleRankingUserInfo(ref vActiveOBJ, ref vShortCutOBJ);				// Ranking(Hiroic) mode
			break;
			case TM_MenuStyle.RankingInfoClose:
			StyleRankingUserInfoClose(ref vActiveOBJ, ref vShortCutOBJ);		// Ranking(Hiroic) mode
			break;
		}

		// 노출 메뉴 오브젝트 활성화 - active object
		foreach(TM_MenuGameObjects eActiveOBJ in vActiveOBJ)
		{
			// A value with no slot in the array is skipped instead of throwing.
			GameObject vActiveGameObject = this.GetActiveOBJ(eActiveOBJ);
			if(null != vActiveGameObject)
				vActiveGameObject.SetActive(true);
		}

		// 하단 shortcut 위치 - shortcut position
		for(int i = 0; i < vShortCutOBJ.Count; ++i)
		{
			// The i-th listed shortcut moves to m_vShortCutPositions[i]. A hidden or missing
			// shortcut is skipped but still uses up its index, so its position stays empty. Every
			// style lists Inventory, Achieve, Skill, Shop in that order, so Shop takes position 3.
			GameObject vShortCut = this.GetActiveOBJ(vShortCutOBJ[i]);
			if(null == vShortCut || false == vShortCut.activeSelf)
				continue;

			Transform vShortCutTransform = vShortCut.transform;
			vShortCutTransform.localPosition = this.m_vShortCutPositions[i].localPosition;
		}

		// These refreshes run after activation because ResetTopValue only writes labels whose slot
		// is active.
		ResetCharInfo();
		ResetTitleText();
		ResetTopValue();
	}

	public void ResetChannelID(TM_Session vHOST)
	{
		// Writes only when the Channel slot is shown, which only the Lobby style does, and only
		// for a game room session.
		GameObject vChannelOBJ = this.GetActiveOBJ(TM_MenuGameObjects.Channel);
		if(null == vChannelOBJ || false == vChannelOBJ.activeSelf)
			return;

		if(null == vHOST || M4NetCommon.GROUP_TYPE.GAME_ROOM != vHOST.a_eType)
			return;

		UILabel vLabel = vChannelOBJ.GetComponentInChildren<UILabel>();
		if(null == vLabel)
			return;

		// Only the remainder modulo 100000 is displayed; for example, group 2300017 shows 17.
		this.ResetFormatKEY(vLabel, "text_key_ui_world_local_format", vHOST.a_iGroupID % 100000);
	}

	public void ResetCharInfo()
	{
		switch(this.m_eMenuType)
		{
			case TM_MenuStyle.UserInfo:
			case TM_MenuStyle.FriendInfoClose:
			case TM_MenuStyle.RaidDungeonClose:
			case TM_MenuStyle.ArenaUserDetialInfo:
			case TM_MenuStyle.RankingInfoClose:
			// For these detail-view styles, the viewed character's level and name are written
			// first. When no character was assigned through a_vUserCtrl, the method returns before
			// touching the account labels; otherwise it goes on to refresh them as well.
			if(false == Resources_UserInfo())
				return;
			Resources_Default();
			break;
			case TM_MenuStyle.GuildUserInfo:
			// The guild member view writes only the viewed character's labels and leaves the
			// account labels as they were.
			GuildUserInfo();
			break;
			default:
			Resources_Default();
			break;
		}
	}

	private bool Resources_UserInfo()
	{
		// The false return tells ResetCharInfo to stop before the account refresh.
		if(null == this.m_vUserCtrl)
			return false;

		this.ResetFormatKEY(this.m_vUserLevelLabel, "text_key_ui_format_level",
			this.m_vUserCtrl.a_vCharacterDB.a_iLevel);
		this.ResetFormatKEY(this.m_vUserNameLabel, "text_key_ui_format_val",
			this.m_vUserCtrl.a_strNickName);

		return true;
	}

	private void GuildUserInfo()
	{
		if(null == this.m_vUserCtrl)
			return;

		this.ResetFormatKEY(this.m_vUserLevelLabel, "text_key_ui_format_level",
			this.m_vUserCtrl.a_vCharacterDB.a_iLevel);
		this.ResetFormatKEY(this.m_vUserNameLabel, "text_key_ui_format_val",
			this.m_vUserCtrl.a_strNickName);
	}

	private void Resources_Default()
	{
		TM_AccountCtrl vAccountCtrl = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;
		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		// Either missing object stops the refresh, leaving the previous texts in place.
		if(null == vAccountCtrl || null == vCharacterDB)
			return;

		// 기본 캐릭터 정보 - basic char info
		if(this.m_vName)
			this.m_vName.text = vAccountCtrl.a_strNickName;
		if(this.m_vLevel)
			this.m_vLevel.text = vCharacterDB.a_iLevel.ToString();

		// 레벨 경험치 % - progress bar
		double dbL_Rate = (0 < vCharacterDB.a_lMaxEXP) ? ((double)(vCharacterDB.a_lLevelEXP * 100) / (double)vCharacterDB.a_lMaxEXP) : 0.0d;
		// The rate is a percentage. Level EXP 250 of a max of 1000 gives 25.0, so the bar receives
		// 0.25 and the label shows 25. A max of 0 gives 0 instead of dividing by zero, and the
		// multiplication by 100 is done on the long before the conversion to double.
		if(this.m_vProgressBar)
			this.m_vProgressBar.InitValue((float)dbL_Rate / 100.0f);
		ResetFormatKEY(this.m_vEXP, "text_key_ui_format_exp_value", Math.Round(dbL_Rate, 2));

		// 캐릭터 이미지 ( 현재 사용자 선택 index )
		for(int i = 0; i < 3; ++i)
		{
			// At most three portrait slots are checked. Only the one matching the account's slot
			// index is shown, and a shorter array just has fewer slots to toggle.
			if(i < m_vCharIMG.Length)
				m_vCharIMG[i].SetActive((vAccountCtrl.a_btSlotIndex == i) ? true : false);
		}
	}

	public void ResetTitleText()
	{
		// Styles without a case here, such as Lobby and the detail views, keep whatever title text
		// they already had.
		switch(this.m_eMenuType)
		{
			case TM_MenuStyle.Inventory:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_inven_text");
			break;
			case TM_MenuStyle.Shop:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_go_shop");
			break;
			case TM_MenuStyle.Skill:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_go_skill");
			break;
			case TM_MenuStyle.StageSelect:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_stage");
			break;
			case TM_MenuStyle.Book:
			this.ResetLocalizeKEY(m_vTitle, "text_key_item_book");
			break;
			case TM_MenuStyle.Friend:
			this.ResetLocalizeKEY(m_vTitle, "text_key_friend");
			break;
			case TM_MenuStyle.FriendInfoClose:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_char_info");
			break;
			case TM_MenuStyle.DaliyDungeonPrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_day_dungeon");
			break;
			case TM_MenuStyle.RaidDungeonPrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_raid_title");
			break;
			case TM_MenuStyle.RaidDungeonClose:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_char_info");
			break;
			case TM_MenuStyle.KayaPrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_kaya");
			break;
			case TM_MenuStyle.ArenaPrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_arena");
			break;
			case TM_MenuStyle.SubjugatePrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_playlist_trialofvalor");
			break;
			case TM_MenuStyle.BattlefieldPrepare:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_playlist_battlefield");
			break;
			case TM_MenuStyle.Guild:
			this.ResetLocalizeKEY(m_vTitle, "text_key_chat_guild");
			break;
			case TM_MenuStyle.ChemiPackage:
			this.ResetLocalizeKEY(m_vTitle, "text_key_ui_chemi_set_package");
			break;
		}
	}

	public void ResetTitleText(string strTitleKey)
	{
		// The title is overwritten only while it is active in the hierarchy, so a hidden title
		// keeps its previous key.
		if(m_vTitle && true == m_vTitle.gameObject.activeInHierarchy)
			this.ResetLocalizeKEY(m_vTitle, strTitleKey);
	}

	/// <summary>
	/// Each label is written only when its slot is active, so this must run after a style has been
	/// applied. ShowFamePoint relies on this to fill whichever of Gold and FamePoint it has just
	/// shown.
	/// </summary>
	public virtual void ResetTopValue()
	{
		// 탄압도 - suppress
		if(m_vSuppressionText && true == this.GetActiveOBJ(TM_MenuGameObjects.Suppression).activeSelf)
			this.ResetWealth(this.m_vSuppressionText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSuppressionPoint);

		// 우정도 - friend point
		if(m_vFriendText && true == this.GetActiveOBJ(TM_MenuGameObjects.Friend).activeSelf)
		{
			// From 1,000,000 up, the value switches to the unit format key, divided by 1000
			// (1,234,567 → 1234). Lower values go through ResetWealth unchanged.
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iFriendshipPoint >= 1000000)
				this.ResetFormatKEY(m_vFriendText, "text_key_format_damge_unit",
					TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iFriendshipPoint));
			else
				this.ResetWealth(m_vFriendText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iFriendshipPoint);
		}

		// 재화 - gold(cut-scene : 1000)
		if(m_vGoldText && true == this.GetActiveOBJ(TM_MenuGameObjects.Gold).activeSelf)
		{
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold >= 1000000)
				this.ResetFormatKEY(m_vGoldText, "text_key_format_damge_unit",
					TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold));
			else
				this.ResetWealth(m_vGoldText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold);
		}

		// 재화 - fame(cut-scene : 1000)
		if(m_vFamePointText && true == this.GetActiveOBJ(TM_MenuGameObjects.FamePoint).activeSelf)
		{
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame >= 1000000)
				this.ResetFormatKEY(m_vFamePointText, "text_key_format_damge_unit",
					TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame));
			else
				this.ResetWealth(m_vFamePointText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame);
		}

		// 재화 - odin(protect)
		if(m_vOdinText && true == this.GetActiveOBJ(TM_MenuGameObjects.Odin).activeSelf)
		{
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin >= 1000000)
				this.ResetFormatKEY(m_vOdinText, "text_key_format_damge_unit",
					TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin));
			else
				this.ResetWealth(m_vOdinText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin);
		}

		// 모험 포인트 - ap
		if(m_vAPText && true == this.GetActiveOBJ(TM_MenuGameObjects.Life).activeSelf)
		{
			// AP uses the same cut-off. While Life is active, Update overwrites this label every
			// frame through UpdateChargeTime.
			if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lAdventurePoint >= 1000000)
				this.ResetFormatKEY(m_vAPText, "text_key_format_damge_unit",
					TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lAdventurePoint));
			else
				this.ResetWealth(m_vAPText, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lAdventurePoint);
		}
	}

	/// <summary>
	/// Integer division drops the remainder, so 1,999,999 becomes 1999. Callers only use it for
	/// values of 1,000,000 and up.
	/// </summary>
	private long TransformValue(long lValue)
	{
		return (lValue / 1000);
	}

	private void UpdateKeyHolding(TM_KeyType eKEY, TM_MenuGameObjects eOBJ)
	{
		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if(null == vCharacterDB)
			return;

		// The labels are picked by (int)eKEY. An index past either array yields null, and
		// UpdateChargeTime then writes nothing for this key.
		if(true == GetActiveOBJ(eOBJ).activeSelf)
		{
			// Stays count for a key type that has no case below, and is passed on unchanged in
			// that case.
			TM_ResourceType eType = TM_ResourceType.count;

			switch(eKEY)
			{
				case TM_KeyType.Arena:
				eType = TM_ResourceType.arena_key;
				break;
				case TM_KeyType.Daliy:
				eType = TM_ResourceType.daily_key;
				break;
				case TM_KeyType.Raid:
				eType = TM_ResourceType.raid_key;
				break;
				case TM_KeyType.Kaya:
				eType = TM_ResourceType.kaya_key;
				break;
				case TM_KeyType.Territory:
				eType = TM_ResourceType.Territory_key;
				break;
			}

			// 계산된 AP 또는 key 충전 시간에 따른 값 변경
			this.UpdateChargeTime(eType, (m_vKeyTexts.Length > (int)eKEY) ? m_vKeyTexts[(int)eKEY] : null,
				(m_vKeyChargeTexts.Length > (int)eKEY) ? m_vKeyChargeTexts[(int)eKEY] : null, eOBJ);
		}
	}

	private void UpdateChargeTime(TM_ResourceType eType, UILabel vKeyText, UILabel vChargeText, TM_MenuGameObjects eOBJ)
	{
		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if(null == vCharacterDB)
			return;

		if(null == GetActiveOBJ(eOBJ) || false == GetActiveOBJ(eOBJ).activeSelf)
			return;

		// Both labels are required; if either is missing, nothing is written.
		if(vKeyText && vChargeText)
		{
			TM_ResourceData vResourceData = TM_ResourceData.GetData(eType);
			if(null == vResourceData)
				return;

			int iResourceMax = vResourceData.a_iCountMAX;
			int iResourceChargeTime = vResourceData.a_iChargeTime;

			// A resource whose data has no cap or no charge time gets no text here at all.
			if((0 < iResourceMax) && (0 < iResourceChargeTime))
			{
				// 충전 최대 도달시
				if(iResourceMax <= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType))
				{
					// At or above the cap, the charge label shows the max text instead of a
					// countdown. The count label switches to the divided value from 1,000,000 up,
					// and the cap is passed as the second argument.
					if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType) >= 1000000)
						ResetFormatKEY(vKeyText, "text_key_ui_format_val_tween",
							TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType)), iResourceMax);
					else
						ResetFormatKEY(vKeyText, "text_key_ui_format_val_per_val",
							TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType), iResourceMax);

					ResetFormatKEY(vChargeText, "text_key_ui_format_val", Localization.Get("text_key_ui_max"));
				}
				else
				{
					if(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType) >= 1000000)
						ResetFormatKEY(vKeyText, "text_key_ui_format_val_tween",
							TransformValue(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType)), iResourceMax);
					else
						ResetFormatKEY(vKeyText, "text_key_ui_format_val_per_val",
							TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(eType), iResourceMax);

					// Remaining seconds equal the charge time in minutes × 60 minus the seconds
					// since the last charge, measured on the server clock. For example, 10 minutes
					// with 130 s elapsed gives 470 s.
					double dbChargeTime = (double)(iResourceChargeTime * 60) -
						(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() -
							TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResourceChargeTime(eType)).TotalSeconds;

					// From one hour up, only whole hours are shown (7300 s → "2h"). Below that,
					// minutes and seconds are passed separately, so 470 s becomes 7 and 50.
					if(3600.0d <= dbChargeTime)
						ResetFormatKEY(vChargeText, "text_key_ui_format_val", (int)dbChargeTime / 3600 + "h");
					else
						ResetFormatKEY(vChargeText, "text_key_ui_format_time", (int)dbChargeTime / 60, (int)dbChargeTime % 60);
				}
			}
		}
	}

	private void UpdateKeysHoldings()
	{
		TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if(null == vCharacterDB)
			return;

		// Only the current style's own key slot is refreshed. Styles with no key slot skip this
		// entirely.
		switch(this.m_eMenuType)
		{
			case TM_MenuStyle.ArenaPrepare:
				UpdateKeyHolding(TM_KeyType.Arena, TM_MenuGameObjects.ArenaKey);
				break;
			case TM_MenuStyle.DaliyDungeonPrepare:
				UpdateKeyHolding(TM_KeyType.Daliy, TM_MenuGameObjects.DaliyKey);
				break;
			case TM_MenuStyle.RaidDungeonPrepare:
				UpdateKeyHolding(TM_KeyType.Raid, TM_MenuGameObjects.RaidKey);
				break;
			case TM_MenuStyle.KayaPrepare:
				UpdateKeyHolding(TM_KeyType.Kaya, TM_MenuGameObjects.KayaKey);
				break;
			case TM_MenuStyle.Guild:
				UpdateKeyHolding(TM_KeyType.Territory, TM_MenuGameObjects.TerritoryKey);
				break;
		}
	}

	private void UpdateRTDuelInviteWatting()
	{
		if(null == this.m_vRTDuelMessageBox)
			return;

		// Uses scaled frame time, so a time scale of 0 also stops this countdown.
		this.m_fRTDuelWaittingTime += Time.deltaTime;
		TM_MessageBoxCtrl vMessageBoxCTRL = this.m_vRTDuelMessageBox.GetComponent<TM_MessageBoxCtrl>();

		if(null == vMessageBoxCTRL)
			return;

		// Shows the whole seconds left. A limit of 30 with 12.7 s elapsed shows 30 - 12 = 18.
		vMessageBoxCTRL.UpdateRTDuelTimeLabel((int)TM_FormulaData.GetRTDuelWattingTime() - (int)m_fRTDuelWaittingTime);

		// On timeout, the box is destroyed and the state cleared before the failure message
		// appears, so GetRTDuelMessage returns false from this point on.
		if(m_fRTDuelWaittingTime > TM_FormulaData.GetRTDuelWattingTime())
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(m_vRTDuelMessageBox);

			m_vRTDuelMessageBox = null;
			m_fRTDuelWaittingTime = 0.0f;

			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
				Localization.Get("text_key_realtime_duel_fail"), new string[] { "text_key_ui_ok" }, null, false);

			TM_SquareUI vSquareUIBase = TM_UIBase.a_vCurrentUI as TM_SquareUI;
			if(null == vSquareUIBase)
				return;

			// Only when the current UI is a TM_SquareUI; it is given the target stored by
			// SendCS_RTDuel_Invite along with these fixed arguments.
			vSquareUIBase.AcceptRTDuelInvite(1, vSquareUIBase.a_lRTDuelTartgetID, 10030100);
		}
	}

	private void StyleSkill(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Back);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		// The order of this list decides which position each shortcut takes in ResetMenuStyle;
		// every style keeps the same four in the same order.
		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleInventory(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Back);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleStagePrepare(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);

		// StagePrepareClose takes the place of Back in this layout. It is added after the
		// shortcuts, which does not matter, because only the order of vShortCutOBJ affects
		// positioning.
		vActiveOBJ.Add(TM_MenuGameObjects.StagePrepareClose);
	}

	private void StyleShop(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		// Shop shows Friend points and has no Life slot, so AP is neither written by ResetTopValue
		// nor counted by Update on this screen.
		vActiveOBJ.Add(TM_MenuGameObjects.Friend);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Back);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleLobby(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		// Lobby shows the character block, EXP bar and Channel instead of a title. Channel being
		// active is what lets ResetChannelID write.
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfo);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
        vActiveOBJ.Add(TM_MenuGameObjects.Channel);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);
		vActiveOBJ.Add(TM_MenuGameObjects.BuffUI);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleItemAtlas(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Back);
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	/// <summary>
	/// The detail-view layouts add no shortcuts, so nothing is positioned; only the close button,
	/// character title and EXP bar are shown.
	/// </summary>
	private void StyleUserInfo(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleFriend(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Life);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.FriendClose);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	/// <summary>
	/// Shows the same three objects as the user info view.
	/// </summary>
	private void StyleFriendInfoClose(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleRaidDungeonClose(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleDayDungeon(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		// DaliyKey takes the place of Life, so Update shows daily keys through UpdateKeysHoldings
		// instead of AP.
		vActiveOBJ.Add(TM_MenuGameObjects.DaliyKey);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleRaid(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		// RaidKey takes the place of Life, so Update counts raid keys for this style.
		vActiveOBJ.Add(TM_MenuGameObjects.RaidKey);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleKaya(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		// KayaKey takes the place of Life, so Update counts that key for this style.
		vActiveOBJ.Add(TM_MenuGameObjects.KayaKey);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleArenaPrepare(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
		// Arena adds the EXP bar alongside ArenaKey, and ArenaKey takes the place of Life.
		vActiveOBJ.Add(TM_MenuGameObjects.ArenaKey);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	/// <summary>
	/// No key or AP slot is shown in this layout, so Update has nothing to count here.
	/// </summary>
	private void StyleSubjugatePrepare(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleBattlefieldPrepare(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Option);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	private void StyleGuild(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		// 활성화될 오브젝트 지정
		vActiveOBJ.Add(TM_MenuGameObjects.TitleBG);
		vActiveOBJ.Add(TM_MenuGameObjects.Title);
		// TerritoryKey takes the place of Life. Back is appended last, which has no effect on the
		// result because activation order does not matter.
		vActiveOBJ.Add(TM_MenuGameObjects.TerritoryKey);
		vActiveOBJ.Add(TM_MenuGameObjects.Odin);
		vActiveOBJ.Add(TM_MenuGameObjects.Gold);
		vActiveOBJ.Add(TM_MenuGameObjects.Mail);
		vActiveOBJ.Add(TM_MenuGameObjects.Inventory);
		vActiveOBJ.Add(TM_MenuGameObjects.Achieve);
		vActiveOBJ.Add(TM_MenuGameObjects.Skill);
		vActiveOBJ.Add(TM_MenuGameObjects.Shop);
		vActiveOBJ.Add(TM_MenuGameObjects.Back);

		vShortCutOBJ.Add(TM_MenuGameObjects.Inventory);
		vShortCutOBJ.Add(TM_MenuGameObjects.Achieve);
		vShortCutOBJ.Add(TM_MenuGameObjects.Skill);
		vShortCutOBJ.Add(TM_MenuGameObjects.Shop);
	}

	/// <summary>
	/// Shows the same objects as the other detail views, but ResetCharInfo fills labels differently
	/// for this style.
	/// </summary>
	private void StyleGuildUserInfo(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleArenaUserInfoClose(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleRankingUserInfo(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	private void StyleRankingUserInfoClose(ref List<TM_MenuGameObjects> vActiveOBJ, ref List<TM_MenuGameObjects> vShortCutOBJ)
	{
		vActiveOBJ.Add(TM_MenuGameObjects.UserInformationClose);
		vActiveOBJ.Add(TM_MenuGameObjects.CharInfoTitle);
		vActiveOBJ.Add(TM_MenuGameObjects.ExpBar);
	}

	public void SetNewObject(TM_MenuGameObjects eNewObject, bool bEnable)
	{
		// Does nothing when the value has no icon slot.
		if(GetNewObject(eNewObject))
			GetNewObject(eNewObject).SetActive(bEnable);
	}

	/// <summary>
	/// Virtual, so a subclass can map the slots differently. Returns null for values past the array
	/// or when the array is missing.
	/// </summary>
	protected virtual GameObject GetActiveOBJ(TM_MenuGameObjects eActiveOBJ)
	{
		if(null != this.m_vMenuGameObjects && (int)eActiveOBJ < this.m_vMenuGameObjects.Length)
			return this.m_vMenuGameObjects[(int)eActiveOBJ];

		return null;
	}

	public void SetCharacterDetialInfoClose(EventDelegate[] vCloseDelegates)
	{
		GameObject vCharacterInfoClose = GetActiveOBJ(TM_MenuGameObjects.UserInformationClose);
		if(null == vCharacterInfoClose)
			return;

		UIEventTrigger vClose = vCharacterInfoClose.GetComponent<UIEventTrigger>();
		if(null == vClose)
			return;

		// Existing handlers are cleared first, so repeated calls replace the handlers instead of
		// stacking them.
		vClose.onClick.Clear();
		vClose.onClick.AddRange(vCloseDelegates);
	}

	public void CloseUserInfo()
	{
		GameObject vCharacterInfoClose = GetActiveOBJ(TM_MenuGameObjects.UserInformationClose);
		// Does nothing while the close button is hidden. Otherwise it runs the same delegates a
		// click would, as installed by SetCharacterDetialInfoClose.
		if(false == vCharacterInfoClose.activeSelf)
			return;

		UIEventTrigger vClose = vCharacterInfoClose.GetComponent<UIEventTrigger>();
		if(null == vClose)
			return;

		this.ExecDelegates(TM_Util.ListToArray<EventDelegate>(vClose.onClick));
	}

	public void SetUserAction(bool bAction)
	{
		for(int i = 0; i < this.m_vUserAction.Length; ++i)
		{
			// Element 2 is skipped. It holds the stage control used by InsertRTDuel and is toggled
			// only through UserInfoActionButtonEnable.
			if(2 == i)
				continue;

			this.m_vUserAction[i].SetActive(bAction);
		}
	}

	public void OnChangeChannel()
	{
		// Forwards to the current UI; does nothing when there is none.
		TM_UIBase vUI = TM_UIBase.a_vCurrentUI;
		if(null != vUI)
			vUI.OpenChannelPopup();
	}

	// property
	public TM_MenuStyle a_eMenuType
	{
		// Setting the style does not refresh the bar; call ResetMenuStyle afterwards to apply it.
		set { this.m_eMenuType = value; }
		get { return this.m_eMenuType; }
	}

	public void ShowFamePoint(bool bActive)
	{
		// Gold and FamePoint share one spot: showing one hides the other. The values are then
		// rewritten, because ResetTopValue skips hidden slots.
		this.GetActiveOBJ(TM_MenuGameObjects.Gold).SetActive(!bActive);
		this.GetActiveOBJ(TM_MenuGameObjects.FamePoint).SetActive(bActive);
		this.ResetTopValue();
	}

	protected virtual GameObject GetNewObject(TM_MenuGameObjects eNewObject)
	{
		// Same bounds check as GetActiveOBJ, but on the new-icon array.
		if(null != this.m_vNewObjects && (int)eNewObject < this.m_vNewObjects.Length)
			return this.m_vNewObjects[(int)eNewObject];

		return null;
	}

	public void OnTryDuelRequest_PVE(TM_StageCtrl vStageCTRL)
	{
		TM_UserInformationCtrl vUserInformationCTRL = TM_UIBase.a_vCurrentUI.a_vUserInformationCtrl;
		if(null == vStageCTRL || null == vUserInformationCTRL)
			return;

		// The confirm button calls BattleRequest on the user information control by method name,
		// passing the stage control. The second button gets a one-element array that holds no
		// delegate.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_ask_battle_request"),
			new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[][] { new EventDelegate[]{ base.CreateEventDelegate(vUserInformationCTRL, "BattleRequest", vStageCTRL) }, new EventDelegate[1] },
			true);
	}

	public void OnTryDuelRequest_PVP(TM_StageCtrl vStageCTRL)
	{
		TM_UserInformationCtrl vUserInformationCTRL = TM_UIBase.a_vCurrentUI.a_vUserInformationCtrl;
		if(null == vStageCTRL || null == vUserInformationCTRL)
			return;

		// Confirm calls SendCS_RTDuel_Invite on this component by name, passing the target ID kept
		// by the user information control, so renaming that private method breaks the button. Only
		// the first button is given delegates.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_realtime_ask"),
			new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[][] { new EventDelegate[] { base.CreateEventDelegate(this, "SendCS_RTDuel_Invite", vUserInformationCTRL.a_lBackUpID) } },
			true);
	}

	private void SendCS_RTDuel_Invite(long lTargetID)
	{
		// A game room session is needed; without one, nothing is sent and no waiting box appears.
		TM_Session HOST = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if(null == HOST)
			return;

		HOST.SendCS_RTDUEL_INVITE_REQ(lTargetID);
		m_vRTDuelMessageBox = TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.NoneButton,
			Localization.Get("text_key_realtime_duel_waiting"), new string[] { "text_key_ui_ok" }, null, true);

		// The box's own timer is turned off, so the wait is driven by UpdateRTDuelInviteWatting
		// instead.
		TM_TimerCtrl vTimerCtrl = m_vRTDuelMessageBox.GetComponent<TM_TimerCtrl>();
		if(null != vTimerCtrl)
			vTimerCtrl.enabled = false;
		m_fRTDuelWaittingTime = 0.0f;

		TM_SquareUI vSquareUIBase = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if(null == vSquareUIBase)
			return;

		// The target is kept on the square UI so the timeout path in UpdateRTDuelInviteWatting can
		// answer it.
		vSquareUIBase.a_lRTDuelTartgetID = lTargetID;
	}

	public void UserInfoActionButtonEnable(bool bEnable,TM_DetailInfoUserActionType eBUTTON)
	{
		// Only values from ArenaInvite up to, but not including, Max are accepted. Each is used
		// directly as an index into m_vUserAction.
		if(TM_DetailInfoUserActionType.ArenaInvite > eBUTTON || TM_DetailInfoUserActionType.Max <= eBUTTON)
			return;

		this.m_vUserAction[(int)eBUTTON].SetActive(bEnable);
	}

	public void InsertRTDuel()
	{
		// Uses the same element 2 that SetUserAction skips.
		TM_StageCtrl vStageCtrl = this.m_vUserAction[2].GetComponent<TM_StageCtrl>();
		if(null == vStageCtrl)
			return;

		vStageCtrl.LoadScene();
	}

	public void CancelRTDuelMessage()
	{
		// Clearing the field stops the per-frame countdown. The accumulated time is left as it is
		// until the next send resets it.
		TM_UIBase.a_vCurrentUI.DestroyUI(m_vRTDuelMessageBox);
		m_vRTDuelMessageBox = null;
	}

	public bool GetRTDuelMessage()
	{
		// Returns false when no invite box exists; otherwise it reports the box's own active flag.
		if(null == m_vRTDuelMessageBox)
			return false;

		return m_vRTDuelMessageBox.activeSelf;
	}

	public Transform GetMailTransform()
	{
		// Returns null while the mail icon is hidden.
		GameObject vMailOBJ = GetActiveOBJ(TM_MenuGameObjects.Mail);
		if(vMailOBJ.activeSelf)
			return vMailOBJ.transform;

		return null;
	}

	public TM_CharacterCtrl a_vUserCtrl
	{
		// Write-only. For the detail-view styles to show a character, this must be set before
		// ResetMenuStyle or ResetCharInfo runs.
		set { this.m_vUserCtrl = value; }
	}

	public GameObject a_vRTDuelMessageBox
	{
		get { return this.m_vRTDuelMessageBox; }
	}

	public bool a_bPenaltyCheck
	{
		set { this.m_bPenaltyCheck = value; }
		get { return this.m_bPenaltyCheck; }
	}

	public GameObject a_vBuffUI
	{
		// Returns the BuffUI slot, which only the Lobby style activates.
		get { return GetActiveOBJ(TM_MenuGameObjects.BuffUI); }
	}
}
