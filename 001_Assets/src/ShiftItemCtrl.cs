/*
 * Steps through equipment parts that have a pending replacement item, showing the equipped item
 * beside the candidate and letting the player equip it. a_vShiftCache must be set before
 * ResetShiftCtrl, since every method indexes that array by part. ResetShiftCtrl starts at a part
 * and jumps straight to DoNextStep when that part has no candidate. OnShiftITEM sends the equip
 * request, whose completion calls DoNextStep. DoNextStep clears the handled slot, finds the next
 * filled slot and refreshes the displays, or runs the finish delegate and closes once none remain.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Shift item Ctrl")]
internal class TM_ShiftItemCtrl : TM_SimpleComp
{
	protected TM_EquipPart m_eCurrentPart;

	protected EventDelegate m_vFinish;

	protected TM_StatType m_eMainStatType = TM_StatType.None;

	/// <summary>
	/// Candidates are indexed by TM_EquipPart; DoNextStep scans indices up to 9, so the array needs
	/// at least ten entries.
	/// </summary>
	protected TM_GearItem[] m_vShiftITEMs;

	[SerializeField]
	protected TM_ItemCtrl m_vEquipItem;

	[SerializeField]
	protected TM_ItemCtrl m_vGainItem;

	[SerializeField]
	protected UILocalize m_vMainStatTitle;

	[SerializeField]
	protected GameObject[] m_vOption;

	public TM_GearItem[] a_vShiftCache
	{
		set
		{
			m_vShiftITEMs = value;
		}
	}

	public void ResetShiftCtrl(TM_EquipPart ePart, EventDelegate vFinish)
	{
		m_eCurrentPart = ePart;
		m_vFinish = vFinish;
		if (m_vShiftITEMs[(int)m_eCurrentPart] == null)
		{
			DoNextStep();
			return;
		}
		ResetMainStatValue();
		ResetEquipITEM();
		ResetShiftITEM();
	}

	private void ResetMainStatValue()
	{
		TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		TM_GearItem equipItem = characterDB.a_vGEARs[(int)m_eCurrentPart];
		TM_GearItem shiftItem = m_vShiftITEMs[(int)m_eCurrentPart];
		if (equipItem != null || shiftItem != null)
		{
			// The main stat type comes from the equipped item's first use stat, falling back to
			// the candidate's when the part is empty.
			m_eMainStatType = ((equipItem != null) ? equipItem.a_vItemData.a_vUseSTATs[0] : shiftItem.a_vItemData.a_vUseSTATs[0]);
			ResetLocalizeKEY(m_vMainStatTitle, TM_FormulaData.GetStatTypename(m_eMainStatType));
			int equipStat = ((equipItem == null) ? 0 : equipItem.a_iPureMainSTAT);
			// shiftItem is read without a check; both callers reach here only after confirming
			// that the current slot holds a candidate.
			int shiftStat = shiftItem.a_iPureMainSTAT;
			// Takes the highest option rating on the candidate, starting from 0, so a candidate
			// without options shows 0.
			float maxRating = 0f;
			foreach (TM_ItemOptionBase option in shiftItem.a_dicItemOptions.Values)
			{
				if (maxRating < option.a_fOptionRating)
				{
					maxRating = option.a_fOptionRating;
				}
			}
			UILabel optionLabel = m_vOption[1].GetComponent<UILabel>();
			if (!(null == optionLabel))
			{
				ResetFormatKEY(optionLabel, "text_key_ui_format_var_option", TM_FormulaData.GetOptionRATEtoSTR(maxRating));
				// The gain marker is hidden when the candidate's pure main stat does not exceed
				// the equipped one. For example, equipped 120 and candidate 100 give -20, so it is
				// hidden; an empty part counts as 0.
				if (shiftStat - equipStat <= 0)
				{
					m_vOption[0].SetActive(false);
				}
			}
		}
	}

	private void ResetEquipITEM()
	{
		TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (!(characterDB == null) && m_eCurrentPart != TM_EquipPart.none)
		{
			TM_GearItem equipItem = characterDB.a_vGEARs[(int)m_eCurrentPart];
			if (equipItem == null)
			{
				m_vEquipItem.EmptyItemUI();
			}
			else
			{
				m_vEquipItem.ResetITEM(equipItem, TM_InventoryIconType.big);
			}
		}
	}

	private void ResetShiftITEM()
	{
		if (m_vShiftITEMs != null)
		{
			TM_GearItem shiftItem = m_vShiftITEMs[(int)m_eCurrentPart];
			if (shiftItem == null)
			{
				m_vGainItem.EmptyItemUI();
			}
			else
			{
				m_vGainItem.ResetITEM(shiftItem, TM_InventoryIconType.big);
			}
		}
	}

	public void OnShiftITEM()
	{
		if (m_vShiftITEMs == null || m_vShiftITEMs[(int)m_eCurrentPart] == null)
		{
			return;
		}
		TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (characterDB == null)
		{
			return;
		}
		if (!characterDB.CheckClassCode(m_vShiftITEMs[(int)m_eCurrentPart].a_vItemData.a_iClassCode))
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_item_notequip"), new string[1] { "text_key_ui_ok" }, new EventDelegate[0][], true);
			return;
		}
		// equipGuid stays 0 when nothing is equipped in this part.
		long shiftGuid = 0L;
		long equipGuid = 0L;
		if (characterDB.a_vGEARs[(int)m_eCurrentPart] != null)
		{
			shiftGuid = m_vShiftITEMs[(int)m_eCurrentPart].a_lGUID;
			TM_GearItem gearItem = characterDB.GetGearItem(m_eCurrentPart);
			if (gearItem != null)
			{
				equipGuid = gearItem.a_lGUID;
			}
		}
		else
		{
			shiftGuid = m_vShiftITEMs[(int)m_eCurrentPart].a_lGUID;
		}
		// DoNextStep is bound by name and runs when the request completes, moving on to the next
		// part.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SHIFTITEM_EQUIP(shiftGuid, equipGuid, CreateEventDelegate(this, "DoNextStep", new object[0])));
	}

	public void DoNextStep()
	{
		if (m_vShiftITEMs[(int)m_eCurrentPart] != null)
		{
			m_vShiftITEMs[(int)m_eCurrentPart] = null;
		}
		// The next part is clamped to 9 before scanning. From part 3, with slots 4 and 5 empty and
		// 6 filled, the loop stops at 6. From part 9, the just-cleared slot 9 is null, so the loop
		// reaches 10 and the window finishes.
		TM_EquipPart nextPart = (TM_EquipPart)Mathf.Min(9, (int)(m_eCurrentPart + 1));
		for (; (int)nextPart < 10; nextPart++)
		{
			if (m_vShiftITEMs[(int)nextPart] != null)
			{
				break;
			}
		}
		// No candidate remains, so the finish delegate runs before the window closes.
		if ((int)nextPart >= 10 || m_vShiftITEMs[(int)nextPart] == null)
		{
			if (m_vFinish != null)
			{
				m_vFinish.Execute();
			}
			TM_UIBase.a_vCurrentUI.CloseUI(base.gameObject);
			return;
		}
		m_eCurrentPart = nextPart;
		ResetMainStatValue();
		ResetEquipITEM();
		ResetShiftITEM();
	}
}
