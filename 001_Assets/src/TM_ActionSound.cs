/// <summary>
/// Sound action that adds no behaviour beyond what TM_ActionBase provides.
/// </summary>
public class TM_ActionSound    : TM_ActionBase
{
    public TM_ActionSound() : base() { }
	

}
