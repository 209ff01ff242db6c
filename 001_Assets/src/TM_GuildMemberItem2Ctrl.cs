/*
 * Fills one guild member row from a member record. A null member destroys the row's game object
 * through the current UI. Otherwise the member is stored, and four labels and a class icon are
 * refreshed: level from experience, name, localized position name, and a login-time text picked by
 * the largest nonzero unit of the elapsed seconds.
 */
using System;
using UnityEngine;

public class TM_GuildMemberItem2Ctrl : TM_SimpleComp
{
	protected enum TM_GuildMember2Label
	{
		MemberLevel = 0,
		MemberName = 1,
		MemberGrade = 2,
		MemberLoginTime = 3,
		Count = 4
	}

	protected TM_GuildMember m_vGuildMember;

	[SerializeField]
	protected UISprite m_vClassICON;

	[SerializeField]
	protected UILabel[] m_vLabel;

	public void ResetITEM(TM_GuildMember vMember)
	{
		if (vMember == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(base.gameObject);
			return;
		}
		m_vGuildMember = vMember;
		ResetLabel(vMember);
		ResetClassICON(vMember.a_eClassID);
	}

	private void ResetLabel(TM_GuildMember vMember)
	{
		TM_LevelData vLevelData = TM_LevelData.ExpToLevelData(vMember.a_lExp);
		TM_GuildPositionData vPositionData = TM_GuildChartDataMgr.m_dicGuildPositionDATA[vMember.a_eMemberPosition];
		// Falls back to level 1 when the experience maps to no level data.
		ResetFormatKEY(m_vLabel[0], "text_key_ui_format_level", (vLevelData != null) ? vLevelData.a_iLevel : 1);
		ResetFormatKEY(m_vLabel[1], "text_key_ui_format_val", vMember.a_strMemberName);
		ResetFormatKEY(m_vLabel[2], "text_key_ui_format_val", (vPositionData != null) ? Localization.Get(vPositionData.a_strPositionNameKey) : string.Empty);
		// Zero seconds counts as logged in now. For example, 90061 seconds is 1 day and shows the
		// day text, and 3599 seconds has Hours 0 and Minutes 59, so it shows the minute text.
		if (vMember.a_iLoginTime != 0)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds(vMember.a_iLoginTime);
			if (timeSpan.Days > 0)
			{
				ResetFormatKEY(m_vLabel[3], "text_key_Logout_day", timeSpan.Days);
			}
			else if (timeSpan.Hours > 0)
			{
				ResetFormatKEY(m_vLabel[3], "text_key_Logout_hour", timeSpan.Hours);
			}
			else if (timeSpan.Minutes > 0)
			{
				ResetFormatKEY(m_vLabel[3], "text_key_Logout_minute", timeSpan.Minutes);
			}
			else if (timeSpan.Minutes <= 0)
			{
				// Reached when days, hours and minutes are all zero, for example at 45 seconds.
				ResetFormatKEY(m_vLabel[3], "text_key_minute_under");
			}
		}
		else
		{
			ResetFormatKEY(m_vLabel[3], "text_key_Login_current");
		}
	}

	private void ResetClassICON(TM_ClassType eTYPE)
	{
		// Class types other than these three leave the previous sprite name in place.
		switch (eTYPE)
		{
		case TM_ClassType.burster:
			m_vClassICON.spriteName = "ui_face_berserker";
			break;
		case TM_ClassType.saber:
			m_vClassICON.spriteName = "ui_face_assassin";
			break;
		case TM_ClassType.blade:
			m_vClassICON.spriteName = "ui_face_wizard";
			break;
		}
	}

	public void OnClickITEM()
	{
	}
}
