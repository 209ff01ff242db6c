// Replacement for the SimpleJSON library (not its code): a JSON tree with a parser, a writer, a binary form
// and its base64 / compressed base64 forms, with the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

namespace SimpleJSON
{
	public enum JSONBinaryTag : byte { Array = 1, Class = 2, Value = 3 }

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	// A node: an object (JSONClass), an array (JSONArray), a value (JSONData, always kept as text),
	// or a missing entry (JSONLazyCreator) that reads as empty and is created when written to.
	public class JSONNode
	{
		/// <summary>
		/// Indexing a node that is neither an object nor an array gives an empty missing entry
		/// here, where SimpleJSON's base indexers return null, so a chain such as node["a"]["b"] on
		/// a value reads as "" instead of throwing.
		/// </summary>
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(null, null); } set { } }
		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(null, null); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<string> Keys { get { yield break; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public IEnumerable<JSONNode> Children { get { return Childs; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } set { Value = value.ToString(CultureInfo.InvariantCulture); } }
		public virtual long AsLong { get { long v; return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0L; } set { Value = value.ToString(CultureInfo.InvariantCulture); } }
		public virtual float AsFloat { get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; } set { Value = value.ToString("R", CultureInfo.InvariantCulture); } }
		public virtual double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0d; } set { Value = value.ToString("R", CultureInfo.InvariantCulture); } }
		public virtual bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); } set { Value = value ? "true" : "false"; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		internal static bool IsNullNode(object o) { return o is null || (o is JSONLazyCreator l && l.a_vMade == null); }
		/// <summary>
		/// A value node equals a string with the same text here, and a missing entry stops
		/// equalling null once writing to it has created its node; SimpleJSON compares by reference
		/// only, except that a missing entry equals null.
		/// </summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool bNullA = IsNullNode(a), bNullB = IsNullNode(b);
			if (bNullA || bNullB) return bNullA && bNullB;
			if (b is string s) return a is JSONData && a.Value == s;
			return false;
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// ---- writer ----
		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) { sb.Append("\"\""); }
		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s ?? "")
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// ---- parser ----
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null) return null;
			int i = 0;
			SkipSpace(aJSON, ref i);
			if (i >= aJSON.Length || (aJSON[i] != '{' && aJSON[i] != '[')) return null;
			JSONNode vRoot = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length) throw new Exception("JSON Parse: unexpected text at " + i);
			return vRoot;
		}
		static void SkipSpace(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
		static Exception Fail(string s, int i) { return new Exception("JSON Parse: unexpected " + (i < s.Length ? "'" + s[i] + "'" : "end") + " at " + i); }
		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length) throw Fail(s, i);
			char c = s[i];
			if (c == '{')
			{
				var vClass = new JSONClass();
				i++; SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return vClass; }
				while (true)
				{
					SkipSpace(s, ref i);
					string strKey = (i < s.Length && s[i] == '"') ? ParseString(s, ref i) : ParseBare(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':') throw Fail(s, i);
					i++;
					vClass.Add(strKey, ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == '}') { i++; return vClass; }
					throw Fail(s, i);
				}
			}
			if (c == '[')
			{
				var vArray = new JSONArray();
				i++; SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return vArray; }
				while (true)
				{
					vArray.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					if (i < s.Length && s[i] == ']') { i++; return vArray; }
					throw Fail(s, i);
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));
			string strBare = ParseBare(s, ref i);
			if (strBare.Length == 0) throw Fail(s, i);
			return new JSONData(strBare);
		}
		static string ParseBare(string s, ref int i)
		{
			int iStart = i;
			while (i < s.Length && ",:]}".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
			return s.Substring(iStart, i - iStart);
		}
		static string ParseString(string s, ref int i)
		{
			var sb = new StringBuilder();
			i++;
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) break;
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length) throw Fail(s, i);
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			throw new Exception("JSON Parse: unterminated string");
		}

		// ---- binary form ----
		public virtual void Serialize(BinaryWriter aWriter) { }
		public void SaveToStream(Stream aData) { using (var w = new BinaryWriter(aData, Encoding.UTF8, true)) Serialize(w); }
		public static JSONNode Deserialize(BinaryReader aReader)
		{
			var eTag = (JSONBinaryTag)aReader.ReadByte();
			switch (eTag)
			{
				case JSONBinaryTag.Array:
				{
					int n = aReader.ReadInt32();
					var vArray = new JSONArray();
					for (int i = 0; i < n; i++) vArray.Add(Deserialize(aReader));
					return vArray;
				}
				case JSONBinaryTag.Class:
				{
					int n = aReader.ReadInt32();
					var vClass = new JSONClass();
					for (int i = 0; i < n; i++) { string strKey = aReader.ReadString(); vClass.Add(strKey, Deserialize(aReader)); }
					return vClass;
				}
				case JSONBinaryTag.Value: return new JSONData(aReader.ReadString());
			}
			throw new Exception("JSON Deserialize: unknown tag " + (byte)eTag);
		}
		public static JSONNode LoadFromStream(Stream aData) { using (var r = new BinaryReader(aData, Encoding.UTF8, true)) return Deserialize(r); }

		public string SaveToBase64()
		{
			var ms = new MemoryStream();
			SaveToStream(ms);
			return Convert.ToBase64String(ms.ToArray());
		}
		public static JSONNode LoadFromBase64(string aBase64)
		{
			return LoadFromStream(new MemoryStream(Convert.FromBase64String(aBase64)));
		}
		public string SaveToCompressedBase64()
		{
			var ms = new MemoryStream();
			using (var bz = new BZip2OutputStream(ms)) SaveToStream(bz);
			return Convert.ToBase64String(ms.ToArray());
		}
		public static JSONNode LoadFromCompressedBase64(string aBase64)
		{
			using (var bz = new BZip2InputStream(new MemoryStream(Convert.FromBase64String(aBase64)))) return LoadFromStream(bz);
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null); }
			set { if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value; else m_List.Add(value); }
		}
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { m_List.Add(value); } }
		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode vNode = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return vNode;
		}
		public override JSONNode Remove(JSONNode aNode) { m_List.Remove(aNode); return aNode; }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if (m_List[i] == null) sb.Append("null"); else m_List[i].Write(sb);
			}
			sb.Append(']');
		}
		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			foreach (JSONNode vNode in m_List) (vNode ?? new JSONData("")).Serialize(aWriter);
		}
	}

	public class JSONClass : JSONNode
	{
		readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode v; return aKey != null && m_Dict.TryGetValue(aKey, out v) ? v : new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.GetAt(aIndex).Value : new JSONLazyCreator(this, null); }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict.SetAt(aIndex, value); else Add(null, value); }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<string> Keys { get { return m_Dict.Keys.ToArray(); } }
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values.ToArray(); } }
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
			m_Dict[aKey] = aItem;
		}
		public override JSONNode Remove(string aKey)
		{
			JSONNode v;
			return aKey != null && m_Dict.Remove(aKey, out v) ? v : null;
		}
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
			JSONNode v = m_Dict.GetAt(aIndex).Value;
			m_Dict.RemoveAt(aIndex);
			return v;
		}
		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < m_Dict.Count; i++)
			{
				if (ReferenceEquals(m_Dict.GetAt(i).Value, aNode)) { m_Dict.RemoveAt(i); break; }
			}
			return aNode;
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool bFirst = true;
			foreach (var kv in m_Dict)
			{
				if (!bFirst) sb.Append(',');
				bFirst = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				if (kv.Value == null) sb.Append("null"); else kv.Value.Write(sb);
			}
			sb.Append('}');
		}
		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach (var kv in m_Dict)
			{
				aWriter.Write(kv.Key);
				(kv.Value ?? new JSONData("")).Serialize(aWriter);
			}
		}
	}

	public class JSONData : JSONNode
	{
		string m_Data;

		public JSONData(string aData) { m_Data = aData ?? ""; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(long aData) { AsLong = aData; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }
		public override string Value { get { return m_Data; } set { m_Data = value ?? ""; } }
		internal override void Write(StringBuilder sb) { WriteString(sb, m_Data); }
		/// <summary>
		/// Every value is written as text under the Value tag; SimpleJSON also writes numbers and
		/// booleans under their own tags (IntValue and the others), which this enum lacks and
		/// Deserialize rejects as unknown.
		/// </summary>
		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}

	// A missing entry: reads as "", 0, false, Count 0 and equals null; writing to it creates the entry
	// (in the object or array it was read from) and later reads and writes go to what was created.
	internal class JSONLazyCreator : JSONNode
	{
		JSONNode m_vParent;
		readonly string m_strKey;
		internal JSONNode a_vMade;

		public JSONLazyCreator(JSONNode vParent, string strKey) { m_vParent = vParent; m_strKey = strKey; }

		T Make<T>(T vNode) where T : JSONNode
		{
			a_vMade = vNode;
			if (m_vParent != null) m_vParent.Add(m_strKey, vNode);
			m_vParent = null;
			return vNode;
		}
		JSONNode MadeOr<T>() where T : JSONNode, new() { return a_vMade ?? Make(new T()); }

		public override JSONNode this[int aIndex]
		{
			get { return a_vMade != null ? a_vMade[aIndex] : new JSONLazyCreator(this, null); }
			set { MadeOr<JSONArray>()[aIndex] = value; }
		}
		public override JSONNode this[string aKey]
		{
			get { return a_vMade != null ? a_vMade[aKey] : new JSONLazyCreator(this, aKey); }
			set { MadeOr<JSONClass>()[aKey] = value; }
		}
		public override string Value
		{
			get { return a_vMade != null ? a_vMade.Value : ""; }
			set { if (a_vMade != null) a_vMade.Value = value; else Make(new JSONData(value)); }
		}
		public override int Count { get { return a_vMade != null ? a_vMade.Count : 0; } }
		public override IEnumerable<string> Keys { get { return a_vMade != null ? a_vMade.Keys : base.Keys; } }
		public override IEnumerable<JSONNode> Childs { get { return a_vMade != null ? a_vMade.Childs : base.Childs; } }
		public override void Add(string aKey, JSONNode aItem)
		{
			if (a_vMade != null) a_vMade.Add(aKey, aItem);
			else if (aKey == null) Make(new JSONArray()).Add(aKey, aItem);
			else Make(new JSONClass()).Add(aKey, aItem);
		}
		public override JSONNode Remove(string aKey) { return a_vMade?.Remove(aKey); }
		public override JSONNode Remove(int aIndex) { return a_vMade?.Remove(aIndex); }
		public override JSONNode Remove(JSONNode aNode) { return a_vMade != null ? a_vMade.Remove(aNode) : aNode; }
		public override JSONArray AsArray { get { return a_vMade != null ? a_vMade.AsArray : Make(new JSONArray()); } }
		public override JSONClass AsObject { get { return a_vMade != null ? a_vMade.AsObject : Make(new JSONClass()); } }
		internal override void Write(StringBuilder sb) { if (a_vMade != null) a_vMade.Write(sb); else sb.Append("null"); }
		public override void Serialize(BinaryWriter aWriter) { (a_vMade ?? new JSONData("")).Serialize(aWriter); }
	}
}
