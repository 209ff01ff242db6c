/// <summary>
/// Holds one event received from the server: its id, type, a target byte used as a stage bit mask,
/// a value and a duration in whole seconds. Both IsEvent overloads map the stage type to a bit:
/// mission and daily to 1, subjugate and territory to 2, battlefield and plunder to 4, and any
/// other type to 0, which always gives false. For example, a target of 5 matches plunder (4 &amp; 5
/// = 4) but not territory (2 &amp; 5 = 0). The parameterless overload reads the current stage from
/// global account state and returns false when that stage or its data is missing. The manager
/// advances a_fTimer and compares it with a_lRemainSecEnd.
/// </summary>
public class TM_EventDB
{
	protected int m_iID;
	protected TM_EventType m_eType;
	protected byte m_btTarget;
	protected int m_iValue;
	protected long m_lRemainSecStart;
	protected long m_lRemainSecEnd;
	protected float m_fTimer;

	public TM_EventDB(int iID, TM_EventType eType, byte btTarget, int iValue, double dDuration)
	{
		m_iID = iID;
		m_eType = eType;
		m_btTarget = btTarget;
		m_iValue = iValue;
		m_lRemainSecEnd = (long)dDuration;
	}

	public bool IsEvent()
	{
		TM_StageDB stageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
		if (stageDB == null || stageDB.a_vStageData == null)
			return false;

		int iStageType = 0;
		switch (stageDB.a_vStageData.a_eType)
		{
		case TM_StageType.mission:		iStageType = 1; break;
		case TM_StageType.subjugate:	iStageType = 2; break;
		case TM_StageType.battlefield:	iStageType = 4; break;

		case TM_StageType.daily:		iStageType = 1; break;
		case TM_StageType.territory:	iStageType = 2; break;
		case TM_StageType.plunder:		iStageType = 4; break;
		}

		return ((m_btTarget & iStageType) > 0) ? true : false;
	}

	public bool IsEvent(TM_StageType eType)
	{
		int iStageType = 0;
		switch (eType)
		{
		case TM_StageType.mission:		iStageType = 1; break;
		case TM_StageType.subjugate:	iStageType = 2; break;
		case TM_StageType.battlefield:	iStageType = 4; break;

		case TM_StageType.daily:		iStageType = 1; break;
		case TM_StageType.territory:	iStageType = 2; break;
		case TM_StageType.plunder:		iStageType = 4; break;
		}

		return ((m_btTarget & iStageType) > 0) ? true : false;
	}




	public int a_iID 										{ get { return m_iID; } set { m_iID = value; } }
	public TM_EventType a_eType 							{ get { return m_eType; } set { m_eType = value; } }
	public byte a_btTarget 									{ get { return m_btTarget; } set { m_btTarget = value; } }
	public int a_iValue 									{ get { return m_iValue; } set { m_iValue = value; } }
	public long a_lRemainSecStart 							{ get { return m_lRemainSecStart; } set { m_lRemainSecStart = value; } }
	public long a_lRemainSecEnd 							{ get { return m_lRemainSecEnd; } set { m_lRemainSecEnd = value; } }
	public float a_fTimer 									{ get { return m_fTimer; } set { m_fTimer = value; } }
}
