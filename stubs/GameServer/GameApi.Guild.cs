// Stand-in for the game's server (not the real server): the guild calls of the web API (tm_guild_*, the guild notice
// board), answered from the guilds it keeps and the rules of the shipped guild chart (price, capacity, recruit type,
// cool-down after leaving, skill points and levels), the territory and plunder war (the entry's key or odin, the points
// of guilds and members in each territory, the occupiers, targets and plunder results), with the refusal codes the
// client's handlers show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int	m_iMaxMember = (int)TM_GuildBasicType.MaxinumMember, m_iCreatePrice = (int)TM_GuildBasicType.CreatePrice, m_iCoolTime = (int)TM_GuildBasicType.AfterSecedeCoolTime, m_iNameMin = (int)TM_GuildBasicType.GuildNameMinLen,
					m_iNameMax = (int)TM_GuildBasicType.GuildNameMaxlen, m_iSkillResetPrice = (int)TM_GuildBasicType.GuildSkillResetPrice, m_iDescriptionMax = (int)TM_GuildBasicType.GuildDescriptionMaxLen;
		const byte	m_btOwner = 255;
		const int	m_iNoticePage = 7;
		const int	m_iTerritoryKey = (int)TM_ResourceType.Territory_key;

		// TM_GUILD_BASIC_CHART iData of a TM_GuildBasicType
		internal static bool IsPlunderStage(int iStage) { return ChartRow("TM_STAGE_CHART", iStage)?["btType"].AsInt == (int)TM_StageType.plunder; }
		static int GuildBasic(int iType) { return ChartRow("TM_GUILD_BASIC_CHART", iType)["iData"].AsInt; }

		void RegisterGuild()
		{
			m_dicAPIs["tm_guild_load"]				= GuildLoad;
			m_dicAPIs["tm_guild_recommend"]			= GuildRecommend;
			m_dicAPIs["tm_guild_search"]			= GuildSearch;
			m_dicAPIs["tm_guild_load_invite"]		= GuildLoadInvite;
			m_dicAPIs["tm_guild_save_invite"]		= GuildSaveInvite;
			m_dicAPIs["tm_guild_create"]			= GuildCreate;
			m_dicAPIs["tm_guild_load_member"]		= GuildLoadMember;
			m_dicAPIs["tm_guild_load_charinfo"]		= GuildCharInfo;
			m_dicAPIs["tm_guild_load_userinfo"]		= c => m_vState.Find(c.L(2)) is Account a && a.MainChar() != null ? CharInfo(a, a.MainChar()) : Answer(-1);
			m_dicAPIs["tm_guild_load_invite_friend"]	= GuildInviteFriends;
			m_dicAPIs["tm_guild_load_invite_friendinfo"]	= c => FriendCharList(c, FriendsOf(m_vState.Find(c.L(2))));
			m_dicAPIs["tm_guild_save_member"]		= GuildSaveMember;
			m_dicAPIs["tm_guild_load_ask"]			= GuildLoadAsk;
			m_dicAPIs["tm_guild_load_skill"]		= c => Answer(0, SkillRows(m_vState.FindGuild(c.I(2))));
			m_dicAPIs["tm_guild_save_information"]	= GuildSaveInformation;
			m_dicAPIs["tm_guild_load_rank"]			= GuildLoadRank;
			m_dicAPIs["tm_save_guild_notice_1"]		= GuildSaveNotice;
			m_dicAPIs["tm_load_guild_notice_1"]		= GuildLoadNotice;
			m_dicAPIs["tm_guild_load_territoryrank"]	= GuildTerritoryRank;
			m_dicAPIs["tm_guild_load_terrimemberrank"]	= GuildTerriMemberRank;
			m_dicAPIs["tm_guild_save_recommandterritory"]	= GuildSaveTargets;
			m_dicAPIs["tm_guild_territory_join"]		= GuildWarEntry;
			m_dicAPIs["tm_guild_plunder_start"]			= GuildWarEntry;
			m_dicAPIs["tm_guild_territory_result"]		= GuildTerritoryResult;
			m_dicAPIs["tm_guild_plunder_result"]		= GuildPlunderResult;
			m_dicAPIs["tm_guild_load_plunderresult"]	= GuildLoadPlunderResult;
		}

		static string Unescape(string s) { return WebUtility.UrlDecode(s ?? string.Empty); }

		// a guild as the lists show it (TM_GuildListDATA)
		Row GuildRow(Guild g)
		{
			return R("Guild No", g.m_iGuildNo, "Symbol", g.m_iSymbol, "Honor", g.m_iHonor, "Name", g.m_strName, "Type", 1, "Region", g.m_iRegion,
					 "Recruit Type", g.m_btRecruitType, "Recruit Level", g.m_btRecruitLevel, "Description", g.m_strDescription,
					 "Update Time", g.m_dtUpdate, "Create Time", g.m_dtCreate, "Member Count", g.m_vMembers.Count);
		}

		IEnumerable<Row> SkillRows(Guild g)
		{
			if (g == null) return new Row[0];
			return Enumerable.Range(0, g.m_vSkillLevels.Length).Select(i => R("GuildID", g.m_iGuildNo, "SkillID", i + 1, "Level", g.m_vSkillLevels[i]));
		}

		int SecondsSinceLeft(Account vAcc)
		{
			return vAcc.m_dtGuildLeft == DateTime.MinValue ? 0 : (int)Math.Min(int.MaxValue, (DateTime.Now - vAcc.m_dtGuildLeft).TotalSeconds);
		}

		bool InCoolTime(Account vAcc)
		{
			return vAcc.m_dtGuildLeft != DateTime.MinValue && (DateTime.Now - vAcc.m_dtGuildLeft).TotalSeconds < GuildBasic(m_iCoolTime);
		}

		// v2 account: GuildNo, my grade, seconds since I left; the guild and its four skills
		JSONNode GuildLoad(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);
			Guild g = m_vState.FindGuild(vAcc.m_iGuildNo);
			Row vMe = R("GuildNo", g != null ? g.m_iGuildNo : 0, "My Grade", vAcc.m_btGuildGrade, "My DeletedSecond", SecondsSinceLeft(vAcc));
			if (g == null)
				return Answer(0, One(vMe));
			Row vGuild = R("Name", g.m_strName, "Type", 1, "Honor", g.m_iHonor, "SkillPoint", g.m_iSkillPoint, "Symbol", g.m_iSymbol, "Region", g.m_iRegion,
						   "Recruit Type", g.m_btRecruitType, "Recruit Level", g.m_btRecruitLevel, "Description", g.m_strDescription,
						   "Update Time", g.m_dtUpdate, "Create Time", g.m_dtCreate, "Terri1", g.m_vTargets[0], "Terri2", g.m_vTargets[1]);
			return Answer(0, One(vMe), One(vGuild), SkillRows(g));
		}

		// v2 account: the guilds that invited me, then the guilds with room that I am not in, the most honoured first
		JSONNode GuildRecommend(Call c)
		{
			long lAcc = c.L(2);
			int iMax = GuildBasic(m_iMaxMember);
			List<Guild> vAll = m_vState.m_dicGuilds.Values.ToList();
			IEnumerable<Row> vInvites = vAll.Where(g => g.m_vInvites.Contains(lAcc)).Select(GuildRow);
			IEnumerable<Row> vOthers = vAll.Where(g => !g.m_vInvites.Contains(lAcc) && !g.m_vMembers.Contains(lAcc) && g.m_vMembers.Count < iMax)
										   .OrderByDescending(g => g.m_iHonor).ThenBy(g => g.m_iGuildNo).Take(20).Select(GuildRow);
			return Answer(0, vInvites, vOthers, new Row[0]);
		}

		// v2 escaped name: the guild of that name (none: an empty table)
		JSONNode GuildSearch(Call c)
		{
			string strName = Unescape(c.S(2)).Trim();
			return Answer(0, m_vState.m_dicGuilds.Values.Where(g => string.Equals(g.m_strName, strName, StringComparison.OrdinalIgnoreCase)).Select(GuildRow));
		}

		// v2 account: the guilds I asked to join
		JSONNode GuildLoadInvite(Call c)
		{
			long lAcc = c.L(2);
			return Answer(0, m_vState.m_dicGuilds.Values.Where(g => g.m_vAsks.Contains(lAcc)).Select(GuildRow));
		}

		// v2 action (1 ask/join, 4 cancel my ask or refuse an invitation, 5 accept an invitation; by an officer: 3 accept
		// an ask, 0 refuse it, 2 invite), v3 the asking/invited account, v4 guild. Status 1: the account is a member now.
		// -103 no such guild, -105 full, -106 already in a guild, -107 left a guild too lately, -110 invitation only,
		// -1102 no such ask or invitation
		JSONNode GuildSaveInvite(Call c)
		{
			int iAction = c.I(2);
			Account vAcc = m_vState.Find(c.L(3));
			Guild g = m_vState.FindGuild(c.I(4));
			if (vAcc == null || g == null)
				return GuildResult(-103);

			int iStatus = 0;
			switch (iAction)
			{
			case 1:
			case 5:
			case 3:
				if (vAcc.m_iGuildNo != 0)					return GuildResult(-106);
				if (g.m_vMembers.Count >= GuildBasic(m_iMaxMember))	return GuildResult(-105);
				if (InCoolTime(vAcc))						return GuildResult(-107);
				if (iAction == 5 && !g.m_vInvites.Contains(vAcc.m_lSerialNO))	return GuildResult(-1102);
				if (iAction == 3 && !g.m_vAsks.Contains(vAcc.m_lSerialNO))		return GuildResult(-1102);
				if (iAction == 1 && g.m_btRecruitType == 2)	return GuildResult(-110);
				if (iAction == 1 && g.m_btRecruitType == 1)
				{
					if (!g.m_vAsks.Contains(vAcc.m_lSerialNO)) g.m_vAsks.Add(vAcc.m_lSerialNO);
					break;
				}
				m_vState.JoinGuild(g, vAcc, 0);
				iStatus = 1;
				break;
			case 4:
			case 0:
				g.m_vAsks.Remove(vAcc.m_lSerialNO);
				g.m_vInvites.Remove(vAcc.m_lSerialNO);
				break;
			case 2:
				if (vAcc.m_iGuildNo != 0)					return GuildResult(-106);
				if (!g.m_vInvites.Contains(vAcc.m_lSerialNO)) g.m_vInvites.Add(vAcc.m_lSerialNO);
				break;
			default:
				return GuildResult(-1);
			}
			return Answer(0, One(R("Result", 0)), One(R("Status", iStatus)));
		}

		static JSONNode GuildResult(int iResult) { return Answer(0, One(R("Result", iResult))); }

		// v2 account, v3 price (the chart's is taken), v4 escaped name, v5 type, v6 symbol, v7 region, v8 recruit type, v9 level:
		// -2 not enough gold, -102 name taken, -103 name too short or long, -104 already in a guild, -1103 left a guild too lately
		JSONNode GuildCreate(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return GuildResult(-1);

			string strName = Unescape(c.S(4)).Trim();
			int iPrice = GuildBasic(m_iCreatePrice);
			long lGold = Count(vAcc, m_iGold);
			if (vAcc.m_iGuildNo != 0)	return GuildResult(-104);
			if (lGold < iPrice)		return GuildResult(-2);
			if (InCoolTime(vAcc))		return GuildResult(-1103);
			if (strName.Length < GuildBasic(m_iNameMin) || strName.Length > GuildBasic(m_iNameMax))	return GuildResult(-103);
			if (m_vState.m_dicGuilds.Values.Any(g => string.Equals(g.m_strName, strName, StringComparison.OrdinalIgnoreCase)))	return GuildResult(-102);

			vAcc.m_dicResources[m_iGold] = lGold - iPrice;
			Guild vGuild = m_vState.NewGuild(strName, GuildBasic(11));
			vGuild.m_iSymbol = c.I(6);
			vGuild.m_iRegion = c.I(7);
			vGuild.m_btRecruitType = (byte)c.I(8);
			vGuild.m_btRecruitLevel = (byte)c.I(9);
			m_vState.JoinGuild(vGuild, vAcc, m_btOwner);
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iGold)));
		}

		// v2 guild: the members (Login Date: seconds since the account left the town, 0 = there now)
		JSONNode GuildLoadMember(Call c)
		{
			Guild g = m_vState.FindGuild(c.I(2));
			if (g == null)
				return Answer(0, new Row[0]);
			return Answer(0, g.m_vMembers.Select(m_vState.Find).Select(a => R("Member ID", a.m_lSerialNO, "Name", a.m_strNickName, "Grade", a.m_btGuildGrade,
				"Honor", a.m_iGuildHonor, "Game DB", m_iGameDB, "Login Date", GameState.LoginAge(a), "Join Date", 0)));
		}

		// v2 guild, v3 0 members / 1 the accounts asking to join: the level (EXP) and class of each one's character
		JSONNode GuildCharInfo(Call c)
		{
			Guild g = m_vState.FindGuild(c.I(2));
			if (g == null)
				return Answer(0, new Row[0]);
			return Answer(0, (c.I(3) == 1 ? g.m_vAsks : g.m_vMembers).Select(m_vState.Find).Select(a => CharRow(a, "Member ID", "Exp", "Class ID")));
		}

		Row CharRow(Account a, string strID, string strExp, string strClass)
		{
			Row vChar = a.Char(a.m_btSlotIndex) ?? a.m_vCHARs.FirstOrDefault(v => v != null) ?? new Row();
			return R(strID, a.m_lSerialNO, strExp, vChar.L("EXP"), strClass, vChar.L("Class ID"));
		}

		// v2 account: its friends, to be invited (their level and class: tm_guild_load_invite_friendinfo)
		JSONNode GuildInviteFriends(Call c)
		{
			return Answer(0, FriendsOf(m_vState.Find(c.L(2))).Select(UserRow));
		}

		// an account in a guild's lists of people: its name and time since log-out
		Row UserRow(Account a) => R("User ID", a.m_lSerialNO, "User Name", a.m_strNickName, "Game DB", m_iGameDB, "Login Date", GameState.LoginAge(a));

		// v2 guild: the accounts asking to join
		JSONNode GuildLoadAsk(Call c)
		{
			Guild g = m_vState.FindGuild(c.I(2));
			if (g == null)
				return Answer(0, new Row[0]);
			return Answer(0, g.m_vAsks.Select(m_vState.Find).Select(UserRow));
		}

		// v2 action (1 grade v5, 2 skill v6 up, 3 send v4 away / leave when v4 is the owner's last, 4 skills reset, 5 claim owner), v3 guild, v4 member
		// (in 2 and 4 the one who asks): -103 no such guild or member, -110 the owner leaves with members or one not the owner sets the skills,
		// -1102 no skill point or at the skill's top, -1104 not enough odin
		JSONNode GuildSaveMember(Call c)
		{
			Guild g = m_vState.FindGuild(c.I(3));
			Account vMember = m_vState.Find(c.L(4));
			if (g == null || vMember == null || !g.m_vMembers.Contains(vMember.m_lSerialNO))
				return GuildResult(-103);
			if ((c.I(2) == 2 || c.I(2) == 4) && vMember.m_btGuildGrade != m_btOwner)
				return GuildResult(-110);

			List<Row> vResources = new List<Row>();
			switch (c.I(2))
			{
			case 1:
				byte btGrade = (byte)c.I(5);
				if (btGrade == m_btOwner)
				{
					foreach (Account a in g.m_vMembers.Select(m_vState.Find).Where(a => a.m_btGuildGrade == m_btOwner))
						a.m_btGuildGrade = 200;
				}
				vMember.m_btGuildGrade = btGrade;
				break;
			case 2:
				int iSkill = c.I(6) - 1;
				if (iSkill < 0 || iSkill >= g.m_vSkillLevels.Length)	return GuildResult(-103);
				JSONNode vSkill = ChartRow("TM_GUILD_SKILL_CHART", iSkill + 1);
				if (g.m_iSkillPoint < vSkill["iNeedPoint"].AsInt || g.m_vSkillLevels[iSkill] >= vSkill["iMaxLevel"].AsInt)	return GuildResult(-1102);
				g.m_iSkillPoint -= vSkill["iNeedPoint"].AsInt;
				g.m_vSkillLevels[iSkill]++;
				break;
			case 3:
				if (vMember.m_btGuildGrade == m_btOwner && g.m_vMembers.Count > 1)	return GuildResult(-110);
				m_vState.LeaveGuild(g, vMember);
				break;
			case 4:
				Account vOwner = g.m_vMembers.Select(m_vState.Find).First(a => a.m_btGuildGrade == m_btOwner);
				int iPrice = GuildBasic(m_iSkillResetPrice);
				long lOdin = Count(vOwner, m_iOdin);
				if (lOdin < iPrice)	return GuildResult(-1104);
				vOwner.m_dicResources[m_iOdin] = lOdin - iPrice;
				for (int i = 0; i < g.m_vSkillLevels.Length; i++)
					g.m_iSkillPoint += g.m_vSkillLevels[i] * ChartRow("TM_GUILD_SKILL_CHART", i + 1)["iNeedPoint"].AsInt;
				Array.Clear(g.m_vSkillLevels, 0, g.m_vSkillLevels.Length);
				vResources.Add(Resource(vOwner, m_iOdin));
				break;
			case 5:
				foreach (Account a in g.m_vMembers.Select(m_vState.Find).Where(a => a.m_btGuildGrade == m_btOwner))
					a.m_btGuildGrade = 0;
				vMember.m_btGuildGrade = m_btOwner;
				break;
			default:
				return GuildResult(-1);
			}
			return Answer(0, One(R("Result", 0)), vResources, One(R("Skill Point", g.m_iSkillPoint)));
		}

		// v2 account (an officer who may set the guild), v3 region, v4 recruit type, v5 level, v6 escaped description:
		// -1 not in a guild or no right to set it, -2 description too long
		JSONNode GuildSaveInformation(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			if (g == null || !CanDo(vAcc, "btCanGuildSetting"))
				return GuildResult(-1);
			string strText = Unescape(c.S(6));
			if (strText.Length > GuildBasic(m_iDescriptionMax))
				return GuildResult(-2);
			g.m_iRegion = c.I(3);
			g.m_btRecruitType = (byte)c.I(4);
			g.m_btRecruitLevel = (byte)c.I(5);
			g.m_strDescription = strText;
			g.m_dtUpdate = DateTime.Now;
			return GuildResult(0);
		}

		// the account's grade holds the right (TM_GUILD_POSITION_CHART)
		bool CanDo(Account vAcc, string strRight)
		{
			ChartRow("TM_GUILD_POSITION_CHART", 1);
			JSONNode vPosition = s_dicCharts["TM_GUILD_POSITION_CHART"].Values.FirstOrDefault(v => v["btPositionCode"].AsInt == vAcc.m_btGuildGrade);
			return vPosition != null && vPosition[strRight].AsInt == 1;
		}

		// v2 account, v3 page: the guilds by honour, 20 a page; my guild's rank and honour, my honour, the member count
		JSONNode GuildLoadRank(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			List<Guild> vRanked = m_vState.m_dicGuilds.Values.OrderByDescending(g => g.m_iHonor).ThenBy(g => g.m_iGuildNo).ToList();
			IEnumerable<Row> vPage = vRanked.Skip(Math.Max(0, c.I(3)) * 20).Take(20).Select(g =>
			{
				Row v = GuildRow(g);
				v["Rank"] = Text(vRanked.IndexOf(g) + 1);
				return v;
			});
			Guild vMine = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			return Answer(0, vPage, One(R("Guild Rank", vMine != null ? vRanked.IndexOf(vMine) + 1 : 0, "Guild Honor", vMine?.m_iHonor ?? 0,
										  "My Honor", vAcc?.m_iGuildHonor ?? 0, "iSecond", 0, "Member Count", vMine?.m_vMembers.Count ?? 0)));
		}

		// v2 account, v3 territory, v4 page (-1 the rivals nearest above the account's guild, all when it holds no points): the page, the guilds by their
		// points in the territory, 20 a page, the seconds to the weekly reset
		JSONNode GuildTerritoryRank(Call c)
		{
			JSONNode vInfo = LoadTerritoryInfo(c);
			Account vAcc = m_vState.Find(c.L(2));
			List<Guild> vRanked = m_vState.TerritoryRanking(c.I(3));
			int iMine = vRanked.FindIndex(g => g.m_iGuildNo == vAcc?.m_iGuildNo);
			int iPage = c.I(4) < 0 ? Math.Max(0, iMine) / 20 : c.I(4);
			IEnumerable<Row> vRows = (c.I(4) < 0 ? vRanked.Take(iMine < 0 ? vRanked.Count : iMine).Reverse().Take(20) : vRanked.Skip(iPage * 20).Take(20)).Select(g =>
			{
				Row v = GuildRow(g);
				v["Rank"] = Text(vRanked.IndexOf(g) + 1);
				v["Point"] = Text(g.m_dicTerritoryPoints[c.I(3)]);
				return v;
			});
			return Answer(0, One(R("Page", iPage)), vRows, One(R("iSecond", vInfo["table2"][0]["iSecond"].AsInt)));
		}

		// each territory's occupier: the guild with the most points in it this week
		IEnumerable<Row> TerritoryOccupiers()
		{
			ChartRow("TM_GUILD_TERRITORY_MAP_CHART", 0);		// the charts read
			return s_dicCharts["TM_GUILD_TERRITORY_MAP_CHART"].Keys.Select(i => new { i, g = m_vState.TerritoryRanking(i).FirstOrDefault() }).Where(v => v.g != null)
					.Select(v => R("Territory", v.i, "GuildNo", v.g.m_iGuildNo, "GuildName", v.g.m_strName, "GuildSymbol", v.g.m_iSymbol, "Point", v.g.m_dicTerritoryPoints[v.i]));
		}

		// the account's guild in each territory where it holds points: its points, rank, and the points of the guild above
		IEnumerable<Row> TerritoryPoints(Account vAcc)
		{
			Guild vMine = m_vState.FindGuild(vAcc.m_iGuildNo);
			if (vMine == null)
				return new Row[0];
			return vMine.m_dicTerritoryPoints.Keys.Select(i =>
			{
				List<Guild> vRanked = m_vState.TerritoryRanking(i);
				int iRank = vRanked.IndexOf(vMine);
				return R("Territory", i, "Point", vMine.m_dicTerritoryPoints[i], "Rank", iRank + 1, "UpperPoint", iRank > 0 ? vRanked[iRank - 1].m_dicTerritoryPoints[i] : 0);
			});
		}

		// v2 territory, v3 guild: the guild's members by their points in the territory this week
		JSONNode GuildTerriMemberRank(Call c)
		{
			Guild g = m_vState.FindGuild(c.I(3));
			if (g == null)
				return Answer(0, new Row[0]);
			int iTerritory = c.I(2), iRank = 0;
			return Answer(0, g.m_vMembers.Select(m_vState.Find).OrderByDescending(a => a.m_dicTerritoryPoints.TryGetValue(iTerritory, out int i) ? i : 0).ToList()
					.Select(a => R("Rank", ++iRank, "AccNo", a.m_lSerialNO, "Name", a.m_strNickName, "Game DB", m_iGameDB,
								   "Point", a.m_dicTerritoryPoints.TryGetValue(iTerritory, out int i) ? i : 0, "Login Date", GameState.LoginAge(a), "Honor", a.m_iGuildHonor, "Grade", a.m_btGuildGrade)));
		}

		// v2 account, v3/v4 the target territories (-1, -1: the server picks the two held with the fewest points, then the free
		// ones): the guild's targets. -1 not in a guild or no right to set them
		JSONNode GuildSaveTargets(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			if (g == null || (c.I(3) >= 0 && !CanDo(vAcc, "btCanGuildSetting") && vAcc.m_btGuildGrade != m_btOwner))
				return GuildResult(-1);
			if (c.I(3) < 0)
			{
				ChartRow("TM_GUILD_TERRITORY_MAP_CHART", 0);
				int[] vPicks = s_dicCharts["TM_GUILD_TERRITORY_MAP_CHART"].Keys
								.OrderBy(i => m_vState.TerritoryRanking(i).Select(v => v.m_dicTerritoryPoints[i]).DefaultIfEmpty(int.MaxValue).First()).ToArray();
				g.m_vTargets = new[] { vPicks.ElementAtOrDefault(0), vPicks.ElementAtOrDefault(1) };
			}
			else
				g.m_vTargets = new[] { c.I(3), c.I(4) };
			return Answer(0, One(R("Result", 0, "Terri1", g.m_vTargets[0], "Terri2", g.m_vTargets[1])));
		}

		// v3 account, v5 stage, v6 1 odin / 0 territory key (the stage's entry count of it), v7 a plunder's 1 attack / 0 defence:
		// the war's stage entered. -101 not enough odin, -102 not enough keys
		JSONNode GuildWarEntry(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			JSONNode vStage = ChartRow("TM_STAGE_CHART", c.I(5));
			if (vAcc == null || vStage == null || m_vState.FindGuild(vAcc.m_iGuildNo) == null)
				return GuildResult(-1);
			int iType = c.I(6) == 1 ? m_iOdin : m_iTerritoryKey;
			long lHave = Count(vAcc, iType), lPrice = vStage["lUseAdventurePoint"].AsLong;
			if (lHave < lPrice)
				return GuildResult(iType == m_iOdin ? -101 : -102);
			vAcc.m_dicResources[iType] = lHave - lPrice;
			if (IsPlunderStage(c.I(5))) m_vServer.a_vSocket.MoveToPlunder(vAcc.m_lSerialNO, c.I(7) == 1);
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, iType)), new Row[0], new Row[0]);
		}

		void AddTerritoryPoints(Guild g, Account vAcc, int iTerritory, int iPoint)
		{
			g.m_dicTerritoryPoints[iTerritory] = Math.Max(0, (g.m_dicTerritoryPoints.TryGetValue(iTerritory, out int i) ? i : 0) + iPoint);
			if (vAcc != null)
				vAcc.m_dicTerritoryPoints[iTerritory] = (vAcc.m_dicTerritoryPoints.TryGetValue(iTerritory, out int j) ? j : 0) + iPoint;
		}

		// the gold of the territory's map for its holder at the war's end
		internal static long TerritoryGold(int iTerritory) { return ChartRow("TM_GUILD_TERRITORY_MAP_CHART", iTerritory)["iGoldMin"].AsLong; }
		// the fame of a rank below the holder's (none past the chart's ranks)
		internal static long TerritoryFame(int iRank) { return ChartRow("TM_TERRITORY_REWARD_CHART", iRank)?["fRewardFame"].AsLong ?? 0; }

		// v3 account, v5 stage, v6 territory, v7 the points won in the stage: the points go to the account and its guild
		JSONNode GuildTerritoryResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			if (g == null || ChartRow("TM_GUILD_TERRITORY_MAP_CHART", c.I(6)) == null)
				return GuildResult(-1);
			AddTerritoryPoints(g, vAcc, c.I(6), Math.Max(0, c.I(7)));
			return Answer(0, One(R("Result", 0)), new Row[0], new Row[0]);
		}

		// v3 account, v6 the plundered guild (the account's own when it defends), v7 territory, v8 won, v9 points: a won attack
		// takes the points from the plundered guild's; the plunder is kept for both guilds' results
		JSONNode GuildPlunderResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null, vTarget = m_vState.FindGuild(c.I(6));
			int iTerritory = c.I(7), iPoint = Math.Max(0, c.I(9));
			if (g == null || vTarget == null)
				return GuildResult(-1);
			if (vTarget != g)
			{
				bool bSuccess = c.I(8) == 1;
				if (bSuccess)
				{
					iPoint = Math.Min(iPoint, vTarget.m_dicTerritoryPoints.TryGetValue(iTerritory, out int i) ? i : 0);
					AddTerritoryPoints(vTarget, null, iTerritory, -iPoint);
					AddTerritoryPoints(g, vAcc, iTerritory, iPoint);
				}
				m_vState.m_vPlunders.Add(new Plunder { m_iTerritory = iTerritory, m_iAttacker = g.m_iGuildNo, m_iDefender = vTarget.m_iGuildNo, m_bSuccess = bSuccess, m_iPoint = bSuccess ? iPoint : 0 });
			}
			return Answer(0, One(R("Result", 0)), new Row[0]);
		}

		// v2 territory, v3 guild: the plunders the guild suffered (the attackers), then those it made (the plundered)
		JSONNode GuildLoadPlunderResult(Call c)
		{
			Func<Plunder, int, Row> fnRow = (p, iOther) =>
			{
				Guild o = m_vState.FindGuild(iOther);
				return R("GuildNo", iOther, "GuildName", o?.m_strName ?? string.Empty, "GuildSymbol", o?.m_iSymbol ?? 0, "Result", p.m_bSuccess ? 1 : 0, "Point", p.m_iPoint);
			};
			List<Plunder> vHere = m_vState.m_vPlunders.Where(p => p.m_iTerritory == c.I(2)).ToList();
			return Answer(0, vHere.Where(p => p.m_iDefender == c.I(3)).Select(p => fnRow(p, p.m_iAttacker)), vHere.Where(p => p.m_iAttacker == c.I(3)).Select(p => fnRow(p, p.m_iDefender)));
		}

		// v2 writer, v3 0 write / 1 remove, v4 notice number, v5 0 notice / 1 normal, v6/v7 escaped title and text: the first page
		JSONNode GuildSaveNotice(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			if (g == null)
				return Answer(-1);
			if (c.I(3) == 1)
				g.m_vNotices.RemoveAll(n => n.m_iSeqNo == c.I(4));
			else
				g.m_vNotices.Add(new GuildNotice { m_iSeqNo = m_vState.NewNoticeNo(), m_lAccNo = vAcc.m_lSerialNO, m_btType = (byte)c.I(5), m_strTitle = c.S(6), m_strText = c.S(7) });
			return Answer(0, NoticePage(g, int.MaxValue));
		}

		// v2 account, v3 the notices before this number: a page of them, the newest first
		JSONNode GuildLoadNotice(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			Guild g = vAcc != null ? m_vState.FindGuild(vAcc.m_iGuildNo) : null;
			if (g == null)
				return Answer(0, new Row[0]);
			return Answer(0, NoticePage(g, c.I(3)));
		}

		IEnumerable<Row> NoticePage(Guild g, int iBefore)
		{
			return g.m_vNotices.Where(n => n.m_iSeqNo < iBefore).OrderByDescending(n => n.m_iSeqNo).Take(m_iNoticePage)
					.Select(n => R("SeqNo", n.m_iSeqNo, "AccountNo", n.m_lAccNo, "NickName", m_vState.Find(n.m_lAccNo)?.m_strNickName ?? string.Empty, "Type", n.m_btType,
								   "Title", n.m_strTitle, "Text", n.m_strText, "Second", (int)(DateTime.Now - n.m_dtWrite).TotalSeconds));
		}
	}
}
