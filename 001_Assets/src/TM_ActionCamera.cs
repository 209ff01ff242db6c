/// <summary>
/// Camera action that adds no behaviour beyond what TM_ActionBase provides.
/// </summary>
public class TM_ActionCamera    : TM_ActionBase
{
    public TM_ActionCamera() : base() { }
	

}
