// Stand-in for the game's server (not the real server): the mail, friendships and friend requests it keeps in
// memory. Other parts of the server send mail to an account with GameState.AddMail (rewards, gifts, coupons).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TM_GameServer
{
	public class Mail
	{
		public long		m_lGUID;
		public long		m_lTo;
		public long		m_lFrom;				// 0: the game itself
		public string	m_strFromName	= string.Empty;
		public int		m_iType;				// TM_MailType
		public string	m_strTypeName	= string.Empty;
		public string	m_strTitle		= string.Empty;
		public string	m_strMessage	= string.Empty;
		public DateTime	m_dtExpire;
		public int		m_iResourceID;			// TM_ResourceType (0: none)
		public int		m_iShopID;				// a shop row given as the reward (0: none)
		public long		m_lCount;
	}

	public partial class Account
	{
		public DateTime						m_dtLogout		= DateTime.Now;		// MinValue: in the town now
		public Dictionary<long, DateTime>	m_dicFriends	= new Dictionary<long, DateTime>();	// friend -> the last gift sent to them
		public HashSet<long>				m_vInvitesSent	= new HashSet<long>();

		// the chosen character's row (the first one before any is chosen)
		public Row MainChar() { return Char(m_btSlotIndex) ?? m_vCHARs.FirstOrDefault(v => v != null); }
	}

	public partial class GameState
	{
		public readonly List<Mail>	m_vMails		= new List<Mail>();
		long						m_lLastMail		= 400000;

		// Sends a mail to the account; it stays in the box for the given days or until claimed.
		public Mail AddMail(long lTo, long lFrom, int iType, string strTypeName, string strTitle, string strMessage, int iResourceID, int iShopID, long lCount, int iDays = 30)
		{
			Account vFrom = Find(lFrom);
			Mail v = new Mail { m_lGUID = ++m_lLastMail, m_lTo = lTo, m_lFrom = lFrom, m_strFromName = vFrom?.m_strNickName ?? string.Empty,
								m_iType = iType, m_strTypeName = strTypeName ?? string.Empty, m_strTitle = strTitle ?? string.Empty,
								m_strMessage = strMessage ?? string.Empty, m_dtExpire = DateTime.Now.AddDays(iDays),
								m_iResourceID = iResourceID, m_iShopID = iShopID, m_lCount = lCount };
			lock (this) m_vMails.Add(v);
			return v;
		}

		// seconds since the account left the town, 0 while it is there
		public static int LoginAge(Account v)
		{
			return v.m_dtLogout == DateTime.MinValue ? 0 : Math.Max(1, (int)(DateTime.Now - v.m_dtLogout).TotalSeconds);
		}
	}
}
