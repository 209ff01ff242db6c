/*
 * Holds the stage buttons of one set and refreshes the star marks on all of them together. If the
 * current screen is a TM_StageUI, it then has that screen recount the stars.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Stage Btn Set Ctrl")]
public class TM_StageBtnSetCtrl : TM_SimpleComp
{
  //-----------------------------------------
  // Protected :

  //-----------------------------------------
  // Inspector :
  [SerializeField] protected GameObject[] m_vBtnSet = null;
  
  //-----------------------------------------
  // Public :
  //-----------------------------------------
  // UI Process :
  protected GameObject GetStageBtn ( int iIndex )
  {
    if ( m_vBtnSet == null )      return null;
    // Returns null when no array is assigned or the index is past its end.
    if ( iIndex >= m_vBtnSet.Length ) return null;
    return m_vBtnSet[iIndex];
  }
  public void ResetStageBtnSet ()
  {
    for ( int iBtn = 0; iBtn < m_vBtnSet.Length; iBtn++ )
    {
      TM_StageCtrl vBtnCtrl = GetStageBtn ( iBtn ).GetComponent<TM_StageCtrl>();
      if ( vBtnCtrl ) 
        vBtnCtrl.ResetStarSet ();
    }
    // The recount runs after every button has been reset, so the total reflects fresh state.
    TM_StageUI vStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
    if ( vStageUI == null )   return;
    vStageUI.CalcStarCount();
  }
  

  //-----------------------------------------
  // Get / Set :
  //-----------------------------------------       
  public GameObject[] a_vBtnSet
  {
    get { return m_vBtnSet; }
    set { m_vBtnSet = value; }
  }
}
