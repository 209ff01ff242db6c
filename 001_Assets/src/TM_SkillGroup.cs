/*
 * TM_SkillContent drives one skill slot: icon, lock, selection, equip mark, can-learn mark and a
 * row of stat components. Assigning a skill fills the slot through UpdateSLOT. Selecting the slot
 * selects stat 0, which redraws every stat row and pushes cost, level and performance preview to
 * the shared strengthen panel. TM_SkillGroupCtrl owns several contents and hands each the main
 * character, strengthen panel and root before giving it a skill. It keeps at most one content
 * selected and toggles the selected content's skill into one slot of the main character's active
 * or linked skill array. Stat entries equal to (TM_StatType)254 are drawn disabled and skipped in
 * every learnability check. A stat can rise when it is below the maximum level and the main
 * character's level reaches getNeedCharLevel for its current level.
 */
using UnityEngine;
using System;


/// <summary>
/// m_vCharSkillBase is marked NonSerialized, so it exists only after a skill is assigned at
/// runtime.
/// </summary>
[System.Serializable] public class TM_SkillContent
{
    /************************************************************************/
    protected TM_CharacterDB            m_vMainChar             = null;
    protected TM_StrengthenSTAT         m_vStrengthenSTAT       = null;
    protected TM_SkillComponentBase     m_vRoot                 = null;
    /// <summary>
    /// Read by the Get* cost methods, GetStatLevel and StrengthenSTAT, so it must name the stat
    /// last passed to SelectSTAT.
    /// </summary>
    protected int                       m_iIndexOfStat          = 0;        // 가지고있는 스탯의 인덱스
    [System.NonSerialized]
    protected TM_CharSkillBase          m_vCharSkillBase        = null;     // 셋될때 내용체워짐. 

    [SerializeField]
    protected UISprite                  m_SkillIcon             = null;
    [SerializeField]
    protected UISprite                  m_SlotLock              = null;
    [SerializeField]
    protected UISprite                  m_SlotSelect            = null;
    [SerializeField]
    protected UISprite                  m_SlotEquipState        = null;
    [SerializeField]
    protected GameObject                m_CanLearn              = null;
    /// <summary>
    /// Needs at least a_iUseStatCount entries, or UpdateSTAT leaves every row untouched.
    /// </summary>
    [SerializeField]
    protected TM_SkillStatComponent[]   m_STAT                  = null;
    /// <summary>
    /// Filled only while the skill is not learned yet.
    /// </summary>
    [SerializeField]
    protected TM_SKillLearningBefore    m_LearningBefore        = null;
    /************************************************************************/
    private void                    UpdateSTAT()
    {
        // If there are fewer components than used stats, the whole refresh is skipped.
        if (m_STAT.Length < a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount)
            return;

        for (int i = 0; i < a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount; ++i)
        {
            // A single flag drives the collider, lock overlay, both labels and the select mark.
            // SelectSTAT clears the select marks afterwards through ReleaseSTAT.
            bool bEnable = a_vCharSkillBase.a_vCharSkillData.a_eUseSTATs[i] != (TM_StatType)254 ? true : false;
            m_STAT[i].a_STATUSE      = bEnable;
            m_STAT[i].a_LOCK         = bEnable;
            m_STAT[i].a_NAMELabel    = bEnable;
            m_STAT[i].a_LEVELLabel   = bEnable;
            m_STAT[i].a_SELECT       = bEnable;

            // 기본 아이콘이랑 스탯타입넣어주기.
            m_STAT[i].a_ICON = TM_FormulaData.GetStatIcon(a_vCharSkillBase.a_vCharSkillData.a_eUseSTATs[i]);
            // The icon is set even for disabled rows, but the name is set only for enabled rows
            // with a non-empty type name.
            string strTypename = TM_FormulaData.GetStatTypename(a_vCharSkillBase.a_vCharSkillData.a_eUseSTATs[i]);
            if( string.IsNullOrEmpty(strTypename) == false && bEnable == true )
            {
                m_STAT[i].a_NAME.key = strTypename;
                m_STAT[i].a_NAME.value = Localization.Get(strTypename);
            }
            
            // 스탯업 습득가능한지.
            if (bEnable == true)
                CalcStatCanLearning(i);
            
            // 현재레벨, 만약 최대레벨이라면 따로 표시
            int iCurSkillLevel = a_vCharSkillBase.a_iSkillLevel[i];
            // For example, level 3 of 10 is passed as 3 and 10 to the value-per-value format,
            // while 10 or more shows the max-level text.
            int iMaximumSkillLevel = a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();
            if (iCurSkillLevel >= iMaximumSkillLevel)
            {
                m_STAT[i].a_LEVEL = string.Format(Localization.Get("text_key_ui_max_level"));
            }
            else
            {
                m_STAT[i].a_LEVEL = string.Format(Localization.Get("text_key_ui_format_val_per_val"), iCurSkillLevel, iMaximumSkillLevel);
            }
        }
    }

    /// <summary>
    /// Refreshes the slot after a stat-up and always returns true. a_CanLearn becomes true at the
    /// first used stat that is below the maximum and whose level requirement is met. For example,
    /// with levels [10, 4], maximum 10, a requirement of 20 at level 4 and a character at 25, stat
    /// 0 is skipped and stat 1 sets the mark. Afterwards only the selected stat's label and mark
    /// are redrawn, and then SelectSTAT repaints everything.
    /// </summary>
    public bool                     StrengthenSTAT()
    {
        int iCurSkillLevel = m_vCharSkillBase.a_iSkillLevel[m_iIndexOfStat];
        int iCurMainCharLvl = m_vMainChar.a_iLevel;

        // Cleared first so the mark stays off when no stat qualifies.
        a_CanLearn = false;

        for (int i = 0; i < a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount; ++i)
        {
            // 스탯을 사용하지 않으면 다음껄로 넘어감
            if (a_vCharSkillBase.a_vCharSkillData.a_eUseSTATs[i] == (TM_StatType)254)
                continue;

            int lCurStatLevel       = a_vCharSkillBase.a_iSkillLevel[i];                                    // 현재 스탯 레벨
            int lMaximumStatLevel   = a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();                   // 해당 스탯 최대 레벨
            int lNeedCharLevel      = a_vCharSkillBase.a_vCharSkillData.getNeedCharLevel(lCurStatLevel);          // 현재 해당 스탯 필요 캐릭터 레벨


            // A stat already at its maximum cannot rise, so it is skipped.
            if (lMaximumStatLevel == lCurStatLevel)
                continue;

            if ( lMaximumStatLevel > lCurStatLevel)
            {
                if (iCurMainCharLvl >= lNeedCharLevel)
                {
                    a_CanLearn = true;          // 스탯을 올릴 수 있는 건가?
                    break;
                }
            }
        }
        
        // 현재레벨, 만약 최대레벨이라면 따로 표시
        int iMaximumSkillLevel = a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();
        if (iCurSkillLevel >= iMaximumSkillLevel)
        {
            m_STAT[m_iIndexOfStat].a_LEVEL = string.Format(Localization.Get("text_key_ui_max_level"));
        }
        else
        {
            m_STAT[m_iIndexOfStat].a_LEVEL = string.Format(Localization.Get("text_key_ui_format_val_per_val"), iCurSkillLevel, iMaximumSkillLevel);
        }

        // 스탯한칸만 올렸으니 얘만 강화가능을 풀어줘야겠지
        CalcStatCanLearning(m_iIndexOfStat);

        // 강화도 UI 갱신
        SelectSTAT(m_iIndexOfStat);

        return true;
    }

    /// <summary>
    /// The mark is off at the maximum level or below the needed character level, and on when the
    /// stat is below the maximum and the level is met. A stat above the maximum with the level met
    /// matches neither branch and keeps its previous mark.
    /// </summary>
    private void                CalcStatCanLearning(int istatIndex)
    {
        int iCurMainCharLvl = m_vMainChar.a_iLevel;
        int lCurStatLevel = a_vCharSkillBase.a_iSkillLevel[istatIndex];
        int lNeedCharLevel = a_vCharSkillBase.a_vCharSkillData.getNeedCharLevel(lCurStatLevel);          // 현재 해당 스탯 필요 캐릭터 레벨
        int lMaximumStatLevel = a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();                   // 해당 스탯 최대 레벨
        
        if (lMaximumStatLevel == lCurStatLevel || iCurMainCharLvl < lNeedCharLevel)
        {
            m_STAT[istatIndex].a_CanLEARN = false;
        }
        else if (lMaximumStatLevel > lCurStatLevel && iCurMainCharLvl >= lNeedCharLevel)
        {
            m_STAT[istatIndex].a_CanLEARN = true;
        }
    }
    /************************************************************************/

    public void                 SelectSTAT(int iIndex)
    {
        // Accepts only 0 to a_iUseStatCount - 1; any other index changes nothing.
        if (iIndex < 0 || iIndex >= a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount )
        {
            return ;
        }

        // UpdateSTAT runs before ReleaseSTAT because it sets select marks on every enabled row.
        // The release then leaves only the chosen row marked.
        UpdateSTAT();

        ReleaseSTAT();
        m_STAT[iIndex].a_SELECT = true;
        m_iIndexOfStat = iIndex;
        // Reads costs and levels through m_iIndexOfStat, so it must follow the index assignment
        // above.
        m_vStrengthenSTAT.SetUI(GetNeedOdin(), GetNeedGold(), GetNeedLevel(), GetStatLevel(), GetMaximumLevel(), m_vMainChar.a_iLevel, a_vCharSkillBase.a_IsLearning );

        // 습득 전 안내문
        if ( a_vCharSkillBase.a_IsLearning == false)
        {
            // The assignment inside the test shows the odin path when the learn level exceeds the
            // character level. For example, learn level 30 with the character at 25 shows odin and
            // info2, while the character at 30 shows gold and info1.
            if ((m_LearningBefore.a_OdinUseLearn = (a_vCharSkillBase.a_vCharSkillData.a_iCanLearnLevel > m_vMainChar.a_iLevel)) != false )
            {
                m_LearningBefore.a_LearnExplan  = string.Format(Localization.Get("text_key_ui_learnlevel_info2"), a_vCharSkillBase.a_vCharSkillData.a_iCanLearnLevel);
                m_LearningBefore.a_OdinCost     = string.Format(Localization.Get("text_key_ui_format_wealth"), a_vCharSkillBase.a_vCharSkillData.a_iUseOdinLearn);
            }
            else
            {
                m_LearningBefore.a_LearnExplan  = string.Format(Localization.Get("text_key_ui_learnlevel_info1"), a_vCharSkillBase.a_vCharSkillData.a_iCanLearnLevel);
                m_LearningBefore.a_GoldCost     = string.Format(Localization.Get("text_key_ui_format_wealth"), a_vCharSkillBase.a_vCharSkillData.a_iUseGoldLearn);
            }

            // Hides the performance labels and base until the skill is learned.
            m_STAT[iIndex].a_Disable = true;
        }
        else    // 습득 상태 일때는 스탯의 현재 레벨과 +1, 그리고 증가치 표시
        {
            // Builds a separate skill from the same data, so the preview never changes the real
            // levels. BlockCopy counts bytes, so 3 stats copy 12 bytes.
            TM_CharSkillBase vCopyTarget = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(a_vCharSkillBase.a_vCharSkillData);
            Buffer.BlockCopy(a_vCharSkillBase.a_iSkillLevel, 0, vCopyTarget.a_iSkillLevel, 0, sizeof(int) * a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount);
            vCopyTarget.UpdateSTATs();
            int iStatLevel = vCopyTarget.a_iSkillLevel[iIndex];

            string strCurPerformance = TM_SkillComponentBase.GetCurrentStatTypePerformance(vCopyTarget.a_vSkillBaseData.a_eUseSTATs[iIndex]);
            int iCurTypeValue = vCopyTarget.GetSTAT(vCopyTarget.a_vSkillBaseData.a_eUseSTATs[iIndex]);
            string strCurPerformanceResult = string.Format(Localization.Get( strCurPerformance ), iCurTypeValue);

            string strNextPerformanceResult = string.Empty;
            // At the maximum level the next-performance text stays empty.
            if ( iStatLevel < vCopyTarget.a_vCharSkillData.getMaximumSkillLevel() )
            {
                // 바로 갱신 후 스탯 읽는다.
                vCopyTarget.a_iSkillLevel[iIndex] += 1;
                vCopyTarget.UpdateSTATs();
                
                string strPerformance = TM_SkillComponentBase.GetNextStatTypePerformance(vCopyTarget.a_vSkillBaseData.a_eUseSTATs[iIndex]);
                int iTypeValue = vCopyTarget.GetSTAT(vCopyTarget.a_vSkillBaseData.a_eUseSTATs[iIndex]);
                strNextPerformanceResult = string.Format(Localization.Get(strPerformance), iTypeValue);
            }

            m_STAT[iIndex].a_Disable = false;
            m_STAT[iIndex].SetPerformance(strCurPerformanceResult, strNextPerformanceResult);
        }
    }

    /// <summary>
    /// Only flips the learned flag and returns true; the argument is not read here.
    /// </summary>
    public bool                 Learning(bool bUseOdin = false)
    {
        m_vCharSkillBase.a_IsLearning = true;
        return true;
    }

    /// <summary>
    /// Clears the select mark on every component, including those beyond the used stat count.
    /// </summary>
    private void                ReleaseSTAT()
    {
        foreach (TM_SkillStatComponent vItem in m_STAT)
        {
            vItem.a_SELECT = false;
        }
    }
    /************************************************************************/
    /// 습득 / 강화할때 사용할 것
    /************************************************************************/

    public int                  GetNeedGold()
    {
        // This and the four getters below read the data table at the selected stat's current
        // level.
        int iCurLevel = a_vCharSkillBase.a_iSkillLevel[m_iIndexOfStat];
        return a_vCharSkillBase.a_vCharSkillData.getCostGold(iCurLevel);
    }
    public int                  GetNeedOdin()
    {
        int iCurLevel = a_vCharSkillBase.a_iSkillLevel[m_iIndexOfStat];
        return a_vCharSkillBase.a_vCharSkillData.getCostOdin(iCurLevel);
    }
    public int                  GetNeedLevel()
    {
        int iCurLevel = a_vCharSkillBase.a_iSkillLevel[m_iIndexOfStat];
        return a_vCharSkillBase.a_vCharSkillData.getNeedCharLevel(iCurLevel);
    }
    public int                  GetMaximumLevel()
    {
        return a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();
    }
    public int                  GetStatLevel()
    {
        return a_vCharSkillBase.a_iSkillLevel[m_iIndexOfStat];
    }
    /// <summary>
    /// False when no skill is assigned or the skill is not learned. Otherwise it is true as soon as
    /// one used stat can rise.
    /// </summary>
    public bool                 CanSTATUP()
    {
        if (a_vCharSkillBase == null)
            return false;

        if (a_vCharSkillBase.a_IsLearning == false)
            return false;
        

        int iCurMainCharLvl = m_vMainChar.a_iLevel;
        for (int i = 0; i < a_vCharSkillBase.a_vCharSkillData.a_iUseStatCount; ++i)
        {
            // 스탯을 사용하지 않으면 다음껄로 넘어감
            if (a_vCharSkillBase.a_vCharSkillData.a_eUseSTATs[i] == (TM_StatType)254)
                continue;

            int lCurStatLevel = a_vCharSkillBase.a_iSkillLevel[i];                                    // 현재 스탯 레벨
            int lNeedCharLevel = a_vCharSkillBase.a_vCharSkillData.getNeedCharLevel(lCurStatLevel);          // 현재 해당 스탯 필요 캐릭터 레벨
            int lMaximumStatLevel = a_vCharSkillBase.a_vCharSkillData.getMaximumSkillLevel();                   // 해당 스탯 최대 레벨

            if (lMaximumStatLevel == lCurStatLevel || iCurMainCharLvl < lNeedCharLevel)
                continue;

            // This is the complement of the skip test above, so reaching it always returns true.
            if ( lMaximumStatLevel > lCurStatLevel &&  iCurMainCharLvl >= lNeedCharLevel )
            {
                return true;
            }
        }

        return false;
    }
    /************************************************************************/
    public string               a_ICON             {  set { m_SkillIcon.spriteName = value;    } }
    /// <summary>
    /// The getter reports whether the lock sprite is enabled.
    /// </summary>
    public bool                 a_LOCK             {  set { m_SlotLock.enabled = value;    }       get { return m_SlotLock.enabled;    } }
    /// <summary>
    /// 선택된 스킬 스탯
    /// </summary>
    public bool                 a_SELECT
    {
        set
        {
            // Turning selection off only hides the highlight. Turning it on also selects stat 0,
            // which redraws the rows and the strengthen panel.
            m_SlotSelect.enabled = value;
            if (value == true)
            {
                SelectSTAT(0);
            }
        }
        get { return m_SlotSelect.enabled; }
    }
    
    public bool                 a_EQUIPSTATE      // 등록된상태? 
    {
        // Toggles both the sprite and its GameObject, but the getter reads only the sprite's
        // enabled flag.
        set { m_SlotEquipState.enabled = value; m_SlotEquipState.gameObject.SetActive(value); }
        get { return m_SlotEquipState.enabled;                                                }
    }
    /// <summary>
    /// The mark's state is its GameObject's activeSelf.
    /// </summary>
    public bool                 a_CanLearn         {   set { m_CanLearn.SetActive(value);      }       get { return m_CanLearn.activeSelf;       }           }
    public TM_CharSkillBase     a_vCharSkillBase
    {
        get
        {
            return m_vCharSkillBase;
        }
        set
        {
            m_vCharSkillBase = value;
            // Assigning null stores it and skips the slot refresh.
            if (m_vCharSkillBase == null)
                return;

            UpdateSLOT();
        }
    }

    /// <summary>
    /// Assumes a skill is assigned, because every line dereferences m_vCharSkillBase.
    /// </summary>
    public void                 UpdateSLOT()
    {            
        a_ICON          = m_vCharSkillBase.a_vCharSkillData.a_strIconSprite;
        // The material is cleared once the skill is learned and left unchanged before that.
        m_SkillIcon.material = m_vCharSkillBase.a_IsLearning ? null : m_SkillIcon.material;
        a_LOCK          = m_vCharSkillBase.a_IsLearning ? false : true;
        a_EQUIPSTATE    = m_vCharSkillBase.a_IsEquip;

        // A possible stat-up turns the mark on. Otherwise an unlearned skill shows it when the
        // character meets the learn level: 18 against 20 gives false, and 20 gives true. A learned
        // skill with no stat-up keeps its previous mark.
        bool bCond = CanSTATUP();
        if (bCond)
        {
            a_CanLearn = true;
        }
        else if ( bCond == false && m_vCharSkillBase.a_IsLearning == false)
        {
            if (m_vCharSkillBase.a_vCharSkillData.a_iCanLearnLevel > m_vMainChar.a_iLevel)
            {
                a_CanLearn = false;
            }
            else
            {
                a_CanLearn = true;
            }
        }
    }
    /************************************************************************/
    public TM_CharacterDB       a_vMainChar     { set { m_vMainChar      = value; } }
    /// <summary>
    /// Handed to each content when skills are assigned, so it must be set before a_vCharSkillBases.
    /// </summary>
    public TM_StrengthenSTAT    a_vStrengthenSTAT { set { m_vStrengthenSTAT = value; } }
    public TM_SkillComponentBase a_vROOT        { set { m_vRoot          = value; } }
    /// <summary>
    /// Returns the stat index chosen by the last successful SelectSTAT.
    /// </summary>
    public int                  a_IndexOfSTAT   { get { return m_iIndexOfStat;   } }
    /************************************************************************/
}

/// <summary>
/// Owns the skill contents of one group and writes the selected skill into the main character's
/// slot arrays.
/// </summary>
[AddComponentMenu("")] public class TM_SkillGroupCtrl : TM_SimpleComp
{
    /// <summary>
    /// Linked values equal the matching Active value plus m_iSLOTTYPEGAB, and both map to the same
    /// slot number.
    /// </summary>
    protected enum SkillSlotType : int
    {
        none = -1,
        Active_TakeDown = 1,
        Active_Airborne = 2,
        Active_Stun = 3,

        Linked_TakeDown = 10,
        Linked_Airborne = 11,
        Linked_Stun     = 12
    }
    /************************************************************************/
    protected TM_CharSkillBase[]    m_vCharSkillBases       = null;
    protected TM_CharacterDB        m_vMainChar             = null;
    protected TM_StrengthenSTAT     m_vStrengthenSTAT       = null;
    protected TM_SkillComponentBase m_vRoot                 = null;

    [SerializeField]
    protected GameObject            m_vSelect               = null;
    [SerializeField]
    protected GameObject            m_vDeselect             = null;
    [SerializeField]
    protected TM_SkillContent[]     m_vSkillContent         = null;

    private const int               m_iSLOTTYPEGAB          = 10;
    /// <summary>
    /// Stays -1 until a_vCharSkillBases is set while the serialized slot type is not none.
    /// </summary>
    protected int                   m_iSkillSlot            = -1;
    [SerializeField]
    protected SkillSlotType         m_vSkillSlotType        = SkillSlotType.none;

    /************************************************************************/
    public bool                     a_Enable         
    {
        set 
        {
            // Exactly one of the select and deselect objects is active.
            m_vSelect.SetActive(value); 
            m_vDeselect.SetActive(!value);
        }
    }

    /************************************************************************/
    /// 스킬의 거대 그룹의 슬롯 선택에 대한 기능
    /************************************************************************/

    public bool                     SelectSLOT(int iIndex)
    {
        // An out-of-range index returns false without clearing anything. A valid index clears
        // every content first.
        if (iIndex < 0 || m_vSkillContent.Length <= iIndex)
        {
            return false;
        }

        ReleaseSLOT();
        // A null entry returns false with everything already released.
        if (m_vSkillContent[iIndex] != null)
        {             
            m_vSkillContent[iIndex].a_SELECT = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each content's a_SELECT(false) only hides its highlight.
    /// </summary>
    public void                     ReleaseSLOT()
    {
        for (int i = 0; i < m_vSkillContent.Length; ++i)
        {
            m_vSkillContent[i].a_SELECT = false;
        }
    }
    /// <summary>
    /// 들어온 스킬 설정
    /// </summary>
    public TM_CharSkillBase[]       a_vCharSkillBases
    {
        get
        {
            return m_vCharSkillBases;
        }
        set
        {
            m_vCharSkillBases = value;
            // For example, Active_Stun (3) gives slot 3 and Linked_Airborne (11) gives 11 - 10 =
            // 1. For none the slot keeps its previous value.
            switch (m_vSkillSlotType)
            {
            case SkillSlotType.Active_TakeDown:
            case SkillSlotType.Active_Airborne:
            case SkillSlotType.Active_Stun:
                m_iSkillSlot = (int)m_vSkillSlotType;
                break;

            case SkillSlotType.Linked_TakeDown:
            case SkillSlotType.Linked_Airborne:
            case SkillSlotType.Linked_Stun:
                m_iSkillSlot = (int)m_vSkillSlotType - m_iSLOTTYPEGAB;
                break;
            }

            // With fewer skills than contents the array is stored but no content is filled.
            if (m_vCharSkillBases.Length < m_vSkillContent.Length)
                return;
            

            // The dependencies are set before the skill because its setter runs UpdateSLOT, which
            // reads the main character's level.
            for (int i = 0; i < m_vSkillContent.Length; ++i)
            {
                m_vSkillContent[i].a_vMainChar = m_vMainChar;
                m_vSkillContent[i].a_vStrengthenSTAT = m_vStrengthenSTAT;
                m_vSkillContent[i].a_vROOT = m_vRoot;
                m_vSkillContent[i].a_vCharSkillBase = m_vCharSkillBases[i];
            }
        }
    }

    /// <summary>
    /// Returns the first selected content, or null when none is selected.
    /// </summary>
    public TM_SkillContent GetContent()
    {
        for (int i = 0; i < m_vSkillContent.Length; ++i)
        {
            if (m_vSkillContent[i].a_SELECT)
            {
                return m_vSkillContent[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Equip Skill To MainChar
    /// </summary>
    public bool                     OnLinkeEquipSwitch()
    {
        // Defaults to 0, so when nothing is selected the result is content 0's equip state, which
        // the loop has just cleared.
        int     iEquipIndex     = 0;
        for (int i = 0; i < m_vSkillContent.Length; ++i)
        {
            // The selected content toggles its equip state and every other content is unequipped,
            // so at most one is equipped.
            if (m_vSkillContent[i].a_SELECT)
            {
                iEquipIndex = i;

                bool bTemp = !m_vSkillContent[i].a_EQUIPSTATE;
                m_vSkillContent[i].a_EQUIPSTATE = bTemp;
                m_vSkillContent[i].a_vCharSkillBase.a_IsEquip = bTemp;

                // The slot in the linked array gets the selected skill, or null when it was
                // unequipped. For example, Linked_Stun writes slot 2.
                m_vMainChar.a_vLinkedskillSLOTs[m_iSkillSlot] = bTemp == false ? null : m_vSkillContent[i].a_vCharSkillBase;
            }
            else
            {
                m_vSkillContent[i].a_EQUIPSTATE = false;
                m_vSkillContent[i].a_vCharSkillBase.a_IsEquip = false;
            }
        }

        return m_vSkillContent[iEquipIndex].a_EQUIPSTATE;
    }

    public bool                     OnActiveEquipSwitch()
    {
        // 선택된 컨텐츠 찾기 & 나머지 끄기
        int     iEquipIndex = 0;
        for (int i = 0; i < m_vSkillContent.Length; ++i)
        {
            if (m_vSkillContent[i].a_SELECT)
            {
                iEquipIndex = i;

                bool bTemp = !m_vSkillContent[i].a_EQUIPSTATE;
                m_vSkillContent[i].a_EQUIPSTATE = bTemp;
                m_vSkillContent[i].a_vCharSkillBase.a_IsEquip = bTemp;

                // Same as the linked switch, but writes into the main character's active skill
                // slots.
                m_vMainChar.a_vSkillSLOTs[m_iSkillSlot] = bTemp == false ? null : m_vSkillContent[i].a_vCharSkillBase;
            }
            else
            {
                m_vSkillContent[i].a_EQUIPSTATE = false;
                m_vSkillContent[i].a_vCharSkillBase.a_IsEquip = false;
            }
        }

        return m_vSkillContent[iEquipIndex].a_EQUIPSTATE;
    }
    /************************************************************************/
    public TM_CharacterDB           a_vMainChar         { set { m_vMainChar          = value; } }
    /// <summary>
    /// Like the main character, it is passed to each content only when skills are assigned.
    /// </summary>
    public TM_StrengthenSTAT        a_vStrengthenSTAT   { set { m_vStrengthenSTAT    = value; } }
    public TM_SkillComponentBase    a_vROOT             { set { m_vRoot              = value; } }
    /// <summary>
    /// Exposes the serialized array itself, not a copy.
    /// </summary>
    public TM_SkillContent[]        a_GetContents       { get { return m_vSkillContent;       } }
    /************************************************************************/
}
