/// <summary>
/// Pairs a condition's static data with a mutable progress value and a virtual value.
/// CreateCondition returns null for null data and otherwise always builds a plain
/// TM_MissionConditionBase, so its cast returns null when T is a more derived type.
/// </summary>
public class TM_MissionConditionBase
{
	protected int m_iProgressValue;
	protected int m_iVirtualValue;
    protected TM_MissionConditionData m_vConditionData;
	public TM_MissionConditionBase() { }
	public static T CreateCondition<T>(TM_MissionConditionData vData) where T : TM_MissionConditionBase
	{
		TM_MissionConditionBase vCondition = null;
		if(vData == null)
			return null;
        vCondition = new TM_MissionConditionBase();
		if(vCondition != null)
			vCondition.Initialize(vData);
		return vCondition as T;
	}
	public virtual void Initialize(TM_MissionConditionData vConditionData)
	{
		m_vConditionData = vConditionData;
	}
	public int a_iProgressValue{ get { return m_iProgressValue; } set { m_iProgressValue = value; } }
	public int a_iVirtualValue { get { return m_iVirtualValue; } set { m_iVirtualValue = value; } }
    public TM_MissionConditionData a_vConditionData { get { return m_vConditionData; } }
}
