/*
 * Shows one guild member with ban, demote, promote and hand-over buttons, and sends those changes
 * to the server. ResetCTRL must run first: it stores the member, the parent frame and the cached
 * guild info, and it disables the object if any of these is missing. ResetAuthorityByButtons reads
 * the viewer's position chart and compares ranks. From that it chooses which of each
 * Active/InActive button pair is shown. Each action starts a DoAPI_GUILD_SAVE_MEMBER coroutine
 * whose delegate carries the values the response handler needs. The handler then updates the local
 * member, redraws the row and forwards the change through TM_GuildUI.SendCS_GUILD_REQ.
 */
using UnityEngine;

public class TM_GuildMemberMgrCtrl : TM_SimpleComp
{	
	/// <summary>
	/// The values are used as indices into m_vManagementButtons, so the order here must match the
	/// order of that serialized array.
	/// </summary>
	protected enum TM_GuildMemeberMgrButtons
	{
		Ban_Active = 0,
		Ban_InActive,
		Demotion_Active,
		Demotion_InActive,
		Promotion_Active,
		Promotion_InActive,
		Mandate,
	}

	protected TM_GuildPersonalInfomation		m_vGuildPersonalInfo;
	protected TM_Guild							m_vGuild;
	protected TM_GuildMember					m_vMember;
	protected TM_GuildInManagementInnerFrame	m_vParent;

	/// <summary>
	/// Holds one GameObject per enum value. Of each Active/InActive pair, exactly one is shown.
	/// </summary>
	[SerializeField] protected GameObject[]		m_vManagementButtons;
	[SerializeField] protected TM_GuildMemberItemCtrl m_vMemberITEM;
	////////////////////////////////////////////////////////////////////////////////////////////////////
	public void ResetCTRL( TM_GuildMember vMember, object vParent )
	{
		m_vParent = vParent as TM_GuildInManagementInnerFrame;
		// Comparing the component to false uses Unity's object-to-bool conversion, which catches
		// both a null reference and a destroyed component. On this early return, the fields from
		// any earlier call stay as they were.
		if( false == m_vMemberITEM ||
			null == vMember ||
			null == m_vParent )
		{
			gameObject.GetComponent<TM_GameObjCtrl>().Disable();
			return;
		}

		m_vGuildPersonalInfo	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo;
		m_vGuild				= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild;

		m_vMember = vMember;
		m_vMemberITEM.ResetITEM( vMember, m_vParent.a_vGUILD );
		ResetAuthorityByButtons();
	}

	private void ResetAuthorityByButtons()
	{
		// The position chart is looked up by the viewer's own position. If the dictionary has no
		// entry for it, this indexer throws.
		TM_GuildPositionData	vPositionDATA	= TM_GuildChartDataMgr.m_dicGuildPositionDATA[ TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition ];
		TM_GuildMemberPositionType	eMyPosition	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition;
		TM_GuildMemberPositionType	eMemberPosition	= m_vMember.a_eMemberPosition;

		// True only when the viewer's position value is strictly greater than the member's. Equal
		// ranks give false, so peers never get the active buttons.
		bool	bOverPosion				= ( eMyPosition <= eMemberPosition ? false : true );

		// 강퇴 권한
		bool	bIsUse	= ( IsUse( vPositionDATA.a_eAuthority[2] ) && bOverPosion );
		// The ban button is active only when authority slot 2 is Possible and the viewer outranks
		// the member.
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Ban_Active ].SetActive( bIsUse );
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Ban_InActive ].SetActive( !bIsUse );

		// 강등 권한
		bIsUse	=  ( IsUse( vPositionDATA.a_eAuthority[1] ) && bOverPosion );
		// Demotion also needs the member's position value to be above 0, so a member at value 0
		// cannot be demoted further.
		bool	bPossible	= ( eMemberPosition > 0 && eMemberPosition < eMyPosition && bIsUse );
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Demotion_Active ].SetActive( bPossible );
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Demotion_InActive ].SetActive( !bPossible );

		// 승급 권한
		bPossible	= ( eMemberPosition < eMyPosition && (int)eMemberPosition < 200 && bIsUse );
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Promotion_Active ].SetActive( bPossible );
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Promotion_InActive ].SetActive( !bPossible );

		// 권한 위임	
		m_vManagementButtons[ (int)TM_GuildMemeberMgrButtons.Mandate ].SetActive( eMyPosition == TM_GuildMemberPositionType.owner );
	}

	private bool IsUse( TM_AuthorityType eTYPE )
	{
		return TM_AuthorityType.Possible == eTYPE ? true : false;
	}

	public void OnMandate()
	{
		// Sends request code 1 with position 255. The response delegate carries action 2, the
		// member id, 255 and the name.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 1, m_vGuildPersonalInfo.a_iGuildNo, m_vMember.a_lMemberID, 255, 0, CreateEventDelegate( this, "OnMandateResponse", (byte)2, m_vMember.a_lMemberID, 255, m_vMember.a_strMemberName ) ) );
	}
	
	private void OnMandateResponse( byte btAction, long lTarget, int iUpdatePosition, string strName )
	{
		// The new position comes from the value carried in the delegate, not from the server
		// reply.
		m_vMember.a_eMemberPosition = (TM_GuildMemberPositionType)iUpdatePosition;
		m_vMemberITEM.ResetITEM( m_vMember, m_vParent.a_vGUILD );
		ResetAuthorityByButtons();

		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTarget, iUpdatePosition, strName );
		}
	}

	public void OnBan()
	{
		// Ban uses request code 3. The response carries action 6, with the guild number passed as
		// its value.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 3, m_vGuildPersonalInfo.a_iGuildNo, m_vMember.a_lMemberID, 0, 0, CreateEventDelegate( this, "OnBanResponse", (byte)6, m_vMember.a_lMemberID, m_vGuildPersonalInfo.a_iGuildNo, m_vMember.a_strMemberName ) ) );
	}
	
	private void OnBanResponse( byte btAction, long lUserNo, int iValue, string strName )
	{
		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lUserNo, iValue, strName );
		}

		// After a ban the panel is hidden, because its member is no longer in the guild.
		gameObject.SetActive( false );
	}

	public void OnDemotion()
	{
		// Only elder→member and subowner→elder are handled. Any other position returns without
		// sending a request.
		TM_GuildMemberPositionType		eUpdatePosition	= m_vMember.a_eMemberPosition;
		switch( eUpdatePosition )
		{
		case TM_GuildMemberPositionType.elder:		eUpdatePosition = TM_GuildMemberPositionType.member;		break;
		case TM_GuildMemberPositionType.subowner:	eUpdatePosition = TM_GuildMemberPositionType.elder;			break;
		default:	return;
		}

		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 1, m_vGuildPersonalInfo.a_iGuildNo, m_vMember.a_lMemberID, (byte)eUpdatePosition, 0, CreateEventDelegate( this, "OnDemotionResponse", (byte)2, m_vMember.a_lMemberID, (int)eUpdatePosition, m_vMember.a_strMemberName ) ) );
	}
	
	private void OnDemotionResponse( byte btAction, long lTarget, int iUpdatePosition, string strName )
	{
		m_vMember.a_eMemberPosition = (TM_GuildMemberPositionType)iUpdatePosition;
		m_vMemberITEM.ResetITEM( m_vMember, m_vParent.a_vGUILD );
		ResetAuthorityByButtons();

		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTarget, iUpdatePosition, strName );
		}
	}

	public void OnPromotion()
	{
		// Only member→elder and elder→subowner are handled. Any other position returns without
		// sending a request.
		TM_GuildMemberPositionType		eUpdatePosition	= m_vMember.a_eMemberPosition;
		switch( eUpdatePosition )
		{
		case TM_GuildMemberPositionType.member:		eUpdatePosition = TM_GuildMemberPositionType.elder;			break;
		case TM_GuildMemberPositionType.elder:		eUpdatePosition = TM_GuildMemberPositionType.subowner;		break;
		default:	return;
		}
		
		// The reply goes to OnDemotionResponse, which applies whatever position the delegate
		// carries, so it applies promotions as well.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_MEMBER( 1, m_vGuildPersonalInfo.a_iGuildNo, m_vMember.a_lMemberID, (byte)eUpdatePosition, 0, CreateEventDelegate( this, "OnDemotionResponse", (byte)2, m_vMember.a_lMemberID, (int)eUpdatePosition, m_vMember.a_strMemberName ) ) );
	}
	
	/// <summary>
	/// Follows the same steps as OnDemotionResponse: it applies the carried position, redraws the
	/// row and buttons, then notifies the guild UI if one is current.
	/// </summary>
	private void OnPromotionRepsonse( byte btAction, long lTarget, int iUpdatePosition, string strName )
	{
		m_vMember.a_eMemberPosition = (TM_GuildMemberPositionType)iUpdatePosition;
		m_vMemberITEM.ResetITEM( m_vMember, m_vParent.a_vGUILD );
		ResetAuthorityByButtons();

		TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		if( null != vGuildUI )
		{
			vGuildUI.SendCS_GUILD_REQ( btAction, lTarget, iUpdatePosition, strName );
		}
	}
}
