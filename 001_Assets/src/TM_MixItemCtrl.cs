/*
 * Shows an item-mixing panel: the base item, a material slot, the gold cost and a preview of the
 * item one grade higher. The caller sets a_vItem and, optionally, a_vMatItem and a_bOnMatItem,
 * then calls ResetINFO. OnItemMixStart hides the mix button and plays the flying-item tweens.
 * OnItemMixFinished clears the material, shows the new item looked up by the static
 * a_lResultNewSerialNo, and brings the button back.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Mix Item Ctrl")]
public class TM_MixItemCtrl : TM_SimpleComp
{
    /// <summary>
    /// Read by SetResultPopup to find the newly made item in the account, so it must hold the
    /// result's serial before OnItemMixFinished runs.
    /// </summary>
    public static long a_lResultNewSerialNo = 0;

    /// <summary>
    /// Positions in m_vInfoTextSet, read through GetInfoTextSet. count marks the number of entries.
    /// </summary>
    public enum TM_InfoTextType
    {
        stat1_name,
        stat2_name,
        stat3_name,
        curstat1_value,
        curstat2_value,
        curstat3_value,
        afterstat1_value,
        afterstat2_value,
        afterstat3_value,

        count
    }
    [SerializeField]
    protected GameObject m_vItemUI;

    [SerializeField]
    protected GameObject m_vMatItemUI;

    [SerializeField]
    protected GameObject m_vResultItemUI;

    [SerializeField]
    protected UILocalize m_vItemName;

    [SerializeField]
    protected UILabel m_vRequireGold;

    [SerializeField]
    protected UILabel m_vMaterialMSG;

    [SerializeField]
    protected GameObject[] m_vInfoTextSet;

    [SerializeField]
    protected GameObject m_vMixBtn;

    [SerializeField]
    protected GameObject m_vResult;

    [SerializeField]
    protected GameObject m_vMixItem;

    [SerializeField]
    protected TM_MixItemResultCtrl m_vMixResultCtrl;

    protected TM_GearItem m_vItem = null;
    protected TM_GearItem m_vMatItem = null;
    protected TM_GearItem m_vResultItem = null;

    /// <summary>
    /// Chooses between the material branch (shows the cost) and the empty branch (shows the hint)
    /// in ResetINFO.
    /// </summary>
    protected bool m_bOnMatItem = false;
    /// <summary>
    /// Recomputed only in ResetINFO's material branch.
    /// </summary>
    protected int m_iRequireGold = 0;
    protected int m_iOriginReinforce = 0;

    protected virtual GameObject GetInfoTextSet(TM_InfoTextType eType)                 
        { return m_vInfoTextSet != null    && (int)eType < m_vInfoTextSet.Length    ? m_vInfoTextSet[(int)eType]    : null; }

    public TM_GearItem a_vItem
    {
        set { m_vItem = value; }
    }
    public TM_GearItem a_vMatItem
    {
        get { return m_vMatItem; }
        set { m_vMatItem = value; }
    }
    public bool a_bOnMatItem
    {
        get { return m_bOnMatItem; }
        set { m_bOnMatItem = value; }
    }

    public int a_iOriginReinforce
    {
        get { return m_iOriginReinforce; }
        set { m_iOriginReinforce = value; }
    }
    public int a_iRequireGold
    {
        get { return m_iRequireGold; }
    }

    //---------------------------------------------
    public void ResetINFO()
    {
        // Without a base item or its data, the panel is left as it is.
        if (m_vItem == null || m_vItem.a_vItemData == null) return;

        ResetLocalizeKEY(m_vItemName,  m_vItem.a_vItemData.a_strNameKey);

        if (m_vItemUI)
        {
            m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
        }

        if (m_bOnMatItem == true && m_vMatItemUI)
        {
            m_vMatItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vMatItem, TM_InventoryIconType.big);

            if (m_vMaterialMSG)
                m_vMaterialMSG.gameObject.SetActive(false);

            TM_ItemGradeData vItemGradeData = TM_ItemGradeData.GetItemGradeData(m_vItem.a_eGrade);
            // Cost is the grade's mix cost times the item's cost rate, truncated to int. For
            // example, 1000 × 1.5 gives 1500.
            m_iRequireGold = (int)(vItemGradeData.a_iMixCost * m_vItem.a_vItemData.a_fCostRate);

            if (m_vRequireGold)
                m_vRequireGold.text = InsertComma(m_iRequireGold.ToString());
        }
        else
        {
            m_vMatItemUI.GetComponent<TM_ItemCtrl>().EmptyItemUI();

            if (m_vMaterialMSG)
            {
                m_vMaterialMSG.gameObject.SetActive(true);

                string valstr="";

                // Each grade name is wrapped in an NGUI [RRGGBBAA]…[-] color tag. A grade not
                // listed leaves the string empty.
                switch(m_vItem.a_eGrade)
                {
                    case TM_ItemGradeType.normal:
                        valstr = "[9DD6FFFF]"+Localization.Get("text_key_rarity1")+"[-]";
                        break;
                    case TM_ItemGradeType.advanced:
                        valstr = "[54FF80FF]"+Localization.Get("text_key_rarity2")+"[-]";
                        break;
                    case TM_ItemGradeType.rare:
                        valstr = "[185DFFFF]"+Localization.Get("text_key_rarity3")+"[-]";
                        break;
                    case TM_ItemGradeType.hero:
                        valstr = "[00FFE9FF]"+Localization.Get("text_key_rarity4")+"[-]";
                        break;
                    case TM_ItemGradeType.ancient:
                        valstr = "[C134FFFF]" + Localization.Get("text_key_rarity5") + "[-]";
                        break;
                    case TM_ItemGradeType.legend:
                        valstr = "[FFEB00FF]" + Localization.Get("text_key_rarity6") + "[-]";
                        break;
					case TM_ItemGradeType.mythology:
						valstr = "[FF7900FF]" + Localization.Get("text_key_rarity7") + "[-]";
						break;
					case TM_ItemGradeType.imperishability:
						valstr = "[FF0000FF]" + Localization.Get("text_key_rarity8") + "[-]";
						break;
                }

                string valstr1 ="";
                // Maps the equipment part to its category text. Parts not listed leave the string
                // empty.
                switch(m_vItem.a_vItemData.a_eEquipPartID)
                {
                    case TM_EquipPart.weapon:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_01");
                        break;
                    case TM_EquipPart.armor:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_02");
                        break;
                    case TM_EquipPart.helmet:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_03");
                        break;
                    case TM_EquipPart.shoulder:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_04");
                        break;
                    case TM_EquipPart.cape:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_05");
                        break;
                    case TM_EquipPart.gauntlet:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_06");
                        break;
                    case TM_EquipPart.shoes:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_07");
                        break;
                    case TM_EquipPart.amulet:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_08");
                        break;
                    case TM_EquipPart.earring:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_09");
                        break;
                    case TM_EquipPart.ring:
                        valstr1 = Localization.Get("text_key_ui_ranking_item_category_10");
                        break;
                }

                // The hint text is filled with the colored grade name and the part name.
                ResetFormatKEY(m_vMaterialMSG, "text_key_ui_explain_material_mix", new object[]{valstr, valstr1});
            }

            if(m_vRequireGold)
                m_vRequireGold.text = "0";
        }

        // The preview is a new item one enum step above the base grade. The grade is set first,
        // then the base item data is applied and stats are recomputed.
        m_vResultItem = new TM_GearItem();
        m_vResultItem.a_eGrade = (TM_ItemGradeType)(int)(m_vItem.a_eGrade + 1);
        m_vResultItem.Initialize(m_vItem.a_vItemData);
        m_vResultItem.UpdateSTATs();

        TM_ItemCtrl nItemCtrl = m_vResultItemUI.GetComponent<TM_ItemCtrl>();
        if (nItemCtrl != null)
        {
            nItemCtrl.ResetMixITEM(m_vResultItem);
        }
    }

    /// <summary>
    /// The button stays hidden until OnItemMixFinished, so a second mix cannot start mid-animation.
    /// </summary>
    public void OnItemMixStart()
    {
        // 믹스버튼 비활성화(연출이 끝나기 전까지)
        if(m_vMixBtn)
            m_vMixBtn.SetActive(false);

        MoveMixItem();
    }

    public void OnItemMixFinished()
    {
        // Clearing the flag makes the next ResetINFO show an empty material slot.
        m_bOnMatItem = false;
        SetResultPopup();
        m_vItemUI.GetComponent<TM_ItemCtrl>().ResetITEM(m_vItem, TM_InventoryIconType.big);
        // 믹스버튼 활성화
        if(m_vMixBtn)
            m_vMixBtn.SetActive(true);
    }

    protected void MoveMixItem()
    {
        // The three tweens on the moving item play forward together. The mix-finished handling
        // happens in OnItemMixFinished, not here.
        m_vMixItem.GetComponent<TweenPosition>().PlayForward();
        m_vMixItem.GetComponent<TweenScale>().PlayForward();
        m_vMixItem.GetComponent<TweenAlpha>().PlayForward();
    }

    protected void SetResultPopup()
    {
        // If no item with the stored serial is found, no result popup is filled.
        TM_GearItem resultItem = (TM_GearItem)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(a_lResultNewSerialNo);

        if (resultItem != null)
        {
            resultItem.UpdateSTATs();
            m_vMixResultCtrl.ResetITEM(resultItem);
        }
    }

    /// <summary>
    /// 강화재료 ON/OFF에 따라 액션라벨 텍스트를 변경합니다
    /// </summary>
    public void UpdateOptionLabel()
    {
        // Passes the material flag to the material slot's label. Nothing happens if the slot has
        // no TM_ItemCtrl.
        TM_ItemCtrl nCtrl = m_vMatItemUI.GetComponent<TM_ItemCtrl>();
        if (nCtrl == null)
        {
            return;
        }

        nCtrl.UpdateOptionLabel(m_bOnMatItem);
    }
}
