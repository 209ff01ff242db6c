/*
 * Shows one gear item prepared for transcendence: its icon, an optional material item, the gold
 * cost, and the upgrade cap and transcend count before and after. Callers set the item, material
 * and material flag through the properties, then call ResetINFO to redraw. OnItemTranscendStart
 * opens the inventory's result popup comparing the item with a copy one transcend level lower,
 * redraws the item and plays the material item's move, scale and fade tweens.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Transcend Item Ctrl")]
public class TM_TranscendItemCtrl : TM_SimpleComp
{
	#region Field - Object
	[SerializeField]
	protected GameObject m_vItemUI;
    [SerializeField]
    protected GameObject m_vMatItemUI;
    [SerializeField]
    protected UILocalize m_vItemName;
    [SerializeField]
    protected UILabel m_vRequireGold;
    [SerializeField]
    protected UILabel m_vMaterialMSG;
    [SerializeField]
    protected GameObject m_vTransBtn;
    
	[SerializeField]
	protected GameObject[] m_vInfoTextSet;
	
	[SerializeField]
	protected GameObject m_vTransMaterialItem;
	#endregion Field - Object
	
	#region Field - Data
	protected TM_GearItem		m_vItem;
	protected TM_GearItem		m_vMatItem;
    /// <summary>
    /// True while a material item is placed; decides whether the cost or the material hint is
    /// shown.
    /// </summary>
    protected bool              m_bOnMatItem;
    protected int               m_iRequireGold;
    #endregion Field - Data
    
    #region Field - Enum
	public enum TM_InfoTextType
	{
		cur_maxlv = 0,
		cur_transcount,
		after_maxlv,
		after_transcount,
		count,
	};
	#endregion Field - Enum
	
	
	#region Public Method
	/// <summary>
	/// Returns null when the array is unset or shorter than the requested type, so ResetINFO leaves
	/// that label out.
	/// </summary>
	protected virtual GameObject GetInfoTextSet( TM_InfoTextType eType )
	{
		return m_vInfoTextSet != null && (int)eType < m_vInfoTextSet.Length ?
			m_vInfoTextSet[(int)eType] : null ;
	}
	
	public void ResetINFO()
	{
		// Nothing is drawn without an item and its item data.
		if (m_vItem == null || m_vItem.a_vItemData == null) return;
		if( m_vItemUI )
        {
			m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM( m_vItem, TM_InventoryIconType.big );
        }

        if (m_vRequireGold)
        { 
            m_vRequireGold.gameObject.SetActive(true);
        }

        if (m_bOnMatItem && m_vMatItemUI)
        {
            m_vMatItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vMatItem, TM_InventoryIconType.big);
			if( m_vMaterialMSG ) { m_vMaterialMSG.gameObject.SetActive(false);}
            
            TM_ItemGradeData vItemGrade = TM_ItemGradeData.GetItemGradeData(m_vItem.a_eGrade);
            // Cost is the grade's transcend cost times the item's cost rate, cut to an integer by
            // the cast. Example: 1000 times 1.25 gives 1250; 333 times 1.5 gives 499.5, stored as
            // 499.
            m_iRequireGold = (int)(vItemGrade.a_iTranscendCost * m_vItem.a_vItemData.a_fCostRate);

            if (m_vRequireGold)
                m_vRequireGold.text = InsertComma(m_iRequireGold.ToString());
        }
        else 
        {
			// No material: the material slot is emptied and a hint built from the item's set name
			// and part category is shown.
			m_vMatItemUI.GetComponent<TM_ItemCtrl>().EmptyItemUI();
			if ( m_vMaterialMSG ) {
				m_vMaterialMSG.gameObject.SetActive(true);
				
				TM_ItemGroupData vItemSetData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, m_vItem.a_vItemData.a_iSetGroup);
				if( vItemSetData != null )
				{
					string itemSetName = Localization.Get(vItemSetData.a_strNameSetKey);
					string itemType = string.Empty;
				
					
					// Parts not listed leave the category text empty.
					switch(m_vItem.a_vItemData.a_eEquipPartID)
					{
					case TM_EquipPart.weapon:
						itemType = Localization.Get("text_key_ui_inven_tab_weapon");
						break;
					case TM_EquipPart.armor:
					case TM_EquipPart.helmet:
					case TM_EquipPart.shoes:
						itemType = Localization.Get("text_key_ui_inven_tab_armor");
						break;
					case TM_EquipPart.shoulder:
					case TM_EquipPart.cape:
					case TM_EquipPart.gauntlet:
						itemType = Localization.Get("text_key_ui_inven_tab_subweapon");
						break;
					case TM_EquipPart.amulet:
					case TM_EquipPart.earring:
					case TM_EquipPart.ring:
						itemType = Localization.Get("text_key_ui_inven_tab_accessory");
						break;
					}
					
					ResetFormatKEY( m_vMaterialMSG, "text_key_ui_explain_material_transcend", itemSetName,itemType );
				}
			}
			
			// The cost label reads 0 while no material is placed.
			if (m_vRequireGold)
					m_vRequireGold.text = "0";
		}

        if (GetInfoTextSet(TM_InfoTextType.cur_maxlv) != null && GetInfoTextSet(TM_InfoTextType.cur_maxlv).GetComponent<UILabel>())
        {
            GetInfoTextSet(TM_InfoTextType.cur_maxlv).GetComponent<UILabel>().text = m_vItem.a_iMaxUpgrade.ToString();
        }
        if (GetInfoTextSet(TM_InfoTextType.cur_transcount) != null && GetInfoTextSet(TM_InfoTextType.cur_transcount).GetComponent<UILabel>())
        {
            // The transcend count is shown out of 10.
            GetInfoTextSet(TM_InfoTextType.cur_transcount).GetComponent<UILabel>().text = m_vItem.a_iTranscendence.ToString() + "/" + 10.ToString();
        }
        if (GetInfoTextSet(TM_InfoTextType.after_maxlv) != null && GetInfoTextSet(TM_InfoTextType.after_maxlv).GetComponent<UILabel>())
        {
            // Next upgrade cap is 20 plus 2 per transcend level after this one. Example: transcend
            // 3 gives 20 + 4 × 2 = 28.
            GetInfoTextSet(TM_InfoTextType.after_maxlv).GetComponent<UILabel>().text = (20 + (m_vItem.a_iTranscendence + 1) * 2).ToString();
        }
        if (GetInfoTextSet(TM_InfoTextType.after_transcount) != null && GetInfoTextSet(TM_InfoTextType.after_transcount).GetComponent<UILabel>())
        {
            GetInfoTextSet(TM_InfoTextType.after_transcount).GetComponent<UILabel>().text = (m_vItem.a_iTranscendence + 1).ToString() + "/" + 10.ToString();
        }
	}

    /// <summary>
    /// The result popup and item redraw run before the material item's tweens start.
    /// </summary>
    public void OnItemTranscendStart()
    {
		if (m_vTransBtn)
			m_vTransBtn.SetActive(false);
		
        OnItemTranscendFinished();
        MoveTransItem();
    }

    protected void OnItemTranscendFinished()
    {
        // Clears the material flag, so the next ResetINFO shows the empty material slot.
        m_bOnMatItem = false;
        SetResultPopup();
        m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
		
		if (m_vTransBtn)
			m_vTransBtn.SetActive(true);
    }

    protected void MoveTransItem()
    {
        m_vTransMaterialItem.GetComponent<TweenPosition>().PlayForward();
        m_vTransMaterialItem.GetComponent<TweenScale>().PlayForward();
        m_vTransMaterialItem.GetComponent<TweenAlpha>().PlayForward();
    }

    protected void SetResultPopup()
    {
        // Builds the before state from the current item with one less transcend level, so m_vItem
        // must already hold the result when this runs.
        TM_GearItem vBeforeItem = new TM_GearItem();
        vBeforeItem.a_eGrade = m_vItem.a_eGrade;
        vBeforeItem.a_iUpgrade = m_vItem.a_iUpgrade;
        vBeforeItem.a_iReinforce = m_vItem.a_iReinforce;
        vBeforeItem.a_iTranscendence = m_vItem.a_iTranscendence - 1;
        vBeforeItem.a_dicItemOptions = m_vItem.a_dicItemOptions;
        vBeforeItem.Initialize(m_vItem.a_vItemData);
        vBeforeItem.UpdateSTATs();

        TM_InventoryUI vInven = TM_UIBase.a_vCurrentUI as TM_InventoryUI;

        // The popup only appears when the current screen is the inventory.
        if( vInven != null )
        {
            vInven.OnItemResultPopup(vBeforeItem, m_vItem, true, TM_InventoryUI.TM_PopupDetailType.transcend);
        }
    }

    public void UpdateOptionLabel()
    {
        // Passes the material flag on to the material slot's option label.
        TM_ItemCtrl vItemCtrl = m_vMatItemUI.GetComponent<TM_ItemCtrl>();
        if(vItemCtrl == null)
        {
            return;
        }

        vItemCtrl.UpdateOptionLabel(m_bOnMatItem);
    }
	#endregion Public Method
	
	#region Property
	/// <summary>
	/// Write-only; the item is read through ResetINFO and the result popup.
	/// </summary>
	public TM_GearItem a_vItem { set { m_vItem = value; } }
    public TM_GearItem a_vMatItem { get { return m_vMatItem; } set { m_vMatItem = value; } }
    public bool a_bOnMatItem { get { return m_bOnMatItem; } set { m_bOnMatItem = value; } }
    public int a_iRequireGold { get { return m_iRequireGold; } }
	#endregion Property
}
