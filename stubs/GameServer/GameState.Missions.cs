// Stand-in for the game's server (not the real server): an account's running buffs, each with its end.
using System;
using System.Collections.Generic;

namespace TM_GameServer
{
	public partial class Account
	{
		public Dictionary<int, DateTime>	m_dicBuffs	= new Dictionary<int, DateTime>();	// TM_BuffType -> its end
	}
}
