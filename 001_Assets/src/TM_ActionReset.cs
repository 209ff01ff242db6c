/// <summary>
/// Reset action that can run only when its first parameter names the trigger or the action reset
/// type.
/// </summary>
public class TM_ActionReset    : TM_ActionBase
{
    public TM_ActionReset()     : base () { }
	

    public override bool CanInvoke( TM_OBJBase vHost )
    {
        if ( !base.CanInvoke( vHost ) ) 
        {
            return false;
        }

        switch ( a_eResetType )
        {
            case TM_ActionResetType.trigger:
                break;
            case TM_ActionResetType.action:
                break;

            default:
                return false;
        }
        
        return true;
    }


    /// <summary>
    /// Values at or above count, and missing parameters, map to count, which falls into CanInvoke's
    /// default branch and blocks invocation.
    /// </summary>
    public TM_ActionResetType   a_eResetType { get {return ( m_vActionData != null && m_vActionData.a_vParam.Length > 0 && m_vActionData.a_vParam[0] < (int)TM_ActionResetType.count ) ? (TM_ActionResetType)m_vActionData.a_vParam[0] : TM_ActionResetType.count; } }   


}
