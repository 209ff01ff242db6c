/*
 * Binds one mission record to a row of NGUI widgets and handles that row's buttons and reward
 * flow. Assigning a_vMission runs ResetMISSION, which redraws the category icon, texts, remaining
 * time, progress, reward icon and value, and the button states. It also caches the reward name
 * key, icon key and count for ShowRewardPopup. ReceiveReward clears the shared static a_vLIST and
 * starts the account controller's reward coroutine with this row. OnAPI_MISSION_GETREWARD_COMPLETE
 * takes the updated mission, redraws the row and pushes follow-up progress to TM_MissionMGR.
 * GetRewardResultMessageBox, ResetUI and ShowRewardPopup all read m_vMission, so a mission must be
 * assigned before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("TMComponent/Mission Ctrl")]
public class TM_MissionCtrl : TM_SimpleComp
{
	#region inspector
	[SerializeField]
	protected UISprite m_vCategoryIMG; // mission category
	[SerializeField]
	protected UILocalize m_vTitle; // mission title
	[SerializeField]
	protected UILocalize m_vContents; // mission content
	[SerializeField]
	protected UILabel m_vRemain; // mission remain time
	[SerializeField]
	protected UILabel m_vAttendDay; // attend day text
	[SerializeField]
	protected UILabel m_vAdvLoopTitle; // advloop title
	[SerializeField]
	protected UILabel m_vProgress; // progress value
	[SerializeField]
	protected TM_GaugeCtrl m_vProgressBar; // progress bar
	[SerializeField]
	protected UISprite[] m_vRewardIMG; // reward icon sprite
	[SerializeField]
	protected UILabel m_vRewardVALUE; // reward value
	[SerializeField]
	protected GameObject m_vMoveBTN; // move btn
	[SerializeField]
	protected GameObject m_vReceiveBTN; // receive btn
	[SerializeField]
	protected GameObject m_vCompleteBTN; // complete btn
	[SerializeField]
	protected GameObject m_vQuestionIMG; // question btn
	[SerializeField]
	protected GameObject m_vTodayIMG; // today btn
	[SerializeField]
	protected Collider2D[] m_vCollider;
	[SerializeField]
	protected UILocalize m_vButtonLocalize;
	#endregion inspector
	
	#region data
	protected TM_MissionBase m_vMission;
	/// <summary>
	/// The setter does not store the value directly. It goes through ResetMISSION, which ignores a
	/// null mission or one without mission data, so the row keeps its previous mission.
	/// </summary>
	public TM_MissionBase a_vMission {
		get {
			return m_vMission;
		}
		set {
			ResetMISSION (value);
		}
	}
	/// <summary>
	/// The owning list panel, set through SetMissionInfoCtrl. ResetUI uses it to rebuild the scroll
	/// view, refresh challenge info and reach the next attend row; each of those steps is skipped
	/// while it is unset.
	/// </summary>
	protected TM_MissionInfoCtrl m_vCtrl;
	
	/// <summary>
	/// Values double as indices into m_vRewardIMG; count means no atlas was chosen.
	/// </summary>
	protected enum TM_RewardAtlasType
	{
		reward_interface = 0,
		reward_element,
		reward_item,
		
		count,
	}
	
	/// <summary>
	/// Static, so every row shares one list of item ids. ReceiveReward clears it before a request,
	/// and GetRewardResultMessageBox later looks up only its first entry's name through the account
	/// controller.
	/// </summary>
	public static List<long> a_vLIST = new List<long>();
	
	/// <summary>
	/// These three cached values feed ShowRewardPopup and are only written by ResetMISSION. A
	/// reward type that no switch case sets, or an item reward with no matching shop entry, leaves
	/// the name and icon keys from the previously shown mission.
	/// </summary>
	protected int m_iRewardCount;
	protected string m_strRewardNameKey = string.Empty;
	protected string m_strRewardIconKey = string.Empty;
	/// <summary>
	/// Element sprite names indexed by a_iRewardGroupID for halcon rewards, so only group ids 0 to
	/// 4 get an icon.
	/// </summary>
	protected static string[] m_strElementIconName = { "It@Element_Stone_Red", "It@Element_Stone_Gray", "It@Element_Stone_Blue", "It@Element_Stone_Green", "It@Element_Stone_Puple" };
	
	/// <summary>
	/// Localization format keys read by GetRewardResultMessageBox; the item keys take a name and
	/// then a count.
	/// </summary>
	public const string m_strGoldMSG = "text_key_ui_format_accpet_gold";
	public const string m_strOdinMSG = "text_key_ui_format_accpet_odin";
	public const string m_strLifeMSG = "text_key_ui_format_accpet_life";
	public const string m_strFriendshipMSG = "text_key_ui_format_accpet_friendship";
	public const string m_strItemMSG = "text_key_ui_format_accpet_item";
	public const string m_strMultiItemMSG = "text_key_ui_format_accpet_item_multi";
	
	public const string m_strSuppress = "text_key_ui_suppress";
	public const string m_strExpboost = "text_key_ui_exp_boost";
	public const string m_strGoldboost = "text_key_ui_gold_boost";
	public const string m_strItemboost = "text_key_ui_item_boost";
	#endregion data
	
	//-------------------------------------------------- method
	#region method
	public void SetMissionInfoCtrl (TM_MissionInfoCtrl vCtrl)
	{
		m_vCtrl = vCtrl;
	}
	
	protected void ResetMISSION (TM_MissionBase vMISSION)
	{
		// Returning early leaves every widget still showing the previously bound mission.
		if (vMISSION == null || vMISSION.a_vMissionData == null) {
			return;
		}
		
		m_vMission = vMISSION;
		
		if (m_vCategoryIMG) {
			string strName = string.Empty;
			
			// Groups categories into four sprite names. A category not listed leaves strName
			// empty, which clears the sprite.
			switch (vMISSION.a_vProgressCondition.a_vConditionData.a_eCategory) {
			case TM_MissionCategoryType.adventure:
			case TM_MissionCategoryType.daydungeon:
			case TM_MissionCategoryType.kaya:
			case TM_MissionCategoryType.raid:
			case TM_MissionCategoryType.satan:
			case TM_MissionCategoryType.grow_char:
			case TM_MissionCategoryType.mission:
				strName = "mission_01";
				break;
				
			case TM_MissionCategoryType.earn_gold:
			case TM_MissionCategoryType.earn_halcon:
			case TM_MissionCategoryType.earn_gear:
			case TM_MissionCategoryType.grow_gear:
			case TM_MissionCategoryType.shop:
				strName = "mission_02";
				break;
			case TM_MissionCategoryType.arena:
			case TM_MissionCategoryType.suppresion:
			case TM_MissionCategoryType.warzone:
				strName = "mission_03";
				break;
				
			case TM_MissionCategoryType.social:
			case TM_MissionCategoryType.guild:
				strName = "mission_04";
				break;
			}
			
			m_vCategoryIMG.spriteName = strName;
		}
		
		// Inactive labels are not relocalized here, so they keep their old key until the row is
		// redrawn while they are active.
		if (m_vTitle && m_vTitle.gameObject.activeInHierarchy) {
			ResetLocalizeKEY (m_vTitle, vMISSION.a_vMissionData.a_strTitleKey);
		}
		
		if (m_vContents && m_vContents.gameObject.activeInHierarchy) {
			ResetLocalizeKEY (m_vContents, vMISSION.a_vMissionData.a_strContentsKey);
		}
		
		// Deadline is the creation tick plus 1, 7 or 28 days for daily, weekly and monthly
		// missions; any other type adds 0 days. For example, a weekly mission with 2 days, 3 hours
		// and 15 minutes left shows the three localized parts. A zero part becomes an empty
		// string, but its separating space stays.
		if (m_vRemain) {
			int iDays = 0;
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.daily) {
				iDays = 1;
			}
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.weekly) {
				iDays = 7;
			}
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.monthly) {
				iDays = 28;
			}
			
			// a_lCreateTick is read as DateTime ticks and compared against the server clock, not
			// the device clock.
			DateTime vServer = new DateTime(m_vMission.a_lCreateTick).AddDays(iDays);
			TimeSpan vRemain = vServer - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
			string strDays 		= vRemain.Days > 0 ? string.Format(Localization.Get("text_key_days"), vRemain.Days) : string.Empty;
			string strHours 	= vRemain.Hours > 0 ? string.Format(Localization.Get("text_key_hours"), vRemain.Hours) : string.Empty;
			string strMinutes 	= vRemain.Minutes > 0 ? string.Format(Localization.Get("text_key_minutes"), vRemain.Minutes) : string.Empty;
			m_vRemain.text = strDays + " " + strHours + " " + strMinutes;
			
			// Under one minute in total, including a deadline already passed (negative span), the
			// built text is replaced by the single under-a-minute string.
			if (vRemain.TotalMinutes < 1) {
				m_vRemain.text = Localization.Get("text_key_minute_under");
			}
		}
		
		if (m_vAttendDay) {
			// Shows the last two digits of the id; for example, id 10215 displays "15".
			m_vAttendDay.text = (vMISSION.a_vMissionData.a_iID % 100).ToString();
		}
		
		if (m_vProgress) {
			// The progress label's parent is shown first and hidden in the else branch when the
			// condition is absent or does not track progress.
			m_vProgress.gameObject.transform.parent.gameObject.SetActive(true);
			
			if (m_vMission.a_vProgressCondition != null && m_vMission.a_vProgressCondition.a_vConditionData.a_bProgress) {
				m_vProgress.text = m_vMission.a_iProgressValue + " / " + m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount;
				
				// Advloop missions past their goal display goal / goal instead of the raw count.
				// They also fill the adv-loop title with the current chapter id and the goal
				// count.
				if (vMISSION.a_vMissionData.a_eMissionType == TM_MissionType.advloop && m_vMission.a_iProgressValue > m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount) {
					m_vProgress.text = m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount + " / " + m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount;
					ResetFormatKEY(m_vAdvLoopTitle, "text_key_ui_explore_mission_content", TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iChapterID, m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount);
				}
				
				// Challenge-complete conditions show the challenge index out of a fixed 7 instead
				// of the mission's own counter.
				if (vMISSION.a_vMissionData.a_eMissionType == TM_MissionType.challenge && m_vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.challenge_complete) {
					m_vProgress.text = TM_MissionMGR.a_inst.a_iChallengeIndex + " / " + 7;
				}
				// progress bar
				if (m_vProgressBar) {
					// Float division without clamping, e.g. 3 of 10 gives 0.3, and a count above
					// the goal gives more than 1.
					float fPercent = ((float)m_vMission.a_iProgressValue / (float)m_vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount);
					
					if (vMISSION.a_vMissionData.a_eMissionType == TM_MissionType.challenge && m_vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.challenge_complete) {
						// The bar uses index minus one, so index 4 gives 3/7 ≈ 0.43 while the
						// label reads 4 / 7.
						fPercent = (float)(TM_MissionMGR.a_inst.a_iChallengeIndex - 1) / (float)7;
					}
					m_vProgressBar.InitValue(fPercent);
				}
			} else {
				m_vProgress.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}
		
		string strSprite = string.Empty;
		// count stands for no resource. It stays unchanged for item and halcon_random rewards, so
		// the resource lookup below does not override their sprite.
		TM_ResourceType eResource = TM_ResourceType.count;
		
		switch (m_vMission.a_vMissionData.a_eRewardType) {
		case TM_MissionRewardType.gold:
			eResource = TM_ResourceType.gold;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.gold);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.gold);
			break;
			
		case TM_MissionRewardType.cash:
			eResource = TM_ResourceType.odin;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.odin);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.odin);
			break;
			
		case TM_MissionRewardType.advpoint:
			eResource = TM_ResourceType.adv_point;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.adv_point);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.adv_point);
			break;
			
		case TM_MissionRewardType.potion:
			eResource = TM_ResourceType.hp_potion;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.hp_potion);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.hp_potion);
			break;
			
		case TM_MissionRewardType.suppress:
			eResource = TM_ResourceType.suppress_boost;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.suppress_boost);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.suppress_boost);
			break;
			
		case TM_MissionRewardType.item:
		case TM_MissionRewardType.halcon_random:
			// Scans archive-mail shop entries for one whose gamble group equals the reward group.
			// If several match, the last one wins.
			if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.archive_mail)) {
				List<TM_ShopBase> listBase = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.archive_mail];
				if (listBase != null) {
					for (int iFor = 0; iFor < listBase.Count; iFor++) {
						if (listBase[iFor] != null && listBase[iFor].a_vShopData != null && listBase[iFor].a_vShopData.a_iGambleGroupID == m_vMission.a_vMissionData.a_iRewardGroupID) {
							strSprite = listBase[iFor].a_vShopData.a_strIcon;
							m_strRewardNameKey = listBase[iFor].a_vShopData.a_strName;
							m_strRewardIconKey = listBase[iFor].a_vShopData.a_strIcon;
						}
					}
				}
			}
			
			// When an item group chart row exists for the reward group, its icon sprite replaces
			// the shop icon as the displayed sprite. The cached icon key still comes from the shop
			// entry.
			TM_ItemGroupData groupData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, m_vMission.a_vMissionData.a_iRewardGroupID);
			
			if (groupData != null) {
				strSprite = groupData.a_strIconSprite;
			}
			
			break;
			
		case TM_MissionRewardType.halcon:
			// The resource is found by offsetting from fire_halcon by the group id, so the halcon
			// resources must be declared in the same order as the group ids.
			eResource = (TM_ResourceType)((int)TM_ResourceType.fire_halcon + m_vMission.a_vMissionData.a_iRewardGroupID);
			
			if (m_vMission.a_vMissionData.a_iRewardGroupID < m_strElementIconName.Length) {
				strSprite = m_strElementIconName[m_vMission.a_vMissionData.a_iRewardGroupID];
				m_strRewardNameKey = TM_ResourceData.GetNameKeyData(eResource);
				m_strRewardIconKey = strSprite;
			}
			break;
			
		case TM_MissionRewardType.expboost:
			eResource = TM_ResourceType.exp_boost;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.exp_boost);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.exp_boost);
			break;
			
		case TM_MissionRewardType.goldboost:
			eResource = TM_ResourceType.gold_boost;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.gold_boost);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.gold_boost);
			break;
			
		case TM_MissionRewardType.itemboost:
			eResource = TM_ResourceType.item_boost;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.item_boost);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.item_boost);
			break;
			
		case TM_MissionRewardType.famepoint:
			eResource = TM_ResourceType.fame;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.fame);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.fame);
			break;
			
		case TM_MissionRewardType.mysterykey:
			eResource = TM_ResourceType.mysterybox_key;
			m_strRewardNameKey = TM_ResourceData.GetNameKeyData(TM_ResourceType.mysterybox_key);
			m_strRewardIconKey = TM_ResourceData.GetIconKeyData(TM_ResourceType.mysterybox_key);
			break;
		}
		
		m_iRewardCount = m_vMission.a_iRewardValue;
		
		// When resource data exists for the chosen resource, its icon key overrides any sprite
		// picked in the switch.
		TM_ResourceData retData = TM_ResourceData.GetData(eResource);
		if (retData != null) {
			strSprite = retData.a_strIconKey;
		}
		
		// An empty sprite name leaves all three reward sprites in whatever state the previous
		// mission left them.
		if (string.IsNullOrEmpty(strSprite) == false && m_vRewardIMG.Length >= 3) {
			TM_RewardAtlasType eRewardIconType = TM_RewardAtlasType.count;
			
			if (m_vMission.a_vMissionData.a_eRewardType == TM_MissionRewardType.halcon) {
				eRewardIconType = TM_RewardAtlasType.reward_element;
			}
			else if (m_vMission.a_vMissionData.a_eRewardType == TM_MissionRewardType.item || m_vMission.a_vMissionData.a_eRewardType == TM_MissionRewardType.halcon_random) {
				eRewardIconType = TM_RewardAtlasType.reward_item;
			}
			else {
				eRewardIconType = TM_RewardAtlasType.reward_interface;
			}
			
			// Exactly the sprite whose index equals the chosen atlas type is shown and given the
			// name; the other two are hidden.
			for (int iFor = 0; iFor < 3; ++iFor) {
				if (eRewardIconType == (TM_RewardAtlasType)iFor) {
					m_vRewardIMG[iFor].gameObject.SetActive(true);
					m_vRewardIMG[iFor].spriteName = strSprite;
				} else {
					m_vRewardIMG[iFor].gameObject.SetActive(false);
				}
			}
		}
		
		if (m_vRewardVALUE) {
			if ((int)m_vMission.a_vMissionData.a_eRewardType == (int)TM_MissionRewardType.gold) {
				// Gold of 100000 or more is shown through the unit format with the value divided
				// by 1000 (integer division), e.g. 250000 passes 250. Smaller gold uses the plain
				// value format, and every other reward type passes through InsertComma.
				if (m_vMission.a_iRewardValue >= 100000) {
					ResetFormatKEY(m_vRewardVALUE, "text_key_format_damge_unit", m_vMission.a_iRewardValue / 1000);
				} else {
					ResetFormatKEY(m_vRewardVALUE, "text_key_ui_format_val", m_vMission.a_iRewardValue);
				}
			} else {
				m_vRewardVALUE.text = InsertComma (m_vMission.a_iRewardValue.ToString());
			}
		}
		
		// For item rewards the count text is replaced by the localized reward name up to its first
		// space. For example, "Potion Box" becomes "Potion", and a name with no space is shown
		// whole.
		if (m_vMission.a_vMissionData.a_eRewardType == TM_MissionRewardType.item) {
			if (m_vRewardVALUE && string.IsNullOrEmpty(m_strRewardNameKey) == false) {
				string strResData = Localization.Get(m_strRewardNameKey);
				int iSpace = strResData.IndexOf(" ");
				string strPriefix = iSpace >= 0 ? strResData.Substring(0, iSpace) : strResData;
				m_vRewardVALUE.text = strPriefix;
			}
		}
		
		if (m_vMoveBTN) {
			// Move is shown while the mission is neither complete nor rewarded, or whenever the
			// link reward is still pending. Receive needs complete, not rewarded and link
			// rewarded. The two therefore never show together.
			m_vMoveBTN.SetActive (((m_vMission.a_bComplete == false && m_vMission.a_bRewarded == false) || m_vMission.a_bLinkRewarded == false) ? true : false);
		}
		
		if (m_vReceiveBTN) {
			m_vReceiveBTN.SetActive (m_vMission.a_bComplete == true && m_vMission.a_bRewarded == false && m_vMission.a_bLinkRewarded == true ? true : false);
		}
		
		if (m_vCompleteBTN) {
			// Shows the complete button without its scale tween.
			if (vMISSION.a_vMissionData.a_eMissionType == TM_MissionType.attend) { // 출석부 미션일 경우
				if (m_vMission.a_bComplete && m_vMission.a_bRewarded) {
					EnableCompleteBTN();
				} else {
					m_vCompleteBTN.SetActive(false);
				}
			} else {
				m_vCompleteBTN.SetActive (m_vMission.a_bComplete && m_vMission.a_bRewarded ? true : false);
			}
		}
		
		if (m_vQuestionIMG) {
			// The question image marks a challenge whose id is beyond the last reached challenge
			// id. When it is shown, the button reads lock, the move sprite turns dark and all
			// colliders are disabled.
			m_vQuestionIMG.SetActive(TM_MissionMGR.a_inst.a_iLastChallegeMissionID < m_vMission.a_vMissionData.a_iID ? true : false);
			
			ResetLocalizeKEY(m_vButtonLocalize, m_vQuestionIMG.activeSelf ? "text_key_ui_button_lock" : "text_key_ui_button_enter");
			UILabel vLabel = m_vButtonLocalize.GetComponent<UILabel>();
			// The label color is only changed while locked; unlocking here does not restore it to
			// white.
			if (vLabel != null && m_vQuestionIMG.activeSelf) {
				vLabel.color = (m_vQuestionIMG.activeSelf ? new Color32(152, 152, 152, 255) : new Color32(255, 255, 255, 255));
			}
			UISprite vSprite = m_vMoveBTN.GetComponent<UISprite>();
			if (vSprite != null) {
				vSprite.color = (m_vQuestionIMG.activeSelf ? new Color32(44, 49, 41, 255) : new Color32(255, 160, 0, 255));
			}
			for (int iFor = 0; iFor < m_vCollider.Length; ++iFor) {
				m_vCollider[iFor].enabled = m_vQuestionIMG.activeSelf ? false : true;
			}
		}
		
		if (m_vTodayIMG) {
			// Always hidden on redraw, so EnableTodayIMG must be called after the mission is
			// assigned.
			m_vTodayIMG.SetActive(false);
		}
	}
	
	/// <summary>
	/// Activates the complete button with its scale tween stopped; EnableCompleteBTNTween below
	/// does the same with the tween running.
	/// </summary>
	public void EnableCompleteBTN()
	{
		if (m_vCompleteBTN) {
			m_vCompleteBTN.SetActive(true);
			if (m_vCompleteBTN.GetComponent<TweenScale>()) {
				m_vCompleteBTN.GetComponent<TweenScale>().enabled = false;
			}
		}
	}
	
	public void EnableCompleteBTNTween()
	{
		if (m_vCompleteBTN) {
			m_vCompleteBTN.SetActive(true);
			if (m_vCompleteBTN.GetComponent<TweenScale>()) {
				m_vCompleteBTN.GetComponent<TweenScale>().enabled = true;
			}
		}
	}
	
	public GameObject a_vCompleteBTN
	{
		get { return m_vCompleteBTN; }
	}
	
	public void EnableTodayIMG()
	{
		if (m_vTodayIMG) {
			m_vTodayIMG.SetActive(true);
		}
	}
	
	//--------------------------------------------------
	
	public void OnMoveButtonClick (GameObject vObj)
	{
		if (vObj == null) {
			return;
		}
		
		// The mission is read from the clicked object's own TM_MissionCtrl, not from this row.
		if (vObj.GetComponent<TM_MissionCtrl> () == null) {
			return;
		}
		
		TM_MissionBase vMission = vObj.GetComponent<TM_MissionCtrl> ().a_vMission;
		
		if (vMission != null) {
			string strScene = string.Empty;
			
			// Maps the category to a destination scene. Social, guild, mission and satan set
			// nothing, so the click does nothing for them.
			switch (vMission.a_vProgressCondition.a_vConditionData.a_eCategory) {
			case TM_MissionCategoryType.adventure:
			case TM_MissionCategoryType.earn_gear:
				strScene = "ui_scene_stage";
				break;
				
			case TM_MissionCategoryType.daydungeon:
			case TM_MissionCategoryType.arena:
			case TM_MissionCategoryType.suppresion:
			case TM_MissionCategoryType.warzone:
			case TM_MissionCategoryType.kaya:
			case TM_MissionCategoryType.raid:
			case TM_MissionCategoryType.earn_gold:
			case TM_MissionCategoryType.earn_halcon:
			case TM_MissionCategoryType.grow_char:
				
				// Records the category on the account controller as the pending mission direction.
				// In the square UI the NPC is moved there and the mission panel is destroyed.
				// Elsewhere the town scene is loaded instead.
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect = vMission.a_vProgressCondition.a_vConditionData.a_eCategory;
				
				TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
				if (vSquareUI != null) {
					vSquareUI.InitMissionMoveNPC(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect);
					if (vSquareUI.a_vMissionCTRL != null) {
						TM_UIBase.a_vCurrentUI.DestroyUI (vSquareUI.a_vMissionCTRL.gameObject);
					}
				} else {
					strScene = "ui_castle_town01";
				}
				break;
				
			case TM_MissionCategoryType.grow_gear:
				strScene = "ui_scene_inventory";
				break;
				
			case TM_MissionCategoryType.shop:
				strScene = "ui_scene_shop";
				break;
				
			case TM_MissionCategoryType.social:
				break;
				
			case TM_MissionCategoryType.guild:
				break;
				
			case TM_MissionCategoryType.mission:
				break;
				
			case TM_MissionCategoryType.satan:
				break;
			}
			
			if (string.IsNullOrEmpty (strScene) == false) {
				// Loads with no callbacks and zero position and rotation vectors.
				TM_ResMGR.a_inst.LoadScene (strScene, null, null, Vector3.zero, Vector3.zero);
			}
		}
	}
	
	public void OnReceiveButtonClick (GameObject vObj)
	{
		ReceiveReward();
	}
	
	public void ReceiveReward ()
	{
		// Clears the shared list before the request so GetRewardResultMessageBox reads only what
		// this request adds.
		a_vLIST.Clear ();
		StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSION_GETREWARD (this));
	}
	
	public void OnAPI_MISSION_GETREWARD_COMPLETE (TM_MissionBase vMISSION)
	{		
		// Assigning through the property redraws the row with the state the API returned.
		a_vMission = vMISSION;
		
		RewardProgress ();
	}
	
	private void RewardProgress()
	{
		if (m_vMission != null) {
			// Depends on enum order: monthly and every later mission type stop here unless
			// complete.
			if (m_vMission.a_vMissionData.a_eMissionType >= TM_MissionType.monthly && m_vMission.a_bComplete == false) {
				return;
			}
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.daily) {
				TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.dailymission_complete, 1);
			}
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.weekly) {
				TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.weeklymission_complete, 1);
			}
			
			if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.challenge) {
				// When the next challenge mission sits at index 7, challenge_complete is credited
				// with the current chapter plus one.
				TM_MissionBase vNextMission = TM_MissionMGR.a_inst.GetNextMission (TM_MissionType.challenge, m_vMission.a_vMissionData.a_iID);
				if (vNextMission != null) {
					int iNextIndex = TM_MissionMGR.a_inst.GetChallengeIndex (vNextMission.a_vMissionData.a_iID);
					if (iNextIndex == 7) {
						TM_MissionMGR.a_inst.AddMissionValue (TM_MissionConditionType.challenge_complete, TM_MissionMGR.a_inst.a_iChallengeChapter + 1);
					}
				}
			}
			
			// Runs after the counters above so the manager sees the added values.
			TM_MissionMGR.a_inst.ProgressMission ();
		}
	}
	
	public void GetRewardResultMessageBox()
	{
		string strMSG = string.Empty;
		
		// Builds the localized result text for the current reward type. A type without a case
		// leaves the message empty.
		switch(m_vMission.a_vMissionData.a_eRewardType)
		{
		case TM_MissionRewardType.gold:
			strMSG = string.Format(Localization.Get(m_strGoldMSG), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.cash:
			strMSG = string.Format(Localization.Get(m_strOdinMSG), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.advpoint:
			strMSG = string.Format(Localization.Get(m_strLifeMSG), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.potion :
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get("text_key_hp_potion"), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.suppress :
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get(m_strSuppress), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.item:
			string strItem = string.Empty;
			// Only the first entry of a_vLIST supplies the item name; later entries are looked up
			// but ignored.
			for (int iFor = 0; iFor < TM_MissionCtrl.a_vLIST.Count; ++iFor) {
				TM_ItemBase vItem = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(TM_MissionCtrl.a_vLIST[iFor]);
				if (vItem != null && iFor == 0) {
					strItem = Localization.Get(vItem.a_vItemData.a_strNameKey);
				}
			}
			// With more than one item, the multi format receives the name and the count minus one;
			// for example, 3 items pass the name and 2.
			if (m_vMission.a_iRewardValue > 1) {
				strMSG = string.Format(Localization.Get(m_strMultiItemMSG), strItem, m_vMission.a_iRewardValue - 1);
			} else {
				strMSG = string.Format(Localization.Get(m_strItemMSG), strItem, m_vMission.a_iRewardValue);
			}
			
			// In the inventory UI the message box is deferred as a delegate handed to
			// InitInventoryType, and the direct call below is skipped.
			TM_InventoryUI vInventorytUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
			if (vInventorytUI) {
				vInventorytUI.InitInventoryType(CreateEventDelegate(this, "OnGetRewardResultMessageBox", strMSG));
				return;
			}
			break;
			
		case TM_MissionRewardType.halcon:
			// Name is built as localized element name, a space, the element word, then the halcon
			// word.
			string strItem1 = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)m_vMission.a_vMissionData.a_iRewardGroupID)) + " " + Localization.Get("text_key_ui_element");
			strItem1 += Localization.Get("text_key_ui_resource_halcon");
			strMSG = string.Format(Localization.Get(m_strItemMSG), strItem1, m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.famepoint:
			strMSG = string.Format(Localization.Get("text_key_ui_format_accpet_reputation"), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.halcon_random:
			// The shown count is the matching shop entry's a_iCountMAX, not the mission's reward
			// value. With no matching entry the message stays empty.
			if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.archive_mail)) {
				List<TM_ShopBase> listBase = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.archive_mail];
				if (listBase != null) {
					for (int iFor = 0; iFor < listBase.Count; iFor++) {
						if (listBase[iFor] != null && listBase[iFor].a_vShopData != null && listBase[iFor].a_vShopData.a_iGambleGroupID == m_vMission.a_vMissionData.a_iRewardGroupID) {
							string strItem2 = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)m_vMission.a_vMissionData.a_iRewardGroupID)) + " " + Localization.Get("text_key_ui_element");
							strItem2 += Localization.Get("text_key_ui_resource_halcon");
							strMSG = string.Format(Localization.Get(m_strItemMSG), strItem2, listBase[iFor].a_vShopData.a_iCountMAX);
						}
					}
				}
			}
			
			break;
			
		case TM_MissionRewardType.expboost:
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get(m_strExpboost), m_vMission.a_iRewardValue);
			break;
		case TM_MissionRewardType.goldboost:
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get(m_strGoldboost), m_vMission.a_iRewardValue);
			break;
		case TM_MissionRewardType.itemboost:
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get(m_strItemboost), m_vMission.a_iRewardValue);
			break;
			
		case TM_MissionRewardType.mysterykey:
			strMSG = string.Format(Localization.Get(m_strItemMSG), Localization.Get(TM_ResourceData.GetNameKeyData(TM_ResourceType.mysterybox_key)), m_vMission.a_iRewardValue);
			break;
		}
		
		
		OnGetRewardResultMessageBox(strMSG);
	}
	
	protected void OnGetRewardResultMessageBox(string strMSG)
	{
		if (TM_UIBase.a_vCurrentUI) {
			// One OK button whose press calls DoOpenShiftCtrl on the shift item manager. Nothing
			// is shown when there is no current UI.
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strMSG, new string[]{"text_key_ui_ok"}, new EventDelegate[][]{new EventDelegate[]{ CreateEventDelegate(TM_ShiftItemMGR.a_inst, "DoOpenShiftCtrl") }}, true);
		}
	}
	
	public void ResetUI()
	{
		// Post-reward refresh of the surrounding screens, based on the mission's type and reward.
		if (m_vCtrl) {
			m_vCtrl.InitScrollView();
		}
		
		// Advloop missions are reset in the manager, and the stage prepare window's explore
		// mission is refreshed when the stage UI is current.
		if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.advloop) {
			TM_MissionMGR.a_inst.ResetStageLoopMission(m_vMission);
			
			TM_StageUI vStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
			if (vStageUI) {
				vStageUI.a_vPrepareWindow.ResetExploreMission();
			}
		}
		
		// Advances the last reached challenge id to the next mission's id, or to this mission's id
		// when it is the last challenge. That id drives the question image in ResetMISSION.
		if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.challenge && m_vMission.a_bComplete && m_vMission.a_bRewarded) {
			TM_MissionBase vNextMission = TM_MissionMGR.a_inst.GetNextMission(TM_MissionType.challenge, m_vMission.a_vMissionData.a_iID);
			if (vNextMission != null) {
				TM_MissionMGR.a_inst.a_iLastChallegeMissionID = vNextMission.a_vMissionData.a_iID;
			}
			
			if (vNextMission == null && m_vMission.a_bRewarded == true) {
				TM_MissionMGR.a_inst.a_iLastChallegeMissionID = m_vMission.a_vMissionData.a_iID;
			}
			
			if (m_vCtrl) {
				m_vCtrl.ResetChallengeINFO();
			}
		}
		
		// The next attend row is given the following attend mission, which redraws it through the
		// property setter.
		if (m_vMission.a_vMissionData.a_eMissionType == TM_MissionType.attend && m_vMission.a_bComplete && m_vMission.a_bRewarded) {
			TM_MissionBase vNextMission = TM_MissionMGR.a_inst.GetNextMission(TM_MissionType.attend, m_vMission.a_vMissionData.a_iID);
			if (m_vCtrl && vNextMission != null) {
				m_vCtrl.a_vNextMissionCtrl.a_vMission = vNextMission;
			}
		}
		
		// Mystery key rewards refresh the square UI's mystery box label.
		if (m_vMission.a_vMissionData.a_eRewardType == TM_MissionRewardType.mysterykey) {
			TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
			if (vSquareUI) {
				vSquareUI.ResetMysteryBoxLabel();
			}
		}
	}
	
	#endregion method
	
	public void ShowRewardPopup()
	{
		// Opens the reward info panel and fills it from the values cached by the last
		// ResetMISSION, localizing the name here. It returns if the panel could not be created.
		TM_UIBase.a_vCurrentUI.OpenRewardInfoCTRL();
		if (TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL == null) return;
		
		TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL.ResetMissionReward(m_strRewardIconKey, Localization.Get(m_strRewardNameKey), m_iRewardCount, m_vMission.a_vMissionData.a_eRewardType);
	}
}
