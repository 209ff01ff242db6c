/// <summary>
/// Exit action whose Invoke checks CanInvoke, uses the game manager's host UI in place of a null
/// host, then runs DoAction.
/// </summary>
public class TM_ActionExit     : TM_ActionBase
{
    public TM_ActionExit() : base() { }


    public const int m_iCutSceneParamIndex = 1;





    public override void Invoke( TM_OBJBase vHost ) 
    {
        if ( !CanInvoke( vHost ) ) return ;

        if ( vHost == null ) vHost = TM_GameMGR.a_inst.a_vHostUI;

        DoAction( vHost );
    } 


}
