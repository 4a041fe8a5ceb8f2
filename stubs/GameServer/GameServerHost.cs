// Stand-in for the Slingo game server (not the real server): a small HTTP server on 127.0.0.1 that keeps each
// player's state in memory and answers the paths the game's request classes post to (see Handlers.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class PlayerState
	{
		public long Id;
		public string Uid, FbId, Name, Session;
		public Dictionary<string, long> Currency = new Dictionary<string, long>();
		public int MaxHearts;
		public long NextHeartTime;
		public Dictionary<string, LevelState> Levels = new Dictionary<string, LevelState>();
		public Dictionary<string, GateState> Gates = new Dictionary<string, GateState>();
		public Dictionary<string, string> MaxMapLevels = new Dictionary<string, string>();
		public string CurrentLevel, LastPlayedLevel;
		public Dictionary<string, long> PowerUps = new Dictionary<string, long>();
		public Dictionary<long, long> ExtraSpins = new Dictionary<long, long>();
		public List<Dictionary<string, object>> Unlocks = new List<Dictionary<string, object>>();
		public Dictionary<string, string> Stats = new Dictionary<string, string>();
		public List<object> Promotions = new List<object>();
		public List<Gift> GiftsSent = new List<Gift>(), GiftsReceived = new List<Gift>();
		public List<Dictionary<string, object>> LevelEnds = new List<Dictionary<string, object>>();
		public Dictionary<string, long> TokenCoins = new Dictionary<string, long>();
		public HashSet<string> SharesClaimed = new HashSet<string>();
		public long LastResumeTs;
	}

	public sealed class LevelState { public string Id, MapId; public bool Locked; public long MaxScore, MaxStars, PlayCount, LastPlayed; }
	public sealed class GateState { public string Id, MapId; public bool Locked = true; public long Reached, UnlockDate; public List<object> Metadata = new List<object>(); }
	public sealed class Gift { public string From, To, GateId; public long Type, Qty, Time; public bool Claimed; }

	public sealed partial class GameServerHost : IDisposable
	{
		public const int DefaultPort = 18080;
		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		readonly Dictionary<string, PlayerState> players = new Dictionary<string, PlayerState>();
		readonly Dictionary<string, PlayerState> sessions = new Dictionary<string, PlayerState>();
		readonly Dictionary<string, object> data;
		long nextId = 1001;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		/// <summary>Added to the wall clock, so a test can move the server's time (heart refills, challenge end).</summary>
		public long TimeOffsetMs { get; set; }
		long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + TimeOffsetMs; } }

		/// <summary>Port 0: env var SLINGO_SERVER_PORT, else 18080. Binds only http://127.0.0.1:PORT/.</summary>
		public static GameServerHost Start(int port = 0)
		{
			if (port == 0 && !int.TryParse(Environment.GetEnvironmentVariable("SLINGO_SERVER_PORT"), out port)) port = DefaultPort;
			return new GameServerHost(port);
		}

		GameServerHost(int port)
		{
			Port = port;
			string dir = Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location);
			data = D(Parse(File.ReadAllText(Path.Combine(dir, "serverdata.json"))));
			BuildMap();
			AddFriends(D(Parse(File.ReadAllText(Path.Combine(dir, "facebook.json")))));
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Loop);
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}

		/// <summary>The state the server keeps for a player, found by uid, Facebook id or player id.</summary>
		public PlayerState GetPlayer(string uid)
		{
			lock (sync) return Find(uid);
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(c));
			}
		}

		void Serve(HttpListenerContext c)
		{
			object answer;
			try
			{
				var form = ReadForm(c.Request);
				lock (sync) answer = Handle(c.Request.Url.AbsolutePath.Trim('/'), form);
			}
			catch (Exception e) { answer = Error(e.GetType().Name + ": " + e.Message); }
			byte[] body = JsonSerializer.SerializeToUtf8Bytes(answer ?? Error("unknown path " + c.Request.Url.AbsolutePath), JsonOptions);
			c.Response.StatusCode = answer == null ? 404 : 200;
			c.Response.ContentType = "application/json";
			c.Response.ContentLength64 = body.Length;
			try { c.Response.OutputStream.Write(body, 0, body.Length); c.Response.Close(); } catch (Exception) { }
		}

		// Unity's WWWForm posts application/x-www-form-urlencoded (multipart only with binary fields); both are read.
		static Dictionary<string, string> ReadForm(HttpListenerRequest r)
		{
			var form = new Dictionary<string, string>();
			foreach (string k in r.QueryString) if (k != null) form[k] = r.QueryString[k];
			string body = new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd();
			string type = r.ContentType ?? "";
			int b = type.IndexOf("boundary=", StringComparison.Ordinal);
			if (type.StartsWith("multipart/", StringComparison.Ordinal) && b >= 0)
			{
				foreach (string part in body.Split("--" + type.Substring(b + 9).Trim('"')))
				{
					int h = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					Match m = Regex.Match(h < 0 ? "" : part.Substring(0, h), "name=\"([^\"]*)\"");
					if (!m.Success) continue;
					string v = part.Substring(h + 4);
					form[m.Groups[1].Value] = v.EndsWith("\r\n", StringComparison.Ordinal) ? v.Substring(0, v.Length - 2) : v;
				}
			}
			else
			{
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "");
				}
			}
			return form;
		}

		// `data` is NetworkData.PrepareDataToSend(MiniJSON text). NetworkData is missing from the tree, so no encoding is
		// known: plain JSON is read as is, anything else is taken as base64 of the JSON.
		static Dictionary<string, object> DecodeData(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return new Dictionary<string, object>();
			s = s.Trim();
			if (s[0] != '{' && s[0] != '[') s = Encoding.UTF8.GetString(Convert.FromBase64String(s));
			return D(Parse(s));
		}

		// JSON in the shapes MiniJSON gives: Dictionary<string,object>, List<object>, long, double, string, bool, null.
		static object Parse(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })) return ToObj(doc.RootElement);
		}

		static object ToObj(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObj(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObj).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Converters = { new DoubleWithPoint() } };

		// MiniJSON reads a number without '.' as long: doubles the game casts with (double) (GateResult.unlockDate) keep a ".0".
		sealed class DoubleWithPoint : JsonConverter<double>
		{
			public override double Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { return r.GetDouble(); }
			public override void Write(Utf8JsonWriter w, double v, JsonSerializerOptions o)
			{
				w.WriteRawValue(v % 1 == 0 ? v.ToString("0.0", CultureInfo.InvariantCulture) : v.ToString("R", CultureInfo.InvariantCulture));
			}
		}

		static Dictionary<string, object> D(object o) { return o as Dictionary<string, object> ?? new Dictionary<string, object>(); }
		static List<object> A(object o) { return o as List<object> ?? new List<object>(); }
		static string S(object o) { return o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture); }
		static long L(object o) { return o == null || o as string == "" ? 0 : Convert.ToInt64(o, CultureInfo.InvariantCulture); }
		static object Get(Dictionary<string, object> d, string k) { object v; return d.TryGetValue(k, out v) ? v : null; }

		static Dictionary<string, object> Error(string message)
		{
			return new Dictionary<string, object> { { "success", false }, { "status", "error" }, { "error", message } };
		}
	}
}
