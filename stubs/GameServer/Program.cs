// Stand-in for the game's server (not the real server): the console program. Ports from the settings
// TM_HTTP_PORT (default 18080: web API at /api, data at /data) and TM_SOCKET_PORT (default 18081), 127.0.0.1 only.
using System;
using System.Threading;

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
								  + GameServer.m_strHost + ":" + vServer.a_iSocketPort + " (Ctrl+C stops it)");
				vStop.Wait();
			}
		}
	}
}
