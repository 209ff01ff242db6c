/*
 * Holds one spawn point row read from JSON: position and rotation, relation, position and spawn
 * types, animation and blend IDs, group and unit IDs, rates, an HP gauge value, a delay and a
 * radius. Load uses each field's current value as the fallback, so the initializers act as the
 * defaults. PickPOS turns the stored offset into a spawn position, and the owning group is
 * assigned from outside through a_vSpawnGroup.
 */
using UnityEngine;

public class TM_SpawnData : TM_ChartData
{
	protected TM_SpawnGroupData	  m_vSpawnGroup		= null;

	protected TM_PositionType	  m_ePositionType	= TM_PositionType.world;							
	protected TM_RelationType	  m_eRelationType	= TM_RelationType.none;							
	protected TM_SpawnType		  m_eType			= 0;									

	protected Vector3		  m_vSpawnPOS		= Vector3.zero;					
	protected Vector3		  m_vSpawnROT		= Vector3.zero;

	/// <summary>
	/// Stays 100 when iSpawnAnim is missing.
	/// </summary>
	protected int		  m_iSpawnAnimID	= 100;										
	protected int		  m_iSpawnBlend     = 0;				
	protected int		  m_iGroupID		= 0;							
	protected int		  m_iUnitID			= 0;							
	protected int		  m_iRate			= 0;
	protected int		  m_iAdvRate		= 0;
	
	/// <summary>
	/// Starts equal to m_iNoUseGaugeHP and keeps that value when igaugeHP is missing.
	/// </summary>
	protected int		  m_iGaugeHP		= 255;
	protected const int   m_iNoUseGaugeHP	= 255;

	protected float		  m_fSpawnDelay = 0.0f;							
	protected float		  m_fRadius		= 0.0f;							
	

	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);

		m_eRelationType	= (TM_RelationType)		TM_JSONCtrl.GetBYTE(vNode,	"btRelationType",	(byte)m_eRelationType);
		m_ePositionType	= (TM_PositionType)		TM_JSONCtrl.GetBYTE(vNode,	"btPosType",		(byte)m_ePositionType);
		m_eType			= (TM_SpawnType)		TM_JSONCtrl.GetBYTE(vNode,	"btType",			(byte)m_eType);

		// Each axis is read on its own, so a missing fPosY leaves only y at its previous value.
		m_vSpawnPOS.x	= TM_JSONCtrl.GetFLOAT(vNode, "fPosX", m_vSpawnPOS.x);
		m_vSpawnPOS.y	= TM_JSONCtrl.GetFLOAT(vNode, "fPosY", m_vSpawnPOS.y);
		m_vSpawnPOS.z	= TM_JSONCtrl.GetFLOAT(vNode, "fPosZ", m_vSpawnPOS.z);

		m_vSpawnROT.x	= TM_JSONCtrl.GetFLOAT(vNode, "fRotX", m_vSpawnROT.x);
		m_vSpawnROT.y	= TM_JSONCtrl.GetFLOAT(vNode, "fRotY", m_vSpawnROT.y);
		m_vSpawnROT.z	= TM_JSONCtrl.GetFLOAT(vNode, "fRotZ", m_vSpawnROT.z);

		m_iSpawnAnimID	= TM_JSONCtrl.GetINT(vNode, "iSpawnAnim",	m_iSpawnAnimID);
		m_iSpawnBlend   = TM_JSONCtrl.GetINT(vNode, "iSpawnBlend",	m_iSpawnBlend);
		m_iGroupID		= TM_JSONCtrl.GetINT(vNode, "iGroupID",		m_iGroupID);
		m_iUnitID		= TM_JSONCtrl.GetINT(vNode, "iUnitID",		m_iUnitID);
		m_iRate			= TM_JSONCtrl.GetINT(vNode, "iRate",		m_iRate);
		m_iGaugeHP		= TM_JSONCtrl.GetINT(vNode, "igaugeHP",		m_iGaugeHP);

		m_iAdvRate		= TM_JSONCtrl.GetINT(vNode, "iAdvRate",		m_iAdvRate);

		m_fSpawnDelay	= TM_JSONCtrl.GetFLOAT(vNode, "fSpawnDelay", m_fSpawnDelay);
		m_fRadius		= TM_JSONCtrl.GetFLOAT(vNode, "fRadius", m_fRadius);
	}
	
	/// <summary>
	/// For world positions the host is ignored; any other position type offsets from the host. With
	/// host (10,0,5) and m_vSpawnPOS (1,0,2), world passes (1,0,2) to TM_Util.Pick and other types
	/// pass (11,0,7), each together with m_fRadius.
	/// </summary>
	public virtual Vector3	PickPOS(Vector3 vHostPOS)
	{
		switch(m_ePositionType)
		{
		case TM_PositionType.world:
			vHostPOS = Vector3.zero;
			break;
		default:
			break;
		}
		
		return TM_Util.Pick(vHostPOS + m_vSpawnPOS, m_fRadius);
	}
	
	/// <summary>
	/// Load does not set this; it is assigned from outside.
	/// </summary>
	public TM_SpawnGroupData	a_vSpawnGroup	{get{return m_vSpawnGroup;}	set{m_vSpawnGroup = value;}}
	
	public TM_PositionType		a_ePositionType	{get{return m_ePositionType;}}
	public TM_RelationType		a_eRelationType	{get{return m_eRelationType;}}
	public TM_SpawnType			a_eType			{get{return m_eType;}}

	public Vector3				a_vSpawnPOS		{get{return m_vSpawnPOS;}}
	public Vector3				a_vSpawnROT		{get{return m_vSpawnROT;}}

	public float				a_fSpawnDelay	{get {return m_fSpawnDelay;}}
	public float				a_fRadius		{get {return m_fRadius;}}

	public int					a_iSpawnAnimID	{get{return m_iSpawnAnimID;}}
	public int					a_iSpawnBlend	{get{return m_iSpawnBlend;}}
	public int					a_iGroupID		{get{return m_iGroupID;}}
	public int					a_iUnitID		{get{return m_iUnitID;}}
	public int					a_iRate			{get{return m_iRate;}}
	public int					a_iGaugeHP		{get{return m_iGaugeHP;}}

	public int					a_iAdvRate		{get{return m_iAdvRate;}}
}
