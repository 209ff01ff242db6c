// Stand-in for the game's server (not the real server): the battlefield's socket messages. A battlefield start moves
// the character's game room to a group of that map with room (up to 8, the teams kept even by the log-in), by
// CS_CHANGEGROUP_ACK: it logs in there again as the stage loads. A kick vote (CS_KICKVOTESTART_REQ
// on an ally) goes to the target's team but the target (1: not an ally, or a vote already running); when each has voted
// (CS_KICKVOTE_REQ), the outcome (more than half for it) goes to the whole group, and a kicked player leaves it: its
// session is ended, and its log-in again to that group is answered kick_ok. A
// friend's invitation (CS_FRIENDINVITE_REQ) goes to the friend's game room in the town (accepted within a minute, the
// friend's stage start does not move it again); CS_FRIENDINSQUARE_REQ is
// answered with the friends listed who are not in the town (they cannot be invited).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

using M4NetCommon;
using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameSocket
	{
		const int m_iBattlefieldCapacity = 8;

		class KickVote
		{
			public long				m_lTarget;
			public List<Conn>		m_vVoters;
			public HashSet<Conn>	m_vVoted	= new HashSet<Conn>();
			public int				m_iAgree;
		}
		readonly Dictionary<int, KickVote> m_dicKickVotes = new Dictionary<int, KickVote>();
		readonly Dictionary<long, int> m_dicKicked = new Dictionary<long, int>();	// a player voted out: the group
		readonly Dictionary<long, (int, DateTime)> m_dicInvited = new Dictionary<long, (int, DateTime)>();	// a friend invited: the map, when

		static HashSet<int> s_vBattlefields;

		// a group of the battlefield map with room, none (0), or -1 for a map that is no battlefield
		int BattlefieldGroup(int iMapID)
		{
			if (s_vBattlefields == null)
			{
				JSONNode vChart = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts", "tm_stage_chart.json")));
				s_vBattlefields = new HashSet<int>(vChart["TM_STAGE_CHART"].Childs.Where(v => v["btType"].AsInt == (int)TM_StageType.battlefield).Select(v => v["iID"].AsInt));
			}
			if (!s_vBattlefields.Contains(iMapID))
				return -1;
			return m_vConns.Where(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_iMapID == iMapID && m.m_iGroupID != 0).GroupBy(m => m.m_iGroupID)
						   .Where(g => g.Count() < m_iBattlefieldCapacity).Select(g => g.Key).FirstOrDefault();
		}

		public void ToBattlefield(long lUserID, int iMapID)
		{
			lock (m_vConns)
			{
				Conn c = m_vConns.FirstOrDefault(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == lUserID && m.m_iGroupID != 0);
				int iGroup = BattlefieldGroup(iMapID);
				// a friend's accepted invitation has moved it already (its answer, CS_CHANGEGROUP_REQ, named the friend's group)
				bool bInvited = m_dicInvited.Remove(lUserID, out var vInvite) && vInvite.Item1 == iMapID && (DateTime.Now - vInvite.Item2).TotalSeconds < 60;
				if (c == null || iGroup < 0 || bInvited)
					return;
				Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, new CS_CHANGEGROUP_ACK { eType = GROUP_TYPE.GAME_ROOM, nGroup = iGroup != 0 ? iGroup : ++m_iLastDungeon, nMapID = iMapID, strIP = GameServer.m_strHost, nPort = m_iPort });
			}
		}

		void KickVoteStart(Conn c, CS_KICKVOTESTART_REQ r)
		{
			Conn vTarget = Members(GROUP_TYPE.GAME_ROOM, c.m_iGroupID).FirstOrDefault(m => m.m_lUserID == r.lTargetID && m != c);
			if (vTarget == null || vTarget.m_btTeam != c.m_btTeam || m_dicKickVotes.ContainsKey(c.m_iGroupID))
			{
				Send(c, (short)CS_PROTOCOL.CS_KICKVOTESTART_ACK, new CS_KICKVOTESTART_ACK { btResult = 1, lTargetID = r.lTargetID });
				return;
			}
			KickVote v = new KickVote { m_lTarget = r.lTargetID };
			v.m_vVoters = Members(GROUP_TYPE.GAME_ROOM, c.m_iGroupID).Where(m => m.m_btTeam == c.m_btTeam && m != vTarget).ToList();
			m_dicKickVotes[c.m_iGroupID] = v;
			foreach (Conn m in v.m_vVoters)
				Send(m, (short)CS_PROTOCOL.CS_KICKVOTESTART_ACK, new CS_KICKVOTESTART_ACK { btResult = 0, lTargetID = r.lTargetID });
		}

		void KickVoteCast(Conn c, CS_KICKVOTE_REQ r)
		{
			if (!m_dicKickVotes.TryGetValue(c.m_iGroupID, out KickVote v) || !v.m_vVoters.Contains(c) || !v.m_vVoted.Add(c))
				return;
			if (r.bAgree) ++v.m_iAgree;
			if (v.m_vVoted.Count < v.m_vVoters.Count(m => m.m_iGroupID == c.m_iGroupID))
				return;

			int iGroup = c.m_iGroupID;
			m_dicKickVotes.Remove(iGroup);
			CS_KICKVOTE_ACK a = new CS_KICKVOTE_ACK { bAgree = v.m_iAgree * 2 > v.m_vVoted.Count, lTarget = v.m_lTarget };
			foreach (Conn m in Members(GROUP_TYPE.GAME_ROOM, iGroup))
				Send(m, (short)CS_PROTOCOL.CS_KICKVOTE_ACK, a);
			Conn vTarget = Members(GROUP_TYPE.GAME_ROOM, iGroup).FirstOrDefault(m => m.m_lUserID == v.m_lTarget);
			if (!a.bAgree || vTarget == null)
				return;
			m_dicKicked[v.m_lTarget] = iGroup;
			LeaveGroup(vTarget);
			vTarget.m_vSocket.Shutdown(SocketShutdown.Both);
		}

		// a log-in again of a player voted out of that group: refused (kick_ok), each time
		bool Kicked(Conn c, CS_LOGIN_REQ r)
		{
			if (r.eType != GROUP_TYPE.GAME_ROOM || !m_dicKicked.TryGetValue(r.lUserID, out int iGroup) || iGroup != r.nGroupID)
				return false;
			Send(c, (short)CS_PROTOCOL.CS_LOGIN_ACK, new CS_LOGIN_ACK { nResult = (int)CC_LOGIN_RESULT.kick_ok, lUserID = r.lUserID, lSeqNo = r.lSeqNo });
			return true;
		}

		void FriendInvite(Conn c, CS_FRIENDINVITE_REQ r)
		{
			Conn vFriend = m_vConns.FirstOrDefault(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == r.lTargetID && m.m_iGroupID != 0 && m.m_iMapID == 0);
			if (vFriend == null)
				return;
			m_dicInvited[r.lTargetID] = (r.nMapID, DateTime.Now);
			Send(vFriend, (short)CS_PROTOCOL.CS_FRIENDINVITE_ACK, new CS_FRIENDINVITE_ACK { strName = c.m_strName, nGroupID = r.nGroupID, nMapID = r.nMapID, lFriendID = c.m_lUserID });
		}

		void FriendInSquare(Conn c, CS_FRIENDINSQUARE_REQ r)
		{
			CS_FRIENDINSQUARE_ACK a = new CS_FRIENDINSQUARE_ACK();
			a.lstFriend.AddRange(r.lstFriend.Where(l => !m_vConns.Any(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == l && m.m_iGroupID != 0 && m.m_iMapID == 0)));
			Send(c, (short)CS_PROTOCOL.CS_FRIENDINSQUARE_ACK, a);
		}
	}
}
