/*
 * One row of the item option chart with its stat type, rate, class code, group ID and a bit set of
 * item kinds; CheckItemKind tests that bit set, and a static bundle dictionary holds the arranged
 * options for all rows.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemOptionData.cs
//기능			:	아이템 옵션 차트 (TM_ITEM_OPTION_CHART)
//				a_dicOptionBundle[클래스][아이템 종류][옵션 그룹] = 옵션 목록 (TM_GlobalChartMGR.ArrangeItemOption)
//------------------------------------------------------------------
public class TM_ItemOptionData : TM_ChartData
{
	protected TM_StatType	m_eStatType		= TM_StatType.None;
	protected float			m_fRate			= 0.0f;
	protected int			m_iClassCode	= 0;
	protected int			m_iGroupID		= 0;
	protected int			m_iKindCode		= 0;		// TM_ItemKind 비트 (1 << kind)

	/// <summary>
	/// Keyed by class, then an array of dictionaries from option group ID to option rows; nothing
	/// in this class fills it.
	/// </summary>
	protected static Dictionary<TM_ClassType, Dictionary<int, TM_ItemOptionData[]>[]> m_dicOptionBundle
		= new Dictionary<TM_ClassType, Dictionary<int, TM_ItemOptionData[]>[]>();

	public TM_ItemOptionData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_eStatType		= (TM_StatType)TM_JSONCtrl.GetBYTE(vNode, "btStatType", (byte)m_eStatType);
		m_fRate			= TM_JSONCtrl.GetFLOAT(vNode, "fRate", m_fRate);
		m_iClassCode	= TM_JSONCtrl.GetINT(vNode, "iClassCode", m_iClassCode);
		m_iGroupID		= TM_JSONCtrl.GetINT(vNode, "iGroupID", m_iGroupID);
		m_iKindCode		= TM_JSONCtrl.GetINT(vNode, "iItemKindCode", m_iKindCode);
	}

	public virtual bool CheckItemKind(TM_ItemKind eKind)
	{
		// Kind 3 tests bit 8: a code of 12 matches, a code of 4 does not.
		int iBit = 1 << (int)eKind;
		return (m_iKindCode & iBit) == iBit;
	}

	public static Dictionary<TM_ClassType, Dictionary<int, TM_ItemOptionData[]>[]> a_dicOptionBundle { get { return m_dicOptionBundle; } }

	public TM_StatType	a_eStatType		{ get { return m_eStatType; } }
	public float		a_fRate			{ get { return m_fRate; } }
	public int			a_iClassCode	{ get { return m_iClassCode; } }
	public int			a_iGroupID		{ get { return m_iGroupID; } }
}
