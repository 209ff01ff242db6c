// Stand-in for the game's server (not the real server): the guild messages of the socket server. A CS_GUILD_REQ (a
// member joined, left, was sent away, a grade or a guild skill changed) goes as CS_GUILD_ACK to the guild's
// CHAT_GUILD group, and to the target's chat channel session when the target is not in that group (a new member).
// The guild war state (CS_TERRITORY_ACK) goes to a chat channel session as it logs in, and to every one as the clock changes
// it (the war's hours of a table); at the war's end the state with its
// end mark goes to every chat channel session, and to each member of a guild with points its guild's rank in each of those
// territories (CS_TERRITORYREWARD_ACK); the week's points start anew. A plunder map's game rooms with the same plundered
// guild share a group, the attack on team 1 and the defence on team 0 as their paid entries chose; the entry moves the
// game room to its plunder group again (CS_CHANGEGROUP_ACK), so that the stage logs in there; its object destroyed
// (CS_TERRITORYEND_REQ), the end goes to the group (CS_TERRITORYEND_ACK).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using M4NetCommon;
using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameSocket
	{
		// the guild: the group of the sender's guild session, or the guild a new member names (sent on its chat channel)
		void Guild(Conn c, CS_GUILD_REQ r)
		{
			int iGuild = c.m_eType == GROUP_TYPE.CHAT_GUILD ? c.m_iGroupID : r.iValue;
			List<Conn> vTo = Members(GROUP_TYPE.CHAT_GUILD, iGuild);
			if (!vTo.Any(m => m.m_lUserID == r.lTarget))
				vTo.AddRange(m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL && m.m_lUserID == r.lTarget));
			CS_GUILD_ACK a = new CS_GUILD_ACK { btAction = r.btAction, lTarget = r.lTarget, iValue = r.iValue, strName = r.strName };
			foreach (Conn m in vTo)
				Send(m, (short)CS_PROTOCOL.CS_GUILD_ACK, a);
		}

		readonly Dictionary<long, bool>	m_dicPlunderAttack	= new Dictionary<long, bool>();		// the side of each account's last paid plunder entry

		// a plunder map's game room: the group of the plunder's other logins (the same plundered guild), else the one asked for
		int PlunderGroup(Conn c, int iGroup)
		{
			Conn vSide = GameApi.IsPlunderStage(c.m_iMapID) ? m_vConns.FirstOrDefault(m => m.m_lUserID != c.m_lUserID && m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_iGroupID != 0
																				&& m.m_iMapID == c.m_iMapID && m.m_iTerriGuildID == c.m_iTerriGuildID) : null;
			return vSide?.m_iGroupID ?? iGroup;
		}

		// a plunder's entry paid on its side: the account's game room, in its plunder group, logs in there again from the stage (as a group change)
		public void MoveToPlunder(long lUserID, bool bAttack)
		{
			lock (m_vConns) m_dicPlunderAttack[lUserID] = bAttack;
			Task.Run(() =>
			{
				lock (m_vConns)
				{
					Conn c = Room(lUserID);
					if (c != null && GameApi.IsPlunderStage(c.m_iMapID))
						Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, new CS_CHANGEGROUP_ACK { eType = GROUP_TYPE.GAME_ROOM, nGroup = c.m_iGroupID, nMapID = c.m_iMapID, strIP = GameServer.m_strHost, nPort = m_iPort });
				}
			});
		}

		// a plunder's object destroyed: the end goes to the whole plunder group, the sender too
		void TerritoryEnd(Conn c, CS_TERRITORYEND_REQ r)
		{
			CS_TERRITORYEND_ACK a = new CS_TERRITORYEND_ACK { nGroupID = c.m_iGroupID, nTerriGuildID = r.nTerriGuildID, lAttacker = r.lAttacker, lDefender = r.lDefender };
			foreach (Conn m in Members(GROUP_TYPE.GAME_ROOM, c.m_iGroupID))
				Send(m, (short)CS_PROTOCOL.CS_TERRITORYEND_ACK, a);
		}

		public void EndGuildWar()
		{
			lock (m_vConns)
			lock (m_vState)
			{
				m_vState.m_btWarState = 0;
				CS_TERRITORY_ACK a = new CS_TERRITORY_ACK { btBattle = 0, tStart = m_vState.m_tWarStart, tEnd = m_vState.m_tWarEnd, btTheEnd = 2 };
				List<Conn> vChannels = m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL).ToList();
				foreach (Conn c in vChannels)
					Send(c, (short)CS_PROTOCOL.CS_TERRITORY_ACK, a);
				foreach (Guild g in m_vState.m_dicGuilds.Values.Where(v => v.m_dicTerritoryPoints.Values.Any(i => i > 0)).ToList())
				{
					CS_TERRITORYREWARD_ACK r = new CS_TERRITORYREWARD_ACK();
					foreach (int iTerritory in g.m_dicTerritoryPoints.Keys.Where(i => g.m_dicTerritoryPoints[i] > 0))
					{
						r.lstTerritory.Add((byte)iTerritory);
						r.lstRank.Add(m_vState.TerritoryRanking(iTerritory).IndexOf(g) + 1);
					}
					// the reward by mail to each member (the game tells of it and of the new mail): the holder's, the map's gold; the
					// next ranks', the territory reward chart's fame
					for (int i = 0; i < r.lstRank.Count; i++)
					{
						bool bHolder = r.lstRank[i] == 1;
						long lCount = bHolder ? GameApi.TerritoryGold(r.lstTerritory[i]) : GameApi.TerritoryFame(r.lstRank[i]);
						if (bHolder || lCount > 0)
							foreach (long lMember in g.m_vMembers)
								m_vState.AddMail(lMember, 0, (int)TM_MailType.event_mail, "text_key_mail_reward", string.Empty, string.Empty,
												 (int)(bHolder ? TM_ResourceType.gold : TM_ResourceType.fame), 0, lCount);
					}
					foreach (Conn c in vChannels.Where(m => g.m_vMembers.Contains(m.m_lUserID)))
						Send(c, (short)CS_PROTOCOL.CS_TERRITORYREWARD_ACK, r);
				}
				foreach (Guild g in m_vState.m_dicGuilds.Values) g.m_dicTerritoryPoints.Clear();
			}
		}

		// the clock: the guild war takes the state of the table's row (server.json "GuildWar": State, and its "Start" and "End"
		// hour:minute of the day) whose hours hold the time, to every chat channel session; past them all the war ends
		public void WarClock(JSONNode vTable, TimeSpan tNow)
		{
			JSONNode vRow = vTable.Childs.FirstOrDefault(v => TimeSpan.Parse(v["Start"]) <= tNow && tNow < TimeSpan.Parse(v["End"]));
			lock (m_vConns)
			lock (m_vState)
			{
				if (vRow == null && m_vState.m_btWarState != 0)
					EndGuildWar();
				if (vRow == null || vRow["State"].AsInt == m_vState.m_btWarState)
					return;
				m_vState.m_btWarState = (byte)vRow["State"].AsInt;
				m_vState.m_tWarStart = TimeSpan.Parse(vRow["Start"]);
				m_vState.m_tWarEnd = TimeSpan.Parse(vRow["End"]);
				foreach (Conn c in m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL))
					SendWarState(c);
			}
		}

		// the guild war on now, to a chat channel session as it logs in (while none is on the client keeps its own "none")
		void SendWarState(Conn c)
		{
			CS_TERRITORY_ACK a;
			lock (m_vState) a = new CS_TERRITORY_ACK { btBattle = m_vState.m_btWarState, tStart = m_vState.m_tWarStart, tEnd = m_vState.m_tWarEnd };
			if (a.btBattle != 0)
				Send(c, (short)CS_PROTOCOL.CS_TERRITORY_ACK, a);
		}

		// the plunders played now (CS_GUILDBATTLEINFO_ACK): each guild plundered in a plunder's map, with its attackers (the
		// game rooms there at it of other guilds) and its defenders (of its own)
		void BattleInfo(Conn c)
		{
			CS_GUILDBATTLEINFO_ACK a = new CS_GUILDBATTLEINFO_ACK();
			lock (m_vState)
				foreach (IGrouping<(int, int), Conn> v in m_vConns.Where(m => m.m_eType == GROUP_TYPE.GAME_ROOM && GameApi.IsPlunderStage(m.m_iMapID)).GroupBy(m => (m.m_iMapID, m.m_iTerriGuildID)))
				{
					Guild g = m_vState.FindGuild(v.Key.Item2);
					if (g == null) continue;
					int iDefence = v.Count(m => g.m_vMembers.Contains(m.m_lUserID));
					a.lstGuildNo.Add(g.m_iGuildNo); a.lstGuildName.Add(g.m_strName); a.lstSymbol.Add(g.m_iSymbol); a.lstTerritory.Add(v.Key.Item1);
					a.lstAtkCount.Add((byte)(v.Count() - iDefence)); a.lstDefCount.Add((byte)iDefence);
				}
			Send(c, (short)CS_PROTOCOL.CS_GUILDBATTLEINFO_ACK, a);
		}
	}
}
