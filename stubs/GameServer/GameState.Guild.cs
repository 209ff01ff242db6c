// Stand-in for the game's server (not the real server): the guilds it keeps (members and grades, join requests,
// invitations, notices, skills, the week's points in each territory, targets, plunder results).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TM_GameServer
{
	public partial class Account
	{
		public int			m_iGuildNo;
		public byte			m_btGuildGrade;
		public DateTime		m_dtGuildLeft	= DateTime.MinValue;	// the last time the account left a guild
		public int			m_iGuildHonor;
		public readonly Dictionary<int, int>	m_dicTerritoryPoints	= new Dictionary<int, int>();	// territory: the member's points this week
	}

	public class Guild
	{
		public int			m_iGuildNo;
		public string		m_strName;
		public int			m_iSymbol;
		public int			m_iRegion;
		public byte			m_btRecruitType;
		public byte			m_btRecruitLevel;
		public string		m_strDescription	= string.Empty;
		public int			m_iHonor;
		public int			m_iSkillPoint;
		public int[]		m_vSkillLevels		= new int[4];		// skills 1-4
		public DateTime		m_dtCreate			= DateTime.Now;
		public DateTime		m_dtUpdate			= DateTime.Now;
		public readonly List<long>			m_vMembers	= new List<long>();		// in joining order
		public readonly List<long>			m_vAsks		= new List<long>();		// accounts asking to join
		public readonly List<long>			m_vInvites	= new List<long>();		// accounts invited
		public readonly List<GuildNotice>	m_vNotices	= new List<GuildNotice>();
		public readonly Dictionary<int, int>	m_dicTerritoryPoints	= new Dictionary<int, int>();	// territory: the guild's points this week
		public int[]		m_vTargets			= new int[2];		// the territories the guild aims at
	}

	// a plunder: the attacking and the defending guild, the territory, won or lost, the points taken
	public class Plunder
	{
		public int			m_iTerritory, m_iAttacker, m_iDefender, m_iPoint;
		public bool			m_bSuccess;
	}

	public class GuildNotice
	{
		public int			m_iSeqNo;
		public long			m_lAccNo;
		public byte			m_btType;
		public string		m_strTitle;
		public string		m_strText;
		public DateTime		m_dtWrite	= DateTime.Now;
	}

	public partial class GameState
	{
		public readonly Dictionary<int, Guild>	m_dicGuilds	= new Dictionary<int, Guild>();
		public readonly List<Plunder>			m_vPlunders	= new List<Plunder>();
		public byte			m_btWarState;						// the guild war on now (TM_GuildWarState: 0 none, 1 territory, 2 plunder)
		public TimeSpan		m_tWarStart, m_tWarEnd;				// its hours of the day
		int			m_iLastGuild;
		int			m_iLastNotice;

		public Guild FindGuild(int iGuildNo)
		{
			Guild v;
			return m_dicGuilds.TryGetValue(iGuildNo, out v) ? v : null;
		}

		public Guild NewGuild(string strName, int iSkillPoint)
		{
			Guild v = new Guild { m_iGuildNo = ++m_iLastGuild, m_strName = strName, m_iSkillPoint = iSkillPoint };
			m_dicGuilds.Add(v.m_iGuildNo, v);
			return v;
		}

		public void JoinGuild(Guild vGuild, Account vAcc, byte btGrade)
		{
			foreach (Guild g in m_dicGuilds.Values) { g.m_vAsks.Remove(vAcc.m_lSerialNO); g.m_vInvites.Remove(vAcc.m_lSerialNO); }
			vGuild.m_vMembers.Add(vAcc.m_lSerialNO);
			vAcc.m_iGuildNo = vGuild.m_iGuildNo;
			vAcc.m_btGuildGrade = btGrade;
		}

		// the member leaves (or is sent away); the guild ends with its last member
		public void LeaveGuild(Guild vGuild, Account vAcc)
		{
			vGuild.m_vMembers.Remove(vAcc.m_lSerialNO);
			vAcc.m_iGuildNo = 0;
			vAcc.m_btGuildGrade = 0;
			vAcc.m_dtGuildLeft = DateTime.Now;
			if (vGuild.m_vMembers.Count == 0)
				m_dicGuilds.Remove(vGuild.m_iGuildNo);
		}

		// the guilds with points in the territory, the most first
		public List<Guild> TerritoryRanking(int iTerritory)
		{
			return m_dicGuilds.Values.Where(g => g.m_dicTerritoryPoints.TryGetValue(iTerritory, out int i) && i > 0)
					.OrderByDescending(g => g.m_dicTerritoryPoints[iTerritory]).ThenBy(g => g.m_iGuildNo).ToList();
		}

		public int NewNoticeNo()	{ return ++m_iLastNotice; }
	}
}
