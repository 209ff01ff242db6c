/*
 * Shows the guild's skill levels and lets the owner spend skill points on the sub-weapon, armor
 * and accessory buffs, or reset them for a fee. ResetCTRL fills the labels from the cached guild
 * and chart data, then turns the upgrade and reset controls on only for the owner. Each upgrade
 * runs in three steps. An On... handler checks the rank, the points and the max level, then shows
 * a yes/no box. The Yes delegate runs a Do... method, which starts DoAPI_GUILD_SAVE_MEMBER. The
 * response handler then forwards a guild request through TM_GuildUI. The skill array is indexed 0
 * weapon, 1 sub-weapon, 2 armor, 3 accessory.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM_GuildSkillMgrCtrl : TM_SimpleComp 
{
	/// <summary>
	/// These values index m_vLabels. Count is not a label; it only marks the number of entries.
	/// </summary>
	protected enum TM_GuildSkillCtrlLabel
	{
		GuildGrade=0,
		SkillPoint,
		WeaponBuffLevel,
		WeaponBuffPercentApplied,
		WeaponBuffNotice,
		SubWeaponBuffLevel,
		SubWeaponBuffPercentApplied,
		ArmorBuffLevel,
		ArmorBuffPercentApplied,
		AccessoryBuffLevel,
		AccessoryBuffPercentApplied,
		ResetForOdinPrice,
		Count,
	}

	/// <summary>
	/// These colliders are enabled only for the owner, so other ranks cannot click the buff
	/// controls.
	/// </summary>
	[SerializeField] protected BoxCollider2D[]	m_vEtcBuffColliders;
	
	[SerializeField] protected UILabel[]		m_vLabels;
	[SerializeField] protected GameObject[]		m_vOnOffUIs;

	////////////////////////////////////////////////////////////////////////////////////////////////////
	public void ResetCTRL()
	{
		//Setting UI Label
		ResetLabel();
		
		// BoxCollider Active, InActive
		ResetUI();
	}
	
	private void ResetLabel()
	{
		TM_Guild							vGuild		= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild;
		Dictionary<TM_GuildSkillKind, TM_GuildSkillData >	dicSkillDATA	= TM_GuildChartDataMgr.m_dicGuildSkillDATA;
		
		//Guild Grade
		int	guildGrade	= TM_GuildChartDataMgr.GetGrade( vGuild.a_iHonor );
		// The guild grade is looked up from the guild's honor value in the chart.
		ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.GuildGrade], "text_key_ui_format_val", guildGrade );
		
		//My Guild Skill Point
		ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.SkillPoint], "text_key_ui_format_val", vGuild.a_btSkillPoint );
		
		// 길드 스킬 0 : Weapon, 1: SubWeapon, 2 : Armor 3 : Acctessory
		TM_GuildSkill[]	vSkillDATA	= vGuild.a_vSKILLs;
		// The buff labels are filled only when the guild has exactly 4 skills and the chart
		// exists. The reset price label below is set in every case.
		if( null != vSkillDATA && 4 == vSkillDATA.Length && null != dicSkillDATA )
		{
			TM_GuildSkill	vSkill	= vSkillDATA[0];
			int				iValue	= 0;
			if( null != vSkill )
			{
				byte	btValue		= vSkill.a_btLevel;
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.WeaponBuffLevel], "text_key_ui_format_level", btValue );
				// The percentage is the level times the per-level value, truncated to int before
				// multiplying. For example, level 3 with a_fPerLevel 2.5 gives 3 × 2 = 6, not 7.5.
				iValue	= btValue * (int)dicSkillDATA[vSkill.a_eSkillKind].a_fPerLevel;								
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.WeaponBuffPercentApplied], "text_key_ui_guild_buffskill_percent_applied", iValue );
			}

			vSkill	= vSkillDATA[1];
			if( null != vSkill )
			{
				byte	btValue		= vSkill.a_btLevel;
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.SubWeaponBuffLevel], "text_key_ui_format_level", btValue );
				iValue	= btValue * (int)dicSkillDATA[vSkill.a_eSkillKind].a_fPerLevel;	
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.SubWeaponBuffPercentApplied], "text_key_ui_guild_buffskill_percent_applied", iValue );
			}

			vSkill	= vSkillDATA[2];
			if( null != vSkill )
			{
				byte	btValue		= vSkill.a_btLevel;
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.ArmorBuffLevel], "text_key_ui_format_level", btValue  );
				iValue	= btValue * (int)dicSkillDATA[vSkill.a_eSkillKind].a_fPerLevel;	
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.ArmorBuffPercentApplied], "text_key_ui_guild_buffskill_percent_applied", iValue );
			}

			vSkill	= vSkillDATA[3];
			if( null != vSkill )
			{
				byte	btValue		= vSkill.a_btLevel;
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.AccessoryBuffLevel], "text_key_ui_format_level", btValue  );
				iValue	= btValue * (int)dicSkillDATA[vSkill.a_eSkillKind].a_fPerLevel;	
				ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.AccessoryBuffPercentApplied], "text_key_ui_guild_buffskill_percent_applied", iValue );
			}

			// The weapon notice shows the truncated per-level value of the skill in slot 0.
			ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.WeaponBuffNotice], "text_key_ui_guild_skill_weapon_buff_explanation", (int)TM_GuildChartDataMgr.m_dicGuildSkillDATA[ vSkillDATA[0].a_eSkillKind ].a_fPerLevel );
		}
		
		// The reset price comes from the basic chart, under GuildSkillResetPrice.
		ResetFormatKEY( m_vLabels[(int)TM_GuildSkillCtrlLabel.ResetForOdinPrice], "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildSkillResetPrice] );
		
	}
	
	private void ResetUI()
	{
		// Positions not listed here leave the controls in whatever state they were already in.
		switch( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition )
		{
		case TM_GuildMemberPositionType.owner:
			{	//길마라면....
 				for( int i = 0; i < m_vOnOffUIs.Length; ++i )
				{
					m_vOnOffUIs[ i ].SetActive( true );
				}

				for( int i = 0; i < m_vEtcBuffColliders.Length; ++i )
				{
					m_vEtcBuffColliders[ i ].enabled = true;
				}
			}
			break;
		case TM_GuildMemberPositionType.member:
		case TM_GuildMemberPositionType.elder:
		case TM_GuildMemberPositionType.subowner:
			{
 				for( int i = 0; i < m_vOnOffUIs.Length; ++i )
				{
					m_vOnOffUIs[ i ].SetActive( false );
				}

				for( int i = 0; i < m_vEtcBuffColliders.Length; ++i )
				{
					m_vEtcBuffColliders[ i ].enabled = false;
				}
			}
			break;
		}
	}
	
	public void OnUpgradeSubWeaponBuff()
	{
		// Only the owner can upgrade. Anyone else returns silently, with no message.
		if( TM_GuildMemberPositionType.owner != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition )
		{
			return;
		}

		// Points are checked only against zero here. The number actually needed
		// (a_iNeedSkillPoint) is only shown in the confirm message.
		if( 0 >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_btSkillPoint )
		{
			NotEnoughSkillPoint();
			return;
		}
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.SubWeaponBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 1 ];

		// 맥스 레벨 검사
		if( vGuildSKill.a_btLevel >= vSkillData.a_iMaxlevel )
		{//맥스에 도달했네여!
			MaximumSkillLevel();
			return;
		}

		// Both values are percentages for the message, not levels. For example, level 2 with
		// per-level 5 gives 10 now and 15 next.
		int		iCurrentValue	= vGuildSKill.a_btLevel * (int)vSkillData.a_fPerLevel;
		int		iNextLevel		= (vGuildSKill.a_btLevel + 1) * (int)vSkillData.a_fPerLevel;
		string	strMessage	= string.Format( Localization.Get("text_key_ui_guild_msg_001"), vSkillData.a_iNeedSkillPoint, vSkillData.a_strNoun, iCurrentValue, iNextLevel);
		// The delegate carries the current and next level, but DoUpgradeSubWeaponBuff reads the
		// chart and skill again instead of using them.
		SkillMgrMessage( strMessage, CreateEventDelegate( this, "DoUpgradeSubWeaponBuff", vGuildSKill.a_btLevel, ( vGuildSKill.a_btLevel + 1) ) );	
	}
	
	private void DoUpgradeSubWeaponBuff( int iCurrentLevel, int iNextLevel )
	{
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.SubWeaponBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 1 ];

		// Sends request code 2 for the player's own serial number and the skill's id. The response
		// carries action 5, the skill kind as a long, the next level and the skill's noun.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 2, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, 0, vSkillData.a_iID, CreateEventDelegate( this, "OnUpgradeSubWeaponResponse", (byte)5, (long)vGuildSKill.a_eSkillKind, iNextLevel, vSkillData.a_strNoun ) ) );
	}
	
	/// <summary>
	/// Only forwards the change to the guild UI. The labels on this panel are not refreshed here.
	/// </summary>
	private void OnUpgradeSubWeaponResponse( byte btAction, long lTargetNo, int iValue, string strName )
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTargetNo, iValue, strName );
		}
	}
    
	/// <summary>
	/// Same checks and confirm flow as the sub-weapon upgrade, but for the armor buff in slot 2.
	/// </summary>
	public void OnUpgradeArmorBuff()
	{
		if( TM_GuildMemberPositionType.owner != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition )
		{
			return;
		}

		if( 0 >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_btSkillPoint )
		{
			NotEnoughSkillPoint();
			return;
		}
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.ArmorBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 2 ];
		
		// 맥스 레벨 검사
		if( vGuildSKill.a_btLevel >= vSkillData.a_iMaxlevel )
		{//맥스에 도달했네여!
			MaximumSkillLevel();
			return;
		}

		int		iCurrentValue	= vGuildSKill.a_btLevel * (int)vSkillData.a_fPerLevel;
		int		iNextLevel		= (vGuildSKill.a_btLevel + 1) * (int)vSkillData.a_fPerLevel;
		string	strMessage	= string.Format( Localization.Get("text_key_ui_guild_msg_001"), vSkillData.a_iNeedSkillPoint, vSkillData.a_strNoun, iCurrentValue, iNextLevel);
		SkillMgrMessage( strMessage, CreateEventDelegate( this, "DoUpgradeArmorBuff", vGuildSKill.a_btLevel, (vGuildSKill.a_btLevel + 1) ) );	
	}
	
	private void DoUpgradeArmorBuff( int iCurrentLevel, int iNextLevel  )
	{
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.ArmorBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 2 ];

		// Sends request code 2 with the armor skill id. The response carries action 5 and the next
		// level.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 2, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, 0, vSkillData.a_iID, CreateEventDelegate( this, "OnUpgradeArmorResponse", (byte)5, (long)vGuildSKill.a_eSkillKind, iNextLevel, vSkillData.a_strNoun ) ) );
	}
	
	private void OnUpgradeArmorResponse( byte btAction, long lTargetNo, int iValue, string strName )
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTargetNo, iValue, strName );
		}
	}

	/// <summary>
	/// Same checks and confirm flow as the sub-weapon upgrade, but for the accessory buff in slot
	/// 3.
	/// </summary>
	public void OnUpgradeAccessoryBuff()
	{
		if( TM_GuildMemberPositionType.owner != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition )
		{
			return;
		}

		if( 0 >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_btSkillPoint )
		{
			NotEnoughSkillPoint();
			return;
		}
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.AccessoryBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 3 ];
		
		// 맥스 레벨 검사
		if( vGuildSKill.a_btLevel >= vSkillData.a_iMaxlevel )
		{//맥스에 도달했네여!
			MaximumSkillLevel();
			return;
		}

		int		iCurrentValue	= vGuildSKill.a_btLevel * (int)vSkillData.a_fPerLevel;
		int		iNextLevel		= (vGuildSKill.a_btLevel + 1) * (int)vSkillData.a_fPerLevel;
		string	strMessage	= string.Format( Localization.Get("text_key_ui_guild_msg_001"), vSkillData.a_iNeedSkillPoint, vSkillData.a_strNoun, iCurrentValue, iNextLevel);
		SkillMgrMessage( strMessage, CreateEventDelegate( this, "DoUpgradeAccessoryBuff", vGuildSKill.a_btLevel, (vGuildSKill.a_btLevel + 1) ) );	
	}
	
	private void DoUpgradeAccessoryBuff( int iCurrentLevel, int iNextLevel  )
	{
		TM_GuildSkillData	vSkillData	= TM_GuildChartDataMgr.m_dicGuildSkillDATA[ TM_GuildSkillKind.AccessoryBuff ];
		TM_GuildSkill		vGuildSKill	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ 3 ];

		// Sends request code 2 with the accessory skill id. The response carries action 5 and the
		// next level.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 2, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, 0, vSkillData.a_iID, CreateEventDelegate( this, "OnUpgradeAccessoryResponse", (byte)5, (long)vGuildSKill.a_eSkillKind, iNextLevel, vSkillData.a_strNoun ) ) );
	}
	
	private void OnUpgradeAccessoryResponse( byte btAction, long lTargetNo, int iValue, string strName )
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTargetNo, iValue, strName );
		}
	}

	public void OnResetETCbuff()
	{
		if( TM_GuildMemberPositionType.owner != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition )
		{
			return;
		}

		// 서브무기, 방어구, 장신구 버프가 하나라도 있어야 초기화할 수 있다.
		int	iSum	= 0;
		// The skill kind maps to slot kind − 1, and the loop stops before kind 5. So it sums slots
		// from SubWeaponBuff's slot (1) up to slot 3, leaving out the weapon slot 0.
		for( TM_GuildSkillKind eKind = TM_GuildSkillKind.SubWeaponBuff; (int)eKind < 5; ++eKind )
		{
			iSum	+= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[ (int)( eKind - 1 ) ].a_btLevel;
		}
		long	lOdin	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources( TM_ResourceType.odin );
		
		// If no buff has been raised, or the player has less odin than the reset price, the method
		// returns without any message.
		if( 0 == iSum || TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildSkillResetPrice] > lOdin )
		{//올려진 버프가 없거나, 초기화 하기에는 오딘이 부족하잖아!
			return;
		}

		string	strMessage	= string.Format(Localization.Get("text_key_ui_guild_msg_002"), TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.GuildSkillResetPrice] );
		SkillMgrMessage( strMessage, CreateEventDelegate( this, "DoSkillReset" ));	
	}
	
	private void DoSkillReset()
	{
		// Sends request code 4 with no skill id. The response carries action 4 with zero values
		// and an empty name.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 4, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, 0, 0, CreateEventDelegate( this, "OnSkillResetResponse", (byte)4, 0, 0, string.Empty ) ) );
	}
    
	private void OnSkillResetResponse( byte btAction, long lTargetNo, int iValue, string strName )
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTargetNo, iValue, strName );
		}
	}

	/// <summary>
	/// Only the Yes button gets a delegate. No has a null entry, so it only closes the box.
	/// </summary>
	private void SkillMgrMessage( string strMsg, EventDelegate vYesDelegate )
	{
		TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, strMsg, new string[] { "text_key_ui_yes", "text_key_ui_no" },
		new EventDelegate[][]
		{
			new EventDelegate[] { vYesDelegate },
			null,
		}, true );
	}
	
	/// <summary>
	/// A one-button error box, shown when the guild has no skill points left.
	/// </summary>
	private void NotEnoughSkillPoint()
	{
		TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_ui_guild_skill_error_001"), new string[] { "text_key_ui_ok" },	null, true );
	}
	
	/// <summary>
	/// A one-button error box, shown when the chosen skill is already at its chart's max level.
	/// </summary>
	private void MaximumSkillLevel()
	{
		TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_ui_guild_skill_error_002"), new string[] { "text_key_ui_ok" },	null, true );
	}
}
