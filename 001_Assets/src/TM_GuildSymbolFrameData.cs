/*
 * Carries one frame sprite name per chart row, which Load reads from strSpriteName; the field is
 * null until Load runs.
 */
using UnityEngine;

public class TM_GuildSymbolFrameData : TM_ChartData
{
	protected string			m_strFrameSpriteName;
	
	public string				a_strFrameSpriteName	{get {	return m_strFrameSpriteName;	}}	
	
	public TM_GuildSymbolFrameData() : base()
	{
	}
	
	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_strFrameSpriteName = TM_JSONCtrl.Get(vNode, "strSpriteName");	
	}
}
