/*
 * Fills a resource panel with a name and an amount for each mineral type. ResetINFO walks every
 * TM_MineralType from firehalcon up to count. For each type it builds a localized name (with an
 * element prefix for the halcon range) and writes the account's amount through the inherited
 * InsertComma. Labels come from serialized arrays indexed by the numeric type, and a type without
 * a label is skipped.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Mineral Information Ctrl")]
public class TM_MineralInfoCtrl : TM_SimpleComp
{
    //
    //  INSTANCE VARIABLES
    //

    [SerializeField]
    protected GameObject[]  m_vElementSet;
    [SerializeField]
    protected UILabel[]     m_vNameSet;
    [SerializeField]
    protected UILabel[]     m_vValueSet;

    //
    //  INSTANCE METHODS
    //

    protected virtual GameObject    GetElementSet(TM_MineralType eType) { return (m_vElementSet != null && (int)eType < m_vElementSet.Length) ? m_vElementSet[(int)eType] : null; }
    protected virtual UILabel       GetMineralNameSet(TM_MineralType eType) { return (m_vNameSet != null && (int)eType < m_vNameSet.Length) ? m_vNameSet[(int)eType] : null; }
    protected virtual UILabel       GetMineralValueSet(TM_MineralType eType) { return (m_vValueSet != null && (int)eType < m_vValueSet.Length) ? m_vValueSet[(int)eType] : null; }

    public void                     ResetINFO()
    {
        for (TM_MineralType eType = TM_MineralType.firehalcon; eType < TM_MineralType.count; ++eType)
        {
            if (GetMineralNameSet(eType))
            {
                string strElement = string.Empty;
                // The mineral value is cast straight to TM_ElementType, so the halcon types must
                // share numbering with the element types.
                if (TM_MineralType.firehalcon <= eType && eType <= TM_MineralType.darkhalcon)
                {
                    strElement = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)eType)) + " " + Localization.Get("text_key_ui_element") + " ";
                }

                strElement += Localization.Get(m_strResourceName[(int)eType]);
                GetMineralNameSet(eType).text = strElement;
            }

            if (GetMineralValueSet(eType))
            {
                GetMineralValueSet(eType).text = InsertComma(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetMineral(eType).ToString());
            }
        }
    }

    public void ShowSourcePopup(GameObject val)
    {
    }

    //
    //  CONSTANT VALUES
    //

    protected static string[] m_strResourceName = new string[] {"text_key_ui_resource_halcon", "text_key_ui_resource_halcon", "text_key_ui_resource_halcon", "text_key_ui_resource_halcon", "text_key_ui_resource_halcon", "text_key_ui_resource_magic", "text_key_ui_resource_ori", "text_key_ui_resource_mithril", "text_key_ui_resource_thorium" };


}
