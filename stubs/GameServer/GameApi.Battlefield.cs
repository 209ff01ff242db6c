// Stand-in for the game's server (not the real server): the battlefield's start. A stage start (tm_stage_start) that
// succeeds for a battlefield map moves the character's game room to a group of that map (the socket server's
// CS_CHANGEGROUP_ACK), once the call is answered.
using System;
using System.Threading.Tasks;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		void AddBattlefieldAPIs()
		{
			Func<Call, JSONNode> fnStart = m_dicAPIs["tm_stage_start"];
			m_dicAPIs["tm_stage_start"] = c =>
			{
				JSONNode vAnswer = fnStart(c);
				long lAccount = c.L(3);
				int iMapID = c.I(5);
				if (TM_JSONCtrl.GetINT(vAnswer["table0"][0], "Result", -1) == 0)
					Task.Run(() => m_vServer.a_vSocket.ToBattlefield(lAccount, iMapID));
				return vAnswer;
			};
		}
	}
}
