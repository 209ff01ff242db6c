/*
 * Builds and drives one scrolling list of passive skills for a character, limited to the passive
 * section set in the inspector. Reset must run first. It stores the character, the strengthen-cost
 * panel and the performance set, and caches the skills of the group found by offsetting
 * TM_SkillType.passive by that section. UpdatePassiveSKill then rebuilds the grid with one list
 * item per cached skill, shows the can-learn mark if any item is learnable, and selects the first
 * item. Selecting, learning and strengthening all go through the current selection, which
 * refreshes the strengthen panel and the learn or level-up button label.
 */
using System.Collections.Generic;
using System;

using UnityEngine;


[AddComponentMenu("")]
public class TM_SkillPassiveGroupCtrl : TM_SkillGroupCtrl
{
    /// <summary>
    /// Skills of this panel's passive group, filled by Reset; UpdatePassiveSKill needs it set,
    /// while CalcCanLearningCount looks the skills up itself when it is null.
    /// </summary>
    private TM_CharSkillBase[] m_vCharSkillBase;

    /// <summary>
    /// Item whose skill the strengthen panel and button label show; set only by SelectStat.
    /// </summary>
    private TM_SkillTabItemPassiveCtrl m_vCurrSelectSTAT;
    private TM_PassivePerformanceSet m_vPerformanceSet;

    [SerializeField]
    protected UISprite m_vIconSelectMark;
    [SerializeField]
    protected GameObject m_vCanLearning;
    [SerializeField]
    protected UIGrid m_vGrid;
    [SerializeField]
    protected UIScrollView m_vScrollview;
    [SerializeField]
    protected UILocalize m_vButtonLocalize;

    [SerializeField]
    protected TM_PassiveSection m_vPassiveType = TM_PassiveSection.none;

    /// <summary>
    /// One entry per item built by the last UpdatePassiveSKill, in skill order; skills whose prefab
    /// or component could not be made have no entry.
    /// </summary>
    private List<TM_SkillTabItemPassiveCtrl> m_listITEM = new List<TM_SkillTabItemPassiveCtrl>();

    public void Reset(TM_CharacterDB vMainChar, TM_StrengthenSTAT vStrengthenSTAT, TM_PassivePerformanceSet vPerformanceSet)
    {
        m_vMainChar = vMainChar;
        m_vStrengthenSTAT = vStrengthenSTAT;
        m_vPerformanceSet = vPerformanceSet;

        // The section's integer is added to the passive type's and cast, so the group for each
        // section must lie at passive plus that section's value.
        TM_SkillGroup SKILL_TYPE = (TM_SkillGroup)((int)TM_SkillType.passive + (int)m_vPassiveType);

        m_vCharSkillBase = vMainChar.GetBySkillGroups(SKILL_TYPE);
    }

    public void UpdatePassiveSKill()
    {
        // Old items are destroyed and the scroll view returned to its start before new items are
        // added.
        ReleaseGRID();
        bool bLearning = false;

        m_listITEM.Clear();

        bool CanLearning;
        GameObject vTemporaryGameObject;
        TM_SkillTabItemPassiveCtrl vNewSlot;

        // A failed prefab load or a missing component skips that skill silently, so the list can
        // hold fewer items than m_vCharSkillBase.
        foreach (TM_CharSkillBase vCharSkillbase in m_vCharSkillBase)
        {
            vTemporaryGameObject = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_listitem_passive", m_vGrid.transform, null);

            if (vTemporaryGameObject == null)
                continue;

            vNewSlot = vTemporaryGameObject.GetComponent<TM_SkillTabItemPassiveCtrl>();

            if (vNewSlot == null)
                continue;

            m_listITEM.Add(vNewSlot);

            // ResetITEM fills the item and reports whether its skill can be learned now.
            CanLearning = vNewSlot.ResetITEM(vCharSkillbase, m_vMainChar, this);
            // Acts as a running OR that stays true once set: results false, true, false leave
            // bLearning false, true, true.
            bLearning = !bLearning ? CanLearning : bLearning;
        }
        
        m_vCanLearning.SetActive(bLearning);
        m_vGrid.repositionNow = true;

        // Selects the first item so the panel and button show it after the rebuild; with an empty
        // list the previous selection is kept.
        if (0 < m_listITEM.Count)
            SelectStat(m_listITEM[0]);
    }

    private void ReleaseGRID()
    {
        foreach (Transform vChild in m_vGrid.GetChildList())
            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);

        m_vGrid.repositionNow = true;

        if (m_vScrollview == null)
            return;

        // Resetting the view and zeroing the panel clip offset put the list back at its start, so
        // new items do not appear scrolled.
        m_vScrollview.ResetPosition();

        m_vScrollview.transform.localPosition = new Vector3(0, 0, 0);

        UIPanel vPanel = m_vScrollview.GetComponent<UIPanel>();

        vPanel.clipOffset = new Vector2(0, 0);
        m_vScrollview.enabled = true;
    }

    public void SelectStat(TM_SkillTabItemPassiveCtrl vSTAT)
    {
        // Choosing the item already shown does nothing, so the panel is not refreshed twice.
        if (m_vCurrSelectSTAT == vSTAT)
            return;

        // Every item is deselected first; only the one matching vSTAT is then marked, stored and
        // used to refresh the strengthen panel. If vSTAT is not in the list, no item ends up
        // marked but the label below still follows vSTAT.
        foreach (TM_SkillTabItemPassiveCtrl vStat in m_listITEM)
        {
            vStat.a_SELECT = false;

            if (vStat != vSTAT)
                continue;

            vSTAT.a_SELECT = true;
            m_vCurrSelectSTAT = vSTAT;
            m_vCurrSelectSTAT.ResetStrengthenUI(m_vStrengthenSTAT, m_vPerformanceSet);
        }

        int iCurSkillLevel = vSTAT.a_CurrSkillBase.a_iSkillLevel[(int)TM_SkillSlotType.current];
        int iMaxSkillLevel = vSTAT.a_CurrSkillBase.a_vCharSkillData.getMaximumSkillLevel();

        // At maximum level the button reads max level; otherwise it reads level-up for a learned
        // skill and learn for one not yet learned.
        if (iMaxSkillLevel == iCurSkillLevel)
        {
            ResetLocalizeKEY(m_vButtonLocalize, "text_key_ui_max_level");
        }
        else
        {
            ResetLocalizeKEY(m_vButtonLocalize, vSTAT.a_CurrSkillBase.a_IsLearning ? "text_key_ui_skill_up" : "text_key_ui_skill_learn");
        }
    }

    /// <summary>
    /// Same label rule as SelectStat, but the caller says whether the skill counts as learned; a
    /// null skill leaves the label unchanged.
    /// </summary>
    public void UpdateButtonLocalize(bool blearn, TM_CharSkillBase vSkillBase)
    {
        if (vSkillBase == null)
        {
            return;
        }

        int iCurSkillLevel = vSkillBase.a_iSkillLevel[(int)TM_SkillSlotType.current];
        int iMaxSkillLevel = vSkillBase.a_vCharSkillData.getMaximumSkillLevel();

        if (iMaxSkillLevel == iCurSkillLevel)
        {
            ResetLocalizeKEY(m_vButtonLocalize, "text_key_ui_max_level");
        }
        else
        {
            ResetLocalizeKEY(m_vButtonLocalize, blearn ? "text_key_ui_skill_up" : "text_key_ui_skill_learn");
        }
    }

    /// <summary>
    /// Refreshes the strengthen panel only when LearnStat reports success; without a selection it
    /// does nothing.
    /// </summary>
    public void LearningPassive()
    {
        if (m_vCurrSelectSTAT == null)
            return;

        if (m_vCurrSelectSTAT.LearnStat())
            m_vCurrSelectSTAT.ResetStrengthenUI(m_vStrengthenSTAT, m_vPerformanceSet);
    }

    /// <summary>
    /// Returns whether any skill of the group can be learned at the character's level, and shows or
    /// hides the can-learn mark to match. It checks built items first, then the skills cached by
    /// Reset, and if Reset never ran it looks the group up from m_vMainChar. It stops at the first
    /// learnable skill; no skills hide the mark and return false.
    /// </summary>
    public bool CalcCanLearningCount()
    {
        if (m_vCharSkillBase != null)
        {
            if (m_listITEM != null && 0 < m_listITEM.Count)
            {
                foreach (TM_SkillTabItemPassiveCtrl vSlot in m_listITEM)
                {
                    if (TM_SkillTabItemPassiveCtrl.CalcStatCanLearning(vSlot.a_CurrSkillBase, m_vMainChar.a_iLevel))
                    {
                        m_vCanLearning.SetActive(true);
                        return true;
                    }
                }
            }
            else
            {
                foreach (TM_CharSkillBase vStat in m_vCharSkillBase)
                {
                    if (TM_SkillTabItemPassiveCtrl.CalcStatCanLearning(vStat, m_vMainChar.a_iLevel))
                    {
                        m_vCanLearning.SetActive(true);
                        return true;
                    }
                }
            }
        }
        else
        {
            TM_SkillGroup SKILL_TYPE = (TM_SkillGroup)((int)TM_SkillType.passive + (int)m_vPassiveType);

            TM_CharSkillBase[] a_vCharSkillBase = m_vMainChar.GetBySkillGroups(SKILL_TYPE);

            foreach (TM_CharSkillBase vStat in a_vCharSkillBase)
            {
                if (TM_SkillTabItemPassiveCtrl.CalcStatCanLearning(vStat, m_vMainChar.a_iLevel))
                {
                    m_vCanLearning.SetActive(true);
                    return true;
                }
            }
        }
        
        m_vCanLearning.SetActive(false);
        return false;  
        
    }

    /// <summary>
    /// True only when the selected item's strengthen step succeeds, after the panel is refreshed;
    /// false with no selection.
    /// </summary>
    public bool StrengthenSTAT()
    {
        if (m_vCurrSelectSTAT == null)
            return false;

        if (m_vCurrSelectSTAT.StrengthenSTAT())
        {
            m_vCurrSelectSTAT.ResetStrengthenUI(m_vStrengthenSTAT, m_vPerformanceSet);
            return true;
        }

        return false;
    }

    public TM_PassiveSection a_ePassiveType
    {
        get { return m_vPassiveType; }
    }

    public bool a_SelectMark
    {
        set { m_vIconSelectMark.enabled = value; }
    }

    /// <summary>
    /// Needs a selection; returns the skill of the item last chosen by SelectStat.
    /// </summary>
    public TM_CharSkillBase a_vSkillBase
    {
        get
        {
            return m_vCurrSelectSTAT.a_CurrSkillBase;
        }
    }

    
}
