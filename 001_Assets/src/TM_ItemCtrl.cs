/*
 * Fills one item slot made of NGUI widgets from a TM_ItemBase, from resource data, or from a
 * resource type and count, and sends clicks on the slot to whichever UI screen is current. The
 * Reset methods show, hide, colour and fill the serialized widgets. The static tables and helpers
 * turn grade and element values into localization keys, sprite names and colours. Two pieces of
 * state carry across calls: m_vIconSprite is cloned once and then reused, and m_vItem is stored by
 * ResetITEM for the click handlers. a_eUIType should be set before a Reset call, because
 * detailinfo leaves the name label alone and the type also decides where OnItemClick goes.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Item Ctrl")]
public class TM_ItemCtrl : TM_SimpleComp
{
	[SerializeField] protected UILocalize				m_vItemName;
	[SerializeField] protected UISprite					m_vItemBG;
	[SerializeField] protected UISprite					m_vItemNew;
	[SerializeField] protected UILocalize				m_vItemRarity;	// text_key_rarity#
	[SerializeField] protected UILabel					m_vItemUpgrade;
	[SerializeField] protected UISprite					m_vItemUpgradeBG;
	/// <summary>
	/// Equipped-set badges. ResetITEM fills them from slot 0 upward, one per set the gear is
	/// equipped in, so badge position does not match the set index.
	/// </summary>
	[SerializeField] protected UISprite[]				m_vItemSlotSet;
	[SerializeField] protected UISprite					m_vItemLock;
	[SerializeField] protected UILabel					m_vItemReinforce;
	[SerializeField] protected GameObject				m_vItemMaterialSet;
	[SerializeField] protected GameObject				m_vItemIcon;
	[SerializeField] protected UISprite					m_vItemUpgradeBase;
	[SerializeField] protected UILabel					m_vItemSellPrice;
	[SerializeField] protected UISprite					m_vItemElementIcon;
	/// <summary>
	/// Indexed by TM_DifferType. Entry 0 is the arrow shown when the item beats the equipped one,
	/// entry 1 when it is worse.
	/// </summary>
	[SerializeField] protected GameObject[]				m_vItemDifferIconSet;
	[SerializeField] protected UILabel[]				m_vItemDifferValueSet;
	[SerializeField] protected UISprite[]				m_vBackSprite;
	/// <summary>
	/// One label per item option. ResetItemOptionPreviewLabel fills them in order, and each label's
	/// colour comes from m_vItemOptionClrs at the level index of that option's rating.
	/// </summary>
	[SerializeField] protected UILabel[]				m_vItemOptionLabels;
	[SerializeField] protected Color32[]				m_vItemOptionClrs;
	[SerializeField] protected TweenAlpha				m_vWhiteBack;
	[SerializeField] protected GameObject				m_vFillamount;
	[SerializeField] protected UISprite					m_vMaterialItemIcon;
	[SerializeField] protected UILabel					m_vMaterialItemLabel;
	/// <summary>
	/// Indexed by a TM_ResourceType value minus thunder_halcon. Element 0 belongs to
	/// thunder_halcon, and the entries must follow the enum's order from there.
	/// </summary>
	[SerializeField] protected GameObject[]				m_vSelectElemental;
	[SerializeField] protected GameObject 				m_vItemInfo;
	/// <summary>
	/// ResetSubHideObject does not exist; OnSubHideObject keeps exactly one of these active, the
	/// one at the index of the TM_SubHideType passed in.
	/// </summary>
	[SerializeField] protected GameObject[] 			m_vSubHide;

	/// <summary>
	/// A clone of the icon template, made under m_vItemIcon the first time an icon is needed. Later
	/// calls only swap its atlas and sprite name, so each slot holds at most one clone.
	/// </summary>
	protected UISprite									m_vIconSprite;
	/// <summary>
	/// The resource atlas prefab. It is instantiated on the first ResetResourceItemUI call and
	/// cached for later calls.
	/// </summary>
	private GameObject									m_goResAtlas	= null;
	/// <summary>
	/// Assigned only by ResetITEM. It is the item sent to the detail popup and the item whose
	/// options fill the preview labels.
	/// </summary>
	protected TM_ItemBase								m_vItem			= null;
	/// <summary>
	/// Chooses the handler in OnItemClick. When it is detailinfo, the Reset methods leave the name
	/// label untouched.
	/// </summary>
	protected TM_EventUIType							m_eUIType		= TM_EventUIType.none;
	protected bool										m_bMaterialRotation = false;

	/// <summary>
	/// Packed RGBA values passed to NGUIMath.HexToColor for the upgrade background. ResetITEM and
	/// ResetInventoryITEM choose between them with a_vItemData.a_bBook.
	/// </summary>
	protected const uint 		m_uNotBookCLR		= 0xb50000ff;
	protected const uint 		m_uBookCLR			= 0x343434ff;

	/// <summary>
	/// RGB grade colours written as 0–255 values divided by 255 and indexed by TM_ItemGradeType.
	/// GetGradeColor uses this table only when the current UI is not a TM_InventoryUI. For example,
	/// grade index 2 gives (0, 62/255, 210/255).
	/// </summary>
	protected static float[][]	m_fGradeColor		= new float[][]
													{
														new float[3] {75f / 255f, 127f / 255f, 137f / 255f},
														new float[3] {101f / 255f, 255f / 255f, 140f / 255f},
														new float[3] {0f, 62f / 255f, 210f / 255f},
														new float[3] {54f / 255f, 255f / 255f, 238f / 255f},
														new float[3] {194f / 255f, 53f / 255f, 255f / 255f},
														new float[3] {255f / 255f, 235f / 255f, 0f},
														new float[3] {255f / 255f, 121f / 255f, 0f},
														new float[3] {255f / 255f, 0f, 0f} 
													};

	/// <summary>
	/// RGBA element colours indexed by TM_ElementType, used by GetElementTypeColor only when no
	/// TM_InventoryUI is current. The fourth value is alpha, so some entries come out partly
	/// transparent.
	/// </summary>
	protected static float[][]	m_fElementColor		= new float[][]
													{
														new float[4] {180f / 255f, 0f, 0f, 150f / 255f},
														new float[4] {157f / 255f, 215f / 255f, 1f, 1f},
														new float[4] {47f / 255f, 40f / 255f, 1f, 1f},
														new float[4] {101f / 255f, 255f / 255f, 140f / 255f, 150f / 255f},
														new float[4] {76f / 255f, 18f / 255f, 1f, 1f}
													};

	/// <summary>
	/// Localization keys indexed by TM_ItemGradeType. Grade 0 maps to the first key, so each key's
	/// number is one higher than its grade index.
	/// </summary>
	protected static string[]	m_strGradeName	= new string[]
												{
													"text_key_rarity1",
													"text_key_rarity2",
													"text_key_rarity3",
													"text_key_rarity4",
													"text_key_rarity5",
													"text_key_rarity6",
													"text_key_rarity7",
													"text_key_rarity8",
												};

	/// <summary>
	/// This table and m_strElementIconName are both indexed by the integer value of TM_ElementType,
	/// so the two must stay in the same order.
	/// </summary>
	protected static string[]	m_strElementName	= new string[]
													{
														"text_key_element_fire",
														"text_key_element_ice",
														"text_key_element_thunder",
														"text_key_element_poison",
														"text_key_element_dark"
													};

	protected static string[]	m_strElementIconName= new string[]
													{
														"element_fire",
														"element_ice",
														"element_electronic",
														"element_poison",
														"element_dark"
													};

	/// <summary>
	/// Sprite names indexed by gear set index. ResetITEM reads them through the list of sets the
	/// gear is equipped in.
	/// </summary>
	protected static string[]	m_strEquipSlotName	=
													{
														"icon_key_4",
														"icon_key_3",
														"icon_key"
													};

	/// <summary>
	/// Index into the two differ arrays. count is only the loop bound and has no widget.
	/// </summary>
	protected enum TM_DifferType : int
	{
		up			= 0,
		down		= 1,
		count		= 2,
	}

	protected bool m_bFillAmountCheck = false;

	/// <summary>
	/// Returns null when the array is missing or too short, so callers can test the result with
	/// Unity's bool check and skip it. GetDifferValue follows the same rule.
	/// </summary>
	protected virtual GameObject GetDifferIcon(TM_DifferType eType)	{ return (m_vItemDifferIconSet == null || (int)eType >= m_vItemDifferIconSet.Length) ? null : m_vItemDifferIconSet[(int)eType]; }
	protected virtual UILabel GetDifferValue(TM_DifferType eType)	{ return (m_vItemDifferValueSet == null || (int)eType >= m_vItemDifferValueSet.Length) ? null : m_vItemDifferValueSet[(int)eType]; }


	/// <summary>
	/// Sends a click on the slot to a handler chosen by m_eUIType. Types not listed, such as
	/// detailinfo, do nothing.
	/// </summary>
	protected void OnItemClick()
	{
		switch(m_eUIType)
		{
		case TM_EventUIType.itemlist:
			OnShowDetailPopup();
			break;
		case TM_EventUIType.growlist:
			OnClickGrowItem();
			break;
		case TM_EventUIType.itemmix:
			OnClickMixItem();
			break;
		case TM_EventUIType.transcend:
			OnClickTranscendItem();
			break;
		case TM_EventUIType.sell_all:
			OnClickSellAllItem();
			break;
		case TM_EventUIType.none:
			// With no UI type set, the slot counts as part of the item atlas screen and asks it to
			// equip this control. Nothing happens if another screen is current.
			TM_ItemAtlasUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI);
			if(vUIBase == null) return;
			vUIBase.OnClickEquipItem(this, null);
			break;
		default:
			
			break;
		}
	}

	/// <summary>
	/// Passes m_vItem, which is set only by ResetITEM, so a slot filled another way sends whatever
	/// item it last had, or null.
	/// </summary>
	protected void OnShowDetailPopup()
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase != null)
		{
			vUIBase.OnShowDetailInfoItem(m_vItem);
		}
	}

	/// <summary>
	/// This and the next three handlers pass the control itself, not the item, so the inventory
	/// screen can read a_vItem or change the slot's widgets. Each does nothing when the current UI
	/// is not a TM_InventoryUI.
	/// </summary>
	protected void OnClickGrowItem()
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase != null)
		{
			vUIBase.OnClickGrowItem(this);
		}
	}

	
	protected void OnClickMixItem()
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase != null)
		{
			vUIBase.OnClickMixItem(this);
		}
	}

	protected void OnClickTranscendItem()
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase != null)
		{
			vUIBase.OnClickTranscendItem(this);
		}
	}

	protected void OnClickSellAllItem()
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase != null)
		{
			vUIBase.OnClickSellAllItem(this);
		}
	}

	/// <summary>
	/// Hides the current icon first, so the slot stays without an icon if m_vItemIcon is unassigned
	/// or no template exists for this item and icon type. The template only supplies the atlas and
	/// the object to clone; the sprite name always comes from the item data.
	/// </summary>
	protected void ResetICON(TM_ItemBase vITEM, TM_InventoryIconType eType)
	{
		if(m_vIconSprite != null)
		{
			m_vIconSprite.gameObject.SetActive(false);
		}

		if(m_vItemIcon == null) return;

		UISprite vICON = TM_ResMGR.a_inst.a_vItemIconCtrl.GetItemIconOBJ(vITEM, eType);
		if(vICON == null) return;

		// The clone is made once and parented without keeping world position. After that the
		// template is not instantiated again, even when later calls pass a different eType.
		if(m_vIconSprite == null)
		{
			m_vIconSprite = (UISprite)GameObject.Instantiate(vICON, m_vItemIcon.transform, false);
		}

		m_vIconSprite.atlas = vICON.atlas;
		m_vIconSprite.spriteName = vITEM.a_vItemData.a_strIconSprite;
		m_vIconSprite.gameObject.SetActive(true);
		m_vItemIcon.SetActive(true);
	}

	/// <summary>
	/// A smaller refresh than ResetITEM: name, icon, rarity, lock, upgrade level and upgrade
	/// background. It does not touch m_vItem, gear badges, differ arrows or option labels, and it
	/// returns early when the item or its data is null.
	/// </summary>
	public void ResetInventoryITEM(TM_ItemBase vITEM, TM_InventoryIconType eType = TM_InventoryIconType.big)
	{
		if(vITEM == null || vITEM.a_vItemData == null) { return; }

		if(m_eUIType != TM_EventUIType.detailinfo)
		{
			if(m_vItemName)
			{
				m_vItemName.gameObject.SetActive(true);
			}
			ResetLocalizeKEY(m_vItemName, vITEM.a_vItemData.a_strNameKey);
		}
		
		ResetICON(vITEM, eType);
		
		if(m_vItemRarity)
		{
			m_vItemRarity.gameObject.SetActive(true);
			// The key is applied only when the label is active in the whole hierarchy. If a parent
			// is inactive, the label keeps its old text even though the label's own object was
			// just switched on.
			if(m_vItemRarity.gameObject.activeInHierarchy) { ResetLocalizeKEY(m_vItemRarity, GetGradeName(vITEM.a_eGrade)); }
			UILabel vCOLOR = m_vItemRarity.GetComponent<UILabel>();
			if(vCOLOR != null) { vCOLOR.color = GetGradeColor(vITEM.a_eGrade); }
		}
		
		if(m_vItemLock)
		{
			m_vItemLock.gameObject.SetActive((vITEM.a_bLock == true) ? true : false);
		}
		
		if(m_vItemUpgrade)
		{
			m_vItemUpgrade.gameObject.SetActive(true);
			
			m_vItemUpgrade.text = vITEM.a_iUpgrade.ToString();
		}

		if(m_vItemUpgradeBG)
        {
            m_vItemUpgradeBG.gameObject.SetActive(true);

            // The upgrade background colour depends only on whether the item data is marked as a
            // book, not on grade.
            m_vItemUpgradeBG.color = NGUIMath.HexToColor((vITEM.a_vItemData.a_bBook ? (uint)m_uBookCLR : (uint)m_uNotBookCLR));
        }
	}

	/// <summary>
	/// Colours the name, rarity and background by grade without changing the icon, the text or
	/// m_vItem. It suits a slot whose other content has already been filled.
	/// </summary>
	public void ResetMixITEM(TM_ItemBase vITEM)
	{
		if(vITEM == null || vITEM.a_vItemData == null) { return; }

		if(m_eUIType != TM_EventUIType.detailinfo && m_vItemName != null)
		{
			UILabel vCOLOR = m_vItemName.GetComponent<UILabel>();
			if(vCOLOR != null) { vCOLOR.color = GetGradeColor(vITEM.a_eGrade); }
		}

		if(m_vItemRarity)
		{
			m_vItemRarity.gameObject.SetActive(true);
			// activeSelf is true right after the SetActive(true) above, so the rarity key is set
			// whenever the rarity widget is assigned.
			if(m_vItemRarity.gameObject.activeSelf) { 
				ResetLocalizeKEY(m_vItemRarity, GetGradeName(vITEM.a_eGrade)); 
			}
			
			UILabel vCOLOR = m_vItemRarity.GetComponent<UILabel>();
			vCOLOR.color = GetGradeColor(vITEM.a_eGrade);
		}

		if(m_vItemBG)
		{
			m_vItemBG.color = GetGradeColor(vITEM.a_eGrade);
		}
	}

	/// <summary>
	/// The full refresh for one item. It fills text, icon, grade colours, lock, upgrade and
	/// reinforce values, element, equipped-set badges and the stat comparison arrow, then stores
	/// the item and rebuilds the option labels. It returns before any change if the item or its
	/// data is null.
	/// </summary>
	public void ResetITEM(TM_ItemBase vITEM, TM_InventoryIconType eType = TM_InventoryIconType.big)
	{
		if(vITEM == null || vITEM.a_vItemData == null) { return; }

		if(m_vMaterialItemIcon != null)
		{
			m_vMaterialItemIcon.gameObject.SetActive(false);
		}
		
		if(m_vItemInfo != null)
		{
			m_vItemInfo.SetActive(true);
		}
		
		if(m_eUIType != TM_EventUIType.detailinfo)
		{
			if(m_vItemName) { m_vItemName.gameObject.SetActive(true); }
			ResetLocalizeKEY(m_vItemName, vITEM.a_vItemData.a_strNameKey);
		}

		ResetICON(vITEM, eType);

		if(m_eUIType != TM_EventUIType.detailinfo && m_vItemName != null)
		{
			UILabel vCOLOR = m_vItemName.GetComponent<UILabel>();
			if(vCOLOR != null) { vCOLOR.color = GetGradeColor(vITEM.a_eGrade); }
		}

		// The new badge is updated only while an inventory screen is current. On other screens it
		// keeps its previous state.
		if(m_vItemNew && (TM_UIBase.a_vCurrentUI as TM_InventoryUI) != null)
		{
			m_vItemNew.gameObject.SetActive(vITEM.a_bNew);
		}

		if(m_vItemRarity)
		{
			m_vItemRarity.gameObject.SetActive(true);
			if(m_vItemRarity.gameObject.activeSelf) { 
				ResetLocalizeKEY(m_vItemRarity, GetGradeName(vITEM.a_eGrade)); 
			}

			UILabel vCOLOR = m_vItemRarity.GetComponent<UILabel>();
			vCOLOR.color = GetGradeColor(vITEM.a_eGrade);
		}
		
		if(m_vItemLock)
		{
			m_vItemLock.gameObject.SetActive((vITEM.a_bLock == true) ? true : false);
		}
		
		if(m_vItemBG)
		{
			m_vItemBG.color = GetGradeColor(vITEM.a_eGrade);
		}
		
		if(m_vItemUpgrade)
		{
			m_vItemUpgrade.gameObject.SetActive(true);
			
			m_vItemUpgrade.text = vITEM.a_iUpgrade.ToString();
		}

		if(m_vItemUpgradeBG)
		{
			m_vItemUpgradeBG.gameObject.SetActive(true);
			
			m_vItemUpgradeBG.color = NGUIMath.HexToColor((vITEM.a_vItemData.a_bBook ? (uint)m_uBookCLR : (uint)m_uNotBookCLR));
		}
		
		if(m_vItemReinforce)
		{
			// Reinforce is shown with a plus sign only when it is above zero. For example, 3 shows
			// "+3" and 0 hides the label.
			bool bActive = ((vITEM.a_iReinforce > 0) ? true : false);
			m_vItemReinforce.gameObject.SetActive(bActive);
			if(bActive == true) { m_vItemReinforce.text = "+" + vITEM.a_iReinforce.ToString(); }
		}

		if(m_vItemElementIcon)
		{
			m_vItemElementIcon.gameObject.SetActive(true);
			if(m_vItemElementIcon.transform.parent != null) { m_vItemElementIcon.transform.parent.gameObject.SetActive(true); }
			m_vItemElementIcon.spriteName = GetElementTypeIconName(vITEM.GetElementType());
		}

		// For gear, it finds every set the current character has this gear equipped in. Then it
		// shows one badge per set, filling from slot 0. For example, if IsEquipped is true only
		// for set indices 0 and 2, dicSet is [0, 2]: badge 0 gets "icon_key_4", badge 1 gets
		// "icon_key", and the remaining badges are hidden.
		TM_GearItem vGEAR = vITEM as TM_GearItem;
		if(vGEAR != null)
		{
			bool[] bSetChk = new bool[(int)TM_GearSetType.count];
			List<int> dicSet = new List<int>();
			TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
			for(TM_GearSetType i = TM_GearSetType.set_0; i < TM_GearSetType.count; ++i)
			{
				bSetChk[(int)i] = vDB.IsEquipped(vGEAR, i);
				if(bSetChk[(int)i] == true) { dicSet.Add((int)i); }
			}

			for(TM_GearSetType i = TM_GearSetType.set_0; i < TM_GearSetType.count; ++i)
			{
				// The length check lets a prefab have fewer badge sprites than set types. The
				// extra sets simply have no badge.
				if(m_vItemSlotSet.Length > (int)i && m_vItemSlotSet[(int)i] != null)
				{
					m_vItemSlotSet[(int)i].gameObject.SetActive(((int)i < dicSet.Count) ? true : false);
					if((int)i < dicSet.Count) { m_vItemSlotSet[(int)i].spriteName = m_strEquipSlotName[dicSet[(int)i]]; }
				}
			}
		}

		// Both arrows are hidden before the comparison so an arrow from an earlier call cannot
		// stay on when the stats are now equal or no comparison applies.
		for(TM_DifferType i = 0; i < TM_DifferType.count; ++i)
		{
			if(GetDifferIcon(i))	{ GetDifferIcon(i).SetActive(false); }
			if(GetDifferValue(i))	{ GetDifferValue(i).gameObject.SetActive(false); }
		}

		TM_InventoryUI vInvenUI = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		// The comparison runs only on the equip tab of the inventory. It needs equipped gear in
		// the same part, that gear must not be this item, and both items must list at least one
		// usable stat.
		if(vInvenUI != null && vInvenUI.a_eInvenType == TM_InventoryUI.TM_InventoryType.equip)
		{
			TM_GearItem vCurItem = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetGearItem(vITEM.a_vItemData.a_eEquipPartID);
			if(vCurItem != null && vCurItem != vITEM && vITEM.a_vItemData.a_vUseSTATs.Length > 0 && vCurItem.a_vItemData.a_vUseSTATs.Length > 0)
			{
				int iCurValue = vCurItem.a_iPureMainSTAT;
				int iChkValue = vITEM.a_iPureMainSTAT;
				if(iChkValue != iCurValue)
				{
					if(iChkValue > iCurValue)
					{
						if(GetDifferIcon(TM_DifferType.up)) { GetDifferIcon(TM_DifferType.up).SetActive(true); }
						// The label shows the difference in pure main stat. For example, equipped
						// 120 against this item's 150 shows the up arrow with 30 formatted through
						// the wealth format key. At 120 against 100, the down arrow shows 20.
						if(GetDifferValue(TM_DifferType.up)) { GetDifferValue(TM_DifferType.up).gameObject.SetActive(true); GetDifferValue(TM_DifferType.up).text = string.Format(Localization.Get("text_key_ui_format_wealth"), iChkValue - iCurValue); }
					}
					else
					{
						if(GetDifferIcon(TM_DifferType.down)) { GetDifferIcon(TM_DifferType.down).SetActive(true); }
						if(GetDifferValue(TM_DifferType.down)) { GetDifferValue(TM_DifferType.down).gameObject.SetActive(true); GetDifferValue(TM_DifferType.down).text = string.Format(Localization.Get("text_key_ui_format_wealth"), iCurValue - iChkValue); }
					}
				}
			}
		}

		// The item is stored before the option labels are rebuilt, because
		// ResetItemOptionPreviewLabel reads m_vItem.
		m_vItem = vITEM;
		ResetItemOptionPreviewLabel();
	}

	/// <summary>
	/// Replaces the rarity label with a range of grades from iMIN to iMAX, each coloured with an
	/// NGUI inline colour tag. It also hides the parent of the element icon.
	/// </summary>
	public void ResetStagePrepareItem(int iMIN, int iMAX)
	{
		if(m_vItemElementIcon != null)
		{
			m_vItemElementIcon.transform.parent.gameObject.SetActive(false);
		}

		string[] strRateTable =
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
		string strMIN = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)iMIN);
		string strMAX = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)iMAX);
		// Each side becomes "[hex]name[-]", where [-] ends the colour started by the hex tag. The
		// two sides are then put into the "text_key_format_val_swungdesh_val" format.
		string strTextMIN = "[" + strMIN + "]" + Localization.Get(strRateTable[iMIN]) + "[-]";
		string strTextMAX = "[" + strMAX + "]" + Localization.Get(strRateTable[iMAX]) + "[-]";
		if(m_vItemRarity)
		{
			m_vItemRarity.gameObject.SetActive(true);
			m_vItemRarity.GetComponent<UILabel>().color = new Color(1, 1, 1);
			m_vItemRarity.GetComponent<UIWidget>().width = 100;
			// The UILocalize is removed so it can no longer write its own key back over the
			// formatted range. This slot's rarity widget then stays a plain label, and later
			// ResetLocalizeKEY calls on it have no UILocalize to use.
			Destroy(m_vItemRarity.GetComponent<UILocalize>());
			if(m_vItemRarity.gameObject.activeInHierarchy) { 
				ResetFormatKEY(m_vItemRarity.GetComponent<UILabel>(), "text_key_format_val_swungdesh_val", strTextMIN, strTextMAX); 
			}
		}

	}

	/// <summary>
	/// Shows an empty slot: a grey background, with the icon, text, badges, upgrade, reinforce,
	/// element, material icon and differ arrows all hidden.
	/// </summary>
	public void EmptyItemUI()
	{
		m_vItemBG.color = new Color32(50, 50, 50, 255);

		if(m_vItemIcon)
		{
			m_vItemIcon.gameObject.SetActive(false);
		}
		
		if(m_vItemName)
		{
			m_vItemName.gameObject.SetActive(false);
		}
		
		if(m_vItemRarity)
		{
			m_vItemRarity.gameObject.SetActive(false);
		}
		
		for(TM_GearSetType i = TM_GearSetType.set_0; i < TM_GearSetType.count; ++i)
		{
			if(m_vItemSlotSet.Length > (int)i && m_vItemSlotSet[(int)i] != null)
			{
				m_vItemSlotSet[(int)i].gameObject.SetActive(false);
			}
		}
		
		if(m_vItemUpgrade)
		{
			m_vItemUpgrade.gameObject.SetActive(false);
		}

		if(m_vItemUpgradeBG)
		{
			m_vItemUpgradeBG.gameObject.SetActive(false);
		}

		if(m_vItemReinforce)
		{
			m_vItemReinforce.gameObject.SetActive(false);
		}
		
		if(m_vItemElementIcon)
		{
			if(m_vItemElementIcon.transform.parent != null) { m_vItemElementIcon.transform.parent.gameObject.SetActive(false); }
			m_vItemElementIcon.gameObject.SetActive(false);
		}
		
		if(m_vMaterialItemIcon != null)
		{
			m_vMaterialItemIcon.gameObject.SetActive(false);
		}
		
		if(m_vItemInfo != null)
		{
			// The item info group is switched back on, undoing the hide done by ResetRecourceItem,
			// so the slot can later be filled with a normal item.
			m_vItemInfo.SetActive(true);
		}

		for(TM_DifferType i = 0; i < TM_DifferType.count; ++i)
		{
			if(GetDifferIcon(i))	{ GetDifferIcon(i).SetActive(false); }
			if(GetDifferValue(i))	{ GetDifferValue(i).gameObject.SetActive(false); }
		}
	}

	/// <summary>
	/// Fills the slot from a TM_RandomResourceItem. The name comes from its resource data in white,
	/// the icon from the stone atlas, and the amount appears in the reinforce label. Nothing
	/// changes when no resource data exists for the type.
	/// </summary>
	public void ResetResourceItemUI(TM_RandomResourceItem vItem)
	{
		TM_ResourceData data = TM_ResourceData.GetData(vItem.a_eType);
		if(data != null)
		{
			if(m_vItemName)
			{
				m_vItemName.gameObject.SetActive(true);
				ResetLocalizeKEY(m_vItemName, TM_ResourceData.GetData(vItem.a_eType).a_strNameKey);

				UILabel vNAME = m_vItemName.GetComponent<UILabel>();
				if(vNAME != null)
				{
					vNAME.color = new Color(1, 1, 1);
				}
			}

			if(m_vItemIcon)
			{
				// The atlas prefab is loaded and instantiated only once per control, and then kept
				// in m_goResAtlas.
				if(m_goResAtlas == null) { m_goResAtlas = TM_ResMGR.a_inst.Instantiate<GameObject>("Prefabs/Atlas/Item/item_It@Element_Stone"); }
				GameObject goRes = m_goResAtlas;
				if (goRes && goRes.GetComponent<UIAtlas>()) {

					// The shared template only gives the clone its first shape. Its atlas is then
					// replaced with the resource atlas, and the sprite name comes from the
					// resource data's icon key.
					UISprite vICON = TM_ResMGR.a_inst.a_vItemIconCtrl.GetIcon();
					if(vICON) {
						if(m_vIconSprite == null) { m_vIconSprite = (UISprite)GameObject.Instantiate(vICON, m_vItemIcon.transform, false); }
						if(m_vIconSprite) {
							m_vIconSprite.atlas = goRes.GetComponent<UIAtlas>();
							m_vIconSprite.spriteName = data.a_strIconKey;
							m_vIconSprite.gameObject.SetActive(true);
							m_vItemIcon.gameObject.SetActive(true);
						}
					}
				}
			}

			if(m_vItemReinforce)
			{
				m_vItemReinforce.gameObject.SetActive(true);
				m_vItemReinforce.text = vItem.a_iValue.ToString();
				// The reinforce label is reused for the count and moved to a fixed position.
				// ResetITEM and EmptyItemUI do not move it back.
				m_vItemReinforce.transform.localPosition = new Vector3(0, -40, 0);
			}
		}
	}

	/// <summary>
	/// Any toggle also hides the sell price, so SetMaterialSellPrice has to be called after this
	/// for the price to show.
	/// </summary>
	public void SetMaterialSetEnabled(bool bEnabled)
	{
		if(m_vItemMaterialSet)
		{
			m_vItemMaterialSet.SetActive(bEnabled);
			if(m_vItemSellPrice) { m_vItemSellPrice.gameObject.SetActive(false); }
		}
	}

	/// <summary>
	/// Returns false when no material set is assigned. GetMaterialSetEnabled below has no such
	/// check.
	/// </summary>
	public bool GetStateMaterialSetEnabled()
	{
		if(m_vItemMaterialSet)
		{
			return m_vItemMaterialSet.activeSelf;
		}

		return false;
	}

	/// <summary>
	/// Shows the price with thousands separators added by InsertComma. For example, 12500 shows as
	/// "12,500".
	/// </summary>
	public void SetMaterialSellPrice(int iPrice)
	{
		if(m_vItemSellPrice)
		{
			m_vItemSellPrice.gameObject.SetActive(true);
			m_vItemSellPrice.text = InsertComma(iPrice.ToString());
		}
	}

	public bool GetMaterialSetEnabled() { return m_vItemMaterialSet.activeSelf; }

	public TM_ItemBase a_vItem			{ get { return m_vItem; } }
	public TM_EventUIType a_eUIType		{ get { return m_eUIType; } set { m_eUIType = value; } }
	/// <summary>
	/// Returns the first UISprite found on m_vItemIcon or its children, which is usually the cloned
	/// m_vIconSprite once an icon has been set. It returns null when there is none.
	/// </summary>
	public UISprite a_vItemIcon			{ get { return (m_vItemIcon && m_vItemIcon.GetComponentInChildren<UISprite>()) ? m_vItemIcon.GetComponentInChildren<UISprite>() : null; } }
	public UISprite a_vItemLock			{ get { return m_vItemLock; } }
	public UISprite a_vItemUpgradeBase	{ get { return m_vItemUpgradeBase; } }
	public bool	a_bMaterialRotation		{ get { return m_bMaterialRotation; } set { m_bMaterialRotation = value; } }

	/// <summary>
	/// Out-of-range grades give an empty key instead of throwing. For example, index 8 or above
	/// returns string.Empty.
	/// </summary>
	public static string GetGradeName(TM_ItemGradeType eGrade)
	{
		return ((int)eGrade < m_strGradeName.Length) ? m_strGradeName[(int)eGrade] : string.Empty;
	}

	/// <summary>
	/// The current inventory screen's colour set takes priority. Without one, the static table is
	/// used, and grades outside the table give white.
	/// </summary>
	public static Color GetGradeColor(TM_ItemGradeType eGrade)
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase)
		{
			return vUIBase.GetRarityColorSet(eGrade);
		}
		else
		{
			// The row-length check guards against a row with fewer than three components.
			if((int)eGrade < m_fGradeColor.Length && m_fGradeColor[(int)eGrade].Length >= 3)
			{
				return new Color(m_fGradeColor[(int)eGrade][0], m_fGradeColor[(int)eGrade][1], m_fGradeColor[(int)eGrade][2]);
			}
		}

		return new Color(1f, 1f, 1f);
	}

	/// <summary>
	/// This and GetElementTypeIconName return string.Empty for element values outside their tables.
	/// </summary>
	public static string GetElementTypeName(TM_ElementType eElement)
	{
		return ((int)eElement < m_strElementName.Length) ? m_strElementName[(int)eElement] : string.Empty;
	}

	/// <summary>
	/// Works like GetGradeColor but also reads alpha, so the fallback table must have four values
	/// per row. Out-of-range elements give opaque white.
	/// </summary>
	public static Color GetElementTypeColor(TM_ElementType eElement)
	{
		TM_InventoryUI vUIBase = (TM_UIBase.a_vCurrentUI as TM_InventoryUI);
		if(vUIBase)
		{
			return vUIBase.GetElementColorSet(eElement);
		}
		else
		{
			if((int)eElement < m_fElementColor.Length && m_fElementColor[(int)eElement].Length >= 4)
			{
				return new Color(m_fElementColor[(int)eElement][0], m_fElementColor[(int)eElement][1], m_fElementColor[(int)eElement][2], m_fElementColor[(int)eElement][3]);
			}
		}

		return new Color(1f, 1f, 1f);
	}

	public static string GetElementTypeIconName(TM_ElementType eElement)
	{
		return ((int)eElement < m_strElementIconName.Length) ? m_strElementIconName[(int)eElement] : string.Empty;
	}

    /// <summary>
    /// Pushes every back sprite to depth -1 instead of hiding it, so the sprites stay active but
    /// draw behind widgets with higher depth.
    /// </summary>
    public void DisableBackSprite() {
		for (int i = 0; i < m_vBackSprite.Length; i++) {
			m_vBackSprite [i].depth = -1;
		}
	}

	public void ActiveBackSprite(bool bActive, int iIndex) {
		m_vBackSprite [iIndex].gameObject.SetActive (bActive);
	}

	/// <summary>
	/// Counts the back sprites whose own object is inactive and returns true only when all of them
	/// are. An empty array also returns true, because 0 equals 0.
	/// </summary>
	public bool GetActiveBackSprite () {
		int iSum = 0;
		for (int i = 0; i < m_vBackSprite.Length; i++) {
			if (!m_vBackSprite [i].gameObject.activeSelf) {
				iSum++;
			}
		}
		return (iSum == m_vBackSprite.Length ? true : false);
	}

	/// <summary>
	/// Hides every option label, then fills one label per non-null option in dictionary order. Null
	/// options are skipped without using up a label. Each label's colour is picked from the level
	/// index of the option's rating, and its text is the rating string in the value format.
	/// </summary>
	private void ResetItemOptionPreviewLabel()
	{
		if(m_vItem == null || m_vItemOptionLabels == null || m_vItemOptionLabels.Length <= 0 ||
			m_vItemOptionClrs == null || m_vItemOptionClrs.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_vItemOptionLabels.Length; ++i)
		{
			m_vItemOptionLabels[i].gameObject.SetActive(false);
		}

		int iIndex = 0;
		foreach(TM_ItemOptionBase pair in m_vItem.a_dicItemOptions.Values)
		{
			if(pair == null) { continue; }

			m_vItemOptionLabels[iIndex].gameObject.SetActive(true);

			float fRate = pair.a_fOptionRating;
			// The level index chooses the entry in m_vItemOptionClrs, so that array must be long
			// enough for every index this formula returns.
			int iLv = TM_FormulaData.GetOptionRATEtoINDEX(fRate);
			string strRate = TM_FormulaData.GetOptionRATEtoSTR(fRate);

			m_vItemOptionLabels[iIndex].color = m_vItemOptionClrs[iLv];
			ResetFormatKEY(m_vItemOptionLabels[iIndex], "text_key_ui_format_val", strRate);

			iIndex++;
		}
	}

	/// <summary>
	/// Shows or hides all option labels without changing their text or colour.
	/// </summary>
	public void UpdateOptionLabel(bool bActive)
	{
		for(int i = 0; i < m_vItemOptionLabels.Length; ++i)
		{
			m_vItemOptionLabels[i].gameObject.SetActive(bActive);
		}
	}


    /// <summary>
    /// Sets the tween's start delay and then enables it, so it plays after fDelay seconds.
    /// </summary>
    public void SetWhiteBack(float fDelay)
    {
        if(m_vWhiteBack != null)
        {
            m_vWhiteBack.delay = fDelay;
			m_vWhiteBack.enabled = true;
        }
    }

	/// <summary>
	/// Fills every option label with a sample. All use the colour for a rating of 1, and the text
	/// is strText, or the rating-1 string when strText is empty.
	/// </summary>
	public void ResetSampleOptionLabel(string strText) {
		UpdateOptionLabel (true);
		for (int i = 0; i < m_vItemOptionLabels.Length; ++i) {
			int iLv = TM_FormulaData.GetOptionRATEtoINDEX(1f);
			m_vItemOptionLabels [i].color = m_vItemOptionClrs [iLv];
			m_vItemOptionLabels [i].text = (strText == string.Empty) ? TM_FormulaData.GetOptionRATEtoSTR (1f) : strText;
		}
	}

	/// <summary>
	/// Shows or hides the fill-amount object that the caller uses for its tween.
	/// </summary>
	public void ResetOnTween(bool bActive) { m_vFillamount.SetActive(bActive); }

	/// <summary>
	/// Shows a resource as a material icon with a count label and hides the item info group. It
	/// then turns on only the m_vSelectElemental marker for eType, found at its offset from
	/// thunder_halcon.
	/// </summary>
	public void ResetRecourceItem(TM_ResourceType eType, int iCount, bool bRotate = false)
	{
		m_vMaterialItemIcon.gameObject.SetActive (true);
		m_vMaterialItemIcon.enabled = true;
		m_vMaterialItemLabel.gameObject.SetActive (true);
		m_vMaterialItemLabel.enabled = true;

		if (m_vItemInfo != null) {
			m_vItemInfo.SetActive (false);
		}

		// Rotate adds 180 degrees around Y to the current rotation, so two calls with bRotate set
		// bring the icon back to where it started.
		if (bRotate) {
			m_vMaterialItemIcon.transform.Rotate (0, 180, 0);
		}

		// Every marker is switched off first, so that at most one is on after this call. Types not
		// listed in the switch leave all of them off.
		if(m_vSelectElemental != null) {
			for(int i = 0; i < m_vSelectElemental.Length; ++i) {
				if(m_vSelectElemental[i] != null) {
					m_vSelectElemental[i].SetActive(false);
				}
			}
		}

		ResetWealth(m_vMaterialItemLabel, iCount);
		// Each case uses eType minus thunder_halcon as the index. For example, thunder_halcon uses
		// index 0, and a type declared three values after thunder_halcon would use index 3.
		switch(eType) {
		case TM_ResourceType.thunder_halcon:
			if(m_vSelectElemental[(int)(TM_ResourceType.thunder_halcon-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.thunder_halcon-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;			
		case TM_ResourceType.ice_halcon:
			if(m_vSelectElemental[(int)(TM_ResourceType.ice_halcon-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.ice_halcon-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.poison_halcon:
			if(m_vSelectElemental[(int)(TM_ResourceType.poison_halcon-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.poison_halcon-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.dark_halcon:
			if(m_vSelectElemental[(int)(TM_ResourceType.dark_halcon-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.dark_halcon-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.fire_halcon:
			if(m_vSelectElemental[(int)(TM_ResourceType.fire_halcon-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.fire_halcon-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.gold:
			if(m_vSelectElemental[(int)(TM_ResourceType.gold-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.gold-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.odin:
			if(m_vSelectElemental[(int)(TM_ResourceType.odin-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.odin-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.friendship:
			if(m_vSelectElemental[(int)(TM_ResourceType.friendship-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.friendship-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.fame:
			if(m_vSelectElemental[(int)(TM_ResourceType.fame-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.fame-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.magicstone:
			if(m_vSelectElemental[(int)(TM_ResourceType.magicstone-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.magicstone-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.ori_ingot:
			if(m_vSelectElemental[(int)(TM_ResourceType.ori_ingot-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.ori_ingot-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.mithril_ingot:
			if(m_vSelectElemental[(int)(TM_ResourceType.mithril_ingot-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.mithril_ingot-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.thorium_ingot:
			if(m_vSelectElemental[(int)(TM_ResourceType.thorium_ingot-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.thorium_ingot-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.gold_boost:
			if(m_vSelectElemental[(int)(TM_ResourceType.gold_boost-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.gold_boost-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.exp_boost:
			if(m_vSelectElemental[(int)(TM_ResourceType.exp_boost-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.exp_boost-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.item_boost:
			if(m_vSelectElemental[(int)(TM_ResourceType.item_boost-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.item_boost-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.suppress_boost:
			if(m_vSelectElemental[(int)(TM_ResourceType.suppress_boost-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.suppress_boost-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.adv_point:
			if(m_vSelectElemental[(int)(TM_ResourceType.adv_point-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.adv_point-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.supp_point:
			if(m_vSelectElemental[(int)(TM_ResourceType.supp_point-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.supp_point-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.daily_key:
			if(m_vSelectElemental[(int)(TM_ResourceType.daily_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.daily_key-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.arena_key:
			if(m_vSelectElemental[(int)(TM_ResourceType.arena_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.arena_key-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.raid_key:
			if(m_vSelectElemental[(int)(TM_ResourceType.raid_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.raid_key-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.kaya_key:
			if(m_vSelectElemental[(int)(TM_ResourceType.kaya_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.kaya_key-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.Territory_key: 
			if (m_vSelectElemental[(int)(TM_ResourceType.Territory_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental [(int)(TM_ResourceType.Territory_key-TM_ResourceType.thunder_halcon)].SetActive (true);
			}
			break;
		case TM_ResourceType.hp_potion:
			if(m_vSelectElemental[(int)(TM_ResourceType.hp_potion-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.hp_potion-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		case TM_ResourceType.mysterybox_key:
			if(m_vSelectElemental[(int)(TM_ResourceType.mysterybox_key-TM_ResourceType.thunder_halcon)] != null) {
				m_vSelectElemental[(int)(TM_ResourceType.mysterybox_key-TM_ResourceType.thunder_halcon)].SetActive(true);
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Makes the one entry whose index equals eType active and switches all the others off. A value
	/// with no matching index turns every entry off.
	/// </summary>
	public void OnSubHideObject (TM_SubHideType eType) {
		for (int i = 0; i < m_vSubHide.Length; i++) {
			m_vSubHide [i].SetActive (i == (int)eType ? true : false);
		}
	}
}
