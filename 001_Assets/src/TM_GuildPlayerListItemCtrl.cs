using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Guild playerlist item Ctrl")]
public class TM_GuildPlayerListItemCtrl
    : TM_SimpleComp
{
	protected enum TM_CtrlButtonBundle : int
	{
		Refuse_active = 0,
		Accept_active = 1,
		Invite,
		Refuse_inactive,
		Accept_inactive,
		Count,
	}

	protected enum TM_Label : int
	{
		Level = 0,
		Name,
		LoginTime,
		Count,
	}


	protected EventDelegate 			m_vInviteDelegate;
	protected int						m_iGuildNo;
	protected TM_GuildUserDATA			m_vUserDATA;
	protected TM_GuildPlayerListItemType m_eItemType;

	[SerializeField]
	protected UISprite					m_vClassIcon;
	[SerializeField]
	protected UILabel[]					m_vLabel;
	[SerializeField]
	protected GameObject[]				m_vCtrlButtonBundle;


	private const byte					kREFUSE     = 0;
	private const byte					kINVITE		= 2;
	private const byte					kACCEPT		= 3;

	public void
		ResetITEM(TM_GuildPlayerListItemType eTYPE, int iGuildNo, TM_GuildUserDATA vUserDATA, bool IsAuthority = false, EventDelegate vInviteDelegate = null)
	{
		m_vInviteDelegate = vInviteDelegate;
		m_eItemType       = eTYPE;
		m_iGuildNo        = iGuildNo;
		m_vUserDATA       = vUserDATA;

		this.ResetButton(IsAuthority);

		this.ResetUserClassICON();
		this.ResetUserLABEL();
	}

	private void
		ResetButton(bool IsAuthority)
	{
		switch(m_eItemType)
		{
		case TM_GuildPlayerListItemType.Request_mgr:
			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Accept_active].SetActive(IsAuthority);
            m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Refuse_active].SetActive(IsAuthority);

            m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Refuse_inactive].SetActive(!IsAuthority);
            m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Accept_inactive].SetActive(!IsAuthority);

            m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Invite].SetActive(false);
			break;
		case TM_GuildPlayerListItemType.Invite:
			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Accept_active].SetActive(false);
			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Refuse_active].SetActive(false);

			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Refuse_inactive].SetActive(false);
			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Accept_inactive].SetActive(false);

			m_vCtrlButtonBundle[(int)TM_CtrlButtonBundle.Invite].SetActive(true);
			break;
		}
	}

	private void
		ResetUserLABEL()
	{
		TM_LevelData vLevelDATA = TM_LevelData.ExpToLevelData(m_vUserDATA.a_lExp);

		//level
		this.ResetFormatKEY(
			m_vLabel[(int)TM_Label.Level],
			"text_key_ui_format_level",
			new object[] { vLevelDATA.a_iLevel }
		);

		//name
		this.ResetFormatKEY(
			m_vLabel[(int)TM_Label.Name],
			"text_key_ui_format_val",
			new object[] { m_vUserDATA.a_strUserName }
		);

		//login time
		if (m_vUserDATA.a_iLoginTime != 0)
		{
			TimeSpan vLoginTime = TimeSpan.FromSeconds(m_vUserDATA.a_iLoginTime);

			if (vLoginTime.Days > 0)
			{
				this.ResetFormatKEY(
					m_vLabel[(int)TM_Label.LoginTime],
					"text_key_Logout_day",
					new object[] { vLoginTime.Days }
				);
			}
			else if (vLoginTime.Hours > 0)
			{
				this.ResetFormatKEY(
					m_vLabel[(int)TM_Label.LoginTime],
					"text_key_Logout_hour",
					new object[] { vLoginTime.Hours }
				);
			}
			else if (vLoginTime.Minutes > 0)
			{
				this.ResetFormatKEY(
					m_vLabel[(int)TM_Label.LoginTime],
					"text_key_Logout_minute",
					new object[] { vLoginTime.Minutes }
				);
			}
			else if (vLoginTime.Minutes <= 0)
			{
				this.ResetFormatKEY(
					m_vLabel[(int)TM_Label.LoginTime],
					"text_key_minute_under",
					new object[] { }
				);
			}
		}
		else
		{
			this.ResetFormatKEY(
				m_vLabel[(int)TM_Label.LoginTime],
				"text_key_Login_current",
				new object[] { }
			);
		}
	}

	private void
		ResetUserClassICON()
	{
		switch (m_vUserDATA.a_eClassType)
		{
		case TM_ClassType.burster:
			m_vClassIcon.spriteName = "ui_face_berserker";
			break;
		case TM_ClassType.saber:
			m_vClassIcon.spriteName = "ui_face_assassin";
			break;
		case TM_ClassType.blade:
			m_vClassIcon.spriteName = "ui_face_wizard";
			break;
		}
	}

	#region [.Button Event Functions.]
	public void
		OnImpossible()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(
			TM_MBType.OneButton,
			Localization.Get("text_key_have_none_authority"),
			new string[] { "text_key_ui_ok" }, 
			null
		);
	}

	public void
		OnAccept()
	{
		if (null != m_vUserDATA)
		{
			StartCoroutine(
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE(
					kACCEPT,
					m_vUserDATA.a_lUserNo,
					m_iGuildNo,
					CreateEventDelegate(
						this,
						"OnUserRequestResponse",
						new object[]{ 
							kREFUSE, 
							m_vUserDATA.a_lUserNo,
							m_iGuildNo,
							m_vUserDATA.a_strUserName
						}
					)
				)
			);
		}
	}

	public void
		OnRefuse()
	{
		if (null != m_vUserDATA)
		{
			StartCoroutine(
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE(
					kREFUSE,
					m_vUserDATA.a_lUserNo,
					m_iGuildNo,
					CreateEventDelegate(
						this,
						"DoAPI_GUILD_SAVE_INVITE_REULST",
						new object[0]
					)
				)
			);
		}
	}

	public void
		OnInvite()
	{
		TM_LevelData vLevelDATA = TM_LevelData.ExpToLevelData(m_vUserDATA.a_lExp);
		if(null == vLevelDATA || null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild)
		{
			return;
		}

		TM_GuildRecruitLevelData vRecruitLevelDATA = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_btGuildRecruitLevel);
		if(null == vRecruitLevelDATA)
		{
			return;
		}

		if(vRecruitLevelDATA.a_iLevel > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel)
		{
			string levelConditionMsg = string.Format(Localization.Get("text_key_ui_guild_join_condition_002"), m_vUserDATA.a_strUserName, vRecruitLevelDATA.a_iLevel);
			TM_UIBase.a_vCurrentUI.MessageBox(
				TM_MBType.OneButton,
				levelConditionMsg,
				new string[] { "text_key_ui_ok" }, 
				null
				);

			return;
		}

		if (null != m_vUserDATA)
		{
			StartCoroutine(
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE (
					kINVITE, 
					m_vUserDATA.a_lUserNo,
					m_iGuildNo,
					CreateEventDelegate(
						this,
						"OnFriendInviteResponse",
						new object[0]
					)
				)
			);
		}
	}
	#endregion //.Button Event Functions.

	private void
		OnUserRequestResponse(byte btAction, long lUserNo, int iValue, string strName, int iStatus)
	{
		TM_GuildUI vGUILD_UI = TM_UIBase.a_vCurrentUI as TM_GuildUI;

		if (null != vGUILD_UI)
		{
			vGUILD_UI.SendCS_GUILD_REQ(btAction, lUserNo, iValue, strName);
		}
		TM_UIBase.a_vCurrentUI.DestroyUI(this.gameObject);
	}

	private void
		OnFriendInviteResponse(int iStatus)
	{
		if (null != m_vInviteDelegate)
		{
			this.ExecDelegate(m_vInviteDelegate);
		}

		TM_UIBase.a_vCurrentUI.DestroyUI(this.gameObject);
	}

	private void
		DoAPI_GUILD_SAVE_INVITE_REULST(int iStatus)
	{
		TM_UIBase.a_vCurrentUI.DestroyUI(this.gameObject);
	}

    public void
        OnUserInfomation()
    {
        StartCoroutine(
            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_USERINFO(m_vUserDATA.a_btGameDB, m_vUserDATA.a_lUserNo,
                CreateEventDelegate(this, "OnUserDetailInfoResponse", new object[0])
                )
            );
    }

    /// <summary>
    /// 다른 사람의 정보를 얻어오는 서버 API 의 결과 값입니다.
    /// </summary>
    private void
        OnUserDetailInfoResponse(long lExp, TM_ClassType eClass, TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs)
    {
        TM_GuildUI vGUILD_UI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
        if (null == vGUILD_UI)
        {
            return;
        }

        vGUILD_UI.DoUserInfomationBEGIN(
            m_vUserDATA.a_lUserNo,
            lExp,
            eClass,
            vGEARs,
            vSKILLs,
            m_vUserDATA.a_strUserName
            );
    }
}
