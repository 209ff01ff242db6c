/*
 * Lets the player queue gear for bulk sale by grade in the inventory screen, and shows the queued
 * count and total price. Toggling a grade checkbox walks the current tab's item controls from
 * TM_InventoryUI. It either marks matching gear and adds it to m_vSellItemList, or unmarks it and
 * removes it, then ResetCtrl recomputes the total. OnSellAllItem passes an error message, a legend
 * flag and the total to the inventory UI. OnItemSellAllOK then deletes each queued gear from the
 * character DB and returns the total.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Item Sell Ctrl")]
public class TM_ItemSellCtrl : TM_SimpleComp
{
	[SerializeField]
	protected GameObject[ ]	m_vCheckBoxs	= null;

	[SerializeField]
	protected UILabel[ ]	m_vCheckBoxLabels	= null;

	[SerializeField]
	protected UISprite[ ]	m_vCheckMarks	= null;

	[SerializeField]
	protected UILabel		m_vTotalPrice	= null;

	[SerializeField]
	protected UILabel		m_vSellItemCount	= null;
	
	protected int			m_iTotalPrice = 0;
	
	/// <summary>
	/// Every path in this class that changes this list then calls ResetCtrl, except
	/// RemoveSellItemList.
	/// </summary>
	private List<TM_ItemCtrl>	m_vSellItemList = new List<TM_ItemCtrl>();	
	//	판매하려고 하는 아이템 목록

	//-----------------------------------

	public List<TM_ItemCtrl>	a_vSellItemList
	{
		get { return m_vSellItemList; }
	}
	
	//-----------------------------------

	protected virtual GameObject GetCheckBox( TM_ItemGradeType eType )
	{
		// The grade value indexes the inspector array directly; a null array or a grade past its
		// end yields null, as in the two getters below.
		return ( m_vCheckBoxs != null && (int)eType < (int)m_vCheckBoxs.Length ) ? m_vCheckBoxs[ (int)eType ] : null;
	}

	protected virtual UISprite GetCheckMark( TM_ItemGradeType eType )
	{
		return ( m_vCheckMarks != null && (int)eType < (int)m_vCheckMarks.Length ) ? m_vCheckMarks[ (int)eType ] : null;
	}

	protected virtual UILabel GetCheckBoxLabel( TM_ItemGradeType eType )
	{
		return ( m_vCheckBoxLabels != null && (int)eType < (int)m_vCheckBoxLabels.Length ) ? m_vCheckBoxLabels[ (int)eType ] : null;
	}

	//-----------------------------------

	protected override void Awake()
	{
		base.Awake();

		for( int i=0; i<(int)TM_ItemGradeType.count; i++ )
			GetCheckBoxLabel( (TM_ItemGradeType)i ).color = TM_ItemCtrl.GetGradeColor( (TM_ItemGradeType)i );
	}

	//-----------------------------------
	//	Reset 함수들...

	public void ResetCtrl()
	{
		//	전체 판매가을 다시 계산한다.
		m_iTotalPrice = 0;

		for( int i=0; i<m_vSellItemList.Count; ++i )
		{
			if( m_vSellItemList[ i ]==null )
				continue;

			if( !( m_vSellItemList[ i ].a_vItem is TM_GearItem ) )
				continue;

			TM_GearItem vGear = m_vSellItemList[ i ].a_vItem as TM_GearItem;
			if( vGear==null )
				continue;

			TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData( vGear.GetItemCoreLevel( true ) );
			if( vCoreLevelData==null )
				continue;

			// Price per gear is the core-level sale price times the cost rate, truncated: 1000 ×
			// 1.25 gives 1250, 1000 × 0.333 gives 333. Skipped entries add nothing but still count
			// in the displayed item count.
			m_iTotalPrice += (int)( vCoreLevelData.a_iSalePrice * vGear.a_vItemData.a_fCostRate );
		}

		//	가격은 화면에 그려준다
		if( m_vTotalPrice )
			m_vTotalPrice.text = InsertComma( m_iTotalPrice.ToString() );

		//	개수도 화면에 그려준다
		if( m_vSellItemCount )
			m_vSellItemCount.text = m_vSellItemList.Count.ToString();
	}


	//-----------------------------------
	//	체크박스 On/Off 이벤트

	protected void OnCheckBoxClick( GameObject val )
	{
		TM_InventoryUI vUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if( vUI==null )
			return;

		// count marks 'no match': if val is none of the grade checkboxes, eType stays count and
		// the method returns unchanged.
		TM_ItemGradeType	eType = TM_ItemGradeType.count;
		bool				bCheck = false;

		for( int i=0; i<(int)TM_ItemGradeType.count; ++i )
		{
			if( GetCheckBox((TM_ItemGradeType)i) != val )
				continue;

			eType = (TM_ItemGradeType)i;
			// bCheck is the mark's state before the toggle, so false means the grade was just
			// switched on.
			bCheck = GetCheckMark((TM_ItemGradeType)i).gameObject.activeSelf;
			GetCheckMark((TM_ItemGradeType)i).gameObject.SetActive( !bCheck );
		}

		if( eType == TM_ItemGradeType.count )
			return;

		//	현재 탭을 구성할 아이템중에 판매하고자 하는 등급이 해당되는지 알아내기위해
		//	모든 탭 아이템을 검사한다
		for( int i=0; i<vUI.a_vTabItemList.Count; ++i )
		{
			TM_ItemCtrl vITEM = vUI.a_vTabItemList[ i ];
			if( vITEM==null )
				continue;

			TM_GearItem vGEAR = vITEM.a_vItem as TM_GearItem;
			// On switch-on, equipped, locked or already-marked gear is skipped; the marked check
			// also keeps an item from being added twice.
			if( vGEAR==null )
				continue;

			//	현재 체크상태가 켜진상태라면( 실제로는 반대의 의미 )
			if( !bCheck )
			{
				//	장착중이라면 패스
				if( vGEAR.a_bEquip != TM_EquipType.none )
					continue;

				//	잠김 상태면 패스
				if( vGEAR.a_bLock )
					continue;

				//	이미 판매정보가 있다면 패스
				if( vITEM.GetMaterialSetEnabled() )
					continue;

				//	조건이 맞다면
				if( eType == vGEAR.a_eGrade )
				{
					//	판매되는 칸으로 이동하기 위해서
					//	화면의 아이템셋만 비활성화 시키고 판매대상에 등록한다
					//	화면지우고 리스트 추가하는 순서는 변경하면 안됨.
					vITEM.SetMaterialSetEnabled( true );
					m_vSellItemList.Add( vITEM );

					TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData( vGEAR.GetItemCoreLevel( true ) );
					if( vCoreLevelData!=null )
						vITEM.SetMaterialSellPrice( (int)( vCoreLevelData.a_iSalePrice * vGEAR.a_vItemData.a_fCostRate ) );
				}
			}
			//	체크상태가 꺼진상태라면
			else
			{
				//	이미 판매칸으로 이동된 아이템이면
				if( vITEM.GetMaterialSetEnabled() )
				{
					//	조건이 맞다면
					if( eType == vGEAR.a_eGrade )
					{
						//	비활성 상태인 아이템을 화면에 표시하기 위해서
						//	판매목록에서 제외시키고 화면에 아이템셋의 활성화를 시킨다
						//	리스트 제외하고 화면에 그려야 하는 순서는 변경하면 안됨...

						vITEM.SetMaterialSetEnabled( false );
						// On switch-off only marked items of the unchecked grade leave the list,
						// so other checked grades stay queued.
						m_vSellItemList.Remove( vITEM );
					}
				
				}
			}
		}

		ResetCtrl();
	}


	//-----------------------------------

	public void OnTabChanged()
	{
		// Clears marks and list but, unlike OnSellItemCancel, does not call OnItemAllSellCancel on
		// the inventory UI.
		for( int i=0; i<(int)TM_ItemGradeType.count; i++ )
			GetCheckMark((TM_ItemGradeType)i).gameObject.SetActive( false );

		m_vSellItemList.Clear();
		ResetCtrl();
	}

	//-----------------------------------

	protected void OnSellAllItem()
	{
		if( m_vSellItemList.Count <= 0 )
			return;

		//	팝업을 띄우고 팝업에서 OK를 누르면 판매를 완료한다

		TM_InventoryUI vUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if( vUI!=null )
		{
			string vInfoMSG = string.Empty;
			bool bGradeUnique = false;

			// Stops at the first equipped or locked gear and keeps its localized error text.
			// bGradeUnique is set if legend-or-higher gear is seen before that point. With no
			// error, vInfoMSG stays empty.
			for( int i=0; i<m_vSellItemList.Count; ++i )
			{
				if( m_vSellItemList[ i ]==null )
					continue;

				if( !( m_vSellItemList[ i ].a_vItem is TM_GearItem ) )
					continue;

				TM_GearItem vGear = m_vSellItemList[ i ].a_vItem as TM_GearItem;
				if( vGear==null )
					continue;

				if( vGear.a_bEquip != TM_EquipType.none )
				{
					vInfoMSG = Localization.Get( "text_key_sell_error_equip" );
					break;
				}

				if( vGear.a_bLock )
				{
					vInfoMSG = Localization.Get( "text_key_sell_error_lock" );
					break;
				}

				//	전설등급 이상이 들어있다면
				if( vGear.a_eGrade>=TM_ItemGradeType.legend )
					bGradeUnique = true;
			}

			vUI.OnItemAllSell( vInfoMSG, bGradeUnique, m_iTotalPrice );
		}
	}

	protected void OnSellItemCancel()
	{
		//	판매 체크박스를 리셋시킨다
		for( int i=0; i<(int)TM_ItemGradeType.count; i++ )
			GetCheckMark((TM_ItemGradeType)i).gameObject.SetActive( false );

		m_vSellItemList.Clear();
		ResetCtrl();

		//	전체아이템리스트에서 판매하려고 했던 아이템을
		//	다시 원상태로 돌려줌
		TM_InventoryUI	vUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if( vUI!=null )
			vUI.OnItemAllSellCancel();
	}

	public int OnItemSellAllOK()
	{
		// Taken first because clearing the list and calling ResetCtrl sets m_iTotalPrice to zero.
		int iTotalPrice = m_iTotalPrice;

		for( int i=0; i<m_vSellItemList.Count; ++i )
		{
			if( m_vSellItemList[ i ]==null )
				continue;

			if( !( m_vSellItemList[ i ].a_vItem is TM_GearItem ) )
				continue;

			TM_GearItem vGear = m_vSellItemList[ i ].a_vItem as TM_GearItem;
			if( vGear==null )
				continue;

			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().RemoveITEM( vGear );
		}
		
		m_vSellItemList.Clear();
		ResetCtrl();
		
		return iTotalPrice;
	}
	
	//-----------------------------------

	public void RemoveSellItemList( long lGUID )
	{
		for( int i=0; i<m_vSellItemList.Count; ++i )
		{
			if( m_vSellItemList[ i ]==null )
				continue;

			if( !( m_vSellItemList[ i ].a_vItem is TM_GearItem ) )
				continue;

			TM_GearItem vGear = m_vSellItemList[ i ].a_vItem as TM_GearItem;
			if( vGear==null )
				continue;

			// Only the first entry with this GUID is removed and the method returns at once;
			// m_iTotalPrice is not recalculated here.
			if( vGear.a_lGUID == lGUID )
			{
				m_vSellItemList.Remove( m_vSellItemList[ i ] );
				return;
			}
		}
	}
}
