// Stand-in for the Unity engine: Resources, AssetBundle, TextAsset (not Unity's code).
// There is no art here: an asset loaded by name is a blank placeholder - a prefab-like GameObject outside the
// scene (carrying the component the caller asks for), or an empty instance of the asked type. A TextAsset is
// read from <data root>/data/Resources/<path>.{txt,bytes,json,csv} when such a file exists.
// Resources.RegisterPrefab (this stand-in's own API) tells what the prefab of a name holds, as scenes are registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes => m_bytes;
		public string text => Encoding.UTF8.GetString(m_bytes);
		public override string ToString() => text;
	}

	internal static class Placeholders
	{
		static readonly string[] s_textExt = { ".txt", ".bytes", ".json", ".csv" };
		internal static readonly Dictionary<string, Action<GameObject>> s_prefabs = new Dictionary<string, Action<GameObject>>();

		static GameObject Prefab(string name)
		{
			var go = new GameObject(name, true);
			if (!s_prefabs.TryGetValue(name, out Action<GameObject> build)) return go;
			build(go);
			foreach (GameObject g in go.SelfAndDescendants(true)) { g.m_isAsset = true; EngineCore.s_objects.Remove(g); }
			return go;
		}

		/// <summary>The same placeholder for the same path and type, as the engine hands out the same asset.</summary>
		internal static T Cached<T>(Dictionary<(string, Type), Object> loaded, string path) where T : Object
		{
			if (!loaded.TryGetValue((path, typeof(T)), out Object o) || !o)
				loaded[(path, typeof(T))] = o = Make(path, typeof(T));
			return o as T;
		}

		/// <summary>A blank asset of the asked type, named after the path (null for a type that cannot be made).</summary>
		internal static Object Make(string path, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path ?? "");
			if (type == typeof(Object) || type == typeof(GameObject)) return Prefab(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || typeof(Transform).IsAssignableFrom(type)) return null;
				GameObject go = Prefab(name);
				return go.GetComponent(type) ?? go.AddComponent(type);
			}
			if (type == typeof(TextAsset))
			{
				string baseName = Path.Combine(Application.dataPath, "Resources", path ?? "");
				foreach (string ext in s_textExt)
					if (File.Exists(baseName + ext)) return new TextAsset(File.ReadAllBytes(baseName + ext)) { name = name };
				return new TextAsset(new byte[0]) { name = name };
			}
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			var o = (Object)Activator.CreateInstance(type);
			o.name = name;
			return o;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

		/// <summary>Stand-in API: builds the prefab of this name (the file name, without folder) when it is loaded.</summary>
		public static void RegisterPrefab(string name, Action<GameObject> build) => Placeholders.s_prefabs[name] = build;

		public static T Load<T>(string path) where T : Object => Placeholders.Cached<T>(s_loaded, path);
	}

	/// <summary>A placeholder bundle: every asset asked for by name is a blank one.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<(string, Type), Object> m_assets = new Dictionary<(string, Type), Object>();

		internal AssetBundle(string name) { this.name = name; }

		/// <summary>null when there is no such file, as in the engine.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return new AssetBundle(Path.GetFileNameWithoutExtension(path));
		}

		public T LoadAsset<T>(string assetName) where T : Object => m_destroyed ? null : Placeholders.Cached<T>(m_assets, assetName);

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_assets.Values) if (o) Object.DestroyImmediate(o);
			m_assets.Clear();
			m_destroyed = true;
		}
	}
}
