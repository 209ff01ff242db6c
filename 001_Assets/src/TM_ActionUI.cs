/*
 * UI action that needs a parameter naming the UI (a_iUI, -1 if absent) and closes its stored UI
 * object once the action finishes.
 */
using UnityEngine;


public class TM_ActionUI    : TM_ActionBase
{
    public TM_ActionUI() : base() { }

    protected  UnityEngine.GameObject		m_vUI = null ;
    	

    public override bool CanInvoke( TM_OBJBase vHost )
    {
        return ( base.CanInvoke( vHost ) && m_vActionData.a_vParam.Length > 0 ) ? true : false;
    }


    public override bool UpdateAction( TM_OBJBase vHost )
	{
	    // When the action is not paused and no UI object has been assigned, UpdateAction returns
	    // true at once without calling the base update.
	    if ( !m_bPause && ( m_vUI == null ) ) return true;

        if ( base.UpdateAction( vHost ) )
        {
		    // Closing goes through the current UI, if one is open, only after the base update
		    // returns true.
		    if ( TM_UIBase.a_vCurrentUI != null ) TM_UIBase.a_vCurrentUI.CloseUI( m_vUI );
            
		    return true;
        }
		return false;
	}


    public  UnityEngine.GameObject       a_vUI  {   get{  return m_vUI;}  set{ m_vUI = value; } }            
    public int                      a_iUI  {   get{  return ( m_vActionData != null && m_vActionData.a_vParam.Length > 0 ) ?  m_vActionData.a_vParam[0] : -1 ;} }


}
