// Stand-in for the game's server (not the real server): the console program. Ports from the settings
// TM_HTTP_PORT (default 18080: web API at /api, data at /data) and TM_SOCKET_PORT (default 18081), 127.0.0.1 only.
// Its events run by the clock; an operator's line typed on its console: "announce <text>".
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TM_GameServer
{
	public static class Program
	{
		public static void Main()
		{
			using (ManualResetEventSlim vStop = new ManualResetEventSlim())
			using (GameServer vServer = GameServer.Start())
			{
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; vStop.Set(); };
				Console.WriteLine("game server stand-in: web API " + vServer.a_strBaseURL + "/api, data " + vServer.a_strBaseURL + "/data, sockets "
								  + GameServer.m_strHost + ":" + vServer.a_iSocketPort + " (Ctrl+C stops it; a line \"announce <text>\" announces the text)");
				vServer.RunClock();
				Task.Run(() => { string s; while ((s = Console.ReadLine()) != null) Command(vServer, s); });
				vStop.Wait();
			}
		}

		// an operator's line: "announce <text>" tells every town the text
		public static void Command(GameServer vServer, string strLine)
		{
			strLine = strLine.Trim();
			if (strLine.StartsWith("announce "))
				vServer.a_vSocket.Announce(strLine.Substring("announce ".Length));
			else if (strLine.Length > 0)
				Console.WriteLine("commands: announce <text>");
		}
	}
}
