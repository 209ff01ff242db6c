/// <summary>
/// Cutscene action whose first parameter selects the cutscene type; CanInvoke also requires at
/// least one parameter.
/// </summary>
public class TM_ActionCutscene : TM_ActionBase
{
    public TM_ActionCutscene() : base() { }


    public const int m_iCutSceneParamIndex = 1;


    public override bool CanInvoke(TM_OBJBase vHost)
    {
        if (!base.CanInvoke(vHost))
        {   return false; }
        return (m_vActionData.a_iParamCount < 1) ? false : true;
    }

    /// <summary>
    /// Yields count when the data or its parameters are missing, so callers can tell that no type
    /// was given.
    /// </summary>
    public TM_ActionCutSceneType    a_eActionCutSceneType   { get { return (m_vActionData == null || m_vActionData.a_vParam == null || m_vActionData.a_iParamCount < 1) ? TM_ActionCutSceneType.count : (TM_ActionCutSceneType)(m_vActionData.a_vParam[0]); } }

}
