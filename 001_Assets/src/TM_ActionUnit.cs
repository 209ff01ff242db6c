/// <summary>
/// Unit action whose first parameter picks the operation (remove, spawn, changeAI, execSkill,
/// autohunt, targetmove) and whose later parameters feed it; the index constants name where each
/// operation reads them. CanInvoke checks that enough parameters exist for the chosen operation and
/// rejects any other type, including the count returned for missing data. For a spawn whose second
/// parameter is the wiped spawn type, it also waits until no unit listed from the third parameter
/// onward is still alive.
/// </summary>
public class TM_ActionUnit      : TM_ActionBase
{
    public TM_ActionUnit() : base() { }
	

    public const int m_iRemoveParamIndex    = 1;

    public const int m_iSpawnParamIndex     = 2   ;

    public const int m_iChangeAIParamIndex  = 2   ;

    public const int m_iExecSkillParamIndex = 2   ;

    public const int m_iAutoHuntParamIndex  = 2   ;
    public const int m_iAutoHuntTargetIndex = 1   ;

    public const int m_iTargetMoveParamIndex    = 2   ;
    public const int m_iTargetMoveTargetIndex   = 1   ;


    public override bool CanInvoke( TM_OBJBase vHost )
    {
        if ( !base.CanInvoke( vHost ) ) 
        {
            return false;
        }


        switch ( a_eActionUnitType )
        {
            case TM_ActionUnitType.remove:
            {
                if ( m_vActionData.a_iParamCount < 1 )
                {
                    return false; 
                }
            }
            break;

            case TM_ActionUnitType.spawn:
            {
                // A parameter must exist at m_iSpawnParamIndex, so a spawn needs at least three
                // parameters in all; the other index-2 operations below follow the same rule.
                if ( m_vActionData.a_iParamCount <= m_iSpawnParamIndex )
                {   
                    return false; 
                }

                if ( a_eActionSpawnType == TM_ActionSpawnType.wiped )
                {
                    // Example: the parameters spawn, wiped, 7, 9 can invoke only when the host UI
                    // reports neither 7 nor 9 as an alive unit; any alive one blocks the action.
                    for ( int  i=(int)m_iSpawnParamIndex ; i < m_vActionData.a_iParamCount ; ++i )
                    {   
                        if ( TM_GameMGR.a_inst.a_vHostUI.ExistsAliveUnit( m_vActionData.a_vParam[i] ) ) 
                        {
                            return false;
                        }                        
                    }
                }
            }
            break;

            case TM_ActionUnitType.changeAI:
            {
                if ( m_vActionData.a_iParamCount <= m_iChangeAIParamIndex )
                {   
                    return false; 
                }
            }
            break;


            case TM_ActionUnitType.execSkill:
            {
                if ( m_vActionData.a_iParamCount <= m_iExecSkillParamIndex )
                {   
                    return false; 
                }
            }
            break;

            case TM_ActionUnitType.autohunt:
            {
                if ( m_vActionData.a_iParamCount <= m_iAutoHuntParamIndex )
                {   
                    return false; 
                }
            }
            break;

            case TM_ActionUnitType.targetmove:
            {
                if ( m_vActionData.a_iParamCount <= m_iTargetMoveParamIndex )
                {   
                    return false; 
                }
            }
            break;

            default :  
                return false;
        }

        return true;
    }


    public TM_ActionUnitType    a_eActionUnitType   {   get{  return (m_vActionData == null || m_vActionData.a_vParam == null || m_vActionData.a_iParamCount < 1 )  ? TM_ActionUnitType.count : (TM_ActionUnitType)(m_vActionData.a_vParam[0]) ;} }   
    /// <summary>
    /// Read only for spawn actions with at least two parameters; every other case yields count, so
    /// the wiped check never applies to them.
    /// </summary>
    public TM_ActionSpawnType   a_eActionSpawnType {   get{  return ( a_eActionUnitType != TM_ActionUnitType.spawn || m_vActionData.a_iParamCount < 2 )  ? TM_ActionSpawnType.count : (TM_ActionSpawnType)(m_vActionData.a_vParam[1]) ;} }   




}
