/*
 * Keeps one player's record for a single stage: clear counts for the three success ranks, a
 * failure count, the last clear time and the best rank reached. CreateStageDB picks an empty
 * subclass by stage type and calls Init, which binds the stage data and zeroes the counts.
 * FromJSON loads the counts and then derives m_eResult from them through GetBestRank. ToJSON
 * writes the record under readable keys, and ToAPI writes it under short keys.
 */
using System;
using SimpleJSON;

public class TM_StageDB
{
	private const string m_strStageFailedCount = "Failed";
	private const string m_strStageIDKEY = "Stage ID";
	private const string m_strLastClearKEY = "Last Clear";

	protected int m_iFailed;
	protected TM_StageData m_vStageData;

	protected TM_StageResult m_eResult = TM_StageResult.None;
	/// <summary>
	/// Clear counts indexed by the integer value of each rank, for ranks whose value is below 3.
	/// </summary>
	protected int[] m_iSucceeded = new int[3];
	protected DateTime m_timeLastClear = DateTime.MinValue;

	public TM_StageResult a_eResult				{	get { return m_eResult; }	set { m_eResult = value; }	}
	/// <summary>
	/// A rank value below 3 gives 3 minus that value in stars; for example, 0 gives 3 and 2 gives
	/// 1. Values of 3 or more give 0.
	/// </summary>
	public int a_iStarCnt						{	get { return ((int)m_eResult < 3)? 3-(int)m_eResult : 0; }	}
	public int[] a_iSucceeded					{	get { return m_iSucceeded; }	set { m_iSucceeded = value; }	}
	public int a_iFailed						{	get { return m_iFailed; }		set { m_iFailed = value;}		}
	public DateTime a_timeLastClear				{	get { return m_timeLastClear; }	set { m_timeLastClear = value;}	}
	public TM_StageData a_vStageData			{	get { return m_vStageData; }	}

	#region <CreateStageDB>
	/// <summary>
	/// Returns null for null data, for a stage type not listed, or when T does not match the
	/// subclass created, since the result is cast with as.
	/// </summary>
	public static T CreateStageDB<T>(TM_StageData vData) where T : TM_StageDB
	{
		TM_StageDB vDB = null;
		if (vData == null)	return null;
		switch(vData.a_eType)
		{
		case TM_StageType.mission:		vDB = new TM_MissionDB();		break;	//	미션
		case TM_StageType.subjugate:	vDB = new TM_ValorDB();			break;	//	발로르
		case TM_StageType.battlefield:	vDB = new TM_JudgmentDB();		break;	//	심판
		case TM_StageType.daily:		vDB = new TM_DayliDungeonDB();	break;	//	일일 던전
		case TM_StageType.kaya:			vDB = new TM_KayaTowerDB();		break;	//	카야 타워
		case TM_StageType.raid:			vDB = new TM_RaidDB();			break;	//	레이드
		case TM_StageType.arena:		vDB = new TM_ArenaDB();			break;	//	아레나
		case TM_StageType.territory:	vDB = new TM_TerritoryDB();		break;	//	영지쟁탈전
		case TM_StageType.plunder:		vDB = new TM_PlunderDB();		break;	//	약탈전
		case TM_StageType.duel:			vDB = new TM_DuelDB();			break;	//	듀얼
		case TM_StageType.realtimeduel:	vDB = new TM_RTDuelDB();		break;	//	실시간대전
		}

		if (vDB != null)	vDB.Init(vData);
		return vDB as T;
	}
	#endregion

	#region virtual < Init >
	protected virtual void Init(TM_StageData vData)
	{
		m_vStageData = vData;

		// Zeroes every per-rank clear count so a new record starts empty.
		for (TM_StageResult eResult = TM_StageResult.Perfect; (int)eResult < 3; ++eResult)
		{
			m_iSucceeded[(int)eResult] = 0;
		}
	}
	#endregion

	/// <summary>
	/// Walks the ranks in index order and returns the first with a nonzero clear count. For
	/// example, counts {0, 2, 5} give the rank at index 1. With no clears it returns Failed if any
	/// failure is recorded, and None otherwise.
	/// </summary>
	protected virtual TM_StageResult GetBestRank()
	{
		for (TM_StageResult eResult = TM_StageResult.Perfect; (int)eResult < 3; ++eResult)
		{
			if (m_iSucceeded[(int)eResult] > 0)	return eResult;
		}

		if (m_iFailed > 0)	return TM_StageResult.Failed;

		return TM_StageResult.None;
	}

	#region <JSON MCT>
	public virtual void FromJSON(JSONNode vDATA)
	{
		if (vDATA == null)	return;

		for (TM_StageResult e = TM_StageResult.Perfect; (int)e < 3; ++e)
			m_iSucceeded[(int)e]	= TM_JSONCtrl.GetINT(vDATA, e.ToString(), 0);

		m_iFailed = TM_JSONCtrl.GetINT(vDATA, m_strStageFailedCount, 0);

		m_timeLastClear		= TM_JSONCtrl.GetDateTime(vDATA, m_strLastClearKEY, false);

		// The best rank is recomputed from the loaded counts, not read from the data. FromJSON
		// also never reads the stage ID back; m_vStageData comes only from Init.
		m_eResult = GetBestRank();
	}

	/// <summary>
	/// Returns null until Init has bound stage data. Every value, including the date, is written as
	/// a string.
	/// </summary>
	public virtual JSONNode ToJSON()
	{
		if (m_vStageData == null)	return null;

		JSONNode vResult = JSON.Parse("{}");

		TM_JSONCtrl.Set(vResult, m_strStageIDKEY, m_vStageData.a_iID.ToString());
		TM_JSONCtrl.Set(vResult, m_strStageFailedCount, m_iFailed.ToString());
		for (TM_StageResult e = TM_StageResult.Perfect; (int)e < 3; ++e)
			TM_JSONCtrl.Set(vResult, e.ToString(), m_iSucceeded[(int)e].ToString());
		TM_JSONCtrl.Set(vResult, m_strLastClearKEY, m_timeLastClear.ToString());

		return vResult;
	}

	/// <summary>
	/// Uses short keys, with v6 to v8 mapped to the three ranks in index order, and leaves out the
	/// last clear time.
	/// </summary>
	public virtual JSONNode ToAPI()
	{
		if (m_vStageData == null)	return null;

		JSONNode vResult = JSON.Parse("{}");
		string[] sResultKeys = {"v6", "v7", "v8"};

		TM_JSONCtrl.SetString(vResult, "v5", m_vStageData.a_iID.ToString());
		TM_JSONCtrl.SetString(vResult, "v9", m_iFailed.ToString());
		for (TM_StageResult e = TM_StageResult.Perfect; (int)e < 3; ++e)
			TM_JSONCtrl.SetString(vResult, sResultKeys[(int)e], m_iSucceeded[(int)e].ToString());

		return vResult;
	}
	#endregion
}

/// <summary>
/// Empty subclasses that serve only as the concrete types CreateStageDB chooses between.
/// </summary>
public class TM_MissionDB : TM_StageDB {};
public class TM_ValorDB : TM_StageDB {};
public class TM_JudgmentDB : TM_StageDB {};
public class TM_DayliDungeonDB : TM_StageDB {};
public class TM_KayaTowerDB : TM_StageDB {};
public class TM_RaidDB : TM_StageDB {};
public class TM_ArenaDB : TM_StageDB {};
public class TM_TerritoryDB : TM_StageDB {};
public class TM_PlunderDB : TM_StageDB {};
public class TM_DuelDB : TM_StageDB {};
public class TM_RTDuelDB : TM_StageDB {};
