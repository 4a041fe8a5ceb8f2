// Stand-in for SimpleJSON (Bunny83): a JSON node tree, parsed from text and written back. The game imports the
// namespace; JSON.Parse and the node types are the library's core.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }
		public virtual void Add(string key, JSONNode item) { }
		public void Add(JSONNode item) { Add(null, item); }

		public int AsInt { get { return (int)AsDouble; } }
		public float AsFloat { get { return (float)AsDouble; } }
		public double AsDouble { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0; } }
		public bool AsBool { get { return bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; } }
		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONObject AsObject { get { return this as JSONObject; } }

		public static implicit operator JSONNode(string s) { return new JSONString(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal abstract void Write(StringBuilder sb);

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
				}
			sb.Append('"');
		}

		public static JSONNode Parse(string text)
		{
			int at = 0;
			JSONNode node = parse(text, ref at);
			skip(text, ref at);
			if (at != text.Length) throw new FormatException("JSON: unexpected text at " + at);
			return node;
		}

		static void skip(string s, ref int at) { while (at < s.Length && char.IsWhiteSpace(s[at])) at++; }

		static JSONNode parse(string s, ref int at)
		{
			skip(s, ref at);
			if (at >= s.Length) throw new FormatException("JSON: unexpected end");
			char c = s[at];
			if (c == '{' || c == '[')
			{
				JSONNode container = c == '{' ? (JSONNode)new JSONObject() : new JSONArray();
				char end = c == '{' ? '}' : ']';
				at++;
				skip(s, ref at);
				if (at < s.Length && s[at] == end) { at++; return container; }
				while (true)
				{
					string key = null;
					if (end == '}')
					{
						skip(s, ref at);
						key = parseString(s, ref at);
						skip(s, ref at);
						if (at >= s.Length || s[at++] != ':') throw new FormatException("JSON: ':' expected at " + at);
					}
					container.Add(key, parse(s, ref at));
					skip(s, ref at);
					if (at >= s.Length) throw new FormatException("JSON: unexpected end");
					if (s[at] == ',') { at++; continue; }
					if (s[at++] == end) return container;
					throw new FormatException("JSON: ',' or '" + end + "' expected at " + at);
				}
			}
			if (c == '"') return new JSONString(parseString(s, ref at));
			int start = at;
			while (at < s.Length && ",}] \t\r\n".IndexOf(s[at]) < 0) at++;
			string word = s.Substring(start, at - start);
			if (word == "true" || word == "false") return new JSONBool(word == "true");
			if (word == "null") return new JSONNull();
			if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return new JSONNumber(d);
			throw new FormatException("JSON: bad value '" + word + "' at " + start);
		}

		static string parseString(string s, ref int at)
		{
			if (at >= s.Length || s[at] != '"') throw new FormatException("JSON: '\"' expected at " + at);
			var sb = new StringBuilder();
			for (at++; at < s.Length; at++)
			{
				char c = s[at];
				if (c == '"') { at++; return sb.ToString(); }
				if (c != '\\') { sb.Append(c); continue; }
				char e = s[++at];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(at + 1, 4), NumberStyles.HexNumber)); at += 4; break;
					default: sb.Append(e); break;
				}
			}
			throw new FormatException("JSON: unterminated string");
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> list = new List<JSONNode>();
		/// <summary>
		/// An index out of range gives null here, where SimpleJSON returns a lazy-creator node; the
		/// setter appends at the end in both.
		/// </summary>
		public override JSONNode this[int index] { get { return index >= 0 && index < list.Count ? list[index] : null; } set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); } }
		public override int Count { get { return list.Count; } }
		public override IEnumerable<JSONNode> Children { get { return list; } }
		public override void Add(string key, JSONNode item) { list.Add(item); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); write(sb, list[i]); }
			sb.Append(']');
		}
		internal static void write(StringBuilder sb, JSONNode n) { if (n == null) sb.Append("null"); else n.Write(sb); }
	}

	public class JSONObject : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();
		public override JSONNode this[string key]
		{
			// A key that is absent gives null here. SimpleJSON instead returns a lazy-creator node
			// that compares equal to null but still answers Value, AsInt and further indexing. So
			// chained reads such as node["a"]["b"].Value throw here, where the library would
			// return a value.
			get { return members.FirstOrDefault(m => m.Key == key).Value; }
			set { Add(key, value); }
		}
		public override JSONNode this[int index] { get { return index >= 0 && index < members.Count ? members[index].Value : null; } }
		public override int Count { get { return members.Count; } }
		public override IEnumerable<JSONNode> Children { get { return members.Select(m => m.Value); } }
		public IEnumerable<string> Keys { get { return members.Select(m => m.Key); } }
		public override void Add(string key, JSONNode item)
		{
			int i = key == null ? -1 : members.FindIndex(m => m.Key == key);
			var pair = new KeyValuePair<string, JSONNode>(key ?? Guid.NewGuid().ToString(), item);
			if (i >= 0) members[i] = pair; else members.Add(pair);
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < members.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, members[i].Key);
				sb.Append(':');
				JSONArray.write(sb, members[i].Value);
			}
			sb.Append('}');
		}
	}

	public class JSONString : JSONNode
	{
		string data;
		public JSONString(string value) { data = value; }
		public override string Value { get { return data; } set { data = value; } }
		internal override void Write(StringBuilder sb) { Quote(sb, data); }
	}

	public class JSONNumber : JSONNode
	{
		double data;
		public JSONNumber(double value) { data = value; }
		public override string Value { get { return data.ToString("R", CultureInfo.InvariantCulture); } set { double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out data); } }
		internal override void Write(StringBuilder sb) { sb.Append(Value); }
	}

	public class JSONBool : JSONNode
	{
		bool data;
		public JSONBool(bool value) { data = value; }
		public override string Value { get { return data ? "true" : "false"; } set { bool.TryParse(value, out data); } }
		internal override void Write(StringBuilder sb) { sb.Append(Value); }
	}

	public class JSONNull : JSONNode
	{
		public override string Value { get { return "null"; } set { } }
		internal override void Write(StringBuilder sb) { sb.Append("null"); }
	}
}
