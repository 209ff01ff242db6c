// Stand-in for the game's server (not the real server): the 1v1 arena's web calls. A character's record (points,
// league, wins, losses, win streak) and ranks among every account's chosen character; the start checks the fee
// (the Arena shop tab's price in keys or odin) and queues the character: paired with another one waiting, or, once
// the wait is over, with a bot made from another account's character; the payment takes the fee, the result counts
// the fight of its serial and pays the tab's arena and fame points; a loss's broken streak is bought back with odin.
// A ranked character's detail; a raid's fallen partner bot revived for odin.
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

namespace TM_GameServer
{
	public class ArenaRecord
	{
		public int	m_iPoint, m_iWin, m_iLoss, m_iStreak, m_iMaxStreak;
		public int	m_iSerial;			// the fight paid and not yet counted
		public int	m_iFeeType = -1;	// its fee: 1 key, 0 odin
		public int	m_iLostStreak;		// the streak the last loss broke: kept with odin until the next fight is paid
	}

	public partial class Account
	{
		public DateTime	m_dtSculptureBuff = DateTime.MinValue;	// the champion statue's buff can be taken again from then
	}

	public partial class GameState
	{
		public readonly Dictionary<long, ArenaRecord>	m_dicArena		= new Dictionary<long, ArenaRecord>();	// by account
		public readonly List<long>						m_vArenaQueue	= new List<long>();						// accounts waiting
		public readonly Dictionary<long, (long, int)>	m_dicArenaMatch	= new Dictionary<long, (long, int)>();	// account: its opponent and serial
		public int										m_iLastArenaSerial;

		public ArenaRecord Arena(long lAccount) => m_dicArena.TryGetValue(lAccount, out ArenaRecord v) ? v : m_dicArena[lAccount] = new ArenaRecord();
	}

	public partial class GameApi
	{
		const int m_iArenaKey = (int)TM_ResourceType.arena_key, m_iFame = (int)TM_ResourceType.fame, m_iArenaTab = 102, m_iLeaguePoints = 100, m_iMaintainOdin = 100, m_iBotRevivalOdin = 100;

		void AddArenaAPIs()
		{
			m_dicAPIs.Add("tm_1vs1arena_info", ArenaInfo);
			m_dicAPIs.Add("tm_arena_load_charbase", ArenaCharBase);
			m_dicAPIs.Add("tm_arena_load_charpowerinfo", c => CharOwner(c.L(2)) is Account a ? CharInfo(a, a.m_vCHARs.First(ch => ch != null && ch.L("Serial No") == c.L(2))) : Result(-1));	// v1 game DB, v2 character
			m_dicAPIs.Add("tm_1vs1arena_check_fee", ArenaCheckFee);
			m_dicAPIs.Add("tm_1vs1arena_waiting", c => ArenaMatch(c.L(2)));
			m_dicAPIs.Add("tm_1vs1arena_bot", ArenaBot);
			m_dicAPIs.Add("tm_1vs1arena_cancel", c => { m_vState.m_vArenaQueue.Remove(c.L(2)); return Result(0); });
			m_dicAPIs.Add("tm_1vs1arena_start_payment", ArenaPayment);
			m_dicAPIs.Add("tm_1vs1arena_result", ArenaResult);
			m_dicAPIs.Add("tm_1vs1arena_win_maintain", ArenaWinMaintain);
			m_dicAPIs.Add("tm_bot_rivival", BotRevival);
			m_dicAPIs.Add("tm_load_arena_champion_info", ArenaChampionInfo);
			m_dicAPIs.Add("tm_save_sculpture_buff", SculptureBuff);
		}

		static int League(ArenaRecord v) => Math.Min(6, v.m_iPoint / m_iLeaguePoints);

		// the Arena tab's row (TabIndex 102: the client counts tabs from 1) of the goods bought with the fee (price type 6 key, 1 odin)
		JSONNode ArenaShop(int iFeeType, int iGoods) => m_vState.m_vConfig["Shop"].Childs.FirstOrDefault(v =>
			v["TabIndex"].AsInt == m_iArenaTab && v["PriceType"].AsInt == (iFeeType == 1 ? (int)TM_ShopPriceType.arenakey : (int)TM_ShopPriceType.odin) && v["GoodsType"].AsInt == iGoods);

		// every account's chosen character, by points
		List<Account> ArenaRanks() => m_vState.m_dicAccounts.Values.Where(a => a.m_strNickName != null && a.MainChar() != null)
			.OrderByDescending(a => m_vState.Arena(a.m_lSerialNO).m_iPoint).ThenBy(a => a.m_lSerialNO).ToList();

		Row RankRow(List<Account> vRanks, Account a)
		{
			ArenaRecord v = m_vState.Arena(a.m_lSerialNO);
			return R("Rank", vRanks.IndexOf(a) + 1, "Account No", a.m_lSerialNO, "NickName", a.m_strNickName, "Char No", a.MainChar().L("Serial No"),
					 "GameDB", m_iGameDB, "Point", v.m_iPoint, "Win", v.m_iWin, "Loss", v.m_iLoss);
		}

		// v1 game DB, v2 account, v3 character: the record, the league's ranks and all ranks
		JSONNode ArenaInfo(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Result(-1);
			ArenaRecord v = m_vState.Arena(vAcc.m_lSerialNO);
			List<Account> vRanks = ArenaRanks();
			int iWeek = (int)(DateTime.Today.AddDays(7 - (int)DateTime.Today.DayOfWeek) - DateTime.Now).TotalSeconds;
			return Answer(0, One(R("League", League(v), "Point", v.m_iPoint, "Rank", vRanks.IndexOf(vAcc) + 1, "Win", v.m_iWin, "Loss", v.m_iLoss,
								   "Win CR", v.m_iStreak, "Win MR", v.m_iMaxStreak, "Reward Grade", League(v), "Reward Second", iWeek, "Rank Second", 60)),
						  vRanks.Where(a => League(m_vState.Arena(a.m_lSerialNO)) == League(v)).Select(a => RankRow(vRanks, a)),
						  vRanks.Select(a => RankRow(vRanks, a)));
		}

		// v1 game DB, v2 character
		Account CharOwner(long lChar) => m_vState.m_dicAccounts.Values.FirstOrDefault(v => v.m_vCHARs.Any(ch => ch != null && ch.L("Serial No") == lChar));

		JSONNode ArenaCharBase(Call c)
		{
			Account a = CharOwner(c.L(2));
			Row vChar = a?.m_vCHARs.First(ch => ch != null && ch.L("Serial No") == c.L(2));
			return Answer(0, a == null ? new Row[0] : One(R("Account No", a.m_lSerialNO, "Char No", c.L(2), "Exp", vChar.L("EXP"), "Class ID", vChar.L("Class ID"))));
		}

		// v1 game DB, v2 device, v3 account, v4 character, v5 fee type (1 key, 0 odin), v6 tutorial: -19 no key, -18 too little odin;
		// then the opponent waiting, or none yet (the character waits)
		JSONNode ArenaCheckFee(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			JSONNode vPrice = ArenaShop(c.I(5), (int)TM_ShopGoodsType.ArenaPoint);
			if (Count(vAcc, c.I(5) == 1 ? m_iArenaKey : m_iOdin) < vPrice["PriceValue"].AsInt)
				return Result(c.I(5) == 1 ? -19 : -18);

			long lOther = m_vState.m_vArenaQueue.FirstOrDefault(l => l != vAcc.m_lSerialNO);
			m_vState.m_vArenaQueue.Remove(vAcc.m_lSerialNO);
			if (lOther == 0)
				m_vState.m_vArenaQueue.Add(vAcc.m_lSerialNO);
			else
			{
				m_vState.m_vArenaQueue.Remove(lOther);
				int iSerial = ++m_vState.m_iLastArenaSerial;
				m_vState.m_dicArenaMatch[vAcc.m_lSerialNO] = (lOther, iSerial);
				m_vState.m_dicArenaMatch[lOther] = (vAcc.m_lSerialNO, iSerial);
			}
			return Answer(0, One(R("Result", 0)), One(R("Target No", lOther, "Serial No", lOther == 0 ? 0 : m_vState.m_iLastArenaSerial)));
		}

		// the opponent the account was paired with, if any
		JSONNode ArenaMatch(long lAccount)
		{
			(long lTarget, int iSerial) = m_vState.m_dicArenaMatch.TryGetValue(lAccount, out var v) ? v : (0L, 0);
			return Answer(0, One(R("Target No", lTarget, "Serial No", iSerial)));
		}

		// v1 game DB, v2 account, v3 character: the wait is over; a bot of another account's character (none: serial 0, no nick)
		JSONNode ArenaBot(Call c)
		{
			m_vState.m_vArenaQueue.Remove(c.L(2));
			if (m_vState.m_dicArenaMatch.ContainsKey(c.L(2)))
				return ArenaMatch(c.L(2));
			Account vBot = ArenaRanks().FirstOrDefault(a => a.m_lSerialNO != c.L(2));
			if (vBot == null)
				return Answer(0, One(R("Target No", 0, "Serial No", 0, "NickName", string.Empty)));
			int iSerial = ++m_vState.m_iLastArenaSerial;
			m_vState.m_dicArenaMatch[c.L(2)] = (0L, iSerial);
			return CharInfo(vBot, vBot.MainChar(), One(R("Target No", 0, "Serial No", iSerial, "NickName", vBot.m_strNickName)));
		}

		// v1 game DB, v2 device, v3 account, v4 character, v5 fee type, v6 serial, v7 tutorial: the fee taken
		JSONNode ArenaPayment(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)) || !m_vState.m_dicArenaMatch.TryGetValue(vAcc.m_lSerialNO, out var vMatch) || vMatch.Item2 != c.I(6))
				return Result(-1);
			int iType = c.I(5) == 1 ? m_iArenaKey : m_iOdin, iPrice = ArenaShop(c.I(5), (int)TM_ShopGoodsType.ArenaPoint)["PriceValue"].AsInt;
			if (Count(vAcc, iType) < iPrice)
				return Result(c.I(5) == 1 ? -19 : -18);
			vAcc.m_dicResources[iType] = Count(vAcc, iType) - iPrice;
			m_vState.m_dicArenaMatch.Remove(vAcc.m_lSerialNO);
			ArenaRecord v = m_vState.Arena(vAcc.m_lSerialNO);
			v.m_iSerial = c.I(6);
			v.m_iFeeType = c.I(5);
			v.m_iLostStreak = 0;
			return Answer(0, One(R("Result", 0)), Resources(vAcc));
		}

		// v1 game DB, v2 account, v3 character, v4 serial, v5 win: the paid fight counted; a win pays the fee's arena
		// points, fame twice (a loss once); the league goes by the points; a loss answers the streak it broke
		JSONNode ArenaResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			ArenaRecord v = vAcc == null ? null : m_vState.Arena(vAcc.m_lSerialNO);
			if (v == null || v.m_iSerial == 0 || v.m_iSerial != c.I(4))
				return Result(-1);
			bool bWin = c.I(5) == 1;
			int iGain = bWin ? ArenaShop(v.m_iFeeType, (int)TM_ShopGoodsType.ArenaPoint)["Count"].AsInt : 0;
			v.m_iPoint += iGain;
			v.m_iLostStreak = bWin ? 0 : v.m_iStreak;
			v.m_iStreak = bWin ? v.m_iStreak + 1 : 0;
			v.m_iMaxStreak = Math.Max(v.m_iMaxStreak, v.m_iStreak);
			if (bWin) ++v.m_iWin; else ++v.m_iLoss;
			vAcc.m_dicResources[m_iFame] = Count(vAcc, m_iFame) + ArenaShop(v.m_iFeeType, (int)TM_ShopGoodsType.FamePoint)["Count"].AsInt * (bWin ? 2 : 1);
			v.m_iSerial = 0;
			return Answer(0, One(R("Result", 0, "League", League(v), "Win Count", bWin ? v.m_iStreak : v.m_iLostStreak, "Gain Point", iGain, "Gain Total", v.m_iPoint,
								   "Point", v.m_iPoint, "Result Win", bWin)), Resources(vAcc));
		}

		// v1 game DB, v2 device, v3 account, v4 serial, v5 odin: the streak the last loss broke (of two wins or more) back for
		// the odin; -18 too little odin
		JSONNode ArenaWinMaintain(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			ArenaRecord v = vAcc == null || !IsOwnDevice(vAcc, c.S(2)) ? null : m_vState.Arena(vAcc.m_lSerialNO);
			if (v == null || v.m_iLostStreak < 2)
				return Result(-1);
			if (Count(vAcc, m_iOdin) < m_iMaintainOdin)
				return Result(-18);
			vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - m_iMaintainOdin;
			v.m_iStreak = v.m_iLostStreak;
			v.m_iLostStreak = 0;
			return Answer(0, One(R("Result", 0)), Resources(vAcc));
		}

		// v1 game DB, v2 device, v3 account, v4 odin: a fallen bot partner back up for the odin; -10 too little odin
		JSONNode BotRevival(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(-1);
			if (Count(vAcc, m_iOdin) < m_iBotRevivalOdin)
				return Result(-10);
			vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - m_iBotRevivalOdin;
			return Answer(0, One(R("Result", 0)), Resources(vAcc));
		}

		// the champion: the first of the ranks once it holds points (none: Char No 0)
		Account ArenaChampion() => ArenaRanks().FirstOrDefault(a => m_vState.Arena(a.m_lSerialNO).m_iPoint > 0);

		// v1 game DB, v2 character: the champion's
		JSONNode ArenaChampionInfo(Call c)
		{
			Row vChar = ArenaChampion()?.MainChar();
			return vChar == null || vChar.L("Serial No") != c.L(2) ? Result(-1) : CharInfo(ArenaChampion(), vChar);
		}

		// a character's class, EXP and its account's guild (none: "", -1)
		Row CharHead(Account a, Row vChar)
		{
			Guild g = m_vState.FindGuild(a.m_iGuildNo);
			return R("EXP", vChar.L("EXP"), "CLASS ID", vChar.L("Class ID"), "Guild Name", g?.m_strName ?? string.Empty, "Guild Symbol", g?.m_iSymbol ?? -1);
		}

		// after the tables given first: a character's class, EXP, guild, gear (what it wears, else what it holds) and skills
		JSONNode CharInfo(Account a, Row vChar, params IEnumerable<IDictionary<string, string>>[] vFirst)
		{
			List<Row> vGear = a.m_vITEMs.Where(v => v["Slot Index"] == vChar["Slot Index"]).ToList();
			if (vGear.Any(IsEquipped)) vGear = vGear.Where(IsEquipped).ToList();
			return Answer(0, vFirst.Concat(new IEnumerable<IDictionary<string, string>>[] { One(CharHead(a, vChar)),
						  vGear.Select(v => R("ITEM ID", v.L("Item ID"), "ITEM GRADE", v.L("Grade"), "ITEM LEVEL", v.L("Upgrade"), "OPTION 1", v.L("OptionID0"), "OPTION 2", v.L("OptionID1"),
											  "OPTION 3", v.L("OptionID2"), "OPTION RATE 1", v.L("OptionRateID0"), "OPTION RATE 2", v.L("OptionRateID1"), "OPTION RATE 3", v.L("OptionRateID2"))),
						  a.m_vSKILLs.Where(v => v["Slot Index"] == vChar["Slot Index"])
							.Select(v => R("SKILL ID", v["Skill ID"], "SKILL LEVEL 0", v.L("StatLevel0"), "SKILL LEVEL 1", v.L("StatLevel1"), "SKILL LEVEL 2", v.L("StatLevel2"))) }).ToArray());
		}

		// v1 game DB, v2 account, v3 character, v4 shop ID (the statue's buff row): once per the row's reset time (minutes);
		// the row's next time back
		JSONNode SculptureBuff(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			JSONNode vRow = ShopRow(c.I(4));
			if (vAcc == null || vRow == null || vAcc.m_dtSculptureBuff > DateTime.Now)
				return Result(-1);
			vAcc.m_dtSculptureBuff = DateTime.Now.AddMinutes(vRow["ResetTime"].AsInt);
			return Answer(0, One(R("Result", 0)), One(R("ID", c.I(4), "EnableTime", vAcc.m_dtSculptureBuff)));
		}
	}
}
