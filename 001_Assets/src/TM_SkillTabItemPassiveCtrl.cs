/*
 * Drives one passive-skill entry in the skill tab for a skill that uses exactly one stat. It shows
 * the stat's name and icon (grayed until learned), the level label and a level-up marker, and
 * fills the strengthen and performance panels. The owning TM_SkillPassiveGroupCtrl passes the
 * skill, the character and itself to ResetITEM, which must run before any other member because
 * every method reads those three references. Whether the entry can be learned or raised comes from
 * the static CalcStatCanLearning, and each refresh reports that result back to the parent's button
 * text.
 */
using UnityEngine;
using System;

[AddComponentMenu("TMComponent/Item passive Ctrl")]
public class TM_SkillTabItemPassiveCtrl : TM_SimpleComp
{
  //------------------------------------------
  // Protected :
  //------------------------------------------
  protected TM_CharacterDB m_vCHAR = null;
  protected TM_CharSkillBase m_vSKILLBASE = null;
  protected TM_SkillPassiveGroupCtrl m_vParent = null;
  //
  private const int m_iPassiveStat = 1;    // 패시브용 스킬만 붙음.
  private const int m_iPerformanceSet_Learn = 0;
  private const int m_iPerformanceSet_NoLearn = 1;
  //------------------------------------------
  // Inspector :
  //------------------------------------------
  [SerializeField] protected UISprite m_vICON = null;
  [SerializeField] protected UILabel m_vLEVEL = null;
  [SerializeField] protected UILocalize m_vNAME = null;
  [SerializeField] protected UISprite m_vSelectMark = null;
  [SerializeField] protected UISprite m_vLearnBeforce = null;
  [SerializeField] protected GameObject m_vCanLevelup = null;
  [SerializeField] protected Collider2D[] m_vColliders = null;

  //------------------------------------------
  // Public :
  //------------------------------------------
  //
  //------------------------------------------
  
  public TM_SkillTabItemPassiveCtrl ()
  {
  }

  /// <summary>
  /// Binds the entry to its data and redraws it from scratch, clearing the selection mark; it
  /// returns whether the skill can be learned or raised now.
  /// </summary>
  public bool ResetITEM ( TM_CharSkillBase vCharSkillBase, TM_CharacterDB vMainChar, TM_SkillPassiveGroupCtrl vParent )
  {
    m_vParent = vParent;
    m_vCHAR = vMainChar;
    m_vSKILLBASE = vCharSkillBase;
    a_SELECT = false;
    SetAttribute ();
    CalcStatLevel ();
    return SetCanLearning();
  }

  //--------------------------------------------
  // Protected : 
  //--------------------------------------------
  private bool SetCanLearning ()
  {
    bool bLEARN = CalcStatCanLearning ( m_vSKILLBASE, m_vCHAR.a_iLevel );
    m_vCanLevelup.SetActive ( bLEARN );
    // The parent's button text gets the same result as the level-up marker, so the two stay in
    // step.
    m_vParent.UpdateButtonLocalize ( bLEARN, m_vSKILLBASE );
    return bLEARN;
  }
  private void SetAttribute ()
  {
    // Skills using other than one stat keep whatever name and icon the prefab already shows.
    if ( m_vSKILLBASE.a_vCharSkillData.a_iUseStatCount != m_iPassiveStat )  return;
    int iNo = 0;
    //
    // Localize :
    string strName = TM_FormulaData.GetStatTypename( m_vSKILLBASE.a_vCharSkillData.a_eUseSTATs[iNo] );
    if( string.IsNullOrEmpty( strName ) == false ) 
      ResetLocalizeKEY ( m_vNAME, strName );
    //
    // Icon :
    Material vICON = TM_ResMGR.a_inst.Load<Material>( "Prefabs/Atlas/UI/skill_gray" );
    m_vICON.spriteName = TM_FormulaData.GetStatIcon ( m_vSKILLBASE.a_vCharSkillData.a_eUseSTATs[iNo] );
    // A learned skill gets a null material, while an unlearned one gets the gray atlas material.
    m_vICON.material = m_vSKILLBASE.a_IsLearning ? null : vICON;
  }
  private void CalcStatLevel ()
  {
    //
    // DisAble :
    if ( m_vSKILLBASE.a_vCharSkillData.a_iUseStatCount != m_iPassiveStat )  return;
    int iNo = 0;
    //
    bool bLEARNING = m_vSKILLBASE.a_IsLearning;
    //
    if ( bLEARNING )
    {
      int iCurStatLV = m_vSKILLBASE.a_iSkillLevel[iNo];
      int iMaxSTATLV = m_vSKILLBASE.a_vCharSkillData.getMaximumSkillLevel ();
      // Example: level 5 of maximum 5 shows the max-level text, while level 3 of 5 formats 3 and 5
      // into the value-per-value text.
      if ( iCurStatLV >= iMaxSTATLV )
      {
        m_vLEVEL.text = string.Format( Localization.Get ( "text_key_ui_max_level" ) );
      } 
      else
      { 
        m_vLEVEL.text = string.Format ( Localization.Get ( "text_key_ui_format_val_per_val" ), iCurStatLV, iMaxSTATLV );
      }
    }
    else
    {
      m_vLEVEL.text = string.Format( Localization.Get ( "text_key_ui_skill_passive_learn_beforce" ) );
    }
  } 
  //--------------------------------------------
  // Public :
  //--------------------------------------------
  static public bool CalcStatCanLearning ( TM_CharSkillBase vSkillBase, int iCharLevel )
  {
    // Static, so any skill can be tested against any character level without an entry instance; a
    // skill that does not use exactly one stat is never learnable here.
    if ( vSkillBase.a_vCharSkillData.a_iUseStatCount != m_iPassiveStat )  return false;
    //
    // Not learned yet, learn level reached :
    if ( vSkillBase.a_IsLearning == false && vSkillBase.a_vCharSkillData.a_iCanLearnLevel <= iCharLevel )
      return true;
    //
    //----------------------------------------
    // Learning : OK
    int iAPPLY = 0;
    // Execution reaches this point for a learned skill, and also for an unlearned one whose learn
    // level is above the character's level, which then goes through the same strengthen checks on
    // its stored level.
    int iCurSkillLV = vSkillBase.a_iSkillLevel[iAPPLY];
    int iNextMaxSKLV = vSkillBase.a_vCharSkillData.getMaximumSkillLevel();
    // Example: current level 3, maximum 5, and getNeedCharLevel(3) returning 20 give false for a
    // level-18 character and true for a level-20 one.
    int iNextNeedLV = vSkillBase.a_vCharSkillData.getNeedCharLevel ( iCurSkillLV );
    //
    // MAX :
    if ( iNextMaxSKLV == iCurSkillLV ) 
      return false;
    //
    // Can StrengthenLevel :
    if ( iCharLevel >= iNextNeedLV ) 
      return true;
    return false;
  }
  //--------------------------------------------
  protected void SelectStat ( TM_SkillTabItemPassiveCtrl vSTAT )
  {
    m_vParent.SelectStat ( vSTAT );
  }

  public void ResetStrengthenUI ( TM_StrengthenSTAT vStrengthenSTAT, TM_PassivePerformanceSet vPerformancesSet )
  {
    // With either target null, the panels are left as they were.
    if ( vStrengthenSTAT == null )  return;
    if ( vPerformancesSet == null ) return;
    //
    // Learn/UesCost Info :
    int iAPPLY = 0;
    int iCurSkillLV = m_vSKILLBASE.a_iSkillLevel[iAPPLY];
    //
    int iNeedOdin = m_vSKILLBASE.a_vCharSkillData.getCostOdin ( iCurSkillLV );
    int iNeedGold = m_vSKILLBASE.a_vCharSkillData.getCostGold ( iCurSkillLV );
    int iNeedLevel = m_vSKILLBASE.a_vCharSkillData.getNeedCharLevel ( iCurSkillLV );
    int iSkillMaxLV = m_vSKILLBASE.a_vCharSkillData.getMaximumSkillLevel();
    vStrengthenSTAT.SetUI ( iNeedOdin, iNeedGold, iNeedLevel, iCurSkillLV, iSkillMaxLV, m_vCHAR.a_iLevel, m_vSKILLBASE.a_IsLearning );
    //
    //---------------------------------------------------------
    // Performance Info :
    TM_CharSkillBase vAfterSTAT = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>( m_vSKILLBASE.a_vCharSkillData );
    // A fresh skill is built from the same data, so raising its level to preview the next value
    // leaves m_vSKILLBASE untouched. Only the first a_iUseStatCount level entries are copied, and
    // UpdateSTATs then recomputes stats from them.
    System.Buffer.BlockCopy ( m_vSKILLBASE.a_iSkillLevel, 0, vAfterSTAT.a_iSkillLevel, 0, sizeof( int ) * m_vSKILLBASE.a_vCharSkillData.a_iUseStatCount );
    vAfterSTAT.UpdateSTATs ();    
    //
    int iLevelStat = vAfterSTAT.a_iSkillLevel[iAPPLY];
    string strPerformance = TM_SkillComponentBase.GetCurrentStatTypePerformance ( vAfterSTAT.a_vSkillBaseData.a_eUseSTATs[iAPPLY] );
    int iCurrStat = vAfterSTAT.GetSTAT ( vAfterSTAT.a_vSkillBaseData.a_eUseSTATs[iAPPLY] );
    // The learned flag is assigned to the performance set and then branched on, so the set is told
    // which layout applies.
    if ( vPerformancesSet.a_SetLearning = m_vSKILLBASE.a_IsLearning )
    {
      string strCurrPerformance = string.Format ( Localization.Get( strPerformance ), iCurrStat );
      string strNextPerformance = string.Empty;
      // At maximum level the next-performance text stays empty.
      if ( iLevelStat < vAfterSTAT.a_vCharSkillData.getMaximumSkillLevel() )
      {
        vAfterSTAT.a_iSkillLevel[iAPPLY]++;
        vAfterSTAT.UpdateSTATs ();    
        //
        string strNextStatType = TM_SkillComponentBase.GetNextStatTypePerformance ( vAfterSTAT.a_vSkillBaseData.a_eUseSTATs[iAPPLY] );
        int iNextStat = vAfterSTAT.GetSTAT ( vAfterSTAT.a_vSkillBaseData.a_eUseSTATs[iAPPLY] );
        strNextPerformance = string.Format ( Localization.Get( strNextStatType ), iNextStat );
      }
      //
      // Do : 
      vPerformancesSet.a_CurrPerformance = strCurrPerformance;
      vPerformancesSet.a_NextPerformance = strNextPerformance;
    }
    else
    {
      // 레벨 부족
      if ( vPerformancesSet.a_UesCost = m_vSKILLBASE.a_vCharSkillData.a_iCanLearnLevel > m_vCHAR.a_iLevel )
      {
        // a_UesCost holds whether the learn level exceeds the character level. In that case the
        // notice uses info2 with the Odin learn cost, otherwise info1 with the gold learn cost;
        // for example, learn level 10 with character level 8 takes this branch.
        vPerformancesSet.a_LearningNotice = string.Format ( Localization.Get("text_key_ui_learnlevel_info2"), m_vSKILLBASE.a_vCharSkillData.a_iCanLearnLevel );
        vPerformancesSet.a_LearningOdinCost = string.Format ( Localization.Get("text_key_ui_format_wealth"), m_vSKILLBASE.a_vCharSkillData.a_iUseOdinLearn );
      }
      else
      {
        vPerformancesSet.a_LearningNotice = string.Format ( Localization.Get("text_key_ui_learnlevel_info1"), m_vSKILLBASE.a_vCharSkillData.a_iCanLearnLevel );
        vPerformancesSet.a_LearningGoldCost = string.Format ( Localization.Get("text_key_ui_format_wealth"), m_vSKILLBASE.a_vCharSkillData.a_iUseGoldLearn );
      }
    }
  }
  /// <summary>
  /// Redraws name, icon, level label and learnability after learning; it always returns true.
  /// </summary>
  public bool LearnStat ()
  {
    SetAttribute ();
    CalcStatLevel ();
    SetCanLearning ();
    return true;
  }
  /// <summary>
  /// Redraws only the level label and learnability, not the name or icon; it always returns true.
  /// </summary>
  public bool StrengthenSTAT ()
  {
    int iAPPLY = 0;
    int iCurSkillLV = m_vSKILLBASE.a_iSkillLevel[ iAPPLY ] ;
    int iSkillMaxLV = m_vSKILLBASE.a_vCharSkillData.getMaximumSkillLevel();
    if ( iCurSkillLV >= iSkillMaxLV )
    {
      m_vLEVEL.text = string.Format( Localization.Get ( "text_key_ui_max_level" ) );
    } 
    else
    { 
      m_vLEVEL.text = string.Format ( Localization.Get ( "text_key_ui_format_val_per_val" ), iCurSkillLV, iSkillMaxLV );
    }
    SetCanLearning ();
    return true;
  }

  //---------------------------------------------
  // Get / Set :
  //---------------------------------------------
  public bool a_SELECT 
  {
    // Selection exists only as the enabled state of the select sprite.
    get { return m_vSelectMark.enabled; }
    set { m_vSelectMark.enabled = value; }
  }
  public TM_CharSkillBase a_CurrSkillBase
  {
    get { return m_vSKILLBASE; }
  } 
}
