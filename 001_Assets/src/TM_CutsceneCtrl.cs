/*
 * Spawns a cutscene prefab under a parent chosen by m_eParentType and plays it while registered as
 * a pause control on the UI. When the cutscene finishes it is destroyed, and serialized delegate
 * lists run on Awake, on execute and on finish. Execute first stops any cutscene still held, then
 * instantiates and plays a fresh copy; ExecCutscene lets an animation event supply the prefab when
 * m_bUseAnimEvent is on. A popup can be opened and closed through the current UI and keeps a back
 * reference so it can call ReleaseCutscene. m_bBeginEXEC marks the stop done inside Execute, so
 * finish delegates are skipped if stopping raises the finish event then.
 */
using UnityEngine;
using CinemaDirector;

[AddComponentMenu("TMComponent/Cutscene Ctrl")]
public class TM_CutsceneCtrl : TM_PauseCtrl
{
  protected enum PARENT_TYPE { None, MainCamera, MainChar, Unit, Root3D, Object }

  [SerializeField] protected PARENT_TYPE m_eParentType;                 // 컷신 부모 타입
  [SerializeField] protected EventDelegate[] m_vOnExecute;              // 컷신 실행 시 호출
  [SerializeField] protected EventDelegate[] m_vOnFinish;               // 컷신 종료 시 호출	
  [SerializeField] protected EventDelegate[] m_vOnAwake;                // Awake 시 호출  
  [SerializeField] protected GameObject m_vCutsceneOBJ;                 // 컷신 OBJ
  [SerializeField] protected GameObject m_vPopupOBJ;                    // 안내문 PREFAB
  [SerializeField] protected GameObject m_vParentOBJ;                   // 컷신 OBJ를 붙일 부모 오브젝트
  [SerializeField] protected int m_iParentUnitID;                       // 부모 유닛 UNIT ID
  [SerializeField] protected bool m_bUseAnimEvent;                      // 애니메이션 이벤트 사용 여부
  
  protected TM_CutscenePopupCtrl m_vPopupCtrl;                          // 플레이 씬 팝업 객체
  protected Cutscene m_vCutscene;                                       // 컷신 객체  
  protected bool m_bBeginEXEC;                                          // 재생 체크

  // 내부 함수
#region 내부 함수
  protected override void Awake()
  {
    base.Awake();

    ExecDelegates(m_vOnAwake);
  }

  protected virtual void Instantiate()
  {
    if (m_vCutsceneOBJ == null) {
      return;
    }

    // Networked and single play are gated separately by the base flags, so a cutscene enabled for
    // only one mode returns here without spawning in the other.
    if (TM_UIBase.a_bCanUseNET && !m_bUseOnNetwork) {  // Network
      return;
    }
    if (!TM_UIBase.a_bCanUseNET && !m_bUseOnSingle) { // Single
      return;
    }    
        
    GameObject obj = (GameObject)Object.Instantiate(m_vCutsceneOBJ);
    if (obj == null) {      
      return;      
    }    
    
    m_vCutscene = obj.GetComponent<Cutscene>();
    // A prefab without a Cutscene component is destroyed at once, and Execute then sees
    // m_vCutscene as null and stops.
    if (m_vCutscene == null) {      
      Object.Destroy(obj);      
      return;      
    }

    // The default parent is this component's transform, and each case falls back to it when its
    // target is missing.
    Transform parent = transform;
    switch (m_eParentType) {      
      case PARENT_TYPE.MainCamera:
        TM_UIBaseEx ui = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
        if (ui != null && ui.a_vCamera3D != null) {          
          parent = ui.a_vCamera3D.transform;          
        }        
        break;
      
      case PARENT_TYPE.MainChar:        
        TM_UIBaseMMO mmo = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
        if (mmo != null && mmo.a_vMainChar != null) {         
          parent = mmo.a_vMainChar.transform;          
        }
        break;

      case PARENT_TYPE.Unit:        
        TM_UIBaseEx ui2 = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
        if (ui2 != null) {
          TM_UnitBase unit = ui2.FindUnit<TM_UnitBase>(m_iParentUnitID);
          if (unit != null) {            
            parent = unit.transform;            
          }          
        }  
        break;

      case PARENT_TYPE.Root3D:       
        TM_UIBaseEx ui3 = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
        if (ui3 != null && ui3.a_vRoot3D != null) {          
          parent = ui3.a_vRoot3D.transform;          
        }      
        break;

      case PARENT_TYPE.Object:        
        if (m_vParentOBJ != null) {          
          parent = m_vParentOBJ.transform;          
        }        
        break;
    }
    
    // Passing false keeps the prefab's local position, rotation and scale relative to the new
    // parent instead of preserving its world pose.
    obj.transform.SetParent(parent, false);      
           
    // The handler is attached to each new instance, so it goes away with the instance that
    // OnFinish destroys.
    m_vCutscene.CutsceneFinished += OnFinish;
  }
  
  protected virtual void OnFinish(object sender, CutsceneEventArgs vArgs)
  {
    // Cleanup comes first: the instance is destroyed and the pause registration removed before
    // deciding whether to run the finish delegates.
    Object.Destroy(m_vCutscene.gameObject);
    m_vCutscene = null;

    TM_UIBase.RemovePauseCtrl(this);

    // This is true only while Execute is stopping a previous cutscene, because a replacement is
    // about to start.
    if (m_bBeginEXEC) {    
      return;
    }

    ExecDelegates(m_vOnFinish);
  }
#endregion 내부 함수
  
  
  // 외부 함수
#region 외부 함수
  public virtual void OpenPopup()
  {
    if (m_vPopupOBJ == null) {      
      return;      
    }
    TM_UIBaseEx ui = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;    
    if (ui == null) {      
      return;      
    }
    
    GameObject obj = (GameObject)Object.Instantiate(m_vPopupOBJ);
    if (obj == null) {      
      return;      
    }    

    TM_CutscenePopupCtrl ctrl = obj.GetComponent<TM_CutscenePopupCtrl>();
    if (ctrl == null) {      
      Object.Destroy(obj);      
      return;      
    }

    ctrl.ResetCutsceneCtrl(this);
    m_vPopupCtrl = ctrl;

    // 팝업 화면 등록
    ui.AddDynamicUI(obj, ui.a_vPopupUIs == null ? null : ui.a_vPopupUIs.transform, null);
  }
  
  public virtual void ClosePopup()
  {
    if (m_vPopupCtrl == null) {      
      return;      
    }    
    TM_UIBaseEx ui = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;    
    if (ui == null) {      
      return;      
    }
    
    ui.CloseUI(m_vPopupCtrl.gameObject);
  }  //팝업 UI 닫기

  public virtual void Execute()
  {
    // The flag surrounds only ReleaseCutscene, so a later natural finish of the new cutscene still
    // runs m_vOnFinish.
    m_bBeginEXEC = true;
    
    ReleaseCutscene();
    
    m_bBeginEXEC = false;

    Instantiate();
    
    if (m_vCutscene == null) {      
      return;      
    }    

    // The execute delegates and the pause registration both happen before Play.
    ExecDelegates(m_vOnExecute);

    TM_UIBase.AddPauseCtrl(this);    

    m_vCutscene.Play();
  }
  
  public virtual void ExecCutscene(GameObject vCutsceneOBJ)
  {
    // Animation events are ignored unless the flag has been set, either in the inspector or
    // through ResetUseAnimEvent.
    if (!m_bUseAnimEvent) {      
      return;      
    }    
    
    // The supplied prefab replaces the serialized one for later Execute calls as well.
    m_vCutsceneOBJ = vCutsceneOBJ;
    
    Execute();
  }
  public virtual void ResetUseAnimEvent(bool bUseAnimEvent)
  {
    m_bUseAnimEvent = bUseAnimEvent;
  }

  public virtual void ReleaseCutscene()
  {
    if (m_vCutscene == null) {      
      return;      
    }    
    
    m_vCutscene.Stop();
  }
#endregion 외부 함수
}
