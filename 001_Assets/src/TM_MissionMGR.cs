/*
 * Keeps the player's missions grouped by mission type, replaces daily, weekly and monthly sets on
 * a server-time schedule, turns gameplay events into mission progress and writes the changed
 * missions to JSON. Event overloads of AddMissionValue only add to each matching condition's
 * pending a_iVirtualValue; ProgressMission then folds that into a_iProgressValue, marks completion
 * and refreshes the account's a_bMissionArchive flag. Update watches the server date and runs the
 * reset checks when the day changes. LoadMISSIONs clears and rebuilds the dictionary from saved
 * entries, so it has to run before CreateArchive fills in absent types and pushes them to the
 * server. SaveMISSIONs writes only the missions whose a_bUpdate flag is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TM_MissionMGR : TM_Manager
{
	private static TM_SingletonOBJ<TM_MissionMGR> m_vInstance = new TM_SingletonOBJ<TM_MissionMGR>();
	public static TM_MissionMGR a_inst
	{
		get
		{
			return 	m_vInstance.a_inst;
		}
	}

	/// <summary>
	/// Challenge mission the player is currently on. It starts at the first challenge ID and
	/// LoadMISSIONs replaces it with GetLastChallengeMissionID; a_iChallengeChapter and
	/// a_iChallengeIndex are derived from it.
	/// </summary>
	protected int 		m_iLastChallegeMissionID = 20001;
	public int 			a_iLastChallegeMissionID
	{
		get {return m_iLastChallegeMissionID;}
		set {m_iLastChallegeMissionID = value;}
	}

	protected int		m_iStageStartPrevCharLv;
	public int			a_iStageStartPrevCharLv
	{
		get {return m_iStageStartPrevCharLv;}
		set {m_iStageStartPrevCharLv = value;}
	}
	
	/// <summary>
	/// Live missions keyed by type. The getter returns this same dictionary, so changes made
	/// through it are what saving, progress and reset checks later see.
	/// </summary>
	protected Dictionary<TM_MissionType, List<TM_MissionBase>> 		m_dicMission = new Dictionary<TM_MissionType, List<TM_MissionBase>>();
	public Dictionary<TM_MissionType, List<TM_MissionBase>>	a_dicMission
	{
		get {return m_dicMission;}
	}
	
	/// <summary>
	/// Last server time seen by Update. Because it starts at MinValue, the first Update sees a date
	/// change and runs the reset check. CheckMissionResetTime also uses it as "now" when measuring
	/// elapsed days.
	/// </summary>
	protected DateTime	m_vDateTime = DateTime.MinValue;

	// save key
	private const string m_strMissionIDKEY = "Mission ID";
	private const string m_strLastChallegeMissionIDKEY = "Last Challenge Mission ID";
	private const string m_strTableTypeKEY = "Table Type";
	private const string m_strValuesKEY = "Values";
	private const string m_strTablePrefix = "table";
	/// <summary>
	/// Slot budget for one ResetMission roll, shared between forced entries and random picks.
	/// </summary>
	private const int	m_iMAX_MISSION = 5;
	private const int 	m_iLOOP_CONDITION_GOAL_COUNT_MISSION = 10;
	private const int 	m_iLOOP_CONDITION_GOAL_COUNT = 5;
	private const int 	m_iSTART_CHALLENGE_MISSION_ID = 20001;
	/// <summary>
	/// Daily, weekly and monthly GUIDs are this base plus the mission's position in its list, e.g.
	/// 101, 102 for the first two dailies.
	/// </summary>
	private const int 	m_iSTART_DAILY_GUID = 100;
	private const int 	m_iSTART_WEEKLY_GUID = 200;
	private const int 	m_iSTART_MONTHLY_GUID = 300;
	/// <summary>
	/// Stage loop GUIDs are 10 * stage ID + character index, so a character index of 0 to 9 keeps
	/// each stage and character pair distinct.
	/// </summary>
	private const int 	m_iDIV_ADVLOOP_GUID_ID = 10;
	/// <summary>
	/// CreateMission pre-completes the start ID. Once the end ID is rewarded, CheckMissionResetTime
	/// rebuilds the whole attend set.
	/// </summary>
	public const int 	m_iATTEND_START_ID = 50001;
	public const int 	m_iATTEND_END_ID = 50028;
	/// <summary>
	/// Elapsed-day thresholds compared against TimeSpan.TotalDays in CheckMissionResetTime for
	/// daily and attend (1) and weekly (7).
	/// </summary>
	public const float	m_fResetDay = 1f;
	public const float	m_fResetWeek = 7f;
	public const float	m_fResetMonth = 28f;
	private const float m_fTimeSpan = 9f;
	public const int 	m_iCHALLENGE_CHAPTER_MAX = 6;
	public const int 	m_iCHALLENGE_MISSION_COUNT = 8;
	public const int 	m_iCHAPTER_DIV_COUNT = 100;
	public const int 	m_iCHALLENGE_DIV_COUNT = 10;
	public int a_iChallengeChapter
	{
		get
		{
			// Example: ID 20305 gives (20305 - 20001) / 100 = 3.
			return (m_iLastChallegeMissionID - m_iSTART_CHALLENGE_MISSION_ID) / m_iCHAPTER_DIV_COUNT;
		}
	}
	public int a_iChallengeIndex
	{
		get
		{
			// Example: ID 20305 gives 304 % 10 = 4; the chapter divides by 100 but the index takes
			// modulo 10.
			return (m_iLastChallegeMissionID - m_iSTART_CHALLENGE_MISSION_ID) % m_iCHALLENGE_DIV_COUNT;
		}
	}
	
	
	
	/// <summary>
	/// Polls server time every frame but compares only calendar dates, so the reset check runs once
	/// per day change rather than every frame.
	/// </summary>
	protected override void Update()
	{
		DateTime vPrevDateTime = m_vDateTime;
		m_vDateTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
		
		if (vPrevDateTime.Date != m_vDateTime.Date)
		{
			CheckMissionResetTime();
		}
	}
	
	/// <summary>
	/// Overwrites the remembered time. If the date given differs from the server's current date,
	/// the next Update runs a reset check; if it is the same date, that check is skipped.
	/// </summary>
	public void ResetTimeNOW(long lTick)
	{
		m_vDateTime = new DateTime(lTick);
	}
	
	/// <summary>
	/// Builds one table object with the type marker and a Values array of the flagged missions, and
	/// adds it to vDATA under "table" + iTable (e.g. "table3"). a_bUpdate is not cleared here.
	/// </summary>
	public virtual void SaveMISSIONs(JSONNode vDATA, int iTable)
	{
		JSONNode 	vJsonArray 	= JSON.Parse("[]");
		JSONNode 	vJsonNode 	= JSON.Parse("{}");
		
		IEnumerator key = m_dicMission.Keys.GetEnumerator();
		while (key.MoveNext())
		{
			TM_MissionType vMissionKey = (TM_MissionType)key.Current;
			List<TM_MissionBase> vList = m_dicMission[vMissionKey];
			for (int i = 0; i < vList.Count; i++)
			{
				if (vList[i] != null && vList[i].a_bUpdate)
				{
					JSONNode vTemp = vList[i].ToJSON();
					// The mission ID is written with each entry because LoadMISSIONs uses it to
					// fetch the chart data before rebuilding the mission.
					TM_JSONCtrl.Set(vTemp, m_strMissionIDKEY, vList[i].a_vMissionData.a_iID.ToString());
					vJsonArray.Add(vTemp);					
				}
			}
		}
		
		TM_JSONCtrl.Set(vJsonNode, m_strTableTypeKEY, ((byte)7).ToString());
		vJsonNode.Add(m_strValuesKEY, vJsonArray);
		
		vDATA.Add(m_strTablePrefix+iTable, vJsonNode);
	}
	
	/// <summary>
	/// Each element of vDATA must be one mission object carrying the mission ID key. Returns false
	/// only for null input. The existing dictionary is discarded even if no entry can be rebuilt.
	/// </summary>
	public virtual bool LoadMISSIONs(JSONNode vDATA)
	{
		if (vDATA == null) return false;
		
		m_dicMission.Clear();

		for (int i = 0; i < vDATA.Count; i++)
		{
			// An entry without an ID reads as 0 and is looked up as mission 0.
			int iMissionID 				= TM_JSONCtrl.GetINT(vDATA[i], m_strMissionIDKEY, 0);
			TM_MissionData 	vData		= TM_GlobalChartMGR.a_inst.GetData<TM_MissionData>(TM_ChartType.Mission, iMissionID);	
			TM_MissionBase vMission		= TM_MissionBase.CreateMission<TM_MissionBase>(vData);
			if (vMission != null)
			{
				// Condition objects are built from chart data first, then FromJSON applies the
				// saved state on top of them.
				vMission.SetConditionData(vData.a_vCondition);
				vMission.FromJSON(vDATA[i]);
				// A freshly loaded mission matches what was saved, so it is unflagged until
				// something changes it.
				vMission.a_bUpdate	= false;
				
				// Grouping uses the type from the chart data, not anything stored in the saved
				// entry.
				if (m_dicMission.ContainsKey(vMission.a_vMissionData.a_eMissionType))
				{
					m_dicMission[vMission.a_vMissionData.a_eMissionType].Add(vMission);
				}
				else
				{
					List<TM_MissionBase> vList = new List<TM_MissionBase>();
					vList.Add(vMission);
					m_dicMission.Add(vMission.a_vMissionData.a_eMissionType, vList);
				}
			}
		}
		
		// Recomputed after every load; this sorts the challenge list in place.
		m_iLastChallegeMissionID = GetLastChallengeMissionID();	

		return true;
	}
	
	/// <summary>
	/// Coroutine that fills only the mission types still absent. Daily to monthly get a random
	/// roll; loop to attend get every chart entry. The server update is sent once, and only if
	/// something was created.
	/// </summary>
	public IEnumerator CreateArchive()
	{
		bool bCreate = false;
		for (TM_MissionType i = TM_MissionType.daily; i <= TM_MissionType.monthly; ++i)
		{
			if (!m_dicMission.ContainsKey(i))
			{
				ResetMission(i);
				bCreate = true;
			}
		}

		for (TM_MissionType i = TM_MissionType.loop; i <= TM_MissionType.attend; ++i)
		{
			// Stage loop missions are created per stage and character by AddStageLoopMission
			// instead.
			if (i == TM_MissionType.advloop) continue;

			if (!m_dicMission.ContainsKey(i))
			{
				CreateMission(i);
				bCreate = true;
			}
		}
		
		if (bCreate)
		{
			yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));
		}
	}
	
	/// <summary>
	/// Adds one stage loop mission, picked by weighted chance from chart entries that have a first
	/// condition. It requires a stage record for iStageID. AddMission never reuses an existing
	/// advloop entry, so each call appends a new mission.
	/// </summary>
	public void AddStageLoopMission(int iCharIndex, int iStageID)
	{
		List<TM_MissionData> vData = null;
		if(TM_MissionData.a_dicMissionData.ContainsKey(TM_MissionType.advloop))
		{
			vData = TM_MissionData.a_dicMissionData[TM_MissionType.advloop];
		}
		
		if(vData == null) return;
		
		TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(iStageID);
		
		if (vStageDB == null || vStageDB.a_vStageData == null) return;
		
		List<TM_MissionData> vTempData = new List<TM_MissionData>();
		List<int> vRate = new List<int>();
		
		for (int i = 0; i < vData.Count; i++)
		{
			// vTempData and vRate are filled in step so the index returned by Pick maps back to
			// the matching chart entry.
			if (vData[i] == null || vData[i].a_vCondition.Count <= 0 || vData[i].a_vCondition[0] == null) { continue; }
				
			vTempData.Add(vData[i]);
			// Rates are truncated to int before weighting, so a rate of 2.9 weighs as 2.
			vRate.Add((int)vData[i].a_fRate);
		}

		int[] vRandom = TM_Util.Pick(TM_Util.ListToArray(vRate), 1);
		
		if(vRandom == null || vRandom.Length <= 0) return;
		
		TM_MissionBase vMission = AddMission(TM_MissionType.advloop, vTempData[vRandom[0]]);
		// Example: stage 40105, character 2 gives GUID 401052, the same value GetMission(eType,
		// iCharIndex, iStageID) searches for.
		vMission.a_lGUID = (long)m_iDIV_ADVLOOP_GUID_ID * iStageID + iCharIndex;
	}
	
	/// <summary>
	/// Rerolls the stage loop mission's definition but carries over its progress. Example: progress
	/// 7 with a new goal of 5 leaves it complete and unrewarded.
	/// </summary>
	public void ResetStageLoopMission(TM_MissionBase vMISSION)
	{
		// Read before the reroll, because Initialize replaces the progress condition.
		int iPrev = vMISSION.a_iProgressValue;
		
		ResetStageLoopMissionData(vMISSION);

		vMISSION.a_vProgressCondition.a_iProgressValue = iPrev;
		vMISSION.a_bRewarded = false;
		vMISSION.a_bComplete = vMISSION.a_iProgressValue >= vMISSION.a_vProgressCondition.a_vConditionData.a_iGoalCount ? true : false;
		
		// Started as a coroutine and not awaited, so the server push finishes after this method
		// returns.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));
	}
	
	/// <summary>
	/// Same weighted pick as AddStageLoopMission, but it reinitializes an existing mission in
	/// place. The GUID is saved and restored around Initialize so lookups by stage and character
	/// keep finding it.
	/// </summary>
	protected void ResetStageLoopMissionData(TM_MissionBase vMISSION)
	{
		List<TM_MissionData> vData = null;
		if (TM_MissionData.a_dicMissionData.ContainsKey(TM_MissionType.advloop))
		{
			vData = TM_MissionData.a_dicMissionData[TM_MissionType.advloop];
		}
		if (vData == null) { return; }
		
		int iStageID = vMISSION.a_iStageID;
		TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(iStageID);
		if (vStageDB == null || vStageDB.a_vStageData == null) { return; }
		
		List<TM_MissionData> vTempData = new List<TM_MissionData>();
		List<int> vRate = new List<int>();
		
		for (int i = 0; i < vData.Count; i++)
		{
			if (vData[i] == null || vData[i].a_vCondition.Count <= 0 || vData[i].a_vCondition[0] == null) { continue; }
			vTempData.Add(vData[i]);
			vRate.Add((int)vData[i].a_fRate);
		}

		int[] vRandom = TM_Util.Pick(TM_Util.ListToArray(vRate), 1);
		if (vRandom.Length <= 0) { return; }
		long lPrevGUID = vMISSION.a_lGUID;
		vMISSION.Initialize(vTempData[vRandom[0]]);
		vMISSION.SetConditionData(vTempData[vRandom[0]].a_vCondition);
		vMISSION.a_lGUID = lPrevGUID;
		vMISSION.a_bUpdate = true;
	}
	
	/// <summary>
	/// Discards and rerolls one of the daily, weekly or monthly sets. Forced entries come first,
	/// then daily's one-of pool, then a weighted pick for the remaining slots. Each new mission is
	/// stamped with the period start from ResetTicks.
	/// </summary>
	protected void ResetMission(TM_MissionType eType)
	{
		List<TM_MissionData> vData = null;
		if(TM_MissionData.a_dicMissionData.ContainsKey(eType))
		{
			vData = TM_MissionData.a_dicMissionData[eType];
		}
		
		if(vData == null) return;
		
		// Removal comes first, so AddMission finds no existing match and appends new entries.
		// GUIDs also restart from the base.
		m_dicMission.Remove(eType);
		
		List<TM_MissionData> vTempData = new List<TM_MissionData>();
		List<int> vRate = new List<int>();
		List<TM_MissionData> vCrashData = new List<TM_MissionData>();
		int iCreateMission = m_iMAX_MISSION;
		
		for (int i = 0; i < vData.Count; i++)
		{
			if(vData[i] == null) continue;

			if(vData[i].a_vCondition.Count <= 0) continue;

			TM_MissionConditionData vCondition = vData[i].a_vCondition[0];

			// Missions that count completions of other missions are always included for their
			// period, and each one takes a slot. Weekly accepts both daily and weekly completion
			// counters.
			if( (eType == TM_MissionType.daily && vCondition.a_eConditionType == TM_MissionConditionType.dailymission_complete) ||
				(eType == TM_MissionType.weekly && vCondition.a_eConditionType == TM_MissionConditionType.weeklymission_complete) ||
				(eType == TM_MissionType.weekly && vCondition.a_eConditionType == TM_MissionConditionType.dailymission_complete) ||
				(eType == TM_MissionType.monthly && vCondition.a_eConditionType == TM_MissionConditionType.weeklymission_complete) )
			{
				TM_MissionBase vMission = AddMission(eType, vData[i]);
				if (vMission != null)
				{
					vMission.a_lCreateTick = ResetTicks(eType);
				}
				iCreateMission--;
			}
			else
			if (eType == TM_MissionType.daily)
			{
				// Daily entries with stage type 0 go into a separate pool, from which exactly one
				// is drawn later.
				if (vData[i].a_btStageType == 0)
				{
					if (!vCrashData.Contains(vData[i]))
					{
						vCrashData.Add(vData[i]);
					}
				}
				else
				if (vData[i].a_iStageID < 40100)
				{
					// Daily stage entries with IDs below 40100 join the weighted pool with no
					// stage record check.
					vTempData.Add(vData[i]);
					vRate.Add((int)vData[i].a_fRate);
				}
				else
				if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB() != null)
				{
					// Higher daily stage IDs join only when a stage record exists and its result
					// is below TM_StageResult.Count.
					TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(vData[i].a_iStageID);
					if (vStageDB != null && vStageDB.a_eResult < TM_StageResult.Count)
					{
						vTempData.Add(vData[i]);
						vRate.Add((int)vData[i].a_fRate);
					}						
				}					
			}
			else
			{
				// For weekly and monthly, stage ID 0 always qualifies. Other stages qualify when
				// there is no record or when the record's result is below Count.
				if (vData[i].a_iStageID == 0)
				{
					vTempData.Add(vData[i]);
					vRate.Add((int)vData[i].a_fRate);
				}
				else
				if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB() != null)
				{
					TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(vData[i].a_iStageID);
					if (vStageDB == null || (vStageDB != null && vStageDB.a_eResult < TM_StageResult.Count))
					{
						vTempData.Add(vData[i]);
						vRate.Add((int)vData[i].a_fRate);
					}
				}
			}
		}
		
		if (eType == TM_MissionType.daily)
		{
			// Draws the daily pool entry and uses up one more slot.
			int iRand = TM_Util.Random(vCrashData.Count - 1);
			TM_MissionBase vMission = AddMission(eType, vCrashData[iRand]);
			if (vMission != null)
			{
				vMission.a_lCreateTick = ResetTicks(eType);
			}
			iCreateMission--;
		}
		
		// Example daily roll: 5 slots, minus 1 for a daily-completion mission, minus 1 for the
		// pool pick, leaves Pick choosing 3 weighted entries.
		int[] vRandom = TM_Util.Pick(TM_Util.ListToArray(vRate), iCreateMission);
		if (vRandom == null) return;
		
		for (int i = 0; i < vRandom.Length; i++)
		{
			TM_MissionData vTempMissionData = vTempData[vRandom[i]];
			if (vTempMissionData != null)
			{
				TM_MissionBase vMission = AddMission(eType, vTempMissionData);
				if (vMission != null)
				{
					vMission.a_lCreateTick = ResetTicks(eType);
				}
			}
		}		
	}
	
	/// <summary>
	/// False when no character DB exists or the ID is 40100 or higher. Otherwise true when the
	/// stage has no record or its result is below Count.
	/// </summary>
	private bool CheckClearStage(int iStageID)
	{
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB() == null) return false;
		if (iStageID >= 40100) { return false; }
		
		TM_StageDB vStageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(iStageID);
		if (vStageDB == null || (vStageDB != null && vStageDB.a_eResult < TM_StageResult.Count))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the start of the current period at midnight server date: today for daily and attend,
	/// Monday of this week for weekly, the 1st for monthly, and 0 for any other type.
	/// </summary>
	public long ResetTicks(TM_MissionType eType)
	{
		DateTime vDate = new DateTime(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Year,
																	TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Month,
		                                                               	TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Day);
		switch (eType)
		{
		case TM_MissionType.daily:
			return vDate.Ticks;
		case TM_MissionType.weekly:
			// DayOfWeek counts Sunday as 0, so (d + 6) % 7 is days since Monday. Example:
			// Wednesday (3) steps back 2 days; Sunday (0) steps back 6.
			return vDate.AddDays(-(((int)vDate.DayOfWeek + 6) % 7)).Ticks;
		case TM_MissionType.monthly:
			// Example: the 17th steps back 16 days to the 1st.
			return vDate.AddDays(1 - vDate.Day).Ticks;
		case TM_MissionType.attend:
			return vDate.Ticks;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Replaces the type's list with one mission for every non-null chart entry, with no random
	/// selection.
	/// </summary>
	protected void CreateMission(TM_MissionType eType)
	{
		List<TM_MissionData> vData = null;
		if(TM_MissionData.a_dicMissionData.ContainsKey(eType))
		{
			vData = TM_MissionData.a_dicMissionData[eType];
		}
		if(vData == null) return;
		
		m_dicMission.Remove(eType);
		
		for (int i = 0; i < vData.Count; i++)
		{
			TM_MissionData vTempMissionData = vData[i];
			if (vTempMissionData != null)
			{
				TM_MissionBase vMission = AddMission(eType, vTempMissionData);
				if (vMission != null)
				{
					if (eType == TM_MissionType.attend)
					{
						// Only the first attend day starts stamped with today and complete but
						// unrewarded. Every other day starts unstamped at tick 0, which
						// CheckMissionResetTime skips.
						if (vMission.a_vMissionData.a_iID == m_iATTEND_START_ID)
						{
							vMission.a_lCreateTick = ResetTicks(eType);
							vMission.a_bComplete = true;
							vMission.a_bRewarded = false;
						}
						else
						{
							vMission.a_lCreateTick = 0;
							vMission.a_bComplete = false;
							vMission.a_bRewarded = false;
						}
					}
				}
			}
		}		
	}
	
	
	
	/// <summary>
	/// Creates a mission and appends it to the type's list, assigning base-plus-position GUIDs for
	/// daily, weekly and monthly.
	/// </summary>
	protected TM_MissionBase AddMission(TM_MissionType eType, TM_MissionData vData)
	{
		TM_MissionBase vMission = GetMission(eType, vData.a_iID);
		// When a non-advloop mission with the same ID already exists, a new instance carrying the
		// old GUID is returned, but it is not put into the dictionary; the stored one stays.
		if (vMission != null && eType != TM_MissionType.advloop) 
		{
			long lPrevIndex = vMission.a_lGUID;
			
			vMission = TM_MissionBase.CreateMission<TM_MissionBase>(vData);
			if (vMission != null)
			{
				vMission.SetConditionData(vData.a_vCondition);
				vMission.a_bUpdate = true;
				vMission.a_lGUID = lPrevIndex;
			}
			
			return vMission;
		}
		
		vMission = TM_MissionBase.CreateMission<TM_MissionBase>(vData);
		if (vMission == null) { return null; }
		
		if (m_dicMission.ContainsKey(eType))
		{
			m_dicMission[eType].Add(vMission);
		}
		else
		{
			List<TM_MissionBase> vList = new List<TM_MissionBase>();
			vList.Add(vMission);
			m_dicMission.Add(eType, vList);
		}		

		vMission.SetConditionData(vData.a_vCondition);
		
		if (vData.a_eMissionType >= TM_MissionType.daily && vData.a_eMissionType <= TM_MissionType.monthly)
		{
			vMission.a_lGUID = m_iSTART_DAILY_GUID;
			if (eType == TM_MissionType.weekly) { vMission.a_lGUID = m_iSTART_WEEKLY_GUID; }
			if (eType == TM_MissionType.monthly) { vMission.a_lGUID = m_iSTART_MONTHLY_GUID; }
			// The count is taken after the append, so the third weekly mission gets 200 + 3 = 203.
			vMission.a_lGUID += m_dicMission[eType].Count;
		}
		
		vMission.a_bUpdate = true;
		
		return vMission;
	}
	
	/// <summary>
	/// Linear scan over every type; the first mission with the GUID wins.
	/// </summary>
	public TM_MissionBase GetMission(long lGUID)
	{
		IEnumerator vEnum = m_dicMission.Keys.GetEnumerator();
		while (vEnum.MoveNext())
		{
			TM_MissionType vKey = (TM_MissionType)vEnum.Current;
			List<TM_MissionBase> vList = m_dicMission[vKey];
			for (int i = 0; i < vList.Count; i++)
			{
				if (vList[i] != null && vList[i].a_lGUID == lGUID)
				{
					return vList[i];
				}
			}
		}
		
		return null;
	}
	
	public TM_MissionBase GetMission(TM_MissionType eType, int iMissionID)
	{
		if (m_dicMission.ContainsKey(eType))
		{
			List<TM_MissionBase> vList = m_dicMission[eType];
			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null && vMission.a_vMissionData.a_iID == iMissionID)
				{
					return vMission;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Rebuilds the stage and character GUID with the same 10 * stage + index formula used when the
	/// mission was created.
	/// </summary>
	public TM_MissionBase GetMission(TM_MissionType eType, int iCharIndex, int iStageID )
	{
		if (m_dicMission.ContainsKey(eType))
		{
			List<TM_MissionBase> vList = m_dicMission[eType];
			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null)
				{
					long lGUID = (long)m_iDIV_ADVLOOP_GUID_ID*iStageID + iCharIndex;
					if (vMission.a_lGUID == lGUID)
					{
						return vMission;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Finds the mission whose link points at iMissionID, i.e. the one chained after it, not the
	/// mission with that ID.
	/// </summary>
	public TM_MissionBase GetNextMission(TM_MissionType eType, int iMissionID)
	{
		if (m_dicMission.ContainsKey(eType))
		{
			List<TM_MissionBase> vList = m_dicMission[eType];
			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null && vMission.a_vMissionData.a_iLinkMission == iMissionID)
				{
					return vMission;
				}
			}
		}
		return null;
	}	
	
	/// <summary>
	/// Sorts the challenge list by ID in place. It returns the first unrewarded ID, or the highest
	/// ID when every one is rewarded, and 20001 when there is no challenge list.
	/// </summary>
	protected int GetLastChallengeMissionID()
	{
		if (m_dicMission.ContainsKey(TM_MissionType.challenge))
		{
			List<TM_MissionBase> vList = m_dicMission[TM_MissionType.challenge];

			vList.Sort(new Comparison<TM_MissionBase>(
					(TM_MissionBase l, TM_MissionBase r) => {return l.a_vMissionData.a_iID.CompareTo(r.a_vMissionData.a_iID);}));

			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null && !vMission.a_bRewarded)
				{
					return vMission.a_vMissionData.a_iID;
				}
				else
				if (vMission != null && i == vList.Count-1 && vMission.a_bRewarded)
				{
					// Reached only on the last element, so a fully rewarded chain stays on its
					// final mission instead of dropping back to the start.
					return vMission.a_vMissionData.a_iID;
				}
			}
		}
		
		return m_iSTART_CHALLENGE_MISSION_ID;
	}
	
	/// <summary>
	/// Counts rewarded missions of the type, leaving out the missions whose progress counts daily
	/// or weekly mission completions.
	/// </summary>
	public int GetCompleteMissionCount(TM_MissionType eType)
	{
		int iCount = 0;
		if(m_dicMission.ContainsKey(eType))
		{
			List<TM_MissionBase> vList = m_dicMission[eType];
			for(int i = 0 ; i < vList.Count ; ++i)
			{
				TM_MissionBase vMission = vList[i];
				if(vMission != null && vMission.a_vMissionData != null && vMission.a_bRewarded)
				{
					if(vMission.a_bRewarded && vMission.a_vProgressCondition != null &&
					   (vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.dailymission_complete ||
					 	vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.weeklymission_complete))
						{ continue; }
					iCount++;
				}
			}
		}
		
		return iCount;
	}
	
	public void AddMissionValue(List<TM_ItemBase> vITEMs, TM_StageType vStageType)
	{
		foreach (TM_ItemBase vITEM in vITEMs)
		{
			AddMissionValue(vITEM, vStageType);
		}
	}
	
	/// <summary>
	/// Each event is posted as its own pass. A weapon therefore counts toward both generic gear
	/// missions and weapon missions, and each pass carries the item grade for grade-range
	/// conditions.
	/// </summary>
	public void AddMissionValue(TM_ItemBase vItem)
	{
		if (vItem == null) { return; }
		if (vItem.a_vItemData == null) { return; }
		
		Dictionary<TM_MissionConditionType, int> vDic	= new Dictionary<TM_MissionConditionType, int>();
		vDic.Add(TM_MissionConditionType.earn_gear, 1);
		vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
		AddMissionValue(vDic);
		
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.weapon)					
		{
			vDic.Clear();
			vDic.Add(TM_MissionConditionType.earn_weapon, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.armor)						
		{
			vDic.Clear();
			vDic.Add(TM_MissionConditionType.earn_armor, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.sub_weapon)				
		{
			vDic.Clear();
			vDic.Add(TM_MissionConditionType.earn_subweapon, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.accessory)				
		{
			vDic.Clear();
			vDic.Add(TM_MissionConditionType.earn_accessory, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			AddMissionValue(vDic);
		}
	}
	
	/// <summary>
	/// Same as the item overload but adds the stage type to every pass. There is no null check on
	/// vItem or its data here.
	/// </summary>
	public void AddMissionValue(TM_ItemBase vItem, TM_StageType vStageType)
	{

		Dictionary<TM_MissionConditionType, int> vDic	= new Dictionary<TM_MissionConditionType, int>();
		
		vDic = new Dictionary<TM_MissionConditionType, int>();
		vDic.Add(TM_MissionConditionType.earn_gear, 1);
		vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
		vDic.Add(TM_MissionConditionType.stage_type, (int)vStageType);
		AddMissionValue(vDic);
		
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.weapon)					
		{
			vDic = new Dictionary<TM_MissionConditionType, int>();
			vDic.Add(TM_MissionConditionType.earn_weapon, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			vDic.Add(TM_MissionConditionType.stage_type, (int)vStageType);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.armor)						
		{
			vDic = new Dictionary<TM_MissionConditionType, int>();
			vDic.Add(TM_MissionConditionType.earn_armor, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			vDic.Add(TM_MissionConditionType.stage_type, (int)vStageType);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.sub_weapon)				
		{
			vDic = new Dictionary<TM_MissionConditionType, int>();
			vDic.Add(TM_MissionConditionType.earn_subweapon, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			vDic.Add(TM_MissionConditionType.stage_type, (int)vStageType);
			AddMissionValue(vDic);
		}
		if (vItem.a_vItemData.a_eTabType == TM_ItemTabType.accessory)				
		{
			vDic = new Dictionary<TM_MissionConditionType, int>();
			vDic.Add(TM_MissionConditionType.earn_accessory, 1);
			vDic.Add(TM_MissionConditionType.condition_itemgrade, (int)vItem.a_eGrade);
			vDic.Add(TM_MissionConditionType.stage_type, (int)vStageType);
			AddMissionValue(vDic);
		}
	}
	
	/// <summary>
	/// Single-condition event path. It only touches missions with at most one condition whose
	/// progress type matches eType, and skips stage loop missions. Progress lands in
	/// a_iVirtualValue until ProgressMission runs.
	/// </summary>
	public void AddMissionValue(TM_MissionConditionType eType, int iValue)
	{
		IEnumerator vEnum = m_dicMission.Keys.GetEnumerator();
		while (vEnum.MoveNext())
		{
			TM_MissionType vKey = (TM_MissionType)vEnum.Current;
			List<TM_MissionBase> vList = m_dicMission[vKey];
			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null)
				{
					// Looks up the linked mission in the challenge list. While that mission is not
					// both complete and rewarded, the mission is blocked, except a loop-type
					// mission whose data is not flagged loop.
					TM_MissionBase vChallengeMission = GetMission(TM_MissionType.challenge, vMission.a_vMissionData.a_iLinkMission);
						
					if (vChallengeMission != null)
					{
						if (!vChallengeMission.a_bComplete || !vChallengeMission.a_bRewarded)
						{
							if (vKey != TM_MissionType.loop || (vKey == TM_MissionType.loop && vMission.a_vMissionData.a_bLoop))
							{
								continue;
							}
						}
					}
					
					if (vMission.a_vCondition != null && vMission.a_vCondition.Count > 1) { continue; }
					if (vMission.a_vMissionData.a_eMissionType == TM_MissionType.advloop) { continue; }
					
					if (vMission.a_vProgressCondition != null && eType == vMission.a_vProgressCondition.a_vConditionData.a_eConditionType)
					{
						if (vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.arena_winstreak)
						{
							// Win streaks add 1 only when the reported streak exceeds progress
							// modulo the goal. Example: goal 5, progress 7 gives 2, and a streak
							// of 3 adds 1.
							if ((vMission.a_vProgressCondition.a_iProgressValue % vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount) < iValue)
							{
								vMission.a_vProgressCondition.a_iVirtualValue++;
							}
							continue;
						}
						
						if (vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.challenge_complete)
						{
							// Challenge completion is set, not added, and only when the reported
							// value equals the goal exactly.
							if (vMission.a_vProgressCondition.a_vConditionData.a_iGoalCount == iValue)
							{
								vMission.a_vProgressCondition.a_iVirtualValue = iValue;
							}
							
							continue;
						}
						
						vMission.a_vProgressCondition.a_iVirtualValue += iValue;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Multi-condition event path. Every condition of a mission must have a key in vDic and pass
	/// its check before the progress condition's value is added. A linked mission of the same type
	/// blocks non-loop missions until it is complete and rewarded.
	/// </summary>
	public void AddMissionValue(Dictionary<TM_MissionConditionType, int> vDic)
	{
		IEnumerator vEnum = m_dicMission.Keys.GetEnumerator();
		while (vEnum.MoveNext())
		{
			TM_MissionType vKey = (TM_MissionType)vEnum.Current;
			List<TM_MissionBase> vList = m_dicMission[vKey];
			for (int i = 0; i < vList.Count; i++)
			{
				TM_MissionBase vMission = vList[i];
				if (vMission != null)
				{
					TM_MissionBase vChallengeMission = GetMission(vKey, vMission.a_vMissionData.a_iLinkMission);
						
					if (vChallengeMission != null && vKey != TM_MissionType.loop)
					{
						if (!vChallengeMission.a_bComplete || !vChallengeMission.a_bRewarded)
						{
							continue;
						}
					}
					
					List<TM_MissionConditionBase> vListCondition = vMission.a_vCondition;
					bool bMatchProgress = true;
					
					for (int j = 0; j < vListCondition.Count; j++)
					{
						TM_MissionConditionBase vMissionCondition = vListCondition[j];
						if (vMissionCondition != null && vMissionCondition.a_vConditionData != null)
						{
							if (!vDic.ContainsKey(vMissionCondition.a_vConditionData.a_eConditionType))
							{
								bMatchProgress = false;
								break;
							}
							
							// Gear level-up missions match only when they have at least one other
							// condition alongside it.
							if (vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.gear_levelup)
							if (vListCondition.Count < 2)	
							{
								bMatchProgress = false;
								break;
							}

							if (vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.adv_complete)
							if (vMission.a_vMissionData.a_eMissionType == TM_MissionType.advloop)
							{
								// Stage loop completion counts only for the mission whose GUID
								// matches the current stage and slot index, so another stage's
								// loop mission is not advanced.
								long lHASH = (long)m_iDIV_ADVLOOP_GUID_ID*TM_ResMGR.a_inst.a_iCurrentStageID + TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex;				
								if (vMission.a_lGUID != lHASH)
								{
									bMatchProgress = false;
									break;
								}
							}
							
							int iValue = vDic[vMissionCondition.a_vConditionData.a_eConditionType];
							// The progress condition itself is never checked against its goal.
							// Other conditions pass directly when the value equals their goal, and
							// otherwise go to the per-type checks below.
							if (vMissionCondition != vMission.a_vProgressCondition && iValue != vMissionCondition.a_vConditionData.a_iGoalCount)
							{
								if (vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.condition_itemgrade)
								{
									if (iValue != vMissionCondition.a_vConditionData.a_iGoalCount)
									{
										// Item grade goals encode a range as tens and units.
										// Example: goal 35 accepts grades 3 to 5. A goal below 10
										// has a start of 0 and never matches.
										int iStart 	= vMissionCondition.a_vConditionData.a_iGoalCount/10;
										int iEnd 	= vMissionCondition.a_vConditionData.a_iGoalCount%10;
										
										if (iStart <= 0 || iValue < iStart || iValue > iEnd)
										{
											bMatchProgress = false;
											break;
										}
									}
								}
								else
								if (vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.weapon_lv  ||
									vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.armor_lv   ||
									vMissionCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.accessory_lv)
								{
									// Level conditions pass at or above the goal.
									if (iValue < vMissionCondition.a_vConditionData.a_iGoalCount)
									{
										bMatchProgress = false;
										break;
									}
								}
								else
								{
									// Any other non-progress condition must equal its goal
									// exactly.
									bMatchProgress = false;
									break;							
								}
								
							}
						}
						else
						{
							// A null condition or null condition data fails the whole mission.
							bMatchProgress = false;
							break;
						}
					}
					
					if (bMatchProgress)
					if (vMission.a_vProgressCondition != null && 
									vMission.a_vProgressCondition.a_vConditionData != null &&
									vDic.ContainsKey(vMission.a_vProgressCondition.a_vConditionData.a_eConditionType))
					{
						if (vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.earn_star ||
							vMission.a_vProgressCondition.a_vConditionData.a_eConditionType == TM_MissionConditionType.char_levelup)
						{
							// Star and level values are treated as running totals, so only the
							// gain over current progress is added. Example: progress 3 and a
							// reported 5 add 2; a reported 2 adds 0.
							int iPrev = vDic[vMission.a_vProgressCondition.a_vConditionData.a_eConditionType]-vMission.a_vProgressCondition.a_iProgressValue;
							vMission.a_vProgressCondition.a_iVirtualValue += (iPrev > 0 ? iPrev : 0);
						}
						else
						{
							vMission.a_vProgressCondition.a_iVirtualValue += vDic[vMission.a_vProgressCondition.a_vConditionData.a_eConditionType];
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Commits pending event values: it adds them to progress, flags the mission for saving, then
	/// marks completion. Attend missions are skipped here. It ends by refreshing the archive flag.
	/// </summary>
	public void ProgressMission()
	{
		IEnumerator vEnum = m_dicMission.Keys.GetEnumerator();
		while(vEnum.MoveNext())
		{
			TM_MissionType vKey = (TM_MissionType)vEnum.Current;
			
			if (vKey == TM_MissionType.attend) { continue; }
			
			List<TM_MissionBase> vList = m_dicMission[vKey];
			for(int i = 0 ; i < vList.Count ; ++i)
			{
				TM_MissionBase vMission = vList[i];
				if(vMission != null)
				{					
					TM_MissionConditionBase cond = vMission.a_vProgressCondition;
					if(cond != null && cond.a_vConditionData != null)
					{
						// Only missions that received events since the last call are touched and
						// flagged for saving.
						if (cond.a_iVirtualValue > 0)
						{
							vMission.a_bUpdate = true;
							cond.a_iProgressValue += cond.a_iVirtualValue;
							cond.a_iVirtualValue = 0;			
							
							if (cond.a_iProgressValue >= cond.a_vConditionData.a_iGoalCount)
							{
								vMission.a_bComplete = true;
								// Clamps progress to the goal for daily to monthly types and types
								// ordered after challenge. Types ordered after monthly up to
								// challenge keep their overshoot.
								if (vMission.a_vMissionData.a_eMissionType <= TM_MissionType.monthly ||
									vMission.a_vMissionData.a_eMissionType > TM_MissionType.challenge)
								{
									cond.a_iProgressValue = cond.a_vConditionData.a_iGoalCount;
								}
							}
						}
					}
				}
			}
		}
		
		CheckCompleteArchive();
	}
	
	/// <summary>
	/// Rerolls each of daily, weekly and monthly when any of its missions is due. Attend handles
	/// its own state inside the check, so its result is not used.
	/// </summary>
	protected void CheckMissionResetTime()
	{
		for (TM_MissionType i = TM_MissionType.daily; i <= TM_MissionType.monthly; ++i)
		{
			if (CheckMissionResetTime(i))
			{
				ResetMission(i);
			}
		}
		
		CheckMissionResetTime(TM_MissionType.attend);
	}
	
	/// <summary>
	/// Returns true on the first stamped mission found due. Unstamped missions (tick 0) are
	/// ignored. For attend this also changes the missions themselves.
	/// </summary>
	public bool CheckMissionResetTime(TM_MissionType eType)
	{
		if (m_dicMission.ContainsKey(eType))
		{
			List<TM_MissionBase> vList = m_dicMission[eType];
		
			for(int i = 0 ; i < vList.Count ; ++i)
			{
				TM_MissionBase vMission = vList[i];
				if(vMission != null)
				{
					if (vMission.a_lCreateTick > 0)
					{
						DateTime vMissionDate = new DateTime(vMission.a_lCreateTick);
						// Elapsed time from the period start. Daily tick is midnight, so a day
						// passes at the next midnight; weekly tick is Monday, so a week passes at
						// the next Monday.
						TimeSpan vTimeSpan = m_vDateTime-vMissionDate;

						if (eType == TM_MissionType.daily &&
							vTimeSpan.TotalDays >= m_fResetDay)
						{
							return true;
						}
						if (eType == TM_MissionType.weekly &&
							vTimeSpan.TotalDays >= m_fResetWeek)
						{
							return true;
						}
						if (eType == TM_MissionType.monthly)
						{
							// Calendar check rather than 28 days. A December mission resets in
							// January because the year comparison catches it.
							if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Month > vMissionDate.Month || 
								TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Year > vMissionDate.Year)
							{
								return true;
							}
						}
						if (eType == TM_MissionType.attend)
						{
							if (vTimeSpan.TotalDays >= m_fResetDay)
							{
								// After the final day is rewarded, the whole attend set is rebuilt
								// from the start ID. The method returns immediately after, since
								// the list being scanned has been replaced.
								if (vMission.a_vMissionData.a_iID == m_iATTEND_END_ID && vMission.a_bRewarded)
								{
									m_dicMission.Remove(TM_MissionType.attend);
									CreateMission(TM_MissionType.attend);
									return true;
								}
								else
								if (!vMission.a_bComplete)
								{
									// A stamped attend day that is a day or more old and still
									// incomplete becomes claimable and is flagged for saving.
									vMission.a_bComplete = true;
									vMission.a_bUpdate = true;
									return true;
								}
							}
						}
					}
				}
			}	
		}
		
		return false;
	}
	
	
	
	/* 미션 업적 체크 */
	public void CheckCompleteArchive()
	{
		// All work is done in SetCompleteArchive; this public entry point only forwards to it.
		SetCompleteArchive();
	}
	
	/// <summary>
	/// Sets the account flag true as soon as any type has a claimable mission; it is set false only
	/// after every type is checked.
	/// </summary>
	protected void SetCompleteArchive()
	{
		IEnumerator vEnum = m_dicMission.Keys.GetEnumerator();
		while(vEnum.MoveNext())
		{
			TM_MissionType vKey = (TM_MissionType)vEnum.Current;
			
			if (IsCompleteArchive(vKey))
			{
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_bMissionArchive = true;
				return;
			}
		}
		
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_bMissionArchive = false;
	}
	
	/// <summary>
	/// True when the type has a complete, unrewarded mission that no link, chapter or class
	/// condition blocks. Only challenge and types ordered before it are considered.
	/// </summary>
	public bool IsCompleteArchive(TM_MissionType eType)
	{
		if (eType >= TM_MissionType.challenge && eType != TM_MissionType.challenge) { return false; }
		
		if (m_dicMission == null) return false;
		if (!m_dicMission.ContainsKey(eType)) { return false; }

		List<TM_MissionBase> vList = m_dicMission[eType];
		for (int i = 0; i < vList.Count; i++)	
		{
			TM_MissionBase vMission = vList[i];
			if (vMission != null)
			{
				if (vMission.a_bComplete && !vMission.a_bRewarded)
				{
					bool bChallengeComplete = false;
					
					// An existing linked mission of the same type that is not both complete and
					// rewarded blocks the claim.
					if (vMission.a_vMissionData.a_iLinkMission > 0)
					{
						TM_MissionBase vChallengeMission = GetMission(eType, vMission.a_vMissionData.a_iLinkMission);	
						
						if (vChallengeMission != null && (!vChallengeMission.a_bComplete || !vChallengeMission.a_bRewarded))
						{
							bChallengeComplete = true;
						}
					}
					
					// The chapter of the final cleared stage is used, with chapter 1 assumed when
					// nothing is cleared.
					TM_StageDB vLastClearStage = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetFinalClearStageDB();
					
					List<TM_MissionConditionBase> vListCondition = vMission.a_vCondition;
					for (int j = 0; j < vListCondition.Count; j++)
					{
						// A chapter condition blocks when its goal is above the player's chapter.
						// Example: goal 3 blocks at chapter 2.
						if((vLastClearStage != null ? vLastClearStage.a_vStageData.a_iChapter : 1) < vListCondition[j].a_vConditionData.a_iGoalCount)
						{
							if (vListCondition[j].a_vConditionData.a_eConditionType == TM_MissionConditionType.condition_chapter)
							{
								bChallengeComplete = true;
							}
						}
						
						// Class goals are one-based against the zero-based slot index. Example:
						// goal 2 requires slot index 1.
						if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex != vListCondition[j].a_vConditionData.a_iGoalCount-1)
						{
							if (vListCondition[j].a_vConditionData.a_eConditionType == TM_MissionConditionType.condition_class)
							{
								bChallengeComplete = true;
							}
						}
					}
					
					if (bChallengeComplete)
					{
						continue;
					}
					
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Requires an attend list to exist, because the indexer throws KeyNotFoundException when the
	/// key is absent.
	/// </summary>
	public bool CheckAttendReward()
	{
		List<TM_MissionBase> vList = m_dicMission[TM_MissionType.attend];
		for(int i = 0 ; i < vList.Count ; ++i)
		{
			TM_MissionBase vMission = vList[i];
			if(vMission != null)
			{
				if(vMission.a_bComplete && !vMission.a_bRewarded)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns null for a missing or empty list. Otherwise it returns the stored list itself, not a
	/// copy.
	/// </summary>
	public List<TM_MissionBase> GetMissionBase(TM_MissionType eType)
	{
		if(m_dicMission == null) return null;
		if(!m_dicMission.ContainsKey(eType)) return null;
		if(m_dicMission[eType].Count <= 0) return null;
		
		return m_dicMission[eType];
	}
	
	/// <summary>
	/// Same formula as a_iChallengeChapter, applied to any ID.
	/// </summary>
	public int GetChallengeChapter(int iMissionID)
	{
		return (iMissionID - m_iSTART_CHALLENGE_MISSION_ID) / m_iCHAPTER_DIV_COUNT;
	}
	
	/// <summary>
	/// Same formula as a_iChallengeIndex, applied to any ID.
	/// </summary>
	public int GetChallengeIndex(int iMissionID)
	{
		return (iMissionID - m_iSTART_CHALLENGE_MISSION_ID) % m_iCHALLENGE_DIV_COUNT;
	}

}
