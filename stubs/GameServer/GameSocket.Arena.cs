// Stand-in for the game's server (not the real server): the 1v1 arena's socket messages. A CS_PVP_REQ names the
// opponent the web API paired the sender with and their serial: both get CS_PVP_ACK (0) and go on to pay, and a new
// group of the arena map to log in to (CS_CHANGEGROUP_ACK); otherwise the sender gets 1. A real-time duel invitation goes to the invited's game room (CS_RTDUEL_INVITE_ACK); an answer
// (the invited's, or the inviter's own "no" when its wait is over) goes as CS_RTDUEL_ANSWER_ACK to both; an accepted one
// moves both to a new group of the duel map (CS_CHANGEGROUP_ACK), where the log-in puts them on the two teams.
// A hit (CS_DEFEND_REQ, or their list at a frame's end) is worked out by the attacker's client on its copy of the
// target: it goes as CS_DEFEND_ACK (CS_DEFENDLIST_ACK) to the whole group, the sender too, whose copies take it.
using System.Collections.Generic;
using System.Linq;

using M4NetCommon;

namespace TM_GameServer
{
	public partial class GameSocket
	{
		void Pvp(Conn c, CS_PVP_REQ r)
		{
			bool bPaired;
			lock (m_vState) bPaired = m_vState.m_dicArenaMatch.TryGetValue(r.lTargetID, out var v) && v == (c.m_lUserID, r.iArenaSerialNo);
			Conn vTarget = m_vConns.FirstOrDefault(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == r.lTargetID);
			CS_PVP_ACK a = new CS_PVP_ACK { btResult = (byte)(bPaired && vTarget != null ? 0 : 1), iArenaSerialNo = r.iArenaSerialNo };
			Send(c, (short)CS_PROTOCOL.CS_PVP_ACK, a);
			if (a.btResult != 0)
				return;
			// both go to a new group of the arena map
			Send(vTarget, (short)CS_PROTOCOL.CS_PVP_ACK, a);
			NewGroup(c, vTarget, r.nMapID);
		}

		// the two to a new group of the map: their game rooms log in there again
		void NewGroup(Conn c, Conn vOther, int nMapID)
		{
			CS_CHANGEGROUP_ACK g = new CS_CHANGEGROUP_ACK { eType = GROUP_TYPE.GAME_ROOM, nGroup = ++m_iLastDungeon, nMapID = nMapID, strIP = GameServer.m_strHost, nPort = m_iPort };
			Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, g);
			Send(vOther, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, g);
		}

		Conn Room(long lUserID) => m_vConns.FirstOrDefault(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == lUserID && m.m_iGroupID != 0);

		// the invited not in a game room: a "no" at once
		void RTDuelInvite(Conn c, CS_RTDUEL_INVITE_REQ r)
		{
			Conn vTarget = Room(r.lTargetID);
			if (vTarget == null)
				Send(c, (short)CS_PROTOCOL.CS_RTDUEL_ANSWER_ACK, new CS_RTDUEL_ANSWER_ACK { btResult = 1 });
			else
				Send(vTarget, (short)CS_PROTOCOL.CS_RTDUEL_INVITE_ACK, new CS_RTDUEL_INVITE_ACK { lInvitorID = c.m_lUserID });
		}

		void RTDuelAnswer(Conn c, CS_RTDUEL_ANSWER_REQ r)
		{
			CS_RTDUEL_ANSWER_ACK a = new CS_RTDUEL_ANSWER_ACK { btResult = r.btResult };
			Send(c, (short)CS_PROTOCOL.CS_RTDUEL_ANSWER_ACK, a);
			Conn vOther = Room(r.lInvitorID);
			if (vOther != null && vOther != c) Send(vOther, (short)CS_PROTOCOL.CS_RTDUEL_ANSWER_ACK, a);
			if (r.btResult != 0 || vOther == null || vOther == c)
				return;
			NewGroup(c, vOther, r.nMapID);		// accepted: both go to a new group of the duel map
		}

		void Defend(Conn c, List<CS_DEFEND_REQ> vDefends, bool bList)
		{
			CS_DEFENDLIST_ACK a = new CS_DEFENDLIST_ACK();
			foreach (CS_DEFEND_REQ r in vDefends)
				a.lstDefend.Add(new CS_DEFEND_ACK { m_bAction = r.m_btAction, m_btAttackTYPE = r.m_btAttackTYPE, m_lAttackHost = r.m_lAttackHost, m_btTargetTYPE = r.m_btTargetTYPE,
													m_lTargetID = r.m_lTargetID, m_iDamage = r.m_iDamage, m_bDie = r.m_bDie, m_vDT = r.m_vDT, m_vDV = r.m_vDV });
			foreach (Conn m in Members(c.m_eType, c.m_iGroupID))
				if (bList) Send(m, (short)CS_PROTOCOL.CS_DEFENDLIST_ACK, a);
				else Send(m, (short)CS_PROTOCOL.CS_DEFEND_ACK, a.lstDefend[0]);
		}
	}
}
