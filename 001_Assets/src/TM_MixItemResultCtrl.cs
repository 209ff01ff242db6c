/*
 * Shows the result of an item mix. ResetITEM stores the gear item, puts its big icon in the item
 * control, passes its grade to the chat show-off check, then clears and refills the stat and
 * option rows. HideLabel must run before the two fill steps, because they only turn on rows that
 * have data. Without it, rows left over from a previous, longer item would stay visible.
 */
using UnityEngine;


[AddComponentMenu("TMComponent/Mix Item Result Ctrl")]
public class TM_MixItemResultCtrl : TM_SimpleComp
{
	protected TM_GearItem	m_vItem = null;

	[SerializeField]
	protected TM_ItemCtrl	m_vItemUI = null;
	[SerializeField]
	protected UILocalize[]	m_vStatLabel = null;
	[SerializeField]
	protected UILabel[]		m_vStatValueLabel = null;
	[SerializeField]
	protected UILabel[]		m_vOptionLabel = null;
	[SerializeField]
	protected UILabel[]		m_vOptionValueLabel = null;
	[SerializeField]
	protected TM_ColorCtrl[]	m_vOptionColor = null;

	[SerializeField]
	protected GameObject[]	m_vLock = null;


	/// <summary>
	/// A null item returns early and leaves the previous display untouched.
	/// </summary>
	public void	ResetITEM(TM_GearItem vItem)
	{
		if (vItem == null)
			return;

		m_vItem = vItem;
		m_vItemUI.ResetITEM(m_vItem, TM_InventoryIconType.big);
		TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Grade, M4NetCommon.SHOW_ACTION_TYPE.Mix, (int)vItem.a_eGrade, vItem);

		HideLabel();
		UpdateStat();
		UpdateOptionLabel();
	}

	private void		HideLabel()
	{
		for (int i = 0; i < m_vStatLabel.Length; i++)
		{
			m_vStatLabel[i].gameObject.SetActive(false);
			m_vStatValueLabel[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < m_vOptionLabel.Length; i++)
		{
			m_vOptionLabel[i].gameObject.SetActive(false);
			m_vOptionValueLabel[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < m_vLock.Length; i++)
		{
			m_vLock[i].SetActive(false);
		}
	}

	/// <summary>
	/// Row i shows the item's i-th used stat, so a_vUseSTATs needs at least as many entries as
	/// m_vStatLabel. A zero value hides the value label and dims the name to half alpha.
	/// </summary>
	private void		UpdateStat()
	{
		for (int i = 0; i < m_vStatLabel.Length; i++)
		{
			int		iValue = m_vItem.GetSTAT(m_vItem.a_vItemData.a_vUseSTATs[i]);
			string	sName = TM_FormulaData.GetStatTypename(m_vItem.a_vItemData.a_vUseSTATs[i]);

			ResetLocalizeKEY(m_vStatLabel[i], sName);
			ResetFormatKEY(m_vStatValueLabel[i], "text_key_ui_format_wealth", iValue);

			m_vStatLabel[i].gameObject.SetActive(true);
			m_vStatValueLabel[i].gameObject.SetActive(iValue == 0 ? false : true);

			UILabel		vLabel = m_vStatLabel[i].GetComponent<UILabel>();
			if (vLabel != null)
			{
				vLabel.color = new Color(vLabel.color.r, vLabel.color.g, vLabel.color.b, iValue == 0 ? 0.5f : 1f);
			}

			// Lock markers are offset by one from the stat rows. The first row has no lock, and
			// m_vLock[i - 1] shows for row i only when that stat is zero.
			if (i > 0)
			{
				m_vLock[i - 1].SetActive(iValue == 0 ? true : false);
			}
		}
	}

	private void		UpdateOptionLabel()
	{
		int		iIndex = 0;

		// Options fill rows in the dictionary's enumeration order, one row per option, starting at
		// row 0.
		foreach (TM_StatType eType in m_vItem.a_dicItemOptions.Keys)
		{
			int		iValue = m_vItem.a_dicItemOptions[eType].GetSTAT(eType);
			string	sName = Localization.Get( TM_FormulaData.GetStatTypename(eType) );
			string	sRateKey = TM_FormulaData.GetOptionRATEtoSTR(m_vItem.a_dicItemOptions[eType].a_fOptionRating);
			Color	cColor = GetItemOptionRateColor( TM_FormulaData.GetOptionRATEtoINDEX(m_vItem.a_dicItemOptions[eType].a_fOptionRating) );

			m_vOptionLabel[iIndex].gameObject.SetActive(true);
			m_vOptionValueLabel[iIndex].gameObject.SetActive(true);
			ResetFormatKEY(m_vOptionLabel[iIndex], "text_key_ui_format_itemrating", sName, sRateKey);
			ResetFormatKEY(m_vOptionValueLabel[iIndex], "text_key_ui_format_wealth", iValue);
			m_vOptionLabel[iIndex].color = cColor;

			iIndex++;
		}
	}

////////////////////////////////

	protected virtual Color	GetItemOptionRateColor(int iIndex)
	{
		// A missing color table, or a rating index past its end, falls back to white.
		return m_vOptionColor != null && iIndex < m_vOptionColor.Length ? m_vOptionColor[iIndex].a_vColor : Color.white;
	}
}
