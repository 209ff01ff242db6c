/*
 * Fills a before/after comparison panel for a gear item that is being upgraded or transcended.
 * Callers set a_vItem (before) and a_vAfterItem (after), then call ResetINFO. ResetINFO fills, in
 * fixed order, the item and transcendence labels, the row captions, the before values, the after
 * values, the differences and then the up/down arrows. Each row is looked up through a getter by
 * its TM_InfoTextType slot, so every serialized array is laid out in enum order, and a missing or
 * short array just skips that row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

[AddComponentMenu( "TMComponent/Item Result Ctrl" )]
public class TM_ItemResultCtrl : TM_SimpleComp
{
    /// <summary>
    /// Each member is also an index into every serialized row array. stat1..stat3 are the integers
    /// 1..3 that the stat loops cast from, option1..option4 are consecutive so an option cursor can
    /// be incremented once per option, and count is one past the last row.
    /// </summary>
    public enum TM_InfoTextType
    {
        rarity  = 0,
        stat1,
        stat2,
        stat3,
        elemental,
        option1,
        option2,
        option3,
        option4,
        skill,                  //!< 스킬 이름
        skillimg,               //!< 스킬 이미지
        newstat,                //!< 새로운 스탯 항목 개방
        newoption,              //!< 새로운 옵션 항목 개방
        count,
    }

    public enum TM_TransecendTextType
    {
        cur_maxlv       = 0,    //!< 현재 초월에서의 최대 레벨
        cur_transcount,         //!< 현재 초월에서의 초월 횟수
        after_maxlv,            //!< 초월 후 획득하는 최대 레벨
        after_transcount,       //!< 초월 후 획득하는 초월 횟수
        count,
    }

    [SerializeField]
    protected GameObject m_vItemUI;

    [SerializeField]
    protected UILabel m_vItemElementName;

    /// <summary>
    /// Indexed by TM_TransecendTextType; ResetItemINFO only writes to entries that carry a UILabel.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vTransecendTextSet;

    /// <summary>
    /// Caption per row, indexed by TM_InfoTextType like the four row arrays below; ResetInfoTextSet
    /// fills it from the after item.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vInfoTextSet;              //!< Text only

    [SerializeField]
    protected GameObject[] m_vInfoValueSet;             //!< Text + Value

    [SerializeField]
    protected GameObject[] m_vInfoAfterValueSet;        //!< Text + Value + AfterValue

    [SerializeField]
    protected GameObject[] m_vInfoAddValueSet;          //!< Text + Value + AfterValue + AddValue

    [SerializeField]
    protected UISprite[] m_vInfoImageSet;               //!< Text + Value + AfterValue + AddValue + Image(Not Necessary)

    /// <summary>
    /// Colour per option rating tier, indexed by the tier from TM_FormulaData.GetOptionRATEtoINDEX;
    /// a tier past the end of the array gives white in GetItemOptionRateColor.
    /// </summary>
    [SerializeField]
    protected TM_ColorCtrl[] m_vOptionColor;            //!< 등급별 색상

    /// <summary>
    /// One entry per base stat, indexed 0..2, shown when that stat's before value is 0; it is
    /// indexed without a length check, so it needs an entry for every stat row in use.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vBeforeLock;               //!< 이전 스탯표시 잠금.

    /// <summary>
    /// Same layout as m_vBeforeLock, but driven by the after values in ResetInfoAfterValueSet.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vLock;                     //!< 이후 스탯표시 잠금.

    /// <summary>
    /// Both items and their item data must be set before ResetINFO, which otherwise returns without
    /// changing anything.
    /// </summary>
    protected TM_GearItem m_vItem;                      //!< 초월 또는 강화 시에 표시 할 이전 아이템.
    protected TM_GearItem m_vAfterItem;                 //!< 초월 또는 강화 시에 표시 할 이후 아이템.

    /// <summary>
    /// Each getter returns null instead of throwing when its array is unassigned or shorter than
    /// the slot, which lets the Init loops run up to count.
    /// </summary>
    protected virtual GameObject GetTransecendText(TM_TransecendTextType eType)
    {
        return (m_vTransecendTextSet != null && (int)eType < m_vTransecendTextSet.Length) ? m_vTransecendTextSet[(int)eType] : null;
    }

    protected virtual GameObject GetInfoText( TM_InfoTextType eType )
    {
        return (m_vInfoTextSet != null && (int)eType < m_vInfoTextSet.Length) ? m_vInfoTextSet[(int)eType] : null;
    }

    protected virtual GameObject GetInfoValue(TM_InfoTextType eType)
    {
        return (m_vInfoValueSet != null && (int)eType < m_vInfoValueSet.Length) ? m_vInfoValueSet[(int)eType] : null;
    }

    protected virtual GameObject GetInfoAfterValue(TM_InfoTextType eType)
    {
        return (m_vInfoAfterValueSet != null && (int)eType < m_vInfoAfterValueSet.Length) ? m_vInfoAfterValueSet[(int)eType] : null;
    }

    protected virtual GameObject GetInfoAddValue(TM_InfoTextType eType)
    {
        return (m_vInfoAddValueSet != null && (int)eType < m_vInfoAddValueSet.Length) ? m_vInfoAddValueSet[(int)eType] : null;
    }

    protected virtual UISprite GetInfoImage(TM_InfoTextType eType)
    {
        return (m_vInfoImageSet != null && (int)eType < m_vInfoImageSet.Length) ? m_vInfoImageSet[(int)eType] : null;
    }

    protected virtual Color GetItemOptionRateColor(int iIndex)
    {
        return (m_vOptionColor != null && iIndex < m_vOptionColor.Length) ? m_vOptionColor[iIndex].a_vColor : Color.white;
    }
    
    /// <summary>
    /// The steps must keep this order. ResetInfoImageSet hides the value, after-value and
    /// difference rows of any stat that is 0 on both items, so running it earlier would let the
    /// later steps switch those rows back on.
    /// </summary>
    public void ResetINFO(bool bMixCheck)
    {
        if (m_vItem == null || m_vItem.a_vItemData == null)
            return;

        if (m_vAfterItem == null || m_vAfterItem.a_vItemData == null)
            return;

        ResetItemINFO();
        ResetInfoTextSet();
        ResetInfoValueSet();
        ResetInfoAfterValueSet();
        ResetInfoAddValueSet();
        ResetInfoImageSet();

        // 초월 또는 강화 시에는 유저의 선택에 따라 나타나는 화살표와 변동값 숨김
        if (!bMixCheck)
        {
            // bMixCheck is false here, so this deactivates the before values, differences and
            // arrows for rarity through option4.
            HideMixResultInfo(bMixCheck);
        }
    }

    protected void ResetItemINFO()
    {
        // The item widget shows the after item, while the element name and colour below come from
        // the before item.
        if(m_vItemUI && m_vItemUI.GetComponent<TM_ItemCtrl>())
        {
            m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vAfterItem, TM_InventoryIconType.big);
        }

        if(m_vItemElementName)
        {
            m_vItemElementName.text     = Localization.Get(TM_ItemCtrl.GetElementTypeName(m_vItem.a_vItemData.a_eElementType)) + " " + Localization.Get("text_key_ui_element");
            Color vTmp                  = TM_ItemCtrl.GetElementTypeColor(m_vItem.a_vItemData.a_eElementType);
            // Alpha is forced to 1 so the label is opaque whatever alpha the element colour
            // carries.
            m_vItemElementName.color    = new Color(vTmp.r, vTmp.g, vTmp.b, 1);
        }

        if(GetTransecendText(TM_TransecendTextType.cur_maxlv) != null && GetTransecendText(TM_TransecendTextType.cur_maxlv).GetComponent<UILabel>())
        {
            GetTransecendText(TM_TransecendTextType.cur_maxlv).GetComponent<UILabel>().text = m_vItem.a_iMaxUpgrade.ToString();
        }

        if(GetTransecendText(TM_TransecendTextType.cur_transcount) != null && GetTransecendText(TM_TransecendTextType.cur_transcount).GetComponent<UILabel>())
        {
            // Shown as the current count out of a fixed 10, e.g. a_iTranscendence 3 gives "3/10".
            GetTransecendText(TM_TransecendTextType.cur_transcount).GetComponent<UILabel>().text = m_vItem.a_iTranscendence.ToString() + "/" + 10.ToString();
        }

        if (GetTransecendText(TM_TransecendTextType.after_maxlv) != null && GetTransecendText(TM_TransecendTextType.after_maxlv).GetComponent<UILabel>())
        {
            // The next max level is 20 plus 2 per transcendence after this step: a_iTranscendence
            // 3 gives 20 + 4 * 2 = 28.
            GetTransecendText(TM_TransecendTextType.after_maxlv).GetComponent<UILabel>().text = (20 + ((m_vItem.a_iTranscendence + 1) * 2)).ToString();
        }

        if (GetTransecendText(TM_TransecendTextType.after_transcount) != null && GetTransecendText(TM_TransecendTextType.after_transcount).GetComponent<UILabel>())
        {
            GetTransecendText(TM_TransecendTextType.after_transcount).GetComponent<UILabel>().text = (m_vItem.a_iTranscendence + 1).ToString() + "/" + 10.ToString();
        }
    }

    /// <summary>
    /// Captions take stat names from the after item's stat list, so a stat row that the after item
    /// lacks keeps whatever active state it already had.
    /// </summary>
    protected void ResetInfoTextSet()
    {
        // 기본 스탯을 표시합니다.
        for (int iIdx = 1; iIdx <= 3; ++iIdx)
        {
            if (GetInfoText((TM_InfoTextType)iIdx) != null)
            {
                int iStatIdx = iIdx - 1;            // 1 부터 시작이라서.

                if (iStatIdx >= m_vAfterItem.a_vItemData.a_vUseSTATs.Length)
                    continue;

                GetInfoText((TM_InfoTextType)iIdx).SetActive(true);
                ResetLocalizeKEY(GetInfoText((TM_InfoTextType)iIdx).GetComponent<UILocalize>(), TM_FormulaData.GetStatTypename(m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx]));
            }
        }

        // 옵션 스탯을 표시합니다.
        for (TM_InfoTextType eType = TM_InfoTextType.option1; eType < TM_InfoTextType.option4; ++eType)
        {
            if (GetInfoText(eType) != null)
                GetInfoText(eType).SetActive(false);
        }

        // Option captions are filled in the dictionary's enumeration order, one slot per entry
        // starting at option1. Each caption puts the stat name and rating string through the
        // format key and is coloured by rating tier.
        TM_InfoTextType ePivotOption = TM_InfoTextType.option1;
        if (GetInfoText(ePivotOption) != null)
        {
            foreach (TM_StatType eStatType in m_vAfterItem.a_dicItemOptions.Keys)
            {
                string strStatName = Localization.Get(TM_FormulaData.GetStatTypename(eStatType));
                string strRate = TM_FormulaData.GetOptionRATEtoSTR(m_vAfterItem.a_dicItemOptions[eStatType].a_fOptionRating);
                Color vRateColor = GetItemOptionRateColor( TM_FormulaData.GetOptionRATEtoINDEX( m_vAfterItem.a_dicItemOptions[eStatType].a_fOptionRating ) );

                GetInfoText(ePivotOption).SetActive(true);
                ResetFormatKEY(GetInfoText(ePivotOption).GetComponent<UILabel>(), "text_key_ui_format_itemrating", strStatName, strRate);
                GetInfoText(ePivotOption).GetComponent<UILabel>().color = vRateColor;
                ePivotOption++;
            }
        }

        if (GetInfoText(TM_InfoTextType.skill))
        {
            GetInfoText(TM_InfoTextType.skill).SetActive(false);
        }

        if (GetInfoText(TM_InfoTextType.newstat))
        {
            // The new-stat notice appears only when the two items use a different number of base
            // stats, e.g. 2 before and 3 after.
            GetInfoText(TM_InfoTextType.newstat).SetActive((m_vItem.a_vItemData.a_vUseSTATs.Length == m_vAfterItem.a_vItemData.a_vUseSTATs.Length) ? false : true);
        }

        if (GetInfoText(TM_InfoTextType.newoption))
        {
            GetInfoText(TM_InfoTextType.newoption).SetActive(false);
        }
    }

    /// <summary>
    /// Before values come from GetPureSTAT on the before item; a stat worth 0 hides its value label
    /// and shows its before-lock instead.
    /// </summary>
    protected void ResetInfoValueSet()
    {
        if (GetInfoValue(TM_InfoTextType.rarity) != null)
        {
            GetInfoValue(TM_InfoTextType.rarity).SetActive(true);
            ResetLocalizeKEY(GetInfoValue(TM_InfoTextType.rarity).GetComponent<UILocalize>(), TM_ItemCtrl.GetGradeName(m_vItem.a_eGrade));

            if (GetInfoValue(TM_InfoTextType.rarity).GetComponent<UILabel>())
            {
                GetInfoValue(TM_InfoTextType.rarity).GetComponent<UILabel>().color = TM_ItemCtrl.GetGradeColor(m_vItem.a_eGrade);
            }
        }

        // 기본 스탯을 표시합니다. ( Real Value )
        for (int iIdx = 1; iIdx <= 3; ++iIdx)
        {
            if (GetInfoValue((TM_InfoTextType)iIdx) != null)
            {
                int iStatIdx = iIdx - 1;            // 1 부터 시작이라서.

                if (iStatIdx >= m_vItem.a_vItemData.a_vUseSTATs.Length)
                    continue;

                int iValue = m_vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[iStatIdx]);
                GetInfoValue((TM_InfoTextType)iIdx).SetActive((iValue == 0) ? false : true);

                ResetWealth(GetInfoValue((TM_InfoTextType)iIdx).GetComponent<UILabel>(), iValue);
                m_vBeforeLock[iStatIdx].SetActive((iValue == 0) ? true : false);
            }
        }

        for (TM_InfoTextType eType = TM_InfoTextType.option1; eType < TM_InfoTextType.option4; ++eType)
        {
            if (GetInfoValue(eType) != null)
                GetInfoValue(eType).SetActive(false);
        }

        // 최대치 갱신
        m_vItem.UpdateSTATs();

        // 기본 "옵션" 텍스트
        TM_InfoTextType ePivotOption = TM_InfoTextType.option1;
        // The preceding UpdateSTATs lets option values be read from the refreshed item. Each
        // non-null option fills the next slot from option1 on, and null entries are skipped
        // without using a slot.
        if (GetInfoValue(ePivotOption) != null)
        {
            foreach (TM_ItemOptionBase vITEM_OPTION in m_vItem.a_dicItemOptions.Values)
            {
                if (vITEM_OPTION == null)
                    continue;

                int iValue = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);
                GetInfoValue(ePivotOption).SetActive(true);
                GetInfoValue(ePivotOption).GetComponent<UILabel>().text = iValue.ToString();
                ePivotOption++;
            }
        }

        // 기본 스킬 스킬 이미지
        if (GetInfoValue(TM_InfoTextType.skill))
        {
            GetInfoValue(TM_InfoTextType.skill).SetActive(false);
        }

        if (GetInfoValue(TM_InfoTextType.skillimg))
        {
            GetInfoValue(TM_InfoTextType.skillimg).SetActive(false);
        }

        // 새로운 스탯, 옵션.
        if (GetInfoValue(TM_InfoTextType.newstat))
        {
            GetInfoValue(TM_InfoTextType.newstat).SetActive(false);
        }

        if (GetInfoValue(TM_InfoTextType.newoption))
        {
            GetInfoValue(TM_InfoTextType.newoption).SetActive(false);
        }
    }

    /// <summary>
    /// After values use GetItemVirtualSTAT with the after item's grade, upgrade and reinforce level
    /// rather than GetPureSTAT. Every row from rarity to count is deactivated first, and slots past
    /// an array's end come back null from the getter and are skipped.
    /// </summary>
    protected void ResetInfoAfterValueSet()
    {
        // Init
        for (TM_InfoTextType Type = TM_InfoTextType.rarity; Type <= TM_InfoTextType.count; ++Type)
        {
            if (GetInfoAfterValue(Type) != null)
                GetInfoAfterValue(Type).SetActive(false);
        }

        if (GetInfoAfterValue(TM_InfoTextType.rarity) != null)
        {
            GetInfoAfterValue(TM_InfoTextType.rarity).SetActive(true);
            ResetLocalizeKEY(GetInfoAfterValue(TM_InfoTextType.rarity).GetComponent<UILocalize>(), TM_ItemCtrl.GetGradeName(m_vAfterItem.a_eGrade));

            if (GetInfoAfterValue(TM_InfoTextType.rarity).GetComponent<UILabel>())
            {
                GetInfoAfterValue(TM_InfoTextType.rarity).GetComponent<UILabel>().color = TM_ItemCtrl.GetGradeColor(m_vAfterItem.a_eGrade);
            }
        }

        // 기본 스탯을 표시합니다. ( After Value )
        for (int iIdx = 1; iIdx <= 3; ++iIdx)
        {
            if (GetInfoAfterValue((TM_InfoTextType)iIdx) != null)
            {
                int iStatIdx = iIdx - 1;            // 1 부터 시작이라서.

                if (iStatIdx >= m_vAfterItem.a_vItemData.a_vUseSTATs.Length)
                    continue;

                int iValue = m_vAfterItem.GetItemVirtualSTAT(m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx], m_vAfterItem.a_eGrade, m_vAfterItem.a_iUpgrade, m_vAfterItem.a_iReinforce );
                GetInfoAfterValue((TM_InfoTextType)iIdx).SetActive((iValue == 0) ? false : true);

                ResetFormatKEY(GetInfoAfterValue((TM_InfoTextType)iIdx).GetComponent<UILabel>(), "text_key_ui_format_wealth", iValue);
                // An after value of 0 hides the row and shows the after lock for that stat.
                m_vLock[iStatIdx].SetActive((iValue == 0) ? true : false);
            }
        }

        // 최대치 갱신
        m_vAfterItem.UpdateSTATs();

        // 기본 "옵션" 텍스트
        TM_InfoTextType ePivotOption = TM_InfoTextType.option1;
        if (GetInfoAfterValue(ePivotOption) != null)
        {
            foreach (TM_ItemOptionBase vITEM_OPTION in m_vAfterItem.a_dicItemOptions.Values)
            {
                if (vITEM_OPTION == null)
                    continue;

                int iValue = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);
                GetInfoAfterValue(ePivotOption).SetActive(true);
                GetInfoAfterValue(ePivotOption).GetComponent<UILabel>().text = iValue.ToString();
                ePivotOption++;
            }
        }
    }

    /// <summary>
    /// Base-stat differences are shown only where both items use the same stat in that position and
    /// the pure values differ. The difference is unsigned, so 100 before and 80 after shows 20, and
    /// the arrow from ResetInfoImageSet gives the direction.
    /// </summary>
    protected void ResetInfoAddValueSet()
    {
        // Init
        for (TM_InfoTextType Type = TM_InfoTextType.rarity; Type <= TM_InfoTextType.count; ++Type)
        {
            if (GetInfoAddValue(Type) != null)
                GetInfoAddValue(Type).SetActive(false);
        }

        // 기본 스탯을 표시합니다. ( Add Value )
        for (int iIdx = 1; iIdx <= 3; ++iIdx)
        {
            if (GetInfoAddValue((TM_InfoTextType)iIdx) != null)
            {
                int iStatIdx = iIdx - 1;            // 1 부터 시작이라서.

                if (iStatIdx >= m_vItem.a_vItemData.a_vUseSTATs.Length)
                    continue;

                if (m_vItem.a_vItemData.a_vUseSTATs[iStatIdx] == m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx])
                {
                    int iValue = m_vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[iStatIdx]);
                    int iAfterValue = m_vAfterItem.GetPureSTAT(m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx]);

                    if (iValue != iAfterValue)
                    {
                        GetInfoAddValue((TM_InfoTextType)iIdx).SetActive(true);
                        GetInfoAddValue((TM_InfoTextType)iIdx).GetComponent<UILabel>().text = InsertComma(Mathf.Abs(iValue - iAfterValue).ToString());
                    }
                }
            }
        }

        // 기본 옵션 스탯을 표시합니다. ( Add Value )
        List<int> vBeforeValues = new List<int>();
        // Option differences pair before and after options by position in each dictionary's
        // enumeration order, not by stat type, and nulls are skipped on both sides. This first
        // pass only collects the before values; its cursor is not read afterwards.
        TM_InfoTextType ePivotOption = TM_InfoTextType.option1;
        m_vItem.UpdateSTATs();

        foreach (TM_ItemOptionBase vITEM_OPTION in m_vItem.a_dicItemOptions.Values)
        {
            if (vITEM_OPTION == null)
                continue;

            int i = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);
            vBeforeValues.Add(i);

            ePivotOption++;
        }

        // After Value
        ePivotOption = TM_InfoTextType.option1;
        int j = 0;

        m_vAfterItem.UpdateSTATs();

        foreach (TM_ItemOptionBase vITEM_OPTION in m_vAfterItem.a_dicItemOptions.Values)
        {
            if (vITEM_OPTION == null)
                continue;

            int i = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);

            // An after option with no counterpart at the same position is compared against 0, e.g.
            // a new option worth 15 shows 15. A pair such as 120 and 150 shows 30, and equal
            // values hide the slot.
            int iBefore = (j < vBeforeValues.Count) ? vBeforeValues[j] : 0;

            if (GetInfoAddValue(ePivotOption) != null)
            {
                GetInfoAddValue(ePivotOption).SetActive((i - iBefore == 0) ? false : true);
            }

            if (GetInfoAddValue(ePivotOption) != null)
            {
                // Unlike the base stats, this difference is signed: 120 before and 100 after shows
                // -20.
                GetInfoAddValue(ePivotOption).GetComponent<UILabel>().text = (i - iBefore).ToString();
            }

            ePivotOption++;
            j++;
        }
    }

    /// <summary>
    /// Arrows for base stats follow the same pairing rule as ResetInfoAddValueSet: icon_up when the
    /// after value is larger, icon_down when it is smaller, and hidden when the two are equal.
    /// </summary>
    protected void ResetInfoImageSet()
    {
        // Init
        for (TM_InfoTextType Type = TM_InfoTextType.rarity; Type <= TM_InfoTextType.count; ++Type)
        {
            if (GetInfoImage(Type) != null)
                GetInfoImage(Type).gameObject.SetActive(false);
        }

        // 기본 스탯을 표시합니다. ( Image )
        for (int iIdx = 1; iIdx <= 3; ++iIdx)
        {
            if (GetInfoImage((TM_InfoTextType)iIdx) != null)
            {
                int iStatIdx = iIdx - 1;            // 1 부터 시작이라서.

                if (iStatIdx >= m_vItem.a_vItemData.a_vUseSTATs.Length)
                    continue;

                if (m_vItem.a_vItemData.a_vUseSTATs[iStatIdx] == m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx])
                {
                    int iValue = m_vItem.GetPureSTAT(m_vItem.a_vItemData.a_vUseSTATs[iStatIdx]);
                    int iAfterValue = m_vAfterItem.GetPureSTAT(m_vAfterItem.a_vItemData.a_vUseSTATs[iStatIdx]);

                    if (iValue != iAfterValue)
                    {
                        GetInfoImage((TM_InfoTextType)iIdx).gameObject.SetActive(true);
                        GetInfoImage((TM_InfoTextType)iIdx).spriteName = (iValue < iAfterValue) ? "icon_up" : "icon_down";
                    }
                    // A stat worth 0 on both items has every column of its row hidden, including
                    // the value rows switched on by the earlier steps.
                    if (iValue == 0 && iAfterValue == 0)
                    {
                        if (GetInfoValue((TM_InfoTextType)iIdx) != null)
                            GetInfoValue((TM_InfoTextType)iIdx).SetActive(false);

                        if (GetInfoAfterValue((TM_InfoTextType)iIdx) != null)
                            GetInfoAfterValue((TM_InfoTextType)iIdx).SetActive(false);

                        if (GetInfoAddValue((TM_InfoTextType)iIdx) != null)
                            GetInfoAddValue((TM_InfoTextType)iIdx).SetActive(false);

                        if (GetInfoImage((TM_InfoTextType)iIdx) != null)
                            GetInfoImage((TM_InfoTextType)iIdx).gameObject.SetActive(false);
                    }
                }
            }
        }

        // 기본 옵션 스탯을 표시합니다. ( Image )
        List<int> vBeforeValues = new List<int>();
        TM_InfoTextType ePivotOption = TM_InfoTextType.option1;
        m_vItem.UpdateSTATs();

        foreach (TM_ItemOptionBase vITEM_OPTION in m_vItem.a_dicItemOptions.Values)
        {
            if (vITEM_OPTION == null)
                continue;

            int i = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);
            vBeforeValues.Add(i);

            ePivotOption++;
        }

        // After Value
        ePivotOption = TM_InfoTextType.option1;
        int j = 0;

        m_vAfterItem.UpdateSTATs();

        foreach (TM_ItemOptionBase vITEM_OPTION in m_vAfterItem.a_dicItemOptions.Values)
        {
            if (vITEM_OPTION == null)
                continue;

            int i = vITEM_OPTION.GetSTAT(vITEM_OPTION.a_vItemOptionData.a_eStatType);

            int iBefore = (j < vBeforeValues.Count) ? vBeforeValues[j] : 0;

            // Option arrows only toggle visibility on a positional difference; their sprite name
            // is not set here, so it keeps whatever the prefab or an earlier call gave it.
            if (GetInfoImage(ePivotOption) != null)
            {
                GetInfoImage(ePivotOption).gameObject.SetActive((i - iBefore == 0) ? false : true);
            }

            ePivotOption++;
            j++;
        }
    }

    /// <summary>
    /// Toggles the Value, AddValue and Image columns of rarity through option4 together; captions
    /// and after values are left as they are.
    /// </summary>
    protected void HideMixResultInfo(bool bActive)
    {
        for (TM_InfoTextType Type = TM_InfoTextType.rarity; Type <= TM_InfoTextType.option4; ++Type)
        {
            if (GetInfoValue(Type) != null)
            {
                GetInfoValue(Type).SetActive(bActive);
            }

            if (GetInfoAddValue(Type) != null)
            {
                GetInfoAddValue(Type).SetActive(bActive);
            }

            if (GetInfoImage(Type) != null)
            {
                GetInfoImage(Type).gameObject.SetActive(bActive);
            }
        }
    }

    /// <summary>
    /// Setting either property does not refresh the display; ResetINFO has to be called afterwards.
    /// </summary>
    public TM_GearItem a_vItem
    {
        get { return m_vItem; }
        set { m_vItem = value; }
    }

    public TM_GearItem a_vAfterItem
    {
        get { return m_vAfterItem; }
        set { m_vAfterItem = value; }
    }
}
