/*
 * Fills a large item panel. ResetIcon clears and rebuilds the icon, then sets the grade caption
 * and color, the upgrade and reinforce numbers, the element sprite and one label per item option.
 * Static tables map grade and element enum values, by position, to localization keys and sprite
 * names. ActiveOptionLabel overwrites every option label with a fixed placeholder.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/User ItemIcon Ctrl")]
public class TM_UserItemIconCtrl : TM_SimpleComp
{
	/// <summary>
	/// Indexed by the grade's integer value. GetGradeName returns an empty string for values past
	/// the end.
	/// </summary>
	protected static string[] m_strGradeName = new string[]
	{
		"text_key_rarity1",
		"text_key_rarity2",
		"text_key_rarity3",
		"text_key_rarity4",
		"text_key_rarity5",
		"text_key_rarity6",
		"text_key_rarity7",
		"text_key_rarity8"
	};

	protected static string[] m_strElementName = new string[]
	{
		"text_key_element_fire",
		"text_key_element_ice",
		"text_key_element_thunder",
		"text_key_element_poison",
		"text_key_element_dark"
	};

	protected static string[] m_strElementIconName = new string[]
	{
		"element_fire",
		"element_ice",
		"element_electronic",
		"element_poison",
		"element_dark"
	};
	
	protected TM_ItemBase m_vItem;
	[SerializeField]
	protected UISprite m_vItemIconBG;
	[SerializeField]
	protected UILocalize m_vItemRating;
	[SerializeField]
	protected UILabel m_vItemUpgrade;
	[SerializeField]
	protected UISprite m_vItemUpgradeBG;
	[SerializeField]
	protected UILabel m_vReinforce;
	[SerializeField]
	protected GameObject m_vItemIconParent;
	[SerializeField]
	protected UISprite m_vElementIcon;
	[SerializeField]
	protected UILabel[] m_vOptionLabel;
	[SerializeField]
	protected TM_ColorCtrl[] m_vOptionColor;

	public void ResetIcon(TM_ItemBase vITEM)
	{
		EntryIcon(vITEM);
		ResetItemRating(vITEM);
		ResetItemUpgrade(vITEM);
		ResetReinforce(vITEM);
		ResetElementIcon(vITEM);
		ResetOption(vITEM);
	}

	private void EntryIcon(TM_ItemBase vITEM)
	{
		// GetComponentsInChildren includes the parent itself, so its own children are destroyed
		// too, which removes any icon left from an earlier call.
		foreach (Transform vChild in m_vItemIconParent.GetComponentsInChildren<Transform>())
		{
			NGUITools.DestroyChildren(vChild);
		}

		m_vItemIconParent.SetActive(true);

		if (TM_ResMGR.a_inst.a_vItemIconCtrl != null)
		{
			GameObject vGO = TM_ResMGR.a_inst.a_vItemIconCtrl.GetItemIcon(vITEM, TM_InventoryIconType.big, m_vItemIconParent.transform);
			vGO.gameObject.SetActive(true);
		}

		m_vItemIconBG.color = TM_ResMGR.GetRatingColor(vITEM.a_eGrade);
	}

	private void ResetItemRating(TM_ItemBase vITEM)
	{
		m_vItemRating.gameObject.SetActive(true);

		// Activating the label does not make it active in the hierarchy when a parent is inactive,
		// and the key is reset only when it is active there.
		if (m_vItemRating.gameObject.activeInHierarchy)
		{
			ResetLocalizeKEY(m_vItemRating, GetGradeName(vITEM.a_eGrade));
		}

		UILabel vUILabel = m_vItemRating.GetComponent<UILabel>();
		vUILabel.color = TM_ResMGR.GetRatingColor(vITEM.a_eGrade);                        
	}

	private void ResetItemUpgrade(TM_ItemBase vITEM)
	{
		m_vItemUpgrade.gameObject.SetActive(true);
		m_vItemUpgrade.text = vITEM.a_iUpgrade.ToString();
		if (m_vItemUpgradeBG)
		{
			m_vItemUpgradeBG.gameObject.SetActive(true);
			// 초월성공시 배경 칼라 변경
			m_vItemUpgradeBG.color = (vITEM.a_iTranscendence > 0) ? Color.red : Color.white;
		}
	}

	private void ResetReinforce(TM_ItemBase vITEM)
	{
		// A reinforce level of 3 shows "+3". A level of 0 or below hides the label.
		bool bActive = (vITEM.a_iReinforce > 0 ? true : false);
		m_vReinforce.gameObject.SetActive(bActive);

		if (bActive)
			m_vReinforce.text = "+" + vITEM.a_iReinforce.ToString();
	}

	private void ResetElementIcon(TM_ItemBase vITEM)
	{
		m_vElementIcon.spriteName = GetElementTypeIconName(vITEM.GetElementType());
	}

	public string GetElementTypeIconName(TM_ElementType eElement)
	{
		return (int)eElement < m_strElementIconName.Length ? m_strElementIconName[(int)eElement] : string.Empty;
	}

	public string GetGradeName(TM_ItemGradeType eGrade)
	{
		return (int)eGrade < m_strGradeName.Length ? m_strGradeName[(int)eGrade] : string.Empty;
	}

	protected virtual Color GetItemOptionRateColor(int iIndex)
	{
		// An index past the end of the color table gives white.
		return m_vOptionColor != null && iIndex < m_vOptionColor.Length ? m_vOptionColor[iIndex].a_vColor : Color.white;
	}

	protected void ResetOption(TM_ItemBase vITEM)
	{
		// All labels are hidden first, so labels beyond the number of options stay hidden. Options
		// fill the labels in the dictionary's enumeration order.
		for (int i = 0; i < m_vOptionLabel.Length; i++)
		{
			m_vOptionLabel[i].gameObject.SetActive(false);
		}

		int index = 0;

		foreach (TM_StatType eType in vITEM.a_dicItemOptions.Keys)
		{
			m_vOptionLabel[index].gameObject.SetActive(true);
			string str = TM_FormulaData.GetOptionRATEtoSTR(vITEM.a_dicItemOptions[eType].a_fOptionRating);
			// The option rating sets the text, and its index picks the color from the inspector
			// table.
			Color eColor = GetItemOptionRateColor(TM_FormulaData.GetOptionRATEtoINDEX(vITEM.a_dicItemOptions[eType].a_fOptionRating));

			m_vOptionLabel[index].text = str;
			m_vOptionLabel[index].color = eColor;
			
			index += 1;
		}
	}

	public void ActiveOptionLabel(bool bActive)
	{
		for(int i = 0; i < m_vOptionLabel.Length; ++i)
		{
			// Null entries are skipped. The rest show the text for rating 1.0 when the atlas type
			// is package and "?" otherwise, colored as for rating 1.0.
			if (m_vOptionLabel[i] == null)
				continue;

			m_vOptionLabel[i].gameObject.SetActive(bActive);
			m_vOptionLabel[i].text = (TM_ItemAtlasUI.a_eAtlasType == TM_AtlasType.package) ? TM_FormulaData.GetOptionRATEtoSTR(1.0f) : "?";
			m_vOptionLabel[i].color = GetItemOptionRateColor(TM_FormulaData.GetOptionRATEtoINDEX(1.0f));
		}
	}
}
