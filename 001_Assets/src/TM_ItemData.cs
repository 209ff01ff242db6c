/*
 * One row of the item chart: Load reads the byte-coded type, kind, tab, equip part, mesh part,
 * element and icon enums, the integer and string columns, the list of used stat types and the
 * fixed block of stat values, and the properties expose them. Nothing in this class adds to the
 * two static lists; their getters only hand them out.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ItemData.cs
//기능			:	아이템 차트 (TM_ITEM_CHART)
//------------------------------------------------------------------
public class TM_ItemData : TM_ChartData
{
	protected TM_ItemType		m_eType				= TM_ItemType.none;
	protected TM_ItemKind		m_eKind				= TM_ItemKind.none;
	/// <summary>
	/// Tab type count, core level 1 and cost rate 1.0 are the starting values, and they are what
	/// the readers receive as fallbacks for those columns.
	/// </summary>
	protected TM_ItemTabType	m_eTabType			= TM_ItemTabType.count;
	protected TM_EquipPart		m_eEquipPartID		= TM_EquipPart.none;
	protected TM_MeshPart		m_eMeshPartID		= TM_MeshPart.none;
	protected TM_ElementType	m_eElementType		= TM_ElementType.None;
	protected TM_IconType		m_eIconType			= TM_IconType.none;
	protected int				m_iClassCode		= 0;
	protected int				m_iCoreLevel		= 1;
	protected int				m_iSetGroup			= 0;
	protected byte				m_btSetID			= 0;
	protected int				m_iSkillID			= 0;
	protected float				m_fCostRate			= 1.0f;
	protected bool				m_bBook				= false;
	protected string			m_strNameKey		= string.Empty;
	protected string			m_strIconSprite		= string.Empty;
	protected string			m_strMeshPack		= string.Empty;
	protected TM_StatType[]		m_vUseSTATs			= null;
	/// <summary>
	/// Sized once to TM_StatType.BasicCount and reused, so loading into the same instance again
	/// writes into this same array.
	/// </summary>
	protected float[]			m_vSTATs			= new float[(int)TM_StatType.BasicCount];

	protected static List<TM_ItemData>	m_vBookItemData		= new List<TM_ItemData>();		// 도감 아이템
	protected static List<TM_ItemData>	m_vSpecialItemData	= new List<TM_ItemData>();		// 패키지(케미) 아이템

	public TM_ItemData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_eType			= (TM_ItemType)TM_JSONCtrl.GetBYTE(vNode, "btType", (byte)m_eType);
		m_eKind			= (TM_ItemKind)TM_JSONCtrl.GetBYTE(vNode, "btKind", (byte)m_eKind);
		m_eTabType		= (TM_ItemTabType)TM_JSONCtrl.GetBYTE(vNode, "btTabType", (byte)m_eTabType);
		m_eEquipPartID	= (TM_EquipPart)TM_JSONCtrl.GetBYTE(vNode, "btEquipPartID", (byte)m_eEquipPartID);
		m_eMeshPartID	= (TM_MeshPart)TM_JSONCtrl.GetBYTE(vNode, "btMeshPartID", (byte)m_eMeshPartID);
		m_eElementType	= (TM_ElementType)TM_JSONCtrl.GetBYTE(vNode, "btElementType", (byte)m_eElementType);
		m_eIconType		= (TM_IconType)TM_JSONCtrl.GetBYTE(vNode, "btIconType", (byte)m_eIconType);

		m_iClassCode	= TM_JSONCtrl.GetINT(vNode, "iClassCode", m_iClassCode);
		m_iCoreLevel	= TM_JSONCtrl.GetINT(vNode, "iCoreLevel", m_iCoreLevel);
		m_iSetGroup		= TM_JSONCtrl.GetINT(vNode, "iSetGroup", m_iSetGroup);
		m_btSetID		= TM_JSONCtrl.GetBYTE(vNode, "btSetID", m_btSetID);
		m_iSkillID		= TM_JSONCtrl.GetINT(vNode, "iSkillID", m_iSkillID);
		m_fCostRate		= TM_JSONCtrl.GetFLOAT(vNode, "fCostRate", m_fCostRate);
		// Any nonzero btBook byte counts as true.
		m_bBook			= TM_JSONCtrl.GetBYTE(vNode, "btBook", 0) == 0 ? false : true;

		m_strNameKey	= TM_JSONCtrl.Get(vNode, "strNameKey");
		m_strIconSprite	= TM_JSONCtrl.Get(vNode, "strIconSprite");
		m_strMeshPack	= TM_JSONCtrl.Get(vNode, "strMeshPack");

		// iUseStatCount sets how many btUseStatN keys are read: 2 reads btUseStat0 and btUseStat1,
		// and zero or a negative count gives an empty array rather than null.
		int iCount = TM_JSONCtrl.GetINT(vNode, "iUseStatCount", 0);
		m_vUseSTATs = new TM_StatType[iCount > 0 ? iCount : 0];
		for(int i = 0; i < m_vUseSTATs.Length; ++i)
		{
			m_vUseSTATs[i] = (TM_StatType)TM_JSONCtrl.GetBYTE(vNode, "btUseStat" + i, (byte)TM_StatType.None);
		}

		// Stat values come from fStat0 up to fStat{BasicCount-1}, one per basic stat index, each
		// read with the element's present value as fallback.
		for(int i = 0; i < m_vSTATs.Length; ++i)
		{
			m_vSTATs[i] = TM_JSONCtrl.GetFLOAT(vNode, "fStat" + i, m_vSTATs[i]);
		}
	}

	/// <summary>
	/// Shared by every row; the getters return the list objects themselves.
	/// </summary>
	public static List<TM_ItemData>	a_vBookItemData		{ get { return m_vBookItemData; } }
	public static List<TM_ItemData>	a_vSpecialItemData	{ get { return m_vSpecialItemData; } }

	public TM_ItemType		a_eType			{ get { return m_eType; } }
	public TM_ItemKind		a_eKind			{ get { return m_eKind; } }
	public TM_ItemTabType	a_eTabType		{ get { return m_eTabType; } }
	public TM_EquipPart		a_eEquipPartID	{ get { return m_eEquipPartID; } }
	public TM_MeshPart		a_eMeshPartID	{ get { return m_eMeshPartID; } }
	public TM_ElementType	a_eElementType	{ get { return m_eElementType; } }
	public TM_IconType		a_eIconType		{ get { return m_eIconType; } }
	public int				a_iClassCode	{ get { return m_iClassCode; } }
	public int				a_iCoreLevel	{ get { return m_iCoreLevel; } }
	public int				a_iSetGroup		{ get { return m_iSetGroup; } }
	public byte				a_btSetID		{ get { return m_btSetID; } }
	public int				a_iSkillID		{ get { return m_iSkillID; } }
	public float			a_fCostRate		{ get { return m_fCostRate; } }
	public bool				a_bBook			{ get { return m_bBook; } }
	public string			a_strNameKey	{ get { return m_strNameKey; } }
	public string			a_strIconSprite	{ get { return m_strIconSprite; } }
	public string			a_strMeshPack	{ get { return m_strMeshPack; } }
	/// <summary>
	/// Both array properties return the arrays themselves, so a caller that writes into them
	/// changes this chart row for every other reader.
	/// </summary>
	public TM_StatType[]	a_vUseSTATs		{ get { return m_vUseSTATs; } }
	public float[]			a_vSTATs		{ get { return m_vSTATs; } }
}
