// Stand-in for the game's server (not the real server): what an account holds between a stage's start and its
// result: the drop grades the start rolled that a drop may still take, and the drops added that the commit hands on;
// the runs of a sweep started and the boosts the start took (gold, EXP, item), which a sweep's result pays.
using System.Collections.Generic;

namespace TM_GameServer
{
	public partial class Account
	{
		public List<int>	m_vDropGrades	= new List<int>();
		public List<Row>	m_vDropItems	= new List<Row>();
		public int			m_iSweepRuns;
		public int[]		m_vUsedBoosts	= new int[3];
	}
}
