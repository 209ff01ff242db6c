// Stand-in for the game's server (not the real server): what an account holds between a dungeon's start and its
// result, the rewards rolled at the start (goods type, count) and the gear that a clear pays; the stage being played and its gold
// and EXP saved so far.
using System.Collections.Generic;

namespace TM_GameServer
{
	public partial class Account
	{
		public int							m_iPveStage;
		public List<KeyValuePair<int, int>>	m_vPveRewards	= new List<KeyValuePair<int, int>>();
		public List<Row>					m_vPveItems		= new List<Row>();
		public int							m_iSaveStage;
		public long							m_lStageGold, m_lStageEXP;
	}
}
