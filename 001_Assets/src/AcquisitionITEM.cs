/*
 * Fills a result panel with the repeat count, exp, gold and merit labels, then spawns one item
 * icon per reward item into the grid. Labels are looked up by casting an E_ValueLabels value to an
 * index into m_vValues. Boost amounts reuse the same label: the boost is formatted into it and
 * then combined with the base text saved beforehand.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("TMComponent/AcquistionITEM Ctrl")]
class TM_AcquisitionITEM : TM_Component
{
    /// <summary>
    /// The order must match the label order in m_vValues, because GetValueLabel uses each value as
    /// an array index.
    /// </summary>
    protected enum E_ValueLabels
    {
        RepeatCount,
        Exp,
        Gold,
        Merit,

        count
    };

    [SerializeField]
    protected UILabel[]         m_vValues;

    [SerializeField]
    protected UIPanel           m_vListPanel;
    [SerializeField]
    protected UIGrid            m_vListGrid;

    [SerializeField]
    protected TM_HottimeCtrl    m_vHottimeCtrl;

    public virtual void ResetITEM(int iRepeatCount, int iGetExp, int iGetGold, int iGetBoostExp, int iGetBoostGold, List<TM_ItemBase> vITEMs)
    {
        // Passes iRepeatCount + 1, so an input of 0 is formatted as 1.
        ResetFormatKEY(GetValueLabel(E_ValueLabels.RepeatCount), "text_key_ui_battlecount", iRepeatCount+1);
        ResetFormatKEY(GetValueLabel(E_ValueLabels.Exp), "text_key_ui_format_wealth", iGetExp);
        ResetFormatKEY(GetValueLabel(E_ValueLabels.Gold), "text_key_ui_format_wealth", iGetGold);

        // Saves the formatted base texts now, because the boost steps below overwrite these labels
        // with the boost amount.
        string strExp = GetValueLabel(E_ValueLabels.Exp).text;
        string strGold = GetValueLabel(E_ValueLabels.Gold).text;

        if ( iGetBoostExp > 0 )
        {
            ResetFormatKEY(GetValueLabel(E_ValueLabels.Exp), "text_key_ui_format_wealth", iGetBoostExp);
            // For example, a base of 100 and a boost of 20 give "100 (+20)", using the wealth
            // format for both numbers.
            GetValueLabel(E_ValueLabels.Exp).text = string.Format("{0} (+{1})", strExp, GetValueLabel(E_ValueLabels.Exp).text);
        }

        if ( iGetBoostGold > 0 )
        {
            ResetFormatKEY(GetValueLabel(E_ValueLabels.Gold), "text_key_ui_format_wealth", iGetBoostGold);
            GetValueLabel(E_ValueLabels.Gold).text = string.Format("{0} (+{1})", strGold, GetValueLabel(E_ValueLabels.Gold).text);
        }

        ResetFormatKEY(GetValueLabel(E_ValueLabels.Merit), "text_key_ui_format_wealth", TM_GuildChartDataMgr.m_dicExpMethodDATA[TM_GuildMethodType.mission]);

        for ( int i = 0; i < vITEMs.Count; ++i )
        {
            var vItemUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_suppression", m_vListGrid.transform);
            var vCtrl = vItemUI.GetComponent<TM_ItemCtrl>();
            if ( vCtrl != null )
                vCtrl.ResetITEM(vITEMs[i], TM_InventoryIconType.small);
        }
        // Flags the grid to lay out the newly added children again.
        m_vListGrid.repositionNow = true;

        if ( m_vHottimeCtrl )
        {
            m_vHottimeCtrl.ResetEvent(TM_StageType.mission);
        }

    }

    protected UILabel GetValueLabel(E_ValueLabels eTYPE)
    {
        // Returns null when m_vValues is unset or shorter than the requested index.
        return ( m_vValues != null && (int)eTYPE < (int)m_vValues.Length ? m_vValues[(int)eTYPE] : null );
    }
}
