/*
 * Builds the material box: a tabbed, scrollable NGUI grid that lists each mineral, boost and key,
 * plus three single resources, that the account holds more than zero of. RestTabs is given a tab
 * object, records the matching TM_MaterialType in m_eType, lights only that tab's select marker
 * and calls ResetCtrl when the type changed. ResetCtrl empties the grid, rewinds the scroll view,
 * then spawns one ui_material_item prefab for each owned entry that fits the current tab and fills
 * it through TM_MaterialBoxItemCtrl.ResetITEM. The three tab arrays are parallel and indexed by
 * the enum's integer value.
 */
using M4NetLib;
using UnityEngine;

[AddComponentMenu("TMComponent/Material Box Ctrl")]
public class TM_MaterialBoxCtrl : TM_SimpleComp
{
    [SerializeField]
    protected UIPanel m_vPanel = null;
    [SerializeField]
    protected UIScrollView m_vScrollView = null;
    [SerializeField]
    protected UIGrid m_vGrid = null;
    [SerializeField]
    protected GameObject[] m_vTabObjs = null;
    [SerializeField]
    protected GameObject[] m_vTabSelectObjs = null;
    [SerializeField]
    protected GameObject[] m_vTabNewObjs = null;

    /// <summary>
    /// Current filter. It starts at the enum's zero value and only RestTabs changes it. ResetCtrl
    /// compares it with all and with each entry's category.
    /// </summary>
    protected TM_MaterialType m_eType;

    /// <summary>
    /// Returns null when the array is unassigned or the type's index is past its end, so a short
    /// array simply has no tab for the later types; the two getters below follow the same rule.
    /// </summary>
    protected virtual GameObject GetTabObj(TM_MaterialType eType)
    {
        return m_vTabObjs != null && (int)eType < m_vTabObjs.Length ? m_vTabObjs[(int)eType] : null;
    }

    protected virtual GameObject GetTabSelectObj(TM_MaterialType eType)
    {
        return m_vTabSelectObjs != null && (int)eType < m_vTabSelectObjs.Length ? m_vTabSelectObjs[(int)eType] : null;
    }

    protected virtual GameObject GetNewObj(TM_MaterialType eType)
    {
        return m_vTabNewObjs != null && (int)eType < m_vTabNewObjs.Length ? m_vTabNewObjs[(int)eType] : null;
    }

    public void InitCtrl()
    {
        // RestTabs rebuilds only when the selected type changes, so this explicit ResetCtrl makes
        // sure the grid is built even when the all tab is already the current type.
        RestTabs(this.GetTabObj(TM_MaterialType.all));
        this.ResetCtrl();
    }

    protected void ResetCtrl()
    {
        TM_AccountCtrl vCtrl = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;

        // GRID 清除
        for (int i = 0; i < m_vGrid.transform.childCount; ++i)
        {
            // Removes the previous build's items through the current UI, so a rebuild starts from
            // an empty grid.
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vGrid.transform.GetChild(i).gameObject);
        }

        // SCROLLVIEW RESET POSITION
        m_vScrollView.transform.localPosition = new Vector3(0.0f, -41.2f, 0.0f);

        // NGUI scroll views move the transform and the panel clip offset in opposite directions,
        // so both are set back together before ResetPosition aligns the content to its start.
        m_vPanel.clipOffset = new Vector2(0,0);
        m_vScrollView.ResetPosition();
        // Walks every mineral from firehalcon up to the count sentinel; entries with zero or a
        // negative amount get no item. For example, on the mineral tab with two minerals held at 3
        // and 0, exactly one item is created, and the boost, key and resource blocks add nothing.
        for (TM_MineralType i = TM_MineralType.firehalcon; i < TM_MineralType.count; ++i)
        {
            if(0 < vCtrl.GetMineral(i))
            {
                if((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.mineral))
                {
                    GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
                    if (vObj)
                    {
                        TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl>();
                        if (vItem)
                        {
                            vItem.ResetITEM(
                                TM_ResourceData.GetMineralName(i),
                                TM_ResourceData.GetMineralIcon(i),
                                vCtrl.GetMineral(i), TM_ResourceKind.mineral );
                        }
                    }
                }
            }
        }
        // Boosts appear on the all and boost tabs with the same count test and prefab;
        // TM_ResourceKind.boost makes the item show the interface icon and a plain count.
        for (TM_BoostType i = TM_BoostType.Gold; i < TM_BoostType.max; ++i)
        {
            if (0 < vCtrl.GetBoost(i))
            {
                if ((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.boost))
                {
                    GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
                    if (vObj)
                    {
                        TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl>();
                        if (vItem)
                        {
                            vItem.ResetITEM(
                                TM_ResourceData.GetBoostName(i),
                                TM_ResourceData.GetBoostIcon(i),
                                vCtrl.GetBoost(i), 
                                TM_ResourceKind.boost);
                        }
                    }
                }
            }
        }
        // Keys share the etc1 tab with the three single resources below.
        for (TM_KeyType i = TM_KeyType.Daliy; i < TM_KeyType.Count; ++i)
        {
            if (0 < vCtrl.GetKey(i))
            {
                if ((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.etc1))
                {
                    GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
                    if (vObj)
                    {
                        TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl>();
                        if (vItem)
                        {
                            vItem.ResetITEM(
                                TM_ResourceData.GetContentsKeyName(i),
                                TM_ResourceData.GetContentsKeyIcon(i),
                                vCtrl.GetKey(i), 
                                TM_ResourceKind.key);
                        }
                    }
                }
            }
        }
        // Single resources take their name key, icon key and kind from their TM_ResourceData entry
        // instead of per-type lookup helpers. The item is left unfilled if either the component or
        // the data is missing, and the amount is cast to int for ResetITEM.
        if(0 < vCtrl.GetResources(TM_ResourceType.hp_potion))
        {
			if ((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.etc1)) 
			{
                GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI ("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
				if(vObj != null)
				{
                    TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl> ();
                    TM_ResourceData vData = TM_ResourceData.GetData(TM_ResourceType.hp_potion);
					if(vItem != null && vData != null) 
					{
						vItem.ResetITEM(vData.a_strNameKey, vData.a_strIconKey, ( int )vCtrl.GetResources(TM_ResourceType.hp_potion), vData.a_eKind);
					}
				}
			}
        }

        if(0 < vCtrl.GetResources(TM_ResourceType.fame))
        {
			if ((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.etc1)) 
			{
                GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI ("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
				if(vObj != null)
				{
                    TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl> ();
                    TM_ResourceData vData = TM_ResourceData.GetData(TM_ResourceType.fame);
					if(vItem != null && vData != null) 
					{
						vItem.ResetITEM(vData.a_strNameKey, vData.a_strIconKey, (int)vCtrl.GetResources(TM_ResourceType.fame), vData.a_eKind);
					}
				}
			}
        }

        if (0 < vCtrl.GetResources(TM_ResourceType.mysterybox_key))
        {
            if ((m_eType == TM_MaterialType.all) || (m_eType == TM_MaterialType.etc1))
            {
                GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_material_item", m_vGrid.transform);
                if (vObj != null)
                {
                    TM_MaterialBoxItemCtrl vItem = vObj.GetComponent<TM_MaterialBoxItemCtrl>();
                    TM_ResourceData vData = TM_ResourceData.GetData(TM_ResourceType.mysterybox_key);
                    if (vItem != null && vData != null)
                    {
                        vItem.ResetITEM(vData.a_strNameKey, vData.a_strIconKey, (int)vCtrl.GetResources(TM_ResourceType.mysterybox_key), vData.a_eKind);
                    }
                }
            }
        }


        // Asks the UIGrid to lay out the newly added children on its next update.
        m_vGrid.repositionNow = true;
    }

    public void RestTabs(GameObject vObj)
    {
        // All select markers are cleared first, so a matching tab ends with only its own marker
        // on. If no tab matches vObj, every marker stays off and m_eType keeps its old value.
        for (int i = 0; i < (int)TM_MaterialType.count; ++i)
        {
            this.GetTabSelectObj((TM_MaterialType)i).SetActive(false);
        }
        for (int i = 0; i < (int)TM_MaterialType.count; ++i)
        {
            if (this.GetTabObj((TM_MaterialType)i) == vObj)
            {
                this.GetTabSelectObj((TM_MaterialType)i).SetActive(true);
                // Re-selecting the current type returns before ResetCtrl and leaves the existing
                // grid as it is.
                if ((int)m_eType == i) return;
                else m_eType = (TM_MaterialType)i;
            }
        }
        // Reached when the type changed or no tab matched; in both cases the grid is rebuilt for
        // m_eType.
        this.ResetCtrl();
    }

    public void OnCloseMaterialBox()
    {
        // Closing is handed to the current UI screen.
        TM_UIBase.a_vCurrentUI.OnCloseMaterialBox();
    }
}
