/*
 * Settings step of the send-gold popup. Once its parent activates it, it shows the target's class
 * icon, level, name and time since last login. It lets the user pick an amount on a slider snapped
 * to whole multiples of the SG_Min unit, and derives the fee from that amount. TrySend opens a
 * confirmation whose OK runs OnSend, which checks the gold and odin balances captured at reset and
 * then starts the send-gold API coroutine. The check-mark object m_vCollectFee serves as the
 * collect-fee flag: when it is active, the odin check is skipped and the mail type changes.
 */
using UnityEngine;
using System;

public class TM_SendGoldToPlayerInnerFrameSetting : TM_SendItemToPlayerInnerFrameBase
{
	/// <summary>
	/// The values index m_vLabel, so the label array assigned in the inspector must follow this
	/// order.
	/// </summary>
	protected enum TM_SendGoldSettingLabel
	{
		Quantity,	//수량
		Fee,
		Level,
		Name,
		Login
	};

	//-------------------------------------------------------------
	protected int m_iNumberOfStep;
	/// <summary>
	/// Number of SG_Min units that fit in SG_Max, truncated; for example, a max of 25000 and a min
	/// of 10000 give 2 steps.
	/// </summary>
	protected int m_iMaxSTEP;

	/// <summary>
	/// Slider distance of one step, 1 / m_iMaxSTEP, which is 0.1 for 10 steps.
	/// </summary>
	protected float m_fInverval;

	protected	long			m_lHaveGold;	//전송하려하는 유저가 최초로드시 보유하고있던 골드
	protected	long			m_lHaveOdin;	//전송하려하는 유저가 최초로드시 보유하고있던 수수료

	[SerializeField] protected UISlider m_vGoldQuantitySlider;
	[SerializeField] protected UILabel[] m_vLabel;
	[SerializeField] protected GameObject m_vCollectFee;
	[SerializeField] protected UISprite m_vClassICON;

	#region UNITY
	public TM_SendGoldToPlayerInnerFrameSetting()
	{
	}
	#endregion

	public override void ResetInnerFrame( TM_SendItemtoPlayerCtrl vParent )
	{
		base.ResetInnerFrame( vParent );

		m_iMaxSTEP = (int)( TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Max ) / TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Min ) );
		m_fInverval = 1.0f / m_iMaxSTEP;

		m_vGoldQuantitySlider.value = 0.0f;

		ResetTartgetInfo();

		// Balances are captured once here, and OnSend compares against these captured values
		// rather than live ones.
		m_lHaveGold = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources( TM_ResourceType.gold );
		m_lHaveOdin = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources( TM_ResourceType.odin );
	}

	private void ResetTartgetInfo()
	{
		TM_FriendRequestResponse vINFO = m_vParent.a_vSendTargetINFO;

		if ( vINFO == null )
		{
			return;
		}

		// Any class not listed falls back to the berserker face, the same as burster.
		switch ( vINFO.a_eClassType )
		{
		case TM_ClassType.burster:
			m_vClassICON.spriteName = "ui_face_berserker";
			break;
		case TM_ClassType.saber:
			m_vClassICON.spriteName = "ui_face_assassin";
			break;
		case TM_ClassType.blade:
			m_vClassICON.spriteName = "ui_face_wizard";
			break;
		default:
			m_vClassICON.spriteName = "ui_face_berserker";
			break;
		}

		// The level label keeps its previous text when the experience maps to no level data.
		TM_LevelData vLevelData = TM_LevelData.ExpToLevelData( vINFO.a_lExp );

		if ( vLevelData != null )
		{
			ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Level], "text_key_ui_format_level", vLevelData.a_iLevel );
		}

		ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Name], "text_key_ui_format_val", vINFO.a_strUserName );

		// The value is read as seconds elapsed; 0 shows the currently-logged-in text.
		if ( vINFO.a_iLoginDate != 0 )
		{
			TimeSpan vTimeSpan = TimeSpan.FromSeconds( vINFO.a_iLoginDate );

			// Only the largest nonzero unit is shown: 90000 s (1 day 1 hour) shows 1 day, 3700 s
			// shows 1 hour, and 59 s shows the under-a-minute text.
			if ( vTimeSpan.Days > 0 )
			{
				ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Login], "text_key_Logout_day", vTimeSpan.Days );
			}
			else if ( vTimeSpan.Hours > 0 )
			{
				ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Login], "text_key_Logout_hour", vTimeSpan.Hours );
			}
			else if ( vTimeSpan.Minutes > 0 )
			{
				ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Login], "text_key_Logout_minute", ((int)(vTimeSpan.Minutes)) );
			}
			else if ( vTimeSpan.Minutes <= 0 )
			{
				ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Login], "text_key_minute_under" );
			}
		}
		else
		{
			ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Login], "text_key_Login_current" );
		}
	}

	#region UI CALL
	public void DoRevert()
	{
		m_vParent.DoInnerFrameChange( TM_SendInnerFrame.Select );
	}

	public void OnCollectFee( GameObject vCheckMark )
	{
		if ( m_vCollectFee != vCheckMark )
		{
			return;
		}

		// Flips the check mark on or off; clicks from any other object are ignored.
		vCheckMark.SetActive( ( vCheckMark.activeSelf == true ) ? false : true );
	}

	public void IncreaseQuantity( UISlider vSlider )
	{
		// Adds one step, then rounds to the nearest step multiple; with 10 steps, 0.3 + 0.1 = 0.4
		// gives Round(4) / 10 = 0.4, capped at 1.
		vSlider.value = Math.Min( Mathf.Round((vSlider.value+m_fInverval) * m_iMaxSTEP) / m_iMaxSTEP, 1.0f );
	}

	public void DecreaseQuantity( UISlider vSlider )
	{
		vSlider.value = Math.Max( Mathf.Round((vSlider.value-m_fInverval) * m_iMaxSTEP) / m_iMaxSTEP, 0.0f );
	}

	public void ChangeQuantity( UISlider vSlider )
	{
		// Maps the slider from 0..1 to 1..m_iMaxSTEP and truncates, so at least one unit is
		// chosen; with 10 steps at 0.45 this gives (int)(1 + 9 * 0.45) = (int)5.05 = 5.
		m_iNumberOfStep = (int)Mathf.Lerp( 1.0f, m_iMaxSTEP, vSlider.value );
		// Writes the snapped position back: 5 steps at 0.1 gives 0.5, and a slider at 0 still
		// means 1 step, so it moves to 0.1.
		vSlider.value = Mathf.Lerp( 0.0f, 1.0f, m_iNumberOfStep * m_fInverval );
		SendGoldUpdate();
	}

	private void SendGoldUpdate()
	{
		ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Quantity], "text_key_ui_format_wealth", a_iSendGoldQuantity );
		ResetFormatKEY( m_vLabel[(int)TM_SendGoldSettingLabel.Fee], "text_key_ui_format_wealth", a_iSendFee );
	}

	public void TrySend()
	{
		TM_FriendRequestResponse vINFO = m_vParent.a_vSendTargetINFO;

		// Does nothing while a message box opened by this frame is still alive.
		if ( vINFO == null || m_vRequestMsgUI )
		{
			return;
		}
		// The chosen text receives the target name, the amount and the fee as format arguments 0,
		// 1 and 2.
		string strMessage = ( !a_isCollectFee ) ? Localization.Get( "text_key_ui_send_gold_msg_01" ) : Localization.Get( "text_key_ui_send_gold_msg_02" );
		string strFormattedMessage = string.Format( strMessage, vINFO.a_strUserName, a_iSendGoldQuantity, a_iSendFee );
		// OK runs OnSend, bound by its method name string, so renaming OnSend breaks the button;
		// cancel has no handler.
		m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, strFormattedMessage, new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][] { new EventDelegate[]{ CreateEventDelegate( this, "OnSend" ) }, null }, false );
	}

	private void OnSend()
	{
		if ( a_iSendGoldQuantity > m_lHaveGold )
		{
			m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get( "text_key_ui_gold_shortage" ), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][] { null }, false );
			return;
		}

		// Odin is checked only when the sender pays the fee; the OK button of the shortage box
		// opens the odin shop.
		if ( a_isCollectFee == false && a_iSendFee > m_lHaveOdin )
		{
			m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get( "text_key_ui_odin_shortage" ), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][] { new EventDelegate[]{ CreateEventDelegate( TM_UIBase.a_vCurrentUI, "OpenShopOdin" ) }, null }, false );
			return;
		}

		TM_MailType eType = ( a_isCollectFee == true ) ? TM_MailType.Exchange_FeeCollect : TM_MailType.Exchange_FeePayment;

		// The chosen amount and the parent's exit delegate go to the API coroutine, which is
		// started on this component.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SEND_GOLD( eType, Localization.Get( "text_key_ui_send_gold_basic_msg" ), m_vParent.a_vSendTargetINFO.a_lUserID, string.Empty, string.Empty, 1, 0, a_iSendGoldQuantity, 0, m_vParent.a_vExitDelegate ) );
	}
	#endregion

	#region GET
	/// <summary>
	/// Steps times the SG_Min unit; 5 steps of 10000 give 50000.
	/// </summary>
	public int a_iSendGoldQuantity{ get{ return m_iNumberOfStep*(int)TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Min ); } }
	/// <summary>
	/// Units times the per-unit fee; 5 units at a fee of 100 give 500, and an amount of 0 or less
	/// still charges one unit's fee.
	/// </summary>
	public int a_iSendFee{ get{ return				(   a_iSendGoldQuantity <= 0 )				 ?
													(		(int)TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Fee )	)	 :
													(	a_iSendGoldQuantity/(int)TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Min ) ) *
													(		(int)TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Fee )	);	 }
	}

	/// <summary>
	/// The flag is read live from the check mark, so anything that toggles that object changes the
	/// fee mode.
	/// </summary>
	public bool a_isCollectFee{ get{ return m_vCollectFee.activeSelf; } }
	#endregion
}
