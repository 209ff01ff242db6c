/*
 * List row for one server. ResetITEM copies a TM_ServerItem into the row's labels, colour tints
 * and icons. EnableSelectSet shows or hides the selection highlight. A click is forwarded to the
 * login screen only when that screen is the current UI. Each optional widget is skipped when
 * unassigned, but the two labels are passed straight to ResetFormatKEY.
 */
using UnityEngine;

[AddComponentMenu( "TMComponent/Server Item Ctrl" )]
public class TM_ServerItemCtrl : TM_SimpleComp
{
	[SerializeField] protected UILabel m_vServerName;
	[SerializeField] protected UILabel m_vServerCondition;
	[SerializeField] protected UISprite m_vPointColor;
	[SerializeField] protected UILabel m_vConditionColor;
	[SerializeField] protected GameObject m_vNickIcon;
	[SerializeField] protected GameObject m_vNewIcon;
	[SerializeField] protected GameObject m_vNewFX;
	[SerializeField] protected GameObject m_vSelectSet;

	protected TM_ServerItem m_vItem;

	#region UNITY
	public TM_ServerItemCtrl()
	{
	}
	#endregion

	#region FUNC
	public void ResetITEM( TM_ServerItem vItem )
	{
		// A null item keeps the previous item and its visuals.
		if ( vItem == null )
		{
			return;
		}

		m_vItem = vItem;

		ResetFormatKEY( m_vServerName, m_vItem.a_strNameKey );
		ResetFormatKEY( m_vServerCondition, m_vItem.a_strConditionKey );
		if ( m_vPointColor != null )
		{
			// ParseColor24 reads six hex digits starting at offset 0; for example, ff0000 is red.
			m_vPointColor.color = NGUIText.ParseColor24( m_vItem.a_strConditionColor, 0 );
		}
		if ( m_vConditionColor != null )
		{
			m_vConditionColor.color = NGUIText.ParseColor24( m_vItem.a_strConditionColor, 0 );
		}
		if ( m_vNickIcon != null )
		{
			m_vNickIcon.SetActive( m_vItem.a_bHasNick );
		}
		if ( m_vNewIcon != null )
		{
			// The icon and the effect both follow the same New flag.
			m_vNewIcon.SetActive( m_vItem.a_bNew );
		}
		if ( m_vNewFX != null )
		{
			m_vNewFX.SetActive( m_vItem.a_bNew );
		}
	}

	public void EnableSelectSet( bool bEnable )
	{
		if ( m_vSelectSet )
		{
			m_vSelectSet.SetActive( bEnable ? true : false );
		}
	}
	#endregion

	#region UI CALL
	public void OnSelectServer( TM_ServerItemCtrl vCtrl )
	{
		// On any other screen the cast yields null, so the click does nothing.
		TM_LoginUI vUI = TM_UIBase.a_vCurrentUI as TM_LoginUI;

		if ( vUI )
		{
			vUI.OnSelectServer( vCtrl );
		}
	}
	#endregion

	#region GET
	public TM_ServerItem a_vItem{ get{ return m_vItem; } }
	#endregion
}
