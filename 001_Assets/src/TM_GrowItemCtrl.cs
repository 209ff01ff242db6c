/*
 * Drives an item growth screen in which one target gear item absorbs up to
 * TM_ItemDefine.TM_MAX_GROW_LIST_COUNT material items chosen from the inventory tab. Each change
 * to the material list redraws the material slots and rebuilds a preview copy of the target (the
 * virtual item) from scratch. It then adds the materials' EXP plus any guild bonus, levels the
 * preview up, and shows gold and cash cost, EXP bar, level and stat/option deltas against the
 * target. Starting growth plays per-slot fly-in tweens. The last slot's tween calls back into
 * OnItemGrowthTweenFinished, which opens the result popup and resets the list, check marks and
 * buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;			// FOR LIST
using TYPE;

//-----------------------------------------------------------------------------
[AddComponentMenu("TMComponent/Grow Item Ctrl")]
//-----------------------------------------------------------------------------
public class TM_GrowItemCtrl : TM_SimpleComp
{
    /// <summary>
    /// ENUM
    /// </summary>
    
	public enum TM_GrowStatSetType
	{
		/// <summary>
		/// Entries form groups of four in the same order: name, current value, preview value, arrow
		/// image. ResetStatInfo reaches the stat, stat2 and stat3 groups as stat + i*4 and the
		/// option groups as option0 + i*4 + 0..3, so inserting or reordering entries shifts every
		/// group.
		/// </summary>
		level   		= 0,
		levelvalue      = 1,
		leveladd   		= 2,
		leveladdimg     = 3,
		stat 		    = 4,
    	statvalue 	    = 5,
		statadd         = 6,
    	stataddimg      = 7,
		stat2 		    = 8,
    	stat2value 	    = 9,
		stat2add        = 10,
    	stat2addimg     = 11,
		stat3 		    = 12,
    	stat3value      = 13,
		stat3add        = 14,
    	stat3addimg     = 15,
		/// <summary>
		/// Option groups start at 16; with i*4 spacing option1 is 20 and option2 is 24, matching
		/// the offsets added in ResetStatInfo's option loops.
		/// </summary>
		option0 	    = 16,
    	option0value    = 17,
		option0add      = 18,
    	option0addimg   = 19,
    	option1 	    = 20,
    	option1value    = 21,
	option1add      = 22,
        option1addimg   = 23,
    	option2 	    = 24,
    	option2value    = 25,
	    option2add      = 26,
        option2addimg   = 27,
	count
    }
    /// <summary>
    /// SERIALIZE FIELD
    /// </summary>
    
    [SerializeField] protected GameObject			m_vItemUI			= null;				// ITEM UI
	[SerializeField] protected UILocalize			m_vItemName			= null;				// ITEM NAME
	[SerializeField] protected UILabel				m_vItemElement		= null;				// ITEM Element
	[SerializeField] protected GameObject			m_vGrowBtn			= null;				// GROW BUTTON
	[SerializeField] protected GameObject			m_vFastGrowBtn		= null;				// FAST GROW BUTTON
	[SerializeField] protected UILabel				m_vGrowListCount	= null;				// GROW LIST COUNT
	[SerializeField] protected UILabel				m_vRequireGrowGold  = null;				// REQUIRE GROW GOLD
	[SerializeField] protected UILabel				m_vRequireGrowCash  = null;				// REQUIRE GROW CASH
	/// <summary>
	/// Indexed by TM_GrowStatSetType, so the inspector order must match the enum values.
	/// </summary>
	[SerializeField] protected GameObject[]			m_vGrowStatSet		= null;				// LIST : GROW STAT SET
	/// <summary>
	/// Slot arrays below are indexed by material position in m_vGrowItemList and need at least
	/// TM_MAX_GROW_LIST_COUNT entries, because ResetGrowItemList touches every slot up to that
	/// count.
	/// </summary>
	[SerializeField] protected GameObject[]			m_vGrowSlotSet		= null;				// LIST : GROW SLOT SET
	[SerializeField] protected UISprite[]			m_vGrowSlotBG		= null;				// LIST : GROW SLOT BG
	[SerializeField] protected UISprite[]			m_vGrowSlotICON		= null;				// LIST : GROW SLOT ICON
	[SerializeField] protected GameObject[]			m_vGrowTweenBGSet	= null;				// LIST : GROW TWEEN BG SET
	[SerializeField] protected GameObject[]			m_vGrowTweenICONSet	= null;				// LIST : GROW TWEEN ICON SET
	[SerializeField] protected GameObject[]			m_vGrowItemSet		= null;				// LIST : GROW ITEM SET
	[SerializeField] protected UILabel[]			m_vGrowItemUpgrade  = null;				// LIST : GROW ITEM UPGRADE
	[SerializeField] protected UIProgressBar		m_vItemEXP			= null;				// ITEM EXP
	[SerializeField] protected UISprite				m_vSliderSprite     = null;				// SLIDER SPRITE
	[SerializeField] protected Color32				m_vSliderColor      = default(Color32);	// SLIDER COLOR
	[SerializeField] protected UILabel				m_vItemEXPText      = null;				// ITEM EXP TEXT
	[SerializeField] protected UILabel				m_vItemLVText       = null;				// ITEM LV TEXT
	/// <summary>
	/// The auto-register arrays are indexed by TM_ItemGradeType, one entry per grade.
	/// </summary>
	[SerializeField] protected GameObject[]			m_vPopupAutoRegCheckBox = null;		// POPUP AUTO REG CHECKBOX
	[SerializeField] protected UISprite[]			m_vPopupAutoRegCheckMark = null;			// POPUP AUTO REG CHECKMARK
	[SerializeField] protected UILabel[]			m_vPopupAutoRegCheckLabel = null;			// POPUP AUTO REG CHECKLABEL
	[SerializeField] protected GameObject[]			m_vPopupAutoRegGradeObj = null;			// POPUP AUTO REG GRADE OBJ
	[SerializeField] protected TM_ColorCtrl[]		m_vOptionColor = null;					// OPTION COLOR
	/// <summary>
	/// Indexed by the position of a stat in a_vUseSTATs, not by grade or slot.
	/// </summary>
	[SerializeField] protected GameObject[]			m_vLock = null;					// LOCK
	[SerializeField] protected UILabel				m_vGuildBonusLabel = null;				// GUILD BONUS LABEL
	[SerializeField] protected UILabel				m_vGradeSortingLabel = null;				// SELECT UPGRADE SORTING LABEL
    
    /// <summary>
    /// PROTECTED VAIABLE
    /// </summary>
    private List<TM_ItemCtrl>      		        m_vGrowItemList     = new List<TM_ItemCtrl>();
    /// <summary>
    /// Materials currently chosen, in slot order. Entries are marked with
    /// SetMaterialSetEnabled(true) while they are in the list.
    /// </summary>
    protected TM_GearItem						m_vItem				= null;				// TARGET ITEM
    /// <summary>
    /// Preview of the target after absorbing the current materials. It is rebuilt from m_vItem on
    /// every list change so EXP is never added twice.
    /// </summary>
    protected TM_GearItem						m_vVirtualItem		= null;				// VIRTUAL ITEM
    /// <summary>
    /// Snapshot of the target's grade, upgrade, reinforce and transcendence taken when the target
    /// is set. It is passed to the result popup as the "before" item.
    /// </summary>
    protected TM_GearItem						m_vResultOriginItem = null;			// RESULT ORIGIN ITEM
    
    /// <summary>
    /// PRIVATE VAIABLE
    /// </summary>
    private int									m_iRequireGrowGold  = 0;				// REQUIRE GROW GOLD
	private int									m_iRequireGrowCash  = 0;				// REQUIRE GROW CASH
	/// <summary>
	/// Attached to the last slot's icon tween for one growth run and removed again when that run
	/// finishes.
	/// </summary>
	private EventDelegate						eventTweenFinished  = null;
	/// <summary>
	/// Cleared by OnItemGrowthTweenFinished once a growth run ends.
	/// </summary>
	private bool								m_bFastGrowth = false;
    
    /// <summary>
    /// AWAKE
    /// </summary>
    protected override void	Awake()
	{
        //----------------------------------------------
		base.Awake();
        //----------------------------------------------
		eventTweenFinished = new EventDelegate(this, "OnItemGrowthTweenFinished");
     	//----------------------------------------------
		ResetSekectUpgradeSortingLabel();

		// Tints each grade's auto-register label with that grade's color, one label per
		// TM_ItemGradeType value below count.
		for(int index = 0; index < (int)TM_ItemGradeType.count; ++index)
		{
			GetAutoRegistCheckLabelList((TM_ItemGradeType)index).color = TM_ItemCtrl.GetGradeColor((TM_ItemGradeType)index);
		}
	}

   	/// <summary>
	/// GET GROW STATSET
	/// </summary>
    protected virtual GameObject					GetGrowStatSet(TM_GrowStatSetType eType)				{ return m_vGrowStatSet != null && (int)eType < m_vGrowStatSet.Length ? m_vGrowStatSet[(int)eType] : null; }
    /// <summary>
    /// Each getter returns null when the array is unassigned or the index is at or past its length,
    /// instead of throwing.
    /// </summary>
    protected virtual GameObject					GetGrowSlotSet(int iSlotIndex)				{ return m_vGrowSlotSet != null && iSlotIndex < m_vGrowSlotSet.Length ? m_vGrowSlotSet[iSlotIndex] : null; }
    protected virtual UISprite						GetGrowSlotBG(int iSlotIndex)				{ return m_vGrowSlotBG != null && iSlotIndex < m_vGrowSlotBG.Length ? m_vGrowSlotBG[iSlotIndex] : null; }
    protected virtual UISprite						GetGrowSlotICON(int iSlotIndex)				{ return m_vGrowSlotICON != null && iSlotIndex < m_vGrowSlotICON.Length ? m_vGrowSlotICON[iSlotIndex] : null; }
    protected virtual GameObject					GetGrowTweenBGSet(int iSlotIndex)				{ return m_vGrowTweenBGSet != null && iSlotIndex < m_vGrowTweenBGSet.Length ? m_vGrowTweenBGSet[iSlotIndex] : null; }
    protected virtual GameObject					GetGrowTweenICONSet(int iSlotIndex)				{ return m_vGrowTweenICONSet != null && iSlotIndex < m_vGrowTweenICONSet.Length ? m_vGrowTweenICONSet[iSlotIndex] : null; }
    protected virtual GameObject					GetGrowItemSet(int iSlotIndex)				{ return m_vGrowItemSet != null && iSlotIndex < m_vGrowItemSet.Length ? m_vGrowItemSet[iSlotIndex] : null; }
    protected virtual UILabel					    GetGrowItemUpgrade(int iSlotIndex)			{ return m_vGrowItemUpgrade != null && iSlotIndex < m_vGrowItemUpgrade.Length ? m_vGrowItemUpgrade[iSlotIndex] : null; }
	protected virtual GameObject					GetAutoRegistCheckBoxList(TM_ItemGradeType eType)	{ return m_vPopupAutoRegCheckBox != null && (int)eType < m_vPopupAutoRegCheckBox.Length ? m_vPopupAutoRegCheckBox[(int)eType] : null; }
	protected virtual UISprite						GetAutoRegistCheckMarkList(TM_ItemGradeType eType)	{ return m_vPopupAutoRegCheckMark != null && (int)eType < m_vPopupAutoRegCheckMark.Length ? m_vPopupAutoRegCheckMark[(int)eType] : null; }
	protected virtual UILabel						GetAutoRegistCheckLabelList(TM_ItemGradeType eType)	{ return m_vPopupAutoRegCheckLabel != null && (int)eType < m_vPopupAutoRegCheckLabel.Length ? m_vPopupAutoRegCheckLabel[(int)eType] : null; }
	/// <summary>
	/// Falls back to white when no TM_ColorCtrl exists for the rating index.
	/// </summary>
	protected virtual Color						GetItemOptionRateColor(int iIndex)				{ return m_vOptionColor != null && iIndex < m_vOptionColor.Length ? m_vOptionColor[iIndex].a_vColor : Color.white; }


    /// <summary>
    /// RESET ITEM
    /// </summary>
    protected void ResetINFO(TM_GearItem vITEM)
	{
        //-----------------------------------------------------
		if(vITEM == null || vITEM.a_vItemData == null)	return;
        //-----------------------------------------------------
		m_vItem = vITEM;
        //-----------------------------------------------------
		CreateVirtualITEM(vITEM);
		// Built from the same source before any material is applied, so it holds the pre-growth
		// values that the result popup compares against.
		CreateOriginITEM(vITEM);
        //-----------------------------------------------------
		ResetLocalizeKEY(m_vItemName, vITEM.a_vItemData.a_strNameKey);
        //-----------------------------------------------------
        if( (bool)m_vItemUI && (bool)m_vItemUI.GetComponent<TM_ItemCtrl>())
		{
            // Redraws the big icon for the new target. The grow list is cleared only at the end of
            // this method, and neither the slots nor the preview are redrawn here;
            // ResetGrowItemList does that.
            m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
		}
        //-----------------------------------------------------
        if( (bool)m_vItemElement)
		{
			// Element name and the element suffix come from two localization keys joined by a
			// space.
			m_vItemElement.text = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.a_vItemData.a_eElementType)) + " " + Localization.Get("text_key_ui_element");
			Color elemColor = TM_ItemCtrl.GetElementTypeColor(m_vItem.a_vItemData.a_eElementType);
			// Keeps the element's RGB but forces full opacity.
			m_vItemElement.color = new Color(elemColor.r, elemColor.g, elemColor.b, 1.0f);
		}
		//-----------------------------------------------------
		
        m_vGrowItemList.Clear();
    }
    //-------------------------------------------------------------------------
    protected void CreateVirtualITEM(TM_GearItem vITEM)
	{
		// Copies EXP as well, so material EXP added in GrowItemEXP stacks on top of the target's
		// current progress.
		m_vVirtualItem						= new TM_GearItem();
		m_vVirtualItem.a_lEXP				= vITEM.a_lEXP;
		m_vVirtualItem.a_eGrade				= vITEM.a_eGrade;
		m_vVirtualItem.a_iUpgrade			= vITEM.a_iUpgrade;
		m_vVirtualItem.a_iReinforce			= vITEM.a_iReinforce;
		m_vVirtualItem.a_iTranscendence		= vITEM.a_iTranscendence;
		m_vVirtualItem.a_dicItemOptions		= vITEM.a_dicItemOptions;
		// Initialize runs after the copied fields are set, with the same item data as the target.
		m_vVirtualItem.Initialize(vITEM.a_vItemData);
	}
	protected void CreateOriginITEM(TM_GearItem vITEM)
	{
		// Unlike the virtual copy, EXP is not copied here; only level-related fields feed the
		// "before" stats.
		m_vResultOriginItem						= new TM_GearItem ();
		m_vResultOriginItem.a_eGrade				= vITEM.a_eGrade;
		m_vResultOriginItem.a_iUpgrade			= vITEM.a_iUpgrade;
		m_vResultOriginItem.a_iReinforce			= vITEM.a_iReinforce;
		m_vResultOriginItem.a_iTranscendence		= vITEM.a_iTranscendence;
		m_vResultOriginItem.a_dicItemOptions		= vITEM.a_dicItemOptions;
		m_vResultOriginItem.Initialize (vITEM.a_vItemData);
		// Stats are computed once now, so the snapshot reflects the target before growth.
		m_vResultOriginItem.UpdateSTATs();
	}
    //-------------------------------------------------------------------------
    public void OnItemGrowthStart()
    {
		// Hides the grow button (and always the fast button) until the tweens finish.
		GrowButtonEnable(false);
		//-------------------------------------
		for (int i = 0; i < m_vGrowItemList.Count; ++i)
		{
			// Slots beyond the list count are left untouched; only filled slots animate.
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().enabled = true;	
			GetGrowItemSet(i).SetActive(false);	

			// Moves the icon onto the target item's world position to read that spot in the icon's
			// local space. It then puts the icon back at local zero, so the tween flies from its
			// slot origin to the target.
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().transform.position = m_vItemUI.transform.position;	
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().to = GetGrowTweenICONSet(i).GetComponent<TweenPosition>().transform.localPosition;
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().transform.localPosition = new Vector3(0, 0, 0);
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().from = GetGrowTweenICONSet(i).GetComponent<TweenPosition>().transform.localPosition;

			// Scale and alpha tweens run alongside the position tween with whatever ranges are set
			// on the objects.
			GetGrowTweenICONSet(i).GetComponent<TweenScale>().enabled = true;		
			GetGrowTweenICONSet(i).GetComponent<TweenAlpha>().enabled = true;	

			// The background tween gets the same from/to setup as the icon so both arrive
			// together.
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().enabled = true;	
            GetGrowTweenBGSet(i).GetComponent<TweenPosition>().transform.position = m_vItemUI.transform.position;
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().to = GetGrowTweenBGSet(i).GetComponent<TweenPosition>().transform.localPosition;
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().transform.localPosition = new Vector3(0, 0, 0);
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().from = GetGrowTweenBGSet(i).GetComponent<TweenPosition>().transform.localPosition;

			GetGrowTweenBGSet(i).GetComponent<TweenScale>().enabled = true;		
			GetGrowTweenBGSet(i).GetComponent<TweenAlpha>().enabled = true;	

			// Only the last slot's icon reports completion, so the finish handler runs once per
			// growth. With an empty list no tween gets the callback.
			if (i == (m_vGrowItemList.Count - 1))
				GetGrowTweenICONSet(i).GetComponent<TweenPosition>().AddOnFinished(eventTweenFinished);
		}		
    }
	
	//-------------------------------------------------------------------------
	protected void OnItemGrowthTweenFinished()
    {
		// Puts every slot back to its resting state: tweens rewound and disabled, slot object
		// shown, icon and background hidden until the list is redrawn.
		for (int i = 0; i < m_vGrowItemList.Count; ++i)
		{
			GetGrowItemSet(i).SetActive(true);	

			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().ResetToBeginning();
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().enabled = false;
			GetGrowTweenICONSet(i).GetComponent<TweenScale>().ResetToBeginning();
			GetGrowTweenICONSet(i).GetComponent<TweenScale>().enabled = false;
			GetGrowTweenICONSet(i).GetComponent<TweenAlpha>().ResetToBeginning();					
			GetGrowTweenICONSet(i).GetComponent<TweenAlpha>().enabled = false;		
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().ResetToBeginning();
			GetGrowTweenBGSet(i).GetComponent<TweenPosition>().enabled = false;
			GetGrowTweenBGSet(i).GetComponent<TweenScale>().ResetToBeginning();
			GetGrowTweenBGSet(i).GetComponent<TweenScale>().enabled = false;
			GetGrowTweenBGSet(i).GetComponent<TweenAlpha>().ResetToBeginning();					
			GetGrowTweenBGSet(i).GetComponent<TweenAlpha>().enabled = false;		

			// Removing the delegate stops it from being added a second time on the next run and
			// firing twice.
			GetGrowTweenICONSet(i).GetComponent<TweenPosition>().RemoveOnFinished(eventTweenFinished);

			GetGrowSlotICON(i).gameObject.SetActive(false);	
			GetGrowSlotBG(i).gameObject.SetActive(false);	
		}
				
		// Opens the popup before the list and preview are reset, so it compares the snapshot with
		// the target as it stands now.
		SetResultPopup();
		m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
		m_bFastGrowth = false;
		m_vGrowItemList.Clear();
		// Redraws the now-empty slots and rebuilds the preview from m_vItem with no materials.
		ResetGrowItemList();
		// Every auto-register grade box is shown unchecked after a run.
		EnableAllAutoRegMark(false);
		// Re-enables the grow button last, after all state is reset.
		GrowButtonEnable(true);
	}

	/// <summary>
	/// 합성 결과 팝업 보이게 하기
	/// </summary>
    //-------------------------------------------------------------------------
    protected void SetResultPopup()
	{
		// Does nothing when the active UI is not the inventory screen.
		TM_InventoryUI inventroyUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if(inventroyUI != null)
			inventroyUI.OnItemResultPopup(m_vResultOriginItem, m_vItem, true, TM_InventoryUI.TM_PopupDetailType.result);
    }

    //-------------------------------------------------------------------------
	public void EnableAllAutoRegMark(bool bEnable)
	{
		for(int i = 0; i < (int)TM_ItemGradeType.count; ++i)
		{
			// Each grade below TM_ItemGradeType.count needs a check mark, or this throws on the
			// missing one.
			GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.SetActive(bEnable);
		}
	}
    //-------------------------------------------------------------------------
	protected void OnAutoRegCheckBoxClick(GameObject val)
	{
		// Material candidates come from the inventory tab, so the handler quits when another UI is
		// active.
		TM_InventoryUI tmUI						= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if(tmUI == null)
			return;
		
		// count is used as a "no box matched" sentinel.
		TM_ItemGradeType eSetItemGrade			= TM_ItemGradeType.count;
		
		bool bCheck = false;

		for(int i = 0; i < (int)TM_ItemGradeType.count; i++)
		{
			if(GetAutoRegistCheckBoxList((TM_ItemGradeType)i) == val)
			{
				eSetItemGrade = (TM_ItemGradeType)i;
				// bCheck holds the state before this click; the mark is then flipped. For example,
				// unchecked means bCheck false and the grade's items get added below.
				bCheck = GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.activeSelf;
				GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.SetActive(bCheck ? false : true);

			}
		}
		
		// A clicked object that matches no grade's checkbox leaves everything unchanged.
		if(eSetItemGrade == TM_ItemGradeType.count)
			return;

		List<TM_ItemCtrl> items					= new List<TM_ItemCtrl>();
		for(int i = 0; i < tmUI.a_vTabItemList.Count; i++)
		{
			TM_ItemCtrl uiItem					= (TM_ItemCtrl)tmUI.a_vTabItemList[i];
			
			if(uiItem == null)				continue;
			// Only items whose grade equals the clicked grade are collected, in tab order.
			if(eSetItemGrade != uiItem.a_vItem.a_eGrade)	continue;
			
			items.Add(uiItem);
		}

		// Without the one-level preference the order is reversed, so items are taken from the
		// other end of the tab list.
		if (!TM_ResMGR.a_inst.a_bSelectUpgradeOneLevel)
			items.Reverse ();

		for (int i = 0; i < items.Count; ++i)
		{
			TM_ItemCtrl uiItem					= (TM_ItemCtrl)items[i];
			
			if (uiItem == null)				continue;

			TM_GearItem gearItem					= uiItem.a_vItem as TM_GearItem;
			
			if(gearItem == null)				continue;
			
			// Checking adds items of the grade until the list is full or the preview reaches the
			// target's max upgrade. The preview is rebuilt by ResetGrowItemList after each add, so
			// the upgrade check sees the running total.
			if (bCheck == false)
			{
				// Once enough EXP is queued to max the item, the remaining items of this grade are
				// skipped rather than added.
				if(m_vVirtualItem.a_iUpgrade >= m_vItem.a_iMaxUpgrade)	continue;
			
				// Items already marked as material, for example through another grade box, are not
				// added twice.
				if(m_vGrowItemList.Count < TM_ItemDefine.TM_MAX_GROW_LIST_COUNT && uiItem.GetMaterialSetEnabled() == false && eSetItemGrade == gearItem.a_eGrade)
				{
					uiItem.SetMaterialSetEnabled(true);
					m_vGrowItemList.Add(uiItem);
					//-----------------------------------------
					ResetGrowItemList();
				}
			}
			else
			{
				// Unchecking removes only marked items of this grade and leaves other grades'
				// picks in place.
				if (uiItem.GetMaterialSetEnabled () == true && eSetItemGrade == gearItem.a_eGrade) 
				{
					uiItem.SetMaterialSetEnabled (false);
					m_vGrowItemList.Remove (uiItem);
					//-----------------------------------------
					ResetGrowItemList ();
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public void ResetSelectOneLevel()
	{
		// Flips and saves the pick-order preference, then reselects materials under the new order.
		TM_ResMGR.a_inst.a_bSelectUpgradeOneLevel = !TM_ResMGR.a_inst.a_bSelectUpgradeOneLevel;
		TM_ResMGR.a_inst.SaveSelectUpgradeOneLevel ();
		ResetSekectUpgradeSortingLabel ();

		// Drops every current material first so reselection starts from an empty list.
		ResetMaterialItem ();

		// Starts at count - 2, so the grade at index count - 1 is never reselected here, and walks
		// from higher to lower index.
		for (int i = (int)TM_ItemGradeType.count - 2; i >= 0; --i)
		{
			// For each checked grade the mark is cleared so the click handler reads it as
			// unchecked and adds that grade's items. The mark is then set again. The handler only
			// matches if m_vPopupAutoRegGradeObj[i] is that grade's checkbox object; otherwise it
			// returns early and only the mark is restored.
			if(GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.activeSelf)
			{
				GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.SetActive(false);
				OnAutoRegCheckBoxClick (m_vPopupAutoRegGradeObj[i]);
				GetAutoRegistCheckMarkList((TM_ItemGradeType)i).gameObject.SetActive(true);
			}
		}
	}

	//-------------------------------------------------------------------------
	protected void ResetSekectUpgradeSortingLabel()
	{
		// Needs m_vGradeSortingLabel assigned. The label must carry a UILocalize, or its text is
		// left as it is.
		var localizeLabel = m_vGradeSortingLabel.GetComponent<UILocalize> ();

		if (localizeLabel == null)
			return;

		// The key names the order in which auto-register picks items: the "top" key when the
		// preference is on, the "low" key when it is off.
		ResetLocalizeKEY (localizeLabel, TM_ResMGR.a_inst.a_bSelectUpgradeOneLevel ? "text_key_ui_select_top_level" : "text_key_ui_select_low_level");
	}

	//-------------------------------------------------------------------------
	protected void ResetMaterialItem()
	{
		// Releases every material marked in the current inventory tab. The list is redrawn after
		// each removal.
		TM_InventoryUI tmUI						= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if(tmUI == null)
			return;

		for(int i = 0; i < tmUI.a_vTabItemList.Count; i++)
		{
			TM_ItemCtrl uiItem					= (TM_ItemCtrl)tmUI.a_vTabItemList[i];

			if(uiItem == null)				continue;

			TM_GearItem gearItem					= uiItem.a_vItem as TM_GearItem;

			if(gearItem == null)				continue;

			if(uiItem.GetMaterialSetEnabled())
			{
				uiItem.SetMaterialSetEnabled(false);
				// Remove is a no-op for a marked item that is not in this list.
				m_vGrowItemList.Remove(uiItem);
				//-----------------------------------------
				ResetGrowItemList();
			}
		}
	}

	//-------------------------------------------------------------------------
    public void ResetGrowItemList()
    {
        // Hides all slots up to the max first, so slots left over from a longer list disappear.
        for (int i = 0; i < TM_ItemDefine.TM_MAX_GROW_LIST_COUNT; ++i)
		{
			GetGrowSlotSet(i).SetActive(false);	
			GetGrowSlotICON(i).gameObject.SetActive(false);	
			GetGrowSlotBG(i).gameObject.SetActive(false);	
		}
        
		for (int i = 0; i < m_vGrowItemList.Count; ++i)
		{
			GetGrowSlotSet(i).SetActive(true);	
			GetGrowSlotICON(i).gameObject.SetActive(true);	
			// Icons are copied only when the material has one; otherwise the slot keeps its
			// previous atlas and sprite.
			if (m_vGrowItemList[i].a_vItemIcon) {
				GetGrowSlotICON (i).atlas = m_vGrowItemList [i].a_vItemIcon.atlas;
				GetGrowSlotICON (i).spriteName = m_vGrowItemList [i].a_vItemIcon.spriteName;
			}
			GetGrowSlotBG(i).gameObject.SetActive(true);	
			// Slot background takes the material's grade color, and the label shows its upgrade
			// level.
			GetGrowSlotBG(i).color = TM_ItemCtrl.GetGradeColor(m_vGrowItemList[i].a_vItem.a_eGrade);
			GetGrowItemUpgrade(i).text = m_vGrowItemList[i].a_vItem.a_iUpgrade.ToString();
		}

		for (int i = 0; i < m_vGrowItemList.Count; ++i)
		{
			// Every slot is placed relative to slot 0's x position, with spacing equal to slot 0's
			// width.
			float first = GetGrowSlotSet(0).transform.localPosition.x;
			float distance = GetGrowSlotSet(0).GetComponent<UIWidget>().localSize.x;

			int listMax = m_vGrowItemList.Count - 1;							//비교할 아이템의 총 개수
			// With more than five materials the spacing shrinks so the row still spans four
			// widths. For example, width 100 and 9 items gives listMax 8, spacing 100*4/8 = 50,
			// and the last slot at first+400, where the fifth slot would sit with normal spacing.
			if (m_vGrowItemList.Count > 5) {								
				distance = distance * 4 / listMax;
			}



			// Slot i is placed at first + spacing*i; y and z keep the slot's own values.
			float totalDistance = first + (distance * i);

			Vector3 axis = new Vector3(totalDistance
			                           , GetGrowSlotSet (i).transform.localPosition.y
			                           , GetGrowSlotSet (i).transform.localPosition.z);

			GetGrowSlotSet (i).transform.localPosition = axis;
		}

		// Restarts the preview from the unmodified target before adding EXP, so repeated calls do
		// not accumulate.
		CreateVirtualITEM(m_vItem);
		ResetGrowEXP();
		// Shows the fill state as "(count/max)".
		if( (bool)m_vGrowListCount)    m_vGrowListCount.text = "(" +  m_vGrowItemList.Count.ToString() + "/" + TM_ItemDefine.TM_MAX_GROW_LIST_COUNT.ToString() + ")";	
	
	}

    //-------------------------------------------------------------------------
    protected void ResetGrowEXP()
    {
        // Totals cost and EXP over all materials, then hands the EXP with guild bonus to
        // GrowItemEXP.
        if(m_vVirtualItem == null)    return;
        //------------------------------------------------
		long                     lresultEXP				= 0;
		m_iRequireGrowGold                  				= 0;
		m_iRequireGrowCash									= 0;
        //------------------------------------------------
		for (int i = 0; i < m_vGrowItemList.Count; ++i)
		{
			TM_ItemBase iitem = m_vGrowItemList[i].a_vItem;
			
			if(iitem != null)
			{
				// Cost per material uses the grade data of the target (the preview's grade),
				// scaled by the material's cost rate and truncated per material. For example, cost
				// 1000 at rate 1.5 adds 1500 gold.
				TM_ItemGradeData vItemGradeData = TM_ItemGradeData.GetItemGradeData(m_vVirtualItem.a_eGrade);
				m_iRequireGrowGold               			+= (int)(vItemGradeData.a_iLevelupCost * iitem.a_vItemData.a_fCostRate);
				m_iRequireGrowCash           				+= (int)(vItemGradeData.a_iCashLevelupCost * iitem.a_vItemData.a_fCostRate);
				
				// EXP given by a material comes from the level data for its core level. A material
				// with no such data gives 0.
				TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(iitem.GetItemCoreLevel(true));
				long lItemEXP = vCoreLevelData != null ? vCoreLevelData.a_lMatEXP : 0;
				lresultEXP += lItemEXP;
			}
		}
        //------------------------------------------------
		m_vRequireGrowGold.text = InsertComma(m_iRequireGrowGold.ToString());
		m_vRequireGrowCash.text = InsertComma(m_iRequireGrowCash.ToString());
		//-------------------------------------
		long guildBonus = 0;
		float bonusRate = 0f;
		string localizeKey = string.Empty;
		TM_Guild guild = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild;
		Dictionary<TM_GuildSkillKind, TM_GuildSkillData> skillData = TM_GuildChartDataMgr.m_dicGuildSkillDATA;
		if( guild != null)
		{
			TM_GuildSkill[] skillSet = guild.a_vSKILLs;
			// The bonus is applied only when the guild has every skill slot up to
			// TM_GuildSkillIndex.count and the skill chart is loaded.
			if( skillSet != null && skillSet.Length >= (int)(TM_GuildSkillIndex.count) && skillData != null)
			{
				// The target's tab type selects which guild skill applies and which label text is
				// used. Rate = per-level value × skill level, 0 if that skill is null.
				switch (m_vItem.a_vItemData.a_eTabType) 
				{
				case TM_ItemTabType.weapon:
					localizeKey = "text_key_ui_format_guild_bonus_upgrade_01";
					bonusRate = skillSet[(int)TM_GuildSkillIndex.cWeaponBuff] !=null ? skillData[TM_GuildSkillKind.WeaponBuff].a_fPerLevel * skillSet[(int)TM_GuildSkillIndex.cWeaponBuff].a_btLevel : 0f;
					break;
				case TM_ItemTabType.sub_weapon:
					localizeKey = "text_key_ui_format_guild_bonus_upgrade_02";
					bonusRate = skillSet[(int)TM_GuildSkillIndex.cSubWeaponBuff] !=null ? skillData[TM_GuildSkillKind.SubWeaponBuff].a_fPerLevel * skillSet[(int)TM_GuildSkillIndex.cSubWeaponBuff].a_btLevel : 0f;
					break;
				case TM_ItemTabType.armor:
					localizeKey = "text_key_ui_format_guild_bonus_upgrade_03";
					bonusRate = skillSet[(int)TM_GuildSkillIndex.cArmorBuff] !=null ? skillData[TM_GuildSkillKind.ArmorBuff].a_fPerLevel * skillSet[(int)TM_GuildSkillIndex.cArmorBuff].a_btLevel : 0f;
					break;
				case TM_ItemTabType.accessory:
					localizeKey = "text_key_ui_format_guild_bonus_upgrade_04";
					bonusRate = skillSet[(int)TM_GuildSkillIndex.cAccessoryBuff] !=null ? skillData[TM_GuildSkillKind.AccessoryBuff].a_fPerLevel * skillSet[(int)TM_GuildSkillIndex.cAccessoryBuff].a_btLevel : 0f;
					break;
				}
			}
		}
		// Tab types not listed above fall back to key _05 with a rate of 0.
		localizeKey = string.IsNullOrEmpty (localizeKey) ? "text_key_ui_format_guild_bonus_upgrade_05" : localizeKey;
		// The bonus label appears only when some bonus applies. Its number is the rate truncated
		// to an int.
		m_vGuildBonusLabel.gameObject.SetActive (bonusRate > 0f ? true : false);
		ResetFormatKEY (m_vGuildBonusLabel, localizeKey, (int)bonusRate);
		m_vSliderSprite.color = m_vSliderColor;
		//-------------------------------------
		guildBonus = (long)(lresultEXP * bonusRate) / 100; 
		
		GrowItemEXP(lresultEXP + guildBonus);
    }
    
    //-------------------------------------------------------------------------
    protected void GrowItemEXP(long lEXP)
	{
		// The threshold for the preview's current core level is the EXP needed to level up from
		// it.
		TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(m_vVirtualItem.GetItemCoreLevel(false));
		long lCoreTotalEXP					= vCoreLevelData != null ? vCoreLevelData.a_lTotalEXP : 0;

		m_vVirtualItem.a_lEXP				+= lEXP;
		
		// Each pass spends one level's threshold. For example, threshold 1000, stored 300 plus
		// 1500 new makes 1800. One level up leaves 800; if the next threshold is 1200, the loop
		// stops.
		while(lCoreTotalEXP <= m_vVirtualItem.a_lEXP)
		{
			m_vVirtualItem.a_iUpgrade++;
			
			// Upgrade never goes past the max, even while leftover EXP keeps being spent.
			if(m_vVirtualItem.a_iUpgrade >= m_vVirtualItem.a_iMaxUpgrade)	
				m_vVirtualItem.a_iUpgrade  = m_vVirtualItem.a_iMaxUpgrade;
			
			// Subtracts the threshold of the level just passed, then looks up the next level's
			// threshold.
			m_vVirtualItem.a_lEXP			-= vCoreLevelData.a_lTotalEXP;
			vCoreLevelData					= TM_CoreLevelData.GetCoreLevelData(m_vVirtualItem.GetItemCoreLevel(false));
			lCoreTotalEXP					= vCoreLevelData != null ? vCoreLevelData.a_lTotalEXP : 0;
		}

		// At max level, leftover EXP is discarded and the bar switches to MAX.
		if( m_vVirtualItem.a_iUpgrade >= m_vVirtualItem.a_iMaxUpgrade)
		{
			m_vVirtualItem.a_iUpgrade		= m_vVirtualItem.a_iMaxUpgrade;
			m_vVirtualItem.a_lEXP			= 0;
			ResetGrowValue(true);
		}
		else
		{
			ResetGrowValue();
		}
    }
	
	//-------------------------------------------------------------------------
	public void ResetGrowValue(bool bMax = false)
	{
		// Bar fraction is stored EXP over the current level's threshold. For example, 800/1200
		// fills the bar to 0.666 and shows "66%", because the percentage is truncated to an int.
		TM_CoreLevelData vCoreLevelData = TM_CoreLevelData.GetCoreLevelData(m_vVirtualItem.GetItemCoreLevel(false));
		long lCoreTotalEXP = vCoreLevelData != null ? vCoreLevelData.a_lTotalEXP : 0;
	


		m_vItemEXP.value					= (float)m_vVirtualItem.a_lEXP / (float)lCoreTotalEXP;
		m_vItemEXPText.text					= (int)(((float)m_vVirtualItem.a_lEXP / (float)lCoreTotalEXP) * 100) + "%";
		
		// At max the bar is emptied and the text reads MAX in place of the percentage.
		if(bMax)
		{
			m_vItemEXP.value				= 0;
			m_vItemEXPText.text				= "MAX";
		}

		if( (bool)m_vItemLVText)	m_vItemLVText.text = "Lv. " + m_vVirtualItem.a_iUpgrade.ToString();

		// Stat rows are redrawn after every EXP change.
		ResetStatInfo();
	}

	//-------------------------------------------------------------------------
	public void ResetStatInfo()
	{
		// Reads stat slot 0 directly, so the item data must list at least one used stat. These
		// first values are overwritten in the loop below.
		int originStat = m_vItem.GetPureSTAT (m_vItem.a_vItemData.a_vUseSTATs [0]);
		int virtualStat = m_vItem.GetItemVirtualSTAT (m_vItem.a_vItemData.a_vUseSTATs [0], m_vVirtualItem.a_eGrade, m_vVirtualItem.a_iUpgrade, m_vVirtualItem.a_iReinforce);
		
		if( GetGrowStatSet(TM_GrowStatSetType.level) != null && GetGrowStatSet(TM_GrowStatSetType.level).GetComponent<UILocalize>() != null)
		{
			ResetLocalizeKEY (GetGrowStatSet (TM_GrowStatSetType.level).GetComponent<UILocalize> (), "text_key_ui_enhanced_level");
		}

		if(GetGrowStatSet(TM_GrowStatSetType.levelvalue) != null && GetGrowStatSet(TM_GrowStatSetType.levelvalue).GetComponent<UILabel>() != null)
		{
			GetGrowStatSet(TM_GrowStatSetType.levelvalue).GetComponent<UILabel>().text = m_vItem.a_iUpgrade.ToString();
		}

		if( GetGrowStatSet(TM_GrowStatSetType.leveladd) != null && GetGrowStatSet(TM_GrowStatSetType.leveladd).GetComponent<UILabel>() != null)
		{

			GetGrowStatSet(TM_GrowStatSetType.leveladd).GetComponent<UILabel>().text = m_vVirtualItem.a_iUpgrade.ToString();
			// The preview level and its arrow appear only when the previewed upgrade differs from
			// the current one.
			GetGrowStatSet(TM_GrowStatSetType.leveladd).SetActive(m_vItem.a_iUpgrade == m_vVirtualItem.a_iUpgrade ? false : true);

			if( GetGrowStatSet(TM_GrowStatSetType.leveladdimg) != null)
			{
				GetGrowStatSet(TM_GrowStatSetType.leveladdimg).SetActive(m_vItem.a_iUpgrade == m_vVirtualItem.a_iUpgrade ? false : true);	
			}
		}

		// Stat i uses enum group stat + i*4, so at most three used stats have rows (stat, stat2,
		// stat3).
		for (int i = 0; i < m_vItem.a_vItemData.a_vUseSTATs.Length; ++i) 
		{
			originStat = m_vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[i]);
			virtualStat = m_vItem.GetItemVirtualSTAT(m_vItem.a_vItemData.a_vUseSTATs[i], m_vVirtualItem.a_eGrade, m_vVirtualItem.a_iUpgrade, m_vVirtualItem.a_iReinforce);
			// Rows for stats whose target grade has no grade data are left untouched.
			TM_ItemGradeData vItemGradeData = TM_ItemGradeData.GetItemGradeData(m_vItem.a_eGrade);
			
			
			if(vItemGradeData == null)	continue;
			
			int num = i *4;
			// A row is updated only when all four of its objects exist and carry the needed
			// components.
			if( GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)) != null 
			    && GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILocalize>() != null
			    && GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.statvalue + num)) != null
			    && GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.statvalue + num)).GetComponent<UILabel>() != null
			    && GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.statadd + num)) != null
			    && GetGrowStatSet((TM_GrowStatSetType)((int)TM_GrowStatSetType.stataddimg + num)) != null)
			{
				GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).gameObject.SetActive(true);

				// A current value of 0 hides the value label instead of printing 0.
				if( originStat != 0)
				{
					GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.statvalue + num)).SetActive(true);	
					GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.statvalue + num)).GetComponent<UILabel>().text = InsertComma(originStat.ToString());
				}
				else
					GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.statvalue + num)).SetActive(false);

				// Preview number and arrow show only when the preview changes the stat.
				GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.statadd + num)).SetActive(virtualStat == originStat ? false : true);
				GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stataddimg + num)).SetActive(virtualStat == originStat ? false : true);

				ResetLocalizeKEY(GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILocalize>(), TM_FormulaData.GetStatTypename(m_vItem.a_vItemData.a_vUseSTATs[i]));
				// The stat name is dimmed to half alpha when the preview value is 0, and
				// m_vLock[i] is shown for that stat.
				GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILabel>().color = new Color(GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILabel>().color.r,
				                                                                                                                      GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILabel>().color.g, 
				                                                                                                                      GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.stat + num)).GetComponent<UILabel>().color.b, 
				                                                                                                                      virtualStat==0? 0.5f : 1.0f );
				GetGrowStatSet( (TM_GrowStatSetType)((int)TM_GrowStatSetType.statadd + num)).GetComponent<UILabel>().text = InsertComma(virtualStat.ToString());
				m_vLock[i].SetActive(virtualStat == 0 ? true : false);
			}
		}
		
		m_vRequireGrowGold.text = InsertComma(m_iRequireGrowGold.ToString());
		
		// Items without options skip the whole option section, and the option rows keep whatever
		// they showed before.
		if( m_vItem.a_dicItemOptions.Count == 0)	return;
		
		int index = (int)TM_GrowStatSetType.option0;

		for(int i = 0; i < TM_ItemDefine.TM_MAX_OPTION_COUNT; ++i)
		{	
			// Shows one option group per option the target has and hides the remaining groups up
			// to TM_MAX_OPTION_COUNT.
			if(GetGrowStatSet((TM_GrowStatSetType)(index)) != null)		GetGrowStatSet((TM_GrowStatSetType)(index)).gameObject.SetActive(i < m_vItem.a_dicItemOptions.Count ? true : false);		
			index += 4;
		}	
		
		index = (int)TM_GrowStatSetType.option0;
		
		// Both items' stats are refreshed before option values are read.
		m_vItem.UpdateSTATs();
		m_vResultOriginItem.UpdateSTATs();

		List<int> originStats = new List<int>();
		
		// First pass: option name with rating text and rating color, plus the current value in
		// group +1. Values are collected into originStats in enumeration order.
		foreach(TM_ItemOptionBase iitemOption in m_vItem.a_dicItemOptions.Values)
		{
			if (iitemOption == null) continue;
			
			string text					= Localization.Get(TM_FormulaData.GetStatTypename(iitemOption.a_vItemOptionData.a_eStatType));
			string optionRate			= TM_FormulaData.GetOptionRATEtoSTR(m_vItem.a_dicItemOptions[iitemOption.a_vItemOptionData.a_eStatType].a_fOptionRating);
			Color optionRateColor		= GetItemOptionRateColor(TM_FormulaData.GetOptionRATEtoINDEX(m_vItem.a_dicItemOptions[iitemOption.a_vItemOptionData.a_eStatType].a_fOptionRating));
			
			if( GetGrowStatSet((TM_GrowStatSetType)index) != null)	
			{
				ResetFormatKEY(GetGrowStatSet((TM_GrowStatSetType)index).GetComponent<UILabel>(), "text_key_ui_format_itemrating", text, optionRate);
			
				GetGrowStatSet((TM_GrowStatSetType)index).GetComponent<UILabel>().color = optionRateColor;
			}
				
			int stat = iitemOption.GetSTAT(iitemOption.a_vItemOptionData.a_eStatType);

			originStats.Add (stat);

			if( GetGrowStatSet((TM_GrowStatSetType)(index+1)) != null)
			{
				ResetFormatKEY(GetGrowStatSet((TM_GrowStatSetType)(index+1)).GetComponent<UILabel>(), "text_key_ui_format_wealth", stat);
			}
			
			index += 4;
		}
		
		
		
		index = (int)TM_GrowStatSetType.option0;
		int optionCount = 0;

        m_vVirtualItem.UpdateSTATs();

		// Second pass pairs the preview's options with originStats by position. It relies on both
		// dictionaries listing the same options in the same order, and on none of the target's
		// options being null.
		foreach(TM_StatType iType in m_vVirtualItem.a_dicItemOptions.Keys)
        {
			int value					= m_vVirtualItem.a_dicItemOptions[iType].GetSTAT(iType);
	
			if( GetGrowStatSet((TM_GrowStatSetType)(index+2)) != null)
			{
				ResetFormatKEY(GetGrowStatSet((TM_GrowStatSetType)(index+2)).GetComponent<UILabel>(), "text_key_ui_format_wealth", value);
				
				// Preview value and arrow show only when the option value changes and the upgrade
				// level actually differs.
				GetGrowStatSet((TM_GrowStatSetType)(index+2)).SetActive(originStats[optionCount] == value ? false : true);
				if( m_vItem.a_iUpgrade == m_vVirtualItem.a_iUpgrade)	
					GetGrowStatSet((TM_GrowStatSetType)(index+2)).SetActive(false);
			}

			if( GetGrowStatSet((TM_GrowStatSetType)(index+3)) != null)
			{
				GetGrowStatSet((TM_GrowStatSetType)(index+3)).SetActive(originStats[optionCount] == value ? false : true);
				if( m_vItem.a_iUpgrade == m_vVirtualItem.a_iUpgrade)	
					GetGrowStatSet((TM_GrowStatSetType)(index+3)).SetActive(false);
			}
			
			index += 4;
			++optionCount;
		}
		
		//-----------------------------------------------------------------------
		
		index = (int)TM_GrowStatSetType.option0;
		
		// Third pass recomputes the target's stats after the preview was updated and rewrites the
		// +1 current values, so those labels hold m_vItem's values last.
		m_vItem.UpdateSTATs();
		
		foreach(TM_ItemOptionBase iitemOption in m_vItem.a_dicItemOptions.Values)
		{
			if (iitemOption == null) continue;

			int stat = iitemOption.GetSTAT(iitemOption.a_vItemOptionData.a_eStatType);

			if( GetGrowStatSet((TM_GrowStatSetType)(index+1)) != null)
			{
				ResetFormatKEY(GetGrowStatSet((TM_GrowStatSetType)(index+1)).GetComponent<UILabel>(), "text_key_ui_format_wealth", stat);
			}
			
			index += 4;
		}
	}
    
    //-------------------------------------------------------------------------
    protected void GrowButtonEnable(bool bEnable)
	{
        // The grow button follows bEnable, but the fast-grow button is hidden in both cases.
        if( (bool)m_vGrowBtn) 			m_vGrowBtn.SetActive(bEnable);
        if( (bool)m_vFastGrowBtn)		m_vFastGrowBtn.SetActive(false);
	}
	
    //-------------------------------------------------------------------------
	public TM_GearItem		a_vItem
	{
		get            {  return m_vItem;                          }
		// Setting the target runs ResetINFO; a null item or one without item data is ignored and
		// the old target stays.
		set            {  ResetINFO(value);                        }
	}
    //-------------------------------------------------------------------------
    public List<TM_ItemCtrl>    a_vGrowItemList
	{
		// Returns the live list, so callers that change it must call ResetGrowItemList to redraw
		// slots and preview.
		get            {  return m_vGrowItemList;               }
	}
    //-------------------------------------------------------------------------
    public int      a_iRequireGrowGold
    {
        get            {  return m_iRequireGrowGold;           }
        // Overwritten by ResetGrowEXP on the next list change.
        set            {  m_iRequireGrowGold = value;          }
    }
    //-------------------------------------------------------------------------
    public int      a_iRequireGrowCash
    {
        get            {  return m_iRequireGrowCash;           }
        set            {  m_iRequireGrowCash = value;          }
    }
	//-------------------------------------------------------------------------
	public bool     a_bFastGrowth
	{
		get            {  return m_bFastGrowth;           }
		// Cleared at the end of each growth animation.
		set            {  m_bFastGrowth = value;          }
	}
    //-------------------------------------------------------------------------
    public TM_GearItem					a_vVirtualItem
    {
        // Replaced with a new object on every list change, so a held reference goes stale.
        get            {  return m_vVirtualItem;        }
    }
}
