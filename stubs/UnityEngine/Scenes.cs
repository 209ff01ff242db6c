// Stand-in for the Unity engine: scenes and AsyncOperation (not Unity's code).
// Scene files are not there: SceneManager.RegisterScene (this stand-in's own API) tells the engine how to build
// each scene's root objects. Loading a scene destroys every root object not kept by DontDestroyOnLoad, runs the
// builder (an unregistered name loads an empty scene, with a warning), then fires sceneLoaded. Loads happen at
// the start of the next frame, as in the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone => m_done;
		public float progress => m_done ? 1f : 0f;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action<Scene>> s_builders = new Dictionary<string, Action<Scene>>();
		static readonly List<(string name, AsyncOperation op)> s_pending = new List<(string, AsyncOperation)>();
		static Scene s_active = new Scene("");

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Stand-in API: registers how the scene of this name is built (its root objects and their components).</summary>
		public static void RegisterScene(string name, Action<Scene> build) => s_builders[name] = build;

		public static Scene GetActiveScene() => s_active;
		public static void LoadScene(string sceneName) => s_pending.Add((sceneName, null));
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			s_pending.Add((sceneName, op));
			return op;
		}

		/// <summary>Runs the loads asked for before this frame (one asked for while loading waits for the next).</summary>
		internal static void ProcessPending()
		{
			var batch = s_pending.ToArray();
			s_pending.Clear();
			foreach (var p in batch)
			{
				Load(p.name);
				if (p.op != null) p.op.m_done = true;
			}
		}

		static void Load(string name)
		{
			foreach (GameObject g in EngineCore.AllObjects())
				if (g && g.transform.parent == null && !g.m_keep) Object.DestroyImmediate(g);
			var scene = new Scene(name);
			s_active = scene;
			Time.s_levelLoadTime = Time.time;
			if (s_builders.TryGetValue(name, out Action<Scene> build))
			{
				try { build(scene); }
				catch (Exception e) { Debug.LogException(e); }
			}
			else Debug.LogWarning($"Scene '{name}' is not registered; it loads empty.");
			sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		}
	}
}
