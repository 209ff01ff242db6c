/*
 * Fills the reinforcement panel for one gear item set through a_vItem. ResetINFO refreshes the
 * name, icon and element label, the required and owned resource amounts, and the mineral summary.
 * It also fills three sets of stat rows showing names, current values and values at the next
 * reinforce level. Requirements come from the reinforce table row for the item's kind and current
 * reinforce level. Owned amounts below a requirement are painted red, and IsLowResource later
 * reads that colour back. OnItemReinforceStart refreshes the panel, opens the inventory result
 * popup comparing a rebuilt previous-level copy with the item, and keeps the reinforce button
 * active.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Reinforce Item Ctrl")]
public class TM_ReinforceItemCtrl : TM_SimpleComp
{
    //-----------------------------------------------------------------------------//
    //Enums
    //-----------------------------------------------------------------------------//
    public enum TM_InfoTextType
    {
        /// <summary>
        /// Values index the three info arrays: stat1 to stat3 hold the item's used stats, elemental
        /// holds the element row, option1 to option4 are rows this panel always hides, and count is
        /// not a slot.
        /// </summary>
        stat1 = 0,
        stat2,
        stat3,
        elemental,
        option1,
        option2,
        option3,
        option4,
        count,
    }

    public enum TM_NeedTextType
    {
        /// <summary>
        /// Values index m_vResourceSet and m_vRequireResources, and ResetResources loops up to
        /// count, so both arrays must follow this order.
        /// </summary>
        gold = 0,
        cash,
        elementalhalcon,
        magicstone,
        orichalcon,
        mithril,
        thorium,
        count,
    }

    [SerializeField]
    protected GameObject  m_vItemUI = null;
    [SerializeField]
    protected UILocalize m_vItemName = null;
    [SerializeField]
    protected UILabel    m_vItemElementName = null;
    [SerializeField]
    protected UISprite   m_vCashImage = null;
    [SerializeField]
    protected GameObject  m_vReinforceBtn = null;

    /// <summary>
    /// Owned-amount labels, one per TM_NeedTextType slot. Only the element halcon slot and the four
    /// mineral slots get real values.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vResourceSet = null;
    /// <summary>
    /// Required-amount labels, in TM_NeedTextType order.
    /// </summary>
    [SerializeField]
    protected UILabel[] m_vRequireResources = null;
    [SerializeField]
    protected UISprite  m_vRequireHalconIcon = null;

    [SerializeField]
    protected GameObject m_vMineralInfo = null;

    /// <summary>
    /// Label names, current values and values after one more reinforce level, each indexed by
    /// TM_InfoTextType.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vInfoTextSet = null;
    [SerializeField]
    protected GameObject[] m_vInfoValueSet = null;
    [SerializeField]
    protected GameObject[] m_vInfoAfterValueSet = null;

    protected TM_GearItem m_vItem = null;

    protected virtual UILabel GetResource(TM_NeedTextType eType)
    {
        // Short or missing arrays are allowed: any slot past the end yields null, and callers skip
        // it. The other four accessors follow the same rule.
        if( null != m_vResourceSet && (int)eType < m_vResourceSet.Length )
            return m_vResourceSet[(int)eType];

        return( null );
    }

    protected virtual UILabel GetRequireResource(TM_NeedTextType eType)
    {
        if( null != m_vRequireResources && (int)eType < m_vRequireResources.Length )
            return m_vRequireResources[(int)eType];

        return( null );
    }

    protected virtual GameObject GetInfoTextSet(TM_InfoTextType eType)
    {
        if( null != m_vInfoTextSet && (int)eType < m_vInfoTextSet.Length )
            return m_vInfoTextSet[(int)eType];

        return( null );
    }

    protected virtual GameObject GetInfoValueSet(TM_InfoTextType eType)
    {
        if( null != m_vInfoValueSet && (int)eType < m_vInfoValueSet.Length )
            return m_vInfoValueSet[(int)eType];

        return( null );
    }

    protected virtual GameObject GetInfoAfterValueSet(TM_InfoTextType eType)
    {
        if( null != m_vInfoAfterValueSet && (int)eType < m_vInfoAfterValueSet.Length )
            return m_vInfoAfterValueSet[(int)eType];

        return( null );
    }
    //-----------------------------------------------------------------------------//
    // Accessor
    //-----------------------------------------------------------------------------//
    public TM_GearItem a_vItem
    {
        set { m_vItem = value; }
        get { return( m_vItem ); }
    }

    public void ResetINFO()
    {
        // Without an item and its data nothing is refreshed, and every helper below dereferences
        // a_vItemData without its own check.
        if( null == m_vItem || null == m_vItem.a_vItemData )
            return;

        ResetItemINFO();
        ResetResources();
        if( m_vMineralInfo && m_vMineralInfo.GetComponent<TM_MineralInfoCtrl>())
        {
            m_vMineralInfo.GetComponent<TM_MineralInfoCtrl>().ResetINFO();
        }
        ResetInfoTextSet();
        ResetInfoValueSet();
        ResetInfoAfterValueSet();
    }

    protected void ResetItemINFO()
    {
        //이름
        ResetLocalizeKEY(m_vItemName, m_vItem.a_vItemData.a_strNameKey);

        //아이템UI
        if( m_vItemUI && m_vItemUI.GetComponent<TM_ItemCtrl>())
        {
            m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM( m_vItem, TM_InventoryIconType.big );
        }

        //속성
        if (m_vItemElementName)
        {
            m_vItemElementName.text = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.a_vItemData.a_eElementType))
                + " " + Localization.Get("text_key_ui_element");

            Color Tempcolor = TM_ItemCtrl.GetElementTypeColor(m_vItem.a_vItemData.a_eElementType);
            m_vItemElementName.color = new Color(Tempcolor.r, Tempcolor.g, Tempcolor.b, 1f);
        }
    }

    protected void ResetResources()
    {
        // Uses the row for the item's kind at its current reinforce level, the same row that
        // IsLowGold reads.
        TM_ItemReinforceData vTable = TM_ItemReinforceData.GetData(m_vItem.a_vItemData.a_eKind, m_vItem.a_iReinforce);

        for( int i = 0; i < (int)TM_NeedTextType.count; ++i ) 
        {
            //NEED
            if( GetRequireResource((TM_NeedTextType)i) )
            {
                string Buffer = string.Empty;
                switch( (TM_NeedTextType)i )
                {
                    case TM_NeedTextType.gold:              //골드
                        // Gold cost is scaled by the item's cost rate and truncated, for example
                        // 1000 * 1.25 gives 1250 and 999 * 1.5 = 1498.5 gives 1498.
                        Buffer = InsertComma(((int)(vTable.a_iGoldCost * m_vItem.a_vItemData.a_fCostRate)).ToString()); 
                        break;

                    case TM_NeedTextType.cash:              //캐쉬 강화석
                        Buffer = InsertComma(vTable.a_iCashCost.ToString());

                        // A zero cash cost hides both the label and the cash icon instead of
                        // showing 0.
                        GetRequireResource((TM_NeedTextType)i).gameObject.SetActive( (vTable.a_iCashCost > 0) ? true : false);
                        if( m_vCashImage )
                        {
                            m_vCashImage.gameObject.SetActive((vTable.a_iCashCost > 0) ? true : false);    
                        }
                        break;

                    case TM_NeedTextType.elementalhalcon:   
                        // Mineral and halcon requirements carry a leading slash, unlike gold and
                        // cash.
                        Buffer = "/" + InsertComma(vTable.a_iElementHalcon.ToString()); 
                        break;

                    case TM_NeedTextType.magicstone:        
                        Buffer = "/" + InsertComma(vTable.a_iMagicStone.ToString());    
                        break;

                    case TM_NeedTextType.orichalcon:        
                        Buffer = "/" + InsertComma(vTable.a_iOrichalcon.ToString());  
                        break;

                    case TM_NeedTextType.mithril:           
                        Buffer = "/" + InsertComma(vTable.a_iMithril.ToString());    
                        break;

                    case TM_NeedTextType.thorium:           
                        Buffer = "/" + InsertComma(vTable.a_iThorium.ToString());    
                        break;
                }

                GetRequireResource((TM_NeedTextType)i).text = Buffer;
            }
            //

            //HAS
            if (GetResource((TM_NeedTextType)i))
            {
                // Gold and cash have no case below, so their owned labels show 0 in white.
                int iValue = 0 ;
                bool bIsShortage = false;

                switch ((TM_NeedTextType)i)
                {
                    case TM_NeedTextType.elementalhalcon:
                        // Element halcon is counted for the item's own element, matching the icon
                        // set after the loop.
                        iValue = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetElementalHalcon(m_vItem.a_vItemData.a_eElementType);
                        bIsShortage = (iValue < vTable.a_iElementHalcon) ? true : false;
                        break;
                    case TM_NeedTextType.magicstone:
                        iValue = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetMineral(TM_MineralType.magicstone);
                        bIsShortage = (iValue < vTable.a_iMagicStone) ? true : false;
                        break;
                    case TM_NeedTextType.orichalcon:
                        iValue = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetMineral(TM_MineralType.orichalcon);
                        bIsShortage = (iValue < vTable.a_iOrichalcon) ? true : false;
                        break;
                    case TM_NeedTextType.mithril:
                        iValue = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetMineral(TM_MineralType.mithril);
                        bIsShortage = (iValue < vTable.a_iMithril) ? true : false;
                        break;
                    case TM_NeedTextType.thorium:
                        iValue = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetMineral(TM_MineralType.thorium);
                        bIsShortage = (iValue < vTable.a_iThorium) ? true : false;
                        break;

                }
                //별도 처리
                GetResource((TM_NeedTextType)i).text = InsertComma(iValue.ToString());
                // Red marks a shortage. IsLowResource detects shortages only through this colour,
                // so its answer is current only after ResetResources has run.
                GetResource((TM_NeedTextType)i).color = (bIsShortage) ? Color.red : Color.white;
            }
        }
        //속성 석
        if (m_vRequireHalconIcon)
        {
            m_vRequireHalconIcon.spriteName = GetElementIMGName(m_vItem.a_vItemData.a_eElementType);
        }
    }

    protected void ResetInfoTextSet()
    {
        for( int i = (int)TM_InfoTextType.stat1; i <= (int)TM_InfoTextType.stat3; ++i ) 
        {
            if( GetInfoTextSet((TM_InfoTextType)i) != null )
            {
                // Row i shows used stat i. Rows beyond the length of the stat list are hidden, so
                // an item with fewer than three stats leaves no stale text.
                int iIndex = i - (int)TM_InfoTextType.stat1;
                if( m_vItem.a_vItemData.a_vUseSTATs.Length > iIndex )
                {
                   GetInfoTextSet((TM_InfoTextType)i).SetActive(true);
                   ResetLocalizeKEY( GetInfoTextSet((TM_InfoTextType)i).GetComponent<UILocalize>(), TM_FormulaData.GetStatTypename( m_vItem.a_vItemData.a_vUseSTATs[iIndex] ));
                }
                else
                {
                    GetInfoTextSet((TM_InfoTextType)i).SetActive(false);
                }
            }
        }

        //속성
        if (GetInfoTextSet(TM_InfoTextType.elemental))
        {
            // The element text comes from the gear item's GetElementType, while the element label
            // in ResetItemINFO uses the item data's element type.
            string ElementalType = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.GetElementType()));

            bool bIsArmor = false;
            // Equipment parts from armor through shoes in enum order count as armor and get the
            // defence heading; every other part gets the attack heading.
            if (m_vItem.a_vItemData.a_eEquipPartID >= TM_EquipPart.armor && m_vItem.a_vItemData.a_eEquipPartID <= TM_EquipPart.shoes)
                bIsArmor = true;

            string AttribColumn = (bIsArmor) ? Localization.Get("text_key_ui_inven_def") : Localization.Get("text_key_ui_inven_attack");

            GetInfoTextSet(TM_InfoTextType.elemental).GetComponent<UILabel>().text = ElementalType + " " + AttribColumn; 
        }

        //추가 옵션은 초기화 끄기
        for( int i = (int)TM_InfoTextType.option1; i <= (int)TM_InfoTextType.option4; ++i ) 
        {
            // Option rows are never filled by this panel, so they are switched off on each
            // refresh.
            if( GetInfoTextSet((TM_InfoTextType)i) != null )
            {
                GetInfoTextSet((TM_InfoTextType)i).SetActive(false);
            }
        }
    }

    protected void ResetInfoValueSet()
    {
        for( int i = (int)TM_InfoTextType.stat1; i <= (int)TM_InfoTextType.stat3; ++i ) 
         {
            if( GetInfoValueSet((TM_InfoTextType)i) != null )
            {
                int iIndex = i - (int)TM_InfoTextType.stat1;
                if( m_vItem.a_vItemData.a_vUseSTATs.Length > iIndex )
                {
                    GetInfoValueSet((TM_InfoTextType)i).SetActive(true);
                    // The current value is read from the item's own stats for the same stat type
                    // named in ResetInfoTextSet.
                    int iValue = m_vItem.GetSTAT( m_vItem.a_vItemData.a_vUseSTATs[iIndex] );
                    GetInfoValueSet((TM_InfoTextType)i).GetComponent<UILabel>().text = InsertComma(iValue.ToString());    
                }
                else
                {
                    GetInfoValueSet((TM_InfoTextType)i).SetActive(false);
                }
            }
        }

        //속성
        if (GetInfoValueSet(TM_InfoTextType.elemental) 
            && GetInfoValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>())
        {
            // The element value label is always set to 0 here.
            GetInfoValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>().text = "0";
        }


         //추가 옵션은 초기화 끄기
        for( int i = (int)TM_InfoTextType.option1; i <= (int)TM_InfoTextType.option4; ++i ) 
         {
             if( GetInfoValueSet((TM_InfoTextType)i) != null )
             {
                GetInfoValueSet((TM_InfoTextType)i).SetActive(false);
            }
        }
    }

    protected void ResetInfoAfterValueSet()
    {
        for( int i = (int)TM_InfoTextType.stat1; i <= (int)TM_InfoTextType.stat3; ++i ) 
        {
            if( GetInfoAfterValueSet((TM_InfoTextType)i) != null )
            {
                int iIndex = i - (int)TM_InfoTextType.stat1;
                if( m_vItem.a_vItemData.a_vUseSTATs.Length > iIndex )
                {
                    GetInfoAfterValueSet((TM_InfoTextType)i).SetActive(true);
                    // The preview keeps the same grade and upgrade with the reinforce level plus
                    // one; level 5 previews level 6.
                    int iValue = m_vItem.GetItemVirtualSTAT( m_vItem.a_vItemData.a_vUseSTATs[iIndex], 
                        m_vItem.a_eGrade, m_vItem.a_iUpgrade, m_vItem.a_iReinforce + 1);
                    GetInfoAfterValueSet((TM_InfoTextType)i).GetComponent<UILabel>().text = InsertComma(iValue.ToString());
                }
                else
                {
                    GetInfoAfterValueSet((TM_InfoTextType)i).SetActive(false);
                }
            }
        }

        //속성
        if( GetInfoAfterValueSet(TM_InfoTextType.elemental) 
            && GetInfoAfterValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>() )
        {
            GetInfoAfterValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>().text = "0";
        }

                 //추가 옵션은 초기화 끄기
        for( int i = (int)TM_InfoTextType.option1; i <= (int)TM_InfoTextType.option4; ++i ) 
         {
             if( GetInfoAfterValueSet((TM_InfoTextType)i) != null )
             {
                GetInfoAfterValueSet((TM_InfoTextType)i).SetActive(false);
            }
        }
    }

    public void OnItemReinforceStart()
    {
        if (m_vReinforceBtn)
        {
            // The button is activated here and again at the end of OnItemReinforceFinished.
            m_vReinforceBtn.SetActive(true);
        }
        OnItemReinforceFinished();
    }

    protected void OnItemReinforceFinished()
    {
        // Labels are refreshed first, so the panel matches the reinforced item before the result
        // popup opens.
        ResetINFO();

        SetResultPopup();



        // The item icon is reset again after the popup, repeating the call ResetItemINFO already
        // made.
        m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);

        if (m_vReinforceBtn)
        {
            m_vReinforceBtn.SetActive(true);
        }
    }

    protected void SetResultPopup()
    {
        // Rebuilds the item one reinforce level lower, with the same grade, upgrade and data, so 6
        // becomes 5. This treats m_vItem as already carrying the new level.
        TM_GearItem vBeforeItem = new TM_GearItem();
        vBeforeItem.a_eGrade = m_vItem.a_eGrade;
        vBeforeItem.a_iUpgrade = m_vItem.a_iUpgrade;
        vBeforeItem.a_iReinforce = m_vItem.a_iReinforce - 1;
        vBeforeItem.Initialize( m_vItem.a_vItemData );
        vBeforeItem.UpdateSTATs();

        // The result popup opens only when the current UI is the inventory; otherwise nothing is
        // shown.
        TM_InventoryUI vInventory = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
        if( null != vInventory )
        {
            vInventory.OnItemResultPopup( vBeforeItem, m_vItem, true, TM_InventoryUI.TM_PopupDetailType.result );
        }
    }

    public bool IsLowResource()
    {
        // Returns true if any owned label is red. Gold and cash are never painted red, so only the
        // halcon and mineral slots can trigger it.
        for( int i = (int)TM_NeedTextType.gold; i < (int)TM_NeedTextType.count; ++i ) 
        {
            if( GetResource((TM_NeedTextType)i) && GetResource((TM_NeedTextType)i).color == Color.red )
                return true;
        }

        return( false );
    }

    public bool IsLowGold()
    {
        // Uses the same table row and truncated gold formula as ResetResources, but compares
        // against the live account gold rather than any label.
        TM_ItemReinforceData vTable = TM_ItemReinforceData.GetData(m_vItem.a_vItemData.a_eKind, m_vItem.a_iReinforce);

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold < (int)(vTable.a_iGoldCost * m_vItem.a_vItemData.a_fCostRate) )
            return true;

        return false;
    }

    /// <summary>
    /// Maps an element to its stone sprite name. Any element not listed yields an empty name.
    /// </summary>
    protected string GetElementIMGName(TM_ElementType eType)
    {
        string Buffer = string.Empty;

        switch (eType)
        {
            case TM_ElementType.Fire:
                Buffer = "It@Element_Stone_Red";
                break;

            case TM_ElementType.Ice:
                Buffer = "It@Element_Stone_Gray";
                break;

            case TM_ElementType.Thunder:
                Buffer = "It@Element_Stone_Blue";
                break;

            case TM_ElementType.Poison:
                Buffer = "It@Element_Stone_Green";
                break;

            case TM_ElementType.Dark:
                Buffer = "It@Element_Stone_Puple";
                break;
        }

        return Buffer;
    }
}
