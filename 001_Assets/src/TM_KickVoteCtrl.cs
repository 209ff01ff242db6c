/*
 * Runs a ten-second countdown for a kick vote panel. Init restarts the timer and writes the given
 * name into the title label. Update counts down each frame and shows the whole seconds left. When
 * the time drops below zero, Update sends the same request as button index 0 and hides the panel.
 * OnClickButton stops the countdown and sends true or false depending on the button index.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/KickVote Ctrl")]
public class TM_KickVoteCtrl : TM_Component
{
	/// <summary>
	/// Update only counts down while this flag is set. ResetUI sets it, and a button click or an
	/// expired timer clears it.
	/// </summary>
	bool m_bTimerCheck = false;
	[SerializeField]
	protected UILabel[] m_vLabels;
	float m_fTime = 10.0f;
	protected override void Update()
	{
		base.Update();
		if( !m_bTimerCheck )
			return;

		m_fTime -= Time.deltaTime;
		// The cast truncates toward zero, so 9.7 seconds left shows as 9, and the label reads 0
		// for the last second before expiry.
		this.ResetFormatKEY( m_vLabels[1], "text_key_seconds" , (int)m_fTime );
		if( m_fTime < 0.0f )
		{
			TM_Session vEventSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost( M4NetCommon.GROUP_TYPE.GAME_ROOM );
			// With no game-room host, the timer stays expired and stays active, so the send is
			// retried on the next frame.
			if( null == vEventSession )
				return;
			
			vEventSession.SendCS_KICKVOTE_REQ(true);	
			m_bTimerCheck = false;
			m_fTime = 10.0f;
			this.gameObject.SetActive( false );
		}
	}

	public void Init(string strName)
	{
		ResetUI();
		this.ResetFormatKEY( m_vLabels[0], "text_key_ui_format_vote_title" , strName );
		TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if( null == playUI || null == playUI.a_vGamePanel || null == playUI.a_vGamePanel.a_vBattlefieldPlayerListCtrl )
			return;
		playUI.a_vGamePanel.a_vBattlefieldPlayerListCtrl.ClosePlayerList();
	}

	public void OnClickButton( TM_IndexCtrl vCtrl )
	{
		TM_Session vEventSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost( M4NetCommon.GROUP_TYPE.GAME_ROOM );
		if( null == vEventSession )
			return;
		m_bTimerCheck = false;
		if( null == vCtrl )
		{
			vEventSession.SendCS_KICKVOTE_REQ(true);
			this.gameObject.SetActive( false );
			return;
		}
		switch( vCtrl.a_iIndex )
		{
		case 0:
			vEventSession.SendCS_KICKVOTE_REQ(true);	
			break;
		case 1:
			vEventSession.SendCS_KICKVOTE_REQ(false);
			break;
		}
	}

	public void ResetUI()
	{
		m_bTimerCheck = true;
		m_fTime = 10.0f;
	}
}
