// Stand-in for the game's server (not the real server): the running events (hot times), all of them to a town that
// logs in (CS_ENABLEEVENT_ACK), one that starts to every town (CS_EVENT_ACK), each with its seconds left.
using System;
using System.Linq;

using M4NetCommon;

namespace TM_GameServer
{
	public partial class GameSocket
	{
		void SendHotTimes(Conn c)
		{
			CS_ENABLEEVENT_ACK a = new CS_ENABLEEVENT_ACK();
			lock (m_vState)
				foreach (HotTime v in m_vState.m_vHotTimes.Where(v => v.m_dtEnd > DateTime.Now))
				{
					a.iID.Add(v.m_iID);
					a.btType.Add(v.m_btType);
					a.btTarget.Add(v.m_btTarget);
					a.iValue.Add(v.m_iValue);
					a.dDuration.Add((v.m_dtEnd - DateTime.Now).TotalSeconds);
				}
			Send(c, (short)CS_PROTOCOL.CS_ENABLEEVENT_ACK, a);
		}

		void SendHotTime(HotTime v)
		{
			CS_EVENT_ACK a = new CS_EVENT_ACK { iID = v.m_iID, btType = v.m_btType, btTarget = v.m_btTarget, iValue = v.m_iValue, bEnable = true, dDuration = (v.m_dtEnd - DateTime.Now).TotalSeconds };
			lock (m_vConns)
				foreach (Conn c in m_vConns.Where(m => m.m_eType == GROUP_TYPE.GAME_ROOM))
					Send(c, (short)CS_PROTOCOL.CS_EVENT_ACK, a);
		}
	}
}
