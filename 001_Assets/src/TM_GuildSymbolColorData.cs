/*
 * Builds a Color32 from the four byte keys btR, btG, btB and btA. Each missing channel reads as 0,
 * so a row without btA loads with zero alpha instead of the opaque black default.
 */
using UnityEngine;

public class TM_GuildSymbolColorData : TM_ChartData
{
	protected Color32		m_vColor = Color.black;
	
	public Color32  a_vColor	{get{return m_vColor;}}
	
	public TM_GuildSymbolColorData() : base()
	{
	}
	
	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		byte R = TM_JSONCtrl.GetBYTE(vNode, "btR", 0);
		byte G = TM_JSONCtrl.GetBYTE(vNode, "btG", 0);
		byte B = TM_JSONCtrl.GetBYTE(vNode, "btB", 0);
		byte A = TM_JSONCtrl.GetBYTE(vNode, "btA", 0);

		m_vColor = new Color32(R, G, B, A);
	}
}
