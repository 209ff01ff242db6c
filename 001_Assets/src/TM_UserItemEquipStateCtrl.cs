/*
 * Draws a profile's equipment grid. Each part's slot gets a grade-colored icon, an element-colored
 * marker and an item icon, or is blanked when empty. Chemistry lines come from chart rows 1 to 18,
 * each joining two parts. A thick line shows when both parts' items share an element, and a thin
 * line when they also share a set group. GetPartsIndex maps a clicked slot back to its part.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/User ItemEquipState Ctrl")]
public class TM_UserItemEquipStateCtrl : TM_SimpleComp
{
	/// <summary>
	/// The values line1 to line18 double as chart row IDs for chemistry data, and count ends the
	/// loop.
	/// </summary>
	protected enum TM_ChemistryLineType
	{
		none	= 0,
		line1	= 1, 
		line2,	line3,	line4, 
		line5,	line6,	line7,	line8,
		line9,	line10,	line11,	line12,
		line13,	line14,	line15,	line16,
		line17,	line18,
		count,
	}

	protected enum TM_ChemistryLineThickType
	{
		none	= 0,
		thin	= 1,
		thick	= 2,
		count,
	}

	protected TM_CharacterDB m_vUserDB;
	[SerializeField]
	protected TM_GameObjCtrl m_vGameObjCtrl;
	[SerializeField]
	protected GameObject[] m_vEquipSLOTs;
	[SerializeField]
	protected UISprite[] m_vEquipSLOTState;
	[SerializeField]
	protected UISprite[] m_vEquipSLOTElement;
	[SerializeField]
	protected UISprite[] m_vThickSet;
	[SerializeField]
	protected UISprite[] m_vThinSet;
	[SerializeField]
	protected GameObject[] m_vEquipItem;

	public void ResetEquipStateCtrl(TM_CharacterDB vDB)
	{
		m_vUserDB = vDB;
		Enable();
		ResetEquipSLOTs();
	}

	public void Enable()
	{
		m_vGameObjCtrl.Enable();
	}

	public void Close()
	{
		m_vGameObjCtrl.Disable();
	}

	private void ResetEquipSLOTs()
	{
		// The icon and element marker are fetched by the item data's own part ID, while the item
		// object is fetched by the loop's part.
		for (TM_EquipPart i = TM_EquipPart.weapon; i < TM_EquipPart.count; i++)
		{
			TM_GearItem vITEM = m_vUserDB.GetGearItem(i);
			if (vITEM != null)
			{
				UISprite vUISprite = GetEquipSlotIcon(vITEM.a_vItemData.a_eEquipPartID);
				vUISprite.enabled = true;
				vUISprite.color = TM_ResMGR.GetRatingColor(vITEM.a_eGrade);

				UISprite vUISprite2 = GetEquipSlotElement(vITEM.a_vItemData.a_eEquipPartID);
				vUISprite2.enabled = true;
				vUISprite2.color = TM_ResMGR.GetElementColor(vITEM.a_vItemData.a_eElementType);

				GetEquipItem(i).SetActive(true);
				TM_ItemCtrl vItemCtrl = GetEquipItem(i).GetComponent<TM_ItemCtrl>();
				if (vItemCtrl != null)
					vItemCtrl.ResetInventoryITEM(vITEM, TM_InventoryIconType.small);
			}
			else
			{
				GetEquipSlotIcon(i).enabled = false;
				GetEquipSlotElement(i).enabled = false;
				GetEquipItem(i).SetActive(false);
			}
		}

		for (TM_ChemistryLineType j = TM_ChemistryLineType.line1; j < TM_ChemistryLineType.count; j++)
		{
			// A row with no chart data leaves both of its line objects in whatever state they
			// already had.
			TM_ItemChemiData vDATA = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, (int)j);
			if (vDATA == null)
				continue;

			GetThinSet(j).gameObject.SetActive(IsEnableObject(GetThinSet(j), (TM_EquipPart)vDATA.a_iPartOne, (TM_EquipPart)vDATA.a_iPartTwo, TM_ChemistryLineThickType.thin));			
			GetThickSet(j).gameObject.SetActive(IsEnableObject(GetThickSet(j), (TM_EquipPart)vDATA.a_iPartOne, (TM_EquipPart)vDATA.a_iPartTwo, TM_ChemistryLineThickType.thick));								
		}
	}

	protected bool IsEnableObject(UISprite vLine, TM_EquipPart ePart1, TM_EquipPart ePart2, TM_ChemistryLineThickType eLineType)
	{
		TM_GearItem vITEM1 = m_vUserDB.GetGearItem(ePart1);
		TM_GearItem vITEM2 = m_vUserDB.GetGearItem(ePart2);

		// Returns false, leaving the color untouched, when either part is empty or the elements
		// differ. A thin line also needs matching set groups, so a pair with different set groups
		// shows only the thick line.
		if(vITEM1 != null && vITEM2 != null && vITEM1.a_vItemData.a_eElementType == vITEM2.a_vItemData.a_eElementType)
		{
			if(eLineType == TM_ChemistryLineThickType.thick)
			{
				vLine.color = TM_ResMGR.GetElementColor(vITEM1.a_vItemData.a_eElementType);
				return true;
			}
			else if(eLineType == TM_ChemistryLineThickType.thin && vITEM1.a_vItemData.a_iSetGroup == vITEM2.a_vItemData.a_iSetGroup)
			{
				vLine.color = TM_ResMGR.GetElementColor(vITEM1.a_vItemData.a_eElementType);
				return true;
			}
		}

		return false;
	}

	//==================================================================//
	//==================================================================//
	public TM_EquipPart GetPartsIndex(GameObject vGO)
	{
		for (TM_EquipPart i = TM_EquipPart.weapon; i < TM_EquipPart.count; i++)
		{
			if (vGO == GetEquipSlot(i))
			{
				return i;
			}
		}

		// count is the not-found result that callers check for.
		return TM_EquipPart.count;
	}

	//==================================================================//
	//==================================================================//
	//==================================================================//

	protected virtual GameObject GetEquipItem(TM_EquipPart eType)
	{
		// Returns null when the array is missing or the part's value is past its end. The other
		// slot getters follow the same rule.
		return m_vEquipItem != null && (int)eType < m_vEquipItem.Length ? m_vEquipItem[(int)eType] : null;
	}

	protected virtual GameObject GetEquipSlot(TM_EquipPart eType)
	{
		return m_vEquipSLOTs != null && (int)eType < m_vEquipSLOTs.Length ? m_vEquipSLOTs[(int)eType] : null;
	}

	protected virtual UISprite GetEquipSlotIcon(TM_EquipPart eType)
	{
		return m_vEquipSLOTState != null && (int)eType < m_vEquipSLOTState.Length ? m_vEquipSLOTState[(int)eType] : null;
	}

	protected virtual UISprite GetEquipSlotElement(TM_EquipPart eType)
	{
		return m_vEquipSLOTElement != null && (int)eType < m_vEquipSLOTElement.Length ? m_vEquipSLOTElement[(int)eType] : null;
	}

	protected virtual UISprite GetThinSet(TM_ChemistryLineType eType)
	{
		// Line types start at 1, so line1 reads index 0 and line18 reads index 17.
		return m_vThinSet != null && (int)eType-1 < m_vThinSet.Length ? m_vThinSet[(int)eType-1] : null;
	}

	protected virtual UISprite GetThickSet(TM_ChemistryLineType eType)
	{
		return m_vThickSet != null && (int)eType-1 < m_vThickSet.Length ? m_vThickSet[(int)eType-1] : null;
	}
}
