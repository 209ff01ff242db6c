// Stand-in for the game's server (not the real server): mission rewards, with the next attendance day, taken
// from the shipped mission chart and the account's kept missions; rankings, buffs, the account's deletion; the
// coupon and customer-centre web pages under its data address.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int	m_iAttendStartID	= TM_MissionMGR.m_iATTEND_START_ID;
		const int	m_iAttendEndID		= TM_MissionMGR.m_iATTEND_END_ID;
		const int	m_iNotRewardable	= -3;		// an unknown, unfinished or already rewarded mission
		const int	m_iPenaltyGoods		= (int)TM_ShopGoodsType.penalty;
		const int	m_iCouponMail		= (int)TM_MailType.coupon;

		// TM_MissionRewardType -> TM_ResourceType (gold, cash, advpoint, potion, suppress, item, halcon, exp/gold/item boost, fame, random halcon, key)
		static readonly int[] m_vRewardResources = { (int)TM_ResourceType.gold, (int)TM_ResourceType.odin, (int)TM_ResourceType.adv_point, (int)TM_ResourceType.hp_potion, (int)TM_ResourceType.suppress_boost, 0, 0,
			(int)TM_ResourceType.exp_boost, (int)TM_ResourceType.gold_boost, (int)TM_ResourceType.item_boost, (int)TM_ResourceType.fame, 0, (int)TM_ResourceType.mysterybox_key };

		void AddMissionsAPIs()
		{
			m_dicAPIs.Add("tm_mission_getreward", MissionGetReward);
			m_dicAPIs.Add("tm_delete_account", DeleteAccount);
			m_dicAPIs.Add("tm_ranking_character", RankingCharacter);
			m_dicAPIs.Add("tm_ranking_equipment", RankingEquipment);
			m_dicAPIs.Add("tm_iteminfo", ItemInfo);
			m_dicAPIs.Add("tm_save_buff", SaveBuff);
		}

		// v1 game DB, v2 device id, v3 account number, v4 client ticks, v5 mission GUID, v6 character number:
		// a finished, unrewarded mission gives its chart reward; an attendance day stamps the next day from today
		JSONNode MissionGetReward(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);

			if (!vAcc.m_dicMISSIONs.TryGetValue(c.L(5), out Row vMission) || vMission.L("Complete") != 1 || vMission.L("Rewarded") != 0)
				return Result(m_iNotRewardable);

			int iMissionID = (int)vMission.L("Mission ID");
			JSONNode vData = ChartRow("TM_MISSION_CHART", iMissionID);
			if (vData == null)
				return Result(m_iNotRewardable);

			int iRewardType = vData["btRewardType"].AsInt;
			int iResource = iRewardType < m_vRewardResources.Length ? m_vRewardResources[iRewardType] : 0;
			if (iResource > 0)
			{
				vAcc.m_dicResources.TryGetValue(iResource, out long lCount);
				vAcc.m_dicResources[iResource] = lCount + vData["iRewardValue"].AsLong;
			}
			vMission["Rewarded"] = "1";

			// the next day is the attendance mission linked to this one
			List<Row> vMissions = new List<Row> { vMission };
			JSONNode vNextData = s_dicCharts["TM_MISSION_CHART"].Values.FirstOrDefault(v => v["iLinkMission"].AsInt == iMissionID);
			Row vNext = vNextData == null ? null : vAcc.m_dicMISSIONs.Values.FirstOrDefault(v => v.L("Mission ID") == vNextData["iID"].AsInt);
			if (iMissionID >= m_iAttendStartID && iMissionID <= m_iAttendEndID && vNext != null)
			{
				vNext["CreateTick"] = Text(new DateTime(c.L(4)).Date.Ticks);
				vMissions.Add(vNext);
			}
			return Answer(0, One(R("Result", 0)), Resources(vAcc), vMissions, new Row[0], new Row[0]);
		}

		// v1 account number: the account goes, with its nick name, out of its guild (-1: a guild's master, -2: no such account)
		JSONNode DeleteAccount(Call c)
		{
			Account vAcc = m_vState.Find(c.L(1));
			Guild vGuild = vAcc == null ? null : m_vState.FindGuild(vAcc.m_iGuildNo);
			if (vGuild != null && vAcc.m_btGuildGrade == m_btOwner)
				return Result(-1);
			if (vGuild != null)
				m_vState.LeaveGuild(vGuild, vAcc);
			return Result(m_vState.m_dicAccounts.Remove(c.L(1)) ? 0 : -2);
		}

		const int	m_iRankPage	= 20;	// TM_TotalRankingCtrl.MAXIMUM_ITEM_COUNT

		// v1 game DB, v2 character number, v3 class (0: all), v4 page: the characters of every account by EXP
		JSONNode RankingCharacter(Call c)
		{
			var vRanked = m_vState.m_dicAccounts.Values.SelectMany(a => a.m_vCHARs.Where(r => r != null && (c.I(3) == 0 || r.L("Class ID") == c.I(3))), (a, r) => (a, r))
													   .OrderByDescending(v => v.r.L("EXP")).ThenBy(v => v.r.L("Serial No"));
			return RankPage(vRanked.Select(v => R("strNickName", v.a.m_strNickName, "btClassID", v.r.L("Class ID"), "lEXP", v.r.L("EXP"), "lCharNo", v.r.L("Serial No"), "btGameDB", m_iGameDB)),
							"lCharNo", c.L(2), c.I(4));
		}

		// v1 game DB, v2 character number, v3 its item worn in the part, v4 part (TM_EquipPart), v5 page: the items the
		// characters of every account wear in the part, by grade, then upgrade
		JSONNode RankingEquipment(Call c)
		{
			var vRanked = from a in m_vState.m_dicAccounts.Values
						  from r in a.m_vCHARs.Where(r => r != null)
						  from v in a.m_vITEMs
						  where v["Slot Index"] == r["Slot Index"] && v.L("Gear SET" + r.L("Gear SET")) == 1 && ChartRow("TM_ITEM_CHART", (int)v.L("Item ID"))?["btEquipPartID"].AsInt == c.I(4)
						  orderby v.L("Grade") descending, v.L("Upgrade") descending, v.L("GUID")
						  select R("strNickName", a.m_strNickName, "btClassID", r.L("Class ID"), "lEXP", r.L("EXP"), "btGameDB", m_iGameDB,
								   "iItemID", v.L("Item ID"), "btGrade", v.L("Grade"), "btLevel", v.L("Upgrade"), "lItemNo", v.L("GUID"));
			return RankPage(vRanked, "lItemNo", c.L(3), c.I(5));
		}

		// v1 game DB, v2 item GUID: the item of whichever account holds it (none: an empty table)
		JSONNode ItemInfo(Call c)
		{
			return Answer(0, m_vState.m_dicAccounts.Values.SelectMany(a => a.m_vITEMs).Where(v => v.L("GUID") == c.L(2)).Take(1));
		}

		// the ranked rows' page (20 rows), the caller's own row found by its key (rank 0: not ranked), the seconds to the
		// refresh of the next hour
		static JSONNode RankPage(IEnumerable<Row> vRanked, string strKey, long lMine, int iPage)
		{
			List<Row> vRanks = vRanked.ToList();
			for (int i = 0; i < vRanks.Count; i++) vRanks[i]["iRank"] = Text(i + 1);
			Row vMine = vRanks.FirstOrDefault(v => v.L(strKey) == lMine) ?? R("iRank", 0);
			return Answer(0, One(vMine), vRanks.Skip(iPage * m_iRankPage).Take(m_iRankPage), One(R("iSecond", 3600 - DateTime.Now.Minute * 60 - DateTime.Now.Second)));
		}

		// v1 game DB, v2 account number, v3 TM_BuffState (0 entry, 1 release), v4 TM_BuffType, v5 its seconds (entry):
		// a released buff (the gold debuff) costs the odin of the shop's penalty goods; answered with the action done
		// (1 running, 2 removed) and the seconds left (-18: too little odin or no such buff)
		JSONNode SaveBuff(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Result(-1);

			int iBuff = c.I(4);
			if (c.I(3) == 0)
			{
				vAcc.m_dicBuffs[iBuff] = DateTime.Now.AddSeconds(c.L(5));
				return Answer(0, One(R("Result", 0, "Action", 1, "BuffID", iBuff, "Buff Time", c.L(5))));
			}
			long lCost = m_vState.m_vConfig["Shop"].Childs.First(v => v["GoodsType"].AsInt == m_iPenaltyGoods)["PriceValue"].AsLong;
			if (Count(vAcc, m_iOdin) < lCost || !vAcc.m_dicBuffs.Remove(iBuff))
				return Result(-18);
			vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - lCost;
			return Answer(0, One(R("Result", 0, "Action", 2, "BuffID", iBuff, "Buff Time", 0)));
		}

		// ------------------------------------------------------------------ web pages under the data address
		// coupon?id=<account ID>&type=<account type>&world=<world>: the coupon form, sent back with &code=<coupon>: a coupon
		// of server.json "Coupons" is taken once by an account, its goods sent as coupon mail (404: no such account or
		// coupon, 409: taken already); cs?id=...: the customer centre
		public byte[] WebPage(string strPage, NameValueCollection vQuery, HttpListenerResponse vResponse)
		{
			if (strPage != "coupon" && strPage != "cs")
				return null;

			string strBody;
			lock (m_vState)
			{
				Account vAcc = m_vState.FindByID(vQuery["id"] ?? string.Empty);
				JSONNode vCoupon = m_vState.m_vConfig["Coupons"].Childs.FirstOrDefault(v => v["Code"].Value == vQuery["code"]?.Trim().ToUpperInvariant());
				vResponse.StatusCode = vAcc == null || (vQuery["code"] != null && vCoupon == null) ? 404 : 200;
				if (vResponse.StatusCode == 404)
					strBody = "There is no such account or coupon.";
				else if (strPage == "cs")
					strBody = "Customer centre: write to us about the account " + WebUtility.HtmlEncode(vAcc.m_strAccountID) + ".";
				else if (vCoupon == null)
					strBody = "<form method=\"get\">" + string.Concat(vQuery.AllKeys.Select(k => "<input type=\"hidden\" name=\"" + WebUtility.HtmlEncode(k) + "\" value=\"" + WebUtility.HtmlEncode(vQuery[k]) + "\">"))
							+ "Coupon: <input name=\"code\"> <input type=\"submit\" value=\"Register\"></form>";
				else if (!vAcc.m_vCoupons.Add(vCoupon["Code"].Value))
				{
					vResponse.StatusCode = 409;
					strBody = "This coupon has been taken already.";
				}
				else
				{
					m_vState.AddMail(vAcc.m_lSerialNO, 0, m_iCouponMail, "text_key_mail_coupon", vCoupon["Title"].Value, vCoupon["Code"].Value, vCoupon["ResourceID"].AsInt, 0, vCoupon["Count"].AsLong);
					strBody = "The coupon's goods are in your mailbox.";
				}
			}
			return Encoding.UTF8.GetBytes("<html><body>" + strBody + "</body></html>");
		}
	}
}
