// Stand-in for the game's server (not the real server): what an account holds between a stage's start and its
// result: the drop grades the start rolled that a drop may still take, and the drops added that the commit hands on.
using System.Collections.Generic;

namespace TM_GameServer
{
	public partial class Account
	{
		public List<int>	m_vDropGrades	= new List<int>();
		public List<Row>	m_vDropItems	= new List<Row>();
	}
}
