/*
 * Fills an item detail panel from a TM_ItemBase: the name, base stats, elemental stat, options,
 * weapon skill, action buttons and smith buttons. The two-item ResetINFO stores a shown item and a
 * gear item, then renders whichever one m_eType selects. The one-item ResetINFO runs the sections
 * in a fixed order. Each section first hides its reused widgets and then shows only what applies,
 * so nothing from a previous item remains. The lock flow runs from OnLock, through an account API
 * coroutine that is handed this control, to OnLockComplete, which refreshes the buttons and the
 * item icon.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Detailinfo Ctrl")]
public class TM_DetailinfoCtrl : TM_SimpleComp
{
	[SerializeField] protected UILocalize m_vItemName;

	[SerializeField] protected GameObject m_vEquipButton;
	[SerializeField] protected GameObject m_vAllReleaseButton;
	[SerializeField] protected GameObject m_vSellButton;
	[SerializeField] protected GameObject m_vLockButton;

	[SerializeField] protected UILocalize m_vEquipButtonText ;
	[SerializeField] protected UILocalize m_vAllReleaseButtonText ;
	[SerializeField] protected UILocalize m_vSellButtonText ;
	[SerializeField] protected UILocalize m_vLockButtonText ;

	[SerializeField] protected UILocalize[] m_vItemStatTypeName;
	[SerializeField] protected UILabel[] m_vItemStat;
	[SerializeField] protected UISprite[] m_vItemStatCompareImg;
	[SerializeField] protected UILabel[] m_vItemStatAdd;
	[SerializeField] protected GameObject[] m_vItemStatLockSet;

	[SerializeField] protected UILabel m_vItemElementTypeName;
	[SerializeField] protected UILabel m_vItemElementStat;
	[SerializeField] protected UISprite m_vItemElementCompareImg;
	[SerializeField] protected UILabel m_vItemElementAdd;

	[SerializeField] protected UILabel[] m_vItemOptionTypeName;
	[SerializeField] protected UILabel[] m_vItemOption;
	[SerializeField] protected UISprite[] m_vItemOptionCompareImg;
	[SerializeField] protected UILabel[] m_vItemOptionAdd;

    [SerializeField] protected GameObject m_vSkillSet;
    [SerializeField] protected UILocalize m_vSkillName;
    [SerializeField] protected UISprite m_vSkillIcon;

    [SerializeField] protected TM_ColorCtrl[] m_vOptionColor;

	[SerializeField] protected UISprite[] m_vSmithBtnSet;

	/// <summary>
	/// The member order matters because each value indexes m_vSmithBtnSet. count is only the loop
	/// bound in ResetSmithBtn.
	/// </summary>
	protected enum TM_SmithType
	{
		grow,
		mix,
		adv,
		trans,
		reinforce,
		count
	}

	/// <summary>
	/// The item that m_eType selects is the one that gets rendered. The other item is used only as
	/// the comparison source.
	/// </summary>
	protected TM_ItemBase m_vItem = null;
	protected TM_ItemBase m_vGearItem = null;

	/// <summary>
	/// Selects which stored item ResetINFO(item, gear) and the lock handlers work on.
	/// </summary>
	protected TM_DetailInfoType m_eType;

	/// <summary>
	/// The slot getters return null when an array is unassigned or shorter than the index, so a
	/// prefab can wire fewer widgets than there are stats and the loops just skip those slots.
	/// </summary>
	protected virtual UILocalize GetItemStatTypeName(int iIndex)
	{
		if(m_vItemStatTypeName != null && iIndex < m_vItemStatTypeName.Length)
		{
			return m_vItemStatTypeName[iIndex];
		}
		return null;
	}

	protected virtual UILabel GetItemStat(int iIndex)
	{
		if(m_vItemStat != null && iIndex < m_vItemStat.Length)
		{
			return m_vItemStat[iIndex];
		}
		return null;
	}

	protected virtual UILabel GetItemStatCompare(int iIndex)
	{
		if(m_vItemStatAdd != null && iIndex < m_vItemStatAdd.Length)
		{
			return m_vItemStatAdd[iIndex];
		}
		return null;
	}

	protected virtual UISprite GetItemStatCompareImg(int iIndex)
	{
		if (m_vItemStatCompareImg != null && iIndex < m_vItemStatCompareImg.Length)
		{
			return m_vItemStatCompareImg[iIndex];
		}
		return null;
	}

	protected virtual GameObject GetItemStatLock(int iIndex)
	{
        if (m_vItemStatLockSet != null && iIndex < m_vItemStatLockSet.Length)
        {
            return m_vItemStatLockSet[iIndex];
        }
        return null;
    }

	protected virtual UILabel GetItemOptionTypeName(int iIndex)
	{
		if(m_vItemOptionTypeName != null &&  iIndex < m_vItemOptionTypeName.Length)
		{
			return m_vItemOptionTypeName[iIndex];
		}
		return null;
	}

    protected virtual UILabel GetItemOption(int iIndex)
    {
        if (m_vItemOption != null && iIndex < m_vItemOption.Length)
        {
            return m_vItemOption[iIndex];
        }
        return null;
    }

    protected virtual UILabel GetItemOptionCompare(int iIndex)
    {
        if (m_vItemOptionAdd != null && iIndex < m_vItemOptionAdd.Length)
        {
            return m_vItemOptionAdd[iIndex];
        }
        return null;
    }

    protected virtual UISprite GetItemOptionCompareImg(int iIndex)
    {
        if (m_vItemOptionCompareImg != null && iIndex < m_vItemOptionCompareImg.Length)
        {
            return m_vItemOptionCompareImg[iIndex];
        }
        return null;
    }

	/// <summary>
	/// Maps an option rating tier to the TM_ColorCtrl at that index. It falls back to white when
	/// the tier has no entry.
	/// </summary>
	protected virtual Color GetItemOptionRateColor(int iIndex)
	{
		if(m_vOptionColor != null &&  iIndex < m_vOptionColor.Length)
		{
			return m_vOptionColor[iIndex].a_vColor;
		}

		return Color.white;
	}

	/// <summary>
	/// The enum is compared with the array length after a cast. For example, with only three
	/// buttons wired, trans and reinforce return null and are skipped.
	/// </summary>
	protected virtual UISprite GetSmithBtnSet(TM_SmithType eType)
	{
		if(m_vSmithBtnSet != null && eType < (TM_SmithType)m_vSmithBtnSet.Length)
		{
			return m_vSmithBtnSet[(int)eType];
		}

		return null;
	}

    /// <summary>
    /// Both references are kept even when m_eType is neither item nor compare. In that case nothing
    /// is redrawn, but later comparisons and lock checks still see the new items.
    /// </summary>
    public void ResetINFO(TM_ItemBase vITEM, TM_ItemBase vGearITEM)
    {
        m_vItem = vITEM;
        m_vGearItem = vGearITEM;

        switch (m_eType)
        {
            case TM_DetailInfoType.item: ResetINFO(m_vItem); break;
            case TM_DetailInfoType.compare: ResetINFO(m_vGearItem); break;
        }
	}

    /// <summary>
    /// Returns without touching any widget if the item or its data is missing, so the panel keeps
    /// showing the previous item.
    /// </summary>
    public void ResetINFO(TM_ItemBase vITEM)
    {
        if (vITEM == null || vITEM.a_vItemData == null) return;

        ResetItemCtrl(vITEM);

        ResetStat(vITEM);
        ResetElement(vITEM);
        ResetOption(vITEM);
        ResetSkill(vITEM);
        ResetButton(vITEM);

		ResetSmithBtn(vITEM);
	}

	/// <summary>
	/// Only gear items tint the name by grade. Other items keep whatever color the label already
	/// had.
	/// </summary>
	protected void ResetItemCtrl(TM_ItemBase vITEM)
	{
		ResetLocalizeKEY(m_vItemName, vITEM.a_vItemData.a_strNameKey);

		// 장비 색상
		TM_GearItem vGearItem = vITEM as TM_GearItem;
		if(vGearItem != null)
		{
			UILabel vLabel = m_vItemName.GetComponent<UILabel>();
			if(vLabel != null)
			{
				vLabel.color = TM_ItemCtrl.GetGradeColor(vGearItem.a_eGrade);
			}
		}
	}

	protected void ResetStat(TM_ItemBase vITEM)
	{
		// The loop runs over every value label, not over the item's stat list, so slots past the
		// end of a_vUseSTATs stay hidden after the reset below.
		for (int i = 0; i < m_vItemStat.Length; i++)
		{
			if(GetItemStatTypeName(i) == null || GetItemStat(i) == null)
			{
				continue;
			}

			GetItemStatTypeName(i).gameObject.SetActive(false);
			GetItemStat(i).gameObject.SetActive(false);

			if(GetItemStatCompare(i) != null)
			{
				GetItemStatCompare(i).gameObject.SetActive(false);
			}

			if(GetItemStatCompareImg(i) != null)
			{
				GetItemStatCompareImg(i).gameObject.SetActive(false);
			}

			if(vITEM.a_vItemData.a_vUseSTATs.Length <= i)
				continue;

			if(vITEM.a_vItemData.a_vUseSTATs[i] != TM_StatType.None)
			{
				GetItemStatTypeName(i).gameObject.SetActive(true);
				GetItemStat(i).gameObject.SetActive(true);
				// Alpha is restored to 1 because the grade lock further down dims reused slots to
				// 0.2. The name label copies the value label's RGB.
				GetItemStat(i).color = new Color(GetItemStat(i).color.r, GetItemStat(i).color.g, GetItemStat(i).color.b, 1.0f);
				GetItemStatTypeName(i).GetComponent<UILabel>().color = new Color(GetItemStat(i).color.r, GetItemStat(i).color.g, GetItemStat(i).color.b, 1.0f);

				ResetLocalizeKEY(GetItemStatTypeName(i), TM_FormulaData.GetStatTypename(vITEM.a_vItemData.a_vUseSTATs[i]));
				GetItemStat(i).text = InsertComma(vITEM.GetPureSTAT(vITEM.a_vItemData.a_vUseSTATs[i]).ToString());

				if(GetItemStatLock(i) != null)
				{
					GetItemStatLock(i).SetActive(false);
				}
			}
			// 스탯 개방 등급 체크
			TM_ItemGradeData pItemGradeData = TM_ItemGradeData.GetItemGradeData(vITEM.a_eGrade);
			if(pItemGradeData != null && pItemGradeData.a_iStatCount <= i)
			{
				GetItemStat(i).gameObject.SetActive(false);
				if(GetItemStatCompare(i) != null) GetItemStatCompare(i).gameObject.SetActive(false);
				if(GetItemStatCompareImg(i) != null) GetItemStatCompareImg(i).gameObject.SetActive(false);

				GetItemStat(i).color = new Color(GetItemStat(i).color.r, GetItemStat(i).color.g, GetItemStat(i).color.b, 0.2f);
				GetItemStatTypeName(i).GetComponent<UILabel>().color = new Color(GetItemStat(i).color.r, GetItemStat(i).color.g, GetItemStat(i).color.b, 0.2f);
				if(GetItemStatLock(i) != null)
				{
					GetItemStatLock(i).SetActive(true);
				}
			}
			// 장비 비교
			else if(m_vItem != null && m_vGearItem != null)
			{
				int iOwnerStatValue = vITEM.GetPureSTAT(vITEM.a_vItemData.a_vUseSTATs[i]);
				int iCurrentStatValue = 0;
				// Looks up the same stat type in the gear item. If the gear item lacks that stat,
				// the value stays 0 and no arrow is shown.
				for (int j = 0; j < m_vGearItem.a_vItemData.a_vUseSTATs.Length; j++)
				{
					if(vITEM.a_vItemData.a_vUseSTATs[i] == m_vGearItem.a_vItemData.a_vUseSTATs[j])
					{
						iCurrentStatValue = m_vGearItem.GetPureSTAT(m_vGearItem.a_vItemData.a_vUseSTATs[j]);
						break;
					}
				}
				// For example, a shown value of 120 against a gear value of 100 gives icon_up, a
				// blue difference of 20. A gear value of 0 or an equal value shows nothing.
				if(iCurrentStatValue > 0 && iCurrentStatValue != iOwnerStatValue)
				{
					if(GetItemStatCompareImg(i) != null)
					{
						GetItemStatCompareImg(i).gameObject.SetActive(true);
						GetItemStatCompareImg(i).spriteName = (iCurrentStatValue < iOwnerStatValue) ? "icon_up" : "icon_down";
					}

					if(GetItemStatCompare(i) != null)
					{
						GetItemStatCompare(i).gameObject.SetActive(false);
						GetItemStatCompare(i).text = InsertComma(Mathf.Abs(iCurrentStatValue - iOwnerStatValue).ToString());
						GetItemStatCompare(i).color = (iCurrentStatValue < iOwnerStatValue) ? Color.blue : Color.red;
					}
				}
			}
		}
	}

	protected void ResetElement(TM_ItemBase vITEM)
	{
		// The first stat decides the element line: DP makes it a defense line read from ElementDP,
		// and anything else makes it an attack line read from ElementAP. This requires a_vUseSTATs
		// to have at least one entry.
		string strElementTypeName = Localization.Get(TM_ItemCtrl.GetElementTypeName(vITEM.GetElementType()));
		bool bDefense = false;
		if(vITEM.a_vItemData.a_vUseSTATs[0] == TM_StatType.DP)
		{
			bDefense = true;
		}
		string strStatTypeName = (bDefense) ? Localization.Get("text_key_ui_inven_def") : Localization.Get("text_key_ui_inven_attack");
		if (m_vItemElementTypeName)
		{
			m_vItemElementTypeName.text = strElementTypeName + " " + strStatTypeName;
		}

		int iStatValue = vITEM.GetPureSTAT( (bDefense) ? TM_StatType.ElementDP : TM_StatType.ElementAP);
		if (m_vItemElementStat)
		{
			m_vItemElementStat.text = InsertComma(iStatValue.ToString());
		}

		// The element comparison widgets are always hidden. The element line is never compared.
		if (m_vItemElementAdd) m_vItemElementAdd.gameObject.SetActive(false);

		if (m_vItemElementCompareImg) m_vItemElementCompareImg.gameObject.SetActive(false);
	}

	protected void ResetOption(TM_ItemBase vITEM)
	{
		// Hides every option slot first, so slots beyond the item's option count stay hidden.
		for (int i = 0; i < m_vItemOption.Length; i++)
		{
			if(GetItemOptionTypeName(i) == null || GetItemOption(i) == null)
			{
				continue;
			}

			GetItemOptionTypeName (i).gameObject.SetActive(false);
            GetItemOption (i).gameObject.SetActive (false);

			if(GetItemOptionCompare(i) != null)
			{
				GetItemOptionCompare(i).gameObject.SetActive (false);
			}

			if(GetItemOptionCompareImg(i) != null)
			{
				GetItemOptionCompareImg(i).gameObject.SetActive(false);
			}
		}

		int iCount = 0;
		// Fills one slot per option key in the dictionary's enumeration order. This assumes there
		// are at least as many option slots as options, because these getters are not
		// null-checked.
		foreach(TM_StatType eKey in vITEM.a_dicItemOptions.Keys)
		{
			GetItemOptionTypeName (iCount).gameObject.SetActive (true);
			GetItemOption (iCount).gameObject.SetActive (true);

			string strStatName = Localization.Get(TM_FormulaData.GetStatTypename(eKey));
			string strRatingText = TM_FormulaData.GetOptionRATEtoSTR(vITEM.a_dicItemOptions[eKey].a_fOptionRating);

			// The option rating is converted once to display text and once to a color tier. Both
			// the name and the value label use that tier's color.
			Color vRateColor = GetItemOptionRateColor(TM_FormulaData.GetOptionRATEtoINDEX(vITEM.a_dicItemOptions[eKey].a_fOptionRating));

			ResetFormatKEY (GetItemOptionTypeName (iCount), "text_key_ui_format_itemrating", strStatName, strRatingText);
			GetItemOptionTypeName(iCount).color = vRateColor;
            
			GetItemOption (iCount).text = InsertComma (vITEM.a_dicItemOptions[eKey].GetSTAT(eKey).ToString ());
			GetItemOption(iCount).color = vRateColor;

			// 옵션 비교
			if(m_vGearItem != null && m_vGearItem.a_dicItemOptions.ContainsKey(eKey)) 
			{
				int iCurrentStatValue = vITEM.a_dicItemOptions[eKey].GetSTAT(eKey);
				int iOwnerStatValue = m_vGearItem.a_dicItemOptions[eKey].GetSTAT(eKey);

				if(iOwnerStatValue > 0 && iOwnerStatValue != iCurrentStatValue)
				{
					if(GetItemOptionCompareImg(iCount) != null)
					{
						GetItemOptionCompareImg(iCount).gameObject.SetActive(true);
						GetItemOptionCompareImg(iCount).spriteName = (iOwnerStatValue < iCurrentStatValue) ? "icon_up" : "icon_down";
					}
				}
			}
			iCount ++;
		}
    }

    protected void ResetSkill(TM_ItemBase vITEM)
    {
		// The skill block shows only for weapons that carry a skill, and uses that skill's name
		// key and icon.
		if(vITEM.a_vItemData.a_eEquipPartID == TM_EquipPart.weapon && vITEM.a_vItemSkill != null)
		{
			m_vSkillSet.SetActive(true);
			ResetLocalizeKEY(m_vSkillName, vITEM.a_vItemSkill.a_vCharSkillData.a_strNameKey);
			m_vSkillIcon.spriteName = vITEM.a_vItemSkill.a_vCharSkillData.a_strIconSprite;
		}
        else
		{
			m_vSkillSet.SetActive(false);
		}
	}

    protected void ResetButton(TM_ItemBase vITEM)
    {
		// Equip, lock, sell and release states are updated only for gear items. For other items
		// those buttons keep their previous state.
		TM_GearItem vGearItem = vITEM as TM_GearItem;
		if(vGearItem != null)
		{
			if (vGearItem.a_bEquip == TM_EquipType.currentslot)
				ResetLocalizeKEY(m_vEquipButtonText, "text_key_ui_inven_unequip");
			else
				ResetLocalizeKEY(m_vEquipButtonText, "text_key_ui_inven_equip");

			if (!vGearItem.a_bLock)
				ResetLocalizeKEY (m_vLockButtonText, "text_key_ui_lock");
			else
				ResetLocalizeKEY (m_vLockButtonText, "text_key_ui_unlock");

			if(m_vSellButton != null)
			{
				m_vSellButton.SetActive (false);

				// Selling is offered only for gear that is unlocked and not equipped in any slot.
				if (m_vSellButton && !vGearItem.a_bLock && vGearItem.a_bEquip == TM_EquipType.none)
					m_vSellButton.SetActive (true);
			}

			if(m_vAllReleaseButton != null)
			{
				m_vAllReleaseButton.SetActive (false);

				// Any equip state other than none shows the release-all button.
				if(vGearItem.a_bEquip != TM_EquipType.none)
				{
					m_vAllReleaseButton.SetActive (true);
					ResetLocalizeKEY(m_vAllReleaseButtonText, "text_key_btn_all_release_gear");
				}
			}
		}

		// The sell label is refreshed whenever the sell button ends up active, including when a
		// non-gear item inherited that state.
		if (m_vSellButton != null && m_vSellButton.activeSelf == true)
		{
			ResetLocalizeKEY(m_vSellButtonText, "text_key_ui_inven_sell");
		}
    }

	protected void ResetSmithBtn(TM_ItemBase vITEM)
	{
		// Each smith action is checked for the current item. grow needs the upgrade below max. mix
		// and adv need an upgrade of 20 or more and a grade below legend. trans needs max upgrade,
		// legend grade or above, and transcendence under 10.
		for(TM_SmithType eType = TM_SmithType.grow; eType < TM_SmithType.count; eType++)
		{
			bool bEnable = false;
			switch(eType)
			{
			case TM_SmithType.grow:
				if(vITEM.a_iUpgrade < vITEM.a_iMaxUpgrade)
				{
					bEnable = true;
				}
				break;
			case TM_SmithType.mix:
				if(vITEM.a_iUpgrade >= 20 &&
                    vITEM.a_eGrade < TM_ItemGradeType.legend)
				{
					bEnable = true;
				}
				break;
			case TM_SmithType.adv:
				if(vITEM.a_iUpgrade >= 20 &&
                    vITEM.a_eGrade < TM_ItemGradeType.legend)
				{
					bEnable = true;
				}
				break;
			case TM_SmithType.trans:
				if (vITEM.a_iUpgrade >= vITEM.a_iMaxUpgrade && 
                    vITEM.a_eGrade >= TM_ItemGradeType.legend && 
                    vITEM.a_iTranscendence < 10)
				{
					bEnable = true;
				}
				break;
			case TM_SmithType.reinforce:
				if(!vITEM.IsMaxReinforceGrade())
				{
					bEnable = true;
				}
				bEnable = false;
				break;
			}

			UISprite vButton = GetSmithBtnSet(eType);
			if(vButton)
			{
				// A disabled action is dimmed to 0.2 alpha and its collider is switched off so it
				// cannot be tapped. An enabled one returns to full alpha.
				vButton.color = (bEnable) ? new Color(vButton.color.r, vButton.color.g, vButton.color.b, 1.0f) : new Color(vButton.color.r, vButton.color.g, vButton.color.b, 0.2f);

				BoxCollider2D vBTNCollider = vButton.GetComponent<BoxCollider2D>();
				if(vBTNCollider)
				{
					vBTNCollider.enabled = bEnable;
				}
			}
		}
	}

	protected void OnLock(GameObject vObj)
	{
		// Ignores the request when the clicked item control is not showing the item currently
		// displayed, or when that item is not gear.
		if (vObj == null || vObj.GetComponent<TM_ItemCtrl>() == null)
			return;

		if (vObj.GetComponent<TM_ItemCtrl>().a_vItem != ((m_eType == TM_DetailInfoType.item) ? m_vItem : m_vGearItem))
			return;

		TM_GearItem vItem = vObj.GetComponent<TM_ItemCtrl>().a_vItem as TM_GearItem;
		if (vItem == null)
			return;

		StartCoroutine (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_ITEM_LOCK (this, vObj, vItem));
	}
	
	/// <summary>
	/// Called with the same object and item as the lock request. It redraws the buttons for the
	/// displayed item, redraws the icon at big size, and tells the inventory screen the new lock
	/// state if that screen is current.
	/// </summary>
	public void OnLockComplete(GameObject vObj, TM_GearItem vItem)
	{
        ResetButton((m_eType == TM_DetailInfoType.item) ? m_vItem : m_vGearItem);
        vObj.GetComponent<TM_ItemCtrl>().ResetITEM(vItem, TM_InventoryIconType.big);

		TM_InventoryUI vInvenUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		if (vInvenUI != null)
			vInvenUI.OnLockMessage (vItem.a_bLock);
	}

    protected void OnSkillInfo(GameObject vObj)
    {
        // Opens the skill popup only when the current UI is the inventory and the gear item has a
        // skill.
        if (vObj == null || vObj.GetComponent<TM_ItemCtrl>() == null)
            return;

        TM_GearItem vItem = vObj.GetComponent<TM_ItemCtrl>().a_vItem as TM_GearItem;
        if (vItem == null)
            return;

        TM_InventoryUI vInvenUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
        if (vInvenUI != null && vItem.a_vItemSkill != null)
            vInvenUI.OnOpenSkillInfoPopup(vItem.a_vItemSkill);

	}

	public TM_DetailInfoType a_eType{ get{ return m_eType; } set{ m_eType = value; } }
}
