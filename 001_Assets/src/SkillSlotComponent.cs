/*
 * Manages a fixed, inspector-set row of skill group controllers and which one is shown. Reset
 * hands each group the character, the strengthen panel and the root component, gives group i the
 * skills of section eGroupSection + i, then selects the starting group and returns it.
 * OnSelectItemSlot picks a slot inside the chosen group, releases the slots of every other group
 * and leaves only the chosen group enabled.
 */
using System;

using UnityEngine;

[AddComponentMenu("")]
public class TM_SkillSlotItemCtrl : TM_SimpleComp
{
    /// <summary>
    /// Slot last picked in the selected group; unchanged when no slot could be picked.
    /// </summary>
    protected int m_iCurrentSLOT = 0;

    protected TM_CharacterDB m_vMainChar;
    protected TM_StrengthenSTAT m_vStrengthenSTAT;
    protected TM_SkillComponentBase m_vRoot;

    [SerializeField]
    protected int m_iInitSelectSlotIndex = 0;
    [SerializeField]
    protected TM_SkillGroupCtrl[] m_vSKILLGROUP;

    public TM_SkillGroupCtrl Reset(TM_CharacterDB vMainChar, TM_StrengthenSTAT vStrengthenSTAT, TM_SkillComponentBase vRoot, TM_SkillGroup eGroupSection)
    {
        m_vMainChar = vMainChar;
        m_vStrengthenSTAT = vStrengthenSTAT;
        m_vRoot = vRoot;

        SetActiveSkill(eGroupSection);

        // Clamps the starting index into range: with three groups, -1 becomes 0 and 5 becomes 2.
        m_iInitSelectSlotIndex = (m_iInitSelectSlotIndex < 0) ? 0 : (m_iInitSelectSlotIndex >= m_vSKILLGROUP.Length) ? m_vSKILLGROUP.Length - 1 : m_iInitSelectSlotIndex;
        OnSelectItemSlot(m_vSKILLGROUP[m_iInitSelectSlotIndex]);

        return m_vSKILLGROUP[m_iInitSelectSlotIndex];
    }

    /// <summary>
    /// Sets only the character and returns the group at iIndex as a passive controller, or null
    /// when it is another type; iIndex must lie within the array.
    /// </summary>
    public TM_SkillPassiveGroupCtrl ResetPassiveSLOT(TM_CharacterDB vMainChar, int iIndex)
    {
        m_vMainChar = vMainChar;

        return m_vSKILLGROUP[iIndex] as TM_SkillPassiveGroupCtrl;
    }

    private void SetActiveSkill(TM_SkillGroup eGroupSection)
    {
        for (int i = 0; i < m_vSKILLGROUP.Length; ++i)
        {
            m_vSKILLGROUP[i].a_vMainChar = m_vMainChar;
            m_vSKILLGROUP[i].a_vStrengthenSTAT = m_vStrengthenSTAT;
            m_vSKILLGROUP[i].a_vROOT = m_vRoot;
            // Array order must follow TM_SkillGroup order from eGroupSection, because group i gets
            // section eGroupSection + i.
            m_vSKILLGROUP[i].a_vCharSkillBases = m_vMainChar.GetBySkillGroups(eGroupSection + i);
        }
    }

    public void OnSelectItemSlot(TM_SkillGroupCtrl vItem, int iIndex = -1)
    {
        foreach(TM_SkillGroupCtrl vGroup in m_vSKILLGROUP)
        {
            if (vGroup.Equals(vItem))
            {
                // With no explicit index the first equipped skill is chosen, and its index is
                // stored only when SelectSLOT accepts it.
                if (iIndex < 0)
                {
                    bool bEquip = false;
                    for (int i = 0; i < vItem.a_vCharSkillBases.Length; ++i)
                    {
                        if (vItem.a_vCharSkillBases[i].a_IsEquip)
                        {
                            bEquip = true;
                            if(vGroup.SelectSLOT(i))
                                m_iCurrentSLOT = i;

                            break;
                        }
                    }

                    // With nothing equipped the first learned skill is chosen and its index stored
                    // whatever SelectSLOT returns; with neither, no slot is picked.
                    if (!bEquip)
                    {
                        for (int i = 0; i < vItem.a_vCharSkillBases.Length; ++i)
                        {
                            if (vItem.a_vCharSkillBases[i].a_IsLearning)
                            {
                                vGroup.SelectSLOT(i);
                                m_iCurrentSLOT = i;
                                break;
                            }
                        }
                    }
                }
                else if (vGroup.SelectSLOT(iIndex))
                {
                    m_iCurrentSLOT = iIndex;
                }
            }
            else
            {
                vGroup.ReleaseSLOT();
            }
        }

        // A second pass enables only the chosen group after all slots are set or released.
        foreach (TM_SkillGroupCtrl vGroup in m_vSKILLGROUP)
        {
            vGroup.a_Enable = false;

            if(vGroup.Equals(vItem))
                    vGroup.a_Enable = true;
        }
    }

    public int a_SLOTINDEX
    {
        get { return m_iCurrentSLOT; }
    }

    public int a_iInitialSlotIndex
    {
        get { return m_iInitSelectSlotIndex; }
    }

    public TM_SkillGroupCtrl[] a_vGetGroups
    {
        get { return m_vSKILLGROUP; }
    }
}
