/*
 * Shows a short mail preview message chosen by type for a given time. The None type destroys the
 * object at once. Any other type sets the label key, restarts the timer with the exposure time,
 * and resets the account's level-up mail value to zero.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Mail Preview Msg Ctrl")]
public class TM_MailPreviewMsgCtrl : TM_SimpleComp 
{
	protected TM_MailPreviewMsgType m_eTYPE;
	[SerializeField]
	protected UILocalize m_vMSG;
	[SerializeField]
	protected TM_TimerCtrl m_vTimer;

	public void ResetCTRL( TM_MailPreviewMsgType eTYPE, float fExposeTime )
	{
		if( eTYPE == TM_MailPreviewMsgType.None )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( this.gameObject );
			return;
		}
		m_eTYPE = eTYPE;
		
		ResetLabel();

		if( null != m_vTimer )
		{
			m_vTimer.a_vTimer.a_fTime = fExposeTime;
			m_vTimer.ResetTimer();
		}

		// This reset is reached only for types other than None.
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iLevelupMail = 0;
	}

	private void ResetLabel()
	{
		if( null == m_vMSG )
			return;

		switch( m_eTYPE )
		{
		case TM_MailPreviewMsgType.Package:
			ResetLocalizeKEY( m_vMSG, "text_key_ui_mail_preview_msg_01" );
			break;
		case TM_MailPreviewMsgType.Event:
			ResetLocalizeKEY( m_vMSG, "text_key_ui_mail_preview_msg_02" );
			break;
		case TM_MailPreviewMsgType.Complex:
			ResetLocalizeKEY( m_vMSG, "text_key_ui_mail_preview_msg_03" );
			break;
		// Any type not listed leaves the label's current text unchanged.
		default: 
			return;
		}
	}
}
