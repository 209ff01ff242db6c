/*
 * Binds a Cinema Director actor track to a live object in the current MMO UI, chosen by the
 * serialized actor type: the main character, the 3D camera handle, the camera, a unit or bot
 * looked up by m_iUnitID, the joystick, or the game panel of a play UI. Binding runs once in
 * Awake. ResetActor can be called again, for example after a_iUnitID is changed, to rebind the
 * track. When the track, the UI or the target is missing, the track's Actor keeps its previous
 * value.
 */
using UnityEngine;
using CinemaDirector;

[AddComponentMenu("TMComponent/Cutscene Actor Ctrl")]
public class TM_CutsceneActorCtrl : TM_SimpleComp
{ 
  [SerializeField] private ActorTrackGroup m_vTrack;                      // 시네마 디렉터 엑터
  [SerializeField] protected int m_iUnitID;                               // 유닛 아이디
  [SerializeField] protected TM_CutsceneActorType m_eActorType = TM_CutsceneActorType.none;           // 시네마 디렉터 컷신 트랙의 엑터 타입

  protected Transform m_vActor = null;                                    // 엑터 내용

  protected override void Awake()
  {
    base.Awake();

    ResetActor();
  }
  
  public void ResetActor()
  {    
    if (m_vTrack == null) {      
      return;      
    }
    
    // Only a current UI of the MMO type supplies the targets; with any other UI type the track is
    // left unbound.
    TM_UIBaseMMO ui = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
    if (ui == null) {      
      return;      
    }
    
    // The none type, and any type without a case here, falls through without binding.
    switch (m_eActorType) {
      case TM_CutsceneActorType.Character:    
        if (ui.a_vMainChar != null) {        
          m_vTrack.Actor = ui.a_vMainChar.transform;        
        }        
        break;

      case TM_CutsceneActorType.CameraHandle:        
        if (ui.a_v3DCameraHandle != null) {          
          m_vTrack.Actor = ui.a_v3DCameraHandle.transform;          
        }        
        break;
      
      case TM_CutsceneActorType.Camera:        
        if (ui.a_vCamera3D != null) {          
          m_vTrack.Actor = ui.a_vCamera3D.transform;          
        }        
        break;
      
      case TM_CutsceneActorType.Unit:         
        // Unit and Bot both use m_iUnitID but search different sources: FindUnit for units, and
        // GetBotChar for bot characters.
        TM_UnitBase unit = ui.FindUnit<TM_UnitBase>(m_iUnitID);        
        if (unit != null) {          
          m_vTrack.Actor = unit.transform;          
        }    
        break;

      case TM_CutsceneActorType.GamePanel:        
        // GamePanel also needs the MMO UI to be a play UI; any other MMO UI returns without
        // binding.
        TM_PlayUI play = ui as TM_PlayUI;
        if (play == null) {          
          return;          
        }
        m_vTrack.Actor = play.a_vGamePanel.transform;    
        break;

      case TM_CutsceneActorType.Joystick:        
        if (ui.a_vJoystickCtrl != null) {          
          m_vTrack.Actor = ui.a_vJoystickCtrl.transform;          
        }       
        break;

      case TM_CutsceneActorType.Bot:        
        TM_CharacterCtrl bot = ui.GetBotChar(m_iUnitID);        
        if (bot != null) {          
          m_vTrack.Actor = bot.transform;         
        }        
        break;

    }
  }
     
  public TM_CutsceneActorType a_eActorType { get { return m_eActorType; } }
  public int a_iUnitID { get { return m_iUnitID; } set { m_iUnitID = value; } }
}
