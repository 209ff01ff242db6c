// Stand-in plug-ins (not the vendors' code): the entry that registers the Java plug-in stand-ins with the
// engine, the local account setting, and the frame pump that delivers plug-in answers on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class PluginStandIns
{
	// Registers the Java plug-ins reached through AndroidJavaClass (Google sign-in, Google Play billing, permissions).
	public static void Register()
	{
		AndroidJavaClass.RegisterStandIn(GoogleAuthStandIn.m_strJavaClassName, GoogleAuthStandIn.Call);
		AndroidJavaClass.RegisterStandIn(GoogleIAPStandIn.m_strJavaClassName, GoogleIAPStandIn.Call);
		AndroidJavaClass.RegisterStandIn(PermissionMGRStandIn.m_strJavaClassName, PermissionMGRStandIn.Call);
	}

	// Setting TM_LOCAL_USER: the id of the local account that sign-in signs in.
	public static string a_strLocalUser
	{
		get
		{
			string strUser = Environment.GetEnvironmentVariable("TM_LOCAL_USER");
			return string.IsNullOrEmpty(strUser) ? "local-user" : strUser;
		}
	}

	// Answers of the plug-ins run on the main thread in a later frame, as a plug-in's messages arrive;
	// tasks continued inside them (ContinueWith) also come back here.
	static readonly FrameScheduler s_vScheduler = new FrameScheduler();
	static PluginPump s_vPump;

	// Call from the main thread: makes sure the pump object exists, then queues the answer.
	public static void Post(Action vAction)
	{
		EnsurePump();
		Queue(vAction);
	}
	// A plug-in's message (with its argument, or none) to the object of that name, on the main thread in a later frame.
	public static void Send(string strOBJ, string strMethod, string strArg)
	{
		Post(() =>
		{
			GameObject vOBJ = GameObject.Find(strOBJ);
			if (vOBJ != null)
			{
				vOBJ.SendMessage(strMethod, strArg);
			}
		});
	}
	internal static void EnsurePump()
	{
		if (s_vPump == null)
		{
			GameObject vOBJ = new GameObject("PluginStandIns");
			UnityEngine.Object.DontDestroyOnLoad(vOBJ);
			s_vPump = vOBJ.AddComponent<PluginPump>();
		}
	}
	// Any thread may queue once the pump exists.
	internal static void Queue(Action vAction)
	{
		Task.Factory.StartNew(vAction, CancellationToken.None, TaskCreationOptions.None, s_vScheduler);
	}
	internal static void RunPending() { s_vScheduler.RunPending(); }

	sealed class FrameScheduler : TaskScheduler
	{
		readonly ConcurrentQueue<Task> m_vTasks = new ConcurrentQueue<Task>();
		protected override void QueueTask(Task vTask) { m_vTasks.Enqueue(vTask); }
		protected override bool TryExecuteTaskInline(Task vTask, bool bWasQueued) { return false; }
		protected override IEnumerable<Task> GetScheduledTasks() { return m_vTasks.ToArray(); }
		public void RunPending()
		{
			for (int n = m_vTasks.Count; n > 0 && m_vTasks.TryDequeue(out Task vTask); n--)
			{
				TryExecuteTask(vTask);
				if (vTask.IsFaulted)
				{
					Debug.LogError(vTask.Exception.ToString());
				}
			}
		}
	}
}

public class PluginPump : MonoBehaviour
{
	void Update() { PluginStandIns.RunPending(); }
}
