/*
 * Fills an item detail panel from one gear item. ResetItemInfo shows the panel, then refreshes in
 * turn the icon, the name, the basic stat rows, the option rows and the skill block. Each row set
 * hides every slot first and then shows again only the slots the item uses, so rows from a
 * previously shown item do not stay on screen. Slots are looked up through virtual getters that
 * return null past the end of an inspector array. ResetAtlasSampleOptionLabel is a separate entry
 * that lists possible options with a rating range instead of one item's values.
 */
using UnityEngine;
using System.Collections.Generic;

// 유저아이템정보컨트롤
[AddComponentMenu("TMComponent/User ItemInfo Ctrl")]
public class TM_UserItemInfoCtrl : TM_SimpleComp 
{	
    /// <summary>
    /// Labels the slots of the basic stat arrays below; Count sizes those arrays, which gives three
    /// slots by default.
    /// </summary>
    public enum TM_ItemBasicStatType
    {
        Final = 0,
        stat1, //meinSTAT
        stat2,
        Count
    }

    /// <summary>
    /// Labels the option row slots; Count gives the option name and value arrays four slots each.
    /// </summary>
    public enum TM_ItemOptionStatType
    {
        oprion1 = 0,
        oprion2,
        oprion3,
        oprion4, 
        Count
    }

    // inspector
    [SerializeField]
    protected TM_GameObjCtrl m_vGameObjCtrl;
	[SerializeField]
	protected TM_UserItemIconCtrl m_vItemIconCtrl;
	[SerializeField]
	protected UILocalize m_vItemName;
	[SerializeField]
	protected UILocalize[] m_vAtlasSampleOptionDescLabel;
	[SerializeField]
	protected UILabel[] m_vAtlasSampleOptionLabel;
	[SerializeField]
	protected GameObject m_vSkillSet;
	[SerializeField]
	protected UILocalize m_vSkillName;
	[SerializeField]
	protected UISprite m_vSkillIcon;
	[SerializeField]
	protected UILocalize[] m_vStatNames = new UILocalize[(int)TM_ItemBasicStatType.Count];
	[SerializeField]
	protected UILabel[] m_vStatValues = new UILabel[(int)TM_ItemBasicStatType.Count];
    [SerializeField]
    protected GameObject[] m_vStatLocks = new GameObject[(int)TM_ItemBasicStatType.Count];
	/// <summary>
	/// Picked by the index that TM_FormulaData.GetOptionRATEtoINDEX derives from an option rating;
	/// an index past the end falls back to white in GetItemOptionRateColor.
	/// </summary>
	[SerializeField]
	protected Color[] m_vOptionRatingColors = new Color[4];
	[SerializeField]
	protected UILabel[] m_vOptionNames = new UILabel[(int)TM_ItemOptionStatType.Count];
	[SerializeField]
	protected UILabel[] m_vOptionValues = new UILabel[(int)TM_ItemOptionStatType.Count];


    // method
    public TM_UserItemInfoCtrl()
    {
    }

	public void Enable()
	{
		m_vGameObjCtrl.Enable();
	}

	public void Close()
	{
		m_vGameObjCtrl.Disable();
	}

	public void ResetItemInfo(TM_GearItem vGearItem)
	{
		if(vGearItem==null) return;

		Enable();
		
		m_vItemIconCtrl.ResetIcon(vGearItem);
		ResetItemCtrl(vGearItem);
		
		ResetStat(vGearItem);
		ResetOption(vGearItem);
		ResetSkill(vGearItem);
    }

	protected void ResetItemCtrl(TM_ItemBase vITEM)
	{
        ResetLocalizeKEY(m_vItemName, vITEM.a_vItemData.a_strNameKey);

        // Only gear items get a grade color. ResetItemInfo always passes a TM_GearItem, so on that
        // path the name label is always tinted by grade.
        TM_GearItem vGEARItem = vITEM as TM_GearItem;
        if (vGEARItem != null)
        {
            UILabel vItemNameLabel = m_vItemName.GetComponent<UILabel>();
            vItemNameLabel.color = TM_ItemCtrl.GetGradeColor(vGEARItem.a_eGrade);
        }
    }

	protected void ResetStat(TM_ItemBase vITEM)
	{		
        // Slot iIndex is shown only if the item's a_vUseSTATs entry at that index exists and is
        // not None. It is then dimmed with its lock shown once the index reaches the grade's
        // a_iStatCount. Example: with three slots and a grade whose a_iStatCount is 2, slots 0 and
        // 1 are drawn at full alpha, and slot 2 gets alpha 0.2, the lock and empty text.
        for (int iIndex = 0; iIndex < m_vStatValues.Length; iIndex++)
        {
            if (GetItemStatTypeName(iIndex) == null || GetItemStat(iIndex) == null)
                continue;

            GetItemStatTypeName(iIndex).gameObject.SetActive(false);
            GetItemStat(iIndex).gameObject.SetActive(false);

            // Slots past the end of a_vUseSTATs stay hidden and also skip the lock check below.
            if (vITEM.a_vItemData.a_vUseSTATs.Length <= iIndex)
                continue;

            if (vITEM.a_vItemData.a_vUseSTATs[iIndex] != TM_StatType.None)
			{
                GetItemStatTypeName(iIndex).gameObject.SetActive(true);
                GetItemStat(iIndex).gameObject.SetActive(true);

                // Alpha is set back to 1 because a previous item may have left this slot dimmed.
                // The name label takes the value label's RGB, so both share one tint.
                GetItemStat(iIndex).color = new Color(GetItemStat(iIndex).color.r, GetItemStat(iIndex).color.g, GetItemStat(iIndex).color.b, 1);
                GetItemStatTypeName(iIndex).GetComponent<UILabel>().color = new Color(GetItemStat(iIndex).color.r, GetItemStat(iIndex).color.g, GetItemStat(iIndex).color.b, 1);

                ResetLocalizeKEY(GetItemStatTypeName(iIndex), TM_FormulaData.GetStatTypename(vITEM.a_vItemData.a_vUseSTATs[iIndex]));
				GetItemStat(iIndex).text = InsertComma(vITEM.GetPureSTAT(vITEM.a_vItemData.a_vUseSTATs[iIndex]).ToString());

                // 잠금상태
                if (GetItemStatLock(iIndex))
                    GetItemStatLock(iIndex).SetActive(false);
			}

            // 잠금 체크
            TM_ItemGradeData gradeData = TM_ItemGradeData.GetItemGradeData(vITEM.a_eGrade);
            // This runs whether or not the slot was shown above, so a None slot past the grade's
            // count stays hidden but still gets its lock object shown. A null grade record skips
            // locking for every slot.
            if (gradeData != null && iIndex >= gradeData.a_iStatCount)
            {
                GetItemStat(iIndex).color = new Color(GetItemStat(iIndex).color.r, GetItemStat(iIndex).color.g, GetItemStat(iIndex).color.b, 0.2f);
                GetItemStatTypeName(iIndex).GetComponent<UILabel>().color = new Color(GetItemStat(iIndex).color.r, GetItemStat(iIndex).color.g, GetItemStat(iIndex).color.b, 0.2f);

                // 잠금상태
                if (GetItemStatLock(iIndex))
                    GetItemStatLock(iIndex).SetActive(true);

                GetItemStat(iIndex).text = string.Empty;
            }
		}
	}

	protected void ResetOption(TM_ItemBase vITEM)
	{		
        // Every option row is hidden first, and only as many rows as the item has options are
        // shown again.
        for (int iIndex = 0; iIndex < m_vOptionValues.Length; iIndex++)
        {
            if (GetItemOptionTypeName(iIndex) == null || GetItemOption(iIndex) == null)
                continue;

            GetItemOptionTypeName(iIndex).gameObject.SetActive(false);
            GetItemOption(iIndex).gameObject.SetActive(false);
        }

		int i = 0;
		// Rows are filled from index 0 in the order the dictionary yields its keys. The name text
		// combines the localized stat name and the rating text, and one rating color tints both
		// the name and the value.
		foreach (TM_StatType eSTAT in vITEM.a_dicItemOptions.Keys)
		{
            GetItemOptionTypeName(i).gameObject.SetActive(true);
            GetItemOption(i).gameObject.SetActive(true);

			string strSTAT = Localization.Get(TM_FormulaData.GetStatTypename(eSTAT));
			string strRATE = TM_FormulaData.GetOptionRATEtoSTR(vITEM.a_dicItemOptions[eSTAT].a_fOptionRating);
			Color vOptionRateColor = GetItemOptionRateColor( TM_FormulaData.GetOptionRATEtoINDEX(vITEM.a_dicItemOptions[eSTAT].a_fOptionRating) );
			
			ResetFormatKEY(GetItemOptionTypeName(i), "text_key_ui_format_itemrating", new object[]{strSTAT, strRATE});
			GetItemOptionTypeName(i).color = vOptionRateColor;
            GetItemOption(i).text = InsertComma(vITEM.a_dicItemOptions[eSTAT].GetSTAT(eSTAT).ToString());
            GetItemOption(i).color = vOptionRateColor;

			i++;
        }
	}

	protected void ResetSkill(TM_ItemBase vITEM)
	{
        // The skill block shows only for weapon-part items that have a skill; any other item hides
        // it, so an earlier weapon's skill is not left visible.
        if(vITEM.a_vItemData.a_eEquipPartID==TM_EquipPart.weapon &&
            vITEM.a_vItemSkill!=null)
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

    public void ActiveOptionLabel( bool bActive )
    {
        if (null == m_vItemIconCtrl)
        {
            return;
        }

        m_vItemIconCtrl.ActiveOptionLabel(bActive);
    }

    /// <summary>
    /// The package type uses the shop description keys and a lower bound of 0.85, and every other
    /// type uses the general keys and 0.5. The upper bound is always rating 1, and each label takes
    /// the color for rating 1. Example: a package entry reads "name (low~high)", where low is
    /// GetOptionRATEtoSTR(0.85) and high is GetOptionRATEtoSTR(1).
    /// </summary>
    public void ResetAtlasSampleOptionLabel( List<TM_ItemOptionData> vOptionList, TM_AtlasType eType )
    {
        float fRate;
        switch(eType)
        {
        case TM_AtlasType.package:
			if( null != m_vAtlasSampleOptionDescLabel )
			{
				if( ( 0 < m_vAtlasSampleOptionDescLabel.Length ) && ( m_vAtlasSampleOptionDescLabel[0] != null ) )
				{
				    ResetLocalizeKEY( m_vAtlasSampleOptionDescLabel[0], "text_key_ui_item_option_shop_01" );
				}
				if( ( 1 < m_vAtlasSampleOptionDescLabel.Length ) && ( m_vAtlasSampleOptionDescLabel[1] != null ) )
				{
				    ResetLocalizeKEY( m_vAtlasSampleOptionDescLabel[1], "text_key_ui_item_option_shop_02" );
				}
            }
            fRate = 0.85f;
            break;
        default:
			if( null != m_vAtlasSampleOptionDescLabel )
			{
				if( ( 0 < m_vAtlasSampleOptionDescLabel.Length ) && ( m_vAtlasSampleOptionDescLabel[0] != null ) )
				{
				    ResetLocalizeKEY( m_vAtlasSampleOptionDescLabel[0], "text_key_ui_item_option_01" );
				}
				if( (1 < m_vAtlasSampleOptionDescLabel.Length ) && ( m_vAtlasSampleOptionDescLabel[1] != null ) )
				{
				    ResetLocalizeKEY( m_vAtlasSampleOptionDescLabel[1], "text_key_ui_item_option_02" );
				}
			}
            fRate = 0.5f;
            break;
        }

        // All sample labels are hidden first, then label i is shown for list entry i, so labels
        // beyond the list count stay hidden.
        for (int i = 0; i < m_vAtlasSampleOptionLabel.Length; i++)
        {
            m_vAtlasSampleOptionLabel[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < vOptionList.Count; i++)
		{
            string strSetLabel = string.Format("{0} ({1}~{2})", Localization.Get(TM_FormulaData.GetStatTypename(vOptionList[i].a_eStatType)),
											TM_FormulaData.GetOptionRATEtoSTR(fRate),
											TM_FormulaData.GetOptionRATEtoSTR(1));
            m_vAtlasSampleOptionLabel[i].gameObject.SetActive(true);
            m_vAtlasSampleOptionLabel[i].text = strSetLabel;
            m_vAtlasSampleOptionLabel[i].color = GetItemOptionRateColor( TM_FormulaData.GetOptionRATEtoINDEX(1) );
        }
    }

    /// <summary>
    /// Returns null when the array is missing or the index is past its end, and ResetStat skips
    /// such a slot. It is virtual so a subclass can map slots to other widgets.
    /// </summary>
    protected virtual UILocalize GetItemStatTypeName( int iIndex )
    {
        return (m_vStatNames != null && iIndex < m_vStatNames.Length) ? m_vStatNames[iIndex] : null;
    }

    protected virtual UILabel GetItemStat( int iIndex )
    {
        return (m_vStatValues != null && iIndex < m_vStatValues.Length) ? m_vStatValues[iIndex] : null;
    }

    protected virtual GameObject GetItemStatLock( int iIndex )
    {
        return (m_vStatLocks != null && iIndex < m_vStatLocks.Length) ? m_vStatLocks[iIndex] : null;
    }

    protected virtual UILabel GetItemOptionTypeName( int iIndex )
    {
        return (m_vOptionNames != null && iIndex < m_vOptionNames.Length) ? m_vOptionNames[iIndex] : null;
    }

    protected virtual UILabel GetItemOption( int iIndex )
    {
        return (m_vOptionValues != null && iIndex < m_vOptionValues.Length) ? m_vOptionValues[iIndex] : null;
    }

    /// <summary>
    /// Falls back to white when the index is past the end of the color array.
    /// </summary>
    protected virtual Color GetItemOptionRateColor( int iIndex )
    {
        return (m_vOptionRatingColors != null && iIndex < m_vOptionRatingColors.Length) ? m_vOptionRatingColors[iIndex] : Color.white;
    }
}
