/*
 * Hides the listed objects on scene start when the current stage is a subjugate stage and
 * m_bSubjugate is set, or a battlefield stage and m_bBattle is set. For any other stage type they
 * stay as authored.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Stage Object Ctrl")]
public class TM_StageObjCtrl : TM_SimpleComp
{
  //------------------------------------------
  // Protected :

  //------------------------------------------
  // Inspector :
  [SerializeField] protected GameObject[] m_vObjects = null;
  [SerializeField] protected bool m_bSubjugate = false;
  [SerializeField] protected bool m_bBattle = false;
  //------------------------------------------
  // Public :
  
  public TM_StageObjCtrl ()
  {
  }

  protected override void Awake ()
  {
    //
    TM_StageData vData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData> ( TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID );
    // vData is looked up with the stage ID that TM_StageCtrl stored on TM_ResMGR before loading.
    // base.Awake runs ahead of every early return, so it always executes.
    base.Awake ();
    if ( vData == null )    return;
    //
    //
    if ( m_vObjects == null )   return;
    if ( m_vObjects.Length < 1 )   return;
    switch ( vData.a_eType )
    {
    case TM_StageType.subjugate:
        if ( m_bSubjugate == false )  return;
        break;
    case TM_StageType.battlefield:
        if ( m_bBattle == false )     return;
        break;
    default: return;
    }
    for ( int iTuto = 0; iTuto < m_vObjects.Length; iTuto++ )
    {
      if ( m_vObjects[iTuto] != null )
        m_vObjects[iTuto].SetActive ( false );
    }
  }

  //------------------------------------------
}
