/*
 * Runs the territory status popup and its tab views. ResetCTRL stores the map data, shows the
 * popup, shows or hides tabs by the guild war state and opens the configured first view.
 * OnTabChagne hides the current view, shows the new one and hands it this controller so it can
 * read a_vMapDATA. DoClose resets the toggles and views to the first tab and hides the popup.
 */
using UnityEngine;

//
// 길드_영토_현황_UI에 대한 컨트롤러 
//
public class TM_GuildTerritoryStateMgrCtrl : TM_SimpleComp {
	/////////////////////////////////////////////////////////////////////////
	//
	// Type
	//
	#region [ENUM TYPE]
	protected enum TM_TerritoryStateVIewType
	{
		/// <summary>
		/// Values index m_vPopupTabView, and m_eFirstView picks which one ResetCTRL opens.
		/// </summary>
		Personal_rank = 0,
		Plunder_result,
		Guild_rank,

		Count,
	}
	#endregion [ENUM TYPE]


	/////////////////////////////////////////////////////////////////////////
	//
	// Variable
	//
	// { 멤버
	protected TM_GuildTerritoryMapData				m_vMapDATA				= null;
	protected TM_GuildPopupTabView					m_vCurrentTabView		= null;

	[SerializeField] protected TM_GuildPopupTabView[]m_vPopupTabView;
	[SerializeField] protected TM_TerritoryStateVIewType m_eFirstView		= TM_TerritoryStateVIewType.Personal_rank;
	[SerializeField] protected UIToggle[]			m_vTabToggle;
	// }


	/////////////////////////////////////////////////////////////////////////
	//
	// Custom method
	//
	// { 초기화

	/// <summary>
	/// 리셋
	/// </summary>
	/// <param name="vMapDATA">영토 맵 데이터</param>
	public void ResetCTRL(TM_GuildTerritoryMapData vMapDATA)
	{
		// 데이터 참조
		m_vMapDATA								= vMapDATA;

		// UI 활성화
		gameObject.SetActive( true );

		// 영토가 공성중에는 약탈 탭 비활성화
		m_vTabToggle[0].gameObject.SetActive(true);
		// During a territory war the tab at index 1 is hidden and index 2 is shown. With no war or
		// a plunder war it is the reverse, and any other state leaves both as they were.
		switch( TM_AccountCtrl.a_eWarState )
		{
		case TM_GuildWarState.Territory:
			m_vTabToggle[1].gameObject.SetActive(false);
			m_vTabToggle[2].gameObject.SetActive(true);
			break;
		case TM_GuildWarState.Nothing:
		case TM_GuildWarState.Plunder:
			m_vTabToggle[1].gameObject.SetActive(true);
			m_vTabToggle[2].gameObject.SetActive(false);
			break;
		}

		// 첫탭 활성화
		OnTabChagne(m_vPopupTabView[(int)m_eFirstView]);
	}

	// 탭을 변경한다
	// 버튼에서 등록해서 사용한다
	public void OnTabChagne(TM_GuildPopupTabView vTabView)
	{
		if( null == vTabView )			return;
		// Re-selecting the open view does nothing, so ResetTabView is not called twice.
		if( m_vCurrentTabView == vTabView )		return;

		// 기존거 감추고
		if( null != m_vCurrentTabView ) {
			m_vCurrentTabView.gameObject.SetActive(false);
		}

		// 새거 새로
		m_vCurrentTabView						= vTabView;
		m_vCurrentTabView.gameObject.SetActive(true);
		// Each switch resets the new view with this controller as its owner.
		m_vCurrentTabView.ResetTabView(this);
	}

	public void DoClose()
	{
		// 탭의 토글 버튼 초기화
		m_vCurrentTabView = null;
		// The current view was cleared just above, so the next ResetCTRL opens its first view even
		// if that view was the one already open.
		m_vTabToggle[0].Set( true, true );
		m_vTabToggle[1].Set( false, true );
		m_vTabToggle[2].Set( false, true );

		// View 0 is left active and the others hidden, matching the first toggle.
		m_vPopupTabView[0].gameObject.SetActive(true);
		m_vPopupTabView[1].gameObject.SetActive(false);
		m_vPopupTabView[2].gameObject.SetActive(false);
		
		// UI 비활성화
		gameObject.SetActive( false );
	}
	// }

	/////////////////////////////////////////////////////////////////////////
	//
	
	public TM_GuildTerritoryMapData a_vMapDATA
	{
		get
		{
			return m_vMapDATA;
		}
	}
}
