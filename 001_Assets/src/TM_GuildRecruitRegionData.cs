/*
 * Carries one region name key per chart row, which Load reads from the JSON key strResionNameKey
 * and a_strRegionNameKEY exposes.
 */
using UnityEngine;

public class TM_GuildRecruitRegionData : TM_ChartData
{
	protected string		m_strRegionNameKEY;

	public string			a_strRegionNameKEY	{	get {	return m_strRegionNameKEY;	}}								
	
	public TM_GuildRecruitRegionData() : base()
	{
	}
	
	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		m_strRegionNameKEY = TM_JSONCtrl.Get(vNode, "strResionNameKey");	
	}
}
