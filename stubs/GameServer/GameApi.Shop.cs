// Stand-in for the game's server (not the real server): the shop's web API. Prices and goods come from the shop
// rows of server.json, the resources from the account's kept state; refusals are the codes the client's handlers know.
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		void AddShopAPIs()
		{
			m_dicAPIs.Add("tm_shop_purchase", ShopPurchase);
			m_dicAPIs.Add("tm_shop_purchase_onestore", c => Result(-203));	// sent only after a paid purchase: this server knows no receipt
			m_dicAPIs.Add("tm_chemi_package", c => Result(-203));
			m_dicAPIs.Add("tm_mystery_reward", MysteryReward);
			m_dicAPIs.Add("tm_use_odin", UseOdin);
		}

		JSONNode ShopRow(int iShopID)
		{
			return m_vState.m_vConfig["Shop"].Childs.FirstOrDefault(v => v["ID"].AsInt == iShopID && v["Enable"].AsInt == 1);
		}

		// the price type's resource (TM_ShopPriceType gold, odin, -, friendship, honor) and its shortage code; cash is not sold here
		static readonly int[] m_vPriceResource	= { (int)TM_ResourceType.gold, (int)TM_ResourceType.odin, 0, (int)TM_ResourceType.friendship, (int)TM_ResourceType.fame };
		static readonly int[] m_vShortageCode	= { -19, -18, -1, -1, -20 };

		Row ResourceRow(Account vAcc, int iType)
		{
			return R("Type", iType, "Count", vAcc.m_dicResources.TryGetValue(iType, out long l) ? l : 0L,
					 "MaxTime", vAcc.m_dicChargeTime.TryGetValue(iType, out DateTime dt) ? dt : DateTime.Now);
		}

		void AddResource(Account vAcc, int iType, long lCount)
		{
			vAcc.m_dicResources[iType] = (vAcc.m_dicResources.TryGetValue(iType, out long l) ? l : 0L) + lCount;
			if (!vAcc.m_dicChargeTime.ContainsKey(iType)) vAcc.m_dicChargeTime[iType] = DateTime.Now;
		}

		// takes the row's price; 0 or the shortage code
		int Pay(Account vAcc, JSONNode vRow)
		{
			int iPriceType = vRow["PriceType"].AsInt;
			if (iPriceType < 0 || iPriceType >= m_vPriceResource.Length || m_vPriceResource[iPriceType] == 0)
				return -1;
			int iRes = m_vPriceResource[iPriceType];
			if ((vAcc.m_dicResources.TryGetValue(iRes, out long l) ? l : 0L) < vRow["PriceValue"].AsInt)
				return m_vShortageCode[iPriceType];
			AddResource(vAcc, iRes, -vRow["PriceValue"].AsInt);
			return 0;
		}

		// v1 game DB, v2 device id, v3 account number, v4 character serial, v5 class, v6 shop ID:
		// the price taken, the goods added; table1 the changed resources, table2 shop inst, table3 items, table4 level-up mail
		JSONNode ShopPurchase(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			JSONNode vRow = ShopRow(c.I(6));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)) || vRow == null)
				return Result(-1);

			bool bGear = vRow["GoodsType"].AsInt == (int)TM_ShopGoodsType.item;
			int iGoods = (int)TM_ResourceData.GetResourceType((TM_ShopGoodsType)vRow["GoodsType"].AsInt);
			if (iGoods == (int)TM_ResourceType.count && !bGear)
				return Result(-1);
			int iResult = Pay(vAcc, vRow);
			if (iResult != 0)
				return Result(iResult);

			int iPriceRes = m_vPriceResource[vRow["PriceType"].AsInt];
			if (bGear)
				return Answer(0, One(R("Result", 0)), One(ResourceRow(vAcc, iPriceRes)), new Row[0], ShopGears(vAcc, c.I(5), vRow["Count"].AsInt), new Row[0]);
			AddResource(vAcc, iGoods, vRow["Count"].AsInt + vRow["iBonusCount"].AsInt);
			return Answer(0, One(R("Result", 0)), new[] { ResourceRow(vAcc, iPriceRes), ResourceRow(vAcc, iGoods) }, new Row[0], new Row[0], new Row[0]);
		}

		// gear of the shop: that many items of the item chart that the class wears (TM_ChartData.CheckClassCode), each
		// at a rolled grade, kept on the chosen character's slot
		List<Row> ShopGears(Account vAcc, int iClassCode, int iCount)
		{
			ChartRow("TM_ITEM_CHART", 0);
			List<JSONNode> vGEARs = s_dicCharts["TM_ITEM_CHART"].Values.Where(v => v["btType"].AsInt == (int)TM_ItemType.gear && (iClassCode & v["iClassCode"].AsInt) == iClassCode).ToList();
			List<Row> vITEMs = new List<Row>();
			for (int i = 0; i < iCount; i++)
			{
				Row vItem = R("Slot Index", vAcc.m_btSlotIndex, "GUID", m_vState.NewItemGUID(), "Item ID", vGEARs[m_vRandom.Next(vGEARs.Count)]["iID"].AsInt, "EXP", 0,
							  "Grade", m_vRandom.Next(3), "Upgrade", 1, "Transcendence", 0, "Reinforce", 0, "Lock", 0, "Gear SET0", 0, "Gear SET1", 0, "Gear SET2", 0,
							  "OptionID0", 0, "OptionID1", 0, "OptionID2", 0, "OptionRateID0", 0, "OptionRateID1", 0, "OptionRateID2", 0);
				vAcc.m_vITEMs.Add(vItem);
				vITEMs.Add(vItem);
			}
			return vITEMs;
		}

		// v1 game DB, v2 character serial, v3 shop ID (301001 by key, 301002 by odin): the price taken, three fakes and
		// one reward rolled from server.json "MysteryBox" and the reward added; table1 the rolls, table2 the resources
		JSONNode MysteryReward(Call c)
		{
			Account vAcc = m_vState.m_dicAccounts.Values.FirstOrDefault(a => a.m_vCHARs.Any(v => v != null && v.L("Serial No") == c.L(2)));
			JSONNode vRow = ShopRow(c.I(3));
			if (vAcc == null || vRow == null)
				return Result(-1);

			bool bOdin = vRow["PriceType"].AsInt == (int)TM_ShopPriceType.odin;
			int iPriceRes = (int)(bOdin ? TM_ResourceType.odin : TM_ResourceType.mysterybox_key);
			if ((vAcc.m_dicResources.TryGetValue(iPriceRes, out long l) ? l : 0L) < vRow["PriceValue"].AsInt)
				return Result(bOdin ? -11 : -12);
			AddResource(vAcc, iPriceRes, -vRow["PriceValue"].AsInt);

			List<JSONNode> vRewards = m_vState.m_vConfig["MysteryBox"].Childs.OrderBy(v => m_vRandom.Next()).Take(4).ToList();
			List<Row> vRolls = vRewards.Select((v, i) => R("HIT", 0, "Fake", i < 3, "Type", (int)TM_SendResourceType.Resource, "ID", v["ID"].AsInt, "Count", v["Count"].AsInt)).ToList();
			JSONNode vReward = vRewards[vRewards.Count - 1];
			AddResource(vAcc, vReward["ID"].AsInt, vReward["Count"].AsInt);
			return Answer(0, One(R("Result", 0)), vRolls, new[] { ResourceRow(vAcc, iPriceRes), ResourceRow(vAcc, vReward["ID"].AsInt) });
		}

		readonly Random m_vRandom = new Random();

		// v1 game DB, v2 device id, v3 account number, v4 odin: -10 when the account holds less
		JSONNode UseOdin(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(-1);
			if ((vAcc.m_dicResources.TryGetValue((int)TM_ResourceType.odin, out long l) ? l : 0L) < c.L(4))
				return Result(-10);
			AddResource(vAcc, (int)TM_ResourceType.odin, -c.L(4));
			return Answer(0, One(R("Result", 0)), One(ResourceRow(vAcc, (int)TM_ResourceType.odin)));
		}
	}
}
