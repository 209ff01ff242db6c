/// <summary>
/// Keeps the scrolling grid of TM_BuffItemCtrl icons and finds an icon by scanning the grid's
/// children for a matching buff type. UpdateBuffIcon is the entry point: it checks which screen is
/// current and routes to the square-UI or play-UI handler. Those handlers find or create the icon
/// for the type and then either remove it or restart its countdown. GetUsingBuff and IsUsingBuff
/// only look icons up, CalcDamageBuff applies the DamageUp shop value to a damage number, and
/// BuffMgrListClear empties the grid together with any debuff popups.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Buff Mgr Ctrl")]
public class TM_BuffMgrCtrl : TM_SimpleComp {
    /*========================================================================*/
    [UnityEngine.SerializeField] protected UIPanel m_vBuffMgrPanel;
    [UnityEngine.SerializeField] protected UIScrollView m_vBuffMgrScrollView;
    [UnityEngine.SerializeField] protected UIGrid m_vBuffMgrGrid;

    /*========================================================================*/
    public void BuffMgrListClear() {
        // DoTryRemove runs before each icon is destroyed because the gold-down popup is parented
        // outside this grid and would otherwise stay on screen.
        foreach (var item in m_vBuffMgrGrid.GetChildList()) {
            TM_BuffItemCtrl vCTRL = item.gameObject.GetComponent<TM_BuffItemCtrl>();
            if (vCTRL != null)
                vCTRL.DoTryRemove();
            TM_UIBase.a_vCurrentUI.DestroyUI(item.gameObject);
        }

        BuffMgrResetPosition();
    }

    private void BuffMgrRemove(TM_BuffItemCtrl vCTRL) {
        vCTRL.DoTryRemove();
        TM_UIBase.a_vCurrentUI.DestroyUI(vCTRL.gameObject);
        vCTRL = null;

        // The grid lays its children out again on its next update, closing the gap the removed
        // icon leaves.
        m_vBuffMgrGrid.repositionNow = true;
    }

    private void BuffMgrResetPosition() {
        // Position and clip offset are zeroed together because the scroll view moves them in
        // opposite directions while dragging, so both must return to the origin.
        m_vBuffMgrScrollView.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
        m_vBuffMgrPanel.clipOffset = new UnityEngine.Vector2(0f, 0f);
        m_vBuffMgrScrollView.ResetPosition();
        m_vBuffMgrGrid.repositionNow = true;
    }

    /// <summary>
    /// Finds or creates an icon: it returns the first child icon of the requested type, or else
    /// instantiates the ui_item_buff prefab under the grid. It returns null only when the prefab
    /// fails to load or lacks TM_BuffItemCtrl, and in the second case the object is destroyed.
    /// </summary>
    private TM_BuffItemCtrl IsUseBuff(TM_BuffType eBuff) {
        TM_BuffItemCtrl vBuffItemCtrl = null;
        foreach (var item in m_vBuffMgrGrid.GetChildList()) {
            vBuffItemCtrl = item.gameObject.GetComponent<TM_BuffItemCtrl>();
            if (vBuffItemCtrl == null)
                continue;

            if (vBuffItemCtrl.a_eBuffType == eBuff)
                return vBuffItemCtrl;
        }

        UnityEngine.GameObject vTEMP = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_buff", m_vBuffMgrGrid.transform);
        if (vTEMP == null)
            return null;
        
        vBuffItemCtrl = vTEMP.GetComponent<TM_BuffItemCtrl>();
        if (vBuffItemCtrl == null) {
            TM_UIBase.a_vCurrentUI.DestroyUI(vTEMP);
            return null;
        }
        return vBuffItemCtrl;
    }

    /// <summary>
    /// Same scan as IsUseBuff, but it never creates an icon and returns null when the type is
    /// absent.
    /// </summary>
    public TM_BuffItemCtrl GetUsingBuff(TM_BuffType eBuff) {
        TM_BuffItemCtrl vBuffItemCtrl = null;
        foreach (var item in m_vBuffMgrGrid.GetChildList()) {
            vBuffItemCtrl = item.gameObject.GetComponent<TM_BuffItemCtrl>();
            if (vBuffItemCtrl == null)
                continue;

            if (vBuffItemCtrl.a_eBuffType == eBuff)
                return vBuffItemCtrl;
        }
        return null;
    }

    public bool IsUsingBuff(TM_BuffType eBuff) {
        TM_BuffItemCtrl vBuffItemCtrl = null;
        foreach (var item in m_vBuffMgrGrid.GetChildList()) {
            vBuffItemCtrl = item.gameObject.GetComponent<TM_BuffItemCtrl>();
            if (vBuffItemCtrl == null)
                continue;

            if (vBuffItemCtrl.a_eBuffType == eBuff)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Any buff type is handled on the square screen. Action 2 or a non-positive second count
    /// removes the icon; because IsUseBuff creates a missing icon first, a removal for an absent
    /// buff makes one and destroys it. Otherwise the icon restarts at iSecond, so 120 gives a
    /// 120-second countdown.
    /// </summary>
    private void DoUpdateForSquareUI(TM_BuffType eTYPE, int iAction, int iSecond, TM_SquareUI vSquareUI) {
        TM_BuffItemCtrl vTemp = IsUseBuff(eTYPE);
        if (vTemp == null)
            return;
        if (iSecond <= 0 || iAction == 2 ) {
            BuffMgrRemove(vTemp);
        } else {
            vTemp.ResetCTRL(eTYPE, iSecond);
            m_vBuffMgrGrid.repositionNow = true;
        }
    }

    private void DoUpdateForPlayUI(TM_BuffType eTYPE, int iAction, int iSecond, TM_PlayUI vPlayUI) {
        // Without stage data the stage type cannot be read, so nothing changes.
        if (vPlayUI == null || vPlayUI.a_vStageDB == null || vPlayUI.a_vStageDB.a_vStageData == null)
            return;

        switch (vPlayUI.a_vStageDB.a_vStageData.a_eType) {
            // Subjugation stages show both gold buffs and DamageUp, while other stage types show
            // only DamageUp. Unlisted types are ignored without creating an icon.
            case TM_StageType.subjugate: {
                    switch (eTYPE) {
                        case TM_BuffType.SubjugateGoldUp:
                        case TM_BuffType.SubjugateGoldDown:
                        case TM_BuffType.DamageUp: {
                                TM_BuffItemCtrl vTemp = IsUseBuff(eTYPE);
                                if (vTemp == null)
                                    return;
                                if (iSecond <= 0 || iAction == 2) {
                                    BuffMgrRemove(vTemp);
                                } else {
                                    vTemp.ResetCTRL(eTYPE, iSecond);
                                    m_vBuffMgrGrid.repositionNow = true;
                                }
                            }
                            break;
                    }
                }
                break;

            default: {
                    switch (eTYPE) {
                        case TM_BuffType.DamageUp: {
                                TM_BuffItemCtrl vTemp = IsUseBuff(eTYPE);
                                if (vTemp == null)
                                    return;
                                if (iSecond <= 0 || iAction == 2) {
                                    BuffMgrRemove(vTemp);
                                } else {
                                    vTemp.ResetCTRL(eTYPE, iSecond);
                                    m_vBuffMgrGrid.repositionNow = true;
                                }
                            }
                            break;
                    }
                }
                break;
        }
    }

    public void UpdateBuffIcon(TM_BuffType eTYPE, int iAction, int iSecond) {
        if (TM_UIBase.a_vCurrentUI == null)
            return;

        // Screens that are neither TM_SquareUI nor TM_PlayUI leave the grid untouched.
        if (TM_UIBase.a_vCurrentUI as TM_SquareUI != null) {
            DoUpdateForSquareUI(eTYPE, iAction, iSecond, TM_UIBase.a_vCurrentUI as TM_SquareUI);
        } else if (TM_UIBase.a_vCurrentUI as TM_PlayUI != null) {
            DoUpdateForPlayUI(eTYPE, iAction, iSecond, TM_UIBase.a_vCurrentUI as TM_PlayUI);
        }
    }

    /// <summary>
    /// Only the first DamageUp icon counts, and its percentage comes from shop entry 400001. The
    /// bonus is truncated toward zero: 250 damage with a value of 15 adds (int)37.5 = 37, giving
    /// 287. Without such an icon or shop entry, the damage comes back unchanged.
    /// </summary>
    public int CalcDamageBuff(int iDamage) {
        TM_BuffItemCtrl vBuffItemCtrl = null;
        foreach (var item in m_vBuffMgrGrid.GetChildList()) {
            vBuffItemCtrl = item.gameObject.GetComponent<TM_BuffItemCtrl>();
            if (vBuffItemCtrl == null)
                continue;

            if (vBuffItemCtrl.a_eBuffType == TM_BuffType.DamageUp) {
                TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData(400001);
                if (vShopData != null)
                    iDamage += (int)((float)iDamage * vShopData.a_fBuffValue / 100.0f);
                break;
            }
        }

        return iDamage;
    }
}
