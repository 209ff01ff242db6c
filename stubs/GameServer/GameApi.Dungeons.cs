// Stand-in for the game's server (not the real server): the dungeons' web calls. A daily dungeon start takes its key
// or its odin (the daily cost of the difficulty and rate with the reward row's price) and rolls the reward from
// the shop's gamble group; a Tower of Kaya start takes its key for a floor no higher than the one above the highest
// cleared, with the floor's reward; a raid start takes its key and rolls the chosen ticket's gear; the result pays
// the reward on a clear and counts the stage. The territories'
// state that the subjugation's prepare window reads; a subjugation's gold, EXP and drops saved as it is played and
// on leaving, held to the stage's limits. Read from the shipped charts and the server's tables.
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
		const int m_iDailyKey = (int)TM_ResourceType.daily_key, m_iKayaKey = (int)TM_ResourceType.kaya_key, m_iRaidKey = (int)TM_ResourceType.raid_key;
		// the resource of a reward's goods type (TM_ShopGoodsType): gold, the five stones, odin
		static readonly Dictionary<int, int> m_dicGoodsResources = new Dictionary<int, int> { { (int)TM_ShopGoodsType.gold, (int)TM_ResourceType.gold },
			{ (int)TM_ShopGoodsType.UpgradeStone_fire, (int)TM_ResourceType.fire_halcon }, { (int)TM_ShopGoodsType.UpgradeStone_ice, (int)TM_ResourceType.ice_halcon }, { (int)TM_ShopGoodsType.UpgradeStone_thunder, (int)TM_ResourceType.thunder_halcon },
			{ (int)TM_ShopGoodsType.UpgradeStone_poison, (int)TM_ResourceType.poison_halcon }, { (int)TM_ShopGoodsType.UpgradeStone_dark, (int)TM_ResourceType.dark_halcon }, { (int)TM_ShopGoodsType.odin, (int)TM_ResourceType.odin } };

		void AddDungeonAPIs()
		{
			m_dicAPIs.Add("tm_pve_stage_start", PveStageStart);
			m_dicAPIs.Add("tm_pve_stage_result", PveStageResult);
			m_dicAPIs.Add("tm_guild_load_territoryinfo", LoadTerritoryInfo);
			m_dicAPIs.Add("tm_save_stageresource_result", SaveStageResourceResult);
		}

		// v1 game DB, v2 account, v3 character, v4 the character's EXP and v5 the gold with the stage's (both whole):
		// what the stage added is saved as the socket's saves are
		JSONNode SaveStageResourceResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			Row vChar = vAcc?.Char(vAcc.m_btSlotIndex);
			if (vChar == null)
				return Result(-1);
			SaveStage(vAcc, vAcc.m_iSaveStage, c.L(5) - (Count(vAcc, m_iGold) - vAcc.m_lStageGold), c.L(4) - (vChar.L("EXP") - vAcc.m_lStageEXP));
			return Answer(0, One(R("Result", 0)), One(R("Levelup Mail", 0)));
		}

		// the stage's gold and EXP so far, each held to the stage's limit (its own and its units' drops); what is above
		// the last save goes to the account
		internal static void SaveStage(Account vAcc, int iStage, long lGold, long lEXP)
		{
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", iStage);
			Row vChar = vAcc.Char(vAcc.m_btSlotIndex);
			if (vStage == null || iStage != vAcc.m_iSaveStage)
				return;
			JSONNode vUnits = StageUnits(vStage);
			long lGoldMAX = vStage["lGoldinfo"].AsLong, lEXPMAX = vStage["lEXPinfo"].AsLong;
			foreach (JSONNode vSpawn in vUnits["TM_SPAWN_CHART"].Childs)
			{
				JSONNode vUnit = vUnits["TM_UNIT_CHART"].Childs.First(v => v["iID"].AsInt == vSpawn["iUnitID"].AsInt);
				lGoldMAX += vUnit["lDropGold"].AsLong;
				lEXPMAX += vUnit["lDropEXP"].AsLong;
			}
			lGold = Math.Clamp(lGold, vAcc.m_lStageGold, lGoldMAX);
			lEXP = Math.Clamp(lEXP, vAcc.m_lStageEXP, lEXPMAX);
			vAcc.m_dicResources[m_iGold] = Count(vAcc, m_iGold) + lGold - vAcc.m_lStageGold;
			vChar["EXP"] = Text(vChar.L("EXP") + lEXP - vAcc.m_lStageEXP);
			vAcc.m_lStageGold = lGold;
			vAcc.m_lStageEXP = lEXP;
		}

		// an item dropped in play, as the game rolled it, to the inventory
		internal static Row StageItem(Account vAcc, long lGUID, M4NetCommon.CS_SAVESTAGEITEM_REQ r)
		{
			Row vItem = R("Slot Index", vAcc.m_btSlotIndex, "GUID", lGUID, "Item ID", r.iItemID, "EXP", r.lExp, "Grade", r.btGrade, "Upgrade", r.btLevel,
						  "Transcendence", r.btTranscend, "Reinforce", r.btReinforce, "Lock", 0, "Gear SET0", 0, "Gear SET1", 0, "Gear SET2", 0,
						  "OptionID0", r.iOption1, "OptionID1", r.iOption2, "OptionID2", r.iOption3, "OptionRateID0", r.fOptionRate1, "OptionRateID1", r.fOptionRate2, "OptionRateID2", r.fOptionRate3);
			vAcc.m_vITEMs.Add(vItem);
			return vItem;
		}

		// v1 game DB, v2 account, v3 type: the guilds holding the territories and the account's guild's points (GameApi.Guild);
		// the seconds to the weekly reset (Monday 0:00) and the territories of the guild chart, each open
		JSONNode LoadTerritoryInfo(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Result(-1);
			DateTime dtReset = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
			JSONNode vChart = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts", "tm_guild_chart.json")));
			return Answer(0, TerritoryOccupiers(), TerritoryPoints(vAcc), One(R("iSecond", (int)(dtReset - DateTime.Now).TotalSeconds)),
						  vChart["TM_GUILD_TERRITORY_MAP_CHART"].Childs.Select(v => R("Territory", v["iID"].AsInt, "Enable", 1)));
		}

		List<Row> ConfigRows(string strKey)
		{
			return m_vState.m_vConfig[strKey].Childs.Select(v => new Row(v.Keys.ToDictionary(k => k, k => v[k].Value))).ToList();
		}

		// v1 game DB, v2 device id, v3 account, v4 character, v5 stage, v6 reward goods type, v7 rate, v8 tutorial:
		// -30 no key (or a Kaya floor above the next), -50 too little odin
		JSONNode PveStageStart(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			Row vChar = vAcc.Char(vAcc.m_btSlotIndex);
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", c.I(5));
			if (vChar == null || vStage == null)
				return Result(-1);

			int iRate = Math.Max(1, c.I(7));
			vAcc.m_vPveRewards.Clear();
			vAcc.m_vPveItems.Clear();
			ChartRow("TM_ITEM_CHART", 0);
			if (vStage["btType"].AsInt == (int)TM_StageType.daily)
			{
				// the daily dungeon: today's element at rate 1 by a key, else odin; the stones of the reward row
				Row vReward = ConfigRows("Shop").FirstOrDefault(v => v.L("TabIndex") == 101 && v.L("GoodsType") == c.L(6) && v.L("Difficult") == vStage["btDifficulty"].AsInt);
				if (vReward == null)
					return Result(-1);
				int iToday = (int)(DateTime.Now - new DateTime(2016, 1, 1)).TotalDays % 5 + 7;
				if (Count(vAcc, m_iDailyKey) > 0 && iRate == 1 && c.I(6) == iToday)
					vAcc.m_dicResources[m_iDailyKey] = Count(vAcc, m_iDailyKey) - 1;
				else
				{
					Row vCost = ConfigRows("DailyCost").FirstOrDefault(v => v.L("Difficulty") == vStage["btDifficulty"].AsInt && v.L("Rate") == iRate);
					long lOdin = (vCost == null ? 0 : vCost.L("Price")) + vReward.L("PriceValue");
					if (Count(vAcc, m_iOdin) < lOdin)
						return Result(-50);
					vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - lOdin;
				}
				Row vGamble = ConfigRows("ShopGamble").First(v => v.L("TabIndex") == 101 && v.L("GambleGroupID") == vReward.L("GambleGroupID"));
				// a running stone hot time raises them by its rate (the result shows its share, TM_ResultCtrl.AddMeterialITEM)
				int iHotTime = m_vState.HotTimeRate(TM_EventType.hottime_advancestone, vStage["btType"].AsInt);
				vAcc.m_vPveRewards.Add(new KeyValuePair<int, int>(c.I(6), m_vRandom.Next((int)vGamble.L("CountMIN"), (int)vGamble.L("CountMAX") + 1) * iRate * (100 + iHotTime) / 100));
			}
			else if (vStage["btType"].AsInt == (int)TM_StageType.kaya)
			{
				// the Tower of Kaya: a key, a floor up to the one above the highest cleared; the floor's reward, the first
				// clear's or a later one's
				string strSlot = vAcc.m_btSlotIndex.ToString(CultureInfo.InvariantCulture);
				Func<int, bool> IsCleared = iFloor => vAcc.m_vSTAGEs.Any(v => v["Slot Index"] == strSlot && v.L("Perfect") > 0 && ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", (int)v.L("Stage ID")) is JSONNode vRow && vRow["btType"].AsInt == (int)TM_StageType.kaya && vRow["iMission"].AsInt == iFloor);
				int iFloor = vStage["iMission"].AsInt;
				if (Count(vAcc, m_iKayaKey) <= 0 || (iFloor > 1 && !IsCleared(iFloor - 1)))
					return Result(-30);
				vAcc.m_dicResources[m_iKayaKey] = Count(vAcc, m_iKayaKey) - 1;
				Row vReward = ConfigRows("Shop").First(v => v.L("TabIndex") == 104 && v.L("Difficult") == iFloor && v.L("Rank") == (IsCleared(iFloor) ? 1 : 0));
				vAcc.m_vPveRewards.Add(new KeyValuePair<int, int>((int)vReward.L("GoodsType"), (int)vReward.L("Count")));
			}
			else if (vStage["btType"].AsInt == (int)TM_StageType.raid)
			{
				// the raid: a key; the chosen ticket's reward (its gamble group): as many pieces of its kind (weapon,
				// armor, sub-weapon, accessory by the parts TM_EquipPart groups so) for the character's class as its
				// rank, at the grade of its difficulty, paid by a clear
				Row vTicket = ConfigRows("Shop").FirstOrDefault(v => v.L("TabIndex") == 103 && v.L("GambleGroupID") == c.L(7));
				if (vTicket == null)
					return Result(-1);
				if (Count(vAcc, m_iRaidKey) <= 0)
					return Result(-30);
				vAcc.m_dicResources[m_iRaidKey] = Count(vAcc, m_iRaidKey) - 1;
				int[] vParts = new[] { new[] { 0 }, new[] { 1, 2, 6 }, new[] { 3, 4, 5 }, new[] { 7, 8, 9 } }[vTicket.L("ID") % 103000 / 100];
				int iClassCode = 1 << ((int)vChar.L("Class ID") - 1);
				List<JSONNode> vGEARs = s_dicCharts["TM_ITEM_CHART"].Values.Where(v => vParts.Contains(v["btEquipPartID"].AsInt) && (v["iClassCode"].AsInt & iClassCode) != 0).ToList();
				for (int i = 0; i < vTicket.L("Rank"); i++)
					vAcc.m_vPveItems.Add(NewItem(vAcc.m_btSlotIndex, vGEARs[m_vRandom.Next(vGEARs.Count)]["iID"].AsInt, (int)vTicket.L("Difficult"), 0, 1));
			}
			vAcc.m_iPveStage = c.I(5);

			return Answer(0, One(R("Result", 0, "lEXP", vChar.L("EXP"))), Resources(vAcc), vAcc.m_vPveItems,
						  vAcc.m_vPveRewards.Select(kv => R("GoodsType", kv.Key, "Count", kv.Value)));
		}

		// v1 game DB, v2 device id, v3 account, v4 character, v5 stage, v6 success, v7 potions used, v8 the check
		// code (-255: the code does not match, or no start of this stage)
		JSONNode PveStageResult(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			Row vChar = vAcc.Char(vAcc.m_btSlotIndex);
			int iStage = c.I(5);
			JSONNode vStage = ChartRow("tm_stage_chart.json", "TM_STAGE_CHART", iStage);
			if (vChar == null || vStage == null || vAcc.m_iPveStage != iStage)
				return Result(-255);
			// the check code: MD5 of (stage + the character's EXP with what the stage's units gave in play + its gear's
			// grade, level and EXP) and the device id
			string strSlot = vAcc.m_btSlotIndex.ToString(CultureInfo.InvariantCulture), strSet = "Gear SET" + vChar.L("Gear SET");
			long lFlag = iStage + vChar.L("EXP") + vAcc.m_vITEMs.Where(v => v["Slot Index"] == strSlot && v.L(strSet) == 1).Sum(v => v.L("Grade") + v.L("Upgrade") + v.L("EXP"));
			JSONNode vUnits = StageUnits(vStage);
			long lStageEXP = vUnits["TM_SPAWN_CHART"].Childs.Sum(vSpawn => vUnits["TM_UNIT_CHART"].Childs.Where(v => v["iID"].AsInt == vSpawn["iUnitID"].AsInt).Sum(v => v["lEXP"].AsLong + v["lDropEXP"].AsLong));
			// and the stage's own EXP that a clear adds, at the best rank's reward rate (with the units' raised above NotBad's)
			JSONNode vRates = ChartRow("tm_class_chart.json", "TM_FORMULA_CHART", 102);
			lStageEXP += (long)(vStage["lEXP"].AsLong * vRates["fParam0"].AsFloat + (vRates["fParam0"].AsFloat - vRates["fParam2"].AsFloat) * lStageEXP);
			bool bCode = false;
			for (long l = lFlag; l <= lFlag + lStageEXP && !bCode; ++l)
				bCode = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(l.ToString(CultureInfo.InvariantCulture) + c.S(2)))).ToLowerInvariant() == c.S(8);
			if (!bCode)
				return Result(-255);

			bool bClear = c.I(6) == 1;
			if (bClear)
				foreach (KeyValuePair<int, int> kv in vAcc.m_vPveRewards)
					vAcc.m_dicResources[m_dicGoodsResources[kv.Key]] = Count(vAcc, m_dicGoodsResources[kv.Key]) + kv.Value;
			List<Row> vITEMs = bClear ? vAcc.m_vPveItems.ToList() : new List<Row>();
			vAcc.m_vITEMs.AddRange(vITEMs);
			vAcc.m_vPveRewards.Clear();
			vAcc.m_vPveItems.Clear();
			vAcc.m_iPveStage = 0;

			Row vRow = vAcc.m_vSTAGEs.FirstOrDefault(v => v["Slot Index"] == strSlot && v.L("Stage ID") == iStage);
			if (vRow == null)
			{
				vRow = R("Slot Index", strSlot, "Stage ID", iStage, "Perfect", 0, "Good", 0, "NotBad", 0, "Failed", 0);
				vAcc.m_vSTAGEs.Add(vRow);
			}
			string strRank = bClear ? "Perfect" : "Failed";
			vRow[strRank] = Text(vRow.L(strRank) + 1);
			if (bClear) vRow["Last Clear"] = Text(DateTime.Now);

			return Answer(0, One(R("Result", 0)), Resources(vAcc), One(vRow), vITEMs);
		}
	}
}
