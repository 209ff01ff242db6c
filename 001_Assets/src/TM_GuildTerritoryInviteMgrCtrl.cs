/*
 * Rebuilds the list of guild members who can be invited into a territory slot. ResetCTRL clears
 * the grid and adds one item per guild member, except the player and anyone already placed in a
 * bot slot of the current territory frame. Each item's click is bound to that frame's
 * OnSelectGuildMember with the member and the slot index, and the view is then scrolled back to
 * its start.
 */
using UnityEngine;
using System.Collections.Generic;

//
// 길드_영토_초대_설정_UI에 대한 컨트롤러
//
public class TM_GuildTerritoryInviteMgrCtrl : TM_SimpleComp {
	/////////////////////////////////////////////////////////////////////////
	//
	// Variable
	//
	// { 멤버

	// UI
	[SerializeField] protected UIPanel				m_vPanel;
	[SerializeField] protected UIScrollView			m_vScrollView;
	[SerializeField] protected UIGrid				m_vGrid;

	// 리소스 경로
	const string m_strInviteMemberITEM = "Prefabs/UI/Guild/ui_guild_member_item";

	// }


	/////////////////////////////////////////////////////////////////////////
	//
	// Custom method
	//
	// { 초기화

	// 초대 할수 있는 길드멤버 리셋
	public void ResetCTRL(TM_GuildMemberItemCtrl vCtrl, int iSlotIndex)
	{
		// Grid 클리어
		List<Transform> grid_child				= m_vGrid.GetChildList();
		foreach( Transform item in grid_child ) {
			TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
		}


		// Item names come from the member's index in the guild list, so skipped members leave gaps
		// in the numbering.
		for( int i=0; i<TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Count; ++i ) {
			TM_GuildMember v_data				= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers[i];
			if( v_data == null ) continue;

			// 본인은 제외 ( 본인 UID와 같으면 ) 
			if( v_data.a_lMemberID == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO ) {
				continue;
			}

			// 이미 Deny가 되어 있는지 확인한다
			TM_GuildUI guildUI					= TM_UIBase.a_vCurrentUI as TM_GuildUI;
			
			// If the current UI is not a guild UI, or its inner frame is not a territory frame,
			// every member is skipped and the list stays empty.
			if( guildUI == null ) continue;
				
			TM_GuildTerritoryInnerFrame innerFrame= guildUI.a_vCurrView.a_vCurrInnerFrame as TM_GuildTerritoryInnerFrame;
			if( innerFrame == null ) continue;

			bool isDuplicate					= false;
			// Scans every bot slot, so a member already placed in any slot is not offered again.
			for( int iList = 0; iList<innerFrame.a_vTerritoryBotSlots.Length; iList ++ ) {
				if( innerFrame.a_vTerritoryBotSlots[iList] != null && innerFrame.a_vTerritoryBotSlots[iList].a_vGuildMember != null && innerFrame.a_vTerritoryBotSlots[iList].a_vGuildMember.a_lMemberID == v_data.a_lMemberID ) {
					isDuplicate					= true;
				}
			}
			if( isDuplicate ) continue;


			// Item 생성
			GameObject vObj						= TM_UIBase.a_vCurrentUI.AddDynamicUI( m_strInviteMemberITEM, m_vGrid.transform, i.ToString() );
			if( null == vObj ) continue;

			TM_GuildMemberItemCtrl vCTRL		= vObj.GetComponent<TM_GuildMemberItemCtrl>();
			if( null == vCTRL ) {
				TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
			}
			else {
				// The delegate targets the territory frame, so picking an item goes to that frame
				// with this member and the slot index given to ResetCTRL.
				vCTRL.ResetITEM( v_data, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild, CreateEventDelegate(innerFrame, "OnSelectGuildMember", v_data, iSlotIndex) );
			}
		}
		
		// ScrollView 초기화
		m_vScrollView.transform.localPosition	= new Vector3(0, 0, 0);
		m_vPanel.clipOffset						= new Vector2(0, 0);
		// Position, clip offset and ResetPosition together return the view to its start before the
		// grid repositions.
		m_vScrollView.ResetPosition();
		m_vGrid.repositionNow					= true;
	}

	 // }
}
