// Stand-in for the Unity engine: the frame loop, Time and Debug (not Unity's code).
// EngineLoop is this stand-in's own API: the start program drives frames with it.
// Game time follows the real clock: each Step measures the real time since the previous one
// (capped at a third of a second) and sleeps so that a frame lasts at least 1/targetFrameRate
// (30 fps when Application.targetFrameRate is unset), so sockets and HTTP get real time to answer.
// Everything runs on the thread that calls Step.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Set by Application.Quit; the Run* methods stop when it is set.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame: Start, Update, invokes, coroutines, LateUpdate, end-of-frame, destruction.</summary>
		public static void Step()
		{
			double begin = Time.s_clock.Elapsed.TotalSeconds;
			Time.BeginFrame();
			EngineCore.RunFrame();
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			double rest = 1.0 / fps - (Time.s_clock.Elapsed.TotalSeconds - begin);
			if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++) Step();
		}

		/// <summary>Runs frames until the condition holds (true) or the real time runs out (false).</summary>
		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			double end = Time.s_clock.Elapsed.TotalSeconds + maxSeconds;
			while (!cond())
			{
				if (Time.s_clock.Elapsed.TotalSeconds >= end || QuitRequested) return false;
				Step();
			}
			return true;
		}
	}

	public static class Time
	{
		internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static double s_lastFrame;
		internal static float s_levelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		const float MaximumDeltaTime = 1f / 3f;
		public static float timeSinceLevelLoad => time - s_levelLoadTime;

		internal static void BeginFrame()
		{
			double now = s_clock.Elapsed.TotalSeconds;
			float dt = frameCount == 0 ? 0f : (float)Math.Min(now - s_lastFrame, MaximumDeltaTime);
			s_lastFrame = now;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			time += deltaTime;
			frameCount++;
		}
	}

	enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message?.ToString() ?? "Null";
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine($"[{type}] {text}");
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
	}
}
