/*
 * Common base for the send-to-player inner frames. It holds the owning controller passed to
 * ResetInnerFrame and the single message box the frame has open. TryCancel either opens a cancel
 * confirmation or closes the box already open, and confirming runs the parent's exit delegate if
 * there is one.
 */
using UnityEngine;

[System.Serializable]
public class TM_SendItemToPlayerInnerFrameBase : TM_SimpleComp
{
	protected GameObject m_vRequestMsgUI;
	protected TM_SendItemtoPlayerCtrl m_vParent;

	#region UNITY
	public TM_SendItemToPlayerInnerFrameBase()
	{
	}
	#endregion

	#region FUNC
	public virtual void ResetInnerFrame( TM_SendItemtoPlayerCtrl vParent )
	{
		m_vParent = vParent;
	}
	#endregion

	#region UI CALL
	public void TryCancel()
	{
		if ( m_vRequestMsgUI == null )
		{
			m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get( "text_key_ui_send_gold_msg_03" ), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][] { new EventDelegate[]{ CreateEventDelegate( this, "OnCancel" ) }, null }, false );
		}
		else if ( m_vRequestMsgUI )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( m_vRequestMsgUI );
			m_vRequestMsgUI = null;
		}
	}

	private void OnCancel()
	{
		if ( m_vParent.a_vExitDelegate != null )
		{
			ExecDelegate( m_vParent.a_vExitDelegate );
		}

		m_vRequestMsgUI = null;
	}
	#endregion
}
