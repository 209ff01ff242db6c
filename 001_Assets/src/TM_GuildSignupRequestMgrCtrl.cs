/*
 * Shows the guild join requests, one row per request in a scrolling grid. OnSignupRequestResponse
 * receives the request array and the parent view. It clears the old rows, builds a RequestCancel
 * row for each entry, then resets the scroll view. DoClose asks the server for recommended guilds
 * and sends the reply to the current inner frame's OnRecommendResponse.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM_GuildSignupRequestMgrCtrl : TM_SimpleComp 
{
	protected TM_GuildBaseView		m_vParentView;

	[SerializeField] protected UIPanel	m_vPanel;
	[SerializeField] protected UIScrollView	m_vScrollView;
	[SerializeField] protected UIGrid	m_vGrid;

	private const string 	m_strGuildListItem	= "Prefabs/UI/Guild/ui_guild_list_item";

	private void OnSignupRequestResponse( TM_GuildListDATA[] vJoinRequestDATA, TM_GuildBaseView vParentView )
	{
		// A null or empty array only clears the list. m_vParentView is not updated in that case
		// and keeps its previous value.
		if( null == vJoinRequestDATA || 0 >= vJoinRequestDATA.Length )
		{
			DoClearList();
			return;
		}

		// The parent view is stored before the rows are built, because every row receives it in
		// ResetITEM.
		m_vParentView = vParentView;
		DoClearList();
		DoEntryList( vJoinRequestDATA );
	}

	private void DoClearList()
	{
		List<Transform> listTRAN = m_vGrid.GetChildList();

		foreach( Transform eachTRAN in listTRAN )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( eachTRAN.gameObject );
		}
	}
	
	private void DoEntryList( TM_GuildListDATA[] vJoinRequestDATA )
	{
		for( int i = 0; i < vJoinRequestDATA.Length; i++ )
		{
			// Rows are named by index. A row that fails to spawn or lacks TM_GuildListItemCtrl is
			// skipped or destroyed.
			GameObject oUI = TM_UIBase.a_vCurrentUI.AddDynamicUI( m_strGuildListItem, m_vGrid.transform, string.Format( "{0}", i ) );
			if( null == oUI )
			{
				continue;
			}

			TM_GuildListItemCtrl vITEM = oUI.GetComponent<TM_GuildListItemCtrl>();
			if( null == vITEM )
			{
				TM_UIBase.a_vCurrentUI.DestroyUI( oUI );
				continue;
			}

			vITEM.SetGuildData( vJoinRequestDATA[i] );
			// Each row gets the guild number of its request and the parent view, in RequestCancel
			// mode.
			vITEM.ResetITEM( TM_GuildListItemType.RequestCancel, vJoinRequestDATA[i].a_iGuildNo, m_vParentView );
		}
		
		RefreshList();
	}
	
	public void RefreshList()
	{
		m_vScrollView.transform.localPosition = new Vector3( 0, 0, 0 );
		m_vPanel.clipOffset = new Vector2( 0, 0 );
		
		m_vScrollView.ResetPosition();
		m_vGrid.repositionNow = true;
	}

	public void DoClose()
	{
		TM_GuildUI	vGUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
		// The reply is routed to whichever inner frame is current when this runs, named by the
		// method string "OnRecommendResponse".
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_RECOMMEND( CreateEventDelegate( vGUI.a_vCurrView.a_vCurrInnerFrame, "OnRecommendResponse" ) ) );
	}
}
