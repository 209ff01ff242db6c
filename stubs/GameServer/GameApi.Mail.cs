// Stand-in for the game's server (not the real server): the web calls of the mailbox (claiming rewards, sending and
// receiving gold) and of friends (find, requests, list, gifts, delete, detail), answered from the accounts' kept
// mail and friendships, server.json ("FriendMax", "FriendGiftPoint") and the shipped formula chart (send gold).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int	m_iFriendship	= (int)TM_ResourceType.friendship;
		const int	m_iGiftSeconds	= 24 * 3600;										// one gift to a friend a day
		const int	m_iFeeCollect	= (int)TM_MailType.Exchange_FeeCollect, m_iFeePayment = (int)TM_MailType.Exchange_FeePayment,
					m_iReturnFeeCollect = (int)TM_MailType.Exchange_Return_FeeCollect, m_iReturnFeePayment = (int)TM_MailType.Exchange_Return_FeePayment;
		const int	m_iSendGoldFormula = (int)TM_StatType.SendGoldInfo + 1;				// its TM_FORMULA_CHART row (TM_FormulaData.GetFormulaData)

		void AddMailApis()
		{
			m_dicAPIs["tm_mail_getreward"]			= MailGetReward;
			m_dicAPIs["tm_send_gold"]				= SendGold;
			m_dicAPIs["tm_load_sendgold_targets"]	= SendGoldTargets;
			m_dicAPIs["tm_load_sendgold_target_info"]	= c => FriendCharList(c, FriendsOf(m_vState.Find(c.L(2))));
			m_dicAPIs["tm_load_sendgold_target_search"]	= FriendFind;
			m_dicAPIs["tm_load_friend_game"]		= LoadFriendGame;
			m_dicAPIs["tm_friendcharlist"]			= c => FriendCharList(c, FriendListOf(m_vState.Find(c.L(2)), c.I(3)));
			m_dicAPIs["tm_load_friend_invite"]		= LoadFriendInvite;
			m_dicAPIs["tm_friendinvite_game"]		= FriendInvite;
			m_dicAPIs["tm_friend"]					= FriendUpdate;
			m_dicAPIs["tm_friendfind"]				= FriendFind;
			m_dicAPIs["tm_frienddetailinfo"]		= FriendDetailInfo;
		}

		// ------------------------------------------------------------------ mail: TM_MailMGR, TM_LetterBoxCtrl
		Row MailRow(Mail v)
		{
			return R("GUID", v.m_lGUID, "Send AccountNo", v.m_lFrom, "Send Nickname", v.m_strFromName, "Mail Type", v.m_iType,
					 "Mail Type Name", v.m_strTypeName, "Title", v.m_strTitle, "Message", v.m_strMessage, "Expire Time", v.m_dtExpire,
					 "Resource ID", v.m_iResourceID, "Shop ID", v.m_iShopID, "Count", v.m_lCount);
		}

		IEnumerable<Mail> MailsOf(long lAccount)
		{
			return m_vState.m_vMails.Where(v => v.m_lTo == lAccount && v.m_dtExpire > DateTime.Now);
		}

		// the formula chart's send-gold row: minimum (one step), odin fee per step, maximum
		float SendGoldValue(int iParam)
		{
			JSONNode vRow = ChartRow("tm_class_chart.json", "TM_FORMULA_CHART", m_iSendGoldFormula);
			return vRow == null ? 0f : vRow["fParam" + iParam].AsFloat;
		}

		long SendGoldFee(long lCount) { return lCount / (long)SendGoldValue(0) * (long)SendGoldValue(1); }

		// v1 game DB, v2 escaped array of {v2 device, v3 account, v4 character, v5 mail GUID}: per mail, its result, the
		// resource it gave, the items it gave (no mail of this server gives items), the deleted mail and the account's resources; -2 for a mail of another
		// account (or none); an exchange mail whose fee the receiver pays takes the odin fee (-10 without it)
		JSONNode MailGetReward(Call c)
		{
			JSONNode vRows = JSON.Parse(WebUtility.UrlDecode(c.S(2)));
			JSONClass vAnswer = new JSONClass();
			JSONArray vData = new JSONArray();
			for (int i = 0; vRows != null && i < vRows.Count; ++i)
			{
				Account vAcc = m_vState.Find(vRows[i]["v3"].AsLong);
				Mail vMail = m_vState.m_vMails.FirstOrDefault(v => v.m_lGUID == vRows[i]["v5"].AsLong);
				if (vAcc == null || !IsOwnDevice(vAcc, vRows[i]["v2"].Value))
				{
					vData.Add(Result(-1));
					continue;
				}
				if (vMail == null || vMail.m_lTo != vAcc.m_lSerialNO)
				{
					vData.Add(Result(-2));
					continue;
				}
				long lFee = vMail.m_iType == m_iFeeCollect ? SendGoldFee(vMail.m_lCount) : 0L;
				if (lFee > Count(vAcc, m_iOdin))
				{
					vData.Add(Answer(0, One(R("Result", -10)), new Row[0], new Row[0], new Row[0], Resources(vAcc)));
					continue;
				}

				AddResource(vAcc, m_iOdin, -lFee);
				if (vMail.m_iResourceID > 0)
					AddResource(vAcc, vMail.m_iResourceID, vMail.m_lCount);
				m_vState.m_vMails.Remove(vMail);
				vData.Add(Answer(0, One(R("Result", 0)), One(R("GUID", vMail.m_lGUID, "Type", vMail.m_iResourceID, "Count", vMail.m_lCount)),
								 new Row[0], One(R("GUID", vMail.m_lGUID)), Resources(vAcc)));
			}
			TM_JSONCtrl.Set(vAnswer, "result", "0");
			vAnswer.Add("DATA", vData);
			return vAnswer;
		}

		// v1 game DB, v2 account, v3 mail type, v4 type name, v5 target, v6 title, v7 message, v8 resource, v9 shop, v10 count,
		// v11 the mail returned (for a return): the gold leaves the sender (with the odin fee when the sender pays it) and
		// goes to the target in an exchange mail; a return deletes the received mail and mails its gold back.
		// -1 no such account, -3 a count off the formula's steps, -10 not enough gold or odin, -11 no such mail to return
		JSONNode SendGold(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2)), vTarget = m_vState.Find(c.L(5));
			int iType = c.I(3);
			long lCount = c.L(10);
			if (vAcc == null || vTarget == null || vTarget == vAcc)
				return Result(-1);

			if (iType == m_iReturnFeeCollect || iType == m_iReturnFeePayment)
			{
				Mail vMail = m_vState.m_vMails.FirstOrDefault(v => v.m_lGUID == c.L(11));
				if (vMail == null || vMail.m_lTo != vAcc.m_lSerialNO || vMail.m_lFrom != vTarget.m_lSerialNO || vMail.m_lCount != lCount)
					return Result(-11);
				m_vState.m_vMails.Remove(vMail);
			}
			else
			{
				long lMin = (long)SendGoldValue(0), lMax = (long)SendGoldValue(2);
				if (lMin <= 0 || lCount <= 0 || lCount % lMin != 0 || lCount > lMax || (iType != m_iFeeCollect && iType != m_iFeePayment))
					return Result(-3);
				long lFee = iType == m_iFeePayment ? SendGoldFee(lCount) : 0L;
				if (lCount > Count(vAcc, m_iGold) || lFee > Count(vAcc, m_iOdin))
					return Result(-10);
				AddResource(vAcc, m_iGold, -lCount);
				AddResource(vAcc, m_iOdin, -lFee);
			}
			m_vState.AddMail(vTarget.m_lSerialNO, vAcc.m_lSerialNO, iType, WebUtility.UrlDecode(c.S(4)), WebUtility.UrlDecode(c.S(6)),
							 WebUtility.UrlDecode(c.S(7)), m_iGold, 0, lCount);
			return Answer(0, One(R("Result", 0)), Resources(vAcc));
		}

		// v1 game DB, v2 account: the friends gold can be sent to
		JSONNode SendGoldTargets(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);
			return Answer(0, FriendsOf(vAcc).Select(v => R("Friend No", v.m_lSerialNO, "Friend Name", v.m_strNickName, "Game DB", m_iGameDB,
				"Login Date", GameState.LoginAge(v), "Heart Date", HeartAge(vAcc, v))));
		}

		// ------------------------------------------------------------------ friends: TM_FriendScreenCtrl, TM_FriendItemCtrl
		int FriendMax { get { return m_vState.GetConfigINT("FriendMax"); } }

		IEnumerable<Account> FriendsOf(Account vAcc)
		{
			return vAcc == null ? Enumerable.Empty<Account>() : vAcc.m_dicFriends.Keys.Select(m_vState.Find).Where(v => v != null);
		}

		IEnumerable<Account> InvitesTo(Account vAcc)
		{
			return m_vState.m_dicAccounts.Values.Where(v => v.m_vInvitesSent.Contains(vAcc.m_lSerialNO));
		}

		// TM_FriendListRequestType: 0 friends, 2 the requests received, 3 the requests sent
		IEnumerable<Account> FriendListOf(Account vAcc, int iType)
		{
			if (vAcc == null) return Enumerable.Empty<Account>();
			return iType == 2 ? InvitesTo(vAcc) : iType == 3 ? vAcc.m_vInvitesSent.Select(m_vState.Find).Where(v => v != null) : FriendsOf(vAcc);
		}

		// seconds since the last gift to the friend (a day and more: one may be sent)
		static int HeartAge(Account vAcc, Account vFriend)
		{
			return vAcc.m_dicFriends.TryGetValue(vFriend.m_lSerialNO, out DateTime dt) ? (int)Math.Min(int.MaxValue, (DateTime.Now - dt).TotalSeconds) : int.MaxValue;
		}

		static long Exp(Account v)		{ return v.MainChar()?.L("EXP") ?? 0L; }
		static long ClassID(Account v)	{ return v.MainChar()?.L("Class ID") ?? 0L; }

		// v1 game DB, v2 account: the friends
		JSONNode LoadFriendGame(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);
			return Answer(0, FriendsOf(vAcc).Select(v => R("Friend ID", v.m_lSerialNO, "Friend Name", v.m_strNickName, "Game DB", m_iGameDB,
				"Login Date", GameState.LoginAge(v), "Heart Date", HeartAge(vAcc, v))));
		}

		// v1 game DB, v2 account, v3 list type: the characters of the list (level and class)
		JSONNode FriendCharList(Call c, IEnumerable<Account> vList)
		{
			return Answer(0, vList.Select(v => R("Friend No", v.m_lSerialNO, "Exp", Exp(v), "Class ID", ClassID(v))));
		}

		// v1 game DB, v2 account, v3 level: the requests received, recommendations (named accounts with a character,
		// not yet friends or asked, nearest in experience first), the requests sent
		JSONNode LoadFriendInvite(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);

			Func<Account, Row> fnRow = v => R("Friend ID", v.m_lSerialNO, "Friend Name", v.m_strNickName, "Game DB", m_iGameDB, "Login Date", GameState.LoginAge(v));
			List<Account> vReceived = InvitesTo(vAcc).ToList();
			IEnumerable<Row> vRecommended = m_vState.m_dicAccounts.Values
				.Where(v => v != vAcc && v.m_strNickName != null && v.MainChar() != null && !vAcc.m_dicFriends.ContainsKey(v.m_lSerialNO)
						 && !vAcc.m_vInvitesSent.Contains(v.m_lSerialNO) && !vReceived.Contains(v))
				.OrderBy(v => Math.Abs(Exp(v) - Exp(vAcc))).Take(5)
				.Select(v => R("Account No", v.m_lSerialNO, "Nick Name", v.m_strNickName, "EXP", Exp(v), "Class ID", ClassID(v), "Login Date", GameState.LoginAge(v)));
			return Answer(0, vReceived.Select(fnRow), vRecommended, vAcc.m_vInvitesSent.Select(m_vState.Find).Where(v => v != null).Select(fnRow));
		}

		// v1 game DB, v2 action (0 request, 1 accept, 2 refuse or cancel), v3 account, v4 the other account:
		// -100 already asked (or nothing to accept), -101 the account's list is full, -102 the other's is, -103 already friends
		JSONNode FriendInvite(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3)), vOther = m_vState.Find(c.L(4));
			if (vAcc == null || vOther == null || vAcc == vOther)
				return Result(-1);

			switch (c.I(2))
			{
				case 0:
					if (vAcc.m_dicFriends.ContainsKey(vOther.m_lSerialNO))	return Result(-103);
					if (vAcc.m_vInvitesSent.Contains(vOther.m_lSerialNO) || vOther.m_vInvitesSent.Contains(vAcc.m_lSerialNO))	return Result(-100);
					if (vAcc.m_dicFriends.Count >= FriendMax)				return Result(-101);
					if (vOther.m_dicFriends.Count >= FriendMax)				return Result(-102);
					vAcc.m_vInvitesSent.Add(vOther.m_lSerialNO);
					return Result(0);

				case 1:
					if (vAcc.m_dicFriends.ContainsKey(vOther.m_lSerialNO))	return Result(-103);
					if (!vOther.m_vInvitesSent.Contains(vAcc.m_lSerialNO))	return Result(-100);
					if (vAcc.m_dicFriends.Count >= FriendMax)				return Result(-101);
					if (vOther.m_dicFriends.Count >= FriendMax)				return Result(-102);
					vOther.m_vInvitesSent.Remove(vAcc.m_lSerialNO);
					vAcc.m_dicFriends[vOther.m_lSerialNO] = DateTime.MinValue;
					vOther.m_dicFriends[vAcc.m_lSerialNO] = DateTime.MinValue;
					return Result(0);

				default:
					vAcc.m_vInvitesSent.Remove(vOther.m_lSerialNO);
					vOther.m_vInvitesSent.Remove(vAcc.m_lSerialNO);
					return Result(0);
			}
		}

		// v1 game DB, v2 action (0 gift, 1 delete), v3 type, v4 account, v5 friend: per friend its result (-100 not a
		// friend, -101 a gift already sent within the day) and the account's friendship points after it. A gift gives
		// both friends the points of server.json "FriendGiftPoint".
		JSONNode FriendUpdate(Call c)
		{
			Account vAcc = m_vState.Find(c.L(4)), vFriend = m_vState.Find(c.L(5));
			if (vAcc == null)
				return Answer(-1);

			int iResult = 0;
			if (vFriend == null || !vAcc.m_dicFriends.ContainsKey(vFriend.m_lSerialNO))
				iResult = -100;
			else if (c.I(2) == 1)
			{
				vAcc.m_dicFriends.Remove(vFriend.m_lSerialNO);
				vFriend.m_dicFriends.Remove(vAcc.m_lSerialNO);
			}
			else if (HeartAge(vAcc, vFriend) < m_iGiftSeconds)
				iResult = -101;
			else
			{
				vAcc.m_dicFriends[vFriend.m_lSerialNO] = DateTime.Now;
				AddResource(vAcc, m_iFriendship, m_vState.GetConfigINT("FriendGiftPoint"));
				AddResource(vFriend, m_iFriendship, m_vState.GetConfigINT("FriendGiftPoint"));
			}
			return Answer(0, One(R("Result", iResult, "Heart Point", Count(vAcc, m_iFriendship))));
		}

		// v1 game DB, v2 nick name (escaped by the client): the account of that name (Account No 0: none)
		JSONNode FriendFind(Call c)
		{
			Account v = m_vState.FindByNick(WebUtility.UrlDecode(c.S(2)));
			if (v == null)
				return Answer(0, One(R("Account No", 0)));
			return Answer(0, One(R("Account No", v.m_lSerialNO, "Game DB", m_iGameDB, "EXP", Exp(v), "Class ID", ClassID(v), "Login Date", GameState.LoginAge(v))));
		}

		// v1 game DB, v2 account: its chosen character and guild, the gear it wears and its skills
		JSONNode FriendDetailInfo(Call c)
		{
			Account v = m_vState.Find(c.L(2));
			Row vChar = v?.MainChar();
			if (vChar == null)
				return Answer(-1);

			string strSlot = vChar["Slot Index"], strSet = "Gear SET" + vChar.L("Gear SET");
			IEnumerable<Row> vGear = v.m_vITEMs.Where(r => r["Slot Index"] == strSlot && r.L(strSet) == 1)
				.Select(r => R("ITEM ID", r["Item ID"], "ITEM GRADE", r["Grade"], "ITEM LEVEL", r["Upgrade"],
							   "OPTION 1", r.L("OptionID0"), "OPTION 2", r.L("OptionID1"), "OPTION 3", r.L("OptionID2"),
							   "OPTION RATE 1", r.TryGetValue("OptionRateID0", out string s0) ? s0 : "0",
							   "OPTION RATE 2", r.TryGetValue("OptionRateID1", out string s1) ? s1 : "0",
							   "OPTION RATE 3", r.TryGetValue("OptionRateID2", out string s2) ? s2 : "0"));
			IEnumerable<Row> vSkills = v.m_vSKILLs.Where(r => r["Slot Index"] == strSlot)
				.Select(r => R("SKILL ID", r["Skill ID"], "SKILL LEVEL 0", r.L("StatLevel0"), "SKILL LEVEL 1", r.L("StatLevel1"), "SKILL LEVEL 2", r.L("StatLevel2")));
			return Answer(0, One(CharHead(v, vChar)), vGear, vSkills);
		}
	}
}
