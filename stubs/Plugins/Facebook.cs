// Stand-in for the Facebook SDK for Unity (Facebook.Unity): one local player and their friends, read from a
// settings file (stubs/Plugins/facebook.json: the player, friends with an "installed" flag for those who play the
// game, app requests waiting in the player's inbox, the permissions the player declines and how many of the first logins
// and app requests the player cancels). Login grants the asked permissions but the declined ones, which a later login
// asking for them alone grants (as Facebook asks again for a declined permission); the Graph calls the game
// makes (/me, /me/permissions, /me/friends, /me/invitable_friends, /?ids=, /<id>?fields=picture, /me/apprequests,
// DELETE /<request id>) answer from that data with the Graph API's JSON; pictures are a blank image file.
// AppRequest records the sent request (FB.SentAppRequests). Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Web;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST, DELETE }

	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	/// <summary>One answer: the raw JSON, read back as MiniJSON does; a Graph error's message becomes Error.</summary>
	class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public Result(Dictionary<string, object> answer)
		{
			RawResult = Json.Serialize(answer);
			ResultDictionary = (Dictionary<string, object>)Json.Deserialize(RawResult);
			if (ResultDictionary.TryGetValue("error", out object error)) Error = (string)((Dictionary<string, object>)error)["message"];
		}
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get { return ResultDictionary.ContainsKey("cancelled"); } }
		public string RequestID { get { return ResultDictionary.TryGetValue("request", out object id) ? (string)id : null; } }
		public IEnumerable<string> To
		{
			get { return ResultDictionary.TryGetValue("to", out object to) ? ((List<object>)to).Cast<string>() : null; }
		}
	}

	public class AccessToken
	{
		internal AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			TokenString = "stand-in-token-" + userId;
			Permissions = permissions.ToList();
			// The token string and a 60-day expiry are made up here from the user id and the
			// clock, whereas the SDK takes both from Facebook's login answer.
			ExpirationTime = DateTime.UtcNow.AddDays(60);
		}
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public DateTime ExpirationTime { get; private set; }
	}

	public static class FB
	{
		/// <summary>The settings file (SLINGO_FACEBOOK, else stubs/Plugins/facebook.json): the player, friends, inbox, declines and cancels. Read by Init (and by Reset).</summary>
		public static string SettingsFile = Environment.GetEnvironmentVariable("SLINGO_FACEBOOK") ?? Path.Combine(UnityEngine.Resources.ProjectRoot, "stubs", "Plugins", "facebook.json");
		/// <summary>The app requests the game sent, in order (for tests).</summary>
		public static readonly List<SentAppRequest> SentAppRequests = new List<SentAppRequest>();

		public class SentAppRequest
		{
			public string RequestId;
			public string Message;
			public List<string> To;
			public string Data;
			public string Title;
		}

		class Person { public string id; public string name; public string email; public bool installed; }
		class InboxRequest { public string id; public string from; public string message; public string data = "{}"; public double minutesAgo; public DateTime created; }
		class Settings
		{
			public Person player; public List<Person> friends = new List<Person>(); public List<InboxRequest> requests = new List<InboxRequest>();
			public List<string> declinedPermissions = new List<string>(); public int cancelledLogins, cancelledRequests;
		}

		static Settings settings;
		static string appId;
		static long nextRequestId = 900000000000001;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>Forgets the login, the sent requests and the inbox; the next Init reads the settings file again (for tests).</summary>
		public static void Reset()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			SentAppRequests.Clear();
			settings = null;
		}

		/// <summary>
		/// Every option except appId and onInitComplete is ignored here, and onHideUnity is never
		/// called, unlike the SDK, which reports through it when Unity is hidden or shown.
		/// </summary>
		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true,
			string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			FB.appId = appId;
			if (settings == null) settings = load();
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		static Settings load()
		{
			var options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			Settings s = JsonSerializer.Deserialize<Settings>(File.ReadAllText(SettingsFile), options);
			foreach (InboxRequest r in s.requests) r.created = DateTime.UtcNow.AddMinutes(-r.minutesAgo);
			return s;
		}

		/// <summary>
		/// Does nothing here, whereas the SDK logs an app-activation event with Facebook.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (settings.cancelledLogins > 0)
			{
				settings.cancelledLogins--;
				if (callback != null) callback(Cancelled());
				return;
			}
			List<string> asked = (permissions ?? new[] { "public_profile" }).ToList();
			// The player declines the declined permissions (left out of the token, listed as declined), unless a login asks for them alone.
			List<string> declined = asked.All(settings.declinedPermissions.Contains) ? new List<string>() : asked.Intersect(settings.declinedPermissions).ToList();
			List<string> granted = asked.Except(declined).ToList();
			if (AccessToken.CurrentAccessToken != null) granted = AccessToken.CurrentAccessToken.Permissions.Union(granted).ToList();
			AccessToken.CurrentAccessToken = new AccessToken(settings.player.id, granted);
			AccessToken token = AccessToken.CurrentAccessToken;
			var answer = new Dictionary<string, object> {
				{ "access_token", token.TokenString },
				{ "user_id", token.UserId },
				{ "permissions", string.Join(",", granted) },
				{ "granted_permissions", granted },
				{ "declined_permissions", declined },
				{ "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds().ToString() },
				{ "callback_id", "1" } };
			if (callback != null) callback(new Result(answer));
		}

		/// <summary>The answer to a dialog the player cancelled.</summary>
		static Result Cancelled() { return new Result(new Dictionary<string, object> { { "cancelled", true }, { "callback_id", "1" } }); }

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Dictionary<string, object> answer = graph(query, method, formData);
			if (callback != null) callback(new Result(answer));
		}

		/// <summary>
		/// The filters argument is ignored here, and no dialog opens: the request is recorded and
		/// answered at once, whereas the SDK lets the player pick recipients and send in a dialog.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (settings.cancelledRequests > 0)
			{
				settings.cancelledRequests--;
				if (callback != null) callback(Cancelled());
				return;
			}
			// With no recipients named, the friend picker is taken to choose every friend (up to maxRecipients).
			List<string> recipients = to != null && to.Any() ? to.ToList()
				: settings.friends.Select(f => f.id).Where(id => excludeIds == null || !excludeIds.Contains(id)).Take(maxRecipients ?? int.MaxValue).ToList();
			string requestId = (nextRequestId++).ToString();
			SentAppRequests.Add(new SentAppRequest { RequestId = requestId, Message = message, To = recipients, Data = data, Title = title });
			var answer = new Dictionary<string, object> { { "request", requestId }, { "to", recipients }, { "callback_id", "1" } };
			if (callback != null) callback(new Result(answer));
		}

		// ---- the Graph API, answered from the settings ----

		static Dictionary<string, object> graphError(string message, int code)
		{
			return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", code } } } };
		}

		static Dictionary<string, object> graph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			if (!IsLoggedIn) return graphError("An active access token must be used to query information about the current user.", 2500);
			int q = query.IndexOf('?');
			// A leading API-version segment stays in the path here, so such a query falls through
			// to the #803 error, while the Graph API serves versioned paths.
			string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
			var args = HttpUtility.ParseQueryString(q < 0 ? "" : query.Substring(q + 1));
			if (formData != null) foreach (KeyValuePair<string, string> kv in formData) args[kv.Key] = kv.Value;
			List<string> fields = splitFields(args["fields"]);
			int limit = args["limit"] != null ? int.Parse(args["limit"]) : 25;
			Person me = person(AccessToken.CurrentAccessToken.UserId);

			if (method == HttpMethod.DELETE)
			{
				InboxRequest r = settings.requests.FirstOrDefault(x => inboxId(x) == path || x.id == path);
				if (r == null) return graphError("(#100) Unsupported delete request. Object with ID '" + path + "' does not exist", 100);
				settings.requests.Remove(r);
				return new Dictionary<string, object> { { "success", true } };
			}
			// Any POST answers with an error here, while the Graph API accepts posts to many of
			// its paths.
			if (method != HttpMethod.GET) return graphError("(#100) Unsupported post request.", 100);

			switch (path)
			{
				case "me":
					return user(me, fields);
				case "me/permissions":
					return list(AccessToken.CurrentAccessToken.Permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }));
				case "me/friends":
					var playing = settings.friends.Where(f => f.installed).ToList();
					var answer = list(playing.Take(limit).Select(f => (object)user(f, fields)));
					answer["summary"] = new Dictionary<string, object> { { "total_count", settings.friends.Count } };
					return answer;
				case "me/invitable_friends":
					return list(settings.friends.Where(f => !f.installed).Take(limit).Select(f => (object)user(f, fields)));
				case "me/apprequests":
					return list(settings.requests.Take(limit).Select(r => (object)inboxItem(r, me)));
				case "":
					if (args["ids"] == null) break;
					var byId = new Dictionary<string, object>();
					foreach (string id in args["ids"].Split(','))
					{
						Person p = person(id);
						if (p == null) return graphError("(#803) Some of the aliases you requested do not exist: " + id, 803);
						byId[id] = user(p, fields);
					}
					return byId;
				default:
					Person someone = person(path);
					if (someone != null) return user(someone, fields);
					InboxRequest request = settings.requests.FirstOrDefault(x => inboxId(x) == path);
					if (request != null) return inboxItem(request, me);
					break;
			}
			return graphError("(#803) Some of the aliases you requested do not exist: " + path, 803);
		}

		static Person person(string id)
		{
			if (settings.player.id == id) return settings.player;
			return settings.friends.FirstOrDefault(f => f.id == id);
		}

		/// <summary>
		/// Lists carry only data here, with no paging cursors or next link as Graph lists have, so
		/// results past the limit can't be fetched.
		/// </summary>
		static Dictionary<string, object> list(IEnumerable<object> items)
		{
			return new Dictionary<string, object> { { "data", items.ToList() } };
		}

		// "id,name,picture.height(140).width(140)" -> id, name, picture (commas inside (..) or {..} kept with their field).
		static List<string> splitFields(string fields)
		{
			var names = new List<string>();
			if (string.IsNullOrEmpty(fields)) return names;
			int depth = 0, start = 0;
			for (int i = 0; i <= fields.Length; i++)
			{
				char c = i < fields.Length ? fields[i] : ',';
				if (c == '(' || c == '{') depth++;
				else if (c == ')' || c == '}') depth--;
				else if (c == ',' && depth == 0)
				{
					string field = fields.Substring(start, i - start).Trim();
					int end = field.IndexOfAny(new[] { '.', '(', '{' });
					names.Add(end < 0 ? field : field.Substring(0, end));
					start = i + 1;
				}
			}
			return names;
		}

		static Dictionary<string, object> user(Person p, List<string> fields)
		{
			if (fields.Count == 0) fields = new List<string> { "id", "name" };
			var u = new Dictionary<string, object>();
			string[] names = (p.name ?? "").Split(' ');
			// Fields not handled below are dropped silently here, whereas the Graph API answers a
			// nonexistent field with an error.
			foreach (string field in fields)
				switch (field)
				{
					case "name": u["name"] = p.name; break;
					case "first_name": u["first_name"] = names[0]; break;
					case "last_name": u["last_name"] = names.Length > 1 ? names[names.Length - 1] : ""; break;
					case "email": if (p.email != null) u["email"] = p.email; break;
					case "picture": u["picture"] = picture(); break;
					// Locale and timezone are fixed here, whereas the Graph API returns the
					// person's own values.
					case "locale": u["locale"] = "en_US"; break;
					case "timezone": u["timezone"] = 0; break;
				}
			u["id"] = p.id;
			return u;
		}

		static Dictionary<string, object> picture()
		{
			string file = Path.Combine(UnityEngine.Resources.ProjectRoot, "stubs", "Plugins", "facebook-picture.png");
			// The picture is always 140 by 140 here, whatever size the fields ask for; the Graph
			// API returns a picture sized near the request.
			var data = new Dictionary<string, object> { { "height", 140 }, { "is_silhouette", false }, { "url", new Uri(file).AbsoluteUri }, { "width", 140 } };
			return new Dictionary<string, object> { { "data", data } };
		}

		static string inboxId(InboxRequest r) { return r.id + "_" + settings.player.id; }

		static Dictionary<string, object> inboxItem(InboxRequest r, Person me)
		{
			Person from = person(r.from);
			return new Dictionary<string, object> {
				{ "application", new Dictionary<string, object> { { "name", UnityEngine.Application.productName }, { "id", appId ?? "" } } },
				{ "created_time", r.created.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "+0000" },
				{ "data", r.data },
				{ "from", new Dictionary<string, object> { { "name", from != null ? from.name : "" }, { "id", r.from } } },
				{ "message", r.message ?? "" },
				{ "to", new Dictionary<string, object> { { "name", me.name }, { "id", me.id } } },
				{ "id", inboxId(r) } };
		}
	}
}
