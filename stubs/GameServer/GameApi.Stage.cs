// Stand-in for the game's server (not the real server): the campaign's web calls. A stage start takes the
// adventure points, the consumables' gold and the boosts and rolls the drop grades; a stage result ranks the
// clear time against the stage's times, pays the stage's gold and EXP at the rank's rate with its units' drops (raised by a running hot time),
// counts the stage and checks the result flag the client encodes, and mails the reward of a level reached; a sweep's result
// pays each run its start kept as the sweep window counts it, with the boosts its start took; the drops the
// client reports then are checked against the start's grades and the drop groups and handed on by the commit; a revival takes the stage's odin. Everything is read from the shipped charts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int m_iAdvPoint = (int)TM_ResourceType.adv_point, m_iSweepTicket = (int)TM_ResourceType.suppress_boost;
		static readonly int[] m_vBoostTypes = { (int)TM_ResourceType.gold_boost, (int)TM_ResourceType.exp_boost, (int)TM_ResourceType.item_boost };
		static readonly string[] m_vRankKeys = { "Perfect", "Good", "NotBad", "Failed" };

		void AddStageAPIs()
		{
			m_dicAPIs.Add("tm_stage_start", StageStart);
			m_dicAPIs.Add("tm_stage_result", StageResult);
			m_dicAPIs.Add("tm_stage_result_item", c => SaveRows(c, StageResultItem));
			m_dicAPIs.Add("tm_stage_result_item_commit", StageResultItemCommit);
			m_dicAPIs.Add("tm_character_revival", CharacterRevival);
		}

		// a row of a shipped chart table
		static JSONNode ChartRow(string strFile, string strTable, int iID)
		{
			JSONNode vChart = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts", strFile)));
			return vChart[strTable].Childs.FirstOrDefault(v => v["iID"].AsInt == iID);
		}

		List<Row> Resources(Account vAcc)
		{
			return vAcc.m_dicResources.Select(kv => R("Type", kv.Key, "Count", kv.Value,
				"MaxTime", vAcc.m_dicChargeTime.TryGetValue(kv.Key, out DateTime dt) ? dt : DateTime.Now)).ToList();
		}

		// v1 game DB, v2 device id, v3 account, v4 character, v5 stage, v6-v8 gold/EXP/item boost, v9 sweep tickets,
		// v10-v12 gold for the HP/AP/DP consumables, v13 tutorial: -30 too few adventure points, -40 too little gold
		JSONNode StageStart(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			Row vChar = vAcc.Char(vAcc.m_btSlotIndex);
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", c.I(5));
			if (vChar == null || vStage == null)
				return Result(-1);

			// a sweep (v9 runs) takes its tickets of a stage cleared Perfect instead of adventure points: -60 too few
			int iRuns = c.I(9);
			string strSlot = vAcc.m_btSlotIndex.ToString(CultureInfo.InvariantCulture);
			if (iRuns > 0 && (Count(vAcc, m_iSweepTicket) < iRuns || !vAcc.m_vSTAGEs.Any(v => v["Slot Index"] == strSlot && v.L("Stage ID") == c.I(5) && v.L("Perfect") > 0)))
				return Result(-60);
			long lAdvPoint = c.I(13) == 1 || iRuns > 0 ? 0 : vStage["lUseAdventurePoint"].AsLong;
			long lGold = c.L(10) + c.L(11) + c.L(12);
			if (Count(vAcc, m_iAdvPoint) < lAdvPoint)
				return Result(-30);
			if (Count(vAcc, m_iGold) < lGold)
				return Result(-40);

			vAcc.m_dicResources[m_iAdvPoint] = Count(vAcc, m_iAdvPoint) - lAdvPoint;
			vAcc.m_dicResources[m_iGold] = Count(vAcc, m_iGold) - lGold;
			vAcc.m_dicResources[m_iSweepTicket] = Count(vAcc, m_iSweepTicket) - iRuns;
			vAcc.m_iSaveStage = c.I(5);
			vAcc.m_iSweepRuns = iRuns;
			vAcc.m_lStageGold = vAcc.m_lStageEXP = 0;
			int[] vUsed = new int[m_vBoostTypes.Length];
			for (int i = 0; i < m_vBoostTypes.Length; ++i)
			{
				if (c.I(6 + i) == 1 && Count(vAcc, m_vBoostTypes[i]) > 0)
				{
					vUsed[i] = (int)Math.Min(Math.Max(1, iRuns), Count(vAcc, m_vBoostTypes[i]));	// a boost a run while they last
					vAcc.m_dicResources[m_vBoostTypes[i]] = Count(vAcc, m_vBoostTypes[i]) - vUsed[i];
				}
			}
			vAcc.m_vUsedBoosts = vUsed;

			// the drop grades of each clear time (Perfect, Good, NotBad), or of each run of a sweep
			List<Row> vGrades = new List<Row>();
			for (int iTime = 0; iTime < Math.Max(3, iRuns); ++iTime)
				for (int i = 0; i < vStage["iDropMAX"].AsInt; ++i)
					vGrades.Add(R("Time Index", iTime, "Item Grade", m_vRandom.Next(vStage["iDropGradeMIN"].AsInt, vStage["iDropGradeMAX"].AsInt + 1)));
			// the grades the drops may take: each rolled one, and as often again as the item boost of its run copies a drop
			int iCopies = 1 + (int)ChartRow("TM_BOOST_CHART", 3)["fRate"].AsFloat;
			vAcc.m_vDropGrades = vGrades.SelectMany(v => Enumerable.Repeat((int)v.L("Item Grade"), v.L("Time Index") < vUsed[2] ? iCopies : 1)).ToList();
			vAcc.m_vDropItems.Clear();

			return Answer(0, One(R("Result", 0, "lEXP", vChar.L("EXP"))), Resources(vAcc), vGrades,
						  One(R("Used Gold Boost", vUsed[0], "Used Exp Boost", vUsed[1], "Used Item Boost", vUsed[2])), new Row[0]);
		}

		// v1 game DB, v2 device id, v3 account, v4 character, v5 stage, v6 success, v7 seconds, v8 gold, v9 EXP,
		// v10-v12 reward rates, v13 repeat count, v14 tutorial, v15 potions used, v16 the encoded result flag
		// (-255: the flag does not match the result)
		JSONNode StageResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			Row vChar = vAcc.Char(vAcc.m_btSlotIndex);
			int iStage = c.I(5), iRepeat = Math.Max(1, vAcc.m_iSweepRuns);	// a sweep's runs as its start kept them, or the one play
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", iStage);
			if (vChar == null || vStage == null)
				return Result(-1);

			// the flag: stage + repeat + seconds + the character's EXP + its gear's, xor the device's hash
			long lFlag = c.L(16) ^ BitConverter.ToInt64(MD5.HashData(Encoding.UTF8.GetBytes(c.S(2))), 0);
			if (lFlag - (iStage + c.L(13) + c.L(7) + vChar.L("EXP")) < 0)
				return Result(-255);

			// the rank by the clear time against the stage's times; the reward as the game counts it: the stage's gold and
			// EXP at the rank's reward rate, and the drops of the stage's units (a clear has felled them all) raised by
			// the rank's rate above NotBad's
			int iRank = 3;
			if (c.I(6) == 1)
				for (iRank = 0; iRank < 2 && c.L(7) >= vStage["fTime" + iRank].AsFloat; ++iRank) { }
			JSONNode vRates = ChartRow("tm_class_chart.json", "TM_FORMULA_CHART", 102);
			long lGold = 0, lEXP = 0;
			// a running hot time raises each drop by its rate (TM_CharacterDB.EventGold/EventEXP)
			int iGoldRate = m_vState.HotTimeRate(TM_EventType.hottime_goldboost, vStage["btType"].AsInt), iExpRate = m_vState.HotTimeRate(TM_EventType.hottime_expboost, vStage["btType"].AsInt);
			if (vAcc.m_iSweepRuns > 0)
			{
				// a sweep pays each run as its window counts it (TM_SuppressResultCtrl.RewardResultToAPI): the stage's gold and
				// EXP, half of them at the boost's rate on the runs its start took a boost for, and half of them at a running
				// hot time's rate taken twice
				long lGoldInfo = vStage["lGoldinfo"].AsLong, lEXPInfo = vStage["lEXPinfo"].AsLong;
				for (int i = 0; i < iRepeat; ++i)
				{
					lGold += lGoldInfo + (i < vAcc.m_vUsedBoosts[0] ? (long)(lGoldInfo / 2 * ChartRow("TM_BOOST_CHART", 1)["fRate"].AsFloat) : 0) + (long)((long)(lGoldInfo / 2 * (iGoldRate / 100f)) * (iGoldRate / 100f));
					lEXP += (long)(lEXPInfo + (i < vAcc.m_vUsedBoosts[1] ? (long)(lEXPInfo / 2 * ChartRow("TM_BOOST_CHART", 2)["fRate"].AsFloat) : 0) + lEXPInfo / 2f * (iExpRate / 100f) * (iExpRate / 100f));
				}
			}
			else if (iRank < 3)
			{
				float fRate = vRates["fParam" + iRank].AsFloat, fExtra = iRank < 2 ? fRate - vRates["fParam2"].AsFloat : 0f;
				JSONNode vUnits = StageUnits(vStage);
				long lDropGold = 0, lDropEXP = 0, lEventGold = 0;
				foreach (JSONNode vSpawn in vUnits["TM_SPAWN_CHART"].Childs)
				{
					JSONNode vUnit = vUnits["TM_UNIT_CHART"].Childs.First(v => v["iID"].AsInt == vSpawn["iUnitID"].AsInt);
					lDropGold += vUnit["lDropGold"].AsLong;
					lDropEXP += vUnit["lDropEXP"].AsLong;
					lEventGold += (long)(vUnit["lDropGold"].AsLong * (iGoldRate / 100f));
				}
				lGold = ((long)(vStage["lGold"].AsLong * fRate) + lDropGold + (long)(fExtra * lDropGold) + lEventGold) * iRepeat;
				lEXP = ((long)(vStage["lEXP"].AsLong * fRate) + lDropEXP + (long)(fExtra * lDropEXP) + (long)(lDropEXP * (iExpRate / 100f))) * iRepeat;
			}

			int iLevel = Level(vChar.L("EXP"));
			vAcc.m_dicResources[m_iGold] = Count(vAcc, m_iGold) + lGold;
			vChar["EXP"] = Text(vChar.L("EXP") + lEXP);

			string strSlot = vAcc.m_btSlotIndex.ToString(CultureInfo.InvariantCulture);
			Row vRow = vAcc.m_vSTAGEs.FirstOrDefault(v => v["Slot Index"] == strSlot && v.L("Stage ID") == iStage);
			if (vRow == null)
			{
				vRow = R("Slot Index", strSlot, "Stage ID", iStage, "Perfect", 0, "Good", 0, "NotBad", 0, "Failed", 0);
				vAcc.m_vSTAGEs.Add(vRow);
			}
			vRow[m_vRankKeys[iRank]] = Text(vRow.L(m_vRankKeys[iRank]) + iRepeat);
			if (iRank < 3) vRow["Last Clear"] = Text(DateTime.Now);

			// each level reached with a row in server.json "LevelReward" mails its reward; the game is told an event mail came
			int iLevelNow = Level(vChar.L("EXP"));
			JSONNode[] vRewards = m_vState.m_vConfig["LevelReward"].Childs.Where(v => v["Level"].AsInt > iLevel && v["Level"].AsInt <= iLevelNow).ToArray();
			foreach (JSONNode vReward in vRewards)
				m_vState.AddMail(vAcc.m_lSerialNO, 0, (int)TM_MailType.event_mail, "text_key_mail_reward", vReward["Level"].Value, string.Empty, vReward["ID"].AsInt, 0, vReward["Count"].AsLong);
			return Answer(0, One(R("Result", 0)), Resources(vAcc), One(R("EXP", vChar.L("EXP"))), One(vRow),
						  One(R("Levelup Mail", (int)(vRewards.Length > 0 ? TM_MailPreviewMsgType.Event : TM_MailPreviewMsgType.None))));
		}

		// a drop the client reports after the result (v4 slot, v5 stage, v6 its GUID, v7 item, v8 grade, v9-v14 its options
		// and their rates): an item of the drop groups of the stage started or of its units, of a grade its start rolled
		// and no drop took yet, goes into the slot's items until the commit; -3 otherwise (the client goes on without it)
		int StageResultItem(Account vAcc, JSONNode vRow)
		{
			int iSlot = vRow["v4"].AsInt, iItem = vRow["v7"].AsInt, iGrade = vRow["v8"].AsInt;
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", vRow["v5"].AsInt);
			if (vAcc.Char(iSlot) == null || vStage == null || vRow["v5"].AsInt != vAcc.m_iSaveStage || ChartRow("TM_ITEM_CHART", iItem) == null)
				return -3;
			JSONNode vUnits = StageUnits(vStage);
			List<int> vGroups = vUnits["TM_UNIT_CHART"].Childs.Select(v => v["iDropGroup"].AsInt).Append(vStage["iDropGroup"].AsInt).ToList();
			if (!s_dicCharts["TM_ITEM_EXT_CHART"].Values.Any(v => v["iItemID"].AsInt == iItem && vGroups.Contains(v["iGroupID"].AsInt)) || !vAcc.m_vDropGrades.Remove(iGrade))
				return -3;

			Row vItem = NewItem(iSlot, iItem, iGrade, 0, 1);
			for (int i = 0; i < m_iOptionCount; ++i)
			{
				vItem["OptionID" + i] = Text(vRow["v" + (9 + i * 2)].AsInt);
				vItem["OptionRateID" + i] = Text(vRow["v" + (10 + i * 2)].AsFloat);
			}
			vAcc.m_vITEMs.Add(vItem);
			vAcc.m_vDropItems.Add(vItem);
			return 0;
		}

		// v1 game DB, v2 device id, v3 account: the drops added since the start, as the slot's item rows
		JSONNode StageResultItemCommit(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(-1);
			List<Row> vItems = vAcc.m_vDropItems.ToList();
			vAcc.m_vDropItems.Clear();
			return Answer(0, One(R("Result", 0)), vItems);
		}

		// the stage's own chart (its units, spawns and triggers) as its row names it
		static JSONNode StageUnits(JSONNode vStage)
		{
			return JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts", "stage", vStage["strChartPath"] + ".json")));
		}

		// the level of the EXP by the level chart (each row's lEXP is that level's share)
		static int Level(long lEXP)
		{
			JSONNode vChart = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts", "tm_class_chart.json")));
			long lTotal = 0;
			foreach (JSONNode v in vChart["TM_LEVEL_CHART"].Childs)
			{
				lTotal += v["lEXP"].AsLong;
				if (lEXP < lTotal) return v["iID"].AsInt;
			}
			return vChart["TM_LEVEL_CHART"].Count;
		}

		// v1 game DB, v2 device id, v3 account, v4 the odin the client names: the stage started's revival cost in odin is
		// taken; -18 too little odin
		JSONNode CharacterRevival(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			long lCost = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", vAcc.m_iSaveStage)["iRevivalCost"].AsLong;
			if (Count(vAcc, m_iOdin) < lCost)
				return Result(-18);

			vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - lCost;
			return Answer(0, One(R("Result", 0)), Resources(vAcc));
		}
	}
}
