/*
 * Shows the management page for the player's current guild: name, recruit settings, grade, region,
 * description, honor, symbol and member list. ResetInnerFrame fills the labels and symbol from
 * a_vGUILD. It then rebuilds the member list either from the members cached on the account
 * controller or, when none are cached, from a member-load API coroutine that calls back
 * OnMemberResponse. The management, skill and invite buttons open controllers owned by the parent
 * view. Clicking another member's row opens the member detail controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// <para>
///	'길드 정보 - 관리' 페이지의 정보를 보여주는 클래스입니다.
/// </para>
/// </summary>
[AddComponentMenu("")]
public class TM_GuildInManagementInnerFrame : TM_GuildViewInnerFrameBase
{
	
	/// <summary>
	/// Each value indexes m_vInfomationLabels, so the inspector array must follow this order.
	/// </summary>
	protected enum TM_InfoInnerLabel { guild_name = 0, recruit_level, recruit_type, guild_grade, recruit_region, guild_members, guild_description, guild_honor, count };
	
	[SerializeField] protected UIPanel m_vGuildMemberListPanel;
	[SerializeField] protected UIScrollView m_vGuildMemberListScrollView;
	[SerializeField] protected UIGrid m_vGuildMemberListGrid;
	[SerializeField] protected UISprite[] m_vSymbol;
	[SerializeField] protected UILabel[] m_vInfomationLabels;
	[SerializeField] protected UILocalize m_vSwitchTitle;
	[SerializeField] protected UIPanel m_vNoticePanel;
	[SerializeField] protected UIScrollView m_vNoticeScrollView;
	[SerializeField] protected UITable m_vNoticeTable;
	[SerializeField] protected UIInput m_vNoticeInput;
	[SerializeField] protected GameObject m_vOpenInput;
	[SerializeField] protected GameObject m_vInputSet;
	
	private const string m_strGuildListItem = "Prefabs/UI/Guild/ui_guild_member_item";
	
	public override void ResetInnerFrame(TM_GuildBaseView vParentView)
	{
		base.ResetInnerFrame(vParentView);
		// Returns when there is no guild, so every later step can read a_vGUILD without a null
		// check.
		if (null == m_vParentView || null == a_vGUILD) { return; }
			
		ResetLabels();
		ResetSymbol();
		// A null or empty cached member list triggers a server load with OnMemberResponse as the
		// callback. Otherwise the cached list is rendered directly, so both paths end in
		// OnMemberResponse.
		if(null == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers || 0 >= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Count) { StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, this.CreateEventDelegate(this, "OnMemberResponse"))); }
		else { OnMemberResponse(TM_Util.ListToArray(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers)); }
	}

	private void OnMemberResponse(TM_GuildMember[] vGuildMemberDATA)
	{
		// Clears first so a repeated refresh does not stack rows. A null response leaves the list
		// empty and the member count is still refreshed.
		ClearGuildMemberList();
		if(vGuildMemberDATA != null) { EntryGuildMemberList(vGuildMemberDATA); }
		StartCoroutine(ResetGuildMembers());
	}
	
	private void ResetSymbol()
	{
		// Splits the guild's symbol ID back into the four part indices packed by the creation
		// screen. Each byte is the index into the symbol chart list for its part.
		byte[] iDATA = System.BitConverter.GetBytes(a_vGUILD.a_iSymbolID);
		
		TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark;
		TM_GuildSymbolMarkData rcMark = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][iDATA[(int)eType]] as TM_GuildSymbolMarkData;
		m_vSymbol[0].spriteName = rcMark.a_strMarkSpriteName;
		
		eType = TM_GuildSymbolPartType.Mark_color;
		TM_GuildSymbolColorData rcMarkColor = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][iDATA[(int)eType]] as TM_GuildSymbolColorData;
		m_vSymbol[0].color = rcMarkColor.a_vColor;
		
		eType = TM_GuildSymbolPartType.Frame;
		// A frame index beyond the frame list falls back to entry 0.
		if(iDATA[(int)eType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eType].Count) { iDATA[(int)eType] = 0; }
		TM_GuildSymbolFrameData rcFrame = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][iDATA[(int)eType]] as TM_GuildSymbolFrameData;
		m_vSymbol[1].spriteName = rcFrame.a_strFrameSpriteName;	
		
		eType = TM_GuildSymbolPartType.Frame_color;
		TM_GuildSymbolColorData rcFrameColor = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][iDATA[(int)eType]] as TM_GuildSymbolColorData;
		m_vSymbol[1].color = rcFrameColor.a_vColor;
	}
	

	
	private void ResetLabels()
	{
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_name], "text_key_ui_format_val", new object[]{ a_vGUILD.a_strGuildName });
		TM_GuildRecruitLevelData rcGuildLevel = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>(TM_GuildRecruitCondition.Recruit_Level, a_vGUILD.a_btGuildRecruitLevel);
		TM_GuildRecruitTypeData rcGuildType = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitTypeData>(TM_GuildRecruitCondition.Recruit_Type, (int)a_vGUILD.a_eGuildRecruitType);
		TM_GuildRecruitRegionData rcGuildRegion = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitRegionData>(TM_GuildRecruitCondition.Recruit_Region, a_vGUILD.a_iGuildRecruitRegion);
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_level], "text_key_ui_recruit_level", new object[]{ rcGuildLevel.a_iLevel });
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_type], rcGuildType.a_strTypeNameKEY, new object[]{ string.Empty });
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_grade], "text_key_ui_guild_grade", new object[]{ TM_GuildChartDataMgr.GetGrade(a_vGUILD.a_iHonor) });
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.recruit_region], rcGuildRegion.a_strRegionNameKEY, new object[]{ string.Empty });
		// The member count label is filled later by this coroutine, because it counts grid rows
		// rather than reading guild data.
		StartCoroutine(ResetGuildMembers());
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_description], "text_key_ui_format_val", new object[]{ a_vGUILD.a_strDescription });
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_honor], "text_key_ui_format_wealth", new object[]{ a_vGUILD.a_iHonor });
	}

	private IEnumerator ResetGuildMembers()
	{
		// Waits until the end of the frame before counting the grid's children, so the count is
		// read only after this frame's list rebuild.
		yield return new WaitForEndOfFrame();
		ResetFormatKEY(m_vInfomationLabels[(int)TM_InfoInnerLabel.guild_members], "text_key_ui_format_val_per_val", new object[]{m_vGuildMemberListGrid.GetChildList().Count, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.MaxinumMember] });
	}
	
	/// <summary>
	/// 길드 관리 버튼을 눌렀을때 호출하는 함수.
	/// </summary>
	public void OnGuildManagement()
	{
		if( null == m_vParentView.a_vGuildSettingCTRL || null == a_vGuildPersonalInfo ) { return; }
		// The viewer's position selects a row from the position chart, and its authority decides
		// what the settings controller allows.
		TM_GuildPositionData rcPositionData = TM_GuildChartDataMgr.m_dicGuildPositionDATA[a_vGuildPersonalInfo.a_ePosition];
		// Disbanding is offered only when the list has at most one row, that is, the viewer alone.
		bool bDisbandGuild = (m_vGuildMemberListGrid.GetChildList().Count > 1) ? false: true;
		m_vParentView.a_vGuildSettingCTRL.gameObject.SetActive(true);
		m_vParentView.a_vGuildSettingCTRL.ResetCTRL(bDisbandGuild, rcPositionData.a_eAuthority);
	}
	
	/// <summary>
	/// 길드 스킬의 관리 버튼을 눌렀을때 호출하는 함수.
	/// </summary>
	public void OnGuildSkillManagement()
	{
		if( null == m_vParentView.a_vGuildSkillCTRL ) { return; }
		m_vParentView.a_vGuildSkillCTRL.gameObject.SetActive(true);
		m_vParentView.a_vGuildSkillCTRL.ResetCTRL();
	}
	
	/// <summary>
	/// 길드 가입 확인(초대) 버튼을 눌렀을때 호출하는 함수.
	/// </summary>
	public void OnGuildInviteManagement()
	{
		if(null == m_vParentView.a_vGuildInviteCTRL) { return; }
		m_vParentView.a_vGuildInviteCTRL.gameObject.SetActive(true);
		m_vParentView.a_vGuildInviteCTRL.ResetCTRL();
	}
	
	/// <summary>
	/// 리스트에 포함된 자식들을 제거하는 함수.
	/// </summary>
	private void ClearGuildMemberList()
	{
		List<Transform> vList = m_vGuildMemberListGrid.GetChildList();
		foreach(Transform trDATA in vList) { TM_UIBase.a_vCurrentUI.DestroyUI(trDATA.gameObject); }		
	}
	
	/// <summary>
	/// 길드 유저 리스트 Instantiate 함수.
	/// </summary>
	private void EntryGuildMemberList(TM_GuildMember[] vGuildMember)
	{
		for(int i = 0; i < vGuildMember.Length; i++)
		{
			GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(m_strGuildListItem, m_vGuildMemberListGrid.transform, i.ToString());
			if(null == vObj) continue;
			
			TM_GuildMemberItemCtrl vItemCTRL = vObj.GetComponent<TM_GuildMemberItemCtrl>();
			// A loaded item without TM_GuildMemberItemCtrl is destroyed so no inert row stays in
			// the grid.
			if(null == vItemCTRL) { TM_UIBase.a_vCurrentUI.DestroyUI(vObj); }
			else
			{
				EventDelegate rcEvent = null;
				// Other members' rows get a click event carrying their member data. The viewer's
				// own row gets none, and instead its position from the server list is copied into
				// the account's personal guild info.
				if(vGuildMember[i].a_lMemberID != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO)	{ rcEvent = this.CreateEventDelegate(this, "OnMemberItemReaction", vGuildMember[i]); }
				else { TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition = vGuildMember[i].a_eMemberPosition; }
			    vItemCTRL.ResetITEM(vGuildMember[i], a_vGUILD, rcEvent);
			}
		}
		
		// Resets scroll position, clip offset and grid layout so the refreshed list starts at the
		// top.
		m_vGuildMemberListScrollView.transform.localPosition = new Vector3(0, 0, 0);
		m_vGuildMemberListPanel.clipOffset = new Vector2(0, 0);
		m_vGuildMemberListScrollView.ResetPosition();
		m_vGuildMemberListGrid.repositionNow = true;
	}
	
	/// <summary>
	/// OnClick 이벤트 처리 함수.
	/// 유저 리스트중 특정 유저지정시 (상세정보 화면)UI 활성화 함수
	/// </summary>
	private void OnMemberItemReaction(TM_GuildMember vMember)
	{
		// Ignored when the detail controller, the clicked member or the viewer's own guild info is
		// missing. This frame is passed along so the detail controller can refer back to it.
		if(null == m_vParentView.a_vGuildMemberCTRL || null == vMember || null == a_vGuildPersonalInfo) { return; }
		m_vParentView.a_vGuildMemberCTRL.gameObject.SetActive(true);
		m_vParentView.a_vGuildMemberCTRL.ResetCTRL(vMember, this);	
	}
}
