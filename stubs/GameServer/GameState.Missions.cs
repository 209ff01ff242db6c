// Stand-in for the game's server (not the real server): an account's running buffs, each with its end, and the
// coupons it has taken; the running events (hot times) with their ends, started by the clock from a table.
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class Account
	{
		public Dictionary<int, DateTime>	m_dicBuffs	= new Dictionary<int, DateTime>();	// TM_BuffType -> its end
		public HashSet<string>				m_vCoupons	= new HashSet<string>();			// the coupons it has taken
	}

	// An event: TM_EventType, its targets (1 stages/daily dungeon, 2 subjugation/territory, 4 battlefield/plunder), its rate in %
	public class HotTime
	{
		public int			m_iID;
		public byte			m_btType;
		public byte			m_btTarget;
		public int			m_iValue;
		public DateTime		m_dtEnd;
	}

	public partial class GameState
	{
		public readonly List<HotTime>	m_vHotTimes	= new List<HotTime>();
		public event Action<HotTime>	a_onHotTime;	// the towns are told of an event that starts

		public void StartHotTime(HotTime v)
		{
			lock (this) m_vHotTimes.Add(v);
			a_onHotTime?.Invoke(v);
		}

		// the clock: each event of the table (server.json "HotTimes": ID, Type, Target, Value, a daily "Start" hour:minute and
		// its "Minutes") due at the time starts for the rest of its minutes, unless one of its ID runs; the ended go
		public void HotTimeClock(JSONNode vTable, DateTime dtNow)
		{
			List<HotTime> vDue = new List<HotTime>();
			lock (this)
			{
				m_vHotTimes.RemoveAll(v => v.m_dtEnd <= dtNow);
				foreach (JSONNode v in vTable.Childs)
				{
					DateTime dtStart = dtNow.Date + TimeSpan.Parse(v["Start"]), dtEnd = dtStart.AddMinutes(v["Minutes"].AsInt);
					if (dtStart <= dtNow && dtNow < dtEnd && !m_vHotTimes.Any(h => h.m_iID == v["ID"].AsInt))
						vDue.Add(new HotTime { m_iID = v["ID"].AsInt, m_btType = (byte)v["Type"].AsInt, m_btTarget = (byte)v["Target"].AsInt, m_iValue = v["Value"].AsInt, m_dtEnd = dtEnd });
				}
			}
			foreach (HotTime v in vDue) StartHotTime(v);
		}

		// the rate in % of the running event of the type whose targets hold the stage's type (as TM_EventDB.IsEvent counts it)
		public int HotTimeRate(TM_EventType eType, int iStageType)
		{
			int[] vTargets = { 1, 2, 4, 1, 0, 0, 0, 2, 4 };
			lock (this)
				return m_vHotTimes.FirstOrDefault(v => v.m_dtEnd > DateTime.Now && v.m_btType == (byte)eType && iStageType < vTargets.Length && (v.m_btTarget & vTargets[iStageType]) > 0)?.m_iValue ?? 0;
		}
	}
}
