/*
 * A popup with two tabs, Setting and Request, that keeps at most one tab view active. ResetCTRL
 * stores the destroy flag and the authority array, which tab views read back through the two
 * properties. It then hides every tab and opens m_eFirstView through OnTabChagne. OnTabChagne
 * hides the previous view and calls ResetTabView on the new one. DoClose clears the current view,
 * moves the toggles back to Setting and hides the popup.
 */
using UnityEngine;

/// <summary>
/// 길드 설정/가입신청 관리 창
/// </summary>
public class TM_GuildSettingMgrCtrl : TM_SimpleComp 
{
	protected enum TM_SettingVIewType
	{
		Setting = 0,
		Request,
		Count,
	}

	protected TM_AuthorityType[]	m_vAuthority;
	protected bool					m_CanDestroy;

	protected TM_GuildPopupTabView	m_vCurrentTabView;
	[SerializeField] protected TM_GuildPopupTabView[]	m_vPopupTabView;
	[SerializeField] protected TM_GuildSettingMgrCtrl.TM_SettingVIewType	m_eFirstView;
	
	[SerializeField] protected UIToggle[]				m_vTabToggle;
	////////////////////////////////////////////////////////////////////////////////////////////////////
	public TM_AuthorityType[] a_vAuthority
	{
		get{return m_vAuthority;}
	}

	public bool a_CanDestroy
	{
		get{return m_CanDestroy;}
	}

	public void ResetCTRL( bool canDestroy, TM_AuthorityType[] vAuthority )
	{
		m_vAuthority = vAuthority;
		m_CanDestroy = canDestroy;

		// The tab array must hold exactly Count (2) views, because enum values index it. Otherwise
		// the popup hides itself without showing anything.
		if( m_vPopupTabView.Length != (int)TM_SettingVIewType.Count )
		{
			gameObject.SetActive( false );
			return;
		}

		for( int i = 0; i < m_vPopupTabView.Length; ++i )
		{
			m_vPopupTabView[i].gameObject.SetActive( false );
		}
		// Clearing the current view first keeps OnTabChagne from returning early when the first
		// view is the one that was shown last time.
		m_vCurrentTabView = null;
		OnTabChagne( m_vPopupTabView[(int)m_eFirstView] );

	}
	
	public void OnTabChagne( TM_GuildPopupTabView vTabView )
	{
		if( null == vTabView )
		{
			return;
		}
		
		// Choosing the tab that is already shown does nothing, so ResetTabView is not run again.
		if( m_vCurrentTabView == vTabView )
		{
			return;
		}

		if( null != m_vCurrentTabView )
		{
			m_vCurrentTabView.gameObject.SetActive( false );
		}

		m_vCurrentTabView = vTabView;
		m_vCurrentTabView.gameObject.SetActive( true );
		m_vCurrentTabView.ResetTabView( this );
	}

	public void DoClose()
	{
		m_vCurrentTabView = null;
		// The toggles are put back so that Setting is selected the next time the popup opens.
		m_vTabToggle[(int)TM_SettingVIewType.Setting].Set( true, true );
		m_vTabToggle[(int)TM_SettingVIewType.Request].Set( false, true );
			
		gameObject.SetActive( false );
	}
}
