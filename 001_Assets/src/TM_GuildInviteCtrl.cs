/*
 * Loads a list of players who can be invited and shows one row per player in a scrolling grid.
 * ResetCTRL starts the load coroutine, passing a delegate that names OnUserResponse by string, so
 * renaming that method breaks the link without a compile error. The response clears any old rows
 * and builds a new one for each player. It then resets the scroll view. Each row is also handed a
 * delegate to OnFriendInviteResult, so the scroll view can be reset again after an invite.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM_GuildInviteMgrCtrl : TM_SimpleComp
{
	[SerializeField] protected UIPanel			m_vPanel;			
	[SerializeField] protected UIScrollView		m_vScrollView;		
	[SerializeField] protected UIGrid			m_vGrid;

	private const string	m_strInviteFirendITEM	= "Prefabs/UI/Guild/ui_guild_playerlist_item";
	////////////////////////////////////////////////////////////////////////////////////////////////////
	public void ResetCTRL()
	{
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_INVITE_FRIEND( CreateEventDelegate( this, "OnUserResponse" ) ) );
	}
	
	private void OnUserResponse( TM_GuildUserDATA[] vFRIENDs )
	{
		DoClearList();

		if( null != vFRIENDs && 0 < vFRIENDs.Length )
		{
			DoEntryList( vFRIENDs );
		}

		OnFriendInviteResult();
	}
	
	private void DoClearList()
	{
		List<Transform> listTRAN = m_vGrid.GetChildList();
		for( int i = 0; i < listTRAN.Count; i++ )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( listTRAN[i].gameObject );
		}
	}
	
	private void DoEntryList( TM_GuildUserDATA[] vFRIENDs )
	{
		for( int i = 0; i < vFRIENDs.Length; ++i )
		{
			// Rows are named by their index ("0", "1", ...). A row that fails to spawn is skipped,
			// so the grid can end up with fewer rows than there are players.
			GameObject oUI = TM_UIBase.a_vCurrentUI.AddDynamicUI( "Prefabs/UI/Guild/ui_guild_playerlist_item", m_vGrid.transform, string.Format( "{0}", i ) );
			if( null == oUI )
			{
				continue;
			}
			
			// 친구 정보 셋팅
			TM_GuildPlayerListItemCtrl vITEM = oUI.GetComponent<TM_GuildPlayerListItemCtrl>();
			// A spawned row without the list-item component is destroyed at once, so the grid only
			// keeps rows that were filled in.
			if( null == vITEM )
			{
				TM_UIBase.a_vCurrentUI.DestroyUI( oUI );
				continue;
			}
			// 그냥 기본!	
			vITEM.ResetITEM( TM_GuildPlayerListItemType.Invite, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, vFRIENDs[i], false, CreateEventDelegate( this, "OnFriendInviteResult" ) );
		}
	}

	private void OnFriendInviteResult()
	{
		// The scroll view's offset and the panel's clip offset are zeroed before ResetPosition.
		// Then repositionNow asks the grid to lay out its children again on its next update.
		m_vScrollView.transform.localPosition = new Vector3( 0, 0, 0 );
		m_vPanel.clipOffset = new Vector2( 0, 0 );
		
		m_vScrollView.ResetPosition();
		m_vGrid.repositionNow = true;
	}
}
