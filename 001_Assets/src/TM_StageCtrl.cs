/*
 * Controls one stage button on the world map. It shows rank marks and a clear dot for the stage's
 * saved result, locks the button until the required stage is cleared, and starts the stage.
 * Loading goes through ResetLoader, which copies the chart's scene, chart path, start position and
 * rotation into the scene loader. It also records the stage ID on TM_ResMGR before the loader
 * runs, and TM_StageObjCtrl reads that stored ID in the loaded scene.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Stage Ctrl")]
public class TM_StageCtrl : TM_SimpleComp
{
  /// <summary>
  /// Values double as indexes into m_vClearRankingMarkSet and are cast to TM_StageResult for
  /// comparison; count ends the loop.
  /// </summary>
  protected enum TM_Rank_Level
  {
    Perfect   = 0,
    Good      = 1,
    NotBad    = 2,
    count     = 3,
  }
  //------------------------------------------
  // Protected :

  //------------------------------------------
  // Inspector :
  [SerializeField] protected TM_SceneLoader m_vLoader = null;
  [SerializeField] protected int m_iStageID = 0;
  [SerializeField] protected GameObject[] m_vClearRankingMarkSet = null;
  [SerializeField] protected GameObject m_vClearDot = null;
  // 
  [SerializeField] protected UIPlayTween m_vWorldmapCtrl = null;
  [SerializeField] protected TM_GameObjCtrl m_vAniCtrl = null;
  [SerializeField] protected TM_GameObjCtrl m_vLock = null;
  [SerializeField] protected Collider2D m_vButtonCollider = null;
  //------------------------------------------
  // Public :
  //------------------------------------------
  protected virtual bool ResetLoader ()
  {
    // A false return stops both load methods, so nothing loads without a loader and a chart row
    // for m_iStageID.
    if ( m_vLoader == null )    return false;
    //
    // Data : 
    TM_StageData vSTAGE = TM_GlobalChartMGR.a_inst.GetData<TM_StageData> ( TM_ChartType.Stage, m_iStageID );
    if( vSTAGE == null )  return false;    
    //
    //
    m_vLoader.a_strTargetScene = vSTAGE.a_strScenePath;
    m_vLoader.a_strChartData   = vSTAGE.a_strChartPath;  
    m_vLoader.a_vStartPOS      = vSTAGE.a_vStartPOS;
    m_vLoader.a_vStartDIR      = vSTAGE.a_vStartROT;
    //
    TM_ResMGR.a_inst.a_iCurrentStageID = m_iStageID;
    return true;
  }
  public virtual void SaveAccountAndLoadScene ()
  {
    if ( ResetLoader () == false )    return ;
    //
    m_vLoader.SaveAccountAndLoadScene();
  }
  public virtual void LoadScene ()
  {
    if ( ResetLoader () == false )    return ;
    //
    m_vLoader.LoadScene();
  }

  public virtual void DoSTAGE()
  {
    if ( TM_UIBase.a_vCurrentUI == null ) return;
    TM_UIBase.a_vCurrentUI.OnSTAGE( m_iStageID, false );
  }
  public virtual void DoDisableStageBtnSet ()
  {
    if ( TM_UIBase.a_vCurrentUI == null ) return;
    //
    TM_ResMGR.a_inst.a_iCurrentStageID = m_iStageID;
    // The stage ID is recorded even when the current UI is not a TM_StageUI.
    TM_StageUI vSTAGEUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
    if ( vSTAGEUI != null ) vSTAGEUI.OnDisableStageBtnSet ( false );
  }

  public virtual void DoTweenWorldmapCtrl ( bool bForward )
  {
    if ( m_vWorldmapCtrl )
    {
      m_vWorldmapCtrl.Play ( bForward );
    }
    // 딱 한번만 구현. 
    if ( m_vAniCtrl && bForward ) 
    {
      // Only forward play hides the animation object, and nothing here shows it again.
      m_vAniCtrl.gameObject.SetActive ( false );
    }
  }
  
  public void ResetStarSet ()
  {
    TM_StageDB vSTATE = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB ( m_iStageID );
    if ( vSTATE == null )    return;
    //
    for ( TM_Rank_Level eRANK = TM_Rank_Level.Perfect; eRANK < TM_Rank_Level.count; eRANK++ )
    {
      GameObject vObj = GetRankingMark ( eRANK );
      if ( vObj != null )
      {
        // A mark shows when the saved result is at or below that rank's index. For example, a
        // result equal to index 0 lights all three marks, while one equal to 2 lights only the
        // third.
        vObj.SetActive ( vSTATE.a_eResult <= ( TM_StageResult ) eRANK ? true : false );     
      }
    }
    //
    if ( m_vClearDot )
    {
      // The dot uses the value of count, 3, as its bound.
      m_vClearDot.SetActive ( vSTATE.a_eResult <= ( TM_StageResult ) TM_Rank_Level.count ? true : false );
    }
    //
    TM_StageDB vSTATE_RequiredSTAGE = vSTATE.a_vStageData.a_vRequired != null ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB ( vSTATE.a_vStageData.a_vRequired.a_iID ) : null;
    // With no required stage, or no saved record for it, the button stays unlocked.
    if( vSTATE_RequiredSTAGE == null ){
      if ( m_vLock != null ) m_vLock.Disable();
      SetButtonLock( false );
    }else{
      // Only a required-stage result of Perfect, Good or NotBad unlocks the button; any other
      // result locks it.
      switch( vSTATE_RequiredSTAGE.a_eResult ){
      case TM_StageResult.Perfect:
      case TM_StageResult.Good:
      case TM_StageResult.NotBad:
        SetButtonLock( false );
        break;
      default: 
        SetButtonLock( true );  
        break;
      }
    }
  }
  protected void SetButtonLock( bool bLock ){
    if ( m_vLock == null ) return;
    if ( bLock ){
      m_vLock.Enable();
    }else{
      m_vLock.Disable();
    }
  }
  
  public int GetTweenGroupID ()
  {
    if ( m_vWorldmapCtrl )
    {
      return m_vWorldmapCtrl.tweenGroup;
    }
    return 0;
  }
  //------------------------------------------
  protected GameObject GetRankingMark ( TM_Rank_Level eRank )
  {
    if ( m_vClearRankingMarkSet == null )   return null;
    if ( (int) eRank >= m_vClearRankingMarkSet.Length )     return null;
    return m_vClearRankingMarkSet[(int) eRank];
  }

  //------------------------------------------
  // Get / Set :
  public int a_iStageID
  {
    get { return m_iStageID; }
    set { m_iStageID = value; }
  }
  //------------------------------------------
}
