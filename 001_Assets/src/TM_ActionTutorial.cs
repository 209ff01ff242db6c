/*
 * Tutorial action that runs only for the move, attack and use-skill stage types, and only with at
 * least m_iMinParam (two) parameters.
 */
using UnityEngine;


public class TM_ActionTutorial      : TM_ActionBase
{
    public TM_ActionTutorial() : base() { }
	
	public const int m_iMinParam = 2;


    public override bool CanInvoke( TM_OBJBase vHost )
    {
        if ( !base.CanInvoke( vHost ) ) 
        {   return false; }

        switch ( a_eActionTutorialStageType )
        {
            case TM_TutorialStageType.Tutorial_move:
            case TM_TutorialStageType.Tutorial_attack:
            case TM_TutorialStageType.Tutorial_useskill:
            {
                if ( m_vActionData.a_iParamCount < m_iMinParam )
                {   return false; }
            }
            break;

            default :  return false;
        }
        
        return true;
    }

    /// <summary>
    /// The first parameter gives the stage type but is read only when two parameters exist;
    /// otherwise count is returned and CanInvoke refuses.
    /// </summary>
    public TM_TutorialStageType    a_eActionTutorialStageType   {   get{  return (m_vActionData == null || m_vActionData.a_vParam == null || m_vActionData.a_iParamCount < m_iMinParam ) ? TM_TutorialStageType.count : (TM_TutorialStageType)(m_vActionData.a_vParam[0]) ;} }   


}
