using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemExtData.cs
//기능			:	아이템 그룹 구성 차트 (TM_ITEM_EXT_CHART) - 그룹 ID 와 아이템 ID 의 연결
//------------------------------------------------------------------
public class TM_ItemExtData : TM_ChartData
{
	protected int			m_iGroupID		= 0;
	protected int			m_iItemID		= 0;
	protected TM_ItemData	m_vItemData		= null;

	public TM_ItemExtData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_iGroupID	= TM_JSONCtrl.GetINT(vNode, "iGroupID", m_iGroupID);
		// The item ID has no public getter. The link to the item row is made only through
		// ResetItemData.
		m_iItemID	= TM_JSONCtrl.GetINT(vNode, "iItemID", m_iItemID);
	}

	// 아이템 차트와 연결, 아이템이 없으면 false
	public virtual bool ResetItemData()
	{
		// Call this after the item chart is loaded. While a_vItemData is null, PickITEM skips this
		// row.
		m_vItemData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, m_iItemID);
		return m_vItemData != null;
	}

	public int			a_iGroupID		{ get { return m_iGroupID; } }
	public TM_ItemData	a_vItemData		{ get { return m_vItemData; } }
}
