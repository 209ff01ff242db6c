/*
 * Picks an icon template sprite for an item and clones it into the UI. GetItemIconOBJ chooses the
 * template array by size and indexes it by icon type, and GetItemIcon instantiates that template
 * under a parent, then sets the item's own sprite name on the copy.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu( "TMComponent/Item Icon Ctrl" )]
public class TM_ItemIconCtrl : TM_SimpleComp
{
    [SerializeField]
    protected UISprite[] m_vIconDefaultSet;                 //!< 기본 사이즈 아이콘

    [SerializeField]
    protected UISprite[] m_vIconSmallSet;                   //!< 소형 사이즈 아이콘

    public UISprite GetItemIconOBJ(TM_ItemBase vITEM, TM_InventoryIconType eType)
    {
        if (vITEM == null || vITEM.a_vItemData == null)
            return null;

        // Only big selects the default set, and every other size uses the small set. The icon
        // type's enum value is the array index, so an icon type of 2 with a two-entry set returns
        // null.
        UISprite[] vTmp = (eType == TM_InventoryIconType.big) ? m_vIconDefaultSet : m_vIconSmallSet;
        if (vTmp != null)
        {
            int iIdx = (int)vITEM.a_vItemData.a_eIconType;
            if (iIdx < vTmp.Length)
            {
                return vTmp[iIdx];
            }
        }

        return null;
    }

    public GameObject GetItemIcon( TM_ItemBase vITEM, TM_InventoryIconType eType, Transform vParent )
    {
        UISprite vIcon = GetItemIconOBJ(vITEM, eType);
        if (vIcon == null)
            return null;

        UISprite vClone = Instantiate(vIcon, vParent, false);
        vClone.spriteName = vITEM.a_vItemData.a_strIconSprite;

        return vClone.gameObject;
    }

    public UISprite GetIcon()
    {
        return m_vIconDefaultSet.Length > 0 ? m_vIconDefaultSet[0] : null;
    }
}
