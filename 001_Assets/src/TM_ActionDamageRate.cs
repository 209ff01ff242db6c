/// <summary>
/// Action whose first parameter is a damage percentage: 150 gives an a_fDamageRate of 1.5, and no
/// parameter gives the neutral 1.0.
/// </summary>
public class TM_ActionDamageRate    : TM_ActionBase
{
    public TM_ActionDamageRate()     : base () { }
	

    public override bool CanInvoke( TM_OBJBase vHost )
    {
        return ( base.CanInvoke( vHost ) && m_vActionData.a_vParam.Length > 0 ) ? true : false;
    }


    public float a_fDamageRate { get { return ( m_vActionData != null && m_vActionData.a_vParam.Length > 0 ) ? (float)( m_vActionData.a_vParam[0] / 100.0f ) : 1.0f; } }   


}
