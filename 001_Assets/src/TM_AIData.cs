/*
 * Holds one AI behaviour row read from a JSON node: timing and range floats, linked IDs, a rate,
 * two byte flags and a parameter array of variable length. Load uses each field's current value as
 * the fallback for a missing key, so the declared initializers act as the defaults. The skill
 * reference is not loaded here; it is assigned from outside through a_vSkill.
 */
using UnityEngine;

public class TM_AIData : TM_ChartData
{
	protected TM_UnitSkillData	m_vSkill		= null;

	protected float				m_fReuseTime		= 0.0f;						
	protected float				m_fReviseMIN		= 0.0f;						
	protected float				m_fReviseMAX		= 0.0f;									
	protected float				m_fRangeMIN			= 0.0f;							
	protected float				m_fRangeMAX			= 0.0f;
	protected float				m_fDelay			= 0.0f;						
	protected int				m_iParamCount		= 0;
	protected int				m_iUnitID			= 0;
	protected int				m_iNextID			= 0;					
	protected int				m_iSetID			= 0;
	protected int				m_iSkill			= 0;			
	protected int				m_iRate				= 0;
	protected bool				m_bNeedLastHIT		= false;
	protected bool				m_bReTarget			= false;
	protected int[]				m_vParam			= null;


	public override void Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);


		// Missing keys keep the initializer values above, which are 0 for every float.
		m_fReuseTime		= TM_JSONCtrl.GetFLOAT(vNode, "fReuseTime", m_fReuseTime);
		m_fReviseMIN		= TM_JSONCtrl.GetFLOAT(vNode, "fReviseMIN", m_fReviseMIN);
		m_fReviseMAX		= TM_JSONCtrl.GetFLOAT(vNode, "fReviseMAX", m_fReviseMAX);
		m_fRangeMIN			= TM_JSONCtrl.GetFLOAT(vNode, "fRangeMIN", m_fRangeMIN);
		m_fRangeMAX			= TM_JSONCtrl.GetFLOAT(vNode, "fRangeMAX", m_fRangeMAX);
		m_fDelay			= TM_JSONCtrl.GetFLOAT(vNode, "fDelay", m_fDelay);

		m_iParamCount		= TM_JSONCtrl.GetINT(vNode, "iParamCount", m_iParamCount);
		m_iUnitID			= TM_JSONCtrl.GetINT(vNode, "iUnitID", m_iUnitID);
		m_iNextID			= TM_JSONCtrl.GetINT(vNode, "iNextID", m_iNextID);
		m_iSetID			= TM_JSONCtrl.GetINT(vNode, "iSetID", m_iSetID);
		m_iSkill			= TM_JSONCtrl.GetINT(vNode, "iSkill", m_iSkill);
		m_iRate				= TM_JSONCtrl.GetINT(vNode, "iRate", m_iRate);

		// Any nonzero byte counts as true, so 2 or 255 set the flag just as 1 does.
		m_bNeedLastHIT		= TM_JSONCtrl.GetBYTE(vNode, "btNeedLastHIT", 0) == 0 ? false : true ;
		m_bReTarget			= TM_JSONCtrl.GetBYTE(vNode, "btReTarget", 0) == 0 ? false : true;

		if(m_iParamCount > 0)
		{
			m_vParam = new int[m_iParamCount];

			// With iParamCount 3 the loop reads iParam0, iParam1 and iParam2, and a missing one
			// falls back to 0.
			for(int i=0; i<m_iParamCount; i++)
				m_vParam[i] = TM_JSONCtrl.GetINT(vNode, "iParam" + i, 0);
		}
		else
		{
			// A zero or negative count leaves the array null, so callers must check a_vParam for
			// null rather than test its length.
			m_vParam = null;
		}
	}
	
	/// <summary>
	/// Load does not set this; it stays null until other code assigns it.
	/// </summary>
	public TM_UnitSkillData	a_vSkill		{get{return m_vSkill;}	set{m_vSkill = value;}}

	public float			a_fReuseTime	{get {return m_fReuseTime;}}
	public float			a_fReviseMIN	{get {return m_fReviseMIN;}}
	public float			a_fReviseMAX	{get {return m_fReviseMAX;}}
	public float			a_fRangeMIN		{get {return m_fRangeMIN;}}
	public float			a_fRangeMAX		{get {return m_fRangeMAX;}}
	public float			a_fDelay		{get {return m_fDelay;}}

	public bool				a_bNeedLastHIT	{get {return m_bNeedLastHIT;}}
	public bool				a_bReTarget		{get {return m_bReTarget;}}

	public int				a_iParamCount	{get {return m_iParamCount;}}
	public int				a_iUnitID		{get {return m_iUnitID;}}
	public int				a_iNextID		{get {return m_iNextID;}}
	public int				a_iSetID		{get {return m_iSetID;}}
	public int				a_iSkill		{get {return m_iSkill;}}
	public int				a_iRate			{get {return m_iRate;}}

	public int[]			a_vParam		{get {return m_vParam;}}
}
