// Stand-in for the game's server (not the real server): the web API that TM_APICtrl calls.
// A call is a form post (api = the TM_API name, v1..vN = its parameters); the answer is the JSON that the call's
// handler in the client reads: {"result":..., "table0":[{...}], "table1":[...]} or, for the batched saves,
// {"result":..., "DATA":[{"result":..., "table0":[{"Result":...}]}, ...]}. Every value is the Base64 of its text,
// as TM_JSONCtrl.Get reads it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

using SimpleJSON;

namespace TM_GameServer
{
	public partial class GameApi
	{
		readonly GameState	m_vState;
		readonly GameServer	m_vServer;
		readonly Dictionary<string, Func<Call, JSONNode>> m_dicAPIs;

		// the service state and the game DB this server answers
		const int		m_iServiceOpen	= 2;	// tm_service_status / tm_check_app_version: 0 closed, 1 maintenance
		const int		m_iGameDB		= 1;

		public GameApi(GameState vState, GameServer vServer)
		{
			m_vState = vState;
			m_vServer = vServer;
			m_dicAPIs = new Dictionary<string, Func<Call, JSONNode>>
			{
				{ "tm_service_status",			ServiceStatus },
				{ "tm_get_patch_list",			PatchList },
				{ "tm_change_accid",			ChangeAccountID },
				{ "tm_server_list",				ServerList },
				{ "tm_check_app_version",		CheckAppVersion },
				{ "tm_login",					Login },
				{ "tm_load_nick",				LoadNick },
				{ "tm_save_nick",				SaveNick },
				{ "tm_load_acc",				LoadAccount },
				{ "tm_chg_device",				ChangeDevice },
				{ "tm_load_data",				LoadData },
				{ "tm_load_shop",				LoadShop },
				{ "tm_load_mail",				LoadMail },
				{ "tm_load_chat_group",			LoadChatGroup },
				{ "tm_load_chat_message",		LoadChatMessage },
				{ "tm_begin_save",				BeginSave },
				{ "tm_save_acc",				SaveAccount },
				{ "tm_save_resource",			c => SaveRows(c, SaveResource) },
				{ "tm_save_char",				c => SaveRows(c, SaveChar) },
				{ "tm_save_item",				c => SaveRows(c, (a, r) => SaveSlotRows(a, r, a.m_vITEMs, m_vItemKeys, "GUID")) },
				{ "tm_save_stage",				c => SaveRows(c, (a, r) => SaveSlotRows(a, r, a.m_vSTAGEs, m_vStageKeys, null)) },
				{ "tm_save_skill",				c => SaveRows(c, (a, r) => SaveSlotRows(a, r, a.m_vSKILLs, m_vSkillKeys, null)) },
				{ "tm_commit_save",				CommitSave },
				{ "tm_begin_update",			BeginUpdate },
				{ "tm_character_select",		CharacterSelect },
				{ "tm_mission_update",			c => SaveRows(c, SaveMission) },
				{ "tm_commit_update_mission",	CommitMission },
				{ "tm_load_button_img",			c => WebDownList(c, "button_img") },
				{ "tm_load_banner",				c => WebDownList(c, "banner") },
				{ "tm_load_buff",				LoadBuff },
				{ "tm_load_arena_champion",		ArenaChampion },
				{ "tm_fcm",						SaveFCM },
			};
			AddInventoryAPIs();
			AddShopAPIs();
			AddStageAPIs();
			AddMissionsAPIs();
			AddMailApis();
			RegisterGuild();
			AddDungeonAPIs();
			AddArenaAPIs();
			AddBattlefieldAPIs();
		}

		// ------------------------------------------------------------------ call / answer
		public class Call
		{
			public string		m_strAPI;
			public string[]		m_vParams;		// v1 = [1]

			public string	S(int i)	{ return i < m_vParams.Length && m_vParams[i] != null ? m_vParams[i] : string.Empty; }
			public long		L(int i)	{ long l; return long.TryParse(S(i), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0L; }
			public int		I(int i)	{ return (int)L(i); }
		}

		public string Handle(string strBody)
		{
			Dictionary<string, string> dicForm = ParseForm(strBody);
			Call vCall = new Call { m_strAPI = dicForm.TryGetValue("api", out string strAPI) ? strAPI : string.Empty };
			int iCount = 0;
			while (dicForm.ContainsKey("v" + (iCount + 1))) ++iCount;
			vCall.m_vParams = new string[iCount + 1];
			for (int i = 1; i <= iCount; ++i) vCall.m_vParams[i] = dicForm["v" + i];

			Func<Call, JSONNode> fnAPI;
			JSONNode vAnswer;
			lock (m_vState)
			{
				if (m_dicAPIs.TryGetValue(vCall.m_strAPI, out fnAPI))
					vAnswer = fnAPI(vCall);
				else
				{
					Console.WriteLine("[api] not served by this stand-in: " + vCall.m_strAPI + " (" + iCount + " parameters)");
					vAnswer = Answer(-1);
				}
			}
			return vAnswer.ToString();
		}

		static Dictionary<string, string> ParseForm(string strBody)
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();
			foreach (string strPair in (strBody ?? string.Empty).Split('&'))
			{
				int i = strPair.IndexOf('=');
				if (i > 0) dic[WebUtility.UrlDecode(strPair.Substring(0, i))] = WebUtility.UrlDecode(strPair.Substring(i + 1));
			}
			return dic;
		}

		public static string Text(object vValue)
		{
			if (vValue == null)			return string.Empty;
			if (vValue is bool)			return (bool)vValue ? "1" : "0";
			if (vValue is DateTime)		return ((DateTime)vValue).ToString(GameState.m_strDateFormat, CultureInfo.InvariantCulture);
			if (vValue is IFormattable)	return ((IFormattable)vValue).ToString(null, CultureInfo.InvariantCulture);
			return vValue.ToString();
		}

		static JSONNode ToNode(IDictionary<string, string> vRow)
		{
			JSONClass v = new JSONClass();
			foreach (KeyValuePair<string, string> kv in vRow)
				TM_JSONCtrl.Set(v, kv.Key, kv.Value);
			return v;
		}

		static Row R(params object[] vPairs)
		{
			Row v = new Row();
			for (int i = 0; i + 1 < vPairs.Length; i += 2)
				v[(string)vPairs[i]] = Text(vPairs[i + 1]);
			return v;
		}

		// {"result":r, "table0":[...], "table1":[...], ...}
		static JSONNode Answer(int iResult, params IEnumerable<IDictionary<string, string>>[] vTables)
		{
			JSONClass v = new JSONClass();
			TM_JSONCtrl.Set(v, "result", Text(iResult));
			for (int i = 0; i < vTables.Length; ++i)
			{
				JSONArray vArray = new JSONArray();
				foreach (IDictionary<string, string> vRow in vTables[i]) vArray.Add(ToNode(vRow));
				v.Add("table" + i, vArray);
			}
			return v;
		}

		static IDictionary<string, string>[] One(Row v)		{ return new IDictionary<string, string>[] { v }; }
		static JSONNode Result(int iResult)						{ return Answer(0, One(R("Result", iResult))); }

		string ApiURL	{ get { return m_vServer.a_strBaseURL + "/api"; } }
		string DataURL	{ get { return m_vServer.a_strBaseURL + "/data"; } }

		// ------------------------------------------------------------------ start-up: TM_PatchUI, TM_LoginUI
		// v1 trial (build) number: Flag 0 = this build is not served (the client stops), Result 2 = open
		JSONNode ServiceStatus(Call c)
		{
			return Answer(0, One(R("Result", m_iServiceOpen, "Flag", m_vState.IsServedTrial(c.I(1)) ? 1 : 0)));
		}

		// v1 bundle version, v2 main, v3 sub: the patch files newer than the client's bundle version
		JSONNode PatchList(Call c)
		{
			int iPatch = m_vState.GetConfigINT("PatchVersion");
			int iResult = m_vState.IsVersionServed(c.I(2), c.I(3)) ? 0 : -1;
			List<Row> vFiles = new List<Row>();
			if (iResult == 0 && c.I(1) < iPatch)
			{
				foreach (string strName in m_vServer.PatchFiles())
					vFiles.Add(R("strRemotePath", strName, "strLocalPath", GameServer.m_strAssetKEY + "/" + strName, "iVersion", iPatch));
			}
			return Answer(0, One(R("Result", iResult, "ibundleVersion", iPatch, "URL", DataURL + "/patch/", "PathTail", "v" + iPatch)), vFiles);
		}

		// v1 old account id, v2 old type, v3 new id, v4 new type: the account made under the device id goes to the signed-in id
		JSONNode ChangeAccountID(Call c)
		{
			if (c.S(3).Length == 0)
				return Result(-1);

			if (m_vState.FindByID(c.S(3)) == null)
			{
				Account vOld = m_vState.FindByID(c.S(1));
				if (vOld != null)
					vOld.m_strAccountID = c.S(3);
			}
			return Answer(0, One(R("Result", 0, "Account ID", c.S(3), "Account Type", c.I(4))));
		}

		// v1 account id, v2 type: this server's worlds, with their web API address (this server's own) and whether the account holds a nick there
		JSONNode ServerList(Call c)
		{
			Account vAcc = m_vState.FindByID(c.S(1));
			List<Row> vWorlds = new List<Row>();
			foreach (JSONNode v in m_vState.m_vConfig["Worlds"].Childs)
			{
				vWorlds.Add(R("ID", v["ID"].AsInt, "Type", 0, "Name", v["Name"].Value, "URL", ApiURL, "New", 0,
							  "HasNick", vAcc != null && vAcc.m_strNickName != null, "Condition", v["Condition"].Value,
							  "ConditionColor", v["ConditionColor"].Value, "StatusCode", 1, "Magnification", 1, "Rate", 1));
			}
			return Answer(0, One(R("Result", 0)), vWorlds);
		}

		// v1 trial number, v2 main, v3 sub: 0 closed (build not served), -1 version too old, 2 open
		JSONNode CheckAppVersion(Call c)
		{
			int iResult = !m_vState.IsServedTrial(c.I(1)) ? 0 : !m_vState.IsVersionServed(c.I(2), c.I(3)) ? -1 : m_iServiceOpen;
			return Result(iResult);
		}

		// ------------------------------------------------------------------ log-in: TM_AccountCtrl.LoadFromAPI
		// v1 account id, v2 type, v3 platform: the account (made on its first log-in), its game DB, the server time and the socket address
		JSONNode Login(Call c)
		{
			if (c.S(1).Length == 0)
				return Answer(-1);

			Account vAcc = m_vState.FindByID(c.S(1)) ?? m_vState.CreateAccount(c.S(1));
			return Answer(0, One(R("Game DB", m_iGameDB, "Serial No", vAcc.m_lSerialNO, "Now", DateTime.Now,
								   "Game IP", GameServer.m_strHost, "Port", m_vServer.a_iSocketPort)));
		}

		// v1 account number: Result 0 and the nick name, or -1 (none yet: the client asks for one)
		JSONNode LoadNick(Call c)
		{
			Account vAcc = m_vState.Find(c.L(1));
			if (vAcc == null || vAcc.m_strNickName == null)
				return Result(-1);
			return Answer(0, One(R("Result", 0, "Nick Name", vAcc.m_strNickName)));
		}

		// v1 account number, v2 nick name (escaped by the client): -1 no account, -3 another account holds it, -4 not a name
		JSONNode SaveNick(Call c)
		{
			Account vAcc = m_vState.Find(c.L(1));
			if (vAcc == null)
				return Result(-1);

			string strNick = WebUtility.UrlDecode(c.S(2)).Trim();
			if (strNick.Length == 0 || strNick.Length > 16 || strNick.Any(ch => char.IsWhiteSpace(ch) || char.IsControl(ch) || ch == ','))
				return Result(-4);

			Account vHolder = m_vState.FindByNick(strNick);
			if (vHolder != null && vHolder != vAcc)
				return Result(-3);

			vAcc.m_strNickName = strNick;
			return Result(0);
		}

		// v1 game DB, v2 device id, v3 account number: the account row; its first device is the one that loads it first
		JSONNode LoadAccount(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null)
				return Answer(0, new Row[0]);

			if (string.IsNullOrEmpty(vAcc.m_strDeviceID))
				vAcc.m_strDeviceID = c.S(2);
			return Answer(0, One(R("Device ID", vAcc.m_strDeviceID, "API Version", vAcc.m_lVerAPI, "File Version", vAcc.m_lVerFILE,
								   "Slot Index", vAcc.m_btSlotIndex, "Icon Size", vAcc.m_btIconSize)));
		}

		// v1 game DB, v2 device id, v3 account number: the account moves to this device
		JSONNode ChangeDevice(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null)
				return Result(-1);

			vAcc.m_strDeviceID = c.S(2);
			return Result(0);
		}

		// v1 game DB, v2 account number: (table type, rows) pairs in TM_TableType order: resources, characters, items, stages, skills, missions
		JSONNode LoadData(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);

			GrantSpareItems(vAcc);
			List<Row> vResources = Resources(vAcc);
			List<Row> vCHARs = vAcc.m_vCHARs.Where(v => v != null).Select(v => WithInven(vAcc, v)).ToList();
			return Answer(0, One(R("Table Type", (int)TM_TableType.Resource)), vResources, One(R("Table Type", (int)TM_TableType.Character)), vCHARs,
						  One(R("Table Type", (int)TM_TableType.Inventory)), vAcc.m_vITEMs, One(R("Table Type", (int)TM_TableType.Stage)), vAcc.m_vSTAGEs,
						  One(R("Table Type", (int)TM_TableType.Skill)), vAcc.m_vSKILLs, One(R("Table Type", (int)TM_TableType.Mission)), vAcc.m_dicMISSIONs.Values);
		}

		// v1 game DB, v2 account number, v3 platform: the shop (server.json "Shop"); the account's buy counts are not kept yet
		JSONNode LoadShop(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Result(-1);

			List<Row> vShop = m_vState.m_vConfig["Shop"].Childs.Select(v => new Row(v.Keys.ToDictionary(k => k, k => v[k].Value))).ToList();
			return Answer(0, One(R("Result", 0)), vShop, new Row[0], ConfigRows("ShopGamble"), ConfigRows("DailyCost"));
		}

		// v1 game DB, v2 account number: the account's mail that has not expired
		JSONNode LoadMail(Call c)
		{
			if (m_vState.Find(c.L(2)) == null)
				return Result(-1);
			return Answer(0, One(R("Result", 0)), MailsOf(c.L(2)).Select(MailRow));
		}

		// v1 game DB, v2 account number: one row per whisper partner with the last message
		JSONNode LoadChatGroup(Call c)
		{
			long lMe = c.L(2);
			List<Row> vRooms = new List<Row>();
			foreach (IGrouping<long, Whisper> vPair in m_vState.m_vWhispers.Where(v => v.m_lFrom == lMe || v.m_lTo == lMe)
																	  .GroupBy(v => v.m_lFrom == lMe ? v.m_lTo : v.m_lFrom))
			{
				Whisper vLast = vPair.Last();
				Account vTarget = m_vState.Find(vPair.Key);
				vRooms.Add(R("ChatGroup", Math.Min(lMe, vPair.Key) * 1000003 + Math.Max(lMe, vPair.Key), "TargetNo", vPair.Key,
							 "Name", vTarget != null ? vTarget.m_strNickName : string.Empty, "Text", vLast.m_strText,
							 "Date", vLast.m_dtTime, "Sender", GameState.Sender(vLast)));
			}
			return Answer(0, vRooms);
		}

		// v1 game DB, v2 account number, v3 partner, v4 the oldest message the client holds (0: none): the 20 before it, newest first
		JSONNode LoadChatMessage(Call c)
		{
			long lMe = c.L(2), lTarget = c.L(3), lBefore = c.L(4);
			IEnumerable<Row> vRows = m_vState.m_vWhispers.Where(v => GameState.IsPair(v, lMe, lTarget) && (lBefore == 0 || v.m_lSerialNO < lBefore))
															 .OrderByDescending(v => v.m_lSerialNO).Take(20)
															 .Select(v => R("SerialNo", v.m_lSerialNO, "Text", v.m_strText, "Date", v.m_dtTime, "Sender", GameState.Sender(v)));
			return Answer(0, vRows);
		}

		// ------------------------------------------------------------------ save: TM_AccountCtrl.SaveToAPI
		// The device that saves must be the account's: -2 (begin) / -3 (commit) otherwise, and the client offers to take the account over
		bool IsOwnDevice(Account vAcc, string strDeviceID) { return vAcc.m_strDeviceID == strDeviceID; }

		// v1 game DB, v2 device id, v3 account number
		JSONNode BeginSave(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			return Result(vAcc == null ? -1 : IsOwnDevice(vAcc, c.S(2)) ? 0 : -2);
		}

		// v1 game DB, v2 device id, v3 account number, v4 icon size, v5 chosen slot, v6 file version
		JSONNode SaveAccount(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);

			vAcc.m_btIconSize = (byte)c.I(4);
			vAcc.m_btSlotIndex = (byte)c.I(5);
			vAcc.m_lVerFILE = c.L(6);
			return Result(0);
		}

		// v1 game DB, v2 device id, v3 account number: the saved data is the account's new version
		JSONNode CommitSave(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -2 : -3);

			vAcc.m_lVerAPI = DateTime.Now.Ticks;
			return Result(0);
		}

		// v1 game DB, v2 escaped JSON array: one row per record, its keys v2, v3, ... (v2 device id, v3 account number)
		JSONNode SaveRows(Call c, Func<Account, JSONNode, int> fnSave)
		{
			JSONNode vRows = JSON.Parse(WebUtility.UrlDecode(c.S(2)));
			JSONClass vAnswer = new JSONClass();
			JSONArray vData = new JSONArray();
			HashSet<string> vCleared = new HashSet<string>();
			for (int i = 0; vRows != null && i < vRows.Count; ++i)
			{
				Account vAcc = m_vState.Find(vRows[i]["v3"].AsLong);
				int iResult = vAcc == null ? -1 : !IsOwnDevice(vAcc, vRows[i]["v2"].Value) ? -2 : 0;
				if (iResult == 0)
				{
					// a saved table replaces what the slot held (the first row of a slot clears it)
					if (vCleared.Add(vAcc.m_lSerialNO + "/" + vRows[i]["v4"].Value))
						vRows[i]["_clear"] = "1";
					iResult = fnSave(vAcc, vRows[i]);
				}
				vData.Add(Result(iResult));
			}
			TM_JSONCtrl.Set(vAnswer, "result", "0");
			vAnswer.Add("DATA", vData);
			return vAnswer;
		}

		// keys of the saved rows (index = vN) as the client's FromJSON reads them
		static readonly string[] m_vItemKeys	= { null, null, null, null, "Slot Index", "GUID", "Item ID", "EXP", "Grade", "Upgrade", "Transcendence", "Reinforce", "Lock", "Gear SET0", "Gear SET1", "Gear SET2" };
		static readonly string[] m_vStageKeys	= { null, null, null, null, "Slot Index", "Stage ID", "Perfect", "Good", "NotBad", "Failed" };
		static readonly string[] m_vSkillKeys	= { null, null, null, null, "Slot Index", "Skill ID", "Learning", "IsEquip", "StatLevel0", "StatLevel1", "StatLevel2" };
		static readonly string[] m_vMissionKeys	= { null, null, null, null, "GUID", "Mission ID", "Complete", "Rewarded", "CreateTick", "Progress" };
		const int m_iOptionIndex = 16, m_iOptionCount = TYPE.TM_ItemDefine.TM_MAX_OPTION_COUNT, m_iOptionPackDIV = 1000;

		static Row MapRow(JSONNode vRow, string[] vKeys)
		{
			Row v = new Row();
			for (int i = 0; i < vKeys.Length; ++i)
				if (vKeys[i] != null && vRow["v" + i] != null) v[vKeys[i]] = vRow["v" + i].Value;
			return v;
		}

		// v4 type, v5 count
		int SaveResource(Account vAcc, JSONNode vRow)
		{
			int iType = vRow["v4"].AsInt;
			vAcc.m_dicResources[iType] = vRow["v5"].AsLong;
			if (!vAcc.m_dicChargeTime.ContainsKey(iType)) vAcc.m_dicChargeTime[iType] = DateTime.Now;
			return 0;
		}

		// v4 slot, v5 character number (0: new), v6 class, v7 exp, v8 gear set, v9 chapter
		int SaveChar(Account vAcc, JSONNode vRow)
		{
			int iSlot = vRow["v4"].AsInt;
			if (iSlot < 0 || iSlot >= vAcc.m_vCHARs.Length)
				return -1;

			long lSerial = vRow["v5"].AsLong;
			if (lSerial <= 0) lSerial = vAcc.Char(iSlot)?.L("Serial No") ?? m_vState.NewCharSerial();
			vAcc.m_vCHARs[iSlot] = R("Slot Index", iSlot, "Class ID", vRow["v6"].Value, "Serial No", lSerial,
									 "EXP", vRow["v7"].Value, "Gear SET", vRow["v8"].Value, "Chapter ID", vRow["v9"].Value);
			return 0;
		}

		// items, stages, skills of one slot (v4): the slot must hold a character; items get their GUID here
		int SaveSlotRows(Account vAcc, JSONNode vRow, List<Row> vTable, string[] vKeys, string strGUIDKey)
		{
			int iSlot = vRow["v4"].AsInt;
			if (vAcc.Char(iSlot) == null)
				return -1;

			if (vRow["_clear"].Value == "1")
				vTable.RemoveAll(v => v["Slot Index"] == iSlot.ToString(CultureInfo.InvariantCulture));

			Row v = MapRow(vRow, vKeys);
			if (strGUIDKey != null)
			{
				if (v.L(strGUIDKey) <= 0) v[strGUIDKey] = Text(m_vState.NewItemGUID());
				for (int i = 0; i < m_iOptionCount; ++i)	// option pack = rate * 1000 * 1000 + option id
				{
					long lPack = vRow["v" + (m_iOptionIndex + i)].AsLong;
					v["OptionID" + i] = Text(lPack % m_iOptionPackDIV);
					v["OptionRateID" + i] = Text((lPack / m_iOptionPackDIV) / (float)m_iOptionPackDIV);
				}
			}
			vTable.Add(v);
			return 0;
		}

		// ------------------------------------------------------------------ update: TM_AccountCtrl.BeginUpdate / UpdateToAPI
		// v1 game DB, v2 device id, v3 account number, v4 client time, v5 mission flag: the account's versions
		JSONNode BeginUpdate(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(vAcc == null ? -1 : -2);
			return Answer(0, One(R("Result", 0)), One(R("File Version", vAcc.m_lVerFILE, "API Version", vAcc.m_lVerAPI)));
		}

		// v1 game DB, v2 device id, v3 account number, v4 slot: the slot must hold a character
		JSONNode CharacterSelect(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			int iSlot = c.I(4);
			if (vAcc == null || vAcc.Char(iSlot) == null)
				return Result(-1);

			vAcc.m_btSlotIndex = (byte)iSlot;
			return Answer(0, One(R("Result", 0)), One(R("Slot Index", iSlot)));
		}

		// v4 GUID, v5 mission, v6 complete, v7 rewarded, v8 created, v9 progress
		int SaveMission(Account vAcc, JSONNode vRow)
		{
			Row v = MapRow(vRow, m_vMissionKeys);
			vAcc.m_dicMISSIONs[v.L("GUID")] = v;
			vAcc.m_vMissionUpdates.Add(v);
			return 0;
		}

		// v1 game DB, v2 device id, v3 account number: the missions saved since the last commit
		JSONNode CommitMission(Call c)
		{
			Account vAcc = m_vState.Find(c.L(3));
			if (vAcc == null || !IsOwnDevice(vAcc, c.S(2)))
				return Result(-1);

			List<Row> vRows = vAcc.m_vMissionUpdates.ToList();
			vAcc.m_vMissionUpdates.Clear();
			return Answer(0, One(R("Result", 0)), vRows);
		}

		// ------------------------------------------------------------------ town
		// v1 game DB, v2 platform: server.json "WebDown" rows of the type asked (button images and banners/packages),
		// with the localisation file on the button list (TM_SquareUI loads it from there)
		JSONNode WebDownList(Call c, string strType)
		{
			List<Row> vRows = new List<Row>();
			foreach (JSONNode v in m_vState.m_vConfig["WebDown"].Childs)
			{
				int iType = v["Type"].AsInt;
				if ((strType == "button_img") == (iType == 2))
					vRows.Add(new Row(v.Keys.ToDictionary(k => k, k => k == "URL" ? DataURL + "/" + v[k].Value : v[k].Value)));
			}
			if (strType == "button_img")
				vRows.Add(R("ID", 0, "FileName", GameServer.m_strLocalization, "URL", DataURL + "/" + GameServer.m_strLocalization,
							"Type", 101, "Version", m_vServer.LocalizationVersion(), "Index", 0, "Link", 0));
			return Answer(0, vRows);
		}

		// v1 game DB, v2 account number: the account's buffs with their seconds left (an ended one once more with 0, then gone)
		JSONNode LoadBuff(Call c)
		{
			Account vAcc = m_vState.Find(c.L(2));
			if (vAcc == null)
				return Answer(-1);
			List<Row> vBuffs = vAcc.m_dicBuffs.Select(kv => R("BuffID", kv.Key, "Second", Math.Max(0, (int)Math.Ceiling((kv.Value - DateTime.Now).TotalSeconds)))).ToList();
			foreach (int iEnded in vAcc.m_dicBuffs.Where(kv => kv.Value <= DateTime.Now).Select(kv => kv.Key).ToList()) vAcc.m_dicBuffs.Remove(iEnded);
			return Answer(0, vBuffs);
		}

		// v1 game DB: the arena champion (GameApi.Arena.cs; none: Char No 0) and the seconds to its next look
		JSONNode ArenaChampion(Call c)
		{
			Account a = ArenaChampion();
			return Answer(0, One(R("Char No", a?.MainChar().L("Serial No") ?? 0, "NickName", a?.m_strNickName ?? string.Empty, "GameDB", c.I(1), "Rank Second", 60)));
		}

		// v1 account number, v2 push token, v3 language (no push message is sent: the token is not kept)
		JSONNode SaveFCM(Call c)
		{
			return Result(m_vState.Find(c.L(1)) == null ? -1 : 0);
		}
	}
}
