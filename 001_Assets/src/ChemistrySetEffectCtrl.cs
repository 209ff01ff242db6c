/*
 * Draws the link lines between equipment slots, tinted with the color of the shared element. For
 * each chemistry chart entry, a thin line joins two parts whose equipped gear shares element and
 * set group. A thick line joins two parts that share only the element. Each part's color marker
 * shows the equipped gear's element, or is hidden when the part is empty. ResetUI reads the
 * account's own character, while ResetChemiLine uses a given character for the lines and a
 * caller-supplied gear array for the markers.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Chemistry Set Effect Ctrl")]
public class TM_ChemistrySetEffectCtrl : TM_SimpleComp
{
    // 쾅쾅쾅 링크에 보여질 이펙트 종류
    public enum TM_ChemistryLineType
    {
        none = 0,
        line1,
        line2,
        line3,
        line4,
        line5,
        line6,
        line7,
        line8,
        line9,
        line10,
        line11,
        line12,
        line13,
        line14,
        line15,
        line16,
        line17,
        line18,
        /// <summary>
        /// Loop bound: line types 1 through 18 are iterated, each matching the chart row with the
        /// same id.
        /// </summary>
        count
    }

    // 라인의 굵기
    public enum TM_ChemistryLineThickType
    {
        none = 0,
        thin,
        thick,
        count
    }

    /// <summary>
    /// One sprite per line type, at index type minus one; the color set is indexed by equip part
    /// directly.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vThinSet;
    [SerializeField]
    protected UISprite[] m_vThickSet;
    [SerializeField]
    protected UISprite[] m_vItemColorSet;

    /// <summary>
    /// 타입에 따른 카테고리 연결 라인이미지 가져오기
    /// </summary>
    /// <param name="eType"> thin </param>
    protected virtual UISprite GetThinSet(TM_ChemistryLineType eType)
    {
        // Only the upper bound is checked; a type past the end of the array gives null.
        return ((m_vThinSet != null) && ((int)eType -1 < m_vThinSet.Length)) ? m_vThinSet[(int)eType - 1] : null;
    }

    /// <summary>
    /// 타입에 따른 속성매칭 라인이미지 가져오기
    /// </summary>
    protected virtual UISprite GetThickSet(TM_ChemistryLineType eType)
    {
        return ((m_vThickSet != null) && ((int)eType - 1 < m_vThickSet.Length)) ? m_vThickSet[(int)eType - 1] : null;
    }

    protected virtual UISprite GetItemColorSet(TM_EquipPart eType)
    {
        return ((m_vItemColorSet != null) && ((int)eType < m_vItemColorSet.Length)) ? m_vItemColorSet[(int)eType] : null;
    }

    public void ResetUI()
    {
        // Starts at 1 because chart ids and line types begin at 1; rows missing from the chart
        // leave their sprites as they were.
        for (int i = 1; i < (int)TM_ChemistryLineType.count; ++i)
        {
            TM_ItemChemiData vData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, i);
            if (vData == null)
                continue;

            GetThinSet((TM_ChemistryLineType)i).gameObject.SetActive(IsEnableObject(GetThinSet((TM_ChemistryLineType)i), (TM_EquipPart)vData.a_iPartOne,
                (TM_EquipPart)vData.a_iPartTwo, TM_ChemistryLineThickType.thin));
            GetThickSet((TM_ChemistryLineType)i).gameObject.SetActive(IsEnableObject(GetThickSet((TM_ChemistryLineType)i), (TM_EquipPart)vData.a_iPartOne,
                (TM_EquipPart)vData.a_iPartTwo, TM_ChemistryLineThickType.thick));
        }

        // Every equip part below max gets its marker, so the color array must cover every part.
        for (int i = 0; i < (int)TM_EquipPart.max; ++i)
        {
            var vCurrentGear = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetGearItem((TM_EquipPart)i);
            if (vCurrentGear != null)
            {
                GetItemColorSet((TM_EquipPart)i).gameObject.SetActive(true);
                SetLineColor(GetItemColorSet((TM_EquipPart)i), vCurrentGear.a_vItemData.a_eElementType);
            }
            else
                GetItemColorSet((TM_EquipPart)i).gameObject.SetActive(false);
        }
    }

    public void ResetChemiLine(TM_GearItem[] vGearItem, TM_CharacterCtrl vChar)
    {
        for (int i = 1; i < (int)TM_ChemistryLineType.count; ++i)
        {
            TM_ItemChemiData vData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, i);
            if (vData == null)
                continue;

            GetThinSet((TM_ChemistryLineType)i).gameObject.SetActive(IsEnableObject(GetThinSet((TM_ChemistryLineType)i), (TM_EquipPart)vData.a_iPartOne,
                (TM_EquipPart)vData.a_iPartTwo, TM_ChemistryLineThickType.thin, vChar));
            GetThickSet((TM_ChemistryLineType)i).gameObject.SetActive(IsEnableObject(GetThickSet((TM_ChemistryLineType)i), (TM_EquipPart)vData.a_iPartOne,
                (TM_EquipPart)vData.a_iPartTwo, TM_ChemistryLineThickType.thick, vChar));
        }

        // vGearItem is indexed by part, so it needs at least one entry per equip part.
        for (int i = 0; i < (int)TM_EquipPart.max; ++i)
        {
            if (vGearItem[i] != null)
            {
                GetItemColorSet((TM_EquipPart)i).gameObject.SetActive(true);
                SetLineColor(GetItemColorSet((TM_EquipPart)i), vGearItem[i].a_vItemData.a_eElementType);
            }
            else
                GetItemColorSet((TM_EquipPart)i).gameObject.SetActive(false);
        }
    }

    protected bool IsEnableObject(UISprite vSprite, TM_EquipPart ePart1, TM_EquipPart ePart2, TM_ChemistryLineThickType eLineType, TM_CharacterCtrl vChar=null)
    {
        // The account character's gear is read first and is replaced by vChar's gear whenever a
        // character is passed.
        var vLeftGear = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetGearItem(ePart1);
        var vRightGear = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetGearItem(ePart2);
        if (vChar != null)
        {
            vLeftGear = vChar.a_vCharacterDB.GetGearItem(ePart1);
            vRightGear = vChar.a_vCharacterDB.GetGearItem(ePart2);
        }

        if (vLeftGear != null && vRightGear != null)
        {
            // An element match alone enables the thick line; the thin line also needs the same set
            // group, so any shown thin line also has its thick line shown.
            if (vLeftGear.a_vItemData.a_eElementType == vRightGear.a_vItemData.a_eElementType)
            {
                if (eLineType == TM_ChemistryLineThickType.thick)
                {
                    // Tinting happens here as a side effect; a sprite that ends up hidden keeps
                    // its previous color.
                    SetLineColor(vSprite, vLeftGear.a_vItemData.a_eElementType);
                    return true;
                }
                else if (eLineType == TM_ChemistryLineThickType.thin)
                {
                    if (vLeftGear.a_vItemData.a_iSetGroup == vRightGear.a_vItemData.a_iSetGroup)
                    {
                        SetLineColor(vSprite, vLeftGear.a_vItemData.a_eElementType);
                        return true;
                    }
                }
            }
        }

        // Also false when either part has no gear.
        return false;
    }

    protected void SetLineColor(UISprite vSprite, TM_ElementType eType)
    {
        if (vSprite != null)
        {
            vSprite.color = TM_ItemCtrl.GetElementTypeColor(eType);
        }
    }
}
