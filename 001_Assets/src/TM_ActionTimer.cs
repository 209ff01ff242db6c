/// <summary>
/// Timer action that adds no behaviour beyond what TM_ActionBase provides.
/// </summary>
public class TM_ActionTimer    : TM_ActionBase
{
    public TM_ActionTimer() : base() { }
	

}
