/*
 * Keeps the active events in a dictionary keyed by event id, and an id that is not present means
 * no event. InitEventData replaces the whole set, and RecvEventData adds, updates or removes one
 * entry. Every frame, Update ages each event by unscaled time and drops an event once its elapsed
 * time passes its duration. Update also tops up timed account resources whose charge interval has
 * passed. The two GetEventContents overloads read the same dictionary to build localized text with
 * one item per line. One lists boost multipliers for a stage type, and the other lists the stage
 * categories that have any event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class TM_EventMGR : TM_Manager
{
	private static TM_SingletonOBJ<TM_EventMGR> m_vInstance = new TM_SingletonOBJ<TM_EventMGR>();
	public static TM_EventMGR a_inst { get { return m_vInstance.a_inst; } }


	/// <summary>
	/// Exposed through a_fGoldDebuffTime, and nothing in this class changes it.
	/// </summary>
	protected float m_fGoldDebuffTime = 0;

	// dictionary 에 이벤트 정보가 없으면 이벤트 존재 x
	private Dictionary<int, TM_EventDB> m_dicEvent = new Dictionary<int, TM_EventDB>();
	public Dictionary<int, TM_EventDB> a_dicEvent { get { return m_dicEvent; } }

	public float a_fGoldDebuffTime { get { return m_fGoldDebuffTime; } set { m_fGoldDebuffTime = value; } }

	protected const string m_strSquareHotTimeFMT	= "{0}\n";
	protected const string m_strHotTimeFMT			= "{0} {1}\n";
	protected override void Update()
	{
		CheckEventTime();
		UpdateChargeResource();
		UpdateGoldDebuffTime();
	}

	/// <summary>
	/// Timers use unscaled delta time, so a time scale change does not slow expiry. Removing an
	/// entry invalidates the foreach enumerator, so the loop breaks right after it. As a result at
	/// most one event expires per frame, and any others expire on later frames. With a duration of
	/// 60, the event is removed on the first frame its timer goes past 60 s.
	/// </summary>
	protected void CheckEventTime()
	{
		foreach (int key in m_dicEvent.Keys)
		{
			m_dicEvent[key].a_fTimer += Time.unscaledDeltaTime;
			TimeSpan second = TimeSpan.FromSeconds(m_dicEvent[key].a_fTimer);
			if (m_dicEvent[key].a_lRemainSecEnd < second.TotalSeconds)
			{
				m_dicEvent.Remove(key);
				break;
			}
		}
	}

	/// <summary>
	/// Walks the contiguous enum range from adv_point to Territory_key. It stops at the first type
	/// with no resource data and skips types with no maximum or no charge time.
	/// </summary>
	private void UpdateChargeResource()
	{
		// 어드밴스드 포인트 체크
		for (TM_ResourceType type = TM_ResourceType.adv_point; type <= TM_ResourceType.Territory_key; type++)
		{
			TM_ResourceData resData = TM_ResourceData.GetData(type);
			if (resData == null)
				break;
			
			int maxCount = resData.a_iCountMAX;
			int maxTime = resData.a_iChargeTime;
			if (maxCount <= 0 || maxTime <= 0)
				continue;

			int value = (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(type);
			if (maxCount > value)
			{
				// Gives whole minutes since the last charge, with the fraction truncated. With a
				// charge time of 30 and a last charge 31.5 minutes ago, this is 31, and
				// ChargeResource runs. Resources already at or above their maximum are never
				// charged here.
				int adv_point_time = (int)(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResourceChargeTime(type)).TotalMinutes;
				if (maxTime <= adv_point_time)
				{
					TM_GlobalChartMGR.a_inst.a_vAccountCtrl.ChargeResource(type);
				}
			}
		}
	}

	private void UpdateGoldDebuffTime()
	{
	}

	private void DoUpdateBuffUI()
	{
	}
	
	/// <summary>
	/// Combat stages (mission, subjugate, battlefield) collect the gold, exp, item and grade-rate
	/// boosts, while daily, territory and plunder collect only the advance-stone boost. Lines are
	/// then appended in a fixed order: gold, exp, item, grade, advance point. Several events of the
	/// same type still produce one line.
	/// </summary>
	public string GetEventContents(TM_StageType eStageType, bool bStageUI = false)
	{
		bool bIsAdvancePointEvent		= false;
		bool bIsItemGradeRateEvent		= false;
		bool bIsGoldBoostEvent			= false;
		bool bIsItemBoostEvent			= false;
		bool bIsExpBoostEvent			= false;

		foreach (int key in m_dicEvent.Keys)
		{
			if (!m_dicEvent[key].IsEvent(eStageType))
				continue;
			
			switch (eStageType)
			{
			case TM_StageType.mission:
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
				switch (m_dicEvent[key].a_eType)
				{
				case TM_EventType.hottime_itemgraderate:	bIsItemGradeRateEvent = true; break;
				case TM_EventType.hottime_goldboost:		bIsGoldBoostEvent = true; break;
				case TM_EventType.hottime_expboost:			bIsExpBoostEvent = true; break;
				case TM_EventType.hottime_itemboost:		bIsItemBoostEvent = true; break;
				}
				break;

			case TM_StageType.daily:
			case TM_StageType.territory:
			case TM_StageType.plunder:
				switch (m_dicEvent[key].a_eType)
				{
				case TM_EventType.hottime_advancestone:		bIsAdvancePointEvent = true; break;
				}
				break;
			}
		}

		StringBuilder strBuilderHotTime = new StringBuilder();
		if (bIsGoldBoostEvent)
		{
			strBuilderHotTime.AppendFormat(m_strHotTimeFMT, Localization.Get("text_key_ui_gold"), GetEventPickRateText(TM_EventType.hottime_goldboost));
		}
		if (bIsExpBoostEvent)
		{
			strBuilderHotTime.AppendFormat(m_strHotTimeFMT, Localization.Get("text_key_ui_exp"), GetEventPickRateText(TM_EventType.hottime_expboost));
		}
		if (bIsItemBoostEvent)
		{
			strBuilderHotTime.AppendFormat(m_strHotTimeFMT, Localization.Get("text_key_ui_item"), GetEventPickRateText(TM_EventType.hottime_itemboost));
		}
		if (bIsItemGradeRateEvent)
		{
			// Outside the stage UI, a_iDropGradeMAX both picks the rating colour and indexes the
			// eight rarity keys, so it must lie in 0–7.
			if (!bStageUI)
			{
				TM_StageDB stageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
				if(stageDB != null && stageDB.a_vStageData != null)
				{
					string[] strKey = {"text_key_rarity1", "text_key_rarity2", "text_key_rarity3", "text_key_rarity4", "text_key_rarity5", "text_key_rarity6", "text_key_rarity7", "text_key_rarity8"};
					strBuilderHotTime.AppendFormat("[{0}]{1}[-] {2}{3}\n", 
						TM_ResMGR.GetRatingColorHex( (TM_ItemGradeType)stageDB.a_vStageData.a_iDropGradeMAX),
						Localization.Get(strKey[stageDB.a_vStageData.a_iDropGradeMAX]),
						Localization.Get("text_key_ui_prob"), GetEventPickRateText(TM_EventType.hottime_itemgraderate));
				}
			}
			else
			{
				strBuilderHotTime.AppendFormat(m_strHotTimeFMT, Localization.Get("text_key_ui_max_grade_earn_prob"), GetEventPickRateText(TM_EventType.hottime_itemgraderate));
			}
		}
		if (bIsAdvancePointEvent)
		{
			strBuilderHotTime.AppendFormat(m_strHotTimeFMT, Localization.Get("text_key_ui_resource_halcon"), GetEventPickRateText(TM_EventType.hottime_advancestone));
		}

		// Drops the final newline so the text ends on its last item. An empty string means no
		// matching event.
		return strBuilderHotTime.ToString().TrimEnd('\n');		
	}

	// 동네 메시지 전용
	public string GetEventContents()
	{
		// Event type codes 101–104 count toward mission, subjugate and battlefield. Codes of 110
		// and above count toward territory, plunder and daily. Any other code is ignored here.
		// Each category label appears at most once, in the fixed order below.
		bool bIsDailyEvent				= false;
		bool bIsTerritoryEvent			= false;
		bool bIsPlunderEvent			= false;
		bool bIsBattlefieldEvent		= false;
		bool bIsSubjugateEvent			= false;
		bool bIsMissionEvent			= false;

		foreach (int key in m_dicEvent.Keys)
		{
			if(101 <= (int)m_dicEvent[key].a_eType && (int)m_dicEvent[key].a_eType <= 104)
			{
				if(m_dicEvent[key].IsEvent(TM_StageType.mission))
					bIsMissionEvent = true;

				if(m_dicEvent[key].IsEvent(TM_StageType.subjugate))
					bIsSubjugateEvent = true;

				if(m_dicEvent[key].IsEvent(TM_StageType.battlefield))
					bIsBattlefieldEvent = true;
			}

			if((int)m_dicEvent[key].a_eType >= 110)
			{
				if (m_dicEvent[key].IsEvent(TM_StageType.territory))
					bIsTerritoryEvent = true;

				if (m_dicEvent[key].IsEvent(TM_StageType.plunder))
					bIsPlunderEvent = true;

				if (m_dicEvent[key].IsEvent(TM_StageType.daily))
					bIsDailyEvent = true;
			}			
		}

		StringBuilder strBuilderSquareEvent = new StringBuilder();
		if (bIsMissionEvent)	strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_stage"));
		if (bIsSubjugateEvent)	strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_playlist_trialofvalor"));
		if (bIsBattlefieldEvent) strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_playlist_battlefield"));
		if (bIsDailyEvent)		strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_dayli_dungeon"));
		if (bIsTerritoryEvent)	strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_guild_territory"));
		if (bIsPlunderEvent)	strBuilderSquareEvent.AppendFormat(m_strSquareHotTimeFMT, Localization.Get("text_key_ui_guild_plunder"));

		return strBuilderSquareEvent.ToString().TrimEnd('\n');
	}

	/// <summary>
	/// Uses the first event of the given type that the dictionary enumerates. The value is stored
	/// in percent and is shown as a multiplier, so 50 becomes 0.5 and then "X1.5". A value of zero
	/// or less returns null, and the format calls above then leave that part of the line empty.
	/// </summary>
	protected string GetEventPickRateText(TM_EventType eEventType)
	{
		float value = 0;
		foreach (int key in m_dicEvent.Keys)
		{
			if (m_dicEvent[key].a_eType == eEventType)
			{
				value = m_dicEvent[key].a_iValue / 100.0f;
				break;
			}
		}

		string strEventValue = null;
		if (value > 0)
			strEventValue = string.Format("X{0}", value + 1.0f);

		return strEventValue;
	}

	/// <summary>
	/// When enabled, the event is added or updated in place, and the timer restarts at 0 so the new
	/// duration counts from now. When disabled, the id is removed, which does nothing if it is
	/// absent.
	/// </summary>
	public void RecvEventData(int iID, byte btType, byte btTarget, int iValue, bool bEnable, double dDuration)
	{
		if (bEnable)
		{
			TM_EventDB eventdb;
			if (!m_dicEvent.TryGetValue(iID, out eventdb))
			{
				TM_EventDB temp = new TM_EventDB(iID, (TM_EventType)btType, btTarget, iValue, dDuration);
				m_dicEvent.Add(iID, temp);
			}
			else
			{
				eventdb.a_fTimer = 0;
				eventdb.a_eType = (TM_EventType)btType;
				eventdb.a_btTarget = btTarget;
				eventdb.a_iValue = iValue;
				eventdb.a_lRemainSecEnd = (long)dDuration;
			}
		}
		else
		{
			m_dicEvent.Remove(iID);
		}
	}

	/// <summary>
	/// Treats the five lists as parallel, with their length taken from iID. A repeated id makes
	/// Dictionary.Add throw, and a shorter list throws on indexing.
	/// </summary>
	public void InitEventData(List<int> iID, List<byte> btType, List<byte> btTarget, List<int> iValue, List<double> dDuration)
	{
		m_dicEvent.Clear();

		for (int i = 0; i < iID.Count; i++)
		{
			TM_EventDB temp = new TM_EventDB(iID[i], (TM_EventType)btType[i], btTarget[i], iValue[i], dDuration[i]);
			m_dicEvent.Add(iID[i], temp);
		}
	}

	/// <summary>
	/// Returns the first event of that type in enumeration order, or null if there is none.
	/// </summary>
	public TM_EventDB GetEventData(TM_EventType type)
	{
		foreach (int key in m_dicEvent.Keys)
		{
			if (m_dicEvent[key].a_eType == type)
				return m_dicEvent[key];
		}

		return null;
	}
}
