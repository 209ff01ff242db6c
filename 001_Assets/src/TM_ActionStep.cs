/// <summary>
/// Step action that adds no behaviour beyond what TM_ActionBase provides.
/// </summary>
public class TM_ActionStep    : TM_ActionBase
{
    public TM_ActionStep() : base() { }
	

}
