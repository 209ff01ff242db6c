/*
 * Each chemi chart row links two equipment parts; ArrangeData, which needs the global chart
 * loaded, regroups all rows into a static jagged array of part bundles that GetChemiData returns.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemChemiData.cs
//기능			:	케미 차트 (TM_ITEM_CHEMI_CHART)
//				ID 번째 케미 선 = 장비 부위 iPartOne - iPartTwo, fChemiRate = 케미 선 ID 개일 때 비율
//------------------------------------------------------------------
public class TM_ItemChemiData : TM_ChartData
{
	protected int		m_iPartOne		= 0;
	protected int		m_iPartTwo		= 0;
	protected float		m_fChemiRate	= 0.0f;

	// [묶음][0] = 기준 부위, [묶음][1..] = 연결 부위
	protected static TM_EquipPart[][] m_vChemiData = new TM_EquipPart[0][];

	public TM_ItemChemiData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_iPartOne		= TM_JSONCtrl.GetINT(vNode, "iPartOne", m_iPartOne);
		m_iPartTwo		= TM_JSONCtrl.GetINT(vNode, "iPartTwo", m_iPartTwo);
		m_fChemiRate	= TM_JSONCtrl.GetFLOAT(vNode, "fChemiRate", m_fChemiRate);
	}

	/// <summary>
	/// Rows are taken in ascending ID order; each new iPartOne opens a bundle that starts with that
	/// part, and every row appends its iPartTwo. Rows 1: 1-2, 2: 1-3, 3: 2-7 give [[1,2,3],[2,7]],
	/// with bundles kept in order of first appearance.
	/// </summary>
	public static void ArrangeData()
	{
		TM_ChartDB vDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>(TM_ChartType.ItemChemi);
		// Without the chart the previous array stays, which is empty before the first successful
		// run.
		if(vDB == null) return;

		List<int> vIDs = new List<int>(vDB.GetDIC().Keys);
		vIDs.Sort();

		Dictionary<int, List<TM_EquipPart>> dicPart = new Dictionary<int, List<TM_EquipPart>>();
		List<int> vOrder = new List<int>();
		foreach(int iID in vIDs)
		{
			TM_ItemChemiData vDATA = vDB.GetData<TM_ItemChemiData>(iID);
			if(vDATA == null) continue;

			if(dicPart.ContainsKey(vDATA.m_iPartOne) == false)
			{
				dicPart.Add(vDATA.m_iPartOne, new List<TM_EquipPart>() { (TM_EquipPart)vDATA.m_iPartOne });
				vOrder.Add(vDATA.m_iPartOne);
			}
			dicPart[vDATA.m_iPartOne].Add((TM_EquipPart)vDATA.m_iPartTwo);
		}

		m_vChemiData = new TM_EquipPart[vOrder.Count][];
		for(int i = 0; i < vOrder.Count; ++i)
		{
			m_vChemiData[i] = dicPart[vOrder[i]].ToArray();
		}
	}

	public static TM_EquipPart[][] GetChemiData() { return m_vChemiData; }

	public int		a_iPartOne		{ get { return m_iPartOne; } }
	public int		a_iPartTwo		{ get { return m_iPartTwo; } }
	public float	a_fChemiRate	{ get { return m_fChemiRate; } }
}
