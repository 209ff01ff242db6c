/*
 * Reads one action chart row into read-only fields: the action type, trigger ID, the local,
 * auto-reset and auto-loop flags with their delays, and a variable-length list of int parameters.
 */
using SimpleJSON;

//------------------------------------------------------------------
//파일명		:	TM_ActionData.cs
//기능			:	액션 차트 (stage/TM_ACTION_CHART)
//				파라미터 [0]: 종류, [1]: 유닛/AI/슬롯, [2~]: 대상
//------------------------------------------------------------------
public class TM_ActionData : TM_ChartData
{
	protected TM_ActionType		m_eType				= TM_ActionType.none;
	protected int				m_iTriggerID		= 0;
	protected bool				m_bIsLocalAction	= false;
	protected bool				m_bAutoReset		= false;
	protected float				m_fResetDelay		= 0.0f;
	protected bool				m_bAutoLoop			= false;
	protected float				m_fLoopDelay		= 0.0f;
	protected int				m_iParamCount		= 0;
	protected int[]				m_vParam			= null;

	public TM_ActionData() { }

	public override void Load(JSONNode vNode)
	{
		base.Load(vNode);

		// A missing key keeps the field's current value, starting from the defaults above.
		m_eType				= (TM_ActionType)TM_JSONCtrl.GetBYTE(vNode, "btType", (byte)m_eType);
		m_iTriggerID		= TM_JSONCtrl.GetINT(vNode, "iTriggerID", m_iTriggerID);
		// Byte flags: any nonzero value means true, and a missing key means false.
		m_bIsLocalAction	= TM_JSONCtrl.GetBYTE(vNode, "btLocal", 0) == 0 ? false : true;
		m_bAutoReset		= TM_JSONCtrl.GetBYTE(vNode, "btAutoReset", 0) == 0 ? false : true;
		m_fResetDelay		= TM_JSONCtrl.GetFLOAT(vNode, "fResetDelay", m_fResetDelay);
		m_bAutoLoop			= TM_JSONCtrl.GetBYTE(vNode, "btAutoLoop", 0) == 0 ? false : true;
		m_fLoopDelay		= TM_JSONCtrl.GetFLOAT(vNode, "fLoopDelay", m_fLoopDelay);

		m_iParamCount		= TM_JSONCtrl.GetINT(vNode, "iParamCount", 0);
		// A negative count is clamped to 0, so m_vParam is never null after Load. A count of 3
		// reads iParam0 to iParam2, and a missing key reads 0.
		if(m_iParamCount < 0) m_iParamCount = 0;
		m_vParam = new int[m_iParamCount];
		for(int i = 0; i < m_iParamCount; ++i)
			m_vParam[i] = TM_JSONCtrl.GetINT(vNode, "iParam" + i, 0);
	}

	public TM_ActionType	a_eType				{ get { return m_eType; } }
	public int				a_iTriggerID		{ get { return m_iTriggerID; } }
	public bool				a_bIsLocalAction	{ get { return m_bIsLocalAction; } }
	public bool				a_bAutoReset		{ get { return m_bAutoReset; } }
	public float			a_fResetDelay		{ get { return m_fResetDelay; } }
	public bool				a_bAutoLoop			{ get { return m_bAutoLoop; } }
	public float			a_fLoopDelay		{ get { return m_fLoopDelay; } }
	public int				a_iParamCount		{ get { return m_iParamCount; } }
	public int[]			a_vParam			{ get { return m_vParam; } }
}
