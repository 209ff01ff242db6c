// Stand-in for the game's server (not the real server): one program on 127.0.0.1 that answers the client's web API
// (http://127.0.0.1:<TM_HTTP_PORT>/api), serves the data the client fetches (http://127.0.0.1:<TM_HTTP_PORT>/data:
// chart tables, localisation, patch files and placeholder asset bundles) and its socket sessions (TM_SOCKET_PORT).
// Its state lives in memory; given a state file, it is read from it at the start and written to it at the stop, so a
// restarted server goes on with it. GameServer.Start(httpPort, socketPort[, stateFile]) runs it in the caller's
// process; Dispose stops it. RunClock starts and ends the events of its tables by the clock (the console program's server;
// a test's server runs none of them but those the test starts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

using SimpleJSON;

namespace TM_GameServer
{
	public sealed class GameServer : IDisposable
	{
		public const string		m_strHost			= "127.0.0.1";
		public const string		m_strAssetKEY		= "Assets";				// TM_Constant.m_strAssetKEY: the bundles' folder
		public const string		m_strLocalization	= "Localization.csv";
		public const string		m_strDataURLMark	= "@DATA_URL@";			// in the localisation file: this server's data address
		const string			m_strChartExt		= ".bramerex";			// TM_ChartMGR.m_strChartExt

		readonly HttpListener	m_vHttp;
		readonly GameSocket		m_vSocket;
		readonly GameApi		m_vApi;
		readonly string			m_strDataRoot;
		readonly string			m_strStateFile;
		readonly object			m_vChartLock		= new object();

		public GameState	a_vState		{ get; }
		public GameSocket	a_vSocket		{ get { return m_vSocket; } }
		public int			a_iHttpPort		{ get; }
		public int			a_iSocketPort	{ get; }
		public string		a_strBaseURL	{ get { return "http://" + m_strHost + ":" + a_iHttpPort; } }

		// ports from the settings TM_HTTP_PORT (18080) and TM_SOCKET_PORT (18081), the state in tm_data/server_state.json
		// under the working folder
		public static GameServer Start()
		{
			return Start(Setting("TM_HTTP_PORT", 18080), Setting("TM_SOCKET_PORT", 18081), Path.Combine("tm_data", "server_state.json"));
		}

		public static GameServer Start(int iHttpPort, int iSocketPort, string strStateFile = null)
		{
			return new GameServer(iHttpPort, iSocketPort, strStateFile);
		}

		static int Setting(string strName, int iDefault)
		{
			int i;
			return int.TryParse(Environment.GetEnvironmentVariable(strName), out i) ? i : iDefault;
		}

		GameServer(int iHttpPort, int iSocketPort, string strStateFile)
		{
			a_iHttpPort = iHttpPort;
			a_iSocketPort = iSocketPort;
			m_strDataRoot = Path.Combine(AppContext.BaseDirectory, "GameData");
			a_vState = new GameState(Path.Combine(AppContext.BaseDirectory, "server.json"));
			m_strStateFile = strStateFile;
			if (strStateFile != null && File.Exists(strStateFile))
				a_vState.Load(strStateFile);
			m_vApi = new GameApi(a_vState, this);

			m_vSocket = new GameSocket(a_vState, iSocketPort);
			m_vHttp = new HttpListener();
			m_vHttp.Prefixes.Add(a_strBaseURL + "/");
			m_vHttp.Start();
			Task.Run(HttpLoop);
		}

		// every second: the hot times of server.json's "HotTimes" due start, the guild war takes the state of its "GuildWar" hours
		public void RunClock()
		{
			Task.Run(async () =>
			{
				while (m_vHttp.IsListening)
				{
					try
					{
						a_vState.HotTimeClock(a_vState.m_vConfig["HotTimes"], DateTime.Now);
						m_vSocket.WarClock(a_vState.m_vConfig["GuildWar"], DateTime.Now.TimeOfDay);
					}
					catch (Exception e) { Console.WriteLine("[clock] " + e.Message); return; }
					await Task.Delay(1000).ConfigureAwait(false);
				}
			});
		}

		public void Dispose()
		{
			m_vHttp.Close();
			m_vSocket.Dispose();
			if (m_strStateFile != null)
				a_vState.Save(m_strStateFile);
		}

		async Task HttpLoop()
		{
			while (m_vHttp.IsListening)
			{
				HttpListenerContext vContext;
				try { vContext = await m_vHttp.GetContextAsync().ConfigureAwait(false); }
				catch { return; }
				_ = Task.Run(() => Serve(vContext));
			}
		}

		void Serve(HttpListenerContext vContext)
		{
			HttpListenerResponse vResponse = vContext.Response;
			try
			{
				string strPath = vContext.Request.Url.AbsolutePath;
				byte[] vBody = null;
				if (strPath == "/api")
				{
					string strForm;
					using (StreamReader vReader = new StreamReader(vContext.Request.InputStream, Encoding.UTF8)) strForm = vReader.ReadToEnd();
					vBody = Encoding.UTF8.GetBytes(m_vApi.Handle(strForm));
					vResponse.ContentType = "application/json; charset=utf-8";
				}
				else if (strPath.StartsWith("/data/"))
					vBody = m_vApi.WebPage(strPath.Substring("/data/".Length), vContext.Request.QueryString, vResponse) ?? DataFile(Uri.UnescapeDataString(strPath.Substring("/data/".Length)));

				if (vBody == null)
				{
					Console.WriteLine("[http] not found: " + strPath);
					vResponse.StatusCode = 404;
				}
				else
				{
					vResponse.ContentLength64 = vBody.Length;
					vResponse.OutputStream.Write(vBody, 0, vBody.Length);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[http] " + e);
				vResponse.StatusCode = 500;
			}
			vResponse.Close();
		}

		// ------------------------------------------------------------------ data
		// Charts/<path>.bramerex : made from the table file 001_Assets/Data/Charts/<path>.json (stage charts under stage/)
		// patch/<platform root>/v<patch version>/<bundle> : a patch file (one set of bundles for every platform root)
		// anything else : the file under 001_Assets/Data (first bundles, localisation)
		byte[] DataFile(string strPath)
		{
			string[] vParts = strPath.Split('/');
			if (vParts.Any(s => s.Length == 0 || s == "." || s == ".."))
				return null;

			if (vParts[0] == "Charts" && strPath.EndsWith(m_strChartExt))
				lock (m_vChartLock) return MakeChart(Path.Combine(m_strDataRoot, strPath));

			if (vParts.Length == 4 && vParts[0] == "patch")
			{
				if (vParts[2] != "v" + a_vState.GetConfigINT("PatchVersion") || !PatchFiles().Contains(vParts[3]))
					return null;
				strPath = m_strAssetKEY + "/" + vParts[3];
			}

			string strFile = Path.Combine(m_strDataRoot, strPath);
			if (strPath == m_strLocalization)	// the web pages' addresses in it are under this server's data address
				return Encoding.UTF8.GetBytes(File.ReadAllText(strFile).Replace(m_strDataURLMark, a_strBaseURL + "/data"));
			return File.Exists(strFile) ? File.ReadAllBytes(strFile) : null;
		}

		public IEnumerable<string> PatchFiles()
		{
			string strDir = Path.Combine(m_strDataRoot, m_strAssetKEY);
			return Directory.Exists(strDir) ? Directory.GetFiles(strDir).Select(Path.GetFileName).OrderBy(s => s) : Enumerable.Empty<string>();
		}

		// the localisation file's version for tm_load_button_img: it grows with every change of the file
		public int LocalizationVersion()
		{
			DateTime dt = File.GetLastWriteTimeUtc(Path.Combine(m_strDataRoot, m_strLocalization));
			return (int)((dt - new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMinutes);
		}

		// The chart file in the form TM_JSONCtrl.LoadFromDataWWW reads, written by the game's own TM_JSONCtrl.SaveToDataFile
		// (each value as TM_JSONCtrl.Set writes it) whenever the table file is newer
		static byte[] MakeChart(string strChart)
		{
			string strTable = Path.ChangeExtension(strChart, ".json");
			if (!File.Exists(strTable))
				return null;

			if (File.GetLastWriteTimeUtc(strTable) >= File.GetLastWriteTimeUtc(strChart))
				TM_JSONCtrl.SaveToDataFile(strChart, EncodeValues(JSON.Parse(File.ReadAllText(strTable))));
			return File.ReadAllBytes(strChart);
		}

		static JSONNode EncodeValues(JSONNode vNode)
		{
			foreach (string strKey in vNode.Keys)
				if (vNode[strKey] is JSONData) TM_JSONCtrl.Set(vNode, strKey, vNode[strKey].Value);
			foreach (JSONNode v in vNode.Childs) EncodeValues(v);
			return vNode;
		}
	}
}
