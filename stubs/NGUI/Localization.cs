// A small replacement for the NGUI UI kit, written for this project (not NGUI's code): Localization (CSV text tables) and UILocalize.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public static bool localizationHasBeenSet = false;

	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string[] mLanguages = new string[0];
	static string mLanguage;
	static int mLanguageIndex = -1;

	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				mLanguage = PlayerPrefs.GetString("Language", "English");
				EnsureLoaded();
				SelectLanguage(mLanguage);
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			EnsureLoaded();
			mLanguage = value;
			SelectLanguage(value);
			PlayerPrefs.SetString("Language", value);
			// Only active UILocalize components are refreshed here, whereas NGUI broadcasts the
			// OnLocalize message to every object under each UI root, so other scripts that handle
			// that message are not called in this stub.
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>()) loc.OnLocalize();
		}
	}

	// The table ships as the text asset "Localization" (Resources/Localization.csv).
	static void EnsureLoaded()
	{
		if (localizationHasBeenSet) return;
		localizationHasBeenSet = true;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null && asset.bytes.Length > 0) LoadCSV(asset.bytes);
	}

	static void SelectLanguage(string lang)
	{
		mLanguageIndex = -1;
		for (int i = 0; i < mLanguages.Length; ++i)
			if (mLanguages[i] == lang) mLanguageIndex = i;
		if (mLanguageIndex == -1 && mLanguages.Length > 0 && string.IsNullOrEmpty(lang)) mLanguageIndex = 0;
	}

	public static bool LoadCSV(TextAsset asset, bool merge = false) { return asset != null && LoadCSV(asset.bytes, merge); }

	// First row: "KEY,Language1,Language2,...", then one row per key. With merge, keys and languages are added to what is there.
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		if (bytes == null) return false;
		localizationHasBeenSet = true;
		List<List<string>> rows = ReadCSV(bytes);
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		string[] langs = new string[header.Count - 1];
		for (int i = 1; i < header.Count; ++i) langs[i - 1] = header[i].Trim();

		if (!merge || mDictionary.Count == 0)
		{
			mDictionary = new Dictionary<string, string[]>();
			mLanguages = new string[0];
		}
		// Column of each CSV language in the table (adding languages that are new).
		List<string> known = new List<string>(mLanguages);
		int[] column = new int[langs.Length];
		for (int i = 0; i < langs.Length; ++i)
		{
			column[i] = known.IndexOf(langs[i]);
			if (column[i] == -1) { known.Add(langs[i]); column[i] = known.Count - 1; }
		}
		if (known.Count != mLanguages.Length)
		{
			mLanguages = known.ToArray();
			foreach (string key in new List<string>(mDictionary.Keys))
			{
				string[] vals = mDictionary[key];
				System.Array.Resize(ref vals, mLanguages.Length);
				mDictionary[key] = vals;
			}
		}

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			string[] vals;
			if (!mDictionary.TryGetValue(row[0], out vals)) { vals = new string[mLanguages.Length]; mDictionary[row[0]] = vals; }
			for (int i = 0; i < langs.Length && i + 1 < row.Count; ++i) vals[column[i]] = row[i + 1];
		}

		if (string.IsNullOrEmpty(mLanguage)) mLanguage = PlayerPrefs.GetString("Language", mLanguages.Length > 0 ? mLanguages[0] : "English");
		SelectLanguage(mLanguage);
		if (mLanguageIndex == -1 && mLanguages.Length > 0) { mLanguage = mLanguages[0]; mLanguageIndex = 0; }
		return true;
	}

	// Rows of fields: commas between fields, quoted fields may hold commas, quotes ("") and line breaks; "\n" stands for a line break.
	static List<List<string>> ReadCSV(byte[] bytes)
	{
		string text = Encoding.UTF8.GetString(bytes);
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
					else quoted = false;
				}
				else field.Append(ch);
				continue;
			}
			if (ch == '"' && field.Length == 0) { quoted = true; any = true; }
			else if (ch == ',') { row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0; any = true; }
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (any || field.Length > 0) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
				row = new List<string>();
				field.Length = 0;
				any = false;
			}
			else { field.Append(ch); any = true; }
		}
		if (any || field.Length > 0) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
		return rows;
	}

	// Text of key in the current language (the first language's when empty); the key itself when there is none.
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return null;
		string lang = language;
		string[] vals;
		if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out vals))
		{
			string s = mLanguageIndex < vals.Length ? vals[mLanguageIndex] : null;
			if (string.IsNullOrEmpty(s) && vals.Length > 0) s = vals[0];
			if (s != null) return s;
		}
		return key;
	}

	public static bool Exists(string key)
	{
		EnsureLoaded();
		return key != null && mDictionary.ContainsKey(key);
	}
}

// Sets its label's text (or its sprite's name) from a localization key.
public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted;

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UIWidget w = GetComponent<UIWidget>();
			UILabel lbl = w as UILabel;
			UISprite sp = w as UISprite;
			// The label's text is always set here, whereas NGUI sets the input's default text
			// instead when this label is the label of a UIInput.
			if (lbl != null) lbl.text = value;
			else if (sp != null) { sp.spriteName = value; sp.MakePixelPerfect(); }
		}
	}

	void OnEnable() { if (mStarted) OnLocalize(); }

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
