/*
 * Collects the game's fixed values in one static class: prefab and material asset paths, numeric
 * IDs, limits and timings, JSON key names, scene names, and text keys for buttons and messages.
 * Nothing here holds state or runs logic, so there is no call order to respect. Every member
 * except two is a public const, whose value C# copies into each place that uses it, so changing
 * one means recompiling the code that reads it. The two exceptions, a_fDodgeDelay and
 * a_iDropRateMAX, are read-only static properties over private constants. Asset paths are
 * relative, start with Prefabs/ and carry no file extension.
 */
using UnityEngine;


public static class TM_Constant
{
    /// <summary>
    /// The in-game HUD prefabs live under Prefabs/UI/InGame. The joystick, the damage display and,
    /// further down, the gauges and speech bubble share this folder.
    /// </summary>
    public const string m_strGamePanelUI			= "Prefabs/UI/InGame/in_game_panel";
    public const string m_strJoystickUI				= "Prefabs/UI/InGame/in_game_stick";
    public const string m_strDamageFX				= "Prefabs/UI/InGame/in_game_damage";

    /// <summary>
    /// This path is under Prefabs/Base/UI/Common, not Prefabs/UI/Common like most popups. The
    /// message box, its is-yet-ready variant, the message control and the auto-update message share
    /// the Base folder, so moving assets between the two trees means editing these strings one by
    /// one.
    /// </summary>
    public const string m_strWaitUI					= "Prefabs/Base/UI/Common/popup_wait";

    /// <summary>
    /// Item widgets come in full, small and icon-only variants, each with its own path. The shop
    /// entry is a fourth, separate path.
    /// </summary>
    public const string m_strItemUI					= "Prefabs/UI/Common/ui_item";
    public const string m_strItemSmallUI			= "Prefabs/UI/Common/ui_item_small";
    public const string m_strItemIconUI				= "Prefabs/UI/Common/ui_item_icon";
    public const string m_strShopItemUI				= "Prefabs/UI/Common/ui_shop_item";

    public const string m_strFriendGetItemUI		= "Prefabs/UI/Common/ui_friend_getitem";

    /// <summary>
    /// The one-button and two-button popups are distinct paths, not one path with an option.
    /// </summary>
    public const string m_strOneButtonPopupUI		= "Prefabs/UI/Common/popup_onebutton";
    public const string m_strTwoButtonPopupUI		= "Prefabs/UI/Common/popup_twobutton";
    public const string m_strMessageBoxPopupUI		= "Prefabs/Base/UI/Common/popup_msgbox";
    public const string m_strMessageBoxPopupUI_IsYetReady = "Prefabs/Base/UI/Common/popup_msgbox_isyetready";
    public const string m_strEditBoxPopupUI			= "Prefabs/UI/Common/popup_editbox";
    /// <summary>
    /// The result window is the only entry in Prefabs/UI/Stage.
    /// </summary>
    public const string m_strResultUI				= "Prefabs/UI/Stage/result_window";
    public const string m_strLetterBoxListItemUI	= "Prefabs/UI/Common/ui_listitem_letter";
    public const string m_strSettingPopupUI			= "Prefabs/UI/Common/popup_setting";
    public const string m_strArchivePopupUI			= "Prefabs/UI/Common/popup_archive";
    public const string m_strMissionPopupUI			= "Prefabs/UI/Common/popup_mission";
    public const string m_strChallengeMissionPopupUI = "Prefabs/UI/Common/popup_mission_challenge";
    public const string m_strAttendPopupUI			= "Prefabs/UI/Common/popup_attend";
    public const string m_strMissionUI				= "Prefabs/UI/Common/ui_mission";
    public const string m_strMessageCtrlUI			= "Prefabs/Base/UI/Common/popup_Message_ctrl";

    /// <summary>
    /// The gauge, name-only label and speech bubble paths go back to the InGame folder used at the
    /// top of the class.
    /// </summary>
    public const string m_strDynamicGaugeBaseFX 	= "Prefabs/UI/InGame/in_game_dynamic_gauge_base";
	public const string m_strDynamicGaugeOnlynameFX = "Prefabs/UI/InGame/in_game_dynamic_only_name";
	public const string m_strSpeechBubbleFX			= "Prefabs/UI/InGame/in_game_speech_bubble";


    public const string m_strPassiveSkillUI			= "Prefabs/UI/Common/ui_listitem_passive";
    public const string m_strStatusItemUI           = "Prefabs/UI/Common/ui_item_status_item";
	public const string m_strSubjugateMapItem       = "Prefabs/UI/Common/ui_item_subjugate";
	public const string m_strChatPopupUI			= "Prefabs/UI/Common/popup_chat";

	public const string m_strFieldPlayerListItem    = "Prefabs/UI/Common/ui_item_field_playerlist";

	public const string m_strMaterialsBox			= "Prefabs/UI/Common/popup_materialsbox";
	public const string m_strMaterialItem			= "Prefabs/UI/Common/ui_material_item";
	public const string m_strMaterialItemSmall		= "Prefabs/UI/Common/ui_material_item_small";

	public const string m_strArenaRankingItem		= "Prefabs/UI/Common/ui_item_arena_rank";

	public const string m_strLevelupNotice			= "Prefabs/UI/Common/ui_warning_levelup_popup";
	public const string m_strInAppWebView			= "Prefabs/UI/Common/popup_inapp_webview";
	public const string m_strAutoUpdateMsg			= "Prefabs/Base/UI/Common/popup_autoupdate_msg";
	public const string m_strChannelPopupUI			= "Prefabs/UI/Common/popup_channel_list";
	public const string m_strChannelPopupITEM		= "Prefabs/UI/Common/ui_channel_item";

	public const string m_strTotalRankingPopupUI	= "Prefabs/UI/Common/popup_total_ranking";
	public const string m_strTotalRankingITEM		= "Prefabs/UI/Common/ui_item_total_ranking";

    /// <summary>
    /// This is the only path under Prefabs/Cutscene.
    /// </summary>
    public const string m_strBattleFieldCutScene	= "Prefabs/Cutscene/Cutscene_move_cam_battlefield_call";

	public const string m_strGuildSignUpStatePopupUI= "Prefabs/UI/Common/popup_guild_join_request";

    public const string m_strServerItemUI			= "Prefabs/UI/Common/ui_server_item";

    /// <summary>
    /// This points into Prefabs/Atlas/UI rather than a UI prefab folder, and it is the only path
    /// there.
    /// </summary>
    public const string m_strSkillGrayMtrl			= "Prefabs/Atlas/UI/skill_gray";

    public const string m_strSendItemToPlayerPopupUI = "Prefabs/UI/Common/popup_send_item_to_player";
    public const string m_strReceiveItemToPlayerpopupUI = "Prefabs/UI/Common/popup_receive_item_to_player";

    public const string m_strEntrancePopupUI         = "Prefabs/UI/Common/popup_entrance";

    public const string m_strMailPreviewPopupUI = "Prefabs/UI/Common/popup_mail_preview_msg";
    public const string m_strDebuffDisplayPopupUI = "Prefabs/UI/Common/popup_gold_debuff_display";
    public const string m_strBuffITEM = "Prefabs/UI/Common/ui_item_buff";
    public const string m_strShopResultItemUI = "Prefabs/UI/Common/popup_shop_result";

    public const string m_strUserItemInfo = "Prefabs/UI/Common/popup_item_rank_user_item";

    /// <summary>
    /// Names and values do not line up here. m_strContentsmove holds the popup_contents_move path,
    /// while m_strContentsMovePopupUI below holds the ui_contents_item path, so choose by value
    /// when wiring a screen.
    /// </summary>
    public const string m_strContentsmove = "Prefabs/UI/Common/popup_contents_move";

    public const string m_strSculptureExplanPopupUI = "Prefabs/UI/Common/popup_sculpture_explan";
    public const string m_strContentsMovePopupUI = "Prefabs/UI/Common/ui_contents_item";

    public const string m_strMysteryBoxPopupUI = "Prefabs/UI/Common/popup_mystery_box";

    public const string m_strItemDungeonSmall                       = "Prefabs/UI/Common/ui_item_dungeon_small";
    public const string m_strItemMaterialKaya						= "Prefabs/UI/Common/ui_material_item_kaya";

    public const string m_strRewardInfoPopupUI						= "Prefabs/UI/Common/popup_reward_info";

    public const string m_strChatItem = "Prefabs/UI/Common/ui_chat_item";

    public const string m_strContinuityResultInfoPopupUI = "Prefabs/UI/Common/popup_continuity_result_info";

    public const string m_strFriendItem = "Prefabs/UI/Common/ui_friend_item";

    public const string m_strKayaStageItem = "Prefabs/UI/Common/ui_kaya_stage_item";

    public const string m_strSelectAtlasScreenPopupUI = "Prefabs/UI/Common/popup_screen";

    public const string m_strSelectAtlasCategoryPopupUI = "Prefabs/UI/Common/popup_select_item_category";

    public const string m_strSelectAtlasItem = "Prefabs/UI/Common/ui_item_select_atlas";

    public const string m_strLetterBoxPopupUI = "Prefabs/UI/Common/popup_letterbox";

    public const string m_strFriendScreenPopupUI = "Prefabs/UI/Common/popup_friendscreen";

    public const string m_strShiftItem = "Prefabs/UI/Common/popup_shiftitem";

    public const string m_strTutorialbasePopupUI = "Prefabs/UI/Common/ui_tutorial_base";

    public const string m_strRaidFriendItem = "Prefabs/UI/Common/ui_raid_friend_item";

    public const string m_strChapterSelectItem = "Prefabs/UI/Common/ui_chapter_select_item";

    public const string m_strRaidDifficultyItem = "Prefabs/UI/Common/ui_item_raid_difficulty";
    public const string m_strRaidRewardItem = "Prefabs/UI/Common/ui_item_raid_reward";

    public const string m_strGuildInfoMgr = "Prefabs/UI/Common/popup_guild_info_mgr";

    public const string m_strSelectRankingTabPopupUI = "Prefabs/UI/Common/popup_select_ranking_tab";

    public const string m_strPlunderResultPopupUI = "Prefabs/UI/Common/popup_plunder_result";
    public const string m_strPlunderResultItem = "Prefabs/UI/Common/ui_item_plunder_result";

    /// <summary>
    /// The guild territory, plunder manager, present and notice paths are in Prefabs/UI/Guild. The
    /// guild info and join-request popups above stay in Prefabs/UI/Common. The area item and item2
    /// are two separate prefabs.
    /// </summary>
    public const string m_strGuildTerritoryAreaListItem = "Prefabs/UI/Guild/ui_guild_territory_area_item";
    public const string m_strGuildTerritoryAreaListItem2 = "Prefabs/UI/Guild/ui_guild_territory_area_item2";

    /// <summary>
    /// m_strPlunderMgrPopupUI resolves to popup_guild_war_mgr, and its ranking item resolves to
    /// ui_guild_info_set. The string values, not the constant names, decide which prefab is meant.
    /// </summary>
    public const string m_strPlunderMgrPopupUI = "Prefabs/UI/Guild/popup_guild_war_mgr";
    public const string m_strPlunderMgrRankingItem = "Prefabs/UI/Guild/ui_guild_info_set";

    public const string m_strPlunderPresentItem = "Prefabs/UI/Guild/ui_guild_plunder_present_item";

    public const string m_strGuildNoticeItem = "Prefabs/UI/Guild/ui_guild_notice_item";

    public const string m_strChemiPackagePopupUI = "Prefabs/UI/Common/popup_chemipackage_result";

    public const string m_strHallOfHnorItem = "Prefabs/UI/Common/ui_item_hall_of_honor";

    /// <summary>
    /// These six preparation popups are the only constants in Prefabs/UI/NPCMenu.
    /// </summary>
    public const string m_strSubjugateionPreparePopup = "Prefabs/UI/NPCMenu/subjugate_prepare_popup";
    public const string m_strBattlefieldPreparePopup = "Prefabs/UI/NPCMenu/battlefield_prepare_popup";
    public const string m_strDayDungeonPreparePopup = "Prefabs/UI/NPCMenu/day_dungeon_prepare_popup";
    public const string m_strKayaPreparePopup = "Prefabs/UI/NPCMenu/tower_of_kaya_prepare_popup";
    public const string m_strRaidPreparePopup = "Prefabs/UI/NPCMenu/raid_prepare_popup";
    public const string m_strArenaPreparePopup = "Prefabs/UI/NPCMenu/arena_prepare_popup";

    /// <summary>
    /// These IDs are only stored here; the class neither checks nor derives them.
    /// </summary>
    public const int  m_iReinforce					= 10500;
    public const int  m_iSkillUP					= 10700;
	public const int  m_iSuppression = 11200;
	public const int  m_iDaily						= 20300;
	public const int  m_iGuild						= 21200;
	public const int  m_iBattlefield				= 51200;
	public const int  m_iArenaMapID					= 31200;
	public const int  m_iRaid						= 30500;
	public const int  m_iTutorialStageID			= 10100;

	/// <summary>
	/// Four consecutive values, 3 through 6. Keep them distinct, since equal values would make two
	/// of these constants indistinguishable to any code that compares them.
	/// </summary>
	public const int m_iMessageActiveSkill			= 3;
	public const int m_iMessageLinkedSkill			= 4;
	public const int m_iMessagePassiveSkill			= 5;
	public const int m_iMessageInventory			= 6;




	/// <summary>
	/// Key names from here on are spelled exactly as written, spaces and capitals included, as in
	/// "Nick Name" and "Serial No".
	/// </summary>
	public const string m_strNickNameKEY			= "Nick Name";

	/// <summary>
	/// This key is lowercase "result", while m_strResultKEY below is "Result". They differ only in
	/// case, so a case-sensitive lookup treats them as separate keys.
	/// </summary>
	public const string m_strWWWResultKEY			= "result"; 															// Get WWW Result

	public const string m_strSerialKEY				= "Serial No";   														// Get Connect Account Serial No
	public const string m_strResultKEY				= "Result";  															// Get Result
    /// <summary>
    /// There are six numbered keys, table0 to table5, plus the unnumbered m_strTableKEY below.
    /// </summary>
    public const string m_strTable0KEY				= "table0";  															// Get table0
    public const string m_strTable1KEY				= "table1";  															// Get table1
    public const string m_strTable2KEY				= "table2";  															// Get table2
	public const string m_strTable3KEY				= "table3";  															// Get table3
	public const string m_strTable4KEY				= "table4";  															// Get table4
	public const string m_strTable5KEY				= "table5";  															// Get table5
	public const string m_strTableKEY				= "table";  															// Get table
	public const string m_strGameIPKEY				= "Game IP";															// Get Game IP
	public const string m_strPortKEY				= "Port";																// Get Port

	public const string m_strDataKEY				= "DATA";  																// Get DATA
    public const string m_strServerDateNowKEY       = "Now";																// Get ServerData Now

	/// <summary>
	/// Twenty-one short keys in descending order, from "v21" to "v2", ending with a bare "v"
	/// instead of a numbered entry. The class relates them to each other only by their names.
	/// </summary>
	public const string m_strV21					= "v21";
	public const string m_strV20					= "v20";
	public const string m_strV19					= "v19";
	public const string m_strV18					= "v18";
	public const string m_strV17					= "v17";
	public const string m_strV16					= "v16";
	public const string m_strV15					= "v15";
	public const string m_strV14					= "v14";
	public const string m_strV13					= "v13";
	public const string m_strV12					= "v12";
	public const string m_strV11					= "v11";
	public const string m_strV10					= "v10";
	public const string m_strV9						= "v9";
	public const string m_strV8						= "v8";
	public const string m_strV7						= "v7";
	public const string m_strV6						= "v6";
	public const string m_strV5						= "v5";
	public const string m_strV4						= "v4";
	public const string m_strV3						= "v3";
	public const string m_strV2						= "v2";
	public const string m_strV						= "v";

    /// <summary>
    /// The values are single words, "Assets" and "Scenes", with no slashes.
    /// </summary>
    public const string m_strAssetKEY				= "Assets";																// 에셋 번들 경로
    public const string m_strSceneKEY				= "Scenes";																// 씬 에셋 번들 경로

    /// <summary>
    /// Scene names are bare names without folders or extensions. The town scene is the only one
    /// without the ui_scene_ prefix.
    /// </summary>
    public const string m_strSceneChar				= "ui_scene_character";													// 캐릭터 창 씬 이름
    public const string m_strSceneTown				= "ui_castle_town01";													// 마을 씬 이름
    public const string m_strSceneInven				= "ui_scene_inventory";													// 인벤토리 씬 이름
    public const string m_strSceneShop				= "ui_scene_shop";														// 상점 씬 이름
    public const string m_strSceneStage				= "ui_scene_stage";														// 스테이지 씬 이름
    /// <summary>
    /// The two loading scenes, ui_scene_load_l and ui_scene_load, differ only by the _l suffix, so
    /// check which one a caller means.
    /// </summary>
    public const string m_strSceneLoad_l			= "ui_scene_load_l";													// 로딩 씬 이름
    public const string m_strSceneLoad				= "ui_scene_load";														// 로딩 씬 이름
    public const string m_strScenePatch				= "ui_scene_patch";														// 패치 씬 이름
    public const string m_strSceneStart				= "ui_scene_start";														// 시작 씬 이름
    public const string m_strSceneLogin				= "ui_scene_login";														// 로긴 씬 이름
    public const string m_strSceneGuild				= "ui_scene_guild";														// 길드 씬 이름

    /// <summary>
    /// Button entries hold text_key_ strings. Most use the text_key_ui_ prefix, but m_strUpdateBT
    /// uses text_key_goto_app_update.
    /// </summary>
    public const string m_strReconnectBT			= "text_key_ui_reconnect";      										// 다시 연결 버튼
    public const string m_strContinueBT				= "text_key_ui_continue";       										// 계속된 연결 버튼
    public const string m_strRetryBT				= "text_key_ui_popup_retry";    										// 재시도 연결 버튼
    public const string m_strGoogleBT				= "text_key_ui_google";         										// 구글 연결 버튼
    public const string m_strGuestBT				= "text_key_ui_guest";          										// 게스트 연결 버튼
    public const string m_strQuitBT					= "text_key_ui_quit";           										// 종료 연결 버튼
    public const string m_strSkipBT					= "text_key_ui_skip";           										// 넘기기 연결 버튼
    public const string m_strIgnoreBT				= "text_key_ui_ignore";         										// 무시하기 연결 버튼
    public const string m_strOKBT					= "text_key_ui_ok";             										// 확인 연결 버튼
    public const string m_strCancelBT				= "text_key_ui_cancel";         										// 취소 연결 버튼
    public const string m_strUpdateBT				= "text_key_goto_app_update";   										// 업데이트 연결 버튼
    public const string m_strDetailBT				= "text_key_ui_detail";         										// 세부사항 연결 버튼
    public const string m_strYesBT					= "text_key_ui_yes";            										// 예 연결 버튼
    public const string m_strNoBT					= "text_key_ui_no";             										// 아니오 연결 버튼
	/// <summary>
	/// The two feedback keys share the text_key_ui_feedback_ prefix and, unlike the entries above,
	/// have no trailing note.
	/// </summary>
	public const string m_strAfterWordsBT			= "text_key_ui_feedback_afterwards";
	public const string m_strDoNotBT				= "text_key_ui_feedback_donot";

    /// <summary>
    /// Most error keys use text_key_error_ and most notices use text_key_ui_. The tutorial,
    /// device-change, pause, app-mismatch and leave-game keys use neither prefix.
    /// </summary>
    public const string m_strCannotCancelTutorialMSG = "text_key_cannot_cancel_tutorial";   // 튜토리얼 중 취소 불가 메시지
    public const string m_strNetworkErrorMSG		= "text_key_error_net_closed";  										// 네트워크 오류 메시지
    public const string m_strConnectErrorMSG		= "text_key_error_connect";     										// 연결 오류 메시지
    public const string m_strServerClosedMSG		= "text_key_error_closed";      										// 서버 연결종료 메시지
    public const string m_strMaintenanceMSG			= "text_key_error_maintenance"; 										// 점검중 메시지
    public const string m_strDataNetworkMSG			= "text_key_ui_network_state2"; 										// 네트워크 상태 확인_MSG
    public const string m_strNoNetworkMSG			= "text_key_ui_network_state1"; 										// 네트워크 없음_MSG
    public const string m_strChangeDeviceMSG		= "text_key_change_device";     // 기기변경 유무
	public const string m_strChangeDeviceCautionMSG = "text_key_change_device_caution";     // 기기변경 경고문

    public const string m_strSyncErrorMSG			= "text_key_error_dbsync";      										// 동기화 오류 메시지
    public const string m_strNewNickNameMSG			= "text_key_ui_newid_msg";         										// 닉네임 만들기 메시지
    public const string m_strRetryNickNameMSG		= "text_key_ui_retry_nick_msg";         								// 닉네임 에러 메시지
    public const string m_strOnFilterNickNameMSG	= "text_key_ui_filter_nick_msg";         								// 닉네임 필터 메시지
    public const string m_strQuitGameMSG			= "text_key_ui_quit_game";      										// 종료 메시지
    public const string m_strPauseQuitMSG			= "text_key_pause_exit";        										// 전투 일시정지 시 종료 메시지
    public const string m_strConnectInstabilityMSG	= "text_key_error_connect_instability"; 								// 연결 불안정 메시지
    public const string m_strMismatchAppversionMSG	= "text_key_app_mismatch";        										// 앱버젼 불일치 메시지
    public const string m_strInvenFullMSG			= "text_key_error_inven_limit"; 										// 인벤토리 갯수 초과 메시지
    public const string m_strInvenFullMoveMSG		= "text_key_error_inven_full";  										// 인벤토리 초과 이동 불가 메시지
    public const string m_strLoginErrorMSG			= "text_key_ui_login_error";    										// 로긴 오류 메시지
    public const string m_strLogoutMSG				= "text_key_ui_logout_completed";										// 로그아웃 메시지
    public const string m_strDeleteAccountCheckMSG   = "text_key_confirm_leave_game";       // 게임 탈퇴 여부 체크 메시지
    public const string m_strLogoutCheckMSG			= "text_key_ui_logout_check";   										// 로그아웃 확인 메시지
    public const string m_strLogoutFaultMSG			= "text_key_ui_logout_faulted"; 										// 로그아웃 실패 메시지
    public const string m_strLogoutErrorMSG			= "text_key_ui_logout_error";   										// 로그아웃 오류 메시지
    public const string m_strAccountBreakMSG		= "text_key_ui_accountbreak_completed"; 										// 계정 공유 메시지
    public const string m_strCancelLoginMSG			= "text_key_ui_login_canceled"; 										// 로긴 취소 메시지
    public const string m_strLoginFaultMSG			= "text_key_ui_login_faulted";  											// 로긴 실패 메시지
    public const string m_strCancelAccBreakMSG		= "text_key_ui_accountbreak_canceled";  								// 계정 공유 취소 메시지
    public const string m_strAccBreakErrorMSG		= "text_key_ui_accountbreak_error"; 									// 계정 공유 오류 메시지
    public const string m_strAccBreakFaultMSG		= "text_key_ui_accountbreak_faulted";  									// 계정 공유 실패 메시지
    public const string m_strLoginMSG				= "text_key_ui_login_init";  											// 로긴 메시지
    public const string m_strGuestMSG				= "text_key_ui_login_guest";    										// 게스트 로긴 메시지
    public const string m_strRestorePurchaseSuccessMSG = "text_key_ui_purchase_restore_success";    // 구매 복원 성공    
    public const string m_strRestorePurchaseFailMSG = "text_key_ui_purchase_restore_fail";    // 구매 복원 실패    
    
    /// <summary>
    /// Although its name says URL, the value is a text_key_ string like the messages above, so this
    /// constant holds no address itself.
    /// </summary>
    public const string m_strMaintenanceURL			= "text_key_url_service_info_global";								// 서비스 점검 URL

    /// <summary>
    /// This is a method name held as a string. Renaming the target method does not update it, so
    /// any name-based call using it would no longer find the method.
    /// </summary>
    public const string m_strQuitApplicationFN		= "QuitApplication";													// 게임 종료 함수
    /// <summary>
    /// The delay constant stays private. Outside code reads 2.0 through this getter and cannot use
    /// the value in const expressions, case labels or attribute arguments.
    /// </summary>
    public static float a_fDodgeDelay				{ get { return m_fDodgeDelay; } }
    private const float m_fDodgeDelay				= 2.0f;

    /// <summary>
    /// Same pattern: 10000 is exposed only through the getter, and the private const cannot be
    /// referenced from outside the class.
    /// </summary>
    public static int a_iDropRateMAX				{ get { return m_iDropRateMAX; } }
    private const int m_iDropRateMAX				= 10000;

	public const int m_iMissionMaxStageID			= 40100;
	/// <summary>
	/// This is declared float but written as the int literal 10, which implicit conversion makes
	/// 10.0f. The same holds for m_fSaveMaxTime below.
	/// </summary>
	public const float m_fRevivalDefaultSec			= 10;

	/// <summary>
	/// Folded at compile time: 500 * 0.001f gives a float of about 0.5.
	/// </summary>
	public const float m_fWWW_RANGE					= 500 * 0.001f;

	public const int m_iRevivalDefaultCost			= 20;

	public const int m_iArenaBotMaximum				= 2;
	public const int m_iArenaUseBotDataIndex		= 1;

	public const int m_iArenaMaximumKey				= 5;
	public const int m_iDayliMaximumKey				= 1;
    public const int m_iRaidMaximumKey              = 3;
    public const int m_iKayaMaximumKey              = 3;

    public const int m_iBattlefieldTeamMaximum      = 4;
    public const int m_iSubjugateMaximum            = 15;
    public const int m_iPlunderMaximum              = 10;
    public const int m_iLobbyMaximum                = 30;

	/// <summary>
	/// This fits in an int, but int multiplication with it overflows once the other factor reaches
	/// 2148. 2147 * 1000000 is 2147000000, under int.MaxValue 2147483647, while 2148 * 1000000 is
	/// not. Widen to long before scaling.
	/// </summary>
	public const int m_iMillion						= 1000000;
	public const int m_iMissionTimerLimit			= 5;

	public const int m_iSceneUnitID					= 20001;
	/// <summary>
	/// At 10030100 this ID is far larger than the five-digit IDs above, but still well inside int
	/// range.
	/// </summary>
	public const int m_iRTDuelStageID				= 10030100;

	public const int m_iMaxChapterStageCount		= 12;

	public const int m_iMONTHLY_PACKAGE_ID			= 6001;
	public const int m_iCONSUMER_PACKAGE_ID			= 6711;
	public const int m_iCONSUMER_PACKAGE_BUFF_ID	= 6714;
    public const int m_iDEMAGE_BUFF_ID              = 400001;

	/// <summary>
	/// Because this is 10 to the fifth, division and remainder by it split a value at its fifth
	/// decimal digit: 3100007 / 100000 is 31 and 3100007 % 100000 is 7.
	/// </summary>
	public const int MODULAR_CHANNEL_NUM			= 100000; //100000으로 안나누면 31번째 채널부터는 앞에 숫자가 붙어서 인식된다
	public const int m_iMysteryBoxFreeID			= 301001;
	public const int m_iMysteryBoxOdinID			= 301002;

	public const int m_iFeedbackShowStage			= 30700;
	public const int m_iFeedbackAfterWardsTime		= 10800;

	/// <summary>
	/// 1440 * 60 folds to 86400 at compile time, the number of seconds in 1440 minutes.
	/// </summary>
	public const int m_iOneday						= 1440 * 60;

	public const int m_iSaveChatCount				= 45;
	public const float m_fSaveMaxTime				= 60;

    /// <summary>
    /// 3 * 60 folds to 180.0f.
    /// </summary>
    public const float m_fRefreshBannerTime			= 3 * 60;

    /// <summary>
    /// Unlike the *BT entries, these two values lack the text_key_ prefix and are plain
    /// identifiers.
    /// </summary>
    public const string m_strBtnHome                = "btn_home";
	public const string m_strBtnBack				= "btn_back";
}
