/*
 * Runs the inventory screen: it shows the player's gear in a scrollable grid, equips and unequips
 * items, sells single items or batches, and switches into grow, mix, advancement, transcend and
 * reinforce modes. TM_InventoryUI reads the character's item list from TM_GlobalChartMGR and sets
 * m_eInvenType and m_eTabType. InitInventoryType turns the matching tab objects on, then the
 * InitScrollView coroutine fills the grid in batches and finally runs a completion delegate.
 * Button handlers store the chosen gear in m_vTargetItem, start an account API coroutine, and
 * react in the OnAPI_*_COMPLETE callbacks, which refresh mission progress before starting each
 * mode's result effect. Items are ordered by CompareITEM, which the grid and m_vTabItemList both
 * use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using M4NetCommon;

[AddComponentMenu("")]
internal class TM_InventoryUI : TM_UIBaseEx
{
	/// <summary>
	/// The character model shown on the screen. SetInventoryType destroys it and sets it to null
	/// when entering a crafting mode, and InitChar creates it again when the screen returns to
	/// equip mode.
	/// </summary>
	protected TM_CharacterCtrl							m_vMainChar				= null;
	/// <summary>
	/// The screen's current mode. It chooses which tab objects are visible, how InitScrollView
	/// filters the list, and which event type each list entry gets.
	/// </summary>
	protected TM_InventoryUI.TM_InventoryType			m_eInvenType			= TM_InventoryUI.TM_InventoryType.equip;
	/// <summary>
	/// The item category shown in the grid. InitScrollView keeps only items whose a_eTabType
	/// matches this value.
	/// </summary>
	protected TM_ItemTabType							m_eTabType				= TM_ItemTabType.weapon;
	/// <summary>
	/// Item controls shown in the active grid for the current tab and mode. InitScrollView rebuilds
	/// the list, and SortingItemFinished sorts it with the same comparer the grid uses, so the list
	/// order matches the on-screen order.
	/// </summary>
	protected List<TM_ItemCtrl>							m_vTabItemList			= new List<TM_ItemCtrl>();
	/// <summary>
	/// The gear item the current action works on: the item to grow, mix, advance, transcend,
	/// reinforce, sell or equip. Handlers set it before they switch modes or call an API.
	/// OnAPIItemEquipComplete and OnReturnInventoryEquip clear it.
	/// </summary>
	protected TM_GearItem								m_vTargetItem			= null;
	
	/// <summary>
	/// Position and clip offset of the scroll panel, saved in Start. ResetGridOffset restores them
	/// so that each rebuilt list starts scrolled back to its origin.
	/// </summary>
	protected Vector3									m_vItemListPanelOriginPos 	 = Vector3.zero;
	protected Vector2									m_vItemListPanelOriginClipOffset = Vector2.zero;
	
	/// <summary>
	/// Sprite names for the icon-size toggle button, one for each TM_InventoryIconType.
	/// </summary>
	private const  string								m_strBigIconSpriteName			= "btn_array_2";
	private const  string								m_strSmallIconSpriteName		= "btn_array_3";
	/// <summary>
	/// Used in two ways. InitScrollView counts the items it sets up against this value before
	/// yielding a frame. The mix filter, OnMixItem and OnAdvancement compare a_iUpgrade against it
	/// as a minimum.
	/// </summary>
	private const  int									m_iInitYield					= 20;

    [SerializeField]
    protected Transform[]                   m_vCharSLOTs;
    [SerializeField]
	protected GameObject					m_vEquipTabButtonSet;
	[SerializeField]
	protected UILabel						m_vItemCount;								//현재 수량
	[SerializeField]
	protected UILabel						m_vRequireGrowGold;							//강화 비용
	[SerializeField]
	protected BoxCollider2D[]				m_vSelectGradeCollider;						//등급 컬라이더 셋
	[SerializeField]
	protected GameObject[]					m_vInventoryTabList;						//인벤토리 탭 오브젝트 리스트
	[SerializeField]
	protected GameObject					m_vPopupEquip;								//장비 팝업
	[SerializeField]
	protected UILabel						m_vPopupEquipText;							//장비 팝업 메세지
	[SerializeField]
	protected UIPanel						m_vItemListPanel;							//아이템 스크롤뷰 패널
	[SerializeField]
	protected GameObject					m_vItemScrollview;
	[SerializeField]
	protected UIGrid[]						m_vItemListGrid;					//아이템 목록
	[SerializeField]
	protected GameObject[]					m_vItemTabList;						//아이템 탭 오브젝트 리스트
	[SerializeField]
	protected GameObject[]					m_vItemTabSelectList;				//아이템 탭 오브젝트 셀렉트 리스트
	[SerializeField]
	protected GameObject[]					m_vItemTabNewList;					//신규 라벨
	
	[SerializeField]
	protected GameObject[]					m_vPopupDetail;						//아이템 상세 정보 팝업
	[SerializeField]
	protected GameObject[]					m_vDetailItem;						//아이템 상세 정보
	
	[SerializeField]
	protected GameObject[]					m_vEquipSlot;						//장착 슬롯
	[SerializeField]
	protected GameObject[]					m_vEquipItem;						//장착 아이템
	[SerializeField]
	protected GameObject[]					m_vEquipSlotBtnSet;					//장착 슬롯 셋 버튼
	[SerializeField]
	protected UISprite[]					m_vEquipSlotSetArrow;				//장착 슬롯 셋 버튼  화살표
	[SerializeField]
	protected UISprite[]					m_vEquipSlotSetImage;				//장착 슬롯 셋 이미지
	[SerializeField]
	protected UISprite[]					m_vEquipSlotRarity;					//장착 슬롯 최대 등급
	
	[SerializeField]
	protected GameObject[]					m_vTargetItemList;					//강화, 합성, 진화
	[SerializeField]
	protected UIProgressBar					m_vCharacterEXP;					//캐릭터 경험치
	[SerializeField]
	protected UILabel						m_vCharacterEXPText;				//캐릭터 경험치 텍스트

	[SerializeField]
	protected UISprite						m_vItemSizeBtn;						// 아이템 정보 토글 버튼
	
	[SerializeField]
	protected GameObject					m_vChemistrySet;					//화학 정보
	
	[SerializeField]
	protected GameObject					m_vPopupSkillInfo;					//스킬 팝업
	[SerializeField]
	protected UISprite[]					m_vRarityColorSet;					//등급 색상 정보(박스)
	[SerializeField]
	protected UISprite[]					m_vElementColorSet;					//등급 색상 정보(속성)
	
	[SerializeField]
	protected GameObject					m_vHalconIcon;						//진화 대상 아이콘
	[SerializeField]
	protected GameObject					m_vHalconEffect;					//진화 이펙트
	[SerializeField]
	protected GameObject					m_vHalconWhiteEffect;				//진화 화이트 이펙트
	[SerializeField]
	protected GameObject					m_vMaterialItem;					//합성 캐릭터 아이템
	[SerializeField]
	protected GameObject					m_vMixEffect;						//합성 이펙트
	[SerializeField]
	protected GameObject					m_vMixWhiteEffect;					//합성 화이트 이펙트
	
	[SerializeField]
	protected GameObject					m_vMix_transcend;					//초월 캐릭터 아이템
	[SerializeField]
	protected GameObject					m_vMixTransEffect;					//초월 이펙트
	[SerializeField]
	protected GameObject					m_vMixTransWhiteEffect;				//초월 화이트 이펙트

	[SerializeField]
	protected GameObject[]					m_vUpgradeEffect;					//강화 이펙트
	[SerializeField]
	protected UISprite[]					m_vUpgradeSprite;					//강화 캐릭터 Icon

	[SerializeField]
	protected EventDelegate					m_vInventoryMsgDelegate			= null;			// 메시지 델리게이트

	[SerializeField]
	protected GameObject					m_vChemiObject;
	[SerializeField]
	protected GameObject					m_vChemiTitle;
	[SerializeField]
	protected GameObject[]					m_vChemiIcon;
	[SerializeField]
	protected UILabel[]						m_vChemiValue;
	[SerializeField]
	protected Transform[]					m_vChemiTransform;

	/// <summary>
	/// Records which m_vHideMenu objects were active when HideMenu(true) last ran, so that
	/// HideMenu(false) shows only those objects again.
	/// </summary>
	private   List< bool >					m_vHideList						= new List< bool >();

	// =============================================================== //
	// Init
	// =============================================================== //
	protected override void Awake()
    {
		base.Awake();
		// The base class reads this spawn animation ID. Setting it in Awake, before base.Start
		// runs, makes it available at startup.
		m_iSpawnAnimID = 110;
    }

	protected override void Start()
	{
		base.Start();
		// Loads both item prefabs up front, so that either icon size can be instantiated later
		// without a first-use load.
		TM_ResMGR.a_inst.Load<GameObject>("Prefabs/UI/Common/ui_item_small");
		TM_ResMGR.a_inst.Load<GameObject>("Prefabs/UI/Common/ui_item");
		
		if( m_vItemListPanel != null )
		{
			// Captured before any list build moves the panel. These values become the scroll reset
			// point for ResetGridOffset.
			m_vItemListPanelOriginPos 		 	= m_vItemListPanel.transform.localPosition;
			m_vItemListPanelOriginClipOffset	= m_vItemListPanel.clipOffset;
		}
		if( m_vItemSizeBtn != null )
		{
			// Puts the toggle sprite in line with the icon size saved on the account.
			if( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType == TM_InventoryIconType.big )
			{
				m_vItemSizeBtn.spriteName = m_strBigIconSpriteName;
			}
			else
			{
				m_vItemSizeBtn.spriteName = m_strSmallIconSpriteName;
			}
		}
		
		// InitChar has to run before UpdateChemiIcon, because UpdateChemiIcon reads the character
		// data through m_vMainChar.
		InitChar();
		UpdateChemiIcon();

		ResetTopValue();
		m_vTopMenu.SwitchCurrSceneMark( TM_CurrnetSceneMark.Inven );
		m_vTopMenu.SwitchShortCutButton( TM_CurrnetSceneMark.Inven );
		m_vTopMenu.SetNewObject( TM_TopMenuCtrl.TM_MenuGameObjects.Skill, TM_UIBase.m_bNewSkillCheck );
		
		// The screen always opens in equip mode. OnFinishStart runs only after the first grid
		// build has finished.
		InitInventoryType( TM_InventoryType.equip, CreateEventDelegate( this, "OnFinishStart" ) );
	}
	protected override void OnTouchBackButton()
	{
		// Acts only on the frame the Back button goes down, and only when a back loader exists.
		if( !Input.GetButtonDown( "Back" ) || m_vBackLoader == null )
			return;
		
		// While a tutorial is running, the Back key is handed to the tutorial manager and goes no
		// further.
		if( TM_TutorialMGR.a_inst.a_vTutorialCTRL != null )
		{
			TM_TutorialMGR.a_inst.DenyBackButton();
			return;
		}
		
		// Back-key order: a shop result popup first, then the first message box under m_vPopupUIs,
		// then the mission, letter box or archive window in that order. Only when no popup
		// children remain does it navigate back.
		if( m_vShopResultCtrl != null )
		{
			m_vShopResultCtrl.CheckShowPopup();
		}
		else if( m_vPopupUIs.transform.childCount > 0 )
		{
			// Destroys just the first message box found, so each Back press closes one box.
			for( int i = 0 ; i < m_vPopupUIs.transform.childCount ; ++i )
			{
				TM_MessageBoxCtrl vMBOx = m_vPopupUIs.transform.GetChild( i ).GetComponent<TM_MessageBoxCtrl>();
				if( vMBOx != null )
				{
					DestroyUI( vMBOx.gameObject );
					return;
				}
			}

			if( m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null )
			{
				if( m_vMissionCTRL )
					OnCloseAttendPopup();
				else if( m_vLetterBoxCTRL )
					m_vLetterBoxCTRL.CloseLetterbox();
				else if( m_vArchiveCTRL )
					OnCloseArchive();
			}
		}
		else
		{
			m_vBackLoader.GoBACK();	
		}
	}

	protected void OnFinishStart()
	{
		// Recomputes the tab badges after the first build, then clears the account-wide new-item
		// flag and updates the top menu's inventory badge to match.
		OnEquipTabNew();
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_bNewItem = false;
		if( m_vTopMenu )
		{
			m_vTopMenu.SetNewObject( TM_TopMenuCtrl.TM_MenuGameObjects.Inventory, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_bNewItem );
		}

		if( m_vInventoryMsgDelegate != null )
		{
			m_vInventoryMsgDelegate.Execute();
		}

		// The tutorial starts last, after the list and badges are ready.
		TM_TutorialMGR.a_inst.StartTutorial();
	}
	
	// =============================================================== //
	// Find
	// =============================================================== //
	protected virtual GameObject GetInventoryTabList( TM_InventoryTabType eType )
	{
		// Each getter below uses the enum value as an index into its serialized array. It returns
		// null when the array is missing or the index is at or past its length. Callers that chain
		// calls onto the result depend on the array being fully filled in the inspector.
		return ( m_vInventoryTabList != null && (int)eType < m_vInventoryTabList.Length ) ? m_vInventoryTabList[(int)eType] : null;
	}
	
	protected virtual GameObject GetItemTabList( TM_ItemTabType eType )
	{
		return ( m_vItemTabList != null && (int)eType < m_vItemTabList.Length ) ? m_vItemTabList[(int)eType] : null;
	}
	
	protected virtual GameObject GetItemTabSelectList( TM_ItemTabType eType )
	{
		return ( m_vItemTabSelectList != null && (int)eType < m_vItemTabSelectList.Length ) ? m_vItemTabSelectList[(int)eType] : null;
	}
	
	protected virtual GameObject GetItemTabNewList( TM_ItemTabType eType )
	{
		return ( m_vItemTabNewList != null && (int)eType < m_vItemTabNewList.Length ) ? m_vItemTabNewList[(int)eType] : null;
	}
	
	protected virtual GameObject GetPopupDetail( TM_PopupDetailType eType )
	{
		return ( m_vPopupDetail != null && (int)eType < m_vPopupDetail.Length ) ? m_vPopupDetail[(int)eType] : null;
	}
	
	protected virtual GameObject GetDetailPopupItem( TM_DetailPopupItemType eType )
	{
		return ( m_vDetailItem != null && (int)eType < m_vDetailItem.Length ) ? m_vDetailItem[(int)eType] : null;
	}
	
	public virtual UIGrid GetGrid( TM_InventoryIconType eType )
	{
		return ( m_vItemListGrid != null && (int)eType < m_vItemListGrid.Length ) ? m_vItemListGrid[(int)eType] : null;
	}
	
	protected virtual GameObject GetEquipSlot( TM_EquipPart eType )
	{
		return ( m_vEquipSlot != null && (int)eType < m_vEquipSlot.Length ) ? m_vEquipSlot[(int)eType] : null;
	}
	
	protected virtual GameObject GetEquipItem( TM_EquipPart eType )
	{
		return ( m_vEquipItem != null && (int)eType < m_vEquipItem.Length ) ? m_vEquipItem[(int)eType] : null;
	}
	
	protected virtual GameObject GetEquipSlotBtnSet( TM_GearSetType eType )
	{
		return ( m_vEquipSlotBtnSet != null && (int)eType < m_vEquipSlotBtnSet.Length ) ? m_vEquipSlotBtnSet[(int)eType] : null;
	}
	
	protected virtual UISprite GetEquipSlotSetArrow( TM_GearSetType eType )
	{
		return ( m_vEquipSlotSetArrow != null && (int)eType < m_vEquipSlotSetArrow.Length ) ? m_vEquipSlotSetArrow[(int)eType] : null;
	}
	
	protected virtual UISprite GetEquipSlotSetImage( TM_GearSetType eType )
	{
		return ( m_vEquipSlotSetImage != null && (int)eType < m_vEquipSlotSetImage.Length ) ? m_vEquipSlotSetImage[(int)eType] : null;
	}
	
	protected virtual UISprite GetEquipSlotRarity( TM_EquipPart eType )
	{
		return ( m_vEquipSlotRarity != null && (int)eType < m_vEquipSlotRarity.Length ) ? m_vEquipSlotRarity[(int)eType] : null;
	}
	
	protected virtual GameObject GetTargetItemList( TM_InventoryType eType )
	{
		return ( m_vTargetItemList != null && (int)eType < m_vTargetItemList.Length ) ? m_vTargetItemList[(int)eType] : null;
	}
	
	public virtual Color GetRarityColorSet( TM_ItemGradeType eType )
	{
		// Returns white instead of null when the grade has no colour entry, so callers always get
		// a usable Color.
		return ( m_vRarityColorSet != null && (int)eType < m_vRarityColorSet.Length ) ? m_vRarityColorSet[(int)eType].color : new Color( 1.0f, 1.0f, 1.0f );
	}
	
	public virtual Color GetElementColorSet( TM_ElementType eType )
	{
		return ( m_vElementColorSet != null && (int)eType < m_vElementColorSet.Length ) ? m_vElementColorSet[(int)eType].color : new Color( 1.0f, 1.0f, 1.0f );
	}
	
	// =============================================================== //
	// Action
	// =============================================================== //
	protected virtual void OnDrag(Vector2 vDelta)
	{
		if( m_vMainChar != null )
		{
			// Rotates the model around its vertical axis, opposite to the horizontal drag. A drag
			// of 10 units to the right turns it by -10 degrees.
			m_vMainChar.transform.Rotate( 0.0f, -vDelta.x, 0.0f );
		}
	}
	
	protected void InitChar()
	{
		if( m_vMainChar == null )
		{
            // Creates the model only when none exists. SetInventoryType destroys it when leaving
            // equip mode, so returning to equip mode creates it again here.
            m_vMainChar = CreateUnit( a_vCharacterDB, null, TM_UnitType.Char, Vector3.zero, Vector3.zero, Vector3.zero, true, 0 ) as TM_CharacterCtrl;
		}
		
		if( m_vMainChar != null )
		{
			// The character ID starts at 1, so ID 1 goes to slot 0. worldPositionStays is false so
			// the model takes the slot's local position.
			m_vMainChar.transform.SetParent( m_vCharSLOTs[a_vCharacterDB.a_iID - 1], false );
			// Particle scales follow the largest axis of the model's world scale, so effects match
			// the slot's scaling.
			m_vMainChar.ResetParticleSCALEs( TM_Util.GetMAX( m_vMainChar.transform.lossyScale ) );
			// The model is for display only and does not use navigation.
			m_vMainChar.a_bUseNavMesh = false;
		}

		InitCharInfo();
	}
	
	protected void InitCharInfo()
	{
		// Refreshes the character info panel held in the characterinfo tab object.
		TM_CharacterInfoCtrl vCharInfoCtrl = GetInventoryTabList( TM_InventoryTabType.characterinfo ).GetComponent<TM_CharacterInfoCtrl>();
		if( vCharInfoCtrl != null )
		{
			vCharInfoCtrl.ResetCharacterInfo();
		}
	}
	
	protected void ResetTopValue()
	{
		if( m_vTopMenu )
		{
			m_vTopMenu.ResetTopValue();
		}
	}
	
	public void InitInventoryType( EventDelegate vOnFinish )
	{
		// Public entry point that always goes back to equip mode.
		InitInventoryType( TM_InventoryType.equip, vOnFinish );
	}
	
	protected void InitInventoryType( TM_InventoryType eType, EventDelegate vOnFinish )
	{
		m_eInvenType = eType;
		
		string strText = string.Empty;

		// Chooses the localization key for the top menu title that matches the mode.
		switch( m_eInvenType )
		{
			case TM_InventoryType.equip			: strText = "text_key_ui_inven_text";						break;
			case TM_InventoryType.grow			: strText = "text_key_ui_inven_smith_menu_levelup";			break;
			case TM_InventoryType.mix			: strText = "text_key_ui_inven_smith_menu_mix";				break;
			case TM_InventoryType.advancement	: strText = "text_key_ui_inven_smith_menu_advance";			break;
			case TM_InventoryType.transcend		: strText = "text_key_ui_inven_smith_menu_transcend";		break;
			case TM_InventoryType.reinforce		: strText = "text_key_ui_inven_smith_menu_reinforce";		break;
			case TM_InventoryType.sell_all		: strText = "text_key_ui_inven_Selectsell";					break;
		}
		
		if( m_vTopMenu )
		{
			m_vTopMenu.a_eMenuType = TM_MenuStyle.Inventory;
			m_vTopMenu.ResetMenuStyle();
			m_vTopMenu.ResetTitleText( strText );
		}
		
		bool bEnable = false;
		// For each inventory tab index, decides whether that tab object is visible. The equip tab
		// is visible in every mode. Each crafting mode adds its own tab, and sell_all also keeps
		// characterinfo visible.
		for( int i = 0 ; i < (int)TM_InventoryTabType.count ; ++i )
		{
			switch( m_eInvenType )
			{
				case TM_InventoryType.equip			: bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.characterinfo ) 		? true : false; break;
				case TM_InventoryType.grow			:
				{
					bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.grow ) 	? true : false;
					// The effect resets in these cases sit inside the tab loop, so they run on
					// every pass. They leave the upgrade icons white, the effects hidden and the
					// material items at their start pose before the new mode is shown.
					for( int j = 0 ; j < m_vUpgradeSprite.Length ; ++j )
					{
						m_vUpgradeEffect[j].SetActive( false );
						m_vUpgradeSprite[j].color	= Color.white;
					}
					break;
				}
				case TM_InventoryType.mix			:
				{
					bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.mix ) 		? true : false;
					m_vMixEffect.SetActive( false );
					m_vMaterialItem.SetActive( true );
					ResetMaterialItem( m_vMaterialItem );
					break;
				}
				case TM_InventoryType.advancement	:
				{
					bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.advancement ) 	? true : false;
					m_vHalconEffect.SetActive( false );
					m_vHalconIcon.SetActive( true );
					ResetMaterialItem( m_vHalconIcon );
					break;
				}
				case TM_InventoryType.transcend		:
				{
					bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.transcend ) 	? true : false;
					m_vMixTransEffect.SetActive( false );
					m_vMix_transcend.SetActive( true );
					ResetMaterialItem( m_vMix_transcend );
					break;
				}
				case TM_InventoryType.reinforce 		:bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.reinforce ) 	? true : false; break;
				case TM_InventoryType.sell_all			:bEnable = ( i == (int)TM_InventoryTabType.equip || i == (int)TM_InventoryTabType.characterinfo || i == (int)TM_InventoryTabType.sell_all) 	? true : false; break;
			}
			
			if( GetInventoryTabList( (TM_InventoryTabType)i ) != null )
			{
				GetInventoryTabList( (TM_InventoryTabType)i ).SetActive( bEnable );
			}
		}
		
		// The item category tabs are usable only in equip and sell_all modes. In crafting modes
		// the category is taken from the target item instead.
		bEnable = ( m_eInvenType == TM_InventoryType.equip || m_eInvenType == TM_InventoryType.sell_all ) ? true : false;
		for( int i = 0 ; i < (int)TM_ItemTabType.count ; ++i )
		{
			if( GetItemTabList( (TM_ItemTabType)i ) != null )
			{
				GetItemTabList( (TM_ItemTabType)i ).SetActive( bEnable );
			}
		}
		
		// Shows m_vTargetItem in the current mode's target slot with UI events turned off, so that
		// tapping it does nothing.
		if( m_vTargetItem != null && GetTargetItemList( m_eInvenType ) != null )
		{
			TM_ItemCtrl vItemCtrl = GetTargetItemList( m_eInvenType ).GetComponent<TM_ItemCtrl>();
			if( vItemCtrl != null )
			{
				vItemCtrl.a_eUIType = TM_EventUIType.none;
				vItemCtrl.ResetITEM( m_vTargetItem, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
			}
		}

		ResetChemistrySet();
		InitCharInfo();
		// The caller's vOnFinish is wrapped, so that the sell_all controller is refreshed before
		// vOnFinish runs, once the grid has been rebuilt.
		StartCoroutine( InitScrollView( CreateEventDelegate( this, "OnFinishInitInventoryType", vOnFinish ) ) );
	}
	
	protected void OnFinishInitInventoryType( EventDelegate vOnFinish )
	{
		// In sell_all mode the sell controller is told that the tab changed once the new list
		// exists.
		if( m_eInvenType == TM_InventoryType.sell_all )
		{
			TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent<TM_ItemSellCtrl>();
			if( vItemSellCtrl != null )
			{
				vItemSellCtrl.OnTabChanged();
			}
		}
		
		if( vOnFinish != null )
		{
			vOnFinish.Execute();
		}
	}
	
	protected void InitEquipSlot()
	{
		// Highlights the active gear set. Its arrow is shown and its image gets the selected
		// colour; every other set has its arrow hidden and gets the dimmed colour.
		for( int i = 0 ; i < (int)TM_GearSetType.count ; ++i )
		{
			if( (int)a_vCharacterDB.a_eGearSetID == i )
			{
				GetEquipSlotSetArrow( (TM_GearSetType)i ).gameObject.SetActive( true );
				GetEquipSlotSetImage( (TM_GearSetType)i ).color = NGUIMath.HexToColor( 0x00ff8aff );
			}
			else
			{
				GetEquipSlotSetArrow( (TM_GearSetType)i ).gameObject.SetActive( false );
				GetEquipSlotSetImage( (TM_GearSetType)i ).color = NGUIMath.HexToColor( 0x3a5a4bff );
			}
		}
		
		// Shows a rarity frame and a small icon for each equip part whose item is in the current
		// slot. Parts that are empty, or whose item is in another set, have both hidden.
		for( int i = 0 ; i < (int)TM_EquipPart.count ; ++i )
		{
			TM_GearItem vItem = a_vCharacterDB.GetGearItem( (TM_EquipPart)i );
			if( vItem != null && vItem.a_bEquip == TM_EquipType.currentslot )
			{
				UISprite vRarity = GetEquipSlotRarity( vItem.a_vItemData.a_eEquipPartID );	
				if( vRarity != null )
				{
					vRarity.gameObject.SetActive( true );
					vRarity.color = TM_ItemCtrl.GetGradeColor( vItem.a_eGrade );
				}
				
				GetEquipItem( (TM_EquipPart)i ).SetActive( true );
				TM_ItemCtrl vItemCtrl = GetEquipItem( (TM_EquipPart)i ).GetComponent<TM_ItemCtrl>();
				if( vItemCtrl != null )
				{
					vItemCtrl.ResetInventoryITEM( vItem, TM_InventoryIconType.small );
				}
			}
			else
			{
				GetEquipSlotRarity( (TM_EquipPart)i ).gameObject.SetActive( false );
				GetEquipItem( (TM_EquipPart)i ).SetActive( false );
			}
		}
		
		// Chemistry icons depend on the equipped set, so they are recomputed after the slots
		// change.
		UpdateChemiIcon();
	}
	
	protected IEnumerator InitScrollView( EventDelegate vOnFinish )
	{
		// Picks the prefab for the current icon size. It is cloned only when the grid runs out of
		// existing children to reuse.
		GameObject vItemOBJ		= TM_ResMGR.a_inst.Load<GameObject>( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType == TM_InventoryIconType.big ? "Prefabs/UI/Common/ui_item" : "Prefabs/UI/Common/ui_item_small" );
		GameObject vWaitUI		= BeginWaitUI( "Prefabs/Base/UI/Common/popup_wait" );
		Transform vParentUI 	= GetGrid( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType ).transform;
		// The gear-set buttons appear only in equip mode.
		m_vEquipTabButtonSet.SetActive( m_eInvenType == TM_InventoryType.equip ? true : false );
		// The grid stays hidden while it is filled, so the user never sees half-built or unsorted
		// rows. It is shown again just before vOnFinish runs.
		vParentUI.gameObject.SetActive( false );
		
		// Waits one frame so the wait popup can appear before the heavy loop starts.
		yield return null;
		
		List< Transform > vITEMs	= new List< Transform >();
		int iInitYield				= 0;
		int iIndex					= 0;
		
		// Takes a snapshot of the grid's existing children so they can be reused in order instead
		// of being destroyed and recreated.
		for( int i = 0 ; i < vParentUI.childCount ; ++i )
		{
			vITEMs.Add( vParentUI.GetChild( i ) );
		}
		
		m_vTabItemList.Clear();
		
		for( int i = 0 ; i < a_vCharacterDB.a_vITEMs.Count ; ++i )
		{
			if( a_vCharacterDB.a_vITEMs[i].a_vItemData.a_eTabType == m_eTabType )
			{
				TM_GearItem vItem = a_vCharacterDB.a_vITEMs[i] as TM_GearItem;
				if( vItem == null )
					continue;

				// Filters for crafting and sell modes. Equipped items, locked items and the target
				// item itself are never offered as material or for sale. Mix needs the same kind,
				// the same grade and an upgrade of at least m_iInitYield. Transcend needs the same
				// set group and the imperishability grade. Advancement and reinforce skip every
				// item, so their list stays empty.
				switch( m_eInvenType )
				{
					case TM_InventoryType.grow			:
					case TM_InventoryType.mix			:
					case TM_InventoryType.advancement	:
					case TM_InventoryType.transcend		:
					case TM_InventoryType.reinforce		:
					case TM_InventoryType.sell_all		:
					{
						if( vItem.a_bEquip != TM_EquipType.none || vItem.a_bLock == true )
							continue;

						if( vItem == m_vTargetItem )
							continue;

						if( m_eInvenType == TM_InventoryType.mix &&
						    ( vItem.a_vItemData.a_eKind != m_vTargetItem.a_vItemData.a_eKind ||
						     vItem.a_iUpgrade < m_iInitYield ||
						     vItem.a_eGrade != m_vTargetItem.a_eGrade ) )
							continue;

						if( m_eInvenType == TM_InventoryType.advancement )
							continue;

						if( m_eInvenType == TM_InventoryType.reinforce )
							continue;

						if( m_eInvenType == TM_InventoryType.transcend &&
						     ( vItem.a_vItemData.a_iSetGroup != m_vTargetItem.a_vItemData.a_iSetGroup ||
						     vItem.a_eGrade != TM_ItemGradeType.imperishability ) )
							continue;
						
					} break;
				}
				
				TM_ItemCtrl compItem = null;
                // Reuses the next existing child if there is one; otherwise it clones the prefab
                // under the grid. iIndex ends as the number of reused children.
                if( iIndex < vITEMs.Count )
				{
					compItem = vITEMs[iIndex].GetComponent<TM_ItemCtrl>();
					iIndex++;
				}
				else
				{
					compItem = ((GameObject)GameObject.Instantiate( vItemOBJ, vParentUI, false )).GetComponent< TM_ItemCtrl >();
				}
				
				// Clears any material selection left over from the previous mode, because reused
				// controls keep their old state.
				compItem.SetMaterialSetEnabled( false );
				compItem.gameObject.SetActive( true );
				m_vTabItemList.Add( compItem );
				
				// The event type decides which handler a tap on this entry goes to, for example
				// itemlist in equip mode or growlist in grow mode.
				switch( m_eInvenType )
				{
					case TM_InventoryType.equip			: compItem.a_eUIType = TM_EventUIType.itemlist;		break;
					case TM_InventoryType.grow			: compItem.a_eUIType = TM_EventUIType.growlist;		break;
					case TM_InventoryType.mix			: compItem.a_eUIType = TM_EventUIType.itemmix;		break;
					case TM_InventoryType.advancement	: compItem.a_eUIType = TM_EventUIType.none;			break;
					case TM_InventoryType.transcend		: compItem.a_eUIType = TM_EventUIType.transcend;	break;
					case TM_InventoryType.reinforce		: compItem.a_eUIType = TM_EventUIType.none;			break;
					case TM_InventoryType.sell_all		: compItem.a_eUIType = TM_EventUIType.sell_all;		break;
				}

				compItem.ResetITEM( vItem, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
				// Once an item has appeared in the list it no longer counts as new, which is why
				// OnEquipTabNew, called after the loop, hides this tab's badge.
				vItem.a_bNew = false;
				
				// The counter goes up to 21 before this branch runs, so the coroutine yields one
				// frame after every 22 items it sets up.
				if( iInitYield > m_iInitYield )
				{
					yield return null;
					iInitYield = 0;
				}
				else
				{
					++iInitYield;
				}
			}
		}

		// Hides the reused children that were not needed this time. They stay in the grid for
		// later rebuilds.
		while( iIndex < vITEMs.Count )
		{
			vITEMs[iIndex].gameObject.SetActive(false);
			++iIndex;
		}
		
		// Turns item and grade colliders back on, since DoAPI_ITEM_GROW turns them off while a
		// request is pending.
		OnGrowthCollider( true );
		ResetGridOffset();
		OnEquipTabNew();
		
		vParentUI.gameObject.SetActive( true );
		if( vOnFinish != null )
		{
			vOnFinish.Execute();
		}
		
		// The wait popup is removed only after vOnFinish has run.
		DestroyUI( vWaitUI );
	}
	
	protected void ResetGridOffset()
	{
		UIGrid vGrid 			= GetGrid( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
		SpringPanel vSpringPanel= m_vItemListPanel.GetComponentInChildren< SpringPanel >();
		
		if( vGrid != null )
		{
			// The grid sorts its children with Compare on its next reposition. SortingItemFinished
			// sorts m_vTabItemList with the same rule, so that list order and on-screen order
			// match.
			vGrid.sorting			= UIGrid.Sorting.Custom;
			vGrid.onCustomSort		= Compare;
			vGrid.repositionNow		= true;
		}
		
		SortingItemFinished();
		
		// Moves the panel and its clip offset back to the values saved in Start. The spring target
		// is reset too, so an ongoing spring animation does not pull the view away again.
		m_vItemListPanel.transform.localPosition	= m_vItemListPanelOriginPos;
		m_vItemListPanel.clipOffset                 = m_vItemListPanelOriginClipOffset;
		if( vSpringPanel != null )
		{
			vSpringPanel.target = m_vItemListPanelOriginPos;
		}
	}
	
	protected virtual void SortingItemFinished()
	{
		// Sorting here keeps m_vTabItemList in the same order as the grid. The count label is then
		// refreshed, and in equip mode the equip slots are refreshed as well.
		m_vTabItemList.Sort(Compare);
		ResetInvenCount();
		
		if( m_eInvenType == TM_InventoryType.equip )
		{
			InitEquipSlot();
		}
	}
	
	protected void ResetInvenCount()
	{
		long iMaxCount	= a_vCharacterDB.GetInventoryMaxCount();
		string strCount	= a_vCharacterDB.a_vITEMs.Count.ToString();
		// The total item count, across every tab, is shown in red using NGUI colour markup once it
		// reaches the maximum. For example, 100 items with a maximum of 100 shows a red "100"
		// followed by "/100".
		if( a_vCharacterDB.a_vITEMs.Count >= iMaxCount )
		{
			strCount = "[FF0000]" + strCount + "[-]";
		}

		m_vItemCount.text = strCount + "/" + iMaxCount.ToString();
	}
	
	protected void OnEquipSlotSetChange( GameObject val )
	{
		for( int i = 0 ; i < (int)TM_GearSetType.count ; ++i )
		{
			// Finds which set button was pressed. Pressing the set that is already active does
			// nothing.
			if( GetEquipSlotBtnSet( (TM_GearSetType)i ) == val )
			{
				if( (int)a_vCharacterDB.a_eGearSetID == i )
					return;
				
				a_vCharacterDB.a_eGearSetID = (TM_GearSetType)i;
				// After the set changes, stats and the model's gear are updated before the list is
				// rebuilt. The confirmation box, which shows the 1-based set number, appears only
				// after the rebuild.
				a_vCharacterDB.UpdateSTATs();
                m_vMainChar.ResetGEARs();
				UpdateChemiIcon();
				InitInventoryType( m_eInvenType, CreateEventDelegate( this, "DoMessageBox", TM_MBType.OneButton, string.Format( Localization.Get( "text_key_ui_equipslot_change" ), ( i + 1 ).ToString() ), new string[]{ "text_key_ui_ok" }, null ) );
			}
		}
	}
	
	protected void OnShowElementalStoneInfo()
	{
		GameObject vElementOBJ = GetPopupDetail( TM_PopupDetailType.element );
		if( vElementOBJ == null )
			return;
		
		// Toggles the element popup. Its info is refreshed only when the toggle makes it visible.
		vElementOBJ.SetActive( !vElementOBJ.activeSelf );	
		
		TM_MineralInfoCtrl vMineralInfoCtrl = vElementOBJ.GetComponent< TM_MineralInfoCtrl >();
		if( vMineralInfoCtrl != null && vElementOBJ.activeSelf )
		{
			vMineralInfoCtrl.ResetINFO();
		}
	}
	
	protected void OnShowDetailInfo()
	{
		GameObject vCharInfoOBJ = GetPopupDetail( TM_PopupDetailType.character );
		if( vCharInfoOBJ == null )
			return;
		
		// Toggles the character detail popup. It is refreshed only when it becomes visible.
		vCharInfoOBJ.SetActive( !vCharInfoOBJ.activeSelf );	
		
		TM_CharacterInfoCtrl vCharInfoCtrl = vCharInfoOBJ.GetComponent< TM_CharacterInfoCtrl >();
		if( vCharInfoCtrl != null && vCharInfoOBJ.activeSelf )
		{
			vCharInfoCtrl.ResetCharacterInfo();
		}
	}
	
	public void OnShowDetailInfoItem( TM_ItemBase val )
	{
		// Closes the character, item and compare popups before new ones are opened.
		SetActiveAllDetailPopup( false );
		
		val.UpdateSTATs();
		if( !(val is TM_GearItem) )
			return;
		
		TM_GearItem vTempItem = val as TM_GearItem;
		TM_GearItem vEquip = null;
		if( vTempItem == null )
			return;

		// Looks up the item currently equipped at the same part, if there is one, so the two can
		// be compared.
		vEquip = a_vCharacterDB.GetGearItem( vTempItem.a_vItemData.a_eEquipPartID );
		
		// The item popup, with a big icon, is shown only for an item not in the current slot. If
		// something is equipped at that part, the compare popup also shows it, so selecting an
		// equipped item shows only the compare view.
		if( vTempItem.a_bEquip != TM_EquipType.currentslot )
		{
			GetPopupDetail( TM_PopupDetailType.item ).SetActive( true );
			GetPopupDetail( TM_PopupDetailType.item ).GetComponent< TM_DetailinfoCtrl >().a_eType = TM_DetailInfoType.item;
			GetPopupDetail( TM_PopupDetailType.item ).GetComponent< TM_DetailinfoCtrl >().ResetINFO( vTempItem, vEquip != null ? vEquip : null );
			
			GetDetailPopupItem( TM_DetailPopupItemType.detail ).GetComponent< TM_ItemCtrl >().a_eUIType = TM_EventUIType.detailinfo;
			GetDetailPopupItem( TM_DetailPopupItemType.detail ).GetComponent< TM_ItemCtrl >().ResetITEM( vTempItem, TM_InventoryIconType.big );
		}
		
		if( vEquip != null )
		{
			GetPopupDetail( TM_PopupDetailType.compare ).SetActive( true );
			GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().a_eType = TM_DetailInfoType.compare;
			GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().ResetINFO( null, vEquip );
			
			GetDetailPopupItem( TM_DetailPopupItemType.compare ).GetComponent< TM_ItemCtrl >().a_eUIType = TM_EventUIType.detailinfo;
			GetDetailPopupItem( TM_DetailPopupItemType.compare ).GetComponent< TM_ItemCtrl >().ResetITEM( vEquip, TM_InventoryIconType.big );
		}
	}
	
	protected void OnDetailInfoClose()
	{
		GetPopupDetail( TM_PopupDetailType.character ).SetActive( false );
	}
	
	protected void OnDetailInfoItemClose()
	{
		GetPopupDetail( TM_PopupDetailType.item ).SetActive( false );
	}
	
	protected void OnDetailInfoItemCompareClose()
	{
		GetPopupDetail( TM_PopupDetailType.compare ).SetActive( false );
	}
	
	protected void OnElementalStoneInfoClose()
	{
		GetPopupDetail( TM_PopupDetailType.element ).SetActive( false );
	}
	
	// =============================================================== //
	// Action : Item
	// =============================================================== //
	protected void ResetEquipTAB()
	{
		// Lights the selection marker of the current category tab and turns the others off.
		for( TM_ItemTabType i = TM_ItemTabType.weapon ; i < TM_ItemTabType.count ; ++i )
		{
			GetItemTabSelectList( i ).SetActive( m_eTabType == i ? true : false );
		}
	}
	
	protected void OnEquipTabSelect( GameObject val )
	{
		// Category changes are ignored in grow mode, where the category follows the target item.
		if( m_eInvenType == TM_InventoryType.grow )
			return;
		
		// count means "no tab matched". The badge code below checks for this value, so it never
		// indexes past the array.
		TM_ItemTabType eBeforeTab = TM_ItemTabType.count;
		for( TM_ItemTabType i = TM_ItemTabType.weapon ; i < TM_ItemTabType.count ; ++i )
		{
			if( GetItemTabList( i ) == val )
			{
				if( m_eTabType == i )
					return;
				
				eBeforeTab = m_eTabType;
				m_eTabType = i;
				GetItemTabSelectList( i ).SetActive( true );
			}
			else
			{
				GetItemTabSelectList( i ).SetActive( false );
			}
		}
		
		// Hides the "new" badge of the tab being left, since its items have now been seen.
		if( eBeforeTab < TM_ItemTabType.count && GetItemTabNewList( eBeforeTab ) )
		{
			GetItemTabNewList( eBeforeTab ).SetActive( false );
		}

		InitInventoryType( m_eInvenType, null );
	}
	
	protected void OnEquipTabNew()
	{
		// init
		for( int i = 0 ; i < (int)TM_ItemTabType.count ; ++i )
		{
			if( GetItemTabNewList( (TM_ItemTabType)i ) )
			{
				GetItemTabNewList( (TM_ItemTabType)i ).SetActive( false );
			}
		}
		
		// equip
		for( int i = 0 ; i < a_vCharacterDB.a_vITEMs.Count ; ++i )
		{
			// Maps item kinds to category tabs: weapon to weapon; shoulder and gauntlet to
			// sub_weapon; armor, helmet, cape and shoes to armor; amulet, earring and ring to
			// accessory. Other kinds set no badge.
			switch( a_vCharacterDB.a_vITEMs[i].a_vItemData.a_eKind )
			{
				case TM_ItemKind.weapon		:
				{
					if( a_vCharacterDB.a_vITEMs[i].a_bNew && GetItemTabNewList( TM_ItemTabType.weapon ) )
					{
						GetItemTabNewList( TM_ItemTabType.weapon ).SetActive( true );
					}
					break;
				}
				case TM_ItemKind.shoulder	:
				case TM_ItemKind.gauntlet	:
				{
					if( a_vCharacterDB.a_vITEMs[i].a_bNew && GetItemTabNewList( TM_ItemTabType.sub_weapon ) )
					{
						GetItemTabNewList( TM_ItemTabType.sub_weapon ).SetActive( true );
					}
					break;
				}
				case TM_ItemKind.armor		:
				case TM_ItemKind.helmet		:
				case TM_ItemKind.cape		:
				case TM_ItemKind.shoes		:
				{
					if( a_vCharacterDB.a_vITEMs[i].a_bNew && GetItemTabNewList( TM_ItemTabType.armor ) )
					{
						GetItemTabNewList( TM_ItemTabType.armor ).SetActive( true );
					}
					break;
				}
				case TM_ItemKind.amulet		:
				case TM_ItemKind.earring	:
				case TM_ItemKind.ring		:
				{
					if( a_vCharacterDB.a_vITEMs[i].a_bNew && GetItemTabNewList( TM_ItemTabType.accessory ) )
					{
						GetItemTabNewList( TM_ItemTabType.accessory ).SetActive( true );
					}
					break;
				}
			}
		}
	}
	
	protected void OnEquipPopup( GameObject val )
	{
		if( val == null )
			return;
		
		TM_ItemCtrl vItem = val.GetComponent< TM_ItemCtrl >();
		if( vItem == null )
			return;
		
		if( !(vItem.a_vItem is TM_GearItem) )
			return;
		
		// m_vTargetItem is replaced only when the tapped entry holds gear, so a valid target is
		// known before the class check below.
		TM_GearItem vTempItem = vItem.a_vItem as TM_GearItem;
		if( vTempItem != null )
		{
			m_vTargetItem = vTempItem;
		}
		
		// Items whose class code does not fit the character are rejected with a message, and no
		// request is sent.
		if( !a_vCharacterDB.CheckClassCode( m_vTargetItem.a_vItemData.a_iClassCode ) )
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_ui_item_notequip" ), new string[]{ "text_key_ui_ok" }, new EventDelegate[0][], true );
			return;
		}
		
		if( m_vTargetItem != null )
		{
			// Works as a toggle. An item in the current slot is unequipped, and any other item is
			// equipped.
			DoAPI_ITEM_EQUIP( false, m_vTargetItem.a_bEquip == TM_EquipType.currentslot ? false : true );
		}
	}
	
	protected void OnAllReleasePopup( GameObject val )
	{
		if( val == null )
			return;
		
		TM_ItemCtrl vItem = val.GetComponent< TM_ItemCtrl >();
		if( vItem == null )
			return;
		
		if( !(vItem.a_vItem is TM_GearItem) )
			return;
		
		TM_GearItem vTempItem = vItem.a_vItem as TM_GearItem;
		if( vTempItem != null )
		{
			m_vTargetItem = vTempItem;
		}
		
		// Asks for confirmation. Confirming releases all gear through OnAllSetReleaseMeshPart.
		InventoryMessageBox( Localization.Get( "text_key_all_release_gear" ), CreateEventDelegate( this, "OnAllSetReleaseMeshPart" ) );
	}
	
	protected void InventoryMessageBox( string strMSGKey, EventDelegate vEvent )
	{
		// Builds a two-button box. Only the OK button gets vEvent; cancel just closes the box.
		MessageBox( TM_MBType.TwoButton, strMSGKey, new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][]{ new EventDelegate[]{ vEvent } }, true );
	}
	
	protected void OnAllSetReleaseMeshPart()
	{
		// Sends the release-all request, then closes both item popups so they do not show stale
		// data.
		DoAPI_ITEM_EQUIP( true, false );
		OnDetailInfoItemClose();
		OnDetailInfoItemCompareClose();
	}
	
	protected void OnEquipCancel()
	{
		m_vPopupEquip.SetActive( false );
	}
	
	protected void OnEquipSlotDetail( GameObject val )
	{
		SetActiveAllDetailPopup( false );
		
		for( int i = 0 ; i < (int)TM_EquipPart.count ; ++i )
		{
			// Opens the compare popup for the part whose slot object was tapped. An empty slot
			// opens nothing.
			if( val == GetEquipSlot( (TM_EquipPart)i ) )
			{
				TM_GearItem vTempEquip = a_vCharacterDB.GetGearItem( (TM_EquipPart)i );
				if( vTempEquip != null )
				{
					GetPopupDetail( TM_PopupDetailType.compare ).SetActive( true );
					GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().a_eType = TM_DetailInfoType.compare;
					GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().ResetINFO( null, vTempEquip );
					
					GetDetailPopupItem( TM_DetailPopupItemType.compare ).GetComponent< TM_ItemCtrl >().a_eUIType = TM_EventUIType.detailinfo;
					GetDetailPopupItem( TM_DetailPopupItemType.compare ).GetComponent< TM_ItemCtrl >().ResetITEM( vTempEquip, TM_InventoryIconType.big );
				}
			}
		}
	}

	/// <summary>
	/// Shows the equipped cape in the compare popup, like OnEquipSlotDetail does for a cape slot.
	/// </summary>
	protected void OnCloakSlotDetail()
	{
		SetActiveAllDetailPopup( false );

		TM_GearItem vTempEquip = a_vCharacterDB.GetGearItem( TM_EquipPart.cape );
		if( vTempEquip != null )
		{
			GetPopupDetail( TM_PopupDetailType.compare ).SetActive( true );
			GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().a_eType = TM_DetailInfoType.compare;
			GetPopupDetail( TM_PopupDetailType.compare ).GetComponent< TM_DetailinfoCtrl >().ResetINFO( null, vTempEquip );
			
			TM_ItemCtrl vItemCtrl = GetDetailPopupItem( TM_DetailPopupItemType.compare ).GetComponent< TM_ItemCtrl >();
			if( vItemCtrl != null )
			{
				vItemCtrl.a_eUIType = TM_EventUIType.detailinfo;
				vItemCtrl.ResetITEM( vTempEquip, TM_InventoryIconType.big );

				// Passes the shown item control to the tutorial manager. OnGrowCloak later reads
				// its item from there.
				TM_TutorialMGR.a_inst.a_vReinforceITEM = vItemCtrl;
			}
		}
	}
	
	protected void OnItemSell( GameObject val )
	{
		if( val == null )
			return;
		
		TM_ItemCtrl vItem = val.GetComponent< TM_ItemCtrl >();
		if( vItem == null )
			return;
		
		if( !(vItem.a_vItem is TM_GearItem) )
			return;
		
		m_vTargetItem = vItem.a_vItem as TM_GearItem;
		
		// The sale price comes from the core level table. Without an entry for the item's level
		// the sale is dropped silently.
		TM_CoreLevelData vCoreLevelData	= TM_CoreLevelData.GetCoreLevelData( m_vTargetItem.GetItemCoreLevel( true ) );
		if( vCoreLevelData == null )
			return;
		
		string strMSG = string.Empty;
		// The lock check comes after the equip check, so an item that is both equipped and locked
		// gets the lock message.
		if( m_vTargetItem.a_bEquip != TM_EquipType.none )
		{
			strMSG = Localization.Get( "text_key_sell_error_equip" );
		}
		
		if( m_vTargetItem.a_bLock )
		{
			strMSG = Localization.Get( "text_key_sell_error_lock" );
		}
		
		if( string.IsNullOrEmpty( strMSG ) )
		{
			// Items of mythology grade or higher get an extra warning first. OnItemSellRareOK then
			// shows the price prompt.
			if( IsItemRare( m_vTargetItem ) )
			{
				strMSG = Localization.Get( "text_key_sell_warn_rare" );
				InventoryMessageBox( strMSG, CreateEventDelegate( this, "OnItemSellRareOK" ) );
			}
			else
			{
				strMSG = Localization.Get( "text_key_sell_item" );
				// Price is the table sale price times the item's cost rate, cut to an int and
				// shown with thousands separators. For example, 1500 × 0.5 shows 750.
				strMSG = strMSG.Replace( "%1", InsertComma(  ( (int)( vCoreLevelData.a_iSalePrice * m_vTargetItem.a_vItemData.a_fCostRate ) ).ToString() ) );
				InventoryMessageBox( strMSG, CreateEventDelegate( this, "OnItemSellOK" ) );
			}
		}
		else
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( strMSG ), new string[]{ "text_key_ui_ok" }, null, true );
		}
	}
	
	public void OnItemAllSellCancel()
	{
		ResetTopValue();
		OnReturnInventoryEquip();
	}
	
	public void OnItemAllSell( string strMSG, bool bRare, int iPrice )
	{
		// Called by the sell controller. An empty strMSG means the batch is valid; otherwise
		// strMSG is a localization key for the error. A rare batch gets the rare warning, but both
		// branches confirm through OnItemSellAllOK.
		if( string.IsNullOrEmpty( strMSG ) )
		{
			if( bRare )
			{
				strMSG = Localization.Get( "text_key_sell_warn_rare" );
				InventoryMessageBox( strMSG, CreateEventDelegate( this, "OnItemSellAllOK" ) );
			}
			else
			{
				strMSG = Localization.Get( "text_key_sell_item" );
				strMSG = strMSG.Replace( "%1", InsertComma( iPrice.ToString() ) );
				InventoryMessageBox( strMSG, CreateEventDelegate( this, "OnItemSellAllOK" ) );
			}
		}
		else
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( strMSG ), new string[]{ "text_key_ui_ok" }, null, true );
		}
	}
	
	protected void OnItemSellRareOK()
	{
		TM_CoreLevelData vCoreLevelData	= TM_CoreLevelData.GetCoreLevelData( m_vTargetItem.GetItemCoreLevel( true ) );
		if( vCoreLevelData == null )
			return;
		
		string strMSG = Localization.Get( "text_key_sell_item" );
		strMSG = strMSG.Replace( "%1", InsertComma( ( (int)( vCoreLevelData.a_iSalePrice * m_vTargetItem.a_vItemData.a_fCostRate ) ).ToString() ) );
		// After the rare warning, confirming leads to the batch sale in sell_all mode and to the
		// single sale in any other mode.
		InventoryMessageBox( strMSG, CreateEventDelegate( this, m_eInvenType == TM_InventoryType.sell_all ? "OnItemSellAllOK" : "OnItemSellOK" ) );
	}
	
	protected void OnItemSellOK()
	{
		OnDetailInfoItemClose();
		OnDetailInfoItemCompareClose();
		// The list is rebuilt straight after the request coroutine starts, not when the response
		// arrives.
		DoAPI_ITEM_SELL( false );
		ResetTopValue();
		StartCoroutine( InitScrollView( null ) );
	}
	
	protected void OnItemSellAllOK()
	{
		TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
		// Sends the batch request only when at least one item is selected.
		if( vItemSellCtrl != null && vItemSellCtrl.a_vSellItemList.Count > 0 )
		{
			DoAPI_ITEM_SELL( true );
		}
	}
	
	protected void OnItemSellAll()
	{
		SetActiveAllDetailPopup( false );
		// Switches to sell_all mode. Once the list is built, the sell controller's selection
		// display is reset.
		InitInventoryType( TM_InventoryType.sell_all, CreateEventDelegate( this, "OnFinishItemSellAll" ) );
	}
	
	protected void OnFinishItemSellAll()
	{
		TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
		if( vItemSellCtrl != null )
		{
			vItemSellCtrl.ResetCtrl();
		}
	}
	
	protected void OnEquipItemAuto()
	{
	}
	
	public void OnOpenSkillInfoPopup( TM_ItemSkill vSkill )
	{
		if( m_vPopupSkillInfo != null )
		{
			m_vPopupSkillInfo.SetActive( true );
			if( m_vPopupSkillInfo.GetComponent< TM_ItemSkillInfoCtrl >() )
			{
				m_vPopupSkillInfo.GetComponent< TM_ItemSkillInfoCtrl >().ResetINFO( vSkill );
			}
		}
	}

	public void OnCloseSkillInfoPopup()
	{
		if( m_vPopupSkillInfo != null )
		{
			m_vPopupSkillInfo.SetActive( false );
		}
	}
	
	protected void OnItemSize()
	{
		// Destroys the entries in the grid for the old size before the size value changes, because
		// ClearItemList finds its grid through the current icon type.
		ClearItemList();
		
		if( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType == TM_InventoryIconType.big )
		{
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType	= TM_InventoryIconType.small;
			GetGrid( TM_InventoryIconType.big ).gameObject.SetActive( false );
			GetGrid( TM_InventoryIconType.small ).gameObject.SetActive( true );
			m_vItemSizeBtn.spriteName = m_strSmallIconSpriteName;
		}
		else
		{
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType	= TM_InventoryIconType.big;
			GetGrid( TM_InventoryIconType.small ).gameObject.SetActive( false );
			GetGrid( TM_InventoryIconType.big ).gameObject.SetActive( true );
			m_vItemSizeBtn.spriteName = m_strBigIconSpriteName;
		}
		
		// Rebuilds into the grid for the new size. Only when the rebuild has finished is the size
		// saved to the local config.
		StartCoroutine( InitScrollView( CreateEventDelegate( this, "OnFinishItemSize" ) ) );
	}
	
	protected void OnFinishItemSize()
	{
		TM_ResMGR.a_inst.SaveLocalConfig( TM_ResMGR.a_iBundleVersion );
	}
	
	protected void OnFastGrowth()
	{
		string strMSG = Localization.Get( "text_key_ui_rapid_growth_use_odin" );
		// Fills the %1 placeholder of the message with a fixed value.
		strMSG = strMSG.Replace( "%1", "50" );
		InventoryMessageBox( strMSG, CreateEventDelegate( this, "OnFastGrowthOK" ) );
	}
	
	protected void OnFastGrowthOK( GameObject val )
	{
		OnPopupClose( val );
		
		if( GetInventoryTabList( TM_InventoryTabType.grow ) && GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >() )
		{
			// Marks the next growth as a fast growth. OnItemGrowthStartBtnClick then asks for
			// confirmation again before StartGrowth runs.
			GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >().a_bFastGrowth = true;
		}
		OnItemGrowthStartBtnClick();
	}
	
	public void OnInventoryLevelup()
	{
		// A required amount of zero is treated as the inventory being at its maximum size.
		if( a_vCharacterDB.a_iInvenNeedOdin == 0 )
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_ui_inven_levelup_error_max" ), new string[]{ "text_key_ui_ok" }, null, true );
			return;
		}
		
		// If the player lacks odin, the odin shortage popup is shown instead of the confirmation.
		if( IsLowOdin( a_vCharacterDB.a_iInvenNeedOdin ) )
		{
			OnPopupLowOdin();
			return;
		}
		
		// The message fills {0} with the odin cost and {1} with the new slot count.
		string strMSG = string.Format( Localization.Get( "text_key_ui_inven_levelup" ), a_vCharacterDB.a_iInvenNeedOdin, a_vCharacterDB.a_iInvenNextCount );
		MessageBox( TM_MBType.TwoButton, strMSG, new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "OnInvenLevelupAPI" ) }, new EventDelegate[]{ null } }, true );
	}
	
	protected void OnInvenLevelupAPI()
	{
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_INVEN_LEVELUP( CreateEventDelegate( this, "OnInvenLevelupAPIComplete" ) ) );
	}
	
	public void OnInvenLevelupAPIComplete()
	{
		// After the level-up, the count label is refreshed so it shows the larger maximum.
		ResetInvenCount();
		
		string strMSG = string.Format( Localization.Get( "text_key_ui_inven_levelup_complete" ), a_vCharacterDB.a_iInvenCountMAX );
		MessageBox( TM_MBType.OneButton, strMSG, new string[]{ "text_key_ui_ok" }, null, true );
	}
	
	protected bool IsPopup()
	{
		// Checks run in order: gold, odin, resource, rare material. The first shortfall shows its
		// popup and returns true, which stops the action.
		if( IsLowGold() )
		{
			OnPopupLowGold();
			return true;
		}
		// Called with 0, this checks odin only when fast growth needs it. If odin is short, fast
		// growth is turned off so the next try is a normal growth.
		if( IsLowOdin(0) )
		{
			if( GetInventoryTabList( TM_InventoryTabType.grow ) && GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >() )
			{
				GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >().a_bFastGrowth = false;
			}
			OnPopupLowOdin();
			return true;
		}
		if( IsLowResource() )
		{
			OnPopupLowResource();
			return true;
		}
		if( IsGrowItemRare() )
		{
			OnPopupRareItem();
			return true;
		}
		
		return false;
	}
	
	public void OnAPI_ITEM_GROW_COMPLETE()
	{
		TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null || vGrowItemCtrl.a_vItem == null )
			return;
		
		// Adds one gear_levelup for each material used. Each of the three dictionaries below also
		// adds one more gear_levelup, together with the target's new upgrade level under the
		// weapon, armor or accessory level condition.
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_levelup, vGrowItemCtrl.a_vGrowItemList.Count );
		Dictionary< TM_MissionConditionType, int > vDictionary = new Dictionary< TM_MissionConditionType, int > ();
		vDictionary.Add( TM_MissionConditionType.gear_levelup, 1 );
		vDictionary.Add( TM_MissionConditionType.weapon_lv, vGrowItemCtrl.a_vItem.a_iUpgrade );
		TM_MissionMGR.a_inst.AddMissionValue( vDictionary );
		
		vDictionary.Clear();
		vDictionary.Add( TM_MissionConditionType.gear_levelup, 1 );
		vDictionary.Add( TM_MissionConditionType.armor_lv, vGrowItemCtrl.a_vItem.a_iUpgrade );
		TM_MissionMGR.a_inst.AddMissionValue( vDictionary );
		
		vDictionary.Clear();
		vDictionary.Add( TM_MissionConditionType.gear_levelup, 1 );
		vDictionary.Add( TM_MissionConditionType.accessory_lv, vGrowItemCtrl.a_vItem.a_iUpgrade );
		TM_MissionMGR.a_inst.AddMissionValue( vDictionary );
		TM_MissionMGR.a_inst.ProgressMission();
		
		// Mission data is synced with the server before the growth result effect starts.
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.grow ) );
	}
	
	public void OnAPI_ITEM_MIX_COMPLETE()
	{
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_mix, 1 );
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_mixadv, 1 );
		TM_MissionMGR.a_inst.ProgressMission();
		
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.mix ) );
	}
	
	public void OnAPI_ITEM_ADVANCE_COMPLETE()
	{
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_advanced, 1 );
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_mixadv, 1 );
		TM_MissionMGR.a_inst.ProgressMission();
		
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.advancement ) );
	}
	
	public void OnAPI_ITEM_TRANS_COMPLETE()
	{
		TM_MissionMGR.a_inst.AddMissionValue( TM_MissionConditionType.gear_transcend, 1 );
		TM_MissionMGR.a_inst.ProgressMission();
		
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.transcend ) );
	}
	
	public void OnAPI_ITEM_REINFORCE_COMPLETE()
	{
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.reinforce ) );
	}
	
	public void OnAPI_ITEM_SELL_COMPLETE()
	{
		StartCoroutine( OnAPI_MISSION_UPDATE( TM_InventoryTabType.sell_all ) );
	}
	
	public void OnAPI_ITEM_EQUIP_COMPLETE()
	{
		OnAPIItemEquipComplete();
	}
	
	protected IEnumerator OnAPI_MISSION_UPDATE( TM_InventoryTabType eType )
	{
		// Waits for the mission update request to finish, then starts the result effect on the
		// controller of the finished mode. For sell_all it runs the sale completion instead.
		yield return StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE( null ) );
		switch( eType )
		{
			case TM_InventoryTabType.grow			: GetInventoryTabList( eType ).GetComponent< TM_GrowItemCtrl >().OnItemGrowthStart();				break;
			case TM_InventoryTabType.mix			: GetInventoryTabList( eType ).GetComponent< TM_MixItemCtrl >().OnItemMixStart();					break;
			case TM_InventoryTabType.advancement	: GetInventoryTabList( eType ).GetComponent< TM_AdvancementItemCtrl >().OnItemAdvancementStart();	break;
			case TM_InventoryTabType.transcend		: GetInventoryTabList( eType ).GetComponent< TM_TranscendItemCtrl >().OnItemTranscendStart();		break;
			case TM_InventoryTabType.reinforce		: GetInventoryTabList( eType ).GetComponent< TM_ReinforceItemCtrl >().OnItemReinforceStart();		break;
			case TM_InventoryTabType.sell_all		: OnAPIItemSellComplete();	break;
		}
	}
	
	//////////////////////////////////////////////
	/// API ACTION

	private void DoAPI_ITEM_GROW( bool bTutorial = false )
	{
		List< long > vGUIDs					= new List< long >();
		TM_GrowItemCtrl vGrowItemCtrl		= GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null )
			return;
		
		// The grow request always carries 10 GUID slots, with 0 in slots that have no gear. With 3
		// materials, slots 3 to 9 are 0. The real material count is sent separately.
		for( int i = 0 ; i < 10 ; ++i )
		{
			if( i >= vGrowItemCtrl.a_vGrowItemList.Count )
			{
				vGUIDs.Add( 0 );
			}
			else
			{
				TM_GearItem vItem = vGrowItemCtrl.a_vGrowItemList[i].a_vItem as TM_GearItem;
				if( vItem == null )
				{
					vGUIDs.Add( 0 );
				}
				else
				{
					vGUIDs.Add( vItem.a_lGUID );
				}
			}
		}
		
		bool bFastGrowth = vGrowItemCtrl.a_bFastGrowth;
		// Item and grade colliders stay off until the next InitScrollView, so the selection cannot
		// change while the request is pending.
		OnGrowthCollider( false );
		
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_GROW( bFastGrowth, bTutorial, m_vTargetItem.a_lGUID, vGrowItemCtrl.a_vGrowItemList.Count, vGUIDs ) );
	}
	
	private void DoAPI_ITEM_MIX()
	{
		TM_GearItem vMatItem = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >().a_vMatItem;
		if( m_vTargetItem != null && vMatItem != null )
		{
			// Saves the target's reinforce value before the request, so the mix controller can
			// compare it with the result afterwards.
			GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >().a_iOriginReinforce = m_vTargetItem.a_iReinforce;
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_MIX( m_vTargetItem.a_lGUID, vMatItem.a_lGUID ) );
		}
	}
	
	private void DoAPI_ITEM_ADVANCE()
	{
		if( m_vTargetItem != null )
		{
			// The advance request is sent with the target GUID and a second argument of 0.
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_ADVANCE( m_vTargetItem.a_lGUID, 0 ) );
		}
	}
	
	private void DoAPI_ITEM_TRANS()
	{
		TM_GearItem vMatItem = GetInventoryTabList( TM_InventoryTabType.transcend ).GetComponent< TM_TranscendItemCtrl >().a_vMatItem;
		if( m_vTargetItem != null && vMatItem != null )
		{
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_TRANS( m_vTargetItem.a_lGUID, vMatItem.a_lGUID ) );
		}
	}
	
	private void DoAPI_ITEM_REINFORCE()
	{
	}
	
	private void DoAPI_ITEM_SELL( bool bMany )
	{
		List< long > vGUIDs = new List< long >();
		if( !bMany )
		{
			// A single sale is sent as 10 GUID slots: the target first and nine zeros, with a
			// count of 1.
			vGUIDs.Add( m_vTargetItem.a_lGUID );
			for( int i = 1 ; i < 10 ; ++i )
			{
				vGUIDs.Add( 0 );
			}

			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_SELL( 1, vGUIDs ) );
		}
		else
		{
			TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
			if( vItemSellCtrl == null )
				return;

			int iCount = vItemSellCtrl.a_vSellItemList.Count;
			int iSize  = iCount;
			// A batch is padded with zeros up to the next multiple of 10. Thirteen items give 20
			// slots with seven zeros; exactly 20 items need no padding; an empty selection sends
			// an empty list.
			if( iCount % 10 != 0 )
			{
				iSize += 10 - ( iCount % 10 );
			}
			
			for( int i = 0 ; i < iSize ; ++i )
			{
				if( i >= iCount )
				{
					vGUIDs.Add( 0 );
				}
				else
				{
					TM_GearItem vItem = vItemSellCtrl.a_vSellItemList[i].a_vItem as TM_GearItem;
					if( vItem == null )
					{
						vGUIDs.Add( 0 );
					}
					else
					{
						vGUIDs.Add( vItem.a_lGUID );
					}
				}
			}
			
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_SELL( iCount, vGUIDs ) );
		}
	}
	
	private void DoAPI_ITEM_EQUIP( bool bAllRelease, bool bEquip )
	{
		if( bAllRelease )
		{
			// Release-all sends the flag, 0 as the item to equip, and the target's GUID.
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_EQUIP( true, 0L, m_vTargetItem.a_lGUID ) );
		}
		else
		{
			long lGUIDOn = 0;
			long lGUIDOff = 0;
			
			// Equipping sends the target as the item going on, and whatever is equipped at that
			// part (or 0) as the item coming off. Unequipping sends 0 going on and the target
			// coming off.
			if( bEquip )
			{
				lGUIDOn = m_vTargetItem.a_lGUID;
				TM_GearItem vTempItem = a_vCharacterDB.GetGearItem( m_vTargetItem.a_vItemData.a_eEquipPartID );
				if( vTempItem != null )
				{
					lGUIDOff = vTempItem.a_lGUID;
				}
			}
			else
			{
				lGUIDOff = m_vTargetItem.a_lGUID;
			}
		
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_EQUIP( false, lGUIDOn, lGUIDOff ) );
		}
	}
	
	public void RemoveSellItemList( long lGUID )
	{
		TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
		if( vItemSellCtrl == null )
			return;
		
		vItemSellCtrl.RemoveSellItemList( lGUID );
	}
	
	private void OnAPIItemSellComplete()
	{
		TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
		if( vItemSellCtrl != null )
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_sell_item_complete" ), new string[]{ "text_key_ui_ok" }, new EventDelegate[0][], true );
			// The selection is cleared and the list rebuilt, so sold items disappear from the
			// grid.
			vItemSellCtrl.a_vSellItemList.Clear();
			vItemSellCtrl.ResetCtrl();
			ResetTopValue();
			StartCoroutine( InitScrollView( null ) );
		}
	}
	
	private void OnAPIItemEquipComplete()
	{
		// Refreshes the model, chemistry, character info and the existing list entries without a
		// full rebuild, then closes the item popups and clears the target.
		m_vMainChar.ResetGEARs();
		ResetChemistrySet();
		InitCharInfo();
		UpdateListItem();
		
		OnDetailInfoItemClose();
		OnDetailInfoItemCompareClose();
		m_vTargetItem = null;
	}
	
	//////////////////////////////////////////////
	/// GROW ACTION
	
	public void OnItemGrowthStartBtnClick()
	{
		GameObject vGrowItem = GetInventoryTabList( TM_InventoryTabType.grow );
		if( vGrowItem == null )
			return;
		
		TM_GrowItemCtrl vGrowItemCtrl = vGrowItem.GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null )
			return;
		
		// The confirmation is shown only when at least one material is selected.
		if( vGrowItemCtrl.a_vGrowItemList.Count > 0 )
		{
			MessageBox( TM_MBType.TwoButton, Localization.Get( "text_key_ui_ask_do_upgrade" ), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "StartGrowth" ) } }, true );
		}
	}

	protected void StartGrowth()
	{
		// Any shortfall popup stops the growth here. The rare-material popup can continue it
		// through OnPopupRareItemOK.
		if( IsPopup() )
			return;
		
		DoAPI_ITEM_GROW();
	}
	
	protected void OnTutorialItemGrow()
	{
		TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null )
			return;
		
		// The tutorial growth skips the confirmation and the shortfall checks, and sends the
		// request with the tutorial flag set.
		if( vGrowItemCtrl.a_vGrowItemList.Count > 0 )
		{
			DoAPI_ITEM_GROW( true );
		}
	}
	
	//////////////////////////////////////////////
	/// MIX ACTION
	
	public void OnItemMixStartBtnClick()
	{
		TM_MixItemCtrl vMixItem = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >();
		// Mixing needs an active material selection.
		if( vMixItem == null || vMixItem.a_bOnMatItem == false || vMixItem.a_vMatItem == null )
			return;
		
		if( IsPopup() )
			return;
		
		DoAPI_ITEM_MIX();	
	}
	
	public void OnShowMixEffect()
	{
		// Plays the white flash and shows the mix effect, then resets the material icon to its
		// start pose.
		TweenAlpha vTweenAlpha = m_vMixWhiteEffect.GetComponent< TweenAlpha >();
		if( vTweenAlpha != null )
		{
			vTweenAlpha.PlayForward();
		}
		
		m_vMixEffect.SetActive( true );
		ResetMaterialItem( m_vMaterialItem );
	}
	
	//////////////////////////////////////////////
	/// ADVANCEMENT ACTION
	
	public void OnItemAdvancementStartBtnClick()
	{
		TM_AdvancementItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.advancement ).GetComponent< TM_AdvancementItemCtrl >();
		// A negative required stone count stops the advancement before any check.
		if( vItemCtrl == null || vItemCtrl.a_iRequireElementalStone < 0 )
			return;

		if( IsPopup() )
			return;
		
		DoAPI_ITEM_ADVANCE();
	}
	
	public void OnShowAdvancementEffect()
	{
		TweenAlpha vTweenAlpha = m_vHalconWhiteEffect.GetComponent< TweenAlpha >();
		if( vTweenAlpha != null )
		{
			vTweenAlpha.PlayForward();
		}
		
		m_vHalconEffect.SetActive( true );
		ResetMaterialItem( m_vHalconIcon );
	}
	
	//////////////////////////////////////////////
	/// TRANSCEND ACTION
	
	public void OnItemTranscendStartBtnClick()
	{
		TM_TranscendItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.transcend ).GetComponent< TM_TranscendItemCtrl >();
		if( vItemCtrl == null )
			return;
		
		if( vItemCtrl.a_bOnMatItem == false || vItemCtrl.a_vMatItem == null )
			return;

		if( IsPopup() )
			return;
		
		DoAPI_ITEM_TRANS();
	}
	
	public void OnShowTranscendEffect()
	{
		TweenAlpha vTweenAlpha = m_vMixTransWhiteEffect.GetComponent< TweenAlpha >();
		if( vTweenAlpha != null )
		{
			vTweenAlpha.PlayForward();
		}
		
		m_vMixTransEffect.SetActive( true );
		ResetMaterialItem( m_vMix_transcend );
	}
	
	//////////////////////////////////////////////
	/// REINFORCE ACTION
	
	public void OnItemReinforceStartBtnClick()
	{
		// The reinforce path runs the shortfall checks, but DoAPI_ITEM_REINFORCE sends nothing.
		if( IsPopup() )
			return;
		
		DoAPI_ITEM_REINFORCE();
	}

	public void OnGrowthCollider( bool bActive )
	{
		// Turns the colliders of every listed item and every grade filter on or off at once.
		// Entries without a BoxCollider2D are skipped.
		for( int i = 0 ; i < m_vTabItemList.Count ; ++i )
		{
			BoxCollider2D vBoxCollider2D = m_vTabItemList[i].GetComponent< BoxCollider2D >();
			if( vBoxCollider2D == null )
				continue;
			
			vBoxCollider2D.enabled = bActive;
		}
		
		for( int i = 0 ; i < m_vSelectGradeCollider.Length ; ++i )
		{
			m_vSelectGradeCollider[i].enabled = bActive;
		}
	}
	
	public void OnItemResultPopup( TM_GearItem vItem, TM_GearItem vAfterItem, bool bMixCheck, TM_PopupDetailType eType = TM_PopupDetailType.result )
	{
		ResetTopValue();
		
		if( GetPopupDetail( eType ) != null )
		{
			GetPopupDetail( eType ).SetActive( true );
			GetPopupDetail( eType ).GetComponent< TM_ItemResultCtrl >().a_vItem = vItem;
			GetPopupDetail( eType ).GetComponent< TM_ItemResultCtrl >().a_vAfterItem = vAfterItem;
			GetPopupDetail( eType ).GetComponent< TM_ItemResultCtrl >().ResetINFO( bMixCheck );
			
			// The level show-off value packs grade and upgrade into one number as grade × 1000 +
			// upgrade. Grade 3 at upgrade 15 gives 3015.
			if( vItem.a_iUpgrade != vAfterItem.a_iUpgrade )
				TM_ChatCtrl.CheckShowoff( M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Level, M4NetCommon.SHOW_ACTION_TYPE.None, (int)vAfterItem.a_eGrade * 1000 + vAfterItem.a_iUpgrade, vAfterItem ); // 아이템 강화
			// A grade change sends its own show-off. If both upgrade and grade changed, two are
			// sent.
			if( vItem.a_eGrade != vAfterItem.a_eGrade )
				TM_ChatCtrl.CheckShowoff( M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Grade, M4NetCommon.SHOW_ACTION_TYPE.Advancement, (int)vAfterItem.a_eGrade, vAfterItem ); // 아이템 진화
		}
	}
	
	public void OnCloseItemResultPopup()
	{
		GetPopupDetail( TM_PopupDetailType.result ).SetActive( false );
		GetPopupDetail( TM_PopupDetailType.transcend ).SetActive( false );
		
		TM_GearItem vItem = null;
		TM_GearItem vAfterItem = null;
		
		TM_ItemResultCtrl vItemResultCtrl = GetPopupDetail( TM_PopupDetailType.result ).GetComponent< TM_ItemResultCtrl >();
		if( vItemResultCtrl == null )
			return;
		
		if( vItemResultCtrl.a_vAfterItem != null )
		{
			vItem 				= vItemResultCtrl.a_vItem;
			vAfterItem 			= vItemResultCtrl.a_vAfterItem;
		}
		
		// When the transcend popup holds an item, that item decides the tab instead of the result
		// popup's item.
		if( GetPopupDetail( TM_PopupDetailType.transcend ).GetComponent< TM_ItemResultCtrl >().a_vItem != null )
		{
			vItem = GetPopupDetail( TM_PopupDetailType.transcend ).GetComponent< TM_ItemResultCtrl >().a_vItem;
		}
		
		if( vItem != null )
		{
			switch( vItem.a_vItemData.a_eKind )
			{
				case TM_ItemKind.weapon		: m_eTabType = TM_ItemTabType.weapon;		break;
				case TM_ItemKind.shoulder	:
				case TM_ItemKind.gauntlet	: m_eTabType = TM_ItemTabType.sub_weapon;	break;
				case TM_ItemKind.armor		:
				case TM_ItemKind.helmet		:
				case TM_ItemKind.cape		:
				case TM_ItemKind.shoes		: m_eTabType = TM_ItemTabType.armor;		break;
				case TM_ItemKind.amulet		:
				case TM_ItemKind.earring	:
				case TM_ItemKind.ring		: m_eTabType = TM_ItemTabType.accessory;	break;
			}
		}
		
		// When a growth leaves the item below its maximum upgrade, the screen stays in grow mode
		// with the upgraded item and rebuilds the material list. In every other case it returns to
		// equip mode.
		if( vAfterItem != null && vAfterItem.a_iUpgrade != vAfterItem.a_iMaxUpgrade && m_eInvenType == TM_InventoryType.grow )
		{
			TM_GrowItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
			if( vItemCtrl != null )
			{
				vItemCtrl.a_vItem = vAfterItem;
				StartCoroutine( InitScrollView( null ) );
			}
		}
		else
		{
			OnReturnInventoryEquip();
		}
	}
	
	// =============================================================== //
	// Reset
	// =============================================================== //
	protected void SetInventoryType( TM_InventoryType eType )
	{
		SetActiveAllDetailPopup( false );
		// The character model is destroyed when a mode is entered, and InitChar creates it again
		// when the screen returns to equip mode.
		Destroy( m_vMainChar.gameObject );
		m_vMainChar = null;
		
		// Outside equip mode, the category tab follows the target item's kind, using the same
		// mapping as the badges.
		if( eType != TM_InventoryType.equip )
		{
			switch( m_vTargetItem.a_vItemData.a_eKind )
			{
				case TM_ItemKind.weapon		: m_eTabType = TM_ItemTabType.weapon;		break;
				case TM_ItemKind.shoulder	:
				case TM_ItemKind.gauntlet	: m_eTabType = TM_ItemTabType.sub_weapon;	break;
				case TM_ItemKind.armor		:
				case TM_ItemKind.helmet		:
				case TM_ItemKind.cape		:
				case TM_ItemKind.shoes		: m_eTabType = TM_ItemTabType.armor;		break;
				case TM_ItemKind.amulet		:
				case TM_ItemKind.earring	:
				case TM_ItemKind.ring		: m_eTabType = TM_ItemTabType.accessory;	break;
			}
		}
		
		InitInventoryType( eType, null );
	}
	
	protected void OnGrowItem( GameObject val )
	{
		if( val == null )
			return;

		TM_ItemCtrl vItem = val.GetComponent< TM_ItemCtrl >();
		if( vItem == null )
			return;
		
		if( !( vItem.a_vItem is TM_GearItem ) )
			return;
		
		// Items already at their maximum upgrade cannot be grown.
		if( ( vItem.a_vItem as TM_GearItem ).a_iUpgrade >= ( vItem.a_vItem as TM_GearItem ).a_iMaxUpgrade )
			return;
		
		m_vTargetItem = vItem.a_vItem as TM_GearItem;
		// The grow controller gets the new target and an empty material list before the mode
		// switch rebuilds the grid.
		ResetGrowItemINFO();
		
		SetInventoryType( TM_InventoryType.grow );
	}
	
	protected void ResetGrowItemINFO()
	{
		TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null )
			return;
		
		vGrowItemCtrl.a_vItem = m_vTargetItem;
		vGrowItemCtrl.ResetGrowItemList();
		vGrowItemCtrl.EnableAllAutoRegMark( false );
	}

	protected void OnGrowCloak()
	{
		// The cloak comes from the control that OnCloakSlotDetail stored in the tutorial manager.
		TM_GearItem vItem = TM_TutorialMGR.a_inst.a_vReinforceITEM.a_vItem as TM_GearItem;
		if( vItem == null ) return;
		if( vItem.a_iUpgrade >= vItem.a_iMaxUpgrade ) return;

		m_vTargetItem = vItem;
		ResetGrowItemINFO();
		
		SetInventoryType( TM_InventoryType.grow );
	}
	
	protected void OnActiveItemScrollView( bool bShow )
	{
		if( null == m_vItemScrollview ) 
			return;
		
		m_vItemScrollview.SetActive( bShow );
	}
	
	public void OnClickGrowItem( TM_ItemCtrl val )
	{
		if( val == null )
			return;
		
		TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vGrowItemCtrl == null )
			return;
		
		// Adding stops at 10 materials, which matches the 10 slots DoAPI_ITEM_GROW sends. Removing
		// a material is always allowed.
		if( vGrowItemCtrl.a_vGrowItemList.Count >= 10 && !val.GetMaterialSetEnabled() )
			return;
		
		// No more materials can be added once the previewed item reaches its maximum upgrade.
		if( !val.GetMaterialSetEnabled() && vGrowItemCtrl.a_vVirtualItem.a_iUpgrade >= vGrowItemCtrl.a_vVirtualItem.a_iMaxUpgrade )
			return;
		
		val.SetMaterialSetEnabled( !val.GetMaterialSetEnabled() );
		if( val.GetMaterialSetEnabled() )
		{
			// Each tap toggles the entry in or out of the material list, and the grow preview is
			// recalculated.
			vGrowItemCtrl.a_vGrowItemList.Add( val );
		}
		else
		{
			vGrowItemCtrl.a_vGrowItemList.Remove( val );
		}

		vGrowItemCtrl.ResetGrowItemList();
	}
	
	protected void OnMixItem( GameObject val )
	{
		if( val == null )
			return;
		
		if( !(val.GetComponent< TM_ItemCtrl >().a_vItem is TM_GearItem) )
			return;
		
		// A mix target needs an upgrade of at least m_iInitYield and a grade below
		// imperishability. Equipped and locked items are refused with a message.
		if( (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_iUpgrade < m_iInitYield )
			return;
		
		if( (int)(val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_eGrade >= (int)TM_ItemGradeType.imperishability )
			return;
		
		if( (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_bEquip != TM_EquipType.none )
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_ui_inven_mix_error_equip" ), new string[]{ "text_key_ui_ok" }, new EventDelegate[0][], true );
			return;
		}
		
		if( (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_bLock )
		{
			MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_ui_inven_mix_error_lock" ), new string[]{ "text_key_ui_ok" }, null, true );
			return;
		}
		
		m_vTargetItem = (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem);
		ResetMixItemINFO();
		
		SetInventoryType( TM_InventoryType.mix );
	}
	
	protected void ResetMixItemINFO()
	{
		TM_MixItemCtrl vMixItemCtrl = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >();
		vMixItemCtrl.a_vItem = m_vTargetItem;
		vMixItemCtrl.ResetINFO();
	}
	
	public void OnClickMixItem( TM_ItemCtrl val )
	{		
		if( val == null )
			return;
		
		bool bOn = false;
		// Only one mix material can be chosen. A tap is ignored while a different entry is
		// selected, so a second item cannot be added before the first is deselected.
		for( int i = 0 ; i < m_vTabItemList.Count ; ++i )
		{
			TM_ItemCtrl vTempItem = m_vTabItemList[i];
			if( vTempItem != null && vTempItem.GetMaterialSetEnabled() && val != vTempItem )
			{
				bOn = true;
				break;
			}
		}
		
		if( bOn )
			return;
		
		val.SetMaterialSetEnabled( !val.GetMaterialSetEnabled() );
		TM_MixItemCtrl vMixItemCtrl = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >();
		// a_vMatItem is set even when the tap deselects; a_bOnMatItem then goes false, and the
		// start button checks that flag.
		vMixItemCtrl.a_vMatItem = val.a_vItem as TM_GearItem;
		vMixItemCtrl.a_bOnMatItem = val.GetMaterialSetEnabled();
		vMixItemCtrl.ResetINFO();
		
		if( !vMixItemCtrl.a_bOnMatItem )
			vMixItemCtrl.UpdateOptionLabel();
	}
	
	protected void OnAdvancement( GameObject val )
	{
		if( val == null )
			return;
		
		if( !(val.GetComponent< TM_ItemCtrl >().a_vItem is TM_GearItem) )
			return;
		
		// Advancement uses the same upgrade and grade limits as mixing, without the equip and lock
		// checks.
		if( (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_iUpgrade < m_iInitYield )
			return;
		
		if( (int)(val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_eGrade >= (int)TM_ItemGradeType.imperishability )
			return;
		
		m_vTargetItem = (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem);
		ResetAdvancementINFO();
		
		SetInventoryType( TM_InventoryType.advancement );
	}
	
	protected void ResetAdvancementINFO()
	{
		TM_AdvancementItemCtrl vAdvancementItemCtrl = GetInventoryTabList( TM_InventoryTabType.advancement ).GetComponent< TM_AdvancementItemCtrl >();
		vAdvancementItemCtrl.a_vItem = m_vTargetItem;
		vAdvancementItemCtrl.ResetINFO();
	}
	
	protected void OnTranscend( GameObject val )
	{
		if( val == null )
			return;
		
		if( !(val.GetComponent< TM_ItemCtrl >().a_vItem is TM_GearItem) )
			return;
		
		// Transcending needs an item at its maximum upgrade with a grade of imperishability or
		// higher, which is the opposite grade limit to mixing and advancement.
		if( (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_iUpgrade < (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_iMaxUpgrade )
			return;
		
		if( (int)(val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem).a_eGrade < (int)TM_ItemGradeType.imperishability )
			return;
		
		m_vTargetItem = (val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem);
		ResetTranscendINFO();
		
		SetInventoryType( TM_InventoryType.transcend );
	}
	
	protected void ResetTranscendINFO()
	{
		TM_TranscendItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.transcend ).GetComponent< TM_TranscendItemCtrl >();
		vItemCtrl.a_vItem = m_vTargetItem;
		vItemCtrl.ResetINFO();
		vItemCtrl.UpdateOptionLabel();
	}
	
	public void OnReinforce( GameObject val )
	{
		if( val == null )
			return;
		
		TM_GearItem vTempItem = val.GetComponent< TM_ItemCtrl >().a_vItem as TM_GearItem;
		if( vTempItem == null )
			return;

		// Items already at the highest reinforce grade are ignored.
		if( vTempItem.IsMaxReinforceGrade() )
			return;

		m_vTargetItem = vTempItem;
		ResetReinforceINFO();
		
		SetInventoryType( TM_InventoryType.reinforce );
	}
	
	protected void ResetReinforceINFO()
	{
		TM_ReinforceItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.reinforce ).GetComponent< TM_ReinforceItemCtrl >();
		vItemCtrl.a_vItem = m_vTargetItem;
		vItemCtrl.ResetINFO();
	}

	public void OnClickTranscendItem( TM_ItemCtrl val )
	{		
		if( val == null )
			return;
		
		// The transcend material follows the same single-selection rule as the mix material.
		bool bOn = false;
		for( int i = 0 ; i < m_vTabItemList.Count ; ++i )
		{
			TM_ItemCtrl vTempItem = m_vTabItemList[i];
			if( vTempItem != null && vTempItem.GetMaterialSetEnabled() && val != vTempItem )
			{
				bOn = true;
				break;
			}
		}
		
		if( bOn )
			return;
		
		val.SetMaterialSetEnabled( !val.GetMaterialSetEnabled() );
		TM_TranscendItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.transcend ).GetComponent< TM_TranscendItemCtrl >();
		if( vItemCtrl == null )
			return;
		
		vItemCtrl.a_vMatItem = val.a_vItem as TM_GearItem;
		vItemCtrl.a_bOnMatItem = val.GetMaterialSetEnabled();
		vItemCtrl.ResetINFO();
		
		if( !vItemCtrl.a_bOnMatItem )
			vItemCtrl.UpdateOptionLabel();
	}
	
	public void OnClickSellAllItem( TM_ItemCtrl val )
	{
		if( val == null )
			return;
		
		TM_ItemSellCtrl vItemSellCtrl = GetInventoryTabList( TM_InventoryTabType.sell_all ).GetComponent< TM_ItemSellCtrl >();
		if( vItemSellCtrl == null )
			return;
		
		// Toggles the item in the sell batch. Selecting shows the item's sale price (table price ×
		// cost rate, as an int); deselecting removes it. The controller then refreshes its totals.
		if( val.GetMaterialSetEnabled() == false )
		{
			val.SetMaterialSetEnabled( true );
			vItemSellCtrl.a_vSellItemList.Add( val );
			
			TM_GearItem vTempItem	= val.a_vItem as TM_GearItem;
			if( vTempItem != null )
			{
				TM_CoreLevelData vCoreLevelData	= TM_CoreLevelData.GetCoreLevelData( vTempItem.GetItemCoreLevel( true ) );
				if( vCoreLevelData != null )
				{
					val.SetMaterialSellPrice( (int)( vCoreLevelData.a_iSalePrice * vTempItem.a_vItemData.a_fCostRate ) );
				}
			}
		}
		else
		{
			val.SetMaterialSetEnabled( false );
			vItemSellCtrl.a_vSellItemList.Remove( val );
		}

		vItemSellCtrl.ResetCtrl();
	}
	
	public void OnReturnInventoryEquip()
	{
		ResetEquipTAB();
		
		TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		// The grow state is cleared only when the grow tab object is active, so the material list
		// does not carry over into a later growth.
		if( vGrowItemCtrl.gameObject.activeSelf )
		{
			vGrowItemCtrl.a_vGrowItemList.Clear();
			vGrowItemCtrl.ResetGrowItemList();
			vGrowItemCtrl.EnableAllAutoRegMark( false );
		}

		TM_MixItemCtrl vMixItemCtrl = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >();
		if( vMixItemCtrl )
		{
			vMixItemCtrl.a_bOnMatItem = false;
			vMixItemCtrl.UpdateOptionLabel();
		}
		
		// Clears the target before going back to equip mode, so the equip-mode target slot keeps
		// nothing from before.
		m_vTargetItem =  null;

		InitChar();
		InitInventoryType( TM_InventoryType.equip, null );
	}
	
	public void OnLockMessage( bool bLock )
	{
		// Rebuilds the equip list so the lock icons update, then shows the lock or unlock message
		// once the rebuild finishes.
		InitInventoryType( TM_InventoryType.equip, CreateEventDelegate( this, "DoMessageBox", TM_MBType.OneButton, Localization.Get( bLock ? "text_key_ui_lock_msg" : "text_key_ui_unlock_msg" ), new string[]{ "text_key_ui_ok" }, null ) );
	}
	
	/// <summary>
	/// A target for CreateEventDelegate, so a message box can be queued to appear when a list build
	/// finishes.
	/// </summary>
	protected void DoMessageBox( TM_MBType eType, string strMSG, string[] vKEYs, EventDelegate[][] vDelegates )
	{
		MessageBox( eType, strMSG, vKEYs, vDelegates, true );
	}

	protected void OnPopupLowGold()
	{
		// The gold message has no OK action, but each shortage popup still sets which shop tab
		// opens next time the shop is entered.
		InventoryMessageBox( Localization.Get( "text_key_ui_gold_shortage" ), null  );
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.upgrade_stone;
	}
	
	protected void OnPopupLowOdin()
	{
		InventoryMessageBox( Localization.Get( "text_key_ui_odin_shortage" ), CreateEventDelegate( this, "OnPopupGoShop" ) );
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.jewel;
	}
	
	protected void OnPopupLowResource()
	{
		InventoryMessageBox( Localization.Get( "text_key_ui_elemental_shortage" ), CreateEventDelegate( this, "OnPopupGoShop" ) );
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.package;
	}

	protected void OnPopupGoShop( GameObject val )
	{
		TM_ResMGR.a_inst.LoadScene( "ui_scene_shop", null, null, Vector3.zero, Vector3.zero );
	}
	
	protected void OnPopupRareItem()
	{
		InventoryMessageBox( Localization.Get( "text_key_ui_rare_material" ), CreateEventDelegate( this, "OnPopupRareItemOK" ) );
	}
	
	protected void OnPopupRareItemOK( GameObject val )
	{
		// Continuing past the rare-material warning is handled only for grow mode.
		switch( m_eInvenType )
		{
			case TM_InventoryType.grow		: DoAPI_ITEM_GROW();	break;
		}
	}
	
	protected void ResetChemistrySet()
	{
		if( m_vChemistrySet != null )
		{
			// The chemistry panel is shown and refreshed only in equip mode, and hidden in every
			// other mode.
			if( m_eInvenType == TM_InventoryType.equip )
			{
				m_vChemistrySet.SetActive( true );
				TM_ChemistrySetEffectCtrl vChemistryCtrl = m_vChemistrySet.GetComponent< TM_ChemistrySetEffectCtrl >();
				if( vChemistryCtrl != null )
				{
					vChemistryCtrl.ResetUI();
				}
			}
			else
			{
				m_vChemistrySet.SetActive( false );
			}
		}
	}
	
	protected void ClearItemList()
	{
		UIGrid vGrid = GetGrid( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
		if( vGrid == null )
			return;

		// Destroy is deferred to the end of the frame in Unity, so childCount stays the same
		// during this loop and every child is visited.
		for( int i = 0 ; i < vGrid.transform.childCount ; ++i )
		{
			Destroy( vGrid.transform.GetChild( i ).gameObject );
		}

		m_vTabItemList.Clear();
	}
	
	protected void UpdateListItem()
	{
		UIGrid vGrid = GetGrid( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
		if( vGrid == null )
			return;
		
		for( int i = 0 ; i < m_vTabItemList.Count ; ++i )
        {
            TM_ItemCtrl vItemCtrl = m_vTabItemList[i];
            // Refreshes only the entries whose item is still in the character's list. Entries for
            // items no longer in the list are left as they are until the next full rebuild.
            if( vItemCtrl != null && a_vCharacterDB.a_vITEMs.Contains( vItemCtrl.a_vItem ) )
			{
                vItemCtrl.ResetITEM( a_vCharacterDB.a_vITEMs.Find( vItem => vItem == vItemCtrl.a_vItem ), TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eInventoryIconType );
			}
		}
		
		ResetGridOffset();
		InitEquipSlot();
	}
	
	protected bool IsItemRare( TM_GearItem vItem )
	{
		// Grades at or above mythology count as rare for the sale warning.
		return (int)vItem.a_eGrade >= (int)TM_ItemGradeType.mythology ? true : false;
	}
	
	protected bool IsGrowItemRare()
	{
		if( m_vTargetItem == null )
			return false;
		
		TM_GrowItemCtrl vItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
		if( vItemCtrl == null )
			return false;
		
		for( int i = 0 ; i < vItemCtrl.a_vGrowItemList.Count ; ++i )
		{
			TM_GearItem vTempItem = vItemCtrl.a_vGrowItemList[i].a_vItem as TM_GearItem;
			if( vTempItem == null )
				continue;
			
			// Growth is treated as using rare material when any selected material has a higher
			// grade than the target.
			if( (int)vTempItem.a_eGrade > (int)m_vTargetItem.a_eGrade )
				return true;
		}
		
		return false;
	}
	
	protected bool IsLowGold()
	{
		int iRequireCount = 0;
		switch( m_eInvenType )
		{
			// Fast growth costs no gold, so iRequireCount stays 0 and the gold check passes. A
			// normal growth uses the controller's growth gold.
			case TM_InventoryType.grow :
			{
				if( GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >().a_bFastGrowth == false )
				{
					TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
					if( vGrowItemCtrl != null )
					{
						iRequireCount = vGrowItemCtrl.a_iRequireGrowGold;
					}
				}

			} break;
			case TM_InventoryType.mix :
			{
				TM_MixItemCtrl vMixItemCtrl = GetInventoryTabList( TM_InventoryTabType.mix ).GetComponent< TM_MixItemCtrl >();
				if( vMixItemCtrl != null )
				{
					iRequireCount = vMixItemCtrl.a_iRequireGold;
				}
			} break;
			case TM_InventoryType.advancement :
			{
				TM_AdvancementItemCtrl vAdvancementItemCtrl = GetInventoryTabList( TM_InventoryTabType.advancement ).GetComponent< TM_AdvancementItemCtrl >();
				if( vAdvancementItemCtrl != null )
				{
					iRequireCount = vAdvancementItemCtrl.a_iRequireGold;
				}
			} break;
			case TM_InventoryType.transcend :
			{
				TM_TranscendItemCtrl vTranscendItemCtrl = GetInventoryTabList( TM_InventoryTabType.transcend ).GetComponent< TM_TranscendItemCtrl >();
				if( vTranscendItemCtrl != null )
				{
					iRequireCount = vTranscendItemCtrl.a_iRequireGold;
				}
			} break;
			case TM_InventoryType.reinforce :
			{
				// Reinforce leaves the gold check to its own controller.
				TM_ReinforceItemCtrl vReinforceItemCtrl = GetInventoryTabList( TM_InventoryTabType.reinforce ).GetComponent< TM_ReinforceItemCtrl >();
				if( vReinforceItemCtrl == null )
					return false;
				
				return vReinforceItemCtrl.IsLowGold() ? true : false;
			}
		}
		
		// Equip and sell_all keep a requirement of 0 and are never short of gold.
		if( iRequireCount > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold )
		{
			return true;
		}
		return false;
	}
	
	protected bool IsLowOdin( int iOdin = 0 )
	{
		switch( m_eInvenType )
		{
			case TM_InventoryType.grow :
			{
				TM_GrowItemCtrl vGrowItemCtrl = GetInventoryTabList( TM_InventoryTabType.grow ).GetComponent< TM_GrowItemCtrl >();
				// Only fast growth in grow mode overrides iOdin with the growth's cash cost. Every
				// other case compares the caller's value.
				if( vGrowItemCtrl != null && vGrowItemCtrl.a_bFastGrowth && GetInventoryTabList( TM_InventoryTabType.grow ) && vGrowItemCtrl != null )
				{
					iOdin = vGrowItemCtrl.a_iRequireGrowCash;
				}

			} break;
		}
		if( iOdin > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin )
		{
			return true;
		}
		return false;
	}
	
	protected bool IsLowResource()
	{
		if( m_eInvenType == TM_InventoryType.advancement )
		{
			TM_AdvancementItemCtrl vAdvancementItemCtrl = GetInventoryTabList( TM_InventoryTabType.advancement ).GetComponent< TM_AdvancementItemCtrl >();
			if( vAdvancementItemCtrl != null )
			{
				// Advancement needs elemental stones of the target's element. Holding fewer than
				// the required count counts as a shortfall.
				int iHave	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetElementalHalcon( vAdvancementItemCtrl.a_vItem.a_vItemData.a_eElementType );
				return ( vAdvancementItemCtrl.a_iRequireElementalStone > iHave ) ? true : false;
			}
		}
		
		if( m_eInvenType == TM_InventoryType.reinforce )
		{
			TM_ReinforceItemCtrl vReinforceItemCtrl = GetInventoryTabList( TM_InventoryTabType.reinforce ).GetComponent< TM_ReinforceItemCtrl >();
			if( vReinforceItemCtrl != null )
			{
				return vReinforceItemCtrl.IsLowResource() ? true : false;
			}
		}
		
		return false;
	}

	protected void OnPopupClose( GameObject val )
	{
		DestroyUI( val );
	}

	protected void SetActiveAllDetailPopup( bool bActive )
	{
		// Only the character, item and compare popups are switched; the element and result popups
		// are left alone.
		GetPopupDetail( TM_PopupDetailType.character ).SetActive( bActive );
		GetPopupDetail( TM_PopupDetailType.item ).SetActive( bActive );
		GetPopupDetail( TM_PopupDetailType.compare ).SetActive( bActive );
	}

	public override void OnSyncAPICancel()
	{
	}

	protected void UpdateChemiIcon()
	{
		if( m_vMainChar.a_vCharacterDB == null)
			return;

		// Each entry of a_vChemiLines is a chemistry chart ID for one icon slot. Zero, or an ID
		// with no chart data, hides that icon.
		int[] vLine = m_vMainChar.a_vCharacterDB.a_vChemiLines;
		int index = 0;
		m_vChemiTitle.SetActive(false);

		for( int i = 0; i < vLine.Length; ++i)
		{
			TM_ItemChemiData vData = TM_GlobalChartMGR.a_inst.GetData< TM_ItemChemiData >( TM_ChartType.ItemChemi, vLine[i] );
			if( vData == null)
			{
				m_vChemiIcon[i].SetActive( false );
				continue;
			}

			m_vChemiIcon[i].SetActive( vLine[i] != 0 );
			if( vLine[i] == 0 )
				continue;

			// The title appears once at least one icon is visible. Visible icons are packed into
			// the m_vChemiTransform positions in order, so an unused slot 0 with a used slot 1
			// puts icon 1 at position 0.
			m_vChemiTitle.SetActive( true );

			m_vChemiIcon[i].transform.localPosition = m_vChemiTransform[ index ].transform.localPosition;
			// The chart rate is a fraction shown as a percentage. A rate of 0.05 is shown as 5.
			ResetFormatKEY( m_vChemiValue[i], "text_key_ui_format_val_rate", vData.a_fChemiRate * 100.0f );
			 
			++index;
		}
	}

	public void OnInventoryMessage()
	{
		TM_MessageCtrl vMessageCtrl = CheckMsgCtrl();
		if (vMessageCtrl != null)
		{
			vMessageCtrl.InitMessage(6);
		}
	}

	protected void ResetMaterialItem( GameObject vObj )
	{
		// Rewinds the tween and restores scale and colour, so the material icon is back at its
		// start pose before the next effect.
		TweenPosition vTP = vObj.GetComponent< TweenPosition >();
		if( vTP != null )
		{
			vTP.ResetToBeginning();	
		}

		vObj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		UISprite vImage = vObj.GetComponent< UISprite >();
		if( vImage != null )
		{
			vImage.color = Color.white;	
		}
	}

	public void HideMenu( bool bActive )
	{
		// Hiding takes a new snapshot of which m_vHideMenu objects are active. Showing reuses the
		// last snapshot, so only objects that were visible before are shown again.
		if( bActive )
		{
			m_vHideList.Clear();
			for( int i = 0 ; i < m_vHideMenu.Length ; ++i )
			{
				m_vHideList.Add( m_vHideMenu[i].activeSelf ? true : false );
			}
		}

		for( int i = 0 ; i < m_vHideList.Count ; ++i )
		{
			if( m_vHideList[i] == true )
			{
				// For an entry recorded as active, this sets the object inactive when bActive is
				// true and active when it is false.
				m_vHideMenu[ i ].SetActive( m_vHideList[i] == !bActive );
			}
		}

		if( m_vChemiObject != null )
			m_vChemiObject.SetActive( !bActive );
		if( m_vMissionCTRL != null )
			m_vMissionCTRL.gameObject.SetActive( !bActive );
		if( m_vLetterBoxCTRL != null )
			m_vLetterBoxCTRL.gameObject.SetActive( !bActive );
	}
	///////////////////////////////////////////////////////
	/// ACCESSOR
	
	public TM_CharacterDB a_vCharacterDB
	{
		// The character data always comes from the account controller's current character.
		get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(); }
	}
	
	public List< TM_ItemCtrl > a_vTabItemList
	{
		get { return m_vTabItemList; }
	}
	
	public TM_InventoryType a_eInvenType
	{
		get { return m_eInvenType; }
	}
	
	/// <summary>
	/// The Transform overload is the UIGrid custom sort. An entry without an item control compares
	/// as equal.
	/// </summary>
	public int Compare( Transform vTr1, Transform vTr2 )
	{
		TM_ItemCtrl vItemCtrl1 = vTr1.GetComponent< TM_ItemCtrl >();
		if( vItemCtrl1 == null )
			return 0;
		TM_ItemCtrl vItemCtrl2 = vTr2.GetComponent< TM_ItemCtrl >();
		if( vItemCtrl2 == null )
			return 0;
		
		return CompareITEM( vItemCtrl1.a_vItem, vItemCtrl2.a_vItem );
	}
	
	/// <summary>
	/// The item-control overload is used by m_vTabItemList.Sort.
	/// </summary>
	public int Compare( TM_ItemCtrl vItemCtrl1, TM_ItemCtrl vItemCtrl2 )
	{
		if( vItemCtrl1 == null )
			return 0;
		if( vItemCtrl2 == null )
			return 0;
		
		return CompareITEM( vItemCtrl1.a_vItem, vItemCtrl2.a_vItem );
	}
	
	/// <summary>
	/// Ordering: first a_bEquip descending, then grade descending, then upgrade descending, then
	/// equip part ascending, then the shift item manager with the items swapped. Non-gear items
	/// compare as equal to anything.
	/// </summary>
	public int CompareITEM( TM_ItemBase vItem1, TM_ItemBase vItem2 )
	{
		TM_GearItem vGearItem1 = vItem1 as TM_GearItem;
		if( vGearItem1 == null )
			return 0;
		
		TM_GearItem vGearItem2 = vItem2 as TM_GearItem;
		if( vGearItem2 == null )
			return 0;
		
		int iResult = vGearItem2.a_bEquip.CompareTo( vGearItem1.a_bEquip );
		if( iResult != 0 )
			return iResult;

		iResult = vGearItem2.a_eGrade.CompareTo( vGearItem1.a_eGrade );
		if( iResult != 0 )
			return iResult;
		
		iResult = vGearItem2.a_iUpgrade.CompareTo( vGearItem1.a_iUpgrade );
		if( iResult != 0 )
			return iResult;

		iResult = vGearItem1.a_vItemData.a_eEquipPartID.CompareTo( vGearItem2.a_vItemData.a_eEquipPartID );
		if( iResult != 0 )
			return iResult;
		
		return TM_ShiftItemMGR.a_inst.CompareITEM( vGearItem2, vGearItem1 );
	}

	public delegate int Comparison<T>( T x, T y );

	/// <summary>
	/// Indexes m_vDetailItem, the item icons inside the detail and compare popups.
	/// </summary>
	public enum TM_DetailPopupItemType
	{
		detail		= 0,
		compare		= 1,
		count		= 2,
	}

	/// <summary>
	/// Indexes m_vInventoryTabList. The order differs from TM_InventoryType because characterinfo
	/// sits at 1, so the two enums cannot be cast into each other.
	/// </summary>
	public enum TM_InventoryTabType
	{
		equip			= 0,
		characterinfo	= 1,
		grow			= 2,
		mix				= 3,
		advancement		= 4,
		transcend		= 5,
		reinforce		= 6,
		sell_all		= 7,
		count			= 8,
	}

	/// <summary>
	/// The screen modes; also the index into m_vTargetItemList.
	/// </summary>
	public enum TM_InventoryType
	{
		equip			= 0,
		grow			= 1,
		mix				= 2,
		advancement		= 3,
		transcend		= 4,
		reinforce		= 5,
		sell_all		= 6,
		count			= 7,
	}

	/// <summary>
	/// Indexes m_vPopupDetail. result and transcend hold TM_ItemResultCtrl popups.
	/// </summary>
	public enum TM_PopupDetailType
	{
		character	= 0,
		item		= 1,
		compare		= 2,
		element		= 3,
		result		= 4,
		transcend	= 5,
		count		= 6,
	}
}
