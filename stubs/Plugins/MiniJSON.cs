// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON.Json), handing on to System.Text.Json.
// Deserialize gives what MiniJSON gives: Dictionary<string, object>, List<object>, long (no '.' or exponent),
// double, bool, string, null; and null for text that is not JSON. Serialize writes dictionaries, lists, strings,
// bools and numbers as MiniJSON does (floats and doubles round-trip, invariant), and anything else as its ToString() in quotes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return toObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object toObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = toObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(toObject(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out long l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case IDictionary dict:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(entry.Key.ToString());
						write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object item in list) write(w, item);
					w.WriteEndArray();
					break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				case decimal m: w.WriteNumberValue(Convert.ToDouble(m)); break;
				case int _: case uint _: case long _: case sbyte _: case byte _: case short _: case ushort _: case ulong _:
					w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
					break;
				default: w.WriteStringValue(value.ToString()); break;
			}
		}
	}
}
