// Stand-in for the game's server (not the real server): mission rewards, with the next attendance day, taken
// from the shipped mission chart and the account's kept missions.
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int	m_iAttendStartID	= 50001;	// TM_MissionMGR.m_iATTEND_START_ID / m_iATTEND_END_ID
		const int	m_iAttendEndID		= 50028;
		const int	m_iNotRewardable	= -3;		// an unknown, unfinished or already rewarded mission

		// TM_MissionRewardType -> TM_ResourceType (gold, cash, advpoint, potion, suppress, item, halcon, exp/gold/item boost, fame, random halcon, key)
		static readonly int[] m_vRewardResources = { 1, 2, 301, 401, 204, 0, 0, 202, 201, 203, 4, 0, 501 };

		void AddMissionsAPIs()
		{
			m_dicAPIs.Add("tm_mission_getreward", MissionGetReward);
			m_dicAPIs.Add("tm_delete_account", DeleteAccount);
		}

		// v1 game DB, v2 device id, v3 account number, v4 client ticks, v5 mission GUID, v6 character number:
		// a finished, unrewarded mission gives its chart reward; an attendance day stamps the next day from today
		JSONNode MissionGetReward(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);

			if (!vAcc.m_dicMISSIONs.TryGetValue(c.L(5), out Row vMission) || vMission.L("Complete") != 1 || vMission.L("Rewarded") != 0)
				return Result(m_iNotRewardable);

			int iMissionID = (int)vMission.L("Mission ID");
			JSONNode vData = ChartRow("TM_MISSION_CHART", iMissionID);
			if (vData == null)
				return Result(m_iNotRewardable);

			int iRewardType = vData["btRewardType"].AsInt;
			int iResource = iRewardType < m_vRewardResources.Length ? m_vRewardResources[iRewardType] : 0;
			if (iResource > 0)
			{
				vAcc.m_dicResources.TryGetValue(iResource, out long lCount);
				vAcc.m_dicResources[iResource] = lCount + vData["iRewardValue"].AsLong;
			}
			vMission["Rewarded"] = "1";

			// the next day is the attendance mission linked to this one
			List<Row> vMissions = new List<Row> { vMission };
			JSONNode vNextData = s_dicCharts["TM_MISSION_CHART"].Values.FirstOrDefault(v => v["iLinkMission"].AsInt == iMissionID);
			Row vNext = vNextData == null ? null : vAcc.m_dicMISSIONs.Values.FirstOrDefault(v => v.L("Mission ID") == vNextData["iID"].AsInt);
			if (iMissionID >= m_iAttendStartID && iMissionID <= m_iAttendEndID && vNext != null)
			{
				vNext["CreateTick"] = Text(new DateTime(c.L(4)).Date.Ticks);
				vMissions.Add(vNext);
			}
			return Answer(0, One(R("Result", 0)), Resources(vAcc), vMissions, new Row[0], new Row[0]);
		}

		// v1 account number: the account goes, with its nick name (-2: no such account)
		JSONNode DeleteAccount(Call c)
		{
			return Result(m_vState.m_dicAccounts.Remove(c.L(1)) ? 0 : -2);
		}
	}
}
