/*
 * Holds one trigger chart row: its type, trap type, local flag, one trap ID and count per slot,
 * and a list of int parameters. Load rebuilds m_dicTRAP, which finds a trap ID's slot in m_vTrap
 * and m_vCount. m_vActions is not read from JSON; it is filled from outside through a_vActions.
 */
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_TriggerData.cs
//기능			:	트리거 차트 (stage/TM_TRIGGER_CHART)
//				트랩(트리거를 거는 대상 ID) 별 발동 횟수, 파라미터, 연결 액션 (TM_GameMGR.ArrangeTrigger)
//------------------------------------------------------------------
public class TM_TriggerData : TM_ChartData
{
	protected TM_TriggerType		m_eType				= TM_TriggerType.none;
	protected TM_TrapType			m_eTrapType			= TM_TrapType.none;
	protected bool					m_bIsLocalTrigger	= false;
	protected int					m_iTrapCount		= 0;
	protected int[]					m_vTrap				= null;
	protected int[]					m_vCount			= null;
	protected int					m_iParamCount		= 0;
	protected int[]					m_vParam			= null;
	protected TM_ActionData[]		m_vActions			= null;
	/// <summary>
	/// Cleared at the start of every Load, so IDs from an earlier load do not remain.
	/// </summary>
	protected Dictionary<int, int>	m_dicTRAP			= new Dictionary<int, int>();	// 트랩 ID -> 색인

	public TM_TriggerData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		m_eType				= (TM_TriggerType)TM_JSONCtrl.GetBYTE(vNode, "btType", (byte)m_eType);
		m_eTrapType			= (TM_TrapType)TM_JSONCtrl.GetBYTE(vNode, "btTrapType", (byte)m_eTrapType);
		// A missing key or 0 gives false.
		m_bIsLocalTrigger	= TM_JSONCtrl.GetBYTE(vNode, "btLocal", 0) == 0 ? false : true;

		m_iTrapCount		= TM_JSONCtrl.GetINT(vNode, "iTrapCount", 0);
		// A negative count is clamped to 0, which leaves all trap arrays empty.
		if(m_iTrapCount < 0) m_iTrapCount = 0;
		m_vTrap				= new int[m_iTrapCount];
		m_vCount			= new int[m_iTrapCount];
		m_dicTRAP.Clear();
		for(int i = 0; i < m_iTrapCount; ++i)
		{
			m_vTrap[i]	= TM_JSONCtrl.GetINT(vNode, "iTrap" + i, 0);
			// A missing count defaults to 1.
			m_vCount[i]	= TM_JSONCtrl.GetINT(vNode, "iCount" + i, 1);
			// Duplicate IDs keep their first slot: traps {10, 20, 10} map 10 to 0, so slot 2's
			// count is not reached through the map.
			if(m_dicTRAP.ContainsKey(m_vTrap[i]) == false) m_dicTRAP.Add(m_vTrap[i], i);
		}

		m_iParamCount		= TM_JSONCtrl.GetINT(vNode, "iParamCount", 0);
		// A negative count is clamped to 0, which gives an empty parameter array.
		if(m_iParamCount < 0) m_iParamCount = 0;
		m_vParam = new int[m_iParamCount];
		for(int i = 0; i < m_iParamCount; ++i)
			m_vParam[i] = TM_JSONCtrl.GetINT(vNode, "iParam" + i, 0);
	}

	public TM_TriggerType			a_eType				{ get { return m_eType; } }
	public TM_TrapType				a_eTrapType			{ get { return m_eTrapType; } }
	public bool						a_bIsLocalTrigger	{ get { return m_bIsLocalTrigger; } }
	public int						a_iTrapCount		{ get { return m_iTrapCount; } }
	public int[]					a_vTrap				{ get { return m_vTrap; } }
	public int[]					a_vCount			{ get { return m_vCount; } }
	public int						a_iParamCount		{ get { return m_iParamCount; } }
	public int[]					a_vParam			{ get { return m_vParam; } }
	public TM_ActionData[]			a_vActions			{ get { return m_vActions; } set { m_vActions = value; } }
	public Dictionary<int, int>		a_dicTRAP			{ get { return m_dicTRAP; } }
}
