/*
 * Holds one monster chart row: combat stats, element values, drop values, and movement and attack
 * flags read by Load. The drop group ID is resolved later by ArrangeData, which looks the group up
 * in the ItemGroup chart, so that chart must already be loaded for the link to be found.
 * ArrangeData also empties the AI map; AI lists are added to it afterwards through a_dicAI and
 * read back by set ID with GetAIs. Calling ArrangeData again drops every AI list added before it.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_UnitData.cs
//기능			:	유닛(몬스터) 차트 (stage/TM_UNIT_CHART)
//				a_dicAI : AI 세트 ID 별 AI 목록 (TM_GameMGR.ArrangeAI)
//------------------------------------------------------------------
public class TM_UnitData : TM_UnitBaseData
{
	/// <summary>
	/// All the stats default to 0, and Load falls back to the current value, so a missing key
	/// leaves them at 0.
	/// </summary>
	protected int					m_iHP				= 0;
	protected int					m_iAP				= 0;
	protected int					m_iDP				= 0;
	protected int					m_iAL				= 0;
	protected int					m_iDL				= 0;
	protected int					m_iCriticalAP		= 0;
	protected int					m_iCriticalDP		= 0;
	protected int					m_iCriticalAL		= 0;
	protected int					m_iCriticalDL		= 0;
	protected int					m_iPierceAP			= 0;
	protected int					m_iPierceDP			= 0;
	protected int					m_iBloodAP			= 0;
	protected int					m_iBloodDP			= 0;
	protected int					m_iExtraAP			= 0;
	protected int					m_iExtraDP			= 0;
	protected int					m_iRecoverHP		= 0;
	protected TM_ElementType		m_eElementType		= TM_ElementType.None;
	protected int					m_iElementAP		= 0;
	protected int					m_iElementDP		= 0;
	protected int					m_iDropRate			= 0;
	/// <summary>
	/// Gold and experience drops are read as long values.
	/// </summary>
	protected long					m_lDropGold			= 0;
	protected long					m_lDropEXP			= 0;
	/// <summary>
	/// Only the ID is loaded; the group object is linked in ArrangeData.
	/// </summary>
	protected int					m_iDropGroupID		= 0;
	protected float					m_fSelectWeight		= 0.0f;
	protected float					m_fReturnRange		= 0.0f;
	/// <summary>
	/// Both flags default to true.
	/// </summary>
	protected bool					m_bCanAttack		= true;
	protected bool					m_bCanPushed		= true;

	/// <summary>
	/// Null until ArrangeData has run.
	/// </summary>
	protected TM_ItemGroupData						m_vDropGroup	= null;
	/// <summary>
	/// Created once and only ever cleared, so the object returned by a_dicAI stays the same one
	/// across arrangements.
	/// </summary>
	protected Dictionary<int, TM_AIData[]>			m_dicAI			= new Dictionary<int, TM_AIData[]>();

	public TM_UnitData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_iHP			= TM_JSONCtrl.GetINT(vNode, "iHP", m_iHP);
		m_iAP			= TM_JSONCtrl.GetINT(vNode, "iAP", m_iAP);
		m_iDP			= TM_JSONCtrl.GetINT(vNode, "iDP", m_iDP);
		m_iAL			= TM_JSONCtrl.GetINT(vNode, "iAL", m_iAL);
		m_iDL			= TM_JSONCtrl.GetINT(vNode, "iDL", m_iDL);
		m_iCriticalAP	= TM_JSONCtrl.GetINT(vNode, "iCriticalAP", m_iCriticalAP);
		m_iCriticalDP	= TM_JSONCtrl.GetINT(vNode, "iCriticalDP", m_iCriticalDP);
		m_iCriticalAL	= TM_JSONCtrl.GetINT(vNode, "iCriticalAL", m_iCriticalAL);
		m_iCriticalDL	= TM_JSONCtrl.GetINT(vNode, "iCriticalDL", m_iCriticalDL);
		m_iPierceAP		= TM_JSONCtrl.GetINT(vNode, "iPierceAP", m_iPierceAP);
		m_iPierceDP		= TM_JSONCtrl.GetINT(vNode, "iPierceDP", m_iPierceDP);
		m_iBloodAP		= TM_JSONCtrl.GetINT(vNode, "iBloodAP", m_iBloodAP);
		m_iBloodDP		= TM_JSONCtrl.GetINT(vNode, "iBloodDP", m_iBloodDP);
		m_iExtraAP		= TM_JSONCtrl.GetINT(vNode, "iExtraAP", m_iExtraAP);
		m_iExtraDP		= TM_JSONCtrl.GetINT(vNode, "iExtraDP", m_iExtraDP);
		m_iRecoverHP	= TM_JSONCtrl.GetINT(vNode, "iRecoverHP", m_iRecoverHP);
		m_eElementType	= (TM_ElementType)TM_JSONCtrl.GetBYTE(vNode, "btElementType", (byte)m_eElementType);
		m_iElementAP	= TM_JSONCtrl.GetINT(vNode, "iElementAP", m_iElementAP);
		m_iElementDP	= TM_JSONCtrl.GetINT(vNode, "iElementDP", m_iElementDP);
		m_iDropRate		= TM_JSONCtrl.GetINT(vNode, "iDropRate", m_iDropRate);
		m_lDropGold		= TM_JSONCtrl.GetLONG(vNode, "lDropGold", m_lDropGold);
		m_lDropEXP		= TM_JSONCtrl.GetLONG(vNode, "lDropEXP", m_lDropEXP);
		// The JSON key is iDropGroup.
		m_iDropGroupID	= TM_JSONCtrl.GetINT(vNode, "iDropGroup", m_iDropGroupID);
		m_fSelectWeight	= TM_JSONCtrl.GetFLOAT(vNode, "fSelectWeight", m_fSelectWeight);
		m_fReturnRange	= TM_JSONCtrl.GetFLOAT(vNode, "fReturnRange", m_fReturnRange);
		// A missing key defaults to 1, so only an explicit 0 turns the flag off.
		m_bCanAttack	= TM_JSONCtrl.GetBYTE(vNode, "btCanAttack", 1) == 0 ? false : true;
		m_bCanPushed	= TM_JSONCtrl.GetBYTE(vNode, "btCanPushed", 1) == 0 ? false : true;
	}

	public virtual void ArrangeData()
	{
		m_vDropGroup = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, m_iDropGroupID);
		// Runs after the drop lookup; AI lists must be added after this call or they are wiped.
		m_dicAI.Clear();
	}

	public virtual TM_AIData[] GetAIs(int iSetID)
	{
		// An unknown set ID returns null instead of throwing, so callers must check for null.
		return m_dicAI.ContainsKey(iSetID) ? m_dicAI[iSetID] : null;
	}

	public int							a_iHP				{ get { return m_iHP; } }
	public int							a_iAP				{ get { return m_iAP; } }
	public int							a_iDP				{ get { return m_iDP; } }
	public int							a_iAL				{ get { return m_iAL; } }
	public int							a_iDL				{ get { return m_iDL; } }
	public int							a_iCriticalAP		{ get { return m_iCriticalAP; } }
	public int							a_iCriticalDP		{ get { return m_iCriticalDP; } }
	public int							a_iCriticalAL		{ get { return m_iCriticalAL; } }
	public int							a_iCriticalDL		{ get { return m_iCriticalDL; } }
	public int							a_iPierceAP			{ get { return m_iPierceAP; } }
	public int							a_iPierceDP			{ get { return m_iPierceDP; } }
	public int							a_iBloodAP			{ get { return m_iBloodAP; } }
	public int							a_iBloodDP			{ get { return m_iBloodDP; } }
	public int							a_iExtraAP			{ get { return m_iExtraAP; } }
	public int							a_iExtraDP			{ get { return m_iExtraDP; } }
	public int							a_iRecoverHP		{ get { return m_iRecoverHP; } }
	public TM_ElementType				a_eElementType		{ get { return m_eElementType; } }
	public int							a_iElementAP		{ get { return m_iElementAP; } }
	public int							a_iElementDP		{ get { return m_iElementDP; } }
	public int							a_iDropRate			{ get { return m_iDropRate; } }
	public long							a_lDropGold			{ get { return m_lDropGold; } }
	public long							a_lDropEXP			{ get { return m_lDropEXP; } }
	public float						a_fSelectWeight		{ get { return m_fSelectWeight; } }
	public float						a_fReturnRange		{ get { return m_fReturnRange; } }
	public bool							a_bCanAttack		{ get { return m_bCanAttack; } }
	public bool							a_bCanPushed		{ get { return m_bCanPushed; } }
	public TM_ItemGroupData				a_vDropGroup		{ get { return m_vDropGroup; } }
	public Dictionary<int, TM_AIData[]>	a_dicAI				{ get { return m_dicAI; } }
}
