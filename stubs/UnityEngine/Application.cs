// Stand-in for the Unity engine: Application and PlayerPrefs (not Unity's code).
// Folders live under the setting TM_DATA_DIR (default: "tm_data" under the working folder):
// persistentDataPath = <root>/persistent, dataPath = <root>/data; PlayerPrefs are kept in <root>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		static string s_root;
		/// <summary>The data root: TM_DATA_DIR, or "tm_data" under the working folder.</summary>
		internal static string DataRoot
		{
			get
			{
				if (s_root == null)
				{
					string env = Environment.GetEnvironmentVariable("TM_DATA_DIR");
					s_root = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "tm_data") : env);
				}
				return s_root;
			}
		}
		static string Folder(string sub)
		{
			string p = Path.Combine(DataRoot, sub);
			Directory.CreateDirectory(p);
			return p;
		}

		public static string persistentDataPath => Folder("persistent");
		public static string dataPath => Folder("data");

		public static string identifier => "com.veltatra.global";
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always English in this stub, while Unity reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Only logs here. Unity opens the URL with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;
		static string FilePath => Path.Combine(Application.DataRoot, "playerprefs.json");

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, JsonElement>();
				try
				{
					if (File.Exists(FilePath))
						s_values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? s_values;
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file, starting empty: " + e.Message); }
				return s_values;
			}
		}

		/// <summary>
		/// Each set writes the whole file at once here, whereas Unity writes preferences on quit or
		/// on an explicit Save.
		/// </summary>
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue)
			=> Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue)
			=> Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		public static void Save()
		{
			Directory.CreateDirectory(Application.DataRoot);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
