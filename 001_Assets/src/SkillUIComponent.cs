/*
 * Holds the shared base for the skill screen's tab contents plus two small serializable helpers.
 * TM_SkillComponentBase keeps the top menu, the character and the can-learn mark handed in by its
 * tab. It offers virtual hooks for setup, reset, enabling and server results, and maps each
 * TM_StatType to its current-value and next-value localization key. TM_CanLearningMarkCtrl shows
 * or hides a can-learn mark through a TM_GameObjCtrl. TM_StrengthenSTAT drives the strengthen
 * panel: from a skill's learned state, its stat level and the character's level it decides which
 * of the two cost buttons is active and what their labels and the limit text read.
 */
using System;

using UnityEngine;

public class TM_SkillComponentBase : TM_SimpleComp
{
    /// <summary>
    /// Set by InitSkillData; the learn and stat-up completion handlers use it, so InitSkillData
    /// must run first.
    /// </summary>
    protected TM_TopMenuCtrl m_vTopmenu;
    protected TM_CharacterDB m_vMainChar;
    /// <summary>
    /// The base only stores this; derived tabs decide how to use it.
    /// </summary>
    protected TM_CanLearningMarkCtrl m_vTotalLearning;

    [SerializeField]
    protected TM_GameObjCtrl m_vGameObjectCtrl;
    [SerializeField]
    protected TM_StrengthenSTAT m_vStrengthenSTAT;

    /// <summary>
    /// Indexed by the integer of TM_StatType; entry i must name the same stat as entry i of
    /// a_vCurrentSTATKeys, and both tables hold 38 entries.
    /// </summary>
    public static string[] a_vNextSTATKeys =
    {
        "text_key_ui_skillstat_AP_next",
        "text_key_ui_skillstat_DP_next",
        "text_key_ui_skillstat_HP_next",
        "text_key_ui_skillstat_AR_next",
        "text_key_ui_skillstat_DR_next",
        "text_key_ui_skillstat_AS_next",
        "text_key_ui_skillstat_CriticalAR_next",
        "text_key_ui_skillstat_CriticalDR_next",
        "text_key_ui_skillstat_MS_next",
        "text_key_ui_skillstat_CriticalAP_next",
        "text_key_ui_skillstat_CriticalDP_next",
        "text_key_ui_skillstat_ElementAP_next",
        "text_key_ui_skillstat_ExtraAP_next",
        "text_key_ui_skillstat_PierceAP_next",
        "text_key_ui_skillstat_BloodAP_next",
        "text_key_ui_skillstat_ElementDP_next",
        "text_key_ui_skillstat_ExtraDP_next",
        "text_key_ui_skillstat_PierceDP_next",
        "text_key_ui_skillstat_BloodDP_next",
        "text_key_ui_skillstat_Recover_next",
        "text_key_ui_skillstat_ExtraHP_next",
        "text_key_ui_skillstat_ExtraMS_next",
        "text_key_ui_skillstat_ExtraAS_next",
        "text_key_ui_skillstat_SS_next",
        "text_key_ui_skillstat_SkillAP_next",
        "text_key_ui_skillstat_SkillDP_next",
        "text_key_ui_skillstat_ReflectAP_next",
        "text_key_ui_skillstat_ReflectDP_next",
        "text_key_ui_skillstat_KnockDownAP_next",
        "text_key_ui_skillstat_DisorderAP_next",
        "text_key_ui_skillstat_StunAP_next",
        "text_key_ui_skillstat_KnockDownDP_next",
        "text_key_ui_skillstat_DisorderDP_next",
        "text_key_ui_skillstat_StunDP_next",
        "text_key_ui_skillstat_PvpAP_next",
        "text_key_ui_skillstat_PvpDP_next",
        "text_key_ui_skillstat_PveAP_next",
        "text_key_ui_skillstat_PveDP_next",
    };

    public static string[] a_vCurrentSTATKeys =
    {
        "text_key_ui_skillstat_AP_curr",
        "text_key_ui_skillstat_DP_curr",
        "text_key_ui_skillstat_HP_curr",
        "text_key_ui_skillstat_AR_curr",
        "text_key_ui_skillstat_DR_curr",
        "text_key_ui_skillstat_AS_curr",
        "text_key_ui_skillstat_CriticalAR_curr",
        "text_key_ui_skillstat_CriticalDR_curr",
        "text_key_ui_skillstat_MS_curr",
        "text_key_ui_skillstat_CriticalAP_curr",
        "text_key_ui_skillstat_CriticalDP_curr",
        "text_key_ui_skillstat_ElementAP_curr",
        "text_key_ui_skillstat_ExtraAP_curr",
        "text_key_ui_skillstat_PierceAP_curr",
        "text_key_ui_skillstat_BloodAP_curr",
        "text_key_ui_skillstat_ElementDP_curr",
        "text_key_ui_skillstat_ExtraDP_curr",
        "text_key_ui_skillstat_PierceDP_curr",
        "text_key_ui_skillstat_BloodDP_curr",
        "text_key_ui_skillstat_Recover_curr",
        "text_key_ui_skillstat_ExtraHP_curr",
        "text_key_ui_skillstat_ExtraMS_curr",
        "text_key_ui_skillstat_ExtraAS_curr",
        "text_key_ui_skillstat_SS_curr",
        "text_key_ui_skillstat_SkillAP_curr",
        "text_key_ui_skillstat_SkillDP_curr",
        "text_key_ui_skillstat_ReflectAP_curr",
        "text_key_ui_skillstat_ReflectDP_curr",
        "text_key_ui_skillstat_KnockDownAP_curr",
        "text_key_ui_skillstat_DisorderAP_curr",
        "text_key_ui_skillstat_StunAP_curr",
        "text_key_ui_skillstat_KnockDownDP_curr",
        "text_key_ui_skillstat_DisorderDP_curr",
        "text_key_ui_skillstat_StunDP_curr",
        "text_key_ui_skillstat_PvpAP_curr",
        "text_key_ui_skillstat_PvpDP_curr",
        "text_key_ui_skillstat_PveAP_curr",
        "text_key_ui_skillstat_PveDP_curr",
    };

    public virtual void InitSkillData(TM_TopMenuCtrl vTopmenu)
    {
        m_vTopmenu = vTopmenu;
        // The character comes from the account held by the global chart manager, not from the
        // caller.
        m_vMainChar = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
    }

    public virtual void ResetComponent()
    {
        
    }

    public virtual void UpdateTotalLearning(TM_CanLearningMarkCtrl vCanLearning)
    {
        m_vTotalLearning = vCanLearning;
    }

    /// <summary>
    /// Shows or hides content through the serialized TM_GameObjCtrl; without one this does nothing.
    /// </summary>
    public virtual void Enable(bool bEnalbe)
    {
        if (m_vGameObjectCtrl == null)
            return;

        if (bEnalbe)
        {
            m_vGameObjectCtrl.Enable();
        }
        else
        {
            m_vGameObjectCtrl.Disable();
        }
    }

    /// <summary>
    /// Reads this component's own GameObject, which need not be the one TM_GameObjCtrl toggles.
    /// </summary>
    public bool a_IsEnable
    {
        get { return this.gameObject.activeSelf; }
    }

    public virtual void OnStrengthenSTATUseGold()
    {

    }

    public virtual void OnStrengthenSTATUseOdin()
    {

    }

    public virtual void OnAPI_SKILL_UPDATE_FAILED()
    {
        
    }

    public virtual void OnAPI_SKILL_EQUIP_COMPLETE()
    {
        
    }

    /// <summary>
    /// Both the learn and the stat-up result refresh the top menu values.
    /// </summary>
    public virtual void OnAPI_SKILL_LEARN_COMPLETE()
    {
        m_vTopmenu.ResetTopValue();
    }

    public virtual void OnAPI_SKILL_STATUP_COMPOLETE()
    {
        m_vTopmenu.ResetTopValue();
    }

    /// <summary>
    /// A type with integer 2 gives the HP current key; 38 or more gives String.Empty.
    /// </summary>
    public static string GetCurrentStatTypePerformance(TM_StatType eType)
    {
        return ((int)eType < a_vCurrentSTATKeys.Length) ? a_vCurrentSTATKeys[(int)eType] : String.Empty;
    }

    public static string GetNextStatTypePerformance(TM_StatType eType)
    {
        return ((int)eType < a_vNextSTATKeys.Length) ? a_vNextSTATKeys[(int)eType] : String.Empty;
    }

    /// <summary>
    /// Lets other objects set a label through the inherited ResetLocalizeKEY.
    /// </summary>
    public void ResetLocalizeKey(UILocalize vKEY, string strKEY)
    {
        ResetLocalizeKEY(vKEY, strKEY);
    }
}

[Serializable]
public class TM_CanLearningMarkCtrl
{
    [SerializeField]
    protected TM_GameObjCtrl m_GameObjectCtrl;

    /// <summary>
    /// The getter needs the control set; the setter does nothing without it.
    /// </summary>
    public bool a_Enable
    {
        get
        {
            return m_GameObjectCtrl.gameObject.activeSelf;
        }

        set
        {
            if (m_GameObjectCtrl && value)
                m_GameObjectCtrl.Enable();
            else if (m_GameObjectCtrl && !value)
                m_GameObjectCtrl.Disable();
        }
    }
}

[Serializable]
public class TM_StrengthenSTAT
{
    [SerializeField]
    protected UILabel m_GOLD;
    [SerializeField]
    protected UILabel m_ODIN;
    [SerializeField]
    protected UILabel m_LIMIT;
    [SerializeField]
    protected GameObject m_ACTIVEGOLD;
    [SerializeField]
    protected GameObject m_INACTIVEGOLD;
    [SerializeField]
    protected GameObject m_ACTIVEODIN;
    [SerializeField]
    protected GameObject m_INACTIVEODIN;
    [SerializeField]
    protected Collider2D m_OdinCollider;
    [SerializeField]
    protected Collider2D m_GoldCollider;

    private int m_iOdin;

    /// <summary>
    /// Upgrading needs the skill learned and below its maximum; gold also needs the character at
    /// the required level, and then Odin is switched off, so at most one button is active. Example:
    /// learned, stat 3 of 5, character 20, need 25 gives Odin on, gold off and the need-level text;
    /// at character 30 gold is on and Odin off. At 5 of 5 both are off with the max-level text; an
    /// unlearned skill shows the before-learn text.
    /// </summary>
    public void SetUI(int iOdin, int iGold, int iNextNeedLevel, int iStatLevel, int iMaxLevel, int iCharLevel, bool bLearn)
    {
        bool bEnableUpgrade = bLearn && iStatLevel < iMaxLevel;
        bool bPassLevelLimit = bLearn && iCharLevel >= iNextNeedLevel;

        a_CANODIN = bEnableUpgrade;
        a_CANGOLD = bEnableUpgrade && bPassLevelLimit;

        if (bEnableUpgrade)
        {
            if (bPassLevelLimit)
            {
                a_GOLD = iGold;
                a_CANODIN = false;
            }
                
            // The Odin cost label is written whenever upgrading is possible, even when its button
            // was just turned off; the gold label is written only when the level is met and
            // otherwise keeps its old text.
            a_ODIN = iOdin;
            a_LIMIT = string.Format(Localization.Get("text_key_ui_needlevel"), iNextNeedLevel);
        }
        else
        {
            if(bLearn)
                a_LIMIT = Localization.Get("text_key_ui_max_level_info");
            else
                a_LIMIT = Localization.Get("text_key_ui_before_learn");
        }
    }

    public int a_GOLD
    {
        set { m_GOLD.text = string.Format(Localization.Get("text_key_ui_format_wealth"), value); }
    }

    /// <summary>
    /// Only the Odin amount is kept for reading back; gold goes to its label only.
    /// </summary>
    public int a_ODIN
    {
        get
        {
            return m_iOdin;
        }

        set { m_iOdin = value; m_ODIN.text = string.Format(Localization.Get("text_key_ui_format_wealth"), value); }
    }

    public string a_LIMIT
    {
        set { m_LIMIT.text = value; }
    }

    public bool a_CANGOLD
    {
        set
        {
            m_ACTIVEGOLD.SetActive(value);
            m_INACTIVEGOLD.SetActive(!value);
        }
    }

    public bool a_CANODIN
    {
        set
        {
            m_ACTIVEODIN.SetActive(value);
            m_INACTIVEODIN.SetActive(!value);
        }
    }

    /// <summary>
    /// Turns both cost button colliders on or off together.
    /// </summary>
    public bool a_Collider
    {
        set
        {
            m_OdinCollider.enabled = value;
            m_GoldCollider.enabled = value;
        }
    }
}
