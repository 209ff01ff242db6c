/*
 * Keeps, for each equip-part slot, a gear candidate that outranks what the character currently
 * wears, and opens a popup that offers those candidates. AddShiftITEM admits an item only when it
 * beats both the equipped item in its part and any candidate already cached there. Ranking comes
 * from CompareITEM: main stat first, then counts of options per rating bucket. DoOpenShiftCtrl
 * drops candidates that are already equipped or no longer in the inventory, then hands the cache
 * array to a TM_ShiftItemCtrl loaded from a prefab. The cache stays in the singleton until
 * ClearCache empties it.
 */
using UnityEngine;

[AddComponentMenu("")]
class TM_ShiftItemMGR : TM_SimpleMGR
{
#region Signleton this class
    private static TM_SingletonOBJ<TM_ShiftItemMGR> m_vInstance = new TM_SingletonOBJ<TM_ShiftItemMGR>();
    public static TM_ShiftItemMGR a_inst
    {
        get { return m_vInstance.a_inst; }
    }
#endregion
    protected TM_ShiftItemCtrl m_vCtrl;
    /// <summary>
    /// Indexed by the equip part cast to int, so every part value that reaches it must be below 10,
    /// or the index throws IndexOutOfRangeException.
    /// </summary>
    protected TM_GearItem[] m_vShiftItemCache = new TM_GearItem[10];

    public void AddShiftITEM(TM_GearItem vITEM)
    {
        if(vITEM == null) return;

        // First gate: the new item must beat the gear equipped in its part, or that part must be
        // empty.
        if(Inspection(vITEM, vITEM.a_vItemData.a_eEquipPartID))
        {
            if(m_vShiftItemCache[(int)vITEM.a_vItemData.a_eEquipPartID] == null)
            {
                m_vShiftItemCache[(int)vITEM.a_vItemData.a_eEquipPartID] = vITEM;
            } else if(m_vShiftItemCache[(int)vITEM.a_vItemData.a_eEquipPartID] != null && 
                Inspection(m_vShiftItemCache[(int)vITEM.a_vItemData.a_eEquipPartID], vITEM))
            {
                // An earlier candidate is replaced only when it ranks strictly below the new one;
                // on a tie the earlier candidate stays.
                m_vShiftItemCache[(int)vITEM.a_vItemData.a_eEquipPartID] = vITEM;
            }
        }
    }

    public void ClearCache()
    {
        for(int i = 0; i < m_vShiftItemCache.Length; i++)
        {
            m_vShiftItemCache[i] = null;
        }
    }

    /// <summary>
    /// Returns false when there is no character DB and true when nothing is equipped in ePart.
    /// Otherwise it returns true only if the equipped item ranks below vGear.
    /// </summary>
    private bool Inspection(TM_GearItem vGear, TM_EquipPart ePart)
    {
        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if(vDB == null) return false;

        if(vDB.a_vGEARs[(int)ePart] == null)
        {
            return true;
        }

        return Inspection(vDB.a_vGEARs[(int)ePart], vGear);
    }

	/// <summary>
	/// True only when vItem1 ranks strictly below vItem2; equal items give false.
	/// </summary>
	private bool Inspection(TM_GearItem vItem1, TM_GearItem vItem2) 
	{
		return (CompareITEM(vItem1, vItem2) < 0) ? true : false;
	}
		
    /// <summary>
    /// 메인스탯을 비교하고, 옵션등급을 비교해서 아이템의 스탯결과를 int형 리턴함
    /// </summary>
    /// <remarks>스탯이 낮으면 -1을, 같으면 0을, 높으면 1을 리턴</remarks>
    /// <returns>-1, 0, 1</returns>
    public int CompareITEM(TM_GearItem vItem1, TM_GearItem vItem2)
    {
        int iResult1 = vItem1.a_iPureMainSTAT;
        int iResult2 = vItem2.a_iPureMainSTAT;

        if(iResult1 > iResult2) return 1;
        else if(iResult1 < iResult2) return -1;

        // Row 0 counts item 1's options and row 1 counts item 2's, in four buckets. The bucket is
        // 3 minus the rating index, so GetOptionRATEtoINDEX must return 0 to 3, and index 3 lands
        // in bucket 0, which is compared first. Example: indices {3,3,1} give [2,0,1,0] and
        // {3,2,2} give [1,2,0,0]. Bucket 0 holds 2 against 1, so the method returns 1.
        int[][] iArrays = new int[2][];
        iArrays[0] = new int[4];
        iArrays[1] = new int[4];

        foreach(TM_ItemOptionBase vOPTION in vItem1.a_dicItemOptions.Values)
            iArrays[0][3 - TM_FormulaData.GetOptionRATEtoINDEX(vOPTION.a_fOptionRating)]++;

        foreach(TM_ItemOptionBase vOPTION in vItem2.a_dicItemOptions.Values)
            iArrays[1][3 - TM_FormulaData.GetOptionRATEtoINDEX(vOPTION.a_fOptionRating)]++;

        for(int i = 0; i < iArrays[0].Length; i++)
        {
            iResult1 = iArrays[0][i];
            iResult2 = iArrays[1][i];
            if(iResult1 > iResult2)
            {
                return 1;
            }
            else if(iResult1 < iResult2)
            {
                return -1;
            }
        }

		return 0;
    }

    public void DoOpenShiftCtrl(EventDelegate vFinish = null)
    {
        if(m_vShiftItemCache == null || m_vShiftItemCache.Length < 1) return;

        // Any popup still open is closed first, so at most one shift popup is held.
        if(m_vCtrl != null)
        {
            TM_UIBase.a_vCurrentUI.CloseUI(m_vCtrl.gameObject);
            m_vCtrl = null;
        }

        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if(vDB == null) return;

        for(int i = 0; i < m_vShiftItemCache.Length; i++)
        {
            if(m_vShiftItemCache[i] != null)
            {
                // The cast to object makes this a reference check. A candidate is dropped when it
                // is the very instance equipped in slot i, or when the inventory list no longer
                // contains it.
                if((object)m_vShiftItemCache[i] == (object)vDB.a_vGEARs[i] ||
                    !vDB.a_vITEMs.Contains(m_vShiftItemCache[i]))
                {
                    m_vShiftItemCache[i] = null;
                }
            }
        }

        GameObject vTemp = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_shiftitem", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
        if(vTemp == null) return;

        m_vCtrl = vTemp.GetComponent<TM_ShiftItemCtrl>();
        if(m_vCtrl == null)
        {
            TM_UIBase.a_vCurrentUI.CloseUI(vTemp);
            return;
        }

        // The popup receives the manager's array itself, not a copy, so later AddShiftITEM or
        // ClearCache calls change what it sees. The popup is then reset to start at the weapon
        // part, with vFinish passed along.
        m_vCtrl.a_vShiftCache = m_vShiftItemCache;
        m_vCtrl.ResetShiftCtrl(TM_EquipPart.weapon, vFinish);
    }
    public TM_ShiftItemCtrl a_vCtrl
    {
        get { return m_vCtrl; }
        set { m_vCtrl = value; }
    }
}
