// Stand-in for the game's server (not the real server): the item calls of the inventory (equip, sell, grow,
// mix, advance, transcend, lock, inventory expansion) and the skill calls (learn, equip, stat up), computed from the account's items and resources and the shipped charts (item,
// grade, core level, skill, skill level), and the spare items a new character's account owns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		const int m_iGold = (int)TM_ResourceType.gold, m_iOdin = (int)TM_ResourceType.odin;
		// the inventory's steps: the first size, the slots one step adds, the odin it costs and the last size
		const int m_iInvenFirst = 50, m_iInvenStep = 10, m_iInvenStepOdin = 10, m_iInvenLast = 80;

		void AddInventoryAPIs()
		{
			m_dicAPIs.Add("tm_item_equip", ItemEquip);
			m_dicAPIs.Add("tm_item_sell", ItemSell);
			m_dicAPIs.Add("tm_item_grow", ItemGrow);
			m_dicAPIs.Add("tm_item_lock", ItemLock);
			m_dicAPIs.Add("tm_item_mix", ItemMix);
			m_dicAPIs.Add("tm_item_advance", ItemAdvance);
			m_dicAPIs.Add("tm_item_trans", ItemTrans);
			m_dicAPIs.Add("tm_inven_levelup", InvenLevelup);
			m_dicAPIs.Add("tm_skill_learn", SkillLearn);
			m_dicAPIs.Add("tm_skill_equip", SkillEquip);
			m_dicAPIs.Add("tm_skill_statup", SkillStatup);
		}

		// ------------------------------------------------------------------ charts
		static Dictionary<string, Dictionary<int, JSONNode>> s_dicCharts;

		// a chart row by its iID (null: none); the tables as the data folder ships them
		static JSONNode ChartRow(string strChart, int iID)
		{
			if (s_dicCharts == null)
			{
				s_dicCharts = new Dictionary<string, Dictionary<int, JSONNode>>();
				foreach (string strFile in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameData", "Charts"), "*.json"))
				{
					JSONNode vFile = JSON.Parse(File.ReadAllText(strFile));
					foreach (string strKey in vFile.Keys)
						s_dicCharts[strKey] = vFile[strKey].Childs.ToDictionary(v => v["iID"].AsInt, v => v);
				}
			}
			return s_dicCharts[strChart].TryGetValue(iID, out JSONNode vRow) ? vRow : null;
		}

		static float F(JSONNode vRow, string strKey, float fDefault) { return vRow[strKey] == null ? fDefault : vRow[strKey].AsFloat; }
		static int I(Row v, string strKey) { return (int)v.L(strKey); }

		// TM_ItemBase.GetItemCoreLevel: grade core level + item core level + grade increase per upgrade (reinforce adds none)
		static int CoreLevel(Row vItem, bool bItemCore)
		{
			JSONNode vGrade = ChartRow("TM_ITEM_GRADE_CHART", I(vItem, "Grade") + 1);
			int iItemCore = bItemCore ? ChartRow("TM_ITEM_CHART", I(vItem, "Item ID"))["iCoreLevel"].AsInt : 1;
			int iLevel = (int)(vGrade["iCoreLevel"].AsInt + iItemCore + F(vGrade, "fCoreINC", 0f) * (I(vItem, "Upgrade") - 1));
			return Math.Max(1, Math.Min(iLevel, s_dicCharts["TM_CORE_LEVEL_CHART"].Count));
		}

		static float CostRate(Row vItem) { return F(ChartRow("TM_ITEM_CHART", I(vItem, "Item ID")), "fCostRate", 1f); }

		// ------------------------------------------------------------------ account rows
		Row Item(Account vAcc, long lGUID) { return vAcc.m_vITEMs.FirstOrDefault(v => v.L("GUID") == lGUID && v["Slot Index"] == Text(vAcc.m_btSlotIndex)); }
		static bool IsEquipped(Row vItem) { return Enumerable.Range(0, 3).Any(i => vItem.L("Gear SET" + i) == 1); }
		static Row Resource(Account vAcc, int iType) { return R("Type", iType, "Count", vAcc.m_dicResources.TryGetValue(iType, out long l) ? l : 0, "MaxTime", DateTime.Now); }
		static long Count(Account vAcc, int iType) { return vAcc.m_dicResources.TryGetValue(iType, out long l) ? l : 0; }

		// the update calls' account check: v2 device, v3 account number
		Account UpdateAccount(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			return vAcc != null && IsOwnDevice(vAcc, c.S(2)) && vAcc.Char(vAcc.m_btSlotIndex) != null ? vAcc : null;
		}

		// A character's account owns, besides its start items, spare ones of its class: three weapons, one of them
		// near its next level, an armor, and a hero weapon; two armors at the last level to mix; and of its class's
		// set (helmet, cape, shoes: the armor tab's) a piece at the last level to advance, with the halcon of its
		// element, and two imperishable ones to transcend (given once, when the data of a character is first loaded).
		void GrantSpareItems(Account vAcc)
		{
			for (int iSlot = 0; iSlot < vAcc.m_vCHARs.Length && !vAcc.m_bSpareItems; iSlot++)
			{
				Row vChar = vAcc.Char(iSlot);
				if (vChar == null) continue;
				vAcc.m_bSpareItems = true;
				JSONNode vClass = ChartRow("TM_CLASS_CHART", I(vChar, "Class ID"));
				int iWeapon = vClass["iPart0"].AsInt, iArmor = vClass["iPart1"].AsInt;
				List<int[]> vGrant = new List<int[]> { new[] { iWeapon, 0, 190, 1 }, new[] { iWeapon, 0, 0, 1 }, new[] { iWeapon, 0, 0, 1 }, new[] { iArmor, 0, 0, 1 }, new[] { iWeapon, 3, 0, 1 },
														 new[] { iArmor, 0, 0, 20 }, new[] { iArmor, 0, 0, 20 } };
				int[] vSet = s_dicCharts["TM_ITEM_CHART"].Values.Where(v => v["iSetGroup"].AsInt > 0 && new[] { 2, 4, 6 }.Contains(v["btKind"].AsInt) && v["iClassCode"].AsInt == 1 << (I(vChar, "Class ID") - 1))
															.Select(v => v["iID"].AsInt).Take(3).ToArray();
				if (vSet.Length == 3)
				{
					vGrant.AddRange(new[] { new[] { vSet[0], 0, 0, 20 }, new[] { vSet[1], 7, 0, 20 }, new[] { vSet[2], 7, 0, 1 } });
					int iHalcon = (int)TM_ResourceType.fire_halcon + ChartRow("TM_ITEM_CHART", vSet[0])["btElementType"].AsInt;
					vAcc.m_dicResources[iHalcon] = Count(vAcc, iHalcon) + ChartRow("TM_ITEM_GRADE_CHART", 1)["iGradeupItem"].AsInt;
				}
				foreach (int[] v in vGrant)
					vAcc.m_vITEMs.Add(NewItem(iSlot, v[0], v[1], v[2], v[3]));
			}
		}

		Row NewItem(int iSlot, int iItemID, int iGrade, long lEXP, int iUpgrade)
		{
			return R("Slot Index", iSlot, "GUID", m_vState.NewItemGUID(), "Item ID", iItemID, "EXP", lEXP, "Grade", iGrade, "Upgrade", iUpgrade,
					 "Transcendence", 0, "Reinforce", 0, "Lock", 0, "Gear SET0", 0, "Gear SET1", 0, "Gear SET2", 0,
					 "OptionID0", 0, "OptionID1", 0, "OptionID2", 0, "OptionRateID0", 0, "OptionRateID1", 0, "OptionRateID2", 0);
		}

		// the character row with its inventory size, the odin of the next step and the slots it adds (0, 0 at the last size)
		static Row WithInven(Account vAcc, Row vChar)
		{
			int iMax = vAcc.m_dicInvenMAX.TryGetValue(vChar.L("Serial No"), out int i) ? i : m_iInvenFirst;
			bool bLast = iMax >= m_iInvenLast;
			Row v = new Row(vChar);
			v["Inven MAX"] = Text(iMax);
			v["Inven Need Odin"] = Text(bLast ? 0 : m_iInvenStepOdin);
			v["Inven Next Count"] = Text(bLast ? 0 : m_iInvenStep);
			return v;
		}

		// ------------------------------------------------------------------ calls
		// v5 gear set, v6 release all, v7 item to equip (0: none), v8 item to release: the equipped item of the same part is released
		JSONNode ItemEquip(Call c)
		{
			Account vAcc = UpdateAccount(c);
			if (vAcc == null)
				return Result(-1);

			string strSET = "Gear SET" + c.I(5);
			Row vEquip = Item(vAcc, c.L(7));
			Row vRelease = Item(vAcc, c.L(8));
			List<Row> vChanged = new List<Row>();
			if (c.I(6) == 1)
			{
				foreach (Row v in vAcc.m_vITEMs.Where(v => v["Slot Index"] == Text(vAcc.m_btSlotIndex) && v.L(strSET) == 1)) { v[strSET] = "0"; vChanged.Add(v); }
			}
			else if (vEquip != null)
			{
				int iPart = ChartRow("TM_ITEM_CHART", I(vEquip, "Item ID"))["btEquipPartID"].AsInt;
				vRelease = vAcc.m_vITEMs.FirstOrDefault(v => v["Slot Index"] == vEquip["Slot Index"] && v.L(strSET) == 1 && ChartRow("TM_ITEM_CHART", I(v, "Item ID"))["btEquipPartID"].AsInt == iPart);
			}
			else if (c.L(7) != 0 || vRelease == null)
				return Result(-1);

			if (vRelease != null) { vRelease[strSET] = "0"; vChanged.Add(vRelease); }
			if (vEquip != null) { vEquip[strSET] = "1"; vChanged.Add(vEquip); }
			long lReleased = vRelease != null ? vRelease.L("GUID") : vChanged.Select(v => v.L("GUID")).FirstOrDefault();
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iGold)), vChanged.Distinct(), One(R("Result", lReleased != 0 ? 1 : 0, "Release GUID", lReleased)));
		}

		// v1 game DB, v2 escaped JSON array, one row per ten items: v2 device, v3 account number, v5 count, v6..v15 items.
		// An equipped or locked item is not sold (-3); each sold item brings its core level's sale price.
		JSONNode ItemSell(Call c)
		{
			JSONNode vRows = JSON.Parse(WebUtility.UrlDecode(c.S(2)));
			JSONClass vAnswer = new JSONClass();
			JSONArray vData = new JSONArray();
			for (int i = 0; vRows != null && i < vRows.Count; ++i)
			{
				Account vAcc = m_vState.Find(vRows[i]["v3"].AsLong);
				if (vAcc == null || !IsOwnDevice(vAcc, vRows[i]["v2"].Value))
				{
					vData.Add(Result(-1));
					continue;
				}
				List<Row> vSold = Enumerable.Range(6, Math.Min(vRows[i]["v5"].AsInt, 10)).Select(n => Item(vAcc, vRows[i]["v" + n].AsLong)).ToList();
				if (vSold.Any(v => v == null || IsEquipped(v) || v.L("Lock") == 1))
				{
					vData.Add(Result(-3));
					continue;
				}
				long lGold = vSold.Sum(v => (long)(ChartRow("TM_CORE_LEVEL_CHART", CoreLevel(v, true))["iSalePrice"].AsInt * CostRate(v)));
				vAcc.m_dicResources[m_iGold] = Count(vAcc, m_iGold) + lGold;
				vAcc.m_vITEMs.RemoveAll(vSold.Contains);
				vData.Add(Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iGold)), vSold.Select(v => R("GUID", v["GUID"]))));
			}
			TM_JSONCtrl.Set(vAnswer, "result", "0");
			vAnswer.Add("DATA", vData);
			return vAnswer;
		}

		// v5 fast (odin), v7 the item, v8 material count, v9.. materials: the grade's level-up cost per material in gold
		// (-19 short) or odin (-18 short); EXP by the materials' core levels, levels while it reaches the core level's total
		JSONNode ItemGrow(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vItem = vAcc == null ? null : Item(vAcc, c.L(7));
			List<Row> vMATs = vItem == null ? null : Enumerable.Range(9, Math.Min(c.I(8), 10)).Select(n => Item(vAcc, c.L(n))).ToList();
			if (vMATs == null || vMATs.Count == 0 || vMATs.Any(v => v == null || v == vItem || IsEquipped(v) || v.L("Lock") == 1))
				return Result(-1);

			bool bCash = c.I(5) == 1;
			JSONNode vGrade = ChartRow("TM_ITEM_GRADE_CHART", I(vItem, "Grade") + 1);
			long lCost = vMATs.Sum(v => (long)(vGrade[bCash ? "iCashLevelupCost" : "iLevelupCost"].AsInt * CostRate(v)));
			int iType = bCash ? m_iOdin : m_iGold;
			if (Count(vAcc, iType) < lCost)
				return Result(bCash ? -18 : -19);

			vAcc.m_dicResources[iType] = Count(vAcc, iType) - lCost;
			long lEXP = vItem.L("EXP") + vMATs.Sum(v => ChartRow("TM_CORE_LEVEL_CHART", CoreLevel(v, true))["lMatEXP"].AsLong);
			int iMax = 20 + 2 * I(vItem, "Transcendence");
			long lTotal = ChartRow("TM_CORE_LEVEL_CHART", CoreLevel(vItem, false))["lTotalEXP"].AsLong;
			while (lTotal <= lEXP && I(vItem, "Upgrade") < iMax)
			{
				vItem["Upgrade"] = Text(I(vItem, "Upgrade") + 1);
				lEXP -= lTotal;
				lTotal = ChartRow("TM_CORE_LEVEL_CHART", CoreLevel(vItem, false))["lTotalEXP"].AsLong;
			}
			vItem["EXP"] = Text(I(vItem, "Upgrade") >= iMax ? 0 : lEXP);
			vAcc.m_vITEMs.RemoveAll(vMATs.Contains);
			return Answer(0, One(R("Result", 0)), new[] { Resource(vAcc, m_iGold), Resource(vAcc, m_iOdin) }, One(vItem), vMATs.Select(v => R("GUID", v["GUID"])));
		}

		static JSONNode ItemData(Row vItem) { return ChartRow("TM_ITEM_CHART", I(vItem, "Item ID")); }
		static bool IsFree(Row vItem) { return vItem != null && !IsEquipped(vItem) && vItem.L("Lock") == 0; }
		static long GradeCost(Row vItem, string strCost) { return (long)(ChartRow("TM_ITEM_GRADE_CHART", I(vItem, "Grade") + 1)[strCost].AsInt * CostRate(vItem)); }

		// v5 the item, v6 the material: two free items of one kind and grade below imperishability, both at level 20 or more,
		// make one of the next grade at level 1 for the grade's mix cost in gold (-19 short)
		JSONNode ItemMix(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vItem = vAcc == null ? null : Item(vAcc, c.L(5)), vMAT = vAcc == null ? null : Item(vAcc, c.L(6));
			if (!IsFree(vItem) || !IsFree(vMAT) || vItem == vMAT || I(vItem, "Upgrade") < 20 || I(vMAT, "Upgrade") < 20 || I(vItem, "Grade") != I(vMAT, "Grade")
				|| I(vItem, "Grade") >= 7 || ItemData(vItem)["btKind"].AsInt != ItemData(vMAT)["btKind"].AsInt)
				return Result(-1);
			if (!Pay(vAcc, 0, GradeCost(vItem, "iMixCost")))
				return Result(-19);

			Row vNew = NewItem(I(vItem, "Slot Index"), I(vItem, "Item ID"), I(vItem, "Grade") + 1, 0, 1);
			vAcc.m_vITEMs.RemoveAll(v => v == vItem || v == vMAT);
			vAcc.m_vITEMs.Add(vNew);
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iGold)), One(vNew), new[] { R("GUID", vItem["GUID"]), R("GUID", vMAT["GUID"]) });
		}

		// v5 the item: at level 20 or more, below imperishability, of an element: the next grade at level 1 for the grade's
		// cost in gold (-19 short) and its count of the element's halcon
		JSONNode ItemAdvance(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vItem = vAcc == null ? null : Item(vAcc, c.L(5));
			int iHalcon = vItem == null ? 0 : (int)TM_ResourceType.fire_halcon + ItemData(vItem)["btElementType"].AsInt;
			if (vItem == null || I(vItem, "Upgrade") < 20 || I(vItem, "Grade") >= 7 || iHalcon > (int)TM_ResourceType.dark_halcon || Count(vAcc, iHalcon) < GradeCost(vItem, "iGradeupItem"))
				return Result(-1);
			if (!Pay(vAcc, 0, GradeCost(vItem, "iGradeupCost")))
				return Result(-19);

			vAcc.m_dicResources[iHalcon] = Count(vAcc, iHalcon) - GradeCost(vItem, "iGradeupItem");
			vItem["Grade"] = Text(I(vItem, "Grade") + 1);
			vItem["Upgrade"] = "1";
			vItem["EXP"] = "0";
			return Answer(0, One(R("Result", 0)), new[] { Resource(vAcc, m_iGold), Resource(vAcc, iHalcon) }, One(vItem));
		}

		// v5 the item, v6 the material: an imperishable item at its last level takes a free imperishable one of its set
		// group for one transcendence more (ten at most), for the grade's cost in gold (-19 short)
		JSONNode ItemTrans(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vItem = vAcc == null ? null : Item(vAcc, c.L(5)), vMAT = vAcc == null ? null : Item(vAcc, c.L(6));
			if (vItem == null || !IsFree(vMAT) || vItem == vMAT || I(vItem, "Grade") < 7 || I(vMAT, "Grade") < 7 || I(vItem, "Transcendence") >= 10
				|| I(vItem, "Upgrade") < 20 + 2 * I(vItem, "Transcendence") || ItemData(vItem)["iSetGroup"].AsInt != ItemData(vMAT)["iSetGroup"].AsInt)
				return Result(-1);
			if (!Pay(vAcc, 0, GradeCost(vItem, "iTranscendCost")))
				return Result(-19);

			vItem["Transcendence"] = Text(I(vItem, "Transcendence") + 1);
			vAcc.m_vITEMs.Remove(vMAT);
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iGold)), One(vItem), One(R("GUID", vMAT["GUID"])));
		}

		// v4 the item: its lock turns over
		JSONNode ItemLock(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vItem = vAcc == null ? null : Item(vAcc, c.L(4));
			if (vItem == null)
				return Result(-1);

			vItem["Lock"] = Text(vItem.L("Lock") == 1 ? 0 : 1);
			return Answer(0, One(R("Result", 0)), One(vItem));
		}

		// v4 the character: one step more slots for its odin; -10 at the last size, -20 short of odin
		JSONNode InvenLevelup(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vChar = vAcc?.m_vCHARs.FirstOrDefault(v => v != null && v.L("Serial No") == c.L(4));
			if (vChar == null)
				return Result(-1);

			Row vInven = WithInven(vAcc, vChar);
			if (vInven.L("Inven Next Count") == 0)
				return Result(-10);
			if (Count(vAcc, m_iOdin) < vInven.L("Inven Need Odin"))
				return Result(-20);

			vAcc.m_dicResources[m_iOdin] = Count(vAcc, m_iOdin) - vInven.L("Inven Need Odin");
			vAcc.m_dicInvenMAX[vChar.L("Serial No")] = (int)(vInven.L("Inven MAX") + vInven.L("Inven Next Count"));
			return Answer(0, One(R("Result", 0)), One(Resource(vAcc, m_iOdin)), One(WithInven(vAcc, vChar)));
		}

		// ------------------------------------------------------------------ skills
		// the chosen character's row of a skill of its class (made at its first use: learned as the chart says, its stats at level 1)
		Row Skill(Account vAcc, int iSkill)
		{
			JSONNode vData = ChartRow("TM_CHARSKILL_CHART", iSkill);
			int iClass = 1 << (I(vAcc.Char(vAcc.m_btSlotIndex), "Class ID") - 1);
			if (vData == null || (vData["iClassCode"].AsInt & iClass) != vData["iClassCode"].AsInt)
				return null;
			string strSlot = Text(vAcc.m_btSlotIndex);
			Row v = vAcc.m_vSKILLs.FirstOrDefault(r => r["Slot Index"] == strSlot && I(r, "Skill ID") == iSkill);
			if (v == null)
				vAcc.m_vSKILLs.Add(v = R("Slot Index", strSlot, "Skill ID", iSkill, "Learning", vData["btLearning"].AsInt, "IsEquip", 0, "StatLevel0", 1, "StatLevel1", 1, "StatLevel2", 1));
			return v;
		}

		int CharLevel(Account vAcc) { return Level(vAcc.Char(vAcc.m_btSlotIndex).L("EXP")); }

		// takes the cost in gold (cost type 0) or odin (1): false when short
		static bool Pay(Account vAcc, int iCostType, long lCost)
		{
			int iType = iCostType == 1 ? m_iOdin : m_iGold;
			if (Count(vAcc, iType) < lCost)
				return false;
			vAcc.m_dicResources[iType] = Count(vAcc, iType) - lCost;
			return true;
		}

		// v5 skill, v6 cost type: its learning cost in gold (from the level it can be learned at) or odin; -19/-18 short
		JSONNode SkillLearn(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vSkill = vAcc == null ? null : Skill(vAcc, c.I(5));
			JSONNode vData = ChartRow("TM_CHARSKILL_CHART", c.I(5));
			if (vSkill == null || vSkill.L("Learning") == 1 || (c.I(6) == 0 && CharLevel(vAcc) < vData["iCanLearnLevel"].AsInt))
				return Result(-1);
			if (!Pay(vAcc, c.I(6), vData[c.I(6) == 1 ? "iUseOdinLearn" : "iUseGoldLearn"].AsInt))
				return Result(c.I(6) == 1 ? -18 : -19);

			vSkill["Learning"] = "1";
			return Answer(0, One(R("Result", 0)), new[] { Resource(vAcc, m_iGold), Resource(vAcc, m_iOdin) }, One(vSkill));
		}

		// v5 skill, v6 equip 1/0: a learned skill is equipped in place of the other skills of its group
		JSONNode SkillEquip(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vSkill = vAcc == null ? null : Skill(vAcc, c.I(5));
			if (vSkill == null || vSkill.L("Learning") == 0)
				return Result(-1);

			int iGroup = ChartRow("TM_CHARSKILL_CHART", c.I(5))["btGroup"].AsInt;
			List<Row> vGroup = s_dicCharts["TM_CHARSKILL_CHART"].Values.Where(v => v["btGroup"].AsInt == iGroup).Select(v => Skill(vAcc, v["iID"].AsInt)).Where(r => r != null).ToList();
			foreach (Row r in vGroup)
				r["IsEquip"] = Text(r == vSkill ? c.I(6) : 0);
			return Answer(0, One(R("Result", 0)), vGroup);
		}

		// v5 skill, v6 stat, v7 cost type: the next level's cost in gold (once the character has its level) or odin; -21 at the last level
		JSONNode SkillStatup(Call c)
		{
			Account vAcc = UpdateAccount(c);
			Row vSkill = vAcc == null ? null : Skill(vAcc, c.I(5));
			if (vSkill == null || vSkill.L("Learning") == 0 || c.I(6) < 0 || c.I(6) > 2)
				return Result(-1);

			string strStat = "StatLevel" + c.I(6);
			JSONNode vNext = s_dicCharts["TM_CHARSKILL_LEVEL_CHART"].Values.FirstOrDefault(v => v["iSkillID"].AsInt == c.I(5) && v["iLevel"].AsInt == I(vSkill, strStat) + 1);
			if (vNext == null)
				return Result(-21);
			if (c.I(7) == 0 && CharLevel(vAcc) < vNext["iNeedCharLevel"].AsInt)
				return Result(-1);
			if (!Pay(vAcc, c.I(7), vNext[c.I(7) == 1 ? "iCostOdin" : "iCostGold"].AsInt))
				return Result(c.I(7) == 1 ? -18 : -19);

			vSkill[strStat] = Text(I(vSkill, strStat) + 1);
			return Answer(0, One(R("Result", 0)), new[] { Resource(vAcc, m_iGold), Resource(vAcc, m_iOdin) }, One(vSkill));
		}
	}

	public partial class Account
	{
		public bool						m_bSpareItems;
		public Dictionary<long, int>	m_dicInvenMAX	= new Dictionary<long, int>();	// character number: its inventory size
	}
}
