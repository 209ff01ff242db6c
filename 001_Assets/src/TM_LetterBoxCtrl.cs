/*
 * Shows the mailbox as selectable tabs over a grid of letter items. InitGrid sorts each mail from
 * TM_MailMGR into a tab by shop ID, mail type or resource kind. Every sorted mail turns on its
 * tab's new mark, but only mails of the selected tab get a list item. SelectTab highlights one tab
 * and rebuilds the grid. GetAllMailReward collects the GUIDs of the shown items and starts the
 * reward API. OnGetMailRewardComplete shows the result and rebuilds the grid. CloseLetterbox
 * closes whichever overlay is open first, and the letter box itself last.
 */
using System;
using UnityEngine;

[AddComponentMenu("TMComponent/LetterBoxCtrl")]
public class TM_LetterBoxCtrl : TM_SimpleComp 
{
	[Serializable]
	public class LetterTab
	{
		[SerializeField]
		protected GameObject m_Tab;
		[SerializeField]
		protected GameObject m_Select;
		[SerializeField]
		protected GameObject m_NewMark;

		#region accessor
		public GameObject a_Tab { get { return m_Tab; } }
		public bool Select { set { m_Select.SetActive( value ); } }
		public bool New { set { m_NewMark.SetActive(value); } }
		#endregion
	}

	public enum eLetterTabType
	{
		Letter_TabBegin = 0,
		Letter_Present = Letter_TabBegin, 
		Letter_Mineral, 
		Letter_Tickets, 
		Letter_Coupon, 
		Letter_Summons, 
		Letter_Exchange, 
		Letter_TabEnd
	};
	[SerializeField]
	protected UILabel m_LetterCountLabel;
	[SerializeField]
	protected GameObject m_vAllGetButton;
	[SerializeField]
	protected UIPanel m_vPanel;
	[SerializeField]
	protected UIGrid m_vGrid;
	[SerializeField]
	protected LetterTab[] m_vTabs;
	/// <summary>
	/// Letter_TabEnd means no tab is selected. Initialize replaces it with the first tab on Awake.
	/// </summary>
	protected eLetterTabType m_eTabType = eLetterTabType.Letter_TabEnd;
	/// <summary>
	/// Caps how many mails InitGrid looks at, and serves as the denominator of the count label, as
	/// in "200/300".
	/// </summary>
	[SerializeField]
	protected int m_iLetterMaxCount = 300;

	#region unity simulation
	protected override void Awake()
	{
		base.Awake ();

		this.Initialize();
	}

	public virtual void Initialize()
	{
		// TabSelect stores Letter_Present in m_eTabType, so the next line can look up that tab's
		// object. SelectTab then deselects every tab, reselects the matching one and builds the
		// grid.
		TabSelect( eLetterTabType.Letter_TabBegin, true );
		SelectTab( m_vTabs[(int)m_eTabType].a_Tab );
		this.ResetLetterCount( TM_MailMGR.a_inst.a_vMail.Count );
	}
	#endregion

	private void NewLetter( eLetterTabType eIndex, bool bShow = true )
	{
		// Letter_TabEnd is also the value InitGrid uses for unsorted mails, so those are ignored
		// here and mark no tab.
		if( eIndex < eLetterTabType.Letter_TabBegin || eIndex >= eLetterTabType.Letter_TabEnd )
			return;
		m_vTabs[(int)eIndex].New = bShow;
	}

	private void TabSelect( eLetterTabType eIndex, bool bSelect = true )
	{
		if( eIndex < eLetterTabType.Letter_TabBegin || eIndex >= eLetterTabType.Letter_TabEnd )
			return;
		m_vTabs[(int)eIndex].Select = bSelect;

		// Deselecting leaves m_eTabType unchanged, so the take-all button below always follows the
		// currently selected tab.
		if( bSelect == true )
			m_eTabType = eIndex;

		// The Summons and Exchange tabs hide the take-all button; every other tab shows it.
		switch( m_eTabType )
		{
		case eLetterTabType.Letter_Summons:
		case eLetterTabType.Letter_Exchange:
			m_vAllGetButton.SetActive( false);
			break;
		default:
			m_vAllGetButton.SetActive( true );
			break;
		}
	}

	public virtual void SelectTab( GameObject vSelect )
	{
		// The loop indexes m_vTabs with every tab value, so the array must hold at least
		// Letter_TabEnd entries.
		if( null == m_vTabs || m_vTabs.Length > (int)eLetterTabType.Letter_TabEnd )
			return;

		// Each tab is first turned off, then turned on again if its object equals vSelect. If
		// nothing matches, m_eTabType keeps its previous tab.
		for( eLetterTabType i = eLetterTabType.Letter_TabBegin; i < eLetterTabType.Letter_TabEnd; ++ i )
		{
			TabSelect( i, false );
			if( m_vTabs[(int)i].a_Tab.Equals( vSelect ) )
				TabSelect( i, true );
		}
		InitGrid ();
	}

	public void InitGrid()
	{
		NewLetter( m_eTabType, false );
		// Clears the previous list items before the grid is refilled for the current tab.
		for( int i = 0; i < m_vGrid.transform.childCount; ++ i )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( m_vGrid.transform.GetChild(i).gameObject );
		}
		for( int i = 0; i < TM_MailMGR.a_inst.a_vMail.Count; ++ i )
		{
			// Only the first m_iLetterMaxCount mails are sorted. With 300, the mail at index 300
			// and later neither marks a tab nor appears.
			if( i >= m_iLetterMaxCount )
				break;
			
			TM_Mail vMail = TM_MailMGR.a_inst.a_vMail[i];
			if( null == vMail )
				continue;
			
			eLetterTabType eType = TM_LetterBoxCtrl.eLetterTabType.Letter_TabEnd;
			// A shop ID takes priority over the mail type, so any mail with a shop ID above zero
			// lands in the Summons tab.
			if( vMail.a_iShopID > 0 )
			{
				// 뽑기
				eType = TM_LetterBoxCtrl.eLetterTabType.Letter_Summons;
			}
			else
			{
				switch (vMail.a_eMailType)
				{
				case TM_MailType.Exchange_FeeCollect:
				case TM_MailType.Exchange_FeePayment:
				case TM_MailType.Exchange_Return_FeeCollect:
				case TM_MailType.Exchange_Return_FeePayment:
					// 거래소
					eType = TM_LetterBoxCtrl.eLetterTabType.Letter_Exchange;
					break;
				default:
					{
						TM_ResourceData vData = vMail.GetResourceData();
						// A mail with no resource data is skipped entirely: it gets no new mark
						// and no list item.
						if( null == vData )
							continue;
						// Resource kinds not listed here leave eType at Letter_TabEnd, so such
						// mails appear in no tab.
						switch( vData.a_eKind )
						{
						case TM_ResourceKind.wealth:	// 선물 ( wealth/mineral )
						case TM_ResourceKind.mineral:
						case TM_ResourceKind.etc:
							eType = TM_LetterBoxCtrl.eLetterTabType.Letter_TabBegin;
							break;
						case TM_ResourceKind.key:		// 엘릭서
							eType = TM_LetterBoxCtrl.eLetterTabType.Letter_Tickets;
							break;
						case TM_ResourceKind.boost:		// 쿠폰 / 주사위 부스트
							eType = TM_LetterBoxCtrl.eLetterTabType.Letter_Coupon;
							break;
						}
					}
					break;
				}
			}
			// 새로운 것으로 등록
			NewLetter( eType);
			// Every sorted mail marks its tab as new, including the selected tab cleared above.
			// Only mails whose tab is the selected one go on to get a list item.
			if( eType != m_eTabType ) // 같은 거 있는지 확인
				continue;

			// UI 출력
			GameObject vLetterItem = TM_UIBase.a_vCurrentUI.AddDynamicUI( "Prefabs/UI/Common/ui_listitem_letter", m_vGrid.transform, null );
			if( vLetterItem )
			{
				TM_LetterBoxListItemCtrl vLetterCTRL = vLetterItem.GetComponent<TM_LetterBoxListItemCtrl>();
				if( vLetterCTRL )
				{
					vLetterCTRL.ResetItem(vMail, this);
				}
			}
		}
		m_vGrid.repositionNow = true;
		// The count label shows the total number of mails, not the number in this tab or the
		// number under the cap.
		this.ResetLetterCount( TM_MailMGR.a_inst.a_vMail.Count );
	}

	protected virtual void ResetLetterCount( int CurrnetCount )
	{
		if( null == m_LetterCountLabel )
			return;
		this.ResetFormatKEY( m_LetterCountLabel, "text_key_ui_format_val_per_val" , CurrnetCount, m_iLetterMaxCount ); // 200/300
	}

	public void GetAllMailReward()
	{
		if( null == this.transform.parent )
			return;

		// The shared selection list is rebuilt from the list items under this object's parent,
		// which are the items of the current tab.
		TM_MailMGR.a_inst.a_lSelectedGUIDs.Clear();
		TM_LetterBoxListItemCtrl[] vMails = this.transform.parent.GetComponentsInChildren<TM_LetterBoxListItemCtrl>();
		foreach (TM_LetterBoxListItemCtrl vMailCtrl in vMails) 
		{
			TM_MailMGR.a_inst.a_lSelectedGUIDs.Add( vMailCtrl.a_vMail.a_lGUID );
		}

		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MAIL_GETREWARD(this , null));
	}

	public void OnGetMailRewardComplete()
	{
		if( TM_UIBase.a_vCurrentUI )
		{
			GameObject vPopup = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton
			                                                      , TM_MailMGR.a_inst.a_strResultMSG
			                                                      , new string[] { "text_key_ui_ok" }
			                                                      , new EventDelegate[][] 
			                                                      { 
				                                              new EventDelegate[] { this.CreateEventDelegate( TM_ShiftItemMGR.a_inst, "DoOpenShiftCtrl") }
			                                                      }
			                                                      , true);
			// A result with two or more resources switches the popup message to its outline style.
			if( TM_MailMGR.a_inst.a_dicResultResources.Count >= 2 )
			{
				TM_MessageBoxCtrl vMBCTRL = vPopup.GetComponent<TM_MessageBoxCtrl>();
				if( null == vMBCTRL )
					return;
				vMBCTRL.OutLineMessage();
			}
		}
		// The grid is rebuilt whether or not a popup could be shown, so claimed mails leave the
		// list.
		InitGrid();
	}

	#region EventOnly

	public void OnSendGold( TM_GameObjCtrl vLetterCTRL )
	{
		// The letter item stays disabled while the send-gold view is open. The close delegate
		// carries the item so OnCloseSendGoldCTRL can re-enable it.
		vLetterCTRL.Disable();
		TM_UIBase.a_vCurrentUI.OpenSendGoldCTRL( CreateEventDelegate( this, "OnCloseSendGoldCTRL", vLetterCTRL ) );
	}

	void OnCloseSendGoldCTRL( TM_GameObjCtrl vLetterCTRL )
	{	
		TM_UIBase.a_vCurrentUI.CloseSendGoldCTRL();
		vLetterCTRL.Enable();
	}

	void DoRecevieGoldInfoPopupClose(long lGUID)
	{
		this.gameObject.SetActive( true );
		// A GUID of zero or less only re-shows the box. A positive GUID deletes that mail and
		// refreshes the count, and the grid is repositioned rather than rebuilt.
		if ( lGUID > 0 ) 
		{
			TM_MailMGR.a_inst.DeleteMail( lGUID );
			m_vGrid.repositionNow = true;
			this.ResetLetterCount( TM_MailMGR.a_inst.a_vMail.Count );
		}
	}
	
	public void CloseLetterbox()
	{
		// Closes one layer per call, in fixed priority: shift-item control, send-gold view,
		// receive-gold view, reward info, and only when none is open, the letter box itself.
		if( null != TM_ShiftItemMGR.a_inst.a_vCtrl )
		{
			TM_ShiftItemMGR.a_inst.a_vCtrl.DoNextStep();
		}
		else if ( null != TM_UIBase.a_vCurrentUI.a_SendGoldCTRL )
		{
			TM_SendItemToPlayerInnerFrameBase vInnerFrame = TM_UIBase.a_vCurrentUI.a_SendGoldCTRL.GetCurrInnerFrame();
			if( null != vInnerFrame )
				vInnerFrame.TryCancel();
		}
		else if ( null != TM_UIBase.a_vCurrentUI.a_vReceiveGoldCTRL )
		{
			TM_UIBase.a_vCurrentUI.a_vReceiveGoldCTRL.TryCancel();
		}
		else if( TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL )
		{
			TM_UIBase.a_vCurrentUI.OnCloseRewardInfoCTRL();
		}
		else
		{
			TM_UIBase.a_vCurrentUI.OnCloseLetterBox();
		}
	}
	#endregion

	#region accessor
	public int a_iLetterMaxCount
	{
		get { return m_iLetterMaxCount; }
	}
	#endregion
}
