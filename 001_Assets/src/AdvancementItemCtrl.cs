/*
 * Fills a grade-up panel for the gear item in m_vItem, which must be set through a_vItem before
 * ResetINFO is called. ResetINFO sets the name, icon and mineral info, then fills three slot
 * columns: the stat and option names, the current values, and the values after the grade rises by
 * one. It then computes the gold and elemental stone cost and shows it. The "after" column is read
 * from a temporary TM_GearItem that is built at the next grade with the same option dictionary
 * assigned. OnItemAdvancementStart hides the button, shows the result popup, zeroes the cost
 * labels, shows the button again and plays the stone image tweens.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Advancement Item Ctrl")]
public class TM_AdvancementItemCtrl : TM_SimpleComp
{
	/// <summary>
	/// Indexes the three slot arrays. stat1 to stat3 are 1 to 3, so subtracting 1 gives the index
	/// into a_vUseSTATs and into the lock arrays.
	/// </summary>
	public enum TM_InfoTextType
	{
		rarity = 0,
		stat1,
		stat2,
		stat3,
		elemental,
		option1,
		option2,
		option3,
		option4,
		skill,
		skillimg,
		newstat,
		newoption,
		count,
	}
	
	[SerializeField] protected GameObject		m_vItemUI;
	[SerializeField] protected UILocalize		m_vItemName;
	
	[SerializeField] protected GameObject		m_vAdvancementBtn;
	[SerializeField] protected UILabel			m_vRequireElementalStoneInfo;
	[SerializeField] protected UISprite			m_vRequireElementalStoneIMGInfo;
	[SerializeField] protected UILabel			m_vRequireElementalStoneNameInfo;

	[SerializeField] protected UILabel			m_vRequireGold;
	[SerializeField] protected UILabel			m_vRequireElementalStone;
	[SerializeField] protected UISprite			m_vRequireElementalStoneIMG;
	
	[SerializeField] protected GameObject		m_vMineralInfo;
	
	/// <summary>
	/// Parallel slot arrays indexed by TM_InfoTextType; an array shorter than the enum is tolerated
	/// because the accessors below return null past its end.
	/// </summary>
	[SerializeField] protected GameObject[]		m_vInfoTextSet;
	[SerializeField] protected GameObject[]		m_vInfoValueSet;
	[SerializeField] protected GameObject[]		m_vInfoAfterValueSet;
	
	/// <summary>
	/// Colors indexed by the option rating index that TM_FormulaData.GetOptionRATEtoINDEX returns.
	/// </summary>
	[SerializeField] protected TM_ColorCtrl[]	m_vOptionColor;

	/// <summary>
	/// Per-stat markers for indices 0 to 2; each is shown when the matching stat value is zero,
	/// m_vPureLock for the current column and m_vLock for the after column.
	/// </summary>
	[SerializeField] protected GameObject[]		m_vPureLock;
	[SerializeField] protected GameObject[]		m_vLock;
	
	protected TM_GearItem						m_vItem;
	/// <summary>
	/// Only stored and exposed through a_vMatItem; nothing in this class reads it.
	/// </summary>
	protected TM_GearItem						m_vMatItem;
	
	/// <summary>
	/// Set by ResetINFO and exposed read-only; OnItemAdvancementFinished blanks only the labels, so
	/// these keep the last computed cost.
	/// </summary>
	protected int								m_iRequireGold;
	protected int								m_iRequireElementalStone;
	
	/// <summary>
	/// Returns null instead of throwing when the array is missing or shorter than the enum value,
	/// so callers must null-check.
	/// </summary>
	protected virtual GameObject GetInfoTextSet(TM_InfoTextType eType)
	{
		return m_vInfoTextSet != null && (int)eType < m_vInfoTextSet.Length ? m_vInfoTextSet[(int)eType] : null;
	}
	protected virtual GameObject GetInfoValueSet(TM_InfoTextType eType)
	{
		return m_vInfoValueSet != null && (int)eType < m_vInfoValueSet.Length ? m_vInfoValueSet[(int)eType] : null;
	}
	protected virtual GameObject GetInfoAfterValueSet(TM_InfoTextType eType)
	{
		return m_vInfoAfterValueSet != null && (int)eType < m_vInfoAfterValueSet.Length ? m_vInfoAfterValueSet[(int)eType] : null;
	}
	/// <summary>
	/// Falls back to white when the color array is missing or the index is at or past its length.
	/// </summary>
	protected virtual Color GetItemOptionRateColor(int iIndex)
	{
		return m_vOptionColor != null && iIndex < m_vOptionColor.Length ? m_vOptionColor[iIndex].a_vColor : Color.white;
	}
	
	public void ResetINFO()
	{
		// Nothing is refreshed, the cost fields included, when there is no item or item data.
		if(m_vItem == null
			|| m_vItem.a_vItemData == null)
		{
			return;
		}
		
		ResetLocalizeKEY(m_vItemName, m_vItem.a_vItemData.a_strNameKey);
		
		if(m_vItemUI && m_vItemUI.GetComponent<TM_ItemCtrl>())
		{
			m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
		}
		
		if(m_vMineralInfo && m_vMineralInfo.GetComponent<TM_MineralInfoCtrl>())
		{
			m_vMineralInfo.GetComponent<TM_MineralInfoCtrl>().ResetINFO();
		}
		
		// The value pass calls UpdateSTATs on m_vItem, and the after pass builds its own temporary
		// item.
		ResetInfoTextSet();
		ResetInfoValueSet();
		ResetInfoAfterValueSet();
		
		// Grade-up cost comes from the current grade's row, not the next grade's.
		TM_ItemGradeData		vSourceGridaData = TM_ItemGradeData.GetItemGradeData(m_vItem.a_eGrade);
		
		// The float product is truncated by the cast: a grade-up cost of 1000 with a cost rate of
		// 1.2345 gives 1234.5, which becomes 1234.
		m_iRequireGold = (int)(vSourceGridaData.a_iGradeupCost * m_vItem.a_vItemData.a_fCostRate);
		m_iRequireElementalStone = vSourceGridaData.a_iGradeupItem;
		
		if(m_vRequireGold)
		{
			m_vRequireGold.text = InsertComma(m_iRequireGold.ToString());
		}
		if(m_vRequireElementalStone)
		{
			m_vRequireElementalStone.text = InsertComma(m_iRequireElementalStone.ToString());
		}
		if(m_vRequireElementalStoneIMG)
		{
			m_vRequireElementalStoneIMG.spriteName = GetElementIMGName(m_vItem.a_vItemData.a_eElementType);
		}
		
		
		if(m_vRequireElementalStoneInfo)
		{
			ResetFormatKEY(m_vRequireElementalStoneInfo, "text_key_ui_format_magnification_val", m_iRequireElementalStone);
		}
		if(m_vRequireElementalStoneIMGInfo)
		{
			m_vRequireElementalStoneIMGInfo.spriteName = GetElementIMGName(m_vItem.a_vItemData.a_eElementType);
		}
		if(m_vRequireElementalStoneNameInfo)
		{
			string strName = string.Empty;
			// Builds the localized element name, a space, the localized element word, a space,
			// then the localized resource word.
			strName = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.a_vItemData.a_eElementType)) + " " + Localization.Get("text_key_ui_element") + " ";
			strName += Localization.Get("text_key_ui_resource_halcon");
			m_vRequireElementalStoneNameInfo.text = strName;
		}
	}
	
	protected void ResetInfoTextSet()
	{
		for(TM_InfoTextType i = TM_InfoTextType.stat1 ; i <= TM_InfoTextType.stat3 ; ++i)
		{
			if(GetInfoTextSet(i) != null)
			{
				// stat1 (1) maps to stat index 0, stat3 (3) to index 2.
				int iStat = (int)i - 1;
				ResetLocalizeKEY(GetInfoTextSet(i).GetComponent<UILocalize>(), TM_FormulaData.GetStatTypename(m_vItem.a_vItemData.a_vUseSTATs[iStat]));
			}
		}
		if(GetInfoTextSet(TM_InfoTextType.elemental))
		{
			string						strElement = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.GetElementType()));
			bool						bDefType = false;
			
			// Equip part IDs 1 through 6 get the defense label and every other ID gets the attack
			// label; part 3 shows defense and part 7 shows attack.
			if((int)m_vItem.a_vItemData.a_eEquipPartID >= 1 && (int)m_vItem.a_vItemData.a_eEquipPartID <= 6)
			{
				bDefType = true;
			}
			
			string						strElementType = bDefType ? Localization.Get("text_key_ui_inven_def") : Localization.Get("text_key_ui_inven_attack");
			GetInfoTextSet(TM_InfoTextType.elemental).GetComponent<UILabel>().text = strElement + " " + strElementType;
		}
		// All four option rows are hidden first, so rows left unused by the loop below stay
		// hidden.
		for(TM_InfoTextType i = TM_InfoTextType.option1 ; i <= TM_InfoTextType.option4 ; ++i)
		{
			if(GetInfoTextSet(i) != null)
			{
				GetInfoTextSet(i).SetActive(false);
			}
		}
		TM_InfoTextType										eResetInfoTextSetType = TM_InfoTextType.option1;
		// Rows are filled in the dictionary's enumeration order, one row per non-null option. A
		// null option does not use up a row.
		foreach (TM_StatType key in m_vItem.a_dicItemOptions.Keys)
		{
			TM_ItemOptionBase								vData = m_vItem.a_dicItemOptions[key];
			if(vData == null)
			{
				continue;
			}
			
			GetInfoTextSet(eResetInfoTextSetType).SetActive(true);
			// The row index advances before the label check, so a row without a UILabel stays
			// active and blank and the next option goes to the following row.
			UILabel											vOption = GetInfoTextSet(eResetInfoTextSetType).GetComponent<UILabel>(); ++eResetInfoTextSetType;
			if(vOption == null)
			{
				continue;
			}
			
			string											strOptionName = Localization.Get(TM_FormulaData.GetStatTypename(key));
			string											strOptionRate = TM_FormulaData.GetOptionRATEtoSTR(m_vItem.a_dicItemOptions[key].a_fOptionRating);
			
			// The rating is turned into an index into m_vOptionColor; an index past the array's
			// length gives white.
			Color											skColor = GetItemOptionRateColor(TM_FormulaData.GetOptionRATEtoINDEX(m_vItem.a_dicItemOptions[key].a_fOptionRating));
			
			ResetFormatKEY(vOption, "text_key_ui_format_itemrating", strOptionName, strOptionRate);
			vOption.color = skColor;
		}
	}
	
	protected void ResetInfoValueSet()
	{
		if(GetInfoValueSet(TM_InfoTextType.rarity) != null)
		{
			// Shows the current grade's name and color.
			ResetLocalizeKEY(GetInfoValueSet(TM_InfoTextType.rarity).GetComponent<UILocalize>(), TM_ItemCtrl.GetGradeName(m_vItem.a_eGrade));
			if(GetInfoValueSet(TM_InfoTextType.rarity).GetComponent<UILabel>())
			{
				GetInfoValueSet(TM_InfoTextType.rarity).GetComponent<UILabel>().color = TM_ItemCtrl.GetGradeColor(m_vItem.a_eGrade);
			}
		}
		
		int												iStat = 0;
		int												iStatValue = 0;
		for(TM_InfoTextType i = TM_InfoTextType.stat1 ; i <= TM_InfoTextType.stat3 ; ++i)
		{
			if(GetInfoValueSet(i) != null)
			{
				iStat		= (int)i - 1;
				iStatValue	= m_vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[iStat]);
				ResetWealth(GetInfoValueSet(i).GetComponent<UILabel>(), iStatValue);
				// A zero stat hides its value and shows the lock at the same index; any nonzero
				// value does the reverse.
				GetInfoValueSet(i).SetActive(iStatValue == 0 ? false : true);
				m_vPureLock[iStat].SetActive(iStatValue == 0 ? true : false);
			}
		}
		if(GetInfoValueSet(TM_InfoTextType.elemental)
			&& GetInfoValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>())
		{
			ResetFormatKEY(GetInfoValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>(), "text_key_ui_format_val", 0); //! 현재는 엘리멘탈이 없음
		}
		
		for(TM_InfoTextType i = TM_InfoTextType.option1 ; i <= TM_InfoTextType.option4 ; ++i)
		{
			if(GetInfoValueSet(i) != null)
			{
				GetInfoValueSet(i).SetActive(false);
			}
		}
		
		TM_InfoTextType										eResetInfoTextSetType = TM_InfoTextType.option1;
		
		// Refreshes the item's stats before each option's value is read with GetSTAT.
		m_vItem.UpdateSTATs();
		
		foreach (TM_StatType key in m_vItem.a_dicItemOptions.Keys)
		{
			TM_ItemOptionBase								vData = m_vItem.a_dicItemOptions[key];
			if(vData == null)
			{
				continue;
			}
			
			int												vStat = vData.GetSTAT(key);
			
			GetInfoValueSet(eResetInfoTextSetType).SetActive(true);
			UILabel											vOption = GetInfoValueSet(eResetInfoTextSetType).GetComponent<UILabel>(); ++eResetInfoTextSetType;
			if(vOption == null)
			{
				continue;
			}

			ResetFormatKEY(vOption, "text_key_ui_format_wealth", vStat);
		}
		
		// Skill slots are always hidden in this column.
		if(GetInfoValueSet(TM_InfoTextType.skill))
		{
			GetInfoValueSet(TM_InfoTextType.skill).SetActive(false);
		}
		if(GetInfoValueSet(TM_InfoTextType.skillimg))
		{
			GetInfoValueSet(TM_InfoTextType.skillimg).SetActive(false);
		}
	}
	
	protected void ResetInfoAfterValueSet()
	{
		if(GetInfoAfterValueSet(TM_InfoTextType.rarity) != null)
		{
			// Uses grade plus one for the name and color, showing what the grade-up would produce.
			ResetLocalizeKEY(GetInfoAfterValueSet(TM_InfoTextType.rarity).GetComponent<UILocalize>(), TM_ItemCtrl.GetGradeName(m_vItem.a_eGrade + 1));
			if(GetInfoAfterValueSet(TM_InfoTextType.rarity).GetComponent<UILabel>())
			{
				GetInfoAfterValueSet(TM_InfoTextType.rarity).GetComponent<UILabel>().color = TM_ItemCtrl.GetGradeColor(m_vItem.a_eGrade + 1);
			}
		}
		
		// Temporary item for the preview: next grade, upgrade 1, reinforce 0, same transcendence
		// and the same option dictionary assigned. Initialize and UpdateSTATs then let GetPureSTAT
		// return next-grade values.
		TM_GearItem											vItem = new TM_GearItem();
		vItem.a_eGrade										= m_vItem.a_eGrade + 1;
		vItem.a_iUpgrade									= 1;
		vItem.a_iReinforce									= 0;
		vItem.a_iTranscendence								= m_vItem.a_iTranscendence;
		vItem.a_dicItemOptions								= m_vItem.a_dicItemOptions;
		
		vItem.Initialize(m_vItem.a_vItemData);
		vItem.UpdateSTATs();

		int													iStat = 0;
		int													iStatValue = 0;
		for(TM_InfoTextType i = TM_InfoTextType.stat1 ; i <= TM_InfoTextType.stat3 ; ++i)
		{
			if(GetInfoAfterValueSet(i) != null)
			{
				iStat		= (int)i - 1;
				// Reads the stat list from the original item's data, which is the same data passed
				// to Initialize above.
				iStatValue	= vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[iStat]);
				ResetWealth(GetInfoAfterValueSet(i).GetComponent<UILabel>(), iStatValue);
				GetInfoAfterValueSet(i).SetActive(iStatValue == 0 ? false : true);
				m_vLock[iStat].SetActive(iStatValue == 0 ? true : false);
			}
		}
		if(GetInfoAfterValueSet(TM_InfoTextType.elemental)
			&& GetInfoAfterValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>())
		{
			ResetFormatKEY(GetInfoAfterValueSet(TM_InfoTextType.elemental).GetComponent<UILabel>(), "text_key_ui_format_val", 0); //! 현재는 엘리멘탈이 없음
		}
		
		for(TM_InfoTextType i = TM_InfoTextType.option1 ; i <= TM_InfoTextType.option4 ; ++i)
		{
			if(GetInfoAfterValueSet(i) != null)
			{
				GetInfoAfterValueSet(i).SetActive(false);
			}
		}

		TM_InfoTextType										eResetInfoTextSetType = TM_InfoTextType.option1;
		foreach (TM_StatType key in vItem.a_dicItemOptions.Keys)
		{
			TM_ItemOptionBase								vData = vItem.a_dicItemOptions[key];
			if(vData == null)
			{
				continue;
			}
			
			int												vStat = vData.GetSTAT(key);

			// Same row-filling rule as the current column: one row per non-null option in
			// dictionary order.
			GetInfoAfterValueSet(eResetInfoTextSetType).SetActive(true);
			UILabel											vOption = GetInfoAfterValueSet(eResetInfoTextSetType).GetComponent<UILabel>(); ++eResetInfoTextSetType;
			if(vOption == null)
			{
				continue;
			}
			
			ResetFormatKEY(vOption, "text_key_ui_format_wealth", vStat);
		}
		
		if(GetInfoAfterValueSet(TM_InfoTextType.skill))
		{
			GetInfoAfterValueSet(TM_InfoTextType.skill).SetActive(false);
		}
		if(GetInfoAfterValueSet(TM_InfoTextType.skillimg))
		{
			GetInfoAfterValueSet(TM_InfoTextType.skillimg).SetActive(false);
		}
	}
	
	/// <summary>
	/// The button is hidden, and then OnItemAdvancementFinished shows it again in the same call
	/// before the tweens start.
	/// </summary>
	public void OnItemAdvancementStart()
	{
		if(m_vAdvancementBtn)
		{
			m_vAdvancementBtn.SetActive(false);
		}
		
		OnItemAdvancementFinished();
		
		MoveAdvancementItem();
	}
	
	protected void OnItemAdvancementFinished()
	{
		// The popup is requested before the cost labels are set to "0".
		SetResultPopup();

		if(m_vRequireGold)
		{
			m_vRequireGold.text = "0";
		}
		if(m_vRequireElementalStone)
		{
			m_vRequireElementalStone.text = "0";
		}
		if(m_vAdvancementBtn)
		{
			m_vAdvancementBtn.SetActive(true);
		}
	}
	
	protected void MoveAdvancementItem()
	{
		// Needs m_vRequireElementalStoneIMGInfo to be assigned and to carry all three tween
		// components.
		m_vRequireElementalStoneIMGInfo.GetComponent<TweenPosition>().PlayForward();
		m_vRequireElementalStoneIMGInfo.GetComponent<TweenScale>().PlayForward();
		m_vRequireElementalStoneIMGInfo.GetComponent<TweenAlpha>().PlayForward();
	}
	
	protected void SetResultPopup()
	{
		//! 성공
		TM_GearItem											vItem = new TM_GearItem();
		// Builds an item one grade below the current one at upgrade 20 with the same reinforce and
		// options. It is passed first, with m_vItem second, to the popup.
		vItem.a_eGrade										= m_vItem.a_eGrade - 1;
		vItem.a_iUpgrade									= 20;
		vItem.a_iReinforce									= m_vItem.a_iReinforce;
		vItem.a_dicItemOptions								= m_vItem.a_dicItemOptions;

		vItem.Initialize(m_vItem.a_vItemData);
		vItem.UpdateSTATs();
		
		TM_InventoryUI										vUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		// The popup is shown only when the current UI is a TM_InventoryUI.
		if(vUI != null)
		{
			vUI.OnItemResultPopup(vItem, m_vItem, true, TM_InventoryUI.TM_PopupDetailType.result);
		}
	}

	protected string GetElementIMGName(TM_ElementType eType)
	{
		string											strName = string.Empty;
		
		// Only the five listed element types get a sprite name; any other type returns
		// string.Empty.
		switch(eType)
		{
		case TM_ElementType.Fire:
			strName										= "It@Element_Stone_Red";
			break;
		case TM_ElementType.Ice:
			strName										= "It@Element_Stone_Gray";
			break;
		case TM_ElementType.Thunder:
			strName										= "It@Element_Stone_Blue";
			break;
		case TM_ElementType.Poison:
			strName										= "It@Element_Stone_Green";
			break;
		case TM_ElementType.Dark:
			strName										= "It@Element_Stone_Puple";
			break;
		}
		
		return strName;
	}
	
	/// <summary>
	/// a_vItem is the only way to set the item that ResetINFO reads.
	/// </summary>
	public TM_GearItem	a_vItem								{get{return m_vItem;}set{m_vItem = value;}}
	public TM_GearItem	a_vMatItem							{get{return m_vMatItem;}set{m_vMatItem = value;}}
	
	public int			a_iRequireGold						{get{return m_iRequireGold;}}
	public int			a_iRequireElementalStone			{get{return m_iRequireElementalStone;}}
}
