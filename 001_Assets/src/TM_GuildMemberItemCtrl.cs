/*
 * Drives one member row that can be filled three ways: from a territory ranking entry, from a
 * guild member with an optional click reaction, or from a member plus character data showing an
 * average rating. The fills cache identity fields (game DB byte, user number, nickname, guild
 * symbol and name). Later handlers use them to request the member's details, pass them to the
 * guild UI, or ask to hand over the owner role. When the member is the logged-in account, class
 * and experience come from the local character data instead of the member record. The territory
 * slot handlers switch the slot's active visuals; on deactivation they also clear that slot's bot
 * data in the territory inner frame.
 */
using System;
using UnityEngine;

[AddComponentMenu("TMComponent/Guild member item Ctrl")]
public class TM_GuildMemberItemCtrl : TM_SimpleComp
{
	protected enum TM_GuildMemberLabel
	{
		level = 0,
		name = 1,
		position = 2,
		acctime = 3,
		honor = 4,
		Ranking = 5,
		Tier = 6,
		count = 7
	}

	protected enum TM_TerritorySlotActiveType
	{
		active = 0,
		inactive = 1,
		count = 2
	}

	protected byte m_btGameDB;

	protected long m_lUserNo;

	protected TM_GuildMember m_vGuildMember;

	protected string m_strNickName = string.Empty;

	protected string m_strGuildName = string.Empty;

	protected int m_iGuildSymbolID = -1;

	protected long m_lExp;

	protected TM_GearItem[] m_vGEARs;

	protected TM_CharSkillBase[] m_vSkillList;

	/// <summary>
	/// Slot index given to the territory invite control and used to clear slot data; it stays 255
	/// until set through the property.
	/// </summary>
	protected int m_iTerritorySlotIndex = 255;

	protected EventDelegate m_vReactionDelegate;

	[SerializeField]
	protected BoxCollider2D m_vCollider;

	[SerializeField]
	protected BoxCollider2D m_vDetailInfoCollider;

	[SerializeField]
	protected UISprite m_vMemberClassIcon;

	[SerializeField]
	protected UILabel[] m_vMemberLabels;

	[SerializeField]
	protected GameObject[] m_vRankingMode;

	[SerializeField]
	protected GameObject[] m_vTerritorySlotActive;

	[SerializeField]
	protected UISprite[] m_vMemberPointIcon;

	[SerializeField]
	protected GameObject m_vSucceedOwnerBtn;

	public TM_GuildMember a_vGuildMember
	{
		get
		{
			return m_vGuildMember;
		}
	}

	public int a_iTerritorySlotIndex
	{
		get
		{
			return m_iTerritorySlotIndex;
		}
		set
		{
			m_iTerritorySlotIndex = value;
		}
	}

	/// <summary>
	/// Ranking-entry fill. The row is made non-clickable, the rank is shown as a sprite or a
	/// number, and the honor value drives the tier and wealth labels.
	/// </summary>
	public void ResetITEM(TM_GuildTerriRankMemberData vMember, TM_Guild vGuild)
	{
		if (vMember != null)
		{
			m_btGameDB = vMember.a_btGameDB;
			m_lUserNo = vMember.a_lAccNo;
			m_strNickName = vMember.a_strNickName;
			if (vGuild != null)
			{
				m_iGuildSymbolID = vGuild.a_iSymbolID;
				m_strGuildName = vGuild.a_strGuildName;
			}
			m_vCollider.enabled = false;
			m_vRankingMode[2].SetActive(true);
			// Ranks below 4 use a sprite, so rank 2 selects rank_2. Rank 4 or more is written as a
			// number into label 5.
			if (vMember.a_iRank < 4)
			{
				m_vRankingMode[0].SetActive(true);
				m_vRankingMode[1].SetActive(false);
				string spriteName = string.Format("rank_{0}", vMember.a_iRank);
				m_vRankingMode[0].GetComponent<UISprite>().spriteName = spriteName;
			}
			else if (vMember.a_iRank > 3)
			{
				m_vRankingMode[0].SetActive(false);
				m_vRankingMode[1].SetActive(true);
				ResetFormatKEY(m_vMemberLabels[5], "text_key_ui_format_val", vMember.a_iRank);
			}
			// When the entry is the logged-in account, the cast uses the local character's class
			// ID instead of the entry's class.
			ResetClassICON((TM_ClassType)((vMember.a_lAccNo == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID : (int)vMember.a_eClassID));
			TM_GuildPositionData vPosition = TM_GuildChartDataMgr.m_dicGuildPositionDATA[vMember.a_eMemberPosition];
			TM_LevelData vLevel = TM_LevelData.ExpToLevelData((vMember.a_lAccNo == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lEXP : vMember.a_lExp);
			ResetMemberInfoLabel(vPosition, vLevel, vMember.a_strNickName);
			ResetLoginTime(vMember.a_iLoginTime, vMember.a_eMemberPosition);
			// These shifts add 70 units to the current positions, so every call moves the icon and
			// labels 0 and 2 a further 70 to the right.
			m_vMemberClassIcon.transform.localPosition += new Vector3(70f, 0f);
			m_vMemberLabels[0].transform.localPosition += new Vector3(70f, 0f);
			m_vMemberLabels[2].transform.localPosition += new Vector3(70f, 0f);
			ResetFormatKEY(m_vMemberLabels[6], "text_key_ui_format_val", TM_GuildChartDataMgr.GetTier(vMember.a_iHonor));
			ResetFormatKEY(m_vMemberLabels[4], "text_key_ui_format_wealth", vMember.a_iHonor);
			// Rewrites label 4 with the comma-formatted territory points, replacing the honor text
			// set just above.
			ResetPointIcon(TM_GuildWarState.Territory, vMember.a_iTerriPoint);
		}
	}

	/// <summary>
	/// Member-list fill. All ranking-mode objects are hidden and then index 2 is shown again. Both
	/// colliders are enabled only when a reaction delegate is given, and OnClickITEM runs that
	/// delegate.
	/// </summary>
	public void ResetITEM(TM_GuildMember vMember, TM_Guild vGuild, EventDelegate vReactionDelegate = null)
	{
		if (vMember != null)
		{
			m_btGameDB = vMember.a_btGameDB;
			m_lUserNo = vMember.a_lMemberID;
			m_strNickName = vMember.a_strMemberName;
			m_vGuildMember = vMember;
			if (vGuild != null)
			{
				m_iGuildSymbolID = vGuild.a_iSymbolID;
				m_strGuildName = vGuild.a_strGuildName;
			}
			m_vReactionDelegate = vReactionDelegate;
			for (int i = 0; i < m_vRankingMode.Length; i++)
			{
				m_vRankingMode[i].SetActive(false);
			}
			// If the main collider is not assigned, both colliders keep their current state.
			if (null != m_vCollider)
			{
				m_vCollider.enabled = ((m_vReactionDelegate != null) ? true : false);
				m_vDetailInfoCollider.enabled = ((m_vReactionDelegate != null) ? true : false);
			}
			m_vRankingMode[2].SetActive(true);
			ResetClassICON((TM_ClassType)((vMember.a_lMemberID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_vClassData.a_iID : (int)vMember.a_eClassID));
			TM_GuildPositionData vPosition = TM_GuildChartDataMgr.m_dicGuildPositionDATA[vMember.a_eMemberPosition];
			TM_LevelData vLevel = TM_LevelData.ExpToLevelData((vMember.a_lMemberID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_lEXP : vMember.a_lExp);
			ResetMemberInfoLabel(vPosition, vLevel, vMember.a_strMemberName);
			ResetLoginTime(vMember.a_iLoginTime, vMember.a_eMemberPosition);
			// Shows honor with the first point icon; label 6 then shows the tier derived from the
			// same honor value.
			ResetPointIcon(TM_GuildWarState.Nothing, vMember.a_iHonor);
			ResetFormatKEY(m_vMemberLabels[6], "text_key_ui_format_val", TM_GuildChartDataMgr.GetTier(vMember.a_iHonor));
		}
	}

	/// <summary>
	/// Rating fill: level, name, and a colored average-rating text in label 2. The given DB
	/// supplies class and experience only for the logged-in account. No identity fields are cached
	/// here, so OnMemberDetailInfo does nothing unless an earlier fill set them.
	/// </summary>
	public void ResetITEM(TM_GuildMember vMember, TM_CharacterDB vDB)
	{
		if (vMember != null && vDB != null)
		{
			m_vGuildMember = vMember;
			ResetClassICON((TM_ClassType)((vMember.a_lMemberID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? vDB.a_vClassData.a_iID : (int)vMember.a_eClassID));
			TM_LevelData vLevelData = TM_LevelData.ExpToLevelData((vMember.a_lMemberID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO) ? vDB.a_lEXP : vMember.a_lExp);
			ResetFormatKEY(m_vMemberLabels[0], "text_key_ui_format_level", (vLevelData != null) ? vLevelData.a_iLevel : 1);
			ResetFormatKEY(m_vMemberLabels[1], "text_key_ui_format_val", vMember.a_strMemberName);
			string rating = Localization.Get(vDB.a_vAverageRating.a_strRatingKEY);
			// The rating code is cast to an item grade to choose the color hex. That hex goes into
			// the format along with the localized rating name and the rating level.
			string ratingColorHex = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vDB.a_vAverageRating.a_iRatingCode);
			ResetFormatKEY(m_vMemberLabels[2], "text_key_format_rating_level_incolor", ratingColorHex, rating, vDB.a_vAverageRating.a_iRatingLevel);
		}
	}

	/// <summary>
	/// Writes the point value to label 4 with commas from InsertComma. Nothing and Plunder show
	/// icon 0, Territory shows icon 1, and other states leave both icons unchanged. The icons are
	/// touched only when at least two are assigned.
	/// </summary>
	public void ResetPointIcon(TM_GuildWarState eState, int iPoint)
	{
		ResetFormatKEY(m_vMemberLabels[4], "text_key_ui_format_wealth", InsertComma(iPoint.ToString()));
		switch (eState)
		{
		case TM_GuildWarState.Nothing:
		case TM_GuildWarState.Plunder:
			if (m_vMemberPointIcon != null && m_vMemberPointIcon.Length > 1)
			{
				m_vMemberPointIcon[0].gameObject.SetActive(true);
				m_vMemberPointIcon[1].gameObject.SetActive(false);
			}
			break;
		case TM_GuildWarState.Territory:
			if (m_vMemberPointIcon != null && m_vMemberPointIcon.Length > 1)
			{
				m_vMemberPointIcon[0].gameObject.SetActive(false);
				m_vMemberPointIcon[1].gameObject.SetActive(true);
			}
			break;
		}
	}

	public void OnClickActiveSlot()
	{
		// Does nothing unless the current UI is the guild UI. The invite control is shown and
		// receives this row and its slot index.
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if (!(null == vGuildUI))
		{
			vGuildUI.a_vCurrView.a_vGuildTerritoryInviteCTRL.gameObject.SetActive(true);
			vGuildUI.a_vCurrView.a_vGuildTerritoryInviteCTRL.ResetCTRL(this, m_iTerritorySlotIndex);
		}
	}

	public void OnClickInActiveSlot()
	{
		OnActiveSlot(false);
	}

	/// <summary>
	/// Index 0 is the active visual and index 1 the inactive one. Deactivating also drops the
	/// cached member, then clears this slot's selected bot data and bot if the current inner frame
	/// is the territory frame.
	/// </summary>
	public void OnActiveSlot(bool bActive)
	{
		if (m_vTerritorySlotActive != null && m_vTerritorySlotActive.Length >= 2)
		{
			m_vTerritorySlotActive[0].SetActive(bActive);
			m_vTerritorySlotActive[1].SetActive(!bActive);
		}
		if (!bActive)
		{
			m_vGuildMember = null;
			TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
			if (!(null == vGuildUI))
			{
				TM_GuildTerritoryInnerFrame vInnerFrame = vGuildUI.a_vCurrView.a_vCurrInnerFrame as TM_GuildTerritoryInnerFrame;
				if (vInnerFrame != null)
				{
					vInnerFrame.ClearSelectBotData(m_iTerritorySlotIndex);
					vInnerFrame.ClearBot(m_iTerritorySlotIndex);
				}
			}
		}
	}

	private void ResetClassICON(TM_ClassType eClassType)
	{
		switch (eClassType)
		{
		case TM_ClassType.burster:
			m_vMemberClassIcon.spriteName = "ui_face_berserker";
			break;
		case TM_ClassType.saber:
			m_vMemberClassIcon.spriteName = "ui_face_assassin";
			break;
		case TM_ClassType.blade:
			m_vMemberClassIcon.spriteName = "ui_face_wizard";
			break;
		default:
			m_vMemberClassIcon.spriteName = "ui_face_berserker";
			break;
		}
	}

	private void ResetMemberInfoLabel(TM_GuildPositionData vPosition, TM_LevelData vLevel, string strNickName)
	{
		ResetFormatKEY(m_vMemberLabels[0], "text_key_ui_format_level", (vLevel != null) ? vLevel.a_iLevel : 1);
		ResetFormatKEY(m_vMemberLabels[1], "text_key_ui_format_val", strNickName);
		ResetFormatKEY(m_vMemberLabels[2], "text_key_ui_format_val", Localization.Get(vPosition.a_strPositionNameKey));
	}

	/// <summary>
	/// Zero seconds means logged in now; otherwise the largest nonzero unit is shown, so 7200
	/// seconds gives Hours 2. The succeed-owner button appears only on the owner's row after 7 or
	/// more days, for example 604800 seconds. Other rows hide it, and rows without the button skip
	/// this step.
	/// </summary>
	private void ResetLoginTime(int iLoginTime, TM_GuildMemberPositionType eType)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(iLoginTime);
		if (iLoginTime != 0)
		{
			if (timeSpan.Days > 0)
			{
				ResetFormatKEY(m_vMemberLabels[3], "text_key_Logout_day", timeSpan.Days);
			}
			else if (timeSpan.Hours > 0)
			{
				ResetFormatKEY(m_vMemberLabels[3], "text_key_Logout_hour", timeSpan.Hours);
			}
			else if (timeSpan.Minutes > 0)
			{
				ResetFormatKEY(m_vMemberLabels[3], "text_key_Logout_minute", timeSpan.Minutes);
			}
			else if (timeSpan.Minutes <= 0)
			{
				ResetFormatKEY(m_vMemberLabels[3], "text_key_minute_under");
			}
		}
		else
		{
			ResetFormatKEY(m_vMemberLabels[3], "text_key_Login_current");
		}
		if (!(m_vSucceedOwnerBtn != null))
		{
			return;
		}
		if (eType == TM_GuildMemberPositionType.owner)
		{
			if (timeSpan.Days >= 7)
			{
				m_vSucceedOwnerBtn.SetActive(true);
			}
			else
			{
				m_vSucceedOwnerBtn.SetActive(false);
			}
		}
		else
		{
			m_vSucceedOwnerBtn.SetActive(false);
		}
	}

	/// <summary>
	/// Runs the reaction delegate stored by the member-list fill; rows filled without one ignore
	/// the click.
	/// </summary>
	public void OnClickITEM()
	{
		if (m_vReactionDelegate != null)
		{
			ExecDelegate(m_vReactionDelegate);
		}
	}

	/// <summary>
	/// Needs a nonzero game DB and user number, which only the first two fills set.
	/// OnUserDetailInfoResponse is named as the callback.
	/// </summary>
	public void OnMemberDetailInfo()
	{
		if (m_btGameDB != 0 && m_lUserNo != 0)
		{
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_USERINFO(m_btGameDB, m_lUserNo, CreateEventDelegate(this, "OnUserDetailInfoResponse")));
		}
	}

	/// <summary>
	/// Joins the returned experience, class, gear and skills with the cached nickname, guild name
	/// and symbol. Opens the user information view only when the guild UI is current.
	/// </summary>
	private void OnUserDetailInfoResponse(long lExp, TM_ClassType eClass, TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs)
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if (!(null == vGuildUI))
		{
			vGuildUI.DoUserInfomationBEGIN(m_lUserNo, lExp, eClass, vGEARs, vSKILLs, m_strNickName, m_strGuildName, m_iGuildSymbolID);
		}
	}

	/// <summary>
	/// Uses a two-button confirmation with the guild name inserted. Only the first button carries
	/// SendChangeAPI; the cancel entry has no delegates.
	/// </summary>
	public void OnClickSucceedOwner()
	{
		string text = string.Format(Localization.Get("text_key_ui_format_ask_guild_succeed_owner"), m_strGuildName);
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, text, new string[2]
		{
			"text_key_ui_ok",
			"text_key_ui_cancel"
		}, new EventDelegate[2][]
		{
			new EventDelegate[1]
			{
				CreateEventDelegate(this, "SendChangeAPI")
			},
			null
		}, false);
	}

	/// <summary>
	/// Calls the member save API for the logged-in account's guild number and serial. It binds 2,
	/// the row member's ID, 255 and the member's name as the arguments OnMandateResponse receives.
	/// It reads m_vGuildMember, so the row must have been filled with a member.
	/// </summary>
	private void SendChangeAPI()
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER(5, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, byte.MaxValue, 0, CreateEventDelegate(this, "OnMandateResponse", new object[4]
		{
			(byte)2,
			m_vGuildMember.a_lMemberID,
			255,
			m_vGuildMember.a_strMemberName
		})));
	}

	/// <summary>
	/// Stores the bound position in the cached member and refills the row with the account's guild,
	/// which reruns the login-time and button logic. Then it forwards the action, target, position
	/// and the logged-in player's nickname to the guild UI.
	/// </summary>
	private void OnMandateResponse(byte btAction, long lTarget, int iUpdatePosition, string strName)
	{
		m_vGuildMember.a_eMemberPosition = (TM_GuildMemberPositionType)iUpdatePosition;
		ResetITEM(m_vGuildMember, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild);
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if (null != vGuildUI)
		{
			vGuildUI.SendCS_GUILD_REQ(btAction, lTarget, iUpdatePosition, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);
		}
	}
}
