/*
 * Drives an equipment catalogue screen that fits each of three character classes with a ten-piece
 * sample gear set and shows the resulting stats, set bonuses and, in package mode, a purchase
 * price. The current selection is a 1-based category, a per-class group, a set (0 or 1), a 1-based
 * grade and an upgrade level. Changing any of them rebuilds the item list in GetUseItem, recreates
 * the gear in EquipItem, and lets ItemEquipCharacterInfo equip it and refresh every label. Start
 * must run InitAtlasType, Init and InitChar first, because the later steps read the mode, the
 * selected class and the spawned characters these set up.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_ItemAtlasUI : TM_UIBaseEx
{
	/********************
	 * Static field property
	 ********************/
	static TM_AtlasType            m_eAtlasType                   = TM_AtlasType.basic;
	/// <summary>
	/// Shared by all instances, so it must be set before Start runs to choose between the plain
	/// catalogue and the purchasable package layout.
	/// </summary>
	public static TM_AtlasType     a_eAtlasType 
	{
		get{ return m_eAtlasType; }
		set{ m_eAtlasType = value; }
	}

	/********************
	 * Constant & Field
	 ********************/
	private  int                         m_iCurrentSelectGrade         = 5;
	private  int                         m_iCurrentSelectLevel         = 20;
	/// <summary>
	/// Category is a 1-based key into TM_ItemGroupData.a_dicCategoryDATA, while m_vCategoryKey is
	/// read at index category - 1.
	/// </summary>
	private  int                         m_iCurrentSelectCategory      = 1;

	private readonly string[]            m_vCategoryKey                = {"text_key_item_category_01",
																		  "text_key_item_category_02",
																		  "text_key_item_category_03",
																		  "text_key_item_category_04"};
	/// <summary>
	/// The AP and DP key arrays are indexed by (int)TM_ElementType, so their order must follow the
	/// element enum.
	/// </summary>
	private readonly string[]            m_vElementAPKey               = {"text_key_item_elementAP_fire",
																		  "text_key_item_elementAP_ice",
																		  "text_key_item_elementAP_thunder",
																		  "text_key_item_elementAP_poison",
																		  "text_key_item_elementAP_dark"};
	private readonly string[]            m_vElementDPKey               = {"text_key_item_elementDP_fire",
																		  "text_key_item_elementDP_ice",
																		  "text_key_item_elementDP_thunder",
																		  "text_key_item_elementDP_poison",
																		  "text_key_item_elementDP_dark"};
	private readonly string[]            m_vCharacterClassTypeKey      = {"text_key_berserker",
																		  "text_key_assassin",
																		  "text_key_warlock"};

	/// <summary>
	/// Sizes every per-class array below, and the stat-name loop in GetUseItem also reads exactly
	/// this many stats from each item.
	/// </summary>
	private const int                    m_iCharacterClassCount        = 3;
	/// <summary>
	/// Zero-based class index, set in Init from the account character's ID minus one and changed
	/// one step at a time by OnClickSelectCharClass.
	/// </summary>
	private int                          m_iCurrentSelectCharacter     = 0;
	/// <summary>
	/// Group index inside the selected class's block of groups; the block offset is added
	/// separately wherever a group ID is needed.
	/// </summary>
	private int                          m_iCurrentSelectGroup         = 0;
	private int                          m_iCurrentSelectSet           = 0;

	/// <summary>
	/// Stats of the selected class with no gear, indexed by (int)TM_StatType; ResetCurrentStat
	/// displays differences from these.
	/// </summary>
	private int[]                        m_iBaseStat                   = new int[ 38 ];
	/// <summary>
	/// Per-class copy of the gearless stats, filled once in InitChar so that switching class can
	/// restore m_iBaseStat without recomputing.
	/// </summary>
	private int[][]                      m_iClassBaseStat              = new int[ m_iCharacterClassCount ][];
	private TM_ChemiPackgeData           m_vChemiPackageDATA           = new TM_ChemiPackgeData();

	protected TM_CharacterDB[]           m_vCharDB                     = new TM_CharacterDB[ m_iCharacterClassCount ];
	protected TM_CharacterCtrl[]         m_vMainChar                   = new TM_CharacterCtrl[ m_iCharacterClassCount ];
	/// <summary>
	/// Ten equipment slots; EquipItem builds one gear per slot from m_vClassItem, and m_vItemCtrl
	/// and m_vGradeColorSprite are indexed by the same slot.
	/// </summary>
	protected TM_GearItem[]              m_vGEARs                      = new TM_GearItem[ 10 ];
	protected TM_StatusScreenCtrl        m_vGradeItem                  = null;
	protected TM_ItemCtrl                m_vSelectItemCtrl             = null;

	/// <summary>
	/// Each matched item's stat-type array, collected in the same order as m_vClassItem.
	/// </summary>
	protected List< TM_StatType[] >      m_vOutputItemIndex            = new List< TM_StatType[] >();
	/// <summary>
	/// Distinct stat types in first-seen order; one row of m_vEquipStateName and m_vEquipStateValue
	/// is written per entry.
	/// </summary>
	protected List< TM_StatType >        m_vOutput                     = new List< TM_StatType >();
	protected List< GameObject >         m_vStatusItem                 = new List< GameObject >();
	/// <summary>
	/// Catalogue items that match the selected set and group; the first one also decides the
	/// element shown for the whole set.
	/// </summary>
	protected List< TM_ItemData >        m_vClassItem                  = new List< TM_ItemData >();
	protected List< TM_GearItem >        m_vInventoryGearItem          = new List< TM_GearItem >();
	/// <summary>
	/// Big and small grid entries created by ResetInventoryItem, kept so that ClearInventory can
	/// destroy them before the next rebuild.
	/// </summary>
	protected List< GameObject >         m_vGridInItem                 = new List< GameObject >();

	[SerializeField] protected GameObject             m_vParticleEffect                    = null;
	[SerializeField] protected UISprite               m_vSelectGradeButton                 = null;
	[SerializeField] protected UISprite               m_vSelectLevelButton                 = null;
	[SerializeField] protected UILocalize             m_vSelectCategoryLocalize            = null;
	[SerializeField] protected UILocalize             m_vSelectGroupLocalize               = null;
	[SerializeField] protected UILocalize             m_vSelectSetLocalize                 = null;
	[SerializeField] protected UILocalize             m_vSelectItemExplain                 = null;
	[SerializeField] protected UILocalize[]           m_vEquipStateName                    = null;
	[SerializeField] protected UILabel[]              m_vEquipStateValue                   = null;
	[SerializeField] protected UILocalize[]           m_vChemistryName                     = null;
	[SerializeField] protected UILabel[]              m_vChemistryValue                    = new UILabel[ 4 ];
	[SerializeField] protected Color32[]              m_vElementColor                      = null;
	[SerializeField] protected GameObject[]           m_vElementNameIcon                   = null;
	[SerializeField] protected GameObject[]           m_vElementValueIcon                  = null;
	[SerializeField] protected UILocalize             m_vCharacterClassName                = null;
	[SerializeField] protected GameObject[]           m_vCharacterVisible                  = null;
	[SerializeField] protected UISprite[]             m_vCharacterSelectButton             = null;
	[SerializeField] protected Transform[]            m_vCharSLOTs                         = null;
	[SerializeField] protected UILocalize[]           m_vGradeLocalize                     = null;
	[SerializeField] protected UILabel                m_vLevelLabel                        = null;
	[SerializeField] protected TM_ItemCtrl[]          m_vItemCtrl                          = null;
	[SerializeField] protected TM_ChemistrySetEffectCtrl m_vChemiLine                      = null;
	[SerializeField] protected UISprite[]             m_vGradeColorSprite                  = null;
	[SerializeField] protected TM_UserItemInfoCtrl    m_vEquipItemInfoCtrl                 = null;
	[SerializeField] protected GameObject             m_vItemList                          = null;
	[SerializeField] protected UIScrollView           m_vScrollView                        = null;
	[SerializeField] protected UIGrid                 m_vBigGrid                           = null;
	[SerializeField] protected UIGrid                 m_vSmallGrid                         = null;
	[SerializeField] protected GameObject[]           m_vAtlasTypeObj                      = null;
	[SerializeField] protected UILabel                m_vChemiPackageLabel                 = null;
	[SerializeField] protected UILabel                m_vChemiPackageCostLabel             = null;
	[SerializeField] protected GameObject[]           m_vArrow                             = null;
	[SerializeField] protected GameObject             m_vBuyBtn                            = null;
	[SerializeField] protected UISprite               m_vElementIcon                       = null;
	[SerializeField] protected GameObject[]           m_vHideSetting                       = null;

	/********************
	 * Procedure
	 ********************/
	protected override void Start()
	{
		// Runs first because package mode randomises category, group and set and overrides grade
		// and level, and Init then writes its labels from those values.
		InitAtlasType();

		Init();
		InitChar();

		SetVisibleCharacter();
		GetUseItem();
		EquipItem();

		// EquipItem has already run the same refresh when this character exists; this call repeats
		// it with the gear just equipped.
		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null )
		{
			ItemEquipCharacterInfo();
		}

		if( m_vTopMenu != null )
		{
			m_vTopMenu.SetNewObject( TM_TopMenuCtrl.TM_MenuGameObjects.Skill , TM_UIBase.m_bNewSkillCheck );
		}
	}
	/// <summary>
	/// Back handling goes in priority order: a shop result popup, then the open item list or info
	/// panel, then the first message box among popups, then any mission, letter box or archive
	/// window, and only when none of these apply does it navigate back.
	/// </summary>
	protected override void OnTouchBackButton()
	{
		if( Input.GetButtonDown("Back") && m_vBackLoader != null )
		{
			if( m_vShopResultCtrl != null ) { m_vShopResultCtrl.CheckShowPopup(); return; }

			if( m_vItemList.activeSelf || m_vEquipItemInfoCtrl.gameObject.activeSelf )
			{
				ActiveDefaultMenu( false );
			}
			else if( m_vPopupUIs.transform.childCount > 0 )
			{
				// Only the first child that carries a TM_MessageBoxCtrl is closed per press;
				// children without one are passed over.
				for( int i = 0; i < m_vPopupUIs.transform.childCount; ++i )
				{
					TM_MessageBoxCtrl vMB = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
					if( vMB != null ) { DestroyUI(vMB.gameObject); return; }
				}

				// The mission, letter box and archive windows are checked in that order, and at
				// most one of them is closed per press.
				if( m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null )
				{
					if( m_vMissionCTRL )          { OnCloseAttendPopup(); }
					else if( m_vLetterBoxCTRL )   { m_vLetterBoxCTRL.CloseLetterbox(); }
					else if( m_vArchiveCTRL )     { OnCloseArchive(); }
				}
			}
			else
			{
				m_vBackLoader.GoBACK();
			}
		}
	}
	protected void InitAtlasType()
	{
		for( int i=0; i<m_vAtlasTypeObj.Length; ++i )
		{
			// Activates only the object whose index equals the enum value, so m_vAtlasTypeObj has
			// to be ordered like TM_AtlasType.
			m_vAtlasTypeObj[i].SetActive( ( i == (int)a_eAtlasType )? true : false );
		}

		switch( a_eAtlasType )
		{
		case TM_AtlasType.basic:
			m_iCurrentSelectLevel           = 20;
			m_vTopMenu.a_eMenuType          = TM_MenuStyle.Book;
			break;

		// Package mode starts from a random category, group and set, fixed at level 1 and grade 4,
		// which the gear then receives as grade enum 3.
		case TM_AtlasType.package:
			PickCurrentVAR();
			m_iCurrentSelectLevel           = 1;
			m_iCurrentSelectGrade           = 4;
			m_vTopMenu.a_eMenuType          = TM_MenuStyle.ChemiPackage;
			break;
		}

		m_vTopMenu.ResetTitleText();
		// The package explanation label is visible only in package mode; ResetChemiPackageCost
		// fills its text.
		m_vChemiPackageLabel.enabled        = ( a_eAtlasType == TM_AtlasType.package )? true : false;
	}
	protected void Init()
	{
		// The account character's ID is 1-based, so ID 3 selects class index 2 and the warlock key
		// in m_vCharacterClassTypeKey.
		m_iCurrentSelectCharacter                                             = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iID - 1;
		// Button 0 steps left and button 1 steps right, so whichever arrow points past the first
		// or last class is disabled; class 1 keeps both enabled.
		switch( m_iCurrentSelectCharacter )
		{
		case 0:  m_vCharacterSelectButton[0].enabled   = false;   break;
		case 2:  m_vCharacterSelectButton[1].enabled   = false;   break;
		}

		SettingGradeLevelUpgradeLocalize();
		ResetLocalizeKEY( m_vCharacterClassName , m_vCharacterClassTypeKey[ m_iCurrentSelectCharacter ] );
		ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory-1 ] );
		// These labels read group m_iCurrentSelectGroup with no class offset, unlike
		// ResetGroupInfo, which adds the selected class's block offset.
		ResetLocalizeKEY( m_vSelectGroupLocalize , TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strNameSetKey );
		ResetLocalizeKEY( m_vSelectSetLocalize , TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetElementKey1 );
	}
	protected void InitChar()
	{
		// Builds the database and on-screen unit for every class up front, so switching class
		// later only changes layers and recalculates the gear.
		for( int iClass=0; iClass<m_iCharacterClassCount; ++iClass )
		{
			if( m_vCharDB[ iClass ] == null )
			{
				m_vCharDB[ iClass ] = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>( TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>( TM_ChartType.GlobalStart , iClass + 1 ) );
			}

			// Stats are cached before any gear is equipped, so each class keeps its gearless
			// values; the cache is filled only once per class.
			if( m_vCharDB[ iClass ] != null && m_iClassBaseStat[ iClass ] == null )
			{
				m_vCharDB[ iClass ].UpdateSTATs();
				m_iClassBaseStat[ iClass ] = new int[ m_iBaseStat.Length ];
				for( int iStatType=0; iStatType<m_iBaseStat.Length; ++iStatType )
					m_iClassBaseStat[ iClass ][ iStatType ] = m_vCharDB[ iClass ].GetSTAT( (TM_StatType)iStatType );
			}

			if( m_vMainChar[ iClass ] == null )
			{
				// The animation ID is set right before CreateUnit so the spawn picks it up.
				m_iSpawnAnimID = 110;
				m_vMainChar[ iClass ] = CreateUnit( m_vCharDB[ iClass ] , null , TM_UnitType.Char , Vector3.zero , Vector3.zero , Vector3.zero , true ) as TM_CharacterCtrl;
			}

			if( m_vMainChar[ iClass ] != null )
			{
				// Passing false keeps the unit's local transform, so the slot's position, rotation
				// and scale apply to the character.
				m_vMainChar[ iClass ].transform.SetParent( m_vCharSLOTs[ iClass ] , false );
				// Particle effects are rescaled by the largest axis of the world scale the
				// character inherits from its slot.
				m_vMainChar[ iClass ].ResetParticleSCALEs( m_vMainChar[ iClass ].transform.lossyScale.GetMAX() );
				m_vMainChar[ iClass ].a_bUseNavMesh                                   = false;
			}
		}

		// Loads the selected class's gearless stats as the baseline that ResetCurrentStat compares
		// against.
		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null )
		{
			m_vCharDB[ m_iCurrentSelectCharacter ].UpdateSTATs();
			for( int iStatType=0; iStatType<m_iBaseStat.Length; ++iStatType )
				m_iBaseStat[ iStatType ]                                          = m_vCharDB[ m_iCurrentSelectCharacter ].GetSTAT( (TM_StatType)iStatType );
		}
	}
	protected void SetVisibleCharacter()
	{
		// The selected class stays on the Default layer and the others go to TransparentFX,
		// applied recursively through each child.
		for( int i = 0; i < m_iCharacterClassCount; ++i )
			Changelayers( m_vCharacterVisible[ i ] , ( m_iCurrentSelectCharacter == i )? "Default" : "TransparentFX" );
	}
	protected void PickCurrentVAR()
	{
		// The random category is offset by 1 so it lands on the 1-based category keys rather than
		// 0.
		m_iCurrentSelectCategory                                              = ( TM_ItemGroupData.a_dicCategoryDATA.Count -1 ).Random() + 1;
		// Groups are divided by class count because each category stores one block of groups per
		// class; with 12 groups and 3 classes the random group comes from a bound of 4.
		m_iCurrentSelectGroup                                                 = ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length ).Random();
		// The set is one of two, matching the two set keys each group carries.
		m_iCurrentSelectSet                                                   = 2.Random();
	}
	/// <summary>
	/// Picks a new random selection and runs the same label, item and gear refresh as the category
	/// arrows.
	/// </summary>
	public void PickSET()
	{
		PickCurrentVAR();
		ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
		ResetGroupInfo();
		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	
	/// <summary>
	/// Converts a layer name to its index and applies it to the whole hierarchy.
	/// </summary>
	private void Changelayers( GameObject go, string name )
	{
		ChangeGameObjectlayers( go , LayerMask.NameToLayer( name ) );
	}
	
	/// <summary>
	/// Recursive, so every nested child moves to the layer, not just the root.
	/// </summary>
	private void ChangeGameObjectlayers( GameObject go, int layer )
	{
		go.layer = layer;
		foreach( Transform trans in go.transform )
		{
			ChangeGameObjectlayers( trans.gameObject , layer );
		}
	}

	public void GetUseItem()
	{
		// Package mode reads the special item list and the basic catalogue reads the book list;
		// both use the same filter below.
		List< TM_ItemData > vBook                                             = null;

		switch( a_eAtlasType )
		{
		case TM_AtlasType.package:		vBook = TM_ItemData.a_vSpecialItemData;       break;
		default:						vBook = TM_ItemData.a_vBookItemData;          break;
		}

		// Offset of the selected class's block of groups; with 12 groups and 3 classes, class 2
		// starts at group 8, so group 1 resolves to entry 9.
		int iCharGroupIndex                                                   = m_iCurrentSelectCharacter * ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length );
		m_vOutputItemIndex.Clear();
		m_vOutput.Clear();
		m_vClassItem.Clear();

		for( int i=0; i<vBook.Count; ++i )
		{
			TM_ItemData vBook_Item                                            = vBook[ i ];
			// A null entry ends the scan at once, leaving only the matches found before it and
			// skipping the stat collection below.
			if( vBook_Item == null ) { return; }

			// An item matches when its set ID equals the selected set and its set group equals the
			// ID of the class-offset group.
			if( vBook_Item.a_btSetID == m_iCurrentSelectSet && vBook_Item.a_iSetGroup == TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup + iCharGroupIndex ].a_iID )
			{
				m_vClassItem.Add( vBook_Item );
			}
		}

		for( int i=0; i<m_vClassItem.Count; ++i )
		{
			m_vOutputItemIndex.Add( m_vClassItem[ i ].a_vUseSTATs );
		}

		// Takes the first m_vMainChar.Length stats of each item, so every a_vUseSTATs array needs
		// at least three entries; duplicates are dropped and first-seen order is kept.
		for( int i=0; i<m_vOutputItemIndex.Count; ++i )
		{
			for( int j=0; j<m_vMainChar.Length; ++j )
			{
				if( !m_vOutput.Contains( m_vOutputItemIndex[ i ][ j ] ) ) { m_vOutput.Add( m_vOutputItemIndex[ i ][ j ] ); }
			}
		}
	}
	public void EquipItem()
	{
		// Reads m_vClassItem[0] through [9], so GetUseItem must have found at least ten matching
		// items.
		for( int i=0; i<m_vGEARs.Length; ++i )
		{
			// Fresh gear objects replace the previous ones on each call, so nothing from the last
			// selection carries over.
			m_vGEARs[ i ]                                                     = TM_ItemBase.CreateItem<TM_GearItem>( m_vClassItem[ i ] );

			// Gear is created at the current grade and level, so the preview reflects the grade
			// and level buttons without another click.
			m_vGEARs[ i ].a_eGrade                                            = (TM_ItemGradeType)( m_iCurrentSelectGrade - 1 );
			m_vGEARs[ i ].a_iUpgrade                                          = m_iCurrentSelectLevel;

		}

		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null )
		{
			ItemEquipCharacterInfo();
		}
	}
	public void ItemEquipCharacterInfo()
	{
		// The effect reset runs before equipping and hands back the grade that EquipGear uses for
		// the character's visuals.
		TM_ItemGradeType eGrade = m_vMainChar[ m_iCurrentSelectCharacter ].ResetChemiFXs( m_vCharDB[ m_iCurrentSelectCharacter ] );

		// The whole set shows the element of its first item, used by both the chemistry labels and
		// the stat names.
		TM_ElementType   eType                                                = m_vClassItem[ 0 ].a_eElementType;
		// Each gear recomputes its own stats before being equipped into both the stat database and
		// the visible character.
		for( int i=0; i<m_vGEARs.Length; ++i )
		{
			m_vGEARs[ i ].UpdateSTATs();
			m_vCharDB[ m_iCurrentSelectCharacter ].EquipGEAR( m_vGEARs[ i ] );
			m_vMainChar[ m_iCurrentSelectCharacter ].EquipGear( m_vGEARs[ i ], eGrade );
		}
		// The database recomputes its totals after all ten pieces are equipped, and every label
		// below reads those totals.
		m_vCharDB[ m_iCurrentSelectCharacter ].UpdateSTATs();

		// The price comes first; in basic mode it returns at once, and in package mode it also
		// rewrites the package explanation.
		ResetChemiPackageCost();
		ResetEquipItem();
		ResetChemiLine();
		ResetGradeColorSprite();
		ResetGearExplain();
		ResetChemiMainLabel( eType );
		ResetElementIcon( m_vChemistryName[0] , m_vChemistryName[1] , eType );
		ResetChemiSubLabel();
		ResetCurrentStat( eType );
	}
	/// <summary>
	/// Entries without a controller are skipped, and the remaining ones show the gear in the same
	/// slot as small icons.
	/// </summary>
	private void ResetEquipItem()
	{
		for( int i=0; i<m_vItemCtrl.Length; ++i )
		{
			if( m_vItemCtrl[ i ] != null )
			{
				m_vItemCtrl[ i ].ResetITEM( m_vGEARs[ i ], TM_InventoryIconType.small );
			}
		}
	}
	/// <summary>
	/// Hands all ten gear pieces and the selected character to the set-effect line display.
	/// </summary>
	private void ResetChemiLine()
	{
		m_vChemiLine.ResetChemiLine( m_vGEARs, m_vMainChar[ m_iCurrentSelectCharacter ] );
	}
	/// <summary>
	/// Each slot's frame is tinted with the rating colour of its gear's grade.
	/// </summary>
	private void ResetGradeColorSprite()
	{
		for( int i=0; i<m_vGEARs.Length; ++i )
		{
			m_vGradeColorSprite[ i ].color  = TM_ResMGR.GetRatingColor( m_vGEARs[ i ].a_eGrade );
		}
	}
	/// <summary>
	/// Set 0 uses the group's first explanation key and any other set uses the second.
	/// </summary>
	private void ResetGearExplain()
	{
		string strLocalKey = ( m_iCurrentSelectSet == 0 ) ? TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetKey1 : TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetKey2;
		ResetLocalizeKEY( m_vSelectItemExplain , strLocalKey );
	}
	/// <summary>
	/// Chemistry slot 0 shows the elemental AP of the set's element and slot 1 its DP, each with a
	/// matching name key and element colour.
	/// </summary>
	private void ResetChemiMainLabel( TM_ElementType eElementType )
	{
		ResetLocalizeKEY( m_vChemistryName[ 0 ] , m_vElementAPKey[ (int)eElementType ] );
		ResetWealth( m_vChemistryValue[ 0 ] , m_vCharDB[ m_iCurrentSelectCharacter ].GetCharChemiElementSTAT( TM_StatType.ElementAP , eElementType ) );
		ResetElementColor( m_vChemistryName[ 0 ] , eElementType );
		ResetLocalizeKEY( m_vChemistryName[ 1 ] , m_vElementDPKey[ (int)eElementType ] );
		ResetWealth( m_vChemistryValue[ 1 ] , m_vCharDB[ m_iCurrentSelectCharacter ].GetCharChemiElementSTAT( TM_StatType.ElementDP , eElementType ) );
		ResetElementColor( m_vChemistryName[ 1 ] , eElementType );
	}
	private void ResetChemiSubLabel()
	{
		// Values begin at slot 2 because slots 0 and 1 hold the elemental AP and DP, so with four
		// value labels the set-bonus dictionary fits two entries.
		int index = 2;
		// Values are written in dictionary enumeration order, while the two names below come from
		// the group's set stats, so both need to line up.
		foreach( int iValue in m_vCharDB[ m_iCurrentSelectCharacter ].a_dicChemiSetSTATs.Values )
		{
			ResetWealth( m_vChemistryValue[ index ] , iValue );
			index++;
		}
		ResetLocalizeKEY( m_vChemistryName[ 2 ] , TM_FormulaData.GetStatTypename( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_eSetStat1 ) );
		ResetLocalizeKEY( m_vChemistryName[ 3 ] , TM_FormulaData.GetStatTypename( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_eSetStat2 ) );
	}
	private void ResetCurrentStat( TM_ElementType eElementType )
	{
		// One row per collected stat type, so m_vOutput must not outgrow the name and value label
		// arrays.
		for( int i=0; i<m_vOutput.Count; ++i )
		{
			int iValue                                                        = 0;
			// Set-bonus stats have their bonus subtracted first, as ResetChemiSubLabel already
			// shows it separately.
			if( !m_vCharDB[ m_iCurrentSelectCharacter ].a_dicChemiSetSTATs.ContainsKey(m_vOutput[ i ] ) )
				iValue                                                        = m_vCharDB[ m_iCurrentSelectCharacter ].GetSTAT( m_vOutput[ i ] );
			else
				iValue                                                        = m_vCharDB[ m_iCurrentSelectCharacter ].GetSTAT( m_vOutput[ i ] ) - m_vCharDB[ m_iCurrentSelectCharacter ].a_dicChemiSetSTATs[ m_vOutput[ i ] ];
			
			// Shows the absolute gain over the gearless baseline; base 100, total 180 and a set
			// bonus of 30 give 50.
			ResetWealth( m_vEquipStateValue[ i ] , System.Math.Abs( iValue - m_iBaseStat[ (int)m_vOutput[ i ] ] ) );

			// Elemental stats take their name from the set's element, and all other stats use
			// their general stat name.
			switch( m_vOutput[ i ] )
			{
			case TM_StatType.ElementAP: ResetLocalizeKEY( m_vEquipStateName[ i ] , m_vElementAPKey[ (int)eElementType ] ); break;
			case TM_StatType.ElementDP: ResetLocalizeKEY( m_vEquipStateName[ i ] , m_vElementDPKey[ (int)eElementType ] ); break;
			default:                    ResetLocalizeKEY( m_vEquipStateName[ i ], TM_FormulaData.GetStatTypename( m_vOutput[ i ] ) ); break;
			}
		}
	}
	private void ResetChemiPackageCost()
	{
		// Basic mode has no price to show.
		if( a_eAtlasType == TM_AtlasType.basic ) { return; } 

		// A missing package chart ends the method before any label changes, including the package
		// explanation.
		Dictionary<int , TM_ChartData> dicChemiPackage                        = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>( TM_ChartType.ChemiPackage ) == null ? null : TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>( TM_ChartType.ChemiPackage ).GetDIC();
		if( dicChemiPackage == null ) { return; }

		List< TM_ShopBase > shopBases                                         = TM_ShopMGR.a_inst.a_dicShop[ TM_ShopTabType.chemi_package ];
		TM_ShopBase         HardCurrencyShopBase                              = null;
		// The shop entry whose rank equals grade - 1 supplies the price and the shop ID later used
		// by the purchase; if several match, the first one wins.
		for( int i=0; i<shopBases.Count; ++i )
		{
			if( shopBases[ i ].a_vShopData.a_iRank == m_iCurrentSelectGrade - 1 )
			{
				HardCurrencyShopBase                                          = shopBases[ i ];
				m_vChemiPackageDATA.a_iShopID                                 = shopBases[ i ].a_vShopData.a_iID;
				break;
			}
		}

		// The package group ID uses the class-offset group, the same lookup GetUseItem uses for
		// items.
		int iCharGroupIndex                                                   = m_iCurrentSelectCharacter * ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length );
		int iCategriIndex                                                     = TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup + iCharGroupIndex ].a_iID;
		m_vChemiPackageDATA.a_iGroupID                                        = iCategriIndex;
		m_vChemiPackageDATA.a_btSetID                                         = (byte)m_iCurrentSelectSet;
		foreach( TM_ChemiPackage item in dicChemiPackage.Values )
		{
			// Only packages for this group, grade - 1 and 1-based class are priced; if more than
			// one matches, the last one sets the label.
			if( item == null || !( item.a_iGroupID == iCategriIndex && item.a_iGrade == m_iCurrentSelectGrade - 1 && item.a_iClass == m_iCurrentSelectCharacter + 1 ) )
				continue;

			// Cash-priced entries put a fixed prefix before the configured price value; other
			// price types get none.
			string         strQUALIFIERs = ( HardCurrencyShopBase.a_vShopData.a_ePriceType == TM_ShopPriceType.cash )? "\\ " : string.Empty;
			string         strPriceText  = string.Empty;
			// With a store SKU, the price comes from the IAP manager's SKU table when the SKU is
			// listed there.
			if( HardCurrencyShopBase != null && HardCurrencyShopBase.a_vShopData != null && !string.IsNullOrEmpty( HardCurrencyShopBase.a_vShopData.a_strSKU ) )
			{
				TM_RealPrice vPrice       = TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey( HardCurrencyShopBase.a_vShopData.a_strSKU ) ? TM_IAPPurchaseMGR.a_inst.a_dicSKUs[ HardCurrencyShopBase.a_vShopData.a_strSKU ] : null;
				// An unlisted SKU falls back to the configured value; KRW shows the integer part
				// of the store price with comma grouping, and any other currency shows its code
				// followed by the store's price string.
				if( vPrice == null ) strPriceText                             
					= string.Format( "{0} {1}" , 
									 strQUALIFIERs ,
									 InsertComma( HardCurrencyShopBase.a_vShopData.a_iPriceValue.ToString() ) );
				else if( vPrice.a_strCurrency.Equals( "KRW" ) )
					strPriceText                                              = string.Format( "\\ {0}" , 
																							   InsertComma( ( (int)double.Parse( vPrice.a_strRealPrice ) ).ToString() ) );
				else strPriceText                                             = string.Format( "{0} {1}" , 
																							   vPrice.a_strCurrency ,
																							   vPrice.a_strRealPrice );
			}
			else 
				strPriceText                                                  = string.Format( "{0} {1}" , 
			                           														strQUALIFIERs , 
			                           														InsertComma( HardCurrencyShopBase.a_vShopData.a_iPriceValue.ToString() ) );

			// Type 0 shows the price alone and type 1 adds the localized pick text in front; any
			// other value leaves the label unchanged.
			switch( item.a_btGameble )
			{
			case 0:
				m_vChemiPackageCostLabel.text                                 = strPriceText;
				break;
			case 1:
				m_vChemiPackageCostLabel.text                                 = Localization.Get( "text_key_ui_pick" ) + " " + strPriceText;
				break;
			}
		}

		ResetChemiPackageExplain();
	}
	/// <summary>
	/// Fills the package explanation format with the localized category name and group name.
	/// </summary>
	private void ResetChemiPackageExplain()
	{
		string strCategoryKey = Localization.Get( m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
		string strNameSetKey  = Localization.Get( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strNameSetKey );
		ResetFormatKEY( m_vChemiPackageLabel , "text_key_ui_chemi_package_sub_explain1" , strCategoryKey , strNameSetKey );
	}
	/// <summary>
	/// A horizontal drag turns the selected character about its vertical axis, opposite to the drag
	/// direction.
	/// </summary>
	protected virtual void OnDrag( Vector2 vDelta ) 
	{
		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null ) { m_vMainChar[ m_iCurrentSelectCharacter ].transform.Rotate( 0 , -vDelta.x , 0 ); }
	}
	/********************
	 * UI Event
	 ********************/
	// Prefix : Category, Classes
	public void CategoryLeftButtonUpdate()
	{
		// The arrows walk one ordered sequence of set, then group, then category; left goes from
		// set 1 to set 0 inside a group, then to set 1 of the previous group.
		if( m_iCurrentSelectSet == 0 )
		{
			// From the very first entry it wraps to set 1 of the last group, and the decrement
			// below turns the category count into Count - 1, the highest category this screen
			// reaches.
			if( m_iCurrentSelectCategory == 1 && m_iCurrentSelectGroup == 0 )
			{
				m_iCurrentSelectSet     = 1; 

				m_iCurrentSelectCategory = TM_ItemGroupData.a_dicCategoryDATA.Count;
				m_iCurrentSelectGroup    = ( TM_ItemGroupData.a_dicCategoryDATA[ 1 ].Count / m_vMainChar.Length ) - 1;
			}
			else
			{
				// Moving to the previous group within the same category needs no category label
				// change, so it returns after the group update.
				if( m_iCurrentSelectGroup > 0 )
				{
					m_iCurrentSelectSet = 1;
					ResetGroupUpdate( 0 );
					return; 
				}
				else
				{
					// At group 0 it goes to set 1 of the last group, counted in the current
					// category, before the category is decremented below.
					m_iCurrentSelectSet     = 1;
					m_iCurrentSelectGroup   = ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length ) - 1;
				}
			}
		}
		else
		{
			// From set 1 only the set changes, to 0.
			ResetSetUpdate( 0 );
			return;
		}

		// Only the category-changing paths reach here, and they refresh every label and rebuild
		// the gear.
		m_iCurrentSelectCategory--;
		ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
		ResetGroupInfo();
		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	public void CategoryRightButtonUpdate()
	{
		// The right arrow mirrors the left one: set 0 goes to set 1, and set 1 goes on to set 0 of
		// the next group.
		if( m_iCurrentSelectSet == 1)
		{
			// From the last group of the last reachable category it wraps; category 0 becomes 1
			// after the increment below.
			if( m_iCurrentSelectCategory == TM_ItemGroupData.a_dicCategoryDATA.Count - 1 
			   && m_iCurrentSelectGroup == ( TM_ItemGroupData.a_dicCategoryDATA[ 1 ].Count / m_vMainChar.Length ) - 1 )
			{
				m_iCurrentSelectSet                            = 0;

				m_iCurrentSelectCategory                       = 0;
				m_iCurrentSelectGroup                          = 0;
			}
			else
			{
				// Moving to the next group within the same category returns after the group
				// update, as no category label changes.
				if( m_iCurrentSelectGroup < ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length ) - 1 )
				{
					m_iCurrentSelectSet                        = 0;
					ResetGroupUpdate( 1 );
					return;
				}
				else
				{
					// After the last group it starts the next category at group 0, set 0.
					m_iCurrentSelectSet                        = 0;
					m_iCurrentSelectGroup                      = 0;
				}
			}
		}
		else
		{
			// From set 0 only the set changes, to 1.
			ResetSetUpdate( 1 );
			return;
		}
	
		// The clamp keeps the category at or below Count - 1, the same upper bound the left-arrow
		// wrap uses.
		m_iCurrentSelectCategory++;
		m_iCurrentSelectCategory = Mathf.Min( m_iCurrentSelectCategory , TM_ItemGroupData.a_dicCategoryDATA.Count - 1 );
		ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
		ResetGroupInfo();
		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	// Prefix : Group, Abilities
	protected void ResetGroupUpdate( int iSelect )
	{
		// Mode 0 steps back and mode 1 steps forward; the arrow callers check the bounds before
		// calling.
		switch( iSelect )
		{
		case 0:
			if( m_iCurrentSelectGroup > 0 )
				m_iCurrentSelectGroup--;
			break;
		case 1:
			// This bound allows a step from the last group too; the right arrow only calls here
			// when the group is below the last.
			if( m_iCurrentSelectGroup <= ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length ) - 1 )
				m_iCurrentSelectGroup++;
			break;
		}

		ResetGroupInfo();
		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	public void ResetGroupInfo()
	{
		// Adds the selected class's block offset, so the name comes from that class's own group.
		int iCharGroupIndex                                                   = m_iCurrentSelectCharacter * ( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length );
		ResetLocalizeKEY( m_vSelectGroupLocalize , TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup + iCharGroupIndex ].a_strNameSetKey );
	}
	// Prefix : Set
	protected void ResetSetUpdate( int iSelect )
	{
		// Already on the requested set, nothing changes; otherwise the set moves one step toward
		// it, 0 going to 1 or 1 going to 0.
		if( m_iCurrentSelectSet == iSelect ) { return; }
		switch( iSelect )
		{
		case 0: m_iCurrentSelectSet--; break;
		case 1: m_iCurrentSelectSet++; break;
		}

		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	/// <summary>
	/// Shows the group's first or second set element key according to the selected set.
	/// </summary>
	public void ResetSetInfo()
	{
		string strLocalKey = ( m_iCurrentSelectSet == 0 ) ? TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetElementKey1 : TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetElementKey2;
		ResetLocalizeKEY( m_vSelectSetLocalize , strLocalKey );
	}
	/// <summary>
	/// Opens a status popup chosen by the control's index under the given parent, then hides the
	/// item list and info panel.
	/// </summary>
	public void OnClickStatusMenu( GameObject vParent , TM_IndexCtrl vCtrl )
	{
		if( vParent == null || vCtrl == null ) { return; }
		AddStatusItem( (TM_StatusType)vCtrl.a_iIndex , vParent );

		ActiveDefaultMenu( false );
	}
	/// <summary>
	/// The popup's controller becomes the current grade item and is kept in m_vStatusItem; if the
	/// prefab or component is missing, nothing is recorded.
	/// </summary>
	protected void AddStatusItem( TM_StatusType eType , GameObject vObj )
	{
		GameObject vPopupScreen = AddDynamicUI( "Prefabs/UI/Common/popup_screen" , vObj.transform , null ); 
		if( vPopupScreen == null ) { return; }

		m_vGradeItem = vPopupScreen.GetComponent<TM_StatusScreenCtrl>();
		if( m_vGradeItem == null ) { return; }

		m_vStatusItem.Add( vPopupScreen );

		m_vGradeItem.ResetStatusScreenCtrl( eType );
	}
	/// <summary>
	/// Rarity keys are built by appending the 1-based grade, so grade 5 reads "text_key_rarity5".
	/// </summary>
	public void SettingGradeLevelUpgradeLocalize()
	{
		ResetFormatKEY( m_vLevelLabel , "text_key_ui_format_level" , m_iCurrentSelectLevel );
		for( int i = 0; i < m_vGradeLocalize.Length; ++i )
		{
			ResetLocalizeKEY( m_vGradeLocalize[ i ] , "text_key_rarity" + m_iCurrentSelectGrade );
		}
	}
	/// <summary>
	/// Index 0 steps one class left and index 2 one class right; pressing an arrow that already
	/// points at the current class does nothing.
	/// </summary>
	public void OnClickSelectCharClass( TM_IndexCtrl vCtrl )
	{
		if( vCtrl == null ) { return; }

		int iSelect                                                           = vCtrl.a_iIndex;
		if( m_iCurrentSelectCharacter == iSelect ) { return; }

		// All arrows are enabled first, and then only the arrow that reached the edge is disabled
		// again.
		for( int i = 0; i < m_vCharacterSelectButton.Length; ++i )
			m_vCharacterSelectButton[ i ].enabled                             = true;

		// An index of 1 re-enables both arrows but moves nothing, yet the refresh below still
		// runs.
		switch( vCtrl.a_iIndex )
		{
		case 0:
			m_iCurrentSelectCharacter--;
			m_vCharacterSelectButton[0].enabled                               = ( m_iCurrentSelectCharacter == iSelect )? false : true;
			break;
		case 2:
			m_iCurrentSelectCharacter++;
			m_vCharacterSelectButton[1].enabled                               = ( m_iCurrentSelectCharacter == iSelect )? false : true;
			break;
		}

		// Every character turns back to facing 180 degrees, undoing any drag rotation.
		for( int i = 0; i < m_iCharacterClassCount; ++i )
			m_vMainChar[ i ].transform.rotation                               = Quaternion.Euler( 0 , 180 , 0 );
	
		// The cached gearless stats become the new comparison baseline before the gear is rebuilt
		// for the new class.
		if( m_iClassBaseStat[ m_iCurrentSelectCharacter ] != null )
			System.Array.Copy( m_iClassBaseStat[ m_iCurrentSelectCharacter ] , m_iBaseStat , m_iBaseStat.Length );

		SetVisibleCharacter();
		GetUseItem();
		EquipItem();
		ResetLocalizeKEY( m_vCharacterClassName , m_vCharacterClassTypeKey[ m_iCurrentSelectCharacter ] );
	}
	/// <summary>
	/// Grade 8 allows 40 levels and every other grade 20; a level above 20 is set to the new cap,
	/// so level 35 becomes 20 after choosing grade 5 and 40 after choosing grade 8.
	/// </summary>
	public void UpdateGradeButton( int iIndex )
	{
		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null )
		{
			m_iCurrentSelectGrade                                             = iIndex;
			TM_StatusScreenCtrl.a_iLevelItemCount                             = ( m_iCurrentSelectGrade == 8 )? 40 : 20;
			if( m_iCurrentSelectLevel                                         > 20 )
			{
				m_iCurrentSelectLevel                                         = TM_StatusScreenCtrl.a_iLevelItemCount;
				UpdateLevelButton( TM_StatusScreenCtrl.a_iLevelItemCount );
			}

			// Only the grade changes on the existing gear; ItemEquipCharacterInfo then re-equips
			// it and recalculates.
			for( int i=0; i<m_vGEARs.Length; ++i )
			{
				m_vGEARs[ i ].a_eGrade                                        = (TM_ItemGradeType)( m_iCurrentSelectGrade - 1 );
			}

			ItemEquipCharacterInfo();

			// With the item list open, the listed items and the selected item are updated too.
			if( m_vItemList.activeSelf ) { ChangeItem( TM_StatusType.grade ); }
		}
	}
	/// <summary>
	/// Applies the upgrade level to the ten gear pieces and refreshes, plus the open item list when
	/// there is one.
	/// </summary>
	public void UpdateLevelButton( int iIndex )
	{
		if( m_vMainChar[ m_iCurrentSelectCharacter ] != null )
		{
			m_iCurrentSelectLevel                                             = iIndex;
			
			for( int i=0; i<m_vGEARs.Length; ++i )
			{
				m_vGEARs[ i ].a_iUpgrade                                      = m_iCurrentSelectLevel;
			}

			ItemEquipCharacterInfo();

			if( m_vItemList.activeSelf ) { ChangeItem( TM_StatusType.level ); }
		}
	}
	/// <summary>
	/// Routes a status popup choice to the grade or level handler; any other status type is
	/// ignored.
	/// </summary>
	public void SelectStatusButton( int iIndex , TM_StatusType eType )
	{
		switch( eType )
		{
		case TM_StatusType.grade: UpdateGradeButton( iIndex ); break;
		case TM_StatusType.level: UpdateLevelButton( iIndex ); break;
		}
	}
	public void OnClickQuestionMark( TM_IndexCtrl vCtrl )
	{
		if( vCtrl == null ) { return; }

		string strKey = string.Empty;
		// Index 0 explains the category and 1 the group; any other index localizes an empty key.
		switch( vCtrl.a_iIndex )
		{
		case 0:
			strKey = TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strCategoryKey;
			break;
		case 1:
			strKey = TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strGroupKey;
			break;
		}

		MessageBox( TM_MBType.OneButton , Localization.Get( strKey ) , new string[] { "text_key_ui_ok" } , null , false );
	}
	/// <summary>
	/// Opens the selection popup for category (0), group (1) or set (2) under the given object; the
	/// popup is destroyed if it has no atlas controller.
	/// </summary>
	public void OnClickCategoryGroupSet( GameObject vObj , TM_IndexCtrl vCtrl )
	{
		if( vObj == null || vCtrl == null ) { return; }

		GameObject vCategoryItem                                              = AddDynamicUI( "Prefabs/UI/Common/popup_select_item_category" , vObj.transform , null );
		if( vCategoryItem == null ) { return; }

		TM_SelectItemAtlasCtrl vAtlasCTRL                                     = vCategoryItem.GetComponent<TM_SelectItemAtlasCtrl>();
		if( vAtlasCTRL == null ) { DestroyUI( vCategoryItem ); return; }

		switch( vCtrl.a_iIndex )
		{
		case 0:
			string[] aTextKeys                                                = new string[ m_vCategoryKey.Length ];
			for( int i = 0; i < m_vCategoryKey.Length; ++i )
			{
				aTextKeys[ i ]                                                = m_vCategoryKey[ i ];
			}
			// The category popup receives the number of groups per class minus one as its first
			// argument, along with all category keys.
			vAtlasCTRL.Init( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length - 1 , aTextKeys , (byte)vCtrl.a_iIndex );
			break;
		case 1:
			// Group names come from the first class's block, indices 0 to groups per class minus
			// one, which matches the per-class group index.
			string[] aGroupKeys                                               = new string[ TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length ];
			for( int i=0; i<TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length; ++i )
			{
				aGroupKeys[ i ]                                               =  TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ i ].a_strNameSetKey;
			}
			vAtlasCTRL.Init( TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ].Count / m_vMainChar.Length , aGroupKeys , (byte)vCtrl.a_iIndex );
			break;
		case 2:
			string[] aSetKeys                                                 = new string[ 2 ];
			aSetKeys[ 0 ]                                                     = TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetElementKey1;
			aSetKeys[ 1 ]                                                     = TM_ItemGroupData.a_dicCategoryDATA[ m_iCurrentSelectCategory ][ m_iCurrentSelectGroup ].a_strSetElementKey2;
			// The set popup receives its own index, 2, as its first argument, along with the
			// group's two set element keys.
			vAtlasCTRL.Init( vCtrl.a_iIndex , aSetKeys , (byte)vCtrl.a_iIndex );
			break;
		}
	}
	/// <summary>
	/// btType uses the same codes as the popup type byte: 0 sets the 1-based category from a
	/// 0-based choice, 1 sets the group, 2 sets the set, and each then rebuilds the gear.
	/// </summary>
	public void ResetSelectEquip( byte btType , int iSelect )
	{
		switch( btType )
		{
		case 0:
			m_iCurrentSelectCategory                                          = iSelect + 1;
			ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
			ResetGroupInfo();
			break;
		case 1:
			m_iCurrentSelectGroup                                             = iSelect;
			ResetGroupInfo();
			break;
		case 2:
			m_iCurrentSelectSet                                               = iSelect;
			break;
		}
		ResetSetInfo();
		GetUseItem();
		EquipItem();
	}
	/// <summary>
	/// Shows the info panel for a clicked item together with every option available for its class
	/// and equipment part.
	/// </summary>
	public void OnClickEquipItem( TM_ItemCtrl vItemCtrl , GameObject vObj )
	{
		ActiveDefaultMenu( true );

		Dictionary< int , TM_ItemOptionData[] > dicOption                     = new Dictionary< int , TM_ItemOptionData[] >();
		// Option bundles are keyed first by the class ID cast to TM_ClassType and then by the
		// item's equip part.
		dicOption                                                             = TM_ItemOptionData.a_dicOptionBundle[ (TM_ClassType)m_vCharDB[ m_iCurrentSelectCharacter ].a_iID ][ (int)vItemCtrl.a_vItem.a_vItemData.a_eEquipPartID ];

		List<TM_ItemOptionData> vItemOptionList                               = new List<TM_ItemOptionData>();
		// All option arrays are flattened into one list, with null entries skipped.
		foreach( TM_ItemOptionData[] vData in dicOption.Values )
		{
			for( int j=0; j<vData.Length; ++j )
			{
				if( vData[ j ] == null ) { continue; }
				vItemOptionList.Add( vData[ j ] );
			}
		}

		// A direct cast, so the clicked item has to be a TM_GearItem.
		TM_GearItem vGear                                                     = (TM_GearItem)vItemCtrl.a_vItem;
		m_vEquipItemInfoCtrl.ResetItemInfo( vGear == null ? null : vGear );
		m_vEquipItemInfoCtrl.ResetAtlasSampleOptionLabel( vItemOptionList , a_eAtlasType );
		m_vEquipItemInfoCtrl.ActiveOptionLabel( true );

		m_vSelectItemCtrl                                                     = vItemCtrl;

		// Only basic mode lists comparable items, and only when a parent object is passed in.
		switch(a_eAtlasType)
		{
		case TM_AtlasType.package: break;
		default: if(vObj!=null){ResetInventoryItem( vItemCtrl.a_vItem.a_vItemData.a_eKind , vItemCtrl.a_vItem.a_vItemData.a_eElementType ); }  break;
		}
	}
	/// <summary>
	/// None and Count receive no colour; every other element takes the colour stored at its enum
	/// value.
	/// </summary>
	private void ResetElementColor( UILocalize vLocalize , TM_ElementType eType )
	{
		switch( eType )
		{
		case TM_ElementType.None:
		case TM_ElementType.Count:
			break;
		default:
			UILabel vLabel = vLocalize.GetComponent<UILabel>();
			if( vLabel ) { vLabel.color = m_vElementColor[ (int)eType ]; }
			break;
		}
	}
	/// <summary>
	/// Shows the element icons next to the AP and DP names; they are indexed by enum value, so the
	/// icon arrays need an entry for the element.
	/// </summary>
	private void ResetElementIcon( UILocalize vLocalizeAP , UILocalize vLocalizeDP , TM_ElementType eType )
	{
		UILabel  vLocalizeAPLabel                                             = vLocalizeAP.GetComponent<UILabel>();
		UILabel  vLocalizeDPLabel                                             = vLocalizeDP.GetComponent<UILabel>();
		UISprite vNameIcon                                                    = m_vElementNameIcon[ (int)eType ].GetComponent<UISprite>();
		UISprite vValueIcon                                                   = m_vElementValueIcon[ (int)eType ].GetComponent<UISprite>();

		// If any label or sprite is missing, nothing is hidden or moved.
		if( vLocalizeAPLabel == null || vLocalizeDPLabel == null || vNameIcon == null || vValueIcon == null ) { return; }

		// All five element icons are hidden first, so only the current element's pair remains
		// visible.
		for( int i = 0; i < 5; ++i )
		{
			m_vElementNameIcon[ i ].SetActive( false );
			m_vElementValueIcon[ i ].SetActive( false );
		}

		m_vElementNameIcon[ (int)eType ].SetActive( true );
		m_vElementValueIcon[ (int)eType ].SetActive( true );

		// Each icon sits just right of its label: a label 120 wide and an icon 30 wide put the
		// icon's centre at 135.
		m_vElementNameIcon[ (int)eType ].transform.localPosition              = new Vector3( vLocalizeAPLabel.width + vNameIcon.width / 2 	    , 0 , 0 );
		m_vElementValueIcon[ (int)eType ].transform.localPosition             = new Vector3( vLocalizeDPLabel.width + vValueIcon.width / 2      , 0 , 0 );
	}
	/// <summary>
	/// Rebuilds the item list with every catalogue item of the clicked kind that the selected class
	/// can use, at the current grade and level.
	/// </summary>
	private void ResetInventoryItem( TM_ItemKind eKindType , TM_ElementType eElementType )
	{
		ClearInventory();
		List<TM_ItemData> vSortInventoryItem                                  = new List<TM_ItemData>();

		// Items are taken from the book list in both modes, filtered by kind and the class code
		// check.
		for( int i = 0; i < TM_ItemData.a_vBookItemData.Count; ++i )
		{
			TM_ItemData vData                                                 = TM_ItemData.a_vBookItemData[i];
			if( vData != null && vData.a_eKind == eKindType && m_vCharDB[ m_iCurrentSelectCharacter ].CheckClassCode( vData.a_iClassCode ) )
			{
				vSortInventoryItem.Add( vData );
			}
		}

		// Each item gets its own gear object, shown once in the big grid and once in the small
		// grid.
		for( int i = 0; i < vSortInventoryItem.Count; ++i )
		{
			TM_GearItem vGear                                                 = TM_ItemBase.CreateItem<TM_GearItem>( vSortInventoryItem[ i ] );
			vGear.a_eGrade                                                    = (TM_ItemGradeType)( m_iCurrentSelectGrade - 1 );
			vGear.a_iUpgrade                                                  = m_iCurrentSelectLevel;
			vGear.UpdateSTATs();

			// If the big entry fails to load, that item is skipped and no small entry is made for
			// it.
			GameObject vInventoryItemObject                                   = AddDynamicUI( "Prefabs/UI/Common/ui_item" , m_vBigGrid.transform , null );
			if( vInventoryItemObject == null ) { continue; }

			TM_ItemCtrl vInventoryItemCtrl                                    = vInventoryItemObject.GetComponent<TM_ItemCtrl>();
			if( vInventoryItemCtrl == null ) { DestroyUI( vInventoryItemObject ); continue; }
			vInventoryItemCtrl.ResetITEM( vGear , TM_InventoryIconType.big );
			// Sample option text is empty in basic mode and set in package mode.
			vInventoryItemCtrl.ResetSampleOptionLabel( ( a_eAtlasType == TM_AtlasType.basic )? string.Empty : AtlasKEY.e_strSampleOption );

			GameObject vItemObject                                            = AddDynamicUI( "Prefabs/UI/Common/ui_item_small" , m_vSmallGrid.transform , null );
			if( vItemObject == null ) { continue; }

			TM_ItemCtrl vItemCtrl                                             = vItemObject.GetComponent<TM_ItemCtrl>();
			if( vItemCtrl == null ) { DestroyUI( vItemObject ); continue; }
			vItemCtrl.ResetITEM( vGear , TM_InventoryIconType.small );
			vItemCtrl.ResetSampleOptionLabel( ( a_eAtlasType == TM_AtlasType.basic )? string.Empty : AtlasKEY.e_strSampleOption );

			// Entries are recorded in pairs so that ClearInventory can destroy both grids' items
			// together.
			m_vGridInItem.Add( vInventoryItemObject );
			m_vGridInItem.Add( vItemObject );
		}

		// Both grids sort with Compare and reposition on their next update.
		m_vBigGrid.onCustomSort                                               = Compare;
		m_vSmallGrid.onCustomSort                                             = Compare;
		m_vBigGrid.repositionNow                                              = true;
		m_vSmallGrid.repositionNow                                            = true;
	}

	/// <summary>
	/// Orders grid items by element, then by set group; an entry without item data compares as
	/// equal to anything.
	/// </summary>
	public int Compare( Transform vTr1 , Transform vTr2 )
	{
		TM_ItemCtrl comp1 = vTr1.GetComponent<TM_ItemCtrl>();
		if( comp1 == null || comp1.a_vItem == null || comp1.a_vItem.a_vItemData == null ) { return 0; }
		
		TM_ItemCtrl comp2 = vTr2.GetComponent<TM_ItemCtrl>();
		if( comp2 == null || comp2.a_vItem == null || comp2.a_vItem.a_vItemData == null ) { return 0; }
		
		int ret   = comp1.a_vItem.a_vItemData.a_eElementType.CompareTo( comp2.a_vItem.a_vItemData.a_eElementType );
		if( ret != 0 ) { return ret; }
		
		ret       = comp1.a_vItem.a_vItemData.a_iSetGroup.CompareTo( comp2.a_vItem.a_vItemData.a_iSetGroup );
		return ret;
	}
	/// <summary>
	/// Destroys every grid entry from the previous listing and empties both tracking lists.
	/// </summary>
	private void ClearInventory()
	{
		for( int i = 0; i < m_vGridInItem.Count; ++i )
		{
			DestroyUI( m_vGridInItem[ i ] );
		}
		m_vGridInItem.Clear();
		m_vInventoryGearItem.Clear();
	}
	
	/// <summary>
	/// Swaps which of the two grids is visible and resets the scroll position.
	/// </summary>
	public void ChangeShowType( UISprite vSprite )
	{
		m_vScrollView.ResetPosition();
		m_vBigGrid.gameObject.SetActive( !m_vBigGrid.gameObject.activeSelf );
		m_vSmallGrid.gameObject.SetActive( !m_vSmallGrid.gameObject.activeSelf );
		if( vSprite != null )
		{
			// The button sprite shows "btn_array_2" while the big grid is visible and
			// "btn_array_3" while the small grid is.
			vSprite.spriteName = ( m_vBigGrid.gameObject.activeSelf )? "btn_array_2" : "btn_array_3";
		}
	}
	/// <summary>
	/// Applies the new grade or level to the tracked list items and the selected item, recalculates
	/// their stats, and reopens the selected item.
	/// </summary>
	private void ChangeItem( TM_StatusType eType )
	{
		for( int i = 0; i < m_vInventoryGearItem.Count; ++i )
		{
			switch( eType )
			{
			case TM_StatusType.grade: m_vInventoryGearItem[ i ].a_eGrade  = (TM_ItemGradeType)(m_iCurrentSelectGrade - 1) ; break;
			case TM_StatusType.level: m_vInventoryGearItem[ i ].a_iUpgrade = m_iCurrentSelectLevel ; break;
			case TM_StatusType.upgrade: break;
			}

			m_vInventoryGearItem[ i ].UpdateSTATs();
		}
		switch( eType )
		{
		// The selected item is updated separately from the list, so its info panel shows the new
		// grade or level.
		case TM_StatusType.grade: m_vSelectItemCtrl.a_vItem.a_eGrade     = (TM_ItemGradeType)(m_iCurrentSelectGrade - 1); break;
		case TM_StatusType.level: m_vSelectItemCtrl.a_vItem.a_iUpgrade   = m_iCurrentSelectLevel; break;
		case TM_StatusType.upgrade: break;
		}

		m_vSelectItemCtrl.a_vItem.UpdateSTATs();
		// The screen's own object is passed as the parent, which is non-null, so in basic mode the
		// list is rebuilt as well.
		OnClickEquipItem( m_vSelectItemCtrl , gameObject ); 
	}
	
	/// <summary>
	/// Asks for confirmation first; only the purchase button carries a callback, which starts the
	/// purchase.
	/// </summary>
	public void OnClickChemiPackage()
	{
		MessageBox( TM_MBType.TwoButton , Localization.Get( "text_key_shop_purchase_check" ) ,
			        new string[]{ "text_key_ui_purchase" , "text_key_ui_cancel" } , 
			        new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this , "OnAPIShopPurchase" ) } } , 
			        true );
	}

	/// <summary>
	/// Buys with the shop ID that ResetChemiPackageCost recorded; an unknown ID stops the purchase.
	/// </summary>
	private void OnAPIShopPurchase()
	{
		TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData( m_vChemiPackageDATA.a_iShopID );
		if( vShopData == null ) { return; }

		// The purchase type is set before Purchase is called, marking it as coming from this
		// screen.
		TM_IAPPurchaseMGR.a_inst.a_ePurchaseType = PurchaseType.ATLAS;
		TM_IAPPurchaseMGR.a_inst.Purchase();
	}

	public void OnAPIComplete( TM_GearItem vGear )
	{
	}
	
	/// <summary>
	/// Rewrites the category label from the current 1-based category.
	/// </summary>
	public void ResetCategoryLocalize()
	{
		ResetLocalizeKEY( m_vSelectCategoryLocalize , m_vCategoryKey[ m_iCurrentSelectCategory - 1 ] );
	}
	/// <summary>
	/// Shows or hides all arrow objects together.
	/// </summary>
	public void ResetArrow( bool bActive )
	{
		for( int i = 0; i < m_vArrow.Length; ++i )
		{
			m_vArrow[ i ].SetActive( bActive );
		}
	}
	/// <summary>
	/// Shows the element icon and chooses its sprite; for an element outside these five, the icon
	/// keeps its previous sprite.
	/// </summary>
	public void ResetElementIcon( TM_ElementType eType )
	{
		m_vElementIcon.gameObject.SetActive( true );
		switch( eType )
		{
		case TM_ElementType.Fire:		m_vElementIcon.spriteName = "element_fire";			break;
		case TM_ElementType.Ice:		m_vElementIcon.spriteName = "element_ice";			break;
		case TM_ElementType.Thunder:	m_vElementIcon.spriteName = "element_electronic";	break;
		case TM_ElementType.Poison:		m_vElementIcon.spriteName = "element_poison";       break;
		case TM_ElementType.Dark:		m_vElementIcon.spriteName = "element_dark";         break;
		}
	}

	/// <summary>
	/// Package mode toggles only the info panel; basic mode also toggles the item list and hides
	/// the settings objects while it is open.
	/// </summary>
	private void ActiveDefaultMenu( bool bActive )
	{
		m_vEquipItemInfoCtrl.gameObject.SetActive( bActive );

		switch(a_eAtlasType)
		{
		case TM_AtlasType.package: break;
		default: m_vItemList.SetActive( bActive ); for( int i=0; i<m_vHideSetting.Length; ++i ) { m_vHideSetting[i].SetActive(!bActive); } break;
		}
	}
	
	/// <summary>
	/// With bActive true, the menus, mission and letter box windows and the class-specific object
	/// are hidden, all characters move to TransparentFX and the particle effect is shown; false
	/// reverses this.
	/// </summary>
	public void HideMenu( bool bActive )
	{
		for( int i = 0; i < m_vHideMenu.Length; ++i )
			m_vHideMenu[ i ].SetActive( !bActive );

		// All characters are moved to TransparentFX first; when the menu is shown again,
		// SetVisibleCharacter restores the selected one.
		for( int i = 0; i < m_iCharacterClassCount; ++i )
			Changelayers( m_vCharacterVisible[ i ] , "TransparentFX" );
		if( m_vMissionCTRL != null )
		m_vMissionCTRL.gameObject.SetActive( !bActive );
		if( m_vLetterBoxCTRL != null )
		m_vLetterBoxCTRL.gameObject.SetActive( !bActive );

		if( !bActive )
			SetVisibleCharacter();

		m_vParticleEffect.SetActive( bActive );
		m_vAtlasTypeObj[(int)m_eAtlasType].SetActive( !bActive );
	}
	/// <summary>
	/// Popups added by AddStatusItem, in the order they were opened.
	/// </summary>
	public List<GameObject> a_vStatusItem
	{
		get { return m_vStatusItem; }
	}
	/// <summary>
	/// The setters write the selection directly and refresh nothing, so the caller must trigger the
	/// label and gear updates.
	/// </summary>
	public int a_iCurrentSelectCategory
	{
		get { return m_iCurrentSelectCategory; }
		set { m_iCurrentSelectCategory = value; }
	}
	public int a_iCurrentSelectGroup
	{
		get { return m_iCurrentSelectGroup; }
		set { m_iCurrentSelectGroup = value; }
	}
	public int a_iCurrentSelectSet
	{
		get { return m_iCurrentSelectSet; }
		set { m_iCurrentSelectSet = value; }
	}
	public int a_iCurrentSelectGrade
	{
		get { return m_iCurrentSelectGrade; }
		set { m_iCurrentSelectGrade = value; }
	}
	public TM_ChemiPackgeData a_vChemiPackageDATA
	{
		get { return m_vChemiPackageDATA; }
		set { m_vChemiPackageDATA = value; }
	}
}
