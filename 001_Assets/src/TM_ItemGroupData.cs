/*
 * One row of the item group (set) chart: Load reads category, class code, element, text keys,
 * icon, two set stats and the stat block. The member item links in a_vItemExtData come in through
 * its setter, and PickITEM draws a random member that the given class can wear from them. The
 * static category dictionary and the basic option stats are shared by all groups.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemGroupData.cs
//기능			:	아이템 그룹(세트) 차트 (TM_ITEM_GROUP_CHART)
//				a_vItemExtData : TM_ITEM_EXT_CHART 의 구성 아이템 (TM_GlobalChartMGR.ArrangeItemGroup)
//				a_dicCategoryDATA : 분류별 그룹 목록 (TM_GlobalChartMGR.ArrangeBookData)
//------------------------------------------------------------------
public class TM_ItemGroupData : TM_ChartData
{
	protected int					m_iCategoryID		= 0;
	protected int					m_iClassCode		= 0;
	protected TM_ElementType		m_eElement			= TM_ElementType.None;
	protected string				m_strCategoryKey	= string.Empty;
	protected string				m_strGroupKey		= string.Empty;
	protected string				m_strSetKey1		= string.Empty;
	protected string				m_strSetKey2		= string.Empty;
	protected string				m_strSetElementKey1	= string.Empty;
	protected string				m_strSetElementKey2	= string.Empty;
	protected string				m_strIconSprite		= string.Empty;
	protected string				m_strNameSetKey		= string.Empty;
	protected TM_StatType			m_eSetStat1			= TM_StatType.None;
	protected TM_StatType			m_eSetStat2			= TM_StatType.None;
	/// <summary>
	/// Sized to TM_StatType.BasicCount and refilled in place by Load from fStat0 onward.
	/// </summary>
	protected float[]				m_vSTATs			= new float[(int)TM_StatType.BasicCount];
	protected TM_ItemExtData[]		m_vItemExtData		= null;

	protected static Dictionary<int, List<TM_ItemGroupData>> m_dicCategoryDATA = new Dictionary<int, List<TM_ItemGroupData>>();
	// 옵션 수치 계산의 기본 능력치 (TM_FormulaDB 기본값과 같다)
	protected static float[] m_vOptionBasicSTATs = new float[(int)TM_StatType.BasicCount] { 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f };

	public TM_ItemGroupData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_iCategoryID	= TM_JSONCtrl.GetINT(vNode, "iCategoryID", m_iCategoryID);
		m_iClassCode	= TM_JSONCtrl.GetINT(vNode, "iClassCode", m_iClassCode);
		m_eElement		= (TM_ElementType)TM_JSONCtrl.GetBYTE(vNode, "btElementType", (byte)m_eElement);
		m_strCategoryKey	= TM_JSONCtrl.Get(vNode, "strCategoryKey");
		m_strGroupKey		= TM_JSONCtrl.Get(vNode, "strGroupKey");
		m_strSetKey1		= TM_JSONCtrl.Get(vNode, "strSetKey1");
		m_strSetKey2		= TM_JSONCtrl.Get(vNode, "strSetKey2");
		m_strSetElementKey1	= TM_JSONCtrl.Get(vNode, "strSetElementKey1");
		m_strSetElementKey2	= TM_JSONCtrl.Get(vNode, "strSetElementKey2");
		m_strIconSprite	= TM_JSONCtrl.Get(vNode, "strIconSprite");
		m_strNameSetKey	= TM_JSONCtrl.Get(vNode, "strNameSetKey");
		m_eSetStat1		= (TM_StatType)TM_JSONCtrl.GetBYTE(vNode, "btSetStat1", (byte)m_eSetStat1);
		m_eSetStat2		= (TM_StatType)TM_JSONCtrl.GetBYTE(vNode, "btSetStat2", (byte)m_eSetStat2);

		for(int i = 0; i < m_vSTATs.Length; ++i)
		{
			m_vSTATs[i] = TM_JSONCtrl.GetFLOAT(vNode, "fStat" + i, m_vSTATs[i]);
		}
	}

	// 클래스가 착용 가능한 구성 아이템 하나를 고른다
	public virtual TM_ItemData PickITEM(TM_ClassData vClass)
	{
		// No linked items yet gives null before any candidate list is built.
		if(m_vItemExtData == null) return null;

		List<TM_ItemData> vITEMs = new List<TM_ItemData>();
		for(int i = 0; i < m_vItemExtData.Length; ++i)
		{
			// Links whose item was not found in the item chart are skipped.
			if(m_vItemExtData[i] == null || m_vItemExtData[i].a_vItemData == null) continue;
			// A null class means no class filter, so every linked item is a candidate.
			if(vClass != null && vClass.CheckClassCode(m_vItemExtData[i].a_vItemData.a_iClassCode) == false) continue;
			vITEMs.Add(m_vItemExtData[i].a_vItemData);
		}

		// Each candidate gets one equal draw through TM_Util.Random over the candidate count; an
		// empty candidate list gives null, so a group with nothing for that class yields no item.
		return vITEMs.Count > 0 ? vITEMs[TM_Util.Random(vITEMs.Count)] : null;
	}

	public static Dictionary<int, List<TM_ItemGroupData>>	a_dicCategoryDATA		{ get { return m_dicCategoryDATA; } }
	/// <summary>
	/// The basic option stats are nine entries of 100 in an array sized by BasicCount, which
	/// therefore has to be 9 for this to compile; the getter returns the shared array itself.
	/// </summary>
	public static float[]									a_vOptionBasicSTATs		{ get { return m_vOptionBasicSTATs; } }

	public int					a_iCategoryID		{ get { return m_iCategoryID; } }
	public int					a_iClassCode		{ get { return m_iClassCode; } }
	public TM_ElementType		a_eElement			{ get { return m_eElement; } }
	public string				a_strCategoryKey	{ get { return m_strCategoryKey; } }
	public string				a_strGroupKey		{ get { return m_strGroupKey; } }
	public string				a_strSetKey1		{ get { return m_strSetKey1; } }
	public string				a_strSetKey2		{ get { return m_strSetKey2; } }
	public string				a_strSetElementKey1	{ get { return m_strSetElementKey1; } }
	public string				a_strSetElementKey2	{ get { return m_strSetElementKey2; } }
	public string				a_strIconSprite		{ get { return m_strIconSprite; } }
	public string				a_strNameSetKey		{ get { return m_strNameSetKey; } }
	public TM_StatType			a_eSetStat1			{ get { return m_eSetStat1; } }
	public TM_StatType			a_eSetStat2			{ get { return m_eSetStat2; } }
	public float[]				a_vSTATs			{ get { return m_vSTATs; } }
	/// <summary>
	/// The only settable member: member links arrive through here, and PickITEM returns null until
	/// it is set.
	/// </summary>
	public TM_ItemExtData[]		a_vItemExtData		{ get { return m_vItemExtData; } set { m_vItemExtData = value; } }
}
