/*
 * Runs the passive-skill tab, which holds one group controller per TM_PassiveSection value from
 * Passive_BEGIN up to Passive_END. A reset gives every group the main character, the strengthen
 * panel and the shared performance widgets, then selects the first group. Selecting a group
 * switches all groups off, then enables and refreshes the chosen one and keeps it in
 * m_vCurrentPassiveSection. It also relabels the action button as max level, skill up or learn.
 * Learn and stat-up requests run as coroutines on the account controller, and odin spending is
 * confirmed first in a two-button message box whose buttons call SendSkillUp by name. Completion
 * and failure callbacks re-enable the strengthen collider and recount learnable skills.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds the widgets that every passive group writes into. One branch shows the current and next
/// performance once the skill is learned. The other shows the not-learned notice with either a gold
/// or an odin cost row. Members are setters only and write straight to the widgets.
/// </summary>
[System.Serializable] public class TM_PassivePerformanceSet
{
    [SerializeField]
    protected GameObject    m_PerformanceLearn       = null;
    [SerializeField]
    protected UILabel       m_PerformancesLearnCurr  = null;
    [SerializeField]
    protected UILabel       m_PerformancesLearnNext  = null;
    
    [SerializeField]
    protected GameObject    m_PerformanceNoLearn     = null;
    [SerializeField]
    protected UILabel       m_NotLearningExplan      = null;
    [SerializeField]
    protected GameObject    m_NotLearningUseGold     = null;
    [SerializeField]
    protected UILabel       m_NotLearninguseGoldCost = null;

    [SerializeField]
    protected GameObject    m_NotLearningUseOdin      = null;
    [SerializeField]
    protected UILabel       m_NotLearninguseOdinCost  = null;

    /// <summary>
    /// True shows the learned panel and hides the not-learned one, and false does the reverse, so
    /// exactly one of the two is active.
    /// </summary>
    public bool             a_SetLearning       { set { m_PerformanceLearn.SetActive(value); m_PerformanceNoLearn.SetActive(!value); } }
    public string           a_CurrPerformance   { set { m_PerformancesLearnCurr.text = value; } }
    public string           a_NextPerformance   { set { m_PerformancesLearnNext.text = value; } }
    
    /// <summary>
    /// True shows the odin cost row and hides the gold row, and false does the reverse.
    /// </summary>
    public bool             a_UesCost           { set { m_NotLearningUseGold.SetActive(!value); m_NotLearningUseOdin.SetActive(value); } }
    public string           a_LearningNotice    { set { m_NotLearningExplan.text = value; } }
    public string           a_LearningGoldCost  { set { m_NotLearninguseGoldCost.text = value; } }
    public string           a_LearningOdinCost  { set { m_NotLearninguseOdinCost.text = value; } }
}


/// <summary>
/// The empty menu path keeps this component out of Unity's Add Component menu.
/// </summary>
[AddComponentMenu("")] public class TM_SkillComponent_Passive : TM_SkillComponentBase
{
    /************************************************************************/
    protected TM_SkillPassiveGroupCtrl          m_vCurrentPassiveSection    = null;
    /// <summary>
    /// Indexed by casting a TM_PassiveSection to int. The loops touch every index from
    /// Passive_BEGIN to Passive_END - 1, so the array must have at least that many entries.
    /// </summary>
    [SerializeField]
    protected TM_SkillPassiveGroupCtrl[]        m_vPassiveCategory          = null;
    /// <summary>
    /// The same instance goes to every group in Reset, so all groups share these widgets.
    /// </summary>
    [SerializeField]
    protected TM_PassivePerformanceSet          m_vPerformanceSet           = null;

    /// <summary>
    /// Relabeled on every selection with one of three localization keys.
    /// </summary>
    [SerializeField]
    protected UILocalize                m_vButtonLocalize           = null;
    /************************************************************************/
    /// public method part                                                 
    /************************************************************************/

    public override void        InitSkillData( TM_TopMenuCtrl vTopmenu )
    {
        base.InitSkillData(vTopmenu);
    }

    /// <summary>
    /// Clears the current section before selecting, so the first group is never skipped by
    /// CategorySelect's already-current check. Each group is reset and its learnable count computed
    /// before the first group is shown.
    /// </summary>
    public override void        ResetComponent()
    {
        // Init Category.
        m_vCurrentPassiveSection    = null;
        for (TM_PassiveSection eType = TM_PassiveSection.Passive_BEGIN; eType < TM_PassiveSection.Passive_END; ++eType)
        {
            m_vPassiveCategory[(int)eType].Reset(m_vMainChar, m_vStrengthenSTAT, m_vPerformanceSet);
            m_vPassiveCategory[(int)eType].CalcCanLearningCount();
        }
        
        // 처음 것 보여주기
        CategorySelect(TM_PassiveSection.Passive_BEGIN);
    }

    /// <summary>
    /// Base handling runs first, then every group recomputes its own learnable count.
    /// </summary>
    public override void        UpdateTotalLearning( TM_CanLearningMarkCtrl vCanLearning )
    {
        base.UpdateTotalLearning(vCanLearning);
        for (TM_PassiveSection eType = TM_PassiveSection.Passive_BEGIN; eType < TM_PassiveSection.Passive_END; ++eType)
        {
            m_vPassiveCategory[(int)eType].CalcCanLearningCount();
        }
    }
    /************************************************************************/
    /// Event function part                                               
    /************************************************************************/

    public void OnSelectSection(TM_SkillPassiveGroupCtrl vItem)
    {
        // A tap on the group that is already current does nothing.
        if (vItem == m_vCurrentPassiveSection || m_vPassiveCategory == null )
        {
            return;
        }
        CategorySelect(vItem.a_ePassiveType);

        // Only stat slot 0's level is compared with the maximum. For example, with a maximum of
        // 10: level 10 shows the max-level key, while level 3 shows skill up if the skill is
        // learned and learn if it is not.
        int iCurSkillLevel = vItem.a_vSkillBase.a_iSkillLevel[0];
        int iMaximumSkillLevel = vItem.a_vSkillBase.a_vCharSkillData.getMaximumSkillLevel();
        if ( iMaximumSkillLevel == iCurSkillLevel )
        {
            this.ResetLocalizeKey(m_vButtonLocalize, "text_key_ui_max_level");
        }
        else
        {
            this.ResetLocalizeKEY(m_vButtonLocalize, (vItem.a_vSkillBase.a_IsLearning) ? "text_key_ui_skill_up" : "text_key_ui_skill_learn");
        }
    }

    /// <summary>
    /// Returns false for an index outside 0 to Passive_END - 1, and for the group already selected.
    /// Otherwise it returns true after switching groups.
    /// </summary>
    private bool CategorySelect(TM_PassiveSection eCategory)
    {
        // 유효성 검사
        if ((int)eCategory < 0 || (int)eCategory >= (int)TM_PassiveSection.Passive_END)
        {
            return false;
        }

        // 리턴조건
        if (m_vPassiveCategory[(int)eCategory] == m_vCurrentPassiveSection)
        {
            return false;
        }

        // 모두 초기화
        CategorySelectReleaseAll();

        // 선택한것On
        m_vPassiveCategory[(int)eCategory].a_Enable = true;
        m_vPassiveCategory[(int)eCategory].a_SelectMark = true;
        // The chosen group refreshes its skill before it becomes current.
        m_vPassiveCategory[(int)eCategory].UpdatePassiveSKill();

        // 현재 선택된것
        m_vCurrentPassiveSection = m_vPassiveCategory[(int)eCategory];


        // 버튼 -> 스킬업 / 습득 / 최대 레벨 구별
        int iCurSkillLevel = m_vCurrentPassiveSection.a_vSkillBase.a_iSkillLevel[0];
        // The test is equality, so a level above the maximum falls through to the learn or
        // skill-up label.
        int iMaximumSkillLevel = m_vCurrentPassiveSection.a_vSkillBase.a_vCharSkillData.getMaximumSkillLevel();
        if ( iMaximumSkillLevel == iCurSkillLevel )
        {
            this.ResetLocalizeKey(m_vButtonLocalize, "text_key_ui_max_level");
        }
        else
        {
            this.ResetLocalizeKEY(m_vButtonLocalize, (m_vCurrentPassiveSection.a_vSkillBase.a_IsLearning) ? "text_key_ui_skill_up" : "text_key_ui_skill_learn");
        }

        return true;
    }

    /// <summary>
    /// Leaves no group enabled or marked, so CategorySelect must turn one back on afterwards.
    /// </summary>
    private void CategorySelectReleaseAll()
    {
        for (TM_PassiveSection eType = TM_PassiveSection.Passive_BEGIN; eType < TM_PassiveSection.Passive_END; ++eType)
        {
            m_vPassiveCategory[(int)eType].a_Enable = false;
            m_vPassiveCategory[(int)eType].a_SelectMark = false;
        }
    }
    /************************************************************************/
    /// Skill Learning part                                               
    /************************************************************************/

    public void LearningPassiveUseGold()
    {
        // Nothing is sent until a group has been selected.
        if (m_vCurrentPassiveSection == null)
        {
            return ;
        }

        // The second argument is 0 on this gold path, whereas SendSkillUp passes 1 after an odin
        // confirmation.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_LEARN(m_vCurrentPassiveSection.a_vSkillBase, 0));
    }

    /// <summary>
    /// The odin learn cost is shown in a two-button box. OK calls SendSkillUp(before, true) and
    /// cancel calls SendSkillUp(before, false), both bound by method name.
    /// </summary>
    public void LearningPassiveUseOdin()
    {
        if (m_vCurrentPassiveSection == null)
        {
            return ;
        }

        string strText = string.Format(Localization.Get("text_key_ui_format_skill_cost_odin"), m_vCurrentPassiveSection.a_vSkillBase.a_vCharSkillData.a_iUseOdinLearn);
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strText
                                        , new string[] { "text_key_ui_ok", "text_key_ui_cancel" }
                                        , new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "SendSkillUp", TM_SkillStateType.before, true) }, new EventDelegate[] { CreateEventDelegate(this, "SendSkillUp", TM_SkillStateType.before, false) } }
                                        , true);
    }

    /// <summary>
    /// Marks the current group's skill as learned, then recounts learnable skills through the
    /// stored m_vTotalLearning.
    /// </summary>
    public override void OnAPI_SKILL_LEARN_COMPLETE()
    {
        base.OnAPI_SKILL_LEARN_COMPLETE();
        m_vCurrentPassiveSection.LearningPassive();
        UpdateTotalLearning(m_vTotalLearning);
    }
    /************************************************************************/
    /// Strengthen part                                                   
    /************************************************************************/

    public override void OnStrengthenSTATUseGold()
    {
        // Does nothing while this tab's GameObject is inactive.
        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        // Disables the strengthen collider during a sync call to block repeat taps. It is restored
        // by SendSkillUp or by the completion or failure callback.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.IsSyncAPI() == true )
            m_vStrengthenSTAT.a_Collider = false;

        // Gold stat-up; the third argument is 0 here and 1 on the odin path.
        StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_STATUP(m_vCurrentPassiveSection.a_vSkillBase, 0, 0, false));
    }

    public override void OnStrengthenSTATUseOdin()
    {
        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.IsSyncAPI() == true)
            m_vStrengthenSTAT.a_Collider = false;

        // The odin cost is looked up from stat slot 0's current level.
        int  iCurSkillLevel = m_vCurrentPassiveSection.a_vSkillBase.a_iSkillLevel[0];
        string strText = string.Format(Localization.Get("text_key_ui_format_skill_cost_odin"), m_vCurrentPassiveSection.a_vSkillBase.a_vCharSkillData.getCostOdin(iCurSkillLevel));
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, strText
                                        , new string[] { "text_key_ui_ok", "text_key_ui_cancel" }
                                        , new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "SendSkillUp", TM_SkillStateType.after, true) }, new EventDelegate[] { CreateEventDelegate(this, "SendSkillUp", TM_SkillStateType.after, false) } }
                                        , true);
    }

    /// <summary>
    /// Called by name from the message box. The collider is re-enabled on either button, but only
    /// OK (bActive true) sends a request: before learns the skill and after raises a stat, each
    /// with 1 as the cost argument.
    /// </summary>
    protected void              SendSkillUp(TM_SkillStateType eType, bool bActive )
    {
        m_vStrengthenSTAT.a_Collider = true;
        if (bActive == true)
        {
            switch (eType)
            {
            case TM_SkillStateType.before:
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_LEARN(m_vCurrentPassiveSection.a_vSkillBase, 1));
                break;
            case TM_SkillStateType.after:
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_STATUP(m_vCurrentPassiveSection.a_vSkillBase, 0, 1, false));
                break;
            }
        }
    }

    /// <summary>
    /// The learnable count is recomputed only when the current group's StrengthenSTAT reports true.
    /// </summary>
    public override void OnAPI_SKILL_STATUP_COMPOLETE()
    {
        base.OnAPI_SKILL_STATUP_COMPOLETE();

        m_vStrengthenSTAT.a_Collider = true;
        if (m_vCurrentPassiveSection.StrengthenSTAT())
        {
            UpdateTotalLearning(m_vTotalLearning);
        }
    }

    /// <summary>
    /// On failure the only local action is to make the strengthen button tappable again.
    /// </summary>
    public override void OnAPI_SKILL_UPDATE_FAILED()
    {
        base.OnAPI_SKILL_UPDATE_FAILED();
        m_vStrengthenSTAT.a_Collider = true;
    }
}
