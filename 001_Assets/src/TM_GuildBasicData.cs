/*
 * Carries one integer per chart row, which Load reads from the iData key, using 0 when the key is
 * absent.
 */
using UnityEngine;

public class TM_GuildBasicData : TM_ChartData
{
	protected int			m_iData = 0;
	
	public int				a_iDATA	{get {	return m_iData;	}}	
	
	public TM_GuildBasicData() : base()
	{
	}

	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_iData	= TM_JSONCtrl.GetINT(vNode, "iData", 0);	
	}
}
