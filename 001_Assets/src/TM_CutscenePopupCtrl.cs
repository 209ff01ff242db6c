/*
 * Popup shown with a cutscene. It keeps the cutscene controller it was opened for and forwards
 * Stop to that controller's ReleaseCutscene. The skip button is revealed when the current stage
 * has a success count above zero in any of its first three slots.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Cutscene Popup Ctrl")]
public class TM_CutscenePopupCtrl : TM_SimpleComp
{
  [SerializeField] protected GameObject m_vSkipButton;    // 스킵 버튼
  [SerializeField] protected TM_CutsceneCtrl m_vCutsceneCtrl;

  public virtual void ResetCutsceneCtrl(TM_CutsceneCtrl vCtrl)
  {
    m_vCutsceneCtrl = vCtrl;
    
    if(m_vSkipButton == null) {      
      return;      
    }
    
    TM_CharacterDB db = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
    if (db == null) {      
      return;      
    }
    
    TM_StageDB stage = db.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
    if (stage == null) {      
      return;      
    }
    
    // Only the first three entries of a_iSucceeded are checked, and the button is only ever shown
    // here, never hidden.
    for (int i = 0; i < 3; ++i)

    {      
      if (stage.a_iSucceeded[i] > 0) {        
        m_vSkipButton.SetActive(true);       
        break;        
      }     
    }
  }
  
  public virtual void Stop()
  {
    if (m_vCutsceneCtrl == null) {      
      return;      
    }

    m_vCutsceneCtrl.ReleaseCutscene();
  }
}
