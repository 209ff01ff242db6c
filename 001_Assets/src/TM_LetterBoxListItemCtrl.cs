/*
 * Fills one letter row in the mailbox from a TM_Mail. ResetItem stores the mail and its owning
 * TM_LetterBoxCtrl, then sets the title, message, remaining time, icon, content name, quantity and
 * button action in that order. Every step after the first reads m_vMail, so ResetItem must run
 * first. The button either requests this one mail's reward through the account API, passing the
 * owning box, or, for exchange fee mails, opens the receive-gold view.
 */
using System;
using UnityEngine;

[AddComponentMenu("TMComponent/LetterBoxListItemCtrl")]
public class TM_LetterBoxListItemCtrl : TM_SimpleComp 
{
	/// <summary>
	/// The values index m_vContentIcon, one sprite per atlas. count is the minimum array length
	/// that ResetLetterIcon needs.
	/// </summary>
	protected enum TM_MailAtlasType
	{
		mail_interface = 0,
		mail_element,
		mail_item,
		count
	}
	[SerializeField]
	protected UISprite m_vLetterIconSet;
	[SerializeField]
	protected UILabel m_vLetterTitle;
	[SerializeField]
	protected UILabel m_vLetterMsg;
	[SerializeField]
	protected UILabel m_vTimeLimit;
	[SerializeField]
	protected UISprite[] m_vContentIcon;
	[SerializeField]
	protected UILabel m_vContentName;
	[SerializeField]
	protected UILabel m_vContentQuantity;
	[SerializeField]
	protected UILocalize m_vButtonLocalize;
	[SerializeField]
	protected UIEventTrigger m_vButtonTrigger;

	// data
	TM_Mail m_vMail;

	// parent
	TM_LetterBoxCtrl m_vMailCtrl;

	#region set letter information
	public void ResetItem( TM_Mail vMail, TM_LetterBoxCtrl vCtrl )
	{
		// A null mail or owner returns early, leaving the row showing whatever it displayed
		// before.
		if( null == vMail || null == vCtrl ) 
			return;
		m_vMail = vMail;
		m_vMailCtrl = vCtrl;

		ResetLetterTitle();
		ResetLetterMsg();
		ResetLetterTimeLimit();
		ResetLetterIcon();
		ResetContentName();
		ResetContentQuantity();
		ResetButtonStructure();
	}

	protected void ResetLetterTitle()
	{
		if( m_vLetterTitle )
		{
			m_vLetterTitle.text = m_vMail.a_strSendNickname;
		}
	}//ResetLetterTitle()
	
	protected void ResetLetterMsg()
	{
		if( m_vLetterMsg )
		{
			// The mail type is localized when a key exists, otherwise shown raw. The result then
			// serves as a format string with the title as its argument when the title is
			// non-empty.
			m_vLetterMsg.text = ( (Localization.Exists( m_vMail.a_strMailType ))? Localization.Get( m_vMail.a_strMailType ) : m_vMail.a_strMailType ) + "\n";
			
			if( string.IsNullOrEmpty(m_vMail.a_strTitle) == false )
			{
				m_vLetterMsg.text = string.Format( m_vLetterMsg.text, m_vMail.a_strTitle );
			}
			
			// 아이템 정보 붙이기
			if( m_vMail.GetResourceData() != null )
			{
				m_vLetterMsg.text += string.Format( Localization.Get("text_key_ui_format_accpet_item"), Localization.Get( m_vMail.GetResourceData().a_strNameKey ), m_vMail.a_iCount );
				// For gold, odin and adv_point, the whole text is rebuilt from the mail type plus
				// a type-specific line, replacing the item line appended just above.
				switch( m_vMail.GetResourceData().a_eType )
				{
				case TM_ResourceType.gold:
					m_vLetterMsg.text = ( (Localization.Exists( m_vMail.a_strMailType ))? Localization.Get( m_vMail.a_strMailType ) : m_vMail.a_strMailType )  + "\n" + string.Format(Localization.Get("text_key_ui_format_accpet_gold"), m_vMail.a_iCount );
					if( string.IsNullOrEmpty(m_vMail.a_strTitle) == false )
					{
						m_vLetterMsg.text = string.Format( m_vLetterMsg.text, m_vMail.a_strTitle );
					}
					break;
				case TM_ResourceType.odin:
					m_vLetterMsg.text = ( (Localization.Exists( m_vMail.a_strMailType ))? Localization.Get( m_vMail.a_strMailType ) : m_vMail.a_strMailType ) + "\n" + string.Format(Localization.Get("text_key_ui_format_accpet_odin"), m_vMail.a_iCount );
					if( string.IsNullOrEmpty(m_vMail.a_strTitle) == false )
					{
						m_vLetterMsg.text = string.Format( m_vLetterMsg.text, m_vMail.a_strTitle );
					}
					break;
				case TM_ResourceType.adv_point:
					m_vLetterMsg.text = ( (Localization.Exists( m_vMail.a_strMailType ))? Localization.Get( m_vMail.a_strMailType ) : m_vMail.a_strMailType ) + "\n" + string.Format(Localization.Get("text_key_ui_format_accpet_life"), m_vMail.a_iCount );
					if( string.IsNullOrEmpty(m_vMail.a_strTitle) == false )
					{
						m_vLetterMsg.text = string.Format( m_vLetterMsg.text, m_vMail.a_strTitle );
					}
					break;
				}
			}
			
			// 상점아이템일 경우
			if( m_vMail.GetShopData() != null )
			{
				// A shop item line is appended after any resource line, so a mail with both data
				// kinds shows both lines.
				m_vLetterMsg.text += string.Format( Localization.Get("text_key_ui_format_accpet_item"), Localization.Get( m_vMail.GetShopData().a_strName ), m_vMail.a_iCount );
			}
		
			// 거래소 수수료 보낸경우
			switch( m_vMail.a_eMailType )
			{
			case TM_MailType.Exchange_FeeCollect:
				// 보낸이 / 보낸 수수료 양 처리
				int fee = m_vMail.a_iCount / (int)(TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Min)) * (int)(TM_FormulaData.GetSendGoldValue( TM_SendGoldParamType.SG_Fee) );
				// The earlier lines are joined with spaces, so the fee sits alone on the final
				// line.
				m_vLetterMsg.text = m_vLetterMsg.text.Replace("\n"," "); 
				m_vLetterMsg.text += "\n" + string.Format( Localization.Get("text_key_ui_recevie_fee"), fee ); 
				break;
			}
		}
	}//ResetLetterMsg()

	protected void ResetLetterTimeLimit()
	{
		if( m_vTimeLimit )
		{
			// 시간 처리
			TimeSpan ts = m_vMail.a_dtExpireTime - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
			string strDays = ts.Days>0? string.Format( Localization.Get("text_key_days"), ts.Days ) : string.Empty;
			string strHours = ts.Hours>0? string.Format( Localization.Get("text_key_hours"), ts.Hours ) : string.Empty;
			string strMinutes = ts.Minutes>0? string.Format( Localization.Get("text_key_minutes"), ts.Minutes ) : string.Empty;
			m_vTimeLimit.text = strDays + " " + strHours + " " + strMinutes;
			// Less than one whole minute, expired mail included, replaces the text with the
			// under-a-minute message.
			if( ts.TotalMinutes < 1 )
			{
				m_vTimeLimit.text = Localization.Get("text_key_minute_under");
			}
		}
	}//ResetLetterTimeLimit()

	protected void ResetLetterIcon()
	{
		string strIconID = string.Empty;
		
		// 리소스 일 경우
		if( m_vMail.GetResourceData() != null)
		{
			strIconID = m_vMail.GetResourceData().a_strIconKey;
		}

		// 상점 아이템일 경우
		if( m_vMail.GetShopData() != null )
		{
			// When a mail has both kinds of data, the shop icon overrides the resource icon.
			strIconID = m_vMail.GetShopData().a_strIcon;
		}
		
		// With no icon key, or fewer sprites than atlas types, the sprites are left as they were.
		if( string.IsNullOrEmpty( strIconID ) == false && m_vContentIcon.Length >= (int)(TM_MailAtlasType.count) )
		{
			TM_MailAtlasType eAtlasType = TM_MailAtlasType.count;
			// Mineral resources use the element atlas, shop items the item atlas, and everything
			// else the interface atlas. Only that one sprite is activated.
			if( m_vMail.GetResourceData()!= null && m_vMail.GetResourceData().a_eKind == TM_ResourceKind.mineral )
			{
				eAtlasType = TM_MailAtlasType.mail_element;
			}
			else if( m_vMail.GetShopData() != null )
			{
				eAtlasType = TM_MailAtlasType.mail_item;
			}
			else
			{
				eAtlasType = TM_MailAtlasType.mail_interface;
			}
			
			for( int i = 0; i < (int)(TM_MailAtlasType.count); ++ i )
			{
				if( (int)eAtlasType == i )
				{
					m_vContentIcon[i].gameObject.SetActive( true );
					m_vContentIcon[i].spriteName = strIconID;
				}
				else
				{
					m_vContentIcon[i].gameObject.SetActive( false );
				}
			}
		}
	}

	protected void ResetContentName()
	{
		if( m_vContentName )
		{
			if( m_vMail.GetResourceData() != null )
			{
				m_vContentName.text = Localization.Get( m_vMail.GetResourceData().a_strNameKey );
			}
		
			// A shop item overrides any resource name and resets the label to white. Grouped items
			// show their contents key, other items their name. With neither kind of data, the
			// label is left unchanged.
			if( m_vMail.GetShopData() != null )
			{
				m_vContentName.color = new Color( 1.0f, 1.0f,  1.0f, 1.0f);
				m_vContentName.text = Localization.Get( (m_vMail.GetShopData().a_iGroupID > 0)?m_vMail.GetShopData().a_strContents:m_vMail.GetShopData().a_strName );
			}
		}
	}

	protected void ResetContentQuantity()
	{
		if( m_vContentQuantity )
		{
			// Gold of 1000 or more is shown in whole thousands: 2500 becomes 2 through the unit
			// format key.
			if( m_vMail.a_eResourceType == TM_ResourceType.gold && m_vMail.a_iCount >= 1000 )
			{
				this.ResetFormatKEY( m_vContentQuantity, "text_key_format_damge_unit", m_vMail.a_iCount/1000 );
				
			}
			else
			{
				this.ResetWealth( m_vContentQuantity, m_vMail.a_iCount );
			}

			// Grouped shop items hide the quantity. Every other mail shows it again, which matters
			// when the row is reused.
			if( m_vMail.GetShopData() != null && m_vMail.GetShopData().a_iGroupID > 0 )
			{
				m_vContentQuantity.gameObject.SetActive( false );
			}
			else
			{
				m_vContentQuantity.gameObject.SetActive( true );
			}
		}
	}

	protected void ResetButtonStructure()
	{
		// Clearing first stops a reused row from stacking handlers from earlier mails.
		m_vButtonTrigger.onClick.Clear();
		switch( m_vMail.a_eMailType )
		{
		// Fee collect and fee payment mails get a confirm button that opens the receive-gold view.
		// The return types and every other mail get the accept button.
		case TM_MailType.Exchange_FeeCollect:
		case TM_MailType.Exchange_FeePayment:
			this.ResetLocalizeKEY(m_vButtonLocalize, "text_key_ui_info_confirm");
			m_vButtonTrigger.onClick.Add( this.CreateEventDelegate( this, "GetRecevieToPlayerInfo" ) );
			break;
		case TM_MailType.Exchange_Return_FeeCollect:
		case TM_MailType.Exchange_Return_FeePayment:
		default:
			this.ResetLocalizeKEY(m_vButtonLocalize, "text_key_ui_defore_accept");
			m_vButtonTrigger.onClick.Add( this.CreateEventDelegate( this, "GetMailReward" ) );
			break;
		}
	}

	public void GetMailReward()
	{
		// The shared selection is reduced to this one mail. With no mail, the list stays empty and
		// no request starts.
		TM_MailMGR.a_inst.a_lSelectedGUIDs.Clear();
		if( m_vMail != null)
		{
			TM_MailMGR.a_inst.a_lSelectedGUIDs.Add(m_vMail.a_lGUID);
			
			// The owning box, not this row, is passed to the API call.
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MAIL_GETREWARD(m_vMailCtrl, null));
		}
	}

	public void GetRecevieToPlayerInfo()
	{
		TM_UIBase.a_vCurrentUI.OpenReceiveGoldCTRL( this );
	}

	public void ShowRewardPopup()
	{
		// Opened first, so that a_vRewardInfoCTRL can be checked and filled below.
		TM_UIBase.a_vCurrentUI.OpenRewardInfoCTRL();
		string strAtlasName = string.Empty;
		// Takes the sprite name of the first active content icon, which ResetLetterIcon left as
		// the only active one.
		for( int i = 0; i < m_vContentIcon.Length; ++ i)
		{
			if( m_vContentIcon[i].gameObject.activeSelf )
			{
				strAtlasName = m_vContentIcon[i].spriteName;
				break;
			}
		}
		
		if( TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL)
		{
			TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL.ResetLetterReward( strAtlasName, m_vContentName.text, m_vMail.a_iCount, m_vMail.a_eResourceType );
		}
	}						                                                     

	#endregion

	#region accessor
	public TM_Mail a_vMail
	{
		get { return m_vMail; }
	}
	#endregion
}//class TM_LetterBoxListItemCtrl
