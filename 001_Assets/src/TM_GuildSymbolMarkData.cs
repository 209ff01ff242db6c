/*
 * Carries one mark sprite name per chart row, which Load reads from the strSpriteName key; the
 * field is null until Load runs.
 */
using UnityEngine;

public class TM_GuildSymbolMarkData : TM_ChartData
{
	protected string			m_strMarkSpriteName;
	
	public string				a_strMarkSpriteName	{get {	return m_strMarkSpriteName;	}}	
	
	public TM_GuildSymbolMarkData() : base()
	{
	}
	
	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_strMarkSpriteName	= TM_JSONCtrl.Get(vNode, "strSpriteName");	
	}
}
