// Stand-in for the game's server (not the real server): the state it keeps in memory (accounts, nick names,
// characters, items, stages, skills, resources, missions, whispers), written to a file and read again across a
// restart, and its own tables (server.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

using SimpleJSON;

namespace TM_GameServer
{
	// One row as the client reads it: its keys and their values as text.
	public class Row : Dictionary<string, string>
	{
		public Row() { }
		public Row(IDictionary<string, string> vFrom) : base(vFrom) { }

		public long L(string strKey) { string s; long l; return TryGetValue(strKey, out s) && long.TryParse(s, out l) ? l : 0L; }
	}

	public partial class Account
	{
		public long			m_lSerialNO;
		public string		m_strAccountID;
		public string		m_strNickName;
		public string		m_strDeviceID;
		public long			m_lVerAPI;
		public long			m_lVerFILE;
		public byte			m_btSlotIndex	= 3;		// no character chosen yet
		public byte			m_btIconSize;

		public Dictionary<int, long>		m_dicResources	= new Dictionary<int, long>();
		public Dictionary<int, DateTime>	m_dicChargeTime	= new Dictionary<int, DateTime>();
		public Row[]						m_vCHARs		= new Row[3];
		public List<Row>					m_vITEMs		= new List<Row>();	// each with its "Slot Index"
		public List<Row>					m_vSTAGEs		= new List<Row>();
		public List<Row>					m_vSKILLs		= new List<Row>();
		public Dictionary<long, Row>		m_dicMISSIONs	= new Dictionary<long, Row>();
		public List<Row>					m_vMissionUpdates = new List<Row>();	// between tm_mission_update and its commit

		// the character of the slot, null for an empty slot or none
		public Row Char(int iSlot) { return iSlot >= 0 && iSlot < m_vCHARs.Length ? m_vCHARs[iSlot] : null; }
	}

	public class Whisper
	{
		public long		m_lSerialNO;
		public long		m_lFrom;
		public long		m_lTo;
		public string	m_strText;
		public DateTime	m_dtTime;
	}

	public partial class GameState
	{
		public const string		m_strDateFormat	= "yyyy-MM-ddTHH:mm:ss";

		public readonly Dictionary<long, Account>	m_dicAccounts	= new Dictionary<long, Account>();
		public readonly List<Whisper>				m_vWhispers		= new List<Whisper>();

		long	m_lLastAccount	= 100000;
		long	m_lLastChar		= 200000;
		long	m_lLastItem		= 300000;
		long	m_lLastWhisper	= 0;

		// server.json
		public readonly JSONNode	m_vConfig;

		public GameState(string strConfigPath)
		{
			m_vConfig = JSON.Parse(File.ReadAllText(strConfigPath));
		}

		public int		GetConfigINT(string strKey)		{ return m_vConfig[strKey].AsInt; }

		// The builds (trial numbers) this server serves: none as shipped, so a started build stops at the patch
		// screen by its own guard. Only a caller in the server's process (a test) marks one served.
		readonly HashSet<int>	m_vServedTrials	= new HashSet<int>();

		public void ServeTrial(int iTrialNO)		{ lock (this) m_vServedTrials.Add(iTrialNO); }
		public bool IsServedTrial(int iTrialNO)	{ return m_vServedTrials.Contains(iTrialNO); }

		public bool IsVersionServed(int iMain, int iSub)
		{
			int iMinMain = GetConfigINT("MinMainVersion"), iMinSub = GetConfigINT("MinSubVersion");
			return iMain > iMinMain || (iMain == iMinMain && iSub >= iMinSub);
		}

		public Account Find(long lSerialNO)
		{
			Account v;
			return m_dicAccounts.TryGetValue(lSerialNO, out v) ? v : null;
		}

		public Account FindByID(string strAccountID)
		{
			return m_dicAccounts.Values.FirstOrDefault(v => v.m_strAccountID == strAccountID);
		}

		public Account FindByNick(string strNickName)
		{
			return m_dicAccounts.Values.FirstOrDefault(v => string.Equals(v.m_strNickName, strNickName, StringComparison.OrdinalIgnoreCase));
		}

		public Account CreateAccount(string strAccountID)
		{
			Account v = new Account { m_lSerialNO = ++m_lLastAccount, m_strAccountID = strAccountID };
			foreach (KeyValuePair<string, JSONNode> kv in StartResources())
			{
				v.m_dicResources[int.Parse(kv.Key)] = kv.Value.AsLong;
				v.m_dicChargeTime[int.Parse(kv.Key)] = DateTime.Now;
			}
			m_dicAccounts.Add(v.m_lSerialNO, v);
			return v;
		}

		IEnumerable<KeyValuePair<string, JSONNode>> StartResources()
		{
			JSONNode vStart = m_vConfig["StartResources"];
			foreach (string strKey in vStart.Keys)
				yield return new KeyValuePair<string, JSONNode>(strKey, vStart[strKey]);
		}

		// The state kept across a restart: every field but the tables of server.json, the builds served (marked again by
		// a caller in the new process) and the listeners; written as the server stops, read as it starts again.
		static readonly JsonSerializerOptions s_vKeptForm = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyFields = false, PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };

		IEnumerable<FieldInfo> KeptFields()
		{
			return typeof(GameState).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => f.Name != nameof(m_vConfig) && f.Name != nameof(m_vServedTrials) && !typeof(Delegate).IsAssignableFrom(f.FieldType));
		}

		public void Save(string strPath)
		{
			JsonObject vKept = new JsonObject();
			lock (this)
				foreach (FieldInfo f in KeptFields())
					vKept[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(this), f.FieldType, s_vKeptForm);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strPath)));
			File.WriteAllText(strPath, vKept.ToJsonString());
		}

		public void Load(string strPath)
		{
			JsonObject vKept = JsonNode.Parse(File.ReadAllText(strPath)).AsObject();
			foreach (FieldInfo f in KeptFields())
				if (vKept[f.Name] != null) f.SetValue(this, vKept[f.Name].Deserialize(f.FieldType, s_vKeptForm));
		}

		public long NewCharSerial()		{ return ++m_lLastChar; }
		public long NewItemGUID()		{ return ++m_lLastItem; }

		public Whisper AddWhisper(long lFrom, long lTo, string strText)
		{
			Whisper v = new Whisper { m_lSerialNO = ++m_lLastWhisper, m_lFrom = lFrom, m_lTo = lTo, m_strText = strText, m_dtTime = DateTime.Now };
			m_vWhispers.Add(v);
			return v;
		}

		public void DeleteWhispers(long lA, long lB)
		{
			m_vWhispers.RemoveAll(v => IsPair(v, lA, lB));
		}

		public static bool IsPair(Whisper v, long lA, long lB)
		{
			return (v.m_lFrom == lA && v.m_lTo == lB) || (v.m_lFrom == lB && v.m_lTo == lA);
		}

		// TM_ChattingMGR.IsMyWhisper: 1 = the lower account number wrote it, 2 = the higher
		public static byte Sender(Whisper v)
		{
			return (byte)(v.m_lFrom < v.m_lTo ? 1 : 2);
		}
	}
}
