// Stand-in for the game's server (not the real server): the guild messages of the socket server. A CS_GUILD_REQ (a
// member joined, left, was sent away, a grade or a guild skill changed) goes as CS_GUILD_ACK to the guild's
// CHAT_GUILD group, and to the target's chat channel session when the target is not in that group (a new member).
// The guild war state (CS_TERRITORY_ACK) goes to a chat channel session as it logs in.
using System.Collections.Generic;
using System.Linq;

using M4NetCommon;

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

		// the guild war on now, to a chat channel session as it logs in (while none is on the client keeps its own "none")
		void SendWarState(Conn c)
		{
			CS_TERRITORY_ACK a;
			lock (m_vState) a = new CS_TERRITORY_ACK { btBattle = m_vState.m_btWarState, tStart = m_vState.m_tWarStart, tEnd = m_vState.m_tWarEnd };
			if (a.btBattle != 0)
				Send(c, (short)CS_PROTOCOL.CS_TERRITORY_ACK, a);
		}
	}
}
